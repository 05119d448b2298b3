/*
 * Moves individual black-border anchor points on the edge-blending canvas and keeps their Bezier
 * border lines, midpoint markers and the visible Bezier handle in step. Each method finds its
 * anchors in _anchorPointList by Tag and shifts one anchor, or both lower anchors together. It
 * clamps the move between a fixed end or canvas limit and the nearest anchor of the opposite
 * border, then shifts the matching control point by the same applied distance, within the canvas
 * widened by _overViewSize on each side. After the line is refreshed, the border's third anchor is
 * placed back onto the curve at the canvas centre. Each method returns the distance actually
 * moved, which can be smaller than the requested variation.
 */
using LorviZa.Common;
using LorviZa.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LorviZa.Common.CommonEnum;
using Wpf.Ui.Controls;
using LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorEdgeBlendingPanelOnsite.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : UiPage
    {
        /// <summary>
        /// Turns the move point for anchor point.
        /// </summary>
        /// <param name="variation">The variation.</param>
        /// <param name="isJudg">if set to <c>true</c> [is judg].</param>
        /// <param name="isInit">if set to <c>true</c> [is init].</param>
        /// <returns>System.Double.</returns>
        private double MidpointMovedForLowerBorderBlack(double variation, bool isJudg = false, bool isInit = true)
        {
            // Single() throws if no anchor or more than one anchor carries the tag, so the list
            // must hold exactly one point per tag used here.
            var pointLowerEnd1 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LowerEnd1.ToString())).Single();
            var pointLowerEnd2 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LowerEnd2.ToString())).Single();
            var pointLowerBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LowerBorderBlack1.ToString())).Single();
            var pointLowerBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LowerBorderBlack2.ToString())).Single();
            var pointLowerBorderBlack3 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LowerBorderBlack3.ToString())).Single();
            // The two upper anchors are only read here, to bound how far up the lower border may
            // travel.
            var pointUpperBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.UpperBorderBlack1.ToString())).Single();
            var pointUpperBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.UpperBorderBlack2.ToString())).Single();
            var point = new AnchorPoint();
            var pointFinalized = new AnchorPoint();
            var varMove = 0.0;
            var varAnchor = 0.0;
            var varAnchorNeighborhood = 0.0;

            // Both start positions are captured before anything moves, so the applied shifts can
            // be measured afterwards and used as the clamp reference.
            var baseYAnchorNeighborhood = pointLowerBorderBlack2.Y;
            var baseY = pointLowerBorderBlack1.Y;

            // When isJudg is set, the requested variation is replaced by the value
            // UnLinkMidpointMovedChanged returns for the lower frame, before any clamping below.
            if (isJudg)
            {
                //By operating pointLowerBorderBlack3 and setting variation at +-, operate by [isJudg == true].
                variation = UnLinkMidpointMovedChanged(EdgeBlendingFrameType.LowerFrame, variation, isInit);
            }

            // pointFinalized becomes the upper anchor with the larger Y, the lower of the two on
            // screen since Y grows downward; a tie picks UpperBorderBlack1. It is the ceiling the
            // lower border cannot pass.
            if (pointUpperBorderBlack2.Y <= pointUpperBorderBlack1.Y)
            {
                pointFinalized = pointUpperBorderBlack1;
            }
            else
            {
                pointFinalized = pointUpperBorderBlack2;
            }

            // The leading anchor is the one that would hit a limit first: for a downward move
            // (positive variation) the lower-lying anchor, otherwise the higher-lying one.
            // varAnchor holds that anchor's starting Y.
            if (variation > 0.0)
            {
                // On equal Y, a downward move leads with LowerBorderBlack1, while a zero or upward
                // move leads with LowerBorderBlack2.
                if (pointLowerBorderBlack1.Y >= pointLowerBorderBlack2.Y)
                {
                    point = pointLowerBorderBlack1;
                    varAnchor = baseY;
                }
                else
                {
                    point = pointLowerBorderBlack2;
                    varAnchor = baseYAnchorNeighborhood;
                }
            }
            else
            {
                if (pointLowerBorderBlack1.Y >= pointLowerBorderBlack2.Y)
                {
                    point = pointLowerBorderBlack2;
                    varAnchor = baseYAnchorNeighborhood;
                }
                else
                {
                    point = pointLowerBorderBlack1;
                    varAnchor = baseY;
                }
            }

            //Limit operation range (Point).
            if (variation < 0.0)
            {
                // Because point has not moved yet, point.Y equals varAnchor, so this rewrites
                // variation to land the leading anchor exactly on the ceiling. Example: leading Y
                // 300, ceiling 200, variation -150 gives 150, which is at or above 200, so
                // variation becomes 200 - 300 = -100.
                if (point.Y + variation <= pointFinalized.Y)
                {
                    variation = pointFinalized.Y - varAnchor;
                }
            }
            else if (variation > 0.0)
            {
                // Downward moves are bounded by the canvas bottom while GeometryChecked is false,
                // and by LowerEnd2 once it is true.
                if (!GeometryChecked)
                {
                    if (point.Y + variation >= _canvas.Height)
                    {
                        // Example: canvas height 1080, leading Y 1000, variation 100 reaches 1100,
                        // so variation becomes 80 and the anchor stops at 1080.
                        variation = _canvas.Height - varAnchor;
                    }
                }
                else
                {
                    if (point.Y + variation >= pointLowerEnd2.Y)
                    {
                        variation = pointLowerEnd2.Y - varAnchor;
                    }
                }
            }

            // Both anchors shift by the same clamped amount, so the lower border moves as a rigid
            // pair and keeps the gap between its ends; the trailing anchor stays inside the limit
            // the leading one was checked against.
            pointLowerBorderBlack1.Y += variation;
            pointLowerBorderBlack2.Y += variation;

            //Move points.
            pointLowerBorderBlack1.Move();
            pointLowerBorderBlack2.Move();

            //"Move distance of point"​​- Center point of "CenterPoint.ArrangeContent".
            varMove = (pointLowerBorderBlack1.Y - baseY);
            // Both deltas equal the clamped variation apart from floating-point rounding; each is
            // applied to its own control point below.
            varAnchorNeighborhood = (pointLowerBorderBlack2.Y - baseYAnchorNeighborhood);

            // The curve end points follow the moved anchors before the control points are shifted.
            _bezierLineLowerBorderBlack.Point1 = new Point(pointLowerBorderBlack1.X, pointLowerBorderBlack1.Y);
            _bezierLineLowerBorderBlack.Point2 = new Point(pointLowerBorderBlack2.X, pointLowerBorderBlack2.Y);

            // The control point shifts by its anchor's delta so the curve keeps its shape, but
            // stays within the canvas height widened by _overViewSize above and below. Example:
            // _overViewSize 100, height 1080, control Y 1150 plus delta 50 gives 1200, so it is
            // set to 1180.
            if (_bezierLineLowerBorderBlack.BezierPoint1.Y + varMove < (_overViewSize * -1.0))
            {
                _bezierLineLowerBorderBlack.BezierPoint1 = new Point(_bezierLineLowerBorderBlack.BezierPoint1.X, (_overViewSize * -1.0));
            }
            else if (_bezierLineLowerBorderBlack.BezierPoint1.Y + varMove > (_canvas.Height + _overViewSize))
            {
                _bezierLineLowerBorderBlack.BezierPoint1 = new Point(_bezierLineLowerBorderBlack.BezierPoint1.X, (_canvas.Height + _overViewSize));
            }
            else
            {
                _bezierLineLowerBorderBlack.BezierPoint1 = new Point(_bezierLineLowerBorderBlack.BezierPoint1.X, _bezierLineLowerBorderBlack.BezierPoint1.Y + varMove);
            }

            // The second control point follows LowerBorderBlack2 under the same vertical bounds.
            if (_bezierLineLowerBorderBlack.BezierPoint2.Y + varAnchorNeighborhood < (_overViewSize * -1.0))
            {
                _bezierLineLowerBorderBlack.BezierPoint2 = new Point(_bezierLineLowerBorderBlack.BezierPoint2.X, (_overViewSize * -1.0));
            }
            else if (_bezierLineLowerBorderBlack.BezierPoint2.Y + varAnchorNeighborhood > (_canvas.Height + _overViewSize))
            {
                _bezierLineLowerBorderBlack.BezierPoint2 = new Point(_bezierLineLowerBorderBlack.BezierPoint2.X, (_canvas.Height + _overViewSize));
            }
            else
            {
                _bezierLineLowerBorderBlack.BezierPoint2 = new Point(_bezierLineLowerBorderBlack.BezierPoint2.X, _bezierLineLowerBorderBlack.BezierPoint2.Y + varAnchorNeighborhood);
            }

            //Refresh lines.
            _bezierLineLowerBorderBlack.Refresh();

            //Refresh Tag shape.
            pointLowerBorderBlack3.X = _bezierLineLowerBorderBlack.GetPoint(isHor: true, _canvas.Width / 2.0).X;
            // The third anchor is placed at the point the refreshed curve returns for half the
            // canvas width, so Refresh must run first; GetPoint is called once for X and once for
            // Y.
            pointLowerBorderBlack3.Y = _bezierLineLowerBorderBlack.GetPoint(isHor: true, _canvas.Width / 2.0).Y;
            pointLowerBorderBlack3.Move();

            // When the selected anchor shows a Bezier handle, its Y is copied from the control
            // point belonging to LowerBorderBlack1 or LowerBorderBlack2 so the handle stays
            // attached after the shift; any other selected anchor keeps its handle position.
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                if (_selectedAnchorPoint.Tag.Equals(SinglePointList.LowerBorderBlack1.ToString()))
                {
                    _selectedBezierPoint.Y = _bezierLineLowerBorderBlack.BezierPoint1.Y;
                }
                else if (_selectedAnchorPoint.Tag.Equals(SinglePointList.LowerBorderBlack2.ToString()))
                {
                    _selectedBezierPoint.Y = _bezierLineLowerBorderBlack.BezierPoint2.Y;
                }

                //Refresh "BezierPoint" and "SelectedBezierLine"
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                // The guide line is redrawn from the handle to the selected anchor, whichever
                // anchor that is.
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }

            // Returns the applied shift of LowerBorderBlack1, which is zero when variation is zero
            // or when the leading anchor already sits on its limit.
            return varMove;
        }

        /// <summary>
        /// Turns the move point for anchor point.
        /// </summary>
        /// <param name="variation">The variation.</param>
        /// <param name="isJudg">if set to <c>true</c> [is judg].</param>
        /// <returns>System.Double.</returns>
        private double MidpointMovedForLeftStartBorderBlack(double variation, bool isJudg = false)
        {
            // The left border's first anchor moves horizontally; the two right anchors supply its
            // right-hand limit.
            var pointLeftEnd1 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LeftEnd1.ToString())).Single();
            var pointLeftBorderBlack3 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LeftBorderBlack3.ToString())).Single();
            var pointLeftBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LeftBorderBlack1.ToString())).Single();
            var pointRightBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.RightBorderBlack1.ToString())).Single();
            var pointRightBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.RightBorderBlack2.ToString())).Single();
            var varPoint = new AnchorPoint();
            // varPoint is the right anchor lying further left (smaller X), RightBorderBlack2 on a
            // tie, so the left anchor cannot cross either right anchor.
            if (pointRightBorderBlack1.X < pointRightBorderBlack2.X)
            {
                varPoint = pointRightBorderBlack1;
            }
            else
            {
                varPoint = pointRightBorderBlack2;
            }
            var varMove = 0.0;
            // The start X is kept so the real displacement can be computed after clamping.
            var varBaseX = pointLeftBorderBlack1.X;

            // Here the anchor is moved first and its resulting X is clamped, instead of the
            // variation being adjusted beforehand.
            pointLeftBorderBlack1.X += variation;

            // Without isJudg the left limit is LeftEnd1; with isJudg it is the canvas edge at 0.
            // The left limit is tested first, so it wins if the two limits cross.
            if (isJudg == false)
            {
                //Limit operation range (Point).
                if (pointLeftBorderBlack1.X <= pointLeftEnd1.X)
                {
                    // Example: X 100, LeftEnd1 at 50, variation -80 gives 20, which is clamped to
                    // 50, so the method reports a move of -50.
                    pointLeftBorderBlack1.X = pointLeftEnd1.X;
                }
                else if (pointLeftBorderBlack1.X >= varPoint.X)
                {
                    pointLeftBorderBlack1.X = varPoint.X;
                }
            }
            else
            {
                //Limit operation range (Point).
                if (pointLeftBorderBlack1.X <= 0.0)
                {
                    pointLeftBorderBlack1.X = 0.0;
                }
                else if (pointLeftBorderBlack1.X >= varPoint.X)
                {
                    pointLeftBorderBlack1.X = varPoint.X;
                }
            }

            //Move points.
            pointLeftBorderBlack1.Move();

            //"Move distance of point"​​- Center point of "CenterPoint.ArrangeContent".
            varMove = (pointLeftBorderBlack1.X - varBaseX);

            // Only Point1 of the left border curve changes; Point2 belongs to LeftBorderBlack2.
            _bezierLineLeftBorderBlack.Point1 = new Point(pointLeftBorderBlack1.X, pointLeftBorderBlack1.Y);

            // BezierPoint1 shifts horizontally by the applied delta and is bounded by the canvas
            // width widened by _overViewSize on both sides.
            if (_bezierLineLeftBorderBlack.BezierPoint1.X + varMove < (_overViewSize * -1.0))
            {
                _bezierLineLeftBorderBlack.BezierPoint1 = new Point((_overViewSize * -1.0), _bezierLineLeftBorderBlack.BezierPoint1.Y);
            }
            else if (_bezierLineLeftBorderBlack.BezierPoint1.X + varMove > (_canvas.Width + _overViewSize))
            {
                _bezierLineLeftBorderBlack.BezierPoint1 = new Point((_canvas.Width + _overViewSize), _bezierLineLeftBorderBlack.BezierPoint1.Y);
            }
            else
            {
                _bezierLineLeftBorderBlack.BezierPoint1 = new Point(_bezierLineLeftBorderBlack.BezierPoint1.X + varMove, _bezierLineLeftBorderBlack.BezierPoint1.Y);
            }

            //Refresh lines.
            _bezierLineLeftBorderBlack.Refresh();

            //Refresh Tag shape.
            pointLeftBorderBlack3.X = _bezierLineLeftBorderBlack.GetPoint(isHor: false, _canvas.Height / 2.0).X;
            // The third left anchor lands on the refreshed curve at half the canvas height,
            // queried with isHor false.
            pointLeftBorderBlack3.Y = _bezierLineLeftBorderBlack.GetPoint(isHor: false, _canvas.Height / 2.0).Y;
            pointLeftBorderBlack3.Move();

            // The handle is updated when the moved anchor itself has Bezier editing enabled,
            // whichever anchor is selected; only the handle's X follows the control point, its Y
            // is left as it was.
            if (pointLeftBorderBlack1.IsEnableBezier)
            {
                //Refresh "BezierPoint" and "SelectedBezierLine"
                _selectedBezierPoint.X = _bezierLineLeftBorderBlack.BezierPoint1.X;
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = pointLeftBorderBlack1.X;
                _selectedBezierLine.Y2 = pointLeftBorderBlack1.Y;
                _selectedBezierPoint.Move();
            }

            // Returns the clamped displacement, such as -50 in the example above.
            return varMove;
        }

        /// <summary>
        /// Turns the move point for anchor point.
        /// </summary>
        /// <param name="variation">The variation.</param>
        /// <param name="isJudg">if set to <c>true</c> [is judg].</param>
        /// <returns>System.Double.</returns>
        private double MidpointMovedForLeftEndBorderBlack(double variation, bool isJudg = false)
        {
            // Works like MidpointMovedForLeftStartBorderBlack but for the second left anchor,
            // bounded by LeftEnd2, and edits Point2 and BezierPoint2 of the same curve.
            var pointLeftEnd2 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LeftEnd2.ToString())).Single();
            var pointLeftBorderBlack3 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LeftBorderBlack3.ToString())).Single();
            var pointLeftBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LeftBorderBlack2.ToString())).Single();
            var pointRightBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.RightBorderBlack1.ToString())).Single();
            var pointRightBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.RightBorderBlack2.ToString())).Single();
            var varPoint = new AnchorPoint();
            // The leftmost right anchor, RightBorderBlack2 on a tie, is again the right-hand
            // limit.
            if (pointRightBorderBlack1.X < pointRightBorderBlack2.X)
            {
                varPoint = pointRightBorderBlack1;
            }
            else
            {
                varPoint = pointRightBorderBlack2;
            }
            var varMove = 0.0;
            var varBaseX = pointLeftBorderBlack2.X;

            pointLeftBorderBlack2.X += variation;

            // Same bounds as the first left anchor: LeftEnd2 or 0 on the left, varPoint on the
            // right, with the left test first.
            if (isJudg == false)
            {
                //Limit operation range (Point).
                if (pointLeftBorderBlack2.X <= pointLeftEnd2.X)
                {
                    pointLeftBorderBlack2.X = pointLeftEnd2.X;
                }
                else if (pointLeftBorderBlack2.X >= varPoint.X)
                {
                    pointLeftBorderBlack2.X = varPoint.X;
                }
            }
            else
            {
                //Limit operation range (Point).
                if (pointLeftBorderBlack2.X <= 0.0)
                {
                    pointLeftBorderBlack2.X = 0.0;
                }
                else if (pointLeftBorderBlack2.X >= varPoint.X)
                {
                    pointLeftBorderBlack2.X = varPoint.X;
                }
            }

            //Move points.
            pointLeftBorderBlack2.Move();

            //"Move distance of point"​​- Center point of "CenterPoint.ArrangeContent".
            varMove = (pointLeftBorderBlack2.X - varBaseX);

            // Writing only Point2 leaves the curve's first end where the left-start method last
            // put it.
            _bezierLineLeftBorderBlack.Point2 = new Point(pointLeftBorderBlack2.X, pointLeftBorderBlack2.Y);

            // The second control point follows with the same horizontal bounds widened by
            // _overViewSize.
            if (_bezierLineLeftBorderBlack.BezierPoint2.X + varMove < (_overViewSize * -1.0))
            {
                _bezierLineLeftBorderBlack.BezierPoint2 = new Point((_overViewSize * -1.0), _bezierLineLeftBorderBlack.BezierPoint2.Y);
            }
            else if (_bezierLineLeftBorderBlack.BezierPoint2.X + varMove > (_canvas.Width + _overViewSize))
            {
                _bezierLineLeftBorderBlack.BezierPoint2 = new Point((_canvas.Width + _overViewSize), _bezierLineLeftBorderBlack.BezierPoint2.Y);
            }
            else
            {
                _bezierLineLeftBorderBlack.BezierPoint2 = new Point(_bezierLineLeftBorderBlack.BezierPoint2.X + varMove, _bezierLineLeftBorderBlack.BezierPoint2.Y);
            }

            //Refresh lines.
            _bezierLineLeftBorderBlack.Refresh();

            //Refresh Tag shape.
            pointLeftBorderBlack3.X = _bezierLineLeftBorderBlack.GetPoint(isHor: false, _canvas.Height / 2.0).X;
            // The midpoint is recomputed from the whole curve, so moving either end shifts
            // LeftBorderBlack3.
            pointLeftBorderBlack3.Y = _bezierLineLeftBorderBlack.GetPoint(isHor: false, _canvas.Height / 2.0).Y;
            pointLeftBorderBlack3.Move();

            // Only the handle's X is synced, and only when LeftBorderBlack2 has Bezier editing
            // enabled.
            if (pointLeftBorderBlack2.IsEnableBezier)
            {
                //Refresh "BezierPoint" and "SelectedBezierLine"
                _selectedBezierPoint.X = _bezierLineLeftBorderBlack.BezierPoint2.X;
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = pointLeftBorderBlack2.X;
                _selectedBezierLine.Y2 = pointLeftBorderBlack2.Y;
                _selectedBezierPoint.Move();
            }

            // Returns the displacement after clamping, zero if the anchor was already at a limit
            // in the requested direction.
            return varMove;
        }

        /// <summary>
        /// Turns the move point for anchor point.
        /// </summary>
        /// <param name="variation">The variation.</param>
        /// <param name="isJudg">if set to <c>true</c> [is judg].</param>
        /// <returns>System.Double.</returns>
        private double MidpointMovedForUpperStartBorderBlack(double variation, bool isJudg = false)
        {
            // Vertical counterpart of the left-start method: UpperBorderBlack1 moves along Y
            // between a top limit and the higher of the two lower anchors.
            var pointUpperEnd1 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.UpperEnd1.ToString())).Single();
            var pointUpperBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.UpperBorderBlack1.ToString())).Single();
            var pointUpperBorderBlack3 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.UpperBorderBlack3.ToString())).Single();
            var pointLowerBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LowerBorderBlack1.ToString())).Single();
            var pointLowerBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals(SinglePointList.LowerBorderBlack2.ToString())).Single();
            var varPoint = new AnchorPoint();
            // varPoint is the lower anchor with the smaller Y, LowerBorderBlack2 on a tie, which
            // keeps the upper border from passing below the lower one, mirroring the ceiling used
            // for the lower border.
            if (pointLowerBorderBlack1.Y < pointLowerBorderBlack2.Y)
            {
                varPoint = pointLowerBorderBlack1;
            }
            else
            {
                varPoint = pointLowerBorderBlack2;
            }
            var varMove = 0.0;
            var varBaseY = pointUpperBorderBlack1.Y;

            pointUpperBorderBlack1.Y += variation;

            // Without isJudg the top limit is UpperEnd1; with isJudg it is the canvas top at 0.
            // The top test runs first.
            if (isJudg == false)
            {
                //Limit operation range (Point).
                if (pointUpperBorderBlack1.Y <= pointUpperEnd1.Y)
                {
                    // Example: Y 40, UpperEnd1 at 30, variation -20 gives 20, clamped to 30, so
                    // the reported move is -10.
                    pointUpperBorderBlack1.Y = pointUpperEnd1.Y;
                }
                else if (pointUpperBorderBlack1.Y >= varPoint.Y)
                {
                    pointUpperBorderBlack1.Y = varPoint.Y;
                }
            }
            else
            {
                //Limit operation range (Point).
                if (pointUpperBorderBlack1.Y <= 0.0)
                {
                    pointUpperBorderBlack1.Y = 0.0;
                }
                else if (pointUpperBorderBlack1.Y >= varPoint.Y)
                {
                    pointUpperBorderBlack1.Y = varPoint.Y;
                }
            }

            //Move points.
            pointUpperBorderBlack1.Move();

            //"Move distance of point"​​- Center point of "CenterPoint.ArrangeContent".
            varMove = (pointUpperBorderBlack1.Y - varBaseY);

            // Only Point1 of the upper curve changes; its second end is left untouched.
            _bezierLineUpperBorderBlack.Point1 = new Point(pointUpperBorderBlack1.X, pointUpperBorderBlack1.Y);

            // BezierPoint1 shifts vertically by the applied delta, bounded by the canvas height
            // widened by _overViewSize.
            if (_bezierLineUpperBorderBlack.BezierPoint1.Y + varMove < (_overViewSize * -1.0))
            {
                _bezierLineUpperBorderBlack.BezierPoint1 = new Point(_bezierLineUpperBorderBlack.BezierPoint1.X, (_overViewSize * -1.0));
            }
            else if (_bezierLineUpperBorderBlack.BezierPoint1.Y + varMove > (_canvas.Height + _overViewSize))
            {
                _bezierLineUpperBorderBlack.BezierPoint1 = new Point(_bezierLineUpperBorderBlack.BezierPoint1.X, (_canvas.Height + _overViewSize));
            }
            else
            {
                _bezierLineUpperBorderBlack.BezierPoint1 = new Point(_bezierLineUpperBorderBlack.BezierPoint1.X, _bezierLineUpperBorderBlack.BezierPoint1.Y + varMove);
            }

            //Refresh lines.
            _bezierLineUpperBorderBlack.Refresh();

            //Refresh Tag shape.
            pointUpperBorderBlack3.X = _bezierLineUpperBorderBlack.GetPoint(isHor: true, _canvas.Width / 2.0).X;
            // The third upper anchor lands on the refreshed curve at half the canvas width,
            // queried with isHor true.
            pointUpperBorderBlack3.Y = _bezierLineUpperBorderBlack.GetPoint(isHor: true, _canvas.Width / 2.0).Y;
            pointUpperBorderBlack3.Move();

            // When UpperBorderBlack1 has Bezier editing enabled, only the handle's Y is synced
            // before its guide line is redrawn.
            if (pointUpperBorderBlack1.IsEnableBezier)
            {
                //Refresh "BezierPoint" and "SelectedBezierLine"
                _selectedBezierPoint.Y = _bezierLineUpperBorderBlack.BezierPoint1.Y;
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = pointUpperBorderBlack1.X;
                _selectedBezierLine.Y2 = pointUpperBorderBlack1.Y;
                _selectedBezierPoint.Move();
            }

            // Returns the clamped vertical displacement of UpperBorderBlack1.
            return varMove;
        }
    }
}
