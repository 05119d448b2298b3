using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Globalization;

namespace LorviZa.ViewModels.Menu.Setting
{
    /// <summary>
    /// アクティベーション設定ページの ViewModel
    /// </summary>
    public partial class ActivationSettingPageViewModel : ObservableObject
    {
        /// <summary>
        /// コンピュータ名
        /// </summary>
        [ObservableProperty]
        private string _computerName;

        /// <summary>
        /// リクエストコード
        /// </summary>
        [ObservableProperty]
        private string _requestCode;

        /// <summary>
        /// アクティベーションコード（解除時は解除コード）
        /// </summary>
        [ObservableProperty]
        private string _activationCode;

        /// <summary>
        /// アクティベーション操作が可能か
        /// </summary>
        [ObservableProperty]
        private bool _isEnabledActivation;

        /// <summary>
        /// 解除操作が可能か
        /// </summary>
        [ObservableProperty]
        private bool _isEnabledDeactivate;

        /// <summary>
        /// The window closes itself when this is raised.
        /// </summary>
        public event EventHandler CloseRequest;

        protected virtual void OnCloseRequest()
        {
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }

        [RelayCommand]
        private void Close()
        {
            OnCloseRequest();
        }

        /// <summary>
        /// LicenseUtility checks the code against the request code. A code it accepts is stored
        /// on the selected licence entry with its product and dates, the licence is opened when
        /// LicenseUtility finds it in force on this machine today, and the list page saves the
        /// entries and shows them again (ActivationSetting).
        /// </summary>
        [RelayCommand]
        private void Activate()
        {
            var license = LicenseManagementSettingPageViewModel.NowLcenseActivationModel;
            string activationCode = ActivationCode.Trim();
            ActivationResult? result = LicenseUtility.CheckLicense(RequestCode, activationCode);
            if (license == null || result == null)
            {
                MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("C_Li_Activation_code"), "The activation code is not valid.");
                return;
            }
            if (Utilities.Utilities.IsLicenseFileLocked())
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode);
                return;
            }

            license.ActivationCode = activationCode;
            license.DeActivationCode = string.Empty;
            license.ActivationTime = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            license.LicenseName = result.Product;
            license.StartDate = result.StartDate;
            license.EndDate = result.EndDate;
            if (LicenseUtility.GetLicenseModelStatusFormLicenseActivationModel(license) == (int)LicenseManagementSettingPageViewModel.LicenseStatus.Activated)
            {
                LicenseUtility.OpenLicense(license, true);
            }

            WeakReferenceMessenger.Default.Send(activationCode, MessageToken.ActivationSetting);
            Close();
        }

        /// <summary>
        /// The deactivation code is made by LicenseUtility from the request and activation codes
        /// and replaces the activation code; the licence is closed, the list page saves and shows
        /// the entries, and the code stays shown here to be handed on.
        /// </summary>
        [RelayCommand]
        private void Deactivate()
        {
            var license = LicenseManagementSettingPageViewModel.NowLcenseActivationModel;
            if (license == null)
            {
                return;
            }
            if (Utilities.Utilities.IsLicenseFileLocked())
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode);
                return;
            }

            license.DeActivationCode = LicenseUtility.GetDeActivationCode(license.RequestCode, license.ActivationCode);
            license.ActivationCode = string.Empty;
            LicenseUtility.CloseLicense(license);

            WeakReferenceMessenger.Default.Send(license.DeActivationCode, MessageToken.ActivationSetting);
            ActivationCode = license.DeActivationCode;
            IsEnabledDeactivate = false;
        }
    }
}
