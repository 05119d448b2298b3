/*
 * Code-behind for a page that resolves its view model from the app's service container and makes
 * it the data context. It also records each reset icon's starting foreground brush. On load it
 * sets up two embedded rotation frames and asks the view model to recalculate. Each reset icon has
 * a pair of handlers. Mouse-down tints the icon with a highlight colour. Mouse-up restores the
 * recorded brush and resets one value: the four corner icons call view model reset methods, ten
 * icons zero a slider, and the LTR icon sets its number box to 2.
 */
using LorviZa.ViewModels.FMP;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorviZa.Views.Pages.FMP
{
    public partial class FmpGeoBasicAdjust : Page
    {
        /// <summary>
        /// Stays null if the service lookup returns nothing. Every handler that calls into it
        /// checks for null first; the slider and number-box resets work without it.
        /// </summary>
        FmpGeoBasicAdjustViewModel? viewModel = null;
        /// <summary>
        /// Fifteen brushes, one per reset icon, captured in the constructor. Mouse-up restores them
        /// to undo the highlight that mouse-down applied. A mouse-up without a preceding mouse-down
        /// just reassigns the same brush.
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

        public FmpGeoBasicAdjust()
        {
            // Must come before the brush captures below, since the named icon elements are only
            // assigned once the XAML has been loaded.
            InitializeComponent();
            viewModel = IntegratedImageAdjust.App.GetService<FmpGeoBasicAdjustViewModel>();
            if (viewModel != null)
            {
                // Called before DataContext is assigned, so it runs before any binding on the page
                // attaches to the view model.
                viewModel.SetProjectId();
                this.DataContext = viewModel;
            }

            // Reads each icon's foreground as it stands right after the XAML is loaded, so later
            // restores return to that initial brush.
            originalBrushULV = ULVSymbolIconReset.Foreground;
            originalBrushURV = URVSymbolIconReset.Foreground;
            originalBrushLLV = LLVSymbolIconReset.Foreground;
            originalBrushLRV = LRVSymbolIconReset.Foreground;
            originalBrushLV = LVSymbolIconReset.Foreground;
            originalBrushLH = LHSymbolIconReset.Foreground;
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
        /// The same rotation page type sits in both frames. It is told false for the four-corner
        /// frame and true for the keystone frame. Both frames must already hold a
        /// FmpGeoBasicAdjustRotation as Content, or the direct cast throws. If the Content is null,
        /// the method call throws instead.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ((FmpGeoBasicAdjustRotation)frame_4CornerRotation.Content).SetFmpGeoKeystone(false);
            ((FmpGeoBasicAdjustRotation)frame_keyStoneRotation.Content).SetFmpGeoKeystone(true);
            if (viewModel != null)
            {
                // Runs only after both rotation frames have been given their mode, so the
                // recalculation follows that setup.
                viewModel.RecalcByBasicAdjustParam();
            }

        }
        /// <summary>
        /// Corner reset: mouse-up restores the icon's brush, then delegates the reset to the view
        /// model. If the view model is null, only the brush changes.
        /// </summary>
        private void ULVSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ULVSymbolIconReset.Foreground = originalBrushULV;
            if (viewModel != null)
            {
                viewModel.ResetLeftTopCorner();
            }
        }

        /// <summary>
        /// Highlight shown while the button is held. The same RGB (0x50, 0xE6, 0xFF) is used by
        /// every mouse-down handler on this page.
        /// </summary>
        private void ULVSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ULVSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// Same pattern as the upper-left corner, targeting the right top corner reset.
        /// </summary>
        private void URVSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            URVSymbolIconReset.Foreground = originalBrushURV;
            if (viewModel != null)
            {
                viewModel.ResetRightTopCorner();
            }
        }

        private void URVSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            URVSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// Same pattern, targeting the left bottom corner reset.
        /// </summary>
        private void LLVSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LLVSymbolIconReset.Foreground = originalBrushLLV;
            if (viewModel != null)
            {
                viewModel.ResetLeftBottomCorner();
            }
        }

        private void LLVSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LLVSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// Same pattern, targeting the right bottom corner reset.
        /// </summary>
        private void LRVSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LRVSymbolIconReset.Foreground = originalBrushLRV;
            if (viewModel != null)
            {
                viewModel.ResetRightBottomCorner();
            }
        }

        private void LRVSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LRVSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// Unlike the corner resets, this writes the slider's Value directly rather than calling
        /// the view model. Whether the view model sees the change depends on how the slider is
        /// bound.
        /// </summary>
        private void LVSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LVSymbolIconReset.Foreground = originalBrushLV;
            SliderLinearityV.Value = 0.0;
        }

        private void LVSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LVSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// Resets the horizontal linearity slider to 0.0 directly on the control.
        /// </summary>
        private void LHSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LHSymbolIconReset.Foreground = originalBrushLH;
            SliderLinearityH.Value = 0.0;
        }

        private void LHSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LHSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// The four pincushion resets (U, D, L, R) each zero their own slider and touch nothing
        /// else.
        /// </summary>
        private void PUSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PUSymbolIconReset.Foreground = originalBrushPU;
            SliderPincushionU.Value = 0.0;
        }

        private void PUSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PUSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        private void PDSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PDSymbolIconReset.Foreground = originalBrushPD;
            SliderPincushionD.Value = 0.0;
        }

        private void PDSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PDSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        private void PLSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PLSymbolIconReset.Foreground = originalBrushPL;
            SliderPincushionL.Value = 0.0;
        }

        private void PLSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PLSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        private void PRSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PRSymbolIconReset.Foreground = originalBrushPR;
            SliderPincushionR.Value = 0.0;
        }

        private void PRSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PRSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// The four keystone resets (VK, HK, VB, HB) follow the same slider-zeroing pattern as the
        /// pincushion ones.
        /// </summary>
        private void VKSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            VKSymbolIconReset.Foreground = originalBrushVK;
            SliderKeystoneVK.Value = 0.0;
        }

        private void VKSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            VKSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        private void HKSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HKSymbolIconReset.Foreground = originalBrushHK;
            SliderKeystoneHK.Value = 0.0;
        }

        private void HKSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HKSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        private void VBSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            VBSymbolIconReset.Foreground = originalBrushVB;
            SliderKeystoneVB.Value = 0.0;
        }

        private void VBSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            VBSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        private void HBSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HBSymbolIconReset.Foreground = originalBrushHB;
            SliderKeystoneHB.Value = 0.0;
        }

        private void HBSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HBSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// The only reset whose default is not zero: LTRNumberBox returns to 2.0.
        /// </summary>
        private void LTRSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LTRSymbolIconReset.Foreground = originalBrushLTR;
            LTRNumberBox.Value = 2.0;
        }

        /// <summary>
        /// Mouse-down side of the LTR reset; its highlight is undone by the matching mouse-up
        /// above.
        /// </summary>
        private void LTRSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LTRSymbolIconReset.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x50, 0xE6, 0xFF));
        }
    }
}
