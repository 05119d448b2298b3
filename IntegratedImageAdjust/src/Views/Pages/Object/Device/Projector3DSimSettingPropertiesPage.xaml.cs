using LorviZa.ViewModels.Pages.Object.Device;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimSettingPropertiesPage.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimSettingPropertiesPage : Wpf.Ui.Controls.UiPage , System.IDisposable
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        Projector3DSimSettingPropertiesPageViewModel _vm;

        /// <summary>
        /// カスタムファイル名に使用できない文字
        /// </summary>
        private char[] validFileNameChars = { '[', ']', '\\' };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Projector3DSimSettingPropertiesPage()
        {
            // The DataContext is set before InitializeComponent so that bindings resolve against
            // this view model when the XAML loads.
            _vm = new Projector3DSimSettingPropertiesPageViewModel();
            this.DataContext = _vm;

            this.InitializeComponent();
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Pjネームテキスト変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProjectorNameTextChanged(object sender, TextChangedEventArgs e)
        {
            Wpf.Ui.Controls.TextBox change = sender as Wpf.Ui.Controls.TextBox;
            if (change != null)
            {
                // Cuts pasted or typed text back to 256 characters. Setting Text raises this
                // handler again, but by then the length is 256, so the recursion stops.
                if (change.Text.Length > 256)
                {
                    change.Text = change.Text.Substring(0, 256);
                    // Moves the caret to the end, because replacing Text would otherwise reset it.
                    change.Select(change.Text.Length, 0);
                }
            }
        }

        /// <summary>
        /// Input Text limit for Ipaddr
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_IPAddressPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Wpf.Ui.Controls.TextBox textBox = e.Source as Wpf.Ui.Controls.TextBox;
            if (textBox != null && !string.IsNullOrEmpty(textBox.Text))
            {
                // IPAddrにTEXTを適切で入ってない場合、一番先の不適切な文字以前の文字列に置き換えます。
                int strLength = textBox.Text.Length;
                for (int i = 0; i < textBox.Text.Length; i++)
                {
                    if (!isValidIPNumber(textBox.Text[i]))
                    {
                        strLength = i;
                        break;
                    }
                }
                // Truncates, rather than filters, at the first character that is not a digit or
                // '.'. Example: "192.16x.1" becomes "192.16". The dot count and octet ranges are
                // never checked.
                textBox.Text = textBox.Text.Substring(0, strLength);
            }
            if (!string.IsNullOrEmpty(e.Text))
            {
                //入力された文字はIPAddrに入っている文字を対象外にします。
                e.Handled = !isValidIPNumber(e.Text[0]);
            }
        }

        /// <summary>
        /// Input Text limit for Ipaddr
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecuteIpaddrPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            string text = Clipboard.GetText();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                //クリップボードの文字はIPAddrに入っている文字を対象外にします。
                if (!this.isValidIPNumber(c))
                {
                    // Handling CanExecute without setting CanExecute leaves it false, which blocks
                    // the paste. Any clipboard character other than a digit or '.' stops the whole
                    // paste.
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// IPAddress 正規表現
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private bool isValidIPNumber(char val)
        {
            string regexP = @"^[0-9.]+$";
            return Regex.IsMatch(val.ToString(), regexP);
        }

        /// <summary>
        /// port 数字のみ許可する
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private bool isValidNumber(char val)
        {
            string regexP = @"^[0-9]+$";
            return Regex.IsMatch(val.ToString(), regexP);
        }

        /// <summary>
        /// 入力制御（付近固有のファイル名使うため）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Wpf.Ui.Controls.TextBox textBox = e.Source as Wpf.Ui.Controls.TextBox;
            if (textBox != null && !string.IsNullOrEmpty(textBox.Text))
            {
                // Unlike the address box, this removes each invalid character and keeps the rest.
                // Example: "ab c" becomes "abc".
                textBox.Text = deleteUnValidChar(textBox.Text);
            }
            if (!string.IsNullOrEmpty(e.Text))
            {
                //ファイル名チェック
                e.Handled = !isValidChar(e.Text[0]);
            }
        }

        /// <summary>
        /// ファイル名チェック（付近固有のファイル名使うため）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecuteCharPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            string text = Clipboard.GetText();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (!isValidChar(c))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// ファイル名チェック（付近固有のファイル名使うため）
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private bool isValidChar(char val)
        {
            // Tests one character at a time. Space, '-', '=', ':', ';', quotes and non-ASCII
            // characters are not matched.
            string regexP = @"^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";

            // The three extra characters are combined with the pattern through OR, so they are
            // accepted as well.
            return Regex.IsMatch(val.ToString(), regexP) || validFileNameChars.Contains(val);
        }

        /// <summary>
        /// ファイル名以外の文字列削除
        /// </summary>
        /// <param name="oriStr"></param>
        private string deleteUnValidChar(string oriStr)
        {
            string changeStr = string.Empty;
            if (!string.IsNullOrEmpty(oriStr))
            {
                for (int i = 0; i < oriStr.Length; i++)
                {
                    if (isValidChar(oriStr[i]))
                    {
                        // Builds the result by repeated concatenation. This runs on every
                        // keystroke, so the cost grows with the text length.
                        changeStr += oriStr[i];
                    }
                }
            }

            return changeStr;
        }

        /// <summary>
        /// 機種再取得ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModelReset_Click(object sender, RoutedEventArgs e)
        {
            this._vm.ModelReset();
        }

        /// <summary>
        /// Input Text limit for port
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_NumbericPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Accepts 1 to 65535 with no leading zero. Worked example: "6553"+"5" passes and
            // "6553"+"6" is refused. A lone "0" never matches, so a first keystroke of 0 is
            // rejected.
            var regexP = @"(^[1-9]\d{0,3}$)|(^[1-5]\d{4}$)|(^6[0-4]\d{3}$)|(^65[0-4]\d{2}$)|(^655[0-2]\d$)|(^6553[0-5]$)";
            // Uses the System.Windows.Controls TextBox cast and the sender. The other handlers use
            // the Wpf.Ui TextBox and e.Source.
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            // portにTEXTを適切で入ってない場合、一番先の不適切な文字以前の文字列に置き換えます。
            int strLength = textBox.Text.Length;
            for (int i = 0; i < textBox.Text.Length; i++)
            {
                if (!isValidNumber(textBox.Text[i]))
                {
                    strLength = i;
                    break;
                }
            }
            // Truncates at the first non-digit so the range check below works on digits only.
            // Example: "80a1" becomes "80".
            textBox.Text = textBox.Text.Substring(0, strLength);
            // The check uses the text with the typed character in place of the selection, so a
            // completed value outside 1 to 65535 is refused as it is typed.
            var val = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);
            //入力された文字は数字のみ、
            e.Handled = !Regex.IsMatch(val, regexP);
        }

        /// <summary>
        /// Input Text limit for port
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanExecutePortPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            string text = Clipboard.GetText();
            var regexP = @"(^[1-9]\d{0,3}$)|(^[1-5]\d{4}$)|(^6[0-4]\d{3}$)|(^65[0-4]\d{2}$)|(^655[0-2]\d$)|(^6553[0-5]$)";
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            // Checks the clipboard text put in place of the selection at the caret. Example: "80"
            // plus "80" gives "8080" and passes, while "700" plus "00" gives "70000" and is refused.
            var val = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, text);
            //入力された文字は数字のみ、
            e.Handled = !Regex.IsMatch(val, regexP);
        }

        /// <summary>
        /// 機器設定リセット押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceSettingReset_Click(object sender, RoutedEventArgs e)
        {
            this._vm.DeviceSettingReset();
        }

        /// <summary>
        /// Input Text limit for NotEnterSpace
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                // Space does not raise PreviewTextInput, so the character filters never see it and
                // it has to be blocked here.
                e.Handled = true;
            }
        }
    }
}
