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
    }
}
