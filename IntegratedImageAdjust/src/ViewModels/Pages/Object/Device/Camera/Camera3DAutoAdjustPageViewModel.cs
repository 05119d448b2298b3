/*
 * Drives a camera's auto-adjust page in the simulation: it shows the live camera feed, runs grid
 * detection for the camera's content area, and lists per-projector detection results read back
 * from the workspace. Live frames come from the shared CommonGlobal.Sim_ImageReader, whose
 * ImageLoaded event feeds SimImageSource and the shared zoom window; a full detection stops that
 * feed while it works. The detection commands run their work inside ProgressBarWindow.ShowDialog
 * and return to the UI thread, through Dispatcher.Invoke or a completion delegate, to call
 * ShowDetectGridResult. That method rebuilds CameraInfoOutPutResults from checkpoint.json and the
 * per-camera CSV files. _imageReader is only assigned by StartReceivingImages or
 * StopReceivingImages, so CameraCapture needs Loaded or a detection to have run first.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using Newtonsoft.Json;
using LorviZa.Extensions;
using LorviZa.Common;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Camera;
using LorviZa.Views.Pages.Object.Device;
using LorviZa.Views.Pages.Object.Device.Camera;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CameraInfoArea = LorviZa.ViewModels.Camera.CameraInfoArea;

namespace LorviZa.ViewModels.Pages.Object.Device.Camera
{
  public partial class Camera3DAutoAdjustPageViewModel : BasePageViewModel
  {
    /// <summary>
    /// Camera object looked up once in the constructor from ObjectId; CameraCapture, Zoom and the
    /// image reader all use this instance, and CameraCapture and Zoom log and return when it is
    /// null.
    /// </summary>
    private CameraObject? cameraInfo;

    private UpdateObjectMsg updateObjectMsg;
    /// <summary>
    /// Runs onsite grid detection, checkpoint evaluation, black-level clearing and detection
    /// cancellation for the commands below.
    /// </summary>
    private SimAutoGeoEdgeblendingController _autoGeoBlendController = new SimAutoGeoEdgeblendingController();
    /// <summary>
    /// Not created here; StartReceivingImages and StopReceivingImages both copy the shared
    /// CommonGlobal.Sim_ImageReader into it, and CameraCapture relies on that having happened.
    /// </summary>
    private ImageReader _imageReader;
    /// <summary>
    /// Used by CameraCapture to switch the camera's texture receiver on and off and to poll it for
    /// a frame.
    /// </summary>
    IIAUnityCommunicationNative _iIAUnityCommunicationNative = new IIAUnityCommunicationNative();

    /// <summary>
    /// Shared zoom window taken from the static Camera3DSimSettingPage.Sim_ZoomInPage;
    /// OnImageLoaded pushes each new frame to it while it reports itself open.
    /// </summary>
    private SimZoomInPages zoomInPage;

    /// <summary>
    /// Rebuilt from scratch by every ShowDetectGridResult call; holds at most one model, whose
    /// areas list one entry per projector seen by this camera.
    /// </summary>
    [ObservableProperty]
    ObservableCollection<AutoAdjustPageContentModel> _cameraInfoOutPutResults = new ObservableCollection<AutoAdjustPageContentModel>();

    /// <summary>
    /// True selects detection mode 0 and false selects mode 1 in every detection call in this
    /// class.
    /// </summary>
    [ObservableProperty]
    private bool _isColorModeChecked = true;

    /// <summary>
    /// Latest live frame; OnImageLoaded sets it and Zoom hands it to a newly created zoom window.
    /// </summary>
    [ObservableProperty]
    public BitmapImage _simImageSource;

    public Camera3DAutoAdjustPageViewModel()
    {
      // The explicit cast throws if the object found is not a CameraObject.
      cameraInfo = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
      updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
      IsInit = true;
      IsInit = false;
    }

    public override void UpdateShowData(string strObjId)
    {
      base.UpdateShowData(strObjId);
      // Results are redrawn only when the camera layout for ObjectId is flagged IsDetectGridDone;
      // a missing area or layout leaves the list as it is.
      var cameraOutLine = IIAController.Controller.MasterDataManager.Default.GetSimContentAreasByCameraId(strObjId);
      if (cameraOutLine != null)
      {
        var layout = cameraOutLine.CamLayoutInfo.CamLayoutList.FirstOrDefault(item => item.CameraID.Equals(ObjectId));
        var tempIsDetectGridDone = layout?.IsDetectGridDone ?? false;
        if (tempIsDetectGridDone)
        {
          ShowDetectGridResult();
        }
      }
    }

    [RelayCommand]
    public void Loaded(object obj)
    {
      // Closes any open zoom pages through the messenger before the shared zoom page is reused and
      // the live feed is started.
      WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.CameraZoomInPagesClose);
      zoomInPage = Camera3DSimSettingPage.Sim_ZoomInPage;
      StartReceivingImages();
    }

    [RelayCommand]
    void FilterChecked(object obj)
    {
      // Toggles filtering for one projector layout and re-runs detection on the stored image for
      // just that layout; the checkpoint evaluation runs only when detection returned 0.
      var cameraArea = obj as CameraInfoArea;
      if (cameraArea == null)
      {
        return;
      }

      var contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(cameraArea.ContentOutlineObjId) as ContentsOutlineSimObject;
      if (contentArea != null)
      {
        if (cameraArea.IsActivateChecked)
        {
          // PjLayoutIndex indexes PjLayoutList directly, so it must be within that list's range.
          contentArea.PjLayoutInfo.PjLayoutList[cameraArea.PjLayoutIndex].FilterEnable = true;
        }
        else
        {
          contentArea.PjLayoutInfo.PjLayoutList[cameraArea.PjLayoutIndex].FilterEnable = false;
        }
      }

      // Detection runs even when the content area could not be found, using whatever filter state
      // is already stored.
      ProgressBarWindow.ShowDialog(null, () =>
      {
        int mode = 1; // 4k mode
        if (IsColorModeChecked)
        {
          mode = 0; // color mode
        }
        int result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithImage(ObjectId, mode, cameraArea.PjLayoutIndex);
        if (result == 0)
        {
          result = _autoGeoBlendController.ExecuteCheckPointDataOnsite(ObjectId);
        }

        // The result list and dialogs are UI-bound, so this part is marshalled to the UI thread.
        Application.Current.Dispatcher.Invoke(delegate
        {
          if (result == 0)
          {
            ShowDetectGridResult();

            // Unlike FilterOption, this command also tells listeners that the camera's status
            // changed.
            WeakReferenceMessenger.Default.Send(ObjectId, MessageToken.UpdateCameraStatus);
          }
          else
          {
            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode, "", "");
          }
        });

      }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), false, LanguageUtils.GetLanguageText("GL_Abort"), null);
    }

    [RelayCommand]
    public void FilterOption(object obj)
    {
      var cameraArea = obj as CameraInfoArea;
      // A null argument is logged and the dialog is not opened.
      try
      {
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

      // Opens the filter options dialog modally for this area; only a ButtonResult of 1 leads to
      // re-detection, and any other value leaves the results unchanged.
      var sPages = new FilterOptionPage(cameraArea)
      {
        FilterOptionType = FilterOptionPageViewModel.FilterOptionTypes.Simulation,
        Owner = Application.Current.MainWindow,
      };

      sPages.ShowDialog();
      var result = sPages.ButtonResult;
      if (result == 1)
      {
        ProgressBarWindow.ShowDialog(null, () =>
        {
          int mode = 1; // 4K
          if (IsColorModeChecked)
          {
            mode = 0; // color
          }

          int detecResult = _autoGeoBlendController.ExecuteDetectGridOnsiteWithImage(ObjectId, mode, cameraArea.PjLayoutIndex);
          if (detecResult == 0)
          {
            detecResult = _autoGeoBlendController.ExecuteCheckPointDataOnsite(ObjectId);
          }

          Application.Current.Dispatcher.Invoke(delegate
          {
            if (detecResult == 0)
            {
              ShowDetectGridResult();
            }
            else
            {
              MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode, "", "");
            }
          });

        }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), false, LanguageUtils.GetLanguageText("GL_Abort"), null);
      }
    }

    [RelayCommand]
    public void StartDetection(object obj)
    {
      // The live feed stays stopped for the whole detection and is restarted once the progress
      // dialog returns.
      this.StopReceivingImages();

      // 編集モードがSIMじゃない場合は、SIMメニューに遷移
      if (CommonGlobal.VSEditMode == EditModeType.None)
      {
        CommonGlobal.VSEditMode = EditModeType.CalibrationView;
        WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.UpdateEditModeSelectedSim);
      }
      var contentArea = IIAController.Controller.MasterDataManager.Default.GetSimContentAreasByCameraId(ObjectId);
      if (contentArea == null)
      {
        return;
      }
      // Detection is abandoned before any dialog if any projector layout has no device ID or an
      // empty first device ID.
      foreach (PjLayout item in contentArea.PjLayoutInfo.PjLayoutList)
      {
        if (item.DevicseID.Count <= 0 || string.IsNullOrEmpty(item.DevicseID[0]))
        {
          return;
        }
      }
      // isCancel and result are shared by the three delegates: the work delegate sets result, the
      // abort delegate sets isCancel, and the completion delegate reads both to choose the
      // message.
      bool isCancel = false;
      int result = 0;
      ProgressBarWindow.ShowDialog(null, () =>
      {

        // Filters from earlier runs are wiped on every projector layout before a full detection.
        ClearFilterSetting(contentArea);

        if (contentArea.BindingStates != 2) //SIMが実施済みじゃない場合
        {
          _autoGeoBlendController.ClearBlackLevelHistory(contentArea);
        }

        int mode = 1; // 4K mode
        if (IsColorModeChecked)
        {
          mode = 0; // color mode
        }
        // Unlike the filter commands, this uses the camera-based detection variant and passes no
        // layout index.
        result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithCamera(ObjectId, mode, null, null);

        var cameraController = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, ObjectId);
        var cameraObj = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as CameraObject;
        try
        {
          if (cameraObj == null)
          {
            throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs StartDetection cameraInfo is null");
          }
          // Live view is restarted only for Nikon cameras, whatever the detection result; a
          // missing camera object is logged and skipped.
          if (cameraObj.CameraInfo.DeviceType == CameraTypes.Nikon)
          {
            cameraController.StartCameraLive();
          }
        }
        catch (InvalidOperationException ex)
        {
          LogUtils.Error(ex);
        }

        return;
      }, () =>
      {
        if (result == 0)
        {
          MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CAM_DS_Title"), LanguageUtils.GetLanguageText("O_CAM_DS_Msg"));
          ShowDetectGridResult();

          // Every camera layout entry for this camera is flagged as detected and marked for
          // geometry and mask re-detection.
          contentArea.CamLayoutInfo.CamLayoutList.Where(item => ObjectId?.Equals(item.CameraID) ?? false)
                       .ToList()
                       .ForEach(item =>
                       {
                         item.IsDetectGridDone = true;
                       });

          contentArea.CamLayoutInfo.CamLayoutList.Where(item => ObjectId?.Equals(item.CameraID) ?? false)
                     .ToList()
                     .ForEach(item =>
                     {
                       item.IsReDetectGridForGeo = true;
                     });

          contentArea.CamLayoutInfo.CamLayoutList.Where(item => ObjectId?.Equals(item.CameraID) ?? false)
                     .ToList()
                     .ForEach(item =>
                     {
                       item.IsReDetectGridForMask = true;
                     });

          // Enables feature points on the next camera in list order: with three cameras and this
          // one at index 0, index 1 is enabled; at the last index nothing changes.
          var currentIndex = contentArea.CamLayoutInfo.CamLayoutList.
                           FindIndex(item => item.CameraID.Equals(ObjectId));

          if (currentIndex + 1 < contentArea.CamLayoutInfo.CamLayoutList.Count)
          {
            contentArea.CamLayoutInfo.CamLayoutList[currentIndex + 1].FeaturePointEnable = true;
          }

          WeakReferenceMessenger.Default.Send(ObjectId, MessageToken.UpdateCameraStatus);
        }
        else
        {
          // A failure after an abort shows a warning instead of the detection error.
          if (isCancel)
          {
            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"), null, "", "");
          }
          else
          {
            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_DetectionPointErrorCode, "", "");
          }

        }
      }, LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), true, LanguageUtils.GetLanguageText("GL_Abort"), () =>
      {
        // The guard makes repeated abort clicks cancel only once.
        if (!isCancel)
        {
          _autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
          isCancel = true;
        }
      });
      this.StartReceivingImages();
    }

    [RelayCommand]
    public void OpenContentArea(object obj)
    {

      // Selects the area's content outline first, then about 100 ms later, on a thread-pool
      // thread, requests navigation to page index 3 of that object.
      var cameraInfoArea = obj as CameraInfoArea;
      try
      {
        if (cameraInfoArea == null)
        {
          throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs OpenContentArea cameraInfoArea is null");
        }
        WeakReferenceMessenger.Default.Send<List<string>, string>(new List<string> { cameraInfoArea.ContentOutlineObjId }, MessageToken.DeviceSelected);
        Task.Run(() =>
        {
          Thread.Sleep(100);
          NavigateNewPageRequestMessage msg = new NavigateNewPageRequestMessage();
          msg.ObjectId = cameraInfoArea.ContentOutlineObjId;
          msg.PageIndex = 3;
          WeakReferenceMessenger.Default.Send(msg);
        });
      }
      catch (InvalidOperationException ex)
      {
        LogUtils.Error(ex);
      }
    }

    [RelayCommand]
    public void NavigateToCamera(object obj)
    {
      WeakReferenceMessenger.Default.Send("3", MessageToken.SimCameraPageOnNavigationItem);
    }

    /// <summary>
    /// Resets every projector layout to no filters and filtering off.
    /// </summary>
    private void ClearFilterSetting(ContentsOutlineSimObject contentArea)
    {
      foreach (PjLayout item in contentArea.PjLayoutInfo.PjLayoutList)
      {
        item.FilterList.Clear();
        item.FilterEnable = false;
      }
    }

    private string GetFmpOutputNameForResult(List<string> outputIds)
    {
      var finaleResult = "";
      foreach (var outputId in outputIds)
      {
        FmpObject? currentProjector = null;
        var output = IIAController.Controller.MasterDataManager.Default.GetObject(outputId) as FmpOutput;
        if (output != null)
        {
          currentProjector = IIAController.Controller.MasterDataManager.Default.GetObject(output.ParentId) as FmpObject;
          if (currentProjector != null)
          {
            if (!String.IsNullOrEmpty(finaleResult))
            {
              finaleResult += ", ";
            }
            finaleResult += currentProjector.ObjName + " - " + output.ObjName;
          }
        }
      }
      return finaleResult;
    }

    /// <summary>
    /// Resolves a device ID to its display name for the result entry.
    /// </summary>
    private string GetBaseObjectNameForResult(string outputId)
    {
      return IIAController.Controller.MasterDataManager.Default.GetObject(outputId).ObjName;
    }

    /// <summary>
    /// Finds this camera's content area, reads its checkpoint.json, and builds one result entry per
    /// projector that the camera's layout lists, also refreshing each projector layout's
    /// PjDeviceResultList.
    /// </summary>
    private void ShowDetectGridResult()
    {
      CameraInfoOutPutResults.Clear();
      ContentsOutlineSimObject? contentArea = null;
      List<string> pjObjIdList = null;
      int layoutIndex = 0;
      var contentAreaList = IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true);
      //@@ contentAreaから特定camera該当のcameraInfoを取得する。
      foreach (var outline in contentAreaList)
      {
        for (int i = 0; i < outline.CamLayoutInfo.CamLayoutList.Count; i++)
        {
          if (outline.CamLayoutInfo.CamLayoutList[i].CameraID == ObjectId)
          {
            contentArea = outline;
            pjObjIdList = outline.CamLayoutInfo.CamLayoutList[i].PjObjIdList;
            layoutIndex = i;
            // break leaves only the inner loop; the check below ends the outer one.
            break;
          }
        }
        if (contentArea != null)
        {
          break;
        }
      }

      // With no matching area the result list simply stays empty.
      if (contentAreaList != null && pjObjIdList != null && contentArea != null)
      {
        // Results live under the workspace in a folder named after the content area's ObjId; a
        // missing checkpoint.json leaves the list empty.
        string path = ProjectManager.GetInstance().GetWorkspace();
        path = path + '\\' + contentArea.ObjId;
        string checkPointPath = path + "\\checkpoint.json";
        CheckPointResult? result = null;
        if (File.Exists(checkPointPath))
        {
          result = JsonConvert.DeserializeObject<CheckPointResult>(File.ReadAllText(checkPointPath));
        }

        if (result != null)
        {
          var previousResult = result.result;
          // Keeps only nodes whose second underscore-separated field equals the camera number as
          // text; layoutIndex 0 keeps names whose field is "1".
          var FilterResult = FilterByFileName(previousResult, (layoutIndex + 1).ToString());
          var model = new AutoAdjustPageContentModel();
          for (int i = 0; i < pjObjIdList.Count; i++)
          {
            // Maps each projector ID of this camera to its index in PjLayoutList; that index, not
            // i, is the projector number matched in the file names.
            var pjLayoutIndex = contentArea.PjLayoutInfo.PjLayoutList.FindIndex(item => item.ObjId == pjObjIdList[i]);
            // Picks which device ID of that layout names the entry: with PjLayoutNumS 2, i = 3
            // gives 1.
            var pjIndex = i % contentArea.PjLayoutInfo.PjLayoutNumS;

            // Each projector's stored result list is rebuilt from this checkpoint.
            contentArea.PjLayoutInfo.PjLayoutList[pjLayoutIndex].PjDeviceResultList.Clear();

            CheckPointResult.ResultNode? currResult = GetResultNode(layoutIndex + 1, pjLayoutIndex, FilterResult);
            // Without a result for this projector the method returns at once; the model under
            // construction is not added, so the list stays empty.
            if (currResult == null)
            {
              return;
            }
            var item = currResult;
            // The image path appends the camera number after "Cam00": camera 1 gives Cam001,
            // camera 10 gives Cam0010.
            var areaModel = new CameraInfoArea
            {
              ContentOutlineObjId = contentArea.ObjId,
              AreaTitle = contentArea.ObjName,
              ResultImagePath = path + @"\testK\Cam00" + (layoutIndex + 1) + @"\" + $"white_diff{pjLayoutIndex}.bmp",
              PlantNames = GetBaseObjectNameForResult(contentArea.PjLayoutInfo.PjLayoutList[pjLayoutIndex].DevicseID[pjIndex]),
              Progress = (int)item.effective_point_ratio,
              CvsFilePath = path + '\\' + $"{item.file_name}",
              CsvValidPoint = ShowCheckPoint(path + '\\' + $"{item.file_name}"),
              PjLayoutIndex = pjLayoutIndex,
              IsActivateChecked = contentArea.PjLayoutInfo.PjLayoutList[pjLayoutIndex].FilterEnable
            };
            model.CameraInfoAreas.Add(areaModel);

            var pjDeviceResult = new PjDeviceResult();
            pjDeviceResult._effectivePointRatio = areaModel.Progress;
            contentArea.PjLayoutInfo.PjLayoutList[pjLayoutIndex].PjDeviceResultList.Add(pjDeviceResult);
          }
          // The timestamp shown is the checkpoint's own date, not the time of display.
          model.Time = result.date.ToString("yyyy/MM/dd HH:mm:ss");
          CameraInfoOutPutResults.Add(model);
        }
      }
    }

    /// <summary>
    /// Matches names with exactly three underscore-separated fields, the last ending in .csv:
    /// "a_2_3.csv" is camera 2, projector 3; int.Parse throws if either field is not a number.
    /// </summary>
    public CheckPointResult.ResultNode? GetResultNode(int cameraNum, int pjNum, List<CheckPointResult.ResultNode> FilterResult)
    {
      return FilterResult.FirstOrDefault(item =>
      {
        var parts = item.file_name.Split('_');
        if (parts.Length == 3 && parts[2].EndsWith(".csv"))
        {
          int camera = int.Parse(parts[1]);
          int pjNumber = int.Parse(parts[2].Replace(".csv", ""));
          return camera == cameraNum && pjNumber == pjNum;
        }
        return false;
      });
    }

    /// <summary>
    /// Compares the second field as text, so "01" does not match camera "1"; names with fewer than
    /// two fields are dropped.
    /// </summary>
    public List<CheckPointResult.ResultNode> FilterByFileName(List<CheckPointResult.ResultNode> result, string cameraNum)
    {
      return result.Where(item =>
      {
        var parts = item.file_name.Split('_');
        if (parts.Length >= 2)
        {
          string camera = parts[1];
          return camera == cameraNum;
        }
        return false;
      }).ToList();
    }

    private int GetYValueFromFileName(string fileName)
    {
      var parts = fileName.Split('_');
      if (parts.Length > 2 && parts[2].EndsWith(".csv"))
      {
        return int.Parse(parts[2].Replace(".csv", ""));
      }
      return 0;
    }

    /// <summary>
    /// Returns the points of a checkpoint CSV whose valid column holds the valid marker and whose X
    /// and Y both parse; other rows are skipped. A missing file gives an empty collection, and any
    /// exception returns the points read so far.
    /// </summary>
    private ObservableCollection<Point> ShowCheckPoint(string path)
    {
      ObservableCollection<Point> result = new ObservableCollection<Point>();
      try
      {
        if (File.Exists(path))
        {
          var rawInputs = File.ReadAllLines(path);
          var filterInput = rawInputs.GetTrimValue();
          foreach (var line in filterInput)
          {
            string[] temp = line.Split(",");
            if (temp[CommonConst.READ_CSV_VALID_POINT_COLUMN].Equals(CommonConst.READ_CSV_IS_VALID_POINT))
            {
              var hasX = double.TryParse(temp[CommonConst.READ_CSV_VALID_POINT_X], out double x);
              if (double.TryParse(temp[CommonConst.READ_CSV_VALID_POINT_Y], out double y) && hasX)
              {
                result.Add(new Point(x, y));
              }
            }
          }
        }
        return result;
      }
      catch (Exception ex)
      {
        return result;
      }
    }

    /// <summary>
    /// Grabs one frame from the camera's texture receiver, saves it as a PNG in the capture folder
    /// and reports success; after a normal run the receiver is switched off whether or not a frame
    /// arrived.
    /// </summary>
    [RelayCommand]
    private void CameraCapture()
    {
      var imagePtr = IntPtr.Zero;
      try
      {
        if (cameraInfo == null)
        {
          throw new InvalidOperationException("Camera3DAutoAdjustPageViewModel.cs CameraCapture cameraInfo is null");
        }
      }
      catch (InvalidOperationException ex)
      {
        LogUtils.Error(ex);
        return;
      }
      _iIAUnityCommunicationNative.SetTextureReceiverStatus(cameraInfo.TextureReceiver, true);
      // Polls for about 5 seconds, as ImageReader.CreateCameraImage does; if the native receiver
      // returns no frame in that time, imagePtr stays zero and nothing is saved.
      int MaxTry = 50;
      int currentTry = 0;
      while (imagePtr == IntPtr.Zero && currentTry < MaxTry)
      {
        Thread.Sleep(90);
        imagePtr = _iIAUnityCommunicationNative.GetVideoFrame(cameraInfo.TextureReceiver);
        currentTry++;
      }

      if (imagePtr != IntPtr.Zero)
      {
        uint width = 0;
        uint height = 0;
        // width and height are filled in by getImageBuffer, so they are only valid after this
        // call.
        var cameraBuffer = _imageReader.getImageBuffer(imagePtr, ref width, ref height);
        BitmapImage cameraImage = _imageReader.ByteArrayToBitmapImage(cameraBuffer, (int)width, (int)height);
        var dateTimeSubFix = DateTime.Now.ToString("yyyyMMdd_HHmmss");
        string fileCaptureName = "Capture_" + dateTimeSubFix + ".png";
        string folderPath = ProjectManager.GetInstance().GetCameraCapturePath();
        // The folder path is joined without a separator, so it has to end with one; two captures
        // in the same second write the same name, and FileMode.Create replaces the earlier file.
        string filePath = folderPath + fileCaptureName;

        System.IO.Directory.CreateDirectory(folderPath);

        // Converted to 24-bit BGR and frozen before the ScaleTransform(1, -1) below flips it
        // vertically, so the PNG rows are stored in reverse order from the buffer.
        var convertedBitmapSource = new FormatConvertedBitmap(cameraImage, PixelFormats.Bgr24, null, 0);
        convertedBitmapSource.Freeze();

        var transform = new TransformedBitmap(convertedBitmapSource, new ScaleTransform(1, -1));
        using (FileStream stream = new FileStream(filePath, FileMode.Create))
        {
          PngBitmapEncoder encoder = new PngBitmapEncoder();
          encoder.Frames.Add(BitmapFrame.Create(transform));
          encoder.Save(stream);
        }

        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("SM_SIM_Capture_Title"), LanguageUtils.GetLanguageText("SM_SIM_Capture_Content"));
      }
      _iIAUnityCommunicationNative.SetTextureReceiverStatus(cameraInfo.TextureReceiver, false);
    }

    #region new data receive

    /// <summary>
    /// If the shared reader is still loading, it is stopped and given 600 ms before being pointed
    /// at this page's camera and started again.
    /// </summary>
    private void StartReceivingImages()
    {

      _imageReader = CommonGlobal.Sim_ImageReader;
      if (_imageReader._isLoading)
      {
        this.StopReceivingImages();
        Thread.Sleep(600);
      }
      _imageReader.SimCameraObject = cameraInfo;
      _imageReader.ImageLoaded += OnImageLoaded;
      _imageReader.StartLoading();
    }

    /// <summary>
    /// Once the handler is removed, no further ImageLoaded events reach OnImageLoaded from this
    /// reader.
    /// </summary>
    private void StopReceivingImages()
    {
      _imageReader = CommonGlobal.Sim_ImageReader;
      _imageReader.ImageLoaded -= OnImageLoaded;
      _imageReader.StopLoading();
    }

    /// <summary>
    /// Updates the bound image and mirrors it to the zoom window only while that window reports
    /// itself open.
    /// </summary>
    private void OnImageLoaded(BitmapImage bitmapSource)
    {
      this.SimImageSource = bitmapSource;
      if (zoomInPage != null && zoomInPage.SimZoomInPageStatus())
      {
        zoomInPage.UpdateImage(SimImageSource);
      }
    }

    #endregion new data receive

    /// <summary>
    /// Creates the shared zoom window once, stored statically on Camera3DSimSettingPage, and shows
    /// it only if it is not already open; Nikon passes 450, 600 and GiGE 400, 600 as window
    /// arguments, and other camera types are not shown.
    /// </summary>
    [RelayCommand]
    public void Zoom(object obj)
    {
      try
      {
        if (cameraInfo == null)
        {
          throw new InvalidOperationException("Camera3DAutoAdjustPageViewModel.cs Zoom cameraInfo is null");
        }
      }
      catch (InvalidOperationException ex)
      {
        LogUtils.Error(ex);
        return;
      }
      if (Camera3DSimSettingPage.Sim_ZoomInPage == null)
      {
        zoomInPage = Camera3DSimSettingPage.Sim_ZoomInPage = new SimZoomInPages(SimImageSource, cameraInfo.CameraInfo.DeviceType);
      }
      zoomInPage = Camera3DSimSettingPage.Sim_ZoomInPage;
      if (!zoomInPage.SimZoomInPageStatus())
      {
        if (cameraInfo.CameraInfo.DeviceType == CameraTypes.Nikon)
        {
          PopWindowHelper.ShowWindow(zoomInPage, 450, 600);
        }
        else if (cameraInfo.CameraInfo.DeviceType == CameraTypes.GiGE)
        {
          PopWindowHelper.ShowWindow(zoomInPage, 400, 600);
        }
      }
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
    }
  }
}
