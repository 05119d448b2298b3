/*
 * Shows a notification dialog owned by the main window. On load it places itself in the z-order
 * relative to the process main window, then moves to a saved position or centres itself. Dragging
 * by the border stores the new Left and Top in the shared app configuration and sets a
 * pending-save flag. The close button writes the settings JSON only when that flag is set.
 */
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using WinForms = System.Windows.Forms;
using Point = System.Windows.Point;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// AZSSettingChangesNotificationMessage.xaml 的交互逻辑
    /// </summary>
    public partial class AZSSettingChangesNotificationMessage : Window
    {
        /// <summary>
        /// Win32 SetWindowPos flags that keep the current size and position and show the window, so
        /// the call in Window_Loaded changes only z-order.
        /// </summary>
        const uint SWP_NOSIZE = 0x0001;
        const uint SWP_NOMOVE = 0x0002;
        const uint SWP_SHOWWINDOW = 0x0040;
        [DllImport("user32.dll")]
        static extern bool SetWindowPos(
        IntPtr hWnd,
               IntPtr hWndInsertAfter,
               int X,
               int Y,
               int cx,
               int cy,
              uint uFlags);

        /// <summary>
        /// Main window handle of the process, read once here and passed as the insert-after window
        /// in Window_Loaded.
        /// </summary>
        nint mainWindowHandle;
        public AZSSettingChangesNotificationMessage()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
        }
        /// <summary>
        /// Set when a drag stored a new position in memory; cleared after the close button writes
        /// it to disk.
        /// </summary>
        bool isSaveJson;
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;

            this.Close();
            if (isSaveJson)
            {
                Utilities.Utilities.WriteSettingJson();
                isSaveJson = false;
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var wih = new WindowInteropHelper(this);
            IntPtr myWindowHandle = wih.Handle;
            // With mainWindowHandle as hWndInsertAfter, the dialog is placed just after that
            // window in the z-order; the zero position and size are ignored because of the flags.
            SetWindowPos(myWindowHandle, mainWindowHandle, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);
            SetCustomWindowPosition();
        }

        private void SetCustomWindowPosition()
        {
            WinForms.Screen[] allScreens = WinForms.Screen.AllScreens;
            int screenX = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX;
            int screenY = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY;

            // The saved point is used only if a drag was recorded and one screen holds both the
            // top-left corner and that corner plus the current size. For example, a saved X of
            // 1900 with a 400-wide dialog on a single 1920-wide screen fails, so the dialog is
            // centred.
            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove &&
                allScreens.Any(x => x.Bounds.Contains(screenX, screenY) && x.Bounds.Contains(screenX + (int)ActualWidth, screenY + (int)ActualHeight)))
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                this.Left = screenX;
                this.Top = screenY;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void TipMessageCheckBox_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove returns only after the mouse button is released, so Left and Top read
                // below are the dropped position.
                DragMove();
                {
                    // 保存位置到配置文件或设置中
                    if (Left!=GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionX||
                        Top != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionY)
                    {
                        GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX = Left;
                        GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY = Top;
                        GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove = true;
                        isSaveJson = true;
                    }
                }
            }
        }
    }
}
