/*
 * Handles mouse editing of closed cubic Bezier mask polygons on the canvas: context menus on
 * vertex thumbs and on the border, dragging vertices, inserting vertices by left-clicking the
 * border in Add mode, and resizing the gradation border with its thumb. m_anchorPoints is one flat
 * list for all polygons, grouped by Tag in vertex order, and m_uiDictionary maps a Tag to its
 * CubicBezierPolygon. Each vertex edit updates the polygon's PointCollection and its
 * ContrlPointCollection (two control points per vertex) together, then gives both collections to
 * m_currentBezierBorder and refreshes both shapes. Drag completion calls UpdateMask, and gradation
 * changes are sent through WeakReferenceMessenger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using LorviZa.Controls;
using System.Windows.Controls.Primitives;
using LorviZa.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using System.Windows.Threading;
using System.Windows.Media;
using LorviZa.Services;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// SimContentsMaskingAdjustFloatingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SimContentsMaskingAdjustFloatingWindow : Window
    {
        /// <summary>
        /// 控制Thameb 鼠标右键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Single needs exactly one anchor point whose Key equals the thumb's DataContext text,
            // and throws on zero or several matches.
            Thumb thumb = (Thumb)sender;
            //弧线当前的点
            var currentAnchorpoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();

            // The count of anchor points sharing this Tag is the vertex count of the thumb's
            // polygon, which decides which menu entries are enabled.
            AnchorPoint originalAnchorPoint = currentAnchorpoint;
            //point所属弧线的点数
            int index = m_anchorPoints.Where(p => p.Tag == originalAnchorPoint.Tag).ToList().Count;
            //thumb的右键菜单设置

            foreach (var menuItem in thumb.ContextMenu.Items)
            {
                // Entries that are not MenuItem (for example a Separator) are logged as errors
                // instead of being skipped silently.
                if (menuItem is MenuItem)
                {

                    if (((MenuItem)menuItem).Header.ToString() != null)
                    {
                        var str = ((MenuItem)menuItem).Header.ToString();

                        // Entries are matched by whether their header text contains the view
                        // model's label, so the header strings and the view model labels must stay
                        // in agreement.
                        if (str!.Contains(m_ViewModel.MenuItem_AddPoint))
                        {
                            // Add is disabled once the polygon has reached m_polygonMaxCount
                            // vertices, e.g. with a maximum of 8 and 8 vertices it is greyed out.
                            if (index >= m_polygonMaxCount)
                            {
                                ((MenuItem)menuItem).IsEnabled = false;
                            }
                            else
                            {
                                ((MenuItem)menuItem).IsEnabled = true;
                            }
                        }
                        else if (str.Contains(m_ViewModel.MenuItem_DeletePoint))
                        {
                            // Delete is disabled at m_polygonMinCount or fewer vertices, so a
                            // polygon cannot drop below its minimum through this menu.
                            if (index <= m_polygonMinCount)
                            {
                                ((MenuItem)menuItem).IsEnabled = false;
                            }
                            else
                            {
                                ((MenuItem)menuItem).IsEnabled = true;
                            }
                        }

                    }
                    else
                    {

                        // The exception is thrown and caught at once only to log it with location
                        // info; the loop then moves on to the next entry.
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("str is null"));

                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }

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
            // The right-clicked vertex is stored so that later menu actions know which anchor
            // point to act on.
            m_currentAnchorPoint = currentAnchorpoint;
            // Marking the event handled stops it from reaching the border or canvas beneath the
            // thumb.
            e.Handled = true;



            //调整右键菜单的位置
            var menu = thumb.ContextMenu;
            if (menu == null) return;

            // マウスクリック位置を取得（Grid を基準にした相対座標）
            var cursorPos = e.GetPosition(grid);

            // メニューのサイズを取得（事前にメニューの測定が必要）
            menu.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // DesiredSize is only valid after the Measure call above, which is given unlimited
            // space so the menu reports its natural size.
            var menuWidth = menu.DesiredSize.Width;
            var menuHeight = menu.DesiredSize.Height;

            // メニューが画面外にはみ出さないようにクランプ
            var x = cursorPos.X;
            var y = cursorPos.Y;

            // Clamp so the menu stays inside the grid: with grid width 400, menu width 150 and
            // cursor X 300, 300+150 > 400 so X becomes 250.
            if (x + menuWidth > grid.ActualWidth)
                x = grid.ActualWidth - menuWidth;
            // If the menu is wider than the grid, the previous step makes X negative, and this
            // pins it to 0 so the left edge stays visible.
            x = Math.Max(0, x); // 左端を画面内に

            if (y + menuHeight > grid.ActualHeight)
                y = grid.ActualHeight - menuHeight;
            y = Math.Max(0, y); // 上端を画面内に
            // メニューのオフセットを設定
            menu.PlacementTarget = grid; // 必要に応じて調整
            // With Relative placement the offsets below are measured from the grid's top-left
            // corner, matching the grid-relative cursor position.
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative; // 相対配置で Grid 上に表示
            // メニューの開始位置を指定
            menu.HorizontalOffset = x; // 必要に応じてオフセットを変更
            menu.VerticalOffset = y;   // 必要に応じてオフセットを変更

            // メニューを表示
            menu.IsOpen = true;

        }


        /// <summary>
        /// Thumb拖动开始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {

            // Only in the Selector tool does a drag start refresh the vertex's stored location
            // from its thumb before DragDelta moves it.
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                if (sender is Thumb thumb)
                {
                    // 加载锚点信息
                    if (thumb.DataContext.ToString() != null)
                    {
                        var currentPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();

                        currentPoint.UpdateLocation();
                    }
                }
            }

        }

        /// <summary>
        /// 鼠标移到Thameb，鼠标样式改为手手指样子
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_Polygon_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Runs on every mouse move over a vertex thumb, so the hand cursor is set again each
            // time.
            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Hand);//鼠标到达contrl上方时，默认指针变手指
        }


        /// <summary>
        /// Thumb移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_Polygon_DragDelta(object sender, DragDeltaEventArgs e)
        {


            // Vertices can be dragged in both the Selector and the Add tool; other tools ignore
            // the drag.
            if (toolBar.SelectTools == SelectTools.Selector || toolBar.SelectTools == SelectTools.Add)
            {
                Thumb thumb = (Thumb)sender;

                //相对于画的边距
                var point = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();


                // idx is the vertex's position inside its own polygon, found from the Tag group of
                // m_anchorPoints, and is used to index the polygon's point and control point
                // collections.
                var originalPoint = point;
                //弧线上索引
                var index = m_anchorPoints.Where(p => p.Tag == originalPoint.Tag).ToList();
                // The polygon being dragged becomes m_currentpolygon, which the border refresh and
                // gradation message below rely on.
                m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[originalPoint.Tag];//等于源

                var idx = index.IndexOf(originalPoint);

                // The drag deltas are truncated toward zero, so a change of 0.7 pixels moves
                // nothing and 1.9 moves one pixel.
                int margin_left_distance = (int)e.HorizontalChange;
                int margin_top_distance = (int)e.VerticalChange;

                // 确保 Thumb 在指定范围内移动
                double newLeft = margin_left_distance;
                double newTop = margin_top_distance;

                // The vertex is kept inside a band of gridContainer's size centered on the canvas:
                // with canvas width 1000 and container width 600 X stays in 200..800, so a point
                // at 790 dragged +20 gets newLeft 10.
                if (originalPoint.X + newLeft > (gridContainer.Width + _canvas.Width) / 2)
                { //右限制
                    newLeft = (gridContainer.Width + _canvas.Width) / 2 - originalPoint.X;

                }
                if ((originalPoint.X + newLeft) < (_canvas.Width - gridContainer.Width) / 2)
                {//左限制

                    newLeft = (_canvas.Width - gridContainer.Width) / 2 - originalPoint.X;

                }
                // The vertical limits work the same way with the heights; each limit replaces the
                // delta with the largest move that stays inside.
                if (originalPoint.Y + newTop > (gridContainer.Height + _canvas.Height) / 2)
                {//下限制

                    newTop = (gridContainer.Height + _canvas.Height) / 2 - originalPoint.Y;
                }
                if (originalPoint.Y + newTop < (_canvas.Height - gridContainer.Height) / 2)
                {//上限制

                    newTop = (_canvas.Height - gridContainer.Height) / 2 - originalPoint.Y;
                }



                originalPoint.X += newLeft;
                originalPoint.Y += newTop;
                // Move repositions the vertex thumb after its X and Y have been changed.
                originalPoint.Move();

                //我打算先找到当前的contrl是第几个点
                //具体做法,找到当前的点和索引相同的控制点

                m_currentpolygon.PointCollection[idx] = new System.Windows.Point(m_currentpolygon.PointCollection[idx].X + newLeft, m_currentpolygon.PointCollection[idx].Y + newTop);

                // Control points are stored in pairs: vertex k>0 uses entries 2k-1 and 2k, while
                // vertex 0 uses entry 0 and the last entry, because its incoming handle closes the
                // shape. Both handles move with the vertex so the curve shape around it is kept.
                if (idx == 0)
                {
                    m_currentpolygon.ContrlPointCollection[0] = new System.Windows.Point(m_currentpolygon.ContrlPointCollection[idx].X + newLeft, m_currentpolygon.ContrlPointCollection[idx].Y + newTop);
                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new System.Windows.Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + newLeft, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + newTop);

                }
                else
                {
                    // For example vertex 2 shifts control entries 3 and 4.
                    m_currentpolygon.ContrlPointCollection[2 * idx - 1] = new System.Windows.Point(m_currentpolygon.ContrlPointCollection[2 * idx - 1].X + newLeft, m_currentpolygon.ContrlPointCollection[2 * idx - 1].Y + newTop);
                    m_currentpolygon.ContrlPointCollection[2 * idx] = new System.Windows.Point(m_currentpolygon.ContrlPointCollection[2 * idx].X + newLeft, m_currentpolygon.ContrlPointCollection[2 * idx].Y + newTop);

                }

                // When the vertex has Bezier editing enabled, the two shared handle thumbs and
                // their guide lines from handle to vertex follow the drag as well.
                if (point.IsEnableBezier) //需要判断点是否被启用贝塞尔函数
                {

                    //控制点1和2和距离
                    m_BezierPoint1.X += newLeft;
                    m_BezierPoint1.Y += newTop;
                    m_BezierPoint2.X += newLeft;
                    m_BezierPoint2.Y += newTop;

                    //在这儿一起更新投注线
                    m_BezierLine1.X1 = m_BezierPoint1.X;
                    m_BezierLine1.Y1 = m_BezierPoint1.Y;
                    m_BezierLine1.X2 = point.X;
                    m_BezierLine1.Y2 = point.Y;

                    m_BezierLine2.X1 = m_BezierPoint2.X;
                    m_BezierLine2.Y1 = m_BezierPoint2.Y;
                    m_BezierLine2.X2 = point.X;
                    m_BezierLine2.Y2 = point.Y;

                    m_BezierPoint1.Move();
                    m_BezierPoint2.Move();
                }


                // The border is given the polygon's own collections, not copies, so both shapes
                // draw the same outline after refreshing.
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(true);
                m_currentpolygon.Refresh(true);


                // While the gradation point is shown, the polygon's Tag is sent so listeners can
                // rebuild the gradation border for this shape.
                if (m_BlendPoint.IsVisibility)
                {
                    string? tag = m_currentpolygon.Tag.ToString();
                    if (tag != null)
                    {
                        WeakReferenceMessenger.Default.Send<string, string>(tag, MessageToken.ContentsMaskGradationBorder);
                    }
                }
            }
        }
        /// <summary>
        /// Finishes a vertex drag; a click with no movement neither sends a gradation rate nor
        /// rebuilds the mask.
        /// </summary>
        private void Thumb_Polygon_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if ((e.HorizontalChange != 0) || (e.VerticalChange != 0))
            {
                if (m_BlendBorder.Visibility == Visibility.Visible)
                {
                    // The gradation rate is the current blend width over its maximum, e.g. 150 of
                    // 200 gives 0.75.
                    double rate = (m_BlendBorder.Width) / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send<string, string>(rate.ToString(), MessageToken.ContentsMaskGradation);
                }

                UpdateMask();
            }
        }
        #region 贝塞尔曲线边界右键函数

        /// <summary>
        /// Handling the mouse-up keeps clicks on the border from reaching the elements beneath it.
        /// </summary>
        private void BezierBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void BezierBorder_MouseMove(object sender, MouseEventArgs e)
        {
            System.Windows.Input.Mouse.SetCursor(System.Windows.Input.Cursors.Hand);

            e.Handled = true;
        }


        /// <summary>
        /// Stores the click position relative to the border, opens its menu and enables Add only
        /// while the polygon is below m_polygonMaxCount vertices; the Delete entry is left
        /// unchanged here.
        /// </summary>
        private void BezierBorder_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_CurrentPolygonPoint = e.GetPosition(m_currentBezierBorder);
            m_currentBezierBorder.ContextMenu.IsOpen = true;

            // Vertex count of the border's polygon, found by counting anchor points with the
            // border's Tag.
            int polygonNum = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder.Tag).ToList().Count;
            //判断点的个数是否大于最大边数
            foreach (var menuItem in m_currentBezierBorder.ContextMenu.Items)
            {

                if (menuItem is MenuItem)
                {

                    if (((MenuItem)menuItem).Header.ToString() != null)
                    {
                        var menuStr = ((MenuItem)menuItem).Header.ToString();
                        if (menuStr.Contains(m_ViewModel.MenuItem_AddPoint))
                        {
                            if (polygonNum >= m_polygonMaxCount)
                            {
                                ((MenuItem)menuItem).IsEnabled = false;
                            }
                            else
                            {
                                ((MenuItem)menuItem).IsEnabled = true;
                            }
                        }
                    }
                    else
                    {
                        // As for the thumb menu, a missing header text or a non-MenuItem entry is
                        // only logged and the loop continues.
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

            // Handled so that the right-click does not also reach the canvas.
            e.Handled = true;

        }

        /// <summary>
        /// Bezier边界的鼠标事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Inserting a vertex by left-clicking the border only happens in the Add tool; in
            // other tools the event is just marked handled.
            if (toolBar.SelectTools == SelectTools.Add)
            {
                //当前所点击的位置
                Point point = e.GetPosition(m_currentBezierBorder);



                List<AnchorPoint> points = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder.Tag).ToList();

                // GetPointAndIndex gives the index of the segment's start vertex and the point to
                // insert, both in the border's coordinates; -1 means no segment was found and the
                // click is ignored without marking it handled.
                var result = m_currentBezierBorder.GetPointAndIndex(point);
                // 当前点索引 (0 ~ Points.Count)

                int index = result.Item1;

                if (index == -1) return;

                m_currentAnchorPoint = points[index];
                // original_index is the clicked vertex's position in the flat list of all
                // polygons, so the new anchor point can be inserted right after it inside its own
                // Tag group.
                int original_index = m_anchorPoints.IndexOf(m_currentAnchorPoint);

                m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

                // The polygon's canvas offset turns the polygon-relative insert point into the
                // canvas coordinates used by anchor points.
                double Left = Canvas.GetLeft(m_currentpolygon);
                double Top = Canvas.GetTop(m_currentpolygon);



                // Every anchor point refreshes its stored location from its thumb before the lists
                // are changed.
                foreach (var point1 in m_anchorPoints)
                {

                    point1.UpdateLocation();

                }




                // At the vertex limit nothing is inserted and the click is left unhandled.
                if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
                {
                    return;
                }

                //设置弧线子控件右键菜单
                string? id = m_currentpolygon.Tag.ToString();

                // Both branches below do the same work; only the way the new vertex is placed in
                // PointCollection differs.
                if (id != null)
                {
                    //增加一个点之后，需要重新设置关联的thumb

                    if (index >= 0 && index < points.Count - 1) //在中间增加点情况
                    {



                        // Middle case: the new vertex goes between vertex index and index+1.
                        Point p = result.Item2;



                        // The new anchor point takes the polygon's Tag and the clicked vertex's
                        // Zindex, so it joins the same group and layer.
                        AnchorPoint new_anchorPoint = new AnchorPoint(p.X + Left, p.Y + Top, AnchorPointType.None, id, m_currentAnchorPoint.Zindex, "");

                        Thumb thumb = new_anchorPoint.Draw();
                        // The new thumb gets the same menu and drag handlers as existing vertices,
                        // so it can be dragged and deleted like them.
                        AddContentMenu(thumb);

                        //生成thumb的鼠标事件，移动改变位置

                        thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                        thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                        thumb.DragDelta += Thumb_Polygon_DragDelta;
                        thumb.DragStarted += Thumb_DragStarted;
                        thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                        m_Canvas.Children.Add(thumb);

                        ResetThumb(thumb);

                        //关联点 增加点与弧线

                        m_anchorPoints.Insert(original_index + 1, new_anchorPoint);
                        // The new vertex becomes index+1 in the polygon, keeping its collection in
                        // step with the Tag group order of m_anchorPoints.
                        m_currentpolygon.PointCollection.Insert(index + 1, p);
                        // Both new control entries start on the new vertex itself, so the new
                        // vertex begins with no handle offset; the pair lands at 2k-1 and 2k for k
                        // = index+1, e.g. clicking after vertex 0 inserts at 1 and 2.
                        m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, p);//控制点数量是首尾点
                        m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), p);


                    }
                    else if (index == points.Count - 1) // 在补插最后一个点
                    {


                        // Last case: the click is on the closing segment from the final vertex
                        // back to vertex 0, so the new vertex is appended.
                        Point p = result.Item2;

                        AnchorPoint new_anchorPoint = new AnchorPoint(p.X + Left, p.Y + Top, AnchorPointType.None, id, m_currentAnchorPoint.Zindex, "");

                        Thumb thumb = new_anchorPoint.Draw();

                        AddContentMenu(thumb);
                        //生成thumb的鼠标事件，移动改变位置

                        thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                        thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                        thumb.DragDelta += Thumb_Polygon_DragDelta;
                        thumb.DragStarted += Thumb_DragStarted;
                        thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                        m_Canvas.Children.Add(thumb);

                        ResetThumb(thumb);

                        //关联点 增加点与弧线


                        m_anchorPoints.Insert(original_index + 1, new_anchorPoint);
                        m_currentpolygon.PointCollection.Add(p);
                        // With n vertices the pair is inserted at 2n-1 and 2n, ahead of the final
                        // entry, so vertex 0's incoming handle stays last: for 3 vertices the list
                        // becomes out0,in1,out1,in2,out2,in3,out3,in0.
                        m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, p);
                        m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), p);

                    }

                    // The border takes the enlarged collections and both shapes are redrawn with
                    // the new vertex.
                    m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                    m_currentBezierBorder.Refresh(true);
                    m_currentpolygon.Refresh(true);
                 
                }
                else
                {
                    return;
                }


            }

            e.Handled = true;
        }

        #endregion

        #region 控制点Point以及边界方式函数

        /// <summary>
        /// A horizontal drag shrinks or grows the gradation border on both sides at once, with the
        /// height following in the max height to max width ratio; vertical movement is ignored.
        /// </summary>
        private void BlendThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            //根据水平方向移动量，换算出高度应该偏移量

            var borderWidth = m_BlendBorder.Width - 2 * e.HorizontalChange; //边长减小
            // Example: with maximum 200 by 100 and current 200 by 100, dragging right by 10 gives
            // width 180 and height 100 - 2*10*100/200 = 90.
            var borderHeight = m_BlendBorder.Height - 2 * e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth; //边长减小

            // The change is only applied while both sides stay between 2 and their maximum, so a
            // drag past either limit is dropped as a whole.
            if ((borderWidth <= m_BlendMaxWidth) && (borderHeight <= m_BlendMaxHeight) && (borderWidth >= 2) && (borderHeight >= 2))
            {
                m_BlendPoint.X += e.HorizontalChange;

                // The thumb moves by (10, 5) in the example, half of each size change, so the
                // border shrinks around its center.
                m_BlendPoint.Y += e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth;

                m_BlendPoint.Move();

                m_BlendBorder.Width = borderWidth;
                m_BlendBorder.Height = borderHeight;


                // The border's top-left corner is placed at the gradation point's position.
                System.Windows.Controls.Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
                System.Windows.Controls.Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            }


        }

        /// <summary>
        /// Sends the final width ratio as text once the drag ends, e.g. a width of 180 out of 200
        /// sends 0.9.
        /// </summary>
        private void BlendThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            double rate = (m_BlendBorder.Width) / m_BlendMaxWidth;
            WeakReferenceMessenger.Default.Send<string, string>(rate.ToString(), MessageToken.ContentsMaskGradation);
        }


        #endregion

        #region DrawPolygon相关函数

        //初始化时候就加上了thumb右键菜单，当无法增加点时候，需要禁用 增加点功能

        private void AddContentMenu(CubicBezierPolygon polygon)
        {
            // Builds the polygon's four-entry menu: Add is enabled and wired to AddItem_Click,
            // while Delete, Enable and Disable start disabled and get no click handler here.
            polygon.ContextMenu = new ContextMenu();
            MenuItem item1 = new MenuItem() { Header = m_ViewModel.MenuItem_AddPoint };
            item1.Click += AddItem_Click;
            polygon.ContextMenu.Items.Add(item1);

            MenuItem item2 = new MenuItem() { Header = m_ViewModel.MenuItem_DeletePoint };
            item2.IsEnabled = false;//初始时候不能点击，状态切换成add状态时候才能点击
            polygon.ContextMenu.Items.Add(item2);

            MenuItem add_ctrl_bezier = new MenuItem() { Header = m_ViewModel.MenuItem_Enable };
            add_ctrl_bezier.IsEnabled = false;
            polygon.ContextMenu.Items.Add(add_ctrl_bezier);

            MenuItem cancel_ctrl_bezier = new MenuItem() { Header = m_ViewModel.MenuItem_Disable };
            cancel_ctrl_bezier.IsEnabled = false;
            polygon.ContextMenu.Items.Add(cancel_ctrl_bezier);

            // The Opened handler moves the menu so that it stays inside the grid whenever it
            // opens.
            polygon.ContextMenu.Opened += Polygon_ContextMenu_Opened;



        }

        /// <summary>
        /// Uses the same clamping as the thumb menu, but reads the cursor from Mouse because the
        /// Opened event carries no mouse position.
        /// </summary>
        private void Polygon_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (sender is ContextMenu menu)
            {
                // マウスクリック位置を取得（Grid を基準にした相対座標）
                var cursorPos = Mouse.GetPosition(grid);

                // メニューのサイズを取得（事前にメニューの測定が必要）
                menu.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // Measure with unlimited space is required first, or DesiredSize would not hold
                // the menu's natural size.
                var menuWidth = menu.DesiredSize.Width;
                var menuHeight = menu.DesiredSize.Height;

                // メニューが画面外にはみ出さないようにクランプ
                var x = cursorPos.X;
                var y = cursorPos.Y;

                // Example: with grid height 300, menu height 120 and cursor Y 250, 250+120 > 300
                // so the menu opens at Y 180.
                if (x + menuWidth > grid.ActualWidth)
                    x = grid.ActualWidth - menuWidth;
                x = Math.Max(0, x); // 左端を画面内に

                if (y + menuHeight > grid.ActualHeight)
                    y = grid.ActualHeight - menuHeight;
                y = Math.Max(0, y); // 上端を画面内に
                // メニューのオフセットを設定
                menu.PlacementTarget = grid; // 必要に応じて調整
                // Relative placement makes the clamped offsets act as grid-relative coordinates.
                menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative; // 相対配置で Grid 上に表示
                // メニューの開始位置を指定
                menu.HorizontalOffset = x; // 必要に応じてオフセットを変更
                menu.VerticalOffset = y;   // 必要に応じてオフセットを変更
            }
        }
        #endregion
    }
}
