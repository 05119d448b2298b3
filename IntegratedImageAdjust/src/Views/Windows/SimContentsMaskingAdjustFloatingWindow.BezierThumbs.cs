/*
 * Handles the right-click menu and the Bezier handles for anchor points of the mask polygons on
 * the canvas: it removes or adds anchors, turns Bezier adjustment on or off for one anchor, and
 * drags the two shared handles. The anchors in m_anchorPoints that share a Tag line up index for
 * index with that polygon's PointCollection. ContrlPointCollection holds two control points per
 * anchor: for anchor i, index 2i and index 2i-1, where anchor 0 uses the last index instead of
 * 2i-1. After each edit the polygon and m_currentBezierBorder share the same collections and are
 * refreshed. Then either the blend messages are sent or UpdateMask runs. The menu handlers act on
 * m_currentAnchorPoint, which must already be set. Handle drags rely on the enable handler having
 * stored that anchor's Key in the handles' Tag.
 */
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Mouse = System.Windows.Input.Mouse;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using CommunityToolkit.Mvvm.Messaging;
using System.Windows.Media;
using System.Windows.Interop;
using LorviZa.Controls;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// SimContentsMaskingAdjustFloatingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SimContentsMaskingAdjustFloatingWindow : Window
    {
        #region Methods

        /// <summary>
        /// コンテキストメニューを開く時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Greys out whichever of the enable and disable items does not fit the current
            // anchor's IsEnableBezier flag, so only the valid switch can be chosen.
            if (sender is ContextMenu menu)
            {
                foreach (var item in menu.Items)
                {
                    if (item is MenuItem menuItem)
                    {
                        // Items are matched by checking whether the header text contains the view
                        // model's menu text. The enable text is checked first, so a header that
                        // contains both texts is treated as the enable item.
                        string menuStr = menuItem.Header.ToString();
                        if (!string.IsNullOrEmpty(menuStr))
                        {
                            // ベジエ調整が有効な場合
                            if (menuStr.Contains(m_ViewModel.MenuItem_Enable))
                            {
                                // ベジエフラグがオンの場合
                                if (m_currentAnchorPoint.IsEnableBezier)
                                {
                                    // ベジエ調整有効メニューアイテムを無効に設定する
                                    menuItem.IsEnabled = false;
                                }
                                else
                                {
                                    // ベジエ調整有効メニューアイテムを有効に設定する
                                    menuItem.IsEnabled = true;
                                }
                            }
                            // ベジエ調整が無効な場合
                            else if (menuStr.Contains(m_ViewModel.MenuItem_Disable))
                            {
                                // ベジエフラグがオンの場合
                                if (m_currentAnchorPoint.IsEnableBezier)
                                {
                                    // ベジエ調整無効メニューアイテムを有効に設定する
                                    menuItem.IsEnabled = true;
                                }
                                else
                                {
                                    // ベジエ調整無効メニューアイテムを無効に設定する
                                    menuItem.IsEnabled = false;
                                }
                            }
                        }
                        else
                        {
                            // The exception is thrown only to be caught straight away and logged.
                            // The loop then goes on with the next item.
                            try
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("menuStr is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                // ロギング
                                LogUtils.Error(ex);
                            }
                        }
                    }
                    else
                    {
                        // Any menu entry that is not a MenuItem, a WPF Separator included, lands
                        // here and is logged, and the loop then goes on.
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            // ロギング
                            LogUtils.Error(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// アンカーポイント削除イベント
        /// </summary>
        /// <param name="sender">メニューアイテム</param>
        /// <param name="e">閉じたラッチイベント</param>
        private void Thumb_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (m_currentAnchorPoint != null)
            {
                // This is the anchor's position among the anchors with the same Tag, which is also
                // its index in the polygon's PointCollection. It must be taken before the anchor
                // is removed from m_anchorPoints.
                int currentPointIndex = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
                try
                {
                    if (m_currentpolygon == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    // ロギング
                    LogUtils.Error(ex);
                    // A Tag with no CubicBezierPolygon stops the removal before anything has been
                    // changed.
                    return;
                }
                // ポリゴンの最小値を設定する場合
                if (m_currentpolygon.PointCollection.Count <= m_polygonMinCount)
                {
                    return;
                }
                // The selection is cleared so that it does not keep pointing at a thumb that is
                // about to leave the canvas.
                if (m_currentSeletedUIelement == m_currentAnchorPoint.Thumb) m_currentSeletedUIelement = null;
                m_Canvas.Children.Remove(m_currentAnchorPoint.Thumb);
                m_anchorPoints.Remove(m_currentAnchorPoint);
                // The anchor's two control points must go as well, so that the layout of two
                // control points per anchor still lines up with the remaining points.
                m_currentpolygon.PointCollection.RemoveAt(currentPointIndex);
                m_currentpolygon.ContrlPointCollection.RemoveAt(currentPointIndex * 2);
                if (currentPointIndex == 0)
                {
                    // For anchor 0, the incoming control point sits at the end. Example with four
                    // anchors c0..c7: removing c0 and then the last item leaves c1..c6. The Move
                    // gives c2..c6,c1, so the old anchor 1's controls c2 and c1 now sit at index 0
                    // and at the last index.
                    m_currentpolygon.ContrlPointCollection.RemoveAt(m_currentpolygon.ContrlPointCollection.Count - 1);
                    m_currentpolygon.ContrlPointCollection.Move(0, m_currentpolygon.ContrlPointCollection.Count - 1);
                }
                else
                {
                    // Example with anchor i=2 and c0..c7: removing index 4 and then index 3 leaves
                    // c0,c1,c2,c5,c6,c7. The new segment from anchor 1 to the old anchor 3 uses c2
                    // and c5.
                    m_currentpolygon.ContrlPointCollection.RemoveAt(currentPointIndex * 2 - 1);
                }
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                // The handles were tied to one anchor's control indices, which have just shifted,
                // so they are hidden.
                SetBezierLineVisibility(false);
                m_currentpolygon.Refresh(true);
                m_currentBezierBorder.Refresh(true);
                // ブレンドを適用中の場合
                if (m_BlendPoint.IsVisibility)
                {
                    // ブレンドの更新を行う
                    string msgStr = m_currentpolygon.Tag.ToString();
                    if (msgStr != null)
                    {
                        // While a blend is shown, the blend is rebuilt by messages instead of by
                        // UpdateMask. The polygon Tag goes out first and the gradation rate after
                        // it.
                        WeakReferenceMessenger.Default.Send<string, string>(msgStr, MessageToken.ContentsMaskGradationBorder);
                    }
                    // The rate is the blend border's width as a share of its maximum. For example,
                    // 50 / 200 sends "0.25", formatted in the current culture.
                    double gradationRate = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send<string, string>(gradationRate.ToString(), MessageToken.ContentsMaskGradation);
                }
                else
                {
                    // プレビューの更新を行う
                    UpdateMask();
                }
            }
        }

        /// <summary>
        /// アンカーポイント追加イベント
        /// </summary>
        /// <param name="sender">メニューアイテム</param>
        /// <param name="e">閉じたラッチイベント</param>
        private void Thumb_Add_Click(object sender, RoutedEventArgs e)
        {
            // This index in the full list, across all Tags, decides where the new anchor is
            // inserted.
            int anchorPoints_PointIndex = m_anchorPoints.IndexOf(m_currentAnchorPoint);
            List<AnchorPoint> tagPoints = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            // This index within the same Tag matches the index in the polygon's PointCollection
            // and ContrlPointCollection.
            int currentPointIndex = tagPoints.IndexOf(m_currentAnchorPoint);
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            foreach (var item in m_anchorPoints)
            {
                // UpdateLocation runs on every anchor before the current anchor's X and Y are
                // copied into the new point.
                item.UpdateLocation();
            }
            // ポリゴンの最大値を設定する場合
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
            {
                return;
            }
            string msgStr = m_currentpolygon.Tag.ToString();
            if (msgStr == null)
            {
                return;
            }
            // The current anchor is not the last one, so the new point goes between it and the
            // next anchor. An anchor that is not found (index -1) takes neither branch, and only
            // the refresh below runs.
            if (currentPointIndex >= 0 && currentPointIndex < tagPoints.Count - 1)
            {
                AnchorPoint p12 = tagPoints[currentPointIndex];
                // The new anchor starts exactly on the current one and has to be dragged away to
                // change the outline.
                AnchorPoint p3 = new AnchorPoint(p12.X, p12.Y, AnchorPointType.None, msgStr, m_currentAnchorPoint.Zindex, "");
                // サムネイル作成
                Thumb thumb = p3.Draw();
                AddContentMenu(thumb);
                // イベント登録
                thumb.PreviewMouseLeftButtonDown += this.Thumb_MouseLeftButtonDown;
                thumb.MouseMove += this.Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += this.Thumb_Polygon_DragDelta;
                thumb.DragStarted += this.Thumb_DragStarted;
                thumb.DragCompleted += this.Thumb_Polygon_DragCompleted;
                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);
                // Inserting right after the current anchor puts the new one at position
                // currentPointIndex+1 among the anchors with the same Tag. That keeps it lined up
                // with the PointCollection insert below.
                m_anchorPoints.Insert(anchorPoints_PointIndex + 1, p3);
                // The polygon's own point is copied, so it is already in polygon-local
                // coordinates.
                System.Windows.Point p4 = new System.Windows.Point(m_currentpolygon.PointCollection[currentPointIndex].X, m_currentpolygon.PointCollection[currentPointIndex].Y);
                m_currentpolygon.PointCollection.Insert(currentPointIndex + 1, p4);
                // Both control points of the new anchor are set to the anchor itself, so it starts
                // as a sharp corner. Example with three anchors c0..c5 and i=0: the result is
                // c0,p4,p4,c1..c5, and the old anchor 1 keeps c1 at its new incoming index 3.
                m_currentpolygon.ContrlPointCollection.Insert(2 * (currentPointIndex + 1) - 1, p4);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (currentPointIndex + 1), p4);
            }
            else if (currentPointIndex == tagPoints.Count - 1)
            {
                // The last anchor gets its new point appended after it, just before the wrap back
                // to anchor 0.
                AnchorPoint p1 = tagPoints[currentPointIndex];
                AnchorPoint p2 = new AnchorPoint(p1.X, p1.Y, AnchorPointType.None, msgStr, m_currentAnchorPoint.Zindex, "");
                // サムネイル作成
                Thumb thumb = p2.Draw();
                AddContentMenu(thumb);
                // イベント登録
                thumb.PreviewMouseLeftButtonDown += this.Thumb_MouseLeftButtonDown;
                thumb.MouseMove += this.Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += this.Thumb_Polygon_DragDelta;
                thumb.DragStarted += this.Thumb_DragStarted;
                thumb.DragCompleted += this.Thumb_Polygon_DragCompleted;
                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);
                m_anchorPoints.Insert(anchorPoints_PointIndex + 1, p2);
                // Anchor X and Y are canvas coordinates, but polygon points are relative to the
                // polygon's canvas position. For example, X 250 with Left 100 gives 150.
                double left = Canvas.GetLeft(m_currentpolygon);
                double top = Canvas.GetTop(m_currentpolygon);
                double x = p2.X - left;
                double y = p2.Y - top;
                System.Windows.Point p3 = new System.Windows.Point(x, y);
                m_currentpolygon.PointCollection.Add(p3);
                // Example with three anchors c0..c5 and i=2: inserting at 5 and 6 gives
                // c0..c4,p3,p3,c5. c5, anchor 0's incoming control, stays last.
                m_currentpolygon.ContrlPointCollection.Insert(2 * (currentPointIndex + 1) - 1, p3);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (currentPointIndex + 1), p3);
            }
            // The border is refreshed here, but the mask preview is not updated by this handler.
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);
        }

        /// <summary>
        /// ベジエ調整を有効にするイベント
        /// </summary>
        /// <param name="sender">メニューアイテム</param>
        /// <param name="e">閉じたラッチイベント</param>
        private void Thumb_EnbaleBezier_Click(object sender, RoutedEventArgs e)
        {
            m_currentAnchorPoint.IsEnableBezier = true;
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            int currentIndex = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
            double left = Canvas.GetLeft(m_currentpolygon);
            double top = Canvas.GetTop(m_currentpolygon);
            // The two handle lines are drawn one layer above the anchor so that they are not
            // hidden under it.
            Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
            Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);
            // GetNearestBezierPoints supplies the starting handle positions. The first point feeds
            // handle 1 and control 2i, and the last point feeds handle 2 and the incoming control.
            var tangents = m_currentpolygon.GetNearestBezierPoints(m_currentpolygon.PointCollection[currentIndex]);
            // The polygon offset is added because the handles live in canvas coordinates, while
            // the tangents are polygon-local.
            m_BezierPoint1.X = tangents.FirstOrDefault().X + left;
            m_BezierPoint1.Y = tangents.FirstOrDefault().Y + top;
            m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
            // Both handles carry the anchor's Key. BezierThumb_DragDelta uses it to find the
            // anchor again.
            m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
            m_BezierPoint2.X = tangents.LastOrDefault().X + left;
            m_BezierPoint2.Y = tangents.LastOrDefault().Y + top;
            m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
            m_BezierPoint2.Tag = m_currentAnchorPoint.Key;
            m_currentpolygon.ContrlPointCollection[2 * currentIndex] = tangents.FirstOrDefault();
            // 最初の点の場合
            if (currentIndex == 0)
            {
                // Anchor 0's incoming control point wraps to the last index.
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = tangents.LastOrDefault();
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * currentIndex - 1] = tangents.LastOrDefault();
            }
            // Each line runs from its handle to the anchor. Dragging a handle changes only the
            // handle end.
            m_BezierLine1.X1 = m_BezierPoint1.X;
            m_BezierLine1.Y1 = m_BezierPoint1.Y;
            m_BezierLine1.X2 = m_currentAnchorPoint.X;
            m_BezierLine1.Y2 = m_currentAnchorPoint.Y;
            m_BezierLine2.X1 = m_BezierPoint2.X;
            m_BezierLine2.Y1 = m_BezierPoint2.Y;
            m_BezierLine2.X2 = m_currentAnchorPoint.X;
            m_BezierLine2.Y2 = m_currentAnchorPoint.Y;
            // Both handles start deselected. BezierThumb_PreviewMouseLeftButtonDown selects one of
            // them.
            m_BezierPoint1.IsSelected = false;
            m_BezierPoint2.IsSelected = false;
            m_BezierPoint1.Move();
            m_BezierPoint2.Move();
            ResetThumb(m_BezierPoint1.Thumb);
            ResetThumb(m_BezierPoint2.Thumb);
            SetBezierLineVisibility(true);
        }

        /// <summary>
        /// Pressing a handle deselects every anchor and selects only that handle. Any thumb other
        /// than handle 1 is treated as handle 2.
        /// </summary>
        private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            foreach (var item in m_anchorPoints)
            {
                item.IsSelected = false;
            }
            if (m_BezierPoint1.Thumb == thumb)
            {
                m_BezierPoint1.IsSelected = true;
                m_BezierPoint2.IsSelected = false;
            }
            else
            {
                m_BezierPoint2.IsSelected = true;
                m_BezierPoint1.IsSelected = false;
            }
            m_currentSeletedUIelement = thumb;
        }

        private void BezierThumb_MouseMove(Object? sender, MouseEventArgs? e)
        {
            // The hand cursor is set on every mouse move over a handle.
            Mouse.SetCursor(Cursors.Hand);
        }

        private void BezierThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A click without movement skips the location update and the mask refresh.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                m_BezierPoint1.UpdateLocation();
                m_BezierPoint2.UpdateLocation();
                // ブレンドを適用中の場合
                if (m_BlendPoint.IsVisibility)
                {
                    // ブレンドの更新を行う
                    string msgStr = m_currentpolygon?.Tag?.ToString();
                    if (msgStr != null)
                    {
                        WeakReferenceMessenger.Default.Send<string, string>(msgStr, MessageToken.ContentsMaskGradationBorder);
                    }
                    double gradationRate = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send<string, string>(gradationRate.ToString(), MessageToken.ContentsMaskGradation);
                }
                // プレビューの更新を行う
                UpdateMask();
            }
        }

        /// <summary>
        /// ベジエサムネイルのドラッグ移動イベント
        /// </summary>
        /// <param name="sender">サムネイルのオブジェクト</param>
        /// <param name="e">移動イベントの変化</param>
        private void BezierThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;

            // The anchor is found through handle 1's Tag. Both handles carry the same Key, so this
            // also works when handle 2 is dragged.
            m_currentAnchorPoint = m_anchorPoints.Where(p => p.Key == m_BezierPoint1.Tag).FirstOrDefault();

            if (m_currentAnchorPoint != null)
            {
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            }
            try
            {
                if (m_currentpolygon == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
                if (m_currentAnchorPoint == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentAnchorPoint is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                // ロギング
                LogUtils.Error(ex);
                return;
            }

            // This is the anchor's index within its Tag. It picks control 2i for handle 1 and
            // control 2i-1, or the last index, for handle 2.
            int currentIndex = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);

            // The drag deltas are cut to whole pixels, for example 3.7 becomes 3 and -2.5 becomes
            // -2.
            int horizontalChange = (int)e.HorizontalChange;
            int verticalChange = (int)e.VerticalChange;
            double setX = horizontalChange;
            double setY = verticalChange;
            double dTmpX = setX;

            if (m_BezierPoint1.Thumb == thumb)
            {

                // キャンバスの最大値を設定する場合
                if ((m_BezierPoint1.X + dTmpX) > (gridContainer.Width + _canvas.Width) / 2)
                {
                    dTmpX = (gridContainer.Width + _canvas.Width) / 2 - m_BezierPoint1.X;
                }

                // キャンバスの最小値を設定する場合
                if ((m_BezierPoint1.X + dTmpX) < (_canvas.Width - gridContainer.Width) / 2)
                {
                    dTmpX = (_canvas.Width - gridContainer.Width) / 2 - m_BezierPoint1.X;
                }

                // キャンバスの最大値を設定する場合
                if ((m_BezierPoint1.Y + setY) > (gridContainer.Height + _canvas.Height) / 2)
                {
                    setY = (gridContainer.Height + _canvas.Height) / 2 - m_BezierPoint1.Y;
                }
                // キャンバスの最小値を設定する場合
                if ((m_BezierPoint1.Y + setY) < (_canvas.Height - gridContainer.Height) / 2)
                {
                    setY = (_canvas.Height - gridContainer.Height) / 2 - m_BezierPoint1.Y;
                }

                // 計算後の値に設定する
                m_BezierPoint1.X += dTmpX;
                m_BezierPoint1.Y += setY;

                m_BezierPoint1.Move();
                // Only the handle end of the line follows. X2 and Y2 stay on the anchor.
                m_BezierLine1.X1 = m_BezierPoint1.X;
                m_BezierLine1.Y1 = m_BezierPoint1.Y;
                // Handle 1 always drives control 2i. The polygon is redrawn on every drag step,
                // while the mask waits for DragCompleted.
                m_currentpolygon.ContrlPointCollection[2 * currentIndex] = new System.Windows.Point(m_currentpolygon.ContrlPointCollection[2 * currentIndex].X + dTmpX, m_currentpolygon.ContrlPointCollection[2 * currentIndex].Y + setY);
                m_currentpolygon.Refresh(true);
            }
            else
            {
                // キャンバスの最大値を設定する場合
                if ((m_BezierPoint2.X + dTmpX) > (gridContainer.Width + _canvas.Width) / 2)
                {
                    dTmpX = (gridContainer.Width + _canvas.Width) / 2 - m_BezierPoint2.X;
                }

                // キャンバスの最小値を設定する場合
                if ((m_BezierPoint2.X + dTmpX) < (_canvas.Width - gridContainer.Width) / 2)
                {
                    dTmpX = (_canvas.Width - gridContainer.Width) / 2 - m_BezierPoint2.X;
                }

                // キャンバスの最大値を設定する場合
                if ((m_BezierPoint2.Y + setY) > (gridContainer.Height + _canvas.Height) / 2)
                {
                    setY = (gridContainer.Height + _canvas.Height) / 2 - m_BezierPoint2.Y;
                }
                // キャンバスの最小値を設定する場合
                if ((m_BezierPoint2.Y + setY) < (_canvas.Height - gridContainer.Height) / 2)
                {
                    setY = (_canvas.Height - gridContainer.Height) / 2 - m_BezierPoint2.Y;
                }

                // 計算後の値に設定する
                m_BezierPoint2.X += dTmpX;
                m_BezierPoint2.Y += setY;

                m_BezierPoint2.Move();
                m_BezierLine2.X1 = m_BezierPoint2.X;
                m_BezierLine2.Y1 = m_BezierPoint2.Y;
                // 最初の点の場合
                if (currentIndex == 0)
                {
                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new System.Windows.Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + dTmpX, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + setY);
                }
                else
                {
                    m_currentpolygon.ContrlPointCollection[2 * currentIndex - 1] = new System.Windows.Point(m_currentpolygon.ContrlPointCollection[2 * currentIndex - 1].X + dTmpX, m_currentpolygon.ContrlPointCollection[2 * currentIndex - 1].Y + setY);
                }

                m_currentpolygon.Refresh(true);
            }
            // The border gets the polygon's updated collections and is redrawn alongside it.
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
        }


        /// <summary>
        /// ベジエ調整を無効にするイベント
        /// </summary>
        /// <param name="sender">メニューアイテム</param>
        /// <param name="e">閉じたラッチイベント</param>
        private void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
        {
            // A Tag with no CubicBezierPolygon stops the handler before the flag or any control
            // point has been touched.
            m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            try
            {
                if (m_currentpolygon == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                // ロギング
                LogUtils.Error(ex);
                return;
            }

            m_currentAnchorPoint.IsEnableBezier = false;
            int currentIndex = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
            // Both control points collapse onto the anchor's own local point, which turns it back
            // into a sharp corner.
            System.Windows.Point p1 = m_currentpolygon.PointCollection[currentIndex];
            m_currentpolygon.ContrlPointCollection[2 * currentIndex] = p1;
            // 最初の点の場合
            if (currentIndex == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = p1;
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * currentIndex - 1] = p1;
            }
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);
            // The handles are hidden because the anchor no longer has Bezier adjustment.
            SetBezierLineVisibility(false);
            // ブレンドを適用中の場合
            if (m_BlendPoint.IsVisibility)
            {
                // ブレンドの更新を行う
                string msgStr = m_currentpolygon.Tag.ToString();
                if (msgStr != null)
                {
                    WeakReferenceMessenger.Default.Send<string, string>(msgStr, MessageToken.ContentsMaskGradationBorder);
                }
                double gradationRate = m_BlendBorder.Width / m_BlendMaxWidth;
                WeakReferenceMessenger.Default.Send<string, string>(gradationRate.ToString(), MessageToken.ContentsMaskGradation);
            }
            else
            {
                // プレビューの更新を行う
                UpdateMask();
            }
        }
        #endregion
    }
}
