using System.Windows;
using Wpf.Ui.Controls;

namespace LorviZa.Utilities
{
    /// <summary>
    /// Shows a page in a window of its own, over the main window. A page shown as a dialog reports
    /// its result in its Tag before it closes its window (Utilities.CloseWindow).
    /// </summary>
    public static class PopWindowHelper
    {
        /// <summary>
        /// Creates the window that hosts the page, sized to the page, owned by the main window.
        /// </summary>
        private static UiWindow CreateWindow(FrameworkElement content)
        {
            var window = new UiWindow();
            if (Application.Current?.MainWindow != null && Application.Current.MainWindow.IsLoaded)
            {
                window.Owner = Application.Current.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            window.Content = content;
            if (double.IsNaN(content.Width) || double.IsNaN(content.Height))
            {
                window.SizeToContent = SizeToContent.WidthAndHeight;
            }
            else
            {
                window.Width = content.Width;
                window.Height = content.Height;
            }
            window.ExtendsContentIntoTitleBar = true;
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            return window;
        }

        /// <summary>
        /// Shows the page as a modal dialog; true when the page left true in its Tag.
        /// </summary>
        public static bool ShowDialogWindow(FrameworkElement content)
        {
            return ShowDialogWindowByResult(content) is bool result && result;
        }

        /// <summary>
        /// Shows the page as a modal dialog and returns what the page left in its Tag.
        /// </summary>
        public static object ShowDialogWindowByResult(FrameworkElement content)
        {
            var window = CreateWindow(content);
            window.ShowDialog();
            return content.Tag;
        }

        /// <summary>
        /// Shows the page in a window, modal or not, and returns the window.
        /// </summary>
        public static UiWindow ShowDialogWindowByWindow(FrameworkElement content, bool isModal)
        {
            var window = CreateWindow(content);
            if (isModal)
            {
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
            return window;
        }

        /// <summary>
        /// Shows the page in a modeless, resizable window of the given size, centred on the main
        /// window.
        /// </summary>
        public static UiWindow ShowWindow(FrameworkElement content, int height, int width)
        {
            var window = CreateWindow(content);
            window.SizeToContent = SizeToContent.Manual;
            window.ResizeMode = ResizeMode.CanResize;
            window.Height = height;
            window.Width = width;
            window.Show();
            return window;
        }

        /// <summary>
        /// Shows the page in a modeless, resizable window with the given size and position (the
        /// place where it was last closed).
        /// </summary>
        public static UiWindow ShowWindow(FrameworkElement content, int height, int width, int left, int top)
        {
            var window = CreateWindow(content);
            window.SizeToContent = SizeToContent.Manual;
            window.ResizeMode = ResizeMode.CanResize;
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Height = height;
            window.Width = width;
            window.Left = left;
            window.Top = top;
            window.Show();
            return window;
        }

        /// <summary>
        /// Left, top, width and height of the main window on the screen (the work area of the
        /// screen when maximised); the given window's own when there is no main window.
        /// </summary>
        public static (double left, double top, double width, double height) GetMainWindowPos(Window window)
        {
            Window mainWindow = Application.Current?.MainWindow ?? window;
            if (mainWindow.WindowState == WindowState.Maximized)
            {
                var handle = new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle;
                var area = System.Windows.Forms.Screen.FromHandle(handle).WorkingArea;
                var source = PresentationSource.FromVisual(mainWindow);
                double scaleX = source?.CompositionTarget?.TransformFromDevice.M11 ?? 1.0;
                double scaleY = source?.CompositionTarget?.TransformFromDevice.M22 ?? 1.0;
                return (area.Left * scaleX, area.Top * scaleY, area.Width * scaleX, area.Height * scaleY);
            }
            return (mainWindow.Left, mainWindow.Top, mainWindow.ActualWidth, mainWindow.ActualHeight);
        }
    }
}
