/*
 * View model for the general settings page. The constructor loads language, time-sync, time-zone,
 * unit and service-mode values from GlobalSettingModeService when its GeneralSettingDatas exist,
 * and uses defaults otherwise. Each property raises change notifications through SetProperty so
 * the bound controls update. Service mode is kept in the shared field
 * CommonGlobal.ServiceModeStatus, not in this view model, so other readers see the same value.
 * Turning service mode on goes through a password dialog.
 */
using CommunityToolkit.Mvvm.Input;
using LorviZa.Common;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using System.Collections.Generic;
using System.Windows;
using static GarvoLio.Enumeration.ApplicationSettingTypes;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 汎用設定VM
    /// </summary>
    public partial class GeneralSettingPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// While true, the ServiceModeChecked setter ignores every assignment: no dialog opens and
        /// the shared status stays as it is.
        /// </summary>
        public bool IsUpdatePropertys = false;

        private bool _matchPCLangSetting;

        private LangTypes _langType;

        private bool _matchPCTimeSetting;

        private TimeZoneTypes _timeZone;

        private SimulationTypes _simulation;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GeneralSettingPageViewModel()
        {
            // The null-conditional check sends both a null GlobalSettingModes and a null
            // GeneralSettingDatas to the default branch.
            if (GlobalSettingModeService.Instance.GlobalSettingModes?.GeneralSettingDatas != null)
            {
                this._matchPCLangSetting = GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.MatchPCLangSetting;

                this._matchPCTimeSetting = GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.MatchPCTimeSetting;


                // The stored integers are cast straight to the enums without a range check, so a
                // value outside the enum gives an undefined member.
                this._langType = (LangTypes)GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.LangType;
                this._simulation = (SimulationTypes)GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.Simulation;
                this._timeZone = (TimeZoneTypes)GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.TimeZone;
                // Building this view model overwrites the shared service-mode flag, for every
                // reader, with the stored value.
                CommonGlobal.ServiceModeStatus = GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.ServiceModeStatus;
            }
            else
            {
                // The default branch leaves _langType, _timeZone and _simulation at the zero value
                // of their enums.
                this._matchPCLangSetting = true;
                this._matchPCTimeSetting = true;
                CommonGlobal.ServiceModeStatus = false;
            }
        }

        /// <summary>
        /// 言語名のコンボボックスのデータソース
        /// </summary>
        public Dictionary<LangTypes, string> LangItemSource
        {
            get => _langItemSource;
            set
            {
                SetProperty(ref _langItemSource , value, nameof(LangItemSource));
                // Raising LangType after the source is replaced lets the combo box match the
                // current selection again against the new dictionary.
                OnPropertyChanged(nameof(LangType));
            }
        }
        private Dictionary<LangTypes, string> _langItemSource = new Dictionary<LangTypes, string>()
            {
                { LangTypes.ja_JP , LanguageUtils.GetLanguageText("C_AS_G_LanguageList_J") },
                { LangTypes.en_US , LanguageUtils.GetLanguageText("C_AS_G_LanguageList_E") }
            };

        /// <summary>
        /// 時差のコンボボックスのデータソース
        /// </summary>
        public Dictionary<TimeZoneTypes, string> TimeItemSource { get; set; } = new Dictionary<TimeZoneTypes, string>()
            {
                { TimeZoneTypes.UTC , "UTC" },
                { TimeZoneTypes.JST , "JST" },
                { TimeZoneTypes.EST , "EST" },
            };


        /// <summary>
        /// ディスティネーション単位のコンボボックスのデータソース
        /// </summary>
        public Dictionary<SimulationTypes, string> SimulationItemSource { get; set; } = new Dictionary<SimulationTypes, string>()
            {
                { SimulationTypes.Inch, "Inch" },
                { SimulationTypes.mm, "mm" }
            };

        /// <summary>
        /// Methods of using PC language synchronous setting get and set
        /// </summary>
        public bool MatchPCLangSetting
        {
            get { return _matchPCLangSetting; }
            set
            {
                SetProperty(ref _matchPCLangSetting , value, nameof(MatchPCLangSetting));
                OnPropertyChanged(nameof(this.IsMatchPCLang));
                // Switching the option on forces the OS language through the LangType setter, so
                // the change is also notified. Switching it off keeps the current language.
                if (this.MatchPCLangSetting)
                {
                    this.LangType = LanguageUtils.GetOSLanguageType();
                }
            }
        }

        /// <summary>
        /// Language type get and set
        /// </summary>
        public LangTypes LangType
        {
            get { return _langType; }
            set
            {
                SetProperty(ref this._langType , value, nameof(LangType));
            }
        }

        /// <summary>
        /// Methods of using PC time synchronous setting get and set
        /// </summary>
        public bool MatchPCTimeSetting
        {
            get { return _matchPCTimeSetting; }
            set
            {
                SetProperty(ref this._matchPCTimeSetting , value, nameof(MatchPCTimeSetting));
            }
        }

        /// <summary>
        /// Time zone get and set
        /// </summary>
        public TimeZoneTypes TimeZone
        {
            get { return _timeZone; }
            set
            {
                SetProperty(ref this._timeZone , value, nameof(TimeZone));
            }
        }

        /// <summary>
        /// Display destination unit
        /// </summary>
        public SimulationTypes Simulation
        {
            get { return _simulation; }
            set
            {
                SetProperty(ref this._simulation , value, nameof(Simulation));
            }
        }

        /// <summary>
        /// 言語名のComboBoxの利用可能制御
        /// </summary>
        public bool IsMatchPCLang
        {
            get
            {
                // The language combo box is enabled only while the PC language is not followed.
                return !this.MatchPCLangSetting;
            }
        }

        /// <summary>
        /// サービスモードのチェックボックスのチェック状態
        /// </summary>
        public bool ServiceModeChecked
        {
            get
            {
                return CommonGlobal.ServiceModeStatus;
            }
            set
            {
                if (IsUpdatePropertys)
                    return;
                // Checking the box needs the password dialog, while unchecking it below clears the
                // flag at once.
                if (value)
                {
                    var message = new ServicePassWordMessage();
                    // If the dialog has no owner yet, it gets the navigation window, when that
                    // resolves to a Window, so it opens over the main window.
                    if (message.Owner == null)
                    {
                        message.Owner = IntegratedImageAdjust.App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>() as Window;
                    }
                    var window = IntegratedImageAdjust.App.GetService<IWindowsFocusService>() as WindowsFocusService;
                    // The dialog is added to the focus service's exception list only while it is
                    // shown modally, and is removed again once ShowDialog returns.
                    window?.AddWindowToExceptList(message);
                    bool? result = message.ShowDialog();
                    window?.RemoveWindowFromExceptList(message);
                    // A null or false dialog result leaves service mode off. Only a true result
                    // turns it on. SetProperty writes the shared field by reference and raises
                    // ServiceModeChecked.
                    this.SetProperty(ref CommonGlobal.ServiceModeStatus, result ?? default, nameof(ServiceModeChecked));
                }
                else
                    this.SetProperty(ref CommonGlobal.ServiceModeStatus, false, nameof(ServiceModeChecked));
            }
        }

        /// <summary>
        /// Updating language text
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            // Replacing the whole dictionary through the setter reloads both names in the current
            // language and raises the notifications for LangItemSource and LangType.
            this.LangItemSource = new Dictionary<LangTypes, string>(){
                { LangTypes.ja_JP , LanguageUtils.GetLanguageText("C_AS_G_LanguageList_J") },
                { LangTypes.en_US , LanguageUtils.GetLanguageText("C_AS_G_LanguageList_E") }
            };
        }

        /// <summary>
        /// The toolkit's RelayCommand attribute generates a ServiceModeClickCommand property that
        /// the view can bind to this method.
        /// </summary>
        [RelayCommand]
        public void ServiceModeClick()
        {
            var message = new ServiceModeMessage();
            if (message.Owner == null)
            {
                message.Owner = IntegratedImageAdjust.App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>() as Window;
            }
            var window = IntegratedImageAdjust.App.GetService<IWindowsFocusService>() as WindowsFocusService;
            window?.AddWindowToExceptList(message);
            // The dialog result is not used. The focus exception entry is removed after the dialog
            // closes, as in the password flow.
            message.ShowDialog();
            window?.RemoveWindowFromExceptList(message);
        }
    }
}
