/*
 * Drives the colour matching page of automatic projector adjustment for one contents area: it
 * lists the area's projectors and cameras, runs colour matching, auto exposure and detailed
 * matching through an AutoGeoEdgeblendingController, and keeps a history of results. The area
 * object comes from MasterDataManager by ObjectId. Colour history lives on its first camera
 * layout, where index 0 is the original state recorded in the constructor. Long work runs inside
 * ProgressBarWindow dialogs whose completion delegates save history, refresh the grid and rebuild
 * the capture preview. UpdateShowData must run before commands that index ProjectorList, and
 * OnPropertyChanged ties the checkbox and selection properties together.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Models;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using LorviZa.Views.Windows.AutoAdjust.BlackLev;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages.Projector;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.Contents
{
    public partial class ProjectorAutoAdjustColorMatchingViewModel : BasePageViewModel
    {
        /// <summary>
        /// Index into CameraList of the chosen camera, where 0 is the "ALL" entry.
        /// AutoAdjustTabIteSelection writes it, and LoadCameraList clamps it back into range before
        /// using it.
        /// </summary>
        private int _selectIndex;

        /// <summary>
        /// Created once per view model and shared by all commands. DoColorMatching releases its
        /// screen project and calls DisposeCM on it after each run.
        /// </summary>
        private AutoGeoEdgeblendingController _adjustController;
        /// <summary>
        /// Contents area this page works on, fetched in the constructor. Most methods show a
        /// fatal-error dialog or log and stop when it is null.
        /// </summary>
        private ContentsOutlineObject _contents;

        [ObservableProperty]
        public ObservableCollection<DeviceInfoItem> _projectorList = new ObservableCollection<DeviceInfoItem>();

        [ObservableProperty]
        private bool _isAdjustmentSettingAuto = true;

        [ObservableProperty]
        private bool _isMaxLightChecked;

        [ObservableProperty]
        private bool _isDecreaseBrightnessChecked;

        [ObservableProperty]
        private bool _isDecreaseBrightnessEnable;

        [ObservableProperty]
        private int _targetPjIdx;

        [ObservableProperty]
        private ObservableCollection<CameraInfoItem> _cameraList = new ObservableCollection<CameraInfoItem>();

        [ObservableProperty]
        private string? _selectValue = string.Empty;

        private bool _isNotShowAgainColorMatchingNotification;

        [ObservableProperty]
        private ObservableCollection<ExecuteResult> _dataGridItemSource = new ObservableCollection<ExecuteResult>();

        [ObservableProperty]
        private int _selectedHistoryIndex = -1;

        [ObservableProperty]
        private bool _restoreEnable;

        [ObservableProperty]
        private bool _detailedSupportFlg = true;

        [ObservableProperty]
        private bool _detailedEnable;

        [ObservableProperty]
        private bool _testPtnSWOnOff;

        [ObservableProperty]
        private bool _autoCorrectionOnoff;

        [ObservableProperty]
        private string _detailedInfo = string.Empty;

        [ObservableProperty]
        private bool _isAutomaticChecked = true;

        [ObservableProperty]
        private bool _isManualChecked;

        [ObservableProperty]
        private bool _isLastChecked;

        [ObservableProperty]
        private bool _isAutomaticEnabled;

        [ObservableProperty]
        private bool _isManualEnabled;

        [ObservableProperty]
        private bool _isLastEnabled;

        /// <summary>
        /// Used by DoAutoExposure to run the exposure grid step when a camera layout has not done
        /// it yet.
        /// </summary>
        private ExposureHelp _autoExposure = new ExposureHelp();

        /// <summary>
        /// Panel whose view model holds the capture preview list. MakeExposureInfoArea and
        /// UpdateCaptureCallback dereference it without a null check, so it must be assigned before
        /// they run.
        /// </summary>
        private ProjectorContentsAdjustPanel? _adjustPanel;

        public bool IsNotShowAgainColorMatchingNotification
        {
            get => _isNotShowAgainColorMatchingNotification;
            set => _isNotShowAgainColorMatchingNotification = value;
        }

        public ProjectorContentsAdjustPanel? AdjustPanel
        {
            get => _adjustPanel;
            set => _adjustPanel = value;
        }

        public ContentsOutlineObject? Contents => _contents;

        /// <summary>
        /// Temporary folder for this area's colour work. Commands create it before use, and preview
        /// captures go under its testK subfolder.
        /// </summary>
        private string _workFolderPath = string.Empty;

        /// <summary>
        /// Delegate handed to the controller's colour runs. It receives each captured image path
        /// and updates the preview through UpdateCaptureCallback.
        /// </summary>
        OnUpdateCaptureCallback _callback;

        /// <summary>
        /// Set by LoadProjectorList when projectors in the layout report different light source
        /// groups. It is stored on each new colour matching history entry and decides whether
        /// RefreshDetailedInfo shows the SpRate text. Nothing here sets it back to false.
        /// </summary>
        private bool _diffFlg;
        /// <summary>
        /// Builds the controller, resolves the contents area and work folder, and on first use
        /// records the original colour state. If the contents object is missing, the user chooses
        /// between continuing and ending the application; either way construction stops early.
        /// </summary>
        public ProjectorAutoAdjustColorMatchingViewModel()
        {
            _adjustController = new AutoGeoEdgeblendingController();

            if (_contents == null)
            {
                // 格納された領域はコントローラから取得する
                // ここでも一応ContentsOutlineObjectを確定しておく
                // ContentsOutlineObjectを取得する
                _contents = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            }

            // The path depends only on ObjectId, so it is computed once. The folder itself is
            // created by each command before use.
            _workFolderPath = ProjectFileUtils.GetAutoAdjustColorTempDir(ObjectId);

            try
            {
                if (_contents == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_contents is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                    null,
                    ErrorCode.C_UnexpectedFatalerrorErrorCode,
                    LanguageUtils.GetLanguageText("GL_Continue"),
                    LanguageUtils.GetLanguageText("GL_End")
                    );
                // The dialog returns false for the "End" button, which shuts the application down.
                // True or null falls through to logging and returning.
                if (result != null && (bool)result == false)
                {
                    App.Current.Shutdown();
                }
                LogUtils.Error(ex); // ログに記録
                return;  //  中断
            }

            // History index 0 must be the original state. When the first camera layout has no
            // colour history yet, GetOriginalColorData captures and saves it, so later attempts
            // start at index 1.
            if (_contents.CamLayoutInfo.CamLayoutList.Count > 0)
            {
                if (_contents.CamLayoutInfo.CamLayoutList[0].ColorHistory.Count <= 0)
                {
                    GetOriginalColorData();
                }
            }

            // Created after the history setup; GetOriginalColorData does not take a capture
            // callback.
            _callback = new OnUpdateCaptureCallback(UpdateCaptureCallback);
        }

        /// <summary>
        /// カメラリストをロードする
        /// </summary>
        [RelayCommand]
        public void LoadCameraList()
        {
            // Rebuilds the camera combo list: an "ALL" entry with ID "1" first, then one entry per
            // camera layout of the area, in layout order.
            CameraList.Clear();

            CameraInfoItem info = new CameraInfoItem();
            info.CameraID = "1";
            info.CameraName = "ALL";
            info.IsShow = true;
            CameraList.Add(info);

            // The area is fetched fresh here. If it is missing, only the "ALL" entry is listed.
            ContentsOutlineObject? content = (ContentsOutlineObject?)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (content != null)
            {
                // カメラリスト一覧
                foreach (CamLayout camLayout in content.CamLayoutInfo.CamLayoutList)
                {
                    // Each layout's camera is resolved through MasterDataManager to get its object
                    // ID and display name.
                    BaseObject cameraobj = IIAController.Controller.MasterDataManager.Default.GetObject(camLayout.CameraID);

                    CameraInfoItem item = new CameraInfoItem();
                    item.CameraID = cameraobj.ObjId;
                    item.CameraName = cameraobj.ObjName;
                    item.IsShow = true;
                    CameraList.Add(item);
                }
            }

            // 初期表示値を設定
            if (_selectIndex < 0 || _selectIndex >= CameraList.Count)
            {
                _selectIndex = 0;
            }
            SelectValue = CameraList[_selectIndex].CameraID;
        }

        /// <summary>
        /// カメラリストイベント
        /// </summary>
        [RelayCommand]
        public void AutoAdjustTabIteSelection(object obj)
        {
            // Ignored while the page is inactive, so list rebuilds on a hidden page do not change
            // the exposure mode choices.
            if (this.IsActive == false)
            {
                return;
            }

            if (SelectValue == null)
            {
                return;
            }

            // Choosing "ALL" allows only automatic exposure; a single camera allows only manual
            // exposure. A checked option that becomes disabled is moved to the other one, while
            // the "last" option is left untouched.
            if ("1".Equals(SelectValue))
            {
                _selectIndex = 0;

                if (IsManualChecked == true)
                {
                    IsAutomaticChecked = true;
                    IsManualChecked = false;
                }
                IsAutomaticEnabled = true;
                IsManualEnabled = false;
            }
            else
            {
                // This is -1 if the value is not in the list. LoadCameraList then falls back
                // to the first entry.
                _selectIndex = CameraList.ToList().FindIndex(x => x.CameraID.Equals(SelectValue));

                if (IsAutomaticChecked == true)
                {
                    IsAutomaticChecked = false;
                    IsManualChecked = true;
                }
                IsAutomaticEnabled = false;
                IsManualEnabled = true;
            }
        }

        /// <summary>
        /// 色合わせチャート撮影、ガンマ測定点の撮影、分析、補正を行う
        /// </summary>
        [RelayCommand]
        private void DoColorMatching()
        {
            // Runs the full colour matching flow: temperature check, disk space check, building
            // the screen project and settings, then the controller run inside a progress dialog.
            // The run repeats once if the user accepts a rerun after a not-converged result.
            ContentsOutlineObject? contents = (ContentsOutlineObject?)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (contents == null)
            {
                // ヌルの場合は終了
                return;
            }

            // プロジェクターの温度チェック
            UpdateDeviceRequestMessage tmpUpdateRMsg = new UpdateDeviceRequestMessage(ObjectId, true);
            // The handler of this message answers with a string. "False" means the projector check
            // failed, and anything shown to the user is handled on the receiving side.
            var responseMsg = WeakReferenceMessenger.Default.Send(tmpUpdateRMsg);
            string responseStr = responseMsg.Response;
            if (responseStr.Equals("False"))
            {
                // ウィンドウ画表示は自動調整ウィンドウ内でフラグで管理して、直接ここでMessageBoxを表示しない
                return;
            }

            // ディスク容量チェック
            if (!Utilities.Utilities.CheckDiskSpaceForAutoAdjust(contents, 2))
            {
                return;
            }

            // カメラレイアウトリスト一覧
            int retVal = 0;
            // These lists are replaced in the completion delegate and then passed to
            // SaveColorMatchingResult.
            List<IIAColorData> colorDataList = new List<IIAColorData>();
            AdjustResultTypes resultType = AdjustResultTypes.AutoAdjustNG;
            List<ExposureInfoArea> retList = new List<ExposureInfoArea>();

            // 作業フォルダを作成
            Directory.CreateDirectory(_workFolderPath);

            bool retryFlg = false;
            bool isCancel = false;
            int retryCount = 0;

            //// プロジェクターレイアウト取得
            int xNum = contents.PjLayoutInfo.PjLayoutNumS;   // 横につなげる台数
            int yNum = contents.PjLayoutInfo.PjLayoutNumH;   // 台上に並べる台数
            int zNum = contents.PjLayoutInfo.PjLayoutNumV;   // 台数積み上げる台数

            string title = string.Empty;
            string msg = string.Empty;

            // History is kept only on the first camera layout, so this layout receives the saved
            // entry.
            CamLayout camLayout = contents.CamLayoutInfo.CamLayoutList[0];

            List<int> pjBrightnessList = new List<int>();

            // 全FMPの色情報を取得する
            IIAAutoScreenProject iiaSceenProject = _adjustController.CreateIIAAutoScreenProjectColorMatching(contents);
            iiaSceenProject.WorkPath = _workFolderPath;
            RmiaCASettingInfo settingInfo = new RmiaCASettingInfo();
            settingInfo.szFolderPath = _workFolderPath;

            // Camera gamma is chosen from the device type of camera (0, 0) of the project. When
            // neither device is set, the settings default is left unchanged.
            if (iiaSceenProject.CameraLayout.GetCamera(0, 0).AravisCamDevice != null)
            {
                // Aravisのガンマ値は1.0
                settingInfo.CameraGammaValue = 1.0;
            }
            else if (iiaSceenProject.CameraLayout.GetCamera(0, 0).NikonCamDevice != null)
            {
                // Nikonのガンマ値は0.45
                settingInfo.CameraGammaValue = 0.45;
            }

            // The max light flag is always sent; the brightness-decrease flag, target projector
            // and projector gamma are sent only when manual targeting is on.
            settingInfo.nLightOutputFlag = IsMaxLightChecked ? RmiaCAFlag.RmiaCAFlag_ON : RmiaCAFlag.RmiaCAFlag_OFF;

            if (IsAdjustmentSettingAuto == false)
            {
                settingInfo.nDecreaseBrightnessFlag = IsDecreaseBrightnessChecked ? RmiaCAFlag.RmiaCAFlag_ON : RmiaCAFlag.RmiaCAFlag_OFF;
                // Controller IDs are one-based: TargetPjIdx 0 is sent as projector 1.
                settingInfo.TargetPjId = TargetPjIdx + 1;

                // Reads the gamma of the target projector from its controller. This needs
                // ProjectorList to be loaded so that TargetPjIdx is a valid index.
                ProjectorController? projcontroller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ProjectorList[TargetPjIdx].DeviceID);
                settingInfo.PJGammaValue = projcontroller.GetProjectorGamma();
            }

            // Each pass shows one progress dialog. retryFlg is cleared first so only an accepted
            // rerun prompt can start another pass; cancel and every other result end the loop.
            do
            {
                retryFlg = false;
                title = LanguageUtils.GetLanguageText("O_CA_CM_Modal_Running");    // 実行中
                msg = LanguageUtils.GetLanguageText("O_CA_CM_Modal_PleaseWait"); // お待ちください
                // The title and msg values are read when the dialog opens; the reassignments in
                // the completion delegate only feed the message boxes.
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    // retryCount tells the controller which pass this is: 0 on the first run, 1 on
                    // the rerun. Result 0 maps to OK, 3006 to Error3006, and anything else to NG.
                    retVal = _adjustController.ExecuteColorAdjustAll(contents.ObjId, iiaSceenProject, settingInfo, retryCount, _callback);
                    switch (retVal)
                    {
                        case 0:
                            resultType = AdjustResultTypes.AutoAdjustOK;
                            break;
                        case 3006:
                            resultType = AdjustResultTypes.Error3006;
                            break;
                        default:
                            resultType = AdjustResultTypes.AutoAdjustNG;
                            break;
                    }
                }, () =>
                {
                    // キャンセル済の場合は終了
                    if (isCancel == false)
                    {
                        // Results 0 and 3006 both produce colour data, so both are saved as a
                        // history entry; the result type tells them apart in the grid.
                        if (retVal == 0 || retVal == 3006)
                        {
                            // 最新色情報を取得する
                            colorDataList = _adjustController.GetColorDataAndExport(ObjectId, _workFolderPath);

                            // プロジェクターの輝度を取得する
                            pjBrightnessList = _adjustController.GetLightOutput(ObjectId);

                            // The code treats the last ColorHistory entry as the one just saved.
                            // It then copies the current UI choices and _diffFlg onto that entry
                            // before filling in its per-projector colour data.
                            _adjustController.SaveAutoAdjustHistory(_workFolderPath, contents, camLayout.ColorHistory, AdjustDataTypes.ColorMatchingData, resultType);
                            camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching.MaxLightFlg = IsMaxLightChecked;
                            camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching.TargetFlg = !IsAdjustmentSettingAuto;
                            camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching.DecreaseBrightnessFlg = IsDecreaseBrightnessChecked;
                            camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching.TargetPjIdx = TargetPjIdx;
                            camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching.DiffFlg = _diffFlg;
                            SaveColorMatchingResult(camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching, colorDataList, pjBrightnessList, false);
                            // Records the applied colour values on the controller side as the
                            // previous setting, after the entry is complete.
                            _adjustController.UpdateProjectorColorOldSetting(ObjectId, camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching);

                            RefreshHistoryView(); // 作業履歴情報を表示
                            // Selecting the new row triggers OnPropertyChanged, which updates
                            // DetailedEnable and DetailedInfo for it.
                            SelectedHistoryIndex = DataGridItemSource.Count - 1;

                            // Rebuilds the capture preview from a fresh still per camera after the
                            // run.
                            MakeExposureInfoArea(); // 撮影プレビュー表示

                            if (retVal == 0)
                            {
                                // 色合わせ作業が完了しました。
                                title = LanguageUtils.GetLanguageText("O_CA_CM_Modal_complete1");
                                msg = LanguageUtils.GetLanguageText("O_CA_CM_Modal_complete2");
                                MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, title, msg);
                                retryFlg = false;
                            }
                            else if (retVal == 3006 && retryCount < 1) // 未収束エラー
                            {
                                retryCount++;

                                // 収束’していません。もう一度キャプチャーを行いますか？
                                title = "O_CA_Msg_NotCompleted";
                                msg = "O_CA_CM_Modal_ReRun";

                                bool? result = RerunConfirmBlackLevAutoAdjustPopWindow.ShowWarningDialog(null, title, msg, "GL_Continue", "O_CA_Bk_Done", this );
                                retryFlg = result != null && result.Value;
                            }
                            else
                            {
                                // 未収束の場合の警告例外
                                title = LanguageUtils.GetLanguageText("O_CA_CM_Modal_Warning_ContinueTitle");    // 注意
                                msg = LanguageUtils.GetLanguageText("O_CA_CM_Modal_Warning_ConitnueMsg1");       // 収束していませんが、あとで詳細設定することで補正可能です。
                                MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, title, msg);
                                retryFlg = false;
                            }
                        }
                        else if (retVal == 3004)
                        {
                            // 認識エラー
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CC_AreaExtractionErrorCode);
                            retryFlg = false;
                        }
                        else if (retVal == 3005)
                        {
                            // RAWデータ変換エラー
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CC_DecodeRawImageErrorCode);
                            retryFlg = false;
                        }
                        else if (retVal == 3102)
                        {
                            // カメラ飽和エラー
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CC_CameraSaturationErrorCode);
                            retryFlg = false;
                        }
                        else
                        {
                            // 撮影できていません。
                            title = LanguageUtils.GetLanguageText("EM_D_CC_UnconvergedError_Title");    // エラー
                            msg = LanguageUtils.GetLanguageText("EM_D_CC_UnconvergedError_Happen");       // 処理を完了できませんでした。
                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, title, msg);
                            retryFlg = false;
                        }
                    }
                }, title, msg, true, LanguageUtils.GetLanguageText("GL_Abort"), () =>
                {
                    isCancel = true;
                    retryFlg = false;
                    _adjustController.StopColorAdjustAll();
                });
            }
            while (retryFlg);

            // Runs once after all passes, including after an abort, and is followed by disposing
            // the controller's colour matching resources.
            _adjustController.ReleaseIIAAutoScreenProject(iiaSceenProject); // 必ず最後に呼ぶ
            _adjustController.DisposeCM();
        }

        /// <summary>
        /// 指定の作業履歴情報を復元
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void Restore(object obj)
        {
            // Restore needs a selected row; the row index equals the ColorHistory index on the
            // first camera layout.
            if (SelectedHistoryIndex >= 0)
            {
                ContentsOutlineObject? contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
                try
                {
                    if (contentArea == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                        null,
                        ErrorCode.C_UnexpectedFatalerrorErrorCode,
                        LanguageUtils.GetLanguageText("GL_Continue"),
                        LanguageUtils.GetLanguageText("GL_End")
                        );
                    if (result != null && (bool)result == false)
                    {
                        App.Current.Shutdown();
                    }
                    LogUtils.Error(ex); // ログに記録
                    return;  //  中断
                }

                // Index 0 restores the original colours captured in the constructor; later indices
                // restore an attempt.
                AutoAdjustHistory history = contentArea.CamLayoutInfo.CamLayoutList[0].ColorHistory[SelectedHistoryIndex];

                List<ExposureInfoArea> retList = new List<ExposureInfoArea>();

                string title = string.Empty;
                string msg = string.Empty;

                // プロジェクターの温度チェック
                UpdateDeviceRequestMessage tmpUpdateRMsg = new UpdateDeviceRequestMessage(ObjectId, true);
                var sentMsg = WeakReferenceMessenger.Default.Send(tmpUpdateRMsg);
                string responseStr = sentMsg.Response;
                if (responseStr.Equals("False"))
                {
                    return;
                }

                // 作業フォルダを作成
                Directory.CreateDirectory(_workFolderPath);
                // This progress dialog is given no abort action, unlike the colour matching run.
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    // The stored colour data is pushed back to the projectors, and the stored UI
                    // flags are then reapplied on the UI thread. Setting IsAdjustmentSettingAuto
                    // and TargetPjIdx here runs the OnPropertyChanged rules, which may override
                    // the restored brightness-decrease choice or show a warning dialog.
                    _adjustController.SetColorData(ObjectId, history.ColorMatching);
                    _adjustController.UpdateProjectorColorOldSetting(ObjectId, history.ColorMatching);
                    
                    (App.Current).Dispatcher.Invoke(() =>
                    {
                        IsMaxLightChecked = history.ColorMatching.MaxLightFlg;
                        IsAdjustmentSettingAuto = !history.ColorMatching.TargetFlg;
                        TargetPjIdx = history.ColorMatching.TargetPjIdx;
                        IsDecreaseBrightnessChecked = history.ColorMatching.DecreaseBrightnessFlg;

                        // Detailed matching is offered only for automatic-target entries, and only
                        // when CheckDetailedMatchingDisable finds matching display devices and
                        // POWERDGRAPHIC mode on every projector.
                        if (history.ColorMatching.TargetFlg || CheckDetailedMatchingDisable() == true)
                        {
                            DetailedEnable = false;
                        }
                        else
                        {
                            DetailedEnable = true;
                        }
                    });

                    // 撮影プレビュー表示
                    MakeExposureInfoArea();


                }, () =>
                {
                    // 作業履歴を元に戻す
                    // 完了メッセージ
                    title = LanguageUtils.GetLanguageText("O_CA_CM_Modal_complete1"); // 色合わせ作業が
                    msg = LanguageUtils.GetLanguageText("O_CA_CM_Modal_complete2"); // 完了しました。
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, title, msg);
                
                });
            }
        }

        /// <summary>
        /// テストパターン点灯SWを実行する
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void TestPtnEnableSwitch(object obj)
        {
            // A null argument takes the else branch, the same as true.
            bool? flag = (bool?)obj;
            if(flag == false)
            {
                // Turns the test pattern off on all FMPs of the area, inside a progress dialog.
                ProgressBarWindow.ShowDialog(() =>
                {
                    _adjustController.AllFmpSetTestPattern(_contents, "OFF");                    
                });
            }
            else
            {
                // 詳細設定　=> テストパターン切り替え
                var windowObj = IntegratedImageAdjust.App.GetService<LeftFloatingWindow>();
                string testStatus = string.Empty;
                if (windowObj != null)
                {
                    // 色合わせから来たフラグ
                    var ctn = windowObj.WorkAreaLeft.Content as Page;  
                    var gmtrl = ctn.DataContext as GeometryLeftViewModel;
                    gmtrl.OpenTestPattern("false");

                    // テストパターンを消すだけのロジック
                    TestPtnEnableSwitch(false);
                    TestPtnSWOnOff = false;
                }
            }
        }


        /// <summary>
        /// 補正有無を切り替え
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void CorrectionEnableSwitch(object obj)
        {
            // On sends each projector the colour matching mode of the selected result; off sends 0.
            bool? ChkValue = (bool?)obj;
            // Does nothing without contents or a selected history row.
            if (_contents == null || SelectedHistoryIndex < 0)
            {
                return;
            }
            // Each ColorInfoList entry is one projector in row-major order, the same order that
            // SaveColorMatchingResult writes.
            AutoColorMatching colorMatching = _contents.CamLayoutInfo.CamLayoutList[0].ColorHistory[SelectedHistoryIndex].ColorMatching;
            int cCount = _contents.PjLayoutInfo.PjLayoutNumS;
            for (int i = 0; i < colorMatching.ColorInfoList.Count; i++)
            {
                // Converts the flat index to a layout cell using the column count: with
                // PjLayoutNumS 2, i = 5 gives row 2, column 1.
                string pjID = _contents.PjLayoutInfo.PjLayoutList[i / cCount].DevicseID[i % cCount];
                ProjectorController? projcontroller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjID);
                // On restores the colour matching mode stored in the selected history entry; off
                // sends mode 0. Projectors without a controller are skipped.
                projcontroller?.SetColorMatchingMode(ChkValue == true ? colorMatching.ColorInfoList[i].Mode : 0);
            }
        }

        /// <summary>
        /// 厳密合わせ補正を行う
        /// </summary>
        [RelayCommand]
        public void DoDetailedMatching(object obj)
        {
            // プロジェクターの温度チェック
            UpdateDeviceRequestMessage tmpUpdateRMsg = new UpdateDeviceRequestMessage(ObjectId, true);
            // Same temperature check as DoColorMatching, done before the work folder is created.
            var msg = WeakReferenceMessenger.Default.Send(tmpUpdateRMsg);
            string responseStr = msg.Response;
            if (responseStr.Equals("False"))
            {
                return;
            }

            Directory.CreateDirectory(_workFolderPath);

            try
            {
                if (_contents == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_contents is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                    null,
                    ErrorCode.C_UnexpectedFatalerrorErrorCode,
                    LanguageUtils.GetLanguageText("GL_Continue"),
                    LanguageUtils.GetLanguageText("GL_End")
                    );
                if (result != null && (bool)result == false)
                {
                    App.Current.Shutdown();
                }
                LogUtils.Error(ex); // ログに記録
                return;  //  中断
            }
            // Works on a deep clone of the selected entry, so the setup dialog's edits reach
            // stored history only when accepted. SelectedHistoryIndex must be a valid history
            // index here.
            AutoColorMatching colorMatching = _contents.CamLayoutInfo.CamLayoutList[0].ColorHistory[SelectedHistoryIndex].ColorMatching.DeepClone();

            // 厳密補正開始
            if (PopWindowHelper.ShowDialogWindow(new DetailedMatchingSetup(colorMatching)))
            {
                // 最新色情報を取得する
                _adjustController.GetColorDataAndExport(ObjectId, _workFolderPath);

                // Saved on the first camera layout, like every other history entry.
                CamLayout camLayout = _contents.CamLayoutInfo.CamLayoutList[0];
                _adjustController.SaveAutoAdjustHistory(_workFolderPath, _contents, camLayout.ColorHistory, AdjustDataTypes.ColorMatchingData, AdjustResultTypes.AutoAdjustOK);
                camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching = colorMatching;

                RefreshHistoryView(); // 作業履歴情報を表示
                // Selecting the new row updates DetailedEnable and DetailedInfo from the clone's
                // flags.
                SelectedHistoryIndex = DataGridItemSource.Count - 1;
            }
        }

        /// <summary>
        /// プロジェクター一覧の作成
        /// </summary>
        private void LoadProjectorList()
        {
            // プロジェクター一覧の作成
            ProjectorList.Clear();

            // Walks the layout row by row: PjLayoutList holds yNum*zNum rows of xNum device IDs. A
            // 2-wide, 1-high, 1-deep layout yields row 0, columns 0 then 1. ProjectorList indices
            // therefore match the flat indices used by SaveColorMatchingResult.
            ContentsOutlineObject? contents = (ContentsOutlineObject?)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (contents != null)
            {
                int xNum = contents.PjLayoutInfo.PjLayoutNumS;   // 横に投影しているプロジェクターの数
                int yNum = contents.PjLayoutInfo.PjLayoutNumH;   // 縦に投影しているプロジェクターの数
                int zNum = contents.PjLayoutInfo.PjLayoutNumV;

                // The first projector's light source group is the reference, and any projector
                // with a different group sets _diffFlg. Projectors without a controller are left
                // out of this check.
                int nLightSourceGroup = 0;
                for (int i = 0; i < yNum * zNum; i++)
                {
                    for (int j = 0; j < xNum; j++)
                    {
                        string pjID = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[j];

                        ProjectorController? projcontroller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjID);
                        if (projcontroller != null)
                        {
                            if (i == 0 && j == 0)
                            {
                                nLightSourceGroup = projcontroller.iiaPjDevice.RmiaModelInfo.LightSourceGroup;
                            }
                            else if (nLightSourceGroup != projcontroller.iiaPjDevice.RmiaModelInfo.LightSourceGroup)
                            {
                                _diffFlg = true;
                            }
                        }

                        ProjectorObject? project = (ProjectorObject?)IIAController.Controller.MasterDataManager.Default.GetObject(pjID);
                        // A single projector whose display device is CameraOutput is enough to
                        // turn off detailed support for the whole page.
                        if (project.ProjectorInfo.DisplayDevice == (int)DeviceDisplayType.CameraOutput)
                        {
                            DetailedSupportFlg = false;
                        }

                        DeviceInfoItem item = new DeviceInfoItem();
                        item.DeviceID = project.ObjId;
                        item.DeviceNumId = project.ObjNumId;
                        // The label is the two-digit number and the name; for example, number 3
                        // and name "PJ" give "03 - PJ".
                        item.DeviceName = project.ObjNumId.ToString("00") + " - " + project.ObjName;
                        item.ResolutionInfo.Width = (int)project.ProjectorInfo.ResolutionWidth;
                        item.ResolutionInfo.Height = (int)project.ProjectorInfo.ResolutionHeight;
                        item.DeviceModel = project.ProjectorInfo.ModelName;
                        item.IsShow = true;
                        // A projector with a parent object is marked as a linked device.
                        if (!string.IsNullOrEmpty(project.ParentId))
                        {
                            item.IsLinkDevice = true;
                        }
                        ProjectorList.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 元の色情報を取得する
        /// </summary>
        private void GetOriginalColorData()
        {
            // Captures the state before any adjustment as a history entry. Colour data and light
            // output are read in the progress dialog's work delegate, and the entry is saved in
            // the completion delegate.
            List<int> pjBrightnessList = new List<int>();
            List<IIAColorData> colorDataList = new List<IIAColorData>();

            // 作業フォルダを作成
            Directory.CreateDirectory(_workFolderPath);
            // This dialog is given no abort action, so the baseline capture cannot be cancelled
            // from it.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // 最新色情報を取得する
                colorDataList = _adjustController.GetColorDataAndExport(ObjectId, _workFolderPath);

                // プロジェクターの輝度を取得する
                pjBrightnessList = _adjustController.GetLightOutput(ObjectId);

            }, () =>
            {
                try
                {
                    // The null check sits in the completion delegate, after the colour data has
                    // already been read.
                    if (_contents == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_contents is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                        null,
                        ErrorCode.C_UnexpectedFatalerrorErrorCode,
                        LanguageUtils.GetLanguageText("GL_Continue"),
                        LanguageUtils.GetLanguageText("GL_End")
                        );
                    if (result != null && (bool)result == false)
                    {
                        App.Current.Shutdown();
                    }
                    LogUtils.Error(ex); // ログに記録
                    return;  //  中断
                }

                // 作業履歴情報を保存
                CamLayout camLayout = _contents.CamLayoutInfo.CamLayoutList[0];

                // No result type is passed here, unlike the attempts; RefreshHistoryView labels
                // index 0 as original whatever its result.
                _adjustController.SaveAutoAdjustHistory(_workFolderPath, _contents, camLayout.ColorHistory, AdjustDataTypes.ColorMatchingData);

                // orgFlg true makes each projector's mode come from the settings recorded before
                // auto adjust rather than from the live projector.
                SaveColorMatchingResult(camLayout.ColorHistory[camLayout.ColorHistory.Count - 1].ColorMatching, colorDataList, pjBrightnessList, true);

                // 作業履歴情報を表示
                RefreshHistoryView();

            }, LanguageUtils.GetLanguageText("O_CA_GB_Running"), LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));
        }


        /// <summary>
        /// 作業履歴情報を表示
        /// </summary>
        private void RefreshHistoryView()
        {
            // Rebuilds the grid from scratch, one row per ColorHistory entry of the first camera
            // layout. Nothing happens if the area cannot be found.
            ContentsOutlineObject? contentsArea = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            if (contentsArea != null)
            {
                DataGridItemSource.Clear();

                CamLayout camLayout = contentsArea.CamLayoutInfo.CamLayoutList[0];
                foreach (AutoAdjustHistory history in camLayout.ColorHistory)
                {
                    ExecuteResult item = new ExecuteResult();
                    // The row at history index 0 is labelled as the original state, with "---" as
                    // its result.
                    if (camLayout.ColorHistory.IndexOf(history) == 0)
                    {
                        item.Date = history.UpdateTime;
                        item.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Original");
                        item.Result = "---";
                    }
                    else
                    {
                        // Strips "Attempt" from the stored name so only its suffix follows the
                        // localised prefix; for example, "Attempt2" becomes "2".
                        string strName = history.Name.Replace("Attempt", "");

                        item.Date = history.UpdateTime;
                        item.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Attempt") + strName;
                        // OK rows get " (Detailed)" when the entry came from a detailed
                        // correction, and Error3006 rows show "not completed". Other result types
                        // leave Result unset.
                        if(history.AdjustResult == AdjustResultTypes.AutoAdjustOK)
                        {
                            item.Result = LanguageUtils.GetLanguageText("GL_OK");
                            if (history.ColorMatching.CorrectionFlg == true)
                            {
                                item.Result += " (Detailed)";
                            }
                        }
                        else if(history.AdjustResult == AdjustResultTypes.Error3006)
                        {
                            item.Result = LanguageUtils.GetLanguageText("O_CA_NotCompleted");
                        }
                    }

                    DataGridItemSource.Add(item);
                }
            }
        }

        public void DoAutoExposure()
        {
            // Sets camera exposure for colour matching, then stores the resulting settings per
            // camera as the ColorAdjust preset, so that GetCameraSettingFromPre can reload them.
            ContentsOutlineObject? contents = (ContentsOutlineObject?)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (contents == null)
            {
                // ヌルの場合は終了
                return;
            }

            // 露出設定と撮影プレビューを行う前に露出調整グリッド1プッシュを行う必要がある
            bool needInitExposure = false;
            // The exposure grid step must have run on every camera layout; one layout that has not
            // done it triggers the step for the area.
            for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                if (contents.CamLayoutInfo.CamLayoutList[i].IsExposureGridDone == false)
                {
                    needInitExposure = true;
                    break;
                }
            }

            if (needInitExposure == true)
            {
                // Passes camera ID "1", the same ID the camera list gives its "ALL" entry, with
                // exposure type NORMAL and a default RmiaRect. An empty result list ends the
                // method before the colour exposure.
                List<ExposureInfoArea> retList = _autoExposure.ExposureExecute("1", contents, 0, ExposureType.NORMAL, new RmiaRect()).ToList();
                if (retList.Count == 0)
                {
                    return;
                }
            }

            // 作業フォルダを作成
            Directory.CreateDirectory(_workFolderPath);

            int errCode = 0;
            bool isCancel = false;

            ProgressBarWindow.ShowDialog(null, () =>
            {
                // The screen project and settings are built the same way as in DoColorMatching,
                // including the manual-target fields, but inside the work delegate.
                IIAAutoScreenProject iiaSceenProject = _adjustController.CreateIIAAutoScreenProjectColorMatching(contents);
                iiaSceenProject.WorkPath = _workFolderPath;
                RmiaCASettingInfo settingInfo = new RmiaCASettingInfo();
                settingInfo.szFolderPath = _workFolderPath;

                if (iiaSceenProject.CameraLayout.GetCamera(0, 0).AravisCamDevice != null)
                {
                    // Aravisのガンマ値は1.0
                    settingInfo.CameraGammaValue = 1.0;
                }
                else if (iiaSceenProject.CameraLayout.GetCamera(0, 0).NikonCamDevice != null)
                {
                    // Nikonのガンマ値は0.45
                    settingInfo.CameraGammaValue = 0.45;
                }

                settingInfo.nLightOutputFlag = IsMaxLightChecked ? RmiaCAFlag.RmiaCAFlag_ON : RmiaCAFlag.RmiaCAFlag_OFF;

                if (IsAdjustmentSettingAuto == false)
                {
                    settingInfo.nDecreaseBrightnessFlag = IsDecreaseBrightnessChecked ? RmiaCAFlag.RmiaCAFlag_ON : RmiaCAFlag.RmiaCAFlag_OFF;
                    settingInfo.TargetPjId = TargetPjIdx + 1;

                    ProjectorController? projcontroller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ProjectorList[TargetPjIdx].DeviceID);
                    settingInfo.PJGammaValue = projcontroller.GetProjectorGamma();
                }

                // The result code is kept for the completion delegate, which reports any nonzero
                // value as an exposure error.
                errCode = _adjustController.ExecuteColorAutoExposure(iiaSceenProject, settingInfo, _callback);

                try
                {
                    if (_contents == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_contents is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    (App.Current).Dispatcher.Invoke(() =>
                    {
                        bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                            null,
                            ErrorCode.C_UnexpectedFatalerrorErrorCode,
                            LanguageUtils.GetLanguageText("GL_Continue"),
                            LanguageUtils.GetLanguageText("GL_End")
                            );
                        if (result != null && (bool)result == false)
                        {
                            App.Current.Shutdown();
                        }
                    });
                    LogUtils.Error(ex); // ログに記録
                    return;  //  中断
                }

                // ExposureSettingからNomalを取り出していたが、すでに色合わせ用に設定してしまっている為一般的な露出取りに変更
                for (int i = 0; i < _contents.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    CamLayout camLayout = _contents.CamLayoutInfo.CamLayoutList[i];

                    CameraController? cameracontroller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camLayout.CameraID) as CameraController;
                    if (cameracontroller != null)
                    {
                        cameracontroller.GetCameraSetting(); // 常に最新の露出設定を取得する
                        cameracontroller.SavePreCamSetting(ExposureType.ColorAdjust); // 現在の露出設定を保存する
                    }
                }

                // Runs at the end of the work delegate, after the presets have been saved.
                _adjustController.ReleaseIIAAutoScreenProject(iiaSceenProject); // 必ず最後に呼ぶ
            }, () =>
            {
                // キャンセル済みの場合は終了
                if (isCancel == false)
                {
                    // Runs only when the user has not aborted; the preview is rebuilt even after
                    // an exposure error.
                    if (errCode != 0)
                    {
                        // 自動露出調整エラー
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ExposureErrorCode);
                    }

                    // 撮影プレビュー表示
                    MakeExposureInfoArea();
                }

            }, LanguageUtils.GetLanguageText("O_CAM_FP_AutoSetUp"), LanguageUtils.GetLanguageText("O_CAM_FP_AutoSetUp_Msg_PleaseWait"), true, LanguageUtils.GetLanguageText("GL_Abort"), () =>
            {
                // Abort marks the run cancelled and stops it through the same controller call that
                // colour matching uses.
                isCancel = true;
                _adjustController.StopColorAdjustAll();
            });
        }

        /// <summary>
        /// 撮影プレビュー表示をするための情報を作成する
        /// </summary>
        public void MakeExposureInfoArea()
        {
            // Captures one still per camera layout into its own folder and publishes it to the
            // adjust panel's preview list. It opens no progress dialog of its own.
            try
            {
                if (_contents == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_contents is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex); // ログに記録
                return;  //  中断
            }

            int xNum = _contents.PjLayoutInfo.PjLayoutNumS;   // 横に投影しているプロジェクターの数
            int yNum = _contents.PjLayoutInfo.PjLayoutNumH;   // 縦に投影しているプロジェクターの数
            int zNum = _contents.PjLayoutInfo.PjLayoutNumV;

            for (int i = 0; i < _contents.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                // 撮影した画像を表示する
                string imageFile = _workFolderPath;
                // Camera folders are numbered from 001 in layout order, so layout 0 writes
                // testK\Cam001\color_matching_capture.png under the work folder.
                // UpdateCaptureCallback relies on the same CamNNN naming to map paths back to
                // layouts.
                imageFile += string.Format("\\testK\\Cam{0}", (i + 1).ToString("000"));
                if (!Directory.Exists(imageFile))
                {
                    Directory.CreateDirectory(imageFile);
                }
                imageFile += "\\color_matching_capture.png";

                CamLayout item = _contents.CamLayoutInfo.CamLayoutList[i];
                CameraController? camController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, item.CameraID) as CameraController;
                if (camController != null)
                {
                    // Capture and stopping live view run before the UI update. Cameras without a
                    // controller are skipped and get no preview entry.
                    camController.Capture(imageFile);
                    camController.StopCameraLive();

                    ExposureInfoArea info = new ExposureInfoArea();
                    info.ResultImagePath = imageFile;
                    info.CameraID = item.CameraID;

                    CameraObject camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID);
                    info.CameraName = camera.ObjName;
                    info.IsFlip = camera.SettingInfo.IsFlip;
                    info.RotationAngle = camera.SettingInfo.RotationAngle;
                    info.ContentAreaID = _contents.ObjId;
                    info.CameraLayoutIndex = i + 1;

                    (Application.Current).Dispatcher.Invoke(() =>
                    {
                        // Existing entries keep their name, flip and rotation; only the path
                        // changes.
                        if (_adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Any(x => x.CameraID.Equals(item.CameraID)))
                        {
                            ExposureInfoArea? camerainfo = _adjustPanel.m_ViewModel.AutoAdjustCameraInfo.FirstOrDefault(x => x.CameraID.Equals(item.CameraID));
                            try
                            {
                                if (camerainfo == null)
                                {
                                    DebugInfo.GetLocation();
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("camerainfo is null"));
                                }
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex); // ログに記録
                                return;  //  中断
                            }
                            camerainfo.ResultImagePath = imageFile;
                        }
                        else
                        {
                            _adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(info);
                        }
                    });
                }
            }
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// コントラスト・色合わせの情報を保存
        /// </summary>
        /// <param name="colorMatching"></param>
        private void SaveColorMatchingResult(AutoColorMatching colorMatching, List<IIAColorData> colorDataList, List<int> pjBrightnessList, bool orgFlg)
        {
            // プロジェクターレイアウト情報を取得
            int xNum = 0;   // 横に投影しているプロジェクターの数
            int yNum = 0;   // 縦に投影しているプロジェクターの数
            int zNum = 0;   // 奥行方向に投影しているプロジェクターの数  // ひとまず今回は1

            // Appends one ColorIndividualInfo per projector to colorMatching.ColorInfoList, in the
            // flat order i = row * xNum + column. colorDataList and pjBrightnessList must have at
            // least xNum*yNum*zNum entries in that same order, or the indexing throws.
            try
            {
                if (_contents == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_contents is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                            null,
                            ErrorCode.C_UnexpectedFatalerrorErrorCode,
                            LanguageUtils.GetLanguageText("GL_Continue"),
                            LanguageUtils.GetLanguageText("GL_End")
                            );
                if (result != null && (bool)result == false)
                {
                    App.Current.Shutdown();
                }
                LogUtils.Error(ex); // ログに記録
                return;  //  中断
            }


            xNum = _contents.PjLayoutInfo.PjLayoutNumS;
            yNum = _contents.PjLayoutInfo.PjLayoutNumH;
            zNum = _contents.PjLayoutInfo.PjLayoutNumV;
            // The projector count is the product of the three layout counts; for example, 3 x 2 x
            // 1 gives six entries.
            for (int i = 0; i < xNum*yNum*zNum; i++)
            {
                ColorIndividualInfo info = new ColorIndividualInfo();
                // Copies the measured red, green, blue, cyan, magenta, yellow and white values,
                // each as R, G and B, from the colour data tag.
                info.PjBrightness = pjBrightnessList[i];
                info.ColorData7.RedR = colorDataList[i].ColorMatchingTag.Red_R;
                info.ColorData7.RedG = colorDataList[i].ColorMatchingTag.Red_G;
                info.ColorData7.RedB = colorDataList[i].ColorMatchingTag.Red_B;
                info.ColorData7.GreenR = colorDataList[i].ColorMatchingTag.Green_R;
                info.ColorData7.GreenG = colorDataList[i].ColorMatchingTag.Green_G;
                info.ColorData7.GreenB = colorDataList[i].ColorMatchingTag.Green_B;
                info.ColorData7.BlueR = colorDataList[i].ColorMatchingTag.Blue_R;
                info.ColorData7.BlueG = colorDataList[i].ColorMatchingTag.Blue_G;
                info.ColorData7.BlueB = colorDataList[i].ColorMatchingTag.Blue_B;
                info.ColorData7.CyanR = colorDataList[i].ColorMatchingTag.Cyan_R;
                info.ColorData7.CyanG = colorDataList[i].ColorMatchingTag.Cyan_G;
                info.ColorData7.CyanB = colorDataList[i].ColorMatchingTag.Cyan_B;
                info.ColorData7.MagentaR = colorDataList[i].ColorMatchingTag.Magenta_R;
                info.ColorData7.MagentaG = colorDataList[i].ColorMatchingTag.Magenta_G;
                info.ColorData7.MagentaB = colorDataList[i].ColorMatchingTag.Magenta_B;
                info.ColorData7.YellowR = colorDataList[i].ColorMatchingTag.Yellow_R;
                info.ColorData7.YellowG = colorDataList[i].ColorMatchingTag.Yellow_G;
                info.ColorData7.YellowB = colorDataList[i].ColorMatchingTag.Yellow_B;
                info.ColorData7.WhiteR = colorDataList[i].ColorMatchingTag.White_R;
                info.ColorData7.WhiteG = colorDataList[i].ColorMatchingTag.White_G;
                info.ColorData7.WhiteB = colorDataList[i].ColorMatchingTag.White_B;
                // Flat index to layout cell: with xNum 3, i = 4 gives row 1, column 1.
                int raw = i / xNum;
                int column = i % xNum;

                string pjID = _contents.PjLayoutInfo.PjLayoutList[raw].DevicseID[column];

                // 作業履歴に色MODEを記録しておく
                if (orgFlg)
                {
                    // For the original entry, the mode comes from the settings captured before
                    // auto adjust. pjID must be a key of that dictionary, and a missing "Color"
                    // entry leaves Mode at its default.
                    Dictionary<string, IIAPjCmdValueSet>? settings = LorviZa.Controller.ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[pjID];
                    if (settings != null)
                    {
                        if (settings.ContainsKey("Color"))
                        {
                            info.Mode = settings["Color"].valueIdx;
                        }
                    }
                }
                else
                {
                    // For attempts, the mode is read from the projector now; no controller or no
                    // value leaves Mode at its default.
                    ProjectorController? projcontroller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjID);
                    if (projcontroller != null)
                    {
                        IIAPjCmdValueSet? valueset = projcontroller.GetColorMatchingMode();
                        if (valueset != null)
                        {
                            info.Mode = ((IIAPjCmdValueSet)valueset).valueIdx;
                        }
                    }
                }
                    
                colorMatching.ColorInfoList.Add(info);
            }
        }

        /// <summary>
        /// Returns true when detailed matching must be disabled, despite the local's name. This
        /// happens when any projector's display device differs from the first one's, or any
        /// projector's colour matching mode is not POWERDGRAPHIC. An empty ProjectorList returns
        /// false.
        /// </summary>
        private bool CheckDetailedMatchingDisable()
        {
            bool detailedEnable = false;
            int displayDevice = 0;
            // カラーモード・表示デバイスをチェックし厳密合わせが有効か調べる
            for (int i = 0; i < ProjectorList.Count; i++)
            {
                // The cast expects every listed device ID to resolve to a ProjectorObject.
                int ddev = ((ProjectorObject)IIAController.Controller.MasterDataManager.Default.GetObject(ProjectorList[i].DeviceID)).ProjectorInfo.DisplayDevice;

                // カラーモードから
                // 1.表示デバイスのチェック（ミラーか投射出力か）
                if (i == 0)
                {
                    displayDevice = ddev;
                }
                else
                {
                    // 複数台レイアウトで各台の表示デバイスが異なっていた場合は無効にする
                    if (displayDevice != ddev)
                    {
                        detailedEnable = true;
                        break;
                    }
                }

                // 2.カラーモードのチェック（poweargraphicか）
                if (GetColorMatchingMode(i) != (int)ColorMatchingMode.POWERDGRAPHIC)
                {
                    detailedEnable = true;
                    break;
                }
            }

            return detailedEnable;
        }

        /// <summary>
        /// Reads the current colour matching mode index of ProjectorList[pjIdx] from its
        /// controller. It returns 0 when there is no controller or no value, and pjIdx must be a
        /// valid index.
        /// </summary>
        private int GetColorMatchingMode(int pjIdx)
        {
            int mode = 0;
            ProjectorController? projcontroller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ProjectorList[pjIdx].DeviceID);
            if (projcontroller != null)
            {
                IIAPjCmdValueSet? valueset = projcontroller.GetColorMatchingMode();
                if (valueset != null)
                {
                    mode = valueset.Value.valueIdx;
                }
            }

            return mode;
        }

        /// <summary>
        /// 詳細調整情報を更新する
        /// </summary>
        private void RefreshDetailedInfo()
        {
            // Index 0 is the original entry and gets a fixed text. Negative indices change nothing
            // here; OnPropertyChanged clears the text for them.
            if (SelectedHistoryIndex == 0)
            {
                DetailedInfo = LanguageUtils.GetLanguageText("O_CA_CM_Main_DetailedInfo1");
                return;
            }
            else if (SelectedHistoryIndex > 0)
            {
                try
                {
                    if (_contents == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_contents is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                    null,
                    ErrorCode.C_UnexpectedFatalerrorErrorCode,
                    LanguageUtils.GetLanguageText("GL_Continue"),
                    LanguageUtils.GetLanguageText("GL_End")
                    );
                    if (result != null && (bool)result == false)
                    {
                        App.Current.Shutdown();
                    }
                    LogUtils.Error(ex); // ログに記録
                    return;  //  中断
                }

                AutoAdjustHistory history = _contents.CamLayoutInfo.CamLayoutList[0].ColorHistory[SelectedHistoryIndex];

                // For detailed corrections, the text shows BxyRate rounded to one decimal (for
                // example, 12.345 becomes 12.3). SpRate follows when the entry's DiffFlg is set,
                // and an extra text is added when ResetFlg is set.
                if (history.ColorMatching.CorrectionFlg == true)
                {
                    string strinfo = LanguageUtils.GetLanguageText("O_CA_CM_Main_DetailedInfo3") + Math.Round(history.ColorMatching.BxyRate, 1);
                    if (history.ColorMatching.DiffFlg == true)
                    {
                        strinfo += LanguageUtils.GetLanguageText("O_CA_CM_Main_DetailedInfo4") + Math.Round(history.ColorMatching.SpRate, 1);
                    }

                    if (history.ColorMatching.ResetFlg == true)
                    {
                        strinfo += LanguageUtils.GetLanguageText("O_CA_CM_Main_DetailedInfo5");
                    }

                    DetailedInfo = strinfo;
                }
                else
                {
                    DetailedInfo = LanguageUtils.GetLanguageText("O_CA_CM_Main_DetailedInfo2");
                }
            }
        }

        /// <summary>
        /// Called by the controller with each captured image path. It finds the CamNNN part to pick
        /// the camera layout, then updates or adds that camera's preview entry on the UI thread.
        /// </summary>
        private void UpdateCaptureCallback(string path)
        {
            (App.Current).Dispatcher.Invoke(() =>
            {
                // The three digits after "Cam" are the one-based camera layout number.
                string pattern = @"Cam(\d{3})";

                try
                {
                    if (_contents == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_contents is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex); // ログに記録
                    return;  //  中断
                }

                // ここでカメラの番号を保持しておき、正しい撮影プレビューを見せる必要がある
                string authpath = ProjectManager.GetInstance().GetWorkspace() + "\\" + _contents.ObjId + "\\";

                Match mt = Regex.Match(path.Replace(authpath, string.Empty), pattern);
                if (mt.Success)
                {
                    string numstr = mt.Groups[1].Value.Replace("Cam", "").ToString();
                    // Only the first match counts. For a remainder containing Cam002, int.Parse
                    // gives 2 and one is subtracted, selecting layout index 1; the number must not
                    // exceed the layout count.
                    CamLayout camLayout = _contents.CamLayoutInfo.CamLayoutList[int.Parse(numstr) - 1];

                    // A number whose layout camera is not in the master camera list is ignored.
                    CameraObject? camobj = IIAController.Controller.MasterDataManager.Default.CameraList.FirstOrDefault(x => x.ObjId.Equals(camLayout.CameraID));
                    if (camobj != null)
                    {
                        // An empty preview list gets a new entry. Otherwise an entry with the same
                        // camera ID gets the new path, and a new entry is added if none exists.
                        if(_adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Count() == 0)
                        {
                            _adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea()
                            {
                                CameraID = camobj.ObjId,
                                CameraName = camobj.ObjName,
                                ResultImagePath = path,
                            });
                        }
                        else
                        {
                            var info = _adjustPanel.m_ViewModel.AutoAdjustCameraInfo.FirstOrDefault( x => x.CameraID.Equals(camobj.ObjId));
                            if(info != null)
                            {
                                info.ResultImagePath = path;
                            }
                            else
                            {
                                _adjustPanel.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea()
                                {
                                    CameraID = camobj.ObjId,
                                    CameraName = camobj.ObjName,
                                    ResultImagePath = path,
                                });
                            }
                        }
                    }
                }
              });    
        }

        /// <summary>
        /// Reloads the ColorAdjust preset saved by DoAutoExposure into each camera. Each camera
        /// that reports success also switches the area's exposure setting through the controller,
        /// so with two successful cameras it is called twice.
        /// </summary>
        public void GetCameraSettingFromPre()
        {
            bool exflg = false;
            if (_contents != null)
            {
                for (int i = 0; i < _contents.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    CamLayout camLayout = _contents.CamLayoutInfo.CamLayoutList[i];

                    CameraController? cameracontroller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camLayout.CameraID) as CameraController;
                    if (cameracontroller != null)
                    {
                        bool retflg = cameracontroller.GetCameraSettingFromPre(ExposureType.ColorAdjust);
                        if (retflg == true)
                        {
                            _adjustController.SwitchExposureSetting(ObjectId, true);                           
                        }

                        exflg |= retflg;
                    }
                }
            }

            // The "last setting" option is enabled and checked only when at least one camera had a
            // preset; with no contents it is disabled and unchecked.
            IsLastEnabled = exflg;
            IsLastChecked = IsLastEnabled;
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Base handling runs first, so the change is raised before dependent properties are
            // updated.
            base.OnPropertyChanged(e);
            switch (e.PropertyName)
            {
                case nameof(IsAdjustmentSettingAuto):
                    // メーカーモード
                    {
                        // Manual targeting is allowed only for layouts one projector wide.
                        // Otherwise a warning is shown and the property is forced back to true,
                        // which re-enters this handler and clears the brightness-decrease option.
                        if (IsAdjustmentSettingAuto == false)
                        {
                            try
                            {
                                if (_contents == null)
                                {
                                    DebugInfo.GetLocation();
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("_contents is null"));
                                }
                            }
                            catch (InvalidOperationException ex)
                            {
                                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                                null,
                                ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                LanguageUtils.GetLanguageText("GL_Continue"),
                                LanguageUtils.GetLanguageText("GL_End")
                                );
                                if (result != null && (bool)result == false)
                                {
                                    App.Current.Shutdown();
                                }
                                LogUtils.Error(ex); // ログに記録
                                return;  //  中断
                            }

                            if (_contents.PjLayoutInfo.PjLayoutNumS > 1)
                            {
                                MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning
                                                                , LanguageUtils.GetLanguageText("O_CA_CM_Modal_Warning_Title")
                                                                , LanguageUtils.GetLanguageText("O_CA_CM_Modal_Warning_Msg1"));
                                IsAdjustmentSettingAuto = true;
                            }
                            else
                            {
                                // 単体の場合は強制変更したくないが仕様的にはできない
                                if (GetColorMatchingMode(TargetPjIdx) == (int)ColorMatchingMode.POWERDGRAPHIC)
                                {
                                    IsDecreaseBrightnessEnable = true;
                                    IsDecreaseBrightnessChecked = true;
                                }
                                else
                                {
                                    IsDecreaseBrightnessEnable = false;
                                    IsDecreaseBrightnessChecked = false;
                                }
                            }
                        }
                        else
                        {
                            IsDecreaseBrightnessEnable = false;
                            IsDecreaseBrightnessChecked = false;
                        }
                    }
                    break;
                // No dependent state follows from these two properties.
                case nameof(IsMaxLightChecked):
                case nameof(IsDecreaseBrightnessChecked):
                    break;
                // Changing the target re-evaluates the brightness-decrease option, but only while
                // manual targeting is on.
                case nameof(TargetPjIdx):
                    {
                        if (IsAdjustmentSettingAuto)
                        {
                            break;
                        }

                        // 単体の場合は強制変更したくないが仕様的にはできない
                        if (GetColorMatchingMode(TargetPjIdx) == (int)ColorMatchingMode.POWERDGRAPHIC)
                        {
                            IsDecreaseBrightnessEnable = true;
                            IsDecreaseBrightnessChecked = true;
                        }
                        else
                        {
                            IsDecreaseBrightnessEnable = false;
                            IsDecreaseBrightnessChecked = false;
                        }
                    }
                    break;

                case nameof(SelectedHistoryIndex):
                    {
                        // A selected row enables restore, sets DetailedEnable by the same rule as
                        // Restore, and refreshes the info text. With no row selected, all three
                        // are cleared.
                        if (SelectedHistoryIndex >= 0)
                        {
                            RestoreEnable = true;

                            try
                            {
                                if (_contents == null)
                                {
                                    DebugInfo.GetLocation();
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("_contents is null"));
                                }
                            }
                            catch (InvalidOperationException ex)
                            {
                                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                                null,
                                ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                LanguageUtils.GetLanguageText("GL_Continue"),
                                LanguageUtils.GetLanguageText("GL_End")
                                );
                                if (result != null && (bool)result == false)
                                {
                                    App.Current.Shutdown();
                                }
                                LogUtils.Error(ex); // ログに記録
                                return;  //  中断
                            }

                            // SelectedHistoryIndex must be within ColorHistory here, which holds
                            // while it is set from DataGridItemSource rows.
                            if (_contents.CamLayoutInfo.CamLayoutList[0].ColorHistory[SelectedHistoryIndex].ColorMatching.TargetFlg == true ||
                                CheckDetailedMatchingDisable() == true)
                            {
                                DetailedEnable = false;
                            }
                            else
                            {
                                DetailedEnable = true;
                            }

                            // RefreshDetailedInfo reads the entry again to build its texts.
                            RefreshDetailedInfo();
                        }
                        else
                        {
                            RestoreEnable = false;
                            DetailedEnable = false;

                            DetailedInfo = string.Empty;
                        }
                    }
                    break;
                case "":
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Order matters here. The licence sets DetailedSupportFlg first, and LoadProjectorList can
        /// only clear it. Projectors are loaded before the camera list and the history grid.
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            base.UpdateShowData(strObjId);

            // 厳密合わせ、輝度下げ合わせは基本的にPJOのみ表示する
            DetailedSupportFlg = LicenseUtility.GetLicenseStateByLicenseNameWordKey(LicenseUtility.ISOPRONAME);

            LoadProjectorList();

            LoadCameraList();

            RefreshHistoryView();
        }

        /// <summary>
        /// History row names and results are language texts, so the grid is rebuilt when the
        /// language changes.
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            RefreshHistoryView();
        }
    }
}
