/*
 * Handles drags of the black-border correction lines in the onsite edge-blending panel. Each
 * border handler moves one endpoint anchor along a single axis, clamps it, and shifts the matching
 * Bézier control point by the amount actually applied. Anchors are found by Tag in
 * _anchorPointList. An endpoint may not pass the innermost point of the opposite border, and
 * outside isJudg mode it also may not pass its end anchor. After the line is refreshed, the
 * midpoint anchor tagged with 3 is put back on the curve. If the endpoint shows its Bézier handle,
 * the shared _selectedBezierPoint and _selectedBezierLine are redrawn.
 * MidpointMovedForLeftAdjustmentPoint instead straightens one or two lines from a moved point to
 * fixed ends, and every method returns the shift really applied.
 */
using LorviZa.Services;
using LorviZa.ViewModels.Pages;
using Image = System.Windows.Controls.Image;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Controls;
using LorviZa.Utilities;
using System;
using System.Linq;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ON SITE のエッジブレンドパネルを提供する画面です。
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : Wpf.Ui.Controls.UiPage
    {

    #region Callback function

        /// <summary>
        /// 上部のブラック幅補正　下部遷移時の下点移動
        /// </summary>
        /// <returns>
        /// 線の移動量を返却する
        /// </returns>
        private double MidpointMovedForUpperEndBorderBlack(double variation, bool isJudg = false)
        {
            // Single throws unless exactly one anchor carries each tag. UpperEnd2 is the outer
            // limit, UpperBorderBlack2 is the moved end (Point2 of the upper line),
            // UpperBorderBlack3 is its midpoint, and the two lower-border points set the inner
            // limit.
            var pointA = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            var pointB = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();
            var pointC = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack3")).Single();
            var pointD = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();
            var pointE = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();
            var pointMax = new AnchorPoint();
            // The smaller Y of the two lower-border points is the one nearest the top, so it is
            // the farthest the upper border may come down; on equal Y pointE is taken, which has
            // the same value.
            if (pointD.Y < pointE.Y)
            {
                pointMax = pointD;
            }
            else
            {
                pointMax = pointE;
            }
            var ret = (double)0;
            // The Y before the move is kept so that the clamped, really applied shift can be
            // returned.
            var change = pointB.Y;
            pointB.Y += variation;
            // Normal mode keeps pointB between UpperEnd2 and the lower border, while isJudg mode
            // uses 0 instead of UpperEnd2. Example: Y 100, variation 30, UpperEnd2 at 50 and
            // nearest lower point at 120 gives 130, which is clamped to 120.
            if (!isJudg)
            {
                if (pointB.Y <= pointA.Y)
                {
                    pointB.Y = pointA.Y;
                }
                else if (pointB.Y >= pointMax.Y)
                {
                    pointB.Y = pointMax.Y;
                }
            }
            else
            {
                if (pointB.Y <= 0)
                {
                    pointB.Y = 0;
                }
                else if (pointB.Y >= pointMax.Y)
                {
                    pointB.Y = pointMax.Y;
                }
            }
            pointB.Move();
            // ret is the shift actually applied: 20 in the example above, not the requested 30,
            // and the control point follows this value.
            ret = pointB.Y - change;
            _bezierLineUpperBorderBlack.Point2 = new Point(pointB.X, pointB.Y);
            // The control point follows the endpoint by ret but stays within _overViewSize outside
            // the canvas. Example: height 600, _overViewSize 40, control Y 630 and ret 20 would
            // give 650, so it is set to 640.
            if (_bezierLineUpperBorderBlack.BezierPoint2.Y + ret < -1 * _overViewSize)
            {
                _bezierLineUpperBorderBlack.BezierPoint2 = new Point(_bezierLineUpperBorderBlack.BezierPoint2.X, -1 * _overViewSize);
            }
            else if (_bezierLineUpperBorderBlack.BezierPoint2.Y + ret > _canvas.Height + _overViewSize)
            {
                _bezierLineUpperBorderBlack.BezierPoint2 = new Point(_bezierLineUpperBorderBlack.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineUpperBorderBlack.BezierPoint2 = new Point(_bezierLineUpperBorderBlack.BezierPoint2.X, _bezierLineUpperBorderBlack.BezierPoint2.Y + ret);
            }
            _bezierLineUpperBorderBlack.Refresh();
            // The midpoint anchor is placed on the refreshed curve by calling GetPoint with true
            // and half the canvas width; GetPoint is evaluated twice, once for each coordinate.
            pointC.X = _bezierLineUpperBorderBlack.GetPoint(true, _canvas.Width / 2).X;
            pointC.Y = _bezierLineUpperBorderBlack.GetPoint(true, _canvas.Width / 2).Y;
            pointC.Move();
            // With the handle shown, only the shared handle's Y is copied, since this control
            // point moved vertically only, and the guide line is redrawn from the handle to
            // pointB.
            if (pointB.IsEnableBezier)
            {
                _selectedBezierPoint.Y = _bezierLineUpperBorderBlack.BezierPoint2.Y;
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = pointB.X;
                _selectedBezierLine.Y2 = pointB.Y;
                _selectedBezierPoint.Move();
            }
            return ret;
        }

        /// <summary>
        /// 右部のブラック幅補正　左部遷移時の右点移動
        /// </summary>
        /// <returns>
        /// 線の移動量を返却する
        /// </returns>
        private double MidpointMovedForRightStartBorderBlack(double variation, bool isJudg = false)
        {
            // RightEnd1 is the outer limit, RightBorderBlack1 is the moved end (Point1 of the
            // right line), RightBorderBlack3 is its midpoint, and the left-border points set the
            // inner limit.
            var pointA = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            var pointB = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();
            var pointC = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack3")).Single();
            var pointD = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();
            var pointE = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();
            var pointMax = new AnchorPoint();
            // The larger X of the two left-border points is the one nearest the right, so the
            // right border cannot cross it.
            if (pointD.X > pointE.X)
            {
                pointMax = pointD;
            }
            else
            {
                pointMax = pointE;
            }
            var ret = (double)0;
            var change = pointB.X;
            pointB.X += variation;
            // In isJudg mode the outer limit is the zoom canvas width instead of RightEnd1.
            // Example: X 500, variation -50 and left border at 480 gives 450, which is clamped to
            // 480, so ret is -20.
            if (!isJudg)
            {
                if (pointB.X <= pointMax.X)
                {
                    pointB.X = pointMax.X;
                }
                else if (pointB.X >= pointA.X)
                {
                    pointB.X = pointA.X;
                }
            }
            else
            {
                if (pointB.X <= pointMax.X)
                {
                    pointB.X = pointMax.X;
                }
                else if (pointB.X >= _zoomCanvas.Width)
                {
                    pointB.X = _zoomCanvas.Width;
                }
            }
            pointB.Move();
            ret = pointB.X - change;
            _bezierLineRightBorderBlack.Point1 = new Point(pointB.X, pointB.Y);
            // BezierPoint1 shifts horizontally by the applied ret and is kept between
            // -_overViewSize and the canvas width plus _overViewSize.
            if (_bezierLineRightBorderBlack.BezierPoint1.X + ret < -1 * _overViewSize)
            {
                _bezierLineRightBorderBlack.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineRightBorderBlack.BezierPoint1.Y);
            }
            else if (_bezierLineRightBorderBlack.BezierPoint1.X + ret > _canvas.Width + _overViewSize)
            {
                _bezierLineRightBorderBlack.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightBorderBlack.BezierPoint1.Y);
            }
            else
            {
                _bezierLineRightBorderBlack.BezierPoint1 = new Point(_bezierLineRightBorderBlack.BezierPoint1.X + ret, _bezierLineRightBorderBlack.BezierPoint1.Y);
            }
            _bezierLineRightBorderBlack.Refresh();
            // The midpoint is re-placed using false and half the canvas height; the right-end
            // method recalculates this same RightBorderBlack3 from the line's other end.
            pointC.X = _bezierLineRightBorderBlack.GetPoint(false, _canvas.Height / 2).X;
            pointC.Y = _bezierLineRightBorderBlack.GetPoint(false, _canvas.Height / 2).Y;
            pointC.Move();

            // Only the selected handle's X is updated, matching the horizontal-only move of
            // BezierPoint1.
            if (pointB.IsEnableBezier)
            {
                _selectedBezierPoint.X = _bezierLineRightBorderBlack.BezierPoint1.X;
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = pointB.X;
                _selectedBezierLine.Y2 = pointB.Y;
                _selectedBezierPoint.Move();
            }
            return ret;
        }

        /// <summary>
        /// 右部のブラック幅補正　右部遷移時の右点移動
        /// </summary>
        /// <returns>
        /// 線の移動量を返却する
        /// </returns>
        private double MidpointMovedForRightEndBorderBlack(double variation, bool isJudg = false)
        {
            // Same flow as the right-start method, but for RightBorderBlack2, the line's Point2
            // and BezierPoint2, with RightEnd2 as the outer limit.
            var pointA = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            var pointB = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();
            var pointC = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack3")).Single();
            var pointD = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();
            var pointE = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();
            var pointMax = new AnchorPoint();
            if (pointD.X > pointE.X)
            {
                pointMax = pointD;
            }
            else
            {
                pointMax = pointE;
            }

            var ret = (double)0;
            var change = pointB.X;
            pointB.X += variation;
            // The limits are the innermost left-border X and either RightEnd2 or, in isJudg mode,
            // the zoom canvas width; the inner test runs first.
            if (!isJudg)
            {
                if (pointB.X <= pointMax.X)
                {
                    pointB.X = pointMax.X;
                }
                else if (pointB.X >= pointA.X)
                {
                    pointB.X = pointA.X;
                }
            }
            else
            {
                if (pointB.X <= pointMax.X)
                {
                    pointB.X = pointMax.X;
                }
                else if (pointB.X >= _zoomCanvas.Width)
                {
                    pointB.X = _zoomCanvas.Width;
                }
            }
            pointB.Move();
            ret = pointB.X - change;
            _bezierLineRightBorderBlack.Point2 = new Point(pointB.X, pointB.Y);
            // BezierPoint2 moves by ret rather than by variation, so it stays in step with the
            // endpoint when clamping cut the move short.
            if (_bezierLineRightBorderBlack.BezierPoint2.X + ret < -1 * _overViewSize)
            {
                _bezierLineRightBorderBlack.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineRightBorderBlack.BezierPoint2.Y);
            }
            else if (_bezierLineRightBorderBlack.BezierPoint2.X + ret > _canvas.Width + _overViewSize)
            {
                _bezierLineRightBorderBlack.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightBorderBlack.BezierPoint2.Y);
            }
            else
            {
                _bezierLineRightBorderBlack.BezierPoint2 = new Point(_bezierLineRightBorderBlack.BezierPoint2.X + ret, _bezierLineRightBorderBlack.BezierPoint2.Y);
            }
            _bezierLineRightBorderBlack.Refresh();
            pointC.X = _bezierLineRightBorderBlack.GetPoint(false, _canvas.Height / 2).X;
            pointC.Y = _bezierLineRightBorderBlack.GetPoint(false, _canvas.Height / 2).Y;
            pointC.Move();
            // Only the shared handle's X changes; its Y keeps the value it already had.
            if (pointB.IsEnableBezier)
            {
                _selectedBezierPoint.X = _bezierLineRightBorderBlack.BezierPoint2.X;
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = pointB.X;
                _selectedBezierLine.Y2 = pointB.Y;
                _selectedBezierPoint.Move();
            }
            return ret;
        }

        /// <summary>
        /// 下部のブラック幅補正　上部遷移時の下点移動
        /// </summary>
        /// <returns>
        /// 線の移動量を返却する
        /// </returns>
        private double MidpointMovedForLowerStartBorderBlack(double variation, bool isJudg = false)
        {
            // LowerBorderBlack1 is the start (Point1) of the lower line, bounded outward by
            // LowerEnd1 and inward by the lower-most upper-border point; LowerBorderBlack3 is its
            // midpoint.
            var pointA = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            var pointB = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();
            var pointC = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack3")).Single();
            var pointD = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();
            var pointE = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();
            var pointMax = new AnchorPoint();
            // The larger Y of the two upper-border points is the one nearest the bottom.
            if (pointD.Y > pointE.Y)
            {
                pointMax = pointD;
            }
            else
            {
                pointMax = pointE;
            }
            var ret = (double)0;
            var change = pointB.Y;
            pointB.Y += variation;
            // In isJudg mode the outer limit becomes the zoom canvas height. Example: Y 700,
            // variation 40 and LowerEnd1 at 720 gives 740, which is clamped to 720, so ret is 20.
            if (!isJudg)
            {
                if (pointB.Y <= pointMax.Y)
                {
                    pointB.Y = pointMax.Y;
                }
                else if (pointB.Y >= pointA.Y)
                {
                    pointB.Y = pointA.Y;
                }
            }
            else
            {
                if (pointB.Y <= pointMax.Y)
                {
                    pointB.Y = pointMax.Y;
                }
                else if (pointB.Y >= _zoomCanvas.Height)
                {
                    pointB.Y = _zoomCanvas.Height;
                }
            }
            pointB.Move();
            ret = pointB.Y - change;
            _bezierLineLowerBorderBlack.Point1 = new Point(pointB.X, pointB.Y);
            // BezierPoint1 moves vertically by ret, within -_overViewSize and the canvas height
            // plus _overViewSize.
            if (_bezierLineLowerBorderBlack.BezierPoint1.Y + ret < -1 * _overViewSize)
            {
                _bezierLineLowerBorderBlack.BezierPoint1 = new Point(_bezierLineLowerBorderBlack.BezierPoint1.X, -1 * _overViewSize);
            }
            else if (_bezierLineLowerBorderBlack.BezierPoint1.Y + ret > _canvas.Height + _overViewSize)
            {
                _bezierLineLowerBorderBlack.BezierPoint1 = new Point(_bezierLineLowerBorderBlack.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerBorderBlack.BezierPoint1 = new Point(_bezierLineLowerBorderBlack.BezierPoint1.X, _bezierLineLowerBorderBlack.BezierPoint1.Y + ret);
            }
            _bezierLineLowerBorderBlack.Refresh();
            // LowerBorderBlack3 is re-placed on the curve at half the canvas width; the lower-end
            // method updates this same midpoint.
            pointC.X = _bezierLineLowerBorderBlack.GetPoint(true, _canvas.Width / 2).X;
            pointC.Y = _bezierLineLowerBorderBlack.GetPoint(true, _canvas.Width / 2).Y;
            pointC.Move();
            // Only the shared handle's Y is copied, because this control point moved vertically.
            if (pointB.IsEnableBezier)
            {
                _selectedBezierPoint.Y = _bezierLineLowerBorderBlack.BezierPoint1.Y;
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = pointB.X;
                _selectedBezierLine.Y2 = pointB.Y;
                _selectedBezierPoint.Move();
            }
            return ret;
        }

        /// <summary>
        /// 下部のブラック幅補正　下部遷移時の下点移動
        /// </summary>
        /// <returns>
        /// 線の移動量を返却する
        /// </returns>
        private double MidpointMovedForLowerEndBorderBlack(double variation, bool isJudg = false)
        {
            // Mirror of the lower-start method for LowerBorderBlack2, acting on Point2 and
            // BezierPoint2 with LowerEnd2 as the outer limit.
            var pointA = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            var pointB = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();
            var pointC = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack3")).Single();
            var pointD = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();
            var pointE = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();
            var pointMax = new AnchorPoint();
            if (pointD.Y > pointE.Y)
            {
                pointMax = pointD;
            }
            else
            {
                pointMax = pointE;
            }
            var ret = (double)0;
            var change = pointB.Y;
            pointB.Y += variation;
            if (!isJudg)
            {
                if (pointB.Y <= pointMax.Y)
                {
                    pointB.Y = pointMax.Y;
                }
                else if (pointB.Y >= pointA.Y)
                {
                    pointB.Y = pointA.Y;
                }

            }
            else
            {
                if (pointB.Y <= pointMax.Y)
                {
                    pointB.Y = pointMax.Y;
                }
                else if (pointB.Y >= _zoomCanvas.Height)
                {
                    pointB.Y = _zoomCanvas.Height;
                }

            }
            pointB.Move();

            // ret is zero when pointB already sits on a limit and variation pushes further. The
            // control point then stays where it was unless it already lay outside the allowed
            // band.
            ret = pointB.Y - change;
            _bezierLineLowerBorderBlack.Point2 = new Point(pointB.X, pointB.Y);
            if (_bezierLineLowerBorderBlack.BezierPoint2.Y + ret < -1 * _overViewSize)
            {
                _bezierLineLowerBorderBlack.BezierPoint2 = new Point(_bezierLineLowerBorderBlack.BezierPoint2.X, -1 * _overViewSize);
            }
            else if (_bezierLineLowerBorderBlack.BezierPoint2.Y + ret > _canvas.Height + _overViewSize)
            {
                _bezierLineLowerBorderBlack.BezierPoint2 = new Point(_bezierLineLowerBorderBlack.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerBorderBlack.BezierPoint2 = new Point(_bezierLineLowerBorderBlack.BezierPoint2.X, _bezierLineLowerBorderBlack.BezierPoint2.Y + ret);
            }
            _bezierLineLowerBorderBlack.Refresh();
            pointC.X = _bezierLineLowerBorderBlack.GetPoint(true, _canvas.Width / 2).X;
            pointC.Y = _bezierLineLowerBorderBlack.GetPoint(true, _canvas.Width / 2).Y;
            pointC.Move();
            // Only Y of the shared handle is refreshed from BezierPoint2, and the guide line is
            // redrawn to pointB.
            if (pointB.IsEnableBezier)
            {
                _selectedBezierPoint.Y = _bezierLineLowerBorderBlack.BezierPoint2.Y;
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = pointB.X;
                _selectedBezierLine.Y2 = pointB.Y;
                _selectedBezierPoint.Move();
            }
            return ret;
        }

        /// <summary>
        /// 左部調整ポイントの場合の右移動（左下、左上）
        /// </summary>
        /// <returns>
        /// 線の移動量を返却する
        /// </returns>
        private double MidpointMovedForLeftAdjustmentPoint(double variation, AnchorPoint borderBlack1, AnchorPoint borderBlack2, AnchorPoint judgPoint, AnchorPoint movePoint, BezierLine line1, AnchorPoint pointEnd1, BezierLine line2 = null, AnchorPoint pointEnd2 = null)
        {
            // movePoint moves horizontally between the larger X of the two border-black points
            // (borderBlack1 on a tie) and judgPoint, and the shift actually applied is returned.
            var change = movePoint.X;
            movePoint.X += variation;
            var maxX = (double)0;
            if (borderBlack1.X >= borderBlack2.X)
            {
                maxX = borderBlack1.X;
            }
            else
            {
                maxX = borderBlack2.X;
            }
            // The inner limit is tested first. Example: X 200, variation -30, maxX 190 and
            // judgPoint X 260 gives 170, which is clamped to 190, so ret is -10.
            if (movePoint.X <= maxX)
            {
                movePoint.X = maxX;
            }
            else if (movePoint.X >= judgPoint.X)
            {
                movePoint.X = judgPoint.X;
            }
            movePoint.Move();
            var ret = movePoint.X - change;
            line1.Point1 = new Point(movePoint.X, movePoint.Y);
            line1.Point2 = new Point(pointEnd1.X, pointEnd1.Y);
            // Setting each control point equal to its endpoint makes line1 straight, dropping any
            // curvature it had.
            line1.BezierPoint1 = line1.Point1;
            line1.BezierPoint2 = line1.Point2;
            line1.Refresh();
            // line2 is redrawn only when both it and pointEnd2 are given; passing just one of them
            // leaves line2 unchanged.
            if (line2 != null && pointEnd2 != null)
            {
                line2.Point1 = new Point(movePoint.X, movePoint.Y);
                line2.Point2 = new Point(pointEnd2.X, pointEnd2.Y);
                line2.BezierPoint1 = line2.Point1;
                line2.BezierPoint2 = line2.Point2;
                line2.Refresh();
            }
            return ret;
        }

    #endregion
    }
}
