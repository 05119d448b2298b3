using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Schedule;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.Schedule
{
    /// <summary>
    /// CalendarEditSection.xaml の相互作用ロジック
    /// </summary>
    public partial class CalendarEditSection : Page
    {
        private CalendarEditSectionViewModel _viewModel;

        public CalendarEditSection()
        {
            // The view model is set as DataContext before InitializeComponent, so the bindings
            // resolve against it.
            _viewModel = new CalendarEditSectionViewModel();
            DataContext = _viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// A date picked in the calendar box moves the month or week shown.
        /// </summary>
        private void calendar_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.SelectedDateChangedCommand.Execute(_viewModel.CalendarDate);
        }
    }
}
