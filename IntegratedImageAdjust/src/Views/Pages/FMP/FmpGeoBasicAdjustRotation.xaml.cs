/*
 * Code-behind for a rotation adjustment page. It creates its own view model as the DataContext and
 * forwards the keystone flag to it. It also makes the reset icon behave like a pressed button that
 * returns the rotation slider to zero.
 */
using LorviZa.ViewModels.FMP;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpGeoBasicAdjustRotation.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpGeoBasicAdjustRotation : Page
    {
        FmpGeoBasicAdjustRotationViewModel viewModel = null;
        Brush originalBrush;

        public FmpGeoBasicAdjustRotation()
        {
            InitializeComponent();
            viewModel = new FmpGeoBasicAdjustRotationViewModel();
            this.DataContext = viewModel;


            // This is read after InitializeComponent because SymbolIconReset exists only once the
            // XAML is loaded. Mouse-up restores this brush to clear the pressed highlight.
            originalBrush = SymbolIconReset.Foreground;
        }

        public void SetFmpGeoKeystone(bool isKeyStone)
        {
            viewModel.SetFmpGeoKeystone(isKeyStone);
        }

        private void DegreeSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SymbolIconReset.Foreground = originalBrush;
            SliderRotationD.Value = 0;

        }

        private void DegreeSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse-down tints the icon as press feedback. The reset itself happens on mouse-up.
            SymbolIconReset.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));

        }

    }
}
