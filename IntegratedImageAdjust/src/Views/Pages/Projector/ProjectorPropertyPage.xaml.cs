using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Projector;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using Messager = LorviZa.ViewModels.Messager;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorPropertyPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorPropertyPage : Wpf.Ui.Controls.UiPage, IDisposable
    {

        private ProjectorPropertyViewModel _viewModel;
        private ProjectorCommonPanel _colorPanel;
        // Task
        private Task? refreshStatusTask;
        // Task stop source
        private CancellationTokenSource? refreshCts;
        public ProjectorPropertyPage()
        {
            // Set Properties
            _viewModel = new ProjectorPropertyViewModel();
            DataContext = _viewModel;

            InitializeComponent();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Set Properties
            _viewModel.IsActive = false;
            DataContext = null;
        }

        /// <summary>
        /// Handles
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handles the image-direction combo box and mirrors the chosen rotation onto the
            // shared panel.
            ComboBox cmb = sender as ComboBox;
            if (cmb != null)
            {
                if (cmb.SelectedValue == null)
                {
                    // ComboBoxの初期化時にnullの時があるため、チェック
                    return;
                }
                // Without a panel there is nothing to rotate, and the selected index is not stored
                // either.
                if (_colorPanel == null)
                {
                    // 他のメニューから遷移時、ColorPanelがNullの場合はチェック
                    return;
                }
                // インデックスにより各プロパティの値を変更
                if (cmb.SelectedIndex == 0)
                {
                    _colorPanel._viewModel.FlipAngle = 0;
                    _colorPanel._viewModel.TextFlipAngle = 0;
                }
                else if (cmb.SelectedIndex == 1)
                {
                    _colorPanel._viewModel.FlipAngle = 180;
                    _colorPanel._viewModel.TextFlipAngle = -180;
                }
                else if (cmb.SelectedIndex == 2)
                {
                    _colorPanel._viewModel.FlipAngle = 90;
                    _colorPanel._viewModel.TextFlipAngle = -90;
                }
                else if (cmb.SelectedIndex == 3)
                {
                    _colorPanel._viewModel.FlipAngle = 270;
                    _colorPanel._viewModel.TextFlipAngle = -270;
                }

                //保存処理が古い場合があるため、選択をプロパティにも保持する
                _viewModel.ImageDirectionListSelectedIndex = cmb.SelectedIndex;

            }

        }

        /// <summary>
        /// Handles the Loaded event of the UiPage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Register<string, string>(this, $"{Messager.MessageToken.ImportPrjEnd}", (_, _) =>
            {
                this.RefreshPage();
            });

            var content = App.GetService<ContentsRootPanel>();
            if (content != null)
            {
                GeomtryPage geoPage = App.GetService<GeomtryPage>();
                if (geoPage != null)
                {
                    _colorPanel = new ProjectorCommonPanel();
                    geoPage.ShowPanel(_colorPanel);
                }
            }
            StartRefreshStatusTask();
        }

        /// <summary>
        /// RefreshPage
        /// </summary>
        private void RefreshPage()
        {
            _viewModel.ReProjectionMethod();
        }

        /// <summary>
        /// Handles the Unloaded event of the UiPage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, $"{Messager.MessageToken.ImportPrjEnd}");
            refreshCts?.Cancel();
            // Dropping the reference lets the next load start a new loop even while the old one is
            // still finishing its last sleep.
            refreshStatusTask = null;
        }

        /// <summary>
        /// StartRefreshStatusTask
        /// </summary>
        private void StartRefreshStatusTask()
        {
            bool lastestUpdateButtonEnable = this._viewModel.IsConnectError();
            RefreshUpdateButtonEnable();
            if (refreshStatusTask == null)
            {
                CancellationTokenSource cts = new CancellationTokenSource();
                refreshCts = cts;
                CancellationToken token = cts.Token;
                // Polls the connection-error state every 100 ms off the UI thread and marshals
                // button updates back through the Dispatcher, since controls may only be touched
                // on the UI thread.
                refreshStatusTask = Task.Run(() =>
                {
                    while (!token.IsCancellationRequested)
                    {
                        if (lastestUpdateButtonEnable != this._viewModel.IsConnectError())
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                RefreshUpdateButtonEnable();
                            });
                            lastestUpdateButtonEnable = this._viewModel.IsConnectError();
                        }
                        Thread.Sleep(100);
                    }
                });
            }
        }

        /// <summary>
        /// RefreshStatus
        /// </summary>
        private void RefreshUpdateButtonEnable()
        {
            // セーブ用ボタン制御
            if (string.IsNullOrEmpty(pjPortTextbox.Text)
                || string.IsNullOrEmpty(pjUserTextbox.Text)
                || string.IsNullOrEmpty(pjPasswordBox.Text)
                || string.IsNullOrEmpty(pjIPTextbox.Text)
                || (!IpHelper.IsValidIPAddress(pjIPTextbox.Text))
                || (!this._viewModel.IsConnectError())
            )
            {
                pjUpdateButton.IsEnabled = false;
            }
            else
            {
                pjUpdateButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Determines whether [is valid char] [the specified string].
        /// </summary>
        /// <param name="val">The string.</param>
        /// <returns>
        ///   <c>true</c> if [is valid char] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        private bool isValidChar(char val)
        {
            string reg = @"^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";
            char[] specilChars = { '[', ']', '\\' };
            // A single character must be ASCII letter, digit, or one of the listed symbols;
            // brackets and backslash are checked separately because they are awkward inside the
            // regex character class.
            return Regex.IsMatch(val.ToString(), reg) || specilChars.Contains(val);
        }

        /// <summary>
        /// Determines whether [is valid number] [the specified string].
        /// </summary>
        /// <param name="val">The string.</param>
        /// <returns>
        ///   <c>true</c> if [is valid number] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        private bool isValidNumber(char val)
        {
            string reg = @"^[0-9]+$";
            return Regex.IsMatch(val.ToString(), reg);
        }

        /// <summary>
        /// Determines whether [is valid number] [the specified string].
        /// </summary>
        /// <param name="val">The string.</param>
        /// <returns>
        ///   <c>true</c> if [is valid number] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        private bool isValidIPNumber(char val)
        {
            string reg = @"^[0-9.]+$";
            return Regex.IsMatch(val.ToString(), reg);
        }

        private void pjPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (pjUpdateButton == null)
            {
                return;
            }
            // セーブ用ボタン制御
            if (string.IsNullOrEmpty(pjPortTextbox.Text)
                || string.IsNullOrEmpty(pjUserTextbox.Text)
                || string.IsNullOrEmpty(pjPasswordBox.Text)
                || string.IsNullOrEmpty(pjIPTextbox.Text))
            {
                pjUpdateButton.IsEnabled = false;
            }
            else
            {
                pjUpdateButton.IsEnabled = true;
            }

            Wpf.Ui.Controls.PasswordBox textBox = sender as Wpf.Ui.Controls.PasswordBox;
            try
            {
                DebugInfo.GetLocation();
                if (textBox == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("textBox is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            string froContent = textBox.Password.ToString(); // 文字取得
            // Truncation runs before the character filter, so the filter works on at most
            // MaxLength characters.
            if (froContent.Length > textBox.MaxLength)  //文字桁チェック
            {
                textBox.Password = froContent.Substring(0, textBox.MaxLength);
                if (textBox.IsPasswordRevealed)
                {
                    textBox.Text = textBox.Password;
                }
                else
                {
                    // When hidden, the visible text is only mask characters, one per kept
                    // character of the truncated password.
                    textBox.Text = string.Empty.PadRight(textBox.MaxLength, textBox.PasswordChar);
                }
            }
            froContent = textBox.Password;
            // Walks a snapshot of the password and removes every occurrence of each disallowed
            // character, so a character repeated in the text is removed on its first visit and
            // later visits find nothing to remove.
            while (froContent.Length > 0)
            {
                if (!this.isValidChar(froContent[0]))
                {
                    textBox.Password = textBox.Password.Replace(froContent[0].ToString(), String.Empty);
                    if (textBox.IsPasswordRevealed)
                    {
                        textBox.Text = textBox.Password;
                    }
                    else
                    {
                        textBox.Text = string.Empty.PadRight(textBox.Password.Length, textBox.PasswordChar);
                    }

                    textBox.CaretIndex = textBox.Text.Length;
                }
                froContent = froContent.Remove(0, 1);
            }

            RefreshUpdateButtonEnable();
        }

        /// <summary>
        /// Handles the TextChanged event of the textbox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (pjUpdateButton == null)
            {
                return;
            }
            // セーブ用ボタン制御
            if (string.IsNullOrEmpty(pjPortTextbox.Text)
                || string.IsNullOrEmpty(pjUserTextbox.Text)
                || string.IsNullOrEmpty(pjPasswordBox.Text)
                || string.IsNullOrEmpty(pjIPTextbox.Text))
            {
                pjUpdateButton.IsEnabled = false;
            }
            else
            {
                pjUpdateButton.IsEnabled = true;
            }

            Wpf.Ui.Controls.TextBox textBox = sender as Wpf.Ui.Controls.TextBox;
            try
            {
                DebugInfo.GetLocation();
                if (textBox == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("textBox is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            string froContent = textBox.Text; // 文字取得
            // Each field is filtered by its control Name, so renaming "userId", "port" or "txtIP"
            // in the markup silently turns off filtering for that field; other text boxes are left
            // unfiltered.
            while (froContent.Length > 0)

            {
                if ((textBox.Name == "userId" && !this.isValidChar(froContent[0]))
                    || (textBox.Name == "port" && !this.isValidNumber(froContent[0]))
                    || (textBox.Name == "txtIP" && !this.isValidIPNumber(froContent[0])))
                {
                    textBox.Text = textBox.Text.Replace(froContent[0].ToString(), String.Empty);
                    textBox.CaretIndex = textBox.Text.Length;
                }

                froContent = froContent.Remove(0, 1);
            }
            if (textBox.Name == "port")
            {
                froContent = textBox.Text; // 文字取得

                // Strips leading zeros so "0080" becomes "80"; an all-zero entry becomes empty,
                // which then keeps the update button disabled.
                while (froContent.Length > 0 && froContent[0].Equals('0'))
                {
                    // ポート番号の先頭が0の場合、削除する
                    froContent = froContent.Remove(0, 1);
                }
                if (froContent != textBox.Text)
                {
                    textBox.Text = froContent;
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
            if (textBox.Name == "txtIP")
            {
                // This enable state is overwritten by RefreshUpdateButtonEnable just below, which
                // applies the same IP check together with the other rules.
                if (!IpHelper.IsValidIPAddress(pjIPTextbox.Text))
                {
                    pjUpdateButton.IsEnabled = false;
                }
                else
                {
                    pjUpdateButton.IsEnabled = true;
                }
            }
            this.RefreshUpdateButtonEnable();
        }

        /// <summary>
        /// Handles the PreviewTextInput event of the TextBox_IPAddress control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void TextBox_IPAddressPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
            {
                // Only the first character of the composed text is checked, so multi-character
                // input is judged by its first character alone.
                e.Handled = !this.isValidIPNumber(e.Text[0]);
            }
        }

        /// <summary>
        /// Handles the PreviewTextInput event of the TextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Text))
            {
                e.Handled = !this.isValidChar(e.Text[0]);
            }
        }

        /// <summary>
        /// Handles the PreviewTextInput event of the TextBox_Numberic control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextCompositionEventArgs"/> instance containing the event data.</param>
        private void TextBox_NumbericPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Accepts only 1 to 65535 with no leading zero, checked against the text with the new
            // input in place of the selection, e.g. "6553"+"5" passes and "6553"+"6" is rejected.
            string PortFormat = @"(^[1-9]\d{0,3}$)|(^[1-5]\d{4}$)|(^6[0-4]\d{3}$)|(^65[0-4]\d{2}$)|(^655[0-2]\d$)|(^6553[0-5]$)"; //ポート番号
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                string v = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);
                e.Handled = !Regex.IsMatch(v, PortFormat);
            }
        }

        private void ButtonReload_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.UpdateShowData(_viewModel.ObjectId);
        }
    }
}
