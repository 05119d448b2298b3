/*
 * Dragging the blend edge of one projector frame (upper, right or lower) moves that frame's two
 * end anchors together along a single axis, clamps them to their limits, and redraws the frame's
 * Bezier curve from the result. Each method follows the same path. It looks up its anchors by tag
 * in the shared _anchorPointList and shifts the two end anchors by the requested variation. It
 * then clamps them and moves the curve's end points and control points by the distances the
 * anchors actually travelled. Next it repositions the mid-curve anchor and refreshes the selected
 * control-point handle. Each returns how far the first end anchor really moved.
 */
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.ViewModels.Pages;
using System;
using System.Diagnostics.Tracing;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Xml.Linq;
using Wpf.Ui.Controls;
using CommonEnum = LorviZa.Common.CommonEnum;
using CheckBox = System.Windows.Controls.CheckBox;
using Line = System.Windows.Shapes.Line;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorEdgeBlendingPanelOnsite.xaml 処理-場内タブ
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : UiPage
    {
        #region メソッド

        /// <summary>
        /// ドラッグ時カーブ移動計算メソッド(上枠線)
        /// </summary>
        private double MidpointMovedForUpperEnd(double variation, bool isJudg = false, bool isInit = true)
        {
            // 各アンカー取得
            AnchorPoint anchor1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            // Single throws unless each tag occurs exactly once in _anchorPointList, so every
            // upper-frame anchor and LowerEnd3 must already be registered before a drag reaches
            // this method.
            AnchorPoint anchor2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            AnchorPoint anchor3 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            AnchorPoint anchor4 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            AnchorPoint anchor5 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
            AnchorPoint anchor6 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();
            AnchorPoint anchor7 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();
            // The lower frame's mid-curve anchor serves only as the far limit in the isJudg
            // branch, so the upper edge cannot be pushed past the lower curve.
            AnchorPoint anchor8 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

            double anchorMovedY = 0;
            double bezierMovedY = 0;

            // アンカーのYgap
            double beforeYGapAnchor3 = anchor3.Y;
            // These pre-move positions serve two purposes: keeping the gap between the two end
            // anchors during clamping, and working out the real displacement afterwards.
            double beforeYGapAnchor4 = anchor4.Y;

            // 他のUi要素との連動確認
            if (isJudg)
            {
                // With isJudg the requested variation is replaced by whatever
                // UnLinkMidpointMovedChanged returns for the upper frame, so the amount actually
                // applied can differ from the caller's value.
                variation = this.UnLinkMidpointMovedChanged(CommonEnum.EdgeBlendingFrameType.UpperFrame, variation, isInit);
            }

            // アンカーを動かす
            anchor3.Y += variation;
            // Both end anchors shift by the same amount, which keeps the vertical gap between them
            // before any clamping.
            anchor4.Y += variation;

            // Free-drag clamping keeps UpperEnd1 between UpperStart1 and UpperBorderBlack1 and
            // moves UpperEnd2 by the same corrected delta. For example, with anchor3 at 50,
            // anchor4 at 60, UpperStart1 at 40 and a variation of -20, anchor3 becomes 30 and is
            // clamped to 40. Anchor4 then becomes 60 + (40 - 50) = 50, so both anchors moved by
            // -10.
            if (!isJudg)
            {
                // 相手のアンカーを超えないようにする
                if (anchor3.Y <= anchor1.Y)
                {
                    anchor3.Y = anchor1.Y;
                    anchor4.Y = beforeYGapAnchor4 + (anchor3.Y - beforeYGapAnchor3);
                }
                else if (anchor3.Y >= anchor6.Y)
                {
                    anchor3.Y = anchor6.Y;
                    anchor4.Y = beforeYGapAnchor4 + (anchor3.Y - beforeYGapAnchor3);
                }

                // The second pass limits UpperEnd2 to the range from UpperStart2 to
                // UpperBorderBlack2. It re-derives anchor3 from anchor4's delta, so the shared
                // offset wins over the first pass when both hit a limit.
                if (anchor4.Y <= anchor2.Y)
                {
                    anchor4.Y = anchor2.Y;
                    anchor3.Y = beforeYGapAnchor3 + (anchor4.Y - beforeYGapAnchor4);
                }
                else if (anchor4.Y >= anchor7.Y)
                {
                    anchor4.Y = anchor7.Y;
                    anchor3.Y = beforeYGapAnchor3 + (anchor4.Y - beforeYGapAnchor4);
                }
            }
            else
            {
                // 相手のアンカーを超えないようにする
                if (anchor3.Y <= anchor1.Y || anchor4.Y <= anchor2.Y)
                {
                    // In the linked case the gap is not kept. If either anchor passes its start
                    // anchor, both snap back onto their own start anchors, so the two deltas can
                    // differ.
                    anchor3.Y = anchor1.Y;
                    anchor4.Y = anchor2.Y;
                }
                else if (anchor3.Y >= anchor8.Y || anchor4.Y >= anchor8.Y)
                {
                    // If either anchor reaches the lower curve's mid anchor, both are set to that
                    // same Y, so the two end points coincide.
                    anchor3.Y = anchor8.Y;
                    anchor4.Y = anchor8.Y;
                }
            }
            
            // Move is called only after both clamping passes, so it sees just the final clamped
            // positions.
            anchor3.Move();
            anchor4.Move();

            // YGap算出
            anchorMovedY = anchor3.Y - beforeYGapAnchor3;
            // These deltas are measured after clamping and can be smaller than variation, or zero
            // when an anchor already sat on its limit.
            bezierMovedY = anchor4.Y - beforeYGapAnchor4;

            // ベジェラインを再描く
            // カーブを動かす
            _bezierLineUpperEnd.Point1 = new Point(anchor3.X, anchor3.Y);
            // The curve's end points are copied straight from the clamped anchors.
            _bezierLineUpperEnd.Point2 = new Point(anchor4.X, anchor4.Y);

            // Each control point follows its own anchor's delta but is held within the canvas
            // height plus _overViewSize on either side. For example, with _overViewSize 100 and a
            // height of 600, a control point at 680 moved by +30 would reach 710 and is set to
            // 700.
            if (_bezierLineUpperEnd.BezierPoint1.Y + anchorMovedY < -1 * _overViewSize)
            {
                _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, -1 * _overViewSize);
            }
            else if (_bezierLineUpperEnd.BezierPoint1.Y + anchorMovedY > _canvas.Height + _overViewSize)
            {
                _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineUpperEnd.BezierPoint1 = new Point(_bezierLineUpperEnd.BezierPoint1.X, _bezierLineUpperEnd.BezierPoint1.Y + anchorMovedY);
            }

            // The second control point uses anchor4's delta rather than anchor3's, since in the
            // isJudg branch the two anchors can move by different amounts.
            if (_bezierLineUpperEnd.BezierPoint2.Y + bezierMovedY < -1 * _overViewSize)
            {
                _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, -1 * _overViewSize);
            }
            else if (_bezierLineUpperEnd.BezierPoint2.Y + bezierMovedY > _canvas.Height + _overViewSize)
            {
                _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineUpperEnd.BezierPoint2 = new Point(_bezierLineUpperEnd.BezierPoint2.X, _bezierLineUpperEnd.BezierPoint2.Y + bezierMovedY);
            }

            // Refresh comes after both end points and both control points are updated, so the
            // curve is rebuilt from one consistent set of points.
            _bezierLineUpperEnd.Refresh();

            // 特殊アンカー再表示
            anchor5.X = _bezierLineUpperEnd.GetPoint(true, this._canvas.Width / 2.0).X;
            // The mid anchor is placed on the point the refreshed curve returns for half the
            // canvas width. GetPoint is called once for each coordinate with the same arguments.
            anchor5.Y = _bezierLineUpperEnd.GetPoint(true, this._canvas.Width / 2.0).Y;

            anchor5.Move();

            // ベジエ線の先端の表示確認
            if (this._selectedAnchorPoint.IsEnableBezier)
            {
                // When the selected anchor shows a control-point handle and is one of this frame's
                // end anchors, the handle's Y is taken from the matching clamped control point, so
                // the handle stays on the curve's control point.
                if (this._selectedAnchorPoint.Tag.Equals("UpperEnd1"))
                {
                    this._selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint1.Y;
                }
                else if (this._selectedAnchorPoint.Tag.Equals("UpperEnd2"))
                {
                    this._selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint2.Y;
                }

                // The guide line runs from the handle to the selected anchor, which makes it
                // follow both the anchor and its control point after the move.
                this._selectedBezierLine.X1 = this._selectedBezierPoint.X;
                this._selectedBezierLine.Y1 = this._selectedBezierPoint.Y;
                this._selectedBezierLine.X2 = this._selectedAnchorPoint.X;
                this._selectedBezierLine.Y2 = this._selectedAnchorPoint.Y;

                this._selectedBezierPoint.Move();
            }

            // Callers receive anchor3's clamped displacement, not the requested variation.
            return anchorMovedY;
        }

        /// <summary>
        /// ドラッグ時カーブ移動計算メソッド(右枠線)
        /// </summary>
        private double MidpointMovedForRightEnd(double variation, bool isJudg = false, bool isInit = true)
        {
            // 各アンカー取得
            AnchorPoint anchor1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            // Single requires each right-frame tag and LeftEnd3 to be present exactly once in
            // _anchorPointList.
            AnchorPoint anchor2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            AnchorPoint anchor3 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            AnchorPoint anchor4 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            AnchorPoint anchor5 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
            // The left frame's mid anchor is used only as the inner limit in the isJudg branch.
            AnchorPoint anchor6 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
            AnchorPoint anchor7 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();
            AnchorPoint anchor8 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();

            double anchorMovedX = 0;
            double bezierMovedX = 0;

            // アンカーのYgap
            double beforeYGapAnchor3 = anchor3.X;
            // Despite their names, these hold the X coordinates before the move, because the right
            // edge is dragged horizontally.
            double beforeYGapAnchor4 = anchor4.X;

            // 他のUi要素との連動確認
            if (isJudg)
            {
                // As for the upper frame, linked moves take their variation from
                // UnLinkMidpointMovedChanged, here with the right-frame type.
                variation = this.UnLinkMidpointMovedChanged(CommonEnum.EdgeBlendingFrameType.RightFrame, variation, isInit);
            }

            // アンカーを動かす
            anchor3.X += variation;
            anchor4.X += variation;

            // On the right frame the start anchors have the larger X. RightEnd1 is therefore kept
            // between RightBorderBlack1 and RightStart1, and RightEnd2 between RightBorderBlack2
            // and RightStart2, with the partner shifted by the same corrected delta each time.
            if (!isJudg)
            {
                // 相手のアンカーを超えないようにする
                if (anchor3.X <= anchor7.X)
                {
                    anchor3.X = anchor7.X;
                    anchor4.X = beforeYGapAnchor4 + (anchor3.X - beforeYGapAnchor3);
                }
                else if (anchor3.X >= anchor1.X)
                {
                    anchor3.X = anchor1.X;
                    anchor4.X = beforeYGapAnchor4 + (anchor3.X - beforeYGapAnchor3);
                }

                if (anchor4.X <= anchor8.X)
                {
                    anchor4.X = anchor8.X;
                    anchor3.X = beforeYGapAnchor3 + (anchor4.X - beforeYGapAnchor4);
                }
                else if (anchor4.X >= anchor2.X)
                {
                    anchor4.X = anchor2.X;
                    anchor3.X = beforeYGapAnchor3 + (anchor4.X - beforeYGapAnchor4);
                }
            }
            else
            {
                // 相手のアンカーを超えないようにする
                if (anchor3.X >= anchor1.X || anchor4.X >= anchor2.X)
                {
                    // Moving right past either start anchor snaps both end anchors back onto their
                    // own start anchors.
                    anchor3.X = anchor1.X;
                    anchor4.X = anchor2.X;
                }
                else if (anchor3.X <= anchor6.X || anchor4.X <= anchor6.X)
                {
                    // Moving left to or past the left frame's mid anchor places both end anchors
                    // at that X.
                    anchor3.X = anchor6.X;
                    anchor4.X = anchor6.X;
                }
            }
            
            anchor3.Move();
            anchor4.Move();

            // YGap算出
            anchorMovedX = anchor3.X - beforeYGapAnchor3;
            // These are horizontal deltas after clamping, and they drive the shift of the two
            // control points.
            bezierMovedX = anchor4.X - beforeYGapAnchor4;

            // ベジェラインを再描く
            // カーブを動かす
            _bezierLineRightEnd.Point1 = new Point(anchor3.X, anchor3.Y);
            _bezierLineRightEnd.Point2 = new Point(anchor4.X, anchor4.Y);

            // Control points may move past the canvas width by up to _overViewSize on either side.
            // Only their X changes; their Y is kept.
            if (_bezierLineRightEnd.BezierPoint1.X + anchorMovedX < -1 * _overViewSize)
            {
                _bezierLineRightEnd.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
            }
            else if (_bezierLineRightEnd.BezierPoint1.X + anchorMovedX > _canvas.Width + _overViewSize)
            {
                _bezierLineRightEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
            }
            else
            {
                _bezierLineRightEnd.BezierPoint1 = new Point(_bezierLineRightEnd.BezierPoint1.X + anchorMovedX, _bezierLineRightEnd.BezierPoint1.Y);
            }

            if (_bezierLineRightEnd.BezierPoint2.X + bezierMovedX < -1 * _overViewSize)
            {
                _bezierLineRightEnd.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
            }
            else if (_bezierLineRightEnd.BezierPoint2.X + bezierMovedX > _canvas.Width + _overViewSize)
            {
                _bezierLineRightEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
            }
            else
            {
                _bezierLineRightEnd.BezierPoint2 = new Point(_bezierLineRightEnd.BezierPoint2.X + bezierMovedX, _bezierLineRightEnd.BezierPoint2.Y);
            }

            _bezierLineRightEnd.Refresh();

            // 特殊アンカー再表示
            anchor5.X = _bezierLineRightEnd.GetPoint(false, this._canvas.Height / 2.0).X;
            // The right frame's mid anchor uses GetPoint with false and half the canvas height,
            // unlike the horizontal frames, which pass true and half the width.
            anchor5.Y = _bezierLineRightEnd.GetPoint(false, this._canvas.Height / 2.0).Y;

            anchor5.Move();

            // ベジエ線の先端の表示確認
            if (this._selectedAnchorPoint.IsEnableBezier)
            {
                // Only the handle's X is updated here, matching the horizontal-only movement of
                // the right frame's control points.
                if (this._selectedAnchorPoint.Tag.Equals("RightEnd1"))
                {
                    this._selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint1.X;
                }
                else if (this._selectedAnchorPoint.Tag.Equals("RightEnd2"))
                {
                    this._selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint2.X;
                }

                this._selectedBezierLine.X1 = this._selectedBezierPoint.X;
                this._selectedBezierLine.Y1 = this._selectedBezierPoint.Y;
                this._selectedBezierLine.X2 = this._selectedAnchorPoint.X;
                this._selectedBezierLine.Y2 = this._selectedAnchorPoint.Y;

                this._selectedBezierPoint.Move();
            }

            // The value returned is RightEnd1's clamped horizontal displacement.
            return anchorMovedX;
        }

        /// <summary>
        /// ドラッグ時カーブ移動計算メソッド(下枠線)
        /// </summary>
        private double MidpointMovedForLowerEnd(double variation, bool isJudg = false, bool isInit = true)
        {
            // 各アンカー取得
            AnchorPoint anchor1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            // Each lower-frame tag and UpperEnd3 must occur exactly once in _anchorPointList, or
            // Single throws.
            AnchorPoint anchor2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            AnchorPoint anchor3 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            AnchorPoint anchor4 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            AnchorPoint anchor5 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
            // The upper frame's mid anchor is used only as the upper limit in the isJudg branch.
            AnchorPoint anchor6 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
            AnchorPoint anchor7 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();
            AnchorPoint anchor8 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();

            double anchorMovedY = 0;
            double bezierMovedY = 0;

            // アンカーのYgap
            double beforeYGapAnchor3 = anchor3.Y;
            double beforeYGapAnchor4 = anchor4.Y;

            // 他のUi要素との連動確認
            if (isJudg)
            {
                variation = this.UnLinkMidpointMovedChanged(CommonEnum.EdgeBlendingFrameType.LowerFrame, variation, isInit);
            }

            // アンカーを動かす
            anchor3.Y += variation;
            anchor4.Y += variation;

            // On the lower frame the start anchors have the larger Y. LowerEnd1 is kept between
            // LowerBorderBlack1 and LowerStart1, and LowerEnd2 between LowerBorderBlack2 and
            // LowerStart2, keeping the gap as in the upper-frame method.
            if (!isJudg)
            {
                // 相手のアンカーを超えないようにする
                if (anchor3.Y <= anchor7.Y)
                {
                    anchor3.Y = anchor7.Y;
                    anchor4.Y = beforeYGapAnchor4 + (anchor3.Y - beforeYGapAnchor3);
                }
                else if (anchor3.Y >= anchor1.Y)
                {
                    anchor3.Y = anchor1.Y;
                    anchor4.Y = beforeYGapAnchor4 + (anchor3.Y - beforeYGapAnchor3);
                }

                if (anchor4.Y <= anchor8.Y)
                {
                    anchor4.Y = anchor8.Y;
                    anchor3.Y = beforeYGapAnchor3 + (anchor4.Y - beforeYGapAnchor4);
                }
                else if (anchor4.Y >= anchor2.Y)
                {
                    anchor4.Y = anchor2.Y;
                    anchor3.Y = beforeYGapAnchor3 + (anchor4.Y - beforeYGapAnchor4);
                }
            }
            else
            {
                // 相手のアンカーを超えないようにする
                if (anchor3.Y >= anchor1.Y || anchor4.Y >= anchor2.Y)
                {
                    // Pushing down past either start anchor snaps each end anchor back onto its
                    // own start anchor.
                    anchor3.Y = anchor1.Y;
                    anchor4.Y = anchor2.Y;
                }
                else if (anchor3.Y <= anchor6.Y || anchor4.Y <= anchor6.Y)
                {
                    // Pushing up to or past the upper curve's mid anchor puts both end anchors at
                    // its Y.
                    anchor3.Y = anchor6.Y;
                    anchor4.Y = anchor6.Y;
                }
            }
            
            anchor3.Move();
            anchor4.Move();

            // YGap算出
            anchorMovedY = anchor3.Y - beforeYGapAnchor3;
            // The deltas are taken after clamping, so BezierPoint1 follows LowerEnd1's actual move
            // and BezierPoint2 follows LowerEnd2's.
            bezierMovedY = anchor4.Y - beforeYGapAnchor4;

            // ベジェラインを再描く
            // カーブを動かす
            _bezierLineLowerEnd.Point1 = new Point(anchor3.X, anchor3.Y);
            _bezierLineLowerEnd.Point2 = new Point(anchor4.X, anchor4.Y);

            // The control points use the same vertical bounds as the upper frame: from
            // -_overViewSize to the canvas height plus _overViewSize.
            if (_bezierLineLowerEnd.BezierPoint1.Y + anchorMovedY < -1 * _overViewSize)
            {
                _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, -1 * _overViewSize);
            }
            else if (_bezierLineLowerEnd.BezierPoint1.Y + anchorMovedY > _canvas.Height + _overViewSize)
            {
                _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerEnd.BezierPoint1 = new Point(_bezierLineLowerEnd.BezierPoint1.X, _bezierLineLowerEnd.BezierPoint1.Y + anchorMovedY);
            }

            if (_bezierLineLowerEnd.BezierPoint2.Y + bezierMovedY < -1 * _overViewSize)
            {
                _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, -1 * _overViewSize);
            }
            else if (_bezierLineLowerEnd.BezierPoint2.Y + bezierMovedY > _canvas.Height + _overViewSize)
            {
                _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerEnd.BezierPoint2 = new Point(_bezierLineLowerEnd.BezierPoint2.X, _bezierLineLowerEnd.BezierPoint2.Y + bezierMovedY);
            }
            
            _bezierLineLowerEnd.Refresh();

            // 特殊アンカー再表示
            anchor5.X = _bezierLineLowerEnd.GetPoint(true, this._canvas.Width / 2.0).X;
            // The mid anchor is recomputed from the refreshed curve at half the canvas width, the
            // same way as for the upper frame.
            anchor5.Y = _bezierLineLowerEnd.GetPoint(true, this._canvas.Width / 2.0).Y;

            anchor5.Move();

            // ベジエ線の先端の表示確認
            if (this._selectedAnchorPoint.IsEnableBezier)
            {
                // The handle's Y follows the control point that belongs to the selected
                // lower-frame end anchor.
                if (this._selectedAnchorPoint.Tag.Equals("LowerEnd1"))
                {
                    this._selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint1.Y;
                }
                else if (this._selectedAnchorPoint.Tag.Equals("LowerEnd2"))
                {
                    this._selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint2.Y;
                }

                this._selectedBezierLine.X1 = this._selectedBezierPoint.X;
                this._selectedBezierLine.Y1 = this._selectedBezierPoint.Y;
                this._selectedBezierLine.X2 = this._selectedAnchorPoint.X;
                this._selectedBezierLine.Y2 = this._selectedAnchorPoint.Y;

                this._selectedBezierPoint.Move();
            }

            // The value returned is LowerEnd1's clamped vertical displacement, which is 0 when it
            // was already on its limit.
            return anchorMovedY;
        }

        #endregion
    }
}
