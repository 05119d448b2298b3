/*
 * Drives the projector masking page: it loads the mask data of the projector's selected save-in
 * slot, keeps the page's mask rows in step with that data, and sends masks to the projector.
 * UpdateShowData reads the slot from the controller. It then takes the slot's data from the
 * object's history list, or reads it from the device, converts it and saves the device picture as
 * a PNG. OnPropertyChanged reacts to user changes of slot, QPD and marker, but ignores them while
 * `_isInitial` is set during a load. An upload runs CreateUploadMaskImageData, which renders the
 * canvas to a PNG, and then UploadMasking, which imports that PNG plus the four line masks into
 * the slot. `_data` caches each loaded slot so that enable, QPD and marker changes reach all of
 * them.
 */
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using System.Collections.ObjectModel;
using LorviZa.IntegratedImageAdjust;
using System.Windows;
using System.Windows.Media.Imaging;
using MessageToken = LorviZa.ViewModels.Messager.MessageToken;
using System.IO;
using Point = System.Drawing.Point;
using Window = System.Windows.Window;
using System.Runtime.InteropServices;
using LorviZa.Utilities;
using System.Drawing.Drawing2D;
using LorviZa.Controls;
using System.Windows.Controls;
using System.Windows.Shapes;
using Size = System.Windows.Size;
using Image = System.Windows.Controls.Image;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using System;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Linq;
using System.Windows.Media;
using ColorConverter = System.Windows.Media.ColorConverter;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjustViewModel
    /// </summary>
    public partial class ProjectorMaskingAdjustViewModel : BasePageViewModel
    {
        #region Member
        /// <summary>
        /// Object id from the last UpdateShowData call; Refresh reloads the page with this same id
        /// after a project import ends.
        /// </summary>
        private string _pjObjId = string.Empty;
        /// <summary>
        /// ProjectorMaskingAdjustViewModel _isAllEnable
        /// </summary>
        [ObservableProperty]
        private bool _isAllEnable;

        /// <summary>
        /// ProjectorMaskingAdjustViewModel _lineWidth
        /// </summary>
        [ObservableProperty]
        private int _lineWidth = 3;

        /// <summary>
        /// ProjectorMaskingAdjustViewModel _saveInIndex
        /// </summary>
        [ObservableProperty]
        private int _saveInIndex;

        /// <summary>
        /// ProjectorMaskingAdjustViewModel _isSupportQPD
        /// </summary>
        [ObservableProperty]
        private bool _isSupportQPD;

        /// <summary>
        /// ProjectorMaskingAdjustViewModel _isQPDon
        /// </summary>
        [ObservableProperty]
        private bool _isQPDOn;

        /// <summary>
        /// ProjectorMaskingAdjustViewModel _isSupportMarker
        /// </summary>
        [ObservableProperty]
        private bool _isSupportMarker;

        /// <summary>
        /// ProjectorMaskingAdjustViewModel _isMarkerOn
        /// </summary>
        [ObservableProperty]
        private bool _isMarkerOn;


        /// <summary>
        /// ProjectorMaskingAdjustViewModel _maskList
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<MaskModel> maskList = new ObservableCollection<MaskModel>();

        /// <summary>
        /// ProjectorMaskingAdjustViewModel _maskListCount
        /// </summary>
        [ObservableProperty]
        private int _maskListCount;

        private double m_borderThickness = 2;

        private System.Windows.Media.SolidColorBrush m_BorderColorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(3, 165, 217));

        /// <summary>
        /// Zero-based slot whose rows MaskList currently shows, or -1 when none is shown. When the
        /// user picks a slot, OnPropertyChanged compares this value with the new slot to decide
        /// whether MaskList must be rebuilt or can stay as it is.
        /// </summary>
        private int _saveInIndexForListDisplay = -1;

        /// <summary>
        /// Controller found for the projector object in UpdateShowData and null until then. Loaded,
        /// OnPropertyChanged and CreateUploadMaskImageData log an error while it is null, and
        /// UploadMasking silently sends nothing.
        /// </summary>
        private ProjectorController _pjController = null;
        /// <summary>
        /// Mask drawing panel taken from the application's service container when the view model is
        /// created. Each use of it in this class checks it for null first.
        /// </summary>
        private ProjectorMaskingAdjustPanel maskingAdjustPanel = IntegratedImageAdjust.App.GetService<ProjectorMaskingAdjustPanel>();
        private ProjectorObject _projectorObject;
        /// <summary>
        /// Mask data of the slot being edited. After a load it is the first adjust data in the
        /// slot's history entry. CanvasToBitmap, UpdateMaskAdjustData and SendLineWidth write into
        /// it.
        /// </summary>
        private MaskAdjustData m_maskAdjustData = new MaskAdjustData();
        /// <summary>
        /// Per-slot cache: slot n (1 to 3) is kept at index n-1 and filled when a slot is loaded.
        /// Enable, QPD and marker changes are written to each non-null element, so all slots loaded
        /// so far share those settings.
        /// </summary>
        private MaskAdjustData[] _data = new MaskAdjustData[3];

        /// <summary>
        /// True while UpdateShowData assigns properties, so OnPropertyChanged does not send those
        /// assignments back to the projector. The return paths after the controller is found clear
        /// it again.
        /// </summary>
        private bool _isInitial = false;
        /// <summary>
        /// True only around the reload in Refresh; it lets UpdateShowData stop early when a reload
        /// finds slot 0 selected.
        /// </summary>
        private bool _isRefresh = false;

        #endregion

        #region Initialization
        /// <summary>
        /// Constructor - Initializes the ProjectorMaskingAdjustViewModel class.
        /// </summary>
        public ProjectorMaskingAdjustViewModel()
        {
        }
        /// <summary>
        /// 初始化P02C07画面数据
        /// </summary>
        private void InitializeData()
        {
            // Replaces the list with one row: the line mask, enabled, at z-index 5. Callers add
            // the image rows after this from the history or from the device.
            MaskList = new ObservableCollection<MaskModel>()
            {
                new MaskModel()
                {
                    IsEnable = true,
                    Type = (int)MaskTypes.Line,
                    CountIndex = 0,
                    ZIndex = 5,
                    Guid = MaskGuid.Line.ToString()
                }
            };
        }

        /// <summary>
        /// mask adjust data.
        /// </summary>
        public MaskAdjustData MaskAdjustData => m_maskAdjustData;
        #endregion

        #region Base

        /// <summary>
        /// On page load, subscribes to the import-end message so that an imported project reloads
        /// the page. It also switches QPD on with value 1 when the projector reports a save-in slot
        /// above 0.
        /// </summary>
        [RelayCommand]
        private void Loaded()
        {
            // Unloaded must remove this registration, because the messenger rejects a second
            // registration of the same recipient under the same token.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportPrjEnd, (o, m) =>
            {
                this.Refresh();
            });

            if (_pjController != null)
            {
                if (_pjController.GetMaskingSaveIn() > 0)
                {
                    _pjController.SetProjectorQPD(1);
                }
            }

            else
            {
                try { DebugInfo.GetLocation(); throw new InvalidOperationException(DebugInfo.FormatMessage("_pjController is null")); }
                catch (InvalidOperationException ex) { LogUtils.Error(ex); }
            }
        }
        /// <summary>
        /// Removes the import-end subscription made in Loaded, so that a later Loaded can register
        /// again.
        /// </summary>
        [RelayCommand]
        private void Unloaded()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportPrjEnd);
        }

        /// <summary>
        /// Update画面中控制元件的数值
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            // Set before any property assignment below, so that OnPropertyChanged skips them all
            // instead of sending slot, QPD or marker changes back to the device.
            _isInitial = true;
            this._pjObjId = strObjId;
            // ProjectorObject取得
            _projectorObject = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId) as ProjectorObject;
            // Looks the controller up by the object's id; when the object is not a
            // ProjectorObject, the id passed is null.
            _pjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectorObject?.ObjId) as ProjectorController;

            // Without a controller nothing can be read, so the page keeps its previous values.
            if (_pjController == null)
            {
                try { DebugInfo.GetLocation(); throw new InvalidOperationException(DebugInfo.FormatMessage("_pjController is null")); }
                catch (InvalidOperationException ex) { LogUtils.Error(ex); }
                return;
            }
            if (_projectorObject != null)
            {
                // Slot number as the projector reports it: 0 means no slot is selected and n above
                // 0 names slot n.
                int saveInIndex = _pjController.GetMaskingSaveIn();
                // Zero-based history index. A reported 2 gives 1 and a reported 0 also gives 0, so
                // slot 0 and slot 1 share history index 0.
                _projectorObject.AdjustInfo.MaskSaveInIndex = (saveInIndex >= 1) ? saveInIndex - 1 : 0;

                // Set while `_isInitial` is true, so showing the slot does not send it back
                // through SetMaskingSaveIn.
                SaveInIndex = saveInIndex;
                // Slot 0 leaves the display marker at its earlier value; only a real slot updates
                // it, e.g. reported 3 gives 2.
                if (saveInIndex != 0)
                {
                    _saveInIndexForListDisplay = saveInIndex - 1;
                }

                // Masks count as enabled for any slot except 0, and each cached slot takes that
                // state.
                IsAllEnable = (saveInIndex != 0) ? true : false;
                for (int i = 0; i < _data.Length; i++)
                {
                    if(_data[i] != null) { _data[i].MaskSetting.Enable = IsAllEnable; }
                }

                if (_pjController.iiaPjDevice != null)
                {
                    // Marker support comes from the device model info; a value of 1 means
                    // supported. Without a device the earlier value stays.
                    IsSupportMarker = _pjController.iiaPjDevice.RmiaModelInfo.MaskMarker == 1;
                }

                // The list is reset before either branch so that rows from a previously shown slot
                // do not remain.
                InitializeData();

                // If the slot already has a history entry, its saved data is reused; otherwise the
                // data is read from the projector below.
                if (_projectorObject.AdjustInfo.MaskBmpHistoryList[_projectorObject.AdjustInfo.MaskSaveInIndex] != null)
                {
                    // A reload that finds slot 0 clears the display marker and stops, so the saved
                    // rows are not reloaded for an unselected slot.
                    if (_isRefresh && saveInIndex == 0)
                    {
                        _saveInIndexForListDisplay = -1;
                        _isInitial = false;
                        return;
                    }

                    // The first adjust data of the history entry becomes the current data. If
                    // RequiresSending was never set it is defaulted to true; data read from the
                    // device below gets false instead.
                    m_maskAdjustData = (MaskAdjustData)_projectorObject.AdjustInfo.MaskBmpHistoryList[_projectorObject.AdjustInfo.MaskSaveInIndex].AdjustDataList[0];
                    if (!m_maskAdjustData.RequiresSending.HasValue) { m_maskAdjustData.RequiresSending = true; }
                    _data[_projectorObject.AdjustInfo.MaskSaveInIndex] = m_maskAdjustData;

                    // QPD is sent to the projector directly here because OnPropertyChanged skips
                    // the IsQPDOn change while `_isInitial` is true.
                    if (IsSupportQPD)
                    {
                        IsQPDOn = m_maskAdjustData.MaskSetting.QPD;
                        _pjController.SetProjectorQPD((IsQPDOn == true) ? 1 : 0);
                    }
                    if (IsSupportMarker)
                    {
                        IsMarkerOn = m_maskAdjustData.MaskSetting.Marker;
                    }

                    // The saved rows replace the list only when there are any; with none, the
                    // single line row from InitializeData stays.
                    if (m_maskAdjustData.MaskList.Count > 0)
                    {
                        MaskList = new ObservableCollection<MaskModel>();
                        foreach (MaskDataModel item in m_maskAdjustData.MaskList)
                        {
                            var temp = new MaskModel()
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
                            MaskList.Add(temp);
                        }
                    }

                    // Updated after both paths so the shown count matches the list.
                    MaskListCount = MaskList.Count;
                }
                else
                {
                    // With no history, the QPD state is read back from the projector (1 means on)
                    // and copied into every cached slot.
                    if (IsSupportQPD)
                    {
                        int isQPDOn = 0;
                        _pjController.GetProjectorQPD(ref isQPDOn);

                        IsQPDOn = (isQPDOn == 1) ? true : false;
                        for (int i = 0; i < _data.Length; i++)
                        {
                            if (_data[i] != null) { _data[i].MaskSetting.QPD = IsQPDOn; }
                        }
                    }
                    // Slot 0 has no device data, so only a real slot is read. GetMaskData takes
                    // the one-based number, e.g. history index 1 reads slot 2.
                    if (saveInIndex != 0)
                    {
                        IIAMaskData maskData = _pjController.GetMaskData(_projectorObject.AdjustInfo.MaskSaveInIndex + 1);
                        // If the device returns no data, the page keeps only the line row and the
                        // slot gets no history entry.
                        if (maskData == null)
                        {
                            _isInitial = false;
                            return;
                        }
                        // Converts with the projector's mask mode as the enable flag and the
                        // current QPD and marker properties.
                        MaskAdjustData cloneMaskAdjustData = ConvertToMaskAdjustData(maskData, _pjController.GetMaskMode());

                        // The converted data becomes the slot's only history entry, and the next
                        // load takes the history branch above.
                        _projectorObject.AdjustInfo.MaskBmpHistoryList[_projectorObject.AdjustInfo.MaskSaveInIndex] = new AdjustHistory();
                        _projectorObject.AdjustInfo.MaskBmpHistoryList[_projectorObject.AdjustInfo.MaskSaveInIndex].AdjustDataList.Add(cloneMaskAdjustData);
                        m_maskAdjustData = (MaskAdjustData)_projectorObject.AdjustInfo.MaskBmpHistoryList[_projectorObject.AdjustInfo.MaskSaveInIndex].AdjustDataList[0];
                        m_maskAdjustData.RequiresSending = false;

                        _data[_projectorObject.AdjustInfo.MaskSaveInIndex] = m_maskAdjustData;

                        // Resets the list to the single line row, whose enable and invert flags
                        // are then taken from the device's line mask.
                        InitializeData();

                        var maskModelLine = MaskList.FirstOrDefault(m => m.Guid == MaskGuid.Line.ToString());
                        if (maskModelLine != null)
                        {
                            maskModelLine.IsEnable = maskData.IsAvailableLineMask;
                            maskModelLine.IsInvert = maskData.IsLineInvertON;
                        }

                        // The device picture is saved as manual_Mask_old_<history index>.png in
                        // the object's folder, e.g. index 1 gives manual_Mask_old_1.png. Any
                        // existing file with that name is deleted first.
                        string folderPath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject);
                        string fileName = string.Format("manual_Mask_old_{0}.png", _projectorObject.AdjustInfo.MaskSaveInIndex);
                        string fullPath = folderPath + fileName;

                        // 如果檔案存在，則刪除它
                        if (File.Exists(fullPath))
                        {
                            File.Delete(fullPath);
                        }

                        System.Drawing.Bitmap bitmap = null;
                        try
                        {
                            // 反白保存图片
                            if (maskData.MaskFrameData != null && maskData.MaskFrameData.Count > 0)
                            {
                                // The frame data has one byte per pixel in row order, so it needs
                                // at least FrameSizeHor × FrameSizeVer entries for the loops
                                // below.
                                bitmap = new System.Drawing.Bitmap(maskData.FrameSizeHor, maskData.FrameSizeVer);
                                for (int height = 0; height < bitmap.Height; height++)
                                {
                                    for (int width = 0; width < bitmap.Width; width++)
                                    {
                                        // Row-major index: with a width of 1920, the pixel at x 5,
                                        // y 2 is entry 2 × 1920 + 5 = 3845.
                                        int index = height * bitmap.Width + width;
                                        // Inverts each value: 0 becomes 255 (white) and 255
                                        // becomes 0 (black); the same gray is used for R, G and B
                                        // with full alpha.
                                        byte grayValue = (byte)(255 - maskData.MaskFrameData[index]);
                                        System.Drawing.Color pixelColor = System.Drawing.Color.FromArgb(grayValue, grayValue, grayValue); // ARGB 表示
                                        bitmap.SetPixel(width, height, pixelColor);
                                    }
                                }
                            }
                            else
                            {
                                // 如果旧版没有图片信息，就保存空白图片
                                bitmap = new System.Drawing.Bitmap((int)_projectorObject.ProjectorInfo.ResolutionWidth,
                                    (int)_projectorObject.ProjectorInfo.ResolutionHeight);

                                // Without frame data, an all-white picture at the projector's
                                // resolution is saved instead, so the Default row still has a file
                                // to show.
                                for (int height = 0; height < bitmap.Height; height++)
                                {
                                    for (int width = 0; width < bitmap.Width; width++)
                                    {
                                        bitmap.SetPixel(width, height, System.Drawing.Color.White);
                                    }
                                }
                            }

                            // Locks the pixels as 32-bit ARGB so the export can read them through
                            // Scan0 with the row stride; they stay locked until the export
                            // returns.
                            var bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                            int width1 = bitmapData.Width;
                            int height1 = bitmapData.Height;
                            int stride = bitmapData.Stride;
                            // The export gets flip values 1 and 1 and the bitmap's own size in the
                            // two places where the upload path passes the warp view size.
                            IIAController.Controller.OpencvUtilController opencvUtil = new IIAController.Controller.OpencvUtilController();
                            // 调用你的面具图像导出方法
                            opencvUtil.ExportMaskPng(bitmapData.Scan0, width1, height1, stride, 1, 1, bitmap.Width, bitmap.Height, fullPath);
                            bitmap.UnlockBits(bitmapData);
                        }
                        catch { }
                        finally
                        {
                            // The bitmap is disposed whether or not the drawing or the export
                            // succeeded.
                            if (bitmap != null)
                            {
                                bitmap.Dispose();
                            }
                        }

                        // The saved picture becomes the Default image row at z-index 0. It is
                        // enabled by the device's bitmap mask flag and refers to the file name
                        // only, without the folder.
                        MaskModel defaultMask = new MaskModel
                        {
                            IsEnable = maskData.IsAvailableBitmapMask,
                            Type = (int)MaskTypes.MaskImage,
                            CountIndex = 0,
                            ZIndex = 0,
                            Guid = MaskGuid.Default.ToString(),
                            Filepath = fileName
                        };
                        if (MaskList.Where(C => C.Guid == MaskGuid.Default.ToString()).ToList().Count == 0) { MaskList.Add(defaultMask); }

                        // Copies the rows into the mask data first, so the Default entry searched
                        // for next exists in m_maskAdjustData.MaskList.
                        UpdateMaskAdjustData();

                        var defaultMaskData = m_maskAdjustData.MaskList.FirstOrDefault(dm => dm.guid == MaskGuid.Default.ToString());

                        // The Default picture is placed at 0,0 and sized to the projector's full
                        // resolution, since it covers the whole frame.
                        if (defaultMaskData != null)
                        {
                            defaultMaskData.top = 0;
                            defaultMaskData.left = 0;
                            defaultMaskData.width = _projectorObject.ProjectorInfo.ResolutionWidth;
                            defaultMaskData.height = _projectorObject.ProjectorInfo.ResolutionHeight;
                        }
                    }

                    // all mask enable is true by default
                    for (int i = 0; i < _data.Length; i++)
                    {
                        // Every cached slot is set enabled after a load from the device, whatever
                        // enable state the slot number gave above.
                        if (_data[i] != null) { _data[i].MaskSetting.Enable = true; }
                    }

                    // Tells the panel which slot is shown and broadcasts the data's SelectedGuid
                    // under MaskSelectedChange.
                    if (maskingAdjustPanel != null)
                    {
                        maskingAdjustPanel.SetProjectorGeoSaveIn(SaveInIndex);
                        WeakReferenceMessenger.Default.Send<string, string>(m_maskAdjustData.SelectedGuid,
                            MessageToken.MaskSelectedChange);
                    }
                }
            }
            // Cleared last, so the assignments made during the load never reached
            // OnPropertyChanged's handling.
            _isInitial = false;
        }

        /// <summary>
        /// Builds new mask data from device mask info. LineMaskList must hold at least four
        /// entries, read as left, upper, right and lower, which is the order UploadMasking sends.
        /// Coordinates are truncated to int, e.g. 12.7 becomes 12. QPD and marker come from the
        /// current properties, not from the device data.
        /// </summary>
        public MaskAdjustData ConvertToMaskAdjustData(IIAMaskData iIAMaskData, bool isEnabled)
        {
            MaskAdjustData temp = new MaskAdjustData();
            temp.AdjustDataType = AdjustDataTypes.MaskAdjustData;
            temp.IsInitLine = true;
            temp.MaskSetting.Enable = isEnabled;
            temp.MaskSetting.QPD = IsQPDOn;
            temp.MaskSetting.Marker = IsMarkerOn;
            temp.IsLineEnable = iIAMaskData.IsAvailableLineMask;
            temp.IsLineInvert = iIAMaskData.IsLineInvertON;
            List<IIALineMaskInfo> lineMaskInfoList = iIAMaskData.LineMaskList;
            temp.LineLeftPoint1 = new Point((int)lineMaskInfoList[0].StartPos.X, (int)lineMaskInfoList[0].StartPos.Y);
            temp.LineLeftPoint2 = new Point((int)lineMaskInfoList[0].EndPos.X, (int)lineMaskInfoList[0].EndPos.Y);
            temp.LineUpperPoint1 = new Point((int)lineMaskInfoList[1].StartPos.X, (int)lineMaskInfoList[1].StartPos.Y);
            temp.LineUpperPoint2 = new Point((int)lineMaskInfoList[1].EndPos.X, (int)lineMaskInfoList[1].EndPos.Y);
            temp.LineRightPoint1 = new Point((int)lineMaskInfoList[2].StartPos.X, (int)lineMaskInfoList[2].StartPos.Y);
            temp.LineRightPoint2 = new Point((int)lineMaskInfoList[2].EndPos.X, (int)lineMaskInfoList[2].EndPos.Y);
            temp.LineLowerPoint1 = new Point((int)lineMaskInfoList[3].StartPos.X, (int)lineMaskInfoList[3].StartPos.Y);
            temp.LineLowerPoint2 = new Point((int)lineMaskInfoList[3].EndPos.X, (int)lineMaskInfoList[3].EndPos.Y);
            return temp;
        }
        #endregion

        #region 轉換
        /// <summary>
        /// First step of an upload. It copies the rows and line state into the current data,
        /// renders the canvas and exports it as manual_Mask_&lt;history index&gt;.png.
        /// UploadMasking imports that file afterwards, so this must run first for a new picture to
        /// be sent.
        /// </summary>
        public void CreateUploadMaskImageData(ProjectorMaskingAdjustPanel m_Canvas, double flipX, double flipY, CommonEnum.MaskingUploadType maskingUploadType)
        {
            if (_pjController == null)
            {
                try { DebugInfo.GetLocation(); throw new InvalidOperationException(DebugInfo.FormatMessage("_pjController is null")); }
                catch (InvalidOperationException ex) { LogUtils.Error(ex); }
                return;
            }
            // Rows must be in m_maskAdjustData.MaskList before rendering, because CanvasToBitmap
            // writes each shape's position into the entry with the same guid.
            UpdateMaskAdjustData();
            var maskModelLine = MaskList.FirstOrDefault(m => m.Guid == MaskGuid.Line.ToString());
            if (maskModelLine != null)
            {
                // The line row's invert flag is copied here; CanvasToBitmap copies the line end
                // points and enable state.
                m_maskAdjustData.IsLineInvert = maskModelLine.IsInvert;
            }
            System.Drawing.Bitmap img = null;
            // Rendering creates WPF elements, so it runs on the UI thread through the dispatcher
            // and the result is read after Invoke returns.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                img = CanvasToBitmap(m_Canvas);
            });
            // The stored flip values are truncated to int, while the export below gets the
            // unrounded values.
            m_maskAdjustData.MaskSetting.FlipX = (int)flipX;
            m_maskAdjustData.MaskSetting.FlipY = (int)flipY;
            // A line-only upload skips the picture. A null picture, which comes from an empty
            // canvas, or a missing device also skips it; an empty canvas also removes the slot's
            // earlier picture so that it is not sent.
            if (maskingUploadType != CommonEnum.MaskingUploadType.Line && img != null && _pjController.iiaPjDevice != null)
            {
                var bitmapSource = img.LockBits(new System.Drawing.Rectangle(0, 0, img.Width, img.Height),
                    System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                int width = bitmapSource.Width;
                int height = bitmapSource.Height;
                int stride = bitmapSource.Stride;
                IIAController.Controller.OpencvUtilController opencvUtil = new IIAController.Controller.OpencvUtilController();
                // This is the same path UploadMasking checks, e.g. history index 2 gives
                // manual_Mask_2.png in the object's folder.
                string fileName = string.Format("manual_Mask_{0}",
                    _projectorObject?.AdjustInfo.MaskSaveInIndex);
                string fullPath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) 
                    + fileName + ".png";
                // The device's warp view size goes to the export together with the flip values.
                int warpScreenNumberX = _pjController.iiaPjDevice.RmiaPjSetting.WarpViewSize.HorSize;
                int warpScreenNumberY = _pjController.iiaPjDevice.RmiaPjSetting.WarpViewSize.VerSize;
                // 调用你的面具图像导出方法
                opencvUtil.ExportMaskPng(bitmapSource.Scan0, width, height, stride, flipX, flipY, warpScreenNumberX,
                    warpScreenNumberY, fullPath);
                // The pixels are unlocked only after the export has read them, and then the bitmap
                // is released.
                img.UnlockBits(bitmapSource);
                img.Dispose();
                GC.Collect();
            } 
            else if (maskingUploadType != CommonEnum.MaskingUploadType.Line && img == null)
            {
                string staleFile = ProjectManager.GetInstance().GetObjectSpace(_projectorObject)
                    + string.Format("manual_Mask_{0}", _projectorObject?.AdjustInfo.MaskSaveInIndex) + ".png";
                if (File.Exists(staleFile)) { File.Delete(staleFile); }
            }
        }

        /// <summary>
        /// Second step of an upload. Unless the upload is line-only, it imports the PNG if one
        /// exists; it then always sends the four line masks and a custom command selecting
        /// SaveInIndex. It sends nothing when the controller is null.
        /// </summary>
        public void UploadMasking(ProjectorMaskingAdjustPanel pjMaskPanel,CommonEnum.MaskingUploadType maskingUploadType)
        {
            if(_pjController!=null)
            {
                if(maskingUploadType!= CommonEnum.MaskingUploadType.Line)
                {
                    string fileName = string.Format("manual_Mask_{0}",
                    _projectorObject?.AdjustInfo.MaskSaveInIndex);
                    string fullPath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) 
                        + fileName + ".png";
                    if (System.IO.File.Exists(fullPath))
                    {
                        // The picture goes into the storage slot given by SaveInIndex cast to the
                        // storage type; a missing file means no picture is imported.
                        _pjController.ImportMaskPngFile((PjStorageType)SaveInIndex, fullPath);
                    }
                }
                List<IIALineMaskInfo> lineMaskInfoList = new List<IIALineMaskInfo>();
                // Line positions are read on the UI thread because the panel's lines are WPF
                // elements.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The order left, up, right, down matches the order ConvertToMaskAdjustData
                    // reads back from the device.
                    lineMaskInfoList?.Add(new IIALineMaskInfo
                    {
                        isAvailable = pjMaskPanel.m_LineLeft.IsEnabled,
                        StartPos = new RmiaPosition2D { X = pjMaskPanel.m_LineLeft.X1, Y = pjMaskPanel.m_LineLeft.Y1 },
                        EndPos = new RmiaPosition2D { X = pjMaskPanel.m_LineLeft.X2, Y = pjMaskPanel.m_LineLeft.Y2 }
                    });
                    lineMaskInfoList?.Add(new IIALineMaskInfo
                    {
                        isAvailable = pjMaskPanel.m_LineUp.IsEnabled,
                        StartPos = new RmiaPosition2D { X = pjMaskPanel.m_LineUp.X1, Y = pjMaskPanel.m_LineUp.Y1 },
                        EndPos = new RmiaPosition2D { X = pjMaskPanel.m_LineUp.X2, Y = pjMaskPanel.m_LineUp.Y2 }
                    });
                    lineMaskInfoList?.Add(new IIALineMaskInfo
                    {
                        isAvailable = pjMaskPanel.m_LineRight.IsEnabled,
                        StartPos = new RmiaPosition2D { X = pjMaskPanel.m_LineRight.X1, Y = pjMaskPanel.m_LineRight.Y1 },
                        EndPos = new RmiaPosition2D { X = pjMaskPanel.m_LineRight.X2, Y = pjMaskPanel.m_LineRight.Y2 }
                    });
                    lineMaskInfoList?.Add(new IIALineMaskInfo
                    {
                        isAvailable = pjMaskPanel.m_LineDown.IsEnabled,
                        StartPos = new RmiaPosition2D { X = pjMaskPanel.m_LineDown.X1, Y = pjMaskPanel.m_LineDown.Y1 },
                        EndPos = new RmiaPosition2D { X = pjMaskPanel.m_LineDown.X2, Y = pjMaskPanel.m_LineDown.Y2 }
                    });

                });
                // If there is no Line row, the lines are sent enabled and not inverted.
                bool isLineEnable = true;
                bool isLineInvert = false;
                if (MaskList != null && MaskList.Count > 0)
                {
                    var maskModelLine = MaskList.FirstOrDefault(m => m.Guid == MaskGuid.Line.ToString());
                    if (maskModelLine != null)
                    {
                        isLineEnable = maskModelLine.IsEnable;
                        isLineInvert = maskModelLine.IsInvert;
                    }
                }
                // Lines are sent after the picture and before the custom command, into the same
                // slot.
                _pjController.ImportMaskLine((PjStorageType)SaveInIndex, lineMaskInfoList, isLineEnable, isLineInvert);
                // Finishes the upload with the custom masking command, whose value index is the
                // slot number.
                _pjController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS,
                    "BLANKING", "CUSTOM MASKING",
                    new IIAPjCmdValueSet { valueIdx = SaveInIndex });
            }
        }
        #endregion

        #region Event

        #region LoadedButtonClick
        /// <summary>
        /// Refresh
        /// </summary>
        private void Refresh()
        {
            // `_isRefresh` is set around the dialog call so UpdateShowData can tell a reload from
            // a first load.
            _isRefresh = true;
            
            // UpdateShowTask reloads the data and WhenUpdateShowTaskDone then updates the panel.
            ProgressBarWindow.ShowDialog(null, UpdateShowTask,
            WhenUpdateShowTaskDone);
            
            _isRefresh = false;
        }

        /// <summary>
        /// Runs after the reload: tells the panel the slot, rebroadcasts the selected guid and
        /// turns all panel masks off if the loaded data is disabled.
        /// </summary>
        private void WhenUpdateShowTaskDone()
        {
            if (maskingAdjustPanel != null)
            {
                maskingAdjustPanel.SetProjectorGeoSaveIn(SaveInIndex);
                WeakReferenceMessenger.Default.Send<string, string>(m_maskAdjustData.SelectedGuid,
                    MessageToken.MaskSelectedChange);
                if (!m_maskAdjustData.MaskSetting.Enable)
                {
                    maskingAdjustPanel.SetAllMasksDisable();
                }
            }
        }

        /// <summary>
        /// Reloads with the object id stored by the last UpdateShowData call.
        /// </summary>
        private void UpdateShowTask()
        {
            UpdateShowData(_pjObjId);
        }
        #endregion

        #region ScreenshotButtonClick
        /// <summary>
        /// Canvas to Bitmap.
        /// </summary>
        /// <param name="fmpMaskAdjustPanel"></param>
        /// <returns></returns>
        private System.Drawing.Bitmap CanvasToBitmap(ProjectorMaskingAdjustPanel fmpMaskAdjustPanel)
        {
            // Copies the ellipses, images and polygons onto a new canvas of the same size and
            // background, records each one's position and z-order into m_maskAdjustData, and
            // returns the render as a bitmap. Lines are not copied, only their end points
            // recorded. The method returns null when nothing was copied.
            ZoomCanvas canvas = fmpMaskAdjustPanel.m_Canvas;
            // Create a temp canvas with editable position.
            Canvas TempCanvas = new Canvas();
            TempCanvas.Width = canvas.Width;
            TempCanvas.Height = canvas.Height;
            TempCanvas.Background = canvas.Background;
            // The copy has no layout transform, so it renders at its plain Width × Height.
            TempCanvas.LayoutTransform = null;

            Size size = new Size(TempCanvas.Width, TempCanvas.Height);
            // The size is measured before the children are added; Arrange is called after they are
            // added, before rendering.
            TempCanvas.Measure(size);

            foreach (var item in canvas.Children)
            {
                // Ellipses are copied with the same size, fill, visibility, position and z-index,
                // so the layering matches the original.
                if (item is Ellipse)
                {
                    var Ellipse = (System.Windows.Shapes.Ellipse)item;
                    // 使用临时Canvas来取代原有Canvas进行图片转换,而非像旧版进行移动操作，所以层级就比较好处理
                    var left = Canvas.GetLeft(Ellipse);
                    var top = Canvas.GetTop(Ellipse);
                    var zIndex = Panel.GetZIndex(Ellipse);
                    var tempEllipse = new Ellipse();
                    tempEllipse.Width = Ellipse.Width;
                    tempEllipse.Height = Ellipse.Height;
                    tempEllipse.Fill = Ellipse.Fill;
                    tempEllipse.Visibility = Ellipse.Visibility;
                    TempCanvas.Children.Add(tempEllipse);
                    Canvas.SetLeft(tempEllipse, left);
                    Canvas.SetTop(tempEllipse, top);
                    Panel.SetZIndex(tempEllipse, zIndex);

                    // Tag must be non-null and hold the mask's guid. A shape without a matching
                    // entry is still drawn, but nothing is recorded for it.
                    var data = m_maskAdjustData.MaskList.Where(c => c.guid.Equals(Ellipse.Tag.ToString())).FirstOrDefault();
                    if (data != null)
                    {
                        data.left = left;
                        data.top = top;
                        data.zIndex = zIndex;
                        data.width = Ellipse.Width;
                        data.height = Ellipse.Height;
                    }
                }
                else if (item is Image)
                {
                    var image = (Image)item;
                    var left = Canvas.GetLeft(image);
                    var top = Canvas.GetTop(image);
                    var zIndex = Panel.GetZIndex(image);
                    var tempImage = new Image();
                    tempImage.Width = image.Width;
                    tempImage.Height = image.Height;
                    tempImage.Source = image.Source;
                    // Fill stretching makes the source cover exactly the copied Width and Height.
                    tempImage.Stretch = Stretch.Fill;
                    tempImage.Visibility = image.Visibility;
                    TempCanvas.Children.Add(tempImage);
                    Canvas.SetLeft(tempImage, left);
                    Canvas.SetTop(tempImage, top);
                    Panel.SetZIndex(tempImage, zIndex);

                    var data = m_maskAdjustData.MaskList.Where(c => c.guid.Equals(image.Tag.ToString())).FirstOrDefault();
                    if (data != null)
                    {
                        data.left = left;
                        data.top = top;
                        data.zIndex = zIndex;
                        data.width = image.Width;
                        data.height = image.Height;
                    }
                }
                else if (item is CubicBezierPolygon)
                {
                    var tempPolygon = item as CubicBezierPolygon;
                    if (tempPolygon != null)
                    {
                        var left = Canvas.GetLeft(tempPolygon);
                        var top = Canvas.GetTop(tempPolygon);
                        var zIndex = Panel.GetZIndex(tempPolygon);
                        var cubicBezierPolygon = new CubicBezierPolygon();
                        // The copy shares the original's point collections; its stroke thickness
                        // is 0, so only the fill is drawn.
                        cubicBezierPolygon.PointCollection = tempPolygon.PointCollection;
                        cubicBezierPolygon.ContrlPointCollection = tempPolygon.ContrlPointCollection;
                        cubicBezierPolygon.Fill = tempPolygon.Fill;
                        cubicBezierPolygon.Stroke = tempPolygon.Stroke;
                        cubicBezierPolygon.Visibility = tempPolygon.Visibility;
                        cubicBezierPolygon.StrokeThickness = 0;
                        cubicBezierPolygon.Refresh(true);
                        TempCanvas.Children.Add(cubicBezierPolygon);
                        Canvas.SetLeft(cubicBezierPolygon, left);
                        Canvas.SetTop(cubicBezierPolygon, top);
                        Panel.SetZIndex(cubicBezierPolygon, zIndex);

                        var data = m_maskAdjustData.MaskList.Where(c => c.guid.Equals(tempPolygon.Tag.ToString())).FirstOrDefault();
                        if (data != null)
                        {
                            // Points are stored truncated to int, e.g. 10.6 becomes 10.
                            ObservableCollection<Point> PointCollection = new ObservableCollection<Point>();
                            foreach (var unitTemp in tempPolygon.PointCollection)
                            {
                                PointCollection.Add(new Point((int)unitTemp.X, (int)unitTemp.Y));
                            }
                            ObservableCollection<Point> ContrlPointCollection = new ObservableCollection<Point>();
                            foreach (var unitTemp in tempPolygon.ContrlPointCollection)
                            {
                                ContrlPointCollection.Add(new Point((int)unitTemp.X, (int)unitTemp.Y));
                            }
                            data.left = left;
                            data.top = top;
                            data.zIndex = zIndex;
                            data.PointCollection = PointCollection;
                            data.ContrlPointCollection = ContrlPointCollection;
                        }
                    }

                    else
                    {
                        try { DebugInfo.GetLocation(); throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null")); }
                        catch (InvalidOperationException ex) { LogUtils.Error(ex); }
                    }
                }
                else if (item is Line)
                {
                    // Only the left line records IsInitLine and the enable state; the other three
                    // lines record only their end points.
                    var line = item as Line;
                    if (line == fmpMaskAdjustPanel.m_LineLeft)
                    {
                        m_maskAdjustData.IsInitLine = true;
                        m_maskAdjustData.IsLineEnable = line.IsEnabled;
                        m_maskAdjustData.LineLeftPoint1 = new Point((int)line.X1, (int)line.Y1);
                        m_maskAdjustData.LineLeftPoint2 = new Point((int)line.X2, (int)line.Y2);
                    }
                    else if (line == fmpMaskAdjustPanel.m_LineRight)
                    {
                        m_maskAdjustData.LineRightPoint1 = new Point((int)line.X1, (int)line.Y1);
                        m_maskAdjustData.LineRightPoint2 = new Point((int)line.X2, (int)line.Y2);
                    }
                    else if (line == fmpMaskAdjustPanel.m_LineDown)
                    {
                        m_maskAdjustData.LineLowerPoint1 = new Point((int)line.X1, (int)line.Y1);
                        m_maskAdjustData.LineLowerPoint2 = new Point((int)line.X2, (int)line.Y2);
                    }
                    else if (line == fmpMaskAdjustPanel.m_LineUp)
                    {
                        m_maskAdjustData.LineUpperPoint1 = new Point((int)line.X1, (int)line.Y1);
                        m_maskAdjustData.LineUpperPoint2 = new Point((int)line.X2, (int)line.Y2);
                    }
                }
            }
            // A canvas with only lines leaves the copy empty. Null makes CreateUploadMaskImageData
            // skip the picture and delete the old file.
            if (TempCanvas.Children.Count == 0)
                return null;
            var rect = new Rect(size);
            // An element that is not shown needs Measure and Arrange before it renders with
            // children at their Canvas positions.
            TempCanvas.Arrange(rect);

            // 96 DPI makes one device-independent unit one pixel, so a 1920 × 1080 canvas gives a
            // 1920 × 1080 bitmap.
            RenderTargetBitmap target = new RenderTargetBitmap((int)(size.Width), (int)(size.Height), 96, 96, PixelFormats.Pbgra32);
            target.Render(TempCanvas);
            // The stream is not closed, because a System.Drawing.Bitmap created from a stream
            // needs that stream for its whole lifetime.
            MemoryStream stream = new MemoryStream();
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(target));
            encoder.Save(stream);
            return new System.Drawing.Bitmap(stream);
        }

        /// <summary>
        /// Send Line Width.
        /// </summary>
        public void SendLineWidth(int lineWidth)
        {
            // Widths outside 1 to 10 are ignored and the stored width keeps its value.
            if (lineWidth<1 || lineWidth >10)
            {
                return;
            }
            m_maskAdjustData.MaskSetting.LineWidth = lineWidth;
        }
        #endregion

        /// <summary>
        /// Reacts to user changes after the base class notifies bindings. SaveInIndex selects and
        /// loads a slot, IsQPDOn sends QPD, and IsMarkerOn marks the marker for sending. All
        /// changes are ignored while no controller exists or a load is running.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (_pjController == null)
            {
                try { DebugInfo.GetLocation(); throw new InvalidOperationException(DebugInfo.FormatMessage("_pjController is null")); }
                catch (InvalidOperationException ex) { LogUtils.Error(ex); }
                return;
            }

            // Property assignments made by UpdateShowData are not sent back to the device.
            if (_isInitial) return;

            switch (e.PropertyName)
            {
                case nameof(SaveInIndex):
                    // A slot change only takes effect once a projector object has been loaded.
                    if (_projectorObject == null) break;
                    // The new slot is sent to the projector before the view is updated, including
                    // a change to slot 0.
                    _pjController.SetMaskingSaveIn(SaveInIndex);
                    if (SaveInIndex > 0)
                    {
                        // The previously shown slot is kept so it can be compared with the new one
                        // before the marker is overwritten.
                        int saveInIndexForListDisplay = _saveInIndexForListDisplay;
                        _projectorObject.AdjustInfo.MaskSaveInIndex = SaveInIndex - 1;
                        _saveInIndexForListDisplay = SaveInIndex - 1;
                        IsAllEnable = true;
                        if (_projectorObject.AdjustInfo.MaskBmpHistoryList[SaveInIndex - 1] != null)
                        {
                            // Picking the slot already shown: the rows are current, so only the
                            // panel masks of enabled rows are switched back on and every cached
                            // slot is marked enabled. The method then returns without rebuilding
                            // the list or resending the selection.
                            if (saveInIndexForListDisplay == SaveInIndex - 1)
                            {
                                if (maskingAdjustPanel != null)
                                {
                                    foreach (MaskModel item in MaskList)
                                    {
                                        if (item.IsEnable)
                                        {
                                            maskingAdjustPanel.SetMaskEnable(item.Guid, true);
                                        }
                                    }
                                }
                                for (int i = 0; i < _data.Length; i++)
                                {
                                    if (_data[i] != null) { _data[i].MaskSetting.Enable = true; }
                                }
                                return;
                            }
                            // Loads the slot's saved data, defaulting an unset RequiresSending to
                            // true, and caches it at index SaveInIndex-1.
                            m_maskAdjustData = (MaskAdjustData)_projectorObject.AdjustInfo.MaskBmpHistoryList[
                                SaveInIndex - 1].AdjustDataList[0];
                            if (!m_maskAdjustData.RequiresSending.HasValue) { m_maskAdjustData.RequiresSending = true; }
                            _data[SaveInIndex - 1] = m_maskAdjustData;

                            // The existing collection is cleared and refilled rather than
                            // replaced.
                            MaskList.Clear();
                            foreach (MaskDataModel item in m_maskAdjustData.MaskList)
                            {
                                var temp = new MaskModel()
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
                                MaskList.Add(temp);
                            }
                            MaskListCount = MaskList.Count;
                        }
                        else
                        {
                            // No history: the one-based slot is read from the device and converted
                            // with enable set to true, unlike UpdateShowData, which uses the mask
                            // mode. The method returns if the device gives no data, leaving
                            // MaskList unchanged.
                            IIAMaskData maskData = _pjController.GetMaskData(SaveInIndex);
                            if (maskData != null)
                            {
                                MaskAdjustData cloneMaskAdjustData = ConvertToMaskAdjustData(maskData, true);
                                _projectorObject.AdjustInfo.MaskBmpHistoryList[SaveInIndex - 1] = new AdjustHistory();
                                _projectorObject.AdjustInfo.MaskBmpHistoryList[SaveInIndex - 1].AdjustDataList.Add(
                                    cloneMaskAdjustData);
                                m_maskAdjustData = (MaskAdjustData)_projectorObject.AdjustInfo.MaskBmpHistoryList[
                                    SaveInIndex - 1].AdjustDataList[0];
                                m_maskAdjustData.RequiresSending = false;
                                _data[SaveInIndex - 1] = m_maskAdjustData;
                            }
                            else
                            {
                                return;
                            }

                            // From here the steps match UpdateShowData: the line row takes the
                            // device's flags, the picture is saved as manual_Mask_old_<index>.png,
                            // and the Default row is placed at full size.
                            InitializeData();

                            var maskModelLine = MaskList.FirstOrDefault(m => m.Guid == MaskGuid.Line.ToString());
                            if (maskModelLine != null)
                            {
                                maskModelLine.IsEnable = maskData.IsAvailableLineMask;
                                maskModelLine.IsInvert = maskData.IsLineInvertON;
                            }

                            string folderPath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject);
                            string fileName = string.Format("manual_Mask_old_{0}.png", _projectorObject.AdjustInfo.MaskSaveInIndex);
                            string fullPath = folderPath + fileName;

                            // 如果檔案存在，則刪除它
                            if (File.Exists(fullPath))
                            {
                                File.Delete(fullPath);
                            }

                            System.Drawing.Bitmap bitmap = null;
                            try
                            {
                                // 反白保存图片
                                if (maskData.MaskFrameData != null && maskData.MaskFrameData.Count > 0)
                                {
                                    bitmap = new System.Drawing.Bitmap(maskData.FrameSizeHor, maskData.FrameSizeVer);
                                    for (int height = 0; height < bitmap.Height; height++)
                                    {
                                        for (int width = 0; width < bitmap.Width; width++)
                                        {
                                            int index = height * bitmap.Width + width;
                                            byte grayValue = (byte)(255 - maskData.MaskFrameData[index]);
                                            System.Drawing.Color pixelColor = System.Drawing.Color.FromArgb(grayValue, grayValue, grayValue); // ARGB 表示
                                            bitmap.SetPixel(width, height, pixelColor);
                                        }
                                    }
                                }
                                else
                                {
                                    // 如果旧版没有图片信息，就保存空白图片
                                    bitmap = new System.Drawing.Bitmap((int)_projectorObject.ProjectorInfo.ResolutionWidth,
                                        (int)_projectorObject.ProjectorInfo.ResolutionHeight);

                                    for (int height = 0; height < bitmap.Height; height++)
                                    {
                                        for (int width = 0; width < bitmap.Width; width++)
                                        {
                                            bitmap.SetPixel(width, height, System.Drawing.Color.White);
                                        }
                                    }
                                }
                                
                                var bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                    System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                                int width1 = bitmapData.Width;
                                int height1 = bitmapData.Height;
                                int stride = bitmapData.Stride;
                                IIAController.Controller.OpencvUtilController opencvUtil = new IIAController.Controller.OpencvUtilController();
                                // 调用你的面具图像导出方法
                                opencvUtil.ExportMaskPng(bitmapData.Scan0, width1, height1, stride, 1, 1, bitmap.Width, bitmap.Height, fullPath);
                                bitmap.UnlockBits(bitmapData);
                            }
                            catch { }
                            finally
                            {
                                if (bitmap != null)
                                {
                                    bitmap.Dispose();
                                }
                            }

                            MaskModel defaultMask = new MaskModel
                            {
                                IsEnable = maskData.IsAvailableBitmapMask,
                                Type = (int)MaskTypes.MaskImage,
                                CountIndex = 0,
                                ZIndex = 0,
                                Guid = MaskGuid.Default.ToString(),
                                Filepath = fileName
                            };
                            if (MaskList.Where(C => C.Guid == MaskGuid.Default.ToString()).ToList().Count == 0) { MaskList.Add(defaultMask); }

                            UpdateMaskAdjustData();

                            var defaultMaskData = m_maskAdjustData.MaskList.FirstOrDefault(dm => dm.guid == MaskGuid.Default.ToString());

                            if (defaultMaskData != null)
                            {
                                defaultMaskData.top = 0;
                                defaultMaskData.left = 0;
                                defaultMaskData.width = _projectorObject.ProjectorInfo.ResolutionWidth;
                                defaultMaskData.height = _projectorObject.ProjectorInfo.ResolutionHeight;
                            }
                        }

                        // all mask enable is true by default
                        for (int i = 0; i < _data.Length; i++)
                        {
                            if (_data[i] != null) { _data[i].MaskSetting.Enable = true; }
                        }

                        if (maskingAdjustPanel != null)
                        {
                            maskingAdjustPanel.SetProjectorGeoSaveIn(SaveInIndex);
                            WeakReferenceMessenger.Default.Send<string, string>(m_maskAdjustData.SelectedGuid,
                                MessageToken.MaskSelectedChange);
                        }
                    }
                    else
                    {
                        // Slot 0 turns masks off in the panel and in each cached slot; MaskList
                        // and the display marker are left as they are.
                        IsAllEnable = false;

                        foreach (MaskModel item in MaskList)
                        {
                            if (maskingAdjustPanel != null)
                            {
                                maskingAdjustPanel.SetMaskEnable(item.Guid, false);
                            }
                        }
                        for (int i = 0; i < _data.Length; i++)
                        {
                            if (_data[i] != null) { _data[i].MaskSetting.Enable = false; }
                        }
                    }

                break;

                case nameof(IsQPDOn):
                    // The flag is sent as 1 or 0 and copied into every cached slot.
                    var isQPDOn = (IsQPDOn == true) ? 1 : 0;
                    _pjController.SetProjectorQPD(isQPDOn);
                    for (int i = 0; i < _data.Length; i++)
                    {
                        if (_data[i] != null) { _data[i].MaskSetting.QPD = IsQPDOn; }
                    }

                    break;

                case nameof(IsMarkerOn):
                    // The marker state is copied into every cached slot, and the panel's
                    // m_isSendMarker flag is set; nothing is sent to the projector from here.
                    for (int i = 0; i < _data.Length; i++)
                    {
                        if (_data[i] != null) { _data[i].MaskSetting.Marker = IsMarkerOn; }
                    }
                    if (maskingAdjustPanel != null)
                    {
                        maskingAdjustPanel.m_isSendMarker = true;
                    }
                    
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Update MaskAdjustData from current MaskList
        /// </summary>
        private void UpdateMaskAdjustData()
        {
            // Replaces the data's rows with one new entry per list row, in list order. Position,
            // size and points stored in the old entries are not carried over; CanvasToBitmap and
            // the Default placement fill them again.
            m_maskAdjustData.MaskList.Clear();
            foreach (MaskModel item in MaskList)
            {
                var temp = new MaskDataModel()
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
                m_maskAdjustData.MaskList.Add(temp);
            }
        }

        /// <summary>
        /// Reads the whole file into memory. FileMode.Open throws if the file does not exist, and
        /// the length is cast to int.
        /// </summary>
        public byte[] GetBytesByImagePath(string strFile)
        {
            byte[] bytes = null;
            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (var br = new BinaryReader(fs))
                {
                    bytes = br.ReadBytes((int)fs.Length);
                    
                }
            }
            return bytes;
        }
        #region 圖片處理
        /// <summary>
        /// Builds four marker segments around a rectangle: top edge left to right, right edge
        /// downward, bottom edge right to left, and left edge upward. Each control point equals its
        /// anchor. For left 10, top 20, width 100 and height 50, the corners are (10,20), (110,20),
        /// (110,70) and (10,70), ending back at (10,20).
        /// </summary>
        private List<MarkerLineInfo> GetmarkerLineInfos(double left, double top, double width, double height, ushort lineWidth, ushort attribute)
        {
            List<MarkerLineInfo> markerLineInfos = new List<MarkerLineInfo>();
            MarkerLineInfo markerLineInfo;
            markerLineInfo = new MarkerLineInfo();
            markerLineInfo.Anchor_1 = new RmiaPosition2D
            {
                X = left,
                Y = top
            };
            markerLineInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = left,
                Y = top
            };
            markerLineInfo.Anchor_2 = new RmiaPosition2D
            {
                X = width + left,
                Y = top
            };
            markerLineInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = width + left,
                Y = top
            };
            // All four segments get the same colour, line width and attribute.
            markerLineInfo.Color = new RmiaColorRGB
            {
                R = 0,
                G = 183,
                B = 241
            };
            markerLineInfo.Width = lineWidth;
            markerLineInfo.Attribute = attribute;
            markerLineInfos.Add(markerLineInfo);
            markerLineInfo = new MarkerLineInfo();
            markerLineInfo.Anchor_1 = new RmiaPosition2D
            {
                X = width + left,
                Y = top
            };
            markerLineInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = width + left,
                Y = top
            };
            markerLineInfo.Anchor_2 = new RmiaPosition2D
            {
                X = width + left,
                Y = height + top
            };
            markerLineInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = width + left,
                Y = height + top
            };
            markerLineInfo.Color = new RmiaColorRGB
            {
                R = 0,
                G = 183,
                B = 241
            };
            markerLineInfo.Width = lineWidth;
            markerLineInfo.Attribute = attribute;
            markerLineInfos.Add(markerLineInfo);
            markerLineInfo = new MarkerLineInfo();
            markerLineInfo.Anchor_1 = new RmiaPosition2D
            {
                X = width + left,
                Y = height + top
            };
            markerLineInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = width + left,
                Y = height + top
            };
            markerLineInfo.Anchor_2 = new RmiaPosition2D
            {
                X = left,
                Y = height + top
            };
            markerLineInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = left,
                Y = height + top
            };
            markerLineInfo.Color = new RmiaColorRGB
            {
                R = 0,
                G = 183,
                B = 241
            };
            markerLineInfo.Width = lineWidth;
            markerLineInfo.Attribute = attribute;
            markerLineInfos.Add(markerLineInfo);
            markerLineInfo = new MarkerLineInfo();
            markerLineInfo.Anchor_1 = new RmiaPosition2D
            {
                X = left,
                Y = height + top
            };
            markerLineInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = left,
                Y = height + top
            };
            markerLineInfo.Anchor_2 = new RmiaPosition2D
            {
                X = left,
                Y = top
            };
            markerLineInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = left,
                Y = top
            };
            markerLineInfo.Color = new RmiaColorRGB
            {
                R = 0,
                G = 183,
                B = 241
            };
            markerLineInfo.Width = lineWidth;
            markerLineInfo.Attribute = attribute;
            markerLineInfos.Add(markerLineInfo);
            return markerLineInfos;
        }

        /// <summary>
        /// Loads a frozen image from the file's bytes, or returns null if the file does not exist.
        /// </summary>
        private BitmapImage GetImage(string imagePath)
        {
            BitmapImage bitmapImage = null;
            if (File.Exists(imagePath))
            {
                bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad decodes during EndInit, so the memory stream can be disposed right after
                // it.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                using (Stream stream = new MemoryStream(File.ReadAllBytes(imagePath)))
                {
                    bitmapImage.StreamSource = stream;
                    bitmapImage.EndInit();
                    // A frozen image can be used from threads other than the one that created it.
                    bitmapImage.Freeze();
                }
            }
            return bitmapImage;

        }
        #endregion

        #region MaskModel
        public partial class MaskModel : ObservableObject
        {
            /// <summary>
            /// Keys passed to LanguageUtils.GetLanguageText to get the row labels used by Name.
            /// </summary>
            private const string GL_Custom = "GL_Custom";
            private const string GL_Image = "GL_Image";
            private const string GL_Line = "GL_Line";
            private const string GL_Default = "GL_Default";

            private string ListItem_Custom
            {
                get { return LanguageUtils.GetLanguageText(GL_Custom); }
            }
            private string ListItem_Image
            {
                get { return LanguageUtils.GetLanguageText(GL_Image); }
            }
            private string ListItem_Line
            {
                get { return LanguageUtils.GetLanguageText(GL_Line); }
            }
            private string ListItem_Default
            {
                get { return LanguageUtils.GetLanguageText(GL_Default); }
            }

            [ObservableProperty]
            private int zIndex;
            [ObservableProperty]
            private int countIndex;
            [ObservableProperty]
            private bool isEnable;
            [ObservableProperty]
            private bool isInvert;
            [ObservableProperty]
            private bool isGradation;
            [ObservableProperty]
            private double gradationValue = 1;
            [ObservableProperty]
            private string guid = string.Empty;
            [ObservableProperty]
            private string filepath = string.Empty;
            [ObservableProperty]
            private int type;

            /// <summary>
            /// Label for the row, built from Type. For example, a CustomMask row with CountIndex 2
            /// gives the GL_Custom text followed by "2(Polygon)", and an Image row with CountIndex
            /// 1 gives the GL_Image text followed by "1". Any type not listed, such as the
            /// MaskImage Default row, gets the GL_Default text.
            /// </summary>
            public string Name
            {
                get
                {
                    if (Type == (int)MaskTypes.Line)
                    {
                        return ListItem_Line;
                    }
                    else if (Type == (int)MaskTypes.CustomMask)
                    {
                        return ListItem_Custom + CountIndex.ToString() + "(Polygon)";
                    }
                    else if (Type == (int)MaskTypes.Ellipse)
                    {
                        return ListItem_Custom + CountIndex.ToString() + "(Ellipse)";
                    }
                    else if (Type == (int)MaskTypes.Image)
                    {
                        return ListItem_Image + CountIndex.ToString();
                    }
                    else
                    {
                        return ListItem_Default;
                    }
                }
            }
        }
        #endregion
    }
    #endregion
}
