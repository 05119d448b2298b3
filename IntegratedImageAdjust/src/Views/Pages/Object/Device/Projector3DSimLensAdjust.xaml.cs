/*
 * Code-behind for a lens adjustment page that creates its own view model, binds it as the data
 * context, and forwards page load, unload and the two reset button clicks to it.
 */
using LorviZa.ViewModels.Pages.Object.Device;
using System;
using System.Windows;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Interaction logic for Projector3DSimLensAdjust.xaml
    /// </summary>
    public partial class Projector3DSimLensAdjust : UiPage, IDisposable
    {
        private Projector3DSimLensAdjustViewModel _vm;

        public Projector3DSimLensAdjust()
        {
            // The DataContext is set before InitializeComponent, so the XAML bindings find the
            // view model as soon as they are created.
            _vm = new Projector3DSimLensAdjustViewModel();
            DataContext = _vm;
            InitializeComponent();
        }

        /// <summary>
        /// Dispose objects
        /// </summary>
        public void Dispose()
        {
        }

        #region Common

        /// <summary>
        /// Load and unload are paired: the view model's Loaded and Unloaded run whenever the page
        /// enters or leaves the visual tree.
        /// </summary>
        private void LensAdjust_Loaded(object sender, RoutedEventArgs e)
        {
            _vm?.Loaded();
        }

        private void LensShiftReset_Click(object sender, RoutedEventArgs e)
        {
            _vm?.LensShiftReset();
        }

        private void LensZoomReset_Click(object sender, RoutedEventArgs e)
        {
            _vm?.LensZoomReset();
        }

        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            _vm?.Unloaded();
        }

        #endregion
    }
}
