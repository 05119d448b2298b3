/*
 * Drives a page that adjusts content masks with a camera. UpdateShowData resolves the content
 * object, lists its cameras, and once per instance runs the controller's masking preparation
 * inside a progress dialog; after that, Apply runs a masking pass and Restore rolls back to a
 * chosen history entry. All history lives in the first camera layout's MaskingHistory:
 * RefreshHistoryView turns it into grid rows, InitMaskList copies an entry into MaskList, and
 * SaveMaskHistory writes MaskList back together with shape geometry read from the panel canvas.
 * Setting IsAllEnable sends a masking on/off command to each projector output unless the base
 * IsInit flag is raised, which the result handlers do so they can change the flag without touching
 * hardware. The nested panel view model derives canvas and border sizes from its image size and
 * keeps flip and scale multiplied into ScaleX and ScaleY.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using LorviZa.ViewModels.Common;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Service;
using System.Linq;
using System.Threading;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Models;
using LorviZa.Views.Pages.Contents;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MessageToken = LorviZa.ViewModels.Messager.MessageToken;
using MasterDataManager = IIAController.Controller.MasterDataManager;
using LorviZa.ViewModels.Messager;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentsMaskingAdjustViewModel : BasePageViewModel
    {
        /// <summary>
        /// A local of the same name in SetMaskEnable hides this field, so sending commands there
        /// never changes the OutputIndex property.
        /// </summary>
        [ObservableProperty]
        private int outputIndex;


        /// <summary>
        /// Master switch for masking on all outputs. A change made while IsInit is false reaches
        /// OnPropertyChanged, which sends the on/off command to every projector output.
        /// </summary>
        [ObservableProperty]
        private bool isAllEnable;

        [ObservableProperty]
        private bool isProjectingChecked;

        [ObservableProperty]
        private int lineWidth = 3;

        /// <summary>
        /// Editable copy of one history entry's masks. InitMaskList fills it from history and
        /// UpdateMaskAdjustData copies it back field by field, not by sharing objects.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<MaskingAdjustViewModel.MaskModel> maskList = new ObservableCollection<MaskingAdjustViewModel.MaskModel>();

        /// <summary>
        /// Rebuilt on each UpdateShowData from the content's camera layouts. Ids that do not
        /// resolve to a CameraObject are skipped, so this list can be shorter than the layout list.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CameraObject> _cameraList = new ObservableCollection<CameraObject>();

        [ObservableProperty]
        private string _selectCameraID;

        [ObservableProperty]
        private string _selectCameraName;

        [ObservableProperty]
        private double _imageWidth;

        [ObservableProperty]
        private double _imageHeight;

        [ObservableProperty]
        private ObservableCollection<ExecuteResult> _dataGridItemSource = new ObservableCollection<ExecuteResult>();

        /// <summary>
        /// A value of -1 means no row is selected. Restore returns early on a negative index, and
        /// OnPropertyChanged turns RestoreEnable on only for values of 0 or more.
        /// </summary>
        [ObservableProperty]
        private int _selectedHistoryIndex = -1;

        /// <summary>
        /// Kept equal to MaskList.Count by the finally block in InitMaskList, even when loading
        /// fails and the list is left empty.
        /// </summary>
        [ObservableProperty]
        private int _maskListCount;

        /// <summary>
        /// This class only ever sets it to true, when a history row is selected; no code shown here
        /// sets it back to false.
        /// </summary>
        [ObservableProperty]
        private bool _restoreEnable;

        /// <summary>
        /// Resolved in UpdateShowData. Methods that use it check for null first, while
        /// RefreshHistoryView and Restore look the object up again by ObjectId instead.
        /// </summary>
        private ContentsOutlineObject contentArea;

        /// <summary>
        /// Created lazily by UpdateShowData and kept for the life of the view model, so Apply,
        /// Restore, GetCameraSettingFromPre and dry all depend on UpdateShowData having run first.
        /// </summary>
        private AutoGeoEdgeblendingController _adjustController;
        /// <summary>
        /// Must be assigned from outside before SaveMaskHistory runs, because that method reads
        /// shapes from its canvas without a null check.
        /// </summary>
        public ContentsMaskingAdjustPanel maskingAdjustPanel;

        #region Mask邊線顏色
        /// <summary>
        /// These are public fields rather than observable properties, so bindings are not told when
        /// they change.
        /// </summary>
        public double m_borderThickness = 2;
        public SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(3, 165, 217));
        #endregion

        /// <summary>
        /// Set after the first preparation attempt, whether or not it succeeded, so later
        /// UpdateShowData calls on this instance skip ExecuteMaskingOnsitePrepare.
        /// </summary>
        private bool _isPrepared;

        private bool blnFirstEnter;

        /// <summary>
        /// Snapshot of the mask data from the history entry that was selected when an old project
        /// was opened; SetOriginalHistoryMaskList copies it into entry 0.
        /// </summary>
        private MaskAdjustData oldProjectSelectHistory;

        public ContentsMaskingAdjustViewModel()
        {
            InitializeData();
            // contentArea is still null here, so the SetMaskEnable call inside OnLoad sends
            // nothing. IsInit is cleared afterwards so that later property changes reach
            // OnPropertyChanged.
            OnLoad();
            IsInit = false;
        }
        private void InitializeData()
        {
            MaskList = new ObservableCollection<MaskingAdjustViewModel.MaskModel>();
            

        }

        public bool OnLoad()
        {
            // Always returns true. Any exception from SetMaskEnable is swallowed, and the progress
            // dialog's completion delegate is empty.
            bool result = true;
            try
            {
                SetMaskEnable(contentArea);
            }
            catch (Exception)
            {

            }
            ProgressBarWindow.ShowDialog(null,
                () =>
                {
                        dry();
                },
                () =>
                {
                }, String.Empty, String.Empty, false);

            return result;
        }

        protected override void OnActivated()
        {
            // The payload must hold at least two values: index 0 is the width and index 1 the
            // height. For example, {1920, 1080} sets ImageWidth to 1920 and ImageHeight to 1080.
            WeakReferenceMessenger.Default.Register<double[], string>(this,
                MessageToken.ContentsMaskImageSizeChange, (o, m) =>
                {
                    //mask大小變更就要及時更新畫面
                    ImageWidth = m[0];
                    ImageHeight = m[1];
                });
        }

        public override void UpdateShowData(string strObjId)
        {
            base.UpdateShowData(strObjId);
            if (_adjustController == null)
            {
                _adjustController = new AutoGeoEdgeblendingController();
            }
            // A missing id and an object of another type both yield null here and take the
            // InvalidOperationException path below.
            contentArea = MasterDataManager.Default.GetObject(strObjId) as ContentsOutlineObject;

            try
            {
                if (contentArea == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                }

                // The list is cleared first, so a second UpdateShowData call on this instance
                // lists only the cameras of the current content.
                CameraList.Clear();
                foreach (var camLayout in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    var device = MasterDataManager.Default.GetObject(camLayout.CameraID) as CameraObject;
                    if (device != null)
                    {
                        CameraList.Add(device);
                    }
                }
                
                // With no resolvable camera, SelectCameraID keeps its previous value. On a fresh
                // instance that value is null, which makes Apply and Restore return early.
                if (CameraList.Count > 0)
                {
                    //DataBinding前分開處理
                    SelectCameraID = CameraList[0].ObjId;
                    SelectCameraName = CameraList[0].ObjName;
                }
                
                // Uses only the first camera layout, so CamLayoutList must have at least one
                // entry. The snapshot is taken only when the stored index lies inside
                // MaskingHistory: for example, index 2 with 3 entries passes, and index 3 does
                // not.
                if (contentArea.CamLayoutInfo.CamLayoutList[0].OpenOldProjectForMask && contentArea.CamLayoutInfo.CamLayoutList[0].MaskSelectHistoryIndex >= 0
                   && contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory.Count > contentArea.CamLayoutInfo.CamLayoutList[0].MaskSelectHistoryIndex)
                {
                    oldProjectSelectHistory = contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory[contentArea.CamLayoutInfo.CamLayoutList[0].MaskSelectHistoryIndex].MaskAdjustData;
                }

                // Captured by both delegates: the first sets it and the second reads it, so the
                // completion branch relies on running after the work delegate.
                int result = 0;
                ProgressBarWindow.ShowDialog(null,
                () =>
                {
                    //有Overview的自動校正時的準備動作
                    if (!_isPrepared)
                    {
                        blnFirstEnter = contentArea.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForMask;
                        // The AppConfig IsNewGeoCorrectExecuteMode flag is passed through
                        // unchanged as the second argument of the prepare call.
                        if(GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode)
                        {
                            result = _adjustController.ExecuteMaskingOnsitePrepare(SelectCameraID, true);
                        }
                        else
                        {
                            result = _adjustController.ExecuteMaskingOnsitePrepare(SelectCameraID, false);
                        }
                        _isPrepared = true;
                    }
                },
                () =>
                {
                    if (result == 0)
                    {
                        // IsInit is raised around this assignment so OnPropertyChanged skips
                        // SetMaskEnable, and no masking command reaches the outputs while the
                        // toggle is reset.
                        IsInit = true;
                        IsAllEnable = false;
                        IsInit = false;
                        RefreshHistoryView();

                    }
                    else if (result == 2001)
                    {
                        // Codes 2001, 2002 and 2004 each map to a specific error dialog; any other
                        // non-zero value shows the generic not-completed message.
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode);
                    }
                    else if (result == 2002)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode);
                    }
                    else if (result == 2004)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode);
                    }
                    else
                    {
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error,
                            LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "", "", "");
                    }
                }, "", "", false);
            }
            catch (InvalidOperationException e)
            {
                // The dialog is shown through the application dispatcher so it runs on the UI
                // thread. A result of false (End) shuts the application down, while true or null
                // continues, and the exception is logged afterwards.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode,
                        LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (result != null && (result == false))
                    {
                        System.Windows.Application.Current.Shutdown();
                    }
                });

                LogUtils.Error(e);
            }
        }
        public bool DownLoadDefaultImg()
        {
            // Does no work and reports false on every call.
            return false;
        }

        public void SetMaskEnable()
        {
        }

        /// <summary>
        /// Reset原始檔案
        /// </summary>
        public void SetOriginalHistoryMaskList()
        {
            try
            {
                if (contentArea == null)
                {
                    throw new InvalidOperationException("ContentsMaskingAdjustViewModel.cs SetOriginalHistoryMaskList contentArea is null");
                }
                // Runs only while the old-project flag is set, and clears that flag, so a second
                // call does nothing. A null snapshot leaves history unchanged but still clears the
                // flag. A non-null snapshot needs MaskingHistory to have an entry 0, which
                // RefreshHistoryView shows as the original.
                if (contentArea.CamLayoutInfo.CamLayoutList[0].OpenOldProjectForMask)
                {
                    if (oldProjectSelectHistory != null)
                    {
                        contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory[0].MaskAdjustData = oldProjectSelectHistory;
                    }
                    contentArea.CamLayoutInfo.CamLayoutList[0].OpenOldProjectForMask = false;
                }
            }
            catch (InvalidOperationException e)
            {
                LogUtils.Error(e);
            }
        }

        private byte[] GetBytesByImagePath(string strFile)
        {
            byte[] bData = null;
            // FileMode.Open with read access throws if the file is missing. The length is cast to
            // int so the whole file is read in a single ReadBytes call.
            using (var fileStream = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (var binaryReader = new BinaryReader(fileStream))
                {
                    bData = binaryReader.ReadBytes((int)fileStream.Length);
                    return bData;
                }
            }
        }

        private void RefreshHistoryView()
        {

            // Looks the content up again by ObjectId rather than using the field. If the object is
            // not a ContentsOutlineObject, nothing happens and the grid keeps its rows.
            var contentArea = MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            if (contentArea != null)
            {
                DataGridItemSource.Clear();
                var camLayout = contentArea.CamLayoutInfo.CamLayoutList[0];

                foreach (var history in camLayout.MaskingHistory)
                {
                    ExecuteResult result = new ExecuteResult();

                    // The position is found with IndexOf, which returns the first matching entry,
                    // so the first history entry is always labelled as the original.
                    if (camLayout.MaskingHistory.IndexOf(history) == 0)
                    {
                        //原始畫面
                        result.Date = history.UpdateTime;
                        result.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Original");
                        result.Result = "---";
                    }
                    else
                    {
                        // Removes every occurrence of Attempt from the stored name and appends
                        // what is left to the localized label; for example, Attempt3 becomes the
                        // label followed by 3.
                        var replace = history.Name.Replace("Attempt", string.Empty);
                        result.Date = history.UpdateTime;
                        result.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Attempt") + replace;
                        result.Result = LanguageUtils.GetLanguageText("GL_OK");
                    }
                    DataGridItemSource.Add(result);
                }
            }
        }

        /// <summary>
        /// 判斷Mask是否Enable, 如果是全部設定，則所有Mask要改變
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Skipped while IsInit is true, which the result handlers use to set IsAllEnable
            // without sending commands.
            if (!IsInit)
            {
                switch (e.PropertyName)
                {
                    case nameof(IsAllEnable):
                        SetMaskEnable(contentArea);
                        break;
                    case nameof(SelectedHistoryIndex):
                        //若歷史選擇History Index更換則Restore開啟
                        if (SelectedHistoryIndex >= 0)
                        {
                            // A negative index leaves RestoreEnable as it was rather than turning
                            // it off.
                            RestoreEnable = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        [RelayCommand]
        public void  Apply(object obj)
        {
            // A handler that answers with the string False cancels the whole command before the
            // camera and disk checks run.
            var response = WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId));
            if (response.Response.Equals("False"))
            {
                return;
            }

            int result = 0;

            if (String.IsNullOrEmpty(SelectCameraID))
            {
                return;
            }

            // The disk space check receives the content and the value 4; a false result ends the
            // command without any message.
            if (!Utilities.Utilities.CheckDiskSpaceForAutoAdjust(contentArea, 4))
            {
                return;
            }

            ProgressBarWindow.ShowDialog(null,
                () =>
                {
                    // result is still 0 when this runs, so the execute call always happens inside
                    // the dialog.
                    if (result == 0)
                    {
                        //執行
                        result = _adjustController.ExecuteMaskingOnsite(SelectCameraID);
                        if (contentArea != null)
                        {
                            // The index of the newest history entry is sent even when
                            // ExecuteMaskingOnsite returned an error code; with an empty history
                            // the index is -1.
                            WeakReferenceMessenger.Default.Send(
                                (contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory.Count - 1).ToString(),
                                MessageToken.ContentsSaveMaskHistory);
                        }
                    }
                },
                () =>
                {
                    if (result == 0)
                    {
                        // After a successful run, masks are shown as enabled without sending a
                        // command, because IsInit suppresses SetMaskEnable.
                        IsInit = true;
                        IsAllEnable = true;
                        IsInit = false;
                        RefreshHistoryView();
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success,
                            LanguageUtils.GetLanguageText("O_CA_M_Completed"), "", "", "");
                    }
                    else if (result == 2001)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode);
                    }
                    else if (result == 2002)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode);
                    }
                    else if (result == 2004)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode);
                    }
                    else
                    {
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error,
                            LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "", "", "");
                    }
                },
                LanguageUtils.GetLanguageText("O_CA_M_Running"),
                LanguageUtils.GetLanguageText("O_CA_M_Running_Msg"),
                false);


            // Runs after ShowDialog returns, whatever the result, and points the stored selection
            // at the last history entry; for example, 4 entries give index 3.
            if (contentArea != null)
            {
                contentArea.CamLayoutInfo.CamLayoutList[0].MaskSelectHistoryIndex = contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory.Count - 1;
            }
        }

        [RelayCommand]
        private void Restore()
        {
            int result = -1;
            if (String.IsNullOrEmpty(SelectCameraID))
            {
                return;
            }
            if (SelectedHistoryIndex < 0)
            {
                return;
            }

            // This fresh lookup is a local that hides the field, but InitMaskList below still
            // reads the field.
            ContentsOutlineObject contentArea = MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            if (contentArea == null)
            {
                return;
            }

            // Only emptiness is checked here; SelectedHistoryIndex is passed to the controller as
            // it stands.
            if (contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory.Count <= 0)
            {
                return;
            }
            // The device update request comes after the cheap guards here, whereas in Apply it is
            // the first step.
            var response = WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId));
            if (response.Response.Equals("False"))
            {
                return;
            }
            ProgressBarWindow.ShowDialog(null,
                () =>
                {
                    result = _adjustController.ExecuteMaskingOnsiteRestore(SelectCameraID, SelectedHistoryIndex);
                },
                () =>
                {
                    if (result == 0)
                    {
                        IsInit = true;
                        IsAllEnable = true;
                        IsInit = false;
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success,
                            LanguageUtils.GetLanguageText("O_CA_M_Completed"), "", "", "");
                    }
                    else
                    {
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error,
                            LanguageUtils.GetLanguageText("O_CA_M_Msg_RestoreFailed"), "", "", "");
                    }
                },
                LanguageUtils.GetLanguageText("O_CA_M_Running"),
                LanguageUtils.GetLanguageText("O_CA_M_Running_Msg"),
                false);

            // These steps run after the dialog whatever the restore result: the stored selection,
            // MaskList and the ContentsShowMaskHistory message all follow SelectedHistoryIndex.
            contentArea.CamLayoutInfo.CamLayoutList[0].MaskSelectHistoryIndex = SelectedHistoryIndex;

            InitMaskList(SelectedHistoryIndex);
            WeakReferenceMessenger.Default.Send(SelectedHistoryIndex.ToString(), MessageToken.ContentsShowMaskHistory);
        }

        public void SaveMaskHistory(int historyIndex)
        {
            try
            {
                if (contentArea == null)
                {
                    throw new InvalidOperationException("App.xaml.cs SaveMaskHistory contentArea is null");
                }

                string tempFolderPath = String.Format(@"{0}\{1}", Controller.ProjectManager.GetInstance().GetWorkspace(), contentArea.ObjId);

                //目前沒有歷史資料，先返回
                if (contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory.Count == 0)
                {
                    return;
                }

                // historyIndex must lie within MaskingHistory. The entry's data object is edited
                // in place, so the stored history changes directly.
                var maskAdjustData = contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory[historyIndex].MaskAdjustData;

                // Rebuilds the entry's mask list from MaskList first. The geometry fields are then
                // filled from canvas shapes below, and a mask with no matching shape keeps the
                // defaults of a new MaskDataModel.
                UpdateMaskAdjustData(maskAdjustData);

                // Each shape is matched to a mask by comparing its Tag text with the mask guid, so
                // every ellipse, non-default image and polygon needs a non-null Tag.
                // Canvas.GetLeft and GetTop return NaN for shapes with no position set, and that
                // value is stored as is.
                foreach (UIElement item in maskingAdjustPanel.m_Canvas.Children)
                {
                    if (item is Ellipse)
                    {
                        Ellipse Ellipse = (Ellipse)item;
                        double x = Canvas.GetLeft(Ellipse);
                        double y = Canvas.GetTop(Ellipse);
                        int z = Panel.GetZIndex(Ellipse);

                        MaskDataModel maskDataModel = maskAdjustData.MaskList.Where<MaskDataModel>(c => c.guid.Equals(Ellipse.Tag.ToString())).FirstOrDefault();
                        if (maskDataModel != null)
                        {
                            maskDataModel.left = x;
                            maskDataModel.top = y;
                            maskDataModel.zIndex = z;
                            maskDataModel.width = Ellipse.Width;
                            maskDataModel.height = Ellipse.Height;
                        }
                    }
                    else if (item is System.Windows.Controls.Image)
                    {
                        var image = (System.Windows.Controls.Image)item;
                        // Images tagged Default are not masks and are skipped.
                        if (!"Default".Equals(image.Tag))
                        {
                            double x = Canvas.GetLeft(image);
                            double y = Canvas.GetTop(image);
                            int z = Panel.GetZIndex(image);
                            MaskDataModel maskDataModel = maskAdjustData.MaskList.Where<MaskDataModel>(c => c.guid.Equals(image.Tag.ToString())).FirstOrDefault();
                            if (maskDataModel != null)
                            {
                                maskDataModel.left = x;
                                maskDataModel.top = y;
                                maskDataModel.zIndex = z;
                                maskDataModel.width = image.Width;
                                maskDataModel.height = image.Height;

                            }
                        }
                    }
                    else if (item is CubicBezierPolygon)
                    {
                        CubicBezierPolygon polygon = item as CubicBezierPolygon;
                        double x = Canvas.GetLeft(polygon);
                        double y = Canvas.GetTop(polygon);
                        int z = Panel.GetZIndex(polygon);
                        MaskDataModel maskDataModel = maskAdjustData.MaskList.Where<MaskDataModel>(c => c.guid.Equals(polygon.Tag.ToString())).FirstOrDefault();
                        if (maskDataModel != null)
                        {
                            // Points are converted with an int cast, which truncates toward zero;
                            // for example, (12.7, -3.9) becomes (12, -3).
                            ObservableCollection<System.Drawing.Point> points = new ObservableCollection<System.Drawing.Point>();
                            foreach (System.Windows.Point p in polygon.PointCollection)
                            {
                                points.Add(new System.Drawing.Point((int)p.X, (int)p.Y));
                            }

                            ObservableCollection<System.Drawing.Point> contrlPoints = new ObservableCollection<System.Drawing.Point>();
                            foreach (System.Windows.Point p in polygon.ContrlPointCollection)
                            {
                                contrlPoints.Add(new System.Drawing.Point((int)p.X, (int)p.Y));
                            }

                            // Width and height are not read for polygons; their shape comes only
                            // from the point and control point lists.
                            maskDataModel.left = x;
                            maskDataModel.top = y;
                            maskDataModel.zIndex = z;
                            maskDataModel.PointCollection = points;
                            maskDataModel.ContrlPointCollection = contrlPoints;
                        }
                    }
                }
            }
            catch (InvalidOperationException e)
            {
                LogUtils.Error(e);
            }
        }

        private void UpdateMaskAdjustData(MaskAdjustData maskAdjustData)
        {
            // Clearing first leaves the target holding exactly the masks in MaskList, in the same
            // order, so a mask removed from the view model disappears from the entry.
            maskAdjustData.MaskList.Clear();
            foreach (var item in MaskList)
            {
                var maskDataModel = new MaskDataModel()
                {
                    zIndex = item.ZIndex,
                    countIndex = item.CountIndex,
                    filepath = item.Filepath,
                    guid = item.Guid,
                    isEnable = item.IsEnable,
                    isGradation = item.IsGradation,
                    gradationValue = item.GradationValue,
                    isInvert = item.IsInvert,
                    type = item.Type
                };
                maskAdjustData.MaskList.Add(maskDataModel);
            }
        }

        private void SetMaskEnable(ContentsOutlineObject contentArea)
        {
            if (contentArea != null)
            {
                // For each projector layout, only the first device id is used, and blank ids are
                // skipped. The value index is 1 when IsAllEnable is true and 0 otherwise, and it
                // is sent as the CUSTOM MASKING command under BLANKING for that output.
                foreach (var items in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    if (items.DevicseID.Count > 0)
                    {
                        string id = items.DevicseID[0];
                        if (!String.IsNullOrWhiteSpace(id))
                        {
                            var fmpController = GetFmpControllerByOutput(id);
                            int outputIndex = GetFmpOutputIndex(id);
                            IIAPjCmdValueSet pCmdValueSet = default(IIAPjCmdValueSet);
                            pCmdValueSet.valueIdx = IsAllEnable ? 1 : 0;
                            fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", outputIndex, pCmdValueSet);
                        }
                    }
                }
            }
        }

        private void InitMaskList(int maskSelectHistoryIndex)
        {
            // Cleared before the try, so a failure below leaves the list empty rather than holding
            // masks from the previous entry.
            MaskList.Clear();
            try
            {
                if (contentArea != null)
                {
                    // maskSelectHistoryIndex must lie within the MaskingHistory of the first
                    // camera layout.
                    foreach (MaskDataModel item in contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory[maskSelectHistoryIndex].MaskAdjustData.MaskList)
                    {
                        // Geometry fields of the stored mask are not copied; MaskModel carries
                        // only the fields listed here, which UpdateMaskAdjustData copies back.
                        MaskingAdjustViewModel.MaskModel maskModel = new MaskingAdjustViewModel.MaskModel()
                        {
                            ZIndex = item.zIndex,
                            CountIndex = item.countIndex,
                            Filepath = item.filepath,
                            Guid = item.guid,
                            IsEnable = item.isEnable,
                            IsGradation = item.isGradation,
                            GradationValue = item.gradationValue,
                            IsInvert = item.isInvert,
                            Type = item.type
                        };
                        MaskList.Add(maskModel);
                    }
                }
                else
                {
                    throw new InvalidOperationException("ContentsMaskingAdjustViewModel.cs InitMaskList contentArea is null");
                }
            }
            catch (InvalidOperationException e)
            {
                LogUtils.Error(e);
            }
            finally
            {
                MaskListCount = MaskList.Count;
            }
        }

        public void GetCameraSettingFromPre()
        {
            if (contentArea != null)
            {
                // Every camera layout is checked, and SwitchExposureSetting is called once for
                // each camera whose controller reports true, with the same ObjectId each time;
                // _adjustController must already exist.
                for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    var camLayout = contentArea.CamLayoutInfo.CamLayoutList[i];

                    var cameraCtrl = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camLayout.CameraID) as CameraController;
                    if (cameraCtrl != null)
                    {
                        if (cameraCtrl.GetCameraSettingFromPre(ExposureType.Exposure))
                        {
                            _adjustController.SwitchExposureSetting(ObjectId, true);
                        }
                    }
                }
            }
        }

        public partial class ContentsMaskingAdjustPanelViewModel : ObservableObject
        {
            /// <summary>
            /// Resource keys for the menu text. The properties below look the text up on every
            /// read, so they use the current language, but no change notice is raised when the
            /// language switches.
            /// </summary>
            private const string O_FMP_AddPoint = "O_FMP_AddPoint";
            private const string O_FMP_DeletePoint = "O_FMP_DeletePoint";
            private const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";
            private const string O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";
            private const string GL_Reset = "GL_Reset";
            private const string GL_FlipVertical = "GL_FlipVertical";
            private const string GL_FlipHorizontal = "GL_FlipHorizontal";

            #region FontLanguage
            public string MenuItem_AddPoint
            {
                get { return LanguageUtils.GetLanguageText(O_FMP_AddPoint); }
            }

            public string MenuItem_DeletePoint
            {
                get { return LanguageUtils.GetLanguageText(O_FMP_DeletePoint); }
            }

            public string MenuItem_Enable
            {
                get { return LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable); }
            }

            public string MenuItem_Disable
            {
                get { return LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable); }
            }

            public string MenuItem_Reset
            {
                get { return LanguageUtils.GetLanguageText(GL_Reset); }
            }

            public string MenuItem_FlipVertical
            {
                get { return LanguageUtils.GetLanguageText(GL_FlipVertical); }
            }

            public string MenuItem_FlipHorizontal
            {
                get { return LanguageUtils.GetLanguageText(GL_FlipHorizontal); }
            }

            #endregion

            #region CustomProperty

            /// <summary>
            /// Uses this nested class's own ImageWidth, not the outer view model's. The canvas is
            /// 100 wider than the image, so 1920 gives 2020.
            /// </summary>
            public double CanvasWidth
            {
                get
                {
                    return ImageWidth + 100;
                }
            }

            public double CanvasHeight
            {
                get
                {
                    return ImageHeight + 100;
                }
            }

            public double BorderWidth
            {
                get
                {
                    // The border adds 2 to each dimension; for example, a width of 1920 gives 1922
                    // and a height of 1080 gives 1082.
                    return ImageWidth + 2;
                }
            }

            public double BorderHeight
            {
                get
                {
                    return ImageHeight + 2;
                }
            }
            #endregion

            /// <summary>
            /// NotifyPropertyChangedFor also raises change notices for the derived sizes, so
            /// bindings to them refresh when the image size changes.
            /// </summary>
            [ObservableProperty]
            [NotifyPropertyChangedFor(nameof(CanvasWidth))]
            [NotifyPropertyChangedFor(nameof(BorderWidth))]
            private double _imageWidth;

            [ObservableProperty]
            [NotifyPropertyChangedFor(nameof(CanvasHeight))]
            [NotifyPropertyChangedFor(nameof(BorderHeight))]
            private double _imageHeight;

            [ObservableProperty]
            private string _imagePath;
            /// <summary>
            /// Both axes start from the shared CameraUIInfo scale read when the object is created,
            /// with no flip applied.
            /// </summary>
            [ObservableProperty]
            private double scaleX = ProjectManager.GetInstance().CameraUIInfo.Scale;
            [ObservableProperty] 
            private double scaleY = ProjectManager.GetInstance().CameraUIInfo.Scale;
            private double flipX = 1;
            private double flipY = 1;
            private double scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
            [ObservableProperty]
            private string _toolbarVisible = "Visible";
            [ObservableProperty]
            private bool _hasContextMenu = true;

            public ContentsMaskingAdjustPanelViewModel()
            {
                InitializeData();
            }

            private void InitializeData()
            {

            }

            /// <summary>
            /// The flip is a factor multiplied into ScaleX, and ScaleX is recomputed on every set,
            /// even when the value is unchanged. For example, FlipX -1 with Scale 0.5 gives ScaleX
            /// -0.5.
            /// </summary>
            public double FlipX
            {
                get
                {
                    return this.flipX;
                }
                set
                {
                    SetProperty(ref this.flipX, value);
                    ScaleX = FlipX * Scale;
                }
            }

            public double FlipY
            {
                get
                {
                    return this.flipY;
                }
                set
                {
                    SetProperty(ref this.flipY, value);
                    ScaleY = FlipY * Scale;
                }
            }

            public double Scale
            {
                get
                {
                    return this.scale;
                }
                set
                {
                    // Writes the shared CameraUIInfo scale before its own field, so the next panel
                    // created starts from this value; both axes are then recomputed with their
                    // current flips.
                    ProjectManager.GetInstance().CameraUIInfo.Scale = value;
                    SetProperty(ref this.scale, value);
                    ScaleX = FlipX * Scale;
                    ScaleY = FlipY * Scale;
                }
            }
        }
        /// <summary>
        /// Called from OnLoad inside the progress dialog, before UpdateShowData has set contentArea
        /// or selected a camera. Once the controller and contentArea are set, it puts a white pattern
        /// on every output, restores the saved pre-adjust settings, then captures one frame with the
        /// selected camera; until then it does nothing.
        /// </summary>
        private void dry()
        {
            if (_adjustController == null || contentArea == null)
            {
                return;
            }

            _adjustController.AllFmpSetTestPattern(contentArea, "White");

            int filter = 0b1000; // 篩選遮罩

            // The ~ operator flips every bit, so 0b1000 (8) becomes -9: every bit set except the
            // one with value 8. That value is then cast to RestoreSettingType.
            filter = ~filter;
            // The settings come from the shared BeforeAutoAdjustFmpSettings kept on
            // ProjectManager.
            _adjustController.RestoreAllFmpOutputSetting(contentArea, LorviZa.Controller.ProjectManager.GetInstance().BeforeAutoAdjustFmpSettings, (RestoreSettingType)filter);
            Thread.Sleep(1000);

            //Main相機的TestPattern設定
            CameraController cameraCtrl = LorviZa.Controller.ProjectManager.GetInstance().GetController(LorviZa.Controller.ProjectManager.ControllerType.CameraController, this.SelectCameraID) as CameraController;
            //content 目錄下的檔案
            var tempFolderPath = string.Format(@"{0}\{1}", Controller.ProjectManager.GetInstance().GetWorkspace(), IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId)?.ObjId);
            // The folder is the workspace path followed by the object id. If ObjectId does not
            // resolve, ?. yields null and the path ends at the workspace folder. CreateDirectory
            // does nothing when the folder already exists.
            Directory.CreateDirectory(tempFolderPath);
            // Every capture targets the same file name in that folder.
            string strMainCaptureFilePath = tempFolderPath + @"\masking_capture.png";
            // A null controller skips both the exposure switch and the capture without error.
            cameraCtrl?.SwitchExposureSetting(true);

            //3號機特殊處理
            if (((CameraObject)MasterDataManager.Default.GetObject(SelectCameraID)).CameraInfo.DeviceType == CameraTypes.CX3500P)
            {
                // SelectCameraID must resolve to a CameraObject, because the direct cast and the
                // CameraInfo access in the condition above assume it.
                Thread.Sleep(500);
            }
            cameraCtrl?.Capture(strMainCaptureFilePath);
        }
    }
}
