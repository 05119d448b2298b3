/*
 * Turns a signed change to one edge-blending setting into moves of the anchor points drawn on the
 * zoom canvas, then reports the resulting geometry. MidpointMoved switches on the
 * EdgeBlendingLocationType, looks up the anchors it needs by Tag in _anchorPointList, and calls
 * the per-edge MidpointMovedFor... helpers in an order set by the sign of the change, passing the
 * value returned by the first helper on to the rest. It then recomputes start, width, border-width
 * or keystone values from the anchors' new coordinates and hands them to UpdateEdgeBlendingValue,
 * UpdateEdgeBlendingBLValue or UpdateEdgeBlendingBLAdjustmentPointValue. The state it works on is
 * the anchor list, _selectedAnchorPoint, _zoomCanvas, and the GeometryChecked and
 * IsShowAdjustmentPoints flags. When isSetBgImage is true, the last anchor touched becomes the
 * selected, top-most anchor and MakeIndividualData runs. When the opposite edge's adjustment
 * points report a move, their adjust data is rewritten and a mode code is sent.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LorviZa.Common.CommonEnum;
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Model;
using Size = System.Windows.Size;
using System.Threading.Channels;
using System.ComponentModel.Design;
using LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Projector
{
    public partial class ProjectorEdgeBlendingPanelOnsite
    {
        /// <summary>
        /// Applies one change, named by location and sized by variation, to the anchors of one
        /// edge. Only the four BorderKeystoneArea cases read currentValue and oldValue, which carry
        /// the setting before and after the change. With isSetBgImage false, the selection is left
        /// as it is and MakeIndividualData is not called; in the paths that pass the flag through,
        /// the helpers also receive false as their third argument.
        /// </summary>
        public void MidpointMoved(EdgeBlendingLocationType location, int variation, int currentValue = 0, int oldValue = 0, int borderBlackVlaue = 0, bool isSetBgImage = true)
        {
            // The previous selection is cleared and put back to its stored Zindex before anything
            // moves, because the code after the switch raises the new selection to 999. Both steps
            // are skipped when there is no Thumb or when isSetBgImage is false.
            if (_selectedAnchorPoint.Thumb != null && isSetBgImage)
            {
                // Change the zindex to what it was.
                _selectedAnchorPoint.IsSelected = false;
                Canvas.SetZIndex(_selectedAnchorPoint.Thumb, _selectedAnchorPoint.Zindex);
            }

            // Signed amount handed to the helpers. Every case sets it from variation, and it is
            // negated for the right and lower start, width, border-width and adjustment cases.
            double matchPosition = 0;
            // Carries the value returned by the first helper of a chain into the later helpers,
            // and is reused afterwards for the computed border width.
            double tmpValue = 0;
            // Holds the anchor that becomes the selection after the switch. The default branch
            // leaves it as this freshly built AnchorPoint.
            AnchorPoint lastPositon = new AnchorPoint();
            // Every start and width case sets this to true when GeometryChecked is false, on all
            // four edges, and passes it as the helpers' second argument. It also chooses between
            // the short chain and the chain that includes border-black anchors and adjustment
            // points.
            var isUpdateLeftAdjustmentPoints = false;
            // These four flags record whether the opposite edge's adjustment points reported a
            // move. Each case sets at most one of them, and the tail of the method turns a true
            // flag into one data refresh plus one SendMode call.
            var isLeftAdjustmentPointsMoved = false;
            var isUpdateRightAdjustmentPoints = false;
            var isUpdateUpperAdjustmentPoints = false;
            var isUpdateLowerAdjustmentPoints = false;
            // There are five groups of cases per edge (start position, width, border width, border
            // keystone area and adjustment border width), across left, upper, right and lower.
            switch (location)
            {
                case EdgeBlendingLocationType.LeftStartPstion:
                    // Single needs exactly one anchor tagged LeftStart3; a missing or repeated tag
                    // throws InvalidOperationException. After the moves, this anchor's position is
                    // reported as the left frame start.
                    AnchorPoint rightStart = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    matchPosition = variation;
                    // With geometry off, only the start and end anchors move, and the caller's
                    // isSetBgImage is passed through. With geometry on, the border-black anchors
                    // and adjustment points move as well, and the third argument is always true.
                    if (!GeometryChecked)
                    {
                        isUpdateLeftAdjustmentPoints = true;
                    }
                    // A positive change moves the end anchor first, and Start receives End's
                    // return value rather than the raw change. For example, variation 10 with
                    // geometry off calls MidpointMovedForLeftEnd(10, true, isSetBgImage), and its
                    // result r then drives MidpointMovedForLeftStart(r, true, isSetBgImage).
                    if (matchPosition > 0)
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            tmpValue = MidpointMovedForLeftEnd(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                            MidpointMovedForLeftStart(tmpValue, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            // With geometry on, the border-black helper leads the positive chain.
                            // Its result is what End, Start and the adjustment points all receive,
                            // so all four move by that one returned amount.
                            tmpValue = MidpointMovedForLeftBorderBlack(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLeftEnd(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLeftStart(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLeftAdjustmentAllPoints(tmpValue);
                        }

                    }
                    else
                    {
                        // A zero or negative change runs the chain the other way round: Start
                        // moves first, and End receives the value Start returns.
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            tmpValue = MidpointMovedForLeftStart(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                            MidpointMovedForLeftEnd(tmpValue, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            // With geometry on, the negative chain ends with the border-black
                            // anchors and then the adjustment points, which is the reverse of the
                            // positive chain.
                            tmpValue = MidpointMovedForLeftStart(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLeftEnd(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLeftBorderBlack(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLeftAdjustmentAllPoints(tmpValue);
                        }

                    }
                    // While adjustment points are shown, any left-side move also calls the right
                    // edge's adjustment helper with 0. Its boolean result sets the flag that sends
                    // the right-side mode at the end.
                    if (IsShowAdjustmentPoints)
                    {
                        isUpdateRightAdjustmentPoints = MidpointMovedForRightAdjustmentAllPoints(0);
                    }
                    // LeftStart3 is the anchor that becomes selected when isSetBgImage is true.
                    lastPositon = rightStart;
                    // The second argument is true in the start cases and false in the width cases.
                    // The point sent is LeftStart3's canvas position after all the moves above.
                    UpdateEdgeBlendingValue(EdgeBlendingFrameType.LeftFrame, true, new IIAPoint { X = rightStart.X, Y = rightStart.Y });
                    break;
                // The width case moves only the end side and never calls
                // MidpointMovedForLeftStart, so the distance between start and end changes.
                case EdgeBlendingLocationType.LeftWidthPostion:
                    // Both LeftEnd3 and LeftStart3 are read because the reported width is the X
                    // distance between them.
                    AnchorPoint rightEnd = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    AnchorPoint midLeft = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    matchPosition = variation;
                    if (!GeometryChecked)
                    {
                        isUpdateLeftAdjustmentPoints = true;
                    }
                    // The sign test picks the order here as well. With geometry on, a positive
                    // change leads with the border-black anchors and a negative one leads with
                    // End.
                    if (matchPosition > 0)
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            MidpointMovedForLeftEnd(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            // End and the adjustment points receive the border-black helper's
                            // result, not matchPosition.
                            tmpValue = MidpointMovedForLeftBorderBlack(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLeftEnd(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLeftAdjustmentAllPoints(tmpValue);
                        }
                    }
                    else
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            MidpointMovedForLeftEnd(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            // The helper order is reversed from the positive branch: End's result
                            // feeds the border-black anchors and the adjustment points.
                            tmpValue = MidpointMovedForLeftEnd(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLeftBorderBlack(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLeftAdjustmentAllPoints(tmpValue);
                        }
                    }
                    // As in the start case, the right edge's adjustment points are refreshed only
                    // while they are shown.
                    if (IsShowAdjustmentPoints)
                    {
                        isUpdateRightAdjustmentPoints = MidpointMovedForRightAdjustmentAllPoints(0);
                    }
                    lastPositon = rightEnd;
                    // The width is LeftEnd3.X minus LeftStart3.X, and Y is the end anchor's Y. For
                    // example, a start at X 100 and an end at X 180 report X 80.
                    UpdateEdgeBlendingValue(EdgeBlendingFrameType.LeftFrame, false, new IIAPoint { X = rightEnd.X - midLeft.X, Y = rightEnd.Y });
                    break;
                // The upper cases follow the left ones on the vertical axis. They use anchors
                // tagged UpperStart3 and UpperEnd3 and apply the same sign tests to the raw
                // variation.
                case EdgeBlendingLocationType.UpperStartPosition:
                    AnchorPoint lowerEnd = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    matchPosition = variation;
                    // The same local flag used by the left cases steers the upper helpers, again
                    // set only when geometry is off.
                    if (!GeometryChecked)
                    {
                        isUpdateLeftAdjustmentPoints = true;
                    }
                    // A positive change moves UpperEnd first, and UpperStart follows with the
                    // returned value. A zero or negative change starts with UpperStart.
                    if (matchPosition > 0)
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            tmpValue = MidpointMovedForUpperEnd(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                            MidpointMovedForUpperStart(tmpValue, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            // With geometry on, the upper border-black anchors lead and their
                            // returned value drives End, Start and the upper adjustment points.
                            tmpValue = MidpointMovedForUpperBorderBlack(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForUpperEnd(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForUpperStart(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForUpperAdjustmentAllPoints(tmpValue);
                        }
                    }
                    else
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            tmpValue = MidpointMovedForUpperStart(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                            MidpointMovedForUpperEnd(tmpValue, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            tmpValue = MidpointMovedForUpperStart(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForUpperEnd(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForUpperBorderBlack(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForUpperAdjustmentAllPoints(tmpValue);
                        }
                    }
                    // An upper move refreshes the lower edge's adjustment points. A true result
                    // later sends the lower-side mode.
                    if (IsShowAdjustmentPoints)
                    {
                        isUpdateLowerAdjustmentPoints = MidpointMovedForLowerAdjustmentAllPoints(0);
                    }
                    lastPositon = lowerEnd;
                    // UpperStart3's position after the moves is reported as the upper frame start.
                    UpdateEdgeBlendingValue(EdgeBlendingFrameType.UpperFrame, true, new IIAPoint { X = lowerEnd.X, Y = lowerEnd.Y });
                    break;
                // As with the left width, only the end side and, with geometry on, the
                // border-black anchors and adjustment points move.
                case EdgeBlendingLocationType.UpperWidthPostion:
                    // UpperEnd3 gives the end position, and UpperStart3 is read so the width can
                    // be measured between them.
                    AnchorPoint lowerStart = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    AnchorPoint midUpper = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    if (!GeometryChecked)
                    {
                        isUpdateLeftAdjustmentPoints = true;
                    }
                    matchPosition = variation;
                    if (matchPosition > 0)
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            MidpointMovedForUpperEnd(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            tmpValue = MidpointMovedForUpperBorderBlack(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForUpperEnd(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForUpperAdjustmentAllPoints(tmpValue);
                        }
                    }
                    else
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            MidpointMovedForUpperEnd(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            tmpValue = MidpointMovedForUpperEnd(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForUpperBorderBlack(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForUpperAdjustmentAllPoints(tmpValue);
                        }
                    }
                    if (IsShowAdjustmentPoints)
                    {
                        isUpdateLowerAdjustmentPoints = MidpointMovedForLowerAdjustmentAllPoints(0);
                    }
                    lastPositon = lowerStart;
                    // The width is UpperEnd3.Y minus UpperStart3.Y, and X is the end anchor's X.
                    // For example, Y 60 and Y 140 report 80.
                    UpdateEdgeBlendingValue(EdgeBlendingFrameType.UpperFrame, false, new IIAPoint { X = lowerStart.X, Y = lowerStart.Y - midUpper.Y });
                    break;
                // The right cases measure from the right canvas edge, so the reported values
                // subtract anchor X positions from _zoomCanvas.Width.
                case EdgeBlendingLocationType.RightStartPosition:
                    // RightStart3's distance from the right edge becomes the right frame start.
                    AnchorPoint leftStart = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    if (!GeometryChecked)
                    {
                        isUpdateLeftAdjustmentPoints = true;
                    }
                    // Negating the change and testing for < 0 sends a positive variation down the
                    // End-first branch, which is the same order a positive change takes on the
                    // left.
                    matchPosition = -variation;
                    if (matchPosition < 0)
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            // Start receives the value End returns, as on the left.
                            tmpValue = MidpointMovedForRightEnd(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                            MidpointMovedForRightStart(tmpValue, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            // With geometry on, the right border-black anchors lead, and their
                            // result drives End, Start and the right adjustment points.
                            tmpValue = MidpointMovedForRightBorderBlack(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForRightEnd(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForRightStart(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForRightAdjustmentAllPoints(tmpValue);
                        }
                    }
                    else
                    {
                        // A variation of zero or below gives matchPosition >= 0 and moves Start
                        // first.
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            tmpValue = MidpointMovedForRightStart(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                            MidpointMovedForRightEnd(tmpValue, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            tmpValue = MidpointMovedForRightStart(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForRightEnd(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForRightBorderBlack(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForRightAdjustmentAllPoints(tmpValue);
                        }
                    }
                    // A right-side move refreshes the left edge's adjustment points, and their
                    // result is stored in isLeftAdjustmentPointsMoved.
                    if (IsShowAdjustmentPoints)
                    {
                        isLeftAdjustmentPointsMoved = MidpointMovedForLeftAdjustmentAllPoints(0);
                    }
                    lastPositon = leftStart;
                    // For example, a canvas width of 1920 with RightStart3 at X 1800 reports a
                    // start of 120.
                    UpdateEdgeBlendingValue(EdgeBlendingFrameType.RightFrame, true, new IIAPoint { X = _zoomCanvas.Width - leftStart.X, Y = leftStart.Y });
                    break;
                // The width case moves only RightEnd, together with the border-black anchors and
                // adjustment points when geometry is on.
                case EdgeBlendingLocationType.RightWidthPostion:
                    AnchorPoint midRight = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    AnchorPoint leftEnd = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    if (!GeometryChecked)
                    {
                        isUpdateLeftAdjustmentPoints = true;
                    }
                    // The same negation as the right start case, so a positive variation leads
                    // with the border-black anchors or End.
                    matchPosition = -variation;
                    if (matchPosition < 0)
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            MidpointMovedForRightEnd(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            // This branch runs only when the flag is false, so the literal false
                            // passes the same value the other cases pass.
                            tmpValue = MidpointMovedForRightBorderBlack(matchPosition, false, true);
                            MidpointMovedForRightEnd(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForRightAdjustmentAllPoints(tmpValue);
                        }
                    }
                    else
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            tmpValue = MidpointMovedForRightEnd(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            tmpValue = MidpointMovedForRightEnd(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForRightBorderBlack(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForRightAdjustmentAllPoints(tmpValue);
                        }
                    }
                    // The left edge's adjustment points are refreshed here too while shown.
                    if (IsShowAdjustmentPoints)
                    {
                        isLeftAdjustmentPointsMoved = MidpointMovedForLeftAdjustmentAllPoints(0);
                    }
                    lastPositon = leftEnd;
                    // W - RightEnd3.X - (W - RightStart3.X) reduces to RightStart3.X -
                    // RightEnd3.X. For example, a start at 1800 and an end at 1700 report 100
                    // whatever the canvas width.
                    UpdateEdgeBlendingValue(EdgeBlendingFrameType.RightFrame, false, new IIAPoint { X = _zoomCanvas.Width - leftEnd.X - (_zoomCanvas.Width - midRight.X), Y = leftEnd.Y });
                    break;
                // The lower cases mirror the right ones on Y, measuring from the bottom of the
                // canvas.
                case EdgeBlendingLocationType.LowerStartPosition:
                    // LowerStart3's distance from the canvas bottom becomes the lower frame start.
                    AnchorPoint upperEnd = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    if (!GeometryChecked)
                    {
                        isUpdateLeftAdjustmentPoints = true;
                    }
                    // As on the right, negation makes a positive variation take the End-first
                    // branch.
                    matchPosition = -variation;
                    if (matchPosition < 0)
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            tmpValue = MidpointMovedForLowerEnd(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                            MidpointMovedForLowerStart(tmpValue, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            tmpValue = MidpointMovedForLowerBorderBlack(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLowerEnd(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLowerStart(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLowerAdjustmentAllPoints(tmpValue);
                        }
                    }
                    else
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            tmpValue = MidpointMovedForLowerStart(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                            MidpointMovedForLowerEnd(tmpValue, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            tmpValue = MidpointMovedForLowerStart(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLowerEnd(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLowerBorderBlack(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLowerAdjustmentAllPoints(tmpValue);
                        }
                    }
                    // A lower move refreshes the upper edge's adjustment points while they are
                    // shown.
                    if (IsShowAdjustmentPoints)
                    {
                        isUpdateUpperAdjustmentPoints = MidpointMovedForUpperAdjustmentAllPoints(0);
                    }
                    lastPositon = upperEnd;
                    // For example, a canvas height of 1080 with LowerStart3 at Y 1000 reports 80.
                    UpdateEdgeBlendingValue(EdgeBlendingFrameType.LowerFrame, true, new IIAPoint { X = upperEnd.X, Y = _zoomCanvas.Height - upperEnd.Y });
                    break;
                // The lower width case moves only LowerEnd, plus the border-black anchors and
                // adjustment points when geometry is on.
                case EdgeBlendingLocationType.LowerWidthPostion:
                    AnchorPoint upperStart = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    AnchorPoint midLower = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    if (!GeometryChecked)
                    {
                        isUpdateLeftAdjustmentPoints = true;
                    }
                    matchPosition = -variation;
                    if (matchPosition < 0)
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            MidpointMovedForLowerEnd(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            tmpValue = MidpointMovedForLowerBorderBlack(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLowerEnd(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLowerAdjustmentAllPoints(tmpValue);
                        }
                    }
                    else
                    {
                        if (isUpdateLeftAdjustmentPoints)
                        {
                            MidpointMovedForLowerEnd(matchPosition, isUpdateLeftAdjustmentPoints, isSetBgImage);
                        }
                        else
                        {
                            tmpValue = MidpointMovedForLowerEnd(matchPosition, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLowerBorderBlack(tmpValue, isUpdateLeftAdjustmentPoints, true);
                            MidpointMovedForLowerAdjustmentAllPoints(tmpValue);
                        }
                    }
                    if (IsShowAdjustmentPoints)
                    {
                        isUpdateUpperAdjustmentPoints = MidpointMovedForUpperAdjustmentAllPoints(0);
                    }
                    lastPositon = upperStart;
                    // The expression reduces to LowerStart3.Y - LowerEnd3.Y. For example, 1000 and
                    // 930 report 70.
                    UpdateEdgeBlendingValue(EdgeBlendingFrameType.LowerFrame, false, new IIAPoint { X = upperStart.X, Y = _zoomCanvas.Height - upperStart.Y - (_zoomCanvas.Height - midLower.Y) });
                    break;
                // Border-width changes move both outer border-black anchors and the adjustment
                // points by the same matchPosition, without chaining returned values.
                case EdgeBlendingLocationType.LeftBorderWidth:
                    // Tags 1 and 2 are the two outer border-black anchors. The larger of their X
                    // values sets the width, and their difference is reported as Y. Tag 3 is the
                    // anchor selected afterwards.
                    AnchorPoint rightMidEdgeBlackPoint1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();
                    AnchorPoint rightMidEdgeBlackPoint2 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();
                    AnchorPoint rightMidEdgeBlackPoint3 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack3")).Single();
                    AnchorPoint rightEdgeBlackPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    matchPosition = variation;
                    // Both branches call the same helpers in the same order. They differ only in
                    // the second argument, which equals !GeometryChecked.
                    if (GeometryChecked)
                    {
                        MidpointMovedForLeftStartBorderBlack(matchPosition, false);
                        MidpointMovedForLeftEndBorderBlack(matchPosition, false);
                        MidpointMovedForLeftAdjustmentAllPoints(matchPosition);
                    }
                    else
                    {
                        MidpointMovedForLeftStartBorderBlack(matchPosition, true);
                        MidpointMovedForLeftEndBorderBlack(matchPosition, true);
                        MidpointMovedForLeftAdjustmentAllPoints(matchPosition);
                    }
                    // With geometry on, the width is measured from LeftEnd3; with it off, from
                    // canvas X 0. For example, black anchors at X 210 and 200 with LeftEnd3 at 180
                    // give width 30 and Y 10. With geometry off, the width is 210.
                    if (GeometryChecked)
                    {
                        if (rightMidEdgeBlackPoint1.X >= rightMidEdgeBlackPoint2.X)
                        {
                            tmpValue = rightMidEdgeBlackPoint1.X - rightEdgeBlackPoint.X;
                        }
                        else
                        {
                            tmpValue = rightMidEdgeBlackPoint2.X - rightEdgeBlackPoint.X;
                        }
                        lastPositon = rightMidEdgeBlackPoint3;
                        // Y is Black1.X minus Black2.X, so its sign shows which of the two sits
                        // further right.
                        UpdateEdgeBlendingBLValue(EdgeBlendingFrameType.LeftFrame, new IIAPoint { X = tmpValue, Y = rightMidEdgeBlackPoint1.X - rightMidEdgeBlackPoint2.X });
                    }
                    else
                    {
                        if (rightMidEdgeBlackPoint1.X >= rightMidEdgeBlackPoint2.X)
                        {
                            tmpValue = rightMidEdgeBlackPoint1.X - 0;
                        }
                        else
                        {
                            tmpValue = rightMidEdgeBlackPoint2.X - 0;
                        }
                        lastPositon = rightMidEdgeBlackPoint3;
                        UpdateEdgeBlendingBLValue(EdgeBlendingFrameType.LeftFrame, new IIAPoint { X = tmpValue, Y = rightMidEdgeBlackPoint1.X - rightMidEdgeBlackPoint2.X });
                    }
                    break;
                // A keystone change moves only one of the two outer border-black anchors, chosen
                // by the sign of currentValue, unless the value crosses zero.
                case EdgeBlendingLocationType.LeftBorderKeystoneArea:
                    AnchorPoint downMidEdgeBlackPoint1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();
                    AnchorPoint downMidEdgeBlackPoint2 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();
                    AnchorPoint downMidEdgeBlackPoint3 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    matchPosition = variation;
                    // When the value crosses zero, both helpers run: one takes the old value and
                    // the other takes the new one. For example, oldValue 5 and currentValue -3
                    // call End with 5 and Start with -3. oldValue -4 and currentValue 2 call Start
                    // with 4 and End with -2.
                    if ((oldValue > 0) && (currentValue <= 0))
                    {
                        MidpointMovedForLeftEndBorderBlack(oldValue, !GeometryChecked);
                        MidpointMovedForLeftStartBorderBlack(currentValue, !GeometryChecked);
                    }
                    else if ((oldValue < 0) && (currentValue >= 0))
                    {
                        MidpointMovedForLeftStartBorderBlack(-oldValue, !GeometryChecked);
                        MidpointMovedForLeftEndBorderBlack(-currentValue, !GeometryChecked);
                    }
                    else if (currentValue > 0)
                    {
                        MidpointMovedForLeftEndBorderBlack(-matchPosition, !GeometryChecked);
                    }
                    else
                    {
                        MidpointMovedForLeftStartBorderBlack(matchPosition, !GeometryChecked);
                    }
                    // Whichever of Black1 and Black2 has the larger X is selected. The width runs
                    // from it to LeftEnd3, or to X 0 when geometry is off.
                    if (GeometryChecked)
                    {
                        if (downMidEdgeBlackPoint1.X >= downMidEdgeBlackPoint2.X)
                        {
                            lastPositon = downMidEdgeBlackPoint1;
                            tmpValue = downMidEdgeBlackPoint1.X - downMidEdgeBlackPoint3.X;
                        }
                        else
                        {
                            lastPositon = downMidEdgeBlackPoint2;
                            tmpValue = downMidEdgeBlackPoint2.X - downMidEdgeBlackPoint3.X;
                        }
                    }
                    else
                    {
                        if (downMidEdgeBlackPoint1.X >= downMidEdgeBlackPoint2.X)
                        {
                            lastPositon = downMidEdgeBlackPoint1;
                            tmpValue = downMidEdgeBlackPoint1.X - 0;
                        }
                        else
                        {
                            lastPositon = downMidEdgeBlackPoint2;
                            tmpValue = downMidEdgeBlackPoint2.X - 0;
                        }
                    }
                    // The report matches LeftBorderWidth: the width in X and Black1.X minus
                    // Black2.X in Y.
                    UpdateEdgeBlendingBLValue(EdgeBlendingFrameType.LeftFrame, new IIAPoint { X = tmpValue, Y = downMidEdgeBlackPoint1.X - downMidEdgeBlackPoint2.X });
                    break;
                // Upper border cases mirror the left ones on Y. The larger Y of UpperBorderBlack1
                // and 2 sets the width, and their Y difference is the second value.
                case EdgeBlendingLocationType.UpperBorderWidth:
                    AnchorPoint midDownEdgeBlackPoint1 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();
                    AnchorPoint midDownEdgeBlackPoint2 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();
                    AnchorPoint midDownEdgeBlackPoint3 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack3")).Single();
                    AnchorPoint downEdgeBlackPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    matchPosition = variation;
                    // Both border-black helpers and the upper adjustment points receive the same
                    // matchPosition. The second argument is !GeometryChecked.
                    MidpointMovedForUpperStartBorderBlack(matchPosition, !GeometryChecked);
                    MidpointMovedForUpperEndBorderBlack(matchPosition, !GeometryChecked);
                    MidpointMovedForUpperAdjustmentAllPoints(matchPosition);
                    // For example, black anchors at Y 130 and 120 with UpperEnd3 at 100 give width
                    // 30 and Y 10. With geometry off, the width is 130.
                    if (GeometryChecked)
                    {
                        if (midDownEdgeBlackPoint1.Y >= midDownEdgeBlackPoint2.Y)
                        {
                            tmpValue = midDownEdgeBlackPoint1.Y - downEdgeBlackPoint.Y;
                        }
                        else
                        {
                            tmpValue = midDownEdgeBlackPoint2.Y - downEdgeBlackPoint.Y;
                        }
                    }
                    else
                    {
                        if (midDownEdgeBlackPoint1.Y >= midDownEdgeBlackPoint2.Y)
                        {
                            tmpValue = midDownEdgeBlackPoint1.Y - 0;
                        }
                        else
                        {
                            tmpValue = midDownEdgeBlackPoint2.Y - 0;
                        }
                    }
                    lastPositon = midDownEdgeBlackPoint3;
                    // UpperBorderBlack3 is selected, and the upper frame receives the width and
                    // the signed Y difference.
                    UpdateEdgeBlendingBLValue(EdgeBlendingFrameType.UpperFrame, new IIAPoint { X = tmpValue, Y = midDownEdgeBlackPoint1.Y - midDownEdgeBlackPoint2.Y });
                    break;
                // The upper keystone uses the same sign and zero-crossing rules as the left
                // keystone, applied to the upper helpers.
                case EdgeBlendingLocationType.UpperBorderKeystoneArea:
                    AnchorPoint leftMidEdgeBlackPoint1 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();
                    AnchorPoint leftMidEdgeBlackPoint2 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();
                    AnchorPoint leftMidEdgeBlackPoint3 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    matchPosition = variation;
                    // For example, oldValue 5 and currentValue -3 call End with 5 and Start with
                    // -3.
                    if ((oldValue > 0) && (currentValue <= 0))
                    {
                        MidpointMovedForUpperEndBorderBlack(oldValue, !GeometryChecked);
                        MidpointMovedForUpperStartBorderBlack(currentValue, !GeometryChecked);
                    }
                    else if ((oldValue < 0) && (currentValue >= 0))
                    {
                        MidpointMovedForUpperStartBorderBlack(-oldValue, !GeometryChecked);
                        MidpointMovedForUpperEndBorderBlack(-currentValue, !GeometryChecked);
                    }
                    else if (currentValue > 0)
                    {
                        MidpointMovedForUpperEndBorderBlack(-matchPosition, !GeometryChecked);
                    }
                    else
                    {
                        MidpointMovedForUpperStartBorderBlack(matchPosition, !GeometryChecked);
                    }
                    // The anchor with the larger Y is selected. The width runs from it to
                    // UpperEnd3, or to Y 0 when geometry is off.
                    if (GeometryChecked)
                    {
                        if (leftMidEdgeBlackPoint1.Y >= leftMidEdgeBlackPoint2.Y)
                        {
                            tmpValue = leftMidEdgeBlackPoint1.Y - leftMidEdgeBlackPoint3.Y;
                            lastPositon = leftMidEdgeBlackPoint1;
                        }
                        else
                        {
                            tmpValue = leftMidEdgeBlackPoint2.Y - leftMidEdgeBlackPoint3.Y;
                            lastPositon = leftMidEdgeBlackPoint2;
                        }
                    }
                    else
                    {
                        if (leftMidEdgeBlackPoint1.Y >= leftMidEdgeBlackPoint2.Y)
                        {
                            tmpValue = leftMidEdgeBlackPoint1.Y - 0;
                            lastPositon = leftMidEdgeBlackPoint1;
                        }
                        else
                        {
                            tmpValue = leftMidEdgeBlackPoint2.Y - 0;
                            lastPositon = leftMidEdgeBlackPoint2;
                        }
                    }
                    // Y is Black1.Y minus Black2.Y, matching the upper border-width case.
                    UpdateEdgeBlendingBLValue(EdgeBlendingFrameType.UpperFrame, new IIAPoint { X = tmpValue, Y = leftMidEdgeBlackPoint1.Y - leftMidEdgeBlackPoint2.Y });
                    break;
                // Right border values are measured leftward from the right side, so the smaller X
                // of RightBorderBlack1 and 2 sets the width.
                case EdgeBlendingLocationType.RightBorderWidth:
                    AnchorPoint leftMidEdgeBlackPoint11 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();
                    AnchorPoint leftMidEdgeBlackPoint22 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();
                    AnchorPoint leftMidEdgeBlackPoint33 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack3")).Single();
                    // This case measures against the anchor tagged RightEnd2.
                    AnchorPoint leftEdgeBlackPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                    // The change is negated before both border-black helpers and the right
                    // adjustment points receive it.
                    matchPosition = -variation;
                    MidpointMovedForRightStartBorderBlack(matchPosition, !GeometryChecked);
                    MidpointMovedForRightEndBorderBlack(matchPosition, !GeometryChecked);
                    MidpointMovedForRightAdjustmentAllPoints(matchPosition);
                    // With geometry on, the expression reduces to RightEnd2.X minus the smaller X;
                    // with it off, it is the canvas width minus that X. For example, width 1920,
                    // black anchors at 1700 and 1710 and RightEnd2 at 1740 give 40, or 220 with
                    // geometry off.
                    if (GeometryChecked)
                    {
                        if (leftMidEdgeBlackPoint11.X <= leftMidEdgeBlackPoint22.X)
                        {
                            tmpValue = _zoomCanvas.Width - leftMidEdgeBlackPoint11.X - (_zoomCanvas.Width - leftEdgeBlackPoint.X);
                        }
                        else
                        {
                            tmpValue = _zoomCanvas.Width - leftMidEdgeBlackPoint22.X - (_zoomCanvas.Width - leftEdgeBlackPoint.X);
                        }
                    }
                    else
                    {
                        if (leftMidEdgeBlackPoint11.X <= leftMidEdgeBlackPoint22.X)
                        {
                            tmpValue = _zoomCanvas.Width - leftMidEdgeBlackPoint11.X;
                        }
                        else
                        {
                            tmpValue = _zoomCanvas.Width - leftMidEdgeBlackPoint22.X;
                        }
                    }
                    lastPositon = leftMidEdgeBlackPoint33;
                    // Y is Black2.X minus Black1.X, which gives 10 for the example values above.
                    UpdateEdgeBlendingBLValue(EdgeBlendingFrameType.RightFrame, new IIAPoint { X = tmpValue, Y = leftMidEdgeBlackPoint22.X - leftMidEdgeBlackPoint11.X });
                    break;
                // The right keystone applies its sign changes inside each helper call rather than
                // negating matchPosition.
                case EdgeBlendingLocationType.RightBorderKeystoneArea:
                    AnchorPoint midEdgeBlackPoint11 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();
                    AnchorPoint midEdgeBlackPoint12 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();
                    // This case measures against RightEnd3.
                    AnchorPoint midEdgeBlackPoint13 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    matchPosition = variation;
                    // The signs are inverted compared with the left keystone. oldValue 5 and
                    // currentValue -3 call End with -5 and Start with 3. oldValue -4 and
                    // currentValue 2 call Start with -4 and End with 2. A value that stays
                    // positive calls End with variation; any other value calls Start with
                    // -variation.
                    if ((oldValue > 0) && (currentValue <= 0))
                    {
                        MidpointMovedForRightEndBorderBlack(-oldValue, !GeometryChecked);
                        MidpointMovedForRightStartBorderBlack(-currentValue, !GeometryChecked);
                    }
                    else if ((oldValue < 0) && (currentValue >= 0))
                    {
                        MidpointMovedForRightStartBorderBlack(oldValue, !GeometryChecked);
                        MidpointMovedForRightEndBorderBlack(currentValue, !GeometryChecked);
                    }
                    else if (currentValue > 0)
                    {
                        MidpointMovedForRightEndBorderBlack(matchPosition, !GeometryChecked);
                    }
                    else
                    {
                        MidpointMovedForRightStartBorderBlack(-matchPosition, !GeometryChecked);
                    }
                    // The anchor with the smaller X is selected. The width is RightEnd3.X minus
                    // that X, or the canvas width minus it when geometry is off.
                    if (GeometryChecked)
                    {
                        if (midEdgeBlackPoint11.X <= midEdgeBlackPoint12.X)
                        {
                            tmpValue = midEdgeBlackPoint13.X - midEdgeBlackPoint11.X;
                            lastPositon = midEdgeBlackPoint11;
                        }
                        else
                        {
                            tmpValue = midEdgeBlackPoint13.X - midEdgeBlackPoint12.X;
                            lastPositon = midEdgeBlackPoint12;
                        }
                    }
                    else
                    {
                        if (midEdgeBlackPoint11.X <= midEdgeBlackPoint12.X)
                        {
                            tmpValue = _zoomCanvas.Width - midEdgeBlackPoint11.X;
                            lastPositon = midEdgeBlackPoint11;
                        }
                        else
                        {
                            tmpValue = _zoomCanvas.Width - midEdgeBlackPoint12.X;
                            lastPositon = midEdgeBlackPoint12;
                        }
                    }
                    // The right frame receives the width and Black2.X minus Black1.X.
                    UpdateEdgeBlendingBLValue(EdgeBlendingFrameType.RightFrame, new IIAPoint { X = tmpValue, Y = midEdgeBlackPoint12.X - midEdgeBlackPoint11.X });
                    break;
                // Lower border cases mirror the right ones on Y. The smaller Y of
                // LowerBorderBlack1 and 2 sets the width, measured up from LowerEnd3 or from the
                // canvas bottom.
                case EdgeBlendingLocationType.LowerBorderWidth:
                    AnchorPoint upMidEdgeBlackPoint11 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();
                    AnchorPoint upMidEdgeBlackPoint12 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();
                    AnchorPoint upMidEdgeBlackPoint13 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack3")).Single();
                    AnchorPoint upEdgeBlackPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    // The change is negated and then applied equally to both border-black helpers
                    // and the lower adjustment points.
                    matchPosition = -variation;
                    MidpointMovedForLowerStartBorderBlack(matchPosition, !GeometryChecked);
                    MidpointMovedForLowerEndBorderBlack(matchPosition, !GeometryChecked);
                    MidpointMovedForLowerAdjustmentAllPoints(matchPosition);
                    // With geometry on, the expression reduces to LowerEnd3.Y minus the smaller Y.
                    // For example, height 1080, black anchors at 900 and 910 and LowerEnd3 at 940
                    // give 40, or 180 with geometry off.
                    if (GeometryChecked)
                    {
                        if (upMidEdgeBlackPoint11.Y <= upMidEdgeBlackPoint12.Y)
                        {
                            tmpValue = _zoomCanvas.Height - upMidEdgeBlackPoint11.Y - (_zoomCanvas.Height - upEdgeBlackPoint.Y);
                        }
                        else
                        {
                            tmpValue = _zoomCanvas.Height - upMidEdgeBlackPoint12.Y - (_zoomCanvas.Height - upEdgeBlackPoint.Y);
                        }
                    }
                    else
                    {
                        if (upMidEdgeBlackPoint11.Y <= upMidEdgeBlackPoint12.Y)
                        {
                            tmpValue = _zoomCanvas.Height - upMidEdgeBlackPoint11.Y;
                        }
                        else
                        {
                            tmpValue = _zoomCanvas.Height - upMidEdgeBlackPoint12.Y;
                        }
                    }
                    lastPositon = upMidEdgeBlackPoint13;
                    // LowerBorderBlack3 is selected, and Y is Black2.Y minus Black1.Y.
                    UpdateEdgeBlendingBLValue(EdgeBlendingFrameType.LowerFrame, new IIAPoint { X = tmpValue, Y = upMidEdgeBlackPoint12.Y - upMidEdgeBlackPoint11.Y });
                    break;
                // The lower keystone uses the same sign handling as the right keystone, applied to
                // the lower helpers.
                case EdgeBlendingLocationType.LowerBorderKeystoneArea:
                    AnchorPoint upMidEdgeBlackPoint21 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();
                    AnchorPoint upMidEdgeBlackPoint22 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();
                    AnchorPoint upMidEdgeBlackPoint23 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    matchPosition = variation;
                    // For example, oldValue 5 and currentValue -3 call End with -5 and Start with
                    // 3.
                    if ((oldValue > 0) && (currentValue <= 0))
                    {
                        MidpointMovedForLowerEndBorderBlack(-oldValue, !GeometryChecked);
                        MidpointMovedForLowerStartBorderBlack(-currentValue, !GeometryChecked);
                    }
                    else if ((oldValue < 0) && (currentValue >= 0))
                    {
                        MidpointMovedForLowerStartBorderBlack(oldValue, !GeometryChecked);
                        MidpointMovedForLowerEndBorderBlack(currentValue, !GeometryChecked);
                    }
                    else if (currentValue > 0)
                    {
                        MidpointMovedForLowerEndBorderBlack(matchPosition, !GeometryChecked);
                    }
                    else
                    {
                        MidpointMovedForLowerStartBorderBlack(-matchPosition, !GeometryChecked);
                    }
                    // The anchor with the smaller Y is selected. With geometry on, the width
                    // reduces to LowerEnd3.Y minus that Y; with it off, it is the canvas height
                    // minus it.
                    if (GeometryChecked)
                    {
                        if (upMidEdgeBlackPoint21.Y <= upMidEdgeBlackPoint22.Y)
                        {
                            tmpValue = _zoomCanvas.Height - upMidEdgeBlackPoint21.Y - (_zoomCanvas.Height - upMidEdgeBlackPoint23.Y);
                            lastPositon = upMidEdgeBlackPoint21;
                        }
                        else
                        {
                            tmpValue = _zoomCanvas.Height - upMidEdgeBlackPoint22.Y - (_zoomCanvas.Height - upMidEdgeBlackPoint23.Y);
                            lastPositon = upMidEdgeBlackPoint22;
                        }
                    }
                    else
                    {
                        if (upMidEdgeBlackPoint21.Y <= upMidEdgeBlackPoint22.Y)
                        {
                            tmpValue = _zoomCanvas.Height - upMidEdgeBlackPoint21.Y;
                            lastPositon = upMidEdgeBlackPoint21;
                        }
                        else
                        {
                            tmpValue = _zoomCanvas.Height - upMidEdgeBlackPoint22.Y;
                            lastPositon = upMidEdgeBlackPoint22;
                        }
                    }
                    // The lower frame receives the width and Black2.Y minus Black1.Y.
                    UpdateEdgeBlendingBLValue(EdgeBlendingFrameType.LowerFrame, new IIAPoint { X = tmpValue, Y = upMidEdgeBlackPoint22.Y - upMidEdgeBlackPoint21.Y });
                    break;
                // The adjustment border width moves the border-black anchors through one helper,
                // then moves the left adjustment points by that helper's return value.
                case EdgeBlendingLocationType.LeftAdjustmentBorderWidth:
                    AnchorPoint leftEnd3 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack3")).Single();
                    AnchorPoint leftEnd3End = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    matchPosition = variation;
                    // The helper gets true and the caller's isSetBgImage only when adjustment
                    // points are shown and geometry is off. Otherwise it gets false and true.
                    if (IsShowAdjustmentPoints && (!GeometryChecked))
                    {
                        tmpValue = MidpointMovedForLeftBorderBlack(matchPosition, true, isSetBgImage);
                    }
                    else
                    {
                        tmpValue = MidpointMovedForLeftBorderBlack(matchPosition, false, true);
                    }
                    MidpointMovedForLeftAdjustmentAllPoints(tmpValue);
                    // The opposite edge's adjustment points are refreshed here as in the start and
                    // width cases.
                    if (IsShowAdjustmentPoints)
                    {
                        isUpdateRightAdjustmentPoints = MidpointMovedForRightAdjustmentAllPoints(0);
                    }
                    lastPositon = leftEnd3;
                    // With geometry on, the value is LeftBorderBlack3.X minus LeftEnd3.X; with it
                    // off, it is LeftBorderBlack3.X itself. Y is always 0. For example, 210 and
                    // 180 report 30.
                    if (GeometryChecked)
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.LeftFrame, new IIAPoint { X = leftEnd3.X - leftEnd3End.X, Y = 0 });
                    }
                    else
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.LeftFrame, new IIAPoint { X = leftEnd3.X - 0, Y = 0 });
                    }
                    break;
                // The upper adjustment case mirrors the left one on Y, using UpperBorderBlack3 and
                // UpperEnd3.
                case EdgeBlendingLocationType.UpperAdjustmentBorderWidth:
                    AnchorPoint upperEnd4 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack3")).Single();
                    AnchorPoint upperEnd4End = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    matchPosition = variation;
                    // Both branches move the upper adjustment points by the helper's returned
                    // value. Only the helper's arguments differ.
                    if (IsShowAdjustmentPoints && (!GeometryChecked))
                    {
                        tmpValue = MidpointMovedForUpperBorderBlack(matchPosition, true, isSetBgImage);
                        MidpointMovedForUpperAdjustmentAllPoints(tmpValue);
                    }
                    else
                    {
                        tmpValue = MidpointMovedForUpperBorderBlack(matchPosition, false, true);
                        MidpointMovedForUpperAdjustmentAllPoints(tmpValue);
                    }
                    if (IsShowAdjustmentPoints)
                    {
                        isUpdateLowerAdjustmentPoints = MidpointMovedForLowerAdjustmentAllPoints(0);
                    }
                    lastPositon = upperEnd4;
                    // For example, UpperBorderBlack3 at Y 130 and UpperEnd3 at 100 report 30 with
                    // geometry on, or 130 with it off.
                    if (GeometryChecked)
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.UpperFrame, new IIAPoint { X = upperEnd4.Y - upperEnd4End.Y, Y = 0 });
                    }
                    else
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.UpperFrame, new IIAPoint { X = upperEnd4.Y - 0, Y = 0 });
                    }
                    break;
                // The right adjustment case measures from the right and uses RightBorderBlack3.
                case EdgeBlendingLocationType.RightAdjustmentBorderWidth:
                    AnchorPoint rightEnd3 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack3")).Single();
                    // As in RightBorderWidth, the reference anchor is tagged RightEnd2.
                    AnchorPoint rightEnd3End = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                    // The negated change goes to the border-black helper, and its result moves the
                    // right adjustment points.
                    matchPosition = -variation;
                    if (IsShowAdjustmentPoints && (!GeometryChecked))
                    {
                        tmpValue = MidpointMovedForRightBorderBlack(matchPosition, true, isSetBgImage);
                    }
                    else
                    {
                        tmpValue = MidpointMovedForRightBorderBlack(matchPosition, false, true);
                    }
                    MidpointMovedForRightAdjustmentAllPoints(tmpValue);
                    if (IsShowAdjustmentPoints)
                    {
                        isLeftAdjustmentPointsMoved = MidpointMovedForLeftAdjustmentAllPoints(0);
                    }
                    lastPositon = rightEnd3;
                    // With geometry on, the value is RightEnd2.X minus RightBorderBlack3.X; with
                    // it off, it is the distance from the right canvas edge. For example, 1740 and
                    // 1700 report 40, or 220 on a 1920-wide canvas.
                    if (GeometryChecked)
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.RightFrame, new IIAPoint { X = rightEnd3End.X - rightEnd3.X, Y = 0 });
                    }
                    else
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.RightFrame, new IIAPoint { X = _zoomCanvas.Width - rightEnd3.X, Y = 0 });
                    }
                    break;
                // The lower adjustment case mirrors the right one on Y, using LowerBorderBlack3
                // and LowerEnd3.
                case EdgeBlendingLocationType.LowerAdjustmentBorderWidth:
                    AnchorPoint leftEnd3_ = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack3")).Single();
                    AnchorPoint leftEnd3_End = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    // The change is negated as in the other lower cases.
                    matchPosition = -variation;
                    if (IsShowAdjustmentPoints && (!GeometryChecked))
                    {
                        tmpValue = MidpointMovedForLowerBorderBlack(matchPosition, true, isSetBgImage);
                    }
                    else
                    {
                        tmpValue = MidpointMovedForLowerBorderBlack(matchPosition, false, true);
                    }
                    MidpointMovedForLowerAdjustmentAllPoints(tmpValue);
                    if (IsShowAdjustmentPoints)
                    {
                        isUpdateUpperAdjustmentPoints = MidpointMovedForUpperAdjustmentAllPoints(0);
                    }
                    lastPositon = leftEnd3_;
                    // With geometry on, the value is LowerEnd3.Y minus LowerBorderBlack3.Y; with
                    // it off, it is the canvas height minus LowerBorderBlack3.Y.
                    if (GeometryChecked)
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.LowerFrame, new IIAPoint { X = leftEnd3_End.Y - leftEnd3_.Y, Y = 0 });
                    }
                    else
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.LowerFrame, new IIAPoint { X = _zoomCanvas.Height - leftEnd3_.Y, Y = 0 });
                    }
                    break;
                // Any other location moves nothing, and lastPositon stays the AnchorPoint built
                // before the switch.
                default:
                    break;
            }

            // The new selection is applied only after every move, so the anchor chosen by the case
            // is drawn above the others. MakeIndividualData runs only on this path.
            if (isSetBgImage)
            {
                _selectedAnchorPoint = lastPositon;
                _selectedAnchorPoint.IsSelected = true;
                // 999 places the selected thumb above the other anchors; the previous one was
                // returned to its own Zindex at the start.
                Canvas.SetZIndex(_selectedAnchorPoint.Thumb, 999);
                MakeIndividualData();
            }
            // At most one of the four flags can be true in a call, because each case refreshes
            // only the edge opposite the one that moved. A true flag rewrites the adjustment data
            // before sending its own mode code.
            if (isUpdateRightAdjustmentPoints)
            {
                SetAdjustmentPointsValueForEbAdjustData();
                SendMode(25304);
            }
            // This flag is set after an upper-side change refreshed the lower adjustment points.
            if (isUpdateLowerAdjustmentPoints)
            {
                SetAdjustmentPointsValueForEbAdjustData();
                SendMode(25404);
            }
            // This flag is set after a right-side change refreshed the left adjustment points.
            if (isLeftAdjustmentPointsMoved)
            {
                SetAdjustmentPointsValueForEbAdjustData();
                SendMode(25104);
            }
            // This flag is set after a lower-side change refreshed the upper adjustment points.
            if (isUpdateUpperAdjustmentPoints)
            {
                SetAdjustmentPointsValueForEbAdjustData();
                SendMode(25204);
            }

        }
    }
}
