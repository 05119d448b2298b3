/*
 * Builds the editable frame mask on the canvas from the saved MaskAdjustData values: one band
 * along each of the four canvas edges, each band bounded by a movable line. ReloadLineMask makes
 * three anchors per edge (two endpoints plus their midpoint), a filled polygon joining the edge's
 * canvas corners to the two endpoints, and a separate border line between the endpoints. It then
 * adds all of them to the shared m_anchorPoints list and m_Canvas, and sets their visibility from
 * IsLineEnable. Every anchor thumb is wired to the class's shared drag and mouse handlers, so drag
 * updates run through code outside this method.
 */
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// FmpMaskingAdjustPanel.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class FmpMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Only adds new anchors, polygons and lines; nothing already in m_anchorPoints or
        /// m_Canvas.Children is removed, so earlier line-mask elements must be cleared before
        /// calling this again or they stay beside the new ones. The canvas must already have its
        /// Width and Height set, because the band corners are read from them.
        /// </summary>
        private void ReloadLineMask(MaskAdjustData adjustData)
        {
            // 枠マスク表示状態
            Visibility visible = Visibility.Collapsed;
            // Anything other than true for IsLineEnable leaves the bands and border lines
            // collapsed.
            if (adjustData.IsLineEnable == true)
            {
                visible = Visibility.Visible;
            }

            // 左辺マスク (WEST)
            AnchorPoint p1 = new AnchorPoint(adjustData.LineLeftPoint1.X, adjustData.LineLeftPoint1.Y, AnchorPointType.W, "LeftLine1", 1, "");
            AnchorPoint p2 = new AnchorPoint(adjustData.LineLeftPoint2.X, adjustData.LineLeftPoint2.Y, AnchorPointType.W, "LeftLine2", 4, "");
            // The midpoint anchor is the average of the edge's two stored points, for example (10,
            // 0) and (30, 100) give (20, 50); the same averaging is used for each of the other
            // three edges.
            AnchorPoint p11 = new AnchorPoint((adjustData.LineLeftPoint1.X + adjustData.LineLeftPoint2.X) / 2d, (adjustData.LineLeftPoint1.Y + adjustData.LineLeftPoint2.Y) / 2d, AnchorPointType.W, "LeftLineMid", 1, "");
            // 上辺マスク (NORTH)
            AnchorPoint p3 = new AnchorPoint(adjustData.LineUpperPoint1.X, adjustData.LineUpperPoint1.Y, AnchorPointType.N, "UpLine1", 2, "");
            AnchorPoint p4 = new AnchorPoint(adjustData.LineUpperPoint2.X, adjustData.LineUpperPoint2.Y, AnchorPointType.N, "UpLine2", 2, "");
            AnchorPoint p17 = new AnchorPoint((adjustData.LineUpperPoint1.X + adjustData.LineUpperPoint2.X) / 2d, (adjustData.LineUpperPoint1.Y + adjustData.LineUpperPoint2.Y) / 2d, AnchorPointType.N, "UpLineMid", 2, "");
            // 右辺マスク (EAST)
            AnchorPoint p5 = new AnchorPoint(adjustData.LineRightPoint1.X, adjustData.LineRightPoint1.Y, AnchorPointType.E, "RightLine1", 3, "");
            AnchorPoint p6 = new AnchorPoint(adjustData.LineRightPoint2.X, adjustData.LineRightPoint2.Y, AnchorPointType.E, "RightLine2", 3, "");
            AnchorPoint p14 = new AnchorPoint((adjustData.LineRightPoint1.X + adjustData.LineRightPoint2.X) / 2d, (adjustData.LineRightPoint1.Y + adjustData.LineRightPoint2.Y) / 2d, AnchorPointType.E, "RightLineMid", 3, "");
            // 下辺マスク (SOUTH)
            AnchorPoint p7 = new AnchorPoint(adjustData.LineLowerPoint1.X, adjustData.LineLowerPoint1.Y, AnchorPointType.S, "DownLine1", 1, "");
            AnchorPoint p8 = new AnchorPoint(adjustData.LineLowerPoint2.X, adjustData.LineLowerPoint2.Y, AnchorPointType.S, "DownLine2", 4, "");
            AnchorPoint p23 = new AnchorPoint((adjustData.LineLowerPoint1.X + adjustData.LineLowerPoint2.X) / 2d, (adjustData.LineLowerPoint1.Y + adjustData.LineLowerPoint2.Y) / 2d, AnchorPointType.S, "DownLineMid", 4, "");

            // All twelve anchors go into the shared m_anchorPoints list in edge order, left, up,
            // right, down, each as endpoint 1, endpoint 2, then midpoint.
            m_anchorPoints.Add(p1);
            m_anchorPoints.Add(p2);
            m_anchorPoints.Add(p11);
            m_anchorPoints.Add(p3);
            m_anchorPoints.Add(p4);
            m_anchorPoints.Add(p17);
            m_anchorPoints.Add(p5);
            m_anchorPoints.Add(p6);
            m_anchorPoints.Add(p14);
            m_anchorPoints.Add(p7);
            m_anchorPoints.Add(p8);
            m_anchorPoints.Add(p23);

            // Each anchor draws its own thumb here; the thumbs are added to the canvas further
            // down.
            p1.Draw(); // 左辺マスク線分座標1
            p2.Draw(); // 左辺マスク線分座標2
            p11.Draw(); // 左辺マスク線分中点
            p3.Draw(); // 上辺マスク線分座標1
            p4.Draw(); // 上辺マスク線分座標2
            p17.Draw(); // 上辺マスク線分中点
            p5.Draw(); // 右辺マスク線分座標1
            p6.Draw(); // 右辺マスク線分座標2
            p14.Draw(); // 右辺マスク線分中点
            p7.Draw(); // 下辺マスク線分座標1
            p8.Draw(); // 下辺マスク線分座標2
            p23.Draw(); // 下辺マスク線分中点


            // 左辺マスク
            m_LineLeftPolygon = new Polygon();
            // Left band: from the canvas top-left corner through the two left anchors to the
            // bottom-left corner. With a 400-high canvas and anchors (40, 0) and (40, 400), this
            // fills the strip from x 0 to 40.
            m_LineLeftPolygon.Points = new PointCollection()
                        {
                            new Point(0, 0),
                            new Point(p1.X, p1.Y),
                            new Point(p2.X, p2.Y),
                            new Point(0, m_Canvas.Height),
                        };
            m_LineLeftPolygon.Stroke = m_BorderColorBrush;
            m_LineLeftPolygon.Fill = m_FillColorBrush;
            // A zero stroke means only the fill shows; the visible edge comes from the separate
            // m_LineLeft line.
            m_LineLeftPolygon.StrokeThickness = 0;

            // 上辺マスク
            m_LineUpPolygon = new Polygon();
            // Top band: from the top-left corner through the two upper anchors to the top-right
            // corner.
            m_LineUpPolygon.Points = new PointCollection()
                        {
                            new Point(0, 0),
                            new Point(p3.X, p3.Y),
                            new Point(p4.X, p4.Y),
                            new Point(m_Canvas.Width, 0),
                        };
            m_LineUpPolygon.Stroke = m_BorderColorBrush;
            m_LineUpPolygon.Fill = m_FillColorBrush;
            m_LineUpPolygon.StrokeThickness = 0;

            // 右辺マスク
            m_LineRightPolygon = new Polygon();
            // Right band: from the top-right corner through the two right anchors to the
            // bottom-right corner.
            m_LineRightPolygon.Points = new PointCollection()
            {
                new Point(m_Canvas.Width, 0),
                new Point(p5.X, p5.Y),
                new Point(p6.X, p6.Y),
                new Point(m_Canvas.Width, m_Canvas.Height),
            };
            m_LineRightPolygon.Stroke = m_BorderColorBrush;
            m_LineRightPolygon.Fill = m_FillColorBrush;
            m_LineRightPolygon.StrokeThickness = 0;

            // 下辺マスク
            m_LineDownPolygon = new Polygon();
            // Bottom band: from the bottom-left corner through the two lower anchors to the
            // bottom-right corner.
            m_LineDownPolygon.Points = new PointCollection()
            {
                new Point(0, m_Canvas.Height),
                new Point(p7.X, p7.Y),
                new Point(p8.X, p8.Y),
                new Point(m_Canvas.Width, m_Canvas.Height),
            };
            m_LineDownPolygon.Stroke = m_BorderColorBrush;
            m_LineDownPolygon.Fill = m_FillColorBrush;
            m_LineDownPolygon.StrokeThickness = 0;

            // All twelve thumbs share the same four handlers, so a handler has to tell from the
            // sender which anchor and which edge it is moving. The mouse-down hook uses the
            // Preview (tunnelling) event so it runs before the thumb's own handling of the press.
            p1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            p1.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            p1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            p1.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            p2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            p2.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            p2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            p2.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            p11.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            p11.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            p11.Thumb.MouseMove += LineMaskThumb_MouseMove;
            p11.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            p3.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            p3.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            p3.Thumb.MouseMove += LineMaskThumb_MouseMove;
            p3.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            p4.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            p4.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            p4.Thumb.MouseMove += LineMaskThumb_MouseMove;
            p4.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            p17.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            p17.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            p17.Thumb.MouseMove += LineMaskThumb_MouseMove;
            p17.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            p5.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            p5.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            p5.Thumb.MouseMove += LineMaskThumb_MouseMove;
            p5.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            p6.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            p6.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            p6.Thumb.MouseMove += LineMaskThumb_MouseMove;
            p6.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            p14.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            p14.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            p14.Thumb.MouseMove += LineMaskThumb_MouseMove;
            p14.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            p7.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            p7.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            p7.Thumb.MouseMove += LineMaskThumb_MouseMove;
            p7.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            p8.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            p8.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            p8.Thumb.MouseMove += LineMaskThumb_MouseMove;
            p8.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            p23.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            p23.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            p23.Thumb.MouseMove += LineMaskThumb_MouseMove;
            p23.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            // Dividing by m_ViewModel.Scale sets the stroke in canvas units, for example a border
            // thickness of 2 at a scale of 4 gives 0.5.
            m_LineLeft = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineUp = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineDown = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineRight = new Line() { StrokeThickness = m_borderThickness, Stroke = m_BorderColorBrush };

            // Each line and polygon holds coordinate values copied from the anchors at this
            // moment, so moving an anchor does not move them by itself; whatever moves an anchor
            // has to rewrite these coordinates as well.
            m_LineLeft.X1 = p1.X;
            m_LineLeft.Y1 = p1.Y;
            m_LineLeft.X2 = p2.X;
            m_LineLeft.Y2 = p2.Y;

            m_LineUp.X1 = p3.X;
            m_LineUp.Y1 = p3.Y;
            m_LineUp.X2 = p4.X;
            m_LineUp.Y2 = p4.Y;

            
            m_LineDown.X1 = p7.X;
            m_LineDown.Y1 = p7.Y;
            m_LineDown.X2 = p8.X;
            m_LineDown.Y2 = p8.Y;

            m_LineRight.X1 = p5.X;
            m_LineRight.Y1 = p5.Y;
            m_LineRight.X2 = p6.X;
            m_LineRight.Y2 = p6.Y;
            // Bands and lines share ZIndex 1; among canvas children with the same ZIndex, WPF
            // draws later children above earlier ones, so the insertion order below decides the
            // stacking.
            Panel.SetZIndex(m_LineLeftPolygon, 1);
            Panel.SetZIndex(m_LineRightPolygon, 1);
            Panel.SetZIndex(m_LineUpPolygon, 1);
            Panel.SetZIndex(m_LineDownPolygon, 1);

            Panel.SetZIndex(m_LineLeft, 1);
            Panel.SetZIndex(m_LineRight, 1);
            Panel.SetZIndex(m_LineUp, 1);
            Panel.SetZIndex(m_LineDown, 1);
            // Polygons go in first so the border lines added next are drawn over the band fills.
            m_Canvas.Children.Add(m_LineLeftPolygon);
            m_Canvas.Children.Add(m_LineUpPolygon);
            m_Canvas.Children.Add(m_LineDownPolygon);
            m_Canvas.Children.Add(m_LineRightPolygon);

            m_Canvas.Children.Add(m_LineLeft);
            m_Canvas.Children.Add(m_LineRight);
            m_Canvas.Children.Add(m_LineUp);
            m_Canvas.Children.Add(m_LineDown);

            // Thumbs are added after the bands and lines so, at equal ZIndex, they are drawn on
            // top and receive the mouse before the shapes beneath them.
            m_Canvas.Children.Add(p1.Thumb);
            m_Canvas.Children.Add(p2.Thumb);
            m_Canvas.Children.Add(p11.Thumb);
            m_Canvas.Children.Add(p3.Thumb);
            m_Canvas.Children.Add(p4.Thumb);
            m_Canvas.Children.Add(p17.Thumb);
            m_Canvas.Children.Add(p5.Thumb);
            m_Canvas.Children.Add(p6.Thumb);
            m_Canvas.Children.Add(p14.Thumb);
            m_Canvas.Children.Add(p7.Thumb);
            m_Canvas.Children.Add(p8.Thumb);
            m_Canvas.Children.Add(p23.Thumb);

            // Visibility is applied after the elements are on the canvas, so disabled masks are
            // still created and present, only collapsed, and can be shown later without being
            // rebuilt.
            m_LineLeftPolygon.Visibility = visible;
            m_LineUpPolygon.Visibility = visible;
            m_LineDownPolygon.Visibility = visible;
            m_LineRightPolygon.Visibility = visible;
            m_LineLeft.Visibility = visible;
            m_LineRight.Visibility = visible;
            m_LineUp.Visibility = visible;
            m_LineDown.Visibility = visible;

            // Anchors take the IsLineEnable value directly through their own IsVisibility
            // property, separately from the Visibility set on the shapes above.
            p1.IsVisibility = adjustData.IsLineEnable;
            p2.IsVisibility = adjustData.IsLineEnable;
            p11.IsVisibility = adjustData.IsLineEnable;
            p3.IsVisibility = adjustData.IsLineEnable;
            p4.IsVisibility = adjustData.IsLineEnable;
            p17.IsVisibility = adjustData.IsLineEnable;
            p5.IsVisibility = adjustData.IsLineEnable;
            p6.IsVisibility = adjustData.IsLineEnable;
            p14.IsVisibility = adjustData.IsLineEnable;
            p7.IsVisibility = adjustData.IsLineEnable;
            p8.IsVisibility = adjustData.IsLineEnable;
            p23.IsVisibility = adjustData.IsLineEnable;

        }

        /// <summary>
        /// Mouse-down handler for every line-mask thumb, attached to the PreviewMouseLeftButtonDown
        /// event in ReloadLineMask.
        /// </summary>
        private void LineMaskThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Switching the toolbar to the selector tool comes before the shared handler runs, so
            // that handler sees the selector tool active when it starts the interaction.
            toolBar.SelectTools = SelectTools.Selector;
            Thumb_MouseLeftButtonDown(sender, e);
        }

    }
}
