/*
 * Code-behind for a grid-setting page that picks a grid-setting view model from the device shown
 * in the right floating window, asks it to run ProjectSelectChange, and binds it. Two button
 * handlers step the view model's GridNumIdx up or down by one, reading and writing it by member
 * name rather than through a typed interface. Because of this, any of the three view model types
 * can serve the page as long as it exposes that member.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using LorviZa.Utilities;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using LorviZa;
using LorviZa.ViewModels.Pages.Object.Device.FMP;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimGeoGridSetting.xaml 的互動邏輯
    /// </summary>
    public partial class Fmp3DSimGeoGridSetting : Page
    {
        private object viewModel;

        private int _location;

        public Fmp3DSimGeoGridSetting()
        {
            InitializeComponent();
            CreateViewModel();
            // ProjectSelectChange runs with no arguments before DataContext is set.
            Utilities.Utilities.InvokeMethod(viewModel, "ProjectSelectChange", null);
            DataContext = viewModel;
        }

        private void onGridAquareAdd(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // The value is read as an int, incremented and written back, so 3 becomes 4.
                var _gridNumIdx = (int)Utilities.Utilities.GetFieldValueByName(viewModel, "GridNumIdx") + 1;
                Utilities.Utilities.SetFieldValueByName(viewModel, "GridNumIdx", _gridNumIdx);
            }
        }

        //split point down
        private void onGridAquareDel(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // No bound is checked here, so an index of 0 is written back as -1.
                var _gridNumIdx = (int)Utilities.Utilities.GetFieldValueByName(viewModel, "GridNumIdx") - 1;
                Utilities.Utilities.SetFieldValueByName(viewModel, "GridNumIdx", _gridNumIdx);
            }
        }

        /// <summary>
        /// Uses the same device lookup as the other FMP pages; a device matching no branch leaves
        /// the view model null, and both grid handlers then do nothing.
        /// </summary>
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
                        if (devObj.Is3DObject)
                        {

                            if (devObj is ProjectorObject)
                            {
                                viewModel = App.GetService<Projector3DSimGeoGridSettingViewModel>();

                            }
                            else if (devObj is FmpOutput)
                            {
                                viewModel = App.GetService<Fmp3DSimGeoGridSettingViewModel>();

                            }

                        }
                        else
                        {
                            if (devObj is FmpOutput)
                            {
                                viewModel = App.GetService<FmpGeoGridSettingViewModel>();
                            }
                        }

                    }
                }
            }
        }
    }
}
