using System.Windows;
using LorviZa.ViewModels.Pages.Object.Device;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Right-panel page of a 3D-simulation projector: its name, and its setting pages (properties,
    /// lens, geometry, edge blending, masking), which are disabled while the projector is locked.
    /// </summary>
    public partial class Projector3DSimSettingPage : UiPage
    {
        private readonly Projector3DSimSettingPageViewModel _vm;

        public Projector3DSimSettingPage()
        {
            _vm = new Projector3DSimSettingPageViewModel();
            DataContext = _vm;
            InitializeComponent();
        }

        /// <summary>
        /// Starts the view model's lock and name updates and shows the first setting page.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _vm.IsActive = true;
            if (ContentsDevice.Content == null)
            {
                RootNavigation.Navigate(0);
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _vm.IsActive = false;
        }
    }
}
