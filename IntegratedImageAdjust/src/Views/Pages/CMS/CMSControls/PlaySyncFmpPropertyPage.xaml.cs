/*
 * Edits FMP connection and name settings on a page bound to PlaySyncFmpPropertyPageViewModel,
 * filtering what can be entered in its text and password boxes. Each box is filtered twice:
 * PreviewTextInput rejects a typed character, and TextChanged strips invalid characters that
 * arrive other ways, such as paste. Changing the ip or user box or the password turns off
 * EnabledSave and EnabledAcquiring on the view model, and ip text is pushed to IpAddress. OK
 * closes the window with Tag true only when Save returns false; Cancel calls CancelOperation and
 * closes with Tag false.
 */
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.Views.Windows;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorviZa.Views.Pages.CMS.CMSControls;

/// <summary>
/// PlaySyncFmpPropertyPage.xaml の相互作用ロジック
/// </summary>
public partial class PlaySyncFmpPropertyPage : Page
{
    private PlaySyncFmpPropertyPageViewModel _viewModel;

    public PlaySyncFmpPropertyPage(PlaySyncFmpPropertyPageViewModel viewModel)
    {
        // DataContext is set before InitializeComponent, so the bindings built from XAML find the
        // view model as soon as they are created.
        this._viewModel = viewModel;
        DataContext = _viewModel;
        InitializeComponent();
    }

    /// <summary>
    /// OKボタンクリックイベントハンドラー
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Okbtn_Click(object sender, RoutedEventArgs e)
    {
        // A true result from Save leaves the page open; only a false result sets Tag and closes
        // the window.
        if (_viewModel.Save())
        {
            return;
        }

        //ウィンドウを閉じる
        this.Tag = true;
        // Tag carries the outcome: true here and false on cancel, set before the window is closed.
        Utilities.Utilities.CloseWindow(this);
    }

    /// <summary>
    /// CancelOperationボタンクリックイベントハンドラー
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
        _viewModel.CancelOperation();
        this.Tag = false;
        Utilities.Utilities.CloseWindow(this);
    }

    /// <summary>
    /// テキストボックスの入力制御
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (!string.IsNullOrEmpty(e.Text))
        {
            // Only the first character of e.Text decides; setting Handled to true drops the whole
            // input.
            e.Handled = !(isValidChar(e.Text[0]));
        }
    }

    /// <summary>
    /// テキストボックスの変更制御
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        TextBox? textBox = sender as TextBox;
        try
        {
            if (null == textBox)
            {
                throw new InvalidOperationException("PlaySyncFmpPropertyPage.xaml.cs TextBox_TextChanged textBox is null");
            }

            string text = textBox.Text;
            // Any edit to these boxes turns saving and acquiring off until the view model turns
            // them on again.
            if (textBox.Name == "ip" || textBox.Name == "user")
            {
                _viewModel.EnabledSave = false;
                _viewModel.EnabledAcquiring = false;
            }

            // Walks a copy of the text one character at a time. Replace removes every occurrence
            // of a bad character from the box, so in the ip box "1a2a" becomes "12" on the first
            // 'a'. Setting Text raises TextChanged again, and that nested call rescans the cleaned
            // text.
            while (text.Length > 0)
            {
                // The ip box accepts only digits and dots; every other box uses the general
                // character set.
                if ((textBox.Name != "ip" && isValidChar(text[0]) == false) || (textBox.Name == "ip" && isValidNumber(text[0]) == false))
                {
                    textBox.Text = textBox.Text.Replace(text[0].ToString(), string.Empty);
                    // Moves the caret to the end of the text once it has been replaced.
                    textBox.CaretIndex = textBox.Text.Length;
                }

                text = text.Remove(0, 1);
            }

            if (textBox.Name == "ip")
            {
                // ip is the named box itself, the same one as textBox in this branch.
                _viewModel.IpAddress = ip.Text;
            }

        }
        catch (InvalidOperationException ex)
        {
            // A sender that is not a TextBox is logged and the edit is otherwise ignored.
            LogUtils.Error(ex);
        }
    }

    /// <summary>
    /// Square brackets and backslash are accepted by both isValidFmpName and isValidChar in
    /// addition to their regex sets.
    /// </summary>
    private char[] validFileNameChars = { '[', ']', '\\' };

    /// <summary>
    /// FMP名テキストボックスの入力制御
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void FmpNameTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (!string.IsNullOrEmpty(e.Text))
        {
            // Typed FMP name characters must pass the file-name character set.
            e.Handled = !(isValidFmpName(e.Text[0]));
        }
    }
    /// <summary>
    /// FMP名テキストボックスの変更制御
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void FmpNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {

        TextBox? textBox = sender as TextBox;
        try
        {
            if (null == textBox)
            {
                throw new InvalidOperationException("PlaySyncFmpPropertyPage.xaml.cs FmpNameTextBox_TextChanged textBox is null");
            }

            string text = textBox.Text;
            // Same removal scheme as TextBox_TextChanged, using the FMP name rules for every
            // character.
            while (text.Length > 0)
            {
                if (isValidFmpName(text[0]) == false)
                {
                    textBox.Text = textBox.Text.Replace(text[0].ToString(), string.Empty);
                    textBox.CaretIndex = textBox.Text.Length;
                }

                //次の文字へ
                text = text.Remove(0, 1);
            }
        }
        catch (InvalidOperationException ex)
        {
            LogUtils.Error(ex);
        }
    }

    /// <summary>
    /// PasswordBoxの変更制御
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PassBox_PasswordChanged(object sender, RoutedEventArgs e)
    {

        //パラメータが変更された場合は反映しボタンを無効にする
        _viewModel.EnabledSave = false;
        _viewModel.EnabledAcquiring = false;
        Wpf.Ui.Controls.PasswordBox? passBox = sender as Wpf.Ui.Controls.PasswordBox;
        try
        {
            if (null == passBox)
            {
                throw new InvalidOperationException("PlaySyncFmpPropertyPage.xaml.cs PassBox_PasswordChanged textBox is null");
            }

            //PasswordBoxの入力字数制限
            string pass1 = passBox.Password;
            // Truncates overlong input; with MaxLength 8, a 10-character paste keeps its first 8
            // characters.
            if (pass1.Length > passBox.MaxLength)
            {
                passBox.Password = pass1.Substring(0, passBox.MaxLength);

                //PasswordRevealModeがVisibleの場合はTextboxのTextにパスワードを変更
                if (passBox.IsPasswordRevealed)
                {
                    passBox.Text = passBox.Password;
                }
                else
                {
                    // After truncation the password has exactly MaxLength characters, so padding
                    // one mask character out to MaxLength shows one mask per character, e.g. 8 for
                    // MaxLength 8.
                    passBox.Text = passBox.PasswordChar.ToString().PadRight(passBox.MaxLength, passBox.PasswordChar);
                }
            }

            //PasswordBoxの変更された文字が有効な文字かチェック
            string text = passBox.Password;
            while (text.Length > 0)
            {
                // Removes each invalid character, space included, from the whole password, since
                // Replace strips every occurrence.
                if (isValidChar(text[0]) == false)
                {
                    passBox.Password = passBox.Password.Replace(text[0].ToString(), string.Empty);

                    //PasswordRevealModeがVisibleの場合はTextboxのTextにパスワードを変更
                    if (passBox.IsPasswordRevealed)
                    {
                        passBox.Text = passBox.Password;
                    }
                    else
                    {
                        // Padding follows the shortened length: "ab c" becomes "abc" and shows
                        // three mask characters.
                        passBox.Text = passBox.PasswordChar.ToString().PadRight(passBox.Password.Length, passBox.PasswordChar);
                    }

                    passBox.CaretIndex = passBox.Text.Length;
                }

                //次の文字へ
                text = text.Remove(0, 1);
            }

        }
        catch (InvalidOperationException ex)
        {
            LogUtils.Error(ex);
        }
    }

    /// <summary>
    /// IPアドレスのテキストボックス制御
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextBox_IPAddressPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (!string.IsNullOrEmpty(e.Text))
        {
            // A typed character in the IP box must be a digit or a dot.
            e.Handled = !(isValidNumber(e.Text[0]));
        }
    }

    /// <summary>
    /// ファイル名に使える文字かチェック
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    private bool isValidFmpName(Char val)
    {
        // Matching one character against a class followed by + amounts to checking membership:
        // letters, digits, space and the listed symbols. Inside the class, ",-." is a range from
        // ',' to '.', which covers the comma, hyphen and dot.
        string regex = @"^[a-zA-Z0-9~ !#$%&'()+,-.:=@^_`{}~]+$";
        return System.Text.RegularExpressions.Regex.IsMatch(val.ToString(),
                regex) || validFileNameChars.Contains(val);
    }

    /// <summary>
    /// 半角英数字かチェック
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    private bool isValidChar(Char val)
    {
        // Letters, digits and the listed symbols; space is not in the set, so spaces are stripped
        // from these boxes and from the password.
        string regex = @"^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";
        return System.Text.RegularExpressions.Regex.IsMatch(val.ToString(),
                regex) || validFileNameChars.Contains(val);
    }

    /// <summary>
    /// 半角数値か
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    private bool isValidNumber(Char val)
    {
        // Checks one character at a time, so the filters here enforce only the character set, not
        // the layout of the address.
        string regex = @"^[0-9.]+$";
        return System.Text.RegularExpressions.Regex.IsMatch(val.ToString(), regex);
    }

    /// <summary>
    /// 「本ソフトウェアについて」クリック
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Hyperlink_Click(object sender, RoutedEventArgs e)
    {
        // Builds the dialog text from the CMS_DP_CL language key and labels its single button with
        // the localized GL_Close text.
        string msg1 = "";
        msg1 += LanguageUtils.GetLanguageText("CMS_DP_CL");
        string msg2 = "";
        string btnText = LanguageUtils.GetLanguageText("GL_Close");

        var messageBox = new MessageBoxWindow(null, msg1, msg2, "", btnText)
        {
            IsShowMessageContent = true,
            IsShowProgressBar = false,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            MessageIcon = MessageBoxWindow.IconType.Info
        };

        // ShowDialog blocks until the dialog closes; its result is discarded.
        _ = messageBox.ShowDialog();
    }
}
