/*
 * Moves edge-blending anchors while their thumbs are dragged on a canvas. Each of four edges has a
 * Start curve and an End curve, each set by two anchors with control points, plus a midpoint
 * anchor placed on the curve. A drag step moves one anchor along its edge's single axis, clamps it
 * between a canvas border and the matching anchor of the other curve, and shifts the curve's
 * control point by that clamped amount. The curve is refreshed, its midpoint anchor is put back on
 * it, the handle line follows, and SetEdgeBlendingPos recomputes the blend positions. Midpoint
 * anchors are handed to separate per-curve handlers.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using LorviZa.Controls;
using LorviZa.Models;
using System;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// Interaction logic for FmpEdgeBlendingPanel.xaml
    /// </summary>
    public partial class FmpEdgeBlendingPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Runs once per drag step, and e.HorizontalChange and e.VerticalChange hold only that
        /// step's deltas. Key finds the anchor and Tag then picks the branch, so the two must
        /// agree. A Tag that matches none of the branches moves nothing, but control still reaches
        /// SetEdgeBlendingPos at the end.
        /// </summary>
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // While bezier mode is on, dragging an anchor thumb does nothing here, so anchors and
            // their control points cannot both be edited in one drag.
            if (_bezierModeFlg == true)
            {
                // Returning here also skips SetEdgeBlendingPos at the end and leaves
                // _selectedAnchorPoint unchanged, so the blend positions are not recomputed during
                // bezier mode.
                return;
            }

            // The cast throws InvalidCastException if this handler is attached to anything other
            // than a Thumb. DataContext must be non-null, because ToString is called on it while
            // each anchor's Key is compared.
            Thumb thumb = (Thumb)sender;
            // The thumb's DataContext string must equal exactly one anchor Key. Single throws if
            // no anchor or more than one matches, so keys have to stay unique across all four
            // edges.
            _selectedAnchorPoint = _anchorPointList.Where(o => o.Key == thumb.DataContext.ToString()).Single();

            // Tags ending in 1 or 2 name the two anchors of one curve, and the tag ending in 3
            // names that curve's midpoint. Tag.Equals is called on the selected anchor, so an
            // anchor with a null Tag would throw here.
            if (_selectedAnchorPoint.Tag.Equals("LeftStart1"))
            {
                // LeftEnd1 is the upper limit for this anchor's X. A left Start anchor can reach
                // its End partner but never pass it, so the Start curve stays at or left of the
                // End curve at this end.
                AnchorPoint leftEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                AnchorPoint leftStart2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                // The midpoint anchor is looked up so its position can be recalculated from the
                // curve after the move. The drag delta itself is never applied to it.
                AnchorPoint midpointOfLeftStart = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();

                //移動前の座標
                double S1GapValueX = 0f;
                // The old X is saved so that the control point later shifts by the clamped
                // movement rather than the raw delta. Example: old X 40, LeftEnd1.X 120 and a
                // delta of -55 give -15, which is clamped to 0, so the shift passed on is -40 and
                // not -55.
                double S1OldPosX = _selectedAnchorPoint.X;

                // A left or right boundary anchor moves only along X; its Y is never changed here.
                // Each branch follows the same order: clamp, Move, shift, curve update, Refresh,
                // midpoint, handle.
                _selectedAnchorPoint.X += e.HorizontalChange;
                //X座標の補正
                if (_selectedAnchorPoint.X <= 0f)
                {
                    // The test uses <=, so an anchor already at 0 stays there when pushed further
                    // left. The shift computed below is then 0, and the control point does not
                    // move.
                    _selectedAnchorPoint.X = 0f;
                }
                else if (_selectedAnchorPoint.X >= leftEnd1.X)
                {
                    // Example: with LeftEnd1.X at 120, an old X of 100 and a delta of +35, X
                    // becomes 135 and is set to 120. The shift passed on is +20.
                    _selectedAnchorPoint.X = leftEnd1.X;
                }
                // Move is called after clamping, so the thumb is drawn only at the corrected
                // position.
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueX = _selectedAnchorPoint.X - S1OldPosX;

                // Anchor 1 drives Point1 and BezierPoint1 of the curve; anchor 2 drives Point2 and
                // BezierPoint2.
                _bezierLineLeftStart.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                // The control point may sit outside the canvas by up to _overViewSize on either
                // side. With a width of 800 and _overViewSize of 50, its X stays within -50..850.
                // Once it hits that limit it stops while the anchor keeps moving, so their offset
                // shrinks.
                if (_bezierLineLeftStart.BezierPoint1.X + S1GapValueX < -1f * _overViewSize)
                {
                    // Example with _overViewSize 50: BezierPoint1.X at -30 and a shift of -40
                    // would give -70, so the point is pinned at -50. The extra -20 is not
                    // remembered, so a later shift of +40 leaves it at -10 rather than -30.
                    _bezierLineLeftStart.BezierPoint1 = new Point(-1f * _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
                }
                else if (_bezierLineLeftStart.BezierPoint1.X + S1GapValueX > _canvas.Width + _overViewSize)
                {
                    // The upper limit reads _canvas.Width on every drag step, so the allowed range
                    // follows the canvas width as it is when the step runs.
                    _bezierLineLeftStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
                }
                else
                {
                    // Inside the range the control point moves by exactly the anchor's clamped
                    // shift, so the horizontal offset between anchor and control point stays the
                    // same.
                    _bezierLineLeftStart.BezierPoint1 = new Point(_bezierLineLeftStart.BezierPoint1.X + S1GapValueX, _bezierLineLeftStart.BezierPoint1.Y);
                }
                // Refresh must come before GetPoint below, so the midpoint is read from the
                // updated curve and not the previous one.
                _bezierLineLeftStart.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfLeftStart.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2f).X;
                // X and Y come from two separate GetPoint calls with the same arguments, false and
                // half the canvas height. With a height of 600, that argument is 300.
                midpointOfLeftStart.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2f).Y;
                // The midpoint thumb is moved once, after both of its coordinates are set from the
                // refreshed curve.
                midpointOfLeftStart.Move();

                // The handle line is redrawn only when this anchor has bezier enabled. It assumes
                // _selectedBezierPoint and _selectedBezierLine already belong to this anchor. Only
                // X is copied into the handle, because a left boundary control point moves only
                // horizontally.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // When IsEnableBezier is false, the curve's control point has still moved
                    // above, and only the visible handle is left where it was.
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint1.X;
                    // The handle line runs from the control point to the anchor, so both ends are
                    // refreshed after either one moves.
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    // Once the line ends are set, Move places the handle's thumb, so after this
                    // step the thumb and the line end share the same X.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftStart2"))
            {
                // For the second anchor the limit is LeftEnd2 instead of LeftEnd1, so each Start
                // anchor is bounded only by the End anchor with the same index.
                AnchorPoint leftEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                AnchorPoint leftStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                // Both anchors of the left Start curve update this one shared midpoint,
                // LeftStart3.
                AnchorPoint midpointOfLeftStart = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();

                //移動前の座標
                double S1GapValueX = 0f;
                // Example: LeftEnd2.X 200, old X 190 and a delta of +25 give 215, which is clamped
                // to 200, so the shift is +10.
                double S1OldPosX = _selectedAnchorPoint.X;

                _selectedAnchorPoint.X += e.HorizontalChange;
                //X座標の補正
                if (_selectedAnchorPoint.X <= 0f)
                {
                    _selectedAnchorPoint.X = 0f;
                }
                else if (_selectedAnchorPoint.X >= leftEnd2.X)
                {
                    // If the delta lands X exactly on LeftEnd2.X, this branch assigns the same
                    // value, and the shift is the full delta.
                    _selectedAnchorPoint.X = leftEnd2.X;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueX = _selectedAnchorPoint.X - S1OldPosX;

                // Only Point2 is replaced, so Point1 and BezierPoint1, which follow LeftStart1,
                // keep their values.
                _bezierLineLeftStart.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                // As with BezierPoint1, the control point is limited to -_overViewSize..Width +
                // _overViewSize and moves by the clamped shift.
                if (_bezierLineLeftStart.BezierPoint2.X + S1GapValueX < -1f * _overViewSize)
                {
                    _bezierLineLeftStart.BezierPoint2 = new Point(-1f * _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
                }
                else if (_bezierLineLeftStart.BezierPoint2.X + S1GapValueX > _canvas.Width + _overViewSize)
                {
                    _bezierLineLeftStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
                }
                else
                {
                    _bezierLineLeftStart.BezierPoint2 = new Point(_bezierLineLeftStart.BezierPoint2.X + S1GapValueX, _bezierLineLeftStart.BezierPoint2.Y);
                }
                // Refresh comes after both Point2 and BezierPoint2 are assigned, so it sees the
                // new anchor and its control point together.
                _bezierLineLeftStart.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfLeftStart.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2f).X;
                midpointOfLeftStart.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2f).Y;
                midpointOfLeftStart.Move();

                // The same _selectedBezierPoint and _selectedBezierLine fields serve either
                // anchor, so the handle that moves is whichever one those fields hold when the
                // drag step runs.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The second handle follows BezierPoint2, matching the anchor that was
                    // dragged.
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint2.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftStart3"))
            {
                // The midpoint anchor is not clamped here. It passes the raw horizontal delta to
                // its own handler, and only the X change is used.
                MidpointMovedForLeftStart(e.HorizontalChange);
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperStart1"))
            {
                // An upper Start anchor is limited to 0 at the low end and UpperEnd1.Y at the high
                // end. On this edge the Start curve therefore stays at or nearer Y 0 than the End
                // curve.
                AnchorPoint upperEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                AnchorPoint upperStart2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                AnchorPoint midpointOfUpperStart = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();

                //移動前の座標
                double S1GapValueY = 0f;
                // Example: old Y 30, UpperEnd1.Y 90 and a delta of -50 give -20, which is clamped
                // to 0, so the shift is -30.
                double S1OldPosY = _selectedAnchorPoint.Y;

                // An upper boundary anchor moves only along Y. The vertical delta is used, and the
                // horizontal change is ignored.
                _selectedAnchorPoint.Y += e.VerticalChange;
                //Y座標の補正
                if (_selectedAnchorPoint.Y <= 0f)
                {
                    // The test uses <=, so an anchor resting at Y 0 produces a zero shift when
                    // dragged further up, and its control point stays put.
                    _selectedAnchorPoint.Y = 0f;
                }
                else if (_selectedAnchorPoint.Y >= upperEnd1.Y)
                {
                    _selectedAnchorPoint.Y = upperEnd1.Y;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueY = _selectedAnchorPoint.Y - S1OldPosY;

                // The anchor's X is never changed in this branch, so Point1 moves only vertically
                // along the top edge.
                _bezierLineUpperStart.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                // The control point Y is limited to -_overViewSize..Height + _overViewSize. With a
                // height of 600 and a margin of 50, that is -50..650.
                if (_bezierLineUpperStart.BezierPoint1.Y + S1GapValueY < -1f * _overViewSize)
                {
                    // Example with _overViewSize 50: BezierPoint1.Y at -40 and a shift of -30
                    // would give -70, so the point is pinned at -50.
                    _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, -1f * _overViewSize);
                }
                else if (_bezierLineUpperStart.BezierPoint1.Y + S1GapValueY > _canvas.Height + _overViewSize)
                {
                    // For upper and lower curves the far bound uses _canvas.Height plus the
                    // margin, because their control points move along Y.
                    _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _bezierLineUpperStart.BezierPoint1.Y + S1GapValueY);
                }
                _bezierLineUpperStart.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfUpperStart.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2f).X;
                // Horizontal edges call GetPoint with true and half the canvas width. With a width
                // of 800, that argument is 400.
                midpointOfUpperStart.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2f).Y;
                midpointOfUpperStart.Move();

                // As on the left edge, the curve's control point has moved whether or not
                // IsEnableBezier is set, and only the drawn handle depends on this flag.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // Only Y is copied into the handle, since upper and lower control points move
                    // vertically only.
                    _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint1.Y;
                    // The handle keeps its X. Only its Y follows BezierPoint1, and then both ends
                    // of the line are reassigned from the current positions.
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperStart2"))
            {
                // UpperStart2 is bounded by UpperEnd2, the End anchor with the same index, not by
                // UpperEnd1.
                AnchorPoint upperEnd2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                AnchorPoint upperStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                AnchorPoint midpointOfUpperStart = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();

                //移動前の座標
                double S1GapValueY = 0f;
                // Example: old Y 60, UpperEnd2.Y 100 and a delta of +70 give 130, which is clamped
                // to 100, so the shift is +40.
                double S1OldPosY = _selectedAnchorPoint.Y;

                _selectedAnchorPoint.Y += e.VerticalChange;
                //Y座標の補正
                if (_selectedAnchorPoint.Y <= 0f)
                {
                    _selectedAnchorPoint.Y = 0f;
                }
                else if (_selectedAnchorPoint.Y >= upperEnd2.Y)
                {
                    _selectedAnchorPoint.Y = upperEnd2.Y;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueY = _selectedAnchorPoint.Y - S1OldPosY;

                // Only Point2 of the upper Start curve changes, so the end driven by UpperStart1
                // stays where it was.
                _bezierLineUpperStart.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                if (_bezierLineUpperStart.BezierPoint2.Y + S1GapValueY < -1f * _overViewSize)
                {
                    _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, -1f * _overViewSize);
                }
                else if (_bezierLineUpperStart.BezierPoint2.Y + S1GapValueY > _canvas.Height + _overViewSize)
                {
                    _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _bezierLineUpperStart.BezierPoint2.Y + S1GapValueY);
                }
                // Refresh runs after the anchor and its control point are both assigned, before
                // the UpperStart3 midpoint is read from the curve.
                _bezierLineUpperStart.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfUpperStart.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2f).X;
                midpointOfUpperStart.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2f).Y;
                midpointOfUpperStart.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The second handle follows BezierPoint2. The handle's X is untouched, as for
                    // the first upper anchor.
                    _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint2.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperStart3"))
            {
                // The upper midpoint passes only the vertical delta to its handler.
                MidpointMovedForUpperStart(e.VerticalChange);
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightStart1"))
            {
                // The right edge mirrors the left: a Start anchor's X runs from RightEnd1.X up to
                // _canvas.Width, so here the Start curve lies at or beyond the End curve.
                AnchorPoint rightEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                AnchorPoint rightStart2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                AnchorPoint midpointOfRightStart = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();

                //移動前の座標
                double S1GapValueX = 0f;
                // Example: width 800, RightEnd1.X 700, old X 780 and a delta of +40 give 820,
                // which is clamped to 800, so the shift is +20.
                double S1OldPosX = _selectedAnchorPoint.X;

                _selectedAnchorPoint.X += e.HorizontalChange;
                //X座標の補正
                if (_selectedAnchorPoint.X <= rightEnd1.X)
                {
                    // The partner check comes first here. Dragging left past RightEnd1 stops the
                    // anchor exactly on it, and the shift is only the distance actually travelled.
                    _selectedAnchorPoint.X = rightEnd1.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)
                {
                    _selectedAnchorPoint.X = _canvas.Width;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueX = _selectedAnchorPoint.X - S1OldPosX;

                // Point1 of the right Start curve keeps the anchor's unchanged Y, so the curve end
                // slides only horizontally.
                _bezierLineRightStart.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                // The right boundary control point uses the same -_overViewSize..Width +
                // _overViewSize range as the left one.
                if (_bezierLineRightStart.BezierPoint1.X + S1GapValueX < -1f * _overViewSize)
                {
                    // Example with _overViewSize 50: BezierPoint1.X at -20 and a shift of -45
                    // would give -65, so the point is pinned at -50.
                    _bezierLineRightStart.BezierPoint1 = new Point(-1f * _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
                }
                else if (_bezierLineRightStart.BezierPoint1.X + S1GapValueX > _canvas.Width + _overViewSize)
                {
                    // Example: width 800, _overViewSize 50, BezierPoint1.X at 840 and a shift of
                    // +20 would give 860, so the point is pinned at 850.
                    _bezierLineRightStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
                }
                else
                {
                    _bezierLineRightStart.BezierPoint1 = new Point(_bezierLineRightStart.BezierPoint1.X + S1GapValueX, _bezierLineRightStart.BezierPoint1.Y);
                }
                // Refresh must follow both assignments, because the RightStart3 midpoint is read
                // from the curve on the next lines.
                _bezierLineRightStart.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfRightStart.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2f).X;
                // The right edge uses false and half the canvas height in GetPoint, the same
                // arguments as the left edge.
                midpointOfRightStart.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2f).Y;
                midpointOfRightStart.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // Only X is copied into the handle, matching the horizontal-only movement of
                    // this control point.
                    _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint1.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightStart2"))
            {
                // RightStart2 is bounded below by RightEnd2, the End anchor with the same index.
                AnchorPoint rightEnd2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                AnchorPoint rightStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                AnchorPoint midpointOfRightStart = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();

                //移動前の座標
                double S1GapValueX = 0f;
                // Example: RightEnd2.X 650, old X 660 and a delta of -30 give 630, which is
                // clamped to 650, so the shift is -10.
                double S1OldPosX = _selectedAnchorPoint.X;

                _selectedAnchorPoint.X += e.HorizontalChange;
                //X座標の補正
                if (_selectedAnchorPoint.X <= rightEnd2.X)
                {
                    _selectedAnchorPoint.X = rightEnd2.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)
                {
                    _selectedAnchorPoint.X = _canvas.Width;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueX = _selectedAnchorPoint.X - S1OldPosX;

                // Only Point2 changes, so the end of the right Start curve driven by RightStart1
                // is unaffected.
                _bezierLineRightStart.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                if (_bezierLineRightStart.BezierPoint2.X + S1GapValueX < -1f * _overViewSize)
                {
                    _bezierLineRightStart.BezierPoint2 = new Point(-1f * _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
                }
                else if (_bezierLineRightStart.BezierPoint2.X + S1GapValueX > _canvas.Width + _overViewSize)
                {
                    _bezierLineRightStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
                }
                else
                {
                    _bezierLineRightStart.BezierPoint2 = new Point(_bezierLineRightStart.BezierPoint2.X + S1GapValueX, _bezierLineRightStart.BezierPoint2.Y);
                }
                // The midpoint RightStart3 is shared by both right Start anchors, so it is
                // recalculated from the curve after either one moves.
                _bezierLineRightStart.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfRightStart.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2f).X;
                midpointOfRightStart.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2f).Y;
                midpointOfRightStart.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The second right handle follows BezierPoint2, and its Y is left as it was.
                    _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint2.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightStart3"))
            {
                // The right start midpoint passes only the horizontal delta to its handler.
                MidpointMovedForRightStart(e.HorizontalChange);
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerStart1"))
            {
                // A lower Start anchor's Y runs from LowerEnd1.Y up to _canvas.Height, mirroring
                // the upper edge, so the Start curve stays at or below the End curve.
                AnchorPoint lowerEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                AnchorPoint lowerStart2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                AnchorPoint midpointOfLowerStart = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();

                //移動前の座標
                double S1GapValueY = 0f;
                // Example: height 600, LowerEnd1.Y 520, old Y 540 and a delta of -30 give 510,
                // which is clamped to 520, so the shift is -20.
                double S1OldPosY = _selectedAnchorPoint.Y;

                _selectedAnchorPoint.Y += e.VerticalChange;
                //Y座標の補正
                if (_selectedAnchorPoint.Y <= lowerEnd1.Y)
                {
                    _selectedAnchorPoint.Y = lowerEnd1.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)
                {
                    // Example: height 600, old Y 590 and a delta of +25 give 615, which is clamped
                    // to 600, so the shift is +10.
                    _selectedAnchorPoint.Y = _canvas.Height;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueY = _selectedAnchorPoint.Y - S1OldPosY;

                // The anchor's X is never changed in this branch, so Point1 of the lower Start
                // curve slides only vertically.
                _bezierLineLowerStart.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                // The lower control point Y is limited to -_overViewSize..Height + _overViewSize.
                if (_bezierLineLowerStart.BezierPoint1.Y + S1GapValueY < -1f * _overViewSize)
                {
                    // Example with _overViewSize 50: BezierPoint1.Y at -30 and a shift of -25
                    // would give -55, so the point is pinned at -50.
                    _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, -1f * _overViewSize);
                }
                else if (_bezierLineLowerStart.BezierPoint1.Y + S1GapValueY > _canvas.Height + _overViewSize)
                {
                    _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _bezierLineLowerStart.BezierPoint1.Y + S1GapValueY);
                }
                _bezierLineLowerStart.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfLowerStart.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2f).X;
                // Lower edges call GetPoint with true and half the canvas width, the same
                // arguments as upper edges.
                midpointOfLowerStart.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2f).Y;
                midpointOfLowerStart.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // Only Y is copied into the handle, and then the line is rebuilt from the
                    // handle and the anchor.
                    _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint1.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerStart2"))
            {
                // LowerStart2 is bounded above by LowerEnd2, the End anchor with the same index.
                AnchorPoint lowerEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                AnchorPoint lowerStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                AnchorPoint midpointOfLowerStart = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();

                //移動前の座標
                double S1GapValueY = 0f;
                // Example: LowerEnd2.Y 500, old Y 505 and a delta of -20 give 485, which is
                // clamped to 500, so the shift is -5.
                double S1OldPosY = _selectedAnchorPoint.Y;

                _selectedAnchorPoint.Y += e.VerticalChange;
                //Y座標の補正
                if (_selectedAnchorPoint.Y <= lowerEnd2.Y)
                {
                    _selectedAnchorPoint.Y = lowerEnd2.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)
                {
                    _selectedAnchorPoint.Y = _canvas.Height;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueY = _selectedAnchorPoint.Y - S1OldPosY;

                // Only Point2 changes, so the end of the lower Start curve driven by LowerStart1
                // stays in place.
                _bezierLineLowerStart.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                if (_bezierLineLowerStart.BezierPoint2.Y + S1GapValueY < -1f * _overViewSize)
                {
                    _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, -1f * _overViewSize);
                }
                else if (_bezierLineLowerStart.BezierPoint2.Y + S1GapValueY > _canvas.Height + _overViewSize)
                {
                    _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _bezierLineLowerStart.BezierPoint2.Y + S1GapValueY);
                }
                _bezierLineLowerStart.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfLowerStart.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2f).X;
                midpointOfLowerStart.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2f).Y;
                midpointOfLowerStart.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle tracks BezierPoint2 after the clamp, so it matches the control
                    // point even when the point was pinned at a bound.
                    _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint2.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerStart3"))
            {
                // The lower start midpoint passes only the vertical delta to its handler.
                MidpointMovedForLowerStart(e.VerticalChange);
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftEnd1"))
            {
                // The left End anchors have the opposite range to the Start anchors: from
                // LeftStart1.X up to the canvas width. Dragging either curve toward the other
                // stops where they meet.
                AnchorPoint leftStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                AnchorPoint leftEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                AnchorPoint midpointOfLeftEnd = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();

                //移動前の座標
                double S1GapValueX = 0f;
                // Example: LeftStart1.X 40, old X 60 and a delta of -30 give 30, which is clamped
                // to 40, so the shift is -20.
                double S1OldPosX = _selectedAnchorPoint.X;

                _selectedAnchorPoint.X += e.HorizontalChange;
                //X座標の補正
                if (_selectedAnchorPoint.X <= leftStart1.X)
                {
                    _selectedAnchorPoint.X = leftStart1.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)
                {
                    // Example: width 800, old X 790 and a delta of +30 give 820, which is clamped
                    // to 800, so the shift is +10.
                    _selectedAnchorPoint.X = _canvas.Width;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueX = _selectedAnchorPoint.X - S1OldPosX;

                // The end anchors drive the separate LeftEnd curve, never the LeftStart curve.
                _bezierLineLeftEnd.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                // The left End curve's control point uses the same -_overViewSize to width plus
                // _overViewSize range as the Start curves.
                if (_bezierLineLeftEnd.BezierPoint1.X + S1GapValueX < -1f * _overViewSize)
                {
                    _bezierLineLeftEnd.BezierPoint1 = new Point(-1f * _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
                }
                else if (_bezierLineLeftEnd.BezierPoint1.X + S1GapValueX > _canvas.Width + _overViewSize)
                {
                    _bezierLineLeftEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
                }
                else
                {
                    _bezierLineLeftEnd.BezierPoint1 = new Point(_bezierLineLeftEnd.BezierPoint1.X + S1GapValueX, _bezierLineLeftEnd.BezierPoint1.Y);
                }
                // Refresh comes before GetPoint so that LeftEnd3 is read from the left End curve
                // with its new values.
                _bezierLineLeftEnd.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfLeftEnd.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2f).X;
                // The midpoint of the left End curve is recalculated with false and half the
                // height, the same arguments as the left Start curve.
                midpointOfLeftEnd.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2f).Y;
                midpointOfLeftEnd.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle follows BezierPoint1 of the left End curve, not the left Start
                    // curve.
                    _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint1.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftEnd2"))
            {
                // LeftEnd2 is bounded below by LeftStart2, the Start anchor with the same index.
                AnchorPoint leftStart2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                AnchorPoint leftEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                AnchorPoint midpointOfLeftEnd = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();

                //移動前の座標
                double S1GapValueX = 0f;
                // Example: LeftStart2.X 100, old X 110 and a delta of -25 give 85, which is
                // clamped to 100, so the shift is -10.
                double S1OldPosX = _selectedAnchorPoint.X;

                _selectedAnchorPoint.X += e.HorizontalChange;
                //X座標の補正
                if (_selectedAnchorPoint.X <= leftStart2.X)
                {
                    _selectedAnchorPoint.X = leftStart2.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)
                {
                    _selectedAnchorPoint.X = _canvas.Width;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueX = _selectedAnchorPoint.X - S1OldPosX;

                // Only Point2 of the left End curve changes, so the end driven by LeftEnd1 is left
                // alone.
                _bezierLineLeftEnd.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                if (_bezierLineLeftEnd.BezierPoint2.X + S1GapValueX < -1f * _overViewSize)
                {
                    _bezierLineLeftEnd.BezierPoint2 = new Point(-1f * _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
                }
                else if (_bezierLineLeftEnd.BezierPoint2.X + S1GapValueX > _canvas.Width + _overViewSize)
                {
                    _bezierLineLeftEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
                }
                else
                {
                    _bezierLineLeftEnd.BezierPoint2 = new Point(_bezierLineLeftEnd.BezierPoint2.X + S1GapValueX, _bezierLineLeftEnd.BezierPoint2.Y);
                }
                _bezierLineLeftEnd.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfLeftEnd.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2f).X;
                midpointOfLeftEnd.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2f).Y;
                midpointOfLeftEnd.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The second handle of the left End curve follows BezierPoint2, and its Y is
                    // unchanged.
                    _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint2.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftEnd3"))
            {
                // The left end midpoint passes only the horizontal delta to its handler.
                MidpointMovedForLeftEnd(e.HorizontalChange);
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperEnd1"))
            {
                // An upper End anchor's Y runs from UpperStart1.Y up to the canvas height, the
                // reverse of the upper Start anchor's range.
                AnchorPoint upperStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                AnchorPoint upperEnd2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                AnchorPoint midpointOfUpperEnd = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();

                //移動前の座標
                double S1GapValueY = 0f;
                // Example: UpperStart1.Y 40, old Y 50 and a delta of -20 give 30, which is clamped
                // to 40, so the shift is -10.
                double S1OldPosY = _selectedAnchorPoint.Y;

                _selectedAnchorPoint.Y += e.VerticalChange;
                //Y座標の補正
                if (_selectedAnchorPoint.Y <= upperStart1.Y)
                {
                    _selectedAnchorPoint.Y = upperStart1.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)
                {
                    _selectedAnchorPoint.Y = _canvas.Height;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueY = _selectedAnchorPoint.Y - S1OldPosY;

                // Point1 of the upper End curve keeps the anchor's fixed X, so this end of the
                // curve moves only vertically.
                _bezierLineUpperEnd.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                if (_bezierLineUpperEnd.BezierPoint1.Y + S1GapValueY < -1f * _overViewSize)
                {
                    _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, -1f * _overViewSize);
                }
                else if (_bezierLineUpperEnd.BezierPoint1.Y + S1GapValueY > _canvas.Height + _overViewSize)
                {
                    _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, _bezierLineUpperEnd.BezierPoint1.Y + S1GapValueY);
                }
                _bezierLineUpperEnd.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfUpperEnd.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2f).X;
                // UpperEnd3 is recalculated with true and half the canvas width, the same
                // arguments as the upper Start midpoint.
                midpointOfUpperEnd.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2f).Y;
                midpointOfUpperEnd.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // Only Y is taken from BezierPoint1, in line with the vertical-only movement
                    // of upper control points.
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint1.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperEnd2"))
            {
                // UpperEnd2 is bounded below by UpperStart2, the Start anchor with the same index.
                AnchorPoint upperStart2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                AnchorPoint upperEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                AnchorPoint midpointOfUpperEnd = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();

                //移動前の座標
                double S1GapValueY = 0f;
                // Example: height 600, old Y 590 and a delta of +40 give 630, which is clamped to
                // 600, so the shift is +10.
                double S1OldPosY = _selectedAnchorPoint.Y;

                _selectedAnchorPoint.Y += e.VerticalChange;
                //Y座標の補正
                if (_selectedAnchorPoint.Y <= upperStart2.Y)
                {
                    _selectedAnchorPoint.Y = upperStart2.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)
                {
                    _selectedAnchorPoint.Y = _canvas.Height;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueY = _selectedAnchorPoint.Y - S1OldPosY;

                // Only Point2 of the upper End curve is replaced, so the end driven by UpperEnd1
                // keeps its value.
                _bezierLineUpperEnd.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                if (_bezierLineUpperEnd.BezierPoint2.Y + S1GapValueY < -1f * _overViewSize)
                {
                    _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, -1f * _overViewSize);
                }
                else if (_bezierLineUpperEnd.BezierPoint2.Y + S1GapValueY > _canvas.Height + _overViewSize)
                {
                    _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, _bezierLineUpperEnd.BezierPoint2.Y + S1GapValueY);
                }
                _bezierLineUpperEnd.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfUpperEnd.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2f).X;
                midpointOfUpperEnd.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2f).Y;
                midpointOfUpperEnd.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle reads BezierPoint2 after its clamp, so a pinned control point and
                    // its handle stay at the same Y.
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint2.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperEnd3"))
            {
                // The upper end midpoint passes only the vertical delta to its handler.
                MidpointMovedForUpperEnd(e.VerticalChange);
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightEnd1"))
            {
                // A right End anchor's X runs from 0 up to RightStart1.X, mirroring the left End
                // anchors, so it can meet but not pass its Start partner.
                AnchorPoint rightStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                AnchorPoint rightEnd2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                AnchorPoint midpointOfRightEnd = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();

                //移動前の座標
                double S1GapValueX = 0f;
                // Example: RightStart1.X 700, old X 690 and a delta of +25 give 715, which is
                // clamped to 700, so the shift is +10.
                double S1OldPosX = _selectedAnchorPoint.X;

                _selectedAnchorPoint.X += e.HorizontalChange;
                //X座標の補正
                if (_selectedAnchorPoint.X <= 0f)
                {
                    _selectedAnchorPoint.X = 0f;
                }
                else if (_selectedAnchorPoint.X >= rightStart1.X)
                {
                    _selectedAnchorPoint.X = rightStart1.X;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueX = _selectedAnchorPoint.X - S1OldPosX;

                // The right End curve has its own control points, separate from the right Start
                // curve, so moving this anchor leaves the Start curve unchanged.
                _bezierLineRightEnd.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                if (_bezierLineRightEnd.BezierPoint1.X + S1GapValueX < -1f * _overViewSize)
                {
                    _bezierLineRightEnd.BezierPoint1 = new Point(-1f * _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
                }
                else if (_bezierLineRightEnd.BezierPoint1.X + S1GapValueX > _canvas.Width + _overViewSize)
                {
                    _bezierLineRightEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
                }
                else
                {
                    _bezierLineRightEnd.BezierPoint1 = new Point(_bezierLineRightEnd.BezierPoint1.X + S1GapValueX, _bezierLineRightEnd.BezierPoint1.Y);
                }
                _bezierLineRightEnd.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfRightEnd.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2f).X;
                // RightEnd3 is taken from the right End curve after Refresh, with false and half
                // the canvas height as arguments.
                midpointOfRightEnd.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2f).Y;
                midpointOfRightEnd.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // Only X of the handle changes, and its line is then rebuilt between the
                    // handle and the anchor.
                    _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint1.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightEnd2"))
            {
                // RightEnd2 is bounded above by RightStart2, the Start anchor with the same index.
                AnchorPoint rightStart2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                AnchorPoint rightEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                AnchorPoint midpointOfRightEnd = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();

                //移動前の座標
                double S1GapValueX = 0f;
                // Example: old X 15 and a delta of -40 give -25, which is clamped to 0, so the
                // shift is -15.
                double S1OldPosX = _selectedAnchorPoint.X;

                _selectedAnchorPoint.X += e.HorizontalChange;
                //X座標の補正
                if (_selectedAnchorPoint.X <= 0f)
                {
                    _selectedAnchorPoint.X = 0f;
                }
                else if (_selectedAnchorPoint.X >= rightStart2.X)
                {
                    _selectedAnchorPoint.X = rightStart2.X;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueX = _selectedAnchorPoint.X - S1OldPosX;

                // Only Point2 of the right End curve changes, so the end driven by RightEnd1 stays
                // where it was.
                _bezierLineRightEnd.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                if (_bezierLineRightEnd.BezierPoint2.X + S1GapValueX < -1f * _overViewSize)
                {
                    _bezierLineRightEnd.BezierPoint2 = new Point(-1f * _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
                }
                else if (_bezierLineRightEnd.BezierPoint2.X + S1GapValueX > _canvas.Width + _overViewSize)
                {
                    _bezierLineRightEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
                }
                else
                {
                    _bezierLineRightEnd.BezierPoint2 = new Point(_bezierLineRightEnd.BezierPoint2.X + S1GapValueX, _bezierLineRightEnd.BezierPoint2.Y);
                }
                _bezierLineRightEnd.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfRightEnd.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2f).X;
                midpointOfRightEnd.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2f).Y;
                midpointOfRightEnd.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The second right End handle follows BezierPoint2 after the clamp above.
                    _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint2.X;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightEnd3"))
            {
                // The right end midpoint passes only the horizontal delta to its handler.
                MidpointMovedForRightEnd(e.HorizontalChange);
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerEnd1"))
            {
                // A lower End anchor's Y runs from 0 up to LowerStart1.Y, mirroring the upper End
                // anchors, so it can meet but not pass its Start partner.
                AnchorPoint lowerStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                AnchorPoint lowerEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                AnchorPoint midpointOfLowerEnd = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

                //移動前の座標
                double S1GapValueY = 0f;
                // Example: LowerStart1.Y 520, old Y 500 and a delta of +35 give 535, which is
                // clamped to 520, so the shift is +20.
                double S1OldPosY = _selectedAnchorPoint.Y;

                _selectedAnchorPoint.Y += e.VerticalChange;
                //Y座標の補正
                if (_selectedAnchorPoint.Y <= 0f)
                {
                    _selectedAnchorPoint.Y = 0f;
                }
                else if (_selectedAnchorPoint.Y >= lowerStart1.Y)
                {
                    _selectedAnchorPoint.Y = lowerStart1.Y;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueY = _selectedAnchorPoint.Y - S1OldPosY;

                // Point1 of the lower End curve keeps the anchor's X, which this branch never
                // changes.
                _bezierLineLowerEnd.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                if (_bezierLineLowerEnd.BezierPoint1.Y + S1GapValueY < -1f * _overViewSize)
                {
                    _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, -1f * _overViewSize);
                }
                else if (_bezierLineLowerEnd.BezierPoint1.Y + S1GapValueY > _canvas.Height + _overViewSize)
                {
                    _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, _bezierLineLowerEnd.BezierPoint1.Y + S1GapValueY);
                }
                _bezierLineLowerEnd.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfLowerEnd.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2f).X;
                // LowerEnd3 is recalculated from the lower End curve with true and half the canvas
                // width.
                midpointOfLowerEnd.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2f).Y;
                midpointOfLowerEnd.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // Only Y of the handle follows BezierPoint1, in line with the vertical-only
                    // movement of lower control points.
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint1.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerEnd2"))
            {
                // LowerEnd2 is bounded above by LowerStart2, the Start anchor with the same index.
                AnchorPoint lowerStart2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                AnchorPoint lowerEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                AnchorPoint midpointOfLowerEnd = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

                //移動前の座標
                double S1GapValueY = 0f;
                // Example: old Y 10 and a delta of -30 give -20, which is clamped to 0, so the
                // shift is -10.
                double S1OldPosY = _selectedAnchorPoint.Y;

                _selectedAnchorPoint.Y += e.VerticalChange;
                //Y座標の補正
                if (_selectedAnchorPoint.Y <= 0f)
                {
                    _selectedAnchorPoint.Y = 0f;
                }
                else if (_selectedAnchorPoint.Y >= lowerStart2.Y)
                {
                    _selectedAnchorPoint.Y = lowerStart2.Y;
                }
                _selectedAnchorPoint.Move();

                //移動後の座標から移動量を算出する
                S1GapValueY = _selectedAnchorPoint.Y - S1OldPosY;

                // Only Point2 of the lower End curve changes, so the end driven by LowerEnd1 keeps
                // its value.
                _bezierLineLowerEnd.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);
                if (_bezierLineLowerEnd.BezierPoint2.Y + S1GapValueY < -1f * _overViewSize)
                {
                    _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, -1f * _overViewSize);
                }
                else if (_bezierLineLowerEnd.BezierPoint2.Y + S1GapValueY > _canvas.Height + _overViewSize)
                {
                    _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, _bezierLineLowerEnd.BezierPoint2.Y + S1GapValueY);
                }
                _bezierLineLowerEnd.Refresh();

                //中間端点を再計算して、結果を反映する
                midpointOfLowerEnd.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2f).X;
                midpointOfLowerEnd.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2f).Y;
                midpointOfLowerEnd.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The last handle update follows BezierPoint2 of the lower End curve, after
                    // which control reaches SetEdgeBlendingPos.
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint2.Y;
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerEnd3"))
            {
                // The lower end midpoint passes only the vertical delta to its handler.
                MidpointMovedForLowerEnd(e.VerticalChange);
            }

            // This runs after every branch that is reached, including the midpoint handlers. The
            // blend positions are therefore recomputed on each drag step from the anchors already
            // clamped above.
            SetEdgeBlendingPos();
        }
    }
}
