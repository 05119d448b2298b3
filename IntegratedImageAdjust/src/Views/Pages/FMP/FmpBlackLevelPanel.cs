/*
 * Rebuilds the shaded layout of a canvas from edge-blending adjust data. Up to four Bezier
 * boundary lines (left, right, top, bottom) are reloaded from each location's start and end
 * markers, their pairwise crossings are found with GetBezierIntersection, and each line is cut at
 * those crossings by SplitBezierLine. The number of pieces each line comes back in picks one
 * branch, and that branch tiles the canvas with quads through AddPolygonByPoint, from two strips
 * up to a 3×3 grid. The four _bezierLine*End fields are the shared state: they are rewritten first
 * and then read by every later step, so the reload has to come before the intersection and split
 * calls. Canvas corners come from _canvas.Width and _canvas.Height, while line removal goes
 * through m_Canvas.Children.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.ViewModels;

namespace LorviZa.Views.Pages.FMP
{
    public partial class FmpBlackLevelPanel : BasePage
    {
        /// <summary>
        /// Each AddPolygonByPoint call below has the same argument layout: four quad corners in
        /// order around the cell, then eight points giving two Bezier control points per side in
        /// the same order (corner0→corner1, corner1→corner2, corner2→corner3, corner3→corner0). A
        /// straight side is written by repeating that side's own end points as its controls. For
        /// example, new Point(0, 0), _bezierLineLeftEnd.Point1 describes the straight run along the
        /// canvas top from the origin to the left line.
        /// </summary>
        public void LoadEdPointsAndLines(EdgeBlendingAdjustData _ebAdjustData)
        {
            {
                // Each edge has a start flag and an end flag. Later each pair is joined with ||,
                // so a line counts as curved when either of its markers has Bezier enabled. All
                // four locations and their start and end markers are dereferenced here before any
                // Enable check, so none of them may be null, even for a disabled edge.
                var isEnableBezierLeftStr = _ebAdjustData.EbLocationL.MarkerSolidStr.IsEnableBezier;
                var isEnableBezierLeftEnd = _ebAdjustData.EbLocationL.MarkerSolidEnd.IsEnableBezier;

                var isEnableBezierRigStr = _ebAdjustData.EbLocationR.MarkerSolidStr.IsEnableBezier;
                var isEnableBezierRigEnd = _ebAdjustData.EbLocationR.MarkerSolidEnd.IsEnableBezier;

                var isEnableBezierUpStr = _ebAdjustData.EbLocationT.MarkerSolidStr.IsEnableBezier;
                var isEnableBezierUpEnd = _ebAdjustData.EbLocationT.MarkerSolidEnd.IsEnableBezier;

                var isEnableBezierDwStr = _ebAdjustData.EbLocationB.MarkerSolidStr.IsEnableBezier;
                var isEnableBezierDwEnd = _ebAdjustData.EbLocationB.MarkerSolidEnd.IsEnableBezier;

                // Only an enabled edge has its line reloaded from the markers. A disabled edge
                // takes the else branch: its field is replaced by a freshly constructed
                // BezierLine, and that line still goes into the intersection and split calls
                // below, where its piece count steers the branch choice.
                if (_ebAdjustData.EbLocationL.Enable == true)
                {
                    // The current left line is taken off m_Canvas.Children before its points are
                    // rewritten; this method does not add it back.
                    m_Canvas.Children.Remove(_bezierLineLeftEnd);
                    var anchorLeftStr = new AnchorPoint() { X = _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.X, Y = _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.Y };
                    var anchorLeftEnd = new AnchorPoint() { X = _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.X, Y = _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.Y };
                    var anchorLeftMid = new AnchorPoint() { X = _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.X, Y = _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.Y };

                    // The line is filled from the markers' control points, not their anchors.
                    // BezierPoint1 comes from the start marker's CtrlPoint1, and Point1 from its
                    // CtrlPoint2. Point2 comes from the end marker's CtrlPoint1, and BezierPoint2
                    // from its CtrlPoint2. For the left line, Point1 is the end that the polygons
                    // join to the canvas's top corners, and Point2 the end joined to the bottom
                    // corners. The same mapping is repeated for all four edges, so a change here
                    // must be mirrored in the other three blocks.
                    _bezierLineLeftEnd.BezierPoint1
                        = new Point(_ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.X,
                                    _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.Y);
                    _bezierLineLeftEnd.Point1
                        = new Point(_ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.X,
                                    _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.Y);
                    _bezierLineLeftEnd.Point2
                        = new Point(_ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.X,
                                    _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.Y);
                    _bezierLineLeftEnd.BezierPoint2
                        = new Point(_ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.X,
                                    _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.Y);
                    // Thickness is the reciprocal of the view model's scale, so thickness times
                    // Scale stays 1. Scale 2 gives 0.5, and Scale 0.5 gives 2.
                    _bezierLineLeftEnd.StrokeThickness = 1 / m_ViewModel.Scale;
                    _bezierLineLeftEnd.Stroke = m_BorderColorBrush;
                    // Refresh comes last, after every point and stroke value of this line is in
                    // place, so it works from the final values.
                    _bezierLineLeftEnd.Refresh();
                }
                else
                    _bezierLineLeftEnd = new BezierLine();

                // The top edge is loaded exactly like the left one. Its Point1 is the end the
                // polygons join to the canvas's left side and Point2 the end joined to the right
                // side; the band above it runs (0,0), (Width,0), Point2, Point1.
                if (_ebAdjustData.EbLocationT.Enable == true)
                {
                    m_Canvas.Children.Remove(_bezierLineUpperEnd);
                    var anchorUpperStr = new AnchorPoint() { X = _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.X, Y = _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.Y };
                    var anchorUpperEnd = new AnchorPoint() { X = _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.X, Y = _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.Y };
                    var anchorUpperMid = new AnchorPoint() { X = _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.X, Y = _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.Y };

                    _bezierLineUpperEnd.BezierPoint1
                        = new Point(_ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.X,
                                    _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.Y);
                    _bezierLineUpperEnd.Point1
                        = new Point(_ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.X,
                                    _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.Y);
                    _bezierLineUpperEnd.Point2
                        = new Point(_ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.X,
                                    _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.Y);
                    _bezierLineUpperEnd.BezierPoint2
                        = new Point(_ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.X,
                                    _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.Y);
                    _bezierLineUpperEnd.StrokeThickness = 1 / m_ViewModel.Scale;
                    _bezierLineUpperEnd.Stroke = m_BorderColorBrush;
                    _bezierLineUpperEnd.Refresh();
                }
                else
                    _bezierLineUpperEnd = new BezierLine();

                // The right edge is loaded like the left one: its Point1 meets the canvas top and
                // its Point2 the canvas bottom, as in the strip (Point1, (Width,0),
                // (Width,Height), Point2) used further down.
                if (_ebAdjustData.EbLocationR.Enable == true)
                {
                    m_Canvas.Children.Remove(_bezierLineRightEnd);
                    var anchorRightStr = new AnchorPoint() { X = _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.X, Y = _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.Y };
                    var anchorRightEnd = new AnchorPoint() { X = _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.X, Y = _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.Y };
                    var anchorRightMid = new AnchorPoint() { X = _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.X, Y = _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.Y };

                    _bezierLineRightEnd.BezierPoint1
                        = new Point(_ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.X,
                                    _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.Y);
                    _bezierLineRightEnd.Point1
                        = new Point(_ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.X,
                                    _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.Y);
                    _bezierLineRightEnd.Point2
                        = new Point(_ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.X,
                                    _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.Y);
                    _bezierLineRightEnd.BezierPoint2
                        = new Point(_ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.X,
                                    _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.Y);
                    _bezierLineRightEnd.StrokeThickness = 1 / m_ViewModel.Scale;
                    _bezierLineRightEnd.Stroke = m_BorderColorBrush;
                    _bezierLineRightEnd.Refresh();
                }
                else
                    _bezierLineRightEnd = new BezierLine();

                // The bottom edge is loaded like the top one: Point1 is its left end and Point2
                // its right end.
                if (_ebAdjustData.EbLocationB.Enable == true)
                {
                    m_Canvas.Children.Remove(_bezierLineLowerEnd);
                    var anchorLowerStr = new AnchorPoint() { X = _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.X, Y = _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.Y };
                    var anchorLowerEnd = new AnchorPoint() { X = _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.X, Y = _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.Y };
                    var anchorLowerMid = new AnchorPoint() { X = _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.X, Y = _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.Y };

                    _bezierLineLowerEnd.BezierPoint1
                        = new Point(_ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.X,
                                    _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.Y);
                    _bezierLineLowerEnd.Point1
                        = new Point(_ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.X,
                                    _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.Y);
                    _bezierLineLowerEnd.Point2
                        = new Point(_ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.X,
                                    _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.Y);
                    _bezierLineLowerEnd.BezierPoint2
                        = new Point(_ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.X,
                                    _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.Y);
                    _bezierLineLowerEnd.StrokeThickness = 1 / m_ViewModel.Scale;
                    _bezierLineLowerEnd.Stroke = m_BorderColorBrush;
                    _bezierLineLowerEnd.Refresh();
                }
                else
                    _bezierLineLowerEnd = new BezierLine();


                // These are the four inner corners where a vertical line meets a horizontal one,
                // computed from the just-reloaded fields; that is why this runs only after all
                // four edge blocks. They come back as System.Drawing.PointF (float) and are turned
                // into a WPF Point (double) each time they serve as a quad corner.
                System.Drawing.PointF pointAnchorLeftUpper = this.GetBezierIntersection(_bezierLineLeftEnd, _bezierLineUpperEnd);
                System.Drawing.PointF pointAnchorRightUpper = this.GetBezierIntersection(_bezierLineRightEnd, _bezierLineUpperEnd);
                System.Drawing.PointF pointAnchorLeftLower = this.GetBezierIntersection(_bezierLineLeftEnd, _bezierLineLowerEnd);
                System.Drawing.PointF pointAnchorRightLower = this.GetBezierIntersection(_bezierLineRightEnd, _bezierLineLowerEnd);

                // Each line is cut at the two crossings on it. The fourth argument is false for
                // the two vertical lines and true for the two horizontal ones. The fifth is the
                // line's own curve flag, and the last two are the flags of the two lines that
                // cross it. As the calls below read them, pieces are ordered along the line from
                // Point1 to Point2, and only their BezierPoint1 and BezierPoint2 are used; quad
                // corners come from line ends and crossing points instead.
                List<BezierLine> bezierLinesLeft = this.SplitBezierLine(_bezierLineLeftEnd, pointAnchorLeftUpper, pointAnchorLeftLower, false, isEnableBezierLeftStr || isEnableBezierLeftEnd, isEnableBezierUpStr || isEnableBezierUpEnd, isEnableBezierDwStr || isEnableBezierDwEnd);
                List<BezierLine> bezierLinesTop = this.SplitBezierLine(_bezierLineUpperEnd, pointAnchorLeftUpper, pointAnchorRightUpper, true, isEnableBezierUpStr || isEnableBezierUpEnd, isEnableBezierLeftStr || isEnableBezierLeftEnd, isEnableBezierRigStr || isEnableBezierRigEnd);
                List<BezierLine> bezierLinesRight = this.SplitBezierLine(_bezierLineRightEnd, pointAnchorRightUpper, pointAnchorRightLower, false, isEnableBezierRigStr || isEnableBezierRigEnd, isEnableBezierUpStr || isEnableBezierUpEnd, isEnableBezierDwStr || isEnableBezierDwEnd);
                List<BezierLine> bezierLinesBottom = this.SplitBezierLine(_bezierLineLowerEnd, pointAnchorLeftLower, pointAnchorRightLower, true, isEnableBezierDwStr || isEnableBezierDwEnd, isEnableBezierLeftStr || isEnableBezierLeftEnd, isEnableBezierRigStr || isEnableBezierRigEnd);

                // Three left pieces means the left line is cut at both the upper and the lower
                // crossing. Piece 0 runs from Point1 to the upper-left crossing, piece 1 between
                // the two crossings, and piece 2 from the lower-left crossing to Point2. The left
                // column is then three cells, added unconditionally, and the top line's piece
                // count decides what lies to its right.
                if (bezierLinesLeft.Count == 3)
                {
                    // This is the top-left cell, with corners (0,0), left Point1, the upper-left
                    // crossing and top Point1. Its side from the crossing back to top Point1
                    // follows top piece 0 backwards, so that piece's controls are passed as
                    // BezierPoint2 then BezierPoint1.
                    this.AddPolygonByPoint(new Point(0, 0), _bezierLineLeftEnd.Point1, new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y), _bezierLineUpperEnd.Point1,
                                           new Point(0, 0), _bezierLineLeftEnd.Point1, bezierLinesLeft[0].BezierPoint1, bezierLinesLeft[0].BezierPoint2, bezierLinesTop[0].BezierPoint2, bezierLinesTop[0].BezierPoint1, _bezierLineUpperEnd.Point1, new Point(0, 0));

                    // This is the left-middle cell between the top and bottom lines. Its outer
                    // side, from bottom Point1 back up to top Point1, is straight, so those two
                    // points are repeated as its own controls.
                    this.AddPolygonByPoint(_bezierLineUpperEnd.Point1, new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y), new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y), _bezierLineLowerEnd.Point1,
                                           bezierLinesTop[0].BezierPoint1, bezierLinesTop[0].BezierPoint2, bezierLinesLeft[1].BezierPoint1, bezierLinesLeft[1].BezierPoint2, bezierLinesBottom[0].BezierPoint2, bezierLinesBottom[0].BezierPoint1, _bezierLineLowerEnd.Point1, _bezierLineUpperEnd.Point1);

                    // This is the bottom-left cell, closed by the canvas corner (0, Height). That
                    // corner appears twice in the control list because both sides meeting there
                    // are straight.
                    this.AddPolygonByPoint(_bezierLineLowerEnd.Point1, new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y), _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height),
                                           bezierLinesBottom[0].BezierPoint1, bezierLinesBottom[0].BezierPoint2, bezierLinesLeft[2].BezierPoint1, bezierLinesLeft[2].BezierPoint2, _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height), new Point(0, _canvas.Height), _bezierLineLowerEnd.Point1);

                    // Three top pieces means the right line cuts the top line too. The remaining
                    // six cells of a 3×3 grid follow: top-middle, top-right, centre, right-middle,
                    // bottom-middle and bottom-right, nine quads in all with the three above. The
                    // bottom and right lists are indexed up to 2 here, so they must also hold
                    // three pieces.
                    if (bezierLinesTop.Count == 3)
                    {
                        // This is the top-middle cell between the two vertical lines. Top piece 1
                        // runs from the upper-left to the upper-right crossing and is walked
                        // backwards on the cell's lower side.
                        this.AddPolygonByPoint(_bezierLineLeftEnd.Point1, _bezierLineRightEnd.Point1, new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y), new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y),
                                               _bezierLineLeftEnd.Point1, _bezierLineRightEnd.Point1, bezierLinesRight[0].BezierPoint1, bezierLinesRight[0].BezierPoint2, bezierLinesTop[1].BezierPoint2, bezierLinesTop[1].BezierPoint1, bezierLinesLeft[0].BezierPoint2, bezierLinesLeft[0].BezierPoint1);

                        // This is the top-right cell, closed by the canvas corner (Width, 0). It
                        // uses top piece 2 (upper-right crossing to top Point2) and right piece 0
                        // reversed on the way back to right Point1.
                        this.AddPolygonByPoint(_bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y),
                                               _bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, bezierLinesTop[2].BezierPoint2, bezierLinesTop[2].BezierPoint1, bezierLinesRight[0].BezierPoint2, bezierLinesRight[0].BezierPoint1);

                        // The centre cell has the four crossings as corners and only middle pieces
                        // as sides: top 1, right 1, bottom 1 reversed and left 1 reversed. With
                        // crossings at (300,200), (1600,200), (1600,900) and (300,900), the quad
                        // runs clockwise through them in that order.
                        this.AddPolygonByPoint(new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y), new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y), new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y), new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y),
                                               bezierLinesTop[1].BezierPoint1, bezierLinesTop[1].BezierPoint2, bezierLinesRight[1].BezierPoint1, bezierLinesRight[1].BezierPoint2, bezierLinesBottom[1].BezierPoint2, bezierLinesBottom[1].BezierPoint1, bezierLinesLeft[1].BezierPoint2, bezierLinesLeft[1].BezierPoint1);

                        // This is the right-middle cell, from the upper-right crossing across to
                        // the top line's end and down the canvas's right side to the bottom line's
                        // end; that vertical side is straight.
                        this.AddPolygonByPoint(new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y), _bezierLineUpperEnd.Point2, _bezierLineLowerEnd.Point2, new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y),
                                               bezierLinesTop[2].BezierPoint1, bezierLinesTop[2].BezierPoint2, _bezierLineUpperEnd.Point2, _bezierLineLowerEnd.Point2, bezierLinesBottom[2].BezierPoint2, bezierLinesBottom[2].BezierPoint1, bezierLinesRight[1].BezierPoint2, bezierLinesRight[1].BezierPoint1);

                        // This is the bottom-middle cell, between the lower crossings and the
                        // right and left lines' bottom ends. Its bottom side is straight, from
                        // right Point2 to left Point2.
                        this.AddPolygonByPoint(new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y), new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y), _bezierLineRightEnd.Point2, _bezierLineLeftEnd.Point2,
                                               bezierLinesBottom[1].BezierPoint1, bezierLinesBottom[1].BezierPoint2, bezierLinesRight[2].BezierPoint1, bezierLinesRight[2].BezierPoint2, _bezierLineRightEnd.Point2, _bezierLineLeftEnd.Point2, bezierLinesLeft[2].BezierPoint2, bezierLinesLeft[2].BezierPoint1);

                        // This is the bottom-right cell, closed by (Width, Height). It is built
                        // from bottom piece 2 and right piece 2 reversed.
                        this.AddPolygonByPoint(new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y), _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2,
                                               bezierLinesBottom[2].BezierPoint1, bezierLinesBottom[2].BezierPoint2, _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2, bezierLinesRight[2].BezierPoint2, bezierLinesRight[2].BezierPoint1);
                    }
                    else if (bezierLinesTop.Count == 2)
                    {
                        // Two top pieces means only the left line cuts the top line. Everything
                        // right of the left line becomes one column of three cells that reaches
                        // the canvas's right edge. This first cell uses top piece 1, which runs
                        // from the upper-left crossing to top Point2.
                        this.AddPolygonByPoint(_bezierLineLeftEnd.Point1, new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y),
                                               _bezierLineLeftEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, bezierLinesTop[1].BezierPoint2, bezierLinesTop[1].BezierPoint1, bezierLinesLeft[0].BezierPoint2, bezierLinesLeft[0].BezierPoint1);

                        // This is the middle cell right of the left line. It reads bottom piece 1,
                        // so it relies on the bottom line having at least two pieces in this case.
                        this.AddPolygonByPoint(new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y), _bezierLineUpperEnd.Point2, _bezierLineLowerEnd.Point2, new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y),
                                               bezierLinesTop[1].BezierPoint1, bezierLinesTop[1].BezierPoint2, _bezierLineUpperEnd.Point2, _bezierLineLowerEnd.Point2, bezierLinesBottom[1].BezierPoint2, bezierLinesBottom[1].BezierPoint1, bezierLinesLeft[1].BezierPoint2, bezierLinesLeft[1].BezierPoint1);

                        // This is the lower cell right of the left line, closed by (Width,
                        // Height). It is built from bottom piece 1 and left piece 2 reversed.
                        this.AddPolygonByPoint(new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y), _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), _bezierLineLeftEnd.Point2,
                                               bezierLinesBottom[1].BezierPoint1, bezierLinesBottom[1].BezierPoint2, _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), _bezierLineLeftEnd.Point2, bezierLinesLeft[2].BezierPoint2, bezierLinesLeft[2].BezierPoint1);

                    }
                }
                else if (bezierLinesLeft.Count == 2)
                {
                    // Two left pieces means the left line is cut at one crossing only. With the
                    // top line in zero pieces, that cut is the lower-left crossing: piece 0 runs
                    // from Point1 down to it, and piece 1 continues to Point2.
                    if (bezierLinesTop.Count == 0)
                    {
                        // Three bottom pieces means the right line is present as well. The canvas
                        // becomes two rows of three cells, split by the bottom line.
                        if (bezierLinesBottom.Count == 3)
                        {
                            // This is the upper-left cell, reaching from (0,0) down to the bottom
                            // line. It is built from left piece 0 and bottom piece 0 reversed.
                            this.AddPolygonByPoint(new Point(0, 0), _bezierLineLeftEnd.Point1, new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y), _bezierLineLowerEnd.Point1,
                               new Point(0, 0), _bezierLineLeftEnd.Point1, bezierLinesLeft[0].BezierPoint1, bezierLinesLeft[0].BezierPoint2, bezierLinesBottom[0].BezierPoint2, bezierLinesBottom[0].BezierPoint1, _bezierLineLowerEnd.Point1, new Point(0, 0));

                            // This is the lower-left cell, below the bottom line and closed by (0,
                            // Height).
                            this.AddPolygonByPoint(_bezierLineLowerEnd.Point1, new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y), _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height),
                                                   bezierLinesBottom[0].BezierPoint1, bezierLinesBottom[0].BezierPoint2, bezierLinesLeft[1].BezierPoint1, bezierLinesLeft[1].BezierPoint2, _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height), new Point(0, _canvas.Height), _bezierLineLowerEnd.Point1);

                            // This is the upper-middle cell, between the two vertical lines. It
                            // runs straight across the top, from left Point1 to right Point1.
                            this.AddPolygonByPoint(_bezierLineLeftEnd.Point1, _bezierLineRightEnd.Point1, new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y), new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y),
                                                   _bezierLineLeftEnd.Point1, _bezierLineRightEnd.Point1, bezierLinesRight[0].BezierPoint1, bezierLinesRight[0].BezierPoint2, bezierLinesBottom[1].BezierPoint2, bezierLinesBottom[1].BezierPoint1, bezierLinesLeft[0].BezierPoint2, bezierLinesLeft[0].BezierPoint1);

                            // This is the lower-middle cell. It is built from bottom piece 1,
                            // right piece 1 and left piece 1 reversed.
                            this.AddPolygonByPoint(new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y), new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y), _bezierLineRightEnd.Point2, _bezierLineLeftEnd.Point2,
                                                   bezierLinesBottom[1].BezierPoint1, bezierLinesBottom[1].BezierPoint2, bezierLinesRight[1].BezierPoint1, bezierLinesRight[1].BezierPoint2, _bezierLineRightEnd.Point2, _bezierLineLeftEnd.Point2, bezierLinesLeft[1].BezierPoint2, bezierLinesLeft[1].BezierPoint1);

                            // This is the upper-right cell. It runs from right Point1 to (Width,
                            // 0), down to bottom Point2, then back along bottom piece 2 and right
                            // piece 0.
                            this.AddPolygonByPoint(_bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), _bezierLineLowerEnd.Point2, new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y),
                                                   _bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), _bezierLineLowerEnd.Point2, bezierLinesBottom[2].BezierPoint2, bezierLinesBottom[2].BezierPoint1, bezierLinesRight[0].BezierPoint2, bezierLinesRight[0].BezierPoint1);

                            // This is the lower-right cell, closed by (Width, Height).
                            this.AddPolygonByPoint(new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y), _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2,
                                                   bezierLinesBottom[2].BezierPoint1, bezierLinesBottom[2].BezierPoint2, _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2, bezierLinesRight[1].BezierPoint2, bezierLinesRight[1].BezierPoint1);
                        }
                        else if (bezierLinesBottom.Count == 2)
                        {
                            // Two bottom pieces means only the left line crosses the bottom line.
                            // The result is four cells, two on each side of the left line.
                            this.AddPolygonByPoint(new Point(0, 0), _bezierLineLeftEnd.Point1, new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y), _bezierLineLowerEnd.Point1,
                                                   new Point(0, 0), _bezierLineLeftEnd.Point1, bezierLinesLeft[0].BezierPoint1, bezierLinesLeft[0].BezierPoint2, bezierLinesBottom[0].BezierPoint2, bezierLinesBottom[0].BezierPoint1, _bezierLineLowerEnd.Point1, new Point(0, 0));

                            // This is the lower-left cell, below the bottom line and closed by (0,
                            // Height).
                            this.AddPolygonByPoint(_bezierLineLowerEnd.Point1, new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y), _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height),
                                                   bezierLinesBottom[0].BezierPoint1, bezierLinesBottom[0].BezierPoint2, bezierLinesLeft[1].BezierPoint1, bezierLinesLeft[1].BezierPoint2, _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height), new Point(0, _canvas.Height), _bezierLineLowerEnd.Point1);

                            // This is the upper cell right of the left line. It spans to (Width,
                            // 0) and uses bottom piece 1 reversed along its lower side.
                            this.AddPolygonByPoint(_bezierLineLeftEnd.Point1, new Point(_canvas.Width, 0), _bezierLineLowerEnd.Point2, new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y),
                                                   _bezierLineLeftEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), _bezierLineLowerEnd.Point2, bezierLinesBottom[1].BezierPoint2, bezierLinesBottom[1].BezierPoint1, bezierLinesLeft[0].BezierPoint2, bezierLinesLeft[0].BezierPoint1);

                            // This is the lower cell right of the left line, closed by (Width,
                            // Height).
                            this.AddPolygonByPoint(new Point(pointAnchorLeftLower.X, pointAnchorLeftLower.Y), _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), _bezierLineLeftEnd.Point2,
                                                   bezierLinesBottom[1].BezierPoint1, bezierLinesBottom[1].BezierPoint2, _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), _bezierLineLeftEnd.Point2, bezierLinesLeft[1].BezierPoint2, bezierLinesLeft[1].BezierPoint1);
                        }
                    }
                    // This is a separate if rather than an else-if, but it cannot add to the cells
                    // above. That block needs the top count at 0 and the bottom count at 2 or 3,
                    // while this one needs the bottom count at 0 and the top count at 2 or 3. Here
                    // the single left cut is the upper-left crossing.
                    if (bezierLinesBottom.Count == 0)
                    {
                        // Three top pieces means the right line is present. The result is two rows
                        // of three cells, split by the top line, with the lower row running down
                        // to the canvas bottom.
                        if (bezierLinesTop.Count == 3)
                        {
                            // This is the upper-left cell, above the top line. It is built from
                            // left piece 0 and top piece 0 reversed.
                            this.AddPolygonByPoint(new Point(0, 0), _bezierLineLeftEnd.Point1, new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y), _bezierLineUpperEnd.Point1,
                                                   new Point(0, 0), _bezierLineLeftEnd.Point1, bezierLinesLeft[0].BezierPoint1, bezierLinesLeft[0].BezierPoint2, bezierLinesTop[0].BezierPoint2, bezierLinesTop[0].BezierPoint1, _bezierLineUpperEnd.Point1, new Point(0, 0));

                            // This is the lower-left cell. It runs from the top line down to (0,
                            // Height), since no bottom line divides it.
                            this.AddPolygonByPoint(_bezierLineUpperEnd.Point1, new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y), _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height),
                                                   bezierLinesTop[0].BezierPoint1, bezierLinesTop[0].BezierPoint2, bezierLinesLeft[1].BezierPoint1, bezierLinesLeft[1].BezierPoint2, _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height), new Point(0, _canvas.Height), _bezierLineUpperEnd.Point1);

                            // This is the upper-middle cell. It is built from right piece 0, top
                            // piece 1 reversed and left piece 0 reversed.
                            this.AddPolygonByPoint(_bezierLineLeftEnd.Point1, _bezierLineRightEnd.Point1, new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y), new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y),
                                                   _bezierLineLeftEnd.Point1, _bezierLineRightEnd.Point1, bezierLinesRight[0].BezierPoint1, bezierLinesRight[0].BezierPoint2, bezierLinesTop[1].BezierPoint2, bezierLinesTop[1].BezierPoint1, bezierLinesLeft[0].BezierPoint2, bezierLinesLeft[0].BezierPoint1);

                            // This is the lower-middle cell, from the upper crossings down to both
                            // vertical lines' Point2 ends.
                            this.AddPolygonByPoint(new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y), new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y), _bezierLineRightEnd.Point2, _bezierLineLeftEnd.Point2,
                                                   bezierLinesTop[1].BezierPoint1, bezierLinesTop[1].BezierPoint2, bezierLinesRight[1].BezierPoint1, bezierLinesRight[1].BezierPoint2, _bezierLineRightEnd.Point2, _bezierLineLeftEnd.Point2, bezierLinesLeft[1].BezierPoint2, bezierLinesLeft[1].BezierPoint1);

                            // This is the upper-right cell, closed by (Width, 0).
                            this.AddPolygonByPoint(_bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y),
                                                   _bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, bezierLinesTop[2].BezierPoint2, bezierLinesTop[2].BezierPoint1, bezierLinesRight[0].BezierPoint2, bezierLinesRight[0].BezierPoint1);

                            // This is the lower-right cell, running to (Width, Height).
                            this.AddPolygonByPoint(new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y), _bezierLineUpperEnd.Point2, new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2,
                                                   bezierLinesTop[2].BezierPoint1, bezierLinesTop[2].BezierPoint2, _bezierLineUpperEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2, bezierLinesRight[1].BezierPoint2, bezierLinesRight[1].BezierPoint1);

                        }
                        else if (bezierLinesTop.Count == 2)
                        {
                            // Two top pieces means only the left line crosses the top line, giving
                            // four cells. This first one is the upper-left cell.
                            this.AddPolygonByPoint(new Point(0, 0), _bezierLineLeftEnd.Point1, new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y), _bezierLineUpperEnd.Point1,
                                                   new Point(0, 0), _bezierLineLeftEnd.Point1, bezierLinesLeft[0].BezierPoint1, bezierLinesLeft[0].BezierPoint2, bezierLinesTop[0].BezierPoint2, bezierLinesTop[0].BezierPoint1, _bezierLineUpperEnd.Point1, new Point(0, 0));

                            // This is the lower-left cell, down to (0, Height).
                            this.AddPolygonByPoint(_bezierLineUpperEnd.Point1, new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y), _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height),
                                                   bezierLinesTop[0].BezierPoint1, bezierLinesTop[0].BezierPoint2, bezierLinesLeft[1].BezierPoint1, bezierLinesLeft[1].BezierPoint2, _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height), new Point(0, _canvas.Height), _bezierLineUpperEnd.Point1);

                            // This is the upper cell right of the left line. It spans to (Width,
                            // 0) and uses top piece 1 reversed.
                            this.AddPolygonByPoint(_bezierLineLeftEnd.Point1, new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y),
                                                   _bezierLineLeftEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, bezierLinesTop[1].BezierPoint2, bezierLinesTop[1].BezierPoint1, bezierLinesLeft[0].BezierPoint2, bezierLinesLeft[0].BezierPoint1);

                            // This is the lower cell right of the left line, reaching (Width,
                            // Height).
                            this.AddPolygonByPoint(new Point(pointAnchorLeftUpper.X, pointAnchorLeftUpper.Y), _bezierLineUpperEnd.Point2, new Point(_canvas.Width, _canvas.Height), _bezierLineLeftEnd.Point2,
                                                   bezierLinesTop[1].BezierPoint1, bezierLinesTop[1].BezierPoint2, _bezierLineUpperEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), _bezierLineLeftEnd.Point2, bezierLinesLeft[1].BezierPoint2, bezierLinesLeft[1].BezierPoint1);
                        }
                    }
                }
                else if (bezierLinesLeft.Count == 1)
                {
                    // One left piece means the left line is uncut, and this branch ignores the
                    // horizontal lines. When the right line is also uncut, the canvas becomes
                    // three vertical strips. On a 1920×1080 canvas with the left line at x=300 and
                    // the right line at x=1600, the strips span 0–300, 300–1600 and 1600–1920.
                    if (bezierLinesRight.Count == 1)
                    {
                        // This is the strip left of the left line. Its curved side uses the whole
                        // line's BezierPoint1 and BezierPoint2, since nothing was cut.
                        this.AddPolygonByPoint(new Point(0, 0), _bezierLineLeftEnd.Point1, _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height),
                                               new Point(0, 0), _bezierLineLeftEnd.Point1, _bezierLineLeftEnd.BezierPoint1, _bezierLineLeftEnd.BezierPoint2, _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height), new Point(0, _canvas.Height), new Point(0, 0));

                        // This is the middle strip. The left line is walked backwards on the way
                        // up (BezierPoint2 then BezierPoint1).
                        this.AddPolygonByPoint(_bezierLineLeftEnd.Point1, _bezierLineRightEnd.Point1, _bezierLineRightEnd.Point2, _bezierLineLeftEnd.Point2,
                                               _bezierLineLeftEnd.Point1, _bezierLineRightEnd.Point1, _bezierLineRightEnd.BezierPoint1, _bezierLineRightEnd.BezierPoint2, _bezierLineRightEnd.Point2, _bezierLineLeftEnd.Point2, _bezierLineLeftEnd.BezierPoint2, _bezierLineLeftEnd.BezierPoint1);

                        // This is the strip right of the right line, closed by (Width, 0) and
                        // (Width, Height).
                        this.AddPolygonByPoint(_bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2,
                                               _bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2, _bezierLineRightEnd.BezierPoint2, _bezierLineRightEnd.BezierPoint1);
                    }
                    else
                    {
                        // Any other right count leaves the left line as the only divider, so the
                        // canvas becomes two strips.
                        this.AddPolygonByPoint(new Point(0, 0), _bezierLineLeftEnd.Point1, _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height),
                                               new Point(0, 0), _bezierLineLeftEnd.Point1, _bezierLineLeftEnd.BezierPoint1, _bezierLineLeftEnd.BezierPoint2, _bezierLineLeftEnd.Point2, new Point(0, _canvas.Height), new Point(0, _canvas.Height), new Point(0, 0));

                        // This is the strip right of the left line, covering everything to the
                        // canvas's right edge.
                        this.AddPolygonByPoint(_bezierLineLeftEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, _canvas.Height), _bezierLineLeftEnd.Point2,
                                               _bezierLineLeftEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), _bezierLineLeftEnd.Point2, _bezierLineLeftEnd.BezierPoint2, _bezierLineLeftEnd.BezierPoint1);
                    }
                }
                else if (bezierLinesRight.Count == 3)
                {
                    // Reached when the left count is none of 3, 2 or 1. The right line then acts
                    // as the only vertical divider. With it cut at both crossings and both
                    // horizontal lines in two pieces, there are six cells: three left of the right
                    // line, bounded by (0,0) and (0, Height), and three right of it. Any other top
                    // or bottom count adds nothing here.
                    if (bezierLinesTop.Count == 2 && bezierLinesBottom.Count == 2)
                    {
                        // This has the same shape as the left-line grid but is indexed with right
                        // pieces. Right piece 0 runs from right Point1 down to the upper-right
                        // crossing.
                        this.AddPolygonByPoint(new Point(0, 0), _bezierLineRightEnd.Point1, new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y), _bezierLineUpperEnd.Point1,
                                               new Point(0, 0), _bezierLineRightEnd.Point1, bezierLinesRight[0].BezierPoint1, bezierLinesRight[0].BezierPoint2, bezierLinesTop[0].BezierPoint2, bezierLinesTop[0].BezierPoint1, _bezierLineUpperEnd.Point1, new Point(0, 0));

                        // This is the middle cell left of the right line. It is built from top
                        // piece 0, right piece 1 and bottom piece 0 reversed.
                        this.AddPolygonByPoint(_bezierLineUpperEnd.Point1, new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y), new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y), _bezierLineLowerEnd.Point1,
                                               bezierLinesTop[0].BezierPoint1, bezierLinesTop[0].BezierPoint2, bezierLinesRight[1].BezierPoint1, bezierLinesRight[1].BezierPoint2, bezierLinesBottom[0].BezierPoint2, bezierLinesBottom[0].BezierPoint1, _bezierLineLowerEnd.Point1, _bezierLineUpperEnd.Point1);

                        // This is the lower cell left of the right line, closed by (0, Height).
                        this.AddPolygonByPoint(_bezierLineLowerEnd.Point1, new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y), _bezierLineRightEnd.Point2, new Point(0, _canvas.Height),
                                               bezierLinesBottom[0].BezierPoint1, bezierLinesBottom[0].BezierPoint2, bezierLinesRight[2].BezierPoint1, bezierLinesRight[2].BezierPoint2, _bezierLineRightEnd.Point2, new Point(0, _canvas.Height), new Point(0, _canvas.Height), _bezierLineLowerEnd.Point1);

                        // This is the upper cell right of the right line. It uses top piece 1,
                        // which runs from the upper-right crossing to top Point2.
                        this.AddPolygonByPoint(_bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y),
                                               _bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, bezierLinesTop[1].BezierPoint2, bezierLinesTop[1].BezierPoint1, bezierLinesRight[0].BezierPoint2, bezierLinesRight[0].BezierPoint1);

                        // This is the middle cell right of the right line. Its outer side runs
                        // straight down the canvas from top Point2 to bottom Point2.
                        this.AddPolygonByPoint(new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y), _bezierLineUpperEnd.Point2, _bezierLineLowerEnd.Point2, new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y),
                                               bezierLinesTop[1].BezierPoint1, bezierLinesTop[1].BezierPoint2, _bezierLineUpperEnd.Point2, _bezierLineLowerEnd.Point2, bezierLinesBottom[1].BezierPoint2, bezierLinesBottom[1].BezierPoint1, bezierLinesRight[1].BezierPoint2, bezierLinesRight[1].BezierPoint1);

                        // This is the lower cell right of the right line, closed by (Width,
                        // Height).
                        this.AddPolygonByPoint(new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y), _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2,
                                               bezierLinesBottom[1].BezierPoint1, bezierLinesBottom[1].BezierPoint2, _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2, bezierLinesRight[2].BezierPoint2, bezierLinesRight[2].BezierPoint1);
                    }

                }
                else if (bezierLinesRight.Count == 2)
                {
                    // Two right pieces means the right line is cut once. A top count of 2 with a
                    // bottom count of 0 puts the cut at the upper-right crossing; the reverse
                    // pairing puts it at the lower-right crossing. Other combinations add nothing.
                    if (bezierLinesTop.Count == 2 && bezierLinesBottom.Count == 0)
                    {
                        // This is the upper-left cell, above the top line. It is built from right
                        // piece 0 and top piece 0 reversed.
                        this.AddPolygonByPoint(new Point(0, 0), _bezierLineRightEnd.Point1, new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y), _bezierLineUpperEnd.Point1,
                                               new Point(0, 0), _bezierLineRightEnd.Point1, bezierLinesRight[0].BezierPoint1, bezierLinesRight[0].BezierPoint2, bezierLinesTop[0].BezierPoint2, bezierLinesTop[0].BezierPoint1, _bezierLineUpperEnd.Point1, new Point(0, 0));

                        // This is the lower-left cell, from the top line down to (0, Height).
                        this.AddPolygonByPoint(_bezierLineUpperEnd.Point1, new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y), _bezierLineRightEnd.Point2, new Point(0, _canvas.Height),
                                               bezierLinesTop[0].BezierPoint1, bezierLinesTop[0].BezierPoint2, bezierLinesRight[1].BezierPoint1, bezierLinesRight[1].BezierPoint2, _bezierLineRightEnd.Point2, new Point(0, _canvas.Height), new Point(0, _canvas.Height), _bezierLineUpperEnd.Point1);

                        // This is the upper-right cell, closed by (Width, 0).
                        this.AddPolygonByPoint(_bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y),
                                               _bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, bezierLinesTop[1].BezierPoint2, bezierLinesTop[1].BezierPoint1, bezierLinesRight[0].BezierPoint2, bezierLinesRight[0].BezierPoint1);

                        // This is the lower-right cell, reaching (Width, Height).
                        this.AddPolygonByPoint(new Point(pointAnchorRightUpper.X, pointAnchorRightUpper.Y), _bezierLineUpperEnd.Point2, new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2,
                                               bezierLinesTop[1].BezierPoint1, bezierLinesTop[1].BezierPoint2, _bezierLineUpperEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2, bezierLinesRight[1].BezierPoint2, bezierLinesRight[1].BezierPoint1);
                    }
                    else if (bezierLinesTop.Count == 0 && bezierLinesBottom.Count == 2)
                    {
                        // Here the single cut is the lower-right crossing, so the cells are split
                        // by the bottom line instead. This is the upper-left one.
                        this.AddPolygonByPoint(new Point(0, 0), _bezierLineRightEnd.Point1, new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y), _bezierLineLowerEnd.Point1,
                                               new Point(0, 0), _bezierLineRightEnd.Point1, bezierLinesRight[0].BezierPoint1, bezierLinesRight[0].BezierPoint2, bezierLinesBottom[0].BezierPoint2, bezierLinesBottom[0].BezierPoint1, _bezierLineLowerEnd.Point1, new Point(0, 0));

                        // This is the lower-left cell, closed by (0, Height).
                        this.AddPolygonByPoint(_bezierLineLowerEnd.Point1, new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y), _bezierLineRightEnd.Point2, new Point(0, _canvas.Height),
                                               bezierLinesBottom[0].BezierPoint1, bezierLinesBottom[0].BezierPoint2, bezierLinesRight[1].BezierPoint1, bezierLinesRight[1].BezierPoint2, _bezierLineRightEnd.Point2, new Point(0, _canvas.Height), new Point(0, _canvas.Height), _bezierLineLowerEnd.Point1);

                        // This is the upper-right cell. It uses bottom piece 1 reversed along its
                        // lower side.
                        this.AddPolygonByPoint(_bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), _bezierLineLowerEnd.Point2, new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y),
                                               _bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), _bezierLineLowerEnd.Point2, bezierLinesBottom[1].BezierPoint2, bezierLinesBottom[1].BezierPoint1, bezierLinesRight[0].BezierPoint2, bezierLinesRight[0].BezierPoint1);

                        // This is the lower-right cell, closed by (Width, Height).
                        this.AddPolygonByPoint(new Point(pointAnchorRightLower.X, pointAnchorRightLower.Y), _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2,
                                               bezierLinesBottom[1].BezierPoint1, bezierLinesBottom[1].BezierPoint2, _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2, bezierLinesRight[1].BezierPoint2, bezierLinesRight[1].BezierPoint1);
                    }
                }
                else if (bezierLinesRight.Count == 1)
                {
                    // The right line is uncut and no left count matched, so the canvas becomes two
                    // vertical strips on either side of the right line.
                    this.AddPolygonByPoint(new Point(0, 0), _bezierLineRightEnd.Point1, _bezierLineRightEnd.Point2, new Point(0, _canvas.Height),
                                           new Point(0, 0), _bezierLineRightEnd.Point1, _bezierLineRightEnd.BezierPoint1, _bezierLineRightEnd.BezierPoint2, _bezierLineRightEnd.Point2, new Point(0, _canvas.Height), new Point(0, _canvas.Height), new Point(0, 0));

                    // This is the strip right of the right line. Its left side follows the whole
                    // line backwards from Point2 to Point1.
                    this.AddPolygonByPoint(_bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2,
                                           _bezierLineRightEnd.Point1, new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), _bezierLineRightEnd.Point2, _bezierLineRightEnd.BezierPoint2, _bezierLineRightEnd.BezierPoint1);
                }
                else if (bezierLinesTop.Count == 1)
                {
                    // Reached only when neither vertical line gave a count handled above. A single
                    // top piece with a single bottom piece gives three horizontal bands, each
                    // running edge to edge across the canvas.
                    if (bezierLinesBottom.Count == 1)
                    {
                        // This is the band above the top line. It runs across the canvas top, then
                        // back along the top line from Point2 to Point1, so the controls are
                        // passed as BezierPoint2 then BezierPoint1.
                        this.AddPolygonByPoint(new Point(0, 0), new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, _bezierLineUpperEnd.Point1,
                                               new Point(0, 0), new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, _bezierLineUpperEnd.BezierPoint2, _bezierLineUpperEnd.BezierPoint1, _bezierLineUpperEnd.Point1, new Point(0, 0));

                        // This is the middle band. Top and bottom lines form its long sides,
                        // joined by straight runs down the canvas edges.
                        this.AddPolygonByPoint(_bezierLineUpperEnd.Point1, _bezierLineUpperEnd.Point2, _bezierLineLowerEnd.Point2, _bezierLineLowerEnd.Point1,
                                               _bezierLineUpperEnd.BezierPoint1, _bezierLineUpperEnd.BezierPoint2, _bezierLineUpperEnd.Point2, _bezierLineLowerEnd.Point2, _bezierLineLowerEnd.BezierPoint2, _bezierLineLowerEnd.BezierPoint1, _bezierLineLowerEnd.Point1, _bezierLineUpperEnd.Point1);

                        // This is the band below the bottom line, closed by (Width, Height) and
                        // (0, Height).
                        this.AddPolygonByPoint(_bezierLineLowerEnd.Point1, _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(0, _canvas.Height),
                                               _bezierLineLowerEnd.BezierPoint1, _bezierLineLowerEnd.BezierPoint2, _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), new Point(0, _canvas.Height), new Point(0, _canvas.Height), _bezierLineLowerEnd.Point1);
                    }
                    else
                    {
                        // With a bottom count other than 1, the top line alone gives two bands.
                        // This is the upper one.
                        this.AddPolygonByPoint(new Point(0, 0), new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, _bezierLineUpperEnd.Point1,
                                               new Point(0, 0), new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), _bezierLineUpperEnd.Point2, _bezierLineUpperEnd.BezierPoint2, _bezierLineUpperEnd.BezierPoint1, _bezierLineUpperEnd.Point1, new Point(0, 0));

                        // This is the lower band, from the top line down to (Width, Height) and
                        // (0, Height).
                        this.AddPolygonByPoint(_bezierLineUpperEnd.Point1, _bezierLineUpperEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(0, _canvas.Height),
                                               _bezierLineUpperEnd.BezierPoint1, _bezierLineUpperEnd.BezierPoint2, _bezierLineUpperEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), new Point(0, _canvas.Height), new Point(0, _canvas.Height), _bezierLineUpperEnd.Point1);
                    }
                }
                else if (bezierLinesBottom.Count == 1)
                {
                    // Only the bottom line is a single piece, giving two bands on either side of
                    // it. When every count misses all branches, for example when all four lists
                    // are empty, the method adds no polygons.
                    this.AddPolygonByPoint(new Point(0, 0), new Point(_canvas.Width, 0), _bezierLineLowerEnd.Point2, _bezierLineLowerEnd.Point1,
                                            new Point(0, 0), new Point(_canvas.Width, 0), new Point(_canvas.Width, 0), _bezierLineLowerEnd.Point2, _bezierLineLowerEnd.BezierPoint2, _bezierLineLowerEnd.BezierPoint1, _bezierLineLowerEnd.Point1, new Point(0, 0));

                    // This is the band below the bottom line. It follows the line left to right,
                    // then closes along the canvas bottom.
                    this.AddPolygonByPoint(_bezierLineLowerEnd.Point1, _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(0, _canvas.Height),
                                           _bezierLineLowerEnd.BezierPoint1, _bezierLineLowerEnd.BezierPoint2, _bezierLineLowerEnd.Point2, new Point(_canvas.Width, _canvas.Height), new Point(_canvas.Width, _canvas.Height), new Point(0, _canvas.Height), new Point(0, _canvas.Height), _bezierLineLowerEnd.Point1);

                }
            }
        }

    }
}
