/*
 * Runs an automatic grid-detection and geometry-output pass for a content area, then turns the
 * checkpoint.json it leaves in the workspace into page models for display. The two execute methods
 * check the projector layout, clear stored history, and call the supplied
 * AutoGeoEdgeblendingController to detect the grid, write the geometry ini file and compute
 * checkpoint data, stopping at the first nonzero result code. The display methods read
 * checkpoint.json from the workspace folder named after the content area's ObjId. They pick result
 * nodes by parsing underscore-separated file names through the filter helpers and GetResultNode.
 * They build one AutoAdjustPageContentModel per camera or per output, each holding a
 * CameraInfoArea for every matched node. As they go they rewrite the PjDeviceResultList of every
 * layout they touch and set the shared FMPIsNotFoundCommon flag, so the flag reflects whichever
 * checkpoint file was read last.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using IIAController.Controller;
using Newtonsoft.Json;
using LorviZa.Extensions;
using LorviZa.ViewModels.Camera;
using LorviZa.Controller;
using LorviZa.Model;
using System.Linq;
using GarvoLio.Data;
using LorviZa.Utilities;
using System.Collections.Generic;
using System.Windows.Forms;
using LorviZa.Service;
using LorviZa.Views.Windows;
using System.Windows.Resources;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Controls;
using LorviZa.Views;
using MessageBox = System.Windows.MessageBox;
using System.Net.NetworkInformation;
using CameraInfoArea = LorviZa.ViewModels.Camera.CameraInfoArea;
using IIA;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Common
{
    public class AutoAdjustHelp
    {
        /// <summary>
        /// Copied from the not_found_common value of checkpoint.json by every display method that
        /// finds the file, so it holds the value from the most recent successful read on this
        /// instance.
        /// </summary>
        public bool FMPIsNotFoundCommon = false;
        public bool _isCancel;
        /// <summary>
        /// Runs the whole pass for the first camera in the content area and returns 0 on success or
        /// the first nonzero code. It returns 1 without touching the controller when the content
        /// area is null or any layout has no device IDs or a null or empty one.
        /// </summary>
        public int ALLAutoAdjustExecute(ContentsOutlineObject contentArea, int detectGridMode, bool isCancel, AutoGeoEdgeblendingController _autoGeoBlendController, BlackLevelInfo blackLevelInfo = null, OnRefreshLoadImageCallback callback = null)
        {
            int result = 0;

            if (contentArea == null)
            {
                return 1;
            }
            else
            {
                // Every projector layout must have at least one device ID and none may be null or
                // empty; a single failing layout aborts the pass with 1 before any history is
                // cleared.
                foreach (PjLayout pjInfo in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    if (pjInfo.DevicseID.Count > 0 && !pjInfo.DevicseID.Any((String obj) => String.IsNullOrEmpty(obj)))
                    {

                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            // On the second binding-mapping pass the earlier history is kept, so detection builds
            // on it instead of starting from scratch.
            if (contentArea.BindingStates != BindingState.BindingMappingSecondTime)
            {
                // The black-level history is only wiped when no black-level data is passed in, so
                // a run that supplies black-level information keeps the history that goes with it.
                if (blackLevelInfo == null)
                {
                    _autoGeoBlendController.ClearBlackLevelHistory(contentArea);
                }
                _autoGeoBlendController.ClearAutoAdjustHistory(contentArea, AdjustDataTypes.ALL);
            }

            // Only the first camera layout is used for detection here; CameraIDAutoAdjustExecute
            // covers a chosen camera.
            CamLayout cameraInfo = contentArea.CamLayoutInfo.CamLayoutList[0];

            // The gray-code execute mode comes from the global app configuration rather than from
            // a parameter, so the same detectGridMode can run differently depending on the current
            // settings.
            result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithCamera(cameraInfo.CameraID, detectGridMode, GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.GrayCodeExecuteMode,
                                                                               contentArea, blackLevelInfo, callback);
            // SimpleESM content areas go through OutputGeoIniFile, all other types through
            // PJOutputGeoIniFile; in both cases the boolean argument is the global
            // IsNewGeoCorrectExecuteMode flag.
            if (result == 0)
            {
                if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode)
                {
                    if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.SimpleESM)
                    {
                        result = _autoGeoBlendController.OutputGeoIniFile(contentArea, true);
                    }
                    else
                    {
                        result = _autoGeoBlendController.PJOutputGeoIniFile(contentArea, null, true);
                    }
                }
                else
                {
                    if (contentArea.ContentsOutlineTypes == ContentsOutlineTypes.SimpleESM)
                    {
                        result = _autoGeoBlendController.OutputGeoIniFile(contentArea, false);
                    }
                    else
                    {
                        result = _autoGeoBlendController.PJOutputGeoIniFile(contentArea, null, false);
                    }
                }
            }
            // Checkpoint data is only computed when detection and ini output both returned 0, so a
            // failure code from an earlier step is what the caller receives.
            if (result == 0)
            {
                result = _autoGeoBlendController.PJExecuteCheckPointDataOnsite(contentArea);
            }

            return result;
        }
        /// <summary>
        /// Same pass as ALLAutoAdjustExecute but for the camera whose ID matches cameraID, with the
        /// detection mode chosen by IsColorModeChecked. Unlike the all-camera version it clears the
        /// black-level history even when blackLevelInfo is supplied, and it always uses
        /// PJOutputGeoIniFile, with no SimpleESM branch.
        /// </summary>
        public int CameraIDAutoAdjustExecute(string cameraID, ContentsOutlineObject contentArea, bool IsColorModeChecked, bool isCancel, AutoGeoEdgeblendingController _autoGeoBlendController, BlackLevelInfo blackLevelInfo = null)
        {
            int result = 0;

            // The same layout validation as in ALLAutoAdjustExecute: a null content area or any
            // layout with an empty or missing device ID returns 1.
            if (contentArea == null)
            {
                return 1;
            }
            else
            {
                foreach (PjLayout pjInfo in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    if (pjInfo.DevicseID.Count > 0 && !pjInfo.DevicseID.Any((String obj) => String.IsNullOrEmpty(obj)))
                    {

                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            if (contentArea.BindingStates != BindingState.BindingMappingSecondTime)
            {
                _autoGeoBlendController.ClearBlackLevelHistory(contentArea);
                _autoGeoBlendController.ClearAutoAdjustHistory(contentArea, AdjustDataTypes.ALL);
            }

            // FirstOrDefault yields null when no camera layout carries this ID, and that case is
            // turned into an exception inside the try so it takes the error-dialog path below.
            CamLayout cameraInfo = contentArea.CamLayoutInfo.CamLayoutList.FirstOrDefault(item => item.CameraID.Equals(cameraID));
            try
            {
                if (cameraInfo == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("content is null"));
                }

                // Gray code is the default; a checked color mode switches detection to color
                // parity.
                int mode = (int)DetectGridMode.GRAY_CODE;
                if (IsColorModeChecked)
                {
                    mode = (int)DetectGridMode.COLOR_PARITY;
                }
                // No refresh callback is passed, unlike the all-camera pass, and the extra false
                // argument differs from the controller's default used there.
                result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithCamera(cameraInfo.CameraID, mode, GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.GrayCodeExecuteMode,
                                                                                   contentArea, blackLevelInfo, null, false);

                // isCancel is a plain parameter, so it only reflects the caller's state at the
                // time of the call; when it is true the method returns 0 straight after detection,
                // whatever detection returned, and skips ini output, checkpoint data and the
                // camera restart.
                if (isCancel)
                {
                    return 0;
                }

                if (result == 0)
                {
                    if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode)
                    {
                        result = _autoGeoBlendController.PJOutputGeoIniFile(contentArea, null, true);
                    }
                    else
                    {
                        result = _autoGeoBlendController.PJOutputGeoIniFile(contentArea, null, false);
                    }
                }
                if (result == 0)
                {
                    result = _autoGeoBlendController.PJExecuteCheckPointDataOnsite(contentArea);
                }

                // The live restart runs whatever the result codes were, but only for cameras whose
                // master-data device type is HieCam.
                var controller = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraID);
                var cameraObject = MasterDataManager.Default.GetObject(cameraID) as CameraObject;
                if (cameraObject?.CameraInfo.DeviceType == CameraTypes.HieCam)
                {
                    controller.StartCameraLive();
                }
            }
            catch (InvalidOperationException ex)
            {
                // Invoke is synchronous, so this worker thread waits on the UI thread until the
                // user answers the unexpected-error dialog.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    //Message(“続行しますか？：1200”を表示する
                    var result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null,
                                                                                        ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                                                                        LanguageUtils.GetLanguageText("GL_Continue"),
                                                                                        LanguageUtils.GetLanguageText("GL_End"));

                    //Logファイルに出力してゼンテンション終了
                    if (result == false)
                    {
                        // A false answer ends the whole application; any other answer falls
                        // through to logging and a return code of 1.
                        System.Windows.Application.Current.Shutdown();
                    }

                });

                // The catch also handles an InvalidOperationException thrown by the controller
                // calls in the try; other exception types are not caught here.
                LogUtils.Error(ex);
                return 1;
            }
            return result;
        }

        #region ShowCheckPoint
        /// <summary>
        /// Appends one model for the camera at cameraLayouindex, with a CameraInfoArea for every
        /// projector sub-device that has a result node in checkpoint.json. When the camera has no
        /// projector list or the file is missing, the collection is returned unchanged. Also
        /// rebuilds PjDeviceResultList for each projector layout the camera sees.
        /// </summary>
        public ObservableCollection<AutoAdjustPageContentModel> ShowDetectGridResult(int cameraLayouindex, ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults, ContentsOutlineObject contents, BlackLevelInfo blackLevelInfo = null)
        {
            var content = contents;
            var _AutoAdjustPageContentModel = _cameraInfoOutPutResults;
            var pjDeviceId = content.CamLayoutInfo.CamLayoutList[cameraLayouindex].PjObjIdList;
            if (pjDeviceId != null)
            {
                // Result files live under the workspace in a folder named after the content area's
                // ObjId, for example <workspace>\<ObjId>\checkpoint.json.
                var workspaceTargetPath = ProjectManager.GetInstance().GetWorkspace();
                workspaceTargetPath += $@"\{content.ObjId}";
                var checkpathPath = workspaceTargetPath + $@"\checkpoint.json";
                CheckPointResult checkpoint = null;
                if (File.Exists(checkpathPath))
                {
                    checkpoint = JsonConvert.DeserializeObject<CheckPointResult>(File.ReadAllText(checkpathPath));
                }

                var IndexH = content.PjLayoutInfo.PjLayoutNumH;
                var IndexV = content.PjLayoutInfo.PjLayoutNumV;
                if (checkpoint != null)
                {
                    FMPIsNotFoundCommon = checkpoint.not_found_common;
                    List<CheckPointResult.ResultNode> result = checkpoint.result;
                    // Camera numbers in file names are 1-based: camera layout index 1 keeps only
                    // nodes whose second underscore segment is "2".
                    var FilterResult = FilterByFileName(result, (cameraLayouindex + 1).ToString());

                    var FileAutoAdjustPageContentModel = new AutoAdjustPageContentModel();
                    FileAutoAdjustPageContentModel.CameraId = content.CamLayoutInfo.CamLayoutList[cameraLayouindex].CameraID;
                    for (int i = 0; i < pjDeviceId.Count; i++)
                    {
                        // FindIndex returns -1 for a projector ID missing from PjLayoutList, and
                        // the list indexer on the next lines then throws.
                        var PjLayoutIndex = content.PjLayoutInfo.PjLayoutList.FindIndex(item => item.ObjId == pjDeviceId[i]);
                        int devideIndex = i % content.PjLayoutInfo.PjLayoutNumS;
                        // Cleared before the sub-device loop so the layout only carries the ratios
                        // found in this read.
                        content.PjLayoutInfo.PjLayoutList[PjLayoutIndex].PjDeviceResultList.Clear();
                        for (int j = 0; j < content.PjLayoutInfo.PjLayoutNumS; j++)
                        {
                            // Sub-devices are numbered flat across layouts: with PjLayoutNumS = 2,
                            // layout index 3 and j = 1, the node looked up is number 7 for this
                            // camera.
                            var resultNode = GetResultNode(cameraLayouindex + 1, PjLayoutIndex * content.PjLayoutInfo.PjLayoutNumS + j, FilterResult);
                            if (resultNode != null)
                            {
                                var cameraInfoArea = new CameraInfoArea();
                                cameraInfoArea.ContentOutlineObjId = content.ObjId;
                                cameraInfoArea.AreaTitle = content.ObjName;
                                cameraInfoArea.CameraID = content.CamLayoutInfo.CamLayoutList[cameraLayouindex].CameraID;
                                // Looks up the first layout whose ObjId equals that of the layout
                                // at PjLayoutIndex, so the try block throws only when that lookup
                                // comes back null.
                                var obj = content.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(content.PjLayoutInfo.PjLayoutList[PjLayoutIndex].ObjId));
                                try
                                {
                                    if (obj == null)
                                    {
                                        throw new InvalidOperationException("AutoAdjustHelp.cs ShowDetectGridResult obj is null");
                                    }
                                    // DevicseID is indexed by sub-device number j, so each layout
                                    // must hold at least PjLayoutNumS device IDs.
                                    cameraInfoArea.PjObjID = obj.DevicseID[j];

                                    if (blackLevelInfo == null)
                                    {
                                        // Without black-level data the plain diff image is shown,
                                        // with it the warped one: camera index 1 and flat number 7
                                        // give <folder>\testK\Cam002\white_diff7.bmp or
                                        // white_diff_warped7.bmp.
                                        cameraInfoArea.ResultImagePath = workspaceTargetPath + @"\testK\Cam00" + (cameraLayouindex + 1) + @"\" + $"white_diff{PjLayoutIndex * content.PjLayoutInfo.PjLayoutNumS + j}.bmp";
                                    }
                                    else if (blackLevelInfo != null)
                                    {
                                        cameraInfoArea.ResultImagePath = workspaceTargetPath + @"\testK\Cam00" + (cameraLayouindex + 1) + @"\" + $"white_diff_warped{PjLayoutIndex * content.PjLayoutInfo.PjLayoutNumS + j}.bmp";
                                    }
                                    cameraInfoArea.PlantNames = GetBaseObjectNameForResult(obj.DevicseID[j]);
                                    // The cast truncates the ratio, so 87.9 becomes 87.
                                    cameraInfoArea.Progress = (int)resultNode.effective_point_ratio;
                                    cameraInfoArea.CvsFilePath = workspaceTargetPath + @"\" + resultNode.file_name;
                                    // Loads the valid check points from the node's CSV file; a
                                    // missing or unreadable file yields an empty or partial list
                                    // rather than an exception.
                                    cameraInfoArea.CsvValidPoint = ShowCheckPoint(cameraInfoArea.CvsFilePath);
                                    cameraInfoArea.PjLayoutIndex = PjLayoutIndex * content.PjLayoutInfo.PjLayoutNumS + j;
                                    var tempFilter = content.CamLayoutInfo.CamLayoutList[cameraLayouindex].PjObjectFilterList.FirstOrDefault(item => item.PjObjId.Equals(obj.DevicseID[j]));
                                    // A sub-device with no filter entry on this camera is shown as
                                    // not activated.
                                    if (tempFilter == null)
                                    {
                                        cameraInfoArea.IsActivateChecked = false;
                                    }
                                    else
                                    {
                                        cameraInfoArea.IsActivateChecked = tempFilter.FilterEnable;
                                    }

                                    FileAutoAdjustPageContentModel.CameraInfoAreas.Add(cameraInfoArea);

                                    // The truncated ratio is also stored on the layout so other
                                    // code reading PjDeviceResultList sees the same value as the
                                    // page.
                                    PjDeviceResult pjDeviceResult = new PjDeviceResult();
                                    pjDeviceResult._effectivePointRatio = cameraInfoArea.Progress;
                                    content.PjLayoutInfo.PjLayoutList[PjLayoutIndex].PjDeviceResultList.Add(pjDeviceResult);
                                }
                                catch (InvalidOperationException ex)
                                {
                                    // Only this sub-device is skipped on an
                                    // InvalidOperationException; the loop carries on with the next
                                    // one.
                                    LogUtils.Error(ex);
                                }
                            }

                        }
                    }

                    var camera = (CameraObject)MasterDataManager.Default.GetObject(content.CamLayoutInfo.CamLayoutList[cameraLayouindex].CameraID);
                    // Time is filled with the camera's object name from master data.
                    FileAutoAdjustPageContentModel.Time = camera.ObjName;
                    // The model is added even when no nodes matched, so the page can show an empty
                    // entry for the camera.
                    _AutoAdjustPageContentModel.Add(FileAutoAdjustPageContentModel);
                }
            }
            return _AutoAdjustPageContentModel;
        }

        /// <summary>
        /// 在Live中切換一行一列時使用
        /// </summary>
        /// <param name="cameraID"></param>
        /// <param name="_cameraInfoOutPutResults"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public ObservableCollection<AutoAdjustPageContentModel> ShowDetectGridResult(string cameraID, ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults, int index = -1)
        {
            var _AutoAdjustPageContentModel = _cameraInfoOutPutResults;
            ContentsOutlineObject content = null;
            List<string> pjDeviceId = null;
            int cameraLayouindex = 0;

            //Find Control Area of CameraID
            var contentareaList = IIAController.Controller.MasterDataManager.Default.ContentAreaList(false);
            foreach (var contentArea in contentareaList)
            {
                // The inner break stops at the first matching camera layout and the check below
                // ends the outer loop, so the first content area holding the ID wins.
                for (int k = 0; k < contentArea.CamLayoutInfo.CamLayoutList.Count; k++)
                {
                    if (contentArea.CamLayoutInfo.CamLayoutList[k].CameraID == cameraID)
                    {
                        content = contentArea;
                        pjDeviceId = contentArea.CamLayoutInfo.CamLayoutList[k].PjObjIdList;
                        cameraLayouindex = k;
                        break;
                    }
                }
                if (content != null)
                {
                    break;
                }
            }

            // If no content area holds the camera, or the file is missing, the collection comes
            // back unchanged.
            if (contentareaList != null && pjDeviceId != null && content != null)
            {
                var workspaceTargetPath = ProjectManager.GetInstance().GetWorkspace();
                workspaceTargetPath += $@"\{content?.ObjId}";
                var checkpathPath = workspaceTargetPath + $@"\checkpoint.json";
                CheckPointResult checkpoint = null;
                if (File.Exists(checkpathPath))
                {
                    checkpoint = JsonConvert.DeserializeObject<CheckPointResult>(File.ReadAllText(checkpathPath));
                }

                var IndexH = content.PjLayoutInfo.PjLayoutNumH;
                var IndexV = content.PjLayoutInfo.PjLayoutNumV;
                if (checkpoint != null)
                {
                    FMPIsNotFoundCommon = checkpoint.not_found_common;
                    List<CheckPointResult.ResultNode> result = checkpoint.result;
                    var FilterResult = FilterByFileName(result, (cameraLayouindex + 1).ToString());
                    var FileAutoAdjustPageContentModel = new AutoAdjustPageContentModel();
                    FileAutoAdjustPageContentModel.CameraId = content.CamLayoutInfo.CamLayoutList[cameraLayouindex].CameraID;
                    for (int i = 0; i < pjDeviceId.Count; i++)
                    {
                        var PjLayoutIndex = content.PjLayoutInfo.PjLayoutList.FindIndex(item => item.ObjId == pjDeviceId[i]);
                        int devideIndex = i % content.PjLayoutInfo.PjLayoutNumS;
                        content.PjLayoutInfo.PjLayoutList[PjLayoutIndex].PjDeviceResultList.Clear();
                        for (int j = 0; j < content.PjLayoutInfo.PjLayoutNumS; j++)
                        {
                            var resultNode = GetResultNode(cameraLayouindex + 1, PjLayoutIndex * content.PjLayoutInfo.PjLayoutNumS + j, FilterResult);
                            if (resultNode != null)
                            {
                                var cameraInfoArea = new CameraInfoArea();
                                cameraInfoArea.ContentOutlineObjId = content.ObjId;
                                cameraInfoArea.AreaTitle = content.ObjName;
                                cameraInfoArea.CameraID = content.CamLayoutInfo.CamLayoutList[cameraLayouindex].CameraID;
                                var obj = content.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(content.PjLayoutInfo.PjLayoutList[PjLayoutIndex].ObjId));
                                try
                                {
                                    if (obj == null)
                                    {
                                        throw new InvalidOperationException("AutoAdjustHelp.cs ShowDetectGridResult obj is null");
                                    }
                                    cameraInfoArea.PjObjID = obj.DevicseID[j];
                                    // This variant always shows the plain white_diff image, never
                                    // the warped one.
                                    cameraInfoArea.ResultImagePath = workspaceTargetPath + @"\testK\Cam00" + (cameraLayouindex + 1) + @"\" + $"white_diff{PjLayoutIndex * content.PjLayoutInfo.PjLayoutNumS + j}.bmp";
                                    cameraInfoArea.PlantNames = GetBaseObjectNameForResult(obj.DevicseID[j]);
                                    cameraInfoArea.Progress = (int)resultNode.effective_point_ratio;
                                    cameraInfoArea.CvsFilePath = workspaceTargetPath + @"\" + resultNode.file_name;
                                    cameraInfoArea.CsvValidPoint = ShowCheckPoint(cameraInfoArea.CvsFilePath);
                                    cameraInfoArea.PjLayoutIndex = PjLayoutIndex * content.PjLayoutInfo.PjLayoutNumS + j;
                                    // Same rule as the other overload: a missing filter entry
                                    // reads as not activated.
                                    cameraInfoArea.IsActivateChecked = content.CamLayoutInfo.CamLayoutList[cameraLayouindex].PjObjectFilterList.FirstOrDefault(item => item.PjObjId.Equals(obj.DevicseID[j]))?.FilterEnable ?? false;
                                    FileAutoAdjustPageContentModel.CameraInfoAreas.Add(cameraInfoArea);
                                    PjDeviceResult pjDeviceResult = new PjDeviceResult();
                                    pjDeviceResult._effectivePointRatio = cameraInfoArea.Progress;
                                    content.PjLayoutInfo.PjLayoutList[PjLayoutIndex].PjDeviceResultList.Add(pjDeviceResult);
                                }
                                catch (InvalidOperationException ex)
                                {
                                    LogUtils.Error(ex);
                                }
                            }
                        }
                    }
                    var camera = (CameraObject)MasterDataManager.Default.GetObject(content.CamLayoutInfo.CamLayoutList[cameraLayouindex].CameraID);
                    FileAutoAdjustPageContentModel.Time = camera.ObjName;
                    // -1 appends; any other value is passed to Insert and must lie between 0 and
                    // the collection's count.
                    if (index == -1)
                    {
                        _AutoAdjustPageContentModel.Add(FileAutoAdjustPageContentModel);
                    }
                    else
                    {
                        _AutoAdjustPageContentModel.Insert(index, FileAutoAdjustPageContentModel);
                    }
                }
            }
            return _AutoAdjustPageContentModel;
        }

        /// <summary>
        /// Builds one model for the output at layout index outputindex, with an area per camera
        /// whose result node for that output is valid. When IsShow is false every camera is
        /// considered. With IsShow true only cameras whose grid detection is done are used, and a
        /// cameralayoutindex other than -1 narrows that to the one camera. The model's common-area
        /// status combines all matched nodes.
        /// </summary>
        public ObservableCollection<AutoAdjustPageContentModel> FMPShowDetectGridResult(int outputindex, ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults, ContentsOutlineObject contents, BlackLevelInfo blackLevelInfo = null, bool IsShow = false, int cameralayoutindex = -1)
        {
            var _AutoAdjustPageContentModel = _cameraInfoOutPutResults;
            var content = contents;
            var pjDeviceId = new List<string>();
            // Despite its name this list holds camera IDs, one per camera layout, so the loop
            // below runs once per camera.
            pjDeviceId = content.CamLayoutInfo.CamLayoutList.Select(obj => obj.CameraID).ToList();
            int i = outputindex;
            if (pjDeviceId != null)
            {
                var workspaceTargetPath = ProjectManager.GetInstance().GetWorkspace();
                workspaceTargetPath += $@"\{content.ObjId}";
                var checkpathPath = workspaceTargetPath + $@"\checkpoint.json";
                CheckPointResult checkpoint = null;
                if (File.Exists(checkpathPath))
                {
                    checkpoint = JsonConvert.DeserializeObject<CheckPointResult>(File.ReadAllText(checkpathPath));
                }

                var IndexH = content.PjLayoutInfo.PjLayoutNumH;
                var IndexV = content.PjLayoutInfo.PjLayoutNumV;
                if (checkpoint != null)
                {
                    FMPIsNotFoundCommon = checkpoint.not_found_common;
                    List<CheckPointResult.ResultNode> result = checkpoint.result;
                    // Output-based filtering matches the third file-name segment, so outputindex 4
                    // keeps nodes whose third segment is "4.csv".
                    var FilterResult = FMPFilterByFileName(result, (i).ToString());
                    var FMPAutoAdjustPageContentModel = new AutoAdjustPageContentModel();
                    int CommonValid = 0;
                    for (int j = 0; j < pjDeviceId.Count; j++)
                    {
                        // Camera numbers are 1-based in file names and image folders, so j = 0
                        // looks up camera 1.
                        var cameraLayouindex = j + 1;
                        if (IsShow && cameralayoutindex == -1)
                        {
                            if (!content.CamLayoutInfo.CamLayoutList[j].IsDetectGridDone)
                            {
                                continue;
                            }
                        }
                        else if (IsShow && cameralayoutindex != -1)
                        {
                            // With a chosen camera, every other camera and an undetected chosen
                            // camera are skipped.
                            if (!content.CamLayoutInfo.CamLayoutList[j].IsDetectGridDone || j != cameralayoutindex)
                            {
                                continue;
                            }
                        }
                        var PjLayoutIndex = i;
                        // The clear runs on every camera iteration, so the layout's result list
                        // ends holding at most the entry added for the last camera processed.
                        content.PjLayoutInfo.PjLayoutList[PjLayoutIndex].PjDeviceResultList.Clear();
                        var resultNode = GetResultNode(cameraLayouindex, PjLayoutIndex, FilterResult);
                        if (resultNode != null)
                        {
                            // Nodes flagged invalid are left out, so they add neither an area nor
                            // a common-area status.
                            if (resultNode.is_valid)
                            {
                                var cameraInfoArea = new CameraInfoArea();
                                cameraInfoArea.ContentOutlineObjId = content.ObjId;
                                cameraInfoArea.AreaTitle = content.ObjName;
                                cameraInfoArea.CameraID = content.CamLayoutInfo.CamLayoutList[j].CameraID;
                                var obj = content.PjLayoutInfo.PjLayoutList[PjLayoutIndex];
                                cameraInfoArea.PjObjID = obj.DevicseID[0];
                                // The model's CameraId is the output's first device ID, the same
                                // for every camera.
                                FMPAutoAdjustPageContentModel.CameraId = obj.DevicseID[0];
                                if (blackLevelInfo == null)
                                {
                                    cameraInfoArea.ResultImagePath = workspaceTargetPath + @"\testK\Cam00" + cameraLayouindex + @"\" + $"white_diff{PjLayoutIndex}.bmp";
                                }
                                else if (blackLevelInfo != null)
                                {
                                    cameraInfoArea.ResultImagePath = workspaceTargetPath + @"\testK\Cam00" + cameraLayouindex + @"\" + $"white_diff_warped{PjLayoutIndex}.bmp";
                                }
                                var camera = (CameraObject)MasterDataManager.Default.GetObject(content.CamLayoutInfo.CamLayoutList[j].CameraID);
                                cameraInfoArea.PlantNames = camera.ObjName;
                                // Status 1 takes precedence over 2: nodes reporting 2, 1 and 2
                                // leave CommonValid at 1, while nodes reporting only 2 leave it at
                                // 2.
                                if (resultNode.common_valid == 1)
                                {
                                    CommonValid = 1;
                                }
                                else if (resultNode.common_valid == 2)
                                {
                                    if (CommonValid != 1) CommonValid = 2;
                                }
                                cameraInfoArea.Progress = (int)resultNode.effective_point_ratio;
                                cameraInfoArea.CvsFilePath = workspaceTargetPath + @"\" + resultNode.file_name;
                                cameraInfoArea.CsvValidPoint = ShowCheckPoint(cameraInfoArea.CvsFilePath);
                                cameraInfoArea.PjLayoutIndex = PjLayoutIndex;
                                var tempFilter = content.CamLayoutInfo.CamLayoutList[j].PjObjectFilterList.FirstOrDefault(item => item.PjObjId.Equals(obj.DevicseID[0]));
                                if (tempFilter == null)
                                {
                                    cameraInfoArea.IsActivateChecked = false;
                                }
                                else
                                {
                                    cameraInfoArea.IsActivateChecked = tempFilter.FilterEnable;
                                }
                                FMPAutoAdjustPageContentModel.CameraInfoAreas.Add(cameraInfoArea);

                                PjDeviceResult pjDeviceResult = new PjDeviceResult();
                                pjDeviceResult._effectivePointRatio = cameraInfoArea.Progress;
                                content.PjLayoutInfo.PjLayoutList[PjLayoutIndex].PjDeviceResultList.Add(pjDeviceResult);
                            }
                        }
                    }
                    // 1 maps to the insufficient-common-area message, 2 to the sufficient one, and
                    // anything else clears the message.
                    if (CommonValid == 1)
                    {
                        FMPAutoAdjustPageContentModel.CommonValid = 1;
                        FMPAutoAdjustPageContentModel.FMPCommonValidMessage = LanguageUtils.GetLanguageText("O_CA_MC_InsufficientDetectResult_CommonArea");

                    }
                    else if (CommonValid == 2)
                    {
                        FMPAutoAdjustPageContentModel.CommonValid = 2;
                        FMPAutoAdjustPageContentModel.FMPCommonValidMessage = LanguageUtils.GetLanguageText("O_CA_MC_SufficientDetectResult_CommonArea");
                    }
                    else
                    {
                        FMPAutoAdjustPageContentModel.CommonValid = 0;
                        FMPAutoAdjustPageContentModel.FMPCommonValidMessage = string.Empty;
                    }
                    var fmpObject = content.PjLayoutInfo.PjLayoutList[i];
                    // Time holds the output's display name, built from its parent FmpObject and
                    // its own name, or empty when they cannot be found.
                    FMPAutoAdjustPageContentModel.Time = GetFMPObjectNameForResult(fmpObject.DevicseID[0]);
                    _AutoAdjustPageContentModel.Add(FMPAutoAdjustPageContentModel);
                }
            }
            return _AutoAdjustPageContentModel;
        }

        /// <summary>
        /// 在Live中切換富士設備時使用
        /// </summary>
        /// <param name="ouputid"></param>
        /// <param name="_cameraInfoOutPutResults"></param>
        /// <param name="contents"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public ObservableCollection<AutoAdjustPageContentModel> FMPShowDetectGridResult(string ouputid, ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults, ContentsOutlineObject contents, int index = -1)
        {
            var _AutoAdjustPageContentModel = _cameraInfoOutPutResults;
            var content = contents;
            var pjObjId = ouputid;
            // fmpIndex is the position of the first layout whose first device ID matches, or -1
            // when none does.
            int fmpIndex = content.PjLayoutInfo.PjLayoutList.Select((item, i) => new { item, i })
                         .FirstOrDefault(x => x.item.DevicseID[0].ToString() == pjObjId)?.i ?? -1; ;

            var pjDeviceId = new List<string>();
            pjDeviceId = content.CamLayoutInfo.CamLayoutList.Select(obj => obj.CameraID).ToList();

            // An empty ID returns the collection unchanged; a non-empty ID with no matching layout
            // leaves fmpIndex at -1, which turns the filter key into "-1.csv" and makes the layout
            // indexer below throw.
            if (!string.IsNullOrEmpty(pjObjId))
            {
                var workspaceTargetPath = ProjectManager.GetInstance().GetWorkspace();
                workspaceTargetPath += $@"\{content.ObjId}";
                var checkpathPath = workspaceTargetPath + $@"\checkpoint.json";
                CheckPointResult checkpoint = null;
                if (File.Exists(checkpathPath))
                {
                    checkpoint = JsonConvert.DeserializeObject<CheckPointResult>(File.ReadAllText(checkpathPath));
                }

                var IndexH = content.PjLayoutInfo.PjLayoutNumH;
                var IndexV = content.PjLayoutInfo.PjLayoutNumV;
                if (checkpoint != null)
                {
                    FMPIsNotFoundCommon = checkpoint.not_found_common;
                    List<CheckPointResult.ResultNode> result = checkpoint.result;
                    // Same third-segment filter as the index overload, keyed by the found layout
                    // position.
                    var FilterResult = FMPFilterByFileName(result, (fmpIndex).ToString());
                    var FMPAutoAdjustPageContentModel = new AutoAdjustPageContentModel();
                    for (int i = 0; i < pjDeviceId.Count; i++)
                    {
                        var cameraLayouindex = i + 1;
                        var PjLayoutIndex = fmpIndex;
                        // As in the index overload, clearing on each camera iteration leaves the
                        // layout's result list with at most the last camera's entry.
                        content.PjLayoutInfo.PjLayoutList[PjLayoutIndex].PjDeviceResultList.Clear();
                        var resultNode = GetResultNode(cameraLayouindex, PjLayoutIndex, FilterResult);
                        if (resultNode != null && resultNode.is_valid)
                        {
                            var cameraInfoArea = new CameraInfoArea();
                            cameraInfoArea.ContentOutlineObjId = content.ObjId;
                            cameraInfoArea.AreaTitle = content.ObjName;
                            cameraInfoArea.CameraID = content.CamLayoutInfo.CamLayoutList[i].CameraID;
                            var obj = content.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(content.PjLayoutInfo.PjLayoutList[PjLayoutIndex].ObjId));
                            try
                            {
                                if (obj == null)
                                {
                                    throw new InvalidOperationException("AutoAdjustHelp.cs FMPShowDetectGridResult obj is null");
                                }
                                cameraInfoArea.PjObjID = obj.DevicseID[0];
                                cameraInfoArea.ResultImagePath = workspaceTargetPath + @"\testK\Cam00" + cameraLayouindex + @"\" + $"white_diff{PjLayoutIndex}.bmp";
                                var camera = (CameraObject)MasterDataManager.Default.GetObject(content.CamLayoutInfo.CamLayoutList[i].CameraID);
                                cameraInfoArea.PlantNames = camera.ObjName;
                                FMPAutoAdjustPageContentModel.CameraId = obj.DevicseID[0];
                                // Each valid node overwrites the model's common-area status and
                                // message, so the last camera with a valid node decides them,
                                // unlike the precedence rule in the index overload.
                                FMPAutoAdjustPageContentModel.CommonValid = resultNode.common_valid;
                                if (resultNode.common_valid == 1)
                                {
                                    FMPAutoAdjustPageContentModel.FMPCommonValidMessage = LanguageUtils.GetLanguageText("O_CA_MC_InsufficientDetectResult_CommonArea");
                                }
                                else if (resultNode.common_valid == 2)
                                {
                                    FMPAutoAdjustPageContentModel.FMPCommonValidMessage = LanguageUtils.GetLanguageText("O_CA_MC_SufficientDetectResult_CommonArea");
                                }
                                else
                                {
                                    FMPAutoAdjustPageContentModel.FMPCommonValidMessage = string.Empty;
                                }

                                cameraInfoArea.Progress = (int)resultNode.effective_point_ratio;
                                cameraInfoArea.CvsFilePath = workspaceTargetPath + @"\" + resultNode.file_name;
                                cameraInfoArea.CsvValidPoint = ShowCheckPoint(cameraInfoArea.CvsFilePath);
                                cameraInfoArea.PjLayoutIndex = PjLayoutIndex;
                                // A missing filter entry reads as not activated.
                                cameraInfoArea.IsActivateChecked = content.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.FirstOrDefault(item => item.PjObjId.Equals(obj.DevicseID[0]))?.FilterEnable ?? false;

                                FMPAutoAdjustPageContentModel.CameraInfoAreas.Add(cameraInfoArea);
                                PjDeviceResult pjDeviceResult = new PjDeviceResult();
                                pjDeviceResult._effectivePointRatio = cameraInfoArea.Progress;
                                content.PjLayoutInfo.PjLayoutList[PjLayoutIndex].PjDeviceResultList.Add(pjDeviceResult);
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    }

                    var fmpObject = content.PjLayoutInfo.PjLayoutList[fmpIndex];
                    FMPAutoAdjustPageContentModel.Time = GetFMPObjectNameForResult(fmpObject.DevicseID[0]);
                    // -1 appends; any other value must be a valid insert position for the
                    // collection.
                    if (index == -1)
                    {
                        _AutoAdjustPageContentModel.Add(FMPAutoAdjustPageContentModel);
                    }
                    else
                    {
                        _AutoAdjustPageContentModel.Insert(index, FMPAutoAdjustPageContentModel);
                    }

                }
            }
            return _AutoAdjustPageContentModel;
        }

        /// <summary>
        /// Reads valid check points from a CSV file: each row whose valid-marker column equals the
        /// configured marker contributes a point, provided both coordinates parse as doubles. A
        /// missing file gives an empty collection.
        /// </summary>
        private ObservableCollection<System.Windows.Point> ShowCheckPoint(string path)
        {

            var CheckPoints = new ObservableCollection<System.Windows.Point>();
            try
            {
                if(File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path).GetTrimValue())
                    {
                        // Columns are split on commas with no quote handling, so each field's
                        // position must match the CommonConst column indexes.
                        string[] value = line.Split(",");
                        if (value[LorviZa.Common.CommonConst.READ_CSV_VALID_POINT_COLUMN].Equals(LorviZa.Common.CommonConst.READ_CSV_IS_VALID_POINT))
                        {
                            bool isX = double.TryParse(value[LorviZa.Common.CommonConst.READ_CSV_VALID_POINT_X], out var x);
                            // A row with an unparseable X or Y is skipped without stopping the
                            // read.
                            if (double.TryParse(value[LorviZa.Common.CommonConst.READ_CSV_VALID_POINT_Y], out var y) && isX)
                            {
                                CheckPoints.Add(new System.Windows.Point(x, y));
                            }
                        }


                    }
                }
                return CheckPoints;
            }
            catch
            {
                // Any exception, such as a row with too few columns, returns the points collected
                // up to that row, since the same collection is returned from both paths.
                return CheckPoints;
            }

        }

        /// <summary>
        /// 檢查是否有偵測率小於10％
        /// </summary>
        /// <param name="FilterResult">過濾EdgeID的結果</param>
        /// <returns></returns>
        private bool CheckedDetectionRate(List<CheckPointResult.ResultNode> FilterResult)
        {
            // Starts the minimum at 999 so that with no valid nodes the check returns false.
            bool smallTen = false;
            double ratioMin = 999;
            foreach (var result in FilterResult)
            {
                //為true表示偵測到比例>0
                if (result.is_valid)
                {
                    if (ratioMin > result.effective_point_ratio)
                    {
                        ratioMin = result.effective_point_ratio;
                    }
                }
            }
            // Example: valid nodes with ratios 45 and 8 give a minimum of 8, so the result is
            // true; a single valid node at 10 gives false.
            if (ratioMin < 10)
            {
                smallTen = true;
            }
            return smallTen;
        }

        /// <summary>
        /// Returns true when no node has a ratio above 0, which includes an empty list.
        /// </summary>
        private bool CheckedDetectionRate0(List<CheckPointResult.ResultNode> FilterResult)
        {
            bool rateResult = false;
            //有沒有大於0的項目
            if (FilterResult.Count(item => item.effective_point_ratio > 0) == 0)
            {
                rateResult = true;
            }
            return rateResult;
        }
        
        //從Master data中取得Light Modulator名稱
        private string GetBaseObjectNameForResult(string outputId)
        {
            // Expects the ID to exist in master data, since ObjName is read directly from the
            // returned object.
            return MasterDataManager.Default.GetObject(outputId).ObjName;
        }

        /// <summary>
        /// Returns the parent FmpObject's name and the object's own name joined by two spaces, or
        /// an empty string when the object is not found or its parent is not an FmpObject.
        /// </summary>
        private string GetFMPObjectNameForResult(string outputId)
        {
            string lightModulatorName = @"";
            var baseObject = MasterDataManager.Default.GetObject(outputId);
            if (baseObject != null)
            {
                var fmpObject = MasterDataManager.Default.GetObject(baseObject.ParentId) as FmpObject;
                try
                {
                    if (fmpObject == null)
                    {
                        DebugInfo.GetLocation();
                        // Thrown only to reach the log call below; the caller still gets the empty
                        // name.
                        throw new InvalidOperationException(DebugInfo.FormatMessage("fmpObject is null"));
                    }
                    lightModulatorName = $@"{fmpObject.ObjName}" + @"  " + $@"{baseObject.ObjName}";
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }

            return lightModulatorName;
        }
        #endregion

        #region Equal的project
        //文件名稱格式是camera Index middle porjector Index right porjector Index
        public List<CheckPointResult.ResultNode> FilterByFileName(List<CheckPointResult.ResultNode> result, string cameraNum)
        {
            // Keeps nodes whose second underscore segment equals cameraNum exactly, so "2" does
            // not match "02"; nodes with no file name or no underscore are dropped.
            return result.Where(r =>
            {
                bool equal = false;
                if (!string.IsNullOrEmpty(r.file_name))
                {
                    var array = r.file_name.Split('_');
                    if (array.Length >= 2)
                    {
                        equal = array[1] == cameraNum;
                    }
                }
                return equal;
            }).ToList();
        }

        /// <summary>
        /// 文件名稱格式是camera Index middle porjector Index right porjector Index(middle porjector Index == right porjector Index)
        /// </summary>
        /// <param name="result"></param>
        /// <param name="outputNum"></param>
        /// <returns></returns>
        public List<CheckPointResult.ResultNode> FMPFilterByFileName(List<CheckPointResult.ResultNode> result, string outputNum)
        {
            // Output numbers sit in the last segment with the extension attached, so "3" is
            // compared as "3.csv".
            outputNum += ".csv";
            return result.Where(r =>
            {
                bool equal = false;
                if (!string.IsNullOrEmpty(r.file_name))
                {
                    var array = r.file_name.Split('_');
                    if (array.Length >= 3)
                    {
                        equal = array[2] == outputNum;
                    }
                }
                return equal;
            }).ToList();
        }

        /// <summary>
        /// Returns the first node whose file name has exactly three underscore segments ending in
        /// ".csv", whose second segment equals cameraNum and whose third, with ".csv" removed,
        /// equals pjNum, or null if none does. Example: a name like x_2_7.csv matches cameraNum 2
        /// and pjNum 7.
        /// </summary>
        public CheckPointResult.ResultNode GetResultNode(int cameraNum, int pjNum, List<CheckPointResult.ResultNode> FilterResult)
        {
            return FilterResult.FirstOrDefault(r =>
            {
                var numbers = r.file_name.Split('_');
                //當分開後的length等於沒有碰到EdgeBlending的角落
                if (numbers.Length == 3 && numbers[2].EndsWith(".csv"))
                {
                    // int.Parse throws on a non-numeric segment, so every three-segment name
                    // ending in .csv must carry numbers in both positions.
                    int pj = int.Parse(numbers[1]);
                    int cam = int.Parse(numbers[2].Replace(".csv", ""));
                    return pj == cameraNum && cam == pjNum;
                }
                return false;
            });
        }

        #region Temp Solution
        /// <summary>
        /// Sends SetStatusEnable(false) to every projector device of every layout in parallel and
        /// blocks the caller until all have finished. Devices with no controller are skipped by the
        /// null check. The call takes roughly the slowest controller call plus the 500 ms pause,
        /// and if any task throws, WaitAll raises an AggregateException.
        /// </summary>
        public static void SetContentAreaProjectorOSD2Off(ContentsOutlineObject contentArea)
        {
            List<Task> allTasks = new List<Task>();
            for (int layoutIndex = 0; layoutIndex < contentArea.PjLayoutInfo.PjLayoutList.Count; layoutIndex++)
            {
                for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList[layoutIndex].DevicseID.Count; i++)
                {
                    // projectId is declared inside the loop, so each task captures its own device
                    // ID.
                    var projectId = contentArea.PjLayoutInfo.PjLayoutList[layoutIndex].DevicseID[i];
                    allTasks.Add(Task.Run(() =>
                    {
                        var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectId);
                        controller?.SetStatusEnable(false);
                        //Waring Block Thread
                        Thread.Sleep(500);
                    }));
                }
            }
            // Blocks the calling thread, so calling this on the UI thread freezes the UI for at
            // least the 500 ms each task sleeps.
            Task.WaitAll(allTasks.ToArray());
        }
        #endregion
        #endregion


    }
}
