/*
 * Drives a panel that shows one captured image per camera and lets the user step a camera's
 * preview shutter speed up or down, or just recapture. InitCameraList sizes the grid from the
 * content's camera layout, optionally captures each camera into a workspace folder, and builds
 * AZSCameraInfo entries holding shutter index data. It then swaps CameraList on the UI thread.
 * Each command passes a capture delegate and a refresh delegate to ProgressBarWindow.ShowDialog;
 * every capture path depends on contents being resolved in the constructor. The Flip and Scale
 * properties combine into ScaleX/ScaleY, and Scale writes back to the shared CameraUIInfo.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.ViewModels.Common;
using IIAController.Controller;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// This class is related to ContentAreaProjectorAutoZoomShiftPanel.xaml
    /// </summary>
    public partial class ContentAreaProjectorAutoZoomShiftPanelViewModel : BasePageViewModel
    {
        /// <summary>
        /// Resolved once in the constructor; capture paths use its ObjId and InitCameraList reads
        /// its camera layout, so all of them need this set.
        /// </summary>
        private ContentsOutlineObject contents;

        /// <summary>
        /// Per-axis multipliers applied to Scale; 1 leaves the scale as is, e.g. FlipX -1 with
        /// Scale 0.5 gives ScaleX -0.5.
        /// </summary>
        private double flipX = 1;
        private double flipY = 1;
        /// <summary>
        /// Starts from the shared CameraUIInfo.Scale; the Scale setter writes changes back there.
        /// </summary>
        private double scale = ProjectManager.GetInstance().CameraUIInfo.Scale;

        /// <summary>
        /// Set by InitCameraList: one row in horizontal mode, otherwise one column.
        /// </summary>
        [ObservableProperty]
        private int _gridRows = 1;
        [ObservableProperty]
        private int _gridColumns = 1;

        #region

        /// <summary>
        /// Replaced as a whole by InitCameraList rather than edited in place.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<AZSCameraInfo> _cameraList;
        #endregion

        [ObservableProperty]
        private double _templateItemBlackGridWidth = 1920.0;
        [ObservableProperty]
        private double _templateItemBlackGridHeight = 1080.0;
        /// <summary>
        /// Image area is 70% of the black area on each side (1344/1920 = 756/1080 = 0.7).
        /// </summary>
        [ObservableProperty]
        private double _templateItemImageGridWidth = 1344.0;
        [ObservableProperty]
        private double _templateItemImageGridHeight = 756.0;

        /// <summary>
        /// Matches FlipX/FlipY starting at 1, so the initial ScaleX/ScaleY equal the shared scale.
        /// </summary>
        [ObservableProperty]
        private double scaleX = ProjectManager.GetInstance().CameraUIInfo.Scale;
        [ObservableProperty]
        private double scaleY = ProjectManager.GetInstance().CameraUIInfo.Scale;
        [ObservableProperty]
        private int _flipAngle;
        [ObservableProperty]
        private double _flipCenterX;
        [ObservableProperty]
        private double _flipCenterY;

        /// <summary>
        /// for debug
        /// </summary>
        public double FlipX
        {
            get
            {
                return flipX;
            }
            set
            {
                SetProperty(ref flipX, value);
                // Recomputed even if the flip value did not change.
                ScaleX = FlipX * Scale;
            }
        }

        /// <summary>
        /// for debug
        /// </summary>
        public double FlipY
        {
            get
            {
                return flipY;
            }
            set
            {
                SetProperty(ref flipY, value);
                ScaleY = FlipY * Scale;
            }
        }

        /// <summary>
        /// for debug
        /// </summary>
        public double Scale
        {
            get
            {
                return scale;
            }
            set
            {
                // Written to the shared CameraUIInfo before the local field, then both axes are
                // recomputed, e.g. FlipX -1, FlipY 1, Scale 0.8 give ScaleX -0.8, ScaleY 0.8.
                ProjectManager.GetInstance().CameraUIInfo.Scale = value;
                SetProperty(ref scale, value);
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
            }
        }

        public ContentAreaProjectorAutoZoomShiftPanelViewModel()
        {
            IsActive = true;
            if (contents == null)
            {
                // ObjectId comes from the base class; if the object is not a
                // ContentsOutlineObject, contents stays null.
                BaseObject baseObject = MasterDataManager.Default.GetObject(ObjectId);
                if (baseObject is ContentsOutlineObject)
                {
                    contents = (ContentsOutlineObject)baseObject;
                }
            }
        }


        #region
        [RelayCommand]
        private void ExposureUp(AZSCameraInfo cameraInfo)
        {
            ProgressBarWindow.ShowDialog(
                null,
                () =>
                {

                    // カメラシャッタースピードを1段上げる
                    // もし最上位ならばこれ以上段上げできない。
                    if (cameraInfo.ShutterSpeedIndexForPreview > 0)
                    {
                        // A lower index is one step up, so 0 is the top, e.g. 3 becomes 2 and 0
                        // stays 0; a Nikon index of -1 also fails the test and stays.
                        cameraInfo.ShutterSpeedIndexForPreview--;
                    }

                    // Direct cast, so null only when no controller is found; the null-conditional
                    // calls then skip the speed change and the null check below logs it.
                    var controller = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraInfo.CameraID);
                    if (cameraInfo.CameraType == CameraTypes.GiGE)
                    {
                        // For GiGE the index itself is passed as the Aravis speed value, whereas
                        // Nikon maps it through NikonShutterSpeedList.
                        controller?.SetAravisShutterSpeed(cameraInfo.ShutterSpeedIndexForPreview, true);
                    }
                    // A Nikon index of -1 means the stored shutter value is not in the list, so
                    // the camera keeps its current speed.
                    else if (cameraInfo.ShutterSpeedIndexForPreview >= 0)
                    {
                        controller?.SetNikonShutterSpeed(controller.NikonShutterSpeedList[cameraInfo.ShutterSpeedIndexForPreview], true);
                    }

                    // 撮影
                    string filePath = $@"{ProjectManager.GetInstance().GetWorkspace()}\{this.contents.ObjId}\testK\Cam{cameraInfo.Num:D3}";
                    // Folder is workspace\ObjId\testK\Cam plus the three-digit Num, e.g. Num 2
                    // gives Cam002; CreateDirectory does nothing if it already exists.
                    Directory.CreateDirectory(filePath);
                    string capturePath = $@"{filePath}\auto_zoomshift.png";
                    // Removing the old file first means a capture that writes nothing leaves no
                    // previous image at this path.
                    if (File.Exists(capturePath))
                    {
                        File.Delete(capturePath);
                    }

                    try
                    {
                        if (controller != null)
                        {
                            // Live view is stopped, followed by a 500 ms pause before the capture,
                            // and stopped again afterwards.
                            controller.StopCameraLive();
                            Thread.Sleep(500);
                            controller.Capture(@capturePath);
                            controller.StopCameraLive();

                            // カメラシャッタースピードをもとに戻す
                            if (cameraInfo.CameraType == CameraTypes.GiGE)
                            {
                                // The camera is restored to the original speed while
                                // ShutterSpeedIndexForPreview keeps the stepped value, so each
                                // press steps further from the last preview, not from the
                                // original.
                                controller?.SetAravisShutterSpeed(cameraInfo.ShutterSpeedIndexOriginal, true);
                            }
                            else if (cameraInfo.ShutterSpeedIndexOriginal >= 0)
                            {
                                controller?.SetNikonShutterSpeed(controller.NikonShutterSpeedList[cameraInfo.ShutterSpeedIndexOriginal], true);
                            }
                        }
                        else
                        {
                            // Turned into an InvalidOperationException so the catch below logs it;
                            // only that exception type is caught here.
                            throw new InvalidOperationException($"{nameof(ContentAreaProjectorAutoZoomShiftPanelViewModel)}.cs ExposureUp cameraController is null");
                        }
                    }
                    catch (InvalidOperationException ioe)
                    {
                        // Logged without rethrowing, and the refresh delegate below still runs for
                        // the item.
                        LogUtils.Error(ioe);
                    }

                },
                () =>
                {
                    // Refreshes the item's result image after the capture delegate has rewritten
                    // the file.
                    cameraInfo.RefreshResultImage();
                }
            );
        }

        [RelayCommand]
        private void ExposureDown(AZSCameraInfo cameraInfo)
        {
            ProgressBarWindow.ShowDialog(
                null,
                () =>
                {

                    // カメラシャッタースピードを1段下げる
                    // もし最下位ならばこれ以上段下げできない。
                    // A Nikon index of -1 (the stored speed is not in the list) is not stepped, so
                    // the camera keeps its current speed and needs no restore.
                    if (cameraInfo.ShutterSpeedIndexForPreview >= 0 && cameraInfo.ShutterSpeedIndexForPreview < cameraInfo.ShutterSpeedCount - 1)
                    {
                        // Bounded by ShutterSpeedCount - 1, e.g. with the GiGE count of 20 index
                        // 18 becomes 19 and 19 stays; a negative index is never stepped.
                        cameraInfo.ShutterSpeedIndexForPreview++;
                    }

                    var controller = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraInfo.CameraID);
                    if (cameraInfo.CameraType == CameraTypes.GiGE)
                    {
                        controller?.SetAravisShutterSpeed(cameraInfo.ShutterSpeedIndexForPreview, true);
                    }
                    else if (cameraInfo.ShutterSpeedIndexForPreview >= 0)
                    {
                        controller?.SetNikonShutterSpeed(controller.NikonShutterSpeedList[cameraInfo.ShutterSpeedIndexForPreview], true);
                    }

                    // 撮影
                    string filePath = $@"{ProjectManager.GetInstance().GetWorkspace()}\{this.contents.ObjId}\testK\Cam{cameraInfo.Num:D3}";
                    Directory.CreateDirectory(filePath);
                    string capturePath = $@"{filePath}\auto_zoomshift.png";
                    if (File.Exists(capturePath))
                    {
                        File.Delete(capturePath);
                    }

                    try
                    {
                        // Unlike ExposureUp, the null check comes before any capture work, and the
                        // restore sits inside the try.
                        if (controller == null)
                        {
                            throw new InvalidOperationException($"{nameof(ContentAreaProjectorAutoZoomShiftPanelViewModel)}.cs ExposureDown cameraController is null");
                        }
                        controller.StopCameraLive();
                        Thread.Sleep(500);
                        controller.Capture(@capturePath);
                        controller.StopCameraLive();

                        // カメラシャッタースピードをもとに戻す
                        if (cameraInfo.CameraType == CameraTypes.GiGE)
                        {
                            controller?.SetAravisShutterSpeed(cameraInfo.ShutterSpeedIndexOriginal, true);
                        }
                        else if (cameraInfo.ShutterSpeedIndexOriginal >= 0)
                        {
                            controller?.SetNikonShutterSpeed(controller.NikonShutterSpeedList[cameraInfo.ShutterSpeedIndexOriginal], true);
                        }
                    }
                    catch (InvalidOperationException ioe)
                    {
                        LogUtils.Error(ioe);
                    }

                },
                () =>
                {
                    cameraInfo.RefreshResultImage();
                }
            );
        }

        [RelayCommand]
        private void CaptureAgain(AZSCameraInfo cameraInfo)
        {
            ProgressBarWindow.ShowDialog(
                null,
                () =>
                {
                    // 撮影
                    var cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraInfo.CameraID) as CameraController;

                    // Same path as the exposure commands, so all three overwrite the single image
                    // shown for this camera.
                    string filePath = $@"{ProjectManager.GetInstance().GetWorkspace()}\{this.contents.ObjId}\testK\Cam{cameraInfo.Num:D3}";
                    Directory.CreateDirectory(filePath);
                    string capturePath = $@"{filePath}\auto_zoomshift.png";
                    if (File.Exists(capturePath))
                    {
                        File.Delete(capturePath);
                    }

                    try
                    {
                        if (cameraController == null)
                        {
                            throw new InvalidOperationException($"{nameof(ContentAreaProjectorAutoZoomShiftPanelViewModel)}.cs ExposureDown cameraController is null");
                        }
                        // Captures with the camera's current shutter setting; no speed is changed
                        // or restored here.
                        cameraController.StopCameraLive();
                        Thread.Sleep(500);
                        cameraController.Capture(@capturePath);
                        cameraController.StopCameraLive();
                    }
                    catch (InvalidOperationException ioe)
                    {
                        LogUtils.Error(ioe);
                    }
                },
                () =>
                {
                    cameraInfo.RefreshResultImage();
                }
            );
        }

        /// <summary>
        /// With requiresCapturing false, no capture runs and each entry points at whatever file
        /// already exists at its path.
        /// </summary>
        public void InitCameraList(bool requiresCapturing)
        {
            // Counts every layout slot, including ones with no camera ID, so the grid can have
            // more cells than CameraList has items.
            var camCount = this.contents.CamLayoutInfo.CamLayoutList.Count;

            if (this.contents.IsHorizontalMode)
            {
                this.GridRows = 1;
                this.GridColumns = camCount;
            }
            else
            {
                this.GridColumns = 1;
                this.GridRows = camCount;
            }

            ObservableCollection<AZSCameraInfo> tempCameraList = new ObservableCollection<AZSCameraInfo>();

            for (int i = 0; i < this.contents.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                string cameraId = this.contents.CamLayoutInfo.CamLayoutList[i].CameraID;

                // Slots with a null or empty camera ID get no folder, no capture and no entry.
                if (!string.IsNullOrEmpty(cameraId))
                {
                    var cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraId) as CameraController;

                    // 撮影する
                    string filePath = $@"{ProjectManager.GetInstance().GetWorkspace()}\{this.contents.ObjId}\testK\Cam{i + 1:D3}";
                    // The folder number comes from the layout position (i + 1), not from how many
                    // cameras were added, so skipped slots leave gaps, e.g. slot index 2 gives
                    // Cam003. Num is set to the same value so the commands rebuild this path.
                    Directory.CreateDirectory(filePath);
                    string capturePath = $@"{filePath}\auto_zoomshift.png";

                    try
                    {
                        if (cameraController == null)
                        {
                            // A missing controller is logged and that camera is left out of the
                            // list; the loop continues.
                            throw new InvalidOperationException($"{nameof(ContentAreaProjectorAutoZoomShiftPanelViewModel)}.cs InitCameraList cameraController is null");
                        }
                        {
                            // The old file is deleted only when capturing, so a non-capturing call
                            // keeps it.
                            if (requiresCapturing)
                            {
                                if (File.Exists(capturePath))
                                {
                                    File.Delete(capturePath);
                                }
                                cameraController.StopCameraLive();
                                Thread.Sleep(500);
                                cameraController.Capture(@capturePath);
                                cameraController.StopCameraLive();
                            }

                            // Looked up after any capture, so when this is null the image has been
                            // written but the camera is still left out.
                            var camera = MasterDataManager.Default.GetObject(cameraId) as CameraObject;

                            if (camera != null)
                            {
                                AZSCameraInfo cameraInfo = new AZSCameraInfo()
                                {
                                    CameraID = cameraId,
                                    Num = i + 1,
                                    CameraType = camera.CameraInfo.DeviceType,
                                    CameraName = camera.ObjName,
                                    ResultImagePath = capturePath
                                };

                                if (camera.CameraInfo.DeviceType == CameraTypes.GiGE)
                                {
                                    // GiGE uses a fixed count of 20, and the stored Aravis value
                                    // from the first AutoAdjustSettingList entry is used directly
                                    // as the index.
                                    cameraInfo.ShutterSpeedCount = 20;
                                    cameraInfo.ShutterSpeedIndexOriginal = camera.AutoAdjustSettingList[0].AravisShutterSpeed;
                                    cameraInfo.ShutterSpeedIndexForPreview = cameraInfo.ShutterSpeedIndexOriginal;
                                }
                                else
                                {
                                    cameraInfo.ShutterSpeedCount = cameraController.NikonShutterSpeedList.Count;
                                    // FindIndex gives -1 when the stored Nikon speed is not in the
                                    // controller's list; the commands then leave the camera's
                                    // speed alone.
                                    cameraInfo.ShutterSpeedIndexOriginal = cameraController.NikonShutterSpeedList.FindIndex(n => n == camera.AutoAdjustSettingList[0].NikonShutterSpeed);
                                    cameraInfo.ShutterSpeedIndexForPreview = cameraInfo.ShutterSpeedIndexOriginal;
                                }
                                tempCameraList.Add(cameraInfo);
                            }
                            else
                            {
                                throw new InvalidOperationException($"{nameof(ContentAreaProjectorAutoZoomShiftPanelViewModel)}.cs InitCameraList camera is null");
                            }
                        }
                    }
                    catch (InvalidOperationException ioe)
                    {
                        LogUtils.Error(ioe);
                    }
                }
            }

            // コレクションをディスパッチャーを介してUIスレッドで更新する
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The list is built apart and assigned once through the WPF dispatcher, so the
                // view sees a single replacement made on the UI thread; Invoke waits until it is
                // done.
                CameraList = tempCameraList;
            });
        }
        #endregion
    }
}
