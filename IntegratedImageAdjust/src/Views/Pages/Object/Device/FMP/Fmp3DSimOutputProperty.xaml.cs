/*
 * Backs a device output property page. The constructor picks one of two view models, depending on
 * whether the current object is 3D, and binds it. A combo box sets the colour panel's flip angles.
 * The preview and paste handlers filter input for four boxes: port (1–65535, digits only), IP
 * (digits and dots), and user ID and password (a fixed ASCII character set). TextChanged and
 * PasswordChanged then scrub whatever got through, and both end by calling
 * RefreshUpdateButtonEnable, which sets searchBtn. A background loop started on Loaded polls the
 * view model's connection-error state and calls the same method on the UI thread until Unloaded
 * cancels it.
 */
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using LorviZa.Views.Pages.FMP;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using LorviZa.Utilities;
using Wpf.Ui.Controls;
using System.Text.RegularExpressions;
using System.Linq;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimOutputProperty.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimOutputProperty : UiPage, IDisposable
    {
        /// <summary>
        /// Holds either FmpOutput3DSimPropertyViewModel or FmpOutputPropertyViewModel. The
        /// IsConnectError lambdas cast to the second type whenever it is not the first, so only
        /// these two types may be assigned.
        /// </summary>
        private BasePageViewModel _viewModel;
        public Fmp3DSimOutputProperty()
        {
            if (LorviZa.Utilities.Utilities.Is3DObject())
            {
                _viewModel = new FmpOutput3DSimPropertyViewModel();
            }
            else
            {
                _viewModel = new FmpOutputPropertyViewModel();
            }
            // The view model is chosen and set before InitializeComponent, so the XAML's bindings
            // have their source from the moment the controls are created.
            this.DataContext = _viewModel;
            InitializeComponent();
        }
        private FmpColorPanel fmpColorPanel;
        /// <summary>
        /// refreshStatusTask also acts as the running flag. StartRefreshStatusTask starts a loop
        /// only when it is null, and Unloaded resets it to null after cancelling refreshCts.
        /// </summary>
        private Task refreshStatusTask;
        private CancellationTokenSource refreshCts;

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            StartRefreshStatusTask();
        }

        /// <summary>
        /// Deactivates the view model and detaches it from the page. The polling loop is stopped
        /// only in UiPage_Unloaded, not here.
        /// </summary>
        public void Dispose()
        {
            if( _viewModel != null )
            {
                _viewModel.IsActive = false;
            }
            this.DataContext = null;
        }

        /// <summary>
        /// Maps the orientation choice to panel angles, and the text angle is always the negative
        /// of the flip angle: index 0 sets both to 0, 1 gives 180/−180, 2 gives 90/−90 and 3 gives
        /// 270/−270. Other indexes, a missing selection or a missing panel change nothing.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox cbx = sender as System.Windows.Controls.ComboBox;
            if (cbx != null)
            {
                if (cbx.SelectedValue == null)
                {
                    return;
                }
                if (fmpColorPanel == null)
                {
                    return;
                }
                if (cbx.SelectedIndex == 0)
                {
                    fmpColorPanel.fmpColorPanelViewModel.FlipAngle = 0;
                    fmpColorPanel.fmpColorPanelViewModel.TextflipAngle = 0;
                }
                else if (cbx.SelectedIndex == 1)
                {
                    fmpColorPanel.fmpColorPanelViewModel.FlipAngle = 180;
                    fmpColorPanel.fmpColorPanelViewModel.TextflipAngle = -180;
                }
                else if (cbx.SelectedIndex == 2)
                {
                    fmpColorPanel.fmpColorPanelViewModel.FlipAngle = 90;
                    fmpColorPanel.fmpColorPanelViewModel.TextflipAngle = -90;
                }
                else if (cbx.SelectedIndex == 3)
                {
                    fmpColorPanel.fmpColorPanelViewModel.FlipAngle = 270;
                    fmpColorPanel.fmpColorPanelViewModel.TextflipAngle = -270;
                }
            }
        }

        private void TextBox_NumbericPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Matches 1–65535 with no leading zero, split by digit range: 1–9999, 10000–59999,
            // 60000–64999, 65000–65499, 65500–65529 and 65530–65535. For example, typing 6 after
            // 6553 gives 65536, which no branch matches, so the key is refused. Typing 0 into an
            // empty box gives 0, which is also refused.
            String regex = @"(^[1-9]\d{0,3}$)|(^[1-5]\d{4}$)|(^6[0-4]\d{3}$)|(^65[0-4]\d{2}$)|(^655[0-2]\d$)|(^6553[0-5]$)";
            System.Windows.Controls.TextBox txtBox = sender as System.Windows.Controls.TextBox;
            if (txtBox != null)
            {
                // The existing text is cut at the first non-digit, so "80a1" becomes "80". This
                // happens before the regex test, so the test sees only the digit prefix with the
                // new input in place of the selection.
                int len = txtBox.Text.Length;
                // delete invalid char 
                for (int i = 0; i < txtBox.Text.Length; i++)
                {
                    if (!isValidNumber(txtBox.Text[i]))
                    {
                        len = i;
                        break;
                    }
                }
                txtBox.Text = txtBox.Text.Substring(0, len);
                // prevent over-beyond MaxLength value by paste
                String beAfterPasteStr = txtBox.Text.Remove(txtBox.SelectionStart, txtBox.SelectionLength).Insert(txtBox.SelectionStart, e.Text);
                // Setting Handled cancels the keystroke, so the port can only grow into a string
                // that is still in range.
                e.Handled = !Regex.IsMatch(beAfterPasteStr, regex);
            }
        }

        /// <summary>
        /// A paste is blocked when the current text with the clipboard text in place of the
        /// selection would fall outside 1–65535.
        /// </summary>
        private void CommandBinding_CanExecutePortPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            String pstText = System.Windows.Clipboard.GetText();
            String regex = @"(^[1-9]\d{0,3}$)|(^[1-5]\d{4}$)|(^6[0-4]\d{3}$)|(^65[0-4]\d{2}$)|(^655[0-2]\d$)|(^6553[0-5]$)";
            System.Windows.Controls.TextBox txtBox = sender as System.Windows.Controls.TextBox;
            if (txtBox != null)
            {
                // prevent over-beyond MaxLength value by paste
                String beAfterPasteStr = txtBox.Text.Remove(txtBox.SelectionStart, txtBox.SelectionLength).Insert(txtBox.SelectionStart, pstText);
                // Marking the routed event handled while CanExecute stays false disables Paste.
                // Leaving it unhandled lets the text box's own paste command decide.
                e.Handled = !Regex.IsMatch(beAfterPasteStr, regex);
            }
        }

        /// <summary>
        /// Reads the box from e.Source rather than sender. Existing text is cut at the first
        /// character that is neither a digit nor a dot. Then only the first character of the new
        /// input is checked, so a letter is refused while "192.168." can keep growing. Whether the
        /// whole address is valid is left to TextChanged.
        /// </summary>
        private void TextBox_IPAddressPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Wpf.Ui.Controls.TextBox txtBox = e.Source as Wpf.Ui.Controls.TextBox;
            if (txtBox != null && !string.IsNullOrEmpty(txtBox.Text))
            {
                // delete invalid char
                int len = txtBox.Text.Length;
                for (int i = 0; i < txtBox.Text.Length; i++)
                {
                    if (!isValidIPNumber(txtBox.Text[i]))
                    {
                        len = i;
                        break;
                    }
                }
                txtBox.Text = txtBox.Text.Substring(0, len);
            }
            if (!string.IsNullOrEmpty(e.Text))
            {
                e.Handled = !isValidIPNumber(e.Text[0]);
            }
        }

        /// <summary>
        /// Refuses the paste if any clipboard character is not a digit or a dot, and an empty
        /// clipboard passes. The pasted result is not checked as an address here.
        /// </summary>
        private void CommandBinding_CanExecuteIpaddrPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            String pstText = System.Windows.Clipboard.GetText();
            for (int i = 0; i < pstText.Length; i++)
            {
                char ch = pstText[i];
                if (!isValidIPNumber(ch))
                {
                    e.Handled = true;
                    return;
                }
            }//for
        }

        /// <summary>
        /// The port and IP handlers cut the text at the first bad character. This handler instead
        /// removes every invalid character and keeps the rest, so "a-b" becomes "ab".
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Wpf.Ui.Controls.TextBox txtBox = e.Source as Wpf.Ui.Controls.TextBox;
            if (txtBox != null && !string.IsNullOrEmpty(txtBox.Text))
            {
                // delete invalid char
                txtBox.Text = deleteUnValidChar(txtBox.Text);
            }
            if (!string.IsNullOrEmpty(e.Text))
            {
                e.Handled = !isValidChar(e.Text[0]);
            }
        }

        private void CommandBinding_CanExecuteCharPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            String pstText = System.Windows.Clipboard.GetText();
            for (int i = 0; i < pstText.Length; i++)
            {
                char ch = pstText[i];
                if (!isValidChar(ch))
                {
                    e.Handled = true;
                    return;
                }
            }//for
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text set during InitializeComponent can raise this event before searchBtn is
            // connected, and the early return avoids touching the button then.
            if (searchBtn == null)
            {
                return;
            }
            // This enable state, and the txtIP one further down, is provisional.
            // RefreshUpdateButtonEnable at the end recomputes searchBtn from all conditions,
            // including the connection state.
            if (string.IsNullOrEmpty(port.Text)
                || string.IsNullOrEmpty(userId.Text)
                || string.IsNullOrEmpty(password.Text)
                || string.IsNullOrEmpty(txtIP.Text))
            {
                searchBtn.IsEnabled = false;
            }
            else
            {
                searchBtn.IsEnabled = true;
            }

            Wpf.Ui.Controls.TextBox txtBox = sender as Wpf.Ui.Controls.TextBox;
            if (txtBox != null)
            {
                var txtStr = txtBox.Text;
                // Walks a copy of the text. Each character not allowed for this box, chosen by
                // Name, is removed from Text everywhere it occurs, and the caret moves to the end.
                // For a port of "8a0a", the first 'a' removes both, leaving "80". Assigning Text
                // raises TextChanged again, so the nested call sees the partly cleaned text.
                while (txtStr.Length > 0)
                {
                    if ((txtBox.Name == "userId" && !isValidChar(txtStr[0]))
                        || (txtBox.Name == "port" && !isValidNumber(txtStr[0]))
                        || (txtBox.Name == "txtIP" && !isValidIPNumber(txtStr[0])))
                    {
                        txtBox.Text = txtBox.Text.Replace(txtStr[0].ToString(), string.Empty);
                        txtBox.CaretIndex = txtBox.Text.Length;
                    }
                    txtStr = txtStr.Remove(0, 1);
                }
                if (txtBox.Name == "port")
                {
                    txtStr = txtBox.Text;
                    // Strips leading zeros, so "0080" becomes "80" and "000" becomes empty. Text
                    // is only reassigned when something changed, since each assignment raises
                    // TextChanged again.
                    while ((txtStr.Length > 0) && (txtStr[0].Equals('0')))
                    {
                        txtStr = txtStr.Remove(0, 1);
                    }
                    if (txtStr != txtBox.Text)
                    {
                        txtBox.Text = txtStr;
                        txtBox.CaretIndex = txtBox.Text.Length;
                    }
                }
                if (txtBox.Name == "txtIP")
                {
                    if (!IpHelper.IsValidIPAddress(txtIP.Text))
                    {
                        searchBtn.IsEnabled = false;
                    }
                    else
                    {
                        searchBtn.IsEnabled = true;
                    }
                }
            }
            RefreshUpdateButtonEnable();
        }

        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (searchBtn == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(port.Text)
                || string.IsNullOrEmpty(userId.Text)
                || string.IsNullOrEmpty(password.Text)
                || string.IsNullOrEmpty(txtIP.Text))
            {
                searchBtn.IsEnabled = false;
            }
            else
            {
                searchBtn.IsEnabled = true;
            }
            Wpf.Ui.Controls.PasswordBox txtBox = sender as Wpf.Ui.Controls.PasswordBox;
            if (txtBox != null)
            {
                var txtStr = txtBox.Password;
                // A password longer than MaxLength is cut to that length, and the displayed Text
                // follows: the plain password when revealed, otherwise mask characters. For
                // example, 10 characters with MaxLength 8 leave 8, shown as 8 mask characters.
                if (txtStr.Length > txtBox.MaxLength)
                {
                    txtBox.Password = txtStr.Substring(0, txtBox.MaxLength);

                    if (txtBox.IsPasswordRevealed)
                    {
                        txtBox.Text = txtBox.Password;
                    }
                    else
                    {
                        txtBox.Text = txtBox.PasswordChar.ToString().PadRight(txtBox.MaxLength, txtBox.PasswordChar);
                    }
                }
                txtStr = txtBox.Password;
                // Next, every occurrence of each disallowed character is removed, the masked
                // display is resized to the new password length and the caret goes to the end.
                while (txtStr.Length > 0)
                {
                    if (!isValidChar(txtStr[0]))
                    {
                        txtBox.Password = txtBox.Password.Replace(txtStr[0].ToString(), string.Empty);

                        if (txtBox.IsPasswordRevealed)
                        {
                            txtBox.Text = txtBox.Password;
                        }
                        else
                        {
                            txtBox.Text = txtBox.PasswordChar.ToString().PadRight(txtBox.Password.Length, txtBox.PasswordChar);
                        }
                        txtBox.CaretIndex = txtBox.Text.Length;
                    }
                    txtStr = txtStr.Remove(0, 1);
                }
            }
            RefreshUpdateButtonEnable();
        }

        private char[] validFileNameChars = new char[] { '[', ']', '\\' };
        /// <summary>
        /// Tests one character. ASCII letters, digits and the symbols
        /// ~!@#$%^&amp;*()_+|}{&lt;&gt;.,/?` match the pattern, and [, ] and \ pass through
        /// validFileNameChars. Space, -, =, ;, :, quotes and non-ASCII characters are refused.
        /// </summary>
        private bool isValidChar(char val)
        {
            string regex = @"^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";
            return Regex.IsMatch(val.ToString(), regex) ||
                    validFileNameChars.Contains(val);
        }

        /// <summary>
        /// Returns oriStr with invalid characters dropped and the order kept. Null or empty input
        /// gives an empty string.
        /// </summary>
        private string deleteUnValidChar(string oriStr)
        {
            string afterDelStr = string.Empty;
            if (!string.IsNullOrEmpty(oriStr))
            {
                for (int i = 0; i < oriStr.Length; i++)
                {
                    if (isValidChar(oriStr[i]))
                    {
                        afterDelStr += oriStr[i];
                    }
                }
            }
            return afterDelStr;
        }

        /// <summary>
        /// Accepts ASCII 0–9 only, so other Unicode digits fail the pattern.
        /// </summary>
        private bool isValidNumber(char val)
        {
            string regex = @"^[0-9]+$";
            return Regex.IsMatch(val.ToString(), regex);
        }

        /// <summary>
        /// Same as isValidNumber but also accepts '.'.
        /// </summary>
        private bool isValidIPNumber(char val)
        {
            string regex = @"^[0-9.]+$";
            return Regex.IsMatch(val.ToString(), regex);
        }

        private void StartRefreshStatusTask()
        {
            // The lambda reports false when _viewModel is null, and otherwise asks whichever of
            // the two view model types is bound.
            System.Func<bool> IsConnectError = () =>
            {
                bool b = false;
                if (_viewModel != null)
                {
                    if (_viewModel is FmpOutput3DSimPropertyViewModel)
                    {
                        b = ((FmpOutput3DSimPropertyViewModel)_viewModel).IsConnectError();
                    }
                    else
                    {
                        b = ((FmpOutputPropertyViewModel)_viewModel).IsConnectError();
                    }
                }
                return b;
            };
            // latestUpdateButtonEnable holds the last IsConnectError result seen. The loop
            // captures this local and compares each new poll against it.
            var latestUpdateButtonEnable = IsConnectError();
            RefreshUpdateButtonEnable();
            // Only one loop runs per load. A repeated Loaded while the task exists only refreshes
            // the button.
            if (refreshStatusTask == null)
            {
                CancellationTokenSource cts = new CancellationTokenSource();
                refreshCts = cts;
                CancellationToken token = cts.Token;
                refreshStatusTask = Task.Run(
                    () =>
                    {
                        // Polls every 100 ms on a pool thread, and the token is checked once per
                        // pass, so the loop ends about one interval after Unloaded cancels. The
                        // button is refreshed through Dispatcher.Invoke because controls may only
                        // be touched on the UI thread, and only when the value changes.
                        while (!token.IsCancellationRequested)
                        {
                            if (latestUpdateButtonEnable != IsConnectError())
                            {
                                this.Dispatcher.Invoke(() => { RefreshUpdateButtonEnable(); });

                                // The value is read again rather than reused, so the stored value
                                // is whatever IsConnectError returns after the refresh.
                                latestUpdateButtonEnable = IsConnectError();
                            }
                            Thread.Sleep(100);
                        }
                    });
            }
        }

        /// <summary>
        /// searchBtn is enabled only when port, userId, password and txtIP are all non-empty, txtIP
        /// passes IpHelper.IsValidIPAddress and IsConnectError returns true; any failing test
        /// disables it. It runs at the end of the TextChanged and PasswordChanged handlers, on
        /// Loaded and from the polling loop, so its result overrides the handlers' earlier
        /// settings.
        /// </summary>
        private void RefreshUpdateButtonEnable()
        {
            System.Func<bool> IsConnectError = () =>
            {
                bool b = false;
                if (_viewModel != null)
                {
                    if (_viewModel is FmpOutput3DSimPropertyViewModel)
                    {
                        b = ((FmpOutput3DSimPropertyViewModel)_viewModel).IsConnectError();
                    }
                    else
                    {
                        b = ((FmpOutputPropertyViewModel)_viewModel).IsConnectError();
                    }
                }
                return b;
            };
            if (string.IsNullOrEmpty(port.Text) ||
                string.IsNullOrEmpty(userId.Text) ||
                string.IsNullOrEmpty(password.Text) ||
                string.IsNullOrEmpty(txtIP.Text) ||
                !IpHelper.IsValidIPAddress(txtIP.Text) ||
                !IsConnectError())
            {
                searchBtn.IsEnabled = false;
            }
            else
            {
                searchBtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Cancels the polling loop without waiting for it and clears the task, so the next Loaded
        /// starts a fresh loop with a new token source.
        /// </summary>
        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            this.refreshCts?.Cancel();
            this.refreshStatusTask = null;
        }

        private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // WPF reports keys pressed with Alt, and F10, as Key.System. Marking them handled
            // keeps those keystrokes from being processed by the text box.
            if (e.Key == Key.System)
            {
                e.Handled = true;
            }
        }
    }
}
