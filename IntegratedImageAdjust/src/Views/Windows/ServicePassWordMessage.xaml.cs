using LorviZa.Utilities;
using System;
using System.Windows;
using System.Windows.Input;
using Window = System.Windows.Window;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using LanguageUtils = LorviZa.Utilities.LanguageUtils;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// Interaction logic for ServicePassWordMessage.xaml
    /// </summary>
    public partial class ServicePassWordMessage : Window
    {
        /// <summary>
        /// Anchored to the whole string and applied to one character at a time, so only ASCII
        /// letters and digits pass. Spaces, symbols and accented letters fail.
        /// </summary>
        string pattern = "^[A-Za-z0-9]+$";
        public ServicePassWordMessage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// マウスが押された場合は、ドラッグ可能に対応する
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
        /// Textbox preview text input
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
            {
                // Marking the event handled cancels the typed text. Only its first character is
                // tested, and empty text is let through.
                e.Handled = !isValidChar(e.Text[0]);
            }
        }

        // check valid input character
        private bool isValidChar(char val)
        {
            return Regex.IsMatch(val.ToString(), pattern);
        }

        // handler sự kiện khi text trong bậc textbox thay đổi
        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var textBox = sender as Wpf.Ui.Controls.PasswordBox;
            try
            {
                // If the sender is not the Wpf.Ui PasswordBox, the failure is logged and the
                // handler does nothing.
                if (textBox == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("textBox is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }

            string text = textBox.Password;
            if (text.Length > textBox.MaxLength)
            {
                // loại bỏ các ký tự vượt quá độ dài tối đa
                textBox.Password = text.Substring(0, textBox.MaxLength);
                // The masked display is rebuilt by hand after truncation, so it matches the
                // MaxLength of 20.
                if (textBox.IsPasswordRevealed)
                {
                    textBox.Text = textBox.Password;
                }
                else
                {
                    textBox.Text = textBox.PasswordChar.ToString().PadRight(textBox.MaxLength, textBox.PasswordChar);
                }
            }

            text = textBox.Password;
            // The loop walks a copy of the password, so removing characters from Password does not
            // shift the scan. For example, "ab#c#" becomes "abc", and the second '#' finds nothing
            // left to remove.
            while (text.Length > 0)
            {
                // kiểm tra từng ký tự theo encoding được chỉ định và loại bỏ các ký tự không hợp lệ
                if (!isValidChar(text[0]))
                {
                    // Removes every occurrence of the bad character at once, not just this one.
                    textBox.Password = textBox.Password.Replace(text[0].ToString(), string.Empty);
                    //cap nhat lai text
                    if (textBox.IsPasswordRevealed)
                    {
                        textBox.Text = textBox.Password;
                    }
                    else
                    {
                        textBox.Text = textBox.PasswordChar.ToString().PadRight(textBox.Password.Length, textBox.PasswordChar);
                    }
                    // Đưa con trỏ xuống cuối Text
                    textBox.CaretIndex = textBox.Text.Length;
                }
                text = text.Remove(0, 1);
            }
        }

        /// <summary>
        /// Succeeds only on an exact match with the ServicePassword setting; with no setting it never
        /// succeeds. Otherwise it warns and leaves the dialog open for another try.
        /// </summary>
        private void BtOk_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(AppConfiguration.ServicePassword) || !AppConfiguration.ServicePassword.Equals(password.Password))
            {
                MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("CS_AS_G_SPWarningMsg"), "", "", "");
                return;
            }
            DialogResult = true;
            Close();
        }

        private void BtCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
