/*
 * Handles mouse work on the masking canvas: dragging a selected shape, wheel zoom, and creating
 * and clicking the handles around shapes. Shapes are stored in m_uiDictionary under a string key,
 * and their handles in m_anchorPoints carry that key as Tag. A move first finds the key, then
 * shifts the element, its handles, the blend point and the selection border by one shared offset.
 * Drag deltas are measured in unscaled canvas units, turned to match FlipAngle and clamped by
 * CheckIsOutSide, and the masks are then rebuilt. Clicking a handle selects it, places the Bezier
 * control handles for curve points, and hands off to the active toolbar tool.
 */
using Microsoft.Win32;
using LorviZa.Controls;
using LorviZa.ViewModels;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Interaction logic for MaskingAdjustPanel.xaml
    /// </summary>
    public partial class FmpMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        #region 画布操作
        /// <summary>
        /// Moves the selected element by the mouse delta since the last event, stored in
        /// m_Canvas.PrePos. The new position is the old Canvas left/top plus that delta, turned by
        /// FlipAngle and clamped.
        /// </summary>
        private void PanAndZoomCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Nothing happens unless the canvas is in drag mode with the left button held, so
            // PrePos is only advanced during a drag.
            if (m_Canvas.Dragging && e.LeftButton == MouseButtonState.Pressed)
            {
                // Dividing by the view model scale puts the delta in unscaled canvas units. At
                // ScaleX 2, a 20 pixel mouse move becomes 10 units.
                double curX = Mouse.GetPosition(this).X / m_ViewModel.ScaleX;
                double curY = Mouse.GetPosition(this).Y / m_ViewModel.ScaleY;

                // Events that come from a Thumb don't move the element, because the thumbs carry
                // their own DragDelta handlers. PrePos is still updated below.
                if (m_Canvas.SelectedElement != null && sender is not Thumb)
                {
                    double left = Canvas.GetLeft(m_Canvas.SelectedElement);
                    double top = Canvas.GetTop(m_Canvas.SelectedElement);

                    double curleft = 0, curtop = 0;
                    // Turns the screen delta into the element's frame. At 90 degrees, a mouse move
                    // of 10 to the right (dx 10, dy 0) leaves left unchanged and lowers top by 10.
                    // At 180 degrees, both axes are negated.
                    switch (m_ViewModel.FlipAngle)
                    {
                        case 0:
                            curleft = left + (curX - m_Canvas.PrePos.X);
                            curtop = top + (curY - m_Canvas.PrePos.Y);
                            break;
                        case 90:
                            curleft = left + (curY - m_Canvas.PrePos.Y);
                            curtop = top - (curX - m_Canvas.PrePos.X);
                            break;
                        case 180:
                            curleft = left - (curX - m_Canvas.PrePos.X);
                            curtop = top - (curY - m_Canvas.PrePos.Y);
                            break;
                        case 270:
                            curleft = left - (curY - m_Canvas.PrePos.Y);
                            curtop = top + (curX - m_Canvas.PrePos.X);
                            break;
                        // Any angle other than 0, 90, 180 or 270 is handled like 0.
                        default:
                            curleft = left + (curX - m_Canvas.PrePos.X);
                            curtop = top + (curY - m_Canvas.PrePos.Y);
                            break;
                    }

                    // Clamping happens before the handle offsets are worked out. Handles then move
                    // by the clamped amount and stay aligned with the element.
                    CheckIsOutSide(m_Canvas.SelectedElement as FrameworkElement, ref curleft, ref curtop);

                    m_Canvas.Moving = true;

                    // The element's key is found by searching the dictionary by value. An element
                    // that isn't registered is not moved, but Moving is still set and PrePos still
                    // advances.
                    var data = m_uiDictionary.Where(q => q.Value == m_Canvas.SelectedElement).ToList();

                    if (data.Count > 0)
                    {
                        string keys = data.FirstOrDefault().Key;
                        foreach (var item in m_anchorPoints.Where(r => r.Tag == keys).ToList())
                        {
                            // Each handle keeps its distance from the element's corner. With left
                            // 100, a clamped curleft of 110 and a handle at X 150, the handle
                            // moves to 160.
                            item.X = curleft + item.X - left;
                            item.Y = curtop + item.Y - top;
                            item.Move();
                        }

                        //边边移动
                        if (m_BlendPoint.IsVisibility)
                        {
                            // The blend border is placed from the old blend X/Y plus the offset
                            // before those values are updated, so the border and the point land on
                            // the same spot.
                            Canvas.SetLeft(m_BlendBorder, curleft + m_BlendPoint.X - left);
                            Canvas.SetTop(m_BlendBorder, curtop + m_BlendPoint.Y - top);

                            m_BlendPoint.X = curleft + m_BlendPoint.X - left;
                            m_BlendPoint.Y = curtop + m_BlendPoint.Y - top;

                            m_BlendPoint.Move();
                        }

                        // The image border is pulled out by the border thickness divided by Scale.
                        // With thickness 4 at Scale 2, it sits 2 units up and left of the image.
                        // Bezier polygons use their own border at the same origin.
                        if (m_Canvas.SelectedElement is Image)
                        {
                            Canvas.SetLeft(m_currentBorder, curleft - m_borderThickness / m_ViewModel.Scale);
                            Canvas.SetTop(m_currentBorder, curtop - m_borderThickness / m_ViewModel.Scale);
                        }
                        else if (m_Canvas.SelectedElement is CubicBezierPolygon)
                        {
                            Canvas.SetLeft(m_currentBezierBorder, curleft);
                            Canvas.SetTop(m_currentBezierBorder, curtop);
                        }
                        else
                        {
                            Canvas.SetLeft(m_currentBorder, curleft);
                            Canvas.SetTop(m_currentBorder, curtop);
                        }

                        Canvas.SetLeft(m_Canvas.SelectedElement, curleft);
                        Canvas.SetTop(m_Canvas.SelectedElement, curtop);

                        // The masks are rebuilt on every mouse-move step of the drag, not only
                        // when it ends.
                        UpdateMask();

                        UpdateSeletecdMask("");
                    }
                }

                // PrePos advances on every drag step, even when no element is selected, so the
                // next delta is measured from here and not from where the drag started.
                m_Canvas.PrePos = new Point(curX, curY);
            }
        }

        /// <summary>
        /// Shifts an element by x and y in canvas units, together with its handles, blend point and
        /// border. Unlike the mouse drag, it applies no FlipAngle mapping, sets no Moving flag and
        /// does not rebuild masks. Null or unregistered elements are ignored.
        /// </summary>
        private void MoveElement(UIElement element, double x, double y)
        {
            if (element == null)
            {
                return;
            }

            var data = m_uiDictionary.Where(q => q.Value == element).ToList();

            if (data.Count > 0)
            {
                var keys = data.FirstOrDefault().Key;

                var points = m_anchorPoints.Where(c => c.Tag == keys).ToList();

                double left = Canvas.GetLeft(element);
                double top = Canvas.GetTop(element);
                // The offset is added to the current position and then clamped. The handles then
                // follow the clamped shift, as in the drag handler.
                var curleft = x + left;
                var curtop = y + top;
                CheckIsOutSide(element as FrameworkElement, ref curleft, ref curtop);
                foreach (var item in points)
                {
                    item.X = curleft + item.X - left;
                    item.Y = curtop + item.Y - top;
                    item.Move();
                }

                //边边移动
                if (m_BlendPoint.IsVisibility)
                {
                    Canvas.SetLeft(m_BlendBorder, curleft + m_BlendPoint.X - left);
                    Canvas.SetTop(m_BlendBorder, curtop + m_BlendPoint.Y - top);

                    m_BlendPoint.X = curleft + m_BlendPoint.X - left;
                    m_BlendPoint.Y = curtop + m_BlendPoint.Y - top;

                    m_BlendPoint.Move();
                }

                if (element is Image)
                {
                    Canvas.SetLeft(m_currentBorder, curleft - m_borderThickness / m_ViewModel.Scale);
                    Canvas.SetTop(m_currentBorder, curtop - m_borderThickness / m_ViewModel.Scale);
                }
                else if (element is CubicBezierPolygon)
                {
                    Canvas.SetLeft(m_currentBezierBorder, curleft);
                    Canvas.SetTop(m_currentBezierBorder, curtop);
                }
                else
                {
                    Canvas.SetLeft(m_currentBorder, curleft);
                    Canvas.SetTop(m_currentBorder, curtop);
                }

                Canvas.SetLeft(element, curleft);
                Canvas.SetTop(element, curtop);
            }
        }

        /// <summary>
        /// Zooms by the canvas ZoomFactor around the mouse point. The shared MTransform is changed,
        /// and each child's Canvas position is rescaled.
        /// </summary>
        private void PanAndZoomCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            float scale = m_Canvas.ZoomFactor;
            // Limits zooming to about 0.5 to 2. With ZoomFactor 1.1 and Scale 1.9, zooming in
            // would give 2.09 and is blocked. With Scale 0.52, zooming out would give about 0.47
            // and is blocked.
            if (m_Canvas.Scale * m_Canvas.ZoomFactor > 2 && e.Delta > 0)
            {
                return;
            }
            if (m_Canvas.Scale / m_Canvas.ZoomFactor < 0.5 && e.Delta < 0)
            {
                return;
            }

            // Wheel-down uses the inverse factor, so 1.1 becomes about 0.909. A zero delta skips
            // both the guards and this step, so it scales by ZoomFactor.
            if (e.Delta < 0)
            {
                scale = 1 / scale;
            }
            Point scalePos = e.GetPosition(this);

            var matrix = m_Canvas.MTransform.Matrix;
            // ScaleAt keeps the point under the cursor fixed on screen while everything else grows
            // or shrinks around it.
            matrix.ScaleAt(scale, scale, scalePos.X, scalePos.Y);
            m_Canvas.MTransform.Matrix = matrix;

            // Every child's Canvas position is also multiplied by the factor. A child at left 100
            // zoomed by 1.1 moves to 110. All children get the same MTransform instance.
            foreach (UIElement item in m_Canvas.Children)
            {
                double left = Canvas.GetLeft(item);
                double top = Canvas.GetTop(item);

                var sleft = left * scale;
                var stop = top * scale;

                Canvas.SetLeft(item, sleft);
                Canvas.SetTop(item, stop);

                item.RenderTransform = m_Canvas.MTransform;
            }
        }
        #endregion

        #region 绘制UI
        /// <summary>
        /// Builds four hidden corner handles around an image, one at each corner of its
        /// Width/Height box. They are tagged with guid so drags can find the image's handles, and
        /// their z-index matches the image.
        /// </summary>
        private void AddImageThumb(Image image, string guid)
        {
            double left = Canvas.GetLeft(image);
            double top = Canvas.GetTop(image);
            int zindex = Panel.GetZIndex(image);

            List<AnchorPoint> thumbs = new List<AnchorPoint>();
            // The handles are created and added in the order NW, NE, SW, SE.
            AnchorPoint point1 = new AnchorPoint(left, top, AnchorPointType.NW, guid, zindex, "");
            AnchorPoint point2 = new AnchorPoint(left + image.Width, top, AnchorPointType.NE, guid, zindex, "");
            AnchorPoint point3 = new AnchorPoint(left, top + image.Height, AnchorPointType.SW, guid, zindex, "");
            AnchorPoint point4 = new AnchorPoint(left + image.Width, top + image.Height, AnchorPointType.SE, guid, zindex, "");

            thumbs.Add(point1);
            thumbs.Add(point2);
            thumbs.Add(point3);
            thumbs.Add(point4);

            foreach (var thumb in thumbs)
            {
                thumb.Draw();
                // Handles start hidden and are appended to the canvas after being drawn.
                thumb.IsVisibility = false;
                m_Canvas.Children.Add(thumb.Thumb);
                // Drags go to the image-specific DragDelta handler. The press is caught in the
                // preview phase, before the thumb starts its own drag.
                thumb.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_Image_DragDelta);
                thumb.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
                thumb.Thumb.MouseMove += Thumb_MouseMove;
                thumb.Thumb.PreviewMouseLeftButtonDown += Thumb_Image_MouseLeftButtonDown;
                ResetThumb(thumb.Thumb);
            }

            m_anchorPoints.AddRange(thumbs);
        }

        /// <summary>
        /// Works like AddImageThumb, except the z-index comes from the caller and the handlers are
        /// the ellipse ones.
        /// </summary>
        private void AddEllipseThumb(Ellipse ellipse, string guid, int zindex)
        {
            double left = Canvas.GetLeft(ellipse);
            double top = Canvas.GetTop(ellipse);

            List<AnchorPoint> thumbs = new List<AnchorPoint>();
            AnchorPoint point1 = new AnchorPoint(left, top, AnchorPointType.NW, guid, zindex, "");
            AnchorPoint point2 = new AnchorPoint(left + ellipse.Width, top, AnchorPointType.NE, guid, zindex, "");
            AnchorPoint point3 = new AnchorPoint(left, top + ellipse.Height, AnchorPointType.SW, guid, zindex, "");
            AnchorPoint point4 = new AnchorPoint(left + ellipse.Width, top + ellipse.Height, AnchorPointType.SE, guid, zindex, "");

            thumbs.Add(point1);
            thumbs.Add(point2);
            thumbs.Add(point3);
            thumbs.Add(point4);

            foreach (var thumb in thumbs)
            {
                thumb.Draw();
                thumb.IsVisibility = false;
                m_Canvas.Children.Add(thumb.Thumb);
                thumb.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_Ellipse_DragDelta);
                thumb.Thumb.MouseMove += Thumb_MouseMove;
                thumb.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
                thumb.Thumb.PreviewMouseLeftButtonDown += Thumb_Ellipse_MouseLeftButtonDown;
                ResetThumb(thumb.Thumb);
            }

            m_anchorPoints.AddRange(thumbs);
        }

        /// <summary>
        /// Selects the pressed handle. For a curve point, it also places the two control handles
        /// and guide lines and clamps them into the canvas. It then runs the active toolbar tool on
        /// that point.
        /// </summary>
        private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            m_currentSeletedUIelement = thumb;

            // All selection marks are cleared first, so only one handle is marked at a time.
            foreach (var item in m_anchorPoints)
            {
                item.IsSelected = false;
            }
            m_BlendPoint.IsSelected = false;

            SetBezierLineVisibility(false);

            // The blend point returns early, so the toolbar tool actions below never run for it.
            if (thumb == m_BlendPoint.Thumb)
            {
                m_BlendPoint.IsSelected = true;
                return;
            }
            else
            {
                // The handle is matched through its DataContext string against AnchorPoint.Key.
                // Single throws unless exactly one handle matches.
                m_currentAnchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
                m_currentAnchorPoint.IsSelected = true;

                if (m_currentAnchorPoint.IsEnableBezier)
                {
                    //曲线
                    int index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
                    // The as cast gives null when the tagged element is not a CubicBezierPolygon,
                    // and that case goes to the logging branch.
                    m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
                    if (m_currentpolygon != null)
                    {
                        double left = Canvas.GetLeft(m_currentpolygon);
                        double top = Canvas.GetTop(m_currentpolygon);

                        // The guide lines sit one z-level above the anchor point so they are drawn
                        // over it.
                        Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
                        Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);
                        int movedCount = 0;
                        // Control points are stored relative to the polygon's left/top, two per
                        // anchor. The anchor at position i among handles sharing its Tag uses
                        // entries 2i and 2i-1. Position 2 uses entries 4 and 3, and the polygon's
                        // left/top is added to get canvas coordinates.
                        m_BezierPoint1.X = m_currentpolygon.ContrlPointCollection[2 * index].X + left;
                        m_BezierPoint1.Y = m_currentpolygon.ContrlPointCollection[2 * index].Y + top;
                        m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
                        m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
                        // Control handles are clamped into the canvas and written back to the
                        // polygon relative to its left and top. movedCount counts how many were
                        // moved, so the mask is rebuilt only when the clamp changed something.
                        movedCount += CheckIsOutSide(m_BezierPoint1);
                        m_currentpolygon.ContrlPointCollection[2 * index] = new Point(m_BezierPoint1.X - left, m_BezierPoint1.Y - top);

                        m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
                        m_BezierPoint2.Tag = m_currentAnchorPoint.Key;
                        // The first anchor wraps around to the last control point, which closes
                        // the curve. With 8 control points, index 0 uses entries 0 and 7.
                        if (index == 0)
                        {
                            m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + left;
                            m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + top;
                            movedCount += CheckIsOutSide(m_BezierPoint2);
                            m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_BezierPoint2.X - left, m_BezierPoint2.Y - top);
                        }
                        else
                        {
                            m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[2 * index - 1].X + left;
                            m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + top;
                            movedCount += CheckIsOutSide(m_BezierPoint2);
                            m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point(m_BezierPoint2.X - left, m_BezierPoint2.Y - top);
                        }

                        // Each guide line runs from its control handle to the selected anchor
                        // point, using the clamped positions.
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

                        // The border is given the polygon's own point collections, so its
                        // refreshed outline matches the polygon.
                        m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                        m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                        m_currentBezierBorder.Refresh(true);

                        m_currentpolygon.Refresh(true);

                        m_BezierPoint1.Move();
                        m_BezierPoint2.Move();

                        SetBezierLineVisibility(true);

                        if (movedCount > 0)
                        {
                            UpdateMask();
                            UpdateSeletecdMask(m_currentpolygon.Tag.ToString());
                        }
                    }
                    else
                    {
                        // The exception is thrown and caught at once, so it is only logged. The
                        // handler then goes on to the tool checks.
                        try
                        {
                            DebugInfo.GetLocation(@"C:\Work\SVN\VSS\v2.2\prototype-app_release\Source\App\IntegratedImageAdjust\Views\Pages\MaskingAdjustPanel.xaml.cs", "Thumb_MouseLeftButtonDown", 2778);
                            throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null", Array.Empty<object>()));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
            }

            // The tool branches act on m_currentAnchorPoint chosen above, and only when it belongs
            // to a CubicBezierPolygon. The Bezier tool turns a plain point into a curve point,
            // while Add and Subtract pass the click to Thumb_Add_Click and Thumb_Remove_Click.
            // Subtract passes no arguments and works from the current selection.
            if (toolBar.SelectTools == SelectTools.Bezier)
            {
                if (!m_currentAnchorPoint.IsEnableBezier)
                {
                    if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag))
                    {
                        //基础图形曲化
                        if (m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                        {
                            Thumb_EnbaleBezier_Click(m_currentAnchorPoint, null);
                        }
                    }
                }
            }
            else if (toolBar.SelectTools == SelectTools.Add)
            {
                if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag))
                {
                    if (m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                    {
                        Thumb_Add_Click(m_currentAnchorPoint, null);
                    }
                }
            }
            else if (toolBar.SelectTools == SelectTools.Subtract)
            {
                if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag))
                {
                    if (m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                    {
                        Thumb_Remove_Click(null, null);
                    }
                }

            }
        }

        /// <summary>
        /// Sets the cursor to the hovered handle's own cursor. The masks are rebuilt on every mouse
        /// move over a handle, including moves with no drag.
        /// </summary>
        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            // Uses the same key lookup as the press handler, and Single requires exactly one
            // match.
            var temp = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            if (temp != null)
            {
                Mouse.SetCursor(temp.Cursor);
            }
            UpdateMask();
            UpdateSeletecdMask("");
        }
        #endregion
    }
}
