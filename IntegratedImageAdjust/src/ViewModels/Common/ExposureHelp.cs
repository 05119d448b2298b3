/*
 * Runs automatic exposure for one camera, or for every camera of a content area, behind a progress
 * dialog, then builds one result row per camera for display. ExposureExecute passes three
 * delegates to ProgressBarWindow.ShowDialog. The work delegate calls Exposure for each camera and
 * stores its error code by camera ID. The completion delegate builds ExposureInfoArea rows from
 * those codes and the expected image paths. The abort delegate cancels auto exposure on the
 * controller last chosen. Exposure drives either color exposure (Type 0) or black-level exposure;
 * black-level exposure also saves a capture to the workspace.
 */
using System.Collections.ObjectModel;
using System.IO;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using GarvoLio.Data;
using System;
using System.Collections.Generic;
namespace LorviZa.ViewModels.Common;

public class ExposureHelp
{
    /// <summary>
    /// Applied to the controller only for color exposure; black-level exposure forces 0.
    /// </summary>
    private int _Stacks = 0;
    /// <summary>
    /// The same collection is returned by every call and is refilled only when a run ends without
    /// abort.
    /// </summary>
    private ObservableCollection<ExposureInfoArea> ExposureInfoOutPutResults = new ObservableCollection<ExposureInfoArea> ();

    public ExposureHelp() { }

    public int Stacks
    {
        set { _Stacks = value; }
        get { return _Stacks; }
    }

    /// <summary>
    /// A cameraID of "1" runs every camera in the layout, and any other value names a single
    /// camera. Type 0 selects color exposure and any other value black level; rect is used only for
    /// black level.
    /// </summary>
    public ObservableCollection<ExposureInfoArea> ExposureExecute(string cameraID, ContentsOutlineObject contents, int Type, ExposureType exposureType, RmiaRect rect = new RmiaRect())
    {
        int errorCode = 0;
        // Set before each camera's exposure so the abort delegate cancels the camera that is
        // running.
        CameraController? controller = null;
        bool isCancel = false;
        ContentsOutlineObject contentArea = contents;
        // Keyed by camera ID; Add throws if the layout lists the same camera ID twice.
        Dictionary<string, int> dicErrorCode = new();


        ProgressBarWindow.ShowDialog(null,
            () =>
            {
                AutoAdjustHelp.SetContentAreaProjectorOSD2Off(contentArea);

                if (cameraID.Equals("1"))
                {
                    for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                    {
                        controller = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, contentArea.CamLayoutInfo.CamLayoutList[i].CameraID);
                        errorCode = Exposure(errorCode, contentArea, i, Type, exposureType, rect, Stacks);
                        dicErrorCode.Add(contentArea.CamLayoutInfo.CamLayoutList[i].CameraID, errorCode);
                        // Cancel is checked only after a camera finishes; Abort stops the
                        // exposure of the camera in progress through its controller.
                        if (isCancel)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // FindIndex returns -1 for an unknown camera, and the indexing that follows
                    // then throws.
                    int i = contentArea.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(cameraID));

                    CameraController cameraController = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, contentArea.CamLayoutInfo.CamLayoutList[i].CameraID);
                    controller = cameraController;
                    errorCode = Exposure(errorCode, contentArea, i, Type, exposureType, rect, Stacks);
                    dicErrorCode.Add(cameraID, errorCode);

                    // After colour exposure, GigE cameras go back to live view; other cameras
                    // capture one frame.
                    if (Type == 0)
                    {
                        CameraObject camera = (IIAController.Controller.MasterDataManager.Default.GetObject(cameraID) as CameraObject)!;
                        try
                        {
                            // A missing camera throws here so that the catch logs it and skips the
                            // live or capture step; only InvalidOperationException is caught.
                            if (camera == null) { throw new System.InvalidOperationException("ExposureHelp.cs ExposureExecute cameraInfo is null"); }
                            if (camera.CameraInfo.DeviceType == CameraTypes.GiGE) { cameraController.StartCameraLive(); }
                            else { cameraController.NikonCaptureOneFrame(); }
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
            },
            new Action(() =>
            {
                // After an abort the collection is not cleared, so it still holds the rows of the
                // previous run.
                if (!isCancel)
                {
                    ExposureInfoOutPutResults.Clear();
                    if (cameraID.Equals("1"))
                    {
                        for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                        {
                            ExposureInfoArea exposureInfoArea = new ExposureInfoArea();
                            string currentFolder = ProjectManager.GetInstance().GetWorkspace() + "\\" + contentArea.ObjId;
                            string imageName = "";
                            if (Type == 0)
                            {
                                // E.g. layout index 0 gives
                                // workspace\objId\testK\Cam001\Exposure_image.jpg; the folder
                                // number is the layout position plus one.
                                imageName = currentFolder + string.Format("\\testK\\Cam{0}", (i + 1).ToString("000")) + @"\Exposure_image.jpg";
                            }
                            else
                            {
                                imageName = currentFolder + string.Format("\\testK\\Cam{0}", (i + 1).ToString("000")) + @"\blackLevel_capture.jpg";
                            }

                            exposureInfoArea.ResultImagePath = imageName;
                            exposureInfoArea.CameraID = contentArea.CamLayoutInfo.CamLayoutList[i].CameraID;
                            CameraObject camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentArea.CamLayoutInfo.CamLayoutList[i].CameraID)!;
                            exposureInfoArea.IsFlip = camera.SettingInfo.IsFlip;
                            exposureInfoArea.RotationAngle = camera.SettingInfo.RotationAngle;
                            exposureInfoArea.ContentAreaID = contentArea.ObjId;
                            exposureInfoArea.CameraLayoutIndex = i + 1;
                            exposureInfoArea.CameraName = camera.ObjName;
                            // Every layout camera has an entry here, because this branch runs only
                            // when the work loop was not broken by an abort.
                            int errorCodeShow = dicErrorCode[exposureInfoArea.CameraID];
                            // Code 0 is shown as an empty string and 5 as "5"; the same text is
                            // written back to the layout entry.
                            exposureInfoArea.ResultErrorCodel = errorCodeShow == 0 ? "" : errorCodeShow.ToString();
                            contentArea.CamLayoutInfo.CamLayoutList[i].ExposureResults = exposureInfoArea.ResultErrorCodel;
                            ExposureInfoOutPutResults.Add(exposureInfoArea);
                        }
                    }
                    else
                    {
                        // Lookup matches the work delegate, so the row describes the same camera
                        // that was exposed.
                        int i = contentArea.CamLayoutInfo.CamLayoutList.FindIndex(item => item.CameraID.Equals(cameraID));
                        ExposureInfoArea exposureInfoArea = new ExposureInfoArea();
                        string currentFolder = ProjectManager.GetInstance().GetWorkspace() + "\\" + contentArea.ObjId;
                        string imageName = "";
                        if (Type == 0)
                        {
                            imageName = currentFolder + string.Format("\\testK\\Cam{0}", (i + 1).ToString("000")) + @"\Exposure_image.jpg";
                        }
                        else
                        {
                            imageName = currentFolder + string.Format("\\testK\\Cam{0}", (i + 1).ToString("000")) + @"\blackLevel_capture.jpg";
                        }
                        exposureInfoArea.ResultImagePath = imageName;
                        exposureInfoArea.CameraID = contentArea.CamLayoutInfo.CamLayoutList[i].CameraID;
                        CameraObject camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentArea.CamLayoutInfo.CamLayoutList[i].CameraID)!;
                        exposureInfoArea.CameraName = camera.ObjName;
                        exposureInfoArea.IsFlip = camera.SettingInfo.IsFlip;
                        exposureInfoArea.RotationAngle = camera.SettingInfo.RotationAngle;
                        exposureInfoArea.ContentAreaID = contentArea.ObjId;
                        exposureInfoArea.CameraLayoutIndex = i + 1;
                        int errorCodeShow = dicErrorCode[exposureInfoArea.CameraID];
                        exposureInfoArea.ResultErrorCodel = errorCodeShow == 0 ? "" : errorCodeShow.ToString();
                        contentArea.CamLayoutInfo.CamLayoutList[i].ExposureResults = exposureInfoArea.ResultErrorCodel;
                        ExposureInfoOutPutResults.Add(exposureInfoArea);
                    }
                }
            }),
            LanguageUtils.GetLanguageText("O_CAM_FP_AutoSetUp"),
            LanguageUtils.GetLanguageText("O_CAM_FP_AutoSetUp_Msg_PleaseWait"),
            true, LanguageUtils.GetLanguageText("GL_Abort"), new Action(() =>
            {
                // The flag makes repeated abort clicks cancel only once.
                if (!isCancel)
                {
                    // The controller is still null if abort comes before the first camera starts,
                    // and the null-conditional call then does nothing.
                    controller?.CancelAutoExposure();
                    isCancel = true;
                }
            }));

        return ExposureInfoOutPutResults;
    }

    /// <summary>
    /// 自動曝光閉環
    /// </summary>
    private int Exposure(int errorCode, ContentsOutlineObject contentArea, int CamLayoutindex, int Type, ExposureType exposureType, RmiaRect rect, int _Stacks = 0)
    {
        string captureImage = string.Empty;
        // Resolves the controller again from the layout entry, independent of the one
        // ExposureExecute keeps for abort.
        CameraController controller = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, contentArea.CamLayoutInfo.CamLayoutList[CamLayoutindex].CameraID);
        // Screenshot events from the controller are forwarded as RefreshExposureImage messages.
        controller.ExposureScreenshot += Controller_ExposureScreenshot;

        // Only color exposure uses the configured Stacks value.
        if (Type == 0)
        {
            controller.Stacks = _Stacks;
            errorCode = controller.ExecuteAutoExposureColorOnsite(contentArea.CamLayoutInfo.CamLayoutList[CamLayoutindex].CameraID, exposureType);
            captureImage = "Exposure_image.jpg";
        }
        else
        {
            controller.Stacks = 0;
            errorCode = controller.ExecuteAutoExposureBlackOnsite(contentArea.CamLayoutInfo.CamLayoutList[CamLayoutindex].CameraID, exposureType, rect);
            captureImage = "blackLevel_capture.jpg";
        }

        if (Type != 0)
        {
            // Live view is stopped before the still capture and again after it.
            controller.StopCameraLive();
            string currentFolder = ProjectManager.GetInstance().GetWorkspace() + "\\" + contentArea.ObjId;

            // E.g. CamLayoutindex 2 gives folder Cam003, the same path the completion delegate
            // builds for that camera.
            currentFolder = currentFolder + string.Format("\\testK\\Cam{0}", (CamLayoutindex + 1).ToString("000"));
            if (!Directory.Exists(currentFolder))
            {
                Directory.CreateDirectory(currentFolder);
            }
            currentFolder = currentFolder + "\\" + captureImage;

            controller.Capture(currentFolder);

            // Marked done whatever errorCode the controller returned.
            contentArea.CamLayoutInfo.CamLayoutList[CamLayoutindex].IsExposureGridDone = true;
            controller.StopCameraLive();
        }
        else
        {
            contentArea.CamLayoutInfo.CamLayoutList[CamLayoutindex].IsExposureGridDone = true;
        }

        return errorCode;
    }

    private void Controller_ExposureScreenshot(string cameraId)
    {
        // The camera ID is sent as the message payload under the RefreshExposureImage token.
        WeakReferenceMessenger.Default.Send<string, string>(cameraId, MessageToken.RefreshExposureImage);
    }
}
