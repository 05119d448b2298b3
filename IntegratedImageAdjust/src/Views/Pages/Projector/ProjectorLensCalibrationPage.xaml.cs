/*
 * Page that creates its ProjectorLensCalibrationPageViewModel before InitializeComponent, sets it
 * as DataContext afterwards and exposes it through the public _vm field.
 */
using LorviZa.ViewModels.Projector;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Mvvm.Contracts;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorLensCalibrationPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorLensCalibrationPage : Page
    {
        public ProjectorLensCalibrationPageViewModel _vm;
        public ProjectorLensCalibrationPage()
        {
            _vm = new ProjectorLensCalibrationPageViewModel();
            InitializeComponent();
            DataContext = _vm;
        }
        /// <summary>
        /// The close button closes the window hosting this page through the shared CloseWindow
        /// utility.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }
    }

}
