using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels.Menu.Setting;

namespace LorviZa.Views.Pages.Menu.Settings
{
    /// <summary>
    /// Licence management: the list of request codes with their licence, dates and state; adds a
    /// request code, copies one, opens its activation page or deletes it.
    /// </summary>
    public partial class LicenseManagementSettingPage : Page
    {
        private readonly LicenseManagementSettingPageViewModel viewModel;

        public LicenseManagementSettingPage()
        {
            viewModel = new LicenseManagementSettingPageViewModel();
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Ends the view model's subscription when the page closes.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            viewModel.Dispose();
        }
    }
}
