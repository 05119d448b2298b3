/*
 * Handles mouse input on the thumbs of the masking panel. It selects an anchor or the blend point,
 * lays out the two Bezier handles of a chosen anchor, resizes an ellipse or image shape from its
 * corner thumbs, and rebuilds the mask when a drag ends. Every handler finds its anchor by
 * matching the thumb's DataContext text against anchor Key values. It then finds the shape in
 * m_uiDictionary by the anchor's Tag, so all anchors of one shape share a Tag. Mouse-down stores
 * the current anchor, polygon and selection state that the Bezier and tool steps read. Drag-delta
 * resizing runs only under the Selector tool and never calls UpdateMask; the drag-completed
 * handlers rebuild the mask once per drag.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;

namespace LorviZa.Views.Pages.Projector;

/// <summary>
/// Interaction logic for ProjectorMaskingAdjustPanel.xaml
/// </summary>
public partial class ProjectorMaskingAdjustPanel {
    // EVENTS
    private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // The cast with ! assumes this handler is attached only to Thumb controls; the thumb is
        // kept in m_currentSeletedUIelement.
        Thumb thumb = (sender as Thumb)!;
        m_currentSeletedUIelement = thumb;
        // Selection is exclusive: every anchor and the blend point are cleared, and the Bezier
        // guide lines are hidden, before one item is selected again.
        foreach (var point in m_anchorPoints)
        {
            point.IsSelected = false;
        }
        m_BlendPoint.IsSelected = false;
        SetBezierLineVisibility(false);
        // Clicking the blend point returns here, so m_currentAnchorPoint keeps its previous value
        // and none of the tool actions below run.
        if (thumb == m_BlendPoint.Thumb)
        {
            m_BlendPoint.IsSelected = true;
            m_isSendMarker = true;
            return;
        }

        // Single throws if no anchor, or more than one, has a Key equal to the thumb's DataContext
        // text, so Keys must be unique.
        var pointmodel = (m_anchorPoints.Where(o => o.Key == (thumb.DataContext).ToString()).Single());
        m_currentAnchorPoint = pointmodel;
        m_currentAnchorPoint.IsSelected = true;

        if (m_currentAnchorPoint.IsEnableBezier)
        {
            // index is the anchor's position among the anchors of the same shape (same Tag), and
            // it selects which control points belong to this anchor.
            int index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
            // The as-cast yields null when the shape under this Tag is not a CubicBezierPolygon;
            // that case goes to the logging branch below.
            m_currentpolygon = (m_uiDictionary[m_currentAnchorPoint.Tag]) as CubicBezierPolygon;
            if (null != m_currentpolygon)
            {
                // Control points are stored relative to the polygon's canvas position; adding left
                // and top gives canvas coordinates for the handle thumbs, and subtracting them
                // stores the points back.
                var left = Canvas.GetLeft(m_currentpolygon);
                var top = Canvas.GetTop(m_currentpolygon);
                // Guide lines are put one layer above the anchor so they are drawn over it.
                Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
                Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);

                //5ターゲットのうち、どの点が外に出たか
                int outSideCount = 0;
                // Each anchor owns the control points at 2*index and 2*index-1; for example, the
                // anchor at index 2 uses entries 4 and 3.
                m_BezierPoint1.X = m_currentpolygon.ContrlPointCollection[2 * index].X + left;
                m_BezierPoint1.Y = m_currentpolygon.ContrlPointCollection[2 * index].Y + top;
                m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
                m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
                outSideCount += CheckIsOutSide(m_BezierPoint1);

                // The entry is rewritten from the handle after CheckIsOutSide, so any change that
                // call makes to the handle's position is stored back into the polygon.
                m_currentpolygon.ContrlPointCollection[2 * index] = new Point(m_BezierPoint1.X - left, m_BezierPoint1.Y - top);
                m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
                m_BezierPoint2.Tag = m_currentAnchorPoint.Key;
                // For the first anchor, the second handle wraps to the last entry of the
                // collection: with 4 anchors and 8 control points, anchor 0 uses entries 0 and 7.
                if (index == 0)
                {
                    m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + left;
                    m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + top;
                    outSideCount += CheckIsOutSide(m_BezierPoint2);
                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_BezierPoint2.X - left, m_BezierPoint2.Y - top);
                }
                else
                {
                    m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[2 * index - 1].X + left;
                    m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + top;
                    outSideCount += CheckIsOutSide(m_BezierPoint2);
                    m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point(m_BezierPoint2.X - left, m_BezierPoint2.Y - top);
                }
                // Each guide line runs from one handle to the anchor itself.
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
                // The border takes the polygon's point collections, and then both are refreshed so
                // the outline and the shape redraw with the same curve.
                m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(true);

                m_currentpolygon.Refresh(true);
                // Move places the handle thumbs at the X and Y values just set.
                m_BezierPoint1.Move();
                m_BezierPoint2.Move();
                SetBezierLineVisibility(true);
                // The mask is rebuilt at mouse-down only when CheckIsOutSide reported at least one
                // handle; the polygon's Tag text is then passed to UpdateSeletecdMask.
                if (outSideCount > 0)
                {
                    UpdateMask(MaskingUploadType.Bitmap);
                    if (m_currentpolygon.Tag != null)
                    {
                        string type = m_currentpolygon.Tag.ToString()!;
                        if (type != null)
                        {
                            UpdateSeletecdMask(type);
                        }
                    }
                }
            }
            else
            {
                // The exception is thrown and caught at once so that LogUtils records it with
                // location info; the click goes on to the tool actions below.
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
        // Tool actions run after selection, on the anchor just chosen. Each one requires the shape
        // under its Tag to be a CubicBezierPolygon, so ellipse and image anchors are left alone.
        if (toolBar.SelectTools == SelectTools.Bezier)
        {
            // The Bezier tool only turns Bezier on; an anchor that already has it is left as it
            // is.
            if (!m_currentAnchorPoint.IsEnableBezier && m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) &&
                (m_uiDictionary[m_currentAnchorPoint.Tag]) is CubicBezierPolygon)
            {
                Thumb_EnbaleBezier_Click(m_currentAnchorPoint, null);
            }
        }
        else if (toolBar.SelectTools == SelectTools.Add)
        {
            if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) &&
                (m_uiDictionary[m_currentAnchorPoint.Tag]) is CubicBezierPolygon)
            {
                Thumb_Add_Click(m_currentAnchorPoint, null);
            }
        }
        else if (toolBar.SelectTools == SelectTools.Subtract)
        {
            if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) &&
                (m_uiDictionary[m_currentAnchorPoint.Tag]) is CubicBezierPolygon)
            {
                // Remove gets no anchor argument; m_currentAnchorPoint has already been set above.
                Thumb_Remove_Click(null, null);
            }
        }
        // The marker flag is raised after every anchor click, as it is in the blend-point branch
        // above.
        m_isSendMarker = true;
    }

    private void Thumb_MouseMove(object sender, MouseEventArgs e)
    {
        Thumb thumb = (sender as Thumb)!;
        // Runs on every mouse move over a thumb, with the same unique-Key lookup as mouse-down; it
        // shows the anchor's own cursor and then calls UpdateSeletecdMask with an empty string.
        var anchorPoint = (m_anchorPoints.Where(o => o.Key == (thumb.DataContext).ToString()).Single());
        if (null != anchorPoint)
        {
            System.Windows.Input.Mouse.SetCursor(anchorPoint.Cursor);
        }
        UpdateSeletecdMask("");
    }

    private void Thumb_Ellipse_DragDelta(object sender, DragDeltaEventArgs e)
    {
        // Resizing happens only under the Selector tool; with any other tool, dragging a thumb has
        // no effect here.
        if (toolBar.SelectTools == (SelectTools.Selector))
        {
            //Ellipseは方向キーを持ち、細かく変更する
            System.Windows.Controls.Primitives.Thumb thumb = (sender as System.Windows.Controls.Primitives.Thumb)!;
            var point = (m_anchorPoints.Where(o => o.Key == (thumb.DataContext).ToString()).Single());
            m_currentellipse = (m_uiDictionary[point.Tag] as Ellipse)!;
            var points = m_anchorPoints.Where(c => c.Tag == point.Tag).ToList();

            var left = Canvas.GetLeft(m_currentellipse);
            var top = Canvas.GetTop(m_currentellipse);
            // Deltas are truncated toward zero, so sub-pixel motion is dropped: 3.7 becomes 3 and
            // -0.6 becomes 0.
            int intHorizontalChange = (int)e.HorizontalChange;
            int intVerticalChange = (int)e.VerticalChange;
            double h = intHorizontalChange;
            double v = intVerticalChange;
            //high
            if (point.AnchorPointType == AnchorPointType.NW || point.AnchorPointType == AnchorPointType.NE)
            {
                // The allowed range is gridContainer centred in _canvas. With a canvas height of
                // 1000 and a grid height of 800, the margin is 100, so the new top must lie in
                // 100..900. The height must also stay positive.
                if (top + v >= (_canvas.Height - gridContainer.Height) / 2 && top + v <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2
                    && m_currentellipse.Height - v > 0)
                {
                    m_currentellipse.Height = m_currentellipse.Height - v;
                    // The thumb is centred on the corner, so its top plus half its height is the
                    // corner; v is added because the thumb itself is moved only in the loop below.
                    Canvas.SetTop(m_currentellipse, Canvas.GetTop(thumb) + v + point.Height / 2);
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (points[i].AnchorPointType == AnchorPointType.NW || points[i].AnchorPointType == AnchorPointType.NE)
                        {
                            Canvas.SetTop(points[i].Thumb, Canvas.GetTop(points[i].Thumb) + v);
                        }
                    }
                }
            }

            //width
            if (point.AnchorPointType == AnchorPointType.NW || point.AnchorPointType == AnchorPointType.SW)
            {
                // Each edge is checked on its own, so a corner drag can be applied on one axis and
                // refused on the other.
                if (left + h >= (_canvas.Width - gridContainer.Width) / 2 && left + h <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2
                    && m_currentellipse.Width - h > 0)
                {
                    m_currentellipse.Width = m_currentellipse.Width - h;
                    Canvas.SetLeft(m_currentellipse, Canvas.GetLeft(thumb) + h + point.Width / 2);
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (points[i].AnchorPointType == AnchorPointType.NW || points[i].AnchorPointType == AnchorPointType.SW)
                        {
                            Canvas.SetLeft(points[i].Thumb, Canvas.GetLeft(points[i].Thumb) + h);
                        }
                    }
                }
            }

            // For the bottom edge, the ellipse's top stays put and only its height changes; the
            // new bottom (top+height+v) must stay inside the same range.
            if (point.AnchorPointType == AnchorPointType.SE || point.AnchorPointType == AnchorPointType.SW)
            {
                if (top + m_currentellipse.Height + v >= (_canvas.Height - gridContainer.Height) / 2 && top + m_currentellipse.Height + v <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2
                    && m_currentellipse.Height + v > 0)
                {
                    m_currentellipse.Height = m_currentellipse.Height + v;
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (points[i].AnchorPointType == AnchorPointType.SW || points[i].AnchorPointType == AnchorPointType.SE)
                        {
                            Canvas.SetTop(points[i].Thumb, Canvas.GetTop(points[i].Thumb) + v);
                        }
                    }
                }
            }

            // The right edge mirrors the bottom edge on the horizontal axis.
            if (point.AnchorPointType == AnchorPointType.SE || point.AnchorPointType == AnchorPointType.NE)
            {
                if (left + m_currentellipse.Width + h >= (_canvas.Width - gridContainer.Width) / 2 && left + m_currentellipse.Width + h <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2
                    && m_currentellipse.Width + h > 0)
                {
                    m_currentellipse.Width = m_currentellipse.Width + h;
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (points[i].AnchorPointType == AnchorPointType.SE || points[i].AnchorPointType == AnchorPointType.NE)
                        {
                            Canvas.SetLeft(points[i].Thumb, Canvas.GetLeft(points[i].Thumb) + h);
                        }
                    }
                }
            }
            // The selection border wraps the ellipse with m_borderThickness on every side: a
            // 200x100 ellipse with thickness 2 gets a 204x104 border placed two units up and to
            // the left.
            m_currentBorder.Width = m_currentellipse.Width + 2 * m_borderThickness;
            m_currentBorder.Height = m_currentellipse.Height + 2 * m_borderThickness;
            Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentellipse) - m_borderThickness);
            Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentellipse) - m_borderThickness);
            // Every anchor of the shape gets UpdateLocation, whether or not its thumb moved.
            foreach (var item in points)
            {
                item.UpdateLocation();
            }
            //The gradient profile is linked to the area
            if (m_BlendPoint.IsVisibility)
            {
                // While the blend point is shown, each resize step sends the ellipse's Tag text on
                // the MaskGradationBorder token.
                if (m_currentellipse.Tag!.ToString() is string type)
                {
                    WeakReferenceMessenger.Default.Send(type, MessageToken.MaskGradationBorder);
                }
            }
        }
    }

    private void Thumb_Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Forcing Selector before the shared handler means no Bezier, Add or Subtract action runs
        // for ellipse thumbs, and the following drag deltas pass the Selector check.
        toolBar.SelectTools = SelectTools.Selector;
        Thumb_MouseLeftButtonDown(sender, e);
    }

    
    private void Thumb_Image_DragDelta(object sender, DragDeltaEventArgs e)
    {
        // Follows the same corner-resize rules as the ellipse handler, applied to an Image; unlike
        // that handler, it scales the border and sends no gradation message.
        if (toolBar.SelectTools == (SelectTools.Selector))
        {
            //Imageは方向キーを持ち、細かく変更する
            Thumb thumb = (sender as Thumb)!;
            var point = (m_anchorPoints.Where(o => o.Key == (thumb.DataContext).ToString()).Single());
            m_currentImage = (m_uiDictionary[point.Tag] as System.Windows.Controls.Image)!;
            var points = m_anchorPoints.Where(c => c.Tag == point.Tag).ToList();

            var left = Canvas.GetLeft(m_currentImage);
            var top = Canvas.GetTop(m_currentImage);
            int intHorizontalChange = (int)e.HorizontalChange;
            int intVerticalChange = (int)e.VerticalChange;
            double h = intHorizontalChange;
            double v = intVerticalChange;
            //high
            if (point.AnchorPointType == AnchorPointType.NW || point.AnchorPointType == AnchorPointType.NE)
            {
                if (top + v >= (_canvas.Height - gridContainer.Height) / 2 && top + v <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2
                    && m_currentImage.Height - v > 0)
                {
                    m_currentImage.Height = m_currentImage.Height - v;
                    Canvas.SetTop(m_currentImage, Canvas.GetTop(thumb) + v + point.Height / 2);
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (points[i].AnchorPointType == AnchorPointType.NW || points[i].AnchorPointType == AnchorPointType.NE)
                        {
                            Canvas.SetTop(points[i].Thumb, Canvas.GetTop(points[i].Thumb) + v);
                        }
                    }
                }
            }

            //width
            if (point.AnchorPointType == AnchorPointType.NW || point.AnchorPointType == AnchorPointType.SW)
            {
                if (left + h >= (_canvas.Width - gridContainer.Width) / 2 && left + h <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2
                    && m_currentImage.Width - h > 0)
                {
                    m_currentImage.Width = m_currentImage.Width - h;
                    Canvas.SetLeft(m_currentImage, Canvas.GetLeft(thumb) + h + point.Width / 2);
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (points[i].AnchorPointType == AnchorPointType.NW || points[i].AnchorPointType == AnchorPointType.SW)
                        {
                            Canvas.SetLeft(points[i].Thumb, Canvas.GetLeft(points[i].Thumb) + h);
                        }
                    }
                }
            }

            if (point.AnchorPointType == AnchorPointType.SE || point.AnchorPointType == AnchorPointType.SW)
            {
                if (top + m_currentImage.Height + v >= (_canvas.Height - gridContainer.Height) / 2 && top + m_currentImage.Height + v <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2
                    && m_currentImage.Height + v > 0)
                {
                    m_currentImage.Height = m_currentImage.Height + v;
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (points[i].AnchorPointType == AnchorPointType.SW || points[i].AnchorPointType == AnchorPointType.SE)
                        {
                            Canvas.SetTop(points[i].Thumb, Canvas.GetTop(points[i].Thumb) + v);
                        }
                    }
                }
            }

            if (point.AnchorPointType == AnchorPointType.SE || point.AnchorPointType == AnchorPointType.NE)
            {
                if (left + m_currentImage.Width + h >= (_canvas.Width - gridContainer.Width) / 2 && left + m_currentImage.Width + h <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2
                    && m_currentImage.Width + h > 0)
                {
                    m_currentImage.Width = m_currentImage.Width + h;
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (points[i].AnchorPointType == AnchorPointType.SE || points[i].AnchorPointType == AnchorPointType.NE)
                        {
                            Canvas.SetLeft(points[i].Thumb, Canvas.GetLeft(points[i].Thumb) + h);
                        }
                    }
                }
            }

            // Here the thickness is divided by m_ViewModel.Scale: thickness 2 at scale 2 gives 1
            // unit per side, so a 200x100 image gets a 202x102 border.
            m_currentBorder.Width = m_currentImage.Width + 2 * m_borderThickness/m_ViewModel.Scale;
            m_currentBorder.Height = m_currentImage.Height + 2 * m_borderThickness/m_ViewModel.Scale;
            Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentImage) - m_borderThickness / m_ViewModel.Scale);
            Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentImage) - m_borderThickness / m_ViewModel.Scale);
            foreach (var item in points)
            {
                item.UpdateLocation();
            }
        }
    }

    private void Thumb_Image_DragCompleted(object sender, DragCompletedEventArgs e)
    {
        if (toolBar.SelectTools == (SelectTools.Selector))
        {
            // A click without movement ends with zero change and does not rebuild the mask.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                // Image shapes rebuild with the Bitmap upload type, and the marker flag is raised
                // only when the image actually moved.
                UpdateMask(MaskingUploadType.Bitmap);
                UpdateSeletecdMask("");
                m_isSendMarker = true;
            }
        }
    }

    private void Thumb_Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Selector is forced for the same reason as for ellipse thumbs.
        toolBar.SelectTools = SelectTools.Selector;
        Thumb_MouseLeftButtonDown(sender, e);
    }

    private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
    {
        if (toolBar.SelectTools == (SelectTools.Selector))
        {
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                // Other thumbs rebuild with the Line upload type instead of Bitmap.
                UpdateMask(MaskingUploadType.Line);
                UpdateSeletecdMask("");
            }
        }
        // Unlike the image handler, this one raises the marker flag at the end of every drag,
        // whatever the tool or movement.
        m_isSendMarker = true;
    }
}
