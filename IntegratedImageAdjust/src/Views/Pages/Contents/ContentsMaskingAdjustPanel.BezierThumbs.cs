/*
 * Handles the context-menu and drag interactions that edit a closed cubic Bezier polygon made of
 * anchor-point thumbs on a canvas. Right-clicking an anchor sets the shared current anchor and
 * enables or disables the add and delete items by point count. The menu handlers then add a vertex
 * or turn curvature on or off for that anchor. Each polygon keeps its vertices relative to its own
 * canvas position, plus two control points per vertex. The two Bezier handle thumbs and their
 * guide lines are in canvas coordinates. After each change, the polygon's collections are copied
 * to the current Bezier border and both are refreshed, and the mask or blend messages are
 * refreshed after completed edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// Interaction logic for ContentsMaskingAdjustPanel.xaml
    /// </summary>
    public partial class ContentsMaskingAdjustPanel
    {
        #region アンカーポイント共通イベント
        /// <summary>
        /// コンテキストメニュー：点を増やす
        /// </summary>
        private void Thumb_Add_Click(object sender, RoutedEventArgs e)
        {
            // Position of the anchor in the flat list of every shape's anchors; the new anchor is
            // inserted right after it so that list keeps each polygon's points in order.
            var index = m_anchorPoints.IndexOf(m_currentAnchorPoint);

            // Anchors that share the current anchor's Tag belong to the same polygon, so thisIndex
            // is the vertex index inside that polygon and lines up with PointCollection.
            var buf = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            var thisIndex = buf.IndexOf(m_currentAnchorPoint);

            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            
            // Refresh every anchor's stored coordinates from its thumb before the new anchor
            // copies X and Y from one of them.
            foreach (var item in m_anchorPoints)
            {
                item.UpdateLocation();
            }

            // ポリゴン頂点数が上限に達したら何もしない
            if (m_currentpolygon.PointCollection.Count >=  m_polygonMaxCount)
            {
                // Without this limit a vertex could be added past the maximum. The check uses the
                // polygon's own point count rather than the anchor count used to grey out the menu
                // item.
                return;
            }
            //ポリゴンの内側（2点目以降）に点を増やす
            if (thisIndex >= 0 && thisIndex < buf.Count - 1)
            {
                // The new anchor starts exactly on top of the clicked one; the user then drags it
                // away.
                var prePoint = buf[thisIndex];
                var polygonTag = m_currentpolygon.Tag.ToString();
                if (polygonTag != null)
                {
                    AnchorPoint anchorPoint = new AnchorPoint(prePoint.X, prePoint.Y, AnchorPointType.None, polygonTag, m_currentAnchorPoint.Zindex, "");

                    var thumb = anchorPoint.Draw();
                    AddContentMenu(thumb);
                    // The new thumb gets the same handlers as the other polygon anchors, so it can
                    // be selected, dragged and shown with the hand cursor.
                    thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    thumb.DragDelta += Thumb_Polygon_DragDelta;
                    thumb.DragStarted += Thumb_DragStarted;
                    thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                    m_Canvas.Children.Add(thumb);
                    // Runs after the thumb is on the canvas.
                    ResetThumb(thumb);  // Tagを再設定する
                    // Keeping the flat anchor list in the same order as PointCollection matters,
                    // because every handler maps an anchor to a polygon vertex by its position in
                    // the Tag-filtered list.
                    m_anchorPoints.Insert(index + 1, anchorPoint);

                    // 制御点を追加
                    var point = new Point(m_currentpolygon.PointCollection[thisIndex].X, m_currentpolygon.PointCollection[thisIndex].Y);
                    // Both control points of the new vertex equal the vertex itself, so the
                    // segments meeting there stay straight until curvature is enabled.
                    m_currentpolygon.PointCollection.Insert(thisIndex + 1, point);
                    // Control points are stored two per vertex: vertex i uses slots 2i and 2i-1,
                    // and vertex 0 uses slot 0 and the last slot. For example, with thisIndex 1
                    // the new vertex is 2, and the inserts go to slots 3 and then 4.
                    m_currentpolygon.ContrlPointCollection.Insert((2 * (thisIndex + 1)) - 1, point);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (thisIndex + 1), point);

                }
            }
            //終点
            else if (thisIndex == buf.Count - 1)
            {
                // Adding after the last vertex adds to the end of the polygon, closing back toward
                // vertex 0.
                var prePoint = buf[thisIndex];
                var polygonTag = m_currentpolygon.Tag.ToString();
                if (polygonTag != null)
                {
                    AnchorPoint anchorPoint = new AnchorPoint(prePoint.X, prePoint.Y, AnchorPointType.None, polygonTag, m_currentAnchorPoint.Zindex, "");

                    var thumb = anchorPoint.Draw();
                    AddContentMenu(thumb);
                    thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    thumb.DragDelta += Thumb_Polygon_DragDelta;
                    thumb.DragStarted += Thumb_DragStarted;
                    thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                    m_Canvas.Children.Add(thumb);
                    ResetThumb(thumb);  // Tagを再設定する
                    m_anchorPoints.Insert(index + 1, anchorPoint);

                    // 制御点を追加
                    var left = Canvas.GetLeft(m_currentpolygon);
                    var top = Canvas.GetTop(m_currentpolygon);
                    // Anchor coordinates are in canvas space and polygon points are relative to
                    // the polygon's Canvas.Left and Canvas.Top, hence the subtraction. For
                    // example, an anchor at (300, 200) on a polygon at (100, 50) becomes (200,
                    // 150).
                    var point = new Point(anchorPoint.X - left, anchorPoint.Y - top);
                    m_currentpolygon.PointCollection.Add(point);
                    // Same slot formula as the inner case. The polygon's control-point list ends
                    // with vertex 0's second slot, and these inserts land before that slot.
                    m_currentpolygon.ContrlPointCollection.Insert((2 * (thisIndex + 1)) - 1, point);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (thisIndex + 1), point);
                }
            }
            // The border is given the polygon's own collections and then redrawn, so it follows
            // the same shape as the polygon.
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh();

            m_currentpolygon.Refresh();
        }

        /// <summary>
        /// コンテキストメニュー：ベジェ曲線を有効にする
        /// </summary>
        private void Thumb_EnbaleBezier_Click(object sender, RoutedEventArgs e)
        {
            // Relies on m_currentAnchorPoint having been set by the right-click handler that
            // opened the context menu.
            m_currentAnchorPoint.IsEnableBezier = true;
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            
            var buf = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            // Vertex index inside this polygon, used both for PointCollection and for the two
            // control-point slots 2i and 2i-1.
            var thisIndex = buf.IndexOf(m_currentAnchorPoint);
            var left = Canvas.GetLeft(m_currentpolygon);
            var top = Canvas.GetTop(m_currentpolygon);

            // ベジェ制御点線分のZ-indexの変更
            Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
            Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);

            // 制御点線分の座標を取得
            List<Point> pt = m_currentpolygon.GetNearestBezierPoints(m_currentpolygon.PointCollection[thisIndex]);

            // ベジエ制御点座標を登録
            m_BezierPoint1.X = pt.FirstOrDefault().X + left;
            m_BezierPoint1.Y = pt.FirstOrDefault().Y + top;
            m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;    // ポリゴンコントロールの一番上に表示
            // The handles carry the anchor's Key. BezierThumb_DragDelta uses it to find which
            // anchor and polygon the handles belong to.
            m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
            
            m_BezierPoint2.X = pt.LastOrDefault().X + left;
            m_BezierPoint2.Y = pt.LastOrDefault().Y + top;
            m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;    // ポリゴンコントロールの一番上に表示
            m_BezierPoint2.Tag = m_currentAnchorPoint.Key;

            // ポリゴンに制御点を登録
            m_currentpolygon.ContrlPointCollection[2 * thisIndex] = pt.FirstOrDefault();

            // 先頭の要素なら末尾の制御点を登録
            if (thisIndex == 0)
            {
                // Vertex 0 has no slot -1. Its second control point wraps to the last slot because
                // the polygon is closed.
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = pt.LastOrDefault();
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * thisIndex - 1] = pt.LastOrDefault();
            }

            // 線分を描く
            m_BezierLine1.X1 = m_BezierPoint1.X;
            m_BezierLine1.Y1 = m_BezierPoint1.Y;
            m_BezierLine1.X2 = m_currentAnchorPoint.X;
            m_BezierLine1.Y2 = m_currentAnchorPoint.Y;
            m_BezierLine2.X1 = m_BezierPoint2.X;
            m_BezierLine2.Y1 = m_BezierPoint2.Y;
            m_BezierLine2.X2 = m_currentAnchorPoint.X;
            m_BezierLine2.Y2 = m_currentAnchorPoint.Y;

            // ベジェ制御点をキャンパスに表示
            m_BezierPoint1.IsSelected = false;
            m_BezierPoint2.IsSelected = false;
            m_BezierPoint1.Move();
            m_BezierPoint2.Move();
            // Runs after the handles have been moved to their new positions.
            ResetThumb(m_BezierPoint1.Thumb);  // Tagを再設定する
            ResetThumb(m_BezierPoint2.Thumb);  // Tagを再設定する
            SetBezierLineVisibility(true);
        }
        #endregion

        #region ベジェ形状変更の点(制御点)のイベント

        /// <summary>
        /// ベジェ形状変更のThumb(制御点)の MouseLeftButtonDownを有効化する
        /// </summary>
        private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing every anchor's selection first leaves at most one handle and no anchor
            // marked as selected.
            var item = (Thumb)sender;
            foreach (var dot in m_anchorPoints)
            {
                dot.IsSelected = false;
            }
            // Any thumb other than handle 1 is treated as handle 2, since only the two handle
            // thumbs are wired to this handler.
            if (m_BezierPoint1.Thumb == item) 
            {
                m_BezierPoint1.IsSelected = true;
                m_BezierPoint2.IsSelected = false;
            }
            else
            {
                m_BezierPoint2.IsSelected = true;
                m_BezierPoint1.IsSelected = false;
            }
            // Records the clicked handle as the currently selected element.
            m_currentSeletedUIelement = item;
        }
        /// <summary>
        /// ベジェ形状変更のThumb(制御点) のマウスカーソルを変更する
        /// </summary>
        private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
        }
        /// <summary>
        /// ベジェ形状変更のThumb(制御点) の移動完了
        /// </summary>
        private void BezierThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A click without movement raises DragCompleted with zero change; skipping it avoids
            // recomputing the mask when nothing changed.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                // Saves the handles' final positions into their X and Y values after the drag.
                m_BezierPoint1.UpdateLocation();
                m_BezierPoint2.UpdateLocation();

                //ブレンド値を通知する
                if (m_BlendPoint.IsVisibility)
                {
                    var tag = m_currentpolygon?.Tag?.ToString();
                    if (tag != null)
                    {
                        WeakReferenceMessenger.Default.Send(tag, MessageToken.ContentsMaskGradationBorder);
                    }
                    var gradationValue = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send(gradationValue.ToString(), MessageToken.ContentsMaskGradation);
                }
                // Runs whether or not the blend messages were sent.
                UpdateMask();
            }
        }

        private void BezierThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;
            // Both handles are tagged with the same anchor Key when curvature is enabled, so
            // looking up by handle 1's Tag finds the owning anchor for either handle.
            m_currentAnchorPoint = m_anchorPoints.Where(p => p.Key == m_BezierPoint1.Tag).FirstOrDefault();
            if (m_currentAnchorPoint != null)
            {
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            }

            try
            {
                // The throw-and-catch only turns a missing anchor or polygon into a logged error,
                // and the drag step is then ignored.
                if (m_currentpolygon == null) { throw new InvalidOperationException(DebugInfo.FormatMessage($"m_currentpolygon is null")); }
                if (m_currentAnchorPoint == null) { throw new InvalidOperationException(DebugInfo.FormatMessage($"m_currentAnchorPoint is null")); }
            }
            catch(InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            var buf = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            var thisIndex = buf.IndexOf(m_currentAnchorPoint);

            // 移動量を取得
            int horizontalChange = (int)e.HorizontalChange;
            int verticalChange = (int)e.VerticalChange;

            // 移動量を調整
            double bufhorizontalChange = horizontalChange;
            double bufverticalChange = verticalChange;
            double newLeft = bufhorizontalChange;

            //Thumbがドラッグされたときだけ計算を実行する
            if (m_BezierPoint1.Thumb == thumb)
            {
                // 右側の表示領域以内に制御点を移動量を制限
                if (m_BezierPoint1.X + newLeft > (gridContainer.Width + _canvas.Width) / 2)
                {
                    newLeft = ((gridContainer.Width + _canvas.Width) / 2) - m_BezierPoint1.X;
                }
                // 左側の表示領域以内に制御点を移動量を制限
                if (m_BezierPoint1.X + newLeft < (_canvas.Width - gridContainer.Width) / 2)
                {
                    newLeft = ((_canvas.Width - gridContainer.Width) / 2) - m_BezierPoint1.X;
                }
                double newTop = bufverticalChange;
                // 一番下の表示領域以内に制御点を移動量を制限
                if (m_BezierPoint1.Y + newTop > (gridContainer.Height + _canvas.Height) / 2)
                {
                    newTop = ((gridContainer.Height + _canvas.Height) / 2) - m_BezierPoint1.Y;
                }
                // 一番上の表示領域以内に制御点を移動量を制限
                if (m_BezierPoint1.Y + newTop < (_canvas.Height - gridContainer.Height) / 2)
                {
                    newTop = ((_canvas.Height - gridContainer.Height) / 2) - m_BezierPoint1.Y;
                }

                // ベジェ点を移動
                m_BezierPoint1.X += newLeft;
                m_BezierPoint1.Y += newTop;
                m_BezierPoint1.Move();

                // 線を描く
                m_BezierLine1.X1 = m_BezierPoint1.X;
                m_BezierLine1.Y1 = m_BezierPoint1.Y;
                // The same change is added to slot 2i. That slot is in polygon-relative space, and
                // since the polygon's offset does not change, the change moves it by the same
                // amount as the handle.
                m_currentpolygon.ContrlPointCollection[2 * thisIndex] = new Point(m_currentpolygon.ContrlPointCollection[2 * thisIndex].X + newLeft, m_currentpolygon.ContrlPointCollection[2 * thisIndex].Y + newTop);        // ContrlPointCollectionは、ポリゴンに対するベジエ制御点の配列
                m_currentpolygon.Refresh();
            }
            else
            {
                // 右側の表示領域以内に制御点を移動量を制限
                if (m_BezierPoint2.X + newLeft > (gridContainer.Width + _canvas.Width) / 2)
                {
                    newLeft = ((gridContainer.Width + _canvas.Width) / 2) - m_BezierPoint2.X;
                }
                // 左側の表示領域以内に制御点を移動量を制限
                if (m_BezierPoint2.X + newLeft < (_canvas.Width - gridContainer.Width) / 2)
                {
                    newLeft = ((_canvas.Width - gridContainer.Width) / 2) - m_BezierPoint2.X;
                }
                double newTop = bufverticalChange;
                // 一番下の表示領域以内に制御点を移動量を制限
                if (m_BezierPoint2.Y + newTop > (gridContainer.Height + _canvas.Height) / 2)
                {
                    newTop = ((gridContainer.Height + _canvas.Height) / 2) - m_BezierPoint2.Y;
                }
                // 一番上の表示領域以内に制御点を移動量を制限
                if (m_BezierPoint2.Y + newTop < (_canvas.Height - gridContainer.Height) / 2)
                {
                    newTop = ((_canvas.Height - gridContainer.Height) / 2) - m_BezierPoint2.Y;
                }

                // ベジェ点を移動
                m_BezierPoint2.X += newLeft;
                m_BezierPoint2.Y += newTop;
                m_BezierPoint2.Move();

                // 線を描く
                m_BezierLine2.X1 = m_BezierPoint2.X;
                m_BezierLine2.Y1 = m_BezierPoint2.Y;

                // Handle 2 edits slot 2i-1, or the last slot for vertex 0, matching how
                // Thumb_EnbaleBezier_Click first stored it.
                if (thisIndex == 0)
                {
                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + newLeft, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + newTop);
                }
                else
                {
                    m_currentpolygon.ContrlPointCollection[(2 * thisIndex) - 1] = new Point(m_currentpolygon.ContrlPointCollection[(2 * thisIndex) - 1].X + newLeft, m_currentpolygon.ContrlPointCollection[(2 * thisIndex) - 1].Y + newTop);
                }
                m_currentpolygon.Refresh();
            }

            // The border is given the edited collections on every drag step so it follows the
            // curve while the handle moves.
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh();
        }
        #endregion

        #region アンカーポイント閉じた多角形以外の共通フィールド
        /// <summary>
        /// コンテキストメニュー：ベジェ曲線を無効にする(アンカーポイント閉じた多角形以外の場合)
        /// </summary>
        private void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
        {
            // The polygon is found through the anchor chosen by the right-click handler. If the
            // dictionary entry is not a CubicBezierPolygon, the error is logged and nothing
            // changes.
            m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            try
            {
                if (m_currentpolygon == null) { throw new InvalidOperationException(DebugInfo.FormatMessage($"m_currentpolygon is null")); }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            m_currentAnchorPoint.IsEnableBezier = false;
            var buf = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            var thisIndex = buf.IndexOf(m_currentAnchorPoint);
            var point = m_currentpolygon.PointCollection[thisIndex];
            // Setting both control points of the vertex back onto the vertex gives a sharp corner
            // there. This undoes what Thumb_EnbaleBezier_Click set, using the same slot choice,
            // including the wrap to the last slot for vertex 0.
            m_currentpolygon.ContrlPointCollection[2 * thisIndex] = point;

            // 先頭の要素なら末尾の制御点を登録
            if (thisIndex == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = point;
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * thisIndex - 1] = point;
            }
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh();
            m_currentpolygon.Refresh();
            // Hides the handle guide lines once the vertex is no longer curved.
            SetBezierLineVisibility(false);

            //ブレンド値を再通知する
            if (m_BlendPoint.IsVisibility)
            {
                //ブレンド境界の場合は形状変更の設定だけ行う
                var tag = m_currentpolygon.Tag.ToString();
                if (tag != null)
                {
                    WeakReferenceMessenger.Default.Send(tag, MessageToken.ContentsMaskGradationBorder);
                }

                var gradationValue = m_BlendBorder.Width / m_BlendMaxWidth;
                WeakReferenceMessenger.Default.Send(gradationValue.ToString(), MessageToken.ContentsMaskGradation);
            }
            else
            {
                UpdateMask();
            }
        }

        /// <summary>
        /// コンテキストメニュー
        /// </summary>
        private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var contextMenu = (Thumb)sender;
            // Single requires exactly one anchor whose Key matches the thumb's DataContext text
            // and throws on none or duplicates.
            var item = m_anchorPoints.Where(o => o.Key == contextMenu.DataContext.ToString()).Single();

            // 現在の図形の点の数を取得
            var buf = m_anchorPoints.Where(p => p.Tag == item.Tag).ToList();
            // The point count of the clicked shape is the number of anchors sharing its Tag, not
            // the size of the whole list.
            var count = buf.Count;
            foreach (var menuItem in contextMenu.ContextMenu.Items)
            {
                var mi = menuItem as MenuItem;
                if (mi != null)
                {
                    var header = mi.Header.ToString();

                    // Menu items are found by whether their header contains the view model's text.
                    // Items matching neither text keep their current enabled state.
                    if (header != null && header.Contains(m_ViewModel.MenuItem_AddPoint))
                    {
                        // 最大点数以上なら追加を無効にする
                        if (count >= m_polygonMaxCount)
                        {
                            mi.IsEnabled = false;
                        }
                        else
                        {
                            mi.IsEnabled = true;
                        }
                    }
                    else if (header != null && header.Contains(m_ViewModel.MenuItem_DeletePoint))
                    {
                        // 最小点数以下なら削除を無効にする
                        if (count <= m_polygonMinCount)
                        {
                            mi.IsEnabled = false;
                        }
                        else
                        {
                            mi.IsEnabled = true;
                        }
                    }
                }
            }
            // Setting the current anchor here is what lets the menu click handlers, which read
            // m_currentAnchorPoint, act on the right-clicked point.
            m_currentAnchorPoint = item;
        }
        #endregion

        #region アンカーポイント閉じた多角形以外 ドラッグイベント
        /// <summary>
        /// 点の座標更新
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Positions are refreshed only while the selector tool is active; with other tools the
            // drag start is ignored.
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                if (sender is Thumb thumb)
                {
                    if (thumb.DataContext.ToString() != null)
                    {
                        // Same Key lookup as the right-click handler; the stored location is
                        // refreshed before the drag moves the anchor.
                        var item = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                        item.UpdateLocation();
                    }
                }
            }
        }
        #endregion

        #region アンカーポイント閉じた多角形以外 ドラッグイベント
        /// <summary>
        /// マウスオーバー時のイベント処理
        /// </summary>
        private void Thumb_Polygon_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Shows the hand cursor while the pointer moves over a polygon anchor.
            Mouse.SetCursor(Cursors.Hand);
        }
        #endregion
    }
}
