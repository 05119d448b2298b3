/*
 * Command handlers for a content area's projector auto-adjust page. They link cameras to
 * camera-layout slots, send selection and navigation messages, run one monitor-selection step per
 * projector device, toggle and edit per-camera filters, and rebuild the detection rows shown for
 * the "ALL" or single-camera choice. The handlers share state through `contents` (its
 * `CamLayoutInfo` and `PjLayoutInfo`), `CameraSettingList`, `AutoAdjustDetectionList`,
 * `ComDeviceList`, `ComDeviceSelectItem` and `CameraInfoOutPutResults`. The `ComDeviceList` entry
 * whose `CameraID` is "1" stands for all cameras, and the tab handlers test for it before choosing
 * how to fill the detection list.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Data;
using LorviZa.Common;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.AutoAdjust;
using LorviZa.Views.Pages.Camera;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Wpf.Ui.Common.Interfaces;
using CameraInfoArea = LorviZa.ViewModels.Camera.CameraInfoArea;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, INavigationAware
    {
        /// <summary>
        /// 攝影機關聯
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void LinkedToDevice(object obj)
        {
            // `item.Index` selects the layout slot. The old ID is read before the slot is
            // overwritten, so the camera that was linked before can still be unlinked below.
            var item = (CameraLayoutSetting)obj;
            var oldCameraId = contents.CamLayoutInfo.CamLayoutList[item.Index].CameraID;
            contents.CamLayoutInfo.CamLayoutList[item.Index].CameraID = item.CameraId;
            // One message object is reused for the unlink send and the link send.
            // `WeakReferenceMessenger` delivers synchronously, so receivers handle the unlink
            // values before they are overwritten for the link.
            CameraLinkToContenArea cameraLinkToContenArea = new CameraLinkToContenArea();

            //清除的判斷: 如果ComboBox選了空白 也要通知Unity
            if (!string.IsNullOrEmpty(item.CameraId) ||
                !string.IsNullOrEmpty(oldCameraId))
            {
                // Cases: old "A" and new "" sends only an unlink. Old "" and new "B" sends only a
                // link. Old "A" and new "B" sends an unlink and then a link. If both IDs are
                // empty, nothing is sent.
                cameraLinkToContenArea.ContentAreaId = ObjectId;
                if (!string.IsNullOrEmpty(oldCameraId))
                {
                    var oldDevice = IIAController.Controller.MasterDataManager.Default.GetObject(oldCameraId);
                    // `ParentId` is cleared only when the master-data object is a `CameraObject`.
                    // The unlink message is sent either way.
                    if (oldDevice is CameraObject)
                    {
                        oldDevice.ParentId = "";
                    }
                    cameraLinkToContenArea.LinkTo = false;
                    cameraLinkToContenArea.CameraId = oldCameraId;
                    WeakReferenceMessenger.Default.Send(cameraLinkToContenArea);
                }

                if (!string.IsNullOrEmpty(item.CameraId))
                {
                    // The new camera's `ParentId` becomes this content area's `ObjectId`, the
                    // reverse of the clearing done for the old camera.
                    var newDevice = IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                    ((CameraObject)newDevice).ParentId = ObjectId;
                    cameraLinkToContenArea.LinkTo = true;
                    cameraLinkToContenArea.CameraId = item.CameraId;
                    WeakReferenceMessenger.Default.Send(cameraLinkToContenArea);
                }
            }

            // Any relink makes earlier detection results stale. Every slot's grid-detection flag
            // is reset, every projector's device results are cleared and the output results are
            // emptied. `ToList` iterates over a copy of each list.
            RefreshAutoPlacementBtnEnable();
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach((item) =>
            {
                item.IsDetectGridDone = false;
            });
            contents.PjLayoutInfo.PjLayoutList.ToList().ForEach((item) =>
            {
                item.PjDeviceResultList.Clear();
            });
            CameraInfoOutPutResults.Clear();
            updateMsg();
            // The payload is empty. The `RefreshCamLayoutName` token alone tells receivers to
            // refresh the layout names.
            WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.RefreshCamLayoutName);
        }

        /// <summary>
        /// 覆蓋自動調整頁面
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void NavigateToCamera(object obj)
        {
            if (obj == null) return;
            // The camera is selected first. The navigation request follows from a thread-pool task
            // after 100 ms, so the two messages go out in that order and the command returns
            // without waiting for the second.
            WeakReferenceMessenger.Default.Send(new List<string>() {
                ((CameraLayoutSetting)obj).CameraId
            }, MessageToken.DeviceSelected);
            Task.Run(() =>
            {
                Thread.Sleep(100);
                var msg = new NavigateNewPageRequestMessage();
                msg.ObjectId = ((CameraLayoutSetting)obj).CameraId;
                // Page index 4 is the target for camera pages here. `OpenContentArea` uses 3 for
                // content outlines.
                msg.PageIndex = 4;
                WeakReferenceMessenger.Default.Send(msg);
            });
        }

        /// <summary>
        /// 自動對位
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public async Task StartAutoAdjust(object obj)
        {
            // The `as` cast yields null when the registered service is not a
            // `WindowsFocusService`. In that case the keyboard call is skipped.
            var _focusService = App.GetService<LorviZa.Services.IWindowsFocusService>() as LorviZa.Services.WindowsFocusService;
            if (_focusService != null)
            {
                _focusService.SetKeyboard(false);
            }


            // Edit mode is forced only when no mode is set. An existing mode is left alone, and
            // the selection-update message is sent only when the mode changes.
            if (CommonGlobal.VSEditMode == Model.EditModeType.None)
            {
                CommonGlobal.VSEditMode = EditModeType.Edit;
                WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.UpdateEditModeSelectedSim);
            }

            // One task is created per device ID across every projector layout. For example,
            // layouts holding 2 IDs and 1 ID give 3 tasks.
            List<Task> tasks = new List<Task>();
            foreach (var item in contents.PjLayoutInfo.PjLayoutList)
            {
                foreach (var deviceId in item.DevicseID)
                {
                    // Each task marshals to the UI thread with a synchronous `Dispatcher.Invoke`.
                    // There it sets `mMonitorID` and shows a `ChooseMonitorForAutoAdjustPage` for
                    // its device in the right floating window, passing `UpdateLayoutType`,
                    // `ProjectorlayoutCallback` and this view model.
                    tasks.Add(Task.Run(() =>
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            mMonitorID = deviceId;
                            App.GetService<RightFloatingWindow>().WorkAreaRight.Navigate(
                            new ChooseMonitorForAutoAdjustPage(deviceId, UpdateLayoutType, ProjectorlayoutCallback)
                            { ViewModel = this });
                        });

                        // The task then polls every 500 ms and ends only when `mMonitorID` is null
                        // or empty. `mMonitorID` is a single field shared by all tasks, and the
                        // order in which tasks reach the UI thread is not fixed.
                        while (string.IsNullOrEmpty(mMonitorID) == false)
                        {
                            Thread.Sleep(500);
                        }
                    }));
                }
            }

            // The steps below (navigate back, unregister, lock Unity objects, disable toolbar) run
            // only after every device's loop above has ended. The wait is awaited, not blocked on:
            // the command runs on the UI thread, which each task's Dispatcher.Invoke needs.
            await Task.WhenAll(tasks);

            PageUtilities.RightPanelNavigatePage("ContentsSimAdjust", ObjectId);
            WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.UnregisterAll);
            WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.UnregisterAllRootPanel);
            // Every Unity object is locked for WPF. The callback is empty, so the lock result is
            // ignored.
            CommunicationMsgManager.Default.GetMessage<SelectionObjectMsg>().LockAllUnityObjectWpf(
                true, (result) =>
            {
            });
            //更新左方滑鼠相關功能狀態
            WeakReferenceMessenger.Default.Send<string, string>("false", MessageToken.UpdateToolbarEnableState);
        }

        /// <summary>
        /// 通知Unity 攝影機版面綁定相關參數
        /// </summary>
        /// <param name="contentObjid"></param>
        /// <param name="isLayout"></param>
        private void NotifyUnityToLayoutCameraAll(string contentObjid, bool isLayout)
        {
            // While `isUnitySend` is set, nothing is sent. Otherwise the whole `CamLayoutInfo`
            // goes to Unity with the given content ID and `isLayout` flag, and the callback result
            // is ignored.
            if (isUnitySend)
            {
                return;
            }
            updateObjectMsg.LayoutCameraByCamLayoutInfoWpf(contentObjid, contents.CamLayoutInfo, isLayout, (Object result) =>
            {
            });
        }

        /// <summary>
        /// 自動調整詳細畫面
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void OpenContentArea(object obj)
        {
            // The `as` cast gives null for a null or wrong-typed argument. The throw inside the
            // `try` is caught below, so such input ends in a log entry and no selection or
            // navigation happens.
            var cameraInfoArea = obj as CameraInfoArea;
            
            try
            {
                if (cameraInfoArea == null)
                {
                    throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs OpenContentArea cameraInfoArea is null");
                }
                // This follows the same select-then-navigate pattern as `NavigateToCamera`, but
                // targets the camera area's content outline object with page index 3.
                WeakReferenceMessenger.Default.Send(new List<string>() {
                cameraInfoArea.ContentOutlineObjId
            }, MessageToken.DeviceSelected);
                Task.Run(() =>
                {
                    Thread.Sleep(100);
                    var msg = new NavigateNewPageRequestMessage();
                    msg.ObjectId = cameraInfoArea.ContentOutlineObjId;
                    msg.PageIndex = 3;
                    WeakReferenceMessenger.Default.Send(msg);
                });

            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
            }
        }

        /// <summary>
        /// Turns every filter of one camera slot on or off to match the camera area's activate
        /// check box, then refreshes the page inside a progress dialog.
        /// </summary>
        [RelayCommand]
        private void FilterChecked(object obj)
        {
            var cameraArea = obj as CameraInfoArea;
            if (cameraArea == null)
            {
                return;
            }

            // The content area is looked up from the camera area's own outline ID, which may be a
            // different object from this page's `contents`.
            var contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(cameraArea.ContentOutlineObjId) as ContentsOutlineSimObject;

            try
            {
                if (contentArea == null)
                {
                    throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs FilterChecked contentArea is null");
                }

                // Only the first slot whose `CameraID` matches is changed, and the `break` stops
                // the search. If no slot matches, no filter changes.
                for (var camIndex = 0; camIndex < contentArea.CamLayoutInfo.CamLayoutList.Count; camIndex++)
                {
                    if (contentArea.CamLayoutInfo.CamLayoutList[camIndex].CameraID == cameraArea.CameraID)
                    {
                        if (cameraArea.IsActivateChecked == true)
                        {
                            // Checked enables every disabled filter and unchecked disables every
                            // enabled one, so all filters end in the same state. `ToList` takes a
                            // copy before the flags are changed.
                            contentArea.CamLayoutInfo.CamLayoutList[camIndex].PjObjectFilterList
                                .Where((item) => item.FilterEnable == false).ToList().ForEach((f) =>
                                {
                                    f.FilterEnable = true;
                                });
                        }
                        else
                        {
                            contentArea.CamLayoutInfo.CamLayoutList[camIndex].PjObjectFilterList
                                .Where((item) => item.FilterEnable == true).ToList().ForEach((f) =>
                                {
                                    f.FilterEnable = false;
                                });
                        }
                        break;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
            }

            // This runs even when the lookup failed and was logged. It updates the toolbar state,
            // persists this page's `contents` object and reloads the `ContentsSimAdjust` panel.
            ProgressBarWindow.ShowDialog(null,
                () =>
                {
                    WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.UpdateToolbarEnableState);
                    IIAController.Controller.MasterDataManager.Default.UpdateObject(contents);
                    PageUtilities.RightPanelNavigatePage("ContentsSimAdjust", ObjectId);
                },
            LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"),
            LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"),
            false, LanguageUtils.GetLanguageText("GL_Abort"));
        }

        [RelayCommand]
        public void FilterOption(object obj)
        {
            // A null or non-`CameraInfoArea` argument returns at once without opening the dialog.
            var cameraArea = obj as CameraInfoArea;
            if (cameraArea == null)
            {
                return;
            }
            // The filter page opens modally in Simulation mode, owned by the main window. Its
            // `Loaded` and `Closed` handlers switch the focus service's menu flag on and then off
            // around the dialog's lifetime.
            FilterOptionPage filterOptionPage = new FilterOptionPage(cameraArea);
            filterOptionPage.FilterOptionType = FilterOptionPageViewModel.FilterOptionTypes.Simulation;
            filterOptionPage.Owner = Application.Current.MainWindow;
            filterOptionPage.Loaded += FilterOptionPage_Loaded;
            filterOptionPage.Closed += FilterOptionPage_Closed;
            filterOptionPage.ShowDialog();
            if (filterOptionPage.ButtonResult == 1) //OK 按下
            {
                // After OK, the same refresh as in `FilterChecked` runs: toolbar update,
                // persisting `contents` and reloading `ContentsSimAdjust`. Any other button result
                // skips it.
                ProgressBarWindow.ShowDialog(null,
                () =>
                {
                    WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.UpdateToolbarEnableState);
                    IIAController.Controller.MasterDataManager.Default.UpdateObject(contents);
                    PageUtilities.RightPanelNavigatePage("ContentsSimAdjust", ObjectId);

                },
                LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"),
                LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"),
                false, LanguageUtils.GetLanguageText("GL_Abort"));
            }
        }

        /// <summary>
        /// Resets the menu flag set in `FilterOptionPage_Loaded` once the filter dialog closes. It
        /// is skipped when the service is not a `WindowsFocusService`.
        /// </summary>
        private void FilterOptionPage_Closed(object? sender, EventArgs e)
        {
            var _focusService = App.GetService<LorviZa.Services.IWindowsFocusService>() as LorviZa.Services.WindowsFocusService;
            if (_focusService != null)
            {
                _focusService.SetIsMenu(false);
            }
        }

        /// <summary>
        /// Sets the focus service's menu flag while the filter dialog is loaded. It pairs with
        /// `FilterOptionPage_Closed`.
        /// </summary>
        private void FilterOptionPage_Loaded(object sender, RoutedEventArgs e)
        {
            var _focusService = App.GetService<LorviZa.Services.IWindowsFocusService>() as LorviZa.Services.WindowsFocusService;
            if (_focusService != null)
            {
                _focusService.SetIsMenu(true);
            }
        }

        /// <summary>
        /// 檢視再現影像
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void Zoom(object obj)
        {
            var cameraArea = obj as CameraInfoArea;
            if (cameraArea == null)
            {
                return;
            }
            // The result image opens in a modal window. The edit-mode switch below runs only after
            // that window closes.
            PopWindowHelper.ShowDialogWindow(new ZoomInPages(cameraArea.ResultImagePath));
            var contentArea = contents;
            if (CommonGlobal.VSEditMode == Model.EditModeType.None)
            {
                CommonGlobal.VSEditMode = EditModeType.Edit;
                WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.UpdateEditModeSelectedSim);
            }
        }

        [RelayCommand]
        public void AutoAdjustTabItemClick(object obj)
        {
            // Only tab index 1 rebuilds the device list. Every other index leaves the list and
            // selection as they are.
            if (TabSelectIndex == 1)
            {
                IsLoad = true;
                RefreshColorModel();
                ComDeviceList.Clear();
                // The first entry is always "ALL" with `CameraID` "1". `UpdatAutoAdjustDetection`
                // and `AutoAdjustTabIteSelection` test for this value to show every camera.
                ComDeviceItem all = new ComDeviceItem();
                all.CameraName = "ALL";
                all.CameraID = "1";
                ComDeviceList.Add(all);
                // One entry is added per slot with a non-empty `CameraID`, in layout order.
                // Unlinked slots add nothing.
                foreach (var item in contents.CamLayoutInfo.CamLayoutList)
                {
                    if (!string.IsNullOrEmpty(item.CameraID))
                    {
                        ComDeviceItem comDevice = new ComDeviceItem();
                        var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID);
                        comDevice.CameraName = camera.ObjName;
                        comDevice.CameraID = item.CameraID;
                        ComDeviceList.Add(comDevice);
                    }
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The previous `SelectIndex` is kept when it is still in range; otherwise the
                    // selection falls back to "ALL". For example, `SelectIndex` 3 with only "ALL"
                    // plus two cameras gives index 0.
                    if (ComDeviceList.Count > SelectIndex)
                    {
                        ComDeviceSelectItem = ComDeviceList[SelectIndex];
                    }
                    else
                    {
                        ComDeviceSelectItem = ComDeviceList[0];
                    }
                });

                // `ComDeviceSelectItem` has just been set, which this call needs because it reads
                // the selection's `CameraID` without a null check.
                UpdatAutoAdjustDetection();
            }
        }

        /// <summary>
        /// 偵測選取攝影機
        /// </summary>
        private void SelectAllCamera()
        {
            // Fills `CameraLayoutList` with one exposure entry per linked slot whose camera is
            // found, capturing each camera's image inside a progress dialog.
            CameraLayoutList.Clear();

            var contentArea = contents;
            var msg = new List<object>();
            ProgressBarWindow.ShowDialog(null,
                () =>
                {
                    for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                    {
                        var item = contentArea.CamLayoutInfo.CamLayoutList[i];
                        if (!string.IsNullOrEmpty(item.CameraID))
                        {
                            // The folder is the workspace, then the content object ID, then
                            // `testK`, then a 3-digit 1-based slot number. For example, slot 0
                            // gives `Cam001` and slot 11 gives `Cam012`. `CreateDirectory` does
                            // nothing when the folder already exists.
                            var folderPath = string.Format(@"{0}\{1}\testK\Cam{2:D3}",
                                ProjectManager.GetInstance().GetWorkspace(),
                                contentArea.ObjId,
                                i + 1);
                            var filePath = string.Format(@"{0}\LoadImage.png", folderPath);
                            System.IO.Directory.CreateDirectory(folderPath);
                            var device = IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID) as CameraObject;
                            // The 300 ms pause is taken once per linked slot, whether or not the
                            // camera object is found.
                            Thread.Sleep(300);
                            if (device != null)
                            {
                                // A failed capture leaves the entry in place with an empty image
                                // path, so receivers still get that camera's name, flip and
                                // rotation.
                                if (CommonGlobal.Sim_ImageReader.CreateCameraImage(device, filePath) == false)
                                {
                                    filePath = string.Empty;
                                }
                                var res = new ExposureInfoArea()
                                {
                                    CameraID = item.CameraID,
                                    CameraName = device.ObjName,
                                    ResultImagePath = filePath,
                                    IsFlip = device.SettingInfo.IsFlip,
                                    RotationAngle = device.SettingInfo.RotationAngle,
                                    ContentAreaID = contentArea.ObjId,
                                    CameraLayoutIndex = i + 1
                                };
                                CameraLayoutList.Add(res);
                            }
                            // `msg` receives the same `CameraLayoutList` reference once per linked
                            // slot, even when the device lookup failed. It holds N references to
                            // one list, not N lists.
                            msg.Add(CameraLayoutList);
                        }
                    }
                },
                () =>
                {
                    // The second delegate sends the collected `msg` on the feature-point-detection
                    // image token.
                    WeakReferenceMessenger.Default.Send(msg, MessageToken.SimCameraLayoutFeaturePointDetectionImage);
                },
                "", "", false);
        }


        /// <summary>
        /// Resets the detection and exposure text to "---" and both colours to white for every row
        /// of `CameraSettingList` and `AutoAdjustDetectionList`. Both branches set the same values,
        /// so the result does not depend on whether the camera is found.
        /// </summary>
        private void ClearCameraLayoutState()
        {
            foreach (var item in CameraSettingList)
            {
                var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                if (camera != null)
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new SolidColorBrush(Colors.White);
                    item.ExposureTextColor = new SolidColorBrush(Colors.White);
                }
                else
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new SolidColorBrush(Colors.White);
                    item.ExposureTextColor = new SolidColorBrush(Colors.White);
                }
            }
            foreach (var item in AutoAdjustDetectionList)
            {
                var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID);
                if (camera != null)
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new SolidColorBrush(Colors.White);
                    item.ExposureTextColor = new SolidColorBrush(Colors.White);
                }
                else
                {
                    item.Detection = "---";
                    item.ExposureStatus = "---";
                    item.DetectionTextColor = new SolidColorBrush(Colors.White);
                    item.ExposureTextColor = new SolidColorBrush(Colors.White);
                }
            }
        }

        /// <summary>
        /// 切換到頁面 初始化 列表內容/camera image
        /// </summary>
        private void UpdatAutoAdjustDetection()
        {
            // "1" shows every row with a camera ID. Any other ID shows only the first matching
            // row. `ComDeviceSelectItem` must be non-null here.
            if (ComDeviceSelectItem.CameraID.Equals("1"))
            {
                AutoAdjustDetectionList.Clear();
                foreach (var item in CameraSettingList)
                {
                    if (!string.IsNullOrEmpty(item.CameraId))
                    {
                        AutoAdjustDetectionItem autoAdjustDetectionItem = new AutoAdjustDetectionItem();
                        // Rows store the language key rather than the displayed text.
                        // `DetectionType` maps the current text back to its key.
                        autoAdjustDetectionItem.Detection = DetectionType(item.Detection);
                        autoAdjustDetectionItem.CameraID = item.CameraId;
                        var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                        autoAdjustDetectionItem.CameraName = camera.ObjName;
                        autoAdjustDetectionItem.DetectionTextColor = item.DetectionTextColor;
                        autoAdjustDetectionItem.ExposureTextColor = item.ExposureTextColor;
                        autoAdjustDetectionItem.Index = item.Index;
                        AutoAdjustDetectionList.Add(autoAdjustDetectionItem);
                    }
                }
            }
            else
            {
                AutoAdjustDetectionList.Clear();
                foreach (var item in CameraSettingList)
                {
                    if (ComDeviceSelectItem.CameraID.Equals(item.CameraId))
                    {
                        AutoAdjustDetectionItem autoAdjustDetectionItem = new AutoAdjustDetectionItem();
                        autoAdjustDetectionItem.Detection = DetectionType(item.Detection);
                        autoAdjustDetectionItem.CameraID = item.CameraId;
                        var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                        autoAdjustDetectionItem.CameraName = camera.ObjName;
                        autoAdjustDetectionItem.DetectionTextColor = item.DetectionTextColor;
                        autoAdjustDetectionItem.ExposureTextColor = item.ExposureTextColor;
                        autoAdjustDetectionItem.Index = item.Index;
                        AutoAdjustDetectionList.Add(autoAdjustDetectionItem);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses localisation. When `Detection` equals the current language's text for a
        /// reliability key, that key itself is returned. For example, the text for
        /// `O_CA_CL_Reliability_Good` returns "O_CA_CL_Reliability_Good". Unmatched text returns
        /// "---". A null `Detection` throws on `Equals`.
        /// </summary>
        private string DetectionType(string Detection)
        {
            string text = "---";
            if (Detection.Equals("---"))
            {
                text = "---";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error")))
            {
                text = "O_CA_CL_Reliability_Error";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Poor")))
            {
                text = "O_CA_CL_Reliability_Poor";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Fair")))
            {
                text = "O_CA_CL_Reliability_Fair";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Good")))
            {
                text = "O_CA_CL_Reliability_Good";
            }
            return text;
        }
       
        /// <summary>
        /// 自動調整選擇分頁
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void AutoAdjustTabIteSelection(object obj)
        {
            // Nothing happens while the page is inactive or before any device is selected.
            if (!IsActive)
            {
                return;
            }
            if (ComDeviceSelectItem == null)
            {
                return;
            }
            //清空DataGrid
            if (ComDeviceSelectItem.CameraID.Equals("1"))
            {
                AutoAdjustDetectionList.Clear();
                // `Count > 1` means at least one camera besides "ALL". Otherwise an empty list is
                // sent on the same token that `SelectAllCamera` uses.
                if (ComDeviceList.Count > 1)
                {
                    SelectAllCamera();
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(new List<object>(), MessageToken.SimCameraLayoutFeaturePointDetectionImage);
                }
                foreach (var item in CameraSettingList)
                {
                    if (!string.IsNullOrEmpty(item.CameraId))
                    {
                        AutoAdjustDetectionItem autoAdjustDetectionItem = new AutoAdjustDetectionItem();
                        autoAdjustDetectionItem.Detection = DetectionType(item.Detection);
                        autoAdjustDetectionItem.CameraID = item.CameraId;
                        var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                        autoAdjustDetectionItem.CameraName = camera.ObjName;
                        autoAdjustDetectionItem.DetectionTextColor = item.DetectionTextColor;
                        autoAdjustDetectionItem.ExposureTextColor = item.ExposureTextColor;
                        autoAdjustDetectionItem.Index = item.Index;
                        AutoAdjustDetectionList.Add(autoAdjustDetectionItem);
                    }
                }
                // On "ALL" the index returns to the first entry. Grid results are then shown again
                // for every slot whose detection is already done, in slot order.
                SelectIndex = 0;
                CameraInfoOutPutResults.Clear();
                for (int CamIndex = 0; CamIndex < contents.CamLayoutInfo.CamLayoutList.Count; CamIndex++)
                {
                    if (contents.CamLayoutInfo.CamLayoutList[CamIndex].IsDetectGridDone)
                    {
                        ShowDetectGridResult(CamIndex);
                    }
                }
            }
            else
            {
                AutoAdjustDetectionList.Clear();

                foreach (var item in CameraSettingList)
                {
                    if (ComDeviceSelectItem.CameraID.Equals(item.CameraId))
                    {
                        AutoAdjustDetectionItem autoAdjustDetectionItem = new AutoAdjustDetectionItem();
                        autoAdjustDetectionItem.Detection = DetectionType(item.Detection);
                        autoAdjustDetectionItem.CameraID = item.CameraId;
                        var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraId);
                        autoAdjustDetectionItem.CameraName = camera.ObjName;
                        autoAdjustDetectionItem.DetectionTextColor = item.DetectionTextColor;
                        autoAdjustDetectionItem.ExposureTextColor = item.ExposureTextColor;
                        autoAdjustDetectionItem.Index = item.Index;
                        AutoAdjustDetectionList.Add(autoAdjustDetectionItem);
                        break;
                    }
                }

                CameraInfoOutPutResults.Clear();
                // `FindIndex` returns -1 when no slot holds the selected camera. The check before
                // `ShowDetectGridResult` guards against that.
                var index = contents.CamLayoutInfo.CamLayoutList.FindIndex((item) => item.CameraID.Equals(ComDeviceSelectItem.CameraID));
                // An image is shown only when exactly one row matched. If `CameraSelection`
                // rejects the slot, a list holding one empty string is sent to the floating
                // window's image token instead.
                if (AutoAdjustDetectionList.Count == 1)
                {
                    if (CameraSelection(index))
                    {
                        CameraLayoutShowImage(index);
                    }
                    else
                    {
                        var paramList = new List<object>();
                        paramList.Add(String.Empty);
                        WeakReferenceMessenger.Default.Send(paramList, MessageToken.SimCameraLayoutFloatingWinShowImage);
                    }
                }

                if (index >= 0 && contents.CamLayoutInfo.CamLayoutList[index].IsDetectGridDone)
                {
                    ShowDetectGridResult(index);
                }
            }
        }

        #region 幫助方法(建立新物件)

        private void initCameraLayout()
        {
            // A new slot starts unlinked with `string.Empty`, not null, so the `IsNullOrEmpty` and
            // `Equals` calls in this class treat it as having no camera. It is owned by this
            // content area through `ParentId`.
            var newObject = new Model.CamLayout();

            newObject.CameraID = string.Empty;
            newObject.ParentId = contents.ObjId;
            contents.CamLayoutInfo.CamLayoutList.Add(newObject);
        }

        #endregion

        #region 初始化內容

        /// <summary>
        /// 更新內容
        /// </summary>
        private void InitLayoutInfo()
        {
            // The layout type is copied from `contents` before `UpdateLayoutType` is invoked with
            // it. The delegate must be non-null, or `Invoke` throws.
            LayoutType = contents.LayoutType;
            UpdateLayoutType.Invoke(LayoutType);
            IsHorizontalMode = contents.IsHorizontalMode;
        }
        #endregion
    }
}
