/*
 * Runs on-site grid detection for the camera identified by ObjectId, shows the checkpoint results,
 * and lets the user set per-projector-layout filters that trigger detection again from saved
 * images. StartDetection clears all filters, runs camera-based detection inside a progress dialog,
 * and on success marks the first camera layout as detected. FilterChecked and FilterOption instead
 * run image-based detection for one layout index, then the checkpoint evaluation.
 * ShowDetectGridResult rebuilds the bound result collection from checkpoint.json in the content
 * area's workspace folder and writes each effective point ratio back into the projector layouts.
 * Each detection path turns IsColorModeChecked into a gray code: 0 for color, 1 otherwise.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Extensions;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages.Camera;
using LorviZa.Views.Windows;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Camera
{
    public partial class AutoAdjustPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// One controller instance serves every detection command, so the cancel request from
        /// StartDetection reaches the same object that started the run.
        /// </summary>
        private AutoGeoEdgeblendingController _autoGeoBlendController = new AutoGeoEdgeblendingController();

        /// <summary>
        /// Bound result list; ShowDetectGridResult clears it and adds at most one model, holding
        /// one area per checkpoint result node.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults = new ObservableCollection<AutoAdjustPageContentModel>();

        /// <summary>
        /// True selects color mode, which every detection call passes as gray code 0; false passes
        /// 1.
        /// </summary>
        [ObservableProperty]
        private bool _isColorModeChecked = true;

        public AutoAdjustPageViewModel()
        {
            MasterDataManager.Default.GetObject(ObjectId);
            // IsInit is set and cleared back to back, so it is false once construction ends.
            IsInit = true;
            IsInit = false;
        }

        /// <summary>
        /// Refreshes the results only when detection already finished for the content area
        /// containing this camera.
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            base.UpdateShowData(strObjId);
            ContentsOutlineObject contentArea = MasterDataManager.Default.GetContentAreasByCameraId(strObjId);
            if (contentArea != null)
            {
                // Only the first camera layout's flag is read, the same entry StartDetection sets,
                // so CamLayoutList must not be empty.
                bool isGridDone = contentArea.CamLayoutInfo.CamLayoutList[0].IsDetectGridDone;
                if (isGridDone)
                {
                    ShowDetectGridResult();
                }
            }
        }

        /// <summary>
        /// Stores the checkbox state as FilterEnable on the projector layout at PjLayoutIndex, then
        /// reruns detection from images for that layout and rebuilds the results.
        /// </summary>
        [RelayCommand]
        private void FilterChecked(object obj)
        {
            try
            {
                CameraInfoArea cameraArea = obj as CameraInfoArea;
                if (cameraArea == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("cameraArea is null"));
                }

                ContentsOutlineObject contentArea = MasterDataManager.Default.GetObject(cameraArea.ContentOutlineObjId) as ContentsOutlineObject;

                // The inner try only logs a missing content area, so detection below still runs in
                // that case; a null argument instead reaches the outer catch and skips detection.
                try
                {
                    if (contentArea == null)
                    {
                        throw new InvalidOperationException("AutoAdjustPageViewModel.cs FilterChecked contentArea is null");
                    }

                    if (cameraArea.IsActivateChecked)
                    {
                        contentArea.PjLayoutInfo.PjLayoutList[cameraArea.PjLayoutIndex].FilterEnable = true;
                    }
                    else
                    {
                        contentArea.PjLayoutInfo.PjLayoutList[cameraArea.PjLayoutIndex].FilterEnable = false;
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }

                ProgressBarWindow.ShowDialog(null, () =>
                {
                    int grayCode = 1;
                    if (IsColorModeChecked)
                    {
                        grayCode = 0;
                    }
                    // A non-zero detection result skips the checkpoint step and keeps that code,
                    // which leads to the error dialog below.
                    int result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithImage( ObjectId, grayCode, cameraArea.PjLayoutIndex);

                    if (result == 0)
                    {
                        result = _autoGeoBlendController.ExecuteCheckPointDataOnsite( ObjectId);
                    }

                    // The result handling touches a bound collection and shows dialogs, so it is
                    // marshalled to the UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (result == 0)
                        {
                            ShowDetectGridResult();
                            // On success other view models are told, with this camera's id, to
                            // refresh the camera status.
                            WeakReferenceMessenger.Default.Send(ObjectId, MessageToken.UpdateCameraStatus);
                        }
                        else
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode, "", "");
                        }
                    });
                }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), false, LanguageUtils.GetLanguageText("GL_Abort"));
            }
            catch (InvalidOperationException ex)
            {
                // Continue/End ボタン表示
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The dialog returns a nullable bool: false (End) shuts the application down,
                    // while true or null lets it continue.
                    var result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (result != null)
                    {
                        if(result == false)
                            Application.Current.Shutdown();
                    }
                });
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// Opens the filter option window modally in Onsite mode; only a ButtonResult of 1 reruns
        /// image-based detection for the chosen layout.
        /// </summary>
        [RelayCommand]
        public void FilterOption(object obj)
        {
            // Declared outside the try so the validated value is still usable after the catch has
            // returned early for a null argument.
            CameraInfoArea cameraArea = null;
            try
            {
                cameraArea = obj as CameraInfoArea;
                if (cameraArea == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("cameraArea is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            FilterOptionPage filterOptionPage = new FilterOptionPage(cameraArea);
            filterOptionPage.FilterOptionType = FilterOptionPageViewModel.FilterOptionTypes.Onsite;

            // Owning the dialog by the main window keeps it modal over the whole application.
            filterOptionPage.Owner = Application.Current.MainWindow;
            filterOptionPage.ShowDialog();
            if (filterOptionPage.ButtonResult == 1)
            {
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    int grayCode = 1;
                    if (IsColorModeChecked)
                    {
                        grayCode = 0;
                    }
                    int result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithImage( ObjectId, grayCode, cameraArea.PjLayoutIndex);

                    if (result == 0)
                    {
                        result = _autoGeoBlendController.ExecuteCheckPointDataOnsite( ObjectId);
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // On success this path only refreshes the results and sends no camera
                        // status message.
                        if (result == 0)
                            ShowDetectGridResult();
                        else
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode, "", "");
                        }
                    });
                }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), false, LanguageUtils.GetLanguageText("GL_Abort"));
            }
        }

        /// <summary>
        /// Opens a zoom view of the area's result image; a null argument shows the Continue/End
        /// dialog.
        /// </summary>
        [RelayCommand]
        public void Zoom(object obj)
        {
            try
            {
                var info = obj as CameraInfoArea;
                if (info == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("info is null"));
                }

                PopWindowHelper.ShowDialogWindow(new ZoomInPages(info.ResultImagePath));
            }
            catch (InvalidOperationException ex)
            {
                // Continue/End ボタン表示
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (result != null)
                    {
                        if (result == false)
                            Application.Current.Shutdown();
                    }
                });
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// Empties the filter list and disables filtering on every projector layout of the content
        /// area.
        /// </summary>
        private void ClearFilterSetting(ContentsOutlineObject contentArea)
        {
            foreach (var item in contentArea.PjLayoutInfo.PjLayoutList)
            {
                item.FilterList.Clear();
                item.FilterEnable = false;
            }
        }

        /// <summary>
        /// Runs full camera-based detection for this camera. It returns silently when no content
        /// area is found, when any projector layout lacks a non-empty first device id, or when the
        /// device update request answers "False".
        /// </summary>
        [RelayCommand]
        public void StartDetection(object obj)
        {
            ContentsOutlineObject contentArea = MasterDataManager.Default.GetContentAreasByCameraId(ObjectId);
            if (contentArea == null)
            {
                return;
            }

            if (contentArea != null)
            {
                foreach (var pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    // One layout with an empty DevicseID list, or an empty first id, is enough to
                    // abort the whole run.
                    if (pjLayout.DevicseID.Count <= 0 || string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                    {
                        return;
                    }
                }
            }

            // Asks the recipient of UpdateDeviceRequestMessage to update the devices for this
            // camera before anything runs.
            var response = WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId));
            if (response.Response.Equals("False"))
            {
                return;
            }
                        
            // Captured by the cancel callback so CancelDetectGridOnsiteWithCamera is called only
            // once, even if abort is pressed repeatedly.
            bool isCancel = false;
            // Written by the work callback and read by the completion callback.
            int result = 0;

            ProgressBarWindow.ShowDialog(null, () =>
            {
                // Filters are cleared before the new run, so filter settings made for the earlier
                // grid are dropped.
                ClearFilterSetting(contentArea);

                // The black level history is kept only when BindingStates is exactly 2; any other
                // value clears it.
                if (contentArea.BindingStates != 2)
                {
                    _autoGeoBlendController.ClearBlackLevelHistory( contentArea);
                }

                int grayCode = 1;
                if (IsColorModeChecked)
                {
                    grayCode = 0;
                }

                // The execution mode comes from the global application config rather than from
                // this page.
                result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithCamera(ObjectId, grayCode,GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.GrayCodeExecuteMode);
             
                CameraController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, ObjectId) as CameraController;
        
                // The controller is only dereferenced when this camera's device type is Lorvolin,
                // to restart its live view after detection.
                CameraObject CameraData = MasterDataManager.Default.GetObject(ObjectId) as CameraObject;
                // Live view is restarted after the run only for the Lorvolin camera type.
                if (CameraData?.CameraInfo.DeviceType == CameraTypes.Lorvolin)
                {
                    controller.StartCameraLive();
                }

            }, () =>
            {
                
                // On success it shows a confirmation, reloads the results, then marks the first
                // camera layout as detected and due for re-detection for both geometry and mask
                // before sending the status update.
                if (result == 0)
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success,
                            LanguageUtils.GetLanguageText("O_CAM_DS_Title"), LanguageUtils.GetLanguageText("O_CAM_DS_Msg"), "", "");
                    ShowDetectGridResult();

                    contentArea.CamLayoutInfo.CamLayoutList[0].IsDetectGridDone = true;
                    contentArea.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForGeo = true;
                    contentArea.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForMask = true;
                    WeakReferenceMessenger.Default.Send(ObjectId, MessageToken.UpdateCameraStatus);
                    
                }
                else
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode, "", "");
                }
            }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), true, LanguageUtils.GetLanguageText("GL_Abort"), () =>
            {
                
                // Runs when the user presses the abort button during detection.
                if (!isCancel)
                {
                    _autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
                    isCancel = true;
                }
            });
            
        }

        /// <summary>
        /// Builds a comma-separated label of outputs. Example: two ids that resolve to "Out1" under
        /// parent "FmpA" and "Out2" under "FmpB" give "FmpA - Out1, FmpB - Out2". Ids that are not
        /// FmpOutput objects are skipped, and a missing parent leaves just " - Out1".
        /// </summary>
        private string GetFmpOutputNameForResult(List<string> outputIds)
        {
            string result = "";
            foreach(var tempId in outputIds)
            {
                var tempOutput = MasterDataManager.Default.GetObject(tempId) as FmpOutput;
                if(tempOutput != null)
                {
                    var tempFpmObject = MasterDataManager.Default.GetObject(tempOutput.ParentId) as FmpObject;
                    if(!string.IsNullOrEmpty(result))
                    {
                        result += ", ";

                    }
                    result += tempFpmObject?.ObjName + " - " + tempOutput.ObjName;
                }
            }
            return result;
        }


        /// <summary>
        /// Finds the first content area with a camera layout whose CameraID equals ObjectId, then
        /// loads that area's checkpoint.json and rebuilds the result list from it.
        /// </summary>
        private void ShowDetectGridResult()
        {
            CameraInfoOutPutResults.Clear();
            var tempAllContentAreaList = MasterDataManager.Default.ContentAreaList(false);

            ContentsOutlineObject tempMyContentArea = null;
            List<string> plantOutputId = null;

            foreach (var tempContentArea in tempAllContentAreaList)
            {
                foreach (var tempCamLayout in tempContentArea.CamLayoutInfo.CamLayoutList)
                {
                    if (tempCamLayout.CameraID == ObjectId)
                    {
                        tempMyContentArea = tempContentArea;
                        plantOutputId = tempCamLayout.PjObjIdList;
                        break;
                    }
                }

                // The inner break leaves only the camera layout loop, so this check ends the outer
                // search once a match is found.
                if (tempMyContentArea != null)
                {
                    break;
                }
            }

            if (tempAllContentAreaList != null && plantOutputId != null && tempMyContentArea != null)
            {
                string workSpacePath = ProjectManager.GetInstance().GetWorkspace();
                // Results are kept under <workspace>\<content area ObjId>; every file path below
                // is built from this folder.
                workSpacePath += @"\" + tempMyContentArea.ObjId;
                string checkPointResultPath = workSpacePath + @"\checkpoint.json";
                CheckPointResult checkPointResult = null;

                // When the file is missing nothing is added, so the list stays empty after the
                // Clear above.
                if (File.Exists(checkPointResultPath))
                {
                    checkPointResult = JsonConvert.DeserializeObject<CheckPointResult>(File.ReadAllText(checkPointResultPath));
                }

                if (checkPointResult != null)
                {
                    AutoAdjustPageContentModel tempCameraInfoOutPutResult = new AutoAdjustPageContentModel();
                    
                    // Index i is used for result[i] and also for PjLayoutList[i], so both must
                    // hold at least n_result entries.
                    for (var i = 0; i < checkPointResult.n_result; i++)
                    {
                        CheckPointResult.ResultNode tempCheckPointResultNode = checkPointResult.result[i];
                        var tempAreaInfo = new CameraInfoArea();

                        tempAreaInfo.ContentOutlineObjId = tempMyContentArea.ObjId;
                        tempAreaInfo.AreaTitle = tempMyContentArea.ObjName;

                        // The camera folder name is fixed; for i = 2 the path ends in
                        // testK\Cam001\white_diff2.bmp.
                        tempAreaInfo.ResultImagePath = workSpacePath + @"\testK\" + "Cam001\\" + string.Format(@"white_diff{0}.bmp", i);
                        tempAreaInfo.PlantNames = GetFmpOutputNameForResult(tempMyContentArea.PjLayoutInfo.PjLayoutList[i].DevicseID);
                        // The cast drops the fraction, e.g. a ratio of 87.9 becomes 87.
                        tempAreaInfo.Progress = (int)tempCheckPointResultNode.effective_point_ratio;

                        tempAreaInfo.CvsFilePath = workSpacePath + @"\" + tempCheckPointResultNode.file_name;
                        tempAreaInfo.CsvValidPoint = ShowCheckPoint(tempAreaInfo.CvsFilePath);
                        tempAreaInfo.PjLayoutIndex = i;
                        tempAreaInfo.IsActivateChecked = tempMyContentArea.PjLayoutInfo.PjLayoutList[i].FilterEnable;
                        tempCameraInfoOutPutResult.CameraInfoAreas.Add(tempAreaInfo);

                        // The truncated ratio is written back into the projector layout, so
                        // reloading results changes the stored layout data.
                        tempMyContentArea.PjLayoutInfo.PjLayoutList[i].EffectivePointRatio = tempAreaInfo.Progress;
                    }
                    // The timestamp uses a 24-hour format, e.g. 2 PM shows as 14:mm:ss.
                    tempCameraInfoOutPutResult.Time = checkPointResult.date.ToString("yyyy/MM/dd HH:mm:ss");
                    CameraInfoOutPutResults.Add(tempCameraInfoOutPutResult);
                }
            }
        }

        /// <summary>
        /// Reads a checkpoint CSV and returns the points of rows marked valid whose X and Y columns
        /// both parse as doubles; rows that fail to parse are skipped.
        /// </summary>
        private ObservableCollection<Point> ShowCheckPoint(string path)
        {
            ObservableCollection<Point> tempResult = new ObservableCollection<Point>();
            // Any exception, such as a row with too few columns, returns the points collected so
            // far rather than failing the whole result build.
            try
            {
                if (File.Exists(path))
                {
                    // Lines are trimmed before splitting, and each one is split on commas with no
                    // quote handling.
                    string[] buff = File.ReadAllLines(path).GetTrimValue();

                    foreach (var line in buff)
                    {
                        var lineData = line.Split(",");

                        if (lineData[LorviZa.Common.CommonConst.READ_CSV_VALID_POINT_COLUMN].Equals(LorviZa.Common.CommonConst.READ_CSV_IS_VALID_POINT))
                        {
                            double x;
                            var checkX = double.TryParse(lineData[LorviZa.Common.CommonConst.READ_CSV_VALID_POINT_X], out x);
                            double y;
                            if (double.TryParse(lineData[LorviZa.Common.CommonConst.READ_CSV_VALID_POINT_Y], out y) && checkX)
                            {
                                tempResult.Add(new Point(x, y));
                            }
                        }
                    }
                }
                return tempResult;
            }  
            catch
            {
                return tempResult;
            }
        }

        /// <summary>
        /// Selects the clicked area's content area for other views, then asks for navigation to
        /// page index 1 of that content area.
        /// </summary>
        [RelayCommand]
        public void OpenContentArea(object obj)
        {
            try
            {
                var cameraInfoArea = obj as CameraInfoArea;
                if (cameraInfoArea == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("cameraInfoArea is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // The id list is sent before navigation so the receiving page already knows the
            // selection when the page switch arrives.
            WeakReferenceMessenger.Default.Send(new List<string>() { (obj as CameraInfoArea).ContentOutlineObjId }, MessageToken.DeviceSelected);

            // The navigation message is sent from a thread-pool task after the delay, not from the
            // UI thread.
            Task.Run(() =>
            {
                //ParameterSetting画面のnavigation処理の競合を回避するため
                Thread.Sleep(100);
                var msg = new NavigateNewPageRequestMessage();
                msg.ObjectId = (obj as CameraInfoArea).ContentOutlineObjId;
                msg.PageIndex = 1;
                WeakReferenceMessenger.Default.Send(msg);
            });
        }

        [RelayCommand]
        public void NavigateToCamera(object obj)
        {
            // Switches the camera page's navigation item by sending "1"; the argument is ignored.
            WeakReferenceMessenger.Default.Send("1", MessageToken.CameraPageOnNavigationItem);
        }

        /// <summary>
        /// Runs auto exposure without smoothing inside a progress dialog after the same device
        /// update request as StartDetection; a non-zero error code shows the exposure error dialog.
        /// </summary>
        [RelayCommand]
        public void AutoSetUpToCamera(object obj)
        {
            int errorCode = 0;
            var response = WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId));
            if (response.Response.Equals("False"))
            {
                return;
            }

            // Lets the abort callback call CancelAutoExposure only once, however often abort is
            // pressed.
            bool isCancel = false;

            var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, ObjectId) as CameraController;

            ProgressBarWindow.ShowDialog(null, () =>
            {
                errorCode = controller.ExecuteAutoExposureColorOnsite(ObjectId, 
                                                                       ExposureType.ExposureWithoutSmoothing);
                CameraObject CameraData = MasterDataManager.Default.GetObject(ObjectId) as CameraObject;
                // As in StartDetection, live view is restarted only for the Lorvolin camera type.
                if (CameraData?.CameraInfo.DeviceType == CameraTypes.Lorvolin)
                {
                    controller.StartCameraLive();
                }
            }, () =>
            {
                if (errorCode != 0)
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ExposureErrorCode, "", "");
                }
            }, LanguageUtils.GetLanguageText("O_CAM_FP_AutoSetUp"), LanguageUtils.GetLanguageText("O_CAM_FP_AutoSetUp_Msg_PleaseWait"), true, LanguageUtils.GetLanguageText("GL_Abort"), () =>
            {
                
                if (!isCancel)
                {
                    controller.CancelAutoExposure();
                    isCancel = true;
                }
            });
        }

        /// <summary>
        /// Only forwards to the base implementation, adding no handling of its own.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }
    }
}
