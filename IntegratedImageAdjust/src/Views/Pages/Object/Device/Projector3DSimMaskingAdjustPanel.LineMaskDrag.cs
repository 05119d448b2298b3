/*
 * Handles drags on the handles of four adjustable lines (left, right, up and down) drawn on
 * m_Canvas, and keeps every shape built from them in step. Each line has two end anchors and one
 * middle anchor, all in the shared m_anchorPoints list and told apart by their Tag string. Left
 * and right anchors move only along X, and up and down anchors move only along Y. Each drag clamps
 * the anchor to the canvas, moves the anchor visuals, and rewrites the line's endpoints and its
 * own polygon. It then recomputes the two corners of m_centerPolygon that lie on the line, as
 * intersections with the two lines that cross it.
 */
using LorviZa.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    ///	Projector3DSimMaskingAdjustPanel.xaml 的互動邏輯
    /// </summary>
    public partial class Projector3DSimMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        #region LineMask Thumbs
        /// <summary>
        /// Runs on every DragDelta of any line-mask thumb. e carries the change since the previous
        /// delta, not since the drag began, so each branch adds it to the anchor's stored
        /// coordinate.
        /// </summary>
        private void LineMaskThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Drags have no effect unless the toolbar is in selector mode, so the thumbs can't be
            // moved while another tool is active.
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                System.Windows.Controls.Primitives.Thumb thumb = (System.Windows.Controls.Primitives.Thumb)sender;
                // The thumb is matched to its anchor by comparing the string form of its
                // DataContext with each anchor's Key. Single() throws if no anchor or more than
                // one anchor has that key, so keys must be unique and each thumb's DataContext
                // must match one of them. The result is kept in m_currentAnchorPoint for the
                // branches below.
                m_currentAnchorPoint = m_anchorPoints.Where((o) =>
                {
                    return o.Key == thumb.DataContext.ToString();
                }).Single();

                // Left and right anchors use only HorizontalChange, so any vertical motion of the
                // mouse is ignored and their Y stays where it was.
                if (m_currentAnchorPoint.Tag.Equals("LeftLine1"))
                {
                    m_currentAnchorPoint.X += e.HorizontalChange;

                    // Clamps X to the range 0 to Width - 1 of the canvas, so the anchor stays on a
                    // pixel column inside it. For example, with a width of 800, an X of 812
                    // becomes 799 and an X of -3 becomes 0.
                    if (m_currentAnchorPoint.X <= 0)
                    {
                        m_currentAnchorPoint.X = 0;
                    }
                    else if (m_currentAnchorPoint.X >= m_Canvas.Width - 1)
                    {
                        m_currentAnchorPoint.X = m_Canvas.Width - 1;
                    }

                    // Move is called only after the coordinate is clamped, so the visual is never
                    // placed outside the canvas, even briefly.
                    m_currentAnchorPoint.Move();

                    // In the left line's polygon, Points[1] follows end anchor 1 and Points[2]
                    // follows end anchor 2. The other points are not changed by this handler.
                    m_LineLeftPolygon.Points[1] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    // Only the dragged end of the line is rewritten. X2 and Y2 still hold end
                    // anchor 2's position.
                    m_LineLeft.X1 = m_currentAnchorPoint.X;
                    m_LineLeft.Y1 = m_currentAnchorPoint.Y;

                    // The other end anchor is looked up again on each delta by its fixed tag.
                    // Single() requires exactly one anchor with each tag.
                    AnchorPoint anchorPoint2 = m_anchorPoints.Where((o) => o.Tag.Equals("LeftLine2")).Single();

                    AnchorPoint anchorMid = m_anchorPoints.Where((o) => o.Tag.Equals("LeftLineMid")).Single();
                    // Puts the middle anchor back at the midpoint of the two ends. For example,
                    // ends at (100, 50) and (140, 450) put it at (120, 250).
                    anchorMid.X = (m_currentAnchorPoint.X + anchorPoint2.X) / 2;
                    anchorMid.Y = (m_currentAnchorPoint.Y + anchorPoint2.Y) / 2;
                    anchorMid.Move();

                    // The left line gives corners 0 (with the up line) and 3 (with the down line)
                    // of the center polygon. The m_centerPolygonPoint fields hold the same corners
                    // as the polygon. If GetIntersection returns null, the corner falls back to
                    // (0, 0).
                    m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp) ?? new Point();
                    m_centerPolygon.Points[0] = m_centerPolygonPoint1;
                    m_centerPolygonPoint4 = GetIntersection(m_LineLeft, m_LineDown) ?? new Point();
                    m_centerPolygon.Points[3] = m_centerPolygonPoint4;

                }
                else if (m_currentAnchorPoint.Tag.Equals("LeftLine2"))
                {
                    // This is the same as the LeftLine1 branch, but for the second end. It writes
                    // Points[2] and X2/Y2 and takes the midpoint with end anchor 1.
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

                    // Points[2] of the left polygon follows end anchor 2, paired with Points[1]
                    // for end anchor 1.
                    m_LineLeftPolygon.Points[2] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineLeft.X2 = m_currentAnchorPoint.X;
                    m_LineLeft.Y2 = m_currentAnchorPoint.Y;

                    AnchorPoint anchorPoint1 = m_anchorPoints.Where((o) => o.Tag.Equals("LeftLine1")).Single();

                    AnchorPoint anchorMid = m_anchorPoints.Where((o) => o.Tag.Equals("LeftLineMid")).Single();
                    anchorMid.X = (m_currentAnchorPoint.X + anchorPoint1.X) / 2;
                    anchorMid.Y = (m_currentAnchorPoint.Y + anchorPoint1.Y) / 2;
                    anchorMid.Move();

                    // Moving either end of the left line can change both of its crossings, so
                    // corners 0 and 3 are both recomputed.
                    m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp) ?? new Point();
                    m_centerPolygon.Points[0] = m_centerPolygonPoint1;
                    m_centerPolygonPoint4 = GetIntersection(m_LineLeft, m_LineDown) ?? new Point();
                    m_centerPolygon.Points[3] = m_centerPolygonPoint4;
                }
                else if (m_currentAnchorPoint.Tag.Equals("LeftLineMid"))
                {
                    // Dragging the middle anchor moves the whole line sideways. Both ends shift by
                    // the same amount, so the line keeps its slope and length.
                    AnchorPoint anchorP1 = m_anchorPoints.Where((o) => o.Tag.Equals("LeftLine1")).Single();
                    AnchorPoint anchorP2 = m_anchorPoints.Where((o) => o.Tag.Equals("LeftLine2")).Single();

                    // The end on the leading side of the move is the one clamped. For a positive
                    // change that is the end with the larger X, and for a negative or zero change
                    // it is the end with the smaller X. The other end then moves by exactly the
                    // distance the leading end moved. This stops the line from being squeezed at
                    // the canvas edge.
                    if (e.HorizontalChange > 0)
                    {
                        if (anchorP1.X > anchorP2.X)
                        {
                            double d = anchorP1.X + e.HorizontalChange;
                            if (d >= m_Canvas.Width - 1) { d = m_Canvas.Width - 1; }
                            // The trailing end moves by the clamped distance, not by the raw
                            // change. Example with width 100: P1.X = 95, P2.X = 90 and a change of
                            // +10 give d = 105, which is clamped to 99. P2 then gains 99 - 95 = 4
                            // and becomes 94, and P1 becomes 99.
                            anchorP2.X += d - anchorP1.X;
                            anchorP1.X = d;
                        }
                        else
                        {
                            double d = anchorP2.X + e.HorizontalChange;
                            if (d >= m_Canvas.Width - 1) { d = m_Canvas.Width - 1; }
                            // When the two ends have the same X, this branch uses P2 as the
                            // leading end. Both ends get the same shift either way.
                            anchorP1.X += d - anchorP2.X;
                            anchorP2.X = d;
                        }
                    }
                    else if (anchorP1.X < anchorP2.X)
                    {
                        // This is the negative case with P1 leading. Example: P1.X = 10, P2.X = 30
                        // and a change of -15 give d = -5, which is clamped to 0. P2 then changes
                        // by 0 - 10 = -10 and becomes 20, so the gap of 20 is kept.
                        double d = anchorP1.X + e.HorizontalChange;
                        if (d <= 0) { d = 0; }
                        anchorP2.X += d - anchorP1.X;
                        anchorP1.X = d;
                    }
                    else
                    {
                        // P2 leads when it lies left of P1, or when the two are equal. A change of
                        // exactly zero also reaches this point, and then leaves both ends where
                        // they were.
                        double d = anchorP2.X + e.HorizontalChange;
                        if (d <= 0) { d = 0; }
                        anchorP1.X += d - anchorP2.X;
                        anchorP2.X = d;
                    }

                    // The Y values are written back too, even though this branch only changed X,
                    // so both ends of the line are refreshed from the anchors.
                    m_LineLeft.X1 = anchorP1.X;
                    m_LineLeft.Y1 = anchorP1.Y;
                    m_LineLeft.X2 = anchorP2.X;
                    m_LineLeft.Y2 = anchorP2.Y;

                    // The middle anchor is set to the exact midpoint of the moved ends, not
                    // shifted by the raw change. It therefore stays centered even when clamping
                    // shortened the move.
                    m_currentAnchorPoint.X = (anchorP1.X + anchorP2.X) / 2;
                    m_currentAnchorPoint.Y = (anchorP1.Y + anchorP2.Y) / 2;

                    // Both ends moved, so both tracked points of the left polygon are rewritten.
                    m_LineLeftPolygon.Points[1] = new Point(anchorP1.X, anchorP1.Y);
                    m_LineLeftPolygon.Points[2] = new Point(anchorP2.X, anchorP2.Y);

                    // All three anchor visuals are moved only after their final coordinates are
                    // set.
                    anchorP1.Move();
                    anchorP2.Move();
                    m_currentAnchorPoint.Move();

                    // As with an end drag, corners 0 and 3 are recomputed from the line's new
                    // position.
                    m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp) ?? new Point();
                    m_centerPolygon.Points[0] = m_centerPolygonPoint1;
                    m_centerPolygonPoint4 = GetIntersection(m_LineLeft, m_LineDown) ?? new Point();
                    m_centerPolygon.Points[3] = m_centerPolygonPoint4;
                }
                else if (m_currentAnchorPoint.Tag.Equals("RightLine1"))
                {

                    // This is the right-line counterpart of LeftLine1. It writes Points[1] of
                    // m_LineRightPolygon and X1/Y1 of m_LineRight.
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

                    // Points[1] and Points[2] of the right polygon follow end anchors 1 and 2, the
                    // same layout as the left polygon.
                    m_LineRightPolygon.Points[1] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineRight.X1 = m_currentAnchorPoint.X;
                    m_LineRight.Y1 = m_currentAnchorPoint.Y;

                    // The midpoint is taken against the right line's other end, found by its tag.
                    AnchorPoint anchorPoint2 = m_anchorPoints.Where((o) => o.Tag.Equals("RightLine2")).Single();

                    AnchorPoint anchorMid = m_anchorPoints.Where((o) => o.Tag.Equals("RightLineMid")).Single();
                    anchorMid.X = (m_currentAnchorPoint.X + anchorPoint2.X) / 2;
                    anchorMid.Y = (m_currentAnchorPoint.Y + anchorPoint2.Y) / 2;
                    anchorMid.Move();


                    // The right line gives corners 1 (with the up line) and 2 (with the down line)
                    // of the center polygon. Corner 1 is computed as up-with-right, and corner 2
                    // as right-with-down.
                    m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight) ?? new Point();
                    m_centerPolygon.Points[1] = m_centerPolygonPoint2;
                    m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown) ?? new Point();
                    m_centerPolygon.Points[2] = m_centerPolygonPoint3;

                }
                else if (m_currentAnchorPoint.Tag.Equals("RightLine2"))
                {

                    // This is the second end of the right line. It is clamped to the canvas width
                    // in the same way.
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

                    // End anchor 2 drives Points[2] and the X2/Y2 end of the right line.
                    m_LineRightPolygon.Points[2] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineRight.X2 = m_currentAnchorPoint.X;
                    m_LineRight.Y2 = m_currentAnchorPoint.Y;

                    AnchorPoint anchorPoint1 = m_anchorPoints.Where((o) => o.Tag.Equals("RightLine1")).Single();

                    AnchorPoint anchorMid = m_anchorPoints.Where((o) => o.Tag.Equals("RightLineMid")).Single();
                    anchorMid.X = (m_currentAnchorPoint.X + anchorPoint1.X) / 2;
                    anchorMid.Y = (m_currentAnchorPoint.Y + anchorPoint1.Y) / 2;
                    anchorMid.Move();

                    // Both right-side corners, 1 and 2, are recomputed, because either end can
                    // tilt the line.
                    m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight) ?? new Point();
                    m_centerPolygon.Points[1] = m_centerPolygonPoint2;
                    m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown) ?? new Point();
                    m_centerPolygon.Points[2] = m_centerPolygonPoint3;
                }
                else if (m_currentAnchorPoint.Tag.Equals("RightLineMid"))
                {
                    // This moves the right line sideways as a rigid whole. The leading-end
                    // clamping is the same as in LeftLineMid.
                    AnchorPoint anchorP1 = m_anchorPoints.Where((o) => o.Tag.Equals("RightLine1")).Single();
                    AnchorPoint anchorP2 = m_anchorPoints.Where((o) => o.Tag.Equals("RightLine2")).Single();

                    // A positive change clamps the rightmost end to Width - 1. A negative or zero
                    // change clamps the leftmost end to 0.
                    if (e.HorizontalChange > 0)
                    {
                        if (anchorP1.X > anchorP2.X)
                        {
                            double d = anchorP1.X + e.HorizontalChange;
                            if (d >= m_Canvas.Width - 1) { d = m_Canvas.Width - 1; }
                            anchorP2.X += d - anchorP1.X;
                            anchorP1.X = d;
                        }
                        else
                        {
                            double d = anchorP2.X + e.HorizontalChange;
                            if (d >= m_Canvas.Width - 1) { d = m_Canvas.Width - 1; }
                            anchorP1.X += d - anchorP2.X;
                            anchorP2.X = d;
                        }
                    }
                    else if (anchorP1.X < anchorP2.X)
                    {
                        // P1 is left of P2 and leads the move toward 0. P2 follows by the same
                        // distance.
                        double d = anchorP1.X + e.HorizontalChange;
                        if (d <= 0) { d = 0; }
                        anchorP2.X += d - anchorP1.X;
                        anchorP1.X = d;
                    }
                    else
                    {
                        double d = anchorP2.X + e.HorizontalChange;
                        if (d <= 0) { d = 0; }
                        anchorP1.X += d - anchorP2.X;
                        anchorP2.X = d;
                    }

                    // All four coordinates of the right line are rewritten from the anchors after
                    // the shift.
                    m_LineRight.X1 = anchorP1.X;
                    m_LineRight.Y1 = anchorP1.Y;
                    m_LineRight.X2 = anchorP2.X;
                    m_LineRight.Y2 = anchorP2.Y;

                    // The middle anchor is set to the midpoint of the final ends, so it stays
                    // centered after any clamping.
                    m_currentAnchorPoint.X = (anchorP1.X + anchorP2.X) / 2;
                    m_currentAnchorPoint.Y = (anchorP1.Y + anchorP2.Y) / 2;

                    m_LineRightPolygon.Points[1] = new Point(anchorP1.X, anchorP1.Y);
                    m_LineRightPolygon.Points[2] = new Point(anchorP2.X, anchorP2.Y);

                    anchorP1.Move();
                    anchorP2.Move();
                    m_currentAnchorPoint.Move();

                    // Corners 1 and 2 are refreshed from the right line's new position.
                    m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight) ?? new Point();
                    m_centerPolygon.Points[1] = m_centerPolygonPoint2;
                    m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown) ?? new Point();
                    m_centerPolygon.Points[2] = m_centerPolygonPoint3;

                }
                else if (m_currentAnchorPoint.Tag.Equals("UpLine1"))
                {

                    // Up and down anchors use only VerticalChange, so their X stays fixed while
                    // being dragged.
                    m_currentAnchorPoint.Y += e.VerticalChange;

                    // Clamps Y to the range 0 to Height - 1 of the canvas. For example, with a
                    // height of 600, a Y of 640 becomes 599.
                    if (m_currentAnchorPoint.Y <= 0)
                    {
                        m_currentAnchorPoint.Y = 0;
                    }
                    else if (m_currentAnchorPoint.Y >= m_Canvas.Height - 1)
                    {
                        m_currentAnchorPoint.Y = m_Canvas.Height - 1;
                    }

                    m_currentAnchorPoint.Move();

                    // Points[1] of the up line's polygon follows end anchor 1.
                    m_LineUpPolygon.Points[1] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineUp.X1 = m_currentAnchorPoint.X;
                    m_LineUp.Y1 = m_currentAnchorPoint.Y;

                    // The up line's other end is found so the middle anchor can be placed between
                    // the two ends.
                    AnchorPoint anchorPoint2 = m_anchorPoints.Where((o) => o.Tag.Equals("UpLine2")).Single();

                    AnchorPoint anchorMid = m_anchorPoints.Where((o) => o.Tag.Equals("UpLineMid")).Single();
                    anchorMid.X = (m_currentAnchorPoint.X + anchorPoint2.X) / 2;
                    anchorMid.Y = (m_currentAnchorPoint.Y + anchorPoint2.Y) / 2;
                    anchorMid.Move();

                    // The up line gives corners 0 (with the left line) and 1 (with the right line)
                    // of the center polygon.
                    m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp) ?? new Point();
                    m_centerPolygon.Points[0] = m_centerPolygonPoint1;
                    m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight) ?? new Point();
                    m_centerPolygon.Points[1] = m_centerPolygonPoint2;

                }
                else if (m_currentAnchorPoint.Tag.Equals("UpLine2"))
                {

                    // This is the second end of the up line, handled like UpLine1 but writing
                    // Points[2] and X2/Y2.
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


                    // End anchor 2 of the up line drives Points[2] of its polygon.
                    m_LineUpPolygon.Points[2] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineUp.X2 = m_currentAnchorPoint.X;
                    m_LineUp.Y2 = m_currentAnchorPoint.Y;

                    AnchorPoint anchorPoint1 = m_anchorPoints.Where((o) => o.Tag.Equals("UpLine1")).Single();

                    AnchorPoint anchorMid = m_anchorPoints.Where((o) => o.Tag.Equals("UpLineMid")).Single();
                    anchorMid.X = (m_currentAnchorPoint.X + anchorPoint1.X) / 2;
                    anchorMid.Y = (m_currentAnchorPoint.Y + anchorPoint1.Y) / 2;
                    anchorMid.Move();

                    // Corners 0 and 1 both depend on the up line, so both are recomputed.
                    m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp) ?? new Point();
                    m_centerPolygon.Points[0] = m_centerPolygonPoint1;
                    m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight) ?? new Point();
                    m_centerPolygon.Points[1] = m_centerPolygonPoint2;
                }
                else if (m_currentAnchorPoint.Tag.Equals("UpLineMid"))
                {
                    // This moves the up line vertically as a rigid whole. It is the same scheme as
                    // the horizontal middle drags, with Y in place of X and Height in place of
                    // Width.
                    AnchorPoint anchorP1 = m_anchorPoints.Where((o) => o.Tag.Equals("UpLine1")).Single();
                    AnchorPoint anchorP2 = m_anchorPoints.Where((o) => o.Tag.Equals("UpLine2")).Single();

                    // A downward (positive) change is limited by the lower end at Height - 1. An
                    // upward or zero change is limited by the upper end at 0.
                    if (e.VerticalChange > 0)
                    {
                        // P1 is the lower end here, so it is clamped first and P2 follows by the
                        // distance P1 actually moved.
                        if (anchorP1.Y > anchorP2.Y)
                        {
                            double d = anchorP1.Y + e.VerticalChange;
                            if (d >= m_Canvas.Height - 1) { d = m_Canvas.Height - 1; }
                            anchorP2.Y += d - anchorP1.Y;
                            anchorP1.Y = d;
                        }
                        else
                        {
                            double d = anchorP2.Y + e.VerticalChange;
                            if (d >= m_Canvas.Height - 1) { d = m_Canvas.Height - 1; }
                            anchorP1.Y += d - anchorP2.Y;
                            anchorP2.Y = d;
                        }
                    }
                    else if (anchorP1.Y < anchorP2.Y)
                    {
                        // P1 is above P2 and leads an upward move. Example: P1.Y = 4, P2.Y = 12
                        // and a change of -10 give d = -6, which is clamped to 0. P2 then moves by
                        // -4 and becomes 8.
                        double d = anchorP1.Y + e.VerticalChange;
                        if (d <= 0) { d = 0; }
                        anchorP2.Y += d - anchorP1.Y;
                        anchorP1.Y = d;
                    }
                    else
                    {
                        double d = anchorP2.Y + e.VerticalChange;
                        if (d <= 0) { d = 0; }
                        anchorP1.Y += d - anchorP2.Y;
                        anchorP2.Y = d;
                    }

                    // Both ends of the up line are rewritten, because both moved.
                    m_LineUp.X1 = anchorP1.X;
                    m_LineUp.Y1 = anchorP1.Y;
                    m_LineUp.X2 = anchorP2.X;
                    m_LineUp.Y2 = anchorP2.Y;

                    // The middle anchor is set to the midpoint of the two final ends.
                    m_currentAnchorPoint.X = (anchorP1.X + anchorP2.X) / 2;
                    m_currentAnchorPoint.Y = (anchorP1.Y + anchorP2.Y) / 2;

                    m_LineUpPolygon.Points[1] = new Point(anchorP1.X, anchorP1.Y);
                    m_LineUpPolygon.Points[2] = new Point(anchorP2.X, anchorP2.Y);

                    anchorP1.Move();
                    anchorP2.Move();
                    m_currentAnchorPoint.Move();

                    // Corners 0 and 1 are refreshed from the up line's new position.
                    m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp) ?? new Point();
                    m_centerPolygon.Points[0] = m_centerPolygonPoint1;
                    m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight) ?? new Point();
                    m_centerPolygon.Points[1] = m_centerPolygonPoint2;

                }
                else if (m_currentAnchorPoint.Tag.Equals("DownLine1"))
                {

                    // This is the down line's first end. Only Y changes, clamped to the canvas
                    // height.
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

                    // Points[1] of the down polygon follows end anchor 1.
                    m_LineDownPolygon.Points[1] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineDown.X1 = m_currentAnchorPoint.X;
                    m_LineDown.Y1 = m_currentAnchorPoint.Y;

                    // The other end of the down line is needed for the midpoint.
                    AnchorPoint anchorPoint2 = m_anchorPoints.Where((o) => o.Tag.Equals("DownLine2")).Single();

                    AnchorPoint anchorMid = m_anchorPoints.Where((o) => o.Tag.Equals("DownLineMid")).Single();
                    anchorMid.X = (m_currentAnchorPoint.X + anchorPoint2.X) / 2;
                    anchorMid.Y = (m_currentAnchorPoint.Y + anchorPoint2.Y) / 2;
                    anchorMid.Move();

                    // The down line gives corners 3 (with the left line) and 2 (with the right
                    // line) of the center polygon. Corner 3 is written first here, but the order
                    // does not matter, because each corner is independent.
                    m_centerPolygonPoint4 = GetIntersection(m_LineLeft, m_LineDown) ?? new Point();
                    m_centerPolygon.Points[3] = m_centerPolygonPoint4;
                    m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown) ?? new Point();
                    m_centerPolygon.Points[2] = m_centerPolygonPoint3;

                }
                else if (m_currentAnchorPoint.Tag.Equals("DownLine2"))
                {
                    // This is the second end of the down line. It mirrors DownLine1 but writes
                    // Points[2] and X2/Y2.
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

                    // End anchor 2 of the down line drives Points[2] of its polygon.
                    m_LineDownPolygon.Points[2] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineDown.X2 = m_currentAnchorPoint.X;
                    m_LineDown.Y2 = m_currentAnchorPoint.Y;

                    AnchorPoint anchorPoint1 = m_anchorPoints.Where((o) => o.Tag.Equals("DownLine1")).Single();

                    AnchorPoint anchorMid = m_anchorPoints.Where((o) => o.Tag.Equals("DownLineMid")).Single();
                    anchorMid.X = (m_currentAnchorPoint.X + anchorPoint1.X) / 2;
                    anchorMid.Y = (m_currentAnchorPoint.Y + anchorPoint1.Y) / 2;
                    anchorMid.Move();

                    // Both bottom corners, 3 and 2, are recomputed after the end moves.
                    m_centerPolygonPoint4 = GetIntersection(m_LineLeft, m_LineDown) ?? new Point();
                    m_centerPolygon.Points[3] = m_centerPolygonPoint4;
                    m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown) ?? new Point();
                    m_centerPolygon.Points[2] = m_centerPolygonPoint3;
                }
                else if (m_currentAnchorPoint.Tag.Equals("DownLineMid"))
                {
                    // This moves the down line vertically with both ends shifted together. The
                    // leading end is clamped to the canvas, and the other end follows by the same
                    // distance.
                    AnchorPoint anchorP1 = m_anchorPoints.Where((o) => o.Tag.Equals("DownLine1")).Single();
                    AnchorPoint anchorP2 = m_anchorPoints.Where((o) => o.Tag.Equals("DownLine2")).Single();

                    // The direction of the change picks which end is clamped. A positive change
                    // clamps the lower end to Height - 1, and a negative or zero change clamps the
                    // upper end to 0.
                    if (e.VerticalChange > 0)
                    {
                        if (anchorP1.Y > anchorP2.Y)
                        {
                            double d = anchorP1.Y + e.VerticalChange;
                            if (d >= m_Canvas.Height - 1) { d = m_Canvas.Height - 1; }
                            anchorP2.Y += d - anchorP1.Y;
                            anchorP1.Y = d;
                        }
                        else
                        {
                            double d = anchorP2.Y + e.VerticalChange;
                            if (d >= m_Canvas.Height - 1) { d = m_Canvas.Height - 1; }
                            anchorP1.Y += d - anchorP2.Y;
                            anchorP2.Y = d;
                        }
                    }
                    else if (anchorP1.Y < anchorP2.Y)
                    {
                        // P1 is the upper end and leads an upward move. It is clamped at 0, and P2
                        // moves by the same distance.
                        double d = anchorP1.Y + e.VerticalChange;
                        if (d <= 0) { d = 0; }
                        anchorP2.Y += d - anchorP1.Y;
                        anchorP1.Y = d;
                    }
                    else
                    {
                        double d = anchorP2.Y + e.VerticalChange;
                        if (d <= 0) { d = 0; }
                        anchorP1.Y += d - anchorP2.Y;
                        anchorP2.Y = d;
                    }

                    // The down line's endpoints are rewritten from both anchors.
                    m_LineDown.X1 = anchorP1.X;
                    m_LineDown.Y1 = anchorP1.Y;
                    m_LineDown.X2 = anchorP2.X;
                    m_LineDown.Y2 = anchorP2.Y;

                    m_currentAnchorPoint.X = (anchorP1.X + anchorP2.X) / 2;
                    m_currentAnchorPoint.Y = (anchorP1.Y + anchorP2.Y) / 2;

                    // Both tracked points of the down polygon are rewritten, because both ends
                    // moved.
                    m_LineDownPolygon.Points[1] = new Point(anchorP1.X, anchorP1.Y);
                    m_LineDownPolygon.Points[2] = new Point(anchorP2.X, anchorP2.Y);

                    anchorP1.Move();
                    anchorP2.Move();
                    m_currentAnchorPoint.Move();

                    // Corners 3 and 2 are refreshed from the down line's new position, which
                    // completes the update for this drag.
                    m_centerPolygonPoint4 = GetIntersection(m_LineLeft, m_LineDown) ?? new Point();
                    m_centerPolygon.Points[3] = m_centerPolygonPoint4;
                    m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown) ?? new Point();
                    m_centerPolygon.Points[2] = m_centerPolygonPoint3;
                }
            }
        }

        #endregion //LineMask Thumbs

    }
}
