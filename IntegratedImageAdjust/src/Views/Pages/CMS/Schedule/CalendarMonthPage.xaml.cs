/*
 * Month view page that creates its own CalendarMonthPageViewModel and forwards press, leave and
 * release events on day cells to the view model's day commands, passing the data item bound to the
 * cell. Dispose switches the view model's IsActive off and detaches it from the page.
 */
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
        /// <summary>
        /// Created in the constructor and never replaced, so the handlers always reach the same
        /// instance.
        /// </summary>
        CalendarMonthPageViewModel _viewModel;

        public CalendarMonthPage()
        {
            _viewModel = new CalendarMonthPageViewModel();
            this.DataContext = _viewModel;

            this.InitializeComponent();
        }

        /// <summary>
        /// A press, leave and release on a day cell reach the view model as its day commands.
        /// </summary>
        private void DayItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) => _viewModel.DayItemMouseDownCommand.Execute(((FrameworkElement)sender).DataContext);

        private void DayItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) => _viewModel.DayItemMouseLeaveCommand.Execute(((FrameworkElement)sender).DataContext);

        private void DayItem_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) => _viewModel.DayItemMouseUpCommand.Execute(((FrameworkElement)sender).DataContext);

        /// <summary>
        /// The view model is not disposed here; IsActive is turned off and the DataContext cleared
        /// so the page's bindings release it.
        /// </summary>
        public void Dispose()
        {
            _viewModel.IsActive = false;
            this.DataContext = null;
        }
    }
}
