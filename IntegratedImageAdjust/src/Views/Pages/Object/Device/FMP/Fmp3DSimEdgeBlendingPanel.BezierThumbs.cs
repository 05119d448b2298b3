/*
 * Handles mouse interaction for the anchor-point thumbs and the Bezier control-point thumbs on the
 * edge-blending canvas. Right-clicking an anchor thumb selects that anchor and opens its
 * Enable/Disable Bezier context menu, kept inside the grid. In Bezier mode, the right-click also
 * turns on the Bezier for an anchor whose Tag has no "3". Dragging a Bezier thumb keeps it within
 * the canvas plus an _overViewSize margin and writes it into one of eight Bezier lines chosen by
 * the selected anchor's Tag. It then moves the matching "3" anchor onto that curve. The handlers
 * share _selectedAnchorPoint, _selectedBezierPoint and _prePoint, and drag completion compares the
 * final position against _prePoint to decide whether markers and blending are recalculated.
 */
using log4net;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace LorviZa.Views.Pages.Object.Device.FMP;

/// <summary>
/// Interaction logic for Fmp3DSimEdgeBlendingPanel.xaml
/// </summary>
public partial class Fmp3DSimEdgeBlendingPanel : Wpf.Ui.Controls.UiPage
{
    #region AnchorPoint

    #region Common
    /// <summary>
    /// In Bezier mode an anchor drag ends without recalculation. Otherwise markers and blending are
    /// recomputed only if the selected anchor ended somewhere other than _prePoint, so a click
    /// without movement costs nothing.
    /// </summary>
    private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
    {
        if (_bezierModeFlg)
        {
            return;
        }

        if (_selectedAnchorPoint.X != _prePoint.X || _selectedAnchorPoint.Y != _prePoint.Y)
        {
            UpdateProjectingMarkers();
            CalcIndividualBlending();
        }
    }
    private void Thumb_MouseMove(object sender, MouseEventArgs e)
    {
        var thumb = (Thumb)sender;

        // Finds the anchor whose Key equals the thumb's DataContext text; Single requires exactly
        // one such anchor, and its own Cursor is shown while hovering.
        var anchorPoint = _anchorPointList.Where(o => o.Key == thumb.DataContext.ToString()).Single();
        if (anchorPoint != null)
        {
            Mouse.SetCursor(anchorPoint.Cursor);
        }
    }

    #endregion

    #region BezierMode
    /// <summary>
    /// Keeps the selected Bezier point and its guide line shown or hidden together; Hidden keeps
    /// the line's layout space, unlike Collapsed.
    /// </summary>
    private void SetBezierLineVisibility(bool isVisible)
    {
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
    /// Item order is relied on: ContextMenu_Opened rewrites Items[0] as the Enable text and
    /// Items[1] as the Disable text. Disable starts greyed out, and the right-click handler
    /// attached here opens the menu itself.
    /// </summary>
    private void AddContentMenu(Thumb m_thumb)
    {
        m_thumb.ContextMenu = new ContextMenu();
        m_thumb.ContextMenu.Opened += ContextMenu_Opened;
        m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
        MenuItem menuItemEnable = new MenuItem
        {
            Header = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable)
        };
        menuItemEnable.Click += Thumb_EnableBezier_Click;
        m_thumb.ContextMenu.Items.Add(menuItemEnable);
        MenuItem menuItemDisable = new MenuItem
        {
            Header = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable),
            IsEnabled = false
        };
        menuItemDisable.Click += Thumb_DisableBezier_Click;
        m_thumb.ContextMenu.Items.Add(menuItemDisable);
    }
    private void ContextMenu_Opened(object sender, RoutedEventArgs e)
    {
        ContextMenu contextMenu = (ContextMenu)sender;

        ((MenuItem)contextMenu.Items[0]).Header = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);
        ((MenuItem)contextMenu.Items[1]).Header = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);

        // Exactly one of the two items ends up enabled: Disable when the selected anchor already
        // has a Bezier, Enable when it does not.
        if (_selectedAnchorPoint.IsEnableBezier)
        {
            foreach (var item in contextMenu.Items)
            {
                if (item is MenuItem menuItem)
                {
                    if (LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable)
                        .Equals(menuItem.Header.ToString()))
                    {
                        menuItem.IsEnabled = false;
                    }
                    else
                    if (LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable)
                        .Equals(menuItem.Header.ToString()))
                    {
                        menuItem.IsEnabled = true;
                    }
                }
            }
        }
        else
        {
            foreach (var item in contextMenu.Items)
            {
                if (item is MenuItem menuItem)
                {
                    if (LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable)
                        .Equals(menuItem.Header.ToString()))
                    {
                        menuItem.IsEnabled = true;
                    }
                    else
                   if (LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable)
                        .Equals(menuItem.Header.ToString()))
                    {
                        menuItem.IsEnabled = false;
                    }
                }
            }
        }
    }
    private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        var thumb = (Thumb)sender;
        // The right-clicked anchor becomes the selection before the menu opens, so the Enable and
        // Disable click handlers act on this anchor.
        _selectedAnchorPoint = _anchorPointList.Where(o => o.Key == thumb.DataContext.ToString())
            .Single();

        // In Bezier mode a right-click on an anchor without "3" in its Tag and without a Bezier
        // enables it at once. "3" anchors are excluded here, and BezierThumb_DragDelta repositions
        // them along the curves.
        if (_bezierModeFlg &&
            !_selectedAnchorPoint.Tag.Contains("3") &&
            !_selectedAnchorPoint.IsEnableBezier)
        {
            EnableBezier();
        }

        ShowSelectedPoint();

        // The event is marked handled, and the menu is then opened explicitly at a computed spot
        // instead.
        e.Handled = true;

        // A thumb that never went through AddContentMenu has no menu, so only the selection above
        // takes effect.
        ContextMenu menu = thumb.ContextMenu;
        if (menu == null)
        {
            return;
        }

        Point point = e.GetPosition(grid);
        // Measuring with unbounded space gives the menu's natural DesiredSize before it has ever
        // been shown, which the clamping below needs.
        menu.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        var menuWidth = menu.DesiredSize.Width;
        var menuHeight = menu.DesiredSize.Height;
        var posX = point.X;
        var posY = point.Y;
        // Example: grid 800 wide, menu 150 wide, click at X=700; 700+150 exceeds 800, so X becomes
        // 650. If the menu is wider than the grid, the negative result is raised to 0 by the Max
        // below, and the same applies vertically.
        if (posX + menuWidth > grid.ActualWidth)
        {
            posX = grid.ActualWidth - menuWidth;
        }
        posX = Math.Max(0, posX);
        if (posY + menuHeight > grid.ActualHeight)
        {
            posY = grid.ActualHeight - menuHeight;
        }
        posY = Math.Max(0, posY);

        // Relative placement with these offsets puts the menu's top-left corner at the clamped
        // point in grid coordinates.
        menu.PlacementTarget = grid;
        menu.Placement = PlacementMode.Relative;
        menu.HorizontalOffset = posX;
        menu.VerticalOffset = posY;
        menu.IsOpen = true;
    }
    /// <summary>
    /// Acts on _selectedAnchorPoint, which the right-click that opened the menu has just set.
    /// </summary>
    private void Thumb_EnableBezier_Click(object sender, RoutedEventArgs e)
    {
        EnableBezier();
    }
    private void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
    {
        DisableBezier();
    }

    #endregion

    #endregion

    #region BezierPoint

    #region Common
    /// <summary>
    /// Pressing a Bezier thumb moves the selection from the anchor to its Bezier point and records
    /// the starting position that BezierThumb_DragCompleted compares against.
    /// </summary>
    private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        _selectedBezierPoint.IsSelected = true;
        _selectedAnchorPoint.IsSelected = false;

        _prePoint.X = _selectedBezierPoint.X;
        _prePoint.Y = _selectedBezierPoint.Y;
    }
    private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
    {
        Mouse.SetCursor(Cursors.Hand);
    }
    private void BezierThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        // Drag changes are added to the stored point rather than read from the mouse, so clamping
        // below also stops the point from drifting past the limits.
        _selectedBezierPoint.X += e.HorizontalChange;
        _selectedBezierPoint.Y += e.VerticalChange;

        // Each axis is limited to the range from -_overViewSize to the canvas size plus
        // _overViewSize. Example: margin 50, width 1000, X reaching 1070 is set to 1050, and X at
        // -80 becomes -50.
        if (_selectedBezierPoint.X < -1 * _overViewSize)
        {
            _selectedBezierPoint.X = (-1) * _overViewSize;
        }
        else
       if (_selectedBezierPoint.X > _canvas.Width + _overViewSize)
        {
            _selectedBezierPoint.X = _canvas.Width + _overViewSize;
        }
        if (_selectedBezierPoint.Y < -1 * _overViewSize)
        {
            _selectedBezierPoint.Y = (-1) * _overViewSize;
        }
        else
        if (_selectedBezierPoint.Y > _canvas.Height + _overViewSize)
        {
            _selectedBezierPoint.Y = _canvas.Height + _overViewSize;
        }

        // The thumb is moved before the guide line and curve are updated, so they all use the
        // clamped position.
        _selectedBezierPoint.Move();

        // Only the first end of the guide line follows the Bezier point.
        _selectedBezierLine.X1 = _selectedBezierPoint.X;
        _selectedBezierLine.Y1 = _selectedBezierPoint.Y;

        // The Tag chooses the curve: the side (Left, Upper, Right, Lower), then Start or End. Then
        // 1 or 2 chooses BezierPoint1 or BezierPoint2. Contains checks run in this order, so the
        // first matching word wins. A Tag matching none updates no curve, but SetEdgeBlendingPos
        // still runs.
        if (_selectedAnchorPoint.Tag.Contains("Left"))
        {
            if (_selectedAnchorPoint.Tag.Contains("Start1"))
            {
                _bezierLineLeftStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLeftStart.Refresh();
                // The side's "3" anchor is moved to the curve point for half the canvas height,
                // keeping it on the curve as the control point changes.
                var point = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3"))
                    .Single();
                // Left and Right curves call GetPoint with false and half the canvas height; Upper
                // and Lower use true and half the width. GetPoint is evaluated once for each
                // coordinate.
                point.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                point.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                point.Move();
            }
            else
            if (_selectedAnchorPoint.Tag.Contains("Start2"))
            {
                // Same as Start1 but sets the second control point of the same curve, so both
                // control points move the one LeftStart3 anchor.
                _bezierLineLeftStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLeftStart.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3"))
                    .Single();
                point.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                point.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                point.Move();
            }
            else
            if (_selectedAnchorPoint.Tag.Contains("End1"))
            {
                // The End curve has its own "3" anchor, LeftEnd3, separate from the Start curve's.
                _bezierLineLeftEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLeftEnd.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3"))
                    .Single();
                point.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                point.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                point.Move();
            }
            else
            if (_selectedAnchorPoint.Tag.Contains("End2"))
            {
                _bezierLineLeftEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLeftEnd.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3"))
                    .Single();
                point.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                point.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                point.Move();
            }
        }
        else
        if (_selectedAnchorPoint.Tag.Contains("Upper"))
        {
            // Upper mirrors the Left branch but measures along the width, passing true and half
            // the canvas width to GetPoint.
            if (_selectedAnchorPoint.Tag.Contains("Start1"))
            {
                _bezierLineUpperStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineUpperStart.Refresh();
                // Refresh must run before GetPoint so the anchor is placed on the curve that
                // includes the new control point.
                var point = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3"))
                    .Single();
                point.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                point.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                point.Move();
            }
            else
            if (_selectedAnchorPoint.Tag.Contains("Start2"))
            {
                _bezierLineUpperStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineUpperStart.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3"))
                    .Single();
                point.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                point.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                point.Move();
            }
            else
            if (_selectedAnchorPoint.Tag.Contains("End1"))
            {
                _bezierLineUpperEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineUpperEnd.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3"))
                    .Single();
                point.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                point.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                point.Move();
            }
            else
            if (_selectedAnchorPoint.Tag.Contains("End2"))
            {
                _bezierLineUpperEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineUpperEnd.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3"))
                    .Single();
                point.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                point.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                point.Move();
            }
        }
        else
        if (_selectedAnchorPoint.Tag.Contains("Right"))
        {
            // Right follows the Left pattern exactly, using height-based GetPoint calls on the
            // Right curves.
            if (_selectedAnchorPoint.Tag.Contains("Start1"))
            {
                _bezierLineRightStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineRightStart.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("RightStart3"))
                    .Single();
                point.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                point.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                point.Move();
            }
            else
            if (_selectedAnchorPoint.Tag.Contains("Start2"))
            {
                _bezierLineRightStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineRightStart.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("RightStart3"))
                    .Single();
                point.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                point.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                point.Move();
            }
            else
            if (_selectedAnchorPoint.Tag.Contains("End1"))
            {
                _bezierLineRightEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineRightEnd.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3"))
                    .Single();
                point.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                point.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                point.Move();
            }
            else
            if (_selectedAnchorPoint.Tag.Contains("End2"))
            {
                _bezierLineRightEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineRightEnd.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3"))
                    .Single();
                point.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                point.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                point.Move();
            }
        }
        else
        if (_selectedAnchorPoint.Tag.Contains("Lower"))
        {
            // Lower follows the Upper pattern, using width-based GetPoint calls on the Lower
            // curves.
            if (_selectedAnchorPoint.Tag.Contains("Start1"))
            {
                _bezierLineLowerStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLowerStart.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3"))
                    .Single();
                point.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                point.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                point.Move();
            }
            else
            if (_selectedAnchorPoint.Tag.Contains("Start2"))
            {
                _bezierLineLowerStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLowerStart.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3"))
                    .Single();
                point.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                point.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                point.Move();
            }
            else
            if (_selectedAnchorPoint.Tag.Contains("End1"))
            {
                _bezierLineLowerEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLowerEnd.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3"))
                    .Single();
                point.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                point.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                point.Move();
            }
            else
            if (_selectedAnchorPoint.Tag.Contains("End2"))
            {
                _bezierLineLowerEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLowerEnd.Refresh();
                var point = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3"))
                    .Single();
                point.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                point.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                point.Move();
            }
        }

        // Edge-blending positions are refreshed on every drag step, while markers and blending
        // values wait for DragCompleted.
        SetEdgeBlendingPos();
    }
    private void BezierThumb_DragCompleted(object sender, DragCompletedEventArgs e)
    {
        // Only a real move commits the new location through UpdateLocation and then recalculates
        // markers and blending; a press and release in place changes nothing.
        if (_selectedBezierPoint.X != _prePoint.X || _selectedBezierPoint.Y != _prePoint.Y)
        {
            _selectedBezierPoint.UpdateLocation();
            UpdateProjectingMarkers();
            CalcIndividualBlending();
        }
    }

    #endregion

    #endregion
}
