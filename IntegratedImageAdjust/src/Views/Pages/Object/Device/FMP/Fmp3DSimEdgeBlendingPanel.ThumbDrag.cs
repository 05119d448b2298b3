/*
 * Moves the anchor thumbs of an edge-blending layout, where each anchor drives an end point of a
 * curve that also has control points, on a canvas. Each drag step finds the anchor bound to the
 * dragged thumb and moves it along one axis. The move is bounded by the canvas and by the anchor
 * it pairs with. The curve end it drives follows, and the matching control point shifts by the
 * distance actually travelled. The curve is then refreshed, its middle anchor is re-placed on it,
 * and the visible control handle and guide line follow when enabled. Midpoint anchors go to their
 * own MidpointMovedFor methods, and SetEdgeBlendingPos runs after every step.
 */
using LorviZa.Controls;
using System;
using System.Data;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Views.Windows;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimEdgeBlendingPanel : UiPage
    {
        /// <summary>
        /// Runs for each DragDelta of an anchor thumb and adds e.HorizontalChange or
        /// e.VerticalChange to the anchor's stored coordinate. The anchor's tag picks one of
        /// twenty-four branches: four sides (Left, Upper, Right, Lower), each with a Start group
        /// and an End group of three tags. Tags 1 and 2 drive the two ends of one curve, and tag 3
        /// is that curve's middle anchor. Left and Right anchors use only the horizontal change;
        /// Upper and Lower use only the vertical one.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // While _bezierModeFlg is set the handler returns at once, so no anchor or curve
            // changes and SetEdgeBlendingPos at the end is not reached either.
            if (_bezierModeFlg)
            {
                return;
            }

            // The cast throws InvalidCastException if this handler is attached to anything other
            // than a Thumb.
            var thumb = ((Thumb)sender);
            // The thumb's DataContext text is matched against each anchor's Key. Single throws
            // InvalidOperationException when no anchor, or more than one, has that key, and a null
            // DataContext throws on ToString. The match is kept in the _selectedAnchorPoint field,
            // which stays set after the handler returns.
            _selectedAnchorPoint = _anchorPointList.Where(o => o.Key == thumb.DataContext.ToString()).Single();

            // 左始点X
            if (_selectedAnchorPoint.Tag.Equals("LeftStart1"))
            {
                // Peers are fetched by tag with Single, so the list must hold exactly one anchor
                // per tag or this drag throws. LeftEnd1, held in left_st3_anchor_point, is the
                // right-hand limit here, and LeftStart3, held in left_st1_anchor_point, is the
                // middle anchor re-placed on the curve below.
                var left_st3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                var left_st2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                var left_st1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();

                var change_x = (double)0;
                // befor_x keeps the position from before this step, so the distance moved can be
                // measured after clamping rather than taken from the raw event delta.
                var befor_x = _selectedAnchorPoint.X;

                // 左端のアンカーのX座標を変更
                _selectedAnchorPoint.X = _selectedAnchorPoint.X + e.HorizontalChange;

                // アンカー制御
                if (_selectedAnchorPoint.X <= 0)
                {
                    // X is kept between 0 and the X of LeftEnd1, so this start anchor can never
                    // cross its paired end anchor. The lower test runs first, so if the two bounds
                    // ever crossed, 0 would win. Example: X 100 with a change of -130 gives -30,
                    // which becomes 0.
                    _selectedAnchorPoint.X = 0;
                }
                else if (_selectedAnchorPoint.X >= left_st3_anchor_point.X)
                {
                    _selectedAnchorPoint.X = left_st3_anchor_point.X;
                }

                // Move is called only after the clamp, so it always receives the bounded
                // coordinate and never the raw sum.
                _selectedAnchorPoint.Move();
                // change_x is the distance the anchor really travelled: in the example above it is
                // 0 - 100 = -100, not the event's -130. This value shifts the control point, which
                // keeps the handle's offset from the anchor unless the control point meets its own
                // limit.
                change_x = _selectedAnchorPoint.X - befor_x;

                // ベジェのアンカー１と曲線にアンカー１のX座標を適用する
                _bezierLineLeftStart.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // ベジェの制御点１のX座標をオーバービューサイズによって制御
                if (_bezierLineLeftStart.BezierPoint1.X + (change_x) < -1 * _overViewSize)
                {
                    // The control point may lie outside the canvas by up to _overViewSize on
                    // either side, a wider range than the anchor has. Example: width 1000,
                    // _overViewSize 200, BezierPoint1.X 50 and change_x -100 give -50, which is
                    // inside [-200, 1200], so the else branch applies. A result of -260 would
                    // instead stop at -200.
                    _bezierLineLeftStart.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
                }
                else if (_bezierLineLeftStart.BezierPoint1.X + (change_x) > _canvas.Width + _overViewSize)
                {
                    _bezierLineLeftStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
                }
                else
                {
                    // A new Point is built because Point is a value type and its X cannot be set
                    // through the property. Only X changes and Y is copied as it was.
                    _bezierLineLeftStart.BezierPoint1 = new Point(_bezierLineLeftStart.BezierPoint1.X + (change_x), _bezierLineLeftStart.BezierPoint1.Y);
                }

                // Refresh comes after both Point1 and BezierPoint1 have been set and before the
                // GetPoint queries, so the middle anchor is read from the curve in its new shape.
                _bezierLineLeftStart.Refresh();
                // X始点中点を曲線の中点に合わせる
                left_st1_anchor_point.X = _bezierLineLeftStart.GetPoint(false, (_canvas.Height / 2)).X;
                // GetPoint is called with false and half the canvas height, once for X and once
                // for Y, and both results go to LeftStart3. Example: with a canvas height of 800
                // the argument is 400.
                left_st1_anchor_point.Y = _bezierLineLeftStart.GetPoint(false, (_canvas.Height / 2)).Y;
                left_st1_anchor_point.Move();

                // Only when the dragged anchor has its control handle enabled do the handle and
                // its guide line follow. The handle gets the control point's new X, and the line
                // is redrawn from handle to anchor.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint1.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // This handler never chooses _selectedBezierPoint or _selectedBezierLine. It
                    // only updates whichever objects those fields already hold, and Move runs
                    // after the line ends are set.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftStart2"))
            {
                // Same steps as the LeftStart1 branch, but for the second end of the same
                // left-start curve. LeftEnd2 is the right-hand limit, Point2 and BezierPoint2 are
                // moved, and LeftStart3, here held in left_st2_anchor_point, is re-placed.
                var left_st3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                var left_st1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                var left_st2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();

                var change_x = (double)0;
                // The starting X is saved before the event delta is added; without it the clamped
                // travel could not be recovered.
                var befor_x = _selectedAnchorPoint.X;

                // 左端のアンカーのX座標を変更
                _selectedAnchorPoint.X = _selectedAnchorPoint.X + e.HorizontalChange;

                // Bounds are 0 and LeftEnd2.X. Example: X 50 with LeftEnd2 at 120 and a change of
                // +90 gives 140, which is cut to 120.
                if (_selectedAnchorPoint.X <= 0)
                {
                    _selectedAnchorPoint.X = 0;
                }
                else if (_selectedAnchorPoint.X >= left_st3_anchor_point.X)
                {
                    _selectedAnchorPoint.X = left_st3_anchor_point.X;
                }

                // Move comes after the clamp, so the thumb is never placed beyond LeftEnd2 even
                // for one step.
                _selectedAnchorPoint.Move();
                // With the example above, change_x is 120 - 50 = 70 rather than 90, and
                // BezierPoint2 is shifted by that 70.
                change_x = _selectedAnchorPoint.X - befor_x;

                // ベジェのアンカー２と曲線にアンカー２のX座標を適用する
                _bezierLineLeftStart.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // The shifted BezierPoint2.X is tested against -_overViewSize and _canvas.Width +
                // _overViewSize. A result out of range is pinned at that edge, so the handle then
                // moves less than the anchor did.
                if (_bezierLineLeftStart.BezierPoint2.X + (change_x) < -1 * _overViewSize)
                {
                    _bezierLineLeftStart.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
                }
                else if (_bezierLineLeftStart.BezierPoint2.X + (change_x) > _canvas.Width + _overViewSize)
                {
                    _bezierLineLeftStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
                }
                else
                {
                    // The control point's Y is carried over unchanged, as this branch only changes
                    // X.
                    _bezierLineLeftStart.BezierPoint2 = new Point(_bezierLineLeftStart.BezierPoint2.X + (change_x), _bezierLineLeftStart.BezierPoint2.Y);
                }

                // Refresh must follow the Point2 and BezierPoint2 updates; calling GetPoint before
                // it would place the middle anchor on the old curve shape.
                _bezierLineLeftStart.Refresh();
                // X始点中点を曲線の中点に合わせる
                left_st2_anchor_point.X = _bezierLineLeftStart.GetPoint(false, (_canvas.Height / 2)).X;
                // The X line above and this Y line each call GetPoint with the same arguments,
                // false and half the canvas height.
                left_st2_anchor_point.Y = _bezierLineLeftStart.GetPoint(false, (_canvas.Height / 2)).Y;
                left_st2_anchor_point.Move();

                // Handle and guide line follow only if this anchor's handle is enabled. The handle
                // takes BezierPoint2.X, the value after its own clamp.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint2.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle's Move comes after its guide line has been reconnected to the
                    // anchor's new position.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftStart3"))
            {
                // For the left-start middle anchor, only the horizontal change is passed to
                // MidpointMovedForLeftStart. None of the bounding, curve or handle steps of the
                // other branches run here, though SetEdgeBlendingPos still runs afterwards.
                MidpointMovedForLeftStart(e.HorizontalChange);
            }
            // 上始点Y
            else if (_selectedAnchorPoint.Tag.Equals("UpperStart1"))
            {
                // The upper-start group works on Y. UpperEnd1, held in upper_st3_anchor_point, is
                // the lower limit on screen, and UpperStart3, held in upper_st1_anchor_point, is
                // the middle anchor of _bezierLineUpperStart.
                var upper_st3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                var upper_st2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                var upper_st1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();

                var change_y = (double)0;
                // befor_y saves the Y from before this step so the bounded travel can be measured
                // afterwards.
                var befor_y = _selectedAnchorPoint.Y;

                // 上端のアンカーのY座標を変更
                _selectedAnchorPoint.Y = _selectedAnchorPoint.Y + e.VerticalChange;

                // Y is kept between 0 and UpperEnd1.Y, so this start anchor never passes its
                // paired end anchor. Example: Y 40 with a change of -15 gives 25, inside the
                // range, so change_y is -15.
                if (_selectedAnchorPoint.Y <= 0)
                {
                    _selectedAnchorPoint.Y = 0;
                }
                else if (_selectedAnchorPoint.Y >= upper_st3_anchor_point.Y)
                {
                    _selectedAnchorPoint.Y = upper_st3_anchor_point.Y;
                }

                // The anchor is moved to its bounded Y before the curve is touched.
                _selectedAnchorPoint.Move();
                // change_y is the clamped travel, new Y minus befor_y. It is zero when the anchor
                // was already pinned at 0 and the drag pushed it further up.
                change_y = _selectedAnchorPoint.Y - befor_y;

                // ベジェのアンカー１と曲線に上アンカー１のY座標を適用する
                _bezierLineUpperStart.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // Vertical control points use the canvas height widened by _overViewSize. Example:
                // height 600, _overViewSize 100, BezierPoint1.Y 650 and change_y +80 give 730,
                // over 700, so Y is pinned at 700 and the handle moves 50 while the anchor moves
                // 80.
                if (_bezierLineUpperStart.BezierPoint1.Y + (change_y) < -1 * _overViewSize)
                {
                    _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, -1 * _overViewSize);
                }
                else if (_bezierLineUpperStart.BezierPoint1.Y + (change_y) > _canvas.Height + _overViewSize)
                {
                    _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // X of the control point is copied unchanged, because Upper anchors only move
                    // vertically.
                    _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _bezierLineUpperStart.BezierPoint1.Y + (change_y));
                }

                // Refresh runs after the end point and control point are both set, so the GetPoint
                // calls below see the new curve.
                _bezierLineUpperStart.Refresh();
                // 上始点中点を曲線の中点に合わせる
                upper_st1_anchor_point.X = _bezierLineUpperStart.GetPoint(true, (_canvas.Width / 2)).X;
                // Curves along the top and bottom call GetPoint with true and half the canvas
                // width, where the left and right ones pass false and half the height. Example: a
                // width of 1200 passes 600. Both coordinates of UpperStart3 come from these calls.
                upper_st1_anchor_point.Y = _bezierLineUpperStart.GetPoint(true, (_canvas.Width / 2)).Y;
                upper_st1_anchor_point.Move();

                // With the handle enabled, only its Y takes the control point's value, matching
                // the single axis this branch changes. The guide line is then redrawn from handle
                // to anchor.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint1.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperStart2"))
            {
                // Second end of the upper-start curve: UpperEnd2 bounds Y from below on screen,
                // Point2 and BezierPoint2 move, and UpperStart3, held in upper_st2_anchor_point,
                // is re-placed.
                var upper_st3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                var upper_st1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                var upper_st2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();

                var change_y = (double)0;
                // The Y from before the drag is kept for measuring the clamped travel.
                var befor_y = _selectedAnchorPoint.Y;

                // 上端のアンカーのY座標を変更
                _selectedAnchorPoint.Y = _selectedAnchorPoint.Y + e.VerticalChange;

                // Bounds are 0 and UpperEnd2.Y. Example: Y 0 with a change of -5 gives -5, which
                // becomes 0, so change_y is 0 and BezierPoint2 stays where it was.
                if (_selectedAnchorPoint.Y <= 0)
                {
                    _selectedAnchorPoint.Y = 0;
                }
                else if (_selectedAnchorPoint.Y >= upper_st3_anchor_point.Y)
                {
                    _selectedAnchorPoint.Y = upper_st3_anchor_point.Y;
                }

                // Move sees the bounded Y, never the raw sum.
                _selectedAnchorPoint.Move();
                // Applied travel only, so a drag pressed against a limit does not drift the
                // control point.
                change_y = _selectedAnchorPoint.Y - befor_y;

                // ベジェのアンカー２と曲線に上アンカー２のY座標を適用する
                _bezierLineUpperStart.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);


                // The shifted BezierPoint2.Y must stay within -_overViewSize and _canvas.Height +
                // _overViewSize; otherwise it is pinned at the nearer edge.
                if (_bezierLineUpperStart.BezierPoint2.Y + (change_y) < -1 * _overViewSize)
                {
                    _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, -1 * _overViewSize);
                }
                else if (_bezierLineUpperStart.BezierPoint2.Y + (change_y) > _canvas.Height + _overViewSize)
                {
                    _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // The control point's X is kept, and only Y moves by change_y.
                    _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _bezierLineUpperStart.BezierPoint2.Y + (change_y));
                }

                // Redraws the upper-start curve before its middle anchor is read back from it.
                _bezierLineUpperStart.Refresh();
                // 上始点中点を曲線の中点に合わせる
                upper_st2_anchor_point.X = _bezierLineUpperStart.GetPoint(true, (_canvas.Width / 2)).X;
                // Y of UpperStart3 comes from the second GetPoint call, which uses the same true
                // and half-width arguments as the X line.
                upper_st2_anchor_point.Y = _bezierLineUpperStart.GetPoint(true, (_canvas.Width / 2)).Y;
                upper_st2_anchor_point.Move();

                // The handle takes BezierPoint2.Y, which may differ from the anchor's travel if
                // the control point was pinned at an edge.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint2.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle is moved last, after both ends of its guide line are set.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperStart3"))
            {
                // The upper-start middle anchor passes only the vertical change to
                // MidpointMovedForUpperStart; the horizontal change is ignored.
                MidpointMovedForUpperStart(e.VerticalChange);
            }
            // 右始点X
            else if (_selectedAnchorPoint.Tag.Equals("RightStart1"))
            {
                // Right-start anchors have their bounds reversed compared with left-start ones.
                // RightEnd1, held in right_st3_anchor_point, is the left-hand limit and the canvas
                // width is the right-hand one. RightStart3, held in right_st1_anchor_point, is the
                // middle anchor re-placed afterwards.
                var right_st3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                var right_st2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                var right_st1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();

                var change_x = (double)0;
                // The old X is saved so the bounded travel can be applied to the control point.
                var befor_x = _selectedAnchorPoint.X;

                // 右端のアンカーのX座標を変更
                _selectedAnchorPoint.X = _selectedAnchorPoint.X + e.HorizontalChange;

                // Example: width 1000, RightEnd1 at 700 and the anchor at 950 with a change of +80
                // give 1030, which is cut to 1000. The test against RightEnd1 runs first, so it
                // wins if the two limits ever cross.
                if (_selectedAnchorPoint.X <= right_st3_anchor_point.X)
                {
                    _selectedAnchorPoint.X = right_st3_anchor_point.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)
                {
                    _selectedAnchorPoint.X = _canvas.Width;
                }

                // Move runs once the X is inside [RightEnd1.X, _canvas.Width].
                _selectedAnchorPoint.Move();
                // With the example above, change_x is 1000 - 950 = 50, not the event's 80.
                change_x = _selectedAnchorPoint.X - befor_x;

                // ベジェのアンカー１と曲線に右アンカー１のX座標を適用する
                _bezierLineRightStart.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // BezierPoint1 of the right-start curve is limited to the canvas width widened by
                // _overViewSize on both sides. Example: width 1000 and _overViewSize 200 give
                // [-200, 1200].
                if (_bezierLineRightStart.BezierPoint1.X + (change_x) < -1 * _overViewSize)
                {
                    _bezierLineRightStart.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
                }
                else if (_bezierLineRightStart.BezierPoint1.X + (change_x) > _canvas.Width + _overViewSize)
                {
                    _bezierLineRightStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
                }
                else
                {
                    // Only X moves; the control point's Y is reused as it was.
                    _bezierLineRightStart.BezierPoint1 = new Point(_bezierLineRightStart.BezierPoint1.X + (change_x), _bezierLineRightStart.BezierPoint1.Y);
                }

                // Refresh must precede the midpoint lookup so RightStart3 lands on the curve as it
                // now is.
                _bezierLineRightStart.Refresh();
                // X始点中点を曲線の中点に合わせる
                right_st1_anchor_point.X = _bezierLineRightStart.GetPoint(false, (_canvas.Height / 2)).X;
                // GetPoint with false and half the canvas height supplies RightStart3's Y, as the
                // line above did for its X.
                right_st1_anchor_point.Y = _bezierLineRightStart.GetPoint(false, (_canvas.Height / 2)).Y;
                right_st1_anchor_point.Move();

                // The handle copies BezierPoint1.X when enabled, and its guide line is reconnected
                // to the moved anchor.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint1.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // _selectedBezierPoint is updated here but not chosen; it keeps whatever
                    // handle another part of the class last assigned.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightStart2"))
            {
                // Second end of the right-start curve: RightEnd2 is the left-hand limit, Point2
                // and BezierPoint2 move, and RightStart3, held in right_st2_anchor_point, is
                // re-placed.
                var right_st3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                var right_st1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                var right_st2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();

                var change_x = (double)0;
                // Start value for measuring the clamped horizontal travel.
                var befor_x = _selectedAnchorPoint.X;

                // 右端のアンカーのX座標を変更
                _selectedAnchorPoint.X = _selectedAnchorPoint.X + e.HorizontalChange;

                // Bounds are RightEnd2.X and _canvas.Width. Example: RightEnd2 at 800, anchor at
                // 820 and a change of -40 give 780, which is lifted to 800, so change_x is -20.
                if (_selectedAnchorPoint.X <= right_st3_anchor_point.X)
                {
                    _selectedAnchorPoint.X = right_st3_anchor_point.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)
                {
                    _selectedAnchorPoint.X = _canvas.Width;
                }

                // The anchor is placed before the curve end is updated from its coordinates.
                _selectedAnchorPoint.Move();
                // Travel after clamping, -20 in the example above.
                change_x = _selectedAnchorPoint.X - befor_x;

                // ベジェのアンカー２と曲線に右アンカー２のX座標を適用する
                _bezierLineRightStart.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // The shifted BezierPoint2.X is pinned to -_overViewSize or _canvas.Width +
                // _overViewSize when it would pass either edge.
                if (_bezierLineRightStart.BezierPoint2.X + (change_x) < -1 * _overViewSize)
                {
                    _bezierLineRightStart.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
                }
                else if (_bezierLineRightStart.BezierPoint2.X + (change_x) > _canvas.Width + _overViewSize)
                {
                    _bezierLineRightStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
                }
                else
                {
                    // The new control point keeps its Y, as only X has changed.
                    _bezierLineRightStart.BezierPoint2 = new Point(_bezierLineRightStart.BezierPoint2.X + (change_x), _bezierLineRightStart.BezierPoint2.Y);
                }

                // Curve refresh comes between the point updates and the GetPoint reads.
                _bezierLineRightStart.Refresh();
                // X始点中点を曲線の中点に合わせる
                right_st2_anchor_point.X = _bezierLineRightStart.GetPoint(false, (_canvas.Height / 2)).X;
                // Both coordinates of RightStart3 come from the same GetPoint arguments, half the
                // canvas height with false.
                right_st2_anchor_point.Y = _bezierLineRightStart.GetPoint(false, (_canvas.Height / 2)).Y;
                right_st2_anchor_point.Move();

                // When the handle is enabled, it takes BezierPoint2.X and its guide line is
                // redrawn from handle to anchor.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint2.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle is moved after its line.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightStart3"))
            {
                // The right-start middle anchor hands the horizontal change to
                // MidpointMovedForRightStart and skips the shared steps.
                MidpointMovedForRightStart(e.HorizontalChange);
            }
            // 下始点Y
            else if (_selectedAnchorPoint.Tag.Equals("LowerStart1"))
            {
                // Lower-start anchors move in Y between LowerEnd1.Y, held in
                // lower_st3_anchor_point, and the canvas height. LowerStart3, held in
                // lower_st1_anchor_point, is the middle anchor of _bezierLineLowerStart.
                var lower_st3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                var lower_st2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                var lower_st1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();

                var change_y = (double)0;
                // Y before this step, used to measure the bounded travel.
                var befor_y = _selectedAnchorPoint.Y;
                // 下端のアンカーのY座標を変更
                _selectedAnchorPoint.Y = _selectedAnchorPoint.Y + e.VerticalChange;

                // Example: height 600, LowerEnd1 at 450 and the anchor at 500 with a change of -70
                // give 430, which is lifted to 450. The test against LowerEnd1 runs first.
                if (_selectedAnchorPoint.Y <= lower_st3_anchor_point.Y)
                {
                    _selectedAnchorPoint.Y = lower_st3_anchor_point.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)
                {
                    _selectedAnchorPoint.Y = _canvas.Height;
                }

                // Move happens only after Y is bounded.
                _selectedAnchorPoint.Move();
                // With the example above, change_y is 450 - 500 = -50.
                change_y = _selectedAnchorPoint.Y - befor_y;

                // ベジェのアンカー１と曲線に下アンカー１のY座標を適用する
                _bezierLineLowerStart.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // BezierPoint1.Y is limited to -_overViewSize through _canvas.Height +
                // _overViewSize. Example: height 600 with _overViewSize 100 gives [-100, 700].
                if (_bezierLineLowerStart.BezierPoint1.Y + (change_y) < -1 * _overViewSize)
                {
                    _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, -1 * _overViewSize);
                }
                else if (_bezierLineLowerStart.BezierPoint1.Y + (change_y) > _canvas.Height + _overViewSize)
                {
                    _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // The control point's X stays as it was.
                    _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _bezierLineLowerStart.BezierPoint1.Y + (change_y));
                }

                // The lower-start curve is refreshed before LowerStart3 is read back from it.
                _bezierLineLowerStart.Refresh();
                // 下始点中点を曲線の中点に合わせる
                lower_st1_anchor_point.X = _bezierLineLowerStart.GetPoint(true, (_canvas.Width / 2)).X;
                // GetPoint with true and half the canvas width places LowerStart3, one call for
                // each coordinate.
                lower_st1_anchor_point.Y = _bezierLineLowerStart.GetPoint(true, (_canvas.Width / 2)).Y;
                lower_st1_anchor_point.Move();

                // The handle takes the control point's Y when enabled, and the guide line is
                // reconnected.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint1.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle is moved after its line ends are set.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerStart2"))
            {
                // Second end of the lower-start curve: LowerEnd2 is the upper limit on screen,
                // Point2 and BezierPoint2 move, and LowerStart3, held in lower_st2_anchor_point,
                // is re-placed.
                var lower_st3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                var lower_st1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                var lower_st2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();

                var change_y = (double)0;
                // Saved Y for computing the bounded travel.
                var befor_y = _selectedAnchorPoint.Y;

                // 下端のアンカーのY座標を変更
                _selectedAnchorPoint.Y = _selectedAnchorPoint.Y + e.VerticalChange;

                // Bounds are LowerEnd2.Y and _canvas.Height. Example: height 600 with the anchor
                // at 590 and a change of +30 gives 620, which is cut to 600, so change_y is 10.
                if (_selectedAnchorPoint.Y <= lower_st3_anchor_point.Y)
                {
                    _selectedAnchorPoint.Y = lower_st3_anchor_point.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)
                {
                    _selectedAnchorPoint.Y = _canvas.Height;
                }

                // The thumb is placed at the bounded Y.
                _selectedAnchorPoint.Move();
                // Applied travel, 10 in the example above, is what moves BezierPoint2.
                change_y = _selectedAnchorPoint.Y - befor_y;

                // ベジェのアンカー２と曲線に下アンカー２のY座標を適用する
                _bezierLineLowerStart.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // The shifted BezierPoint2.Y is pinned to the vertical range widened by
                // _overViewSize when it would fall outside it.
                if (_bezierLineLowerStart.BezierPoint2.Y + (change_y) < -1 * _overViewSize)
                {
                    _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, -1 * _overViewSize);
                }
                else if (_bezierLineLowerStart.BezierPoint2.Y + (change_y) > _canvas.Height + _overViewSize)
                {
                    _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // Only Y of the control point changes.
                    _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _bezierLineLowerStart.BezierPoint2.Y + (change_y));
                }

                // Refresh, then midpoint lookup, in that order.
                _bezierLineLowerStart.Refresh();
                // 下始点中点を曲線の中点に合わせる
                lower_st2_anchor_point.X = _bezierLineLowerStart.GetPoint(true, (_canvas.Width / 2)).X;
                // LowerStart3 takes both coordinates from GetPoint called with true and half the
                // width.
                lower_st2_anchor_point.Y = _bezierLineLowerStart.GetPoint(true, (_canvas.Width / 2)).Y;
                lower_st2_anchor_point.Move();

                // The handle and guide line follow BezierPoint2.Y only when the anchor's handle is
                // enabled.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint2.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle's Move runs after the line has been set.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerStart3"))
            {
                // The lower-start middle anchor passes the vertical change to
                // MidpointMovedForLowerStart; no bounding happens in this handler for it.
                MidpointMovedForLowerStart(e.VerticalChange);
            }
            // 左終点X
            else if (_selectedAnchorPoint.Tag.Equals("LeftEnd1"))
            {
                // Left-end anchors are bounded from the left by LeftStart1, held in
                // left_end3_anchor_point, and from the right by the canvas width. With the
                // LeftStart1 branch, this keeps the pair from passing each other. LeftEnd3, held
                // in left_end1_anchor_point, is the middle anchor of _bezierLineLeftEnd.
                var left_end3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                var left_end2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                var left_end1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();

                var change_x = (double)0;
                // X before the step, for measuring the clamped travel.
                var befor_x = _selectedAnchorPoint.X;

                // 左端のアンカーのX座標を変更
                _selectedAnchorPoint.X = _selectedAnchorPoint.X + e.HorizontalChange;

                // Example: LeftStart1 at 300, the anchor at 320 and a change of -50 give 270,
                // which is lifted to 300, so change_x is -20.
                if (_selectedAnchorPoint.X <= left_end3_anchor_point.X)
                {
                    _selectedAnchorPoint.X = left_end3_anchor_point.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)
                {
                    _selectedAnchorPoint.X = _canvas.Width;
                }

                // The anchor is placed at the bounded X before the curve is updated.
                _selectedAnchorPoint.Move();
                // -20 in the example above; the control point moves by the same amount.
                change_x = _selectedAnchorPoint.X - befor_x;

                // ベジェのアンカーと曲線のアンカーのX座標を適用する
                _bezierLineLeftEnd.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // BezierPoint1 of the left-end curve has the same widened range as every
                // horizontal control point, [-_overViewSize, _canvas.Width + _overViewSize].
                if (_bezierLineLeftEnd.BezierPoint1.X + (change_x) < -1 * _overViewSize)
                {
                    _bezierLineLeftEnd.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
                }
                else if (_bezierLineLeftEnd.BezierPoint1.X + (change_x) > _canvas.Width + _overViewSize)
                {
                    _bezierLineLeftEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
                }
                else
                {
                    // The control point's Y is carried over unchanged.
                    _bezierLineLeftEnd.BezierPoint1 = new Point(_bezierLineLeftEnd.BezierPoint1.X + (change_x), _bezierLineLeftEnd.BezierPoint1.Y);
                }

                // Refresh is needed before LeftEnd3 is read from the curve.
                _bezierLineLeftEnd.Refresh();
                // 左終点中点を曲線の中点に合わせる
                left_end1_anchor_point.X = _bezierLineLeftEnd.GetPoint(false, (_canvas.Height / 2)).X;
                // GetPoint with false and half the canvas height gives LeftEnd3 its Y, as the line
                // above gave its X.
                left_end1_anchor_point.Y = _bezierLineLeftEnd.GetPoint(false, (_canvas.Height / 2)).Y;
                left_end1_anchor_point.Move();

                // The handle follows BezierPoint1.X only when this anchor has its handle enabled.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint1.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle moves after its guide line is reconnected.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftEnd2"))
            {
                // Second end of the left-end curve: LeftStart2, held in left_end3_anchor_point, is
                // the left-hand limit, Point2 and BezierPoint2 move, and LeftEnd3, held in
                // left_end2_anchor_point, is re-placed.
                var left_end3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                var left_end1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                var left_end2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();

                var change_x = (double)0;
                // Saved X for the clamped travel.
                var befor_x = _selectedAnchorPoint.X;

                // 左端のアンカーのX座標を変更
                _selectedAnchorPoint.X = _selectedAnchorPoint.X + e.HorizontalChange;

                // Bounds are LeftStart2.X and _canvas.Width. Example: width 1000 with the anchor
                // at 990 and a change of +25 gives 1015, which is cut to 1000, so change_x is 10.
                if (_selectedAnchorPoint.X <= left_end3_anchor_point.X)
                {
                    _selectedAnchorPoint.X = left_end3_anchor_point.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)
                {
                    _selectedAnchorPoint.X = _canvas.Width;
                }

                // Move sees the bounded X.
                _selectedAnchorPoint.Move();
                // 10 in the example, not the event's 25.
                change_x = _selectedAnchorPoint.X - befor_x;

                // ベジェのアンカーと曲線のアンカーのX座標を適用する
                _bezierLineLeftEnd.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // Out-of-range control point X values are pinned at -_overViewSize or at
                // _canvas.Width + _overViewSize.
                if (_bezierLineLeftEnd.BezierPoint2.X + (change_x) < -1 * _overViewSize)
                {
                    _bezierLineLeftEnd.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
                }
                else if (_bezierLineLeftEnd.BezierPoint2.X + (change_x) > _canvas.Width + _overViewSize)
                {
                    _bezierLineLeftEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
                }
                else
                {
                    // Only X moves; Y is reused.
                    _bezierLineLeftEnd.BezierPoint2 = new Point(_bezierLineLeftEnd.BezierPoint2.X + (change_x), _bezierLineLeftEnd.BezierPoint2.Y);
                }

                // The curve is refreshed before its middle anchor is recomputed.
                _bezierLineLeftEnd.Refresh();
                // 左終点中点を曲線の中点に合わせる
                left_end2_anchor_point.X = _bezierLineLeftEnd.GetPoint(false, (_canvas.Height / 2)).X;
                // Both coordinates of LeftEnd3 come from GetPoint with false and half the height.
                left_end2_anchor_point.Y = _bezierLineLeftEnd.GetPoint(false, (_canvas.Height / 2)).Y;
                left_end2_anchor_point.Move();

                // When enabled, the handle and guide line follow BezierPoint2.X.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint2.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle is moved last.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftEnd3"))
            {
                // The left-end middle anchor passes the horizontal change to
                // MidpointMovedForLeftEnd.
                MidpointMovedForLeftEnd(e.HorizontalChange);
            }
            // 上終点Y
            else if (_selectedAnchorPoint.Tag.Equals("UpperEnd1"))
            {
                // Upper-end anchors move in Y between UpperStart1.Y, held in
                // upper_end3_anchor_point, and the canvas height, so they stay below their paired
                // start anchor. UpperEnd3, held in upper_end1_anchor_point, is the middle anchor
                // re-placed.
                var upper_end3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                var upper_end2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                var upper_end1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();

                var change_y = (double)0;
                // Y before the step.
                var befor_y = _selectedAnchorPoint.Y;

                // 上端のアンカーのY座標を変更
                _selectedAnchorPoint.Y = _selectedAnchorPoint.Y + e.VerticalChange;

                // Example: UpperStart1 at 80 with the anchor at 100 and a change of -35 gives 65,
                // which is lifted to 80, so change_y is -20.
                if (_selectedAnchorPoint.Y <= upper_end3_anchor_point.Y)
                {
                    _selectedAnchorPoint.Y = upper_end3_anchor_point.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)
                {
                    _selectedAnchorPoint.Y = _canvas.Height;
                }

                // Move runs after the clamp.
                _selectedAnchorPoint.Move();
                // -20 in the example; this shifts BezierPoint1.Y by the same amount.
                change_y = _selectedAnchorPoint.Y - befor_y;

                // ベジェのアンカーと曲線のアンカーのY座標を適用する
                _bezierLineUpperEnd.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // The vertical control point range is [-_overViewSize, _canvas.Height +
                // _overViewSize]; values outside it are pinned at the edge.
                if (_bezierLineUpperEnd.BezierPoint1.Y + (change_y) < -1 * _overViewSize)
                {
                    _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, -1 * _overViewSize);
                }
                else if (_bezierLineUpperEnd.BezierPoint1.Y + (change_y) > _canvas.Height + _overViewSize)
                {
                    _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // The control point's X is kept.
                    _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, _bezierLineUpperEnd.BezierPoint1.Y + (change_y));
                }

                // Refresh comes before the GetPoint reads.
                _bezierLineUpperEnd.Refresh();
                // 上終点中点を曲線の中点に合わせる
                upper_end1_anchor_point.X = _bezierLineUpperEnd.GetPoint(true, (_canvas.Width / 2)).X;
                // GetPoint with true and half the canvas width supplies UpperEnd3's Y.
                upper_end1_anchor_point.Y = _bezierLineUpperEnd.GetPoint(true, (_canvas.Width / 2)).Y;
                upper_end1_anchor_point.Move();

                // Handle Y and guide line follow only when the anchor's handle is enabled.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint1.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle is moved after the line.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperEnd2"))
            {
                // Second end of the upper-end curve: UpperStart2 is the limit above, Point2 and
                // BezierPoint2 move, and UpperEnd3, held in upper_end2_anchor_point, is re-placed.
                var upper_end3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                var upper_end1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                var upper_end2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();

                var change_y = (double)0;
                // Saved Y for measuring travel.
                var befor_y = _selectedAnchorPoint.Y;

                // 上端のアンカーのY座標を変更
                _selectedAnchorPoint.Y = _selectedAnchorPoint.Y + e.VerticalChange;

                // Bounds are UpperStart2.Y and _canvas.Height. Example: height 600 with the anchor
                // at 600 and a change of +12 gives 612, which is cut to 600, so change_y is 0 and
                // the control point stays.
                if (_selectedAnchorPoint.Y <= upper_end3_anchor_point.Y)
                {
                    _selectedAnchorPoint.Y = upper_end3_anchor_point.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)
                {
                    _selectedAnchorPoint.Y = _canvas.Height;
                }

                // The anchor is placed at the bounded Y.
                _selectedAnchorPoint.Move();
                // Zero when the drag pushes against a limit the anchor already sits on.
                change_y = _selectedAnchorPoint.Y - befor_y;

                // ベジェのアンカーと曲線のアンカーのY座標を適用する
                _bezierLineUpperEnd.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // The shifted BezierPoint2.Y is pinned when it leaves the widened vertical range.
                if (_bezierLineUpperEnd.BezierPoint2.Y + (change_y) < -1 * _overViewSize)
                {
                    _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, -1 * _overViewSize);
                }
                else if (_bezierLineUpperEnd.BezierPoint2.Y + (change_y) > _canvas.Height + _overViewSize)
                {
                    _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // Only Y changes on the control point.
                    _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, _bezierLineUpperEnd.BezierPoint2.Y + (change_y));
                }

                // The curve is redrawn before its middle anchor is recomputed.
                _bezierLineUpperEnd.Refresh();
                // 上終点中点を曲線の中点に合わせる
                upper_end2_anchor_point.X = _bezierLineUpperEnd.GetPoint(true, (_canvas.Width / 2)).X;
                // UpperEnd3's Y comes from the same true and half-width GetPoint query as its X.
                upper_end2_anchor_point.Y = _bezierLineUpperEnd.GetPoint(true, (_canvas.Width / 2)).Y;
                upper_end2_anchor_point.Move();

                // With the handle enabled, it takes BezierPoint2.Y and the guide line is redrawn.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint2.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle is moved after its line.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperEnd3"))
            {
                // The upper-end middle anchor passes the vertical change to
                // MidpointMovedForUpperEnd.
                MidpointMovedForUpperEnd(e.VerticalChange);
            }
            // 右終点X
            else if (_selectedAnchorPoint.Tag.Equals("RightEnd1"))
            {
                // Right-end anchors are bounded by 0 on the left and by RightStart1, held in
                // right_end3_anchor_point, on the right, which keeps them left of their paired
                // start anchor. RightEnd3, held in right_end1_anchor_point, is the middle anchor
                // re-placed.
                var right_end3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                var right_end2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                var right_end1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();

                var change_x = (double)0;
                // X before the step.
                var befor_x = _selectedAnchorPoint.X;

                // 右端のアンカーのX座標を変更
                _selectedAnchorPoint.X = _selectedAnchorPoint.X + e.HorizontalChange;

                // Example: RightStart1 at 900 with the anchor at 880 and a change of +40 gives
                // 920, which is cut to 900, so change_x is 20. The 0 test runs first.
                if (_selectedAnchorPoint.X <= 0)
                {
                    _selectedAnchorPoint.X = 0;
                }
                else if (_selectedAnchorPoint.X >= right_end3_anchor_point.X)
                {
                    _selectedAnchorPoint.X = right_end3_anchor_point.X;
                }

                // Move runs with the bounded X.
                _selectedAnchorPoint.Move();
                // 20 in the example; BezierPoint1 moves by the same 20 unless it is pinned.
                change_x = _selectedAnchorPoint.X - befor_x;

                // ベジェのアンカー１と曲線右アンカー１のX座標を適用する
                _bezierLineRightEnd.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // The horizontal control point range is widened by _overViewSize past both canvas
                // edges.
                if (_bezierLineRightEnd.BezierPoint1.X + (change_x) < -1 * _overViewSize)
                {
                    _bezierLineRightEnd.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
                }
                else if (_bezierLineRightEnd.BezierPoint1.X + (change_x) > _canvas.Width + _overViewSize)
                {
                    _bezierLineRightEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
                }
                else
                {
                    // The control point's Y is reused unchanged.
                    _bezierLineRightEnd.BezierPoint1 = new Point(_bezierLineRightEnd.BezierPoint1.X + (change_x), _bezierLineRightEnd.BezierPoint1.Y);
                }

                // Refresh precedes the midpoint lookup.
                _bezierLineRightEnd.Refresh();
                // 右終点中点を曲線の中点に合わせる
                right_end1_anchor_point.X = _bezierLineRightEnd.GetPoint(false, (_canvas.Height / 2)).X;
                // RightEnd3 takes its Y from GetPoint with false and half the canvas height.
                right_end1_anchor_point.Y = _bezierLineRightEnd.GetPoint(false, (_canvas.Height / 2)).Y;
                right_end1_anchor_point.Move();

                // Handle X and guide line follow only when the anchor's handle is enabled.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint1.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle is moved after its line.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightEnd2"))
            {
                // Second end of the right-end curve: RightStart2 is the right-hand limit, Point2
                // and BezierPoint2 move, and RightEnd3, held in right_end2_anchor_point, is
                // re-placed.
                var right_end3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                var right_end1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                var right_end2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();

                var change_x = (double)0;
                // Saved X for the clamped travel.
                var befor_x = _selectedAnchorPoint.X;

                // 右端のアンカーのX座標を変更
                _selectedAnchorPoint.X = _selectedAnchorPoint.X + e.HorizontalChange;

                // Bounds are 0 and RightStart2.X. Example: the anchor at 10 with a change of -30
                // gives -20, which becomes 0, so change_x is -10.
                if (_selectedAnchorPoint.X <= 0)
                {
                    _selectedAnchorPoint.X = 0;
                }
                else if (_selectedAnchorPoint.X >= right_end3_anchor_point.X)
                {
                    _selectedAnchorPoint.X = right_end3_anchor_point.X;
                }

                // The thumb is placed at the bounded X.
                _selectedAnchorPoint.Move();
                // -10 in the example above.
                change_x = _selectedAnchorPoint.X - befor_x;

                // ベジェのアンカー２と曲線右アンカー２のX座標を適用する
                _bezierLineRightEnd.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // BezierPoint2.X is pinned at -_overViewSize or _canvas.Width + _overViewSize when
                // the shift would carry it past either.
                if (_bezierLineRightEnd.BezierPoint2.X + (change_x) < -1 * _overViewSize)
                {
                    _bezierLineRightEnd.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
                }
                else if (_bezierLineRightEnd.BezierPoint2.X + (change_x) > _canvas.Width + _overViewSize)
                {
                    _bezierLineRightEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
                }
                else
                {
                    // Only X of the control point changes.
                    _bezierLineRightEnd.BezierPoint2 = new Point(_bezierLineRightEnd.BezierPoint2.X + (change_x), _bezierLineRightEnd.BezierPoint2.Y);
                }

                // Refresh, then read back the middle anchor.
                _bezierLineRightEnd.Refresh();
                // 右終点中点を曲線の中点に合わせる
                right_end2_anchor_point.X = _bezierLineRightEnd.GetPoint(false, (_canvas.Height / 2)).X;
                // Both coordinates of RightEnd3 come from the same false and half-height GetPoint
                // query.
                right_end2_anchor_point.Y = _bezierLineRightEnd.GetPoint(false, (_canvas.Height / 2)).Y;
                right_end2_anchor_point.Move();

                // The handle takes BezierPoint2.X when enabled, and its line is redrawn.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint2.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle is moved last.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightEnd3"))
            {
                // The right-end middle anchor passes the horizontal change to
                // MidpointMovedForRightEnd.
                MidpointMovedForRightEnd(e.HorizontalChange);
            }
            // 下終点Y
            else if (_selectedAnchorPoint.Tag.Equals("LowerEnd1"))
            {
                // Lower-end anchors move in Y between 0 and LowerStart1.Y, held in
                // lower_end3_anchor_point, so they stay above their paired start anchor.
                // LowerEnd3, held in lower_end1_anchor_point, is the middle anchor re-placed.
                var lower_end3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                var lower_end2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                var lower_end1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

                var change_y = (double)0;
                // Y before the step.
                var befor_y = _selectedAnchorPoint.Y;

                // 下端のアンカーのY座標を変更
                _selectedAnchorPoint.Y = _selectedAnchorPoint.Y + e.VerticalChange;

                // Example: LowerStart1 at 500 with the anchor at 480 and a change of +45 gives
                // 525, which is cut to 500, so change_y is 20.
                if (_selectedAnchorPoint.Y <= 0)
                {
                    _selectedAnchorPoint.Y = 0;
                }
                else if (_selectedAnchorPoint.Y >= lower_end3_anchor_point.Y)
                {
                    _selectedAnchorPoint.Y = lower_end3_anchor_point.Y;
                }

                // Move runs once Y is bounded.
                _selectedAnchorPoint.Move();
                // 20 in the example; the control point gets the same shift.
                change_y = _selectedAnchorPoint.Y - befor_y;

                // ベジェのアンカー１と曲線下アンカー１のY座標を適用する
                _bezierLineLowerEnd.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // BezierPoint1.Y is pinned to the vertical range widened by _overViewSize when it
                // would leave it.
                if (_bezierLineLowerEnd.BezierPoint1.Y + (change_y) < -1 * _overViewSize)
                {
                    _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, -1 * _overViewSize);
                }
                else if (_bezierLineLowerEnd.BezierPoint1.Y + (change_y) > _canvas.Height + _overViewSize)
                {
                    _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // The control point's X is kept.
                    _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, _bezierLineLowerEnd.BezierPoint1.Y + (change_y));
                }

                // The lower-end curve is refreshed before LowerEnd3 is read from it.
                _bezierLineLowerEnd.Refresh();
                // 下終点中点を曲線の中点に合わせる
                lower_end1_anchor_point.X = _bezierLineLowerEnd.GetPoint(true, (_canvas.Width / 2)).X;
                // GetPoint with true and half the canvas width supplies LowerEnd3's Y.
                lower_end1_anchor_point.Y = _bezierLineLowerEnd.GetPoint(true, (_canvas.Width / 2)).Y;
                lower_end1_anchor_point.Move();

                // Handle Y and guide line follow only when the anchor's handle is enabled.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint1.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle is moved after its line.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerEnd2"))
            {
                // Second end of the lower-end curve: LowerStart2 is the limit below, Point2 and
                // BezierPoint2 move, and LowerEnd3, held in lower_end2_anchor_point, is re-placed.
                var lower_end3_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                var lower_end1_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                var lower_end2_anchor_point = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

                var change_y = (double)0;
                // Saved Y for measuring travel.
                var befor_y = _selectedAnchorPoint.Y;

                // 下端のアンカーのY座標を変更
                _selectedAnchorPoint.Y = _selectedAnchorPoint.Y + e.VerticalChange;

                // Bounds are 0 and LowerStart2.Y. Example: the anchor at 5 with a change of -9
                // gives -4, which becomes 0, so change_y is -5.
                if (_selectedAnchorPoint.Y <= 0)
                {
                    _selectedAnchorPoint.Y = 0;
                }
                else if (_selectedAnchorPoint.Y >= lower_end3_anchor_point.Y)
                {
                    _selectedAnchorPoint.Y = lower_end3_anchor_point.Y;
                }

                // The anchor is placed at the bounded Y.
                _selectedAnchorPoint.Move();
                // -5 in the example above.
                change_y = _selectedAnchorPoint.Y - befor_y;

                // ベジェのアンカー２と曲線下アンカー２のY座標を適用する
                _bezierLineLowerEnd.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                // The shifted BezierPoint2.Y is pinned at the edge of [-_overViewSize,
                // _canvas.Height + _overViewSize] when it falls outside.
                if (_bezierLineLowerEnd.BezierPoint2.Y + (change_y) < -1 * _overViewSize)
                {
                    _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, -1 * _overViewSize);
                }
                else if (_bezierLineLowerEnd.BezierPoint2.Y + (change_y) > _canvas.Height + _overViewSize)
                {
                    _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // Only Y changes on the control point.
                    _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, _bezierLineLowerEnd.BezierPoint2.Y + (change_y));
                }

                // Refresh precedes the GetPoint reads.
                _bezierLineLowerEnd.Refresh();
                // 下終点中点を曲線の中点に合わせる
                lower_end2_anchor_point.X = _bezierLineLowerEnd.GetPoint(true, (_canvas.Width / 2)).X;
                // LowerEnd3's Y comes from the same true and half-width query as its X.
                lower_end2_anchor_point.Y = _bezierLineLowerEnd.GetPoint(true, (_canvas.Width / 2)).Y;
                lower_end2_anchor_point.Move();

                // When the handle is enabled, it takes BezierPoint2.Y and its guide line is
                // reconnected.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint2.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // The handle is moved last.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerEnd3"))
            {
                // The lower-end middle anchor passes the vertical change to
                // MidpointMovedForLowerEnd.
                MidpointMovedForLowerEnd(e.VerticalChange);
            }
            // Runs after every branch, including the midpoint hand-offs and a tag that matches
            // none of the twenty-four names. It is skipped only by the early return in Bézier mode
            // or when an exception is thrown above.
            SetEdgeBlendingPos();
        }
    }
}
