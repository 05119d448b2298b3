/*
 * Page that owns its rotation view model and forwards keystone mode to it. It treats the reset
 * icon as a press-and-release button. Pressing tints the icon cyan. Releasing restores the stored
 * brush and zeroes both the slider and the number box.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorviZa.ViewModels.Pages.Object.Device;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimGeoRotation.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimGeoRotation : Page
    {
        private Projector3DSimGeoRotationViewModel viewModel;
        private Brush originalBrush;

        public Projector3DSimGeoRotation()
        {
            InitializeComponent();
            viewModel = new Projector3DSimGeoRotationViewModel();
            DataContext = viewModel;
            // Captured after InitializeComponent, so it holds the brush set in XAML, which the
            // mouse-up handler restores.
            originalBrush = SymbolIconReset.Foreground;
        }

        public void SetFmpGeoKeystone(bool isKeyStone)
        {
            if (viewModel != null)
            {
                viewModel.SetFmpGeoKeystone(isKeyStone);
            }
        }

        private void DegreeSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SymbolIconReset.Foreground = originalBrush;
            // Both controls are set, so each shows zero whether or not they are bound to each
            // other.
            SliderRotationD.Value = 0;
            NBRotation.Value = 0;
        }

        private void DegreeSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
        }
    }
}
