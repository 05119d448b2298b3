/*
 * Shows a camera capture on a zoomable canvas and rebuilds stored mask shapes (polygons, ellipses
 * and images) on top of it so they can be edited with drag thumbs. SetObjectId picks the capture
 * file and sizes the canvas and its surrounding grids from the camera resolution. ShowHistoryMask
 * empties the canvas and replays one history entry through LoadAddPolygon, LoadAddEllipse,
 * LoadAddImage and AddDefaultImage. Every loaded element is registered by guid in m_uiDictionary,
 * and polygon vertices go into m_anchorPoints; both collections are emptied by ClearCanvasModel
 * and ShowHistoryMask. m_Canvas is not assigned in the constructor, so it must refer to a canvas
 * before any of these methods run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using Wpf.Ui.Mvvm.Contracts;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// Interaction logic for SimContentsMaskingAdjustFloatingWindow.xaml
    /// </summary>
    public partial class SimContentsMaskingAdjustFloatingWindow : Window
    {
        readonly IIAMainWindow _mainWindow;

        private Services.IWindowsFocusService _windowsFocusService;

        /// <summary>
        /// Set as the window's DataContext in the constructor, which also subscribes its ShowChange
        /// event; SetObjectId and ShowCameraImage push the image path, sizes and scale into it.
        /// </summary>
        public SimContentsMaskingAdjustFloatingWindowViewModel m_ViewModel;

        public ZoomCanvas m_Canvas;

        public bool isAllEnable = false;

        public Image m_DefaultImage;

        private string _objectId = "";

        private double _opacityValue = 0.7;
        private bool m_IsInit = false;
        private bool m_IskeyboradMove = false;

        private Point m_CurrentPolygonPoint;

        /// <summary>
        /// Maps each loaded mask element's guid to its element. Dictionary.Add throws on a repeated
        /// or null guid, so one history entry cannot hold two elements with the same guid.
        /// </summary>
        private Dictionary<string, UIElement> m_uiDictionary = new Dictionary<string, UIElement>();

        private AnchorPoint m_BlendPoint = new() { Width = 10, Height = 10 };
        private Rectangle m_BlendBorder = new Rectangle();
        /// <summary>
        /// Starts at 1920x1080 and is overwritten only when SetObjectId finds the camera object;
        /// after a failed lookup the last known resolution stays in use.
        /// </summary>
        private Resolution _resolutionInfo = new Resolution { Width = 1920, Height = 1080 };
        private AnchorPoint m_BezierPoint1 = new() { IsBezierPoint = true, Width = 10, Height = 10 };
        private AnchorPoint m_BezierPoint2 = new() { IsBezierPoint = true, Width = 10, Height = 10 };
        private double m_BlendMaxHeight;
        private double m_BlendMaxWidth;
        private int m_polygonMaxCount = 20;
        private int m_polygonMinCount = 3;
        private FrameworkElement? m_currentSeletedUIelement;
        private Rectangle m_currentBorder = new Rectangle();
        private CubicBezierPolygon m_currentBezierBorder = new CubicBezierPolygon();
        private Line m_BezierLine1;
        private Line m_BezierLine2;
        private double m_borderThickness = 2;
        private System.Windows.Media.SolidColorBrush m_BorderColorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x03, 0xa5, 0xd9)); // #03a5d9
        /// <summary>
        /// Fill for ordinary masks; inverted masks use the white brush below instead, and gradated
        /// masks replace it with a generated bitmap brush.
        /// </summary>
        private System.Windows.Media.SolidColorBrush m_FillColorBrush = System.Windows.Media.Brushes.Black;
        private System.Windows.Media.SolidColorBrush m_InvertColorBrush = System.Windows.Media.Brushes.White;
        /// <summary>
        /// Holds the vertex anchors of every loaded polygon, told apart only by their Tag, which is
        /// the owning shape's guid.
        /// </summary>
        private List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();
        private AnchorPoint m_currentAnchorPoint;
        private Image m_currentImage;
        /// <summary>
        /// Reassigned by every LoadAddPolygon call, so it refers only to the most recently loaded
        /// polygon; m_currentellipse behaves the same way for ellipses.
        /// </summary>
        private CubicBezierPolygon m_currentpolygon;
        private Ellipse m_currentellipse;

        public SimContentsMaskingAdjustFloatingWindow(SimContentsMaskingAdjustFloatingWindowViewModel vm, Services.IWindowsFocusService windowsFocusService)
        {
            // The cast throws if the registered navigation window is not an IIAMainWindow.
            var navwindow = (IIAMainWindow)App.GetService<INavigationWindow>()!;

            _mainWindow = navwindow;

            _windowsFocusService = windowsFocusService;

            m_ViewModel = vm;

            this.DataContext = m_ViewModel;
            m_ViewModel.ShowChange += Vm_ShowChange;

            this.SizeChanged += Window_SizeChanged;
            this.LocationChanged += Window_LocationChanged;
            InitializeComponent();

            // Read after InitializeComponent because cameraImage is an element created from the
            // XAML by that call.
            m_DefaultImage = cameraImage;
        }

        /// <summary>
        /// 設定マスキングウィンドウ表示
        /// </summary>
        /// <param name="objectId"></param>
        public void SetObjectId(string objectId, string cameraId, bool blnIsMaskTrigger = true)
        {
            // The object id is kept for ShowHistoryMask and ShowCameraImage, which look the mask
            // data up again by it.
            _objectId = objectId;

            CameraObject masterObject = IIAController.Controller.MasterDataManager.Default.GetObject(cameraId) as CameraObject;

            var workspacePath = System.IO.Path.Combine(ProjectManager.GetInstance().GetWorkspace(), objectId);
            string filePath = string.Empty;
            // The trigger flag chooses between the masking capture and the black-level capture,
            // both stored in the object's workspace folder.
            if (blnIsMaskTrigger)
            {
                filePath = System.IO.Path.Combine(workspacePath, "masking_capture.png");
            }
            else
            {
                filePath = System.IO.Path.Combine(workspacePath, "blackLevel_capture.png");
            }

            // Clearing first makes the following assignment differ from the current value even
            // when the path is the same as before.
            m_ViewModel.ImagePath = "";

            m_ViewModel.ImagePath = filePath;

            if (masterObject != null)
            {
                _resolutionInfo.Width = masterObject.SettingInfo.ImageWidth;
                _resolutionInfo.Height = masterObject.SettingInfo.ImageHeight;
            }
            else
            {
                // Throwing and catching here only records the missing camera in the log; the
                // method carries on with the resolution held in _resolutionInfo.
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                }
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e);
                }
            }

            //画像解像度の表示サイズ
            m_ViewModel.ImageWidth = _resolutionInfo.Width;
            m_ViewModel.ImageHeight = _resolutionInfo.Height;
            double marginValue;
            // Either dimension at or above full HD gives the larger margin. Example: 1920x1080
            // gives 400, so the grids become 2720x1880; 1280x720 gives 200 and 1680x1120; 1920x720
            // still gives 400.
            if (_resolutionInfo.Width >= 1920 || _resolutionInfo.Height >= 1080)
            {
                marginValue = 400;
            }
            else
            {
                marginValue = 200;
            }

            gridViewbox.Width = _resolutionInfo.Width + marginValue * 2;
            gridViewbox.Height = _resolutionInfo.Height + marginValue * 2;
            gridContainer.Width = _resolutionInfo.Width + marginValue * 2;
            gridContainer.Height = _resolutionInfo.Height + marginValue * 2;
            gridContainerBorder.Width = _resolutionInfo.Width + marginValue * 2;
            gridContainerBorder.Height = _resolutionInfo.Height + marginValue * 2;
            // The canvas itself matches the image resolution and sits inside the larger grids,
            // offset by the margin on all four sides.
            _canvas.Width = _resolutionInfo.Width;
            _canvas.Height = _resolutionInfo.Height;
            _canvas.Margin = new Thickness(marginValue);
            //画像解像度の表示サイズ
            m_ViewModel.ImageWidth = _canvas.Width;
            m_ViewModel.ImageHeight = _canvas.Height;

            // The scale comes from the project's camera UI settings, and ResetScale runs only
            // after every size and the scale have been set.
            m_ViewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;

            ResetScale();
        }

        public void ClearCanvasModel()
        {
            // Removes each polygon anchor thumb and each registered element from the canvas, then
            // swaps in new empty collections instead of clearing the old ones.
            foreach (var point in m_anchorPoints)
            {
                m_Canvas.Children.Remove(point.Thumb);
            }

            m_anchorPoints = new List<AnchorPoint>();

            foreach (var ui in m_uiDictionary)
            {
                m_Canvas.Children.Remove(ui.Value);
            }
            m_uiDictionary = new Dictionary<string, UIElement>();

            // Selection and blend decorations are hidden rather than removed, so they stay on the
            // canvas for later reuse.
            SetBezierLineVisibility(false);

            m_currentBorder.Visibility = Visibility.Collapsed;
            m_currentBezierBorder.Visibility = Visibility.Collapsed;
            m_BlendBorder.Visibility = Visibility.Collapsed;
            m_BlendPoint.IsVisibility = false;
            m_currentSeletedUIelement = null;
        }

        /// <summary>
        /// 最終または過去の履歴
        /// </summary>
        /// <param name="historyIndex"></param>
        public void ShowHistoryMask(int historyIndex)
        {
            // Repeats the teardown of ClearCanvasModel, except that the current selection
            // reference is left unchanged.
            foreach (var point in m_anchorPoints)
            {
                m_Canvas.Children.Remove(point.Thumb);
            }

            m_anchorPoints = new List<AnchorPoint>();

            foreach (var ui in m_uiDictionary)
            {
                m_Canvas.Children.Remove(ui.Value);
            }
            m_uiDictionary = new Dictionary<string, UIElement>();

            SetBezierLineVisibility(false);

            m_currentBezierBorder.Visibility = Visibility.Collapsed;
            m_currentBorder.Visibility = Visibility.Collapsed;
            m_BlendBorder.Visibility = Visibility.Collapsed;
            m_BlendPoint.IsVisibility = false;

            // When the content object is not found, the error is logged and the method returns
            // with the canvas already emptied.
            var contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ContentsOutlineSimObject;
            if (contentArea == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                }
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e);
                    return;
                }
            }

            // The workspace path is joined with a backslash; the Default image appends its stored
            // filepath to it directly, while image masks use only the file name.
            var filrpath = $"{ProjectManager.GetInstance().GetWorkspace()}\\{_objectId}";
            // Only the first camera layout entry is used. historyIndex chooses which history entry
            // is rebuilt.
            if (contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory.Count != 0)
            {
                var maskData = contentArea.CamLayoutInfo.CamLayoutList[0].MaskingHistory[historyIndex].MaskAdjustData;
                if (maskData != null)
                {
                    // Elements are added in list order; their stacking comes from each stored
                    // zIndex, not from that order. Entries whose type is not 1, 2 or 3 and whose
                    // guid is not Default are ignored.
                    foreach (var data in maskData.MaskList)
                    {
                        // Defaultはカメラ画像
                        if ("Default".Equals(data.guid))
                        {
                            BitmapImage bmImgDefault = new();
                            if (File.Exists(filrpath + data.filepath))
                            {
                                // The whole file is read into memory and decoded during EndInit
                                // under OnLoad caching, so the stream can be disposed at once and
                                // the file is not held open.
                                bmImgDefault.BeginInit();
                                bmImgDefault.CacheOption = BitmapCacheOption.OnLoad;
                                using (var stream = new MemoryStream(File.ReadAllBytes(filrpath + data.filepath)))
                                {
                                    bmImgDefault.StreamSource = stream;
                                    bmImgDefault.EndInit();
                                    bmImgDefault.Freeze();// 参照から独立する
                                }
                                AddDefaultImage(bmImgDefault, data.guid, data.zIndex, data.isEnable);
                            }
                        }
                        // 多角形
                        else if (data.type == 1)
                        {
                            LoadAddPolygon(data.isEnable, data.guid, data.zIndex, data.isInvert, data.isGradation, data.gradationValue, data.PointCollection, data.ContrlPointCollection, data.left, data.top);
                        }
                        // 楕円
                        else if (data.type == 2)
                        {
                            LoadAddEllipse(data.isEnable, data.guid, data.zIndex, data.isInvert, data.isGradation, data.gradationValue, data.width, data.height, data.left, data.top);
                        }
                        // 画像
                        else if (data.type == 3)
                        {
                            // Only the stored file name is kept, so image masks are always looked
                            // up inside the current object's workspace folder.
                            var filepath = filrpath + "\\" + System.IO.Path.GetFileName(data.filepath);
                            LoadAddImage(data.isEnable, filepath, data.guid, data.zIndex, data.isInvert, data.width, data.height, data.left, data.top);
                        }
                    }
                }
            }
        }

        public void LoadAddPolygon(bool isEnable, string? guid, int zindex, bool isInvert, bool isGradation, Double gradation, ObservableCollection<System.Drawing.Point> pointCollection, ObservableCollection<System.Drawing.Point> contrlPointCollection, double outputleft, double outputtop)
        {
            // Stored points are System.Drawing integers and are converted to WPF points; the
            // control point list holds two entries per vertex.
            m_currentpolygon = new CubicBezierPolygon()
            {
                Fill = m_FillColorBrush,
            };

            ObservableCollection<System.Windows.Point> pc = new ();
            foreach (var point in pointCollection)
            {
                pc.Add(new System.Windows.Point(point.X, point.Y));
            }

            ObservableCollection<System.Windows.Point> cpc = new();
            foreach (var point in contrlPointCollection)
            {
                cpc.Add(new System.Windows.Point(point.X, point.Y));
            }

            m_currentpolygon.PointCollection = pc;
            m_currentpolygon.ContrlPointCollection = cpc;

            // Inversion takes precedence over gradation. The polygon accepts a gradation in (0,
            // 1], whereas LoadAddEllipse requires (0, 1), so a value of exactly 1 is blended here
            // but not for ellipses.
            if (isInvert)
            {
                m_currentpolygon.Fill = m_InvertColorBrush;
            }
            else if (isGradation && gradation <= 1 && gradation > 0)
            {
                m_currentpolygon.Refresh(true);

                // The bounding width and height are truncated to int to size an ARGB bitmap. The
                // OpenCV helper writes the blended mask straight into the locked pixel buffer
                // through Scan0 and the stride, and the bitmap is unlocked before it is turned
                // into the image brush.
                var (width, height, offsetPoint, drawingPointCollection) = m_currentpolygon.GetboundRectWidthHeight();

                var boundRectangleWidth = (int)width;
                var boundRectangleHeight = (int)height;

                using (var bgraBitmap = new System.Drawing.Bitmap(boundRectangleWidth, boundRectangleHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                {
                    try
                    {
                        var bgraData = bgraBitmap.LockBits(new System.Drawing.Rectangle(0, 0, bgraBitmap.Width, bgraBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        var bgraStride = bgraData.Stride;

                        OpencvUtilController opencvUtil = new OpencvUtilController();

                        opencvUtil.PolygonMaskBlend(bgraData.Scan0, boundRectangleWidth, boundRectangleHeight, bgraStride, drawingPointCollection, gradation);

                        bgraBitmap.UnlockBits(bgraData);

                        m_currentpolygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bgraBitmap));
                    }
                    catch
                    {
                        //ちらつき防止
                    }

                }
            }

            // The guid in Tag links the shape to its anchors and to its dictionary entry.
            m_currentpolygon.Tag = guid;
            m_currentpolygon.Opacity = 0.7;
            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            //UIデザインから座標を取得する
            this.m_Canvas.Children.Add(m_currentpolygon);
            Panel.SetZIndex(m_currentpolygon, zindex);
            Canvas.SetLeft(m_currentpolygon, outputleft);
            Canvas.SetTop(m_currentpolygon, outputtop);
            // Polygon points are relative to the shape's origin, so each anchor sits at left or
            // top plus the point. Example: left 100, top 100 and point (50, 20) give an anchor at
            // (150, 120).
            var locationLeft = Canvas.GetLeft(m_currentpolygon);
            var locationTop = Canvas.GetTop(m_currentpolygon);

            for (int i = 0; i < m_currentpolygon.PointCollection.Count; i++)
            {
                var anchorPoint = new AnchorPoint(locationLeft + m_currentpolygon.PointCollection[i].X, locationTop + m_currentpolygon.PointCollection[i].Y, AnchorPointType.None, guid, zindex);
                this.m_anchorPoints.Add(anchorPoint);
            }

            // Indexing this list together with PointCollection assumes the anchors just added are
            // the only ones carrying this guid, in vertex order.
            var list = this.m_anchorPoints.Where(c => c.Tag == guid).ToList();

            for (int i = 0; i < list.Count; i++)
            {
                var thumb = list[i].Draw();
                // Thumbs are created hidden, so a loaded polygon shows no handles at first.
                thumb.Visibility = Visibility.Hidden;
                thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                AddContentMenu(thumb);
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;

                //辺ベジエ判断
                if (i == 0)
                {
                    if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[0] ||
                         m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[2 * list.Count - 1])
                    {
                        list[i].IsEnableBezier = true;
                    }
                }
                else
                {
                    if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[2 * i] ||
                               m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[2 * i - 1])
                    {
                        list[i].IsEnableBezier = true;
                    }
                }

                this.m_Canvas.Children.Add(thumb);
            }

            // Disabled masks are still added, anchored and registered, only collapsed, so they can
            // be shown again later.
            if (!isEnable)
            {
                m_currentpolygon.Visibility = Visibility.Collapsed;
            }

            this.m_uiDictionary.Add(guid, m_currentpolygon);
            ResetScale();
        }

        /// <summary>
        /// The default size and position apply only when the caller leaves those arguments out.
        /// </summary>
        public void LoadAddEllipse(bool isEnable, string? guid, int zindex, bool isInvert, bool isGradation, Double gradation, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {
            m_currentellipse = new Ellipse
            {
                Fill = m_FillColorBrush,
                Width = width,
                Height = height
            };

            if (isInvert)
            {
                m_currentellipse.Fill = m_InvertColorBrush;
            }
            else if (isGradation && gradation < 1 && gradation > 0)
            {
                // The blend bitmap uses the ellipse's truncated size. If any step in the try block
                // fails, the fill stays the plain or inverted brush chosen above.
                var der = (int)width;
                var derh = (int)height;
                using (var bgraBitmap = new System.Drawing.Bitmap(der, derh, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                {
                    try
                    {
                        var bgraData = bgraBitmap.LockBits(new System.Drawing.Rectangle(0, 0, bgraBitmap.Width, bgraBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        var bgraStride = bgraData.Stride;

                        OpencvUtilController opencvUtil = new OpencvUtilController();

                        opencvUtil.EllipseMaskBlend(bgraData.Scan0, der, derh, bgraStride, gradation);

                        bgraBitmap.UnlockBits(bgraData);

                        m_currentellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bgraBitmap));
                    }
                    catch
                    {
                        //ちらつき防止
                    }

                }

            }

            m_currentellipse.Tag = guid;
            m_currentellipse.Opacity = 0.7;
            m_currentellipse.MouseLeftButtonDown += Shape_MouseLeftButtonDown;

            this.m_Canvas.Children.Add(m_currentellipse);
            Panel.SetZIndex(m_currentellipse, zindex);
            Canvas.SetLeft(m_currentellipse, locationLeft);
            Canvas.SetTop(m_currentellipse, locationTop);
            // The ellipse gets its handles from AddEllipseThumb instead of vertex anchors, and the
            // thumbs are added after the shape is positioned.
            this.AddEllipseThumb(m_currentellipse, guid, zindex);
            if (!isEnable)
            {
                m_currentellipse.Visibility = Visibility.Collapsed;
            }

            this.m_uiDictionary.Add(guid, m_currentellipse);
        }

        public void LoadAddImage(bool isEnable, string filename, string? guid, int zindex, bool isInvert, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {
            // Stretch.Fill makes the bitmap fill the stored width and height, whatever the image's
            // own size.
            Image _canvasImage = new Image();
            _canvasImage.Stretch = Stretch.Fill;
            BitmapImage bm = new();
            // When the file is missing, the BitmapImage is never initialised, and the element is
            // still created and registered.
            if (File.Exists(filename))
            {
                bm.BeginInit();
                bm.CacheOption = BitmapCacheOption.OnLoad;
                using (var stream = new MemoryStream(File.ReadAllBytes(filename)))
                {
                    bm.StreamSource = stream;
                    bm.EndInit();
                    bm.Freeze(); // 参照から独立する
                }
            }

            _canvasImage.Source = bm;

            if (isInvert)
            {
                _canvasImage.Source = InvertIMG((BitmapSource)_canvasImage.Source);
            }
            _canvasImage.Width = width;
            _canvasImage.Height = height;
            _canvasImage.MouseLeftButtonDown += Shape_MouseLeftButtonDown;

            _canvasImage.Tag = guid;
            _canvasImage.Opacity = 0.7;
            this.m_Canvas.Children.Add(_canvasImage);
            Panel.SetZIndex(_canvasImage, zindex);
            Canvas.SetLeft(_canvasImage, locationLeft);
            Canvas.SetTop(_canvasImage, locationTop);
            // The Default camera image gets no resize or move thumbs; every other image mask does.
            if (!guid.Equals("Default"))
            {
                this.AddImageThumb(_canvasImage, guid);
            }
            if (!isEnable)
            {
                _canvasImage.Visibility = Visibility.Collapsed;
            }

            this.m_uiDictionary.Add(guid, _canvasImage);
            ResetScale();
        }

        #region カメラ画像取得
        public void ShowCameraImage(string cameraId)
        {
            // Set inside the first delegate and read by the second; when validation fails it stays
            // empty, so the view model then receives an empty path.
            var imagePath = "";
            // The first delegate checks both objects, prepares the folder and captures an image
            // while the progress dialog is shown; the second delegate pushes the resulting path
            // into the view model.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                var contentArea = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ContentsOutlineSimObject;
                var masterObject = IIAController.Controller.MasterDataManager.Default.GetObject(cameraId) as CameraObject;
                try
                {
                    if (contentArea == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                    }
                    if (masterObject == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                    }
                }
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e);
                    return;

                }
                var workspacePath = System.IO.Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentArea.ObjId);

                // The workspace folder is created when it is missing, so the capture always has a
                // place to write.
                if (!Directory.Exists(workspacePath))
                {
                    Directory.CreateDirectory(workspacePath);
                }

                // This is the same file name that SetObjectId loads when its trigger flag is true.
                imagePath = System.IO.Path.Combine(workspacePath, "masking_capture.png");

                AutoGeoBlendService agService = new AutoGeoBlendService();

                agService.DoCameraCapture(contentArea.ObjId, masterObject, 1, contentArea.PjLayoutInfo.PjLayoutNumH, 1, contentArea.PjLayoutInfo.PjLayoutNumV, imagePath);
            },
            () =>
            {
                // Clearing and then setting the path again makes the new capture reach the view
                // model even when the path has not changed.
                m_ViewModel.ImagePath = "";

                m_ViewModel.ImagePath = imagePath;
                return;
            },
            "",
            "",
            false,
            "",
            null);
            #endregion
        }
    }
}
