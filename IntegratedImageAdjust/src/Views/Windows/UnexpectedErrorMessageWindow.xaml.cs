/*
 * Shows a modal dialog for an unexpected error. ShowErrorDialogUnexpected looks up the error code,
 * turns each text key into localized text, builds the window, hides any empty sections and shows
 * it modally. A static flag stops that method from opening a second dialog while one is open. When
 * the window loads, it sets its Z order against the process main window. If the user has dragged a
 * dialog before and the saved spot fits on a screen, it moves there. Dragging stores the new
 * position in the shared app settings, and closing writes those settings out once.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Runtime.InteropServices;
using LorviZa.Utilities;
using LorviZa.Views.Pages;
using LorviZa.SingletonModel;
using LorviZa.IntegratedImageAdjust;

namespace LorviZa.Views.Windows
{
    public partial class UnexpectedErrorMessageWindow : Window
    {
        #region Constants, Members

        /// <summary>
        /// Win32 SetWindowPos flags: keep the current size (cx, cy ignored), keep the current
        /// position (X, Y ignored) and show the window.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_SHOWWINDOW = 0x0040;

        /// <summary>
        /// Main window handle of the current process, read once at construction and passed as the
        /// insert-after handle so only the Z order changes.
        /// </summary>
        private IntPtr mainWindowHandle;
        public enum ButtonType
        {
            Close,
            Confirm,
        }

        public enum IconType
        {
            None,
            Success,
            Warning,
            Error,
            Info
        }

        /// <summary>
        /// True while ShowErrorDialogUnexpected has a dialog open; it is cleared after ShowDialog
        /// returns.
        /// </summary>
        public static bool _isErrorMessageShow = false;
        /// <summary>
        /// Stays Close unless the confirm button was clicked, so any other way of closing reports
        /// Close.
        /// </summary>
        private ButtonType _clickButtonType = ButtonType.Close;
        /// <summary>
        /// Set only when a drag changes the saved position, so OnClosed writes the settings file at
        /// most once per change.
        /// </summary>
        private bool isSaveJson = false;

        #endregion

        #region DllImports

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        #endregion

        #region Constructors
        private UnexpectedErrorMessageWindow()
        {
            InitializeComponent();
            mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var windowHandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // The flags make the zero X, Y, cx and cy values ignored, so this call only reorders
            // and shows the window.
            SetWindowPos(windowHandle, mainWindowHandle, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);
            // Runs in Loaded, after layout, so ActualWidth and ActualHeight hold real sizes for
            // the fit check.
            SetCustomWindowPosition();
        }

        private void SetCustomWindowPosition()
        {
            // 取得當前應用程式的電腦顯示設定
            Screen[] allScreens = System.Windows.Forms.Screen.AllScreens;
            // The saved coordinates are doubles, and the cast truncates them, e.g. 120.7 becomes
            // 120.
            int screenX = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX;
            int screenY = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY;

            // 取得記錄位置的那個螢幕畫面.
            bool isUserScreenExist = allScreens.Any(x => x.Bounds.Contains(screenX, screenY)
            && x.Bounds.Contains(screenX + (int)this.ActualWidth, screenY + (int)this.ActualHeight));
            // The saved spot is used only if the user has dragged a dialog before and a single
            // screen holds both corners. Example: a 1920x1080 screen at 0,0, a saved X of 1800 and
            // a width of 400 give a right edge of 2200, so the window falls back to centering.
            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove && isUserScreenExist)
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                this.Left = screenX;
                this.Top = screenY;
            }
            else
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// 關閉事件.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // After the base close, settings are saved only if a drag changed the position, and
            // the flag is then cleared.
            base.OnClosed(e);
            if (this.isSaveJson)
            {
                Utilities.Utilities.WriteSettingJson();
                this.isSaveJson = false;
            }
        }

        /// <summary>
        /// Chains to the private constructor first so the named elements exist before the setters
        /// touch them. By default the plain content text shows and the progress bar is hidden.
        /// </summary>
        public UnexpectedErrorMessageWindow(Window owner, string title, string content,
            string confirmBtnText, string closeBtnText)
            : this()
        {
            MessageTitle = title;
            MessageContent = content;
            ConfirmButtonText = confirmBtnText;
            CloseButtonText = closeBtnText;
            IsShowMessageContent = true;
            IsShowProgressBar = false;
            Owner = owner;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Write-only. A null or empty title collapses the title block so it takes no layout space.
        /// </summary>
        public string MessageTitle
        {
            set
            {
                string strText = value;
                if (string.IsNullOrEmpty(strText))
                {
                    titleTextBlock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    titleTextBlock.Visibility = Visibility.Visible;
                }
                titleTextBlock.Text = strText;
            }
        }

        public string MessageContent
        {
            set
            {
                contentTextBlock.Text = value;
            }
        }

        /// <summary>
        /// Switches between the plain content text and the errorContent panel, so exactly one of
        /// them is visible.
        /// </summary>
        public bool IsShowMessageContent
        {
            set
            {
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
        /// All four icons are collapsed first, so only the chosen one shows; None leaves all of
        /// them hidden.
        /// </summary>
        public IconType MessageIcon
        {
            set
            {
                IconType icon = value;

                successIcon.Visibility = Visibility.Collapsed;
                warningIcon.Visibility = Visibility.Collapsed;
                errorIcon.Visibility = Visibility.Collapsed;
                infoIcon.Visibility = Visibility.Collapsed;

                switch (icon)
                {
                    case IconType.Success:
                        successIcon.Visibility = Visibility.Visible;
                        break;
                    case IconType.Warning:
                        warningIcon.Visibility = Visibility.Visible;
                        break;
                    case IconType.Error:
                        errorIcon.Visibility = Visibility.Visible;
                        break;
                    case IconType.Info:
                        infoIcon.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        /// <summary>
        /// Empty text hides the confirm button with Hidden, which keeps its layout space, unlike
        /// Collapsed.
        /// </summary>
        public string ConfirmButtonText
        {
            set
            {
                confirmBtn.Content = value;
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

        public string CloseButtonText
        {
            set
            {
                closeBtn.Content = value;
            }
        }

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
        /// Confirm after the confirm button was clicked, otherwise Close.
        /// </summary>
        public ButtonType ButtonClickResult
        {
            get
            {
                return _clickButtonType;
            }
        }

        #endregion

        #region Event Handler

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove returns only when the mouse button is released, so Left and Top read
                // below are the final position.
                this.DragMove();

                // 儲存當前位置.
                if (this.Left != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX ||
                    this.Top != GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY)
                {
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX = this.Left;
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY = this.Top;
                    // Setting this lets the next dialog reuse the dragged position in
                    // SetCustomWindowPosition.
                    GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove = true;
                    this.isSaveJson = true;
                }
            }
        }

        private void ConfirmBtnClick(object sender, RoutedEventArgs e)
        {
            _clickButtonType = ButtonType.Confirm;
            this.DialogResult = true;
            Close();
        }

        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            // The close button does not close at once; it first asks through a modal
            // ExitApplicationPage owned by the main window.
            ExitApplicationPage exitApplication = new ExitApplicationPage
            {
                Owner = App.Current.MainWindow
            };

            exitApplication.ShowDialog();

            // Only an explicit false from the page cancels; true or null both go on to close this
            // dialog with a false result.
            if (exitApplication.DialogResult != false)
            {
                _clickButtonType = ButtonType.Close;
                this.DialogResult = false;
                Close();
            }
        }
        #endregion


        #region Methods

        /// <summary>
        /// Returns null without showing anything if a dialog from this method is already open.
        /// Otherwise it returns the ShowDialog result, which is true after confirm and false after
        /// the close button.
        /// </summary>
        public static bool? ShowErrorDialogUnexpected(Window owner, Utilities.ErrorCode errorCode
             , string confirmButtonText = "", string closeButtonText = "")
        {
            if (_isErrorMessageShow == true)
            {
                return null;
            }

            _isErrorMessageShow = true;
            string strTitle;
            string strContent;
            string strBtnName;
            string strDispCode;
            string strMessageHappen;
            string strMessageCause;
            string strApproach;
            if (owner == null)
            {
                // A null owner falls back to the application main window.
                owner = App.Current.MainWindow;
            }
            if (string.IsNullOrEmpty(closeButtonText))
            {
                // The close text gets a localized default, but the confirm text does not, so an
                // empty confirm text leaves the confirm button hidden.
                closeButtonText = LanguageUtils.GetLanguageText("GL_Close");
            }


            ErrorCodeClass errorCodeData = ErrorCodeHelper.GetErrorInfo(errorCode);

            // The error table gives language keys, not display text; each one is resolved here.
            strTitle = LanguageUtils.GetLanguageText(errorCodeData.Title);
            strMessageHappen = LanguageUtils.GetLanguageText(errorCodeData.HappenInfo);
            strMessageCause = LanguageUtils.GetLanguageText(errorCodeData.CauseInfo);
            strApproach = LanguageUtils.GetLanguageText(errorCodeData.ApproachInfo);
            strBtnName = LanguageUtils.GetLanguageText("GL_ErrorCode");

            // The plain content text stays empty because the structured errorContent panel is
            // shown instead.
            strContent = "";

            UnexpectedErrorMessageWindow msgBox =
                new UnexpectedErrorMessageWindow(owner, strTitle, strContent, confirmButtonText, closeButtonText);
            msgBox.IsShowProgressBar = false;
            msgBox.IsShowMessageContent = false;
            msgBox.Owner = owner;
            msgBox.ResizeMode = ResizeMode.NoResize;//視窗大小不可調整
            msgBox.MessageIcon = IconType.Error;
            msgBox.ShowInTaskbar = false;
            var code = errorCodeData.Code;
            strDispCode = errorCodeData.DispCode != 0 ? "(M" + errorCodeData.DispCode + ") " : "";

            // Each section that is empty or only whitespace is collapsed, so no blank rows take
            // space in the panel.
            if (string.IsNullOrWhiteSpace(strMessageHappen))
            {
                msgBox.contentHappen.Visibility = Visibility.Collapsed;
            }
            else
            {
                msgBox.contentHappen.Text = strMessageHappen;
            }

            if (string.IsNullOrWhiteSpace(strMessageCause))
            {
                msgBox.contentCause.Visibility = Visibility.Collapsed;
            }
            else
            {
                msgBox.contentCause.Text = strMessageCause;
            }

            if (string.IsNullOrWhiteSpace(strApproach))
            {
                msgBox.contentApproach.Visibility = Visibility.Collapsed;
            }
            else
            {
                msgBox.contentApproach.Text = strApproach;
            }

            // The code row is always collapsed in this dialog.
            msgBox.contentCode.Visibility = Visibility.Collapsed;

            bool? result = msgBox.ShowDialog();
            // The flag is reset only after the modal dialog has closed, so calls made while it is
            // open return null.
            _isErrorMessageShow = false;
            return result;
        }

        #endregion

    }
}
