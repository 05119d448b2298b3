/*
 * Moves the far ("end") edge of one of four edge-blending bands on `_canvas`, then asks
 * `SetEdgeBlendingPos` to apply the new layout. `MidpointMoved` picks a band from `location` and
 * calls a per-edge handler. Each handler shifts the band's two end anchors by the requested
 * distance and clamps them between the band's start anchors and the canvas edge. It then shifts
 * the matching Bezier handles by the distance actually applied, rebuilds the curve and re-centres
 * the third end anchor on it. All handlers share `_anchorPointList`, `_canvas`, `_overViewSize`
 * and the selected-anchor, selected-handle and selected-line fields.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Controls;
using Wpf.Ui.Common.Interfaces;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimEdgeBlendingPanel : UiPage
    {
        /// <summary>
        /// Handles the left band, whose end anchors move along X only and must stay between their
        /// start anchors and the canvas right edge (`_canvas.Width`).
        /// </summary>
        private void MidpointMovedForLeftEnd(double variation)
        {
            // `Single()` throws unless exactly one anchor in `_anchorPointList` carries each tag,
            // so all five tagged anchors must exist before this runs.
            AnchorPoint start1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            AnchorPoint start2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            AnchorPoint end1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            AnchorPoint end2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            AnchorPoint ctrl = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();

            // These hold the distance each end anchor actually moved after clamping, not the
            // requested `variation`.
            double blend1Variation = 0;
            double blend2Variation = 0;

            // These values are saved before the move so the applied shift can be measured after
            // clamping.
            double originalEnd1_X = end1.X;
            double originalEnd2_X = end2.X;

            // ライン調整
            // 端点１が動く
            end1.X += variation;
            // Example: `start1.X`=100, `end1.X`=150, `variation`=-70 gives 80, which is clamped up
            // to 100, so the anchor moves by only -50.
            if (end1.X <= start1.X)
            {
                // スタート地点より左に行くべからず！
                end1.X = start1.X;
            }
            else if (end1.X >= _canvas.Width)
            {
                // Overviewの右端を越えるべからず！
                end1.X = _canvas.Width;
            }
            end1.Move();
            // In the example above this gives -50. The Bezier handle below is moved by this
            // amount, so it keeps its offset from the anchor even when clamping stops the anchor
            // short.
            blend1Variation = end1.X - originalEnd1_X;

            // 端点2が動く
            end2.X += variation;
            if (end2.X <= start2.X)
            {
                // スタート地点より左に行くべからず！
                end2.X = start2.X;
            }
            else if (end2.X >= _canvas.Width )
            {
                // Overviewの右端を越えるべからず！
                end2.X = _canvas.Width;
            }
            end2.Move();
            blend2Variation = end2.X - originalEnd2_X;

            // 曲線リストを新規に作り直す
            _bezierLineLeftEnd.Point1 = new Point(end1.X, end1.Y);
            // The curve endpoints are updated from the clamped anchors before the handles are
            // shifted, so `Refresh` builds the curve from consistent points.
            _bezierLineLeftEnd.Point2 = new Point(end2.X, end2.Y);

            // ベジェ曲線
            // ベジェ曲線点１が動く
            if (_bezierLineLeftEnd.BezierPoint1.X + blend1Variation < -1d * _overViewSize)
            {
                // Overviewの左端を越えるべからず！
                _bezierLineLeftEnd.BezierPoint1 = new Point(-1d * _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
            }
            else if (_bezierLineLeftEnd.BezierPoint1.X + blend1Variation > _canvas.Width + _overViewSize)
            {
                // Overviewの右端を越えるべからず！
                _bezierLineLeftEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
            }
            else
            {
                // The handle moves only along X by the applied shift. The allowed range is the
                // canvas widened by `_overViewSize` on both sides, from -`_overViewSize` to
                // `Width`+`_overViewSize`. Once a handle hits a limit, it stays exactly on that
                // limit.
                _bezierLineLeftEnd.BezierPoint1 = new Point(_bezierLineLeftEnd.BezierPoint1.X + blend1Variation, _bezierLineLeftEnd.BezierPoint1.Y);
            }

            // ベジェ曲線点２が動く
            if (_bezierLineLeftEnd.BezierPoint2.X + blend2Variation < -1d * _overViewSize)
            {
                // Overviewの左端を越えるべからず！
                _bezierLineLeftEnd.BezierPoint2 = new Point(-1d * _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
            }
            else if (_bezierLineLeftEnd.BezierPoint2.X + blend2Variation > _canvas.Width + _overViewSize)
            {
                // Overviewの右端を越えるべからず！
                _bezierLineLeftEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
            }
            else
            {
                // The second handle follows `end2`'s own applied shift, which can differ from
                // `end1`'s when only one anchor was clamped.
                _bezierLineLeftEnd.BezierPoint2 = new Point(_bezierLineLeftEnd.BezierPoint2.X + blend2Variation, _bezierLineLeftEnd.BezierPoint2.Y);
            }

            // 曲線のリストを作る
            _bezierLineLeftEnd.Refresh();

            // コントロールポイントも動かす
            ctrl.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
            // `GetPoint` is called after `Refresh` so the third anchor is placed on the rebuilt
            // curve. The query uses half the canvas height with `false`, which is the form used by
            // the left and right bands.
            ctrl.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
            // `Move()` is called after both coordinates are set, as for the end anchors above, so
            // the anchor's position is applied once with its final values.
            ctrl.Move();

            // 曲線点の収容限界距離制御
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // Only the handle of the selected anchor is synced, and only if that anchor is
                // `end1` or `end2` of this band. For any other selected anchor, the X value is
                // left alone.
                if (_selectedAnchorPoint.Tag.Equals("LeftEnd1"))
                {
                    // Only X is copied, because left-band handles move along X alone.
                    _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint1.X;
                }
                else if (_selectedAnchorPoint.Tag.Equals("LeftEnd2"))
                {

                    _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint2.X;
                }
                // The connector line is redrawn from the handle to the selected anchor whenever
                // that anchor has Bezier enabled, even if its handle was not changed above.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                // `Move()` runs after the connector is updated, so the handle and its line show
                // the same position.
                _selectedBezierPoint.Move();
            }
        }

        /// <summary>
        /// Handles the upper band. It mirrors the left handler on the Y axis, so the end anchors
        /// must stay between their start anchors and the canvas bottom (`_canvas.Height`).
        /// </summary>
        private void MidpointMovedForUpperEnd(double variation)
        {
            // As in the left handler, each of these tags must match exactly one anchor, or
            // `Single()` throws.
            AnchorPoint start1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            AnchorPoint start2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            AnchorPoint end1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            AnchorPoint end2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            AnchorPoint ctrl = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();

            double blend1Variation = 0;
            double blend2Variation = 0;

            // The Y values are saved before the move so the clamped shift can be measured.
            double originalEnd1_Y = end1.Y;
            double originalEnd2_Y = end2.Y;

            // ライン調整
            // 端点１が動く
            end1.Y += variation;
            // Example: `start1.Y`=40, `end1.Y`=60, `variation`=-30 gives 30, which is clamped to
            // 40, so the applied shift is -20.
            if (end1.Y <= start1.Y)
            {
                // スタート地点より上に行くべからず！
                end1.Y = start1.Y;
            }
            else if (end1.Y >= _canvas.Height)
            {
                // Overviewの下端を越えるべからず！
                end1.Y = _canvas.Height;
            }
            end1.Move();
            // This is the applied Y shift that the first Bezier handle receives below.
            blend1Variation = end1.Y - originalEnd1_Y;

            // 端点2が動く
            end2.Y += variation;
            if (end2.Y <= start2.Y)
            {
                // スタート地点より上に行くべからず！
                end2.Y = start2.Y;
            }
            else if (end2.Y >= _canvas.Height )
            {
                // Overviewの下端を越えるべからず！
                end2.Y = _canvas.Height;
            }
            end2.Move();
            blend2Variation = end2.Y - originalEnd2_Y;

            // 曲線リストを新規に作り直す
            _bezierLineUpperEnd.Point1 = new Point(end1.X, end1.Y);
            // Only the curve endpoints change here. The handles are adjusted next, before the
            // curve is rebuilt.
            _bezierLineUpperEnd.Point2 = new Point(end2.X, end2.Y);

            // ベジェ曲線
            // ベジェ曲線点１が動く
            if (_bezierLineUpperEnd.BezierPoint1.Y + blend1Variation < -1d * _overViewSize)
            {
                // Overviewの上端を越えるべからず！
                _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, - 1d * _overViewSize);
            }
            else if (_bezierLineUpperEnd.BezierPoint1.Y + blend1Variation > _canvas.Height + _overViewSize)
            {
                // Overviewの下端を越えるべからず！
                _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                // The handle moves only along Y, kept within -`_overViewSize` to
                // `Height`+`_overViewSize`.
                _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, _bezierLineUpperEnd.BezierPoint1.Y + blend1Variation);
            }

            // ベジェ曲線点２が動く
            if (_bezierLineUpperEnd.BezierPoint2.Y + blend2Variation < -1d * _overViewSize)
            {
                // Overviewの上端を越えるべからず！
                _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, - _overViewSize);
            }
            else if (_bezierLineUpperEnd.BezierPoint2.Y + blend2Variation > _canvas.Height + _overViewSize)
            {
                // Overviewの下端を越えるべからず！
                _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                // The second handle uses `end2`'s own clamped shift, and both of its limits are
                // the same as for the first handle.
                _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, _bezierLineUpperEnd.BezierPoint2.Y + blend2Variation);
            }

            // 曲線のリストを作る
            _bezierLineUpperEnd.Refresh();

            // コントロールポイントも動かす
            ctrl.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
            // For the horizontal bands, the curve is queried at half the canvas width with `true`.
            ctrl.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
            ctrl.Move();

            // 曲線点の収容限界距離制御
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // Only the handle of the upper band's `end1` or `end2` is synced, and only its Y
                // value.
                if (_selectedAnchorPoint.Tag.Equals("UpperEnd1"))
                {
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint1.Y;
                }
                else if (_selectedAnchorPoint.Tag.Equals("UpperEnd2"))
                {

                    _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint2.Y;
                }
                // The connector line from the handle to the selected anchor is rebuilt the same
                // way as in the left handler.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }

        /// <summary>
        /// Handles the right band. Its end anchors lie left of their start anchors, so X is clamped
        /// between 0 and `start.X`.
        /// </summary>
        private void MidpointMovedForRightEnd(double variation)
        {
            AnchorPoint start1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            AnchorPoint start2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            AnchorPoint end1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            AnchorPoint end2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            AnchorPoint ctrl = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();

            double blend1Variation = 0;
            double blend2Variation = 0;

            double originalEnd1_X = end1.X;
            double originalEnd2_X = end2.X;

            // ライン調整
            // 端点１が動く
            end1.X += variation;
            // The lower limit is 0 rather than a start anchor. Example: `start1.X`=700,
            // `end1.X`=650, `variation`=+80 gives 730, which is clamped to 700, so the applied
            // shift is +50.
            if (end1.X <= 0)
            {
                // 左端越え限界
                end1.X = 0;
            }
            else if (end1.X >= start1.X)
            {
                // スタート地点より右に行くべからず！
                end1.X = start1.X;
            }
            end1.Move();
            // This is the clamped X shift that the first handle receives, in the same way as for
            // the left band.
            blend1Variation = end1.X - originalEnd1_X;

            // 端点2が動く
            end2.X += variation;
            if (end2.X <= 0 )
            {
                // 左端越え限界
                end2.X = 0;
            }
            else if (end2.X >= start2.X)
            {
                // スタート地点より右に行くべからず！
                end2.X = start2.X;
            }
            end2.Move();
            // `end2` is clamped on its own against `start2`, so the two shifts can differ.
            blend2Variation = end2.X - originalEnd2_X;

            // 曲線リストを新規に作り直す
            _bezierLineRightEnd.Point1 = new Point(end1.X, end1.Y);
            _bezierLineRightEnd.Point2 = new Point(end2.X, end2.Y);

            // ベジェ曲線
            // ベジェ曲線点１が動く
            if (_bezierLineRightEnd.BezierPoint1.X + blend1Variation < -1d * _overViewSize)
            {
                // Overviewの左端を越えるべからず！
                _bezierLineRightEnd.BezierPoint1 = new Point(-1d * _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
            }
            else if (_bezierLineRightEnd.BezierPoint1.X + blend1Variation > _canvas.Width + _overViewSize)
            {
                // Overviewの右端を越えるべからず！
                _bezierLineRightEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
            }
            else
            {
                // The handle keeps its offset from `end1`, within the same widened horizontal
                // range used for the left band.
                _bezierLineRightEnd.BezierPoint1 = new Point(_bezierLineRightEnd.BezierPoint1.X + blend1Variation, _bezierLineRightEnd.BezierPoint1.Y);
            }

            // ベジェ曲線点２が動く
            if (_bezierLineRightEnd.BezierPoint2.X + blend2Variation < -1d * _overViewSize)
            {
                // Overviewの左端を越えるべからず！
                _bezierLineRightEnd.BezierPoint2 = new Point(-1d * _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
            }
            else if (_bezierLineRightEnd.BezierPoint2.X + blend2Variation > _canvas.Width + _overViewSize)
            {
                // Overviewの右端を越えるべからず！
                _bezierLineRightEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
            }
            else
            {
                _bezierLineRightEnd.BezierPoint2 = new Point(_bezierLineRightEnd.BezierPoint2.X + blend2Variation, _bezierLineRightEnd.BezierPoint2.Y);
            }

            // 曲線のリストを作る
            _bezierLineRightEnd.Refresh();

            // コントロールポイントも動かす
            ctrl.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
            // This is the same midpoint query as the left band, at half the canvas height with
            // `false`.
            ctrl.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
            ctrl.Move();

            // 曲線点の収容限界距離制御
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // The handle is synced only when the selected anchor is this band's `RightEnd1` or
                // `RightEnd2`.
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

        /// <summary>
        /// Handles the lower band. Its end anchors lie above their start anchors, so Y is clamped
        /// between 0 and `start.Y`.
        /// </summary>
        private void MidpointMovedForLowerEnd(double variation)
        {
            AnchorPoint start1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            AnchorPoint start2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            AnchorPoint end1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            AnchorPoint end2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            AnchorPoint ctrl = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

            double blend1Variation = 0;
            double blend2Variation = 0;

            double originalEnd1_Y = end1.Y;
            double originalEnd2_Y = end2.Y;

            // ライン調整
            // 端点１が動く
            end1.Y += variation;
            // Example: `start1.Y`=500, `end1.Y`=20, `variation`=-50 gives -30, which is clamped to
            // 0, so the applied shift is -20.
            if (end1.Y <= 0)
            {
                // 上端越え限界
                end1.Y = 0;
            }
            else if (end1.Y >= start1.Y)
            {
                // スタート地点より下に行くべからず！
                end1.Y = start1.Y;
            }
            end1.Move();
            blend1Variation = end1.Y - originalEnd1_Y;

            // 端点2が動く
            end2.Y += variation;
            if (end2.Y <= 0 )
            {
                // 上端越え限界
                end2.Y = 0;
            }
            else if (end2.Y >= start2.Y)
            {
                // スタート地点より下に行くべからず！
                end2.Y = start2.Y;
            }
            end2.Move();
            // The applied shift for `end2` is measured separately from `end1`'s.
            blend2Variation = end2.Y - originalEnd2_Y;

            // 曲線リストを新規に作り直す
            _bezierLineLowerEnd.Point1 = new Point(end1.X, end1.Y);
            _bezierLineLowerEnd.Point2 = new Point(end2.X, end2.Y);

            // ベジェ曲線
            // ベジェ曲線点１が動く
            if (_bezierLineLowerEnd.BezierPoint1.Y + blend1Variation < -1d * _overViewSize)
            {
                // Overviewの上端を越えるべからず！
                _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, -1d * _overViewSize);
            }
            else if (_bezierLineLowerEnd.BezierPoint1.Y + blend1Variation > _canvas.Height + _overViewSize)
            {
                // Overviewの下端を越えるべからず！
                _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                // The handle moves along Y by the applied shift, within -`_overViewSize` to
                // `Height`+`_overViewSize`.
                _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, _bezierLineLowerEnd.BezierPoint1.Y + blend1Variation);
            }

            // ベジェ曲線点２が動く
            if (_bezierLineLowerEnd.BezierPoint2.Y + blend2Variation < -1d * _overViewSize)
            {
                // Overviewの上端を越えるべからず！
                _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, -1d * _overViewSize);
            }
            else if (_bezierLineLowerEnd.BezierPoint2.Y + blend2Variation > _canvas.Height + _overViewSize)
            {
                // Overviewの下端を越えるべからず！
                _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, _bezierLineLowerEnd.BezierPoint2.Y + blend2Variation);
            }

            // 曲線のリストを作る
            _bezierLineLowerEnd.Refresh();

            // コントロールポイントも動かす
            ctrl.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
            // As for the upper band, the curve is queried at half the canvas width with `true`.
            ctrl.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
            ctrl.Move();

            // 曲線点の収容限界距離制御
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                if (_selectedAnchorPoint.Tag.Equals("LowerEnd1"))
                {
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint1.Y;
                }
                else if (_selectedAnchorPoint.Tag.Equals("LowerEnd2"))
                {
                    // Only Y is copied, because lower-band handles move vertically alone.
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint2.Y;
                }
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }
        }

        /// <summary>
        /// Entry point for moving a band edge. Even `location` values 0, 2, 4 and 6 select the
        /// start edges of the left, upper, right and lower bands. Odd values 1, 3, 5 and 7 select
        /// the matching end edges.
        /// </summary>
        public void MidpointMoved(int location, int variation)
        {
            // `variation` arrives as an `int` and is widened to `double` for the handlers.
            double blendEdge = 0;

            // Any `location` outside 0–7 moves nothing, but `SetEdgeBlendingPos` still runs.
            switch (location)
            {
                case 0:
                    blendEdge = variation;
                    MidpointMovedForLeftStart(blendEdge);
                    break;
                case 1:
                    blendEdge = variation;
                    MidpointMovedForLeftEnd(blendEdge);
                    break;
                case 2:
                    blendEdge = variation;
                    MidpointMovedForUpperStart(blendEdge);
                    break;
                case 3:
                    blendEdge = variation;
                    MidpointMovedForUpperEnd(blendEdge);
                    break;
                case 4:
                    // The sign is flipped for the right and lower bands (4–7). For example,
                    // `variation`=10 at `location` 5 shifts the right band's end X by -10.
                    blendEdge = -1 * variation;
                    MidpointMovedForRightStart(blendEdge);
                    break;
                case 5:
                    blendEdge = -1 * variation;
                    MidpointMovedForRightEnd(blendEdge);
                    break;
                case 6:
                    blendEdge = -1 * variation;
                    MidpointMovedForLowerStart(blendEdge);
                    break;
                case 7:
                    blendEdge = -1 * variation;
                    MidpointMovedForLowerEnd(blendEdge);
                    break;
                // An unknown `location` is ignored silently, without raising an error.
                default:
                    break;
            }
            // This runs after the selected handler has finished, so it sees the final, clamped
            // anchor and curve positions.
            SetEdgeBlendingPos();
        }
    }
}
