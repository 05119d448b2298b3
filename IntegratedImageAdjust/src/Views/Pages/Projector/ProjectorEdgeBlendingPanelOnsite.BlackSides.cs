/*
 * Moves the left, upper and right black-border lines of the edge-blending canvas as whole lines,
 * and keeps their Bézier curves, middle anchors and any selected control handle in step. Each
 * method finds its anchors in _anchorPointList by tag and can first pass the requested shift
 * through UnLinkMidpointMovedChanged. It then clamps the shift against the opposite border line
 * and against either the end anchors or the canvas edge, depending on GeometryChecked. Both end
 * anchors move by the same amount, the curve's control points follow within the canvas plus an
 * _overViewSize margin, and the curve is refreshed before the middle anchor is read back from it.
 * The shift actually applied to point 1 is returned.
 */
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Controls;
using System;
using System.Linq;
using System.Windows;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorEdgeBlendingPanelOnsite.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : UiPage
    {
        #region 左右点偏移处理
        /// <summary>
        /// Shifts the left black line horizontally by variation (positive moves right) and returns
        /// the shift actually applied after clamping. It reads and writes the shared anchors,
        /// _bezierLineLeftBorderBlack, _canvas, _overViewSize and the selected-handle fields.
        /// </summary>
        private double MidpointMovedForLeftBorderBlack(double variation, bool isJudg = false, bool isInit = true)
        {
            /* 描点初始化 */
            AnchorPoint leftBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();
            // Each tag lookup uses Single, so it throws InvalidOperationException if no anchor or
            // more than one anchor carries the tag. Every tag used here must therefore appear
            // exactly once in _anchorPointList.
            AnchorPoint leftBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();
            AnchorPoint leftBorderBlack3 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack3")).Single();

            // The right border anchors are only read. They bound how far the left line may travel
            // to the right.
            AnchorPoint rightBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();
            AnchorPoint rightBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();

            // Only leftEnd2 is used. Its X is the left stop when GeometryChecked is set.
            AnchorPoint leftEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            AnchorPoint leftEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();

            AnchorPoint referencePoint = new AnchorPoint();
            AnchorPoint limitPoint = new AnchorPoint();
            double isMoved = 0;
            double isMovedForBlack2 = 0;
            double actualVaiation = 0;
            // These are the X values from before the move. They are the base for the clamp
            // arithmetic and for the deltas computed after the move.
            double blackLeftX1 = leftBorderBlack1.X;
            double blackLeftX2 = leftBorderBlack2.X;
            var blackRightXL = rightBorderBlack1.X;    //右黑边底延长线
            var blackRightXH = rightBorderBlack2.X;    //右黑边顶延长线

            // When isJudg is set, the requested shift is replaced by whatever
            // UnLinkMidpointMovedChanged returns for the left frame, and all later clamps apply to
            // that value.
            if (isJudg)
            {
                //判断黑边不能超过设定值
                variation = UnLinkMidpointMovedChanged(EdgeBlendingFrameType.LeftFrame, variation, isInit);
            }

            // Picks the right point with the smaller X, and point 1 on a tie. For example, with
            // right X values 400 and 420, limitPoint is point 1 at 400.
            if (blackRightXL <= blackRightXH)
                limitPoint = rightBorderBlack1;
            else
                limitPoint = rightBorderBlack2;

            //探索基准点
            if (variation > 0)
            {
                // Moving right, the left point with the larger X reaches the limit first, so it
                // becomes the reference. actualVaiation holds its X from before the move.
                if (blackLeftX1 >= blackLeftX2)
                {
                    referencePoint = leftBorderBlack1;
                    actualVaiation = blackLeftX1;
                }
                else
                {
                    referencePoint = leftBorderBlack2;
                    actualVaiation = blackLeftX2;
                }
            }
            else
            {
                // For a negative or zero shift, the point with the smaller X leads toward the left
                // stop. A zero shift also lands here, but no clamp branch runs for it.
                if (blackLeftX1 >= blackLeftX2)
                {
                    referencePoint = leftBorderBlack2;
                    actualVaiation = blackLeftX2;
                }
                else
                {
                    referencePoint = leftBorderBlack1;
                    actualVaiation = blackLeftX1;
                }
            }


            // For leftward moves, the leading point may not pass the left stop. That stop is
            // leftEnd2 with geometry on, or X = 0 otherwise.
            if (variation < 0)
            {
                if (GeometryChecked)
                {
                    // Example: with the leading X at 50, leftEnd2.X at 20 and a variation of -40,
                    // the sum is 10, which is at or below 20, so the variation becomes 20 - 50 =
                    // -30.
                    if (referencePoint.X + variation <= leftEnd2.X)
                    {
                        variation = leftEnd2.X - actualVaiation;
                    }
                }
                else
                {
                    // Example: with the leading X at 30 and a variation of -50, the sum is -20, so
                    // the variation becomes -30 and the leading point lands on 0.
                    if (referencePoint.X + variation <= 0)
                    {
                        variation = -1 * actualVaiation;
                    }
                }
            }
            else if (variation > 0)
            {
                // The right border is the limit when moving right. limitPoint is whichever right
                // point has the smaller X, so the left line never crosses the nearer end of the
                // right line.
                if (referencePoint.X + variation >= limitPoint.X)
                {
                    // This snaps the leading left point onto limitPoint. For example, with the
                    // leading X at 120, limitPoint at 400 and a variation of 500, the variation
                    // becomes 400 - 120 = 280. If the right line is already left of the leading
                    // point, the result is negative and the line moves back.
                    variation = limitPoint.X - actualVaiation;
                }
            }

            // Both end points receive the same shift, so the line keeps its tilt. Move is called
            // only after the X values are set so that the drawn anchors take the new positions.
            leftBorderBlack1.X += variation;
            leftBorderBlack2.X += variation;
            leftBorderBlack1.Move();
            leftBorderBlack2.Move();

            // The return value is the shift actually applied to point 1, not the requested
            // variation. After clamping it can be smaller in magnitude, zero, or of either sign
            // (see the clamp above), so callers chaining moves must use this value.
            isMoved = leftBorderBlack1.X - blackLeftX1;
            // Point 2's delta drives control point 2, just as isMoved drives control point 1.
            isMovedForBlack2 = leftBorderBlack2.X - blackLeftX2;

            /* 曲线同步 */
            _bezierLineLeftBorderBlack.Point1 = new Point(leftBorderBlack1.X, leftBorderBlack1.Y);
            // The curve's end points are set from the moved anchors before the control points are
            // adjusted, so Refresh sees all four new values together.
            _bezierLineLeftBorderBlack.Point2 = new Point(leftBorderBlack2.X, leftBorderBlack2.Y);

            /* ★★★此处控制控制点不超过描点★★★ */
            if (_bezierLineLeftBorderBlack.BezierPoint1.X + isMoved < _overViewSize * -1)
            {
                // The control point travels with its anchor but stays within [-_overViewSize,
                // _canvas.Width + _overViewSize]. For example, with a width of 800, a margin of
                // 100, a control X of 850 and a shift of 80, the result 930 is cut to 900.
                _bezierLineLeftBorderBlack.BezierPoint1 = new Point(_overViewSize * -1, _bezierLineLeftBorderBlack.BezierPoint1.Y);
            }
            else if ((_bezierLineLeftBorderBlack.BezierPoint1.X + isMoved) > (_canvas.Width + _overViewSize))
            {
                _bezierLineLeftBorderBlack.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftBorderBlack.BezierPoint1.Y);
            }
            else
            {
                // In the normal case the control point moves by exactly the anchor's shift, which
                // keeps the curve's bend unchanged.
                _bezierLineLeftBorderBlack.BezierPoint1 = new Point(_bezierLineLeftBorderBlack.BezierPoint1.X + isMoved, _bezierLineLeftBorderBlack.BezierPoint1.Y);
            }
            // Control point 2 gets the same clamp, but it uses point 2's own delta.
            if (_bezierLineLeftBorderBlack.BezierPoint2.X + isMovedForBlack2 < _overViewSize * -1)
            {
                _bezierLineLeftBorderBlack.BezierPoint2 = new Point(_overViewSize * -1, _bezierLineLeftBorderBlack.BezierPoint2.Y);
            }
            else if ((_bezierLineLeftBorderBlack.BezierPoint2.X + isMovedForBlack2) > (_canvas.Width + _overViewSize))
            {
                _bezierLineLeftBorderBlack.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftBorderBlack.BezierPoint2.Y);
            }
            else
            {
                _bezierLineLeftBorderBlack.BezierPoint2 = new Point(_bezierLineLeftBorderBlack.BezierPoint2.X + isMovedForBlack2, _bezierLineLeftBorderBlack.BezierPoint2.Y);
            }

            // Refresh comes after every point has been set. The GetPoint calls below read the
            // curve that results from it.
            _bezierLineLeftBorderBlack.Refresh();

            /* 驱黑线1中心点 */
            leftBorderBlack3.X = _bezierLineLeftBorderBlack.GetPoint(false, _canvas.Height / 2).X;
            // GetPoint is called a second time with the same arguments, this time for Y. Both
            // calls come after Refresh, so the middle anchor sits on the updated curve at half the
            // canvas height argument.
            leftBorderBlack3.Y = _bezierLineLeftBorderBlack.GetPoint(false, _canvas.Height / 2).Y;
            leftBorderBlack3.Move();

            /* 选中描点 */
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // The handle's X is synced only when the selected anchor is one of this line's end
                // points. The handle line below is rewritten whenever the selected anchor has
                // Bézier editing enabled, whichever line it belongs to.
                if (_selectedAnchorPoint.Tag.Equals("LeftBorderBlack1"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftBorderBlack.BezierPoint1.X;
                }
                else if (_selectedAnchorPoint.Tag.Equals("LeftBorderBlack2"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftBorderBlack.BezierPoint2.X;
                }
                // The handle line runs from the control handle to the selected anchor. Both ends
                // are read after the moves above.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
            // Callers get the clamped shift of point 1, which may differ from the requested
            // variation.
            return isMoved;
        }
        #endregion

        #region 上下点偏移处理
        /// <summary>
        /// This is the vertical counterpart of the left-line method. It shifts the upper black line
        /// by variation (positive moves down, toward the lower line) and returns the shift actually
        /// applied.
        /// </summary>
        private double MidpointMovedForUpperBorderBlack(double variation, bool isJudg = false, bool isInit = true)
        {
            /* 顶部黑边 */
            AnchorPoint upperEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            // Only upperEnd2 is used. Its Y is the upper stop when GeometryChecked is set.
            AnchorPoint upperEnd2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();

            AnchorPoint upperBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();
            AnchorPoint upperBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();
            AnchorPoint upperBorderBlack3 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack3")).Single();

            /* 底部黑边 */
            AnchorPoint lowerBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();
            // The lower border anchors are only read. They bound how far the upper line may travel
            // downward.
            AnchorPoint lowerBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();

            AnchorPoint referencePoint = new AnchorPoint();
            AnchorPoint limitPoint = new AnchorPoint();
            double isMoved = 0;
            double isMovedForBlack2 = 0;
            double actualVaiation = 0;
            // These are the Y values from before the move. They serve as the clamp base and as the
            // reference for the deltas computed after the move.
            double blackUpperY1 = upperBorderBlack1.Y;        //偏移Y值
            double blackUpperY2 = upperBorderBlack2.Y;        //偏移Y值
            var blackLowerYL = lowerBorderBlack1.Y;           //底黑边底延长线
            var blackLowerYH = lowerBorderBlack2.Y;           //底黑边顶延长线

            if (isJudg)
            {
                // This is the same optional pre-adjustment as for the left line, but for the upper
                // frame.
                variation = UnLinkMidpointMovedChanged(EdgeBlendingFrameType.UpperFrame, variation, isInit);
            }

            // Picks the lower point with the smaller Y, and point 1 on a tie. That point is the
            // nearer end of the lower line for a downward move.
            if (blackLowerYL <= blackLowerYH)
                limitPoint = lowerBorderBlack1;
            else
                limitPoint = lowerBorderBlack2;

            //探索基准点
            if (variation > 0)
            {
                // Moving down, the upper point with the larger Y reaches the lower line first, so
                // it becomes the reference.
                if (blackUpperY1 >= blackUpperY2)
                {
                    referencePoint = upperBorderBlack1;
                    actualVaiation = blackUpperY1;
                }
                else
                {
                    referencePoint = upperBorderBlack2;
                    actualVaiation = blackUpperY2;
                }
            }
            else
            {
                // For a negative or zero shift, the point with the smaller Y is nearest the top
                // stop.
                if (blackUpperY1 >= blackUpperY2)
                {
                    referencePoint = upperBorderBlack2;
                    actualVaiation = blackUpperY2;
                }
                else
                {
                    referencePoint = upperBorderBlack1;
                    actualVaiation = blackUpperY1;
                }
            }



            if (variation < 0)
            {
                if (GeometryChecked)
                {
                    // Example: with the leading Y at 40, upperEnd2.Y at 10 and a variation of -35,
                    // the sum is 5, which is at or below 10, so the variation becomes 10 - 40 =
                    // -30.
                    if (referencePoint.Y + variation <= upperEnd2.Y)
                    {
                        variation = upperEnd2.Y - actualVaiation;
                    }
                }
                else
                {
                    // Without geometry the stop is Y = 0. For a leading Y of 25 and a variation of
                    // -40, the variation becomes -25.
                    if (referencePoint.Y + variation <= 0)
                    {
                        variation = -1 * actualVaiation;
                    }
                }
            }
            else if (variation > 0)
            {
                // Example: with the leading Y at 100, limitPoint.Y at 300 and a variation of 250,
                // the sum 350 is at or above 300, so the variation becomes 200. If the lower line
                // is already above the leading point, the result is negative.
                if (referencePoint.Y + variation >= limitPoint.Y)
                {
                    variation = limitPoint.Y - actualVaiation;
                }
            }

            // Both points shift by the same amount, which keeps the line's slope unchanged.
            upperBorderBlack1.Y += variation;
            upperBorderBlack2.Y += variation;
            upperBorderBlack1.Move();
            upperBorderBlack2.Move();

            // The returned value and the control-point shifts use these deltas rather than the
            // variation argument.
            isMoved = upperBorderBlack1.Y - blackUpperY1;
            isMovedForBlack2 = upperBorderBlack2.Y - blackUpperY2;

            /* 曲线同步 */
            _bezierLineUpperBorderBlack.Point1 = new Point(upperBorderBlack1.X, upperBorderBlack1.Y);
            // The curve's end points are updated before its control points.
            _bezierLineUpperBorderBlack.Point2 = new Point(upperBorderBlack2.X, upperBorderBlack2.Y);
            /* ★★★此处控制控制点不超过描点★★★ */
            if (_bezierLineUpperBorderBlack.BezierPoint1.Y + isMoved < _overViewSize * -1)
            {
                // Control points are clamped vertically to [-_overViewSize, _canvas.Height +
                // _overViewSize], and only their Y changes.
                _bezierLineUpperBorderBlack.BezierPoint1 = new Point(_bezierLineUpperBorderBlack.BezierPoint1.X, _overViewSize * -1);
            }
            else if ((_bezierLineUpperBorderBlack.BezierPoint1.Y + isMoved) > (_canvas.Height + _overViewSize))
            {
                _bezierLineUpperBorderBlack.BezierPoint1 = new Point(_bezierLineUpperBorderBlack.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                // In the normal case the control point follows the anchor's vertical shift
                // exactly.
                _bezierLineUpperBorderBlack.BezierPoint1 = new Point(_bezierLineUpperBorderBlack.BezierPoint1.X, _bezierLineUpperBorderBlack.BezierPoint1.Y + isMoved);
            }
            if (_bezierLineUpperBorderBlack.BezierPoint2.Y + isMovedForBlack2 < _overViewSize * -1)
            {
                // Control point 2 gets the same vertical clamp, driven by point 2's delta.
                _bezierLineUpperBorderBlack.BezierPoint2 = new Point(_bezierLineUpperBorderBlack.BezierPoint2.X, _overViewSize * -1);
            }
            else if ((_bezierLineUpperBorderBlack.BezierPoint2.Y + isMovedForBlack2) > (_canvas.Height + _overViewSize))
            {
                _bezierLineUpperBorderBlack.BezierPoint2 = new Point(_bezierLineUpperBorderBlack.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineUpperBorderBlack.BezierPoint2 = new Point(_bezierLineUpperBorderBlack.BezierPoint2.X, _bezierLineUpperBorderBlack.BezierPoint2.Y + isMovedForBlack2);
            }

            // Refresh must run before GetPoint so that the middle anchor reads the updated curve.
            _bezierLineUpperBorderBlack.Refresh();

            /* 上驱黑线1中心点 */
            upperBorderBlack3.X = _bezierLineUpperBorderBlack.GetPoint(true, _canvas.Width / 2).X;
            // This differs from the side lines: GetPoint receives true and half the canvas width
            // here, where the side lines pass false and half the height.
            upperBorderBlack3.Y = _bezierLineUpperBorderBlack.GetPoint(true, _canvas.Width / 2).Y;
            upperBorderBlack3.Move();

            /* 选中描点 */
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // Only the handle's Y is synced here, because this line moves vertically.
                if (_selectedAnchorPoint.Tag.Equals("UpperBorderBlack1"))
                {
                    _selectedBezierPoint.Y = _bezierLineUpperBorderBlack.BezierPoint1.Y;
                }
                else if (_selectedAnchorPoint.Tag.Equals("UpperBorderBlack2"))
                {
                    _selectedBezierPoint.Y = _bezierLineUpperBorderBlack.BezierPoint2.Y;
                }
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                // Move redraws the handle after its coordinates and the handle line have been
                // updated.
                _selectedBezierPoint.Move();
            }
            // This is the clamped vertical shift of point 1.
            return isMoved;
        }
        #endregion

        #region 左右点偏移处理
        /// <summary>
        /// This mirrors the left-line method for the right black line. A positive variation moves
        /// it right, toward the canvas edge or rightEnd2, and a negative one moves it left, toward
        /// the left line. It returns the shift applied to point 1.
        /// </summary>
        private double MidpointMovedForRightBorderBlack(double variation, bool isJudg = false, bool isInit = true)
        {
            /* 描点初始化 */
            AnchorPoint rightEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            // Only rightEnd2 is used. Its X is the right stop when GeometryChecked is set.
            AnchorPoint rightEnd2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();

            AnchorPoint rightBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();
            AnchorPoint rightBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();
            AnchorPoint rightBorderBlack3 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack3")).Single();

            // The left border anchors are only read. They bound leftward travel.
            AnchorPoint leftBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();
            AnchorPoint leftBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();

            AnchorPoint referencePoint = new AnchorPoint();
            AnchorPoint limitPoint = new AnchorPoint();
            double isMoved = 0;
            double isMovedForBlack2 = 0;
            double actualVaiation = 0;
            // These are the X values from before the move, used for the clamp arithmetic and the
            // deltas.
            double blackRightX1 = rightBorderBlack1.X;
            double blackRightX2 = rightBorderBlack2.X;
            var blackLeftXL = leftBorderBlack1.X;    //左黑边底延长线
            var blackLeftXH = leftBorderBlack2.X;    //左黑边顶延长线

            if (isJudg)
            {
                // This is the same optional pre-adjustment, for the right frame.
                variation = UnLinkMidpointMovedChanged(EdgeBlendingFrameType.RightFrame, variation, isInit);
            }

            // Picks the left point with the larger X, and point 2 on a tie. For example, with left
            // X values 300 and 280, limitPoint is point 1 at 300.
            if (blackLeftXL <= blackLeftXH)
                limitPoint = leftBorderBlack2;
            else
                limitPoint = leftBorderBlack1;

            //探索基准点
            if (variation > 0)
            {
                // Moving right, the right point with the larger X reaches the right stop first.
                if (blackRightX1 >= blackRightX2)
                {
                    referencePoint = rightBorderBlack1;
                    actualVaiation = blackRightX1;
                }
                else
                {
                    referencePoint = rightBorderBlack2;
                    actualVaiation = blackRightX2;
                }
            }
            else
            {
                // For a negative or zero shift, the right point with the smaller X is nearest the
                // left line.
                if (blackRightX1 >= blackRightX2)
                {
                    referencePoint = rightBorderBlack2;
                    actualVaiation = blackRightX2;
                }
                else
                {
                    referencePoint = rightBorderBlack1;
                    actualVaiation = blackRightX1;
                }
            }


            if (variation < 0)
            {
                // Moving left, the trailing right point stops at the left border. For example,
                // with the trailing X at 500, limitPoint at 300 and a variation of -300, the
                // variation becomes 300 - 500 = -200.
                if (referencePoint.X + variation <= limitPoint.X)
                {
                    variation = limitPoint.X - actualVaiation;
                }
            }
            else if (variation > 0)
            {
                // For rightward moves the stop is rightEnd2 with geometry on, or the canvas width
                // otherwise.
                if (GeometryChecked)
                {
                    // Example: with the leading X at 700, rightEnd2.X at 760 and a variation of
                    // 100, the sum 800 is at or above 760, so the variation becomes 60.
                    if (referencePoint.X + variation >= rightEnd2.X)
                    {
                        variation = rightEnd2.X - actualVaiation;
                    }
                }
                else
                {
                    // Example: with a width of 800, a leading X of 780 and a variation of 50, the
                    // variation becomes 20 and the leading point lands on the canvas edge.
                    if (referencePoint.X + variation >= _canvas.Width)
                    {
                        variation = _canvas.Width - actualVaiation;
                    }
                }
                
            }

            // Both points move by the same amount and are redrawn after their X values are set.
            rightBorderBlack1.X += variation;
            rightBorderBlack2.X += variation;
            rightBorderBlack1.Move();
            rightBorderBlack2.Move();

            // These actual deltas drive the control points and the return value.
            isMoved = rightBorderBlack1.X - blackRightX1;
            isMovedForBlack2 = rightBorderBlack2.X - blackRightX2;

            /* 曲线同步 */
            _bezierLineRightBorderBlack.Point1 = new Point(rightBorderBlack1.X, rightBorderBlack1.Y);
            _bezierLineRightBorderBlack.Point2 = new Point(rightBorderBlack2.X, rightBorderBlack2.Y);

            /* ★★★此处控制控制点不超过描点★★★ */
            if (_bezierLineRightBorderBlack.BezierPoint1.X + isMoved < _overViewSize * -1)
            {
                // Control points follow the anchors but are clamped horizontally to
                // [-_overViewSize, _canvas.Width + _overViewSize].
                _bezierLineRightBorderBlack.BezierPoint1 = new Point(_overViewSize * -1, _bezierLineRightBorderBlack.BezierPoint1.Y);
            }
            else if ((_bezierLineRightBorderBlack.BezierPoint1.X + isMoved) > (_canvas.Width + _overViewSize))
            {
                _bezierLineRightBorderBlack.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightBorderBlack.BezierPoint1.Y);
            }
            else
            {
                _bezierLineRightBorderBlack.BezierPoint1 = new Point(_bezierLineRightBorderBlack.BezierPoint1.X + isMoved, _bezierLineRightBorderBlack.BezierPoint1.Y);
            }
            if (_bezierLineRightBorderBlack.BezierPoint2.X + isMovedForBlack2 < _overViewSize * -1)
            {
                _bezierLineRightBorderBlack.BezierPoint2 = new Point(_overViewSize * -1, _bezierLineRightBorderBlack.BezierPoint2.Y);
            }
            else if ((_bezierLineRightBorderBlack.BezierPoint2.X + isMovedForBlack2) > (_canvas.Width + _overViewSize))
            {
                _bezierLineRightBorderBlack.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightBorderBlack.BezierPoint2.Y);
            }
            else
            {
                // Control point 2 moves by point 2's own delta when it stays within the clamp
                // range.
                _bezierLineRightBorderBlack.BezierPoint2 = new Point(_bezierLineRightBorderBlack.BezierPoint2.X + isMovedForBlack2, _bezierLineRightBorderBlack.BezierPoint2.Y);
            }

            // The curve is refreshed only after all four points are final.
            _bezierLineRightBorderBlack.Refresh();

            /* 驱黑线1中心点 */
            rightBorderBlack3.X = _bezierLineRightBorderBlack.GetPoint(false, _canvas.Height / 2).X;
            // The middle anchor is read from the refreshed curve with the same arguments as for
            // the left line.
            rightBorderBlack3.Y = _bezierLineRightBorderBlack.GetPoint(false, _canvas.Height / 2).Y;
            rightBorderBlack3.Move();

            /* 选中描点 */
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // The handle's X is synced only when the selection is one of this line's end
                // points. The handle line is rewritten in either case.
                if (_selectedAnchorPoint.Tag.Equals("RightBorderBlack1"))
                {
                    _selectedBezierPoint.X = _bezierLineRightBorderBlack.BezierPoint1.X;
                }
                else if (_selectedAnchorPoint.Tag.Equals("RightBorderBlack2"))
                {
                    _selectedBezierPoint.X = _bezierLineRightBorderBlack.BezierPoint2.X;
                }
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
            // This is the clamped shift of point 1, which may be smaller than requested, zero, or
            // of opposite sign.
            return isMoved;
        }
        #endregion
    }
}
