using System.Windows.Controls;

namespace LorviZa.Views.Pages.Menu.Settings
{
    /// <summary>
    /// A page of the application settings, bound to its view model in GlobalSettingModeService.
    /// </summary>
    public partial class ScheduleSettingPage : Page
    {
        public ScheduleSettingPage()
        {
            InitializeComponent();
        }
    }
}
