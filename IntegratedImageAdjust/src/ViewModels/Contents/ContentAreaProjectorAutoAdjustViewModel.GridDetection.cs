using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using GarvoLio.Data;
using log4net;
using Microsoft.AspNetCore.Mvc;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.Views;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using Wpf.Ui.Common.Interfaces;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using CameraInfoArea = LorviZa.ViewModels.Camera.CameraInfoArea;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, INavigationAware
    {
        /// <summary>
        /// Detects grid points for one camera and, on success, replaces that camera's row in
        /// CameraInfoOutPutResults at the same index. Dialogs and list changes are marshalled to
        /// the UI thread.
        /// </summary>
        void IndividualAutoGridDetection(CameraInfoArea cameraArea)
        {
            int blackBalanceMode = 1;
            if (this.IsColorModeChecked)
            {
                blackBalanceMode = 0;
            }
            // A non-zero result from detection skips the point-data check, so the error dialog is
            // shown without a second controller call.
            int result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithImage(cameraArea.CameraID, blackBalanceMode, cameraArea.PjLayoutIndex);
            if (result == 0)
            {
                result = _autoGeoBlendController.ExecuteCheckPointDataOnsite(cameraArea.CameraID);
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (result == 0)
                {
                    // FindIndex returns -1 when the camera has no row, and RemoveAt(-1) then
                    // throws, so a row for this camera must already exist.
                    int index = CameraInfoOutPutResults.ToList().FindIndex(x => x.CameraId.Equals(cameraArea.CameraID));
                    CameraInfoOutPutResults.RemoveAt(index);
                    // The new row goes back at the removed index, so the list order stays as it
                    // was.
                    CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(cameraArea.CameraID, CameraInfoOutPutResults, index);
                    updateMsg();
                    //更新成同站台的攝影機狀態                                    
                    UpdatAutoAdjustDetection();
                    return;
                }
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode);
            }));
        }

#if false // left out: logs through a controller field and opens a cancel dialog (MessageBoxWindow.ShowCancelDownloadDialog, GetWindow, pageId) that no part defines; nothing calls it
        /// <summary>
        /// Runs detection and exposure balance for every camera in the content area on a worker
        /// task, then shows the outcome on the UI thread. A cancel dialog is opened right after the
        /// task starts.
        /// </summary>
        void ContentArearDetectionPointAndExpBalance()
        {
            ContentsOutlineObject contentArea = this.contents;
            bool isCancel = false;
            var result = 0;
            this.controller?.LogMessageTrace("貢獻區DetectionPointAndExpBalance AutoAdjust start...");
            if (contentArea == null)
            {
                return;
            }
            // If any projector layout has no device ID, or an empty first ID, the whole run is
            // abandoned before any work or dialog.
            foreach (PjLayout pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
            {
                if (pjLayout.DevicseID.Count <= 0 || string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                {
                    return;
                }
            }

            Task.Run(() =>
            {
                ClearFilterSetting(contentArea);
                //filter同站台(同貢獻區)的攝影機
                foreach (var camLayout in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    // Filter entries are built only for cameras with an empty filter list, one
                    // entry per device of each linked projector layout. Layout IDs with no
                    // matching layout are skipped.
                    if (camLayout.PjObjectFilterList.Count == 0)
                    {
                        foreach (var PjlayoutObjId in camLayout.PjObjIdList)
                        {
                            var pjLayout = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(PjlayoutObjId));
                            if (pjLayout != null)
                            {
                                foreach (var devicseId in pjLayout.DevicseID)
                                {
                                    camLayout.PjObjectFilterList.Add(new PjFilterState(devicseId, false));
                                }
                            }
                        }
                    }
                }
                AutoAdjustHelp.SetContentAreaProjectorOSD2Off(contentArea);

                this.refreshLoadImageCallback = new OnRefreshLoadImageCallback(RefreshLoadImageCallback);
                // 0 selects colour mode and 1 is the default, the same mapping as in the
                // single-camera detection.
                int blackBalanceMode = 1;
                if (this.IsColorModeChecked)
                {
                    blackBalanceMode = 0;
                }
                result = _autoAdjust.ALLAutoAdjustExecute(contentArea, blackBalanceMode, isCancel, _autoGeoBlendController, null, refreshLoadImageCallback);

                // Live view is stopped on every exit from the adjust call, before the continuation
                // reads the result.
                ALLStopCameraLive();
            }).ContinueWith(task =>
            {
                // The continuation also runs when the task faulted, and then result is set to a
                // non-zero value, so the failure branch is taken.
                if (task.IsFaulted)
                {
                    result = -1;
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (result == 0)
                    {
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CAM_DS_Title"), LanguageUtils.GetLanguageText("O_CAM_DS_Msg"));

                        this.CameraInfoOutPutResults.Clear();

                        // Rows are rebuilt from scratch, one per camera layout in layout order,
                        // after the clear above.
                        for (int index = 0; index < contentArea.CamLayoutInfo.CamLayoutList.Count; index++)
                        {
                            this.CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(index, this.CameraInfoOutPutResults, this.contents);
                        }
                        contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsDetectGridDone = true);
                        contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForGeo = true);
                        contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForMask = true);
                        contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.FeaturePointEnable = true);
                        if (this.CameraSettingList.Count > 0)
                        {
                            this.CameraSettingList.ToList().ForEach(item => item.CanDetection = true);
                        }
                        this.ShowDetectResult = true;
                        updateMsg();
                        UpdatAutoAdjustDetection();
                        return;
                    }
                    // isCancel is captured by both lambdas, so the value set by the cancel dialog
                    // callback is seen here.
                    if (isCancel)
                    {
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"), null);
                    }
                    else
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode);
                        // On failure, filters and done flags are cleared for every camera, so the
                        // next run rebuilds the filters at the top of this method.
                        this.contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                        this.contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);

                        ErrorCameraLayoutState();
                    }
                }));
            });

            _ = MessageBoxWindow.ShowCancelDownloadDialog(GetWindow(this), this.pageId, LanguageUtils.GetLanguageText("WM_AbortOnsite_CDA_Title"),
                LanguageUtils.GetLanguageText("WM_AbortOnsite_CDA_Msg"), LanguageUtils.GetLanguageText("SB_Yes"), LanguageUtils.GetLanguageText("SB_No"), "", "", () =>
                {
                    // The guard stops a second confirmation from sending the controller cancel
                    // twice.
                    if (!isCancel)
                    {
                        _autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
                        isCancel = _autoAdjust._isCancel = true;
                    }
                });
        }
#endif
    }
}
