/*
 * Sets up a colour-matching page that owns a view model and an adjust panel. On load,
 * MakeExposureInfoArea runs inside a progress dialog, and the panel is shown in the geometry page
 * and given the object ID and first camera ID. A notification dialog follows until the user ticks
 * its checkbox. The exposure button runs automatic exposure when the selected value is "1".
 * Otherwise it opens a reused manual camera setup page, filled with the current selection, that
 * returns here.
 */
using System;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using LorviZa.Views.Pages.Camera;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Navigation;

using RotateTransform = System.Windows.Media.RotateTransform;


namespace LorviZa.Views.Pages.AutoAdjust
{
    /// <summary>
    /// AutoAdjustColorMatchingPage.xaml の相互作用ロジック
    /// </summary>
    public partial class AutoAdjustColorMatchingPage : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Created in the constructor and kept for the page's lifetime, so every Loaded event works
        /// on the same view model and panel.
        /// </summary>
        private AutoAdjustColorMatchingViewModel _viewModel;
        /// <summary>
        /// Null until the first manual exposure request, then reused for later requests.
        /// </summary>
        private ImagesPage _manualCamSetupPage;
        private AutoAdjustColorMatchingPanel _adjustPanel;
        public AutoAdjustColorMatchingPage()
        {
            // Set Properties
            _viewModel = new AutoAdjustColorMatchingViewModel();
            _adjustPanel = new AutoAdjustColorMatchingPanel();
            // DataContext is assigned before InitializeComponent, so bindings in the markup
            // resolve against the view model.
            DataContext = _viewModel;

            InitializeComponent();
        }

        /// <summary>
        /// Handles the Loaded event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model gets the panel before MakeExposureInfoArea runs.
            _viewModel.AdjustPanel = _adjustPanel;
            ProgressBarWindow.ShowDialog(null, () =>
            {
                _viewModel.MakeExposureInfoArea();
            });

            // 参照対比表示領域
            var content = App.GetService<ContentsRootPanel>();
            if (content != null)
            {
                GeomtryPage geoPage = App.GetService<GeomtryPage>();
                if (geoPage != null)
                {
                    geoPage.ShowPanel(_adjustPanel);
                    if (_viewModel.Contents != null)
                    {
                        // This needs at least one camera layout entry, and only the first entry's
                        // camera ID is passed. The panel is shown even when Contents is null, but
                        // then gets no IDs.
                        _adjustPanel.SetObjectId(_viewModel.ObjectId, _viewModel.Contents.CamLayoutInfo.CamLayoutList[0].CameraID);
                    }
                }
            }
            if (!_viewModel.IsNotShowAgainColorMatchingNotification)
            {
                // 取込みによる該当エリアの設定変更をすべて通知するメッセージ
                SettingChangesNotificationSkipMsg window = new SettingChangesNotificationSkipMsg();
                // ShowDialog blocks until the window closes, so the checkbox is read afterwards.
                window.ShowDialog();
                // An indeterminate (null) checkbox counts as false, so the notification appears
                // again on the next load.
                _viewModel.IsNotShowAgainColorMatchingNotification = window.TipMessageCheckBox.IsChecked ?? false;
            }
        }

        /// <summary>
        /// Handles the Click event of the Exposure control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Exposure_Click(object sender, RoutedEventArgs e)
        {
            if ("1".Equals(_viewModel.SelectValue))
            {
                _viewModel.DoAutoExposure();
            }
            else
            {
                // マニュアル_露光調整
                if (_manualCamSetupPage == null)
                {
                    // The page type and back target are set only when the page is first created.
                    _manualCamSetupPage = new ImagesPage();
                    _manualCamSetupPage.Type = 4;   // manual exposure, as ProjectorAutoAdjustColorMatchingPage passes
                    _manualCamSetupPage.BackToPage = this;
                }

                // The properties below are refreshed on every request, because the cached page may
                // still hold values from an earlier camera.
                _manualCamSetupPage._vm.CameraID = _viewModel.SelectValue;
                _manualCamSetupPage._vm.IsLiveMode = false;
                _manualCamSetupPage._vm.ObjectId = _viewModel.ObjectId;
                // ContentAreaID is filled with the same ObjectId value.
                _manualCamSetupPage._vm.ContentAreaID = _viewModel.ObjectId;


                // This runs after the IDs and live-mode flag are set, so it reads the new values.
                _manualCamSetupPage._vm.UpdateShowData();
                // ページに戻ったとき、カメラのコンボ値を維持する。
                _viewModel.SelectValue = ComCamera.SelectedValue.ToString();
                this.NavigationService.Navigate(_manualCamSetupPage); ;
            }
        }
    }
}
