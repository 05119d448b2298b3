/*
 * Handles mouse and drag interaction for editable cubic Bezier mask polygons on a canvas. Dragging
 * an anchor thumb moves the anchor, its polygon point and its two control points, clamped to the
 * centered grid area, and refreshes both the polygon and its border overlay; finishing a drag
 * rebuilds the mask. Clicking with the Add tool, or using the border's context menu, inserts a new
 * anchor after the segment that GetPointAndIndex reports, keeping m_anchorPoints, PointCollection
 * and ContrlPointCollection aligned. The right-button handler stores the click position, so it
 * must run before AddItem_Click. A separate blend thumb resizes a border whose width ratio is sent
 * as the gradation level through WeakReferenceMessenger; menu building, Bezier handle toggling and
 * bitmap inversion round it out.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using LorviZa.Utilities;
using log4net;
using System;
using System.Linq;
#pragma warning disable IDE0130
namespace LorviZa.Views.Pages
{
    /// <summary>
    /// MaskingAdjustPanel.xaml interaction logic
    /// </summary>
    public partial class FmpMaskingAdjustPanel
    {
        /// <summary>
        /// Border 的 Thumb 在 Drag 時改變顏色指標 Polygon
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_Polygon_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Drags only take effect under the Selector or Add tool; under any other tool the
            // thumb's delta is ignored and nothing moves.
            if (toolBar.SelectTools == SelectTools.Selector || toolBar.SelectTools == SelectTools.Add)
            {
                // Single throws unless exactly one anchor has a Key equal to the thumb's
                // DataContext text, so each thumb's key must be unique. The anchors sharing its
                // Tag, in m_anchorPoints order, make up one polygon.
                Thumb thumb = (Thumb)sender;
                // 找到該 Thumb 的點
                var anchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                // 等同曲線的所有點
                var anchorPoints = m_anchorPoints.Where(p => p.Tag == anchorPoint.Tag).ToList();
                // 取得對應台面的名稱
                m_currentpolygon = (CubicBezierPolygon?)m_uiDictionary[anchorPoint.Tag];

                // The anchor's position among its polygon's anchors is used directly as the index
                // into PointCollection and to derive control indices, so both lists must stay in
                // the same order.
                int index = anchorPoints.IndexOf(anchorPoint);

                // 【Drag】Thumb
                int deltaHorizontal = (int)e.HorizontalChange;
                // Casting to int truncates toward zero, so a delta of 2.7 moves 2 pixels and -0.6
                // moves none; fractional motion below one pixel is dropped on every event.
                int deltaVertical = (int)e.VerticalChange;

                // 實際移動
                double horizontal = deltaHorizontal;
                double vertical = deltaVertical;

                // 判斷水平方向是否超出范围
                double newX = anchorPoint.X + horizontal;
                // The allowed range is the gridContainer centered in the canvas: X from (canvas -
                // grid) / 2 up to (canvas + grid) / 2 - 1. With canvas 1000 and grid 600 that is
                // 200 to 799; an anchor at 790 dragged by 20 would reach 810, so horizontal
                // becomes 800 - 790 - 1 = 9 and the anchor stops at 799.
                if (newX > (gridContainer.Width + _canvas.Width) / 2 - 1)
                {
                    horizontal = (gridContainer.Width + _canvas.Width) / 2 - anchorPoint.X - 1;
                }

                // Checked after the right edge using the possibly reduced value, so if both bounds
                // were violated the left bound wins.
                if (anchorPoint.X + horizontal < (_canvas.Width - gridContainer.Width) / 2)
                {
                    horizontal = (_canvas.Width - gridContainer.Width) / 2 - anchorPoint.X;
                }

                // 判斷垂直方向是否超出范围
                double newY = anchorPoint.Y + vertical;
                // Same clamp vertically, with the grid's height centered in the canvas's height.
                if (newY > (gridContainer.Height + _canvas.Height) / 2 - 1)
                {
                    vertical = (gridContainer.Height + _canvas.Height) / 2 - anchorPoint.Y - 1;
                }

                if (anchorPoint.Y + vertical < (_canvas.Height - gridContainer.Height) / 2)
                {
                    vertical = (_canvas.Height - gridContainer.Height) / 2 - anchorPoint.Y;
                }

                // 移動 Thumb
                anchorPoint.X += horizontal;
                anchorPoint.Y += vertical;

                // Coordinates are set before Move is called, so it sees the clamped position. The
                // polygon point then gets the same offset: polygon points are relative to the
                // polygon's canvas position, while anchors are in canvas coordinates (new anchors
                // are created at the point plus Canvas.GetLeft/GetTop), so only deltas are copied
                // across, never absolute positions.
                anchorPoint.Move();

                // 移動 多邊形的點
                m_currentpolygon.PointCollection[index] = new(m_currentpolygon.PointCollection[index].X + horizontal, m_currentpolygon.PointCollection[index].Y + vertical);

                // 移動 貝茲曲線控制點
                if (index == 0)
                {
                    // 首尾控制點
                    m_currentpolygon.ContrlPointCollection[0] = new(m_currentpolygon.ContrlPointCollection[index].X + horizontal, m_currentpolygon.ContrlPointCollection[index].Y + vertical);
                    // Each anchor owns two control entries: anchor i > 0 uses 2i - 1 and 2i, while
                    // anchor 0 owns the first and the last, which close the curve. With four
                    // anchors there are eight entries: anchor 0 uses 0 and 7, anchor 2 uses 3 and
                    // 4.
                    m_currentpolygon.ContrlPointCollection[^1] = new(m_currentpolygon.ContrlPointCollection[^1].X + horizontal, m_currentpolygon.ContrlPointCollection[^1].Y + vertical);
                }
                else
                {
                    // 一般控制點
                    m_currentpolygon.ContrlPointCollection[(2 * index) - 1] = new(m_currentpolygon.ContrlPointCollection[(2 * index) - 1].X + horizontal, m_currentpolygon.ContrlPointCollection[(2 * index) - 1].Y + vertical);
                    m_currentpolygon.ContrlPointCollection[2 * index] = new(m_currentpolygon.ContrlPointCollection[2 * index].X + horizontal, m_currentpolygon.ContrlPointCollection[2 * index].Y + vertical);
                }

                // The yellow handles and their guide lines are one pair of fields; when the
                // dragged anchor has Bezier editing enabled they shift by the same delta, and each
                // line is redrawn from its handle to the anchor's new position.
                if (anchorPoint.IsEnableBezier)
                {
                    // 移動 黃色的 貝茲曲線控制點以及線條
                    m_BezierPoint1.X += horizontal;
                    m_BezierPoint1.Y += vertical;

                    m_BezierPoint2.X += horizontal;
                    m_BezierPoint2.Y += vertical;

                    m_BezierLine1.X1 = m_BezierPoint1.X;
                    m_BezierLine1.Y1 = m_BezierPoint1.Y;

                    m_BezierLine1.X2 = anchorPoint.X;
                    m_BezierLine1.Y2 = anchorPoint.Y;

                    m_BezierLine2.X1 = m_BezierPoint2.X;
                    m_BezierLine2.Y1 = m_BezierPoint2.Y;

                    m_BezierLine2.X2 = anchorPoint.X;
                    m_BezierLine2.Y2 = anchorPoint.Y;

                    m_BezierPoint1.Move();
                    m_BezierPoint2.Move();
                }

                // 判斷該做 Mask 的 Border 是否要刷新
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                // The border overlay is given the polygon's collections and both are refreshed on
                // every drag step, so the outline follows the polygon during the drag rather than
                // only at the end.
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(justSelf: true);

                m_currentpolygon.Refresh(justSelf: true);

                // While the blend point is shown, the polygon's Tag text is sent on
                // MaskGradationBorder at each step so listeners can redraw the soft edge for that
                // mask; nothing is sent if the Tag text is null.
                if (m_BlendPoint.IsVisibility)
                {
                    if (m_currentpolygon.Tag.ToString() is { } mask)
                    {
                        WeakReferenceMessenger.Default.Send(mask, MessageToken.MaskGradationBorder);
                    }
                }
            }
        }

        /// <summary>
        /// Border 的 Thumb 在 DragCompleted 時更新 Mask
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_Polygon_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A click without movement reports zero changes and skips the mask rebuild entirely.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                if (m_BlendBorder.Visibility == Visibility.Visible)
                {
                    // The blend level is the border's width as a fraction of its maximum, e.g. 50
                    // of 200 gives 0.25, sent as text formatted with the current culture before
                    // the mask is rebuilt.
                    var blendLevel = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send(blendLevel.ToString(), MessageToken.MaskGradation);
                }
                // UpdateMask then UpdateSeletecdMask run once per finished drag, not on every
                // DragDelta.
                UpdateMask();
                UpdateSeletecdMask();
            }
        }

        /// <summary>
        /// Polygon MouseUp 的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the mouse-up from reaching ancestor elements'
            // handlers.
            e.Handled = true;
        }

        /// <summary>
        /// PolygonMouse Move： 修改鼠標游標
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierBorder_MouseMove(object sender, MouseEventArgs e)
        {
            // The hand cursor is set on each move, and the event is marked handled so ancestors'
            // MouseMove handlers do not run.
            Mouse.SetCursor(Cursors.Hand);
            e.Handled = true;
        }

        /// <summary>
        /// Click 右鍵彈出菜單
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierBorder_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click position, relative to the border, is saved for AddItem_Click, which
            // inserts at this spot if the add-point item is chosen later.
            m_CurrentPolygonPoint = e.GetPosition(m_currentBezierBorder);
            m_currentBezierBorder.ContextMenu.IsOpen = true;

            // The anchor count for this border's Tag decides whether adding is offered: at
            // m_polygonMaxCount or more the item is disabled. Items are matched by a header
            // containing the view model's add-point text.
            var currentCount = m_anchorPoints.Where((p) => p.Tag == m_currentBezierBorder.Tag).ToList().Count;
            foreach (var item in m_currentBezierBorder.ContextMenu.Items)
            {
                if (item is MenuItem menuItem)
                {
                    if (menuItem.Header.ToString() is { } menuStr)
                    {
                        if (menuStr.Contains(m_ViewModel.MenuItem_AddPoint))
                        {
                            if (currentCount >= m_polygonMaxCount)
                            {
                                menuItem.IsEnabled = false;
                            }
                            else
                            {
                                menuItem.IsEnabled = true;
                            }
                        }
                    }
                    else
                    {
                        // The exception is thrown and caught at once so that LogUtils records it
                        // with location details; the loop then continues with the next item.
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("menuStr is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
                else
                {
                    // Items that are not a MenuItem are logged the same way and skipped.
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }


            e.Handled = true;
        }

        /// <summary>
        /// Click 加點
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the Add tool inserts points; e.Handled is still set at the end whatever the
            // tool.
            if (toolBar.SelectTools == SelectTools.Add)
            {
                var point = e.GetPosition(m_currentBezierBorder);

                var anchorPoints = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder.Tag).ToList();

                // Item1 is the anchor after which to insert, -1 meaning none; Item2 is the new
                // point in the polygon's local coordinates, which is why left and top are added to
                // place the anchor on the canvas.
                var result = m_currentBezierBorder.GetPointAndIndex(point);
                var index = result.Item1;

                // 沒有找到插入點
                if (index == -1)
                {
                    return;
                }

                m_currentAnchorPoint = anchorPoints[index];
                // The new anchor goes right after this position in the full m_anchorPoints list,
                // keeping the polygon's anchors in the same order as its PointCollection.
                var anchorPointsIndex = m_anchorPoints.IndexOf(m_currentAnchorPoint);

                // 取得對應台面的名稱
                m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

                double left = Canvas.GetLeft(m_currentpolygon);
                double top = Canvas.GetTop(m_currentpolygon);

                foreach (var item in m_anchorPoints)
                {
                    // Every anchor's location is refreshed before the limit check, so this runs
                    // even when no point ends up being added.
                    item.UpdateLocation();
                }

                // The limit here is checked against the polygon's own point count; at
                // m_polygonMaxCount the click adds nothing.
                if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
                {
                    return;
                }

                if (m_currentpolygon.Tag.ToString() is not { } tag)
                {
                    return;
                }

                // An insertion inside the list goes at index + 1. The new point is put twice into
                // ContrlPointCollection, at 2(index+1) - 1 and 2(index+1), the two entries the
                // drag handler uses for anchor index + 1, so both control points start on the
                // anchor. With index 1 the point becomes anchor 2 and fills entries 3 and 4.
                if (index >= 0 && index < anchorPoints.Count - 1)
                {
                    var point2 = result.Item2;
                    var anchorPoint = new AnchorPoint(point2.X + left, point2.Y + top, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);

                    // Draw creates the thumb, which gets the thumb context menu and the same
                    // handlers as other polygon anchors, so it can be dragged and right-clicked
                    // like them.
                    var thumb = anchorPoint.Draw();

                    AddContentMenu(thumb);

                    // Add Event
                    thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    thumb.DragDelta += Thumb_Polygon_DragDelta;
                    thumb.DragStarted += Thumb_DragStarted;
                    thumb.DragCompleted += Thumb_Polygon_DragCompleted;

                    _ = m_Canvas.Children.Add(thumb);
                    ResetThumb(thumb);


                    // The anchor list, point list and control list must all grow together, or
                    // later index lookups in the drag handler fall out of step.
                    m_anchorPoints.Insert(anchorPointsIndex + 1, anchorPoint);
                    m_currentpolygon.PointCollection.Insert(index + 1, point2);

                    m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, point2);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), point2);
                }
                else if (index == anchorPoints.Count - 1)
                {
                    // A segment starting at the last anchor is the closing segment back to anchor
                    // 0, so the point is appended. With four anchors and eight control entries,
                    // index 3 inserts at 7 and 8, pushing anchor 0's closing entry from 7 to 9, so
                    // [^1] in the drag handler still finds it.
                    var point2 = result.Item2;
                    var anchorPoint = new AnchorPoint(point2.X + left, point2.Y + top, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);

                    var thumb = anchorPoint.Draw();
                    AddContentMenu(thumb);

                    // Add Event
                    thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    thumb.DragDelta += Thumb_Polygon_DragDelta;
                    thumb.DragStarted += Thumb_DragStarted;
                    thumb.DragCompleted += Thumb_Polygon_DragCompleted;

                    _ = m_Canvas.Children.Add(thumb);
                    ResetThumb(thumb);

                    m_anchorPoints.Insert(anchorPointsIndex + 1, anchorPoint);
                    m_currentpolygon.PointCollection.Add(point2);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, point2);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), point2);
                }

                // Refresh runs even when neither branch matched, such as an index past the end.
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(justSelf: true);

                m_currentpolygon.Refresh(justSelf: true);
            }
            e.Handled = true;
        }

        /// <summary>
        /// BlendThumb DragDelta：刷新柔化區域
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BlendThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Dragging the blend thumb by dx shrinks the width by 2·dx and the height in
            // proportion to the maximum aspect, so the soft area stays centered. With a maximum of
            // 200 by 100 and a full-size border, dx = 10 gives 180 by 90 and moves the corner by
            // 10 and 5.
            var newWidth = m_BlendBorder.Width - (2 * e.HorizontalChange);
            var newHeight = m_BlendBorder.Height - (2 * e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth);
            // A step that would put either size outside 2 to its maximum is dropped whole; the
            // point and border stay where they were.
            if (newWidth <= m_BlendMaxWidth
                && newHeight <= m_BlendMaxHeight
                && newWidth >= 2
                && newHeight >= 2)
            {
                m_BlendPoint.X += e.HorizontalChange;
                m_BlendPoint.Y += e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth;

                m_BlendPoint.Move();

                m_BlendBorder.Width = newWidth;
                m_BlendBorder.Height = newHeight;

                // The border's top-left corner follows the blend point.
                Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
                Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            }
        }

        /// <summary>
        /// BlendThumb DragCompleted：更新 Mask 柔化區域
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BlendThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Unlike the polygon drag, this sends the level even when the thumb did not move and
            // without checking that the border is visible.
            var blendLevel = m_BlendBorder.Width / m_BlendMaxWidth;
            WeakReferenceMessenger.Default.Send(blendLevel.ToString(), MessageToken.MaskGradation);
        }

        /// <summary>
        /// 為 Polygon 加入右鍵菜單
        /// </summary>
        /// <param name="polygon"></param>
        private void AddContentMenu(CubicBezierPolygon polygon)
        {
            // Only the add item is active on the polygon's menu; the other three exist disabled
            // and without click handlers, keeping the four-item order Polygon_ContextMenu_Opened
            // relies on.
            polygon.ContextMenu = new ContextMenu();

            var addItem = new MenuItem { Header = m_ViewModel.MenuItem_AddPoint };
            addItem.Click += AddItem_Click;
            _ = polygon.ContextMenu.Items.Add(addItem);

            var deleteItem = new MenuItem { Header = m_ViewModel.MenuItem_DeletePoint, IsEnabled = false };
            _ = polygon.ContextMenu.Items.Add(deleteItem);

            var enableItem = new MenuItem { Header = m_ViewModel.MenuItem_Enable, IsEnabled = false };
            _ = polygon.ContextMenu.Items.Add(enableItem);

            var disableItem = new MenuItem { Header = m_ViewModel.MenuItem_Disable, IsEnabled = false };
            _ = polygon.ContextMenu.Items.Add(disableItem);

            polygon.ContextMenu.Opened += Polygon_ContextMenu_Opened;
        }

        /// <summary>
        /// Polygon 右鍵菜單開啟時更新文字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Polygon_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Headers are replaced by index with localized text each time the menu opens; indices
            // 0 to 3 must match the order AddContentMenu adds items, and a missing or non-MenuItem
            // entry would throw on the cast.
            if (sender is ContextMenu contextMenu)
            {
                ((MenuItem)contextMenu.Items[0]).Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                ((MenuItem)contextMenu.Items[1]).Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                ((MenuItem)contextMenu.Items[2]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                ((MenuItem)contextMenu.Items[3]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");
            }
        }

        /// <summary>
        /// 右鍵菜單加點
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            // Same insertion as the left-click path, but at the point saved by the right-button
            // handler and without a tool check, so that handler must have run for the current
            // border first.
            var anchorPoints = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder.Tag).ToList();

            var result = m_currentBezierBorder.GetPointAndIndex(m_CurrentPolygonPoint);
            var index = result.Item1;

            // 沒有找到插入點
            if (index == -1)
            {
                return;
            }

            m_currentAnchorPoint = anchorPoints[index];
            var anchorPointsIndex = m_anchorPoints.IndexOf(m_currentAnchorPoint);

            // 取得對應台面的名稱
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

            double left = Canvas.GetLeft(m_currentpolygon);
            double top = Canvas.GetTop(m_currentpolygon);

            foreach (var item in m_anchorPoints)
            {
                item.UpdateLocation();
            }

            // Reaching the limit returns quietly, after the anchor locations have already been
            // refreshed.
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
            {
                return;
            }

            if (m_currentpolygon.Tag.ToString() is not { } tag)
            {
                return;
            }

            // Entries 2(index+1) - 1 and 2(index+1) become the new anchor's control pair, as in
            // the left-click path.
            if (index >= 0 && index < anchorPoints.Count - 1)
            {
                var newPoint = result.Item2;
                var anchorPoint = new AnchorPoint(newPoint.X + left, newPoint.Y + top, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);

                var thumb = anchorPoint.Draw();
                AddContentMenu(thumb);

                // Add Event
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;

                _ = m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);

                m_anchorPoints.Insert(anchorPointsIndex + 1, anchorPoint);
                m_currentpolygon.PointCollection.Insert(index + 1, newPoint);

                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, newPoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), newPoint);
            }
            else if (index == anchorPoints.Count - 1)
            {
                // Appending after the last anchor keeps anchor 0's closing control entry at the
                // end of the list.
                var newPoint = result.Item2;
                var anchorPoint = new AnchorPoint(newPoint.X + left, newPoint.Y + top, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);

                var thumb = anchorPoint.Draw();
                AddContentMenu(thumb);

                // Add Event
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;

                _ = m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);

                m_anchorPoints.Insert(anchorPointsIndex + 1, anchorPoint);
                m_currentpolygon.PointCollection.Add(newPoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, newPoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), newPoint);
            }

            // Border and polygon are refreshed from the same collections, as after a drag.
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(justSelf: true);

            m_currentpolygon.Refresh(justSelf: true);
        }

        /// <summary>
        /// 為 Thumb 加入右鍵菜單
        /// </summary>
        /// <param name="m_thumb"></param>
        private void AddContentMenu(Thumb m_thumb)
        {
            // Unlike the polygon menu, every thumb item has a click handler; Disable starts off,
            // and the thumb also gets its own right-button and Opened handlers.
            m_thumb.ContextMenu = new ContextMenu();
            m_thumb.ContextMenu.Opened += ContextMenu_Opened;
            m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;

            var addItem = new MenuItem { Header = m_ViewModel.MenuItem_AddPoint };
            addItem.Click += Thumb_Add_Click;
            _ = m_thumb.ContextMenu.Items.Add(addItem);

            var deleteItem = new MenuItem { Header = m_ViewModel.MenuItem_DeletePoint };
            deleteItem.Click += Thumb_Remove_Click;
            _ = m_thumb.ContextMenu.Items.Add(deleteItem);

            var enableItem = new MenuItem { Header = m_ViewModel.MenuItem_Enable };
            enableItem.Click += Thumb_EnbaleBezier_Click;
            _ = m_thumb.ContextMenu.Items.Add(enableItem);

            var disableItem = new MenuItem { Header = m_ViewModel.MenuItem_Disable };
            disableItem.Click += Thumb_DisableBezier_Click;
            disableItem.IsEnabled = false;
            _ = m_thumb.ContextMenu.Items.Add(disableItem);
        }

        /// <summary>
        /// 關閉或開啟貝塞爾線
        /// </summary>
        /// <param name="isVisible"></param>
        private void SetBezierLineVisibility(bool isVisible)
        {
            // Handles and lines always change together; Hidden leaves them in layout but undrawn,
            // unlike Collapsed.
            if (isVisible)
            {
                m_BezierPoint1.IsVisibility = true;
                m_BezierPoint2.IsVisibility = true;

                m_BezierLine1.Visibility = Visibility.Visible;
                m_BezierLine2.Visibility = Visibility.Visible;
            }
            else
            {
                m_BezierPoint1.IsVisibility = false;
                m_BezierPoint2.IsVisibility = false;
                m_BezierLine1.Visibility = Visibility.Hidden;
                m_BezierLine2.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 傳入影像為 Mono8，獲得對應反轉後的影像
        /// </summary>
        /// <param name="bitmapImage"></param>
        /// <returns>反轉後的影像</returns>
        private BitmapSource InvertIMG(BitmapSource bitmapImage)
        {
            // A 1-bit image is kept as is and any other format is converted to 8-bit gray, so the
            // buffer holds either packed 1-bit pixels or one byte per pixel.
            var bitmapSource = bitmapImage.Format.BitsPerPixel == 1 ? bitmapImage : new FormatConvertedBitmap(bitmapImage, PixelFormats.Gray8, null, 0);

            // 計算步幅（Stride size）
            int stride = ((bitmapSource.PixelWidth * bitmapSource.Format.BitsPerPixel + 31) / 32) * 32;

            // 創建像素數組
            byte[] pixels = new byte[bitmapSource.PixelHeight * stride];

            // 複製像素數據
            bitmapSource.CopyPixels(pixels, stride, 0);

            // 遍歷每個像素進行取反
            for (int y = 0; y < bitmapSource.PixelHeight; y++)
            {
                for (int x = 0; x < bitmapSource.PixelWidth; x++)
                {
                    // The stride is the row's bit count rounded up to a multiple of 32 and used as
                    // a byte count: a 100-pixel Gray8 row gives (800 + 31) / 32 = 25, times 32 =
                    // 800 bytes, of which the first 100 hold pixels, and each row starts at y *
                    // stride.
                    int index = y * stride + x;
                    // 255 - b flips every bit of the byte: for Gray8 it inverts one pixel's level,
                    // for 1 bpp it inverts eight packed pixels at once; PixelWidth bytes per row
                    // covers at least every packed byte.
                    pixels[index] = (byte)(255 - pixels[index]); // 取反像素值
                }
            }

            // The result is rebuilt at 96 DPI in the matching format, BlackWhite for 1 bpp or
            // Gray8 otherwise, with the same stride, so the source's DPI is not carried over.
            if (bitmapSource.Format.BitsPerPixel == 1)
            {
                // 創建反轉後的 BitmapSource
                BitmapSource invertedBitmap = BitmapSource.Create(
                    bitmapSource.PixelWidth, bitmapSource.PixelHeight,
                    96, 96, // DPI
                    PixelFormats.BlackWhite, // Mono1
                    null,
                    pixels, stride);
                return invertedBitmap;
            }
            else
            {
                // 創建反轉後的 BitmapSource
                BitmapSource invertedBitmap = BitmapSource.Create(
                    bitmapSource.PixelWidth, bitmapSource.PixelHeight,
                    96, 96, // DPI
                    PixelFormats.Gray8,
                    null,
                    pixels, stride);
                return invertedBitmap;
            }
        }
    }
}
