/*
 * Lets the user edit closed cubic Bézier mask polygons on a canvas. Dragging an anchor thumb moves
 * the anchor, its polygon vertex and the two control points beside it, kept inside the grid area,
 * then redraws the polygon and its border outline. In Add mode, clicking a border, or using the
 * add item on a border's context menu, inserts a new anchor after the segment under the cursor.
 * Each insertion keeps m_anchorPoints, PointCollection and ContrlPointCollection aligned. A blend
 * thumb resizes the gradation border about its centre, and completed drags publish values through
 * WeakReferenceMessenger. The handlers share m_currentpolygon, m_currentBezierBorder and
 * m_CurrentPolygonPoint, so the right-button handler must run before AddItem_Click.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using System.Xml.Linq;
using LorviZa.Controls;

using System.Windows.Media.Animation;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using CommunityToolkit.Mvvm.Messaging;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimMaskingAdjustPanel.xaml 的交互逻辑
    /// </summary>
    public partial class Fmp3DSimMaskingAdjustPanel
    {
        #region polygon拖动区域
        /// <summary>
        /// Thumbs the polygon drag delta.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        private void Thumb_Polygon_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Drags are applied only with the Selector or Add tool; with any other tool the delta
            // is ignored.
            if (toolBar.SelectTools == SelectTools.Selector || toolBar.SelectTools == SelectTools.Add)
            {
                var totalThumb = (Thumb)sender;
                // The thumb's DataContext string is matched against each anchor's Key; Single
                // throws if no anchor or more than one anchor has that key.
                AnchorPoint totalAnchorPoint = m_anchorPoints.Where(o => o.Key == totalThumb.DataContext.ToString()).Single();
                // These are the anchors of the same polygon in m_anchorPoints order. Their
                // position in this list is used as the vertex index in PointCollection. The
                // insertion code keeps the two in step by inserting at matching positions.
                var anchors = m_anchorPoints.Where(p => p.Tag == totalAnchorPoint.Tag).ToList();
                // m_uiDictionary maps an anchor's Tag to the polygon element it belongs to.
                m_currentpolygon = (CubicBezierPolygon?)m_uiDictionary[totalAnchorPoint.Tag];
                int index = anchors.IndexOf(totalAnchorPoint);
                //因为当前拖动产生的差值是偏移了当前点的位置，所以需要计算偏移量
                var offsetX = (int)e.HorizontalChange;
                // Both deltas are cast to int, which truncates toward zero. For example 2.7
                // becomes 2 and -0.6 becomes 0, so sub-pixel movement is dropped.
                var offsetY = (int)e.VerticalChange;
                var curOffsetX = Convert.ToDouble(offsetX);
                var curOffsetY = Convert.ToDouble(offsetY);

                // X is limited to the range from (canvas−grid)/2 to (grid+canvas)/2−1, the grid
                // area centred in the canvas. With canvas 1000 and grid 600 the range is 200..799,
                // so an anchor at 790 dragged +20 gets an offset of 9.
                if (totalAnchorPoint.X + curOffsetX > (gridContainer.Width + _canvas.Width) / 2 - 1)
                {
                    curOffsetX = (gridContainer.Width + _canvas.Width) / 2 - totalAnchorPoint.X - 1;
                }
                if (totalAnchorPoint.X + curOffsetX < (_canvas.Width - gridContainer.Width) / 2)
                {
                    curOffsetX = (_canvas.Width - gridContainer.Width) / 2 - totalAnchorPoint.X;
                }
                // The same clamping is applied vertically using the heights.
                if (totalAnchorPoint.Y + curOffsetY > (gridContainer.Height + _canvas.Height) / 2 - 1)
                {
                    curOffsetY = (gridContainer.Height + _canvas.Height) / 2 - totalAnchorPoint.Y - 1;
                }
                if (totalAnchorPoint.Y + curOffsetY < (_canvas.Height - gridContainer.Height) / 2)
                {
                    curOffsetY = (_canvas.Height - gridContainer.Height) / 2 - totalAnchorPoint.Y;
                }

                // The clamped offset is applied to the anchor, vertex and control points alike, so
                // all stay together.
                totalAnchorPoint.X += curOffsetX;
                totalAnchorPoint.Y += curOffsetY;
                totalAnchorPoint.Move();

                m_currentpolygon.PointCollection[index] = new Point(m_currentpolygon.PointCollection[index].X + curOffsetX,
                    m_currentpolygon.PointCollection[index].Y + curOffsetY);
                // ContrlPointCollection holds two control points per vertex. Vertex i≥1 owns
                // entries 2i−1 and 2i, while vertex 0 owns entry 0 and the last entry, wrapping
                // round the closed shape. With 4 vertices there are 8 entries: vertex 2 uses 3 and
                // 4, and vertex 0 uses 0 and 7.
                if (index == 0)
                {
                    m_currentpolygon.ContrlPointCollection[0] = new Point(m_currentpolygon.ContrlPointCollection[index].X + curOffsetX,
                        m_currentpolygon.ContrlPointCollection[index].Y + curOffsetY);
                    m_currentpolygon.ContrlPointCollection[^1] = new Point(
                        m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + curOffsetX,
                        m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + curOffsetY);
                }
                else
                {
                    m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point(
                        m_currentpolygon.ContrlPointCollection[2 * index - 1].X + curOffsetX,
                        m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + curOffsetY);
                    m_currentpolygon.ContrlPointCollection[2 * index] = new Point(m_currentpolygon.ContrlPointCollection[2 * index].X + curOffsetX,
                        m_currentpolygon.ContrlPointCollection[2 * index].Y + curOffsetY);
                }

                // When the anchor shows Bézier handles, both handle points move by the same
                // offset. Each handle line is then redrawn from its handle to the anchor's new
                // position.
                if (totalAnchorPoint.IsEnableBezier)
                {
                    m_BezierPoint1!.X += curOffsetX;
                    m_BezierPoint1.Y += curOffsetY;
                    m_BezierPoint2!.X += curOffsetX;
                    m_BezierPoint2.Y += curOffsetY;
                    m_BezierLine1!.X1 = m_BezierPoint1.X;
                    m_BezierLine1.Y1 = m_BezierPoint1.Y;
                    m_BezierLine1.X2 = totalAnchorPoint.X;
                    m_BezierLine1.Y2 = totalAnchorPoint.Y;

                    m_BezierLine2!.X1 = m_BezierPoint2.X;
                    m_BezierLine2.Y1 = m_BezierPoint2.Y;
                    m_BezierLine2.X2 = totalAnchorPoint.X;
                    m_BezierLine2.Y2 = totalAnchorPoint.Y;

                    m_BezierPoint1.Move();
                    m_BezierPoint2.Move();
                }

                // The border is given the polygon's own collections, so both are redrawn from
                // identical point data.
                m_currentBezierBorder!.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(true);
                m_currentpolygon.Refresh(true);

                // While the blend point is visible, the polygon's tag is sent under
                // MaskGradationBorder on every delta. Listeners can then follow the outline as it
                // moves.
                if (m_BlendPoint.IsVisibility)
                {
                    var polygonTag = m_currentpolygon.Tag.ToString();
                    if (polygonTag != null)
                        WeakReferenceMessenger.Default.Send(polygonTag, MessageToken.MaskGradationBorder);
                }
            }
        }

        /// <summary>
        /// Thumbs the polygon drag completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragCompletedEventArgs"/> instance containing the event data.</param>
        private void Thumb_Polygon_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A drag with no net movement, such as a plain click, skips the mask rebuild. This
            // keeps the rebuild to once per real completed drag rather than once per delta.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                if (m_BlendBorder.Visibility == Visibility.Visible)
                {
                    // The gradation value is the blend border's width over its maximum. For
                    // example 150 / 300 sends "0.5", formatted with the current culture.
                    double blendValue = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send(blendValue.ToString(), MessageToken.MaskGradation);
                }
                UpdateMask();
                UpdateSeletecdMask("");
            }
        }
        #endregion

        #region 贝塞尔区域边缘事件监听

        private void BezierBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the mouse-up from reaching elements under the
            // border.
            e.Handled = true;
        }

        private void BezierBorder_MouseMove(object sender, MouseEventArgs e)
        {
            // Shows the hand cursor over the border and keeps the move event from routing further.
            Mouse.SetCursor(Cursors.Hand);
            e.Handled = true;
        }

        private void BezierBorder_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The add-point label is read from the view model by field name. It is used below to
            // find the add item by header substring.
            string menu_1Str = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_AddPoint");
            // The click position, relative to the border, is kept so AddItem_Click can later find
            // the segment to split.
            m_CurrentPolygonPoint = e.GetPosition(m_currentBezierBorder);
            m_currentBezierBorder!.ContextMenu.IsOpen = true;
            // Anchors sharing the border's Tag are this polygon's vertices; their count decides
            // whether another point may be added.
            var anchors = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder.Tag).ToList();
            int anchorsNum = anchors.Count;
            foreach (var menuItem in m_currentBezierBorder.ContextMenu.Items)
            {
                // 判断当前元素示是否为菜单类型
                MenuItem? menuItemType = menuItem as MenuItem;
                if (menuItemType != null)
                {
                    var menuStr = menuItemType.Header.ToString();
                    if (menuStr != null)
                    {
                        // The add item is enabled only while the vertex count is below
                        // m_polygonMaxCount. For example, with a limit of 20 and 20 anchors it is
                        // disabled.
                        if (menuStr.Contains(menu_1Str))
                        {
                            if (anchorsNum >= m_polygonMaxCount)
                            {
                                menuItemType.IsEnabled = false;
                            }
                            else
                            {
                                menuItemType.IsEnabled = true;
                            }
                        }
                    }
                    else
                    {
                        // A null header is not fatal. An exception carrying location details is
                        // built and logged, and the loop continues with the next item.
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("menuStr is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
                else
                {
                    // Items that are not MenuItem, such as separators, are logged the same way and
                    // skipped.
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
            e.Handled = true;
        }

        private void BezierBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //判断是否允许拖动滑块
            if (toolBar.SelectTools == SelectTools.Add)
            {
                // Only the Add tool inserts points; the click position is taken relative to the
                // border.
                Point curPoint = e.GetPosition(m_currentBezierBorder);
                var anchors = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder!.Tag).ToList();

                (int targetIndex, Point point) = m_currentBezierBorder.GetPointAndIndex(curPoint);

                // A target index of -1 means no segment was found. The handler then returns before
                // changing any state and without marking the event handled.
                if (targetIndex == -1) return;
                // targetIndex is the vertex that starts the chosen segment, and the new vertex
                // goes right after it.
                m_currentAnchorPoint = anchors[targetIndex];
                // The anchor's position in the shared m_anchorPoints list is needed so the new
                // anchor is inserted directly after it there as well.
                int m_currentAnchorPointIndex = m_anchorPoints.IndexOf(m_currentAnchorPoint);
                m_currentpolygon = (CubicBezierPolygon?)m_uiDictionary[m_currentAnchorPoint.Tag];
                // The polygon's canvas offset turns the border-local point into canvas coordinates
                // for the new anchor.
                var polygonX = Canvas.GetLeft(m_currentpolygon);
                var polygonY = Canvas.GetTop(m_currentpolygon);

                // Every anchor's location is updated before the insertion, even anchors of other
                // polygons.
                foreach (var pointAnchor in m_anchorPoints)
                {
                    pointAnchor.UpdateLocation();
                }
                // Once the polygon has m_polygonMaxCount vertices, the click adds nothing.
                if (m_currentpolygon!.PointCollection.Count >= m_polygonMaxCount)
                {
                    return;
                }
                // For an interior segment, the new vertex takes index t+1 and its two control
                // points go at 2(t+1)−1 and 2(t+1), both equal to the new point. For t=1 the
                // vertex becomes index 2 with controls 3 and 4, and the old entries 3 and 4 shift
                // to 5 and 6.
                if (targetIndex >= 0 && targetIndex < anchors.Count - 1)
                {
                    Point point1 = point;
                    var polygonUuid = m_currentpolygon.Tag.ToString();
                    if (polygonUuid != null)
                    {
                        // The new anchor is a plain point with no Bézier type. It takes the Zindex
                        // of the anchor it follows.
                        var curPoint2 = new AnchorPoint(point1.X + polygonX, point1.Y + polygonY, AnchorPointType.None,
                            polygonUuid, m_currentAnchorPoint.Zindex);

                        // The new thumb gets the same context menu and drag handlers as existing
                        // anchors, so it can be dragged and edited straight away.
                        var poly = curPoint2.Draw();
                        AddContentMenu(poly);
                        poly.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                        poly.MouseMove += Thumb_Polygon_OnMouseMove;
                        poly.DragDelta += Thumb_Polygon_DragDelta;
                        poly.DragStarted += Thumb_DragStarted;
                        poly.DragCompleted += Thumb_Polygon_DragCompleted;
                        m_Canvas.Children.Add(poly);
                        ResetThumb(poly);

                        // Inserting after the clicked anchor keeps this polygon's anchors in the
                        // same order as PointCollection.
                        m_anchorPoints.Insert(m_currentAnchorPointIndex + 1, curPoint2);

                        m_currentpolygon.PointCollection.Insert(targetIndex + 1, point1);
                        m_currentpolygon.ContrlPointCollection.Insert(2 * (targetIndex + 1) - 1, point1);
                        m_currentpolygon.ContrlPointCollection.Insert(2 * (targetIndex + 1), point1);
                    }
                }
                else if (targetIndex == anchors.Count - 1)
                {
                    // This is the closing segment from the last vertex back to vertex 0, so the
                    // point is appended. With n vertices, the controls are inserted at 2n−1 and
                    // 2n, pushing vertex 0's trailing control to the new last entry. For example,
                    // with 4 vertices entry 7 moves to 9.
                    Point point1 = point;
                    var polygonUuid = m_currentpolygon.Tag.ToString();
                    if (polygonUuid != null)
                    {
                        var curPoint2 = new AnchorPoint(point1.X + polygonX, point1.Y + polygonY, AnchorPointType.None,
                            polygonUuid, m_currentAnchorPoint.Zindex);
                        var poly = curPoint2.Draw();
                        AddContentMenu(poly);
                        poly.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                        poly.MouseMove += Thumb_Polygon_OnMouseMove;

                        poly.DragDelta += Thumb_Polygon_DragDelta;
                        poly.DragStarted += Thumb_DragStarted;
                        poly.DragCompleted += Thumb_Polygon_DragCompleted;

                        m_Canvas.Children.Add(poly);
                        ResetThumb(poly);

                        m_anchorPoints.Insert(m_currentAnchorPointIndex + 1, curPoint2);

                        m_currentpolygon.PointCollection.Add(point1);
                        m_currentpolygon.ContrlPointCollection.Insert(2 * (targetIndex + 1) - 1, point1);
                        m_currentpolygon.ContrlPointCollection.Insert(2 * (targetIndex + 1), point1);
                    }
                }
                // The border is handed the updated collections and both shapes are redrawn.
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(true);
                m_currentpolygon.Refresh(true);
            }
            // The event is marked handled whatever tool is active, so the click never reaches
            // elements below.
            e.Handled = true;
        }

        #endregion

        #region 渐变区域事件监听

        /// <summary>
        /// Blends the thumb drag delta.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragDeltaEventArgs"/> instance containing the event data.</param>
        private void BlendThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The border stays centred while the thumb sits on its top-left corner, so moving
            // right by d shrinks width by 2d. Height shrinks in proportion to keep the aspect
            // ratio. With maximum 400×200 and d=5, width drops 10 and height drops 5.
            var width = m_BlendBorder.Width - 2 * e.HorizontalChange;
            var height = m_BlendBorder.Height - 2 * e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth;

            // The change is applied only if both sizes stay between 2 and their maximums.
            // Otherwise the whole delta is discarded, so the border never flips or exceeds its
            // limits.
            if (width <= m_BlendMaxWidth && height <= m_BlendMaxHeight && width >= 2 && height >= 2)
            {
                // The blend point moves by d horizontally and by the scaled d vertically so it
                // stays on the border's top-left corner.
                m_BlendPoint.X += e.HorizontalChange;
                m_BlendPoint.Y += e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth;
                m_BlendPoint.Move();

                m_BlendBorder.Width = width;
                m_BlendBorder.Height = height;

                // The border is positioned at the blend point so its top-left corner follows the
                // thumb.
                Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
                Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            }
        }

        /// <summary>
        /// Blends the thumb drag completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DragCompletedEventArgs"/> instance containing the event data.</param>
        private void BlendThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The width ratio is published only when the drag ends, not on each delta.
            double blendValue = m_BlendBorder.Width / m_BlendMaxWidth;
            WeakReferenceMessenger.Default.Send(blendValue.ToString(), MessageToken.MaskGradation);
        }
        #endregion

        #region 右键菜单区域

        /// <summary>
        /// Adds the content menu.
        /// </summary>
        /// <param name="polygon">The polygon.</param>
        private void AddContentMenu(CubicBezierPolygon polygon)
        {
            // The four headers are read from view model fields by name.
            string menu_1Str = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_AddPoint");
            string menu_2Str = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_DeletePoint");
            string menu_3Str = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_Enable");
            string menu_4Str = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_Disable");
            // A new menu replaces any menu the polygon already had.
            polygon.ContextMenu = new ContextMenu();

            var menu_1 = new MenuItem()
            {
                Header = menu_1Str,
            };
            // Only the add item has a click handler; the other three are added disabled.
            menu_1.Click += AddItem_Click;
            polygon.ContextMenu.Items.Add(menu_1);

            var menu_2 = new MenuItem()
            {
                Header = menu_2Str,
                IsEnabled = false,
            };
            polygon.ContextMenu.Items.Add(menu_2);

            var menu_3 = new MenuItem()
            {
                Header = menu_3Str,
                IsEnabled = false
            };
            polygon.ContextMenu.Items.Add(menu_3);

            var menu_4 = new MenuItem()
            {
                Header = menu_4Str,
                IsEnabled = false
            };
            polygon.ContextMenu.Items.Add(menu_4);
            // The Opened handler refreshes headers and placement each time the menu opens.
            polygon.ContextMenu.Opened += Polygon_ContextMenu_Opened;
        }

        /// <summary>
        /// The items are read by index 0..3, which depends on the four items added in that order by
        /// AddContentMenu.
        /// </summary>
        private void Polygon_ContextMenu_Opened(object? sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;
            if (contextMenu != null)
            {
                ((MenuItem)contextMenu.Items[0]).Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                ((MenuItem)contextMenu.Items[1]).Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                ((MenuItem)contextMenu.Items[2]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                ((MenuItem)contextMenu.Items[3]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");
                // The menu is placed at the mouse position relative to the grid, moved back inside
                // if it would overflow. With the grid 800 wide, the mouse at x 750 and the menu
                // 120 wide, left becomes 680. Max(0, …) keeps menus larger than the grid at the
                // edge.
                var position = Mouse.GetPosition(grid);
                // Measuring with unbounded size gives the menu's full desired size before it is
                // placed.
                contextMenu.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double menuWidth = contextMenu.DesiredSize.Width;
                double menuHeight = contextMenu.DesiredSize.Height;
                double menuLeft = position.X;
                double menuTop = position.Y;
                if (menuLeft + menuWidth > grid.ActualWidth)
                {
                    menuLeft = grid.ActualWidth - menuWidth;//菜单的宽度
                }
                menuLeft = Math.Max(0, menuLeft);

                if (menuTop + menuHeight > grid.ActualHeight)
                {
                    menuTop = grid.ActualHeight - menuHeight;//菜单的高度
                }
                menuTop = Math.Max(0, menuTop);

                // Relative placement with these offsets positions the menu from the grid's
                // top-left corner.
                contextMenu.PlacementTarget = grid;
                contextMenu.Placement = PlacementMode.Relative;
                contextMenu.HorizontalOffset = menuLeft;
                contextMenu.VerticalOffset = menuTop;
            }
        }

        /// <summary>
        /// Does the same insertion as the left-click handler, with no tool check. It uses the
        /// position saved in m_CurrentPolygonPoint by the right-button handler rather than the
        /// current mouse position.
        /// </summary>
        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            var anchors = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder!.Tag).ToList();

            (int targetIndex, Point point) = m_currentBezierBorder!.GetPointAndIndex(m_CurrentPolygonPoint);

            // Nothing happens if no segment is found at the saved position.
            if (targetIndex == -1) return;
            m_currentAnchorPoint = anchors[targetIndex];
            int m_currentAnchorPointIndex = m_anchorPoints.IndexOf(m_currentAnchorPoint);
            m_currentpolygon = (CubicBezierPolygon?)m_uiDictionary[m_currentAnchorPoint.Tag];
            var polygonX = Canvas.GetLeft(m_currentpolygon);
            var polygonY = Canvas.GetTop(m_currentpolygon);

            // All anchors update their location before the new one is inserted, as in the
            // left-click path.
            foreach (var pointAnchor in m_anchorPoints)
            {
                pointAnchor.UpdateLocation();
            }

            // The vertex limit is checked again here, so a menu opened earlier cannot push the
            // polygon past the limit.
            if (m_currentpolygon!.PointCollection.Count >= m_polygonMaxCount)
            {
                return;
            }
            // Interior segment: the vertex is inserted at t+1 and its controls at 2(t+1)−1 and
            // 2(t+1), matching the left-click layout.
            if (targetIndex >= 0 && targetIndex < anchors.Count - 1)
            {
                Point point1 = point;
                var polygonUuid = m_currentpolygon.Tag.ToString();
                if (polygonUuid != null)
                {
                    var curPoint2 = new AnchorPoint(point1.X + polygonX, point1.Y + polygonY, AnchorPointType.None,
                        polygonUuid, m_currentAnchorPoint.Zindex);
                    var poly = curPoint2.Draw();
                    AddContentMenu(poly);
                    poly.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    poly.MouseMove += Thumb_Polygon_OnMouseMove;

                    poly.DragDelta += Thumb_Polygon_DragDelta;
                    poly.DragStarted += Thumb_DragStarted;
                    poly.DragCompleted += Thumb_Polygon_DragCompleted;

                    m_Canvas.Children.Add(poly);
                    ResetThumb(poly);

                    m_anchorPoints.Insert(m_currentAnchorPointIndex + 1, curPoint2);

                    m_currentpolygon.PointCollection.Insert(targetIndex + 1, point1);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (targetIndex + 1) - 1, point1);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (targetIndex + 1), point1);
                }
            }
            else if (targetIndex == anchors.Count - 1)
            {
                // Closing segment: the vertex is appended, and the controls are inserted before
                // vertex 0's trailing control, which stays last.
                Point point1 = point;

                var polygonUuid = m_currentpolygon.Tag.ToString();
                if (polygonUuid != null)
                {
                    var curPoint2 = new AnchorPoint(point1.X + polygonX, point1.Y + polygonY, AnchorPointType.None,
                        polygonUuid, m_currentAnchorPoint.Zindex);
                    var poly = curPoint2.Draw();
                    AddContentMenu(poly);
                    poly.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    poly.MouseMove += Thumb_Polygon_OnMouseMove;

                    poly.DragDelta += Thumb_Polygon_DragDelta;
                    poly.DragStarted += Thumb_DragStarted;
                    poly.DragCompleted += Thumb_Polygon_DragCompleted;

                    m_Canvas.Children.Add(poly);
                    ResetThumb(poly);

                    m_anchorPoints.Insert(m_currentAnchorPointIndex + 1, curPoint2);

                    m_currentpolygon.PointCollection.Add(point1);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (targetIndex + 1) - 1, point1);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (targetIndex + 1), point1);
                }
            }
            // The border takes the updated collections and both shapes are redrawn so the new
            // vertex appears.
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);
        }

        #endregion
    }

}
