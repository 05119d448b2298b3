/*
 * Lists stored license activations as rows with edit and delete flags and lets the user add, open,
 * copy and remove them. Each change goes through the shared list
 * LicenseUtility.LicenseActivationModels: it is modified, written with
 * WriteLicenseActivationConfig, then UpdateLicenseStatus rebuilds the rows so each row's Id again
 * equals its list index. Row commands find their list entry by that Id, and the chosen entries sit
 * in static fields shared by all instances. A messenger registration made in the constructor
 * refreshes the rows on an activation-setting message; Dispose removes it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Menu.Settings;
using LorviZa.Views.Windows;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using static GarvoLio.Enumeration.ApplicationSettingTypes;
using static LorviZa.Utilities.Utilities;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Menu.Setting
{
    /// <summary>
    /// 啟動管理設定
    /// </summary>
    public partial class LicenseManagementSettingPageViewModel : ObservableObject, IDisposable
    {
        public LicenseManagementSettingPageViewModel()
        {
            // Rows are built before anything else, so the page has data even if the lock check
            // below shows an error.
            UpdateLicenseStatus();

            // While licensing is suspended, the create button stays disabled for the life of this
            // instance.
            if (LicenseUtility.IsSuspended)
            {
                CreateButton = false;
            }

            // The handler rewrites the config from the in-memory list and rebuilds the rows; it
            // stays registered until Dispose calls UnregisterAll.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ActivationSetting, (o, m)
                    => { ResetLicenseStatus(m); });


            // The lock check only shows an error here; construction still completes.
            if (Utilities.Utilities.IsLicenseFileLocked())
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode);
        }

        /// <summary>
        /// 設置光標按鈕狀態
        /// </summary>
        /// <param name="lm"></param>
        private void GetControlButtonState(LicenseModel lm)
        {
            // Status holds the int value of a LicenseStatus member. Suspended and any value
            // outside the enum disable both buttons. Activated and PriortoStartDate allow edit but
            // not delete; every other known status allows both.
            switch (lm.Status)
            {
                case (int)LicenseStatus.NotActivated:
                    lm.Edit = true;
                    lm.Delete = true;
                    break;
                case (int)LicenseStatus.Activated:
                    lm.Edit = true;
                    lm.Delete = false;
                    break;
                case (int)LicenseStatus.PriortoStartDate:
                    lm.Edit = true;
                    lm.Delete = false;
                    break;
                case (int)LicenseStatus.Expired:
                    lm.Edit = true;
                    lm.Delete = true;
                    break;
                case (int)LicenseStatus.Suspended:
                    lm.Edit = false;
                    lm.Delete = false;
                    break;
                case (int)LicenseStatus.Deactivated:
                    lm.Edit = true;
                    lm.Delete = true;
                    break;
                default:
                    lm.Edit = false;
                    lm.Delete = false;
                    break;
            }
        }

        /// <summary>
        /// 重置啟用狀態
        /// </summary>
        /// <param name="activationCode">啟用碼</param>
        private void ResetLicenseStatus(string activationCode)
        {
            // Writing before the rebuild makes the rows reflect what was just saved; the message
            // text itself is not read.
            Utilities.Utilities.WriteLicenseActivationConfig(LicenseUtility.LicenseActivationModels);

            UpdateLicenseStatus();
        }

        /// <summary>
        /// 更新啟用狀態
        /// </summary>
        private void UpdateLicenseStatus()
        {
            // Rows are collected in a new collection and assigned once at the end, so bound views
            // get one property change instead of an add per row.
            var tempCollection = new ObservableCollection<LicenseModel>();

            if (LicenseUtility.LicenseActivationModels != null)
            {
                var langType = GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas?.LangType;
                // The null-forgiving access requires GeneralSettingDatas and its LangType to be
                // set whenever the license list exists; otherwise this line throws.
                LangTypes LangType = (LangTypes)langType!.Value;

                for (int i = 0; i < LicenseUtility.LicenseActivationModels.Count; i++)
                {
                    var licenseActivationModel = LicenseUtility.LicenseActivationModels[i];
                    var licenseModel = new LicenseModel();
                    // The Id is the list index, which OpenEdit, Copy and Delete use to find the
                    // matching activation.
                    licenseModel.Id = i;
                    licenseModel.Name = LanguageUtils.GetLanguageText(licenseActivationModel.LicenseName);

                    // A date whose Kind is Unspecified is treated as unset, and both columns show
                    // "---" if either date is.
                    if (licenseActivationModel.StartDate.Kind != DateTimeKind.Unspecified && licenseActivationModel.EndDate.Kind != DateTimeKind.Unspecified)
                    {
                        try
                        {
                            DateTime licStartDateDateTime = licenseActivationModel.StartDate;
                            DateTime licEndDateDateTime = licenseActivationModel.EndDate;

                            if (LangType == LangTypes.en_US)
                            {
                                // With no culture given, "/" becomes the current culture's date
                                // separator, giving month/day/year order for en_US.
                                licenseModel.StartDate = licStartDateDateTime.ToString("MM/dd/yyyy");
                                licenseModel.ExpirationDate = licEndDateDateTime.ToString("MM/dd/yyyy");
                            }
                            else
                            {
                                // Other languages get year/month/day with the invariant culture,
                                // so "/" is always a literal slash.
                                licenseModel.StartDate = licStartDateDateTime.ToString("yyyy/MM/dd"
                                                                                , System.Globalization.CultureInfo.InvariantCulture);
                                licenseModel.ExpirationDate = licEndDateDateTime.ToString("yyyy/MM/dd"
                                                                                , System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }
                        catch
                        {
                            licenseModel.StartDate = "---";
                            licenseModel.ExpirationDate = "---";
                        }
                    }
                    else
                    {
                        licenseModel.StartDate = "---";
                        licenseModel.ExpirationDate = "---";
                    }

                    licenseModel.RequestCode = licenseActivationModel.RequestCode;
                    // The status comes from LicenseUtility; the button flags are derived from it
                    // on the next line, so that order must stay.
                    licenseModel.Status = LicenseUtility.GetLicenseModelStatusFormLicenseActivationModel(licenseActivationModel);
                    GetControlButtonState(licenseModel);

                    tempCollection.Add(licenseModel);
                }
            }
            LicenseModelCollection = tempCollection;
        }

        /// <summary>
        /// 打開啟用頁
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void OpenEdit(object obj)
        {
            // obj is the row bound to the clicked button; a null argument does nothing.
            if (obj == null) return;

            NowLicenseModel = (LicenseModel)obj;
            // The selection is stored in static fields before the modal dialog opens.
            NowLcenseActivationModel = LicenseUtility.LicenseActivationModels![NowLicenseModel.Id];

            PopWindowHelper.ShowDialogWindow(new ActivationSettingPage());
        }

        /// <summary>
        /// 複製到剪貼簿功能
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void Copy(object obj)
        {
            if (obj == null)
                return;

            // Copy also replaces the static activation selection with the clicked row's entry.
            NowLcenseActivationModel = LicenseUtility.LicenseActivationModels![((LicenseModel)obj).Id];

            try
            {
                // Clipboard.SetText raises COMException when the clipboard cannot be opened; the
                // catch drops that case, so nothing is copied and the command does not throw.
                System.Windows.Clipboard.SetText(
                    NowLcenseActivationModel.RequestCode
                );
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }
        }

        /// <summary>
        /// 刪除該行動作
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void Delete(object obj)
        {
            var msg = LorviZa.Utilities.LanguageUtils.GetLanguageText("C_Li_Remove_msg");
            MessageBoxWindow dialog = new MessageBoxWindow(null
                                                        , string.Empty, msg
                                                        , LorviZa.Utilities.LanguageUtils.GetLanguageText("GL_OK")
                                                        , LorviZa.Utilities.LanguageUtils.GetLanguageText("GL_Cancel"));
            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                // The lock is checked only after the user confirms, and a locked file leaves the
                // list untouched.
                if (Utilities.Utilities.IsLicenseFileLocked())
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode);
                    return;
                }

                if (obj == null) return;

                // Both selections are cleared because their indices may no longer match after
                // removal.
                NowLcenseActivationModel = null;
                NowLicenseModel = null;

                // RemoveAt shifts later entries down: with rows 0, 1 and 2, removing 1 moves the
                // old row 2 to index 1, and the rebuild below gives it Id 1.
                LicenseUtility.LicenseActivationModels!.RemoveAt(((LicenseModel)obj).Id);
                Utilities.Utilities.WriteLicenseActivationConfig(LicenseUtility.LicenseActivationModels!);
                UpdateLicenseStatus();
            }
        }

        /// <summary>
        /// 增加請求碼
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void GenReqCode(object obj)
        {
            // Reaching MaxLicCount shows a warning; creation continues only if that dialog returns
            // true.
            if (LicenseModelCollection.Count >= LicenseUtility.MaxLicCount)
            {
                string messageText = LanguageUtils.GetLanguageText("C_License_Maximum_code_msg");
                var result = new MessageBoxWindow(null
                                                        , string.Empty, messageText
                                                        , string.Empty
                                                        , LanguageUtils.GetLanguageText("GL_Close")) { MessageIcon = MessageBoxWindow.IconType.Warning }.ShowDialog();
                if (result != true) return;
            }
            if (LorviZa.Utilities.Utilities.IsLicenseFileLocked())
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileOpenError_BreakErrorCode);
                return;
            }

            // A new entry is built from a fresh request code, appended, saved, and shown as the
            // last row after the rebuild.
            var licenseActivationModel = LicenseUtility.CreateDefaultLicenseActivationModel(LicenseUtility.GetRequestCode());
            LicenseUtility.LicenseActivationModels!.Add(licenseActivationModel);
            Utilities.Utilities.WriteLicenseActivationConfig(LicenseUtility.LicenseActivationModels!);
            UpdateLicenseStatus();
        }

        /// <summary>
        /// 解除訂閱
        /// </summary>
        public void Dispose()
        {
            // Removes every registration this instance made, including the activation-setting
            // handler from the constructor.
            WeakReferenceMessenger.Default.UnregisterAll(this);
        }
        /// <summary>
        /// Static, so the selection is shared across all instances of this view model.
        /// </summary>
        public static LorviZa.Model.LicenseActivationModel? NowLcenseActivationModel;
        public static LicenseModel? NowLicenseModel;

        /// <summary>
        /// 啟用狀態
        /// </summary>
        [ObservableProperty]
        private bool _createButton = true;

        /// <summary>
        /// 啟動狀態model集合
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private ObservableCollection<LicenseModel>? _licenseModelCollection = [];

        /// <summary>
        /// 啟動狀態model
        /// </summary>
        public partial class LicenseModel : ObservableObject
        {
            /// <summary>
            /// -1 means the row is not yet tied to a list entry; UpdateLicenseStatus sets it to the
            /// index.
            /// </summary>
            [ObservableProperty]
            private int _id = -1;

            [ObservableProperty]
            [NotNull]
            private string? _name = string.Empty;

            /// <summary>
            /// The default -1 equals LicenseStatus.NotActivated.
            /// </summary>
            [ObservableProperty]
            private int _status = -1;

            [ObservableProperty]
            [NotNull]
            private string? _requestCode = string.Empty;

            [ObservableProperty]
            [NotNull]
            private string? _startDate = string.Empty;

            [ObservableProperty]
            [NotNull]
            private string? _expirationDate = string.Empty;

            [ObservableProperty]
            private bool _edit = false;

            [ObservableProperty]
            private bool _delete = true;
        }

        /// <summary>
        /// 啟動狀態
        /// </summary>
        internal enum LicenseStatus
        {
            /// <summary>
            /// 未啟用
            /// </summary>
            NotActivated = -1,

            /// <summary>
            /// 已啟用
            /// </summary>
            Activated = 0,

            /// <summary>
            /// 授權啟用日前
            /// </summary>
            PriortoStartDate = 1,

            /// <summary>
            /// 已過期
            /// </summary>
            Expired = 2,

            /// <summary>
            /// 已暫停
            /// </summary>
            Suspended = 3,

            /// <summary>
            /// 已解除啟用
            /// </summary>
            Deactivated = 4
        }
    }
}
