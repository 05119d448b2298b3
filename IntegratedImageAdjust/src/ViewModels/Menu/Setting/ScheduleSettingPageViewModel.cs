/*
 * Holds two bindable schedule display settings: a 12-hour time format, and weeks that start on
 * Sunday.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.Menu.Setting
{
    public partial class ScheduleSettingPageViewModel : ObservableObject
    {
        [ObservableProperty]
        private bool _isTime12HourFormat;

        [ObservableProperty]
        private bool _isStartFromSunday;
    }
}
