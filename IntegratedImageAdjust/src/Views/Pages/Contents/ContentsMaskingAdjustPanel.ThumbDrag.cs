/*
 * Resizes ellipse and image mask shapes by dragging their corner handles, commits the mask when a
 * drag ends, and runs the anchor context menu for switching Bezier curves on or off and for
 * deleting a polygon point. Each drag handler finds the dragged anchor by its key, then uses the
 * anchor's Tag to get the shape from m_uiDictionary and to collect all sibling anchors. It moves
 * only the edges the handle sits on, keeps each edge inside the band the grid covers when centred
 * on the canvas, shifts the handles on that edge, and refits m_currentBorder around the shape. The
 * costly mask rebuild is left to Thumb_DragCompleted, which runs it only after a real move.
 * Deleting a point removes its thumb, its anchor, the point and its two control points together,
 * so the polygon's collections stay aligned with the anchors.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Command;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using Wpf.Ui.Controls;
using System;
using System.Linq;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// Interaction logic for ContentsMaskingAdjustPanel.xaml
    /// </summary>
    public partial class ContentsMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Thumb Ellipse DragDelta Event
        /// </summary>
        /// <param name="sender">Thumb</param>
        /// <param name="e">DragDeltaEventArgs</param>
        private void Thumb_Ellipse_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Resizing only happens with the Selector tool; in any other tool mode the drag delta
            // is ignored and the shape keeps its size.
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                var thumb = (Thumb)sender;

                // Single throws unless exactly one anchor has a Key equal to the thumb's
                // DataContext text, so each thumb's DataContext must map to one unique anchor key.
                var aps = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                // The anchor's Tag is the shape's key in m_uiDictionary, and the cast expects an
                // Ellipse there; m_currentellipse is a field, so the border and message steps
                // below read the shape resized here.
                m_currentellipse = (Ellipse)m_uiDictionary[aps.Tag];
                // All anchors that share the Tag are the handles of this one ellipse; they are
                // gathered so the handles on a moved edge can be shifted together.
                var currentAnchorsPoints = m_anchorPoints.Where(c => c.Tag == aps.Tag).ToList();
                // left and top are read once, before any edge moves, so the bottom and right
                // checks below start from the original corner.
                var left = Canvas.GetLeft(m_currentellipse);
                var top = Canvas.GetTop(m_currentellipse);
                // The delta is truncated toward zero, so sub-pixel moves are dropped; e.g. a
                // change of 0.9 becomes 0 and -1.7 becomes -1.
                int horizontalChange = (int)e.HorizontalChange;
                int verticalChange = (int)e.VerticalChange;

                // 移動量を記録
                var moveX = horizontalChange;
                var moveY = verticalChange;

                // 左上座標
                if (aps.AnchorPointType == AnchorPointType.NW
                    || aps.AnchorPointType == AnchorPointType.NE)
                {
                    // The new top edge must stay inside the vertical band the grid takes when
                    // centred in the canvas, and the height must stay positive. With a canvas
                    // height of 1000 and a grid height of 600 the band is 200 to 800, so with top
                    // 250 a moveY of -60 (new top 190) is refused.
                    if (top + moveY >= (_canvas.Height - gridContainer.Height) / 2
                        && top + moveY <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2
                        && m_currentellipse.Height - moveY > 0)
                    {
                        // Moving the top edge by moveY changes the height by the opposite amount,
                        // so the bottom edge stays where it was.
                        m_currentellipse.Height -= moveY;
                        // The new top comes from the dragged thumb's position before it is
                        // shifted, plus the move, plus half the anchor height, which treats the
                        // thumb's top as half an anchor above the edge.
                        Canvas.SetTop(m_currentellipse, Canvas.GetTop(thumb) + moveY + aps.Height / 2);
                        // Only the NW and NE handles sit on the top edge, so only they move up or
                        // down; SW and SE stay with the unchanged bottom edge.
                        for (int i = 0; i < currentAnchorsPoints.Count; i++)
                        {
                            if (currentAnchorsPoints[i].AnchorPointType == AnchorPointType.NW
                            || currentAnchorsPoints[i].AnchorPointType == AnchorPointType.NE)
                            {
                                Canvas.SetTop(currentAnchorsPoints[i].Thumb, Canvas.GetTop(currentAnchorsPoints[i].Thumb) + moveY);
                            }
                        }
                    }
                }
                // 左下座標
                if (aps.AnchorPointType == AnchorPointType.NW
                    || aps.AnchorPointType == AnchorPointType.SW)
                {
                    // The left edge follows the same rule across the width: the new left must lie
                    // in the grid band and the width must stay positive; e.g. canvas 1200 and grid
                    // 800 give a band of 200 to 1000.
                    if (left + moveX >= (_canvas.Width - gridContainer.Width) / 2
                        && left + moveX <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2
                        && m_currentellipse.Width - moveX > 0)
                    {
                        // Shrinking the width by moveX while moving the left edge by moveX keeps
                        // the right edge fixed.
                        m_currentellipse.Width -= moveX;
                        Canvas.SetLeft(m_currentellipse, Canvas.GetLeft(thumb) + moveX + aps.Width / 2);
                        for (int i = 0; i < currentAnchorsPoints.Count; i++)
                        {
                            if (currentAnchorsPoints[i].AnchorPointType == AnchorPointType.NW
                            || currentAnchorsPoints[i].AnchorPointType == AnchorPointType.SW)
                            {
                                Canvas.SetLeft(currentAnchorsPoints[i].Thumb, Canvas.GetLeft(currentAnchorsPoints[i].Thumb) + moveX);
                            }
                        }
                    }
                }
                // 右下座標
                if (aps.AnchorPointType == AnchorPointType.SE
                    || aps.AnchorPointType == AnchorPointType.SW)
                {
                    // The bottom edge is taken as the original top plus the current height; for SW
                    // the height is still unchanged at this point because the top-edge step runs
                    // only for NW and NE.
                    if (top + m_currentellipse.Height + moveY >= (_canvas.Height - gridContainer.Height) / 2
                        && top + m_currentellipse.Height + moveY <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2
                        && m_currentellipse.Height + moveY > 0)
                    {
                        // Only the bottom edge moves here, so the top position is left alone and
                        // just the height grows or shrinks.
                        m_currentellipse.Height += moveY;
                        for (int i = 0; i < currentAnchorsPoints.Count; i++)
                        {
                            if (currentAnchorsPoints[i].AnchorPointType == AnchorPointType.SW
                            || currentAnchorsPoints[i].AnchorPointType == AnchorPointType.SE)
                            {
                                Canvas.SetTop(currentAnchorsPoints[i].Thumb, Canvas.GetTop(currentAnchorsPoints[i].Thumb) + moveY);
                            }
                        }
                    }
                }
                // 右下座標
                if (aps.AnchorPointType == AnchorPointType.SE
                || aps.AnchorPointType == AnchorPointType.NE)
                {
                    // For NE the height may have changed above, but the width and left have not,
                    // so left plus width is still the right edge before the move.
                    if (left + m_currentellipse.Width + moveX >= (_canvas.Width - gridContainer.Width) / 2
                        && left + m_currentellipse.Width + moveX <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2
                        && m_currentellipse.Width + moveX > 0)
                    {
                        m_currentellipse.Width += moveX;
                        for (int i = 0; i < currentAnchorsPoints.Count; i++)
                        {
                            if (currentAnchorsPoints[i].AnchorPointType == AnchorPointType.SE
                            || currentAnchorsPoints[i].AnchorPointType == AnchorPointType.NE)
                            {
                                Canvas.SetLeft(currentAnchorsPoints[i].Thumb, Canvas.GetLeft(currentAnchorsPoints[i].Thumb) + moveX);
                            }
                        }
                    }
                }
                // The border is refitted after every delta with m_borderThickness on each side;
                // e.g. an ellipse 100 by 60 at 50,40 with thickness 3 gives a border 106 by 66 at
                // 47,37.
                m_currentBorder.Width = m_currentellipse.Width + m_borderThickness * 2;
                m_currentBorder.Height = m_currentellipse.Height + m_borderThickness * 2;
                Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentellipse) - m_borderThickness);
                Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentellipse) - m_borderThickness);
                // UpdateLocation runs for every handle of the shape once all Canvas positions
                // above are final, including the handles that were not shifted.
                foreach (AnchorPoint point in currentAnchorsPoints)
                {
                    point.UpdateLocation();
                }

                // マスク全体とグラデーション幅の更新
                if (m_BlendPoint.IsVisibility)
                {
                    // The ellipse Tag text is the message payload that names the changed shape; if
                    // ToString gives null, nothing is sent.
                    string? key = m_currentellipse.Tag.ToString();
                    if (key != null) WeakReferenceMessenger.Default.Send(key, MessageToken.ContentsMaskGradationBorder);
                }
            }
        }

        /// <summary>
        /// Thumb Ellipse MouseLeftButtonDown Event
        /// </summary>
        /// <param name="sender">Thumb</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void Thumb_Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 切り替え
            toolBar.SelectTools = SelectTools.Selector;
            // The tool is switched before delegating, so the shared Thumb_MouseLeftButtonDown
            // handler and any drag that follows run in selector mode and pass the DragDelta guard.
            Thumb_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// Thumb Image DragDelta Event
        /// </summary>
        /// <param name="sender">Thumb</param>
        /// <param name="e">DragDeltaEventArgs</param>
        private void Thumb_Image_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                var thumb = (Thumb)sender;

                // Same lookup as the ellipse handler, except that the shape stored under the Tag
                // is cast to Image.
                var aps = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                m_currentImage = (Image)m_uiDictionary[aps.Tag];
                var currentAnchorsPoints = m_anchorPoints.Where(c => c.Tag == aps.Tag).ToList();
                var left = Canvas.GetLeft(m_currentImage);
                var top = Canvas.GetTop(m_currentImage);
                int horizontalChange = (int)e.HorizontalChange;
                int verticalChange = (int)e.VerticalChange;

                // 移動量を記録
                var moveX = horizontalChange;
                var moveY = verticalChange;

                // 左上座標
                if (aps.AnchorPointType == AnchorPointType.NW
                    || aps.AnchorPointType == AnchorPointType.NE)
                {
                    // The image edges follow the same band and positive-size rules as the ellipse,
                    // checked against the image's own top, left, width and height.
                    if (top + moveY >= (_canvas.Height - gridContainer.Height) / 2
                        && top + moveY <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2
                        && m_currentImage.Height - moveY > 0)
                    {
                        m_currentImage.Height -= moveY;
                        Canvas.SetTop(m_currentImage, Canvas.GetTop(thumb) + moveY + aps.Height / 2);
                        for (int i = 0; i < currentAnchorsPoints.Count; i++)
                        {
                            if (currentAnchorsPoints[i].AnchorPointType == AnchorPointType.NW
                            || currentAnchorsPoints[i].AnchorPointType == AnchorPointType.NE)
                            {
                                Canvas.SetTop(currentAnchorsPoints[i].Thumb, Canvas.GetTop(currentAnchorsPoints[i].Thumb) + moveY);
                            }
                        }
                    }
                }
                // 左下座標
                if (aps.AnchorPointType == AnchorPointType.NW
                    || aps.AnchorPointType == AnchorPointType.SW)
                {
                    if (left + moveX >= (_canvas.Width - gridContainer.Width) / 2
                        && left + moveX <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2
                        && m_currentImage.Width - moveX > 0)
                    {
                        m_currentImage.Width -= moveX;
                        Canvas.SetLeft(m_currentImage, Canvas.GetLeft(thumb) + moveX + aps.Width / 2);
                        for (int i = 0; i < currentAnchorsPoints.Count; i++)
                        {
                            if (currentAnchorsPoints[i].AnchorPointType == AnchorPointType.NW
                            || currentAnchorsPoints[i].AnchorPointType == AnchorPointType.SW)
                            {
                                Canvas.SetLeft(currentAnchorsPoints[i].Thumb, Canvas.GetLeft(currentAnchorsPoints[i].Thumb) + moveX);
                            }
                        }
                    }
                }
                // 右下座標
                if (aps.AnchorPointType == AnchorPointType.SE
                    || aps.AnchorPointType == AnchorPointType.SW)
                {
                    // As with the ellipse, an SW drag reaches this check with its height untouched
                    // by the top-edge step.
                    if (top + m_currentImage.Height + moveY >= (_canvas.Height - gridContainer.Height) / 2
                        && top + m_currentImage.Height + moveY <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2
                        && m_currentImage.Height + moveY > 0)
                    {
                        m_currentImage.Height += moveY;
                        for (int i = 0; i < currentAnchorsPoints.Count; i++)
                        {
                            if (currentAnchorsPoints[i].AnchorPointType == AnchorPointType.SW
                            || currentAnchorsPoints[i].AnchorPointType == AnchorPointType.SE)
                            {
                                Canvas.SetTop(currentAnchorsPoints[i].Thumb, Canvas.GetTop(currentAnchorsPoints[i].Thumb) + moveY);
                            }
                        }
                    }
                }
                // 右下座標
                if (aps.AnchorPointType == AnchorPointType.SE
                || aps.AnchorPointType == AnchorPointType.NE)
                {
                    if (left + m_currentImage.Width + moveX >= (_canvas.Width - gridContainer.Width) / 2
                        && left + m_currentImage.Width + moveX <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2
                        && m_currentImage.Width + moveX > 0)
                    {
                        m_currentImage.Width += moveX;
                        for (int i = 0; i < currentAnchorsPoints.Count; i++)
                        {
                            if (currentAnchorsPoints[i].AnchorPointType == AnchorPointType.SE
                            || currentAnchorsPoints[i].AnchorPointType == AnchorPointType.NE)
                            {
                                Canvas.SetLeft(currentAnchorsPoints[i].Thumb, Canvas.GetLeft(currentAnchorsPoints[i].Thumb) + moveX);
                            }
                        }
                    }
                }
                // Unlike the ellipse, the border margin is divided by m_ViewModel.Scale; thickness
                // 4 at Scale 2 gives width plus 4 and an offset of 2 on each side, while Scale 0.5
                // gives width plus 16 and an offset of 8.
                m_currentBorder.Width = m_currentImage.Width + m_borderThickness * 2 / m_ViewModel.Scale;
                m_currentBorder.Height = m_currentImage.Height + m_borderThickness * 2 / m_ViewModel.Scale;
                Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentImage) - m_borderThickness / m_ViewModel.Scale);
                Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentImage) - m_borderThickness / m_ViewModel.Scale);
                // No gradation message is sent here: an image drag only refits the border and
                // handles, and leaves the gradation update to the drag-completed handler.
                foreach (AnchorPoint point in currentAnchorsPoints)
                {
                    point.UpdateLocation();
                }
            }
        }

        /// <summary>
        /// Thumb Image MouseLeftButtonDown Event
        /// </summary>
        /// <param name="sender">Thumb</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void Thumb_Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 切り替え
            toolBar.SelectTools = SelectTools.Selector;
            // Same order as for the ellipse: select the Selector tool first, then run the shared
            // press handler.
            Thumb_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// image thumb click event
        /// </summary>
        /// <param name="sender">thumb</param>
        /// <param name="e">drag completed event args</param>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                // A press and release with no movement reports zero change on both axes, so plain
                // clicks skip the gradation message and the mask rebuild.
                if (e.HorizontalChange != 0 || e.VerticalChange != 0)
                {
                    if (m_BlendBorder.Visibility == Visibility.Visible)
                    {
                        // The gradation is sent as text giving the blend border's share of
                        // m_BlendMaxWidth; e.g. a width of 30 against a maximum of 120 sends 0.25.
                        double result = m_BlendBorder.Width / m_BlendMaxWidth;
                        WeakReferenceMessenger.Default.Send(result.ToString(), MessageToken.ContentsMaskGradation);
                    }
                    // UpdateMask runs once for each finished drag, not once per delta.
                    UpdateMask();
                }
            }
        }

        /// <summary>
        /// context menu open event
        /// </summary>
        /// <param name="sender">context menu</param>
        /// <param name="e">routed event args</param>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = (ContextMenu)sender;
            // The first four items are indexed directly as MenuItems in the order add, delete,
            // enable Bezier, disable Bezier; their headers are reloaded from the language table on
            // each open, so the matching below compares against current text.
            if (contextMenu != null)
            {
                (contextMenu.Items[0] as MenuItem).Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                (contextMenu.Items[1] as MenuItem).Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                (contextMenu.Items[2] as MenuItem).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                (contextMenu.Items[3] as MenuItem).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");
                // The enable and disable items are found by whether their header contains
                // m_ViewModel's MenuItem_Enable or MenuItem_Disable text; a header that contains
                // both takes only the enable branch, and all other items keep their enabled state.
                foreach (var item in contextMenu.Items)
                {
                    var menuItem = item as MenuItem;
                    if (menuItem != null)
                    {
                        var menuStr = menuItem.Header.ToString();
                        if (!string.IsNullOrEmpty(menuStr))
                        {
                            if (menuStr.Contains(m_ViewModel.MenuItem_Enable))
                            {
                                // Only one of the two items is usable at a time: enable when the
                                // current anchor's Bezier is off, disable when it is on;
                                // m_currentAnchorPoint must be set before the menu opens, and the
                                // ! only silences the null warning.
                                if (m_currentAnchorPoint!.IsEnableBezier == true)
                                {
                                    menuItem.IsEnabled = false;
                                }
                                else
                                {
                                    menuItem.IsEnabled = true;
                                }
                            }
                            else if (menuStr.Contains(m_ViewModel.MenuItem_Disable))
                            {
                                if (m_currentAnchorPoint!.IsEnableBezier == true)
                                {
                                    menuItem.IsEnabled = true;
                                }
                                else
                                {
                                    menuItem.IsEnabled = false;
                                }
                            }
                        }
                        else
                        {
                            // An item with an empty header is logged through a thrown and caught
                            // InvalidOperationException, and the loop moves on to the next item.
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException($"{DebugInfo.FormatMessage("menuStr is null")}");
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    }
                    else
                    {
                        // Any item that is not a MenuItem is logged the same way and skipped.
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException($"{DebugInfo.FormatMessage("menuItem is null")}");
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// context menu remove click event
        /// </summary>
        /// <param name="sender">thumb</param>
        /// <param name="e">routed event args</param>
        private void Thumb_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (m_currentAnchorPoint != null)
            {
                // The index is the anchor's position among the same shape's anchors, in
                // m_anchorPoints order, and is used as the index into the polygon's point list; it
                // must be read before the anchor is removed from m_anchorPoints.
                var removeIndex = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
                // as gives null when the Tag's entry is not a CubicBezierPolygon; that case is
                // logged and the click ends with nothing removed.
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
                try
                {
                    if (m_currentpolygon == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException($"{DebugInfo.FormatMessage("m_currentpolygon is null")}");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return;
                }
                // A polygon at or below m_polygonMinCount points keeps all of them; the check runs
                // before any removal, so a refused delete leaves the thumb, the anchor and the
                // collections untouched.
                if (m_currentpolygon.PointCollection.Count <= m_polygonMinCount)
                {
                    return;
                }
                // The selection is cleared if it holds the thumb being removed, so it never refers
                // to an element that is no longer on the canvas.
                if (m_currentSeletedUIelement == m_currentAnchorPoint.Thumb) m_currentSeletedUIelement = null;
                m_Canvas.Children.Remove(m_currentAnchorPoint.Thumb);
                m_anchorPoints.Remove(m_currentAnchorPoint);
                m_currentpolygon.PointCollection.RemoveAt(removeIndex);
                // The control list holds two entries per point: point i owns indices 2i-1 and 2i,
                // and -1 wraps to the last entry. 2i is removed first so that 2i-1 still names the
                // same entry; with 4 points and i = 2, C4 then C3 go, leaving C0,C1,C2,C5,C6,C7,
                // and old point 3 (now point 2) owns indices 3 and 4.
                m_currentpolygon.ContrlPointCollection.RemoveAt(2 * removeIndex);
                if (removeIndex == 0)
                {
                    // For the first point the pair is index 0 and the last entry. With 4 points,
                    // removing C0 and then C7 leaves C1..C6; moving C1 to the end gives C2..C6,C1,
                    // so the new point 0 (old point 1) owns index 0 and the wrapped last slot.
                    m_currentpolygon.ContrlPointCollection.RemoveAt(m_currentpolygon.ContrlPointCollection.Count - 1);
                    m_currentpolygon.ContrlPointCollection.Move(0, m_currentpolygon.ContrlPointCollection.Count - 1);
                }
                else
                {
                    m_currentpolygon.ContrlPointCollection.RemoveAt(2 * removeIndex - 1);
                }
                // The border outline is given the polygon's updated collections, so both shapes
                // are refreshed from the same points and control points.
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                SetBezierLineVisibility(false);
                m_currentpolygon.Refresh(true);
                m_currentBezierBorder.Refresh(true);
                // マスク全体とグラデーション幅の更新
                if (m_BlendPoint.IsVisibility)
                {
                    // With the blend point shown, the shape key and the current gradation ratio
                    // are sent instead of calling UpdateMask directly.
                    string? key = m_currentpolygon.Tag.ToString();
                    if (key != null) WeakReferenceMessenger.Default.Send(key, MessageToken.ContentsMaskGradationBorder);
                    double result = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send(result.ToString(), MessageToken.ContentsMaskGradation);
                }
                else
                {
                    UpdateMask();
                }
            }
        }
    }
}
