/*
 * Binds the page to the shortcut-manager view model held by GlobalSettingModeService and
 * subscribes a mouse-wheel preview handler. When that handler's sender is a DataGrid, it re-raises
 * the wheel event on the nearest ScrollViewer ancestor and marks the original handled.
 */
using LorviZa.Data;
using LorviZa.ViewModels.Menu;
using GarvoLio.Enumeration;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using System.Windows.Input;

namespace LorviZa.Views.Pages.Menu.Settings
{
    /// <summary>
    /// Interaction logic for CommonShortcutManagerPage.xaml
    /// </summary>
    public partial class CommonShortcutManagerPage : Page
    {
        public CommonShortcutManagerPage()
        {
            DataContext = GlobalSettingModeService.Instance.commonShortcutManagerPageViewModel;
            InitializeComponent();
            PreviewMouseWheel += DataGrid_PreviewMouseWheel;
        }

        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is not System.Windows.Controls.DataGrid dataGrid)
                return;

            var scrollViewer = Utilities.Utilities.FindVisualParent<ScrollViewer>(dataGrid);
            if (scrollViewer == null)
                return;

            // The copy keeps the original device, timestamp and delta and is sourced at the scroll
            // viewer, so the outer viewer scrolls by the same amount.
            var args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = scrollViewer
            };

            scrollViewer.RaiseEvent(args);
            // Marking the preview event handled stops the paired bubbling MouseWheel event from
            // reaching the grid's own scrolling.
            e.Handled = true;
        }
    }
}
