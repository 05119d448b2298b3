/*
 * Provides a modal login dialog that filters typed characters and then authenticates. Keystrokes
 * pass through PreviewTextInput, and pasted or assigned text passes through the TextChanged
 * handlers. Both routes use isValidChar, which applies CustomPattern when it is set and the
 * built-in pattern otherwise. On confirm, length and range checks run before LoginHelper.UserLogin
 * is called inside a progress dialog. Success records Confirm and DialogResult true, while closing
 * records Close and false, and callers read the outcome through ButtonClickResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using LorviZa.Utilities;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Windows;

/// <summary>
/// Interaction logic for LoginWindow.xaml
/// </summary>
public partial class LoginWindow : Window
{
    public enum ButtonType
    {
		/// <summary>
		/// Close
		/// </summary>
		Close,
		/// <summary>
		/// Confirm
		/// </summary>
		Confirm,
	}
    public enum IconType
    {
        None,
        Success,
        Warning,
        Error,
        Info
    }

    /// <summary>
    /// Represents the button click result
    /// </summary>
    private ButtonType _clickButtonType;

	/// <summary>
	/// Each character is tested alone against this pattern, so the pattern must accept a single
	/// character.
	/// </summary>
	public string CustomPattern { get; set; }

    /// <summary>
    /// Extra characters accepted alongside the built-in pattern; they are ignored when
    /// CustomPattern is set.
    /// </summary>
    private char[] validFileNameChars = new char[] {'[',']', '\\' };

    private LoginWindow()
    {
        InitializeComponent();
    }

    public LoginWindow(Window owner) : this()
    {
        ResizeMode = ResizeMode.NoResize;
        ShowInTaskbar = false;
        Owner = owner;
    }

    public ButtonType ButtonClickResult
    {
        get { return _clickButtonType; }
    }

    private void Border_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            DragMove();
        }
    }

    private void ConfirmBtnClick(object sender, RoutedEventArgs e)
    {
        LoginHelper loginHelper = new LoginHelper();
        string userId = nameTextBox.Text;
        string password = passwordTextBox.Password;

		// 半角英数記号、長さ2～100
		string nameRegex = @"^[\x21-\x7E]{2,100}$";
		// 半角英数記号、長さ2～30
		string passwordRegex = @"^[\x21-\x7E]{2,30}$";
		// Set inside the progress dialog's action and read only after ProgressBarWindow.ShowDialog
		// returns.
		bool isLoginSuccess = false;
        // The range 0x21–0x7E excludes space, so a name or password containing a space, or a
        // one-character password, is rejected before any login attempt.
        if (!Regex.IsMatch(userId, nameRegex) || !Regex.IsMatch(password, passwordRegex))
        {
			// Input Error
			MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("C_HomeInputErrorTitle"), LanguageUtils.GetLanguageText("C_HomeInputErrorMsg"), "", "");
			return;
		}
		// Logging in...
		ProgressBarWindow.ShowDialog(System.Windows.Application.Current.MainWindow, () => { isLoginSuccess = loginHelper.UserLogin(userId, password); },
			LanguageUtils.GetLanguageText("C_HomeLoggingTitle"), LanguageUtils.GetLanguageText("C_HomeLoggingMsg"));
        if (isLoginSuccess)
        {
            _clickButtonType = ButtonType.Confirm;
            // Setting DialogResult is valid only when the window was opened with ShowDialog.
            DialogResult = true;
            Close();
        }
        else
        {
			// Authentication error
			MessageBoxWindow.ShowDialog(System.Windows.Application.Current.MainWindow, MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("C_HomeAuthErrorTitie"), LanguageUtils.GetLanguageText("C_HomeAuthErrorMsg"), "", "");
		}
    }

    private void CloseBtnClick(object sender, RoutedEventArgs e)
    {
        // Recorded before closing so that ButtonClickResult reports the cancel path.
        _clickButtonType = ButtonType.Close;
        DialogResult = false;
        Close();
    }

    /// <summary>
    /// Check for special characters
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
    {
        if (!string.IsNullOrEmpty(e.Text))
        {
            // Only the first character of the composed text is checked, and marking the event
            // handled drops the whole input.
            e.Handled = !isValidChar(e.Text[0]);
        }
    }

    private bool isValidChar(char val)
    {
        if (!string.IsNullOrEmpty(CustomPattern))
        {
            return System.Text.RegularExpressions.Regex.IsMatch(val.ToString(), CustomPattern);
        }

        string pattern = @"^[a-zA-Z0-9~!@#$%^&*()_+-|}'\""{<>.,/?` ]+$";
        // A character passes if it matches the pattern or is one of validFileNameChars.
        return System.Text.RegularExpressions.Regex.IsMatch(val.ToString(), pattern) || validFileNameChars.Contains(val);
    }

    private void nameTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        TextBox? txt = sender as TextBox;
        if (txt == null)
        {
            return;
        }

        // Walks a copy of the original text one leading character at a time. An invalid character
        // is removed from every position in the box at once, and the caret then moves to the end.
        // For example, "a€b€" loses both '€' on the first hit.
        for (string temp = txt.Text; temp.Length > 0; temp = temp.Remove(0, 1))
        {
            if (!isValidChar(temp[0]))
            {
                txt.Text = txt.Text.Replace(temp[0].ToString(), string.Empty);
                txt.CaretIndex = txt.Text.Length;
            }
        }
    }

    private void passwordTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        TextBox? txt = sender as TextBox;
        if (txt == null)
        {
            return;
        }

        // Same filter as nameTextBox_TextChanged; a sender that is not a TextBox leaves the
        // handler at once.
        for (string temp = txt.Text; temp.Length > 0; temp = temp.Remove(0, 1))
        {
            if (!isValidChar(temp[0]))
            {
                txt.Text = txt.Text.Replace(temp[0].ToString(), string.Empty);
                txt.CaretIndex = txt.Text.Length;
            }
        }
    }
}
