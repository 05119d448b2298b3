/*
 * Handles mouse work on the masking page's editable Bezier polygon masks: dragging anchor thumbs,
 * inserting anchors on a mask border, and resizing the blend (gradation) rectangle. Each anchor is
 * tied to its shape through a Tag. The Tag selects that shape's anchors from m_anchorPoints and
 * its CubicBezierPolygon from m_uiDictionary. An edit moves the AnchorPoint in canvas coordinates
 * and the polygon's point and control-point collections in shape-local coordinates. It then hands
 * those collections to m_currentBezierBorder and refreshes both. Right-click handlers record the
 * clicked anchor or position and enable menu items against the minimum and maximum point counts.
 * Finished drags and blend changes push values out through WeakReferenceMessenger and UpdateMask.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Wpf.Ui.Controls;
using LorviZa.Common.CommonEnum;
using MenuItem = System.Windows.Controls.MenuItem;
using LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjustPanel.xaml
    /// </summary>
    public partial class ProjectorMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// 設定ボタンを右クリックして、右メニューの有効状態を設定する
        /// </summary>
        /// <param name="sender">[入力]Event Information</param>
        /// <param name="e">[入力]Event Information</param>
        private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The thumb's DataContext string is the lookup key. Single throws unless exactly one
            // anchor has that key, so keys must be unique across all shapes.
            Thumb thumb = (Thumb)sender;
            AnchorPoint anchorPoint = this.m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            // Counts the anchors that share this anchor's Tag, which are the points of the same
            // shape; that count decides which menu items are allowed.
            int count = this.m_anchorPoints.Where(p => p.Tag == anchorPoint.Tag).ToList().Count;

            #region 右メニュー
            // Items are matched by whether their header text contains the view model's menu
            // strings, so enabling works only while the headers hold those strings.
            foreach (var item in thumb.ContextMenu.Items)
            {
                MenuItem? menuItem = item as MenuItem;
                if (menuItem is not null)
                {
                    string? header = menuItem.Header.ToString();
                    if (header is not null)
                    {
                        if (header.Contains(m_ViewModel.MenuItem_AddPoint))
                        {
                            // Adding is blocked once the shape has m_polygonMaxCount points; with
                            // a maximum of 8, a shape with 8 points gets the item disabled and one
                            // with 7 gets it enabled.
                            if (count >= m_polygonMaxCount)
                            {
                                menuItem.IsEnabled = false;
                            }
                            else
                            {
                                menuItem.IsEnabled = true;
                            }
                        }
                        else if (header.Contains(m_ViewModel.MenuItem_DeletePoint))
                        {
                            // Deleting is blocked at or below m_polygonMinCount, so a shape cannot
                            // shrink below its minimum.
                            if (count <= m_polygonMinCount)
                            {
                                menuItem.IsEnabled = false;
                            }
                            else
                            {
                                menuItem.IsEnabled = true;
                            }
                        }
                    }                   
                }
            }
            #endregion

            // Stored so that later handlers act on the anchor that was right-clicked.
            m_currentAnchorPoint = anchorPoint;
        }

        /// <summary>
        /// 設定ボタンをドラッグしたプロセス
        /// </summary>
        /// <param name="sender">[入力]Event Information</param>
        /// <param name="e">[入力]Event Information</param>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Only in Selector mode is the anchor's location refreshed when the drag starts; in
            // other modes the drag starts without it.
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                if (sender is Thumb thumb)
                {
                    if (thumb.DataContext.ToString() is not null)
                    {
                        // Same unique-key lookup as the right-click handler; UpdateLocation runs
                        // on the anchor before any DragDelta offsets are applied.
                        AnchorPoint anchorPoint = this.m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                        anchorPoint.UpdateLocation();
                    }
                }
            }
        }

        /// <summary>
        /// カーソルの形状を設定する、現在選択したマスクが移動して、再送信する
        /// </summary>
        /// <param name="sender">[入力]Event Information</param>
        /// <param name="e">[入力]Event Information</param>
        private void Thumb_Polygon_OnMouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
            // Runs on every mouse move over a thumb, so UpdateSeletecdMask is called over and over
            // while hovering or dragging.
            UpdateSeletecdMask("");
        }

        /// <summary>
        /// 設定ボタンを移動したプロセス
        /// </summary>
        /// <param name="sender">[入力]Event Information</param>
        /// <param name="e">[入力]Event Information</param>
        private void Thumb_Polygon_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Dragging moves points in the Selector and Add modes; every other tool ignores the
            // delta.
            if (toolBar.SelectTools == SelectTools.Selector || toolBar.SelectTools == SelectTools.Add)
            {
                Thumb thumb = (Thumb)sender;

                //現在のパス
                AnchorPoint anchorPoint = this.m_anchorPoints!.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                // The anchor's position in its own shape's list is also its index into the
                // polygon's PointCollection, so m_anchorPoints must keep each shape's anchors in
                // polygon order.
                List<AnchorPoint> anchorPointsList = this.m_anchorPoints.Where(p => p.Tag == anchorPoint.Tag).ToList();
                m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[anchorPoint.Tag];


                int index = anchorPointsList.IndexOf(anchorPoint);
                // Deltas are truncated to whole pixels: a change of 12.7 becomes 12, and -0.9
                // becomes 0.
                int offsetX = (int)e.HorizontalChange;
                int offsetY = (int)e.VerticalChange;

                // The four checks below clamp the anchor to the gridContainer area centred in
                // _canvas. With a canvas width of 1000 and a grid width of 800, X stays in
                // 100..899. An anchor at X 890 dragged 20 to the right gets newOffsetX = 900 - 890
                // - 1 = 9 and stops at 899.
                double newOffsetX = offsetX;
                double newOffsetY = offsetY;
                //x方向範囲内
                //マスク位置が右範囲越えるか
                if (anchorPoint.X + newOffsetX > ((gridContainer.Width + _canvas.Width) / 2 - 1))
                {
                    newOffsetX = (gridContainer.Width + _canvas.Width) / 2 - anchorPoint.X - 1;
                }
                //マスク位置が左範囲越えるか
                if (anchorPoint.X + newOffsetX < (_canvas.Width - gridContainer.Width) / 2)
                {
                    // The left bound has no minus one, so the lowest X equals the grid's left
                    // edge.
                    newOffsetX = (_canvas.Width - gridContainer.Width) / 2 - anchorPoint.X;
                }
                //y方向範囲内
                //マスク位置が下範囲越えるか
                if (anchorPoint.Y + newOffsetY > ((gridContainer.Height + _canvas.Height) / 2 - 1))
                {
                    // The vertical clamp mirrors the horizontal one, using heights instead of
                    // widths.
                    newOffsetY = (gridContainer.Height + _canvas.Height) / 2 - anchorPoint.Y - 1;
                }
                //マスク位置が上範囲越えるか
                if (anchorPoint.Y + newOffsetY < (_canvas.Height - gridContainer.Height) / 2)
                {
                    newOffsetY = (_canvas.Height - gridContainer.Height) / 2 - anchorPoint.Y;
                }

                // The anchor moves in canvas coordinates while the polygon point below moves in
                // the shape's own coordinates; both get the same clamped offset, so they stay
                // aligned.
                anchorPoint.X = anchorPoint.X + newOffsetX;
                anchorPoint.Y = anchorPoint.Y + newOffsetY;
                anchorPoint.Move();

                // A new Point is built because Point is a struct, and its fields cannot be changed
                // in place through the collection indexer.
                m_currentpolygon.PointCollection[index] = new Point(m_currentpolygon.PointCollection[index].X + newOffsetX, m_currentpolygon.PointCollection[index].Y + newOffsetY);


                //制御点
                if (index == 0)
                {
                    // The control list holds two entries per anchor: anchor i uses 2i-1 and 2i,
                    // and anchor 0 uses the first and last entries. With 4 anchors, anchor 0 uses
                    // 0 and 7 and anchor 2 uses 3 and 4; both entries shift with the anchor.
                    m_currentpolygon.ContrlPointCollection[0] = new Point(m_currentpolygon.ContrlPointCollection[index].X + newOffsetX, m_currentpolygon.ContrlPointCollection[index].Y + newOffsetY);


                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + newOffsetX, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + newOffsetY);
                }
                else
                {
                    // For index 2 this moves entries 3 and 4.
                    m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point(m_currentpolygon.ContrlPointCollection[2 * index - 1].X + newOffsetX, m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + newOffsetY);
                    m_currentpolygon.ContrlPointCollection[2 * index] = new Point(m_currentpolygon.ContrlPointCollection[2 * index].X + newOffsetX, m_currentpolygon.ContrlPointCollection[2 * index].Y + newOffsetY);
                }
                // The two handles and their guide lines are shifted only when this anchor has
                // curve editing enabled; each guide line runs from a handle to the anchor.
                if (anchorPoint.IsEnableBezier is true)
                {
                    m_BezierPoint1.X = m_BezierPoint1.X + newOffsetX;
                    m_BezierPoint1.Y = m_BezierPoint1.Y + newOffsetY;
                    m_BezierPoint2.X = m_BezierPoint2.X + newOffsetX;
                    m_BezierPoint2.Y = m_BezierPoint2.Y + newOffsetY;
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

                // The border receives the polygon's updated collections, so the outline and the
                // fill are redrawn from the same points.
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(true);
                m_currentpolygon.Refresh(true);



                // While the blend point is visible, the gradation border is told which shape
                // changed, with the polygon's Tag as the message payload.
                if (m_BlendPoint.IsVisibility == true)
                {
                    var token = m_currentpolygon.Tag.ToString();
                    if (token is not null)
                    {
                        WeakReferenceMessenger.Default.Send(token, MessageToken.MaskGradationBorder);
                    }
                }

            }
        }

        /// <summary>
        /// ドラッグが終わったことと内容を送る
        /// </summary>
        /// <param name="sender">[入力]Event Information</param>
        /// <param name="e">[入力]Event Information</param>
        private void Thumb_Polygon_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A click without movement skips the mask update; m_isSendMarker is still set
            // afterwards.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                if (m_BlendBorder.Visibility == Visibility.Visible)
                {
                    // The gradation factor is the blend border's width over its maximum width; for
                    // example 150 / 200 = 0.75, sent as text.
                    double factor = m_BlendBorder.Width / m_BlendMaxWidth;


                    WeakReferenceMessenger.Default.Send(factor.ToString(), MessageToken.MaskGradation);

                }

                // The mask is pushed as a bitmap only once the drag ends, not on each delta.
                UpdateMask(MaskingUploadType.Bitmap);
                UpdateSeletecdMask("");
            }
            m_isSendMarker = true;
        }

        /// <summary>
        /// マウスを左ボタンから離す
        /// </summary>
        /// <param name="sender">[入力]Event Information</param>
        /// <param name="e">[入力]Event Information</param>
        private void BezierBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marks the release as handled so it does not bubble further up the element tree.
            e.Handled = true;
        }

        /// <summary>
        /// カーソルの形状を設定する
        /// </summary>
        /// <param name="sender">[入力]Event Information</param>
        /// <param name="e">[入力]Event Information</param>
        private void BezierBorder_MouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
            // Setting Handled keeps the move from reaching handlers on parent elements.
            e.Handled = true;
        }

        /// <summary>
        /// mask border 右クリックして、右メニューを開く
        /// </summary>
        /// <param name="sender">[入力]Event Information</param>
        /// <param name="e">[入力]Event Information</param>
        private void BezierBorder_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Saved relative to the border so that AddItem_Click can insert the point where the
            // menu was opened, even after the mouse has moved on.
            m_CurrentPolygonPoint = e.GetPosition(m_currentBezierBorder);

            m_currentBezierBorder.ContextMenu.IsOpen = true;
            // Counts the points of the border's shape by Tag; only the add item is toggled here,
            // and the other items keep their state.
            int count = (from p in this.m_anchorPoints where p.Tag == m_currentBezierBorder.Tag select p).ToList().Count;

            #region 右MENU
            foreach (var item in m_currentBezierBorder.ContextMenu.Items)
            {
                if (item is MenuItem menuItem)
                {
                    string? header = menuItem.Header.ToString();
                    if (string.IsNullOrEmpty(header)) continue;
                    if (header.Contains(m_ViewModel.MenuItem_AddPoint))
                    {
                        if (count >= m_polygonMaxCount)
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
                    // A non-MenuItem entry is logged through a thrown and caught exception, and
                    // the loop then carries on with the next item.
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null"));
                    }
                    catch(InvalidOperationException exception)
                    {
                        LogUtils.Error(exception);  // DebugInfo情報がログに吐かれる
                    }
                }
            }
            #endregion

            e.Handled = true;
        }

        /// <summary>
        /// mask border 左クリックして、マスク点を追加する
        /// </summary>
        /// <param name="sender">[入力]Event Information</param>
        /// <param name="e">[入力]Event Information</param>
        private void BezierBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            #region マスク点を追加
            // Left-click inserts points only with the Add tool; the event is marked handled in
            // every mode.
            if (toolBar.SelectTools == SelectTools.Add)
            {
                //マスク点のポイント
                var point = e.GetPosition(m_currentBezierBorder);
                //現在選択したパス
                List<AnchorPoint> nowAnchorPoints = (from p in this.m_anchorPoints where p.Tag == m_currentBezierBorder.Tag select p).ToList();
                //マスクボーダに近いポイントの位置と点
                (int pIndex, Point conPoint) = m_currentBezierBorder.GetPointAndIndex(point);
                // A result of -1 from GetPointAndIndex means no border segment was found for the
                // click, so nothing changes.
                if (pIndex == -1)
                {
                    return;
                }
                else
                {
                    // pIndex is the anchor that starts the clicked segment; the new point goes
                    // right after it.
                    m_currentAnchorPoint = nowAnchorPoints[pIndex];
                }

                // This is the anchor's position in the combined list of all shapes; inserting the
                // new anchor after it keeps this shape's anchors contiguous and in order.
                int pIndexAll = this.m_anchorPoints!.IndexOf(m_currentAnchorPoint);

                m_currentpolygon = (CubicBezierPolygon)m_uiDictionary![m_currentAnchorPoint.Tag];
                //マスクの位置座標
                double polylineLeft = Canvas.GetLeft(m_currentpolygon);
                // The shape's canvas offset converts the shape-local conPoint into canvas
                // coordinates for the new thumb.
                double polylineTop = Canvas.GetTop(m_currentpolygon);
                //canvasに表示する追加のポイント
                foreach (var item in this.m_anchorPoints)
                {
                    // UpdateLocation runs on every anchor of every shape before the maximum-count
                    // check, so it happens even when no point is added.
                    item.UpdateLocation();
                }
                #region マスク点を最大数以上追加できない
                // This check uses the polygon's point count; with a maximum of 8, a shape already
                // holding 8 points gets nothing.
                if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount) return;
                #endregion

                string? tag = m_currentpolygon.Tag.ToString();
                if (tag is null) return;

                #region マスク間に点を追加
                // A click between anchors pIndex and pIndex + 1 inserts in the middle; a click on
                // the closing segment after the last anchor takes the next branch. With the
                // polygon at Left 50, Top 30 and conPoint (120, 40), the anchor lands at (170,
                // 70).
                if ((pIndex >= 0) && (pIndex < nowAnchorPoints.Count - 1))
                {

                    var polygonPoint = new Point(conPoint.X + polylineLeft, conPoint.Y + polylineTop);
                    var newPoint = new AnchorPoint(polygonPoint.X, polygonPoint.Y, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);
                    // The new thumb gets the same menu and the same mouse and drag handlers as the
                    // existing anchors, so it can be dragged and right-clicked straight away.
                    var thumb = newPoint.Draw();
                    AddContentMenu(thumb);
                    thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
                    thumb.MouseMove += new MouseEventHandler(Thumb_Polygon_OnMouseMove);
                    thumb.DragDelta += new DragDeltaEventHandler(Thumb_Polygon_DragDelta);
                    thumb.DragStarted += Thumb_DragStarted;
                    thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                    m_Canvas.Children.Add(thumb);
                    ResetThumb(thumb);


                    // All three lists move in step: the anchor goes after pIndexAll, the point
                    // after pIndex, and two control entries go at 2k-1 and 2k for the new index k
                    // = pIndex + 1. For pIndex 1 the entries go in at 3 and 4, and the old anchor
                    // 2's controls move to 5 and 6; both new controls start at the new point.
                    this.m_anchorPoints!.Insert(pIndexAll + 1, newPoint);
                    m_currentpolygon.PointCollection.Insert(pIndex + 1, conPoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (pIndex + 1) - 1, conPoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (pIndex + 1), conPoint);
                }
                #endregion
                #region マスク後ろに点を追加
                else if (pIndex == nowAnchorPoints.Count - 1)
                {
                    // Appends after the last anchor, on the closing segment back to anchor 0.
                    var polygonPoint = new Point(conPoint.X + polylineLeft, conPoint.Y + polylineTop);
                    var newPoint = new AnchorPoint(polygonPoint.X, polygonPoint.Y, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);
                    var thumb = newPoint.Draw();
                    AddContentMenu(thumb);
                    thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
                    thumb.MouseMove += new MouseEventHandler(Thumb_Polygon_OnMouseMove);
                    thumb.DragDelta += new DragDeltaEventHandler(Thumb_Polygon_DragDelta);
                    thumb.DragStarted += Thumb_DragStarted;
                    thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                    m_Canvas.Children.Add(thumb);


                    ResetThumb(thumb);
                    this.m_anchorPoints!.Insert(pIndexAll + 1, newPoint);
                    // The point is added at the end because the new anchor becomes the shape's
                    // last one.
                    m_currentpolygon.PointCollection.Add(conPoint);

                    // With 4 anchors and 8 control entries, inserting at 7 and then at 8 pushes
                    // anchor 0's trailing control to 9. It stays last, which is where the drag
                    // code expects it.
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (pIndex + 1) - 1, conPoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (pIndex + 1), conPoint);
                }
                #endregion

                // Redraws the border and the fill from the enlarged collections.
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(true);
                m_currentpolygon.Refresh(true);
                // Sets m_isSendMarker, the same as after a finished drag.
                m_isSendMarker = true;
            }
            #endregion

            e.Handled = true;
        }

        /// <summary>
        /// BlendPoint移動が一致する
        /// </summary>
        /// <param name="sender">[入力]Event Information</param>
        /// <param name="e">[入力]Event Information</param>
        private void BlendThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The blend rectangle shrinks symmetrically: moving the point right by dx moves its
            // left edge by dx and cuts the width by 2·dx, and the height follows the maximum
            // aspect ratio. With a maximum of 200×100, a current size of 200×100 and dx 10, the
            // result is 180×90, and the point moves by (10, 5).
            double blendWidth = m_BlendBorder.Width - 2 * e.HorizontalChange;
            double blendHeight = m_BlendBorder.Height - 2 * e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth;

            // The whole move is rejected when either side would exceed its maximum or fall below
            // 2, so the rectangle stays between 2 and its maximum size.
            if (blendWidth <= m_BlendMaxWidth && blendHeight <= m_BlendMaxHeight && blendWidth >= 2 && blendHeight >= 2)
            {
                m_BlendPoint.X = m_BlendPoint.X + e.HorizontalChange;
                m_BlendPoint.Y = m_BlendPoint.Y + e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth;
                m_BlendPoint.Move();
                m_BlendBorder.Width = blendWidth;
                m_BlendBorder.Height = blendHeight;
                // The border's top-left corner follows the blend point.
                Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
                Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            }
        }

        /// <summary>
        /// BlendPointを移動したあと、グラデーションの係数を送信する
        /// </summary>
        /// <param name="sender">[入力]Event Information</param>
        /// <param name="e">[入力]Event Information</param>
        private void BlendThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Sent once when the drag ends; a width of 180 out of 200 sends 0.9.
            double factor = m_BlendBorder.Width / m_BlendMaxWidth;
            WeakReferenceMessenger.Default.Send(factor.ToString(), MessageToken.MaskGradation);
        }

        /// <summary>
        /// Builds four items in a fixed order, because Polygon_ContextMenu_Opened relabels them by
        /// position 0 to 3. Only the add item is wired to a click handler and starts enabled.
        /// </summary>
        private void AddContentMenu(CubicBezierPolygon polygon)
        {
            #region 右MENU設定

            // Replaces any menu already on the element.
            polygon.ContextMenu = new ContextMenu();
            //右メニュー[add point]
            MenuItem mit1 = new()
            {
                Header = this.m_ViewModel.MenuItem_AddPoint
            };
            mit1.Click += AddItem_Click;
            polygon.ContextMenu.Items.Add(mit1);
            //右メニュー[delete point]
            MenuItem mit2 = new()
            {
                Header = m_ViewModel.MenuItem_DeletePoint,
                IsEnabled = false,
            };
            polygon.ContextMenu.Items.Add(mit2);
            //右メニュー[enable edge curve]
            MenuItem mit3 = new()
            {
                Header = m_ViewModel.MenuItem_Enable,
                IsEnabled = false,
            };
            polygon.ContextMenu.Items.Add(mit3);
            //右メニュー[disable edge curve]
            MenuItem mit4 = new()
            {
                Header = m_ViewModel.MenuItem_Disable,
                IsEnabled = false
            };
            polygon.ContextMenu.Items.Add(mit4);
            // Relabels on each opening so the text follows the current display language.
            polygon.ContextMenu.Opened += Polygon_ContextMenu_Opened;
            #endregion
        }

        /// <summary>
        /// 表示言語によって右クリックで表示されるテキストを変更する
        /// </summary>
        /// <param name="sender">[入力]Event Information</param>
        /// <param name="e">[入力]Event Information</param>
        private void Polygon_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Items are cast by index, so the menu must have been built by AddContentMenu with
            // four MenuItems in that order.
            ContextMenu? menu = sender as ContextMenu;
            if (menu?.Items != null)
            {
                ((MenuItem)menu.Items[0]).Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                ((MenuItem)menu.Items[1]).Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                ((MenuItem)menu.Items[2]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                ((MenuItem)menu.Items[3]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");
            }
        }
        /// <summary>
        /// BezierBorderを右クリックしてpointを追加する
        /// </summary>
        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            #region マスク点を追加
            //マスク点のポイント
            var point = m_CurrentPolygonPoint;
            //現在選択したパス
            List<AnchorPoint> nowAnchorPoints = (from p in this.m_anchorPoints where p.Tag == m_currentBezierBorder.Tag select p).ToList();
            //マスクボーダに近いポイントの位置と点
            (int pIndex, Point conPoint) = m_currentBezierBorder.GetPointAndIndex(point);
            // Performs the same insertion as the left-click handler, but from the position saved
            // on right-click and with no tool-mode check.
            if (pIndex == -1)
            {
                return;
            }
            else
            {
                m_currentAnchorPoint = nowAnchorPoints[pIndex];
            }

            // Relies on each shape's anchors being contiguous in m_anchorPoints, as in the
            // left-click path.
            int pIndexAll = this.m_anchorPoints!.IndexOf(m_currentAnchorPoint);

            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary![m_currentAnchorPoint.Tag];
            //マスクの位置座標
            double polylineLeft = Canvas.GetLeft(m_currentpolygon);
            double polylineTop = Canvas.GetTop(m_currentpolygon);
            //canvasに表示する追加のポイント
            foreach (var item in this.m_anchorPoints)
            {
                // Refreshes every anchor's location before the count check, so this runs even when
                // the shape is full.
                item.UpdateLocation();
            }
            #region マスク点を最大数以上追加できない
            // The menu item can still be clicked if it was enabled earlier; this check stops the
            // insert at the maximum.
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount) return;
            #endregion

            string? tag = m_currentpolygon.Tag.ToString();
            if (tag is null) return;

            #region マスク間に点を追加
            // Middle insert: the anchor after pIndexAll, the point at pIndex + 1, and controls at
            // 2k-1 and 2k for the new index k.
            if ((pIndex >= 0) && (pIndex < nowAnchorPoints.Count - 1))
            {

                var polygonPoint = new Point(conPoint.X + polylineLeft, conPoint.Y + polylineTop);
                var newPoint = new AnchorPoint(polygonPoint.X, polygonPoint.Y, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);
                var thumb = newPoint.Draw();
                AddContentMenu(thumb);
                thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
                thumb.MouseMove += new MouseEventHandler(Thumb_Polygon_OnMouseMove);
                thumb.DragDelta += new DragDeltaEventHandler(Thumb_Polygon_DragDelta);
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);


                this.m_anchorPoints!.Insert(pIndexAll + 1, newPoint);
                m_currentpolygon.PointCollection.Insert(pIndex + 1, conPoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (pIndex + 1) - 1, conPoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (pIndex + 1), conPoint);
            }
            #endregion
            #region マスク後ろに点を追加
            else if (pIndex == nowAnchorPoints.Count - 1)
            {
                var polygonPoint = new Point(conPoint.X + polylineLeft, conPoint.Y + polylineTop);
                var newPoint = new AnchorPoint(polygonPoint.X, polygonPoint.Y, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);
                var thumb = newPoint.Draw();
                AddContentMenu(thumb);
                thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
                thumb.MouseMove += new MouseEventHandler(Thumb_Polygon_OnMouseMove);
                thumb.DragDelta += new DragDeltaEventHandler(Thumb_Polygon_DragDelta);
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                m_Canvas.Children.Add(thumb);


                ResetThumb(thumb);
                // The new anchor follows the shape's last anchor in the combined list.
                this.m_anchorPoints!.Insert(pIndexAll + 1, newPoint);
                m_currentpolygon.PointCollection.Add(conPoint);

                // The two inserts keep anchor 0's trailing control as the final entry.
                m_currentpolygon.ContrlPointCollection.Insert(2 * (pIndex + 1) - 1, conPoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (pIndex + 1), conPoint);
            }
            #endregion

            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);
            // Marked the same way as after a left-click insert or a finished drag.
            m_isSendMarker = true;
            #endregion
        }
    }
}
