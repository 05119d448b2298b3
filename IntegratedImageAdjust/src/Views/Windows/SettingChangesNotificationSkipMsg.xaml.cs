/*
 * Shows a dialog that remembers where the user last dropped it. After loading it reorders itself
 * in the Z order against the process's main window handle, then uses the saved position when that
 * feature is on and the whole dialog fits on one screen. Otherwise it centers on its owner. A drag
 * that changes the position writes it into the shared AppConfigDatas and flags it, and the close
 * button saves the settings file only when that flag is set.
 */
using log4net.Repository.Hierarchy;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Screen = System.Windows.Forms.Screen;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// Interaction logic for SettingChangesNotificationSkipMsg.xaml
    /// </summary>
    public partial class SettingChangesNotificationSkipMsg : Window
    {
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_SHOWWINDOW = 0x0040;

        private IntPtr mainWindowHandle = IntPtr.Zero;
        /// <summary>
        /// Set by a drag that changed the stored position and cleared once the settings file is
        /// written, so a dialog that wasn't dragged never saves.
        /// </summary>
        private bool isSaveJson = false;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        public SettingChangesNotificationSkipMsg()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            // Saved here for the Z-order call in Window_Loaded.
            mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
        }
        /// <summary>
        /// 閉じるボタンが押された場合の処理
        /// </summary>
        /// <param name="sender">閉じるボタンのオブジェクト</param>
        /// <param name="e">イベント</param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
            if (isSaveJson)
            {
                Utilities.Utilities.WriteSettingJson();
                isSaveJson = false;
            }
        }

        /// <summary>
        /// ウィンドウ読み込み時の処理
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            // The zero coordinates and size are ignored because of the NOSIZE and NOMOVE flags.
            SetWindowPos(hWnd, mainWindowHandle, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);
            SetCustomWindowPosition();
        }

        private void SetCustomWindowPosition()
        {
            var allScreens = Screen.AllScreens;

            // The stored doubles are truncated to whole pixels for the screen bounds checks.
            int screenX = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX;
            int screenY = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY;

            // Both corners must lie on one screen: saved (100, 50) with a 400×200 dialog needs a
            // screen containing (100, 50) and (500, 250).
            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove && allScreens.Any(x =>
                   x.Bounds.Contains(screenX, screenY)
                   && x.Bounds.Contains(screenX + (int)ActualWidth, screenY + (int)ActualHeight)))
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                this.Left = screenX;
                this.Top = screenY;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        private void TipMessageCheckBox_Click(object sender, RoutedEventArgs e) { }

        #region Common
        /// <summary>
        /// マウスが押された場合は、ドラッグ可能に対応する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove returns once the button is released, so Left and Top then hold the
                // dropped position.
                DragMove();
                if (this.Left != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX
                || this.Top != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY)
                {
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX = this.Left;
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY = this.Top;
                    // Turns on the saved-position branch for later dialogs.
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove = true;
                    isSaveJson = true;
                }
            }
        }
        #endregion
    }
}
