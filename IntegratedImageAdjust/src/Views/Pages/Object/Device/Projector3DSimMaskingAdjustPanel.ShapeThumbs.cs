/*
 * Lets the user resize ellipse and image masks by dragging their corner thumbs, and delete anchor
 * points from cubic Bezier polygon masks on a canvas. Each thumb's DataContext string is matched
 * to an AnchorPoint.Key in m_anchorPoints. That anchor's Tag then selects the shape in
 * m_uiDictionary and every anchor that belongs to the same shape. While a drag runs, the resize
 * handlers move the shape's edges, the sibling thumbs and the selection border m_currentBorder.
 * DragCompleted then rebuilds the mask. The mouse-down handlers switch the toolbar to the Selector
 * tool first, because the drag handlers do nothing under any other tool. The context-menu handler
 * enables the Bezier on/off items from m_currentAnchorPoint, which the remove handler also reads.
 */
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.Views;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using static LorviZa.Utilities.LogUtils;
using Wpf.Ui.Controls;
using Point = System.Windows.Point;
using MessageBox = System.Windows.MessageBox;
using System.Drawing;
using Rectangle = System.Windows.Shapes.Rectangle;
using LorviZa.Views.Pages.Object.Device;
using CommunityToolkit.Mvvm.Messaging;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Interaction logic for Projector3DSimMaskingAdjustPanel.xaml
    /// </summary>
    public partial class Projector3DSimMaskingAdjustPanel : UiPage
    {
        #region <<<    Event handler    >>>
        /// <summary>
        /// Resizes the ellipse that owns the dragged corner thumb. Each corner moves two edges: NW
        /// moves top and left, NE top and right, SW bottom and left, SE bottom and right. Each edge
        /// is handled by its own block and is clamped to the gridContainer area, which is centred
        /// in the canvas.
        /// </summary>
        private void Thumb_Ellipse_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Under any other tool, drag deltas are ignored entirely.
            if (this.toolBar.SelectTools == SelectTools.Selector)
            {
                Thumb thumb = (Thumb)sender;

                // Single throws if no anchor, or more than one anchor, has this thumb's key.
                AnchorPoint point = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                // m_currentellipse stays set after the drag, so other handlers see the last
                // ellipse that was resized.
                m_currentellipse = (Ellipse)m_uiDictionary[point.Tag];
                var affiliates = m_anchorPoints.Where(c => c.Tag == point.Tag).ToList();

                // Position is read once, before any edge moves, so the bottom and right checks
                // below use the pre-drag top and left.
                double xPos = Canvas.GetLeft(m_currentellipse);
                double yPos = Canvas.GetTop(m_currentellipse);

                // The cast truncates toward zero, so fractional movement is dropped on every
                // event: 3.7 becomes 3 and -0.9 becomes 0.
                int intXchangestep = (int)e.HorizontalChange;
                int intYchangestep = (int)e.VerticalChange;

                double dXchangestep = intXchangestep;
                double dYchangestep = intYchangestep;

                // Top edge: the new top must stay inside the vertical band (canvasH - gridH)/2 to
                // canvasH - (canvasH - gridH)/2, and the height must stay positive. With canvas
                // 1000 and grid 600, the band is 200 to 800.
                if (point.AnchorPointType == AnchorPointType.NW || point.AnchorPointType == AnchorPointType.NE)
                {
                    if ((yPos + dYchangestep >= (this._canvas.Height - this.gridContainer.Height) / 2) &&
                    (yPos + dYchangestep <= this._canvas.Height - (this._canvas.Height - this.gridContainer.Height) / 2) &&
                        (m_currentellipse.Height - dYchangestep > 0))
                    {
                        //缩放时，图片上边缘映射点坐标移动
                        m_currentellipse.Height = m_currentellipse.Height - dYchangestep;
                        // The top is placed from the dragged thumb's current top plus the step
                        // plus half the anchor height, so the ellipse edge lands on the thumb's
                        // centre once the thumb itself moves in the loop below.
                        Canvas.SetTop(m_currentellipse, Canvas.GetTop(thumb) + dYchangestep + point.Height / 2);
                        // Both top thumbs of this shape, the dragged one included, move by the
                        // same step, so the top edge stays level.
                        for (var i = 0; i < affiliates.Count; i++)
                        {
                            if (affiliates[i].AnchorPointType == AnchorPointType.NW || affiliates[i].AnchorPointType == AnchorPointType.NE)
                            {
                                Canvas.SetTop(affiliates[i].Thumb, Canvas.GetTop(affiliates[i].Thumb) + dYchangestep);
                            }
                        }
                    }
                }
                // Left edge, mirroring the top-edge rule horizontally with gridContainer's width.
                if (point.AnchorPointType == AnchorPointType.NW || point.AnchorPointType == AnchorPointType.SW)
                {
                    if ((xPos + dXchangestep >= (this._canvas.Width - this.gridContainer.Width) / 2) &&
                        (xPos + dXchangestep <= this._canvas.Width - (this._canvas.Width - this.gridContainer.Width) / 2) &&
                        (m_currentellipse.Width - dXchangestep > 0))
                    {
                        //缩放时，图片左边缘映射点坐标移动
                        m_currentellipse.Width = m_currentellipse.Width - dXchangestep;
                        // The left edge is aligned to the thumb centre, as done for the top edge.
                        Canvas.SetLeft(m_currentellipse, Canvas.GetLeft(thumb) + dXchangestep + point.Width / 2);
                        for (var i = 0; i < affiliates.Count; i++)
                        {
                            if (affiliates[i].AnchorPointType == AnchorPointType.NW || affiliates[i].AnchorPointType == AnchorPointType.SW)
                            {
                                Canvas.SetLeft(affiliates[i].Thumb, Canvas.GetLeft(affiliates[i].Thumb) + dXchangestep);
                            }
                        }
                    }
                }
                // Bottom edge: yPos plus height is the bottom. Only the height changes, so the top
                // stays where it was.
                if (point.AnchorPointType == AnchorPointType.SE || point.AnchorPointType == AnchorPointType.SW)
                {
                    if ((yPos + m_currentellipse.Height + dYchangestep >= (this._canvas.Height - this.gridContainer.Height) / 2) &&
                    (yPos + m_currentellipse.Height + dYchangestep <= this._canvas.Height - (this._canvas.Height - this.gridContainer.Height) / 2) &&
                        (m_currentellipse.Height + dYchangestep > 0))
                    {
                        // Growing downward needs no Canvas.SetTop, because the ellipse's top is
                        // unchanged.
                        m_currentellipse.Height = m_currentellipse.Height + dYchangestep;
                        for (var i = 0; i < affiliates.Count; i++)
                        {
                            if (affiliates[i].AnchorPointType == AnchorPointType.SW || affiliates[i].AnchorPointType == AnchorPointType.SE)
                            {
                                Canvas.SetTop(affiliates[i].Thumb, Canvas.GetTop(affiliates[i].Thumb) + dYchangestep);
                            }
                        }
                    }
                }
                // Right edge: xPos plus width is the right side, and only the width changes.
                if (point.AnchorPointType == AnchorPointType.SE || point.AnchorPointType == AnchorPointType.NE)
                {
                    if ((xPos + m_currentellipse.Width + dXchangestep >= (this._canvas.Width - this.gridContainer.Width) / 2) &&
                        (xPos + m_currentellipse.Width + dXchangestep <= this._canvas.Width - (this._canvas.Width - this.gridContainer.Width) / 2) &&
                        (m_currentellipse.Width + dXchangestep > 0))
                    {
                        m_currentellipse.Width = m_currentellipse.Width + dXchangestep;
                        for (var i = 0; i < affiliates.Count; i++)
                        {
                            if (affiliates[i].AnchorPointType == AnchorPointType.SE || affiliates[i].AnchorPointType == AnchorPointType.NE)
                            {
                                Canvas.SetLeft(affiliates[i].Thumb, Canvas.GetLeft(affiliates[i].Thumb) + dXchangestep);
                            }
                        }
                    }
                }

                // The border is the ellipse plus m_borderThickness on every side. A 100-wide
                // ellipse with thickness 2 gives a 104-wide border whose left sits 2 to the left
                // of the ellipse.
                m_currentBorder.Width = m_currentellipse.Width + 2 * m_borderThickness;
                m_currentBorder.Height = m_currentellipse.Height + 2 * m_borderThickness;

                Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentellipse) - m_borderThickness);
                Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentellipse) - m_borderThickness);

                // Every anchor of the shape gets UpdateLocation after both the shape and the
                // thumbs have moved.
                foreach (var affiliate in affiliates)
                {
                    affiliate.UpdateLocation();
                }

                // While the blend point is shown, the ellipse's tag is broadcast under
                // MaskGradationBorder on every drag step, not only when the drag ends.
                if (m_BlendPoint.IsVisibility)
                {
                    string key = m_currentellipse.Tag.ToString();
                    if (key != null)
                    {
                        WeakReferenceMessenger.Default?.Send<string, string>(key, MessageToken.MaskGradationBorder);
                    }
                }
            }
        }
        /// <summary>
        /// Forcing the Selector tool here lets the following DragDelta and DragCompleted pass their
        /// tool checks.
        /// </summary>
        private void Thumb_Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.toolBar.SelectTools = SelectTools.Selector;
            Thumb_MouseLeftButtonDown(sender, e);
        }
        /// <summary>
        /// Same corner-resize logic as the ellipse handler, applied to an Image. It differs in how
        /// the border is fitted and sends no gradation message.
        /// </summary>
        private void Thumb_Image_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (this.toolBar.SelectTools == SelectTools.Selector)
            {
                Thumb thumb = (Thumb)sender;
                AnchorPoint point = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();

                // The cast throws if the shape stored under this tag is not an Image.
                m_currentImage = (System.Windows.Controls.Image)m_uiDictionary[point.Tag];
                var affiliates = m_anchorPoints.Where(c => c.Tag == point.Tag).ToList();

                double xPos = Canvas.GetLeft(m_currentImage);
                double yPos = Canvas.GetTop(m_currentImage);

                int intXchangestep = (int)e.HorizontalChange;
                int intYchangestep = (int)e.VerticalChange;

                double dXchangestep = intXchangestep;
                double dYchangestep = intYchangestep;

                if (point.AnchorPointType == AnchorPointType.NW || point.AnchorPointType == AnchorPointType.NE)
                {
                    if ((yPos + dYchangestep >= (this._canvas.Height - this.gridContainer.Height) / 2) &&
                    (yPos + dYchangestep <= this._canvas.Height - (this._canvas.Height - this.gridContainer.Height) / 2) &&
                        (m_currentImage.Height - dYchangestep > 0))
                    {
                        //缩放时，图片上边缘映射点坐标移动
                        m_currentImage.Height = m_currentImage.Height - dYchangestep;
                        // The image's top is aligned to the thumb centre, as for the ellipse.
                        Canvas.SetTop(m_currentImage, Canvas.GetTop(thumb) + dYchangestep + point.Height / 2);
                        for (var i = 0; i < affiliates.Count; i++)
                        {
                            if (affiliates[i].AnchorPointType == AnchorPointType.NW || affiliates[i].AnchorPointType == AnchorPointType.NE)
                            {
                                Canvas.SetTop(affiliates[i].Thumb, Canvas.GetTop(affiliates[i].Thumb) + dYchangestep);
                            }
                        }
                    }
                }
                if (point.AnchorPointType == AnchorPointType.NW || point.AnchorPointType == AnchorPointType.SW)
                {
                    if ((xPos + dXchangestep >= (this._canvas.Width - this.gridContainer.Width) / 2) &&
                        (xPos + dXchangestep <= this._canvas.Width - (this._canvas.Width - this.gridContainer.Width) / 2) &&
                        (m_currentImage.Width - dXchangestep > 0))
                    {
                        //缩放时，图片左边缘映射点坐标移动
                        m_currentImage.Width = m_currentImage.Width - dXchangestep;
                        // The image's left is aligned to the thumb centre.
                        Canvas.SetLeft(m_currentImage, Canvas.GetLeft(thumb) + dXchangestep + point.Width / 2);
                        for (var i = 0; i < affiliates.Count; i++)
                        {
                            if (affiliates[i].AnchorPointType == AnchorPointType.NW || affiliates[i].AnchorPointType == AnchorPointType.SW)
                            {
                                Canvas.SetLeft(affiliates[i].Thumb, Canvas.GetLeft(affiliates[i].Thumb) + dXchangestep);
                            }
                        }
                    }
                }
                if (point.AnchorPointType == AnchorPointType.SE || point.AnchorPointType == AnchorPointType.SW)
                {
                    if ((yPos + m_currentImage.Height + dYchangestep >= (this._canvas.Height - this.gridContainer.Height) / 2) &&
                    (yPos + m_currentImage.Height + dYchangestep <= this._canvas.Height - (this._canvas.Height - this.gridContainer.Height) / 2) &&
                        (m_currentImage.Height + dYchangestep > 0))
                    {
                        // Only the height changes, so the image's top stays fixed.
                        m_currentImage.Height = m_currentImage.Height + dYchangestep;
                        for (var i = 0; i < affiliates.Count; i++)
                        {
                            if (affiliates[i].AnchorPointType == AnchorPointType.SW || affiliates[i].AnchorPointType == AnchorPointType.SE)
                            {
                                Canvas.SetTop(affiliates[i].Thumb, Canvas.GetTop(affiliates[i].Thumb) + dYchangestep);
                            }
                        }
                    }
                }
                if (point.AnchorPointType == AnchorPointType.SE || point.AnchorPointType == AnchorPointType.NE)
                {
                    if ((xPos + m_currentImage.Width + dXchangestep >= (this._canvas.Width - this.gridContainer.Width) / 2) &&
                        (xPos + m_currentImage.Width + dXchangestep <= this._canvas.Width - (this._canvas.Width - this.gridContainer.Width) / 2) &&
                        (m_currentImage.Width + dXchangestep > 0))
                    {
                        // Only the width changes, so the image's left stays fixed.
                        m_currentImage.Width = m_currentImage.Width + dXchangestep;
                        for (var i = 0; i < affiliates.Count; i++)
                        {
                            if (affiliates[i].AnchorPointType == AnchorPointType.SE || affiliates[i].AnchorPointType == AnchorPointType.NE)
                            {
                                Canvas.SetLeft(affiliates[i].Thumb, Canvas.GetLeft(affiliates[i].Thumb) + dXchangestep);
                            }
                        }
                    }
                }

                // Here the border margin is m_borderThickness divided by m_ViewModel.Scale. With
                // thickness 2 and scale 2, each side gets 1, so a 100-wide image gets a 102-wide
                // border.
                m_currentBorder.Width = m_currentImage.Width + 2 * m_borderThickness / m_ViewModel.Scale;
                m_currentBorder.Height = m_currentImage.Height + 2 * m_borderThickness / m_ViewModel.Scale;

                // The offset uses the same scaled margin, so the border stays centred on the
                // image.
                Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentImage) - m_borderThickness / m_ViewModel.Scale);
                Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentImage) - m_borderThickness / m_ViewModel.Scale);

                // Thumbs are re-synced after the image and the border have moved.
                foreach (var affiliate in affiliates)
                {
                    affiliate.UpdateLocation();
                }
            }
        }
        private void Thumb_Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.toolBar.SelectTools = SelectTools.Selector;
            Thumb_MouseLeftButtonDown(sender, e);
        }
        /// <summary>
        /// Runs once a drag ends. The mask is rebuilt only if the drag moved at all, so a click
        /// without movement leaves the mask alone.
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this.toolBar.SelectTools == SelectTools.Selector)
            {
                if (e.HorizontalChange != 0 || e.VerticalChange != 0)
                {
                    if (m_BlendBorder.Visibility == Visibility.Visible)
                    {
                        // The gradation ratio is the blend border's width over m_BlendMaxWidth. A
                        // width of 150 against a maximum of 300 sends "0.5".
                        double scale = m_BlendBorder.Width / m_BlendMaxWidth;
                        WeakReferenceMessenger.Default?.Send<string, string>(scale.ToString(), MessageToken.MaskGradation);
                    }
                    UpdateMask();
                    // Passes an empty tag, unlike the remove handler, which passes the polygon's
                    // tag.
                    UpdateSeletecdMask("");
                }
            }
        }
        /// <summary>
        /// Re-labels the menu and enables only the Bezier item that matches the current anchor's
        /// state.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.ContextMenu menu = sender as System.Windows.Controls.ContextMenu;
            if (menu != null)
            {
                (menu.Items[0] as System.Windows.Controls.MenuItem).Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                (menu.Items[1] as System.Windows.Controls.MenuItem).Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                (menu.Items[2] as System.Windows.Controls.MenuItem).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                (menu.Items[3] as System.Windows.Controls.MenuItem).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");

                // Items are matched by header text, so the translated labels set above must
                // contain m_ViewModel.MenuItem_Enable or MenuItem_Disable. The Enable test runs
                // first, and items matching neither keep their current state.
                foreach (var item in menu.Items)
                {
                    if (item is System.Windows.Controls.MenuItem menuItem)
                    {
                        string menuStr = menuItem.Header.ToString();

                        if (!string.IsNullOrEmpty(menuStr))
                        {
                            if (menuStr.Contains(m_ViewModel.MenuItem_Enable))
                            {
                                // Enable is offered only when the anchor has no Bezier, and
                                // Disable only when it has one. m_currentAnchorPoint must be
                                // non-null whenever a header matches.
                                if (m_currentAnchorPoint.IsEnableBezier)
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
                                if (m_currentAnchorPoint.IsEnableBezier)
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
                            // An empty header is thrown and caught at once, only so that it is
                            // logged with location info. The loop then goes on with the next item.
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage($"{nameof(menuStr)} is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex, null);
                            }
                        }
                    }
                    else
                    {
                        // Items that are not MenuItems, such as separators, are logged the same
                        // way and skipped.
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
            }
        }
        /// <summary>
        /// Deletes the right-clicked anchor from its Bezier polygon and from the canvas, along with
        /// the two control points tied to it.
        /// </summary>
        private void Thumb_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (m_currentAnchorPoint != null)
            {
                // rIndex is the anchor's position among anchors of the same tag, in m_anchorPoints
                // order. That order must match the polygon's PointCollection order.
                int rIndex = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
                // The as-cast gives null when the shape is not a CubicBezierPolygon, for example
                // an ellipse or an image, and the handler then logs and returns.
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;

                try
                {
                    DebugInfo.GetLocation();
                    if (m_currentpolygon == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage($"{nameof(m_currentpolygon)} is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                    return;
                }

                // A polygon never drops below m_polygonMinCount points, and at that count the
                // click does nothing.
                if (m_currentpolygon.PointCollection.Count <= m_polygonMinCount) return;

                // Clears the selection first, so it does not keep a thumb that is no longer on the
                // canvas.
                if (m_currentSeletedUIelement == m_currentAnchorPoint.Thumb) m_currentSeletedUIelement = null;
                m_Canvas.Children.Remove(m_currentAnchorPoint.Thumb);
                m_anchorPoints.Remove(m_currentAnchorPoint);

                // Control points are laid out so that anchor i owns entries 2i-1 and 2i, with
                // anchor 0's first entry wrapping to the end. Removing entry 2i here, then 2i-1
                // below, drops exactly that pair.
                m_currentpolygon.PointCollection.RemoveAt(rIndex);
                m_currentpolygon.ContrlPointCollection.RemoveAt(2 * rIndex);

                // For anchor 0 the pair is entry 0 and the last entry. With 4 anchors, c0..c7
                // become c1..c7 and then c1..c6. Moving c1 to the end gives c2..c6,c1, which
                // restores the layout for the new anchor 0 (old anchor 1: c1 and c2).
                if (rIndex == 0)
                {
                    m_currentpolygon.ContrlPointCollection.RemoveAt(m_currentpolygon.ContrlPointCollection.Count - 1);
                    m_currentpolygon.ContrlPointCollection.Move(0, m_currentpolygon.ContrlPointCollection.Count - 1);
                }
                else
                {
                    // After 2i was removed, 2i-1 still points at the anchor's other control. With
                    // 4 anchors and rIndex 2, c4 and then c3 go, leaving c0,c1,c2,c5,c6,c7.
                    m_currentpolygon.ContrlPointCollection.RemoveAt(2 * rIndex - 1);
                }

                // The Bezier border is given the polygon's updated collections, so both are
                // refreshed from the same points.
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;

                SetBezierLineVisibility(false);
                m_currentpolygon.Refresh(true);
                m_currentBezierBorder.Refresh(true);

                // With blending shown, the tag and the current gradation ratio are broadcast, as
                // in the other handlers. Otherwise the mask and the selected mask are rebuilt
                // directly for this polygon's tag.
                if (m_BlendPoint.IsVisibility)
                {
                    string key = m_currentpolygon.Tag.ToString();
                    if (key != null)
                    {
                        WeakReferenceMessenger.Default?.Send<string, string>(key, MessageToken.MaskGradationBorder);
                    }

                    double scale = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default?.Send<string, string>(scale.ToString(), MessageToken.MaskGradation);
                }
                else
                {
                    UpdateMask();
                    UpdateSeletecdMask(m_currentpolygon.Tag.ToString());
                }
            }
        }
        #endregion
    }
}
