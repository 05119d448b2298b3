/*
 * Builds the line mask on the panel's canvas: twelve draggable anchors (two ends and a midpoint on
 * each edge), four filled edge bands, four border lines and an inner quadrilateral made from the
 * lines' intersections. The anchor positions seed every shape. Each band runs from a canvas edge
 * to the line through that edge's two end anchors, and each border line joins the same two
 * anchors. All twelve thumbs share one set of four mouse and drag handlers. The shapes are layered
 * with ZIndex and made hit-test invisible so that the thumbs take the mouse input. A reset call
 * then also pushes the stored line-mask state through SetMaskEnable and SetMaskInvert.
 */
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.ViewModels.Pages.Object.Device;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {

        /// <summary>
        /// Adds every line-mask element to m_Canvas and appends the anchors to m_anchorPoints; it
        /// removes nothing from either, so each call adds another full set. isReset only adds the
        /// final step that uses _maskAdjustData.
        /// </summary>
        private void InitLineMask(bool isReset = false)
        {
            // End anchors sit on the near edge at 0, or one unit inside the far edge at Width - 1
            // or Height - 1. For example, a 600-high canvas puts LeftLine2 at y 599 and
            // LeftLineMid at y 300.
            var lineLeftPoint1 = new AnchorPoint(0, 0, AnchorPointType.W, "LeftLine1", ZINDEX_THUMB);
            var lineLeftPoint2 = new AnchorPoint(0, m_Canvas.Height - 1, AnchorPointType.W, "LeftLine2", ZINDEX_THUMB);
            // The midpoint anchor takes part in no line or polygon built here; only its drawing,
            // handlers and thumb are set up.
            var lineLeftPoint3 = new AnchorPoint(0, m_Canvas.Height / 2, AnchorPointType.W, "LeftLineMid", ZINDEX_THUMB);

            // Top-edge anchors use type N; their y is 0 and their x follows the same 0, Width - 1,
            // Width / 2 pattern as the left edge's y.
            var lineUpPoint1 = new AnchorPoint(0, 0, AnchorPointType.N, "UpLine1", ZINDEX_THUMB);
            var lineUpPoint2 = new AnchorPoint(m_Canvas.Width - 1, 0, AnchorPointType.N, "UpLine2", ZINDEX_THUMB);
            var lineUpPoint3 = new AnchorPoint(m_Canvas.Width / 2, 0, AnchorPointType.N, "UpLineMid", ZINDEX_THUMB);

            var lineRightPoint1 = new AnchorPoint(m_Canvas.Width - 1, 0, AnchorPointType.E, "RightLine1", ZINDEX_THUMB);
            var lineRightPoint2 = new AnchorPoint(m_Canvas.Width - 1, m_Canvas.Height - 1, AnchorPointType.E, "RightLine2", ZINDEX_THUMB);
            var lineRightPoint3 = new AnchorPoint(m_Canvas.Width - 1, m_Canvas.Height / 2, AnchorPointType.E, "RightLineMid", ZINDEX_THUMB);

            var lineDownPoint1 = new AnchorPoint(0, m_Canvas.Height - 1, AnchorPointType.S, "DownLine1", ZINDEX_THUMB);
            var lineDownPoint2 = new AnchorPoint(m_Canvas.Width - 1, m_Canvas.Height - 1, AnchorPointType.S, "DownLine2", ZINDEX_THUMB);
            var lineDownPoint3 = new AnchorPoint(m_Canvas.Width / 2, m_Canvas.Height - 1, AnchorPointType.S, "DownLineMid", ZINDEX_THUMB);

            // Anchors are appended in the order left, up, right, down, each as end 1, end 2, then
            // mid.
            m_anchorPoints.Add(lineLeftPoint1);
            m_anchorPoints.Add(lineLeftPoint2);
            m_anchorPoints.Add(lineLeftPoint3);
            m_anchorPoints.Add(lineUpPoint1);
            m_anchorPoints.Add(lineUpPoint2);
            m_anchorPoints.Add(lineUpPoint3);
            m_anchorPoints.Add(lineRightPoint1);
            m_anchorPoints.Add(lineRightPoint2);
            m_anchorPoints.Add(lineRightPoint3);
            m_anchorPoints.Add(lineDownPoint1);
            m_anchorPoints.Add(lineDownPoint2);
            m_anchorPoints.Add(lineDownPoint3);

            // Draw is called on each anchor before its Thumb is added to m_Canvas near the end of
            // the method.
            lineLeftPoint1.Draw();
            lineLeftPoint2.Draw();
            lineLeftPoint3.Draw();

            lineUpPoint1.Draw();
            lineUpPoint2.Draw();
            lineUpPoint3.Draw();

            lineRightPoint1.Draw();
            lineRightPoint2.Draw();
            lineRightPoint3.Draw();

            lineDownPoint1.Draw();
            lineDownPoint2.Draw();
            lineDownPoint3.Draw();

            // Each edge polygon is canvas corner, end anchor 1, end anchor 2, then the other
            // canvas corner of that edge, so it fills the band between the edge and the mask line.
            // At these start positions the left and top bands have zero area. The right and bottom
            // bands are one unit wide because their anchors use Width - 1 and Height - 1 while the
            // corners use Width and Height.
            m_LineLeftPolygon = new Polygon();
            m_LineLeftPolygon.Points = new PointCollection()
            {
                new Point(0 ,0 ),
                new Point(lineLeftPoint1.X , lineLeftPoint1.Y),
                new Point(lineLeftPoint2.X , lineLeftPoint2.Y),
                new Point(0,m_Canvas.Height)
            };
            m_LineLeftPolygon.Stroke = m_BorderColorBrush;
            m_LineLeftPolygon.Fill = m_FillColorBrush;
            // A StrokeThickness of 0 draws no outline, so only m_FillColorBrush shows.
            m_LineLeftPolygon.StrokeThickness = 0;

            m_LineUpPolygon = new Polygon();
            m_LineUpPolygon.Points = new PointCollection()
            {
                new Point(0 ,0 ),
                new Point(lineUpPoint1.X , lineUpPoint1.Y),
                new Point(lineUpPoint2.X , lineUpPoint2.Y),
                new Point(m_Canvas.Width,0)
            };
            m_LineUpPolygon.Stroke = m_BorderColorBrush;
            m_LineUpPolygon.Fill = m_FillColorBrush;
            m_LineUpPolygon.StrokeThickness = 0;

            // Trace with an 800x600 canvas: the points are (800,0), (799,0), (799,599), (800,600),
            // a one-unit strip along the right edge.
            m_LineRightPolygon = new Polygon();
            m_LineRightPolygon.Points = new PointCollection()
            {
                new Point(m_Canvas.Width ,0 ),
                new Point(lineRightPoint1.X , lineRightPoint1.Y),
                new Point(lineRightPoint2.X , lineRightPoint2.Y),
                new Point(m_Canvas.Width,m_Canvas.Height)
            };
            m_LineRightPolygon.Stroke = m_BorderColorBrush;
            m_LineRightPolygon.Fill = m_FillColorBrush;
            m_LineRightPolygon.StrokeThickness = 0;

            // Trace with an 800x600 canvas: the points are (0,600), (0,599), (799,599), (800,600),
            // a one-unit strip along the bottom.
            m_LineDownPolygon = new Polygon();
            m_LineDownPolygon.Points = new PointCollection()
            {
                new Point(0 , m_Canvas.Height),
                new Point(lineDownPoint1.X , lineDownPoint1.Y),
                new Point(lineDownPoint2.X , lineDownPoint2.Y),
                new Point(m_Canvas.Width, m_Canvas.Height)
            };
            m_LineDownPolygon.Stroke = m_BorderColorBrush;
            m_LineDownPolygon.Fill = m_FillColorBrush;
            m_LineDownPolygon.StrokeThickness = 0;

            // Every thumb, midpoints included, gets the same four handlers, so any per-anchor
            // behaviour in them can only come from the sender or from shared fields.
            // PreviewMouseLeftButtonDown tunnels, so it runs before the Thumb's own mouse-down
            // handling.
            lineLeftPoint1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            lineLeftPoint1.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            lineLeftPoint1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            lineLeftPoint1.Thumb.DragCompleted += Thumb_DragCompleted;

            lineLeftPoint2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            lineLeftPoint2.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            lineLeftPoint2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            lineLeftPoint2.Thumb.DragCompleted += Thumb_DragCompleted;

            // The midpoint thumb is wired exactly like the end thumbs even though no line uses its
            // position here.
            lineLeftPoint3.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            lineLeftPoint3.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            lineLeftPoint3.Thumb.MouseMove += LineMaskThumb_MouseMove;
            lineLeftPoint3.Thumb.DragCompleted += Thumb_DragCompleted;

            lineUpPoint1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            lineUpPoint1.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            lineUpPoint1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            lineUpPoint1.Thumb.DragCompleted += Thumb_DragCompleted;

            lineUpPoint2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            lineUpPoint2.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            lineUpPoint2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            lineUpPoint2.Thumb.DragCompleted += Thumb_DragCompleted;

            lineUpPoint3.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            lineUpPoint3.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            lineUpPoint3.Thumb.MouseMove += LineMaskThumb_MouseMove;
            lineUpPoint3.Thumb.DragCompleted += Thumb_DragCompleted;

            lineRightPoint1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            lineRightPoint1.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            lineRightPoint1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            lineRightPoint1.Thumb.DragCompleted += Thumb_DragCompleted;

            lineRightPoint2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            lineRightPoint2.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            lineRightPoint2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            lineRightPoint2.Thumb.DragCompleted += Thumb_DragCompleted;

            lineRightPoint3.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            lineRightPoint3.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            lineRightPoint3.Thumb.MouseMove += LineMaskThumb_MouseMove;
            lineRightPoint3.Thumb.DragCompleted += Thumb_DragCompleted;

            lineDownPoint1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            lineDownPoint1.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            lineDownPoint1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            lineDownPoint1.Thumb.DragCompleted += Thumb_DragCompleted;

            lineDownPoint2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            lineDownPoint2.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            lineDownPoint2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            lineDownPoint2.Thumb.DragCompleted += Thumb_DragCompleted;

            lineDownPoint3.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            lineDownPoint3.Thumb.DragDelta += new DragDeltaEventHandler(LineMaskThumb_DragDelta);
            lineDownPoint3.Thumb.MouseMove += LineMaskThumb_MouseMove;
            lineDownPoint3.Thumb.DragCompleted += Thumb_DragCompleted;

            // Stroke width is divided by the view model's Scale. For example, m_borderThickness 2
            // at Scale 4 gives 0.5 canvas units, which a view scaled 4x shows as 2. The value is
            // fixed at creation and does not follow later Scale changes.
            m_LineLeft = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineUp = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineDown = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineRight = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };

            // Each line joins the edge's two end anchors. The coordinates are copied here as
            // values, so a later anchor move reaches the line only when these properties are
            // assigned again.
            m_LineLeft.X1 = lineLeftPoint1.X;
            m_LineLeft.Y1 = lineLeftPoint1.Y;
            m_LineLeft.X2 = lineLeftPoint2.X;
            m_LineLeft.Y2 = lineLeftPoint2.Y;

            m_LineUp.X1 = lineUpPoint1.X;
            m_LineUp.Y1 = lineUpPoint1.Y;
            m_LineUp.X2 = lineUpPoint2.X;
            m_LineUp.Y2 = lineUpPoint2.Y;

            m_LineDown.X1 = lineDownPoint1.X;
            m_LineDown.Y1 = lineDownPoint1.Y;
            m_LineDown.X2 = lineDownPoint2.X;
            m_LineDown.Y2 = lineDownPoint2.Y;

            m_LineRight.X1 = lineRightPoint1.X;
            m_LineRight.Y1 = lineRightPoint1.Y;
            m_LineRight.X2 = lineRightPoint2.X;
            m_LineRight.Y2 = lineRightPoint2.Y;

            // With a transparent fill and zero stroke, the center polygon draws nothing visible.
            // Its corners are also kept in the m_centerPolygonPoint fields.
            m_centerPolygon = new Polygon();
            m_centerPolygon.Stroke = m_BorderColorBrush;
            m_centerPolygon.Fill = Brushes.Transparent;
            m_centerPolygon.StrokeThickness = 0;

            // Corners are the intersections of neighbouring lines, taken as left-up, up-right,
            // right-down, then down-left, which walks the quadrilateral clockwise on screen. When
            // GetIntersection returns null, GetValueOrDefault gives (0,0). At the start on an
            // 800x600 canvas the corners are (0,0), (799,0), (799,599), (0,599).
            m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp).GetValueOrDefault();
            m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight).GetValueOrDefault();
            m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown).GetValueOrDefault();
            m_centerPolygonPoint4 = GetIntersection(m_LineDown, m_LineLeft).GetValueOrDefault();

            // Point is a struct, so the collection holds copies; assigning the
            // m_centerPolygonPoint fields later does not move the polygon.
            m_centerPolygon.Points = new PointCollection()
            {
                    m_centerPolygonPoint1,
                    m_centerPolygonPoint2,
                    m_centerPolygonPoint3,
                    m_centerPolygonPoint4
            };

            // All five polygons share one ZIndex, so among them the order of Children.Add below
            // decides which one is drawn on top.
            m_centerPolygon.SetValue(Canvas.ZIndexProperty, ZINDEX_LINE_POLYGON);
            m_LineLeftPolygon.SetValue(Canvas.ZIndexProperty, ZINDEX_LINE_POLYGON);
            m_LineRightPolygon.SetValue(Canvas.ZIndexProperty, ZINDEX_LINE_POLYGON);
            m_LineUpPolygon.SetValue(Canvas.ZIndexProperty, ZINDEX_LINE_POLYGON);
            m_LineDownPolygon.SetValue(Canvas.ZIndexProperty, ZINDEX_LINE_POLYGON);

            // The lines sit one layer under the thumbs, so each anchor handle is drawn above the
            // line that passes through it.
            m_LineLeft.SetValue(Canvas.ZIndexProperty, ZINDEX_THUMB - 1);
            m_LineRight.SetValue(Canvas.ZIndexProperty, ZINDEX_THUMB - 1);
            m_LineUp.SetValue(Canvas.ZIndexProperty, ZINDEX_THUMB - 1);
            m_LineDown.SetValue(Canvas.ZIndexProperty, ZINDEX_THUMB - 1);

            // With hit testing off, a press over a polygon or line goes to the element beneath it
            // instead of being taken by the shape.
            m_centerPolygon.IsHitTestVisible = false;
            m_LineLeftPolygon.IsHitTestVisible = false;
            m_LineRightPolygon.IsHitTestVisible = false;
            m_LineUpPolygon.IsHitTestVisible = false;
            m_LineDownPolygon.IsHitTestVisible = false;

            m_LineLeft.IsHitTestVisible = false;
            m_LineRight.IsHitTestVisible = false;
            m_LineUp.IsHitTestVisible = false;
            m_LineDown.IsHitTestVisible = false;

            // Add order matters only between children with the same ZIndex. The thumbs go in last
            // and are the only children added here that take input.
            m_Canvas.Children.Add(m_centerPolygon);
            m_Canvas.Children.Add(m_LineLeftPolygon);
            m_Canvas.Children.Add(m_LineUpPolygon);
            m_Canvas.Children.Add(m_LineDownPolygon);
            m_Canvas.Children.Add(m_LineRightPolygon);
            m_Canvas.Children.Add(m_LineLeft);
            m_Canvas.Children.Add(m_LineRight);
            m_Canvas.Children.Add(m_LineUp);
            m_Canvas.Children.Add(m_LineDown);
            m_Canvas.Children.Add(lineLeftPoint1.Thumb);
            m_Canvas.Children.Add(lineLeftPoint2.Thumb);
            m_Canvas.Children.Add(lineLeftPoint3.Thumb);
            m_Canvas.Children.Add(lineUpPoint1.Thumb);
            m_Canvas.Children.Add(lineUpPoint2.Thumb);
            m_Canvas.Children.Add(lineUpPoint3.Thumb);
            m_Canvas.Children.Add(lineRightPoint1.Thumb);
            m_Canvas.Children.Add(lineRightPoint2.Thumb);
            m_Canvas.Children.Add(lineRightPoint3.Thumb);
            m_Canvas.Children.Add(lineDownPoint1.Thumb);
            m_Canvas.Children.Add(lineDownPoint2.Thumb);
            m_Canvas.Children.Add(lineDownPoint3.Thumb);

            if (isReset)
            {
                // Without _maskAdjustData nothing is reset; the problem is logged instead, and the
                // shapes added above stay on the canvas.
                if (_maskAdjustData == null)
                {
                    // The exception is thrown and caught at once so that LogUtils records it with
                    // the text built by DebugInfo. It never leaves this method.
                    try
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("_maskAdjustData is null"));
                    }
                    catch (InvalidOperationException e)
                    {
                        // After logging, the method returns normally.
                        Utilities.LogUtils.Error(e);
                    }
                }
                else
                {
                    // Reset Mask
                    if (!_maskAdjustData.IsLineEnable)
                    {
                        // This runs only when the stored data has the line mask disabled; an
                        // enabled mask keeps its current enable state.
                        SetMaskEnable("Line", false, false);
                    }
                    // Every reset that has adjust data makes this call for "Line", whatever
                    // IsLineEnable holds.
                    SetMaskInvert("Line", false, false, 0d);
                }
            }
        }
    }
}
