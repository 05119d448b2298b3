using log4net;
using LorviZa.Models;
using LorviZa.ViewModels.FMP;
using System.Windows;
using System.Windows.Controls;
using LorviZa.IntegratedImageAdjust;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpEbGamma.xaml 的互動邏輯
    /// </summary>
    public partial class FmpEbGamma : Page
    {
        private FmpEbGammaViewModel viewModel;
        /// <summary>
        /// Resolved from the service container when this page is created. It may be null, which the
        /// calls below allow for.
        /// </summary>
        private FmpEdgeBlendingPanel fmpEdgeBlendingPanel = App.GetService<FmpEdgeBlendingPanel>();

        public FmpEbGamma(int location)
        {
            InitializeComponent();
            viewModel = new FmpEbGammaViewModel(location);
            DataContext = viewModel;
        }

        /// <summary>
        /// clear Gammar button event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InitializeButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the slider value is set here. The bound Gamma changes with it, and the view
            // model recalculates the blending, since no drag is in progress.
            SliderGamma.Value = 2.2;
        }

        /// <summary>
        /// Gamma Slider DragStarted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderGamma_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            //change status "updating value"
            viewModel.GammaChanging = true;
        }

        /// <summary>
        /// Gamma Slider DragCompleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SliderGamma_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            //Gamma位置出力
            if(viewModel.Location == 4)
            {
                fmpEdgeBlendingPanel?.CalcGammaBlending();
            }
            else
            {
                fmpEdgeBlendingPanel?.CalcIndividualBlending();
            }

            //Gamma Sliderドラッグ終了状態
            viewModel.GammaChanging = false;
        }
    }
}
