/*
 * Switches each of the four edge-blending regions on or off, and writes the anchor-point positions
 * to the view model and to the adjustment data. Each edge has six anchor points in
 * _anchorPointList, found by their Tag, and two bezier lines, one for start and one for end.
 * SetEdgeBlendingAreaEnable shows or hides one edge's anchors and lines. When it disables an edge,
 * it also hides the bezier control if the selected anchor belongs to that edge. SetEdgeBlendingPos
 * reads only the third anchor of each start and end group and stores it twice, first in named
 * view-model fields and then in _ebAdjustData, with right and lower values measured from the far
 * side of the canvas. Both methods need every anchor to have a non-null Tag and each tag to appear
 * exactly once.
 */
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using System.Linq;
using System.Windows;
using LorviZa.Controls;
using System;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// FMP3Dシミュレータ エッジブレンディング画面クラス
    /// </summary>
    public partial class Fmp3DSimEdgeBlendingPanel
    {
        /// <summary>
        /// エッジブレンディング範囲の有効フラグ設定(左右上下区分)
        /// </summary>
        /// <remarks>左右上下位置に応じて、エッジブレンディングアンカーポイントとベジェライン制御コントロールを有効化する</remarks>
        /// <param name="location">0:左 1:上 2:右 3:下</param>
        /// <param name="enableFlg">アンカーポイント、ベジェラインの有効フラグ</param>
        public void SetEdgeBlendingAreaEnable(int location, bool enableFlg)
        {
            // Values outside 0 to 3 fall through to default, so nothing changes and no error is
            // raised.
            switch (location)
            {
                case 0:
                    // Single throws InvalidOperationException if no anchor or more than one anchor
                    // carries this tag. Equals is called on every element's Tag, so a single
                    // anchor with a null Tag anywhere in the list throws. These lookups run before
                    // the flag is checked, so a missing anchor fails even on a call that would
                    // only hide things.
                    var leftStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                    var leftStart2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                    var leftStart3 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    var leftEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                    var leftEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                    var leftEnd3 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    // Enabling shows only the anchors and the two lines. It never turns the bezier
                    // control back on, so that control stays hidden until something else calls
                    // SetBezierLineVisibility(true).
                    if (enableFlg)
                    {
                        //アンカーポイントの有効化
                        leftStart1.IsVisibility = true;
                        leftStart2.IsVisibility = true;
                        leftStart3.IsVisibility = true;
                        leftEnd1.IsVisibility = true;
                        leftEnd2.IsVisibility = true;
                        leftEnd3.IsVisibility = true;

                        //ベジェラインの有効化
                        _bezierLineLeftStart.Visibility = Visibility.Visible;
                        // The start line and the end line are toggled together with the six
                        // anchors, so an edge is never left half shown by this method.
                        _bezierLineLeftEnd.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        //アンカーポイントの無効化
                        leftStart1.IsVisibility = false;
                        leftStart2.IsVisibility = false;
                        leftStart3.IsVisibility = false;
                        leftEnd1.IsVisibility = false;
                        leftEnd2.IsVisibility = false;
                        leftEnd3.IsVisibility = false;

                        //ベジェラインの無効化
                        _bezierLineLeftStart.Visibility = Visibility.Hidden;
                        // Hidden, not Collapsed, so the lines keep their layout slot while
                        // invisible.
                        _bezierLineLeftEnd.Visibility = Visibility.Hidden;

                        //エッジブレンディング左選択中のエッジブレンディング区分が選択不可になる場合
                        //ベジェライン制御コントロールを非表示化
                        if (_selectedAnchorPoint.Tag != null && _selectedAnchorPoint.Tag.Contains("Left"))
                        {
                            // The selected anchor is tested by substring. For example, a selected
                            // Tag of "LeftEnd2" contains "Left" and hides the control, while an
                            // upper-edge anchor does not. _selectedAnchorPoint itself must be
                            // non-null here, because only its Tag is checked for null.
                            this.SetBezierLineVisibility(false);
                        }
                    }
                    break;

                // The upper edge uses the same pattern as the left edge: six tagged anchors, the
                // UpperStart and UpperEnd lines, and the selection check against "Upper".
                case 1:
                    var upperStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                    var upperStart2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                    var upperStart3 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    var upperEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                    var upperEnd2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                    var upperEnd3 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    if (enableFlg)
                    {
                        //アンカーポイントの有効化
                        upperStart1.IsVisibility = true;
                        upperStart2.IsVisibility = true;
                        upperStart3.IsVisibility = true;
                        upperEnd1.IsVisibility = true;
                        upperEnd2.IsVisibility = true;
                        upperEnd3.IsVisibility = true;

                        //ベジェラインの有効化
                        _bezierLineUpperStart.Visibility = Visibility.Visible;
                        _bezierLineUpperEnd.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        //アンカーポイントの無効化
                        upperStart1.IsVisibility = false;
                        upperStart2.IsVisibility = false;
                        upperStart3.IsVisibility = false;
                        upperEnd1.IsVisibility = false;
                        upperEnd2.IsVisibility = false;
                        upperEnd3.IsVisibility = false;

                        //ベジェラインの無効化
                        _bezierLineUpperStart.Visibility = Visibility.Hidden;
                        _bezierLineUpperEnd.Visibility = Visibility.Hidden;

                        //エッジブレンディング上選択中のエッジブレンディング区分が選択不可になる場合
                        //ベジェライン制御コントロールを非表示化
                        if (_selectedAnchorPoint.Tag != null && _selectedAnchorPoint.Tag.Contains("Upper"))
                        {
                            // Reached only when the edge is being disabled and the current
                            // selection is an "Upper" anchor, so disabling the upper edge leaves a
                            // selection on another edge untouched.
                            this.SetBezierLineVisibility(false);
                        }
                    }
                    break;

                // The right edge mirrors the left one, with its own anchors, lines and "Right"
                // selection check.
                case 2:
                    var rightStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                    var rightStart2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                    var rightStart3 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    var rightEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                    var rightEnd2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                    var rightEnd3 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    if (enableFlg)
                    {
                        //アンカーポイントの有効化
                        rightStart1.IsVisibility = true;
                        rightStart2.IsVisibility = true;
                        rightStart3.IsVisibility = true;
                        rightEnd1.IsVisibility = true;
                        rightEnd2.IsVisibility = true;
                        rightEnd3.IsVisibility = true;

                        //ベジェラインの有効化
                        _bezierLineRightStart.Visibility = Visibility.Visible;
                        _bezierLineRightEnd.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        //アンカーポイントの無効化
                        rightStart1.IsVisibility = false;
                        rightStart2.IsVisibility = false;
                        rightStart3.IsVisibility = false;
                        rightEnd1.IsVisibility = false;
                        rightEnd2.IsVisibility = false;
                        rightEnd3.IsVisibility = false;

                        //ベジェラインの無効化
                        _bezierLineRightStart.Visibility = Visibility.Hidden;
                        _bezierLineRightEnd.Visibility = Visibility.Hidden;

                        //エッジブレンディング右選択中のエッジブレンディング区分が選択不可になる場合
                        //ベジェライン制御コントロールを非表示化
                        if (_selectedAnchorPoint.Tag != null && _selectedAnchorPoint.Tag.Contains("Right"))
                        {
                            // The bezier control is hidden after the lines, so the right edge ends
                            // fully hidden when its anchor was selected.
                            this.SetBezierLineVisibility(false);
                        }

                    }
                    break;

                // The lower edge uses the same steps, with the "Lower" check for the current
                // selection.
                case 3:
                    var lowerStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                    var lowerStart2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                    var lowerStart3 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    var lowerEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                    var lowerEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                    var lowerEnd3 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    if (enableFlg)
                    {
                        //アンカーポイントの有効化
                        lowerStart1.IsVisibility = true;
                        lowerStart2.IsVisibility = true;
                        lowerStart3.IsVisibility = true;
                        lowerEnd1.IsVisibility = true;
                        lowerEnd2.IsVisibility = true;
                        lowerEnd3.IsVisibility = true;

                        //ベジェラインの有効化
                        _bezierLineLowerStart.Visibility = Visibility.Visible;
                        _bezierLineLowerEnd.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        //アンカーポイントの無効化
                        lowerStart1.IsVisibility = false;
                        lowerStart2.IsVisibility = false;
                        lowerStart3.IsVisibility = false;
                        lowerEnd1.IsVisibility = false;
                        lowerEnd2.IsVisibility = false;
                        lowerEnd3.IsVisibility = false;

                        //ベジェラインの無効化
                        _bezierLineLowerStart.Visibility = Visibility.Hidden;
                        _bezierLineLowerEnd.Visibility = Visibility.Hidden;

                        //エッジブレンディング下選択中のエッジブレンディング区分が選択不可になる場合
                        //ベジェライン制御コントロールを非表示化
                        if (_selectedAnchorPoint.Tag != null && _selectedAnchorPoint.Tag.Contains("Lower"))
                        {
                            // This test uses "Lower", and "Upper" and "Lower" share no substring,
                            // so a selection on one of those edges never hides the control for the
                            // other.
                            this.SetBezierLineVisibility(false);
                        }
                    }
                    break;

                // Location is not validated here, so any other number is silently ignored.
                default:
                    break;
            }
        }

        /// <summary>
        /// アンカーポイント位置をデバイスビューモデルに設定する共通関数
        /// </summary>
        private void SetEdgeBlendingPos()
        {

            //ラインをデバイスビューモデルに更新 左
            Utilities.Utilities.SetFieldValueByName(_viewModel, "LeftStartPos", (int)_anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single().X);
            // Left and upper values are the third anchor's raw canvas X or Y. The int cast
            // truncates toward zero, so an X of 12.7 is stored as 12.
            Utilities.Utilities.SetFieldValueByName(_viewModel, "LeftEndPos", (int)_anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single().X);

            //ラインをデバイスビューモデルに更新 上
            Utilities.Utilities.SetFieldValueByName(_viewModel, "UpperStartPos", (int)_anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single().Y);
            // Upper values use Y, while left values use X, because the upper edge's blend boundary
            // runs horizontally across the canvas.
            Utilities.Utilities.SetFieldValueByName(_viewModel, "UpperEndPos", (int)_anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single().Y);

            //ラインをデバイスビューモデルに更新 右
            Utilities.Utilities.SetFieldValueByName(_viewModel, "RightStartPos", (int)(_zoomCanvas.Width - _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single().X));
            // Right values become a distance from the canvas's right edge. The subtraction is done
            // before the cast: with Width 1920 and X 1800.4, the result is 119.6, which becomes
            // 119.
            Utilities.Utilities.SetFieldValueByName(_viewModel, "RightEndPos", (int)(_zoomCanvas.Width - _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single().X));

            //ラインをデバイスビューモデルに更新 下
            Utilities.Utilities.SetFieldValueByName(_viewModel, "LowerStartPos", (int)(_zoomCanvas.Height - _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single().Y));
            // Lower values are measured from the bottom edge in the same way. With Height 1080 and
            // Y 1000.2, the result is 79.8, stored as 79.
            Utilities.Utilities.SetFieldValueByName(_viewModel, "LowerEndPos", (int)(_zoomCanvas.Height - _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single().Y));

            //エッジブレンディング調整データに投影エリア座標を保存 左
            _ebAdjustData.EbLocationL.Start = (int)_anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single().X;
            // _ebAdjustData receives the same numbers as the view model, but they come from fresh
            // lookups. Any change to how a value is derived must be made in both places, or the
            // two stores will disagree.
            _ebAdjustData.EbLocationL.End = (int)_anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single().X;

            //エッジブレンディング調整データに投影エリア座標を保存 上
            _ebAdjustData.EbLocationT.Start = (int)_anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single().Y;
            // The upper Start and End values here match UpperStartPos and UpperEndPos above, as
            // long as no anchor moves between the two writes.
            _ebAdjustData.EbLocationT.End = (int)_anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single().Y;

            //エッジブレンディング調整データに投影エリア座標を保存 右
            _ebAdjustData.EbLocationR.Start = (int)(_zoomCanvas.Width - _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single().X);
            // The right Start and End values use the same Width-minus-X distance as RightStartPos
            // and RightEndPos, truncated after the subtraction.
            _ebAdjustData.EbLocationR.End = (int)(_zoomCanvas.Width - _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single().X);

            //エッジブレンディング調整データに投影エリア座標を保存 下
            _ebAdjustData.EbLocationB.Start = (int)(_zoomCanvas.Height - _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single().Y);
            // The bottom values use the same Height-minus-Y distance as the view model. If an
            // anchor's Y is greater than Height, the result is negative and is stored unchanged.
            _ebAdjustData.EbLocationB.End = (int)(_zoomCanvas.Height - _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single().Y);
        }
    }
}
