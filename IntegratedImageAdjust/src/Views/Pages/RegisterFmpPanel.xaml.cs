/*
 * Code-behind for a dialog panel that registers an FMP connection and filters what the user types.
 * Port input is checked twice: PreviewTextInput blocks keystrokes that would take the text outside
 * 1 to 65535, and TextChanged strips non-digits and leading zeros. User id and password are
 * limited to ASCII letters, digits and a fixed set of symbols. After each text or password change,
 * and whenever the view model raises SearchIsEnabledChanged, the search button is enabled only
 * when port, user id, password and selected IP address are all filled in.
 */
using LorviZa.ViewModels;
using LorviZa.Views.Windows;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using LorviZa.Utilities;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// コネクション接続先FMPパネル
    /// </summary>
    public partial class RegisterFmpPanel : Page
    {
        private RegisterFmpViewModel viewModel;

        /// <summary>
        /// Extra characters that isValidChar accepts beyond its regex, which does not list '[', ']'
        /// or '\\'.
        /// </summary>
        private char[] validFileNameChars = { '[', ']', '\\' };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RegisterFmpPanel()
        {
            viewModel = new RegisterFmpViewModel();
            this.DataContext = viewModel;
            InitializeComponent();
            // Starts disabled because the fields are empty; SearchIsEnabledChanged keeps it
            // updated from then on.
            this.searchBtn.IsEnabled = false;
            // Lets the view model trigger the same check of the button state.
            viewModel.SearchIsEnabledChanged += SearchIsEnabledChanged;
        }

        /// <summary>
        /// 確認ボタンのClickイベント
        /// </summary>
        /// <param name="sender">イベントが発生したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            ProgressBarWindow.ShowDialog(Application.Current.MainWindow, () =>
            {
                viewModel.OnConnectClick();
                this.Dispatcher.Invoke(() =>
                {
                    var window = Window.GetWindow(this); ;
                    window.Close();
                });
            });
        }

        /// <summary>
        /// キャンセルボタンのClickイベント
        /// </summary>
        /// <param name="sender">イベントが発生したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this); ;
            window.Close();
        }

        /// <summary>
        /// textBox.PreviewTextInput
        /// </summary>
        /// <param name="sender">イベントが発生したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void TextBox_NumbericPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // ポートのバリデーション
            string regexNumberic = @"(^[1-9]\d{0,3}$)|(^[1-5]\d{4}$)|(^6[0-4]\d{3}$)|(^65[0-4]\d{2}$)|(^655[0-2]\d$)|(^6553[0-5]$)";
            // The regex alternatives cover 1–9999, 10000–59999, 60000–64999, 65000–65499,
            // 65500–65529 and 65530–65535, and none of them allows a leading 0.
            if (sender is TextBox textBox)
            {
                // Builds the text as it would look after this input, with e.Text replacing the
                // selected range. For example, "6553" with nothing selected and "6" typed gives
                // "65536", which no alternative matches, so the key is blocked.
                string inputValue = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);
                e.Handled = !Regex.IsMatch(inputValue, regexNumberic);
            }
        }

        /// <summary>
        /// textBox.PreviewTextInput
        /// </summary>
        /// <param name="sender">イベントが発生したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Text=IDの入力時はに半角英数字に限り入力可能
            if (!string.IsNullOrEmpty(e.Text))
            {
                // Only the first character of the composition is tested; TextChanged and
                // PasswordChanged strip any invalid characters that still reach the text.
                e.Handled = !isValidChar(e.Text[0]);
            }
        }

        /// <summary>
        /// textBox.TextChanged
        /// </summary>
        /// <param name="sender">イベントが発生したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Returns while searchBtn is not yet assigned, as happens while the XAML is loading.
            if (this.searchBtn == null)
            {
                return;
            }

            // Checked on the text before cleanup; any cleanup below sets Text again, which raises
            // TextChanged and repeats this check on the cleaned text.
            SearchIsEnabledChanged();

            Wpf.Ui.Controls.TextBox? textBox = sender as Wpf.Ui.Controls.TextBox;
            try
            {
                if (textBox == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("textBox is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            string inputValue = textBox.Text;

            while (inputValue.Length > 0)
            {
                // && binds tighter than ||, so userId boxes drop characters isValidChar rejects,
                // port boxes drop non-digits, and other boxes are left as they are. Replace
                // removes every copy: port "8a0a" becomes "80" at the first 'a', and the second
                // 'a' changes nothing.
                if (textBox.Name == "userId" && !isValidChar(inputValue[0]) || textBox.Name == "port" && !isValidNumber(inputValue[0]))
                {
                    textBox.Text = textBox.Text.Replace(inputValue[0].ToString(), String.Empty);
                    textBox.CaretIndex = textBox.Text.Length;
                }
                inputValue = inputValue.Remove(0, 1);
            }

            // ポート番号の先頭の0を取り除く
            if (textBox.Name == "port")
            {
                inputValue = textBox.Text;
                // For example, "0080" becomes "80", and "000" becomes empty.
                while (inputValue.Length > 0 && inputValue[0].Equals('0'))
                {
                    inputValue = inputValue.Remove(0, 1);
                }

                // Text is written only when something was removed, so the TextChanged raised by
                // that write finds nothing more to change and does not write again.
                if (inputValue != textBox.Text)
                {
                    textBox.Text = inputValue;
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
        }

        /// <summary>
        /// password.PasswordChanged
        /// </summary>
        /// <param name="sender">イベントが発生したオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Same guard and button check as in TextBox_TextChanged.
            if (this.searchBtn == null)
            {
                return;
            }

            SearchIsEnabledChanged();

            Wpf.Ui.Controls.PasswordBox? textBox = sender as Wpf.Ui.Controls.PasswordBox;
            try
            {
                if (textBox == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("textBox is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            string inputValue = textBox.Password;

            // 最大文字数を超えた場合
            if (inputValue.Length > textBox.MaxLength)
            {
                // Cuts the password to MaxLength characters and then refreshes the displayed Text.
                // When revealed, Text is the plain password; otherwise it is MaxLength copies of
                // PasswordChar, e.g. 8 mask characters for a MaxLength of 8.
                textBox.Password = inputValue.Substring(0, textBox.MaxLength);
                if (textBox.IsPasswordRevealed)
                {
                    textBox.Text = textBox.Password;
                }
                else
                {
                    textBox.Text = textBox.PasswordChar.ToString().PadRight(textBox.MaxLength, textBox.PasswordChar);

                }
            }

            inputValue = textBox.Password;
            // Same per-character scan as for userId, with Replace removing every copy of an
            // invalid character; the mask is rebuilt to the new password length and the caret
            // moved to the end.
            while (inputValue.Length > 0)
            {
                if (!isValidChar(inputValue[0]))
                {
                    textBox.Password = textBox.Password.Replace(inputValue[0].ToString(), String.Empty);
                    if (textBox.IsPasswordRevealed)
                    {
                        textBox.Text = textBox.Password;
                    }
                    else
                    {
                        textBox.Text = textBox.PasswordChar.ToString().PadRight(textBox.Password.Length, textBox.PasswordChar);
                    }
                    textBox.CaretIndex = textBox.Text.Length;
                }
                inputValue = inputValue.Remove(0, 1);
            }
            // The filtered and trimmed password is copied to the view model here.
            viewModel.Password = textBox.Password;
        }

        private void NetAdapter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel?.NetAdapterSelectChangedCommand.Execute(null);
        }

        /// <summary>
        /// 半角英数字のチェック
        /// </summary>
        /// <param name="val">入力文字1文字</param>
        /// <returns>チェック結果</returns>
        private bool isValidChar(char val) {
            // Tests one character: ASCII letters, digits and the listed symbols pass, as do the
            // three characters in validFileNameChars, while space, '-', '=', quotes, ':' and
            // non-ASCII characters fail.
            string regexPattern = @"^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";
            return Regex.IsMatch(val.ToString(), regexPattern) || validFileNameChars.Contains(val);
        }

        /// <summary>
        /// 半角数値のチェック
        /// </summary>
        /// <param name="val">入力文字1文字</param>
        /// <returns>チェック結果</returns>
        private bool isValidNumber(char val)
        {
            // [0-9] accepts only ASCII digits, so other Unicode digits such as full-width ones
            // fail.
            string regexPattern = @"^[0-9]+$";
            return Regex.IsMatch(val.ToString(), regexPattern);
        }

        /// <summary>
        /// searchBtn.IsEnabled
        /// </summary>
        public void SearchIsEnabledChanged()
        {
            // The button is enabled only when all four values are non-empty; for the password,
            // this reads the control's Text property rather than Password.
            if (string.IsNullOrEmpty(this.port.Text) ||
                string.IsNullOrEmpty(this.userId.Text) ||
                string.IsNullOrEmpty(this.password.Text) ||
                string.IsNullOrEmpty(viewModel.SelectedIpAddress))
            {
                this.searchBtn.IsEnabled = false;
            }
            else
            {
                this.searchBtn.IsEnabled = true;
            }
        }
    }
}
