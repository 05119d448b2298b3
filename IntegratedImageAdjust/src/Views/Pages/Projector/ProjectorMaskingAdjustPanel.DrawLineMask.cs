/*
 * Builds an adjustable line mask on the page's shared canvas for each of the four sides, each side
 * defined by two endpoints read from a MaskAdjustData. ReloadLineMask turns those endpoints plus
 * computed midpoints into twelve AnchorPoint handles and registers them in m_anchorPoints. It then
 * builds one filled polygon per side, running from the canvas edge to the line, and a border Line
 * on top of it. All twelve handles share the same mouse and drag handlers, so moving any of them
 * goes through common code. Everything is shown or hidden according to adjustData.IsLineEnable.
 */
#region


using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.ViewModels.Projector;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Wpf.Ui.Controls;
using DashStyle = System.Windows.Media.DashStyle;
using DashStyles = System.Windows.Media.DashStyles;
using Brush = System.Windows.Media.Brush;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;

#endregion

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjustPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectorMaskingAdjustPanel : UiPage
    {

        #region Line遮罩

        //将线狭遮罩绘制在画布上
        private void ReloadLineMask(MaskAdjustData adjustData)
        {
            //选择是否可见
            Visibility isvisible =
                adjustData.IsLineEnable == true ? Visibility.Visible : Visibility.Collapsed;
            //锚点数据
            AnchorPoint point1 = new AnchorPoint(adjustData.LineLeftPoint1.X, adjustData.LineLeftPoint1.Y, AnchorPointType.W, "LeftLine1", 1);
            AnchorPoint point2 = new AnchorPoint(adjustData.LineLeftPoint2.X, adjustData.LineLeftPoint2.Y, AnchorPointType.W, "LeftLine2", 4);
            // Each side gets a third handle at the midpoint of its two endpoints, so with
            // endpoints (100, 40) and (120, 500) the left midpoint is (110, 270). The midpoints
            // are not used as polygon vertices below; they exist only as draggable handles.
            AnchorPoint point3 = new AnchorPoint((adjustData.LineLeftPoint1.X + adjustData.LineLeftPoint2.X) / 2, (adjustData.LineLeftPoint1.Y + adjustData.LineLeftPoint2.Y) / 2d, AnchorPointType.W, "LeftLineMid", 1);

            // The upper side uses AnchorPointType.N, the right side E and the lower side S,
            // matching the W used for the left side. Each side's two endpoints and midpoint share
            // one type.
            AnchorPoint point4 = new AnchorPoint(adjustData.LineUpperPoint1.X, adjustData.LineUpperPoint1.Y, AnchorPointType.N, "UpLine1", 2);
            AnchorPoint point5 = new AnchorPoint(adjustData.LineUpperPoint2.X, adjustData.LineUpperPoint2.Y, AnchorPointType.N, "UpLine2", 2);
            AnchorPoint point6 = new AnchorPoint((adjustData.LineUpperPoint1.X + adjustData.LineUpperPoint2.X) / 2, (adjustData.LineUpperPoint1.Y + adjustData.LineUpperPoint2.Y) / 2d, AnchorPointType.N, "UpLineMid", 2);

            AnchorPoint point7 = new AnchorPoint(adjustData.LineRightPoint1.X, adjustData.LineRightPoint1.Y, AnchorPointType.E, "RightLine1", 3);
            AnchorPoint point8 = new AnchorPoint(adjustData.LineRightPoint2.X, adjustData.LineRightPoint2.Y, AnchorPointType.E, "RightLine2", 3);
            AnchorPoint point9 = new AnchorPoint((adjustData.LineRightPoint1.X + adjustData.LineRightPoint2.X) / 2, (adjustData.LineRightPoint1.Y + adjustData.LineRightPoint2.Y) / 2d, AnchorPointType.E, "RightLineMid", 3);

            // The lower endpoints come from LineLowerPoint1 and LineLowerPoint2, and those same
            // two points become the inner vertices of the bottom polygon below.
            AnchorPoint point10 = new AnchorPoint(adjustData.LineLowerPoint1.X, adjustData.LineLowerPoint1.Y, AnchorPointType.S, "DownLine1", 1);
            AnchorPoint point11 = new AnchorPoint(adjustData.LineLowerPoint2.X, adjustData.LineLowerPoint2.Y, AnchorPointType.S, "DownLine2", 4);
            AnchorPoint point12 = new AnchorPoint((adjustData.LineLowerPoint1.X + adjustData.LineLowerPoint2.X) / 2, (adjustData.LineLowerPoint1.Y + adjustData.LineLowerPoint2.Y) / 2d, AnchorPointType.S, "DownLineMid", 4);

            // The handles are appended to the shared m_anchorPoints list and nothing is removed
            // first. Calling this method twice without clearing the list and the canvas leaves two
            // sets of handles and masks.
            m_anchorPoints.Add(point1);
            m_anchorPoints.Add(point2);
            m_anchorPoints.Add(point3);
            m_anchorPoints.Add(point4);
            m_anchorPoints.Add(point5);
            m_anchorPoints.Add(point6);
            m_anchorPoints.Add(point7);
            m_anchorPoints.Add(point8);
            m_anchorPoints.Add(point9);
            m_anchorPoints.Add(point10);
            m_anchorPoints.Add(point11);
            m_anchorPoints.Add(point12);

            //绘制锚点
            point1.Draw();
            point2.Draw();
            point3.Draw();
            point4.Draw();
            point5.Draw();
            point6.Draw();
            point7.Draw();
            point8.Draw();
            point9.Draw();
            point10.Draw();
            point11.Draw();
            point12.Draw();

            #region 线条

            #region 初始化左侧线狭遮罩
            // The left mask is a quadrilateral from the canvas's top-left corner, through the two
            // left endpoints, to the bottom-left corner. Its fill covers everything between the
            // left edge and the dragged line.
            m_LineLeftPolygon =
                new Polygon()
                {
                    Points = new PointCollection()
                    {
                    new Point(0,0),
                    new Point(point1.X, point1.Y),
                    new Point(point2.X, point2.Y),
                    new Point(0,m_Canvas.Height)
                    },
                    Stroke = m_BorderColorBrush,
                    Fill = m_FillColorBrush,
                    StrokeThickness = 0

                };
            #endregion

            #region 初始化上侧线狭遮罩
            // The upper mask runs from the top-left corner through the two upper endpoints to the
            // top-right corner. This closes the area between the top edge and the line.
            m_LineUpPolygon =
                new Polygon()
                {
                    Points = new PointCollection()
                    {
                    new Point(0,0),
                    new Point(point4.X, point4.Y),
                    new Point(point5.X, point5.Y),
                    new Point(m_Canvas.Width,0)
                    },
                    Stroke = m_BorderColorBrush,
                    Fill = m_FillColorBrush,
                    StrokeThickness = 0
                };
            #endregion

            #region 初始化右侧线狭遮罩
            // The right mask starts at the top-right corner, goes through the two right endpoints
            // and ends at the bottom-right corner. Its corners use m_Canvas.Width and Height as
            // they are at this moment and do not follow a later resize.
            m_LineRightPolygon =
                new Polygon()
                {
                    Points = new PointCollection()
                    {
                    new Point(m_Canvas.Width,0),
                    new Point(point7.X, point7.Y),
                    new Point(point8.X, point8.Y),
                    new Point(m_Canvas.Width,m_Canvas.Height)
                    },
                    Stroke = m_BorderColorBrush,
                    Fill = m_FillColorBrush,
                    StrokeThickness = 0
                };
            #endregion

            #region 初始化下侧线狭遮罩
            // The lower mask joins the bottom-left corner, the two lower endpoints and the
            // bottom-right corner. As with the other three, StrokeThickness 0 leaves only the fill
            // visible, and the separate Line objects draw the edge.
            m_LineDownPolygon =
                new Polygon()
                {
                    Points = new PointCollection()
                    {
                    new Point(0,m_Canvas.Height),
                    new Point(point10.X, point10.Y),
                    new Point(point11.X, point11.Y),
                    new Point(m_Canvas.Width,m_Canvas.Height)
                    },
                    Stroke = m_BorderColorBrush,
                    Fill = m_FillColorBrush,
                    StrokeThickness = 0
                };
            #endregion

            // Each of the twelve thumbs, midpoints included, is wired to the same four handlers.
            // The handlers must tell the handles apart through the sender rather than through
            // separate methods. The drag-completed handler is the general Thumb_DragCompleted, not
            // a line-specific one.
            point1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            point1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            point1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            point1.Thumb.DragCompleted += Thumb_DragCompleted;

            point2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            point2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            point2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            point2.Thumb.DragCompleted += Thumb_DragCompleted;

            point3.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            point3.Thumb.DragDelta += LineMaskThumb_DragDelta;
            point3.Thumb.MouseMove += LineMaskThumb_MouseMove;
            point3.Thumb.DragCompleted += Thumb_DragCompleted;

            point4.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            point4.Thumb.DragDelta += LineMaskThumb_DragDelta;
            point4.Thumb.MouseMove += LineMaskThumb_MouseMove;
            point4.Thumb.DragCompleted += Thumb_DragCompleted;

            point5.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            point5.Thumb.DragDelta += LineMaskThumb_DragDelta;
            point5.Thumb.MouseMove += LineMaskThumb_MouseMove;
            point5.Thumb.DragCompleted += Thumb_DragCompleted;

            point6.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            point6.Thumb.DragDelta += LineMaskThumb_DragDelta;
            point6.Thumb.MouseMove += LineMaskThumb_MouseMove;
            point6.Thumb.DragCompleted += Thumb_DragCompleted;

            point7.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            point7.Thumb.DragDelta += LineMaskThumb_DragDelta;
            point7.Thumb.MouseMove += LineMaskThumb_MouseMove;
            point7.Thumb.DragCompleted += Thumb_DragCompleted;

            point8.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            point8.Thumb.DragDelta += LineMaskThumb_DragDelta;
            point8.Thumb.MouseMove += LineMaskThumb_MouseMove;
            point8.Thumb.DragCompleted += Thumb_DragCompleted;

            point9.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            point9.Thumb.DragDelta += LineMaskThumb_DragDelta;
            point9.Thumb.MouseMove += LineMaskThumb_MouseMove;
            point9.Thumb.DragCompleted += Thumb_DragCompleted;

            point10.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            point10.Thumb.DragDelta += LineMaskThumb_DragDelta;
            point10.Thumb.MouseMove += LineMaskThumb_MouseMove;
            point10.Thumb.DragCompleted += Thumb_DragCompleted;

            point11.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            point11.Thumb.DragDelta += LineMaskThumb_DragDelta;
            point11.Thumb.MouseMove += LineMaskThumb_MouseMove;
            point11.Thumb.DragCompleted += Thumb_DragCompleted;

            point12.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            point12.Thumb.DragDelta += LineMaskThumb_DragDelta;
            point12.Thumb.MouseMove += LineMaskThumb_MouseMove;
            point12.Thumb.DragCompleted += Thumb_DragCompleted;


            // The stroke thickness is divided by the view model's Scale. With m_borderThickness 2
            // and Scale 2, the line is given a thickness of 1.
            m_LineLeft =
                new Line()
                {
                    StrokeThickness = m_borderThickness / m_ViewModel.Scale,
                    Stroke = m_BorderColorBrush
                };

            m_LineUp =
                new Line()
                {
                    StrokeThickness = m_borderThickness / m_ViewModel.Scale,
                    Stroke = m_BorderColorBrush
                };

            m_LineDown =
                new Line()
                {
                    StrokeThickness = m_borderThickness / m_ViewModel.Scale,
                    Stroke = m_BorderColorBrush
                };

            m_LineRight =
                new Line()
                {
                    StrokeThickness = m_borderThickness,
                    Stroke = m_BorderColorBrush
                };

            // Each border line is copied from the same two anchor points used as the inner
            // vertices of its polygon, so the visible edge lies exactly on the mask boundary.
            m_LineLeft.X1 = point1.X;
            m_LineLeft.Y1 = point1.Y;
            m_LineLeft.X2 = point2.X;
            m_LineLeft.Y2 = point2.Y;
            m_LineUp.X1 = point4.X;
            m_LineUp.Y1 = point4.Y;
            m_LineUp.X2 = point5.X;
            m_LineUp.Y2 = point5.Y;
            m_LineDown.X1 = point10.X;
            m_LineDown.Y1 = point10.Y;
            m_LineDown.X2 = point11.X;
            m_LineDown.Y2 = point11.Y;
            m_LineRight.X1 = point7.X;
            m_LineRight.Y1 = point7.Y;
            m_LineRight.X2 = point8.X;
            m_LineRight.Y2 = point8.Y;
            //设置zindex
            Panel.SetZIndex(m_LineLeftPolygon, 1);
            // The polygons and the border lines all get ZIndex 1. Among children with equal
            // ZIndex, WPF draws later children on top, so the order of the Add calls below decides
            // which of them is drawn over which.
            Panel.SetZIndex(m_LineRightPolygon, 1);
            Panel.SetZIndex(m_LineUpPolygon, 1);
            Panel.SetZIndex(m_LineDownPolygon, 1);
            Panel.SetZIndex(m_LineLeft, 1);
            Panel.SetZIndex(m_LineRight, 1);
            Panel.SetZIndex(m_LineUp, 1);
            Panel.SetZIndex(m_LineDown, 1);
            #endregion

            #region 将线狭遮罩和锚点控件加到画布上
            // The polygons are added before the border lines, so at the same ZIndex the lines draw
            // over the filled masks instead of being hidden under them.
            m_Canvas.Children.Add(m_LineLeftPolygon);
            m_Canvas.Children.Add(m_LineUpPolygon);
            m_Canvas.Children.Add(m_LineDownPolygon);
            m_Canvas.Children.Add(m_LineRightPolygon);

            m_Canvas.Children.Add(m_LineLeft);
            m_Canvas.Children.Add(m_LineRight);
            m_Canvas.Children.Add(m_LineUp);
            m_Canvas.Children.Add(m_LineDown);

            // The thumbs are added after the masks and lines, and their ZIndex is not set in this
            // method.
            m_Canvas.Children.Add(point1.Thumb);
            m_Canvas.Children.Add(point2.Thumb);
            m_Canvas.Children.Add(point3.Thumb);

            m_Canvas.Children.Add(point4.Thumb);
            m_Canvas.Children.Add(point5.Thumb);
            m_Canvas.Children.Add(point6.Thumb);

            m_Canvas.Children.Add(point7.Thumb);
            m_Canvas.Children.Add(point8.Thumb);
            m_Canvas.Children.Add(point9.Thumb);

            m_Canvas.Children.Add(point10.Thumb);
            m_Canvas.Children.Add(point11.Thumb);
            m_Canvas.Children.Add(point12.Thumb);

            // 设置遮罩控件的显隐性
            m_LineLeftPolygon.Visibility = isvisible;
            // The polygons and lines all receive the single value computed at the top. Any
            // IsLineEnable value other than true collapses them, which also removes them from
            // layout instead of only making them transparent.
            m_LineUpPolygon.Visibility = isvisible;
            m_LineDownPolygon.Visibility = isvisible;
            m_LineRightPolygon.Visibility = isvisible;

            m_LineLeft.Visibility = isvisible;
            m_LineRight.Visibility = isvisible;
            m_LineUp.Visibility = isvisible;
            m_LineDown.Visibility = isvisible;

            // 设置锚点控件的显隐性
            point1.IsVisibility = adjustData.IsLineEnable;
            // The handles get IsLineEnable itself through their IsVisibility property rather than
            // the computed Visibility, so how a handle shows or hides is left to AnchorPoint.
            point2.IsVisibility = adjustData.IsLineEnable;
            point3.IsVisibility = adjustData.IsLineEnable;

            point4.IsVisibility = adjustData.IsLineEnable;
            point5.IsVisibility = adjustData.IsLineEnable;
            point6.IsVisibility = adjustData.IsLineEnable;

            point7.IsVisibility = adjustData.IsLineEnable;
            point8.IsVisibility = adjustData.IsLineEnable;
            point9.IsVisibility = adjustData.IsLineEnable;

            point10.IsVisibility = adjustData.IsLineEnable;
            point11.IsVisibility = adjustData.IsLineEnable;
            point12.IsVisibility = adjustData.IsLineEnable;
            #endregion
        }

        #region 处理线狭遮罩相关事件

        /// <summary>
        /// 鼠标点击左键
        /// </summary>
        private void LineMaskThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The toolbar is switched to the selector tool before the shared press handler runs,
            // so that handler and any code it reaches already see SelectTools.Selector as the
            // active tool.
            toolBar.SelectTools = SelectTools.Selector;
            Thumb_MouseLeftButtonDown(sender, e);
        }
        #endregion

        #endregion
    }
}
