/*
 * Handles dragging, wheel zooming and corner-handle selection on the masking canvas. The pointer
 * drag and MoveElement share one repositioning sequence. The shape's new top-left is computed and
 * clamped by CheckIsOutSide. Every AnchorPoint whose Tag equals the shape's m_uiDictionary key,
 * the visible blend point and the matching selection border are then shifted by the same offset,
 * and the shape itself is placed last. Wheel zoom scales the shared MTransform together with every
 * child's canvas position. New images and ellipses get four hidden corner anchors in
 * m_anchorPoints, and pressing an anchor selects it, lays out its Bezier handles and runs the
 * active toolbar tool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorviZa.Controls;
using LorviZa.Utilities;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// ContentsMaskingAdjustPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ContentsMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Acts only while the canvas is in its dragging state with the left button held, and
        /// ignores events raised by Thumbs. The pointer position is divided by the view model's
        /// ScaleX and ScaleY to get canvas units.
        /// </summary>
        private void PanAndZoomCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_Canvas.Dragging && e.LeftButton == MouseButtonState.Pressed)
            {
                // Example: a pointer at X = 300 with ScaleX = 1.5 gives x = 200.
                double x = Mouse.GetPosition(this).X / m_ViewModel.ScaleX;
                double y = Mouse.GetPosition(this).Y / m_ViewModel.ScaleY;
                if (m_Canvas.SelectedElement != null && (!(sender is Thumb)))
                {
                    // The stored DraggingDelta is added to the pointer position to get the new
                    // top-left; x = 200 with DraggingDelta.X = -40 gives left = 160.
                    double left = x + m_Canvas.DraggingDelta.X;
                    double top = y + m_Canvas.DraggingDelta.Y;
                    // CheckIsOutSide takes left and top by ref and may change them, so every
                    // offset below uses the adjusted values.
                    CheckIsOutSide((FrameworkElement)m_Canvas.SelectedElement, ref left, ref top);

                    m_Canvas.Moving = true;
                    // Reverse lookup by value; the first matching key is used. If the selected
                    // element is not in the dictionary, Moving is still set but nothing is
                    // repositioned.
                    var keyValuePairs = m_uiDictionary.Where(q => q.Value == m_Canvas.SelectedElement).ToList();
                    if (keyValuePairs.Count > 0)
                    {
                        string key = keyValuePairs.FirstOrDefault().Key;
                        // Anchors belong to a shape through a Tag equal to the shape's dictionary
                        // key.
                        List<AnchorPoint> anchorPoints = m_anchorPoints.Where(c => c.Tag == key).ToList();
                        // The old position must be read before the element is moved at the end,
                        // because each dependent item is shifted by new minus old. With oldleft
                        // 100 and left 160, an anchor at X 250 moves to 310.
                        double oldleft = Canvas.GetLeft(m_Canvas.SelectedElement);
                        double oldTop = Canvas.GetTop(m_Canvas.SelectedElement);
                        foreach (var item in anchorPoints)
                        {
                            item.X = left + item.X - oldleft;
                            item.Y = top + item.Y - oldTop;
                            item.Move();
                        }
                        //m_BlendPoint移动
                        //移动距离和图形等距离
                        if (m_BlendPoint.IsVisibility)
                        {
                            // The border is placed using the blend point's old X and Y before they
                            // are overwritten, so the border and the point end up at the same
                            // spot.
                            Canvas.SetLeft(m_BlendBorder, left + m_BlendPoint.X - oldleft);
                            Canvas.SetTop(m_BlendBorder, top + m_BlendPoint.Y - oldTop);
                            m_BlendPoint.X = left + m_BlendPoint.X - oldleft;
                            m_BlendPoint.Y = top + m_BlendPoint.Y - oldTop;
                            m_BlendPoint.Move();
                        }
                        if (m_Canvas.SelectedElement is Image)
                        {
                            // The image border sits outside the image by the border thickness
                            // divided by Scale; a thickness of 4 at Scale 2 puts it 2 canvas units
                            // up and left.
                            Canvas.SetLeft(m_currentBorder, left - m_borderThickness / m_ViewModel.Scale);
                            Canvas.SetTop(m_currentBorder, top - m_borderThickness / m_ViewModel.Scale);
                        }
                        else if (m_Canvas.SelectedElement is CubicBezierPolygon)
                        {
                            // The Bezier border shares the polygon's top-left, and the polygon
                            // also keeps its own CanvasLeft and CanvasTop in step.
                            Canvas.SetLeft(m_currentBezierBorder, left);
                            Canvas.SetTop(m_currentBezierBorder, top);
                            var polygon = m_uiDictionary[key] as CubicBezierPolygon;
                            if (polygon != null)
                            {
                                polygon.CanvasLeft = left;
                                polygon.CanvasTop = top;
                                // The mask is rebuilt from the moved polygon only on the black
                                // level page.
                                if (m_AddShapeUIType == CubicBezierPolygon.AddShapeUIType.BlackLevelPage)
                                {
                                    UIElementMask(polygon);
                                }
                            }
                            else
                            {
                                // The exception is caught at once, so a null polygon only produces
                                // a log entry while the shape and anchors still move.
                                try
                                {
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("polygon is null"));
                                }
                                catch (InvalidOperationException ex)
                                {
                                    LogUtils.Error(ex);
                                }
                            }
                        }
                        else
                        {
                            Canvas.SetLeft(m_currentBorder, left);
                            Canvas.SetTop(m_currentBorder, top);
                        }
                        // The element itself is moved last, after every offset that depends on its
                        // old position has been applied.
                        Canvas.SetLeft(m_Canvas.SelectedElement, left);
                        Canvas.SetTop(m_Canvas.SelectedElement, top);
                    }
                }
            }
        }

        /// <summary>
        /// Moves an element by a relative offset (x, y) instead of following the pointer, using the
        /// same sequence as the drag handler. A null element, or one missing from m_uiDictionary,
        /// is left as is. Unlike the drag, it does not set Moving.
        /// </summary>
        private void MoveElement(UIElement element,double x,double y)
        {
            if (element == null)
            {
                return;
            }
            var keyValuePairs = m_uiDictionary.Where(q =>  q.Value == element).ToList();
            if (keyValuePairs.Count > 0)
            {
                string key = keyValuePairs.FirstOrDefault().Key;
                List<AnchorPoint> anchorPoints = m_anchorPoints.Where(c => c.Tag == key).ToList();
                double oldleft = Canvas.GetLeft(element);
                double oldTop = Canvas.GetTop(element);

                // Example: oldleft 50 and x = 10 give left = 60 before CheckIsOutSide may adjust
                // it.
                double left = x + oldleft;
                double top= y + oldTop;
                CheckIsOutSide((FrameworkElement)element, ref left, ref top);
                foreach (var item in anchorPoints)
                {
                    item.X = left + item.X - oldleft;
                    item.Y = top + item.Y - oldTop;
                    item.Move();
                }
                //m_BlendPoint移动
                //移动距离和图形等距离
                if (m_BlendPoint.IsVisibility)
                {
                    Canvas.SetLeft(m_BlendBorder, left + m_BlendPoint.X - oldleft);
                    Canvas.SetTop(m_BlendBorder, top + m_BlendPoint.Y - oldTop);
                    m_BlendPoint.X = left + m_BlendPoint.X - oldleft;
                    m_BlendPoint.Y = top + m_BlendPoint.Y - oldTop;
                    m_BlendPoint.Move();
                }
                if (element is Image)
                {
                    Canvas.SetLeft(m_currentBorder, left - m_borderThickness / m_ViewModel.Scale);
                    Canvas.SetTop(m_currentBorder, top - m_borderThickness / m_ViewModel.Scale);
                }
                else if (element is CubicBezierPolygon)
                {
                    Canvas.SetLeft(m_currentBezierBorder, left);
                    Canvas.SetTop(m_currentBezierBorder, top);
                    // A direct cast is enough here because the type test above has already
                    // matched.
                    var polygon = (CubicBezierPolygon)element;
                    polygon.CanvasLeft = left;
                    polygon.CanvasTop = top;
                    if (m_AddShapeUIType == CubicBezierPolygon.AddShapeUIType.BlackLevelPage)
                    {
                        UIElementMask(polygon);
                    }
                }
                else
                {
                    Canvas.SetLeft(m_currentBorder, left);
                    Canvas.SetTop(m_currentBorder, top);
                }
                Canvas.SetLeft(element, left);
                Canvas.SetTop(element, top);
            }
        }

        /// <summary>
        /// Zooms around the pointer. Zooming in is refused once Scale * ZoomFactor exceeds 2, and
        /// zooming out once Scale / ZoomFactor falls below 0.5. With ZoomFactor 1.1 and Scale 1.9,
        /// 2.09 &gt; 2, so an upward wheel step does nothing.
        /// </summary>
        private void PanAndZoomCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            float zoom = m_Canvas.ZoomFactor; // zoomfactor
            if (m_Canvas.Scale * m_Canvas.ZoomFactor > 2d && e.Delta > 0)
            {
                // I dont want to be too close or too far.
                return;
            }
            if (m_Canvas.Scale / m_Canvas.ZoomFactor < 0.5 && e.Delta < 0)
            {
                return;
            }
            // when delta is negative, it‘s mouse scroll down; otherwise it‘s mouse scroll up.
            // we need to reverse zoom.
            if (e.Delta < 0)
                zoom = 1 / zoom;

            Point mouse = e.GetPosition(this);
            Matrix mat = m_Canvas.MTransform.Matrix;
            // ScaleAt uses the pointer as its centre, so the point under the cursor stays fixed
            // within the transform.
            mat.ScaleAt(zoom, zoom, mouse.X, mouse.Y);
            m_Canvas.MTransform.Matrix = mat;
            // Every child's Canvas.Left and Top is multiplied by the same factor, and all children
            // share the one MTransform instance as their render transform.
            foreach (var item in m_Canvas.Children)
            {
                var left = Canvas.GetLeft(item as UIElement);
                var top = Canvas.GetTop(item as UIElement);
                var newleft = left * zoom;
                var newtop = top * zoom;
                Canvas.SetLeft(item as UIElement, newleft);
                Canvas.SetTop(item as UIElement, newtop);
                (item as UIElement).RenderTransform = m_Canvas.MTransform;
            }
        }

        /// <summary>
        /// Builds the four corner anchors from the image's Left, Top, Width and Height, tags them
        /// with guid and gives them the image's z-index. Appending them to m_anchorPoints lets the
        /// move code find them by Tag.
        /// </summary>
        private void AddImageThumb(Image image,  string guid)
        {
            double left = Canvas.GetLeft(image);
            double top = Canvas.GetTop(image);
            int zindex = Panel.GetZIndex(image);
            List<AnchorPoint> thumbArray = new List<AnchorPoint>();
            #region anchor
            AnchorPoint rectTopLeft = new AnchorPoint(left, top, AnchorPointType.NW,guid,zindex);
            AnchorPoint rectTopRight = new AnchorPoint(left + image.Width, top, AnchorPointType.NE,guid, zindex);
            AnchorPoint rectDownLeft = new AnchorPoint(left, top + image.Height, AnchorPointType.SW,guid, zindex);
            AnchorPoint rectDownRight = new AnchorPoint(left + image.Width, top + image.Height, AnchorPointType.SE, guid, zindex);

            thumbArray.Add(rectTopLeft);
            thumbArray.Add(rectTopRight);
            thumbArray.Add(rectDownLeft);
            thumbArray.Add(rectDownRight);
            foreach (var item in thumbArray)
            {
                // Each anchor is drawn, then hidden, then its Thumb is added to the canvas before
                // any handlers are attached.
                item.Draw();
                item.IsVisibility = false;
                m_Canvas.Children.Add(item.Thumb);
                // Dragging and pressing use image-specific handlers, while drag completion and
                // hover are shared with the other shape types.
                item.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_Image_DragDelta);
                item.Thumb.DragCompleted += Thumb_DragCompleted;
                item.Thumb.MouseMove += Thumb_MouseMove;
                item.Thumb.PreviewMouseLeftButtonDown += Thumb_Image_MouseLeftButtonDown;

                ResetThumb(item.Thumb);
            }
            #endregion
            m_anchorPoints.AddRange(thumbArray);
        }

        /// <summary>
        /// Same as the image version, except that the z-index is passed in instead of being read
        /// from the ellipse.
        /// </summary>
        private void AddEllipseThumb(Ellipse ellipse,  string guid, int zindex)
        {
            double left = Canvas.GetLeft(ellipse);
            double top = Canvas.GetTop(ellipse);
            List<AnchorPoint> thumbArray = new List<AnchorPoint>();
            #region anchor
            AnchorPoint rectTopLeft = new AnchorPoint(left, top, AnchorPointType.NW,guid, zindex);
            AnchorPoint rectTopRight = new AnchorPoint(left + ellipse.Width, top, AnchorPointType.NE,guid, zindex);
            AnchorPoint rectDownLeft = new AnchorPoint(left, top + ellipse.Height, AnchorPointType.SW, guid, zindex);
            AnchorPoint rectDownRight = new AnchorPoint(left + ellipse.Width, top + ellipse.Height, AnchorPointType.SE, guid, zindex);

            thumbArray.Add(rectTopLeft);
            thumbArray.Add(rectTopRight);
            thumbArray.Add(rectDownLeft);
            thumbArray.Add(rectDownRight);
            foreach (var item in thumbArray)
            {
                item.Draw();
                item.IsVisibility = false;
                m_Canvas.Children.Add(item.Thumb);
                item.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_Ellipse_DragDelta);
                item.Thumb.MouseMove += Thumb_MouseMove;
                item.Thumb.DragCompleted += Thumb_DragCompleted;
                item.Thumb.PreviewMouseLeftButtonDown += Thumb_Ellipse_MouseLeftButtonDown;

                ResetThumb(item.Thumb);
            }
            #endregion
            m_anchorPoints.AddRange(thumbArray);
        }
        /// <summary>
        /// Clears the selection on every anchor and on the blend point and hides the Bezier lines
        /// before selecting the pressed thumb. A press on the blend point's thumb selects only the
        /// blend point and stops there.
        /// </summary>
        private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var thumb = (Thumb)sender;

            m_currentSeletedUIelement = thumb;
            foreach (var item in m_anchorPoints)
            {
                item.IsSelected = false;
            }
            m_BlendPoint.IsSelected = false;
            SetBezierLineVisibility(false);
            if (thumb == m_BlendPoint.Thumb)
            {
                m_BlendPoint.IsSelected = true;
                return;
            }

            // Single needs exactly one anchor whose Key equals the thumb's DataContext text; zero
            // or several matches throw InvalidOperationException.
            m_currentAnchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            m_currentAnchorPoint.IsSelected = true;

            #region Bezier线条
            if (m_currentAnchorPoint.IsEnableBezier)
            {
                // The index is the anchor's position among the anchors of the same shape, in
                // m_anchorPoints order. Control points are stored two per anchor: 2*index and
                // 2*index-1, wrapping to the last entry for index 0. With 8 control points, index
                // 0 uses 0 and 7, and index 2 uses 4 and 3.
                int index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;

                if (m_currentpolygon != null)
                {
                    // Control points are stored relative to the polygon's top-left, so this offset
                    // is added when placing the handles and subtracted when storing them back.
                    double left = Canvas.GetLeft(m_currentpolygon);
                    double top = Canvas.GetTop(m_currentpolygon);

                    Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
                    Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);
                    int movedCount = 0;
                    m_BezierPoint1.X = m_currentpolygon.ContrlPointCollection[2 * index].X + left;
                    m_BezierPoint1.Y = m_currentpolygon.ContrlPointCollection[2 * index].Y + top;
                    m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
                    // Each CheckIsOutSide result is added to movedCount. When any handle was pulled
                    // back inside the canvas, the stored control point changes, so the mask is
                    // rebuilt further down.
                    movedCount += CheckIsOutSide(m_BezierPoint1);
                    // The possibly clamped handle position is written back in polygon-relative
                    // terms, so the stored curve matches what is displayed.
                    m_currentpolygon.ContrlPointCollection[2 * index] = new Point(m_BezierPoint1.X - left, m_BezierPoint1.Y - top);
                    m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint2.Tag = m_currentAnchorPoint.Key;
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
                    // Each guide line runs from its handle to the selected anchor.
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
                    // The Bezier border is given the polygon's own point collections, and both are
                    // then refreshed so they draw the same curve.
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
                    }
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            #endregion
            // After selection, the active tool acts on the anchor, but only when its shape is a
            // CubicBezierPolygon. Bezier enables curve handles if they are not yet enabled, Add
            // passes the anchor to Thumb_Add_Click, and Subtract calls Thumb_Remove_Click with no
            // arguments.
            if (toolBar.SelectTools == SelectTools.Bezier)
            {
                if (!m_currentAnchorPoint.IsEnableBezier && m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) &&
                    m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                {
                    Thumb_EnbaleBezier_Click(m_currentAnchorPoint, null);
                }
            }
            else if (toolBar.SelectTools == SelectTools.Add)
            {
                if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) &&
                    m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                {
                    Thumb_Add_Click(m_currentAnchorPoint,null);
                }
            }
            else if (toolBar.SelectTools == SelectTools.Subtract)
            {
                if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) &&
                    m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                {
                    Thumb_Remove_Click(null, null);
                }
            }
        }
        /// <summary>
        /// Looks up the hovered thumb's anchor by Key, as the press handler does, and shows that
        /// anchor's cursor.
        /// </summary>
        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            var thumb = (Thumb)sender;

            AnchorPoint currentAnchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            if (currentAnchorPoint != null)
            {
                Mouse.SetCursor(currentAnchorPoint.Cursor);
            }
        }
    }
}
