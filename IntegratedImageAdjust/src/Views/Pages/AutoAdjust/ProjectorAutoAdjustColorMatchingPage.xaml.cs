/*
 * Drives the projector color-matching step. It wires a newly built view model and adjust panel
 * together, shows that panel inside the shared geometry page, and prepares the exposure area. It
 * then routes the exposure button either to an automatic exposure run or to a reused camera-image
 * page for manual setup. A flag lets the next load skip re-reading camera settings, so the manual
 * setup values survive the return trip.
 */
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Pages.Camera;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ComboBox = System.Windows.Controls.ComboBox;
using MessageBox = LorviZa.Views.Windows.MessageBoxWindow;

namespace LorviZa.Views.Pages.AutoAdjust
{
    /// <summary>
    /// ProjectorAutoAdjustColorMatchingPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorAutoAdjustColorMatchingPage : Wpf.Ui.Controls.UiPage
    {
        private ProjectorAutoAdjustColorMatchingViewModel _viewModel;

        private ImagesPage? _manualCamSetupPage = null;

        private ProjectorContentsAdjustPanel _adjustPanel;

        /// <summary>
        /// Only consulted and cleared in Page_Loaded, so setting it affects exactly the next load.
        /// </summary>
        private bool _isFromImagesPage = false;

        public bool IsFromImagesPage
        {
            get => _isFromImagesPage;
            set => _isFromImagesPage = value;
        }

        public ProjectorAutoAdjustColorMatchingPage()
        {

            // The view model is assigned to DataContext before InitializeComponent, so XAML
            // bindings resolve against it as they are created.
            _viewModel = new();

            _adjustPanel = new();

            DataContext = _viewModel;
            InitializeComponent();

        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.AdjustPanel = _adjustPanel;

            // When true, the camera settings are not re-read from the previous step, keeping
            // whatever was set while away. The flag is then reset so later loads read them again.
            if (!_isFromImagesPage)
                _viewModel.GetCameraSettingFromPre();
            _isFromImagesPage = false;

            // MakeExposureInfoArea runs inside the progress dialog, so the page waits behind it
            // until the area is built.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                _viewModel.MakeExposureInfoArea();
            }, "");

            // The panel is shown only when both the contents root panel and the geometry page
            // resolve as services.
            if (App.GetService<ContentsRootPanel>() is {} contentsRootPanel)
            {
                if (App.GetService<GeomtryPage>() is { } geometerPage)
                {
                    geometerPage.ShowPanel(_adjustPanel);
                }
            }

            // The user's checkbox choice is stored, so once ticked this notification is skipped on
            // later loads.
            if (!_viewModel.IsNotShowAgainColorMatchingNotification)
            {
                SettingChangesNotificationSkipMsg win = new SettingChangesNotificationSkipMsg();
                win.ShowDialog();
                _viewModel.IsNotShowAgainColorMatchingNotification = win.TipMessageCheckBox.IsChecked.GetValueOrDefault();
            }

        }

        private void Exposure_Click(object sender, RoutedEventArgs e)
        {
            // The string "1" selects automatic exposure; any other camera value opens the manual
            // camera setup page.
            if ("1".Equals(_viewModel.SelectValue))
            {
                _viewModel.DoAutoExposure(); 
            }
            else
            {
                // The setup page is created once and reused, so its Type and return target are set
                // only on first use. Camera and object IDs are refreshed on every click.
                if (_manualCamSetupPage == null)
                {
                    _manualCamSetupPage = new ImagesPage();
                    _manualCamSetupPage.Type = 4;
                    _manualCamSetupPage.BackToPage = this;
                }
                _manualCamSetupPage._vm.CameraID = _viewModel.SelectValue;
                _manualCamSetupPage._vm.IsLiveMode = false;
                _manualCamSetupPage._vm.ObjectId = _viewModel.ObjectId;
                _manualCamSetupPage._vm.ContentAreaID = _viewModel.ObjectId;

                _manualCamSetupPage._vm.UpdateShowData();

                // Re-syncs the view model's selection from the camera combo box before leaving the
                // page.
                _viewModel.SelectValue = ComCamera.SelectedValue.ToString();

                NavigationService.Navigate(_manualCamSetupPage);
            }
            // Runs on both branches.
            _viewModel.IsLastEnabled = false;
        }

    }

}
