/*
 * Code-behind for a connection dialog page that filters what the user types and closes its hosting
 * window with a result. The view model holds the connection state and performs the connect, while
 * the handlers here filter keystrokes and strip disallowed characters from the user id, port and
 * password boxes. The same handlers enable the search button only once the user id, the password
 * text and a selected IP address are all non-empty. On a successful connect, `Tag` is set to true
 * before the window closes; on cancel it is set to false.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.Utilities;
using LorviZa.ViewModels;

namespace LorviZa.Views.Pages
{
    public partial class SearchFmpPanel : Page
    {
        /// <summary>
        /// Assigned as the DataContext, so XAML bindings and the connect call share this one
        /// instance.
        /// </summary>
        private readonly SearchFmpViewModel _viewModel = new SearchFmpViewModel();
        /// <summary>
        /// Extra characters accepted by `isValidChar` on top of its regex: the two square brackets
        /// and the backslash.
        /// </summary>
        private static char[] validFileNameChars = new[] { '[', ']', '\\' };

        public SearchFmpPanel()
        {
            // The DataContext is set before `InitializeComponent`, so bindings resolve against the
            // view model as soon as the XAML loads.
            this.DataContext = _viewModel;
            InitializeComponent();
            // The button starts disabled; only the text and password change handlers turn it on.
            this.searchBtn.IsEnabled = false;
        }

        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // The window is closed only when the view model reports success; on failure the dialog
            // stays open.
            if (_viewModel.OnConnectClick())
            {
                Action delegateAction = delegate ()
                {
                    this.Tag = true;
                    Window.GetWindow(this).Close();
                };
                Dispatcher.Invoke(delegateAction);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Tag = false;
            Window.GetWindow(this).Close();
        }

        private void TextBox_NumbericPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Accepts the whole numbers 1 to 65535 with no leading zero. For example, "6553"
            // followed by typing "6" gives "65536", which matches no alternative, so the keystroke
            // is rejected.
            string strRegex = @"(^[1-9]\d{0,3}$)|(^[1-5]\d{4}$)|(^6[0-4]\d{3}$)|(^65[0-4]\d{2}$)|(^655[0-2]\d$)|(^6553[0-5]$)";
            var textBox = sender as System.Windows.Controls.TextBox;
            if (textBox != null)
            {
                // Builds the text as it would look after the keystroke by replacing the current
                // selection with the typed text. For example, with "80", the caret at 2 and no
                // selection, typing "8" gives "808", which passes.
                string text = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);
                e.Handled = !Regex.IsMatch(text, strRegex);
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
            {
                // Only the first character of the composed input is checked.
                e.Handled = !isValidChar(Convert.ToChar(e.Text.ToString()[0]));
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Guards the handler against firing before `searchBtn` has been assigned.
            if (this.searchBtn == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(userId.Text) || string.IsNullOrEmpty(password.Text) || string.IsNullOrEmpty(_viewModel.SelectedIpAddress))
            {
                this.searchBtn.IsEnabled = false;
            }
            else
            {
                this.searchBtn.IsEnabled = true;
            }

            // A sender that is not a wpf-ui TextBox is logged and ends the handler, after the
            // button state has already been updated.
            var textBox = sender as Wpf.Ui.Controls.TextBox;
            try
            {
                if(textBox == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException (DebugInfo.FormatMessage("textBox is null"));
                }
            }
            catch(InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            
            string currentString = textBox.Text;
            var arrChar = currentString.ToCharArray();
            // Walks a snapshot of the text. `Replace` removes every occurrence of an invalid
            // character, so a repeated bad character is stripped on its first hit, and the caret
            // is moved to the end.
            for (int i = 0; i < arrChar.Length; i++)
            {
                if (textBox.Name.Equals(nameof(this.userId)) && !isValidChar(Convert.ToChar(arrChar[i].ToString()[0])))
                {
                    textBox.Text = textBox.Text.Replace(arrChar[i].ToString(), string.Empty);
                    textBox.CaretIndex = textBox.Text.Length;
                }
                // The port box is matched by the literal name "port" and keeps only the digits 0
                // to 9.
                if (textBox.Name.Equals("port") && !isValidNumber(Convert.ToChar(arrChar[i].ToString()[0])))
                {
                    textBox.Text = textBox.Text.Replace(arrChar[i].ToString(), string.Empty);
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
        }

        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (this.searchBtn == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(userId.Text) || string.IsNullOrEmpty(password.Text) || string.IsNullOrEmpty(_viewModel.SelectedIpAddress))
            {
                this.searchBtn.IsEnabled = false;
            }
            else
            {
                this.searchBtn.IsEnabled = true;
            }
            
            var textBox = sender as Wpf.Ui.Controls.PasswordBox;
            try
            {
                if(textBox == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException (DebugInfo.FormatMessage("textBox is null"));
                }
            }
            catch(InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            string currentString = textBox.Password;
            // Truncates the password to `MaxLength`, then rewrites the displayed `Text`. Revealed
            // passwords show the plain text; hidden ones show `MaxLength` mask characters.
            if (currentString.Length > textBox.MaxLength)
            {
                var trimmedString = currentString.Substring(0, textBox.MaxLength);
                textBox.Password = trimmedString;
                if (textBox.IsPasswordRevealed)
                {
                    textBox.Text = textBox.Password;
                }
                else
                {
                    textBox.Text = textBox.PasswordChar.ToString().PadRight(textBox.MaxLength, textBox.PasswordChar);
                }
            }
            currentString = textBox.Password;
            // Scans a copy of the password one character at a time and removes each invalid
            // character from the live password, then refreshes the display. For example, "ab c"
            // loses the space, becoming "abc", which shows as three mask characters when hidden.
            while (currentString.Length > 0)
            {
                var charAt0 = currentString[0];
                if (!isValidChar(Convert.ToChar(charAt0.ToString()[0])))
                {
                    textBox.Password = textBox.Password.Replace(charAt0.ToString(), string.Empty);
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
                currentString = currentString.Remove(0, 1);
            }       
        }

        private bool isValidChar(char val)
        {
            // Allows letters, digits and the listed symbols. A space, for example, fails.
            string strRegex = @"^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";
            return Regex.IsMatch(val.ToString(), strRegex) || validFileNameChars.Contains(val);
        }

        private bool isValidNumber(char val)
        {
            string strRegex = @"^[0-9]+$";
            return Regex.IsMatch(val.ToString(), strRegex);
        }
    }
}
