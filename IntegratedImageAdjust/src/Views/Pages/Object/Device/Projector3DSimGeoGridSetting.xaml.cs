/*
 * Page bound to the shared grid-setting view model from the service container. The add and delete
 * buttons step the view model's grid number index by one. Loading the page asks the view model to
 * refresh for the selected projector.
 */
using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels.Pages.Object.Device;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimGeoGridSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimGeoGridSetting : Page
    {
        /// <summary>
        /// Stays null if the service lookup fails, which is why each handler checks it first.
        /// </summary>
        private Projector3DSimGeoGridSettingViewModel viewModel;

        private int _location = 0;

        public Projector3DSimGeoGridSetting()
        {
            InitializeComponent();

            // This local hides the field and is copied to it only when the lookup succeeds.
            Projector3DSimGeoGridSettingViewModel? viewModel = IntegratedImageAdjust.App.GetService<Projector3DSimGeoGridSettingViewModel>();
            if (viewModel != null)
            {
                this.viewModel = viewModel;
                DataContext = this.viewModel;
            }

        }

        private void onGridAquareAdd(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // No range check is made here, so the view model's property receives every
                // increment or decrement.
                viewModel.GridNumIdx += 1;
            }
        }

        private void onGridAquareDel(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.GridNumIdx -= 1;
            }
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // Runs on every Loaded, so each time the page is shown again its data is
                // refreshed.
                viewModel.ProjectSelectChange();
            }
        }
    }
}
