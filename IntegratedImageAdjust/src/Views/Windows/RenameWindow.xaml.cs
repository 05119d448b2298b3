/*
 * A modal rename dialog that shows a title, a message and a name text box, and reports which
 * button closed it through DialogResult and ButtonClickResult. The public constructor chains to
 * the private one, so InitializeComponent creates the named controls before the write-only
 * properties push text, visibility and MaxLength into them. Input is filtered twice:
 * PreviewTextInput rejects typed characters, and TextChanged strips any invalid character that
 * reaches the text some other way, such as pasting. Both paths use isValidChar. The entered text
 * is read back through newName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.Utilities;
using MessageBox = System.Windows.MessageBox;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// RenameWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RenameWindow : Window
    {
        #region 内部列挙型
        /// <summary>
        /// 対話ウィンドウで表示するアイコンの区分
        /// </summary>
        public enum IconType
        {
            /// <summary>
            /// アイコンなし
            /// </summary>
            None,
            /// <summary>
            /// 成功
            /// </summary>
            Success,
            /// <summary>
            /// 注意
            /// </summary>
            Warning,
            /// <summary>
            /// エラー・不可
            /// </summary>
            Error,
            /// <summary>
            /// 情報
            /// </summary>
            Info
        };
        /// <summary>
        /// 対話ウィンドウで押下されたボタン
        /// </summary>
        public enum ButtonType
        {
            /// <summary>
            /// 閉じる
            /// </summary>
            Close,
            /// <summary>
            /// 実行
            /// </summary>
            Confirm,
        };
        #endregion
        /// <summary>
        /// When true, ConfirmBtnClick warns about a blank name instead of accepting it.
        /// </summary>
        private readonly bool _isSimFlg = false;
        /// <summary>
        /// Stays at its default, Close, until a button handler sets it, so closing the window any
        /// other way also reports Close.
        /// </summary>
        private ButtonType _clickButtonType;

        /// <summary>
        /// A regex tested against each single character; when it is null or empty, isValidChar
        /// falls back to its built-in pattern.
        /// </summary>
        public string CustomPattern { get; set; }
        private string _newName = "";

        char[] validFileNameChars = new char[] { '[', ']', '\\'};

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private RenameWindow()
        {
            // Creates the named controls; every property setter below writes to them, so this must
            // run before any of them.
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RenameWindow(Window owner, string title, string content,string confirmBtnText,string closeBtnText,int maxNameLength, bool isSim = false) : this()
        {
            //対話メッセージのタイトルを設定
            MessageTitle = title;
            //対話メッセージを設定
            MessageContent = content;
            //実行ボタンのテキストを設定
            ConfirmButtonText = confirmBtnText;
            //閉じるボタンのテキストを設定
            CloseButtonText = closeBtnText;
            // ファイル名最大文字数
            MaxNameLength = maxNameLength;

            // Read only by ConfirmBtnClick.
            _isSimFlg = isSim;

            // リサイズモードをNoResizeに設定
            ResizeMode = ResizeMode.NoResize;
            //ウィンドウをタスクバーに表示しない。
            this.ShowInTaskbar = false;
            //親ウィンドウを設定
            Owner = owner;
        }


        #region プロパティ
        /// <summary>
        /// ダイアログのタイトルを設定
        /// </summary>
        public string MessageTitle
        {
            set
            {
                string title = value;
                // A null or empty title collapses the text block so it takes no layout space.
                if (string.IsNullOrEmpty(title))
                {
                    titleTextBlock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    titleTextBlock.Visibility = Visibility.Visible;
                }
                //タイトルを設定
                titleTextBlock.Text = title;
            }
        }

        /// <summary>
        /// ダイアログのメッセージを設定
        /// </summary>
        public string MessageContent
        {
            set { contentTextBlock.Text = value; }
        }

        /// <summary>
        /// ダイアログに表示する名前の設定
        /// </summary>
        public string newName
        {
            // Reads the live text box text, so after Confirm it returns the filtered name the user
            // entered.
            get { return nameTextBox.Text; }
            set { nameTextBox.Text = value; }
        }

        public int MaxNameLength
        {
            set
            {
                // MaxLength limits what the user types or pastes; text assigned through newName is
                // not cut to this length.
                nameTextBox.MaxLength = value;
            }
        }

        /// <summary>
        /// 実行ボタンテキストの設定
        /// </summary>
        public string ConfirmButtonText
        {
            set {
                confirmBtn.Content = value;
                if (string.IsNullOrEmpty(value))
                {
                    // Hidden, unlike Collapsed, keeps the button's space in the layout.
                    confirmBtn.Visibility = Visibility.Hidden;
                }
                else
                {
                    confirmBtn.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 閉じるボタンテキストの設定
        /// </summary>
        public string CloseButtonText
        {
            set { closeBtn.Content = value; }
        }

        /// <summary>
        /// ダイアログ押下されたボタン
        /// </summary>
        public ButtonType ButtonClickResult
        {
            get { return _clickButtonType; }
        }
        #endregion

        #region コントロールイベント
        /// <summary>
        /// バー押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// 実行ボタン押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfirmBtnClick(object sender, RoutedEventArgs e)
        {
            // Only in simulation mode is a blank or whitespace-only name checked, and the result
            // of the warning decides whether confirmation goes on.
            if (_isSimFlg && string.IsNullOrEmpty(nameTextBox.Text.Trim()))
            {
                var messageBoxWindow = new MessageBoxWindow(null,
                    LanguageUtils.GetLanguageText("WM_CMS_NB_Title"), LanguageUtils.GetLanguageText("WM_CMS_NB_Content"), "", LanguageUtils.GetLanguageText("GL_Close"))
                { MessageIcon = MessageBoxWindow.IconType.Warning };
                // ダイアログウィンドウ表示
                var diaRes = messageBoxWindow.ShowDialog();
                // Unless the warning returns true, the rename dialog stays open so the user can
                // correct the name.
                if (diaRes != true)
                {
                    return;
                }
            }

            //実行を設定
            _clickButtonType = ButtonType.Confirm;
            //ダイアログのためtrueを返す
            this.DialogResult = true;
            //閉じる
            Close();
        }

        /// <summary>
        /// 閉じるボタン押下処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            //閉じるを設定
            _clickButtonType = ButtonType.Close;
            //ダイアログのためfalseを返す
            this.DialogResult = false;
            //閉じる
            Close();
        }
        #endregion

        #region テキストボックスイベント
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
            {
                // Setting Handled to true blocks the input. Only the first character of the
                // composed text is tested: "a" passes, while a character outside the pattern is
                // dropped.
                e.Handled = !isValidChar(e.Text[0]);
            }
        }

        private bool isValidChar(char val)
        {
            if (!string.IsNullOrEmpty(CustomPattern))
            {
                // With CustomPattern "^[0-9]$", '7' passes and 'x' is rejected.
                return Regex.IsMatch(val.ToString(), CustomPattern);
            }
            string checkMatch = "^[a-zA-Z0-9~!@#$%^&*()_+-|}'\\\"{<>.,/?` ]+$";
            // A character passes if the built-in pattern matches it or it is one of '[', ']' or
            // '\\'.
            return Regex.IsMatch(val.ToString(), checkMatch) || validFileNameChars.Contains(val);
        }

        private void nameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as Wpf.Ui.Controls.TextBox;
            try
            {
                if (textBox == null)
                {
                    // The throw and catch only send a sender that is not a Wpf.Ui TextBox to the
                    // error log and skip the filtering.
                    throw new InvalidOperationException(DebugInfo.FormatMessage(@"textBox is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                // ログへ出力
                LogUtils.Error(ex);
                //処理なし
                return;
            }

            // Walks the text as it was on entry by dropping the first character of i on each pass.
            // Because i keeps its own copy, removals made to textBox.Text below do not disturb the
            // walk.
            for (var i = textBox.Text; i.Length > 0; i = i.Remove(0, 1))
            {
                if (!isValidChar(i[0]))
                {
                    // Every occurrence of the bad character is removed and the caret moves to the
                    // end; under the default pattern "aあb" becomes "ab" with the caret at 2.
                    // Setting Text raises TextChanged again, and that nested call finds nothing
                    // more to remove.
                    textBox.Text = textBox.Text.Replace(i[0].ToString(), string.Empty);
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
        }


        #endregion
    }
}
