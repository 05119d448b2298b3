/*
 * Code-behind for a WPF page that drives black-level adjustment of a contents area. It captures
 * one image per laid-out camera, runs automatic or manual exposure setup and detection through the
 * page's view model, and feeds the resulting image paths into one of two adjustment panels. Every
 * method picks the panel by the contents area's FreeShapeSaveIn: a value above zero uses
 * _blackLevelAdjustPanel, otherwise adjustPanel. Page_Unloaded and Page_Loaded share the needShot
 * flag: leaving the page while the right-hand auto-adjust panel shows another view arms a fresh
 * black capture, and the next load performs it and then clears the flag.
 */
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Camera;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using log4net;
using System.Windows.Media;
using static LorviZa.Controller.ProjectManager;
using Wpf.Ui.Controls;
using LorviZa.Model;
using CommunityToolkit.Mvvm.Messaging;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// ProjectorContentsBlackLevelPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorContentsBlackLevelPanel : Page
    {
        /// <summary>
        /// View model created with the page; its ObjectId names the contents area that every
        /// handler looks up again from MasterDataManager, so a stale or unknown id makes
        /// Page_Loaded return early and the other handlers fall back to the non-free-shape panel.
        /// </summary>
        private readonly ProjectorContentsBlackLevelPanelViewModel _vm = new();

        /// <summary>
        /// Polygons drawn on the free-shape panel, keyed by GUID. It has no initializer, so it must
        /// be assigned before TargetAreaCbx_SelectionChanged runs for a free-shape area.
        /// </summary>
        public Dictionary<string, CubicBezierPolygon> PolygonList { get; set; }
        private readonly SolidColorBrush m_BorderColorBrush = new();

        /// <summary>
        /// Read once when the page is constructed, so later changes to the application setting do
        /// not reach this instance.
        /// </summary>
        double m_borderThickness = ApplicationSettings.Instance.BorderThickness4x3;

        private string cameraId;//背景プレビュープレビューカメラ
        private CameraSettingsGraph graphPanel;
        private ContentsMaskingAdjustPanel maskingAdjustPanel;

        //黒レベル調整戻りフラグ
        private bool needShot = false;

        /// <summary>
        /// Panel that receives capture results when the contents area is not free-shape. It is
        /// dereferenced without a null check in Page_Loaded, Exposure_Click and
        /// ShowCenterViewImage, so it must be set before those run for such an area.
        /// </summary>
        public ProjectorContentsAdjustPanel adjustPanel;

        /// <summary>
        /// Free-shape counterpart of adjustPanel, used when FreeShapeSaveIn is above zero. It must
        /// likewise be set before any handler touches a free-shape area, including
        /// TargetAreaCbx_SelectionChanged.
        /// </summary>
        public ProjectorContentsBlackLevelAdjustPanel _blackLevelAdjustPanel;

        /// <summary>
        /// Used only by Detection_Click to switch projector outputs off around detection and to put
        /// them back afterwards.
        /// </summary>
        private AutoGeoEdgeblendingController _autoGeoBlendController = new();

        /// <summary>
        /// Per-object saved output settings. Detection_Click replaces this map with an empty one,
        /// lets SetNXOutputSettingOff fill it, then hands the same map to RestoreNXOutputSetting.
        /// </summary>
        private Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> oldSettings;

        /// <summary>
        /// Key of the single target-area polygon. It is used both as the UI element id on the
        /// free-shape panel and as the key in PolygonList.
        /// </summary>
        public string _polygonGuid;

        /// <summary>
        /// カメラ設定カメラオブジェクト
        /// </summary>
        private ImagesPage _manualCamSetupPage = null;

        public ProjectorContentsBlackLevelPanel()
        {
            InitializeComponent();
        }

        #region Event handling

        /// <summary>
        /// ページロードイベント処理
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Resolve the contents area first; without it there is no camera layout to capture and
            // no panel choice to make, so the whole load is skipped, including showing a panel in
            // GeomtryPage.
            ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(_vm.ObjectId) as ContentsOutlineObject;
            if (contentArea == null)
            {
                return;
            }
            // All capture work runs inside the progress dialog action. Collection edits inside it
            // go through Dispatcher.Invoke, which runs them on the application's UI thread and
            // waits for them to finish before the loop continues.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // Normal entry, rather than a return from the manual camera page. Here outputs are
                // turned off on every load, and the cameras are captured only when Page_Unloaded
                // armed needShot.
                if (_vm.isBlackLevelToImagePageBack == false)
                {
                    _vm.AutoAdjustVm.SetAllFmpOutputSettingOff();
                    if (needShot)
                    {
                        // Armed capture sequence. Show a black test pattern, restore only the
                        // listed setting groups from the pre-auto-adjust snapshot, and switch
                        // exposure off. Then wait 2000 ms before the first capture, so it follows
                        // these calls by at least that long.
                        _vm.AutoAdjustVm.AllFmpSetBlackTestPattern();
                        _vm.AutoAdjustVm.RestoreAllFmpOutputSetting(ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings,
                            RestoreSettingType.BackgroundImage
                            | RestoreSettingType.LocalDimming
                            | RestoreSettingType.HighlightEnhancingExposure
                            | RestoreSettingType.GammaConnectiong);

                        _vm.AutoAdjustVm.SwitchExposureSetting(false);
                        Thread.Sleep(2000);
                        // The old results are dropped before the loop adds fresh ones. The
                        // exception is a free-shape area with TargetAreaIdx 1: its list is kept,
                        // because the loop below only updates the paths of existing entries in
                        // that case.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (contentArea.FreeShapeSaveIn > 0)//自由形状
                            {
                                if (_vm.TargetAreaIdx != 1)
                                    _blackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Clear();
                            }
                            else
                            {
                                adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Clear();
                            }
                        }));

                        // One capture per camera layout entry, numbered from 1. A missing
                        // controller or camera object is logged and skipped for that step, and the
                        // loop carries on with the next entry.
                        for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                        {


                            var item = contentArea.CamLayoutInfo.CamLayoutList[i];

                            CameraController cameraController =
                                ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, item.CameraID) as CameraController;

                            // Builds Workspace\ObjId\testK\CamNNN with a three-digit, 1-based
                            // index. For example, workspace W, area 5 and the third layout entry
                            // (i = 2) give W\5\testK\Cam003. CreateDirectory does nothing when the
                            // folder already exists.
                            string outdir = string.Format("{0}\\{1}\\testK" +
                                "\\" + "Cam{2:D3}", ProjectManager.GetInstance().GetWorkspace(), contentArea.ObjId, i + 1);
                            Directory.CreateDirectory(outdir);

                            string imagePath = string.Format("{0}\\ContentsArea_Capture.png", outdir);

                            // Capture writes the image to imagePath and then stops the live view.
                            // The result entry below is still created when the controller is
                            // missing, so it can point at an image that was not captured this
                            // time.
                            if (cameraController != null)
                            {
                                cameraController.Capture(imagePath);
                                cameraController.StopCameraLive();
                            }
                            else
                            {
                                // The exception is built only so that LogUtils.Error receives it
                                // with a formatted message. Catching it at once keeps the loop,
                                // and the progress dialog, running.
                                try
                                {
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("cameraController is null", Array.Empty<object>()));
                                }
                                catch (InvalidOperationException e)
                                {
                                    LogUtils.Error(e);
                                }
                            }

                            // Camera details are needed for the entry's name, flip and rotation.
                            // Without them the entry is neither added nor updated.
                            var camera = IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID) as CameraObject;

                            if (camera != null)
                            {
                                //呼び出されたカメラのデータ情報を取得後、現在の自動アジャストCameraInfoリストを確認する
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (contentArea.FreeShapeSaveIn > 0)//自由形状
                                    {
                                        if (_vm.TargetAreaIdx != 1)//全体ではない
                                        {
                                            _blackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea
                                            {
                                                CameraID = item.CameraID,
                                                CameraName = camera.ObjName,
                                                ResultImagePath = imagePath,
                                                IsFlip = camera.SettingInfo.IsFlip,
                                                RotationAngle = camera.SettingInfo.RotationAngle,
                                                ContentAreaID = contentArea.ObjId,
                                                CameraLayoutIndex = i + 1,
                                            });
                                        }
                                        else
                                        {
                                            // Whole-area target on a free shape: the list was not
                                            // cleared above, so only an existing entry for this
                                            // camera gets the new path. A camera with no entry
                                            // gets nothing added.
                                            ExposureInfoArea exposureInfoArea = _blackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo
                                                .FirstOrDefault(x => x.CameraID.Equals(camera.ObjId));
                                            if (exposureInfoArea != null)
                                            {
                                                exposureInfoArea.ResultImagePath = imagePath;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        // Non-free-shape areas always append here, which is safe
                                        // because the list was cleared before the loop.
                                        adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea
                                        {
                                            CameraID = item.CameraID,
                                            CameraName = camera.ObjName,
                                            ResultImagePath = imagePath,
                                            IsFlip = camera.SettingInfo.IsFlip,
                                            RotationAngle = camera.SettingInfo.RotationAngle,
                                            ContentAreaID = contentArea.ObjId,
                                            CameraLayoutIndex = i + 1,
                                        });
                                    }
                                }));

                            }
                            else
                            {
                                try
                                {
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("camera is null", Array.Empty<object>()));
                                }
                                catch (InvalidOperationException e2)
                                {
                                    LogUtils.Error(e2);
                                }
                            }
                        }
                        //２回画像保存されないように、処理終了後、フラグ情報クリア
                        needShot = false;
                    }
                }
                else
                {
                    // Return from the manual camera page: every camera is captured again, without
                    // the black pattern or exposure change, and without clearing the list first.
                    // Each result is then upserted, so earlier entries keep their position and
                    // other fields.
                    for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                    {
                        var item = contentArea.CamLayoutInfo.CamLayoutList[i];
                        CameraController cameraController =
                            ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, item.CameraID) as CameraController;

                        // Same directory layout as the armed branch, so both branches overwrite
                        // the same ContentsArea_Capture.png for a given layout position.
                        string outdir = string.Format("{0}\\{1}\\testK" +
                            "\\" + "Cam{2:D3}", ProjectManager.GetInstance().GetWorkspace(), contentArea.ObjId, i + 1);
                        Directory.CreateDirectory(outdir);

                        string imagePath = string.Format("{0}\\ContentsArea_Capture.png", outdir);

                        if (cameraController != null)
                        {
                            cameraController.Capture(imagePath);
                            cameraController.StopCameraLive();
                        }
                        else
                        {
                            try
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("cameraController is null", Array.Empty<object>()));
                            }
                            catch (InvalidOperationException e)
                            {
                                LogUtils.Error(e);
                            }
                        }

                        var camera = IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID) as CameraObject;

                        if (camera != null)
                        {
                            //呼び出されたカメラのデータ情報を取得後、現在の自動アジャストCameraInfoリストを確認する
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // Upsert keyed by the camera's ObjId. Matching is an exact,
                                // case-sensitive string Equals, and an existing entry only has its
                                // image path replaced.
                                if (contentArea.FreeShapeSaveIn > 0)//自由形状
                                {
                                    ExposureInfoArea exposureInfoArea = _blackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo
                                        .FirstOrDefault(x => x.CameraID.Equals(camera.ObjId));
                                    if (exposureInfoArea != null)
                                    {
                                        exposureInfoArea.ResultImagePath = imagePath;
                                    }
                                    else
                                    {
                                        _blackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea
                                        {
                                            CameraID = camera.ObjId,
                                            CameraName = camera.ObjName,
                                            ResultImagePath = imagePath,
                                            IsFlip = camera.SettingInfo.IsFlip,
                                            RotationAngle = camera.SettingInfo.RotationAngle,
                                            ContentAreaID = contentArea.ObjId,
                                            CameraLayoutIndex = i + 1,
                                        });
                                    }

                                }
                                else
                                {
                                    // Same upsert on the non-free-shape panel. An added entry
                                    // takes its CameraID from camera.ObjId, the same value the
                                    // lookup compares against.
                                    ExposureInfoArea exposureInfoArea = adjustPanel.m_ViewModel.AutoAdjustCameraInfo
                                            .FirstOrDefault(x => x.CameraID.Equals(camera.ObjId));
                                    if (exposureInfoArea != null)
                                    {
                                        exposureInfoArea.ResultImagePath = imagePath;
                                    }
                                    else
                                    {

                                        adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea
                                        {
                                            CameraID = camera.ObjId,
                                            CameraName = camera.ObjName,
                                            ResultImagePath = imagePath,
                                            IsFlip = camera.SettingInfo.IsFlip,
                                            RotationAngle = camera.SettingInfo.RotationAngle,
                                            ContentAreaID = contentArea.ObjId,
                                            CameraLayoutIndex = i + 1,
                                        });
                                    }
                                }
                            }));

                        }
                        else
                        {
                            try
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("camera is null", Array.Empty<object>()));
                            }
                            catch (InvalidOperationException e2)
                            {
                                LogUtils.Error(e2);
                            }
                        }

                    }


                }




            }, "");

            // Runs after the progress dialog returns and shows the panel whose list was just
            // filled, chosen by the same free-shape test.
            GeomtryPage geomtryPage = App.GetService<GeomtryPage>();
            if (geomtryPage != null)
            {
                if (contentArea.FreeShapeSaveIn > 0)//自由形状
                    geomtryPage.ShowPanel(_blackLevelAdjustPanel);
                else
                    geomtryPage.ShowPanel(adjustPanel);
            }

        }

        /// <summary>
        /// ページクローズイベント処理
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Decides whether the next load must capture again. needShot is set only when the
            // right floating window exists and its content is the auto-adjust panel with a
            // ShowContentsIndex other than 3; otherwise it keeps its current value.
            RightFloatingWindow rfw = App.GetService<RightFloatingWindow>();
            if (rfw != null)
            {
                if (rfw.WorkAreaRight.Content is ProjectorContentsAutoAdjustPanel autoAdjustPanel &&
                    autoAdjustPanel._viewModel.ShowContentsIndex != 3)//黒レベル以外場合
                {
                    needShot = true;
                }
            }
            else
            {
                try
                {
                    // The missing window is only logged, and the unload continues, so exposure is
                    // still switched back on below.
                    throw new InvalidOperationException(DebugInfo.FormatMessage("rfw is null", Array.Empty<object>()));
                }
                catch (InvalidOperationException e2)
                {
                    LogUtils.Error(e2);
                }
            }

            // Turns exposure back on whether or not needShot was set. This reverses the
            // SwitchExposureSetting(false) made during an armed load.
            _vm.AutoAdjustVm.SwitchExposureSetting(true);
            // Drops this page's subscription to the mask-upload token so that a page which has
            // been unloaded no longer receives those messages.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlcakLevelMaskUpload);
        }

        /// <summary>
        /// 自動調整ボタンクリックイベント処理
        /// </summary>
        private void Exposure_Click(object sender, RoutedEventArgs e)
        {
            // The contents area may be null here. Every use below checks for that, and a null area
            // falls into the adjustPanel paths.
            ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(_vm.ObjectId) as ContentsOutlineObject;

            // A free-shape area is reset before either the automatic or the manual path runs.
            if (contentArea != null && contentArea.FreeShapeSaveIn > 0)//自由形状の場合
            {
                _vm.BlackLevelFreeShapeReset();

            }

            if (_vm.IsAutomaticChecked)
            {
                // Automatic path: AutoSetUpToCamera fills ExposureInfoOutPutResults, whose paths
                // are then merged into the panel list by camera ID.
                _vm.AutoSetUpToCamera();

                if (contentArea != null && contentArea.FreeShapeSaveIn > 0)//自由形状
                {
                    // For each result, an existing entry gets the new path and keeps its other
                    // fields. A new camera gets an entry with only ID, name and path, so its flip,
                    // rotation, area and layout index keep their defaults.
                    foreach (var item in _vm.ExposureInfoOutPutResults)
                    {
                        if (_blackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Any(x => x.CameraID.Equals(item.CameraID)))
                        {
                            ExposureInfoArea exposureInfoArea = _blackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo
                                .FirstOrDefault(x => x.CameraID.Equals(item.CameraID));
                            if (exposureInfoArea != null)
                            {
                                exposureInfoArea.ResultImagePath = item.ResultImagePath;
                            }
                            else
                            {
                                // Reached only if FirstOrDefault finds nothing right after Any
                                // reported a match; the case is logged and the loop continues.
                                try
                                {
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("camerainfo is null, CameraID:{0}", new object[]
                                    {
                                                        item.CameraID
                                    }));
                                }
                                catch (InvalidOperationException e2)
                                {
                                    LogUtils.Error(e2);
                                }
                            }
                        }
                        else
                        {
                            _blackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea
                            {
                                CameraID = item.CameraID,
                                CameraName = item.CameraName,
                                ResultImagePath = item.ResultImagePath,
                            });
                        }
                    }
                }
                else
                {
                    // Same merge as above, applied to adjustPanel for areas that are not
                    // free-shape.
                    foreach (var item in _vm.ExposureInfoOutPutResults)
                    {
                        if (adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Any(x => x.CameraID.Equals(item.CameraID)))
                        {
                            ExposureInfoArea exposureInfoArea = adjustPanel.m_ViewModel.AutoAdjustCameraInfo
                                .FirstOrDefault(x => x.CameraID.Equals(item.CameraID));
                            if (exposureInfoArea != null)
                            {
                                exposureInfoArea.ResultImagePath = item.ResultImagePath;
                            }
                            else
                            {
                                try
                                {
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("camerainfo is null, CameraID:{0}", new object[]
                                    {
                                                        item.CameraID
                                    }));
                                }
                                catch (InvalidOperationException e2)
                                {
                                    LogUtils.Error(e2);
                                }
                            }
                        }
                        else
                        {
                            adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea
                            {
                                CameraID = item.CameraID,
                                CameraName = item.CameraName,
                                ResultImagePath = item.ResultImagePath,
                            });
                        }
                    }
                }
            }
            else
            {
                // Manual path: the camera setup page is created once and then reused, so its Type
                // and BackToPage are fixed at that first creation.
                if (_manualCamSetupPage == null)
                {
                    _manualCamSetupPage = new ImagesPage();

                    // BackToPage lets the images page navigate back here, and Page_Loaded then
                    // runs with isBlackLevelToImagePageBack set by that flow.
                    _manualCamSetupPage.Type = 1;   // black setup, as ContentsBlackLevelPanel passes
                    _manualCamSetupPage.BackToPage = this;
                }
                // The page's CameraID is taken from SelectValue as it stands before the combo box
                // value is copied into SelectValue a few lines below.
                _manualCamSetupPage._vm.CameraID = _vm.SelectValue;
                _manualCamSetupPage._vm.IsLiveMode = false;
                _manualCamSetupPage._vm.ObjectId = _vm.ObjectId;
                _manualCamSetupPage._vm.ContentAreaID = _vm.ObjectId;
                _manualCamSetupPage._vm.UpdateShowData();

                // SelectValue属性に値を代入
                string selectedValue = ComCamera.SelectedValue?.ToString();
                // Navigation happens only when the combo box has a selection; otherwise the setup
                // page is configured but not shown.
                if (selectedValue != null)
                {
                    _vm.SelectValue = selectedValue;
                    // ナビゲーションページを _manualCamSetupPage に遷移
                    this.NavigationService.Navigate(_manualCamSetupPage);

                    // cameraDicの0番目のBooleanにtrueを代入
                    if (_vm.cameraDic.ContainsKey(_vm.SelectValue))
                    {
                        // Marks the selected camera by setting index 0 of its flag list. A camera
                        // ID missing from cameraDic is simply left unmarked.
                        _vm.cameraDic[_vm.SelectValue][0] = true;
                    }
                }
            }
            // Cleared on both the automatic and the manual path, even when no navigation happened.
            _vm.IsLastEnabled = false;
        }

        /// <summary>
        /// 自動調整（計測）ボタンクリックイベント処理
        /// </summary>
        private void Detection_Click(object sender, RoutedEventArgs e)
        {
            // Stops before touching outputs when CheckedMonochrome returns true, so no settings
            // are saved or restored in that case.
            if (_vm.CheckedMonochrome())
                return;

            // A fresh map on every click, so a restore only ever uses the settings saved by this
            // click's SetNXOutputSettingOff.
            oldSettings = [];
            _autoGeoBlendController.SetNXOutputSettingOff(_vm.contents, oldSettings);
            // A SelectValue of "1" runs full detection; any other value is passed to
            // AutoAdjustToCamera as a single camera ID.
            if (_vm.SelectValue.Equals("1"))
            {
                _vm.StartDetection();
            }
            else
            {
                _vm.AutoAdjustToCamera(_vm.SelectValue);
            }
            // Only the background image group is restored from the saved map, after detection has
            // finished.
            _autoGeoBlendController.RestoreNXOutputSetting(_vm.contents, oldSettings, RestoreSettingType.BackgroundImage);
            // The panel list is rebuilt from CameraInfoOutPutResults, which detection has just
            // produced.
            ShowCenterViewImage();
        }

        /// <summary>
        /// 中心画像を表示
        /// </summary>
        private void ShowCenterViewImage()
        {
            // Clears the chosen panel's list and then refills it entirely, so no result from an
            // earlier run survives.
            ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(_vm.ObjectId) as ContentsOutlineObject;

            if (contentArea != null && contentArea.FreeShapeSaveIn > 0)//自由形状
            {
                _blackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Clear();
            }
            else
            {
                adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Clear();
            }

            // Results whose camera ID is not a CameraObject in MasterDataManager are skipped
            // without logging.
            foreach (var item in _vm.CameraInfoOutPutResults)
            {
                if (IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId) is not CameraObject camera)
                {
                    continue;
                }


                // One entry per area of a camera, named as camera name plus the area's PlantNames
                // in parentheses. For example, a camera "Cam1" with PlantNames "L" gives
                // "Cam1(L)".
                foreach (var model in item.CameraInfoAreas)
                {
                    if (contentArea != null && contentArea.FreeShapeSaveIn > 0)//自由形状
                    {
                        _blackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea
                        {
                            CameraID = model.CameraID,
                            CameraName = camera.ObjName + "(" + model.PlantNames + ")",
                            ResultImagePath = model.ResultImagePath
                        });
                    }
                    else
                    {
                        adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea
                        {
                            CameraID = model.CameraID,
                            CameraName = camera.ObjName + "(" + model.PlantNames + ")",
                            ResultImagePath = model.ResultImagePath
                        });
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Only free-shape areas react: index 1 creates and shows the target polygon, and any other
        /// index removes it and hides the mask and toolbar.
        /// </summary>
        private void TargetAreaCbx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(_vm.ObjectId) as ContentsOutlineObject;

            if (contentArea != null && contentArea.FreeShapeSaveIn > 0)//自由形状の場合
            {
                if (_vm.TargetAreaIdx == 1)
                {
                    // The polygon is added only while PolygonList is empty. This keeps a repeated
                    // selection of index 1 from calling Add twice with the same key, which would
                    // throw for a Dictionary.
                    if (PolygonList.Count < 1)
                    {
                        // Adds the polygon under _polygonGuid with the fixed geometry values
                        // passed here, enables the mask, selects the polygon, and stores it in
                        // PolygonList.
                        _blackLevelAdjustPanel.AddPolygon(_polygonGuid, 1, CubicBezierPolygon.AddShapeUIType.BlackLevelPage,
                        576, 324, 760, 340);
                        _blackLevelAdjustPanel.SetMask(true);
                        _blackLevelAdjustPanel.SetMaskSelected(_polygonGuid, true, false, 1.0, false);
                        PolygonList.Add(_polygonGuid, _blackLevelAdjustPanel.GetCurrentpolygon);
                    }

                    // The toolbar is shown, and the selector tool chosen, even when the polygon
                    // already existed.
                    _blackLevelAdjustPanel.m_ViewModel.ToolbarVisible = "Visible";
                    _blackLevelAdjustPanel.toolBar.SelectTools = SelectTools.Selector;
                }
                else
                {
                    // Dictionary.Remove returns false rather than throwing when the key is absent,
                    // so this branch also runs when no polygon was ever added.
                    _blackLevelAdjustPanel.RemoveUIElement(_polygonGuid);
                    PolygonList.Remove(_polygonGuid);
                    _blackLevelAdjustPanel.m_ViewModel.ToolbarVisible = "Hidden";
                    _blackLevelAdjustPanel.SetMask(false);
                }

            }


        }

    }
}
