/*
 * Code-behind for an enable page that selects a view model for the device shown in the right
 * floating window, loads that device into it and binds it. CreateViewModel must run first, because
 * the constructor then reads the same device id again and only continues when a view model was
 * found.
 */
using System;
using System.Windows.Controls;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using LorviZa.Utilities;
using LorviZa.Model;
using LorviZa;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimGeoEnable.xaml 的互動邏輯
    /// </summary>
    public partial class Fmp3DSimGeoEnable : Page
    {
        private object viewModel;

        public Fmp3DSimGeoEnable()
        {
            InitializeComponent();
            CreateViewModel();

            var viewModelTmp = App.GetService<RightFloatingWindowViewModel>();
            String devid = string.Empty;
            if (viewModelTmp != null)
            {
                devid = viewModelTmp.ShowDeviceId;
                // DataContext is assigned only inside this check, so an empty device id or an
                // unmatched device type leaves the page unbound.
                if (!string.IsNullOrEmpty(devid) && viewModel != null)
                {
                    // UpdateShowData is called by name with the device id as its single argument
                    // before binding, so bindings first read the view model after this update.
                    Utilities.Utilities.InvokeMethod(viewModel, "UpdateShowData", new object[] { devid });
                    DataContext = viewModel;
                }
            }
        }

        private void CreateViewModel()
        {
            var viewModelTmp = App.GetService<RightFloatingWindowViewModel>();
            String devid = string.Empty;
            if (viewModelTmp != null)
            {
                devid = viewModelTmp.ShowDeviceId;
                if (!string.IsNullOrEmpty(devid))
                {
                    var devObj = IIAController.Controller.MasterDataManager.Default.GetObject(devid);
                    if (devObj != null)
                    {
                        // View models come from App.GetService, chosen by the 3D flag and then by
                        // ProjectorObject or FmpOutput; any other combination leaves the field
                        // null.
                        if (devObj.Is3DObject)
                        {

                            if (devObj is ProjectorObject)
                            {
                                viewModel = App.GetService<Projector3DSimGeoEnableViewModel>();
                              
                            }
                            else if(devObj is FmpOutput)
                            {
                                viewModel = App.GetService<Fmp3DSimGeoEnableViewModel>();

                            }
                            
                        }
                        else
                        {
                            if (devObj is FmpOutput)
                            {
                                viewModel = App.GetService<FmpGeoEnableViewModel>();
                            }
                        }

                    }
                }
            }
        }
    }
}
