/*
 * Turns off Bezier editing for the selected anchor point and straightens the matching curve of the
 * edge-blending outline. The anchor's Tag picks one of eight curves (a Start or an End line on the
 * Left, Upper, Right or Lower side) and one of that curve's two control points. That control point
 * is collapsed back onto its endpoint, the curve is sampled at the middle of the canvas, and the
 * paired "3" anchor is moved to the sampled point. The Bezier lines are then hidden and positions
 * are recomputed and saved. Projecting markers and individual blending are recalculated only when
 * that mid anchor actually changed position.
 */
using System;
using System.Linq;
using System.Windows;
using LorviZa.Controls;
using Wpf.Ui.Controls;
using LorviZa.Views.Pages.FMP;
using GarvoLio;
using IIAService;
using System.Linq.Expressions;
using System.Windows.Media.TextFormatting;
using System.Collections.Concurrent;
namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// EdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpEdgeBlendingPanel : UiPage
    {
        /// <summary>
        /// _selectedAnchorPoint and its Tag must be non-null. If the Tag matches none of the side
        /// or point names, IsEnableBezier is still cleared and the hide, reposition and save calls
        /// still run, with isMove left false.
        /// </summary>
        private void DisableBezier()
        {
            // Stays false unless a branch runs and the mid anchor ends up at different
            // coordinates; it gates the two recalculation calls at the end of the method.
            var isMove = false;
            // Starts at (0,0) and is overwritten inside whichever branch runs. It is only read
            // inside a branch, so this initial value never reaches the comparison.
            Point beforeMovePoint = new Point();

            // Cleared before any Tag test, so the flag is off even when no branch matches.
            _selectedAnchorPoint.IsEnableBezier = false;
            // Side tests use Contains in the order Left, Upper, Right, Lower, and the first match
            // wins. The inner tests check Start1, Start2, End1 and End2 in that order, with the
            // first match winning.
            if (_selectedAnchorPoint.Tag.Contains("Left"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Setting the first control point equal to the first endpoint removes that
                    // control point's pull on the curve. The Start2 branch does the same for the
                    // second control point, and both branches then re-place the same LeftStart3
                    // anchor.
                    _bezierLineLeftStart.BezierPoint1 = _bezierLineLeftStart.Point1;
                    _bezierLineLeftStart.Refresh();

                    // Equals is an exact match, unlike the Contains tests above. Single throws if
                    // no anchor, or more than one, carries exactly this Tag, so the list must hold
                    // exactly one LeftStart3 entry.
                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();

                    // The position is captured before the move so it can be compared afterwards.
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    // The curve is evaluated after the control point is reset, so the new position
                    // lies on the straightened curve. Left and Right curves are sampled with false
                    // and half the canvas height, and Upper and Lower curves with true and half
                    // the canvas width. GetPoint is called once for X and again for Y.
                    targetAnchor.X = (_bezierLineLeftStart.GetPoint(false, _canvas.Height / 2)).X;
                    targetAnchor.Y = (_bezierLineLeftStart.GetPoint(false, _canvas.Height / 2)).Y;
                    // Move is called only after both coordinates have been assigned.
                    targetAnchor.Move();
                    // This is an exact double comparison. For example, if the anchor was at (120,
                    // 540) and the straightened curve yields (120, 540) again, isMove is false and
                    // the marker and blending updates are skipped. Any difference in either
                    // coordinate, however small, sets it true.
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    // Same steps as Start1 but for the second control point; the result again
                    // lands on LeftStart3.
                    _bezierLineLeftStart.BezierPoint2 = _bezierLineLeftStart.Point2;
                    _bezierLineLeftStart.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = (_bezierLineLeftStart.GetPoint(false, _canvas.Height / 2)).X;
                    targetAnchor.Y = (_bezierLineLeftStart.GetPoint(false, _canvas.Height / 2)).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // The End curve uses its own line and pairs with LeftEnd3 rather than
                    // LeftStart3.
                    _bezierLineLeftEnd.BezierPoint1 = _bezierLineLeftEnd.Point1;
                    _bezierLineLeftEnd.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = (_bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2)).X;
                    targetAnchor.Y = (_bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2)).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _bezierLineLeftEnd.BezierPoint2 = _bezierLineLeftEnd.Point2;
                    _bezierLineLeftEnd.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    targetAnchor.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Upper"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Upper curves follow the same pattern but are sampled with true and half the
                    // canvas width instead of half the height.
                    _bezierLineUpperStart.BezierPoint1 = _bezierLineUpperStart.Point1;
                    _bezierLineUpperStart.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    targetAnchor.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _bezierLineUpperStart.BezierPoint2 = _bezierLineUpperStart.Point2;
                    _bezierLineUpperStart.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    targetAnchor.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // The Upper End curve re-places UpperEnd3.
                    _bezierLineUpperEnd.BezierPoint1 = _bezierLineUpperEnd.Point1;
                    _bezierLineUpperEnd.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    targetAnchor.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _bezierLineUpperEnd.BezierPoint2 = _bezierLineUpperEnd.Point2;
                    _bezierLineUpperEnd.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    targetAnchor.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Right"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Right curves mirror the Left ones, sampled with false and half the canvas
                    // height.
                    _bezierLineRightStart.BezierPoint1 = _bezierLineRightStart.Point1;
                    _bezierLineRightStart.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    targetAnchor.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _bezierLineRightStart.BezierPoint2 = _bezierLineRightStart.Point2;
                    _bezierLineRightStart.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    targetAnchor.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // The Right End curve re-places RightEnd3.
                    _bezierLineRightEnd.BezierPoint1 = _bezierLineRightEnd.Point1;
                    _bezierLineRightEnd.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    targetAnchor.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _bezierLineRightEnd.BezierPoint2 = _bezierLineRightEnd.Point2;
                    _bezierLineRightEnd.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    targetAnchor.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Lower"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Lower curves mirror the Upper ones, sampled with true and half the canvas
                    // width.
                    _bezierLineLowerStart.BezierPoint1 = _bezierLineLowerStart.Point1;
                    _bezierLineLowerStart.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    targetAnchor.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _bezierLineLowerStart.BezierPoint2 = _bezierLineLowerStart.Point2;
                    _bezierLineLowerStart.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    targetAnchor.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // The Lower End curve re-places LowerEnd3.
                    _bezierLineLowerEnd.BezierPoint1 = _bezierLineLowerEnd.Point1;
                    _bezierLineLowerEnd.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    targetAnchor.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    targetAnchor.Move();
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _bezierLineLowerEnd.BezierPoint2 = _bezierLineLowerEnd.Point2;
                    _bezierLineLowerEnd.Refresh();

                    var targetAnchor = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    beforeMovePoint = new Point(targetAnchor.X, targetAnchor.Y);

                    targetAnchor.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    targetAnchor.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    targetAnchor.Move();
                    // At most one branch runs, so isMove reflects only the single mid anchor that
                    // branch moved.
                    isMove = (beforeMovePoint.X != targetAnchor.X || beforeMovePoint.Y != targetAnchor.Y);
                }
            }

            // These three calls run on every path, whether or not a branch matched or anything
            // moved.
            SetBezierLineVisibility(false);
            SetEdgeBlendingPos();
            // Saving comes after the control point reset and the anchor move, so those values are
            // already in place when SavePointsAndLines runs.
            SavePointsAndLines();
            // When the mid anchor stayed where it was, the projecting markers and individual
            // blending are left as they were.
            if (isMove)
            {
                UpdateProjectingMarkers();
                // Runs after UpdateProjectingMarkers, in the same order every time isMove is true.
                CalcIndividualBlending();
            }
        }

    }
}
