/*
 * Drives the licence activation form. The view model is the data context, and it is filled with
 * the machine name and the request code from the shared activation model. One of three states is
 * chosen from which stored codes are present. With no stored codes, entry stays open and
 * activation turns on only for a 20-character code. With an activation code, the field is masked,
 * read-only and deactivation is enabled. With only a deactivation code, that code is shown
 * read-only with both actions off. Typed and pasted text is limited to letters, digits, '/' and
 * '+', and a close request from the view model closes the hosting window.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Views.Windows;
using GarvoLio.Enumeration;
using LorviZa.Utilities;
using LorviZa.ViewModels.Menu;
using LorviZa.ViewModels.Menu.Setting;
using LorviZa.ViewModels.Messager;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorviZa.Views.Pages.Menu.Settings
{
    /// <summary>
    /// Interaction logic for ActivationSettingPage.xaml
    /// </summary>
    public partial class ActivationSettingPage : Page
    {
        private ActivationSettingPageViewModel viewModel;
        private LicenseManagementSettingPageViewModel.LicenseModel licenseModel;

        public ActivationSettingPage()
        {
            viewModel = new ActivationSettingPageViewModel();
            // The data context is set before InitializeComponent so the XAML bindings resolve
            // against this view model from the start.
            DataContext = viewModel;

            InitializeComponent();

            viewModel.ComputerName = Environment.MachineName;
            viewModel.RequestCode = LicenseManagementSettingPageViewModel.NowLcenseActivationModel.RequestCode;

            var activationCode = LicenseManagementSettingPageViewModel.NowLcenseActivationModel.ActivationCode;
            var deActivationCode = LicenseManagementSettingPageViewModel.NowLcenseActivationModel.DeActivationCode;

            // Neither code is stored, so both actions start disabled and ActivationCode takes the
            // null-or-empty deactivation value. Activation is enabled later by code2_TextChanged.
            if (string.IsNullOrEmpty(activationCode) && string.IsNullOrEmpty(deActivationCode))
            {
                viewModel.IsEnabledActivation = false;
                viewModel.IsEnabledDeactivate = false;
                viewModel.ActivationCode = deActivationCode;
                textBlockDeCode.Text = LanguageUtils.GetLanguageText("C_Li_Activation_code");
            }
            else if (!string.IsNullOrEmpty(activationCode))
            {
                viewModel.IsEnabledActivation = false;
                viewModel.IsEnabledDeactivate = true;
                // The stored activation code is never shown; a fixed mask fills the read-only
                // field instead.
                viewModel.ActivationCode = "******************************************";
                code2.IsReadOnly = true;
                textBlockDeCode.Text = LanguageUtils.GetLanguageText("C_Li_Activation_code");
            }
            else
            {
                // Only a deactivation code exists, so it is shown read-only under the deactivation
                // label, with both actions disabled.
                viewModel.IsEnabledActivation = false;
                viewModel.IsEnabledDeactivate = false;
                viewModel.ActivationCode = deActivationCode;
                code2.IsReadOnly = true;
                textBlockDeCode.Text = LanguageUtils.GetLanguageText("C_License_Deactivation_code");
            }

            viewModel.CloseRequest += viewModel_CloseRequest;
        }

        private void viewModel_CloseRequest(object? sender, System.EventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }

        private void code2_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any typed chunk containing a disallowed character is blocked as a whole; for example
            // "AB-1" is rejected because of '-'.
            Regex reg = new Regex("^[a-zA-Z0-9/+]+$");
            e.Handled = !(reg.IsMatch(e.Text));
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The paste handler is added on Loaded and removed on Unloaded, so each load/unload
            // pair adds and removes exactly one handler.
            DataObject.AddPastingHandler(code2, OnPaste);
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // A paste is cancelled when it is not string data or when any character fails the
            // pattern. An empty string fails too, because the pattern needs at least one
            // character; for example "abc 12" is cancelled because of the space.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string text = (string)e.DataObject.GetData(typeof(String));
                if (Regex.IsMatch(text, "^[a-zA-Z0-9/+]+$") == false)
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            DataObject.RemovePastingHandler(code2, OnPaste);
        }

        private void code2_TextChanged(object sender, TextChangedEventArgs e)
        {
            var activationCode = LicenseManagementSettingPageViewModel.NowLcenseActivationModel.ActivationCode;
            var deActivationCode = LicenseManagementSettingPageViewModel.NowLcenseActivationModel.DeActivationCode;

            // The enable flags are recomputed only in the no-stored-code state; the other two
            // states keep what the constructor set.
            if (string.IsNullOrEmpty(activationCode) && string.IsNullOrEmpty(deActivationCode))
            {
                var cd = code2.Text.Trim();
                // The length is taken after Trim, so " " plus 20 valid characters plus " " enables
                // activation, while 19 characters disable both actions.
                if (cd.Length.Equals(20) && !cd.Equals(""))
                {
                    viewModel.IsEnabledActivation = true;
                    viewModel.IsEnabledDeactivate = false;
                }
                else
                {
                    viewModel.IsEnabledActivation = false;
                    viewModel.IsEnabledDeactivate = false;
                }
            }
        }
    }
}
