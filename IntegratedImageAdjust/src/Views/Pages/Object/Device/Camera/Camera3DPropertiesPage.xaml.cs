/*
 * Code-behind for a camera properties page that binds its own view model and filters keyboard
 * input for IP address text boxes. Space is swallowed at key-down. Typed text is checked against a
 * digits-and-dots rule, and any existing text is cut back at its first character that breaks that
 * rule. Dispose deactivates the view model and clears the binding.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Pages.Object.Device.Camera;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;
using System;

namespace LorviZa.Views.Pages.Object.Device.Camera;

/// <summary>
/// Camera3DPropertiesPage.xaml の相互作用ロジック
/// </summary>
public partial class Camera3DPropertiesPage : UiPage, IDisposable
{
    private Camera3DPropertiesPageViewModel _vm;
    public Camera3DPropertiesPage()
    {
        this._vm = new();
        this.DataContext = _vm;
        InitializeComponent();
    }

    public void Dispose()
    {
        _vm.IsActive = false;

        this.DataContext = null;
    }

    private void txt_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Space)
        {
            e.Handled = true;
        }
    }

    private void TextBox_IPAddressPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        if (e.Source is Wpf.Ui.Controls.TextBox textbox && !string.IsNullOrEmpty(textbox.Text))
        {
            int index = textbox.Text.Length;
            for (int i = 0; i < textbox.Text.Length; i++)
            {
                if (!isValidIPNumber(textbox.Text[i]))
                {
                    index = i;
                    break;
                }
            }

            // Keeps only the valid prefix: for "10.0a.5" the loop stops at index 4, leaving
            // "10.0".
            textbox.Text = textbox.Text.Substring(0, index);
        }

        if (!string.IsNullOrEmpty(e.Text))
        {
            // Only the first character of the typed text decides whether the whole input is
            // rejected.
            e.Handled = !isValidIPNumber(e.Text[0]);
        }
    }

    private bool isValidIPNumber(char val)
    {
        string regex = $@"^[0-9.]+$";
        if (Regex.IsMatch(val.ToString(), regex))
        {
            return true;
        }

        return false;
    }
}
