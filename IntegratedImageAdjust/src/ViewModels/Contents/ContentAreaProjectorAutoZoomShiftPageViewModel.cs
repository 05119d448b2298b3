/*
 * Drives the auto zoom-shift page: checks whether the projector and camera setup allows the
 * adjustment, prepares the devices, and keeps target points, overlap values and detection results
 * in step with the panel and the contents. Loaded runs Check and EnterPageProcess, then fills
 * point limits, defaults and the camera list; Unloaded and the ManualExposureUnLoaded handler undo
 * device changes through ExitPageProcess and ResetPage. Exposure, homing and the zoom-shift run
 * wrap their work in PreProcess and PostProcess, which save and restore projector settings in
 * ProjectManager. The _isInitial flag suppresses OnPropertyChanged during bulk assignments.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Camera;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using Newtonsoft.Json;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Models;
using Wpf.Ui.Common;
using System.ComponentModel;
using CameraInfoArea = LorviZa.ViewModels.Camera.CameraInfoArea;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// 自動ズームシフトページViewModelクラス
    /// </summary>
    public partial class ContentAreaProjectorAutoZoomShiftPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Double value 10000
        /// </summary>
        private const double CONVERTLONGDOUBLE = 10000d;

        /// <summary>
        /// Check whether or not the setting values has changed
        /// </summary>
        private const int VALUE_CHECK_NUM = 1;

        /// <summary>
        /// Initial flag.
        /// </summary>
        private bool _isInitial = false;

        /// <summary>
        /// Loaded/Unloaded counter.
        /// </summary>
        private int _loadUnloadFlag = 0;

        /// <summary>
        /// Runs automatic exposure for the selected camera ID in AutoExposureAdjust.
        /// </summary>
        private ExposureHelp _autoExposure = new ExposureHelp();

        /// <summary>
        /// Builds the rows of CameraInfoOutPutResults from detection results, either for one layout
        /// index or by putting one camera's entry back at a given position.
        /// </summary>
        private AutoAdjustHelp _autoAdjust = new AutoAdjustHelp();

        /// <summary>
        /// Content outline information.
        /// </summary>
        private ContentsOutlineObject contents;

        /// <summary>
        /// AutoAdjustViewModel
        /// </summary>
        private ContentAreaProjectorAutoAdjustViewModel _autoAdjustViewModel;

        /// <summary>
        /// ContentAreaProjectorAutoZoomShiftPanel
        /// </summary>
        private ContentAreaProjectorAutoZoomShiftPanel autoZoomShiftPanel;

        /// <summary>
        /// Auto zoom shift controller.
        /// </summary>
        private AutoGeoEdgeblendingController adjustController;

        /// <summary>
        /// Brush color
        /// </summary>
        private SolidColorBrush _iconBrush = new ((Color)ColorConverter.ConvertFromString("#FF00b7f1"));

        /// <summary>
        /// Status message.
        /// </summary>
        [ObservableProperty]
        private string _statusMsg = "";

        /// <summary>
        /// Hint message icon.
        /// </summary>
        [ObservableProperty]
        private SymbolRegular _hintMsgIcon = SymbolRegular.Warning32;

        /// <summary>
        /// Icon color.
        /// </summary>
        [ObservableProperty]
        private Brush _iconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));

        /// <summary>
        /// True if the projector is recognized normally.
        /// </summary>
        [ObservableProperty]
        private bool _isAllEnabled;

        /// <summary>
        /// Target point setting Horizontal information.
        /// </summary>
        [ObservableProperty]
        private int _h1;

        /// <summary>
        /// Target point setting Vertical information.
        /// </summary>
        [ObservableProperty]
        private int _v1;

        /// <summary>
        /// Target point setting Horizontal information.
        /// </summary>
        [ObservableProperty]
        private int _h2;

        /// <summary>
        /// Target point setting Vertical information.
        /// </summary>
        [ObservableProperty]
        private int _v2;

        /// <summary>
        /// Target point setting Horizontal information.
        /// </summary>
        [ObservableProperty]
        private int _h3;

        /// <summary>
        /// Target point setting Vertical information.
        /// </summary>
        [ObservableProperty]
        private int _v3;

        /// <summary>
        /// Target point setting Horizontal information.
        /// </summary>
        [ObservableProperty]
        private int _h4;

        /// <summary>
        /// Target point setting Vertical information.
        /// </summary>
        [ObservableProperty]
        private int _v4;

        /// <summary>
        /// Target point setting Horizontal maximum.
        /// </summary>
        [ObservableProperty]
        private int _hMax1;

        /// <summary>
        /// Target point setting Vertical maximum.
        /// </summary>
        [ObservableProperty]
        private int _vMax1;

        /// <summary>
        /// Target point setting Horizontal maximum.
        /// </summary>
        [ObservableProperty]
        private int _hMax2;

        /// <summary>
        /// Target point setting Vertical maximum.
        /// </summary>
        [ObservableProperty]
        private int _vMax2;

        /// <summary>
        /// Target point setting Horizontal maximum.
        /// </summary>
        [ObservableProperty]
        private int _hMax3;

        /// <summary>
        /// Target point setting Vertical maximum.
        /// </summary>
        [ObservableProperty]
        private int _vMax3;

        /// <summary>
        /// Target point setting Horizontal maximum.
        /// </summary>
        [ObservableProperty]
        private int _hMax4;

        /// <summary>
        /// Target point setting Vertical maximum.
        /// </summary>
        [ObservableProperty]
        private int _vMax4;

        /// <summary>
        /// Camera name
        /// </summary>
        [ObservableProperty]
        private string _cameraName1;

        /// <summary>
        /// Camera name
        /// </summary>
        [ObservableProperty]
        private string _cameraName2;

        /// <summary>
        /// Camera name
        /// </summary>
        [ObservableProperty]
        private string _cameraName3;

        /// <summary>
        /// Camera name
        /// </summary>
        [ObservableProperty]
        private string _cameraName4;

        /// <summary>
        /// Camera list
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ComboBoxDataItem> _cameraList = new ObservableCollection<ComboBoxDataItem>();

        /// <summary>
        /// Selected Camera ID
        /// </summary>
        [ObservableProperty]
        private object _selectedCameraID = null;

        /// <summary>
        /// Gets or sets Exposure Setup Mode.
        /// </summary>
        [ObservableProperty]
        private ExposureSetupMode _exposureSetupMode;

        /// <summary>
        /// Whether or not the manual setup button is enabled
        /// </summary>
        [ObservableProperty]
        private bool _isManualSetupEnabled = true;

        /// <summary>
        /// Pixel width of the first projector, set in Loaded. It is the full-scale value when
        /// OverlapH is converted to and from OverlapHPercent, and it stays 0 if that projector is
        /// not found.
        /// </summary>
        [ObservableProperty]
        private int _overlapHMax;

        /// <summary>
        /// Pixel height of the first projector, used in the same way for OverlapV and
        /// OverlapVPercent.
        /// </summary>
        [ObservableProperty]
        private int _overlapVMax;

        /// <summary>
        /// True if the OverlapH button is enabled.
        /// </summary>
        [ObservableProperty]
        private bool _isOverlapHEnabled;

        /// <summary>
        /// True if the OverlapV button is enabled.
        /// </summary>
        [ObservableProperty]
        private bool _isOverlapVEnabled;

        /// <summary>
        /// Double of OverlapH
        /// </summary>
        [ObservableProperty]
        private double _overlapH;

        /// <summary>
        /// Double of OverlapV
        /// </summary>
        [ObservableProperty]
        private double _overlapV;

        /// <summary>
        /// Double of OverlapH
        /// </summary>
        [ObservableProperty]
        private double _overlapHPercent;

        /// <summary>
        /// Double of OverlapV
        /// </summary>
        [ObservableProperty]
        private double _overlapVPercent;

        /// <summary>
        /// Whether or not to drive the projector to the home position.
        /// </summary>
        [ObservableProperty]
        private bool _homePosition = true;

        /// <summary>
        /// True if the detection result is shown.
        /// </summary>
        [ObservableProperty]
        private bool _showDetectResult;

        /// <summary>
        /// Property AutoLensAdjustResult.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<AZSAutoLensAdjustResult> _autoLensAdjustResultList = new() { new AZSAutoLensAdjustResult() };

        /// <summary>
        /// Property AutoAdjustDetection.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<AutoAdjustDetectionItem> _autoAdjustDetectionList = new();

        /// <summary>
        /// Property CameraInfoOutPutResult.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults = new ObservableCollection<AutoAdjustPageContentModel>();

        /// <summary>
        /// True if the AutoAdjust is enabled.
        /// </summary>
        [ObservableProperty]
        private bool _adjustStatus;

        /// <summary>
        /// The status of the selection conditions
        /// </summary>
        private int _currentStatus;

        /// <summary>
        /// Display string for current status. (At the screen entrance)
        /// </summary>
        private string _currentStatusMsgKey;

        /// <summary>
        /// List containing all projector IDs in the selected layout
        /// </summary>
        List<string> PJList = new List<string>();

        /// <summary>
        /// Camera ID meaning all cameras
        /// </summary>
        const string CAMERA_ID_ALL = "1";

        /// <summary>
        /// True if the manual camera button has been pressed
        /// </summary>
        bool _isManualSetupRequested = false;

        /// <summary>
        /// ImagesPage
        /// </summary>
        ImagesPage _manualCamSetupPage;

        /// <summary>
        /// Set from the notice dialog's check box after the dialog closes; while it is true, Loaded
        /// no longer shows the notice for status 6.
        /// </summary>
        public bool IsNotShowAgainSettingChangesNotification { get; set; }

        /// <summary>
        /// Resolves the contents object for this page's ObjectId, gets the panel from the service
        /// container and creates its own controller, then hooks language changes and the
        /// target-point message.
        /// </summary>
        public ContentAreaProjectorAutoZoomShiftPageViewModel(ContentAreaProjectorAutoAdjustViewModel autoAdjustViewModel)
        {
            this.IsActive = true;

            // If ObjectId does not resolve to a ContentsOutlineObject, contents stays null.
            if (this.contents == null &&
                    IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) is ContentsOutlineObject content)
            {
                contents = content;
            }

            _autoAdjustViewModel = autoAdjustViewModel;
            autoZoomShiftPanel = IntegratedImageAdjust.App.GetService<ContentAreaProjectorAutoZoomShiftPanel>()!;
            adjustController = new AutoGeoEdgeblendingController();

            // On a language change the status text is looked up again from the stored key, and the
            // ALL entry of the camera list is relabelled; Check sets the key to null, so no text
            // is reloaded before a status is known.
            UpdateLangText += () =>
            {
                // 現在のステータスメッセージを取得する。
                if (!string.IsNullOrEmpty(_currentStatusMsgKey))
                {
                    StatusMsg = LanguageUtils.GetLanguageText(this._currentStatusMsgKey);
                }

                if (CameraList != null)
                {
                    // The ALL entry is found by its value CAMERA_ID_ALL rather than by its text,
                    // because the text changes with the language.
                    var item = CameraList.FirstOrDefault(n => n.Value.ToString() == CAMERA_ID_ALL);
                    if (item != null)
                    {
                        // カメラ一覧の先頭に表示される"全て"を言語変更
                        item.SetTextByKey();
                    }
                }
            };

            // Target point edits coming from the panel arrive as a three-item list and are applied
            // by UpdateTargetPointSetting.
            WeakReferenceMessenger.Default.Register<List<int>, string>(this, MessageToken.AutoZoomShiftUpdateTargetPointSetting,
                (o, l) =>
                {
                    UpdateTargetPointSetting(l);
                });
        }

        private void UpdateTargetPointSetting(List<int> paramList)
        {
            // The list must be [camera number 1-4, 0 for horizontal or 1 for vertical, value]; any
            // other length is ignored, and unknown numbers in the first two items change nothing.
            // Example: [2, 1, 540] sets V2 to 540.
            if (paramList is null || paramList.Count != 3)
            {
                return;
            }

            int cameraNo = paramList[0];
            int targetIndex = paramList[1];
            int targetValue = paramList[2];
            // _isInitial is held true during the assignment so OnPropertyChanged does not send the
            // value straight back to the panel through ChangeTargetPointPos.
            _isInitial = true;

            if (cameraNo == 1)
            {
                if (targetIndex == 0)
                {
                    H1 = targetValue;
                }
                else if (targetIndex == 1)
                {
                    V1 = targetValue;
                }
            }
            else if (cameraNo == 2)
            {
                if (targetIndex == 0)
                {
                    H2 = targetValue;
                }
                else if (targetIndex == 1)
                {
                    V2 = targetValue;
                }
            }
            else if (cameraNo == 3)
            {
                if (targetIndex == 0)
                {
                    H3 = targetValue;
                }
                else if (targetIndex == 1)
                {
                    V3 = targetValue;
                }
            }
            else if (cameraNo == 4)
            {
                if (targetIndex == 0)
                {
                    H4 = targetValue;
                }
                else if (targetIndex == 1)
                {
                    V4 = targetValue;
                }
            }
            _isInitial = false;
        }

        /// <summary>
        /// 描画設定された時、または親要素にフォーカスが移った時実施します。
        /// </summary>
        [RelayCommand]
        private void Loaded()
        {
            // This branch runs when navigation comes back from the manual exposure page:
            // PostProcess restores the settings saved by ManualExposureAdjust's PreProcess and
            // shows White, then fresh exposure images are captured.
            if (_isManualSetupRequested)
            {
                // カメラマニュアル設定ページから戻ってきた場合だけ通る
                _isManualSetupRequested = false;
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    PostProcess(OperationType.ExposureAdjust);

                    Thread.Sleep(500);
                    for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
                    {
                        string camId = contents.CamLayoutInfo.CamLayoutList[i].CameraID;
                        if (!string.IsNullOrEmpty(camId))
                        {
                            // Only cameras matching the manual page's camera ID are recaptured;
                            // CAMERA_ID_ALL matches every camera that has an ID.
                            if (_manualCamSetupPage._vm.CameraID == CAMERA_ID_ALL || _manualCamSetupPage._vm.CameraID == camId)
                            {
                                CameraController? cc = ProjectManager.GetInstance()
                                    .GetController(ProjectManager.ControllerType.CameraController, camId) as CameraController;

                                // One capture folder per camera, numbered from 1 with three
                                // digits: layout index 0 gives ...\testK\Cam001 and index 11 gives
                                // Cam012.
                                string tempCapturePath = string.Format("{0}\\{1}\\testK\\Cam{2:D3}",
                                    ProjectManager.GetInstance().GetWorkspace(),
                                    contents.ObjId,
                                    (i + 1));
                                Directory.CreateDirectory(tempCapturePath);
                                string imgPath = string.Format("{0}\\{1}", tempCapturePath, "Exposure_image.jpg");
                                // The old image is deleted first so that a failed capture cannot
                                // leave the previous file in place.
                                if (File.Exists(imgPath))
                                {
                                    File.Delete(imgPath);
                                }

                                Thread.Sleep(500);

                                if (cc != null)
                                {
                                    // Live view is stopped both before and after the capture.
                                    cc.StopCameraLive();
                                    //Sleep 500ms to reduce the variance of capture image.
                                    Thread.Sleep(500);
                                    cc.Capture(imgPath);
                                    cc.StopCameraLive();
                                }
                            }
                        }
                    }
                    // After the captures the panel takes the current shutter-speed indices as its
                    // new originals.
                    autoZoomShiftPanel.UpdateCameraListShutterSpeedIndexOriginal();
                });
                // updateMsg refreshes reliability, exposure status and the detection list from the
                // new data.
                updateMsg();
                return;
            }
            else if (_loadUnloadFlag++ != 0)
            {
                // 再度開始時、Unloaded実行前にLoadedイベントが発生した場合を除外する。
                return;
            }

            // Only a Loaded that finds the counter at 0 gets here; later Loaded calls before the
            // matching Unloaded only raise the counter. PJList is then rebuilt before the devices
            // are prepared.
            GetAllpjId();
            ProgressBarWindow.ShowDialog(null, () =>
            {
                //全カメラのExposureのステータスを確認する。
                Check();

                // 設定が再確認が必要な場合
                if (_currentStatus >= 1 && _currentStatus <= 5)
                {
                    // Statuses 1 to 5 mean the setup does not allow the adjustment: controls are
                    // disabled and EnterPageProcess is skipped, so the projectors are left
                    // untouched.
                    IsAllEnabled = false;
                    AdjustStatus = false;
                    return;
                }
                else
                {
                    bool adjustStatus = true;
                    // AdjustStatus is true only when every camera in the layout has finished grid
                    // detection.
                    if (contents.CamLayoutInfo.CamLayoutList.Any(item => !item.IsDetectGridDone))
                    {
                        adjustStatus = false;
                    }

                    AdjustStatus = adjustStatus;
                }

                // プロジェクタとカメラを調整用の状態にする
                EnterPageProcess();

                // コントロールにデータを設定
                _isInitial = true;
                // _isInitial is set just above, so none of the following assignments, including
                // SelectedCameraID, reach OnPropertyChanged's handlers; that is why
                // UpdatAutoAdjustDetection is called explicitly further down.
                IsAllEnabled = true;

                // 先頭と末尾のカメラを取得する。
                string firstCameraId = contents.CamLayoutInfo.CamLayoutList.First().CameraID;
                CameraObject? firstCamera = IIAController.Controller.MasterDataManager.Default.GetObject(firstCameraId) as CameraObject;

                string lastCameraId = contents.CamLayoutInfo.CamLayoutList.Last().CameraID;
                CameraObject? lastCamera = IIAController.Controller.MasterDataManager.Default.GetObject(lastCameraId) as CameraObject;

                try
                {
                    // If either camera cannot be found, the exception is logged, the limits,
                    // points and names keep their previous values, and the rest of Loaded carries
                    // on.
                    if (firstCamera != null && lastCamera != null)
                    {
                        // In horizontal mode points 1 and 3 belong to the first camera and points
                        // 2 and 4 to the last; otherwise points 1 and 2 belong to the first camera
                        // and 3 and 4 to the last. Each point's limits are its camera's image
                        // size.
                        if (contents.IsHorizontalMode)
                        {
                            HMax1 = firstCamera.SettingInfo.ImageWidth;
                            VMax1 = firstCamera.SettingInfo.ImageHeight;
                            HMax2 = lastCamera.SettingInfo.ImageWidth;
                            VMax2 = lastCamera.SettingInfo.ImageHeight;
                            HMax3 = firstCamera.SettingInfo.ImageWidth;
                            VMax3 = firstCamera.SettingInfo.ImageHeight;
                            HMax4 = lastCamera.SettingInfo.ImageWidth;
                            VMax4 = lastCamera.SettingInfo.ImageHeight;

                        }
                        else
                        {
                            HMax1 = firstCamera.SettingInfo.ImageWidth;
                            VMax1 = firstCamera.SettingInfo.ImageHeight;
                            HMax2 = firstCamera.SettingInfo.ImageWidth;
                            VMax2 = firstCamera.SettingInfo.ImageHeight;
                            HMax3 = lastCamera.SettingInfo.ImageWidth;
                            VMax3 = lastCamera.SettingInfo.ImageHeight;
                            HMax4 = lastCamera.SettingInfo.ImageWidth;
                            VMax4 = lastCamera.SettingInfo.ImageHeight;
                        }

                        // _lastUsedH1 stays -1 until a zoom-shift run records its points, so on
                        // first use the points sit at 10% and 90% of their camera's image, rounded
                        // half away from zero. Example: 1920x1080 gives H1 192, V1 108, H2 1728,
                        // V3 972.
                        if (_lastUsedH1 == -1)
                        {
                            if (contents.IsHorizontalMode)
                            {
                                H1 = (int)Math.Round(firstCamera.SettingInfo.ImageWidth * 0.1, MidpointRounding.AwayFromZero);
                                V1 = (int)Math.Round(firstCamera.SettingInfo.ImageHeight * 0.1, MidpointRounding.AwayFromZero);
                                H2 = (int)Math.Round(lastCamera.SettingInfo.ImageWidth * 0.9, MidpointRounding.AwayFromZero);
                                V2 = (int)Math.Round(lastCamera.SettingInfo.ImageHeight * 0.1, MidpointRounding.AwayFromZero);
                                H3 = (int)Math.Round(firstCamera.SettingInfo.ImageWidth * 0.1, MidpointRounding.AwayFromZero);
                                V3 = (int)Math.Round(firstCamera.SettingInfo.ImageHeight * 0.9, MidpointRounding.AwayFromZero);
                                H4 = (int)Math.Round(lastCamera.SettingInfo.ImageWidth * 0.9, MidpointRounding.AwayFromZero);
                                V4 = (int)Math.Round(lastCamera.SettingInfo.ImageHeight * 0.9, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                H1 = (int)Math.Round(firstCamera.SettingInfo.ImageWidth * 0.1, MidpointRounding.AwayFromZero);
                                V1 = (int)Math.Round(firstCamera.SettingInfo.ImageHeight * 0.1, MidpointRounding.AwayFromZero);
                                H2 = (int)Math.Round(firstCamera.SettingInfo.ImageWidth * 0.9, MidpointRounding.AwayFromZero);
                                V2 = (int)Math.Round(firstCamera.SettingInfo.ImageHeight * 0.1, MidpointRounding.AwayFromZero);
                                H3 = (int)Math.Round(lastCamera.SettingInfo.ImageWidth * 0.1, MidpointRounding.AwayFromZero);
                                V3 = (int)Math.Round(lastCamera.SettingInfo.ImageHeight * 0.9, MidpointRounding.AwayFromZero);
                                H4 = (int)Math.Round(lastCamera.SettingInfo.ImageWidth * 0.9, MidpointRounding.AwayFromZero);
                                V4 = (int)Math.Round(lastCamera.SettingInfo.ImageHeight * 0.9, MidpointRounding.AwayFromZero);
                            }
                        }
                        else
                        {
                            // After a run, the points used by that run are restored, even if they
                            // were edited later without running again.
                            H1 = _lastUsedH1;
                            V1 = _lastUsedV1;
                            H2 = _lastUsedH2;
                            V2 = _lastUsedV2;
                            H3 = _lastUsedH3;
                            V3 = _lastUsedV3;
                            H4 = _lastUsedH4;
                            V4 = _lastUsedV4;
                        }

                        string firstCameraName = firstCamera.ObjName;
                        string lastCameraName = lastCamera.ObjName;
                        // Camera names follow the same first/last camera split as the limits.
                        if (contents.IsHorizontalMode)
                        {
                            CameraName1 = firstCameraName;
                            CameraName3 = firstCameraName;
                            CameraName2 = lastCameraName;
                            CameraName4 = lastCameraName;
                        }
                        else
                        {
                            CameraName1 = firstCameraName;
                            CameraName2 = firstCameraName;
                            CameraName3 = lastCameraName;
                            CameraName4 = lastCameraName;
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("ContentAreaProjectorAutoZoomShiftPageViewModel.cs Loaded firstCameraOrlastCamera is null");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }

                // [Camera]プルダウンを設定する。(All option added)
                ObservableCollection<ComboBoxDataItem> cameraList = new ObservableCollection<ComboBoxDataItem>();
                // With two or more cameras the list starts with an ALL entry valued CAMERA_ID_ALL,
                // ALL is selected and manual setup is disabled; with one camera only that camera
                // is listed and selected, and manual setup is enabled.
                if (contents.CamLayoutInfo.CamLayoutList.Count > 1)
                {
                    // カメリンクセットの数が２つ以上場合
                    cameraList.Add(new ComboBoxDataItem() { Text = "ALL", Value = CAMERA_ID_ALL });

                    foreach (CamLayout camera in contents.CamLayoutInfo.CamLayoutList)
                    {
                        string id = camera.CameraID;
                        // Cameras whose objects cannot be found are left out of the list.
                        CameraObject? ca = IIAController.Controller.MasterDataManager.Default.GetObject(id) as CameraObject;
                        if (ca != null)
                        {
                            string name = ca.ObjName;
                            cameraList.Add(new ComboBoxDataItem() { Text = name, Value = id });
                        }
                    }
                    CameraList = cameraList;
                    SelectedCameraID = CAMERA_ID_ALL;

                    IsManualSetupEnabled = false;
                }
                else
                {
                    // カメリンクセットの数が１つの場合
                    string id = contents.CamLayoutInfo.CamLayoutList[0].CameraID;
                    // A single-camera layout still selects the ID when the camera object is
                    // missing, and the list is then empty.
                    CameraObject? ca = IIAController.Controller.MasterDataManager.Default.GetObject(id) as CameraObject;
                    if (ca != null)
                    {
                        string name = ca.ObjName;
                        cameraList.Add(new ComboBoxDataItem() { Text = name, Value = id });
                    }
                    CameraList = cameraList;
                    SelectedCameraID = id;

                    IsManualSetupEnabled = true;
                }

                // カメラの情報を取得する、で処理
                UpdatAutoAdjustDetection();

                // Overlap input is enabled only along a direction that has more than one
                // projector.
                if (contents.PjLayoutInfo.PjLayoutNumH > 1)
                {
                    IsOverlapHEnabled = true;
                }
                else
                {
                    IsOverlapHEnabled = false;
                }

                if (contents.PjLayoutInfo.PjLayoutNumV > 1)
                {
                    IsOverlapVEnabled = true;
                }
                else
                {
                    IsOverlapVEnabled = false;
                }

                // Overlap maxima are read from the first device of the first layout entry only; if
                // it is not found they keep their previous values.
                string firstProjectorId = contents.PjLayoutInfo.PjLayoutList[0].DevicseID[0];
                ProjectorObject? projector = IIAController.Controller.MasterDataManager.Default.GetObject(firstProjectorId) as ProjectorObject;

                if (projector != null)
                {
                    OverlapHMax = (int)projector.ProjectorInfo.ResolutionWidth;
                    OverlapVMax = (int)projector.ProjectorInfo.ResolutionHeight;
                }

                // 記録しているステータスを復元
                if (_lastAutoLensAdjustResultList != null)
                {
                    // Rows from the last finished run replace the default single empty row.
                    AutoLensAdjustResultList = _lastAutoLensAdjustResultList;
                }

                // _isInitial is cleared before the panel is shown, so later edits reach
                // OnPropertyChanged again.
                _isInitial = false;
                if (autoZoomShiftPanel != null)
                {
                    // The panel receives the last used points, which are all -1 before any run.
                    autoZoomShiftPanel.Show(_lastUsedH1, _lastUsedV1,
                                                            _lastUsedH2, _lastUsedV2,
                                                            _lastUsedH3, _lastUsedV3,
                                                            _lastUsedH4, _lastUsedV4);
                }
            });
            // This runs after the progress dialog, so the notice about changed settings appears
            // only once the page is prepared, and only for status 6.
            if (_currentStatus == 6 && !IsNotShowAgainSettingChangesNotification)
            {
                // 設定が再確認が可能な場合
                AZSSettingChangesNotificationMessage azsNotice = new AZSSettingChangesNotificationMessage();
                azsNotice.ShowDialog();
                IsNotShowAgainSettingChangesNotification = (bool)azsNotice.TipMessageCheckBox.IsChecked;
            }

            // Registered on each full Loaded; the handler removes itself when it first runs, and
            // Unloaded removes it as well, so it does not fire twice.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ManualExposureUnLoaded,
                (o, m) =>
                {
                    // 二重で呼ばれないように登録解除する
                    WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ManualExposureUnLoaded);
                    _isManualSetupRequested = false;

                    // The counter is lowered here because Unloaded returned early while manual
                    // setup was pending and did not lower it.
                    _loadUnloadFlag--;

                    // A status above 5 means EnterPageProcess ran (status 6) or a run finished (7
                    // or 8), so the device state must be restored.
                    if (_currentStatus > 5)
                    {
                        // PJの戻し設定をする
                        ExitPageProcess();
                        // 表示をリセット
                        ResetPage();
                    }
                });

            // Detection results are reloaded on every full Loaded, after the progress dialog has
            // closed.
            LoadDetectGridResult();
            CheckDetectGridDone();
        }

        /// <summary>
        /// ページからフォーカスを失った時または、他のページに切り替わった時実施します。
        /// </summary>
        [RelayCommand]
        private void Unloaded()
        {
            // Leaving for the manual exposure page keeps the devices prepared and leaves the
            // counter unchanged.
            if (_isManualSetupRequested)
            {
                return;
            }

            // The counter is lowered on every call that passes the first check, but work is done
            // only when it falls from 1 to 0. Example: 2 becomes 1 and returns; 1 becomes 0 and
            // restores.
            if (_loadUnloadFlag-- != 1)
            {
                // 「再度開始」でのカメラ設定表示と合わせてカウントをマイナスしているので、
                // カウントプラスの時のUnloadでは、一度目のUnloadのみ通るように
                return;
            }

            // 正常状態以降の場合のみ戻す。
            if (_currentStatus > 5)
            {
                // PJの戻し設定をする
                ExitPageProcess();
                // 表示をリセット
                ResetPage();
            }

            // The manual-exposure handler is removed so it cannot fire after the page has been
            // left.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ManualExposureUnLoaded);
        }

        /// <summary>
        /// 「2.)自動調整開始」ボタンを押した時に実行する処理
        /// </summary>
        [RelayCommand]
        public void StartAutoAdjust(object obj)
        {
            // The cursor list is rebuilt from scratch with four corner cursors, each holding its
            // point divided by that point's limit and the index of its camera in a row-major
            // camera grid.
            contents.CursorInfoList.Clear();

            CursorInfo cursorInfo0 = new CursorInfo();
            cursorInfo0.CameraId = 0;
            cursorInfo0.CursorID = PointType.LEFT_TOP;
            // Example: H1 192 with HMax1 1920 gives X 0.1.
            cursorInfo0.CursorPos = new IIAPoint()
            {
                X = H1 / (double)HMax1,
                Y = V1 / (double)VMax1,
            };
            contents.CursorInfoList.Add(cursorInfo0);

            CursorInfo cursorInfo1 = new CursorInfo();
            cursorInfo1.CameraId = contents.CamLayoutInfo.CamLayoutNumH - 1;
            cursorInfo1.CursorID = PointType.RIGHT_TOP;
            cursorInfo1.CursorPos = new IIAPoint()
            {
                X = H2 / (double)HMax2,
                Y = V2 / (double)VMax2,
            };
            contents.CursorInfoList.Add(cursorInfo1);

            CursorInfo cursorInfo2 = new CursorInfo();
            // Example for a camera grid 3 wide and 2 high: top-left camera 0, top-right 3-1 = 2,
            // bottom-left (2-1)*3 = 3, bottom-right 2*3-1 = 5.
            cursorInfo2.CameraId = (contents.CamLayoutInfo.CamLayoutNumV - 1) * contents.CamLayoutInfo.CamLayoutNumH;
            cursorInfo2.CursorID = PointType.LEFT_BOTTOM;
            cursorInfo2.CursorPos = new IIAPoint()
            {
                X = H3 / (double)HMax3,
                Y = V3 / (double)VMax3,
            };
            contents.CursorInfoList.Add(cursorInfo2);

            CursorInfo cursorInfo3 = new CursorInfo();
            cursorInfo3.CameraId = contents.CamLayoutInfo.CamLayoutNumV * contents.CamLayoutInfo.CamLayoutNumH - 1;
            cursorInfo3.CursorID = PointType.RIGHT_BOTTOM;
            cursorInfo3.CursorPos = new IIAPoint()
            {
                X = H4 / (double)HMax4,
                Y = V4 / (double)VMax4,
            };
            // The next step is opened by message only after all four cursors are stored in
            // contents.
            contents.CursorInfoList.Add(cursorInfo3);

            // 次ステップの自動調整プレビューページを開く
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.AutoZoomShiftStartAutoAdjust);
        }

        /// <summary>
        /// 【Result】部分の「ZOOM」ボタンを押した時に実行する処理
        /// </summary>
        [RelayCommand]
        public void Zoom(object obj)
        {
            // 画像パスを確認
            string imagePath = string.Empty;
            // Result areas and raw exposure areas both carry ResultImagePath; any other argument
            // leaves the path empty.
            if (obj is CameraInfoArea)
            {
                // 【Result】画像確認
                CameraInfoArea? cameraArea = obj as CameraInfoArea;
                if (cameraArea != null)
                {
                    imagePath = cameraArea.ResultImagePath;
                }
            }
            else if (obj is ExposureInfoArea)
            {
                // 【Raw】画像確認
                ExposureInfoArea? expArea = obj as ExposureInfoArea;
                if (expArea != null)
                {
                    imagePath = expArea.ResultImagePath;
                }
            }

            // 大きい画像を表示する
            try
            {
                // An empty path becomes a logged exception, so no zoom window opens.
                if (imagePath == string.Empty)
                {
                    throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs Zoom ImagePath is null");
                }

                PopWindowHelper.ShowDialogWindow(new ZoomInPages(imagePath));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// Filterが有効化を変更する。
        /// </summary>
        /// <param name="obj">CameraInfoArea.</param>
        [RelayCommand]
        private void FilterChecked(object obj)
        {
            // 【Z/D】データから
            CameraInfoArea? cameraArea = obj as CameraInfoArea;

            if (cameraArea == null)
            {
                return;
            }

            // The contents object is looked up from the area's own ID instead of this page's
            // contents field.
            ContentsOutlineObject? contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(cameraArea.ContentOutlineObjId) as ContentsOutlineObject;

            try
            {
                if (contentArea == null)
                {
                    throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs FilterChecked contentArea is null");
                }

                // Only the first layout entry with the area's camera ID is changed. Filters whose
                // PjObjId equals the area's PjObjID take FilterEnable from the check box, and
                // nothing changes when PjObjID is null.
                for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    if (contentArea.CamLayoutInfo.CamLayoutList[i].CameraID == cameraArea.CameraID)
                    {
                        if (cameraArea.IsActivateChecked)
                        {
                            // FilterのON/OFFを設定
                            // 【Z/D】データから
                            contentArea.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.Where(obj => cameraArea.PjObjID is not null && cameraArea.PjObjID.Equals(obj.PjObjId)).ToList().ForEach(f => f.FilterEnable = true);
                        }
                        else
                        {
                            // 【Z/D】データから
                            contentArea.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.Where(obj => cameraArea.PjObjID is not null && cameraArea.PjObjID.Equals(obj.PjObjId)).ToList().ForEach(f => f.FilterEnable = false);
                        }

                        break;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }

            // Detection is rerun for that camera whether or not the filter update succeeded;
            // checkpoint data is computed only when detection returns 0.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // This local controller hides the field of the same name inside the callback.
                AutoGeoEdgeblendingController adjustController = new AutoGeoEdgeblendingController();
                int colorModeNumber = contents.IsColorMode;
                int retVal = adjustController.ExecuteDetectGridOnsiteWithImage(cameraArea.CameraID, colorModeNumber, cameraArea.PjLayoutIndex);
                if (retVal == 0)
                {
                    retVal = adjustController.ExecuteCheckPointDataOnsite(cameraArea.CameraID);
                }

                // UIスレッドで実行する
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (retVal == 0)
                    {
                        List<AutoAdjustPageContentModel> resultList = CameraInfoOutPutResults.ToList();
                        // The camera's old entry is removed and the reloaded one is put back at
                        // the same index, so the other cameras keep their order.
                        var index = resultList.FindIndex(x => x.CameraId.Equals(cameraArea.CameraID));

                        // 更新対象のみを削除
                        CameraInfoOutPutResults.RemoveAt(index);

                        // 更新対象のみを再ロード
                        CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(cameraArea.CameraID, CameraInfoOutPutResults, index);

                        // updateMsg and UpdatAutoAdjustDetection refresh the reliability and
                        // detection columns from the new checkpoint data.
                        updateMsg();

                        UpdatAutoAdjustDetection();
                    }
                    else
                    {
                        // カメラ情報取得:失敗
                        MessageBoxWindow.ShowErrorDialog(null,
                                                            ErrorCode.D_DetectionPointErrorCode);
                    }
                });
            },
            LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"),
            LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"),
            false,
            LanguageUtils.GetLanguageText("GL_Abort"));
        }

        /// <summary>
        /// 「オプション」ボタン押下に実行する処理
        /// </summary>
        /// <param name="obj">CameraInfoArea.</param>
        [RelayCommand]
        public void FilterOption(object obj)
        {
            // 【Z/D】データから
            CameraInfoArea? cameraArea = obj as CameraInfoArea;
            // A null argument, or one that is not a CameraInfoArea, does nothing.
            if (cameraArea != null)
            {
                FilterOptionPage filterOptionPage = new FilterOptionPage(cameraArea)
                {
                    FilterOptionType = FilterOptionPageViewModel.FilterOptionTypes.OnsiteProjector,
                    Owner = Application.Current.MainWindow,
                };
                // The focus-service handlers mark a menu as open while the dialog is shown.
                filterOptionPage.Loaded += this.FilterOptionPage_Loaded;
                filterOptionPage.Closed += this.FilterOptionPage_Closed;

                // Filterオプションの編集を閉じた後の処理
                filterOptionPage.ShowDialog();

                // Only a ButtonResult of 1 reruns detection, with the same steps as FilterChecked.
                if (filterOptionPage.ButtonResult == 1)
                {
                    ProgressBarWindow.ShowDialog(null, () =>
                    {
                        AutoGeoEdgeblendingController adjustController = new AutoGeoEdgeblendingController();
                        int colorModeNumber = contents.IsColorMode;
                        int retVal = adjustController.ExecuteDetectGridOnsiteWithImage(cameraArea.CameraID, colorModeNumber, cameraArea.PjLayoutIndex);
                        if (retVal == 0)
                        {
                            retVal = adjustController.ExecuteCheckPointDataOnsite(cameraArea.CameraID);
                        }

                        // UIスレッドで実行する
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (retVal == 0)
                            {
                                List<AutoAdjustPageContentModel> resultList = CameraInfoOutPutResults.ToList();
                                var index = resultList.FindIndex(x => x.CameraId.Equals(cameraArea.CameraID));

                                // 更新対象のみを削除
                                CameraInfoOutPutResults.RemoveAt(index);

                                // 更新対象のみを再ロード
                                CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(cameraArea.CameraID, CameraInfoOutPutResults, index);

                                updateMsg();

                                UpdatAutoAdjustDetection();
                            }
                            else
                            {
                                // カメラ情報取得:失敗
                                MessageBoxWindow.ShowErrorDialog(null,
                                                                    ErrorCode.D_DetectionPointErrorCode);
                            }
                        });
                    },
                    LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"),
                    LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"),
                    false,
                    LanguageUtils.GetLanguageText("GL_Abort"));
                }
            }
        }

        /// <summary>
        /// Clears the focus service's menu flag when the filter dialog closes; nothing happens if
        /// the service is not a WindowsFocusService.
        /// </summary>
        private void FilterOptionPage_Closed(object? sender, EventArgs e)
        {
            var winFcs = IntegratedImageAdjust.App.GetService<Services.IWindowsFocusService>() as Services.WindowsFocusService;
            winFcs?.SetIsMenu(false);
        }

        /// <summary>
        /// Sets the focus service's menu flag when the filter dialog loads.
        /// </summary>
        private void FilterOptionPage_Loaded(object sender, RoutedEventArgs e)
        {
            var winFcs = IntegratedImageAdjust.App.GetService<Services.IWindowsFocusService>() as Services.WindowsFocusService;
            winFcs?.SetIsMenu(true);
        }

        /// <summary>
        /// Sends every projector's lens home in parallel, waits for each lens to settle, then
        /// drives zoom to its end position; PreProcess and PostProcess bracket the whole move.
        /// </summary>
        private void MoveToStartPosition()
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                PreProcess(OperationType.MoveToStartPosition);
                List<Task> tasks = new List<Task>();
                for (int index1 = 0; index1 < contents.PjLayoutInfo.PjLayoutList.Count; index1++)
                {
                    for (int index2 = 0; index2 < contents.PjLayoutInfo.PjLayoutList[index1].DevicseID.Count; index2++)
                    {
                        string id = contents.PjLayoutInfo.PjLayoutList[index1].DevicseID[index2];
                        ProjectorController? pjController = ProjectManager.GetInstance()
                            .GetController(ProjectManager.ControllerType.ProjectorController, id) as ProjectorController;
                        if (pjController != null)
                        {
                            // One task per projector; the stopwatch and counters are local to each
                            // task.
                            tasks.Add(Task.Run(() =>
                            {
                                pjController.LensController.SendHomeCmd();
                                Stopwatch sw = new();
                                sw.Start();
                                double fromSecH = sw.Elapsed.TotalSeconds;
                                double elapsedSecH = 0.0;
                                double elapsedSecV = 0.0;
                                double elapsedSecZoom = 0.0;
                                int storageH = 1;
                                int storageV = 1;
                                Point point;
                                bool loopFlg = true;
                                bool isValid = true;
                                // Polling stops when both lens readings stay the same over two
                                // valid reads 300 ms apart, or after about 10 seconds; fromSecH is
                                // read right after Start, so it is close to 0.
                                while (loopFlg && (elapsedSecH - fromSecH) <= 10.0)
                                {
                                    // ビジーの場合はここに入ってこないはずだが
                                    // 他処理にて単位時間に複数命令を送ってる箇所も存在するため一応待つ！
                                    Thread.Sleep(300);
                                    elapsedSecH = sw.Elapsed.TotalSeconds;
                                    // Only the first point returned is used, and a poll with
                                    // isValid false skips the comparison.
                                    point = pjController.LensController.GetLensInfoCmd(ref isValid)[0];
                                    if (isValid)
                                    {
                                        // storageH and storageV start at 1, drop to 0 when a
                                        // reading equals the previous one and go back to 1 when it
                                        // changes; elapsedSecZoom and elapsedSecV hold the
                                        // previous X and Y. Example: X reads 500, 480, 480 gives
                                        // 1, 1, 0.
                                        double pointX = (int)point.X;
                                        if (pointX == elapsedSecZoom)
                                        {
                                            if (storageH != 0)
                                            {
                                                storageH--;
                                            }
                                        }
                                        else
                                        {
                                            storageH = 1;
                                        }
                                        elapsedSecZoom = pointX;
                                        double pointY = (int)point.Y;
                                        if (pointY == elapsedSecV)
                                        {
                                            if (storageV != 0)
                                            {
                                                storageV--;
                                            }
                                        }
                                        else
                                        {
                                            storageV = 1;
                                        }
                                        elapsedSecV = pointY;

                                        if (storageH == 0 && storageV == 0)
                                        {
                                            loopFlg = false;
                                        }
                                    }
                                }
                                sw.Stop();

                                // Lens-position models whose zoom motor type reads as manual
                                // motorless get direct zoom position 0 and a poll for
                                // DIRECT_ZOOM_MIN; other models that support zoom speed get 16
                                // wide zoom commands.
                                if (pjController.LensController.IsSupportLensPositionZoom())
                                {
                                    IIAPjCmdValueSet? motorType = pjController.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS,
                                        "LENS ZOOM MOTOR TYPE", "LENS ZOOM MOTOR TYPE");
                                    // An unreadable motor type has no value and falls through to
                                    // the zoom-speed branch.
                                    if (motorType.HasValue && motorType.Value.valueIdx == PlaneEnumerations.LENS_ZOOM_MANUAL_MOTORLESS)
                                    {
                                        pjController.LensController.SendLensPositionZoomCmd(0);
                                        // Start resumes the stopped stopwatch without resetting
                                        // it, so fromSecH is taken again to give this loop its own
                                        // window of about 10 seconds; isValid and loopFlg are set
                                        // again for the new loop.
                                        sw.Start();
                                        fromSecH = sw.Elapsed.TotalSeconds;
                                        isValid = false;
                                        loopFlg = true;
                                        while (loopFlg && (elapsedSecH - fromSecH) <= 10.0)
                                        {
                                            // ビジーの場合はここに入ってこないはずだが
                                            // 他処理にて単位時間に複数命令を送ってる箇所も存在するため一応待つ！
                                            Thread.Sleep(300);
                                            elapsedSecH = sw.Elapsed.TotalSeconds;
                                            int point1 = pjController.LensController.GetLensZoomCmd(ref isValid)[0];
                                            if (isValid)
                                            {
                                                // The loop ends only on a valid read equal to
                                                // DIRECT_ZOOM_MIN; otherwise it runs until the time
                                                // limit.
                                                if (point1 == (int)BasePj.ZOOM_TPYE.DIRECT_ZOOM_MIN)
                                                {
                                                    loopFlg = false;
                                                }
                                            }
                                        }
                                        sw.Stop();
                                    }
                                    else
                                    {
                                        if (pjController.LensController.IsSupportLens_ZOOM_SPEED())
                                        {
                                            // MAXのスピードでZoom動作を送り, Zoom機構が壊れないように最大値付近に設置する
                                            for (int index = 0; index < 16; index++)
                                            {
                                                // 16 commands 150 ms apart keep the zoom moving for
                                                // about 2.4 seconds.
                                                pjController.LensController.SendZoomCmd((int)PlaneEnumerations.LensZoomSpeed.WIDE_SPEED_7);
                                                Thread.Sleep(150);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (pjController.LensController.IsSupportLens_ZOOM_SPEED())
                                    {
                                        // MAXのスピードでZoom動作を送り, Zoom機構が壊れないように最大値付近に設置する
                                        for (int index = 0; index < 16; index++)
                                        {
                                            // Models without lens-position zoom but with zoom
                                            // speed get the same 16 wide commands; models with
                                            // neither get no zoom move.
                                            pjController.LensController.SendZoomCmd((int)PlaneEnumerations.LensZoomSpeed.WIDE_SPEED_7);
                                            Thread.Sleep(150);
                                        }
                                    }
                                }
                            }));
                        }
                    }
                }
                // All projectors must finish before PostProcess restores their settings and the
                // camera list is reloaded.
                Task.WaitAll(tasks.ToArray());
                PostProcess(OperationType.MoveToStartPosition);
                if (autoZoomShiftPanel != null)
                {
                    autoZoomShiftPanel.ReloadCameraList();
                }
            });
        }


        /// <summary>
        /// 「開始」ボタンを押した時に実行する処理
        /// </summary>
        [RelayCommand]
        private void StartExposureSetup(ContentAreaProjectorAutoZoomShiftPage azsPage)
        {
            // Auto mode homes the lenses first when HomePosition is set and then runs automatic
            // exposure; manual mode prepares the projectors and navigates to the manual exposure
            // page.
            if (ExposureSetupMode == ExposureSetupMode.Auto)
            {
                if (HomePosition)
                {
                    MoveToStartPosition();
                }
                AutoExposureAdjust();
            }
            else
            {
                ManualExposureAdjust(azsPage);
            }
        }

        /// <summary>
        /// 「Start」ボタンを押した時に実行する処理
        /// </summary>
        [RelayCommand]
        private void StartAutoZoomShift()
        {
            // アップデート可能かチェックする。
            UpdateDeviceRequestMessage checkMassage = WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(this.contents.ObjId, true));
            // The messenger reply is a string, and only "False" stops the run.
            if (checkMassage.Response.Equals("False"))
            {
                return;
            }

            // 自動ズームシフトを実行する
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // RunAutoZoomShift is the dialog's work, StopAutoAdjust runs after it, and
                // CancelAutoAdjust is the abort callback.
                RunAutoZoomShift();
            },
            () =>
            {
                StopAutoAdjust();
            },
            LanguageUtils.GetLanguageText("O_PJ_AZS_Running_AutoAdjust_Tite"),
            LanguageUtils.GetLanguageText("O_PJ_AZS_Running_AutoAdjust_Msg"),
            true,
            string.Empty,
            () =>
            {
                CancelAutoAdjust();
            });
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call comes first so bindings are notified even when _isInitial skips the
            // handling below.
            base.OnPropertyChanged(e);
            if (_isInitial)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case nameof(H1):
                    // Values outside 0 to the limit stay in the property but are not sent to the
                    // panel. Example: H1 2000 with HMax1 1920 is kept but not drawn.
                    if (H1 < 0 || H1 > HMax1)
                    {
                        break;
                    }
                    if (autoZoomShiftPanel != null)
                    {
                        // The arguments are point number 1-4, 0 for horizontal or 1 for vertical,
                        // and the value, the same scheme UpdateTargetPointSetting receives.
                        autoZoomShiftPanel.ChangeTargetPointPos(1, 0, H1);
                    }
                    break;
                case nameof(V1):
                    if (V1 < 0 || V1 > VMax1)
                    {
                        break;
                    }
                    if (autoZoomShiftPanel != null)
                    {
                        autoZoomShiftPanel.ChangeTargetPointPos(1, 1, V1);
                    }
                    break;
                case nameof(H2):
                    if (H2 < 0 || H2 > HMax2)
                    {
                        break;
                    }
                    if (autoZoomShiftPanel != null)
                    {
                        autoZoomShiftPanel.ChangeTargetPointPos(2, 0, H2);
                    }
                    break;
                case nameof(V2):
                    if (V2 < 0 || V2 > VMax2)
                    {
                        break;
                    }
                    if (autoZoomShiftPanel != null)
                    {
                        autoZoomShiftPanel.ChangeTargetPointPos(2, 1, V2);
                    }
                    break;
                case nameof(H3):
                    if (H3 < 0 || H3 > HMax3)
                    {
                        break;
                    }
                    if (autoZoomShiftPanel != null)
                    {
                        autoZoomShiftPanel.ChangeTargetPointPos(3, 0, H3);
                    }
                    break;
                case nameof(V3):
                    if (V3 < 0 || V3 > VMax3)
                    {
                        break;
                    }
                    if (autoZoomShiftPanel != null)
                    {
                        autoZoomShiftPanel.ChangeTargetPointPos(3, 1, V3);
                    }
                    break;
                case nameof(H4):
                    if (H4 < 0 || H4 > HMax4)
                    {
                        break;
                    }
                    if (autoZoomShiftPanel != null)
                    {
                        autoZoomShiftPanel.ChangeTargetPointPos(4, 0, H4);
                    }
                    break;
                case nameof(V4):
                    if (V4 < 0 || V4 > VMax4)
                    {
                        break;
                    }
                    if (autoZoomShiftPanel != null)
                    {
                        autoZoomShiftPanel.ChangeTargetPointPos(4, 1, V4);
                    }
                    break;
                // Not reached while Loaded or ResetPage assign the camera, since _isInitial is
                // true then; ResetPage sets it to null only under that guard, so ToString below is
                // not called on null from there.
                case nameof(SelectedCameraID):

                    // ロード時は通らない
                    _isInitial = true;
                    // Choosing ALL forces automatic exposure and disables manual setup; a single
                    // camera enables manual setup again.
                    if (SelectedCameraID.ToString() == CAMERA_ID_ALL)
                    {
                        // カメリンクセットの数が２つ以上の場合
                        this.ExposureSetupMode = ExposureSetupMode.Auto;
                        IsManualSetupEnabled = false;
                    }
                    else
                    {
                        IsManualSetupEnabled = true;
                    }

                    // カメラの情報を取得する、で処理
                    UpdatAutoAdjustDetection();

                    // Both the detection list and the detection results are rebuilt for the new
                    // selection under _isInitial.
                    UpdateDetectResult();
                    _isInitial = false;
                    break;
                case nameof(OverlapH):
                    // Pixels to percent: OverlapH over OverlapHMax, passed to GetNumberDouble with
                    // 4, then times 100. Example: 192 of 1920 gives 0.1, that is 10. _isInitial
                    // stops the percent change from converting back.
                    double ratioH = LorviZa.Utilities.Utilities.GetNumberDouble((OverlapH / OverlapHMax), 4) * 100;
                    _isInitial = true;
                    OverlapHPercent = ratioH;
                    // Both forms are written to the layout after each change, so contents always
                    // holds a matching pair.
                    SetAutoZoomShiftOverLap();
                    _isInitial = false;
                    break;
                case nameof(OverlapV):
                    double ratioV = LorviZa.Utilities.Utilities.GetNumberDouble((OverlapV / OverlapVMax), 4) * 100;
                    _isInitial = true;
                    OverlapVPercent = ratioV;
                    SetAutoZoomShiftOverLap();
                    _isInitial = false;
                    break;
                case nameof(OverlapHPercent):
                    // Percent to pixels: OverlapHPercent / 100 times OverlapHMax, passed to
                    // GetNumberDouble with 0. Example: 10 of 1920 gives 192.
                    double value_h = LorviZa.Utilities.Utilities.GetNumberDouble(OverlapHPercent / 100d * OverlapHMax, 0);
                    _isInitial = true;
                    OverlapH = value_h;
                    SetAutoZoomShiftOverLap();
                    _isInitial = false;
                    break;
                case nameof(OverlapVPercent):
                    double value_v = LorviZa.Utilities.Utilities.GetNumberDouble(OverlapVPercent / 100d * OverlapVMax, 0);
                    _isInitial = true;
                    OverlapV = value_v;
                    SetAutoZoomShiftOverLap();
                    _isInitial = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 選択条件のステータスチェック処理を行います。
        /// </summary>
        private void Check()
        {
            // Statuses are checked from 1 to 5 and the first that applies wins; 6 means all checks
            // passed. Each case sets the message key, the translated text and the icon.
            _currentStatus = 0;
            _currentStatusMsgKey = null;

            // 1:投写機器が未選択
            bool projectorNotSelected = false;
            foreach (PjLayout item in contents.PjLayoutInfo.PjLayoutList)
            {
                // Status 1: some entry has a device count different from the stack count
                // PjLayoutNumS, or its first ID is empty.
                if (item.DevicseID.Count != contents.PjLayoutInfo.PjLayoutNumS || string.IsNullOrEmpty(item.DevicseID[0]))
                {
                    projectorNotSelected = true;
                    break;
                }
            }

            if (projectorNotSelected)
            {
                _currentStatus = 1;
                _currentStatusMsgKey = "O_PJ_AZS_Status1";
                StatusMsg = LanguageUtils.GetLanguageText(this._currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Warning32;
                IconColor = _iconBrush;
                return;
            }

            // 2:内部保持しているカメラが0台、またはカメラ未選択かつ全カメラがリンク済み
            if (IIAController.Controller.MasterDataManager.Default.CameraList.Count == 0
                || (_autoAdjustViewModel.CameraSettingList.ToList().FindIndex(o => string.IsNullOrEmpty(o.CameraId)) != -1
                    && IIAController.Controller.MasterDataManager.Default.CameraList.FindIndex(o =>
                                        IIAController.Controller.MasterDataManager.Default.CameraIsLinked(o.ObjId) == false) == -1))
            {
                // Status 2: no cameras are known at all, or some camera setting has no camera
                // while every known camera is already linked.
                _currentStatus = 2;
                _currentStatusMsgKey = "O_PJ_AZS_Status2";
                StatusMsg = LanguageUtils.GetLanguageText(this._currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Warning32;
                IconColor = _iconBrush;
                return;
            }

            // 3:カメラ設定にカメラ未選択がある
            if (_autoAdjustViewModel.CameraSettingList.ToList().FindIndex(o => string.IsNullOrEmpty(o.CameraId)) >= 0)
            {
                // Status 3: some camera setting still has no camera while unlinked cameras remain.
                _currentStatus = 3;
                _currentStatusMsgKey = "O_PJ_AZS_Status3";
                StatusMsg = LanguageUtils.GetLanguageText(this._currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Warning32;
                IconColor = _iconBrush;
                return;
            }

            // 4:カメラの種別が混在する
            List<string> idList = _autoAdjustViewModel.CameraSettingList.ToList().Select(n => n.CameraId).ToList();
            // Status 4: the cameras chosen in the settings have more than one DeviceType.
            if (IIAController.Controller.MasterDataManager.Default.CameraList
                .ToList().FindAll(n => idList.Contains(n.ObjId))
                .Select(n => n.CameraInfo.DeviceType).Distinct().Count() > 1)
            {
                _currentStatus = 4;
                _currentStatusMsgKey = "O_PJ_AZS_Status4";
                StatusMsg = LanguageUtils.GetLanguageText(this._currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Warning32;
                IconColor = _iconBrush;
                return;
            }

            // 5:Face to Face以外のレイアウトはサポート対象外
            if (_autoAdjustViewModel.LayoutType != 0) // 0: the normal layout (ContentAreaProjectorAutoAdjustPage.LayoutType), taken as face to face
            {
                // Status 5 covers every layout type other than 0.
                _currentStatus = 5;
                _currentStatusMsgKey = "O_PJ_AZS_Status5";
                StatusMsg = LanguageUtils.GetLanguageText(this._currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Warning32;
                IconColor = _iconBrush;
                return;
            }
            else
            {
                // 6:正常に実行中の状態
                _currentStatus = 6;
                _currentStatusMsgKey = "O_PJ_AZS_Status6";
                StatusMsg = LanguageUtils.GetLanguageText(this._currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Warning32;
                IconColor = _iconBrush;
                return;
            }
        }

        /// <summary>
        /// ページ表示時にプロジェクタとカメラを調整用の状態にする
        /// </summary>
        private void EnterPageProcess()
        {
            // Three stages, each finished before the next: projectors in parallel save their input
            // and call SetShutter(true); cameras one by one capture auto_zoomshift.png; projectors
            // in parallel call SetShutter(false) and show White.
            List<Task> tasks = new List<Task>();

            for (int index1 = 0; index1 < contents.PjLayoutInfo.PjLayoutList.Count; index1++)
            {
                for (int index2 = 0; index2 < contents.PjLayoutInfo.PjLayoutList[index1].DevicseID.Count; index2++)
                {
                    string id = contents.PjLayoutInfo.PjLayoutList[index1].DevicseID[index2];

                    Dictionary<string, IIAPjCmdValueSet>? settings = null;
                    // The saved-settings dictionary for this projector is reused when present, so
                    // values saved by earlier steps are kept and only OutsideInput1 is
                    // overwritten.
                    if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(id))
                    {
                        settings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[id];
                    }
                    else
                    {
                        settings = new Dictionary<string, IIAPjCmdValueSet>();
                        ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.Add(id, settings);
                    }

                    ProjectorObject? po = (ProjectorObject?)IIAController.Controller.MasterDataManager.Default.GetObject(id);
                    ProjectorController? controller = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id);
                    if (controller != null)
                    {
                        tasks.Add(Task.Run(() =>
                        {
                            // Status polling is disabled and given 500 ms before the grid and
                            // cursor displays are set to 0.
                            controller.SetStatusEnable(false);
                            Thread.Sleep(500);
                            IIAPjCmdValueSet cmdSet = new IIAPjCmdValueSet();
                            cmdSet.valueIdx = 0;    //OFF
                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS,
                                "DISPLAY GLID", "DISPLAY GLID - ON_OFF", cmdSet);
                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS,
                                "DISPLAY CURSOR", "DISPLAY CURSOR - ON_OFF", cmdSet);

                            int input = 0;
                            // The current input is saved under OutsideInput1 so that
                            // ExitPageProcess can switch back to it.
                            controller.InputSelectController.GetInputSignalSelected(ref input);
                            cmdSet = new IIAPjCmdValueSet();
                            cmdSet.valueIdx = input;
                            if (settings.ContainsKey("OutsideInput1"))
                            {
                                settings["OutsideInput1"] = cmdSet;
                            }
                            else
                            {
                                settings.Add("OutsideInput1", cmdSet);
                            }
                            controller.SetShutter(true);
                        }));
                    }
                }
            }

            Task.WaitAll(tasks.ToArray());

            for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                string camId = contents.CamLayoutInfo.CamLayoutList[i].CameraID;
                if (!string.IsNullOrEmpty(camId))
                {
                    CameraController? cc = ProjectManager.GetInstance()
                        .GetController(ProjectManager.ControllerType.CameraController, camId) as CameraController;

                    string tempCapturePath = string.Format("{0}\\{1}\\testK\\Cam{2:D3}",
                        ProjectManager.GetInstance().GetWorkspace(),
                        contents.ObjId,
                        (i + 1));
                    Directory.CreateDirectory(tempCapturePath);
                    string imgPath = string.Format("{0}\\{1}", tempCapturePath, "auto_zoomshift.png");
                    // The previous image is deleted first so that a failed capture leaves no old
                    // file behind.
                    if (File.Exists(imgPath))
                    {
                        File.Delete(imgPath);
                    }

                    if (cc != null)
                    {
                        cc.StopCameraLive();
                        //Sleep 500ms to reduce the variance of capture image.
                        Thread.Sleep(500);
                        cc.Capture(imgPath);
                        cc.StopCameraLive();
                    }
                }
            }

            tasks = new List<Task>();
            for (int index1 = 0; index1 < contents.PjLayoutInfo.PjLayoutList.Count; index1++)
            {
                for (int index2 = 0; index2 < contents.PjLayoutInfo.PjLayoutList[index1].DevicseID.Count; index2++)
                {
                    string id = contents.PjLayoutInfo.PjLayoutList[index1].DevicseID[index2];
                    ProjectorController? controller = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id);
                    if (controller != null)
                    {
                        tasks.Add(Task.Run(() =>
                        {
                            // ここ黒を映してからシャッター切りたいのだけど、
                            // PJがシャッターを切った状態で黒投写できない。
                            controller.SetShutter(false);
                            controller.SetTestPattern("White");
                        }));
                    }
                }
            }

            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// 最初のページから移動した時
        /// </summary>
        private void ExitPageProcess()
        {
            // Only projectors with OutsideInput1 saved by EnterPageProcess are restored, with the
            // test pattern set to OFF and the saved input selected; projectors without that entry
            // are left as they are.
            List<Task> tasks = new List<Task>();
            for (int index1 = 0; index1 < contents.PjLayoutInfo.PjLayoutList.Count; index1++)
            {
                for (int index2 = 0; index2 < contents.PjLayoutInfo.PjLayoutList[index1].DevicseID.Count; index2++)
                {
                    string id = contents.PjLayoutInfo.PjLayoutList[index1].DevicseID[index2];

                    Dictionary<string, IIAPjCmdValueSet>? settings = null;
                    if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(id))
                    {
                        settings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[id];

                        ProjectorController? controller = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id);
                        if (controller != null && settings.ContainsKey("OutsideInput1"))
                        {
                            tasks.Add(Task.Run(() =>
                            {
                                controller.SetTestPattern("OFF");
                                controller.InputSelectController.OnSetCommand(settings["OutsideInput1"].valueIdx);
                            }));
                        }
                    }
                }
            }

            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// ページの表示をリセットする。
        /// </summary>
        private void ResetPage()
        {
            // _isInitial keeps these assignments from reaching the panel and the SelectedCameraID
            // and overlap handlers, which would otherwise run with null or zero values.
            _isInitial = true;
            IsAllEnabled = false;
            StatusMsg = null;
            // 0 clears the hint icon.
            HintMsgIcon = 0;        // なし
            H1 = 0;
            V1 = 0;
            H2 = 0;
            V2 = 0;
            H3 = 0;
            V3 = 0;
            H4 = 0;
            V4 = 0;
            CameraName1 = null;
            CameraName3 = null;
            CameraName2 = null;
            CameraName4 = null;
            CameraList = null;
            SelectedCameraID = null;
            ExposureSetupMode = ExposureSetupMode.Auto;
            IsManualSetupEnabled = false;
            IsOverlapHEnabled = false;
            IsOverlapVEnabled = false;
            OverlapH = 0.0;
            OverlapHPercent = 0.0;
            OverlapV = 0.0;
            OverlapVPercent = 0.0;
            AutoLensAdjustResultList = new() { new AZSAutoLensAdjustResult() };
            _isInitial = false;
            // The panel is hidden after the fields are cleared.
            if (autoZoomShiftPanel != null)
            {
                autoZoomShiftPanel.Hide();
            }
        }

        /// <summary>
        /// Puts each projector into a neutral state in parallel and saves the values it changes
        /// under fixed keys in ProjectManager's per-projector dictionary. Each call overwrites
        /// those values, so a second PreProcess before PostProcess would save the already-neutral
        /// ones.
        /// </summary>
        private void PreProcess(OperationType operationType)
        {
            List<Task> tasks = new List<Task>();
            for (int index1 = 0; index1 < contents.PjLayoutInfo.PjLayoutList.Count; index1++)
            {
                for (int index2 = 0; index2 < contents.PjLayoutInfo.PjLayoutList[index1].DevicseID.Count; index2++)
                {
                    string id = contents.PjLayoutInfo.PjLayoutList[index1].DevicseID[index2];

                    Dictionary<string, IIAPjCmdValueSet>? settings = null;
                    if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(id))
                    {
                        settings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[id];
                    }
                    else
                    {
                        settings = new Dictionary<string, IIAPjCmdValueSet>();
                        ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.Add(id, settings);
                    }

                    ProjectorObject? po = (ProjectorObject?)IIAController.Controller.MasterDataManager.Default.GetObject(id);
                    ProjectorController? controller = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id);

                    if (controller != null)
                    {
                        // The inner index is copied so each task sees its own value rather than
                        // the loop variable at the time it runs.
                        int tempj = index2;
                        tasks.Add(Task.Run(() =>
                        {
                            IIAPjCmdValueSet cmdSet;   //未変更>変更の順で実行する
                            // 補正無しにするやつ
                            cmdSet = new IIAPjCmdValueSet();
                            cmdSet.valueIdx = 0;    //補正無しに移行
                            // Geometry mode 0, then the first data item of each of the first three
                            // warp history entries gets IsGeoEnable 0; blending and custom masking
                            // are switched off the same way. Geometry, blending, masking, QPD and
                            // screen setting are not saved, and PostProcess does not restore them.
                            controller.SetGeometoryMode(cmdSet);
                            for (int i = 0; i < 3; i++)
                            {
                                if (po.AdjustInfo.WarpHistoryList[i] != null
                                 && po.AdjustInfo.WarpHistoryList[i].AdjustDataList.Count > 0)
                                {
                                    ((WarpAdjustData)po.AdjustInfo.WarpHistoryList[i].AdjustDataList[0]).IsGeoEnable = 0;
                                }
                            }

                            // ブレンド無効にするやつ
                            cmdSet.valueIdx = 0;    //OFF
                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS,
                                "EDGE BLENDING", "EDGE BLENDING", cmdSet);
                            if (po.AdjustInfo.PjEbHistory != null
                             && po.AdjustInfo.PjEbHistory.PjadjustDataList.Count > 0)
                            {
                                ((PjEdgeBlendingAdjustData)po.AdjustInfo.PjEbHistory.PjadjustDataList[0]).EbSetting.ControlMode = 0;
                            }

                            // マスキング無効にするやつ
                            cmdSet.valueIdx = 0;    //OFF
                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS,
                                "BLANKING", "CUSTOM MASKING", cmdSet);
                            for (int i = 0; i < 3; i++)
                            {
                                if (po.AdjustInfo.MaskBmpHistoryList[i] != null
                                 && po.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList.Count > 0)
                                {
                                    ((MaskAdjustData)po.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList[0]).MaskSetting.Enable = false;
                                }
                            }

                            // QPDを1にする
                            controller.SetProjectorQPD(1);

                            // 「16:10」が含まれるやつを選択する。
                            string ratio = "16:10";
                            // The ratio text depends on MinorId; the first screen-setting entry
                            // whose trimmed name contains it is selected, and nothing changes if
                            // none matches.
                            if (po.ProjectorInfo.MinorId == 34 || po.ProjectorInfo.MinorId == 22)
                            {
                                ratio = "4:3";
                            }
                            else if (po.ProjectorInfo.MinorId == 41 || po.ProjectorInfo.MinorId == 29)
                            {
                                ratio = "17:9";
                            }
                            else if (po.ProjectorInfo.MinorId == 36 || po.ProjectorInfo.MinorId == 24 || po.ProjectorInfo.MinorId == 48 || po.ProjectorInfo.MinorId == 30)
                            {
                                ratio = "16:9";
                            }
                            List<KeyValuePair<string, Int32>>? list = controller.GetScreenSettingListCmd();
                            if (list != null && list.Count > 0)
                            {
                                foreach (KeyValuePair<string, Int32> nameAndValueIndex in list)
                                {
                                    if (nameAndValueIndex.Key.Trim().Contains(ratio))
                                    {
                                        cmdSet = new IIAPjCmdValueSet() { valueIdx = nameAndValueIndex.Value, valueName = nameAndValueIndex.Key };
                                        controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS,
                                            "SCREEN SETTING", "SCREEN SETTING", cmdSet);
                                        break;
                                    }
                                }
                            }

                            // カラーマッチング
                            IIAPjCmdValueSet? currentValue = controller.GetColorMatchingMode();
                            // Colour matching is saved under ColorMatching and then fixed to
                            // DEFAULT, but only when it can be read.
                            if (currentValue.HasValue)
                            {
                                if (settings.ContainsKey("ColorMatching"))
                                {
                                    settings["ColorMatching"] = currentValue.Value;
                                }
                                else
                                {
                                    settings.Add("ColorMatching", currentValue.Value);
                                }

                                // DEFAULTにして固定する。
                                controller.SetColorMatchingMode((int)PlaneEnumerations.COLOR_MATCHING.DEFAULT);
                            }

                            // カラーテンプチャ
                            IIAPjCmdValueSetOther? colorTemperature = controller.GetColorTemperatureMode();
                            if (colorTemperature.HasValue)
                            {
                                // Colour temperature is saved with its index in valueIdx and its
                                // numeric value as text in valueName, which PostProcess parses
                                // back; the mode named DEFAULT is then selected.
                                IIAPjCmdValueSet colorTemperatureSet = new IIAPjCmdValueSet()
                                {
                                    valueIdx = colorTemperature.Value.valueIdx,
                                    valueName = colorTemperature.Value.Value.ToString(),
                                };

                                // 数字を文字列として保存する
                                if (settings.ContainsKey("ColorTemperature"))
                                {
                                    settings["ColorTemperature"] = colorTemperatureSet;
                                }
                                else
                                {
                                    settings.Add("ColorTemperature", colorTemperatureSet);
                                }

                                int defaultIndex = controller.GetColorTemperatureList().FindIndex(n => n.valueName == "DEFAULT");
                                controller.SetColorTemperatureMode(defaultIndex);
                            }

                            // On NX-type devices dynamic contrast is saved when readable and then
                            // set to 0.
                            if (controller.IsSupportDeviceType_NX())
                            {
                                // DynamicContrastNX
                                currentValue = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS,
                                "DYNAMIC CONTRAST NX", "DYNAMIC CONTRAST NX");

                                if (currentValue.HasValue)
                                {
                                    if (settings.ContainsKey("DynamicContrastNX"))
                                    {
                                        settings["DynamicContrastNX"] = currentValue.Value;
                                    }
                                    else
                                    {
                                        settings.Add("DynamicContrastNX", currentValue.Value);
                                    }

                                    cmdSet.valueIdx = 0;    //OFF
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS,
                                        "DYNAMIC CONTRAST NX", "DYNAMIC CONTRAST NX", cmdSet);
                                }
                            }

                            // 処理タイプに応じてシャッターとテストパターンを設定する。
                            if (operationType == OperationType.MoveToStartPosition)
                            {
                                controller.SetShutter(false);
                            }
                            else if (operationType == OperationType.ExposureAdjust)
                            {
                                // For exposure only the device at index 0 of each layout entry
                                // shows White; the others call SetShutter(true).
                                if (tempj == 0)
                                {
                                    controller.SetTestPattern("White");
                                }
                                else
                                {
                                    controller.SetShutter(true);
                                }
                            }
                            else if (operationType == OperationType.StartAutoAdjust)
                            {
                                controller.SetShutter(false);
                            }
                        }));
                    }
                }
            }

            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// Restores colour temperature, colour matching and dynamic contrast saved by PreProcess,
        /// in parallel per projector. A projector with no saved dictionary is skipped, a missing
        /// key is not restored, and saved values are not removed.
        /// </summary>
        private void PostProcess(OperationType operationType)
        {
            List<Task> tasks = new List<Task>();
            for (int index1 = 0; index1 < contents.PjLayoutInfo.PjLayoutList.Count; index1++)
            {
                for (int index2 = 0; index2 < contents.PjLayoutInfo.PjLayoutList[index1].DevicseID.Count; index2++)
                {
                    string id = contents.PjLayoutInfo.PjLayoutList[index1].DevicseID[index2];

                    Dictionary<string, IIAPjCmdValueSet>? settings = null;
                    if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(id))
                    {
                        settings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[id];

                        ProjectorObject? po = (ProjectorObject?)IIAController.Controller.MasterDataManager.Default.GetObject(id);
                        ProjectorController? controller = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id);
                        if (controller != null)
                        {
                            tasks.Add(Task.Run(() =>
                            {
                                // カラーテンプチャ
                                if (settings.ContainsKey("ColorTemperature"))
                                {
                                    // 数字を文字列として保存している
                                    int cmdNo = 0;
                                    // A valueName that parses to a non-zero number restores a
                                    // custom value; 0, or text that does not parse, restores only
                                    // the mode. Example: "6500" calls
                                    // SetColorTemperatureCustomValue(idx, 6500).
                                    int.TryParse(settings["ColorTemperature"].valueName, out cmdNo);

                                    if (cmdNo == 0)
                                    {
                                        controller.SetColorTemperatureMode(settings["ColorTemperature"].valueIdx);
                                    }
                                    else
                                    {
                                        controller.SetColorTemperatureCustomValue(settings["ColorTemperature"].valueIdx, cmdNo);
                                    }
                                }

                                // カラーマッチング
                                if (settings.ContainsKey("ColorMatching"))
                                {
                                    controller.SetColorMatchingMode(settings["ColorMatching"].valueIdx);
                                }

                                if (settings.ContainsKey("DynamicContrastNX"))
                                {
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS,
                                        "DYNAMIC CONTRAST NX", "DYNAMIC CONTRAST NX", settings["DynamicContrastNX"]);
                                }

                                // Exposure値を再取得する場合には、白を映している状態となる。
                                if (operationType == OperationType.ExposureAdjust)
                                {
                                    // For exposure every projector ends with SetShutter(false) and
                                    // White, not only the ones PreProcess set to White.
                                    controller.SetShutter(false);
                                    controller.SetTestPattern("White");
                                }
                            }));
                        }
                    }
                }
            }

            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// Exposure runs between two progress dialogs: the first saves and neutralises projector
        /// settings, and the second restores them and has the panel keep the new shutter-speed
        /// indices.
        /// </summary>
        private void AutoExposureAdjust()
        {
            // 初期値には戻さない
            ProgressBarWindow.ShowDialog(null, () =>
            {
                PreProcess(OperationType.ExposureAdjust);
            });

            // With ALL selected the ID passed on is CAMERA_ID_ALL.
            var cameraId = this.SelectedCameraID.ToString();
            if (cameraId != null)
            {
                _autoExposure.ExposureExecute(cameraId, contents, 0, LorviZa.Model.ExposureType.NORMAL);
            }

            ProgressBarWindow.ShowDialog(null, () =>
            {
                PostProcess(OperationType.ExposureAdjust);
                autoZoomShiftPanel.UpdateCameraListShutterSpeedIndexOriginal();
            });
            updateMsg();
        }

        private void ManualExposureAdjust(ContentAreaProjectorAutoZoomShiftPage azsPage)
        {
            // Prepares the manual exposure page inside a progress dialog and navigates to it
            // afterwards; the PostProcess matching this PreProcess runs in Loaded when this page
            // is shown again.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                PreProcess(OperationType.ExposureAdjust);

                if (_manualCamSetupPage is null)
                {
                    // 初回のみページを作成する
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The page is created through the application dispatcher because WPF
                        // objects must be made on the UI thread; it is reused on later calls.
                        _manualCamSetupPage = new ImagesPage()
                        {
                            Type = 3,
                        };
                    });
                    _manualCamSetupPage.BackToPage = azsPage;
                }

                // With ALL selected the manual page receives CAMERA_ID_ALL, which Loaded's return
                // branch treats as every camera.
                _manualCamSetupPage._vm.CameraID = this.SelectedCameraID.ToString()!;
                _manualCamSetupPage._vm.IsLiveMode = false;
                _manualCamSetupPage._vm.ObjectId = this.ObjectId;
                _manualCamSetupPage._vm.ContentAreaID = this.ObjectId;
                _manualCamSetupPage._vm.UpdateShowData();
                // The flag makes Unloaded ignore the navigation away and sends the next Loaded
                // into the return branch.
                _isManualSetupRequested = true;
            }, () =>
            {
                // Navigation happens in the completion callback, after the projectors have been
                // prepared.
                azsPage.NavigationService.Navigate(_manualCamSetupPage);
            });
        }

        /// <summary>
        /// [Camera]プルダウン選択変更した際のイベント。
        /// </summary>
        private void UpdateDetectResult()
        {
            // ALL shows every camera whose grid detection is done; a single camera shows only its
            // own result.
            if (SelectedCameraID.ToString() == CAMERA_ID_ALL)
            {
                CameraInfoOutPutResults.Clear();

                for (int index = 0; index < contents.CamLayoutInfo.CamLayoutList.Count; index++)
                {
                    CamLayout item = contents.CamLayoutInfo.CamLayoutList[index];
                    if (item.IsDetectGridDone)
                    {
                        CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(index, CameraInfoOutPutResults, contents);
                    }
                }
            }
            else
            {
                CameraInfoOutPutResults.Clear();
                // An ID no longer in the layout gives index -1, and no result is shown.
                int index = contents.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(SelectedCameraID.ToString()));

                CamLayout? item = index >= 0 ? contents.CamLayoutInfo.CamLayoutList[index] : null;
                if (item != null && item.IsDetectGridDone)
                {
                    CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(index, CameraInfoOutPutResults, contents);
                }
            }
        }

        /// <summary>
        /// [Camera]プルダウン選択変更した場合のイベント。
        /// </summary>
        private void UpdatAutoAdjustDetection()
        {
            ObservableCollection<AutoAdjustDetectionItem> autoAdjustDetectionList = new ObservableCollection<AutoAdjustDetectionItem>();
            // ALL lists every setting that has a camera; otherwise only the first setting whose
            // camera matches is listed.
            if (SelectedCameraID.ToString() == CAMERA_ID_ALL) // [ALL] を選択した場合
            {
                foreach (CameraLayoutSetting item in _autoAdjustViewModel.CameraSettingList)
                {
                    if (!string.IsNullOrEmpty(item.CameraId))
                    {
                        AutoAdjustDetectionItem detectionItem = new AutoAdjustDetectionItem();
                        // Displayed texts are turned back into language keys so the list can be
                        // translated again.
                        detectionItem.Detection = DetectionType(item.Detection).ToString();
                        detectionItem.CameraID = item.CameraId;
                        detectionItem.ExposureStatus = ExposureType(item.ExposureStatus).ToString();
                        CameraObject camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                        detectionItem.CameraName = camera.ObjName;
                        detectionItem.DetectionTextColor = item.DetectionTextColor;
                        detectionItem.ExposureTextColor = item.ExposureTextColor;
                        detectionItem.Index = item.Index;
                        autoAdjustDetectionList.Add(detectionItem);
                    }
                }

            }
            else // [ALL] を選択してない場合
            {
                foreach (CameraLayoutSetting item in _autoAdjustViewModel.CameraSettingList)
                {
                    if (item.CameraId.Equals(SelectedCameraID.ToString()))
                    {
                        AutoAdjustDetectionItem detectionItem = new AutoAdjustDetectionItem();
                        detectionItem.Detection = DetectionType(item.Detection).ToString();
                        detectionItem.CameraID = item.CameraId;
                        detectionItem.ExposureStatus = ExposureType(item.ExposureStatus).ToString();
                        CameraObject camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);

                        detectionItem.CameraName = camera.ObjName;
                        detectionItem.DetectionTextColor = item.DetectionTextColor;
                        detectionItem.ExposureTextColor = item.ExposureTextColor;
                        detectionItem.Index = item.Index;
                        autoAdjustDetectionList.Add(detectionItem);

                        break;
                    }
                }

            }

            AutoAdjustDetectionList = autoAdjustDetectionList;
        }

        /// <summary>
        /// Maps a displayed exposure text back to its language key by comparing it with the current
        /// language's texts; "---" and unknown texts give "---".
        /// </summary>
        private string ExposureType(string ExposureStatus)
        {
            string status = "---";

            if (ExposureStatus.Equals("---"))
            {
                status = "---";
            }
            else if (ExposureStatus.Equals(LanguageUtils.GetLanguageText("O_CA_CLIST_ExposureAdjust_Failure")))
            {
                status = "O_CA_CLIST_ExposureAdjust_Failure";
            }
            else if (ExposureStatus.Equals(LanguageUtils.GetLanguageText("O_CA_CLIST_ExposureAdjust_Success")))
            {
                status = "O_CA_CLIST_ExposureAdjust_Success";
            }

            return status;
        }

        /// <summary>
        /// Maps a displayed detection text back to its Error, Poor, Fair or Good key in the same
        /// way; anything else gives "---".
        /// </summary>
        private string DetectionType(string Detection)
        {
            string status = "---";

            if (Detection.Equals("---"))
            {
                status = "---";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error")))
            {
                status = "O_CA_CL_Reliability_Error";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Poor")))
            {
                status = "O_CA_CL_Reliability_Poor";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Fair")))
            {
                status = "O_CA_CL_Reliability_Fair";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Good")))
            {
                status = "O_CA_CL_Reliability_Good";
            }

            return status;
        }

        /// <summary>
        /// The order matters: the first two calls write Detection and ExposureStatus into the
        /// camera settings, which UpdatAutoAdjustDetection then reads.
        /// </summary>
        public void updateMsg()
        {
            updateCameraReliability();
            updateCameraExposureReliability();
            // 自動調整の検出情報を反映する
            UpdatAutoAdjustDetection();
        }

        private void updateCameraReliability()
        {
            foreach (var settingItem in _autoAdjustViewModel.CameraSettingList)
            {
                CameraObject? cameraItem = (CameraObject?)IIAController.Controller.MasterDataManager.Default.GetObject(settingItem.CameraId);
                if (cameraItem != null)
                {
                    CamLayout? oneCamLayout = contents.CamLayoutInfo.CamLayoutList.FirstOrDefault(o => o.CameraID == settingItem.CameraId);
                    double avg = 0;

                    try
                    {
                        if (oneCamLayout == null)
                        {
                            throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs updateCameraReliability camLayout is null");
                        }

                        // The average comes from GetDetectGridResult only when grid detection is
                        // done; otherwise it stays 0.
                        if (oneCamLayout.IsDetectGridDone)
                        {
                            avg = GetDetectGridResult(contents.CamLayoutInfo.CamLayoutList.IndexOf(oneCamLayout));
                        }

                        // Not done shows "---"; below 10 Poor; from 10 up to 50 Fair; 50 or more
                        // Good. Example: 35 gives Fair, and a finished camera with 0 gives Poor.
                        if (!oneCamLayout.IsDetectGridDone && avg == 0)
                        {
                            settingItem.Detection = "---";
                            settingItem.DetectionTextColor = new SolidColorBrush(Colors.White);
                        }
                        else if (avg < 10)
                        {
                            settingItem.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Poor");
                            settingItem.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF64032"));
                        }
                        else if (avg >= 10 && avg < 50)
                        {
                            settingItem.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Fair");
                            settingItem.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFEB8E03"));
                        }
                        else if (avg >= 50)
                        {
                            settingItem.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Good");
                            settingItem.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00D583"));
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // A setting whose camera has no layout entry is logged and keeps its
                        // previous text.
                        LogUtils.Error(ex);
                    }

                    continue;
                }

                // Settings whose camera cannot be found show "---" in white.
                settingItem.Detection = "---";
                settingItem.DetectionTextColor = new SolidColorBrush(Colors.White);
            }
        }

        private void updateCameraExposureReliability()
        {
            foreach (var settingItem in _autoAdjustViewModel.CameraSettingList)
            {
                CameraObject? cameraItem = (CameraObject?)IIAController.Controller.MasterDataManager.Default.GetObject(settingItem.CameraId);
                if (cameraItem != null)
                {
                    string exposureText = string.Empty;
                    CamLayout? oneCamLayout = contents.CamLayoutInfo.CamLayoutList.FirstOrDefault(o => o.CameraID == settingItem.CameraId);
                    try
                    {
                        if (oneCamLayout == null)
                        {
                            throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs updateCameraExposureReliability camLayout is null");
                        }

                        // Not done shows "---"; done with empty results shows success; any result
                        // text shows failure. With an empty CameraList the text stays empty, so a
                        // finished camera shows success.
                        if (oneCamLayout.IsExposureGridDone && CameraList.Count > 0)
                        {
                            exposureText = oneCamLayout.ExposureResults;
                        }
                        if (!oneCamLayout.IsExposureGridDone)
                        {
                            settingItem.ExposureStatus = "---";
                            settingItem.ExposureTextColor = new SolidColorBrush(Colors.White);
                        }
                        else if (string.IsNullOrEmpty(exposureText))
                        {
                            settingItem.ExposureStatus = LanguageUtils.GetLanguageText("O_CA_CLIST_ExposureAdjust_Success");
                            settingItem.ExposureTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00D583"));
                        }
                        else
                        {
                            settingItem.ExposureStatus = LanguageUtils.GetLanguageText("O_CA_CLIST_ExposureAdjust_Failure");
                            settingItem.ExposureTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFEB33"));
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }

                    continue;

                }
                settingItem.ExposureStatus = "---";
                settingItem.ExposureTextColor = new SolidColorBrush(Colors.White);
            }
        }

        /// <summary>
        /// Returns the lowest effective_point_ratio for the camera from checkpoint.json, or 0 when
        /// the file is absent, nothing matches or the lowest value is over 100. Example: ratios
        /// 72.5 and 40 give 40.
        /// </summary>
        private double GetDetectGridResult(int camLayoutIndex)
        {
            double reliability = 0;

            // 999 stands for no match: it is above 100, so it ends as 0.
            double result = 999;
            string destPath = ProjectManager.GetInstance().GetWorkspace() + "\\" + contents.ObjId + "\\checkpoint.json";
            CheckPointResult? fileData = null;
            if (File.Exists(destPath))
            {
                string json = File.ReadAllText(destPath);
                fileData = JsonConvert.DeserializeObject<CheckPointResult>(json);
            }
            if (fileData != null)
            {
                List<CheckPointResult.ResultNode>? resultNode = fileData.result;
                // Camera numbers in file names start at 1, so layout index 0 matches "1".
                foreach (CheckPointResult.ResultNode node in FilterByFileName(resultNode, (camLayoutIndex + 1).ToString()))
                {
                    if (result > node.effective_point_ratio)
                    {
                        result = node.effective_point_ratio;
                    }
                }
            }
            if (result <= 100)
            {
                reliability = result;
            }

            return reliability;
        }

        /// <summary>
        /// Keeps nodes whose file name has a second '_'-separated part equal to cameraNum. Example:
        /// "x_2_y" matches "2", "x_12" does not, and a name without '_' never matches.
        /// </summary>
        public List<CheckPointResult.ResultNode> FilterByFileName(List<CheckPointResult.ResultNode> result, string cameraNum)
        {
            return result.Where(r =>
            {
                bool match = false;
                if (!string.IsNullOrEmpty(r.file_name))
                {
                    var parts = r.file_name.Split('_');
                    if (parts.Length >= 2)
                    {
                        match = parts[1] == cameraNum;
                    }
                }
                return match;
            }).ToList();
        }
        /// <summary>
        /// Rebuilds PJList in row, column, stack order. Each cell is found by comparing the layout
        /// name mapped through GetPjLayoutNameHV with "row-column", both counted from 1, so row 2,
        /// column 3 gives "2-3"; missing cells and empty IDs are skipped.
        /// </summary>
        private void GetAllpjId()
        {
            PJList.Clear();
            int horizontal = contents.PjLayoutInfo.PjLayoutNumH;
            int vertical = contents.PjLayoutInfo.PjLayoutNumV;
            int settingNum = contents.PjLayoutInfo.PjLayoutNumS;

            for (int v = 0; v < vertical; v++)
            {
                for (int h = 0; h < horizontal; h++)
                {
                    for (int s = 0; s < settingNum; s++)
                    {
                        string pjStackPos = (v + 1) + "-" + (h + 1);
                        string pjId = string.Empty;
                        pjId = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => IIACommonUtility.GetPjLayoutNameHV(item.ObjName, horizontal, vertical) == pjStackPos)?.DevicseID[s];
                        if (!string.IsNullOrEmpty(pjId))
                        {
                            PJList.Add(pjId);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only clears AdjustStatus; it never sets it back to true.
        /// </summary>
        private void CheckDetectGridDone()
        {
            if (contents.CamLayoutInfo.CamLayoutList.Any(item => !item.IsDetectGridDone))
            {
                AdjustStatus = false;
            }
        }

        /// <summary>
        /// ShowDetectResult is true only when no camera lacks grid detection, which includes an
        /// empty camera list.
        /// </summary>
        private void LoadDetectGridResult()
        {
            CameraInfoOutPutResults.Clear();
            if (contents != null)
            {
                // 情報再取得
                for (int index = 0; index < contents.CamLayoutInfo.CamLayoutList.Count; index++)
                {
                    CamLayout item = contents.CamLayoutInfo.CamLayoutList[index];
                    if (item.IsDetectGridDone)
                    {
                        CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(index, CameraInfoOutPutResults, contents);
                    }
                }
            }

            if (contents != null)
            {
                if (contents.CamLayoutInfo.CamLayoutList.Any(obj => !obj.IsDetectGridDone))
                {
                    ShowDetectResult = false;
                }
                else
                {
                    ShowDetectResult = true;
                }
            }
        }

        /// <summary>
        /// 数量（pixel）と比率（%）トレーサビリティを確保する
        /// </summary>
        private void SetAutoZoomShiftOverLap()
        {
            // The percent and pixel overlaps are written to the layout together, so both always
            // describe the same value.
            contents.PjLayoutInfo.BlendingX_Overlap = OverlapHPercent;
            contents.PjLayoutInfo.BlendingX_Overlap_Pixel = OverlapH;
            contents.PjLayoutInfo.BlendingY_Overlap = OverlapVPercent;
            contents.PjLayoutInfo.BlendingY_Overlap_Pixel = OverlapV;
        }
    }
}
