/*
 * Code-behind for a WPF page where the user resets individual projector geometry adjustments. The
 * constructor resolves the view model from the application's service container, sets its project
 * id, binds it as DataContext and then records the starting foreground brushes of the reset icons.
 * On load it configures the two embedded rotation pages and asks the view model to recalculate.
 * Each reset icon is highlighted on left press. On release it gets back a brush saved in the
 * constructor and performs its reset: the four corner resets go through the view model, while the
 * rest write default values straight into their slider and number box controls.
 */
using System.Windows;
using System.CodeDom.Compiler;
using System.Windows.Controls;
using LorviZa.Models;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;
using LorviZa.ViewModels;
using System.Windows.Media;
using System.Windows.Input;
using LorviZa.ViewModels.Pages.Object.Device;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Interaction logic for Projector3DSimGeoBasicAdjust.xaml
    /// </summary>
    public partial class Projector3DSimGeoBasicAdjust : Page
    {
        /// <summary>
        /// Resolved from the application's service container and may be null; every use of it below
        /// is null-checked, so without it the page has no DataContext and the corner resets and
        /// recalculation do nothing.
        /// </summary>
        private Projector3DSimGeoBasicAdjustViewModel viewModel;
        /// <summary>
        /// Foreground brushes captured in the constructor; the release handlers put these back to
        /// undo the highlight applied on press.
        /// </summary>
        private Brush originalBrushULV;
        private Brush originalBrushURV;
        private Brush originalBrushLLV;
        private Brush originalBrushLRV;
        private Brush originalBrushLV;
        private Brush originalBrushLH;
        private Brush originalBrushPU;
        private Brush originalBrushPD;
        private Brush originalBrushPL;
        private Brush originalBrushPR;
        private Brush originalBrushVK;
        private Brush originalBrushHK;
        private Brush originalBrushVB;
        private Brush originalBrushHB;
        private Brush originalBrushLTR;

        public Projector3DSimGeoBasicAdjust()
        {
            InitializeComponent();
            viewModel = IntegratedImageAdjust.App.GetService<Projector3DSimGeoBasicAdjustViewModel>();
            if (viewModel != null)
            {
                // Called before DataContext is assigned, so the view model is prepared before any
                // binding first reads from it.
                viewModel.SetProjectId();
                DataContext = viewModel;
            }
            // Read only after InitializeComponent, because the named icons do not exist until it
            // has run; reading them earlier would throw when dereferencing the still-null fields.
            originalBrushULV = ULVSymbolIconReset.Foreground;
            originalBrushURV = URVSymbolIconReset.Foreground;
            originalBrushLLV = LLVSymbolIconReset.Foreground;
            originalBrushLRV = LRVSymbolIconReset.Foreground;
            originalBrushLV = PUSymbolIconReset.Foreground;
            originalBrushLH = PDSymbolIconReset.Foreground;
            originalBrushPU = PUSymbolIconReset.Foreground;
            originalBrushPD = PDSymbolIconReset.Foreground;
            originalBrushPL = PLSymbolIconReset.Foreground;
            originalBrushPR = PRSymbolIconReset.Foreground;
            originalBrushVK = VKSymbolIconReset.Foreground;
            originalBrushHK = HKSymbolIconReset.Foreground;
            originalBrushVB = VBSymbolIconReset.Foreground;
            originalBrushHB = HBSymbolIconReset.Foreground;
            originalBrushLTR = LTRSymbolIconReset.Foreground;

        }

        /// <summary>
        /// The casts require each frame's Content to be a Projector3DSimGeoRotation page: another
        /// type throws InvalidCastException, and null Content yields a null reference that throws
        /// on the method call. The four-corner frame is set up with false and the keystone frame
        /// with true.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ((Projector3DSimGeoRotation)frame_4CornerRotation.Content).SetFmpGeoKeystone(false);
            ((Projector3DSimGeoRotation)frame_keyStoneRotation.Content).SetFmpGeoKeystone(true);
            // Recalculation runs only after both rotation pages are configured, so it sees their
            // final mode.
            if (viewModel != null)
            {
                viewModel.RecalcByBasicAdjustParam();
            }
        }

        /// <summary>
        /// Corner reset happens on release rather than press, so the highlight stays visible while
        /// the button is held. The saved brush is restored before the view model reset runs.
        /// </summary>
        private void ULVSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ULVSymbolIconReset.Foreground = originalBrushULV;
            if (viewModel != null)
            {
                viewModel.ResetLeftTopCorner();
            }
        }

        private void ULVSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each press creates a new SolidColorBrush with the same fixed highlight colour; only
            // the matching release handler swaps the saved brush back in.
            ULVSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        private void URVSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            URVSymbolIconReset.Foreground = originalBrushURV;
            if (viewModel != null)
            {
                viewModel.ResetRightTopCorner();
            }
        }

        private void URVSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            URVSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        /// <summary>
        /// Same press and release pattern as the other corner handlers, here resetting the
        /// left-bottom corner through the view model.
        /// </summary>
        private void LLVSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LLVSymbolIconReset.Foreground = originalBrushLLV;
            if (viewModel != null)
            {
                viewModel.ResetLeftBottomCorner();
            }
        }

        private void LLVSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LLVSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        private void LRVSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LRVSymbolIconReset.Foreground = originalBrushLRV;
            if (viewModel != null)
            {
                viewModel.ResetRightBottomCorner();
            }
        }

        private void LRVSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LRVSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        /// <summary>
        /// Unlike the corner handlers, this reset does not call the view model; it writes 0.0 into
        /// both the slider and its paired number box so that both controls show the neutral value.
        /// </summary>
        private void LVSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LVSymbolIconReset.Foreground = originalBrushLV;
            SliderLinearityV.Value = 0.0;
            NBLinearityV.Value = 0.0;
        }

        private void LVSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LVSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        /// <summary>
        /// Same pattern as the vertical linearity reset, zeroing the horizontal linearity slider
        /// and number box.
        /// </summary>
        private void LHSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LHSymbolIconReset.Foreground = originalBrushLH;
            SliderLinearityH.Value = 0.0;
            NBLinearityH.Value = 0.0;
        }

        private void LHSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LHSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        /// <summary>
        /// Each of the four pincushion resets zeroes its own slider and number box pair and touches
        /// no other side's controls.
        /// </summary>
        private void PUSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PUSymbolIconReset.Foreground = originalBrushPU;
            SliderPincushionU.Value = 0.0;
            NBPincushionU.Value = 0.0;
        }

        private void PUSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PUSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        private void PDSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PDSymbolIconReset.Foreground = originalBrushPD;
            SliderPincushionD.Value = 0.0;
            NBPincushionD.Value = 0.0;
        }

        private void PDSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PDSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        private void PLSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PLSymbolIconReset.Foreground = originalBrushPL;
            SliderPincushionL.Value = 0.0;
            NBPincushionL.Value = 0.0;
        }

        private void PLSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PLSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        private void PRSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PRSymbolIconReset.Foreground = originalBrushPR;
            SliderPincushionR.Value = 0.0;
            NBPincushionR.Value = 0.0;
        }

        private void PRSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PRSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        /// <summary>
        /// The keystone resets follow the same rule: the slider and number box pair go to 0.0
        /// directly, with no view-model call.
        /// </summary>
        private void VKSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            VKSymbolIconReset.Foreground = originalBrushVK;
            SliderKeystoneVK.Value = 0.0;
            NBKeystoneVK.Value = 0.0;
        }

        private void VKSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VKSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        private void HKSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HKSymbolIconReset.Foreground = originalBrushHK;
            SliderKeystoneHK.Value = 0.0;
            NBKeystoneHK.Value = 0.0;
        }

        private void HKSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HKSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        /// <summary>
        /// Same zeroing pattern for the VB slider and number box pair.
        /// </summary>
        private void VBSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            VBSymbolIconReset.Foreground = originalBrushVB;
            SliderKeystoneVB.Value = 0.0;
            NBKeystoneVB.Value = 0.0;
        }

        private void VBSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VBSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        private void HBSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HBSymbolIconReset.Foreground = originalBrushHB;
            SliderKeystoneHB.Value = 0.0;
            NBKeystoneHB.Value = 0.0;
        }

        private void HBSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HBSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        /// <summary>
        /// The LTR reset is the only reset handler whose default is not 0.0, and it sets a single
        /// number box with no slider.
        /// </summary>
        private void LTRSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LTRSymbolIconReset.Foreground = originalBrushLTR;
            // 2.0 is the value this page treats as the LTR default after a reset.
            LTRNumberBox.Value = 2.0;
        }

        /// <summary>
        /// Highlights the LTR icon until the release handler above restores its saved brush.
        /// </summary>
        private void LTRSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LTRSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
    }
}
