/*
 * Drives a projector auto-focus page: it reads a contents outline object from master data and
 * builds the camera and target-area lists from its camera and projector layouts. It checks the
 * configuration and shows a localized status message. Around the auto-focus run it saves each
 * projector's settings, switches the projectors to a neutral state, and can project a white
 * pattern while each camera captures an image. Afterwards it puts the saved settings back. The
 * saved values live in ProjectManager's shared BeforeAutoAdjustProjectorSettings dictionary.
 * StoreProjectorSettingBeforeAutoFocus fills that dictionary, so it has to run before
 * RestoreProjectorSettingAfterAutoFocus or SetAllSettingOff can use anything saved. Almost every
 * method reads the contents field and first checks it for null.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using LorviZa.IntegratedImageAdjust;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Visibility = System.Windows.Visibility;
using Wpf.Ui.Common;
using IIAController.Controller;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentareaProjectorAutoFocusPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Set once in the constructor from the object registered under ObjectId. It stays null if
        /// that object is not a ContentsOutlineObject, and each method that needs it checks for
        /// null first.
        /// </summary>
        public ContentsOutlineObject? contents;

        /// <summary>
        /// Supplies CameraSettingList, which checkStatus uses to decide whether cameras are linked.
        /// </summary>
        private ContentAreaProjectorAutoAdjustViewModel _parentViewModel;
        /// <summary>
        /// Used only by SetAllSettingOff, together with the settings saved in
        /// StoreProjectorSettingBeforeAutoFocus.
        /// </summary>
        private AutoGeoEdgeblendingController _autoGeoBlendController = new AutoGeoEdgeblendingController();
        /// <summary>
        /// Nothing in this class sets this flag. checkStatus reads it to choose between status keys
        /// O_PJ_AF_Status5 and O_PJ_AF_Status7 once all checks have passed.
        /// </summary>
        public bool _autoFocusCompalte = false;

        /// <summary>
        /// Holds the translated text of _currentStatusMsgKey, and is rewritten whenever the
        /// language changes.
        /// </summary>
        [ObservableProperty]
        private string _statusMsg = "";

        [ObservableProperty]
        private SymbolRegular _hintMsgIcon = SymbolRegular.Info28;

        /// <summary>
        /// Every status branch in this class sets the same Info28 icon and this same color, so only
        /// the message text tells the states apart.
        /// </summary>
        [ObservableProperty]
        private Brush _iconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));

        /// <summary>
        /// Rebuilt by LoadCameraList. When the layout has one camera, it holds only the resolvable
        /// layout cameras; otherwise an "ALL" pseudo-entry with ID "1" comes first.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CameraInfoItem> _cameraList = new ObservableCollection<CameraInfoItem>();

        /// <summary>
        /// Replaced as a whole collection by RefreshTargetAreaList instead of being edited in
        /// place.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<AutoFocusTargetAreaSetting> _targetAreaList = new ObservableCollection<AutoFocusTargetAreaSetting>();

        /// <summary>
        /// CameraID of the selected camera entry. The value "1" is treated as the "ALL"
        /// pseudo-entry by TargetTabIteSelection.
        /// </summary>
        [ObservableProperty]
        private string _selectValue;

        /// <summary>
        /// Paired with IsManualChecked. TargetTabIteSelection forces this back to true when "ALL"
        /// is selected.
        /// </summary>
        [ObservableProperty]
        private bool _isAutomaticChecked = true;

        [ObservableProperty]
        private bool _isManualChecked = false;

        /// <summary>
        /// True when the layout has exactly one camera or a specific camera is selected. It is
        /// false while "ALL" is selected.
        /// </summary>
        [ObservableProperty]
        private bool _manualIsEnabled = false;

        /// <summary>
        /// Reset to false at the start of checkStatus and set to true only when every check passes.
        /// </summary>
        [ObservableProperty]
        private bool _isConfigComplate = false;

        /// <summary>
        /// Set to true by AutoSetUpToCamera when at least one exposure area finished without an
        /// error code. It is never reset to false here.
        /// </summary>
        [ObservableProperty]
        private bool _isExposureDone = false;

        /// <summary>
        /// Filled by checkStatus from the projectors. It ends false as soon as one projector
        /// reports no support.
        /// </summary>
        [ObservableProperty]
        private bool _isSupportAFTestPattern = false;

        /// <summary>
        /// One entry per exposure area returned by ExposureExecute. An area has failed when its
        /// ResultErrorCodel is non-empty.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ExposureInfoArea> _exposureInfoOutPutResults = new ObservableCollection<ExposureInfoArea>();

        public int SelectIndex; // ファインダーからのリターン時、表示対象復元用
        /// <summary>
        /// Runs the exposure step in AutoSetUpToCamera.
        /// </summary>
        private ExposureHelp _autoExposure = new ExposureHelp();

        /// <summary>
        /// Remembers which language key produced StatusMsg, so the language-change handler can
        /// translate it again.
        /// </summary>
        private string _currentStatusMsgKey = string.Empty;

        /// <summary>
        /// Resolves contents, hooks re-translation of the status message, and enables manual mode
        /// for single-camera layouts.
        /// </summary>
        public ContentareaProjectorAutoFocusPageViewModel(ContentAreaProjectorAutoAdjustViewModel parentViewModel)
        {
            _parentViewModel = parentViewModel;
            if (contents == null)
            {
                // ObjectId comes from the base page view model. The type test keeps contents null
                // rather than throwing when the object is of another type.
                var data = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
                if (data is ContentsOutlineObject)
                {
                    contents = (ContentsOutlineObject)data;
                }
            }

            // Each language change translates the last status key again. While no status has been
            // shown yet the key is empty, so StatusMsg is left as it is.
            UpdateLangText += delegate
            {
                if (!string.IsNullOrEmpty(_currentStatusMsgKey))
                {
                    StatusMsg = LanguageUtils.GetLanguageText(_currentStatusMsgKey);
                }
            };

            // With exactly one camera, LoadCameraList adds no "ALL" entry, so manual mode can be
            // offered from the start.
            if (contents != null && contents.CamLayoutInfo.CamLayoutList.Count == 1)
            {
                ManualIsEnabled = true;
            }
        }

        /// <summary>
        /// Rebuilds the camera selector from master data and then restores the previous selection
        /// through SelectIndex.
        /// </summary>
        [RelayCommand]
        public void LoadCameraList()
        {
            // Clearing first lets the command be run again without duplicating entries.
            CameraList.Clear();
            // Reads the contents object from master data again instead of using the contents
            // field, so the list reflects the current master data.
            var contentObj = (ContentsOutlineObject?)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (contentObj != null)
            {
                // Any count other than one, zero included, gets the "ALL" entry. Example: three
                // layout cameras give four entries: "ALL", then the three cameras.
                if (contentObj.CamLayoutInfo.CamLayoutList.Count != 1)
                {
                    var pjCameraItem_All = new CameraInfoItem();
                    pjCameraItem_All.CameraID = "1";
                    pjCameraItem_All.CameraName = "ALL";
                    pjCameraItem_All.IsShow = true;
                    CameraList.Add(pjCameraItem_All);
                }
                // Layout camera IDs that do not resolve in master data are skipped, so the list
                // can be shorter than the layout.
                foreach (var camera in contentObj.CamLayoutInfo.CamLayoutList)
                {
                    var deviceObj = IIAController.Controller.MasterDataManager.Default.GetObject(camera.CameraID);

                    if (deviceObj != null)
                    {
                        var pjCameraItem = new CameraInfoItem();
                        pjCameraItem.CameraID = deviceObj.ObjId;
                        pjCameraItem.CameraName = deviceObj.ObjName;
                        pjCameraItem.IsShow = true;


                        CameraList.Add(pjCameraItem);
                    }
                }
            }

            // SelectIndex restores the selection after returning from the finder. It is reset to 0
            // when it is negative or the list has shrunk below it.
            if (SelectIndex < 0 || SelectIndex >= CameraList.Count())
            {
                SelectIndex = 0;
            }

            // With an empty list SelectValue keeps its old value, because there is nothing to
            // index.
            if (CameraList.Count() > 0)
            {
                SelectValue = CameraList[SelectIndex].CameraID;
            }
        }

        /// <summary>
        /// Reacts to a change of the selected camera tab: it switches the manual option on or off
        /// and records the index used to restore the selection.
        /// </summary>
        [RelayCommand]
        public void TargetTabIteSelection(object obj)
        {
            // IsActive comes from the base class. Selection changes are ignored while the page is
            // not active.
            if (!IsActive)
            {
                return;
            }
            if (SelectValue == null)
            {
                return;
            }
            // "1" is the ID given to the "ALL" entry. Manual mode is not offered for all cameras,
            // so a manual choice is moved back to automatic.
            if (SelectValue.Equals("1"))
            {
                if (IsManualChecked)
                {
                    IsAutomaticChecked = true;
                    IsManualChecked = false;
                }
                ManualIsEnabled = false;
                // The "ALL" entry is always first in the list when it exists, so index 0 restores
                // it.
                SelectIndex = 0;
            }
            else
            {
                ManualIsEnabled = true;
                // If the ID is not found, FindIndex returns -1. LoadCameraList then resets it to 0.
                SelectIndex = CameraList.ToList().FindIndex(x => x.CameraID.Equals(SelectValue));
            }
        }

        /// <summary>
        /// Forwards only non-empty messages to the base handler. Null or empty messages are
        /// dropped.
        /// </summary>
        public override void UpdateShowData(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                base.UpdateShowData(message);
            }
        }

        /// <summary>
        /// Runs exposure for the selected camera value (offset 0, NORMAL type). It shows an error
        /// dialog if any area fails, and marks exposure done if at least one area succeeded.
        /// </summary>
        public void AutoSetUpToCamera()
        {
            if (contents != null)
            {
                ExposureInfoOutPutResults = _autoExposure.ExposureExecute(SelectValue, contents, 0, ExposureType.NORMAL);
                // Counts the areas whose error code is set. Example: 3 areas with 1 error shows
                // the dialog, and because 1 < 3 IsExposureDone becomes true. With 3 errors out of
                // 3 the dialog shows and IsExposureDone keeps its previous value.
                if (ExposureInfoOutPutResults.ToList().Where(x => !string.IsNullOrEmpty(x.ResultErrorCodel)).ToList().Count > 0)
                {
                    LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ExposureErrorCode);
                    if (ExposureInfoOutPutResults.ToList().Where(x => !string.IsNullOrEmpty(x.ResultErrorCodel)).ToList().Count < ExposureInfoOutPutResults.Count())
                    {
                        IsExposureDone = true;
                    }
                }
                else
                {
                    IsExposureDone = true;
                }
            }
        }

        /// <summary>
        /// Opens the auto-focus panel. When the layout has cameras, it first projects white,
        /// captures one image per camera, turns the pattern off, and sets the panel orientation.
        /// </summary>
        public void CaptureCameraImageAndShowPanel()
        {
            int result = 0;
            string errorMessage = "";

            // The null check throws and catches at once. The catch shows a Continue/End dialog on
            // the UI dispatcher; choosing End (false) shuts the application down. Either way the
            // error is logged and the method returns without doing anything else.
            try
            {
                if (contents == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var response = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (response is bool bRes)
                        if (bRes == false)
                        {
                            App.Current.Shutdown();
                        }
                });
                LogUtils.Error(ex);
                return;
            }

            // The camera grid is walked row by row. The flat index is row * CamLayoutNumH + col;
            // example: with H = 2, row 1 col 0 gives index 2.
            int CamLayoutNumH = contents.CamLayoutInfo.CamLayoutNumH;
            int CamLayoutNumV = contents.CamLayoutInfo.CamLayoutNumV;
            for (int row = 0; row < CamLayoutNumV; row++)
            {
                for (int col = 0; col < CamLayoutNumH; col++)
                {
                    int index = row * CamLayoutNumH + col;
                    // Grid cells beyond the end of CamLayoutList, and cells without a camera ID,
                    // are skipped.
                    if (index >= contents.CamLayoutInfo.CamLayoutList.Count)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(contents.CamLayoutInfo.CamLayoutList[index].CameraID))
                    {
                        continue;
                    }
                    var deviceId = contents.CamLayoutInfo.CamLayoutList[index].CameraID;


                    // Builds workspace\ObjId\testK\CamNNN\, where NNN is the 1-based index padded
                    // to three digits. Index 2 gives Cam003.
                    string prjPath = ProjectManager.GetInstance().GetWorkspace();
                    prjPath = prjPath + "\\" + contents.ObjId; // AtoK\Outline1
                    string captureDir = string.Format("{0}\\testK\\Cam{1}\\", prjPath, (index + 1).ToString("000"));//仮素材保存先フォルダ
                    string fileFullPath = captureDir + "auto_focus.png";
                    // The first cell with a camera sets result to -1 and leaves the column loop;
                    // result is not reset in the loop. So result stays 0 only when no grid cell
                    // holds a camera ID.
                    result = -1;
                    break;
                }
            }

            // With no camera in the grid, the panel is shown directly, with no capture and no
            // orientation update.
            if (result == 0)
            {
                var geomtryPage = App.GetService<GeomtryPage>();
                ContentareaProjectorAutoFocusPanel? autoFocusPanel = App.GetService<ContentareaProjectorAutoFocusPanel>();

                if (geomtryPage != null && autoFocusPanel != null)
                {
                    autoFocusPanel.SetObjectId();
                    geomtryPage.ShowPanel(autoFocusPanel);

                }
                return;
            }
            else
            {
                // Live view is stopped on every layout camera before the capture work starts.
                ALLStopCameraLive();

                // ProgressBarWindow.ShowDialog gets a work action and a completion action. Both
                // lambdas share the local result and errorMessage variables, which is how the
                // outcome of the work reaches the completion step.
                ProgressBarWindow.ShowDialog(null,
                                                () =>
                                                {
                                                    // カメラデータの取得、キャプチャの前にすこしスリープを入れる
                                                    System.Threading.Thread.Sleep(1000);
                                                    // Result is set back to 0 here, so only the capture
                                                    // step below can make it non-zero.
                                                    result = 0;
                                                    // All projector outputs show white while the cameras
                                                    // capture.
                                                    SetAllTestPattern(contents, "White");
                                                    if (result != 0)
                                                    {
                                                        errorMessage = "Change test pattern failed.";
                                                    }
                                                    else
                                                    {
                                                        result = DoCaptureForCursorAdjust();
                                                    }

                                                    // The pattern is switched off whether or not the
                                                    // capture succeeded, so the projectors do not stay
                                                    // on white.
                                                    SetAllTestPattern(contents, "OFF");
                                                    if (result != 0)
                                                    {
                                                        errorMessage = "Camera capture failed.";
                                                    }

                                                    if (result != 0)
                                                    {
                                                        errorMessage = "Create free layout failed.";
                                                    }
                                                },
                                                () =>
                                                {
                                                    // Result 1001 shows the auto-layout error. Any other
                                                    // failure leaves errorMessage non-empty and shows
                                                    // the generic unexpected error. Only a clean run
                                                    // opens the panel.
                                                    if (result == 1001)
                                                    {
                                                        LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_AutoLayoutErrorCode);
                                                    }
                                                    else if (!string.IsNullOrEmpty(errorMessage))
                                                    {
                                                        LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_UnexpectedErrorCode);
                                                    }
                                                    else
                                                    {
                                                        var geomtryPage = App.GetService<GeomtryPage>();
                                                        ContentareaProjectorAutoFocusPanel? autoFocusPanel = App.GetService<ContentareaProjectorAutoFocusPanel>();

                                                        if (autoFocusPanel != null)
                                                        {
                                                            autoFocusPanel.SetObjectId();
                                                            // Horizontal mode passes orientation "1", and any
                                                            // other mode passes "2". The second property is
                                                            // always the string "true".
                                                            var isNeedRotate = false;
                                                            if (contents.IsHorizontalMode)
                                                            {
                                                                isNeedRotate = true;
                                                            }
                                                            else
                                                            {
                                                                isNeedRotate = false;
                                                            }

                                                            List<object> propertys = new List<object>();
                                                            propertys.Add(isNeedRotate ? "1" : "2");
                                                            propertys.Add("true");
                                                            autoFocusPanel.m_ViewModel.UpdateOrientation(propertys);
                                                        }

                                                        // Showing the panel needs both services. SetObjectId
                                                        // and the orientation update above already ran if
                                                        // only the panel resolved.
                                                        if (geomtryPage != null && autoFocusPanel != null)
                                                        {
                                                            geomtryPage.ShowPanel(autoFocusPanel);
                                                        }
                                                    }
                                                });
            }
        }

        /// <summary>
        /// Stops live view for every camera entry in CamLayoutList, in list order, skipping entries
        /// without a camera ID. Unlike the grid walks, it ignores CamLayoutNumH and CamLayoutNumV.
        /// </summary>
        public void ALLStopCameraLive()
        {
            if (contents != null)
            {
                for (int col = 0; col < contents.CamLayoutInfo.CamLayoutList.Count; col++)
                {
                    if (string.IsNullOrEmpty(contents.CamLayoutInfo.CamLayoutList[col].CameraID))
                    {
                        continue;
                    }
                    // The controller lookup is cast directly to CameraController for every listed
                    // camera ID.
                    CameraController controller = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, contents.CamLayoutInfo.CamLayoutList[col].CameraID);
                    controller.StopCameraLive();
                }
            }
        }

        /// <summary>
        /// Applies the exposure-time projector state with a white pattern. It then hands contents
        /// and the settings saved by StoreProjectorSettingBeforeAutoFocus to the edge-blending
        /// controller and returns that controller's result.
        /// </summary>
        public int SetAllSettingOff()
        {
            SetExposureSettingStatus(true);
            return _autoGeoBlendController.SetAllOutputSettingOff(contents!, ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings);
        }

        /// <summary>
        /// Prepares projectors one after another on the calling thread: QPD set to 1, status
        /// disabled, a 500 ms pause, then a screen setting matching the model's aspect ratio. When
        /// isWhite is true, the white test pattern is also projected.
        /// </summary>
        public void SetExposureSettingStatus(bool isWhite = false)
        {
            List<Task> tasks = new List<Task>();

            try
            {
                if (contents == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var response = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (response is bool bRes)
                        if (bRes == false)
                        {
                            App.Current.Shutdown();
                        }
                });
                LogUtils.Error(ex);
                return;
            }
            // Walks every projector row and every device slot in it. Empty slot IDs are skipped.
            for (int row = 0; row < contents.PjLayoutInfo.PjLayoutList.Count; row++)
            {
                for (int col = 0; col < contents.PjLayoutInfo.PjLayoutList[row].DevicseID.Count(); col++)
                {
                    var pjObjId = contents.PjLayoutInfo.PjLayoutList[row].DevicseID[col];
                    if (string.IsNullOrEmpty(pjObjId))
                    {
                        continue;
                    }
                    // The master data object is cast to ProjectorObject because its MinorId
                    // chooses the screen ratio below.
                    var pjdata = (ProjectorObject?)IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                    ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);

                    controller.SetProjectorQPD(1);
                    controller.SetStatusEnable(false);
                    // The pause runs once per projector in sequence. Example: four projectors take
                    // at least 2 seconds.
                    System.Threading.Thread.Sleep(500);
                    // Defaults to "16:10". MinorIds 34 or 22 give "4:3", 41 or 29 give "17:9", and
                    // 36, 24, 48 or 30 give "16:9". Example: MinorId 41 selects "17:9".
                    var deviceScreenRatio = "16:10";
                    if (pjdata.ProjectorInfo.MinorId == 34 || pjdata.ProjectorInfo.MinorId == 22)
                    {
                        deviceScreenRatio = "4:3";
                    }
                    else if (pjdata.ProjectorInfo.MinorId == 41 || pjdata.ProjectorInfo.MinorId == 29)
                    {
                        deviceScreenRatio = "17:9";
                    }
                    else if (pjdata.ProjectorInfo.MinorId == 36 || pjdata.ProjectorInfo.MinorId == 24 || pjdata.ProjectorInfo.MinorId == 48 || pjdata.ProjectorInfo.MinorId == 30)
                    {
                        deviceScreenRatio = "16:9";
                    }

                    List<KeyValuePair<string, int>>? screenSettingValueList = controller.GetScreenSettingListCmd();
                    if (screenSettingValueList != null && screenSettingValueList.Count > 0)
                    {
                        foreach (KeyValuePair<string, int> item in screenSettingValueList)
                        {
                            // Matches by substring of the trimmed option name, and the first match
                            // wins. If no option contains the ratio, the screen setting is left
                            // unchanged.
                            if (item.Key.Trim().Contains(deviceScreenRatio))
                            {
                                IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet() { valueIdx = item.Value, valueName = item.Key };
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "SCREEN SETTING", "SCREEN SETTING", valueSet);
                                break;
                            }
                        }
                    }
                    if (isWhite)
                    {
                        controller.SetTestPattern("White");
                    }
                }
            }

            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// Captures one image per camera in the layout grid into its CamNNN folder. It returns 0
        /// when every capture file exists afterwards, and -1 as soon as one is missing. If contents
        /// is null it shows the fatal dialog and returns 0.
        /// </summary>
        private int DoCaptureForCursorAdjust()
        {
            var result = 0;
            try
            {
                if (contents == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var response = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (response is bool bRes)
                        if (bRes == false)
                        {
                            App.Current.Shutdown();
                        }
                });
                LogUtils.Error(ex);
                return 0;
            }
            int CamLayoutNumH = contents.CamLayoutInfo.CamLayoutNumH;
            int CamLayoutNumV = contents.CamLayoutInfo.CamLayoutNumV;
            for (int row = 0; row < CamLayoutNumV; row++)
            {
                for (int col = 0; col < CamLayoutNumH; col++)
                {
                    // Uses the same row-major index and folder naming as
                    // CaptureCameraImageAndShowPanel, so both refer to the same CamNNN folders.
                    int index = row * CamLayoutNumH + col;
                    if (index >= contents.CamLayoutInfo.CamLayoutList.Count)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(contents.CamLayoutInfo.CamLayoutList[index].CameraID))
                    {
                        continue;
                    }
                    var deviceId = contents.CamLayoutInfo.CamLayoutList[index].CameraID;
                    CameraController controller = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, deviceId);

                    string prjPath = ProjectManager.GetInstance().GetWorkspace();
                    prjPath = prjPath + "\\" + contents.ObjId; // AtoK\Outline1
                    string captureDir = string.Format("{0}\\testK\\Cam{1}\\", prjPath, (index + 1).ToString("000"));//仮素材保存先フォルダ
                    // CreateDirectory also creates missing parent folders and does nothing if the
                    // folder already exists.
                    Directory.CreateDirectory(captureDir);
                    string fileFullPath = string.Format("{0}\\auto_focus.png", captureDir);
                    controller.Capture(fileFullPath);
                    // キャプチャ失敗したら、Auto Layoutを継続できないので、Error
                    if (!File.Exists(fileFullPath))
                    {
                        // The break leaves only the column loop; later rows are still captured,
                        // but result stays -1.
                        result = -1;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sends one test pattern to every output in the projector layout in parallel, with one
        /// task per slot, and blocks until all have finished. It returns 0 in every case.
        /// </summary>
        public int SetAllTestPattern(ContentsOutlineObject contentsOutlineObject, String testPattern)
        {
            int result = 0;
            List<Task> tasks = new List<Task>();
            for (int row = 0; row < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; row++)
            {
                for (int col = 0; col < contentsOutlineObject.PjLayoutInfo.PjLayoutList[row].DevicseID.Count; col++)
                {
                    // pjObjId and obj are declared inside the loop body, so each task captures its
                    // own values and not the last iteration's.
                    string pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[row].DevicseID[col];
                    var obj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                    tasks.Add(Task.Run(() =>
                    {
                        // FMP outputs are addressed through their FMP controller plus an output
                        // index looked up for the ID, and projectors through their own controller.
                        // Objects of any other type, or IDs that do not resolve, get nothing.
                        if (obj is FmpOutput)
                        {
                            FmpController controller = GetFmpControllerByOutput(pjObjId);
                            int outputIndex = GetFmpOutputIndex(pjObjId);
                            if (testPattern != null)
                            {
                                controller.SetTestPattern(testPattern, outputIndex);
                            }
                        }
                        else if (obj is ProjectorObject)
                        {
                            ProjectorController controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                            if (testPattern != null)
                            {
                                controller.SetTestPattern(testPattern);
                            }
                        }
                    }));
                }
            }
            // Blocks until every task ends. An exception thrown inside a task comes out of WaitAll
            // wrapped in an AggregateException.
            Task.WaitAll(tasks.ToArray());
            return result;
        }

        /// <summary>
        /// Checks the setup in a fixed order: projector rows, camera linkage, empty camera IDs,
        /// camera models. The first failure sets its status key (1 to 4) and returns false. If all
        /// pass, it sets status 5 or 7, checks auto-focus pattern support, marks the configuration
        /// complete and returns true.
        /// </summary>
        public bool checkStatus()
        {
            bool isFinal = false;
            IsConfigComplate = false;

            // contentsがnullでないことを確認
            try
            {
                if (contents == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var response = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (response is bool bRes)
                        if (bRes == false)
                        {
                            App.Current.Shutdown();
                        }
                });
                LogUtils.Error(ex);
                return false;
            }

            bool isProjectorNotConfirmed = false;
            foreach (var row in contents.PjLayoutInfo.PjLayoutList)
            {
                // A row is unconfirmed when its slot count differs from PjLayoutNumS or its first
                // slot is empty. Example with PjLayoutNumS = 2: ["A", ""] passes, while ["", "B"]
                // and ["A"] fail.
                if (row.DevicseID.Count != contents.PjLayoutInfo.PjLayoutNumS || string.IsNullOrEmpty(row.DevicseID[0]))
                {
                    isProjectorNotConfirmed = true;
                    break;
                }
            }
            if (isProjectorNotConfirmed)
            {
                _currentStatusMsgKey = "O_PJ_AF_Status1";
                StatusMsg = LanguageUtils.GetLanguageText(_currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Info28;
                IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                return isFinal;
            }

            // Counts as not linked when master data has no cameras at all. It also counts when
            // some camera setting has an empty CameraId while every master-data camera reports
            // linked (FindIndex returning -1 means no unlinked camera was found).
            var isCameraNotLinked = IIAController.Controller.MasterDataManager.Default.CameraList.Count == 0
                                    || (_parentViewModel.CameraSettingList.ToList().FindIndex(o => string.IsNullOrEmpty(o.CameraId)) != -1
                                        && IIAController.Controller.MasterDataManager.Default.CameraList.FindIndex(o => !IIAController.Controller.MasterDataManager.Default.CameraIsLinked(o.ObjId)) == -1);
            if (isCameraNotLinked)
            {
                _currentStatusMsgKey = "O_PJ_AF_Status2";
                StatusMsg = LanguageUtils.GetLanguageText(_currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Info28;
                IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                return isFinal;
            }
            //now there are some camear can't linked, so we need to check if the camera is linked
            if (_parentViewModel.CameraSettingList.ToList().FindIndex(o => string.IsNullOrEmpty(o.CameraId)) >= 0)
            {
                _currentStatusMsgKey = "O_PJ_AF_Status3";
                StatusMsg = LanguageUtils.GetLanguageText(_currentStatusMsgKey);
                contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = false;
                if(_parentViewModel.CameraSettingList.Count > 0)
                {
                    _parentViewModel.CameraSettingList[0].CanRedirect = false;
                }
                HintMsgIcon = SymbolRegular.Info28;
                IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                return isFinal;
            }

            // CheckCameraModel returns false when the layout mixes camera device types.
            var isCameraModelMismatch = !CheckCameraModel(contents.CamLayoutInfo.CamLayoutList);
            if (isCameraModelMismatch)
            {
                _currentStatusMsgKey = "O_PJ_AF_Status4";
                StatusMsg = LanguageUtils.GetLanguageText(_currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Info28;
                IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
                return isFinal;
            }

            // From here the method returns true, even if a projector turns out not to support the
            // auto-focus test pattern.
            isFinal = true;

            if (!_autoFocusCompalte)
            {
                _currentStatusMsgKey = "O_PJ_AF_Status5";
                StatusMsg = LanguageUtils.GetLanguageText(_currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Info28;
                IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
            }
            else
            {
                _currentStatusMsgKey = "O_PJ_AF_Status7";
                StatusMsg = LanguageUtils.GetLanguageText(_currentStatusMsgKey);
                HintMsgIcon = SymbolRegular.Info28;
                IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
            }

            // Asks each projector controller whether it supports the auto-focus test pattern, and
            // stops both loops at the first one that does not. If no controller is found,
            // IsSupportAFTestPattern keeps its previous value.
            foreach (var row in contents.PjLayoutInfo.PjLayoutList)
            {
                foreach(var PjId in row.DevicseID)
                {
                    if (!PjId.Equals(string.Empty))
                    {
                        ProjectorController? controller = (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, PjId) as ProjectorController);
                        if (controller != null)
                        {
                            IsSupportAFTestPattern = controller.IsSupportAutoFocusTestPattern();
                            if(!IsSupportAFTestPattern)
                            {
                                break;
                            }
                        }
                    }
                }
                if (!IsSupportAFTestPattern)
                {
                    break;
                }
            }
            // Lack of support only produces an information dialog. The configuration is still
            // marked complete below.
            if (!IsSupportAFTestPattern)
            {
                LorviZa.Views.Windows.MessageBoxWindow.ShowInfoDialog(null, "NM_O_PJ_AF_Information_Tite", "NM_O_PJ_AF_Information_Content");
                    
            }

            IsConfigComplate = true;
            return isFinal;
        }

        /// <summary>
        /// Shows the same completed status (O_PJ_AF_Status7) that checkStatus shows when
        /// _autoFocusCompalte is true.
        /// </summary>
        public void ShowComplateStatus()
        {
            _currentStatusMsgKey = "O_PJ_AF_Status7";
            StatusMsg = LanguageUtils.GetLanguageText(_currentStatusMsgKey);
            HintMsgIcon = SymbolRegular.Info28;
            IconColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00b7f1"));
        }



        /// <summary>
        /// Uses the first layout entry's camera as the reference and compares every other
        /// resolvable camera's DeviceType with it. It returns true for an empty list, for an
        /// unresolved reference camera, and when entries have empty or unknown IDs.
        /// </summary>
        private bool CheckCameraModel(List<CamLayout> CamLayoutList)
        {
            var isCameraNameMatched = true;
            if (CamLayoutList.Count > 0)
            {
                //基準となるカメラのIDを取得する
                var cameraId = CamLayoutList[0].CameraID;
                var baseCamera = IIAController.Controller.MasterDataManager.Default.GetObject(cameraId) as CameraObject;
                if (baseCamera != null)
                {
                    //レイアウト内のカメラIDがNULLでないかつ、基準となるカメラ情報(機種情報)と比較して、モデルが異なる場合エラーにする
                    foreach (var item in CamLayoutList)
                    {
                        if (!string.IsNullOrEmpty(item.CameraID))
                        {
                            var camera = IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID) as CameraObject;
                            if (camera != null && baseCamera.CameraInfo.DeviceType != camera.CameraInfo.DeviceType)
                            {
                                isCameraNameMatched = false;
                                break;
                            }
                        }
                    }
                }
            }
            return isCameraNameMatched;
        }

        /// <summary>
        /// Saves each projector's current input, shutter, geometry, edge blending, masking, QPD and
        /// screen setting into the shared dictionary. It then switches those features to neutral
        /// values for auto-focus, running one task per projector and waiting for all of them.
        /// </summary>
        public void StoreProjectorSettingBeforeAutoFocus()
        {
            // The shared dictionary is emptied first, so only the projectors in this layout are
            // saved for the later restore.
            ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.Clear();
            List<Task> tasks = new List<Task>();

            // contentsがnullでないことを確認
            try
            {
                if (contents == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var response = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (response is bool bRes)
                        if (bRes == false)
                        {
                            App.Current.Shutdown();
                        }
                });
                LogUtils.Error(ex);
                return;
            }

            for (int row = 0; row < contents.PjLayoutInfo.PjLayoutList.Count; row++)
            {
                for (int col = 0; col < contents.PjLayoutInfo.PjLayoutList[row].DevicseID.Count(); col++)
                {
                    var pjObjId = contents.PjLayoutInfo.PjLayoutList[row].DevicseID[col];
                    Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                    // After the clear, the key already exists only when the same ID appears twice
                    // in the layout. Both slots then share, and write into, one settings
                    // dictionary.
                    if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(pjObjId))
                    {
                        settings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[pjObjId];
                    }
                    else
                    {
                        ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.Add(pjObjId, settings);
                    }
                    // Read here, outside the task, and used inside it for the screen-ratio choice.
                    var baseObject = (ProjectorObject?)IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                    ProjectorController? controller = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);

                    if (controller != null)
                    {
                        // A for-loop variable is shared across iterations, so the column is copied
                        // into temp_j for the task to capture the value it had when the task was
                        // created.
                        var temp_j = col;
                        tasks.Add(Task.Run(() =>
                        {
                            controller.SetStatusEnable(false);
                            System.Threading.Thread.Sleep(500);

                            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                            valueSet.valueIdx = 0;
                            // The same valueIdx 0 is sent for both the grid and the cursor ON_OFF
                            // commands.
                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "DISPLAY GLID", "DISPLAY GLID - ON_OFF", valueSet);
                            controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "DISPLAY CURSOR", "DISPLAY CURSOR - ON_OFF", valueSet);
                            int input = 0;
                            // The current input is read into input and saved under "OutsideInput1"
                            // for the restore step.
                            controller.InputSelectController.GetInputSignalSelected(ref input);
                            valueSet = new IIAPjCmdValueSet() { valueIdx = input };
                            if (settings.ContainsKey("OutsideInput1"))
                            {
                                settings["OutsideInput1"] = valueSet;
                            }
                            else
                            {
                                settings.Add("OutsideInput1", valueSet);
                            }

                            IIAPjStatus prjStatus = controller.GetExtStatus();
                            // A shutter reported as true is saved as 1 and false as 0. The restore
                            // step turns 1 back into SetShutter(true).
                            valueSet = new IIAPjCmdValueSet() { valueIdx = prjStatus.Shutter == false ? 0 : 1 };

                            if (settings.ContainsKey("Shutter"))
                            {
                                settings["Shutter"] = valueSet;
                            }
                            else
                            {
                                settings.Add("Shutter", valueSet);
                            }
                            // Column 0 of each row gets SetShutter(false), and every later column
                            // gets SetShutter(true). Example: a three-slot row gives false, true,
                            // true.
                            if (temp_j > 0)
                            {
                                controller.SetShutter(true);
                            }
                            else
                            {
                                controller.SetShutter(false);
                            }

                            // Geometry, edge blending and masking are saved and set to index 0
                            // only when the projector returns a value. Otherwise nothing is saved
                            // and the setting is not changed.
                            IIAPjCmdValueSet? getValue = controller.GetGeometoryMode();
                            // The same setValue is reused; its valueIdx is set to 0 before each
                            // command that uses it.
                            IIAPjCmdValueSet setValue = default(IIAPjCmdValueSet);
                            if (getValue != null)
                            {
                                if (settings.ContainsKey("Geo"))
                                {
                                    settings["Geo"] = getValue.Value;
                                }
                                else
                                {
                                    settings.Add("Geo", getValue.Value);
                                }
                                setValue.valueIdx = 0;
                                controller.SetGeometoryMode(setValue);
                            }
                            getValue = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING");
                            if (getValue != null)
                            {
                                if (settings.ContainsKey("EB"))
                                {
                                    settings["EB"] = getValue.Value;
                                }
                                else
                                {
                                    settings.Add("EB", getValue.Value);
                                }
                                setValue.valueIdx = 0;
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", setValue);
                            }
                            // get/set blanking
                            getValue = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING");
                            if (getValue != null)
                            {
                                if (settings.ContainsKey("Masking"))
                                {
                                    settings["Masking"] = getValue.Value;
                                }
                                else
                                {
                                    settings.Add("Masking", getValue.Value);
                                }
                                setValue.valueIdx = 0;
                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", setValue);
                            }

                            if (controller.IsSupportDeviceType_QPD())
                            {
                                // The input variable is reused to receive the QPD value, after its
                                // input value has already been saved.
                                controller.GetProjectorQPD(ref input);
                                valueSet = new IIAPjCmdValueSet() { valueIdx = input };
                                if (settings.ContainsKey("QPD"))
                                {
                                    settings["QPD"] = valueSet;
                                }
                                else
                                {
                                    settings.Add("QPD", valueSet);
                                }
                                controller.SetProjectorQPD(0);
                            }
                            // The screen setting is only saved here. It is replaced below by the
                            // option matching the model's aspect ratio.
                            getValue = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "SCREEN SETTING", "SCREEN SETTING");
                            if (getValue != null)
                            {
                                if (settings.ContainsKey("ScreenSetting"))
                                {
                                    settings["ScreenSetting"] = getValue.Value;
                                }
                                else
                                {
                                    settings.Add("ScreenSetting", getValue.Value);
                                }

                            }
                            // Same MinorId-to-ratio choice as SetExposureSettingStatus, with
                            // "16:10" as the default.
                            var deviceScreenRatio = "16:10";
                            if (baseObject.ProjectorInfo.MinorId == 34 || baseObject.ProjectorInfo.MinorId == 22)
                            {
                                deviceScreenRatio = "4:3";
                            }
                            else if (baseObject.ProjectorInfo.MinorId == 41 || baseObject.ProjectorInfo.MinorId == 29)
                            {
                                deviceScreenRatio = "17:9";
                            }
                            else if (baseObject.ProjectorInfo.MinorId == 36 || baseObject.ProjectorInfo.MinorId == 24 || baseObject.ProjectorInfo.MinorId == 48 || baseObject.ProjectorInfo.MinorId == 30)
                            {
                                deviceScreenRatio = "16:9";
                            }

                            List<KeyValuePair<string, int>>? screenSettingValueList = controller.GetScreenSettingListCmd();
                            if (screenSettingValueList != null && screenSettingValueList.Count > 0)
                            {
                                foreach (KeyValuePair<string, int> item in screenSettingValueList)
                                {
                                    if (item.Key.Trim().Contains(deviceScreenRatio))
                                    {
                                        setValue = new IIAPjCmdValueSet() { valueIdx = item.Value, valueName = item.Key };
                                        controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "SCREEN SETTING", "SCREEN SETTING", setValue);
                                        break;
                                    }
                                }
                            }

                        }));
                    }
                }
            }
            // Returns only after every projector task has finished, so the saved dictionary is
            // complete when the method returns.
            Task.WaitAll(tasks.ToArray());
        }

        /// <summary>
        /// Puts back each saved projector setting, one task per projector with a saved entry. Saved
        /// entries stay in the shared dictionary until the next
        /// StoreProjectorSettingBeforeAutoFocus clears it.
        /// </summary>
        public void RestoreProjectorSettingAfterAutoFocus()
        {
            List<Task> tasks = new List<Task>();

            // contentsがnullでないことを確認
            try
            {
                if (contents == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var response = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (response is bool bRes)
                        if (bRes == false)
                        {
                            App.Current.Shutdown();
                        }
                });
                LogUtils.Error(ex);
                return;
            }

            for (int row = 0; row < contents.PjLayoutInfo.PjLayoutList.Count; row++)
            {
                for (int col = 0; col < contents.PjLayoutInfo.PjLayoutList[row].DevicseID.Count(); col++)
                {
                    var pjObjId = contents.PjLayoutInfo.PjLayoutList[row].DevicseID[col];
                    Dictionary<string, IIAPjCmdValueSet> settings = new Dictionary<string, IIAPjCmdValueSet>();
                    // Slots with no saved entry get no task and keep their current state.
                    if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(pjObjId))
                    {
                        settings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[pjObjId];
                        var pj = (ProjectorObject?)IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId);
                        ProjectorController? controller = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                        if (controller != null)
                        {
                            tasks.Add(Task.Run(() =>
                            {
                                if (settings.ContainsKey("OutsideInput1"))
                                {
                                    // The test pattern is switched off before the saved input is
                                    // selected again. Both happen only when an input was saved.
                                    controller.SetTestPattern("OFF");
                                    controller.InputSelectController.OnSetCommand(settings["OutsideInput1"].valueIdx);
                                }
                                if (settings.ContainsKey("Shutter"))
                                {
                                    var isShutter = (settings["Shutter"].valueIdx == 1);
                                    controller.SetShutter(isShutter);
                                }
                                // Each setting is sent back only if it was saved, in this order:
                                // input, shutter, QPD, geometry, edge blending, masking, screen
                                // setting.
                                if (settings.ContainsKey("QPD"))
                                {
                                    controller.SetProjectorQPD(settings["QPD"].valueIdx);
                                }
                                if (settings.ContainsKey("Geo"))
                                {
                                    controller.SetGeometoryMode(settings["Geo"]);
                                }
                                if (settings.ContainsKey("EB"))
                                {
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", settings["EB"]);
                                }
                                if (settings.ContainsKey("Masking"))
                                {
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", settings["Masking"]);
                                }
                                if (settings.ContainsKey("ScreenSetting"))
                                {
                                    controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "SCREEN SETTING", "SCREEN SETTING", settings["ScreenSetting"]);
                                }
                            }));
                        }
                    }
                }
            }
            Task.WaitAll(tasks.ToArray());
        }

        #region RefreshTargetAreaList
        /// <summary>
        /// Builds one target-area entry per projector row. Each entry has a label of the row's
        /// projector numbers and the cameras linked to that row; rows without a label or without a
        /// camera are left out.
        /// </summary>
        public void RefreshTargetAreaList()
        {
            List<string> targetAreaList = new List<string>();
            Dictionary<string, ObservableCollection<CameraInfoItem>> cameraListMap = new Dictionary<string, ObservableCollection<CameraInfoItem>>();
            ObservableCollection<AutoFocusTargetAreaSetting> newTargetAreaList = new ObservableCollection<AutoFocusTargetAreaSetting>();

            //It needs to sort the pjLayout list for the auto focus target area setting taking into account the horizontal or vertical layout.
            var pjLayoutList = new List<PjLayout>();
            if (contents != null)
            {
                if (contents.IsHorizontalMode)
                {
                    // Horizontal mode walks the layout column by column. Example with PjLayoutNumV
                    // = 2, PjLayoutNumH = 3 and six entries: i = 0 to 5 picks indices 0, 3, 1, 4,
                    // 2, 5.
                    for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count(); i++)
                    {
                        int row = i % contents.PjLayoutInfo.PjLayoutNumV;
                        int col = i / contents.PjLayoutInfo.PjLayoutNumV;
                        var pjLayoutInfo = contents.PjLayoutInfo.PjLayoutList[row * contents.PjLayoutInfo.PjLayoutNumH + col];
                        pjLayoutList.Add(pjLayoutInfo);
                    }
                }
                else
                {
                    // Vertical mode keeps the layout list in its stored order.
                    pjLayoutList.InsertRange(0, contents.PjLayoutInfo.PjLayoutList);
                }
            }


            foreach (var pjLayout in pjLayoutList)
            {
                string show = string.Empty;
                foreach (var pjObjId in pjLayout.DevicseID)
                {
                    var pjObject = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId) as ProjectorObject;
                    if (pjObject != null)
                    {
                        // Projector numbers are padded to two digits and joined with commas.
                        // Example: ObjNumId 1 and 12 give "01,12," and the trailing comma is
                        // removed below, leaving "01,12".
                        show = show + pjObject.ObjNumId.ToString("00") + ",";
                    }
                }
                // Rows where no slot resolves to a projector get no label and no entry.
                if (!show.Equals(string.Empty))
                {
                    show = show.Substring(0, show.Length - 1);
                    targetAreaList.Add(show);
                    var cameraList = new ObservableCollection<CameraInfoItem>();
                    // The label is the dictionary key. Dictionary.Add throws on a duplicate key,
                    // so two rows with the same projector numbers cannot both be added.
                    cameraListMap.Add(show, cameraList);
                    try
                    {
                        if (contents == null)
                        {
                            throw new InvalidOperationException($"ContentareaProjectorAutoFocusPageViewModel.cs RefreshTargetAreaList contents is null");
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                        return;
                    }
                    // A camera belongs to this row when the row's ObjId is in its PjObjIdList.
                    // Cameras that do not resolve in master data are skipped.
                    foreach (var camLayout in contents.CamLayoutInfo.CamLayoutList.Where(item => item.PjObjIdList.Contains(pjLayout.ObjId)))
                    {
                        var camera = IIAController.Controller.MasterDataManager.Default.GetObject(camLayout.CameraID) as CameraObject;
                        if (camera != null)
                        {
                            var cameraInfoItem = new CameraInfoItem();
                            cameraInfoItem.CameraID = camera.ObjId;
                            cameraInfoItem.CameraName = camera.ObjName;
                            cameraList.Add(cameraInfoItem);
                        }
                    }
                }
            }
            foreach (var targetArea in targetAreaList)
            {
                var tempTargetAreaSetting = new AutoFocusTargetAreaSetting();
                tempTargetAreaSetting.ProjectionArea = targetArea;
                tempTargetAreaSetting.CameraList = cameraListMap[targetArea];
                // The camera combo box is shown only when the area has more than one camera to
                // choose from.
                if (cameraListMap[targetArea].Count() > 1)
                {
                    tempTargetAreaSetting.IsComboxVisable = true;
                }
                else
                {
                    tempTargetAreaSetting.IsComboxVisable = false;
                }
                // Areas with no linked camera are dropped. The rest start with their first camera
                // selected and its name shown.
                if (cameraListMap[targetArea].Count() > 0)
                {
                    tempTargetAreaSetting.CameraSelected = 0;
                    tempTargetAreaSetting.CameraName = cameraListMap[targetArea][0].CameraName;
                    newTargetAreaList.Add(tempTargetAreaSetting);
                }
            }
            // Assigning a new collection raises the generated property-change notification, so the
            // bound view switches to the new list in one step.
            TargetAreaList = newTargetAreaList;
        }
        #endregion RefreshTargetAreaList
    }
}
