/*
 * Handles mouse editing of the cubic Bezier mask polygons on the canvas. Dragging an anchor thumb
 * moves the anchor, its polygon point and its two control points, and also the shared handle
 * points and lines when its Bezier handles are on; the polygon and its border outline are then
 * refreshed. Points are inserted either by left-clicking the border in Add mode or through the
 * border's context menu. Both paths find a segment with GetPointAndIndex and insert at matching
 * positions in m_anchorPoints, PointCollection and ContrlPointCollection. The blend thumb resizes
 * a border that keeps the maximum aspect ratio, and its width ratio is sent through
 * WeakReferenceMessenger. Fields such as m_currentpolygon, m_currentBezierBorder and
 * m_CurrentPolygonPoint carry state between handlers, so the border's right-click must run before
 * AddItem_Click.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UserControl = System.Windows.Controls.UserControl;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// Interaction logic for ContentsMaskingAdjustPanel.xaml
    /// </summary>
    public partial class ContentsMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        #region Methods

        /// <summary>
        /// サムポリゴンのドラッグデルタイベント
        /// </summary>
        private void Thumb_Polygon_DragDelta(object sender, DragDeltaEventArgs e)
        {
            //マウスが選択モード or 点追加モードのとき、処理を実行する
            if (toolBar.SelectTools ==  SelectTools.Selector || toolBar.SelectTools ==  SelectTools.Add)
            {
                //サムを取得
                Thumb mointhumb = (Thumb)sender;
                //アンカーポイントを取得
                AnchorPoint point = m_anchorPoints.Where(o => o.Key == mointhumb.DataContext.ToString()).Single();
                // Collects the anchors that share the dragged anchor's Tag, in m_anchorPoints
                // order, and the dragged anchor's position in that list is used as its index into
                // PointCollection. Single above throws unless exactly one anchor has the thumb's
                // key.
                List<AnchorPoint> points = m_anchorPoints.Where(p => p.Tag == point.Tag).ToList();
                //ポリゴンを取得
                m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[point.Tag];
                //現在の点のインデックスを取得
                int index = points.IndexOf(point);
                //ドラッグ距離を取得
                int xDistance = (int)e.HorizontalChange;
                // Deltas are truncated toward zero, so a change of 0.7 pixels moves nothing and
                // -1.6 moves by -1.
                int yDistance = (int)e.VerticalChange;
                //ドラッグ距離計算用
                double xdistaceCount = xDistance;
                double ydistaceCount = yDistance;

                // From here on, horizon carries the X delta and ydistaceCount the Y delta, and the
                // clamps below may shorten either one.
                double horizon = xdistaceCount;
                //アンカーポイントが画面を超えた時
                if (point.X + horizon > (gridContainer.Width + _canvas.Width) / 2)
                {
                    // X is kept between (canvas width - container width)/2 and (container width +
                    // canvas width)/2. For example, a container of 800 and a canvas of 600 give
                    // -100 to 700, so an anchor at X 690 dragged by +20 moves only +10.
                    horizon = (gridContainer.Width + _canvas.Width) / 2 - point.X;
                }
                if (point.X + horizon < (_canvas.Width - gridContainer.Width) / 2)
                {
                    horizon = (_canvas.Width - gridContainer.Width) / 2 - point.X;
                }
                if (point.Y + ydistaceCount > (gridContainer.Height + _canvas.Height) / 2)
                {
                    // Y uses the same clamp with heights and is applied to ydistaceCount.
                    ydistaceCount = (gridContainer.Height + _canvas.Height) / 2 - point.Y;
                }
                if (point.Y + ydistaceCount < (_canvas.Height - gridContainer.Height) / 2)
                {
                    ydistaceCount = (_canvas.Height - gridContainer.Height) / 2 - point.Y;
                }
                //アンカーポイントを移動
                point.X += horizon;
                point.Y += ydistaceCount;
                point.Move();
                //ポリゴンの点を更新
                m_currentpolygon.PointCollection[index] = new Point(m_currentpolygon.PointCollection[index].X + horizon, m_currentpolygon.PointCollection[index].Y + ydistaceCount);
                // The polygon point is shifted by the clamped delta rather than set to the
                // anchor's position, because polygon points are relative to the polygon's canvas
                // offset. Control points come two per anchor: anchor k of 1 or more owns indices
                // 2k-1 and 2k, while anchor 0 owns index 0 and the last index. For example, index
                // 2 moves control points 3 and 4.
                if (index == 0)
                {
                    // Anchor 0 moves both the first and the last control point, which together
                    // form its pair.
                    m_currentpolygon.ContrlPointCollection[0]
                        = new Point(m_currentpolygon.ContrlPointCollection[index].X + horizon, m_currentpolygon.ContrlPointCollection[index].Y + ydistaceCount);
                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1]
                        = new Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + horizon, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + ydistaceCount);
                }
                else
                {
                    //ポリゴンのベジェ曲線の点を更新
                    m_currentpolygon.ContrlPointCollection[2 * index - 1]
                    = new Point(m_currentpolygon.ContrlPointCollection[2 * index - 1].X + horizon, m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + ydistaceCount);
                    // Both control points of the anchor get the same shift, so the curve next to
                    // the anchor is translated with it.
                    m_currentpolygon.ContrlPointCollection[2 * index]
                        = new Point(m_currentpolygon.ContrlPointCollection[2 * index].X + horizon, m_currentpolygon.ContrlPointCollection[2 * index].Y + ydistaceCount);
                }

                // When this anchor has its Bezier handles enabled, the shared handle points
                // m_BezierPoint1 and m_BezierPoint2 are translated by the same delta. Each handle
                // line is then redrawn from its handle to the anchor's new position.
                if (point.IsEnableBezier)
                {
                    //ベジェカーブのアンカーポイントを更新
                    m_BezierPoint1.X += horizon;
                    m_BezierPoint1.Y += ydistaceCount;
                    m_BezierPoint2.X += horizon;
                    m_BezierPoint2.Y += ydistaceCount;
                    //ラインを移動
                    m_BezierLine1.X1 = m_BezierPoint1.X;
                    m_BezierLine1.Y1 = m_BezierPoint1.Y;
                    m_BezierLine1.X2 = point.X;
                    m_BezierLine1.Y2 = point.Y;

                    m_BezierLine2.X1 = m_BezierPoint2.X;
                    m_BezierLine2.Y1 = m_BezierPoint2.Y;
                    m_BezierLine2.X2 = point.X;
                    m_BezierLine2.Y2 = point.Y;
                    //アンカーポイントを移動
                    m_BezierPoint1.Move();
                    m_BezierPoint2.Move();
                }

                //境界のポリゴンを更新
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                //境界を再度表示
                m_currentBezierBorder.Refresh(true);
                m_currentpolygon.Refresh(true);
                // While the blend point is visible, the polygon's Tag string is sent with the
                // ContentsMaskGradationBorder token, so recipients registered under that token
                // learn which polygon moved.
                if (m_BlendPoint.IsVisibility)
                {
                    string key = m_currentpolygon.Tag.ToString();
                    if (key != null) WeakReferenceMessenger.Default.Send(key, MessageToken.ContentsMaskGradationBorder);
                }
            }
        }

        //サムポリゴンのドラッグ完了イベント
        private void Thumb_Polygon_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // 位置がずっと一緒のときに反応しないようにする
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                // This is reached only when the drag ended away from its start, so a click without
                // movement leaves the mask untouched. If the blend border is shown, its width
                // ratio is re-sent before UpdateMask runs.
                if (m_BlendBorder.Visibility == Visibility.Visible)
                {
                    // This is the ratio of current to maximum width, e.g. 150 / 200 gives 0.75,
                    // sent as text from double.ToString.
                    var blend = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send(blend.ToString(), MessageToken.ContentsMaskGradation);
                }
                //処理を渡す（変換の更新処理）
                UpdateMask();
            }
        }

        //コンテキストメニュー
        /// <summary>
        /// ベジェ曲線の境界のマウスアップイベント
        /// </summary>
        private void BezierBorder_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the event handled stops the mouse-up from routing further up the element
            // tree.
            e.Handled = true;
        }

        /// <summary>
        /// ベジェ曲線の境界のマウス移動イベント
        /// </summary>
        private void BezierBorder_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Shows a hand cursor while over the border, and marks the move handled so it stops
            // routing further.
            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Hand);
            e.Handled = true;
        }

        /// <summary>
        /// ベジェ曲線の境界の右クリックイベント
        /// </summary>
        private void BezierBorder_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //右クリックした相対位置を取得
            m_CurrentPolygonPoint = e.GetPosition(m_currentBezierBorder);
            //ContextMenuを表示する
            m_currentBezierBorder.ContextMenu.IsOpen = true;
            //MenuItem 点追加
            int pointCount = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder.Tag).ToList().Count;
            // pointCount counts the anchors of the border's polygon. The add-point item is found
            // by its header containing m_ViewModel.MenuItem_AddPoint and is disabled once the
            // count reaches m_polygonMaxCount; with a limit of 20, 20 anchors disable it and 19
            // enable it. The position stored above is where AddItem_Click later inserts.
            foreach (var item in m_currentBezierBorder.ContextMenu.Items)
            {
                if (item is MenuItem menuItem)
                {
                    var menuStr = menuItem.Header.ToString();
                    if (menuStr != null)
                    {
                        if (menuStr.Contains(m_ViewModel.MenuItem_AddPoint))
                        {
                            if (pointCount >= m_polygonMaxCount)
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
                        // A MenuItem with a null header is logged as an error through a thrown and
                        // caught exception, and the loop goes on with the next item.
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage($"menuStr is null"));
                        }
                        catch (InvalidOperationException exception)
                        {
                            LogUtils.Error(exception);
                        }
                    }

                }
                else
                {
                    // Items that are not a MenuItem are logged the same way and skipped.
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage($"menuItem is null"));
                    }
                    catch (InvalidOperationException exception)
                    {
                        LogUtils.Error(exception);
                    }
                }
            }
            // Handled so the right-click does not route on past the border.
            e.Handled = true;
        }

        /// <summary>
        /// ベジェ曲線の境界の左クリックイベント
        /// </summary>
        private void BezierBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //点追加モードのとき、点を追加する
            if (toolBar.SelectTools == SelectTools.Add)
            {
                // The position is taken relative to the border, the same space that
                // GetPointAndIndex and PointCollection use.
                var point = e.GetPosition(m_currentBezierBorder);
                // These are the anchors of the border's polygon, in the same order as its
                // PointCollection.
                List<AnchorPoint> points = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder.Tag).ToList();
                //ポイント情報を取得
                var result = m_currentBezierBorder.GetPointAndIndex(point);
                //最低値を取得
                int minIndex = result.Item1;
                // GetPointAndIndex gives the index of the anchor that starts the chosen segment,
                // together with the point to insert. For -1 the method returns at once, and the
                // event is left unhandled.
                if (minIndex == -1)
                    return;
                //アンカーポイントを取得
                m_currentAnchorPoint = points[minIndex];
                //アンカーポイントにインデックスを割り当てる
                int index = m_anchorPoints.IndexOf(m_currentAnchorPoint);
                //ポリゴンを取得
                m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
                //ポリゴンの相対位置を取得
                var relativepoint_x = Canvas.GetLeft(m_currentpolygon);
                // This is the polygon's canvas offset; adding it to a polygon-space point gives
                // the canvas position of the new anchor thumb.
                var relativepoint_y = Canvas.GetTop(m_currentpolygon);
                // UpdateLocation is called on every anchor of every polygon before the limit
                // check, so it runs even when no point is added.
                foreach (var item in m_anchorPoints)
                {
                    item.UpdateLocation();
                }
                //ポイント数を制限する
                if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
                    return;
                // For an interior segment the new point goes right after anchor minIndex at every
                // level: after it in m_anchorPoints, at minIndex+1 in PointCollection, and as a
                // control pair at 2(minIndex+1)-1 and 2(minIndex+1). For example, minIndex 1 puts
                // the point at 2 and its control points at 3 and 4.
                if (minIndex >= 0 && minIndex < points.Count - 1)
                {
                    //新規アンカーポイントを追加
                    var newpoint = result.Item2;
                    string? tag = m_currentpolygon.Tag.ToString();
                    if (tag != null)
                    {
                        // The anchor is created at canvas coordinates, the polygon-space point
                        // plus the polygon's offset, and takes the Z index of the anchor it
                        // follows.
                        AnchorPoint anchorPoint = new AnchorPoint(newpoint.X + relativepoint_x, newpoint.Y + relativepoint_y, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);
                        var mointhumb = anchorPoint.Draw();
                        AddContentMenu(mointhumb);
                        //サムポリゴンのイベント処理
                        mointhumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                        mointhumb.MouseMove += Thumb_Polygon_OnMouseMove;
                        mointhumb.DragDelta += Thumb_Polygon_DragDelta;
                        mointhumb.DragStarted += Thumb_DragStarted;
                        mointhumb.DragCompleted += Thumb_Polygon_DragCompleted;
                        //キャンバスにサムポリゴンを表示
                        m_Canvas.Children.Add(mointhumb);
                        //サムポリゴンのサイズを合わせる
                        ResetThumb(mointhumb);
                        // Inserting right after the segment's start anchor keeps the filtered
                        // anchor list in step with PointCollection.
                        m_anchorPoints.Insert(index + 1, anchorPoint);
                        m_currentpolygon.PointCollection.Insert(minIndex + 1, newpoint);
                        // Both control points start on the new point itself, so the new anchor
                        // adds no handle pull of its own.
                        m_currentpolygon.ContrlPointCollection.Insert(2 * (minIndex + 1) - 1, newpoint);
                        m_currentpolygon.ContrlPointCollection.Insert(2 * (minIndex + 1), newpoint);
                    }
                }
                else if (minIndex == points.Count - 1)
                {
                    //ベジェ境界のポイントを　閉じる
                    var _point = result.Item2;
                    // This is the closing segment, from the last anchor back to anchor 0. The
                    // point is appended, which equals inserting at minIndex+1, and the control
                    // pair goes at 2n-1 and 2n for n anchors, in front of anchor 0's control
                    // point, which must stay last. With 4 anchors, control points 7 and 8 are
                    // inserted and anchor 0's old index 7 moves to 9.
                    string? tag = m_currentpolygon.Tag.ToString();
                    if (tag != null)
                    {
                        AnchorPoint anchorPoint = new AnchorPoint(_point.X + relativepoint_x, _point.Y + relativepoint_y, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);
                        var mointhumb = anchorPoint.Draw();
                        AddContentMenu(mointhumb);
                        //サムポリゴンのイベント処理
                        mointhumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                        mointhumb.MouseMove += Thumb_Polygon_OnMouseMove;
                        mointhumb.DragDelta += Thumb_Polygon_DragDelta;
                        mointhumb.DragStarted += Thumb_DragStarted;
                        mointhumb.DragCompleted += Thumb_Polygon_DragCompleted;
                        //キャンバスにサムポリゴンを表示
                        m_Canvas.Children.Add(mointhumb);
                        //サムポリゴンのサイズを合わせる
                        ResetThumb(mointhumb);
                        m_anchorPoints.Insert(index + 1, anchorPoint);
                        m_currentpolygon.PointCollection.Add(_point);
                        m_currentpolygon.ContrlPointCollection.Insert(2 * (minIndex + 1) - 1, _point);
                        m_currentpolygon.ContrlPointCollection.Insert(2 * (minIndex + 1), _point);
                    }
                }
                //境界のポリゴンを更新
                m_currentBezierBorder.PointCollection =
                    m_currentpolygon.PointCollection;
                // The collections are reassigned after the inserts and redrawn, so the border
                // outline matches the polygon; this also happens when the limit blocked the
                // insert.
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                //境界を再度表示
                m_currentBezierBorder.Refresh(true);
                m_currentpolygon.Refresh(true);
            }
            // Handled so the click does not reach elements under the border.
            e.Handled = true;
        }



        /// <summary>
        /// ブレンドサムのドラッグデルタイベント
        /// </summary>
        private void BlendThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {

            // Width shrinks by twice the horizontal change, because both sides move in, and height
            // follows at the ratio m_BlendMaxHeight / m_BlendMaxWidth. For example, a maximum of
            // 200x100 at full size with a drag of +10 gives 180x90.
            double newWidth = m_BlendBorder.Width - (e.HorizontalChange * 2);
            double newHeight = m_BlendBorder.Height - (2 * e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth);
            // A step that would exceed the maximum or drop below 2 is ignored whole rather than
            // clamped, so a fast drag can stop short of the limit.
            if (newWidth <= m_BlendMaxWidth && newHeight <= m_BlendMaxHeight && newWidth >= 2 && newHeight >= 2)
            {
                // The top-left corner moves by the change horizontally and by the scaled change
                // vertically, half the size reduction on each axis, and the border is then placed
                // at that corner.
                m_BlendPoint.X += e.HorizontalChange;
                m_BlendPoint.Y += e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth; ;
                m_BlendPoint.Move();
                m_BlendBorder.Width = newWidth;
                m_BlendBorder.Height = newHeight;
                Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
                Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            }
        }

        private void BlendThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Sends the final width ratio with the ContentsMaskGradation token; for example, 90 of
            // 200 sends 0.45.
            var blend = m_BlendBorder.Width / m_BlendMaxWidth;
            WeakReferenceMessenger.Default.Send(blend.ToString(), MessageToken.ContentsMaskGradation);
        }

        #endregion

        #region Helper

        /// <summary>
        /// Builds the polygon's menu with add, delete, enable and disable items in that fixed
        /// order. Only add is enabled, and it calls AddItem_Click.
        /// </summary>
        private void AddContentMenu(CubicBezierPolygon polygon)
        {
            ContextMenu contextMenu = new ContextMenu();
            // Add item 追加
            MenuItem addItem = new MenuItem();
            addItem.Header = m_ViewModel.MenuItem_AddPoint;
            addItem.Click += AddItem_Click;
            contextMenu.Items.Add(addItem);
            // Delete item 削除
            MenuItem deleteItem = new MenuItem();
            deleteItem.Header = m_ViewModel.MenuItem_DeletePoint;
            deleteItem.IsEnabled = false;
            contextMenu.Items.Add(deleteItem);
            // Enable item 有効
            MenuItem enableItem = new MenuItem();
            enableItem.Header = m_ViewModel.MenuItem_Enable;
            enableItem.IsEnabled = false;
            contextMenu.Items.Add(enableItem);
            // Disable item 無効
            MenuItem disableItem = new MenuItem();
            disableItem.Header = m_ViewModel.MenuItem_Disable;
            disableItem.IsEnabled = false;
            contextMenu.Items.Add(disableItem);
            polygon.ContextMenu = contextMenu;
            // Add event handler
            polygon.ContextMenu.Opened += Polygon_ContextMenu_Opened;
        }

        /// <summary>
        /// Relabels the items by position with localized text each time the menu opens. This relies
        /// on the order built in AddContentMenu and needs the first four items to be MenuItems.
        /// </summary>
        private void Polygon_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (sender is ContextMenu contextMenu)
            {
                MenuItem add = (MenuItem)contextMenu.Items[0];
                add.Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");

                MenuItem delete = (MenuItem)contextMenu.Items[1];
                delete.Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint"); ;

                MenuItem enable = (MenuItem)contextMenu.Items[2];
                enable.Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable"); ;

                MenuItem disable = (MenuItem)contextMenu.Items[3];
                disable.Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable"); ;
            }
        }

        /// <summary>
        /// Inserts at the point stored by the border's right-click. It uses the same segment
        /// search, limit check and index layout as the left-click path, but does not check the
        /// selected tool.
        /// </summary>
        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            var point = m_CurrentPolygonPoint;
            List<AnchorPoint> points = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder.Tag).ToList();
            //ポイント情報を取得
            var result = m_currentBezierBorder.GetPointAndIndex(point);
            //最低値を取得
            int minIndex = result.Item1;
            // -1 means no segment was found, and nothing is added.
            if (minIndex == -1)
                return;
            //アンカーポイントを取得
            m_currentAnchorPoint = points[minIndex];
            //アンカーポイントにインデックスを割り当てる
            int index = m_anchorPoints.IndexOf(m_currentAnchorPoint);
            //ポリゴンを取得
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            //ポリゴンの相対位置を取得
            var relativepoint_x = Canvas.GetLeft(m_currentpolygon);
            var relativepoint_y = Canvas.GetTop(m_currentpolygon);
            foreach (var item in m_anchorPoints)
            {
                item.UpdateLocation();
            }
            //ポイント数を制限する
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
                return;
            if (minIndex >= 0 && minIndex < points.Count - 1)
            {
                //新規アンカーポイントを追加
                var newpoint = result.Item2;
                string? tag = m_currentpolygon.Tag.ToString();
                if (tag != null)
                {
                    AnchorPoint anchorPoint = new AnchorPoint(newpoint.X + relativepoint_x, newpoint.Y + relativepoint_y, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);
                    var mointhumb = anchorPoint.Draw();
                    AddContentMenu(mointhumb);
                    //サムポリゴンのイベント処理
                    mointhumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    mointhumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    mointhumb.DragDelta += Thumb_Polygon_DragDelta;
                    mointhumb.DragStarted += Thumb_DragStarted;
                    mointhumb.DragCompleted += Thumb_Polygon_DragCompleted;
                    //キャンバスにサムポリゴンを表示
                    m_Canvas.Children.Add(mointhumb);
                    //サムポリゴンのサイズを合わせる
                    ResetThumb(mointhumb);
                    m_anchorPoints.Insert(index + 1, anchorPoint);
                    m_currentpolygon.PointCollection.Insert(minIndex + 1, newpoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (minIndex + 1) - 1, newpoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (minIndex + 1), newpoint);
                }
            }
            else if (minIndex == points.Count - 1)
            {
                //ベジェ境界のポイントを　閉じる
                var _point = result.Item2;
                string? tag = m_currentpolygon.Tag.ToString();
                if (tag != null)
                {
                    AnchorPoint anchorPoint = new AnchorPoint(_point.X + relativepoint_x, _point.Y + relativepoint_y, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);
                    var mointhumb = anchorPoint.Draw();
                    AddContentMenu(mointhumb);
                    //サムポリゴンのイベント処理
                    mointhumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    mointhumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    mointhumb.DragDelta += Thumb_Polygon_DragDelta;
                    mointhumb.DragStarted += Thumb_DragStarted;
                    mointhumb.DragCompleted += Thumb_Polygon_DragCompleted;
                    //キャンバスにサムポリゴンを表示
                    m_Canvas.Children.Add(mointhumb);
                    //サムポリゴンのサイズを合わせる
                    ResetThumb(mointhumb);
                    m_anchorPoints.Insert(index + 1, anchorPoint);
                    m_currentpolygon.PointCollection.Add(_point);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (minIndex + 1) - 1, _point);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (minIndex + 1), _point);
                }
            }
            //境界のポリゴンを更新
            m_currentBezierBorder.PointCollection =
                m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            //境界を再度表示
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);
        }

        /// <summary>
        /// Gives a newly drawn anchor thumb its own menu with add, delete, enable and disable
        /// items, plus a right-button handler. Disable starts off, while the other three start
        /// clickable.
        /// </summary>
        private void AddContentMenu(Thumb m_thumb)
        {
            ContextMenu contextMenu = new ContextMenu();
            m_thumb.ContextMenu = contextMenu;
            // Add event handler
            m_thumb.ContextMenu.Opened += ContextMenu_Opened;
            m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
            // Add item 追加
            MenuItem addItem = new MenuItem();
            addItem.Header = m_ViewModel.MenuItem_AddPoint;
            addItem.Click += Thumb_Add_Click;
            contextMenu.Items.Add(addItem);
            // Delete item 削除
            MenuItem deleteItem = new MenuItem();
            deleteItem.Header = m_ViewModel.MenuItem_DeletePoint;
            deleteItem.Click += Thumb_Remove_Click;
            contextMenu.Items.Add(deleteItem);
            // Enable item 有効
            MenuItem enableItem = new MenuItem();
            enableItem.Header = m_ViewModel.MenuItem_Enable;
            enableItem.Click += Thumb_EnbaleBezier_Click;
            contextMenu.Items.Add(enableItem);
            // Disable item 無効
            MenuItem disableItem = new MenuItem();
            disableItem.Header = m_ViewModel.MenuItem_Disable;
            disableItem.Click += Thumb_DisableBezier_Click;
            disableItem.IsEnabled = false;
            contextMenu.Items.Add(disableItem);
        }
        /// <summary>
        /// Handle points and handle lines are switched together, so a line is never shown without
        /// its handle; hidden lines are Collapsed and take no layout space.
        /// </summary>
        private void SetBezierLineVisibility(bool isVisible)
        {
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
                m_BezierLine1.Visibility = Visibility.Collapsed;
                m_BezierLine2.Visibility = Visibility.Collapsed;

            }
        }

        /// <summary>
        /// Works on a grayscale copy: a 1-bit image is used as it is, and any other format is first
        /// converted to Gray8.
        /// </summary>
        private BitmapSource InvertIMG(BitmapSource bitmapImage)
        {
            var originalimage = bitmapImage.Format.BitsPerPixel == 1 ? bitmapImage : new FormatConvertedBitmap(bitmapImage, System.Windows.Media.PixelFormats.Gray8, null, 0);
            // The same stride sizes the buffer, reads the pixels and builds the result, so the
            // three stay consistent.
            int stride = (originalimage.PixelWidth * originalimage.Format.BitsPerPixel + 31) / 32 * 32;
            var imgdata = new byte[originalimage.PixelHeight * stride];
            originalimage.CopyPixels(imgdata, stride, 0);

            for (int i = 0; i < originalimage.PixelHeight; i++)
            {
                for (int j = 0; j < originalimage.PixelWidth; j++)
                {
                    // The first PixelWidth bytes of each row are inverted as 255 minus the value,
                    // so 200 becomes 55; in Gray8 each byte is one pixel.
                    int index = i * stride + j;
                    imgdata[index] = (byte)(255 - imgdata[index]);
                }
            }
            // The result is built at 96 DPI, in BlackWhite for 1-bit input and in Gray8 otherwise,
            // and the source DPI is not carried over.
            if (originalimage.Format.BitsPerPixel == 1)
                return BitmapSource.Create(originalimage.PixelWidth, originalimage.PixelHeight, 96, 96, System.Windows.Media.PixelFormats.BlackWhite, null, imgdata, stride);
            else
                return BitmapSource.Create(originalimage.PixelWidth, originalimage.PixelHeight, 96, 96, System.Windows.Media.PixelFormats.Gray8, null, imgdata, stride);
        }
        #endregion
    }
}
