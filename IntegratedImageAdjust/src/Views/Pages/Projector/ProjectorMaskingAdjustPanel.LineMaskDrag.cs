/*
 * Lets the user reshape a four-sided mask by dragging anchor thumbs that sit on four boundary
 * lines (left, right, up, down), each with two end anchors and a middle anchor. On each drag step
 * the handler finds the anchor under the thumb and moves it along a single axis, clamped to the
 * canvas. It then rewrites the matching Line and its shaded polygon and re-centres the middle
 * anchor. Finally it recomputes the corners of the centre polygon from pairs of line
 * intersections. The anchors, lines, polygons, canvas and centre corner fields are shared with the
 * rest of the partial class and must be built before any drag reaches this code.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using LorviZa.Common;
using LorviZa.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Color = System.Windows.Media.Color;
using Grid = System.Windows.Controls.Grid;
using Line = System.Windows.Shapes.Line;
using Point = System.Windows.Point;
using Polygon = System.Windows.Shapes.Polygon;

namespace LorviZa.Views.Pages.Projector;

public partial class ProjectorMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
{
    #region private method
    /// <summary>
    /// Runs on every drag step of a line-mask thumb. The thumb's DataContext string is matched to
    /// an anchor's Key, and the anchor's Tag decides which of twelve cases runs. Left and right
    /// anchors only take HorizontalChange, and up and down anchors only take VerticalChange, so
    /// each line can tilt or shift only along its own axis. Every case ends by refreshing only the
    /// centre polygon corners that touch the edited line.
    /// </summary>
    private void LineMaskThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        // Drags do nothing unless the Selector tool is active, so a thumb can be grabbed under
        // another tool without moving the mask.
        if (toolBar.SelectTools == SelectTools.Selector)
        {
            Thumb thumb = (Thumb)sender;
            // Single throws if no anchor, or more than one anchor, has the thumb's key, so each
            // thumb's DataContext must map to exactly one anchor. The match is kept in
            // m_currentAnchorPoint, which the class shares with its other members.
            m_currentAnchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single(); ;

            //Left LineMask Thumb
            if (m_currentAnchorPoint.Tag.Equals(EnumLineMaskPoint.LeftLine1.ToString()))
            {
                // Only X changes and Y stays as it was, so this end slides horizontally along its
                // fixed row.
                m_currentAnchorPoint.X += e.HorizontalChange;

                // Keeps X in the range 0 to Width minus 1. For example, with a width of 800 a drag
                // to 805 is stored as 799, and a drag to minus 3 is stored as 0.
                if (m_currentAnchorPoint.X <= 0)
                {
                    m_currentAnchorPoint.X = 0;
                }
                else if (m_currentAnchorPoint.X >= m_Canvas.Width - 1)
                {
                    m_currentAnchorPoint.X = m_Canvas.Width - 1;
                }
                // Move is called only after clamping, so it receives the final coordinate and not
                // the raw drag value.
                m_currentAnchorPoint.Move();
                // In the line polygons, index 1 follows the Line1 end and index 2 follows the
                // Line2 end. Indices 0 and 3 are never written in this handler.
                m_LineLeftPolygon.Points[1] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                m_LineLeft.X1 = m_currentAnchorPoint.X;
                m_LineLeft.Y1 = m_currentAnchorPoint.Y;

                // Both lookups use Single, so exactly one LeftLine2 and one LeftLineMid anchor
                // must exist.
                var otherPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.LeftLine2.ToString())).Single();
                var mid = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.LeftLineMid.ToString())).Single();
                // The middle anchor is set to the exact average of the two ends rather than being
                // shifted by the drag. For example, ends at (100,0) and (140,600) put it at
                // (120,300).
                mid.X = (m_currentAnchorPoint.X + otherPoint.X) / 2;
                mid.Y = (m_currentAnchorPoint.Y + otherPoint.Y) / 2;
                mid.Move();

                // The centre polygon keeps its corners in this order: 0 is left with up, 1 is up
                // with right, 2 is right with down, and 3 is left with down. A left-line change
                // therefore touches only corners 0 and 3. If GetIntersection returns null, the
                // corner falls back to new Point(), which is (0,0).
                m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp) ?? new Point();
                m_centerPolygon.Points[0] = m_centerPolygonPoint1;
                m_centerPolygonPoint4 = GetIntersection(m_LineLeft, m_LineDown) ?? new Point();
                m_centerPolygon.Points[3] = m_centerPolygonPoint4;
            }
            else if (m_currentAnchorPoint.Tag.Equals(EnumLineMaskPoint.LeftLine2.ToString()))
            {
                // Mirrors the LeftLine1 case for the other end, writing polygon index 2 and X2/Y2
                // of the line instead.
                m_currentAnchorPoint.X += e.HorizontalChange;
                if (m_currentAnchorPoint.X <= 0)
                {
                    m_currentAnchorPoint.X = 0;
                }
                else if (m_currentAnchorPoint.X >= m_Canvas.Width - 1)
                {
                    m_currentAnchorPoint.X = m_Canvas.Width - 1;
                }
                m_currentAnchorPoint.Move();
                m_LineLeftPolygon.Points[2] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                m_LineLeft.X2 = m_currentAnchorPoint.X;
                m_LineLeft.Y2 = m_currentAnchorPoint.Y;

                var otherPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.LeftLine1.ToString())).Single();
                var mid = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.LeftLineMid.ToString())).Single();
                mid.X = (m_currentAnchorPoint.X + otherPoint.X) / 2;
                mid.Y = (m_currentAnchorPoint.Y + otherPoint.Y) / 2;
                mid.Move();

                m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp) ?? new Point();
                m_centerPolygon.Points[0] = m_centerPolygonPoint1;
                m_centerPolygonPoint4 = GetIntersection(m_LineLeft, m_LineDown) ?? new Point();
                m_centerPolygon.Points[3] = m_centerPolygonPoint4;
            }
            else if (m_currentAnchorPoint.Tag.Equals(EnumLineMaskPoint.LeftLineMid.ToString()))
            {
                // Dragging the middle anchor moves the whole left line sideways. Both ends shift
                // by the same amount, so the tilt of the line is kept.
                var line1AnchorPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.LeftLine1.ToString())).Single();
                var line2AnchorPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.LeftLine2.ToString())).Single();

                // When moving right, the end that is further right leads. Only that end is clamped
                // to Width minus 1, and the other end follows by the same clamped shift, so
                // neither end leaves the canvas and the gap between them stays the same. If both
                // ends have equal X, the else branch lets line2 lead.
                if (e.HorizontalChange > 0)
                {
                    if (line1AnchorPoint.X > line2AnchorPoint.X)
                    {
                        // For example, with a width of 800, line1 at X 790, line2 at X 700 and a
                        // change of +20: 810 is clamped to 799, so the real shift is 9. Line2
                        // moves to 709 and line1 to 799.
                        var point1X = line1AnchorPoint.X + e.HorizontalChange;
                        if (point1X >= m_Canvas.Width - 1)
                        {
                            point1X = m_Canvas.Width - 1;
                        }
                        // The follower is shifted before the leader is overwritten, because the
                        // shift is taken as the difference from the leader's old X.
                        line2AnchorPoint.X += point1X - line1AnchorPoint.X;
                        line1AnchorPoint.X = point1X;
                    }
                    else
                    {
                        var point1X = line2AnchorPoint.X + e.HorizontalChange;
                        if (point1X >= m_Canvas.Width - 1)
                        {
                            point1X = m_Canvas.Width - 1;
                        }
                        line1AnchorPoint.X += point1X - line2AnchorPoint.X;
                        line2AnchorPoint.X = point1X;
                    }
                }
                else
                {
                    // A zero or negative change lands here, and the end that is further left
                    // leads. It is clamped at 0. For example, line1 at 10, line2 at 50 and a
                    // change of minus 30 give minus 20, which is clamped to 0. The shift is
                    // therefore minus 10, which moves line2 to 40.
                    if (line1AnchorPoint.X < line2AnchorPoint.X)
                    {
                        var point1X = line1AnchorPoint.X + e.HorizontalChange;
                        if (point1X <= 0)
                        {
                            point1X = 0;
                        }
                        line2AnchorPoint.X += point1X - line1AnchorPoint.X;
                        line1AnchorPoint.X = point1X;
                    }
                    else
                    {
                        var point2X = line2AnchorPoint.X + e.HorizontalChange;
                        if (point2X <= 0)
                        {
                            point2X = 0;
                        }
                        line1AnchorPoint.X += point2X - line2AnchorPoint.X;
                        line2AnchorPoint.X = point2X;
                    }
                }

                // Both ends of the Line are rewritten because both anchors moved in this case.
                m_LineLeft.X1 = line1AnchorPoint.X;
                m_LineLeft.Y1 = line1AnchorPoint.Y;
                m_LineLeft.X2 = line2AnchorPoint.X;
                m_LineLeft.Y2 = line2AnchorPoint.Y;
                // The middle anchor is placed at the average of the clamped ends. If clamping cut
                // the drag short, this keeps it centred instead of letting it run ahead of the
                // line.
                m_currentAnchorPoint.X = (line1AnchorPoint.X + line2AnchorPoint.X) / 2;
                m_currentAnchorPoint.Y = (line1AnchorPoint.Y + line2AnchorPoint.Y) / 2;
                m_LineLeftPolygon.Points[1] = new Point(line1AnchorPoint.X, line1AnchorPoint.Y);
                m_LineLeftPolygon.Points[2] = new Point(line2AnchorPoint.X, line2AnchorPoint.Y);

                // Move is called on all three anchors only after every coordinate is final, so the
                // displayed positions match the Line and the polygon.
                line1AnchorPoint.Move();
                line2AnchorPoint.Move();
                m_currentAnchorPoint.Move();

                // As with the end-anchor cases, only corners 0 and 3 depend on the left line.
                m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp) ?? new Point();
                m_centerPolygon.Points[0] = m_centerPolygonPoint1;
                m_centerPolygonPoint4 = GetIntersection(m_LineLeft, m_LineDown) ?? new Point();
                m_centerPolygon.Points[3] = m_centerPolygonPoint4;
            }
            else if (m_currentAnchorPoint.Tag.Equals(EnumLineMaskPoint.RightLine1.ToString()))
            {
                // The right line follows the same rules as the left line, using m_LineRight and
                // m_LineRightPolygon.
                m_currentAnchorPoint.X += e.HorizontalChange;
                if (m_currentAnchorPoint.X <= 0)
                {
                    m_currentAnchorPoint.X = 0;
                }
                else if (m_currentAnchorPoint.X >= m_Canvas.Width - 1)
                {
                    m_currentAnchorPoint.X = m_Canvas.Width - 1;
                }
                m_currentAnchorPoint.Move();
                m_LineRightPolygon.Points[1] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                m_LineRight.X1 = m_currentAnchorPoint.X;
                m_LineRight.Y1 = m_currentAnchorPoint.Y;

                var otherPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.RightLine2.ToString())).Single();
                var mid = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.RightLineMid.ToString())).Single();
                mid.X = (m_currentAnchorPoint.X + otherPoint.X) / 2;
                mid.Y = (m_currentAnchorPoint.Y + otherPoint.Y) / 2;
                mid.Move();
                // A right-line change touches only corners 1 (up with right) and 2 (right with
                // down). Unlike the left-line cases, the argument order here puts m_LineUp first.
                m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight) ?? new Point();
                m_centerPolygon.Points[1] = m_centerPolygonPoint2;
                m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown) ?? new Point();
                m_centerPolygon.Points[2] = m_centerPolygonPoint3;
            }
            else if (m_currentAnchorPoint.Tag.Equals(EnumLineMaskPoint.RightLine2.ToString()))
            {
                // Mirrors the RightLine1 case for the second end, writing polygon index 2 and
                // X2/Y2 of the line.
                m_currentAnchorPoint.X += e.HorizontalChange;
                if (m_currentAnchorPoint.X <= 0)
                {
                    m_currentAnchorPoint.X = 0;
                }
                else if (m_currentAnchorPoint.X >= m_Canvas.Width - 1)
                {
                    m_currentAnchorPoint.X = m_Canvas.Width - 1;
                }
                m_currentAnchorPoint.Move();
                m_LineRightPolygon.Points[2] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                m_LineRight.X2 = m_currentAnchorPoint.X;
                m_LineRight.Y2 = m_currentAnchorPoint.Y;

                var otherPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.RightLine1.ToString())).Single();
                var mid = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.RightLineMid.ToString())).Single();
                mid.X = (m_currentAnchorPoint.X + otherPoint.X) / 2;
                mid.Y = (m_currentAnchorPoint.Y + otherPoint.Y) / 2;
                mid.Move();
                m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight) ?? new Point();
                m_centerPolygon.Points[1] = m_centerPolygonPoint2;
                m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown) ?? new Point();
                m_centerPolygon.Points[2] = m_centerPolygonPoint3;
            }
            else if (m_currentAnchorPoint.Tag.Equals(EnumLineMaskPoint.RightLineMid.ToString()))
            {
                // Uses the same lead-end shift as the left middle anchor. The right end leads when
                // moving right and is clamped at Width minus 1. The left end leads otherwise and
                // is clamped at 0.
                var line1AnchorPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.RightLine1.ToString())).Single();
                var line2AnchorPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.RightLine2.ToString())).Single();

                if (e.HorizontalChange > 0)
                {
                    if (line1AnchorPoint.X > line2AnchorPoint.X)
                    {
                        var point1X = line1AnchorPoint.X + e.HorizontalChange;
                        if (point1X >= m_Canvas.Width - 1)
                        {
                            point1X = m_Canvas.Width - 1;
                        }
                        line2AnchorPoint.X += point1X - line1AnchorPoint.X;
                        line1AnchorPoint.X = point1X;
                    }
                    else
                    {
                        var point1X = line2AnchorPoint.X + e.HorizontalChange;
                        if (point1X >= m_Canvas.Width - 1)
                        {
                            point1X = m_Canvas.Width - 1;
                        }
                        line1AnchorPoint.X += point1X - line2AnchorPoint.X;
                        line2AnchorPoint.X = point1X;
                    }
                }
                else
                {
                    if (line1AnchorPoint.X < line2AnchorPoint.X)
                    {
                        var point1X = line1AnchorPoint.X + e.HorizontalChange;
                        if (point1X <= 0)
                        {
                            point1X = 0;
                        }
                        line2AnchorPoint.X += point1X - line1AnchorPoint.X;
                        line1AnchorPoint.X = point1X;
                    }
                    else
                    {
                        var point2X = line2AnchorPoint.X + e.HorizontalChange;
                        if (point2X <= 0)
                        {
                            point2X = 0;
                        }
                        line1AnchorPoint.X += point2X - line2AnchorPoint.X;
                        line2AnchorPoint.X = point2X;
                    }
                }

                // Both ends and the middle are written back from the shifted anchors before any
                // Move call.
                m_LineRight.X1 = line1AnchorPoint.X;
                m_LineRight.Y1 = line1AnchorPoint.Y;
                m_LineRight.X2 = line2AnchorPoint.X;
                m_LineRight.Y2 = line2AnchorPoint.Y;
                m_currentAnchorPoint.X = (line1AnchorPoint.X + line2AnchorPoint.X) / 2;
                m_currentAnchorPoint.Y = (line1AnchorPoint.Y + line2AnchorPoint.Y) / 2;
                m_LineRightPolygon.Points[1] = new Point(line1AnchorPoint.X, line1AnchorPoint.Y);
                m_LineRightPolygon.Points[2] = new Point(line2AnchorPoint.X, line2AnchorPoint.Y);

                line1AnchorPoint.Move();
                line2AnchorPoint.Move();
                m_currentAnchorPoint.Move();

                // Only corners 1 and 2 are recomputed, since the up and down lines did not change.
                m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight) ?? new Point();
                m_centerPolygon.Points[1] = m_centerPolygonPoint2;
                m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown) ?? new Point();
                m_centerPolygon.Points[2] = m_centerPolygonPoint3;
            }
            else if (m_currentAnchorPoint.Tag.Equals(EnumLineMaskPoint.UpLine1.ToString()))
            {
                // Up-line ends move only vertically, with Y clamped to 0 through Height minus 1.
                // For example, with a height of 600, a drag to 612 is stored as 599.
                m_currentAnchorPoint.Y += e.VerticalChange;
                if (m_currentAnchorPoint.Y <= 0)
                {
                    m_currentAnchorPoint.Y = 0;
                }
                else if (m_currentAnchorPoint.Y >= m_Canvas.Height - 1)
                {
                    m_currentAnchorPoint.Y = m_Canvas.Height - 1;
                }
                m_currentAnchorPoint.Move();
                // Index 1 of the up polygon follows the UpLine1 end, in the same way as the side
                // polygons.
                m_LineUpPolygon.Points[1] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                m_LineUp.X1 = m_currentAnchorPoint.X;
                m_LineUp.Y1 = m_currentAnchorPoint.Y;

                var otherPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.UpLine2.ToString())).Single();
                var mid = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.UpLineMid.ToString())).Single();
                mid.X = (m_currentAnchorPoint.X + otherPoint.X) / 2;
                mid.Y = (m_currentAnchorPoint.Y + otherPoint.Y) / 2;
                mid.Move();
                // An up-line change touches only corners 0 (left with up) and 1 (up with right).
                m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp) ?? new Point();
                m_centerPolygon.Points[0] = m_centerPolygonPoint1;
                m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight) ?? new Point();
                m_centerPolygon.Points[1] = m_centerPolygonPoint2;
            }
            else if (m_currentAnchorPoint.Tag.Equals(EnumLineMaskPoint.UpLine2.ToString()))
            {
                // Mirrors the UpLine1 case for the second end, writing polygon index 2 and X2/Y2
                // of the line.
                m_currentAnchorPoint.Y += e.VerticalChange;
                if (m_currentAnchorPoint.Y <= 0)
                {
                    m_currentAnchorPoint.Y = 0;
                }
                else if (m_currentAnchorPoint.Y >= m_Canvas.Height - 1)
                {
                    m_currentAnchorPoint.Y = m_Canvas.Height - 1;
                }
                m_currentAnchorPoint.Move();
                m_LineUpPolygon.Points[2] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                m_LineUp.X2 = m_currentAnchorPoint.X;
                m_LineUp.Y2 = m_currentAnchorPoint.Y;

                var otherPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.UpLine1.ToString())).Single();
                var mid = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.UpLineMid.ToString())).Single();
                mid.X = (m_currentAnchorPoint.X + otherPoint.X) / 2;
                mid.Y = (m_currentAnchorPoint.Y + otherPoint.Y) / 2;
                mid.Move();
                m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp) ?? new Point();
                m_centerPolygon.Points[0] = m_centerPolygonPoint1;
                m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight) ?? new Point();
                m_centerPolygon.Points[1] = m_centerPolygonPoint2;
            }
            else if (m_currentAnchorPoint.Tag.Equals(EnumLineMaskPoint.UpLineMid.ToString()))
            {
                // Moves the whole up line vertically while keeping its slope. This is the same
                // lead-end scheme applied to Y.
                var line1AnchorPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.UpLine1.ToString())).Single();
                var line2AnchorPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.UpLine2.ToString())).Single();

                // When moving down, the end with the larger Y leads and is clamped at Height minus
                // 1. For example, with a height of 600, Y values of 590 and 560 and a change of
                // +15: 605 is clamped to 599, a shift of 9, so the other end moves to 569.
                if (e.VerticalChange > 0)
                {
                    if (line1AnchorPoint.Y > line2AnchorPoint.Y)
                    {
                        var y = line1AnchorPoint.Y + e.VerticalChange;
                        if (y >= m_Canvas.Height - 1)
                        {
                            y = m_Canvas.Height - 1;
                        }
                        line2AnchorPoint.Y += y - line1AnchorPoint.Y;
                        line1AnchorPoint.Y = y;
                    }
                    else
                    {
                        var y = line2AnchorPoint.Y + e.VerticalChange;
                        if (y >= m_Canvas.Height - 1)
                        {
                            y = m_Canvas.Height - 1;
                        }
                        line1AnchorPoint.Y += y - line2AnchorPoint.Y;
                        line2AnchorPoint.Y = y;
                    }
                }
                else
                {
                    // A zero or upward change lets the end with the smaller Y lead, clamped at 0,
                    // and the other end follows by the same clamped shift.
                    if (line1AnchorPoint.Y < line2AnchorPoint.Y)
                    {
                        var y = line1AnchorPoint.Y + e.VerticalChange;
                        if (y <= 0)
                        {
                            y = 0;
                        }
                        line2AnchorPoint.Y += y - line1AnchorPoint.Y;
                        line1AnchorPoint.Y = y;
                    }
                    else
                    {
                        var y = line2AnchorPoint.Y + e.VerticalChange;
                        if (y <= 0)
                        {
                            y = 0;
                        }
                        line1AnchorPoint.Y += y - line2AnchorPoint.Y;
                        line2AnchorPoint.Y = y;
                    }
                }

                m_LineUp.X1 = line1AnchorPoint.X;
                m_LineUp.Y1 = line1AnchorPoint.Y;
                m_LineUp.X2 = line2AnchorPoint.X;
                m_LineUp.Y2 = line2AnchorPoint.Y;
                // The middle anchor is recentred from the final end positions, so a clamped drag
                // leaves it on the line's midpoint.
                m_currentAnchorPoint.X = (line1AnchorPoint.X + line2AnchorPoint.X) / 2;
                m_currentAnchorPoint.Y = (line1AnchorPoint.Y + line2AnchorPoint.Y) / 2;
                m_LineUpPolygon.Points[1] = new Point(line1AnchorPoint.X, line1AnchorPoint.Y);
                m_LineUpPolygon.Points[2] = new Point(line2AnchorPoint.X, line2AnchorPoint.Y);

                line1AnchorPoint.Move();
                line2AnchorPoint.Move();
                m_currentAnchorPoint.Move();

                // Only corners 0 and 1 are refreshed, because they are the only ones built from
                // m_LineUp.
                m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp) ?? new Point();
                m_centerPolygon.Points[0] = m_centerPolygonPoint1;
                m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight) ?? new Point();
                m_centerPolygon.Points[1] = m_centerPolygonPoint2;
            }
            else if (m_currentAnchorPoint.Tag.Equals(EnumLineMaskPoint.DownLine1.ToString()))
            {
                // The down line follows the up line's rules, but it feeds corners 3 and 2 of the
                // centre polygon.
                m_currentAnchorPoint.Y += e.VerticalChange;
                if (m_currentAnchorPoint.Y <= 0)
                {
                    m_currentAnchorPoint.Y = 0;
                }
                else if (m_currentAnchorPoint.Y >= m_Canvas.Height - 1)
                {
                    m_currentAnchorPoint.Y = m_Canvas.Height - 1;
                }
                m_currentAnchorPoint.Move();
                m_LineDownPolygon.Points[1] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                m_LineDown.X1 = m_currentAnchorPoint.X;
                m_LineDown.Y1 = m_currentAnchorPoint.Y;

                var otherPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.DownLine2.ToString())).Single();
                var mid = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.DownLineMid.ToString())).Single();
                mid.X = (m_currentAnchorPoint.X + otherPoint.X) / 2;
                mid.Y = (m_currentAnchorPoint.Y + otherPoint.Y) / 2;
                mid.Move();
                // A down-line change touches only corners 3 (left with down) and 2 (right with
                // down). Any null intersection falls back to (0,0).
                m_centerPolygonPoint4 = GetIntersection(m_LineLeft, m_LineDown) ?? new Point();
                m_centerPolygon.Points[3] = m_centerPolygonPoint4;
                m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown) ?? new Point();
                m_centerPolygon.Points[2] = m_centerPolygonPoint3;
            }
            else if (m_currentAnchorPoint.Tag.Equals(EnumLineMaskPoint.DownLine2.ToString()))
            {
                // Mirrors the DownLine1 case for the second end, writing polygon index 2 and X2/Y2
                // of the line.
                m_currentAnchorPoint.Y += e.VerticalChange;
                if (m_currentAnchorPoint.Y <= 0)
                {
                    m_currentAnchorPoint.Y = 0;
                }
                else if (m_currentAnchorPoint.Y >= m_Canvas.Height - 1)
                {
                    m_currentAnchorPoint.Y = m_Canvas.Height - 1;
                }
                m_currentAnchorPoint.Move();
                m_LineDownPolygon.Points[2] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                m_LineDown.X2 = m_currentAnchorPoint.X;
                m_LineDown.Y2 = m_currentAnchorPoint.Y;

                var otherPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.DownLine1.ToString())).Single();
                var mid = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.DownLineMid.ToString())).Single();
                mid.X = (m_currentAnchorPoint.X + otherPoint.X) / 2;
                mid.Y = (m_currentAnchorPoint.Y + otherPoint.Y) / 2;
                mid.Move();
                m_centerPolygonPoint4 = GetIntersection(m_LineLeft, m_LineDown) ?? new Point();
                m_centerPolygon.Points[3] = m_centerPolygonPoint4;
                m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown) ?? new Point();
                m_centerPolygon.Points[2] = m_centerPolygonPoint3;
            }
            else if (m_currentAnchorPoint.Tag.Equals(EnumLineMaskPoint.DownLineMid.ToString()))
            {
                // Uses the same vertical lead-end shift as the up middle anchor. Both ends move by
                // one clamped amount, so the slope and the vertical gap between them are kept.
                var line1AnchorPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.DownLine1.ToString())).Single();
                var line2AnchorPoint = m_anchorPoints.Where(o => o.Tag.Equals(EnumLineMaskPoint.DownLine2.ToString())).Single();

                // A positive change moves the lower end first, which is clamped at Height minus 1.
                // Equal Y values send line2 into the lead role.
                if (e.VerticalChange > 0)
                {
                    if (line1AnchorPoint.Y > line2AnchorPoint.Y)
                    {
                        var y = line1AnchorPoint.Y + e.VerticalChange;
                        if (y >= m_Canvas.Height - 1)
                        {
                            y = m_Canvas.Height - 1;
                        }
                        line2AnchorPoint.Y += y - line1AnchorPoint.Y;
                        line1AnchorPoint.Y = y;
                    }
                    else
                    {
                        var y = line2AnchorPoint.Y + e.VerticalChange;
                        if (y >= m_Canvas.Height - 1)
                        {
                            y = m_Canvas.Height - 1;
                        }
                        line1AnchorPoint.Y += y - line2AnchorPoint.Y;
                        line2AnchorPoint.Y = y;
                    }
                }
                else
                {
                    // When the change is zero or negative, the upper end leads and stops at 0, and
                    // the other end is dragged along by the same shift.
                    if (line1AnchorPoint.Y < line2AnchorPoint.Y)
                    {
                        var y = line1AnchorPoint.Y + e.VerticalChange;
                        if (y <= 0)
                        {
                            y = 0;
                        }
                        line2AnchorPoint.Y += y - line1AnchorPoint.Y;
                        line1AnchorPoint.Y = y;
                    }
                    else
                    {
                        var y = line2AnchorPoint.Y + e.VerticalChange;
                        if (y <= 0)
                        {
                            y = 0;
                        }
                        line1AnchorPoint.Y += y - line2AnchorPoint.Y;
                        line2AnchorPoint.Y = y;
                    }
                }

                // All four Line coordinates are written back. X is unchanged in this case, but it
                // is written anyway.
                m_LineDown.X1 = line1AnchorPoint.X;
                m_LineDown.Y1 = line1AnchorPoint.Y;
                m_LineDown.X2 = line2AnchorPoint.X;
                m_LineDown.Y2 = line2AnchorPoint.Y;
                m_currentAnchorPoint.X = (line1AnchorPoint.X + line2AnchorPoint.X) / 2;
                m_currentAnchorPoint.Y = (line1AnchorPoint.Y + line2AnchorPoint.Y) / 2;
                m_LineDownPolygon.Points[1] = new Point(line1AnchorPoint.X, line1AnchorPoint.Y);
                m_LineDownPolygon.Points[2] = new Point(line2AnchorPoint.X, line2AnchorPoint.Y);

                // Move is called after the Line, the polygon and the midpoint have been updated,
                // so all three anchors show their final positions.
                line1AnchorPoint.Move();
                line2AnchorPoint.Move();
                m_currentAnchorPoint.Move();

                // Recomputes the two corners that lie on the down line, in the same order as the
                // DownLine1 and DownLine2 cases.
                m_centerPolygonPoint4 = GetIntersection(m_LineLeft, m_LineDown) ?? new Point();
                m_centerPolygon.Points[3] = m_centerPolygonPoint4;
                m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown) ?? new Point();
                m_centerPolygon.Points[2] = m_centerPolygonPoint3;
            }
        }
    }
    #endregion
}
