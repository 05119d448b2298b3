/*
 * Backs an FMP mask-editing page. It keeps a bound list of MaskModel entries and mirrors them into
 * a MaskAdjustData held in the selected FmpOutput's adjust history. It also turns the shapes on
 * the editing panel's canvas into either a PNG or a list of marker line segments. UpdateShowData
 * must run first, because it sets m_fmpOutputObject, which most other methods dereference, and it
 * either loads stored settings or attaches a fresh MaskAdjustData to the output. The upload path
 * runs UpdateMaskAdjustData, then CanvasToBitmap, which renders off-screen copies of the canvas
 * children and writes their geometry back into the data, then the export of manual_Mask.png, which
 * UploadBlackLevel later hands to the controller. In OnPropertyChanged, IsAllEnable drives both
 * the device and the panel, and SaveInIndex swaps in a saved mask image.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages.Object.Device.FMP;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Bitmap = System.Drawing.Bitmap;
using Rectangle = System.Drawing.Rectangle;
using System;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP;
public partial class Fmp3DSimMaskingAdjustViewModel : BasePageViewModel
{
    /// <summary>
    /// Field initializers run before this body and set MaskList to an empty collection, so the
    /// count check is always true here and every new instance starts with the single Line entry.
    /// </summary>
    public Fmp3DSimMaskingAdjustViewModel()
    {
        if (MaskList.Count == 0)
        {
            InitializeData();
        }
    }
    /// <summary>
    /// Seeds the list with one enabled Line-type mask whose Guid "Line" matches the default
    /// SelectedGuid.
    /// </summary>
    private void InitializeData()
    {
        MaskList = new()
        {
            new MaskModel()
            {
                IsEnable = true,
                Type = 0,
                CountIndex = 0,
                ZIndex = 5,
                Guid = "Line"
            }
        };
    }
    private double m_borderThickness = 2;
    /// <summary>
    /// Brush given to the polygon copies in CanvasToBitmap; those copies use a stroke thickness of
    /// 0, so the brush does not show in the rendered mask.
    /// </summary>
    private System.Windows.Media.SolidColorBrush m_BorderColorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(3, 165, 217));
    /// <summary>
    /// Panel resolved from the application's service container when the view model is built; the
    /// IsAllEnable and SaveInIndex handlers use it behind null checks.
    /// </summary>
    private Fmp3DSimMaskingAdjustPanel maskingAdjustPanel = IntegratedImageAdjust.App.GetService<Fmp3DSimMaskingAdjustPanel>();
    // 유지중인 AdjustData
    private MaskAdjustData m_maskAdjustData = new MaskAdjustData();
    /// <summary>
    /// Copied from the output's ObjName in UpdateShowData; stays empty until an FmpOutput is found.
    /// </summary>
    public string ObjName = string.Empty;

    /// <summary>
    /// Changing it loads the saved mask image for that history index; see the SaveInIndex case in
    /// OnPropertyChanged.
    /// </summary>
    [ObservableProperty]
    private int _saveInIndex;

    [ObservableProperty]
    private int maskListCount;

    /// <summary>
    /// True only while UpdateShowData copies stored settings into the bound properties; the
    /// IsAllEnable handler checks it to skip panel updates during that load.
    /// </summary>
    private bool m_outputChanged;

    [ObservableProperty]
    private string selectedGuid = "Line";

    [ObservableProperty]
    private bool isAllEnable = true;

    [ObservableProperty]
    private bool isProjectingChecked = true;

    /// <summary>
    /// Width written into every generated MarkerLineInfo after a cast to ushort; SendLineWidth only
    /// proceeds for widths 1 to 10.
    /// </summary>
    [ObservableProperty]
    private int lineWidth = 3;

    [ObservableProperty]
    private string _savedTime = "";

    [ObservableProperty]
    private Visibility _saveInVisibility = Visibility.Collapsed;

    [ObservableProperty]
    private Visibility _isMarkerShow = Visibility.Collapsed;

    [ObservableProperty]
    private Visibility _isLineWidthShow = Visibility.Collapsed;

    /// <summary>
    /// Bound list of masks; UpdateMaskAdjustData copies it into m_maskAdjustData.MaskList, and
    /// UpdateShowData rebuilds it from that list.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<MaskModel> maskList = new ObservableCollection<MaskModel>();

    public int FmpOutputResolutionWidth { get; private set; }

    public int FmpOutputResolutionHeight { get; private set; }

    /// <summary>
    /// Wraps m_maskAdjustData in a new FmpAdjustInformation whose mask history holds that same
    /// instance and appends it to the output's adjust list, so later edits to m_maskAdjustData are
    /// visible through the output. With no output set the wrapper is built but not attached. Any
    /// exception is caught, and the method returns true in every case.
    /// </summary>
    public bool OnLoad()
    {
        var result = true;
        try
        {
            MaskAdjustData maskAdjustData = m_maskAdjustData;
            maskAdjustData.AdjustDataType = AdjustDataTypes.MaskAdjustData;
            var fmpAdjustInformation = new FmpAdjustInformation();
            fmpAdjustInformation.MaskHistory.CurrentAdjustDataType = AdjustDataTypes.MaskAdjustData;
            fmpAdjustInformation.MaskHistory.AdjustDataList.Add(maskAdjustData);
            m_fmpOutputObject?.FmpAdjustInfoList.Add(fmpAdjustInformation);
        }
        catch (Exception)
        {
        }
        return result;
    }

    // 選択されたAV/PJビュー
    FmpOutput m_fmpOutputObject;
    public override void UpdateShowData(string strObjId)
    {
        // The as cast yields null for a missing object or one that is not an FmpOutput; then
        // nothing below runs, so the lists and m_maskAdjustData stay as they were while
        // m_fmpOutputObject becomes null.
        m_fmpOutputObject = MasterDataManager.Default.GetObject(strObjId) as FmpOutput;
        if (m_fmpOutputObject != null)
        {
            ObjName = m_fmpOutputObject.ObjName;
            // Only the first FmpAdjustInformation and the first entry of its mask history are read
            // or extended.
            if (m_fmpOutputObject.FmpAdjustInfoList.Count != 0)
            {
                if (m_fmpOutputObject.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Count != 0)
                {
                    // The explicit cast throws InvalidCastException if the first history entry is
                    // another AdjustData type. The reference is kept, so edits through
                    // m_maskAdjustData change the stored entry.
                    m_maskAdjustData = (MaskAdjustData)m_fmpOutputObject.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0];
                    // 初期データ反映
                    m_outputChanged = true;
                    // The generated setter raises change notification only when the value differs,
                    // so OnPropertyChanged runs here only if the stored Enable differs from the
                    // current IsAllEnable.
                    IsAllEnable = m_maskAdjustData.MaskSetting.Enable;
                    LineWidth = m_maskAdjustData.MaskSetting.LineWidth;
                    IsProjectingChecked = m_maskAdjustData.MaskSetting.Marker;
                    // Clearing and refilling the same collection instance lets bindings on
                    // MaskList see the change; each stored MaskDataModel becomes a new MaskModel
                    // with the same flags and indexes, while geometry fields such as left or width
                    // are not carried over.
                    MaskList.Clear();
                    foreach (var data in m_maskAdjustData.MaskList)
                    {
                        var item = new MaskModel()
                        {
                            ZIndex = data.zIndex,
                            CountIndex = data.countIndex,
                            Filepath = data.filepath,
                            Guid = data.guid,
                            IsEnable = data.isEnable,
                            IsGradation = data.isGradation,
                            GradationValue = data.gradationValue,
                            IsInvert = data.isInvert,
                            Type = data.type
                        };
                        MaskList.Add(item);
                    }
                    // MaskListCount is refreshed only here, after a stored list is loaded.
                    MaskListCount = MaskList.Count;
                    m_outputChanged = false;
                }
                else
                {
                    // A fresh instance, so the previous output's stored mask is not shared.
                    m_maskAdjustData = new MaskAdjustData();
                    // If IsAllEnable was true, this runs the IsAllEnable handler, which calls
                    // SetMaskEnable on the newly set output and, since m_outputChanged is false,
                    // turns every mask off on the panel.
                    IsAllEnable = false;
                    MaskAdjustData maskAdjustData = m_maskAdjustData;
                    maskAdjustData.AdjustDataType = AdjustDataTypes.MaskAdjustData;
                    // The m_maskAdjustData instance itself is added, so later edits to it show in
                    // the stored history.
                    m_fmpOutputObject.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Add(maskAdjustData);
                    DownLoadDefaultImg();
                }
            }
            else
            {
                // No adjust information exists yet, so OnLoad creates the first
                // FmpAdjustInformation holding this new data instance.
                m_maskAdjustData = new MaskAdjustData();
                IsAllEnable = false;
                OnLoad(); DownLoadDefaultImg();
            }


        }
    }
    /// <summary>
    /// Performs no work here and returns false; both callers in UpdateShowData ignore the result.
    /// </summary>
    public bool DownLoadDefaultImg()
    {
        return false;

    }

    /// <summary>
    /// カスタムマスク使用有無を設定
    /// </summary>
    public void SetMaskEnable()
    {
        // Both lookups dereference m_fmpOutputObject, so UpdateShowData must have found an
        // FmpOutput first. When no controller is returned nothing is sent; otherwise IsAllEnable
        // true sends mode 1 and false sends 0.
        var fmpController = GetFmpControllerByOutput(m_fmpOutputObject.ObjId);
        int outputIndex = GetFmpOutputIndex(m_fmpOutputObject.ObjId);
        if (fmpController != null)
        {
            int enable = IsAllEnable ? 1 : 0;
            fmpController.SetMaskingMode(outputIndex, enable);
        }
    }

    /// <summary>
    /// 转换并上传黑电平画面(现有算法)
    /// </summary>
    public void UploadMask(Fmp3DSimMaskingAdjustPanel m_Canvas, double flipX, double flipY)
    {
        // Data更新
        UpdateMaskAdjustData();

        // UpdateMaskAdjustData has just rebuilt m_maskAdjustData.MaskList, and CanvasToBitmap then
        // writes positions, sizes and points into those new entries by Guid; swapping the two
        // steps would discard that geometry. With no panel, only the list rebuild happens and no
        // PNG is written.
        if (m_Canvas != null)
        {
            // ビットマップへ変換
            Bitmap bitmap = CanvasToBitmap(m_Canvas);
            // The flip factors are truncated to int for storage, while the original doubles go to
            // ExportMaskPng; UpdateProjectingMarkersVss treats -1 as a mirror.
            m_maskAdjustData.MaskSetting.FlipX = (int)flipX;
            m_maskAdjustData.MaskSetting.FlipY = (int)flipY;

            // Bitmapのデータを取得
            var bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            int bitmapWidth = bitmapData.Width;
            int bitmapHeight = bitmapData.Height;
            // Stride is the byte length of one locked row, passed so the exporter can step from
            // row to row through the 32-bit ARGB buffer.
            int stride = bitmapData.Stride;

            // データ保存
            OpencvUtilController opencvUtilController = new OpencvUtilController();
            var pngFileName = "manual_Mask";
            // The concatenation adds no separator, so the file lands inside the object folder only
            // if the object space string already ends in one.
            string pngFile_maskPng = ProjectManager.GetInstance().GetObjectSpace(m_fmpOutputObject) + pngFileName + ".png";
            // Scan0 is valid only while the bits are locked, so the export has to finish before
            // UnlockBits.
            opencvUtilController.ExportMaskPng(bitmapData.Scan0, bitmapWidth, bitmapHeight, stride, flipX, flipY, bitmap.Width, bitmap.Height, pngFile_maskPng);
            bitmap.UnlockBits(bitmapData);
            bitmap.Dispose();
            // Forces a full collection after the bitmap's pixel buffer is released.
            System.GC.Collect();
        }
    }

    /// <summary>
    /// Runs the same steps as UploadMask: it rebuilds the mask data, renders the panel, stores the
    /// flip factors and writes manual_Mask.png into the object space. Neither method sends the file
    /// to the controller.
    /// </summary>
    public void CreateUploadMaskImageData(Fmp3DSimMaskingAdjustPanel m_Canvas, double flipX, double flipY)
    {
        // Data更新
        UpdateMaskAdjustData();

        if (m_Canvas != null)
        {
            // ビットマップへ変換
            Bitmap bitmap = CanvasToBitmap(m_Canvas);
            m_maskAdjustData.MaskSetting.FlipX = (int)flipX;
            m_maskAdjustData.MaskSetting.FlipY = (int)flipY;

            // Bitmapのデータを取得
            var bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            int bitmapWidth = bitmapData.Width;
            int bitmapHeight = bitmapData.Height;
            int stride = bitmapData.Stride;

            // データ保存
            OpencvUtilController opencvUtilController = new OpencvUtilController();
            var pngFileName = "manual_Mask";
            string pngFile_maskPng = ProjectManager.GetInstance().GetObjectSpace(m_fmpOutputObject) + pngFileName + ".png";
            opencvUtilController.ExportMaskPng(bitmapData.Scan0, bitmapWidth, bitmapHeight, stride, flipX, flipY, bitmap.Width, bitmap.Height, pngFile_maskPng);
            bitmap.UnlockBits(bitmapData);
            bitmap.Dispose();
            System.GC.Collect();
        }
    }

    /// <summary>
    /// 画像Png上传
    /// </summary>
    /// <param name="filePath"></param>
    public void UploadBlackLevel(string filePath)
    {
        //ビットマップを直接上げる場合は、画像線の幅など、色々な問題を発生する場合がありえる
        //今アップされているのは、PNGを作ってから上げる
        var pngFileName = "manual_Mask";
        // 保存先の一時データを取得
        var objectSpace = ProjectManager.GetInstance().GetObjectSpace(m_fmpOutputObject);
        // Reads the PNG that UploadMask or CreateUploadMaskImageData last wrote under the same
        // name, so one of them must run first for the file to exist. Like SetMaskEnable, this
        // needs m_fmpOutputObject set, and it sends nothing when no controller is returned.
        string pngFile_maskPng = objectSpace + pngFileName + ".png";
        var fmpController = GetFmpControllerByOutput(m_fmpOutputObject.ObjId);
        int outputIndex = GetFmpOutputIndex(m_fmpOutputObject.ObjId);
        if (fmpController != null)
        {
            fmpController.ImportMaskPngFile(outputIndex, pngFile_maskPng);
        }
    }

    /// <summary>
    /// Canvas画像情報から一時データ保存
    /// </summary>
    /// <param name="fmpMaskAdjustPanel"></param>
    /// <returns></returns>
    private Bitmap CanvasToBitmap(Fmp3DSimMaskingAdjustPanel fmpMaskAdjustPanel)
    {
        // A WPF element can have only one parent, so each supported child is rebuilt as a new
        // element on an off-screen canvas with the same size and background; the live canvas is
        // not modified.
        var cv = fmpMaskAdjustPanel.m_Canvas;
        var cvRender = new System.Windows.Controls.Canvas();
        cvRender.Width = cv.Width;
        cvRender.Height = cv.Height;
        cvRender.Background = cv.Background;
        cvRender.LayoutTransform = null;
        var paintSize = new System.Windows.Size(cvRender.Width, cvRender.Height);
        // The off-screen canvas is never shown, so it is measured here and arranged below to give
        // it a layout before RenderTargetBitmap draws it.
        cvRender.Measure(paintSize);

        // Each supported child also updates the MaskDataModel whose guid equals the child's Tag
        // text. Tag.ToString() throws on a child with no Tag, and a child with no matching entry
        // is still drawn but not recorded.
        foreach (var c in cv.Children)
        {
            if (c is System.Windows.Shapes.Ellipse)
            {
                var Ellipse = (System.Windows.Shapes.Ellipse)c;
                // Position and z-order come from the attached Canvas properties; an unset Left or
                // Top reads as NaN, both in the copy and in the stored data.
                var left = System.Windows.Controls.Canvas.GetLeft(Ellipse);
                var top = System.Windows.Controls.Canvas.GetTop(Ellipse);
                var zindex = System.Windows.Controls.Canvas.GetZIndex(Ellipse);
                System.Windows.Shapes.Ellipse tempEllipse = new System.Windows.Shapes.Ellipse();
                tempEllipse.Width = Ellipse.Width;
                tempEllipse.Height = Ellipse.Height;
                tempEllipse.Fill = Ellipse.Fill;
                tempEllipse.Visibility = Ellipse.Visibility;
                cvRender.Children.Add(tempEllipse);
                System.Windows.Controls.Canvas.SetLeft(tempEllipse, left);
                System.Windows.Controls.Canvas.SetTop(tempEllipse, top);
                System.Windows.Controls.Canvas.SetZIndex(tempEllipse, zindex);
                var maskitem = m_maskAdjustData.MaskList.Where(c => c.guid.Equals(Ellipse.Tag.ToString())).FirstOrDefault();
                if (maskitem != null)
                {
                    maskitem.left = left;
                    maskitem.top = top;
                    maskitem.zIndex = zindex;
                    maskitem.width = Ellipse.Width;
                    maskitem.height = Ellipse.Height;
                }
            }
            else if (c is System.Windows.Controls.Image)
            {
                var image = (System.Windows.Controls.Image)c;
                var left = System.Windows.Controls.Canvas.GetLeft(image);
                var top = System.Windows.Controls.Canvas.GetTop(image);
                var zindex = System.Windows.Controls.Canvas.GetZIndex(image);
                System.Windows.Controls.Image tempimage = new System.Windows.Controls.Image();
                tempimage.Width = image.Width;
                tempimage.Height = image.Height;
                tempimage.Source = image.Source;
                // Copies are forced to Stretch.Fill so the source fills exactly the stored width
                // and height.
                tempimage.Stretch = Stretch.Fill;
                tempimage.Visibility = image.Visibility;
                cvRender.Children.Add(tempimage);
                System.Windows.Controls.Canvas.SetLeft(tempimage, left);
                System.Windows.Controls.Canvas.SetTop(tempimage, top);
                System.Windows.Controls.Canvas.SetZIndex(tempimage, zindex);
                var maskitem = m_maskAdjustData.MaskList.Where(c => c.guid.Equals(image.Tag.ToString())).FirstOrDefault();
                if (maskitem != null)
                {
                    maskitem.left = left;
                    maskitem.top = top;
                    maskitem.zIndex = zindex;
                    maskitem.width = image.Width;
                    maskitem.height = image.Height;
                }
            }
            else if (c is LorviZa.Controls.CubicBezierPolygon)
            {
                var cubicBezierPolygon = c as CubicBezierPolygon;
                if (cubicBezierPolygon != null)
                {
                    var left = System.Windows.Controls.Canvas.GetLeft(cubicBezierPolygon);
                    var top = System.Windows.Controls.Canvas.GetTop(cubicBezierPolygon);
                    var zindex = System.Windows.Controls.Canvas.GetZIndex(cubicBezierPolygon);
                    CubicBezierPolygon tempimage = new CubicBezierPolygon();
                    tempimage.PointCollection = cubicBezierPolygon.PointCollection;
                    tempimage.ContrlPointCollection = cubicBezierPolygon.ContrlPointCollection;
                    tempimage.Fill = cubicBezierPolygon.Fill;
                    tempimage.Stroke = cubicBezierPolygon.Stroke;
                    tempimage.Visibility = cubicBezierPolygon.Visibility;
                    // A stroke thickness of 0 renders only the fill, so the outline seen while
                    // editing is left out of the mask image.
                    tempimage.StrokeThickness = 0;
                    tempimage.Refresh(true);
                    cvRender.Children.Add(tempimage);
                    System.Windows.Controls.Canvas.SetLeft(tempimage, left);
                    System.Windows.Controls.Canvas.SetTop(tempimage, top);
                    System.Windows.Controls.Canvas.SetZIndex(tempimage, zindex);
                    var maskitem = m_maskAdjustData.MaskList.Where(c => c.guid.Equals(cubicBezierPolygon.Tag.ToString())).FirstOrDefault();
                    if (maskitem != null)
                    {
                        // The stored points are integer copies, so fractional coordinates are
                        // truncated, e.g. 10.7 becomes 10.
                        var pointCollection = new ObservableCollection<System.Drawing.Point>();
                        foreach (var point in cubicBezierPolygon.PointCollection)
                        {
                            pointCollection.Add(new System.Drawing.Point((int)point.X, (int)point.Y));
                        }
                        var ContrlPointCollection = new ObservableCollection<System.Drawing.Point>();
                        foreach (var point in cubicBezierPolygon.ContrlPointCollection)
                        {
                            ContrlPointCollection.Add(new System.Drawing.Point((int)point.X, (int)point.Y));
                        }

                        maskitem.left = left;
                        maskitem.top = top;
                        maskitem.zIndex = zindex;
                        maskitem.PointCollection = pointCollection;
                        maskitem.ContrlPointCollection = ContrlPointCollection;
                    }
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        // Throwing and catching on the spot turns the unexpected null into a
                        // logged exception with location text, and the loop goes on with the next
                        // child.
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }

            }
            else if (c is Polygon)
            {
                var polygon = c as Polygon;
                if (polygon != null)
                {
                    var left = System.Windows.Controls.Canvas.GetLeft(polygon);
                    var top = System.Windows.Controls.Canvas.GetTop(polygon);
                    var zindex = System.Windows.Controls.Canvas.GetZIndex(polygon);
                    Polygon tempimage = new Polygon();
                    // Points are copied one by one into a new collection; unlike the other shapes,
                    // polygons update no MaskDataModel.
                    var pointCollection = new PointCollection();
                    foreach (var point in polygon.Points)
                    {
                        pointCollection.Add(new System.Windows.Point(point.X, point.Y));
                    }
                    tempimage.Points = pointCollection;
                    tempimage.Fill = polygon.Fill;
                    tempimage.Stroke = m_BorderColorBrush;
                    tempimage.StrokeThickness = 0;
                    tempimage.Visibility = polygon.Visibility;
                    cvRender.Children.Add(tempimage);
                    System.Windows.Controls.Canvas.SetLeft(tempimage, left);
                    System.Windows.Controls.Canvas.SetTop(tempimage, top);
                    System.Windows.Controls.Canvas.SetZIndex(tempimage, zindex);
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("polygon is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            else if (c is Line)
            {
                // Lines are not drawn into the off-screen canvas. Only the four panel guide lines
                // are recorded, as integer endpoints, and any other Line child is skipped.
                var tempLine = c as Line;
                if (tempLine == fmpMaskAdjustPanel.m_LineLeft)
                {
                    // Only the left line sets IsInitLine and IsLineEnable, so the stored line
                    // enable follows the left line's visibility alone.
                    m_maskAdjustData.IsInitLine = true;
                    if (tempLine.Visibility == Visibility.Visible)
                    {
                        m_maskAdjustData.IsLineEnable = true;
                    }
                    else
                    {
                        m_maskAdjustData.IsLineEnable = false;
                    }
                    m_maskAdjustData.LineLeftPoint1 = new System.Drawing.Point((int)tempLine.X1, (int)tempLine.Y1);
                    m_maskAdjustData.LineLeftPoint2 = new System.Drawing.Point((int)tempLine.X2, (int)tempLine.Y2);
                }
                else if (tempLine == fmpMaskAdjustPanel.m_LineRight)
                {
                    m_maskAdjustData.LineRightPoint1 = new System.Drawing.Point((int)tempLine.X1, (int)tempLine.Y1);
                    m_maskAdjustData.LineRightPoint2 = new System.Drawing.Point((int)tempLine.X2, (int)tempLine.Y2);
                }
                else if (tempLine == fmpMaskAdjustPanel.m_LineDown)
                {
                    m_maskAdjustData.LineLowerPoint1 = new System.Drawing.Point((int)tempLine.X1, (int)tempLine.Y1);
                    m_maskAdjustData.LineLowerPoint2 = new System.Drawing.Point((int)tempLine.X2, (int)tempLine.Y2);
                }
                else if (tempLine == fmpMaskAdjustPanel.m_LineUp)
                {
                    m_maskAdjustData.LineUpperPoint1 = new System.Drawing.Point((int)tempLine.X1, (int)tempLine.Y1);
                    m_maskAdjustData.LineUpperPoint2 = new System.Drawing.Point((int)tempLine.X2, (int)tempLine.Y2);
                }
            }
        }

        // Rendering at 96 DPI makes one device-independent unit one pixel, so a 1920 by 1080
        // canvas gives a 1920 × 1080 bitmap; fractional sizes are truncated.
        var size = new System.Windows.Size(cvRender.Width, cvRender.Height);
        var rect = new System.Windows.Rect(size);
        cvRender.Arrange(rect);
        RenderTargetBitmap rtb = new RenderTargetBitmap((int)size.Width,
                  (int)size.Height, 96, 96, PixelFormats.Pbgra32);
        rtb.Render(cvRender);

        // RenderTargetBitmap => System.Drawing.Bitmap
        MemoryStream ms = new MemoryStream(); // メモリストリーム
        BmpBitmapEncoder encoder = new BmpBitmapEncoder(); // エンコーダ
        encoder.Frames.Add(BitmapFrame.Create(rtb)); // フレーム追加
        encoder.Save(ms);    // 保存（エンコード）

        return new Bitmap(ms);  // streamからでもOK
    }

    /// <summary>
    /// Builds marker segments for the mask with the given Guid, reading shapes straight from the
    /// panel's canvas. Shapes tagged with that Guid give their outline: Bezier edges, or a
    /// four-edge rectangle for images and ellipses. A Guid containing "Line" gives the guide lines.
    /// All points are then mirrored by the panel view model's flip factors.
    /// </summary>
    public IIAFmpVssLineMarker UpdateProjectingMarkersVss(Fmp3DSimMaskingAdjustPanel maskingAdjustPanel, string guid, bool isEnable)
    {
        IIAFmpVssLineMarker lineMarkerInfo = new IIAFmpVssLineMarker(5);
        List<MarkerLineInfo> list = new List<MarkerLineInfo>();

        foreach (var c in maskingAdjustPanel.m_Canvas.Children)
        {
            // string.Equals(object) is true only when Tag is a string with the same characters, so
            // elements tagged with other types never match.
            if (c is FrameworkElement element && guid.Equals(element.Tag))
            {
                // The polygon the panel is currently drawing is left out.
                if (c is CubicBezierPolygon && c != maskingAdjustPanel.m_currentpolygon)
                {
                    var cubicBezierPolygon = c as CubicBezierPolygon;
                    if (cubicBezierPolygon != null)
                    {
                        double left = System.Windows.Controls.Canvas.GetLeft(cubicBezierPolygon);
                        double top = System.Windows.Controls.Canvas.GetTop(cubicBezierPolygon);
                        // Anchor i starts one cubic segment that ends at anchor i+1, with control
                        // points 2i and 2i+1, and the last segment closes back to anchor 0. For
                        // example, 3 anchors give 0→1 (controls 0,1), 1→2 (controls 2,3) and 2→0
                        // (controls 4,5), so ContrlPointCollection needs twice as many points as
                        // PointCollection. Adding left and top turns the local points into canvas
                        // coordinates.
                        for (int i = 0; i < cubicBezierPolygon.PointCollection.Count; i++)
                        {
                            // PointCollection
                            MarkerLineInfo markerLine = new MarkerLineInfo();
                            RmiaPosition2D anchor_1 = new RmiaPosition2D();
                            anchor_1.X = cubicBezierPolygon.PointCollection[i].X + left;
                            anchor_1.Y = cubicBezierPolygon.PointCollection[i].Y + top;
                            markerLine.Anchor_1 = anchor_1;
                            RmiaPosition2D CtrlPoint_1 = new RmiaPosition2D();
                            CtrlPoint_1.X = cubicBezierPolygon.ContrlPointCollection[2 * i].X + left;
                            CtrlPoint_1.Y = cubicBezierPolygon.ContrlPointCollection[2 * i].Y + top;
                            markerLine.CtrlPoint_1 = CtrlPoint_1;
                            RmiaPosition2D Anchor_2 = new RmiaPosition2D();
                            if (i == cubicBezierPolygon.PointCollection.Count - 1)
                            {
                                Anchor_2.X = cubicBezierPolygon.PointCollection[0].X + left;
                                Anchor_2.Y = cubicBezierPolygon.PointCollection[0].Y + top;
                            }
                            else
                            {
                                Anchor_2.X = cubicBezierPolygon.PointCollection[i + 1].X + left;
                                Anchor_2.Y = cubicBezierPolygon.PointCollection[i + 1].Y + top;
                            }
                            markerLine.Anchor_2 = Anchor_2;

                            RmiaPosition2D CtrlPoint_2 = new RmiaPosition2D();
                            CtrlPoint_2.X = cubicBezierPolygon.ContrlPointCollection[2 * i + 1].X + left;
                            CtrlPoint_2.Y = cubicBezierPolygon.ContrlPointCollection[2 * i + 1].Y + top;
                            markerLine.CtrlPoint_2 = CtrlPoint_2;

                            markerLine.Color.R = 0x00;
                            markerLine.Color.G = 0xB7;
                            markerLine.Color.B = 0xF1;
                            markerLine.Width = (ushort)LineWidth;
                            markerLine.Attribute = 0;

                            list.Add(markerLine);
                        }

                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }

                }
                else if (c is System.Windows.Controls.Image)
                {
                    // The panel's default image is left out; other images give their bounding
                    // rectangle as four straight segments with attribute 0.
                    if (c != maskingAdjustPanel.m_DefaultImage)
                    {
                        var tempimage = c as System.Windows.Controls.Image;
                        if (tempimage != null)
                        {
                            var left = System.Windows.Controls.Canvas.GetLeft(tempimage);
                            var top = System.Windows.Controls.Canvas.GetTop(tempimage);
                            var markerLines = GetmarkerLineInfos(left, top, tempimage.Width, tempimage.Height, (ushort)LineWidth, 0);
                            list.AddRange(markerLines);
                        }
                        else
                        {
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("tempimage is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    }

                }
                else if (c is Ellipse)
                {
                    var tempEllipse = c as Ellipse;
                    if (tempEllipse is not null)
                    {
                        var left = System.Windows.Controls.Canvas.GetLeft(tempEllipse);
                        var top = System.Windows.Controls.Canvas.GetTop(tempEllipse);
                        // Ellipses are described by their bounding rectangle and marked with
                        // attribute 1 instead of 0.
                        var markerLines = GetmarkerLineInfos(left, top, tempEllipse.Width, tempEllipse.Height, (ushort)LineWidth, 1);
                        list.AddRange(markerLines);
                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("tempEllipse is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
            }
            else if (guid.Contains("Line"))   // 线的Guid定义为‘Line’
            {
                var tempLine = c as Line;
                if (tempLine is not null)
                {
                    if (tempLine == maskingAdjustPanel.m_LineLeft || tempLine == maskingAdjustPanel.m_LineRight || tempLine == maskingAdjustPanel.m_LineUp || tempLine == maskingAdjustPanel.m_LineDown)
                    {
                        MarkerLineInfo markerLine = new MarkerLineInfo();
                        RmiaPosition2D anchor_1 = new RmiaPosition2D();
                        anchor_1.X = tempLine.X1;
                        anchor_1.Y = tempLine.Y1;
                        markerLine.Anchor_1 = anchor_1;

                        RmiaPosition2D CtrlPoint_1 = new RmiaPosition2D();
                        CtrlPoint_1.X = tempLine.X1;
                        CtrlPoint_1.Y = tempLine.Y1;
                        markerLine.CtrlPoint_1 = CtrlPoint_1;

                        RmiaPosition2D anchor_2 = new RmiaPosition2D();
                        anchor_2.X = tempLine.X2;
                        anchor_2.Y = tempLine.Y2;
                        markerLine.Anchor_2 = anchor_2;

                        RmiaPosition2D CtrlPoint_2 = new RmiaPosition2D();
                        CtrlPoint_2.X = tempLine.X2;
                        CtrlPoint_2.Y = tempLine.Y2;
                        markerLine.CtrlPoint_2 = CtrlPoint_2;

                        markerLine.Color.R = 0x00;
                        markerLine.Color.G = 0xB7;
                        markerLine.Color.B = 0xF1;
                        markerLine.Width = (ushort)LineWidth;
                        markerLine.Attribute = 0;

                        list.Add(markerLine);
                    }
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("tempLine is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }

            }
        }
        // The flip factors are read from the panel's view model by field name through a utility
        // and unboxed as double, so those fields must hold doubles.
        var flipX = (double)Utilities.Utilities.GetFieldValueByName(maskingAdjustPanel.m_ViewModel, "FlipX");
        var flipY = (double)Utilities.Utilities.GetFieldValueByName(maskingAdjustPanel.m_ViewModel, "FlipY");
        // With a factor of -1, each coordinate is reflected across the output resolution, e.g.
        // width 1920 maps X 100 to 1820; any other factor keeps it. Colour, width and attribute
        // carry over unchanged, and each entry is replaced at the same index.
        for (int i = 0; i < list.Count; i++)
        {
            var temp = list[i];
            MarkerLineInfo markerLine = new MarkerLineInfo();
            RmiaPosition2D anchor_1 = new RmiaPosition2D();
            anchor_1.X = flipX == -1 ? m_fmpOutputObject.FmpInfo.ResolutionInfo.Width - temp.Anchor_1.X : temp.Anchor_1.X;
            anchor_1.Y = flipY == -1 ? m_fmpOutputObject.FmpInfo.ResolutionInfo.Height - temp.Anchor_1.Y : temp.Anchor_1.Y;
            markerLine.Anchor_1 = anchor_1;

            RmiaPosition2D CtrlPoint_1 = new RmiaPosition2D();
            CtrlPoint_1.X = flipX == -1 ? m_fmpOutputObject.FmpInfo.ResolutionInfo.Width - temp.CtrlPoint_1.X : temp.CtrlPoint_1.X;
            CtrlPoint_1.Y = flipY == -1 ? m_fmpOutputObject.FmpInfo.ResolutionInfo.Height - temp.CtrlPoint_1.Y : temp.CtrlPoint_1.Y;
            markerLine.CtrlPoint_1 = CtrlPoint_1;

            RmiaPosition2D anchor_2 = new RmiaPosition2D();
            anchor_2.X = flipX == -1 ? m_fmpOutputObject.FmpInfo.ResolutionInfo.Width - temp.Anchor_2.X : temp.Anchor_2.X;
            anchor_2.Y = flipY == -1 ? m_fmpOutputObject.FmpInfo.ResolutionInfo.Height - temp.Anchor_2.Y : temp.Anchor_2.Y;
            markerLine.Anchor_2 = anchor_2;

            RmiaPosition2D CtrlPoint_2 = new RmiaPosition2D();
            CtrlPoint_2.X = flipX == -1 ? m_fmpOutputObject.FmpInfo.ResolutionInfo.Width - temp.CtrlPoint_2.X : temp.CtrlPoint_2.X;
            CtrlPoint_2.Y = flipY == -1 ? m_fmpOutputObject.FmpInfo.ResolutionInfo.Height - temp.CtrlPoint_2.Y : temp.CtrlPoint_2.Y;
            markerLine.CtrlPoint_2 = CtrlPoint_2;

            markerLine.Color.R = temp.Color.R;
            markerLine.Color.G = temp.Color.G;
            markerLine.Color.B = temp.Color.B;
            markerLine.Width = temp.Width;
            markerLine.Attribute = temp.Attribute;

            list[i] = markerLine;
        }
        lineMarkerInfo.LineInfoList.AddRange(list);
        return lineMarkerInfo;
    }


    /// <summary>
    /// Marker Send
    /// </summary>
    public void SendMarker(IIAFmpVssLineMarker marker, bool isEnable = true)
    {

    }

    /// <summary>
    ///send lineWidth
    /// </summary>
    /// <param name="lineWidth"></param>
    public void SendLineWidth(int lineWidth)
    {
        // Widths outside 1 to 10 are ignored. The argument only decides whether to continue; the
        // value stored is the bound LineWidth property.
        if (lineWidth < 1 || lineWidth > 10)
        {
            return;
        }
        m_maskAdjustData.MaskSetting.LineWidth = LineWidth;
        AddSendMarkerMessage(SelectedGuid);
    }

    private void AddSendMarkerMessage(string guid)
    {

    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // The base call runs first, so bindings and other listeners see the change before the work
        // below.
        base.OnPropertyChanged(e);
        switch (e.PropertyName)
        {
            case nameof(IsAllEnable):
                // The mode is sent to the controller and recorded in the adjust data even during a
                // load; the panel is touched only when m_outputChanged is false.
                SetMaskEnable();
                m_maskAdjustData.MaskSetting.Enable = IsAllEnable;
                if (m_outputChanged)
                {

                }
                else
                {
                    if (IsAllEnable)
                    {
                        // On enable, each mask gets back its own IsEnable on the panel, and the
                        // selected mask, if it is in the list, is reselected with its gradation
                        // and invert settings.
                        foreach (MaskModel maskModel in MaskList)
                        {
                            maskingAdjustPanel?.SetMaskEnable(maskModel.Guid, maskModel.IsEnable, false);
                        }
                        var maskItem = MaskList.FirstOrDefault(x => x.Guid == SelectedGuid);
                        if (maskItem is not null)
                        {
                            maskingAdjustPanel?.SetMaskSelected(SelectedGuid, maskItem.IsEnable, maskItem.IsGradation, maskItem.GradationValue, maskItem.IsInvert);
                            AddSendMarkerMessage(SelectedGuid);
                        }
                    }
                    else
                    {
                        // On disable, every mask is turned off on the panel regardless of its own
                        // flag, while each MaskModel keeps its IsEnable for the next enable.
                        foreach (MaskModel maskModel in MaskList)
                        {
                            if (maskingAdjustPanel != null)
                            {
                                maskingAdjustPanel.SetMaskEnable(maskModel.Guid, IsAllEnable, false);
                            }
                        }
                    }
                }
                break;
            case nameof(LineWidth):
                break;
            case nameof(IsProjectingChecked):
                break;
            case nameof(SaveInIndex):
                // The lookup uses the output's id but casts to ProjectorObject; with no match the
                // history step is skipped. SaveInIndex indexes MaskBmpHistoryList directly, so it
                // must be within that list's range.
                var obj = MasterDataManager.Default.GetObject(m_fmpOutputObject?.ObjId) as ProjectorObject;
                if (null != obj)
                {
                    SavedTime = obj.AdjustInfo.MaskBmpHistoryList[SaveInIndex].SavedTime;
                    var objectSpace = ProjectManager.GetInstance().GetObjectSpace(m_fmpOutputObject);
                    var pngFileName = "manual_Mask_old";
                    var pngFileName2 = "manual_Mask";
                    var fileNameMask = objectSpace + pngFileName + ".png";
                    var fileNameMask2 = objectSpace + pngFileName2 + ".png";
                    // ファイルがない場合は、スキップ
                    if (File.Exists(fileNameMask2))
                    {
                        // Overwrites manual_Mask_old.png with the current manual_Mask.png; when no
                        // current file exists, any earlier old file stays as it was.
                        File.Copy(fileNameMask2, fileNameMask, true);
                    }
                }
                if (maskingAdjustPanel != null)
                {
                    maskingAdjustPanel.SetProjectorGeoSaveIn(SaveInIndex);
                    //BlackLevel画像 
                    var objectSpace = ProjectManager.GetInstance().GetObjectSpace(m_fmpOutputObject);
                    var pngFileName = "manual_Mask_old.png";
                    var fileNameMask = objectSpace + pngFileName;
                    // GetImage returns an empty BitmapImage when the old file is missing, and that
                    // image is still passed to the panel. The Default entry stores only the file
                    // name, without the object space path.
                    var bitmapimage = GetImage(fileNameMask);
                    var maskdata = new MaskModel()
                    {
                        IsEnable = true,
                        Type = (int)MaskType.Default,
                        CountIndex = 0,
                        ZIndex = 0,
                        Guid ="Default",
                        Filepath = pngFileName
                    };
                    // The Default mask entry is added at most once, but AddDefaultImage runs on
                    // every SaveInIndex change.
                    if (MaskList.Where(C => C.Guid == "Default").ToList().Count == 0)
                    {
                        MaskList.Add(maskdata);
                    }
                    maskingAdjustPanel.AddDefaultImage(bitmapimage, maskdata.Guid, maskdata.ZIndex, true);
                }
                break;
        }
    }

    /// <summary>
    /// Rebuilds the stored mask list from MaskList. Geometry fields keep their defaults here and
    /// are filled later by CanvasToBitmap, which is why the upload methods call this first.
    /// </summary>
    private void UpdateMaskAdjustData()
    {
        m_maskAdjustData.MaskList.Clear();
        foreach (MaskModel model in MaskList)
        {
            MaskDataModel maskData = new MaskDataModel();
            maskData.zIndex = model.ZIndex;
            maskData.countIndex = model.CountIndex;
            maskData.filepath = model.Filepath;
            maskData.guid = model.Guid;
            maskData.isEnable = model.IsEnable;
            maskData.isGradation = model.IsGradation;
            maskData.gradationValue = model.GradationValue;
            maskData.isInvert = model.IsInvert;
            maskData.type = model.Type;
            m_maskAdjustData.MaskList.Add(maskData);
        }
    }

    /// <summary>
    /// Reads the whole file into memory. FileMode.Open throws when the file is missing, and the
    /// length cast to int limits it to files under 2 GB.
    /// </summary>
    public byte[] GetBytesByImagePath(string strFile)
    {
        byte[] buff = null;
        using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
        {
            using (BinaryReader br = new BinaryReader(fs))
            {
                buff = br.ReadBytes((int)fs.Length);
            }
        }
        return buff;
    }
    /// <summary>
    /// Returns four straight segments that trace the rectangle clockwise on screen: top, right,
    /// bottom, then left edge, with control points repeating the anchors. Example: left 10, top 20,
    /// width 100, height 50 gives (10,20)→(110,20), (110,20)→(110,70), (110,70)→(10,70) and
    /// (10,70)→(10,20).
    /// </summary>
    private List<MarkerLineInfo> GetmarkerLineInfos(double left, double top, double width, double height, ushort lineWidth, ushort attribute)
    {
        List<MarkerLineInfo> list = new List<MarkerLineInfo>();
        //LinLeft
        MarkerLineInfo markerLine = new MarkerLineInfo();
        markerLine.Anchor_1 = new RmiaPosition2D() { X = left, Y = top };
        markerLine.CtrlPoint_1 = new RmiaPosition2D() { X = left, Y = top };
        markerLine.Anchor_2 = new RmiaPosition2D() { X = width + left, Y = top };
        markerLine.CtrlPoint_2 = new RmiaPosition2D() { X = width + left, Y = top };
        markerLine.Color.R = 0x00;
        markerLine.Color.G = 0xB7;
        markerLine.Color.B = 0xF1;
        markerLine.Width = lineWidth;
        markerLine.Attribute = attribute;
        list.Add(markerLine);


        //LinRight
        markerLine = new MarkerLineInfo();
        markerLine.Anchor_1 = new RmiaPosition2D() { X = width + left, Y = top };
        markerLine.CtrlPoint_1 = new RmiaPosition2D() { X = width + left, Y = top };
        markerLine.Anchor_2 = new RmiaPosition2D() { X = width + left, Y = height + top };
        markerLine.CtrlPoint_2 = new RmiaPosition2D() { X = width + left, Y = height + top };
        markerLine.Color.R = 0x00;
        markerLine.Color.G = 0xB7;
        markerLine.Color.B = 0xF1;
        markerLine.Width = lineWidth;
        markerLine.Attribute = attribute;
        list.Add(markerLine);


        //LinDown
        markerLine = new MarkerLineInfo();
        markerLine.Anchor_1 = new RmiaPosition2D() { X = width + left, Y = height + top };
        markerLine.CtrlPoint_1 = new RmiaPosition2D() { X = width + left, Y = height + top };
        markerLine.Anchor_2 = new RmiaPosition2D() { X = left, Y = height + top };
        markerLine.CtrlPoint_2 = new RmiaPosition2D() { X = left, Y = height + top };
        markerLine.Color.R = 0x00;
        markerLine.Color.G = 0xB7;
        markerLine.Color.B = 0xF1;
        markerLine.Width = lineWidth;
        markerLine.Attribute = attribute;
        list.Add(markerLine);

        //LinUp
        markerLine = new MarkerLineInfo();
        markerLine.Anchor_1 = new RmiaPosition2D() { X = left, Y = height + top };
        markerLine.CtrlPoint_1 = new RmiaPosition2D() { X = left, Y = height + top };
        markerLine.Anchor_2 = new RmiaPosition2D() { X = left, Y = top };
        markerLine.CtrlPoint_2 = new RmiaPosition2D() { X = left, Y = top };
        markerLine.Color.R = 0x00;
        markerLine.Color.G = 0xB7;
        markerLine.Color.B = 0xF1;
        markerLine.Width = lineWidth;
        markerLine.Attribute = attribute;
        list.Add(markerLine);
        return list;
    }

    /// <summary>
    /// The file is read fully into memory and OnLoad caching decodes it during EndInit, so the
    /// stream can close at once and the file is not held open. Freeze makes the image usable from
    /// other threads. A missing file yields an uninitialised BitmapImage.
    /// </summary>
    private BitmapImage GetImage(string imagePath)
    {
        BitmapImage bi = new BitmapImage();
        if (File.Exists(imagePath))
        {

            bi.BeginInit();
            bi.CacheOption = BitmapCacheOption.OnLoad;
            byte[] bytes = File.ReadAllBytes(imagePath);
            using (Stream stream = new MemoryStream(bytes))
            {
                bi.StreamSource = stream;
                bi.EndInit();
                bi.Freeze();
            }
        }
        return bi;
    }
    public partial class MaskModel : ObservableObject
    {
        /// <summary>
        /// Language keys passed to LanguageUtils to get the display text used by Name.
        /// </summary>
        private const string GL_Custom = "GL_Custom";
        private const string GL_Image = "GL_Image";
        private const string GL_Line = "GL_Line";
        private const string GL_Default = "GL_Default";
        /// <summary>
        /// Z_Index
        /// </summary>
        [ObservableProperty]
        private int zIndex;
        /// <summary>
        /// Custom・Imageの数
        /// </summary>
        [ObservableProperty]
        private int countIndex;
        /// <summary>
        /// マスク単位の有効化フラグ
        /// </summary>
        [ObservableProperty]
        private bool isEnable;
        [ObservableProperty]
        private bool isInvert;
        /// <summary>
        /// グラデーション指定
        /// </summary>
        [ObservableProperty]
        private bool isGradation;
        /// <summary>
        /// Starts at 1 for a new mask; UpdateShowData overwrites it with the stored value.
        /// </summary>
        [ObservableProperty]
        private double gradationValue = 1;
        [ObservableProperty]
        private string guid = string.Empty;
        [ObservableProperty]
        private string filepath = string.Empty;
        /// <summary>
        /// 種類
        /// 0:Line(Default)
        /// 1:Custom(Polygon)
        /// 2:Custom(Ellipse)
        /// 3:Image
        /// </summary>
        [ObservableProperty]
        private int type;
        private string ListItem_Custom
        {
            get
            {
                return LanguageUtils.GetLanguageText(GL_Custom);
            }
        }

        private string ListItem_Image
        {
            get
            {
                return LanguageUtils.GetLanguageText(GL_Image);
            }
        }

        private string ListItem_Line
        {
            get
            {
                return LanguageUtils.GetLanguageText(GL_Line);
            }
        }

        private string ListItem_Default
        {
            get
            {
                return LanguageUtils.GetLanguageText(GL_Default);
            }
        }

        /// <summary>
        /// マスク名
        /// </summary>
        public string Name
        {
            // Builds the display name from Type and CountIndex; e.g. a Polygon with CountIndex 2
            // gives the Custom text followed by "2(Polygon)". Types other than Line, Polygon,
            // Ellipse and Image fall through to the Default text. Name raises no change
            // notification of its own.
            get
            {
                if (this.Type == (int)MaskType.Line)
                {
                    return ListItem_Line;
                }
                if (this.Type == (int)MaskType.Polygon)
                {
                    return ListItem_Custom + this.CountIndex.ToString() + "(Polygon)";
                }
                else if (this.Type == (int)MaskType.Ellipse)
                {
                    return ListItem_Custom + this.CountIndex.ToString() + "(Ellipse)";
                }
                else if (this.Type == (int)MaskType.Image)
                {
                    return ListItem_Image + this.CountIndex.ToString();
                }
                return ListItem_Default;
            }
        }
    }
}
