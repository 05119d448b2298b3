/*
 * Shows a modal prompt window. Its static methods build an instance, fill its title, content,
 * icon, buttons and progress bar through write-only properties, then block in ShowDialog until a
 * button or finished background work closes it. The error-code variants look up localized texts
 * for a code and fill a three-part panel and a numeric code line instead of the plain content
 * text. On load the window is placed in Z-order relative to the process main window, and it moves
 * to a stored position when one exists and fits on a screen. Dragging the window records its
 * position in shared settings, which OnClosed writes out, and a static abort flag links the close
 * button to the progress dialog's background work.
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
using System.Threading.Tasks;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// 公共信息提示框
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
        /// <summary>
        /// These SetWindowPos flags keep the current size and position and show the window. Because
        /// of them, the zero X, Y, cx and cy arguments in Window_Loaded are ignored and only the
        /// Z-order changes.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_SHOWWINDOW = 0x0040;

        /// <summary>
        /// This Win32 call is made once, when the window loads. Its bool return value is not
        /// checked.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter,
           int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// 按钮类型
        /// </summary>
        public enum ButtonType
        {
            /// <summary>
            /// 关闭
            /// </summary>
            Close,
            /// <summary>
            /// 确定
            /// </summary>
            Confirm
        }

        /// <summary>
        /// 图标类型
        /// </summary>
        public enum IconType
        {
            //无
            None,
            /// <summary>
            /// 成功
            /// </summary>
            Success,
            /// <summary>
            /// 警告
            /// </summary>
            Warning,
            /// <summary>
            /// 错误
            /// </summary>
            Error,
            /// <summary>
            /// 信息
            /// </summary>
            Info,
        }

        /// <summary>
        /// Handle of the process main window, read once at construction and used as the Z-order
        /// reference in Window_Loaded. Process.MainWindowHandle is IntPtr.Zero when the process has
        /// no main window yet.
        /// </summary>
        private IntPtr mainWindowHandle;

        /// <summary>
        /// 构造函数
        /// </summary>
        private MessageBoxWindow()
        {
            // Builds the XAML controls. Every property setter below writes to them, so this must
            // run before any setter does.
            InitializeComponent();

            this.mainWindowHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
        }

        private  void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The native handle exists by the time Loaded fires, so WindowInteropHelper can supply
            // it here. Passing the main window handle as hWndInsertAfter makes Win32 place this
            // window directly after that window in Z-order.
            SetWindowPos(new WindowInteropHelper(this).Handle, mainWindowHandle, 0, 0, 0, 0,
                         SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);

            // Runs after the Z-order call and chooses between the stored dragged position and
            // centring on the owner.
            SetCustomWindowPosition();


        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="confirmBtnText">确认按钮文本</param>
        /// <param name="closeBtnText">关闭按钮文本</param>
        public MessageBoxWindow(Window owner, string title, string content, string confirmBtnText, string closeBtnText) : this()
        {
            {
                // Goes through the property setters, so an empty title collapses the title line
                // and an empty confirm text hides the confirm button. The plain content text shows
                // and the progress bar stays collapsed until a caller changes them.
                MessageTitle = title;
                MessageContent = content;
                ConfirmButtonText = confirmBtnText;
                CloseButtonText = closeBtnText;
                IsShowMessageContent = true;
                IsShowProgressBar = false;
                Owner = owner;

            }
        }

        /// <summary>
        /// 消息标题
        /// </summary>
        public string MessageTitle
        {
            // The setter is write-only and sends the text straight to titleTextBlock. Null or
            // empty text collapses the line so it takes no layout space.
            set
            {
                var title = value;
                if (string.IsNullOrEmpty(title))
                {
                    titleTextBlock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    titleTextBlock.Visibility = Visibility.Visible;
                }
                this.titleTextBlock.Text = title;
            }
        }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string MessageContent
        {
            set
            {
                // Only sets the text; whether it is seen depends on IsShowMessageContent.
                this.contentTextBlock.Text = value;
            }
        }

        /// <summary>
        /// 是否显示消息内容 文本或异常代码
        /// </summary>
        public bool IsShowMessageContent
        {
            set
            {
                // Switches between the plain text block and the errorContent panel. After each set
                // exactly one of them is visible: true shows the plain message, false shows the
                // error sections.
                if (value)
                {
                    contentTextBlock.Visibility = Visibility.Visible;
                    errorContent.Visibility = Visibility.Collapsed;
                }
                else
                {
                    contentTextBlock.Visibility = Visibility.Collapsed;
                    errorContent.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 消息图标
        /// </summary>
        public IconType MessageIcon
        {
            set
            {
                var type = value;
                // All four icons are collapsed first, so at most one is visible afterwards. None,
                // or any value outside the four named ones, leaves no icon shown.
                successIcon.Visibility = Visibility.Collapsed;
                warningIcon.Visibility = Visibility.Collapsed;
                errorIcon.Visibility = Visibility.Collapsed;
                infoIcon.Visibility = Visibility.Collapsed;
                if (type == IconType.Success)
                {
                    successIcon.Visibility = Visibility.Visible;
                }
                else if (type == IconType.Warning)
                {
                    warningIcon.Visibility = Visibility.Visible;
                }
                else if (type == IconType.Error)
                {
                    errorIcon.Visibility = Visibility.Visible;
                }
                else if (type == IconType.Info)
                {
                    infoIcon.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 确定按钮文本
        /// </summary>
        public string ConfirmButtonText
        {
            set
            {
                confirmBtn.Content = value;
                // Null or empty text uses Hidden rather than Collapsed, so the button keeps its
                // layout slot and nothing shifts. ShowDialog passes "" by default, which gives a
                // dialog with only the close button.
                if (string.IsNullOrEmpty(value))
                {
                    confirmBtn.Visibility = Visibility.Hidden;
                }
                else
                {
                    confirmBtn.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 关闭按钮文本
        /// </summary>
        public string CloseButtonText
        {
            set
            {
                // Unlike the confirm button, empty text does not hide this one. That is why all
                // the static methods except ShowProgresssDialog substitute a localized default
                // close text.
                closeBtn.Content = value;
            }
        }

        /// <summary>
        /// 是否显示进度条
        /// </summary>
        public bool IsShowProgressBar
        {
            set
            {
                if (value)
                {
                    progressBar.Visibility = Visibility.Visible;
                }
                else
                {
                    // Collapsed rather than Hidden, so a dialog without progress reserves no space
                    // for the bar.
                    progressBar.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 按钮点击结果
        /// </summary>
        public ButtonType ButtonClickResult
        {
            get
            {
                // Reads Confirm only after ConfirmBtnClick. In every other case it keeps its
                // initial Close, including when the progress work closes the window.
                return this._clickButtonType;
            }
        }

        /// <summary>
        /// 消息对话框方法
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="confirmButtonText">确认按钮文本</param>
        /// <param name="closeButtonText">关闭按钮文本</param>
        /// <returns></returns>
        public static bool? ShowDialog(Window owner, string title, string content, string confirmButtonText = "", string closeButtonText = "")
        {
            //添加判空 若无owner则以当前窗口为owner 保证messageBox窗口可以一直置顶
            if (owner is null)
            {
                // A null owner falls back to the application's main window. That window then
                // serves as the owner for CenterOwner placement.
                owner = Application.Current.MainWindow;
            }

            // Empty close text becomes the localized GL_Close text. An empty confirm text is left
            // as it is, which hides the confirm button.
            if (string.IsNullOrEmpty(closeButtonText))
            {
                closeButtonText = Utilities.LanguageUtils.GetLanguageText("GL_Close");
            }
            // The constructor already applies the texts and defaults. The assignments that follow
            // fix the window chrome: no resizing and no taskbar entry.
            MessageBoxWindow messageBox = new MessageBoxWindow(owner, title, content, confirmButtonText, closeButtonText);
            messageBox.IsShowMessageContent = true;
            messageBox.IsShowProgressBar = false;
            messageBox.Owner = owner;
            messageBox.ResizeMode = ResizeMode.NoResize;
            messageBox.ShowInTaskbar = false;
            // Blocks in a nested message loop until the window closes. It returns true after a
            // Confirm click and false after a Close click.
            return messageBox.ShowDialog();
        }
        /// <summary>
        /// 消息对话框方法
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="confirmButtonText">确认按钮文本</param>
        /// <param name="closeButtonText">关闭按钮文本</param>
        /// <returns></returns>
        public static bool? ShowDialog(Window owner, IconType iconType, string title, string content, string confirmButtonText = "", string closeButtonText = "")
        {
            //添加判空 若无owner则以当前窗口为owner 保证messageBox窗口可以一直置顶
            if (owner is null)
            {
                owner = Application.Current.MainWindow;
            }

            if (string.IsNullOrEmpty(closeButtonText))
            {
                closeButtonText = Utilities.LanguageUtils.GetLanguageText("GL_Close");
            }
            MessageBoxWindow messageBox = new MessageBoxWindow(owner, title, content, confirmButtonText, closeButtonText);
            messageBox.IsShowMessageContent = true;
            messageBox.IsShowProgressBar = false;
            messageBox.Owner = owner;
            messageBox.ResizeMode = ResizeMode.NoResize;
            messageBox.ShowInTaskbar = false;
            // Same steps as the overload without an icon, plus the icon. The icon is set before
            // ShowDialog, so it is in place on first display.
            messageBox.MessageIcon = iconType;
            return messageBox.ShowDialog();
        }

        /// <summary>
        /// 带后台任务处理方法的方法
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="confirmButtonText">确认按钮文本</param>
        /// <param name="closeButtonText">关闭按钮文本</param>
        /// <param name="isShowProcess">是否显示进度条</param>
        /// <param name="iconType">抬头图标</param>
        /// <param name="work"></param>
        /// <param name="processWork"></param>
        /// <returns></returns>
        public static bool? ShowProgresssDialog(Window owner, string title, string content, string confirmButtonText, string closeButtonText, bool isShowProcess, IconType iconType, Action work, Action<ProgressBar> processWork = null)
        {
            if (owner is null)
            {
                owner = Application.Current.MainWindow;
            }

            // Close text is not defaulted here, so an empty closeButtonText leaves an empty close
            // button.
            MessageBoxWindow messageBox = new MessageBoxWindow(owner, title, content, confirmButtonText, closeButtonText);
            messageBox.IsShowMessageContent = true;
            messageBox.Owner = owner;
            messageBox.ResizeMode = ResizeMode.NoResize;
            messageBox.ShowInTaskbar = false;
            messageBox.MessageIcon = iconType;
            messageBox.IsShowProgressBar = isShowProcess;
            // Determinate mode, so processWork can move the bar by setting its Value.
            messageBox.progressBar.IsIndeterminate = false;
            // Declared before the task lambda and assigned later. The completion callback
            // therefore reads whatever timer holds when it runs, and it checks for null.
            DispatcherTimer timer = null;
            // The flag is static and shared by every MessageBoxWindow, so it is cleared at the
            // start of each call. CloseBtnClick sets it, and the completion callback reads it.
            MessageBoxWindow.isAbort = false;

            if (work != null)
            {
                // The work runs on a thread-pool thread. The dialog closes itself through its own
                // dispatcher once the work returns, unless it was aborted first. The work
                // has no way to be cancelled and keeps running after an abort. Any exception it
                // throws is caught, and the dialog still closes, with a false result.
                Task.Factory.StartNew(() =>
                {
                    if (work != null)
                    {
                        bool succeeded = false;
                        try
                        {
                            work();
                            succeeded = true;
                        }
                        catch (Exception ex)
                        {
                            LogUtils.Error(ex);
                        }
                        // Uses the dialog's own Dispatcher, so this works even when owner is null.
                        messageBox.Dispatcher.Invoke(() =>
                        {
                            // When the flag is set, CloseBtnClick has already closed the window
                            // with a false result. So only the timer is stopped here.
                            if (MessageBoxWindow.isAbort)
                            {
                                if (timer != null)
                                {
                                    timer.Stop();
                                }
                                return;
                            }
                            // Stops the ticks before closing, so processWork is not called again
                            // once the work has ended.
                            if (timer != null)
                            {
                                timer.Stop();
                            }
                            // Setting DialogResult both ends ShowDialog and marks success or failure.
                            // ButtonClickResult stays Close on this path.
                            messageBox.DialogResult = succeeded;
                            messageBox.Close();

                        });

                    }
                });
            }

            // Without processWork, this method never updates the bar after the dialog opens.
            if (processWork != null)
            {
                // A DispatcherTimer created here ticks on this UI thread, so processWork may touch
                // the ProgressBar directly. It receives the bar every 0.5 s; for example, 10 s of
                // work gives about 20 calls.
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(0.5); // 设置定时器间隔为0.5秒
                timer.Tick += (s, e) =>
                {
                    processWork(messageBox.progressBar); // 将处理方法设为进度条进度变化方法
                };
                timer.Start();
            }

            // Blocks until the completion callback or a button closes the window. True means the
            // work finished without an exception or Confirm was clicked. False means the work
            // threw or Close was clicked.
            return messageBox.ShowDialog();


        }

        /// <summary>
        /// 消息对话框方法
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="confirmButtonText">确认按钮文本</param>
        /// <param name="closeButtonText">关闭按钮文本</param>
        /// <returns></returns>
        public static bool? ShowInfoDialog(Window owner, string titleKey, string contentKey, string confirmButtonTextKey = "", string closeButtonTextKey = "")
        {
            //添加判空 若无owner则以当前窗口为owner 保证messageBox窗口可以一直置顶
            if (owner is null)
            {
                owner = Application.Current.MainWindow;
            }
            // Every text arrives as a language key and is resolved here. An empty confirm key
            // yields empty text and hides the confirm button. An empty close key falls back to
            // GL_Close.
            var title = LanguageUtils.GetLanguageText(titleKey);
            var content = LanguageUtils.GetLanguageText(contentKey);
            var confirmButtonText = string.IsNullOrEmpty(confirmButtonTextKey) ? string.Empty : LanguageUtils.GetLanguageText(confirmButtonTextKey);
            var closeButtonText = string.IsNullOrEmpty(closeButtonTextKey) ? LanguageUtils.GetLanguageText("GL_Close") : LanguageUtils.GetLanguageText(closeButtonTextKey);

            MessageBoxWindow messageBox = new MessageBoxWindow(owner, title, content, confirmButtonText, closeButtonText);
            messageBox.IsShowMessageContent = true;
            messageBox.IsShowProgressBar = false;
            messageBox.Owner = owner;
            messageBox.ResizeMode = ResizeMode.NoResize;
            messageBox.ShowInTaskbar = false;
            // The icon is fixed to Info; the rest is built the same way ShowDialog builds it.
            messageBox.MessageIcon = IconType.Info;
            return messageBox.ShowDialog();
        }

        /// <summary>
        /// 消息对话框方法
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="confirmButtonText">确认按钮文本</param>
        /// <param name="closeButtonText">关闭按钮文本</param>
        /// <returns></returns>
        public static bool? ShowWarningDialog(Window owner, string titleKey, string contentKey, string confirmButtonTextKey = "", string closeButtonTextKey = "")
        {
            //添加判空 若无owner则以当前窗口为owner 保证messageBox窗口可以一直置顶
            if (owner is null)
            {
                owner = Application.Current.MainWindow;
            }
            var title = LanguageUtils.GetLanguageText(titleKey);
            var content = LanguageUtils.GetLanguageText(contentKey);
            // Same key resolution as ShowInfoDialog; only the fixed Warning icon differs.
            var confirmButtonText = string.IsNullOrEmpty(confirmButtonTextKey) ? string.Empty : LanguageUtils.GetLanguageText(confirmButtonTextKey);
            var closeButtonText = string.IsNullOrEmpty(closeButtonTextKey) ? LanguageUtils.GetLanguageText("GL_Close") : LanguageUtils.GetLanguageText(closeButtonTextKey);

            MessageBoxWindow messageBox = new MessageBoxWindow(owner, title, content, confirmButtonText, closeButtonText);
            messageBox.IsShowMessageContent = true;
            messageBox.IsShowProgressBar = false;
            messageBox.Owner = owner;
            messageBox.ResizeMode = ResizeMode.NoResize;
            messageBox.ShowInTaskbar = false;
            messageBox.MessageIcon = IconType.Warning;
            return messageBox.ShowDialog();
        }

        /// <summary>
        /// 消息对话框方法
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="confirmButtonTextKey">确认按钮文本</param>
        /// <param name="closeButtonTextKey">关闭按钮文本</param>
        /// <returns></returns>
        public static bool? ShowWarningDialog(Window owner, ErrorCode errorCode, string confirmButtonText = "", string closeButtonText = "")
        {
            //添加判空 若无owner则以当前窗口为owner 保证messageBox窗口可以一直置顶
            if (owner is null)
            {
                owner = Application.Current.MainWindow;
            }

            if (string.IsNullOrEmpty(closeButtonText))
            {
                closeButtonText = LanguageUtils.GetLanguageText("GL_Close");
            }
            // Gets the title key and three description keys for the code. Each key is translated,
            // and a blank translation later collapses its section.
            ErrorCodeClass errorInfo = ErrorCodeHelper.GetErrorInfo(errorCode);
            var title = LanguageUtils.GetLanguageText(errorInfo.Title);
            var happenInfo = LanguageUtils.GetLanguageText(errorInfo.HappenInfo);
            var causeInfo = LanguageUtils.GetLanguageText(errorInfo.CauseInfo);
            var approachInfo = LanguageUtils.GetLanguageText(errorInfo.ApproachInfo);

            // Content is empty and IsShowMessageContent is false, so the errorContent panel takes
            // the place of the plain text block.
            MessageBoxWindow messageBox = new MessageBoxWindow(owner, title, string.Empty, confirmButtonText, closeButtonText);
            messageBox.IsShowProgressBar = false;
            messageBox.IsShowMessageContent = false;
            messageBox.Owner = owner;
            messageBox.ResizeMode = ResizeMode.NoResize;
            messageBox.MessageIcon = IconType.Warning;
            messageBox.ShowInTaskbar = false;

            // Whitespace-only text counts as missing, so the section is collapsed instead of being
            // shown empty.
            if (string.IsNullOrWhiteSpace(happenInfo))
            {
                messageBox.contentHappen.Visibility = Visibility.Collapsed;
            }
            else
            {
                // contentHappen内容
                messageBox.contentHappen.Text = happenInfo;
            }

            if (string.IsNullOrWhiteSpace(causeInfo))
            {
                messageBox.contentCause.Visibility = Visibility.Collapsed;
            }
            else
            {
                // contentCause内容
                messageBox.contentCause.Text = causeInfo;
            }

            if (string.IsNullOrWhiteSpace(approachInfo))
            {
                messageBox.contentApproach.Visibility = Visibility.Collapsed;
            }
            else
            {
                // contentApproach内容
                messageBox.contentApproach.Text = approachInfo;
            }



            return messageBox.ShowDialog();
        }

        /// <summary>
        /// 消息对话框方法
        /// </summary>
        /// <param name="errorCode">错误码</param>
        /// <param name="confirmButtonTextKey">确认按钮文本</param>
        /// <param name="closeButtonTextKey">关闭按钮文本</param>
        /// <returns></returns>
        public static bool? ShowErrorDialog(Window owner, ErrorCode errorCode, string confirmButtonText = "", string closeButtonText = "")
        {
            //添加判空 若无owner则以当前窗口为owner 保证messageBox窗口可以一直置顶
            if (owner is null)
            {
                owner = Application.Current.MainWindow;
            }


            if (string.IsNullOrEmpty(closeButtonText))
            {
                closeButtonText = LanguageUtils.GetLanguageText("GL_Close");
            }
            ErrorCodeClass errorInfo = ErrorCodeHelper.GetErrorInfo(errorCode);
            var title = LanguageUtils.GetLanguageText(errorInfo.Title);
            var happenInfo = LanguageUtils.GetLanguageText(errorInfo.HappenInfo);
            var causeInfo = LanguageUtils.GetLanguageText(errorInfo.CauseInfo);
            var approachInfo = LanguageUtils.GetLanguageText(errorInfo.ApproachInfo);
            // Localized label placed in front of the number on the code line.
            var code = LanguageUtils.GetLanguageText("GL_ErrorCode");


            MessageBoxWindow messageBox = new MessageBoxWindow(owner, title, string.Empty, confirmButtonText, closeButtonText);
            messageBox.IsShowProgressBar = false;
            messageBox.IsShowMessageContent = false;
            messageBox.Owner = owner;
            messageBox.ResizeMode = ResizeMode.NoResize;
            messageBox.MessageIcon = IconType.Error;
            messageBox.ShowInTaskbar = false;

            // Keeps the low 24 bits of the code. For example, 0x12345678 becomes 0x345678, which
            // is shown in decimal as 3430008.
            uint errorCodeTemp = (uint)errorInfo.Code & 0x00FFFFFF;

            // A nonzero DispCode replaces the masked value as the number shown.
            if (errorInfo.DispCode != 0)
            {
                errorCodeTemp = errorInfo.DispCode;
            }

            // Whitespace-only section text collapses that section, just as in ShowWarningDialog.
            if (string.IsNullOrWhiteSpace(happenInfo))
            {
                messageBox.contentHappen.Visibility = Visibility.Collapsed;
            }
            else
            {
                // contentHappen内容
                messageBox.contentHappen.Text = happenInfo;
            }

            if (string.IsNullOrWhiteSpace(causeInfo))
            {
                messageBox.contentCause.Visibility = Visibility.Collapsed;
            }
            else
            {
                // contentCause内容
                messageBox.contentCause.Text = causeInfo;
            }

            if (string.IsNullOrWhiteSpace(approachInfo))
            {
                messageBox.contentApproach.Visibility = Visibility.Collapsed;
            }
            else
            {
                // contentApproach内容
                messageBox.contentApproach.Text = approachInfo;
            }

            // A zero number hides the code line entirely.
            if (errorCodeTemp == 0)
            {
                // contentCode内容
                messageBox.contentCode.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Takes the fourth byte of the raw errorCode as BitConverter writes it. On a
                // little-endian machine that is the top byte: 0xAA000123 gives 23-01-00-AA, so the
                // fragment is AA.
                string fragment = BitConverter.ToString(BitConverter.GetBytes((uint)errorCode)).Split('-')[3];

                if ("AA".Equals(fragment))
                {
                    // When that byte is AA, the line stays visible but shows the label followed by
                    // 0 instead of the number.
                    errorCodeTemp = 0;
                }

                messageBox.contentCode.Text = code + errorCodeTemp;
                messageBox.contentCode.Visibility = Visibility.Visible;
            }
            return messageBox.ShowDialog();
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

                // Only the left button starts a drag. DragMove returns after the button is
                // released, so Left and Top read afterwards are where the window was dropped.
                this.DragMove();

                if (this.Left != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionX || this.Top != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionY)
                {
                    // Stores the drop point in shared settings and marks the dialog as moved, so
                    // SetCustomWindowPosition reuses the point for later dialogs. The file itself
                    // is written in OnClosed.
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX = this.Left;
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY = this.Top;
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove = true;
                    isSaveJson = true;
                }


            }

        }

        /// <summary>
        /// 按钮点击结果
        /// </summary>
        private ButtonType _clickButtonType = ButtonType.Close;

        /// <summary>
        /// Set only by a drag that updated the stored position. OnClosed writes the settings only
        /// while it is true.
        /// </summary>
        private bool isSaveJson = false;

        /// <summary>
        /// Static, so a single value spans all instances. ShowProgresssDialog resets it on each
        /// call, and only CloseBtnClick sets it.
        /// </summary>
        private static bool isAbort = false;

        private void ConfirmBtnClick(object sender, RoutedEventArgs e)
        {
            this._clickButtonType = ButtonType.Confirm;
            // Setting DialogResult ends ShowDialog with true, and ButtonClickResult then reports
            // Confirm.
            this.DialogResult = true;
            this.Close();
        }

        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            // Compares the button text with the localized CMS_S_SendM_SendingSAbort text. Any
            // other close text closes the window without touching the abort flag.
            if ((string)this.closeBtn.Content == LanguageUtils.GetLanguageText("CMS_S_SendM_SendingSAbort"))
            {
                isAbort = true;
            }
            this._clickButtonType = ButtonType.Close;
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// 设置公共提示框位置
        /// </summary>
        private void SetCustomWindowPosition()
        {
            // 获取屏幕信息

            var screens = System.Windows.Forms.Screen.AllScreens;
            // The stored coordinates are truncated to int for the screen test; for example, 100.7
            // becomes 100.
            int screenX = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX;
            int screenY = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY;

            // 如果便携式弹窗移动过，就使用用户拖动后的位置
            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove && screens.Any(x => x.Bounds.Contains(screenX, screenY) && x.Bounds.Contains(screenX + ((int)ActualWidth), screenY + ((int)ActualHeight))))
            {
                // Reached only when the dialog was dragged before and some screen contains both
                // the stored top-left corner and that corner plus ActualWidth and ActualHeight.
                // For example, X 1700 with width 400 on one 1920-wide screen fails, because 2100
                // lies off-screen.
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = screenX;//设置距Left位置
                Top = screenY;

            }
            else
            { //否则保留原来的位置
                // Otherwise the window centres on its owner, including when the stored point lies
                // on a screen that is no longer attached.
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                return;
            }

        }


        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Writes the whole settings JSON once per dialog, after it closes, and only when a
            // drag changed the stored position. The flag is then cleared.
            if (isSaveJson)
            {
                Utilities.Utilities.WriteSettingJson();
                isSaveJson = false;

            }

        }
    }
}
