/*
 * Shows a modal confirmation dialog for rerunning the black-level auto adjustment and records
 * which of its two buttons was pressed. ShowWarningDialog turns language keys into text, builds
 * the window through the public constructor, and blocks in ShowDialog until a button handler sets
 * DialogResult and closes it. The constructor binds the window to whichever of three supported
 * view models it receives and sets that view model's test pattern switch, also hiding the test
 * pattern controls for the two projector view models. The property setters write text and
 * visibility straight into named XAML elements, so they only work after InitializeComponent has
 * run.
 */
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Pages.Contents;
using System.Windows;
using System.Windows.Input;

namespace LorviZa.Views.Windows.AutoAdjust.BlackLev
{
    /// <summary>
    /// Interaction logic for RerunConfirmBlackLevAutoAdjustPopWindow.xaml
    /// </summary>
    public partial class RerunConfirmBlackLevAutoAdjustPopWindow : Window
    {
        /// <summary>
        /// Stays at the enum's default value until a button handler assigns Confirm or Close;
        /// callers read it through ButtonClickResult after the dialog returns.
        /// </summary>
        MessageBoxWindow.ButtonType _clickButtonType;   //返回确认框返回值

        /// <summary>
        /// Static, so shared by every instance; CloseBtnClick raises it when the close button
        /// carries the abort text, and nothing in this class sets it back to false.
        /// </summary>
        static bool isAbort = false;

        /// <summary>
        ///黒レベル/白調整別ページ変更対応
        /// </summary>
        private ContentsBlackLevelPanelViewModel _autoBlkLvlVM = null;
        /// <summary>
        /// Only one of the three view model fields is assigned, the one matching the runtime type
        /// passed to the constructor; the other two stay null.
        /// </summary>
        private ProjectorContentsBlackLevelPanelViewModel _autoPrjBlkLvlVM = null;
        private ProjectorAutoAdjustColorMatchingViewModel _autoPrjCMVM = null;

        /// <summary>
        /// Loads the XAML so named elements such as titleTextBlock exist; the public constructor
        /// chains here first because its property setters write to those elements.
        /// </summary>
        private RerunConfirmBlackLevAutoAdjustPopWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The type tests run in order and the first match wins; a view model of any other type
        /// leaves DataContext unset and nothing on it is changed.
        /// </summary>
        public RerunConfirmBlackLevAutoAdjustPopWindow(Window owner, string title, string content, string confirmBtnText, string closeBtnText, BasePageViewModel viewModel) : this()
        {
            MessageTitle = title;
            MessageContent = content;
            ConfirmButtonText = confirmBtnText;
            CloseButtonText = closeBtnText;
            IsShowMessageContent = true;

            this.Owner = owner;
            if (viewModel is ContentsBlackLevelPanelViewModel)
            {
                _autoBlkLvlVM = (ContentsBlackLevelPanelViewModel)viewModel;
                this.DataContext = _autoBlkLvlVM;

                ///<summary>
                ///テストパターンSWON_OFFは、常にON指定となる。
                /// </summary>
                _autoBlkLvlVM.TestPtnSWOnOff = true;
                // Automatic correction is switched on alongside the test pattern only for the
                // contents black-level view model.
                _autoBlkLvlVM.AutoCorrectionOnoff = true;
            }
            else if (viewModel is ProjectorContentsBlackLevelPanelViewModel)
            {
                _autoPrjBlkLvlVM = (ProjectorContentsBlackLevelPanelViewModel)viewModel;
                this.DataContext = _autoPrjBlkLvlVM;
                ///<summary>
                ///テストパターンSWON_OFFは、画面には表示しないので、常にOFF指定となる。
                /// </summary>
                _autoPrjBlkLvlVM.TestPtnSWOnOff = false;
                // Collapsed rather than hidden, so the label and toggle take no layout space in
                // the dialog.
                txtBK.Visibility = Visibility.Collapsed;
                togBK.Visibility = Visibility.Collapsed;
            }
            else if (viewModel is ProjectorAutoAdjustColorMatchingViewModel)
            {
                _autoPrjCMVM = (ProjectorAutoAdjustColorMatchingViewModel)viewModel;
                this.DataContext = _autoPrjCMVM;
                ///<summary>
                ///テストパターンSWON_OFFは、画面には表示しないので、常にOFF指定となる。
                /// </summary>
                _autoPrjCMVM.TestPtnSWOnOff = false;
                txtBK.Visibility = Visibility.Collapsed;
                togBK.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// A null or empty title collapses the title block so no blank row is left; any other value
        /// makes it visible.
        /// </summary>
        public string MessageTitle
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    titleTextBlock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    titleTextBlock.Visibility = Visibility.Visible;
                }
                titleTextBlock.Text = value;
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
        /// Exactly one of the plain content text and the error content is visible: true shows the
        /// text, false shows the error content.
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
        /// All four icons are hidden first, so at most one is visible afterwards; a value matching
        /// none of the four leaves every icon hidden.
        /// </summary>
        public MessageBoxWindow.IconType MessageIcon
        {
            set
            {
                MessageBoxWindow.IconType iconType = value;

                successIcon.Visibility = Visibility.Collapsed;
                warningIcon.Visibility = Visibility.Collapsed;
                errorIcon.Visibility = Visibility.Collapsed;
                infoIcon.Visibility = Visibility.Collapsed;

                if (iconType == MessageBoxWindow.IconType.Success)
                {
                    successIcon.Visibility = Visibility.Visible;
                }
                else if (iconType == MessageBoxWindow.IconType.Warning)
                {
                    warningIcon.Visibility = Visibility.Visible;
                }
                else if (iconType == MessageBoxWindow.IconType.Error)
                {
                    errorIcon.Visibility = Visibility.Visible;
                }
                else if (iconType == MessageBoxWindow.IconType.Info)
                {
                    infoIcon.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// An empty text uses Hidden rather than Collapsed, so the confirm button disappears but
        /// keeps its layout space.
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

        /// <summary>
        /// Confirm after the confirm button, Close after the close button; before either is clicked
        /// it holds the enum's default value.
        /// </summary>
        public MessageBoxWindow.ButtonType ButtonClickResult
        {
            get { return _clickButtonType; }
        }

        /// <summary>
        /// Example: with an empty confirmButtonTextKey the confirm text is empty, so the confirm
        /// button is hidden and only close remains; with an empty closeButtonTextKey the close
        /// button shows the text for GL_Close. A null owner falls back to the application's main
        /// window.
        /// </summary>
        public static bool? ShowWarningDialog(Window owner, string titleKey, string contentKey, string confirmButtonTextKey, string closeButtonTextKey, BasePageViewModel viewModel)
        {
            if (owner == null)
            {
                owner = Application.Current.MainWindow;
            }
            string title = LanguageUtils.GetLanguageText(titleKey);
            string content = LanguageUtils.GetLanguageText(contentKey);
            string confirmButtonText = string.IsNullOrEmpty(confirmButtonTextKey) ? string.Empty : LanguageUtils.GetLanguageText(confirmButtonTextKey);
            string closeButtonText = string.IsNullOrEmpty(closeButtonTextKey) ? LanguageUtils.GetLanguageText("GL_Close") : LanguageUtils.GetLanguageText(closeButtonTextKey);

            var msgWin = new RerunConfirmBlackLevAutoAdjustPopWindow(owner, title, content, confirmButtonText, closeButtonText, viewModel)
            {
                IsShowMessageContent = true,
                Owner = owner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false
            };
            // Blocks until a button handler sets DialogResult: true after confirm, false after
            // close.
            var dialogResult = msgWin.ShowDialog();

            return dialogResult;
        }

        /// <summary>
        /// Lets the user move the window by dragging its border; DragMove is called only while the
        /// left button is down, since WPF throws otherwise.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void ConfirmBtnClick(object sender, RoutedEventArgs e)
        {
            _clickButtonType = MessageBoxWindow.ButtonType.Confirm;
            this.DialogResult = true;
            this.Close();
        }

        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            // The constructor always stores a string in Content, so the cast holds; the abort flag
            // is raised only when that text equals the localized abort text.
            if (((string)closeBtn.Content) == LanguageUtils.GetLanguageText("CMS_S_SendM_SendingSAbort"))
            {
                isAbort = true;
            }
            // Recorded before closing so the caller can read ButtonClickResult once ShowDialog
            // returns.
            _clickButtonType = MessageBoxWindow.ButtonType.Close;
            this.DialogResult = false;
            this.Close();
        }
    }
}
