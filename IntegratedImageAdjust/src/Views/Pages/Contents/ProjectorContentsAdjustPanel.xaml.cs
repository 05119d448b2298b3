/*
 * Backs a WPF page that edits a mask shape on a zoomable canvas and changes a camera's image
 * orientation. On first load it builds shared overlay elements and wires their drag events: a
 * Bezier outline with a context menu, two Bezier handles with guide lines, and a blend thumb with
 * its rectangle. These stay hidden until a shape is selected. Edits finish by sending messenger
 * notifications: a gradation ratio, the shape key, or an upload request whose token depends on the
 * shape type passed at construction. Zoom controls change the view model's Scale, and overlay
 * sizes are divided by it. Rotation and flip buttons update the camera settings, push them to the
 * controller, recapture an image and clear detect-grid results.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Wpf.Ui.Controls;
using MenuItem = System.Windows.Controls.MenuItem;


namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// ProjectorContentsAdjustPanel.xaml interaction logic
    /// </summary>
    public partial class ProjectorContentsAdjustPanel : UiPage
    {
        private byte MaskAlphaChannel = 170;
        /// <summary>
        /// Created in the constructor and set as DataContext. Its Scale drives thumb sizes, stroke
        /// widths and scroll correction, and its menu strings give the context menu its first
        /// headers.
        /// </summary>
        public ProjectorContentsAdjustPanelViewModel m_ViewModel;
        public bool isAllEnable;
        public Image m_DefaultImage;

        /// <summary>
        /// The view model is assigned as DataContext before InitializeComponent, so bindings
        /// declared in the XAML find it as soon as the element tree is built.
        /// </summary>
        public ProjectorContentsAdjustPanel()
        {
            this.m_ViewModel = new ProjectorContentsAdjustPanelViewModel();
            DataContext = m_ViewModel;

            this.InitializeComponent();
        }

        /// <summary>
        /// The shape type chosen here decides which upload token UpdateMask sends. The
        /// parameterless constructor leaves it at the enum's default value.
        /// </summary>
        public ProjectorContentsAdjustPanel(CubicBezierPolygon.AddShapeUIType type) : this()
        {
            m_AddShapeUIType = type;
        }

        public void LoadAddPolygon(bool isEnable, string guid, int zindex,bool isInvert, bool isGradation, double gradation, ObservableCollection<System.Drawing.Point> pointCollection, ObservableCollection<System.Drawing.Point> contrlPointCollection, double outputleft, double outputtop)
        {
        }

        public void LoadAddEllipse(bool isEnable, string guid, int zindex, bool isInvert, bool isGradation, double gradation, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {
        }

        /// <summary>
        /// Returns the polygon being edited, which is null until one is assigned.
        /// </summary>
        public CubicBezierPolygon GetCurrentpolygon => m_currentpolygon;

        Point m_CurrentPolygonPoint;
        /// <summary>
        /// Guards the one-time overlay setup in UserControl_Loaded, because Loaded can fire again
        /// each time the page is re-attached to the visual tree.
        /// </summary>
        bool m_IsInit;
        /// <summary>
        /// When true, releasing an arrow key over the canvas starts a mask upload in
        /// m_Canvas_KeyUp.
        /// </summary>
        bool m_IskeyboradMove;
        /// <summary>
        /// Full-gradation bounds of the selected shape. They are the denominators of the gradation
        /// ratio (blend width / max width) and give the height-to-width ratio used while dragging
        /// the blend thumb.
        /// </summary>
        double m_BlendMaxHeight;
        double m_BlendMaxWidth;
        /// <summary>
        /// Thumb at the blend rectangle's top-left corner. Dragging it resizes the rectangle
        /// symmetrically about the shape's centre.
        /// </summary>
        AnchorPoint m_BlendPoint = new AnchorPoint() { Width = 10, Height = 10 };
        /// <summary>
        /// Outline showing the gradation extent. Hit testing is switched off in Loaded so that
        /// clicks pass through to the shape and thumbs beneath it.
        /// </summary>
        Rectangle m_BlendBorder = new Rectangle();

        Resolution _resolutionInfo = new Resolution() { Width = 1920, Height = 1080 };

        #region Bezier线相关
        /// <summary>
        /// The two control-point handles shown around the selected anchor, each joined to it by one
        /// of the guide lines below.
        /// </summary>
        AnchorPoint m_BezierPoint1 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        AnchorPoint m_BezierPoint2 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        Line m_BezierLine1;
        Line m_BezierLine2;
        #endregion

        string _objectId = "";
        double _opacityValue = 0.7;
        /// <summary>
        /// Anchor last picked by the user. Thumb_DisableBezier_Click needs it to be non-null and
        /// present in m_anchorPoints.
        /// </summary>
        AnchorPoint m_currentAnchorPoint;
        Image m_currentImage;
        Dictionary<string, UIElement> m_uiDictionary = new Dictionary<string, UIElement>();

        #region 多边形相关
        int m_polygonMaxCount = 20;
        int m_polygonMinCount = 3;
        Rectangle m_currentBorder = new Rectangle();
        /// <summary>
        /// Outline overlay drawn from the same point and control-point lists as m_currentpolygon.
        /// It carries the context menu and the mouse handlers attached in Loaded.
        /// </summary>
        CubicBezierPolygon m_currentBezierBorder = new CubicBezierPolygon();
        CubicBezierPolygon m_currentpolygon;
        double m_borderThickness = 2;
        SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(0x03, 0xA5, 0xD9));
        SolidColorBrush m_FillColorBrush = Brushes.Black;
        SolidColorBrush m_InvertColorBrush = Brushes.White;
        Ellipse m_currentellipse;
        CubicBezierPolygon.AddShapeUIType m_AddShapeUIType;
        /// <summary>
        /// Anchors of the shapes on the canvas. Filtering by Tag gives the anchors of one polygon,
        /// in the same order as its vertices.
        /// </summary>
        List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();
        #endregion

        /// <summary>
        /// 加载后进行附加UI的构建
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Handlers are subscribed only once. Running this block again on a later Loaded would
            // attach every handler a second time and double each drag and click response.
            if (!m_IsInit)
            {
                m_BlendBorder.IsHitTestVisible = false;
                // Tags start empty and are later set to the key of the shape the overlay belongs
                // to, for example in PolygonBlend.
                m_BlendBorder.Tag = string.Empty;
                m_BlendBorder.Fill = Brushes.Transparent;
                m_BlendBorder.StrokeThickness = m_borderThickness;
                m_BlendBorder.Stroke = m_BorderColorBrush;
                m_currentBorder.Tag = string.Empty;

                m_currentBezierBorder.Tag = string.Empty;
                m_currentBezierBorder.Stroke = m_BorderColorBrush;
                m_currentBezierBorder.StrokeThickness = m_borderThickness;
                // The outline's mouse handlers mark their events handled so that clicks and moves
                // on the outline do not reach the canvas underneath.
                m_currentBezierBorder.MouseLeftButtonDown += BezierBorder_MouseLeftButtonDown;
                m_currentBezierBorder.MouseRightButtonDown += BezierBorder_MouseRightButtonDown;
                m_currentBezierBorder.MouseMove += BezierBorder_MouseMove;
                m_currentBezierBorder.MouseUp += BezierBorder_MouseUp;

                AddContentMenu(m_currentBezierBorder);

                m_BlendPoint.Draw();
                m_BezierPoint1.Draw();
                m_BezierPoint2.Draw();

                m_BezierPoint1.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
                m_BezierPoint1.Thumb.MouseMove += BezierThumb_MouseMove;
                m_BezierPoint1.Thumb.DragDelta += BezierThumb_DragDelta;
                m_BezierPoint1.Thumb.DragCompleted += BezierThumb_DragCompleted;

                m_BezierPoint2.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
                m_BezierPoint2.Thumb.MouseMove += BezierThumb_MouseMove;
                m_BezierPoint2.Thumb.DragDelta += BezierThumb_DragDelta;
                m_BezierPoint2.Thumb.DragCompleted += BezierThumb_DragCompleted;

                // The blend thumb shares the hand-cursor handler with the Bezier handles but has
                // its own press, drag and completion logic.
                m_BlendPoint.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                m_BlendPoint.Thumb.MouseMove += BezierThumb_MouseMove;
                m_BlendPoint.Thumb.DragDelta += BlendThumb_DragDelta;
                m_BlendPoint.Thumb.DragCompleted += BlendThumb_DragCompleted;

                m_BezierLine1 = new Line() { StrokeThickness = m_borderThickness, Stroke = m_BorderColorBrush };
                m_BezierLine2 = new Line() { StrokeThickness = m_borderThickness, Stroke = m_BorderColorBrush };

                // All overlay parts start hidden and become visible only when a shape's blend or
                // Bezier editing is shown.
                m_BlendPoint.IsVisibility = false;
                m_currentBorder.Visibility = Visibility.Hidden;
                m_BlendBorder.Visibility = Visibility.Hidden;

                m_BezierPoint1.IsVisibility = false;
                m_BezierPoint2.IsVisibility = false;
                m_BezierLine1.Visibility = Visibility.Hidden;
                m_BezierLine2.Visibility = Visibility.Hidden;

                m_IsInit = true;
                // Brings the new overlay strokes in line with the current Scale right after they
                // are created.
                ResetScale();
            }

            // Scale is re-read from the shared camera UI info on every load, not only the first.
            this.m_ViewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
        }

        /// <summary>
        /// Posts the upload to the UI dispatcher, so it can be called from the pool task started in
        /// m_Canvas_KeyUp. ContentsMask shapes send one token and every other shape type sends the
        /// black-level token. The payload is empty, so receivers act on the token alone.
        /// </summary>
        private void UpdateMask()
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                if (m_AddShapeUIType == CubicBezierPolygon.AddShapeUIType.ContentsMask)
                {
                    WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.ContentsMaskUpload);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.BlcakLevelMaskUpload);
                }
            });
        }

        private void PanAndZoomCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void PanAndZoomCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        private void AddImageThumb(Image image, string guid)
        {
        }

        private void AddEllipseThumb(Ellipse ellipse, string guid, int zindex)
        {
        }

        private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Pressing a handle first clears the selection on every polygon anchor, then marks only
        /// that handle as selected. Any thumb other than handle 1's is treated as handle 2.
        /// </summary>
        private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var thumb = (Thumb)sender;

            //先取消其他的选中效果
            foreach (var item in m_anchorPoints)
            {
                item.IsSelected = false;
            }

            if (m_BezierPoint1.Thumb == thumb)
            {
                m_BezierPoint1.IsSelected = true;
                m_BezierPoint2.IsSelected = false;
            }
            else
            {
                m_BezierPoint2.IsSelected = true;
                m_BezierPoint1.IsSelected = false;
            }
        }

        private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
        }
        /// <summary>
        /// A drag with zero change on both axes counts as a plain click and sends nothing.
        /// Otherwise both handle positions are committed, the gradation ratio is resent while the
        /// blend thumb is visible, and the mask is uploaded.
        /// </summary>
        private void BezierThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                m_BezierPoint1.UpdateLocation();
                m_BezierPoint2.UpdateLocation();

                if (m_BlendPoint.IsVisibility)
                {
                    // Example: a blend width of 300 with a maximum of 600 sends "0.5".
                    var gradation = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send(gradation.ToString(), MessageToken.ContentsMaskGradation);
                }

                UpdateMask();
            }
        }

        private void BezierThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
        }

        /// <summary>
        /// 取消周围的贝塞尔线，进行连线操作
        /// </summary>
        private void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
        {
            m_currentAnchorPoint.IsEnableBezier = false;
            // The anchor's position among the anchors sharing its Tag is its vertex index. If the
            // anchor is not in the list, IndexOf gives -1 and the PointCollection lookup below
            // throws.
            var index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
            Point cp = m_currentpolygon.PointCollection[index];

            // Control points are stored two per vertex: entries 2i and 2i-1 sit on either side of
            // vertex i, and vertex 0 wraps to the last entry. Setting both to the vertex itself
            // turns the curves meeting there into straight joins. Example with 8 control points:
            // index 2 overwrites entries 4 and 3, and index 0 overwrites entries 0 and 7.
            m_currentpolygon.ContrlPointCollection[2 * index] = cp;

            if (index == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = cp;
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * index - 1] = cp;
            }

            // The outline overlay is handed the polygon's collections, and then both redraw, so
            // the two shapes stay identical.
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;

            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);

            // With the curves removed at this anchor, its handles and guide lines have nothing
            // left to show.
            SetBezierLineVisibility(false);

            // While blend editing is visible, the shape key and the gradation are sent so that
            // receivers can rebuild the gradation for the changed outline. Otherwise a plain mask
            // upload is requested.
            if (m_BlendPoint.IsVisibility)
            {
                var key = m_currentpolygon.Tag.ToString();
                if (key != null)
                {
                    WeakReferenceMessenger.Default.Send(key, MessageToken.ContentsMaskGradationBorder);
                }
                var gradation = m_BlendBorder.Width / m_BlendMaxWidth;
                WeakReferenceMessenger.Default.Send(gradation.ToString(), MessageToken.ContentsMaskGradation);
            }
            else
            {
                UpdateMask();
            }
        }
        private void BezierBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void BezierBorder_MouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
            e.Handled = true;
        }

        private void BezierBorder_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void BezierBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Only horizontal movement is read. The vertical step follows at the shape's aspect ratio,
        /// so the rectangle keeps its proportions and shrinks by twice the move, which keeps its
        /// centre fixed. Example with max 600×300, width 400 and height 200: a drag of +10 gives
        /// 380×190, and the thumb moves by (+10, +5).
        /// </summary>
        private void BlendThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var newWidth = m_BlendBorder.Width - 2 * e.HorizontalChange;
            var newHeight = m_BlendBorder.Height - 2 * e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth;
            // A move that would take either side above its maximum or below 2 is dropped entirely,
            // so the thumb stops at those limits.
            if (newWidth <= m_BlendMaxWidth && newHeight <= m_BlendMaxHeight && newWidth >= 2 && newHeight >= 2)
            {
                m_BlendPoint.X += e.HorizontalChange;
                m_BlendPoint.Y += e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth;
                m_BlendPoint.Move();

                m_BlendBorder.Width = newWidth;
                m_BlendBorder.Height = newHeight;

                Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
                Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            }
        }

        /// <summary>
        /// The ratio is sent once when the drag ends, not on every delta.
        /// </summary>
        private void BlendThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var gradation = m_BlendBorder.Width / m_BlendMaxWidth;
            WeakReferenceMessenger.Default.Send(gradation.ToString(), MessageToken.ContentsMaskGradation);
        }

        /// <summary>
        /// 添加右键菜单
        /// </summary>
        /// <param name="polygon"></param>
        private void AddContentMenu(CubicBezierPolygon polygon)
        {
            polygon.ContextMenu = new ContextMenu();
            //添加
            var item1 = new MenuItem();
            item1.Header = m_ViewModel.MenuItem_AddPoint;
            item1.Click += AddItem_Click;

            polygon.ContextMenu.Items.Add(item1);
            //删除
            var item2 = new MenuItem();
            item2.Header = m_ViewModel.MenuItem_DeletePoint;
            item2.IsEnabled = false;

            polygon.ContextMenu.Items.Add(item2);

            //启用
            var item3 = new MenuItem();
            item3.Header = m_ViewModel.MenuItem_Enable;
            item3.IsEnabled = false;

            polygon.ContextMenu.Items.Add(item3);

            //禁用
            var item4 = new MenuItem();
            item4.Header = m_ViewModel.MenuItem_Disable;
            item4.IsEnabled = false;

            polygon.ContextMenu.Items.Add(item4);

            polygon.ContextMenu.Opened += Polygon_ContextMenu_Opened;
        }

        /// <summary>
        /// Headers are re-read from the language table each time the menu opens, so a language
        /// change shows up without rebuilding the menu. The casts expect all four items to be
        /// MenuItems.
        /// </summary>
        private void Polygon_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            if (contextMenu != null)
            {
                (contextMenu.Items[0] as MenuItem).Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                (contextMenu.Items[1] as MenuItem).Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                (contextMenu.Items[2] as MenuItem).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                (contextMenu.Items[3] as MenuItem).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");
            }
        }

        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Handles and guide lines are always shown or hidden together.
        /// </summary>
        private void SetBezierLineVisibility(bool isVisible)
        {
            if (isVisible)
            {
                m_BezierPoint1.IsVisibility = true;
                m_BezierPoint2.IsVisibility = true;
                m_BezierLine1.Visibility = Visibility.Visible;
                m_BezierLine2.Visibility = Visibility.Visible;
            }
            else
            {
                m_BezierPoint1.IsVisibility = false;
                m_BezierPoint2.IsVisibility = false;
                m_BezierLine1.Visibility = Visibility.Hidden;
                m_BezierLine2.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Sizes the blend rectangle to gradation times the polygon's bounding box, centres it in
        /// that box, and puts the thumb on its top-left corner one z-level above the shape. With
        /// isUpdateImage set and gradation in (0, 1], a bitmap of the box size is filled by the
        /// controller and becomes the polygon's fill.
        /// </summary>
        private void PolygonBlend(CubicBezierPolygon polygon, double gradation, bool isUpdateImage = false)
        {
            List<Point> pointList = new List<Point>();

            foreach (var item in m_currentpolygon.PointCollection)
            {
                pointList.Add(item);
            }

            (double WidgetWidth, double WidgetHeight, Point CentimeterImagePoint, List<Point> CentimeterPointList) valueTuple;

            // The tuple gives the bounding width and height, the box's offset from the polygon's
            // canvas position, and the point list passed to the blend routine.
            valueTuple = polygon.GetboundRectWidthHeight();
            m_BlendMaxHeight = valueTuple.WidgetHeight;
            m_BlendMaxWidth = valueTuple.WidgetWidth;

            var top = Canvas.GetTop(polygon);
            var left = Canvas.GetLeft(polygon);
            var zindex = Panel.GetZIndex(polygon);

            m_BlendBorder.Tag = polygon.Tag;
            m_BlendBorder.Width = m_BlendMaxWidth * gradation;
            m_BlendBorder.Height = m_BlendMaxHeight * gradation;
            m_BlendPoint.IsVisibility = true;
            m_BlendBorder.Visibility = Visibility.Visible;
            m_BlendPoint.Key = polygon.Tag.ToString();

            // Example: a box 600 wide at gradation 0.5 gives a rectangle 300 wide that starts 150
            // in from the box's left edge.
            m_BlendPoint.X = left + valueTuple.CentimeterImagePoint.X + (m_BlendMaxWidth - m_BlendBorder.Width) / 2;
            m_BlendPoint.Y = top + valueTuple.CentimeterImagePoint.Y + (m_BlendMaxHeight - m_BlendBorder.Height) / 2;
            m_BlendPoint.Zindex = zindex + 1;
            m_BlendPoint.Move();

            Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
            Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            Panel.SetZIndex(m_BlendBorder, zindex + 1);

            // The bitmap size truncates the bounds to whole pixels.
            int width = (int)valueTuple.WidgetWidth;
            int height = (int)valueTuple.WidgetHeight;

            //调用接口计算出渐变图片
            if (gradation > 0 && gradation <= 1)
            {
                if (isUpdateImage)
                {
                    System.Drawing.Bitmap bmp = null;
                    try
                    {
                        // The bitmap is locked so the controller writes straight into its
                        // premultiplied ARGB buffer through Scan0 and stride. The ratio passed in
                        // is recomputed from the rectangle and equals gradation here.
                        bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                        System.Drawing.Imaging.BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height),
                           System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                        int stride = bmpData.Stride;

                        OpencvUtilController controller = new OpencvUtilController();
                        controller.PolygonMaskBlend(bmpData.Scan0, width, height, stride, valueTuple.CentimeterPointList, m_BlendBorder.Width / m_BlendMaxWidth);

                        bmp.UnlockBits(bmpData);
                        // Conversion happens before the finally block disposes the bitmap. The
                        // converter decodes fully, so the brush does not depend on the disposed
                        // bitmap.
                        polygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bmp));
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
        }

        /// <summary>
        /// Works like PolygonBlend, but the ellipse's own Width and Height are the bounds, so no
        /// offset is added. An image is generated only for gradation strictly between 0 and 1.
        /// </summary>
        private void EllipseBlend(Ellipse ellipse, double gradation, bool isUpdateImage = false)
        {
            m_BlendMaxHeight = ellipse.Height;
            m_BlendMaxWidth = ellipse.Width;

            var top = Canvas.GetTop(ellipse);
            var left = Canvas.GetLeft(ellipse);
            var zindex = Panel.GetZIndex(ellipse);

            m_BlendBorder.Tag = ellipse.Tag;
            m_BlendBorder.Width = m_BlendMaxWidth * gradation;
            m_BlendBorder.Height = m_BlendMaxHeight * gradation;

            m_BlendPoint.Key = ellipse.Tag.ToString();
            m_BlendPoint.X = left + (m_BlendMaxWidth - m_BlendBorder.Width) / 2;
            m_BlendPoint.Y = top + (m_BlendMaxHeight - m_BlendBorder.Height) / 2;
            m_BlendPoint.Zindex = zindex + 1;
            m_BlendPoint.Move();

            m_BlendPoint.IsVisibility = true;
            m_BlendBorder.Visibility = Visibility.Visible;
            Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
            Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            Panel.SetZIndex(m_BlendBorder, zindex + 1);

            int width = (int)ellipse.Width;
            int height = (int)ellipse.Height;

            //调用接口计算出渐变图片
            if (gradation > 0 && gradation < 1)
            {
                if (isUpdateImage)
                {
                    System.Drawing.Bitmap bmp = null;
                    try
                    {
                        bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                        System.Drawing.Imaging.BitmapData bmpData = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height),
                           System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                        int stride = bmpData.Stride;
                        OpencvUtilController controller = new OpencvUtilController();

                        controller.EllipseMaskBlend(bmpData.Scan0, width, height, stride, m_BlendBorder.Width / m_BlendMaxWidth);

                        bmp.UnlockBits(bmpData);
                        ellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bmp));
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
            else
            {
                // Gradation of 0, 1 or anything outside that range gives a solid black fill,
                // whether or not isUpdateImage is set.
                ellipse.Fill = Brushes.Black;
            }
        }

        private BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            // The bitmap is saved as PNG into memory, and OnLoad decodes it fully at EndInit. That
            // lets the caller dispose the System.Drawing bitmap right after this returns.
            MemoryStream ms = new MemoryStream();
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            ms.Position = 0;
            BitmapImage bmpImg = new BitmapImage();
            bmpImg.BeginInit();
            bmpImg.StreamSource = ms;
            bmpImg.CacheOption = BitmapCacheOption.OnLoad;
            bmpImg.EndInit();
            return bmpImg;
        }

        /// <summary>
        /// Marks every key press on the canvas handled so that it stops bubbling to the enclosing
        /// controls.
        /// </summary>
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            // Uploads only after a keyboard move has been flagged. The key states in the event are
            // compared with the current state of each arrow key.
            if (m_IskeyboradMove)
            {
                if (e.KeyStates == Keyboard.GetKeyStates(Key.Left) || e.KeyStates == Keyboard.GetKeyStates(Key.Right)
                       || e.KeyStates == Keyboard.GetKeyStates(Key.Up) || e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                {
                    // UpdateMask runs on a pool thread and posts its send back to the dispatcher
                    // itself.
                    Task task = new Task(UpdateMask);
                    task.Start();
                }
            }
        }

        /// <summary>
        /// Steps Scale down by 0.01 with a floor of 0.1: any value below 0.11 snaps to 0.1.
        /// Example: 0.5 becomes 0.49, and 0.105 becomes 0.1.
        /// </summary>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            if (m_ViewModel.Scale >= 0.11)
            {
                m_ViewModel.Scale -= 0.01;
            }
            else
            {
                m_ViewModel.Scale = 0.1;
            }
            this.ResetScale();
        }

        /// <summary>
        /// Steps Scale up by 0.01 with a ceiling of 1: any value of 0.99 or more snaps to 1.
        /// </summary>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            if (m_ViewModel.Scale >= 0.99)
            {
                m_ViewModel.Scale = 1;
            }
            else
            {
                m_ViewModel.Scale += 0.01;
            }

            this.ResetScale();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var beforeScale = e.OldValue;
            var afterScale = e.NewValue;

            this.ResetScale();

            // Scroll offsets are rescaled only when both the old and new values are positive,
            // which keeps afterScale / beforeScale finite.
            if (beforeScale > 0 && afterScale > 0)
            {
                AdjustViewScrollPosition(beforeScale, afterScale);
            }
        }


        /// <summary>
        /// Thumbs are sized at 10 / Scale so that they keep the same on-screen size at every zoom.
        /// The translate shifts them by half the size change to stay centred on their old spot.
        /// Example: at Scale 0.5 the size is 20 and the shift is (10 − 20) / 2 = −5 on each axis.
        /// Diamond-styled thumbs shift only on X, by √2 times that amount.
        /// </summary>
        private void ResetThumb(Thumb thumb)
        {
            var newTransform = new TranslateTransform();

            if (thumb.Style == thumb.FindResource("ThumbDiamondStyle") as Style)
            {
                newTransform.X = Math.Sqrt(2) * (10 - (10 / m_ViewModel.Scale)) / 2;
            }
            else
            {
                newTransform.X = (10 - (10 / m_ViewModel.Scale)) / 2;
                newTransform.Y = (10 - (10 / m_ViewModel.Scale)) / 2;
            }

            var transform = new ScaleTransform();

            thumb.BorderThickness = new Thickness(1 / m_ViewModel.Scale);
            thumb.RenderTransform = newTransform;

            thumb.Height = 10 / m_ViewModel.Scale;
            thumb.Width = 10 / m_ViewModel.Scale;
        }

        /// <summary>
        /// Divides each overlay stroke by Scale so that lines keep a constant on-screen width. The
        /// Bezier outline uses 5 instead of the shared thickness.
        /// </summary>
        public void ResetScale()
        {
            m_currentBezierBorder.StrokeThickness = 5 / m_ViewModel.Scale;
            m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            m_BlendBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;

            // The dash pattern is rebuilt only when one is already set, so a solid border stays
            // solid.
            if (m_currentBorder.StrokeDashArray != null)
            {
                m_currentBorder.StrokeDashArray = new DoubleCollection() { 2 / m_ViewModel.Scale };
            }
        }

        /// <summary>
        /// Keeps the view at the same relative scroll position across a zoom. The margin around
        /// gridViewbox does not scale, so only the rest of the extent is multiplied by afterScale /
        /// beforeScale to predict the new scroll range.
        /// </summary>
        private void AdjustViewScrollPosition(double beforeScale, double afterScale)
        {
            if (beforeScale == afterScale)
            {
                return;
            }

            double newHorizontalOffset = 0.0;
            double newVerticalOffset = 0.0;
            var horizontalMargin = gridViewbox.Margin.Left + gridViewbox.Margin.Right;
            var verticalMargin = gridViewbox.Margin.Top + gridViewbox.Margin.Bottom;
            var oldHorizontalValue = mainsv.ExtentWidth - mainsv.ViewportWidth;
            // Example: extent 2000, no margins, viewport 1000, zoom from 1 to 2. The old range is
            // 1000 and the new range is 2 × 2000 − 1000 = 3000.
            var newHorizontalValue = (mainsv.ExtentWidth - horizontalMargin) * afterScale / beforeScale + horizontalMargin - mainsv.ViewportWidth;

            if (oldHorizontalValue > 0 && newHorizontalValue > 0)
            {
                // The offset keeps its fraction of the range: continuing the example, an offset of
                // 500 becomes 500 × 3000 / 1000 = 1500.
                newHorizontalOffset = mainsv.HorizontalOffset * newHorizontalValue / oldHorizontalValue;
            }
            else if (newHorizontalValue > 0)
            {
                // If nothing could scroll before, the view centres at half the new range. If
                // nothing can scroll afterwards, the offset stays 0.
                newHorizontalOffset = newHorizontalValue * 0.5;
            }

            var oldVerticalValue = mainsv.ExtentHeight - mainsv.ViewportHeight;
            var newVerticalValue = (mainsv.ExtentHeight - verticalMargin) * afterScale / beforeScale + verticalMargin - mainsv.ViewportHeight;

            if (oldVerticalValue > 0 && newVerticalValue > 0)
            {
                newVerticalOffset = mainsv.VerticalOffset * newVerticalValue / oldVerticalValue;
            }
            else if (newVerticalValue > 0)
            {
                newVerticalOffset = newVerticalValue * 0.5;
            }

            mainsv.ScrollToHorizontalOffset(newHorizontalOffset);
            mainsv.ScrollToVerticalOffset(newVerticalOffset);
        }

        private void gridContainer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // With Shift held the wheel scrolls sideways. One standard notch (Delta 120) moves 24
            // units under integer division, and wheel-up moves left. Without Shift this handler
            // does nothing.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                double o = e.Delta / 5;
                o = mainsv.HorizontalOffset - o;
                mainsv.ScrollToHorizontalOffset(o);
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
            }
        }

        /// <summary>
        /// 値がnullでないことを確認し、nullの場合はエラーログを出力する
        /// </summary>
        /// <param name="value">確認する値</param>
        /// <param name="message">nullの場合のメッセージ</param>
        /// <returns>nullでない場合はtrue</returns>
        private static bool CheckNotNull(object value, string message, [CallerFilePath] string filePath = "", [CallerMemberName] string memberName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // The caller's file, member and line come from the caller-info attributes and go to
            // DebugInfo first. A null value is logged as an InvalidOperationException and reported
            // as false, and nothing is rethrown to the caller.
            try
            {
                DebugInfo.GetLocation(filePath, memberName, lineNumber);
                if (value == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage(message, Array.Empty<object>()));
                }
                return true;
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return false;
            }
        }

        /// <summary>
        /// 変更回転角度のボタンがクリックされた時の処理
        /// <param name="sender">フォーカスを当てた要素</param>
        /// <param name="e">ルーティング イベント機能を記憶するクラス</param>
        /// </summary>
        private void BtnRotationAngle_Click(object sender, RoutedEventArgs e)
        {
            // Handles the rotate button for the camera bound to the button's ExposureInfoArea. The
            // button itself must not be null, and a null data context does nothing.
            Wpf.Ui.Controls.Button button = sender as Wpf.Ui.Controls.Button;
            if (!CheckNotNull(button, "button is null"))
            {
                return;
            }
            ExposureInfoArea dataContext = button.DataContext as ExposureInfoArea;
            if (dataContext != null)
            {
                //カメラオブジェクトの取得
                CameraObject cameraObject = MasterDataManager.Default.GetObject(dataContext.CameraID) as CameraObject;

                CameraController? cameraController = null;
                if (cameraObject != null)
                {
                    //カメラコントローラーの取得
                    cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraObject.ObjId) as CameraController;
                    if (cameraController != null)
                    {
                        //1 0度 → 2 90度 → 3 180度 → 4 270 度を繰り返す
                        cameraObject.SettingInfo.RotationAngle += 90;

                        // An angle that is not a multiple of 90 keeps stepping by 90. For example,
                        // 45 becomes 135, which GetCamImageRotation maps to Rotation_0.
                        if (cameraObject.SettingInfo.RotationAngle > 270)
                        {
                            cameraObject.SettingInfo.RotationAngle = 0;
                        }
                        dataContext.RotationAngle = cameraObject.SettingInfo.RotationAngle;

                        // Flip and rotation are always sent together, so each click also
                        // re-applies the current flip state.
                        cameraController.SetCamImageDirection(GetCamImageFlipTypes(cameraObject.SettingInfo.IsFlip), GetCamImageRotation(cameraObject.SettingInfo.RotationAngle));

                        // A new capture is taken only when the area has a content area id, and the
                        // resulting image path is stored on the area.
                        if (!string.IsNullOrEmpty(dataContext.ContentAreaID))
                        {
                            dataContext.ResultImagePath = cameraCapture(cameraController, dataContext.ContentAreaID, dataContext.CameraLayoutIndex);
                        }
                        // Detect-grid results for this camera's content area are cleared after
                        // every orientation change.
                        ClearDaetctGrid(cameraObject.ObjId);
                    }
                }
                // A null object or controller is only logged here, after the fact. When the object
                // is null the controller check is skipped, because no controller was looked up.
                if (CheckNotNull(cameraObject, "cameraObject is null"))
                {
                    CheckNotNull(cameraController, "cameraController is null");
                }
            }
        }

        /// <summary>
        /// Flipボタンがクリックされた時の処理
        /// <param name="sender">フォーカスを当てた要素</param>
        /// <param name="e">ルーティング イベント機能を記憶するクラス</param>
        /// </summary>
        private void rbnFlip_Click(object sender, RoutedEventArgs e)
        {
            // Turns flip on for the bound camera, mirrors the value onto the area, and then
            // follows the same push, capture and clear steps as the rotation button.
            RadioButton radioButton = sender as RadioButton;
            if (!CheckNotNull(radioButton, "button is null"))
            {
                return;
            }
            ExposureInfoArea dataContext = radioButton.DataContext as ExposureInfoArea;
            if (dataContext != null)
            {
                //カメラオブジェクトの取得
                CameraObject cameraObject = MasterDataManager.Default.GetObject(dataContext.CameraID) as CameraObject;

                CameraController? cameraController = null;
                if (cameraObject != null)
                {
                    //カメラコントローラーの取得
                    cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraObject.ObjId) as CameraController;
                    if (cameraController != null)
                    {
                        dataContext.IsFlip = cameraObject.SettingInfo.IsFlip = true;
                        cameraController.SetCamImageDirection(GetCamImageFlipTypes(cameraObject.SettingInfo.IsFlip), GetCamImageRotation(cameraObject.SettingInfo.RotationAngle));

                        if (!string.IsNullOrEmpty(dataContext.ContentAreaID))
                        {
                            dataContext.ResultImagePath = cameraCapture(cameraController, dataContext.ContentAreaID, dataContext.CameraLayoutIndex);
                        }
                        ClearDaetctGrid(cameraObject.ObjId);
                    }
                }

                if (CheckNotNull(cameraObject, "cameraObject is null"))
                {
                    CheckNotNull(cameraController, "cameraController is null");
                }
            }
        }

        /// <summary>
        /// Stayボタンがクリックされた時の処理
        /// <param name="sender">フォーカスを当てた要素</param>
        /// <param name="e">ルーティング イベント機能を記憶するクラス</param>
        /// </summary>
        private void rbnStay_Click(object sender, RoutedEventArgs e)
        {
            // Turns flip off for the bound camera and otherwise repeats the flip handler's steps,
            // so the two radio buttons only set opposite values.
            RadioButton radioButton = sender as RadioButton;
            if (!CheckNotNull(radioButton, "button is null"))
            {
                return;
            }
            ExposureInfoArea dataContext = radioButton.DataContext as ExposureInfoArea;
            if (dataContext != null)
            {
                //カメラオブジェクトの取得
                CameraObject cameraObject = MasterDataManager.Default.GetObject(dataContext.CameraID) as CameraObject;

                CameraController? cameraController = null;
                if (cameraObject != null)
                {
                    //カメラコントローラーの取得
                    cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraObject.ObjId) as CameraController;
                    if (cameraController != null)
                    {
                        dataContext.IsFlip = cameraObject.SettingInfo.IsFlip = false;
                        cameraController.SetCamImageDirection(GetCamImageFlipTypes(cameraObject.SettingInfo.IsFlip), GetCamImageRotation(cameraObject.SettingInfo.RotationAngle));

                        if (!string.IsNullOrEmpty(dataContext.ContentAreaID))
                        {
                            dataContext.ResultImagePath = cameraCapture(cameraController, dataContext.ContentAreaID, dataContext.CameraLayoutIndex);
                        }
                        ClearDaetctGrid(cameraObject.ObjId);
                    }
                }
                if (CheckNotNull(cameraObject, "cameraObject is null"))
                {
                    CheckNotNull(cameraController, "cameraController is null");
                }
            }
        }

        /// <summary>
        /// Looks up the content area linked to the camera, empties each layout's filter list and
        /// resets its done flag, then sends the area id to listeners. A null lookup result throws
        /// at the first member access.
        /// </summary>
        private void ClearDaetctGrid(string cameraId)
        {
            ContentsOutlineObject contentsOutlineObject = MasterDataManager.Default.GetContentAreasByCameraId(cameraId);
            contentsOutlineObject.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
            {
                item.PjObjectFilterList.Clear();
            });
            contentsOutlineObject.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
            {
                item.IsDetectGridDone = false;
            });
            WeakReferenceMessenger.Default.Send(contentsOutlineObject.ObjId, MessageToken.ContentsAreaClearDetectGridDone);
        }

        /// <summary>
        /// Builds workspace\areaId\testK\CamNNN with the index zero-padded to three digits (index 2
        /// gives Cam002). CreateDirectory does nothing if the folder exists. The capture always
        /// goes to the same file name, and the live view is stopped afterwards.
        /// </summary>
        private string cameraCapture(CameraController cameraController, string contentAreaId, int cameraIndex)
        {
            string dirPath = $"{ProjectManager.GetInstance().GetWorkspace()}\\{contentAreaId}\\testK\\Cam{cameraIndex:D3}";
            System.IO.Directory.CreateDirectory(dirPath);
            string imagePath = $"{dirPath}\\ContentsArea_Capture.png";
            cameraController.Capture(imagePath);

            //ライブを停止する
            cameraController.StopCameraLive();
            return imagePath;
        }

        /// <summary>
        /// カメラ画像の回転情報をカメラデバイスで使う形に変換する
        /// </summary>
        /// <param name="Rotation">カメラ画像の回転情報</param>
        /// <returns>カメラデバイスで使う画像回転の形</returns>
        private CamImageRotationTypes GetCamImageRotation(int Rotation)
        {
            CamImageRotationTypes camImageRotationTypes = CamImageRotationTypes.Rotation_0;

            switch (Rotation)
            {
                case 0:
                    camImageRotationTypes = CamImageRotationTypes.Rotation_0;
                    break;
                case 90:
                    camImageRotationTypes = CamImageRotationTypes.Rotation_90;
                    break;
                case 180:
                    camImageRotationTypes = CamImageRotationTypes.Rotation_180;
                    break;
                case 270:
                    camImageRotationTypes = CamImageRotationTypes.Rotation_270;
                    break;
            }

            return camImageRotationTypes;
        }

        /// <summary>
        /// カメラ画像の反転情報をカメラデバイスで使う形に変換する
        /// </summary>
        /// <param name="isFlip">カメラ画像の反転情報</param>
        /// <returns>カメラデバイスで使う画像の形</returns>
        private CamImageFlipTypes GetCamImageFlipTypes(bool isFlip)
        {
            // true maps to Flip and false maps to None.
            CamImageFlipTypes camImageFlipTypes = CamImageFlipTypes.None;

            if (isFlip)
            {
                camImageFlipTypes = CamImageFlipTypes.Flip;
            }
            else
            {
                camImageFlipTypes = CamImageFlipTypes.None;
            }

            return camImageFlipTypes;
        }
    }
}
