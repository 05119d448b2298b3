/*
 * Backs a page of geometry reset controls for the device currently shown in the right floating
 * window. At construction it picks one of three view models by the device's type and 3D flag,
 * gives it a project id and makes it the data context. When the page loads, it configures the two
 * embedded rotation pages and asks the view model to recalculate. Each reset icon is highlighted
 * on mouse press. On release, it restores its captured brush and either calls a corner-reset
 * method on the view model or writes default values into the matching slider and number box.
 * Because the view model is held as a plain object, every call into it goes through
 * Utilities.InvokeMethod with a method name, and is skipped when no view model was chosen.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Interaction logic for Fmp3DSimGeoBasicAdjust.xaml
    /// </summary>
    public partial class Fmp3DSimGeoBasicAdjust : System.Windows.Controls.Page
    {
        /// <summary>
        /// Stays null when CreateViewModel finds no matching device; every handler that reaches the
        /// view model checks for null first.
        /// </summary>
        private object? viewModel; // can be FmpGeoBasicAdjustViewModel, Fmp3DSimGeoBasicAdjustViewModel or Projector3DSimGeoBasicAdjustViewModel

        /// <summary>
        /// Foreground brushes of the reset icons as set by the XAML, captured once in the
        /// constructor so the release handlers can undo the press highlight.
        /// </summary>
        private System.Windows.Media.Brush? originalBrushULV;
        private System.Windows.Media.Brush? originalBrushURV;
        private System.Windows.Media.Brush? originalBrushLLV;
        private System.Windows.Media.Brush? originalBrushLRV;
        private System.Windows.Media.Brush? originalBrushLV;
        private System.Windows.Media.Brush? originalBrushLH;
        private System.Windows.Media.Brush? originalBrushPU;
        private System.Windows.Media.Brush? originalBrushPD;
        private System.Windows.Media.Brush? originalBrushPL;
        private System.Windows.Media.Brush? originalBrushPR;
        private System.Windows.Media.Brush? originalBrushVK;
        private System.Windows.Media.Brush? originalBrushHK;
        private System.Windows.Media.Brush? originalBrushVB;
        private System.Windows.Media.Brush? originalBrushHB;
        private System.Windows.Media.Brush? originalBrushLTR;

        public Fmp3DSimGeoBasicAdjust()
        {
            // InitializeComponent must run first, because the named icons read below and the
            // frames used on load exist only after the XAML is built.
            this.InitializeComponent();
            this.CreateViewModel();

            if (viewModel != null)
            {
                // SetProjectId is invoked by name because the field's declared type exposes no
                // shared member; it runs before the view model becomes the data context.
                Utilities.Utilities.InvokeMethod(viewModel, "SetProjectId", null);

                this.DataContext = viewModel;
            }

            // Captured before any press handler can repaint the icons, so each stored brush is the
            // icon's resting colour.
            this.originalBrushULV = this.ULVSymbolIconReset.Foreground;
            this.originalBrushURV = this.URVSymbolIconReset.Foreground;
            this.originalBrushLLV = this.LLVSymbolIconReset.Foreground;
            this.originalBrushLRV = this.LRVSymbolIconReset.Foreground;
            this.originalBrushLV = this.PUSymbolIconReset.Foreground;
            this.originalBrushLH = this.PDSymbolIconReset.Foreground;
            this.originalBrushPU = this.PUSymbolIconReset.Foreground;
            this.originalBrushPD = this.PDSymbolIconReset.Foreground;
            this.originalBrushPL = this.PLSymbolIconReset.Foreground;
            this.originalBrushPR = this.PRSymbolIconReset.Foreground;
            this.originalBrushVK = this.VKSymbolIconReset.Foreground;
            this.originalBrushHK = this.HKSymbolIconReset.Foreground;
            this.originalBrushVB = this.VBSymbolIconReset.Foreground;
            this.originalBrushHB = this.HBSymbolIconReset.Foreground;
            this.originalBrushLTR = this.LTRSymbolIconReset.Foreground;
        }

        /// <summary>
        /// Runs on load, after the constructor. Both frames must already hold a Fmp3DSimGeoRotation
        /// page, or the cast throws. The first frame is set to corner mode and the second to
        /// keystone mode.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ((Fmp3DSimGeoRotation)this.frame_4CornerRotation.Content).SetFmpGeoKeystone(isKeyStone: false);
            ((Fmp3DSimGeoRotation)this.frame_keyStoneRotation.Content).SetFmpGeoKeystone(isKeyStone: true);
            if (viewModel != null)
            {
                // Requested on every load rather than only the first, since Loaded can be raised
                // again when the page re-enters the visual tree.
                Utilities.Utilities.InvokeMethod(viewModel, "RecalcByBasicAdjustParam", null);
            }
        }

        #region Symbol Icon control

        /// <summary>
        /// Release handler for the upper-left corner reset. The captured brush replaces the press
        /// highlight, then the view model resets that corner itself; unlike the slider resets
        /// below, no control value is changed here. With no view model, only the colour is
        /// restored.
        /// </summary>
        private void ULVSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ULVSymbolIconReset.Foreground = this.originalBrushULV;
            if (viewModel != null)
            {
                Utilities.Utilities.InvokeMethod(viewModel, "ResetLeftTopCorner", null);
            }
        }

        private void ULVSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A new highlight brush is created on each press; the matching release handler puts
            // the captured brush back.
            this.ULVSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// Same pattern as the upper-left corner, for the upper-right corner's view-model reset.
        /// </summary>
        private void URVSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.URVSymbolIconReset.Foreground = this.originalBrushURV;
            if (viewModel != null)
            {
                Utilities.Utilities.InvokeMethod(viewModel, "ResetRightTopCorner", null);
            }
        }

        private void URVSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.URVSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// Same pattern for the lower-left corner.
        /// </summary>
        private void LLVSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.LLVSymbolIconReset.Foreground = this.originalBrushLLV;
            if (viewModel != null)
            {
                Utilities.Utilities.InvokeMethod(viewModel, "ResetLeftBottomCorner", null);
            }
        }

        private void LLVSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.LLVSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// Same pattern for the lower-right corner.
        /// </summary>
        private void LRVSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.LRVSymbolIconReset.Foreground = this.originalBrushLRV;
            if (viewModel != null)
            {
                Utilities.Utilities.InvokeMethod(viewModel, "ResetRightBottomCorner", null);
            }
        }

        private void LRVSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.LRVSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// Resets vertical linearity by writing 0 into both the slider and its number box rather
        /// than calling the view model; both are set so neither keeps showing the previous value.
        /// </summary>
        private void LVSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.LVSymbolIconReset.Foreground = this.originalBrushLV;
            this.SliderLinearityV.Value = 0;
            this.NBLinearityV.Value = 0;
        }

        private void LVSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.LVSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// Horizontal counterpart of the vertical linearity reset, zeroing its own slider and
        /// number box pair.
        /// </summary>
        private void LHSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.LHSymbolIconReset.Foreground = this.originalBrushLH;
            this.SliderLinearityH.Value = 0;
            this.NBLinearityH.Value = 0;
        }

        private void LHSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.LHSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// The four pincushion handlers (up, down, left, right) follow the same pattern, each
        /// zeroing its own slider and number box pair without touching the view model.
        /// </summary>
        private void PUSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.PUSymbolIconReset.Foreground = this.originalBrushPU;
            this.SliderPincushionU.Value = 0;
            this.NBPincushionU.Value = 0;
        }

        private void PUSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.PUSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        private void PDSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.PDSymbolIconReset.Foreground = this.originalBrushPD;
            this.SliderPincushionD.Value = 0;
            this.NBPincushionD.Value = 0;
        }

        private void PDSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.PDSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        private void PLSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.PLSymbolIconReset.Foreground = this.originalBrushPL;
            this.SliderPincushionL.Value = 0;
            this.NBPincushionL.Value = 0;
        }

        private void PLSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.PLSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        private void PRSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.PRSymbolIconReset.Foreground = this.originalBrushPR;
            this.SliderPincushionR.Value = 0;
            this.NBPincushionR.Value = 0;
        }

        private void PRSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.PRSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// The keystone handlers VK, HK, VB and HB likewise zero their own slider and number box
        /// pairs.
        /// </summary>
        private void VKSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.VKSymbolIconReset.Foreground = this.originalBrushVK;
            this.SliderKeystoneVK.Value = 0;
            this.NBKeystoneVK.Value = 0;
        }

        private void VKSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.VKSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        private void HKSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.HKSymbolIconReset.Foreground = this.originalBrushHK;
            this.SliderKeystoneHK.Value = 0;
            this.NBKeystoneHK.Value = 0;
        }

        private void HKSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.HKSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        private void VBSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.VBSymbolIconReset.Foreground = this.originalBrushVB;
            this.SliderKeystoneVB.Value = 0;
            this.NBKeystoneVB.Value = 0;
        }

        private void VBSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.VBSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        private void HBSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.HBSymbolIconReset.Foreground = this.originalBrushHB;
            this.SliderKeystoneHB.Value = 0;
            this.NBKeystoneHB.Value = 0;
        }

        private void HBSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.HBSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// Unlike the other value resets, this one restores the number box to 2 rather than 0, and
        /// there is no slider to reset alongside it.
        /// </summary>
        private void LTRSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.LTRSymbolIconReset.Foreground = this.originalBrushLTR;
            this.LTRNumberBox.Value = 2;
        }

        private void LTRSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.LTRSymbolIconReset.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }
        #endregion

        /// <summary>
        /// Chooses the view model from the device whose id the right floating window is showing. A
        /// 3D ProjectorObject gets Projector3DSimGeoBasicAdjustViewModel, a 3D FmpOutput gets
        /// Fmp3DSimGeoBasicAdjustViewModel, and a non-3D FmpOutput gets FmpGeoBasicAdjustViewModel.
        /// Any other device type, an unknown id, or a null or empty id leaves the field null.
        /// </summary>
        private void CreateViewModel()
        {
            LorviZa.ViewModels.RightFloatingWindowViewModel  rightFloatingWindowViewModel = App.GetService<LorviZa.ViewModels.RightFloatingWindowViewModel>();
            // Initialised to empty; ShowDeviceId may replace it with null, which the IsNullOrEmpty
            // test below treats the same as empty.
            String? deviceId = string.Empty;

            if (rightFloatingWindowViewModel != null)
            {
                deviceId = rightFloatingWindowViewModel.ShowDeviceId;

                if(!String.IsNullOrEmpty(deviceId))
                {
                    // A null result means the id has no matching object in the master data, and no
                    // view model is chosen.
                    var device = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId);
                    if (device != null)
                    {
                        // The 3D flag is tested before the type, so the same FmpOutput device maps
                        // to different view models depending on that flag.
                        if(device.Is3DObject)
                        {
                            if (device is ProjectorObject)
                            {
                                this.viewModel = App.GetService<Projector3DSimGeoBasicAdjustViewModel>();
                            }
                            else if (device is FmpOutput)
                            {
                                this.viewModel = App.GetService<Fmp3DSimGeoBasicAdjustViewModel>();
                            }
                        }
                        else
                        {
                            // Only FmpOutput is handled in the non-3D branch; for example, a
                            // ProjectorObject whose Is3DObject is false gets no view model.
                            if (device is FmpOutput)
                            {
                                this.viewModel = App.GetService<FmpGeoBasicAdjustViewModel>();
                            }
                        }   
                    }
                }
            }
        }
    }
}
