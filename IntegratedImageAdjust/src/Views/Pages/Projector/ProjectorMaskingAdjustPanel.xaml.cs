/*
 * Builds a projector masking editor on a zoomable canvas. The constructor adds shared elements to
 * the canvas, hides all except the Bezier border, and wires mouse handlers: one border rectangle
 * for the blend area, one Bezier border, two Bezier control handles with guide lines, and one
 * blend handle. SetObjectId then looks up a projector object and sizes the grids and canvas to its
 * resolution plus a margin. If guide lines are already on the canvas, it clears the earlier mask
 * with ResetMask before reloading saved mask data, flip settings, image direction and scale.
 * ResetMask removes only the per-mask elements and only collapses the shared ones, so the
 * constructor must run before SetObjectId.
 */
using System.Collections.Generic;
using LorviZa.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System;
using LorviZa.Controls;
using Wpf.Ui.Controls;
using System.Runtime.InteropServices;
using Ellipse = System.Windows.Shapes.Ellipse;
using Line = System.Windows.Shapes.Line;
using LineSegment = System.Windows.Media.LineSegment;
using PathFigure = System.Windows.Media.PathFigure;
using Polygon = System.Windows.Shapes.Polygon;
using Rectangle = System.Windows.Shapes.Rectangle;
using Shapes = System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using Image = System.Windows.Controls.Image;
using PathGeometry = System.Windows.Media.PathGeometry;
using LorviZa.ViewModels.Projector;
using System.Linq;
using System.Windows.Media;
using LorviZa.Common;
using LorviZa.Models;
using LorviZa.Controller;


namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Z-order layers from top to bottom: thumbs, then lines and the selected border (both
        /// 998), the projector border, and the line polygons lowest.
        /// </summary>
        private const int ZINDEX_THUMB = 999;
        private const int ZINDEX_LINE = 998;
        private const int ZINDEX_SELECTED_BORDER = 998;
        private const int ZINDEX_PROJECTER_BORDER = 997;
        private const int ZINDEX_LINE_POLYGON = 996;
        /// <summary>
        /// Win32 message number for horizontal mouse-wheel scrolling (0x020E).
        /// </summary>
        private const int WM_MOUSEHWHEEL = 526;
        private string _objectId = "";
        public ProjectorMaskingAdjustPanelViewModel m_ViewModel = new ProjectorMaskingAdjustPanelViewModel();
        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(System.Windows.Point pt);
        /// <summary>
        /// Per-mask elements keyed by string; ResetMask takes each value off the canvas and swaps
        /// in a new empty dictionary.
        /// </summary>
        private Dictionary<string, UIElement> m_uiDictionary = new Dictionary<string, UIElement>();
        /// <summary>
        /// 10x10 handle for the blend area; it starts invisible and ResetMask hides it again.
        /// </summary>
        private AnchorPoint m_BlendPoint = new AnchorPoint() { Width = 10, Height = 10 };
        private Rectangle m_BlendBorder = new Rectangle();
        /// <summary>
        /// Both Bezier handles set IsBezierPoint and share the same drag handlers, wired in the
        /// constructor.
        /// </summary>
        private AnchorPoint m_BezierPoint1 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        private AnchorPoint m_BezierPoint2 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        /// <summary>
        /// Polygons beside the four guide lines, plus a centre polygon; ResetMask removes all five
        /// from the canvas.
        /// </summary>
        private Polygon m_LineLeftPolygon = new Polygon();
        private Polygon m_LineRightPolygon = new Polygon();
        private Polygon m_LineUpPolygon = new Polygon();
        private Polygon m_LineDownPolygon = new Polygon();
        private Polygon m_centerPolygon = new Polygon();
        /// <summary>
        /// SetObjectId treats m_LineLeft being on the canvas as the sign that an earlier mask must
        /// be cleared first.
        /// </summary>
        public Line m_LineLeft = new Line();
        public Line m_LineRight = new Line();
        public Line m_LineUp = new Line();
        public Line m_LineDown = new Line();
        private Resolution _resolutionInfo = null;
        private MaskAdjustData _maskAdjustData;
        private int m_polygonMaxCount = 20;
        private int m_polygonMinCount = 3;
        private Rectangle m_currentBorder = new Rectangle();
        private CubicBezierPolygon m_currentBezierBorder = new CubicBezierPolygon();
        private double m_borderThickness = 2;
        /// <summary>
        /// Blue stroke shared by the blend border, Bezier border and Bezier guide lines.
        /// </summary>
        private SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(0x03, 0xA5, 0xD9));
        private SolidColorBrush m_FillColorBrush = Brushes.Black;
        private SolidColorBrush m_InvertColorBrush = Brushes.White;
        private string m_markerGuid = string.Empty;
        /// <summary>
        /// ResetMask replaces this list with a new one instead of clearing it, so any holder of the
        /// old list keeps the old points.
        /// </summary>
        public List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();
        private System.Windows.Interop.HwndSource _hwndSource;
        public ZoomCanvas m_Canvas;
        public bool isAllEnable;
        public Image m_DefaultImage;
        private bool m_IsInit;
        private bool m_IskeyboradMove;
        private System.Windows.Point m_CurrentPolygonPoint;
        private double m_BlendMaxHeight;
        private double m_BlendMaxWidth;
        private FrameworkElement m_currentSeletedUIelement;
        private Line m_BezierLine1;
        private Line m_BezierLine2;
        private System.Windows.Point m_centerPolygonPoint1;
        private System.Windows.Point m_centerPolygonPoint2;
        private System.Windows.Point m_centerPolygonPoint3;
        private System.Windows.Point m_centerPolygonPoint4;
        public CubicBezierPolygon m_currentpolygon;
        private AnchorPoint m_currentAnchorPoint;
        private Image m_currentImage;
        private Ellipse m_currentellipse;
        private bool m_elementMarkerEnable;
        public bool m_isSendMarker;
        private bool m_isStopMarker;

        public ProjectorMaskingAdjustPanel()
        {
            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // this view model from the start.
            DataContext = m_ViewModel;
            InitializeComponent();
            // m_Canvas aliases the XAML canvas, so m_Canvas and _canvas refer to the same element.
            m_Canvas = _canvas;
            m_Canvas.MouseDown += PanAndZoomCanvas_MouseDown;
            m_Canvas.MouseLeftButtonUp += PanAndZoomCanvas_LeftMouseUp;
            m_Canvas.MouseMove += PanAndZoomCanvas_MouseMove;
            m_Canvas.Background = m_InvertColorBrush;
            AddPanAndZoomCanvasContentMenu(m_Canvas);

            // Not hit-testable and filled transparent, so the blend border never takes clicks
            // meant for elements under it.
            m_BlendBorder.IsHitTestVisible = false;
            m_BlendBorder.Tag = string.Empty;
            m_BlendBorder.Fill = System.Windows.Media.Brushes.Transparent;
            // The stroke is divided by the zoom scale so it stays about 2 screen pixels; at Scale
            // 2 it is 1 canvas unit.
            m_BlendBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            m_BlendBorder.Stroke = m_BorderColorBrush;

            m_currentBorder.Tag = string.Empty;
            // While IsHitTestVisible stays false, the MouseLeftButtonDown handler added below
            // receives no clicks from this rectangle.
            m_currentBorder.IsHitTestVisible = false;
            m_currentBorder.MouseLeftButtonDown += BezierBorder_MouseLeftButtonDown;
            
            // Only the Bezier border gets the full set of handlers (left and right down, move, up)
            // plus the context menu.
            m_currentBezierBorder.Tag = string.Empty;
            m_currentBezierBorder.Stroke = m_BorderColorBrush;
            m_currentBezierBorder.StrokeThickness = m_borderThickness;
            m_currentBezierBorder.MouseLeftButtonDown += BezierBorder_MouseLeftButtonDown;
            m_currentBezierBorder.MouseRightButtonDown += BezierBorder_MouseRightButtonDown;
            m_currentBezierBorder.MouseMove += BezierBorder_MouseMove;
            m_currentBezierBorder.MouseUp += BezierBorder_MouseUp;
            
            AddContentMenu(m_currentBezierBorder);

            // Elements with equal ZIndex stack in the order they are added: blend border, Bezier
            // border, current border, then guide lines, then the thumbs on top.
            m_Canvas.Children.Add(m_BlendBorder);
            m_Canvas.Children.Add(m_currentBezierBorder);
            m_Canvas.Children.Add(m_currentBorder);
            // Each handle is drawn before its Thumb gets handlers and is added to the canvas.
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

            // The blend thumb uses its own down, drag and completed handlers but shares
            // BezierThumb_MouseMove with the Bezier handles.
            m_BlendPoint.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            m_BlendPoint.Thumb.MouseMove += BezierThumb_MouseMove;
            m_BlendPoint.Thumb.DragDelta += BlendThumb_DragDelta;
            m_BlendPoint.Thumb.DragCompleted += BlendThumb_DragCompleted;

            // Guide lines to the Bezier control handles use the same scaled stroke as the blend
            // border.
            m_BezierLine1 = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_BezierLine2 = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };

            m_Canvas.Children.Add(m_BezierLine1);
            m_Canvas.Children.Add(m_BezierLine2);
            m_Canvas.Children.Add(m_BezierPoint1.Thumb);
            m_Canvas.Children.Add(m_BezierPoint2.Thumb);
            m_Canvas.Children.Add(m_BlendPoint.Thumb);

            // Everything except the Bezier border starts hidden; Hidden still keeps each element
            // in layout.
            m_BlendPoint.IsVisibility = false;
            m_currentBorder.Visibility = Visibility.Hidden;
            m_currentBezierBorder.Visibility = Visibility.Visible;
            m_BlendBorder.Visibility = Visibility.Hidden;
            m_BezierPoint1.IsVisibility = false;
            m_BezierPoint2.IsVisibility = false;
            m_BezierLine1.Visibility = Visibility.Hidden;
            m_BezierLine2.Visibility = Visibility.Hidden;
        }
        public void SetObjectId(string objectId)
        {
            _objectId = objectId;
            // The `as` cast yields null for a missing id or a non-projector object; sizing and
            // mask loading are then skipped, but the scale at the end is still applied.
            var mObj = IIAController.Controller.MasterDataManager.Default.GetObject(objectId) as ProjectorObject;
            if (mObj != null)
            {
                _resolutionInfo = new Resolution();
                _resolutionInfo.Width = (int)mObj.ProjectorInfo.ResolutionWidth;
                _resolutionInfo.Height = (int)mObj.ProjectorInfo.ResolutionHeight;
                // The margin is 400 when either side reaches full HD, else 200; 1920x1080 gives
                // 2720x1880, 1280x720 gives 1680x1120, and 1280x1080 also gets 400.
                var margin = 200;
                if (_resolutionInfo.Width >= 1920 || _resolutionInfo.Height >= 1080)
                {
                    margin = 400;
                }
                this.gridViewbox.Width = _resolutionInfo.Width + margin * 2;
                this.gridViewbox.Height = _resolutionInfo.Height + margin * 2;

                this.gridContainer.Width = _resolutionInfo.Width + margin * 2;
                this.gridContainer.Height = _resolutionInfo.Height + margin * 2;

                this.gridContainerBorder.Width = _resolutionInfo.Width + margin * 2;
                this.gridContainerBorder.Height = _resolutionInfo.Height + margin * 2;

                // Both sides come from the width, so the outside border is square; 2720/32 gives
                // 85.
                this.gridOutSideBorder.Width = this.gridContainerBorder.Width / 32;
                this.gridOutSideBorder.Height = this.gridContainerBorder.Width / 32;

                _canvas.Width = _resolutionInfo.Width;
                _canvas.Height = _resolutionInfo.Height;
                // The canvas keeps the exact resolution, and the margin centres it inside the
                // enlarged grid.
                _canvas.Margin = new Thickness(margin);

                _canvasBorder.Width = _resolutionInfo.Width + 2;
                _canvasBorder.Height = _resolutionInfo.Height + 2;
                // Earlier mask elements are cleared only when a previous load left guide lines on
                // the canvas.
                if (_canvas.Children.Contains(m_LineLeft))
                {
                    ResetMask();
                }
                // Reads the history entry at MaskSaveInIndex and uses only the first adjust data,
                // cast to MaskAdjustData.
                if (mObj.AdjustInfo.MaskBmpHistoryList[mObj.AdjustInfo.MaskSaveInIndex] != null && mObj.AdjustInfo.MaskBmpHistoryList[mObj.AdjustInfo.MaskSaveInIndex].AdjustDataList.Count > 0)
                {
                    _maskAdjustData = (MaskAdjustData)mObj.AdjustInfo.MaskBmpHistoryList[mObj.AdjustInfo.MaskSaveInIndex].AdjustDataList[0];
                    ReloadLineMask();
                    // The object's space name is passed to ReloadOtherMasks.
                    var objectSpaceName = ProjectManager.GetInstance().GetObjectSpace(mObj);
                    ReloadOtherMasks(objectSpaceName);

                    // Flip settings come from the saved mask and are set only when saved data
                    // exists.
                    m_ViewModel.FlipX = _maskAdjustData.MaskSetting.FlipX;
                    m_ViewModel.FlipY = _maskAdjustData.MaskSetting.FlipY;

                }
                // Landscape maps to 0, VERTICALANDHORIZONTAL to 180, clockwise portrait to 90 and
                // counterclockwise portrait to 270; any other direction leaves FlipAngle
                // unchanged.
                if (mObj.ProjectorInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.Landscape)
                {
                    m_ViewModel.FlipAngle = 0;
                }
                else if (mObj.ProjectorInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.VERTICALANDHORIZONTAL)
                {
                    m_ViewModel.FlipAngle = 180;
                }
                else if (mObj.ProjectorInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.Portrait_Clockwise)
                {
                    m_ViewModel.FlipAngle = 90;
                }
                else if (mObj.ProjectorInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.Portrait_Counterclockwise)
                {
                    m_ViewModel.FlipAngle = 270;
                }
            }
            // The project-wide manual scale is applied on every call, even when no projector
            // object was found.
            m_ViewModel.Scale = ProjectManager.GetInstance().ManualAdjustScale;
            ResetScale();
        }

        private void ResetMask()
        {
            // Remove previous UI elements
            foreach (var ui in m_uiDictionary)
            {
                m_Canvas.Children.Remove(ui.Value);
            }
            foreach (var ap in m_anchorPoints)
            {
                m_Canvas.Children.Remove(ap.Thumb);
            }
            m_anchorPoints = new List<AnchorPoint>();
            // Guide lines and polygons are fields reused across loads, so they are removed here
            // but not recreated.
            m_Canvas.Children.Remove(m_LineLeft);
            m_Canvas.Children.Remove(m_LineRight);
            m_Canvas.Children.Remove(m_LineUp);
            m_Canvas.Children.Remove(m_LineDown);
            m_Canvas.Children.Remove(m_LineLeftPolygon);
            m_Canvas.Children.Remove(m_LineUpPolygon);
            m_Canvas.Children.Remove(m_LineDownPolygon);
            m_Canvas.Children.Remove(m_LineRightPolygon);
            m_Canvas.Children.Remove(m_centerPolygon);
            m_uiDictionary = new Dictionary<string, UIElement>();

            // Shared elements stay on the canvas but are set to Collapsed, unlike the Hidden state
            // the constructor uses.
            SetBezierLineVisibility(false);
            m_currentBorder.Visibility = Visibility.Collapsed;
            m_currentBezierBorder.Visibility = Visibility.Collapsed;
            m_BlendBorder.Visibility = Visibility.Collapsed;
            m_BlendPoint.IsVisibility = false;
            // Clears the selection so no element removed above stays selected.
            m_currentSeletedUIelement = null;
    }
    }
}
