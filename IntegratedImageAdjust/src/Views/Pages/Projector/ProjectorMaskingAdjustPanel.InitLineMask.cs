/*
 * Builds the line mask of the projector masking panel: four straight lines, one inside each canvas
 * edge, each set by two end anchors plus a third anchor at the middle of that edge. The band
 * between each edge and its line is filled as a polygon, and a transparent centre polygon is built
 * from the corners where neighbouring lines meet. InitLineMask stores the anchors in
 * m_anchorPoints and keeps the lines, polygons and corner points in panel fields. It wires the
 * same four thumb handlers to every anchor and adds all shapes to m_Canvas. It needs the canvas
 * size, the brushes, the border thickness and m_ViewModel set before it runs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Projector;
using LorviZa.Views.Windows;
using SharpCompress.Archives;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Channels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using System.Xml.Linq;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjustPanel.xaml 的互動邏輯
    /// </summary>
    public partial class ProjectorMaskingAdjustPanel
    {
        /// <summary>
        /// Starts every anchor on the canvas border. The canvas must have a numeric Width and
        /// Height, because WPF leaves an unset size as NaN, and every position here would then be
        /// NaN.
        /// </summary>
        private void InitLineMask()
        {
            // Left edge anchors sit at x = 0: the ends at the top and at Height - 1, and the mid
            // anchor at Height / 2. For a 1080-high canvas that gives 0, 1079 and 540, so the ends
            // sit on the last pixel row rather than at Height.
            AnchorPoint LeftLine1 = new AnchorPoint(0, 0, AnchorPointType.W, "LeftLine1", ZINDEX_THUMB, "");
            AnchorPoint LeftLine2 = new AnchorPoint(0, this.m_Canvas.Height - 1, AnchorPointType.W, "LeftLine2", ZINDEX_THUMB, "");
            AnchorPoint LeftLineMid = new AnchorPoint(0, this.m_Canvas.Height / 2, AnchorPointType.W, "LeftLineMid", ZINDEX_THUMB, "");

            // Top edge anchors sit at y = 0, from x = 0 to Width - 1; UpLine1 shares the (0, 0)
            // corner with LeftLine1.
            AnchorPoint UpLine1 = new AnchorPoint(0, 0, AnchorPointType.N, "UpLine1", ZINDEX_THUMB, "");
            AnchorPoint UpLine2 = new AnchorPoint(this.m_Canvas.Width - 1, 0, AnchorPointType.N, "UpLine2", ZINDEX_THUMB, "");
            AnchorPoint UpLineMid = new AnchorPoint(this.m_Canvas.Width / 2, 0, AnchorPointType.N, "UpLineMid", ZINDEX_THUMB, "");

            // Right edge anchors sit at x = Width - 1, so on a 1920-wide canvas they are at x =
            // 1919.
            AnchorPoint RightLine1 = new AnchorPoint(this.m_Canvas.Width - 1, 0, AnchorPointType.E, "RightLine1", ZINDEX_THUMB, "");
            AnchorPoint RightLine2 = new AnchorPoint(this.m_Canvas.Width - 1, this.m_Canvas.Height - 1, AnchorPointType.E, "RightLine2", ZINDEX_THUMB, "");
            AnchorPoint RightLineMid = new AnchorPoint(this.m_Canvas.Width - 1, this.m_Canvas.Height / 2, AnchorPointType.E, "RightLineMid", ZINDEX_THUMB, "");

            // Bottom edge anchors sit at y = Height - 1; DownLine1 starts on the same corner as
            // LeftLine2, and DownLine2 on the same corner as RightLine2.
            AnchorPoint DownLine1 = new AnchorPoint(0, this.m_Canvas.Height - 1, AnchorPointType.S, "DownLine1", ZINDEX_THUMB, "");
            AnchorPoint DownLine2 = new AnchorPoint(this.m_Canvas.Width - 1, this.m_Canvas.Height - 1, AnchorPointType.S, "DownLine2", ZINDEX_THUMB, "");
            AnchorPoint DownLineMid = new AnchorPoint(this.m_Canvas.Width / 2, this.m_Canvas.Height - 1, AnchorPointType.S, "DownLineMid", ZINDEX_THUMB, "");

            // The list order is left, up, right, down, each given as end 1, end 2 and then mid.
            m_anchorPoints.Add(LeftLine1);
            m_anchorPoints.Add(LeftLine2);
            m_anchorPoints.Add(LeftLineMid);
            m_anchorPoints.Add(UpLine1);
            m_anchorPoints.Add(UpLine2);
            m_anchorPoints.Add(UpLineMid);
            m_anchorPoints.Add(RightLine1);
            m_anchorPoints.Add(RightLine2);
            m_anchorPoints.Add(RightLineMid);
            m_anchorPoints.Add(DownLine1);
            m_anchorPoints.Add(DownLine2);
            m_anchorPoints.Add(DownLineMid);

            LeftLine1.Draw();
            LeftLine2.Draw();
            LeftLineMid.Draw();
            UpLine1.Draw();
            UpLine2.Draw();
            UpLineMid.Draw();
            RightLine1.Draw();
            RightLine2.Draw();
            RightLineMid.Draw();
            DownLine1.Draw();
            DownLine2.Draw();
            DownLineMid.Draw();

            // Each edge band runs from the edge through the two line ends and back, so the left
            // band is (0, 0), LeftLine1, LeftLine2, (0, Height). With the left and top anchors on
            // x = 0 and y = 0, those bands start with zero area. The right and bottom bands close
            // at Width and Height while their anchors sit at Width - 1 and Height - 1, so they
            // start as strips one unit wide.
            m_LineLeftPolygon = new Polygon()
            {
                Points = new PointCollection()
                {
                    new Point(0, 0),
                    new Point(LeftLine1.X, LeftLine1.Y),
                    new Point(LeftLine2.X, LeftLine2.Y),
                    new Point(0, m_Canvas.Height) }
            };
            m_LineLeftPolygon.Stroke = m_BorderColorBrush;
            m_LineLeftPolygon.Fill = m_FillColorBrush;
            // A zero stroke thickness means only the fill is drawn, even though a Stroke brush is
            // set.
            m_LineLeftPolygon.StrokeThickness = 0;

            // Top band: (0, 0), UpLine1, UpLine2, (Width, 0); the right and bottom bands follow
            // the same pattern on their own edges.
            m_LineUpPolygon = new Polygon()
            {
                Points = new PointCollection()
                {
                    new Point(0, 0),
                    new Point(UpLine1.X, UpLine1.Y),
                    new Point(UpLine2.X, UpLine2.Y),
                    new Point(m_Canvas.Width, 0) }
            };
            m_LineUpPolygon.Stroke = m_BorderColorBrush;
            m_LineUpPolygon.Fill = m_FillColorBrush;
            m_LineUpPolygon.StrokeThickness = 0;

            m_LineRightPolygon = new Polygon()
            {
                Points = new PointCollection()
                {
                    new Point(m_Canvas.Width, 0),
                    new Point(RightLine1.X, RightLine1.Y),
                    new Point(RightLine2.X, RightLine2.Y),
                    new Point(m_Canvas.Width, m_Canvas.Height) }
            };
            m_LineRightPolygon.Stroke = m_BorderColorBrush;
            m_LineRightPolygon.Fill = m_FillColorBrush;
            m_LineRightPolygon.StrokeThickness = 0;

            m_LineDownPolygon = new Polygon()
            {
                Points = new PointCollection()
                {
                    new Point(0, m_Canvas.Height),
                    new Point(DownLine1.X, DownLine1.Y),
                    new Point(DownLine2.X, DownLine2.Y),
                    new Point(m_Canvas.Width, m_Canvas.Height) }
            };
            m_LineDownPolygon.Stroke = m_BorderColorBrush;
            m_LineDownPolygon.Fill = m_FillColorBrush;
            m_LineDownPolygon.StrokeThickness = 0;

            // All twelve thumbs share one set of handlers, so a press, each drag step, mouse moves
            // and the drag end go to the same four methods whichever anchor raised them.
            LeftLine1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            LeftLine1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            LeftLine1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            LeftLine1.Thumb.DragCompleted += Thumb_DragCompleted;

            LeftLine2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            LeftLine2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            LeftLine2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            LeftLine2.Thumb.DragCompleted += Thumb_DragCompleted;

            LeftLineMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            LeftLineMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
            LeftLineMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
            LeftLineMid.Thumb.DragCompleted += Thumb_DragCompleted;

            UpLine1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            UpLine1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            UpLine1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            UpLine1.Thumb.DragCompleted += Thumb_DragCompleted;

            UpLine2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            UpLine2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            UpLine2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            UpLine2.Thumb.DragCompleted += Thumb_DragCompleted;

            UpLineMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            UpLineMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
            UpLineMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
            UpLineMid.Thumb.DragCompleted += Thumb_DragCompleted;

            RightLine1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            RightLine1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            RightLine1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            RightLine1.Thumb.DragCompleted += Thumb_DragCompleted;

            RightLine2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            RightLine2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            RightLine2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            RightLine2.Thumb.DragCompleted += Thumb_DragCompleted;

            RightLineMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            RightLineMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
            RightLineMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
            RightLineMid.Thumb.DragCompleted += Thumb_DragCompleted;

            DownLine1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            DownLine1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            DownLine1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            DownLine1.Thumb.DragCompleted += Thumb_DragCompleted;

            DownLine2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            DownLine2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            DownLine2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            DownLine2.Thumb.DragCompleted += Thumb_DragCompleted;

            DownLineMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            DownLineMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
            DownLineMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
            DownLineMid.Thumb.DragCompleted += Thumb_DragCompleted;



            // Each border line joins the two end anchors of its edge; the mid anchors take no part
            // in the line or band geometry here. Dividing by m_ViewModel.Scale turns a thickness
            // of 2 at Scale 2 into a stroke of 1 canvas unit, and a Scale of 0 would give an
            // infinite thickness.
            m_LineLeft = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineUp = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineDown = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineRight = new Line() { StrokeThickness = m_borderThickness, Stroke = m_BorderColorBrush };

            // The line ends are copied from the anchors' current positions, so the lines start on
            // the canvas border; for example, the top line runs from (0, 0) to (Width - 1, 0).
            m_LineLeft.X1 = LeftLine1.X;
            m_LineLeft.Y1 = LeftLine1.Y;
            m_LineLeft.X2 = LeftLine2.X;
            m_LineLeft.Y2 = LeftLine2.Y;


            m_LineUp.X1 = UpLine1.X;
            m_LineUp.Y1 = UpLine1.Y;
            m_LineUp.X2 = UpLine2.X;
            m_LineUp.Y2 = UpLine2.Y;

            m_LineDown.X1 = DownLine1.X;
            m_LineDown.Y1 = DownLine1.Y;
            m_LineDown.X2 = DownLine2.X;
            m_LineDown.Y2 = DownLine2.Y;

            m_LineRight.X1 = RightLine1.X;
            m_LineRight.Y1 = RightLine1.Y;
            m_LineRight.X2 = RightLine2.X;
            m_LineRight.Y2 = RightLine2.Y;

            // The centre polygon is transparent with zero stroke, so nothing of it is visible; it
            // carries the four corner points set just below.
            m_centerPolygon = new Polygon();
            m_centerPolygon.Stroke = m_BorderColorBrush;
            m_centerPolygon.Fill = Brushes.Transparent;
            m_centerPolygon.StrokeThickness = 0;

            // GetIntersection is given each pair of neighbouring lines in the order left-top,
            // top-right, right-bottom, bottom-left. On a 1920 by 1080 canvas the starting lines of
            // those pairs meet at (0, 0), (1919, 0), (1919, 1079) and (0, 1079). If it returns
            // null, GetValueOrDefault puts that corner at (0, 0).
            m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp).GetValueOrDefault();
            m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight).GetValueOrDefault();
            m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown).GetValueOrDefault();
            m_centerPolygonPoint4 = GetIntersection(m_LineDown, m_LineLeft).GetValueOrDefault();
            m_centerPolygon.Points = new PointCollection
            {
                m_centerPolygonPoint1,
                m_centerPolygonPoint2,
                m_centerPolygonPoint3,
                m_centerPolygonPoint4
            };

            // All five polygons share one layer, and the four lines sit one step below the thumbs,
            // so each thumb is drawn over the line it moves. Among equal Z-indexes, the order in
            // which elements are added to the canvas decides which is drawn on top.
            Panel.SetZIndex(m_centerPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineLeftPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineRightPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineUpPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineDownPolygon, ZINDEX_LINE_POLYGON);

            Panel.SetZIndex(m_LineLeft, ZINDEX_THUMB - 1);
            Panel.SetZIndex(m_LineRight, ZINDEX_THUMB - 1);
            Panel.SetZIndex(m_LineUp, ZINDEX_THUMB - 1);
            Panel.SetZIndex(m_LineDown, ZINDEX_THUMB - 1);

            // None of these shapes takes mouse hits, so a press over a line or band reaches the
            // thumbs or other elements beneath it.
            m_centerPolygon.IsHitTestVisible = false;

            m_LineLeftPolygon.IsHitTestVisible = false;
            m_LineRightPolygon.IsHitTestVisible = false;
            m_LineUpPolygon.IsHitTestVisible = false;
            m_LineDownPolygon.IsHitTestVisible = false;

            m_LineLeft.IsHitTestVisible = false;
            m_LineRight.IsHitTestVisible = false;
            m_LineUp.IsHitTestVisible = false;
            m_LineDown.IsHitTestVisible = false;

            m_Canvas.Children.Add(m_centerPolygon);
            m_Canvas.Children.Add(m_LineLeftPolygon);
            m_Canvas.Children.Add(m_LineUpPolygon);
            m_Canvas.Children.Add(m_LineDownPolygon);
            m_Canvas.Children.Add(m_LineRightPolygon);
            m_Canvas.Children.Add(m_LineLeft);
            m_Canvas.Children.Add(m_LineRight);
            m_Canvas.Children.Add(m_LineUp);
            m_Canvas.Children.Add(m_LineDown);

            // Only the anchors' thumbs are placed on the canvas, after all the shapes; the
            // AnchorPoint objects themselves stay in m_anchorPoints.
            m_Canvas.Children.Add(LeftLine1.Thumb);
            m_Canvas.Children.Add(LeftLine2.Thumb);
            m_Canvas.Children.Add(LeftLineMid.Thumb);
            m_Canvas.Children.Add(UpLine1.Thumb);
            m_Canvas.Children.Add(UpLine2.Thumb);
            m_Canvas.Children.Add(UpLineMid.Thumb);
            m_Canvas.Children.Add(RightLine1.Thumb);
            m_Canvas.Children.Add(RightLine2.Thumb);
            m_Canvas.Children.Add(RightLineMid.Thumb);
            m_Canvas.Children.Add(DownLine1.Thumb);
            m_Canvas.Children.Add(DownLine2.Thumb);
            m_Canvas.Children.Add(DownLineMid.Thumb);

            // The mask data decides only whether the line mask starts disabled; when IsLineEnable
            // is true, nothing changes here.
            if (_maskAdjustData != null)
            {
                if (!_maskAdjustData.IsLineEnable)
                {
                    this.SetMaskEnable("Line", false, false);
                }
            }
            else
            {
                // Without mask data, the exception is thrown and caught at once and passed to
                // LogUtils.Error, so nothing escapes InitLineMask and the line mask stays enabled.
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_maskAdjustData is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                }
            }
            // Runs on every path, with or without mask data, after all the shapes and thumbs are
            // on the canvas.
            this.SetMaskInvert("Line", false, false, 0, false);
        }
    }
}
