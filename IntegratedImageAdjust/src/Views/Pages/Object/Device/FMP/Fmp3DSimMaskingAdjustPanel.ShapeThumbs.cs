/*
 * Handles mouse work on a masking canvas. Dragging a corner thumb of an ellipse or image resizes
 * that shape inside the centered container area, and a finished drag rebuilds the mask. Opening
 * the context menu enables its Bezier items from the current anchor's state, and a menu command
 * removes one polygon vertex. Each shape is found through m_uiDictionary by the Tag it shares with
 * its AnchorPoint entries in m_anchorPoints, while the m_current* fields hold the shape being
 * edited. The mouse-down handlers force Selector mode before delegating, which the drag handlers
 * require. Gradation changes go out through WeakReferenceMessenger under MessageToken keys.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Data;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimMaskingAdjustPanel
    {
        /// <summary>
        /// Thumb_Ellipse_DragDelta
        /// </summary>
        private void Thumb_Ellipse_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Drags in any other tool mode are ignored, so the ellipse keeps its size.
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                Thumb thumb = (Thumb)sender;
                // The thumb's DataContext text is matched against anchor keys. Single throws
                // unless exactly one anchor has that key, so keys must stay unique.
                AnchorPoint anchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                m_currentellipse = (Ellipse)m_uiDictionary[anchorPoint.Tag];
                // Every anchor of the same shape, the dragged one included. Those on a moved edge
                // are shifted below, and all of them are relocated at the end.
                List<AnchorPoint> list = m_anchorPoints.Where(c => c.Tag == anchorPoint.Tag).ToList();
                // These are positions before any change. The bottom and right checks add the
                // current size to them to get the far edges.
                double left = Canvas.GetLeft(m_currentellipse);
                double top = Canvas.GetTop(m_currentellipse);

                // Deltas are truncated toward zero to whole units, so 3.7 becomes 3 and -2.9
                // becomes -2, and sub-unit movement changes nothing.
                double horizontalChange = (int)e.HorizontalChange;
                double verticalChange = (int)e.VerticalChange;
                // Top edge, moved by NW or NE. The new top must stay inside the band the centered
                // gridContainer covers: with canvas height 1000 and grid 800 the margin is 100, so
                // top must stay within 100..900. The height must also remain positive.
                if ((anchorPoint.AnchorPointType == AnchorPointType.NW || anchorPoint.AnchorPointType == AnchorPointType.NE) &&
                    top + verticalChange >= (_canvas.Height - gridContainer.Height) / 2 &&
                    top + verticalChange <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 &&
                    m_currentellipse.Height - verticalChange > 0)
                {
                    // Dragging up gives a negative delta, so the height grows: 200 with delta -10
                    // becomes 210.
                    m_currentellipse.Height -= verticalChange;
                    // The dragged thumb has not moved yet. Its old top plus the delta plus half
                    // the anchor height puts the shape's top on the thumb's new center.
                    Canvas.SetTop(m_currentellipse, Canvas.GetTop(thumb) + verticalChange + anchorPoint.Height / 2);
                    // Both top-corner thumbs, the dragged one included, shift by the same delta.
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].AnchorPointType == AnchorPointType.NW ||
                            list[i].AnchorPointType == AnchorPointType.NE)
                        {
                            Canvas.SetTop(list[i].Thumb, Canvas.GetTop(list[i].Thumb) + verticalChange);
                        }
                    }
                }
                // Left edge, moved by NW or SW, with the same band check applied horizontally and
                // a positive width required.
                if ((anchorPoint.AnchorPointType == AnchorPointType.NW || anchorPoint.AnchorPointType == AnchorPointType.SW) &&
                    left + horizontalChange >= (_canvas.Width - gridContainer.Width) / 2 &&
                    left + horizontalChange <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 &&
                    m_currentellipse.Width - horizontalChange > 0)
                {
                    m_currentellipse.Width -= horizontalChange;
                    // Same centering as for the top edge: the old thumb left plus the delta plus
                    // half the anchor width.
                    Canvas.SetLeft(m_currentellipse, Canvas.GetLeft(thumb) + horizontalChange + anchorPoint.Width / 2);
                    for (int j = 0; j < list.Count; j++)
                    {
                        if (list[j].AnchorPointType == AnchorPointType.NW ||
                            list[j].AnchorPointType == AnchorPointType.SW)
                        {
                            Canvas.SetLeft(list[j].Thumb, Canvas.GetLeft(list[j].Thumb) + horizontalChange);
                        }
                    }
                }
                // Bottom edge, moved by SE or SW; the far edge is top plus height plus delta. Each
                // corner matches exactly one vertical and one horizontal branch, so the height
                // tested here was not changed by the top branch.
                if ((anchorPoint.AnchorPointType == AnchorPointType.SE || anchorPoint.AnchorPointType == AnchorPointType.SW) &&
                    top + m_currentellipse.Height + verticalChange >= (_canvas.Height - gridContainer.Height) / 2 &&
                    top + m_currentellipse.Height + verticalChange <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 &&
                    m_currentellipse.Height + verticalChange > 0)
                {
                    // The top stays where it is, so only the height changes and only the bottom
                    // thumbs follow.
                    m_currentellipse.Height += verticalChange;
                    for (int k = 0; k < list.Count; k++)
                    {
                        if (list[k].AnchorPointType == AnchorPointType.SW ||
                            list[k].AnchorPointType == AnchorPointType.SE)
                        {
                            Canvas.SetTop(list[k].Thumb, Canvas.GetTop(list[k].Thumb) + verticalChange);
                        }
                    }

                }
                // Right edge, moved by SE or NE, tested the same way against left plus width.
                if ((anchorPoint.AnchorPointType == AnchorPointType.SE || anchorPoint.AnchorPointType == AnchorPointType.NE) &&
                    left + m_currentellipse.Width + horizontalChange >= (_canvas.Width - gridContainer.Width) / 2 &&
                    left + m_currentellipse.Width + horizontalChange <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 &&
                    m_currentellipse.Width + horizontalChange > 0)
                {
                    m_currentellipse.Width += horizontalChange;
                    for (int l = 0; l < list.Count; l++)
                    {
                        if (list[l].AnchorPointType == AnchorPointType.SE ||
                            list[l].AnchorPointType == AnchorPointType.NE)
                        {
                            Canvas.SetLeft(list[l].Thumb, Canvas.GetLeft(list[l].Thumb) + horizontalChange);
                        }
                    }
                }

                // The border surrounds the ellipse by m_borderThickness on every side. It is
                // therefore two thicknesses larger in each dimension and offset one thickness up
                // and left.
                m_currentBorder.Width = m_currentellipse.Width + 2 * m_borderThickness;
                m_currentBorder.Height = m_currentellipse.Height + 2 * m_borderThickness;
                Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentellipse) - m_borderThickness);
                Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentellipse) - m_borderThickness);
                // Each anchor of the shape recomputes its placement from the new geometry.
                foreach (AnchorPoint anchorPoint3 in list)
                {
                    anchorPoint3.UpdateLocation();
                }
                //Update linked MaskSoftGradation and MaskBorderGradation
                if (m_BlendPoint.IsVisibility)
                {
                    // The shape's tag identifies it to the gradation receivers; nothing is sent
                    // when the tag text is null.
                    string? message = m_currentellipse.Tag.ToString();
                    if (message != null)
                    {
                        WeakReferenceMessenger.Default.Send(message, MessageToken.MaskGradationBorder);
                    }
                }
            }
        }

        /// <summary>
        /// Thumb_Ellipse_MouseLeftButtonDown
        /// </summary>
        private void Thumb_Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Forcing Selector before the shared handler lets the following DragDelta pass its
            // mode check.
            toolBar.SelectTools = SelectTools.Selector;
            Thumb_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// Thumb_Image_DragDelta
        /// </summary>
        private void Thumb_Image_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Same edge-by-edge resize as the ellipse handler, applied to an image. It differs
            // only in border sizing and sends no gradation message.
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                Thumb thumb = (Thumb)sender;
                AnchorPoint anchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                m_currentImage = (Image)m_uiDictionary[anchorPoint.Tag];
                List<AnchorPoint> list = m_anchorPoints.Where(c => c.Tag == anchorPoint.Tag).ToList();
                double left = Canvas.GetLeft(m_currentImage);
                double top = Canvas.GetTop(m_currentImage);

                // Truncated the same way as for the ellipse, so fractional drags of under one unit
                // are dropped.
                double horizontalChange = (int)e.HorizontalChange;
                double verticalChange = (int)e.VerticalChange;
                if ((anchorPoint.AnchorPointType == AnchorPointType.NW || anchorPoint.AnchorPointType == AnchorPointType.NE) &&
                    top + verticalChange >= (_canvas.Height - gridContainer.Height) / 2 &&
                    top + verticalChange <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 &&
                    m_currentImage.Height - verticalChange > 0)
                {
                    m_currentImage.Height -= verticalChange;
                    // The shape's top is placed on the new center of the dragged thumb before that
                    // thumb itself is shifted.
                    Canvas.SetTop(m_currentImage, Canvas.GetTop(thumb) + verticalChange + anchorPoint.Height / 2);
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].AnchorPointType == AnchorPointType.NW ||
                            list[i].AnchorPointType == AnchorPointType.NE)
                        {
                            Canvas.SetTop(list[i].Thumb, Canvas.GetTop(list[i].Thumb) + verticalChange);
                        }
                    }
                }
                if ((anchorPoint.AnchorPointType == AnchorPointType.NW || anchorPoint.AnchorPointType == AnchorPointType.SW) &&
                    left + horizontalChange >= (_canvas.Width - gridContainer.Width) / 2 &&
                    left + horizontalChange <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 &&
                    m_currentImage.Width - horizontalChange > 0)
                {
                    m_currentImage.Width -= horizontalChange;
                    // Left edge follows the thumb's center the same way, using half the anchor
                    // width.
                    Canvas.SetLeft(m_currentImage, Canvas.GetLeft(thumb) + horizontalChange + anchorPoint.Width / 2);
                    for (int j = 0; j < list.Count; j++)
                    {
                        if (list[j].AnchorPointType == AnchorPointType.NW ||
                            list[j].AnchorPointType == AnchorPointType.SW)
                        {
                            Canvas.SetLeft(list[j].Thumb, Canvas.GetLeft(list[j].Thumb) + horizontalChange);
                        }
                    }
                }
                if ((anchorPoint.AnchorPointType == AnchorPointType.SE || anchorPoint.AnchorPointType == AnchorPointType.SW) &&
                    top + m_currentImage.Height + verticalChange >= (_canvas.Height - gridContainer.Height) / 2 &&
                    top + m_currentImage.Height + verticalChange <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 &&
                    m_currentImage.Height + verticalChange > 0)
                {
                    m_currentImage.Height += verticalChange;
                    for (int k = 0; k < list.Count; k++)
                    {
                        if (list[k].AnchorPointType == AnchorPointType.SW ||
                            list[k].AnchorPointType == AnchorPointType.SE)
                        {
                            Canvas.SetTop(list[k].Thumb, Canvas.GetTop(list[k].Thumb) + verticalChange);
                        }
                    }

                }
                if ((anchorPoint.AnchorPointType == AnchorPointType.SE || anchorPoint.AnchorPointType == AnchorPointType.NE) &&
                    left + m_currentImage.Width + horizontalChange >= (_canvas.Width - gridContainer.Width) / 2 &&
                    left + m_currentImage.Width + horizontalChange <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 &&
                    m_currentImage.Width + horizontalChange > 0)
                {
                    m_currentImage.Width += horizontalChange;
                    for (int l = 0; l < list.Count; l++)
                    {
                        if (list[l].AnchorPointType == AnchorPointType.SE ||
                            list[l].AnchorPointType == AnchorPointType.NE)
                        {
                            Canvas.SetLeft(list[l].Thumb, Canvas.GetLeft(list[l].Thumb) + horizontalChange);
                        }
                    }
                }

                //Update BlendBoard with real zoom
                double zoom = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "Scale")!;
                // The border offset is divided by the view model's Scale, read by field name, so
                // it shrinks as Scale grows. With thickness 4 and Scale 2 the border sits 2 units
                // out per side and is 4 wider than the image. A missing or non-double Scale makes
                // the cast throw.
                m_currentBorder.Width = m_currentImage.Width + 2 * m_borderThickness / zoom;
                m_currentBorder.Height = m_currentImage.Height + 2 * m_borderThickness / zoom;
                Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentImage) - m_borderThickness / zoom);
                Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentImage) - m_borderThickness / zoom);
                // Anchors are relocated after the border so every handle of the image matches its
                // final size.
                foreach (AnchorPoint anchorPoint3 in list)
                {
                    anchorPoint3.UpdateLocation();
                }
            }
        }

        /// <summary>
        /// Thumb_Image_MouseLeftButtonDown
        /// </summary>
        private void Thumb_Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            toolBar.SelectTools = SelectTools.Selector;
            Thumb_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// Drag completed
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Only Selector-mode drags finish an edit.
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                // A drag that ends where it started changes nothing, so the mask is not rebuilt.
                if (e.HorizontalChange != 0 || e.VerticalChange != 0)
                {
                    if(m_BlendBorder.Visibility == Visibility.Visible)
                    { 
                        // Gradation is reported as the blend border's fraction of its maximum
                        // width; a width of 30 out of 120 sends 0.25 as text.
                        double percent = m_BlendBorder.Width / m_BlendMaxWidth;
                        WeakReferenceMessenger.Default.Send(percent.ToString(), MessageToken.MaskGradation);
                    }
                    // The mask is rebuilt after the geometry is final, and then the selected mask
                    // is refreshed with an empty name.
                    UpdateMask();
                    UpdateSeletecdMask("");
                }
            }
        }

        /// <summary>
        /// コンテキストメニューの表示内容を設定
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The enable and disable captions come from view model fields read by name. The loop
            // below compares them against each header to tell the two Bezier items apart.
            string enableStr = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_Enable")!;
            string disableStr = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_Disable")!;
            // Headers of the first four items are set from language texts. The casts throw if
            // there are fewer than four items or one of them is not a MenuItem.
            if (sender is ContextMenu contextMenu)
            {
                ((MenuItem)contextMenu.Items[0]).Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                ((MenuItem)contextMenu.Items[1]).Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                ((MenuItem)contextMenu.Items[2]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                ((MenuItem)contextMenu.Items[3]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");
                // Each header is tested for the enable caption first and the disable caption
                // second, so a header containing both is treated as the enable item.
                foreach (var item in contextMenu.Items)
                {
                    if (item is MenuItem menuItem)
                    {
                        string? menuStr = menuItem.Header.ToString();
                        if (!string.IsNullOrEmpty(menuStr))
                        { 
                            if (menuStr.Contains(enableStr))
                            {
                                // Enable is clickable only while the current anchor's Bezier is
                                // off, and disable only while it is on, so exactly one of the pair
                                // is available. m_currentAnchorPoint must be set before the menu
                                // opens.
                                if (m_currentAnchorPoint.IsEnableBezier)
                                {
                                    menuItem.IsEnabled = false;
                                }
                                else
                                {
                                    menuItem.IsEnabled = true;
                                }
                            }
                            else if (menuStr.Contains(disableStr))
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
                            // An empty header is logged by throwing and catching at once, and the
                            // loop continues with the next item.
                            try
                            {
                                Utilities.DebugInfo.GetLocation();
                                throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("menuStr is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                Utilities.LogUtils.Error(ex);
                            }
                        }
                    }
                        else
                    {
                        // Items that are not MenuItem are logged the same way and left unchanged.
                        try
                        {
                            Utilities.DebugInfo.GetLocation();
                            throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("menuItem is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            Utilities.LogUtils.Error(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 多角形の中の頂点を削除
        /// </summary>
        private void Thumb_Remove_Click(object sender, RoutedEventArgs e)
        {
            // With no current anchor the click does nothing.
            if (m_currentAnchorPoint != null)
            {
                // The anchor's position among anchors of the same shape serves as the vertex
                // index. m_anchorPoints must therefore keep each shape's anchors in the same order
                // as its PointCollection.
                int vertexIndex = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
                // The as cast yields null for a shape that is not a CubicBezierPolygon; that case
                // is logged and the click ends.
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
                try
                {
                    if (m_currentpolygon == null)
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("m_currentpolygon is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    Utilities.LogUtils.Error(ex);
                    return;
                }
                // A polygon at or below m_polygonMinCount vertices keeps all its points.
                if (m_currentpolygon.PointCollection.Count <= m_polygonMinCount)
                {
                    return;
                }
                // The selection reference is cleared when it points at the thumb about to leave
                // the canvas.
                if (m_currentSeletedUIelement == m_currentAnchorPoint.Thumb) m_currentSeletedUIelement = null;
                m_Canvas.Children.Remove(m_currentAnchorPoint.Thumb);
                m_anchorPoints.Remove(m_currentAnchorPoint);
                m_currentpolygon.PointCollection.RemoveAt(vertexIndex);
                // Each vertex owns two control points, so the list stays at twice the point count.
                // Index 2i is removed before 2i-1 so the lower index is still valid; for vertex 2
                // of four, c4 then c3 go, leaving c0,c1,c2,c5,c6,c7.
                m_currentpolygon.ContrlPointCollection.RemoveAt(2 * vertexIndex);
                // For vertex 0 the partner control point wraps around to the last one. With
                // c0..c7, c0 goes, then c7, then c1 moves to the end, giving c2,c3,c4,c5,c6,c1.
                if (vertexIndex == 0)
                {
                    m_currentpolygon.ContrlPointCollection.RemoveAt(m_currentpolygon.ContrlPointCollection.Count - 1);
                    m_currentpolygon.ContrlPointCollection.Move(0, m_currentpolygon.ContrlPointCollection.Count - 1);
                }
                else
                {
                    m_currentpolygon.ContrlPointCollection.RemoveAt(2 * vertexIndex - 1);
                }
                // The border outline takes the polygon's updated collections, so both draw the
                // same shape after the refreshes below.
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                SetBezierLineVisibility(false);
                m_currentpolygon.Refresh(true);
                m_currentBezierBorder.Refresh(true);
                //Update linked MaskSoftGradation and MaskBorderGradation
                if (m_BlendPoint.IsVisibility)
                {
                    // With a gradation showing, the tag and the current width fraction are sent so
                    // the linked gradations follow the new outline. Otherwise the mask is rebuilt
                    // directly and the polygon is selected by its tag.
                    string? message = m_currentpolygon.Tag.ToString();
                    if (message != null)
                    {
                        WeakReferenceMessenger.Default.Send(message, MessageToken.MaskGradationBorder);
                    }
                    double percent = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send(percent.ToString(), MessageToken.MaskGradation);
                }
                else
                {
                    UpdateMask();
                    UpdateSeletecdMask(m_currentpolygon.Tag.ToString()!);
                }
            }
        }
    }
}
