/*
 * Handles each drag step of the edge-blending editor's anchor thumbs. It finds the anchor whose
 * Key matches the dragged Thumb's DataContext and branches on that anchor's Tag. Start and End
 * points 1 and 2 are clamped between their neighbours, carry the matching endpoint and control
 * point of their side's Bezier guide by the clamped delta, and re-place that side's point 3 on the
 * curve. Point 3 handles shift a whole blend, reference line or black border through the
 * MidpointMovedFor helpers and then publish a value; numbered adjustment points move one at a
 * time. Everything works on the panel's shared fields, and a last step folds the outcome into the
 * per-side change flags.
 */
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.Views.Windows;
using log4net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Wpf.Ui.Controls;
using LorviZa.Model;
using System.Collections.Concurrent;
using LorviZa.Common.CommonEnum;
using Window = System.Windows.Window;
using Size = System.Windows.Size;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// プロジェクタ画像とプレビュー表示のブレンディン値編集画面オンサイト用
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite
    {
        #region Thumb制御

        /// <summary>
        /// 選択されたアンカーポイントを移動
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // In Bezier editing mode the handler does nothing at all: no flag is raised, undo is
            // not locked and no anchor is looked up.
            if (_bezierModeFlg)
            {
                // Returning here also skips the change-flag step at the end of the method, so a
                // drag in Bezier mode leaves _leftChange, _upChange, _rightChange and _lowerChange
                // as they were.
                return;
            }

            // ブレンド編集画面に変更リセット
            isMidChanged = true;
            // Both flags are raised on every delta event that passes the Bezier-mode check, before
            // the anchor is even identified. A tag that matches none of the branches below, or a
            // branch that returns early, still leaves the panel marked as changed.
            isPjEdgeBlendingPanelOnsiteOperat = true;
            // Lock runs once per delta event, ahead of every branch and its early returns, so it
            // is called even for drag steps that end up moving nothing.
            UndoUtils.Lock();//ロックが移動するAnchorPoint座標実行履歴

            #region 色域補正の有無フラグ

            // isStandard becomes true only when GeometryChecked compares equal to false. True
            // selects the short paths below that move just the Start and End points. False adds
            // the black border and the adjustment points to each group move.
            var isStandard = false;
            if (GeometryChecked == false)//色域補正の有無チェックされていない場合
            {
                isStandard = true;
            }

            #endregion

            #region 選択されたアンカーポイントを取得
            // The Thumb's DataContext is converted to a string and compared with each anchor's
            // Key. Single throws if no anchor, or more than one anchor, has that key, so keys in
            // _anchorPointList must be unique. The result goes into the shared
            // _selectedAnchorPoint field, which every branch below reads and moves.
            var thumb = (Thumb)sender;
            _selectedAnchorPoint = _anchorPointList.Where(
                o => o.Key == thumb.DataContext.ToString()).Single();
            #endregion

            #region 左のブレンド移動、左の黒枠移動、左の調整点移動の処理

            #region ※1選択されたアンカーポイントか判定、左ブレンド移動
            // LeftStart1 and LeftStart2 are the two ends of the left blend start line. Each moves
            // only horizontally and bends _bezierLineLeftStart; LeftStart3, the point sampled on
            // that curve, is recomputed afterwards.
            if (_selectedAnchorPoint.Tag.Equals("LeftStart1"))
            {
                // LeftEnd1 is this point's right-hand stop, so LeftStart1 can never be dragged
                // past LeftEnd1.
                var leftEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                var leftStartCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                var leftStartCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();

                #region 官設の元値
                // overStepX starts at zero and is set only after clamping, so it always holds the
                // displacement that was really applied.
                double overStepX = 0;
                // The position before the move is kept so that the clamped step, not the raw mouse
                // delta, can later be applied to the Bezier control point.
                var oldX = _selectedAnchorPoint.X;
                #endregion

                #region ドラッグ①左のブレンド位置変更対象のアンカーポイントのポジション移動
                // The raw delta is added first and corrected by the clamp below, so a fast drag
                // can overshoot for a moment but is never left out of range.
                _selectedAnchorPoint.X += e.HorizontalChange;//アンカーポイント移動
                #endregion

                #region 上エッジ描画範囲外判断
                // The allowed range is 0 to LeftEnd1.X. Example: X at 40 dragged by -50 gives -10,
                // which is set to 0. overStepX below then becomes -40, not -50.
                if (_selectedAnchorPoint.X <= 0)
                {
                    _selectedAnchorPoint.X = 0;
                }
                else if (_selectedAnchorPoint.X >= leftEnd1.X)//アンカーポイントの位置制限
                {
                    // Reaching LeftEnd1.X stops the start point at the end point's position. The
                    // two can coincide, but the start point can never pass the end point.
                    _selectedAnchorPoint.X = leftEnd1.X;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                // Move is called only after clamping, so it receives the corrected coordinate.
                _selectedAnchorPoint.Move();//選ばれた制御点
                // With the example above, 0 minus 40 gives -40. If the point already sat at a
                // limit and was pushed further, the result is 0, and the control point below does
                // not move.
                overStepX = _selectedAnchorPoint.X - oldX;//中点設定用のドラッグ差分値更新

                #endregion

                #region ドラッグ③ベジェ曲線移動対象のアンカーポイントのポジション移動

                // Point1, one endpoint of the start curve, takes the anchor's new position so the
                // guide stays attached to this thumb.
                _bezierLineLeftStart.Point1 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineLeftStart.BezierPoint1.X + overStepX < -1 * _overViewSize)//ベジェ制御点
                {
                    // The control point BezierPoint1 moves by the same overStepX so the curve's
                    // shape travels with its endpoint. Its X is held between -_overViewSize and
                    // _canvas.Width + _overViewSize, so it may lie outside the canvas by at most
                    // _overViewSize. Example: with _overViewSize 100, a control X of -80 moved by
                    // -40 would be -120 and is set to -100.
                    _bezierLineLeftStart.BezierPoint1 = new System.Windows.Point(-1 * _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
                }
                else if (_bezierLineLeftStart.BezierPoint1.X + overStepX > _canvas.Width + _overViewSize)
                {
                    // On the far side the control point is held at _canvas.Width + _overViewSize,
                    // for instance 2020 on a 1920-wide canvas with _overViewSize 100.
                    _bezierLineLeftStart.BezierPoint1 =
                        new System.Windows.Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
                }
                else
                {
                    // Inside the band the control point keeps its Y and takes the shifted X, so a
                    // clamp only ever changes the X coordinate.
                    _bezierLineLeftStart.BezierPoint1 =
                        new System.Windows.Point(_bezierLineLeftStart.BezierPoint1.X + overStepX, _bezierLineLeftStart.BezierPoint1.Y);
                }

                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                // Refresh is called after the endpoint and the control point are both set, and
                // before GetPoint samples the curve for LeftStart3.
                _bezierLineLeftStart.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（LeftStart3）のポジション
                leftStartCtrlPt2.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                leftStartCtrlPt2.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;

                // LeftStart3 is placed on the curve at half the canvas height (540 on a 1080-high
                // canvas). GetPoint gets false for this vertical left-side curve, and is called
                // separately for X and for Y. Move then applies the new coordinates.
                leftStartCtrlPt2.Move();//選択された制御点（中点）LeftStart3

                #endregion

                #region ドラッグ⑤ベジェ移動対象のアンカーポイントのポジション移動

                // The shared _selectedBezierPoint and _selectedBezierLine are touched only when
                // this anchor has its Bezier handle enabled.
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle takes the control point's new X and keeps its own Y. Its line is
                    // then redrawn from the handle (X1, Y1) to the anchor (X2, Y2).
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint1.X;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    // Move is called after the line coordinates are set, so the handle and its
                    // line end up at matching positions.
                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion

            #region ※2選択されたアンカーポイントか判定、左ブレンド移動
            else if (_selectedAnchorPoint.Tag.Equals("LeftStart2"))
            {
                // LeftStart2 mirrors LeftStart1, but LeftEnd2 is its stop and it drives Point2 and
                // BezierPoint2 of the same _bezierLineLeftStart. Both ends of the start line
                // therefore shape one shared curve.
                var leftEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                var leftStartCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                var leftStartCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();

                #region 官設の元値
                double overStepX = 0;
                var oldX = _selectedAnchorPoint.X;
                #endregion

                #region ドラッグ1左のブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.X += e.HorizontalChange;//アンカーポイント移動
                #endregion

                #region ドラッグ2上ブレンド位置変更対象のアンカーポイントのポジション移動警告
                // The range is 0 to LeftEnd2.X, the same rule as for LeftStart1 but checked
                // against the second end point.
                if (_selectedAnchorPoint.X <= 0)
                {
                    _selectedAnchorPoint.X = 0;
                }
                else if (_selectedAnchorPoint.X >= leftEnd1.X)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.X = leftEnd1.X;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _selectedAnchorPoint.Move();//選ばれた制御点
                // The clamped displacement is again what carries over to the control point, so a
                // move stopped at a limit does not bend the curve.
                overStepX = _selectedAnchorPoint.X - oldX;//中点設定用のドラッグ差分値更新

                #endregion

                #region ドラッグ③ベジェ曲線移動対象のアンカーポイントのポジション移動

                // Point2, the curve's other endpoint, follows this anchor, while Point1 stays
                // where LeftStart1 left it.
                _bezierLineLeftStart.Point2 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineLeftStart.BezierPoint2.X + overStepX < -1 * _overViewSize)//ベジェ制御点
                {
                    // BezierPoint2 is shifted and held within the same -_overViewSize to
                    // _canvas.Width + _overViewSize band that BezierPoint1 uses.
                    _bezierLineLeftStart.BezierPoint2 = new System.Windows.Point(-1 * _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
                }
                else if (_bezierLineLeftStart.BezierPoint2.X + overStepX > _canvas.Width + _overViewSize)
                {
                    _bezierLineLeftStart.BezierPoint2 =
                        new System.Windows.Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
                }
                else
                {
                    _bezierLineLeftStart.BezierPoint2 =
                        new System.Windows.Point(_bezierLineLeftStart.BezierPoint2.X + overStepX, _bezierLineLeftStart.BezierPoint2.Y);
                }

                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                // Moving either end changes where the curve crosses half height, so LeftStart3 is
                // re-sampled here exactly as in the LeftStart1 branch.
                _bezierLineLeftStart.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（LeftStart3）のポジション
                leftStartCtrlPt2.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                leftStartCtrlPt2.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;

                leftStartCtrlPt2.Move();//選択された制御点（中点）LeftStart3

                #endregion

                #region ドラッグ⑤ベジェ移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle here follows BezierPoint2, the control point that belongs to the
                    // endpoint this anchor drives.
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint2.X;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion

            #region ※3選択されたアンカーポイントか判定、左黒枠移動
            else if (_selectedAnchorPoint.Tag.Equals("LeftStart3"))
            {
                // LeftStart3 moves the whole left blend. The black border points of both the left
                // and the right side are read so that the drag can be refused once the left border
                // has reached the right one.
                var leftBB1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();//エッジ幅実際使われてる調整データ
                var leftBB2 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();//エッジ幅実際使われてる調整データ
                var rightBB1 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();//エッジ幅実際使われてる調整データ
                var rightBB2 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();//エッジ幅実際使われてる調整データ

                // If the point is already at exactly 0 and is dragged further left, the method
                // returns at once. The value is not published and the change-flag step at the end
                // is skipped.
                if (_selectedAnchorPoint.X == 0 && e.HorizontalChange < 0)
                {
                    return;
                }

                // If either left border point sits at or beyond its right-side counterpart, only
                // rightward drags are refused; a leftward drag still goes through.
                if (leftBB1.X >= rightBB1.X || leftBB2.X >= rightBB2.X)
                {
                    if (e.HorizontalChange > 0)
                    {
                        return;
                    }
                }

                // The call order depends on direction. Dragging right, the rightmost point in the
                // chain moves first: LeftEnd when standard, the black border otherwise. The value
                // that call returns, not the raw delta, is passed as the change to the points
                // behind it. Dragging left, LeftStart goes first and the others follow with its
                // result.
                if (e.HorizontalChange > 0)//処理の分岐
                {
                    if (isStandard)
                    {
                        // The delta is cast to int, which truncates toward zero: a step of 0.8
                        // becomes 0 and -1.6 becomes -1, so sub-pixel steps do not move these
                        // points. In the standard case only LeftEnd and LeftStart move, and the
                        // border and adjustment points stay put.
                        var newX = MidpointMovedForLeftEnd((int)e.HorizontalChange, isStandard);
                        MidpointMovedForLeftStart(newX, isStandard);
                    }
                    else
                    {
                        // With the standard flag off, LeftBorderBlack leads a rightward move.
                        // LeftEnd, LeftStart and all left adjustment points then follow by its
                        // returned value.
                        var newX = MidpointMovedForLeftBorderBlack((int)e.HorizontalChange, isStandard);
                        MidpointMovedForLeftEnd(newX, isStandard);
                        MidpointMovedForLeftStart(newX, isStandard);
                        MidpointMovedForLeftAdjustmentAllPoints(newX);
                    }
                }
                else
                {
                    if (isStandard)
                    {
                        // Moving left, LeftStart leads, and in the standard case LeftEnd follows
                        // by the value it returns.
                        var newX = MidpointMovedForLeftStart((int)e.HorizontalChange, isStandard);
                        MidpointMovedForLeftEnd(newX, isStandard);
                    }
                    else
                    {
                        // The non-standard leftward order is LeftStart, LeftEnd, the black border,
                        // then every left adjustment point, each given LeftStart's result.
                        // Afterwards the left blend value is published as this anchor's own X and
                        // Y.
                        var newX = MidpointMovedForLeftStart((int)e.HorizontalChange, isStandard);
                        MidpointMovedForLeftEnd(newX, isStandard);
                        MidpointMovedForLeftBorderBlack(newX, isStandard);
                        MidpointMovedForLeftAdjustmentAllPoints(newX);
                    }
                }
                //左のブレンド値を放送
                UpdateEdgeBlendingValue(EdgeBlendingFrameType.LeftFrame, true, new IIAPoint { X = _selectedAnchorPoint.X, Y = _selectedAnchorPoint.Y });
            }
            #endregion

            #endregion

            #region 上のブレンド移動、上の黒枠移動、上の調整点移動の処理

            #region ※4選択されたアンカーポイントか判定、上ブレンド移動
            else if (_selectedAnchorPoint.Tag.Equals("UpperStart1"))
            {
                // UpperStart1 is the vertical counterpart of LeftStart1. It moves only in Y,
                // UpperEnd1 is its lower stop, and it drives Point1 and BezierPoint1 of
                // _bezierLineUpperStart.
                var upperEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                var upperStartCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                var upperStartCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();

                #region 官設の元値
                double overStepY = 0;
                // The old Y is kept for the same reason as the old X on the left side: the control
                // point below moves by the clamped step.
                var oldY = _selectedAnchorPoint.Y;
                #endregion

                #region ドラッグ1上ブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.Y += e.VerticalChange;//アンカーポイント移動
                #endregion

                #region ドラッグ2上ブレンド位置変更対象のアンカーポイントのポジション移動警告
                // The range is 0 to UpperEnd1.Y. Example: Y at 20 dragged by +500 with UpperEnd1
                // at 300 ends at 300, so overStepY is 280.
                if (_selectedAnchorPoint.Y <= 0)
                {
                    _selectedAnchorPoint.Y = 0;
                }
                else if (_selectedAnchorPoint.Y >= upperEnd1.Y)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.Y = upperEnd1.Y;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _selectedAnchorPoint.Move();//選ばれた制御点
                // overStepY is the clamped vertical displacement, and it is 0 when the point was
                // pushed against a limit.
                overStepY = _selectedAnchorPoint.Y - oldY;//中点設定用のドラッグ差分値更新

                #endregion

                #region ドラッグ3ベジェ曲線移動対象のアンカーポイントのポジション移動

                // Point1 of the upper start curve follows the anchor's new position.
                _bezierLineUpperStart.Point1 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineUpperStart.BezierPoint1.Y + overStepY < -1 * _overViewSize)//ベジェ制御点
                {
                    // BezierPoint1 moves in Y only, and is held between -_overViewSize and
                    // _canvas.Height + _overViewSize, the vertical form of the band used on the
                    // left and right sides.
                    _bezierLineUpperStart.BezierPoint1 = new System.Windows.Point(_bezierLineUpperStart.BezierPoint1.X, -1 * _overViewSize);
                }
                else if (_bezierLineUpperStart.BezierPoint1.Y + overStepY > _canvas.Height + _overViewSize)
                {
                    _bezierLineUpperStart.BezierPoint1 =
                        new System.Windows.Point(_bezierLineUpperStart.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    // Inside the band the control point keeps its X and takes the shifted Y.
                    _bezierLineUpperStart.BezierPoint1 =
                        new System.Windows.Point(_bezierLineUpperStart.BezierPoint1.X, _bezierLineUpperStart.BezierPoint1.Y + overStepY);
                }

                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                // The refresh comes before UpperStart3 is sampled, in the same order as on the
                // left side.
                _bezierLineUpperStart.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（UpperStart3）のポジション
                upperStartCtrlPt2.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                upperStartCtrlPt2.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;

                // UpperStart3 is sampled at half the canvas width, with true passed to GetPoint
                // for this horizontal upper curve.
                upperStartCtrlPt2.Move();//選択された制御点（中点）UpperStart3

                #endregion

                #region ドラッグ4ベジェ移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // Upper curves move vertically, so the Bezier handle takes the control point's
                    // Y here instead of its X. The handle line is redrawn from the handle to the
                    // anchor.
                    _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint1.Y;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion

            #region ※5選択されたアンカーポイントか判定、上ブレンド移動
            else if (_selectedAnchorPoint.Tag.Equals("UpperStart2"))
            {
                // UpperStart2 pairs with UpperEnd2 as its stop and drives Point2 and BezierPoint2
                // of the same upper start curve.
                var upperEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                var upperStartCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                var upperStartCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();

                #region 官設の元値
                double overStepY = 0;
                var oldY = _selectedAnchorPoint.Y;
                #endregion

                #region ドラッグ1上ブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.Y += e.VerticalChange;//アンカーポイント移動
                #endregion

                #region ドラッグ2上ブレンド位置変更対象のアンカーポイントのポジション移動警告
                // The range is 0 to UpperEnd2.Y, the same rule as for UpperStart1 but against the
                // second end point.
                if (_selectedAnchorPoint.Y <= 0)
                {
                    _selectedAnchorPoint.Y = 0;
                }
                else if (_selectedAnchorPoint.Y >= upperEnd1.Y)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.Y = upperEnd1.Y;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _selectedAnchorPoint.Move();//選ばれた制御点
                overStepY = _selectedAnchorPoint.Y - oldY;//中点設定用のドラッグ差分値更新

                #endregion

                #region ドラッグ3ベジェ曲線移動対象のアンカーポイントのポジション移動

                // Point2 takes the anchor's position, while Point1 stays where UpperStart1 left
                // it.
                _bezierLineUpperStart.Point2 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineUpperStart.BezierPoint2.Y + overStepY < -1 * _overViewSize)//ベジェ制御点
                {
                    // BezierPoint2 follows by overStepY within the vertical band, clamped at
                    // -_overViewSize above and at _canvas.Height + _overViewSize below.
                    _bezierLineUpperStart.BezierPoint2 = new System.Windows.Point(_bezierLineUpperStart.BezierPoint2.X, -1 * _overViewSize);
                }
                else if (_bezierLineUpperStart.BezierPoint2.Y + overStepY > _canvas.Height + _overViewSize)
                {
                    _bezierLineUpperStart.BezierPoint2 =
                        new System.Windows.Point(_bezierLineUpperStart.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineUpperStart.BezierPoint2 =
                        new System.Windows.Point(_bezierLineUpperStart.BezierPoint2.X, _bezierLineUpperStart.BezierPoint2.Y + overStepY);
                }

                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _bezierLineUpperStart.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（UpperStart3）のポジション
                upperStartCtrlPt2.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                upperStartCtrlPt2.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;

                // UpperStart3 is re-sampled at half width because moving either end shifts the
                // curve there.
                upperStartCtrlPt2.Move();//選択された制御点（中点）UpperStart3

                #endregion

                #region ドラッグ4ベジェ移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle takes BezierPoint2's Y, the control point that belongs to this
                    // anchor's endpoint.
                    _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint2.Y;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion

            #region ※6選択されたアンカーポイントか判定、上黒枠移動
            else if (_selectedAnchorPoint.Tag.Equals("UpperStart3"))
            {
                // UpperStart3 moves the whole upper blend. The upper and lower black border points
                // are read so that a downward drag can be refused once the upper border meets the
                // lower one.
                var upperBB1 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();//エッジ幅実際使われてる調整データ
                var upperBB2 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();//エッジ幅実際使われてる調整データ
                var lowerBB1 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();//エッジ幅実際使われてる調整データ
                var lowerBB2 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();//エッジ幅実際使われてる調整データ

                // At Y exactly 0, an upward drag returns at once, so nothing is published and no
                // change flag is updated.
                if (_selectedAnchorPoint.Y == 0 && e.VerticalChange < 0)
                {
                    return;
                }

                // When either upper border point is at or below its lower counterpart, only
                // downward drags are blocked.
                if (upperBB1.Y >= lowerBB1.Y || upperBB2.Y >= lowerBB2.Y)
                {
                    if (e.VerticalChange > 0)
                    {
                        return;
                    }
                }

                //処理の分岐
                if (e.VerticalChange > 0)//※上ブレンドの下移動
                {
                    // Dragging down, the lowest point of the chain leads: UpperEnd in the standard
                    // case, the upper black border otherwise. The value it returns is passed to
                    // the points above it.
                    if (isStandard)
                    {
                        var newY = MidpointMovedForUpperEnd((int)e.VerticalChange, isStandard);
                        MidpointMovedForUpperStart(newY, isStandard);
                    }
                    else
                    {
                        // The non-standard downward order is border, UpperEnd, UpperStart, then
                        // every upper adjustment point, all fed the border's result.
                        var newY = MidpointMovedForUpperBorderBlack((int)e.VerticalChange, isStandard);
                        MidpointMovedForUpperEnd(newY, isStandard);
                        MidpointMovedForUpperStart(newY, isStandard);
                        MidpointMovedForUpperAdjustmentAllPoints(newY);
                    }
                }
                else//※上ブレンドの上移動
                {
                    // Dragging up, UpperStart leads and UpperEnd follows. The non-standard path
                    // also brings the border and adjustment points along; afterwards the upper
                    // blend value is published as this anchor's coordinates.
                    if (isStandard)
                    {
                        var newY = MidpointMovedForUpperStart((int)e.VerticalChange, isStandard);
                        MidpointMovedForUpperEnd(newY, isStandard);
                    }
                    else
                    {
                        var newY = MidpointMovedForUpperStart((int)e.VerticalChange, isStandard);
                        MidpointMovedForUpperEnd(newY, isStandard);
                        MidpointMovedForUpperBorderBlack(newY, isStandard);
                        MidpointMovedForUpperAdjustmentAllPoints(newY);
                    }
                }
                //上のブレンド値を放送
                UpdateEdgeBlendingValue(EdgeBlendingFrameType.UpperFrame, true, new IIAPoint { X = _selectedAnchorPoint.X, Y = _selectedAnchorPoint.Y });
            }
            #endregion

            #endregion

            #region 右のブレンド移動、右の黒枠移動、右の調整点移動の処理

            #region 選択されたアンカーポイントか判定、右のブレンド移動（右のブレンド開始点1）
            else if (_selectedAnchorPoint.Tag.Equals("RightStart1"))
            {
                //右ブレンド開始端点
                var rightEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                // RightStart1 lies to the right of RightEnd1, so its range runs from RightEnd1.X
                // to _canvas.Width, mirroring the left side's 0 to LeftEnd1.X.
                var rightStartCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                var rightStartCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                double overStepX = 0;
                // As on the left side, the old X lets the control point move by the clamped step
                // only.
                var oldX = _selectedAnchorPoint.X;

                #region ドラッグ1左のブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.X += e.HorizontalChange;
                #endregion

                #region ドラッグ2上ブレンド位置変更対象のアンカーポイントのポジション移動警告
                // Example: with RightEnd1 at 1700 and a 1920-wide canvas, X 1900 dragged by +50
                // gives 1950 and is set to 1920, so overStepX is 20.
                if (_selectedAnchorPoint.X <= rightEnd1.X)
                {
                    _selectedAnchorPoint.X = rightEnd1.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)//作動範囲アンカールイントの制限
                {
                    _selectedAnchorPoint.X = _canvas.Width;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映
                _selectedAnchorPoint.Move();//選ばれた制御点
                // The clamped displacement replaces the raw delta from here on.
                overStepX = _selectedAnchorPoint.X - oldX;//中点設定用のドラッグ差分値更新
                #endregion

                #region ドラッグ3ベジェ曲線移動対象のアンカーポイントのポジション移動
                // Point1 of _bezierLineRightStart follows the anchor. The control point then gets
                // the same horizontal band as on the left side.
                _bezierLineRightStart.Point1 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineRightStart.BezierPoint1.X + overStepX < -1 * _overViewSize)//ベジェ制御点
                {
                    // Even on the right side the control point may reach -_overViewSize, because
                    // the band covers the whole canvas width plus the margin on both sides.
                    _bezierLineRightStart.BezierPoint1 = new System.Windows.Point(-1 * _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
                }
                else if (_bezierLineRightStart.BezierPoint1.X + overStepX > _canvas.Width + _overViewSize)
                {
                    _bezierLineRightStart.BezierPoint1 =
                        new System.Windows.Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
                }
                else
                {
                    _bezierLineRightStart.BezierPoint1 =
                        new System.Windows.Point(_bezierLineRightStart.BezierPoint1.X + overStepX, _bezierLineRightStart.BezierPoint1.Y);
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映
                // The curve is refreshed before RightStart3 is sampled from it.
                _bezierLineRightStart.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（RightStart3）のポジション
                rightStartCtrlPt2.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                rightStartCtrlPt2.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                // RightStart3 is placed on the refreshed curve at half the canvas height, with
                // false for this vertical curve.
                rightStartCtrlPt2.Move();//選択された制御点（中点）RightStart3
                #endregion

                #region ドラッグ4ベジェ曲線移動対象のアンカーポイントのポジション移動
                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle follows BezierPoint1's X and the handle line is redrawn to the
                    // anchor.
                    _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint1.X;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move(); //選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion

            #region 選択されたアンカーポイントか判定、右のブレンド移動（右のブレンド開始点2）
            else if (_selectedAnchorPoint.Tag.Equals("RightStart2"))
            {
                // 右ブレンド開始端点
                var rightEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                // RightStart2 works like RightStart1, but RightEnd2 is its stop and it drives
                // Point2 and BezierPoint2.
                var rightStartCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                var rightStartCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                double overStepX = 0;
                var oldX = _selectedAnchorPoint.X;

                #region ドラッグ1左のブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.X += e.HorizontalChange;
                #endregion

                #region ドラッグ2上ブレンド位置変更対象のアンカーポイントのポジション移動警告

                // The range is RightEnd2.X to _canvas.Width; a value on or beyond either bound is
                // set to that bound.
                if (_selectedAnchorPoint.X <= rightEnd1.X)
                {
                    _selectedAnchorPoint.X = rightEnd1.X;
                }
                else if (_selectedAnchorPoint.X >= _canvas.Width)//作動範囲アンカールイントの制限
                {
                    _selectedAnchorPoint.X = _canvas.Width;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _selectedAnchorPoint.Move();//選ばれた制御点
                overStepX = _selectedAnchorPoint.X - oldX;//中点設定用のドラッグ差分値更新

                #endregion

                #region ドラッグ3ベジェ曲線移動対象のアンカーポイントのポジション移動

                // Point2 follows this anchor, while Point1 stays where RightStart1 put it.
                _bezierLineRightStart.Point2 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineRightStart.BezierPoint2.X + overStepX < -1 * _overViewSize)//ベジェ制御点
                {
                    // BezierPoint2 moves by the clamped step, held within -_overViewSize to
                    // _canvas.Width + _overViewSize.
                    _bezierLineRightStart.BezierPoint2 = new System.Windows.Point(-1 * _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
                }
                else if (_bezierLineRightStart.BezierPoint2.X + overStepX > _canvas.Width + _overViewSize)
                {
                    _bezierLineRightStart.BezierPoint2 =
                        new System.Windows.Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
                }
                else
                {
                    _bezierLineRightStart.BezierPoint2 =
                        new System.Windows.Point(_bezierLineRightStart.BezierPoint2.X + overStepX, _bezierLineRightStart.BezierPoint2.Y);
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _bezierLineRightStart.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（RightStart3）のポジション
                rightStartCtrlPt2.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                rightStartCtrlPt2.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;

                // RightStart3 is re-sampled because either end point can change the curve at half
                // height.
                rightStartCtrlPt2.Move();//選択された制御点（中点）RightStart3

                #endregion

                #region ドラッグ4ベジェ曲線移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle takes BezierPoint2's X for this second endpoint.
                    _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint2.X;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion

            #region 選択されたアンカーポイントか判定、右のブレンド移動（右のブレンド開始点3）
            else if (_selectedAnchorPoint.Tag.Equals("RightStart3"))
            {
                // RightStart3 moves the whole right blend and uses the same overlap test between
                // the left and right black borders as LeftStart3.
                var leftBB1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();//エッジ幅実際使われてる調整データ
                var leftBB2 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();//エッジ幅実際使われてる調整データ
                var rightBB1 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();//エッジ幅実際使われてる調整データ
                var rightBB2 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();//エッジ幅実際使われてる調整データ

                // At exactly _zoomCanvas.Width a rightward drag returns at once, with no
                // publishing and no change-flag update.
                if (_selectedAnchorPoint.X == _zoomCanvas.Width && e.HorizontalChange > 0)
                {
                    return;
                }

                // When the borders overlap, only leftward drags, toward the left side, are
                // refused.
                if (leftBB1.X >= rightBB1.X || leftBB2.X >= rightBB2.X)
                {
                    if (e.HorizontalChange < 0)
                    {
                        return;
                    }
                }

                // Dragging left, the leftmost point of the right chain leads: RightEnd when
                // standard, RightBorderBlack otherwise. RightStart and, in the non-standard case,
                // the right adjustment points then follow by its returned value.
                if (e.HorizontalChange < 0)//処理の分岐
                {
                    if (isStandard)
                    {
                        var newX = MidpointMovedForRightEnd((int)e.HorizontalChange, isStandard);
                        MidpointMovedForRightStart(newX, isStandard);
                    }
                    else
                    {
                        // The non-standard leftward order is border, RightEnd, RightStart, then
                        // all right adjustment points.
                        var newX = MidpointMovedForRightBorderBlack((int)e.HorizontalChange, isStandard);
                        MidpointMovedForRightEnd(newX, isStandard);
                        MidpointMovedForRightStart(newX, isStandard);
                        MidpointMovedForRightAdjustmentAllPoints(newX);
                    }
                }
                else
                {
                    // Dragging right, RightStart leads and RightEnd follows; the non-standard path
                    // also moves the border and the adjustment points.
                    if (isStandard)
                    {
                        var newX = MidpointMovedForRightStart((int)e.HorizontalChange, isStandard);
                        MidpointMovedForRightEnd(newX, isStandard);
                    }
                    else
                    {
                        var newX = MidpointMovedForRightStart((int)e.HorizontalChange, isStandard);
                        MidpointMovedForRightEnd(newX, isStandard);
                        MidpointMovedForRightBorderBlack(newX, isStandard);
                        MidpointMovedForRightAdjustmentAllPoints(newX);
                    }
                }
                // The right blend is published as a distance from the right edge,
                // _zoomCanvas.Width minus X. Example: width 1920 and X 1800 give 120.
                UpdateEdgeBlendingValue(EdgeBlendingFrameType.RightFrame, true, new IIAPoint { X = _zoomCanvas.Width - _selectedAnchorPoint.X, Y = _selectedAnchorPoint.Y });
            }
            #endregion

            #endregion

            #region 下のブレンド移動、下の黒枠移動、下の調整点移動の処理
            #region 選択されたアンカーポイントか判定、下のブレンド移動
            else if (_selectedAnchorPoint.Tag.Equals("LowerStart1"))
            {
                //下ブレンド開始端点
                var lowerEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                // LowerStart1 lies below LowerEnd1, so Y is limited to the range LowerEnd1.Y to
                // _canvas.Height.
                var lowerStartCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                var lowerStartCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();

                double overStepY = 0;
                var oldY = _selectedAnchorPoint.Y;

                #region ドラッグ1左のブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.Y += e.VerticalChange;//アンカーポイント移動
                #endregion

                #region ドラッグ2左ブレンド位置変更対象のアンカーポイントのポジション移動警告
                // Example: with LowerEnd1 at 900, Y 950 dragged by -100 gives 850, which is raised
                // to 900, so overStepY is -50.
                if (_selectedAnchorPoint.Y <= lowerEnd1.Y)
                {
                    _selectedAnchorPoint.Y = lowerEnd1.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.Y = _canvas.Height;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映
                _selectedAnchorPoint.Move();//選ばれた制御点
                // The clamped vertical step is what moves the control point below.
                overStepY = _selectedAnchorPoint.Y - oldY;//中点設定用のドラッグ差分値更新
                #endregion

                #region ドラッグ3ベジェ曲線移動対象のアンカーポイントのポジション移動

                // Point1 of _bezierLineLowerStart follows the anchor.
                _bezierLineLowerStart.Point1 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineLowerStart.BezierPoint1.Y + overStepY < -1 * _overViewSize)//ベジェ制御点
                {
                    // BezierPoint1 moves in Y within -_overViewSize to _canvas.Height +
                    // _overViewSize, like the upper side.
                    _bezierLineLowerStart.BezierPoint1 = new System.Windows.Point(_bezierLineLowerStart.BezierPoint1.X, -1 * _overViewSize);
                }
                else if (_bezierLineLowerStart.BezierPoint1.Y + overStepY > _canvas.Height + _overViewSize)
                {
                    _bezierLineLowerStart.BezierPoint1 =
                        new System.Windows.Point(_bezierLineLowerStart.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineLowerStart.BezierPoint1 =
                        new System.Windows.Point(_bezierLineLowerStart.BezierPoint1.X, _bezierLineLowerStart.BezierPoint1.Y + overStepY);
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映
                // The curve is refreshed before LowerStart3 is sampled at half the canvas width,
                // with true for this horizontal curve.
                _bezierLineLowerStart.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（LowerStart3）のポジション
                lowerStartCtrlPt2.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                lowerStartCtrlPt2.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                lowerStartCtrlPt2.Move();//選択された制御点（中点）LowerStart3
                #endregion

                #region ドラッグ4ベジェ曲線移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle takes the control point's Y, as on the upper side.
                    _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint1.Y;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion

            }
            #endregion

            #region 選択されたアンカーポイントか判定、下のブレンド移動
            else if (_selectedAnchorPoint.Tag.Equals("LowerStart2"))
            {
                //下ブレンド開始端点
                var lowerEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                // LowerStart2 pairs with LowerEnd2 as its stop and drives Point2 and BezierPoint2
                // of the lower start curve.
                var lowerStartCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                var lowerStartCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();

                double overStepY = 0;
                var oldY = _selectedAnchorPoint.Y;

                #region ドラッグ1左のブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.Y += e.VerticalChange;
                #endregion

                #region ドラッグ2左ブレンド位置変更対象のアンカーポイントのポジション移動警告
                // The range is LowerEnd2.Y to _canvas.Height, mirroring the LowerStart1 clamp.
                if (_selectedAnchorPoint.Y <= lowerEnd1.Y)
                {
                    _selectedAnchorPoint.Y = lowerEnd1.Y;
                }
                else if (_selectedAnchorPoint.Y >= _canvas.Height)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.Y = _canvas.Height;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映
                _selectedAnchorPoint.Move();//選ばれた制御点
                overStepY = _selectedAnchorPoint.Y - oldY;//中点設定用のドラッグ差分値更新
                #endregion

                #region ドラッグ3ベジェ曲線移動対象のアンカーポイントのポジション移動

                // Point2 follows this anchor, while Point1 stays with LowerStart1.
                _bezierLineLowerStart.Point2 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineLowerStart.BezierPoint2.Y + overStepY < -1 * _overViewSize)//ベジェ制御点
                {
                    // BezierPoint2 is shifted by overStepY and held within the vertical band.
                    _bezierLineLowerStart.BezierPoint2 = new System.Windows.Point(_bezierLineLowerStart.BezierPoint2.X, -1 * _overViewSize);
                }
                else if (_bezierLineLowerStart.BezierPoint2.Y + overStepY > _canvas.Height + _overViewSize)
                {
                    _bezierLineLowerStart.BezierPoint2 =
                        new System.Windows.Point(_bezierLineLowerStart.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineLowerStart.BezierPoint2 =
                        new System.Windows.Point(_bezierLineLowerStart.BezierPoint2.X, _bezierLineLowerStart.BezierPoint2.Y + overStepY);
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _bezierLineLowerStart.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（LowerStart3）のポジション
                lowerStartCtrlPt2.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                lowerStartCtrlPt2.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;

                // LowerStart3 is re-sampled at half width after the curve has been refreshed.
                lowerStartCtrlPt2.Move();//選択された制御点（中点）LowerStart3

                #endregion

                #region ドラッグ4ベジェ曲線移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle takes BezierPoint2's Y and its line is redrawn to the anchor.
                    _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint2.Y;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion

            #region ※7選択されたアンカーポイントか判定、下黒枠移動
            else if (_selectedAnchorPoint.Tag.Equals("LowerStart3"))
            {
                // LowerStart3 moves the whole lower blend and reuses the overlap test between the
                // upper and lower border pairs.
                var upperBB1 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();//エッジ幅実際使われてる調整データ
                var upperBB2 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();//エッジ幅実際使われてる調整データ
                var lowerBB1 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();//エッジ幅実際使われてる調整データ
                var lowerBB2 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();//エッジ幅実際使われてる調整データ

                // At exactly _zoomCanvas.Height a downward drag returns immediately.
                if (_selectedAnchorPoint.Y == _zoomCanvas.Height && e.VerticalChange > 0)
                {
                    return;
                }

                // When the borders overlap, upward drags, toward the upper side, are refused.
                if (upperBB1.Y >= lowerBB1.Y || upperBB2.Y >= lowerBB2.Y)
                {
                    if (e.VerticalChange < 0)
                    {
                        return;
                    }
                }

                //処理の分岐
                if (e.VerticalChange < 0)//※下ブレンドの上移動
                {
                    // Dragging up, the topmost point of the lower chain leads: LowerEnd when
                    // standard, LowerBorderBlack otherwise. The rest follow by its result.
                    if (isStandard)
                    {
                        var newY = MidpointMovedForLowerEnd((int)e.VerticalChange, isStandard);
                        MidpointMovedForLowerStart(newY, isStandard);
                    }
                    else
                    {
                        var newY = MidpointMovedForLowerBorderBlack((int)e.VerticalChange, isStandard);
                        MidpointMovedForLowerEnd(newY, isStandard);
                        MidpointMovedForLowerStart(newY, isStandard);
                        MidpointMovedForLowerAdjustmentAllPoints(newY);
                    }
                }
                else//※下ブレンドの下移動
                {
                    // Dragging down, LowerStart leads and LowerEnd follows, plus the border and
                    // adjustment points in the non-standard case.
                    if (isStandard)
                    {
                        var newY = MidpointMovedForLowerStart((int)e.VerticalChange, isStandard);
                        MidpointMovedForLowerEnd(newY, isStandard);
                    }
                    else
                    {
                        var newY = MidpointMovedForLowerStart((int)e.VerticalChange, isStandard);
                        MidpointMovedForLowerEnd(newY, isStandard);
                        MidpointMovedForLowerBorderBlack(newY, isStandard);
                        MidpointMovedForLowerAdjustmentAllPoints(newY);
                    }
                }
                // The lower blend is published as _zoomCanvas.Height minus Y, for example 1080
                // minus 1000 gives 80.
                UpdateEdgeBlendingValue(EdgeBlendingFrameType.LowerFrame, true, new IIAPoint { X = _selectedAnchorPoint.X, Y = _zoomCanvas.Height - _selectedAnchorPoint.Y });
            }
            #endregion

            #endregion

            #region 左の基準ライン移動、上の基準ライン移動、右の基準ライン移動、下の基準ライン移動の処理

            #region 選択されたアンカーポイントか判定、左の基準ラン移動
            else if (_selectedAnchorPoint.Tag.Equals("LeftEnd1"))
            {
                // LeftEnd1 sits between LeftStart1 on its left and LeftBorderBlack1 on its right,
                // so on each row the start point, the end point and the black border stay in that
                // order from left to right.
                var leftStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                var leftEndCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                var leftEndCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                var leftBB1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();

                #region 官設の元値
                double overStepX = 0;
                var oldX = _selectedAnchorPoint.X;
                #endregion

                #region ドラッグ1左のブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.X += e.HorizontalChange;//アンカーポイント移動
                #endregion

                #region ドラッグ2上ブレンド位置変更対象のアンカーポイントのポジション移動警告
                // Example: with LeftStart1 at 100 and LeftBorderBlack1 at 300, X 120 dragged by
                // -40 gives 80, which is raised to 100, so overStepX is -20.
                if (_selectedAnchorPoint.X <= leftStart1.X)
                {
                    _selectedAnchorPoint.X = leftStart1.X;
                }
                else if (_selectedAnchorPoint.X >= leftBB1.X)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.X = leftBB1.X;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映
                _selectedAnchorPoint.Move();//選ばれた制御点
                // Only the clamped step reaches the control point of the end curve.
                overStepX = _selectedAnchorPoint.X - oldX;//中点設定用のドラッグ差分値更新
                #endregion

                #region ドラッグ3ベジェ曲線移動対象のアンカーポイントのポジション移動
                // Point1 of _bezierLineLeftEnd follows the anchor, as the start branches do for
                // their curve.
                _bezierLineLeftEnd.Point1 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineLeftEnd.BezierPoint1.X + overStepX < -1 * _overViewSize)//ベジェ制御点
                {
                    // The end curve's control point uses the same horizontal band, -_overViewSize
                    // to _canvas.Width + _overViewSize.
                    _bezierLineLeftEnd.BezierPoint1 = new System.Windows.Point(-1 * _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
                }
                else if (_bezierLineLeftEnd.BezierPoint1.X + overStepX > _canvas.Width + _overViewSize)
                {
                    _bezierLineLeftEnd.BezierPoint1 =
                        new System.Windows.Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
                }
                else
                {
                    _bezierLineLeftEnd.BezierPoint1 =
                        new System.Windows.Point(_bezierLineLeftEnd.BezierPoint1.X + overStepX, _bezierLineLeftEnd.BezierPoint1.Y);
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                // The end curve is refreshed before LeftEnd3 is sampled from it.
                _bezierLineLeftEnd.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（LeftEnd3）のポジション
                leftEndCtrlPt2.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                leftEndCtrlPt2.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;

                // LeftEnd3 now sits on the end curve at half the canvas height.
                leftEndCtrlPt2.Move();//選択された制御点（中点）LeftEnd3

                #endregion

                #region ドラッグ4ベジェ曲線移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle follows the end curve's BezierPoint1 here, not the start curve's.
                    _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint1.X;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion

            #region 選択されたアンカーポイントか判定、左の基準ラン移動
            else if (_selectedAnchorPoint.Tag.Equals("LeftEnd2"))
            {
                // LeftEnd2 is bounded by LeftStart2 on the left and LeftBorderBlack2 on the right,
                // and drives Point2 and BezierPoint2 of the end curve.
                var leftStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                var leftEndCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                var leftEndCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                var leftBB1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();

                #region 官設の元値
                double overStepX = 0;
                var oldX = _selectedAnchorPoint.X;
                #endregion

                #region ドラッグ1左のブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.X += e.HorizontalChange;//アンカーポイント移動
                #endregion

                #region ドラッグ2上ブレンド位置変更対象のアンカーポイントのポジション移動警告

                // The range is LeftStart2.X to LeftBorderBlack2.X; either bound wins when it is
                // reached.
                if (_selectedAnchorPoint.X <= leftStart1.X)
                {
                    _selectedAnchorPoint.X = leftStart1.X;
                }
                else if (_selectedAnchorPoint.X >= leftBB1.X)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.X = leftBB1.X;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _selectedAnchorPoint.Move();//選ばれた制御点
                overStepX = _selectedAnchorPoint.X - oldX;//中点設定用のドラッグ差分値更新

                #endregion

                #region ドラッグ3ベジェ曲線移動対象のアンカーポイントのポジション移動

                // Point2 of the end curve takes the anchor's position.
                _bezierLineLeftEnd.Point2 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineLeftEnd.BezierPoint2.X + overStepX < -1 * _overViewSize)//ベジェ制御点
                {
                    // BezierPoint2 of the end curve moves by overStepX within the usual band.
                    _bezierLineLeftEnd.BezierPoint2 = new System.Windows.Point(-1 * _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
                }
                else if (_bezierLineLeftEnd.BezierPoint2.X + overStepX > _canvas.Width + _overViewSize)
                {
                    _bezierLineLeftEnd.BezierPoint2 =
                        new System.Windows.Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
                }
                else
                {
                    _bezierLineLeftEnd.BezierPoint2 =
                        new System.Windows.Point(_bezierLineLeftEnd.BezierPoint2.X + overStepX, _bezierLineLeftEnd.BezierPoint2.Y);
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _bezierLineLeftEnd.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（LeftEnd3）のポジション
                leftEndCtrlPt2.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                leftEndCtrlPt2.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;

                // LeftEnd3 is re-sampled because moving this end also reshapes the curve at half
                // height.
                leftEndCtrlPt2.Move();//選択された制御点（中点）LeftEnd3

                #endregion

                #region ドラッグ4ベジェ曲線移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle tracks BezierPoint2 of the end curve.
                    _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint2.X;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion


            #region 選択されたアンカーポイントか判定、左の基準ライン移動
            else if (_selectedAnchorPoint.Tag.Equals("LeftEnd3"))
            {
                // LeftEnd3 moves the whole left reference line. LeftStart3 is its left stop, and
                // the border points feed the same overlap test as for LeftStart3.
                var leftStart3 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                var leftBB1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();
                var leftBB2 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();
                var rightBB1 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();
                var rightBB2 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();

                // If the point equals LeftStart3.X and is dragged left, the method returns early,
                // so the end line cannot be pushed past the start line through this handle.
                if (_selectedAnchorPoint.X == leftStart3.X && e.HorizontalChange < 0)
                {
                    return;
                }

                // When the left and right borders overlap, rightward drags are refused.
                if (leftBB1.X >= rightBB1.X || leftBB2.X >= rightBB2.X)
                {
                    if (e.HorizontalChange > 0)
                    {
                        return;
                    }
                }

                // Dragging right, the standard case moves LeftEnd alone. Otherwise the border
                // leads and LeftEnd and the adjustment points follow by its result. LeftStart
                // never moves through this handle.
                if (e.HorizontalChange > 0)//処理の分岐
                {
                    if (isStandard)
                    {
                        MidpointMovedForLeftEnd((int)e.HorizontalChange, isStandard);
                    }
                    else
                    {
                        var newX = MidpointMovedForLeftBorderBlack((int)e.HorizontalChange, isStandard);
                        MidpointMovedForLeftEnd(newX, isStandard);
                        MidpointMovedForLeftAdjustmentAllPoints(newX);
                    }
                }
                else
                {
                    // Dragging left, LeftEnd leads, and in the non-standard case the border and
                    // the adjustment points follow by the value it returns.
                    if (isStandard)
                    {
                        MidpointMovedForLeftEnd((int)e.HorizontalChange, isStandard);
                    }
                    else
                    {
                        // After either branch the value published is LeftEnd3.X minus
                        // LeftStart3.X, a width measured from the blend start. Example: 160 minus
                        // 100 gives 60.
                        var newX = MidpointMovedForLeftEnd((int)e.HorizontalChange, isStandard);
                        MidpointMovedForLeftBorderBlack(newX, isStandard);
                        MidpointMovedForLeftAdjustmentAllPoints(newX);
                    }
                }
                //左の基準ライン値を放送
                UpdateEdgeBlendingValue(EdgeBlendingFrameType.LeftFrame, false, new IIAPoint { X = _selectedAnchorPoint.X - leftStart3.X, Y = _selectedAnchorPoint.Y });
            }
            #endregion

            #region 選択されたアンカーポイントか判定、上の基準ラン移動
            else if (_selectedAnchorPoint.Tag.Equals("UpperEnd1"))
            {
                // UpperEnd1 lies between UpperStart1 above and UpperBorderBlack1 below, so the
                // start point, end point and black border stay in that order from top to bottom.
                var upperStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                var upperEndCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                var upperEndCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                var upperBB1 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();

                #region 官設の元値
                double overStepY = 0;
                var oldY = _selectedAnchorPoint.Y;
                #endregion

                #region ドラッグ1上ブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.Y += e.VerticalChange;//アンカーポイント移動
                #endregion

                #region ドラッグ2上ブレンド位置変更対象のアンカーポイントのポジション移動警告
                // Example: with UpperStart1 at 50 and UpperBorderBlack1 at 250, Y 240 dragged by
                // +30 gives 270, which is lowered to 250, so overStepY is 10.
                if (_selectedAnchorPoint.Y <= upperStart1.Y)
                {
                    _selectedAnchorPoint.Y = upperStart1.Y;
                }
                else if (_selectedAnchorPoint.Y >= upperBB1.Y)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.Y = upperBB1.Y;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _selectedAnchorPoint.Move();//選ばれた制御点
                overStepY = _selectedAnchorPoint.Y - oldY;//中点設定用のドラッグ差分値更新

                #endregion

                #region ドラッグ3ベジェ曲線移動対象のアンカーポイントのポジション移動

                // Point1 of _bezierLineUpperEnd follows the anchor.
                _bezierLineUpperEnd.Point1 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineUpperEnd.BezierPoint1.Y + overStepY < -1 * _overViewSize)//ベジェ制御点
                {
                    // The control point moves in Y within -_overViewSize to _canvas.Height +
                    // _overViewSize.
                    _bezierLineUpperEnd.BezierPoint1 = new System.Windows.Point(_bezierLineUpperEnd.BezierPoint1.X, -1 * _overViewSize);
                }
                else if (_bezierLineUpperEnd.BezierPoint1.Y + overStepY > _canvas.Height + _overViewSize)
                {
                    _bezierLineUpperEnd.BezierPoint1 =
                        new System.Windows.Point(_bezierLineUpperEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineUpperEnd.BezierPoint1 =
                        new System.Windows.Point(_bezierLineUpperEnd.BezierPoint1.X, _bezierLineUpperEnd.BezierPoint1.Y + overStepY);
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _bezierLineUpperEnd.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（UpperEnd3）のポジション
                upperEndCtrlPt2.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                upperEndCtrlPt2.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;

                // UpperEnd3 is re-sampled at half the canvas width on the refreshed end curve.
                upperEndCtrlPt2.Move();//選択された制御点（中点）UpperEnd3

                #endregion

                #region ドラッグ4ベジェ移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle takes the end curve's BezierPoint1 Y.
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint1.Y;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion

            #region 選択されたアンカーポイントか判定、上の基準ラン移動
            else if (_selectedAnchorPoint.Tag.Equals("UpperEnd2"))
            {
                // UpperEnd2 is bounded by UpperStart2 and UpperBorderBlack2, and drives Point2 and
                // BezierPoint2 of the upper end curve.
                var upperStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                var upperEndCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                var upperEndCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                var upperBB1 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();

                #region 官設の元値
                double overStepY = 0;
                var oldY = _selectedAnchorPoint.Y;
                #endregion

                #region ドラッグ1上ブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.Y += e.VerticalChange;//アンカーポイント移動
                #endregion

                #region ドラッグ2上ブレンド位置変更対象のアンカーポイントのポジション移動警告
                // The range is UpperStart2.Y to UpperBorderBlack2.Y.
                if (_selectedAnchorPoint.Y <= upperStart1.Y)
                {
                    _selectedAnchorPoint.Y = upperStart1.Y;
                }
                else if (_selectedAnchorPoint.Y >= upperBB1.Y)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.Y = upperBB1.Y;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _selectedAnchorPoint.Move();//選ばれた制御点
                overStepY = _selectedAnchorPoint.Y - oldY;//中点設定用のドラッグ差分値更新

                #endregion

                #region ドラッグ3ベジェ曲線移動対象のアンカーポイントのポジション移動

                // Point2 of the end curve takes the anchor's position.
                _bezierLineUpperEnd.Point2 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineUpperEnd.BezierPoint2.Y + overStepY < -1 * _overViewSize)//ベジェ制御点
                {
                    // BezierPoint2 moves by overStepY within the vertical band.
                    _bezierLineUpperEnd.BezierPoint2 = new System.Windows.Point(_bezierLineUpperEnd.BezierPoint2.X, -1 * _overViewSize);
                }
                else if (_bezierLineUpperEnd.BezierPoint2.Y + overStepY > _canvas.Height + _overViewSize)
                {
                    _bezierLineUpperEnd.BezierPoint2 =
                        new System.Windows.Point(_bezierLineUpperEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineUpperEnd.BezierPoint2 =
                        new System.Windows.Point(_bezierLineUpperEnd.BezierPoint2.X, _bezierLineUpperEnd.BezierPoint2.Y + overStepY);
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _bezierLineUpperEnd.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（UpperEnd3）のポジション
                upperEndCtrlPt2.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                upperEndCtrlPt2.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;

                // UpperEnd3 is recomputed because either end of the line reshapes the curve.
                upperEndCtrlPt2.Move();//選択された制御点（中点）UpperEnd3

                #endregion

                #region ドラッグ4ベジェ曲線移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle follows BezierPoint2's Y.
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint2.Y;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion

            }
            #endregion

            #region 選択されたアンカーポイントか判定、上の基準ライン移動
            else if (_selectedAnchorPoint.Tag.Equals("UpperEnd3"))
            {
                // UpperEnd3 moves the whole upper reference line, with UpperStart3 as its upper
                // stop and the upper and lower borders for the overlap test.
                var upperStart3 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                var upperBB1 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();
                var upperBB2 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();
                var lowerBB1 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();
                var lowerBB2 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();

                // At UpperStart3's Y an upward drag returns early, so the end line cannot rise
                // past the start line.
                if (_selectedAnchorPoint.Y == upperStart3.Y && e.VerticalChange < 0)
                {
                    return;
                }

                // Overlapping borders block downward drags only.
                if (upperBB1.Y >= lowerBB1.Y || upperBB2.Y >= lowerBB2.Y)
                {
                    if (e.VerticalChange > 0)
                    {
                        return;
                    }
                }

                //処理の分岐
                if (e.VerticalChange > 0)
                {
                    // Dragging down, the standard case moves UpperEnd alone; otherwise the border
                    // leads and UpperEnd and the adjustment points follow.
                    if (isStandard)
                    {
                        MidpointMovedForUpperEnd((int)e.VerticalChange, isStandard);
                    }
                    else
                    {
                        var newY = MidpointMovedForUpperBorderBlack((int)e.VerticalChange, isStandard);
                        MidpointMovedForUpperEnd(newY, isStandard);
                        MidpointMovedForUpperAdjustmentAllPoints(newY);
                    }
                }
                else
                {
                    // Dragging up, UpperEnd leads and the non-standard path brings the border and
                    // adjustment points along.
                    if (isStandard)
                    {
                        MidpointMovedForUpperEnd((int)e.VerticalChange, isStandard);
                    }
                    else
                    {
                        // The value published afterwards is UpperEnd3.Y minus UpperStart3.Y, for
                        // example 180 minus 120 gives 60.
                        var newY = MidpointMovedForUpperEnd((int)e.VerticalChange, isStandard);
                        MidpointMovedForUpperBorderBlack(newY, isStandard);
                        MidpointMovedForUpperAdjustmentAllPoints(newY);
                    }
                }
                //上の基準ライン値を放送
                UpdateEdgeBlendingValue(EdgeBlendingFrameType.UpperFrame, false, new IIAPoint { X = _selectedAnchorPoint.X, Y = _selectedAnchorPoint.Y - upperStart3.Y });
            }
            #endregion

            #region 選択されたアンカーポイントか判定、右の基準ラン移動
            else if (_selectedAnchorPoint.Tag.Equals("RightEnd1"))
            {
                // RightEnd1 lies between RightBorderBlack1 on its left and RightStart1 on its
                // right, so from left to right the order is black border, end point, start point.
                var rightStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                var rightEndCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                var rightEndCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                var rightBB1 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();

                #region 官設の元値
                double overStepX = 0;
                var oldX = _selectedAnchorPoint.X;
                #endregion

                #region ドラッグ1右のブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.X += e.HorizontalChange;//アンカーポイント移動
                #endregion

                #region ドラッグ2右のブレンド位置変更対象のアンカーポイントのポジション移動
                // Example: with RightBorderBlack1 at 1600 and RightStart1 at 1800, X 1590 is
                // raised to 1600 and X 1820 is lowered to 1800.
                if (_selectedAnchorPoint.X <= rightBB1.X)
                {
                    _selectedAnchorPoint.X = rightBB1.X;
                }
                else if (_selectedAnchorPoint.X >= rightStart1.X)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.X = rightStart1.X;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _selectedAnchorPoint.Move();//選ばれた制御点
                overStepX = _selectedAnchorPoint.X - oldX;//中点設定用のドラッグ差分値更新

                #endregion

                #region ドラッグ3ベジェ移動対象のアンカーポイントのポジション移動

                // Point1 of _bezierLineRightEnd follows the anchor.
                _bezierLineRightEnd.Point1 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineRightEnd.BezierPoint1.X + overStepX < -1 * _overViewSize)//ベジェ制御点
                {
                    // The control point is held within -_overViewSize to _canvas.Width +
                    // _overViewSize.
                    _bezierLineRightEnd.BezierPoint1 = new System.Windows.Point(-1 * _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
                }
                else if (_bezierLineRightEnd.BezierPoint1.X + overStepX > _canvas.Width + _overViewSize)
                {
                    _bezierLineRightEnd.BezierPoint1 =
                        new System.Windows.Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
                }
                else
                {
                    _bezierLineRightEnd.BezierPoint1 =
                        new System.Windows.Point(_bezierLineRightEnd.BezierPoint1.X + overStepX, _bezierLineRightEnd.BezierPoint1.Y);
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _bezierLineRightEnd.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（RightEnd3）のポジション
                rightEndCtrlPt2.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                rightEndCtrlPt2.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;

                // RightEnd3 is re-sampled at half the canvas height.
                rightEndCtrlPt2.Move();//選択された制御点（中点）RightEnd3

                #endregion

                #region ドラッグ4ベジェ曲線移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle follows the end curve's BezierPoint1 X.
                    _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint1.X;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion

            #region 選択されたアンカーポイントか判定、右の基準ラン移動
            else if (_selectedAnchorPoint.Tag.Equals("RightEnd2"))
            {
                // RightEnd2 sits between RightBorderBlack2 and RightStart2 and drives Point2 and
                // BezierPoint2 of the right end curve.
                var rightStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                var rightEndCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                var rightEndCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                var rightBB1 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();

                #region 官設の元値
                double overStepX = 0;
                var oldX = _selectedAnchorPoint.X;
                #endregion

                #region ドラッグ1右のブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.X += e.HorizontalChange;//アンカーポイント移動
                #endregion

                #region ドラッグ2右のブレンド位置変更対象のアンカーポイントのポジション移動
                // The range is RightBorderBlack2.X to RightStart2.X.
                if (_selectedAnchorPoint.X <= rightBB1.X)
                {
                    _selectedAnchorPoint.X = rightBB1.X;
                }
                else if (_selectedAnchorPoint.X >= rightStart1.X)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.X = rightStart1.X;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _selectedAnchorPoint.Move();//選ばれた制御点
                overStepX = _selectedAnchorPoint.X - oldX;//中点設定用のドラッグ差分値更新

                #endregion

                #region ドラッグ3ベジェ移動対象のアンカーポイントのポジション移動

                // Point2 of the end curve takes the anchor's position.
                _bezierLineRightEnd.Point2 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineRightEnd.BezierPoint2.X + overStepX < -1 * _overViewSize)//ベジェ制御点
                {
                    // BezierPoint2 moves by the clamped step within the horizontal band.
                    _bezierLineRightEnd.BezierPoint2 = new System.Windows.Point(-1 * _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
                }
                else if (_bezierLineRightEnd.BezierPoint2.X + overStepX > _canvas.Width + _overViewSize)
                {
                    _bezierLineRightEnd.BezierPoint2 =
                        new System.Windows.Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
                }
                else
                {
                    _bezierLineRightEnd.BezierPoint2 =
                        new System.Windows.Point(_bezierLineRightEnd.BezierPoint2.X + overStepX, _bezierLineRightEnd.BezierPoint2.Y);
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _bezierLineRightEnd.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（RightEnd3）のポジション
                rightEndCtrlPt2.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                rightEndCtrlPt2.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;

                // RightEnd3 is recomputed from the refreshed curve.
                rightEndCtrlPt2.Move();//選択された制御点（中点）RightEnd3

                #endregion

                #region ドラッグ4ベジェ曲線移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle tracks BezierPoint2's X.
                    _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint2.X;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion

            #region 選択されたアンカーポイントか判定、右の基準ライン移動
            else if (_selectedAnchorPoint.Tag.Equals("RightEnd3"))
            {
                // RightEnd3 moves the whole right reference line. RightStart3 is its right stop,
                // and the left and right borders feed the overlap test.
                var rightStart3 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                var leftBB1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();
                var leftBB2 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();
                var rightBB1 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();
                var rightBB2 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();

                // At RightStart3's X a rightward drag returns early, so the end line cannot pass
                // the start line.
                if (_selectedAnchorPoint.X == rightStart3.X && e.HorizontalChange > 0)
                {
                    return;
                }

                // Overlapping borders refuse leftward drags only.
                if (leftBB1.X >= rightBB1.X || leftBB2.X >= rightBB2.X)
                {
                    if (e.HorizontalChange < 0)
                    {
                        return;
                    }
                }

                // Dragging left, the standard case moves RightEnd alone; otherwise
                // RightBorderBlack leads and RightEnd and the adjustment points follow by its
                // result.
                if (e.HorizontalChange < 0)//処理の分岐
                {
                    if (isStandard)
                    {
                        MidpointMovedForRightEnd((int)e.HorizontalChange, isStandard);
                    }
                    else
                    {
                        var newX = MidpointMovedForRightBorderBlack((int)e.HorizontalChange, isStandard);
                        MidpointMovedForRightEnd(newX, isStandard);
                        MidpointMovedForRightAdjustmentAllPoints(newX);
                    }
                }
                else
                {
                    // Dragging right, RightEnd leads and the non-standard path also moves the
                    // border and adjustment points.
                    if (isStandard)
                    {
                        MidpointMovedForRightEnd((int)e.HorizontalChange, isStandard);
                    }
                    else
                    {
                        // The published value, _zoomCanvas.Width - X - (_zoomCanvas.Width -
                        // RightStart3.X), reduces to RightStart3.X minus X. Example: 1800 minus
                        // 1740 gives 60.
                        var newX = MidpointMovedForRightEnd((int)e.HorizontalChange, isStandard);
                        MidpointMovedForRightBorderBlack(newX, isStandard);
                        MidpointMovedForRightAdjustmentAllPoints(newX);
                    }
                }
                //右の基準ライン値を放送
                UpdateEdgeBlendingValue(EdgeBlendingFrameType.RightFrame, false, new IIAPoint { X = _zoomCanvas.Width - _selectedAnchorPoint.X - (_zoomCanvas.Width - rightStart3.X), Y = _selectedAnchorPoint.Y });
            }
            #endregion

            #region 選択されたアンカーポイントか判定、下の基準ラン移動
            else if (_selectedAnchorPoint.Tag.Equals("LowerEnd1"))
            {
                // LowerEnd1 lies between LowerBorderBlack1 above and LowerStart1 below, so from
                // top to bottom the order is black border, end point, start point.
                var lowerStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                var lowerEndCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                var lowerEndCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                var lowerBB1 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();

                #region 官設の元値
                double overStepY = 0;
                var oldY = _selectedAnchorPoint.Y;
                #endregion

                #region ドラッグ1下ブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.Y += e.VerticalChange;//アンカーポイント移動
                #endregion

                #region ドラッグ2下ブレンド位置変更対象のアンカーポイントのポジション移動警告
                // Example: with LowerBorderBlack1 at 800 and LowerStart1 at 1000, Y 790 is raised
                // to 800 and Y 1010 is lowered to 1000.
                if (_selectedAnchorPoint.Y <= lowerBB1.Y)
                {
                    _selectedAnchorPoint.Y = lowerBB1.Y;
                }
                else if (_selectedAnchorPoint.Y >= lowerStart1.Y)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.Y = lowerStart1.Y;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映
                _selectedAnchorPoint.Move();//選ばれた制御点
                overStepY = _selectedAnchorPoint.Y - oldY;//中点設定用のドラッグ差分値更新
                #endregion

                #region ドラッグ3ベジェ曲線移動対象のアンカーポイントのポジション移動

                // Point1 of _bezierLineLowerEnd follows the anchor.
                _bezierLineLowerEnd.Point1 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineLowerEnd.BezierPoint1.Y + overStepY < -1 * _overViewSize)//ベジェ制御点
                {
                    // The control point moves in Y within -_overViewSize to _canvas.Height +
                    // _overViewSize.
                    _bezierLineLowerEnd.BezierPoint1 = new System.Windows.Point(_bezierLineLowerEnd.BezierPoint1.X, -1 * _overViewSize);
                }
                else if (_bezierLineLowerEnd.BezierPoint1.Y + overStepY > _canvas.Height + _overViewSize)
                {
                    _bezierLineLowerEnd.BezierPoint1 =
                        new System.Windows.Point(_bezierLineLowerEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineLowerEnd.BezierPoint1 =
                        new System.Windows.Point(_bezierLineLowerEnd.BezierPoint1.X, _bezierLineLowerEnd.BezierPoint1.Y + overStepY);
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映
                _bezierLineLowerEnd.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（LowerEnd3）のポジション
                lowerEndCtrlPt2.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                lowerEndCtrlPt2.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;

                // LowerEnd3 is re-sampled at half the canvas width.
                lowerEndCtrlPt2.Move();//選択された制御点（中点）LowerEnd3
                #endregion

                #region ドラッグ4ベジェ曲線移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle takes the end curve's BezierPoint1 Y.
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint1.Y;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion

            }
            #endregion

            #region 選択されたアンカーポイントか判定、下の基準ラン移動
            else if (_selectedAnchorPoint.Tag.Equals("LowerEnd2"))
            {
                // LowerEnd2 sits between LowerBorderBlack2 and LowerStart2 and drives Point2 and
                // BezierPoint2 of the lower end curve.
                var lowerStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                var lowerEndCtrlPt1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                var lowerEndCtrlPt2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                var lowerBB1 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();

                #region 官設の元値
                double overStepY = 0;
                var oldY = _selectedAnchorPoint.Y;
                #endregion

                #region ドラッグ1下ブレンド位置変更対象のアンカーポイントのポジション移動
                _selectedAnchorPoint.Y += e.VerticalChange;//アンカーポイント移動
                #endregion

                #region ドラッグ2下ブレンド位置変更対象のアンカーポイントのポジション移動警告
                // The range is LowerBorderBlack2.Y to LowerStart2.Y.
                if (_selectedAnchorPoint.Y <= lowerBB1.Y)
                {
                    _selectedAnchorPoint.Y = lowerBB1.Y;
                }
                else if (_selectedAnchorPoint.Y >= lowerStart1.Y)//アンカーポイントの位置制限
                {
                    _selectedAnchorPoint.Y = lowerStart1.Y;
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映
                _selectedAnchorPoint.Move();//選ばれた制御点
                overStepY = _selectedAnchorPoint.Y - oldY;//中点設定用のドラッグ差分値更新
                #endregion

                #region ドラッグ3ベジェ曲線移動対象のアンカーポイントのポジション移動

                // Point2 of the end curve takes the anchor's position.
                _bezierLineLowerEnd.Point2 = new System.Windows.Point(_selectedAnchorPoint.X, _selectedAnchorPoint.Y);//ベジェ開始点

                // ベジェとブレンド開始点の末端を合わせる判定修正
                if (_bezierLineLowerEnd.BezierPoint2.Y + overStepY < -1 * _overViewSize)//ベジェ制御点
                {
                    // BezierPoint2 follows by overStepY within the vertical band.
                    _bezierLineLowerEnd.BezierPoint2 = new System.Windows.Point(_bezierLineLowerEnd.BezierPoint2.X, -1 * _overViewSize);
                }
                else if (_bezierLineLowerEnd.BezierPoint2.Y + overStepY > _canvas.Height + _overViewSize)
                {
                    _bezierLineLowerEnd.BezierPoint2 =
                        new System.Windows.Point(_bezierLineLowerEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
                }
                else
                {
                    _bezierLineLowerEnd.BezierPoint2 =
                        new System.Windows.Point(_bezierLineLowerEnd.BezierPoint2.X, _bezierLineLowerEnd.BezierPoint2.Y + overStepY);
                }
                #endregion

                #region 座標更新及びポインターモーウード・枠動き反映

                _bezierLineLowerEnd.Refresh();//補助線座標更新

                // 中点設定用アンカーポイント（LowerEnd3）のポジション
                lowerEndCtrlPt2.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                lowerEndCtrlPt2.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;

                // LowerEnd3 is recomputed from the refreshed curve.
                lowerEndCtrlPt2.Move();//選択された制御点（中点）LowerEnd3

                #endregion

                #region ドラッグ4ベジェ曲線移動対象のアンカーポイントのポジション移動

                if (_selectedAnchorPoint.IsEnableBezier)
                {
                    // The handle tracks BezierPoint2's Y.
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint2.Y;//ベジェカーブ1の制御点
                    _selectedBezierLine.X1 = _selectedBezierPoint.X;
                    _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                    _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                    _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                    _selectedBezierPoint.Move();//選ばれた制御点のベジェ移動
                }
                #endregion
            }
            #endregion

            #region 選択されたアンカーポイントか判定、下の基準ライン移動
            else if (_selectedAnchorPoint.Tag.Equals("LowerEnd3"))
            {
                // LowerEnd3 moves the whole lower reference line, with LowerStart3 as its lower
                // stop and the upper and lower borders for the overlap test.
                var lowerStart3 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                var upperBB1 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();
                var upperBB2 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();
                var lowerBB1 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();
                var lowerBB2 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();

                // At LowerStart3's Y a downward drag returns early.
                if (_selectedAnchorPoint.Y == lowerStart3.Y && e.VerticalChange > 0)
                {
                    return;
                }

                // Overlapping borders refuse upward drags only.
                if (upperBB1.Y >= lowerBB1.Y || upperBB2.Y >= lowerBB2.Y)
                {
                    if (e.VerticalChange < 0)
                    {
                        return;
                    }
                }

                //処理の分岐
                if (e.VerticalChange < 0)
                {
                    // Dragging up, the standard case moves LowerEnd alone; otherwise
                    // LowerBorderBlack leads and LowerEnd and the adjustment points follow.
                    if (isStandard)
                    {
                        MidpointMovedForLowerEnd((int)e.VerticalChange, isStandard);
                    }
                    else
                    {
                        var newY = MidpointMovedForLowerBorderBlack((int)e.VerticalChange, isStandard);
                        MidpointMovedForLowerEnd(newY, isStandard);
                        MidpointMovedForLowerAdjustmentAllPoints(newY);
                    }
                }
                else
                {
                    // Dragging down, LowerEnd leads, and the border and the adjustment points
                    // follow in the non-standard case.
                    if (isStandard)
                    {
                        MidpointMovedForLowerEnd((int)e.VerticalChange, isStandard);
                    }
                    else
                    {
                        // The published value reduces to LowerStart3.Y minus LowerEnd3.Y. Example:
                        // 1000 minus 940 gives 60.
                        var newY = MidpointMovedForLowerEnd((int)e.VerticalChange, isStandard);
                        MidpointMovedForLowerBorderBlack(newY, isStandard);
                        MidpointMovedForLowerAdjustmentAllPoints(newY);
                    }
                }
                //下の基準ライン値を放送
                UpdateEdgeBlendingValue(EdgeBlendingFrameType.LowerFrame, false, new IIAPoint { X = _selectedAnchorPoint.X, Y = _zoomCanvas.Height - _selectedAnchorPoint.Y - (_zoomCanvas.Height - lowerStart3.Y) });
            }
            #endregion

            #region ※9選択されたアンカーポイントか判定、左の基準ラインの黒枠移動
            else if (_selectedAnchorPoint.Tag.Equals("LeftBorderBlack1"))
            {
                // The two outer left border points move one at a time through their own helpers.
                // SetBlendingBLLeftValue runs after the move, so the left border value is taken
                // once the point has moved.
                var newX = MidpointMovedForLeftStartBorderBlack((int)e.HorizontalChange, isStandard);
                SetBlendingBLLeftValue();
            }

            else if (_selectedAnchorPoint.Tag.Equals("LeftBorderBlack2"))
            {
                // LeftBorderBlack2 uses the end-side helper and then the same left border update.
                var newX = MidpointMovedForLeftEndBorderBlack((int)e.HorizontalChange, isStandard);
                SetBlendingBLLeftValue();
            }

            else if (_selectedAnchorPoint.Tag.Equals("LeftBorderBlack3"))
            {
                double newX;

                // Unlike the Start3 and End3 handles, which pass isStandard straight through, this
                // call passes true only when tabIndex is 1 and isStandard is false. Every other
                // combination, including isStandard true, passes false.
                if (tabIndex == 1 && isStandard == false)
                {
                    newX = MidpointMovedForLeftBorderBlack((int)e.HorizontalChange, true);
                }
                else
                {
                    newX = MidpointMovedForLeftBorderBlack((int)e.HorizontalChange, false);
                }

                // All left adjustment points follow by the border's returned value, whichever
                // argument was passed above.
                MidpointMovedForLeftAdjustmentAllPoints(newX);

                // With adjustment points hidden, only the plain left border value is set.
                // Otherwise the adjustment data is updated first and a measured distance is
                // published.
                if (IsShowAdjustmentPoints == false)
                {
                    SetBlendingBLLeftValue();
                }
                else
                {
                    // 計測データLeft表示
                    var measureLeftEnd3 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack3")).Single();
                    var measureRightEnd3 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();

                    #region アンカーポイントをMeasureDataに反映
                    // The adjustment data is written before the value below is published.
                    SetAdjustmentPointsValueForEbAdjustData();
                    #endregion

                    // The non-standard case publishes LeftBorderBlack3.X minus LeftEnd3.X, the
                    // border's offset from the reference line (e.g. 300 minus 160 gives 140). The
                    // standard case publishes LeftBorderBlack3.X itself. The value goes in X and Y
                    // is 0.
                    if (isStandard == false)
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.LeftFrame,
                            new IIAPoint { X = (measureLeftEnd3.X - measureRightEnd3.X), Y = 0 });
                    }
                    else
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.LeftFrame,
                            new IIAPoint { X = (measureLeftEnd3.X), Y = 0 });
                    }
                }
            }
            #endregion

            #region ※10選択されたアンカーポイントか判定、上の基準ラインの黒枠移動
            else if (_selectedAnchorPoint.Tag.Equals("UpperBorderBlack1"))
            {
                // The outer upper border points move singly, then SetBlendingBLUpperValue updates
                // the upper border value.
                var newY = MidpointMovedForUpperStartBorderBlack((int)e.VerticalChange, isStandard);
                SetBlendingBLUpperValue();
            }

            else if (_selectedAnchorPoint.Tag.Equals("UpperBorderBlack2"))
            {
                // UpperBorderBlack2 uses the end-side helper before the same upper update.
                var newY = MidpointMovedForUpperEndBorderBlack((int)e.VerticalChange, isStandard);
                SetBlendingBLUpperValue();
            }

            else if (_selectedAnchorPoint.Tag.Equals("UpperBorderBlack3"))
            {
                double newY;

                // As on the left side, true is passed only when tabIndex is 1 and isStandard is
                // false.
                if (tabIndex == 1 && isStandard == false)
                {
                    newY = MidpointMovedForUpperBorderBlack((int)e.VerticalChange, true);
                }
                else
                {
                    newY = MidpointMovedForUpperBorderBlack((int)e.VerticalChange, false);
                }

                // The upper adjustment points follow the border by its returned value.
                MidpointMovedForUpperAdjustmentAllPoints(newY);

                // Hidden adjustment points mean only the border value is set; shown ones lead to
                // the data update and a measured value.
                if (IsShowAdjustmentPoints == false)
                {
                    SetBlendingBLUpperValue();
                }
                else
                {
                    // 計測データUpper表示
                    var measureUpperEnd3 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack3")).Single();
                    var measureLowerEnd3 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();

                    #region アンカーポイントをMeasureDataに反映
                    // The adjustment data is written before the upper value is published.
                    SetAdjustmentPointsValueForEbAdjustData();
                    #endregion

                    // Vertical distances are carried in the X field with Y 0. The non-standard
                    // case uses UpperBorderBlack3.Y minus UpperEnd3.Y; the standard case uses
                    // UpperBorderBlack3.Y alone.
                    if (isStandard == false)
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.UpperFrame,
                            new IIAPoint { X = (measureUpperEnd3.Y - measureLowerEnd3.Y), Y = 0 });
                    }
                    else
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.UpperFrame,
                            new IIAPoint { X = (measureUpperEnd3.Y), Y = 0 });
                    }
                }
            }
            #endregion

            #region ※11選択されたアンカーポイントか判定、右の基準ラインの黒枠移動
            else if (_selectedAnchorPoint.Tag.Equals("RightBorderBlack1"))
            {
                // The outer right border points move singly, then SetBlendingBLRightValue updates
                // the right border value.
                var newX = MidpointMovedForRightStartBorderBlack((int)e.HorizontalChange, isStandard);
                SetBlendingBLRightValue();
            }

            else if (_selectedAnchorPoint.Tag.Equals("RightBorderBlack2"))
            {
                // RightBorderBlack2 goes through the end-side helper, then the same right update.
                var newX = MidpointMovedForRightEndBorderBlack((int)e.HorizontalChange, isStandard);
                SetBlendingBLRightValue();
            }

            else if (_selectedAnchorPoint.Tag.Equals("RightBorderBlack3"))
            {
                double newX;

                // The helper gets true only when tabIndex is 1 and isStandard is false, as for the
                // other sides.
                if (tabIndex == 1 && isStandard == false)
                {
                    newX = MidpointMovedForRightBorderBlack((int)e.HorizontalChange, true);
                }
                else
                {
                    newX = MidpointMovedForRightBorderBlack((int)e.HorizontalChange, false);
                }

                // The right adjustment points follow the border by its returned value.
                MidpointMovedForRightAdjustmentAllPoints(newX);

                // Without adjustment points shown, only the right border value is set.
                if (IsShowAdjustmentPoints == false)
                {
                    SetBlendingBLRightValue();
                }
                else
                {
                    // 計測データRight表示
                    var measureRightEnd3 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack3")).Single();
                    var measureLeftEnd3 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();

                    #region アンカーポイントをMeasureDataに反映
                    // The adjustment data is written before the right value is published.
                    SetAdjustmentPointsValueForEbAdjustData();
                    #endregion

                    // The non-standard case publishes RightEnd3.X minus RightBorderBlack3.X (e.g.
                    // 1740 minus 1600 gives 140). The standard case publishes _zoomCanvas.Width
                    // minus RightBorderBlack3.X, the distance from the right edge.
                    if (isStandard == false)
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.RightFrame,
                            new IIAPoint { X = (measureLeftEnd3.X - measureRightEnd3.X), Y = 0 });
                    }
                    else
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.RightFrame,
                            new IIAPoint { X = (_zoomCanvas.Width - measureRightEnd3.X), Y = 0 });
                    }
                }
            }
            #endregion

            #region ※12選択されたアンカーポイントか判定、下の基準ラインの黒枠移動
            else if (_selectedAnchorPoint.Tag.Equals("LowerBorderBlack1"))
            {
                // The outer lower border points move singly, then SetBlendingBLLowerValue updates
                // the lower border value.
                var newY = MidpointMovedForLowerStartBorderBlack((int)e.VerticalChange, isStandard);
                SetBlendingBLLowerValue();
            }

            else if (_selectedAnchorPoint.Tag.Equals("LowerBorderBlack2"))
            {
                // LowerBorderBlack2 goes through the end-side helper, then the same lower update.
                var newY = MidpointMovedForLowerEndBorderBlack((int)e.VerticalChange, isStandard);
                SetBlendingBLLowerValue();
            }

            else if (_selectedAnchorPoint.Tag.Equals("LowerBorderBlack3"))
            {
                double newY;

                // true reaches the helper only when tabIndex is 1 and isStandard is false.
                if (tabIndex == 1 && isStandard == false)
                {
                    newY = MidpointMovedForLowerBorderBlack((int)e.VerticalChange, true);
                }
                else
                {
                    newY = MidpointMovedForLowerBorderBlack((int)e.VerticalChange, false);
                }

                // The lower adjustment points follow the border by its returned value.
                MidpointMovedForLowerAdjustmentAllPoints(newY);

                // Without adjustment points shown, only the lower border value is set.
                if (IsShowAdjustmentPoints == false)
                {
                    SetBlendingBLLowerValue();
                }
                else
                {
                    // 計測データLower表示
                    var measureLowerEnd3 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack3")).Single();
                    var measureUpperEnd3 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

                    #region アンカーポイントをMeasureDataに反映
                    // The adjustment data is written before the lower value is published.
                    SetAdjustmentPointsValueForEbAdjustData();
                    #endregion

                    // The non-standard case publishes LowerEnd3.Y minus LowerBorderBlack3.Y. The
                    // standard case publishes _zoomCanvas.Height minus LowerBorderBlack3.Y, the
                    // distance from the bottom edge, carried in X with Y 0.
                    if (isStandard == false)
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.LowerFrame,
                            new IIAPoint { X = (measureUpperEnd3.Y - measureLowerEnd3.Y), Y = 0 });
                    }
                    else
                    {
                        UpdateEdgeBlendingBLAdjustmentPointValue(EdgeBlendingFrameType.LowerFrame,
                            new IIAPoint { X = (_zoomCanvas.Height - measureLowerEnd3.Y), Y = 0 });
                    }
                }
            }
            #endregion

            #endregion

            #region 左の調整点移動、上の調整点移動、右の調整点移動、下の調整点移動の処理
            #region ※13選択されたアンカーポイントか判定、左の調整点の処理
            else if (_selectedAnchorPoint.Tag.Contains("LeftAdjustment_Points"))
            {
                // The index is whatever remains of the tag once the prefix is removed, parsed as
                // an integer; for example LeftAdjustment_Points5 gives 5. A remainder that is
                // empty or not numeric makes Convert.ToInt32 throw.
                var pIndex = System.Convert.ToInt32(_selectedAnchorPoint.Tag.Replace("LeftAdjustment_Points", ""));

                // Only indices from 1 to _freeSheepMaxPointNum move a point. Index 0, negative
                // indices and larger indices are ignored here, although the change-flag step at
                // the end still marks the side.
                if (pIndex > 0 && pIndex <= _freeSheepMaxPointNum)
                {
                    // Unlike the group branches, the raw double delta is passed with no int cast,
                    // so sub-pixel steps reach this helper.
                    MidpointMovedForLeftAdjustmentPoint(e.HorizontalChange, pIndex);

                    // 通常時はフレーム移動
                    if (pIndex <= 17)
                    {
                        // Only indices up to 17 trigger MoveAdjustmentPointsForFreeShapType for
                        // the left frame; points numbered above 17 move on their own.
                        MoveAdjustmentPointsForFreeShapType(EdgeBlendingFrameType.LeftFrame);
                    }
                }
            }
            #endregion

            #region ※14選択されたアンカーポイントか判定、上の調整点の処理
            else if (_selectedAnchorPoint.Tag.Contains("UpperAdjustment_Points"))
            {
                // The upper prefix is stripped and the rest parsed the same way as for the left
                // points.
                var pIndex = System.Convert.ToInt32(_selectedAnchorPoint.Tag.Replace("UpperAdjustment_Points", ""));

                if (pIndex > 0 && pIndex <= _freeSheepMaxPointNum)
                {
                    // The vertical delta is passed unrounded.
                    MidpointMovedForUpperAdjustmentPoint(e.VerticalChange, pIndex);

                    // 通常時はフレーム移動
                    if (pIndex <= 17)
                    {
                        // Indices up to 17 also refresh the upper frame's free-shape points.
                        MoveAdjustmentPointsForFreeShapType(EdgeBlendingFrameType.UpperFrame);
                    }
                }
            }
            #endregion

            #region ※15選択されたアンカーポイントか判定、右の調整点の処理
            else if (_selectedAnchorPoint.Tag.Contains("RightAdjustment_Points"))
            {
                // The right prefix is stripped and the remaining digits parsed.
                var pIndex = System.Convert.ToInt32(_selectedAnchorPoint.Tag.Replace("RightAdjustment_Points", ""));

                if (pIndex > 0 && pIndex <= _freeSheepMaxPointNum)
                {
                    // The horizontal delta goes through as a double.
                    MidpointMovedForRightAdjustmentPoint(e.HorizontalChange, pIndex);

                    // 通常時はフレーム移動
                    if (pIndex <= 17)
                    {
                        // Indices up to 17 refresh the right frame's free-shape points.
                        MoveAdjustmentPointsForFreeShapType(EdgeBlendingFrameType.RightFrame);
                    }
                }
            }
            #endregion

            #region ※16選択されたアンカーポイントか判定、下の調整点の処理
            else if (_selectedAnchorPoint.Tag.Contains("LowerAdjustment_Points"))
            {
                // The lower prefix is stripped and the remaining digits parsed.
                var pIndex = System.Convert.ToInt32(_selectedAnchorPoint.Tag.Replace("LowerAdjustment_Points", ""));

                if (pIndex > 0 && pIndex <= _freeSheepMaxPointNum)
                {
                    // The vertical delta goes through as a double.
                    MidpointMovedForLowerAdjustmentPoint(e.VerticalChange, pIndex);

                    // 通常時はフレーム移動
                    if (pIndex <= 17)
                    {
                        // Indices up to 17 refresh the lower frame's free-shape points.
                        MoveAdjustmentPointsForFreeShapType(EdgeBlendingFrameType.LowerFrame);
                    }
                }
            }
            #endregion

            #endregion

            #region アンカーポイントの位置判断
            // アンカーポイントの位置判断
            if (_selectedAnchorPoint.Tag.Equals("LeftStart3") ||
                _selectedAnchorPoint.Tag.Equals("LeftEnd3") ||
                _selectedAnchorPoint.Tag.Equals("LeftBorderBlack3"))
            {
                // This step is reached only when no branch returned early. After a left-side point
                // 3 move, the right adjustment helper is called with a change of 0 and its result
                // is folded into _rightChange. The flag can be set here but is never cleared.
                var change = MidpointMovedForRightAdjustmentAllPoints(0);

                if (_rightChange == false)
                {
                    // Assigning only while the flag is false acts as an OR: once true, it stays
                    // true whatever later calls return.
                    _rightChange = change;
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperStart3") ||
                _selectedAnchorPoint.Tag.Equals("UpperEnd3") ||
                _selectedAnchorPoint.Tag.Equals("UpperBorderBlack3"))
            {
                // Upper point 3 moves fold the lower side's result into _lowerChange in the same
                // way.
                var change = MidpointMovedForLowerAdjustmentAllPoints(0);

                if (_lowerChange == false)
                {
                    _lowerChange = change;
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightStart3") ||
                _selectedAnchorPoint.Tag.Equals("RightEnd3") ||
                _selectedAnchorPoint.Tag.Equals("RightBorderBlack3"))
            {
                // Right point 3 moves fold the left side's result into _leftChange.
                var change = MidpointMovedForLeftAdjustmentAllPoints(0);

                if (_leftChange == false)
                {
                    _leftChange = change;
                }
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerStart3") ||
                _selectedAnchorPoint.Tag.Equals("LowerEnd3") ||
                _selectedAnchorPoint.Tag.Equals("LowerBorderBlack3"))
            {
                // Lower point 3 moves fold the upper side's result into _upChange.
                var change = MidpointMovedForUpperAdjustmentAllPoints(0);

                if (_upChange == false)
                {
                    _upChange = change;
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("RightAdjustment_Points"))
            {
                // Dragging an adjustment point marks its own side as changed outright, whatever
                // its index and even when it was out of range above.
                _rightChange = true;
            }
            else if (_selectedAnchorPoint.Tag.Contains("LowerAdjustment_Points"))
            {
                // The lower adjustment points set _lowerChange directly.
                _lowerChange = true;
            }
            else if (_selectedAnchorPoint.Tag.Contains("LeftAdjustment_Points"))
            {
                // The left adjustment points set _leftChange directly.
                _leftChange = true;
            }
            else if (_selectedAnchorPoint.Tag.Contains("UpperAdjustment_Points"))
            {
                // The upper adjustment points set _upChange directly.
                _upChange = true;
            }
            #endregion
        }
        #endregion
    }
}
