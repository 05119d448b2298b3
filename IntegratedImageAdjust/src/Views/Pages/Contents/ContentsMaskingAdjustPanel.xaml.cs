/*
 * Shows a captured camera image on a zoomable canvas sized to the camera resolution, and rebuilds
 * saved mask shapes (polygons, ellipses, images and a "Default" base image) on top of it.
 * SetObjectId has to run first: it stores the object id, picks the capture file, and sizes the
 * grid containers and canvas with a margin around the image. ShowHistoryMask clears the canvas of
 * anchor thumbs and mask elements, then reads one history entry of the object's first camera
 * layout and calls the matching Load/Add method for each mask. Those loaders share m_Canvas,
 * m_anchorPoints and m_uiDictionary, which are keyed or tagged by each mask's guid. Gradation
 * masks are drawn into a pixel buffer by OpencvUtilController and used as an ImageBrush, and
 * ShowCameraImage captures a fresh image behind a progress dialog.
 */
#region Usings

using IIAController.Controller;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using SystemColors = System.Windows.SystemColors;
using UserControl = System.Windows.Controls.UserControl;
using Path = System.IO.Path;

#endregion

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// ContentsMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentsMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        public ContentsMaskingAdjustViewModel.ContentsMaskingAdjustPanelViewModel m_ViewModel = new ContentsMaskingAdjustViewModel.ContentsMaskingAdjustPanelViewModel();

        /// <summary>
        /// Empty until SetObjectId runs. It forms the workspace folder "{workspace}\{objectId}" and
        /// is the key for looking up the content object in ShowHistoryMask.
        /// </summary>
        private string _objectId = "";                          //コンテンツオブジェクトID

        /// <summary>
        /// Maps each mask guid to its canvas element. Dictionary.Add throws on a duplicate guid, so
        /// loading a guid twice without ShowHistoryMask first replacing this dictionary fails.
        /// </summary>
        private Dictionary<string, UIElement> m_uiDictionary = new Dictionary<string, UIElement>();

        /// <summary>
        /// ShowHistoryMask hides this anchor and the blend border below it.
        /// </summary>
        private AnchorPoint m_BlendPoint = new AnchorPoint() { Width = 10, Height = 10 };    //ブレンド範囲アンカー
        private Rectangle m_BlendBorder = new Rectangle();                      //ブレンド枠線

        /// <summary>
        /// Keeps 1920x1080 when the camera lookup in SetObjectId returns null.
        /// </summary>
        private Resolution _resolutionInfo = new Resolution() { Width = 1920, Height = 1080 };       //解像度情報


        /// <summary>
        /// Both this field and the canvas field are bound to XAML-named elements in the
        /// constructor.
        /// </summary>
        public System.Windows.Controls.Image m_DefaultImage;

        public LorviZa.Controls.ZoomCanvas m_Canvas;

        private bool m_IsInit = false;
        private bool m_IskeyboradMove;
        private double _opacityValue = 0.7;
        private Point m_CurrentPolygonPoint;

        // ブレンド範囲の実際サイズを保存(Max Blend Height/Max Blend Width)
        private double m_BlendMaxHeight;
        private double m_BlendMaxWidth;

        public bool isAllEnable = false;
        private FrameworkElement? m_currentSeletedUIelement;
        private Line m_BezierLine1 = new Line();
        private Line m_BezierLine2 = new Line();
        private AnchorPoint m_BezierPoint1 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        private AnchorPoint m_BezierPoint2 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        private AnchorPoint? m_currentAnchorPoint;
        private int m_polygonMaxCount = 20;
        private int m_polygonMinCount = 3;
        /// <summary>
        /// Each LoadAddPolygon call replaces this field, so it holds the most recently loaded
        /// polygon, and GetCurrentpolygon returns that polygon.
        /// </summary>
        private LorviZa.Controls.CubicBezierPolygon m_currentpolygon = new CubicBezierPolygon();       //描画中ポリゴン
        private Rectangle m_currentBorder = new Rectangle();                    //描画中の枠線
        private LorviZa.Controls.CubicBezierPolygon m_currentBezierBorder = new LorviZa.Controls.CubicBezierPolygon();       //描画中BEZIER枠線
        private double m_borderThickness = 2;
        private System.Windows.Media.SolidColorBrush m_BorderColorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(3, 165, 217));
        /// <summary>
        /// Normal masks are filled black and inverted masks white. A gradation mask's fill is
        /// replaced with an ImageBrush.
        /// </summary>
        private SolidColorBrush m_FillColorBrush = Brushes.Black;
        private SolidColorBrush m_InvertColorBrush = Brushes.White;
        private Image m_currentImage;
        private Ellipse m_currentellipse;
        /// <summary>
        /// Holds anchor points for every polygon together, each tagged with its owning mask guid.
        /// LoadAddPolygon filters by that tag to attach thumbs.
        /// </summary>
        private List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();//アンカー
        /// <summary>
        /// Set only by the constructor that takes a shape type; the parameterless constructor
        /// leaves the default value.
        /// </summary>
        CubicBezierPolygon.AddShapeUIType m_AddShapeUIType;

        /// <summary>
        /// ContentAreaPanelのコンストラクタ
        /// </summary>
        public ContentsMaskingAdjustPanel()
        {
            // The DataContext is set before InitializeComponent so the XAML bindings resolve
            // against m_ViewModel as they are created.
            DataContext = m_ViewModel;
            InitializeComponent();
            // The named elements exist only after InitializeComponent, so these assignments must
            // come after it.
            this.m_DefaultImage = this.cameraImage;
            this.m_Canvas = _canvas;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the DataContext and element fields are set
        /// before the shape type is stored.
        /// </summary>
        public ContentsMaskingAdjustPanel(LorviZa.Controls.CubicBezierPolygon.AddShapeUIType type) : this()
        {
            this.m_AddShapeUIType = type;
        }

        private byte MaskAlphaChannel = 170;

        /// <summary>
        /// blnIsMaskTrigger picks masking_capture.png (true) or blackLevel_capture.png (false) in
        /// the object's workspace folder. The camera's configured image size drives all of the
        /// layout sizes below.
        /// </summary>
        public void SetObjectId(string objectId, string cameraId, bool blnIsMaskTrigger = true)
        {
            _objectId = objectId;
            var cameraObject = (IIAController.Controller.MasterDataManager.Default.GetObject(cameraId)) as CameraObject;
            var workSpacePath = $@"{ProjectManager.GetInstance().GetWorkspace()}\{objectId}";
            var filename2 = string.Empty;
            if (blnIsMaskTrigger)
            {
                filename2 = $@"{workSpacePath}\masking_capture.png";
            }
            else
            {
                filename2 = $@"{workSpacePath}\blackLevel_capture.png";
            }
            // Clearing the path before setting it means a binding sees a change even when the new
            // path matches the old one.
            this.m_ViewModel.ImagePath = "";
            this.m_ViewModel.ImagePath = filename2;
            if (cameraObject != null)
            {
                // Setting解像度をセット
                _resolutionInfo.Width = cameraObject.SettingInfo.ImageWidth;
                _resolutionInfo.Height = cameraObject.SettingInfo.ImageHeight;
            }
            else
            {
                DebugInfo.LogError("cameraObject is null");
            }
            this.m_ViewModel.ImageWidth = _resolutionInfo.Width;
            this.m_ViewModel.ImageHeight = _resolutionInfo.Height;
            double margin;
            // Because the test uses OR, either dimension reaching full HD is enough. For example,
            // 1920x1080 gets margin 400 and a 2720x1880 container, and 1280x720 gets margin 200
            // and a 1680x1120 container.
            if (_resolutionInfo.Width >= 1920 || _resolutionInfo.Height >= 1080)
            {
                margin = 400;
            }
            else
            {
                margin = 200;
            }
            this.gridViewbox.Width = _resolutionInfo.Width + margin * 2;
            this.gridViewbox.Height = _resolutionInfo.Height + margin * 2;
            this.gridContainer.Width = _resolutionInfo.Width + margin * 2;
            this.gridContainer.Height = _resolutionInfo.Height + margin * 2;
            this.gridContainerBorder.Width = _resolutionInfo.Width + margin * 2;
            this.gridContainerBorder.Height = _resolutionInfo.Height + margin * 2;
            this._canvas.Width = _resolutionInfo.Width;
            this._canvas.Height = _resolutionInfo.Height;
            // The canvas stays at the exact image size, centred by the margin, so canvas
            // coordinates equal image pixel coordinates.
            this._canvas.Margin = new Thickness(margin);
            this.m_ViewModel.ImageWidth = this._canvas.Width;
            this.m_ViewModel.ImageHeight = this._canvas.Height;
            var ProjectDir = $@"{ProjectManager.GetInstance().GetWorkspace()}\{_objectId}";
            this.m_ViewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
            // Runs after the sizes and the stored Scale are set, so rescaling uses the new
            // dimensions.
            ResetScale();
        }


        /// <summary>
        /// Removes every existing thumb and mask element before loading, so repeated calls don't
        /// stack shapes. historyIndex is used without a range check.
        /// </summary>
        public void ShowHistoryMask(int historyIndex)
        {
            foreach (var anchorPoint in m_anchorPoints)
            {
                this.m_Canvas.Children.Remove(anchorPoint.Thumb);
            }
            m_anchorPoints = new List<AnchorPoint>();
            foreach (var uipair in m_uiDictionary)
            {
                this.m_Canvas.Children.Remove(uipair.Value);
            }
            m_uiDictionary = new Dictionary<string, UIElement>();
            SetBezierLineVisibility(false);
            this.m_currentBezierBorder.Visibility = Visibility.Hidden;
            this.m_currentBorder.Visibility = Visibility.Hidden;
            this.m_BlendBorder.Visibility = Visibility.Hidden;
            this.m_BlendPoint.IsVisibility = false;

            // Without a content object, the canvas is left cleared and nothing is loaded.
            var contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ContentsOutlineObject;
            if (contentArea == null)
            {
                DebugInfo.LogError("contentArea is null");
                return;
            }

            var ProjectDir = $@"{ProjectManager.GetInstance().GetWorkspace()}\{_objectId}";
            // Only the first camera layout is read. The entry shown is the one at the requested
            // history index.
            if (contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory.Count != 0)
            {
                var maskAdjustData = contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory[historyIndex].MaskAdjustData;
                if (maskAdjustData != null)
                {
                    foreach (var mask in maskAdjustData.MaskList)
                    {
                        // The guid "Default" marks the base image, and its filepath is appended
                        // directly to the project folder with no separator added.
                        if ("Default".Equals(mask.guid))
                        {
                            BitmapImage bi3 = new BitmapImage();
                            if (File.Exists($@"{ProjectDir}" + mask.filepath))
                            {
                                bi3.BeginInit();
                                // OnLoad together with an in-memory copy of the bytes lets the
                                // stream be disposed right after EndInit without locking the file.
                                // Freeze makes the bitmap read-only and shareable across threads.
                                bi3.CacheOption = BitmapCacheOption.OnLoad;
                                using (Stream ms = new MemoryStream(File.ReadAllBytes($@"{ProjectDir}" + mask.filepath)))
                                {
                                    bi3.StreamSource = ms;
                                    bi3.EndInit();
                                    bi3.Freeze();
                                }
                                AddDefaultImage(bi3, mask.guid, mask.zIndex, mask.isEnable);
                            }
                        }
                        else if (mask.type == (int)MaskAdjustShapeType.Polygon)
                        {
                            LoadAddPolygon(mask.isEnable, mask.guid, mask.zIndex, mask.isInvert, mask.isGradation, mask.gradationValue, mask.PointCollection, mask.ContrlPointCollection, mask.left, mask.top);
                        }
                        else if (mask.type == (int)MaskAdjustShapeType.Ellipse)
                        {
                            LoadAddEllipse(mask.isEnable, mask.guid, mask.zIndex, mask.isInvert, mask.isGradation, mask.gradationValue, mask.width, mask.height, mask.left, mask.top);
                        }
                        else if (mask.type == (int)MaskAdjustShapeType.Image)
                        {
                            // Only the file name of the stored path is kept, and the file is
                            // looked up in this object's project folder.
                            var filename = $@"{ProjectDir}" + $@"\" + Path.GetFileName(mask.filepath);
                            LoadAddImage(mask.isEnable, filename, mask.guid, mask.zIndex, mask.isInvert, mask.width, mask.height, mask.left, mask.top);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// ポリゴンマスクの読み込み・追加
        /// </summary>
        public void LoadAddPolygon(bool isEnable, string guid, int zindex, bool isInvert, bool isGradation, double gradation, ObservableCollection<System.Drawing.Point> pointCollection, ObservableCollection<System.Drawing.Point> contrlPointCollection, double outputleft, double outputtop)
        {
            // A new polygon is created for every call. The earlier one stays on the canvas and in
            // m_uiDictionary.
            m_currentpolygon = new CubicBezierPolygon();
            m_currentpolygon.Fill = m_FillColorBrush;
            // The stored points are System.Drawing.Point (integers) and are copied into WPF points
            // for the polygon.
            ObservableCollection<System.Windows.Point> pointCollection2 = new ObservableCollection<System.Windows.Point>();
            foreach (var point in pointCollection)
            {
                pointCollection2.Add(new System.Windows.Point(point.X, point.Y));
            }
            ObservableCollection<System.Windows.Point> contrlPointCollection2 = new ObservableCollection<System.Windows.Point>();
            foreach (var point in contrlPointCollection)
            {
                contrlPointCollection2.Add(new System.Windows.Point(point.X, point.Y));
            }
            m_currentpolygon.PointCollection = pointCollection2;
            m_currentpolygon.ContrlPointCollection = contrlPointCollection2;
            if (isInvert)
            {
                m_currentpolygon.Fill = m_InvertColorBrush;
            }
            else
            {
                // Gradation applies only for values in (0, 1]. Zero, negative or larger values
                // keep the solid black fill. Inverted masks never get a gradient.
                if (isGradation && gradation <= 1.0 && gradation > 0)
                {
                    // Refresh runs before measuring, so the bounding size reflects the points just
                    // assigned.
                    m_currentpolygon.Refresh(true);

                    var boundrectInfo = m_currentpolygon.GetboundRectWidthHeight();
                    // The bounds are truncated to int. A zero-sized result makes the Bitmap
                    // constructor throw, which the catch below swallows, leaving the black fill.
                    int boundrectWidth = (int)boundrectInfo.width;// (长度：) right rx
                    int boundrectHeight = (int)boundrectInfo.height;// (宽度：) bottom ry

                    //ここはブレンドのPointCollectionの平行移動する（外接矩形のleft topを(0,0)とする)
                    var maskLocalPointCollection = boundrectInfo.drawingPointCollection;

                    System.Drawing.Bitmap bmp = null;
                    try
                    {
                        bmp = new System.Drawing.Bitmap(boundrectWidth, boundrectHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        System.Drawing.Imaging.BitmapData bmpdata = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        int stride = bmpdata.Stride;

                        // Writes the blended mask straight into the locked 32bpp ARGB buffer, so
                        // it needs the real stride, which can exceed width*4.
                        new OpencvUtilController().PolygonMaskBlend(bmpdata.Scan0, boundrectWidth, boundrectHeight, stride, maskLocalPointCollection, gradation);

                        // The bits are unlocked before conversion so the bitmap is readable. The
                        // finally block disposes the bitmap after its content has been turned into
                        // the brush source.
                        bmp.UnlockBits(bmpdata);

                        m_currentpolygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bmp));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (bmp != null)
                        {
                            bmp.Dispose();
                            bmp = null;
                        }
                    }
                }
            }
            // The guid in Tag ties the shape to its anchors and its dictionary entry.
            // Shape_MouseLeftButtonDown receives the shape as sender.
            m_currentpolygon.Tag = guid;
            m_currentpolygon.Opacity = 0.7;
            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentpolygon);
            Panel.SetZIndex(m_currentpolygon, zindex);
            // The saved left/top position the polygon, and its points are relative to that offset.
            Canvas.SetLeft(m_currentpolygon, outputleft);
            Canvas.SetTop(m_currentpolygon, outputtop);
            var left = Canvas.GetLeft(m_currentpolygon);
            var top = Canvas.GetTop(m_currentpolygon);
            //AddDefaultMaskPoint
            for (int i = 0; i < m_currentpolygon.PointCollection.Count; i++)
            {
                // Anchors use canvas coordinates: with left 100, top 50 and point (20,30), the
                // anchor sits at (120,80).
                var cvsDraw = new AnchorPoint(left + m_currentpolygon.PointCollection[i].X, top + m_currentpolygon.PointCollection[i].Y, AnchorPointType.None, guid, zindex, "");
                m_anchorPoints.Add(cvsDraw);
            }

            var target = m_anchorPoints.Where(c => c.Tag == guid).ToList();
            for (int i = 0; i < target.Count; i++)
            {
                var thumb = target[i].Draw();
                thumb.Visibility = Visibility.Visible;
                thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                AddContentMenu(thumb);
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                // ContrlPointCollection holds two control points per vertex. Vertex i uses indices
                // 2i-1 and 2i, and vertex 0 wraps to index 0 and the last index 2n-1. With 4
                // vertices, vertex 0 checks 0 and 7, and vertex 2 checks 3 and 4. If either
                // control point differs from its vertex, that anchor is marked as a Bezier corner.
                if (i == 0)
                {
                    //最初の配列==最後の配列
                    if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[0] ||
                        m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[target.Count * 2 - 1])
                    {
                        target[i].IsEnableBezier = true;
                    }
                }
                else if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[2 * i] ||
                         m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[2 * i - 1])
                {
                    target[i].IsEnableBezier = true;
                }

                m_Canvas.Children.Add(thumb);
            }
            // A disabled mask is still loaded and registered but hidden. Its thumbs were already
            // made visible above.
            if (isEnable == false)
            {
                this.m_currentpolygon.Visibility = Visibility.Hidden;
            }
            // This throws if the guid is already registered.
            m_uiDictionary.Add(guid, m_currentpolygon);
            ResetScale();
        }

        /// <summary>
        /// 楕円マスクの読み込み・追加
        /// </summary>
        public void LoadAddEllipse(bool isEnable, string guid, int zindex, bool isInvert, bool isGradation, double gradation, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {
            m_currentellipse = new Ellipse();
            m_currentellipse.Fill = m_FillColorBrush;
            m_currentellipse.Width = width;
            m_currentellipse.Height = height;

            if (isInvert)
            {
                m_currentellipse.Fill = m_InvertColorBrush;
            }
            else
            {
                // Unlike polygons, the range here is open at 1.0, so a gradation of exactly 1.0
                // keeps the solid fill on an ellipse.
                if (isGradation && gradation < 1.0 && gradation > 0)
                {
                    // The blend bitmap matches the ellipse's width and height truncated to int, so
                    // the ImageBrush covers the whole shape.
                    var boundrectWidth = (int)width;
                    var boundrectHeight = (int)height;

                    System.Drawing.Bitmap? bitmap = null;
                    try
                    {
                        bitmap = new System.Drawing.Bitmap(boundrectWidth, boundrectHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        System.Drawing.Imaging.BitmapData bmpdata = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        int stride = bmpdata.Stride;

                        new OpencvUtilController().EllipseMaskBlend(bmpdata.Scan0, boundrectWidth, boundrectHeight, stride, gradation);

                        bitmap.UnlockBits(bmpdata);

                        m_currentellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bitmap));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (bitmap != null)
                        {
                            bitmap.Dispose();
                            bitmap = null;
                        }
                    }
                }
            }
            m_currentellipse.Tag = guid;
            m_currentellipse.Opacity = 0.7;

            m_currentellipse.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentellipse);
            Panel.SetZIndex(m_currentellipse, zindex);
            Canvas.SetLeft(m_currentellipse, locationLeft);
            Canvas.SetTop(m_currentellipse, locationTop);
            var left = Canvas.GetLeft(m_currentellipse);
            var top = Canvas.GetTop(m_currentellipse);
            // Thumbs are added after the ellipse is on the canvas at its final position.
            AddEllipseThumb(m_currentellipse, guid, zindex);
            if (isEnable == false)
            {
                this.m_currentellipse.Visibility = Visibility.Hidden;
            }
            m_uiDictionary.Add(guid, m_currentellipse);
        }

        /// <summary>
        /// 画像マスクの読み込み・追加
        /// </summary>
        public void LoadAddImage(bool isEnable, string filename, string guid, int zindex, bool isInvert, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {
            Image image = new Image();
            image.Stretch = Stretch.Fill;
            BitmapImage bi3 = new BitmapImage();
            // When the file is missing, an uninitialised BitmapImage is still assigned as the
            // source.
            if (File.Exists(filename))
            {
                bi3.BeginInit();
                bi3.CacheOption = BitmapCacheOption.OnLoad;
                using (Stream ms = new MemoryStream(File.ReadAllBytes(filename)))
                {
                    bi3.StreamSource = ms;
                    bi3.EndInit();
                    bi3.Freeze();
                }
            }

            image.Source = bi3;
            if (isInvert)
            {
                // An inverted image mask replaces its source with the output of InvertIMG, whereas
                // shape masks switch to the white brush.
                image.Source = InvertIMG((System.Windows.Media.Imaging.BitmapSource)image.Source);
            }
            image.Width = width;
            image.Height = height;
            image.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            image.Tag = guid;
            image.Opacity = 0.7;
            m_Canvas.Children.Add(image);
            Panel.SetZIndex(image, zindex);
            Canvas.SetLeft(image, locationLeft);
            Canvas.SetTop(image, locationTop);
            // The "Default" base image gets no thumb, so it has no handle for moving or resizing.
            if (guid.Equals("Default") == false)
            {
                AddImageThumb(image, guid);
            }
            if (isEnable == false)
            {
                image.Visibility = Visibility.Hidden;
            }
            m_uiDictionary.Add(guid, image);
            ResetScale();
        }

        /// <summary>
        /// The first delegate captures the image and the second refreshes ImagePath. imagePath is
        /// shared through the closure, so if the capture delegate returns early on a missing camera
        /// or controller, the refresh sets an empty path.
        /// </summary>
        public void ShowCameraImage(string cameraId)
        {
            string imagePath = "";
            ProgressBarWindow.ShowDialog(null,
                () =>
                {
                    var cameraObject = (IIAController.Controller.MasterDataManager.Default.GetObject(cameraId)) as CameraObject;
                    var cameraController = (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraId)) as CameraController;
                    if (cameraObject == null)
                    {
                        DebugInfo.LogError("cameraObject is null");
                        return;
                    }
                    if (cameraController == null)
                    {
                        DebugInfo.LogError("cameraController is null");
                        return;
                    }

                    var workSpacepath = $@"{ProjectManager.GetInstance().GetWorkspace()}\{_objectId}";
                    // CreateDirectory does nothing when the folder already exists, so the capture
                    // target folder is always present.
                    Directory.CreateDirectory(workSpacepath);

                    imagePath = $@"{workSpacepath}\masking_capture.png";
                    // The exposure setting is switched before capturing. VHR devices get an extra
                    // 500 ms wait between the switch and the capture.
                    cameraController.SwitchExposureSetting(true);
                    if (cameraObject.CameraInfo.DeviceType == CameraTypes.VHR)
                    {
                        Thread.Sleep(500);
                    }
                    cameraController.Capture(imagePath);
                },
                () =>
                {
                    //更新
                    this.m_ViewModel.ImagePath = "";
                    this.m_ViewModel.ImagePath = imagePath;
                    return;
                });
        }

        /// <summary>
        /// Returns the polygon from the last LoadAddPolygon call, or the empty polygon created with
        /// the page if none has been loaded.
        /// </summary>
        public CubicBezierPolygon GetCurrentpolygon
        {
            get
            {
                return m_currentpolygon;
            }
        }
    }
}
