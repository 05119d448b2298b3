using LorviZa.Data;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Menu.Setting;

namespace LorviZa.SingletonModel
{
    /// <summary>
    /// Holds the application settings read from Application_Setting.Json, the object count
    /// limits, and the view models of the setting pages, for the whole program.
    /// </summary>
    public class GlobalSettingModeService
    {
        public static GlobalSettingModeService Instance { get; } = new GlobalSettingModeService();

        private GlobalSettingModeService()
        {
        }

        /// <summary>Settings read from and written to Application_Setting.Json.</summary>
        public GlobalSettingMode GlobalSettingModes { get; set; } = new GlobalSettingMode();

        /// <summary>Upper limits on how many objects of each type may exist.</summary>
        public GlobalObjNumMode globalObjNumMode { get; set; } = new GlobalObjNumMode();

        public GeneralSettingPageViewModel generalSettingPageViewModel { get; set; }

        public LengthSettingPageViewModel lengthSettingPageViewModel { get; set; }

        public ScheduleSettingPageViewModel scheduleSettingPageViewModel { get; set; }

        public PlaylistSettingPageViewModel playListSettingPageViewModel { get; set; }

        public CommonShortcutManagerPageViewModel commonShortcutManagerPageViewModel { get; set; }

        public ShortcutManagerPageViewModel shortcutManagerPageViewModel { get; set; }
    }
}
