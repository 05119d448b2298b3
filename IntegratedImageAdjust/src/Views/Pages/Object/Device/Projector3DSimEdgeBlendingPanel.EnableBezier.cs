/*
 * Manages the Bezier handle of the selected anchor point on the edge-blending canvas.
 * ShowSelectedPoint marks one anchor as selected and, if that anchor already has its curve
 * enabled, places the handle _selectedBezierPoint and the connector line _selectedBezierLine on
 * the control point stored in the matching Bezier line. EnableBezier turns the curve on for the
 * selected anchor and seeds that control point. Both methods choose one of eight Bezier line
 * fields from substrings of the anchor's Tag: the side (Left, Upper, Right or Lower) and the
 * segment (Start or End, with suffix 1 or 2). There is only one handle and one connector, so each
 * call rewrites their position, Z order and Tag. EnableBezier also moves the side's Start3 or End3
 * anchor onto the curve, then recomputes markers and blending only if that anchor actually moved.
 */
using LorviZa.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimEdgeBlendingPanel : Wpf.Ui.Controls.UiPage
    {
        #region メソッド
        
        /// <summary>
        /// Selects _selectedAnchorPoint and shows its Bezier handle if its curve is enabled. The
        /// handle position is read back from BezierPoint1 or BezierPoint2 of the matching line, not
        /// recomputed, so a control point that EnableBezier stored earlier is kept.
        /// _selectedAnchorPoint is dereferenced without a null check, so it must be set before the
        /// call.
        /// </summary>
        private void ShowSelectedPoint()
        {
            // 選択したアンカーポイントの座標を覚えておく
            _prePoint.X = _selectedAnchorPoint.X;
            _prePoint.Y = _selectedAnchorPoint.Y;

            // 他のアンカーポイントを非選択状態にする
            foreach (var p in _anchorPointList)
            {
                // This is a reference comparison. Every other list entry is cleared, so after the
                // assignment below _selectedAnchorPoint is the only anchor marked selected.
                if (p != _selectedAnchorPoint)
                {
                    p.IsSelected = false;
                }
            }

            // 選択状態にする
            _selectedAnchorPoint.IsSelected = true;

            // 頂点用ベジェ線とアンカーポイントを非表示にする
            SetBezierLineVisibility(false);

            // ベジェ線が有効な場合
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // ベジェ線を表示する
                System.Windows.Controls.Panel.SetZIndex(_selectedBezierLine, _selectedAnchorPoint.Zindex + 1);

                // スクリーン四隅
                if (_selectedAnchorPoint.Tag.Contains("Left"))
                {
                    // The inner checks test Start1, Start2, End1 and End2 in that order and use
                    // the first match. A tag with none of them, for example LeftStart3, leaves
                    // _selectedBezierPoint at the coordinates it already had.
                    if (_selectedAnchorPoint.Tag.Contains("Start1"))
                    {
                        _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineLeftStart.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                    {
                        _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineLeftStart.BezierPoint2.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End1"))
                    {
                        _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineLeftEnd.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End2"))
                    {
                        _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineLeftEnd.BezierPoint2.Y;
                    }
                }
                else if(_selectedAnchorPoint.Tag.Contains("Upper"))
                {
                    // This follows the Left mapping, using the Upper start and end lines.
                    if (_selectedAnchorPoint.Tag.Contains("Start1"))
                    {
                        _selectedBezierPoint.X = _bezierLineUpperStart.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                    {
                        _selectedBezierPoint.X = _bezierLineUpperStart.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint2.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End1"))
                    {
                        _selectedBezierPoint.X = _bezierLineUpperEnd.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End2"))
                    {
                        _selectedBezierPoint.X = _bezierLineUpperEnd.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint2.Y;
                    }
                }
                else if(_selectedAnchorPoint.Tag.Contains("Right"))
                {
                    // This follows the Left mapping, using the Right start and end lines.
                    if (_selectedAnchorPoint.Tag.Contains("Start1"))
                    {
                        _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineRightStart.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                    {
                        _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineRightStart.BezierPoint2.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End1"))
                    {
                        _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineRightEnd.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End2"))
                    {
                        _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineRightEnd.BezierPoint2.Y;
                    }
                }
                else if(_selectedAnchorPoint.Tag.Contains("Lower"))
                {
                    // This follows the Left mapping, using the Lower start and end lines.
                    if (_selectedAnchorPoint.Tag.Contains("Start1"))
                    {
                        _selectedBezierPoint.X = _bezierLineLowerStart.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                    {
                        _selectedBezierPoint.X = _bezierLineLowerStart.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint2.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End1"))
                    {
                        _selectedBezierPoint.X = _bezierLineLowerEnd.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End2"))
                    {
                        _selectedBezierPoint.X = _bezierLineLowerEnd.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint2.Y;
                    }
                }


                // The handle is stacked one Z level above the anchor, the same level given to the
                // connector line at the top of this branch, so both render above the anchor.
                _selectedBezierPoint.Zindex = _selectedAnchorPoint.Zindex + 1;
                // The handle's Tag takes the anchor's Key, not its Tag. This ties the single
                // handle to the anchor it currently serves.
                _selectedBezierPoint.Tag = _selectedAnchorPoint.Key;

                // The connector runs from the control point (X1, Y1) to the anchor (X2, Y2). For
                // example, an anchor at (0, 400) with a control point at (0, 200) gives a vertical
                // segment 200 units long.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

                // The handle is left unselected even though its anchor is selected.
                _selectedBezierPoint.IsSelected = false;

                // Move runs only after X, Y, Zindex and Tag have all been assigned, so it works
                // from their final values.
                _selectedBezierPoint.Move();

                // 頂点用ベジェ線とアンカーポイントを表示する
                SetBezierLineVisibility(true);

                // Returning here skips the deselect below. Visibility is switched back on only in
                // this branch, so for an anchor without a curve the handle and line stay hidden.
                return;
            }
            
            // This is reached only when the anchor has no curve enabled. The handle is still
            // hidden by the SetBezierLineVisibility(false) call above.
            _selectedBezierPoint.IsSelected = false;
        }

        /// <summary>
        /// Turns on the Bezier curve for _selectedAnchorPoint, seeds its control point at a fixed
        /// fraction along the side, and then moves the side's middle anchor onto the updated curve.
        /// Left and Right lines are sampled with GetPoint(false, height-based value); Upper and
        /// Lower lines use GetPoint(true, width-based value). Segment 1 uses 0.25 of that dimension
        /// and segment 2 uses 0.75; on an 800-high canvas, LeftStart1 is sampled at 200 and
        /// LeftStart2 at 600. Any control point already stored for that segment is overwritten.
        /// </summary>
        private void EnableBezier()
        {
            // Only the Start3/End3 repositioning below sets this. If the tag names no known side,
            // or neither Start nor End, it stays false and the marker and blending recalculation
            // at the end is skipped.
            bool isBezierPointMove = false;
            // Holds the middle anchor's position before it is moved; it is used only for the
            // change test.
            Point prePoint = new Point();
            // Set first, so that later calls to ShowSelectedPoint show the stored control point
            // instead of hiding the handle.
            _selectedAnchorPoint.IsEnableBezier = true;

            // 任意の頂点用ベジェ線および帯域光ベジェ線を用意して表示するようにする
            System.Windows.Controls.Panel.SetZIndex(_selectedBezierLine, _selectedAnchorPoint.Zindex + 1);


            // スクリーン四隅
            if (_selectedAnchorPoint.Tag.Contains("Left"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // GetPoint is called separately for X and Y with the same arguments, at a
                    // quarter of the canvas height. The result is written back as BezierPoint1,
                    // and Refresh runs on the line afterwards.
                    _selectedBezierPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.25).Y;
                    _bezierLineLeftStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    // Three quarters of the height is used for the second control point, 600 on an
                    // 800-high canvas.
                    _selectedBezierPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.75).Y;
                    _bezierLineLeftStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height * 0.25).Y;
                    _bezierLineLeftEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftEnd.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height * 0.75).Y;
                    _bezierLineLeftEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftEnd.Refresh();
                }

                // Contains("Start") also matches Start1 and Start2, so either start control point
                // updates the LeftStart3 anchor. End1 and End2 update LeftEnd3 the same way.
                if (_selectedAnchorPoint.Tag.Contains("Start"))
                {
                    // Single throws InvalidOperationException if no anchor or more than one anchor
                    // has exactly this tag, so the list must hold exactly one LeftStart3 entry.
                    var pAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    prePoint = new Point(pAnchorPoint.X, pAnchorPoint.Y);

                    // This runs after the control point assignment and Refresh above. The middle
                    // anchor is sampled from the line in that updated state, at half the canvas
                    // height (400 on an 800-high canvas).
                    pAnchorPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    pAnchorPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height /2).Y;
                    pAnchorPoint.Move();

                    // This is an exact floating-point comparison: any difference, however small,
                    // counts as a move.
                    isBezierPointMove = (prePoint.X != pAnchorPoint.X || prePoint.Y != pAnchorPoint.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End"))
                {
                    // The end segment uses the same lookup, with the same exactly-one requirement,
                    // for the LeftEnd3 anchor.
                    var pAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    prePoint = new Point(pAnchorPoint.X, pAnchorPoint.Y);

                    pAnchorPoint.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    pAnchorPoint.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    pAnchorPoint.Move();

                    isBezierPointMove = (prePoint.X != pAnchorPoint.X || prePoint.Y != pAnchorPoint.Y);
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Upper"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Upper and Lower lines use GetPoint(true, ...) with fractions of the canvas
                    // width instead of its height. On a 1200-wide canvas, Start1 is sampled at 300
                    // and Start2 at 900.
                    _selectedBezierPoint.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width * 0.25).Y;
                    _bezierLineUpperStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _selectedBezierPoint.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width * 0.75).Y;
                    _bezierLineUpperStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _selectedBezierPoint.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width * 0.25).Y;
                    _bezierLineUpperEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperEnd.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _selectedBezierPoint.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width * 0.75).Y;
                    _bezierLineUpperEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperEnd.Refresh();
                }

                if (_selectedAnchorPoint.Tag.Contains("Start"))
                {
                    var pAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    prePoint = new Point(pAnchorPoint.X, pAnchorPoint.Y);

                    // The UpperStart3 anchor is placed at half the width, 600 on a 1200-wide
                    // canvas, taken from the refreshed start line.
                    pAnchorPoint.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    pAnchorPoint.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    pAnchorPoint.Move();

                    isBezierPointMove = (prePoint.X != pAnchorPoint.X || prePoint.Y != pAnchorPoint.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End"))
                {
                    var pAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    prePoint = new Point(pAnchorPoint.X, pAnchorPoint.Y);

                    pAnchorPoint.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    pAnchorPoint.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    pAnchorPoint.Move();

                    isBezierPointMove = (prePoint.X != pAnchorPoint.X || prePoint.Y != pAnchorPoint.Y);
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Right"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Right follows the Left pattern, using the Right lines and the
                    // RightStart3/RightEnd3 anchors.
                    _selectedBezierPoint.X = _bezierLineRightStart.GetPoint(false, _canvas.Height * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height * 0.25).Y;
                    _bezierLineRightStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _selectedBezierPoint.X = _bezierLineRightStart.GetPoint(false, _canvas.Height * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height * 0.75).Y;
                    _bezierLineRightStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _selectedBezierPoint.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height * 0.25).Y;
                    _bezierLineRightEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightEnd.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _selectedBezierPoint.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height * 0.75).Y;
                    _bezierLineRightEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightEnd.Refresh();
                }

                if (_selectedAnchorPoint.Tag.Contains("Start"))
                {
                    var pAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    prePoint = new Point(pAnchorPoint.X, pAnchorPoint.Y);

                    pAnchorPoint.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    pAnchorPoint.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    pAnchorPoint.Move();

                    isBezierPointMove = (prePoint.X != pAnchorPoint.X || prePoint.Y != pAnchorPoint.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End"))
                {
                    var pAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    prePoint = new Point(pAnchorPoint.X, pAnchorPoint.Y);

                    pAnchorPoint.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    pAnchorPoint.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    pAnchorPoint.Move();

                    isBezierPointMove = (prePoint.X != pAnchorPoint.X || prePoint.Y != pAnchorPoint.Y);
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Lower"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Lower follows the Upper pattern, using the Lower lines and the
                    // LowerStart3/LowerEnd3 anchors.
                    _selectedBezierPoint.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width * 0.25).Y;
                    _bezierLineLowerStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _selectedBezierPoint.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width * 0.75).Y;
                    _bezierLineLowerStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _selectedBezierPoint.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width * 0.25).Y;
                    _bezierLineLowerEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerEnd.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _selectedBezierPoint.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width * 0.75).Y;
                    _bezierLineLowerEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerEnd.Refresh();
                }

                if (_selectedAnchorPoint.Tag.Contains("Start"))
                {
                    var pAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    prePoint = new Point(pAnchorPoint.X, pAnchorPoint.Y);

                    pAnchorPoint.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    pAnchorPoint.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    pAnchorPoint.Move();

                    isBezierPointMove = (prePoint.X != pAnchorPoint.X || prePoint.Y != pAnchorPoint.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End"))
                {
                    var pAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    prePoint = new Point(pAnchorPoint.X, pAnchorPoint.Y);

                    pAnchorPoint.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    pAnchorPoint.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    pAnchorPoint.Move();

                    isBezierPointMove = (prePoint.X != pAnchorPoint.X || prePoint.Y != pAnchorPoint.Y);
                }
            }


            // From here on this mirrors the enabled branch of ShowSelectedPoint: the handle is
            // stacked above the anchor, tagged with the anchor's Key and joined to it by the
            // connector.
            _selectedBezierPoint.Zindex = _selectedAnchorPoint.Zindex + 1;
            _selectedBezierPoint.Tag = _selectedAnchorPoint.Key;

            // The connector starts at the newly seeded control point, so the line is drawn from
            // the new handle to the anchor.
            _selectedBezierLine.X1 = _selectedBezierPoint.X;
            _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
            _selectedBezierLine.X2 = _selectedAnchorPoint.X;
            _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

            // As in ShowSelectedPoint, the handle starts out unselected.
            _selectedBezierPoint.IsSelected = false;

            _selectedBezierPoint.Move();

            // 頂点用ベジェ線とアンカーポイントを表示する
            SetBezierLineVisibility(true);

            //エッジブレンドをセットする
            SetEdgeBlendingPos();
            // The edge-blending position is set and SavePointsAndLines runs on every call, even
            // when the middle anchor did not move.
            SavePointsAndLines();
            // Markers and blending are recomputed only when the Start3/End3 anchor changed
            // position. If it landed exactly where it was, or no side matched, both calls are
            // skipped.
            if (isBezierPointMove)
            {
                UpdateProjectingMarkers();
                CalcIndividualBlending();
            }
        }

        #endregion
    }
}
