/*
 * Shows a modal confirmation dialog with a title, a message, an optional icon and up to three
 * buttons, and reports which button closed it. The constructor fills the XAML controls through
 * write-only properties. ShowDialog shows the window and waits. Each click handler stores its
 * ButtonType before closing, so the caller can read it once the modal loop ends. A window closed
 * any other way keeps the field's default value, Close.
 */
using System.Windows;
using System.Windows.Input;


namespace LorviZa.Views.Windows
{
    /// <summary>
    /// 確認ウィンドウ
    /// </summary>
    public partial class SaveColorsAdjustWindow : Window
    {
        /// <summary>
        /// These numeric values are what ShowDialog returns: Close is 0, Confirm is 1 and Deny is
        /// 2.
        /// </summary>
        public enum ButtonType
        {
            Close = 0,
            Confirm,
            Deny,
        }

        /// <summary>
        /// Assigning None to MessageIcon leaves every icon collapsed.
        /// </summary>
        public enum IconType
        {
            None = 0,
            Success,
            Warning,
            Error,
            Info
        }

        /// <summary>
        /// クリックされたボタンのタイプ
        /// </summary>
        private ButtonType _clickButtonType;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        private SaveColorsAdjustWindow()
        {
            // This must run before any property setter, because the setters write straight to the
            // controls it creates; the public constructor reaches it through this().
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="title"></param>
        /// <param name="content"></param>
        /// <param name="confirmBtnText"></param>
        /// <param name="denyBtnText"></param>
        /// <param name="closeBtnText"></param>
        public SaveColorsAdjustWindow(Window owner, string title, string content, string? confirmBtnText, string? denyBtnText, string closeBtnText)
            : this()
        {
            // The setters run after InitializeComponent through the chained constructor.
            // MessageIcon is not set here, so the icons stay as they were after
            // InitializeComponent.
            this.MessageTitle = title;
            this.MessageContent = content;
            this.ConfirmButtonText = confirmBtnText;
            this.DenyButtonText = denyBtnText;
            this.CloseButtonText = closeBtnText;
            this.Owner = owner;
        }

        /// <summary>
        /// タイトル
        /// </summary>
        public string MessageTitle
        {
            set
            {
                string setVal = value;
                // A null or empty title collapses the text block so it takes no space, but the
                // text is still assigned.
                if (string.IsNullOrEmpty(setVal))
                {
                    this.titleTextBlock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.titleTextBlock.Visibility = Visibility.Visible;
                }// end if

                this.titleTextBlock.Text = setVal;
            }
        }

        /// <summary>
        /// 内容
        /// </summary>
        public string MessageContent
        {
            set
            {
                this.contentTextBlock.Text = value;
            }
        }

        /// <summary>
        /// 表示アイコン
        /// </summary>
        public IconType MessageIcon
        {
            set
            {
                IconType setVal = value;
                // All four icons are collapsed first, so at most one can be visible. None, or any
                // value outside the four named cases, leaves them all hidden.
                this.successIcon.Visibility = Visibility.Collapsed;
                this.warningIcon.Visibility = Visibility.Collapsed;
                this.errorIcon.Visibility = Visibility.Collapsed;
                this.infoIcon.Visibility = Visibility.Collapsed;

                if (setVal == IconType.Success)
                {
                    this.successIcon.Visibility = Visibility.Visible;
                }
                else if (setVal == IconType.Warning)
                {
                    this.warningIcon.Visibility = Visibility.Visible;
                }
                else if (setVal == IconType.Error)
                {
                    this.errorIcon.Visibility = Visibility.Visible;
                }
                else if (setVal == IconType.Info)
                {
                    this.infoIcon.Visibility = Visibility.Visible;
                }// end if
            }
        }

        /// <summary>
        /// 確認ボタンテキスト
        /// </summary>
        public string? ConfirmButtonText
        {
            set
            {
                this.confirmBtn.Content = value;
                // Hidden, unlike Collapsed, keeps the space the button takes in the layout while
                // making it invisible and unclickable.
                if (string.IsNullOrEmpty(value))
                {
                    this.confirmBtn.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.confirmBtn.Visibility = Visibility.Visible;
                }// end if
            }
        }

        /// <summary>
        /// 拒否ボタンテキスト
        /// </summary>
        public string? DenyButtonText
        {
            set
            {
                this.denyBtn.Content = value;
                // Same rule as the confirm button: null or empty text hides the button but keeps
                // its layout space.
                if (string.IsNullOrEmpty(value))
                {
                    this.denyBtn.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.denyBtn.Visibility = Visibility.Visible;
                }// end if
            }
        }

        /// <summary>
        /// 閉じるボタンテキスト
        /// </summary>
        public string CloseButtonText
        {
            set
            {
                // The close button's visibility is never changed here, so it stays as it is even
                // with empty text.
                this.closeBtn.Content = value;
            }
        }

        /// <summary>
        /// クリックされたボタンのタイプ
        /// </summary>
        public ButtonType ButtonClickResult
        {
            get
            {
                // This stays Close (0) until a confirm or deny click replaces it.
                return this._clickButtonType;
            }
        }

        /// <summary>
        /// ShowDialogで表示
        /// </summary>
        /// <param name="title"></param>
        /// <param name="content"></param>
        /// <param name="confirmButtonText"></param>
        /// <param name="denyButtonText"></param>
        /// <param name="closeButtonText"></param>
        /// <returns></returns>
        public static int? ShowDialog(Window owner, string title, string content, string? confirmButtonText, string? denyButtonText, string closeButtonText)
        {
            // A null owner falls back to the application's main window.
            if (owner == null)
            {
                owner = System.Windows.Application.Current.MainWindow;
            }

            var win = new SaveColorsAdjustWindow(owner, title, content, confirmButtonText, denyButtonText, closeButtonText)
            {
                Owner = owner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false
            };

            // This blocks until the window closes, and by then a click handler has stored the
            // result.
            win.ShowDialog();
            // Casts the enum to an int, so a Deny click returns 2 and a window closed without a
            // button returns 0. The value is never null.
            return (int)win._clickButtonType;
        }

        /// <summary>
        /// ウィンドウをドラッグして移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called only while the left button is down, because it throws otherwise.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// 確認ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfirmBtnClick(object sender, RoutedEventArgs e)
        {
            // The result is stored before Close, so it is set by the time ShowDialog returns.
            this._clickButtonType = ButtonType.Confirm;

            this.Close();
        }

        /// <summary>
        /// 拒否ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DenyBtnClick(object sender, RoutedEventArgs e)
        {
            // The result is stored before Close, so the caller sees Deny (2).
            this._clickButtonType = ButtonType.Deny;

            this.Close();
        }

        /// <summary>
        /// 閉じるボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            // This records Close explicitly, matching the value a window closed without any button
            // keeps.
            this._clickButtonType = ButtonType.Close;

            this.Close();
        }
    }
}
