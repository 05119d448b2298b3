using log4net;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using IIAController.Controller;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using System.Threading.Tasks;
using System.Windows.Media.Effects;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using System.Runtime.InteropServices;
using Color = System.Windows.Media.Color;
using MasterDataManager = IIAController.Controller.MasterDataManager;
using LorviZa.Service;
using System.Collections.Concurrent;

namespace LorviZa.Views.Pages.Contents
{

    /// <summary>
    /// ProjectorContentsBlackLevelAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorContentsBlackLevelAdjustPanel : Wpf.Ui.Controls.UiPage
    {

        /// <summary>
        /// Target area index set through SetTargetAreaIdx. When it is 1, UserControl_Loaded returns
        /// before touching the canvas, so the shapes already on it are kept.
        /// </summary>
        private int _targetAreaIdx;
        /// <summary>
        /// View model used as the DataContext. It supplies Scale (zoom), ScaleX and ScaleY (layout
        /// scale used in the mouse math), FlipX and FlipY (each ±1), ObjectId, and the menu
        /// captions that the context-menu handlers compare against.
        /// </summary>
        public ProjectorContentsBlackLevelAdjustPanelViewModel m_ViewModel;

        // 状態管理系
        string _objectId = "";
        /// <summary>
        /// Set to true at the end of UserControl_Loaded, once the canvas and the shared selection
        /// elements are in place.
        /// </summary>
        private bool m_IsInit = false;
        /// <summary>
        /// True after an arrow key has nudged the selection. Scroll and zoom keys clear it, so
        /// m_Canvas_KeyUp only starts a mask update when the last key press actually moved
        /// something.
        /// </summary>
        private bool m_IskeyboradMove;
        /// <summary>
        /// Border-local point of the last right-click on the Bezier outline. AddItem_Click reads it
        /// later, because by the time a menu item is clicked the mouse is over the menu, not the
        /// outline.
        /// </summary>
        private Point m_CurrentPolygonPoint;

        /// <summary>
        /// Opacity given only to BlackLevelBackground polygons made by the default AddPolygon
        /// overload. At 0.7 the canvas partly shows through them.
        /// </summary>
        private double _opacityValue = 0.7;

        /// <summary>
        /// Alpha of the translucent black layer drawn by UIElementMask and SetMask(true). 170 of
        /// 255 is about two-thirds opaque.
        /// </summary>
        byte MaskAlphaChannel = 170;

        /// <summary>
        /// ブレンド枠情報
        /// </summary>
        AnchorPoint m_BlendPoint = new AnchorPoint() { Width = 10, Height = 10 };

        /// <summary>
        /// ブレンド枠
        /// </summary>
        Rectangle m_BlendBorder = new Rectangle();
        /// <summary>
        /// Height and width of the bounds of the shape last passed to PolygonBlend or EllipseBlend.
        /// They limit how far the blend thumb can enlarge the box, and m_BlendMaxWidth is the
        /// denominator of the gradation ratio (box width / bound width) sent by the drag handlers.
        /// </summary>
        private double m_BlendMaxHeight;
        private double m_BlendMaxWidth;
        /// <summary>
        /// Element that the arrow keys act on. It holds a shape after selection, or a Thumb after
        /// an anchor, handle or blend thumb is pressed. While it is null, which includes after
        /// selecting the "Default" image, arrow keys do nothing.
        /// </summary>
        private FrameworkElement m_currentSeletedUIelement;

        /// <summary>
        /// 解像度情報
        /// </summary>
        private Resolution _resolutionInfo = new Resolution() { Width = 1920, Height = 1080 };
        /// <summary>
        /// Zoomable canvas found inside the item template by UserControl_Loaded. Every add, move
        /// and mask method dereferences it, so none of them may run before the page has loaded.
        /// </summary>
        public ZoomCanvas m_Canvas;
        /// <summary>
        /// DrawingGroup from the same template that holds the dark overlay. UIElementMask and
        /// SetMask replace its content and return early while it is null.
        /// </summary>
        public DrawingGroup m_drawGroup;
        public bool isAllEnable;
        /// <summary>
        /// Image most recently built by AddDefaultImage, kept so callers can reach it without the
        /// dictionary.
        /// </summary>
        public Image m_DefaultImage;

        private Line m_BezierLine1;
        private Line m_BezierLine2;
        /// <summary>
        /// These two handle thumbs are shared by every shape. Point 1 always edits the selected
        /// anchor's outgoing control point [2i]. Point 2 edits its incoming one, which is [2i-1],
        /// or the last slot for anchor 0. Their Tag holds the Key of the anchor they belong to.
        /// </summary>
        private AnchorPoint m_BezierPoint1 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        private AnchorPoint m_BezierPoint2 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        /// <summary>
        /// Anchor that the context-menu commands and toolbar actions apply to. Left-click,
        /// right-click, outline clicks and handle drags all set it, so a menu command works on the
        /// last anchor touched.
        /// </summary>
        private AnchorPoint m_currentAnchorPoint;
        private Image? m_currentImage;
        /// <summary>
        /// Polygon that most handlers work on. Most of them fetch it again from m_uiDictionary
        /// through the current anchor's Tag before editing, so between events it only records the
        /// last polygon used.
        /// </summary>
        private CubicBezierPolygon m_currentpolygon;
        private Ellipse? m_currentellipse;
        /// <summary>
        /// Rectangular outline for selected images and ellipses. SetMaskSelected positions and
        /// sizes it, and collapses it when a polygon is selected.
        /// </summary>
        private Rectangle m_currentBorder = new Rectangle();
        /// <summary>
        /// Outline for the selected polygon. It is given the polygon's own point collections, not
        /// copies, so every edit to the polygon appears on it after Refresh. Its mouse handlers
        /// insert points in Add mode.
        /// </summary>
        private CubicBezierPolygon m_currentBezierBorder = new CubicBezierPolygon();
        /// <summary>
        /// Maps each guid to its element. The same guid is the element's Tag and the Tag of its
        /// anchors, which is how a click on an element or thumb is traced back to its shape.
        /// </summary>
        private Dictionary<string, UIElement> m_uiDictionary = new Dictionary<string, UIElement>();
        /// <summary>
        /// Limits on anchors per polygon. Adding stops at 20 and deleting stops at 3, and the
        /// right-click handlers grey out the matching menu items at those counts.
        /// </summary>
        int m_polygonMaxCount = 20;
        int m_polygonMinCount = 3;
        /// <summary>
        /// Outline width in screen pixels. Every use divides it by the view model's Scale so the
        /// stroke looks the same at any zoom. Example: 2 at Scale 0.5 becomes 4 canvas units.
        /// </summary>
        double m_borderThickness = 2;

        // Color
        SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(3, 165, 217));
        /// <summary>
        /// Black fills the mask shapes, and also the canvas background while the overlay is opaque.
        /// White is the canvas background under the translucent overlay.
        /// </summary>
        SolidColorBrush m_FillColorBrush = Brushes.Black;
        SolidColorBrush m_InvertColorBrush = Brushes.White;

        /// <summary>
        /// Anchors of all shapes in one list. Within one Tag the order matches PointCollection, so
        /// Where(Tag == guid).IndexOf(anchor) gives the polygon index i used to address control
        /// points 2i-1 and 2i.
        /// </summary>
        private List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();
        /// <summary>
        /// Shape type passed to the second constructor. The default constructor leaves the enum's
        /// default value.
        /// </summary>
        private CubicBezierPolygon.AddShapeUIType m_AddShapeUIType;
        /// <summary>
        /// The view model is created and set as DataContext before InitializeComponent, so the
        /// page's bindings see it from the start. ObjectId is copied afterwards.
        /// </summary>
        public ProjectorContentsBlackLevelAdjustPanel()
        {
            m_ViewModel = new ProjectorContentsBlackLevelAdjustPanelViewModel();
            this.DataContext = this.m_ViewModel;
            InitializeComponent();
            _objectId = m_ViewModel.ObjectId;
        }
        /// <summary>
        /// Same as the default constructor, and also records the shape type.
        /// </summary>
        public ProjectorContentsBlackLevelAdjustPanel(CubicBezierPolygon.AddShapeUIType type)
        {
            m_ViewModel = new ProjectorContentsBlackLevelAdjustPanelViewModel();
            this.DataContext = this.m_ViewModel;
            InitializeComponent();
            _objectId = m_ViewModel.ObjectId;
            m_AddShapeUIType = type;
        }
        /// <summary>
        /// Gives callers the polygon last created or edited by this page.
        /// </summary>
        public CubicBezierPolygon GetCurrentpolygon => m_currentpolygon;

        /// <summary>
        /// Adds a 16:9 rectangle polygon centred on the canvas under guid and gives it four hidden
        /// anchor thumbs. The canvas must already have been found by UserControl_Loaded. The four
        /// size and location parameters are overwritten with computed values, so callers cannot
        /// choose the size or position.
        /// </summary>
        public void AddPolygon(string guid, int zindex, CubicBezierPolygon.AddShapeUIType type,
            double width = 576, double height = 324, double locationLeft = 760, double locationTop = 340)
        {
            // Adding a guid that already exists is ignored, so repeated loads do not duplicate a
            // shape.
            if (m_uiDictionary.ContainsKey(guid)) return;
            // The incoming size and location are ignored and recomputed. The new shape is 30% of
            // the canvas width, 16:9, and centred. Example: on a 1920×1080 canvas that gives
            // 576×324 at (672, 378).
            width = m_Canvas.ActualWidth * 3.0 / 10.0;
            height = width * 9 / 16;
            locationLeft = (m_Canvas.ActualWidth - width) / 2;
            locationTop = (m_Canvas.ActualHeight - height) / 2;

            // Control points come in pairs, two per anchor. Segment i runs from anchor i through
            // ContrlPointCollection[2i] and [2i+1] to anchor i+1. The handle entering anchor i
            // sits at [2i-1], and for anchor 0 it wraps to the last slot. A straight edge is one
            // whose handles equal its end anchors. For the rectangle below, [0]=[7]=(0,0) and
            // [1]=[2]=(width,0), so all four edges start straight. ContrlPointCollection.Count
            // must stay exactly 2 × PointCollection.Count, or the index arithmetic in the drag,
            // add and remove handlers reads the wrong handles.
            m_currentpolygon = new CubicBezierPolygon()
            {
                Stroke = m_BorderColorBrush,
                Fill = m_FillColorBrush,
                StrokeThickness = 0,
                PointCollection = new ObservableCollection<Point>()
                    {
                        new Point(0, 0),
                        new Point(width, 0),
                        new Point(width, height),
                        new Point(0, height)
                    },
                ContrlPointCollection = new ObservableCollection<Point>()
                    {
                        new Point(0,0),
                        new Point(width,0),
                        new Point(width,0),
                        new Point(width,height),
                        new Point(width,height),
                        new Point(0,height),
                        new Point(0,height),
                        new Point(0,0),
                    }
            };
            // The type decides later behaviour. BlackLevelPage polygons drive the overlay and are
            // selected locally. Other types are reported to the owner by guid when clicked.
            m_currentpolygon.CustomAddShapUIType = type;
            // Only a BlackLevelBackground shape is visible, at 0.7 opacity. Other shapes are
            // transparent and exist for hit-testing, with their look provided by the overlay
            // drawing.
            if (type == CubicBezierPolygon.AddShapeUIType.BlackLevelBackground)
            {
                m_currentpolygon.Opacity = _opacityValue;
            }
            else
            {
                m_currentpolygon.Opacity = 0;
            }
            // Tag carries the guid, which ties the polygon to its dictionary entry and to its
            // anchors.
            m_currentpolygon.Tag = guid;
            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            // CanvasLeft and CanvasTop keep the offset on the polygon object itself. The drag and
            // selection handlers keep them in step with the Canvas.Left/Top attached properties.
            m_currentpolygon.CanvasLeft = locationLeft;
            m_currentpolygon.CanvasTop = locationTop;
            // The polygon goes on the canvas before it is positioned. Its z-index decides whether
            // it draws above or below other shapes.
            m_Canvas.Children.Add(m_currentpolygon);
            Canvas.SetZIndex(m_currentpolygon, zindex);
            Canvas.SetLeft(m_currentpolygon, locationLeft);
            Canvas.SetTop(m_currentpolygon, locationTop);
            // The position is read back from the attached properties, so the anchors use exactly
            // the position the canvas will lay out.
            double polyLeft = Canvas.GetLeft(m_currentpolygon);
            double polyTop = Canvas.GetTop(m_currentpolygon);

            // Anchors are stored in canvas coordinates: polygon offset plus local point. In the
            // 1920×1080 example, the local corner (576, 0) gives an anchor at (1248, 378).
            foreach (var point in m_currentpolygon.PointCollection)
            {
                AnchorPoint anchor = new AnchorPoint(polyLeft + point.X, polyTop + point.Y,
                    AnchorPointType.None, guid, zindex);
                m_anchorPoints.Add(anchor);
            }

            // m_anchorPoints already holds other shapes' anchors, so only the anchors for this
            // guid are drawn.
            var apoints = m_anchorPoints.Where(x => x.Tag == guid).ToList();
            for (int i = 0; i < apoints.Count; i++)
            {
                Thumb thumb = apoints[i].Draw();
                // Anchor thumbs start hidden and are shown only when their shape is selected.
                thumb.Visibility = System.Windows.Visibility.Hidden;
                thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                // The preview event is used so the anchor is selected before the Thumb starts its
                // drag.
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                // Add Remove Click Context Menu
                AddContentMenu(thumb);
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_DragCompleted;
                // Thumbs are placed on the canvas beside the polygon, not inside it, so their
                // positions are in canvas coordinates.
                m_Canvas.Children.Add(thumb);
                // Sizes the thumb for the current zoom so it appears 10 pixels wide on screen.
                ResetThumb(thumb);
            }
            // The guid is registered only after its anchors exist. The duplicate check at the top
            // of the method relies on this entry.
            m_uiDictionary.Add(guid, m_currentpolygon);
            // Rescales every thumb and line on the canvas, not only the new ones.
            ResetScale();
        }

        /// <summary>
        /// Restores a saved polygon from point and control-point lists in polygon-local coordinates
        /// and places it at the given canvas offset. contrlPointCollection must hold exactly two
        /// entries per point, or the handle index math in the drag, add and remove handlers reads
        /// the wrong handles. Every type gets Opacity 0 here, unlike the default overload.
        /// </summary>
        public void AddPolygon(string guid, int zindex, CubicBezierPolygon.AddShapeUIType type, ObservableCollection<IIAPoint> pointCollection, ObservableCollection<IIAPoint> contrlPointCollection, double locationLeft, double locationTop)
        {
            if (m_uiDictionary.ContainsKey(guid)) return;
            m_currentpolygon = new CubicBezierPolygon();
            m_currentpolygon.Stroke = m_BorderColorBrush;
            m_currentpolygon.Fill = m_FillColorBrush;
            // The points are copied into a new collection. The control points are appended to the
            // ContrlPointCollection the polygon already has.
            m_currentpolygon.PointCollection = new ObservableCollection<Point>();
            foreach (var item in pointCollection)
            {
                m_currentpolygon.PointCollection.Add(new Point(item.X, item.Y));
            }
            foreach (var item in contrlPointCollection)
            {
                m_currentpolygon.ContrlPointCollection.Add(new Point(item.X, item.Y));
            }

            m_currentpolygon.CustomAddShapUIType = type;
            m_currentpolygon.Opacity = 0;
            m_currentpolygon.Tag = guid;
            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentpolygon);
            Canvas.SetLeft(m_currentpolygon, locationLeft);
            Canvas.SetTop(m_currentpolygon, locationTop);

            var polyLeft = Canvas.GetLeft(m_currentpolygon);
            var polyTop = Canvas.GetTop(m_currentpolygon);
            // Anchors use locationLeft and locationTop, which hold the same values as polyLeft and
            // polyTop read just above.
            foreach (var point in m_currentpolygon.PointCollection)
            {
                AnchorPoint anchor = new AnchorPoint(locationLeft + point.X, locationTop + point.Y,
                    AnchorPointType.None, guid, zindex);
                m_anchorPoints.Add(anchor);
            }

            var anchorPointList = m_anchorPoints.Where(c => c.Tag == guid).ToList();
            for (int i = 0; i < anchorPointList.Count; i++)
            {
                Thumb thumb = anchorPointList[i].Draw();
                thumb.Visibility = System.Windows.Visibility.Hidden;
                thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                // Add Remove Click Context Menu
                AddContentMenu(thumb);
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_DragCompleted;
                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);
                // An anchor whose outgoing handle differs from the anchor itself has a curved
                // edge. In that case the Bezier flag is restored so the handle UI appears when the
                // anchor is selected.
                if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[2 * i])
                {
                    anchorPointList[i].IsEnableBezier = true;
                }
            }
            m_uiDictionary.Add(guid, m_currentpolygon);
            // A restored polygon immediately redraws the overlay cut-out for its saved shape.
            UIElementMask(m_currentpolygon);
            ResetScale();
            UpdateMask();
        }

        public void AddEllipse(string guid, int zindex, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {

        }

        /// <summary>
        /// Builds a stretched Image for a background bitmap and registers it under guid with the
        /// given z-order. It is only put in the dictionary, not on the canvas here. A guid that is
        /// already present makes Dictionary.Add throw. With isEnable false the image is collapsed
        /// but still registered.
        /// </summary>
        public void AddDefaultImage(BitmapImage bitmapimage, string guid, int zindex, bool isEnable = true)
        {
            var defaultImage = new Image();
            defaultImage.Stretch = Stretch.Fill;
            defaultImage.Source = bitmapimage;
            defaultImage.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            defaultImage.Tag = guid;
            m_DefaultImage = defaultImage;
            Canvas.SetZIndex(defaultImage, zindex);
            if (!isEnable)
            {
                defaultImage.Visibility = System.Windows.Visibility.Collapsed;
            }

            m_uiDictionary.Add(guid, defaultImage);
        }
        public void AddImage(BitmapImage bitmapimage, string guid, int zindex)
        {

        }
        /// <summary>
        /// Handles a left click on any registered shape or image. The sender's Tag is looked up in
        /// m_uiDictionary. A Tag with no entry yields the default pair, so the click is ignored.
        /// </summary>
        private void Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_currentSeletedUIelement = sender as FrameworkElement;
            if (m_currentSeletedUIelement != null)
            {
                KeyValuePair<string, UIElement> item =
                    m_uiDictionary.FirstOrDefault(x => x.Key == m_currentSeletedUIelement.Tag.ToString());
                if (!item.Equals(default(KeyValuePair<string, UIElement>)))
                {
                    var polygon = item.Value as CubicBezierPolygon;
                    // Selecting a BlackLevelPage polygon is handled here. Any other shape is
                    // reported by guid so the owner decides how to select it.
                    if (polygon != null && polygon.CustomAddShapUIType == CubicBezierPolygon.AddShapeUIType.BlackLevelPage)
                    {
                        // Local selection passes no gradation, value 1.0 and no inversion.
                        // GradationBlend therefore hides the blend box and resets the polygon's
                        // fill to solid black.
                        SetMaskSelected(item.Key, true, false, 1.0, false);
                    }
                    else
                    {
                        var str = m_currentSeletedUIelement.Tag.ToString();
                        if (str != null) WeakReferenceMessenger.Default.Send(str, MessageToken.ContentsMaskSelectedChange);
                    }
                }
            }
        }
        /// <summary>
        /// Shows or hides the selection UI for the element under guid. With isEnable set it first
        /// applies GradationBlend. It then shows only that shape's anchors, plus the outline that
        /// fits its type: the rectangle for images and ellipses, the shared Bezier outline for
        /// polygons. An unknown guid does nothing. The element becomes the arrow-key target unless
        /// the guid is "Default".
        /// </summary>
        public void SetMaskSelected(string guid, bool isEnable, bool isGradation, double gradationValue, bool isInvert)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                if (isEnable)
                {
                    GradationBlend(guid, isGradation, gradationValue, isInvert);
                }
                var uielement = m_uiDictionary[guid];
                // The outlines are later placed at this z-index, so they sit at the same level as
                // the shape.
                int index = Panel.GetZIndex(uielement);
                // Anchors of every other shape are hidden. Only the selected shape's anchors show,
                // and only when isEnable is set.
                foreach (var anchorpoint in m_anchorPoints)
                {
                    if (anchorpoint.Tag == guid)
                    {
                        if (isEnable)
                        {
                            anchorpoint.IsVisibility = true;
                        }
                        else
                        {
                            anchorpoint.IsVisibility = false;
                        }
                    }
                    else
                    {
                        anchorpoint.IsVisibility = false;
                    }
                }
                // Canvas.GetLeft and GetTop give the element's top-left. For images these are
                // moved outward before the outline is placed.
                double x = Canvas.GetLeft(uielement);
                double y = Canvas.GetTop(uielement);
                if (uielement is Image)
                {
                    Image image = uielement as Image;
                    if (guid.Equals("Default"))
                    {
                        m_currentBorder.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        if (image != null)
                        {
                            // The outline is pushed out by one stroke width on each side. Example:
                            // Scale 0.5 and thickness 2 give a 4-unit stroke, so x and y move back
                            // by 4 and the width and height grow by 8.
                            x = x - m_borderThickness / m_ViewModel.Scale;
                            y = y - m_borderThickness / m_ViewModel.Scale;
                            m_currentBorder.Width = image.Width + 2 * m_borderThickness / m_ViewModel.Scale;
                            m_currentBorder.Height = image.Height + 2 * m_borderThickness / m_ViewModel.Scale;
                            m_currentBorder.Fill = Brushes.Transparent;
                            m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                            m_currentBorder.Stroke = m_BorderColorBrush;
                            m_currentBorder.Tag = guid;
                        }
                        else
                        {
                            try
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("image is null"));
                            }
                            catch (InvalidOperationException e)
                            {
                                LogUtils.Error(e);
                            }
                        }

                        if (isEnable)
                        {
                            m_currentBorder.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            m_currentBorder.Visibility = Visibility.Hidden;
                        }

                        // The image outline is solid and ignores hit-testing, so clicks pass
                        // through to the image underneath.
                        m_currentBorder.StrokeDashArray = null;
                        m_currentBorder.IsHitTestVisible = false;
                    }
                    // Only one of the two outlines is shown at a time, so the Bezier outline is
                    // hidden for images.
                    m_currentBezierBorder.Visibility = Visibility.Hidden;
                    SetPolygonUnselected(null);
                }
                else if (uielement is Ellipse)
                {
                    Ellipse ellipse = (Ellipse)uielement;
                    // The ellipse outline takes the ellipse's own size, with no outward offset,
                    // and is dashed.
                    m_currentBorder.Width = ellipse.Width;
                    m_currentBorder.Height = ellipse.Height;
                    m_currentBezierBorder.Visibility = Visibility.Hidden;
                    m_currentBorder.Fill = Brushes.Transparent;
                    m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale; ;
                    m_currentBorder.Stroke = m_BorderColorBrush;
                    m_currentBorder.Tag = guid;
                    if (isEnable)
                    {
                        m_currentBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_currentBorder.Visibility = Visibility.Hidden;
                    }
                    // The dash length is 2/Scale so dashes keep their on-screen length. ResetScale
                    // only rebuilds this array while it is non-null, which is how it tells the
                    // dashed ellipse outline from the solid image outline.
                    m_currentBorder.StrokeDashArray = new DoubleCollection() { 2 / m_ViewModel.Scale };
                    m_currentBorder.IsHitTestVisible = false;
                    SetPolygonUnselected(null);
                }
                else if (uielement is CubicBezierPolygon)
                {
                    CubicBezierPolygon polygon = (CubicBezierPolygon)uielement;
                    if (isEnable)
                    {
                        m_currentBezierBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_currentBezierBorder.Visibility = Visibility.Hidden;
                    }
                    m_currentBezierBorder.Tag = guid;
                    // The outline now shares this polygon's collections, so later edits to either
                    // one are seen by both.
                    m_currentBezierBorder.PointCollection = polygon.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = polygon.ContrlPointCollection;
                    // 5/Scale matches the width ResetScale uses for this outline.
                    m_currentBezierBorder.StrokeThickness = 5 / m_ViewModel.Scale;
                    m_currentBezierBorder.Fill = null;
                    // The polygon's stored Canvas position is synced from its actual position,
                    // which later bound-rect and mask math read.
                    polygon.CanvasLeft = x;
                    polygon.CanvasTop = y;
                    // Refresh rebuilds the outline's geometry from the shared collections.
                    m_currentBezierBorder.Refresh(true);
                    Canvas.SetZIndex(m_currentBezierBorder, index);
                    Canvas.SetLeft(m_currentBezierBorder, x);
                    Canvas.SetTop(m_currentBezierBorder, y);

                    // Zero stroke plus collapse keeps the rectangle outline from showing around a
                    // polygon.
                    m_currentBorder.StrokeThickness = 0;
                    m_currentBorder.Visibility = Visibility.Collapsed;
                    // Clears the selected state of every anchor, so none of the newly selected
                    // shape's anchors starts highlighted.
                    SetPolygonUnselected(polygon);
                    if (polygon.CustomAddShapUIType == CubicBezierPolygon.AddShapeUIType.BlackLevelPage)
                    {
                        UIElementMask(polygon);
                    }
                }
                // Handle thumbs and their lines are always hidden on selection. They reappear only
                // when a curved anchor is clicked.
                SetBezierLineVisibility(false);

                // The rectangle outline is positioned for every element type, even when it stays
                // hidden.
                Canvas.SetZIndex(m_currentBorder, index);
                Canvas.SetLeft(m_currentBorder, x);
                Canvas.SetTop(m_currentBorder, y);

                // The "Default" element is never kept as the selection, so keyboard nudges cannot
                // move it.
                if (!guid.Equals("Default"))
                {
                    m_currentSeletedUIelement = uielement as FrameworkElement;
                }
                else
                {
                    m_currentSeletedUIelement = null;
                }
            }
        }
        /// <summary>
        /// Clears IsSelected on every anchor of every shape, so no anchor stays highlighted after
        /// another element is selected.
        /// </summary>
        private void SetPolygonUnselected(CubicBezierPolygon polygon)
        {
            foreach (var anchorpoint in m_anchorPoints)
            {
                anchorpoint.IsSelected = false;
            }
        }
        /// <summary>
        /// Removes a shape, its anchor thumbs and its anchors, and hides all shared selection UI.
        /// An unknown guid is ignored. The shared handle thumbs, lines and outlines stay on the
        /// canvas for reuse.
        /// </summary>
        public void RemoveUIElement(string guid)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                var uielement = m_uiDictionary[guid];
                m_Canvas.Children.Remove(uielement);
                // ToList takes a snapshot of the matches, so m_anchorPoints can be changed inside
                // the loop.
                var applist = m_anchorPoints.Where(c => c.Tag == guid).ToList();
                foreach (var item in applist)
                {
                    m_Canvas.Children.Remove(item.Thumb);
                    m_anchorPoints.Remove(item);
                }
                SetBezierLineVisibility(false);

                m_currentBezierBorder.Visibility = System.Windows.Visibility.Collapsed;

                m_currentBorder.Visibility = System.Windows.Visibility.Collapsed;
                m_BlendBorder.Visibility = System.Windows.Visibility.Collapsed;
                m_BlendPoint.IsVisibility = false;
                m_uiDictionary.Remove(guid);
            }
        }
        /// <summary>
        /// Replaces the bitmap of an Image registered under guid, optionally inverting it with
        /// InvertIMG, then selects the element with gradation off. A non-image element skips the
        /// bitmap step but is still selected.
        /// </summary>
        public void ChangeImagePath(string guid, BitmapImage bitmapimage, bool isInvert)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                var uielement = m_uiDictionary[guid];
                if (uielement is Image)
                {
                    Image image = (Image)uielement;
                    image.Source = bitmapimage;
                    if (isInvert)
                    {
                        // InvertIMG reads the source just assigned and returns a new Gray8 or
                        // BlackWhite bitmap, which replaces it.
                        image.Source = InvertIMG((BitmapSource)image.Source);
                    }
                }
                SetMaskSelected(guid, true, false, 0, isInvert);
                UpdateMask();
            }

        }
        public void SetTargetAreaIdx(int targetIdx)
        {
            _targetAreaIdx = targetIdx;
        }

        /// <summary>
        /// Rebuilds the canvas each time the page loads. It is skipped once when returning from the
        /// image page, and always for target area 1. Otherwise it clears shapes and anchors, finds
        /// the template canvas and overlay, sets the overlay to opaque black, subscribes the canvas
        /// mouse events, and adds the shared outlines, handle thumbs and lines in a hidden state.
        /// Shapes may only be added after this has run.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //戻るボタン押下用フラグオフ
            if (m_ViewModel.isBlackLevelToImagePageBack == true)
            {
                // The flag is cleared, so only this one load is skipped.
                m_ViewModel.isBlackLevelToImagePageBack = false;
                return;
            }
            if (_targetAreaIdx == 1) return;
            if (m_Canvas != null)
            {
                // Loading otherwise rebuilds the canvas from empty, which discards any earlier
                // shapes and handle elements.
                foreach (var key in m_uiDictionary.Where(p => m_Canvas.Children.Contains(p.Value)).Select(p => p.Key).ToList())
                {
                    m_uiDictionary.Remove(key);
                }
                // Dictionary entries whose element was never on the canvas, such as an image from
                // AddDefaultImage, survive this clear.
                m_anchorPoints.Clear();
                m_Canvas.Children.Clear();
            }
            // ContainerFromIndex returns null for containers that are not generated yet. Those
            // items are skipped.
            for (int i = 0; i < item.Items.Count; i++)
            {
                ContentPresenter myContentPresenter = item.ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                if (myContentPresenter != null)
                {
                    // The canvas and drawing group live inside the item template, so they are
                    // found per generated container. When there are several items, the last one
                    // found wins.
                    var canvas = myContentPresenter.ContentTemplate.FindName("_canvas", myContentPresenter) as ZoomCanvas;
                    if (canvas != null)
                    {
                        m_Canvas = canvas;
                    }
                    var drawingGroup = myContentPresenter.ContentTemplate.FindName("drawingGroup", myContentPresenter) as DrawingGroup;
                    if (drawingGroup != null)
                    {
                        this.m_drawGroup = drawingGroup;
                        // SetMask(false) paints the canvas black under an opaque overlay until a
                        // polygon is selected.
                        SetMask(false);
                    }
                }
            }
            if (m_Canvas != null)
            {
                // These handlers drag whole shapes. The right-button position they record feeds
                // the ZoomCanvas panning.
                m_Canvas.MouseDown += PanAndZoomCanvas_MouseDown;
                m_Canvas.MouseLeftButtonUp += PanAndZoomCanvas_LeftMouseUp;
                m_Canvas.MouseMove += PanAndZoomCanvas_MouseMove;
                // border
                m_BlendBorder.IsHitTestVisible = false;
                m_BlendBorder.Tag = string.Empty;
                m_BlendBorder.Fill = Brushes.Transparent;
                m_BlendBorder.StrokeThickness = m_borderThickness;
                m_BlendBorder.Stroke = m_BorderColorBrush;

                m_currentBorder.Tag = string.Empty;

                m_currentBezierBorder.Tag = string.Empty;
                m_currentBezierBorder.Stroke = m_BorderColorBrush;
                m_currentBezierBorder.StrokeThickness = m_borderThickness;
                // The outline's handlers set Handled, so a click on the outline does not also
                // reach the canvas handlers and start dragging the shape.
                m_currentBezierBorder.MouseLeftButtonDown += BezierBorder_MouseLeftButtonDown;
                m_currentBezierBorder.MouseRightButtonDown += BezierBorder_MouseRightButtonDown;
                m_currentBezierBorder.MouseMove += BezierBorder_MouseMove;
                m_currentBezierBorder.MouseUp += BezierBorder_MouseUp;
                // m_currentBezierBorder is a CubicBezierPolygon, so this picks the overload whose
                // Add Point item calls AddItem_Click.
                AddContentMenu(m_currentBezierBorder);
                // Shared selection elements are added once to the canvas and reused for every
                // shape, so only one shape can show handles at a time.
                m_Canvas.Children.Add(m_currentBezierBorder);
                m_Canvas.Children.Add(m_BlendBorder);
                m_Canvas.Children.Add(m_currentBorder);

                // polygon anchorpoint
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
                // The blend thumb uses the anchor click handler, whose first branch marks the
                // blend point selected and returns.
                m_BlendPoint.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                m_BlendPoint.Thumb.MouseMove += BezierThumb_MouseMove;
                m_BlendPoint.Thumb.DragDelta += BlendThumb_DragDelta;
                m_BlendPoint.Thumb.DragCompleted += BlendThumb_DragCompleted;
                m_BezierLine1 = new Line()
                {
                    StrokeThickness = m_borderThickness,
                    Stroke = m_BorderColorBrush,
                };
                m_BezierLine2 = new Line()
                {
                    StrokeThickness = m_borderThickness,
                    Stroke = m_BorderColorBrush,
                };
                // Lines are added before the handle thumbs, so at equal z-index the thumbs draw
                // over the lines.
                m_Canvas.Children.Add(m_BezierLine1);
                m_Canvas.Children.Add(m_BezierLine2);
                m_Canvas.Children.Add(m_BezierPoint1.Thumb);
                m_Canvas.Children.Add(m_BezierPoint2.Thumb);
                m_Canvas.Children.Add(m_BlendPoint.Thumb);
                // All shared elements start hidden. The selection handlers show what each shape
                // needs.
                m_BlendPoint.IsVisibility = false;
                m_currentBorder.Visibility = Visibility.Hidden;
                m_BlendBorder.Visibility = Visibility.Hidden;
                m_BezierPoint1.IsVisibility = false;
                m_BezierPoint2.IsVisibility = false;
                m_BezierLine1.Visibility = System.Windows.Visibility.Hidden;
                m_BezierLine2.Visibility = System.Windows.Visibility.Hidden;
            }

            m_IsInit = true;
            ResetScale();

            // The zoom is taken from the project's camera UI settings.
            m_ViewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;

        }

        // コンテキストメニュー
        private void AddPanAndZoomCanvasContentMenu(Canvas canvas)
        {
            canvas.ContextMenu = new ContextMenu();
            MenuItem resetitem = new MenuItem();
            resetitem.Header = m_ViewModel.MenuItem_Reset;
            resetitem.Click += ResetItem_Click;
            canvas.ContextMenu.Items.Add(resetitem);

            MenuItem flipvericalitem = new MenuItem();
            flipvericalitem.Header = m_ViewModel.MenuItem_FlipVertical;
            flipvericalitem.Click += FlipVerItem_Click;
            canvas.ContextMenu.Items.Add(flipvericalitem);

            MenuItem fliphorizonalitem = new MenuItem();
            fliphorizonalitem.Header = m_ViewModel.MenuItem_FlipHorizontal;
            fliphorizonalitem.Click += FlipHorItem_Click;
            canvas.ContextMenu.Items.Add(fliphorizonalitem);

            canvas.ContextMenu.Opened += Canvas_ContextMenu_Opened;
        }
        private void Canvas_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Headers are re-read from the language table every time the menu opens, so a language
            // switch shows without rebuilding the menu.
            ContextMenu? contextMenu = sender as ContextMenu;
            if (contextMenu != null)
            {
                ((MenuItem)contextMenu.Items[0]).Header = LanguageUtils.GetLanguageText("GL_Reset");
                ((MenuItem)contextMenu.Items[1]).Header = LanguageUtils.GetLanguageText("GL_FlipVertical");
                ((MenuItem)contextMenu.Items[2]).Header = LanguageUtils.GetLanguageText("GL_FlipHorizontal");
            }
        }
        private void FlipHorItem_Click(object sender, RoutedEventArgs e)
        {
            // FlipX is ±1, so negating it toggles the horizontal flip. m_Canvas_KeyDown reads the
            // same value to reverse the arrow-key directions.
            m_ViewModel.FlipX = -m_ViewModel.FlipX;
            UpdateMask();
        }
        private void FlipVerItem_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.FlipY = -m_ViewModel.FlipY;
            UpdateMask();
        }
        /// <summary>
        /// Clears the whole page and asks the receiver of ContentsMaskReset to rebuild it.
        /// </summary>
        private void ResetItem_Click(object sender, RoutedEventArgs e)
        {
            // Reset removes every shape and its anchors locally. The receiver of
            // ContentsMaskReset rebuilds them.
            foreach (var key in m_uiDictionary.Keys.ToList())
            {
                RemoveUIElement(key);
            }
            // A fresh dictionary replaces the emptied one.
            m_uiDictionary = new Dictionary<string, UIElement>();
            SetBezierLineVisibility(false);
            m_currentBorder.Visibility = Visibility.Collapsed;
            m_currentBezierBorder.Visibility = Visibility.Collapsed;
            m_BlendBorder.Visibility = System.Windows.Visibility.Collapsed;
            m_BlendPoint.IsVisibility = false;
            // Clearing the selection stops the arrow keys from moving an element that is no longer
            // on the canvas.
            m_currentSeletedUIelement = null;
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.ContentsMaskReset);
            UpdateMask();
        }
        private void UpdateMask()
        {
        }
        /// <summary>
        /// The right button records the pan origin. The left button in Selector mode starts a drag
        /// of the direct canvas child under the mouse. A click on anything else still sets Dragging
        /// but leaves SelectedElement as it was, normally null after the last button-up, so
        /// MouseMove then moves nothing.
        /// </summary>
        private void PanAndZoomCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                // The right-button position is stored in canvas space through the inverse of the
                // canvas transform, so panning math in ZoomCanvas is independent of zoom.
                m_Canvas.InitialMousePosition = m_Canvas.MTransform.Inverse.Transform(e.GetPosition(this));
            }
            else if (e.ChangedButton == MouseButton.Left)
            {
                if (toolBar.SelectTools == SelectTools.Selector)
                {
                    if (m_Canvas.Children.Contains((UIElement)e.Source))
                    {
                        m_Canvas.SelectedElement = (UIElement)e.Source;
                        // The mouse position is divided by the layout scale to get canvas units.
                        // DraggingDelta then keeps the grab offset, so the element does not jump
                        // to put its corner under the cursor.
                        Point mousePos = System.Windows.Input.Mouse.GetPosition(this);
                        mousePos.X = mousePos.X / m_ViewModel.ScaleX;
                        mousePos.Y = mousePos.Y / m_ViewModel.ScaleY;
                        double left = Canvas.GetLeft(m_Canvas.SelectedElement);
                        double top = Canvas.GetTop(m_Canvas.SelectedElement);
                        Point elementPos = new Point(left, top);
                        // Example: an element at (100, 50) and the mouse at (130, 60) in canvas
                        // units give a delta of (−30, −10). Moving the mouse to (140, 60) then
                        // places the element at (110, 50).
                        m_Canvas.DraggingDelta = elementPos - mousePos;
                    }
                    // Dragging is set even when no element was picked.
                    m_Canvas.Dragging = true;
                }
            }
        }
        /// <summary>
        /// Ends any drag. Moving is true only if MouseMove actually moved an element.
        /// </summary>
        private void PanAndZoomCanvas_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            m_Canvas.Dragging = false;
            m_Canvas.SelectedElement = null;
            if (m_Canvas.Moving)
            {
                if (m_currentSeletedUIelement != null)
                {
                    UpdateMask();
                }
                m_Canvas.Moving = false;
            }
        }

        /// <summary>
        /// Moves the dragged element with the mouse. It computes the target corner from the grab
        /// offset and clamps polygons inside the canvas. It then shifts the shape's anchors, the
        /// blend box and the matching outline by the same displacement, and moves the element
        /// itself last.
        /// </summary>
        private void PanAndZoomCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_Canvas.Dragging && e.LeftButton == MouseButtonState.Pressed)
            {
                double mouseX = Mouse.GetPosition(this).X / m_ViewModel.ScaleX;
                double mouseY = Mouse.GetPosition(this).Y / m_ViewModel.ScaleY;
                if (m_Canvas.SelectedElement != null && !(sender is Thumb))
                {
                    double dstleft = mouseX + m_Canvas.DraggingDelta.X;
                    double dsttop = mouseY + m_Canvas.DraggingDelta.Y;
                    // Polygons are clamped by their bounding rect. Images and ellipses may leave
                    // the canvas.
                    CheckIsOutSide((FrameworkElement)m_Canvas.SelectedElement, ref dstleft, ref dsttop);
                    m_Canvas.Moving = true;
                    // Only registered shapes move. Canvas children that are not in the dictionary,
                    // such as thumbs and outlines, find no entry and stay where they are.
                    List<KeyValuePair<string, UIElement>> list = m_uiDictionary.Where(q => q.Value == m_Canvas.SelectedElement).ToList();
                    if (list.Count > 0)
                    {
                        string key = list.FirstOrDefault().Key;
                        List<AnchorPoint> applist = m_anchorPoints.Where(c => c.Tag == key).ToList();
                        var ellipseleft = Canvas.GetLeft(m_Canvas.SelectedElement);
                        var ellipsetop = Canvas.GetTop(m_Canvas.SelectedElement);
                        foreach (var item in applist)
                        {
                            // Each anchor is shifted by the element's displacement (new − old
                            // left/top), preserving its offset from the shape. This must happen
                            // before the element's own Canvas position is updated below, because
                            // the old position is read from it.
                            item.X = dstleft + item.X - ellipseleft;
                            item.Y = dsttop + item.Y - ellipsetop;
                            item.Move();
                        }
                        // The blend box and its thumb belong to whichever shape was last blended,
                        // so they are shifted whenever they are visible.
                        if (m_BlendPoint.IsVisibility)
                        {
                            Canvas.SetLeft(m_BlendBorder, dstleft + m_BlendPoint.X - ellipseleft);
                            Canvas.SetTop(m_BlendBorder, dsttop + m_BlendPoint.Y - ellipsetop);
                            m_BlendPoint.X = dstleft + m_BlendPoint.X - ellipseleft;
                            m_BlendPoint.Y = dsttop + m_BlendPoint.Y - ellipsetop;
                            m_BlendPoint.Move();
                        }
                        if (m_Canvas.SelectedElement is Image)
                        {
                            // The image selection border sits one stroke width outside the image.
                            // The width is divided by Scale so it looks constant on screen.
                            Canvas.SetLeft(m_currentBorder, dstleft - m_borderThickness / m_ViewModel.Scale);
                            Canvas.SetTop(m_currentBorder, dsttop - m_borderThickness / m_ViewModel.Scale);
                        }// shape ellipse image all as thumb, just fix bug.
                        else if (m_Canvas.SelectedElement is CubicBezierPolygon)
                        {
                            Canvas.SetLeft(m_currentBezierBorder, dstleft);
                            Canvas.SetTop(m_currentBezierBorder, dsttop);
                            // The dictionary lookup returns the same object as SelectedElement. It
                            // is cast so its stored Canvas offset can be updated.
                            CubicBezierPolygon polygon = m_uiDictionary[key] as CubicBezierPolygon;
                            if (polygon != null)
                            {
                                polygon.CanvasLeft = dstleft;
                                polygon.CanvasTop = dsttop;
                                // Only BlackLevelPage polygons drive the dark overlay. It is
                                // redrawn on every move step so the cut-out follows the shape.
                                if (polygon.CustomAddShapUIType == CubicBezierPolygon.AddShapeUIType.BlackLevelPage)
                                {
                                    UIElementMask(polygon);
                                }
                            }
                            else
                            {
                                try
                                {
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("polygon is null"));
                                }
                                catch (InvalidOperationException ex)
                                {
                                    LogUtils.Error(ex);
                                }
                            }
                        }
                        else
                        {
                            Canvas.SetLeft(m_currentBorder, dstleft);
                            Canvas.SetTop(m_currentBorder, dsttop);
                        }
                        // The element is moved last because its old position was needed for the
                        // anchor, blend and outline offsets above.
                        Canvas.SetLeft(m_Canvas.SelectedElement, dstleft);
                        Canvas.SetTop(m_Canvas.SelectedElement, dsttop);
                    }
                }
            }
        }

        /// <summary>
        /// Keyboard version of the drag in PanAndZoomCanvas_MouseMove. It applies a delta to a
        /// registered element and moves its anchors, blend box and outline the same way. Null and
        /// unregistered elements are ignored.
        /// </summary>
        private void MoveElement(UIElement element, double x, double y)
        {
            if (element == null) return;
            List<KeyValuePair<string, UIElement>> list = m_uiDictionary.Where(q => q.Value == element).ToList();
            if (list.Count > 0)
            {
                string key = list.FirstOrDefault().Key;
                List<AnchorPoint> applist = m_anchorPoints.Where(c => c.Tag == key).ToList();
                // The old position is read before anything moves. Every offset below is the new
                // position minus this one.
                var ellipseleft = Canvas.GetLeft(element);
                var ellipsetop = Canvas.GetTop(element);
                // x and y are deltas in canvas units, not absolute positions. The result passes
                // through the same clamp as a mouse drag.
                double dstleft = x + ellipseleft;
                double dsttop = y + ellipsetop;
                CheckIsOutSide((FrameworkElement)element, ref dstleft, ref dsttop);
                foreach (var item in applist)
                {
                    item.X = dstleft + item.X - ellipseleft;
                    item.Y = dsttop + item.Y - ellipsetop;
                    item.Move();
                }
                if (m_BlendPoint.IsVisibility)
                {
                    Canvas.SetLeft(m_BlendBorder, dstleft + m_BlendPoint.X - ellipseleft);
                    Canvas.SetTop(m_BlendBorder, dsttop + m_BlendPoint.Y - ellipsetop);
                    m_BlendPoint.X = dstleft + m_BlendPoint.X - ellipseleft;
                    m_BlendPoint.Y = dsttop + m_BlendPoint.Y - ellipsetop;
                    m_BlendPoint.Move();
                }
                if (element is Image)
                {
                    Canvas.SetLeft(m_currentBorder, dstleft - m_borderThickness / m_ViewModel.Scale);
                    Canvas.SetTop(m_currentBorder, dsttop - m_borderThickness / m_ViewModel.Scale);
                }// shape ellipse image all as thumb, just fix bug.
                else if (element is CubicBezierPolygon)
                {
                    Canvas.SetLeft(m_currentBezierBorder, dstleft);
                    Canvas.SetTop(m_currentBezierBorder, dsttop);
                    CubicBezierPolygon polygon = (CubicBezierPolygon)element;
                    polygon.CanvasLeft = dstleft;
                    polygon.CanvasTop = dsttop;
                    if (polygon.CustomAddShapUIType == CubicBezierPolygon.AddShapeUIType.BlackLevelPage)
                    {
                        UIElementMask(polygon);
                    }
                }
                else
                {
                    Canvas.SetLeft(m_currentBorder, dstleft);
                    Canvas.SetTop(m_currentBorder, dsttop);
                }
                Canvas.SetLeft(element, dstleft);
                Canvas.SetTop(element, dsttop);
            }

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
        /// <summary>
        /// Runs before an anchor or the blend thumb starts dragging. It deselects everything and
        /// hides the handles. It then selects the pressed thumb's anchor and shows that anchor's
        /// handles if it is curved. Finally the toolbar mode may turn the click into a curve, add
        /// or delete action.
        /// </summary>
        private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            // The thumb becomes the keyboard-nudge target. Arrow keys then raise DragDelta on it
            // instead of moving the whole shape.
            m_currentSeletedUIelement = thumb;
            // Anchors of every shape are deselected, not only those of this shape.
            foreach (var item in m_anchorPoints)
            {
                item.IsSelected = false;
            }
            m_BlendPoint.IsSelected = false;

            SetBezierLineVisibility(false);
            if (thumb == m_BlendPoint.Thumb)
            {
                m_BlendPoint.IsSelected = true;
                return;
            }

            // Single() requires each thumb's DataContext key to match exactly one anchor. A
            // duplicate or missing key throws here.
            m_currentAnchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            m_currentAnchorPoint.IsSelected = true;
            if (m_currentAnchorPoint.IsEnableBezier)
            {
                // Index of the anchor within its own shape, which is also its index in
                // PointCollection.
                var index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
                // The as-cast gives null for an element that is not a polygon. That case is logged
                // below.
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
                if (m_currentpolygon != null)
                {
                    double polyLeft = Canvas.GetLeft(m_currentpolygon);
                    double polyTop = Canvas.GetTop(m_currentpolygon);
                    // The handle lines are lifted one level above the anchor so they draw over the
                    // polygon.
                    Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
                    Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);
                    var difx = 0;
                    // The handle thumbs are placed in canvas coordinates by adding the polygon's
                    // Canvas offset to the local control points. The result is written back after
                    // CheckIsOutSide, which returns 0 here, so difx stays 0 and UpdateMask is not
                    // called from this path.
                    m_BezierPoint1.X = m_currentpolygon.ContrlPointCollection[2 * index].X + polyLeft;
                    m_BezierPoint1.Y = m_currentpolygon.ContrlPointCollection[2 * index].Y + polyTop;
                    // The handle thumbs get the same z+1 level and carry the anchor's Key, which
                    // BezierThumb_DragDelta uses to find the anchor again.
                    m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
                    difx += CheckIsOutSide(m_BezierPoint1);
                    m_currentpolygon.ContrlPointCollection[2 * index] = new Point(m_BezierPoint1.X - polyLeft,
                        m_BezierPoint1.Y - polyTop);
                    m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint2.Tag = m_currentAnchorPoint.Key;
                    // Example with four anchors: anchor 2 takes its incoming handle from [3],
                    // while anchor 0 takes it from [7].
                    if (index == 0)
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + polyLeft;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + polyTop;
                        difx += CheckIsOutSide(m_BezierPoint2);
                        m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] =
                                new Point(m_BezierPoint2.X - polyLeft, m_BezierPoint2.Y - polyTop);
                    }
                    else
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[2 * index - 1].X + polyLeft;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + polyTop;
                        difx += CheckIsOutSide(m_BezierPoint2);
                        m_currentpolygon.ContrlPointCollection[2 * index - 1] =
                            new Point(m_BezierPoint2.X - polyLeft, m_BezierPoint2.Y - polyTop);
                    }
                    
                    // Each line runs from a handle to the anchor, with both ends in canvas
                    // coordinates.
                    m_BezierLine1.X1 = m_BezierPoint1.X;
                    m_BezierLine1.Y1 = m_BezierPoint1.Y;
                    m_BezierLine1.X2 = m_currentAnchorPoint.X;
                    m_BezierLine1.Y2 = m_currentAnchorPoint.Y;

                    m_BezierLine2.X1 = m_BezierPoint2.X;
                    m_BezierLine2.Y1 = m_BezierPoint2.Y;
                    m_BezierLine2.X2 = m_currentAnchorPoint.X;
                    m_BezierLine2.Y2 = m_currentAnchorPoint.Y;

                    // Both handles start unselected. Pressing one selects it.
                    m_BezierPoint1.IsSelected = false;
                    m_BezierPoint2.IsSelected = false;

                    // The collections are assigned again so the outline follows this polygon even
                    // if another shape was selected before.
                    m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;

                    m_currentBezierBorder.Refresh(true);
                    m_currentpolygon.Refresh(true);

                    // Move places the handle thumbs at their updated X and Y.
                    m_BezierPoint1.Move();
                    m_BezierPoint2.Move();

                    SetBezierLineVisibility(true);
                    if (difx > 0) UpdateMask();

                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }

            }

            // The toolbar mode turns a plain click on an anchor into an action. Bezier mode curves
            // the anchor, Add inserts after it, and Subtract deletes it, each only for polygon
            // shapes.
            if (toolBar.SelectTools == SelectTools.Bezier)
            {
                // An anchor that is already curved is left alone, so a second click in Bezier mode
                // does not reset its handles.
                if (!m_currentAnchorPoint.IsEnableBezier)
                {
                    if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) && m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                    {
                        // These action handlers work on m_currentAnchorPoint, set above, not on
                        // their sender.
                        Thumb_EnbaleBezier_Click(m_currentAnchorPoint, null);
                    }
                }
            }
            else if (toolBar.SelectTools == SelectTools.Add)
            {
                if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag))
                {
                    if (m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                    {
                        Thumb_Add_Click(m_currentAnchorPoint, null);
                    }
                }
            }
            else if (toolBar.SelectTools == SelectTools.Subtract)
            {
                if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag))
                {
                    if (m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                    {
                        // Thumb_Remove_Click enforces the three-anchor minimum.
                        Thumb_Remove_Click(null, null);
                    }
                }
            }
        }
        /// <summary>
        /// Shows the anchor's own cursor while the pointer is over it. Single throws if the thumb's
        /// key matches no anchor or more than one.
        /// </summary>
        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            AnchorPoint anchor = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            if (anchor != null)
            {
                Mouse.SetCursor(anchor.Cursor);
            }
        }
        private void Thumb_Ellipse_DragDelta(object sender, DragDeltaEventArgs e)
        {
        }
        private void Thumb_Image_DragDelta(object sender, DragDeltaEventArgs e)
        {
        }

        /// <summary>
        /// Runs after an anchor drag ends. Nothing is sent when the thumb did not move, so a plain
        /// click does not cause the blend to be regenerated.
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (e.HorizontalChange!=0 || e.VerticalChange!=0)
            {
                if (m_BlendBorder.Visibility == Visibility.Visible)
                {
                    // Any anchor drag that actually moved re-publishes the current gradation
                    // ratio, so the receiver regenerates the blend for the new outline.
                    var result = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send(result.ToString(), MessageToken.ContentsMaskGradation);
                }
            }
        }
        /// <summary>
        /// Runs when an anchor's menu opens. Items are addressed by position: 0 Add, 1 Delete, 2
        /// Enable curve, 3 Disable curve. The two curve items are then enabled so only the one that
        /// changes the anchor's state can be chosen. This relies on Thumb_MouseRightButtonDown
        /// having set m_currentAnchorPoint before the menu opens.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu? contextMenu = (ContextMenu)sender;
            if (contextMenu != null)
            {
                ((MenuItem)contextMenu.Items[0]).Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                ((MenuItem)contextMenu.Items[1]).Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                ((MenuItem)contextMenu.Items[2]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                ((MenuItem)contextMenu.Items[3]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");
                foreach (object obj in contextMenu.Items)
                {
                    MenuItem? menuItem = obj as MenuItem;
                    if (menuItem != null)
                    {
                        string? menuStr = menuItem.Header.ToString();
                        if (!string.IsNullOrEmpty(menuStr))
                        {
                            // The headers were just replaced with language text, so this test only
                            // matches when the view model's caption is contained in that text.
                            if (menuStr.Contains(m_ViewModel.MenuItem_Enable))
                            {
                                if (m_currentAnchorPoint.IsEnableBezier)
                                {
                                    menuItem.IsEnabled = false;
                                }
                                else
                                {
                                    menuItem.IsEnabled = true;
                                }
                            }
                            else if (menuStr.Contains(m_ViewModel.MenuItem_Disable))
                            {
                                if (m_currentAnchorPoint.IsEnableBezier)
                                {
                                    menuItem.IsEnabled = true;
                                }
                                else
                                {
                                    menuItem.IsEnabled = false;
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("menuStr is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the current anchor from its polygon while keeping the two-handles-per-anchor
        /// layout, then refreshes the polygon and its outline. It does nothing when there is no
        /// current anchor or the polygon is at the three-anchor minimum.
        /// </summary>
        private void Thumb_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (m_currentAnchorPoint == null) return;
            // The index must be taken while the anchor is still in m_anchorPoints.
            var index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
            m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            if (m_currentpolygon == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return;
            }
            // The polygon keeps at least m_polygonMinCount (3) anchors, and the removal is
            // silently ignored at that size.
            if (m_currentpolygon.PointCollection.Count <= m_polygonMinCount) return;
            // The removed thumb must not remain the arrow-key target, or a later nudge would raise
            // DragDelta on a thumb that has no anchor.
            if (m_currentSeletedUIelement == m_currentAnchorPoint.Thumb) m_currentSeletedUIelement = null;
            m_Canvas.Children.Remove(m_currentAnchorPoint.Thumb);
            m_anchorPoints.Remove(m_currentAnchorPoint);
            // After removal, the segment from anchor i−1 uses its own outgoing handle [2i−2] and
            // the incoming handle of the old anchor i+1, which ends up at [2i−1].
            m_currentpolygon.PointCollection.RemoveAt(index);
            // This removes the outgoing handle of the deleted anchor. The incoming handle is
            // removed next, which keeps two entries per remaining anchor.
            m_currentpolygon.ContrlPointCollection.RemoveAt(2 * index);
            if (index == 0)
            {
                // For anchor 0 the incoming handle is the last slot. After it is removed, old [1]
                // sits at [0]. That entry was the incoming handle of old anchor 1, which becomes
                // the new anchor 0. Moving it to the end restores the wrap-around layout. Example
                // with 4 anchors: 8 → 6 entries, and the former [1] ends at [5].
                m_currentpolygon.ContrlPointCollection.RemoveAt(m_currentpolygon.ContrlPointCollection.Count - 1);
                m_currentpolygon.ContrlPointCollection.Move(0, m_currentpolygon.ContrlPointCollection.Count - 1);
            }
            else
            {
                // For index > 0, removing [2i] first shifts nothing below it, so [2i-1] is still
                // the incoming handle of the deleted anchor.
                m_currentpolygon.ContrlPointCollection.RemoveAt(2 * index - 1);
            }
            // The collections are assigned again because the outline may still be showing another
            // polygon's collections.
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            SetBezierLineVisibility(false);
            m_currentpolygon.Refresh(true);
            m_currentBezierBorder.Refresh(true);
            // While the blend box is shown, the guid is sent first so the receiver recomputes the
            // border, then the ratio is sent again for the new outline.
            if (m_BlendPoint.IsVisibility)
            {
                var str = m_currentpolygon.Tag.ToString();
                if (str != null) WeakReferenceMessenger.Default.Send(str, MessageToken.ContentsMaskGradationBorder);

                var result = m_BlendBorder.Width / m_BlendMaxWidth;
                WeakReferenceMessenger.Default.Send(result.ToString(), MessageToken.ContentsMaskGradation);
            }
            else
            {
                UpdateMask();
            }
        }
        /// <summary>
        /// Inserts a new anchor right after the current one, at the same position, so the user can
        /// drag it out. The polygon's points, its control points and m_anchorPoints each grow by
        /// one at matching positions. Nothing happens at 20 anchors or when the element is not a
        /// polygon.
        /// </summary>
        private void Thumb_Add_Click(object sender, RoutedEventArgs e)
        {
            // Global index in the shared list, so the new anchor goes in right after the current
            // one among all shapes' anchors.
            var index = m_anchorPoints.IndexOf(m_currentAnchorPoint);
            var apoints = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            var indexValue = apoints.IndexOf(m_currentAnchorPoint);
            m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            if (m_currentpolygon == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return;
            }
            foreach (AnchorPoint anchor in m_anchorPoints)
            {
                // Every anchor re-reads its on-screen position before insertion, so the copied X
                // and Y below reflect any drag that has not yet been committed.
                anchor.UpdateLocation();
            }
            // The polygon grows to at most m_polygonMaxCount (20) anchors. This check comes after
            // UpdateLocation, so positions are refreshed even when nothing is added.
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount) return;
            string guid = m_currentpolygon.Tag.ToString();
            if (guid == null) return;

            // indexValue is −1 only if the current anchor is missing from its own Tag's list. Then
            // neither branch runs, and only the outline refresh at the end happens.
            if (indexValue >= 0 && indexValue < apoints.Count - 1)
            {
                // apoints[indexValue] is the current anchor. Its canvas X and Y seed the new
                // anchor.
                var item = apoints[indexValue];
                AnchorPoint anchorPoint = new AnchorPoint(item.X, item.Y, AnchorPointType.None, guid, m_currentAnchorPoint.Zindex);
                var thumb = anchorPoint.Draw();
                AddContentMenu(thumb);
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_DragCompleted;
                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);
                // m_anchorPoints holds the anchors of all shapes in one list. Inserting right
                // after the current anchor's global index keeps this shape's anchors in polygon
                // order, which the per-Tag IndexOf lookups rely on.
                m_anchorPoints.Insert(index + 1, anchorPoint);
                // The polygon's local copy of the same point seeds the new polygon point. The
                // anchor keeps canvas coordinates and the point keeps local ones, as everywhere
                // else.
                var afterpoint = new Point(m_currentpolygon.PointCollection[indexValue].X, m_currentpolygon.PointCollection[indexValue].Y);
                m_currentpolygon.PointCollection.Insert(indexValue + 1, afterpoint);
                // The new anchor starts on top of its neighbour with both handles equal to it. The
                // inserted segment is therefore straight and zero-length until dragged. Positions
                // 2(i+1)-1 and 2(i+1) are the incoming and outgoing handles of the new anchor i+1.
                m_currentpolygon.ContrlPointCollection.Insert(2 * (indexValue + 1) - 1, afterpoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (indexValue + 1), afterpoint);
            }
            else if (indexValue == apoints.Count - 1)
            {
                var item = apoints[indexValue];
                AnchorPoint anchorPoint = new AnchorPoint(item.X, item.Y, AnchorPointType.None, guid, m_currentAnchorPoint.Zindex);
                var thumb = anchorPoint.Draw();
                AddContentMenu(thumb);
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_DragCompleted;
                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);
                m_anchorPoints.Insert(index + 1, anchorPoint);
                var ellipseleft = Canvas.GetLeft(m_currentpolygon);
                var ellipsetop = Canvas.GetTop(m_currentpolygon);
                // For the last anchor, the new point is converted from canvas coordinates back to
                // polygon-local coordinates by subtracting the polygon's Canvas offset.
                Point afterpoint = new Point(anchorPoint.X - ellipseleft, anchorPoint.Y - ellipsetop);
                m_currentpolygon.PointCollection.Add(afterpoint);
                // Example with four anchors: the new anchor 4 gets handles at [7] and [8], and
                // anchor 0's wrapped incoming handle moves from [7] to [9], which is still the
                // last slot.
                m_currentpolygon.ContrlPointCollection.Insert(2 * (indexValue + 1) - 1, afterpoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (indexValue + 1), afterpoint);
            }
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);
        }

        /// <summary>
        /// Turns the current anchor into a curved one. Handle positions come from the polygon, are
        /// written into its control points, and are shown as the two handle thumbs with their
        /// lines. m_currentAnchorPoint must be set, and its element must be a polygon.
        /// </summary>
        private void Thumb_EnbaleBezier_Click(object sender, RoutedEventArgs e)
        {
            m_currentAnchorPoint.IsEnableBezier = true;
            m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            var index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
            double polyLeft = Canvas.GetLeft(m_currentpolygon);
            double polyTop = Canvas.GetTop(m_currentpolygon);
            Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
            Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);
            // The new handle positions come from the polygon's nearest-Bezier helper. The first
            // handle becomes the anchor's outgoing handle [2i], and the last becomes its incoming
            // handle, wrapping to the last slot for anchor 0.
            var pointCollection = m_currentpolygon.GetNearestBezierPoints(m_currentpolygon.PointCollection[index]);
            m_BezierPoint1.X = pointCollection.FirstOrDefault().X + polyLeft;
            m_BezierPoint1.Y = pointCollection.FirstOrDefault().Y + polyTop;
            m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
            m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
            m_BezierPoint2.X = pointCollection.LastOrDefault().X + polyLeft;
            m_BezierPoint2.Y = pointCollection.LastOrDefault().Y + polyTop;
            m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
            m_BezierPoint2.Tag = m_currentAnchorPoint.Key;

            m_currentpolygon.ContrlPointCollection[2 * index] = pointCollection.FirstOrDefault();
            if (index == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = pointCollection.LastOrDefault();
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * index - 1] = pointCollection.LastOrDefault();
            }
            m_BezierLine1.X1 = m_BezierPoint1.X;
            m_BezierLine1.Y1 = m_BezierPoint1.Y;
            m_BezierLine1.X2 = m_currentAnchorPoint.X;
            m_BezierLine1.Y2 = m_currentAnchorPoint.Y;

            m_BezierLine2.X1 = m_BezierPoint2.X;
            m_BezierLine2.Y1 = m_BezierPoint2.Y;
            m_BezierLine2.X2 = m_currentAnchorPoint.X;
            m_BezierLine2.Y2 = m_currentAnchorPoint.Y;

            m_BezierPoint1.IsSelected = false;
            m_BezierPoint2.IsSelected = false;

            m_BezierPoint1.Move();
            m_BezierPoint2.Move();

            // The handle thumbs are resized for the current zoom when they are shown.
            ResetThumb(m_BezierPoint1.Thumb);
            ResetThumb(m_BezierPoint2.Thumb);

            SetBezierLineVisibility(true);
        }
        /// <summary>
        /// Pressing a handle deselects every anchor, marks only the pressed handle as selected, and
        /// makes it the arrow-key target. For that target the Alt step is forced back to 1.
        /// </summary>
        private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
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
            m_currentSeletedUIelement = thumb;
        }

        private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
        }

        /// <summary>
        /// After a real move, the handles' stored X and Y are synced from their thumbs, and the
        /// gradation ratio is sent again while the blend box is shown.
        /// </summary>
        private void BezierThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                m_BezierPoint1.UpdateLocation();
                m_BezierPoint2.UpdateLocation();
                if (m_BlendPoint.IsVisibility)
                {
                    var result = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send(result.ToString(), MessageToken.ContentsMaskGradation);
                }
                UpdateMask();
            }
        }

        /// <summary>
        /// Moves one handle by the drag delta, clamped to the canvas, and adds the same clamped
        /// delta to the matching control point. The thumb and the stored point therefore stay a
        /// fixed polygon offset apart, one in canvas units and one local.
        /// </summary>
        private void BezierThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            // Both handle thumbs carry the Key of the anchor they belong to in Tag, so the owning
            // anchor and polygon are recovered from m_BezierPoint1.Tag.
            m_currentAnchorPoint = m_anchorPoints.Where(p => p.Key == m_BezierPoint1.Tag).FirstOrDefault();
            if (m_currentAnchorPoint != null)
            {
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            }
            if (m_currentpolygon == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return;
            }
            if (m_currentAnchorPoint == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentAnchorPoint is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return;
            }
            var index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
            // As for anchors, the delta is truncated to whole units.
            var changex = (int)e.HorizontalChange;
            var changey = (int)e.VerticalChange;
            var dstHor = changex;
            double dstVer = changey;
            double fin_change = dstHor;
            if (m_BezierPoint1.Thumb == thumb)
            {
                // Handles are clamped to the canvas the same way anchors are. m_BezierPoint1 edits
                // the outgoing handle [2i], and m_BezierPoint2 edits the incoming one.
                if (m_BezierPoint1.X + fin_change > m_Canvas.Width)
                {
                    fin_change = m_Canvas.Width - m_BezierPoint1.X;
                }
                if (m_BezierPoint1.X + fin_change < 0)
                {
                    fin_change = -1 * m_BezierPoint1.X;
                }
                if (m_BezierPoint1.Y + dstVer > m_Canvas.Height)
                {
                    dstVer = m_Canvas.Height - m_BezierPoint1.Y;
                }
                if (m_BezierPoint1.Y + dstVer < 0)
                {
                    dstVer = -1 * m_BezierPoint1.Y;
                }
                m_BezierPoint1.X = m_BezierPoint1.X + fin_change;
                m_BezierPoint1.Y = m_BezierPoint1.Y + dstVer;
                m_BezierPoint1.Move();
                m_BezierLine1.X1 = m_BezierPoint1.X;
                m_BezierLine1.Y1 = m_BezierPoint1.Y;
                // Adding the delta, instead of copying the thumb position, keeps the control point
                // in polygon-local coordinates.
                m_currentpolygon.ContrlPointCollection[2 * index] = new Point(
                        m_currentpolygon.ContrlPointCollection[2 * index].X + fin_change,
                        m_currentpolygon.ContrlPointCollection[2 * index].Y + dstVer);
                m_currentpolygon.Refresh(true);
            }
            else
            {
                if (m_BezierPoint2.X + fin_change > m_Canvas.Width)
                {
                    fin_change = m_Canvas.Width - m_BezierPoint2.X;
                }
                if (m_BezierPoint2.X + fin_change < 0)
                {
                    fin_change = -1 * m_BezierPoint2.X;
                }
                if (m_BezierPoint2.Y + dstVer > m_Canvas.Height)
                {
                    dstVer = m_Canvas.Height - m_BezierPoint2.Y;
                }
                if (m_BezierPoint2.Y + dstVer < 0)
                {
                    dstVer = -1 * m_BezierPoint2.Y;
                }
                m_BezierPoint2.X = m_BezierPoint2.X + fin_change;
                m_BezierPoint2.Y = m_BezierPoint2.Y + dstVer;
                m_BezierPoint2.Move();
                m_BezierLine2.X1 = m_BezierPoint2.X;
                m_BezierLine2.Y1 = m_BezierPoint2.Y;
                // The incoming handle of anchor 0 lives in the last slot.
                if (index == 0)
                {
                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(
                        m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X +
                        fin_change,
                        m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y +
                        dstVer);
                }
                else
                {
                    m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point(
                        m_currentpolygon.ContrlPointCollection[2 * index - 1].X + fin_change,
                        m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + dstVer);
                }
                m_currentpolygon.Refresh(true);
            }

            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
        }


        /// <summary>
        /// Straightens both edges at the current anchor by snapping its handles onto it. It clears
        /// the curve flag, hides the handles, and sends the blend data again if the blend box is
        /// shown.
        /// </summary>
        private void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
        {
            m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            if (m_currentpolygon == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return;
            }
            // The flag is cleared only once the polygon is known, so a failed lookup leaves the
            // anchor marked as curved.
            m_currentAnchorPoint.IsEnableBezier = false;
            var index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint); ;
            var point = m_currentpolygon.PointCollection[index];
            // Disabling the curve snaps both handles of the anchor back onto it, which makes both
            // adjoining edges straight again.
            m_currentpolygon.ContrlPointCollection[2 * index] = point;
            if (index == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = point;
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * index - 1] = point;
            }
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);

            SetBezierLineVisibility(false);
            if (m_BlendPoint.IsVisibility)
            {
                var str = m_currentpolygon.Tag.ToString();
                if (str != null) WeakReferenceMessenger.Default.Send(str, MessageToken.ContentsMaskGradationBorder);
                var result = m_BlendBorder.Width / m_BlendMaxWidth;
                WeakReferenceMessenger.Default.Send(result.ToString(), MessageToken.ContentsMaskGradation);
            }
            else
            {
                UpdateMask();
            }
        }
        /// <summary>
        /// Runs before an anchor's menu opens. It counts the anchors of the same shape and greys
        /// out Add Point at 20 and Delete Point at 3. It then records the anchor as current, so the
        /// menu commands act on it.
        /// </summary>
        private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            // Single throws if the thumb's key matches no anchor or more than one.
            AnchorPoint anchor = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            var length = m_anchorPoints.Where(p => p.Tag == anchor.Tag).ToList().Count;
            foreach (object menu in thumb.ContextMenu.Items)
            {
                MenuItem? menuItem = menu as MenuItem;
                if (menuItem != null)
                {
                    string? menuStr = menuItem.Header.ToString();
                    if (menuStr != null)
                    {
                        if (menuStr.Contains(m_ViewModel.MenuItem_AddPoint))
                        {
                            if (length >= m_polygonMaxCount)
                            {
                                menuItem.IsEnabled = false;
                            }
                            else
                            {
                                menuItem.IsEnabled = true;
                            }
                        }
                        else if (menuStr.Contains(m_ViewModel.MenuItem_DeletePoint))
                        {
                            if (length <= m_polygonMinCount)
                            {
                                menuItem.IsEnabled = false;
                            }
                            else
                            {
                                menuItem.IsEnabled = true;
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("menuStr is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            m_currentAnchorPoint = anchor;
        }
        /// <summary>
        /// Before a drag in Selector mode, the anchor re-reads its position, so the clamping in the
        /// drag handler starts from where the thumb actually is.
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (toolBar.SelectTools != SelectTools.Selector) return;
            if (sender is Thumb)
            {
                Thumb thumb = (Thumb)sender;
                var str = thumb.DataContext.ToString();
                if (str != null)
                {
                    AnchorPoint anchor = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                    anchor.UpdateLocation();
                }
            }
        }

        /// <summary>
        /// Shows a hand cursor over polygon anchors.
        /// </summary>
        private void Thumb_Polygon_OnMouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
        }
        /// <summary>
        /// Moves one anchor by the drag delta in Selector or Add mode, clamped to the canvas. Its
        /// polygon point and both of its handles move by the same amount, and for a curved anchor
        /// so do the visible handle thumbs and lines. Other modes ignore the drag. Keyboard nudges
        /// arrive here as synthetic DragDelta events.
        /// </summary>
        private void Thumb_Polygon_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (toolBar.SelectTools == SelectTools.Selector || toolBar.SelectTools == SelectTools.Add)
            {
                Thumb thumb = (Thumb)sender;
                // Single throws if the thumb's key matches no anchor or more than one.
                AnchorPoint anchor = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                var applist = m_anchorPoints.Where(p => p.Tag == anchor.Tag).ToList();
                m_currentpolygon = m_uiDictionary[anchor.Tag] as CubicBezierPolygon;
                var index = applist.IndexOf(anchor);
                // Drag deltas are truncated to whole canvas units, so anchors always move on an
                // integer grid. A delta of 0.7 does not move the anchor at all.
                var changex = (int)e.HorizontalChange;
                var changey = (int)e.VerticalChange;
                var dstHor = changex;
                double dstVer = changey;
                double fin_change = dstHor;
                // The delta is clamped so the anchor stays within 0..Width and 0..Height of the
                // canvas. Example: anchor at X=1915 on a 1920-wide canvas, dragged +12, moves only
                // +5.
                if (anchor.X + fin_change > m_Canvas.Width)
                {
                    fin_change = m_Canvas.Width - anchor.X;
                }
                if (anchor.X + fin_change < 0)
                {
                    fin_change = -1 * anchor.X;
                }
                if (anchor.Y + dstVer > m_Canvas.Height)
                {
                    dstVer = m_Canvas.Height - anchor.Y;
                }
                if (anchor.Y + dstVer < 0)
                {
                    dstVer = -1 * anchor.Y;
                }
                anchor.X = anchor.X + fin_change;
                anchor.Y = anchor.Y + dstVer;
                anchor.Move();
                // The same clamped delta goes into the polygon-local point, so the anchor and the
                // point stay a fixed polygon offset apart.
                m_currentpolygon.PointCollection[index] = new Point(
                    m_currentpolygon.PointCollection[index].X + fin_change,
                    m_currentpolygon.PointCollection[index].Y + dstVer);
                if (index == 0)
                {
                    // Moving anchor 0 shifts handle [0] and the wrapped incoming handle in the
                    // last slot. Every handle of this anchor moves with it, so curves keep their
                    // shape relative to the anchor.
                    m_currentpolygon.ContrlPointCollection[0] = new Point(
                        m_currentpolygon.ContrlPointCollection[index].X + fin_change,
                        m_currentpolygon.ContrlPointCollection[index].Y + dstVer);
                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(
                        m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X +
                        fin_change,
                        m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y +
                        dstVer);
                }
                else
                {
                    // For other anchors, [2i-1] is the incoming handle and [2i] the outgoing one.
                    // Both shift by the same clamped delta as the anchor.
                    m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point(
                        m_currentpolygon.ContrlPointCollection[2 * index - 1].X + fin_change,
                        m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + dstVer);
                    m_currentpolygon.ContrlPointCollection[2 * index] = new Point(
                        m_currentpolygon.ContrlPointCollection[2 * index].X + fin_change,
                        m_currentpolygon.ContrlPointCollection[2 * index].Y + dstVer);
                }
                if (anchor.IsEnableBezier)
                {
                    // The handles on screen are translated by the same delta as the anchor, so
                    // their lines stay attached while the anchor is dragged.
                    m_BezierPoint1.X = m_BezierPoint1.X + fin_change;
                    m_BezierPoint1.Y = m_BezierPoint1.Y + dstVer;
                    m_BezierPoint2.X = m_BezierPoint2.X + fin_change;
                    m_BezierPoint2.Y = m_BezierPoint2.Y + dstVer;
                    m_BezierLine1.X1 = m_BezierPoint1.X;
                    m_BezierLine1.Y1 = m_BezierPoint1.Y;
                    m_BezierLine1.X2 = anchor.X;
                    m_BezierLine1.Y2 = anchor.Y;
                    m_BezierLine2.X1 = m_BezierPoint2.X;
                    m_BezierLine2.Y1 = m_BezierPoint2.Y;
                    m_BezierLine2.X2 = anchor.X;
                    m_BezierLine2.Y2 = anchor.Y;
                    m_BezierPoint1.Move();
                    m_BezierPoint2.Move();
                }
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(true);
                m_currentpolygon.Refresh(true);
                // While the gradation box is shown, the shape's guid is broadcast so the receiver
                // can recompute the gradation border for the changed outline.
                if (m_BlendPoint.IsVisibility)
                {
                    var str = m_currentpolygon.Tag.ToString();
                    if (str != null) WeakReferenceMessenger.Default.Send(str, MessageToken.ContentsMaskGradationBorder);
                }
            }
        }

        /// <summary>
        /// Marks the release as handled so it does not bubble to the canvas's button-up handler.
        /// </summary>
        private void BezierBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Handled stops the canvas move handler from dragging a shape while the pointer is over
        /// the outline.
        /// </summary>
        private void BezierBorder_MouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
            e.Handled = true;
        }
        /// <summary>
        /// Opens the outline's menu immediately and enables Add Point only while the shape has
        /// fewer than 20 anchors. The other items keep whatever state AddContentMenu gave them.
        /// </summary>
        private void BezierBorder_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The right-click point is remembered in border-local coordinates for AddItem_Click,
            // which runs after the menu item is chosen.
            m_CurrentPolygonPoint = e.GetPosition(m_currentBezierBorder);
            m_currentBezierBorder.ContextMenu.IsOpen = true;
            // The outline's Tag holds the guid of the selected polygon, which SetMaskSelected
            // assigns.
            var length = m_anchorPoints.Where(p => p.Tag == (string)m_currentBezierBorder.Tag).ToList().Count;
            foreach (object menu in m_currentBezierBorder.ContextMenu.Items)
            {
                MenuItem? menuItem = menu as MenuItem;
                if (menuItem != null)
                {
                    string? menuStr = menuItem.Header.ToString();
                    if (menuStr != null)
                    {
                        if (menuStr.Contains(m_ViewModel.MenuItem_AddPoint))
                        {
                            if (length >= m_polygonMaxCount)
                            {
                                menuItem.IsEnabled = false;
                            }
                            else
                            {
                                menuItem.IsEnabled = true;
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("menuStr is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// In Add mode, a left click on the outline inserts an anchor at the clicked point of the
        /// hit segment, placed after that segment's start anchor. In other modes the click is only
        /// marked handled.
        /// </summary>
        private void BezierBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (toolBar.SelectTools == SelectTools.Add)
            {
                Point mousePoint = e.GetPosition(m_currentBezierBorder);
                var anchorList = m_anchorPoints.Where(p => p.Tag == (string)m_currentBezierBorder.Tag).ToList();
                // GetPointAndIndex maps the click to the segment index and the point on it in
                // polygon-local coordinates. An index of -1 means the click hit no segment.
                var (index, point) = m_currentBezierBorder.GetPointAndIndex(mousePoint);
                if (index == -1) return;
                // The segment index equals the index of its start anchor within the shape.
                m_currentAnchorPoint = anchorList[index];
                var anchorindex = m_anchorPoints.IndexOf(m_currentAnchorPoint);
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
                double polyLeft = Canvas.GetLeft(m_currentpolygon);
                double polyTop = Canvas.GetTop(m_currentpolygon);
                foreach (AnchorPoint anchor in m_anchorPoints)
                {
                    anchor.UpdateLocation();
                }
                // The limit is checked after UpdateLocation, as in Thumb_Add_Click.
                if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount) return;
                var guid = m_currentpolygon.Tag.ToString();
                if (guid == null) return;
                if (index >= 0 && index < anchorList.Count - 1)
                {
                    var afterpoint = point;
                    // The anchor is stored in canvas coordinates, but the polygon point stays
                    // local. That is why polyLeft and polyTop are added only here.
                    AnchorPoint anchorPoint = new AnchorPoint(afterpoint.X + polyLeft, afterpoint.Y + polyTop, AnchorPointType.None, guid, m_currentAnchorPoint.Zindex);
                    var thumb = anchorPoint.Draw();
                    AddContentMenu(thumb);
                    thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    thumb.DragDelta += Thumb_Polygon_DragDelta;
                    thumb.DragStarted += Thumb_DragStarted;
                    thumb.DragCompleted += Thumb_DragCompleted;
                    m_Canvas.Children.Add(thumb);
                    ResetThumb(thumb);
                    m_anchorPoints.Insert(anchorindex + 1, anchorPoint);
                    // Splitting segment i keeps anchor i's outgoing handle and the next anchor's
                    // incoming handle. Only the new point's own two handles start on the point
                    // itself.
                    m_currentpolygon.PointCollection.Insert(index + 1, afterpoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, afterpoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), afterpoint);
                }
                else if (index == anchorList.Count - 1)
                {
                    var afterpoint = point;
                    AnchorPoint anchorPoint = new AnchorPoint(afterpoint.X + polyLeft, afterpoint.Y + polyTop, AnchorPointType.None, guid, m_currentAnchorPoint.Zindex);
                    var thumb = anchorPoint.Draw();
                    AddContentMenu(thumb);
                    thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    thumb.DragDelta += Thumb_Polygon_DragDelta;
                    thumb.DragStarted += Thumb_DragStarted;
                    thumb.DragCompleted += Thumb_DragCompleted;
                    m_Canvas.Children.Add(thumb);
                    ResetThumb(thumb);
                    m_anchorPoints.Insert(anchorindex + 1, anchorPoint);
                    // When the last segment is hit, the new point goes at the end of
                    // PointCollection, and its handles go just before anchor 0's wrapped incoming
                    // handle.
                    m_currentpolygon.PointCollection.Add(afterpoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, afterpoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), afterpoint);
                }
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(true);
                m_currentpolygon.Refresh(true);
            }

            e.Handled = true;
        }

        private void BlendThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The gradation box shrinks symmetrically, so a handle move of dx changes its width by
            // 2·dx. The height changes proportionally, keeping the box aspect equal to the shape's
            // bounds. Example: with max 600×300, dragging +10 gives width −20 and height −10.
            var width = m_BlendBorder.Width - 2 * e.HorizontalChange;
            var height = m_BlendBorder.Height - 2 * e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth;
            // The update is applied only while the box stays within 2 units up to the full bounds.
            // Otherwise the whole step is dropped rather than clamped.
            if (width <= m_BlendMaxWidth && height <= m_BlendMaxHeight && width >= 2 && height >= 2)
            {
                // Only the horizontal part of the drag is used, and the vertical step is derived
                // from it. Moving the corner by dx while the width shrinks by 2·dx keeps the box's
                // centre fixed.
                m_BlendPoint.X = m_BlendPoint.X + e.HorizontalChange;
                m_BlendPoint.Y = m_BlendPoint.Y + e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth;
                m_BlendPoint.Move();
                m_BlendBorder.Width = width;
                m_BlendBorder.Height = height;
                Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
                Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            }
        }

        /// <summary>
        /// Sent at the end of every blend-thumb drag, even when the box did not change.
        /// </summary>
        private void BlendThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The gradation value sent out is the box width divided by the shape's bound width, so
            // it lies in (0, 1]. Example: 300 / 600 gives "0.5".
            var result = m_BlendBorder.Width / m_BlendMaxWidth;
            WeakReferenceMessenger.Default.Send(result.ToString(), MessageToken.ContentsMaskGradation);
        }
        /// <summary>
        /// Menu for the Bezier outline. Only Add Point has a click handler. The other three items
        /// are created disabled, and the outline's right-click handler only toggles Add Point.
        /// </summary>
        private void AddContentMenu(CubicBezierPolygon polygon)
        {
            polygon.ContextMenu = new ContextMenu();
            MenuItem addPointitem = new MenuItem();
            addPointitem.Header = m_ViewModel.MenuItem_AddPoint;
            addPointitem.Click += AddItem_Click;
            polygon.ContextMenu.Items.Add(addPointitem);
            MenuItem removePointitem = new MenuItem();
            removePointitem.Header = m_ViewModel.MenuItem_DeletePoint;
            removePointitem.IsEnabled = false;
            polygon.ContextMenu.Items.Add(removePointitem);
            MenuItem enableBezeritem = new MenuItem();
            enableBezeritem.Header = m_ViewModel.MenuItem_Enable;
            enableBezeritem.IsEnabled = false;
            polygon.ContextMenu.Items.Add(enableBezeritem);
            MenuItem disableBezeritem = new MenuItem();
            disableBezeritem.Header = m_ViewModel.MenuItem_Disable;
            disableBezeritem.IsEnabled = false;
            polygon.ContextMenu.Items.Add(disableBezeritem);
            polygon.ContextMenu.Opened += Polygon_ContextMenu_Opened;
        }
        /// <summary>
        /// Positional header refresh, as in the other menus, so item order must match
        /// AddContentMenu.
        /// </summary>
        private void Polygon_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu? contextMenu = sender as ContextMenu;
            if (contextMenu != null)
            {
                ((MenuItem)contextMenu.Items[0]).Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                ((MenuItem)contextMenu.Items[1]).Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                ((MenuItem)contextMenu.Items[2]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                ((MenuItem)contextMenu.Items[3]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");
            }
        }
        /// <summary>
        /// Menu form of the Add-mode outline click. It inserts an anchor at the outline point found
        /// from the saved right-click position.
        /// </summary>
        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            var anchorList = m_anchorPoints.Where(p => p.Tag == (string?)m_currentBezierBorder.Tag).ToList();
            // This uses the position saved when the border's context menu was opened by
            // right-click, not the current mouse position.
            var (index, point) = m_currentBezierBorder.GetPointAndIndex(m_CurrentPolygonPoint);
            if (index == -1) return;
            // The segment index picks the start anchor, as in BezierBorder_MouseLeftButtonDown.
            m_currentAnchorPoint = anchorList[index];
            var anchorindex = m_anchorPoints.IndexOf(m_currentAnchorPoint);
            m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            double polyLeft = Canvas.GetLeft(m_currentpolygon);
            double polyTop = Canvas.GetTop(m_currentpolygon);
            foreach (AnchorPoint anchor in m_anchorPoints)
            {
                anchor.UpdateLocation();
            }
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount) return;
            var guid = m_currentpolygon.Tag.ToString();
            if (guid == null) return;
            if (index >= 0 && index < anchorList.Count - 1)
            {
                var afterpoint = point;
                AnchorPoint anchorPoint = new AnchorPoint(afterpoint.X + polyLeft, afterpoint.Y + polyTop, AnchorPointType.None, guid, m_currentAnchorPoint.Zindex);
                var thumb = anchorPoint.Draw();
                AddContentMenu(thumb);
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_DragCompleted;
                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);
                m_anchorPoints.Insert(anchorindex + 1, anchorPoint);
                m_currentpolygon.PointCollection.Insert(index + 1, afterpoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, afterpoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), afterpoint);
            }
            else if (index == anchorList.Count - 1)
            {
                var afterpoint = point;
                AnchorPoint anchorPoint = new AnchorPoint(afterpoint.X + polyLeft, afterpoint.Y + polyTop, AnchorPointType.None, guid, m_currentAnchorPoint.Zindex);
                var thumb = anchorPoint.Draw();
                AddContentMenu(thumb);
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_DragCompleted;
                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);
                m_anchorPoints.Insert(anchorindex + 1, anchorPoint);
                m_currentpolygon.PointCollection.Add(afterpoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, afterpoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), afterpoint);
            }
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);
        }
        /// <summary>
        /// Anchor thumb menu with Add, Delete, Enable curve and Disable curve, in the order
        /// ContextMenu_Opened relies on. Disable starts greyed out until the menu opens and
        /// re-evaluates it.
        /// </summary>
        private void AddContentMenu(Thumb m_thumb)
        {
            m_thumb.ContextMenu = new ContextMenu();
            m_thumb.ContextMenu.Opened += ContextMenu_Opened;
            // Right-click is hooked here so the anchor becomes current before its menu opens.
            m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
            MenuItem AddPointitem = new MenuItem();
            AddPointitem.Header = m_ViewModel.MenuItem_AddPoint;
            AddPointitem.Click += Thumb_Add_Click;
            m_thumb.ContextMenu.Items.Add(AddPointitem);

            MenuItem removePointitem = new MenuItem();
            removePointitem.Header = m_ViewModel.MenuItem_DeletePoint;
            removePointitem.Click += Thumb_Remove_Click;
            m_thumb.ContextMenu.Items.Add(removePointitem);

            MenuItem enableBezeritem = new MenuItem();
            enableBezeritem.Header = m_ViewModel.MenuItem_Enable;
            enableBezeritem.Click += Thumb_EnbaleBezier_Click;
            m_thumb.ContextMenu.Items.Add(enableBezeritem);
            MenuItem disableBezeritem = new MenuItem();
            disableBezeritem.Header = m_ViewModel.MenuItem_Disable;
            disableBezeritem.Click += Thumb_DisableBezier_Click;
            disableBezeritem.IsEnabled = false;
            m_thumb.ContextMenu.Items.Add(disableBezeritem);
        }
        /// <summary>
        /// Shows or hides both handle thumbs and both handle lines together.
        /// </summary>
        private void SetBezierLineVisibility(bool isVisible)
        {
            if (isVisible)
            {
                m_BezierPoint1.IsVisibility = true;
                m_BezierPoint2.IsVisibility = true;
                m_BezierLine1.Visibility = System.Windows.Visibility.Visible;
                m_BezierLine2.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                m_BezierPoint1.IsVisibility = false;
                m_BezierPoint2.IsVisibility = false;
                m_BezierLine1.Visibility = System.Windows.Visibility.Hidden;
                m_BezierLine2.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns an inverted grayscale copy of a bitmap. A 1-bit-per-pixel source is used as it
        /// is. Any other source is converted to Gray8 first, so colour is lost. The result is
        /// always at 96 DPI, whatever the source DPI.
        /// </summary>
        private BitmapSource InvertIMG(BitmapSource bitmapImage)
        {
            BitmapSource img = bitmapImage.Format.BitsPerPixel == 1 ? bitmapImage : new FormatConvertedBitmap(bitmapImage, PixelFormats.Gray8, null, 0);
            //计算图像一行数据的字节数
            int stride = (img.PixelWidth * img.Format.BitsPerPixel + 31) / 32 * 4;
            //定义图像字节数组，长度为 每行字节数 * 高度
            byte[] bits = new byte[img.PixelHeight * stride];
            //将图像数据复制到字节数组中
            img.CopyPixels(bits, stride, 0);
            // Every byte of a row's pixel data is inverted, k = row·stride + byte: one pixel in
            // Gray8, eight pixels at 1 bit per pixel. The result is rebuilt as Gray8, or as
            // BlackWhite when the source is 1 bit per pixel.
            for (int i = 0; i < img.PixelHeight; ++i)
            {
                // Only bytes that hold pixels are inverted, and row padding is left untouched.
                // Example: a 1001-pixel Gray8 row has stride (8008 + 31) / 32 × 4 = 1004, but only
                // its first 1001 bytes are inverted.
                for (int j = 0; j < (img.PixelWidth * img.Format.BitsPerPixel + 7) / 8; ++j)
                {
                    //根据横纵坐标计算像素对应的字节数组元素下标
                    int k = i * stride + j;
                    //将指定像素点的rgb值反色后重新赋值
                    bits[k] = (byte)(255 - bits[k]);
                }
            }
            //返回处理后的图像
            return img.Format.BitsPerPixel == 1 ? BitmapSource.Create(img.PixelWidth, img.PixelHeight, 96, 96, PixelFormats.BlackWhite, null, bits, stride) : BitmapSource.Create(img.PixelWidth, img.PixelHeight, 96, 96, PixelFormats.Gray8, null, bits, stride);
        }

        // Update Blend

        /// <summary>
        /// Blend Area
        /// </summary>
        public void GradationBlend(string guid, bool isGradation, double gradation, bool isInvert, bool isUpdateImage = false)
        {
            // Applies or removes the gradation fill of the shape under guid. With gradation off,
            // the blend box and thumb are hidden, a shape gets a solid fill, and images are left
            // untouched. With gradation on, polygons and ellipses get a blend box sized by the
            // gradation value, and the blend image is redrawn only when isUpdateImage is set.
            if (!isGradation)
            {
                m_BlendBorder.Visibility = Visibility.Hidden;
                m_BlendPoint.IsVisibility = false;
                if (m_uiDictionary.ContainsKey(guid))
                {
                    var uielement = m_uiDictionary[guid];
                    if (uielement is Shape)
                    {
                        Shape shape = uielement as Shape;
                        if (shape != null)
                        {
                            // Without gradation, the shape fill is solid white when inverted and
                            // solid black otherwise.
                            if (isInvert)
                            {
                                shape.Fill = Brushes.White;
                            }
                            else
                            {
                                shape.Fill = Brushes.Black;
                            }
                        }
                        else
                        {
                            try
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                            }
                            catch (InvalidOperationException e)
                            {
                                LogUtils.Error(e);
                            }
                        }
                    }
                }
            }
            else
            {
                if (m_uiDictionary.ContainsKey(guid))
                {
                    var uielement = m_uiDictionary[guid];
                    // Images are not Shapes, so they never get a blend.
                    if (uielement is Shape)
                    {
                        // Inverted masks never get a gradation fill. The method returns before any
                        // blend box is drawn.
                        if (isInvert) return;
                        if (uielement is CubicBezierPolygon)
                        {
                            // The gradation value sets the box size directly. The ratio sent back
                            // later is box width divided by bound width.
                            PolygonBlend((CubicBezierPolygon)uielement, gradation, isUpdateImage);
                        }
                        else if (uielement is Ellipse)
                        {
                            EllipseBlend((Ellipse)uielement, gradation, isUpdateImage);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets up the blend box for a polygon from its bounding rect and, when asked, renders a
        /// new gradation fill through OpencvUtilController. The bound size stored here limits the
        /// blend thumb and is the denominator of the ratio sent by the drag handlers.
        /// </summary>
        private void PolygonBlend(CubicBezierPolygon polygon, double gradation, bool isUpdateImage = false)
        {
            // basePoint is the top-left of the bounding rect relative to the polygon's Canvas
            // position. points is passed unchanged to the native helper.
            var (boundWith, boundheigh, basePoint, points) = polygon.GetboundRectWidthHeight();
            m_BlendMaxHeight = boundheigh;
            m_BlendMaxWidth = boundWith;
            double polyTop = Canvas.GetTop(polygon);
            double polyLeft = Canvas.GetLeft(polygon);
            int polyindex = Canvas.GetZIndex(polygon);
            m_BlendBorder.Tag = polygon.Tag;
            // The blend box is the shape's bounding rect scaled by gradation and centred in it.
            // Example: bounds 600×300 and gradation 0.5 give a 300×150 box inset by 150 and 75.
            m_BlendBorder.Width = m_BlendMaxWidth * gradation; //正方形にしないとダメかも
            m_BlendBorder.Height = m_BlendMaxHeight * gradation;
            m_BlendPoint.IsVisibility = true;
            m_BlendBorder.Visibility = Visibility.Visible;
            m_BlendPoint.Key = polygon.Tag.ToString();
            m_BlendPoint.X = polyLeft + basePoint.X + (m_BlendMaxWidth - m_BlendBorder.Width) / 2;
            m_BlendPoint.Y = polyTop + basePoint.Y + (m_BlendMaxHeight - m_BlendBorder.Height) / 2;
            // The box and its thumb sit one level above the polygon so they stay visible over its
            // fill.
            m_BlendPoint.Zindex = polyindex + 1;
            m_BlendPoint.Move();
            Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
            Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            Panel.SetZIndex(m_BlendBorder, polyindex + 1);
            // The bitmap size is the bound size truncated to whole pixels. A bound narrower than
            // one pixel gives 0, which makes the Bitmap constructor throw, so the catch below
            // returns.
            int width = (int)boundWith;
            int height = (int)boundheigh;
            // The blend image is regenerated only for gradation in (0, 1] and only when
            // isUpdateImage is set. Otherwise just the box is repositioned.
            if (gradation > 0 && gradation <= 1)
            {
                if (isUpdateImage)
                {
                    System.Drawing.Bitmap mat = null;
                    try
                    {
                        mat = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        var bmpData = mat.LockBits(new System.Drawing.Rectangle(0, 0, mat.Width, mat.Height),
                            System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        int cvStride = bmpData.Stride;
                        OpencvUtilController opencv = new OpencvUtilController();
                        // The native helper writes the blended mask straight into the locked 32bpp
                        // ARGB buffer. Stride must come from the lock, because rows may be padded.
                        opencv.PolygonMaskBlend(bmpData.Scan0, width, height, cvStride, points,
                            m_BlendBorder.Width / m_BlendMaxWidth);

                        mat.UnlockBits(bmpData);
                        // The image brush stretches the rendered bitmap over the polygon's bounds.
                        polygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(mat));
                    }
                    catch
                    {
                        // Any failure leaves the previous fill in place, and finally still
                        // disposes the bitmap. Disposing after the brush is built is possible
                        // because the conversion has already copied the pixels into a PNG stream,
                        // which is loaded at EndInit.
                        return;
                    }
                    finally
                    {
                        if (mat != null)
                        {
                            mat.Dispose();
                            mat = null;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Works like PolygonBlend, but the bounds are the ellipse's own Width and Height at its
        /// Canvas position, with no bounding-rect offset.
        /// </summary>
        private void EllipseBlend(Ellipse ellipse, double gradation, bool isUpdateImage = false)
        {
            m_BlendMaxHeight = ellipse.Height;
            m_BlendMaxWidth = ellipse.Width;
            double top = Canvas.GetTop(ellipse);
            double left = Canvas.GetLeft(ellipse);
            int index = Panel.GetZIndex(ellipse);
            m_BlendBorder.Tag = ellipse.Tag;
            m_BlendBorder.Width = m_BlendMaxWidth * gradation; //正方形にしないとダメかも
            m_BlendBorder.Height = m_BlendMaxHeight * gradation;
            m_BlendPoint.Key = ellipse.Tag.ToString();
            m_BlendPoint.X = left + (m_BlendMaxWidth - m_BlendBorder.Width) / 2;
            m_BlendPoint.Y = top + (m_BlendMaxHeight - m_BlendBorder.Height) / 2;
            m_BlendPoint.Zindex = index + 1;
            m_BlendPoint.Move();
            m_BlendPoint.IsVisibility = true;
            m_BlendBorder.Visibility = Visibility.Visible;
            Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
            Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            Panel.SetZIndex(m_BlendBorder, index + 1);

            int width = (int)ellipse.Width;
            int height = (int)ellipse.Height;
            // For ellipses the range is open at 1, so gradation 1 or 0 falls through to a plain
            // black fill.
            if (gradation > 0 && gradation < 1)
            {
                if (isUpdateImage)
                {
                    System.Drawing.Bitmap mat = null;
                    try
                    {
                        mat = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        var bmpData = mat.LockBits(new System.Drawing.Rectangle(0, 0, mat.Width, mat.Height),
                            System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        int cvStride = bmpData.Stride;
                        OpencvUtilController opencv = new OpencvUtilController();
                        opencv.EllipseMaskBlend(bmpData.Scan0, width, height, cvStride,
                            m_BlendBorder.Width / m_BlendMaxWidth);

                        mat.UnlockBits(bmpData);
                        ellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(mat));
                    }
                    catch
                    {
                        return;
                    }
                    finally
                    {
                        if (mat != null)
                        {
                            mat.Dispose();
                            mat = null;
                        }
                    }
                }
            }
            else
            {
                ellipse.Fill = Brushes.Black;
            }
        }
        /// <summary>
        /// Converts a System.Drawing bitmap into a WPF bitmap by saving it as PNG in memory and
        /// decoding it again. PNG keeps the alpha channel, so transparent parts of a blend stay
        /// transparent.
        /// </summary>
        private BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            //根据Bitmap类实例中所有数据的字节大小，开辟一个相等的二进制空间
            MemoryStream ms = new MemoryStream();
            //将Bitmap对象以png 的格式存入内存流中
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            //内存流的位置成为当前流的起始位置  
            ms.Position = 0;
            //构造一个BitmapSource位图资源
            System.Windows.Media.Imaging.BitmapImage bitmapSource = new System.Windows.Media.Imaging.BitmapImage();
            //初始化一个新的，空的System.Windows.Media.Imaging.BitmapImage
            bitmapSource.BeginInit();
            //位图资源以流的形式提供
            bitmapSource.StreamSource = ms;
            //将数据全部加载到内存中，将断开位图与数据源之间的任何连接
            bitmapSource.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            //完成对当前对象初始化过程
            bitmapSource.EndInit();
            //返回转换好的bitmapSource
            return bitmapSource;
        }


        private int CheckIsOutSide(AnchorPoint anchorPoint)
        {
            int diff = 0;
            return diff;
        }
        /// <summary>
        /// 枠が外側に行かないように補正する
        /// </summary>
        /// <param name="frameworkElement">任意の図形</param>
        /// <param name="dstleft">場所X</param>
        /// <param name="dsttop">場所Y</param>
        private void CheckIsOutSide(FrameworkElement frameworkElement, ref double dstleft, ref double dsttop)
        {
            // Ellipses and images are not clamped and may be moved off the canvas.
            if (frameworkElement is Ellipse || frameworkElement is Image)
            {
            }
            else if (frameworkElement is CubicBezierPolygon)
            {
                CubicBezierPolygon? cubicBezierPolygon = frameworkElement as CubicBezierPolygon;
                if (cubicBezierPolygon != null)
                {
                    // The polygon's bounding rect is kept inside the canvas. topleft is the rect's
                    // corner relative to the Canvas position, so the clamp is applied to dstleft +
                    // topleft and converted back. Example: topleft.X=20 and dstleft=−30 give
                    // newx=−10, which is clamped to 0, so dstleft becomes −20.
                    var (width, height, topleft, alllist) = cubicBezierPolygon.GetboundRectWidthHeight();
                    double newx = dstleft + topleft.X;
                    double newy = dsttop + topleft.Y;
                    if (newx < 0)
                    {
                        newx = 0;
                        dstleft = newx - topleft.X;
                    }
                    if (newy < 0)
                    {
                        newy = 0;
                        dsttop = newy - topleft.Y;
                    }

                    // The far edges are checked after the near ones. A shape larger than the
                    // canvas therefore ends up aligned to the right and bottom edges.
                    if (newy + height > m_Canvas.Height)
                    {
                        newy = m_Canvas.Height - height;
                        dsttop = newy - topleft.Y;
                    }
                    if (newx + width > m_Canvas.Width)
                    {
                        newx = m_Canvas.Width - width;
                        dstleft = newx - topleft.X;
                    }
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null"));
                    }
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                    }
                }
            }
        }
        // Canvas
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            // Shift plus an arrow key scrolls the view instead of nudging the selection.
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                if (e.Key == Key.Left)
                {
                    // InvalidateRequerySuggested asks WPF to re-evaluate command states before the
                    // ScrollViewer scrolls one line.
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineLeft();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineRight();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineUp();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineDown();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
            }
            // Plus calls gridZoomOut_Click, which raises Scale by 0.01, and minus calls
            // gridZoomIn_Click, which lowers it. Scale stays within 0.1..1, matching the slider
            // range.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Add) ||
                    e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
            {
                // The zoom keys are checked before the selection test, so they work when nothing
                // is selected.
                gridZoomOut_Click(new object(), new RoutedEventArgs());
                m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) ||
                     e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                gridZoomIn_Click(new object(), new RoutedEventArgs());
                m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            // Without a selection, only the scroll and zoom keys above have any effect.
            if (m_currentSeletedUIelement == null) return;
            double scale = 1;
            // pushX and pushY are one-unit steps in canvas space, before the flip and Alt
            // adjustments.
            double pushX = 0;
            double pushY = 0;
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
            {
                pushX = -1;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                pushY = -1;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                pushX = 1;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                pushY = 1;
            }
            // Any other key is left unhandled, so normal key processing continues.
            if (pushX == 0 && pushY == 0) return;
            // When the view is flipped, the nudge direction is reversed so the arrow key matches
            // the on-screen direction.
            if (m_ViewModel.FlipX == -1)
            {
                pushX = -pushX;
            }
            if (m_ViewModel.FlipY == -1)
            {
                pushY = -pushY;
            }
            // Marks the nudge, so KeyUp refreshes the mask once the key is released.
            m_IskeyboradMove = true;
            if (m_currentSeletedUIelement is Thumb)
            {
                // Alt gives a 4-unit step for anchors. Bezier handles always move 1 unit.
                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    scale = 4;
                }
                if (m_currentSeletedUIelement == m_BezierPoint1.Thumb || m_currentSeletedUIelement == m_BezierPoint2.Thumb)
                {
                    scale = 1;
                }

                if (m_currentSeletedUIelement is Thumb thumb)
                {
                    // The nudge is raised as a synthetic DragDelta, so keyboard moves reuse the
                    // same clamping and control-point updates as mouse drags.
                    var routedEvent = new DragDeltaEventArgs(pushX * scale, pushY * scale);
                    thumb.RaiseEvent(routedEvent);
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("thumb is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            else
            {
                // Shapes always move one unit per press. Alt only changes the step for anchor
                // thumbs.
                MoveElement(m_currentSeletedUIelement, pushX * scale, pushY * scale);
            }
            e.Handled = true;
        }
        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (m_IskeyboradMove)
            {
                if (e.KeyStates == Keyboard.GetKeyStates(Key.Left) ||
                    e.KeyStates == Keyboard.GetKeyStates(Key.Right) ||
                    e.KeyStates == Keyboard.GetKeyStates(Key.Up) ||
                    e.KeyStates == Keyboard.GetKeyStates(Key.Down)
                    )
                {
                    // The mask is refreshed once on arrow-key release, not per repeat, and it runs
                    // off the UI thread.
                    Task task = new(UpdateMask);
                    task.Start();
                }
            }
        }

        #region ZoomTool
        /// <summary>
        /// Lowers Scale by 0.01, down to a floor of 0.1, then rescales thumbs and strokes. Example:
        /// 0.105 is below 0.11, so it snaps to 0.1 instead of dropping to 0.095.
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
            ResetScale();
        }
        /// <summary>
        /// Raises Scale by 0.01, up to 1. Example: 0.995 is at least 0.99, so it snaps to 1 instead
        /// of reaching 1.005.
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
            ResetScale();
        }
        /// <summary>
        /// Rescales thumbs and strokes, then keeps the view's relative scroll position. The scroll
        /// adjustment is skipped when either value is 0 or less, which keeps
        /// AdjustViewScrollPosition from dividing by zero.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var beforesscale = e.OldValue;
            var afterScale = e.NewValue;
            ResetScale();
            if (beforesscale > 0 && afterScale > 0)
            {
                AdjustViewScrollPosition(beforesscale, afterScale);
            }
        }
        private void ResetThumb(Thumb thumb)
        {
            double offset;
            TranslateTransform translateTransform = new TranslateTransform();
            // The style is compared by reference with the ThumbDiamondStyle resource to choose the
            // offset formula.
            if (thumb.Style == thumb.FindResource("ThumbDiamondStyle") as Style)
            {
                // Thumbs are sized 10/Scale so they stay 10 pixels on screen. The translate offset
                // re-centres the enlarged thumb on its point. Example: Scale 0.5 gives size 20 and
                // offset −5. Diamond thumbs are rotated squares, so their offset uses the diagonal
                // (√2) and applies to X only.
                offset = Math.Sqrt(2) * (10 - 10 / m_ViewModel.Scale) / 2;
                translateTransform.X = offset;
            }
            else
            {
                offset = (10 - 10 / m_ViewModel.Scale) / 2;
                translateTransform.X = offset;
                translateTransform.Y = offset;
            }
            ScaleTransform scaleTransform = new ScaleTransform();
            // Border width is divided by Scale too, which keeps a one-pixel outline at any zoom.
            thumb.BorderThickness = new Thickness(1 / m_ViewModel.Scale);
            thumb.RenderTransform = translateTransform;
            thumb.Height = 10 / m_ViewModel.Scale;
            thumb.Width = 10 / m_ViewModel.Scale;
        }
        /// <summary>
        /// Resizes every thumb and line on the canvas for the current Scale, then rescales the
        /// shared outlines. Elements not yet on the canvas are sized later, when they are added.
        /// </summary>
        public void ResetScale()
        {
            if (m_Canvas != null)
            {
                foreach (var child in m_Canvas.Children)
                {
                    if (child is Thumb)
                    {
                        Thumb? thumbpoint = child as Thumb;
                        if (thumbpoint != null)
                        {
                            ResetThumb(thumbpoint);
                        }
                        else
                        {
                            try
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("thumbpoint is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    }
                    else if (child is Line)
                    {
                        Line? line = child as Line;
                        if (line != null)
                        {
                            line.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                        }
                        else
                        {
                            try
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("line is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    }
                }
            }
            // Selection strokes and dash lengths are rescaled the same way. The Bezier outline
            // uses 5/Scale, so it is wider and easier to hit than the 2/Scale borders.
            m_currentBezierBorder.StrokeThickness = 5 / m_ViewModel.Scale;
            m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            m_BlendBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            if (m_currentBorder.StrokeDashArray != null)
            {
                m_currentBorder.StrokeDashArray = new DoubleCollection() { 2 / m_ViewModel.Scale };
            }
            // A selected image re-announces its guid so receivers can redraw anything that depends
            // on the new scale.
            if (m_currentSeletedUIelement is Image)
            {
                var str = m_currentSeletedUIelement.Tag.ToString();
                if (str != null) WeakReferenceMessenger.Default.Send(str, MessageToken.ContentsMaskSelectedChange);
            }
        }

        /// <summary>
        /// ズーム後の表示領域の中心を調整する
        /// </summary>
        /// <param name="beforeScale">ズーム前</param>
        /// <param name="afterScale">ズーム後</param>
        private void AdjustViewScrollPosition(double beforeScale, double afterScale)
        {
            // Keeps the view on the same relative spot when the zoom changes. It predicts the new
            // scroll extent and scales the offsets to it.
            if (beforeScale == afterScale)
            {
                return;
            }
            double horizontalOffset = 0;
            double verticalOffset = 0;

            // The Viewbox margins do not scale, so they are taken out of the extent before it is
            // scaled.
            double viewboxMarginHorizontal = gridViewbox.Margin.Left + gridViewbox.Margin.Right;
            double viewboxMarginVertical = gridViewbox.Margin.Top + gridViewbox.Margin.Bottom;

            // X方向
            double beforeRight = mainsv.ExtentWidth - mainsv.ViewportWidth;
            // The new scroll extent is predicted from the old one. Only the content part scales
            // and the Viewbox margin does not. The offset keeps the same fraction of the
            // scrollable range. Example: offset 100 of 400 scrollable, growing to 800, becomes
            // 200. If content newly overflows, the view is centred.
            double afterRight = (mainsv.ExtentWidth - viewboxMarginHorizontal) * afterScale / beforeScale + viewboxMarginHorizontal - mainsv.ViewportWidth;

            if (beforeRight > 0 && afterRight > 0)
            {
                horizontalOffset = mainsv.HorizontalOffset * afterRight / beforeRight;
            }
            else if (afterRight > 0)
            {
                horizontalOffset = afterRight * 0.5;
            }
            // Y方向
            double beforeBottom = mainsv.ExtentHeight - mainsv.ViewportHeight;
            double afterBottom = (mainsv.ExtentHeight - viewboxMarginVertical) * afterScale / beforeScale + viewboxMarginVertical - mainsv.ViewportHeight;

            if (beforeBottom > 0 && afterBottom > 0)
            {
                verticalOffset = mainsv.VerticalOffset * afterBottom / beforeBottom;
            }
            else if (afterBottom > 0)
            {
                verticalOffset = afterBottom * 0.5;
            }

            // An offset left at 0 means the content fits, and the view scrolls back to the origin
            // on that axis.
            mainsv.ScrollToHorizontalOffset(horizontalOffset);
            mainsv.ScrollToVerticalOffset(verticalOffset);
        }
        #endregion
        private void gridContainer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            //Shift押下時でShiftスクロールに対応していない場合を対策
            if (Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftShift))
            {
                // One wheel notch (Delta 120) scrolls 24 pixels horizontally. Wheel-up moves left.
                double offset = e.Delta / 5d;
                offset = mainsv.HorizontalOffset - offset;
                mainsv.ScrollToHorizontalOffset(offset);
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
            }
        }
        /// <summary>
        /// Rotates the camera of the clicked exposure entry by 90 degrees and applies the new
        /// orientation together with the current flip. It then captures a new frame if a content
        /// area is set, and clears detected grids. The button's DataContext must be an
        /// ExposureInfoArea, or nothing happens.
        /// </summary>
        private void BtnRotationAngle_Click(object sender, RoutedEventArgs e)
        {
            Wpf.Ui.Controls.Button? button = sender as Wpf.Ui.Controls.Button;
            if (button == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("button is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return;
            }
            ExposureInfoArea? exposureInfo = button.DataContext as ExposureInfoArea;
            if (exposureInfo != null)
            {
                var cameraModel = MasterDataManager.Default.GetObject(exposureInfo.CameraID) as CameraObject;
                CameraController cameraController = null;
                if (cameraModel != null)
                {
                    // The controller is fetched from ProjectManager by the camera object's id.
                    cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraModel.ObjId) as CameraController;
                    if (cameraController != null)
                    {
                        // The angle cycles 0 → 90 → 180 → 270 → 0. The model, the exposure info
                        // and the camera orientation are updated together.
                        cameraModel.SettingInfo.RotationAngle += 90;
                        if (cameraModel.SettingInfo.RotationAngle > 270)
                        {
                            cameraModel.SettingInfo.RotationAngle = 0;
                        }
                        exposureInfo.RotationAngle = cameraModel.SettingInfo.RotationAngle;
                        cameraController.SetCamImageDirection(GetCamImageFlipTypes(cameraModel.SettingInfo.IsFlip),
                            GetCamImageRotation(cameraModel.SettingInfo.RotationAngle));
                        if (!string.IsNullOrEmpty(exposureInfo.ContentAreaID))
                        {
                            // After reorienting, a fresh frame is captured into the content area's
                            // testK\CamNNN folder, with the index zero-padded to 3 digits (2 →
                            // Cam002), and live view is stopped.
                            string resultImagePath = cameraCapture(cameraController, exposureInfo.ContentAreaID, exposureInfo.CameraLayoutIndex);
                            exposureInfo.ResultImagePath = resultImagePath;
                        }
                        // Any orientation change clears detected grids and filters for every
                        // layout of this camera's content area, because earlier detections no
                        // longer match the image.
                        ClearDaetctGrid(cameraModel.ObjId);
                    }
                }
                // A missing camera model or controller is only reported to the log. The exceptions
                // are thrown and caught right here.
                try
                {
                    if (cameraModel == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                    }
                    if (cameraController == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraController is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }
        /// <summary>
        /// Sets the camera to flipped while keeping its rotation, captures a new frame if a content
        /// area is set, and clears detected grids.
        /// </summary>
        private void rbnFlip_Click(object sender, RoutedEventArgs e)
        {
            RadioButton? button = sender as RadioButton;
            if (button == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("button is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return;
            }
            ExposureInfoArea? exposureInfo = button.DataContext as ExposureInfoArea;
            if (exposureInfo != null)
            {
                var cameraModel = MasterDataManager.Default.GetObject(exposureInfo.CameraID) as CameraObject;
                CameraController cameraController = null;
                if (cameraModel != null)
                {
                    cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraModel.ObjId) as CameraController;
                    if (cameraController != null)
                    {
                        // The chained assignment gives the camera model and the exposure entry the
                        // same flip value.
                        exposureInfo.IsFlip
                            = cameraModel.SettingInfo.IsFlip
                            = true;
                        // Flip always means a vertical flip, whatever the current rotation, and
                        // rotation is reapplied with it.
                        cameraController.SetCamImageDirection(CamImageFlipTypes.Flip,
                            GetCamImageRotation(cameraModel.SettingInfo.RotationAngle));
                        if (!string.IsNullOrEmpty(exposureInfo.ContentAreaID))
                        {
                            string resultImagePath = cameraCapture(cameraController, exposureInfo.ContentAreaID, exposureInfo.CameraLayoutIndex);
                            exposureInfo.ResultImagePath = resultImagePath;
                        }
                        ClearDaetctGrid(cameraModel.ObjId);
                    }
                }
                try
                {
                    if (cameraModel == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                    }
                    if (cameraController == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraController is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }
        /// <summary>
        /// Clears the flip while keeping the rotation. Otherwise it follows the same steps as
        /// rbnFlip_Click.
        /// </summary>
        private void rbnStay_Click(object sender, RoutedEventArgs e)
        {
            RadioButton? button = sender as RadioButton;
            if (button == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("button is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return;
            }
            ExposureInfoArea? exposureInfo = button.DataContext as ExposureInfoArea;
            if (exposureInfo != null)
            {
                var cameraModel = MasterDataManager.Default.GetObject(exposureInfo.CameraID) as CameraObject;
                CameraController cameraController = null;
                if (cameraModel != null)
                {
                    cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, cameraModel.ObjId) as CameraController;
                    if (cameraController != null)
                    {
                        exposureInfo.IsFlip
                            = cameraModel.SettingInfo.IsFlip
                            = false;
                        cameraController.SetCamImageDirection(CamImageFlipTypes.None,
                            GetCamImageRotation(cameraModel.SettingInfo.RotationAngle));
                        if (!string.IsNullOrEmpty(exposureInfo.ContentAreaID))
                        {
                            string resultImagePath = cameraCapture(cameraController, exposureInfo.ContentAreaID, exposureInfo.CameraLayoutIndex);
                            exposureInfo.ResultImagePath = resultImagePath;
                        }
                        ClearDaetctGrid(cameraModel.ObjId);
                    }
                }
                try
                {
                    if (cameraModel == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null"));
                    }
                    if (cameraController == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraController is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Resets every layout of the content area that uses this camera: object filters are
        /// emptied and grid detection is marked as not done. ContentsAreaClearDetectGridDone then
        /// carries the content area's ObjId.
        /// </summary>
        private void ClearDaetctGrid(string cameraId)
        {
            var contents = MasterDataManager.Default.GetContentAreasByCameraId(cameraId);
            // ToList takes a snapshot of the layouts before ForEach runs.
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
            {
                item.PjObjectFilterList.Clear();
            });
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
            {
                item.IsDetectGridDone = false;
            });
            WeakReferenceMessenger.Default.Send(contents.ObjId, MessageToken.ContentsAreaClearDetectGridDone);
        }

        /// <summary>
        /// Captures one frame to workspace\contentAreaId\testK\CamNNN\ContentsArea_Capture.png,
        /// stops live view and returns that path. The folder is created if it is missing.
        /// </summary>
        private string cameraCapture(CameraController cameraController, string contentAreaId, int cameraIndex)
        {
            string tmpRootDir = ProjectManager.GetInstance().GetWorkspace() + @"\" + contentAreaId + @"\testK";
            string camDir = tmpRootDir + string.Format(@"\Cam{0:D3}", cameraIndex);
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(camDir);
            string result = camDir + @"\ContentsArea_Capture.png";
            // The capture runs before StopCameraLive.
            cameraController.Capture(result);
            cameraController.StopCameraLive();
            return result;
        }

        /// <summary>
        /// Maps degrees to the controller's rotation enum. The default label covers every other
        /// value.
        /// </summary>
        private CamImageRotationTypes GetCamImageRotation(int Rotation)
        {
            CamImageRotationTypes rotation = CamImageRotationTypes.Rotation_0;
            switch (Rotation)
            {
                // Any angle other than 90, 180 or 270 maps to no rotation.
                default:
                case 0:
                    rotation = CamImageRotationTypes.Rotation_0;
                    break;
                case 90:
                    rotation = CamImageRotationTypes.Rotation_90;
                    break;
                case 180:
                    rotation = CamImageRotationTypes.Rotation_180;
                    break;
                case 270:
                    rotation = CamImageRotationTypes.Rotation_270;
                    break;
            }
            return rotation;
        }

        /// <summary>
        /// Maps the stored flip flag to the controller's flip enum.
        /// </summary>
        private LorviZa.Service.CamImageFlipTypes GetCamImageFlipTypes(bool isFlip)
        {
            LorviZa.Service.CamImageFlipTypes camFlip = LorviZa.Service.CamImageFlipTypes.None;
            if (isFlip)
            {
                camFlip = LorviZa.Service.CamImageFlipTypes.Flip;
            }
            else
            {
                camFlip = LorviZa.Service.CamImageFlipTypes.None;
            }

            return camFlip;
        }

        /// <summary>
        /// Redraws the overlay as a translucent black layer over the whole canvas, with the given
        /// polygon's area painted opaque black on top. Only this one polygon is drawn, so a later
        /// call for another polygon replaces it. Returns at once when there is no overlay.
        /// </summary>
        public void UIElementMask(CubicBezierPolygon polygon)
        {
            if (m_drawGroup == null) return;
            // Open() replaces the drawing group's previous content, so the overlay is redrawn from
            // scratch each call. A translucent black layer (alpha 170) covers the whole canvas,
            // and the polygon's area is then painted fully opaque on top.
            DrawingContext drawingContext = m_drawGroup.Open();
            polygon.DefineMaskGeometry();
            Rect regionRect = new Rect(0, 0, m_Canvas.ActualWidth, m_Canvas.ActualHeight);
            RectangleGeometry clipRect = new RectangleGeometry(regionRect);
            // The clip keeps the 10-unit pen strokes inside the canvas.
            drawingContext.PushClip(clipRect);
            // A faint black pen, alpha 15 and 10 units wide, strokes both the full layer and the
            // polygon's edge.
            Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(15, 0, 0, 0)), 10);
            SolidColorBrush solidColorBrush_Mask = new SolidColorBrush(Color.FromArgb(MaskAlphaChannel, 0, 0, 0));
            drawingContext.DrawRectangle(solidColorBrush_Mask, pen, regionRect);
            SolidColorBrush solidColorBrush_Region = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            drawingContext.DrawGeometry(solidColorBrush_Region, pen, polygon.GetGeometry);
            // Close commits the new drawing to the group.
            drawingContext.Close();
        }
        public void SetMask(bool IsShow)
        {
            // SetMask also replaces the drawing. It shows a white canvas under the translucent
            // layer, or a black canvas under an opaque layer.
            if (m_drawGroup == null) return;
            DrawingContext drawingContext = m_drawGroup.Open();
            if (IsShow)
            {
                // White under the alpha-170 black layer appears grey, while the black background
                // below shows as solid black.
                m_Canvas.Background = m_InvertColorBrush;
                RectangleGeometry clipRect = new RectangleGeometry(new Rect(0, 0, m_Canvas.ActualWidth, m_Canvas.ActualHeight));
                drawingContext.PushClip(clipRect);
                SolidColorBrush solidColorBrush_Mask = new SolidColorBrush(Color.FromArgb(MaskAlphaChannel, 0, 0, 0));
                Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(15, 0, 0, 0)), 10);
                Rect regionRect = new Rect(0, 0, m_Canvas.ActualWidth, m_Canvas.ActualHeight);
                drawingContext.DrawRectangle(solidColorBrush_Mask, pen, regionRect);
            }
            else
            {
                m_Canvas.Background = m_FillColorBrush;
                RectangleGeometry clipRect = new RectangleGeometry(new Rect(0, 0, m_Canvas.ActualWidth, m_Canvas.ActualHeight));
                drawingContext.PushClip(clipRect);
                SolidColorBrush solidColorBrush_Mask = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
                Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(15, 0, 0, 0)), 10);
                Rect regionRect = new Rect(0, 0, m_Canvas.ActualWidth, m_Canvas.ActualHeight);
                drawingContext.DrawRectangle(solidColorBrush_Mask, pen, regionRect);
            }
            drawingContext.Close();
        }
        /// <summary>
        /// Exports the filled polygons as masking_black.png for the content area. The canvas is
        /// rendered and inverted, then its pixels are passed with the camera's image size to
        /// OpencvUtilController.ExportMaskPng. A null content or a missing camera skips the export.
        /// An empty layout list throws on the [0] access.
        /// </summary>
        public void CreateMaskingBlackPng(ContentsOutlineObject  content)
        {
            if (content == null)
                return;

            // The camera of the first layout entry supplies the output size. Export is skipped
            // when there is no content or no camera.
            var camera = MasterDataManager.Default.GetObject(content.CamLayoutInfo.CamLayoutList[0].CameraID) as CameraObject;
            if (camera == null)
                return;

            // The folder is always Cam001, whatever the camera index of the layout.
            var path = ProjectFileUtils.GetAutoAjustBlkTempDir(content.ObjId)
                + "\\testK\\Cam001";
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // using disposes the rendered bitmap once the export returns.
            using (var bitmap = CanvasToBitmap())
            {
                var bmpData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                    System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                // The stride from LockBits is passed so the helper can step over any row padding.
                int w = bmpData.Width;
                int h = bmpData.Height;
                int stride = bmpData.Stride;

                OpencvUtilController opencv = new OpencvUtilController();

                var saveFilePath = ProjectFileUtils.GetAutoAjustBlkTempDir(content.ObjId) + "\\testK\\" + "Cam001" + "\\" + "masking_black" + ".png";
                // The mask is written as masking_black.png in the same testK\Cam001 folder created
                // above.
                opencv.ExportMaskPng(bmpData.Scan0, w, h, stride, 0, 0, camera.SettingInfo.ImageWidth, camera.SettingInfo.ImageHeight, saveFilePath);
            }
        }

        private System.Drawing.Bitmap CanvasToBitmap()
        {
            // The temporary canvas is not in the visual tree, so Measure and Arrange must run
            // before rendering or nothing is laid out. Only polygons with a Fill are copied,
            // keeping their Z order and positions, with strokes dropped so outlines do not enter
            // the mask.
            Canvas canvastmp = new Canvas();
            // The temporary canvas takes the declared Width and Height of m_Canvas, not its
            // rendered size, and copies its background, so uncovered areas keep the page's
            // background colour.
            canvastmp.Width = m_Canvas.Width;
            canvastmp.Height = m_Canvas.Height;
            canvastmp.Background = m_Canvas.Background;
            canvastmp.LayoutTransform = null;
            Size availableSize = new Size(canvastmp.Width, canvastmp.Height);

            canvastmp.Measure(availableSize);
            foreach (var child in m_Canvas.Children)
            {
                if (child is CubicBezierPolygon)
                {
                    var polygon = child as CubicBezierPolygon;
                    if (polygon != null && polygon.Fill != null)
                    {
                        double top = Canvas.GetTop(polygon);
                        double left = Canvas.GetLeft(polygon);
                        int index = Panel.GetZIndex(polygon);

                        // The copy shares the original point collections, so it draws the same
                        // outline without duplicating the points.
                        var polygontmp = new CubicBezierPolygon();
                        polygontmp.PointCollection = polygon.PointCollection;
                        polygontmp.ContrlPointCollection = polygon.ContrlPointCollection;
                        polygontmp.Fill = polygon.Fill;
                        polygontmp.Stroke = polygon.Stroke;
                        polygontmp.Visibility = polygon.Visibility;
                        polygontmp.StrokeThickness = 0;
                        polygontmp.Refresh(true);
                        canvastmp.Children.Add(polygontmp);
                        Canvas.SetLeft(polygontmp, left);
                        Canvas.SetTop(polygontmp, top);
                        Panel.SetZIndex(polygontmp, index);
                    }
                }
            }

            Rect rect = new Rect(availableSize);
            // Arrange runs after all copies are added, so they are laid out at their Canvas
            // positions.
            canvastmp.Arrange(rect);

            // At 96 DPI one device-independent unit is one pixel, so the bitmap matches the canvas
            // size (1920×1080).
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)availableSize.Width,
                (int)availableSize.Height, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
            bitmap.Render(canvastmp);

            // The render is encoded as BMP in memory and reloaded as a System.Drawing bitmap for
            // pixel work.
            var stream = new MemoryStream();
            System.Windows.Media.Imaging.BmpBitmapEncoder bpe = new System.Windows.Media.Imaging.BmpBitmapEncoder();
            bpe.Frames.Add(BitmapFrame.Create(bitmap));
            bpe.Save(stream);

            return InvertBitmap(new System.Drawing.Bitmap(stream));
        }

        /// <summary>
        /// Returns a new 32bpp bitmap with red, green and blue inverted and alpha copied. The
        /// original is left unchanged. A null argument throws ArgumentNullException.
        /// </summary>
        private System.Drawing.Bitmap InvertBitmap(System.Drawing.Bitmap original)
        {
            if (original == null)
                throw new System.ArgumentNullException("original");

            // The Bitmap(width, height) constructor creates 32bpp ARGB, the same format as both
            // locks, so one byte count fits both buffers.
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(original.Width, original.Height);
            System.Drawing.Imaging.BitmapData bmpData1 = original.LockBits(new System.Drawing.Rectangle(0, 0, original.Width, original.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            System.Drawing.Imaging.BitmapData bmpData2 = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                // For 32bpp rows the stride is width × 4, so bytes covers every pixel and each
                // step of 4 lands on a pixel's blue byte. Example: 1920×1080 gives 7680 × 1080 =
                // 8,294,400 bytes.
                int bytes = Math.Abs(bmpData1.Stride) * original.Height;
                byte[] rgbValues = new byte[bytes];
                System.Runtime.InteropServices.Marshal.Copy(bmpData1.Scan0, rgbValues, 0, bytes);
                // Only the B, G and R bytes of each 4-byte pixel are inverted. Alpha at i+3 is
                // kept, so black shapes on white become white on black in the exported mask.
                for (int i = 0; i < bytes; i += 4)
                {
                    rgbValues[i] = (byte)(255 - rgbValues[i]);
                    rgbValues[i + 1] = (byte)(255 - rgbValues[i + 1]);
                    rgbValues[i + 2] = (byte)(255 - rgbValues[i + 2]);
                }
                System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, bmpData2.Scan0, bytes);
            }
            finally
            {
                // Both bitmaps are unlocked even if the copy throws.
                original.UnlockBits(bmpData1);
                bmp.UnlockBits(bmpData2);
            }

            return bmp;
        }
    }
}
