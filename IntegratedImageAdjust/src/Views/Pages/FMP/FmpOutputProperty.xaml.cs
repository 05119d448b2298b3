/*
 * Manages the FMP output settings page, with a connection form of IP, port, user ID and password.
 * Input is filtered as it is typed or pasted. The search button is enabled only when every field
 * is filled, the IP is valid, and the view model's IsConnectError returns true. The view model is
 * chosen once at construction. On load, the page shows an FmpColorPanel in the GeomtryPage and
 * starts a background task that polls IsConnectError every 100 ms. The task re-evaluates the
 * button through the Dispatcher, and unloading cancels it. The orientation combo box writes flip
 * angles into the color panel's view model.
 */
using CommunityToolkit.Mvvm.Messaging;
using System.Threading;
using Newtonsoft.Json;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using LorviZa.Views.Pages.Contents;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;
using System;
using System.Threading.Tasks;


namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpOutputProperty.xaml 的交互逻辑
    /// </summary>
    public partial class FmpOutputProperty : Wpf.Ui.Controls.UiPage, IDisposable
    {
        /// <summary>
        /// This is either the 3D or the plain view model. Code that is not the 3D type casts it to
        /// FmpOutputPropertyViewModel.
        /// </summary>
        private BasePageViewModel _viewModel;
        /// <summary>
        /// Assigned only in Page_Loaded when both services resolve; the orientation handler does
        /// nothing while it is null.
        /// </summary>
        private FmpColorPanel? fmpColorPanel = null;
        /// <summary>
        /// Serves as the guard against starting a second polling task; Unloaded clears it so the
        /// next load starts a new one.
        /// </summary>
        private Task? refreshStatusTask = null;
        private CancellationTokenSource? refreshCts;
        public FmpOutputProperty()
        {
            if (Utilities.Utilities.Is3DObject())
            {
                _viewModel = new FmpOutput3DSimPropertyViewModel();
            }
            else
            {
                _viewModel = new FmpOutputPropertyViewModel();
            }
            DataContext = _viewModel;
            // DataContext is set before InitializeComponent, so bindings see the view model as
            // soon as the elements are built.
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            ContentsRootPanel? CurrentRootPanel = App.GetService<ContentsRootPanel>();
            if (CurrentRootPanel != null)
            {
                GeomtryPage? childPage = App.GetService<GeomtryPage>();
                if (childPage != null)
                {
                    fmpColorPanel = new FmpColorPanel();
                    childPage.ShowPanel(fmpColorPanel);
                }
            }

            // Runs after the color panel is shown, whether or not the services resolved.
            StartRefreshStatusTask();
        }

        public void Dispose()
        {
            // Deactivates the view model and detaches it from the page.
            if (_viewModel != null)
                _viewModel.IsActive = false;

            DataContext = null;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox? box = sender as System.Windows.Controls.ComboBox;
            if (box != null)
            {
                if (box.SelectedValue == null)
                {
                    return;
                }
                if (fmpColorPanel == null)
                {
                    return;
                }
                // Index 0 maps to 0/0, 1 to 180/-180, 2 to 90/-90 and 3 to 270/-270; TextflipAngle
                // is always the negation of FlipAngle. Any other index leaves both angles
                // unchanged.
                if (box.SelectedIndex == 0)
                {
                    fmpColorPanel.fmpColorPanelViewModel.FlipAngle = 0;
                    fmpColorPanel.fmpColorPanelViewModel.TextflipAngle = 0;
                }
                else if (box.SelectedIndex == 1)
                {
                    fmpColorPanel.fmpColorPanelViewModel.FlipAngle = 180;
                    fmpColorPanel.fmpColorPanelViewModel.TextflipAngle = -180;
                }
                else if (box.SelectedIndex == 2)
                {
                    fmpColorPanel.fmpColorPanelViewModel.FlipAngle = 90;
                    fmpColorPanel.fmpColorPanelViewModel.TextflipAngle = -90;
                }
                else if (box.SelectedIndex == 3)
                {
                    fmpColorPanel.fmpColorPanelViewModel.FlipAngle = 270;
                    fmpColorPanel.fmpColorPanelViewModel.TextflipAngle = -270;
                }
            }
        }

        /// <summary>
        /// These are characters isValidChar accepts in addition to its regex class.
        /// </summary>
        private char[] validFileNameChars = new char[] { '[', ']', '\\' };
        private void TextBox_NumbericPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Accepts 1 to 65535 with no leading zero. The branches cover 1-9999, 10000-59999,
            // 60000-64999, 65000-65499, 65500-65529 and 65530-65535. For example, "65536" fails
            // every branch, and "0" is rejected as a first digit.
            string portPattern = "(^[1-9]\\d{0,3}$)|(^[1-5]\\d{4}$)|"
                + "(^6[0-4]\\d{3}$)|(^65[0-4]\\d{2}$)|(^655[0-2]\\d$)|(^6553[0-5]$)";
            System.Windows.Controls.TextBox? textBox = sender as System.Windows.Controls.TextBox;
            if (textBox != null)
            {
                // The candidate value has the typed text in place of the selection.
                string txt = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);
                // Setting Handled to true drops the typed text, so the box keeps its previous
                // value.
                e.Handled = !System.Text.RegularExpressions.Regex.IsMatch(txt, portPattern);
            }
        }

        private void TextBox_IPAddressPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the composition is checked.
            if (!string.IsNullOrEmpty(e.Text))
                e.Handled = !isValidIPNumber(e.Text[0]);
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
                e.Handled = !isValidChar(e.Text[0]);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Returns while named elements are not yet assigned, since TextChanged can fire during
            // InitializeComponent.
            if (searchBtn == null)
                return;
            if (string.IsNullOrEmpty(port.Text) || string.IsNullOrEmpty(userId.Text)
                || string.IsNullOrEmpty(password.Text) || string.IsNullOrEmpty(txtIP.Text))
            {
                searchBtn.IsEnabled = false;
            }
            else
            {
                searchBtn.IsEnabled = true;
            }

            Wpf.Ui.Controls.TextBox? textBox = sender as Wpf.Ui.Controls.TextBox;
            if (textBox != null)
            {
                string txt = textBox.Text;
                // Scans a copy while Replace removes every occurrence of a rejected character from
                // the box. For example, "1a2" pasted into the port box becomes "12".
                while (txt.Length > 0)
                {
                    if ((textBox.Name == nameof(userId) && !isValidChar(txt[0])) || (textBox.Name == nameof(port) && !isValidNumber(txt[0]))
                        || (textBox.Name == nameof(txtIP) && !isValidIPNumber(txt[0])))
                    {
                        textBox.Text = textBox.Text.Replace(txt[0].ToString(), string.Empty);
                        textBox.CaretIndex = textBox.Text.Length;
                    }
                    txt = txt.Remove(0, 1);
                }

                if (textBox.Name == nameof(port))
                {
                    txt = textBox.Text;
                    // Strips leading zeros, so "0080" becomes "80" and "000" becomes empty.
                    while(txt.Length > 0 && txt[0].Equals('0')) 
                    {
                        txt = txt.Remove(0, 1);
                    }

                    // Writing Text re-enters this handler, so it writes only on a change; the
                    // second pass finds nothing to strip and stops.
                    if (txt != textBox.Text)
                    {
                        textBox.Text = txt;
                        textBox.CaretIndex = textBox.Text.Length;
                    }
                }

                if (textBox.Name == nameof(txtIP))
                {
                    if(!IpHelper.IsValidIPAddress(txtIP.Text))
                    {
                        searchBtn.IsEnabled = false;
                    }
                    else
                    {
                        searchBtn.IsEnabled = true;
                    }
                }
            }
            // Sets the final button state from all conditions, including the connection state.
            RefreshUpdateButtonEnable();
        }

        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (searchBtn == null)
                return;
            if (string.IsNullOrEmpty(port.Text) || string.IsNullOrEmpty(userId.Text)
                || string.IsNullOrEmpty(password.Text) || string.IsNullOrEmpty(txtIP.Text))
            {
                searchBtn.IsEnabled = false;
            }
            else
            {
                searchBtn.IsEnabled = true;
            }
            Wpf.Ui.Controls.PasswordBox? passwordBox = sender as Wpf.Ui.Controls.PasswordBox;
            if (passwordBox != null)
            {
                string txt = passwordBox.Password;
                // Truncates to MaxLength. The visible Text is kept in step, either as the plain
                // password when it is revealed or as PasswordChar repeated.
                if (txt.Length > passwordBox.MaxLength)
                {
                    passwordBox.Password = txt.Substring(0, passwordBox.MaxLength);
                    if (passwordBox.IsPasswordRevealed)
                    {
                        passwordBox.Text = passwordBox.Password;
                    }
                    else
                    {
                        passwordBox.Text = string.Empty.PadRight(passwordBox.MaxLength, passwordBox.PasswordChar);
                    }
                }
                txt = passwordBox.Password;
                // Uses the same scan-and-remove approach as the text boxes, applied to Password
                // with the visible Text rebuilt after each removal.
                while (txt.Length > 0)
                {
                    if (!isValidChar(txt[0]))
                    {
                        passwordBox.Password = passwordBox.Password.Replace(txt[0].ToString(), string.Empty);
                        if (passwordBox.IsPasswordRevealed)
                        {
                            passwordBox.Text = passwordBox.Password;
                        }
                        else
                        {
                            // The mask length tracks the shortened password.
                            passwordBox.Text = string.Empty.PadRight(passwordBox.Password.Length, passwordBox.PasswordChar);
                        }
                        passwordBox.CaretIndex = passwordBox.Text.Length;
                    }
                    txt = txt.Remove(0, 1);
                }
            }
            RefreshUpdateButtonEnable();
        }

        private bool isValidChar(char val)
        {
            // Tests a single character against letters, digits and the listed symbols; '[', ']'
            // and '\' come from validFileNameChars.
            string keyPattern = "^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";

            return System.Text.RegularExpressions.Regex.IsMatch(val.ToString(), keyPattern)
                || validFileNameChars.Contains(val);
        }

        private bool isValidNumber(char val)
        {
            string keyPattern = "^[0-9]+$";

            return Regex.IsMatch(val.ToString(), keyPattern);
        }

        private bool isValidIPNumber(char val)
        {
            // Allows only digits and dots; the dotted structure is checked later by
            // IpHelper.IsValidIPAddress.
            string keyPattern = "^[0-9.]+$";

            return Regex.IsMatch(val.ToString(), keyPattern);
        }

        private void StartRefreshStatusTask()
        {
            // Returns false when there is no view model.
            Func<bool> IsConnectError = () => { 
                bool result = false;
                if(_viewModel != null)
                {
                    if(_viewModel is FmpOutput3DSimPropertyViewModel)
                    {
                        result = ((FmpOutput3DSimPropertyViewModel)_viewModel).IsConnectError();
                    }
                    else
                    {
                        result = ((FmpOutputPropertyViewModel)_viewModel).IsConnectError();
                    }
                }
                return result;
            };
            // The baseline for change detection is captured on the UI thread before the task
            // starts.
            bool latestUpdateButtonEnable = IsConnectError();
            RefreshUpdateButtonEnable();
            // Prevents a second loop if Loaded fires again before Unloaded has cleared the task.
            if(refreshStatusTask == null)
            {
                CancellationTokenSource cts = new CancellationTokenSource();
                refreshCts = cts;
                CancellationToken token = cts.Token;
                // The loop checks the token every 100 ms. latestUpdateButtonEnable is captured by
                // the closure and is updated only inside this loop from then on.
                refreshStatusTask = Task.Run( () => {
                    while (!token.IsCancellationRequested)
                    {
                        if (latestUpdateButtonEnable != IsConnectError())
                        {
                            // searchBtn and the text boxes belong to the UI thread, so Invoke
                            // blocks this worker until the refresh has run there.
                            this.Dispatcher.Invoke(() => {
                                RefreshUpdateButtonEnable();
                            });
                            // IsConnectError is queried again after the refresh, so the new
                            // baseline is the value read at that moment.
                            latestUpdateButtonEnable = IsConnectError();
                        }
                        Thread.Sleep(100);
                    }
                });
            }
        }

        void RefreshUpdateButtonEnable()
        {
            Func<bool> IsConnectError = () => {
                bool result = false;
                if (_viewModel != null)
                {
                    if (_viewModel is FmpOutput3DSimPropertyViewModel)
                    {
                        result = ((FmpOutput3DSimPropertyViewModel)_viewModel).IsConnectError();
                    }
                    else
                    {
                        result = ((FmpOutputPropertyViewModel)_viewModel).IsConnectError();
                    }
                }
                return result;
            };
            // Disables the button if any field is empty, the IP is invalid, or IsConnectError
            // returns false. For example, with every field filled and the IP valid, the button
            // follows IsConnectError.
            if (string.IsNullOrEmpty(port.Text) || string.IsNullOrEmpty(userId.Text)
                || string.IsNullOrEmpty(password.Text) || string.IsNullOrEmpty(txtIP.Text)
                || !IpHelper.IsValidIPAddress(txtIP.Text) || !IsConnectError())
            {
                searchBtn.IsEnabled = false;
            }
            else
            {
                searchBtn.IsEnabled = true;
            }
        }

        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // The polling loop notices the cancel within about one 100 ms sleep.
            refreshCts?.Cancel();
            // Cleared so the next Page_Loaded starts a fresh task with a new token source.
            refreshStatusTask = null;
        }
    }
}
