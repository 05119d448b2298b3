/*
 * Handles mouse work on the corner handles of mask shapes and on the point context menu. While the
 * selector tool is active, dragging a corner thumb resizes the ellipse or image it belongs to and
 * moves the sibling thumbs on the same edges. It then refits the selection border around the
 * shape, and when the drag ends with some movement the mask is rebuilt. Anchors are found from a
 * thumb through its DataContext string, which must equal exactly one anchor Key, and are tied to a
 * shape through their Tag, which keys m_uiDictionary. The context menu handlers relabel and enable
 * the bezier items for m_currentAnchorPoint and remove that point, with its two control points,
 * from its polygon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorviZa.Controls;
using System.Xml.Serialization;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using LorviZa.ViewModels;
using LorviZa.Utilities;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using LorviZa.ViewModels.Messager;
using System.ComponentModel.DataAnnotations;
using LorviZa.Views.Windows;

namespace LorviZa.Views.Pages
{
    public partial class FmpMaskingAdjustPanel
    {
        /// <summary>
        /// ドラッグ処理
        /// </summary>
        private void Thumb_Ellipse_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Only the selector tool resizes; with any other tool the drag delta is ignored.
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                Thumb thumb = (Thumb)sender;
                // Single throws unless exactly one anchor has a Key equal to the thumb's
                // DataContext string, so each thumb needs a unique key.
                AnchorPoint anchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                // The anchor Tag both keys the shape in m_uiDictionary and groups that shape's
                // corner anchors; the cast fails if the tag names a shape that is not an Ellipse.
                m_currentellipse = (Ellipse)m_uiDictionary[anchorPoint.Tag];
                //現在のアンカーポイントのアンカーポイントリスト
                List<AnchorPoint> currentAnchorPoints = m_anchorPoints.Where(c => c.Tag == anchorPoint.Tag).ToList();

                // left and top are read once before any change, so the bottom and right checks
                // below use the pre-drag values even if the top or left edge already moved in this
                // same event.
                double left = Canvas.GetLeft(m_currentellipse);
                double top = Canvas.GetTop(m_currentellipse);
                // Deltas are truncated toward zero, so movement under one pixel is dropped: 2.7
                // becomes 2 and -0.6 becomes 0.
                int h = (int)e.HorizontalChange;
                int v = (int)e.VerticalChange;
                double c = h;
                double r = v;
                // 上部
                if (anchorPoint.AnchorPointType == AnchorPointType.NW || anchorPoint.AnchorPointType == AnchorPointType.NE)
                {
                    // The new top must stay inside the vertical band that the centered grid
                    // container covers on the canvas: canvas height 800 and grid height 600 allow
                    // 100 to 700. The height must also stay positive, so dragging the top edge
                    // past the bottom is refused. Each axis is checked on its own, so a corner
                    // drag can move one edge while the other is rejected.
                    if ((top + r >= (_canvas.Height - gridContainer.Height) / 2 && top + r <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 && m_currentellipse.Height - r > 0))
                    {
                        m_currentellipse.Height -= r;
                        // The thumb's top is read before the loop below moves it, so thumb top + r
                        // is its new top, and adding half the anchor height puts the ellipse edge
                        // at the thumb's centre.
                        Canvas.SetTop(m_currentellipse, Canvas.GetTop(thumb) + r + anchorPoint.Height / 2);
                        // Both top-corner thumbs move by r so the two handles on that edge stay
                        // level; the bottom thumbs are left alone.
                        for (int i = 0; i < currentAnchorPoints.Count; i++)
                        {
                            if ((currentAnchorPoints[i].AnchorPointType == AnchorPointType.NW || currentAnchorPoints[i].AnchorPointType == AnchorPointType.NE))
                            {
                                Canvas.SetTop(currentAnchorPoints[i].Thumb, Canvas.GetTop(currentAnchorPoints[i].Thumb) + r);
                            }
                        }
                    }
                }
                // 左部
                if (anchorPoint.AnchorPointType == AnchorPointType.NW || anchorPoint.AnchorPointType == AnchorPointType.SW)
                {
                    // Same band rule across: canvas width 1000 and grid width 800 allow a left
                    // edge from 100 to 900, and the width must stay positive.
                    if ((left + c >= (_canvas.Width - gridContainer.Width) / 2 && left + c <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 && m_currentellipse.Width - c > 0))
                    {
                        m_currentellipse.Width -= c;
                        Canvas.SetLeft(m_currentellipse, Canvas.GetLeft(thumb) + c + anchorPoint.Width / 2);
                        for (int i = 0; i < currentAnchorPoints.Count; i++)
                        {
                            if ((currentAnchorPoints[i].AnchorPointType == AnchorPointType.NW || currentAnchorPoints[i].AnchorPointType == AnchorPointType.SW))
                            {
                                Canvas.SetLeft(currentAnchorPoints[i].Thumb, Canvas.GetLeft(currentAnchorPoints[i].Thumb) + c);
                            }
                        }
                    }
                }
                // 下部
                if (anchorPoint.AnchorPointType == AnchorPointType.SE || anchorPoint.AnchorPointType == AnchorPointType.SW)
                {
                    // Dragging the bottom edge changes only the height, because the Canvas top
                    // stays fixed. The new bottom, top + height + r, must lie in the same vertical
                    // band.
                    if ((top + m_currentellipse.Height + r >= (_canvas.Height - gridContainer.Height) / 2 && top + m_currentellipse.Height + r <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 && m_currentellipse.Height + r > 0))
                    {
                        m_currentellipse.Height += r;
                        for (int i = 0; i < currentAnchorPoints.Count; i++)
                        {
                            if ((currentAnchorPoints[i].AnchorPointType == AnchorPointType.SW || currentAnchorPoints[i].AnchorPointType == AnchorPointType.SE))
                            {
                                Canvas.SetTop(currentAnchorPoints[i].Thumb, Canvas.GetTop(currentAnchorPoints[i].Thumb) + r);
                            }
                        }
                    }
                }
                // 右部
                if (anchorPoint.AnchorPointType == AnchorPointType.SE || anchorPoint.AnchorPointType == AnchorPointType.NE)
                {
                    // Dragging the right edge changes only the width, because the left stays
                    // fixed. The new right edge must stay inside the horizontal band.
                    if ((left + m_currentellipse.Width + c >= (_canvas.Width - gridContainer.Width) / 2 && left + m_currentellipse.Width + c <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 && m_currentellipse.Width + c > 0))
                    {
                        m_currentellipse.Width += c;
                        for (int i = 0; i < currentAnchorPoints.Count; i++)
                        {
                            if ((currentAnchorPoints[i].AnchorPointType == AnchorPointType.SE || currentAnchorPoints[i].AnchorPointType == AnchorPointType.NE))
                            {
                                Canvas.SetLeft(currentAnchorPoints[i].Thumb, Canvas.GetLeft(currentAnchorPoints[i].Thumb) + c);
                            }
                        }
                    }
                }
                //エリアの位置更新
                m_currentBorder.Width = m_currentellipse.Width + 2 * m_borderThickness;
                // The border wraps the ellipse with m_borderThickness on every side: a 200x100
                // ellipse with thickness 3 gets a 206x106 border placed 3 left and 3 above it.
                m_currentBorder.Height = m_currentellipse.Height + 2 * m_borderThickness;
                Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentellipse) - m_borderThickness);
                Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentellipse) - m_borderThickness);

                // Each anchor of the shape is refreshed only after all thumb positions and the
                // border are final.
                foreach (AnchorPoint anchor in currentAnchorPoints)
                {
                    anchor.UpdateLocation();
                }
                // With the blend point shown, the ellipse's tag is sent so gradation border
                // listeners follow the resized shape; a null tag string sends nothing.
                if (m_BlendPoint.IsVisibility)
                {
                    string? key = m_currentellipse.Tag.ToString();
                    if (key != null)
                    {
                        WeakReferenceMessenger.Default.Send(key, MessageToken.MaskGradationBorder);
                    }
                }

            }
        }

        /// <summary>
        /// Switching to the selector first lets the drag that follows pass the tool check in
        /// Thumb_Ellipse_DragDelta; the rest of the press goes to Thumb_MouseLeftButtonDown.
        /// </summary>
        private void Thumb_Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            toolBar.SelectTools = SelectTools.Selector;
            Thumb_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// Resizes Image shapes with the same band, positive-size and sibling-thumb rules as
        /// Thumb_Ellipse_DragDelta, but scales the border gap and sends no gradation message.
        /// </summary>
        private void Thumb_Image_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                Thumb thumb = (Thumb)sender;
                AnchorPoint anchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                // The cast fails if the anchor's tag names a shape that is not an Image.
                m_currentImage = (Image)m_uiDictionary[anchorPoint.Tag];
                //現在のアンカーポイントのアンカーポイントリスト
                List<AnchorPoint> currentAnchorPoints = m_anchorPoints.Where(c => c.Tag == anchorPoint.Tag).ToList();

                double left = Canvas.GetLeft(m_currentImage);
                double top = Canvas.GetTop(m_currentImage);
                int h = (int)e.HorizontalChange;
                int v = (int)e.VerticalChange;
                double c = h;
                double r = v;
                // 上部
                if (anchorPoint.AnchorPointType == AnchorPointType.NW || anchorPoint.AnchorPointType == AnchorPointType.NE)
                {
                    if ((top + r >= (_canvas.Height - gridContainer.Height) / 2 && top + r <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 && m_currentImage.Height - r > 0))
                    {
                        m_currentImage.Height -= r;
                        Canvas.SetTop(m_currentImage, Canvas.GetTop(thumb) + r + anchorPoint.Height / 2);
                        for (int i = 0; i < currentAnchorPoints.Count; i++)
                        {
                            if ((currentAnchorPoints[i].AnchorPointType == AnchorPointType.NW || currentAnchorPoints[i].AnchorPointType == AnchorPointType.NE))
                            {
                                Canvas.SetTop(currentAnchorPoints[i].Thumb, Canvas.GetTop(currentAnchorPoints[i].Thumb) + r);
                            }
                        }
                    }
                }
                // 左部
                if (anchorPoint.AnchorPointType == AnchorPointType.NW || anchorPoint.AnchorPointType == AnchorPointType.SW)
                {
                    if ((left + c >= (_canvas.Width - gridContainer.Width) / 2 && left + c <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 && m_currentImage.Width - c > 0))
                    {
                        m_currentImage.Width -= c;
                        Canvas.SetLeft(m_currentImage, Canvas.GetLeft(thumb) + c + anchorPoint.Width / 2);
                        for (int i = 0; i < currentAnchorPoints.Count; i++)
                        {
                            if ((currentAnchorPoints[i].AnchorPointType == AnchorPointType.NW || currentAnchorPoints[i].AnchorPointType == AnchorPointType.SW))
                            {
                                Canvas.SetLeft(currentAnchorPoints[i].Thumb, Canvas.GetLeft(currentAnchorPoints[i].Thumb) + c);
                            }
                        }
                    }
                }
                // 下部
                if (anchorPoint.AnchorPointType == AnchorPointType.SE || anchorPoint.AnchorPointType == AnchorPointType.SW)
                {
                    if ((top + m_currentImage.Height + r >= (_canvas.Height - gridContainer.Height) / 2 && top + m_currentImage.Height + r <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 && m_currentImage.Height + r > 0))
                    {
                        m_currentImage.Height += r;
                        for (int i = 0; i < currentAnchorPoints.Count; i++)
                        {
                            if ((currentAnchorPoints[i].AnchorPointType == AnchorPointType.SW || currentAnchorPoints[i].AnchorPointType == AnchorPointType.SE))
                            {
                                Canvas.SetTop(currentAnchorPoints[i].Thumb, Canvas.GetTop(currentAnchorPoints[i].Thumb) + r);
                            }
                        }
                    }
                }
                // 右部
                if (anchorPoint.AnchorPointType == AnchorPointType.SE || anchorPoint.AnchorPointType == AnchorPointType.NE)
                {
                    if ((left + m_currentImage.Width + c >= (_canvas.Width - gridContainer.Width) / 2 && left + m_currentImage.Width + c <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 && m_currentImage.Width + c > 0))
                    {
                        m_currentImage.Width += c;
                        for (int i = 0; i < currentAnchorPoints.Count; i++)
                        {
                            if ((currentAnchorPoints[i].AnchorPointType == AnchorPointType.SE || currentAnchorPoints[i].AnchorPointType == AnchorPointType.NE))
                            {
                                Canvas.SetLeft(currentAnchorPoints[i].Thumb, Canvas.GetLeft(currentAnchorPoints[i].Thumb) + c);
                            }
                        }
                    }
                }
                //エリアの位置更新
                m_currentBorder.Width = m_currentImage.Width + 2 * m_borderThickness / m_ViewModel.Scale;
                // Here the border gap is divided by m_ViewModel.Scale: thickness 4 at Scale 2 adds
                // 2 per side, so a 300-wide image gets a 304-wide border placed 2 to its left.
                m_currentBorder.Height = m_currentImage.Height + 2 * m_borderThickness / m_ViewModel.Scale;
                Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentImage) - m_borderThickness / m_ViewModel.Scale);
                Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentImage) - m_borderThickness / m_ViewModel.Scale);

                // Anchors are refreshed after the image and its border are placed, as in the
                // ellipse handler.
                foreach (AnchorPoint anchor in currentAnchorPoints)
                {
                    anchor.UpdateLocation();
                }
            }
        }

        /// <summary>
        /// Same as the ellipse press: select the selector tool, then run the shared press handler.
        /// </summary>
        private void Thumb_Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            toolBar.SelectTools = SelectTools.Selector;
            Thumb_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// ドラッグ終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                // A press that is released with no horizontal or vertical change skips the mask
                // rebuild.
                if (e.HorizontalChange != 0 || e.VerticalChange != 0)
                {
                    if (m_BlendBorder.Visibility == Visibility.Visible)
                    {
                        // The gradation ratio is the blend border width over its maximum: width 50
                        // with maximum 200 sends 0.25, turned into text by ToString with the
                        // current culture.
                        double ratio = m_BlendBorder.Width / m_BlendMaxWidth;
                        WeakReferenceMessenger.Default.Send(ratio.ToString(), MessageToken.MaskGradation);
                    }
                    // The mask is rebuilt for the new shape size before the selected-mask view is
                    // refreshed.
                    UpdateMask();
                    UpdateSeletecdMask("");
                }
            }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu? contextMenu = sender as ContextMenu;
            // The first four items must be MenuItems in the order add point, delete point, enable
            // bezier, disable bezier; their headers are reset to localized text each time the menu
            // opens.
            if (contextMenu != null)
            {
                (contextMenu.Items[0] as MenuItem)!.Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
                (contextMenu.Items[1] as MenuItem)!.Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
                (contextMenu.Items[2] as MenuItem)!.Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
                (contextMenu.Items[3] as MenuItem)!.Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");

                // Items are matched by whether the header contains the view model's enable or
                // disable text, with enable checked first. Enable is usable only while bezier is
                // off for m_currentAnchorPoint, and disable only while it is on, so just one of
                // the pair is active. Other items keep their state.
                foreach (var item in contextMenu.Items)
                {
                    var menuItem = item as MenuItem;
                    if (menuItem != null)
                    {
                        string? menuStr = menuItem.Header.ToString();
                        if (!string.IsNullOrEmpty(menuStr))
                        {
                            if (menuStr.Contains(m_ViewModel.MenuItem_Enable))
                            {
                                menuItem.IsEnabled = !m_currentAnchorPoint.IsEnableBezier;
                            }
                            else if (menuStr.Contains(m_ViewModel.MenuItem_Disable))
                            {
                                menuItem.IsEnabled = m_currentAnchorPoint.IsEnableBezier;
                            }
                        }
                        else
                        {
                            // The exception is caught at once, so an empty header is only logged
                            // and the loop goes on to the next item.
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("menuStr is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    }
                    else
                    {
                        // Entries that are not MenuItems are logged the same way and skipped
                        // without ending the loop.
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("menuItem is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
            }
        }

        private void Thumb_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (m_currentAnchorPoint != null)
            {
                // index is the anchor's position among the anchors with the same Tag, in
                // m_anchorPoints order, which must match the polygon's PointCollection order; it
                // is taken before the anchor is removed.
                int index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
                // The as-cast yields null for a shape that is not a CubicBezierPolygon; that case
                // is logged and the removal stops.
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
                try
                {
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

                //最小制限数より減らすと削除しない
                if (m_currentpolygon.PointCollection.Count <= m_polygonMinCount)
                {
                    // A polygon at or below m_polygonMinCount points keeps every point: with a
                    // minimum of 3, a triangle cannot lose one.
                    return;
                }

                // The thumb leaves the canvas and the anchor list before the geometry changes, so
                // later lookups by Tag no longer find it.
                m_Canvas.Children.Remove(m_currentAnchorPoint.Thumb);
                m_anchorPoints.Remove(m_currentAnchorPoint);

                //＃削除上記位置更新
                m_currentpolygon.PointCollection.RemoveAt(index);

                // Each point owns two control points, at 2*index and 2*index-1, except that point
                // 0's second one is stored last. The one at 2*index is removed first so that
                // 2*index-1 still points at the right entry.
                m_currentpolygon.ContrlPointCollection.RemoveAt(2 * index);

                // With 4 points and 8 control points, removing point 0: RemoveAt(0) leaves 7, the
                // last one (old 7) is removed, leaving 6, and Move sends old 1 to the end. Old 2
                // is then first and old 1 last, which is the same layout with old point 1 as the
                // new point 0.
                if (index == 0)
                {
                    m_currentpolygon.ContrlPointCollection.RemoveAt(m_currentpolygon.ContrlPointCollection.Count - 1);
                    m_currentpolygon.ContrlPointCollection.Move(0, m_currentpolygon.ContrlPointCollection.Count - 1);
                }
                else
                {
                    // For index 2 this removes entry 4, then entry 3; taking 3 first would have
                    // shifted the old 4 down to 3.
                    m_currentpolygon.ContrlPointCollection.RemoveAt(2 * index - 1);
                }

                // The bezier border gets the same collections as the polygon, so its outline
                // follows the reduced point set after both are refreshed.
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                SetBezierLineVisibility(false);

                m_currentpolygon.Refresh(true);
                m_currentBezierBorder.Refresh(true);

                // With the blend point shown, the gradation border key and the width ratio are
                // sent and the mask is not rebuilt here. Otherwise the mask is rebuilt and the
                // selection is refreshed for the polygon's tag.
                if (m_BlendPoint.IsVisibility)
                {
                    string? key = m_currentpolygon.Tag.ToString();
                    if (key != null)
                    {
                        WeakReferenceMessenger.Default.Send(key, MessageToken.MaskGradationBorder);
                    }
                    double ratio = m_BlendBorder.Width / m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send(ratio.ToString(), MessageToken.MaskGradation);
                }
                else
                {
                    UpdateMask();
                    UpdateSeletecdMask(m_currentpolygon.Tag.ToString());
                }
            }
        }
    }
}
