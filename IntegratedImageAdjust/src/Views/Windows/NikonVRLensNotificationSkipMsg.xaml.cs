/*
 * Shows a notice window owned by the application's main window. It has a checkbox whose state is
 * stored as the do-not-show-again setting and a close button that ends the dialog with a false
 * result. On load it positions itself the way MessageBoxWindow does and reads and writes the same
 * stored message-box coordinates, so dragging either window moves where both appear next. Changes
 * made by the checkbox or a drag reach the settings JSON only when the close button is clicked.
 */
using log4net;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// Nikon VR镜片通知弹窗
    /// </summary>
    public partial class NikonVRLensNotificationSkipMsg : Window
    {
        /// <summary>
        /// These flags make the SetWindowPos call change only the Z-order and show the window.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_SHOWWINDOW = 0x0040;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
           int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// Main window handle read once in the constructor and used as the Z-order reference on
        /// load.
        /// </summary>
        private IntPtr mainWindowHandle;

        /// <summary>
        /// 构造函数
        /// </summary>
        public NikonVRLensNotificationSkipMsg()
        {
            InitializeComponent();
            // The owner is fixed to the application's main window at construction, so no caller
            // supplies one.
            this.Owner = Application.Current.MainWindow;
            this.mainWindowHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult ends ShowDialog with false. The settings write follows, and
            // this is the only place it happens.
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
            SetWindowPos(new WindowInteropHelper(this).Handle, mainWindowHandle, 0, 0, 0, 0,
                         SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);

            SetCustomWindowPosition();


        }

        /// <summary>
        /// 设置公共提示框位置
        /// </summary>
        private void SetCustomWindowPosition()
        {
            // 获取屏幕信息

            var screens = System.Windows.Forms.Screen.AllScreens;
            int screenX = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX;
            int screenY = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY;

            // 如果便携式弹窗移动过，就使用用户拖动后的位置
            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove && screens.Any(x => x.Bounds.Contains(screenX, screenY) && x.Bounds.Contains(screenX + ((int)ActualWidth), screenY + ((int)ActualHeight))))
            {
                // Uses the shared stored message-box position under the same rule as
                // MessageBoxWindow: the dialog must have been dragged before, and some screen must
                // hold the whole window.
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = screenX;//设置距Left位置
                Top = screenY;

            }
            else
            { //否则保留原来的位置
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                return;
            }

        }
        /// <summary>
        /// 记住切换框，保存进本地
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TipMessageCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (TipMessageCheckBox != null)
            {

                // IsChecked is null only for an indeterminate three-state box, and that state
                // leaves the setting unchanged.
                if (TipMessageCheckBox.IsChecked != null)
                {
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNotShowAgainNikonVRLensNotification = (bool)TipMessageCheckBox.IsChecked;
                    // Only marks the change; btnClose_Click writes it out.
                    isSaveJson = true;
                }
            }

        }

        /// <summary>
        /// 窗口鼠标按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {

                this.DragMove();

                if (this.Left != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionX || this.Top != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionY)
                {
                    // Writes the same MessageBoxDialogPosition settings that MessageBoxWindow
                    // uses, so the next message box opens at this point too.
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX = this.Left;
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY = this.Top;
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove = true;
                    isSaveJson = true;
                }

            }

        }
        /// <summary>
        /// Set by a checkbox click or a drag that changed settings. btnClose_Click writes the JSON
        /// only while it is true.
        /// </summary>
        private bool isSaveJson = false;


    }
}
