/*
 * Handles mouse interaction for the anchor thumbs and the Bezier control-point thumbs of the edge
 * blending panel. Right-clicking an anchor selects it in _selectedAnchorPoint, and its context
 * menu offers to switch Bezier adjustment on or off depending on that anchor's IsEnableBezier. A
 * control-point drag runs in three steps. The preview mouse-down records the start position in
 * _prePoint. Each DragDelta clamps the point, writes it into the Bezier curve chosen by the
 * anchor's Tag, re-places that curve's "3" anchor and calls SetEdgeBlendingPos. DragCompleted
 * compares against _prePoint and only on a real move commits the location, refreshes the markers
 * and recomputes the blending.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.Controls;
using System.Windows;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using System.Windows.Threading;
using Newtonsoft.Json;
using GarvoLio;
using System.Xml.Linq;
using static log4net.Appender.RollingFileAppender;
using System.Windows.Controls.Primitives;


namespace LorviZa.Views.Pages.FMP;

public partial class FmpEdgeBlendingPanel
{
    /// <summary>
    /// Runs when an anchor thumb's drag ends; the comparison below is only meaningful if _prePoint
    /// holds the anchor's position from before the drag.
    /// </summary>
    private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
    {
        // While _bezierModeFlg is set, ending an anchor drag leaves the markers and the blending
        // calculation untouched.
        if (_bezierModeFlg)
        {
            return;
        }

        // 移動したか判定
        if (_selectedAnchorPoint.X != _prePoint.X || _selectedAnchorPoint.Y != _prePoint.Y)
        {
            UpdateProjectingMarkers();
            CalcIndividualBlending();
        }
    }

    private void Thumb_MouseMove(object sender, MouseEventArgs e)
    {
        // The thumb's DataContext string is the key that links the visual thumb to its AnchorPoint
        // entry.
        Thumb? m_thumb = (Thumb)sender;

        // アンカーポイントの位置からカーソル形状を設定
        AnchorPoint m_anchorPoint = _anchorPointList.Where(o => o.Key == m_thumb.DataContext.ToString()).Single();
        if (m_anchorPoint != null)
        {
            // Each anchor carries its own cursor, so the cursor shape depends on which anchor is
            // under the mouse.
            Mouse.SetCursor(m_anchorPoint.Cursor);
        }
    }

    /// <summary>
    /// ベジエ制御点表示
    /// </summary>
    /// <param name="isVisible">true：表示、false：非表示</param>
    private void SetBezierLineVisibility(Boolean isVisible)
    {
        // The control point and its handle line are switched together so that one never shows
        // without the other; Hidden keeps the line in the visual tree while it is not drawn.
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
    /// 右クリックメニュー追加
    /// </summary>
    /// <param name="m_thumb">アンカーポイントのThumb</param>
    private void AddContentMenu(Thumb m_thumb)
    {
        // コンテキストメニュー
        ContextMenu m_contentMenu = new ContextMenu();
        // Each anchor thumb gets its own ContextMenu instance, so the Opened handler receives the
        // menu of the thumb that was clicked.
        m_thumb.ContextMenu = m_contentMenu;

        // メニュー開くイベント
        m_contentMenu.Opened += ContextMenu_Opened;

        // クリック時のイベント
        m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;

        // ベジエ調整 有効
        var m_beizeEnableMenu = new MenuItem();
        // The enable item is added first and the disable item second; ContextMenu_Opened finds
        // them by index 0 and 1, so this order must be kept.
        m_beizeEnableMenu.Header = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);
        m_beizeEnableMenu.Click += Thumb_EnableBezier_Click;
        m_thumb.ContextMenu.Items.Add(m_beizeEnableMenu);

        // ベジエ調整 無効
        var m_beizeDisableMenu = new MenuItem();
        m_beizeDisableMenu.Header = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);
        m_beizeDisableMenu.Click += Thumb_DisableBezier_Click;
        // The disable item starts greyed out, but ContextMenu_Opened sets both items' enabled
        // state again on every opening.
        m_beizeDisableMenu.IsEnabled = false;
        m_thumb.ContextMenu.Items.Add(m_beizeDisableMenu);
    }

    /// <summary>
    /// コンテクストメニュー処理
    /// </summary>
    private void ContextMenu_Opened(object sender, RoutedEventArgs e)
    {
        // The cast throws if this handler is attached to anything other than a ContextMenu.
        ContextMenu? m_contextMenu = (ContextMenu)sender;

        // The items are read by position, and the Count checks turn a menu with fewer than two
        // items, or a non-MenuItem in those slots, into null instead of an exception.
        MenuItem? m_beizeEnableMenu = m_contextMenu.Items.Count > 0 ? m_contextMenu.Items[0] as MenuItem : null;
        MenuItem? m_beizeDisableMenu = m_contextMenu.Items.Count > 1 ? m_contextMenu.Items[1] as MenuItem : null;

        // The exception is thrown and caught locally so that a missing item is logged through
        // LogUtils.Error and the handler returns without changing any header or enabled state.
        try
        {
            if (m_beizeEnableMenu == null || m_beizeDisableMenu == null)
            {
                DebugInfo.GetLocation();
                throw new InvalidOperationException(DebugInfo.FormatMessage($"menuItem is null"));
            }
        }
        catch (InvalidOperationException ex)
        {
            LogUtils.Error(ex);
            return;
        }

        // ベジエ調整 有効
        m_beizeEnableMenu.Header = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);
        // ベジエ調整 無効
        m_beizeDisableMenu.Header = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);

        // コントロールポイントが作成されているか判定
        if (!_selectedAnchorPoint.IsEnableBezier)
        {
            // The headers above are re-read from LanguageUtils on every opening so they follow the
            // current language. Then exactly one of the two items is enabled: the enable item when
            // the selected anchor has no Bezier adjustment yet, the disable item when it has.
            m_beizeEnableMenu.IsEnabled = true;
            m_beizeDisableMenu.IsEnabled = false;
        }
        else
        {
            m_beizeEnableMenu.IsEnabled = false;
            m_beizeDisableMenu.IsEnabled = true;
        }
    }

    /// <summary>
    /// アンカーポイントの右クリック処理
    /// </summary>
    private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        // The right-button press reaches the thumb before its context menu opens, so
        // _selectedAnchorPoint is already set when ContextMenu_Opened decides which item to
        // enable.
        Thumb m_thumb = (Thumb)sender;
        // アンカーポイントの位置から選択アンカーポイントを設定
        _selectedAnchorPoint = _anchorPointList.Where(o => o.Key == m_thumb.DataContext.ToString()).Single();
        // In Bezier mode a right-click enables Bezier adjustment at once, but never for anchors
        // whose Tag contains "3" (the anchors that DragDelta re-places onto a curve) and never for
        // an anchor that already has it.
        if (_bezierModeFlg && !_selectedAnchorPoint.Tag.Contains("3") && !_selectedAnchorPoint.IsEnableBezier)
        {
            EnableBezier();
        }

        // ShowSelectedPoint runs on every right-click, whether or not Bezier adjustment was
        // enabled.
        ShowSelectedPoint();
    }

    /// <summary>
    /// ベジエ調整 有効
    /// </summary>
    private void Thumb_EnableBezier_Click(object sender, RoutedEventArgs e)
    {
        EnableBezier();
    }

    /// <summary>
    /// ベジエ調整 無効
    /// </summary>
    private void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
    {
        DisableBezier();
    }

    /// <summary>
    /// コントロールポイント クリック
    /// </summary>

    private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Selection moves from the anchor to its control point, and the point's start position is
        // saved for BezierThumb_DragCompleted. Because this is the tunnelling preview event, it
        // fires before the thumb's own mouse-down handling starts the drag, so _prePoint holds the
        // position from before the first DragDelta.
        _selectedBezierPoint.IsSelected = true;
        _selectedAnchorPoint.IsSelected = false;
        _prePoint.X = _selectedBezierPoint.X;
        _prePoint.Y = _selectedBezierPoint.Y;
    }

    /// <summary>
    /// ドラッグ中のカーソル形状
    /// </summary>
    private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
    {
        // Control points always show the hand cursor, unlike anchors, whose cursor comes from the
        // individual AnchorPoint.
        Mouse.SetCursor(Cursors.Hand);
    }

    /// <summary>
    /// コントロールポイントの移動
    /// </summary>
    private void BezierThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
    {
        // The drag offsets are added to the stored coordinates first, and the result is then
        // clamped.
        _selectedBezierPoint.X += e.HorizontalChange;
        _selectedBezierPoint.Y += e.VerticalChange;

        // The point may leave the canvas by at most _overViewSize on each side. For example, with
        // a canvas width of 800 and _overViewSize 50, X is held in [-50, 850], so a dragged X of
        // 870 becomes 850 and -60 becomes -50; Y is handled the same way with the height.
        if (_selectedBezierPoint.X < -1.0 * _overViewSize)
        {
            _selectedBezierPoint.X = -1.0 * _overViewSize;
        }
        else if (_selectedBezierPoint.X > this._canvas.Width + _overViewSize)
        {
            _selectedBezierPoint.X = this._canvas.Width + _overViewSize;
        }

        if (_selectedBezierPoint.Y < -1.0 * _overViewSize)
        {
            _selectedBezierPoint.Y = -1.0 * _overViewSize;
        }
        else if (_selectedBezierPoint.Y > this._canvas.Height + _overViewSize)
        {
            _selectedBezierPoint.Y = this._canvas.Height + _overViewSize;
        }

        // Move is called only after clamping, so the thumb is drawn at the limited position.
        _selectedBezierPoint.Move();

        // The start of the handle line follows the control point so the line stays attached while
        // dragging.
        _selectedBezierLine.X1 = _selectedBezierPoint.X;
        _selectedBezierLine.Y1 = _selectedBezierPoint.Y;

        // The side in the anchor's Tag (Left, Upper, Right, Lower) picks the pair of curves.
        // Start1/Start2/End1/End2 then picks the start or end curve and whether its first or
        // second control point is replaced. A tag that matches none of these leaves every curve
        // unchanged, but SetEdgeBlendingPos still runs.
        if (_selectedAnchorPoint.Tag.Contains("Left"))
        {
            if (_selectedAnchorPoint.Tag.Contains("Start1"))
            {
                // After the control point changes and the curve is refreshed, the "LeftStart3"
                // anchor is moved onto the curve. It goes to the point GetPoint gives for half the
                // canvas height: with a height of 600, the value passed is 300 and the flag is
                // false, as for every Left and Right curve.
                _bezierLineLeftStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLeftStart.Refresh();

                // Single throws unless exactly one anchor has the Tag "LeftStart3"; each Equals
                // lookup in this method requires its "3" anchor to exist exactly once.
                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                anchorPoint.X = _bezierLineLeftStart.GetPoint(false, this._canvas.Height / 2).X;
                anchorPoint.Y = _bezierLineLeftStart.GetPoint(false, this._canvas.Height / 2).Y;
                anchorPoint.Move();
            }
            else if (_selectedAnchorPoint.Tag.Contains("Start2"))
            {
                _bezierLineLeftStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLeftStart.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                anchorPoint.X = _bezierLineLeftStart.GetPoint(false, this._canvas.Height / 2).X;
                anchorPoint.Y = _bezierLineLeftStart.GetPoint(false, this._canvas.Height / 2).Y;
                anchorPoint.Move();
            }
            else if (_selectedAnchorPoint.Tag.Contains("End1"))
            {
                _bezierLineLeftEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLeftEnd.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                anchorPoint.X = _bezierLineLeftEnd.GetPoint(false, this._canvas.Height / 2).X;
                anchorPoint.Y = _bezierLineLeftEnd.GetPoint(false, this._canvas.Height / 2).Y;
                anchorPoint.Move();
            }
            else if (_selectedAnchorPoint.Tag.Contains("End2"))
            {
                _bezierLineLeftEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLeftEnd.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                anchorPoint.X = _bezierLineLeftEnd.GetPoint(false, this._canvas.Height / 2).X;
                anchorPoint.Y = _bezierLineLeftEnd.GetPoint(false, this._canvas.Height / 2).Y;
                anchorPoint.Move();
            }
        }
        else if (_selectedAnchorPoint.Tag.Contains("Upper"))
        {
            // Upper and Lower curves call GetPoint with true and half the canvas width, so with a
            // width of 800 the "3" anchor is placed at the curve point for 400.
            if (_selectedAnchorPoint.Tag.Contains("Start1"))
            {
                _bezierLineUpperStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineUpperStart.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                anchorPoint.X = _bezierLineUpperStart.GetPoint(true, this._canvas.Width / 2).X;
                anchorPoint.Y = _bezierLineUpperStart.GetPoint(true, this._canvas.Width / 2).Y;
                anchorPoint.Move();
            }
            else if (_selectedAnchorPoint.Tag.Contains("Start2"))
            {
                _bezierLineUpperStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineUpperStart.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                anchorPoint.X = _bezierLineUpperStart.GetPoint(true, this._canvas.Width / 2).X;
                anchorPoint.Y = _bezierLineUpperStart.GetPoint(true, this._canvas.Width / 2).Y;
                anchorPoint.Move();
            }
            else if (_selectedAnchorPoint.Tag.Contains("End1"))
            {
                _bezierLineUpperEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineUpperEnd.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                anchorPoint.X = _bezierLineUpperEnd.GetPoint(true, this._canvas.Width / 2).X;
                anchorPoint.Y = _bezierLineUpperEnd.GetPoint(true, this._canvas.Width / 2).Y;
                anchorPoint.Move();
            }
            else if (_selectedAnchorPoint.Tag.Contains("End2"))
            {
                _bezierLineUpperEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineUpperEnd.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                anchorPoint.X = _bezierLineUpperEnd.GetPoint(true, this._canvas.Width / 2).X;
                anchorPoint.Y = _bezierLineUpperEnd.GetPoint(true, this._canvas.Width / 2).Y;
                anchorPoint.Move();
            }
        }
        else if (_selectedAnchorPoint.Tag.Contains("Right"))
        {
            // The Right branch mirrors Left, using half the height and false for its "3" anchors.
            if (_selectedAnchorPoint.Tag.Contains("Start1"))
            {
                _bezierLineRightStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineRightStart.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                anchorPoint.X = _bezierLineRightStart.GetPoint(false, this._canvas.Height / 2).X;
                anchorPoint.Y = _bezierLineRightStart.GetPoint(false, this._canvas.Height / 2).Y;
                anchorPoint.Move();
            }
            else if (_selectedAnchorPoint.Tag.Contains("Start2"))
            {
                _bezierLineRightStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineRightStart.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                anchorPoint.X = _bezierLineRightStart.GetPoint(false, this._canvas.Height / 2).X;
                anchorPoint.Y = _bezierLineRightStart.GetPoint(false, this._canvas.Height / 2).Y;
                anchorPoint.Move();
            }
            else if (_selectedAnchorPoint.Tag.Contains("End1"))
            {
                _bezierLineRightEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineRightEnd.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                anchorPoint.X = _bezierLineRightEnd.GetPoint(false, this._canvas.Height / 2).X;
                anchorPoint.Y = _bezierLineRightEnd.GetPoint(false, this._canvas.Height / 2).Y;
                anchorPoint.Move();
            }
            else if (_selectedAnchorPoint.Tag.Contains("End2"))
            {
                _bezierLineRightEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineRightEnd.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                anchorPoint.X = _bezierLineRightEnd.GetPoint(false, this._canvas.Height / 2).X;
                anchorPoint.Y = _bezierLineRightEnd.GetPoint(false, this._canvas.Height / 2).Y;
                anchorPoint.Move();
            }
        }
        else if (_selectedAnchorPoint.Tag.Contains("Lower"))
        {
            // The Lower branch mirrors Upper, using half the width and true for its "3" anchors.
            if (_selectedAnchorPoint.Tag.Contains("Start1"))
            {
                _bezierLineLowerStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLowerStart.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                anchorPoint.X = _bezierLineLowerStart.GetPoint(true, this._canvas.Width / 2).X;
                anchorPoint.Y = _bezierLineLowerStart.GetPoint(true, this._canvas.Width / 2).Y;
                anchorPoint.Move();
            }
            else if (_selectedAnchorPoint.Tag.Contains("Start2"))
            {
                _bezierLineLowerStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLowerStart.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                anchorPoint.X = _bezierLineLowerStart.GetPoint(true, this._canvas.Width / 2).X;
                anchorPoint.Y = _bezierLineLowerStart.GetPoint(true, this._canvas.Width / 2).Y;
                anchorPoint.Move();
            }
            else if (_selectedAnchorPoint.Tag.Contains("End1"))
            {
                _bezierLineLowerEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLowerEnd.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                anchorPoint.X = _bezierLineLowerEnd.GetPoint(true, this._canvas.Width / 2).X;
                anchorPoint.Y = _bezierLineLowerEnd.GetPoint(true, this._canvas.Width / 2).Y;
                anchorPoint.Move();
            }
            else if (_selectedAnchorPoint.Tag.Contains("End2"))
            {
                _bezierLineLowerEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                _bezierLineLowerEnd.Refresh();

                AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                anchorPoint.X = _bezierLineLowerEnd.GetPoint(true, this._canvas.Width / 2).X;
                anchorPoint.Y = _bezierLineLowerEnd.GetPoint(true, this._canvas.Width / 2).Y;
                anchorPoint.Move();
            }
        }

        // The edge blending positions are refreshed on every drag step, while the marker update
        // and the blending calculation wait for DragCompleted.
        SetEdgeBlendingPos();
    }

    /// <summary>
    /// コントロールポイントの移動完了時の処理
    /// </summary>
    private void BezierThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
    {
        // 移動したか判定
        if (_selectedBezierPoint.X != _prePoint.X || _selectedBezierPoint.Y != _prePoint.Y)
        {
            // UpdateLocation is called before the markers are refreshed and the blending is
            // recalculated, so it runs ahead of both.
            _selectedBezierPoint.UpdateLocation();
            UpdateProjectingMarkers();
            CalcIndividualBlending();
        }
    }

}
