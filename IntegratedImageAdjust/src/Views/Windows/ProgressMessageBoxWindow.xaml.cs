/*
 * Shows modal message boxes through static helpers that build an instance, fill its title, body,
 * icon and button captions through write-only setters, and return the ShowDialog result.
 * ShowProgresssDialog also runs a work delegate on a thread-pool task and can poll progress
 * through a half-second DispatcherTimer. When the work finishes, it closes the dialog with
 * DialogResult true. The static isAbort flag, abortAction delegate and timer are shared by every
 * instance: ShowProgresssDialog sets them and CloseBtnClick reads them, so a later call replaces
 * the values an earlier open dialog relies on. ShowErrorDialog swaps the plain body for an error
 * panel filled from an error-code lookup.
 */
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using System;
using System.Windows;

namespace LorviZa.Views.Windows
{
    /// <summary> 定义消息弹出框窗体，并处理相关业务逻辑 </summary>
    public partial class ProgressMessageBoxWindow : Window
    {
        #region 枚举 - ButtonType
        /// <summary> 公开用于关闭弹框的按钮类型枚举 </summary>
        public enum ButtonType
        {
            /// <summary> 关闭 </summary>
            Close,
            /// <summary> 确认 </summary>
            Confirm
        }
        #endregion

        #region 枚举 - IconType
        /// <summary> 公开用于设置弹框显示的图标类型枚举 </summary>
        public enum IconType
        {
            /// <summary> 无图标 </summary>
            None,
            /// <summary> 成功图标 </summary>
            Success,
            /// <summary> 警告图标 </summary>
            Warning,
            /// <summary> 错误图标 </summary>
            Error,
            /// <summary> 信息图标 </summary>

            Info
        }
        #endregion
        #region 字段
        /// <summary> 表示消息弹框关闭时点击的按钮的类型 </summary>
        private ButtonType _clickButtonType = ButtonType.Close;

        /// <summary>
        /// Shared by all instances. It is reset to false when a progress dialog starts and set to
        /// true when the close button carries the abort caption, so the worker's completion and
        /// failure callbacks skip closing a window the user already aborted.
        /// </summary>
        private static bool isAbort;

        /// <summary>
        /// Abort callback handed to ShowProgresssDialog; CloseBtnClick invokes it and then clears
        /// it.
        /// </summary>
        private static System.Action abortAction;

        /// <summary>
        /// Progress poll timer of the latest ShowProgresssDialog call that supplied processWork. It
        /// stays null until such a call is made.
        /// </summary>
        static System.Windows.Threading.DispatcherTimer timer;

        #endregion

        #region 构造函数
        /// <summary> 消息框构造函数 </summary>
        private ProgressMessageBoxWindow()
        {
            // Loads the XAML that creates the named controls; every setter below touches them, so
            // the this() chaining must run before any assignment.
            InitializeComponent();
        }
        /// <summary> 消息框构造函数  (有标题)</summary>
        /// <param name="owner"> 父窗体 </param>
        /// <param name="title"> 标题 </param>
        /// <param name="content"> 内容 </param>
        /// <param name="confirmBtnText"> 确定按钮文本 </param>
        /// <param name="closeBtnText"> 关闭按钮文本 </param>
        public ProgressMessageBoxWindow(Window? owner, string title, string content, string confirmBtnText, string closeBtnText) : this()
        {
            // Each assignment goes through a setter that updates a control directly; nothing is
            // stored on the instance.
            MessageTitle = title;
            MessageContent = content;
            ConfirmButtonText = confirmBtnText;
            CloseButtonText = closeBtnText;
            // Defaults to the plain text body with no progress bar; the static helpers may change
            // these afterwards.
            IsShowMessageContent = true;
            IsShowProgressBar = false;
            Owner = owner;
        }
        #endregion

        #region 消息内容
        /// <summary> 获取或设置消息框的消息标题 </summary>
        public string MessageTitle
        {
            set
            {
                var title = value;
                // A null or empty title collapses the title block so it takes no layout space.
                if (string.IsNullOrEmpty(title))
                    titleTextBlock.Visibility = Visibility.Collapsed;
                else
                    titleTextBlock.Visibility = Visibility.Visible;
                titleTextBlock.Text = title;
            }
        }

        /// <summary> 获取或设置消息框的消息内容 </summary>
        public string MessageContent
        {
            set { contentTextBlock.Text = value; }
        }
        /// <summary> 获取消息内容或 ErrorId </summary>
        public bool IsShowMessageContent
        {
            set
            {
                // Exactly one of contentTextBlock and errorContent is visible after any
                // assignment.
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

        /// <summary> 设置消息框的消息图标 </summary>
        public IconType MessageIcon
        {
            set
            {
                var iconType = value;
                // All four icons are collapsed first so a reassignment never leaves two visible;
                // IconType.None matches no branch and leaves none shown.
                successIcon.Visibility = Visibility.Collapsed;
                warningIcon.Visibility = Visibility.Collapsed;
                errorIcon.Visibility = Visibility.Collapsed;
                infoIcon.Visibility = Visibility.Collapsed;
                if (iconType == IconType.Success)
                    successIcon.Visibility = Visibility.Visible;
                else if (iconType == IconType.Warning)
                    warningIcon.Visibility = Visibility.Visible;
                else if (iconType == IconType.Error)
                    errorIcon.Visibility = Visibility.Visible;
                else if (iconType == IconType.Info)
                    infoIcon.Visibility = Visibility.Visible;
            }
        }
        /// <summary> 获取或设置消息框的按钮内容 </summary>
        public string ConfirmButtonText
        {
            set
            {
                confirmBtn.Content = value;

                // Hidden, unlike Collapsed, keeps the button's space in the layout when no confirm
                // caption is given.
                if (string.IsNullOrEmpty(value))
                    confirmBtn.Visibility = Visibility.Hidden;
                else
                    confirmBtn.Visibility = Visibility.Visible;
            }
        }
        /// <summary> 获取或设置消息框的按钮内容 </summary>
        public string CloseButtonText
        {
            // The close button stays visible even with empty text. CloseBtnClick compares this
            // Content to decide whether a click aborts running work.
            set { closeBtn.Content = value; }
        }

        /// <summary> 显示进度条 </summary>
        public bool IsShowProgressBar
        {
            set
            {
                if (value)
                    progressBar.Visibility = Visibility.Visible;
                else
                    progressBar.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary> 公开消息框关闭时点击的按钮类型 </summary>
        public ButtonType ButtonClickResult => _clickButtonType;
        #endregion

        #region ShowDialog
        /// <summary> 简单文本通知消息框 - 提示确认必须使用该方法 (无图标)</summary>
        /// <param name="owner"> 父窗口 </param>
        /// <param name="title"> 标题内容 </param>
        /// <param name="content"> message </param>
        /// <param name="confirmButtonText"> 确认按钮上的文本内容, 如为空则不显示确认按钮 </param>
        /// <param name="closeButtonText"> 关闭按钮上的文本内容 </param>
        /// <returns> 消息框对话框处理结果 </returns>
        public static bool? ShowDialog(Window? owner, string title, string content, string confirmButtonText = "", string closeButtonText = "")
        {
            // A null owner falls back to Application.Current.MainWindow.
            owner ??= System.Windows.Application.Current.MainWindow;
            // An empty close caption becomes the localized GL_Close text, so the close button
            // always has a label.
            if (string.IsNullOrEmpty(closeButtonText))
                closeButtonText = LanguageUtils.GetLanguageText("GL_Close");

            var window = new ProgressMessageBoxWindow(owner, title, content, confirmButtonText, closeButtonText)
            {
                IsShowMessageContent = true,
                IsShowProgressBar = false,
                Owner = owner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
            };

            var result = window.ShowDialog();
            return result;
        }


        /// <summary> 简单文本通知消息框 - 提示确认必须使用该方法 </summary>
        /// <param name="owner"> 父窗口 </param>
        /// <param name="iconType"> 消息框的消息图标 </param>
        /// <param name="title"> 标题内容 </param>
        /// <param name="content"> 文本内容 </param>
        /// <param name="confirmButtonText"> 确认按钮上的文本内容, 如为空则不显示确认按钮 </param>
        /// <param name="closeButtonText"> 关闭按钮上的文本内容 </param>
        /// <returns> 消息框对话框处理结果 </returns>
        public static bool? ShowDialog(Window? owner, IconType iconType, string title, string content,
      string confirmButtonText = "", string closeButtonText = "")
        {
            owner ??= System.Windows.Application.Current.MainWindow;
            if (string.IsNullOrEmpty(closeButtonText))
                closeButtonText = LanguageUtils.GetLanguageText("GL_Close");

            // Same construction as the icon-less overload, plus MessageIcon, whose setter shows
            // only the matching icon.
            var window = new ProgressMessageBoxWindow(owner, title, content, confirmButtonText, closeButtonText)
            {
                IsShowMessageContent = true,
                IsShowProgressBar = false,
                Owner = owner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                MessageIcon = iconType
            };

            var result = window.ShowDialog();
            return result;
        }


        /// <summary> 进度条弹框 </summary>
        /// <param name="owner"> 父窗口 </param>
        /// <param name="iconType"> 消息框的消息图标 </param>
        /// <param name="title"> 标题内容 </param>
        /// <param name="content"> message </param>
        /// <param name="confirmButtonText"> 确认按钮上的文本内容, 如为空则不显示确认按钮 </param>
        /// <param name="closeButtonText"> 关闭按钮上的文本内容 </param>
        /// <param name="isShowProcess"> 是否打开进度条 </param>
        /// <param name="work"> 耗时操作 </param>
        /// <param name="abortwork"> 任务中断委托(外界传入,点击这个弹框进行其他操作处理) </param>
        /// <returns> 消息框对话框处理结果 </returns>
        public static bool? ShowProgresssDialog(Window? owner, string title, string content,
        string confirmButtonText, string closeButtonText, bool isShowProcess, IconType iconType, Action work, Action abortwork, Action<System.Windows.Controls.ProgressBar> processWork = null)
        {
            // The resolved owner is needed later, because the worker task marshals its completion
            // and failure handling through owner.Dispatcher.
            owner ??= System.Windows.Application.Current.MainWindow;

            // Stored statically so the instance handler CloseBtnClick can reach it; a new call
            // overwrites any earlier delegate.
            abortAction = abortwork;

            var window = new ProgressMessageBoxWindow(owner, title, content, confirmButtonText, closeButtonText);
            window.IsShowMessageContent = true;
            window.Owner = owner;
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowInTaskbar = false;
            window.MessageIcon = iconType;
            window.IsShowProgressBar = isShowProcess;
            // Determinate mode, so the values processWork writes into progressBar.Value are drawn
            // as a filled fraction.
            window.progressBar.IsIndeterminate = false;
            // Reset on each call, since the static flag may still be true from an earlier aborted
            // dialog.
            isAbort = false;

            if (processWork != null)
            {
                // Elapsed time counts ticks rather than reading the clock. Each tick adds 0.5 s,
                // so after 7 ticks the label reads 00:00:03, because 3.5 s is truncated by the
                // hh:mm:ss format.
                double elapsedTime = 0;
                // Replaces the static timer. A DispatcherTimer raises Tick on the dispatcher of
                // the thread that created it, here the UI thread, so processWork may touch the
                // progress bar directly.
                timer = new System.Windows.Threading.DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(0.5);
                timer.Tick += (s, e) =>
                {
                    processWork(window.progressBar);
                    // The percentage label truncates the bar value; for example, 42.7 shows as
                    // 42%.
                    window.progressTextBlock.Text = $"{(int)window.progressBar.Value}%";
                    elapsedTime += 0.5;
                    TimeSpan elapsed = TimeSpan.FromSeconds(elapsedTime);
                    window.timeTextBlock.Text = elapsed.ToString(@"hh\:mm\:ss");
                };
                timer.Start();
                // Local copy captured by the Closed handler, so closing this window stops its own
                // timer even after the static field is replaced.
                var dialogTimer = timer;
                window.Closed += (s, e) => dialogTimer.Stop();
            }

            if (work != null)
            {
                // Work runs on a thread-pool task that nothing awaits; the modal loop started
                // below keeps the UI responsive meanwhile.
                _ = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    if (work != null)
                    {
                        try
                        {
                            work();
                        }
                        catch
                        {
                            // On failure the window is closed on the UI thread without setting
                            // DialogResult, unless the user already aborted. The exception is then
                            // rethrown into the task.
                            owner.Dispatcher.Invoke(() =>
                            {
                                if (!isAbort)
                                {
                                    window.Close();
                                }
                            });
                            throw;
                        }
                        // Success path, run synchronously on the UI thread. It is skipped after an
                        // abort, because CloseBtnClick has already set DialogResult false and
                        // closed the window.
                        owner.Dispatcher.Invoke(() =>
                        {
                            if (!isAbort)
                            {
                                // The static timer is null when no call has supplied processWork.
                                if (timer != null)
                                {
                                    timer.Stop();
                                }
                                // True here makes the outer ShowDialog return true.
                                window.DialogResult = true;
                                window.Close();
                            }
                        });
                    }
                });
            }

            // The worker's callbacks go through Dispatcher.Invoke, so they run only once the UI
            // thread pumps the dispatcher inside this modal loop, even when the work finishes
            // first.
            var result = window.ShowDialog();
            return result;
        }


        /// <summary> 简单文本通知告警消息框 - 提示确认必须使用该方法 </summary>
        /// <param name="owner"> 父窗口 </param>
        /// <param name="titleKey"> 标题语言文本文件Key </param>
        /// <param name="contentKey"> 内容语言文本文件Key </param>
        /// <param name="confirmButtonTextKey"> 确认按钮语言文本文件Key, 如为空则不显示确认按钮 </param>
        /// <param name="closeButtonTextKey"> 关闭按钮语言文本文件Key </param>
        /// <returns> 消息框对话框处理结果 </returns>
        public static bool? ShowWaringDialog(Window? owner, string titleKey, string contentKey, string confirmButtonTextKey = "", string closeButtonTextKey = "")
        {
            owner ??= System.Windows.Application.Current.MainWindow;
            var title = LanguageUtils.GetLanguageText(titleKey);
            var content = LanguageUtils.GetLanguageText(contentKey);
            // Every text here is a language key resolved through LanguageUtils. An empty confirm
            // key yields empty text, which hides the confirm button, and an empty close key falls
            // back to GL_Close.
            var confirmButtonText = string.IsNullOrEmpty(confirmButtonTextKey) ? string.Empty : LanguageUtils.GetLanguageText(confirmButtonTextKey);
            var closeButtonText = string.IsNullOrEmpty(closeButtonTextKey) ? LanguageUtils.GetLanguageText("GL_Close") : LanguageUtils.GetLanguageText(closeButtonTextKey);

            var window = new ProgressMessageBoxWindow(owner, title, content, confirmButtonText, closeButtonText)
            {
                IsShowMessageContent = true,
                IsShowProgressBar = false,
                Owner = owner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                MessageIcon = IconType.Warning
            };

            var result = window.ShowDialog();
            return result;
        }
        /// <summary> 显示错误信息弹框 </summary>
        /// <param name="owner"> 父窗口 </param>
        /// <param name="errorCode"> 错误码 </param>
        /// <param name="confirmButtonText"> 确认按钮上的文本内容, 如为空则不显示确认按钮 </param>
        /// <param name="closeButtonText"> 关闭按钮上的文本内容 </param>
        /// <returns> 消息框对话框处理结果 </returns>
        public static bool? ShowErrorDialog(Window? owner, LorviZa.Utilities.ErrorCode errorCode,
        string confirmButtonText = "", string closeButtonText = "")
        {
            owner ??= System.Windows.Application.Current.MainWindow;
            if (string.IsNullOrEmpty(closeButtonText))
                closeButtonText = LanguageUtils.GetLanguageText("GL_Close");

            // The error code maps to a title key and three section keys, each resolved to display
            // text below.
            var errorInfo = LorviZa.Utilities.ErrorCodeHelper.GetErrorInfo(errorCode);
            var title = LanguageUtils.GetLanguageText(errorInfo.Title);
            var contentHappen = LanguageUtils.GetLanguageText(errorInfo.HappenInfo);
            var contentCause = LanguageUtils.GetLanguageText(errorInfo.CauseInfo);
            var contentApproach = LanguageUtils.GetLanguageText(errorInfo.ApproachInfo);

            // Content is empty because the error panel, not contentTextBlock, carries the message;
            // IsShowMessageContent false below switches to that panel.
            var window = new ProgressMessageBoxWindow(owner, title, "", confirmButtonText, closeButtonText);
            window.IsShowProgressBar = false;
            window.IsShowMessageContent = false;
            window.Owner = owner;
            window.ResizeMode = ResizeMode.NoResize;
            window.MessageIcon = IconType.Error;
            window.ShowInTaskbar = false;

            // Set content
            if (string.IsNullOrWhiteSpace(contentHappen))
                window.contentHappen.Visibility = Visibility.Collapsed;
            else
                window.contentHappen.Text = contentHappen;
            // As with the first section, a section whose text is empty or whitespace is collapsed,
            // so the panel shows only the sections this error code defines.
            if (string.IsNullOrWhiteSpace(contentCause))
                window.contentCause.Visibility = Visibility.Collapsed;
            else
                window.contentCause.Text = contentCause;
            if (string.IsNullOrWhiteSpace(contentApproach))
                window.contentApproach.Visibility = Visibility.Collapsed;
            else
                window.contentApproach.Text = contentApproach;

            var result = window.ShowDialog();
            return result;
        }
        #endregion

        #region 事件处理程序
        /// <summary> 使消息弹出框可手动拖动 </summary>
        /// <param name="sender"> 事件源 </param>
        /// <param name="e"> 鼠标事件数据 </param>
        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, hence the check.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }

        /// <summary> 当点击确定按钮执行事件处理程序 </summary>
        /// <param name="sender"> 事件源 </param>
        /// <param name="e"> 事件参数 </param>
        private void ConfirmBtnClick(object sender, RoutedEventArgs e)
        {
            // The button is recorded before closing, so ButtonClickResult can still be read after
            // ShowDialog returns.
            _clickButtonType = ButtonType.Confirm;
            this.DialogResult = true;
            this.Close();
        }

        /// <summary> 当点击关闭按钮执行事件处理程序 </summary>
        /// <param name="sender"> 事件源 </param>
        /// <param name="e"> 事件参数 </param>
        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            // 发送任务中 是停止按钮
            if ((string)this.closeBtn.Content == LanguageUtils.GetLanguageText("CMS_S_SendM_SendingSAbort"))
            {
                // Abort is recognized only when the close caption equals the localized
                // CMS_S_SendM_SendingSAbort text. The flag is set first, so a completion callback
                // from the worker neither closes the window nor sets DialogResult true.
                isAbort = true;
                if (timer != null)
                {
                    timer.Stop();
                }
                // The delegate is cleared after invoking, so it runs at most once per
                // ShowProgresssDialog call.
                abortAction?.Invoke();
                abortAction = null;
                // A separate modal info box titled with the localized abort text; this window
                // closes only after that box is dismissed.
                MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Info,LanguageUtils.GetLanguageText("NM_CMS_Abort_Title"), 
                    string.Empty ,"","");
            }
            // Reached for both a plain close and an abort; DialogResult false makes ShowDialog
            // return false.
            _clickButtonType = ButtonType.Close;
            this.DialogResult = false;
            this.Close();
        }
        #endregion
    }
}
