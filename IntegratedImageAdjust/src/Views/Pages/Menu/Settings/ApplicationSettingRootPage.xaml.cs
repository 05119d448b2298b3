/*
 * Moves settings between the persisted store in
 * GlobalSettingModeService.Instance.GlobalSettingModes and the per-section view models held by the
 * same service. On load, the page sets navigation visibility, copies each stored section into its
 * view model (casting stored ints to enums) and clears CommonGlobal.IsMenuWith3D, which unload
 * sets back to true. Saving runs the copy the other way: each section is rebuilt from the view
 * models, stored and written to JSON. Language, length, shortcut and 3D-simulation values are then
 * applied and messenger notifications are sent. Close asks for confirmation, Save keeps the page
 * open, and Save-and-close saves and closes without asking.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Data;
using LorviZa.Services;
using LorviZa.ViewModels.Menu;
using LorviZa.Views.Pages.Menu.Settings;
using LorviZa.Views.Windows;
using GarvoLio.Enumeration;
using log4net;
using LorviZa.Common;
using LorviZa.Log;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui.Controls.Interfaces;

namespace LorviZa.Views.Pages.Menu.Settings
{
    /// <summary>
    /// Interaction logic for ApplicationSettingRootPage.xaml
    /// </summary>
    public partial class ApplicationSettingRootPage : Page
    {
        public ApplicationSettingRootPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Items are hidden by fixed index, so the XAML must keep a NavigationSeparator at 3 and 5
        /// and a NavigationItem at 4. Otherwise the as-cast yields null and setting Visibility
        /// throws.
        /// </summary>
        private void NavigationItemVisibility()
        {
            (RootNavigation.Items[3] as NavigationSeparator).Visibility = Visibility.Collapsed;
            (RootNavigation.Items[4] as NavigationItem).Visibility = Visibility.Collapsed;
            (RootNavigation.Items[5] as NavigationSeparator).Visibility = Visibility.Collapsed;

            // The licence check runs once, and its result decides whether the entry tagged
            // "simulation" is visible or collapsed.
            bool isSIMPROStart = LicenseUtility.GetLicenseStateByLicenseNameWordKey(LicenseUtility.SIMPRONAME);
            foreach (INavigationControl navItem in RootNavigation.Items)
            {
                if (navItem is NavigationItem)
                {
                    NavigationItem nav = (NavigationItem)navItem;
                    if (nav.PageTag.Equals("simulation"))
                    {
                        nav.Visibility = isSIMPROStart ? Visibility.Visible : Visibility.Collapsed;
                        // The method returns at the first "simulation" entry, so any later item
                        // with the same tag keeps its visibility.
                        return;
                    }
                }
            }
        }

        private bool CheckSettingChanged()
        {
            // This always returns true, so btnClose_Click always goes on to the confirmation
            // dialog.
            return true;
        }

        private void SaveAppSettings()
        {
            #region 一般
            // The general section combines view-model choices with the service-mode flags held in
            // CommonGlobal.
            var generalSetting = new GeneralSetting
            {
                LangType = (int)GlobalSettingModeService.Instance.generalSettingPageViewModel.LangType,
                MatchPCLangSetting = GlobalSettingModeService.Instance.generalSettingPageViewModel.MatchPCLangSetting,
                MatchPCTimeSetting = GlobalSettingModeService.Instance.generalSettingPageViewModel.MatchPCTimeSetting,
                Simulation = (int)GlobalSettingModeService.Instance.generalSettingPageViewModel.Simulation,
                TimeZone = (int)GlobalSettingModeService.Instance.generalSettingPageViewModel.TimeZone,
                ServiceModeStatus = CommonGlobal.ServiceModeStatus,
                ServiceUseTransmittance = CommonGlobal.ServiceUseTransmittance
            };

            // The comparison reads the stored section before it is replaced further down; swapping
            // that order would make both sides equal and skip this block. For example, stored mode
            // on with transmittance on, then mode turned off: transmittance is forced off in both
            // places and lens transmittance is reloaded.
            if(GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.ServiceModeStatus != generalSetting.ServiceModeStatus
                || GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.ServiceUseTransmittance != generalSetting.ServiceUseTransmittance)
            {
                if (!generalSetting.ServiceModeStatus)
                {
                    CommonGlobal.ServiceUseTransmittance = false;
                    generalSetting.ServiceUseTransmittance = false;
                }

                LengthUtils.LoadProjectorLensTransmittance();
            }

            GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas = generalSetting;

            // This message is sent on every save, whether or not the service mode changed.
            UseTransmittanceSettingMessage useTransmittanceSettingMessage = new UseTransmittanceSettingMessage();
            useTransmittanceSettingMessage.IsOpened = generalSetting.ServiceModeStatus;
            WeakReferenceMessenger.Default.Send(useTransmittanceSettingMessage);
            #endregion

            #region //Schedule
            var scheduleSetting = new ScheduleSetting
            {
                IsTime12HourFormat = GlobalSettingModeService.Instance.scheduleSettingPageViewModel.IsTime12HourFormat,
                IsStartFromSunday = GlobalSettingModeService.Instance.scheduleSettingPageViewModel.IsStartFromSunday
            };

            GlobalSettingModeService.Instance.GlobalSettingModes.ScheduleSettingDatas = scheduleSetting;
            #endregion

            #region //PlayList
            var playListSetting = new PlayListSetting
            {
                CodeSettingIsChecked = GlobalSettingModeService.Instance.playListSettingPageViewModel.CodeSettingIsChecked,
                LogOutPutIsChecked = GlobalSettingModeService.Instance.playListSettingPageViewModel.LogOutPutIsChecked
            };
            GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas = playListSetting;
            #endregion

            #region //Length
            var lengthSetting = new LengthSetting
            {
                LengthType = (int)GlobalSettingModeService.Instance.lengthSettingPageViewModel.LengthType,
                StepSizeType = (int)GlobalSettingModeService.Instance.lengthSettingPageViewModel.StepSizeType
            };
            GlobalSettingModeService.Instance.GlobalSettingModes.LengthSettingDatas = lengthSetting;
            #endregion

            #region //ShortcutKey
            // The shortcut indexes are read from lengthSettingPageViewModel, the same view model
            // that holds the length and 3D-simulation values.
            var keyShortCutSetting = new ShortcutSetting
            {
                SelectedMouseModeIndex = GlobalSettingModeService.Instance.lengthSettingPageViewModel.SelectedMouseModeIndex,
                SelectedOrbitIndex = GlobalSettingModeService.Instance.lengthSettingPageViewModel.SelectedOrbitIndex
            };
            GlobalSettingModeService.Instance.GlobalSettingModes.ShortcutSettingDatas = keyShortCutSetting;
            #endregion

            #region //Simulation3D
            var simulation_3DSetting = new Simulation_3DSetting
            {
                ProBrightness = Math.Round(GlobalSettingModeService.Instance.lengthSettingPageViewModel.SimProBrightness, 2),
                IsHide3DSim = GlobalSettingModeService.Instance.lengthSettingPageViewModel.IsHide3DSim,
            };
            // The previous 3D values are captured before they are overwritten so the apply steps
            // below can tell whether anything changed.
            double nowSimBrightness = GlobalSettingModeService.Instance.GlobalSettingModes.Simulation_3DSettingDatas.ProBrightness;
            bool nowIsHide3DSim = GlobalSettingModeService.Instance.GlobalSettingModes.Simulation_3DSettingDatas.IsHide3DSim;

            GlobalSettingModeService.Instance.GlobalSettingModes.Simulation_3DSettingDatas = simulation_3DSetting;
            #endregion

            // The JSON is written only after every section has been assigned, so the file holds
            // the full new set.
            Utilities.Utilities.WriteSettingJson();
            LanguageUtils.SetLanguage(GlobalSettingModeService.Instance.generalSettingPageViewModel.LangType);
            LengthUtils.SetLengthValue(
                GlobalSettingModeService.Instance.lengthSettingPageViewModel.LengthType,
                GlobalSettingModeService.Instance.lengthSettingPageViewModel.StepSizeType
                );
            KeyShortcutUtils.SaveKeyShortcutConfigs(
                GlobalSettingModeService.Instance.lengthSettingPageViewModel.SelectedMouseModeIndex,
                GlobalSettingModeService.Instance.lengthSettingPageViewModel.SelectedOrbitIndex);

            // Brightness is reapplied only for a change above 0.01 against the rounded value. For
            // example, stored 0.50 and slider 0.504 give 0.50, so nothing is applied; 0.52 differs
            // by 0.02 and is applied. The call passes the unrounded slider value.
            if (Math.Abs(nowSimBrightness - simulation_3DSetting.ProBrightness) > 0.01)
            {
                LengthUtils.SetSimProBrightness(GlobalSettingModeService.Instance.lengthSettingPageViewModel.SimProBrightness);
            }

            // The hide flag is pushed only when it differs from the value stored before this save.
            if (nowIsHide3DSim != simulation_3DSetting.IsHide3DSim)
            {
                LengthUtils.SetIsHide3DSimBySettting(simulation_3DSetting.IsHide3DSim);
            }

            // These notifications go out after the store, the JSON and the utilities have been
            // updated.
            WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.ChgTimeTableTimeFormat);
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.CalendarLoaded);
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.SettingUpdateLangText);
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.LengthValueUpdate);

            // The log switch follows the playlist section that was just stored.
            DRServerLog.isLog = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.LogOutPutIsChecked;
        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckSettingChanged())
                return;

            // The window closes only when the dialog returns true; false or null leave it open
            // without saving.
            if (MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning,
                    LanguageUtils.GetLanguageText("GL_Warning"),
                    LanguageUtils.GetLanguageText("C_AS_A_WarningMsg"),
                    LanguageUtils.GetLanguageText("GL_OK"),
                    LanguageUtils.GetLanguageText("GL_Cancel")) == true)
            {
                Utilities.Utilities.CloseWindow(this);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveAppSettings();
        }

        private void btnSaveClose_Click(object sender, RoutedEventArgs e)
        {
            // This saves before closing, with no confirmation step.
            SaveAppSettings();
            Utilities.Utilities.CloseWindow(this);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            NavigationItemVisibility();

            // These enum casts do no range check, so an out-of-range stored int passes through as
            // an undefined enum value.
            GlobalSettingModeService.Instance.generalSettingPageViewModel.LangType = (ApplicationSettingTypes.LangTypes)GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.LangType;
            GlobalSettingModeService.Instance.generalSettingPageViewModel.MatchPCLangSetting = GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.MatchPCLangSetting;
            GlobalSettingModeService.Instance.generalSettingPageViewModel.MatchPCTimeSetting = GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.MatchPCTimeSetting;
            GlobalSettingModeService.Instance.generalSettingPageViewModel.Simulation = (ApplicationSettingTypes.SimulationTypes)GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.Simulation;
            GlobalSettingModeService.Instance.generalSettingPageViewModel.TimeZone = (ApplicationSettingTypes.TimeZoneTypes)GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.TimeZone;

            GlobalSettingModeService.Instance.scheduleSettingPageViewModel.IsTime12HourFormat = GlobalSettingModeService.Instance.GlobalSettingModes.ScheduleSettingDatas.IsTime12HourFormat;
            GlobalSettingModeService.Instance.scheduleSettingPageViewModel.IsStartFromSunday = GlobalSettingModeService.Instance.GlobalSettingModes.ScheduleSettingDatas.IsStartFromSunday;

            GlobalSettingModeService.Instance.playListSettingPageViewModel.CodeSettingIsChecked = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.CodeSettingIsChecked;
            GlobalSettingModeService.Instance.playListSettingPageViewModel.LogOutPutIsChecked = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.LogOutPutIsChecked;

            GlobalSettingModeService.Instance.lengthSettingPageViewModel.LengthType = (ApplicationSettingTypes.LengthTypes)GlobalSettingModeService.Instance.GlobalSettingModes.LengthSettingDatas.LengthType;
            GlobalSettingModeService.Instance.lengthSettingPageViewModel.StepSizeType = (ApplicationSettingTypes.StepSizeTypes)GlobalSettingModeService.Instance.GlobalSettingModes.LengthSettingDatas.StepSizeType;
            // The 3D-simulation values load into lengthSettingPageViewModel because
            // SaveAppSettings reads them back from there.
            GlobalSettingModeService.Instance.lengthSettingPageViewModel.SimProBrightness = GlobalSettingModeService.Instance.GlobalSettingModes.Simulation_3DSettingDatas.ProBrightness;
            GlobalSettingModeService.Instance.lengthSettingPageViewModel.IsHide3DSim = GlobalSettingModeService.Instance.GlobalSettingModes.Simulation_3DSettingDatas.IsHide3DSim;

            GlobalSettingModeService.Instance.lengthSettingPageViewModel.SelectedMouseModeIndex = GlobalSettingModeService.Instance.GlobalSettingModes.ShortcutSettingDatas.SelectedMouseModeIndex;
            GlobalSettingModeService.Instance.lengthSettingPageViewModel.SelectedOrbitIndex = GlobalSettingModeService.Instance.GlobalSettingModes.ShortcutSettingDatas.SelectedOrbitIndex;

            // The flag stays false while this page is loaded; Page_Unloaded sets it back to true.
            CommonGlobal.IsMenuWith3D = false;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            CommonGlobal.IsMenuWith3D = true;
        }
    }
}
