/*
 * Shows modal message dialogs in several forms: plain text, text with an icon, info and warning
 * boxes built from language keys, error-code boxes that split details into happen, cause and
 * approach lines, and a progress variant that runs work on a background task. Each static Show
 * method turns a null owner into the application main window and fills button texts, often through
 * LanguageUtils. It then builds an instance through the public constructor, sets the properties
 * that drive visibility, and blocks in ShowDialog. On load the window is re-ordered in z-order
 * against the process main window, then placed at a saved position or centered on its owner.
 * Dragging stores the new position in the global settings, which are written to JSON when the
 * window closes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using LorviZa.SingletonModel;
using LorviZa.Utilities;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// WindowsWPF:MessageBox
    /// </summary>

    public partial class ScreenshotSuccessMessage : System.Windows.Window
    {
        /// <summary>
        /// Win32 SetWindowPos flags for keeping the current size, keeping the current position and
        /// showing the window; Window_Loaded combines all three, so only the z-order changes.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_SHOWWINDOW = 0x0040;
        /// <summary>
        /// Handle of the process main window, read once in the constructor and used as the z-order
        /// anchor in Window_Loaded.
        /// </summary>
        private nint mainWindowHandle;

        #region <<< Local variable declaration >>>

        /// <summary>
        /// Which button closed the dialog; it stays at its default Close (0) when the dialog closes
        /// without ConfirmBtnClick, for example when the progress work finishes.
        /// </summary>
        private ButtonType _clickButtonType;

        /// <summary>
        /// Set by a drag that stored a new position; OnClosed writes the settings JSON only when
        /// this is true, then clears it.
        /// </summary>
        private bool isSaveJson = false;

        /// <summary>
        /// プログレスバーのみの場合の処理打ち切りフラグ
        /// </summary>
        private static bool isAbort = false;

        #endregion

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(nint hWnd, nint hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// Initializes a new instance of ScreenshotSuccessMessage.xaml
        /// </summary>
        private ScreenshotSuccessMessage()
        {
            // Private, so callers go through the public constructor or the static Show methods,
            // which set the texts and the owner.
            InitializeComponent();
            mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
        }
        /// <summary>
        /// Runs after layout, so the ActualWidth and ActualHeight used by SetCustomWindowPosition
        /// are known; the z-order call uses the window's own HWND, taken through
        /// WindowInteropHelper.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetWindowPos(new WindowInteropHelper(this).Handle, mainWindowHandle, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);
            SetCustomWindowPosition();
        }
        #region<<< Property interface >>>
        /// <summary>
        /// Sets all texts and the owner, with the plain content shown and no progress bar as
        /// defaults; the error-code dialogs override these afterwards in their object initializers.
        /// </summary>
        public ScreenshotSuccessMessage(Window owner, string title, string content, string confirmBtnText, string closeBtnText) : this()
        {
            MessageTitle = title;
            MessageContent = content;
            ConfirmButtonText = confirmBtnText;
            CloseButtonText = closeBtnText;
            IsShowMessageContent = true;
            IsShowProgressBar = false;
            Owner = owner;
        }
        /// <summary>
        /// 設置標題
        /// </summary>
        public string MessageTitle
        {
            set
            {
                var title = value;
                // A null or empty title collapses the title block, so it takes no space.
                if (string.IsNullOrEmpty(title))
                {
                    titleTextBlock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    titleTextBlock.Visibility = Visibility.Visible;

                }

                titleTextBlock.Text = title;
            }
        }
        /// <summary>
        /// 設置消息內容
        /// </summary>

        public string MessageContent
        {

            set
            {
                contentTextBlock.Text = value;
            }
        }

        /// <summary>
        /// 是否顯示提示消息
        /// </summary>
        public bool IsShowMessageContent
        {
            set
            {
                // True shows the plain content text and false swaps in the error panel that the
                // ErrorCode overloads fill, so exactly one of the two is visible.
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
        /// 設置圖標
        /// </summary>
        public IconType MessageIcon
        {
            set
            {
                var iconType = value;

                // All icons are hidden first, so at most one ends up visible; IconType.None, or
                // any unlisted value, leaves all four hidden.
                successIcon.Visibility = Visibility.Collapsed;
                warningIcon.Visibility = Visibility.Collapsed;
                errorIcon.Visibility = Visibility.Collapsed;
                infoIcon.Visibility = Visibility.Collapsed;

                if (iconType == IconType.Success)
                {
                    successIcon.Visibility = Visibility.Visible;
                }
                else if (iconType == IconType.Warning)
                {
                    warningIcon.Visibility = Visibility.Visible;
                }
                else if (iconType == IconType.Error)
                {
                    errorIcon.Visibility = Visibility.Visible;
                }
                else if (iconType == IconType.Info)
                {
                    infoIcon.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 設置Confirm按鈕的文本
        /// </summary>
        public string ConfirmButtonText
        {
            set
            {
                confirmBtn.Content = value;
                // Empty text hides the confirm button with Hidden rather than Collapsed, so it
                // keeps its layout space and the close button does not shift.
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
        /// 設置Close按鈕文本
        /// </summary>
        public string CloseButtonText
        {
            set
            {
                // This text also acts as a switch: CloseBtnClick treats the localized abort label
                // as an abort request for ShowProgresssDialog.
                closeBtn.Content = value;
            }
        }

        /// <summary>
        /// 是否顯示進度條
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
                    progressBar.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 標準按鈕點擊結果
        /// </summary>
        public ButtonType ButtonClickResult
        {
            get
            {
                // Read after ShowDialog returns to tell Confirm from Close.
                return _clickButtonType;
            }
        }
        #endregion

        #region<<< Function list >>>
        /// <summary>
        /// ダイアログを表示する
        /// </summary>
        /// <param name="title">ダイアログのタイトル</param>
        /// <param name="content">ダイアログの内容</param>
        /// <param name="confirmButtonText">確定ボタンの内容</param>
        /// <param name="closeButtonText">閉じるボタンの内容</param>
        public static bool? ShowDialog(Window owner, string title, string content, string confirmButtonText = "", string closeButtonText = "")
        {
            // A null owner falls back to the application main window, which CenterOwner placement
            // then uses.
            if (owner == null)
                owner = Application.Current.MainWindow;
            // Only the close button gets a default; an empty confirm text leaves the confirm
            // button hidden, which gives a one-button dialog.
            if (string.IsNullOrEmpty(closeButtonText))
                closeButtonText = LanguageUtils.GetLanguageText("GL_Close");
            ScreenshotSuccessMessage messageBox = new ScreenshotSuccessMessage(owner, title, content, confirmButtonText, closeButtonText)
            {
                IsShowMessageContent = true,
                IsShowProgressBar = false,
                Owner = owner
                ,
                ResizeMode = ResizeMode.NoResize
                ,
                ShowInTaskbar = false
            };
            return messageBox.ShowDialog();
        }

        /// <summary>
        /// メッセージボックスのアイコンを指定してダイアログを表示する
        /// </summary>
        /// <param name="iconType">アイコンタイプ</param>
        /// <param name="title">ダイアログのタイトル</param>
        /// <param name="content">ダイアログの内容</param>
        /// <param name="confirmButtonText">確定ボタンの内容</param>
        /// <param name="closeButtonText">閉じるボタンの内容</param>
        /// <returns>ユーザーが何のボタンを上げるかによって返し結果　true || false</returns>
        public static bool? ShowDialog(Window owner, IconType iconType, string title, string content, string confirmButtonText = "", string closeButtonText = "")
        {
            if (owner == null)
                owner = Application.Current.MainWindow;
            if (string.IsNullOrEmpty(closeButtonText))
                closeButtonText = LanguageUtils.GetLanguageText("GL_Close");
            // Unlike the overload without an icon, an empty confirm text is replaced by the
            // localized export label, so this dialog normally shows both buttons.
            if (string.IsNullOrEmpty(confirmButtonText))
                confirmButtonText = LanguageUtils.GetLanguageText("GL_Export");
            var messageBox = new ScreenshotSuccessMessage(owner, title, content, confirmButtonText, closeButtonText)
            {
                IsShowMessageContent = true,
                IsShowProgressBar = false,
                Owner = owner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                MessageIcon = iconType
            };
            return messageBox.ShowDialog();
        }

        /// <summary>
        /// プログレスバーを持つ、メッセージボックスのアイコンを指定してダイアログを表示する
        /// </summary>
        /// <param name="title">ダイアログのタイトル</param>
        /// <param name="content">ダイアログの内容</param>
        /// <param name="confirmButtonText">確定ボタンの内容</param>
        /// <param name="closeButtonText">閉じるボタンの内容</param>
        /// <returns>ユーザーが何のボタンを上げるかによって返し結果　true || false</returns>
        public static bool? ShowProgresssDialog(Window owner, string title, string content, string confirmButtonText, string closeButtonText, bool isShowProcess, IconType iconType, Action work, Action<ProgressBar> processWork = null)
        {

            if (owner == null)
                owner = Application.Current.MainWindow;
            // Texts are used as given here: an empty confirm text hides that button, and the close
            // text gets no GL_Close default.
            var messageBox = new ScreenshotSuccessMessage(owner, title, content, confirmButtonText, closeButtonText);
            messageBox.IsShowMessageContent = true;
            messageBox.Owner = owner;
            messageBox.ResizeMode = ResizeMode.NoResize;
            messageBox.ShowInTaskbar = false;
            messageBox.MessageIcon = iconType;
            messageBox.IsShowProgressBar = isShowProcess;
            // In determinate mode the bar only moves when processWork changes its Value.
            messageBox.progressBar.IsIndeterminate = false;
            // Declared before the task starts so that the completion callback can capture it. The
            // callback runs through Dispatcher.Invoke on the owner's thread, and when that is this
            // UI thread it cannot run until ShowDialog below starts pumping messages; by then the
            // timer has been assigned.
            DispatcherTimer timer = null;
            // isAbort is static and shared by every instance, so it is reset for each new progress
            // dialog; a value left by an earlier dialog would make this one ignore its work
            // finishing.
            isAbort = false;
            if (work != null)
            {
                // The work runs off the UI thread. When it returns, the dialog is closed through
                // the owner's dispatcher, with true if work succeeded and false if it threw, unless
                // the abort button was clicked in the meantime. If work is null, only a button
                // closes the dialog.
                Task.Factory.StartNew(() =>
                {
                    if (work != null)
                    {
                        Exception error = null;
                        try
                        {
                            work();
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                            LogUtils.Error(ex);
                        }
                        owner.Dispatcher.Invoke(() =>
                        {
                            // After an abort CloseBtnClick has already closed the dialog, so only
                            // the timer is stopped and no result is set.
                            if (isAbort)
                            {
                                timer?.Stop();
                                return;
                            }
                            timer?.Stop();
                            // The result is true when work finished without throwing and false
                            // when it threw; the exception is only logged and goes no further.
                            messageBox.DialogResult = error == null;
                            messageBox.Close();
                        });
                    }
                });
            }
            // Calls processWork every 0.5 s on the UI thread and hands it the bar to update;
            // without processWork there is no timer and the bar stays as it is.
            if (processWork != null)
            {
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(0.5);
                timer.Tick += (s, e) =>
                {
                    processWork(messageBox.progressBar);
                };
                timer.Start();
            }
            return messageBox.ShowDialog();
        }

        /// <summary>
        /// Takes language keys, not texts, and looks all four up through LanguageUtils. An empty
        /// confirm key gives an empty text and so a hidden confirm button; an empty close key falls
        /// back to GL_Close.
        /// </summary>
        public static bool? ShowInfoDialog(Window owner, string titleKey, string contentKey, string confirmButtonTextKey = "", string closeButtonTextKey = "")
        {
            if (owner == null)
                owner = Application.Current.MainWindow;
            var title = LanguageUtils.GetLanguageText(titleKey);
            var content = LanguageUtils.GetLanguageText(contentKey);
            var confirmButtonText = string.IsNullOrEmpty(confirmButtonTextKey) ? string.Empty : LanguageUtils.GetLanguageText(confirmButtonTextKey);
            var closeButtonText = string.IsNullOrEmpty(closeButtonTextKey) ? LanguageUtils.GetLanguageText("GL_Close") : LanguageUtils.GetLanguageText(closeButtonTextKey);

            var messageBox = new ScreenshotSuccessMessage(owner, title, content, confirmButtonText, closeButtonText)
            {
                IsShowMessageContent = true,
                IsShowProgressBar = false,
                Owner = owner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                MessageIcon = IconType.Info
            };
            return messageBox.ShowDialog();
        }
        /// <summary>
        /// Same key handling as ShowInfoDialog, but with the warning icon.
        /// </summary>
        public static bool? ShowWarningDialog(Window owner, string titleKey, string contentKey, string confirmButtonTextKey = "", string closeButtonTextKey = "")
        {
            if (owner == null)
                owner = Application.Current.MainWindow;
            var title = LanguageUtils.GetLanguageText(titleKey);
            var content = LanguageUtils.GetLanguageText(contentKey);
            var confirmButtonText = string.IsNullOrEmpty(confirmButtonTextKey) ? string.Empty : LanguageUtils.GetLanguageText(confirmButtonTextKey);
            var closeButtonText = string.IsNullOrEmpty(closeButtonTextKey) ? LanguageUtils.GetLanguageText("GL_Close") : LanguageUtils.GetLanguageText(closeButtonTextKey);

            var messageBox = new ScreenshotSuccessMessage(owner, title, content, confirmButtonText, closeButtonText)
            {
                IsShowMessageContent = true,
                IsShowProgressBar = false,
                Owner = owner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                MessageIcon = IconType.Warning
            };
            return messageBox.ShowDialog();
        }


        /// <summary>
        /// 警告対話ボックスの作成
        /// </summary>
        /// <param name="confirmButtonText">確定ボタンの内容</param>
        /// <param name="closeButtonText">閉じるボタンの内容</param>
        public static bool? ShowWarningDialog(Window owner, ErrorCode errorCode, string confirmButtonText = "", string closeButtonText = "")
        {
            if (owner == null)
                owner = Application.Current.MainWindow;
            if (string.IsNullOrEmpty(closeButtonText))
                closeButtonText = LanguageUtils.GetLanguageText("GL_Close");


            //エラーコードに基づいて、エラー情報の辞書からエラーの詳細を取得
            var errorInfo = ErrorCodeHelper.GetErrorInfo(errorCode);
            // Each errorInfo field is a language key; a lookup that yields blank text collapses
            // the matching line below.
            var title = LanguageUtils.GetLanguageText(errorInfo.Title);
            var contentHappen = LanguageUtils.GetLanguageText(errorInfo.HappenInfo);
            var contentCause = LanguageUtils.GetLanguageText(errorInfo.CauseInfo);
            var contentApproach = LanguageUtils.GetLanguageText(errorInfo.ApproachInfo);

            // The content is empty and IsShowMessageContent is false, so the error panel with its
            // happen, cause and approach lines replaces the plain text.
            var messageBox = new ScreenshotSuccessMessage(owner, title, "", confirmButtonText, closeButtonText)
            {
                IsShowProgressBar = false,
                IsShowMessageContent = false,
                Owner = owner,
                ResizeMode = ResizeMode.NoResize,
                MessageIcon = IconType.Warning,
                ShowInTaskbar = false
            };
            if (string.IsNullOrWhiteSpace(contentHappen))
                messageBox.contentHappen.Visibility = Visibility.Collapsed;
            else
                messageBox.contentHappen.Text = contentHappen;
            if (string.IsNullOrWhiteSpace(contentCause))
                messageBox.contentCause.Visibility = Visibility.Collapsed;
            else
                messageBox.contentCause.Text = contentCause;
            if (string.IsNullOrWhiteSpace(contentApproach))
                messageBox.contentApproach.Visibility = Visibility.Collapsed;
            else
                messageBox.contentApproach.Text = contentApproach;

            return messageBox.ShowDialog();
        }

        /// <summary>
        /// エラーウィンドウ作成
        /// </summary>
        /// <param name="confirmButtonText">確定ボタンの内容</param>
        /// <param name="closeButtonText">閉じるボタンの内容</param>
        public static bool? ShowErrorDialog(Window owner, ErrorCode errorCode, string confirmButtonText = "", string closeButtonText = "")
        {
            if (owner == null)
                owner = Application.Current.MainWindow;
            if (string.IsNullOrEmpty(closeButtonText))
                closeButtonText = LanguageUtils.GetLanguageText("GL_Close");


            //エラーコードに基づいて、エラー情報の辞書からエラーの詳細を取得
            var errorInfo = ErrorCodeHelper.GetErrorInfo(errorCode);
            var title = LanguageUtils.GetLanguageText(errorInfo.Title);
            var contentHappen = LanguageUtils.GetLanguageText(errorInfo.HappenInfo);
            var contentCause = LanguageUtils.GetLanguageText(errorInfo.CauseInfo);
            var contentApproach = LanguageUtils.GetLanguageText(errorInfo.ApproachInfo);
            // Label placed directly in front of the numeric code in contentCode.
            var contentCodeStr = LanguageUtils.GetLanguageText("GL_ErrorCode");
            var messageBox = new ScreenshotSuccessMessage(owner, title, "", confirmButtonText, closeButtonText)
            {
                IsShowProgressBar = false,
                IsShowMessageContent = false,
                Owner = owner,
                ResizeMode = ResizeMode.NoResize,
                MessageIcon = IconType.Error,
                ShowInTaskbar = false
            };

            // Shows the low 24 bits of the error's code in decimal, for example 0x01000123 becomes
            // 0x000123 = 291; a nonzero DispCode replaces it outright.
            uint code = (uint)errorInfo.Code & 0xFFFFFF;
            if (errorInfo.DispCode != 0) code = errorInfo.DispCode;

            if (string.IsNullOrWhiteSpace(contentHappen))
                messageBox.contentHappen.Visibility = Visibility.Collapsed;
            else
                messageBox.contentHappen.Text = contentHappen;
            if (string.IsNullOrWhiteSpace(contentCause))
                messageBox.contentCause.Visibility = Visibility.Collapsed;
            else
                messageBox.contentCause.Text = contentCause;
            if (string.IsNullOrWhiteSpace(contentApproach))
                messageBox.contentApproach.Visibility = Visibility.Collapsed;
            else
                messageBox.contentApproach.Text = contentApproach;

            // A code of 0 hides the code line entirely.
            if (code == 0)
                messageBox.contentCode.Visibility = Visibility.Collapsed;
            else
            {
                // BitConverter.GetBytes uses machine byte order, which on little-endian systems
                // puts the least significant byte first. Element 3 of the dash-separated hex
                // string is then the top byte of errorCode, the parameter and not errorInfo.Code;
                // for example 0xAA000005 gives "05-00-00-AA", so the element is "AA".
                string errorStr = BitConverter.ToString(BitConverter.GetBytes((uint)errorCode)).Split('-')[3];
                if ("AA".Equals(errorStr))
                {
                    // For such codes the line stays visible but shows the label followed by 0.
                    code = 0;
                }
                messageBox.contentCode.Text = $"{contentCodeStr}{code}";
                messageBox.contentCode.Visibility = Visibility.Visible;
            }

            return messageBox.ShowDialog();
        }
        /// <summary>
        /// DragMove blocks until the mouse button is released, so Left and Top read afterwards give
        /// the final position. When that position differs from the stored progress-dialog
        /// coordinates, it is stored as the message-box position together with the drop-moved flag
        /// that SetCustomWindowPosition checks. Nothing is written to disk until OnClosed.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
                if (Left != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionX ||
                      Top != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.ProgressDialogPositionY)
                {
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX = Left;
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY = Top;
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove = true;
                    isSaveJson = true;
                }
            }
        }
        #endregion
        /// <summary>
        /// ConfirmBtnのクリックイベント
        /// </summary>
        private void ConfirmBtnClick(object sender, RoutedEventArgs e)
        {
            // Records Confirm for ButtonClickResult and a true result, then opens the export image
            // list window modally through PopWindowHelper before Close is called.
            _clickButtonType = ButtonType.Confirm;
            DialogResult = true;
            var exportWindow = new Views.Windows.ExportImageListRootWindow();
            PopWindowHelper.ShowDialogWindow(exportWindow);
            Close();
        }

        /// <summary>
        /// 閉じるボタンClickイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            // Comparing the displayed text with the localized abort label is the only place
            // isAbort gets set; any other close text is a plain close.
            if ((string)closeBtn.Content == LanguageUtils.GetLanguageText("CMS_S_SendM_SendingSAbort"))
            {
                isAbort = true;
            }
            _clickButtonType = ButtonType.Close;
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// 设置窗口位置
        /// </summary>
        private void SetCustomWindowPosition()
        {
            // The saved position is used only when it came from a drag and one screen contains
            // both the top-left corner and the bottom-right corner worked out from ActualWidth and
            // ActualHeight. For example, a saved (100, 100) with a 400x200 window needs a screen
            // containing both (100, 100) and (500, 300). Otherwise the window is centered on its
            // owner.
            System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            int screenX = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX;
            int screenY = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY;
            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove
                && screens.Any(x => x.Bounds.Contains(screenX, screenY)
                && x.Bounds.Contains(screenX + (int)ActualWidth, screenY + (int)ActualHeight)))
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                this.Left = screenX;
                this.Top = screenY;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        /// <summary>
        /// base.OnClosed runs first; the settings file is written only when a drag stored a new
        /// position while this dialog was open.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (isSaveJson)
            {
                Utilities.Utilities.WriteSettingJson();
                isSaveJson = false;
            }
        }

        public enum ButtonType
        {
            Close = 0,
            Confirm = 1,
        }

        public enum IconType
        {
            None = 0,
            Success = 1,
            Warning = 2,
            Error = 3,
            Info = 4,
        }
    }
}
