/*
 * Builds the marker outline that is sent for projection and drives the bezier editing tools of the
 * edge-blending panel, as one part of a partial page class. MakeRetouchingMarker turns the
 * on-canvas MarkerCursor polygon into closed straight segments, then mirrors them by the output
 * resolution when the view model flips an axis. The Select and Bezier toolbar buttons toggle
 * _bezierModeFlg and restyle both buttons to match. ShowSelectedPoint and EnableBezier share the
 * selected anchor, the single bezier handle and its guide line: the anchor's Tag picks the edge
 * curve (Left, Upper, Right, Lower) and the control slot (Start1, Start2, End1, End2).
 * EnableBezier also places the new control point on the curve, realigns that edge's mid anchor,
 * saves the layout and recalculates blending only when that anchor actually moved.
 */
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.FMP;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpEdgeBlendingPanel : Wpf.Ui.Controls.UiPage
    {
        #region Methods

        /// <summary>
        /// Makerデータの作成
        /// </summary>
        /// <returns>Makerデータ</returns>
        private IIAFmpVssLineMarker MakeRetouchingMarker()
        {
            // The marker collects one MarkerLineInfo per polygon edge of MarkerCursor, so a cursor
            // with N points yields N segments; an empty point collection yields a marker with no
            // lines.
            IIAFmpVssLineMarker marker = new(6);
            var tempLineInfoList = new List<MarkerLineInfo>();

            MarkerLineInfo info = new();
            RmiaPosition2D rmiaPosition2D = new();


            // Polygon points are relative to the cursor's own position, so the cursor's
            // Canvas.Left and Canvas.Top offsets are added to every point to get canvas
            // coordinates; both attached properties must be set, because an unset one reads as NaN
            // and would carry into every coordinate.
            double left = Canvas.GetLeft(MarkerCursor);
            double top = Canvas.GetTop(MarkerCursor);
            // Each iteration turns point j and its successor into one straight segment of a closed
            // outline.
            for (int j = 0; j < MarkerCursor.Points.Count; j++)
            {
                info = new MarkerLineInfo();
                rmiaPosition2D = new RmiaPosition2D();

                // Example: with the cursor at Left 50, Top 20 and point j at (10, 5), the segment
                // starts at canvas position (60, 25).
                rmiaPosition2D.X = MarkerCursor.Points[j].X + left;
                rmiaPosition2D.Y = MarkerCursor.Points[j].Y + top;

                info.Anchor_1 = rmiaPosition2D;
                // The control point is set equal to the anchor, which keeps the segment a straight
                // line rather than a curve.
                info.CtrlPoint_1 = rmiaPosition2D;

                // A fresh position is created for the second end instead of reusing the instance
                // already stored in Anchor_1 and CtrlPoint_1.
                rmiaPosition2D = new RmiaPosition2D();

                // The last point connects back to point 0 and closes the outline; with a single
                // point, the segment starts and ends at that same point.
                if (j == MarkerCursor.Points.Count - 1)
                {
                    rmiaPosition2D.X = MarkerCursor.Points[0].X + left;
                    rmiaPosition2D.Y = MarkerCursor.Points[0].Y + top;
                }
                else
                {
                    rmiaPosition2D.X = MarkerCursor.Points[j + 1].X + left;
                    rmiaPosition2D.Y = MarkerCursor.Points[j + 1].Y + top;
                }

                info.Anchor_2 = rmiaPosition2D;
                info.CtrlPoint_2 = rmiaPosition2D;

                // The line colour follows the cursor's stroke when it is a solid brush; any other
                // brush type, or no brush, falls back to the fixed RGB values below.
                var solidColorBrush = MarkerCursor.Stroke as SolidColorBrush;
                if (solidColorBrush != null)
                {
                    info.Color.R = solidColorBrush.Color.R;
                    info.Color.G = solidColorBrush.Color.G;
                    info.Color.B = solidColorBrush.Color.B;
                }
                else
                {
                    info.Color.R = 0;
                    info.Color.G = 183;
                    info.Color.B = 241;

                }

                // Line thickness depends on the cursor size: 6 when _markerCursorSize is exactly
                // 100, and 3 for every other size.
                if (_markerCursorSize == 100)
                {
                    info.Width = 6;
                }
                else
                {
                    info.Width = 3;
                }

                // Every segment gets attribute 0.
                info.Attribute = 0;

                tempLineInfoList.Add(info);
            }

            // Mirroring happens only when an output object is present; without one, the canvas
            // coordinates are used exactly as built above.
            if (fmpOutputObject != null)
            {
                // Each segment is rebuilt as a new MarkerLineInfo with mirrored anchors and
                // replaces its entry at the same index, so the segment order is kept.
                for (var i = 0; i < tempLineInfoList.Count; i++)
                {
                    var l = tempLineInfoList[i];
                    info = new MarkerLineInfo();
                    rmiaPosition2D = new RmiaPosition2D();

                    //貨物モードのミラー反転を鑑みて
                    //変換前Model座標に対し
                    //参照先のOutputObj(OutputProjectorInfo)のResolutionからミラーした座標を算出する
                    if (_viewModel.FlipX == -1)
                    {
                        // A FlipX of -1 mirrors horizontally against the output width. For
                        // example, with width 1920, X = 100 becomes 1820; any other FlipX value
                        // leaves X as it is.
                        rmiaPosition2D.X = fmpOutputObject.FmpInfo.ResolutionInfo.Width - l.Anchor_1.X;
                    }
                    else
                    {
                        rmiaPosition2D.X = l.Anchor_1.X;
                    }

                    if (_viewModel.FlipY == -1)
                    {
                        // A FlipY of -1 mirrors vertically against the output height in the same
                        // way. For example, with height 1080, Y = 30 becomes 1050.
                        rmiaPosition2D.Y = fmpOutputObject.FmpInfo.ResolutionInfo.Height - l.Anchor_1.Y;
                    }
                    else
                    {
                        rmiaPosition2D.Y = l.Anchor_1.Y;
                    }

                    info.Anchor_1 = rmiaPosition2D;
                    // The control point again equals the mirrored anchor, so the mirrored segment
                    // stays straight.
                    info.CtrlPoint_1 = rmiaPosition2D;

                    rmiaPosition2D = new RmiaPosition2D();

                    //貨物モードのミラー反転を鑑みて
                    //変換前Model座標に対し
                    //参照先のOutputObj(OutputProjectorInfo)のResolutionからミラーした座標を算出する
                    if (_viewModel.FlipX == -1)
                    {
                        rmiaPosition2D.X = fmpOutputObject.FmpInfo.ResolutionInfo.Width - l.Anchor_2.X;
                    }
                    else
                    {
                        rmiaPosition2D.X = l.Anchor_2.X;
                    }

                    if (_viewModel.FlipY == -1)
                    {
                        rmiaPosition2D.Y = fmpOutputObject.FmpInfo.ResolutionInfo.Height - l.Anchor_2.Y;
                    }
                    else
                    {
                        rmiaPosition2D.Y = l.Anchor_2.Y;
                    }

                    info.Anchor_2 = rmiaPosition2D;
                    info.CtrlPoint_2 = rmiaPosition2D;

                    // Colour, width and attribute are copied unchanged, because only the geometry
                    // depends on the flip.
                    info.Color.R = l.Color.R;
                    info.Color.G = l.Color.G;
                    info.Color.B = l.Color.B;
                    info.Width = l.Width;
                    info.Attribute = l.Attribute;
                    tempLineInfoList[i] = info;
                }
            }
            // The segments are appended only after mirroring is finished, so the marker never
            // holds a mix of flipped and unflipped lines.
            marker.LineInfoList.AddRange(tempLineInfoList);


            return marker;
        }

        /// <summary>
        /// [選択]ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectBtn_Click(object sender, RoutedEventArgs e)
        {
            // Leaves bezier mode and then updates the toolbar so that Select is highlighted.
            _bezierModeFlg = false;
            SetToolBarSelectedItem();
        }

        /// <summary>
        /// [ベジェ]ボタンクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierBtn_Click(object sender, RoutedEventArgs e)
        {
            // Enters bezier mode and then updates the toolbar so that Bezier is highlighted.
            _bezierModeFlg = true;
            SetToolBarSelectedItem();
        }

        /// <summary>
        /// ツールバーのボタン選択状態を設定します。
        /// </summary>
        private void SetToolBarSelectedItem()
        {
            // Exactly one of the two buttons gets the Primary appearance, chosen by
            // _bezierModeFlg, so the toolbar always shows the current mode.
            if (_bezierModeFlg)
            {
                this.selectBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                this.bezierBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
            }
            else
            {
                this.selectBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                this.bezierBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
            }
        }

        /// <summary>
        /// Shows the current selection: it marks only _selectedAnchorPoint as selected and, when
        /// that anchor has bezier enabled, moves the shared handle and guide line onto its stored
        /// control point. It expects _selectedAnchorPoint to be set.
        /// </summary>
        private void ShowSelectedPoint()
        {
            // The anchor's current position is recorded in _prePoint before anything changes, so
            // later code can compare it with where the anchor ends up.
            _prePoint.X = _selectedAnchorPoint.X;
            _prePoint.Y = _selectedAnchorPoint.Y;

            // All other anchors are deselected, so at most one anchor appears selected.
            foreach (var item in _anchorPointList)
            {
                if (item != _selectedAnchorPoint)
                {
                    item.IsSelected = false;
                }
            }
            _selectedAnchorPoint.IsSelected = true;
            // Bezier lines are hidden first; they are shown again only in the bezier-enabled
            // branch, so an anchor without bezier leaves them hidden.
            SetBezierLineVisibility(false);

            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // The guide line is stacked one level above the anchor so it draws over it.
                Panel.SetZIndex(_selectedBezierLine, _selectedAnchorPoint.Zindex + 1);

                // The side is checked in the order Left, Upper, Right, Lower, and only the first
                // side found in the Tag is used. Inside it, the slot picks the curve and control
                // point: Start1 and Start2 map to BezierPoint1 and BezierPoint2 of the Start
                // curve, End1 and End2 to those of the End curve. If no side or slot matches, the
                // handle keeps its previous coordinates.
                if (_selectedAnchorPoint.Tag.Contains("Left"))
                {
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
                else if (_selectedAnchorPoint.Tag.Contains("Upper"))
                {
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
                else if (_selectedAnchorPoint.Tag.Contains("Right"))
                {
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
                else if (_selectedAnchorPoint.Tag.Contains("Lower"))
                {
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
                // The handle is stacked one level above its anchor so it can still be grabbed
                // where the two overlap.
                _selectedBezierPoint.Zindex = _selectedAnchorPoint.Zindex + 1;

                // The handle's Tag takes the anchor's Key, which links the shared handle to the
                // anchor it currently edits.
                _selectedBezierPoint.Tag = _selectedAnchorPoint.Key;
                // The guide line runs from the control handle (X1, Y1) to the anchor (X2, Y2).
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                // The handle is shown unselected, so only the anchor appears selected after this
                // call.
                _selectedBezierPoint.IsSelected = false;
                _selectedBezierPoint.Move();

                // ベジェラインを常に表示します。
                SetBezierLineVisibility(true);
            }
            else
            {
                // Without bezier, the handle is only deselected and its position is left as it
                // was.
                _selectedBezierPoint.IsSelected = false;
            }
        }

        /// <summary>
        /// ベジェを有効に設定します。
        /// </summary>
        private void EnableBezier()
        {
            // Turns on bezier for the selected anchor. It puts the new control point on the
            // existing edge curve, moves that edge's mid anchor onto the refreshed curve, updates
            // the handle and guide line, and saves the result. It expects _selectedAnchorPoint to
            // be set.
            bool isBezierChanged = false;
            // Holds the mid anchor's position from before the update, so the code can tell
            // afterwards whether the curve really moved it.
            Point bezierPoint = new();
            _selectedAnchorPoint.IsEnableBezier = true;
            // The guide line is stacked one level above the anchor, the same as in
            // ShowSelectedPoint.
            Panel.SetZIndex(_selectedBezierLine, _selectedAnchorPoint.Zindex + 1);

            // Left and Right curves are sampled with false and a fraction of the canvas height;
            // Upper and Lower curves are sampled with true and a fraction of the canvas width.
            if (_selectedAnchorPoint.Tag.Contains("Left"))
            {
                AnchorPoint relatedLineCurve;
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Slot 1 takes the curve point at a quarter of the canvas height and slot 2
                    // the point at three quarters. For example, with height 800, Start1 samples at
                    // 200 and Start2 at 600.
                    _selectedBezierPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.25).Y;
                    // The sampled point becomes the curve's control point, and Refresh is called
                    // before the curve is sampled again for the mid anchor so that the new control
                    // point is used.
                    _bezierLineLeftStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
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

                // Any Start tag realigns the LeftStart3 anchor, including one that matched neither
                // Start1 nor Start2. Single throws if no anchor or more than one anchor has that
                // tag.
                if (_selectedAnchorPoint.Tag.Contains("Start"))
                {
                    relatedLineCurve = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    bezierPoint = new Point(relatedLineCurve.X, relatedLineCurve.Y);
                    // The mid anchor is moved to the refreshed curve at half the canvas height.
                    // For example, with height 800 the curve is sampled at 400.
                    relatedLineCurve.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    relatedLineCurve.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                    relatedLineCurve.Move();

                    // The exact comparison counts any change as a move; if the mid anchor was
                    // already on the refreshed curve, nothing is recalculated later.
                    isBezierChanged =
                        bezierPoint.X != relatedLineCurve.X ||
                        bezierPoint.Y != relatedLineCurve.Y
                         ;

                }
                else if (_selectedAnchorPoint.Tag.Contains("End"))
                {
                    // End tags realign the LeftEnd3 anchor against the left End curve in the same
                    // way.
                    relatedLineCurve = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    bezierPoint = new Point(relatedLineCurve.X, relatedLineCurve.Y);
                    relatedLineCurve.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    relatedLineCurve.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    relatedLineCurve.Move();

                    isBezierChanged =
                    bezierPoint.X != relatedLineCurve.X ||
                    bezierPoint.Y != relatedLineCurve.Y
                    ;

                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Upper"))
            {
                // The Upper edge follows the same steps as Left, but it samples along the canvas
                // width with true.
                AnchorPoint relatedLineCurve;
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // With width 1200, Start1 samples at 300 and Start2 at 900.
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
                    // Start tags realign the UpperStart3 anchor at half the width, for example 600
                    // with width 1200.
                    relatedLineCurve = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    bezierPoint = new Point(relatedLineCurve.X, relatedLineCurve.Y);
                    relatedLineCurve.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    relatedLineCurve.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    relatedLineCurve.Move();

                    isBezierChanged =
                    bezierPoint.X != relatedLineCurve.X ||
                    bezierPoint.Y != relatedLineCurve.Y
                    ;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End"))
                {
                    // End tags realign the UpperEnd3 anchor against the upper End curve.
                    relatedLineCurve = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    bezierPoint = new Point(relatedLineCurve.X, relatedLineCurve.Y);
                    relatedLineCurve.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    relatedLineCurve.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    relatedLineCurve.Move();

                    isBezierChanged =
                     bezierPoint.X != relatedLineCurve.X ||
                     bezierPoint.Y != relatedLineCurve.Y
                     ;
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Right"))
            {
                // The Right edge mirrors the Left handling, sampling along the canvas height with
                // false.
                AnchorPoint relatedLineCurve;
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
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
                    // Start tags realign the RightStart3 anchor; Single needs exactly one anchor
                    // with that tag.
                    relatedLineCurve = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    bezierPoint = new Point(relatedLineCurve.X, relatedLineCurve.Y);
                    relatedLineCurve.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    relatedLineCurve.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    relatedLineCurve.Move();

                    isBezierChanged =
                        bezierPoint.X != relatedLineCurve.X ||
                        bezierPoint.Y != relatedLineCurve.Y
                        ;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End"))
                {
                    // End tags realign the RightEnd3 anchor against the right End curve.
                    relatedLineCurve = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    bezierPoint = new Point(relatedLineCurve.X, relatedLineCurve.Y);
                    relatedLineCurve.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    relatedLineCurve.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    relatedLineCurve.Move();

                    isBezierChanged =
                        bezierPoint.X != relatedLineCurve.X ||
                        bezierPoint.Y != relatedLineCurve.Y
                        ;

                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Lower"))
            {
                // The Lower edge mirrors the Upper handling, sampling along the canvas width with
                // true.
                AnchorPoint relatedLineCurve;
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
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
                    // Start tags realign the LowerStart3 anchor; Single needs exactly one anchor
                    // with that tag.
                    relatedLineCurve = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    bezierPoint = new Point(relatedLineCurve.X, relatedLineCurve.Y);
                    relatedLineCurve.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    relatedLineCurve.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    relatedLineCurve.Move();

                    isBezierChanged =
                       bezierPoint.X != relatedLineCurve.X ||
                       bezierPoint.Y != relatedLineCurve.Y
                       ;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End"))
                {
                    // End tags realign the LowerEnd3 anchor against the lower End curve.
                    relatedLineCurve = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    bezierPoint = new Point(relatedLineCurve.X, relatedLineCurve.Y);
                    relatedLineCurve.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    relatedLineCurve.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    relatedLineCurve.Move();

                    isBezierChanged =
                        bezierPoint.X != relatedLineCurve.X ||
                        bezierPoint.Y != relatedLineCurve.Y
                        ;

                }
            }

            // From here on the steps match the bezier branch of ShowSelectedPoint: the handle goes
            // above the anchor, is linked to the anchor by Key, and the guide line joins the
            // handle to the anchor.
            _selectedBezierPoint.Zindex = _selectedAnchorPoint.Zindex + 1;

            _selectedBezierPoint.Tag = _selectedAnchorPoint.Key;
            _selectedBezierLine.X1 = _selectedBezierPoint.X;
            _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
            _selectedBezierLine.X2 = _selectedAnchorPoint.X;
            _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
            _selectedBezierPoint.IsSelected = false;
            _selectedBezierPoint.Move();

            // ベジェラインを常に表示します。
            SetBezierLineVisibility(true);

            // 対象のスロットに対しての設定情報であることを認識させるため、このタイミングで反映。
            SetEdgeBlendingPos();
            // The updated points and lines are saved after the positions are applied, so the saved
            // state includes the new control point and mid anchor.
            SavePointsAndLines();

            // Projected markers and the per-slot blending are recalculated only when the mid
            // anchor moved, which avoids that work when the curve's shape did not change.
            if (isBezierChanged)
            {
                UpdateProjectingMarkers();
                CalcIndividualBlending();
            }


        }
        #endregion
    }
}
