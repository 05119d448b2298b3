/*
 * Holds the mask-editing state for one projector output: a list of mask entries, a global enable
 * flag, a marker-projection flag and a marker line width. UpdateShowData binds the view model to
 * an output id, takes its controller and index, and then does one of three things. It restores
 * saved MaskAdjustData from the output's first adjust-info history, or seeds an empty history, or
 * runs OnLoad to create one; the last two also download the device's current mask image. Property
 * changes to IsAllEnable and IsProjectingChecked push commands to the controller and update the
 * panel. CanvasToBitmap re-renders the panel's canvas into an offscreen bitmap while writing shape
 * geometry back into m_maskAdjustData, and UploadMask exports that bitmap as a PNG.
 * UpdateProjectingMarkersVss turns the shapes of one mask into cubic segments, flipped against the
 * output resolution, and AddSendMarkerMessage queues the selected entry on SetMarkerQueue.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IIAController.Controller;
using Newtonsoft.Json;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using BinaryReader = System.IO.BinaryReader;
using Color = System.Windows.Media.Color;
using Ellipse = System.Windows.Shapes.Ellipse;
using Image = System.Windows.Controls.Image;
using Line = System.Windows.Shapes.Line;
using Point = System.Windows.Point;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LorviZa.ViewModels
{
    public partial class MaskingAdjustViewModel : BasePageViewModel
    {
        /// <summary>
        /// In this code the controller is assigned only in UpdateShowData. OnLoad, SetMaskEnable,
        /// SendMarker, the download and upload helpers and the property handlers all call it
        /// without a null check, so UpdateShowData has to run before any of them.
        /// </summary>
        private FmpController _controller;
        /// <summary>
        /// The output index handed to every controller command, so each command targets the output
        /// picked in UpdateShowData.
        /// </summary>
        [ObservableProperty]
        private int outputIndex;
        /// <summary>
        /// Guid of the selected mask entry. It starts as "Line", the guid of the single entry
        /// InitializeData seeds, so the first lookups by SelectedGuid find that line entry.
        /// </summary>
        [ObservableProperty]
        private string selectedGuid = "Line";
        /// <summary>
        /// A change to this flag is handled in OnPropertyChanged, which calls SetMaskEnable and
        /// sends the CUSTOM MASKING value. Setting it while UpdateShowData restores data therefore
        /// also sends that value to the device.
        /// </summary>
        [ObservableProperty]
        private bool isAllEnable = true;
        /// <summary>
        /// When this flag is false, SendMarker sends nothing, and turning it off switches marker
        /// display off at once through SetMarker.
        /// </summary>
        [ObservableProperty]
        private bool isProjectingChecked = true;
        /// <summary>
        /// Stroke width copied into every marker segment built by UpdateProjectingMarkersVss.
        /// SendLineWidth only proceeds for values from 1 to 10.
        /// </summary>
        [ObservableProperty]
        private int lineWidth = 3;
        /// <summary>
        /// UI-side list of mask entries. UpdateMaskAdjustData copies it into
        /// m_maskAdjustData.MaskList, and UpdateShowData rebuilds it from that list when saved data
        /// exists.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<MaskModel> maskList = new ObservableCollection<MaskModel>();
        /// <summary>
        /// In this code the count is refreshed only at the end of the restore path in
        /// UpdateShowData.
        /// </summary>
        [ObservableProperty]
        private int maskListCount;
        /// <summary>
        /// The toolkit generates the property SetMarkerQueue from this field. AddSendMarkerMessage
        /// clears it before each enqueue, so it leaves just the latest request it made.
        /// </summary>
        [ObservableProperty]
        private ConcurrentQueue<MaskingMarkerInfo> _setMarkerQueue = new ConcurrentQueue<MaskingMarkerInfo>();

        private double m_borderThickness = 2.0;
        /// <summary>
        /// Stroke brush given to plain polygon copies in CanvasToBitmap. Those copies have
        /// StrokeThickness 0, so the brush does not show in the rendered mask.
        /// </summary>
        private SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(3, 165, 217));
        /// <summary>
        /// Set to true only while UpdateShowData copies saved settings into the properties. The
        /// IsAllEnable handler then skips its panel updates, because MaskList is still being
        /// rebuilt during that time.
        /// </summary>
        private bool m_outputChanged = false;

        /// <summary>
        /// Settings and geometry for this output. OnLoad and the seeding branch of UpdateShowData
        /// add this same instance to the output's history list, and the restore branch replaces it
        /// with the stored instance, so later edits here reach the history without another copy.
        /// </summary>
        private MaskAdjustData m_maskAdjustData = new MaskAdjustData();
        /// <summary>
        /// Stays null until UpdateShowData finds an FmpOutput for the given id. The file-path
        /// helpers and the flip conversion read it.
        /// </summary>
        private FmpOutput? m_fmpOutputObject;
        /// <summary>
        /// Panel instance taken from the application's service container when the view model is
        /// built. OnPropertyChanged updates this instance, while UploadMask and
        /// UpdateProjectingMarkersVss work on the panel passed to them.
        /// </summary>
        private FmpMaskingAdjustPanel maskingAdjustPanel = App.GetService<FmpMaskingAdjustPanel>();

        public int FmpOutputResolutionWidth { get; private set; }
        public int FmpOutputResolutionHeight { get; private set; }

        /// <summary>
        /// Filled from the parent FmpObject in UpdateShowData. It keeps its earlier value when the
        /// parent cannot be found.
        /// </summary>
        public string ObjName = string.Empty;

        /// <summary>
        /// Field initializers run before this body, so MaskList is still the empty collection here,
        /// and each new instance gets the single line entry.
        /// </summary>
        public MaskingAdjustViewModel()
        {
            if (MaskList.Count == 0)
            {
                InitializeData();
            }
        }

        /// <summary>
        /// Replaces MaskList with one Type 0 entry, which MaskModel.Name shows as the line label.
        /// It uses guid "Line" to match SelectedGuid's default and ZIndex 5.
        /// </summary>
        private void InitializeData()
        {
            MaskList = new ObservableCollection<MaskModel>
            {
                new MaskModel()
                {
                    IsEnable =  true,
                    Type = 0,
                    CountIndex = 0,
                    ZIndex = 5,
                    Guid = "Line"
                }
            };
        }

        /// <summary>
        /// First-time setup for an output with no adjust information yet. It reads the device's
        /// CUSTOM MASKING value and then wraps m_maskAdjustData in a new FmpAdjustInformation
        /// appended to the output. Afterwards FmpAdjustInfoList[0] exists, so later UpdateShowData
        /// calls take the restore or seed branch instead. ret is never changed, so the result is
        /// true; an exception from the controller ends the setup early and is not passed on.
        /// </summary>
        public bool OnLoad()
        {
            bool ret = true;

            // 全体有効状態の初期化
            try
            {
                // A non-zero valueIdx counts as enabled, mirroring SetMaskEnable, which writes 1
                // or 0. Assigning IsAllEnable fires OnPropertyChanged, which sends the same value
                // back through SetMaskEnable.
                var result = _controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", OutputIndex);
                if (result != null)
                {
                    IsAllEnable = result.Value.valueIdx != 0;
                }
                // The instance itself, not a copy, is tagged and stored, so the history entry and
                // m_maskAdjustData stay the same object.
                var newdata = m_maskAdjustData;
                AdjustData data = newdata;
                data.AdjustDataType = AdjustDataTypes.MaskAdjustData;

                var adjustInfo = new FmpAdjustInformation();
                adjustInfo.MaskHistory.CurrentAdjustDataType = AdjustDataTypes.MaskAdjustData;
                adjustInfo.MaskHistory.AdjustDataList.Add(data);

                // With no output object, adjustInfo is built but not stored anywhere.
                if (m_fmpOutputObject != null)
                {
                    m_fmpOutputObject.FmpAdjustInfoList.Add(adjustInfo);
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// The controller and output index are set first because every later branch sends commands
        /// with them. The rest of the method picks the restore, seed or first-load path from the
        /// state of the output's adjust history.
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            _controller = GetFmpControllerByOutput(strObjId);
            // 出力indexを取得
            OutputIndex = GetFmpOutputIndex(strObjId);

            // If the id does not resolve to an FmpOutput, nothing else runs, and the controller
            // and index set above are the only changes.
            m_fmpOutputObject = MasterDataManager.Default.GetObject(strObjId) as FmpOutput;
            if (m_fmpOutputObject != null)
            {
                FmpObject? fmpObject = MasterDataManager.Default.GetObject(m_fmpOutputObject.ParentId) as FmpObject;
                // 取得
                if (fmpObject != null)
                {
                    ObjName = fmpObject.ObjName;
                }
                else
                {
                    // The exception is thrown and caught here only to log it with a stack trace.
                    // Execution goes on into the adjust-history handling below.
                    try
                    {
                        // スローしたい例外オブジェクトを作る(スタックトレースを収集する)
                        throw new InvalidOperationException(DebugInfo.FormatMessage("fmpObject is null"));
                    }
                    // スローした例外キャッチ
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                    }
                }
                // Three cases: saved mask data exists, so it is restored; a history entry exists
                // with no data, so it is seeded and the device mask downloaded; or no history
                // exists, so OnLoad creates it and the mask is downloaded.
                if (m_fmpOutputObject.FmpAdjustInfoList.Count > 0)
                {
                    if (m_fmpOutputObject.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Count > 0)
                    {
                        // Raised before the property assignments below so the IsAllEnable handler
                        // skips its per-mask panel calls while MaskList is rebuilt. It is cleared
                        // again once the copy finishes.
                        m_outputChanged = true;
                        // The first history item must be a MaskAdjustData; any other AdjustData
                        // subtype makes this cast throw InvalidCastException.
                        m_maskAdjustData = (MaskAdjustData)m_fmpOutputObject.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0];
                        // Each of these assignments fires OnPropertyChanged. IsAllEnable sends the
                        // enable command (and may upload the old mask file), and
                        // IsProjectingChecked writes its value back into MaskSetting.Marker and
                        // either turns markers off or queues the selected entry.
                        IsAllEnable = m_maskAdjustData.MaskSetting.Enable;
                        LineWidth = m_maskAdjustData.MaskSetting.LineWidth;
                        IsProjectingChecked = m_maskAdjustData.MaskSetting.Marker;
                        // Clearing and refilling keeps the same ObservableCollection instance, so
                        // views bound to MaskList stay attached. Only settings fields are copied;
                        // geometry such as positions and points stays in MaskAdjustData.
                        MaskList.Clear();
                        foreach (var oldData in m_maskAdjustData.MaskList)
                        {
                            var tempData = new MaskModel()
                            {
                                ZIndex = oldData.zIndex,
                                CountIndex = oldData.countIndex,
                                Filepath = oldData.filepath,
                                Guid = oldData.guid,
                                IsEnable = oldData.isEnable,
                                IsGradation = oldData.isGradation,
                                GradationValue = oldData.gradationValue,
                                IsInvert = oldData.isInvert,
                                Type = oldData.type
                            };
                            MaskList.Add(tempData);
                        }

                        // Returning here skips the SetMarker(false) call at the end of the method.
                        // On the restore path the marker state is left as the property handlers
                        // above set it.
                        MaskListCount = MaskList.Count;
                        m_outputChanged = false;
                        return;
                    }
                    else
                    {
                        // 全体有効状態の初期化
                        var result = _controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", OutputIndex);
                        // Same enable read as in OnLoad. Assigning IsAllEnable here also runs the
                        // full handler, because m_outputChanged is false on this path.
                        if (result != null)
                        {
                            IsAllEnable = result.Value.valueIdx != 0;
                        }
                        // The current instance is tagged and appended to the empty history, so the
                        // next UpdateShowData for this output takes the restore branch.
                        var newdata = m_maskAdjustData;
                        AdjustData data = newdata;
                        data.AdjustDataType = AdjustDataTypes.MaskAdjustData;
                        m_fmpOutputObject.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Add(data);
                        // Saves the device's present mask image as manual_Mask_old.png.
                        // SetMaskEnable re-uploads that file when no line data has been captured
                        // yet.
                        DownLoadDefaultImg();
                    }
                }
                else
                {
                    OnLoad();
                    DownLoadDefaultImg();
                }

                // Reached on the seed and first-load paths only. It turns marker display off after
                // the mask has been set up.
                _controller.SetMarker(OutputIndex, false);
            }
        }

        /// <summary>
        /// Asks the controller for the output's mask data and writes the first returned item's
        /// bytes to manual_Mask_old.png in the output's space folder. It returns false when the
        /// controller returns null or an empty list, and true once the file is written. Items after
        /// the first are ignored.
        /// </summary>
        public bool DownLoadDefaultImg()
        {
            IIAFmpCgiContent revData = new IIAFmpCgiContent();
            // ダウンロードコマンド送信(TestPattern = 0x05)
            revData = _controller.DownloadData(OutputIndex, (int)FmpCgiDataTypes.Mask);
            if (revData != null)
            {
                // リターンデータを保存する
                if (revData.FmpCgiDataList.Count() > 0)
                {
                        // The same file name SetMaskEnable reads back, so the two methods must
                        // keep it in step.
                        string fileName = "manual_Mask_old.png";
                        // The path is built by plain string concatenation, so the folder string
                        // from GetFmpSpace is used as a prefix exactly as returned.
                        string strFile = ProjectManager.GetInstance().GetFmpSpace(m_fmpOutputObject) + fileName;
                        if (System.IO.File.Exists(strFile))
                        {
                            // Any earlier copy is removed before the new data is written.
                            System.IO.File.Delete(strFile);
                        }

                        using (var memoryStream = new System.IO.MemoryStream(revData.FmpCgiDataList[0].Data))
                        {
                            using (var fileStream = System.IO.File.Create(strFile))
                            {
                                memoryStream.CopyTo(fileStream);
                            }
                        }
                    
                    
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the global enable state as a CUSTOM MASKING value of 1 or 0. Disabling also turns
        /// marker display off. Enabling, while no line position has been captured yet, re-uploads
        /// the bytes of manual_Mask_old.png as Mask data, provided that file exists.
        /// </summary>
        public void SetMaskEnable()
        {
            IIAPjCmdValueSet pjCmdValueSet = new IIAPjCmdValueSet();
            pjCmdValueSet.valueIdx = IsAllEnable ? 1 : 0;
            // valueIdx is only ever 1 or 0 here, so these two branches cover every case.
            if (pjCmdValueSet.valueIdx == 0)
            {
                // 全体無効
                _controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", OutputIndex, pjCmdValueSet);
                _controller.SetMarker(OutputIndex, false);
            }
            else if (pjCmdValueSet.valueIdx == 1)
            {
                // 全体有効
                _controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", OutputIndex, pjCmdValueSet);
                // IsInitLine turns true once CanvasToBitmap meets the panel's left line among the
                // canvas children; until then, enabling sends back the downloaded image.
                if (!m_maskAdjustData.IsInitLine)
                {
                    string fileName = "manual_Mask_old.png";
                    string strFile = ProjectManager.GetInstance().GetFmpSpace(this.m_fmpOutputObject) + fileName;
                    // ファイル存在チェック
                    if (System.IO.File.Exists(strFile))
                    {
                        // ファイル→byte配列
                        byte[] data = GetBytesByImagePath(strFile);
                        // FmpCgiDataセット
                        IIAFmpCgiContent fmpCgiContent = new IIAFmpCgiContent();

                        IIAFmpCgiData fmpCgiData = new IIAFmpCgiData();
                        fmpCgiData.DataType = FmpCgiDataTypes.Mask;
                        fmpCgiData.Data = data;
                        fmpCgiContent.FmpCgiDataList.Add(fmpCgiData);
                        // データ送信
                        _controller.UploadData(OutputIndex, fmpCgiContent);
                    }
                }
            }
        }

        /// <summary>
        /// Copies MaskList into m_maskAdjustData, renders the panel canvas to a GDI bitmap and
        /// stores the flip factors. It then passes the locked ARGB pixel buffer to ExportMaskPng,
        /// which writes manual_Mask.png under the output's space folder. No controller call happens
        /// in this method. A null panel skips the rendering and export but still refreshes MaskList
        /// in the adjust data.
        /// </summary>
        public void UploadMask(FmpMaskingAdjustPanel m_Canvas, double flipX, double flipY)
        {
            // This must run before CanvasToBitmap. It rebuilds m_maskAdjustData.MaskList with new
            // objects, and CanvasToBitmap then writes each shape's position and size into those
            // new objects by guid.
            this.UpdateMaskAdjustData();
            if (m_Canvas != null)
            {
                System.Drawing.Bitmap bitmap = CanvasToBitmap(m_Canvas);

                // The cast truncates toward zero, so the expected factors -1.0 and 1.0 are stored
                // as -1 and 1.
                m_maskAdjustData.MaskSetting.FlipX = (int)flipX;
                m_maskAdjustData.MaskSetting.FlipY = (int)flipY;
                // Locking in Format32bppArgb gives a four-bytes-per-pixel buffer. Its stride is
                // passed separately because rows can be wider than width times four.
                var bdArea = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                int bitmapW = bdArea.Width;
                int bitmapH = bdArea.Height;
                int stride = bdArea.Stride;

                OpencvUtilController imageUtil = new OpencvUtilController();
                string strFile = ProjectManager.GetInstance().GetFmpSpace(m_fmpOutputObject) + "manual_Mask.png";
                imageUtil.ExportMaskPng(bdArea.Scan0, bitmapW, bitmapH, stride, flipX, flipY, bitmap.Width, bitmap.Height, strFile);
                // Unlocking must wait until ExportMaskPng has returned, because Scan0 is only
                // valid while the bits are locked.
                bitmap.UnlockBits(bdArea);
                bitmap.Dispose();
                GC.Collect();
            }
        }

        /// <summary>
        /// UploadMask builds the output path from m_fmpOutputObject, so a missing output object is
        /// logged and the upload is skipped.
        /// </summary>
        public void CreateUploadMaskImageData(FmpMaskingAdjustPanel m_Canvas, double flipX, double flipY)
        {
            try
            {
                if (m_fmpOutputObject == null)
                {
                    // スローしたい例外オブジェクトを作る(スタックトレースを収集する)
                    throw new InvalidOperationException(DebugInfo.FormatMessage("fmpObject is null"));
                }
            }
            // スローした例外キャッチ
            catch (InvalidOperationException e)
            {
                LogUtils.Error(e);
                return;
            }

            UploadMask(m_Canvas, flipX, flipY);
        }

        /// <summary>
        /// Sends the caller's bytes unchanged to the controller as one Mask-type data item for this
        /// output, packaged the same way SetMaskEnable sends the old mask file.
        /// </summary>
        public void UploadBlackLevel(byte[] imageData)
        {
            // FmpCgiDataセット
            IIAFmpCgiContent fmpCgiContent = new IIAFmpCgiContent();

            IIAFmpCgiData fmpCgiData = new IIAFmpCgiData();
            fmpCgiData.DataType = FmpCgiDataTypes.Mask;
            fmpCgiData.Data = imageData;
            fmpCgiContent.FmpCgiDataList.Add(fmpCgiData);
            // データ送信
            _controller.UploadData(OutputIndex, fmpCgiContent);
        }

        /// <summary>
        /// Draws the panel's mask shapes into an offscreen canvas and returns the result as a
        /// System.Drawing bitmap. While copying, it writes each shape's position, z-order and size
        /// or points into the matching m_maskAdjustData.MaskList entry, and it records the four
        /// border lines' endpoints. Only Ellipse, Image, CubicBezierPolygon and Polygon children
        /// are copied into the render; Lines are recorded but not drawn.
        /// </summary>
        private System.Drawing.Bitmap CanvasToBitmap(FmpMaskingAdjustPanel fmpMaskAdjustPanel)
        {
            // The render size comes from the source canvas's Width and Height. The new canvas
            // carries no transform, so the bitmap uses the canvas's own coordinate size, not its
            // zoomed on-screen size.
            ZoomCanvas sourceCanvas = fmpMaskAdjustPanel.m_Canvas;
            Canvas renderCanvas = new Canvas();
            renderCanvas.Width = sourceCanvas.Width;
            renderCanvas.Height = sourceCanvas.Height;
            renderCanvas.Background = sourceCanvas.Background;
            renderCanvas.LayoutTransform = null;
            System.Windows.Size size = new System.Windows.Size(renderCanvas.Width, renderCanvas.Height);
            // An element that is not in a visual tree gets no layout by itself. Measure here and
            // Arrange below give the copies their positions before rendering; without them Render
            // draws nothing useful.
            renderCanvas.Measure(size);

            // Type checks run in this order, and a child that matches none of them is left out of
            // the render.
            foreach (var child in sourceCanvas.Children)
            {
                if (child is Ellipse ellipse)
                {
                    var left = Canvas.GetLeft(ellipse);
                    var top = Canvas.GetTop(ellipse);
                    var zIndex = Canvas.GetZIndex(ellipse);
                    var newEllipse = new Ellipse();
                    newEllipse.Width = ellipse.Width;
                    newEllipse.Height = ellipse.Height;
                    newEllipse.Fill = ellipse.Fill;
                    // Copying Visibility keeps hidden shapes out of the rendered mask.
                    newEllipse.Visibility = ellipse.Visibility;
                    renderCanvas.Children.Add(newEllipse);
                    Canvas.SetLeft(newEllipse, left);
                    Canvas.SetTop(newEllipse, top);
                    Canvas.SetZIndex(newEllipse, zIndex);

                    // Each Ellipse child must carry a Tag, because its string is matched against
                    // the guids. Only the first matching entry is updated, and a shape with no
                    // matching entry is rendered but not recorded.
                    var maskData = m_maskAdjustData.MaskList.Where(c => c.guid.Equals(ellipse.Tag.ToString())).FirstOrDefault();
                    if (maskData != null)
                    {
                        maskData.left = left;
                        maskData.top = top;
                        maskData.zIndex = zIndex;
                        maskData.width = ellipse.Width;
                        maskData.height = ellipse.Height;
                    }
                }
                else if (child is Image image)
                {
                    var left = Canvas.GetLeft(image);
                    var top = Canvas.GetTop(image);
                    var zIndex = Canvas.GetZIndex(image);
                    var newImage = new Image();
                    newImage.Width = image.Width;
                    newImage.Height = image.Height;
                    newImage.Source = image.Source;
                    // Fill stretches the image source to the copied width and height, ignoring its
                    // aspect ratio.
                    newImage.Stretch = Stretch.Fill;
                    newImage.Visibility = image.Visibility;
                    renderCanvas.Children.Add(newImage);
                    Canvas.SetLeft(newImage, left);
                    Canvas.SetTop(newImage, top);
                    Canvas.SetZIndex(newImage, zIndex);

                    var maskData = m_maskAdjustData.MaskList.Where(c => c.guid.Equals(image.Tag.ToString())).FirstOrDefault();
                    if (maskData != null)
                    {
                        maskData.left = left;
                        maskData.top = top;
                        maskData.zIndex = zIndex;
                        maskData.width = image.Width;
                        maskData.height = image.Height;
                    }
                }
                else if (child is CubicBezierPolygon)
                {
                    var cubicBezierPolygon = child as CubicBezierPolygon;
                    if (cubicBezierPolygon != null)
                    {
                        var left = Canvas.GetLeft(cubicBezierPolygon);
                        var top = Canvas.GetTop(cubicBezierPolygon);
                        var zIndex = Canvas.GetZIndex(cubicBezierPolygon);
                        var newPolygon = new CubicBezierPolygon();
                        newPolygon.PointCollection = cubicBezierPolygon.PointCollection;
                        newPolygon.ContrlPointCollection = cubicBezierPolygon.ContrlPointCollection;
                        newPolygon.Fill = cubicBezierPolygon.Fill;
                        newPolygon.Stroke = cubicBezierPolygon.Stroke;
                        newPolygon.Visibility = cubicBezierPolygon.Visibility;
                        // The outline is not drawn, so only the fill goes into the mask image.
                        newPolygon.StrokeThickness = 0;
                        newPolygon.Refresh(true);
                        renderCanvas.Children.Add(newPolygon);
                        Canvas.SetLeft(newPolygon, left);
                        Canvas.SetTop(newPolygon, top);
                        Canvas.SetZIndex(newPolygon, zIndex);

                        var maskData = m_maskAdjustData.MaskList.Where(c => c.guid.Equals(cubicBezierPolygon.Tag.ToString())).FirstOrDefault();
                        if (maskData != null)
                        {
                            // Canvas coordinates are truncated to integers for storage; for
                            // example, (10.7, 3.2) becomes (10, 3).
                            var pointCollection = new ObservableCollection<System.Drawing.Point>();
                            foreach (Point point in cubicBezierPolygon.PointCollection)
                            {
                                pointCollection.Add(new System.Drawing.Point((int)point.X, (int)point.Y));
                            }
                            var contrlPointCollection = new ObservableCollection<System.Drawing.Point>();
                            foreach (Point point in cubicBezierPolygon.ContrlPointCollection)
                            {
                                contrlPointCollection.Add(new System.Drawing.Point((int)point.X, (int)point.Y));
                            }
                            maskData.left = left;
                            maskData.top = top;
                            maskData.zIndex = zIndex;
                            maskData.PointCollection = pointCollection;
                            maskData.ContrlPointCollection = contrlPointCollection;
                        }
                    }
                    else
                    {
                        try
                        {
                            // スローしたい例外オブジェクトを作る(スタックトレースを収集する)
                            throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null"));
                        }
                        // スローした例外キャッチ
                        catch (InvalidOperationException e)
                        {
                            LogUtils.Error(e);
                        }
                    }
                }
                else if (child is Polygon)
                {
                    // Plain polygons are drawn into the mask, but their geometry is not written
                    // into m_maskAdjustData.
                    var polygon = child as Polygon;
                    if (polygon != null)
                    {
                        var left = Canvas.GetLeft(polygon);
                        var top = Canvas.GetTop(polygon);
                        var zIndex = Canvas.GetZIndex(polygon);
                        var newPolygon = new Polygon();
                        var points = new PointCollection();
                        foreach (Point point in polygon.Points)
                        {
                            // Each point is copied into a new PointCollection for the copy.
                            points.Add(new Point(point.X, point.Y));
                        }
                        newPolygon.Points = points;
                        newPolygon.Fill = polygon.Fill;
                        newPolygon.Stroke = m_BorderColorBrush;
                        newPolygon.StrokeThickness = 0;
                        newPolygon.Visibility = polygon.Visibility;
                        renderCanvas.Children.Add(newPolygon);
                        Canvas.SetLeft(newPolygon, left);
                        Canvas.SetTop(newPolygon, top);
                        Canvas.SetZIndex(newPolygon, zIndex);
                    }
                    else
                    {
                        try
                        {
                            // スローしたい例外オブジェクトを作る(スタックトレースを収集する)
                            throw new InvalidOperationException(DebugInfo.FormatMessage("polygon is null"));
                        }
                        // スローした例外キャッチ
                        catch (InvalidOperationException e)
                        {
                            LogUtils.Error(e);
                        }
                    }
                }
                else if (child is Line)
                {
                    var line = child as Line;
                    // Lines are told apart by reference against the panel's four border-line
                    // fields. Only the left line sets IsInitLine, and its Visibility alone decides
                    // IsLineEnable.
                    if (line == fmpMaskAdjustPanel.m_LineLeft)
                    {
                        m_maskAdjustData.IsInitLine = true;
                        if (line.Visibility == Visibility.Visible)
                        {
                            m_maskAdjustData.IsLineEnable = true;
                        }
                        else
                        {
                            m_maskAdjustData.IsLineEnable = false;
                        }
                        // Endpoints are truncated to whole numbers, as with the polygon points.
                        m_maskAdjustData.LineLeftPoint1 = new System.Drawing.Point((int)line.X1, (int)line.Y1);
                        m_maskAdjustData.LineLeftPoint2 = new System.Drawing.Point((int)line.X2, (int)line.Y2);
                    }
                    else if (line == fmpMaskAdjustPanel.m_LineRight)
                    {
                        m_maskAdjustData.LineRightPoint1 = new System.Drawing.Point((int)line.X1, (int)line.Y1);
                        m_maskAdjustData.LineRightPoint2 = new System.Drawing.Point((int)line.X2, (int)line.Y2);
                    }
                    else if (line == fmpMaskAdjustPanel.m_LineDown)
                    {
                        m_maskAdjustData.LineLowerPoint1 = new System.Drawing.Point((int)line.X1, (int)line.Y1);
                        m_maskAdjustData.LineLowerPoint2 = new System.Drawing.Point((int)line.X2, (int)line.Y2);
                    }
                    else if (line == fmpMaskAdjustPanel.m_LineUp)
                    {
                        m_maskAdjustData.LineUpperPoint1 = new System.Drawing.Point((int)line.X1, (int)line.Y1);
                        m_maskAdjustData.LineUpperPoint2 = new System.Drawing.Point((int)line.X2, (int)line.Y2);
                    }
                }
            }

            // The arrange rectangle starts at the origin and uses the measured size, so children
            // keep their Canvas.Left and Top offsets in the render.
            var rect = new Rect(size);
            renderCanvas.Arrange(rect);
            // At 96 DPI one device-independent unit maps to one pixel, so a 1920 by 1080 canvas
            // gives a 1920 by 1080 bitmap.
            var renderBitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
            renderBitmap.Render(renderCanvas);
            var stream = new System.IO.MemoryStream();
            // Encoding to BMP and decoding through System.Drawing converts the WPF bitmap into the
            // GDI bitmap that UploadMask locks.
            var encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
            encoder.Save(stream);
            // The returned Bitmap is a copy of the one read from this stream, so the stream can be
            // closed here.
            using (stream)
            using (var streamBitmap = new System.Drawing.Bitmap(stream))
            {
                return new System.Drawing.Bitmap(streamBitmap);
            }
        }

        /// <summary>
        /// Reads the whole file into a byte array. FileMode.Open throws if the file is missing, so
        /// the caller checks File.Exists first. The length is cast to int, which limits the file to
        /// int.MaxValue bytes.
        /// </summary>
        public byte[] GetBytesByImagePath(string strFile)
        {
            byte[] data = null;
            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    data = br.ReadBytes((int)fs.Length);
                }
            }
            return data;
        }

        /// <summary>
        /// Builds cubic marker segments for every canvas child whose Tag equals guid, and for the
        /// four border lines when guid contains "Line". It then mirrors all coordinates against the
        /// output resolution for each axis whose flip factor on the panel's view model is -1. The
        /// isEnable argument is not read.
        /// </summary>
        public IIAFmpVssLineMarker UpdateProjectingMarkersVss(FmpMaskingAdjustPanel maskingAdjustPanel, string guid, bool isEnable)
        {
            IIAFmpVssLineMarker markersVss = new IIAFmpVssLineMarker(8);

            var markerLineInfoList = new List<MarkerLineInfo>();
            MarkerLineInfo markerLineInfo;
            RmiaPosition2D pos2d = new RmiaPosition2D();
            
            foreach (var child in maskingAdjustPanel.m_Canvas.Children)
            {
                var tag = (child as FrameworkElement);
                // string.Equals(object) is true only when Tag is a string with the same text, so
                // children with non-string tags never match.
                if(tag != null && guid.Equals(tag.Tag))
                {
                    // The panel's current polygon is excluded, so only committed polygons produce
                    // marker segments.
                    if (child is CubicBezierPolygon && child!= maskingAdjustPanel.m_currentpolygon)
                    {
                        var temppolygon = child as CubicBezierPolygon;
                        if (temppolygon != null)
                        {
                            var left = Canvas.GetLeft(temppolygon);
                            var top = Canvas.GetTop(temppolygon);
                            // Segment i runs from anchor i to anchor i+1, wrapping to anchor 0 at
                            // the end, with control points 2i and 2i+1. The control list therefore
                            // needs twice as many points as the anchor list. With 3 anchors, the
                            // segments are 0→1 (controls 0 and 1), 1→2 (controls 2 and 3) and 2→0
                            // (controls 4 and 5). Adding left and top turns the polygon's local
                            // points into canvas coordinates.
                            for (int i = 0; i < temppolygon.PointCollection.Count ; ++i)
                            {
                                markerLineInfo = new MarkerLineInfo();
                                pos2d = new RmiaPosition2D();
                                pos2d.X = temppolygon.PointCollection[i].X + left;
                                pos2d.Y = temppolygon.PointCollection[i].Y + top;
                                markerLineInfo.Anchor_1 = pos2d;

                                
                                pos2d = new RmiaPosition2D();
                                pos2d.X = temppolygon.ContrlPointCollection[2 * i].X + left;
                                pos2d.Y = temppolygon.ContrlPointCollection[2 * i].Y + top;
                                markerLineInfo.CtrlPoint_1 = pos2d;

                                pos2d = new RmiaPosition2D();
                                if (i == temppolygon.PointCollection.Count - 1)
                                {
                                    pos2d.X = temppolygon.PointCollection[0].X + left;
                                    pos2d.Y = temppolygon.PointCollection[0].Y + top;
                                }
                                else
                                {
                                    pos2d.X = temppolygon.PointCollection[i + 1].X + left;
                                    pos2d.Y = temppolygon.PointCollection[i + 1].Y + top;
                                }
                                markerLineInfo.Anchor_2 = pos2d;

                                pos2d = new RmiaPosition2D();
                                pos2d.X = temppolygon.ContrlPointCollection[2 * i + 1].X + left;
                                pos2d.Y = temppolygon.ContrlPointCollection[2 * i + 1].Y + top;
                                markerLineInfo.CtrlPoint_2 = pos2d;
                                markerLineInfo.Color.R = 0;
                                markerLineInfo.Color.G = 183;
                                markerLineInfo.Color.B = 241;
                                markerLineInfo.Width = (ushort)this.LineWidth;
                                markerLineInfo.Attribute = 0x00;

                                markerLineInfoList.Add(markerLineInfo);

                            }
                        }
                        else
                        {
                            try
                            {
                                // スローしたい例外オブジェクトを作る(スタックトレースを収集する)
                                throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null"));
                            }
                            // スローした例外キャッチ
                            catch (InvalidOperationException e)
                            {
                                LogUtils.Error(e);
                            }
                        }
                    }
                    else if (child is Image)
                    {
                        // The panel's default image is excluded from markers; any other image is
                        // outlined by its bounding rectangle.
                        if (child!= maskingAdjustPanel.m_DefaultImage)
                        {
                            var tempimage = child as Image;
                            if (tempimage != null)
                            {
                                var left = Canvas.GetLeft(tempimage);
                                var top = Canvas.GetTop(tempimage);
                                var tempmarkerLineInfoList = GetmarkerLineInfos(left, top, tempimage.Width, tempimage.Height, (ushort)this.LineWidth, 0x00);
                                markerLineInfoList.AddRange(tempmarkerLineInfoList);
                            }
                            else
                            {
                                try
                                {
                                    // スローしたい例外オブジェクトを作る(スタックトレースを収集する)
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("tempimage is null"));
                                }
                                // スローした例外キャッチ
                                catch (InvalidOperationException e)
                                {
                                    LogUtils.Error(e);
                                }
                            }
                        }
                    }
                    else if (child is Ellipse)
                    {
                        var tempEllipse = child as Ellipse;
                        if (tempEllipse != null)
                        {
                            var left = Canvas.GetLeft(tempEllipse);
                            var top = Canvas.GetTop(tempEllipse);
                            // An ellipse is sent as its bounding rectangle, like an image, but
                            // with attribute 0x01 instead of 0x00.
                            var tempmarkerLineInfoList = GetmarkerLineInfos(left, top, tempEllipse.Width, tempEllipse.Height, (ushort)this.LineWidth, 0x01);
                            markerLineInfoList.AddRange(tempmarkerLineInfoList);
                        }
                        else
                        {
                            try
                            {
                                // スローしたい例外オブジェクトを作る(スタックトレースを収集する)
                                throw new InvalidOperationException(DebugInfo.FormatMessage("tempEllipse is null"));
                            }
                            // スローした例外キャッチ
                            catch (InvalidOperationException e)
                            {
                                LogUtils.Error(e);
                            }
                        }
                    }
                }
                else if (guid.Contains("Line"))
                {
                    var tempLine = child as Line;
                    if (tempLine != null)
                    {
                        if (tempLine == maskingAdjustPanel.m_LineLeft||tempLine == maskingAdjustPanel.m_LineRight||tempLine == maskingAdjustPanel.m_LineUp||tempLine==maskingAdjustPanel.m_LineDown)
                        {
                            // Setting each control point equal to its anchor makes the cubic
                            // segment a straight line. Line coordinates are used as given, with no
                            // Canvas.Left or Top offset.
                            markerLineInfo = new MarkerLineInfo();
                            pos2d = new RmiaPosition2D();
                            pos2d.X = tempLine.X1;
                            pos2d.Y = tempLine.Y1;
                            markerLineInfo.Anchor_1 = pos2d;
                            pos2d = new RmiaPosition2D();
                            pos2d.X = tempLine.X1;
                            pos2d.Y = tempLine.Y1;
                            markerLineInfo.CtrlPoint_1 = pos2d;
                            pos2d = new RmiaPosition2D();
                            pos2d.X = tempLine.X2;
                            pos2d.Y = tempLine.Y2;
                            markerLineInfo.Anchor_2 = pos2d;
                            pos2d = new RmiaPosition2D();
                            pos2d.X = tempLine.X2;
                            pos2d.Y = tempLine.Y2;
                            markerLineInfo.CtrlPoint_2 = pos2d;
                            markerLineInfo.Color.R = 0;
                            markerLineInfo.Color.G = 183;
                            markerLineInfo.Color.B = 241;
                            markerLineInfo.Width = (ushort)this.LineWidth;

                            markerLineInfo.Attribute = 0x00;

                            markerLineInfoList.Add(markerLineInfo);
                        }
                    }
                    else
                    {
                        try
                        {
                            // スローしたい例外オブジェクトを作る(スタックトレースを収集する)
                            throw new InvalidOperationException(DebugInfo.FormatMessage("tempLine is null"));
                        }
                        // スローした例外キャッチ
                        catch (InvalidOperationException e)
                        {
                            LogUtils.Error(e);
                        }
                    }
                }
            }
            // 码值转换
            if (this.m_fmpOutputObject != null)
            {
                // Mirroring uses x' = Width − x and y' = Height − y. For example, with a width of
                // 1920 and FlipX of −1, an anchor at x = 100 is sent at x = 1820. Colour, width
                // and attribute are copied unchanged.
                for (int i = 0; i < markerLineInfoList.Count; i++)
                {
                    var item = markerLineInfoList[i];
                    markerLineInfo = new MarkerLineInfo();
                    pos2d = new RmiaPosition2D();
                    if (maskingAdjustPanel.m_ViewModel.FlipX == -1)
                    {
                        pos2d.X = this.m_fmpOutputObject.FmpInfo.ResolutionInfo.Width - item.Anchor_1.X;
                    }
                    else
                    {
                        pos2d.X = item.Anchor_1.X;
                    }

                    if (maskingAdjustPanel.m_ViewModel.FlipY == -1)
                    {
                        pos2d.Y = this.m_fmpOutputObject.FmpInfo.ResolutionInfo.Height - item.Anchor_1.Y;
                    }
                    else
                    {
                        pos2d.Y = item.Anchor_1.Y;
                    }
                    markerLineInfo.Anchor_1 = pos2d;

                    pos2d = new RmiaPosition2D();
                    if (maskingAdjustPanel.m_ViewModel.FlipX == -1)
                    {
                        pos2d.X = this.m_fmpOutputObject.FmpInfo.ResolutionInfo.Width - item.CtrlPoint_1.X;
                    }
                    else
                    {
                        pos2d.X = item.CtrlPoint_1.X;
                    }

                    if (maskingAdjustPanel.m_ViewModel.FlipY == -1)
                    {
                        pos2d.Y = this.m_fmpOutputObject.FmpInfo.ResolutionInfo.Height - item.CtrlPoint_1.Y;
                    }
                    else
                    {
                        pos2d.Y = item.CtrlPoint_1.Y;
                    }
                    markerLineInfo.CtrlPoint_1 = pos2d;

                    pos2d = new RmiaPosition2D();
                    if (maskingAdjustPanel.m_ViewModel.FlipX == -1)
                    {
                        pos2d.X = this.m_fmpOutputObject.FmpInfo.ResolutionInfo.Width - item.Anchor_2.X ;
                    }
                    else
                    {
                        pos2d.X = item.Anchor_2.X;
                    }

                    if (maskingAdjustPanel.m_ViewModel.FlipY == -1)
                    {
                        pos2d.Y = this.m_fmpOutputObject.FmpInfo.ResolutionInfo.Height - item.Anchor_2.Y;
                    }
                    else
                    {
                        pos2d.Y = item.Anchor_2.Y;
                    }
                    markerLineInfo.Anchor_2 = pos2d;

                    pos2d = new RmiaPosition2D();
                    if (maskingAdjustPanel.m_ViewModel.FlipX == -1)
                    {
                        pos2d.X = this.m_fmpOutputObject.FmpInfo.ResolutionInfo.Width - item.CtrlPoint_2.X;
                    }
                    else
                    {
                        pos2d.X = item.CtrlPoint_2.X;
                    }

                    if (maskingAdjustPanel.m_ViewModel.FlipY == -1)
                    {
                        pos2d.Y = this.m_fmpOutputObject.FmpInfo.ResolutionInfo.Height - item.CtrlPoint_2.Y;
                    }
                    else
                    {
                        pos2d.Y = item.CtrlPoint_2.Y;
                    }
                    markerLineInfo.CtrlPoint_2 = pos2d;
                    markerLineInfo.Color.R = item.Color.R;
                    markerLineInfo.Color.G = item.Color.G;
                    markerLineInfo.Color.B = item.Color.B;
                    markerLineInfo.Width = item.Width;
                    markerLineInfo.Attribute = item.Attribute;


                    // Each item is replaced in place with its converted copy, so the list keeps
                    // its order and count.
                    markerLineInfoList[i] = markerLineInfo;
                }

            }else
            {
                try
                {
                    // スローしたい例外オブジェクトを作る(スタックトレースを収集する)
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_fmpOutputObject is null"));
                }
                // スローした例外キャッチ
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e);
                }
            }

            // Without an output object the conversion is skipped and the segments are still
            // returned, in unflipped canvas coordinates.
            markersVss.LineInfoList.AddRange(markerLineInfoList);
            return markersVss;
        }

        /// <summary>
        /// Acts only when masking is enabled and projection is checked. With isEnable true, the
        /// given segments go to the controller; otherwise marker display is turned off.
        /// </summary>
        public void SendMarker(IIAFmpVssLineMarker marker, bool isEnable = true)
        {
            if (IsAllEnable && IsProjectingChecked)
            {
                if (isEnable)
                {
                    _controller.SetEBVssLineMarker(OutputIndex, marker);
                }
                else
                {
                    marker = new IIAFmpVssLineMarker(8);
                    _controller.SetMarker(OutputIndex, false);
                }
            }
        }

        /// <summary>
        /// Ignores values outside 1 to 10. The value saved in MaskSetting is the LineWidth
        /// property, and the argument only gates the range check. Then the selected entry is queued
        /// so its marker can be rebuilt.
        /// </summary>
        public void SendLineWidth(int lineWidth)
        {
            if(lineWidth<1|| lineWidth > 10)
            {
                return;
            }
            m_maskAdjustData.MaskSetting.LineWidth = LineWidth;

            AddSendMarkerMessage(SelectedGuid);
        }

        /// <summary>
        /// If no entry has this guid, the queue is left alone. Otherwise the queue is cleared and
        /// holds one snapshot of that entry's guid and enable state.
        /// </summary>
        private void AddSendMarkerMessage(string guid)
        {
            var findData = MaskList.Where(c => c.Guid == guid).FirstOrDefault();
            if (findData != null)
            {
                SetMarkerQueue.Clear();

                MaskingMarkerInfo markerInfo = new MaskingMarkerInfo();
                markerInfo.guid = findData.Guid;
                markerInfo.enable = findData.IsEnable;
                SetMarkerQueue.Enqueue(markerInfo);
            }
        }

        /// <summary>
        /// The base call runs first, so the generated change notification is raised before these
        /// side effects.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.PropertyName)
            {
                case nameof(IsAllEnable):
                    {
                        // This runs even while m_outputChanged is set, so restoring saved data
                        // also sends the enable command.
                        SetMaskEnable();
                        m_maskAdjustData.MaskSetting.Enable = IsAllEnable;
                        if (!m_outputChanged)
                        {
                            if (IsAllEnable)
                            {
                                // When enabled, each entry's own IsEnable is pushed to the panel,
                                // and then the selected entry's gradation and invert settings are
                                // reapplied and its marker queued. When disabled, every entry is
                                // set to false on the panel.
                                foreach (MaskModel data in MaskList)
                                {
                                    this.maskingAdjustPanel.SetMaskEnable(data.Guid, data.IsEnable, false);
                                }
                                var tempie = MaskList.FirstOrDefault(x => (x.Guid == SelectedGuid));
                                if (tempie != null)
                                {
                                    this.maskingAdjustPanel.SetMaskSelected(SelectedGuid, tempie.IsEnable,tempie.IsGradation,tempie.GradationValue,tempie.IsInvert);
                                    AddSendMarkerMessage(SelectedGuid);
                                }
                            }
                            else
                            {
                                foreach (MaskModel data in MaskList)
                                {
                                    if (this.maskingAdjustPanel != null)
                                    {
                                        this.maskingAdjustPanel.SetMaskEnable(data.Guid, this.IsAllEnable, false);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case nameof(IsProjectingChecked):
                    {
                        // The flag is saved first so MaskSetting matches the UI whichever branch
                        // follows.
                        m_maskAdjustData.MaskSetting.Marker = IsProjectingChecked;
                        if (!IsProjectingChecked)
                        {

                            _controller.SetMarker(OutputIndex, false);
                        }
                        else
                        {

                            // A marker is queued only when SelectedGuid names an entry in
                            // MaskList.
                            var tempie = MaskList.FirstOrDefault(x => (x.Guid == SelectedGuid));

                            if (tempie != null)
                            {
                                AddSendMarkerMessage(SelectedGuid);
                            }
                        }
                        break;
                    }
                case nameof(LineWidth):
                    {
                        break;
                    }
            }

        }

        /// <summary>
        /// Replaces m_maskAdjustData.MaskList with fresh objects built from the UI list. Geometry
        /// written earlier by CanvasToBitmap is dropped here and filled in again when
        /// CanvasToBitmap next runs.
        /// </summary>
        private void UpdateMaskAdjustData()
        {

            // MaskListをAdjustDataにセットする
            m_maskAdjustData.MaskList.Clear();

            foreach (var data in MaskList)
            {
                var tempData = new MaskDataModel()
                {
                    zIndex = data.ZIndex,
                    countIndex = data.CountIndex,
                    filepath = data.Filepath,
                    guid = data.Guid,
                    isEnable = data.IsEnable,
                    isGradation = data.IsGradation,
                    gradationValue = data.GradationValue,
                    isInvert = data.IsInvert,
                    type = data.Type
                };
                m_maskAdjustData.MaskList.Add(tempData);
            }
        }

        /// <summary>
        /// Returns four straight segments around the rectangle in this order: top, right, bottom
        /// and left. Each segment's control points equal its anchors. For left 10, top 20, width
        /// 100 and height 50, the corners are (10,20), (110,20), (110,70) and (10,70), and the
        /// segments run (10,20)→(110,20)→(110,70)→(10,70)→(10,20).
        /// </summary>
        private List<MarkerLineInfo> GetmarkerLineInfos(double left, double top, double width, double height, ushort lineWidth, ushort attribute)
        {
            var markerLineInfoList = new List<MarkerLineInfo>();

            // 上辺
            MarkerLineInfo markerLineInfo = new MarkerLineInfo();
            markerLineInfo.Anchor_1 = new RmiaPosition2D() { X = left, Y = top };
            markerLineInfo.CtrlPoint_1 = new RmiaPosition2D() { X = left, Y = top };
            markerLineInfo.Anchor_2 = new RmiaPosition2D() { X = width + left, Y = top };
            markerLineInfo.CtrlPoint_2 = new RmiaPosition2D() { X = width + left, Y = top };
            markerLineInfo.Color.R = 0;
            markerLineInfo.Color.G = 183;
            markerLineInfo.Color.B = 241;
            markerLineInfo.Width = lineWidth;
            markerLineInfo.Attribute = attribute;
            markerLineInfoList.Add(markerLineInfo);

            // 右辺
            markerLineInfo = new MarkerLineInfo();
            markerLineInfo.Anchor_1 = new RmiaPosition2D() { X = width + left, Y = top };
            markerLineInfo.CtrlPoint_1 = new RmiaPosition2D() { X = width + left, Y = top };
            markerLineInfo.Anchor_2 = new RmiaPosition2D() { X = width + left, Y = height + top };
            markerLineInfo.CtrlPoint_2 = new RmiaPosition2D() { X = width + left, Y = height + top };
            markerLineInfo.Color.R = 0;
            markerLineInfo.Color.G = 183;
            markerLineInfo.Color.B = 241;
            markerLineInfo.Width = lineWidth;
            markerLineInfo.Attribute = attribute;
            markerLineInfoList.Add(markerLineInfo);

            // 下辺
            markerLineInfo = new MarkerLineInfo();
            markerLineInfo.Anchor_1 = new RmiaPosition2D() { X = width + left, Y = height + top };
            markerLineInfo.CtrlPoint_1 = new RmiaPosition2D() { X = width + left, Y = height + top };
            markerLineInfo.Anchor_2 = new RmiaPosition2D() { X = left, Y = height + top };
            markerLineInfo.CtrlPoint_2 = new RmiaPosition2D() { X = left, Y = height + top };
            markerLineInfo.Color.R = 0;
            markerLineInfo.Color.G = 183;
            markerLineInfo.Color.B = 241;
            markerLineInfo.Width = lineWidth;
            markerLineInfo.Attribute = attribute;
            markerLineInfoList.Add(markerLineInfo);

            // 左辺
            markerLineInfo = new MarkerLineInfo();
            markerLineInfo.Anchor_1 = new RmiaPosition2D() { X = left, Y = height + top };
            markerLineInfo.CtrlPoint_1 = new RmiaPosition2D() { X = left, Y = height + top };
            markerLineInfo.Anchor_2 = new RmiaPosition2D() { X = left, Y = top };
            markerLineInfo.CtrlPoint_2 = new RmiaPosition2D() { X = left, Y = top };
            markerLineInfo.Color.R = 0;
            markerLineInfo.Color.G = 183;
            markerLineInfo.Color.B = 241;
            markerLineInfo.Width = lineWidth;
            markerLineInfo.Attribute = attribute;
            markerLineInfoList.Add(markerLineInfo);

            return markerLineInfoList;
        }

        public partial class MaskModel : ObservableObject
        {
            /// <summary>
            /// Drawing order of the entry; CanvasToBitmap writes the shape's Canvas z-index into
            /// the matching MaskDataModel entry.
            /// </summary>
            [ObservableProperty]
            private int zIndex;
            [ObservableProperty]
            private int countIndex;
            /// <summary>
            /// Per-entry enable state. It is pushed to the panel only while IsAllEnable is true;
            /// otherwise every entry is set to false on the panel.
            /// </summary>
            [ObservableProperty]
            private bool isEnable;
            [ObservableProperty]
            private bool isInvert;
            [ObservableProperty]
            private bool isGradation;
            /// <summary>
            /// Starts at 1. SetMaskSelected receives this value together with IsGradation and
            /// IsInvert when the selection is reapplied.
            /// </summary>
            [ObservableProperty]
            private double gradationValue = 1;
            [ObservableProperty]
            private string guid = string.Empty;
            [ObservableProperty]
            private string filepath = string.Empty;
            /// <summary>
            /// Type decides the Name label: 0 for the line, 1 for a polygon, 2 for an ellipse and 3
            /// for an image. Any other value shows the default label.
            /// </summary>
            [ObservableProperty]
            private int type;

            /// <summary>
            /// Language keys, looked up again each time one of the label properties below is read.
            /// </summary>
            private const string GL_Custom = "GL_Custom";
            private const string GL_Image = "GL_Image";
            private const string GL_Line = "GL_Line";
            private const string GL_Default = "GL_Default";

            private string ListItem_Custom => LanguageUtils.GetLanguageText(GL_Custom);
            private string ListItem_Image => LanguageUtils.GetLanguageText(GL_Image);
            private string ListItem_Line => LanguageUtils.GetLanguageText(GL_Line);
            private string ListItem_Default => LanguageUtils.GetLanguageText(GL_Default);

            /// <summary>
            /// Builds the display label from Type and CountIndex; for example, Type 1 with
            /// CountIndex 2 gives the custom label followed by "2(Polygon)". Name has no change
            /// notification of its own.
            /// </summary>
            public string Name
            {
                get
                {
                    if (this.Type == 0)
                    {
                        return ListItem_Line;
                    }
                    else if (this.Type == 1)
                    {
                        return ListItem_Custom + this.CountIndex.ToString() + "(Polygon)";
                    }
                    else if (this.Type == 2)
                    {
                        return ListItem_Custom + this.CountIndex.ToString() + "(Ellipse)";

                    }
                    else if (this.Type == 3)
                    {
                        return ListItem_Image + this.CountIndex.ToString();
                    }
                    return ListItem_Default;
                }
            }
        }

        /// <summary>
        /// A value-type snapshot of guid and enable taken when queued, so later changes to the
        /// MaskModel do not change a queued request.
        /// </summary>
        public struct MaskingMarkerInfo
        {
            public string guid;
            public bool enable;
        }
    }
}
