using System;
using System.Linq;
using System.Runtime.CompilerServices;
using LorviZa.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using System.Windows.Input;
using Cursors = System.Windows.Input.Cursors;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Interaction logic for Fmp3DSimMaskingAdjustPanel.xaml
    /// 3D Simulation - Masking panel
    /// </summary>
    public partial class Fmp3DSimMaskingAdjustPanel
    {
        /// <summary>
        /// Add contrl anchor-point on the polygons
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Thumb_Add_Click(object sender, RoutedEventArgs e)
        {
            // index of current anchorpoint in anchorpoint list
            int currentIndex = m_anchorPoints.IndexOf(m_currentAnchorPoint);

            // list of anchorpoints of the polygon
            var items = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();

            // index of current anchorpoint in list of anchorpoints of the polygon
            int polyIndex = items.IndexOf(m_currentAnchorPoint);

            // the polygon of the current anchor point
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

            // update current anchorpoints of all polygons
            foreach (var item in m_anchorPoints)
            {
                item.UpdateLocation();
            }
            // The limit check comes after the location refresh, so anchor positions are synced
            // even when no point is added.
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
            {
                return;
            }
            // not last anchorpoint
            if (polyIndex >= 0 && polyIndex < items.Count - 1)
            {
                // new anchorpoint next the current anchorpoint
                var point1 = items[polyIndex];
                string strTag = m_currentpolygon.Tag.ToString();
                if (strTag != null)
                {
                    var newPoint = new AnchorPoint(point1.X, point1.Y, AnchorPointType.None, strTag, m_currentAnchorPoint.Zindex);
                    var thumb = newPoint.Draw();
                    // Every new anchor gets the same context menu and drag handlers as the
                    // existing ones, so it can be moved and edited straight away.
                    AddContentMenu(thumb);
                    thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    thumb.DragDelta += Thumb_Polygon_DragDelta;
                    thumb.DragStarted += Thumb_DragStarted;
                    thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                    m_Canvas.Children.Add(thumb);
                    ResetThumb(thumb);

                    // insert new anchorpoint into anchorpoints
                    m_anchorPoints.Insert(currentIndex + 1, newPoint);

                    // insert new points into the polygon
                    Point point = new Point(m_currentpolygon.PointCollection[polyIndex].X, m_currentpolygon.PointCollection[polyIndex].Y);
                    // The new anchor starts on top of the current one, in polygon-local
                    // coordinates, so the outline shape is unchanged until the user drags it.
                    m_currentpolygon.PointCollection.Insert(polyIndex + 1, point);
                    // ContrlPointCollection holds two control points per anchor: index 2*i is the
                    // outgoing handle of anchor i and index 2*i-1 its incoming handle. Anchor 0's
                    // incoming handle wraps to the last element. Inserting at 2*(i+1)-1 and then
                    // 2*(i+1) adds the new anchor's pair right after anchor i's outgoing handle.
                    // For example, with 3 anchors (6 control points) and the current anchor at 1,
                    // the new pair goes in at 3 and 4, giving 8 control points.
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (polyIndex + 1) - 1, point);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (polyIndex + 1), point);
                }
            }
            else if (polyIndex == items.Count - 1)
            {
                var point1 = items[polyIndex];
                string strTag = m_currentpolygon.Tag.ToString();
                if (strTag != null)
                {
                    var newPoint = new AnchorPoint(point1.X, point1.Y, AnchorPointType.None, strTag, m_currentAnchorPoint.Zindex);
                    var thumb = newPoint.Draw();
                    AddContentMenu(thumb);
                    thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    thumb.DragDelta += Thumb_Polygon_DragDelta;
                    thumb.DragStarted += Thumb_DragStarted;
                    thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                    m_Canvas.Children.Add(thumb);
                    ResetThumb(thumb);

                    // insert new anchorpoint into anchorpoints
                    m_anchorPoints.Insert(currentIndex + 1, newPoint);

                    // insert new points into the polygon
                    var left = (double)Canvas.GetLeft(m_currentpolygon);
                    var top = (double)Canvas.GetTop(m_currentpolygon);
                    // The anchor's X/Y are canvas coordinates, while PointCollection is relative
                    // to the polygon's Canvas.Left/Top. For example, an anchor at (250,180) on a
                    // polygon at (200,100) is stored as (50,80).
                    Point newpoint = new Point(newPoint.X - left, newPoint.Y - top);
                    m_currentpolygon.PointCollection.Add(newpoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (polyIndex + 1) - 1, newpoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (polyIndex + 1), newpoint);
                }
            }

            // update bezier border
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            // The border and the polygon are both refreshed, so they redraw from the updated
            // points.
            m_currentBezierBorder.Refresh(true);

            // reset polygon
            m_currentpolygon.Refresh(true);
        }

        /// <summary>
        /// Enable bezier option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Thumb_EnbaleBezier_Click(object sender, RoutedEventArgs e)
        {
            // Set IsEnableBezier is true
            m_currentAnchorPoint.IsEnableBezier = true;

            // Get current polgon
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

            var items = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            // The position of the current anchor point index in the list
            int polyIndex = items.IndexOf(m_currentAnchorPoint);

            // Polygon position
            var left = (double)Canvas.GetLeft(m_currentpolygon);
            var top = (double)Canvas.GetTop(m_currentpolygon);

            // Set bezier mask dragging line and the current anchor point index of the two mask
            Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
            Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);

            // Get the two points of the bezier for the current mask point
            var bezierPoints = m_currentpolygon.GetNearestBezierPoints(m_currentpolygon.PointCollection[polyIndex]);

            // In the position of the current mask, overlay on the offset point coordinates at both ends of the Bezier
            m_BezierPoint1.X = bezierPoints.FirstOrDefault().X + left;
            // bezierPoints are polygon-local, so the polygon's canvas offset is added to place the
            // handle thumbs in canvas coordinates.
            m_BezierPoint1.Y = bezierPoints.FirstOrDefault().Y + top;
            m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
            // The handle thumbs store the owning anchor's Key in Tag. The drag handler uses it to
            // find the anchor again.
            m_BezierPoint1.Tag = m_currentAnchorPoint.Key;

            m_BezierPoint2.X = bezierPoints.LastOrDefault().X + left;
            m_BezierPoint2.Y = bezierPoints.LastOrDefault().Y + top;
            m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
            m_BezierPoint2.Tag = m_currentAnchorPoint.Key;

            // Replace control points
            m_currentpolygon.ContrlPointCollection[2 * polyIndex] = bezierPoints.FirstOrDefault();
            // Anchor 0's incoming handle is the last control point, because the outline is closed.
            if (polyIndex == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = bezierPoints.LastOrDefault();
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * polyIndex - 1] = bezierPoints.LastOrDefault();
            }

            // set the position of the line
            m_BezierLine1.X1 = m_BezierPoint1.X;
            m_BezierLine1.Y1 = m_BezierPoint1.Y;
            m_BezierLine1.X2 = m_currentAnchorPoint.X;
            m_BezierLine1.Y2 = m_currentAnchorPoint.Y;
            m_BezierLine2.X1 = m_BezierPoint2.X;
            m_BezierLine2.Y1 = m_BezierPoint2.Y;
            m_BezierLine2.X2 = m_currentAnchorPoint.X;
            m_BezierLine2.Y2 = m_currentAnchorPoint.Y;

            // The handles start unselected when they are first shown for an anchor.
            m_BezierPoint1.IsSelected = false;
            m_BezierPoint2.IsSelected = false;

            // move and set the position of the two points of the current anchor point of the Bezier
            m_BezierPoint1.Move();
            m_BezierPoint2.Move();

            // reset both ends of the bezier
            ResetThumb(m_BezierPoint1.Thumb);
            // The handle thumbs are reset after the move so they show at their new positions.
            ResetThumb(m_BezierPoint2.Thumb);

            // Set the lines and control points at both ends of the Bezier to display mode
            SetBezierLineVisibility(true);
        }

        /// <summary>
        /// Select both ends of the bezier as the current item when the mouse is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Thumb thumb = (Thumb)sender;

            // Selecting a handle clears every anchor's selection so only one item appears
            // selected.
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

        /// <summary>
        /// Set the cursor pattern when both ends of the bezier is moved by the mouse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BezierThumb_MouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
            UpdateMask();
            // The mask is updated on every mouse move over a handle, so the preview follows the
            // drag.
            UpdateSeletecdMask("");
        }

        /// <summary>
        /// When the bezier dragging process is completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BezierThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A click without movement raises DragCompleted with zero change. It is skipped so no
            // mask update or message is sent.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                m_BezierPoint1.UpdateLocation();
                m_BezierPoint2.UpdateLocation();

                // Gradient Range
                if (m_BlendPoint.IsVisibility)
                {
                    // The blend width is sent as a fraction of its maximum. For example, 30 / 120
                    // gives 0.25, sent as a string under MaskGradation.
                    var offset = m_BlendBorder.Width / m_BlendMaxWidth;
                    // send message
                    WeakReferenceMessenger.Default.Send<string, string>(offset.ToString(), MessageToken.MaskGradation);
                }

                UpdateMask();

                UpdateSeletecdMask("");
            }
        }

        /// <summary>
        /// Move anchor-point and polygon location being dragging on the canvas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void BezierThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;

            // anchor point that owns the bezier handles
            m_currentAnchorPoint = m_anchorPoints.Where(p => p.Key == m_BezierPoint1.Tag).FirstOrDefault();
            if (m_currentAnchorPoint != null)
            {
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            }

            try
            {
                if (m_currentpolygon == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
                if (m_currentAnchorPoint == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentAnchorPoint is null"));
                }
            }
            catch (InvalidOperationException ex) { LogUtils.Error(ex); return; }
            // index of current anchorpoint in anchorpoint list
            var items = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            int polyIndex = items.IndexOf(m_currentAnchorPoint);

            // Drag deltas are truncated to whole pixels on each event, so fractional movement is
            // dropped rather than accumulated.
            int horz = (int)e.HorizontalChange;
            int vert = (int)e.VerticalChange;

            double offsetX = horz;
            double offsetY = vert;

            var actuallOffsetX = offsetX;

            // dragging the polygon left anchor point
            if (m_BezierPoint1.Thumb == thumb)
            {
                // Moves the left anchor point of the polygon
                // dragging range in the right
                if ((m_BezierPoint1.X + actuallOffsetX) > (gridContainer.Width + _canvas.Width) / 2)
                {
                    actuallOffsetX = (gridContainer.Width + _canvas.Width) / 2 - m_BezierPoint1.X;
                }
                // dragging range in the left
                if ((m_BezierPoint1.X + actuallOffsetX) < (_canvas.Width - gridContainer.Width) / 2)
                {
                    actuallOffsetX = (_canvas.Width - gridContainer.Width) / 2 - m_BezierPoint1.X;
                }
                // dragging range in the bottom
                if ((m_BezierPoint1.Y + offsetY) > (gridContainer.Height + _canvas.Height) / 2)
                {
                    offsetY = (gridContainer.Height + _canvas.Height) / 2 - m_BezierPoint1.Y;
                }
                // dragging range in the top
                if ((m_BezierPoint1.Y + offsetY) < (_canvas.Height - gridContainer.Height) / 2)
                {
                    offsetY = (_canvas.Height - gridContainer.Height) / 2 - m_BezierPoint1.Y;
                }

                m_BezierPoint1.X = m_BezierPoint1.X + actuallOffsetX;
                m_BezierPoint1.Y = m_BezierPoint1.Y + offsetY;
                m_BezierPoint1.Move();
                m_BezierLine1.X1 = m_BezierPoint1.X;
                m_BezierLine1.Y1 = m_BezierPoint1.Y;
                // Resetting the control points
                m_currentpolygon.ContrlPointCollection[2 * polyIndex] = new Point(m_currentpolygon.ContrlPointCollection[2 * polyIndex].X + actuallOffsetX, m_currentpolygon.ContrlPointCollection[2 * polyIndex].Y + offsetY);

                // Reset polygon
                m_currentpolygon.Refresh(true);
            }
            else // dragging the polygon right anchor point
            {
                // Moves the right anchor point of the polygon

                // dragging range in the right
                if ((m_BezierPoint2.X + actuallOffsetX) > (gridContainer.Width + _canvas.Width) / 2)
                {
                    actuallOffsetX = (gridContainer.Width + _canvas.Width) / 2 - m_BezierPoint2.X;
                }
                // dragging range in the left
                if ((m_BezierPoint2.X + actuallOffsetX) < (_canvas.Width - gridContainer.Width) / 2)
                {
                    actuallOffsetX = (_canvas.Width - gridContainer.Width) / 2 - m_BezierPoint2.X;
                }
                // dragging range in the bottom
                if ((m_BezierPoint2.Y + offsetY) > (gridContainer.Height + _canvas.Height) / 2)
                {
                    offsetY = (gridContainer.Height + _canvas.Height) / 2 - m_BezierPoint2.Y;
                }
                // dragging range in the top
                if ((m_BezierPoint2.Y + offsetY) < (_canvas.Height - gridContainer.Height) / 2)
                {
                    offsetY = (_canvas.Height - gridContainer.Height) / 2 - m_BezierPoint2.Y;
                }

                m_BezierPoint2.X = m_BezierPoint2.X + actuallOffsetX;
                m_BezierPoint2.Y = m_BezierPoint2.Y + offsetY;
                m_BezierPoint2.Move();
                m_BezierLine2.X1 = m_BezierPoint2.X;
                m_BezierLine2.Y1 = m_BezierPoint2.Y;

                // Resetting the control points
                if (polyIndex == 0)
                {
                    // For anchor 0, the second handle is the wrapped-around last control point.
                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + actuallOffsetX, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + offsetY);
                }
                else
                {
                    m_currentpolygon.ContrlPointCollection[2 * polyIndex - 1] = new Point(m_currentpolygon.ContrlPointCollection[2 * polyIndex - 1].X + actuallOffsetX, m_currentpolygon.ContrlPointCollection[2 * polyIndex - 1].Y + offsetY);
                }

                // Reset polygon
                m_currentpolygon.Refresh(true);
            }

            // update bezier border
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
        }

        /// <summary>
        /// When the bezier disable option is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
        {
            m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            try
            {
                if (m_currentpolygon == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
            }
            catch (InvalidOperationException ex) { LogUtils.Error(ex); return; }

            // cancel enablebezier
            m_currentAnchorPoint.IsEnableBezier = false;

            // index of current anchorpoint in anchorpoint list
            var items = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            int polyIndex = items.IndexOf(m_currentAnchorPoint);

            var unBezierPt = m_currentpolygon.PointCollection[polyIndex];
            // Resetting the control points
            m_currentpolygon.ContrlPointCollection[2 * polyIndex] = unBezierPt;
            if (polyIndex == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = unBezierPt;
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * polyIndex - 1] = unBezierPt;
            }

            // update bezier border
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
            // Reset polygon
            m_currentpolygon.Refresh(true);

            SetBezierLineVisibility(false);

            if (m_BlendPoint.IsVisibility)
            {
                // Listeners are told which mask the gradation applies to before the new gradation
                // value is sent.
                string strTag = m_currentpolygon.Tag.ToString();
                if (strTag != null)
                {
                    WeakReferenceMessenger.Default.Send<string, string>(strTag, MessageToken.MaskGradationBorder);
                }
                var offset = m_BlendBorder.Width / m_BlendMaxWidth;
                // send message
                WeakReferenceMessenger.Default.Send<string, string>(offset.ToString(), MessageToken.MaskGradation);
            }
            else
            {
                // When no blend is shown, the mask is redrawn directly instead of through the
                // gradation messages.
                UpdateMask();
            }

            UpdateSeletecdMask("");
        }

        /// <summary>
        /// Display the menu by clicking the right mouse button on the anchor point
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Add Anchor Point
            string strAddPointText = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_AddPoint");
            // Delete Anchor Point
            string strRemovePointText = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_DeletePoint");

            Thumb thumb = (Thumb)sender;

            // Single throws if no anchor or more than one anchor has this Key, so keys must be
            // unique and registered before the menu opens.
            var anchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            var items = m_anchorPoints.Where(p => p.Tag == anchorPoint.Tag).ToList();
            var point_Count = items.Count;

            // Enable or disable the menu items by the number of points
            foreach (var menuItem in thumb.ContextMenu.Items)
            {
                // The menu items are matched by their localized header text, so the view model's
                // texts must be contained in the headers.
                if (menuItem is not MenuItem { } m) continue;
                var header = m.Header.ToString();
                if (header != null && header.Contains(strAddPointText))
                {
                    // Add is disabled once the mask reaches m_polygonMaxCount points, and Delete
                    // at m_polygonMinCount or fewer.
                    if (point_Count >= m_polygonMaxCount)
                    {
                        m.IsEnabled = false;
                    }
                    else
                    {
                        m.IsEnabled = true;
                    }
                }
                else if (header != null && header.Contains(strRemovePointText))
                {
                    if (point_Count <= m_polygonMinCount)
                    {
                        m.IsEnabled = false;
                    }
                    else
                    {
                        m.IsEnabled = true;
                    }
                }
            }

            // The menu handlers act on m_currentAnchorPoint, so it must be set before the menu
            // opens.
            m_currentAnchorPoint = anchorPoint;

            // Mark the event as processed
            e.Handled = true;

            // Display the menu
            var menu = thumb.ContextMenu;
            if (menu == null) return;
            var p = e.GetPosition(grid);
            // The menu is measured before it opens so its size is known for clamping. Infinity
            // lets it report its natural size.
            menu.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var width = menu.DesiredSize.Width;
            var height = menu.DesiredSize.Height;
            var x = p.X;
            var y = p.Y;

            // The menu is shifted left or up so it doesn't run past the grid edge. For example,
            // with a 600-wide grid, a 150-wide menu clicked at x=520 opens at x=450.
            if (x + width > grid.ActualWidth)
                x = grid.ActualWidth - width;
            // If the menu is larger than the grid, the Max keeps it pinned at the left or top
            // edge.
            x = Math.Max(0, x);

            if (y + height > grid.ActualHeight)
                y = grid.ActualHeight - height;
            y = Math.Max(0, y);

            menu.PlacementTarget = grid;
            menu.Placement = PlacementMode.Relative;
            menu.HorizontalOffset = x;
            menu.VerticalOffset = y;
            menu.IsOpen = true;
        }

        /// <summary>
        /// When the polyon anchor point dragging is started
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Determine if the selection mode
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                // Drag start only refreshes the anchor location in the selector tool mode.
                if (sender is not Thumb thumb) return;
                if (thumb.DataContext.ToString() is not { } strTag) return;
                // Update the location of the dragged anchor point
                var anchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                anchorPoint.UpdateLocation();
            }
        }

        /// <summary>
        /// Reflect the updated position of the mask polygon in the anchor point under
        ///  circumstances the mouse is moved in dragging the mask
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Thumb_Polygon_OnMouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
            // Moving over an anchor refreshes the selected-mask display, and the hand cursor shows
            // that it can be dragged.
            UpdateSeletecdMask("");
        }
    }
}
