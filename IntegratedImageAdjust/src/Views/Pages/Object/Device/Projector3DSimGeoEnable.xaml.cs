/*
 * Page that takes its view model from the application's service container. It loads the view model
 * with the device id that the right floating window is showing, then binds it. Each change of the
 * coordinate combo box sends a "SaveIn" string on the projector store-confirm token.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimGeoEnable.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimGeoEnable : Page
    {
        public Projector3DSimGeoEnable()
        {
            InitializeComponent();

            Projector3DSimGeoEnableViewModel? viewModel = IntegratedImageAdjust.App.GetService<Projector3DSimGeoEnableViewModel>();
            RightFloatingWindowViewModel? winDataContext = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            string id = string.Empty;
            if (winDataContext != null)
            {
                id = winDataContext.ShowDeviceId;
                // If there is no id or no view model, DataContext stays unset and the page's
                // bindings have no source.
                if (!string.IsNullOrEmpty(id) && viewModel != null)
                {
                    viewModel.UpdateShowData(id);
                    DataContext = viewModel;
                }
            }
        }

        private void cbxCoordinate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The token routes this payload to whatever recipient registered for
            // ProjectorModuleStoreConfirm.
            WeakReferenceMessenger.Default.Send<string, string>("SaveIn", MessageToken.ProjectorModuleStoreConfirm);
        }
    }
}
