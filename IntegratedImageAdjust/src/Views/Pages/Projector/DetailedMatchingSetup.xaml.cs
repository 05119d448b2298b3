/*
 * Fine-tunes an automatic colour match through a view model built from the given AutoColorMatching
 * and set as DataContext before InitializeComponent. Dragging either rate slider raises that
 * rate's changing flag, and releasing it reruns DoDetailedMatching and then clears the flag. Both
 * exit buttons release the view model's resources before closing the window.
 */
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Projector;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// DetailedMatchingSetup.xaml の相互作用ロジック
    /// </summary>
    public partial class DetailedMatchingSetup : Page
    {
        public DetailedMatchingSetupViewModel viewModel;

        public DetailedMatchingSetup(AutoColorMatching colorMatching)
        {
            viewModel = new DetailedMatchingSetupViewModel(colorMatching);
            DataContext = viewModel;
            InitializeComponent();
        }

        private void SliderBxyRate_DragStarted(object sender, DragStartedEventArgs e)
        {
            viewModel.BxyRateChanging = true;
        }

        private void SliderBxyRate_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The flag is cleared only after DoDetailedMatching returns, so it stays set for the
            // whole recomputation; the SpRate handler keeps the same order.
            viewModel.DoDetailedMatching();
            viewModel.BxyRateChanging = false;
        }

        private void SliderSpRate_DragStarted(object sender, DragStartedEventArgs e)
        {
            viewModel.SpRateChanging = true;
        }

        private void SliderSpRate_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            viewModel.DoDetailedMatching();
            viewModel.SpRateChanging = false;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            viewModel.ReleaseResource();
            // Tag is the only difference between saving and closing: true here, false in
            // btnClose_Click.
            Tag = true;
            Utilities.Utilities.CloseWindow(this);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            viewModel.ReleaseResource();
            Tag = false;
            Utilities.Utilities.CloseWindow(this);
        }
    }
}
