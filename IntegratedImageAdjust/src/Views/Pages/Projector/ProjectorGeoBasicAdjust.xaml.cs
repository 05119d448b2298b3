/*
 * Code-behind for a WPF page that adjusts projector geometry: corners, linearity, pincushion,
 * keystone and an LTR value. The constructor gets the view model from the app's service lookup,
 * makes it the DataContext and records the starting foreground brushes of the reset icons. Each
 * reset icon acts as a press-and-release button: mouse-down paints it light cyan, and mouse-up
 * restores the saved brush and performs the reset. Corner resets go through view model methods,
 * while the other groups write 0.0 (or 2.0 for LTR) straight into their slider and number box
 * controls. On load the page recalculates the view model and configures two embedded rotation
 * pages.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.Projector;
using MessageBox = System.Windows.MessageBox;
using System.Windows;
using LorviZa.Views.Pages.Projector;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorGeoBasicAdjust.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class ProjectorGeoBasicAdjust : Page
    {
        /// <summary>
        /// Resolved once in the constructor; every handler that uses it checks it for null first,
        /// so the page still works without a view model, just with no corner resets or
        /// recalculation.
        /// </summary>
        ProjectorGeoBasicAdjustViewModel viewModel;

        /// <summary>
        /// Foreground brushes saved at construction and put back by the mouse-up handlers, undoing
        /// the press highlight.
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

        /// <summary>
        /// Same role for the icon that resets LTRNumberBox.
        /// </summary>
        private Brush originalBrushLTR;

        /// <summary>
        /// InitializeComponent must run first, because it creates the named reset icons whose
        /// brushes are read below; reading them earlier would throw a NullReferenceException.
        /// </summary>
        public ProjectorGeoBasicAdjust()
        {
            InitializeComponent();
            // The null-forgiving operator only silences the compiler warning; the runtime check
            // below still handles a null result.
            viewModel = App.GetService<ProjectorGeoBasicAdjustViewModel>()!;
            if (viewModel != null)
            {
                // Runs before DataContext is assigned, so bindings first read the view model only
                // after this call.
                viewModel.SetProjectId();
                DataContext = viewModel;
            }

            // Captures the reset icons' foregrounds as set up from XAML, before any press has
            // changed them.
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
        /// Runs when the page is loaded, after the constructor. It recalculates the view model from
        /// the basic adjustment parameters, then passes false to SetFmpGeoKeystone on the page in
        /// frame_4CornerRotation and true on the one in frame_keyStoneRotation. Both frames must
        /// already hold ProjectorGeoRotation content: other content makes the cast throw
        /// InvalidCastException, and empty content throws NullReferenceException.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                // ビューモデル再計算
                viewModel.RecalcByBasicAdjustParam();
            }

            ((ProjectorGeoRotation)frame_4CornerRotation.Content).SetFmpGeoKeystone(false);
            ((ProjectorGeoRotation)frame_keyStoneRotation.Content).SetFmpGeoKeystone(true);
        }

        #region 4隅
        /// <summary>
        /// Mouse-up completes the reset: the icon's saved brush is restored first, then the view
        /// model resets the top-left corner. Because the reset happens on release, the highlight
        /// stays visible while the button is held.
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
        /// Press highlight: each press makes a new light cyan SolidColorBrush (R 80, G 230, B 255),
        /// which the matching mouse-up handler replaces with the saved brush.
        /// </summary>
        private void ULVSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ULVSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        /// <summary>
        /// Same pattern as the top-left corner, resetting the top-right corner through the view
        /// model.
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
            URVSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        /// <summary>
        /// Same pattern again, for the bottom-left corner.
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
            LLVSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }

        /// <summary>
        /// Same pattern for the bottom-right corner, the last of the four.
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
            LRVSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
        #endregion
        #region linearity
        /// <summary>
        /// Unlike the corner resets, linearity is reset in the view itself: the slider and the
        /// number box are both set to 0.0, and the view model is not called directly.
        /// </summary>
        private void LVSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LVSymbolIconReset.Foreground = originalBrushLV;
            SliderLinearityV.Value = 0.0;
            NBLinearityV.Value = 0.0;
        }

        private void LVSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LVSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
        /// <summary>
        /// Horizontal counterpart of the vertical linearity reset, zeroing its own slider and
        /// number box pair.
        /// </summary>
        private void LHSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LHSymbolIconReset.Foreground = originalBrushLH;
            SliderLinearityH.Value = 0.0;
            NBLinearityH.Value = 0.0;
        }

        private void LHSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LHSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
        #endregion
        #region pincushion
        /// <summary>
        /// Each pincushion side (U, D, L, R) has its own slider and number box pair; mouse-up
        /// zeroes only the pair for that side.
        /// </summary>
        private void PUSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PUSymbolIconReset.Foreground = originalBrushPU;
            SliderPincushionU.Value = 0.0;
            NBPincushionU.Value = 0.0;
        }

        private void PUSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PUSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
        private void PDSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PDSymbolIconReset.Foreground = originalBrushPD;
            SliderPincushionD.Value = 0.0;
            NBPincushionD.Value = 0.0;
        }

        private void PDSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PDSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
        private void PLSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PLSymbolIconReset.Foreground = originalBrushPL;
            SliderPincushionL.Value = 0.0;
            NBPincushionL.Value = 0.0;
        }

        private void PLSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PLSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
        private void PRSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PRSymbolIconReset.Foreground = originalBrushPR;
            SliderPincushionR.Value = 0.0;
            NBPincushionR.Value = 0.0;
        }

        private void PRSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PRSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
        #endregion
        #region keystone
        /// <summary>
        /// Keystone resets follow the same pattern for VK, HK, VB and HB, each zeroing only its own
        /// slider and number box pair.
        /// </summary>
        private void VKSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            VKSymbolIconReset.Foreground = originalBrushVK;
            SliderKeystoneVK.Value = 0.0;
            NBKeystoneVK.Value = 0.0;
        }

        private void VKSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            VKSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
        private void HKSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HKSymbolIconReset.Foreground = originalBrushHK;
            SliderKeystoneHK.Value = 0.0;
            NBKeystoneHK.Value = 0.0;
        }

        private void HKSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HKSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
        private void VBSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            VBSymbolIconReset.Foreground = originalBrushVB;
            SliderKeystoneVB.Value = 0.0;
            NBKeystoneVB.Value = 0.0;
        }

        private void VBSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            VBSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
        private void HBSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HBSymbolIconReset.Foreground = originalBrushHB;
            SliderKeystoneHB.Value = 0.0;
            NBKeystoneHB.Value = 0.0;
        }

        private void HBSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HBSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
        #endregion
        /// <summary>
        /// Unlike the other resets, this one sets LTRNumberBox to 2.0 rather than 0.0, and there is
        /// no slider to update.
        /// </summary>
        private void LTRSymbolIcon_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LTRSymbolIconReset.Foreground = originalBrushLTR;
            LTRNumberBox.Value = 2.0;
        }

        /// <summary>
        /// Same light cyan highlight as the other icons, undone by the mouse-up handler above.
        /// </summary>
        private void LTRSymbolIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LTRSymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
    }
}
