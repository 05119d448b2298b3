/*
 * Code-behind for a page that collects connection settings and a search source. It filters what
 * the user types into each field and decides when the search button may be used. The text,
 * password and IP-address handlers strip disallowed characters after each change, push IP range
 * and password values into the view model, and then call SearchIsEnabledChanged, which the view
 * model can also trigger through its own event. Preview handlers block single keystrokes before
 * they reach a box, while the changed handlers clean text that arrives some other way, such as a
 * paste. The connect button runs the view model's connect step inside a progress dialog and then
 * closes the hosting window.
 */
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Interaction logic for RegisterProjectorPanel.xaml
    /// </summary>
    public partial class RegisterProjectorPanel : Page
    {
        /// <summary>
        /// Characters that isValidChar accepts in addition to its regular-expression class.
        /// </summary>
        private readonly char[] validFileNameChars = new char[] {
            '[', ']', '\\'
        };

        /// <summary>
        /// Created in the constructor and set as DataContext; the handlers read and write its IP
        /// range, password and source flags.
        /// </summary>
        private RegisterProjectorViewModel? viewModel;

        public RegisterProjectorPanel()
        {
            viewModel = new RegisterProjectorViewModel();
            InitializeComponent();
            // Disabled after InitializeComponent because searchBtn only exists once the XAML has
            // loaded; later changes are decided by SearchIsEnabledChanged.
            searchBtn.IsEnabled = false;
            viewModel.SearchIsEnabledChanged += SearchIsEnabledChanged;
            DataContext = viewModel;
        }

        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            // The connect work runs as the dialog's action; afterwards the hosting window is
            // closed through Dispatcher.Invoke, which runs the close on the page's own dispatcher
            // thread.
            ProgressBarWindow.ShowDialog(Application.Current.MainWindow, () => {
                viewModel?.OnConnectClick();
                Dispatcher.Invoke(() => Window.GetWindow(this).Close());
            });
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        private void TextBox_NumbericPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Matches whole numbers from 1 to 65535 with no leading zero, split by digit count and
            // leading digits; for example, typing 6 after 6553 gives 65536, which fits none of the
            // alternatives, so the keystroke is rejected.
            string inputnum = @"(^[1-9]\d{0,3}$)|(^[1-5]\d{4}$)|(^6[0-4]\d{3}$)|(^65[0-4]\d{2}$)|(^655[0-2]\d$)|(^6553[0-5]$)";
            TextBox? txtTextBox = sender as TextBox;
            if (txtTextBox is not null)
            {
                // The check runs on the current text with the typed character in place of the
                // selection.
                string str = txtTextBox.Text.Remove(txtTextBox.SelectionStart, txtTextBox.SelectionLength).Insert(txtTextBox.SelectionStart, e.Text);
                // Setting Handled to true stops the character from being inserted.
                e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(str, inputnum);
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
            {
                // Only the first character of the composed text is tested.
                e.Handled = !isValidChar(e.Text[0]);
            }
        }
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Returns while searchBtn is still unassigned, so text set during InitializeComponent
            // does not reach SearchIsEnabledChanged.
            if (searchBtn is null) return;
            SearchIsEnabledChanged();
            Wpf.Ui.Controls.TextBox? textBox = sender as Wpf.Ui.Controls.TextBox;
            try
            {
                if (textBox is null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"textBox is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }
            // Walks a copy of the text one leading character at a time; an invalid character is
            // removed from the box everywhere at once, so a later repeat of it is already gone
            // when reached. userId keeps only isValidChar characters, port keeps only digits, and
            // other boxes are left as they are.
            string text = textBox.Text;
            while (text.Length > 0)
            {
                if ((textBox.Name == "userId" && !isValidChar(text[0])) || (textBox.Name == "port" && !isValidNumber(text[0])))
                {
                    textBox.Text = textBox.Text.Replace(text[0].ToString(), string.Empty);
                    // The caret moves to the end because the removal shifts character positions.
                    textBox.CaretIndex = textBox.Text.Length;
                }
                text = text.Remove(0, 1);
            }

            if (textBox.Name == "port")
            {
                // Leading zeros are stripped from the port, e.g. 0080 becomes 80 and 000 becomes
                // empty; the box is rewritten only when something changed.
                text = textBox.Text;
                while (text.Length > 0 && text[0].Equals('0'))
                {
                    text = text.Remove(0, 1);
                }
                if (text != textBox.Text)
                {
                    textBox.Text = text;
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
        }

        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (searchBtn is null) return;
            SearchIsEnabledChanged();
            Wpf.Ui.Controls.PasswordBox? textBox = sender as Wpf.Ui.Controls.PasswordBox;
            try
            {
                if (textBox is null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"textBox is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }
            string str = textBox.Password;
            // An over-long password is cut to MaxLength, e.g. 10 characters with MaxLength 8 keep
            // the first 8, and Text is refreshed with the plain password when revealed or with
            // that many mask characters otherwise.
            if (str.Length > textBox.MaxLength)
            {
                textBox.Password = str.Substring(0, textBox.MaxLength);
                if (textBox.IsPasswordRevealed)
                    textBox.Text = textBox.Password;
                else
                    textBox.Text = textBox.PasswordChar.ToString().PadRight(textBox.MaxLength, textBox.PasswordChar);
            }

            str = textBox.Password;
            // Same walk as for userId: every occurrence of a disallowed character is removed, and
            // Text is rebuilt to the new length.
            while (str.Length > 0)
            {
                if (!isValidChar(str[0]))
                {

                    textBox.Password = textBox.Password.Replace(str[0].ToString(), string.Empty);

                    if (textBox.IsPasswordRevealed)
                        textBox.Text = textBox.Password;
                    else
                        textBox.Text = textBox.PasswordChar.ToString().PadRight(textBox.Password.Length, textBox.PasswordChar);

                    textBox.CaretIndex = textBox.Text.Length;
                }
                str = str.Remove(0, 1);
            }
            // The view model receives the password only after truncation and filtering.
            viewModel!.Password = textBox.Password;
        }

        /// <summary>
        /// Tests one character against ASCII letters, digits and the listed symbols, or the extra
        /// characters in validFileNameChars; a space or a non-ASCII letter fails.
        /// </summary>
        private bool isValidChar(char val)
        {
            String pattern = @"^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";
            return System.Text.RegularExpressions.Regex.IsMatch(val.ToString(), pattern) || validFileNameChars.Contains(val);
        }

        private bool isValidNumber(char val)
        {
            String pattern = @"^[0-9]+$";
            return System.Text.RegularExpressions.Regex.IsMatch(val.ToString(), pattern);
        }

        /// <summary>
        /// Accepts digits and dots only; segment ranges are checked elsewhere.
        /// </summary>
        private bool isValidIpNumber(char val)
        {
            String pattern = @"^[0-9.]+$";
            return System.Text.RegularExpressions.Regex.IsMatch(val.ToString(), pattern);
        }
        /// <summary>
        /// Returns true when a start is given without an end. Otherwise both addresses must split
        /// on dots into exactly four parts, the first three parts must be equal and non-empty, and
        /// every part of both must parse to 0 through 255. A part that does not parse counts as 0,
        /// since int.TryParse sets its output to 0 on failure. So two addresses that differ only in
        /// the last part pass, while any earlier difference fails.
        /// </summary>
        private bool CheckIpInSameGroup()
        {
            bool result = true;
            string start = startIp.Text;
            string end = endIp.Text;
            if (!string.IsNullOrEmpty(start) && string.IsNullOrEmpty(end))
            {
                result = true;
                return result;
            }
            string[] startArray = start.Split(".");
            string[] endArray = end.Split(".");
            int ipSegments = 4;
            if (startArray.Length != ipSegments || startArray.Length != endArray.Length)
            {
                result = false;
                return result;
            }
            for (int i = 0; i < ipSegments; i++)
            {
                if (i < 3)
                {
                    if (startArray[i] != endArray[i] || string.IsNullOrEmpty(startArray[i]))
                    {
                        result = false;
                        break;
                    }
                }
                int s = -1;
                int e = -1;
                int.TryParse(startArray[i], out s);
                int.TryParse(endArray[i], out e);

                if (s < 0 || s > 255 || e < 0 || e > 255)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Decides in a fixed order: a file source always enables search; otherwise port, user ID
        /// and password must all be filled; a network source then needs a selected IP address; an
        /// IP-range source needs a valid start and either no end or a valid end in the same group
        /// as the start; any other state disables search.
        /// </summary>
        public void SearchIsEnabledChanged()
        {
            // Dotted form with four parts, each from 0 to 255.
            string ipPattern = @"^(25[0-5]|2[0-4][0-9]|[0-1]?[0-9]{1,2})(\.(25[0-5]|2[0-4][0-9]|[0-1]?[0-9]{1,2})){3}$";

            if (viewModel?.IsFromFile == true)
            {
                searchBtn.IsEnabled = true;
                return;
            }

            if (string.IsNullOrEmpty(port.Text) || string.IsNullOrEmpty(userId.Text) ||
                string.IsNullOrEmpty(password.Text))
            {
                searchBtn.IsEnabled = false;
                return;
            }

            if (viewModel?.IsFromNetwork == true)
            {
                if (string.IsNullOrEmpty(viewModel.SelectedIpAddress))
                {
                    searchBtn.IsEnabled = false;
                }
                else
                {
                    searchBtn.IsEnabled = true;
                }
                return;
            }

            if (viewModel?.IsFromIpRange == true)
            {
                if (string.IsNullOrEmpty(viewModel.StartIp) || !System.Text.RegularExpressions.Regex.IsMatch(viewModel.StartIp, ipPattern))
                {
                    searchBtn.IsEnabled = false;
                    return;
                }

                // An empty end is allowed, so a valid start address alone is enough.
                if (string.IsNullOrEmpty(viewModel.EndIp) || (System.Text.RegularExpressions.Regex.IsMatch(viewModel.EndIp, ipPattern) && CheckIpInSameGroup()))
                {
                    searchBtn.IsEnabled = true;
                }
                else
                {
                    searchBtn.IsEnabled = false;
                }

                return;
            }

            searchBtn.IsEnabled = false;
        }

        private void TextBox_IPAddressTextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox? textBox = sender as TextBox;
            try
            {
                if (textBox is null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"textBox is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }
            string text = textBox.Text;
            while (text.Length > 0)
            {
                if (!isValidIpNumber(text[0]))
                {
                    textBox.Text = textBox.Text.Replace(text[0].ToString(), string.Empty);
                    textBox.CaretIndex = textBox.Text.Length;
                }

                text = text.Remove(0, 1);
            }

            // The box's name decides which view-model property receives the cleaned text; this
            // must happen before SearchIsEnabledChanged reads StartIp and EndIp.
            if (textBox.Name == nameof(startIp))
            {
                viewModel!.StartIp = startIp.Text;
            }
            else if (textBox.Name == nameof(endIp))
            {
                viewModel!.EndIp = endIp.Text;
            }

            SearchIsEnabledChanged();
        }

        private void NetAdapter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Hands the adapter change to the view model's command, with no parameter.
            viewModel?.NetAdapterSelectChangedCommand.Execute(null);
        }

        private void TextBox_IPAddressPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
            {
                // As in the other preview handlers, only the first composed character is tested.
                e.Handled = !isValidIpNumber(e.Text[0]);
            }
        }
    }
}
