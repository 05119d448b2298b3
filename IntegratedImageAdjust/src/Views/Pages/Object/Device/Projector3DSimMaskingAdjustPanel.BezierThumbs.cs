/*
 * Edits the cubic Bezier mask polygons on the canvas: it inserts an anchor after the selected one,
 * switches an anchor's Bezier handles on or off, drags the two shared handle thumbs, and opens a
 * clamped context menu on an anchor thumb. Anchors of all polygons share m_anchorPoints and are
 * grouped by Tag; m_uiDictionary maps a Tag to its CubicBezierPolygon, and an anchor's position
 * within its group indexes PointCollection. Anchor i owns two ContrlPointCollection slots,
 * outgoing at 2i and incoming at 2i-1, with anchor 0's incoming stored last. Menu actions use
 * m_currentAnchorPoint, which the right-click handler assigns.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;
using LorviZa.Controls;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device;
using System.Runtime.InteropServices;
using System.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Views.Pages.Object.Device
{  /// <summary>
   /// Interaction logic for Projector3DSimMaskingAdjustPanel.xaml
   /// </summary>
    public partial class Projector3DSimMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Inserts a new anchor right after m_currentAnchorPoint at the same position, keeping
        /// m_anchorPoints, the polygon's points and its paired control slots aligned.
        /// </summary>
        private void Thumb_Add_Click(object sender, RoutedEventArgs e)
        {
            // Thêm anchor bao gồm thheem contrl
            int index = m_anchorPoints.IndexOf(m_currentAnchorPoint);
            // index is the position in the all-polygon list and is used only for the
            // m_anchorPoints insert; indexNew is the position within this polygon's anchors and
            // indexes PointCollection and ContrlPointCollection.
            List<AnchorPoint> anchorPoints = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            int indexNew = anchorPoints.IndexOf(m_currentAnchorPoint);
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            //Đồng bộ lại vị trí của các anchor trước khi thêm anchor
            foreach (var item in m_anchorPoints)
            {
                // Syncs every anchor's stored location first so the copied X/Y reflect the latest
                // drag; this runs even when the size limit below cancels the add.
                item.UpdateLocation();
            }
            // Adds nothing once the polygon holds m_polygonMaxCount points; the right-click
            // handler disables the menu entry at the same limit.
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
            {
                return;
            }
            // The polygon's Tag text becomes the new anchor's Tag, which places it in this
            // polygon's group.
            var tag = m_currentpolygon.Tag.ToString();
            if (tag == null)
                return;
            // Middle anchor: the new point goes right after it. If the current anchor is missing
            // from its group (indexNew of -1), neither branch runs and only the final refresh
            // happens.
            if (indexNew >= 0 && indexNew < anchorPoints.Count - 1)
            {

                AnchorPoint existingPoint = anchorPoints[indexNew];
                // Starts at the existing anchor's canvas position and Z index, with
                // AnchorPointType.None.
                AnchorPoint newPoint = new AnchorPoint(existingPoint.X, existingPoint.Y, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);

                Thumb etumb = newPoint.Draw();// Draw thumb
                AddContentMenu(etumb);
                // Wires selection, hover and drag handlers so the new thumb takes part in
                // selecting, dragging and mask updates.
                etumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                etumb.MouseMove += Thumb_Polygon_OnMouseMove;
                etumb.DragDelta += Thumb_Polygon_DragDelta;
                etumb.DragStarted += Thumb_DragStarted;
                etumb.DragCompleted += Thumb_Polygon_DragCompleted;
                m_Canvas.Children.Add(etumb);
                ResetThumb(etumb);

                // Inserting right after the current anchor in the mixed list keeps this group's
                // order equal to PointCollection order.
                m_anchorPoints.Insert(index + 1, newPoint);
                // Add new anchor point to the polygon
                Point newPointLocation = new Point(m_currentpolygon.PointCollection[indexNew].X, m_currentpolygon.PointCollection[indexNew].Y);
                // Copies the existing point in the polygon's local coordinates, so no Canvas
                // offset is needed here, unlike the last-anchor branch.
                m_currentpolygon.PointCollection.Insert(indexNew + 1, newPointLocation);
                // Add new control point to the polygon
                m_currentpolygon.ContrlPointCollection.Insert(2 * (indexNew + 1) - 1, newPointLocation);
                // For current index k, the insert at 2k+1 becomes the new anchor's incoming slot
                // and this one at 2k+2 its outgoing slot, both on the anchor itself. Example: k =
                // 1 in a 3-anchor polygon inserts at 3 and 4, moving anchor 2's pair from 3 and 4
                // to 5 and 6.
                m_currentpolygon.ContrlPointCollection.Insert(2 * (indexNew + 1), newPointLocation);
            }
            else if (indexNew == anchorPoints.Count - 1)
            {
                // Last anchor: the new point becomes the polygon's final point, lying between it
                // and anchor 0.
                AnchorPoint existingPoint = anchorPoints[indexNew];
                AnchorPoint newPoint = new AnchorPoint(existingPoint.X, existingPoint.Y, AnchorPointType.None, tag, m_currentAnchorPoint.Zindex);

                Thumb etumb = newPoint.Draw();// Draw thumb
                AddContentMenu(etumb);
                etumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                etumb.MouseMove += Thumb_Polygon_OnMouseMove;
                etumb.DragDelta += Thumb_Polygon_DragDelta;
                etumb.DragStarted += Thumb_DragStarted;
                etumb.DragCompleted += Thumb_Polygon_DragCompleted;
                m_Canvas.Children.Add(etumb);
                ResetThumb(etumb);

                m_anchorPoints.Insert(index + 1, newPoint);
                //Add new anchor point to the polygon
                double left = Canvas.GetLeft(m_currentpolygon);
                double top = Canvas.GetTop(m_currentpolygon);
                Point newPointLocation = new Point(newPoint.X - left, newPoint.Y - top);
                m_currentpolygon.PointCollection.Add(newPointLocation);
                // Add new control point to the polygon
                m_currentpolygon.ContrlPointCollection.Insert(2 * (indexNew + 1) - 1, newPointLocation);
                // With k the last of n anchors, the inserts land at 2n-1 and 2n, ahead of anchor
                // 0's incoming slot, which stays last. Example: n = 3 inserts at 5 and 6, moving
                // anchor 0's incoming from 5 to 7.
                m_currentpolygon.ContrlPointCollection.Insert(2 * (indexNew + 1), newPointLocation);
            }

            // Hands the polygon's point and control collections to the border and redraws both
            // after the edit.
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);
        }
        /// <summary>
        /// Bật chế độ Bezier của anchor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_EnbaleBezier_Click(object sender, RoutedEventArgs e)
        {
            // Gives the current anchor two handles from GetNearestBezierPoints, writes them into
            // its outgoing and incoming control slots, and shows the shared handle thumbs and
            // lines around it; m_BezierPoint1/2 are reused for whichever anchor is being edited.
            m_currentAnchorPoint.IsEnableBezier = true;
            m_currentpolygon = ((CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag]);

            var tagAnchors = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            int index = tagAnchors.IndexOf(m_currentAnchorPoint);
            //Kéo theo vị trí của anchor point
            double offsetLeft = Canvas.GetLeft(m_currentpolygon);
            // Polygon points are local while handle thumbs live in canvas coordinates; this offset
            // converts between them.
            double offsetTop = Canvas.GetTop(m_currentpolygon);
            // Handle lines and thumbs are layered one above the anchor so they are drawn over it.
            Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
            Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);
            var BezierPoints = m_currentpolygon.GetNearestBezierPoints(m_currentpolygon.PointCollection[index]);
            // The first returned point becomes handle 1 and the outgoing control slot; the last
            // becomes handle 2 and the incoming slot.
            m_BezierPoint1.X = BezierPoints.FirstOrDefault().X + offsetLeft;
            m_BezierPoint1.Y = BezierPoints.FirstOrDefault().Y + offsetTop;
            m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
            // Handles carry the anchor's Key, not the polygon Tag; BezierThumb_DragDelta uses it
            // to find the anchor again.
            m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
            m_BezierPoint2.X = BezierPoints.LastOrDefault().X + offsetLeft;
            m_BezierPoint2.Y = BezierPoints.LastOrDefault().Y + offsetTop;
            m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
            m_BezierPoint2.Tag = m_currentAnchorPoint.Key;
            m_currentpolygon.ContrlPointCollection[2 * index] = BezierPoints.FirstOrDefault();
            // Anchor 0's incoming control point sits at the end of the list instead of index -1.
            if (index == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = BezierPoints.LastOrDefault();
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * index - 1] = BezierPoints.LastOrDefault();
            }

            // Each line runs from a handle to the anchor, both in canvas coordinates.
            m_BezierLine1.X1 = m_BezierPoint1.X;
            m_BezierLine1.Y1 = m_BezierPoint1.Y;
            m_BezierLine1.X2 = m_currentAnchorPoint.X;
            m_BezierLine1.Y2 = m_currentAnchorPoint.Y;

            m_BezierLine2.X1 = m_BezierPoint2.X;
            m_BezierLine2.Y1 = m_BezierPoint2.Y;
            m_BezierLine2.X2 = m_currentAnchorPoint.X;
            m_BezierLine2.Y2 = m_currentAnchorPoint.Y;

            m_BezierPoint1.IsSelected = false;
            m_BezierPoint2.IsSelected = false;
            m_BezierPoint1.Move();
            m_BezierPoint2.Move();
            ResetThumb(m_BezierPoint1.Thumb);
            ResetThumb(m_BezierPoint2.Thumb);

            SetBezierLineVisibility(true);
        }
        private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Makes the pressed handle the only selected element by clearing every anchor and the
            // other handle; any thumb other than handle 1 counts as handle 2.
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

        private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
        {
            // Hovering a handle shows the hand cursor and redraws the mask and the selected-mask
            // overlay.
            Mouse.SetCursor(Cursors.Hand);
            UpdateMask();
            UpdateSeletecdMask("");
        }

        private void BezierThumb_DragCompleted(object? sender, DragCompletedEventArgs e)
        {
            // Runs only when the drag actually moved the handle; a press without movement leaves
            // positions and masks as they were.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                m_BezierPoint1.UpdateLocation();
                m_BezierPoint2.UpdateLocation();
                if (m_BlendPoint.IsVisibility)
                {
                    // The gradation value is the blend border's width over m_BlendMaxWidth, sent
                    // as text; e.g. width 30 with maximum 120 sends 0.25.
                    var value = (m_BlendBorder.Width) / m_BlendMaxWidth; ;
                    WeakReferenceMessenger.Default.Send($"{value}", MessageToken.MaskGradation);
                }

                UpdateMask();
                UpdateSeletecdMask("");
            }
        }
        /// <summary>
        /// Kéo control point
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierThumb_DragDelta(object? sender, DragDeltaEventArgs? e)
        {
            Thumb thumb = (Thumb)sender;
            // Both handles carry the same anchor Key, so handle 1's Tag finds the anchor whichever
            // handle is dragged; if none matches, the anchor becomes null and the check below
            // exits.
            m_currentAnchorPoint = m_anchorPoints.Where(p => p.Key == m_BezierPoint1.Tag).FirstOrDefault();
            if (m_currentAnchorPoint != null)
            {
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            }

            try
            {
                DebugInfo.GetLocation();
                // Logs and abandons this drag step if the anchor or its polygon cannot be
                // resolved.
                _ = m_currentpolygon ?? throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                _ = m_currentAnchorPoint ?? throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentAnchorPoint is null"));
            }
            catch (InvalidOperationException ioe)
            {
                LogUtils.Error(ioe);
                return;
            }

            var tagAnchors = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            int index = tagAnchors.IndexOf(m_currentAnchorPoint);

            // Deltas are truncated toward zero to whole pixels, so 2.7 moves by 2 and -0.6 does
            // not move at all.
            int horizontalChange = (int)e.HorizontalChange;
            int verticalChange = (int)e.VerticalChange;
            double x1 = horizontalChange;
            double y1 = verticalChange;
            double change = x1;
            if (m_BezierPoint1.Thumb == thumb)
            {
                // Clamps the handle to the gridContainer area centred on the canvas: X between
                // (canvas width - grid width)/2 and (canvas width + grid width)/2. Example: canvas
                // 2000 and grid 1000 keep X in 500..1500; at X 1490 a +30 drag becomes +10.
                if (m_BezierPoint1.X + change > (gridContainer.Width + _canvas.Width) / 2)
                {
                    change = (gridContainer.Width + _canvas.Width) / 2 - m_BezierPoint1.X;
                }
                if (m_BezierPoint1.X + change < (_canvas.Width - gridContainer.Width) / 2)
                {
                    change = (_canvas.Width - gridContainer.Width) / 2 - m_BezierPoint1.X;
                }
                if (m_BezierPoint1.Y + y1 > (gridContainer.Height + _canvas.Height) / 2)
                {
                    y1 = (gridContainer.Height + _canvas.Height) / 2 - m_BezierPoint1.Y;
                }
                if (m_BezierPoint1.Y + y1 < (_canvas.Height - gridContainer.Height) / 2)
                {
                    y1 = (_canvas.Height - gridContainer.Height) / 2 - m_BezierPoint1.Y;
                }
                m_BezierPoint1.X += change;
                m_BezierPoint1.Y += y1;
                m_BezierPoint1.Move();
                m_BezierLine1.X1 = m_BezierPoint1.X;
                m_BezierLine1.Y1 = m_BezierPoint1.Y;
                // The outgoing control point moves by the same clamped delta instead of being
                // recomputed from the handle, so it stays aligned with the thumb.
                m_currentpolygon.ContrlPointCollection[2 * index] = new Point(m_currentpolygon.ContrlPointCollection[2 * index].X + change, m_currentpolygon.ContrlPointCollection[2 * index].Y + y1);
                m_currentpolygon.Refresh(true);
            }
            else
            {
                // Same clamping for handle 2, which moves the incoming control point.
                if (m_BezierPoint2.X + change > (gridContainer.Width + _canvas.Width) / 2)
                {
                    change = (gridContainer.Width + _canvas.Width) / 2 - m_BezierPoint2.X;
                }
                if (m_BezierPoint2.X + change < (_canvas.Width - gridContainer.Width) / 2)
                {
                    change = (_canvas.Width - gridContainer.Width) / 2 - m_BezierPoint2.X;
                }
                if (m_BezierPoint2.Y + y1 > (gridContainer.Height + _canvas.Height) / 2)
                {
                    y1 = (gridContainer.Height + _canvas.Height) / 2 - m_BezierPoint2.Y;
                }
                if (m_BezierPoint2.Y + y1 < (_canvas.Height - gridContainer.Height) / 2)
                {
                    y1 = (_canvas.Height - gridContainer.Height) / 2 - m_BezierPoint2.Y;
                }
                m_BezierPoint2.X += change;
                m_BezierPoint2.Y += y1;
                m_BezierPoint2.Move();
                m_BezierLine2.X1 = m_BezierPoint2.X;
                m_BezierLine2.Y1 = m_BezierPoint2.Y;
                // Anchor 0's incoming control point is the last slot of the list.
                if (index == 0)
                {
                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + change, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + y1);
                }
                else
                {
                    m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point(m_currentpolygon.ContrlPointCollection[2 * index - 1].X + change, m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + y1);
                }
                m_currentpolygon.Refresh(true);
            }
            // The border receives the edited collections and redraws to match the polygon.
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
        }
        /// <summary>
        /// Tắt chế độ Bezier của anchor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
        {
            // Turns the anchor back into a sharp corner by placing both of its control points on
            // the anchor's own point, then hides the handles.
            m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            try
            {
                DebugInfo.GetLocation();
                _ = m_currentpolygon ?? throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
            }
            catch (InvalidOperationException ioe)
            {
                LogUtils.Error(ioe);
                return;
            }

            // Cleared only after the polygon resolves, so a failed lookup leaves the anchor's
            // Bezier flag unchanged.
            m_currentAnchorPoint.IsEnableBezier = false;
            var tagAnchors = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            int index = tagAnchors.IndexOf(m_currentAnchorPoint);
            // The anchor's local point is written to both of its control slots.
            var PointCollections = m_currentpolygon.PointCollection[index];
            m_currentpolygon.ContrlPointCollection[2 * index] = PointCollections;
            if (index == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = PointCollections;
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * index - 1] = PointCollections;
            }

            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);

            SetBezierLineVisibility(false);
            // With the blend point visible, the polygon's Tag and the current gradation ratio are
            // sent; otherwise the mask is redrawn directly.
            if (m_BlendPoint.IsVisibility)
            {
                var tag = m_currentpolygon.Tag.ToString();
                if (tag != null)
                {
                    WeakReferenceMessenger.Default.Send(tag, MessageToken.MaskGradationBorder);
                }
                var value = (m_BlendBorder.Width) / m_BlendMaxWidth; ;
                WeakReferenceMessenger.Default.Send($"{value}", MessageToken.MaskGradation);
            }
            else
            {
                UpdateMask();
            }
            UpdateSeletecdMask("");
        }


        /// <summary>
        /// Prepares and opens an anchor thumb's menu: it enables Add or Delete by comparing the
        /// polygon's anchor count with m_polygonMaxCount and m_polygonMinCount, records the anchor
        /// as m_currentAnchorPoint, and keeps the menu inside grid.
        /// </summary>
        private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handle the right-click event
            var thumb = (Thumb)sender;
            // Single requires exactly one anchor whose Key equals the thumb's DataContext text;
            // none or several throw.
            var anchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            // ct counts the anchors that share this polygon's Tag.
            int ct = m_anchorPoints.Where(p => p.Tag == anchorPoint.Tag).ToList().Count;
            foreach (var item in thumb.ContextMenu.Items)
            {
                if (item is MenuItem menuItem)
                {
                    var header = menuItem.Header.ToString();
                    // Items are matched by header text containing the view model's label strings,
                    // so the two must stay in step.
                    if (header != null && header.Contains(m_ViewModel.MenuItem_AddPoint))
                    {
                        // At or above the maximum, adding is disabled; at or below the minimum,
                        // deleting is disabled.
                        if (ct >= m_polygonMaxCount)
                        {
                            menuItem.IsEnabled = false;
                        }
                        else
                        {
                            menuItem.IsEnabled = true;
                        }
                    }
                    else if (header != null && header.Contains(m_ViewModel.MenuItem_DeletePoint))
                    {
                        if (ct <= m_polygonMinCount)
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
            m_currentAnchorPoint = anchorPoint;
            // Marks the event handled; the menu is opened by hand below.
            e.Handled = true;
            ContextMenu menu = thumb.ContextMenu;
            if (menu == null)
                return;
            var mousePos = e.GetPosition(grid);
            // Measured with unbounded size so DesiredSize holds the menu's natural size before it
            // is shown.
            menu.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var menuWidth = menu.DesiredSize.Width;
            var menuHeight = menu.DesiredSize.Height;
            var x = mousePos.X;
            var y = mousePos.Y;

            // Kiểm tra và chỉnh vị trí theo chiều ngang
            if (x + menuWidth > grid.ActualWidth)
            {
                // Shifts the menu left so its right edge meets grid's edge; e.g. grid 800 wide,
                // menu 150, click at 700 gives x 650. Math.Max then pins it to 0 when the menu is
                // wider than grid.
                x = grid.ActualWidth - menuWidth;
            }
            x = Math.Max(0, x);
            if (y + menuHeight > grid.ActualHeight)
            {
                // Same rule vertically: the bottom edge is kept inside grid, then y is pinned to
                // at least 0.
                y = grid.ActualHeight - menuHeight;
            }
            y = Math.Max(0, y);
            // With RelativePoint placement the offsets are measured from grid's top-left, matching
            // the grid-relative mouse position.
            menu.PlacementTarget = grid;  // *** remember to set 
            menu.Placement = PlacementMode.RelativePoint;
            menu.HorizontalOffset = x;
            menu.VerticalOffset = y;
            menu.IsOpen = true;
        }
        private void Thumb_DragStarted(object? sender, DragStartedEventArgs e)
        {
            // Only the Selector tool records the dragged anchor's location when a drag starts.
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                if (sender is Thumb thumb)
                {
                    if (thumb.DataContext.ToString() != null)
                    {
                        // Single throws unless exactly one anchor has this thumb's Key.
                        var point = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                        point.UpdateLocation();
                    }
                }
            }
        }

        /// <summary>
        /// Kéo một anchor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_Polygon_OnMouseMove(object sender, MouseEventArgs e)
        {
            // Hovering an anchor shows the hand cursor and refreshes the selected-mask overlay,
            // but not the full mask.
            Mouse.SetCursor(Cursors.Hand);
            UpdateSeletecdMask("");
        }
    }
}
