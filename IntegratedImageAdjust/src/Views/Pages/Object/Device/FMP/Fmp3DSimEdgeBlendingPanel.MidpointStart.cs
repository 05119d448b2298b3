/*
 * Each method drags the start boundary of one side of the edge blend by a delta and keeps that
 * side's curve handles in step with it. Left and right work on X, upper and lower on Y. Each
 * method finds its points in _anchorPointList by tag and clamps the start anchor and its tangent
 * point. It then shifts the bezier control points by the distance the points actually moved,
 * refreshes the curve, puts the on-curve handle back on it, and resyncs the selected bezier
 * handle. All four share _anchorPointList, _canvas, _overViewSize and the three _selected fields.
 */
using System.Linq;
using System.Windows;
using LorviZa.Controls;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimEdgeBlendingPanel
    {
        #region Search

        /// <summary>
        /// Moves the left start anchor and its tangent point horizontally by variation, keeping
        /// each between 0 and its left-end counterpart. The control points of _bezierLineLeftStart
        /// follow by the clamped amount, so the curve keeps its shape relative to the moved points.
        /// </summary>
        private void MidpointMovedForLeftStart(double variation)
        {
            // Single throws unless exactly one point carries each tag, so all five tags must exist
            // once in _anchorPointList before this runs.
            AnchorPoint anchor_LeftStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            AnchorPoint tangent_LeftStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            AnchorPoint on_LeftStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
            AnchorPoint anchor_LeftEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            AnchorPoint tangent_LeftEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            double anchorVariation = 0d;
            double tangentVariation = 0d;
            // The X values from before the move are kept so the real shift can be measured after
            // clamping, which may differ from variation.
            double anchorX = anchor_LeftStart1.X;
            double tangentX = tangent_LeftStart1.X;
            anchor_LeftStart1.X += variation;
            // Clamps to [0, LeftEnd1.X]. Example: X 10 and variation -15 give -5, which becomes 0.
            // X 95 with LeftEnd1.X 100 and variation +10 gives 105, which becomes 100.
            if (anchor_LeftStart1.X <= 0d)
            {
                anchor_LeftStart1.X = 0d;
            }
            else if (anchor_LeftStart1.X >= anchor_LeftEnd1.X)
            {
                anchor_LeftStart1.X = anchor_LeftEnd1.X;
            }
            anchor_LeftStart1.Move();
            // This is the real shift after clamping. In the example above it is -10 rather than
            // -15, and this value, not variation, moves BezierPoint1.
            anchorVariation = anchor_LeftStart1.X - anchorX;
            // The tangent point is clamped on its own against LeftEnd2. It can stop at a different
            // place than the anchor, so it gets a separate delta.
            tangent_LeftStart1.X += variation;
            if (tangent_LeftStart1.X <= 0d)
            {
                tangent_LeftStart1.X = 0d;
            }
            else if (tangent_LeftStart1.X >= tangent_LeftEnd1.X)
            {
                tangent_LeftStart1.X = tangent_LeftEnd1.X;
            }
            tangent_LeftStart1.Move();
            tangentVariation = tangent_LeftStart1.X - tangentX;
            // The curve's end points take the clamped positions. Only X has changed, and Y is
            // copied unchanged.
            _bezierLineLeftStart.Point1 = new Point(anchor_LeftStart1.X, anchor_LeftStart1.Y);
            _bezierLineLeftStart.Point2 = new Point(tangent_LeftStart1.X, tangent_LeftStart1.Y);
            // Control points may go beyond the canvas by _overViewSize on either side. With width
            // 800 and _overViewSize 50, X stays in [-50, 850], and anything past that is pinned to
            // the nearer limit.
            if (_bezierLineLeftStart.BezierPoint1.X + anchorVariation < -1d * _overViewSize)
            {
                _bezierLineLeftStart.BezierPoint1 = new Point(-1d * _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
            }
            else if (_bezierLineLeftStart.BezierPoint1.X + anchorVariation > _canvas.Width + _overViewSize)
            {
                _bezierLineLeftStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
            }
            else
            {
                _bezierLineLeftStart.BezierPoint1 = new Point(_bezierLineLeftStart.BezierPoint1.X + anchorVariation, _bezierLineLeftStart.BezierPoint1.Y);
            }
            // Same clamp for the second control point, shifted by the tangent point's own delta.
            if (_bezierLineLeftStart.BezierPoint2.X + tangentVariation < -1d * _overViewSize)
            {
                _bezierLineLeftStart.BezierPoint2 = new Point(-1d * _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
            }
            else if (_bezierLineLeftStart.BezierPoint2.X + tangentVariation > _canvas.Width + _overViewSize)
            {
                _bezierLineLeftStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
            }
            else
            {
                _bezierLineLeftStart.BezierPoint2 = new Point(_bezierLineLeftStart.BezierPoint2.X + tangentVariation, _bezierLineLeftStart.BezierPoint2.Y);
            }
            // Refresh comes after both end points and both control points are set, so the curve is
            // rebuilt once from a consistent set of four points.
            _bezierLineLeftStart.Refresh();
            // The on-curve handle is placed from GetPoint at half the canvas height, read after
            // Refresh. GetPoint is called once for X and once for Y.
            on_LeftStart1.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2d).X;
            on_LeftStart1.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2d).Y;
            on_LeftStart1.Move();
            // Only when the selected anchor has bezier editing on is its visible control handle
            // updated. It moves in X alone, matching the axis this method moves.
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // Only LeftStart1 and LeftStart2 map to this curve's control points. For any other
                // tag the handle keeps its X, but the connector line below is still rewritten.
                if (_selectedAnchorPoint.Tag.Equals("LeftStart1"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint1.X;
                }
                else if (_selectedAnchorPoint.Tag.Equals("LeftStart2"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint2.X;
                }
                // The connector line runs from the control handle to the selected anchor. It is
                // redrawn after the handle's coordinate changes and before Move.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }

        /// <summary>
        /// This is the upper counterpart of the left-side method. It moves the upper start anchor
        /// and its tangent point vertically by variation and shifts _bezierLineUpperStart's control
        /// points in Y by the clamped amounts.
        /// </summary>
        private void MidpointMovedForUpperStart(double variation)
        {
            AnchorPoint anchor_UpperStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            AnchorPoint tangent_UpperStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            AnchorPoint on_UpperStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
            AnchorPoint anchor_UpperEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            AnchorPoint tangent_UpperEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            double anchorVariation = 0d;
            double tangentVariation = 0d;
            // The Y values from before the move are kept to measure the real vertical shift after
            // clamping.
            double anchorPointY = anchor_UpperStart1.Y;
            double tangentPointY = tangent_UpperStart1.Y;
            anchor_UpperStart1.Y += variation;
            // Clamps to [0, UpperEnd1.Y]. Example: Y 20 and variation -30 give -10, which becomes
            // 0, so anchorVariation is -20.
            if (anchor_UpperStart1.Y <= 0d)
            {
                anchor_UpperStart1.Y = 0d;
            }
            else if (anchor_UpperStart1.Y >= anchor_UpperEnd1.Y)
            {
                anchor_UpperStart1.Y = anchor_UpperEnd1.Y;
            }
            anchor_UpperStart1.Move();
            anchorVariation = anchor_UpperStart1.Y - anchorPointY;
            // The tangent point is clamped against UpperEnd2. It does not use the anchor's limit,
            // so the two deltas can differ.
            tangent_UpperStart1.Y += variation;
            if (tangent_UpperStart1.Y <= 0d)
            {
                tangent_UpperStart1.Y = 0d;
            }
            else if (tangent_UpperStart1.Y >= tangent_UpperEnd1.Y)
            {
                tangent_UpperStart1.Y = tangent_UpperEnd1.Y;
            }
            tangent_UpperStart1.Move();
            tangentVariation = tangent_UpperStart1.Y - tangentPointY;
            _bezierLineUpperStart.Point1 = new Point(anchor_UpperStart1.X, anchor_UpperStart1.Y);
            _bezierLineUpperStart.Point2 = new Point(tangent_UpperStart1.X, tangent_UpperStart1.Y);
            // The vertical range for control points is [-_overViewSize, canvas height +
            // _overViewSize]. X is copied through unchanged.
            if (_bezierLineUpperStart.BezierPoint1.Y + anchorVariation < -1d * _overViewSize)
            {
                _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, -1d * _overViewSize);
            }
            else if (_bezierLineUpperStart.BezierPoint1.Y + anchorVariation > _canvas.Height + _overViewSize)
            {
                _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _bezierLineUpperStart.BezierPoint1.Y + anchorVariation);
            }
            if (_bezierLineUpperStart.BezierPoint2.Y + tangentVariation < -1d * _overViewSize)
            {
                _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, -1d * _overViewSize);
            }
            else if (_bezierLineUpperStart.BezierPoint2.Y + tangentVariation > _canvas.Height + _overViewSize)
            {
                _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _bezierLineUpperStart.BezierPoint2.Y + tangentVariation);
            }
            _bezierLineUpperStart.Refresh();
            // The upper curve is sampled with true and half the canvas width, where the left and
            // right curves use false and half the height.
            on_UpperStart1.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2d).X;
            on_UpperStart1.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2d).Y;
            on_UpperStart1.Move();
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // Only Y of the selected handle is copied, since this method never changes X.
                if (_selectedAnchorPoint.Tag.Equals("UpperStart1"))
                {
                    _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint1.Y;
                }
                else if (_selectedAnchorPoint.Tag.Equals("UpperStart2"))
                {
                    _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint2.Y;
                }
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }

        /// <summary>
        /// This is the right-side counterpart. The start anchor's range is mirrored: it lies
        /// between the right-end point and the canvas's right edge.
        /// </summary>
        private void MidpointMovedForRightStart(double variation)
        {
            AnchorPoint anchor_RightStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            AnchorPoint tangent_RightStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            AnchorPoint on_RightStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
            AnchorPoint anchor_RightEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            AnchorPoint tangent_RightEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            double anchorVariation = 0d;
            double tangentVariation = 0d;
            // The X values from before the move are kept so the control points move only by the
            // clamped distance.
            double anchorX = anchor_RightStart1.X;
            double tangentX = tangent_RightStart1.X;
            anchor_RightStart1.X += variation;
            // Clamps to [RightEnd1.X, canvas width]. Example: width 800, RightEnd1.X 700, X 790
            // and variation +20 give 810, which becomes 800, so anchorVariation is +10.
            if (anchor_RightStart1.X <= anchor_RightEnd1.X)
            {
                anchor_RightStart1.X = anchor_RightEnd1.X;
            }
            else if (anchor_RightStart1.X >= _canvas.Width)
            {
                anchor_RightStart1.X = _canvas.Width;
            }
            anchor_RightStart1.Move();
            anchorVariation = anchor_RightStart1.X - anchorX;
            // The tangent point is clamped between RightEnd2 and the canvas width, apart from the
            // anchor.
            tangent_RightStart1.X += variation;
            if (tangent_RightStart1.X <= tangent_RightEnd1.X)
            {
                tangent_RightStart1.X = tangent_RightEnd1.X;
            }
            else if (tangent_RightStart1.X >= _canvas.Width)
            {
                tangent_RightStart1.X = _canvas.Width;
            }
            tangent_RightStart1.Move();
            tangentVariation = tangent_RightStart1.X - tangentX;
            _bezierLineRightStart.Point1 = new Point(anchor_RightStart1.X, anchor_RightStart1.Y);
            _bezierLineRightStart.Point2 = new Point(tangent_RightStart1.X, tangent_RightStart1.Y);
            // The control points use the same [-_overViewSize, width + _overViewSize] X range as
            // on the left side.
            if (_bezierLineRightStart.BezierPoint1.X + anchorVariation < -1d * _overViewSize)
            {
                _bezierLineRightStart.BezierPoint1 = new Point(-1d * _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
            }
            else if (_bezierLineRightStart.BezierPoint1.X + anchorVariation > _canvas.Width + _overViewSize)
            {
                _bezierLineRightStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
            }
            else
            {
                _bezierLineRightStart.BezierPoint1 = new Point(_bezierLineRightStart.BezierPoint1.X + anchorVariation, _bezierLineRightStart.BezierPoint1.Y);
            }
            if (_bezierLineRightStart.BezierPoint2.X + tangentVariation < -1d * _overViewSize)
            {
                _bezierLineRightStart.BezierPoint2 = new Point(-1d * _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
            }
            else if (_bezierLineRightStart.BezierPoint2.X + tangentVariation > _canvas.Width + _overViewSize)
            {
                _bezierLineRightStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
            }
            else
            {
                _bezierLineRightStart.BezierPoint2 = new Point(_bezierLineRightStart.BezierPoint2.X + tangentVariation, _bezierLineRightStart.BezierPoint2.Y);
            }
            _bezierLineRightStart.Refresh();
            // As on the left, the on-curve handle comes from GetPoint(false, half height), called
            // after Refresh.
            on_RightStart1.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2d).X;
            on_RightStart1.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2d).Y;
            on_RightStart1.Move();
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // Only RightStart1 or RightStart2 selections take a new X from this curve.
                if (_selectedAnchorPoint.Tag.Equals("RightStart1"))
                {
                    _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint1.X;
                }
                else if (_selectedAnchorPoint.Tag.Equals("RightStart2"))
                {
                    _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint2.X;
                }
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }

        /// <summary>
        /// This is the lower-side counterpart. It moves vertically, with the start anchor kept
        /// between the lower-end point and the canvas's bottom edge.
        /// </summary>
        private void MidpointMovedForLowerStart(double variation)
        {
            AnchorPoint anchor_LowerStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            AnchorPoint tangent_LowerStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            AnchorPoint on_LowerStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
            AnchorPoint anchor_LowerEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            AnchorPoint tangent_LowerEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            double anchorVariation = 0d;
            double tangentVariation = 0d;
            // The Y values from before the move are kept to compute the clamped vertical deltas.
            double anchorPointY = anchor_LowerStart1.Y;
            double tangentPointY = tangent_LowerStart1.Y;
            anchor_LowerStart1.Y += variation;
            // Clamps to [LowerEnd1.Y, canvas height]. Example: height 600, LowerEnd1.Y 500, Y 510
            // and variation -30 give 480, which becomes 500, so anchorVariation is -10.
            if (anchor_LowerStart1.Y <= anchor_LowerEnd1.Y)
            {
                anchor_LowerStart1.Y = anchor_LowerEnd1.Y;
            }
            else if (anchor_LowerStart1.Y >= _canvas.Height)
            {
                anchor_LowerStart1.Y = _canvas.Height;
            }
            anchor_LowerStart1.Move();
            anchorVariation = anchor_LowerStart1.Y - anchorPointY;
            // The tangent point is clamped between LowerEnd2.Y and the canvas height,
            // independently of the anchor.
            tangent_LowerStart1.Y += variation;
            if (tangent_LowerStart1.Y <= tangent_LowerEnd1.Y)
            {
                tangent_LowerStart1.Y = tangent_LowerEnd1.Y;
            }
            else if (tangent_LowerStart1.Y >= _canvas.Height)
            {
                tangent_LowerStart1.Y = _canvas.Height;
            }
            tangent_LowerStart1.Move();
            tangentVariation = tangent_LowerStart1.Y - tangentPointY;
            _bezierLineLowerStart.Point1 = new Point(anchor_LowerStart1.X, anchor_LowerStart1.Y);
            _bezierLineLowerStart.Point2 = new Point(tangent_LowerStart1.X, tangent_LowerStart1.Y);
            // Control point Y is kept within [-_overViewSize, height + _overViewSize]. X is copied
            // unchanged.
            if (_bezierLineLowerStart.BezierPoint1.Y + anchorVariation < -1d * _overViewSize)
            {
                _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, -1d * _overViewSize);
            }
            else if (_bezierLineLowerStart.BezierPoint1.Y + anchorVariation > _canvas.Height + _overViewSize)
            {
                _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _bezierLineLowerStart.BezierPoint1.Y + anchorVariation);
            }
            if (_bezierLineLowerStart.BezierPoint2.Y + tangentVariation < -1d * _overViewSize)
            {
                _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, -1d * _overViewSize);
            }
            else if (_bezierLineLowerStart.BezierPoint2.Y + tangentVariation > _canvas.Height + _overViewSize)
            {
                _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _bezierLineLowerStart.BezierPoint2.Y + tangentVariation);
            }
            _bezierLineLowerStart.Refresh();
            // The handle comes from GetPoint(true, half width), matching the upper curve.
            on_LowerStart1.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2d).X;
            on_LowerStart1.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2d).Y;
            on_LowerStart1.Move();
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // Only LowerStart1 and LowerStart2 selections take a new Y here. The connector
                // line is rewritten in either case.
                if (_selectedAnchorPoint.Tag.Equals("LowerStart1"))
                {
                    _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint1.Y;
                }
                else if (_selectedAnchorPoint.Tag.Equals("LowerStart2"))
                {
                    _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint2.Y;
                }
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }
        #endregion Search
    }
}
