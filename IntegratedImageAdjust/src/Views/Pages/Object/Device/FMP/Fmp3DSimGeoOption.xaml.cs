/*
 * Picks the view model for the geometry option page from the device shown in the right floating
 * window. A 3D projector gets the Projector3DSimGeoOptionViewModel service, a 3D FmpOutput gets a
 * new Fmp3DSimGeoOptionViewModel, and a non-3D FmpOutput gets a new FmpGeoOption. Any other case
 * leaves the page without a view model of its own.
 */
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using IIAController.Controller;
using LorviZa.Views.Pages.FMP;
using LorviZa.Model;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Interaction logic for Fmp3DSimGeoOption.xaml
    /// </summary>
    public partial class Fmp3DSimGeoOption : Page
    {
        /// <summary>
        /// Typed as object because it is only ever handed to DataContext.
        /// </summary>
        private object viewModel;
        public Fmp3DSimGeoOption()
        {
            InitializeComponent();
            CreateViewModel();
            // When no case matched, the DataContext is left untouched rather than set to null.
            if (viewModel != null)
                this.DataContext = viewModel;
        }

        /// <summary>
        /// Returns without a view model when the service is missing, ShowDeviceId is empty, the
        /// lookup finds nothing, a 3D object is neither type, or a non-3D object is not an
        /// FmpOutput.
        /// </summary>
        private void CreateViewModel()
        {
            var barService = App.GetService<RightFloatingWindowViewModel>();

            string proId = string.Empty;
            if (barService != null)
            {
                proId = barService.ShowDeviceId;
                if (!string.IsNullOrEmpty(proId))
                {
                    var obj = MasterDataManager.Default.GetObject(proId);
                    if (obj != null)
                    {
                        if (obj.Is3DObject)
                        {
                            if (obj is ProjectorObject)
                            {
                                // The projector view model comes from the service container, while
                                // both FMP view models are built fresh for each page instance.
                                viewModel = App.GetService<Projector3DSimGeoOptionViewModel>();
                            }
                            else if (obj is FmpOutput)
                            {
                                viewModel = new Fmp3DSimGeoOptionViewModel();
                            }
                        }
                        else if (obj is FmpOutput)
                        {
                            viewModel = new FmpGeoOption();
                        }
                    }
                }
            }
        }
    }
}
