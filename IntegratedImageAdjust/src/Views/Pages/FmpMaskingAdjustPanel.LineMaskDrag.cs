/*
 * Handles dragging of the handles that shape four mask lines (left, right, up and down) on
 * m_Canvas, and only while the selector tool is active. Each line has two end anchors and a middle
 * anchor, all kept in m_anchorPoints and told apart by their Tag strings. Dragging an end anchor
 * moves it along one axis, clamps it to the canvas, copies it into the matching Line shape and
 * polygon vertex, and puts the middle anchor back at the midpoint of the two ends. Dragging a
 * middle anchor moves both ends by the same clamped amount, so the line keeps its length and
 * slope. Left and right lines use only the horizontal drag change; up and down lines use only the
 * vertical one.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorviZa.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Point = System.Windows.Point;
using Window = System.Windows.Window;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// FmpMaskingAdjustPanel.xaml 的交互逻辑
    /// </summary>
    public partial class FmpMaskingAdjustPanel
    {
        /// <summary>
        /// Runs on each drag step of an anchor thumb. It finds the anchor behind the thumb, stores
        /// it in m_currentAnchorPoint and branches on its Tag. Each branch rewrites the anchor
        /// coordinates, the Line shape and polygon vertices 1 and 2 of the same side, and calls
        /// Move on every anchor it changed.
        /// </summary>
        private void LineMaskThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // With any other tool the drag changes nothing, and m_currentAnchorPoint is left as it
            // was.
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                Thumb thumb = (Thumb)sender;
                // The thumb's DataContext, turned into a string, must equal the Key of exactly one
                // anchor. Single throws if no anchor or more than one anchor has that key.
                m_currentAnchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                // Tags are compared in a fixed order. An anchor whose Tag matches none of the
                // twelve names is still stored as current, but nothing moves.
                if (m_currentAnchorPoint.Tag.Equals("LeftLine1"))
                {
                    // Only the horizontal change is applied, so the end slides along X and its Y
                    // stays fixed whatever the vertical drag is.
                    m_currentAnchorPoint.X += e.HorizontalChange;
                    // Keeps X within [0, Width - 1]. With a width of 800, an anchor at 790 dragged
                    // by +20 gives 810, which is clamped to 799.
                    if (m_currentAnchorPoint.X <= 0)
                    {
                        m_currentAnchorPoint.X = 0;
                    }
                    else if (m_currentAnchorPoint.X >= m_Canvas.Width - 1)
                    {
                        m_currentAnchorPoint.X = m_Canvas.Width - 1;
                    }
                    // Move is called after clamping, so it gets the final coordinates and not the
                    // raw drag result.
                    m_currentAnchorPoint.Move();
                    // Vertex 1 of the left polygon follows end 1 of the left line. Vertices at
                    // other indices are not changed by this handler.
                    m_LineLeftPolygon.Points[1] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                    m_LineLeft.X1 = m_currentAnchorPoint.X;
                    m_LineLeft.Y1 = m_currentAnchorPoint.Y;
                    // The other end and the middle anchor are found by Tag, and each Tag must
                    // belong to exactly one anchor or Single throws.
                    AnchorPoint lm = m_anchorPoints.Where(o => o.Tag.Equals("LeftLine2")).Single();
                    AnchorPoint ud = m_anchorPoints.Where(o => o.Tag.Equals("LeftLineMid")).Single();
                    // The middle anchor is set to the exact midpoint of the two ends. With ends at
                    // X 100 and 300, it lands on 200.
                    ud.X = (m_currentAnchorPoint.X + lm.X) / 2;
                    ud.Y = (m_currentAnchorPoint.Y + lm.Y) / 2;
                    ud.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("LeftLine2"))
                {
                    // Mirrors the first left-end case but writes to vertex 2 and the line's second
                    // point (X2, Y2).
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
                    // Vertex 2 of the left polygon follows end 2 of the left line.
                    m_LineLeftPolygon.Points[2] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                    m_LineLeft.X2 = m_currentAnchorPoint.X;
                    m_LineLeft.Y2 = m_currentAnchorPoint.Y;
                    AnchorPoint lm = m_anchorPoints.Where(o => o.Tag.Equals("LeftLine1")).Single();
                    AnchorPoint ud = m_anchorPoints.Where(o => o.Tag.Equals("LeftLineMid")).Single();
                    ud.X = (m_currentAnchorPoint.X + lm.X) / 2;
                    ud.Y = (m_currentAnchorPoint.Y + lm.Y) / 2;
                    ud.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("LeftLineMid"))
                {
                    // A middle-anchor drag moves both ends of the left line by one shared
                    // horizontal offset.
                    AnchorPoint up = m_anchorPoints.Where(o => o.Tag.Equals("LeftLine1")).Single();
                    AnchorPoint lo = m_anchorPoints.Where(o => o.Tag.Equals("LeftLine2")).Single();
                    // The drag direction decides which end leads. A change of exactly zero takes
                    // the else branch, where the offset works out to zero and nothing moves.
                    if (e.HorizontalChange > 0)
                    {
                        // Moving right, the end with the larger X leads. Only that end is clamped,
                        // because the trailing end moves by the same amount and stays behind it.
                        // When both ends share one X, the else branch treats lo as the leader,
                        // which gives the same result.
                        if (up.X > lo.X)
                        {
                            // Example with a width of 800: up.X is 790, lo.X is 500 and the change
                            // is +20. mChange is 810, which is clamped to 799.
                            double mChange = up.X + e.HorizontalChange;
                            if (mChange >= m_Canvas.Width - 1)
                            {
                                mChange = m_Canvas.Width - 1;
                            }
                            // lo gets the offset that was really applied (799 - 790 = 9, so lo.X
                            // becomes 509). This line must run before up.X is overwritten, because
                            // it reads the old up.X.
                            lo.X = lo.X + (mChange - up.X);
                            up.X = mChange;
                        }
                        else
                        {
                            // Here lo is the rightmost end, so it is clamped instead and up
                            // follows by the same applied offset.
                            double mChange = lo.X + e.HorizontalChange;
                            if (mChange >= m_Canvas.Width - 1)
                            {
                                mChange = m_Canvas.Width - 1;
                            }
                            up.X = up.X + (mChange - lo.X);
                            lo.X = mChange;
                        }
                    }
                    else
                    {
                        // Moving left, the end with the smaller X leads and is clamped at 0. For
                        // example, up.X 10, lo.X 200 and a change of -30 give mChange -20, which
                        // is clamped to 0, so lo.X becomes 190.
                        if (up.X < lo.X)
                        {
                            double mChange = up.X + e.HorizontalChange;
                            if (mChange <= 0)
                            {
                                mChange = 0;
                            }
                            // As in the rightward case, the trailing end takes the applied offset
                            // and uses up.X before it changes.
                            lo.X = lo.X + (mChange - up.X);
                            up.X = mChange;
                        }
                        else
                        {
                            // Here lo is the leftmost end, or the ends share one X, so lo is
                            // clamped at 0 and up follows.
                            double mChange = lo.X + e.HorizontalChange;
                            if (mChange <= 0)
                            {
                                mChange = 0;
                            }
                            up.X = up.X + (mChange - lo.X);
                            lo.X = mChange;
                        }
                    }

                    // Both endpoints of the left line are rewritten because both may have moved. Y
                    // is copied unchanged, since only X was altered.
                    m_LineLeft.X1 = up.X;
                    m_LineLeft.Y1 = up.Y;
                    m_LineLeft.X2 = lo.X;
                    m_LineLeft.Y2 = lo.Y;
                    // The middle anchor is recomputed from the new ends rather than moved by the
                    // raw drag change, so clamping cannot leave it off the midpoint.
                    m_currentAnchorPoint.X = (up.X + lo.X) / 2;
                    m_currentAnchorPoint.Y = (up.Y + lo.Y) / 2;
                    // Polygon vertices 1 and 2 follow the two ends, the same way single-end drags
                    // update them.
                    m_LineLeftPolygon.Points[1] = new Point(up.X, up.Y);
                    m_LineLeftPolygon.Points[2] = new Point(lo.X, lo.Y);
                    // All three anchors are moved last, after every coordinate is final.
                    up.Move();
                    lo.Move();
                    m_currentAnchorPoint.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("RightLine1"))
                {
                    // Right end 1 follows the same horizontal clamp to [0, Width - 1] as the left
                    // ends, but updates m_LineRight and m_LineRightPolygon.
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
                    // Vertex 1 of the right polygon follows end 1 of the right line.
                    m_LineRightPolygon.Points[1] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                    m_LineRight.X1 = m_currentAnchorPoint.X;
                    m_LineRight.Y1 = m_currentAnchorPoint.Y;
                    // The middle anchor of the right line is set back to the midpoint of its two
                    // ends.
                    AnchorPoint lm = m_anchorPoints.Where(o => o.Tag.Equals("RightLine2")).Single();
                    AnchorPoint ud = m_anchorPoints.Where(o => o.Tag.Equals("RightLineMid")).Single();
                    ud.X = (m_currentAnchorPoint.X + lm.X) / 2;
                    ud.Y = (m_currentAnchorPoint.Y + lm.Y) / 2;
                    ud.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("RightLine2"))
                {
                    // Right end 2 is clamped the same way and then drives vertex 2 and the line's
                    // second point.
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
                    // Vertex 2 of the right polygon follows end 2 of the right line.
                    m_LineRightPolygon.Points[2] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                    m_LineRight.X2 = m_currentAnchorPoint.X;
                    m_LineRight.Y2 = m_currentAnchorPoint.Y;
                    AnchorPoint lm = m_anchorPoints.Where(o => o.Tag.Equals("RightLine1")).Single();
                    AnchorPoint ud = m_anchorPoints.Where(o => o.Tag.Equals("RightLineMid")).Single();
                    ud.X = (m_currentAnchorPoint.X + lm.X) / 2;
                    ud.Y = (m_currentAnchorPoint.Y + lm.Y) / 2;
                    ud.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("RightLineMid"))
                {
                    // A middle-anchor drag on the right line uses the same leading-end rule as the
                    // left one: the leading end is clamped and the other end takes the same
                    // offset.
                    AnchorPoint up = m_anchorPoints.Where(o => o.Tag.Equals("RightLine1")).Single();
                    AnchorPoint lo = m_anchorPoints.Where(o => o.Tag.Equals("RightLine2")).Single();
                    if (e.HorizontalChange > 0)
                    {
                        // Moving right, the larger-X end leads and is clamped at Width - 1.
                        if (up.X > lo.X)
                        {
                            double mChange = up.X + e.HorizontalChange;
                            if (mChange >= m_Canvas.Width - 1)
                            {
                                mChange = m_Canvas.Width - 1;
                            }
                            // This reads the old up.X, so it must come before up.X is reassigned.
                            lo.X = lo.X + (mChange - up.X);
                            up.X = mChange;
                        }
                        else
                        {
                            double mChange = lo.X + e.HorizontalChange;
                            if (mChange >= m_Canvas.Width - 1)
                            {
                                mChange = m_Canvas.Width - 1;
                            }
                            up.X = up.X + (mChange - lo.X);
                            lo.X = mChange;
                        }
                    }
                    else
                    {
                        // Moving left, or with zero change, the smaller-X end leads and is clamped
                        // at 0.
                        if (up.X < lo.X)
                        {
                            double mChange = up.X + e.HorizontalChange;
                            if (mChange <= 0)
                            {
                                mChange = 0;
                            }
                            lo.X = lo.X + (mChange - up.X);
                            up.X = mChange;
                        }
                        else
                        {
                            double mChange = lo.X + e.HorizontalChange;
                            if (mChange <= 0)
                            {
                                mChange = 0;
                            }
                            up.X = up.X + (mChange - lo.X);
                            lo.X = mChange;
                        }
                    }

                    // The right line's endpoints, the middle anchor and polygon vertices 1 and 2
                    // are all rebuilt from the two moved ends.
                    m_LineRight.X1 = up.X;
                    m_LineRight.Y1 = up.Y;
                    m_LineRight.X2 = lo.X;
                    m_LineRight.Y2 = lo.Y;
                    m_currentAnchorPoint.X = (up.X + lo.X) / 2;
                    m_currentAnchorPoint.Y = (up.Y + lo.Y) / 2;
                    m_LineRightPolygon.Points[1] = new Point(up.X, up.Y);
                    m_LineRightPolygon.Points[2] = new Point(lo.X, lo.Y);
                    up.Move();
                    lo.Move();
                    m_currentAnchorPoint.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("UpLine1"))
                {
                    // The up line moves vertically. Only the vertical change is applied, and Y is
                    // clamped to [0, Height - 1]. With a height of 600, Y 590 plus 25 gives 615,
                    // which is clamped to 599.
                    m_currentAnchorPoint.Y += e.VerticalChange;
                    if (m_currentAnchorPoint.Y <= 0)
                    {
                        m_currentAnchorPoint.Y = 0;
                    }
                    else if (m_currentAnchorPoint.Y >= m_Canvas.Height - 1)
                    {
                        m_currentAnchorPoint.Y = m_Canvas.Height - 1;
                    }
                    // Move is called only after the clamped Y is in place.
                    m_currentAnchorPoint.Move();
                    // Vertex 1 of the up polygon follows end 1 of the up line, and X is copied
                    // unchanged.
                    m_LineUpPolygon.Points[1] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                    m_LineUp.X1 = m_currentAnchorPoint.X;
                    m_LineUp.Y1 = m_currentAnchorPoint.Y;
                    // The middle anchor of the up line is put back at the midpoint of both ends,
                    // on both axes.
                    AnchorPoint lm = m_anchorPoints.Where(o => o.Tag.Equals("UpLine2")).Single();
                    AnchorPoint ud = m_anchorPoints.Where(o => o.Tag.Equals("UpLineMid")).Single();
                    ud.X = (m_currentAnchorPoint.X + lm.X) / 2;
                    ud.Y = (m_currentAnchorPoint.Y + lm.Y) / 2;
                    ud.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("UpLine2"))
                {
                    // Up end 2 uses the same vertical clamp and drives vertex 2 and the line's
                    // second point.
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
                    // Vertex 2 of the up polygon follows end 2 of the up line.
                    m_LineUpPolygon.Points[2] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                    m_LineUp.X2 = m_currentAnchorPoint.X;
                    m_LineUp.Y2 = m_currentAnchorPoint.Y;
                    AnchorPoint lm = m_anchorPoints.Where(o => o.Tag.Equals("UpLine1")).Single();
                    AnchorPoint ud = m_anchorPoints.Where(o => o.Tag.Equals("UpLineMid")).Single();
                    ud.X = (m_currentAnchorPoint.X + lm.X) / 2;
                    ud.Y = (m_currentAnchorPoint.Y + lm.Y) / 2;
                    ud.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("UpLineMid"))
                {
                    // A middle-anchor drag on the up line moves both ends by one shared vertical
                    // offset.
                    AnchorPoint up = m_anchorPoints.Where(o => o.Tag.Equals("UpLine1")).Single();
                    AnchorPoint lo = m_anchorPoints.Where(o => o.Tag.Equals("UpLine2")).Single();
                    // Downward changes are positive. Zero change falls into the else branch and
                    // moves nothing.
                    if (e.VerticalChange > 0)
                    {
                        // Moving down, the end with the larger Y leads and is clamped at Height -
                        // 1. For example, with a height of 600, up.Y 580, lo.Y 300 and a change of
                        // +40, mChange is 620, which is clamped to 599, so lo.Y becomes 319.
                        if (up.Y > lo.Y)
                        {
                            double mChange = up.Y + e.VerticalChange;
                            if (mChange >= m_Canvas.Height - 1)
                            {
                                mChange = m_Canvas.Height - 1;
                            }
                            // The trailing end reads the old up.Y, so the order of these two
                            // assignments matters.
                            lo.Y = lo.Y + (mChange - up.Y);
                            up.Y = mChange;
                        }
                        else
                        {
                            double mChange = lo.Y + e.VerticalChange;
                            if (mChange >= m_Canvas.Height - 1)
                            {
                                mChange = m_Canvas.Height - 1;
                            }
                            up.Y = up.Y + (mChange - lo.Y);
                            lo.Y = mChange;
                        }
                    }
                    else
                    {
                        // Moving up, the end with the smaller Y leads and is clamped at 0, and the
                        // other end follows by the same offset.
                        if (up.Y < lo.Y)
                        {
                            double mChange = up.Y + e.VerticalChange;
                            if (mChange <= 0)
                            {
                                mChange = 0;
                            }
                            lo.Y = lo.Y + (mChange - up.Y);
                            up.Y = mChange;
                        }
                        else
                        {
                            double mChange = lo.Y + e.VerticalChange;
                            if (mChange <= 0)
                            {
                                mChange = 0;
                            }
                            up.Y = up.Y + (mChange - lo.Y);
                            lo.Y = mChange;
                        }
                    }

                    // The up line's endpoints, the middle anchor and polygon vertices 1 and 2 are
                    // rebuilt. X values are copied unchanged, since only Y moved.
                    m_LineUp.X1 = up.X;
                    m_LineUp.Y1 = up.Y;
                    m_LineUp.X2 = lo.X;
                    m_LineUp.Y2 = lo.Y;
                    m_currentAnchorPoint.X = (up.X + lo.X) / 2;
                    m_currentAnchorPoint.Y = (up.Y + lo.Y) / 2;
                    m_LineUpPolygon.Points[1] = new Point(up.X, up.Y);
                    m_LineUpPolygon.Points[2] = new Point(lo.X, lo.Y);
                    // All three anchors are moved once their coordinates are final.
                    up.Move();
                    lo.Move();
                    m_currentAnchorPoint.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("DownLine1"))
                {
                    // Down end 1 moves on Y only, clamped to [0, Height - 1], and updates
                    // m_LineDown and m_LineDownPolygon.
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
                    // Vertex 1 of the down polygon follows end 1 of the down line.
                    m_LineDownPolygon.Points[1] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                    m_LineDown.X1 = m_currentAnchorPoint.X;
                    m_LineDown.Y1 = m_currentAnchorPoint.Y;
                    // The middle anchor of the down line is set back to the midpoint of its two
                    // ends.
                    AnchorPoint lm = m_anchorPoints.Where(o => o.Tag.Equals("DownLine2")).Single();
                    AnchorPoint ud = m_anchorPoints.Where(o => o.Tag.Equals("DownLineMid")).Single();
                    ud.X = (m_currentAnchorPoint.X + lm.X) / 2;
                    ud.Y = (m_currentAnchorPoint.Y + lm.Y) / 2;
                    ud.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("DownLine2"))
                {
                    // Down end 2 is clamped the same way and drives vertex 2 and the line's second
                    // point.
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
                    // Vertex 2 of the down polygon follows end 2 of the down line.
                    m_LineDownPolygon.Points[2] = new Point(m_currentAnchorPoint.X, m_currentAnchorPoint.Y);
                    m_LineDown.X2 = m_currentAnchorPoint.X;
                    m_LineDown.Y2 = m_currentAnchorPoint.Y;
                    AnchorPoint lm = m_anchorPoints.Where(o => o.Tag.Equals("DownLine1")).Single();
                    AnchorPoint ud = m_anchorPoints.Where(o => o.Tag.Equals("DownLineMid")).Single();
                    ud.X = (m_currentAnchorPoint.X + lm.X) / 2;
                    ud.Y = (m_currentAnchorPoint.Y + lm.Y) / 2;
                    ud.Move();
                }
                else if (m_currentAnchorPoint.Tag.Equals("DownLineMid"))
                {
                    // A middle-anchor drag on the down line follows the same leading-end rule as
                    // the up line, on the Y axis.
                    AnchorPoint up = m_anchorPoints.Where(o => o.Tag.Equals("DownLine1")).Single();
                    AnchorPoint lo = m_anchorPoints.Where(o => o.Tag.Equals("DownLine2")).Single();
                    if (e.VerticalChange > 0)
                    {
                        // Moving down, the larger-Y end leads and is clamped at Height - 1.
                        if (up.Y > lo.Y)
                        {
                            double mChange = up.Y + e.VerticalChange;
                            if (mChange >= m_Canvas.Height - 1)
                            {
                                mChange = m_Canvas.Height - 1;
                            }
                            // This reads the old up.Y, so it must come before up.Y is reassigned.
                            lo.Y = lo.Y + (mChange - up.Y);
                            up.Y = mChange;
                        }
                        else
                        {
                            double mChange = lo.Y + e.VerticalChange;
                            if (mChange >= m_Canvas.Height - 1)
                            {
                                mChange = m_Canvas.Height - 1;
                            }
                            up.Y = up.Y + (mChange - lo.Y);
                            lo.Y = mChange;
                        }
                    }
                    else
                    {
                        // Moving up, or with zero change, the smaller-Y end leads and is clamped
                        // at 0.
                        if (up.Y < lo.Y)
                        {
                            double mChange = up.Y + e.VerticalChange;
                            if (mChange <= 0)
                            {
                                mChange = 0;
                            }
                            lo.Y = lo.Y + (mChange - up.Y);
                            up.Y = mChange;
                        }
                        else
                        {
                            double mChange = lo.Y + e.VerticalChange;
                            if (mChange <= 0)
                            {
                                mChange = 0;
                            }
                            up.Y = up.Y + (mChange - lo.Y);
                            lo.Y = mChange;
                        }
                    }

                    // The down line's endpoints, the middle anchor and polygon vertices 1 and 2
                    // are rebuilt from the two moved ends, and Move is called on each anchor last.
                    m_LineDown.X1 = up.X;
                    m_LineDown.Y1 = up.Y;
                    m_LineDown.X2 = lo.X;
                    m_LineDown.Y2 = lo.Y;
                    m_currentAnchorPoint.X = (up.X + lo.X) / 2;
                    m_currentAnchorPoint.Y = (up.Y + lo.Y) / 2;
                    m_LineDownPolygon.Points[1] = new Point(up.X, up.Y);
                    m_LineDownPolygon.Points[2] = new Point(lo.X, lo.Y);
                    up.Move();
                    lo.Move();
                    m_currentAnchorPoint.Move();
                }
            }
        }
    }
}
