/*
 * Runs the FMP page navigation and keeps its selected index in the shared
 * RightFloatingWindowViewModel. The constructor restores that index, and each selection change
 * first requests a device update, then clears what the page being left drew, then records the new
 * index. Unloading broadcasts the FmpGeoDeactive token.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.FMP;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using System.Threading.Tasks;
namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// Interaction logic for FMPRootPanel.xaml
    /// </summary>
    public partial class FMPRootPanel : Page
    {
        private string _projectId = "";
        private FmpRootPanelViewModel viewModel;
        /// <summary>
        /// Resolved from the app's service container when the page is created; it may be null, so
        /// every use is guarded.
        /// </summary>
        private RightFloatingWindowViewModel? rfwvm =
            IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
        public FMPRootPanel()
        {
            InitializeComponent();
            viewModel = new FmpRootPanelViewModel();
            this.DataContext = viewModel;
            if (rfwvm != null)
            {
                RootNavigation.SelectedPageIndex = rfwvm.FmpPreAdjustIdx;
            }
        }

        private void onSelectChange(object sender, RoutedEventArgs e)
        {
            if (rfwvm != null)
            {
                WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(rfwvm.ShowDeviceId));
                // FmpPreAdjustIdx still holds the page being left, because it is overwritten only
                // afterwards. Moving from index 3 to 0 therefore clears markers.
                if (rfwvm.FmpPreAdjustIdx == 3 || rfwvm.FmpPreAdjustIdx == 5)
                {
                    viewModel.ClearCurrentMarker(rfwvm.ShowDeviceId);
                    // The shown device is cleared on the UI thread, and other devices are cleared
                    // on the thread pool without awaiting.
                    Task.Run(() => viewModel.ClearOtherMarker(rfwvm.ShowDeviceId));
                }
                else if(rfwvm.FmpPreAdjustIdx ==1 )
                {
                    viewModel.ClearGeoGuideAndCursor(rfwvm.ShowDeviceId);
                    Task.Run(() => viewModel.ClearOtherGeoGuideAndCursor(rfwvm.ShowDeviceId));
                }

                rfwvm.FmpPreAdjustIdx = RootNavigation.SelectedPageIndex;
            }
        }


        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // The payload is empty; receivers act on the token.
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.FmpGeoDeactive);
        }
    }
}
