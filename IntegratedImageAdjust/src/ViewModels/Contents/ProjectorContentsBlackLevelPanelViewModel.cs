/*
 * Drives the projector black-level panel. It loads a contents outline object, lists its cameras,
 * runs feature-point detection and exposure, and then runs an automatic black-level correction on
 * every projector in the layout. Each run is recorded as a history entry that can be restored
 * later. When the contents' FreeShapeSaveIn is zero, the standard correction runs. Otherwise,
 * per-projector free-shape images are prepared, uploaded and corrected in save slot
 * FreeShapeSaveIn - 1. State shared between the commands includes contents, cameraDic (per-camera
 * exposure and detection flags), the two adjust-panel references that receive camera previews, and
 * the history list kept on the first camera layout and mirrored in DataGridItemSource.
 */
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using LorviZa.ViewModels.Camera;
using IIAController.Controller;
using LorviZa.Common;
using GarvoLio.Data;
using System.Windows.Media.Converters;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// Auto black leevl setting的class
    /// </summary>
    public partial class ProjectorContentsBlackLevelPanelViewModel : BasePageViewModel
    {
        /// <summary>
        /// Project Contents Outline 的物件
        /// </summary>
        public ContentsOutlineObject? contents;

        /// <summary>
        /// 初始化Enable是不是置灰
        /// </summary>
        public bool blnInit;

        /// <summary>
        /// ComboBox的SelectIndex
        /// </summary>
        public int SelectIndex;

        /// <summary>
        /// Key under which the free-selection polygon is stored, both in Polygon and in the
        /// black-level panel. Loaded and Restore use the same key, so the mask they select and the
        /// shape Restore replaces are the same UI element. It gets a new value for each view-model
        /// instance.
        /// </summary>
        public string _polygonGuid = Guid.NewGuid().ToString();

        /// <summary>
        /// Onsitesettingpagefunction
        /// </summary>
        private ExposureHelp _autoExposure = new ExposureHelp();

        /// <summary>
        /// 处理建立AutoGeoController
        /// </summary>
        /// 
        private AutoAdjustHelp _autoAdjust = new AutoAdjustHelp();

        /// <summary>
        /// Reassigned at the start of each adjustment run to wrap RmiaBlackCorrectCallBack. It is
        /// passed to the correction call, so that every image path reported during the run reaches
        /// this view model and is shown as a camera preview.
        /// </summary>
        public OnBlackCorrectLoadImageCallBack onBlackCorrectLoadImageCallBack;
        /// <summary>
        /// Placeholder created by the constructor. PjBlackLevelAdjustment replaces it with the page
        /// currently hosted in the GeomtryPage frame when that page is of this type, and sets it to
        /// null otherwise. Previews for the standard (non-free-shape) mode are written into it.
        /// </summary>
        public ProjectorContentsAdjustPanel projectorContentsAdjustPanel;
        /// <summary>
        /// Placeholder created by the constructor and possibly replaced by PjBlackLevelAdjustment,
        /// just like the field above. Free-shape previews, the target-area index, masks and the
        /// restored polygon are all sent to this panel.
        /// </summary>
        public ProjectorContentsBlackLevelAdjustPanel projectorContentsBlackLevelAdjustPanel;
        /// <summary>
        /// 處理自動設定哪些攝影機
        /// </summary>
        private AutoGeoEdgeblendingController _autoGeoBlendController = new AutoGeoEdgeblendingController();

        /// <summary>
        /// 拍照紀錄曝光完成的Camer dic
        /// </summary>
        public Dictionary<string, bool[]> cameraDic = new Dictionary<string, bool[]>();

        /// <summary>
        /// 是否整合畫面返回
        /// </summary>
        public bool isBlackLevelToImagePageBack = false;

        /// <summary>
        /// In free-shape mode, only the first Adjustment call on this instance exports the geometry
        /// files, copies the point CSV and prj files into the temp folder and resets the free-shape
        /// slot. Later calls skip that preparation. The flag is set to false there and is never set
        /// back to true.
        /// </summary>
        private bool _isFirstAdjustment = true;

        /// <summary>
        /// Camera ID chosen in the combo box. The value "1" is the ID that LoadCameraList gives to
        /// the ALL entry, and AutoAdjustTabIteSelection treats it as "all cameras".
        /// </summary>
        [ObservableProperty]
        private string? _selectValue;

        [ObservableProperty]
        private ObservableCollection<CameraInfoItem> _cameraList = [];
        [ObservableProperty]
        private bool _autoAdjustEnable = true;
        /// <summary>
        /// -1 means no history row is selected. OnPropertyChanged enables Restore once the value is
        /// zero or more. Restore uses it both as the index into BlackLevelHistory and to pick the
        /// Original or AttemptN folder.
        /// </summary>
        [ObservableProperty]
        private int _selectedHistoryRow = -1;
        /// <summary>
        /// Rows built by RefreshHistoryView from the first camera layout's BlackLevelHistory, in
        /// the same order. That is why Count - 1 is used elsewhere as the index of the newest
        /// entry.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ExecuteResult> _dataGridItemSource = [];
        [ObservableProperty]
        private ProjectorContentsAutoAdjustPanelViewModel? _autoAdjustVm;
        [ObservableProperty]
        private ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults = [];
        [ObservableProperty]
        private ObservableCollection<ExposureInfoArea> _exposureInfoOutPutResults = [];
        /// <summary>
        /// Read by StartDetection: true selects the Region calculation mode and false selects
        /// Pixel. CheckedMonochrome only checks projector support when this is false.
        /// </summary>
        [ObservableProperty]
        private bool _isColorModeChecked = true;
        [ObservableProperty]
        private string _baseWorkPath = "";
        [ObservableProperty]
        private bool _testPtnSWOnOff = false;
        [ObservableProperty]
        private bool _restoreEnable = false;
        [ObservableProperty]
        private bool _isExposureDone = false;
        [ObservableProperty]
        private bool _isDetectionDone = false;
        [ObservableProperty]
        private bool _isAutomaticChecked = true;
        [ObservableProperty]
        private bool _isManualChecked = false;
        /// <summary>
        /// Set by GetCameraSettingFromPre to whether any camera loaded its previous exposure
        /// setting. While it is true, the adjustment skips the warning shown when some camera has
        /// not been exposed yet.
        /// </summary>
        [ObservableProperty]
        private bool _isLastChecked = false;
        [ObservableProperty]
        private bool _isMonochrome = false;
        /// <summary>
        /// Index into the keys of CommonGlobal.GeometryDataDic. StartDetection turns it into the
        /// geometry save index written to every projector, and it is also copied into
        /// BlackLevelInfo.
        /// </summary>
        [ObservableProperty]
        private int _geometryDataValue;
        /// <summary>
        /// UpdateShowData sets this flag and IsTargetAreaShow as opposites: the detection grid
        /// shows when FreeShapeSaveIn is zero, and the target-area selector shows otherwise.
        /// </summary>
        [ObservableProperty]
        private bool _isDetectGridShow = true;
        /// <summary>
        /// Show Exposure Monitor
        /// </summary>
        [ObservableProperty]
        private bool _showExposureResult;

        [ObservableProperty]
        private bool _isManualEnabled = false;
        [ObservableProperty]
        private bool _isLastEnabled = false;
        [ObservableProperty]
        private bool _showDetectResult = false;

        /// <summary>
        /// Turned on, together with IsCheckGeoLinked, after a successful standard adjustment or a
        /// standard-mode restore, as soon as one projector reports geo-link support.
        /// </summary>
        [ObservableProperty]
        private bool _geoLinkedEnabled;

        /// <summary>
        /// SetGeoLinked sends this value to every projector that supports black-level geo link.
        /// </summary>
        [ObservableProperty]
        private bool _isCheckGeoLinked;

        /// <summary>
        /// Set on the UI thread by IsSupportMonochrome. It is false when the feature-point command
        /// check returns true.
        /// </summary>
        [ObservableProperty]
        private bool _monochromeIsEnabled;

        [ObservableProperty]
        private bool _isTargetAreaShow;

        /// <summary>
        /// Cast to CalculationAreaType when stored in the history. Loaded and Adjustment treat 1 as
        /// the polygon-mask case. Loaded forces 2 when a projector's FlexBlackLevelMode is 0x02.
        /// Each change is forwarded to the black-level panel by OnPropertyChanged.
        /// </summary>
        [ObservableProperty]
        private int _targetAreaIdx;

        /// <summary>
        /// Loaded starts this at false and turns it on only when some projector reports a geometry
        /// mode index other than zero.
        /// </summary>
        [ObservableProperty]
        private bool _targetAreaCalcAreaEnable = true;

        /// <summary>
        /// Loaded turns this off when any projector with a non-zero geometry mode has
        /// FlexBlackLevelMode 0x02.
        /// </summary>
        [ObservableProperty]
        private bool _targetAreaAllandFreeSelectionEnable = true;

        /// <summary>
        /// Set Get CalculationArea source
        /// </summary>
        public Dictionary<CalculationAreaType, string> CalculationAreaSource { get; set; } = new Dictionary<CalculationAreaType, string>
        {
            { CalculationAreaType.Custom, LanguageUtils.GetLanguageText("O_CA_Custom") },
            { CalculationAreaType.Geo, LanguageUtils.GetLanguageText("O_CA_Geo") },
            { CalculationAreaType.All, LanguageUtils.GetLanguageText("O_CA_All") },
        };

        /// <summary>
        /// Set Get CalculationMode source
        /// </summary>
        public Dictionary<CalculationModeType, string> CalculationModeSource { get; set; } = new Dictionary<CalculationModeType, string>
        {
            { CalculationModeType.Pixel, LanguageUtils.GetLanguageText("O_CA_Pixel") },
            { CalculationModeType.Region, LanguageUtils.GetLanguageText("O_CA_Region") }
        };

        /// <summary>
        /// In this class only _polygonGuid is used as a key. Restore always removes the key before
        /// adding it again, so the dictionary holds at most one polygon.
        /// </summary>
        public Dictionary<string, CubicBezierPolygon> Polygon { get; set; } = new();

        /// <summary>
        /// ProjectorContentsBlackLevelPanelViewModel 建構子 ( Auto black setting)
        /// </summary>
        public ProjectorContentsBlackLevelPanelViewModel()
        {
            // Defaults are set before the first UpdateShowData call. SelectedHistoryRow -1 keeps
            // Restore disabled until a row is picked.
            AutoAdjustEnable = true;
            SelectedHistoryRow = -1;
            TestPtnSWOnOff = false;
            if (AutoAdjustVm == null)
            {
                AutoAdjustVm = new ProjectorContentsAutoAdjustPanelViewModel();
            }
            // If ObjectId does not yet resolve to a ContentsOutlineObject, contents stays null
            // here, and UpdateShowData repeats the lookup.
            if (contents == null)
            {
                contents = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            }
            // The panels start as fresh instances, so their null checks pass before
            // PjBlackLevelAdjustment swaps in the pages actually shown in the frame.
            projectorContentsAdjustPanel = new ProjectorContentsAdjustPanel();
            projectorContentsBlackLevelAdjustPanel = new ProjectorContentsBlackLevelAdjustPanel();
        }

        /// <summary>
        /// 屬性變更時執行
        /// </summary>
        /// <param name="e">變更的屬性</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call runs first, so bindings see the change before the side effects below.
            base.OnPropertyChanged(e);
            switch (e.PropertyName)
            {
                case nameof(SelectedHistoryRow):
                    // RestoreEnable is only ever turned on here. Moving the selection back to -1
                    // does not disable it.
                    if (SelectedHistoryRow >= 0)
                    {
                        RestoreEnable = true;
                    }
                    break;
                case nameof(TargetAreaIdx):
                    // Changing TargetAreaIdx from code, as Loaded and Restore do, also updates the
                    // panel through this branch.
                    if (projectorContentsBlackLevelAdjustPanel != null)
                    {
                        projectorContentsBlackLevelAdjustPanel.SetTargetAreaIdx(TargetAreaIdx);
                    }
                    else
                    {
                        LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("projectorContentsBlackLevelAdjustPanel is null")));
                    }
                    break;
            }
        }

        /// <summary>
        /// 更新時執行，切換text
        /// </summary>
        /// <param name="message">時間message</param>
        public override void UpdateShowData(string message)
        {
            // blnInit is true only while this refresh runs and is cleared at the end.
            blnInit = true;
            if (!string.IsNullOrEmpty(message))
            {
                // The base view model is updated only for a non-empty message. The rest of the
                // refresh runs in either case.
                base.UpdateShowData(message);
            }
            // The camera list is filled before the contents check, so the combo box is populated
            // even when contents cannot be resolved.
            LoadCameraList();
            if (contents == null)
            {
                var model = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
                if (model is ContentsOutlineObject)
                {
                    contents = model as ContentsOutlineObject;
                }
            }
            if (contents == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }

            // FreeShapeSaveIn at its default value (0) selects the standard mode. Any other value
            // selects free-shape mode and a save slot.
            if (contents.FreeShapeSaveIn == default)
            {
                IsDetectGridShow = true;
                IsTargetAreaShow = false;
            }
            else
            {
                IsDetectGridShow = false;
                IsTargetAreaShow = true;
            }
            // Work path as workspace\ObjId. It is used by the standard mode to read the
            // projectors' default data.
            BaseWorkPath = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contents.ObjId);

            DataGridItemSource.Clear();

            // The temp folder must exist before the initial history entry below writes into it.
            string saveFolderPath = ProjectFileUtils.GetAutoAjustBlkTempDir(contents.ObjId);
            if (!System.IO.Directory.Exists(saveFolderPath))
            {
                System.IO.Directory.CreateDirectory(saveFolderPath);
            }
            // The first refresh is used only to count existing history rows. If there are none, a
            // baseline entry is created first.
            RefreshHistoryView();

            // No history yet: the current projector state is captured as the Original entry.
            // Standard mode reads every projector's defaults into BaseWorkPath and saves the entry
            // only when that read returns 0. Free-shape mode downloads the current images and
            // always saves. SaveLatestData(0) then records the baseline as the latest entry.
            if (DataGridItemSource.Count == 0)
            {
                ProgressBarWindow.ShowDialog(work: () =>
                {
                    if (AutoAdjustVm == null)
                        AutoAdjustVm = new ProjectorContentsAutoAdjustPanelViewModel();
                    if (contents.FreeShapeSaveIn == default)
                    {
                        if (AutoAdjustVm.ReadAllProjectorDefaultPrj(BaseWorkPath) == 0)
                        {
                            AutoAdjustVm.SaveHistory(AdjustResultTypes.AutoAdjustOK);
                            SaveLatestData(0);
                        }
                    }
                    else
                    {
                        DownloadBlackLevelFreeShapeData();
                        AutoAdjustVm.SaveHistory(AdjustResultTypes.AutoAdjustOK);
                        SaveLatestData(0);
                    }
                });
            }
            // A second refresh shows the entry that may have just been created.
            RefreshHistoryView();
            blnInit = false;
        }

        /// <summary>
        /// 讀取Detection Grid Setting結果
        /// </summary>
        private void LoadDetectGridResult()
        {
            //Read Cam Info
            CameraInfoOutPutResults.Clear();
            // Only cameras whose detection grid is already done contribute rows.
            // ShowDetectGridResult returns the collection to use, so it is reassigned on every
            // call.
            ExposureInfoOutPutResults.Clear();
            if (contents != null)
            {
                //顯示Detection Result的結果
                for (int camIdx = 0; camIdx < contents.CamLayoutInfo.CamLayoutList.Count; camIdx++)
                {
                    if (contents.CamLayoutInfo.CamLayoutList[camIdx].IsDetectGridDone)
                    {
                        CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(camIdx, CameraInfoOutPutResults, contents);
                    }
                }
            }
        }

        /// <summary>
        /// 頁面Loaded時執行
        /// </summary>
        /// <param name="obj">頁面物件</param>
        [RelayCommand]
        public void Loaded(object obj)
        {
            // AutoAdjustTabIteSelection ignores selections until this flag is set.
            IsActive = true;
            if (contents == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }

            //初始化enable

            if (projectorContentsBlackLevelAdjustPanel != null)
            {
                // Index 1 turns on the mask and selects the stored polygon, so the free selection
                // is active on entry. Any other index hides the mask.
                if (TargetAreaIdx == 1)
                {
                    projectorContentsBlackLevelAdjustPanel.SetMask(true);
                    projectorContentsBlackLevelAdjustPanel.SetMaskSelected(_polygonGuid, true, false, 1.0, false);
                }
                else
                {
                    projectorContentsBlackLevelAdjustPanel.SetMask(false);
                }
            }
            // Both enables start in a known state and are re-derived from the projectors below on
            // every load.
            TargetAreaCalcAreaEnable = false;
            TargetAreaAllandFreeSelectionEnable = true;
            for (int pj_lay_idx = 0; pj_lay_idx < contents.PjLayoutInfo.PjLayoutList.Count; pj_lay_idx++)
            {
                var pj_count = contents.PjLayoutInfo.PjLayoutList[pj_lay_idx].DevicseID.Count();
                for (int i = 0; i < pj_count; i++)
                {
                    string pj_devicse_id = contents.PjLayoutInfo.PjLayoutList[pj_lay_idx].DevicseID[i];
                    var pjc = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pj_devicse_id);
                    var geometryModeInfo = pjc?.GetGeometoryMode();
                    if (geometryModeInfo != null)
                    {
                        // A projector whose geometry mode index is non-zero enables the
                        // calculation-area choice. FlexBlackLevelMode 0x02 then also locks the
                        // target area to index 2. The loop does not stop, so one such projector
                        // anywhere in the layout is enough.
                        if (geometryModeInfo.Value.valueIdx != 0) 
                        { 
                            TargetAreaCalcAreaEnable = true; 
                            if (pjc.iiaPjDevice.RmiaModelInfo.FlexBlackLevelMode == 0x02)
                            {
                                TargetAreaAllandFreeSelectionEnable = false;
                                TargetAreaIdx = 2;
                            }
                        }
                    }
                }
            }
            // Coming back from the image page skips re-initialisation, which keeps the flags and
            // results from before. The flag is cleared afterwards, so the next load runs the full
            // setup.
            if (isBlackLevelToImagePageBack == false)
            {
                // Free-shape mode treats detection as already done. Standard mode requires it to
                // be run again.
                if (contents.FreeShapeSaveIn > 0)
                {
                    IsDetectionDone = true;
                }
                else
                {
                    IsDetectionDone = false;
                }
                foreach (var item in cameraDic)
                {
                    // Both flags of every known camera (exposure and detection) are cleared, so
                    // the adjustment warns until exposure is done again or previous settings are
                    // reused.
                    item.Value[0] = false;
                    item.Value[1] = false;
                }
                // This runs after the flags are cleared. It sets IsLastEnabled and IsLastChecked
                // from the cameras' previous black-level settings.
                GetCameraSettingFromPre();
                // The tip dialog is shown on each full load unless the stored app setting says not
                // to show it again.
                if (!GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNotShowAgaginBlackLevelPjSetting)
                {
                    new ProjectorAutoAdjustTipMessage().ShowDialog();
                }
                LoadDetectGridResult();
                // The monochrome option is evaluated last, after the detection results are loaded.
                IsSupportMonochrome();
            }
            isBlackLevelToImagePageBack = false;
        }

        /// <summary>
        /// 頁面UnLoaded時執行
        /// </summary>
        /// <param name="obj">頁面物件</param>
        [RelayCommand]
        public void UnLoaded(object obj)
        {
            IsDetectionDone = false;
        }

        /// <summary>
        /// Auto Adjust Tab的Command
        /// </summary>
        /// <param name="obj">頁面物件</param>
        [RelayCommand]
        public void AutoAdjustTabIteSelection(object obj)
        {
            // Selections made before Loaded has run are ignored.
            if (!IsActive)
            {
                return;
            }

            if (SelectValue == null)
            {
                return;
            }

            if (contents == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }
            // "1" is the ALL entry. If Manual was chosen, it is reset to Automatic, because Manual
            // is disabled for ALL. Results for every detected camera are then shown.
            if (SelectValue.Equals("1"))
            {
                if (IsManualChecked)
                {
                    IsAutomaticChecked = true;
                    IsManualChecked = false;
                }
                IsManualEnabled = false;
                // SelectIndex 0 matches the position of the ALL entry in CameraList.
                SelectIndex = 0;

                //Read Cam Info
                CameraInfoOutPutResults.Clear();
                ExposureInfoOutPutResults.Clear();
                for (int camIdx = 0; camIdx < contents.CamLayoutInfo.CamLayoutList.Count; camIdx++)
                {
                    if (contents.CamLayoutInfo.CamLayoutList[camIdx].IsDetectGridDone)
                    {
                        CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(camIdx, CameraInfoOutPutResults, contents);
                    }
                }
            }
            else
            {
                IsManualEnabled = true;
                // For a single camera, SelectIndex follows that camera's position in CameraList.
                // FindIndex gives -1 when the camera is absent, and LoadCameraList later maps -1
                // back to 0.
                SelectIndex = CameraList.ToList().FindIndex(x => x.CameraID.Equals(SelectValue));

                //Read Cam Info
                CameraInfoOutPutResults.Clear();
                // FindIndex returns -1 when the camera is not in the layout; no result is shown
                // then.
                int camIdx = contents.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(SelectValue));
                if (camIdx >= 0 && contents.CamLayoutInfo.CamLayoutList[camIdx].IsDetectGridDone)
                {
                    CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(camIdx, CameraInfoOutPutResults, contents);
                }
                // Exposure results are cleared in both branches, so results from the earlier
                // selection do not stay visible.
                ExposureInfoOutPutResults.Clear();
            }
        }

        /// <summary>
        /// 導航回Camera處理
        /// </summary>
        /// <param name="obj">頁面物件</param>
        [RelayCommand]
        public void NavigateToCamera(object obj)
        {
            // The contents object is looked up again from master data instead of using the cached
            // contents field.
            var objNOF = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            var contentAreaInfo = objNOF as ContentsOutlineObject;
            CameraObject? cameraInfo = null;
            if (contentAreaInfo == null)
            {
                return;
            }
            // Only the first camera layout is used. Navigation stops when that layout is missing,
            // has an empty ID, or does not resolve to a CameraObject.
            if (contentAreaInfo.CamLayoutInfo.CamLayoutList.Count > 0 && !string.IsNullOrEmpty(contentAreaInfo.CamLayoutInfo.CamLayoutList[0].CameraID))
            {
                cameraInfo = IIAController.Controller.MasterDataManager.Default.GetObject(contentAreaInfo.CamLayoutInfo.CamLayoutList[0].CameraID) as CameraObject;
            }
            if (cameraInfo == null)
            {
                return;
            }
            // The device-selection message goes out first. The navigation request follows from a
            // thread-pool task after a 100 ms pause, targeting the same camera with PageIndex 1
            // and SegmentIndex 1.
            WeakReferenceMessenger.Default.Send(new List<string> { cameraInfo.ObjId }, MessageToken.DeviceSelected);
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(100);
                NavigateNewPageRequestMessage message = new NavigateNewPageRequestMessage();
                message.ObjectId = cameraInfo.ObjId;
                message.PageIndex = 1;
                message.SegmentIndex = 1;
                WeakReferenceMessenger.Default.Send(message);
            });
        }

        /// <summary>
        /// Correction Enable處理
        /// </summary>
        /// <param name="obj">頁面物件</param>
        [RelayCommand]
        public void CorrectionEnableSwitch(object obj)
        {
            // obj must be a boxed bool. A null obj makes state.Value throw an
            // InvalidOperationException.
            var state = (bool?)obj;
            AutoAdjustVm.SetBlackCorrectionEnable(state.Value);
        }

        /// <summary>
        /// Test pattern switch On/Off
        /// </summary>
        /// <param name="obj">頁面物件</param>
        [RelayCommand]
        public void TestPtnEnableSwitch(object obj)
        {
            var state = (bool?)obj;
            // Turning the switch off sets the test pattern to "OFF" on every FMP device inside a
            // progress dialog.
            if (!state.Value)
            {
                ProgressBarWindow.ShowDialog(work: () =>
                {
                    AutoAdjustVm.AllFmpSetTestPattern("OFF");
                });
            }
            else
            {
                // Turning it on asks the geometry left panel to run OpenTestPattern("false"). It
                // then calls this method again with false, which runs the off branch above, and
                // resets TestPtnSWOnOff. If the floating window cannot be resolved, nothing
                // happens.
                LeftFloatingWindow? win = IntegratedImageAdjust.App.GetService<LeftFloatingWindow>();
                if (win != null)
                {
                    GeometryLeftViewModel? vm = (GeometryLeftViewModel?)((FrameworkElement?)win.WorkAreaLeft.Content)?.DataContext;
                    vm?.OpenTestPattern("false");
                    TestPtnEnableSwitch(false);
                    TestPtnSWOnOff = false;
                }
            }
        }

        /// <summary>
        /// 點擊GeoLinked 設定GeoLink狀態
        /// </summary>
        [RelayCommand]
        public void SetGeoLinked()
        {
            if (contents == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }
            // This only affects contents of type Projector, and only projectors that report
            // black-level geo-link support. Empty device IDs are skipped.
            contents.PjLayoutInfo.PjLayoutList.ForEach(x =>
            {
                if (contents.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                {
                    foreach (var id in x.DevicseID)
                    {
                        if (!string.IsNullOrEmpty(id))
                        {
                            var pj = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id) as ProjectorController;
                            if (pj != null && pj.IsSupportBlackLevelGeoLink())
                            {
                                pj.SetBlackLevelGeoLink(IsCheckGeoLinked);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 點擊Adjustment後計算置入投影機
        /// </summary>
        [RelayCommand]
        public void Adjustment(object obj)
        {
            if (contents == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }
            // A non-zero FreeShapeSaveIn selects the free-shape path. Its one-time preparation
            // must finish before the correction, because the correction reads the temp folder that
            // this preparation fills.
            if (contents.FreeShapeSaveIn > 0)
            {
                if (_isFirstAdjustment)
                {
                    // The app setting chooses which mode PJOutputGeoIniFile uses to export the
                    // geometry ini.
                    if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode == true)
                    {
                        _autoGeoBlendController.PJOutputGeoIniFile(contents, null, true);
                    }
                    else
                    {
                        _autoGeoBlendController.PJOutputGeoIniFile(contents, null, false);
                    }

                    // geoinfo.txt is copied from the contents folder into the temp folder. An
                    // older copy is deleted first so that File.Copy, which does not overwrite,
                    // succeeds. Nothing is copied when the source does not exist.
                    string oripath = ProjectManager.GetInstance().GetWorkspace() + "\\" + contents.ObjId + "\\geoinfo.txt";
                    string tmpsavedir = ProjectFileUtils.GetAutoAjustBlkTempDir(contents.ObjId);
                    if (!System.IO.Directory.Exists(tmpsavedir))
                    {
                        System.IO.Directory.CreateDirectory(tmpsavedir);
                    }
                    string targetpath = tmpsavedir + "\\geoinfo.txt";
                    if (System.IO.File.Exists(oripath))
                    {
                        if (System.IO.File.Exists(targetpath))
                        {
                            System.IO.File.Delete(targetpath);
                        }
                        System.IO.File.Copy(oripath, targetpath);
                    }


                    //Generate .ini for export debug
                    StringBuilder sb = new StringBuilder();
                    // A one-section ini file is written as geocorrect.ini in the temp folder.
                    // WriteAllText replaces any earlier copy.
                    sb.AppendLine("[GeoCorrectDebug]");
                    sb.AppendLine("bExportAmateras3Script=4");

                    System.IO.File.WriteAllText(ProjectFileUtils.GetAutoAjustBlkTempDir(contents.ObjId) + "\\geocorrect.ini", sb.ToString());

                    // The point CSVs are translated into the temp folder and the matching
                    // projector prj files are copied next to them. The free-shape slot is then
                    // reset to black before the first correction.
                    string srcDir = ProjectFileUtils.GetDetectGridDir(contents.ObjId);
                    string tmpSaveDir = ProjectFileUtils.GetAutoAjustBlkTempDir(contents.ObjId!);
                    _autoGeoBlendController.TranslateAndCopyPointCsv(contents, srcDir, tmpSaveDir);
                    CopyGeoPrjFile(srcDir, tmpSaveDir);
                    BlackLevelFreeShapeReset();
                    _isFirstAdjustment = false;
                }
                // Index 1 writes a masking image from the current polygon. Any other index deletes
                // masking_black.png under testK\Cam001, so no mask from an earlier run remains.
                if (TargetAreaIdx == 1)
                {
                    CreateMaskingBlackPng();
                }
                else
                {
                    var bk_image_mask = Path.Combine(ProjectFileUtils.GetAutoAjustBlkTempDir(contents.ObjId) + "\\testK\\Cam001", "masking_black.png");
                    if (File.Exists(bk_image_mask))
                    {
                        File.Delete(bk_image_mask);
                    }
                }
                PjBlackLevelFreeShapeAdjustment();
            }
            else
            {
                PjBlackLevelAdjustment();
            }
        }

        private void PjBlackLevelAdjustment()
        {
            // The update-device request answers with a string. The text of bool.FalseString
            // ("False") means the device update was refused, and the adjustment stops.
            if (WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId)).Response.Equals(bool.FalseString))
            {
                return;
            }

            // On a dictionary, FirstOrDefault returns a default pair with a null key when no match
            // exists. Exposure therefore counts as done only when every camera's flag [0] is true,
            // or when cameraDic is empty. Example: flags {A:true, B:false} give key B, so
            // IsExposureDone becomes false.
            var exposure_info_one = cameraDic.FirstOrDefault(x => x.Value[0] == false).Key;
            if (exposure_info_one != null)
            {
                IsExposureDone = false;
            }
            else
            {
                IsExposureDone = true;
            }

            // Without a finished exposure and without reused previous settings, the user is
            // warned. OK marks every camera as exposed and continues. Any other answer cancels the
            // adjustment.
            if (IsExposureDone == false && IsLastChecked == false)
            {
                var ret = MessageBoxWindow.ShowWarningDialog(null, "WM_OnSite_CABLNE_Title", "WM_OnSite_CABLNE_Content", "GL_OK", "GL_Cancel");
                if (ret == true)
                {
                    foreach (var item in cameraDic)
                    {
                        item.Value[0] = true;
                    }
                }
                else { return; }
            }

            //检查硬盘容量是否足够
            if (!Utilities.Utilities.CheckDiskSpaceForAutoAdjust(contents, 3))
            {
                return;
            }

            if (contents == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }

            // Before correcting, the exposure setting is switched for this contents object and
            // black-level geo link is turned on for every projector that supports it.
            ProgressBarWindow.ShowDialog(work: () =>
            {
                _autoGeoBlendController.SwitchExposureSetting(contents!.ObjId, false);
                contents.PjLayoutInfo.PjLayoutList.ForEach(x =>
                {
                    if (contents.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                    {
                        foreach (var id in x.DevicseID)
                        {
                            if (!string.IsNullOrEmpty(id))
                            {
                                var pj = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id) as ProjectorController;
                                if (pj != null && pj.IsSupportBlackLevelGeoLink())
                                {
                                    pj.SetBlackLevelGeoLink(true);
                                }
                            }
                        }
                    }
                });
            });

            //獲取Project 設定值
            int iRet = -1;
            // blnValue true ends the do-while loop. adjustTime counts reruns, and at most one
            // rerun is offered.
            bool blnValue = true;
            int adjustTime = 0;//if the value=1 means has rerun the adjustmenttime
            bool isCancel = false;
            string workFolderPath = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contents.ObjId);

            var resultList = new List<IIABlackLevelResult>();
            IIAAutoScreenProject iIAAutoScreenProject = new IIAAutoScreenProject();
            onBlackCorrectLoadImageCallBack = new OnBlackCorrectLoadImageCallBack(RmiaBlackCorrectCallBack);

            // The panel fields are replaced with what the geometry page frame currently hosts.
            // Because both use "as" casts, at most one of them stays non-null. Their preview lists
            // are cleared so this run shows fresh images.
            var ctrl = IntegratedImageAdjust.App.GetService<GeomtryPage>();
            if (ctrl != null)
            {
                projectorContentsAdjustPanel = ctrl.mainFrame.Content as ProjectorContentsAdjustPanel;
                if (projectorContentsAdjustPanel != null)
                {
                    projectorContentsAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Clear();
                }
                projectorContentsBlackLevelAdjustPanel = ctrl.mainFrame.Content as ProjectorContentsBlackLevelAdjustPanel;
                if (projectorContentsBlackLevelAdjustPanel != null)
                {
                    projectorContentsBlackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Clear();
                }
            }
            do
            {
                //進行AutoGeometry並等待結果。
                ProgressBarWindow.ShowDialog(owner: null, work: () =>
                {
                    // Each pass builds a new project whose work path is the temp folder, then runs
                    // the correction. The callback receives captured image paths while the
                    // correction runs.
                    iIAAutoScreenProject = _autoGeoBlendController.CreateIIAAutoScreenProjectForAutoGeo(contents, 1);
                    iIAAutoScreenProject.WorkPath = ProjectFileUtils.GetAutoAjustBlkTempDir(contents.ObjId!);
                    iRet = _autoGeoBlendController.ExecuteBlackCorrect(iIAAutoScreenProject, adjustTime, ref resultList, onBlackCorrectLoadImageCallBack);
                }, continuework: () =>
                {
                    // Aborting stops the correction and sets isCancel, so the loop breaks and the
                    // final restore is skipped.
                    _autoGeoBlendController.StopBlackCorrect(iIAAutoScreenProject);
                    isCancel = true;
                }, title: LanguageUtils.GetLanguageText("O_CA_GB_Running"), content: LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"), isEnabledBtn: true, cancelBtnContent: LanguageUtils.GetLanguageText("GL_Abort"));

                if (isCancel == true)
                {
                    break;
                }

                //無論Result最後成功失敗都當作一個history紀錄。
                if (iRet == 0 || iRet == 7006)
                {
                    //先讀回Projector Serach結果
                    ProgressBarWindow.ShowDialog(work: () =>
                    {
                        // Return codes 0 and 7006 are both stored as history. The projector
                        // settings are saved first, and the entry is then marked OK for 0 and NG
                        // for 7006.
                        AutoAdjustVm.StoreProjectorSetting2History(workFolderPath,contents);
                        //將結果碼塞回History「成功 / 失敗」
                        if (iRet == 0)
                        {
                            AutoAdjustVm.SaveHistory(AdjustResultTypes.AutoAdjustOK);
                        }
                        else
                        {
                            AutoAdjustVm.SaveHistory(AdjustResultTypes.AutoAdjustNG);
                        }
                    });
                    // The grid is refreshed so that its last row is the new entry.
                    // SetHistoryBlackModelData then attaches the current target area to it, and
                    // SaveLatestData records its index. Example: with Original plus two attempts,
                    // Count is 3, so index 2 is saved.
                    RefreshHistoryView();

                    SetHistoryBlackModelData();
                    SaveLatestData(this.DataGridItemSource.Count - 1);
                    // The newly applied result is recorded as the projectors' previous EB setting.
                    _autoGeoBlendController.UpdateProjectorEBOldSetting(ObjectId, true);
                    //成功離開
                    if (iRet == 0)
                    {
                        blnValue = true;
                    }
                    else if (adjustTime < 1)
                    {
                        // Rerun trace: on the first 7006, adjustTime goes from 0 to 1 and the user
                        // may choose Continue, which sets blnValue to false and loops again. A
                        // second 7006 finds adjustTime at 1 and shows the not-completed error
                        // instead.
                        adjustTime++;
                        var retVal = Views.Windows.AutoAdjust.BlackLev.RerunConfirmBlackLevAutoAdjustPopWindow.ShowWarningDialog(null, "WM_Onsite_ABNotCompleted_Title", "WM_Onsite_ABNotCompleted_Content", "GL_Continue", "O_CA_Bk_Done", this);
                        if (retVal == true)
                        {
                            blnValue = false;
                        }
                        else
                        {
                            blnValue = true;
                        }
                    }
                    else
                    {
                        blnValue = true;
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.OnSite_AutoBlackNotCompletedErrorCode);
                    }
                }
                else
                {
                    // Each listed return code maps to its own error dialog, and any other code
                    // shows the generic failure message. After any of them the loop ends without a
                    // history entry.
                    switch (iRet)
                    {
                        case 7001:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadEBinfoDataErrorCode);
                            break;
                        case 7002:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointDataErrorCode);
                            break;
                        case 7004:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_AreaExtractionErrorCode);
                            break;
                        case 7005:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadFileErrorCode);
                            break;
                        case 7007:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_SamplingAreaErrorCode);
                            break;
                        default:
                            MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("O_CA_Bk_Msg_Failed"), LanguageUtils.GetLanguageText("O_CA_Bk_Msg_Failed_1"));
                            break;
                    }

                    blnValue = true;
                }
            } while (blnValue == false);

            // The projector outputs are restored only when the loop ended without an abort,
            // whatever the result.
            if (blnValue && !isCancel)
            {
                ProgressBarWindow.ShowDialog(() =>
                {
                    // ~16 is -17, a value with every bit set except the bit worth 16. That value
                    // is passed as the RestoreSettingType flags to restore the projector outputs
                    // saved before the adjustment.
                    int a = 16;
                    a = ~a;
                    _autoGeoBlendController.RestoreAllFmpOutputSetting(contents!, ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings, (RestoreSettingType)a);
                    // After the restore, the geo-link controls are enabled and checked if any
                    // projector supports black-level geo link.
                    contents.PjLayoutInfo.PjLayoutList.ForEach(x =>
                    {
                        if (contents.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                        {
                            foreach (var id in x.DevicseID)
                            {
                                if (!string.IsNullOrEmpty(id))
                                {
                                    var pj = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id) as ProjectorController;
                                    if (pj != null && pj.IsSupportBlackLevelGeoLink())
                                    {
                                        GeoLinkedEnabled = true;
                                        IsCheckGeoLinked = true;
                                    }
                                }
                            }
                        }
                    });
                });
                // The success dialog appears only for return code 0. A 7006 result that the user
                // accepted ends silently.
                if (iRet == 0)
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CA_GB_Msg_Completed"), LanguageUtils.GetLanguageText("O_CA_Bk_Msg_Completed"));
                }
            }
        }

        /// <summary>
        /// Free-shape variant of the adjustment, reached from Adjustment after its one-time
        /// preparation. The exposure check, rerun loop, error handling and final restore match
        /// PjBlackLevelAdjustment. It differs in skipping the geo-link steps, passing a target mode
        /// and save slot to the correction, and updating the saved EB value.
        /// </summary>
        private void PjBlackLevelFreeShapeAdjustment()
        {
            if (WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId)).Response.Equals(bool.FalseString))
            {
                return;
            }

            var exposure_info_one = cameraDic.FirstOrDefault(x => x.Value[0] == false).Key;
            if (exposure_info_one != null)
            {
                IsExposureDone = false;
            }
            else
            {
                IsExposureDone = true;
            }

            if (IsExposureDone == false && IsLastChecked == false)
            {
                var ret = MessageBoxWindow.ShowWarningDialog(null, "WM_OnSite_CABLNE_Title", "WM_OnSite_CABLNE_Content", "GL_OK", "GL_Cancel");
                if (ret == true)
                {
                    foreach (var item in cameraDic)
                    {
                        item.Value[0] = true;
                    }
                }
                else { return; }
            }

            //检查硬盘容量是否足够
            if (!Utilities.Utilities.CheckDiskSpaceForAutoAdjust(contents, 3))
            {
                return;
            }

            if (contents == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }

            // Only the exposure setting is switched here. Geo link is not changed in free-shape
            // mode.
            ProgressBarWindow.ShowDialog(work: () =>
            {
                _autoGeoBlendController.SwitchExposureSetting(contents!.ObjId, false);
            });

            //獲取Project 設定值
            int iRet = -1;
            bool blnValue = true;
            int adjustTime = 0;//if the value=1 means has rerun the adjustmenttime
            bool isCancel = false;

            var resultList = new List<IIABlackLevelResult>();
            IIAAutoScreenProject iIAAutoScreenProject = new IIAAutoScreenProject();
            onBlackCorrectLoadImageCallBack = new OnBlackCorrectLoadImageCallBack(RmiaBlackCorrectCallBack);
            do
            {
                //進行AutoGeometry並等待結果。
                ProgressBarWindow.ShowDialog(owner: null, work: () =>
                {
                    iIAAutoScreenProject = _autoGeoBlendController.CreateIIAAutoScreenProjectForAutoGeo(contents, 1);
                    iIAAutoScreenProject.WorkPath = ProjectFileUtils.GetAutoAjustBlkTempDir(contents.ObjId!);
                    // The All and Custom target areas use mode 1. Otherwise the mode is 5 if any
                    // projector has FlexBlackLevelMode 0x02, and 3 if none does. Example: modes
                    // 0x01, 0x02, 0x01 give 5.
                    int targetMode = 0;
                    if (TargetAreaIdx == (int)CalculationAreaType.All || TargetAreaIdx == (int)CalculationAreaType.Custom)
                        targetMode = 1;
                    else
                    {
                        bool existUnlinkedBlack = false;
                        bool existLinkedBlack = false;
                        contents.PjLayoutInfo.PjLayoutList.ForEach(x =>
                        {
                            if (contents.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                            {
                                foreach (var id in x.DevicseID)
                                {
                                    if (!string.IsNullOrEmpty(id))
                                    {
                                        var pj = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id) as ProjectorController;
                                        if (pj != null)
                                        {
                                            if (pj.iiaPjDevice.RmiaModelInfo.FlexBlackLevelMode == 0x01)
                                                existUnlinkedBlack = true;
                                            else if (pj.iiaPjDevice.RmiaModelInfo.FlexBlackLevelMode == 0x02)
                                                existLinkedBlack = true;
                                        }
                                    }
                                }
                            }
                        });
                        targetMode = existLinkedBlack == true ? 5 : 3;
                    }
                    // The save slot passed is FreeShapeSaveIn - 1. For example, FreeShapeSaveIn 2
                    // corrects slot 1.
                    iRet = _autoGeoBlendController.ExecuteBlackCorrectFreeShape(iIAAutoScreenProject, adjustTime, ref resultList, onBlackCorrectLoadImageCallBack, contents.FreeShapeSaveIn - 1, targetMode);
                }, continuework: () =>
                {
                    _autoGeoBlendController.StopBlackCorrect(iIAAutoScreenProject);
                    isCancel = true;
                }, title: LanguageUtils.GetLanguageText("O_CA_GB_Running"), content: LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"), isEnabledBtn: true, cancelBtnContent: LanguageUtils.GetLanguageText("GL_Abort"));

                if (isCancel == true)
                {
                    break;
                }

                //無論Result最後成功失敗都當作一個history紀錄。
                if (iRet == 0 || iRet == 7006)
                {
                    ProgressBarWindow.ShowDialog(work: () =>
                    {
                        if (iRet == 0)
                        {
                            // History entries for free shape are saved from the temp folder, where
                            // the correction writes its images.
                            AutoAdjustVm.SaveHistory(AdjustResultTypes.AutoAdjustOK,ProjectFileUtils.GetAutoAjustBlkTempDir(contents.ObjId));
                        }
                        else
                        {
                            AutoAdjustVm.SaveHistory(AdjustResultTypes.AutoAdjustNG,ProjectFileUtils.GetAutoAjustBlkTempDir(contents.ObjId));
                        }
                    });
                    RefreshHistoryView();

                    SetHistoryBlackModelData();
                    SaveLatestData(this.DataGridItemSource.Count - 1);
                    // For each projector whose saved pre-adjust settings contain an "EB" entry,
                    // that entry is replaced with valueIdx FreeShapeSaveIn + 2. For example,
                    // FreeShapeSaveIn 1 stores 3. The restore below then applies that value
                    // instead of the old one.
                    foreach (var pjlayout in contents.PjLayoutInfo.PjLayoutList)
                    {
                        foreach (var id in pjlayout.DevicseID)
                        {
                            IIAPjCmdValueSet value = new IIAPjCmdValueSet();
                            value.valueIdx = contents.FreeShapeSaveIn + 2;
                            if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(id) && ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[id].ContainsKey("EB"))
                                ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[id]["EB"] = value;
                        }
                    }
                    //成功離開
                    if (iRet == 0)
                    {
                        blnValue = true;
                    }
                    else if (adjustTime < 1)
                    {
                        adjustTime++;
                        var retVal = Views.Windows.AutoAdjust.BlackLev.RerunConfirmBlackLevAutoAdjustPopWindow.ShowWarningDialog(null, "WM_Onsite_ABNotCompleted_Title", "WM_Onsite_ABNotCompleted_Content", "GL_Continue", "O_CA_Bk_Done", this);
                        if (retVal == true)
                        {
                            blnValue = false;
                        }
                        else
                        {
                            blnValue = true;
                        }
                    }
                    else
                    {
                        blnValue = true;
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.OnSite_AutoBlackNotCompletedErrorCode);
                    }
                }
                else
                {
                    switch (iRet)
                    {
                        case 7001:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadEBinfoDataErrorCode);
                            break;
                        case 7002:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointDataErrorCode);
                            break;
                        case 7004:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_AreaExtractionErrorCode);
                            break;
                        case 7005:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadFileErrorCode);
                            break;
                        case 7007:
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_SamplingAreaErrorCode);
                            break;
                        default:
                            MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText("O_CA_Bk_Msg_Failed"), LanguageUtils.GetLanguageText("O_CA_Bk_Msg_Failed_1"));
                            break;
                    }

                    blnValue = true;
                }
            } while (blnValue == false);

            if (blnValue && !isCancel)
            {
                ProgressBarWindow.ShowDialog(() =>
                {
                    // Same restore flags as in the standard path: -17, with only the bit worth 16
                    // cleared.
                    int a = 16;
                    a = ~a;
                    _autoGeoBlendController.RestoreAllFmpOutputSetting(contents!, ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings, (RestoreSettingType)a);
                });
                if (iRet == 0)
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CA_GB_Msg_Completed"), LanguageUtils.GetLanguageText("O_CA_Bk_Msg_Completed"));
                }
            }
        }

        /// <summary>
        /// Uploads an all-black reset image into save slot FreeShapeSaveIn - 1 of every projector,
        /// and deletes each projector's cached bl_freeshape image for that slot.
        /// </summary>
        public void BlackLevelFreeShapeReset()
        {
            if (contents == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }
            // A single reset image in the temp folder is shared by all projectors.
            string blackpngpath = System.IO.Path.Combine(ProjectFileUtils.GetAutoAjustBlkTempDir(contents.ObjId), "black_reset.png");
            List<string> deviceIdList = new();
            // Non-empty device IDs are gathered from all layouts in layout order. The position in
            // this list is also the projector number used in file names elsewhere.
            for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count(); i++)
            {
                List<string> temp = contents.PjLayoutInfo.PjLayoutList[i]
                    .DevicseID
                    .Where(x => !string.IsNullOrEmpty(x))
                    .ToList();
                for (int j = 0; j < temp.Count; j++)
                {
                    if (!string.IsNullOrEmpty(temp[j]))
                        deviceIdList.Add(temp[j]);
                }
            }

            for (int i = 0; i < deviceIdList.Count(); i++)
            {
                string devicesid = deviceIdList[i];
                ProjectorObject? project = IIAController.Controller.MasterDataManager.Default.GetObject(devicesid) as ProjectorObject;
                // The reset image is created only when missing, using the resolution of the
                // projector being processed at that moment. Later projectors reuse the same file,
                // whatever their own resolution.
                if (!File.Exists(blackpngpath))
                {
                    OpencvUtilController _opencvController = new OpencvUtilController();
                    if (project != null)
                    {
                        int width = (int)project.ProjectorInfo.ResolutionWidth;
                        int height = (int)project.ProjectorInfo.ResolutionHeight;
                        _opencvController.CreateBlackLevelResetPng(width, height, blackpngpath);
                    }
                }
                // The same black image is sent as three entries, one per colour channel.
                IIAFmpCgiContent fmpContent = new IIAFmpCgiContent();
                IIAFmpCgiData dataR = new IIAFmpCgiData();
                dataR.DataType = FmpCgiDataTypes.FOURCC_FREESHAPE_R_NODE;
                dataR.Data = File.ReadAllBytes(blackpngpath);
                fmpContent.FmpCgiDataList.Add(dataR);

                IIAFmpCgiData dataG = new IIAFmpCgiData();
                dataG.DataType = FmpCgiDataTypes.FOURCC_FREESHAPE_R_NODE;
                dataG.Data = File.ReadAllBytes(blackpngpath);
                fmpContent.FmpCgiDataList.Add(dataG);

                IIAFmpCgiData dataB = new IIAFmpCgiData();
                dataB.DataType = FmpCgiDataTypes.FOURCC_FREESHAPE_R_NODE;
                dataB.Data = File.ReadAllBytes(blackpngpath);
                fmpContent.FmpCgiDataList.Add(dataB);

                var lastController = GetProjectorControllerById(devicesid);
                // Uploads into slot FreeShapeSaveIn - 1. For example, FreeShapeSaveIn 1 targets
                // slot 0.
                lastController.UploadFreeShapeData(fmpContent, contents.FreeShapeSaveIn - 1, FmpCgiDataTypes.FOURCC_FREESHAPE_R_NODE);
                if (project != null)
                {
                    // The cached file name combines the projector's object space path with
                    // bl_freeshape and the slot number, for example bl_freeshape0.png for slot 0.
                    var pjSaveSpaceFilePath = ProjectManager.GetInstance().GetObjectSpace(project!);
                    string fullpath_save_bl = pjSaveSpaceFilePath + string.Format("bl_freeshape{0}.png", contents.FreeShapeSaveIn - 1);
                    if (File.Exists(fullpath_save_bl))
                    {
                        File.Delete(fullpath_save_bl);
                    }
                }
            }
        }

        /// <summary>
        /// Downloads every projector's current free-shape images from slot FreeShapeSaveIn - 1 into
        /// the contents folder as R, G and B files. Missing channels are filled with a black image
        /// sized to that projector.
        /// </summary>
        private void DownloadBlackLevelFreeShapeData()
        {
            if (contents == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }
            string imgpath_blackR = String.Empty;
            string imgpath_blackG = String.Empty;
            string imgpath_blackB = String.Empty;
            List<string> deviceIdList = new();
            string save_root = Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contents.ObjId);
            for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count(); i++)
            {
                List<string> temp = contents.PjLayoutInfo.PjLayoutList[i]
                    .DevicseID
                    .Where(x => !string.IsNullOrEmpty(x))
                    .ToList();
                for (int j = 0; j < temp.Count; j++)
                {
                    if (!string.IsNullOrEmpty(temp[j]))
                        deviceIdList.Add(temp[j]);
                }
            }
            OpencvUtilController _opencvController = new OpencvUtilController();
            for (int i = 0; i < deviceIdList.Count(); i++)
            {
                string deviceid = deviceIdList[i];
                // Files are numbered from the projector's position in the list, starting at 1 and
                // padded to two digits. The first projector gets projector_blackR_01.png.
                imgpath_blackR = Path.Combine(save_root, "projector_blackR_" + (i + 1).ToString("00") + ".png");
                imgpath_blackG = Path.Combine(save_root, "projector_blackG_" + (i + 1).ToString("00") + ".png");
                imgpath_blackB = Path.Combine(save_root, "projector_blackB_" + (i + 1).ToString("00") + ".png");
                ProjectorController lastController = GetProjectorControllerById(deviceid);
                ProjectorObject? project = IIAController.Controller.MasterDataManager.Default.GetObject(deviceid) as ProjectorObject;
                IIAFmpCgiContent fmpContent = new IIAFmpCgiContent();
                if (lastController != null && project != null)
                {
                    // The files are written only when the download returns exactly three entries
                    // and none of them is empty. Otherwise any existing files are left unchanged.
                    fmpContent = lastController.DownloadFreeShapeData(contents.FreeShapeSaveIn - 1, FmpCgiDataTypes.FOURCC_FREESHAPE_R_NODE);
                    if (fmpContent.FmpCgiDataList.Count == 0x03
                        && fmpContent.FmpCgiDataList[0].Data.Length != 0x00
                        && fmpContent.FmpCgiDataList[1].Data.Length != 0x00
                        && fmpContent.FmpCgiDataList[2].Data.Length != 0x00)
                    {
                        File.WriteAllBytes(imgpath_blackR, fmpContent.FmpCgiDataList[0].Data);
                        File.WriteAllBytes(imgpath_blackG, fmpContent.FmpCgiDataList[1].Data);
                        File.WriteAllBytes(imgpath_blackB, fmpContent.FmpCgiDataList[2].Data);
                    }
                }
                // If any channel file is still missing, a black init image is created for this
                // projector, and only the missing channels are copied from it. Channel files that
                // already exist are kept.
                if (!File.Exists(imgpath_blackR) || !File.Exists(imgpath_blackG) || !File.Exists(imgpath_blackB))
                {
                    var initblackimagepath = Path.Combine(save_root, "projector_black_init" + (i + 1).ToString("00") + ".png");
                    if (project != null)
                    {
                        int width = (int)project.ProjectorInfo.ResolutionWidth;
                        int height = (int)project.ProjectorInfo.ResolutionHeight;
                        _opencvController.CreateBlackLevelResetPng(width, height, initblackimagepath);
                    }
                    if (File.Exists(initblackimagepath))
                    {
                        if (!File.Exists(imgpath_blackR))
                        {
                            File.Copy(initblackimagepath, imgpath_blackR);
                        }
                        if (!File.Exists(imgpath_blackG))
                        {
                            File.Copy(initblackimagepath, imgpath_blackG);
                        }
                        if (!File.Exists(imgpath_blackB))
                        {
                            File.Copy(initblackimagepath, imgpath_blackB);
                        }
                    }
                }
            }
        }

        private void CreateMaskingBlackPng()
        {

            // Runs on the UI dispatcher because the panel reads its polygon from the UI to build
            // the mask image.
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (projectorContentsBlackLevelAdjustPanel != null)
                {
                    projectorContentsBlackLevelAdjustPanel.CreateMaskingBlackPng(contents);
                }
            });

        }

        /// <summary>
        /// RmiaBlackCorrectCallBack
        /// </summary>
        /// <param name="value"></param>
        private void RmiaBlackCorrectCallBack(byte[] value)
        {
            if (contents == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }
            // The callback receives a path as bytes. They are decoded with Encoding.Default and
            // trailing NUL characters are removed.
            string imgFileFullPath = Encoding.Default.GetString(value).TrimEnd('\0');
            Application.Current.Dispatcher.Invoke(delegate
            {
                // The contents root is stripped from the path before matching, so only the three
                // digits after "Cam" below it are read. Example: testK\Cam002\x.png gives "002",
                // then 2, then camera layout index 1.
                string pattern = @"Cam(\d{3})";
                string rootPath = $"{ProjectManager.GetInstance().GetWorkspace()}\\{contents.ObjId}\\";
                Match match = Regex.Match(imgFileFullPath.Replace(rootPath, string.Empty), pattern);
                if (match.Success)
                {
                    string result = match.Groups[1].Value.Replace("Cam", "").ToString();
                    // int.Parse on the three matched digits, minus 1, gives the index into
                    // CamLayoutList.
                    var camLayout = contents.CamLayoutInfo.CamLayoutList[int.Parse(result) - 1];
                    CameraObject? cameraInfo = IIAController.Controller.MasterDataManager.Default.CameraList.FirstOrDefault(x => x.ObjId.Equals(camLayout.CameraID));

                    //Handler one Camera please
                    if (cameraInfo != null)
                    {
                        // Free-shape previews go to the black-level panel and standard previews to
                        // the adjust panel. Each panel keeps one entry per camera ID: an existing
                        // entry gets the new image path, otherwise a new entry is added.
                        if (contents.FreeShapeSaveIn > 0)
                        {
                            if (projectorContentsBlackLevelAdjustPanel != null)
                            {
                                if (projectorContentsBlackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Count() == 0)
                                {
                                    projectorContentsBlackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea()
                                    {
                                        CameraID = cameraInfo.ObjId,
                                        CameraName = cameraInfo.ObjName,
                                        ResultImagePath = imgFileFullPath
                                    });
                                }
                                else
                                {
                                    var imgview = projectorContentsBlackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.FirstOrDefault(x => x.CameraID.Equals(cameraInfo.ObjId));
                                    if (imgview != null)
                                    {
                                        imgview.ResultImagePath = imgFileFullPath;
                                    }
                                    else
                                    {
                                        projectorContentsBlackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea()
                                        {
                                            CameraID = cameraInfo.ObjId,
                                            CameraName = cameraInfo.ObjName,
                                            ResultImagePath = imgFileFullPath
                                        });
                                    }
                                }
                            }
                            else
                            {
                                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("projectorContentsBlackLevelAdjustPanel is null")));
                            }
                        }
                        else
                        {
                            if (projectorContentsAdjustPanel != null)
                            {
                                if (projectorContentsAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Count() == 0)
                                {
                                    projectorContentsAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea()
                                    {
                                        CameraID = cameraInfo.ObjId,
                                        CameraName = cameraInfo.ObjName,
                                        ResultImagePath = imgFileFullPath
                                    });
                                }
                                else
                                {
                                    var imgview = projectorContentsAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.FirstOrDefault(x => x.CameraID.Equals(cameraInfo.ObjId));
                                    if (imgview != null)
                                    {
                                        imgview.ResultImagePath = imgFileFullPath;
                                    }
                                    else
                                    {
                                        projectorContentsAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea()
                                        {
                                            CameraID = cameraInfo.ObjId,
                                            CameraName = cameraInfo.ObjName,
                                            ResultImagePath = imgFileFullPath
                                        });
                                    }
                                }
                            }
                            else
                            {
                                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("projectorContentsAdjustPanel is null")));
                            }
                        }
                    }

                }
            });
        }

        /// <summary>
        /// RefreshHistoryView
        /// </summary>
        public void RefreshHistoryView()
        {
            // History is read from master data by ObjectId, not from the cached contents field.
            // Only the first camera layout's history is used.
            var contentsAreaInfo = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            if (contentsAreaInfo != null)
            {
                DataGridItemSource.Clear();
                var firstCamLayout = contentsAreaInfo.CamLayoutInfo.CamLayoutList[0];
                foreach (var item in firstCamLayout.BlackLevelHistory)
                {
                    var result = new ExecuteResult();
                    // The entry at position 0 is always shown as Original with "---" as its
                    // result. Other entries take the number after "Attempt" in their name, so
                    // "Attempt3" is shown as the localized attempt label followed by 3.
                    if (firstCamLayout.BlackLevelHistory.IndexOf(item) == 0)
                    {
                        result.Date = item.UpdateTime;
                        result.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Original");
                        result.Result = "---";
                    }
                    else
                    {
                        var index = item.Name.Replace("Attempt", "");
                        result.Date = item.UpdateTime;
                        result.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Attempt") + index;
                        // OK and NG results get localized text. Any other AdjustResult leaves
                        // Result unset on the row.
                        if (item.AdjustResult == AdjustResultTypes.AutoAdjustOK)
                        {
                            result.Result = LanguageUtils.GetLanguageText("GL_OK");
                        }
                        else if (item.AdjustResult == AdjustResultTypes.AutoAdjustNG)
                        {
                            result.Result = LanguageUtils.GetLanguageText("O_CA_NotCompleted");
                        }
                    }
                    DataGridItemSource.Add(result);
                }
            }
        }

        /// <summary>
        /// SetBlackModelData
        /// </summary>
        public void SetHistoryBlackModelData()
        {
            if (projectorContentsBlackLevelAdjustPanel == null)
            {
                return;
            }

            var contentsArea = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            if (contentsArea == null)
            {
                return;
            }

            List<AutoAdjustHistory>? histories = contentsArea.CamLayoutInfo.CamLayoutList[0].BlackLevelHistory;
            if (histories == null)
            {
                return;
            }

            // Only the newest history entry, at histories.Count - 1, receives BlackLevelData.
            // Earlier entries keep what they already had.
            for (int hisIdx = 0; hisIdx < histories.Count; hisIdx++)
            {
                BlackLevelDataModel blackData = new BlackLevelDataModel();
                if (hisIdx == histories.Count - 1)
                {
                    // Polygon points and control points are stored, truncated to int, only when
                    // the target area is 1 and the panel has a current polygon. The calculation
                    // area is stored in every case.
                    if (projectorContentsBlackLevelAdjustPanel.GetCurrentpolygon != null && TargetAreaIdx == 1)
                    {
                        foreach (var point in projectorContentsBlackLevelAdjustPanel.GetCurrentpolygon.PointCollection)
                        {
                            blackData.PointCollection.Add(new IIAPoint() { X = (int)point.X, Y = (int)point.Y });
                        }
                        foreach (var point in projectorContentsBlackLevelAdjustPanel.GetCurrentpolygon.ContrlPointCollection)
                        {
                            blackData.ContrlPointCollection.Add(new IIAPoint() { X = (int)point.X, Y = (int)point.Y });
                        }
                        blackData.CanvasLeft = projectorContentsBlackLevelAdjustPanel.GetCurrentpolygon.CanvasLeft;
                        blackData.CanvasTop = projectorContentsBlackLevelAdjustPanel.GetCurrentpolygon.CanvasTop;
                    }
                    blackData.CalculationAreaValue = (CalculationAreaType)TargetAreaIdx;
                    histories[hisIdx].BlackLevelData = blackData;
                }
            }
        }

        public int RestoreProjectorFreeShape(string dirPath, int index, ContentsOutlineObject contentArea)
        {
            //恢復到個設置的index。
            int result = 0;
            // History row 0 maps to the Original folder and row N to AttemptN, under
            // AutoAdustHistory\blacklevel.
            if (index == 0)
            {
                dirPath += "\\AutoAdustHistory\\blacklevel\\Original";
            }
            else
            {
                dirPath += @"\AutoAdustHistory\blacklevel\Attempt" + index.ToString();
            }
            List<string> deviceIdList = new();
            for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count(); i++)
            {
                List<string> temp = contentArea.PjLayoutInfo.PjLayoutList[i]
                    .DevicseID
                    .Where(x => !string.IsNullOrEmpty(x))
                    .ToList();
                for (int j = 0; j < temp.Count; j++)
                {
                    if (!string.IsNullOrEmpty(temp[j]))
                        deviceIdList.Add(temp[j]);
                }
            }

            // Projector numbering follows the same device order as
            // DownloadBlackLevelFreeShapeData, so file _01 goes back to the first device.
            // File.ReadAllBytes throws when a channel file is missing.
            for (int i = 0; i < deviceIdList.Count(); i++)
            {
                string deviceId = deviceIdList[i];
                string imgpathR = dirPath + "\\projector_blackR_" + (i+1).ToString("00") + ".png";
                string imgpathG = dirPath + "\\projector_blackG_" + (i + 1).ToString("00") + ".png";
                string imgpathB = dirPath + "\\projector_blackB_" + (i + 1).ToString("00") + ".png";
                IIAFmpCgiContent fmpContent = new IIAFmpCgiContent();
                IIAFmpCgiData dataR = new IIAFmpCgiData();
                dataR.DataType = FmpCgiDataTypes.FOURCC_FREESHAPE_R_NODE;
                dataR.Data = File.ReadAllBytes(imgpathR);
                fmpContent.FmpCgiDataList.Add(dataR);

                IIAFmpCgiData dataG = new IIAFmpCgiData();
                dataG.DataType = FmpCgiDataTypes.FOURCC_FREESHAPE_R_NODE;
                dataG.Data = File.ReadAllBytes(imgpathG);
                fmpContent.FmpCgiDataList.Add(dataG);

                IIAFmpCgiData dataB = new IIAFmpCgiData();
                dataB.DataType = FmpCgiDataTypes.FOURCC_FREESHAPE_R_NODE;
                dataB.Data = File.ReadAllBytes(imgpathB);
                fmpContent.FmpCgiDataList.Add(dataB);

                ProjectorController lastController = GetProjectorControllerById(deviceId);
                if (contents != null)
                {
                    // Uploads into slot FreeShapeSaveIn - 1 and deletes the cached bl_freeshape
                    // file for that slot, as BlackLevelFreeShapeReset does.
                    lastController.UploadFreeShapeData(fmpContent, contents.FreeShapeSaveIn - 1, FmpCgiDataTypes.FOURCC_FREESHAPE_R_NODE);
                    ProjectorObject? project = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId) as ProjectorObject;
                    if (project != null)
                    {
                        var pjSaveSpaceFilePath = ProjectManager.GetInstance().GetObjectSpace(project!);
                        string fullpath_save_bl = pjSaveSpaceFilePath + string.Format("bl_freeshape{0}.png", contents.FreeShapeSaveIn - 1);
                        if (File.Exists(fullpath_save_bl))
                        {
                            File.Delete(fullpath_save_bl);
                        }
                    }
                }
                else
                {
                    LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                }
            }
            // Always returns 0.
            return result;
        }

        /// <summary>
        /// 執行還原時的EE設置
        /// </summary>
        /// <param name="sender">Sender</param>
        [RelayCommand]
        public void Restore(object sender)
        {
            // Nothing happens until a history row is selected.
            if (SelectedHistoryRow < 0)
            {
                return;
            }
            //還原LOCK住防止其他應用版向更新。
            if (WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId, true)).Response.Equals(bool.FalseString))
            {
                return;
            }

            var contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            if (contentArea == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null")));
                return;
            }

            // The history folders are located under workspace\ObjId.
            string saveFolderPath = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contentArea.ObjId);

            ProgressBarWindow.ShowDialog(owner: null, work: () =>
            {
                // Black level is turned on for all FMP devices and the EB setting is marked as
                // changed before the stored result is written back.
                AutoAdjustVm.SetAllFmpBlackLevelOnOff(true);
                _autoGeoBlendController.UpdateProjectorEBOldSetting(ObjectId, true);

                // The standard mode reads the projector result stored for the selected row.
                // Free-shape mode uploads that row's saved images.
                if (contentArea.FreeShapeSaveIn == 0)
                {
                    AutoAdjustVm.ReadProjectorResultByIndex(saveFolderPath, SelectedHistoryRow, contentArea);
                }
                else
                {
                    //获取model中记录的FreeShapeIndex通过这次去恢復特定資料
                    RestoreProjectorFreeShape(saveFolderPath, SelectedHistoryRow, contentArea);
                }

                // Geo link is re-enabled only in standard mode. The black test pattern is set once
                // per projector layout in either mode.
                contentArea.PjLayoutInfo.PjLayoutList.ForEach(x =>
                {
                    if (contentArea.FreeShapeSaveIn == 0 && contentArea.ContentsOutlineTypes == ContentsOutlineTypes.Projector)
                    {
                        foreach (var id in x.DevicseID)
                        {
                            if (!string.IsNullOrEmpty(id))
                            {
                                var pj = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, id) as ProjectorController;
                                if (pj != null && pj.IsSupportBlackLevelGeoLink())
                                {
                                    GeoLinkedEnabled = true;
                                    IsCheckGeoLinked = true;
                                    pj.SetBlackLevelGeoLink(IsCheckGeoLinked);
                                }
                            }
                        }
                    }
                    AutoAdjustVm.AllFmpSetBlackTestPattern();
                });

                // Waits two seconds before capturing. Each camera then captures to
                // testK\CamNNN\ContentsArea_Capture.png under the contents folder, numbered from 1
                // with three digits: the first camera writes Cam001.
                System.Threading.Thread.Sleep(2000);
                for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count(); i++)
                {
                    var camLayout = contentArea.CamLayoutInfo.CamLayoutList[i];
                    string imgFileFullPath = string.Format("{0}\\testK\\Cam" + (i + 1).ToString("000") + "\\ContentsArea_Capture.png", saveFolderPath);
                    CameraController? cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camLayout.CameraID) as CameraController;
                    if (cameraController != null)
                    {
                        cameraController.Capture(imgFileFullPath);
                    }
                    CameraObject? cameraInfo = IIAController.Controller.MasterDataManager.Default.CameraList.FirstOrDefault(x => x.ObjId.Equals(camLayout.CameraID));
                    // Previews are updated on the UI thread with the same one-entry-per-camera
                    // rule as RmiaBlackCorrectCallBack.
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        //Handler one Camera please
                        if (cameraInfo != null)
                        {
                            if (contentArea.FreeShapeSaveIn > 0)
                            {
                                if (projectorContentsBlackLevelAdjustPanel != null)
                                {
                                    if (projectorContentsBlackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Count() == 0)
                                    {
                                        projectorContentsBlackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea()
                                        {
                                            CameraID = cameraInfo.ObjId,
                                            CameraName = cameraInfo.ObjName,
                                            ResultImagePath = imgFileFullPath
                                        });
                                    }
                                    else
                                    {
                                        var imgview = projectorContentsBlackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.FirstOrDefault(x => x.CameraID.Equals(cameraInfo.ObjId));
                                        if (imgview != null)
                                        {
                                            imgview.ResultImagePath = imgFileFullPath;
                                        }
                                        else
                                        {
                                            projectorContentsBlackLevelAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea()
                                            {
                                                CameraID = cameraInfo.ObjId,
                                                CameraName = cameraInfo.ObjName,
                                                ResultImagePath = imgFileFullPath
                                            });
                                        }
                                    }
                                }
                                else
                                {
                                    LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("projectorContentsBlackLevelAdjustPanel is null")));
                                }
                            }
                            else
                            {
                                if (projectorContentsAdjustPanel != null)
                                {
                                    if (projectorContentsAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Count() == 0)
                                    {
                                        projectorContentsAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea()
                                        {
                                            CameraID = cameraInfo.ObjId,
                                            CameraName = cameraInfo.ObjName,
                                            ResultImagePath = imgFileFullPath
                                        });
                                    }
                                    else
                                    {
                                        var imgview = projectorContentsAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.FirstOrDefault(x => x.CameraID.Equals(cameraInfo.ObjId));
                                        if (imgview != null)
                                        {
                                            imgview.ResultImagePath = imgFileFullPath;
                                        }
                                        else
                                        {
                                            projectorContentsAdjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea()
                                            {
                                                CameraID = cameraInfo.ObjId,
                                                CameraName = cameraInfo.ObjName,
                                                ResultImagePath = imgFileFullPath
                                            });
                                        }
                                    }
                                }
                                else
                                {
                                    LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("projectorContentsAdjustPanel is null")));
                                }
                            }
                        }
                    });
                }
            }, completeWork: () =>
            {
            }, title: string.Empty, content: string.Empty, isEnabledBtn: false, cancelBtnContent: string.Empty, continuework: null);

            // After the dialog, the selected row's saved polygon and target area are applied to
            // the panel.
            AutoAdjustHistory? historyData = contentArea.CamLayoutInfo.CamLayoutList[0].BlackLevelHistory[SelectedHistoryRow];
            if (historyData != null && projectorContentsBlackLevelAdjustPanel != null)
            {
                // A stored polygon with both point lists non-empty replaces the current one under
                // _polygonGuid and is selected as the mask. Otherwise any existing polygon is
                // removed.
                if (historyData!.BlackLevelData!.PointCollection.Count > 0 &&
                    historyData!.BlackLevelData!.ContrlPointCollection.Count > 0)
                {
                    Polygon.Remove(_polygonGuid);
                    projectorContentsBlackLevelAdjustPanel.RemoveUIElement(_polygonGuid);
                    projectorContentsBlackLevelAdjustPanel.AddPolygon(_polygonGuid, 1, CubicBezierPolygon.AddShapeUIType.BlackLevelPage,
                          historyData!.BlackLevelData!.PointCollection, historyData!.BlackLevelData!.ContrlPointCollection, historyData!.BlackLevelData!.CanvasLeft, historyData!.BlackLevelData!.CanvasTop);
                    projectorContentsBlackLevelAdjustPanel.SetMaskSelected(_polygonGuid, true, false, 1.0, false);
                    Polygon.Add(_polygonGuid, projectorContentsBlackLevelAdjustPanel.GetCurrentpolygon);
                }
                else
                {
                    if (Polygon.Count > 0)
                    {
                        Polygon.Remove(_polygonGuid);
                        projectorContentsBlackLevelAdjustPanel.RemoveUIElement(_polygonGuid);
                    }
                }
                // Setting TargetAreaIdx also forwards the value to the panel through
                // OnPropertyChanged.
                TargetAreaIdx = (int)historyData!.BlackLevelData!.CalculationAreaValue;
            }
            // The restored row becomes the latest entry on disk.
            SaveLatestData(SelectedHistoryRow);
        }

        /// <summary>
        /// 讀取Camera List
        /// </summary>
        [RelayCommand]
        public void LoadCameraList()
        {
            // The list is rebuilt from scratch each time, with the ALL entry always first.
            CameraList.Clear();
            CameraInfoItem cameraInfo = new CameraInfoItem();
            cameraInfo.CameraID = "1";
            cameraInfo.CameraName = "ALL";
            cameraInfo.IsShow = true;
            CameraList.Add(cameraInfo);
            ContentsOutlineObject? baseData = (ContentsOutlineObject?)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (baseData != null)
            {
                foreach (var item in baseData.CamLayoutInfo.CamLayoutList)
                {
                    // Each camera layout adds one entry, using the camera object's ID and name.
                    var cameraFirstObj = IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID);
                    var cameraItem = new CameraInfoItem();
                    cameraItem.CameraID = cameraFirstObj.ObjId;
                    cameraItem.CameraName = cameraFirstObj.ObjName;
                    cameraItem.IsShow = true;
                    CameraList.Add(cameraItem);
                    // A camera gets its cameraDic entry only once, with both flags false. Entries
                    // are never removed here, so flags persist across reloads.
                    if (!cameraDic.Keys.Contains(cameraFirstObj.ObjId))
                    {
                        //Exposure, DetectGrid
                        cameraDic.Add(cameraFirstObj.ObjId, new bool[2]);
                    }
                }
            }
            // Index 0 is always the "ALL" entry, whose ID is "1". An index outside CameraList
            // falls back to it.
            if (SelectIndex < 0 || SelectIndex >= CameraList.Count)
            {
                SelectIndex = 0;
            }
            SelectValue = CameraList[SelectIndex].CameraID;
        }

        /// <summary>
        /// 讀取Check Point檔案中有效的點
        /// </summary>
        /// <param name="path">檔案路徑</param>
        /// <returns></returns>
        private ObservableCollection<System.Windows.Point>? ShowCheckPoint(string path)
        {
            // Returns the points whose valid-point column matches the valid-point marker. Returns
            // null when the file is missing or when any line fails, for example a line with too
            // few columns.
            ObservableCollection<System.Windows.Point> points = new ObservableCollection<System.Windows.Point>();
            try
            {
                if (File.Exists(path))
                {
                    foreach (string line in Extensions.Extensions.GetTrimValue(File.ReadAllLines(path)))
                    {
                        string[] values = line.Split(",", StringSplitOptions.None);
                        if (values[CommonConst.READ_CSV_VALID_POINT_COLUMN].Equals(CommonConst.READ_CSV_IS_VALID_POINT))
                        {
                            bool isX = double.TryParse(values[CommonConst.READ_CSV_VALID_POINT_X], out double x);
                            // The non-short-circuit & makes both parses run. A point is added only
                            // when X and Y both parse.
                            if (double.TryParse(values[CommonConst.READ_CSV_VALID_POINT_Y], out double y) & isX)
                            {
                                points.Add(new System.Windows.Point(x, y));
                            }
                        }
                    }
                    return points;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 反轉影像
        /// </summary>
        /// <param name="bitmapImage">來源影像</param>
        /// <returns></returns>
        private System.Windows.Media.Imaging.BitmapSource InvertIMG(System.Windows.Media.Imaging.BitmapSource bitmapImage)
        {
            // Images that are not 1 bit per pixel are converted to Gray8 first, so each pixel is
            // one byte.
            var source = bitmapImage.Format.BitsPerPixel == 1 ? bitmapImage : new System.Windows.Media.Imaging.FormatConvertedBitmap(bitmapImage, System.Windows.Media.PixelFormats.Gray8, null, 0);
            int stride = (source.PixelWidth * source.Format.BitsPerPixel + 31) / 32 * 32;
            byte[] pixels = new byte[source.PixelHeight * stride];
            source.CopyPixels(pixels, stride, 0);
            for (int y = 0; y < source.PixelHeight; y++)
            {
                for (int x = 0; x < source.PixelWidth; x++)
                {
                    int idx = y * stride + x;
                    // Each byte is replaced by 255 minus its value. For example, 40 becomes 215.
                    pixels[idx] = (byte)(255 - pixels[idx]);
                }
            }
            if (source.Format.BitsPerPixel == 1)
            {
                return System.Windows.Media.Imaging.BitmapSource.Create(source.PixelWidth, source.PixelHeight, 96, 96, System.Windows.Media.PixelFormats.BlackWhite, null, pixels, stride);
            }
            return System.Windows.Media.Imaging.BitmapSource.Create(source.PixelWidth, source.PixelHeight, 96, 96, System.Windows.Media.PixelFormats.Gray8, null, pixels, stride);
        }

        /// <summary>
        /// 建立白色Png檔案
        /// </summary>
        private void CreateWhitePngFile(int width, int height, string filePath)
        {
            // Creates a 24-bit RGB bitmap of the given size, fills it with white and saves it as
            // PNG. The graphics object is released before the save.
            using (Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                }
                bitmap.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        /// <summary>
        /// Save Latest Data
        /// </summary>
        /// <param name="historyIndex"></param>
        /// <returns></returns>
        public int SaveLatestData(int historyIndex)
        {
            int result = 0;
            // Writes "HistoryNo=N" to LatestBlackLevel.ini in workspace\ObjectId, replacing the
            // file's earlier content. Always returns 0.
            var fileFullPath = $"{ProjectManager.GetInstance().GetWorkspace()}\\{ObjectId}\\{LatestBlackLevelFileName}";
            File.WriteAllText(fileFullPath, $"HistoryNo={historyIndex}");
            return result;
        }

        /// <summary>
        /// Restore Latest Data
        /// </summary>
        /// <returns></returns>
        private int RestoreLatestData()
        {
            int result = 0;
            var fileFullPath = $"{ProjectManager.GetInstance().GetWorkspace()}\\{ObjectId}\\{LatestBlackLevelFileName}";
            // Reads the number after "HistoryNo=". An unparsable value leaves 0, and a value at or
            // beyond the grid row count also falls back to 0. Example: "HistoryNo=5" with three
            // rows gives 0.
            var historyNOStr = 0;
            if (File.Exists(fileFullPath))
            {
                if (Int32.TryParse(File.ReadAllText(fileFullPath).Replace("HistoryNo=", ""), out historyNOStr))
                {
                    if (historyNOStr >= DataGridItemSource.Count)
                    {
                        historyNOStr = 0;
                    }
                }
            }
            AutoAdjustVm.RecoveryFmpBlackPng(historyNOStr);
            return result;
        }

        /// <summary>
        /// Plain data holder made of camera and result nodes. Its fields are public and have no
        /// logic.
        /// </summary>
        public class CheckPointResult
        {
            public List<CameraNode> camera;
            public DateTime date;
            public int n_camera;
            public int n_result;
            public List<ResultNode> result;

            public class CameraNode
            {
                public int camera_id;
                public bool is_flip;
                public int roate;
            }

            public class ResultNode
            {
                public double effective_point_ratio;
                public string file_name;
                public bool is_valid;
            }
        }

        /// <summary>
        /// File name shared by SaveLatestData and RestoreLatestData.
        /// </summary>
        public static string LatestBlackLevelFileName = "LatestBlackLevel.ini";

        /// <summary>
        /// 自動執行對焦到你選擇的Camera
        /// </summary>
        public void AutoSetUpToCamera()
        {
            if (contents == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }

            // Runs black-level exposure for the selected camera ID, where "1" is ALL.
            ExposureInfoOutPutResults = _autoExposure.ExposureExecute(SelectValue, contents, 1, ExposureType.BlackLevel, default(RmiaRect));
            // If any result carries an error code, an error dialog is shown, and each returned
            // camera's exposure flag is set to whether its own result succeeded. Otherwise every
            // returned camera is marked exposed. Cameras missing from the results keep their
            // flags.
            if (ExposureInfoOutPutResults.ToList().Where(x => string.IsNullOrEmpty(x.ResultErrorCodel) == false).ToList().Count() > 0)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ExposureErrorCode);
                foreach (var item in ExposureInfoOutPutResults)
                {
                    if (cameraDic.ContainsKey(item.CameraID))
                    {
                        if (!string.IsNullOrEmpty(item.ResultErrorCodel))
                            cameraDic[item.CameraID][0] = false;
                        else
                            cameraDic[item.CameraID][0] = true;
                    }
                }
            }
            else
            {
                if (ExposureInfoOutPutResults.Count() > 0)
                {
                    foreach (var item in ExposureInfoOutPutResults)
                    {
                        if (cameraDic.ContainsKey(item.CameraID))
                        {
                            cameraDic[item.CameraID][0] = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 檢查Monochrome是不是開啟
        /// </summary>
        public bool CheckedMonochrome()
        {
            // Only when colour mode is unchecked are the projectors' test patterns turned off and
            // the projectors that cannot run monochrome detection collected. The method returns
            // true when that list is non-empty.
            bool isChecked = false;
            List<string> pjModel = new List<string>();
            ProgressBarWindow.ShowDialog(owner: null, work: () =>
            {
                if (!IsColorModeChecked)
                {
                    _autoGeoBlendController.SetProjectorTestPatternOFF(contents);
                    pjModel = this.ProjectorTypeByFeaturePoints();
                    if (pjModel.Count > 0)
                    {
                        isChecked = true;
                    }
                }
            }, completeWork: () =>
            {
                if (isChecked)
                {
                    // Each projector name becomes one "- name" line in the error dialog.
                    string result = string.Join("\r\n", pjModel.Select(item => $"- {item}"));
                    MessageBoxWindow.ShowDialog(
                        null,
                        MessageBoxWindow.IconType.Error,
                        LanguageUtils.GetLanguageText("EM_O_MonochromeNotSupport_Title"),
                        LanguageUtils.GetLanguageText("EM_O_MonochromeNotSupport_Cause") + "\r\n" + LanguageUtils.GetLanguageText("EM_O_MonochromeNotSupport_Approach") + "\r\n" + result);
                }
            });
            return isChecked;
        }

        /// <summary>
        /// 開始執行Detection Grid Setting
        /// </summary>
        public void StartDetection()
        {
            // Runs feature-point detection for every camera and records the flags that the
            // adjustment relies on.
            var contentArea = contents;
            if (contentArea == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }
            var blackLevelInfo = new GarvoLio.Data.BlackLevelInfo();

            // 检查硬盘可用空间
            if (!Utilities.Utilities.CheckDiskSpaceForAutoAdjust(contentArea, 0))
            {
                return;
            }
            // Every projector is given the geometry save index picked by GeometryDataValue, and
            // its geometry switch is turned on. The loop after the dialog resets both values.
            foreach (var pj_lay in contentArea.PjLayoutInfo.PjLayoutList)
            {
                foreach (var deviceID in pj_lay.DevicseID)
                {
                    if (!string.IsNullOrEmpty(deviceID))
                    {
                        var pj = IIAController.Controller.MasterDataManager.Default.GetObject(deviceID) as ProjectorObject;
                        if (pj != null)
                        {
                            pj.AdjustInfo.GeoSaveInIndex = CommonGlobal.GeometryDataDic.Keys.ToList()[GeometryDataValue];
                            pj.AdjustInfo.GeoSwitchState = true;
                        }
                    }
                }
            }

            bool isCancel = false;
            int result = 0;
            // The helper's cancel flag is reset, so a cancel from an earlier run does not stop
            // this one.
            _autoAdjust._isCancel = isCancel;

            ProgressBarWindow.ShowDialog(owner: null, work: () =>
            {
                foreach (var pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    // A layout with no first device ends the background step early with a
                    // non-zero result, so the error dialog is shown.
                    if (pjLayout.DevicseID.Count <= 0 || string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                    {
                        result = -1;
                        return;
                    }
                }
                // Cameras that have no filter entries get one disabled entry for each device of
                // each layout they reference. Cameras that already have entries keep them.
                foreach (var camLayout in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    if (camLayout.PjObjectFilterList.Count == 0)
                    {
                        foreach (var pjlayoutObjId in camLayout.PjObjIdList)
                        {
                            var pjLayout = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(pjlayoutObjId));
                            if (pjLayout != null)
                            {
                                foreach (var deviceId in pjLayout.DevicseID)
                                {
                                    camLayout.PjObjectFilterList.Add(new PjFilterState(deviceId, false));
                                }
                            }
                            else
                            {
                                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("pjLayout is null")));
                            }
                        }
                    }
                }

                blackLevelInfo.isBlackLevel = 1;
                blackLevelInfo.GeometryDataValue = GeometryDataValue;

                // Checked colour mode selects Region and unchecked selects Pixel.
                int calculationMode = (int)CalculationModeType.Pixel;
                if (IsColorModeChecked)
                    calculationMode = (int)CalculationModeType.Region;

                result = _autoAdjust.ALLAutoAdjustExecute(contentArea, calculationMode, isCancel, _autoGeoBlendController, blackLevelInfo);

                // The detection outputs are copied into the black-level temp folder even when
                // detection did not return 0.
                string srcDir = ProjectFileUtils.GetDetectGridDir(contentArea.ObjId);
                string tmpSaveDir = ProjectFileUtils.GetAutoAjustBlkTempDir(contentArea.ObjId);
                _autoGeoBlendController.TranslateAndCopyPointCsv(contentArea, srcDir, tmpSaveDir);
                CopyGeoPrjFile(srcDir, tmpSaveDir);
            }, completeWork: () =>
            {
                // On success, each camera's results are shown and its detection flag [1] is set.
                // All layouts are then marked as detected and the geometry setting is recorded as
                // the previous value.
                if (result == 0)
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CAM_DS_Title"), LanguageUtils.GetLanguageText("O_PJ_BL_FeaturePointDetect_OK"));
                    CameraInfoOutPutResults.Clear();
                    for (int camIdx = 0; camIdx < contentArea.CamLayoutInfo.CamLayoutList.Count; camIdx++)
                    {
                        //Read Cam Info
                        if (contents != null)
                            CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(camIdx, CameraInfoOutPutResults, contents, blackLevelInfo);

                        //记录资料
                        if (cameraDic.ContainsKey(contentArea.CamLayoutInfo.CamLayoutList[camIdx].CameraID))
                        {
                            cameraDic[contentArea.CamLayoutInfo.CamLayoutList[camIdx].CameraID][1] = true;
                        }
                    }

                    //記錄資料
                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsDetectGridDone = true);
                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForGeo = true);
                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForMask = true);
                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.FeaturePointEnable = true);
                    _autoGeoBlendController.UpdatePeojecotGeoOldSetting(contentArea.ObjId, CommonGlobal.GeometryDataDic.Keys.ToList()[this.GeometryDataValue]);
                }
                else if (isCancel)
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"), null);
                }
                else
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_AutoAdjust_BL_DetectionErrorCode);
                }
                // Detection counts as done only when every camera's flag [1] is true.
                if (cameraDic.FirstOrDefault(x => x.Value[1] == false).Key != null)
                {
                    IsDetectionDone = false;
                }
                else
                {
                    IsDetectionDone = true;
                }
            }, title: LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), content: LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), isEnabledBtn: true, cancelBtnContent: LanguageUtils.GetLanguageText("GL_Abort"), continuework: () =>
            {
                // The first abort cancels detection and marks both the local flag and the helper's
                // flag. Later aborts do nothing.
                if (isCancel == false)
                {
                    _autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
                    _autoAdjust._isCancel = isCancel = true;
                }
            });

            // Each projector is returned to geometry save index 0 and to its original switch
            // state, whatever the outcome.
            foreach (var pj_lay in contentArea.PjLayoutInfo.PjLayoutList)
            {
                foreach (var deviceID in pj_lay.DevicseID)
                {
                    if (!string.IsNullOrEmpty(deviceID))
                    {
                        var pj = IIAController.Controller.MasterDataManager.Default.GetObject(deviceID) as ProjectorObject;
                        if (pj != null)
                        {
                            pj.AdjustInfo.GeoSaveInIndex = 0;
                            pj.AdjustInfo.GeoSwitchState = pj.AdjustInfo.OrigGeoSwitchState;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 清除Camera的Filter設定
        /// </summary>
        /// <param name="contentArea">ContentArea</param>
        private void ClearFilterSetting(ContentsOutlineObject contentArea)
        {
            // Every filter entry of every camera is disabled and emptied. The entries themselves
            // stay in the list.
            foreach (var camLayout in contentArea.CamLayoutInfo.CamLayoutList)
            {
                camLayout.PjObjectFilterList.ForEach(obj => obj.FilterEnable = false);
                camLayout.PjObjectFilterList.ForEach(obj => obj.FilterList.Clear());
            }
        }

        /// <summary>
        /// 對選擇的Camera執行Detection Grid Setting
        /// </summary>
        /// <param name="cameraID">Camera ID</param>
        public void AutoAdjustToCamera(string cameraID)
        {
            // Runs detection for one camera. Unlike StartDetection, it does not touch the
            // projectors' geometry index.
            if (string.IsNullOrEmpty(cameraID))
            {
                return;
            }
            var contentArea = contents;
            if (contentArea == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("contents is null")));
                return;
            }
            if (!Utilities.Utilities.CheckDiskSpaceForAutoAdjust(contentArea, 0))
            {
                return;
            }

            bool isCancel = false;
            int result = 0;
            ProgressBarWindow.ShowDialog(owner: null, work: () =>
            {
                foreach (var pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    // Any empty device ID in a layout stops the run before filters are cleared,
                    // and the non-zero result makes the completion branch show an error.
                    if (pjLayout.DevicseID.Count <= 0 || pjLayout.DevicseID.Any(obj => string.IsNullOrEmpty(obj)))
                    {
                        result = -1;
                        return;
                    }
                }
                // Filters are cleared before this camera's entries are checked. Because cleared
                // entries remain in the list, the add branch below only runs for a camera that had
                // none.
                ClearFilterSetting(contentArea);
                var camLayout = contentArea.CamLayoutInfo.CamLayoutList.FirstOrDefault(item => item.CameraID.Equals(cameraID));
                if (camLayout != null)
                {
                    if (camLayout.PjObjectFilterList.Count == 0)
                    {
                        foreach (var pjlayoutObjId in camLayout.PjObjIdList)
                        {
                            var pjLayout = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(pjlayoutObjId));
                            if (pjLayout != null)
                            {
                                foreach (var deviceId in pjLayout.DevicseID)
                                {
                                    camLayout.PjObjectFilterList.Add(new PjFilterState(deviceId, false));
                                }
                            }
                            else
                            {
                                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("pjLayout is null")));
                            }
                        }
                    }
                }
                else
                {
                    LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("camLayout is null")));
                }

                var blackLevelInfo = new GarvoLio.Data.BlackLevelInfo();
                blackLevelInfo.isBlackLevel = 1;
                blackLevelInfo.GeometryDataValue = GeometryDataValue;
                // The colour-mode flag is passed as a bool here, not converted to a calculation
                // mode as StartDetection does.
                result = _autoAdjust.CameraIDAutoAdjustExecute(cameraID, contentArea, IsColorModeChecked, isCancel, _autoGeoBlendController, blackLevelInfo);

                string srcDir = ProjectFileUtils.GetDetectGridDir(contentArea.ObjId);
                string tmpSaveDir = ProjectFileUtils.GetAutoAjustBlkTempDir(contentArea.ObjId);
                _autoGeoBlendController.TranslateAndCopyPointCsv(contentArea, srcDir, tmpSaveDir);
                CopyGeoPrjFile(srcDir, tmpSaveDir);
            }, completeWork: () =>
            {
                if (result == 0)
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CAM_DS_Title"), LanguageUtils.GetLanguageText("O_PJ_BL_FeaturePointDetect_OK"));
                    CameraInfoOutPutResults.Clear();
                    var camLayout = contentArea.CamLayoutInfo.CamLayoutList.FirstOrDefault(item => item.CameraID.Equals(cameraID));
                    if (camLayout != null)
                    {
                        camLayout.IsDetectGridDone = true;
                        camLayout.IsReDetectGridForGeo = true;
                        camLayout.IsReDetectGridForMask = true;
                    }
                    else
                    {
                        LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("camLayout is null")));
                    }
                    // The single-camera result overload is used, with -1 as its last argument.
                    CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(cameraID, CameraInfoOutPutResults, -1);
                    // The detection flag is set for the camera named by SelectValue.
                    if (cameraDic.ContainsKey(SelectValue))
                    {
                        cameraDic[SelectValue][1] = true;
                    }
                }
                else if (isCancel)
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"), null);
                }
                else
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode);
                }
                if (cameraDic.FirstOrDefault(x => x.Value[1] == false).Key != null)
                {
                    IsDetectionDone = false;
                }
                else
                {
                    IsDetectionDone = true;
                }
            }, title: LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), content: LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), isEnabledBtn: true, cancelBtnContent: LanguageUtils.GetLanguageText("GL_Abort"), continuework: () =>
            {
                if (isCancel == false)
                {
                    _autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
                    isCancel = true;
                }
            });
        }

        /// <summary>
        /// Projector TypeBy FeaturePoints
        /// </summary>
        /// <returns></returns>
        private List<string> ProjectorTypeByFeaturePoints()
        {
            // Delegates to the controller, which returns the projector names listed in
            // CheckedMonochrome's error dialog.
            return _autoGeoBlendController.ProjectorTypeByFeaturePoints(contents);
        }

        /// <summary>
        /// ProjectorTypeByFeaturePointsCommand
        /// </summary>
        /// <returns></returns>
        private bool ProjectorTypeByFeaturePointsCommand()
        {
            return _autoGeoBlendController.ProjectorTypeByFeaturePointsCommand(contents);
        }

        /// <summary>
        /// IsSupportMonochrome
        /// </summary>
        private void IsSupportMonochrome()
        {
            // A true result from the feature-point command check disables the monochrome option,
            // and false enables it. Both assignments run on the UI thread.
            ProgressBarWindow.ShowDialog(() =>
            {
                if (ProjectorTypeByFeaturePointsCommand())
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        MonochromeIsEnabled = false;
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        MonochromeIsEnabled = true;
                    });
                }
            });
        }

        /// <summary>
        /// 複製Prj檔案
        /// </summary>
        private int CopyGeoPrjFile(string srcDir, string destDir)
        {
            int ret = 0;

            // Copies files whose names start with "projector", followed by digits or underscores
            // and then ".prj". For example, projector01.prj and projector1_2.prj both match.
            // Existing copies are overwritten. GetFiles throws when srcDir does not exist. Always
            // returns 0.
            Regex prjPattern = new Regex(@"^projector[0-9_]+\.prj");
            var filenames = new DirectoryInfo(srcDir);
            foreach (var fi in filenames.GetFiles())
            {
                if (prjPattern.IsMatch(fi.Name))
                {
                    string dest = Path.Combine(destDir, fi.Name);
                    fi.CopyTo(dest, true);
                }
            }

            return ret;
        }

        /// <summary>
        /// GetCameraSettingFromPre
        /// </summary>
        private void GetCameraSettingFromPre()
        {
            // Each camera tries to load its previous black-level exposure setting. Every success
            // also switches the exposure setting for this object, so it can run once per camera.
            var canExposure = false;
            if (contents != null)
            {
                for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    var camLayout = contents.CamLayoutInfo.CamLayoutList[i];
                    var camController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camLayout.CameraID) as CameraController;
                    if (camController != null)
                    {
                        var ok = camController.GetCameraSettingFromPre(ExposureType.BlackLevel);
                        if (ok)
                        {
                            _autoGeoBlendController.SwitchExposureSetting(ObjectId, false);
                        }
                        canExposure |= ok;
                    }
                }
            }
            // The option to reuse the last settings is enabled, and also checked, when at least
            // one camera loaded them.
            IsLastEnabled = canExposure;
            IsLastChecked = IsLastEnabled;
        }
    }
}
