/*
 * Drags the handles of eight Bezier curves on a canvas: each side (Left, Upper, Right, Lower) has
 * a Start and an End curve, with anchors 1 and 2 at the curve ends and anchor 3 on the curve at
 * the canvas midline. Thumb_DragDelta finds the dragged anchor from the thumb's DataContext,
 * stores it in _selectedAnchorPoint and branches on its Tag. An end-anchor drag moves that anchor
 * along one axis within bounds, shifts its control point by the same clamped amount, refreshes the
 * curve and re-places the midpoint anchor. Midpoint drags go to the MidpointMovedFor methods, and
 * the handler then calls SetEdgeBlendingPos.
 */
using LorviZa.Common;
using LorviZa.Controls;
using Wpf.Ui.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Input;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimEdgeBlendingPanel : UiPage 
    {
        /// <summary>
        ///  ドラッグで枠が動いた場合のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // While _bezierModeFlg is set, the handler does nothing at all, not even the final
            // SetEdgeBlendingPos, so drag deltas received in that mode are dropped rather than
            // stored up.
            if (_bezierModeFlg)
                return;

            // The direct cast throws if the event comes from anything other than a Thumb, so this
            // handler must only be attached to thumbs; the nullable annotation does not make the
            // cast tolerant.
            Thumb? sampleThumb = (Thumb)sender;
            // The thumb's DataContext string is matched against each anchor's Key, and Single
            // throws unless exactly one anchor matches, so keys must be unique and DataContext
            // must be non-null. The result goes into the field rather than a local, so it stays
            // set after the handler returns.
            _selectedAnchorPoint = _anchorPointList.Where(o => o.Key == sampleThumb.DataContext.ToString()).Single();

            // Left and Right anchors only ever change X in this handler, and Upper and Lower
            // anchors only change Y. Tags ending in 1 or 2 are curve end points, and tags ending
            // in 3 are the curve midpoints; those branches delegate to the MidpointMovedFor
            // methods.
            if (_selectedAnchorPoint.Tag.Equals("LeftStart1"))
            {
                // Each lookup uses Single, so the list must hold exactly one anchor with each of
                // these tags, or the drag throws before anything moves.
                AnchorPoint anchorEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                AnchorPoint anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();

                double startDiffX = 0;

                // The X before the move is kept so that the real displacement can be measured
                // after clamping, which may be smaller than the raw drag delta.
                double startX = _selectedAnchorPoint.X;

                //移動
                _selectedAnchorPoint.X += e.HorizontalChange;

                // LeftStart1 is kept within [0, LeftEnd1.X], so it can never pass its paired End
                // anchor. For example, with X at 40 and LeftEnd1 at 120, a +100 drag gives 140,
                // which is clamped to 120.
                if (_selectedAnchorPoint.X <= 0)
                { //左枠外
                    _selectedAnchorPoint.X = 0;

                }
                else if (_selectedAnchorPoint.X >= anchorEnd1.X)
                { //右枠外
                    _selectedAnchorPoint.X = anchorEnd1.X;
                }

                // Move is called only after the clamp, so it acts on the final coordinate and
                // never on the raw value.
                _selectedAnchorPoint.Move();

                //差分
                startDiffX = _selectedAnchorPoint.X - startX;

                //ベジェの座標更新
                _bezierLineLeftStart.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineLeftStart.BezierPoint1.X + startDiffX < -1 * _overViewSize)
                { //左枠外
                    // The check is made on the shifted value before it is assigned, and this
                    // branch pins X to the left limit while keeping Y unchanged.
                    _bezierLineLeftStart.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
                }
                else if (_bezierLineLeftStart.BezierPoint1.X + startDiffX > _canvas.Width + _overViewSize)
                { //右枠外
                    // This branch pins X to the right limit of the band, _canvas.Width plus
                    // _overViewSize, rather than to the canvas edge used for anchors.
                    _bezierLineLeftStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
                }
                else
                {
                    // Inside the band, the control point moves by exactly startDiffX, so its
                    // offset from the anchor stays the same.
                    _bezierLineLeftStart.BezierPoint1 = new Point(_bezierLineLeftStart.BezierPoint1.X + startDiffX, _bezierLineLeftStart.BezierPoint1.Y);
                }

                // Refresh is called once both the end point and the control point have their new
                // values, and before GetPoint is queried for the midpoint.
                _bezierLineLeftStart.Refresh();

                // The midpoint anchor LeftStart3 is placed at the point that GetPoint(false,
                // _canvas.Height / 2) returns. For the Left and Right curves the flag is false and
                // the coordinate is half the height; for Upper and Lower it is true and half the
                // width. GetPoint is called twice, once for each coordinate.
                anchorStart3.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                anchorStart3.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                anchorStart3.Move();

                // When the anchor shows a Bezier handle, the shared _selectedBezierPoint is moved
                // to the control point's new X, and _selectedBezierLine is redrawn from the handle
                // to the anchor. This assumes those fields currently belong to the anchor being
                // dragged.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // Only X is copied, because a horizontal drag leaves the control point's Y
                    // unchanged.
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint1.X;

                    // The guide line runs from the handle (X1, Y1) to the anchor (X2, Y2), so all
                    // four ends are rewritten after both points have moved.
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    // The handle's Move comes last, after its X and the guide line have been
                    // updated.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftStart2"))
            {
                // LeftStart2 works like LeftStart1 but drives Point2 and BezierPoint2 of the same
                // LeftStart curve, and it is bounded by LeftEnd2.
                AnchorPoint anchorEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                AnchorPoint anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();

                double startDiffX = 0;

                // The starting X is captured before the drag delta is added, as in the LeftStart1
                // branch.
                double startX = _selectedAnchorPoint.X;

                //移動
                _selectedAnchorPoint.X += e.HorizontalChange;

                // The bounds are [0, LeftEnd2.X]. For example, X at 10 with a −25 drag gives −15,
                // which is clamped to 0, so the measured delta becomes −10.
                if (_selectedAnchorPoint.X <= 0)
                { //左枠外
                    _selectedAnchorPoint.X = 0;

                }
                else if (_selectedAnchorPoint.X >= anchorEnd2.X)
                { //右枠外
                    _selectedAnchorPoint.X = anchorEnd2.X;
                }

                // Move is applied after the clamp has settled the value.
                _selectedAnchorPoint.Move();

                //差分
                startDiffX = _selectedAnchorPoint.X - startX;

                //ベジェの座標更新
                _bezierLineLeftStart.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineLeftStart.BezierPoint2.X + startDiffX < -1 * _overViewSize)
                { //左枠外
                    // If the shifted BezierPoint2 would pass −_overViewSize, it is pinned there,
                    // so further left drags move the anchor but not the control point.
                    _bezierLineLeftStart.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
                }
                else if (_bezierLineLeftStart.BezierPoint2.X + startDiffX > _canvas.Width + _overViewSize)
                { //右枠外
                    // On the right, the control point is capped at _canvas.Width plus
                    // _overViewSize.
                    _bezierLineLeftStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
                }
                else
                {
                    // Otherwise the second control point moves by the clamped delta.
                    _bezierLineLeftStart.BezierPoint2 = new Point(_bezierLineLeftStart.BezierPoint2.X + startDiffX, _bezierLineLeftStart.BezierPoint2.Y);
                }

                // Both ends of the LeftStart curve can change the curve shape, so it is refreshed
                // whichever end was dragged.
                _bezierLineLeftStart.Refresh();

                // LeftStart3 is recomputed here too, so the midpoint anchor stays on the curve
                // whichever end moved.
                anchorStart3.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                anchorStart3.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle takes BezierPoint2's X, matching the end that was dragged.
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint2.X;

                    // The guide line is rebuilt from the handle to the dragged anchor.
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    // The handle is moved last, after its X and the guide line are set.
                    _selectedBezierPoint.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftStart3"))
            {
                // For a midpoint drag, the line the drag is heading toward is moved first.
                // LeftStart anchors are kept left of their LeftEnd partners, so a rightward drag
                // runs the End method first and passes its returned value to the Start method. A
                // leftward or zero drag does the reverse.
                if (e.HorizontalChange > 0)
                {
                    // The cast truncates toward zero, so 3.8 becomes 3 and −0.6 becomes 0; deltas
                    // under one unit move nothing through this path.
                    double leftEndX = MidpointMovedForLeftEnd((int)e.HorizontalChange);
                    // The Start line is updated with the double returned for the End line, not
                    // with the raw drag delta.
                    MidpointMovedForLeftStart(leftEndX);
                }
                else
                {
                    // Here the Start method takes the truncated delta, and its returned value is
                    // passed on to the End method. A drag of exactly 0 also comes through this
                    // branch.
                    double leftStartX = MidpointMovedForLeftStart((int)e.HorizontalChange);
                    MidpointMovedForLeftEnd(leftStartX);
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperStart1"))
            {
                // UpperStart1 works on the Y axis: it drives Point1 and BezierPoint1 of the
                // UpperStart curve, and the midpoint anchor is held in the local named
                // anchorCenter.
                AnchorPoint anchorEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                AnchorPoint anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                AnchorPoint anchorCenter = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();

                double startDiffY = 0;
                // The starting Y is kept so that the clamped vertical movement can be measured
                // afterwards.
                double startY = _selectedAnchorPoint.Y;

                //移動
                _selectedAnchorPoint.Y += e.VerticalChange;

                // The bounds are [0, UpperEnd1.Y], which keeps the Start anchor above or level
                // with its End partner. For example, Y at 30 with UpperEnd1 at 50 and a +40 drag
                // is clamped to 50, a net move of 20.
                if (_selectedAnchorPoint.Y <= 0)
                { //上枠外
                    _selectedAnchorPoint.Y = 0;
                }
                else if (_selectedAnchorPoint.Y >= anchorEnd1.Y)
                { //下枠外
                    _selectedAnchorPoint.Y = anchorEnd1.Y;
                }

                // Move comes after the clamp, so it sees the final Y.
                _selectedAnchorPoint.Move();

                //差分
                startDiffY = _selectedAnchorPoint.Y - startY;

                //ベジェの座標更新
                _bezierLineUpperStart.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineUpperStart.BezierPoint1.Y + startDiffY < -1 * _overViewSize)
                { //上枠外
                    // Vertical control points use the band [−_overViewSize, _canvas.Height +
                    // _overViewSize]; this branch pins Y to the top limit and keeps X.
                    _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, -1 * _overViewSize);
                }
                else if (_bezierLineUpperStart.BezierPoint1.Y + startDiffY > _canvas.Height + _overViewSize)
                { //下枠外
                    // Below the band, Y is pinned to _canvas.Height plus _overViewSize.
                    _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // Inside the band, the control point moves by the same clamped startDiffY as
                    // the anchor.
                    _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _bezierLineUpperStart.BezierPoint1.Y + startDiffY);
                }

                // The UpperStart curve is refreshed after both its end point and its control point
                // have changed.
                _bezierLineUpperStart.Refresh();

                // The horizontal curves take their midpoint from GetPoint(true, _canvas.Width /
                // 2), which gives anchorCenter both its X and its Y.
                anchorCenter.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                anchorCenter.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                anchorCenter.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // Only Y is copied, because a vertical drag leaves the control point's X
                    // unchanged.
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
                // UpperStart2 mirrors UpperStart1 but for Point2 and BezierPoint2, and it is
                // bounded by UpperEnd2.
                AnchorPoint anchorEnd2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                AnchorPoint anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();

                double startDiffY = 0;
                double startY = _selectedAnchorPoint.Y;

                //移動
                _selectedAnchorPoint.Y += e.VerticalChange;

                // The bounds are [0, UpperEnd2.Y]; the lower check is tested first, so it wins
                // whenever both bounds would apply.
                if (_selectedAnchorPoint.Y <= 0)
                { //上枠外
                    _selectedAnchorPoint.Y = 0;
                }
                else if (_selectedAnchorPoint.Y >= anchorEnd2.Y)
                { //下枠外
                    _selectedAnchorPoint.Y = anchorEnd2.Y;
                }

                // Move is called after the clamp has settled Y.
                _selectedAnchorPoint.Move();

                //差分
                startDiffY = _selectedAnchorPoint.Y - startY;

                //ベジェの座標更新
                _bezierLineUpperStart.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineUpperStart.BezierPoint2.Y + startDiffY < -1 * _overViewSize)
                { //上枠外
                    // The shifted BezierPoint2.Y is capped at −_overViewSize at the top.
                    _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, -1 * _overViewSize);
                }
                else if (_bezierLineUpperStart.BezierPoint2.Y + startDiffY > _canvas.Height + _overViewSize)
                { //下枠外
                    // BezierPoint2.Y is capped at _canvas.Height plus _overViewSize at the bottom.
                    _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _bezierLineUpperStart.BezierPoint2.Y + startDiffY);
                }

                // The UpperStart curve is refreshed before the midpoint is read back from it.
                _bezierLineUpperStart.Refresh();

                // UpperStart3 is moved back onto the refreshed curve at half the canvas width.
                anchorStart3.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                anchorStart3.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle follows BezierPoint2's new Y.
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
                // UpperStart anchors are kept above their UpperEnd partners, so a downward drag
                // (positive VerticalChange) moves the End line first. An upward or zero drag moves
                // the Start line first, and each method's return value feeds the other.
                if (e.VerticalChange > 0)
                {
                    // The vertical delta is truncated to an int before it is passed to the End
                    // method, for example 2.7 becomes 2.
                    double upperEndY = MidpointMovedForUpperEnd((int)e.VerticalChange);
                    MidpointMovedForUpperStart(upperEndY);
                }
                else
                {
                    // The Start line moves first here, and its returned Y is handed to the End
                    // method.
                    double upperStartY = MidpointMovedForUpperStart((int)e.VerticalChange);
                    MidpointMovedForUpperEnd(upperStartY);
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightStart1"))
            {
                // On the Right side the roles flip: RightStart1 stays right of its partner
                // RightEnd1, so its bounds are [RightEnd1.X, _canvas.Width].
                AnchorPoint anchorEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                AnchorPoint anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();

                double startDiffX = 0;
                // The X before the drag is recorded so that the clamped shift can be measured.
                double startX = _selectedAnchorPoint.X;

                //移動
                _selectedAnchorPoint.X += e.HorizontalChange;

                // For example, with RightEnd1 at 700 and a drag that lands at 650, X is clamped to
                // 700. The lower check is tested first, so it wins if both bounds apply.
                if (_selectedAnchorPoint.X <= anchorEnd1.X)
                { //左枠外
                    _selectedAnchorPoint.X = anchorEnd1.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)
                { //右枠外
                    _selectedAnchorPoint.X = _canvas.Width;
                }

                // Move runs after the clamp has fixed X.
                _selectedAnchorPoint.Move();

                //差分
                startDiffX = _selectedAnchorPoint.X - startX;

                //ベジェの座標更新
                _bezierLineRightStart.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineRightStart.BezierPoint1.X + startDiffX < -1 * _overViewSize)
                { //左枠外
                    // The RightStart control point uses the same horizontal band as the left
                    // curves, [−_overViewSize, _canvas.Width + _overViewSize].
                    _bezierLineRightStart.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
                }
                else if (_bezierLineRightStart.BezierPoint1.X + startDiffX > _canvas.Width + _overViewSize)
                { //右枠外
                    // Past the right limit, BezierPoint1.X is pinned to _canvas.Width plus
                    // _overViewSize.
                    _bezierLineRightStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
                }
                else
                {
                    // Inside the band, BezierPoint1 keeps its offset from the anchor.
                    _bezierLineRightStart.BezierPoint1 = new Point(_bezierLineRightStart.BezierPoint1.X + startDiffX, _bezierLineRightStart.BezierPoint1.Y);
                }

                // The RightStart curve is refreshed after its end point and control point have
                // moved.
                _bezierLineRightStart.Refresh();

                // RightStart3 is placed on the refreshed curve at half the canvas height.
                anchorStart3.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                anchorStart3.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle's X is synced to BezierPoint1 of the RightStart curve.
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
                // RightStart2 drives Point2 and BezierPoint2 of the RightStart curve, and it is
                // bounded below by RightEnd2.X.
                AnchorPoint anchorEnd2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                AnchorPoint anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();


                double startDiffX = 0;
                double startX = _selectedAnchorPoint.X;

                //移動
                _selectedAnchorPoint.X += e.HorizontalChange;

                // The bounds are [RightEnd2.X, _canvas.Width].
                if (_selectedAnchorPoint.X <= anchorEnd2.X)
                { //左枠外
                    _selectedAnchorPoint.X = anchorEnd2.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)
                { //右枠外
                    _selectedAnchorPoint.X = _canvas.Width;
                }

                // The anchor is moved to its clamped X.
                _selectedAnchorPoint.Move();

                //差分
                startDiffX = _selectedAnchorPoint.X - startX;

                //ベジェの座標更新
                _bezierLineRightStart.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineRightStart.BezierPoint2.X + startDiffX < -1 * _overViewSize)
                { //左枠外
                    // BezierPoint2.X is pinned to −_overViewSize if the shift would take it
                    // further left.
                    _bezierLineRightStart.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
                }
                else if (_bezierLineRightStart.BezierPoint2.X + startDiffX > _canvas.Width + _overViewSize)
                { //右枠外
                    // BezierPoint2.X is pinned to _canvas.Width plus _overViewSize if the shift
                    // would take it further right.
                    _bezierLineRightStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
                }
                else
                {
                    _bezierLineRightStart.BezierPoint2 = new Point(_bezierLineRightStart.BezierPoint2.X + startDiffX, _bezierLineRightStart.BezierPoint2.Y);
                }

                // The RightStart curve is refreshed before RightStart3 is repositioned.
                _bezierLineRightStart.Refresh();

                // RightStart3 is moved onto the curve at half the canvas height.
                anchorStart3.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                anchorStart3.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle takes BezierPoint2's new X.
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
                // RightEnd anchors sit left of their RightStart partners, so here a leftward drag
                // (negative delta) moves the End line first. A rightward or zero drag starts with
                // the Start line.
                if (e.HorizontalChange < 0)
                {
                    // The truncated delta goes to the End method, and its returned X is then
                    // passed to the Start method.
                    double rightEndX = MidpointMovedForRightEnd((int)e.HorizontalChange);
                    MidpointMovedForRightStart(rightEndX);
                }
                else
                {
                    // The Start method runs first here, and its returned X is handed to the End
                    // method.
                    double rightStartX = MidpointMovedForRightStart((int)e.HorizontalChange);
                    MidpointMovedForRightEnd(rightStartX);
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerStart1"))
            {
                // LowerStart1 stays below its partner LowerEnd1, so its Y bounds are [LowerEnd1.Y,
                // _canvas.Height]. The midpoint is again held in a local named anchorCenter.
                AnchorPoint anchorEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                AnchorPoint anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                AnchorPoint anchorCenter = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();

                double startDiffY = 0;
                // The starting Y is kept so that the clamped vertical movement can be measured.
                double startY = _selectedAnchorPoint.Y;

                //移動
                _selectedAnchorPoint.Y += e.VerticalChange;

                // For example, with LowerEnd1 at 400 and a drag that lands at 380, Y is clamped up
                // to 400.
                if (_selectedAnchorPoint.Y <= anchorEnd1.Y)
                { //枠外
                    _selectedAnchorPoint.Y = anchorEnd1.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)
                { //下枠外
                    _selectedAnchorPoint.Y = _canvas.Height;
                }

                // Move is called once Y is final.
                _selectedAnchorPoint.Move();

                //差分
                startDiffY = _selectedAnchorPoint.Y - startY;

                //ベジェの座標更新
                _bezierLineLowerStart.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineLowerStart.BezierPoint1.Y + startDiffY < -1 * _overViewSize)
                { //上枠外
                    // The LowerStart control point's Y is held at or below −_overViewSize only at
                    // the top limit, where it is pinned to −_overViewSize.
                    _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, -1 * _overViewSize);
                }
                else if (_bezierLineLowerStart.BezierPoint1.Y + startDiffY > _canvas.Height + _overViewSize)
                { //下枠外
                    // At the bottom, BezierPoint1.Y is capped at _canvas.Height plus
                    // _overViewSize.
                    _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // Otherwise the control point moves by the clamped startDiffY.
                    _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _bezierLineLowerStart.BezierPoint1.Y + startDiffY);
                }

                // The LowerStart curve is refreshed before the midpoint is read back from it.
                _bezierLineLowerStart.Refresh();

                // anchorCenter is re-placed at GetPoint(true, _canvas.Width / 2) on the LowerStart
                // curve.
                anchorCenter.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                anchorCenter.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                anchorCenter.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle follows BezierPoint1's new Y.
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
                // LowerStart2 drives Point2 and BezierPoint2 of the LowerStart curve, and it is
                // bounded by LowerEnd2.Y above.
                AnchorPoint anchorEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                AnchorPoint anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();

                double startDiffY = 0;
                double startY = _selectedAnchorPoint.Y;

                //移動
                _selectedAnchorPoint.Y += e.VerticalChange;

                // The bounds are [LowerEnd2.Y, _canvas.Height].
                if (_selectedAnchorPoint.Y <= anchorEnd2.Y)
                { //上枠外
                    _selectedAnchorPoint.Y = anchorEnd2.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)
                { //下枠外
                    _selectedAnchorPoint.Y = _canvas.Height;
                }

                // The anchor is moved after the clamp.
                _selectedAnchorPoint.Move();

                //差分
                startDiffY = _selectedAnchorPoint.Y - startY;

                //ベジェの座標更新
                _bezierLineLowerStart.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineLowerStart.BezierPoint2.Y + startDiffY < -1 * _overViewSize)
                { //上枠外
                    // BezierPoint2.Y is pinned to −_overViewSize when the shift would pass the top
                    // of the band.
                    _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, -1 * _overViewSize);
                }
                else if (_bezierLineLowerStart.BezierPoint2.Y + startDiffY > _canvas.Height + _overViewSize)
                { //下枠外
                    // BezierPoint2.Y is pinned to _canvas.Height plus _overViewSize when the shift
                    // would pass the bottom.
                    _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _bezierLineLowerStart.BezierPoint2.Y + startDiffY);
                }

                // The LowerStart curve is refreshed before LowerStart3 is reset.
                _bezierLineLowerStart.Refresh();

                // LowerStart3 is set on the curve at half the canvas width.
                anchorStart3.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                anchorStart3.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle's Y is synced to BezierPoint2.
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
                // LowerEnd anchors sit above their LowerStart partners, so an upward drag
                // (negative delta) moves the End line first. A downward or zero drag starts with
                // the Start line.
                if (e.VerticalChange < 0)
                {
                    // The truncated delta goes to the End method, and its returned Y is then
                    // passed to the Start method.
                    double lowerEndY = MidpointMovedForLowerEnd((int)e.VerticalChange);
                    MidpointMovedForLowerStart(lowerEndY);
                }
                else
                {
                    // The Start method runs first, and its returned Y is handed to the End method.
                    double lowerStartY = MidpointMovedForLowerStart((int)e.VerticalChange);
                    MidpointMovedForLowerEnd(lowerStartY);
                } 
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftEnd1"))
            {
                // For End anchors, the local names do not match the tags: anchorStart1 holds
                // LeftStart1 (the bound), anchorStart2 holds LeftEnd2, and anchorStart3 holds
                // LeftEnd3, the midpoint re-placed below.
                AnchorPoint anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                AnchorPoint anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();

                double startDiffX = 0;

                // X is recorded before the drag so that the clamped displacement can be measured.
                double startX = _selectedAnchorPoint.X;

                //移動
                _selectedAnchorPoint.X += e.HorizontalChange;

                // LeftEnd1 is bounded by [LeftStart1.X, _canvas.Width], the mirror of LeftStart1's
                // bound. For example, LeftStart1 at 60 and a drag that lands at 45 clamp X to 60.
                if (_selectedAnchorPoint.X <= anchorStart1.X)
                { //左枠外
                    _selectedAnchorPoint.X = anchorStart1.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)
                { //右枠外
                    _selectedAnchorPoint.X = _canvas.Width;
                }

                // Move runs once X is final.
                _selectedAnchorPoint.Move();

                //差分
                startDiffX = _selectedAnchorPoint.X - startX;

                //ベジェの座標更新
                _bezierLineLeftEnd.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineLeftEnd.BezierPoint1.X + startDiffX < -1 * _overViewSize)
                { //左枠外
                    // The LeftEnd control point is pinned at −_overViewSize when the shift would
                    // pass the left limit.
                    _bezierLineLeftEnd.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
                }
                else if (_bezierLineLeftEnd.BezierPoint1.X + startDiffX > _canvas.Width + _overViewSize)
                { //右枠外
                    // The LeftEnd control point is pinned at _canvas.Width plus _overViewSize when
                    // the shift would pass the right limit.
                    _bezierLineLeftEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
                }
                else
                {
                    // Inside the band, the LeftEnd control point moves with its anchor.
                    _bezierLineLeftEnd.BezierPoint1 = new Point(_bezierLineLeftEnd.BezierPoint1.X + startDiffX, _bezierLineLeftEnd.BezierPoint1.Y);
                }

                // The LeftEnd curve is refreshed before its midpoint is read.
                _bezierLineLeftEnd.Refresh();

                // The anchor held in anchorStart3, tagged LeftEnd3, is moved onto the LeftEnd
                // curve at half the canvas height.
                anchorStart3.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                anchorStart3.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle takes BezierPoint1's X from the LeftEnd curve.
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
                // In this branch anchorStart2 holds LeftStart2, the lower bound, and anchorStart1
                // holds LeftEnd1.
                AnchorPoint anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                AnchorPoint anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();

                double startDiffX = 0;

                // The pre-drag X is saved for the displacement calculation.
                double startX = _selectedAnchorPoint.X;

                //移動
                _selectedAnchorPoint.X += e.HorizontalChange;

                // The bounds are [LeftStart2.X, _canvas.Width].
                if (_selectedAnchorPoint.X <= anchorStart2.X)
                { //左枠外
                    _selectedAnchorPoint.X = anchorStart2.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)
                { //右枠外
                    _selectedAnchorPoint.X = _canvas.Width;
                }

                // The anchor is moved to its clamped X.
                _selectedAnchorPoint.Move();

                //差分
                startDiffX = _selectedAnchorPoint.X - startX;

                //ベジェの座標更新
                _bezierLineLeftEnd.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineLeftEnd.BezierPoint2.X + startDiffX < -1 * _overViewSize)
                { //左枠外
                    // BezierPoint2.X is pinned to −_overViewSize on the left.
                    _bezierLineLeftEnd.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
                }
                else if (_bezierLineLeftEnd.BezierPoint2.X + startDiffX > _canvas.Width + _overViewSize)
                { //右枠外
                    // BezierPoint2.X is pinned to _canvas.Width plus _overViewSize on the right.
                    _bezierLineLeftEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
                }
                else
                {
                    _bezierLineLeftEnd.BezierPoint2 = new Point(_bezierLineLeftEnd.BezierPoint2.X + startDiffX, _bezierLineLeftEnd.BezierPoint2.Y);
                }

                // The LeftEnd curve is refreshed before LeftEnd3 is updated.
                _bezierLineLeftEnd.Refresh();

                // LeftEnd3 is placed on the curve at half the canvas height.
                anchorStart3.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                anchorStart3.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle's X is synced to BezierPoint2.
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
                // Dragging LeftEnd3 calls only the End midpoint method with the truncated delta,
                // so the LeftStart line is not moved, unlike a LeftStart3 drag. Its return value
                // is not used.
                MidpointMovedForLeftEnd((int)e.HorizontalChange);
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperEnd1"))
            {
                // UpperEnd1 stays below UpperStart1, so its Y bounds are [UpperStart1.Y,
                // _canvas.Height]. anchorStart3 holds UpperEnd3.
                AnchorPoint anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                AnchorPoint anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();

                double startDiffY = 0;
                // The starting Y is saved so that the clamped vertical shift can be measured.
                double startY = _selectedAnchorPoint.Y;

                //移動
                _selectedAnchorPoint.Y += e.VerticalChange;

                // For example, with UpperStart1 at 20 and a drag that lands at 5, Y is clamped to
                // 20.
                if (_selectedAnchorPoint.Y <= anchorStart1.Y)
                { //枠外
                    _selectedAnchorPoint.Y = anchorStart1.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)
                { //下枠外
                    _selectedAnchorPoint.Y = _canvas.Height;
                }

                // Move is called after the clamp.
                _selectedAnchorPoint.Move();

                //差分
                startDiffY = _selectedAnchorPoint.Y - startY;

                //ベジェの座標更新
                _bezierLineUpperEnd.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineUpperEnd.BezierPoint1.Y + startDiffY < -1 * _overViewSize)
                { //上枠外
                    // BezierPoint1.Y of the UpperEnd curve is pinned to −_overViewSize at the top.
                    _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, -1 * _overViewSize);
                }
                else if (_bezierLineUpperEnd.BezierPoint1.Y + startDiffY > _canvas.Height + _overViewSize)
                { //下枠外
                    // BezierPoint1.Y of the UpperEnd curve is pinned to _canvas.Height plus
                    // _overViewSize at the bottom.
                    _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // Otherwise the control point moves by startDiffY.
                    _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, _bezierLineUpperEnd.BezierPoint1.Y + startDiffY);
                }

                // The UpperEnd curve is refreshed after both of its points have changed.
                _bezierLineUpperEnd.Refresh();

                // UpperEnd3 is placed on the refreshed curve at half the canvas width.
                anchorStart3.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                anchorStart3.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle's Y follows BezierPoint1.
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
                // In this branch anchorStart2 holds UpperStart2, the upper bound, and anchorStart1
                // holds UpperEnd1.
                AnchorPoint anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                AnchorPoint anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();

                double startDiffY = 0;
                // The Y before the drag is kept for the delta.
                double startY = _selectedAnchorPoint.Y;

                //移動
                _selectedAnchorPoint.Y += e.VerticalChange;

                // The bounds are [UpperStart2.Y, _canvas.Height].
                if (_selectedAnchorPoint.Y <= anchorStart2.Y)
                { //枠外
                    _selectedAnchorPoint.Y = anchorStart2.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)
                { //下枠外
                    _selectedAnchorPoint.Y = _canvas.Height;
                }

                // The anchor is moved once its Y is final.
                _selectedAnchorPoint.Move();

                //差分
                startDiffY = _selectedAnchorPoint.Y - startY;

                //ベジェの座標更新
                _bezierLineUpperEnd.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineUpperEnd.BezierPoint2.Y + startDiffY < -1 * _overViewSize)
                { //上枠外
                    // BezierPoint2.Y is pinned to −_overViewSize at the top of the band.
                    _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, -1 * _overViewSize);
                }
                else if (_bezierLineUpperEnd.BezierPoint2.Y + startDiffY > _canvas.Height + _overViewSize)
                { //下枠外
                    // BezierPoint2.Y is pinned to _canvas.Height plus _overViewSize at the bottom
                    // of the band.
                    _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, _bezierLineUpperEnd.BezierPoint2.Y + startDiffY);
                }

                // The UpperEnd curve is refreshed before its midpoint is recalculated.
                _bezierLineUpperEnd.Refresh();

                // UpperEnd3 is re-placed on the UpperEnd curve at half the canvas width.
                anchorStart3.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                anchorStart3.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle's Y is synced to BezierPoint2.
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
                // UpperEnd3 moves only the UpperEnd line, using the truncated vertical delta, and
                // the UpperStart line is left as it is.
                MidpointMovedForUpperEnd((int)e.VerticalChange);
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightEnd1"))
            {
                // RightEnd1 sits left of RightStart1, so its bounds are [0, RightStart1.X].
                // anchorStart3 holds RightEnd3.
                AnchorPoint anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                AnchorPoint anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();

                double startDiffX = 0;

                // X is captured before the drag for the displacement.
                double startX = _selectedAnchorPoint.X;

                //移動
                _selectedAnchorPoint.X += e.HorizontalChange;

                // For example, a drag that lands at −12 is clamped to 0; one that passes
                // RightStart1.X stops at that value.
                if (_selectedAnchorPoint.X <= 0)
                { //左枠外
                    _selectedAnchorPoint.X = 0;

                }
                else if (_selectedAnchorPoint.X >= anchorStart1.X)
                { //右枠外
                    _selectedAnchorPoint.X = anchorStart1.X;
                }

                // Move is called after the clamp.
                _selectedAnchorPoint.Move();

                //差分
                startDiffX = _selectedAnchorPoint.X - startX;

                //ベジェの座標更新
                _bezierLineRightEnd.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineRightEnd.BezierPoint1.X + startDiffX < -1 * _overViewSize)
                { //左枠外
                    // BezierPoint1.X of the RightEnd curve is pinned to −_overViewSize on the
                    // left.
                    _bezierLineRightEnd.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
                }
                else if (_bezierLineRightEnd.BezierPoint1.X + startDiffX > _canvas.Width + _overViewSize)
                { //右枠外
                    // BezierPoint1.X of the RightEnd curve is pinned to _canvas.Width plus
                    // _overViewSize on the right.
                    _bezierLineRightEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
                }
                else
                {
                    // Inside the band, the control point shifts by startDiffX.
                    _bezierLineRightEnd.BezierPoint1 = new Point(_bezierLineRightEnd.BezierPoint1.X + startDiffX, _bezierLineRightEnd.BezierPoint1.Y);
                }

                // The RightEnd curve is refreshed before its midpoint is read.
                _bezierLineRightEnd.Refresh();

                // RightEnd3 is set on the RightEnd curve at half the canvas height.
                anchorStart3.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                anchorStart3.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle's X is synced to BezierPoint1.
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
                // In this branch anchorStart2 holds RightStart2, the upper bound, and anchorStart1
                // holds RightEnd1.
                AnchorPoint anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                AnchorPoint anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();

                double startDiffX = 0;

                // The pre-drag X is saved for the delta.
                double startX = _selectedAnchorPoint.X;

                //移動
                _selectedAnchorPoint.X += e.HorizontalChange;

                // The bounds are [0, RightStart2.X].
                if (_selectedAnchorPoint.X <= 0)
                { //左枠外
                    _selectedAnchorPoint.X = 0;

                }
                else if (_selectedAnchorPoint.X >= anchorStart2.X)
                { //右枠外
                    _selectedAnchorPoint.X = anchorStart2.X;
                }

                // The anchor is moved to its clamped X.
                _selectedAnchorPoint.Move();

                //差分
                startDiffX = _selectedAnchorPoint.X - startX;

                //ベジェの座標更新
                _bezierLineRightEnd.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineRightEnd.BezierPoint2.X + startDiffX < -1 * _overViewSize)
                { //左枠外
                    // BezierPoint2.X is pinned to −_overViewSize on the left.
                    _bezierLineRightEnd.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
                }
                else if (_bezierLineRightEnd.BezierPoint2.X + startDiffX > _canvas.Width + _overViewSize)
                { //右枠外
                    // BezierPoint2.X is pinned to _canvas.Width plus _overViewSize on the right.
                    _bezierLineRightEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
                }
                else
                {
                    _bezierLineRightEnd.BezierPoint2 = new Point(_bezierLineRightEnd.BezierPoint2.X + startDiffX, _bezierLineRightEnd.BezierPoint2.Y);
                }

                // The RightEnd curve is refreshed before RightEnd3 is updated.
                _bezierLineRightEnd.Refresh();

                // RightEnd3 is placed at half the canvas height on the refreshed curve.
                anchorStart3.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                anchorStart3.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle's X is synced to BezierPoint2.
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
                // RightEnd3 moves only the RightEnd line through the End midpoint method, using
                // the truncated horizontal delta.
                MidpointMovedForRightEnd((int)e.HorizontalChange);
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerEnd1"))
            {
                // LowerEnd1 sits above LowerStart1, so its Y bounds are [0, LowerStart1.Y].
                // anchorStart3 holds LowerEnd3.
                AnchorPoint anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                AnchorPoint anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

                double startDiffY = 0;
                // The starting Y is stored for the clamped displacement.
                double startY = _selectedAnchorPoint.Y;

                //移動
                _selectedAnchorPoint.Y += e.VerticalChange;

                // For example, a drag that lands at −8 is clamped to 0; one that passes
                // LowerStart1.Y stops there.
                if (_selectedAnchorPoint.Y <= 0)
                { //枠外
                    _selectedAnchorPoint.Y = 0;
                }
                else if (_selectedAnchorPoint.Y >= anchorStart1.Y)
                { //下枠外
                    _selectedAnchorPoint.Y = anchorStart1.Y;
                }

                // Move runs once Y is final.
                _selectedAnchorPoint.Move();

                //差分
                startDiffY = _selectedAnchorPoint.Y - startY;

                //ベジェの座標更新
                _bezierLineLowerEnd.Point1 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineLowerEnd.BezierPoint1.Y + startDiffY < -1 * _overViewSize)
                { //上枠外
                    // BezierPoint1.Y of the LowerEnd curve is pinned to −_overViewSize at the top.
                    _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, -1 * _overViewSize);
                }
                else if (_bezierLineLowerEnd.BezierPoint1.Y + startDiffY > _canvas.Height + _overViewSize)
                { //下枠外
                    // BezierPoint1.Y of the LowerEnd curve is pinned to _canvas.Height plus
                    // _overViewSize at the bottom.
                    _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // Otherwise the control point moves by the clamped delta.
                    _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, _bezierLineLowerEnd.BezierPoint1.Y + startDiffY);
                }

                // The LowerEnd curve is refreshed before LowerEnd3 is repositioned.
                _bezierLineLowerEnd.Refresh();

                // LowerEnd3 is placed on the LowerEnd curve at half the canvas width.
                anchorStart3.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                anchorStart3.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle's Y follows BezierPoint1.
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
                // In this branch anchorStart2 holds LowerStart2, the lower bound, and anchorStart1
                // holds LowerEnd1.
                AnchorPoint anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                AnchorPoint anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                AnchorPoint anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

                double startDiffY = 0;
                // Y is captured before the drag.
                double startY = _selectedAnchorPoint.Y;

                //移動
                _selectedAnchorPoint.Y += e.VerticalChange;

                // The bounds are [0, LowerStart2.Y].
                if (_selectedAnchorPoint.Y <= 0)
                { //枠外
                    _selectedAnchorPoint.Y = 0;
                }
                else if (_selectedAnchorPoint.Y >= anchorStart2.Y)
                { //下枠外
                    _selectedAnchorPoint.Y = anchorStart2.Y;
                }

                // The anchor is moved after the clamp.
                _selectedAnchorPoint.Move();

                //差分
                startDiffY = _selectedAnchorPoint.Y - startY;

                //ベジェの座標更新
                _bezierLineLowerEnd.Point2 = new Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);

                //BezierPointを更新
                if (_bezierLineLowerEnd.BezierPoint2.Y + startDiffY < -1 * _overViewSize)
                { //上枠外
                    // BezierPoint2.Y is pinned to −_overViewSize at the top.
                    _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, -1 * _overViewSize);
                }
                else if (_bezierLineLowerEnd.BezierPoint2.Y + startDiffY > _canvas.Height + _overViewSize)
                { //下枠外
                    // BezierPoint2.Y is pinned to _canvas.Height plus _overViewSize at the bottom.
                    _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, _bezierLineLowerEnd.BezierPoint2.Y + startDiffY);
                }

                // The LowerEnd curve is refreshed before its midpoint is read back.
                _bezierLineLowerEnd.Refresh();

                // LowerEnd3 is re-placed on the curve at half the canvas width.
                anchorStart3.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                anchorStart3.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                anchorStart3.Move();

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle's Y is synced to BezierPoint2.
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
                // LowerEnd3 moves only the LowerEnd line, using the truncated vertical delta.
                MidpointMovedForLowerEnd((int)e.VerticalChange);
            }

            // This call runs after every branch, including a Tag that matches none of the names
            // above, but it is skipped when the bezier-mode check returned early.
            SetEdgeBlendingPos();
            
        }
    }
}
