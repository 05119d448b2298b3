/*
 * Shows a tip window owned by the main window, with a do-not-show-again checkbox, and remembers
 * where the user drags it. On load it calls SetWindowPos with the process main window handle as
 * the insert-after window, then picks either the saved position or the screen center. The checkbox
 * and dragging write into the shared GlobalSettingModeService settings and set isSaveJson. The
 * close button writes the settings file only when that flag is set.
 */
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
using Wpf.Ui.Controls;
using static LorviZa.Utilities.ErrorCodeHelper;

namespace LorviZa.Views.Windows
{
    /// <summary> 项目自动调整提示 </summary>
    public partial class ProjectorAutoAdjustTipMessage : Window
    {
        #region 字段
        /// <summary>
        /// SetWindowPos flags that keep the current size and position and show the window, so only
        /// the z-order changes.
        /// </summary>
        private const UInt32 SWP_NOSIZE = 0x0001;
        private const UInt32 SWP_NOMOVE = 0x0002;
        private const UInt32 SWP_SHOWWINDOW = 0x0040;

        /// <summary>
        /// Used as hWndInsertAfter in the SetWindowPos call on load.
        /// </summary>
        private IntPtr mainWindowHandle;
        /// <summary>
        /// Set by the checkbox or by a drag that changes the position; the close button writes
        /// settings only when it is true, then resets it.
        /// </summary>
        private bool isSaveJson = false;
        #endregion

        #region 方法
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(
            IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        #endregion

        #region 构造函数
        /// <summary> 初始化ProjectorAutoAdjustTipMessage类的新实例 </summary>
        public ProjectorAutoAdjustTipMessage()
        {
            InitializeComponent();
            this.Owner = System.Windows.Application.Current.MainWindow;
            mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
        }
        #endregion

        #region 关闭按钮处理
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();

            if (isSaveJson)
            {
                // Writes the in-memory settings changed in this window to the settings file.
                Utilities.Utilities.WriteSettingJson();
                isSaveJson = false;
            }
    
        }
        #endregion

        #region 窗口显示完成时的处理
        /// <summary> 窗口加载完时将窗口置顶  </summary>
        /// <param name="sender"> 窗口 </param>
        /// <param name="e"> 路由事件参数 </param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The HWND exists once the window has loaded, so this call belongs here rather than in
            // the constructor.
            SetWindowPos(
            new WindowInteropHelper(this).Handle, mainWindowHandle,
             0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);

            SetCustomWindowPosition();
        }

        /// <summary> 设置窗体位置 </summary>
        private void SetCustomWindowPosition()
        {
            var screens = System.Windows.Forms.Screen.AllScreens;
            // 读取 Json中保存的位置信息
            var screenX = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX;
            var screenY = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY;
            // True only when one screen holds both the saved top-left corner and the point one
            // window size further. For example, a saved (1900, 100) with a 400-wide window on a
            // single 1920-wide screen fails, and the window is centered instead.
            var targetScreen = screens.Any(x => x.Bounds.Contains(screenX, screenY) &&
            x.Bounds.Contains(screenX + (int)this.ActualWidth, screenY + (int)this.ActualHeight));
            // The saved position is used only after the user has dragged a message box at least
            // once and the position still fits on a screen.
            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove && targetScreen)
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

        #endregion

        #region 不在显示
        private void TipMessageCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, and .Value requires a two-state checkbox. The setting stays
            // in memory until the close button writes it.
            GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNotShowAgaginBlackLevelPjSetting = TipMessageCheckBox.IsChecked.Value;
            isSaveJson = true;
        }
        #endregion

        #region 拖动处理
        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // DragMove blocks until the mouse is released, so Left and Top below already hold
                // the final position.
                this.DragMove();
                if (this.Left != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionX ||
                    this.Top != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionY)
                {
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX = this.Left;
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY = this.Top;
                    // Marks that the user has dragged the window, which makes
                    // SetCustomWindowPosition reuse the stored position next time.
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove = true;
                    isSaveJson = true;
                }
            }
        }
        #endregion
    }
}
