/*
 * Runs the black-level step of auto adjustment. On each load it enables the auto-adjust navigation
 * items and runs a capture sequence inside a progress dialog: it projects a white pattern and
 * captures it once, then projects black and captures again, with fixed waits. It then fills the
 * history grid, downloading default images when the history is empty, and shows the masking panel.
 * It also listens for mask-upload messages until the page unloads. The exposure button either runs
 * automatic setup against the live camera, or disables the navigation items and moves to a reused
 * manual camera page.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Views.Windows;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static LorviZa.Controls.CubicBezierPolygon;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// Interaction logic for ContentsBlackLevelPanel.xaml
    /// </summary>
    public partial class ContentsBlackLevelPanel : Page
    {
        /// <summary>
        /// Page view model. It receives the masking panel and that panel's view model before it is
        /// bound as DataContext.
        /// </summary>
        private ContentsBlackLevelPanelViewModel _vm;

        /// <summary>
        /// Created for the black-level page with its mask off. showCamera(false) displays it, and
        /// UploadMask renders from it.
        /// </summary>
        private ContentsMaskingAdjustPanel maskingAdjustPanel;

        /// <summary>
        /// Fetched from the service container the first time live mode is needed, then kept so that
        /// showCamera(false) can stop its live stream.
        /// </summary>
        private CameraSettingsGraph graphPanel;

        // 画面遷移元を確認し、遷移元がImagesPageならtrueに設定
        private bool _isFromImagesPage = false;

        /// <summary>
        /// Read once per load, then set back to false inside the capture action, so only the next
        /// load after it is set skips GetCameraSettingFromPre.
        /// </summary>
        public bool IsFromImagesPage
        {
            get => _isFromImagesPage;
            set => _isFromImagesPage = value;
        }


        /// <summary>
        /// Built on the first manual exposure click and reused for every later click.
        /// </summary>
        private Views.Pages.Camera.ImagesPage? _manualCamSetupPage;


        //Setup3Dモデルのときに指定するカメラのID
        private string cameraId = string.Empty;
        /// <summary>
        /// Cleared after the white capture so later loads skip it, and set again in Page_Unloaded
        /// unless the auto-adjust index is 2.
        /// </summary>
        private bool needShotWhiteGeo = true;

        /// <summary>
        /// マスクの枠線に使用する色
        /// </summary>
        SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(3, 165, 217));

        /// <summary>
        /// マスクの枠線の太さ
        /// </summary>
        double m_borderThickness = 2;

        /// <summary>
        /// ConstructorBlackLevel
        /// </summary>
        public ContentsBlackLevelPanel()
        {
            // The mask starts off here; Page_Loaded turns it on only in mask calculation mode.
            maskingAdjustPanel = new ContentsMaskingAdjustPanel(AddShapeUIType.BlackLevelPage);
            maskingAdjustPanel.SetMask(false);
            _vm = new ContentsBlackLevelPanelViewModel();
            _vm._previewVM = maskingAdjustPanel.m_ViewModel;
            _vm._maskingView = maskingAdjustPanel;
            //Imagesから遷移するときに使用
            _manualCamSetupPage = null;
            InitializeComponent();
            this.DataContext = _vm;
        }


        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            int iRet = 0;

            // A null panel just skips enabling; Exposure_Click disables these same three flags
            // before going to manual setup.
            ContentsAutoAdjustPanel? panel = App.GetService<RightFloatingWindow>()?.WorkAreaRight.Content as ContentsAutoAdjustPanel;
            if (panel != null)
            {
                panel._viewModel.AutoGeoBlendingEnable = true;
                panel._viewModel.AutoMaskingEnable = true;
                panel._viewModel.CanExitAutoAdjust = true;
            }

            ProgressBarWindow.ShowDialog(null, () =>
            {
                // コンテンツを取得して、カメラ情報を取得
                ContentsOutlineObject? contentsOutlineObject = MasterDataManager.Default.GetObject(_vm.ObjectId) as ContentsOutlineObject;
                // The camera comes from the first camera layout entry only. When no controller is
                // found, ctlCamera is null and both Capture calls are skipped.
                CameraController? ctlCamera = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, contentsOutlineObject?.CamLayoutInfo.CamLayoutList[0].CameraID) as CameraController;
                // For example, workspace "W" and object "C1" give "W\C1\testK\Cam001".
                string workfolder = string.Format("{0}\\{1}\\testK\\Cam001", ProjectManager.GetInstance().GetWorkspace(), contentsOutlineObject?.ObjId);
                // Unless returning from the Images page, camera settings are pulled from the
                // earlier step.
                if (!_isFromImagesPage)
                {
                    _vm.GetCameraSettingFromPre();
                }

                _isFromImagesPage = false;
                // 作業フォルダを作成
                System.IO.Directory.CreateDirectory(workfolder);

                // 測定用の映像を出力する
                _vm.AutoAdjustVm.SetAllFmpOutputSettingOff();

                if (needShotWhiteGeo == true)
                {
                    // 白画像を投影して、撮影する
                    _vm.AutoAdjustVm.SwitchExposureSetting(true);
                    _vm.AutoAdjustVm.AllFmpSetWhiteTestPattern();
                    _vm.AutoAdjustVm.SetAllFmpOutputSettingGeoOn();

                    // 2秒待つ
                    System.Threading.Thread.Sleep(2000);

                    string strImagePath = string.Format("{0}\\white_geo.jpg", workfolder);
                    ctlCamera?.Capture(strImagePath);

                    // 白画像を撮影後に、3秒待つ
                    System.Threading.Thread.Sleep(3000);

                    needShotWhiteGeo = false;
                }
                // 黒画像を投影して、撮影する
                _vm.AutoAdjustVm.AllFmpSetBlackTestPattern();
                // The complement of Exposure selects every other restore flag, so the saved
                // pre-auto-adjust settings come back without touching exposure.
                var restoreFlg = RestoreSettingType.Exposure;
                restoreFlg = ~restoreFlg;
                _vm.AutoAdjustVm.RestoreAllFmpOutputSetting(ProjectManager.GetInstance().BeforeAutoAdjustFmpSettings, restoreFlg);
                // A return of 0 is mirrored by turning the view model's auto-correction flag off;
                // any other value leaves that flag unchanged.
                iRet = _vm.AutoAdjustVm.SetAllFmpBlackLevelOnOff(false);
                if (iRet == 0)
                {
                    _vm.AutoCorrectionOnoff = false;
                }

                // Exposure is switched on for the white capture and off here for the black one;
                // Page_Unloaded switches it back on.
                _vm.AutoAdjustVm.SwitchExposureSetting(false);

                // 2秒待つ
                System.Threading.Thread.Sleep(2000);

                // The black capture sits one level above the white one, for example
                // "W\C1\blackLevel_capture.png".
                String strWorkFolder = System.String.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contentsOutlineObject?.ObjId);
                System.IO.Directory.CreateDirectory(strWorkFolder);
                String strImagePath1 = System.String.Format("{0}\\blackLevel_capture.png", strWorkFolder);
                ctlCamera?.Capture(strImagePath1);
            });

            // The grid is cleared and refilled from history. If it stays empty, default images are
            // downloaded and, on success, saved as an OK result with latest data 0, then the grid
            // is refreshed again.
            _vm.BaseWorkPath = _vm.AutoAdjustVm.GetWorkFolder();
            _vm.DataGridItemSource.Clear();
            _vm.RefreshHistoryView();

            if (_vm.DataGridItemSource.Count == 0)
            {
                // ダウンロード：黒全面プロジェクタ数x2枚のデフォルト静止画
                iRet = _vm.AutoAdjustVm.DownloadAllFmpDefaultImg(_vm.BaseWorkPath);
                if (iRet == 0)
                {
                    _vm.AutoAdjustVm.SaveHistory(AdjustResultTypes.AutoAdjustOK);
                    _vm.SaveLatestData(0);
                }
            }
            _vm.RefreshHistoryView();

            // Stops any live stream and shows the masking panel with its toolbar set for the
            // current calculation mode.
            showCamera(false);
            if (_vm.CalculationAreaValue == CalculationAreaType.Mask)
            {
                _vm._maskingView.SetMask(true);
                // In mask mode the stored polygon is selected as well as the mask being enabled.
                _vm._maskingView.SetMaskSelected(_vm._polygonGuid, true, false, 1, false);
            }
            else
            {
                _vm._maskingView.SetMask(false);
            }

            // Registration happens on every load and is paired with the Unregister in
            // Page_Unloaded. The messenger rejects a second registration of the same recipient and
            // token, so the next load depends on that Unregister.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.BlcakLevelMaskUpload, (o, m) =>
            {
                UploadMask();
            });
        }

        /// <summary>
        /// Hides the camera image while the mask is uploaded and then restores its previous
        /// visibility. It uses the flip settings, the border style fields and the cameraId last set
        /// by showCamera.
        /// </summary>
        private void UploadMask()
        {
            var curVisibility = maskingAdjustPanel.cameraImage.Visibility;
            maskingAdjustPanel.cameraImage.Visibility = Visibility.Hidden;
            Utilities.Utilities.UploadMask(maskingAdjustPanel, maskingAdjustPanel.m_ViewModel.FlipX, maskingAdjustPanel.m_ViewModel.FlipY, m_borderThickness, m_BorderColorBrush, cameraId, _vm.ObjectId, AddShapeUIType.BlackLevelPage);
            maskingAdjustPanel.cameraImage.Visibility = curVisibility;
        }

        /// <summary>
        /// With true, shows the camera settings graph and starts its live stream; with false, stops
        /// any live stream and shows the masking panel. If the content object is missing, it logs
        /// and does nothing.
        /// </summary>
        private void showCamera(bool isLive)
        {
            ContentsOutlineObject? contentArea = MasterDataManager.Default.GetObject(_vm.ObjectId) as ContentsOutlineObject;
            try
            {
                if (contentArea == null)
                {
                    DebugInfo.GetLocation();
                    string message = DebugInfo.FormatMessage("contentArea is null");
                    throw new InvalidOperationException(message);
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            if (isLive)
            {
                //コンテンツにカメラが紐づいているか
                if (contentArea.CamLayoutInfo.CamLayoutList.Count > 0 && !string.IsNullOrEmpty(contentArea.CamLayoutInfo.CamLayoutList[0].CameraID))
                {
                    CameraObject? cameraInfo = MasterDataManager.Default.GetObject(contentArea.CamLayoutInfo.CamLayoutList[0].CameraID) as CameraObject;

                    GeomtryPage? geomtryPage = App.GetService<GeomtryPage>();
                    if (graphPanel == null)
                    {
                        graphPanel = App.GetService<CameraSettingsGraph>();
                    }

                    if (geomtryPage != null && graphPanel != null && cameraInfo != null)
                    {

                        cameraId = cameraInfo.ObjId;
                        geomtryPage.ShowPanel(graphPanel);
                        graphPanel.ObjectId = (cameraInfo.ObjId);
                        // The flag passed is true only for GiGE cameras.
                        graphPanel.StartLive(cameraInfo.CameraInfo.DeviceType == Model.CameraTypes.GiGE);
                    }
                    else
                    {
                        // This block only logs which of the three lookups was null; nothing is
                        // shown.
                        try
                        {
                            if (geomtryPage == null)
                            {
                                DebugInfo.GetLocation();
                                string message = DebugInfo.FormatMessage("geomtryPage is null");
                                throw new InvalidOperationException(message);
                            }

                            if (graphPanel == null)
                            {
                                DebugInfo.GetLocation();
                                string message = DebugInfo.FormatMessage("graphPanel is null");
                                throw new InvalidOperationException(message);
                            }

                            if (cameraInfo == null)
                            {
                                DebugInfo.GetLocation();
                                string message = DebugInfo.FormatMessage("cameraInfo is null");
                                throw new InvalidOperationException(message);
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
            }
            else
            {
                if (graphPanel != null)
                {
                    graphPanel.StopLive();
                }
                string castNum = string.Empty;
                if (_vm != null)
                {
                    castNum = _vm.ObjectId;
                    // The mask toolbar is visible only in mask calculation mode, and the context
                    // menu is always off here.
                    if (_vm.CalculationAreaValue == CalculationAreaType.Mask)
                    {
                        maskingAdjustPanel.m_ViewModel.ToolbarVisible = "Visible";
                    }
                    else
                    {
                        maskingAdjustPanel.m_ViewModel.ToolbarVisible = "Hidden";
                    }

                    maskingAdjustPanel.m_ViewModel.HasContextMenu = false;

                    // 3D content and an empty object ID leave the panel unchanged in this branch.
                    if (!string.IsNullOrEmpty(castNum) && !contentArea.Is3DObject)
                    {
                        GeomtryPage? geomtryPage = App.GetService<GeomtryPage>();
                        if (geomtryPage != null)
                        {
                            geomtryPage.ShowPanel(maskingAdjustPanel);
                            // コンテンツにカメラが紐づいているか
                            if (contentArea.CamLayoutInfo.CamLayoutList.Count > 0 && !string.IsNullOrEmpty(contentArea.CamLayoutInfo.CamLayoutList[0].CameraID))
                            {
                                CameraObject? cameraInfo = MasterDataManager.Default.GetObject(contentArea.CamLayoutInfo.CamLayoutList[0].CameraID) as CameraObject;
                                if (cameraInfo != null)
                                {
                                    // cameraId is stored here so that UploadMask sends the same
                                    // camera.
                                    maskingAdjustPanel.SetObjectId(castNum, cameraInfo.ObjId, false);
                                    cameraId = cameraInfo.ObjId;
                                }
                                else
                                {
                                    try
                                    {
                                        DebugInfo.GetLocation();
                                        string message = DebugInfo.FormatMessage("cameraInfo is null");
                                        throw new InvalidOperationException(message);
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        LogUtils.Error(ex);
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // カレントページ取得
            ContentsAutoAdjustPanel? panel = App.GetService<RightFloatingWindow>()?.WorkAreaRight.Content as ContentsAutoAdjustPanel;
            // When the auto-adjust index is 2, the flag is left false, so the next load keeps the
            // earlier white capture.
            if (panel != null && panel._viewModel.ShowContentsIndex != 2)
            {
                needShotWhiteGeo = true;
            }

            // 露出状態を解除する
            _vm.AutoAdjustVm.SwitchExposureSetting(true);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlcakLevelMaskUpload);
        }

        /// <summary>
        /// Automatic mode runs AutoSetup between live and mask views. Manual mode moves to the
        /// Images page. In both cases the save button ends up disabled.
        /// </summary>
        private void Exposure_Click(object sender, RoutedEventArgs e)
        {
            // チェック判定
            if (_vm.IsAutomaticChecked)
            {
                showCamera(true);

                // min/max取得
                _vm.AutoSetup(null);

                showCamera(false);
            }
            else
            {
                // カメラのパラメーターを反映する
                if (_manualCamSetupPage == null)
                {
                    // _manualCamSetupPage 初期化（黒設定からの遷移のため、撮影ボタンを非表示とする、キャプチャデータの初期化）
                    _manualCamSetupPage = new Views.Pages.Camera.ImagesPage();
                    // Type 1 marks the black-level setup, and BackToPage lets that page return to
                    // this instance.
                    _manualCamSetupPage.Type = 1;   // 黒設定
                    _manualCamSetupPage.BackToPage = this;
                    _manualCamSetupPage._vm.IsLiveMode = false;
                    _manualCamSetupPage._vm.UpdateShowData();
                }

                ContentsAutoAdjustPanel? panel = App.GetService<RightFloatingWindow>()?.WorkAreaRight.Content as ContentsAutoAdjustPanel;
                if (panel != null)
                {
                    // These stay disabled until Page_Loaded enables them again.
                    panel._viewModel.AutoGeoBlendingEnable = false;
                    panel._viewModel.AutoMaskingEnable = false;
                    panel._viewModel.CanExitAutoAdjust = false;
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        string message = DebugInfo.FormatMessage("panel is null");
                        throw new InvalidOperationException(message);
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }

                this.NavigationService.Navigate(_manualCamSetupPage);

                // Set right after the navigation request, in manual mode only.
                _vm.IsExposureDone = true;
            }

            // 調整データ保存ボタンを無効にする
            _vm.IsLastEnabled = false;
        }

    }
}
