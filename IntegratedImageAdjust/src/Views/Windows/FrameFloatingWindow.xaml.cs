/*
 * Shows a caller-supplied element inside the window's frame and keeps the window on the focus
 * service's except list while it is open. The window is added to that list on Loaded and removed
 * on Closed. Both handlers resolve the service when the event fires and expect the concrete
 * WindowsFocusService. If that cast gives null, the handler logs the failure and skips the list
 * update. On a left-button press in the title bar, the window captures the mouse and releases it
 * straight away.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// Interaction logic for FrameFloatingWindow.xaml
    /// </summary>
    public partial class FrameFloatingWindow : Window
    {
        /// <summary>
        /// Held from construction but placed into the frame only when Loaded fires.
        /// </summary>
        FrameworkElement showView;
        public FrameFloatingWindow(FrameworkElement _showView)
        {
            InitializeComponent();
            this.showView = _showView;
            this.Loaded += Win_Loaded;
            this.Closed += Win_Closed;
        }

        private void Win_Closed(object sender, EventArgs e)
        {
            // The `as` cast gives null when the resolved service is missing or is not a
            // WindowsFocusService.
            WindowsFocusService? wfs = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            try
            {
                if (wfs == null)
                {
                    // Thrown and caught on the spot so that the failure is logged and the handler
                    // returns before using the null service.
                    throw new InvalidOperationException(DebugInfo.FormatMessage("wfs is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            if (sender != null)
            {
                // For Closed, sender is this window, so this undoes the AddWindowToExceptList call
                // made in Win_Loaded.
                wfs.RemoveWindowFromExceptList((Window)sender);
            }
        }

        private void Win_Loaded(object sender, RoutedEventArgs e)
        {
            frame.Content = showView; 
            WindowsFocusService? wfs = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            try
            {
                if (wfs == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("wfs is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // Reached only when the service resolved, so the window joins the list only after its
            // content is set.
            wfs.AddWindowToExceptList((Window)sender);
        }

        private void TitleBar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.CaptureMouse();
                this.ReleaseMouseCapture();
            }
        }
    }
}
