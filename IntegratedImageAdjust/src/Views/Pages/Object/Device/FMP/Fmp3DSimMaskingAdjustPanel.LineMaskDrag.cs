/*
 * Moves the handles of four mask lines (left, right, up and down) on m_Canvas as the user drags
 * them, but only while the toolbar's Selector tool is active. The dragged Thumb is matched to an
 * entry of m_anchorPoints by key, and that entry's Tag picks one of twelve branches: each line has
 * two endpoint handles and a middle handle. Left and right lines take only the horizontal part of
 * the drag, and up and down lines take only the vertical part, with each new coordinate held
 * between 0 and the canvas size minus one. Each branch then copies the new positions into the
 * matching Line, into points 1 and 2 of the matching polygon, and into the sibling handles, and
 * calls Move on every handle it changed.
 */
using System.Linq;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    public partial class Fmp3DSimMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Runs for each drag step of a handle and adds the event's change to the handle's stored
        /// coordinate each time it fires, so the handle's X or Y holds the running position between
        /// steps.
        /// </summary>
        private void LineMaskThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Drags made with any other tool fall through and leave lines, polygons and handles
            // unchanged.
            if (toolBar.SelectTools == Controls.SelectTools.Selector)
            {
                var thumb = (System.Windows.Controls.Primitives.Thumb)sender;
                // The thumb's DataContext must be non-null, and its string must equal the Key of
                // exactly one anchor, because Single throws when there are no matches or several.
                // The match is stored in the field m_currentAnchorPoint, which the branches below
                // read and which still refers to this handle after the call.
                m_currentAnchorPoint = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Key == thumb.DataContext.ToString()).Single();

                // Endpoint 1 of the left line follows only the horizontal drag, so its Y never
                // changes here and the end can only slide sideways.
                if (m_currentAnchorPoint.Tag.Equals("LeftLine1"))
                {
                    m_currentAnchorPoint.X += e.HorizontalChange;

                    // The X is kept inside the canvas. With width 500 and X at 10, a change of -25
                    // gives -15, which becomes 0. With X at 490, a change of +20 gives 510, which
                    // becomes 499.
                    if (m_currentAnchorPoint.X <= 0)
                    {
                        m_currentAnchorPoint.X = 0;
                    }
                    else if (m_currentAnchorPoint.X >= m_Canvas.Width - 1)
                    {
                        m_currentAnchorPoint.X = m_Canvas.Width - 1;
                    }

                    // Move runs only after the clamp, so it sees the final X.
                    m_currentAnchorPoint.Move();

                    // Polygon point 1 tracks endpoint 1 of the line. Only points 1 and 2 are
                    // written in this method, so the polygon's other points keep their values.
                    m_LineLeftPolygon.Points[1] = new System.Windows.Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineLeft.X1 = m_currentAnchorPoint.X;
                    m_LineLeft.Y1 = m_currentAnchorPoint.Y;
                    // The other endpoint is not moved. It is looked up only so the middle handle
                    // can be recomputed.
                    var otherEnd = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("LeftLine2")).Single();
                    var midPoint = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("LeftLineMid")).Single();
                    // The middle handle sits at the average of both endpoints. Endpoints at X 100
                    // and 300 put it at 200.
                    midPoint.X = (m_currentAnchorPoint.X + otherEnd.X) / 2;
                    midPoint.Y = (m_currentAnchorPoint.Y + otherEnd.Y) / 2;

                    midPoint.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("LeftLine2"))
                {
                    // Endpoint 2 of the left line follows the same clamp as endpoint 1, but it
                    // writes polygon point 2 and the line's X2 and Y2.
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

                    m_LineLeftPolygon.Points[2] = new System.Windows.Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineLeft.X2 = m_currentAnchorPoint.X;
                    m_LineLeft.Y2 = m_currentAnchorPoint.Y;
                    // The roles are reversed from the branch above: endpoint 1 is now the fixed
                    // end used for the middle.
                    var otherEnd = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("LeftLine1")).Single();
                    var midPoint = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("LeftLineMid")).Single();
                    midPoint.X = (m_currentAnchorPoint.X + otherEnd.X) / 2;
                    midPoint.Y = (m_currentAnchorPoint.Y + otherEnd.Y) / 2;

                    midPoint.Move();

                }
                else if (m_currentAnchorPoint.Tag.Equals("LeftLineMid"))
                {
                    // end1 is the first endpoint and end2 the second. The same roles are used for
                    // the polygon's points 1 and 2 below.
                    var end1 = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("LeftLine1")).Single();
                    var end2 = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("LeftLine2")).Single();

                    // The drag direction decides which edge can be reached. A positive change can
                    // only hit the right edge, and a zero or negative change can only hit the left
                    // edge. With both endpoints in range, a change of zero moves nothing.
                    if (e.HorizontalChange > 0)
                    {
                        // When the middle handle moves right, the endpoint further right leads.
                        // Only the leader is clamped, and the trailer is shifted by the leader's
                        // actual step, so the line keeps its tilt and stops as a whole when the
                        // leader reaches the edge. Example: width 500, end1.X 480, end2.X 470,
                        // change +30. pos1X is 510, clamped to 499, so the step is 19: end2.X
                        // becomes 489 and end1.X becomes 499.
                        if (end1.X > end2.X)
                        {
                            var pos1X = (end1.X + e.HorizontalChange);

                            if (pos1X >= m_Canvas.Width - 1)
                            {
                                pos1X = m_Canvas.Width - 1;
                            }

                            // The trailer moves by the clamped step, not by the raw change,
                            // because it lies behind the leader and cannot cross the same edge. It
                            // must be updated before end1.X is overwritten, since the step is
                            // measured from the old end1.X.
                            end2.X += pos1X - end1.X;
                            end1.X = pos1X;
                        }
                        else
                        {
                            // This path also runs when both endpoints share one X. The step is
                            // applied to both endpoints, so choosing either one as the leader
                            // gives the same result.
                            var pos2X = (end2.X + e.HorizontalChange);

                            if (pos2X >= m_Canvas.Width - 1)
                            {
                                pos2X = m_Canvas.Width - 1;
                            }

                            // Apply the step to end1 before end2.X is overwritten, because the step
                            // is taken from the old end2.X.
                            end1.X += pos2X - end2.X;
                            end2.X = pos2X;
                        }
                    }
                    else
                    {
                        // When moving left, the endpoint further left leads and is the only one
                        // clamped, at 0. Example: end1.X 15, end2.X 40, change -20. pos1X is -5,
                        // which is clamped to 0, so the step is -15 and end2.X becomes 25.
                        if (end1.X < end2.X)
                        {
                            var pos1X = (end1.X + e.HorizontalChange);

                            if (pos1X <= 0)
                            {
                                pos1X = 0;
                            }

                            // The step is zero or negative here. Apply it to end2 first, while
                            // end1.X still holds its old value.
                            end2.X += pos1X - end1.X;
                            end1.X = pos1X;
                        }
                        else
                        {
                            // end2 is the left or equal endpoint here, so its X alone is checked
                            // against 0 and end1 follows it by the same step.
                            var pos2X = (end2.X + e.HorizontalChange);

                            if (pos2X <= 0)
                            {
                                pos2X = 0;
                            }

                            // Same ordering rule: shift end1 with the old end2.X before replacing
                            // end2.X.
                            end1.X += pos2X - end2.X;
                            end2.X = pos2X;
                        }
                    }

                    // The whole line is rewritten from both handles. Their Y values are unchanged
                    // by this branch but are copied anyway, so the line matches the handles.
                    m_LineLeft.X1 = end1.X;
                    m_LineLeft.Y1 = end1.Y;
                    m_LineLeft.X2 = end2.X;
                    m_LineLeft.Y2 = end2.Y;

                    // The middle is recomputed from the moved endpoints, not shifted by the raw
                    // change, so it stops with the line when the leader reaches an edge. Ends at
                    // 489 and 499 give 494.
                    m_currentAnchorPoint.X = (end1.X + end2.X) / 2;
                    m_currentAnchorPoint.Y = (end1.Y + end2.Y) / 2;

                    // Both polygon points are replaced because both endpoints may have moved.
                    m_LineLeftPolygon.Points[1] = new System.Windows.Point(end1.X, end1.Y);
                    m_LineLeftPolygon.Points[2] = new System.Windows.Point(end2.X, end2.Y);

                    // Move is called on all three handles only after every coordinate is final.
                    end1.Move();
                    end2.Move();
                    m_currentAnchorPoint.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("RightLine1"))
                {
                    // The right line's endpoint 1 uses the same horizontal clamp as the left
                    // line's, but it updates m_LineRight and m_LineRightPolygon point 1.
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

                    // Point 1 of the right polygon is kept equal to the line's first end.
                    m_LineRightPolygon.Points[1] = new System.Windows.Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineRight.X1 = m_currentAnchorPoint.X;
                    m_LineRight.Y1 = m_currentAnchorPoint.Y;
                    // Endpoint 2 stays where it is and is read only for the average.
                    var otherEnd = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("RightLine2")).Single();
                    var midPoint = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("RightLineMid")).Single();
                    // Example: endpoints at X 40 and 120 place the middle handle at 80, and its Y
                    // is averaged the same way.
                    midPoint.X = (m_currentAnchorPoint.X + otherEnd.X) / 2;
                    midPoint.Y = (m_currentAnchorPoint.Y + otherEnd.Y) / 2;

                    midPoint.Move();

                }
                else if (m_currentAnchorPoint.Tag.Equals("RightLine2"))
                {
                    // Endpoint 2 of the right line writes polygon point 2 and the line's X2 and Y2
                    // after the same clamp.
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

                    m_LineRightPolygon.Points[2] = new System.Windows.Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineRight.X2 = m_currentAnchorPoint.X;
                    m_LineRight.Y2 = m_currentAnchorPoint.Y;
                    // Endpoint 1 is the fixed partner here.
                    var otherEnd = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("RightLine1")).Single();
                    var midPoint = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("RightLineMid")).Single();
                    midPoint.X = (m_currentAnchorPoint.X + otherEnd.X) / 2;
                    midPoint.Y = (m_currentAnchorPoint.Y + otherEnd.Y) / 2;

                    midPoint.Move();

                }
                else if (m_currentAnchorPoint.Tag.Equals("RightLineMid"))
                {
                    // The right line's middle handle shifts both endpoints by one shared
                    // horizontal step, and only the leading endpoint is clamped.
                    var end1 = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("RightLine1")).Single();
                    var end2 = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("RightLine2")).Single();

                    // A positive change can only reach the right edge. A zero or negative change
                    // goes to the else branch and can only reach 0.
                    if (e.HorizontalChange > 0)
                    {
                        if (end1.X > end2.X)
                        {
                            var pos1X = (end1.X + e.HorizontalChange);

                            if (pos1X >= m_Canvas.Width - 1)
                            {
                                pos1X = m_Canvas.Width - 1;
                            }

                            // Example: width 640, end1.X 630, end2.X 600, change +15. pos1X is
                            // 645, which is clamped to 639, so the step is 9 and end2.X becomes
                            // 609. The step is taken before end1.X is overwritten.
                            end2.X += pos1X - end1.X;
                            end1.X = pos1X;
                        }
                        else
                        {
                            var pos2X = (end2.X + e.HorizontalChange);

                            if (pos2X >= m_Canvas.Width - 1)
                            {
                                pos2X = m_Canvas.Width - 1;
                            }

                            // end2 is the right or equal endpoint here. end1 takes the clamped
                            // step, measured from the old end2.X.
                            end1.X += pos2X - end2.X;
                            end2.X = pos2X;
                        }
                    }
                    else
                    {
                        // When moving left, the endpoint with the smaller X leads toward 0.
                        if (end1.X < end2.X)
                        {
                            var pos1X = (end1.X + e.HorizontalChange);

                            if (pos1X <= 0)
                            {
                                pos1X = 0;
                            }

                            // Example: end1.X 5, end2.X 50, change -8. pos1X is -3, which is
                            // clamped to 0, so the step is -5 and end2.X becomes 45.
                            end2.X += pos1X - end1.X;
                            end1.X = pos1X;
                        }
                        else
                        {
                            var pos2X = (end2.X + e.HorizontalChange);

                            if (pos2X <= 0)
                            {
                                pos2X = 0;
                            }

                            // end1 follows by the step measured from end2's old X, so this line
                            // must stay before the assignment below.
                            end1.X += pos2X - end2.X;
                            end2.X = pos2X;
                        }
                    }

                    // All four line coordinates are copied from the handles, so the drawn line
                    // matches them exactly.
                    m_LineRight.X1 = end1.X;
                    m_LineRight.Y1 = end1.Y;
                    m_LineRight.X2 = end2.X;
                    m_LineRight.Y2 = end2.Y;

                    // The dragged middle handle is moved to the new average, not by the raw
                    // change, so it stays centered when the line is stopped at an edge.
                    m_currentAnchorPoint.X = (end1.X + end2.X) / 2;
                    m_currentAnchorPoint.Y = (end1.Y + end2.Y) / 2;

                    // Both polygon points follow the endpoints.
                    m_LineRightPolygon.Points[1] = new System.Windows.Point(end1.X, end1.Y);
                    m_LineRightPolygon.Points[2] = new System.Windows.Point(end2.X, end2.Y);

                    // The handles are redrawn after every value is settled.
                    end1.Move();
                    end2.Move();
                    m_currentAnchorPoint.Move();
                }

                else if (m_currentAnchorPoint.Tag.Equals("UpLine1"))
                {
                    // Up and down lines take only the vertical part of the drag. X never changes
                    // in these branches, and the clamp uses m_Canvas.Height - 1.
                    m_currentAnchorPoint.Y += e.VerticalChange;

                    // Example: height 300, Y 295, change +10 gives 305, which becomes 299. A Y
                    // that goes below 0 becomes 0.
                    if (m_currentAnchorPoint.Y <= 0)
                    {
                        m_currentAnchorPoint.Y = 0;
                    }
                    else if (m_currentAnchorPoint.Y >= m_Canvas.Height - 1)
                    {
                        m_currentAnchorPoint.Y = m_Canvas.Height - 1;
                    }

                    m_currentAnchorPoint.Move();

                    // Polygon point 1 of the up line tracks endpoint 1.
                    m_LineUpPolygon.Points[1] = new System.Windows.Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineUp.X1 = m_currentAnchorPoint.X;
                    m_LineUp.Y1 = m_currentAnchorPoint.Y;
                    // The partner endpoint is read but not moved.
                    var otherEnd = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("UpLine2")).Single();
                    var midPoint = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("UpLineMid")).Single();
                    // Endpoints at Y 20 and 80 put the middle handle at Y 50.
                    midPoint.X = (m_currentAnchorPoint.X + otherEnd.X) / 2;
                    midPoint.Y = (m_currentAnchorPoint.Y + otherEnd.Y) / 2;

                    midPoint.Move();

                }
                else if (m_currentAnchorPoint.Tag.Equals("UpLine2"))
                {
                    // Endpoint 2 of the up line updates polygon point 2 and the line's X2 and Y2
                    // after the same vertical clamp.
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

                    m_LineUpPolygon.Points[2] = new System.Windows.Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineUp.X2 = m_currentAnchorPoint.X;
                    m_LineUp.Y2 = m_currentAnchorPoint.Y;
                    // Endpoint 1 is the fixed partner used for the average.
                    var otherEnd = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("UpLine1")).Single();
                    var midPoint = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("UpLineMid")).Single();
                    midPoint.X = (m_currentAnchorPoint.X + otherEnd.X) / 2;
                    midPoint.Y = (m_currentAnchorPoint.Y + otherEnd.Y) / 2;

                    midPoint.Move();

                }
                else if (m_currentAnchorPoint.Tag.Equals("UpLineMid"))
                {
                    // The up line's middle handle shifts both endpoints vertically by one shared
                    // step, clamping only the leader.
                    var end1 = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("UpLine1")).Single();
                    var end2 = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("UpLine2")).Single();

                    // A positive vertical change moves down. The endpoint with the larger Y leads
                    // toward the bottom edge at Height - 1.
                    if (e.VerticalChange > 0)
                    {
                        if (end1.Y > end2.Y)
                        {
                            var pos1Y = (end1.Y + e.VerticalChange);

                            if (pos1Y >= m_Canvas.Height - 1)
                            {
                                pos1Y = m_Canvas.Height - 1;
                            }

                            // Example: height 400, end1.Y 390, end2.Y 350, change +20. pos1Y is
                            // 410, which is clamped to 399, so the step is 9 and end2.Y becomes
                            // 359. end2 is updated before end1.Y is replaced.
                            end2.Y += pos1Y - end1.Y;
                            end1.Y = pos1Y;
                        }
                        else
                        {
                            var pos2Y = (end2.Y + e.VerticalChange);

                            if (pos2Y >= m_Canvas.Height - 1)
                            {
                                pos2Y = m_Canvas.Height - 1;
                            }

                            // end2 leads here, which includes the case of equal Y values. end1
                            // takes the clamped step from end2's old Y.
                            end1.Y += pos2Y - end2.Y;
                            end2.Y = pos2Y;
                        }
                    }
                    else
                    {
                        // When moving up, or with zero change, the endpoint with the smaller Y
                        // leads toward the top edge at 0.
                        if (end1.Y < end2.Y)
                        {
                            var pos1Y = (end1.Y + e.VerticalChange);

                            if (pos1Y <= 0)
                            {
                                pos1Y = 0;
                            }

                            // Example: end1.Y 6, end2.Y 60, change -10. pos1Y is -4, which is
                            // clamped to 0, so the step is -6 and end2.Y becomes 54.
                            end2.Y += pos1Y - end1.Y;
                            end1.Y = pos1Y;
                        }
                        else
                        {
                            var pos2Y = (end2.Y + e.VerticalChange);

                            if (pos2Y <= 0)
                            {
                                pos2Y = 0;
                            }

                            // end1 follows by end2's clamped step, taken before end2.Y is
                            // overwritten.
                            end1.Y += pos2Y - end2.Y;
                            end2.Y = pos2Y;
                        }
                    }

                    // The up line is rebuilt from both handles. Their X values are unchanged in
                    // this branch.
                    m_LineUp.X1 = end1.X;
                    m_LineUp.Y1 = end1.Y;
                    m_LineUp.X2 = end2.X;
                    m_LineUp.Y2 = end2.Y;

                    // The middle handle is recomputed from the settled endpoints.
                    m_currentAnchorPoint.X = (end1.X + end2.X) / 2;
                    m_currentAnchorPoint.Y = (end1.Y + end2.Y) / 2;

                    // Both up-polygon points follow the endpoints.
                    m_LineUpPolygon.Points[1] = new System.Windows.Point(end1.X, end1.Y);
                    m_LineUpPolygon.Points[2] = new System.Windows.Point(end2.X, end2.Y);

                    // The handles are redrawn only after all values are final.
                    end1.Move();
                    end2.Move();
                    m_currentAnchorPoint.Move();
                }

                else if (m_currentAnchorPoint.Tag.Equals("DownLine1"))
                {
                    // The down line's endpoint 1 moves only vertically, is clamped to the canvas
                    // height, and updates m_LineDown and polygon point 1.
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

                    // Polygon point 1 of the down polygon tracks endpoint 1.
                    m_LineDownPolygon.Points[1] = new System.Windows.Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineDown.X1 = m_currentAnchorPoint.X;
                    m_LineDown.Y1 = m_currentAnchorPoint.Y;
                    // Endpoint 2 stays fixed and is read for the middle average.
                    var otherEnd = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("DownLine2")).Single();
                    var midPoint = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("DownLineMid")).Single();
                    midPoint.X = (m_currentAnchorPoint.X + otherEnd.X) / 2;
                    midPoint.Y = (m_currentAnchorPoint.Y + otherEnd.Y) / 2;

                    midPoint.Move();

                }
                else if (m_currentAnchorPoint.Tag.Equals("DownLine2"))
                {
                    // Endpoint 2 of the down line updates polygon point 2 and the line's X2 and Y2
                    // after the vertical clamp.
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

                    m_LineDownPolygon.Points[2] = new System.Windows.Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);

                    m_LineDown.X2 = m_currentAnchorPoint.X;
                    m_LineDown.Y2 = m_currentAnchorPoint.Y;
                    // The roles are reversed: endpoint 1 is the fixed partner.
                    var otherEnd = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("DownLine1")).Single();
                    var midPoint = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("DownLineMid")).Single();
                    midPoint.X = (m_currentAnchorPoint.X + otherEnd.X) / 2;
                    midPoint.Y = (m_currentAnchorPoint.Y + otherEnd.Y) / 2;

                    midPoint.Move();

                }
                else if (m_currentAnchorPoint.Tag.Equals("DownLineMid"))
                {
                    // The down line's middle handle moves both endpoints vertically by a shared
                    // step that is limited by whichever endpoint leads.
                    var end1 = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("DownLine1")).Single();
                    var end2 = m_anchorPoints.Where<Controls.AnchorPoint>(o => o.Tag.Equals("DownLine2")).Single();

                    // A positive change heads to the bottom edge. A zero or negative change goes
                    // to the else branch and heads to 0.
                    if (e.VerticalChange > 0)
                    {
                        if (end1.Y > end2.Y)
                        {
                            var pos1Y = (end1.Y + e.VerticalChange);

                            if (pos1Y >= m_Canvas.Height - 1)
                            {
                                pos1Y = m_Canvas.Height - 1;
                            }

                            // Example: height 300, end1.Y 290, end2.Y 250, change +15. pos1Y is
                            // 305, which is clamped to 299, so the step is 9 and end2.Y becomes
                            // 259.
                            end2.Y += pos1Y - end1.Y;
                            end1.Y = pos1Y;
                        }
                        else
                        {
                            var pos2Y = (end2.Y + e.VerticalChange);

                            if (pos2Y >= m_Canvas.Height - 1)
                            {
                                pos2Y = m_Canvas.Height - 1;
                            }

                            // end2 leads, including when both Y values are equal. end1 moves by
                            // the clamped step.
                            end1.Y += pos2Y - end2.Y;
                            end2.Y = pos2Y;
                        }
                    }
                    else
                    {
                        // When moving up, the endpoint with the smaller Y leads and alone is
                        // checked against 0.
                        if (end1.Y < end2.Y)
                        {
                            var pos1Y = (end1.Y + e.VerticalChange);

                            if (pos1Y <= 0)
                            {
                                pos1Y = 0;
                            }

                            // Example: end1.Y 3, end2.Y 30, change -7. pos1Y is -4, which is
                            // clamped to 0, so the step is -3 and end2.Y becomes 27.
                            end2.Y += pos1Y - end1.Y;
                            end1.Y = pos1Y;
                        }
                        else
                        {
                            var pos2Y = (end2.Y + e.VerticalChange);

                            if (pos2Y <= 0)
                            {
                                pos2Y = 0;
                            }

                            // The step is measured from end2's old Y, so this must run before
                            // end2.Y is replaced.
                            end1.Y += pos2Y - end2.Y;
                            end2.Y = pos2Y;
                        }
                    }

                    // The down line is rewritten from both handles.
                    m_LineDown.X1 = end1.X;
                    m_LineDown.Y1 = end1.Y;
                    m_LineDown.X2 = end2.X;
                    m_LineDown.Y2 = end2.Y;

                    // The middle handle is placed at the average of the settled endpoints.
                    m_currentAnchorPoint.X = (end1.X + end2.X) / 2;
                    m_currentAnchorPoint.Y = (end1.Y + end2.Y) / 2;

                    // Both down-polygon points follow the endpoints.
                    m_LineDownPolygon.Points[1] = new System.Windows.Point(end1.X, end1.Y);
                    m_LineDownPolygon.Points[2] = new System.Windows.Point(end2.X, end2.Y);

                    // All three handles are redrawn once their values are final.
                    end1.Move();
                    end2.Move();
                    m_currentAnchorPoint.Move();
                }
            }
        }
    }
}
