/*
 * Shows or hides the anchor points and Bezier outlines of one edge-blending side, turns anchor
 * coordinates into per-side start and end distances, and moves the left start curve when its outer
 * anchors are dragged. Anchors are always found by their Tag string in _anchorPointList, so the
 * side, role and index of an anchor live only in tags such as "LeftStart1" or "LowerEnd3".
 * SetEdgeBlendingPos copies the index-3 anchors into both _viewModel and _ebAdjustData. The drag
 * handler changes anchors, curve points, the middle anchor and the selected Bezier handle in that
 * order, each step reading values the step before it wrote.
 */
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.ViewModels.FMP;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using Wpf.Ui;
using log4net;
using System.Windows.Threading;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpEdgeBlendingPanel : UiPage
    {
        // <summary>
        // エッジブレンディング領域の表示／非表示を切り替える
        // </summary>
        // <param name="location">対象の領域の位置[ 0: 左，1: 上，2:右，3:下 ]</param>
        // <param name="enableFlg">[ true: 表示する, false: 非表示にする ]</param>
        public void SetEdgeBlendingAreaEnable(int location, bool enableFlg)
        {
            // Only 0 to 3 select a side; any other value reaches default and changes nothing.
            switch (location)
            {
                case 0:
                    {
                        // Single() throws unless exactly one anchor has the tag, and o.Tag.Equals
                        // needs every anchor in the list to have a non-null Tag, so all six tags
                        // of the side must exist before this is called.
                        AnchorPoint unityEbL1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                        AnchorPoint unityEbL2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                        AnchorPoint unityEbL3 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                        AnchorPoint unityEbL4 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                        AnchorPoint unityEbL5 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                        AnchorPoint unityEbL6 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();

                        // Each side has six anchors (Start1-3 and End1-3) and two curves (Start
                        // and End), and they are all switched together so a side is never half
                        // shown.
                        if (enableFlg)
                        {
                            unityEbL1.IsVisibility = true;
                            unityEbL2.IsVisibility = true;
                            unityEbL3.IsVisibility = true;
                            unityEbL4.IsVisibility = true;
                            unityEbL5.IsVisibility = true;
                            unityEbL6.IsVisibility = true;

                            // The two Bezier lines are WPF elements, so they take a Visibility
                            // value, while the anchors take the bool IsVisibility.
                            _bezierLineLeftStart.Visibility = Visibility.Visible;
                            _bezierLineLeftEnd.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            unityEbL1.IsVisibility = false;
                            unityEbL2.IsVisibility = false;
                            unityEbL3.IsVisibility = false;
                            unityEbL4.IsVisibility = false;
                            unityEbL5.IsVisibility = false;
                            unityEbL6.IsVisibility = false;

                            // Hidden is used rather than Collapsed, so the lines keep their layout
                            // but are not drawn.
                            _bezierLineLeftStart.Visibility = Visibility.Hidden;
                            _bezierLineLeftEnd.Visibility = Visibility.Hidden;

                            // 非表示にしたので非アクティブにする
                            if (_selectedAnchorPoint.Tag != null)
                            {
                                // Contains is a substring test, so any selected anchor of this
                                // side, such as "LeftStart1" or "LeftEnd3", makes
                                // SetBezierLineVisibility(false) run; a selection on another side
                                // is left active.
                                if (_selectedAnchorPoint.Tag.Contains("Left"))
                                {
                                    SetBezierLineVisibility(false);
                                }
                            }
                        }
                    }
                    break;
                // Same steps as the left side, using the "Upper" tags and the upper Bezier lines.
                case 1:
                    {
                        AnchorPoint unityEbU1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                        AnchorPoint unityEbU2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                        AnchorPoint unityEbU3 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                        AnchorPoint unityEbU4 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                        AnchorPoint unityEbU5 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                        AnchorPoint unityEbU6 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();

                        if (enableFlg)
                        {
                            unityEbU1.IsVisibility = true;
                            unityEbU2.IsVisibility = true;
                            unityEbU3.IsVisibility = true;
                            unityEbU4.IsVisibility = true;
                            unityEbU5.IsVisibility = true;
                            unityEbU6.IsVisibility = true;

                            _bezierLineUpperStart.Visibility = Visibility.Visible;
                            _bezierLineUpperEnd.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            unityEbU1.IsVisibility = false;
                            unityEbU2.IsVisibility = false;
                            unityEbU3.IsVisibility = false;
                            unityEbU4.IsVisibility = false;
                            unityEbU5.IsVisibility = false;
                            unityEbU6.IsVisibility = false;

                            _bezierLineUpperStart.Visibility = Visibility.Hidden;
                            _bezierLineUpperEnd.Visibility = Visibility.Hidden;

                            // 非表示にしたので非アクティブにする
                            if (_selectedAnchorPoint.Tag != null)
                            {
                                // Any selected tag containing "Upper" counts as belonging to the
                                // side being hidden.
                                if (_selectedAnchorPoint.Tag.Contains("Upper"))
                                {
                                    SetBezierLineVisibility(false);
                                }
                            }
                        }
                    }
                    break;
                // Same steps again for the right side with the "Right" tags.
                case 2:
                    {
                        AnchorPoint unityEbR1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                        AnchorPoint unityEbR2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                        AnchorPoint unityEbR3 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                        AnchorPoint unityEbR4 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                        AnchorPoint unityEbR5 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                        AnchorPoint unityEbR6 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();

                        if (enableFlg)
                        {
                            unityEbR1.IsVisibility = true;
                            unityEbR2.IsVisibility = true;
                            unityEbR3.IsVisibility = true;
                            unityEbR4.IsVisibility = true;
                            unityEbR5.IsVisibility = true;
                            unityEbR6.IsVisibility = true;

                            _bezierLineRightStart.Visibility = Visibility.Visible;
                            _bezierLineRightEnd.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            unityEbR1.IsVisibility = false;
                            unityEbR2.IsVisibility = false;
                            unityEbR3.IsVisibility = false;
                            unityEbR4.IsVisibility = false;
                            unityEbR5.IsVisibility = false;
                            unityEbR6.IsVisibility = false;

                            _bezierLineRightStart.Visibility = Visibility.Hidden;
                            _bezierLineRightEnd.Visibility = Visibility.Hidden;

                            // 非表示にしたので非アクティブにする
                            if (_selectedAnchorPoint.Tag != null)
                            {
                                // A selection on the right side is deactivated only when that side
                                // is hidden.
                                if (_selectedAnchorPoint.Tag.Contains("Right"))
                                {
                                    SetBezierLineVisibility(false);
                                }
                            }
                        }
                    }
                    break;
                // Location 3 uses the "Lower" tags; a maintainer adding tags for this side must
                // use that prefix, or Single() throws.
                case 3:
                    {
                        AnchorPoint unityEbB1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                        AnchorPoint unityEbB2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                        AnchorPoint unityEbB3 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                        AnchorPoint unityEbB4 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                        AnchorPoint unityEbB5 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                        AnchorPoint unityEbB6 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

                        if (enableFlg)
                        {
                            unityEbB1.IsVisibility = true;
                            unityEbB2.IsVisibility = true;
                            unityEbB3.IsVisibility = true;
                            unityEbB4.IsVisibility = true;
                            unityEbB5.IsVisibility = true;
                            unityEbB6.IsVisibility = true;

                            _bezierLineLowerStart.Visibility = Visibility.Visible;
                            _bezierLineLowerEnd.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            unityEbB1.IsVisibility = false;
                            unityEbB2.IsVisibility = false;
                            unityEbB3.IsVisibility = false;
                            unityEbB4.IsVisibility = false;
                            unityEbB5.IsVisibility = false;
                            unityEbB6.IsVisibility = false;

                            _bezierLineLowerStart.Visibility = Visibility.Hidden;
                            _bezierLineLowerEnd.Visibility = Visibility.Hidden;

                            // 非表示にしたので非アクティブにする
                            if (_selectedAnchorPoint.Tag != null)
                            {
                                // Only anchors whose tag contains "Lower" are deactivated here.
                                if (_selectedAnchorPoint.Tag.Contains("Lower"))
                                {
                                    SetBezierLineVisibility(false);
                                }
                            }
                        }
                    }
                    break;
                // Out-of-range locations are ignored silently instead of throwing.
                default:
                    break;
            }
        }

        /// <summary>
        /// エッジブレンディングの範囲座標を更新する
        /// </summary>
        private void SetEdgeBlendingPos()
        {
            // Only the index-3 anchors (Start3, End3) are read; the index-1 and index-2 anchors do
            // not feed the stored positions. The left and upper values are the raw X or Y of the
            // anchor, cast to int, which truncates toward zero.
            _viewModel.LeftStartPos = (int)(_anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single().X);
            _viewModel.LeftEndPos = (int)(_anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single().X);
            _viewModel.UpperStartPos = (int)(_anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single().Y);
            _viewModel.UpperEndPos = (int)(_anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single().Y);
            // The right and lower values are measured from the far edge of _zoomCanvas, so all
            // four sides give an inward distance; for example, a width of 1920 and a RightStart3.X
            // of 1800.7 give 119.3, which is stored as 119.
            _viewModel.RightStartPos = (int)(_zoomCanvas.Width - _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single().X);
            _viewModel.RightEndPos = (int)(_zoomCanvas.Width - _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single().X);
            _viewModel.LowerStartPos = (int)(_zoomCanvas.Height - _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single().Y);
            _viewModel.LowerEndPos = (int)(_zoomCanvas.Height - _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single().Y);
            // The adjustment data is filled from the view model values just set, so both always
            // hold the same eight integers once this method returns.
            _ebAdjustData.EbLocationL.Start = _viewModel.LeftStartPos;
            _ebAdjustData.EbLocationL.End = _viewModel.LeftEndPos;
            _ebAdjustData.EbLocationT.Start = _viewModel.UpperStartPos;
            _ebAdjustData.EbLocationT.End = _viewModel.UpperEndPos;
            _ebAdjustData.EbLocationR.Start = _viewModel.RightStartPos;
            _ebAdjustData.EbLocationR.End = _viewModel.RightEndPos;
            _ebAdjustData.EbLocationB.Start = _viewModel.LowerStartPos;
            _ebAdjustData.EbLocationB.End = _viewModel.LowerEndPos;
        }

        /// <summary>
        /// Start側の端の中間点を動かす
        /// </summary>
        /// <param name="variation">マウスの移動のVector</param>
        private void MidpointMovedForLeftStart(double variation)
        {
            // 移動されるアンカーポイントを取得
            AnchorPoint from1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            // LeftStart1 and LeftStart2 are the anchors dragged, LeftStart3 is the one placed on
            // the curve, and LeftEnd1 and LeftEnd2 serve only as the right-hand limits of the
            // drag.
            AnchorPoint from2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            AnchorPoint from3 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
            AnchorPoint to3 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            AnchorPoint to4 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();

            // 移動量の初期化
            double abs_5 = 0;
            // These hold the distance each anchor really moved after clamping, which can be
            // smaller than variation.
            double abs_6 = 0;

            // 移動量を計算するために移動前の値を取得しておく
            double from1_X = from1.X;
            double from2_X = from2.X;

            // 移動量を計算する
            from1.X += variation;
            // 移動された位置が外に出た場合は外に出ないようにする
            if (from1.X <= 0)
            {
                // The lower bound is checked first; for example, X = 10 and variation = -25 give
                // -15, which is clamped to 0, so the real move is -10.
                from1.X = 0;
            }
            else if (from1.X >= to3.X)
            {
                // A start anchor may reach but never pass the end anchor at the same index, so the
                // start curve cannot cross the end curve at that point.
                from1.X = to3.X;
            }
            // Move() is called only after the clamp, so the anchor is never shown outside its
            // allowed range.
            from1.Move();
            // 移動差分
            abs_5 = from1.X - from1_X;

            // The second anchor gets the same variation but is checked against its own limit, so
            // the two anchors can end up moving different distances.
            from2.X += variation;
            // 移動された位置が外に出た場合は外に出ないようにする
            if (from2.X <= 0)
            {
                from2.X = 0;
            }
            else if (from2.X >= to4.X)
            {
                from2.X = to4.X;
            }
            // As with the first anchor, the position is clamped before Move() shows it.
            from2.Move();
            // 移動差分
            abs_6 = from2.X - from2_X;


            // 移動された位置からエッジブレンディングの領域を更新
            _bezierLineLeftStart.Point1 = new Point(from1.X, from1.Y);
            // The curve end points are set to the clamped anchor positions, not to the raw
            // positions plus variation.
            _bezierLineLeftStart.Point2 = new Point(from2.X, from2.Y);

            // ベジェ曲線の端のアンカーポイントの移動
            if ((_bezierLineLeftStart.BezierPoint1.X + abs_5) < (-1 * _overViewSize))
            {
                // The control points are allowed _overViewSize beyond the canvas on either side;
                // past that they are clamped.
                _bezierLineLeftStart.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
            }
            else if ((_bezierLineLeftStart.BezierPoint1.X + abs_5) > (_canvas.Width + _overViewSize))
            {
                _bezierLineLeftStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
            }
            else
            {
                // Shifting a control point by the anchor's real move, rather than by variation,
                // keeps the curve's shape relative to its end point whenever the anchor was
                // clamped.
                _bezierLineLeftStart.BezierPoint1 = new Point(_bezierLineLeftStart.BezierPoint1.X + abs_5, _bezierLineLeftStart.BezierPoint1.Y);
            }

            // Same clamp for the second control point, shifted by the second anchor's real move.
            if ((_bezierLineLeftStart.BezierPoint2.X + abs_6) < (-1 * _overViewSize))
            {
                _bezierLineLeftStart.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
            }
            else if ((_bezierLineLeftStart.BezierPoint2.X + abs_6) > (_canvas.Width + _overViewSize))
            {
                _bezierLineLeftStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
            }
            else
            {
                // Inside the allowed band the second control point follows the second anchor one
                // for one.
                _bezierLineLeftStart.BezierPoint2 = new Point(_bezierLineLeftStart.BezierPoint2.X + abs_6, _bezierLineLeftStart.BezierPoint2.Y);
            }
            // Refresh runs once, after both end points and both control points are set and before
            // the curve is sampled below.
            _bezierLineLeftStart.Refresh();

            // LeftStart3 is placed on the updated curve at half the canvas height, taking both X
            // and Y from the curve, and it is the anchor that SetEdgeBlendingPos later reads as
            // LeftStartPos.
            from3.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
            from3.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
            from3.Move();

            // ベジェ曲線のアンカーポイントの移動
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // Only a selection of LeftStart1 or LeftStart2 moves the handle; with any other
                // selected tag the handle keeps its X.
                if (_selectedAnchorPoint.Tag.Equals("LeftStart1"))
                {
                    // ベジェ曲線のアンカーポイントをEbの曲線の端の点に移動させる
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint1.X;
                }
                else if (_selectedAnchorPoint.Tag.Equals("LeftStart2"))
                {
                    // ベジェ曲線のアンカーポイントをEbの曲線の端の点に移動させる
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint2.X;
                }

                // The guide line from the handle to the selected anchor is redrawn whenever Bezier
                // editing is on, even if the handle's X was not changed.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                // Move() comes last, after the guide line has its new end points, so the handle is
                // shown at the same X as the curve's control point.
                _selectedBezierPoint.Move();
            }

        }


    }
}
