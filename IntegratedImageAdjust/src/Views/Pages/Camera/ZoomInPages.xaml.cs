/*
 * Shows a result image in a zoomable view: the constructor builds a view model holding the image
 * path and makes the page itself the DataContext, so XAML bindings reach it through ViewModel. The
 * zoom buttons move SliderValue by one zoomGrid tick, and close uses the shared window helper.
 */
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using System.Windows;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Camera
{
    /// <summary>
    /// ZoomInPages.xaml の相互作用ロジック
    /// </summary>
    public partial class ZoomInPages : UiPage
    {
        public ZoomInPageViewModel ViewModel { get; set; }
        
        public ZoomInPages(string ResultImagePath)
        {
            // The view model and its path are set before InitializeComponent, so bindings resolved
            // during XAML load already see them.
            ViewModel = new ZoomInPageViewModel();
            ViewModel.ResultImagePath = ResultImagePath;

            InitializeComponent();
            DataContext = this;
        }


        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }

        private void zoomInButtion_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SliderValue += this.zoomGrid.SliderTickFrequency;
        }

        private void zoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SliderValue -= this.zoomGrid.SliderTickFrequency;
        }
    }
}
