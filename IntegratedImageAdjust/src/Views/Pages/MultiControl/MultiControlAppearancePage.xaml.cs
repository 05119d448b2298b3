/*
 * Backs an appearance settings page. The constructor creates the view model, makes it the data
 * context and hands it four callbacks that blank the text of the color, mesh, view-type and
 * brightness controls, so the view model can clear what a control shows. Each control's Loaded
 * event then asks the view model to load its value, and the reset button asks it to restore
 * defaults.
 */
using LorviZa.Controls;
using LorviZa.ViewModels.MultiControl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.MultiControl
{
    /// <summary>
    /// MultiControlAppearancePage.xaml
    /// </summary>
    public partial class MultiControlAppearancePage : UiPage, IDisposable
    {
        private MultiControlAppearancePageViewModel? _vm;

        public MultiControlAppearancePage()
        {
            _vm = new MultiControlAppearancePageViewModel();
            this.DataContext = _vm;

            // The callbacks are wired before InitializeComponent, but they touch named controls
            // that InitializeComponent creates, so the view model must not call them before that
            // line has run.
            _vm.ColorValue = ColorValueNull;
            _vm.MeshValue = MeshValueNull;
            _vm.ViewTypeValue = ViewTypeValueNull;
            _vm.BrightnessValue = BrightnessValueNull;
            InitializeComponent();
        }

        private void ColorValueNull()
        {
            // Setting Text to null empties the displayed text of the combo box.
            this.ComboColor.Text = null;
        }

        private void MeshValueNull()
        {
            this.ComboMesh.Text = null;
        }

        private void ViewTypeValueNull()
        {
            this.ComboViewType.Text = null;
        }

        private void BrightnessValueNull()
        {
            this.PjBrightness.Text = null;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// 将外观选项值恢复默认值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppearanceReset_Click(object sender, RoutedEventArgs e)
        {
            if (_vm != null)
            {
                _vm.Appearance_Reset();
            }
        }

        /// <summary>
        /// Loaded can fire again whenever the control re-enters the visual tree, so each of these
        /// handlers may reload its value more than once.
        /// </summary>
        private void ComboColor_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_vm != null)
            {
                _vm.LoadColorValue();
            }
        }

        private void ComboMesh_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_vm != null)
            {
                _vm.loadMeshValue();
            }
        }

        private void ComboViewType_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_vm != null)
            {
                _vm.loadViewTypeValue();
            }
        }

        private void PjBrightness_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_vm != null)
            {
                _vm.loadBrightnessValue();
            }
        }
    }
}
