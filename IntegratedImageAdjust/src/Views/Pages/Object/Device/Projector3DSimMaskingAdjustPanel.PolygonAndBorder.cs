/*
 * Lets the user edit masking polygons on the panel's canvas with drags and mouse clicks. Dragging
 * an anchor thumb clamps the move to the grid area, shifts the matching vertex and its two control
 * points, and mirrors the polygon's collections onto the current Bézier border. New anchors are
 * inserted after the hit segment's start vertex, either by a left click with the Add tool or
 * through the border's context menu, which reuses the position stored on right-button down. The
 * blend thumb resizes the blend border around its centre at a fixed aspect ratio. At drag end the
 * width ratio is sent through the messenger and the mask is rebuilt. The shared state is
 * m_anchorPoints, m_uiDictionary and the current polygon, border and anchor fields.
 */
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json.Linq;
using LorviZa.Controls;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Wpf.Ui.Controls;
using Point = System.Windows.Point;
using Cursors = System.Windows.Input.Cursors;
using Size = System.Windows.Size;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MenuItem = System.Windows.Controls.MenuItem;
using ContextMenu = System.Windows.Controls.ContextMenu;

using System.Windows.Media.Effects;
using System.Xml.Linq;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimMaskingAdjustPanel.xaml 的交互逻辑
    /// </summary>
    public partial class Projector3DSimMaskingAdjustPanel : UiPage
    {
        //再绘制的时候
        private void Thumb_Polygon_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Vertex dragging is honoured only with the Selector or Add tool; with any other tool
            // the drag events arrive but change nothing.
            if (toolBar.SelectTools == SelectTools.Selector ||
                toolBar.SelectTools == SelectTools.Add)
            {
                Thumb thumb = (Thumb)sender;

                // The thumb's DataContext text is the anchor's Key; Single throws if no anchor, or
                // more than one, has that key.
                AnchorPoint anchorPoints = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                // The anchors that share a Tag belong to one polygon, and their order in
                // m_anchorPoints must match the polygon's PointCollection, because the index found
                // below is used directly as the vertex index.
                List<AnchorPoint> SingleAnchorPoints = m_anchorPoints.Where(p => p.Tag == anchorPoints.Tag).ToList();
                m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[anchorPoints.Tag];  //找到对应的Polygon

                //获取当前拖动顶点所在的序列
                int currentAnchorPointIndex = SingleAnchorPoints.IndexOf(anchorPoints);

                // The int cast truncates toward zero, so a drag delta of 0.7 becomes 0 and the
                // anchor does not move for that event.
                int horizontalShift = (int)e.HorizontalChange;  //向右移动后的缩放差距
                int verticalShift = (int)e.VerticalChange;  //垂直移动差距

                // Clamping keeps the anchor inside the grid, which is centred on the canvas. With
                // a canvas width of 1000 and a grid width of 800, X may range from 100 to 899. An
                // anchor at 890 dragged by +20 is cut to x = 9, so it lands on 899.
                double x = horizontalShift;
                double y = verticalShift;

                // 限制拖动超出坐标系子画面的范围
                if (anchorPoints.X + x > (gridContainer.Width + _canvas.Width) / 2 - 1)    // 右侧 
                {
                    x = (gridContainer.Width + _canvas.Width) / 2 - anchorPoints.X - 1;
                }
                if (anchorPoints.X + x < (_canvas.Width - gridContainer.Width) / 2) // 左侧
                {
                    x = (_canvas.Width - gridContainer.Width) / 2 - anchorPoints.X;
                }
                // The vertical limits work the same way, using the heights in place of the widths.
                if (anchorPoints.Y + y > (gridContainer.Height + _canvas.Height) / 2 - 1) // 下侧
                {
                    y = (gridContainer.Height + _canvas.Height) / 2 - anchorPoints.Y - 1;
                }
                if (anchorPoints.Y + y < (_canvas.Height - gridContainer.Height) / 2) // 上侧
                {
                    y = (_canvas.Height - gridContainer.Height) / 2 - anchorPoints.Y;
                }

                // The clamped offset, not the raw delta, is applied everywhere below, so the
                // anchor, the vertex and the control points stay together.
                anchorPoints.X += x;
                anchorPoints.Y += y;
                anchorPoints.Move();  //在调用move方法更新内部的坐标信息

                // The vertex is shifted by the same offset rather than set from the anchor,
                // because the polygon stores local coordinates while the anchor holds canvas
                // coordinates.
                m_currentpolygon.PointCollection[currentAnchorPointIndex] = new Point(m_currentpolygon.PointCollection[currentAnchorPointIndex].X + x, m_currentpolygon.PointCollection[currentAnchorPointIndex].Y + y);
                // Control points are laid out as pairs: vertex i > 0 owns entries 2i-1 and 2i, and
                // vertex 0 owns entry 0 and the last entry. With 4 vertices there are 8 control
                // points: dragging vertex 2 moves entries 3 and 4, and dragging vertex 0 moves
                // entries 0 and 7.
                if (currentAnchorPointIndex == 0)
                {
                    m_currentpolygon.ContrlPointCollection[0] = new Point(m_currentpolygon.ContrlPointCollection[currentAnchorPointIndex].X + x, m_currentpolygon.ContrlPointCollection[currentAnchorPointIndex].Y + y);
                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + x, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + y);
                }
                else
                {
                    // Both control points of the dragged vertex move with it, so its curve shape
                    // is kept rather than stretched.
                    m_currentpolygon.ContrlPointCollection[2 * currentAnchorPointIndex - 1] = new Point(m_currentpolygon.ContrlPointCollection[2 * currentAnchorPointIndex - 1].X + x, m_currentpolygon.ContrlPointCollection[2 * currentAnchorPointIndex - 1].Y + y);
                    m_currentpolygon.ContrlPointCollection[2 * currentAnchorPointIndex] = new Point(m_currentpolygon.ContrlPointCollection[2 * currentAnchorPointIndex].X + x, m_currentpolygon.ContrlPointCollection[2 * currentAnchorPointIndex].Y + y);
                }

                // m_BezierPoint1 and m_BezierPoint2 are single shared handles, not per-anchor
                // ones. They are moved only when the dragged anchor has Bézier enabled, by the
                // same clamped offset.
                if (anchorPoints.IsEnableBezier)  //如果当前的这个点启用了贝塞尔。那么按照移动的距离操作对应操作，把点的坐标更新一下。
                {
                    //确保m_BezierPoint的坐标随着拖动更新
                    m_BezierPoint1.X += x;
                    m_BezierPoint1.Y += y;
                    m_BezierPoint2.X += x;
                    m_BezierPoint2.Y += y;
                    // Each handle line runs from its handle to the anchor's new position, so both
                    // ends are rewritten after the move.
                    m_BezierLine1.X1 = m_BezierPoint1.X;
                    m_BezierLine1.Y1 = m_BezierPoint1.Y;
                    m_BezierLine1.X2 = anchorPoints.X;
                    m_BezierLine1.Y2 = anchorPoints.Y;

                    m_BezierLine2.X1 = m_BezierPoint2.X;
                    m_BezierLine2.Y1 = m_BezierPoint2.Y;
                    m_BezierLine2.X2 = anchorPoints.X;
                    m_BezierLine2.Y2 = anchorPoints.Y;
                    m_BezierPoint1.Move();
                    m_BezierPoint2.Move();
                }

                //拖动完成过后把XY坐标更新保存
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(true);  //进行刷新操作

                // The border is refreshed first and then the polygon, each with the same
                // collections, so the outline and the filled shape show the same geometry.
                m_currentpolygon.Refresh(true);

                // While the blend point is shown, the polygon's tag is sent with the
                // MaskGradationBorder token on every drag step, so the gradation border follows
                // the shape during the drag.
                if (m_BlendPoint.IsVisibility)
                {
                    // The null check only guards the nullable result of ToString; when it is null,
                    // no message is sent.
                    string? key = m_currentpolygon.Tag.ToString();
                    if (key != null)
                    {
                        WeakReferenceMessenger.Default.Send<string, string>(key, MessageToken.MaskGradationBorder);
                    }
                }
            }
        }

        /// <summary>
        /// Ends a vertex drag. The expensive mask update runs once here, not on every DragDelta.
        /// </summary>
        private void Thumb_Polygon_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The drag-completed changes are the total offset of the drag, so a click without
            // movement leaves the mask alone.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                if (m_BlendBorder.Visibility == Visibility.Visible)
                {
                    // The gradation amount is the blend border's width divided by its maximum
                    // width. For example, 150 / 300 sends "0.5", formatted with the current
                    // culture's ToString.
                    double HorChangeRate = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send<string, string>(HorChangeRate.ToString(), MessageToken.MaskGradation);
                }

                // UpdateMask runs after the gradation message and before the selection is reset
                // with an empty string.
                UpdateMask();

                UpdateSeletecdMask("");
            }
        }

        /// <summary>
        /// Marking the event handled stops the mouse-up from bubbling to parent elements while the
        /// pointer is over the border.
        /// </summary>
        private void BezierBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Shows a hand cursor over the border and keeps parent move handlers from changing it.
        /// </summary>
        private void BezierBorder_MouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
            e.Handled = true;
        }
        /// <summary>
        /// 新建点和删除点
        /// </summary>
        private void BezierBorder_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point pos = e.GetPosition(m_currentBezierBorder);  //获取 m_currentBezierBorder 元素内的鼠标位置
            m_CurrentPolygonPoint = pos;  //将获取到的位置保存到成员变量中
            // The menu is opened before the enable check, and the check then changes its items
            // while it is open.
            m_currentBezierBorder.ContextMenu.IsOpen = true;

            // index is the number of anchors on this border's polygon, not a position in the list.
            int index = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder.Tag).ToList().Count;
            foreach (var item in m_currentBezierBorder.ContextMenu.Items)
            {
                if (item is MenuItem menuItem)
                {
                    string? menuStr = menuItem.Header.ToString();
                    if (menuStr != null)
                    {
                        // Items are matched by header text containing the add-point label. Adding
                        // is disabled once the polygon has m_polygonMaxCount anchors: with a
                        // maximum of 8 and 8 anchors, the item is greyed out.
                        if (menuStr.Contains(m_ViewModel.MenuItem_AddPoint))  //添加控制点
                        {
                            if (index >= m_polygonMaxCount)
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
                        // A null header or a non-MenuItem entry is logged and skipped, and the
                        // loop goes on with the next item.
                        DebugInfo.Error("menuStr is null");
                    }
                }
                else
                {
                    DebugInfo.Error("menuItem is null");
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Inserts a new vertex where the user clicks on the border, but only with the Add tool.
        /// The click is marked handled in every case.
        /// </summary>
        private void BezierBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //再控件上添加新的控制点
            if (toolBar.SelectTools == SelectTools.Add)
            {
                Point pos = e.GetPosition(m_currentBezierBorder);

                var p = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder.Tag).ToList();
                // GetPointAndIndex returns the index of the hit segment's start vertex and the hit
                // point in the border's local coordinates. An index of -1 means the click hit no
                // segment.
                var pp = m_currentBezierBorder.GetPointAndIndex(pos);
                int index = pp.Item1;
                if (index == -1)
                {
                    return;
                }
                // index counts within this polygon's anchors, while currentAnchorPointIndex below
                // is the same anchor's position in the full m_anchorPoints list.
                m_currentAnchorPoint = p[index];

                //多个PolygonAnchortPoint 在一个容器中。我们查找当前的AnchorPoint（比如size8*8这种小圆圈）然后获取到当前点的index返回给index
                //现在需要把当前的添加点加到对应的point中
                int currentAnchorPointIndex = m_anchorPoints.IndexOf(m_currentAnchorPoint);

                //获取要添加PolygonArchorPoint的Point对应的Polygon
                m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

                // The polygon's canvas offset converts the local hit point into canvas coordinates
                // for the new anchor.
                double Left = Canvas.GetLeft(m_currentpolygon);
                double Top = Canvas.GetTop(m_currentpolygon);

                //我这里需要更新一下子画面的左偏移，因为我拖动的时候也要水平和垂直的运动
                foreach (AnchorPoint ap in m_anchorPoints)
                {
                    // Every anchor refreshes its location before the insert, not just the anchors
                    // of this polygon.
                    ap.UpdateLocation();
                }


                // Insertion stops once the polygon already has m_polygonMaxCount vertices. This
                // check runs after the location refresh.
                if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
                {
                    return;
                }

                string? key = m_currentpolygon.Tag.ToString();
                if (key == null)
                {
                    return;
                }
                //只要不是第一个点和最后一个点，就可以再中心添加一个点，但是第一个点在添加的时候如果这样操作，则会出现删除问题。因为删除的是第一个点，然后绘制的时候是从第一个点开始绘制的，又绘制闭合路径。
                if (index >= 0 && index < p.Count - 1)
                {
                    //获取在Polygon中对应Anchor的Point的序列
                    int pointIndex = index;

                    Point ptempPoint = pp.Item2;  //获取当前鼠标点在当前贝塞尔空间的坐标
                                                  //实例创建一个AnchorPoint对象作为新添加的控制点
                    AnchorPoint newAnchorPoint = new AnchorPoint(ptempPoint.X + Left, ptempPoint.Y + Top, AnchorPointType.None, key, m_currentAnchorPoint.Zindex);//多创建点的方式

                    // The new thumb gets the same menu and the same drag and click handlers as
                    // existing anchors, so it can be dragged, deleted and given Bézier handles at
                    // once.
                    Thumb m_thumb = newAnchorPoint.Draw();  //进行绘制
                    AddContentMenu(m_thumb);  //为每一个点添加右键操作：增加、删除、启用来提供细节的操作
                    m_thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;  //在Thumb_MouseLeftButtonDown中处理删除逻辑

                    m_thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    m_thumb.DragDelta += Thumb_Polygon_DragDelta;
                    m_thumb.DragStarted += Thumb_DragStarted;
                    m_thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                    m_Canvas.Children.Add(m_thumb);
                    ResetThumb(m_thumb);

                    //向canvas中添加对应的点，确定添加点的位置
                    m_anchorPoints.Insert(currentAnchorPointIndex + 1, newAnchorPoint);

                    //向多边形中添加对应的点
                    //可以看到这里没有低啊用Move方法和调用流程图中的，因为我重写了接口来实现一次性在一个方法中完成移动刷新
                    m_currentpolygon.PointCollection.Insert(pointIndex + 1, ptempPoint);
                    // The new vertex takes index pointIndex + 1, and both new control points start
                    // on the vertex itself. For example, with 4 vertices and a click on segment 1,
                    // the vertex goes to 2 and the control points go to entries 3 and 4; the old
                    // entries 3 and 4 shift to 5 and 6, which are vertex 3's slots.
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (pointIndex + 1) - 1, ptempPoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (pointIndex + 1), ptempPoint);
                }
                else if (index == p.Count - 1)  //如果是最后一个点
                {
                    //计算权重添加一个点，或者规定第一个点和最后一个点可以添加，但是这样会出现问题，在绘制的时候会出现短接（就是最后一个点可能会画线到第一个点那边）
                    //获取在Polygon中对应Anchor的Point的序列
                    int pointIndex = index;

                    // Clicking on the last vertex's segment appends the vertex, so the closing
                    // segment back to vertex 0 is split.
                    Point ptempPoint = pp.Item2;//我需要的是当前鼠标所在空间（也就是多变型画布）的坐标,要把鼠标坐标进行转换
                    //实例创建一个AnchorPoint对象作为新添加的控制点
                    AnchorPoint newAnchorPoint = new AnchorPoint(ptempPoint.X + Left, ptempPoint.Y + Top, AnchorPointType.None, key, m_currentAnchorPoint.Zindex);//多创建点的方式

                    Thumb m_thumb = newAnchorPoint.Draw();  //进行绘制
                    AddContentMenu(m_thumb);
                    m_thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;

                    m_thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    m_thumb.DragDelta += Thumb_Polygon_DragDelta;
                    m_thumb.DragStarted += Thumb_DragStarted;
                    m_thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                    m_Canvas.Children.Add(m_thumb);
                    ResetThumb(m_thumb);

                    //向canvas中添加对应的点，确定添加点的位置
                    m_anchorPoints.Insert(currentAnchorPointIndex + 1, newAnchorPoint);

                    //向多边形中添加对应的点
                    //可以看到这里没有低啊用Move方法和调用流程图中的，因为我重写了接口来实现一次性在一个方法中完成移动刷新
                    m_currentpolygon.PointCollection.Add(ptempPoint);
                    // For the last segment the pair is inserted just before vertex 0's closing
                    // entry. With 4 vertices, entries 7 and 8 become the new vertex 4's pair, and
                    // the old entry 7 moves to 9, the new last entry.
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (pointIndex + 1) - 1, ptempPoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (pointIndex + 1), ptempPoint);
                }

                //拖动完成过后把XY坐标更新保存
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(true);  //进行刷新操作

                // The refresh runs after either insert branch, so the border and the polygon share
                // the updated collections.
                m_currentpolygon.Refresh(true);
            }

            e.Handled = true;
        }


        //边框拖动与选择的入口（边框拖动和点击两种事件，选择的时候拖动下发的命令为Selected，而拖动的时候下发命令为Drag）
        //视图与VM建立连接，对从MVVM框架下发的MessageToken任务下创建一个回调函数，当VM下达这个命令的时候执行回掉
        //边框拖动
        private void BlendThumb_DragDelta(object sender, DragDeltaEventArgs e)   //第二个参数e是一个包含拖动事件信息的对象，即拖动变化XY大小
        {
            // Dragging right shrinks the blend border by twice the delta, one delta on each side,
            // and the height shrinks in the max aspect ratio. With a maximum of 400×300, width 400
            // and a delta of 10, the new size is 380 wide and 285 high.
            double width = m_BlendBorder.Width - 2 * e.HorizontalChange;
            double height = m_BlendBorder.Height - 2 * e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth;

            // A size outside 2 to the maximum in either direction rejects the whole step, so the
            // border and the thumb stay where they were.
            if (width <= m_BlendMaxWidth && height <= m_BlendMaxHeight && width >= 2 && height >= 2)
            {
                // The thumb moves by the same delta horizontally and by the scaled delta
                // vertically, keeping it at the border's top-left corner. In the example above it
                // moves by 10 and 7.5.
                m_BlendPoint.X += e.HorizontalChange;
                m_BlendPoint.Y += e.HorizontalChange * m_BlendMaxHeight / m_BlendMaxWidth;
                m_BlendPoint.Move();
                m_BlendBorder.Width = width;
                m_BlendBorder.Height = height;
                // The border's top-left is set from the thumb, so the border stays centred while
                // it shrinks or grows.
                Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
                Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            }
        }

        /// <summary>
        /// Unlike the vertex drag, this sends the gradation ratio on every blend drag end, even
        /// when the thumb did not move.
        /// </summary>
        private void BlendThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            double HorChangeRate = m_BlendBorder.Width / m_BlendMaxWidth;
            WeakReferenceMessenger.Default.Send<string, string>(HorChangeRate.ToString(), MessageToken.MaskGradation);
        }

        /// <summary>
        /// 为Polygon添加右键菜单
        /// </summary>
        /// <param name="polygon"></param>
        private void AddContentMenu(CubicBezierPolygon polygon)
        {
            // The menu has four items, and Polygon_ContextMenu_Opened relabels them by position,
            // so their order must stay add, delete, enable, disable.
            polygon.ContextMenu = new System.Windows.Controls.ContextMenu();
            MenuItem add = new MenuItem();
            add.Header = m_ViewModel.MenuItem_AddPoint; //"添加控制点";
            add.Click += AddItem_Click;
            polygon.ContextMenu.Items.Add(add);
            MenuItem remove = new MenuItem();
            remove.Header = m_ViewModel.MenuItem_DeletePoint; //"删除控制点";
            // Only the add item gets a click handler; the delete and Bézier items are added
            // disabled and without handlers.
            remove.IsEnabled = false;
            polygon.ContextMenu.Items.Add(remove);
            MenuItem enable = new MenuItem();
            enable.Header = m_ViewModel.MenuItem_Enable;//"启用贝塞尔";
            enable.IsEnabled = false;
            polygon.ContextMenu.Items.Add(enable);
            MenuItem diable = new MenuItem();
            diable.Header = m_ViewModel.MenuItem_Disable;//"禁用贝塞尔";
            diable.IsEnabled = false;
            polygon.ContextMenu.Items.Add(diable);

            // Relabelling and placement happen each time the menu opens, so the labels follow the
            // current language.
            polygon.ContextMenu.Opened += Polygon_ContextMenu_Opened;
        }

        /// <summary>
        /// 右键菜单Open时的回调函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Polygon_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // 获得当前菜单
            var contextMenu = sender as System.Windows.Controls.ContextMenu;
            if (contextMenu != null)
            {
                // The items are cast by position; a menu with fewer than four items or a
                // non-MenuItem entry at those slots would throw here.
                var items = contextMenu.Items;

                // 获得当前菜单的语言字符串
                string? str_AddPoint = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                // The header texts are looked up by language keys each time, replacing the
                // view-model labels set when the menu was built.
                string? str_DeletePoint = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                string? str_Enable = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                string? str_Disable = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");

                // 设置当前菜单的字符串
                ((MenuItem)items[0]).Header = str_AddPoint;
                ((MenuItem)items[1]).Header = str_DeletePoint;
                ((MenuItem)items[2]).Header = str_Enable;
                ((MenuItem)items[3]).Header = str_Disable;

                // 当前的鼠标位置
                Point mousePosition = Mouse.GetPosition(grid);

                // 计算上下文菜单的位置（宽度和高度）
                contextMenu.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // Measuring with infinite space gives the menu's natural size before it is placed.
                double contextMenuWidth = contextMenu.DesiredSize.Width;
                double contextMenuHeight = contextMenu.DesiredSize.Height;

                // 上下文菜单的左侧和顶部坐标
                double contextMenuLeft = mousePosition.X;
                double contextMenuTop = mousePosition.Y;

                // 矫正上下文菜单的左侧和顶部坐标
                if (contextMenuLeft + contextMenuWidth > grid.ActualWidth)
                {
                    // The menu is pulled back so it fits inside grid. With a grid width of 800, a
                    // menu width of 150 and the mouse at x = 700, the left edge becomes 650.
                    contextMenuLeft = grid.ActualWidth - contextMenuWidth;
                }
                // When the menu is wider or taller than grid, the clamp to 0 pins it to the left
                // or top edge.
                contextMenuLeft = Math.Max(0, contextMenuLeft);

                if (contextMenuTop + contextMenuHeight > grid.ActualHeight)
                {
                    contextMenuTop = grid.ActualHeight - contextMenuHeight;
                }
                contextMenuTop = Math.Max(0, contextMenuTop);

                // Relative placement to grid makes the offsets computed above act as coordinates
                // within grid.
                contextMenu.PlacementTarget = grid;
                contextMenu.Placement = PlacementMode.Relative;
                contextMenu.HorizontalOffset = contextMenuLeft;
                contextMenu.VerticalOffset = contextMenuTop;
            }
        }

        /// <summary>
        /// 为Polygon添加右键菜单“点击添加控制点”调用的回调函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            // This is the context-menu version of the left-click insert. It skips the tool check
            // and uses the position saved in BezierBorder_MouseRightButtonDown, so that handler
            // must have run first for this border.
            var p = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder.Tag).ToList();
            var pp = m_currentBezierBorder.GetPointAndIndex(m_CurrentPolygonPoint);
            int index = pp.Item1;
            if (index == -1)
            {
                return;
            }
            // p[index] is the segment's start anchor within this polygon; the global list index is
            // taken from it below.
            m_currentAnchorPoint = p[index];

            //多个PolygonAnchortPoint 在一个容器中。我们查找当前的AnchorPoint（比如size8*8这种小圆圈）然后获取到当前点的index返回给index
            //现在需要把当前的添加点加到对应的point中
            int currentAnchorPointIndex = m_anchorPoints.IndexOf(m_currentAnchorPoint);

            //获取要添加PolygonArchorPoint的Point对应的Polygon
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

            double Left = Canvas.GetLeft(m_currentpolygon);
            double Top = Canvas.GetTop(m_currentpolygon);

            //我这里需要更新一下子画面的左偏移，因为我拖动的时候也要水平和垂直的运动
            foreach (AnchorPoint ap in m_anchorPoints)
            {
                ap.UpdateLocation();
            }


            // The menu item is already disabled at the limit in BezierBorder_MouseRightButtonDown,
            // and this check also guards a click made after that.
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
            {
                return;
            }

            string? key = m_currentpolygon.Tag.ToString();
            if (key == null)
            {
                return;
            }
            //只要不是第一个点和最后一个点，就可以再中心添加一个点，但是第一个点在添加的时候如果这样操作，则会出现删除问题。因为删除的是第一个点，然后绘制的时候是从第一个点开始绘制的，又绘制闭合路径。
            if (index >= 0 && index < p.Count - 1)//这里index是从鼠标右键的时候记录下来的，根据index进行插入
            {
                //获取在Polygon中对应Anchor的Point的序列
                int pointIndex = index;

                Point ptempPoint = pp.Item2;  //获取当前鼠标点在当前贝塞尔空间的坐标
                //实例创建一个AnchorPoint对象作为新添加的控制点
                AnchorPoint newAnchorPoint = new AnchorPoint(ptempPoint.X + Left, ptempPoint.Y + Top, AnchorPointType.None, key, m_currentAnchorPoint.Zindex);//多创建点的方式

                Thumb m_thumb = newAnchorPoint.Draw();  //进行绘制
                AddContentMenu(m_thumb);  //为每一个点添加右键操作：增加、删除、启用来提供细节的操作
                m_thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;  //在Thumb_MouseLeftButtonDown中处理删除逻辑

                m_thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                m_thumb.DragDelta += Thumb_Polygon_DragDelta;
                m_thumb.DragStarted += Thumb_DragStarted;
                m_thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                m_Canvas.Children.Add(m_thumb);
                ResetThumb(m_thumb);

                //向canvas中添加对应的点，确定添加点的位置
                m_anchorPoints.Insert(currentAnchorPointIndex + 1, newAnchorPoint);

                //向多边形中添加对应的点
                //可以看到这里没有低啊用Move方法和调用流程图中的，因为我重写了接口来实现一次性在一个方法中完成移动刷新
                m_currentpolygon.PointCollection.Insert(pointIndex + 1, ptempPoint);
                // As in the left-click path, the new vertex gets index + 1 and its two control
                // points start on the vertex, at entries 2(index+1)-1 and 2(index+1).
                m_currentpolygon.ContrlPointCollection.Insert(2 * (pointIndex + 1) - 1, ptempPoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (pointIndex + 1), ptempPoint);
            }
            else if (index == p.Count - 1)//这里index是从鼠标右键的时候记录下来的，根据index进行插入
            {
                //计算权重添加一个点，或者规定第一个点和最后一个点可以添加，但是这样会出现问题，在绘制的时候会出现短接（就是最后一个点可能会画线到第一个点那边）
                //获取在Polygon中对应Anchor的Point的序列
                int pointIndex = index;

                Point ptempPoint = pp.Item2;//我需要的是当前鼠标所在空间（也就是多变型画布）的坐标,要把鼠标坐标进行转换
                                            //实例创建一个AnchorPoint对象作为新添加的控制点
                AnchorPoint newAnchorPoint = new AnchorPoint(ptempPoint.X + Left, ptempPoint.Y + Top, AnchorPointType.None, key, m_currentAnchorPoint.Zindex);//多创建点的方式

                Thumb m_thumb = newAnchorPoint.Draw();  //进行绘制
                AddContentMenu(m_thumb);
                m_thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;

                m_thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                m_thumb.DragDelta += Thumb_Polygon_DragDelta;
                m_thumb.DragStarted += Thumb_DragStarted;
                m_thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                m_Canvas.Children.Add(m_thumb);
                ResetThumb(m_thumb);

                //向canvas中添加对应的点，确定添加点的位置
                m_anchorPoints.Insert(currentAnchorPointIndex + 1, newAnchorPoint);

                //向多边形中添加对应的点
                //可以看到这里没有低啊用Move方法和调用流程图中的，因为我重写了接口来实现一次性在一个方法中完成移动刷新
                m_currentpolygon.PointCollection.Add(ptempPoint);
                // For the last segment the vertex is appended, and its pair goes just before
                // vertex 0's closing control-point entry.
                m_currentpolygon.ContrlPointCollection.Insert(2 * (pointIndex + 1) - 1, ptempPoint);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (pointIndex + 1), ptempPoint);
            }

            //拖动完成过后把XY坐标更新保存
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);  //进行刷新操作

            m_currentpolygon.Refresh(true);
        }

        /// <summary>
        /// 与Polygon配对的anchorPoint添加的ContextMenu菜单
        /// </summary>
        /// <param name="thumb"></param>
        private void AddContentMenu(Thumb m_thumb)
        {
            //增加关于Thumb的右键菜单，增、删、禁用与启用
            m_thumb.ContextMenu = new ContextMenu();
            // Unlike the polygon menu, this thumb menu also opens through a right-button handler
            // on the thumb, and every item has a click handler.
            m_thumb.ContextMenu.Opened += ContextMenu_Opened;
            m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;

            MenuItem add = new MenuItem();
            add.Header = m_ViewModel.MenuItem_AddPoint;//"添加控制点";
            add.Click += Thumb_Add_Click;
            m_thumb.ContextMenu.Items.Add(add);

            MenuItem remove = new MenuItem();
            remove.Header = m_ViewModel.MenuItem_DeletePoint;//"删除控制点";
            remove.Click += Thumb_Remove_Click;
            m_thumb.ContextMenu.Items.Add(remove);

            MenuItem enbaleBezier = new MenuItem();
            enbaleBezier.Header = m_ViewModel.MenuItem_Enable;//"启用贝塞尔";
            enbaleBezier.Click += Thumb_EnbaleBezier_Click;
            m_thumb.ContextMenu.Items.Add(enbaleBezier);

            MenuItem disableBezier = new MenuItem();
            disableBezier.Header = m_ViewModel.MenuItem_Disable;//"禁用贝塞尔";
            disableBezier.Click += Thumb_DisableBezier_Click;
            // Only the disable item starts disabled, so a new anchor starts with Bézier off.
            disableBezier.IsEnabled = false;
            m_thumb.ContextMenu.Items.Add(disableBezier);
        }

        /// <summary>
        /// 切换贝塞尔曲线的开关
        /// </summary>
        /// <param name="isVisible"></param>
        private void SetBezierLineVisibility(bool isVisible)
        {
            // Handles and their lines are shown or hidden together. Collapsed takes the lines out
            // of layout and hit testing as well as out of view.
            if (isVisible == true)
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
    }
}
