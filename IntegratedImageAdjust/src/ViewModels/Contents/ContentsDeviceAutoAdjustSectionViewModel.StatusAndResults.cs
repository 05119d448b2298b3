using LorviZa.Views.Pages.Contents;
using Microsoft.Extensions.DependencyInjection;
using LorviZa.Model;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;
using System.Windows.Controls;
using LorviZa.ViewModels.Contents;
using LorviZa.Common;
using System;
using LorviZa.ViewModels.Common;
using Wpf.Ui;
using Wpf.Ui.Common;
using System.Linq;
using Wpf.Ui.Controls;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Camera;
using LorviZa.ViewModels.Camera;
using System.Collections.Generic;
using LorviZa.Views.Windows;
using LorviZa.Controller;
using Newtonsoft.Json;
using CommunityToolkit.Mvvm.Input;
using IIAController.Controller;
using System.IO;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentsDeviceAutoAdjustSectionViewModel : BasePageViewModel
    {
#if false // left out: FilterOption talks to the projectors through a DeviceService (live-image and fan-filter requests over TCP) that no part defines; no caller binds FilterOptionCommand
        /// <summary>
        /// Opens the filter options dialog for one camera area and, on OK, sends a live-pixel
        /// request to each projector of the content area, then merges the returned images once the
        /// last projector has answered.
        /// </summary>
        [RelayCommand]
        public void FilterOption(object obj)
        {
            ContentsOutlineObject contentArea = contents;
            CameraInfoArea cameraArea = obj as CameraInfoArea;
            // Only a CameraInfoArea carries the camera and layout indexes used below; any other
            // parameter is ignored.
            if (cameraArea == null)
            {
                return;
            }
            FilterOptionPage dialog = new FilterOptionPage(cameraArea);
            // Fixes the dialog to on-site projector filtering for this page.
            dialog.FilterOptionType = FilterOptionPageViewModel.FilterOptionTypes.OnsiteProjector;
            dialog.Owner = Application.Current.MainWindow;
            // Loaded and Closed switch the window focus service into and out of menu mode while
            // the modal dialog is open.
            dialog.Loaded += FilterOptionPage_Loaded;
            dialog.Closed += FilterOptionPage_Closed;
            dialog.ShowDialog();
            // Cancelling the dialog leaves projectors, files and layout flags untouched.
            if (dialog.ButtonResult == FilterOptionPage.ACTION_RESULT.OK)
            {
                //フィルター最適化中 ....
                //しばらくお待ちください。
                ProgressBarWindow.ShowDialog(null,
                    new Action(delegate
                    {
                        DeviceService deviceService = new DeviceService();
                        CameraController cameraController = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraArea.CameraID);

                        // The live-image list and the filter list are both read once, before any
                        // projector is contacted, so every handler below sees the same snapshot.
                        List<CommonGlobal.EPSON_RESPONSE> epsonLiveImage = deviceService.GetEpsonProjectorEvenInfor(contentArea.ObjId);
                        List<CommonGlobal.PJT_FANFILTER_RESPONSE> epsonFilterInfo = deviceService.GetFanFilterInfo(contentArea.ObjId);
                        List<string> filePathList = new List<string>();
                        for (int i = 0; i < epsonLiveImage.Count; i++)
                        {
                            // Copies the loop variable; the first pass registers the single handler,
                            // which takes the projector position from the number of answers received.
                            int index = i;
                            string ip = epsonLiveImage[index].DeviceIP;
                            int port = Convert.ToInt32(epsonLiveImage[index].ControlPort);

                            //イベント登録
                            if (index == 0)
                            deviceService.LightPixelStatusNotificationEvent += (() =>
                            {
                                int answer = filePathList.Count;
                                LogUtils.Info($"LightPixelStatusNotificationEvent:{answer}");
                                //個別のパスで画像を保管する。
                                string tempPath = FileDirectoryUtils.GetLiveImageBinFilePath(epsonLiveImage[answer].projectorId);
                                // Prefers the per-projector live-image file; if it is not on disk,
                                // falls back to the bin file for the projector index.
                                if (!File.Exists(tempPath))
                                {
                                    tempPath = FileDirectoryUtils.GetBinFilePath(deviceService.GetProjectorIndexByProjectorId(epsonLiveImage[answer].projectorId, contentArea.ObjId));
                                }
                                // Each answer is appended to the shared list, so its length shows
                                // how many answers have arrived.
                                filePathList.Add(tempPath);

                                // Only the answer for the last projector in the list finishes the
                                // run: it stops notifications, resets geometry history and merges
                                // the images.
                                if (answer == epsonLiveImage.Count - 1)
                                {
                                    deviceService.LightPixelStatusNotificationExit();

                                    // A count mismatch is only logged; merging goes on with
                                    // whatever paths were gathered.
                                    if (filePathList.Count != epsonLiveImage.Count)
                                    {
                                        LogUtils.Debug($"Count not match. {filePathList.Count}!={epsonLiveImage.Count}");
                                    }
                                    // Clears the recent geometry setting and FMP auto-adjust
                                    // history, because the new filter makes earlier results out of
                                    // date.
                                    ChangeBindingState();
                                    MergeViewModel mergeViewModel = new MergeViewModel();
                                    // Projector IDs are taken in list order, pairing each gathered
                                    // path with the projector at the same position.
                                    for (int i = 0; i < filePathList.Count; i++)
                                    {
                                        mergeViewModel.SelectProjectId.Add(epsonLiveImage[i].projectorId);
                                    }

                                    mergeViewModel.IsCaptureImageStorage = true;
                                    mergeViewModel.SelectCameraInfo = cameraController.CameraObject;
                                    mergeViewModel.EpsonFilterInfo = epsonFilterInfo;
                                    mergeViewModel.SelectPjtUnit = epsonLiveImage.Count;

                                    LogUtils.Info($"LoadImageFromBin Start.");

                                    // Merges the gathered images for this content area using the
                                    // selected camera and the fan-filter info.
                                    mergeViewModel.LoadImageFromBin(filePathList, contentArea.ObjId);

                                    // Marks feature-point detection for this camera layout as
                                    // stale, so the reliability column falls back to "---" and
                                    // detection has to be run again.
                                    contentArea.CamLayoutInfo.CamLayoutList[cameraArea.CameraLayoutIndex].IsDetectGridParameterChanged = true;
                                    contentArea.CamLayoutInfo.CamLayoutList[cameraArea.CameraLayoutIndex].IsDetectGridDone = false;
                                    // Records on the projector area that its filter has been
                                    // optimised.
                                    contentArea.PjLayoutInfo.PjLayoutList[cameraArea.ProjectionAreaIndex].FilterOptimized = true;
                                    LogUtils.Info($"LoadImageFromBin End.");
                                    // Refreshes status text and buttons now that detection is no
                                    // longer done.
                                    this.updateMsg();
                                }
                            });

                            //通信
                            string sendData = epsonLiveImage[index].LivePixelValue;
                            // Connects first, then sends the projector's live-pixel value; its
                            // answer comes back through the event handler registered above.
                            deviceService.ConnectTcpClient(ip, port);
                            deviceService.SendMsg(ip, port, sendData);
                        }
                    }),

                    LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), false, LanguageUtils.GetLanguageText("GL_Abort"), null);
            }
        }
#endif

        /// <summary>
        /// Deviceで、方向を選択する場合
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void DirectionChecked(object obj)
        {
            // Landscape is the default when neither orientation flag is set.
            bool landscapeOrNot = true;
            if (IsHorizontalMode == true)
            {
                landscapeOrNot = true;
            }
            else if (IsVerticalAlignmentMode == true)
            {
                landscapeOrNot = false;
            }

            List<object> parameters = new List<object>();
            // The orientation panel takes "1" for horizontal and "2" for vertical, followed by
            // "true".
            parameters.Add(IsHorizontalMode ? "1" : "2");
            parameters.Add("true");
            FMPRootPanel.m_ViewModel.UpdateOrientation(parameters);

            // Stores the chosen orientation on the content area so it is restored the next time
            // the page is loaded.
            contents.IsHorizontalMode = landscapeOrNot;

            // The camera layout is rebuilt for the new orientation before the status is checked
            // again.
            RefreshCamLayoutHV();
            updateMsg();
        }

        [RelayCommand]
        public void Zoom(object obj)
        {
            // An unknown parameter type leaves the path empty, and the zoom window still opens.
            string imgPath = string.Empty;
            if (obj is CameraInfoArea)
            {
                var cameraInfo = obj as CameraInfoArea;
                if (cameraInfo != null)
                {
                    imgPath = cameraInfo.ResultImagePath;
                }
            }
            else if (obj is ExposureInfoArea)
            {
                var cameraInfo = obj as ExposureInfoArea;
                if (cameraInfo != null)
                {
                    imgPath = cameraInfo.ResultImagePath;
                }
            }

            PopWindowHelper.ShowDialogWindow(new ZoomInPages(imgPath));
        }

        /// <summary>
        /// Reloads the page from the master data. blnInit stays true while this runs and is reset
        /// at the end.
        /// </summary>
        public override void UpdateShowData(string message)
        {
            blnInit = true;

            if (!string.IsNullOrEmpty(message))
            {
                base.UpdateShowData(message);
            }

            LoadCameraList(null);

            // The content area is looked up by ObjectId only once; after that the cached object is
            // reused.
            if (contents == null)
            {
                BaseObject baseObject = MasterDataManager.Default.GetObject(ObjectId);
                if (baseObject is ContentsOutlineObject)
                {
                    contents = (ContentsOutlineObject)baseObject;
                }
            }
            // 3D content areas skip the camera layout and status setup.
            if (contents != null && !contents.Is3DObject)
            {
                CameraUnits = contents.CamLayoutInfo.CamLayoutList.Count;

                // An empty camera layout is replaced by a single 1 x 1 layout, so later code can
                // always index entry 0.
                if (CameraUnits == 0)
                {
                    this.CameraUnits = 1;
                    contents.CamLayoutInfo.CamLayoutNumH = 1;
                    contents.CamLayoutInfo.CamLayoutNumV = 1;
                    initCameraLayout();
                }
                else
                {
                    // Every camera layout is linked again to every projector area, in
                    // projector-list order, dropping any earlier links.
                    for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
                    {
                        contents.CamLayoutInfo.CamLayoutList[i].PjObjIdList.Clear();
                        for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList.Count; j++)
                        {
                            contents.CamLayoutInfo.CamLayoutList[i].PjObjIdList.Add(contents.PjLayoutInfo.PjLayoutList[j].ObjId);
                        }
                    }
                }
                setCameraLayoutList();

                //check status
                this.updateMsg();
            }

            blnInit = false;
        }

        /// <summary>
        /// Shows the geometry panel first, then rebuilds its camera entries while the progress
        /// window is open.
        /// </summary>
        public void loaded()
        {
            loadCameraPanel();

            ProgressBarWindow.ShowDialog(new Action(delegate
            {
                // The camera list is bound to the panel, so it is cleared and filled on the UI
                // dispatcher.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    FMPCameraInfoAreaList.Clear();
                    foreach (var item in CameraSettingList)
                    {
                        AddFMPRootPanelItem(item.CameraId, item.Index);
                    }
                });
            }));

            updateMsg();
        }

        /// <summary>
        /// Copies layout type and orientation from the content area into the page and the
        /// orientation panel. The panel receives the same "1"/"2" and "true" values as
        /// DirectionChecked.
        /// </summary>
        private void InitLayoutInfo()
        {
            //Gets the initialization layout mode
            LayoutType = contents.LayoutType;
            UpdateLayoutType.Invoke(LayoutType);

            if (contents.IsHorizontalMode == true)
            {
                IsHorizontalMode = true;
                IsVerticalAlignmentMode = false;
            }
            else
            {
                IsHorizontalMode = false;
                IsVerticalAlignmentMode = true;
            }

            List<object> parameters = new List<object>();
            parameters.Add(IsHorizontalMode ? "1" : "2");
            parameters.Add("true");
            FMPRootPanel.m_ViewModel.UpdateOrientation(parameters);
        }

#if false // duplicate piece: the copy built is in ContentsDeviceAutoAdjustSectionViewModel.DetectGridMode.cs
        /// <summary>
        /// Returns 0 for colour, 1 for monochrome and 2 for gray code. Colour wins if more than one
        /// flag is set, and 0 is also returned when none is set.
        /// </summary>
        private int GetDetectGridMode(bool isColorMode, bool isMonochrome, bool isGraycode)
        {
            int detectGridMode = 0;
            if (isColorMode)
            {
                detectGridMode = 0;
            }
            else if (isMonochrome)
            {
                detectGridMode = 1;
            }
            else if (isGraycode)
            {
                detectGridMode = 2;
            }
            return detectGridMode;
        }
#endif

        private void loadCameraPanel()
        {
            // The panel is only shown when the geometry page is registered as a service.
            var service = App.GetService<GeomtryPage>();
            if (service != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // Hands the page's own list to the panel, so later changes to it show up there
                    // without further calls.
                    FMPRootPanel.m_ViewModel.AutoAdjustCameraInfo = FMPCameraInfoAreaList;
                });
                service.ShowPanel(FMPRootPanel);
            }
        }

        /// <summary>
        /// Adds one exposure entry per camera layout slot. The entry is added even when the camera
        /// ID is empty or the camera cannot be found, with an empty name, no flip, angle 0 and no
        /// image.
        /// </summary>
        private void AddFMPRootPanelItem(String CameraID, int cameraLayoutIndex)
        {
            string cameraName = string.Empty;
            bool isFlip = false;
            int rotationAngle = 0;
            string resultImagePath = "";
            if (!string.IsNullOrEmpty(CameraID))
            {
                CameraObject cameraObject = MasterDataManager.Default.GetObject(CameraID) as CameraObject;
                CameraController cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraObject?.ObjId) as CameraController;
                try
                {
                    if (cameraController != null && cameraObject!=null)
                    {
                        // Live view is stopped before taking the capture image for this slot.
                        cameraController.StopCameraLive();
                        cameraName = cameraObject.ObjName;
                        isFlip = cameraObject.SettingInfo.IsFlip;
                        rotationAngle = cameraObject.SettingInfo.RotationAngle;
                        // The capture uses the 1-based layout number, so layout index 0 becomes 1.
                        resultImagePath = cameraCapture(cameraController, this.ObjectId, cameraLayoutIndex + 1);

                    }
                    else
                    {
                        // A missing camera or controller is only logged; the entry below is still
                        // added.
                        throw new InvalidOperationException("ContentsDeviceAutoAdjustSectionViewModel.cs AddFMPRootPanelItem cameraController is null");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }

            FMPCameraInfoAreaList.Add(new ExposureInfoArea
            {
                CameraID = CameraID,
                CameraName = cameraName,
                IsFlip = isFlip,
                RotationAngle = rotationAngle,
                ResultImagePath = resultImagePath,
                ContentAreaID = contents.ObjId,
                CameraLayoutIndex = cameraLayoutIndex
            });

        }

        /// <summary>
        /// Order matters: the reliability text set here is read back by checkStatus.
        /// </summary>
        public void updateMsg()
        {
            //reliability
            updateCameraReliability();
            updateCameraExposureReliability();
            CameraSettingListOrientation();
            checkStatus();
        }
        private void FilterOptionPage_Closed(object sender, EventArgs e)
        {
            WindowsFocusService service = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            service?.SetIsMenu(false);
        }

        private void FilterOptionPage_Loaded(object sender, RoutedEventArgs e)
        {
            WindowsFocusService service = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            service?.SetIsMenu(true);
        }

        /// <summary>
        /// Resets filter data and ratios on every projector area of the content area found for this
        /// camera, but marks detection as not done only for that camera's layouts.
        /// </summary>
        private void ClearDetectGridResult(string cameraId)
        {
            var contentsOutlineObject = MasterDataManager.Default.GetContentAreasByCameraId(cameraId);
            if (contentsOutlineObject != null)
            {
                foreach (var item in contentsOutlineObject.PjLayoutInfo.PjLayoutList)
                {
                    item.FilterEnable = false;
                    item.FilterList.Clear();
                    item.EffectivePointRatio = 0;
                }
                foreach (var item in contentsOutlineObject.CamLayoutInfo.CamLayoutList)
                {
                    if (item.CameraID == cameraId)
                    {
                        item.IsDetectGridDone = false;
                    }
                }
            }
        }

        private void ChangeBindingState()
        {
            _autoGeoBlendController.ClearRecentlyGeoSetting(this.contents);
            _autoGeoBlendController.ClearAutoAdjustHistory(this.contents, AdjustDataTypes.FMP);
        }

        /// <summary>
        /// Sets each camera's detection text and colour. The "---" text and the reliability-error
        /// text also act as state markers that checkStatus compares against.
        /// </summary>
        private void updateCameraReliability()
        {
            foreach (var settingItem in CameraSettingList)
            {
                CameraObject camera = (CameraObject)MasterDataManager.Default.GetObject(settingItem.CameraId);
                if (camera != null)
                {
                    CamLayout camLayout = this.contents.CamLayoutInfo.CamLayoutList.FirstOrDefault(o => o.CameraID == settingItem.CameraId);

                    double reliability = 0;
                    bool isLessThan0 = false;
                    if (camLayout != null)
                    {
                        if (camLayout.IsDetectGridDone)
                        {
                            // Layouts are matched by camera ID, and the layout's position in the
                            // list becomes the camera number used in the result file.
                            reliability = GetDetectGridResult(contents.CamLayoutInfo.CamLayoutList.IndexOf(camLayout));
                            isLessThan0 = GetDetectGridResultThan0(contents.CamLayoutInfo.CamLayoutList.IndexOf(camLayout));
                        }

                        // A layout that is not yet detected shows "---".
                        if (!camLayout.IsDetectGridDone && reliability == 0)
                        {
                            settingItem.Detection = "---";
                            settingItem.DetectionTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                        else if (isLessThan0)
                        {
                            settingItem.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error");
                            settingItem.DetectionTextColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FFF64032")));
                        }
                        else
                        {
                            settingItem.Detection = LanguageUtils.GetLanguageText("GL_End");
                            settingItem.DetectionTextColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFFFF")));
                        }
                    }

                }
                else
                {
                    // Camera IDs not found in the master data show "---" as well.
                    settingItem.Detection = "---";
                    settingItem.DetectionTextColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                }
            }
        }

        /// <summary>
        /// Returns the lowest effective point ratio among this camera's valid results in
        /// checkpoint.json, or 0 when there is none.
        /// </summary>
        private double GetDetectGridResult(int camLayoutIndex)
        {
            double reliability = 0;
            // 999 marks "no valid result yet". Because it is above 100, it makes the method return
            // 0. For example, valid ratios of 72.5 and 40 return 40, and an all-invalid list
            // returns 0.
            double tempReliability = 999;
            string jsonPath = ProjectManager.GetInstance().GetWorkspace() + "\\" + contents.ObjId + "\\checkpoint.json";
            CheckPointResult checkPointResult = null;
            if (File.Exists(jsonPath))
            {
                checkPointResult = Newtonsoft.Json.JsonConvert.DeserializeObject<CheckPointResult>(File.ReadAllText(jsonPath));
            }
            if (checkPointResult != null)
            {
                List<CheckPointResult.ResultNode> myResult = checkPointResult.result;
                List<CheckPointResult.ResultNode> result = FilterByFileName(myResult, (camLayoutIndex + 1).ToString());
                foreach (var item in result)
                {
                    if (item.is_valid && tempReliability > item.effective_point_ratio)
                    {
                        tempReliability = item.effective_point_ratio;
                    }
                }
            }
            if (tempReliability <= 100)
            {
                reliability = tempReliability;
            }
            return reliability;
        }

        /// <summary>
        /// Returns true when checkpoint.json exists and none of this camera's results has a ratio
        /// above 0. This includes the case where the camera has no results at all. A missing or
        /// empty file gives false.
        /// </summary>
        private bool GetDetectGridResultThan0(int camLayoutIndex)
        {
            bool reliability = false;
            string jsonPath = ProjectManager.GetInstance().GetWorkspace() + "\\" + contents.ObjId + "\\checkpoint.json";
            CheckPointResult checkPointResult = null;
            if (File.Exists(jsonPath))
            {
                checkPointResult = Newtonsoft.Json.JsonConvert.DeserializeObject<CheckPointResult>(File.ReadAllText(jsonPath));
            }
            if (checkPointResult != null)
            {
                if (FilterByFileName(checkPointResult.result, (camLayoutIndex + 1).ToString()).Where(item => item.effective_point_ratio > 0).Count() == 0)
                {
                    reliability = true;
                }
            }
           
            return reliability;
        }

        /// <summary>
        /// Keeps results whose file name has at least two underscore-separated parts and whose
        /// second part equals the camera number. For example, camera number "2" matches a name
        /// whose second part is "2".
        /// </summary>
        private List<CheckPointResult.ResultNode> FilterByFileName(List<CheckPointResult.ResultNode> result, string cameraNum)
        {
            return result.Where(r =>
            {
                var splitName = r.file_name.Split('_');
                return splitName.Length >= 2 && splitName[1] == cameraNum;
            }).ToList();
        }

        /// <summary>
        /// Checks the conditions in a fixed order, and the first match sets the message, icon,
        /// colour and buttons. Only Status 5 can turn on AdjustStatus at the end.
        /// </summary>
        private void checkStatus()
        {
            AdjustStatus = false;
            bool isProjAreaSelected = false;

            foreach (var projectArea in this.contents.PjLayoutInfo.PjLayoutList)
            {
                // A projector area counts as unset when its device count differs from PjLayoutNumS
                // or its first device is empty. This early return leaves Status unchanged.
                if (projectArea.DevicseID.Count != this.contents.PjLayoutInfo.PjLayoutNumS || string.IsNullOrEmpty(projectArea.DevicseID[0]))
                {
                    isProjAreaSelected = true;
                    break;
                }
            }
            if (isProjAreaSelected)
            {
                StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_SelProjAreas");   //Please set your projector area
                HintMsgIcon = SymbolRegular.ErrorCircle16;
                DetectionBtnEnable = false;
                ExposureBtnEnable = false;
                IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
                return;
            }
            else if (MasterDataManager.Default.CameraList.Count == 0 || (CameraSettingList.ToList().FindIndex(o => String.IsNullOrEmpty(o.CameraId)) != -1
                                                                          && MasterDataManager.Default.CameraList.FindIndex(o => (!MasterDataManager.Default.CameraIsLinked(o.ObjId))) == -1))
            {
                Status = 1;
                StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_AddCamera");//Please add camera.
                HintMsgIcon = SymbolRegular.ErrorCircle16;
                DetectionBtnEnable = false;
                ExposureBtnEnable = false;
                IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
            }

            else if (CameraSettingList.ToList().FindIndex(o => String.IsNullOrEmpty(o.CameraId)) >= 0)
            {
                Status = 2;
                StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_AsignCamera");//Please assign camera to camera layout.
                // While a slot has no camera, feature points are disabled on layout 0 and
                // redirection is blocked for the first camera entry.
                this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = false;
                if (CameraSettingList.Count > 0)
                    CameraSettingList[0].CanRedirect = false;
                DetectionBtnEnable = false;
                ExposureBtnEnable = false;
                HintMsgIcon = SymbolRegular.ErrorCircle16;
                IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));

            }
            else if (CameraSettingList.ToList().FindIndex(o => !String.IsNullOrEmpty(o.CameraId) && String.IsNullOrEmpty(o.ProjectionArea)) >= 0 || this.contents.PjLayoutInfo.PjLayoutList.FindIndex(o => o.DevicseID.FindIndex(o => string.IsNullOrEmpty(o)) != -1) != -1)
            {
                Status = 3;
                StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_SelProjAreas");//Please set your projector area.
                this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = false;
                if (CameraSettingList.Count > 0)
                    CameraSettingList[0].CanRedirect = false;
                HintMsgIcon = SymbolRegular.ErrorCircle16;
                DetectionBtnEnable = false;
                ExposureBtnEnable = false;
                IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));

            }
            else if (CameraSettingList.ToList().FindIndex(o => !String.IsNullOrEmpty(o.CameraId) && !String.IsNullOrEmpty(o.ProjectionArea) && o.Detection == "---") >= 0)
            {
                Status = 8;
                StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_RunDetection");
                this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = true;
                if (CameraSettingList.Count > 0)
                    CameraSettingList[0].CanRedirect = true;
                HintMsgIcon = SymbolRegular.ErrorCircle16;
                DetectionBtnEnable = true;
                // ExposureBtnEnable is always the inverse of IsLastChecked whenever detection is
                // allowed.
                ExposureBtnEnable = !IsLastChecked;
                IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));

            }
            else if (CameraSettingList.ToList().FindIndex(o => o.Detection == LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error")) >= 0)
            {
                Status = 8;
                StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_FeaturePointDetectionError");
                HintMsgIcon = SymbolRegular.ErrorCircle16;
                DetectionBtnEnable = true;
                ExposureBtnEnable = !IsLastChecked;
                IconColor =new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));
                this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = true;
                if (CameraSettingList.Count > 0)
                    CameraSettingList[0].CanRedirect = true;
            }
            else if (contents.CamLayoutInfo.CamLayoutList.Count > 1)
            {
                if (GetRatioLessThan10Percent())
                {
                    Status = 8;
                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder10");  //Ratio < 10%
                    HintMsgIcon = SymbolRegular.ErrorCircle16;
                    DetectionBtnEnable = true;
                    ExposureBtnEnable = !IsLastChecked;
                    IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));

                }
                else if (_autoAdjust.FMPIsNotFoundCommon)
                {
                    Status = 8;
                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_NoCommonArea");
                    HintMsgIcon = SymbolRegular.ErrorCircle16;
                    DetectionBtnEnable = true;
                    ExposureBtnEnable = !IsLastChecked;
                    IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));

                }
                else if (GetRatioBetween10And50Percent())
                {
                    Status = 5;
                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder50");
                    HintMsgIcon = (SymbolRegular)SymbolFilled.CheckmarkCircle16;
                    DetectionBtnEnable = true;
                    ExposureBtnEnable = !IsLastChecked;
                    IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00cc7e"));

                }
                else if (AllCameraInfoAreasHaveProgressGreaterThan50())
                {
                    Status = 5;
                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectOver50"); //Ratio > 50%
                    HintMsgIcon = (SymbolRegular)SymbolFilled.CheckmarkCircle16;
                    DetectionBtnEnable = true;
                    ExposureBtnEnable = !IsLastChecked;
                    IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00cc7e"));

                    // The insufficient-common-area message replaces the over-50% message but keeps
                    // Status 5 and the green icon.
                    if (FMPCommandValidChecked())
                    {
                        Status = 5;
                        StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_InsufficientCommonArea"); //需重設一些共用範圍
                        HintMsgIcon = (SymbolRegular)SymbolFilled.CheckmarkCircle16;
                        DetectionBtnEnable = true;
                        ExposureBtnEnable = !IsLastChecked;
                        IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00cc7e"));

                    }
                }
                this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = true;
                if (CameraSettingList.Count > 0)
                    CameraSettingList[0].CanRedirect = true;
            }
            else
            {
                if (GetRatioLessThan10Percent())
                {
                    Status = 8;
                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder10");  //Ratio < 10%
                    HintMsgIcon = SymbolRegular.ErrorCircle16;
                    DetectionBtnEnable = true;
                    ExposureBtnEnable = !IsLastChecked;
                    IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00b7f1"));

                }
                else if (GetRatioBetween10And50Percent())
                {
                    Status = 5;
                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectUnder50");
                    HintMsgIcon = (SymbolRegular)SymbolFilled.CheckmarkCircle16;
                    DetectionBtnEnable = true;
                    ExposureBtnEnable = !IsLastChecked;
                    IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00cc7e"));

                }
                else
                {
                    Status = 5;
                    StatusMsg = LanguageUtils.GetLanguageText("O_CA_S_DetectOver50"); //Ratio > 50%
                    HintMsgIcon = (SymbolRegular)SymbolFilled.CheckmarkCircle16;
                    DetectionBtnEnable = true;
                    ExposureBtnEnable = !IsLastChecked;
                    IconColor = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00cc7e"));

                }
                this.contents.CamLayoutInfo.CamLayoutList[0].FeaturePointEnable = true;
                if (CameraSettingList.Count > 0)
                    CameraSettingList[0].CanRedirect = true;
            }

            // Even after a passing status, detection is turned off while any layout is not yet
            // detected and the selected device's CameraID is not "1".
            if (ComDeviceSelectItem != null && contents.CamLayoutInfo.CamLayoutList.Count((item) => item.IsDetectGridDone == false) > 0 && !ComDeviceSelectItem.CameraID.Equals("1"))
            {
                DetectionBtnEnable = false;

            }

            // Adjustment is enabled only at Status 5 and only when every projector area has a
            // non-empty first device.
            bool enable = false;
            if (Status == 5)
            {
                enable = true;
                foreach (var item in contents.PjLayoutInfo.PjLayoutList)
                {
                    if (item.DevicseID.Count <= 0 || string.IsNullOrEmpty(item.DevicseID[0]))
                    {
                        enable = false;
                    }
                }
            }
            if (!enable)
            {
                // Whenever adjustment is disabled, the shared gamma object is reset to gamma 2.2,
                // camera 0, type 0, not loaded, with no JSON files.
                if (CommonGlobal.gammaObject != null)
                {
                    CommonGlobal.gammaObject.IsLoad = false;
                    CommonGlobal.gammaObject.AllGammaValue = 2.2;
                    CommonGlobal.gammaObject.CameraIndex = 0;
                    CommonGlobal.gammaObject.Type = 0;
                    CommonGlobal.gammaObject.JsonFileObjects.Clear();
                }
            }

            AdjustStatus = enable;
        }
    }
}
