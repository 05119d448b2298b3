/*
 * Lays an adjustable edge mask over m_Canvas made of four strips, one per canvas edge. Twelve
 * anchor points are created, three per edge (two ends and a midpoint), stored in m_anchorPoints
 * and drawn, and their thumbs are all routed to the same four mouse and drag handlers. Each edge
 * also gets a fill polygon that starts with zero area along that edge, plus a border Line joining
 * the edge's two end anchors. InitLineMask needs m_Canvas to already have a numeric Width and
 * Height, and m_ViewModel to expose a double field named Scale, because every position and the
 * border thickness are computed from them.
 */
using LorviZa.Controls;
using LorviZa.Utilities;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Wpf.Ui.Controls;
using Path = System.Windows.Shapes.Path;
using Point = System.Windows.Point;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Interaction logic for Fmp3DSimMaskingAdjustPanel.xaml
    /// </summary>
    public partial class Fmp3DSimMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Builds the whole mask in one pass and keeps nothing in locals: polygons and lines go
        /// into fields, anchors into m_anchorPoints, and every visual into m_Canvas.Children.
        /// Nothing here removes earlier children or clears m_anchorPoints, so a second call adds a
        /// second full set alongside the first and repoints the fields at the new objects.
        /// </summary>
        private void InitLineMask()
        {
            // The field value comes back as object and is unboxed to double, so it must hold a
            // boxed double; a boxed int or float, or null, makes this cast throw before anything
            // is built. Scale only divides the border thickness below, so a scale of 0 yields a
            // non-finite thickness.
            var scale = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "Scale");
            // The three W anchors share x = 0 along the left edge: this one at the top, the next
            // at y = Height-1 and the mid one at Height/2. The last constructor argument differs
            // between anchors (1 and 4 for the ends here) and is passed on as given.
            var _LeftLine1 = new AnchorPoint(
                    0,
                    0,
                    AnchorPointType.W,
                    "LeftLine1", 1
                );

            // Height-1 rather than Height keeps the end on the last row inside the canvas; with a
            // canvas 600 high this anchor lands at (0, 599).
            var _LeftLine2 = new AnchorPoint(
                    0,
                    m_Canvas.Height - 1,
                    AnchorPointType.W,
                    "LeftLine2", 4
                );
            // The midpoint uses Height/2 without the -1, so a height of 600 puts it at y 300, and
            // an odd height such as 601 puts it at 300.5, not on a whole pixel.
            var _LeftLineMid = new AnchorPoint(
                 0,
                m_Canvas.Height  / 2,
                AnchorPointType.W,
                "LeftLineMid", 1
                );

            // The N anchors share y = 0 along the top edge, running from (0,0) to (Width-1, 0)
            // with the mid one at Width/2; all three take 2 as their last argument.
            var _UpLine1 = new AnchorPoint(
                 0,
                 0,
                 AnchorPointType.N,
                 "UpLine1",2
                );

            var _UpLine2 = new AnchorPoint(
                 m_Canvas.Width-1,
                 0,
                 AnchorPointType.N,
                 "UpLine2",2
                );
            var _UpLineMid = new AnchorPoint(
                 m_Canvas.Width / 2,
                 0,
                 AnchorPointType.N,
                 "UpLineMid", 2
                );

            // The E anchors share x = Width-1, so on an 800-wide canvas they sit at x 799, running
            // from the top row to y Height-1 with the mid one at Height/2.
            var _RightLine1 = new AnchorPoint(
                m_Canvas.Width-1,
                0,
                AnchorPointType.E,
                "RightLine1",
                3
                );

            var _RightLine2 = new AnchorPoint(
                m_Canvas.Width - 1,
                m_Canvas.Height - 1,
                AnchorPointType.E,
                "RightLine2",
                3
                );
            var _RightLineMid = new AnchorPoint(
                m_Canvas.Width - 1,
                m_Canvas.Height / 2,
                AnchorPointType.E,
                "RightLineMid",
                3
                );

            // The S anchors share y = Height-1. This one has the same position as LeftLine2 and
            // DownLine2 matches RightLine2, just as UpLine1 matches LeftLine1 and UpLine2 matches
            // RightLine1, so each corner holds two overlapping anchors, one per edge.
            var _DownLine1 = new AnchorPoint(
                0,
                m_Canvas.Height - 1,
                AnchorPointType.S,
                "DownLine1",
                1
                );

            var _DownLine2 = new AnchorPoint(
                m_Canvas.Width - 1,
                m_Canvas.Height - 1,
                AnchorPointType.S,
                "DownLine2",
                4
                );
            var _DownLineMid = new AnchorPoint(
                m_Canvas.Width / 2,
                m_Canvas.Height - 1,
                AnchorPointType.S,
                "DownLineMid",
                4
                );

            // Once the method returns, the anchors are reachable only through m_anchorPoints and
            // through their thumbs on the canvas.
            m_anchorPoints.Add(_LeftLine1);
            m_anchorPoints.Add(_LeftLine2);
            m_anchorPoints.Add(_LeftLineMid);

            m_anchorPoints.Add(_UpLine1);
            m_anchorPoints.Add(_UpLine2);
            m_anchorPoints.Add(_UpLineMid);
            
            m_anchorPoints.Add(_RightLine1);
            m_anchorPoints.Add(_RightLine2);
            m_anchorPoints.Add(_RightLineMid);

            m_anchorPoints.Add(_DownLine1);
            m_anchorPoints.Add(_DownLine2);
            m_anchorPoints.Add(_DownLineMid);

            // Each anchor is drawn before its Thumb is wired to handlers or put on the canvas.
            _LeftLine1.Draw();
            _LeftLine2.Draw();
            _LeftLineMid.Draw();

            _UpLine1.Draw();
            _UpLine2.Draw();
            _UpLineMid.Draw();

            _RightLine1.Draw();
            _RightLine2.Draw();
            _RightLineMid.Draw();

            _DownLine1.Draw();
            _DownLine2.Draw();
            _DownLineMid.Draw();

            // Each edge polygon starts as four points collapsed onto its edge: here two at (0,0)
            // and two at (0, Height-1). The area is therefore zero, and nothing is filled until
            // the points move apart. StrokeThickness 0 keeps the outline from drawing even though
            // Stroke is set; the visible border comes from the Line objects instead.
            m_LineLeftPolygon = new Polygon()
            {
                Points = new PointCollection
                {
                    new Point(0,0),
                    new Point(0,0),
                    new Point(0,m_Canvas.Height-1),
                    new Point(0,m_Canvas.Height-1),
                },
                Stroke = m_BorderColorBrush,
                Fill = m_FillColorBrush,
                StrokeThickness = 0,
            };

            // The N polygon lies along y = 0 from (0,0) to (Width-1, 0), again with each end
            // doubled.
            m_LineUpPolygon = new Polygon()
            {
                Points = new PointCollection
                {
                    new Point(0, 0),
                    new Point(0, 0),
                    new Point(m_Canvas.Width-1, 0),
                    new Point(m_Canvas.Width-1, 0),
                },
                Stroke = m_BorderColorBrush,
                Fill = m_FillColorBrush,
                StrokeThickness = 0,
            };

            // The E polygon lies along x = Width-1, so on an 800 by 600 canvas its points are two
            // copies of (799,0) and two of (799,599).
            m_LineRightPolygon = new Polygon()
            {
                Points = new PointCollection
                {
                    new Point(m_Canvas.Width-1,0),
                    new Point(m_Canvas.Width-1,0),
                    new Point(m_Canvas.Width-1,m_Canvas.Height-1),
                    new Point(m_Canvas.Width-1,m_Canvas.Height-1),
                },
                Stroke = m_BorderColorBrush,
                Fill = m_FillColorBrush,
                StrokeThickness = 0,
            };

            // The S polygon lies along y = Height-1, from the bottom-left corner to the
            // bottom-right one.
            m_LineDownPolygon = new Polygon()
            {
                Points = new PointCollection
                {
                    new Point(0,m_Canvas.Height-1),
                    new Point(0,m_Canvas.Height-1),
                    new Point(m_Canvas.Width-1,m_Canvas.Height-1),
                    new Point(m_Canvas.Width-1,m_Canvas.Height-1),
                },
                Stroke = m_BorderColorBrush,
                Fill = m_FillColorBrush,
                StrokeThickness = 0,
            };

            // All twelve thumbs share the same four handlers, and WPF passes the thumb that raised
            // each event as sender. PreviewMouseLeftButtonDown is the tunneling event, so its
            // handler runs before the Thumb's own mouse-down handling that starts a drag.
            // DragDelta fires repeatedly while dragging, and DragCompleted fires once when the
            // button is released.
            _LeftLine1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            _LeftLine1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            _LeftLine1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            _LeftLine1.Thumb.DragCompleted += Thumb_DragCompleted;

            _LeftLine2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            _LeftLine2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            _LeftLine2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            _LeftLine2.Thumb.DragCompleted += Thumb_DragCompleted;

            _LeftLineMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            _LeftLineMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
            _LeftLineMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
            _LeftLineMid.Thumb.DragCompleted += Thumb_DragCompleted;

            _UpLine1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            _UpLine1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            _UpLine1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            _UpLine1.Thumb.DragCompleted += Thumb_DragCompleted;

            _UpLine2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            _UpLine2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            _UpLine2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            _UpLine2.Thumb.DragCompleted += Thumb_DragCompleted;

            _UpLineMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            _UpLineMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
            _UpLineMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
            _UpLineMid.Thumb.DragCompleted += Thumb_DragCompleted;

            _RightLine1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            _RightLine1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            _RightLine1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            _RightLine1.Thumb.DragCompleted += Thumb_DragCompleted;

            _RightLine2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            _RightLine2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            _RightLine2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            _RightLine2.Thumb.DragCompleted += Thumb_DragCompleted;

            _RightLineMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            _RightLineMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
            _RightLineMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
            _RightLineMid.Thumb.DragCompleted += Thumb_DragCompleted;

            _DownLine1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            _DownLine1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            _DownLine1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            _DownLine1.Thumb.DragCompleted += Thumb_DragCompleted;

            _DownLine2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            _DownLine2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            _DownLine2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            _DownLine2.Thumb.DragCompleted += Thumb_DragCompleted;

            _DownLineMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            _DownLineMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
            _DownLineMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
            _DownLineMid.Thumb.DragCompleted += Thumb_DragCompleted;

            // Dividing by scale thins the stroke as scale grows: a thickness of 2 at scale 2 gives
            // 1 canvas unit, and at scale 0.5 it gives 4.
            m_LineLeft = new Line()
            {
                StrokeThickness = m_borderThickness/scale,
                Stroke = m_BorderColorBrush
            };

            m_LineUp = new Line()
            {
                StrokeThickness = m_borderThickness /scale,
                Stroke = m_BorderColorBrush
            };

            m_LineDown = new Line()
            {
                StrokeThickness = m_borderThickness /scale,
                Stroke = m_BorderColorBrush
            };             

            m_LineRight = new Line()
            {
                StrokeThickness = m_borderThickness,
                Stroke = m_BorderColorBrush
            };

            // Each border Line joins the two end anchors of its edge and leaves out the midpoint;
            // this one runs from (0,0) to (0, Height-1).
            m_LineLeft.X1 = _LeftLine1.X;
            m_LineLeft.Y1 = _LeftLine1.Y;
            m_LineLeft.X2 = _LeftLine2.X;
            m_LineLeft.Y2 = _LeftLine2.Y;

            m_LineUp.X1 = _UpLine1.X;
            m_LineUp.Y1 = _UpLine1.Y;
            m_LineUp.X2 = _UpLine2.X;
            m_LineUp.Y2 = _UpLine2.Y;

            m_LineDown.X1 = _DownLine1.X;
            m_LineDown.Y1 = _DownLine1.Y;
            m_LineDown.X2 = _DownLine2.X;
            m_LineDown.Y2 = _DownLine2.Y;

            m_LineRight.X1 = _RightLine1.X;
            m_LineRight.Y1 = _RightLine1.Y;
            m_LineRight.X2 = _RightLine2.X;
            m_LineRight.Y2 = _RightLine2.Y;

            // Polygons and lines both get ZIndex 1. With equal ZIndex, WPF draws later children on
            // top, so the lines, which are added after the polygons, render above the fills. The
            // thumbs are not given a ZIndex here.
            Panel.SetZIndex(m_LineLeftPolygon, 1);
            Panel.SetZIndex(m_LineRightPolygon, 1);
            Panel.SetZIndex(m_LineUpPolygon, 1);
            Panel.SetZIndex(m_LineDownPolygon, 1);

            Panel.SetZIndex(m_LineLeft, 1);
            Panel.SetZIndex(m_LineRight, 1);
            Panel.SetZIndex(m_LineUp, 1);
            Panel.SetZIndex(m_LineDown, 1);

            // Polygons are added first, then lines, then thumbs; among elements with equal ZIndex,
            // this order decides what draws over what.
            m_Canvas.Children.Add(m_LineLeftPolygon);
            m_Canvas.Children.Add(m_LineUpPolygon);
            m_Canvas.Children.Add(m_LineDownPolygon);
            m_Canvas.Children.Add(m_LineRightPolygon);

            m_Canvas.Children.Add(m_LineLeft);
            m_Canvas.Children.Add(m_LineRight);
            m_Canvas.Children.Add(m_LineUp);
            m_Canvas.Children.Add(m_LineDown);

            // Only the Thumb of each anchor goes onto the canvas; the anchor objects themselves
            // stay in m_anchorPoints.
            m_Canvas.Children.Add(_LeftLine1.Thumb);
            m_Canvas.Children.Add(_LeftLine2.Thumb);
            m_Canvas.Children.Add(_LeftLineMid.Thumb);

            m_Canvas.Children.Add(_UpLine1.Thumb);
            m_Canvas.Children.Add(_UpLine2.Thumb);
            m_Canvas.Children.Add(_UpLineMid.Thumb);

            m_Canvas.Children.Add(_RightLine1.Thumb);
            m_Canvas.Children.Add(_RightLine2.Thumb);
            m_Canvas.Children.Add(_RightLineMid.Thumb);

            // These are the last children added, so among elements with the same ZIndex the S
            // thumbs draw above everything else created here.
            m_Canvas.Children.Add(_DownLine1.Thumb);
            m_Canvas.Children.Add(_DownLine2.Thumb);
            m_Canvas.Children.Add(_DownLineMid.Thumb);
        }


    }
}
