/*
 * Turns off the Bezier handle of the selected anchor point and reshapes the blending curve to
 * match. The anchor's Tag picks one of eight curve lines (start and end lines on the left, upper,
 * right and lower sides) and which of its two control points to collapse onto the matching
 * endpoint. After the line is refreshed, the single anchor tagged with that side, Start or End,
 * and 3 is placed back onto the curve by sampling it at the canvas midpoint. The blending area is
 * then redrawn and saved on every call. Projecting markers and per-projection blending are
 * recalculated only when that anchor's position actually changed.
 */
using LorviZa.Controls;
using System.Linq;
using System.Windows;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimEdgeBlendingPanel
    {
        #region AnchorPointのベジェ無効化
        /// <summary>
        /// 選択中のAnchorPointのベジェを無効にする処理
        /// </summary>
        private void DisableBezier()
        {
            // 現在表示しているキャリブレーション画面の投影箇所のマーカを更新するか
            bool isRefreshCalibrationContent = false;

            // Starts at (0,0), but each branch overwrites it with the target anchor's position
            // before comparing, so the default value is never used in a comparison.
            var oldPoint = new Point();
            // Cleared before the Tag is inspected, so the flag goes off even when the Tag matches
            // no branch below; _selectedAnchorPoint and its Tag must be non-null, or this line or
            // the first Contains call throws.
            _selectedAnchorPoint.IsEnableBezier = false;

            // 左カーブ
            if (_selectedAnchorPoint.Tag.Contains("Left"))
            {
                // 左カーブの開始点1
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Sides are tested in the order Left, Upper, Right, Lower and handles in the
                    // order Start1, Start2, End1, End2, all by case-sensitive substring, so the
                    // first match wins; setting BezierPoint1 equal to Point1 collapses the first
                    // control handle onto the line's first endpoint.
                    _bezierLineLeftStart.BezierPoint1 = _bezierLineLeftStart.Point1;
                    // Redraws the left start line with its collapsed handle before the dependent
                    // anchor is repositioned on it.
                    _bezierLineLeftStart.Refresh();
                    // Single throws InvalidOperationException when no anchor, or more than one,
                    // carries exactly the tag LeftStart3, so the list must hold one such anchor;
                    // Equals here is an exact match, unlike the Contains tests above.
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("LeftStart3"))
                            .Single();
                    // The position is captured before any change so the move can be detected after
                    // Move.
                    oldPoint = new Point(target.X, target.Y);
                    // Left and right lines are sampled with false and half the canvas height; for
                    // a canvas 1080 high the query value is 540. X and Y each come from their own
                    // identical call.
                    target.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    target.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                    // Applies the newly set X and Y to the anchor; both coordinates are assigned
                    // first so the anchor moves once to the final point.
                    target.Move();
                    // Uses exact double comparison, so any change in either coordinate, however
                    // small, sets the flag, and an anchor that lands where it already was leaves
                    // it false; only one branch runs per call, so plain assignment loses no
                    // earlier result.
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
                // 左カーブの開始点2
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    // Same steps as Start1, but the second handle collapses onto Point2; the
                    // anchor to move is still LeftStart3 because both handles shape the same start
                    // line.
                    _bezierLineLeftStart.BezierPoint2 = _bezierLineLeftStart.Point2;
                    _bezierLineLeftStart.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("LeftStart3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    target.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    target.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
                // 左カーブの終了点1
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // End handles work on the left end line and re-place LeftEnd3 instead of
                    // LeftStart3.
                    _bezierLineLeftEnd.BezierPoint1 = _bezierLineLeftEnd.Point1;
                    _bezierLineLeftEnd.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("LeftEnd3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    target.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    target.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
                // 左カーブの終了点2
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    // Second handle of the left end line, collapsed onto Point2, again re-placing
                    // LeftEnd3.
                    _bezierLineLeftEnd.BezierPoint2 = _bezierLineLeftEnd.Point2;
                    _bezierLineLeftEnd.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("LeftEnd3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    target.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    target.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
            }
            // 上カーブ
            else if (_selectedAnchorPoint.Tag.Contains("Upper"))
            {
                // 上カーブの開始点1
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Upper lines follow the same collapse, refresh and re-place sequence as the
                    // left side, with UpperStart3 as the dependent anchor.
                    _bezierLineUpperStart.BezierPoint1 = _bezierLineUpperStart.Point1;
                    _bezierLineUpperStart.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("UpperStart3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    // Upper and lower lines are sampled with true and half the canvas width
                    // instead of the height; a canvas 1920 wide gives a query value of 960.
                    target.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    target.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
                // 上カーブの開始点2
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    // Second handle of the upper start line; the anchor moved is still
                    // UpperStart3.
                    _bezierLineUpperStart.BezierPoint2 = _bezierLineUpperStart.Point2;
                    _bezierLineUpperStart.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("UpperStart3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    target.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    target.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
                // 上カーブの終了点1
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // End handles on the upper side reshape the upper end line and re-place
                    // UpperEnd3.
                    _bezierLineUpperEnd.BezierPoint1 = _bezierLineUpperEnd.Point1;
                    _bezierLineUpperEnd.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("UpperEnd3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    target.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    target.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
                // 上カーブの終了点2
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    // Second handle of the upper end line, collapsed onto Point2.
                    _bezierLineUpperEnd.BezierPoint2 = _bezierLineUpperEnd.Point2;
                    _bezierLineUpperEnd.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("UpperEnd3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    target.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    target.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
            }
            // 右カーブ
            else if (_selectedAnchorPoint.Tag.Contains("Right"))
            {
                // 右カーブの開始点1
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Right lines mirror the left side, including sampling at half the canvas
                    // height, with RightStart3 as the dependent anchor.
                    _bezierLineRightStart.BezierPoint1 = _bezierLineRightStart.Point1;
                    _bezierLineRightStart.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("RightStart3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    // Same height-based query as the left side, so a 1080-high canvas again gives
                    // 540.
                    target.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    target.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
                // 右カーブの開始点2
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    // Second handle of the right start line; RightStart3 is still the anchor
                    // moved.
                    _bezierLineRightStart.BezierPoint2 = _bezierLineRightStart.Point2;
                    _bezierLineRightStart.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("RightStart3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    target.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    target.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
                // 右カーブの終了点1
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // End handles on the right side reshape the right end line and re-place
                    // RightEnd3.
                    _bezierLineRightEnd.BezierPoint1 = _bezierLineRightEnd.Point1;
                    _bezierLineRightEnd.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("RightEnd3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    target.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    target.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
                // 右カーブの終了点2
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    // Second handle of the right end line, collapsed onto Point2.
                    _bezierLineRightEnd.BezierPoint2 = _bezierLineRightEnd.Point2;
                    _bezierLineRightEnd.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("RightEnd3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    target.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    target.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
            }
            // 下カーブ
            else if (_selectedAnchorPoint.Tag.Contains("Lower"))
            {
                // 下カーブの開始点1
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Lower lines mirror the upper side, including sampling at half the canvas
                    // width, with LowerStart3 as the dependent anchor.
                    _bezierLineLowerStart.BezierPoint1 = _bezierLineLowerStart.Point1;
                    _bezierLineLowerStart.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("LowerStart3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    // Same width-based query as the upper side, so a 1920-wide canvas again gives
                    // 960.
                    target.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    target.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
                // 下カーブの開始点2
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    // Second handle of the lower start line; LowerStart3 is still the anchor
                    // moved.
                    _bezierLineLowerStart.BezierPoint2 = _bezierLineLowerStart.Point2;
                    _bezierLineLowerStart.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("LowerStart3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    target.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    target.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
                // 下カーブの終了点1
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // End handles on the lower side reshape the lower end line and re-place
                    // LowerEnd3.
                    _bezierLineLowerEnd.BezierPoint1 = _bezierLineLowerEnd.Point1;
                    _bezierLineLowerEnd.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("LowerEnd3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    target.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    target.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
                // 下カーブの終了点2
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    // Second handle of the lower end line, collapsed onto Point2.
                    _bezierLineLowerEnd.BezierPoint2 = _bezierLineLowerEnd.Point2;
                    _bezierLineLowerEnd.Refresh();
                    var target = _anchorPointList
                            .Where(o => o.Tag.Equals("LowerEnd3"))
                            .Single();
                    oldPoint = new Point(target.X, target.Y);
                    target.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    target.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    target.Move();
                    isRefreshCalibrationContent = (oldPoint.X != target.X || oldPoint.Y != target.Y);
                }
            }

            //ブレンディング領域の表示を更新
            SetBezierLineVisibility(false);
            // Hiding the Bezier lines and recomputing the blending position run on every call,
            // even when the Tag matched no inner branch. For example, a tag such as LeftStart3
            // contains Start3 but none of Start1, Start2, End1 or End2, so no line changes and the
            // flag stays false.
            SetEdgeBlendingPos();

            //ブレンディング領域設定値を保存
            SavePointsAndLines();

            // Saving runs before this check, so settings are stored even when the anchor did not
            // move; the marker update and then the individual blending recalculation run only when
            // the flag was set.
            if (isRefreshCalibrationContent)
            {
                //現在表示しているキャリブレーション画面の投影箇所のマーカを更新
                UpdateProjectingMarkers();

                //投影個別のブレンド結果を再計算
                CalcIndividualBlending();
            }
        }

        #endregion
    }
}
