using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.Menu.Setting
{
    public partial class ScheduleSettingPageViewModel : ObservableObject
    {
    }
}
