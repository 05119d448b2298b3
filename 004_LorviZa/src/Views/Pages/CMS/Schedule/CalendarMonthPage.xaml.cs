using LorviZa.ViewModels.CMS.Schedule;
using System;
using System.Windows;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.CMS.Schedule
{
    /// <summary>
    /// CalendarMonthPage.xaml 的交互逻辑
    /// </summary>
    public partial class CalendarMonthPage :UiPage, IDisposable
    {
        CalendarMonthPageViewModel _viewModel;

        public CalendarMonthPage()
        {
            _viewModel = new CalendarMonthPageViewModel();
            this.DataContext = _viewModel;

            this.InitializeComponent();
        }

        /// <summary>
        /// Deactivates the view model and drops the DataContext so bindings release it. The page
        /// must not be reused after this.
        /// </summary>
        public void Dispose()
        {
            _viewModel.IsActive = false;
            this.DataContext = null;
        }
    }
}
