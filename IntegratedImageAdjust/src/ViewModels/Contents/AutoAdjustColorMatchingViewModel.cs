/*
 * Drives an automatic colour matching page for one contents area. It lists the area's cameras and
 * projectors, runs colour adjustment and auto exposure through an AutoGeoEdgeblendingController
 * inside progress dialogs, and records each result as an entry in the first camera layout's
 * ColorHistory. The contents object cached at construction, the temporary work folder, the
 * controller and the capture callback are shared by the commands. When the constructor finds no
 * history, it reads the device colour data back as entry 0; later entries come from matching runs
 * and detailed matching, and Restore can push any of them back to the devices. OnPropertyChanged
 * keeps the manual-setting flags, the Restore and detailed-matching enables and the info text in
 * step with the current choices.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages.AutoAdjust;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Windows;
using LorviZa.Views.Windows.AutoAdjust.BlackLev;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.Contents
{
    public partial class AutoAdjustColorMatchingViewModel : BasePageViewModel
    {
        /// <summary>
        /// Position of the last chosen row in CameraList, kept so LoadCameraList can reselect it
        /// after rebuilding the list; it becomes -1 when FindIndex finds no matching CameraID,
        /// which LoadCameraList then turns into 0.
        /// </summary>
        private int _selectIndex;
        /// <summary>
        /// Created once in the constructor; project creation, running, stopping, history saving and
        /// FMP colour data all go through this controller, and DoColorMatching releases its screen
        /// project and calls DisposeCM once its run loop ends.
        /// </summary>
        private AutoGeoEdgeblendingController _adjustController;
        /// <summary>
        /// Cached by the constructor from MasterDataManager; most methods check it for null before
        /// use, while LoadCameraList, RefreshHistoryView, DoColorMatching and Restore look the area
        /// up again by ObjectId.
        /// </summary>
        private ContentsOutlineObject _contents;
        /// <summary>
        /// UpdateCaptureCallback writes capture paths into this panel's view model, so the panel
        /// has to be assigned before a run reports captures.
        /// </summary>
        private AutoAdjustColorMatchingPanel _adjustPanel;
        /// <summary>
        /// Holds UpdateCaptureCallback, assigned at the end of the constructor and handed to
        /// ExecuteColorAdjustAll and ExecuteColorAutoExposure so they can report each captured
        /// image path.
        /// </summary>
        private OnUpdateCaptureCallback _callback;
        public bool IsNotShowAgainColorMatchingNotification { get; set; }
        public AutoAdjustColorMatchingPanel AdjustPanel
        {
            get
            {
                return _adjustPanel;
            }
            set
            {
                _adjustPanel = value;
            }
        }

        /// <summary>
        /// Source content area (Read only)
        /// </summary>
        public ContentsOutlineObject Contents
        {
            get
            {
                // The null-forgiving operator only silences the compiler; this still returns null
                // when the constructor found no contents area.
                return _contents!;
            }
        }

        /// <summary>
        /// Exposure Helper class
        /// </summary>
        private ExposureHelp _autoExposure = new ExposureHelp();

        /// <summary>
        /// Temporary work folder
        /// </summary>
        private string _workFolderPath = string.Empty;

        /// <summary>
        /// 使用されているプロジェクタのリスト
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<DeviceInfoItem> _projectorList = new ObservableCollection<DeviceInfoItem>();

        /// <summary>
        /// "Adjustment Setting"見出し下のAutoの選択情報を保持するプロパティ
        /// </summary>
        [ObservableProperty]
        private bool _isAdjustmentSettingAuto = true;

        /// <summary>
        /// "Adjustment Setting"見出し下の"With Max Light Output"クリックのチェック情報を保持するプロパティ
        /// </summary>
        [ObservableProperty]
        private bool _isMaxLightChecked = true;

        /// <summary>
        /// "Adjustment Setting"見出し下の"Manual"クリックのチェック情報を保持するプロパティ
        /// </summary>
        [ObservableProperty]
        private bool _isDecreaseBrightnessChecked = false;

        /// <summary>
        /// "Manual"クリックのチェック情報を保持するプロパティ
        /// </summary>
        [ObservableProperty]
        private bool _isDecreaseBrightnessEnable = false;

        /// <summary>
        /// "Adjustment Setting"見出し下のターゲットProjectorのインデックスを保持するプロパティ
        /// </summary>
        [ObservableProperty]
        private int _targetPjIdx = 0;
        /// <summary>
		/// コンテンツ内のカメラリスト情報を更新します
		/// </summary>
		[RelayCommand]
        public void LoadCameraList()
        {
            // Rebuilds the list from scratch: a synthetic first entry with CameraID "1" stands for
            // all cameras, followed by one Manual entry per camera layout of the area.
            CameraList.Clear();

            // 先頭に、ALL - Auto を追加
            CameraInfoItem cameraItem = new CameraInfoItem();
            // AutoAdjustTabIteSelection recognises this ID and maps it back to index 0.
            cameraItem.CameraID = "1";
            cameraItem.CameraName = "ALL – Auto";
            cameraItem.IsShow = true;
            CameraList.Add(cameraItem);

            // 後ろにCameraListを追加
            ContentsOutlineObject? area = (ContentsOutlineObject?)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            // With no area found, only the ALL – Auto entry remains and the selection falls back
            // to it.
            if (area != null)
            {
                foreach (CamLayout item in area.CamLayoutInfo.CamLayoutList)
                {
                    // Each layout's CameraID is resolved to its master object so the row shows the
                    // camera's name with a Manual suffix; row order follows CamLayoutList.
                    BaseObject cameraObj = IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID!);
                    CameraInfoItem listItem = new CameraInfoItem();
                    listItem.CameraID = cameraObj.ObjId;
                    listItem.CameraName = cameraObj.ObjName + " – Manual";
                    listItem.IsShow = true;
                    CameraList.Add(listItem);
                }
            }
            // The camera selection is restored by position. An index outside the rebuilt list
            // falls back to the first entry.
            if (_selectIndex < 0 || _selectIndex >= CameraList.Count)
            {
                _selectIndex = 0;
            }
            // Example: _selectIndex was 3 but the rebuilt list has three rows (indices 0 to 2), so
            // it is reset to 0 and SelectValue becomes "1".
            SelectValue = CameraList[_selectIndex].CameraID;
            return;
        }

        /// <summary>
        /// Camera選択時の記憶
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void AutoAdjustTabIteSelection(object obj)
        {
            // Selection changes arriving while the tab is inactive are dropped, so they do not
            // overwrite the index LoadCameraList will restore.
            if (IsActive == false)
            {
                // タブが表示されていない場合、何もしない
                return;
            }
            if (SelectValue == null)
            {
                // 選択が消滅した場合、何もしない。
                return;
            }

            // 現在選択しているcameraidを識別
            if ("1".Equals(SelectValue))
            {
                _selectIndex = 0;
            }
            else
            {
                // FindIndex returns -1 when no row has this CameraID; LoadCameraList later treats
                // that as the first row.
                _selectIndex = CameraList.ToList().FindIndex(x => x.CameraID.Equals(this.SelectValue));
            }
        }

        /// <summary>
        /// Bound list built by LoadCameraList; SelectValue holds the CameraID of its chosen row.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CameraInfoItem> _cameraList = new ObservableCollection<CameraInfoItem>();

        /// <summary>
        /// のちのDoDetailedMatchingで使用する_selectValueのプロパティ行
        /// </summary>
        [ObservableProperty]
        private string _selectValue;

        /// <summary>
        /// 上段リストに出力するItemSource
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ExecuteResult> _dataGridItemSource = new ObservableCollection<ExecuteResult>();

        /// <summary>
        /// 上段リストの選択行
        /// </summary>
        [ObservableProperty]
        private int _selectedHistoryIndex = -1;

        /// <summary>
        /// Restoreボタンが押下可能かどうかの処理
        /// </summary>
        [ObservableProperty]
        private bool _restoreEnable;

        /// <summary>
        /// 詳細マッチングボタンが無効化の処理
        /// </summary>
        [ObservableProperty]
        private bool _detailedSupportFlg = true;

        /// <summary>
        /// 詳細マッチングボタンが押下可能かどうかの処理
        /// </summary>
        [ObservableProperty]
        private bool _detailedEnable;

        /// <summary>
        /// テストパターンの表示状態のプロパティ行
        /// </summary>
        [ObservableProperty]
        private bool _testPtnSWOnOff = false;

        /// <summary>
        /// 自動補正の実行状態のプロパティ行
        /// </summary>
        [ObservableProperty]
        private bool _autoCorrectionOnoff = true;

        /// <summary>
        /// 詳細情報のテキスト
        /// </summary>
        [ObservableProperty]
        private string _detailedInfo = string.Empty;

        /// <summary>
        /// Creates the controller, caches the contents area, derives the work folder path from
        /// ObjectId and, when the first camera layout has no colour history yet, records the
        /// current device colour data through GetOriginalColorData before wiring the capture
        /// callback.
        /// </summary>
        public AutoAdjustColorMatchingViewModel()
        {
            _adjustController = new AutoGeoEdgeblendingController();

            // Get contents information from MasterDataManager.
            if (_contents == null)
            {
                // The lookup uses ObjectId from the base class; a result that is not a
                // ContentsOutlineObject becomes null through the as cast.
                _contents = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId!) as ContentsOutlineObject;
            }

            // Create temp work folder
            _workFolderPath = ProjectFileUtils.GetAutoAdjustColorTempDir(ObjectId!);

            // The null check throws and catches locally only to route into the fatal-error dialog:
            // choosing end (false) shuts the application down, while continue or a dismissed
            // dialog (null) logs the exception and returns, so the rest of the constructor does
            // not run.
            try
            {
                if (_contents == null)
                {
                    throw new System.InvalidOperationException(DebugInfo.FormatMessage(@"_contents is null"));
                }
            }
            catch (System.InvalidOperationException e)
            {
                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null,
                                                                                    ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                                                                    LanguageUtils.GetLanguageText("GL_Continue"),
                                                                                    LanguageUtils.GetLanguageText("GL_End"));
                if (result != null)
                {
                    if (result == false)
                    {
                        Application.Current.Shutdown(); // 強制終了
                    }
                }
                LogUtils.Error(e);
                return;
            }

            // Only layout 0's history is checked, and the count guard lets an area without camera
            // layouts skip it.
            if (_contents.CamLayoutInfo.CamLayoutList.Count > 0)
            {
                if (_contents.CamLayoutInfo.CamLayoutList[0].ColorHistory.Count <= 0)
                {
                    // 現在CPJに保持している色情報を取得
                    GetOriginalColorData();
                }
            }
            _callback = UpdateCaptureCallback;
        }

        /// <summary>
        /// Set by LoadProjectorList when projectors report differing LightSourceGroup values;
        /// nothing in this class clears it, and DoColorMatching copies it into each new history
        /// entry's DiffFlg, which RefreshDetailedInfo uses to add the SpRate text.
        /// </summary>
        private bool _diffFlg;

        /// <summary>
        /// ColorMatching実行
        /// </summary>
        [RelayCommand]
        private void DoColorMatching()
        {
            RmiaCASettingInfo rmiaCASettingInfo;

            // The area is read again from MasterDataManager rather than from _contents; a missing
            // area ends the command silently.
            ContentsOutlineObject? contentsOutlineObject = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId!) as ContentsOutlineObject;
            if (contentsOutlineObject == null)
            {
                return;
            }

            // Check 投影中のいずれかのProjectorが"PowerOff状態"
            var result = WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(this.ObjectId!, true)).Response;
            // A "False" response from the UpdateDeviceRequestMessage recipient ends the command
            // before any folder or project is created.
            if (result.Equals(@"False"))
            {
                return;
            }

            // 空き容量チェック
            if (Utilities.Utilities.CheckDiskSpaceForAutoAdjust(contentsOutlineObject, 2) == false)
            {
                // The command also stops when CheckDiskSpaceForAutoAdjust returns false for this
                // area.
                return;
            }

            int errCode = 0;

            List<RmiaGeoColorMatchingTag> colorDataList = new List<RmiaGeoColorMatchingTag>();

            // Starts as NG; only the run action overwrites it, using the mapping in the switch
            // below.
            AdjustResultTypes resultType = AdjustResultTypes.AutoAdjustNG;

            // Exposureのエラー警告メッセージを表示するのに使用する情報を格納するリストの宣言
            List<ExposureInfoArea> resultList = new List<ExposureInfoArea>();

            // Create working folder.
            Directory.CreateDirectory(_workFolderPath);

            // retryFlg drives the do-while loop; it is cleared at the top of each pass and set
            // true only when the user accepts the rerun dialog.
            bool retryFlg = false;

            // Set by the abort callback; once true, the completion callback of that pass does
            // nothing.
            bool isCancel = false;

            // Counts reruns after a continuable result; it is passed to ExecuteColorAdjustAll and
            // capped so only one rerun is offered.
            int retryCount = 0;

            int cols = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
            int pjcols = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
            int pjrows = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;

            string title = string.Empty;
            string msg = string.Empty;

            IIAAutoScreenProject? iiaAutoScreenProject = null;

            // コンテンツ情報から、実行に入力するデータを生成
            List<string>? targetPjIdList = null;

            // Only the first camera layout is used: the screen project is built for its camera and
            // its ColorHistory receives the result.
            CamLayout camLayout = contentsOutlineObject.CamLayoutInfo.CamLayoutList[0];
            errCode = _adjustController.CreateAutoScreenProject(contentsOutlineObject, out iiaAutoScreenProject, camLayout.CameraID!, out targetPjIdList);

            // The screen project and the settings point at the same work folder, which
            // GetColorDataAndExportForFmp later reads back.
            iiaAutoScreenProject.WorkPath = _workFolderPath;

            // A fresh settings object per command; fields not set below keep RmiaCASettingInfo's
            // own defaults.
            rmiaCASettingInfo = new RmiaCASettingInfo();
            rmiaCASettingInfo.szFolderPath = _workFolderPath;

            // Camera gamma follows the device type of the camera at grid cell (0,0): 1 for an
            // Aravis device, 0.45 for a Nikon device, and the settings default when neither is
            // set; the code assumes a camera exists at that cell.
            if (iiaAutoScreenProject.CameraLayout.GetCamera(0, 0)!.AravisCamDevice != null)
            {
                rmiaCASettingInfo.CameraGammaValue = 1;
            }
            else if (iiaAutoScreenProject.CameraLayout.GetCamera(0, 0)!.NikonCamDevice != null)
            {
                rmiaCASettingInfo.CameraGammaValue = 0.45;
            }

            // The With Max Light Output checkbox maps to nLightOutputFlag in both Auto and Manual
            // modes.
            rmiaCASettingInfo.nLightOutputFlag = IsMaxLightChecked ? RmiaCAFlag.RmiaCAFlag_ON : RmiaCAFlag.RmiaCAFlag_OFF;

            // Manual mode adds the decrease-brightness flag, the target projector number and that
            // projector's gamma; TargetPjIdx must be a valid index into ProjectorList here, or the
            // lookup throws.
            if (IsAdjustmentSettingAuto == false)
            {
                rmiaCASettingInfo.nDecreaseBrightnessFlag = IsDecreaseBrightnessChecked ? RmiaCAFlag.RmiaCAFlag_ON : RmiaCAFlag.RmiaCAFlag_OFF;
                rmiaCASettingInfo.TargetPjId = TargetPjIdx + 1; // Operaitonは1始まり=>装置内部で0始まりにしている。
                ProjectorController pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ProjectorList[TargetPjIdx].DeviceID);
                rmiaCASettingInfo.PJGammaValue = pjController.GetProjectorGamma();
            }

            // Doing
            do
            {
                // The dialog strings are reset on each pass because the previous pass's completion
                // callback overwrote title and msg with result texts.
                retryFlg = false;

                // String definition
                title = LanguageUtils.GetLanguageText("O_CA_CM_Modal_Running");
                msg = LanguageUtils.GetLanguageText("O_CA_CM_Modal_PleaseWait");

                // 実行中のProgressを表示
                ProgressBarWindow.ShowDialog(null,
                                            () =>
                                            {
                                                // Execute
                                                errCode = _adjustController.ExecuteColorAdjustAll(contentsOutlineObject!.ObjId,
                                                                                                  iiaAutoScreenProject,
                                                                                                  rmiaCASettingInfo, retryCount,
                                                                                                  _callback);
                                                // Result mapping: 0 gives AutoAdjustOK, 3006 gives
                                                // Warning, any other code AutoAdjustNG; the
                                                // completion callback records history only for 0 and
                                                // 3006, so only OK and Warning entries are saved.
                                                switch (errCode)
                                                {
                                                    case 0:
                                                        resultType = AdjustResultTypes.AutoAdjustOK;
                                                        break;
                                                    case 3006:
                                                        // 続行可能なエラー
                                                        resultType = AdjustResultTypes.Warning;
                                                        break;
                                                    default:
                                                        resultType = AdjustResultTypes.AutoAdjustNG;
                                                        break;
                                                }
                                            },
                                            () =>
                                            {
                                                // Completed
                                                if (isCancel == false)
                                                {
                                                    // For 0 and 3006 the colour data is read back and a
                                                    // history entry is appended; the code then treats
                                                    // the last ColorHistory entry as that new entry when
                                                    // storing the run's settings and colour data.
                                                    if (errCode == 0 || errCode == 3006) // 正常 or 続行可能なエラー
                                                    {
                                                        // Get data from CP.
                                                        colorDataList = _adjustController.GetColorDataAndExportForFmp(this.ObjectId, _workFolderPath);

                                                        _adjustController.SaveAutoAdjustHistory(_workFolderPath, contentsOutlineObject, camLayout.ColorHistory, AdjustDataTypes.ColorMatchingData, resultType);

                                                        // Save history data after execute.
                                                        camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching.MaxLightFlg = this.IsMaxLightChecked;
                                                        // TargetFlg is stored as the inverse of Auto, and
                                                        // Restore and OnPropertyChanged read it back the
                                                        // same way.
                                                        camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching.TargetFlg = !this.IsAdjustmentSettingAuto;
                                                        camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching.DecreaseBrightnessFlg = IsDecreaseBrightnessChecked;
                                                        camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching.TargetPjIdx = this.TargetPjIdx;
                                                        camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching.DiffFlg = _diffFlg;

                                                        // 自動マッチング完了後のデータを_ColorMatching.xmlへ保存する。
                                                        SaveColorMatchingResult(camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching, colorDataList, false);

                                                        // 直前のProjectorの色設定をコンテンツに保持する
                                                        _adjustController.UpdateProjectorColorOldSetting(ObjectId!, camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching);

                                                        // Rebuilding the grid and selecting the new last row
                                                        // raises the SelectedHistoryIndex change, which
                                                        // updates the Restore and detailed-matching enables
                                                        // and the detailed info text.
                                                        RefreshHistoryView();

                                                        SelectedHistoryIndex = DataGridItemSource.Count - 1;
                                                        // Captures a fresh image per camera after the run.
                                                        MakeExposureInfoArea();

                                                        // Trace: the first pass returns 3006 with retryCount
                                                        // 0, so the rerun dialog appears and retryCount
                                                        // becomes 1; if the user continues, the loop runs
                                                        // again with retryCount 1, and a second 3006 falls
                                                        // to the warning branch, so at most two runs happen.
                                                        if (errCode == 0)
                                                        {
                                                            // Show success result
                                                            title = LanguageUtils.GetLanguageText("O_CA_CM_Modal_complete1");
                                                            msg = LanguageUtils.GetLanguageText("O_CA_CM_Modal_complete2");
                                                            // Success clears retryFlg, so the loop ends after
                                                            // this pass.
                                                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, title, msg, "", "");
                                                            // リトライなし
                                                            retryFlg = false;
                                                        }
                                                        else if (errCode == 3006 && retryCount < 1)
                                                        {
                                                            // 再実行を促すエラーメッセージを表示 ※1回のみ再実行可能
                                                            retryCount++;
                                                            title = "O_CA_Msg_NotCompleted";
                                                            msg = "O_CA_CM_Modal_ReRun";
                                                            // The dialog's answer becomes retryFlg; a null
                                                            // answer counts as false through GetValueOrDefault
                                                            // and ends the loop.
                                                            retryFlg = RerunConfirmBlackLevAutoAdjustPopWindow.ShowWarningDialog(
                                                                                        null,
                                                                                        title,
                                                                                        msg,
                                                                                        "GL_Continue",
                                                                                        "O_CA_Bk_Done",
                                                                                        this).GetValueOrDefault();
                                                        }
                                                        else
                                                        {
                                                            // Reached only for 3006 after the one rerun has been
                                                            // used; this run is already saved as a Warning
                                                            // entry.
                                                            title = LanguageUtils.GetLanguageText("O_CA_CM_Modal_Warning_ContinueTitle");
                                                            msg = LanguageUtils.GetLanguageText("O_CA_CM_Modal_Warning_ConitnueMsg1");
                                                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, title, msg, "", "");

                                                            // リトライなし
                                                            retryFlg = false;
                                                        }
                                                    }
                                                    else if (errCode == 3004)
                                                    {
                                                        // 領域に幕中心を検出できませんでした。
                                                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CC_AreaExtractionErrorCode);

                                                        // リトライなし
                                                        retryFlg = false;
                                                    }
                                                    else if (errCode == 3005)
                                                    {
                                                        // インポート画像の形式が不正です
                                                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CC_DecodeRawImageErrorCode);

                                                        // リトライなし
                                                        retryFlg = false;
                                                    }
                                                    else if (errCode == 3102)
                                                    {
                                                        // Each of these codes maps to its own ErrorCode
                                                        // dialog, and none of them records history.
                                                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CC_CameraSaturationErrorCode);

                                                        // リトライなし
                                                        retryFlg = false;
                                                    }
                                                    else
                                                    {
                                                        // Show failed result
                                                        title = LanguageUtils.GetLanguageText("EM_D_CC_UnconvergedError_Title");
                                                        msg = LanguageUtils.GetLanguageText("EM_D_CC_UnconvergedError_Happen");
                                                        // Any other nonzero code shows the unconverged error
                                                        // and leaves the history unchanged.
                                                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, title, msg, "", "");
                                                        // リトライなし
                                                        retryFlg = false;
                                                    }
                                                }
                                            },
                                            title, msg, true,
                                            LanguageUtils.GetLanguageText("GL_Abort"),
                                            () =>
                                            {
                                                // Canceld button clicked.
                                                // Set cancel flag..
                                                isCancel = true;
                                                // リトライしない
                                                retryFlg = false;
                                                // Abort stops the running adjustment and, by
                                                // clearing retryFlg and setting isCancel, makes this
                                                // the last pass, with no history or result dialog.
                                                _adjustController.StopColorAdjustAll();
                                            });

            } while (retryFlg);

            // Release
            _adjustController.ReleaseIIAAutoScreenProject(iiaAutoScreenProject);
            // The screen project is released and the colour matching resources disposed once,
            // after the final pass.
            _adjustController.DisposeCM();
        }

        /// <summary>
        /// 再実行
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void Restore(object obj)
        {
            // A negative index means no history row is selected.
            if (SelectedHistoryIndex < 0)
            {
                // 空リストをクリックした場合
                return;
            }

            ContentsOutlineObject? contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId!) as ContentsOutlineObject;
            // Same fatal-error handling as in the constructor: end shuts down, continue logs and
            // abandons the restore.
            try
            {
                if (contentArea == null)
                {
                    throw new System.InvalidOperationException(DebugInfo.FormatMessage(@"contentArea is null"));
                }
            }
            catch (System.InvalidOperationException e)
            {
                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null,
                                                                                    ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                                                                    LanguageUtils.GetLanguageText("GL_Continue"),
                                                                                    LanguageUtils.GetLanguageText("GL_End"));
                if (result != null)
                {
                    if (result == false)
                    {
                        Application.Current.Shutdown(); // 強制終了
                    }
                }
                LogUtils.Error(e);
                return;
            }

            // The chosen history entry from the first camera layout; SelectedHistoryIndex indexes
            // ColorHistory directly because RefreshHistoryView lists it in the same order.
            AutoAdjustHistory adjustHistory = contentArea.CamLayoutInfo.CamLayoutList[0].ColorHistory[SelectedHistoryIndex];

            List<ExposureInfoArea> resultList = new List<ExposureInfoArea>();
            string title = string.Empty;
            string msg = string.Empty;

            // Check 投影中のProjectorの少なくとも１つ投影OFF状態
            var result2 = WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(this.ObjectId!, true)).Response;
            // Same power-state check as DoColorMatching: a "False" response ends the restore
            // before any data is sent.
            if (result2.Equals(@"False"))
            {
                return;
            }

            // Create working folder.
            Directory.CreateDirectory(_workFolderPath);

            // Unlike DoColorMatching, no abort text or cancel callback is passed, and the
            // completion callback shows the success message.
            ProgressBarWindow.ShowDialog(null,
                                        () =>
                                        {
                                            // Set data for fmp
                                            _adjustController.SetColorDataForFmp(ObjectId, adjustHistory.ColorMatching, _workFolderPath);

                                            // 直前プロジェクタの色設定を更新する
                                            _adjustController.UpdateProjectorColorOldSetting(ObjectId, adjustHistory.ColorMatching);

                                            // This code runs inside the progress action, so the
                                            // bound properties and the handler's warning dialog
                                            // are set on the UI thread through the dispatcher.
                                            Application.Current.Dispatcher.Invoke(() =>
                                            {
                                                // Assignment order matters: IsAdjustmentSettingAuto
                                                // and TargetPjIdx trigger OnPropertyChanged, which
                                                // can rewrite IsDecreaseBrightnessChecked, so the
                                                // stored decrease-brightness flag is assigned last
                                                // to take effect. Restoring Auto = false on a layout
                                                // with PjLayoutNumS above 1 shows the warning and
                                                // flips it back to true.
                                                IsMaxLightChecked = adjustHistory.ColorMatching.MaxLightFlg;
                                                IsAdjustmentSettingAuto = !adjustHistory.ColorMatching.TargetFlg;
                                                TargetPjIdx = adjustHistory.ColorMatching.TargetPjIdx;
                                                IsDecreaseBrightnessChecked = adjustHistory.ColorMatching.DecreaseBrightnessFlg;

                                                // Roll backできるので、詳細マッチングの活性状態を有効に戻す
                                                // 戻す先のコンテンツ内に記録されている実行データが非自動状態または○型プロジェクタまたはガンマ差違が発生しているならば無効の状態にする
                                                if (adjustHistory.ColorMatching.TargetFlg == true
                                                    || CheckDetailedMatchingDisable() == true)
                                                {
                                                    // Assigned inside the dispatcher call because
                                                    // DetailedEnable is a bound property.
                                                    DetailedEnable = false;
                                                }
                                                else
                                                {
                                                    DetailedEnable = true;
                                                }
                                            });

                                            // Recaptures per-camera images after the restored
                                            // colour data was sent.
                                            MakeExposureInfoArea();
                                        },
                                        () =>
                                        {
                                            // Show success result
                                            title = LanguageUtils.GetLanguageText("O_CA_CM_Modal_complete1");
                                            msg = LanguageUtils.GetLanguageText("O_CA_CM_Modal_complete2");
                                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, title, msg, "", "");
                                        },
                                        "", "", false, "", null);
        }

        /// <summary>
        /// テストパターン表示スイッチ押下時の処理
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void TestPtnEnableSwitch(object obj)
        {
            // The command parameter is expected to be a bool; a null parameter throws on .Value.
            bool? isTestOn = (bool?)obj;
            if (isTestOn.Value == false)
            {
                // テストパターン描画オフ
                ProgressBarWindow.ShowDialog(() =>
                {
                    // Turning off sends "OFF" to every FMP of the contents area inside a progress
                    // dialog.
                    _adjustController.AllFmpSetTestPattern(_contents!, "OFF");
                });
            }
            else
            {
                // Turning on, when the left floating window is available, closes the geometry
                // page's test pattern and then reruns this command with false, so the off path
                // runs and the switch ends up off.
                var window = App.GetService<LeftFloatingWindow>();
                string path = string.Empty;
                if (window != null)
                {
                    // The cast assumes the window's left work area holds content whose DataContext
                    // is a GeometryLeftViewModel; any other type makes it throw.
                    GeometryLeftViewModel vm = (GeometryLeftViewModel)((FrameworkElement)window.WorkAreaLeft.Content).DataContext;

                    vm.OpenTestPattern("false"); // テストパターンを閉じる

                    TestPtnEnableSwitch(false); // OFFにして
                    TestPtnSWOnOff = false;
                }
            }
        }

        /// <summary>
        /// 自動補正（Auto Geometric Correction）ボタン押下時の処理
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void CorrectionEnableSwitch(object obj)
        {
            // On sends each FMP output the colour matching mode of the selected result; off sends 0.
            bool? ChkValue = (bool?)obj;
            // Nothing happens without contents or a selected history row.
            if (_contents == null || SelectedHistoryIndex < 0)
            {
                return;
            }
            AutoColorMatching colorMatching = _contents.CamLayoutInfo.CamLayoutList[0].ColorHistory[SelectedHistoryIndex].ColorMatching;
            int cols = _contents.PjLayoutInfo.PjLayoutNumS;
            // Example: with PjLayoutNumS = 3, entry 4 maps to row 1, column 1 of PjLayoutList; the
            // loop runs over ColorInfoList, so the list must not hold more entries than the grid
            // has projectors.
            for (int i = 0; i < colorMatching.ColorInfoList.Count; i++)
            {
                string strPjId = _contents.PjLayoutInfo.PjLayoutList[i / cols].DevicseID[i % cols];
                // A null parameter is treated like false.
                GetFmpControllerByOutput(strPjId).SetColorMatchingMode(GetFmpOutputIndex(strPjId), ChkValue == true ? colorMatching.ColorInfoList[i].Mode : 0);
            }
        }

        /// <summary>
        /// 詳細マッチング押下時の処理
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void DoDetailedMatching(object obj)
        {
            // Check 投影中のいずれかのProjectorが"PowerOff状態"
            var result = WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(this.ObjectId!, true)).Response;
            if (result.Equals(@"False"))
            {
                return;
            }

            // Create working folder.
            Directory.CreateDirectory(_workFolderPath);

            // Same fatal-error handling as in the constructor, after the power check and folder
            // creation have already run.
            try
            {
                if (_contents == null)
                {
                    throw new System.InvalidOperationException(DebugInfo.FormatMessage(@"_contents is null"));
                }
            }
            catch (System.InvalidOperationException e)
            {
                bool? result2 = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null,
                                                                                    ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                                                                    LanguageUtils.GetLanguageText("GL_Continue"),
                                                                                    LanguageUtils.GetLanguageText("GL_End"));
                if (result2 != null)
                {
                    if (result2 == false)
                    {
                        Application.Current.Shutdown(); // 強制終了
                    }
                }
                LogUtils.Error(e);
                return;
            }

            // Relies on SelectedHistoryIndex being a valid row; OnPropertyChanged clears
            // DetailedEnable whenever it is negative. The deep clone lets the dialog edit the
            // settings without touching the stored entry unless the user accepts.
            var colorMatching = _contents.CamLayoutInfo.CamLayoutList[0].ColorHistory[SelectedHistoryIndex].ColorMatching.DeepClone();

            DetailedMatchingSetup detailedMatchingSetup = new DetailedMatchingSetup(colorMatching);

            // On acceptance the colour data files are re-exported, a new history entry is
            // appended, and its ColorMatching is replaced with the edited clone, so the entry that
            // was selected stays unchanged.
            if (PopWindowHelper.ShowDialogWindow(detailedMatchingSetup) == true)
            {
                // 色情報ファイルを更新する
                _adjustController.GetColorDataAndExport(ObjectId!, _workFolderPath);

                // Update representative history.
                CamLayout camLayout = _contents.CamLayoutInfo.CamLayoutList[0];
                // The new entry is saved with result OK whatever the dialog changed.
                _adjustController.SaveAutoAdjustHistory(_workFolderPath, _contents, camLayout.ColorHistory, AdjustDataTypes.ColorMatchingData, AdjustResultTypes.AutoAdjustOK);

                camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching = colorMatching;

                RefreshHistoryView();

                // Selecting the new last row reruns the enable and detailed-info logic in
                // OnPropertyChanged.
                SelectedHistoryIndex = DataGridItemSource.Count - 1;
            }
        }

        /// <summary>
        /// Load Projectors used in project.
        /// </summary>
        private void LoadProjectorList()
        {
            // Rebuilds ProjectorList and, as side effects, sets _diffFlg and DetailedSupportFlg
            // from the devices; neither flag is reset here.
            ProjectorList.Clear();

            ContentsOutlineObject? area = (ContentsOutlineObject?)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId!);
            if (area == null)
            {
                return;
            }

            int pjCols = area.PjLayoutInfo.PjLayoutNumS;
            int pjRows = area.PjLayoutInfo.PjLayoutNumH;
            int pjBlocks = area.PjLayoutInfo.PjLayoutNumV;
            int tempModuleID = 0;
            // The grid has PjLayoutNumH × PjLayoutNumV rows of PjLayoutNumS projectors; for
            // example S = 2, H = 1, V = 2 visits rows 0 to 1 and columns 0 to 1, four projectors
            // in row-major order, which is the order TargetPjIdx indexes.
            for (int z = 0; z < pjRows * pjBlocks; z++)
            {
                for (int x = 0; x < pjCols; x++)
                {
                    // 使用されているProjectorのコントローラーを検索
                    string strPjId = area.PjLayoutInfo.PjLayoutList[z].DevicseID[x];
                    // Projectors without a controller are still listed but take no part in the
                    // LightSourceGroup comparison.
                    ProjectorController? pjController = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, strPjId);
                    if (pjController != null)
                    {
                        // The first cell's LightSourceGroup is the reference, and any later
                        // projector with a different group sets _diffFlg; if the first cell has no
                        // controller, the reference stays 0.
                        if (z == 0 && x == 0)
                        {
                            tempModuleID = pjController.iiaPjDevice.RmiaModelInfo!.LightSourceGroup;
                        }
                        else
                        {
                            if (tempModuleID != pjController.iiaPjDevice.RmiaModelInfo!.LightSourceGroup)
                            {
                                _diffFlg = true;
                            }
                        }
                    }

                    // プロジェクターモデルを作成
                    ProjectorObject? pjObj = (ProjectorObject) IIAController.Controller.MasterDataManager.Default.GetObject(strPjId);

                    // Any projector whose DisplayDevice is 2 turns off DetailedSupportFlg.
                    if (pjObj.ProjectorInfo.DisplayDevice == 2)
                    {
                        DetailedSupportFlg = false;
                    }

                    DeviceInfoItem deviceItem = new DeviceInfoItem();
                    deviceItem.DeviceID = pjObj.ObjId;
                    deviceItem.DeviceNumId = pjObj.ObjNumId;
                    // Example: ObjNumId 3 and name "PJ" give "03 - PJ".
                    deviceItem.DeviceName = pjObj.ObjNumId.ToString("00") + " - " + pjObj.ObjName;
                    deviceItem.ResolutionInfo.Width = (int)pjObj.ProjectorInfo.ResolutionWidth;
                    deviceItem.ResolutionInfo.Height = (int)pjObj.ProjectorInfo.ResolutionHeight;
                    deviceItem.DeviceModel = pjObj.ProjectorInfo.ModelName;
                    deviceItem.IsShow = true;
                    // A projector with a ParentId is marked as a linked device.
                    if (string.IsNullOrEmpty(pjObj.ParentId) == false)
                    {
                        deviceItem.IsLinkDevice = true;
                    }
                    // List order therefore matches the grid order used by SaveColorMatchingResult
                    // and CorrectionEnableSwitch.
                    ProjectorList.Add(deviceItem);
                }
            }
        }

        /// <summary>
        /// Reads the current colour data from the devices into the work folder and saves it as a
        /// history entry with result OK; orgFlg true makes SaveColorMatchingResult take each
        /// projector's mode from BeforeAutoAdjustFmpSettings. When the constructor calls it on an
        /// empty history, this entry becomes row 0, labelled Original.
        /// </summary>
        private void GetOriginalColorData()
        {
            // Get data from CP.
            List<RmiaGeoColorMatchingTag> colorDataList = new List<RmiaGeoColorMatchingTag>();

            // Create working folder.
            Directory.CreateDirectory(_workFolderPath);

            ProgressBarWindow.ShowDialog(null,
                                        () =>
                                        {
                                            // colorDataList is written in the action and read in
                                            // the completion callback, which runs after it.
                                            colorDataList = _adjustController.GetColorDataAndExportForFmp(ObjectId, _workFolderPath);
                                        },
                                        () =>
                                        {
                                            // Same fatal-error handling as in the constructor; on
                                            // that path no history entry is saved.
                                            try
                                            {
                                                if (_contents == null)
                                                {
                                                    throw new System.InvalidOperationException(DebugInfo.FormatMessage(@"_contents is null"));
                                                }
                                            }
                                            catch (System.InvalidOperationException e)
                                            {
                                                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null,
                                                                                                                    ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                                                                                                    LanguageUtils.GetLanguageText("GL_Continue"),
                                                                                                                    LanguageUtils.GetLanguageText("GL_End"));
                                                if (result != null)
                                                {
                                                    if (result == false)
                                                    {
                                                        Application.Current.Shutdown(); // 強制終了
                                                    }
                                                }
                                                LogUtils.Error(e);
                                                return;
                                            }
                                            // The saved entry is the last one in ColorHistory,
                                            // which SaveColorMatchingResult then fills with one
                                            // ColorInfoList item per projector.
                                            var camLayout = _contents.CamLayoutInfo.CamLayoutList[0];
                                            _adjustController.SaveAutoAdjustHistory(_workFolderPath, _contents, camLayout.ColorHistory, AdjustDataTypes.ColorMatchingData, AdjustResultTypes.AutoAdjustOK);

                                            SaveColorMatchingResult(camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching, colorDataList, true);
                                            RefreshHistoryView();
                                        },
                                        LanguageUtils.GetLanguageText("O_CA_GB_Running"), LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"), false, "", null);
        }

        /// <summary>
        /// Rebuilds the history grid from the first camera layout's ColorHistory in the same order:
        /// row 0 is labelled Original with result "---", and later rows become Attempt labels with
        /// OK or Not Completed results.
        /// </summary>
        private void RefreshHistoryView()
        {
            ContentsOutlineObject? area = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId!) as ContentsOutlineObject;
            if (area != null)
            {
                if (DataGridItemSource != null)
                {
                    DataGridItemSource.Clear();
                }

                CamLayout camLayout = area.CamLayoutInfo.CamLayoutList[0];

                foreach (var history in camLayout.ColorHistory)
                {
                    ExecuteResult item = new ExecuteResult();

                    // IndexOf is evaluated for each entry, so only the entry at position 0 gets
                    // the Original label.
                    if (camLayout.ColorHistory.IndexOf(history) == 0)
                    {
                        item.Date = history.UpdateTime;
                        item.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Original");
                        item.Result = "---";
                    }
                    else
                    {
                        // Example: a history named "Attempt3" becomes "3", appended to the
                        // localised Attempt text; Name must be non-null here.
                        string attempt = history.Name!.Replace("Attempt", "");
                        item.Date = history.UpdateTime;
                        item.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Attempt") + attempt;
                        // Results other than AutoAdjustOK and Warning leave Result unset.
                        if (history.AdjustResult == AdjustResultTypes.AutoAdjustOK)
                        {
                            item.Result = LanguageUtils.GetLanguageText("GL_OK");
                        }
                        else if (history.AdjustResult == AdjustResultTypes.Warning)
                        {
                            item.Result = LanguageUtils.GetLanguageText("O_CA_NotCompleted");
                        }
                    }
                    DataGridItemSource!.Add(item);
                }
            }
        }

        /// <summary>
        /// AutoExposure Starting Function.
        /// </summary>
        public void DoAutoExposure()
        {
            // Runs a grid exposure pass first if any camera layout still lacks one, then
            // ExecuteColorAutoExposure in a progress dialog, then reads each camera's setting back
            // and saves it.
            ContentsOutlineObject contentsOutlineObject = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (contentsOutlineObject == null)
            {
                return;
            }

            // canSkip becomes true as soon as one layout has IsExposureGridDone false, and that is
            // the case that runs ExposureExecute.
            bool canSkip = false;
            for (int i = 0; i < contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                if (contentsOutlineObject.CamLayoutInfo.CamLayoutList[i].IsExposureGridDone == false)
                {
                    canSkip = true;
                    break;
                }
            }
            if (canSkip == true)
            {
                // Checking to perform all exposure adjustment.
                // Open work window
                List<ExposureInfoArea> resultList = _autoExposure.ExposureExecute("1", contentsOutlineObject, 0, ExposureType.NORMAL, new RmiaRect()).ToList();

                // メッセージダイアログ表示スルー条件
                // Cancelを選択した。
                if (resultList.Count == 0)
                {
                    // An empty result list from ExposureExecute means the user cancelled, which
                    // ends the command.
                    return;
                }
            }

            int errCode = 0;
            bool isCancel = false;

            // Create working folder.
            Directory.CreateDirectory(_workFolderPath);

            // isCancel and errCode are captured by the action, completion and abort lambdas, which
            // is how the result reaches the completion callback.
            ProgressBarWindow.ShowDialog(null,
                                        () =>
                                        {
                                            // コンテンツ情報から、実行に入力するデータを生成
                                            List<string>? targetPjIdList = null;

                                            CamLayout camLayout = contentsOutlineObject.CamLayoutInfo.CamLayoutList[0];

                                            IIAAutoScreenProject? iiaAutoScreenProject = null;
                                            // Inside the action the screen project and settings
                                            // are built as in DoColorMatching, including the
                                            // manual-mode target projector fields.
                                            errCode = _adjustController.CreateAutoScreenProject(contentsOutlineObject, out iiaAutoScreenProject, camLayout.CameraID!, out targetPjIdList);

                                            iiaAutoScreenProject.WorkPath = _workFolderPath;

                                            RmiaCASettingInfo rmiaCASettingInfo = new RmiaCASettingInfo();
                                            rmiaCASettingInfo.szFolderPath = _workFolderPath;

                                            if (iiaAutoScreenProject.CameraLayout.GetCamera(0, 0)!.AravisCamDevice != null)
                                            {
                                                rmiaCASettingInfo.CameraGammaValue = 1;
                                            }
                                            else if (iiaAutoScreenProject.CameraLayout.GetCamera(0, 0)!.NikonCamDevice != null)
                                            {
                                                rmiaCASettingInfo.CameraGammaValue = 0.45;
                                            }
                                            rmiaCASettingInfo.nLightOutputFlag = IsMaxLightChecked ? RmiaCAFlag.RmiaCAFlag_ON : RmiaCAFlag.RmiaCAFlag_OFF;

                                            if (IsAdjustmentSettingAuto == false)
                                            {
                                                rmiaCASettingInfo.nDecreaseBrightnessFlag = IsDecreaseBrightnessChecked ? RmiaCAFlag.RmiaCAFlag_ON : RmiaCAFlag.RmiaCAFlag_OFF;
                                                rmiaCASettingInfo.TargetPjId = TargetPjIdx + 1; // Operaitonは1始まり=>装置内部で0始まりにしている。
                                                ProjectorController pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ProjectorList[TargetPjIdx].DeviceID);
                                                rmiaCASettingInfo.PJGammaValue = pjController.GetProjectorGamma();
                                            }


                                            // Execute.
                                            errCode = _adjustController.ExecuteColorAutoExposure(iiaAutoScreenProject, rmiaCASettingInfo, _callback);

                                            try
                                            {
                                                if (_contents == null)
                                                {
                                                    throw new System.InvalidOperationException(DebugInfo.FormatMessage(@"_contents is null"));
                                                }
                                            }
                                            catch (System.InvalidOperationException e)
                                            {
                                                // This runs inside the progress action, so the fatal
                                                // dialog is marshalled to the UI thread before
                                                // logging.
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null,
                                                                                                                        ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                                                                                                        LanguageUtils.GetLanguageText("GL_Continue"),
                                                                                                                        LanguageUtils.GetLanguageText("GL_End"));
                                                    if (result != null)
                                                    {
                                                        if (result == false)
                                                        {
                                                            Application.Current.Shutdown(); // 強制終了
                                                        }
                                                    }
                                                });
                                                LogUtils.Error(e);
                                                return;
                                            }

                                            for (int i = 0; i < _contents.CamLayoutInfo.CamLayoutList.Count; i++)
                                            {
                                                CamLayout layout = _contents.CamLayoutInfo.CamLayoutList[i];
                                                // For each camera layout with a controller, the
                                                // camera's settings are refreshed and saved as the
                                                // AutoExposurePlus preset.
                                                CameraController camController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, layout.CameraID) as CameraController;
                                                if (camController != null)
                                                {
                                                    // Update Camera Setting
                                                    camController.GetCameraSetting();
                                                    // Save Exposure Setting
                                                    camController.SavePreCamSetting(ExposureType.AutoExposurePlus);
                                                }
                                            }

                                            _adjustController.ReleaseIIAAutoScreenProject(iiaAutoScreenProject);
                                        },
                                        () =>
                                        {
                                            // Completed
                                            if (isCancel == false)
                                            {
                                                // Check error code
                                                if (errCode != 0)
                                                {
                                                    // Any nonzero result shows the exposure error, but
                                                    // the capture refresh below still runs.
                                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ExposureErrorCode);
                                                }

                                                // Update Exposure Information Area.
                                                MakeExposureInfoArea();
                                            }
                                        },
                                        LanguageUtils.GetLanguageText("O_CAM_FP_AutoSetUp"), LanguageUtils.GetLanguageText("O_CAM_FP_AutoSetUp_Msg_PleaseWait"), true, LanguageUtils.GetLanguageText("GL_Abort"),
                                        () =>
                                        {
                                            // Canceld button clicked.
                                            // Set cancel flag..
                                            isCancel = true;
                                            // Abort uses the same stop call as colour matching and
                                            // sets isCancel so the completion callback does
                                            // nothing.
                                            _adjustController.StopColorAdjustAll();
                                        });
        }

        /// <summary>
        /// Exposureのエラー警告で使用する情報のリストを作成
        /// </summary>
        public void MakeExposureInfoArea()
        {
            // Unlike most methods here, a missing contents area is only logged, with no dialog.
            try
            {
                if (_contents == null)
                {
                    throw new System.InvalidOperationException(DebugInfo.FormatMessage(@"_contents is null"));
                }
            }
            catch (System.InvalidOperationException e)
            {
                LogUtils.Error(e);
                return;
            }

            // For layout i the capture goes to testK\CamNNN, a 1-based three-digit number under
            // the work folder; layout 0, for example, writes
            // testK\Cam001\color_matching_capture.png.
            for (int i = 0; i < _contents.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                // Capture using measurement exposure.
                string dstPath = _workFolderPath + string.Format(@"\testK\Cam{0}", (i + 1).ToString("000"));
                if (!System.IO.Directory.Exists(dstPath))
                {
                    // The per-camera folder is created on demand so Capture has somewhere to
                    // write.
                    System.IO.Directory.CreateDirectory(dstPath);
                }
                dstPath += @"\color_matching_capture.png";
                CamLayout camLayout = _contents.CamLayoutInfo.CamLayoutList[i];
                CameraController? camController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camLayout.CameraID) as CameraController;
                if (camController != null)
                {
                    // Live view is stopped after each capture.
                    camController.Capture(dstPath);
                    camController.StopCameraLive();
                    // Store info exception.
                    ExposureInfoArea exposureInfoAreas = new ExposureInfoArea
                    {
                        ResultImagePath = dstPath,
                        CameraID = camLayout.CameraID
                    };

                    // The ExposureInfoArea is filled from the camera's master object: name, flip
                    // and rotation, plus the contents ID and the 1-based layout index.
                    CameraObject camObj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(camLayout.CameraID);
                    exposureInfoAreas.CameraName = camObj.ObjName;
                    exposureInfoAreas.IsFlip = camObj.SettingInfo.IsFlip;
                    exposureInfoAreas.RotationAngle = camObj.SettingInfo.RotationAngle;
                    exposureInfoAreas.ContentAreaID = _contents.ObjId;
                    exposureInfoAreas.CameraLayoutIndex = i + 1;
                }
            }
        }

        /// <summary>
        /// Appends one ColorIndividualInfo per projector to colorMatching.ColorInfoList, copying
        /// the RGB values of the seven colour entries from colorDataList by position. colorDataList
        /// needs at least PjLayoutNumS × H × V entries in row-major order. orgFlg chooses the
        /// source of Mode: the settings recorded before auto adjustment, or the FMP output's
        /// current colour matching mode.
        /// </summary>
        private void SaveColorMatchingResult(AutoColorMatching colorMatching, List<RmiaGeoColorMatchingTag> colorDataList, bool orgFlg)
        {
            int cols = 0;
            int pjcols = 0;
            int pjrows = 0;
            // The layout sizes are read inside the try, so a missing contents area goes to the
            // fatal dialog and nothing is appended.
            try
            {
                if (_contents == null)
                {
                    throw new System.InvalidOperationException(DebugInfo.FormatMessage(@"_contents is null"));
                }

                cols = _contents.PjLayoutInfo.PjLayoutNumS;
                pjcols = _contents.PjLayoutInfo.PjLayoutNumH;
                pjrows = _contents.PjLayoutInfo.PjLayoutNumV;
            }
            catch (System.InvalidOperationException e)
            {
                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null,
                                                                                        ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                                                                        LanguageUtils.GetLanguageText("GL_Continue"),
                                                                                        LanguageUtils.GetLanguageText("GL_End"));
                if (result != null)
                {
                    if (result == false)
                    {
                        Application.Current.Shutdown(); // 強制終了
                    }
                }
                LogUtils.Error(e);
                return;
            }

            // Write data to xml.
            for (int i = 0; i < cols * pjcols * pjrows; i++)
            {
                ColorIndividualInfo moduleInfo = new ColorIndividualInfo();
                // Entry i of colorDataList belongs to projector i in row-major grid order.
                moduleInfo.ColorData7.RedR = colorDataList[i].Red_R;
                moduleInfo.ColorData7.RedG = colorDataList[i].Red_G;
                moduleInfo.ColorData7.RedB = colorDataList[i].Red_B;
                moduleInfo.ColorData7.GreenR = colorDataList[i].Green_R;
                moduleInfo.ColorData7.GreenG = colorDataList[i].Green_G;
                moduleInfo.ColorData7.GreenB = colorDataList[i].Green_B;
                moduleInfo.ColorData7.BlueR = colorDataList[i].Blue_R;
                moduleInfo.ColorData7.BlueG = colorDataList[i].Blue_G;
                moduleInfo.ColorData7.BlueB = colorDataList[i].Blue_B;
                moduleInfo.ColorData7.CyanR = colorDataList[i].Cyan_R;
                moduleInfo.ColorData7.CyanG = colorDataList[i].Cyan_G;
                moduleInfo.ColorData7.CyanB = colorDataList[i].Cyan_B;
                moduleInfo.ColorData7.MagentaR = colorDataList[i].Magenta_R;
                moduleInfo.ColorData7.MagentaG = colorDataList[i].Magenta_G;
                moduleInfo.ColorData7.MagentaB = colorDataList[i].Magenta_B;
                moduleInfo.ColorData7.YellowR = colorDataList[i].Yellow_R;
                moduleInfo.ColorData7.YellowG = colorDataList[i].Yellow_G;
                moduleInfo.ColorData7.YellowB = colorDataList[i].Yellow_B;
                moduleInfo.ColorData7.WhiteR = colorDataList[i].White_R;
                moduleInfo.ColorData7.WhiteG = colorDataList[i].White_G;
                moduleInfo.ColorData7.WhiteB = colorDataList[i].White_B;

                // Get controller
                int pjRow = i / cols;
                // Example: with PjLayoutNumS = 2, i = 3 gives row 1, column 1.
                int pjCol = i % cols;
                string strPjId = _contents.PjLayoutInfo.PjLayoutList[pjRow].DevicseID[pjCol];

                // 元の色設定を記録していたらMode情報を取得
                if (orgFlg == true)
                {
                    // BeforeAutoAdjustFmpSettings is indexed by the projector ID; a missing
                    // "Color" setting leaves Mode at its default.
                    var beforeSettings = ProjectManager.GetInstance().BeforeAutoAdjustFmpSettings[strPjId];
                    if (beforeSettings != null)
                    {
                        if (beforeSettings.ContainsKey("Color"))
                        {
                            moduleInfo.Mode = beforeSettings["Color"]!.valueIdx;
                        }
                    }
                }
                else
                {
                    // Otherwise Mode is the current setting of the projector's FMP output, left at
                    // its default when there is no controller or no setting.
                    FmpController? fmpController = GetFmpControllerByOutput(strPjId);
                    int fmpOutputIndex = GetFmpOutputIndex(strPjId);
                    if (fmpController != null)
                    {
                        var set = fmpController.GetColorMatchingMode(fmpOutputIndex);
                        if (set != null)
                        {
                            moduleInfo.Mode = set.Value.valueIdx;
                        }
                    }
                }
                // Items are appended, not replaced, so calling this twice on one entry would
                // double its list.
                colorMatching.ColorInfoList.Add(moduleInfo);
            }
        }

        /// <summary>
        /// 詳細マッチングの実行が不可の状態かをチェック
        /// </summary>
        /// <returns>
        /// true:不可（実行できない）
        /// false:不可でない（実行できる）
        /// NOTE:カラー実行済みを前提
        /// NOTE:自動実行状態が前提
        /// </returns>
        private bool CheckDetailedMatchingDisable()
        {
            // NOTE:カラー実行済みを前提
            // NOTE:自動実行状態が前提（ここ結局意味がないのだが）

            // 詳細マッチング不可条件
            //   ・○型プロジェクタが存在する（小文字を含む型もNG）
            //   ・ガンマ差違が発生している
            bool isDisable = false;
            // Returns true when projectors in ProjectorList differ in DisplayDevice, or when any
            // projector's current colour matching mode is not 2; an empty ProjectorList gives
            // false. Example: modes 2, 2, 1 stop at the third projector with true.
            int pjDisplayDevice = 0;
            for (int i = 0; i < ProjectorList.Count; i++)
            {
                // 型番判定
                ProjectorObject? projectorObject = (ProjectorObject)IIAController.Controller.MasterDataManager.Default.GetObject(ProjectorList[i].DeviceID)!; ;
                int pjDisplayDeviceNow = projectorObject.ProjectorInfo.DisplayDevice;
                // The first projector sets the reference DisplayDevice; any later mismatch returns
                // true at once.
                if (i == 0)
                {
                    // 1台目
                    pjDisplayDevice = pjDisplayDeviceNow;
                    // NOTE:ターゲット指定モードは必ず0(LEDP)が入っている。マッチングの結果で切り替わる仕様ではないため、判定には使用しない。
                }
                else
                {
                    // 2台目以降の判定
                    if (pjDisplayDevice != pjDisplayDeviceNow)
                    {
                        // 型番が異なる
                        isDisable = true;
                        break;
                    }
                }

                // LEDPチェック
                if (GetColorMatchingMode(i) != 2)
                {
                    isDisable = true;
                    break;
                }
            }

            return isDisable;
        }

        /// <summary>
        /// Reads the current colour matching mode from the projector controller at pjIdx in
        /// ProjectorList, or 0 when there is no controller or no setting; pjIdx must be within
        /// ProjectorList.
        /// </summary>
        private int GetColorMatchingMode(int pjIdx)
        {
            int mode = 0;

            // 使用されているProjectorのコントローラーを検索
            ProjectorController? pjController = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController,
                                                                                                                 ProjectorList[pjIdx].DeviceID);
            if (pjController != null)
            {
                var set = pjController.GetColorMatchingMode();
                if (set != null)
                {
                    mode = set.Value.valueIdx;
                }
            }
            return mode;
        }

        /// <summary>
        /// 詳細情報テキストを更新
        /// </summary>
        private void RefreshDetailedInfo()
        {
            // Row 0 shows fixed text; a negative index leaves DetailedInfo unchanged here, and
            // OnPropertyChanged clears it instead.
            if (SelectedHistoryIndex == 0)
            {
                DetailedInfo = LanguageUtils.GetLanguageText("O_CA_CM_Main_DetailedInfo1");
            }
            else if (SelectedHistoryIndex > 0)
            {
                try
                {
                    if (_contents == null)
                    {
                        throw new System.InvalidOperationException(DebugInfo.FormatMessage(@"_contents is null"));
                    }
                }
                catch (System.InvalidOperationException e)
                {
                    bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null,
                                                                                            ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                                                                            LanguageUtils.GetLanguageText("GL_Continue"),
                                                                                            LanguageUtils.GetLanguageText("GL_End"));
                    if (result != null)
                    {
                        if (result == false)
                        {
                            Application.Current.Shutdown(); // 強制終了
                        }
                    }
                    LogUtils.Error(e);
                    return;
                }

                // The entry chosen by SelectedHistoryIndex in the first camera layout's history.
                var colorHistory = _contents.CamLayoutInfo.CamLayoutList[0].ColorHistory[SelectedHistoryIndex];
                // With CorrectionFlg set, the text is built from BxyRate rounded to one decimal,
                // plus SpRate when DiffFlg is set and a note when ResetFlg is set; for example,
                // BxyRate 12.34 adds "12.3".
                if (colorHistory.ColorMatching.CorrectionFlg == true)
                {
                    string strDetailedInfo = LanguageUtils.GetLanguageText("O_CA_CM_Main_DetailedInfo3") + Math.Round(colorHistory.ColorMatching.BxyRate, 1).ToString();
                    if (colorHistory.ColorMatching.DiffFlg == true)
                    {
                        strDetailedInfo += LanguageUtils.GetLanguageText("O_CA_CM_Main_DetailedInfo4") + Math.Round(colorHistory.ColorMatching.SpRate, 1).ToString();
                    }
                    if (colorHistory.ColorMatching.ResetFlg == true)
                    {
                        // 補正が超かった部位あり.
                        strDetailedInfo += LanguageUtils.GetLanguageText("O_CA_CM_Main_DetailedInfo5");
                    }
                    DetailedInfo = strDetailedInfo;
                }
                else
                {
                    DetailedInfo = LanguageUtils.GetLanguageText("O_CA_CM_Main_DetailedInfo2");
                }
            }
        }

        /// <summary>
        /// Receives capture paths from the running adjustment and shows them in the panel on the UI
        /// thread.
        /// </summary>
        private void UpdateCaptureCallback(string path)
        {
            // UI thread
            Application.Current.Dispatcher.Invoke(() =>
            {
                string pattern = @"Cam(\d{3})";
                try
                {
                    if (_contents == null)
                    {
                        throw new System.InvalidOperationException(DebugInfo.FormatMessage(@"_contents is null"));
                    }
                }
                catch (System.InvalidOperationException e)
                {
                    LogUtils.Error(e);
                    return;
                }

                // Example: with workspace W and contents ID A, the path W\A\testK\Cam002\x.png has
                // its prefix removed and the regex finds Cam002.
                string workPath = $@"{ProjectManager.GetInstance().GetWorkspace()}\{_contents.ObjId}\";
                Match match = Regex.Match(path.Replace(workPath, string.Empty), pattern);
                if (match.Success)
                {
                    string camNumStr = match.Groups[1].Value.Replace("Cam", "").ToString();
                    // The three digits are parsed as a 1-based layout number, so Cam002 selects
                    // layout index 1; a number outside CamLayoutList throws.
                    CamLayout camLayout = _contents.CamLayoutInfo.CamLayoutList[int.Parse(camNumStr) - 1];

                    CameraObject? camObj = IIAController.Controller.MasterDataManager.Default.CameraList.FirstOrDefault(x => x.ObjId.Equals(camLayout.CameraID));
                    // The image is shown only when the layout's camera exists in the master camera
                    // list.
                    if (camObj != null)
                    {
                        // Clearing ImagePath first means a repeat of the same path still changes
                        // the property.
                        _adjustPanel._viewModel.ImagePath = @"";
                        _adjustPanel._viewModel.ImagePath = path;
                    }
                }
            });
        }

        /// <summary>
        /// Keeps dependent flags in step with three properties; setting one of them from here
        /// raises this method again.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == @"IsAdjustmentSettingAuto")
            {
                // タイトル上部、Adjustment Setting、Setting Mannner項目が、Auto状態からAuto解除したらダイアログ表示.
                if (IsAdjustmentSettingAuto == false)
                {
                    try
                    {
                        if (_contents == null)
                        {
                            throw new System.InvalidOperationException(DebugInfo.FormatMessage(@"_contents is null"));
                        }
                    }
                    catch (System.InvalidOperationException e1)
                    {
                        bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null,
                                                                                                ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                                                                                LanguageUtils.GetLanguageText("GL_Continue"),
                                                                                                LanguageUtils.GetLanguageText("GL_End"));
                        if (result != null)
                        {
                            if (result == false)
                            {
                                Application.Current.Shutdown(); // 強制終了
                            }
                        }
                        LogUtils.Error(e1);
                        return;
                    }
                    // Manual mode is refused when PjLayoutNumS is above 1: after the warning,
                    // resetting IsAdjustmentSettingAuto to true re-enters this method through the
                    // Auto branch, which clears both decrease-brightness flags.
                    if (_contents.PjLayoutInfo.PjLayoutNumS > 1)
                    {
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("O_CA_CM_Modal_Warning_Title"),
                                                                     LanguageUtils.GetLanguageText("O_CA_CM_Modal_Warning_Msg1"), "", "");
                        IsAdjustmentSettingAuto = true;
                    }
                    else
                    {
                        // With one column, decrease brightness is enabled and checked only when
                        // the target projector's mode is 2.
                        if (GetColorMatchingMode(TargetPjIdx) == 2)
                        {
                            // Option.LEDP.データ数:10bit
                            IsDecreaseBrightnessEnable = true;
                            IsDecreaseBrightnessChecked = true;
                        }
                        else
                        {
                            // Option.LEDP.データ数:12bit
                            IsDecreaseBrightnessEnable = false;
                            IsDecreaseBrightnessChecked = false;
                        }
                    }
                }
                else
                {
                    // Returning to Auto disables and unchecks decrease brightness.
                    IsDecreaseBrightnessEnable = false;
                    IsDecreaseBrightnessChecked = false;
                }
            }
            else if (e.PropertyName == @"TargetPjIdx")
            {
                // Changing the target re-evaluates decrease brightness only in manual mode.
                if (IsAdjustmentSettingAuto == false)
                {
                    if (GetColorMatchingMode(TargetPjIdx) == 2)
                    {
                        // Option.LEDP.データ数:10bit
                        IsDecreaseBrightnessEnable = true;
                        IsDecreaseBrightnessChecked = true;
                    }
                    else
                    {
                        // Option.LEDP.データ数:12bit
                        IsDecreaseBrightnessEnable = false;
                        IsDecreaseBrightnessChecked = false;
                    }
                }
            }
            else if (e.PropertyName == @"SelectedHistoryIndex")
            {
                // Selecting a row enables Restore and decides whether detailed matching is allowed
                // for it; no selection disables both and clears the info text.
                if (SelectedHistoryIndex >= 0)
                {
                    RestoreEnable = true;

                    // Roll backできるので、詳細マッチングの活性状態を有効に戻す
                    // 戻す先のコンテンツ内に記録されている実行データが非自動状態または○型プロジェクタまたはガンマ差違が発生しているならば無効の状態にする
                    try
                    {
                        if (_contents == null)
                        {
                            throw new System.InvalidOperationException(DebugInfo.FormatMessage(@"_contents is null"));
                        }
                    }
                    catch (System.InvalidOperationException e2)
                    {
                        bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null,
                                                                                                ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                                                                                LanguageUtils.GetLanguageText("GL_Continue"),
                                                                                                LanguageUtils.GetLanguageText("GL_End"));
                        if (result != null)
                        {
                            if (result == false)
                            {
                                Application.Current.Shutdown(); // 強制終了
                            }
                        }
                        LogUtils.Error(e2);
                        return;
                    }
                    if (_contents.CamLayoutInfo.CamLayoutList[0].ColorHistory[SelectedHistoryIndex].ColorMatching.TargetFlg == true
                        || CheckDetailedMatchingDisable() == true)
                    {
                        DetailedEnable = false;
                    }
                    else
                    {
                        DetailedEnable = true;
                    }

                    // The info text depends on the newly selected entry, so it is refreshed after
                    // the enable decision.
                    RefreshDetailedInfo();
                }
                else
                {
                    RestoreEnable = false;
                    DetailedEnable = false;
                    DetailedInfo = String.Empty;
                }
            }
        }

        /// <summary>
        /// Refreshing the shown object rebuilds the camera list, which restores the stored
        /// selection, and the history grid.
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            base.UpdateShowData(strObjId);

            LoadCameraList();
            RefreshHistoryView();
        }

        /// <summary>
        /// History labels come from language texts, so the grid is rebuilt on a language change.
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            RefreshHistoryView();
        }
    }
}
