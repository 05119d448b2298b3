/*
 * Shows or hides the edge-blending anchor points and Bezier guide lines for each of the four frame
 * sides, copies blend start and end positions from the canvas into the view model and adjustment
 * data, and moves the left start edge of the blend area. SetEdgeBlendingAreaEnable turns a frame
 * side into a side name ("Left", "Upper", "Right", "Lower").
 * SetEdgeBlendingPointsAndLinesVisibility uses that name to pick the side's line fields and to
 * find anchor points whose Tag is the name plus a suffix such as "Start1". Shared state is
 * _anchorPointList, the per-side BezierLine fields and adjustment line lists, and tabIndex, which
 * decides which points a given mode shows. MidpointMovedForLeftStart shifts LeftStart1 and
 * LeftStart2, keeps the curve's control points within an overview margin, and places LeftStart3 on
 * the redrawn curve.
 */
using LorviZa.Common.CommonEnum;
using LorviZa.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Wpf.Ui.Controls;
using Point = System.Windows.Point;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// Interaction logic for ProjectorEdgeBlendingPanelOnsite.xaml
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : UiPage
    {
        /// <summary>
        /// Only the side named by location is changed, except that when isShowAdjustmentPoint is
        /// false the adjustment lines of all four sides are hidden first. A location outside the
        /// four cases does only that hiding.
        /// </summary>
        public void SetEdgeBlendingAreaEnable(EdgeBlendingFrameType location, bool enableFlg, bool isShowAdjustmentPoint = false, bool marker = true, bool isGeoLinked = false, bool isFreeShap = false, bool isBlackLevelMaker = false)
        {
            // Hiding every side's adjustment lines before the per-side call lets that call make
            // only its own side's adjustment lines visible again, in the free-shape branches.
            if (!isShowAdjustmentPoint)
            {
                foreach (BezierLine line in _adjustmentPointsLeftLines)
                {
                    line.Visibility = System.Windows.Visibility.Hidden;
                }
                foreach (BezierLine line in _adjustmentPointsUpperLines)
                {
                    line.Visibility = System.Windows.Visibility.Hidden;
                }
                foreach (BezierLine line in _adjustmentPointsRightLines)
                {
                    line.Visibility = System.Windows.Visibility.Hidden;
                }
                foreach (BezierLine line in _adjustmentPointsLowerLines)
                {
                    line.Visibility = System.Windows.Visibility.Hidden;
                }
            }

            // Each side name must match both the Tag prefix of that side's anchor points and a
            // case in the helper's switch, or nothing is found for the side.
            switch (location)
            {
                case EdgeBlendingFrameType.LeftFrame:
                    SetEdgeBlendingPointsAndLinesVisibility(enableFlg, isShowAdjustmentPoint, marker, isGeoLinked, isFreeShap, isBlackLevelMaker, "Left");
                    break;
                case EdgeBlendingFrameType.UpperFrame:
                    SetEdgeBlendingPointsAndLinesVisibility(enableFlg, isShowAdjustmentPoint, marker, isGeoLinked, isFreeShap, isBlackLevelMaker, "Upper");
                    break;
                case EdgeBlendingFrameType.RightFrame:
                    SetEdgeBlendingPointsAndLinesVisibility(enableFlg, isShowAdjustmentPoint, marker, isGeoLinked, isFreeShap, isBlackLevelMaker, "Right");
                    break;
                case EdgeBlendingFrameType.LowerFrame:
                    SetEdgeBlendingPointsAndLinesVisibility(enableFlg, isShowAdjustmentPoint, marker, isGeoLinked, isFreeShap, isBlackLevelMaker, "Lower");
                    break;
            }
        }

        /// <summary>
        /// Works in three steps: resolve this side's lines and point type from orientation, collect
        /// its nine Start, End and BorderBlack anchor points by exact Tag, then set visibility from
        /// enableFlg, isGeoLinked, tabIndex, isFreeShap and isShowAdjustmentPoint. In the enabled
        /// path, the tabIndex and isShowAdjustmentPoint block near the end runs last, so it
        /// overrides what the earlier branches set for Start3, End3 and BorderBlack points.
        /// </summary>
        private void SetEdgeBlendingPointsAndLinesVisibility(bool enableFlg, bool isShowAdjustmentPoint = false, bool marker = true, bool isGeoLinked = false, bool isFreeShap = false, bool isBlackLevelMaker = false, string orientation = "")
        {
            // These locals start as new objects so that later property writes never meet null when
            // orientation matches no case. Those writes then go to objects that this method never
            // adds anywhere.
            BezierLine startLine = new BezierLine();
            BezierLine endLine = new BezierLine();
            BezierLine borderBlackLine = new BezierLine();
            List<BezierLine> adjustmentLines = new List<BezierLine>();
            // AdjustmentPoints_2 stays in effect only when orientation matches none of the four
            // cases.
            EdgeBlendingBLAdjustmentPointsType adjustmentPointType = EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2;
            switch (orientation)
            {
                case "Left":
                    startLine = _bezierLineLeftStart;
                    endLine = _bezierLineLeftEnd;
                    borderBlackLine = _bezierLineLeftBorderBlack;
                    adjustmentLines = _adjustmentPointsLeftLines;
                    adjustmentPointType = _leftAdjustmentPointType;
                    break;
                case "Upper":
                    startLine = _bezierLineUpperStart;
                    endLine = _bezierLineUpperEnd;
                    borderBlackLine = _bezierLineUpperBorderBlack;
                    adjustmentLines = _adjustmentPointsUpperLines;
                    adjustmentPointType = _upperAdjustmentPointType;
                    break;
                case "Right":
                    startLine = _bezierLineRightStart;
                    endLine = _bezierLineRightEnd;
                    borderBlackLine = _bezierLineRightBorderBlack;
                    adjustmentLines = _adjustmentPointsRightLines;
                    adjustmentPointType = _rightAdjustmentPointType;
                    break;
                case "Lower":
                    startLine = _bezierLineLowerStart;
                    endLine = _bezierLineLowerEnd;
                    borderBlackLine = _bezierLineLowerBorderBlack;
                    adjustmentLines = _adjustmentPointsLowerLines;
                    adjustmentPointType = _lowerAdjustmentPointType;
                    break;
            }

            AnchorPoint start1 = new AnchorPoint();
            AnchorPoint start2 = new AnchorPoint();
            AnchorPoint start3 = new AnchorPoint();
            AnchorPoint end1 = new AnchorPoint();
            AnchorPoint end2 = new AnchorPoint();
            AnchorPoint end3 = new AnchorPoint();
            AnchorPoint borderBlack1 = new AnchorPoint();
            AnchorPoint borderBlack2 = new AnchorPoint();
            AnchorPoint borderBlack3 = new AnchorPoint();
            // Tags are matched exactly against the side name plus a suffix. If two points share a
            // tag, the later one in the list wins. A tag that is absent leaves the default
            // AnchorPoint in place.
            foreach (AnchorPoint point in _anchorPointList)
            {
                string tag = point.Tag;
                if (tag == null)
                {
                    continue;
                }

                if (tag.Equals(orientation + "Start1"))
                {
                    start1 = point;
                }
                else if (tag.Equals(orientation + "Start2"))
                {
                    start2 = point;
                }
                else if (tag.Equals(orientation + "Start3"))
                {
                    start3 = point;
                }
                else if (tag.Equals(orientation + "End1"))
                {
                    end1 = point;
                }
                else if (tag.Equals(orientation + "End2"))
                {
                    end2 = point;
                }
                else if (tag.Equals(orientation + "End3"))
                {
                    end3 = point;
                }
                else if (tag.Equals(orientation + "BorderBlack1"))
                {
                    borderBlack1 = point;
                }
                else if (tag.Equals(orientation + "BorderBlack2"))
                {
                    borderBlack2 = point;
                }
                else if (tag.Equals(orientation + "BorderBlack3"))
                {
                    borderBlack3 = point;
                }
            }

            // Enabled path: first a geo-linked or tab-dependent layout of points and lines, then
            // the final override by tabIndex and isShowAdjustmentPoint.
            if (enableFlg)
            {
                // In geo-linked mode the start and end lines are always shown, along with Start3
                // and End3. Free shape then picks between adjustment points and lines, or
                // BorderBlack3 and the border-black line.
                if (isGeoLinked)
                {
                    start1.IsVisibility = false;
                    start2.IsVisibility = false;
                    start3.IsVisibility = true;
                    end1.IsVisibility = false;
                    end2.IsVisibility = false;
                    end3.IsVisibility = true;
                    borderBlack1.IsVisibility = false;
                    borderBlack2.IsVisibility = false;
                    if (isFreeShap)
                    {
                        // Showing this side's adjustment points, with the count given by the
                        // side's point type, is left to SetAdjustmentPointVisibility.
                        SetAdjustmentPointVisibility(adjustmentPointType, orientation);
                        borderBlack3.IsVisibility = false;
                    }
                    else
                    {
                        // Without free shape, every anchor point whose tag contains the side name
                        // plus "Adjustment_Points" is hidden, whatever its index.
                        foreach (AnchorPoint point in _anchorPointList)
                        {
                            if (point.Tag.Contains(orientation + "Adjustment_Points"))
                            {
                                point.IsVisibility = false;
                            }
                        }
                        borderBlack3.IsVisibility = true;
                    }

                    startLine.Visibility = System.Windows.Visibility.Visible;
                    endLine.Visibility = System.Windows.Visibility.Visible;
                    if (isFreeShap)
                    {
                        foreach (BezierLine line in adjustmentLines)
                        {
                            line.Visibility = System.Windows.Visibility.Visible;
                        }
                        borderBlackLine.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        foreach (BezierLine line in adjustmentLines)
                        {
                            line.Visibility = System.Windows.Visibility.Hidden;
                        }
                        borderBlackLine.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                else
                {
                    // Not geo-linked: on tab 0 only Start3 and End3 and the start and end lines
                    // are shown. On other tabs, either the adjustment points and lines are shown
                    // (free shape) or BorderBlack3 and the border-black line are shown.
                    if (tabIndex == 0)
                    {
                        start1.IsVisibility = false;
                        start2.IsVisibility = false;
                        start3.IsVisibility = true;
                        end1.IsVisibility = false;
                        end2.IsVisibility = false;
                        end3.IsVisibility = true;
                        borderBlack1.IsVisibility = false;
                        borderBlack2.IsVisibility = false;
                        borderBlack3.IsVisibility = false;
                        foreach (AnchorPoint point in _anchorPointList)
                        {
                            if (point.Tag.Contains(orientation + "Adjustment_Points"))
                            {
                                point.IsVisibility = false;
                            }
                        }
                    }
                    else if (isFreeShap)
                    {
                        SetAdjustmentPointVisibility(adjustmentPointType, orientation);
                        start1.IsVisibility = false;
                        start2.IsVisibility = false;
                        start3.IsVisibility = false;
                        end1.IsVisibility = false;
                        end2.IsVisibility = false;
                        end3.IsVisibility = false;
                        borderBlack1.IsVisibility = false;
                        borderBlack2.IsVisibility = false;
                        borderBlack3.IsVisibility = false;
                    }
                    else
                    {
                        start1.IsVisibility = false;
                        start2.IsVisibility = false;
                        start3.IsVisibility = false;
                        end1.IsVisibility = false;
                        end2.IsVisibility = false;
                        end3.IsVisibility = false;
                        borderBlack1.IsVisibility = false;
                        borderBlack2.IsVisibility = false;
                        borderBlack3.IsVisibility = true;
                        foreach (AnchorPoint point in _anchorPointList)
                        {
                            if (point.Tag.Contains(orientation + "Adjustment_Points"))
                            {
                                point.IsVisibility = false;
                            }
                        }
                    }

                    // Line visibility follows the same three-way choice as the point visibility
                    // above, so each mode shows lines that match its points.
                    if (tabIndex == 0)
                    {
                        startLine.Visibility = System.Windows.Visibility.Visible;
                        endLine.Visibility = System.Windows.Visibility.Visible;
                        foreach (BezierLine line in adjustmentLines)
                        {
                            line.Visibility = System.Windows.Visibility.Hidden;
                        }
                        borderBlackLine.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else if (isFreeShap)
                    {
                        startLine.Visibility = System.Windows.Visibility.Hidden;
                        endLine.Visibility = System.Windows.Visibility.Hidden;
                        foreach (BezierLine line in adjustmentLines)
                        {
                            line.Visibility = System.Windows.Visibility.Visible;
                        }
                        borderBlackLine.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        startLine.Visibility = System.Windows.Visibility.Hidden;
                        endLine.Visibility = System.Windows.Visibility.Hidden;
                        foreach (BezierLine line in adjustmentLines)
                        {
                            line.Visibility = System.Windows.Visibility.Hidden;
                        }
                        borderBlackLine.Visibility = System.Windows.Visibility.Visible;
                    }
                }

                // Tab 0 override. With free shape, adjustment points are hidden again, including
                // those shown at the geo-linked free-shape step. The adjustment lines set visible
                // there are left as they are.
                if (tabIndex == 0)
                {
                    if (isFreeShap)
                    {
                        foreach (AnchorPoint point in _anchorPointList)
                        {
                            if (point.Tag.Contains(orientation + "Adjustment_Points"))
                            {
                                point.IsVisibility = false;
                            }
                        }
                    }

                    // Both paths leave the same point states, because every earlier enabled branch
                    // has already set BorderBlack1 and BorderBlack2 to false.
                    if (!isShowAdjustmentPoint)
                    {
                        start3.IsVisibility = true;
                        end3.IsVisibility = true;
                        borderBlack1.IsVisibility = false;
                        borderBlack2.IsVisibility = false;
                        borderBlack3.IsVisibility = false;
                        return;
                    }
                    start3.IsVisibility = true;
                    end3.IsVisibility = true;
                    borderBlack3.IsVisibility = false;
                    return;
                }

                // Other tabs: without adjustment points, Start3 and End3 are hidden and all three
                // BorderBlack points are shown, even in free-shape mode, which overrides the
                // hiding done above. With adjustment points, BorderBlack3 is shown only when not
                // in free shape. For example, tabIndex 1 with free shape leaves BorderBlack3
                // hidden and the adjustment points shown by SetAdjustmentPointVisibility.
                if (!isShowAdjustmentPoint)
                {
                    start3.IsVisibility = false;
                    end3.IsVisibility = false;
                    borderBlack1.IsVisibility = true;
                    borderBlack2.IsVisibility = true;
                    borderBlack3.IsVisibility = true;
                    return;
                }
                start3.IsVisibility = false;
                end3.IsVisibility = false;
                borderBlack3.IsVisibility = !isFreeShap;
                return;
            }

            // Disabled side: all nine anchor points, the start, end and border-black lines, the
            // side's adjustment points and its adjustment lines are hidden.
            start1.IsVisibility = false;
            start2.IsVisibility = false;
            start3.IsVisibility = false;
            end1.IsVisibility = false;
            end2.IsVisibility = false;
            end3.IsVisibility = false;
            borderBlack1.IsVisibility = false;
            borderBlack2.IsVisibility = false;
            borderBlack3.IsVisibility = false;
            startLine.Visibility = System.Windows.Visibility.Hidden;
            endLine.Visibility = System.Windows.Visibility.Hidden;
            borderBlackLine.Visibility = System.Windows.Visibility.Hidden;
            foreach (AnchorPoint point in _anchorPointList)
            {
                if (point.Tag.Contains(orientation + "Adjustment_Points"))
                {
                    point.IsVisibility = false;
                }
            }
            foreach (BezierLine line in adjustmentLines)
            {
                line.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// With markers on, only the flagged sides get their start, end and border-black lines
        /// shown. Sides whose flag is false are left as they were, not hidden. With markers off,
        /// all twelve lines are hidden whatever the side flags say. Adjustment lines are never
        /// touched here.
        /// </summary>
        public void SetAllLinesVisibillty(bool isVisiableMarkers, bool isShowLeft, bool isShowUpper, bool isShowRight, bool isShowLower)
        {
            if (isVisiableMarkers)
            {
                if (isShowLeft)
                {
                    _bezierLineLeftStart.Visibility = System.Windows.Visibility.Visible;
                    _bezierLineLeftEnd.Visibility = System.Windows.Visibility.Visible;
                    _bezierLineLeftBorderBlack.Visibility = System.Windows.Visibility.Visible;
                }
                if (isShowUpper)
                {
                    _bezierLineUpperStart.Visibility = System.Windows.Visibility.Visible;
                    _bezierLineUpperEnd.Visibility = System.Windows.Visibility.Visible;
                    _bezierLineUpperBorderBlack.Visibility = System.Windows.Visibility.Visible;
                }
                if (isShowRight)
                {
                    _bezierLineRightStart.Visibility = System.Windows.Visibility.Visible;
                    _bezierLineRightEnd.Visibility = System.Windows.Visibility.Visible;
                    _bezierLineRightBorderBlack.Visibility = System.Windows.Visibility.Visible;
                }
                if (isShowLower)
                {
                    _bezierLineLowerStart.Visibility = System.Windows.Visibility.Visible;
                    _bezierLineLowerEnd.Visibility = System.Windows.Visibility.Visible;
                    _bezierLineLowerBorderBlack.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                _bezierLineLeftStart.Visibility = System.Windows.Visibility.Hidden;
                _bezierLineLeftEnd.Visibility = System.Windows.Visibility.Hidden;
                _bezierLineLeftBorderBlack.Visibility = System.Windows.Visibility.Hidden;
                _bezierLineRightStart.Visibility = System.Windows.Visibility.Hidden;
                _bezierLineRightEnd.Visibility = System.Windows.Visibility.Hidden;
                _bezierLineRightBorderBlack.Visibility = System.Windows.Visibility.Hidden;
                _bezierLineLowerStart.Visibility = System.Windows.Visibility.Hidden;
                _bezierLineLowerEnd.Visibility = System.Windows.Visibility.Hidden;
                _bezierLineLowerBorderBlack.Visibility = System.Windows.Visibility.Hidden;
                _bezierLineUpperStart.Visibility = System.Windows.Visibility.Hidden;
                _bezierLineUpperEnd.Visibility = System.Windows.Visibility.Hidden;
                _bezierLineUpperBorderBlack.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Single throws when a tag matches no point or more than one, so every one of these eight
        /// "…3" tags must exist exactly once. Left and upper positions are the raw X or Y. Right
        /// and lower positions are distances from the canvas's far edge. For example, with width
        /// 1920 and RightStart3.X 1800.7, 1920 − 1800.7 = 119.3, and the int cast truncates it to
        /// 119.
        /// </summary>
        private void SetEdgeBlendingPos()
        {
            _viewModel.LeftStartPos = (int)_anchorPointList.Single(o => o.Tag.Equals("LeftStart3")).X;
            _viewModel.LeftEndPos = (int)_anchorPointList.Single(o => o.Tag.Equals("LeftEnd3")).X;
            _viewModel.UpperStartPos = (int)_anchorPointList.Single(o => o.Tag.Equals("UpperStart3")).Y;
            _viewModel.UpperEndPos = (int)_anchorPointList.Single(o => o.Tag.Equals("UpperEnd3")).Y;
            _viewModel.RightStartPos = (int)(_zoomCanvas.Width - _anchorPointList.Single(o => o.Tag.Equals("RightStart3")).X);
            _viewModel.RightEndPos = (int)(_zoomCanvas.Width - _anchorPointList.Single(o => o.Tag.Equals("RightEnd3")).X);
            _viewModel.LowerStartPos = (int)(_zoomCanvas.Height - _anchorPointList.Single(o => o.Tag.Equals("LowerStart3")).Y);
            _viewModel.LowerEndPos = (int)(_zoomCanvas.Height - _anchorPointList.Single(o => o.Tag.Equals("LowerEnd3")).Y);

            // These copies read the view model values set just above, so the two blocks must stay
            // in this order. L, T, R and B take the left, upper, right and lower values.
            _ebAdjustData.EbLocationL.Start = _viewModel.LeftStartPos;
            _ebAdjustData.EbLocationL.End = _viewModel.LeftEndPos;
            _ebAdjustData.EbLocationT.Start = _viewModel.UpperStartPos;
            _ebAdjustData.EbLocationT.End = _viewModel.UpperEndPos;
            _ebAdjustData.EbLocationR.Start = _viewModel.RightStartPos;
            _ebAdjustData.EbLocationR.End = _viewModel.RightEndPos;
            _ebAdjustData.EbLocationB.Start = _viewModel.LowerStartPos;
            _ebAdjustData.EbLocationB.End = _viewModel.LowerEndPos;
        }

        /// <summary>
        /// Moves LeftStart1 and LeftStart2 by variation, clamps them between 0 and the matching
        /// LeftEnd point, and returns the shift actually applied to LeftStart1. With isJudg,
        /// variation is first passed through UnLinkMidpointMovedChanged together with isInit, and a
        /// different clamp rule is used.
        /// </summary>
        private double MidpointMovedForLeftStart(double variation, bool isJudg = false, bool isInit = true)
        {
            AnchorPoint leftStart1 = _anchorPointList.Single(o => o.Tag.Equals("LeftStart1"));
            AnchorPoint leftStart2 = _anchorPointList.Single(o => o.Tag.Equals("LeftStart2"));
            AnchorPoint leftStart3 = _anchorPointList.Single(o => o.Tag.Equals("LeftStart3"));
            AnchorPoint leftEnd1 = _anchorPointList.Single(o => o.Tag.Equals("LeftEnd1"));
            AnchorPoint leftEnd2 = _anchorPointList.Single(o => o.Tag.Equals("LeftEnd2"));

            // The original X values let the code measure the real shift after clamping and
            // re-derive one point from the other's clamped shift.
            double originalX1 = leftStart1.X;
            double originalX2 = leftStart2.X;
            if (isJudg)
            {
                variation = UnLinkMidpointMovedChanged(EdgeBlendingFrameType.LeftFrame, variation, isInit);
            }

            leftStart1.X += variation;
            leftStart2.X += variation;
            // Each point is clamped in turn, and the other point is then recomputed from the
            // clamped shift, so both move by the same amount. For example, X1=10, X2=30, variation
            // −15: X1 becomes −5 and is clamped to 0, X2 becomes 30+(0−10)=20, and the method
            // returns −10. The second check runs last, so it wins if both checks apply.
            if (!isJudg)
            {
                if (leftStart1.X <= 0d)
                {
                    leftStart1.X = 0d;
                    leftStart2.X = originalX2 + (leftStart1.X - originalX1);
                }
                else if (leftStart1.X >= leftEnd1.X)
                {
                    leftStart1.X = leftEnd1.X;
                    leftStart2.X = originalX2 + (leftStart1.X - originalX1);
                }

                if (leftStart2.X <= 0d)
                {
                    leftStart2.X = 0d;
                    leftStart1.X = originalX1 + (leftStart2.X - originalX2);
                }
                else if (leftStart2.X >= leftEnd2.X)
                {
                    leftStart2.X = leftEnd2.X;
                    leftStart1.X = originalX1 + (leftStart2.X - originalX2);
                }
            }
            else if (leftStart1.X <= 0d || leftStart2.X <= 0d)
            {
                leftStart1.X = 0d;
                leftStart2.X = 0d;
            }
            else if (leftStart1.X >= leftEnd1.X || leftStart2.X >= leftEnd2.X)
            {
                leftStart1.X = leftEnd1.X;
                leftStart2.X = leftEnd2.X;
            }
            // Move is called only after all clamping, so it sees the final X values.
            leftStart1.Move();
            leftStart2.Move();

            // These are the shifts after clamping. They can differ from variation, and in isJudg
            // mode they can differ from each other.
            double movedX1 = leftStart1.X - originalX1;
            double movedX2 = leftStart2.X - originalX2;
            _bezierLineLeftStart.Point1 = new Point(leftStart1.X, leftStart1.Y);
            _bezierLineLeftStart.Point2 = new Point(leftStart2.X, leftStart2.Y);

            // Each control point follows its anchor by the same shift but is kept within
            // [−_overViewSize, _canvas.Width + _overViewSize]. For example, with _overViewSize
            // 100, BezierPoint1.X −90 and movedX1 −20, the result −110 is set to −100. Only X
            // changes.
            if (_bezierLineLeftStart.BezierPoint1.X + movedX1 < -1d * _overViewSize)
            {
                _bezierLineLeftStart.BezierPoint1 = new Point(-1d * _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
            }
            else if (_bezierLineLeftStart.BezierPoint1.X + movedX1 > _canvas.Width + _overViewSize)
            {
                _bezierLineLeftStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
            }
            else
            {
                _bezierLineLeftStart.BezierPoint1 = new Point(_bezierLineLeftStart.BezierPoint1.X + movedX1, _bezierLineLeftStart.BezierPoint1.Y);
            }

            if (_bezierLineLeftStart.BezierPoint2.X + movedX2 < -1d * _overViewSize)
            {
                _bezierLineLeftStart.BezierPoint2 = new Point(-1d * _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
            }
            else if (_bezierLineLeftStart.BezierPoint2.X + movedX2 > _canvas.Width + _overViewSize)
            {
                _bezierLineLeftStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
            }
            else
            {
                _bezierLineLeftStart.BezierPoint2 = new Point(_bezierLineLeftStart.BezierPoint2.X + movedX2, _bezierLineLeftStart.BezierPoint2.Y);
            }
            // Refresh comes after both endpoints and both control points are updated, so the curve
            // is redrawn once from the final values.
            _bezierLineLeftStart.Refresh();

            // LeftStart3 is not shifted by variation. It is re-placed at the point that
            // GetPoint(false, half the canvas height) returns on the updated curve.
            leftStart3.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2d).X;
            leftStart3.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2d).Y;
            leftStart3.Move();

            // If the selected anchor has a Bezier handle, the handle's X is synced to the clamped
            // control point when the selection is LeftStart1 or LeftStart2. For any other
            // selection the handle stays put, but its connecting line is still redrawn from the
            // handle to the selected anchor.
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                if (_selectedAnchorPoint.Tag.Equals("LeftStart1"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint1.X;
                }
                else if (_selectedAnchorPoint.Tag.Equals("LeftStart2"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint2.X;
                }
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
            // Callers get the clamped shift of LeftStart1, not the requested variation.
            return movedX1;
        }
    }
}
