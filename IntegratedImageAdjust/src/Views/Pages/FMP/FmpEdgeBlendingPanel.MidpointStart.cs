/*
 * Shifts one edge-blending curve when its midpoint is dragged, for four of the curves: upper
 * start, right start, lower start and left end. Each method moves the curve's two end anchors by
 * the same delta along one axis, clamped between the opposite boundary anchor and the canvas edge.
 * It then moves both Bezier control points by the delta each anchor actually received, clamped to
 * a band that reaches _overViewSize past the canvas. After a Refresh, it re-seats the midpoint
 * anchor on the curve and, if a handle is shown, redraws it. All four methods read and write the
 * same shared fields: _anchorPointList, the _bezierLine* curves, _canvas, _overViewSize and the
 * _selected* handle objects.
 */
using LorviZa.Common;
using LorviZa.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;
using Control = System.Windows.Controls.Control;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpEdgeBlending.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpEdgeBlendingPanel : UiPage
    {
        /// <summary>
        /// Vertical move of the upper start curve. UpperStart1 and UpperStart2 are the ends that
        /// move, UpperStart3 is the midpoint anchor that gets re-seated, and UpperEnd1 and
        /// UpperEnd2 act only as lower limits for the two ends.
        /// </summary>
        private void MidpointMovedForUpperStart(double variation)
        {
            // Single throws if a tag is missing or appears more than once, so each tag must occur
            // exactly once in _anchorPointList.
            AnchorPoint anchorPoint1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            AnchorPoint anchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            AnchorPoint anchorPoint3 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
            AnchorPoint anchorPoint4 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            AnchorPoint anchorPoint5 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();

            double variation1 = 0;
            double variation2 = 0;

            // The Y values before the move are kept so the delta each end actually received after
            // clamping can be measured.
            double beforeY1 = anchorPoint1.Y;
            double beforeY2 = anchorPoint2.Y;

            // 左端点1のY座標変更
            anchorPoint1.Y += variation;
            // The Y value is clamped to the range 0 to UpperEnd1.Y. The top edge is checked first,
            // so if UpperEnd1.Y were negative the result would be 0, not UpperEnd1.Y.
            if (anchorPoint1.Y <= 0)
            {
                anchorPoint1.Y = 0;
            }
            else if (anchorPoint1.Y >= anchorPoint4.Y)
            {
                anchorPoint1.Y = anchorPoint4.Y;

            }
            anchorPoint1.Move();
            // This delta is the clamped movement, not the requested one. For example, with Y=100,
            // variation=30 and UpperEnd1.Y=120, the anchor stops at 120 and variation1 becomes 20.
            variation1 = anchorPoint1.Y - beforeY1;

            // 左端点2のY座標変更
            anchorPoint2.Y += variation;
            if (anchorPoint2.Y <= 0)
            {
                anchorPoint2.Y = 0;
            }
            else if (anchorPoint2.Y >= anchorPoint5.Y)
            {
                anchorPoint2.Y = anchorPoint5.Y;
            }
            anchorPoint2.Move();
            // The second end is clamped against UpperEnd2 on its own, so the two ends can receive
            // different deltas.
            variation2 = anchorPoint2.Y - beforeY2;

            // ベジエ曲線の始点と終点を変更
            _bezierLineUpperStart.Point1 = new Point(anchorPoint1.X, anchorPoint1.Y);
            _bezierLineUpperStart.Point2 = new Point(anchorPoint2.X, anchorPoint2.Y);

            // ベジエ曲線の制御点を変更
            if (_bezierLineUpperStart.BezierPoint1.Y + variation1 < -1 * _overViewSize)
            {
                _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, -1 * _overViewSize);
            }
            else if (_bezierLineUpperStart.BezierPoint1.Y + variation1 > _canvas.Height + _overViewSize)
            {
                _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _bezierLineUpperStart.BezierPoint1.Y + variation1);
            }
            // The same rule applies to the second control point, using variation2 from the second
            // end.
            if (_bezierLineUpperStart.BezierPoint2.Y + variation2 < -1 * _overViewSize)
            {
                _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, -1 * _overViewSize);
            }
            else if (_bezierLineUpperStart.BezierPoint2.Y + variation2 > _canvas.Height + _overViewSize)
            {
                _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _bezierLineUpperStart.BezierPoint2.Y + variation2);
            }

            // Refresh runs only after both endpoints and both control points are set. This way the
            // midpoint lookup below works from the fully updated curve.
            _bezierLineUpperStart.Refresh();

            // The midpoint anchor is placed at the point GetPoint returns for half the canvas
            // width, with the flag set to true. The two horizontal curves in this class pass true
            // with a width, and the two vertical ones pass false with a height.
            anchorPoint3.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
            anchorPoint3.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
            anchorPoint3.Move();

            //ベジエ系の再描画
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // If the selected anchor is not one of these two ends, the handle keeps its
                // position and only its guide line below is rewritten.
                if (_selectedAnchorPoint.Tag.Equals("UpperStart1"))
                {
                    _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint1.Y;
                }
                else if (_selectedAnchorPoint.Tag.Equals("UpperStart2"))
                {
                    _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint2.Y;
                }
                // The guide line runs from the handle to the selected anchor. It must be rewritten
                // after either of them moves, or it would point at stale positions.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }

        /// <summary>
        /// Horizontal counterpart for the right start curve. RightStart1 and RightStart2 move along
        /// X, RightStart3 is the re-seated midpoint, and RightEnd1 and RightEnd2 are the left
        /// limits.
        /// </summary>
        private void MidpointMovedForRightStart(double variation)
        {
            AnchorPoint anchorPoint1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            AnchorPoint anchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            AnchorPoint anchorPoint3 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
            AnchorPoint anchorPoint4 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            AnchorPoint anchorPoint5 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();

            double variation1 = 0;
            double variation2 = 0;

            // The X values before the move are kept to measure the clamped delta of each end.
            double beforeX1 = anchorPoint1.X;
            double beforeX2 = anchorPoint2.X;

            anchorPoint1.X += variation;
            // The X value is clamped to the range RightEnd1.X to the canvas width. For example,
            // with RightEnd1.X=400, X=420 and variation=-50, the anchor lands on 400 and
            // variation1 becomes -20.
            if (anchorPoint1.X <= anchorPoint4.X)
            {
                anchorPoint1.X = anchorPoint4.X;
            }
            else if (anchorPoint1.X >= _canvas.Width)
            {
                anchorPoint1.X = _canvas.Width;
            }
            anchorPoint1.Move();
            // variation1 is the applied X delta. It drives the first control point below.
            variation1 = anchorPoint1.X - beforeX1;

            anchorPoint2.X += variation;
            // The second end is limited by RightEnd2 and the canvas width, independently of the
            // first end.
            if (anchorPoint2.X <= anchorPoint5.X)
            {
                anchorPoint2.X = anchorPoint5.X;
            }
            else if (anchorPoint2.X >= _canvas.Width)
            {
                anchorPoint2.X = _canvas.Width;
            }
            anchorPoint2.Move();
            variation2 = anchorPoint2.X - beforeX2;

            _bezierLineRightStart.Point1 = new Point(anchorPoint1.X, anchorPoint1.Y);
            _bezierLineRightStart.Point2 = new Point(anchorPoint2.X, anchorPoint2.Y);

            // Control points move by the applied X deltas and are clamped to the range
            // -_overViewSize to canvas width + _overViewSize. Their Y values are left unchanged.
            if (_bezierLineRightStart.BezierPoint1.X + variation1 < -1 * _overViewSize)
            {
                _bezierLineRightStart.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
            }
            else if (_bezierLineRightStart.BezierPoint1.X + variation1 > _canvas.Width + _overViewSize)
            {
                _bezierLineRightStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
            }
            else
            {
                _bezierLineRightStart.BezierPoint1 = new Point(_bezierLineRightStart.BezierPoint1.X + variation1, _bezierLineRightStart.BezierPoint1.Y);
            }
            if (_bezierLineRightStart.BezierPoint2.X + variation2 < -1 * _overViewSize)
            {
                _bezierLineRightStart.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
            }
            else if (_bezierLineRightStart.BezierPoint2.X + variation2 > _canvas.Width + _overViewSize)
            {
                _bezierLineRightStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
            }
            else
            {
                _bezierLineRightStart.BezierPoint2 = new Point(_bezierLineRightStart.BezierPoint2.X + variation2, _bezierLineRightStart.BezierPoint2.Y);
            }

            // The curve is refreshed after all four points are updated and before its midpoint is
            // read.
            _bezierLineRightStart.Refresh();

            // The midpoint anchor is taken from GetPoint with the flag false and half the canvas
            // height, since this curve spans the canvas vertically.
            anchorPoint3.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
            anchorPoint3.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
            anchorPoint3.Move();

            //ベジエ系の再描画
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // Only the handle's X value is synced, which matches the axis this curve moves
                // along.
                if (_selectedAnchorPoint.Tag.Equals("RightStart1"))
                {
                    _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint1.X;
                }
                else if (_selectedAnchorPoint.Tag.Equals("RightStart2"))
                {
                    _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint2.X;
                }
                // The guide line is redrawn between the handle and the selected anchor, whether or
                // not the handle itself changed.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }

        /// <summary>
        /// Vertical move of the lower start curve. LowerStart1 and LowerStart2 move along Y,
        /// LowerStart3 is the midpoint, and LowerEnd1 and LowerEnd2 are the upper limits.
        /// </summary>
        private void MidpointMovedForLowerStart(double variation)
        {
            AnchorPoint anchorPoint1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            AnchorPoint anchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            AnchorPoint anchorPoint3 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
            AnchorPoint anchorPoint4 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            AnchorPoint anchorPoint5 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();

            double variation1 = 0;
            double variation2 = 0;

            // The Y values before the move are kept so the clamped deltas can be computed.
            double beforeY1 = anchorPoint1.Y;
            double beforeY2 = anchorPoint2.Y;

            anchorPoint1.Y += variation;
            // The Y value is clamped to the range LowerEnd1.Y to the canvas height. This mirrors
            // the upper start curve, with the limits swapped. The LowerEnd check comes first, so
            // it wins if both limits are crossed.
            if (anchorPoint1.Y <= anchorPoint4.Y)
            {
                anchorPoint1.Y = anchorPoint4.Y;
            }
            else if (anchorPoint1.Y >= _canvas.Height)
            {
                anchorPoint1.Y = _canvas.Height;
            }
            anchorPoint1.Move();
            // The applied delta can be smaller than variation, or zero, once an end hits a limit.
            variation1 = anchorPoint1.Y - beforeY1;

            anchorPoint2.Y += variation;
            // The second end is clamped against LowerEnd2 and the canvas height.
            if (anchorPoint2.Y <= anchorPoint5.Y)
            {
                anchorPoint2.Y = anchorPoint5.Y;
            }
            else if (anchorPoint2.Y >= _canvas.Height)
            {
                anchorPoint2.Y = _canvas.Height;
            }
            anchorPoint2.Move();
            variation2 = anchorPoint2.Y - beforeY2;

            _bezierLineLowerStart.Point1 = new Point(anchorPoint1.X, anchorPoint1.Y);
            _bezierLineLowerStart.Point2 = new Point(anchorPoint2.X, anchorPoint2.Y);

            // Control points shift by the applied Y deltas within -_overViewSize to canvas height
            // + _overViewSize, the same band the upper curve uses.
            if (_bezierLineLowerStart.BezierPoint1.Y + variation1 < -1 * _overViewSize)
            {
                _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, -1 * _overViewSize);
            }
            else if (_bezierLineLowerStart.BezierPoint1.Y + variation1 > _canvas.Height + _overViewSize)
            {
                _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _bezierLineLowerStart.BezierPoint1.Y + variation1);
            }
            if (_bezierLineLowerStart.BezierPoint2.Y + variation2 < -1 * _overViewSize)
            {
                _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, -1 * _overViewSize);
            }
            else if (_bezierLineLowerStart.BezierPoint2.Y + variation2 > _canvas.Height + _overViewSize)
            {
                _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _bezierLineLowerStart.BezierPoint2.Y + variation2);
            }

            // The curve is refreshed before the midpoint is read from it.
            _bezierLineLowerStart.Refresh();

            // As with the upper curve, the midpoint comes from GetPoint with true and half the
            // canvas width.
            anchorPoint3.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
            anchorPoint3.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
            anchorPoint3.Move();

            //ベジエ系の再描画
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // The handle's Y value follows whichever control point belongs to the selected
                // end.
                if (_selectedAnchorPoint.Tag.Equals("LowerStart1"))
                {
                    _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint1.Y;
                }
                else if (_selectedAnchorPoint.Tag.Equals("LowerStart2"))
                {
                    _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint2.Y;
                }
                // The guide line is updated from the current handle and anchor positions.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }

        /// <summary>
        /// Horizontal move of the left end curve. Here the roles shift: LeftEnd1 and LeftEnd2 move,
        /// LeftStart1 and LeftStart2 are their left limits, and LeftEnd3 is the midpoint.
        /// </summary>
        private void MidpointMovedForLeftEnd(double variation)
        {
            AnchorPoint anchorPoint1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            AnchorPoint anchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            AnchorPoint anchorPoint3 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            AnchorPoint anchorPoint4 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            AnchorPoint anchorPoint5 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();

            double variation1 = 0;
            double variation2 = 0;

            // The before values come from anchorPoint3 and anchorPoint4, because those are the
            // ends this method moves.
            double beforeX1 = anchorPoint3.X;
            double beforeX2 = anchorPoint4.X;

            anchorPoint3.X += variation;
            // The X value is clamped to the range LeftStart1.X to the canvas width. For example,
            // with LeftStart1.X=30, X=40 and variation=-25, the anchor stops at 30 and variation1
            // becomes -10.
            if (anchorPoint3.X <= anchorPoint1.X)
            {
                anchorPoint3.X = anchorPoint1.X;
            }
            else if (anchorPoint3.X >= _canvas.Width)
            {
                anchorPoint3.X = _canvas.Width;
            }
            anchorPoint3.Move();
            // This delta is the clamped movement of LeftEnd1. It is used for the first control
            // point.
            variation1 = anchorPoint3.X - beforeX1;

            anchorPoint4.X += variation;
            // LeftEnd2 is limited by LeftStart2 and the canvas width.
            if (anchorPoint4.X <= anchorPoint2.X)
            {
                anchorPoint4.X = anchorPoint2.X;
            }
            else if (anchorPoint4.X >= _canvas.Width)
            {
                anchorPoint4.X = _canvas.Width;
            }
            anchorPoint4.Move();
            variation2 = anchorPoint4.X - beforeX2;

            // The curve ends follow LeftEnd1 and LeftEnd2, not the LeftStart anchors.
            _bezierLineLeftEnd.Point1 = new Point(anchorPoint3.X, anchorPoint3.Y);
            _bezierLineLeftEnd.Point2 = new Point(anchorPoint4.X, anchorPoint4.Y);

            // Control points move by the applied X deltas, clamped to the range -_overViewSize to
            // canvas width + _overViewSize.
            if (_bezierLineLeftEnd.BezierPoint1.X + variation1 < -1 * _overViewSize)
            {
                _bezierLineLeftEnd.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
            }
            else if (_bezierLineLeftEnd.BezierPoint1.X + variation1 > _canvas.Width + _overViewSize)
            {
                _bezierLineLeftEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
            }
            else
            {
                _bezierLineLeftEnd.BezierPoint1 = new Point(_bezierLineLeftEnd.BezierPoint1.X + variation1, _bezierLineLeftEnd.BezierPoint1.Y);
            }
            if (_bezierLineLeftEnd.BezierPoint2.X + variation2 < -1 * _overViewSize)
            {
                _bezierLineLeftEnd.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
            }
            else if (_bezierLineLeftEnd.BezierPoint2.X + variation2 > _canvas.Width + _overViewSize)
            {
                _bezierLineLeftEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
            }
            else
            {
                _bezierLineLeftEnd.BezierPoint2 = new Point(_bezierLineLeftEnd.BezierPoint2.X + variation2, _bezierLineLeftEnd.BezierPoint2.Y);
            }

            // The curve is refreshed after all four points change and before LeftEnd3 is placed.
            _bezierLineLeftEnd.Refresh();

            // LeftEnd3 is set from GetPoint with false and half the canvas height, the same as the
            // right start curve.
            anchorPoint5.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
            anchorPoint5.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
            anchorPoint5.Move();

            //ベジエ系の再描画
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // The handle's X value follows the control point that belongs to the selected end,
                // LeftEnd1 or LeftEnd2.
                if (_selectedAnchorPoint.Tag.Equals("LeftEnd1"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint1.X;
                }
                else if (_selectedAnchorPoint.Tag.Equals("LeftEnd2"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint2.X;
                }
                // The guide line from the handle to the selected anchor is rewritten last, after
                // both positions are final.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }
    }
}
