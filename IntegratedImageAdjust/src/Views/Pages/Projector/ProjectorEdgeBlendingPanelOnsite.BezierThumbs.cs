/*
 * Handles mouse interaction with the anchor thumbs and the Bezier control thumbs on the edge
 * blending canvas. When an anchor drag ends, Thumb_DragCompleted rebuilds the individual data if
 * the anchor moved from _prePoint, stores the adjustment values and sends mode codes through
 * SendMode according to the four side change flags. Right-clicking a thumb stores its anchor in
 * _selectedAnchorPoint, and the context menu then enables only the Bezier action that fits that
 * anchor's current state. Dragging a Bezier thumb moves _selectedBezierPoint, rewrites one control
 * point of the matching curve and moves that curve's middle anchor onto the curve. The Bezier
 * handlers need _selectedAnchorPoint and _selectedBezierPoint to be set beforehand, and both drag
 * paths compare the end position with _prePoint to decide whether anything changed.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Projector;
using Wpf.Ui.Controls;
using MenuItem = System.Windows.Controls.MenuItem;
namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// エッジブレンディング画面の実装クラス。
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : UiPage
    {
        /// <summary>
        /// アンカーポイント操作完了時に呼び出される処理
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // In Bezier mode an anchor drag is not finalized here, and the method stops before any
            // data or undo state is touched.
            if (_bezierModeFlg) return;
            
            // There is nothing to finalize when no anchor was picked up.
            if (_selectedAnchorPoint == null) return;
            
            // Individual data is rebuilt only when the anchor ended somewhere other than
            // _prePoint, so a click without movement leaves it alone.
            if (_selectedAnchorPoint.X != _prePoint.X || _selectedAnchorPoint.Y != _prePoint.Y)
            {
                this.MakeIndividualData();
            }

            // Adjustment values are stored for every completed drag, whether or not the anchor
            // moved, before the undo lock is released.
            SetAdjustmentPointsValueForEbAdjustData();
            
            // Releases the undo lock and clears the in-progress markers so that later changes
            // count as a new operation.
            UndoUtils.UnLock();
            isMidChanged = false;
            isPjEdgeBlendingPanelOnsiteOperat = false;
            
            // Adjustment points report every side whose change flag is set, and each flag raises
            // its own code independently of the others.
            if (_selectedAnchorPoint.Tag.Contains("Adjustment_Points"))
            {
                // Sending runs on a worker task, which clears the flags after the sends. This
                // branch returns at once and skips the undo snapshot and the queued codes below.
                Task.Run(() =>
                {
                    if (_rightChange) this.SendMode.Invoke(25304u);
                    if (_lowerChange) this.SendMode.Invoke(25404u);
                    if (_leftChange)  this.SendMode.Invoke(25104u);
                    if (_upChange)    this.SendMode.Invoke(25204u);
                    _rightChange = false;
                    _leftChange = false;
                    _upChange = false;
                    _lowerChange = false;
                });
                return;
            }
            else
            {
                // Other anchors report only the opposite side: a Left anchor sends when
                // _rightChange is set, Upper with _lowerChange, Right with _leftChange and Lower
                // with _upChange. For example, a LeftStart1 drag with _rightChange and _upChange
                // both true sends only the first code, and the pending _upChange is dropped when
                // the flags are cleared at the end.
                if (_selectedAnchorPoint.Tag.Contains("Left") && _rightChange) this.SendMode.Invoke(25304u);
                if (_selectedAnchorPoint.Tag.Contains("Upper") && _lowerChange) this.SendMode.Invoke(25404u);
                if (_selectedAnchorPoint.Tag.Contains("Right") && _leftChange) this.SendMode.Invoke(25104u);
                if (_selectedAnchorPoint.Tag.Contains("Lower") && _upChange) this.SendMode.Invoke(25204u);
            }

            // When no side flag is set and the undo controls are shown, the earlier data is
            // recorded as undo state instead.
            if(!(_rightChange || _lowerChange || _leftChange || _upChange) && _viewModel.UndoRedoVisibility == Visibility.Visible)
            {
                this.SetMidUndoOldData(false);
            }

            // Each queued code in sendCodesList is sent with the undo lock taken, and the lock is
            // released once after the loop. With an empty list only the unlock runs.
            for (int i = 0; i < sendCodesList.Count; i++)
            {
                UndoUtils.Lock();
                this.SendMode.Invoke(sendCodesList[i]);
            }
            UndoUtils.UnLock();

            // The flags are reset so that the next drag starts with no pending side changes.
            _rightChange = false;
            _leftChange = false;
            _upChange = false;
            _lowerChange = false;
        }
        
        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            Thumb m_thumb = (Thumb)sender;
            
            // The thumb's DataContext text is the anchor key. Single requires exactly one anchor
            // with that key and throws otherwise.
            AnchorPoint target =
            _anchorPointList.Where(o => o.Key == m_thumb.DataContext.ToString())
                .Single();
            
            if (target != null)
            {
                // Each anchor carries its own cursor, which is shown while the mouse is over its
                // thumb.
                Mouse.SetCursor(target.Cursor);
            }
        }
        
        /// <summary>
        /// Set Bezier Control Point  Visibility
        /// </summary>
        /// <param name="isVisible"></param>
        private void SetBezierLineVisibility(bool isVisible)
        {
            // The control point and its guide line are always shown or hidden together. Both
            // _selectedBezierPoint and _selectedBezierLine must already be set.
            if (isVisible)
            {
                _selectedBezierPoint.IsVisibility = true;
                _selectedBezierLine.Visibility = Visibility.Visible;
            }
            else
            {
                _selectedBezierPoint.IsVisibility = false;
                _selectedBezierLine.Visibility = Visibility.Hidden;
            }
        }
        
        /// <summary>
        /// Anchor点のContextMenu 
        /// </summary>
        /// <param name="m_thumb"></param>
        private void AddContentMenu(Thumb m_thumb)
        {
            // The canvas's menu acts on the anchor that a right-click selects.
            m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
        }

        /// <summary>
        /// 右クリックContextMenu開く時発生。Bezier EnableでDisableが、Bezier DisableでEnableが可能。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The headers of the first two items are rewritten from the current language text each
            // time the menu opens, so the header comparisons below match that same text. The menu
            // needs at least two items, and both must be MenuItem for these casts.
            ContextMenu menu = (ContextMenu)sender;
            ((MenuItem)(menu.Items[0])).Header = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);
            ((MenuItem)(menu.Items[1])).Header = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);

            // An anchor that already has Bezier enabled can only be disabled, and one without it
            // can only be enabled. Items with other headers keep their state.
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                foreach (object item in menu.Items)
                {
                    if (item is MenuItem menuItem)
                    {
                        if (LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable).Equals(menuItem.Header.ToString()))
                        {
                            menuItem.IsEnabled = false;
                        }else if (LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable).Equals(menuItem.Header.ToString()))
                        {
                            menuItem.IsEnabled = true;
                        }
                    }
                    else
                    {
                        // An item that is not a MenuItem is reported to the error log with its
                        // location, through an exception that is thrown and caught at once, and is
                        // otherwise skipped.
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
            }
            else
            {
                // This branch mirrors the one above with the enabled states swapped.
                foreach (object item in menu.Items)
                {
                    if (item is MenuItem menuItem)
                    {
                        if (LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable).Equals(menuItem.Header.ToString()))
                        {
                            menuItem.IsEnabled = true;
                        }else if (LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable).Equals(menuItem.Header.ToString()))
                        {
                            menuItem.IsEnabled = false;
                        }
                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
            }
        }

        private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Thumb m_thumb = (Thumb)sender;
            
            // A right-click makes this thumb's anchor the selected one, and the context menu and
            // the Bezier handlers then act on it.
            _selectedAnchorPoint =
            _anchorPointList.Where(o => o.Key == m_thumb.DataContext.ToString())
                .Single();
            
            // In Bezier mode, a right-click on an anchor whose tag has no "3" and whose Bezier is
            // not yet enabled turns Bezier on directly. Anchors tagged with "3" are the curve
            // midpoints that BezierThumb_DragDelta positions.
            if(_bezierModeFlg && !_selectedAnchorPoint.Tag.Contains("3") && !_selectedAnchorPoint.IsEnableBezier)EnableBezier();
            
            // The selection display is refreshed in every case, whether or not Bezier was enabled.
            ShowSelectedPoint();
        }

        /// <summary>
        /// The menu handlers act on _selectedAnchorPoint, which the preceding right-click set.
        /// </summary>
        private void Thumb_EnableBezier_Click(object sender, RoutedEventArgs e)
        {
            this.EnableBezier();
        }

        private void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
        {
            this.DisableBezier();
        }
        private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing a Bezier thumb moves the selection from the anchor to its control point and
            // records the start position for the change check in BezierThumb_DragCompleted.
            _selectedBezierPoint.IsSelected = true;
            _selectedAnchorPoint.IsSelected = false;
            _prePoint.X = _selectedBezierPoint.X;
            _prePoint.Y = _selectedBezierPoint.Y;
        }

        private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
        {
            // Bezier thumbs always show the hand cursor, unlike anchors, which use their own.
            Mouse.SetCursor(Cursors.Hand);
        }

        private void BezierThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The point follows the raw drag delta, and then each axis is clamped to the canvas
            // extended by _overViewSize on every side. With a 1920x1080 canvas and an
            // _overViewSize of 100, X stays within -100..2020 and Y within -100..1180, so a drag
            // to X = 2100 stops at 2020.
            _selectedBezierPoint.X += e.HorizontalChange;
            _selectedBezierPoint.Y += e.VerticalChange;

            if (this._selectedBezierPoint.X < -1.0 * _overViewSize)
            {
                _selectedBezierPoint.X = -1.0 * _overViewSize;
            }
            else if (this._selectedBezierPoint.X > this._canvas.Width + _overViewSize)
            {
                _selectedBezierPoint.X = this._canvas.Width + _overViewSize;
            }

            if (this._selectedBezierPoint.Y < -1.0 * _overViewSize)
            {
                _selectedBezierPoint.Y = -1.0 * _overViewSize;
            }
            else if (this._selectedBezierPoint.Y > this._canvas.Height + _overViewSize)
            {
                _selectedBezierPoint.Y = this._canvas.Height + _overViewSize;
            }

            // Move repositions the thumb, and the first end of the guide line is set to the same
            // coordinates.
            _selectedBezierPoint.Move();
            _selectedBezierLine.X1 = _selectedBezierPoint.X;
            _selectedBezierLine.Y1 = _selectedBezierPoint.Y;

            // The anchor's tag chooses the curve. The side name picks Left, Upper, Right or Lower,
            // Start or End picks that side's start or end curve, and the digit picks which control
            // point the drag replaces, 1 for BezierPoint1 and 2 for BezierPoint2. A tag that
            // matches none of these changes no curve, but the edge positions are still recomputed.
            if (_selectedAnchorPoint.Tag.Contains("Left"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // After the control point changes, the curve is refreshed and the matching "3"
                    // anchor is moved onto it. Left and right curves are sampled with false at
                    // half the canvas height, so with a 1080-high canvas LeftStart3 lands at the
                    // curve point for 540.
                    _bezierLineLeftStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftStart.Refresh();

                    // Single needs exactly one anchor tagged LeftStart3. GetPoint is called once
                    // for each coordinate.
                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("LeftStart3"))
                        .Single();
                    point.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    point.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                    point.Move();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    // These are the same steps with the second control point of the left start
                    // curve.
                    _bezierLineLeftStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftStart.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("LeftStart3"))
                        .Single();
                    point.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    point.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                    point.Move();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    // End1 and End2 work on the left end curve and keep LeftEnd3 on it.
                    _bezierLineLeftEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftEnd.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("LeftEnd3"))
                        .Single();
                    point.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    point.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    point.Move();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _bezierLineLeftEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftEnd.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("LeftEnd3"))
                        .Single();
                    point.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    point.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    point.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Upper"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Upper curves are sampled with true at half the canvas width, which is the
                    // horizontal counterpart of the left side.
                    _bezierLineUpperStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperStart.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("UpperStart3"))
                        .Single();
                    point.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    point.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    point.Move();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _bezierLineUpperStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperStart.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("UpperStart3"))
                        .Single();
                    point.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    point.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    point.Move();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _bezierLineUpperEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperEnd.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("UpperEnd3"))
                        .Single();
                    point.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    point.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    point.Move();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _bezierLineUpperEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperEnd.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("UpperEnd3"))
                        .Single();
                    point.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    point.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    point.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Right"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // The right side mirrors the left one, using the right curves and the
                    // RightStart3 and RightEnd3 anchors.
                    _bezierLineRightStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightStart.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("RightStart3"))
                        .Single();
                    point.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    point.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    point.Move();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _bezierLineRightStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightStart.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("RightStart3"))
                        .Single();
                    point.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    point.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    point.Move();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _bezierLineRightEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightEnd.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("RightEnd3"))
                        .Single();
                    point.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    point.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    point.Move();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _bezierLineRightEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightEnd.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("RightEnd3"))
                        .Single();
                    point.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    point.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    point.Move();
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Lower"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // The lower side mirrors the upper one, using the lower curves and the
                    // LowerStart3 and LowerEnd3 anchors.
                    _bezierLineLowerStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerStart.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("LowerStart3"))
                        .Single();
                    point.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    point.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    point.Move();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _bezierLineLowerStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerStart.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("LowerStart3"))
                        .Single();
                    point.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    point.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    point.Move();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _bezierLineLowerEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerEnd.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("LowerEnd3"))
                        .Single();
                    point.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    point.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    point.Move();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _bezierLineLowerEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerEnd.Refresh();

                    AnchorPoint point = _anchorPointList
                        .Where(o => o.Tag.Equals("LowerEnd3"))
                        .Single();
                    point.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    point.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    point.Move();
                }
            }
            
            // The edge blending positions are recomputed on every drag step, so the display
            // follows the curve while it is being dragged.
            this.SetEdgeBlendingPos();
        }

        private void BezierThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The new location is committed and the individual data rebuilt only when the control
            // point ended somewhere other than its press position. A click without movement
            // changes nothing.
            if(_selectedBezierPoint.X != _prePoint.X || _selectedBezierPoint.Y != _prePoint.Y){
                _selectedBezierPoint.UpdateLocation();
                MakeIndividualData();
            }
        }
    }
}
