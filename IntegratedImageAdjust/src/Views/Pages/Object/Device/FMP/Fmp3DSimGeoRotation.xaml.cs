/*
 * Backs the rotation page for the device shown in the right floating window, choosing a view model
 * by object type and binding it as the DataContext. A reset icon acts as a button: pressing it
 * tints the icon cyan, and releasing it restores the captured brush and sets both the rotation
 * slider and the number box to 0. SetFmpGeoKeystone lets outside code pass a keystone flag to
 * whichever view model was chosen, without knowing its type.
 */
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using LorviZa.Controls;
using LorviZa.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorviZa.Controller;
using IIAController.Controller;
using Wpf.Ui.Appearance;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Interaction logic for Fmp3DSimGeoRotation.xaml
    /// </summary>
    public partial class Fmp3DSimGeoRotation : Page
    {
        /// <summary>
        /// Typed as object; the page only reaches its members through DataContext binding and the
        /// name-based call in SetFmpGeoKeystone.
        /// </summary>
        private object viewModel;
        /// <summary>
        /// Holds the reset icon's brush from the XAML so the release handler can undo the press
        /// tint.
        /// </summary>
        private System.Windows.Media.Brush originalBrush;

        public Fmp3DSimGeoRotation()
        {
            InitializeComponent();
            CreateViewModel();
            // Assigned even when CreateViewModel matched nothing, in which case DataContext
            // becomes null.
            this.DataContext = viewModel;
            // Read after InitializeComponent, because SymbolIconReset exists only once the XAML
            // has loaded.
            originalBrush = this.SymbolIconReset.Foreground;
        }

        /// <summary>
        /// The call goes by method name through Utilities.InvokeMethod, so any of the three view
        /// models that has a SetFmpGeoKeystone method taking one bool gets the flag; nothing is
        /// called when no view model was picked.
        /// </summary>
        public void SetFmpGeoKeystone(bool isKeyStone)
        {
            if (this.viewModel != null)
            {
                LorviZa.Utilities.Utilities.InvokeMethod(this.viewModel, "SetFmpGeoKeystone", new object[] { isKeyStone });
            }
        }

        /// <summary>
        /// Release ends the reset gesture: the tint is removed and both controls are zeroed, so a
        /// rotation of, say, 15 returns to 0 in the slider and the number box alike.
        /// </summary>
        private void DegreeSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.SymbolIconReset.Foreground = originalBrush;
            this.SliderRotationD.Value = 0;
            this.NBRotation.Value = 0;
        }

        private void DegreeSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Press feedback only; the values change on release.
            this.SymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(80, 230, 255)); ;
        }


        /// <summary>
        /// Unlike the option page, the projector view model here is constructed rather than
        /// resolved, and a non-3D FmpOutput gets FmpGeoBasicAdjustRotationViewModel; a non-3D
        /// projector gets none.
        /// </summary>
        private void CreateViewModel()
        {
            var barService = LorviZa.IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();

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
                                viewModel = new Projector3DSimGeoRotationViewModel();
                            }
                            else if (obj is FmpOutput)
                            {
                                viewModel = new Fmp3DSimGeoRotationViewModel();
                            }
                        }
                        else if (obj is FmpOutput)
                        {
                            viewModel = new FmpGeoBasicAdjustRotationViewModel();
                        }
                    }
                }
            }
        }
    }
}
