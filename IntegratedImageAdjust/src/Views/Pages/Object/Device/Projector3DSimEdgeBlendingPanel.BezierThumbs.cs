/*
 * Handles mouse work on the edge-blending canvas for anchor thumbs and for the bezier handle
 * thumbs attached to them. Anchor drags and bezier-handle drags share state: _selectedAnchorPoint,
 * _selectedBezierPoint, _selectedBezierLine, _prePoint and _bezierModeFlg. A handle drag clamps
 * the handle, moves its guide line, and reshapes the curve chosen by the selected anchor's tag. It
 * then re-places that curve's "3" anchor on the curve. When a drag ends, markers and blending are
 * recalculated only if the point really moved from _prePoint. For handles, _prePoint is recorded
 * on left button down, so that handler must run before the drag starts.
 */
using LorviZa.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Thumb = System.Windows.Controls.Primitives.Thumb;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimEdgeBlendingPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Ends an anchor drag. In bezier mode it returns at once and nothing is recalculated here.
        /// Otherwise the marker update and blending calculation run only when the anchor's position
        /// differs from _prePoint, so a click without movement triggers no work.
        /// _selectedAnchorPoint must already be set, because the null-forgiving operator only
        /// silences the warning and a null still throws.
        /// </summary>
        private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (_bezierModeFlg)
            {
                return;
            }

            // The comparison is exact on doubles, so any nonzero shift on either axis counts as a
            // move.
            if (_selectedAnchorPoint!.X != _prePoint.X || _selectedAnchorPoint.Y != _prePoint.Y)
            {
                //投影位置マーカー更新
                UpdateProjectingMarkers();

                //エッジブレンディングを計算します
                CalcIndividualBlending();
            }
        }

        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            var thumb = (Thumb)sender;
            // The anchor is found by matching its Key to the thumb's DataContext text. Single
            // throws unless exactly one anchor has that key, so keys must be unique within
            // _anchorPointList.
            var anchorPoint = _anchorPointList!.Where(o => o.Key == thumb.DataContext.ToString()).Single();

            if (anchorPoint is not null)
            {
                Mouse.SetCursor(anchorPoint.Cursor);
            }
        }

        /// <summary>
        /// Shows or hides the selected bezier handle and its guide line together, so the two never
        /// disagree. Hidden rather than Collapsed keeps the line in layout while invisible. Both
        /// _selectedBezierPoint and _selectedBezierLine must be non-null before calling.
        /// </summary>
        private void SetBezierLineVisibility(bool isVisible)
        {
            if (isVisible)
            {
                _selectedBezierPoint!.IsVisibility = true;
                _selectedBezierLine!.Visibility = Visibility.Visible;
            }
            else
            {
                _selectedBezierPoint!.IsVisibility = false;
                _selectedBezierLine!.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// An anchor's right-click selects it; its menu turns its bezier curve on or off, as the FMP panel's does.
        /// </summary>
        private void AddContentMenu(Thumb m_thumb)
        {
            // The right-button-down handler runs before the context menu opens. This makes the
            // clicked anchor the selected one by the time Enable or Disable acts on
            // _selectedAnchorPoint.
            m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
            // The menu headers are looked up by text key once, when the menu is built.
            var menuItemEnable = new MenuItem { Header = LorviZa.Utilities.LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable") };
            menuItemEnable.Click += Thumb_EnableBezier_Click;
            var menuItemDisable = new MenuItem { Header = LorviZa.Utilities.LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable") };
            menuItemDisable.Click += Thumb_DisableBezier_Click;
            m_thumb.ContextMenu = new ContextMenu { Items = { menuItemEnable, menuItemDisable } };
        }

        private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var thumb = (Thumb)sender;
            // Selection changes on every right-click, even when no menu item is chosen afterwards.
            // Single throws unless exactly one anchor matches the key.
            _selectedAnchorPoint = _anchorPointList!.Where(o => o.Key == thumb.DataContext.ToString()).Single();

            // In bezier mode, a right-click turns bezier on automatically for an anchor that is
            // not a curve-derived "3" point and is not yet enabled. For example, "LeftStart1"
            // qualifies, while "LeftStart3" is skipped because its position is computed from the
            // curve in BezierThumb_DragDelta.
            if (_bezierModeFlg
                && !_selectedAnchorPoint.Tag.Contains("3")
                && !_selectedAnchorPoint!.IsEnableBezier)
            {
                EnableBezier();
            }

            // Runs for every right-click, whether or not bezier was just enabled.
            ShowSelectedPoint();
        }

        private void Thumb_EnableBezier_Click(object sender, RoutedEventArgs e)
        {
            EnableBezier();

        }
        private void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
        {
            DisableBezier();
        }

        /// <summary>
        /// Moves the selection from the anchor to its handle. It stores the handle's position in
        /// _prePoint before the drag begins, so BezierThumb_DragCompleted can tell a real move from
        /// a plain click.
        /// </summary>
        private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _selectedBezierPoint!.IsSelected = true;
            _selectedAnchorPoint!.IsSelected = false;

            _prePoint.X = _selectedBezierPoint.X;
            _prePoint.Y = _selectedBezierPoint.Y;
        }

        private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
        {
            // The cursor is set on every move over a handle, so it stays a hand regardless of what
            // other code set before.
            Mouse.SetCursor(Cursors.Hand);
        }

        private void BezierThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            //ドラッグ(移動)開始した座標から移動した分の座標を計算します。
            _selectedBezierPoint!.X += e.HorizontalChange;
            _selectedBezierPoint!.Y += e.VerticalChange;

            // Clamps the handle so it can sit up to _overViewSize outside the canvas on each side.
            // For example, with canvas width 800 and _overViewSize 100, X is kept in [-100, 900],
            // so a drag to 950 lands at 900. Y is clamped the same way against the canvas height.
            if (_selectedBezierPoint!.X < -1 * _overViewSize)
            {
                _selectedBezierPoint.X = -1 * _overViewSize;
            }
            else if (_selectedBezierPoint.X > _canvas.Width + _overViewSize)
            {
                _selectedBezierPoint.X = _canvas.Width + _overViewSize;
            }
            if (_selectedBezierPoint.Y < -1 * _overViewSize)
            {
                _selectedBezierPoint.Y = -1 * _overViewSize;
            }
            else if (_selectedBezierPoint.Y > _canvas.Height + _overViewSize)
            {
                _selectedBezierPoint.Y = _canvas.Height + _overViewSize;
            }

            // Move is called after clamping, so the clamped position is applied rather than the
            // raw mouse position.
            _selectedBezierPoint.Move();

            // Only the first end of the guide line follows the handle.
            _selectedBezierLine!.X1 = _selectedBezierPoint.X;
            _selectedBezierLine!.Y1 = _selectedBezierPoint.Y;

            // The selected anchor's tag picks the work. The side word (Left, Upper, Right, Lower)
            // picks the edge. Start or End picks one of that edge's two curves, and 1 or 2 picks
            // which control point the handle sets. After Refresh, the curve's "3" anchor is moved
            // onto the recomputed curve. A tag with none of the side words changes no curve, but
            // SetEdgeBlendingPos still runs.
            if (_selectedAnchorPoint!.Tag.Contains("Left"))
            {
                if (_selectedAnchorPoint!.Tag.Contains("Start1"))
                {
                    // The handle's position becomes the curve's first control point. Refresh must
                    // run before GetPoint, so the "3" anchor is placed on the updated shape.
                    _bezierLineLeftStart!.BezierPoint1 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftStart!.Refresh();

                    // Single throws unless exactly one anchor has the tag "LeftStart3".
                    var anchorPointStart = _anchorPointList!.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    // Vertical edges are sampled with false at half the canvas height. With a
                    // height of 1080, the "3" anchor is placed where the curve reaches 540.
                    // GetPoint is called once for X and once for Y.
                    anchorPointStart.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    anchorPointStart.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPointStart.Move();
                }
                else if (_selectedAnchorPoint!.Tag.Contains("Start2"))
                {
                    _bezierLineLeftStart!.BezierPoint2 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftStart!.Refresh();

                    var anchorPointStart = _anchorPointList!.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    anchorPointStart.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    anchorPointStart.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPointStart.Move();
                }
                else if (_selectedAnchorPoint!.Tag.Contains("End1"))
                {
                    // End-curve handles drive _bezierLineLeftEnd and re-place "LeftEnd3" in the
                    // same way the Start branches handle "LeftStart3".
                    _bezierLineLeftEnd!.BezierPoint1 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftEnd!.Refresh();

                    var anchorPointEnd = _anchorPointList!.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    anchorPointEnd.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    anchorPointEnd.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPointEnd.Move();
                }
                else if (_selectedAnchorPoint!.Tag.Contains("End2"))
                {
                    _bezierLineLeftEnd!.BezierPoint2 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftEnd!.Refresh();

                    var anchorPointEnd = _anchorPointList!.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    anchorPointEnd.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    anchorPointEnd.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPointEnd.Move();
                }
            }
            else if (_selectedAnchorPoint!.Tag.Contains("Upper"))
            {
                // Horizontal edges use GetPoint(true, Width / 2), so with a width of 1920 the "3"
                // anchor sits where the curve reaches 960.
                if (_selectedAnchorPoint!.Tag.Contains("Start1"))
                {
                    _bezierLineUpperStart!.BezierPoint1 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperStart!.Refresh();

                    var anchorPointStart = _anchorPointList!.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    anchorPointStart.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    anchorPointStart.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPointStart.Move();
                }
                else if (_selectedAnchorPoint!.Tag.Contains("Start2"))
                {
                    _bezierLineUpperStart!.BezierPoint2 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperStart!.Refresh();

                    var anchorPointStart = _anchorPointList!.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    anchorPointStart.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    anchorPointStart.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPointStart.Move();
                }
                else if (_selectedAnchorPoint!.Tag.Contains("End1"))
                {
                    _bezierLineUpperEnd!.BezierPoint1 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperEnd!.Refresh();

                    var anchorPointEnd = _anchorPointList!.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    anchorPointEnd.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    anchorPointEnd.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPointEnd.Move();
                }
                else if (_selectedAnchorPoint!.Tag.Contains("End2"))
                {
                    _bezierLineUpperEnd!.BezierPoint2 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperEnd!.Refresh();

                    var anchorPointEnd = _anchorPointList!.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    anchorPointEnd.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    anchorPointEnd.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPointEnd.Move();
                }
            }
            else if (_selectedAnchorPoint!.Tag.Contains("Right"))
            {
                // The right edge mirrors the left: it is sampled with false at half the canvas
                // height, updating "RightStart3" or "RightEnd3".
                if (_selectedAnchorPoint!.Tag.Contains("Start1"))
                {
                    _bezierLineRightStart!.BezierPoint1 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightStart!.Refresh();

                    var anchorPointStart = _anchorPointList!.Where(o => o.Tag.Equals("RightStart3")).Single();
                    anchorPointStart.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    anchorPointStart.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPointStart.Move();
                }
                else if (_selectedAnchorPoint!.Tag.Contains("Start2"))
                {
                    _bezierLineRightStart!.BezierPoint2 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightStart!.Refresh();

                    var anchorPointStart = _anchorPointList!.Where(o => o.Tag.Equals("RightStart3")).Single();
                    anchorPointStart.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    anchorPointStart.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPointStart.Move();
                }
                else if (_selectedAnchorPoint!.Tag.Contains("End1"))
                {
                    _bezierLineRightEnd!.BezierPoint1 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightEnd!.Refresh();

                    var anchorPointEnd = _anchorPointList!.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    anchorPointEnd.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    anchorPointEnd.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPointEnd.Move();
                }
                else if (_selectedAnchorPoint!.Tag.Contains("End2"))
                {
                    _bezierLineRightEnd!.BezierPoint2 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightEnd!.Refresh();

                    var anchorPointEnd = _anchorPointList!.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    anchorPointEnd.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    anchorPointEnd.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    anchorPointEnd.Move();
                }
            }
            else if (_selectedAnchorPoint!.Tag.Contains("Lower"))
            {
                // The lower edge mirrors the upper: it is sampled with true at half the canvas
                // width, updating "LowerStart3" or "LowerEnd3".
                if (_selectedAnchorPoint!.Tag.Contains("Start1"))
                {
                    _bezierLineLowerStart!.BezierPoint1 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerStart!.Refresh();

                    var anchorPointStart = _anchorPointList!.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    anchorPointStart.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    anchorPointStart.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPointStart.Move();
                }
                else if (_selectedAnchorPoint!.Tag.Contains("Start2"))
                {
                    _bezierLineLowerStart!.BezierPoint2 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerStart!.Refresh();

                    var anchorPointStart = _anchorPointList!.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    anchorPointStart.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    anchorPointStart.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPointStart.Move();
                }
                else if (_selectedAnchorPoint!.Tag.Contains("End1"))
                {
                    _bezierLineLowerEnd!.BezierPoint1 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerEnd!.Refresh();

                    var anchorPointEnd = _anchorPointList!.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    anchorPointEnd.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    anchorPointEnd.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPointEnd.Move();
                }
                else if (_selectedAnchorPoint!.Tag.Contains("End2"))
                {
                    _bezierLineLowerEnd!.BezierPoint2 = new System.Windows.Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerEnd!.Refresh();

                    var anchorPointEnd = _anchorPointList!.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    anchorPointEnd.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    anchorPointEnd.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    anchorPointEnd.Move();
                }
            }

            // Runs on every drag step, whichever branch was taken, so blending positions track the
            // curve live while markers and blending values wait for the drag to end.
            SetEdgeBlendingPos();
        }

        /// <summary>
        /// Finishes a handle drag. Only when the handle's position differs from the _prePoint
        /// captured on left button down does it call UpdateLocation, then refresh markers, then
        /// recalculate blending, in that order. A click that leaves the handle where it was
        /// triggers none of them.
        /// </summary>
        private void BezierThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {

            if (_selectedBezierPoint!.X != _prePoint.X || _selectedBezierPoint.Y != _prePoint.Y)
            {
                _selectedBezierPoint.UpdateLocation();

                //投影位置マーカー更新
                UpdateProjectingMarkers();

                //エッジブレンディングを計算します
                CalcIndividualBlending();
            }
        }
    }
}
