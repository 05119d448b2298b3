/*
 * Moves the "End" anchor pair of the upper, right or lower edge by a drag amount and keeps that
 * edge's Bezier curve in step with it. MidpointMoved takes a location constant and an integer
 * amount. It flips the sign of the amount for the right and lower edges, hands it to the matching
 * per-edge method, and then calls SetEdgeBlendingPos. Each per-edge method clamps both anchors and
 * moves the curve's two control points by the distance each anchor really travelled. It then
 * refreshes the curve, places the third anchor on it and redraws the selected control handle. All
 * of them read and write the shared anchor list, curve objects and selection fields.
 */
using Newtonsoft.Json;
using LorviZa.Controls;
using System.Net.Http;
using System.Windows;
using Wpf.Ui.Common.Interfaces;
using Wpf.Ui.Controls;
using System.Windows.Controls;
using System.Linq;

namespace LorviZa.Views.Pages.FMP
{
    public partial class FmpEdgeBlendingPanel : UiPage
    {
        /// <summary>上の辺の下側の移動を設定する。</summary>
        /// <param name="variation">移動量</param>
        private void MidpointMovedForUpperEnd(double variation)
        {
            // Each lookup uses Single(), so the list must hold exactly one anchor with each of
            // these tags. A missing or duplicated tag throws InvalidOperationException before
            // anything is moved.
            AnchorPoint upperStart1 = _anchorPointList.Where(
                o => o.Tag.Equals("UpperStart1")).Single();
            AnchorPoint upperStart2 = _anchorPointList.Where(
                o => o.Tag.Equals("UpperStart2")).Single();
            AnchorPoint upperEnd1 = _anchorPointList.Where(
                o => o.Tag.Equals("UpperEnd1")).Single();
            AnchorPoint upperEnd2 = _anchorPointList.Where(
                o => o.Tag.Equals("UpperEnd2")).Single();
            AnchorPoint upperEnd3 = _anchorPointList.Where(
                o => o.Tag.Equals("UpperEnd3")).Single();

            double YMoveAmount = 0;
            double YMoveAmount2 = 0;
            // The Y values before the move are kept so that the distance each anchor actually
            // travels after clamping can be measured and passed on to the control points.
            double beforMove1Y = upperEnd1.Y;
            double beforMove2Y = upperEnd2.Y;

            // The first anchor is held between its Start partner above and the canvas bottom. For
            // example, with upperStart1.Y = 20, upperEnd1.Y = 30 and variation = -15, the sum 15
            // is at or below 20, so the anchor stops at 20.
            upperEnd1.Y = upperEnd1.Y + variation;
            if (upperEnd1.Y <= upperStart1.Y)
            {
                upperEnd1.Y = upperStart1.Y;
            }
            else if (upperEnd1.Y >= _canvas.Height)
            {
                upperEnd1.Y = _canvas.Height;
            }
            upperEnd1.Move();

            upperEnd2.Y = upperEnd2.Y + variation;
            // This is the real shift of the first anchor, not the requested variation. In the
            // example above it is 20 - 30 = -10, so the control point moves only as far as its
            // anchor did.
            YMoveAmount = upperEnd1.Y - beforMove1Y;


            // The second anchor is clamped against its own Start partner, so the two ends of the
            // edge can stop at different places.
            if (upperEnd2.Y <= upperStart2.Y)
            {
                upperEnd2.Y = upperStart2.Y;
            }
            else if (upperEnd2.Y >= _canvas.Height)
            {
                upperEnd2.Y = _canvas.Height;
            }
            upperEnd2.Move();

            YMoveAmount2 = upperEnd2.Y - beforMove2Y;

            // The curve's end points are taken from the clamped anchors before the control points
            // are shifted.
            _bezierLineUpperEnd.Point1 = new Point(upperEnd1.X, upperEnd1.Y);
            _bezierLineUpperEnd.Point2 = new Point(upperEnd2.X, upperEnd2.Y);

            // Control points may leave the canvas by up to _overViewSize on either side, and X is
            // kept unchanged. For example, with _overViewSize = 50 and a canvas 400 high, a
            // BezierPoint1.Y of 440 moved by 20 gives 460. That is above 450, so it is set to 450.
            if ((_bezierLineUpperEnd.BezierPoint1.Y + YMoveAmount) < -1.0 * _overViewSize)
            {
                _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, -1.0 * _overViewSize);
            }
            else if ((_bezierLineUpperEnd.BezierPoint1.Y + YMoveAmount) > (_canvas.Height + _overViewSize))
            {
                _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, _bezierLineUpperEnd.BezierPoint1.Y + YMoveAmount);
            }

            // The second control point follows the second anchor's own shift, so the two control
            // points move by different amounts when only one anchor hit its limit.
            if ((_bezierLineUpperEnd.BezierPoint2.Y + YMoveAmount2) < -1.0 * _overViewSize)
            {
                _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, -1.0 * _overViewSize);
            }
            else if ((_bezierLineUpperEnd.BezierPoint2.Y + YMoveAmount2) > (_canvas.Height + _overViewSize))
            {
                _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, _bezierLineUpperEnd.BezierPoint2.Y + YMoveAmount2);
            }

            // Refresh is called once both end points and both control points are set, and before
            // the curve is queried for the third anchor.
            _bezierLineUpperEnd.Refresh();

            // The third anchor is placed where GetPoint returns for half the canvas width. It is
            // called with true here, and with false and half the height on the right edge.
            upperEnd3.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
            upperEnd3.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
            upperEnd3.Move();

            // _selectedAnchorPoint is read without a null check, so an anchor must be selected
            // before this runs. The handle's Y is synced only when the selected anchor is one of
            // this edge's two moved anchors. For any other selection, only its guide line is
            // redrawn from its current coordinates.
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                if (_selectedAnchorPoint.Tag.Equals("UpperEnd1"))
                {
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint1.Y;
                }
                else if (_selectedAnchorPoint.Tag.Equals("UpperEnd2"))
                {
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint2.Y;
                }

                // The guide line runs from the control handle to the selected anchor, so it is
                // redrawn only after the handle's position has been settled.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }

        /// <summary>右の辺の左側の移動を設定する。</summary>
        /// <param name="variation">移動量</param>
        private void MidpointMovedForRightEnd(double variation)
        {
            // As for the upper edge, each tag must match exactly one anchor or Single() throws.
            AnchorPoint rightStart1 = _anchorPointList.Where(
                o => o.Tag.Equals("RightStart1")).Single();
            AnchorPoint rightStart2 = _anchorPointList.Where(
                o => o.Tag.Equals("RightStart2")).Single();
            AnchorPoint rightEnd1 = _anchorPointList.Where(
                o => o.Tag.Equals("RightEnd1")).Single();
            AnchorPoint rightEnd2 = _anchorPointList.Where(
                o => o.Tag.Equals("RightEnd2")).Single();
            AnchorPoint rightEnd3 = _anchorPointList.Where(
                o => o.Tag.Equals("RightEnd3")).Single();

            double XMoveAmount1 = 0;
            double XMoveAmount2 = 0;

            // This edge moves along X, so the X values before the move are kept to measure each
            // anchor's real shift.
            double beforeMove1X = rightEnd1.X;
            double beforeMove2X = rightEnd2.X;

            // The variation arrives already negated by MidpointMoved. The anchor is held between 0
            // and its Start partner's X. For example, with rightStart1.X = 600, rightEnd1.X = 590
            // and variation = 20, the sum 610 is at or beyond 600, so the anchor stops at 600 and
            // XMoveAmount1 is 10.
            rightEnd1.X = rightEnd1.X + variation;
            if (rightEnd1.X <= 0)
            {
                rightEnd1.X = 0;
            }
            else if (rightEnd1.X >= rightStart1.X)
            {
                rightEnd1.X = rightStart1.X;
            }
            rightEnd1.Move();

            XMoveAmount1 = rightEnd1.X - beforeMove1X;


            // The second anchor is clamped against its own Start partner, independently of the
            // first.
            rightEnd2.X = rightEnd2.X + variation;
            if (rightEnd2.X <= 0)
            {
                rightEnd2.X = 0;
            }
            else if (rightEnd2.X >= rightStart2.X)
            {
                rightEnd2.X = rightStart2.X;
            }
            rightEnd2.Move();

            XMoveAmount2 = rightEnd2.X - beforeMove2X;


            _bezierLineRightEnd.Point1 = new Point(rightEnd1.X, rightEnd1.Y);
            _bezierLineRightEnd.Point2 = new Point(rightEnd2.X, rightEnd2.Y);

            // Control points shift by the anchors' real X movement and are kept within
            // _overViewSize beyond either side of the canvas width. Their Y is left as it is.
            if ((_bezierLineRightEnd.BezierPoint1.X + XMoveAmount1) < -1.0 * _overViewSize)
            {
                _bezierLineRightEnd.BezierPoint1 = new Point(-1.0 * _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
            }
            else if ((_bezierLineRightEnd.BezierPoint1.X + XMoveAmount1) > (_canvas.Width + _overViewSize))
            {
                _bezierLineRightEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
            }
            else
            {
                _bezierLineRightEnd.BezierPoint1 = new Point(_bezierLineRightEnd.BezierPoint1.X + XMoveAmount1, _bezierLineRightEnd.BezierPoint1.Y);
            }

            if ((_bezierLineRightEnd.BezierPoint2.X + XMoveAmount2) < -1.0 * _overViewSize)
            {
                _bezierLineRightEnd.BezierPoint2 = new Point(-1.0 * _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
            }
            else if ((_bezierLineRightEnd.BezierPoint2.X + XMoveAmount2) > (_canvas.Width + _overViewSize))
            {
                _bezierLineRightEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
            }
            else
            {
                _bezierLineRightEnd.BezierPoint2 = new Point(_bezierLineRightEnd.BezierPoint2.X + XMoveAmount2, _bezierLineRightEnd.BezierPoint2.Y);
            }

            _bezierLineRightEnd.Refresh();

            // The third anchor goes where GetPoint gives for half the canvas height, called with
            // false instead of the true used for the horizontal edges.
            rightEnd3.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
            rightEnd3.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
            rightEnd3.Move();

            // Only the handle's X is synced here, matching the X-only movement of this edge. The
            // guide line is then redrawn from handle to anchor.
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                if (_selectedAnchorPoint.Tag.Equals("RightEnd1"))
                {
                    _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint1.X;
                }
                else if (_selectedAnchorPoint.Tag.Equals("RightEnd2"))
                {
                    _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint2.X;
                }

                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }

        /// <summary>下の辺の上側の移動を設定する。</summary>
        /// <param name="variation">移動量</param>
        private void MidpointMovedForLowerEnd(double variation)
        {
            // Each tag must match exactly one anchor, as in the other two edge methods.
            AnchorPoint lowerStart1 = _anchorPointList.Where(
                o => o.Tag.Equals("LowerStart1")).Single();
            AnchorPoint lowerStart2 = _anchorPointList.Where(
                o => o.Tag.Equals("LowerStart2")).Single();
            AnchorPoint lowerEnd1 = _anchorPointList.Where(
                o => o.Tag.Equals("LowerEnd1")).Single();
            AnchorPoint lowerEnd2 = _anchorPointList.Where(
                o => o.Tag.Equals("LowerEnd2")).Single();
            AnchorPoint lowerEnd3 = _anchorPointList.Where(
                o => o.Tag.Equals("LowerEnd3")).Single();

            double YMoveAmount = 0;
            double YMoveAmount2 = 0;
            double beforMove1Y = lowerEnd1.Y;
            double beforMove2Y = lowerEnd2.Y;

            // The lower edge's End anchors are held between 0 and their Start partners' Y.
            // MidpointMoved passes a variation of 5 as -5, so lowerEnd1.Y = 300 becomes 295. A
            // result below 0 is raised to 0, and one past lowerStart1.Y is cut back to it.
            lowerEnd1.Y += variation;
            if (lowerEnd1.Y <= 0)
            {
                lowerEnd1.Y = 0;
            }
            else if (lowerEnd1.Y >= lowerStart1.Y)
            {
                lowerEnd1.Y = lowerStart1.Y;
            }
            lowerEnd1.Move();

            lowerEnd2.Y += variation;
            // YMoveAmount measures only the first anchor's clamped shift, even though the second
            // anchor has already been offset on the line above.
            YMoveAmount = lowerEnd1.Y - beforMove1Y;

            if (lowerEnd2.Y <= 0)
            {
                lowerEnd2.Y = 0;
            }
            else if (lowerEnd2.Y >= lowerStart2.Y)
            {
                lowerEnd2.Y = lowerStart2.Y;
            }
            lowerEnd2.Move();

            YMoveAmount2 = lowerEnd2.Y - beforMove2Y;

            _bezierLineLowerEnd.Point1 = new Point(lowerEnd1.X, lowerEnd1.Y);
            _bezierLineLowerEnd.Point2 = new Point(lowerEnd2.X, lowerEnd2.Y);

            // The control points use the same vertical bounds as the upper edge, from
            // -_overViewSize to the canvas height plus _overViewSize.
            if ((_bezierLineLowerEnd.BezierPoint1.Y + YMoveAmount) < -1.0 * _overViewSize)
            {
                _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, -1.0 * _overViewSize);
            }
            else if ((_bezierLineLowerEnd.BezierPoint1.Y + YMoveAmount) > (_canvas.Height + _overViewSize))
            {
                _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, _bezierLineLowerEnd.BezierPoint1.Y + YMoveAmount);
            }

            if ((_bezierLineLowerEnd.BezierPoint2.Y + YMoveAmount2) < -1.0 * _overViewSize)
            {
                _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, -1.0 * _overViewSize);
            }
            else if ((_bezierLineLowerEnd.BezierPoint2.Y + YMoveAmount2) > (_canvas.Height + _overViewSize))
            {
                _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, _bezierLineLowerEnd.BezierPoint2.Y + YMoveAmount2);
            }

            _bezierLineLowerEnd.Refresh();

            // As on the upper edge, the third anchor is placed at the curve point for half the
            // canvas width.
            lowerEnd3.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
            lowerEnd3.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
            lowerEnd3.Move();

            // As on the upper edge, only the handle's Y follows the moved control point, and only
            // when the selected anchor is one of this edge's two End anchors.
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                if (_selectedAnchorPoint.Tag.Equals("LowerEnd1"))
                {
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint1.Y;
                }
                else if (_selectedAnchorPoint.Tag.Equals("LowerEnd2"))
                {
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint2.Y;
                }

                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }

        /// <summary>位置情報の移動を設定する。</summary>
        /// <param name="location">対象位置を示す定数</param>
        /// <param name="variation">移動量</param>
        public void MidpointMoved(int location, int variation)
        {
            // The int variation is widened to double. For the right and lower edges its sign is
            // flipped, so a positive value moves those ends toward smaller coordinates.
            double varDouble = 0.0d;

            switch (location)
            {
                case AnchorPoint.MOVE_POINT_LEFT_START:
                    varDouble = variation;
                    MidpointMovedForLeftStart(varDouble);
                    break;

                case AnchorPoint.MOVE_POINT_LEFT_END:
                    varDouble = variation;
                    MidpointMovedForLeftEnd(varDouble);
                    break;

                case AnchorPoint.MOVE_POINT_UPPER_START:
                    varDouble = variation;
                    MidpointMovedForUpperStart(varDouble);
                    break;

                case AnchorPoint.MOVE_POINT_UPPER_END:
                    varDouble = variation;
                    MidpointMovedForUpperEnd(varDouble);
                    break;

                case AnchorPoint.MOVE_POINT_RIGHT_START:
                    // For example, RIGHT_START or RIGHT_END with a variation of 5 passes -5 on to
                    // the per-edge method.
                    varDouble = -1 * (double)variation;
                    MidpointMovedForRightStart(varDouble);
                    break;

                case AnchorPoint.MOVE_POINT_RIGHT_END:
                    varDouble = -1 * (double)variation;
                    MidpointMovedForRightEnd(varDouble);
                    break;

                case AnchorPoint.MOVE_POINT_LOWER_START:
                    // The lower edge is negated the same way, so a positive variation lowers the Y
                    // of its anchors.
                    varDouble = -1 * (double)variation;
                    MidpointMovedForLowerStart(varDouble);
                    break;

                case AnchorPoint.MOVE_POINT_LOWER_END:
                    varDouble = -1 * (double)variation;
                    MidpointMovedForLowerEnd(varDouble);
                    break;
            }

            // SetEdgeBlendingPos runs after every call, including when location matches no case
            // and nothing has been moved.
            SetEdgeBlendingPos();
        }
    }
}
