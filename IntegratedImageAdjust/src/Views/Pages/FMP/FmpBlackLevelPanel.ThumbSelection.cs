/*
 * Handles how the user selects, drags, adds, removes and bends anchor points of the black level
 * polygons on the editing canvas, and records each change as an undo step. Each polygon keeps two
 * control points per anchor in ContrlPointCollection: index 2i holds one handle of anchor i and
 * index 2i-1 the other, wrapping to the last entry for anchor 0. Only one pair of handles exists
 * (m_BezierPoint1/m_BezierPoint2), so showing handles on one anchor takes them from whichever
 * anchor held them before, and their Tag names that owner. Mouse-down handlers store _oldPosition
 * and the prior selection before any drag, and the drag-completed handlers compare against them to
 * build undo records. Any change to points or handles ends with UpdateBlackLevel and
 * UpdateSeletecdMask so the black level output follows the shape.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Messager;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Point = System.Windows.Point;
using System.Linq;
using System.Collections.Generic;
using MessageBox = System.Windows.MessageBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpBlackLevelPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpBlackLevelPanel : BasePage
    {
        /// <summary>
        /// Responds to the user clicking on an anchor point thumb within the main editing canvas. Selects the anchor point, shows its Bezier handles
        /// when enabled, and applies the currently chosen tool of the tool bar.
        /// </summary>
        /// <param name="thumb"></param>
        private void SelectThumb(Thumb thumb)
        {
            // Stored as the selected element so a later delete can tell whether it must clear this
            // reference.
            m_currentSeletedUIelement = thumb;
            // Only one anchor may be selected at a time, so all are cleared before the clicked one
            // is marked.
            foreach (var p in m_anchorPoints)
            {
                p.IsSelected = false;
            }
            // Handles are hidden first and shown again only if the new anchor has Bezier enabled,
            // so an anchor without Bezier never keeps the previous anchor's handles on screen.
            SetBezierLineVisibility(false);
            // The thumb's DataContext carries the anchor Key; Single throws if no anchor or more
            // than one anchor has that key.
            m_currentAnchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            m_currentAnchorPoint.IsSelected = true;

            if (m_currentAnchorPoint.IsEnableBezier)
            {
                // The anchor's position inside its polygon is its rank among the anchors that
                // share its Tag, in m_anchorPoints order, so that list must keep each polygon's
                // anchors in the same order as PointCollection.
                var current_element_index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
                if (m_currentpolygon != null)
                {
                    // Control points are stored relative to the polygon's canvas position, while
                    // the handles and lines use canvas coordinates, so X and Y are added on read
                    // and subtracted on write.
                    var X = Canvas.GetLeft(m_currentpolygon);
                    var Y = Canvas.GetTop(m_currentpolygon);
                    // Handles and their lines are drawn one level above the anchor so they are not
                    // hidden under it.
                    Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
                    Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);
                    int is_out_side = 0;
                    // Handle 1 takes control point 2i; for example, the third anchor (i = 2) of a
                    // four-point polygon uses entry 4 here and entry 3 for handle 2.
                    m_BezierPoint1.X = m_currentpolygon.ContrlPointCollection[2 * current_element_index].X + X;
                    m_BezierPoint1.Y = m_currentpolygon.ContrlPointCollection[2 * current_element_index].Y + Y;
                    m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
                    // The value after CheckIsOutSide is written back to the polygon, so any change
                    // it makes to the handle position reaches the shape; its results are summed to
                    // decide on a refresh.
                    is_out_side += CheckIsOutSide(m_BezierPoint1);
                    m_currentpolygon.ContrlPointCollection[2 * current_element_index] = new Point(m_BezierPoint1.X - X, m_BezierPoint1.Y - Y);
                    m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint2.Tag = m_currentAnchorPoint.Key;
                    // Anchor 0 has no entry at 2i-1, so its second handle wraps to the last entry;
                    // with four anchors that is entry 7.
                    if (current_element_index == 0)
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + X;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + Y;
                        is_out_side += CheckIsOutSide(m_BezierPoint2);
                        m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_BezierPoint2.X - X, m_BezierPoint2.Y - Y);
                    }
                    else
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[2 * current_element_index - 1].X + X;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[2 * current_element_index - 1].Y + Y;
                        is_out_side += CheckIsOutSide(m_BezierPoint2);
                        m_currentpolygon.ContrlPointCollection[2 * current_element_index - 1] = new Point(m_BezierPoint2.X - X, m_BezierPoint2.Y - Y);
                    }
                    // Each line runs from a handle to the anchor, which shows which anchor the
                    // handles belong to.
                    m_BezierLine1.X1 = m_BezierPoint1.X;
                    m_BezierLine1.Y1 = m_BezierPoint1.Y;
                    m_BezierLine1.X2 = m_currentAnchorPoint.X;
                    m_BezierLine1.Y2 = m_currentAnchorPoint.Y;

                    m_BezierLine2.X1 = m_BezierPoint2.X;
                    m_BezierLine2.Y1 = m_BezierPoint2.Y;
                    m_BezierLine2.X2 = m_currentAnchorPoint.X;
                    m_BezierLine2.Y2 = m_currentAnchorPoint.Y;

                    // Showing handles on a newly selected anchor leaves neither handle selected.
                    m_BezierPoint1.IsSelected = false;
                    m_BezierPoint2.IsSelected = false;

                    // The border is given the same collections as the polygon, so both draw the
                    // same curve after Refresh.
                    m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                    m_currentBezierBorder.Refresh(true);
                    m_currentpolygon.Refresh(true);
                    m_BezierPoint1.Move();
                    m_BezierPoint2.Move();
                    SetBezierLineVisibility(true);

                    // A black level recalculation is only needed when a handle came back changed;
                    // a plain reselection leaves the output as it was.
                    if (is_out_side > 0)
                    {
                        UpdateBlackLevel();
                        UpdateSeletecdMask();
                    }
                }
                else
                {
                    // A missing polygon for an anchor with Bezier enabled is only logged, and the
                    // tool handling below still runs.
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }


            //Add and rremove
            if(toolBar.SelectTools == SelectTools.Bezier)
            {
                if (!m_currentAnchorPoint.IsEnableBezier)
                {
                    if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) && m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                    {
                        // The Bezier tool only turns Bezier on; clicking an anchor that already
                        // has it changes nothing here.
                        Thumb_EnbaleBezier_Click(null, null);
                    }
                }
            }else if (toolBar.SelectTools == SelectTools.Add) {
                if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) && m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                {
                    // The anchor is passed as sender, but Thumb_Add_Click ignores its arguments.
                    Thumb_Add_Click(m_currentAnchorPoint, null);
                }
            }
            else if (toolBar.SelectTools == SelectTools.Subtract)
            {
                if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) && m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                {
                    Thumb_Remove_Click(null, null);
                }
            }
        }


        /// <summary>
        /// Responds to the end of a drag of an anchor point thumb. Refreshes the polygon and the black level when the point was moved with the selector tool,
        /// and records the move in the undo history.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The guards below log and return early, so no refresh and no undo step happen without
            // a thumb and a current polygon.
            Thumb? thumb = sender as Thumb;


            try
            {
                if (thumb == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("thumb is null"));
                }

                if (m_currentpolygon == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }

            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // Only the selector tool moves points, so only it needs the polygon and black level
            // refreshed after a drag; a click with no movement skips the refresh.
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                if (e.HorizontalChange != 0 || e.VerticalChange != 0)
                {
                    // The polygon's Tag is sent as the map id with the BlackLevelRefreshPolygon
                    // token so listeners can redraw that polygon.
                    var map_id = m_currentpolygon.Tag.ToString();
                    if (map_id != null)
                    {
                        WeakReferenceMessenger.Default.Send(map_id, MessageToken.BlackLevelRefreshPolygon);
                    }
                    UpdateBlackLevel();
                    UpdateSeletecdMask();
                }
            }
            // The final canvas position is compared with the one captured at mouse-down to decide
            // whether an undo step is needed.
            Point position1 = new Point(Canvas.GetLeft(thumb), Canvas.GetTop(thumb));

            // An undo step is recorded when the thumb or its position differs from the stored
            // values, independent of the tool check above.
            if (_oldThumb != thumb || _oldPosition != position1)
            {
                var undoHistory = new UndoFmpBlackLevelChangeMoveThumbHistory();
                undoHistory.OwnerUIParts = this;
                undoHistory.OldSelectedElementType = _oldSelectedElementType;
                undoHistory.OldSelectedElementGuid = _oldSelectedElementGuid;
                undoHistory.OldSelectedBezierPointParentGuid = _oldBezierPointParentGuid;
                // The thumb's DataContext is the anchor Key, which lets undo find the moved point
                // again.
                undoHistory.MovedThumbGuid = (thumb.DataContext)?.ToString();
                undoHistory.MovedThumbType = FmpBlackLevelSelectableElementType.Point;
                undoHistory.OldPosition = _oldPosition;
                undoHistory.NewPosition = position1;

                UndoUtils.Add(undoHistory);
            }
        }

        /// <summary>
        /// Sets the localized headers of the context menu and enables either the Bezier enable or the Bezier disable item,
        /// depending on whether the current anchor point already uses Bezier handles.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The first four items are read by index and cast to MenuItem, so the menu must list
            // add, delete, Bezier enable and Bezier disable as MenuItems in that order.
            var m_ContextMenu = sender as ContextMenu;
            if (m_ContextMenu != null)
            {
                ((MenuItem)m_ContextMenu.Items[0]).Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                ((MenuItem)m_ContextMenu.Items[1]).Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                ((MenuItem)m_ContextMenu.Items[2]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                ((MenuItem)m_ContextMenu.Items[3]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");
                // Items are matched by header text against the view model strings rather than by
                // index; the enable check comes first, so a header containing both strings is
                // handled as the enable item.
                if (m_currentAnchorPoint.IsEnableBezier)
                {
                    // With Bezier already on, only the disable item is offered.
                    foreach (var item in m_ContextMenu.Items)
                    {
                        if (item is MenuItem)
                        {
                            var mi = (MenuItem)item;
                            string header = mi.Header.ToString();
                            if (header != null && header.Contains(m_ViewModel.MenuItem_Enable))
                            {
                                mi.IsEnabled = false;
                            }
                            else if (header != null && header.Contains(m_ViewModel.MenuItem_Disable))
                            {
                                mi.IsEnabled = true;
                            }
                        }

                    }
                }
                else{
                    // With Bezier off, only the enable item is offered.
                    foreach (var item in m_ContextMenu.Items)
                    {
                        if (item is MenuItem)
                        {
                            var mi = (MenuItem)item;
                            string header = mi.Header.ToString();
                            if (header != null && header.Contains(m_ViewModel.MenuItem_Enable))
                            {
                                mi.IsEnabled = true;
                            }
                            else if (header != null && header.Contains(m_ViewModel.MenuItem_Disable))
                            {
                                mi.IsEnabled = false;
                            }
                        }

                    }
                }
                

                

            }
        }
        /// <summary>
        /// Removes the current anchor point from its polygon, together with its control points, unless the polygon would fall below the minimum
        /// number of points, and records the deletion in the undo history.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_Remove_Click(object sender, RoutedEventArgs e)
        {
            // With no current anchor the click does nothing.
            if (m_currentAnchorPoint != null )
            {
                // The index in m_anchorPoints is taken before removal so the undo step can
                // reinsert the point at the same place.
                var index_in_list = m_anchorPoints.IndexOf(m_currentAnchorPoint);
                m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
                var current_element_index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);

                // Deletion is refused once the polygon is at or below m_polygonMinCount; with a
                // minimum of 3, a four-point polygon can drop to three but no lower.
                if (m_currentpolygon.PointCollection.Count <= m_polygonMinCount)
                {
                    return;
                }

                // The selected element is replaced with a blank element so it no longer refers to
                // the thumb that is about to leave the canvas.
                if (m_currentSeletedUIelement == m_currentAnchorPoint.Thumb) m_currentSeletedUIelement = new FrameworkElement();
                this.m_Canvas.Children.Remove(m_currentAnchorPoint.Thumb);
                m_anchorPoints.Remove(m_currentAnchorPoint);

                // The point and the handle at 2i are read before removal because the undo step
                // needs them to rebuild the anchor.
                var point = m_currentpolygon.PointCollection[current_element_index];
                var contrlPointLeft = m_currentpolygon.ContrlPointCollection[2 * current_element_index];
                m_currentpolygon.PointCollection.RemoveAt(current_element_index);
                // Removing 2i first leaves 2i-1 valid for the branch below, since that entry sits
                // before it.
                m_currentpolygon.ContrlPointCollection.RemoveAt(2*current_element_index);

                Point contrlPointRight;
                // For anchor 0 the other handle is the last entry; after removing entries 0 and 7
                // of eight, the remaining list runs old 1 to 6, and moving its first entry to the
                // end makes old 2 the new anchor 0's entry 0 and old 1 its wrap-around entry,
                // keeping the 2i/2i-1 layout.
                if (current_element_index == 0)
                {
                    contrlPointRight = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1];
                    m_currentpolygon.ContrlPointCollection.RemoveAt(m_currentpolygon.ContrlPointCollection.Count - 1);
                    m_currentpolygon.ContrlPointCollection.Move(0, m_currentpolygon.ContrlPointCollection.Count - 1);
                }
                else
                {
                    // For anchor i > 0, removing 2i then 2i-1 shifts later pairs down by two; with
                    // i = 2 of four, old entries 6 and 5 become entries 4 and 3 of the new anchor
                    // 2.
                    contrlPointRight = m_currentpolygon.ContrlPointCollection[2 * current_element_index - 1];
                    m_currentpolygon.ContrlPointCollection.RemoveAt(2 * current_element_index - 1);
                }

                // The border is pointed at the changed collections so its outline matches the
                // polygon after the refresh.
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;

                //撤销
                var menuHandler = new UndoFmpBLDeletePoint();
                menuHandler.OwnerUIParts = this;
                menuHandler.ObjId = m_currentAnchorPoint.Key;
                menuHandler.Zindex = m_currentAnchorPoint.Zindex;
                menuHandler.IsEnableBezier = m_currentAnchorPoint.IsEnableBezier;
                menuHandler.IsSelected = m_currentAnchorPoint.IsSelected;
                // Both indices are stored: one for the anchor list and one for the polygon's point
                // and control point lists.
                menuHandler.IndexInAnchorPoints = index_in_list;
                menuHandler.IndexInCurrentPolygon = current_element_index;
                menuHandler.AnchorPoint = point;
                menuHandler.ControlPointLeft = contrlPointRight;
                menuHandler.ControlPointRight = contrlPointLeft;
                // The shared handles belong to this anchor only when their Tag matches its Key;
                // then their selection states are saved for undo and the lines are hidden, since
                // their anchor is gone.
                if (m_currentAnchorPoint.IsEnableBezier && m_currentAnchorPoint.Key.Equals(m_BezierPoint1.Tag))
                {
                    menuHandler.IsRestoreBezier = true;
                    menuHandler.IsSelected1 = m_BezierPoint1.IsSelected;
                    menuHandler.IsSelected2 = m_BezierPoint2.IsSelected;

                    SetBezierLineVisibility(false);
                }
                // The shape, the border and the black level are refreshed only after all
                // collections are changed, and the undo step is added last.
                m_currentpolygon.Refresh(true);
                m_currentBezierBorder.Refresh(true);
                UpdateBlackLevel();
                UpdateSeletecdMask();
                UndoUtils.Add(menuHandler);
            }
        }

        /// <summary>
        /// Both arguments are ignored, so the add works from the current editing state whether
        /// called from the menu or from SelectThumb.
        /// </summary>
        private void Thumb_Add_Click(object? sender, RoutedEventArgs? e)
        {
            AddPointFromPoint("");
        }

        private void Thumb_EnbaleBezier_Click(object? sender, RoutedEventArgs? e)
        {
            // The undo record is filled in two parts: the previous owner of the handles, if there
            // was one, and then the anchor that gets them now.
            var menuHandler = new UndoFmpBLEnableBezier();
            //保存来自其他位置的曲线数据
            if (!string.IsNullOrEmpty(m_BezierPoint1.Tag) && !m_currentAnchorPoint.Key.Equals(m_BezierPoint1.Tag) && m_anchorPoints.Where(o => o.Key == m_BezierPoint1.Tag).Count() > 0)
            {
                
                AnchorPoint a_point = m_anchorPoints.Where(o => o.Key == m_BezierPoint1.Tag).Single();
                var index_in_list = m_anchorPoints.IndexOf(a_point);

                menuHandler.IndexInAnchorPointsOld = index_in_list;
                menuHandler.ControlPointRight = new Point(m_BezierPoint1.X, m_BezierPoint1.Y);
                menuHandler.ControlPointLeft = new Point(m_BezierPoint2.X, m_BezierPoint2.Y);
                // A null sender means the call came from SelectThumb, where the old anchor is
                // already deselected, so its earlier selection state is read from
                // _oldSelectedElementType instead of from the anchor.
                if (sender == null)
                {
                    menuHandler.IsSelectedOld = _oldSelectedElementType == FmpBlackLevelSelectableElementType.Point;
                }
                else
                {
                    menuHandler.IsSelectedOld = a_point.IsSelected;
                }
                menuHandler.IsSelected1 = m_BezierPoint1.IsSelected;
                menuHandler.IsSelected2 = m_BezierPoint2.IsSelected;
                menuHandler.IsRestoreBezier = true;
                
            }

            m_currentAnchorPoint.IsEnableBezier = true;
            // The cast throws if the anchor's Tag does not map to a CubicBezierPolygon; the tool
            // path in SelectThumb checks this before calling.
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

            // The index in m_anchorPoints is what the undo record stores; the index inside the
            // polygon is only used to pick control point entries.
            var index = m_anchorPoints.IndexOf(m_currentAnchorPoint);
            var current_element_index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
            var X = Canvas.GetLeft(m_currentpolygon);
            var Y = Canvas.GetTop(m_currentpolygon);
            Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
            Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);
            // New handles are computed from the anchor's point in polygon coordinates; the first
            // result goes to entry 2i and handle 1, the last to the other entry and handle 2.
            var pointlist = m_currentpolygon.GetNearestBezierPoints(m_currentpolygon.PointCollection[current_element_index]);
            // Handles are placed in canvas coordinates by adding the polygon's offset, while the
            // stored control points stay relative.
            m_BezierPoint1.X = pointlist.FirstOrDefault().X + X;
            m_BezierPoint1.Y = pointlist.FirstOrDefault().Y + Y;
            m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
            m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
            m_BezierPoint2.X = pointlist.LastOrDefault().X + X;
            m_BezierPoint2.Y = pointlist.LastOrDefault().Y + Y;
            m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
            m_BezierPoint2.Tag = m_currentAnchorPoint.Key;

            // Writing both entries replaces whatever handles this anchor had before, so enabling
            // Bezier also resets the curve around it.
            m_currentpolygon.ContrlPointCollection[2 * current_element_index] = pointlist.FirstOrDefault();
            // Anchor 0 wraps to the last entry for its second handle, as in SelectThumb.
            if (current_element_index == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = pointlist.LastOrDefault();
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * current_element_index - 1] = pointlist.LastOrDefault();
            }
            m_BezierLine1.X1 = m_BezierPoint1.X;
            m_BezierLine1.Y1 = m_BezierPoint1.Y;
            m_BezierLine1.X2 = m_currentAnchorPoint.X;
            m_BezierLine1.Y2 = m_currentAnchorPoint.Y;

            m_BezierLine2.X1 = m_BezierPoint2.X;
            m_BezierLine2.Y1 = m_BezierPoint2.Y;
            m_BezierLine2.X2 = m_currentAnchorPoint.X;
            m_BezierLine2.Y2 = m_currentAnchorPoint.Y;

            // Freshly shown handles start unselected and are moved and reset so their thumbs match
            // the new coordinates before the lines appear.
            m_BezierPoint1.IsSelected = false;
            m_BezierPoint2.IsSelected = false;
            m_BezierPoint1.Move();
            m_BezierPoint2.Move();
            ResetThumb(m_BezierPoint1.Thumb);
            ResetThumb(m_BezierPoint2.Thumb);
            SetBezierLineVisibility(true);

            // The anchor's index and selection state are recorded so undo can turn Bezier off for
            // this anchor again.
            menuHandler.OwnerUIParts = this;
            menuHandler.IndexInAnchorPoints = index;
            menuHandler.IsSelected = m_currentAnchorPoint.IsSelected;
            UndoUtils.Add(menuHandler);
        }


        #region 贝塞尔曲线

        /// <summary>
        /// The callback-like function that is launched every time a contol point thumb is clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This runs before SelectBezierThumb changes the selection, so it sees the selection
            // as it was before this click.
            GetSelectedElementInformation(null);

            Thumb thumb = (Thumb)sender;

            // The start position is stored before any drag so BezierThumb_DragCompleted can record
            // an undo step only when the handle ended somewhere else.
            _oldPosition.X = Canvas.GetLeft(thumb);
            _oldPosition.Y = Canvas.GetTop(thumb);

            SelectBezierThumb(thumb);
        }

        /// <summary>
        /// Responds to the user clicking on a contol point thumb within the main editing canvas. Marks the clicked control point as selected.
        /// </summary>
        /// <param name="thumb"></param>
        private void SelectBezierThumb(Thumb thumb)
        {
            // Clear previously select element's handles

            foreach (var p in m_anchorPoints)
            {
                // Anchors are deselected so only the clicked handle shows as selected;
                // m_currentAnchorPoint stays the same and the handles stay visible.
                p.IsSelected = false;
            }

            // Any thumb that is not handle 1's is treated as handle 2, since only these two
            // handles use this handler.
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

            // Keep track of selected element
            m_currentSeletedUIelement = thumb;

        }

        /// <summary>
        /// Controls the dragging logic for control point thumbs. Changes the displayed mouse icon and refreshes the polygon and the black level.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
        {
            // This runs on every mouse move over the handle, dragging or not, and refreshes the
            // polygon and black level each time.
            Mouse.SetCursor(Cursors.Hand);
            try
            {
                // Without a current polygon the move is only logged and nothing is redrawn.
                if (m_currentpolygon == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            // The polygon's Tag is sent with the BlackLevelRefreshPolygon token so listeners
            // redraw that polygon while the handle moves.
            var map_id = m_currentpolygon.Tag.ToString();
            if (map_id != null)
            {
                WeakReferenceMessenger.Default.Send(map_id, MessageToken.BlackLevelRefreshPolygon);
            }
            UpdateBlackLevel();
            UpdateSeletecdMask();


        }

        /// <summary>
        /// Responds to the end of a drag of a control point thumb. Updates the control points and the black level when moved,
        /// and records the move in the undo history.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            
            // The same guards as Thumb_DragCompleted apply: without a thumb or a current polygon
            // the drag is logged and dropped with no undo step.
            Thumb? thumb = sender as Thumb;

            try
            {
                if (thumb == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("thumb is null"));
                }

                if (m_currentpolygon == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // A click without movement skips the update; after a real drag both handles are
            // updated, not only the dragged one, before the polygon and black level are refreshed.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                m_BezierPoint1.UpdateLocation();
                m_BezierPoint2.UpdateLocation();
                var map_id = m_currentpolygon.Tag.ToString();
                if (map_id != null)
                {
                    WeakReferenceMessenger.Default.Send(map_id, MessageToken.BlackLevelRefreshPolygon);
                }
                UpdateBlackLevel();
                UpdateSeletecdMask();
            }
            // The final canvas position is compared with the one stored on mouse-down.
            Point position2 = new Point(Canvas.GetLeft(thumb), Canvas.GetTop(thumb));

            if (_oldThumb != thumb || _oldPosition != position2)
            {
                var undoHistory = new UndoFmpBlackLevelChangeMoveThumbHistory();
                undoHistory.OwnerUIParts = this;
                undoHistory.OldSelectedElementType = _oldSelectedElementType;
                undoHistory.OldSelectedElementGuid = _oldSelectedElementGuid;
                undoHistory.OldSelectedBezierPointParentGuid = _oldBezierPointParentGuid;
                // Handles have no key of their own, so the record leaves the guid empty and names
                // the handle by type instead.
                undoHistory.MovedThumbGuid = null;
                // Any thumb other than handle 1's is recorded as handle 2, matching
                // SelectBezierThumb.
                undoHistory.MovedThumbType = thumb == m_BezierPoint1.Thumb ? FmpBlackLevelSelectableElementType.BezierPoint1 : FmpBlackLevelSelectableElementType.BezierPoint2;
                undoHistory.OldPosition = _oldPosition;
                undoHistory.NewPosition = position2;

                UndoUtils.Add(undoHistory);
            }
        }
        #endregion
    }
}
