/*
 * Code-behind for a detail-adjust page that picks its view model from the device currently shown
 * in the right floating window and binds that view model as the page's data context. The view
 * model type depends on two checks of the device object: whether it is a 3D object, and whether it
 * is a ProjectorObject or an FmpOutput. Coordinate text boxes filter keystrokes against a numeric
 * pattern, and their focus-loss handlers push offsets to the grid panel service.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using IIA = LorviZa.Model;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimGeoDetailAdjust.xaml 的互動邏輯
    /// </summary>
    public partial class Fmp3DSimGeoDetailAdjust : Page
    {
        /// <summary>
        /// Stays null when no device id is shown, the device is not found, or its type matches no
        /// branch; the page then gets a null DataContext.
        /// </summary>
        private object viewModel;

        public Fmp3DSimGeoDetailAdjust()
        {
            InitializeComponent();
            CreateViewModel();
            DataContext = viewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Accepts an optional sign, digits, an optional point and at most one decimal digit;
            // for example "12.5" passes, but typing "3" after it gives "12.53", which fails, so
            // the keystroke is blocked.
            String expression = @"^[-+]?\d*\.?\d{0,1}$";

            var textBox = sender as TextBox;
            if (textBox != null)
            {
                string text = textBox.Text + e.Text;
                e.Handled = !Regex.IsMatch(text, expression);
            }
        }

        /// <summary>
        /// Both coordinate handlers send zero for the horizontal and vertical offsets, and the call
        /// is skipped if no grid panel is registered.
        /// </summary>
        private void lostFocusCoordV(object sender, RoutedEventArgs e)
        {
            double offsetV = 0;
            double offsetH = 0;
            var gridPanel = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
            if (gridPanel != null) gridPanel.SetCoordinate(offsetH, offsetV);
        }

        private void lostFocusCoordH(object sender, RoutedEventArgs e)
        {
            double offsetV = 0;
            double offsetH = 0;
            var gridPanel = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
            if (gridPanel != null) gridPanel.SetCoordinate(offsetH, offsetV);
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
                        // Unlike the other FMP pages, this page creates its view models with new
                        // rather than requesting them from App.GetService; a non-3D
                        // ProjectorObject gets no view model.
                        if (devObj.Is3DObject)
                        {
                            if (devObj is ProjectorObject)
                            {
                                viewModel = new Projector3DSimGeoDetailAdjustViewModel();
                            }
                            else if (devObj is FmpOutput)
                            {
                                viewModel = new Fmp3DSimGeoDetailAdjustViewModel();
                            }
                            
                        }
                        else
                        {
                            if (devObj is FmpOutput)
                            {
                                viewModel = new FmpGeoDetailAdjustViewModel();
                            }
                        }

                    }
                }
            }
        }
    }
}
