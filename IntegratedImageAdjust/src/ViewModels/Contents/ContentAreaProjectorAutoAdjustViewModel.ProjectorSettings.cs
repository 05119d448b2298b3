/*
 * Filters result nodes by the camera number in their file names, shows or stops the live camera
 * graph on the geometry page, and prepares the projectors in the projector layout for automatic
 * adjustment. Before their output settings are turned off, SetAllSettingOff and SetAllNXSettingOff
 * put each projector into a set state (QPD, status, screen aspect and, for the first, a white test
 * pattern). SetAllSettingOff saves the prior values into the project manager. SetAllNXSettingOff
 * refills the oldSettings field, which both restore methods read, so it must run before either
 * restore. The rest checks QPD on every projector in parallel, applies license state to the layout
 * and tab, and forces "Geo" off in a settings map.
 */
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using static LorviZa.ViewModels.Camera.CheckPointResult;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Common;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, Wpf.Ui.Common.Interfaces.INavigationAware
    {
        /// <summary>
        /// Keeps nodes whose file name has a second underscore-separated segment equal to
        /// cameraNum. For example, "cap_3_a.png" matches "3", while "cap3.png" or an empty or null
        /// name is always dropped.
        /// </summary>
        public List<ResultNode> FilterByFileName(List<ResultNode> result, string cameraNum)
        {
            return result.Where(r =>
            {
                bool isCameraNumMatch = false;
                if (!string.IsNullOrEmpty(r.file_name))
                {
                    string[] nums = r.file_name.Split('_');
                    if (nums.Length >= 2)
                    {
                        isCameraNumMatch = nums[1] == cameraNum;
                    }
                }
                return isCameraNumMatch;
            }).ToList();
        }

        /// <summary>
        /// A negative index does nothing, while an index past the end of CamLayoutList throws out
        /// of this method uncaught. A layout slot with no camera ID reloads the camera panel
        /// instead of going live.
        /// </summary>
        public void CameraSelection(int index)
        {
            if (index < 0) return;
            var info = contents.CamLayoutInfo.CamLayoutList[index];

            if (string.IsNullOrEmpty(info.CameraID))
            {
                loadCameraPanel();
                return;
            }

            var cameraInfo = MasterDataManager.Default.GetObject(info.CameraID) as CameraObject;

            if (graphPanel == null)
            {
                // The graph panel is created once and reused on later selections.
                graphPanel = App.GetService<CameraSettingsGraph>();
            }

            var geomtryPage = App.GetService<GeomtryPage>();

            if (geomtryPage != null)
            {
                try
                {
                    if (cameraInfo == null)
                    {
                        // Throwing here sends a missing camera object to the catch below, which
                        // logs it, so nothing is shown for that slot.
                        throw new InvalidOperationException($"Contents/{nameof(ContentAreaProjectorAutoAdjustViewModel)}.cs {nameof(CameraSelection)} cameraInfo is null");
                    }

                    // change gragh panel
                    if (graphPanel == null) return;

                    // The panel is shown and given its object ID before StartLive is called. The
                    // Sleep blocks the calling thread for 200 ms between these steps.
                    geomtryPage.ShowPanel(graphPanel);

                    graphPanel.ObjectId = cameraInfo.ObjId;
                    Thread.Sleep(200);
                    // GigE cameras start live with the flag set, and Nikon cameras start with it
                    // cleared.
                    graphPanel.StartLive(cameraInfo.CameraInfo.DeviceType == CameraTypes.GiGE);

                }
                catch (InvalidOperationException exc)
                {
                    LogUtils.Error(exc);
                }
            }
        }

        public void EmptyCenterPage()
        {
            var geomtryPage = App.GetService<GeomtryPage>();

            if (geomtryPage == null) return;

            // Live capture is stopped only when the frame currently hosts a camera graph; any
            // other page is left as it is.
            if (geomtryPage.mainFrame.Content is CameraSettingsGraph)
            {
                var crtPage = geomtryPage.mainFrame.Content as CameraSettingsGraph;

                if (crtPage != null)
                {
                    crtPage.StopLive();
                }
            }
        }

        public int SetAllSettingOff()
        {
            // True also switches every projector to the white test pattern.
            SetExposureSettingStatus(true);

            // The previous output values are stored in the project manager's
            // BeforeAutoAdjustProjectorSettings, not in oldSettings, and the controller's status
            // code is returned unchanged.
            var result = _autoGeoBlendController.SetAllOutputSettingOff(
            contents,
            ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings,
            true,
            true);
            return result;
        }

        public void SetAllNXSettingOff()
        {
            SetExposureSettingStatus(false);
            // A fresh collection replaces any earlier snapshot, so a later restore only sees
            // values saved by these two calls, which both write into it.
            oldSettings = [];
            _autoGeoBlendController.SetAllOutputSettingOff(contents, oldSettings, true, false);
            _autoGeoBlendController.SetNXOutputSettingOff(contents, oldSettings);
        }

        public void RestoreAllSetting()
        {
            // Reads oldSettings, which only SetAllNXSettingOff fills in this code.
            _autoGeoBlendController.RestoreAllOutputSetting(contents, oldSettings, RestoreSettingType.UNDO_CONFIRMED_SETTING);
        }

        public void RestoreAllNXSetting()
        {
            _autoGeoBlendController.RestoreAllOutputSetting(contents, oldSettings, RestoreSettingType.UNDO_CONFIRMED_SETTING);
            // The general output settings are restored first and the NX ones second, mirroring the
            // order they were turned off.
            _autoGeoBlendController.RestoreNXOutputSetting(contents, oldSettings);
        }

        public void SetExposureSettingStatus(bool isWhite = false)
        {
            List<Task> tasks = [];
            // Projectors are handled one at a time, and each waits 500 ms after QPD and status
            // change, so for example four devices take at least two seconds.
            for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList[i].DevicseID.Count(); j++)
                {
                    var deviceId = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    var device = (ProjectorObject)MasterDataManager.Default.GetObject(deviceId);
                    var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceId);

                    controller.SetProjectorQPD(1);
                    controller.SetStatusEnable(false);
                    Thread.Sleep(500);

                    // The aspect defaults to "16:10" when the minor ID matches none of the listed
                    // groups.
                    var screenSetting = "16:10";
                    //4:3
                    if (device.ProjectorInfo.MinorId == 34 ||
                        device.ProjectorInfo.MinorId == 22)
                    {
                        screenSetting = "4:3";
                    }
                    //17:9
                    else if (device.ProjectorInfo.MinorId == 41 ||
                        device.ProjectorInfo.MinorId == 29)
                    {
                        screenSetting = "17:9";
                    }
                    // 16:9
                    else if (device.ProjectorInfo.MinorId == 36 ||
                       device.ProjectorInfo.MinorId == 24 ||
                       device.ProjectorInfo.MinorId == 48 ||
                       device.ProjectorInfo.MinorId == 30)
                    {
                        screenSetting = "16:9";
                    }


                    var screenSettingList = controller.GetScreenSettingListCmd();

                    if (screenSettingList != null && screenSettingList.Count > 0) {
                        foreach (var pair in screenSettingList)
                        {
                            // The first entry whose trimmed name contains the aspect text is sent,
                            // using its index and name. If no entry matches, or the list is null
                            // or empty, the screen setting is left unchanged.
                            if (pair.Key.Trim().Contains(screenSetting)) {

                                IIAPjCmdValueSet screenSettingValue = new IIAPjCmdValueSet()
                                {
                                    valueIdx = pair.Value,
                                    valueName = pair.Key
                                };

                                controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS,
                                    "SCREEN SETTING", "SCREEN SETTING",
                                    screenSettingValue);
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
            Task.WaitAll([.. tasks]);
        }

        private bool CheckAllProjectorQPD()
        {
            bool hasQPDOffProjector = false;
            List<Task> tasks = [];
            for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (int j = 0; j < contents.PjLayoutInfo.PjLayoutList[i].DevicseID.Count(); j++)
                {
                    var deviceId = contents.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    var device = (ProjectorObject)MasterDataManager.Default.GetObject(deviceId);
                    var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceId);

                    // Each projector is queried on its own pool task. The tasks only ever set the
                    // shared flag to true, so the result does not depend on the order they finish.
                    void ActionMethod()
                    {
                        int qpdValue = 0;
                        controller.GetProjectorQPD(ref qpdValue);

                        //Step 2 = QPD,OFF
                        if (qpdValue == (int)QPD_MODE.OFF)
                        {
                            hasQPDOffProjector = true;
                        }
                    }

                    tasks.Add(Task.Run(ActionMethod));
                }
            }
            // Waiting for all tasks ensures every projector has reported before the flag is read.
            // An exception in any query surfaces here wrapped in an AggregateException.
            Task.WaitAll([.. tasks]);

            // True means no projector reported QPD off; an empty layout also gives true.
            return !hasQPDOffProjector;
        }

        private void ManageLicense(object Status)
        {
            // Status must be a boxed bool, or the unboxing cast throws.
            bool status = (bool)Status;
            IsActivated = status;
            IsHasLicense = status;
            // The layout and tab resets run for either status value. Layout 2 is reset in the view
            // model and in contents, and tab 1 goes back to tab 0.
            if (LayoutType == 2)
            {
                UpdateLayoutType(0);
                contents.LayoutType = 0;
            }
            if (TabSelectIndex == 1)
            {
                TabSelectIndex = 0;
            }
        }

        private void TurnOffGeoSettingsForFlexibleCorrection(Dictionary<string, Dictionary<string, IIAPjCmdValueSet>> projectorSettings)
        {
            if (projectorSettings == null || projectorSettings.Count == 0)
                return;

            foreach (var projectorALLSettingPair in projectorSettings)
            {
                string projectorId = projectorALLSettingPair.Key;
                Dictionary<string, IIAPjCmdValueSet> projectorSetting = projectorALLSettingPair.Value;

                // Projectors with a null map or no "Geo" entry are skipped.
                if (projectorSetting != null && projectorSetting.ContainsKey("Geo"))
                {
                    var geoSetting = projectorSetting["Geo"];
                    geoSetting.valueIdx = 0;
                    geoSetting.valueName = "OFF";
                    // Writing the value back stores the change whether IIAPjCmdValueSet is a class
                    // or a struct. Only the inner map is changed, so the outer enumeration is not
                    // affected.
                    projectorSetting["Geo"] = geoSetting;
                }
            }
        }
    }
}
