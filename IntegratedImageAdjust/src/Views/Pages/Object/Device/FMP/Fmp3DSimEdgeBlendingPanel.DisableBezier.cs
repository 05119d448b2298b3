/*
 * Turns off Bézier editing for the currently selected anchor point and flattens the matching edge
 * curve of the edge-blending panel. The anchor's Tag picks both the side (Left, Upper, Right or
 * Lower) and the control handle (Start1, Start2, End1 or End2). The chosen handle is snapped onto
 * its segment endpoint, the curve is redrawn, and the side's midpoint anchor (tag ending in "3")
 * is moved onto the new curve. The method then always hides the Bézier lines, repositions the edge
 * blending and saves, and it recomputes markers and blending only when that midpoint anchor
 * actually moved.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;

using log4net;

using Wpf.Ui.Controls;

using LorviZa.Controls;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3D_Sim_EdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimEdgeBlendingPanel : UiPage
    {
        #region メソッド
        #region コントロールイベント用メソッド
        #region マウスイベント
        /// <summary>
        /// 選択中のアンカーポイントのベジェ制御を無効にし、ベジェ曲線を直線に戻す
        /// </summary>
        private void DisableBezier()
        {
            // Set by whichever single branch runs and read only at the end; it stays false when
            // the Tag matches no side/handle pair, so the marker and blending recalculation is
            // skipped in that case.
            bool isUpdated = false;
            // Holds the midpoint anchor's coordinates from before the move, so the branch can tell
            // whether flattening the curve shifted it.
            var prevPos = new Point();

            // Cleared before any Tag test, so the anchor loses its Bézier state even when none of
            // the branches below matches. A null _selectedAnchorPoint throws here, so a selection
            // must exist before this is called.
            _selectedAnchorPoint.IsEnableBezier = false;

            // Side dispatch uses substring tests in the order Left, Upper, Right, Lower, and only
            // the first side whose name appears in the Tag is handled.
            if (_selectedAnchorPoint.Tag.Contains("Left"))
            {
                // Start1/Start2 handles belong to the start segment and End1/End2 to the end
                // segment; each of them recenters that segment's "3" anchor.
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Making the control point equal to its endpoint removes the pull of this
                    // handle, which straightens that end of the curve.
                    _bezierLineLeftStart.BezierPoint1 = _bezierLineLeftStart.Point1;
                    // Redraw before sampling, so GetPoint below reads the flattened shape.
                    _bezierLineLeftStart.Refresh();

                    // Single() throws if no anchor or more than one anchor carries this exact tag,
                    // so the list must hold exactly one "LeftStart3".
                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    // Vertical sides pass false together with half the canvas height; with a
                    // 600-high canvas the anchor is placed at the curve's point for 300.
                    anchorPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    anchorPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                    // Move is called after both X and Y are assigned, so the anchor is drawn once
                    // at its final spot.
                    anchorPoint.Move();
                    // Exact floating-point comparison: any difference at all, however small,
                    // counts as an update.
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    // Same flow as Start1, but the second control point is snapped onto Point2
                    // instead.
                    _bezierLineLeftStart.BezierPoint2 = _bezierLineLeftStart.Point2;
                    _bezierLineLeftStart.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    anchorPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // End-segment handles flatten _bezierLineLeftEnd and recenter "LeftEnd3"
                    // instead of the start segment.
                    _bezierLineLeftEnd.BezierPoint1 = _bezierLineLeftEnd.Point1;
                    _bezierLineLeftEnd.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    anchorPoint.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    // Second handle of the left end segment, snapped onto Point2.
                    _bezierLineLeftEnd.BezierPoint2 = _bezierLineLeftEnd.Point2;
                    _bezierLineLeftEnd.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    anchorPoint.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Upper"))
            {
                // Horizontal sides follow the same steps, but sample the curve with true and half
                // the canvas width.
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    _bezierLineUpperStart.BezierPoint1 = _bezierLineUpperStart.Point1;
                    _bezierLineUpperStart.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    // For an 800-wide canvas the "UpperStart3" anchor lands on the upper start
                    // curve's point for 400.
                    anchorPoint.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    anchorPoint.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    // Second handle of the upper start segment, snapped onto Point2.
                    _bezierLineUpperStart.BezierPoint2 = _bezierLineUpperStart.Point2;
                    _bezierLineUpperStart.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    anchorPoint.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // Upper end segment: _bezierLineUpperEnd is flattened and "UpperEnd3" is
                    // recentered.
                    _bezierLineUpperEnd.BezierPoint1 = _bezierLineUpperEnd.Point1;
                    _bezierLineUpperEnd.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    anchorPoint.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    // Second handle of the upper end segment, snapped onto Point2.
                    _bezierLineUpperEnd.BezierPoint2 = _bezierLineUpperEnd.Point2;
                    _bezierLineUpperEnd.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    anchorPoint.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Right"))
            {
                // Right side mirrors the left side, using false and half the canvas height.
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    _bezierLineRightStart.BezierPoint1 = _bezierLineRightStart.Point1;
                    _bezierLineRightStart.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    anchorPoint.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    // Second handle of the right start segment, snapped onto Point2.
                    _bezierLineRightStart.BezierPoint2 = _bezierLineRightStart.Point2;
                    _bezierLineRightStart.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    anchorPoint.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // Right end segment: _bezierLineRightEnd is flattened and "RightEnd3" is
                    // recentered.
                    _bezierLineRightEnd.BezierPoint1 = _bezierLineRightEnd.Point1;
                    _bezierLineRightEnd.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    anchorPoint.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    // Second handle of the right end segment, snapped onto Point2.
                    _bezierLineRightEnd.BezierPoint2 = _bezierLineRightEnd.Point2;
                    _bezierLineRightEnd.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    anchorPoint.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Lower"))
            {
                // Lower side mirrors the upper side, using true and half the canvas width.
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    _bezierLineLowerStart.BezierPoint1 = _bezierLineLowerStart.Point1;
                    _bezierLineLowerStart.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    anchorPoint.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    // Second handle of the lower start segment, snapped onto Point2.
                    _bezierLineLowerStart.BezierPoint2 = _bezierLineLowerStart.Point2;
                    _bezierLineLowerStart.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    anchorPoint.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // Lower end segment: _bezierLineLowerEnd is flattened and "LowerEnd3" is
                    // recentered.
                    _bezierLineLowerEnd.BezierPoint1 = _bezierLineLowerEnd.Point1;
                    _bezierLineLowerEnd.Refresh();

                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    anchorPoint.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    // Second handle of the lower end segment, snapped onto Point2.
                    _bezierLineLowerEnd.BezierPoint2 = _bezierLineLowerEnd.Point2;
                    _bezierLineLowerEnd.Refresh();
                    
                    var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    prevPos = new Point(anchorPoint.X, anchorPoint.Y);
                    anchorPoint.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    anchorPoint.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPoint.Move();
                    isUpdated = (prevPos.X != anchorPoint.X) || (prevPos.Y != anchorPoint.Y) ? true : false;
                }
            }

            // Runs whichever branch was taken, and also when none was, so the Bézier guide lines
            // are hidden after every call.
            SetBezierLineVisibility(false);
            // Repositions the edge blending from the now-updated curves and anchors; this happens
            // before saving so the saved state includes it.
            SetEdgeBlendingPos();

            // Persists the points and lines on every call, since the Bézier flag and the curve
            // control points may have changed even when the midpoint anchor stayed put.
            SavePointsAndLines();
            // Recalculation is limited to the case where the midpoint anchor's coordinates
            // changed; otherwise the existing markers and blending are kept.
            if (isUpdated)
            {
                // Projecting markers are refreshed first, ahead of the blending recalculation.
                UpdateProjectingMarkers();
                // Blending is recomputed last, after the markers and the saved points reflect the
                // straightened curve.
                CalcIndividualBlending();
            }
        }
        #endregion マウスイベント
        #endregion コントロールイベント用メソッド
        #endregion メソッド
    }
}
