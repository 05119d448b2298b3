/*
 * Handles the right-click menu on anchor points and the two Bezier handle thumbs for masking
 * polygons drawn on a canvas. Each anchor belongs to a CubicBezierPolygon found in m_uiDictionary
 * by its Tag. Its position among the anchors with that Tag in m_anchorPoints is also its index in
 * the polygon's PointCollection. Each point owns two slots in ContrlPointCollection: 2*index, and
 * 2*index-1, which wraps to the last slot for index 0. Adding, removing and toggling Bezier change
 * both collections together, copy them to m_currentBezierBorder and redraw both shapes. After an
 * edit, mask feedback goes out through the messenger when the blend point is visible, and
 * otherwise through UpdateMask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;

using Wpf.Ui.Controls;
using CommonEnum = LorviZa.Common.CommonEnum;

using MenuItem = System.Windows.Controls.MenuItem;
using ContextMenu = System.Windows.Controls.ContextMenu;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjustPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectorMaskingAdjustPanel : UiPage
    {
        #region 右键菜单Invoke（添加锚点）
        /// <summary>
        /// ContextMenu的Open事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Every menu action here depends on m_currentAnchorPoint, so when none is set the menu
            // is left unchanged and only an error is logged.
            if (m_currentAnchorPoint == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("m_currentAnchorPoint is null")), null);
                return;
            }
            // If the sender is not a ContextMenu, the as-cast yields null and no item is updated.
            ContextMenu menu = sender as ContextMenu;
            if (menu != null)
            {
                //when open menu we need to updat the item header and enable
                ((MenuItem)menu.Items[0]).Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                ((MenuItem)menu.Items[1]).Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                ((MenuItem)menu.Items[2]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                ((MenuItem)menu.Items[3]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");

                // Headers are reloaded from the language table on each opening. The enable and
                // disable entries are then found by whether their header contains the view model's
                // MenuItem_Enable or MenuItem_Disable text. On a Bezier anchor only the disable
                // entry stays clickable, and on a plain anchor only the enable entry; all other
                // items keep their IsEnabled state.
                if (m_currentAnchorPoint.IsEnableBezier)
                {
                    foreach (var item in menu.Items)
                    {
                        if (item is MenuItem menuItem)
                        {
                            // An empty header skips matching for that item.
                            var header = menuItem.Header.ToString();
                            if (!string.IsNullOrEmpty(header))
                            {
                                // The Enable text is tested first, so a header that contains both
                                // texts is treated as the enable entry.
                                if (header.Contains(m_ViewModel.MenuItem_Enable))
                                {
                                    menuItem.IsEnabled = false;
                                }
                                else if (header.Contains(m_ViewModel.MenuItem_Disable))
                                {
                                    menuItem.IsEnabled = true;
                                }
                            }
                            
                        }
                        else
                        {
                            // Menu entries that are not a MenuItem are logged and otherwise
                            // skipped.
                            LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null")), null);
                        }

                    }
                }
                else
                {
                    // Mirrors the branch above with the enabled states swapped.
                    foreach (var item in menu.Items)
                    {
                        if (item is MenuItem menuItem)
                        {
                            var header = menuItem.Header.ToString();
                            if (!string.IsNullOrEmpty(header))
                            {
                                if (header.Contains(m_ViewModel.MenuItem_Enable))
                                {
                                    menuItem.IsEnabled = true;
                                }
                                else if (header.Contains(m_ViewModel.MenuItem_Disable))
                                {
                                    menuItem.IsEnabled = false;
                                }
                            }

                        }
                        else
                        {
                            LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null")), null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 移除点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Thumb_Remove_Click(object sender, RoutedEventArgs e)
        {
            // This handler uses m_currentpolygon as already set and does not look it up from
            // m_uiDictionary, unlike the add and Bezier handlers.
            if (this.m_currentpolygon == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null")), null);
                return;
            }

            if (m_currentAnchorPoint != null)
            {
                //index of current anchor point
                int index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);

                // The index above is counted only among anchors sharing the current Tag, so it
                // matches the point's slot in that polygon's PointCollection. Removal is refused
                // once the polygon holds m_polygonMinCount points or fewer.
                if (m_currentpolygon.PointCollection.Count <= m_polygonMinCount) return;
                // Clears the selection when it points at the thumb being removed, so later
                // handlers do not act on a thumb that is no longer on the canvas.
                if (m_currentSeletedUIelement == m_currentAnchorPoint.Thumb) m_currentSeletedUIelement = null;
                m_Canvas.Children.Remove(this.m_currentAnchorPoint.Thumb); // remove it from canvas
                m_anchorPoints.Remove(m_currentAnchorPoint); //remove it from list  
                m_currentpolygon.PointCollection.RemoveAt(index); //update the polygon pointcollection
                // Slot 2*index is removed first so that 2*index-1 still names the same entry on
                // the next step.
                m_currentpolygon.ContrlPointCollection.RemoveAt(2 * index); //update the polygon controlpointcollection

                // Removal of the first anchor point
                if (index == 0)
                {
                    // Worked case with three points, where each point i owns a_i at 2i and b_i at
                    // 2i-1, and b0 sits at the end: [a0,b1,a1,b2,a2,b0]. Removing index 0 gives
                    // [b1,a1,b2,a2,b0], then [b1,a1,b2,a2], then the Move gives [a1,b2,a2,b1]. The
                    // new first point therefore owns slot 0 and the last slot again.
                    m_currentpolygon.ContrlPointCollection.RemoveAt(m_currentpolygon.ContrlPointCollection.Count - 1);
                    m_currentpolygon.ContrlPointCollection.Move(0, m_currentpolygon.ContrlPointCollection.Count - 1);
                }
                else
                {
                    // With index 1 in the same list, removing slot 2 and then slot 1 leaves
                    // [a0,b2,a2,b0].
                    m_currentpolygon.ContrlPointCollection.RemoveAt(2 * index - 1); //update the polygon controlpointcollection
                }

                //update the boder
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                // The border shape gets the polygon's updated collections so both outlines draw
                // from the same points.
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;

                //进行BezierLine相应的更新
                this.SetBezierLineVisibility(false);

                //refresh the display
                m_currentpolygon.Refresh(true);
                // The Bezier handle lines are hidden first because they may be attached to the
                // point just removed; then both shapes are redrawn.
                m_currentBezierBorder.Refresh(true);

                //确保 blend mask的实时反馈
                if (m_BlendPoint.IsVisibility)
                {
                    // With the blend point visible, the polygon's Tag string is sent on
                    // MaskGradationBorder. Then m_BlendBorder.Width divided by m_BlendMaxWidth is
                    // sent as text on MaskGradation, for example a width of 30 against a max of
                    // 120 sends "0.25".
                    String border = m_currentpolygon.Tag.ToString();
                    if (border != null)
                        WeakReferenceMessenger.Default.Send(border, MessageToken.MaskGradationBorder);
                    //更新Blend
                    var BlendValue = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send(BlendValue.ToString(), MessageToken.MaskGradation);
                }
                else
                {
                    // Without the blend point, the mask is rebuilt as a bitmap and this polygon is
                    // marked as the selected mask by its Tag.
                    this.UpdateMask(CommonEnum.MaskingUploadType.Bitmap);

                    this.UpdateSeletecdMask(this.m_currentpolygon.Tag.ToString());
                }
               
                m_isSendMarker = true;
            }
        }

        void Thumb_Add_Click(object sender, RoutedEventArgs e)
        {
            if (m_currentAnchorPoint == null) return;

            //记录索引
            int refindex = this.m_anchorPoints.IndexOf(this.m_currentAnchorPoint);
            //get current anchor point in the m_anchorPoints list
            List<AnchorPoint> anchorList = this.m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            //get the index
            int index = anchorList.IndexOf(m_currentAnchorPoint); //current anchor point and index

            // get the selected polygon 防止被覆盖掉
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

            //refresh the anchor point
            foreach (AnchorPoint cap in this.m_anchorPoints)
            {
                // Two indices are kept above. refindex is the position in the whole m_anchorPoints
                // list and is used for the insert. index is the position among anchors with the
                // same Tag and is used for the polygon's collections. The polygon is reloaded by
                // Tag so the edit lands on the anchor's own polygon. Every anchor's location is
                // refreshed before the count check, so this runs even when the add is refused.
                cap.UpdateLocation();
            }

            //Add要在TO MAX之前
            if (this.m_currentpolygon.PointCollection.Count >= this.m_polygonMaxCount) return;

            //获取当前的四角形还是背光蒙板
            String tag = m_currentpolygon.Tag.ToString();
            // The add stops when the polygon already holds m_polygonMaxCount points or more, or
            // when the Tag string is null.
            if (tag == null) return;

            //如果不是最后一个point
            if (index >= 0 && index < anchorList.Count - 1)
            {
                //get the anchor point 
                AnchorPoint selectPoint = anchorList[index];

                //add anchorpoint
                AnchorPoint addPoint = new AnchorPoint(selectPoint.X, selectPoint.Y, AnchorPointType.None,
                        tag, m_currentAnchorPoint.Zindex);

                //Draw thumb with a right click event
                Thumb thumb = addPoint.Draw();
                //进行菜单关联
                AddContentMenu(thumb);

                // add mouse events
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                // The new thumb gets the same handler set as other polygon anchors, so it can be
                // selected, dragged and given this menu.
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;

                //add thumb
                this.m_Canvas.Children.Add(thumb);
                // ResetThumb is called after the thumb is placed on the canvas, in the same order
                // used for the Bezier handles.
                this.ResetThumb(thumb);

                // Inserting right after refindex puts the new anchor directly behind the current
                // one. Filtering by Tag keeps order, so it then appears at index+1, matching its
                // slot in PointCollection.
                this.m_anchorPoints.Insert(refindex + 1, addPoint);//将三个点位置记录在数组中

                //update polygon
                Point point = new Point(m_currentpolygon.PointCollection[index].X, m_currentpolygon.PointCollection[index].Y);
                // The new point starts as a copy of the current point, and its anchor is created
                // at the selected anchor's position, so the outline is unchanged until the new
                // point is dragged.
                m_currentpolygon.PointCollection.Insert(index + 1, point);
                // Two control slots equal to the point are inserted at 2*index+1 and 2*index+2.
                // With [a0,b1,a1,b2,a2,b0] and index 0 the result is [a0,n,n,b1,a1,b2,a2,b0]. The
                // new point 1 owns slots 1 and 2, and the old point 1 moves to slots 3 and 4.
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, point);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), point);
            }
            else if (index == anchorList.Count - 1)
            {
                //由于设计ugc和udp 起始点相同,所以最后一个和第一个相同，添加点需要放在第一次，同时去处理controlpointcollection index = 0时

                //get the anchor point 
                AnchorPoint selectPoint = anchorList[index];

                //add anchorpoint
                AnchorPoint addPoint = new AnchorPoint(selectPoint.X, selectPoint.Y, AnchorPointType.None,
                    tag, m_currentAnchorPoint.Zindex);

                //Draw thumb with a right click event
                Thumb thumb = addPoint.Draw();
                //进行菜单关联
                AddContentMenu(thumb);

                // add mouse events
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                // Same handler wiring as the middle-point branch.
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;

                //add thumb
                this.m_Canvas.Children.Add(thumb);
                this.ResetThumb(thumb);

                //此处存储最后一个anchorpoint而不是第一个
                this.m_anchorPoints.Insert(refindex + 1, addPoint); //将三个点位置记录在数组中

                //update polygon
                var left = Canvas.GetLeft(m_currentpolygon);
                var top = Canvas.GetTop(m_currentpolygon);

                //由于设计ugc和udp 起始点相同,所以最后一个和第一个相同，添加点需要放在第一次
                Point point = new Point(addPoint.X - left, addPoint.Y - top);
                // For the last point, the new position is converted from canvas coordinates into
                // the polygon's own space by subtracting its Canvas left and top, then appended at
                // the end.
                m_currentpolygon.PointCollection.Add(point);//新增一个点

                //在contrlPointCollection的起始点的前面和后面各加一个控制点
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, point); //加两个
                // For the last index n-1 of n points, the inserts go at 2n-1 and 2n, between the
                // last point's slot and the wrapped slot of the first point, which stays at the
                // end. For n=3 this gives [a0,b1,a1,b2,a2,n,n,b0].
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), point); //加两个
            }

            //update the boder
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            // As in removal, the border takes the updated collections before both shapes are
            // redrawn.
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;

            //refresh the display
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);

            this.m_isSendMarker = true;
        }

        /// <summary>
        /// 贝塞尔开启事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Thumb_EnbaleBezier_Click(object sender, RoutedEventArgs e)
        {
            // Without a current anchor there is nothing to attach the handles to.
            if (m_currentAnchorPoint == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("m_currentAnchorPoint is null")), null);
                return;
            }
            // This flag decides which entry ContextMenu_Opened enables the next time the menu
            // opens.
            m_currentAnchorPoint.IsEnableBezier = true;
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            int index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint); //获取当前的位置

            // left and top are the polygon's offset on the canvas. Handles and lines use canvas
            // coordinates while control points are polygon-local, so this offset converts between
            // the two.
            var left = Canvas.GetLeft(m_currentpolygon);
            var top = Canvas.GetTop(m_currentpolygon);

            // adjust the Panel ZindeEx
            Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1); //让Line比AnchorPoint低
            // Both lines are placed one z-level above the current anchor.
            Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);

            //update the m_bezierPoint1 and m_bezierPoint2
            List<Point> beizerPointList = m_currentpolygon.GetNearestBezierPoints(m_currentpolygon.PointCollection[index]);
            // The first entry from GetNearestBezierPoints becomes handle 1 and the last becomes
            // handle 2, each shifted by the polygon offset. On an empty list, FirstOrDefault and
            // LastOrDefault give a default Point (0,0), which puts the handles at the polygon's
            // origin.
            m_BezierPoint1.X = beizerPointList.FirstOrDefault().X + left;
            m_BezierPoint1.Y = beizerPointList.FirstOrDefault().Y + top;
            m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
            // Both handles carry the anchor's Key as Tag; BezierThumb_DragDelta uses it to find
            // this anchor again.
            m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
            m_BezierPoint2.X = beizerPointList.LastOrDefault().X + left;
            m_BezierPoint2.Y = beizerPointList.LastOrDefault().Y + top;
            m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
            m_BezierPoint2.Tag = m_currentAnchorPoint.Key;

            // The same two points, unshifted, go into the anchor's control slots: the first into
            // 2*index, and the last into 2*index-1, or into the last slot for index 0.
            m_currentpolygon.ContrlPointCollection[2 * index] = beizerPointList.FirstOrDefault();
            if (index == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = beizerPointList.LastOrDefault();
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * index - 1] = beizerPointList.LastOrDefault();
            }


            //auto update the BezierLine1/2
            m_BezierLine1.X1 = m_BezierPoint1.X;
            // Each line runs from its handle to the anchor. Dragging later moves only the handle
            // end, X1 and Y1.
            m_BezierLine1.Y1 = m_BezierPoint1.Y;
            m_BezierLine1.X2 = m_currentAnchorPoint.X;
            m_BezierLine1.Y2 = m_currentAnchorPoint.Y;

            m_BezierLine2.X1 = m_BezierPoint2.X;
            m_BezierLine2.Y1 = m_BezierPoint2.Y;
            m_BezierLine2.X2 = m_currentAnchorPoint.X;
            m_BezierLine2.Y2 = m_currentAnchorPoint.Y;

            //让私有的thumb不出现(转过去是由metro的thumb控制的)
            m_BezierPoint1.IsSelected = false;
            m_BezierPoint2.IsSelected = false;
            // The handles are deselected and then moved to their new coordinates.
            m_BezierPoint1.Move();
            m_BezierPoint2.Move();
            //ResetThumb如果不加，会出现第一次进入Thumb_Polygon_MouseLeftButtonDown 会出现闪烁问题
            ResetThumb(m_BezierPoint1.Thumb);
            ResetThumb(m_BezierPoint2.Thumb);
            // Shows the handle lines only after the handles are in place.
            SetBezierLineVisibility(true);
        }

        /// <summary>
        /// 贝塞尔Thumb左键按下的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any thumb other than handle 1's is treated as handle 2.
            Thumb thumb = (Thumb)sender;
            foreach (var anchorPoint in m_anchorPoints)
            {
                // Every anchor is deselected so that only the pressed handle shows as selected.
                anchorPoint.IsSelected = false;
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
            // Records the handle as the current selection, which the removal handler also checks.
            m_currentSeletedUIelement = thumb;
        }

        /// <summary>
        /// 贝塞尔thumb鼠标效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
        }

        /// <summary>
        ///贝塞尔thumb松开事件设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BezierThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // A release with no movement skips all updates, so a plain click does not rebuild the
            // mask.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                m_BezierPoint1.UpdateLocation();
                m_BezierPoint2.UpdateLocation();

                //确保 blend mask的实时反馈
                if (m_BlendPoint.IsVisibility)
                {
                    //更新Blend
                    var BlendValue = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send(BlendValue.ToString(), MessageToken.MaskGradation);
                }

                // Unlike removal, the bitmap mask is rebuilt even when the blend point is visible,
                // and the selected mask is cleared with an empty Tag.
                this.UpdateMask(CommonEnum.MaskingUploadType.Bitmap);

                this.UpdateSeletecdMask("");
            }
        }

        /// <summary>
        /// 贝塞尔的拖动事件
        /// </summary>
        private void BezierThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            // Both handles share the anchor's Key as Tag, so m_BezierPoint1.Tag finds the anchor
            // for either handle. The anchor, polygon and index are looked up again on every delta.
            m_currentAnchorPoint = m_anchorPoints.Where(p => p.Key == m_BezierPoint1.Tag).FirstOrDefault();
            if (m_currentAnchorPoint == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("m_currentAnchorPoint is null")), null);
                return;
            }
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            int index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint); //获取当前的位置
            // Deltas are cut to whole pixels toward zero, for example 3.8 becomes 3 and -2.6
            // becomes -2.
            int xGap = (int)e.HorizontalChange;
            int yGap = (int)e.VerticalChange;
            double dx = xGap;
            double dy = yGap;

            double offsetX = dx;
            // The handle is kept in a band the size of gridContainer centred on _canvas. X stays
            // within [(canvas.Width - grid.Width)/2, (canvas.Width + grid.Width)/2], and Y within
            // the same band using heights. With a canvas of 1000 and a grid of 800 the band is
            // [100, 900], so a handle at 880 moving by 40 is limited to 20.
            if (m_BezierPoint1.Thumb == thumb)
            {
                //point < max
                if (m_BezierPoint1.X + offsetX > (gridContainer.Width + _canvas.Width) / 2)
                {
                    offsetX = (gridContainer.Width + _canvas.Width) / 2 - m_BezierPoint1.X;
                }
                //point > min
                if (m_BezierPoint1.X + offsetX < (_canvas.Width - gridContainer.Width) / 2)
                {
                    offsetX = (_canvas.Width - gridContainer.Width) / 2 - m_BezierPoint1.X;
                }
                //point < max
                if (m_BezierPoint1.Y + dy > (gridContainer.Height + _canvas.Height) / 2)
                {
                    dy = (gridContainer.Height + _canvas.Height) / 2 - m_BezierPoint1.Y;
                }
                //point > min
                if (m_BezierPoint1.Y + dy < (_canvas.Height - gridContainer.Height) / 2)
                {
                    dy = (_canvas.Height - gridContainer.Height) / 2 - m_BezierPoint1.Y;
                }

                m_BezierPoint1.X += offsetX;
                m_BezierPoint1.Y += dy;
              
                // Move places the handle's thumb at its new X and Y.
                m_BezierPoint1.Move();


                //update the Bezierline1
                m_BezierLine1.X1 = m_BezierPoint1.X;
                m_BezierLine1.Y1 = m_BezierPoint1.Y;
                // Slot 2*index is shifted by the same clamped amount, so the polygon-local control
                // point follows the canvas handle without converting coordinates.
                m_currentpolygon.ContrlPointCollection[2 * index] = new Point(m_currentpolygon.ContrlPointCollection[2 * index].X + offsetX, m_currentpolygon.ContrlPointCollection[2 * index].Y + dy);
                m_currentpolygon.Refresh(true);
            }
            else
            {
                // Handle 2 is limited to the same band as handle 1.
                if (m_BezierPoint2.X + offsetX > (gridContainer.Width + _canvas.Width) / 2)
                {
                    offsetX = (gridContainer.Width + _canvas.Width) / 2 - m_BezierPoint2.X;
                }
                //point > min
                if (m_BezierPoint2.X + offsetX < (_canvas.Width - gridContainer.Width) / 2)
                {
                    offsetX = (_canvas.Width - gridContainer.Width) / 2 - m_BezierPoint2.X;
                }
                //point < max
                if (m_BezierPoint2.Y + dy > (gridContainer.Height + _canvas.Height) / 2)
                {
                    dy = (gridContainer.Height + _canvas.Height) / 2 - m_BezierPoint2.Y;
                }
                //point > min
                if (m_BezierPoint2.Y + dy < (_canvas.Height - gridContainer.Height) / 2)
                {
                    dy = (_canvas.Height - gridContainer.Height) / 2 - m_BezierPoint2.Y;
                }

                m_BezierPoint2.X += offsetX;
                m_BezierPoint2.Y += dy;
                m_BezierPoint2.Move();


                //update the Bezierline2
                m_BezierLine2.X1 = m_BezierPoint2.X;
                m_BezierLine2.Y1 = m_BezierPoint2.Y;
                //此处需要对第一个和最后一个进行区别
                if (index == 0)
                {
                    // Handle 2 drives the slot before the point, which for index 0 is the last
                    // slot of the control collection.
                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + offsetX, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + dy);
                }
                else
                {
                    m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point(m_currentpolygon.ContrlPointCollection[2 * index - 1].X + offsetX, m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + dy);
                }
                m_currentpolygon.Refresh(true);
            }

            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            // The border is synced and redrawn after either handle moves.
            m_currentBezierBorder.Refresh(true);
        }

        /// <summary>
        /// 贝塞尔关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
        {
            if (m_currentAnchorPoint != null)
            {
                // The as-cast gives null for a non-polygon entry, which is caught by the check
                // below.
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            }
            if (m_currentAnchorPoint == null || m_currentpolygon == null)
            {
                LogUtils.Error(new InvalidOperationException(DebugInfo.FormatMessage("m_currentAnchorPoint/m_currentpolygon is null")), null);
                return;
            }
            // Clearing the flag makes the next menu opening enable the "enable" entry again.
            m_currentAnchorPoint.IsEnableBezier = false;
            int index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint); //获取当前的位置

            // Both control slots are set to the point itself, which collapses its handles onto it.
            Point BezierNormalPoint = m_currentpolygon.PointCollection[index];
            m_currentpolygon.ContrlPointCollection[2 * index] = BezierNormalPoint;
            if (index == 0)
            {
                // For index 0 the wrapped slot is the last one, as in the other handlers.
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = BezierNormalPoint;
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * index - 1] = BezierNormalPoint;
            }

            //update the boder
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            //refresh
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);

            //进行BezierLine相应的更新
            this.SetBezierLineVisibility(false);

            //确保 blend mask的实时反馈
            if (m_BlendPoint.IsVisibility)
            {
                // Blend feedback is sent the same way as in removal.
                String border = m_currentpolygon.Tag.ToString();
                if (border != null)
                    WeakReferenceMessenger.Default.Send(border, MessageToken.MaskGradationBorder);
                //更新Blend
                var BlendValue = m_BlendBorder.Width / m_BlendMaxWidth;
                WeakReferenceMessenger.Default.Send(BlendValue.ToString(), MessageToken.MaskGradation);
            }
            else
            {
                // Without the blend point, the bitmap mask is rebuilt; in both cases the selected
                // mask is then cleared with an empty Tag.
                this.UpdateMask(CommonEnum.MaskingUploadType.Bitmap);
            }
           

            //unselect
            this.UpdateSeletecdMask("");
        }
        #endregion
    }
}
