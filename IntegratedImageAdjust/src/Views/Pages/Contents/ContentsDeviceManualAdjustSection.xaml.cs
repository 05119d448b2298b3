/*
 * Code-behind for the manual adjust section: it creates its own view model and binds it as
 * DataContext, and its mouse handlers pass user actions to that view model. A press on the
 * content, the layout or a rotation slider first calls the matching top-visual-shape method and
 * then records the old rotation data. Slider drags clear isUpload on press and set it again on
 * release. When the page loads, a lazily created ContentsRootPanel is shown in the GeomtryPage
 * service, and pressing Enter in a NumberBox moves focus to that panel.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.Contents;
using System;
using System.Windows;
using System.Windows.Input;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// User Controlデバイス手動調整Sectionコントロール
    /// </summary>
    public partial class ContentsDeviceManualAdjustSection : UiPage, IDisposable
    {
        /// <summary>
        /// User Controlデバイス手動調整Sectionコントロール
        /// </summary>
        private ContentsDeviceManualAdjustSectionViewModel _viewModel = new();

        /// <summary>
        /// Created on the first Loaded and reused on later loads; it also takes focus on Enter, and
        /// stays null when no GeomtryPage service was returned.
        /// </summary>
        private ContentsRootPanel? contentsRootPanel;

        public ContentsDeviceManualAdjustSection()
        {
            // The DataContext is set before InitializeComponent, so bindings built from the XAML
            // resolve against _viewModel at once.
            DataContext = _viewModel;
            InitializeComponent();
        }

        public void Dispose()
        {
            // Only detaches the bindings; _viewModel stays referenced by this field.
            DataContext = null;
        }

        /// <summary>
        /// 左ボタンタッチ（view)
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void BaseContents_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The shape is brought to the top before the old rotation is read, the same order the
            // rotation slider press uses.
            _viewModel.SetGridBaseContentsToTopVisualShape();
            _viewModel.GetBaseContentsRotationOldData();
        }
        /// <summary>
        /// 左ボタンタッチ（visual layout)
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void PjLayout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Passes the target that is currently selected, so the shape raised matches the
            // rotation data captured next.
            _viewModel.SetGridPjLayoutToTopVisualShape(_viewModel.TargetSelectValue);
            _viewModel.GetTargetRotationOldData();
        }

        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            var geometryPage = App.GetService<GeomtryPage>();
            if (geometryPage != null){
                // Reuses the existing panel, so reloading the page does not build a second one.
                if (contentsRootPanel == null)
                {
                    contentsRootPanel = new ContentsRootPanel();
                }
                geometryPage.ShowPanel(contentsRootPanel);
            }
        }

        private void RotationSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // isUpload stays false for the whole drag and is set back to true only in the matching
            // mouse-up handler.
            _viewModel.isUpload = false;
            _viewModel.SetGridBaseContentsToTopVisualShape();
            _viewModel.GetBaseContentsRotationOldData();
        }

        private void RotationSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _viewModel.isUpload = true;
            // The notification uses this handler's name as the property name, not a real property,
            // which marks the end of the drag.
            _viewModel.OnPropertyChanged("RotationSlider_PreviewMouseLeftButtonUp");
        }

        private void TargetRotationSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _viewModel.isUpload = false;
            _viewModel.SetGridPjLayoutToTopVisualShape(_viewModel.TargetSelectValue);
            _viewModel.GetTargetRotationOldData();
        }

        private void TargetRotationSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _viewModel.isUpload = true;
            _viewModel.OnPropertyChanged("TargetRotationSlider_PreviewMouseLeftButtonUp");
        }

        private void cmbTarget_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the old rotation is captured here, with no top-shape step, before the combo box
            // can change the target.
            _viewModel.GetTargetRotationOldData();
        }

        private void NumberBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus away from the NumberBox to the root panel, and setting Handled
            // stops further routing of the key.
            if(e.Key == Key.Enter)
            {
                if (contentsRootPanel != null)
                {
                    contentsRootPanel.Focus();
                }
                e.Handled = true;
            }
        }

    }
}
