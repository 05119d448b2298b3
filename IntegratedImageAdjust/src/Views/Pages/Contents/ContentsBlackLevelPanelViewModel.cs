/*
 * Drives the black-level adjustment page for one content area, identified by ObjectId. The page
 * runs camera auto exposure, runs the black-level auto adjustment through AutoAdjustVm in a loop
 * that can rerun, records each run as a history row, and can restore the device output from a
 * chosen row. A custom calculation polygon is kept in step with CalculationAreaValue on
 * _maskingView. The camera capture, the mask images and LatestBlackLevel.ini all live in the
 * workspace folder named after ObjectId, and _maskingView and _previewVM must be assigned before
 * the area changes or Adjustment or Restore runs. After each recorded run, the history is saved,
 * then the grid is rebuilt, then area, mode and polygon are attached to the newest entry, and
 * finally that row index is written as the latest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using LorviZa.Views.Windows.AutoAdjust.BlackLev;
using LorviZa.Extensions;
using ProjectManager = LorviZa.Controller.ProjectManager;

namespace LorviZa.Views.Pages.Contents;

/// <summary>
///     ContentsBlackLevelPanel.xaml に対する相互作用ロジック
/// </summary>
public partial class ContentsBlackLevelPanelViewModel : BasePageViewModel
{
    /// <summary>
    /// Preview panel model passed to doAutoAdjustBlack; its ImagePath is pointed at
    /// blackLevel_capture.png after Adjustment and Restore. It is used without a null check.
    /// </summary>
    public ContentsMaskingAdjustViewModel.ContentsMaskingAdjustPanelViewModel _previewVM;
    /// <summary>
    /// Masking view that hosts the custom polygon. OnPropertyChanged, Restore and
    /// SetHistoryBlackModelData all dereference it without a null check.
    /// </summary>
    public ContentsMaskingAdjustPanel _maskingView;
    public ContentsBlackLevelPanelViewModel()
    {
        // Backing fields are assigned directly, so no PropertyChanged is raised and the
        // OnPropertyChanged switch does not run during construction.
        _autoAdjustEnable = true;
        _autoCorrectionOnoff = false;
        _selectedHistoryRow = -1;
        _testPtnSWOnOff = true;
        // Every device-side step on this page (test pattern, correction on/off, adjustment,
        // history, restoring the black images) goes through this instance.
        _autoAdjustVm = new ContentsAutoAdjustPanelViewModel();
    }

    /// <summary>
    /// Maps each area choice to localized display text. The text is looked up once, when the
    /// instance is constructed.
    /// </summary>
    public Dictionary<CalculationAreaType, string> CalculationAreaSource { get; set; } = new()
    {
        { CalculationAreaType.Custom, LanguageUtils.GetLanguageText("O_CA_Custom") },
        { CalculationAreaType.Geo, LanguageUtils.GetLanguageText("O_CA_Geo") },
        { CalculationAreaType.All, LanguageUtils.GetLanguageText("O_CA_All") },
    };

    public Dictionary<CalculationModeType, string> CalculationModeSource { get; set; } = new()
    {
        { CalculationModeType.Pixel, LanguageUtils.GetLanguageText("O_CA_Pixel") },
        { CalculationModeType.Region, LanguageUtils.GetLanguageText("O_CA_Region") },
    };

    /// <summary>
    /// A change of this value adds or removes the custom polygon in OnPropertyChanged, and
    /// Adjustment uses it to choose how masking_black.png is built.
    /// </summary>
    [ObservableProperty] private CalculationAreaType _calculationAreaValue;

    [ObservableProperty] private CalculationModeType _calculationModeValue;
    [ObservableProperty] private ObservableCollection<ContentsBlackLevelPanelViewModel> _cameraList;
    [ObservableProperty] private string? _selectValue;
    /// <summary>
    /// Holds one row per BlackLevelHistory entry, in the same order, so a row index doubles as a
    /// history index for Restore, RecoveryFmpBlackPng and SaveLatestData.
    /// </summary>
    [ObservableProperty] private ObservableCollection<ExecuteResult> _dataGridItemSource = new ObservableCollection<ExecuteResult>();
    [ObservableProperty] private bool _autoAdjustEnable;
    [ObservableProperty] private bool _autoCorrectionOnoff;
    /// <summary>
    /// A value of -1 means no row is selected. Selecting a row turns RestoreEnable on, and nothing
    /// in this class turns it back off.
    /// </summary>
    [ObservableProperty]
    private int _selectedHistoryRow = -1;
    [ObservableProperty] private ContentsAutoAdjustPanelViewModel _autoAdjustVm;
    [ObservableProperty]
    private string _baseWorkPath = "";
    [ObservableProperty] private bool _testPtnSWOnOff = true;
    [ObservableProperty] private bool _restoreEnable;
    [ObservableProperty] private bool _isExposureDone;
    [ObservableProperty] private bool _isAutomaticChecked = true;
    [ObservableProperty] private bool _isManualChecked;
    /// <summary>
    /// When true, Adjustment skips its exposure warning; GetCameraSettingFromPre sets it.
    /// </summary>
    [ObservableProperty] private bool _isLastChecked;
    [ObservableProperty] private bool _isLastEnabled;
    /// <summary>
    /// The code here adds and removes entries only under _polygonGuid, so Count acts as a flag for
    /// whether the custom polygon is currently present.
    /// </summary>
    public Dictionary<String, CubicBezierPolygon> Polygon { get; set; } = new Dictionary<string, CubicBezierPolygon>();
    /// <summary>
    /// Generated per instance; the same key names the polygon both in Polygon and in the masking
    /// view's UI elements.
    /// </summary>
    public String _polygonGuid = Guid.NewGuid().ToString();
    /// <summary>
    /// Name of the file in the content area's workspace folder that holds "HistoryNo=&lt;row
    /// index&gt;".
    /// </summary>
    public static string LatestBlackLevelFileName = "LatestBlackLevel.ini";

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // The base call raises the notification before the side effects below run.
        base.OnPropertyChanged(e);

        switch (e.PropertyName)
        {
            case nameof(SelectedHistoryRow):
                if (SelectedHistoryRow >= 0)
                {
                    RestoreEnable = true;
                }
                break;
            case nameof(CalculationAreaValue):
                // For Custom, a polygon is created at the fixed coordinates passed below only if
                // none exists. The toolbar is then shown with the selector tool active.
                if (CalculationAreaValue == CalculationAreaType.Custom)
                {
                    // This guard stops a second polygon being added when Restore has already
                    // placed one, or when the area returns to Custom.
                    if(Polygon.Count<1)
                    { 
                        _maskingView.AddPolygon(_polygonGuid, 1, CubicBezierPolygon.AddShapeUIType.BlackLevelPage,576, 324, 760, 340);
                        _maskingView.SetMask(true);
                        _maskingView.SetMaskSelected(_polygonGuid, true, false, 1, false);
                        Polygon.Add(_polygonGuid, _maskingView.GetCurrentpolygon);
                    }
                    _maskingView.m_ViewModel.ToolbarVisible = "Visible";
                    _maskingView.toolBar.SelectTools = SelectTools.Selector;
                }
                else
                {
                    // Any other area removes the polygon and hides the mask and toolbar. Switching
                    // back to Custom recreates the default shape, so earlier edits return only
                    // through Restore.
                    _maskingView.RemoveUIElement(_polygonGuid);
                    Polygon.Remove(_polygonGuid);
                    _maskingView.m_ViewModel.ToolbarVisible = "Hidden";
                    _maskingView.SetMask(false);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Runs auto exposure on the first camera of the content area, then captures a reference image
    /// to blackLevel_capture.png.
    /// </summary>
    [RelayCommand]
    public void AutoSetup(object obj)
    {
        int errorCode = 0;
        // 自動露光処理開始
        var contentArea = MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
        CameraObject? cameraInfo = null;
        try
        {
            if (contentArea == null)
            {
                // The exception is thrown and caught locally so the error is logged with its
                // location; the command then returns without showing any dialog.
                throw new InvalidOperationException(DebugInfo.FormatMessage(
                "contentArea is null", DebugInfo.GetLocation()));
            }
        }
        catch (InvalidOperationException ex)
        {
            LogUtils.Error(ex);
            return;
        }

        // Only the first camera layout entry is used. An empty list, an empty CameraID or an
        // object that is not a CameraObject leaves cameraInfo null, and the method returns
        // silently.
        if (contentArea.CamLayoutInfo.CamLayoutList.Count > 0 && !string.IsNullOrEmpty(contentArea.CamLayoutInfo.CamLayoutList[0].CameraID))
        {
            cameraInfo = MasterDataManager.Default.GetObject(contentArea.CamLayoutInfo.CamLayoutList[0].CameraID) as CameraObject;
        }
        if (cameraInfo == null)
        {
            return;
        }
        bool isCancel = false;
        CameraController cameraController = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraInfo.ObjId);
        // Three delegates are passed: one doing the exposure and capture, one reporting the
        // outcome, and one wired to the abort button.
        ProgressBarWindow.ShowDialog(null, () =>
        {
            // The exposure region is the bounding box of the checkpoint points, or a default
            // rectangle when no points are found.
            RmiaRect rect = CalcDetectGridRect(cameraInfo.ObjId);

            // errorCode is written here and read in the next delegate. Zero sets IsExposureDone,
            // which suppresses Adjustment's warning; any other value shows the exposure error.
            errorCode = cameraController.ExecuteAutoExposureBlackOnsite(cameraInfo.ObjId, ExposureType.BlackLevel, rect);
            // A 200 ms pause separates the exposure call from the capture.
            Thread.Sleep(200);

            // 現在のカメラ画像
            string parentWorkingPath = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(),contentArea.ObjId);
            Directory.CreateDirectory(parentWorkingPath);
            // This is the same file that Adjustment and Restore later overwrite and show in the
            // preview.
            string path = string.Format("{0}\\blackLevel_capture.png", parentWorkingPath);
            cameraController.Capture(path);
        }, () =>
        {
            if (errorCode != 0)
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ExposureErrorCode, "", "");
            }
            else
            {
                this.IsExposureDone = true;
            }
        }, LanguageUtils.GetLanguageText("O_CA_Bk_CameraSetup"), LanguageUtils.GetLanguageText("O_CAM_FP_AutoSetUp_Msg_PleaseWait"), true, LanguageUtils.GetLanguageText("GL_Abort"), () =>
        {
            // The flag makes repeated abort presses call CancelAutoExposure once.
            if (!isCancel)
            {
                cameraController.CancelAutoExposure();
                isCancel = true;
            }
        });
    }
    /// <summary>
    /// Selects the first camera of the content area as the device, then requests navigation to that
    /// camera's page with PageIndex 1 and SegmentIndex 1.
    /// </summary>
    [RelayCommand]
    public void NavigateToCamera(object obj)
    {
        var contentArea = MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
        CameraObject? cameraInfo = null;
        try
        {
            if (contentArea == null)
            {
                throw new InvalidOperationException(DebugInfo.FormatMessage(
                "contentArea is null", DebugInfo.GetLocation()));
            }
        }
        catch (InvalidOperationException ex)
        {
            LogUtils.Error(ex);
            return;
        }

        if (contentArea.CamLayoutInfo.CamLayoutList.Count > 0 && !string.IsNullOrEmpty(contentArea.CamLayoutInfo.CamLayoutList[0].CameraID))
        {
            cameraInfo = MasterDataManager.Default.GetObject(contentArea.CamLayoutInfo.CamLayoutList[0].CameraID) as CameraObject;
        }
        if (cameraInfo == null)
        {
            return;
        }

        // DeviceSelected is sent synchronously. The navigation request is sent from a pool task
        // after a 100 ms pause, so it follows the selection instead of going out in the same call.
        WeakReferenceMessenger.Default.Send(new List<string>(new string[] { cameraInfo.ObjId }), MessageToken.DeviceSelected);
        Task.Run(() => {
            System.Threading.Thread.Sleep(100);
            var message = new NavigateNewPageRequestMessage();
            message.ObjectId = cameraInfo.ObjId;
            message.PageIndex = 1;
            message.SegmentIndex = 1;
            WeakReferenceMessenger.Default.Send(message);
        });
    }
    [RelayCommand]
    public void CorrectionEnableSwitch(object obj)
    {
        // The parameter must be a boolean: a null value makes the (bool) cast on the next line
        // throw InvalidOperationException.
        bool? ChkValue = (bool?)obj;

        AutoAdjustVm.SetBlackCorrectionEnable((bool)ChkValue);
    }
    [RelayCommand]
    public void TestPtnEnableSwitch(object obj)
    {
        bool? ChkValue = (bool?)obj;
        // Only an explicit false turns the test pattern off. True or null falls to the else branch
        // and opens the test pattern through the geometry left panel.
        if (ChkValue == false)
        {
            AutoAdjustVm.AllFmpSetTestPattern("OFF");
        }
        else
        {
            // The casts below assume the window's WorkAreaLeft content is a FrameworkElement whose
            // DataContext is a GeometryLeftViewModel; anything else throws.
            var leftFloatingWindow = IntegratedImageAdjust.App.GetService<LeftFloatingWindow>();
            if (leftFloatingWindow != null)
            {
                ((GeometryLeftViewModel)((FrameworkElement)leftFloatingWindow.WorkAreaLeft.Content).DataContext).OpenTestPattern("false");
            }
        }
    }

    /// <summary>
    /// Runs black-level auto adjustment, with reruns and history recording, then restores device
    /// output, captures a preview, and may offer a rerun in Pixel mode.
    /// </summary>
    [RelayCommand]
    public void Adjustment(object obj)
    {
        // Aborts when the device update reply is the string "False"; any other reply continues.
        if (WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId)).Response.Equals("False"))
        {
            return;
        }

        // Warns when neither AutoSetup succeeded nor last settings were chosen. Accepting sets
        // IsExposureDone, so later runs skip this prompt.
        if (this.IsExposureDone == false && IsLastChecked == false)
        {
            bool? result = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_OnSite_CABLNE_Title"), LanguageUtils.GetLanguageText("WM_OnSite_CABLNE_Content"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel")) { MessageIcon = MessageBoxWindow.IconType.Warning }.ShowDialog();
            
            if (result == true)
            {
                this.IsExposureDone = true;
            }
            else
            {
                return;
            }
        }
        
        var contentArea = MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
        if (contentArea == null)
        {
            return;
        }

        // Stops early when the disk space check, given 3, fails.
        if (!Utilities.Utilities.CheckDiskSpaceForAutoAdjust(contentArea, 3))
        {
            return;
        }

        String workingPath = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contentArea.ObjId);

        // Deletes the per-projector outputs of earlier runs, numbered from 01. With two
        // projectors, black_polygon_01.json, black_polygon_02.json, projector_black_01.png and
        // projector_black_02.png are removed.
        for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
        {
            string black_polygonPath = workingPath + "\\black_polygon_" + (i + 1).ToString("00") + ".json";
            if (System.IO.File.Exists(black_polygonPath))
            {
                System.IO.File.Delete(black_polygonPath);
            }
            
            string resultProjectorBlack = workingPath+ "\\projector_black_" + (i + 1).ToString("00") + ".png";
            if (System.IO.File.Exists(resultProjectorBlack))
            {
                System.IO.File.Delete(resultProjectorBlack);
            }
        }
        
        
        // Loop state: stopLoop starts true, so the body runs once unless a rerun is accepted.
        // initState holds only on the first pass, mode moves from 0 to 1 on a rerun, and
        // rerunCount caps the reruns.
        int iRet = -1;
        bool stopLoop = true;
        bool initState = true;
        // The user's correction setting is saved so it can be restored on cancel, and turned off
        // while the adjustment runs.
        bool beforeAutoCorrectionOnoff = this.AutoCorrectionOnoff;
        this.AutoCorrectionOnoff = false;
        int mode = 0;
        bool isRerun = false;
        int rerunCount = 0;
        bool isCancel = false;
        do
        {
            // Once a rerun has been accepted, initState stays false for every later pass.
            if(isRerun)
            {
                initState = false;
            }
            string titleMesssage = LanguageUtils.GetLanguageText("O_CA_GB_Running");
            string contentMessage = LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait");

            ProgressBarWindow.ShowDialog(null, () =>
            {
                // The adjustment reads its mask from testK\Cam001\masking_black.png. Non-Custom
                // areas write an all-white image there; Custom writes the inverted
                // mask_black_01.png.
                String MaskingImagePath = string.Format("{0}\\{1}\\testK\\Cam001", ProjectManager.GetInstance().GetWorkspace(), ObjectId) + "\\masking_black.png"; //マスキング画像
                if (CalculationAreaValue != CalculationAreaType.Custom)
                {
                    ContentsOutlineObject contentsOutlineObject = MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
                    CameraObject cameraObject = MasterDataManager.Default.GetObject(
                        contentsOutlineObject?.CamLayoutInfo.CamLayoutList[0].CameraID
                        ) as CameraObject;
                    if (cameraObject != null)
                    {
                        // The white image matches the camera's width and height taken from its
                        // settings.
                        CreateWhitePngFile(cameraObject.SettingInfo.ImageWidth, cameraObject.SettingInfo.ImageHeight, MaskingImagePath);
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage(
                            "cameraObject is null", DebugInfo.GetLocation()));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
                else
                {
                    String customMaskingPath = ProjectManager.GetInstance().GetWorkspace() + "\\" + ObjectId + "\\mask_black_01.png";
                    // If mask_black_01.png does not exist, masking_black.png is not rewritten on
                    // this pass.
                    if (File.Exists(customMaskingPath))
                    {
                        BitmapSource mask = new BitmapImage(new Uri(customMaskingPath, UriKind.Absolute));
                        // The mask is converted to grayscale and inverted before being saved as
                        // the masking image.
                        mask = InvertIMG(mask);
                        var encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(mask));
                        using (var outPutFile = new FileStream(MaskingImagePath, FileMode.Create, FileAccess.Write))
                        {
                            encoder.Save(outPutFile);
                        }
                    }
                }
                // iRet is written here and read once ShowDialog returns, so the checks below see
                // this pass's result.
                iRet = AutoAdjustVm.doAutoAdjustBlack(_previewVM, isRerun, mode, initState, CalculationAreaValue, CalculationModeValue);
            }, () =>
            {

                return;
            }, titleMesssage, contentMessage, true, LanguageUtils.GetLanguageText("GL_Abort"),
                () =>
                {
                    // Abort cancels the adjustment and sets isCancel; the loop then breaks before
                    // any history is recorded.
                    AutoAdjustVm.cancelAutoAdjustBlack();
                    isCancel = true;
                });
            // キャンセルフラグを立てたら以降の処理は行わない
            if (isCancel == true)
            {
                break;
            }

            // Both 0 and 7006 record a history entry, 0 as OK and 7006 as NG; 7006 also offers a
            // rerun.
            if (iRet == 0 || iRet == 7006)
            {
                if (iRet == 0)
                {
                    AutoAdjustVm.SaveHistory(AdjustResultTypes.AutoAdjustOK);
                }
                else
                {
                    AutoAdjustVm.SaveHistory(AdjustResultTypes.AutoAdjustNG);
                }
                // The order matters. SaveHistory appends the entry, the grid is rebuilt from the
                // history, the newest entry gets area, mode and polygon, and that row is saved as
                // latest; with 3 rows, HistoryNo=2 is written.
                RefreshHistoryView();
                SetHistoryBlackModelData();
                SaveLatestData(DataGridItemSource.Count-1);

                if (iRet == 0)
                {
                    stopLoop = true;
                    titleMesssage = LanguageUtils.GetLanguageText("O_CA_GB_Msg_Completed");
                    contentMessage = LanguageUtils.GetLanguageText("O_CA_Bk_Msg_Completed");
                    MessageBoxWindow.ShowDialog(null, titleMesssage, contentMessage);
                }
                else
                {
                    // A rerun is offered up to 99 times. After 99 reruns the 100th NG run ends
                    // with the failure message instead.
                    if (rerunCount < 99)
                    {
                        rerunCount += 1;
                        titleMesssage = "O_CA_Msg_NotCompleted";
                        contentMessage = "O_CA_Bk_Msg_NotCompleted_ReRun";
                        string confirmButton = "GL_Continue";
                        var result = RerunConfirmBlackLevAutoAdjustPopWindow.ShowWarningDialog(null, titleMesssage, contentMessage, confirmButton, "O_CA_Bk_Done", this);
                        if (result != null && result == true)
                        {
                            // The next pass calls doAutoAdjustBlack with isRerun true, mode 1 and
                            // initState false.
                            isRerun = true;
                            mode = 1;
                            stopLoop = false;
                        }
                        else
                        {
                            stopLoop = true;
                        }
                    }
                    else
                    {
                        stopLoop = true;
                        titleMesssage = LanguageUtils.GetLanguageText("O_CA_Bk_Msg_Failed");
                        contentMessage = LanguageUtils.GetLanguageText("O_CA_Bk_Msg_Failed_2");
                        MessageBoxWindow.ShowDialog(null, titleMesssage, contentMessage);
                    }
                }
            }
            else
            {
                // Listed codes show their specific errors. 7008 shows nothing here and is handled
                // after restoration, and unlisted codes show a generic failure; every one of these
                // ends the loop.
                switch (iRet)
                {
                    case 7001:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadEBinfoDataErrorCode, "", "");
                        break;
                    case 7002:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointDataErrorCode, "", "");
                        break;
                    case 7004:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_AreaExtractionErrorCode, "", "");
                        break;
                    case 7005:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadFileErrorCode, "", "");
                        break;
                    case 7007:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_SamplingAreaErrorCode, "", "");
                        break;
                    case 7008:
                        break;
                    default:
                        titleMesssage = LanguageUtils.GetLanguageText("O_CA_Bk_Msg_Failed");
                        contentMessage = LanguageUtils.GetLanguageText("O_CA_Bk_Msg_Failed_1");
                        MessageBoxWindow.ShowDialog(null, titleMesssage, contentMessage);
                        break;
                }
                stopLoop = true;
            }

        } while (!stopLoop);

        // Restoration runs after the loop in every outcome, including cancel and errors.
        String previewImagePath = string.Format("{0}\\blackLevel_capture.png", workingPath);
        ProgressBarWindow.ShowDialog(null, () =>
        {
            // ~16 is the bitwise complement of 16: every flag bit is set except the one with value
            // 16. It is passed as RestoreSettingType to restore the FMP settings saved before the
            // adjustment.
            var status = ~16;
            AutoAdjustVm.RestoreAllFmpOutputSetting(ProjectManager.GetInstance().BeforeAutoAdjustFmpSettings, (RestoreSettingType)status);
            // On cancel, the previous correction switch and the row recorded in
            // LatestBlackLevel.ini are restored. Otherwise, correction is turned on and the newest
            // history row's black image is loaded.
            if (isCancel == true)
            {
                AutoAdjustVm.SetAllFmpBlackLevelOnOff(beforeAutoCorrectionOnoff);
                RestoreLatestData();
            }
            else
            {
                this.AutoCorrectionOnoff = true;
                if (DataGridItemSource.Count > 0)
                {
                    AutoAdjustVm.RecoveryFmpBlackPng(DataGridItemSource.Count-1);
                }
            }

             // A 2000 ms pause separates the device changes from the preview capture.
             Thread.Sleep(2000);

            // The as cast leaves cameraController null for a missing or other-typed controller,
            // which is logged below instead of throwing.
            CameraController cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, contentArea.CamLayoutInfo.CamLayoutList[0].CameraID) as CameraController;
            if (cameraController != null)
            {
                cameraController.Capture(previewImagePath);
            }
            else
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage(
                    "cameraController is null", DebugInfo.GetLocation()));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }, () =>
        {
            if (isCancel == true)
            {
                AutoCorrectionOnoff = beforeAutoCorrectionOnoff;
            }
            else 
            {
                this.AutoCorrectionOnoff = true;
            }
            // The path is the same on every run while the file contents change, so clearing it
            // first makes the second assignment a real change.
            _previewVM.ImagePath = "";
            _previewVM.ImagePath = previewImagePath;
        });

        // For 7008 the user may switch to Pixel mode. Accepting sets CalculationModeValue and runs
        // this command again with the same parameter.
        if (iRet == 7008)
        {
            bool? result = MessageBoxWindow.ShowWarningDialog(null, "O_CA_Bk_SwitchPixel", "WM_Onsite_ABSwitchPixel_Content", "O_CA_Bk_RunPixelMode", "GL_Cancel");
            if (result== true) {
                CalculationModeValue = CalculationModeType.Pixel;
                AdjustmentCommand?.Execute(obj);
            }
        }
    }
    /// <summary>
    /// Re-applies the selected history row to the devices, captures a preview, and restores that
    /// row's polygon, area and mode into the page.
    /// </summary>
    [RelayCommand]
    public void Restore(object sender)
    {
        // With no row selected (-1), nothing happens.
        if (SelectedHistoryRow >= 0)
        {
            if (WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId)).Response.Equals("False"))
            {
                return;
            }
            IsInit = true;
            this.AutoCorrectionOnoff = true;
            IsInit = false;

            var contentArea = MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            try
            {
                if (contentArea == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage(
                    "contentArea is null", DebugInfo.GetLocation()));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            String workingPath = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contentArea.ObjId);
            String previewImagePath = string.Format("{0}\\blackLevel_capture.png", workingPath);
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // The steps run in order: correction on/off, the selected row's black image, the
                // black test pattern, a 2000 ms pause, then the capture.
                AutoAdjustVm.SetAllFmpBlackLevelOnOff(AutoCorrectionOnoff);

                AutoAdjustVm.RecoveryFmpBlackPng(SelectedHistoryRow);

                AutoAdjustVm.AllFmpSetBlackTestPattern();

                Thread.Sleep(2000);
               
                CameraController cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, contentArea.CamLayoutInfo.CamLayoutList[0].CameraID) as CameraController;
                if (cameraController != null)
                {
                    cameraController.Capture(previewImagePath);
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage(
                        "cameraController is null", DebugInfo.GetLocation()));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }, () =>
            {
                _previewVM.ImagePath = "";
                _previewVM.ImagePath = previewImagePath;
            });

            // The row index is used directly as the history index, which holds because
            // RefreshHistoryView adds one row per entry in order. An index past the list's end
            // throws ArgumentOutOfRangeException.
            AutoAdjustHistory? blackLevelDataModel = contentArea.CamLayoutInfo.CamLayoutList[0].BlackLevelHistory[SelectedHistoryRow];
            if (blackLevelDataModel != null)
            {
                // The stored polygon is rebuilt only when both point lists are non-empty;
                // otherwise any existing polygon is removed.
                if (blackLevelDataModel.BlackLevelData.PointCollection.Count>0 && blackLevelDataModel.BlackLevelData.ContrlPointCollection.Count >0)
                {
                    // The old entry is removed first because Dictionary.Add throws on a duplicate
                    // key.
                    Polygon.Remove(_polygonGuid);
                    _maskingView.RemoveUIElement(_polygonGuid);
                    _maskingView.AddPolygon(_polygonGuid, 1, CubicBezierPolygon.AddShapeUIType.BlackLevelPage, blackLevelDataModel.BlackLevelData.PointCollection, blackLevelDataModel.BlackLevelData.ContrlPointCollection, blackLevelDataModel.BlackLevelData.CanvasLeft, blackLevelDataModel.BlackLevelData.CanvasTop);
                    _maskingView.SetMaskSelected(_polygonGuid, true, false, 1, false);
                    Polygon.Add(_polygonGuid, _maskingView.GetCurrentpolygon);
                }
                else if (Polygon.Count >0)
                {
                    Polygon.Remove(_polygonGuid);
                    _maskingView.RemoveUIElement(_polygonGuid);
                }
                // The polygon is placed before the area is set. A change to Custom therefore finds
                // Polygon non-empty and skips the default shape, while a change away from Custom
                // removes it.
                CalculationAreaValue = blackLevelDataModel.BlackLevelData.CalculationAreaValue;
                CalculationModeValue = blackLevelDataModel.BlackLevelData.CalculationModeValue;
            }
            // The selected row becomes the latest, so a later cancelled adjustment returns to it.
            SaveLatestData(SelectedHistoryRow);
        }
    }

    /// <summary>
    /// Rebuilds the grid rows from the first camera layout's BlackLevelHistory.
    /// </summary>
    public void RefreshHistoryView()
    {
        var contentArea = MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
        if (contentArea != null)
        {
            DataGridItemSource.Clear();
            var camLinfo = contentArea.CamLayoutInfo.CamLayoutList[0];
            foreach (var history in camLinfo.BlackLevelHistory)
            {
                var executeResult = new ExecuteResult();
                // The entry at index 0 is labelled as the original with a "---" result. Later
                // entries strip "Attempt" from their name, so "Attempt3" is shown as the localized
                // attempt label followed by "3".
                if (camLinfo.BlackLevelHistory.IndexOf(history) == 0)
                {
                    executeResult.Date = history.UpdateTime;
                    executeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Original");
                    executeResult.Result = "---";
                }
                else
                {
                    string hisName = history.Name.Replace("Attempt", "");
                    executeResult.Date = history.UpdateTime;
                    executeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Attempt") + hisName;
                    // Results other than OK or NG leave the Result column unset.
                    if (history.AdjustResult == AdjustResultTypes.AutoAdjustOK)
                    {
                        executeResult.Result = LanguageUtils.GetLanguageText("GL_OK");
                    }
                    else if (history.AdjustResult == AdjustResultTypes.AutoAdjustNG)
                    {
                        executeResult.Result = LanguageUtils.GetLanguageText("O_CA_NotCompleted");
                    }
                }
                DataGridItemSource.Add(executeResult);
            }
        }

    }
    /// <summary>
    /// Attaches the current area, mode and, for Custom, the polygon to the last history entry;
    /// earlier entries are left as they are. With four entries, only index 3 changes, and an empty
    /// history changes nothing.
    /// </summary>
    public void SetHistoryBlackModelData()
    {
        List<AutoAdjustHistory> blackLevelHistory = (MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject)?.CamLayoutInfo.CamLayoutList[0].BlackLevelHistory;
        try
        {
            if (blackLevelHistory == null)
            {
                throw new InvalidOperationException(DebugInfo.FormatMessage(
                "blackLevelHistory is null", DebugInfo.GetLocation()));
            }
        }
        catch (InvalidOperationException ex)
        {
            LogUtils.Error(ex);
            return;
        }
        for (int i = 0; i < blackLevelHistory.Count; i++)
        {
            BlackLevelDataModel blackLevelDataModel = new BlackLevelDataModel();
            if (i == blackLevelHistory.Count - 1)
            {
                // Points are copied only for the Custom area with a polygon present. The (int)
                // cast truncates each coordinate, so 12.7 becomes 12.
                if (_maskingView.GetCurrentpolygon != null && CalculationAreaValue == CalculationAreaType.Custom)
                {
                    foreach (var point in _maskingView.GetCurrentpolygon.PointCollection)
                    {
                        blackLevelDataModel.PointCollection.Add(new IIAPoint() { X = (int)point.X, Y = (int)point.Y });
                    }

                    foreach (var contrlpoint in _maskingView.GetCurrentpolygon.ContrlPointCollection)
                    {
                        blackLevelDataModel.ContrlPointCollection.Add(new IIAPoint() { X = (int)contrlpoint.X, Y = (int)contrlpoint.Y });
                    }
                    blackLevelDataModel.CanvasLeft = _maskingView.GetCurrentpolygon.CanvasLeft;
                    blackLevelDataModel.CanvasTop = _maskingView.GetCurrentpolygon.CanvasTop;
                }
                // Mode and area are stored even when no polygon points were copied.
                blackLevelDataModel.CalculationModeValue = CalculationModeValue;
                blackLevelDataModel.CalculationAreaValue = CalculationAreaValue;
                blackLevelHistory[i].BlackLevelData = blackLevelDataModel;
            }
        }
    }

    /// <summary>
    /// Finds the first content area whose layouts include the camera, reads its checkpoint.json,
    /// and returns the bounding box of the valid points in every listed result file.
    /// </summary>
    private RmiaRect CalcDetectGridRect(string camObjId)
    {
        ContentsOutlineObject outline = null;
        List<string> pjList = null;
        // コンテント・エリア
        foreach (var content in MasterDataManager.Default.ContentAreaList())
        {
            foreach (var camlyt in content.CamLayoutInfo.CamLayoutList)
            {
                if (camlyt.CameraID == camObjId)
                {
                    outline = content;
                    pjList = camlyt.PjObjIdList;
                    // This break leaves only the inner loop; the check below ends the outer one.
                    break;
                }
            }
            if (outline != null)
            {
                break;
            }
        }

        RmiaRect rmiaRect = new RmiaRect();
        if ((outline != null) && (pjList != null))
        {
            // 作業フォルダ
            string workingPath = ProjectManager.GetInstance().GetWorkspace();
            workingPath = workingPath + "\\" + outline.ObjId;
            string checkPointPath = workingPath + "\\checkpoint.json";
            CheckPointResult checkPointResult = null;
            // Without checkpoint.json, checkPointResult stays null and the default rectangle is
            // returned.
            if (System.IO.File.Exists(checkPointPath))
            {
                string checkResultStr = File.ReadAllText(checkPointPath);
                checkPointResult = JsonConvert.DeserializeObject<CheckPointResult>(checkResultStr);
            }

            if (checkPointResult != null)
            {

                // The minimums start at double.MaxValue and the maximums at 0. If one file spans x
                // 100–300 and another 50–200, minX ends at 50 and maxX at 300, giving a width of
                // 250.
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = 0;
                double maxY = 0;
                // n_result is trusted as the loop bound, so result must hold at least that many
                // entries.
                for (int resultIdx = 0; resultIdx < checkPointResult.n_result; resultIdx++)
                {
                    var result = checkPointResult.result[resultIdx];
                    String path = workingPath + "\\" + result.file_name;
                    ObservableCollection<Point> points = ShowCheckPoint(path);

                    // A result file that is missing or has no valid points is skipped.
                    if (points.Count == 0)
                    {
                        continue;
                    }
                    double x_min = points.Min(c => c.X);
                    double y_min = points.Min(c => c.Y);
                    double x_max = points.Max(c => c.X);
                    double y_max = points.Max(c => c.Y);

                    if (minX > x_min)
                    {
                        minX = x_min;
                    }
                    if (minY > y_min)
                    {
                        minY = y_min;
                    }
                    if (maxX < x_max)
                    {
                        maxX = x_max;
                    }
                    if (maxY < y_max)
                    {
                        maxY = y_max;
                    }
                }
                // minX stays at double.MaxValue when no file added points, so the test fails and
                // the default rectangle is returned.
                if (minX <= maxX)
                {
                    rmiaRect.Position.X = minX;
                    rmiaRect.Position.Y = minY;
                    rmiaRect.Size.Width = maxX - minX;
                    rmiaRect.Size.Height = maxY - minY;
                }
            }
        }
        return rmiaRect;
    }
    /// <summary>
    /// Reads comma-separated lines and keeps those whose fifth field is "1", taking the first two
    /// fields as x and y; "10.5,20,a,b,1" gives (10.5, 20). Lines with unparsable coordinates are
    /// skipped. Any exception, such as a line with fewer than five fields, returns the points
    /// gathered so far.
    /// </summary>
    ObservableCollection<Point> ShowCheckPoint(string path)
    {
        ObservableCollection<Point> pointList = new ObservableCollection<Point>();
        try
        {
            if (!File.Exists(path))
            {
                return pointList;
            }
            var lines = File.ReadAllLines(path).GetTrimValue();
            foreach (var line in lines)
            {
                var value = line.Split(",");
                if (value[4].Equals("1"))
                {
                    bool okx = double.TryParse(value[0], out var x);
                    bool oky = double.TryParse(value[1], out var y);

                    if (okx && oky)
                    {
                        pointList.Add(new Point(x, y));
                    }
                }
            }
            return pointList;
        }
        catch
        {
            return pointList;
        }
    }
    
    /// <summary>
    /// RGBからグレースケール化し、色反転を行う
    /// </summary>
    BitmapSource InvertIMG(BitmapSource bitmapImage)
    {
        // A 1-bit image is kept as it is; any other format is converted to Gray8.
        var bitmap = bitmapImage.Format.BitsPerPixel == 1 ? bitmapImage : new FormatConvertedBitmap(bitmapImage, PixelFormats.Gray8, null, 0);

        // ストライド（バイナリデータの幅）を算出。4バイトに収まるようにしている。
        var stride = (bitmap.PixelWidth * bitmap.Format.BitsPerPixel + 31) / 32 * 32;

        // RGBのバイナリデータから色情報を抽出
        var pixelvalues = new byte[bitmap.PixelHeight * stride];
        bitmap.CopyPixels(pixelvalues, stride, 0);

        // 色反転し、バイナリデータに書き込む。
        for (int i = 0; i < bitmap.PixelHeight; i++)
        {
            for (int j = 0; j < bitmap.PixelWidth; j++)
            {
                // One byte per pixel is inverted, matching Gray8; sources with more bits per
                // pixel were converted to Gray8 above, and the result is labelled Gray8 or
                // BlackWhite.
                var index = (i * stride) + j;
                // For each byte, 255 minus the value inverts it, so 0 becomes 255 and 200 becomes
                // 55.
                pixelvalues[index] = (byte)(255 - pixelvalues[index]);

            }
        }

        // バイナリデータから画像を生成する。
        return BitmapSource.Create(bitmap.PixelWidth, bitmap.PixelHeight, 96, 96, bitmap.Format.BitsPerPixel == 1 ? PixelFormats.BlackWhite : PixelFormats.Gray8, null, pixelvalues, stride);
    }

    /// <summary>
    /// Writes a 24-bit RGB bitmap of the given size, filled white, to filePath as a PNG.
    /// </summary>
    void CreateWhitePngFile(int width, int height, string filePath)
    {
        using (var image = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
        {
            using (var canvas = System.Drawing.Graphics.FromImage(image))
            {
                canvas.Clear(System.Drawing.Color.White);
            }

            image.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
        }
    }

    /// <summary>
    /// Replaces the file's contents with "HistoryNo=&lt;index&gt;", so index 2 writes
    /// "HistoryNo=2". WriteAllText throws if the workspace folder does not exist, and the method
    /// returns 0 otherwise.
    /// </summary>
    public int SaveLatestData(int historyIndex)
    {
        int retCode = 0;
        File.WriteAllText($"{ProjectManager.GetInstance().GetWorkspace()}\\{ObjectId}\\{LatestBlackLevelFileName}",$"HistoryNo={historyIndex}");
        return retCode;
    }

    /// <summary>
    /// Loads the black image of the row recorded in the latest file. A missing file, unparsable
    /// text or an index at or past the row count falls back to row 0; "HistoryNo=5" with 3 rows
    /// loads row 0.
    /// </summary>
    int RestoreLatestData()
    {
        int retCode = 0;
        string latestDataFile = $"{ProjectManager.GetInstance().GetWorkspace()}\\{ObjectId}\\{LatestBlackLevelFileName}";
        var latestData = 0;
        if(System.IO.File.Exists(latestDataFile) && Int32.TryParse(File.ReadAllText(latestDataFile).Replace("HistoryNo=", ""),out latestData))
        {
            if (latestData >= DataGridItemSource.Count)
            {
                latestData = 0;
            }
        }
        else
        {
            latestData = 0;
        }
        AutoAdjustVm.RecoveryFmpBlackPng(latestData);
        return retCode;
    }

    /// <summary>
    /// シミュレーション設定画面から設定を取得し、直近のデータとして保存する
    /// </summary>
    public void GetCameraSettingFromPre()
    {
        // ORs the result over every camera that has a CameraController. IsLastEnabled is true if
        // any camera reports true, and IsLastChecked copies it, so the last-settings option starts
        // selected whenever it is available.
        bool check = false;
        var contentArea = MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;

        if(contentArea!=null)
        {
            for(int camLayoutIndex=0;camLayoutIndex< contentArea.CamLayoutInfo.CamLayoutList.Count;camLayoutIndex++)
            {
                var camInfo = contentArea.CamLayoutInfo.CamLayoutList[camLayoutIndex];
                CameraController? cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camInfo.CameraID) as CameraController;

                if (cameraController != null)
                {
                    var result =cameraController.GetCameraSettingFromPre(ExposureType.BlackLevel);
                    check |= result;
                }
            }
        }
        IsLastEnabled = check;
        IsLastChecked = IsLastEnabled;
    }
    /// <summary>
    /// Shape of checkpoint.json for Newtonsoft.Json deserialization by field name.
    /// CalcDetectGridRect reads n_result and each result's file_name.
    /// </summary>
    public class CheckPointResult
    {
        public List<CameraNode> camera;
        public DateTime date;
        public int n_camera;
        public int n_result;
        public List<ResultNode> result;
        public class CameraNode
        {
            public int camera_id;
            public bool is_flip;
            public int roate;
        }
        public class ResultNode
        {
            public double effective_point_ratio;
            public string file_name;
            public bool is_valid;
        }
    }

}
