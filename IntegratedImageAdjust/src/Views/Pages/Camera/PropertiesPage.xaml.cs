/*
 * Code-behind for a camera properties page that filters IP address input and enables the search
 * button only when the IP text is a valid address and the view model reports a connection error.
 * Typing is filtered both before input and after the text changes. While the page is loaded, a
 * background task polls the view model's connection state every 100 ms and re-evaluates the button
 * on the UI thread when it changes; unloading cancels the task.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Camera;
using LorviZa.Utilities;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Camera
{
    public partial class PropertiesPage : UiPage, IDisposable
    {
        private PropertiesPageViewModel _vm;
        /// <summary>
        /// Extra characters isValidChar accepts beyond its regex.
        /// </summary>
        private char[] validFileNameChars = new char[] {'[', ']', '\\' };
        /// <summary>
        /// At most one polling task runs; StartRefreshStatusTask returns early while this is set,
        /// and Unloaded clears it.
        /// </summary>
        private Task refreshStatusTask;
        private CancellationTokenSource refreshCts;

        public PropertiesPage()
        {
            _vm = new PropertiesPageViewModel();
            DataContext = _vm;
            InitializeComponent();
        }

        public void Dispose()
        {
            _vm.IsActive = false;
            DataContext = null;
        }

        /// <summary>
        /// Walks the text one character at a time; for txtIP, each character that is not a digit or
        /// period is removed, and Replace removes every occurrence of it, so "1a2a" becomes "12".
        /// The caret is moved to the end afterwards, and the button state is re-evaluated.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox? textBox = sender as System.Windows.Controls.TextBox;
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
            string str = textBox.Text;
            // Returns early while searchBtn is still null, because the handler touches that button
            // through RefreshUpdateButtonEnable.
            if (searchBtn == null)
            {
                return;
            }
            while (str.Length > 0)
            {
                if (textBox.Name == "txtIP" && !isValidNumber(str.First()))
                {
                    //入力された文字、行頭から加えたセリフをtextboxから削除する
                    textBox.Text = textBox.Text.Replace(str[0].ToString(), string.Empty);
                    //カーソルを右寄りに戻し、文字を入力する時に膨大なセリフを除去した後の状態を保つ
                    textBox.CaretIndex = textBox.Text.Length;
                }
                str = str.Remove(0, 1);
            }

            RefreshUpdateButtonEnable();
        }

        /// <summary>
        /// Rejects a typed character unless it is a digit or period; pasted text is caught by
        /// TextBox_TextChanged.
        /// </summary>
        private void TextBox_IPAddressPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
            {
                e.Handled = !isValidNumber(e.Text.First());
            }
        }

        /// <summary>
        /// A single character passes when it is an ASCII letter, a digit or one of the listed
        /// symbols, or when it appears in validFileNameChars.
        /// </summary>
        private bool isValidChar(char val)
        {
            //数字,アルファベット,記号
            string allowedChars = @"^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";

            Regex r = new Regex(allowedChars);

            if (r.IsMatch(val.ToString()))
            {
                return true;
            }
            else
            {
                if (validFileNameChars.Contains(val))
                {
                    return true;
                }
                return false;
            }
        }

        private bool isValidNumber(char val)
        {
            //数字,ピリオド
            string allowedChars = @"^[0-9.]+$";

            Regex r = new Regex(allowedChars);
            return r.IsMatch(val.ToString());
        }

        /// <summary>
        /// Refreshes the button once right away, then polls in the background, so the button
        /// follows connection changes without input events.
        /// </summary>
        private void StartRefreshStatusTask()
        {
            // Snapshot of the connection state; the loop compares against it so it only acts when
            // the state flips.
            bool latestUpdateButtonEnable = _vm.IsConnectError();
            RefreshUpdateButtonEnable();
            if (refreshStatusTask != null)
            {
                return;
            }
            CancellationTokenSource cts = new CancellationTokenSource();
            refreshCts = cts;
            CancellationToken token = cts.Token;
            refreshStatusTask = Task.Run(() =>
            {
                while (!token.IsCancellationRequested)
                {
                    if (latestUpdateButtonEnable != _vm.IsConnectError())
                    {
                        // The button is a UI element, so the refresh is marshalled to the page's
                        // dispatcher from the worker thread.
                        this.Dispatcher.Invoke(() =>
                        {
                            RefreshUpdateButtonEnable();
                        });
                        latestUpdateButtonEnable = _vm.IsConnectError();
                    }
                    Thread.Sleep(100); // httpリクエストの返信を考慮して100msをインターバルとして置く
                }
            });
        }

        /// <summary>
        /// Enabled only when the text is non-empty, IpHelper accepts it, and IsConnectError returns
        /// true; any failure disables it.
        /// </summary>
        private void RefreshUpdateButtonEnable()
        {
            if (string.IsNullOrEmpty(txtIP.Text) || !IpHelper.IsValidIPAddress(txtIP.Text) || !_vm.IsConnectError())
            {
                searchBtn.IsEnabled = false;
            }
            else
            {
                searchBtn.IsEnabled = true;
            }
        }

        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            StartRefreshStatusTask();
        }

        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Cancelling stops the loop at its next check, and clearing the task lets the next
            // Loaded start a new one with a fresh token source.
            refreshCts?.Cancel();
            refreshStatusTask = null;
        }
    }
}
