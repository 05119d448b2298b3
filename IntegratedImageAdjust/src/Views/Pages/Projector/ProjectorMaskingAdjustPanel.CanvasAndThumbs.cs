/*
 * Manages the mask elements on the projector masking canvas: their z-order, removal, image
 * replacement, dragging, wheel zoom and the corner anchor thumbs attached to them. Elements live
 * in m_uiDictionary under a guid string, and anchor points in m_anchorPoints carry the same guid
 * as their Tag, which is how a move or removal finds them. Mouse down starts a drag, mouse move
 * shifts the element, its anchors, the blend point and the selection border together, and mouse up
 * sends the change. Changes go out through WeakReferenceMessenger: MaskUpload carries a
 * MaskingUploadType, and MaskUpdateMarker and MaskReset carry an empty string. Every edit sets
 * m_isSendMarker to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using CommunityToolkit.Mvvm.Messaging;

using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Projector;

public partial class ProjectorMaskingAdjustPanel
{
    /// <summary>
    /// Change Z-Index mask
    /// </summary>
    /// <param name="guid"></param>
    /// <param name="zindex"></param>
    public void ResetZindex(string guid, int zindex)
    {
        // Matches on each element's Tag string, not on the dictionary key, and scans every entry.
        // Every element whose Tag equals guid gets the new z-index. An element whose Tag is null
        // or empty is never changed.
        foreach (KeyValuePair<string, UIElement> element in m_uiDictionary)
        {
            if (element.Value is FrameworkElement)
            {
                if (element.Value as FrameworkElement is FrameworkElement image)
                {
                    if (image.Tag is not null)
                    {
                        var key = image.Tag.ToString();
                        if (!string.IsNullOrEmpty(key) && key.Equals(guid))
                        {
                            Panel.SetZIndex(image, zindex);
                        }
                    }
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("image is null"));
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
    /// Remove element in canvas
    /// </summary>
    /// <param name="guid"></param>
    public void RemoveUIElement(string guid)
    {

        // An unknown guid does nothing and sends no message.
        if (m_uiDictionary.ContainsKey(guid))
        {
            UIElement ui = m_uiDictionary[guid];
            m_Canvas.Children.Remove(ui);
            // ToList takes a snapshot, because removing from the m_anchorPoints list while
            // enumerating the live Where query would throw InvalidOperationException. Each anchor
            // tagged with guid loses its Thumb from the canvas and its entry in the list.
            foreach (AnchorPoint point in m_anchorPoints.Where(c => c.Tag == guid).ToList())
            {
                m_Canvas.Children.Remove(point.Thumb);
                _ = m_anchorPoints.Remove(point);
            }
            // Hides the Bezier lines, both selection borders and the blend point whether or not
            // the removed element was the selected one.
            SetBezierLineVisibility(false);
            m_currentBezierBorder.Visibility = Visibility.Hidden;
            m_currentBorder.Visibility = Visibility.Hidden;
            m_BlendBorder.Visibility = Visibility.Hidden;
            m_BlendPoint.IsVisibility = false;

            // The dictionary entry goes last, after the canvas cleanup, and a Bitmap upload
            // follows.
            _ = m_uiDictionary.Remove(guid);

            UpdateMask(CommonEnum.MaskingUploadType.Bitmap);
        }
    }

    /// <summary>
    ///Change image source
    /// </summary>
    /// <param name="guid"></param>
    /// <param name="bitmapimage"></param>
    /// <param name="isInvert"></param>
    public void ChangeImagePath(string guid, BitmapImage bitmapimage, bool isInvert)
    {
        // An unknown guid does nothing. For an element that is not an Image, the source stays the
        // same, but the element is still reselected and an upload is still sent.
        if (m_uiDictionary.ContainsKey(guid))
        {
            UIElement ui = m_uiDictionary[guid];
            if (ui is Image image)
            {
                _ = image.Source = bitmapimage;
                // InvertIMG runs on the bitmap just assigned, and its result replaces the source,
                // so the element ends up showing only the inverted image.
                if (isInvert)
                {
                    _ = image.Source = InvertIMG((BitmapSource)image.Source);
                }
            }
            // Reselects the mask, passing isInvert through, then requests a Bitmap upload.
            SetMaskSelected(guid, true, false, 0d, isInvert);
            UpdateMask(CommonEnum.MaskingUploadType.Bitmap);
        }
    }

    /// <summary>
    /// Event right click in canvas
    /// </summary>
    /// <param name="canvas"></param>
    private void AddPanAndZoomCanvasContentMenu(Canvas canvas)
    {
        // The items are added at fixed positions: 0 is reset, 1 is flip vertical and 2 is flip
        // horizontal. Canvas_ContextMenu_Opened reads them by these indexes, so changing the order
        // breaks the casts and labels there. The headers start from the view model and are
        // replaced with language texts each time the menu opens.
        canvas.ContextMenu = new ContextMenu();

        MenuItem reset = new()
        {
            Header = m_ViewModel.MenuItem_Reset
        };
        reset.Click += new RoutedEventHandler(ResetItem_Click);
        _ = canvas.ContextMenu.Items.Add(reset);

        MenuItem flipVertical = new()
        {
            Header = m_ViewModel.MenuItem_FlipVertical
        };
        flipVertical.Click += new RoutedEventHandler(FlipVerItem_Click);
        _ = canvas.ContextMenu.Items.Add(flipVertical);

        MenuItem clipVertical = new()
        {
            Header = m_ViewModel.MenuItem_FlipHorizontal
        };
        clipVertical.Click += new RoutedEventHandler(FlipHorItem_Click);
        _ = canvas.ContextMenu.Items.Add(clipVertical);

        canvas.ContextMenu.Opened += Canvas_ContextMenu_Opened;
    }

    private void Canvas_ContextMenu_Opened(object sender, RoutedEventArgs e)
    {
        // Each time the menu opens, the labels are refreshed from LanguageUtils. All three items
        // are enabled only while _maskAdjustData exists and its MaskSetting.Enable is true.
        if (sender is ContextMenu contextMenu)
        {
            ((MenuItem)contextMenu.Items[0]).Header = LanguageUtils.GetLanguageText("GL_Reset");
            ((MenuItem)contextMenu.Items[1]).Header = LanguageUtils.GetLanguageText("GL_FlipVertical");
            ((MenuItem)contextMenu.Items[2]).Header = LanguageUtils.GetLanguageText("GL_FlipHorizontal");

            ((MenuItem)contextMenu.Items[0]).IsEnabled = _maskAdjustData is not null && _maskAdjustData.MaskSetting.Enable;
            ((MenuItem)contextMenu.Items[1]).IsEnabled = _maskAdjustData is not null && _maskAdjustData.MaskSetting.Enable;
            ((MenuItem)contextMenu.Items[2]).IsEnabled = _maskAdjustData is not null && _maskAdjustData.MaskSetting.Enable;
        }
    }

    private void FlipHorItem_Click(object sender, RoutedEventArgs e)
    {
        // At 90 or 270 degrees, the on-screen horizontal axis runs along the element's Y axis, so
        // FlipY is toggled instead of FlipX. For example, FlipAngle 90 with FlipY 1 gives FlipY
        // -1. Angles of 0, 180 or any other value toggle FlipX.
        switch (m_ViewModel.FlipAngle)
        {
            case 0:
                m_ViewModel.FlipX = -m_ViewModel.FlipX;
                break;
            case 90:
                m_ViewModel.FlipY = -m_ViewModel.FlipY;
                break;
            case 180:
                m_ViewModel.FlipX = -m_ViewModel.FlipX;
                break;
            case 270:
                m_ViewModel.FlipY = -m_ViewModel.FlipY;
                break;
            default:
                m_ViewModel.FlipX = -m_ViewModel.FlipX;
                break;
        }
        // A value of -1 counts as mirrored. Mirrored, the outer border's left becomes container
        // width minus outer width plus 22, so its right edge sits 22 past the container's right
        // edge. For example, container 800 and outer 600 give 222. Unmirrored, it is placed 22
        // before the container's left edge at -22.
        if (m_ViewModel.FlipX == -1)
        {
            Canvas.SetLeft(gridOutSideBorder, gridContainerBorder.Width - gridOutSideBorder.Width + 22);
        }
        else
        {
            Canvas.SetLeft(gridOutSideBorder, -22);
        }
        if (m_ViewModel.FlipY == -1)
        {
            Canvas.SetTop(gridOutSideBorder, gridContainerBorder.Height - gridOutSideBorder.Height + 22);
        }
        else
        {
            Canvas.SetTop(gridOutSideBorder, -22);
        }
        // Sends a full upload first, then the marker message, then sets the flag.
        UpdateMask(CommonEnum.MaskingUploadType.All);
        WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.MaskUpdateMarker);
        m_isSendMarker = true;
    }

    private void FlipVerItem_Click(object sender, RoutedEventArgs e)
    {
        // The mirror of the horizontal handler: at 90 or 270 degrees FlipX is toggled, and
        // otherwise FlipY is toggled.
        switch (m_ViewModel.FlipAngle)
        {
            case 0:
                m_ViewModel.FlipY = -m_ViewModel.FlipY;
                break;
            case 90:
                m_ViewModel.FlipX = -m_ViewModel.FlipX;
                break;
            case 180:
                m_ViewModel.FlipY = -m_ViewModel.FlipY;
                break;
            case 270:
                m_ViewModel.FlipX = -m_ViewModel.FlipX;
                break;
            default:
                m_ViewModel.FlipY = -m_ViewModel.FlipY;
                break;
        }

        // The same outer border placement as in FlipHorItem_Click, recomputed from both flip
        // values after the toggle.
        if (m_ViewModel.FlipX == -1)
        {
            Canvas.SetLeft(gridOutSideBorder, gridContainerBorder.Width - gridOutSideBorder.Width + 22);
        }
        else
        {
            Canvas.SetLeft(gridOutSideBorder, -22);
        }
        if (m_ViewModel.FlipY == -1)
        {
            Canvas.SetTop(gridOutSideBorder, gridContainerBorder.Height - gridOutSideBorder.Height + 22);
        }
        else
        {
            Canvas.SetTop(gridOutSideBorder, -22);
        }
        UpdateMask(CommonEnum.MaskingUploadType.All);
        WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.MaskUpdateMarker);
        m_isSendMarker = true;
    }

    /// <summary>
    /// Event when click on Reset
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ResetItem_Click(object sender, RoutedEventArgs e)
    {
        // The mask and line mask are rebuilt before any message goes out. Listeners then receive
        // MaskReset, MaskUpload with All, and MaskUpdateMarker in that order. The zoom scale is
        // reset last.
        ResetMask();
        InitLineMask();
        WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.MaskReset);
        UpdateMask(CommonEnum.MaskingUploadType.All);
        WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.MaskUpdateMarker);
        ResetScale();
        m_isSendMarker = true;
    }

    /// <summary>
    /// Update mask
    /// </summary>
    private void UpdateMask(CommonEnum.MaskingUploadType maskingUploadType)
    {
        // The enum is sent boxed as object with the MaskUpload token. The messenger matches
        // recipients by message type and token, so receivers must register for object on this
        // token, and a registration for the enum type would not receive it.
        WeakReferenceMessenger.Default.Send<object, string>(maskingUploadType, MessageToken.MaskUpload);
    }

    #region Pan and Zoom Event

    /// <summary>
    /// Event mouse down canvas
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PanAndZoomCanvas_MouseDown(object sender, MouseButtonEventArgs e)
    {

        if (e.ChangedButton == MouseButton.Right)
        {
            // A right click stores the mouse position mapped through the inverse of the canvas
            // transform, which gives untransformed canvas coordinates.
            m_Canvas.InitialMousePosition = m_Canvas.MTransform.Inverse.Transform(e.GetPosition(this));
        }

        // A hard cast, so e.Source must be a UIElement.
        var src = (UIElement)e.Source;

        if (e.ChangedButton == MouseButton.Left)
        {
            // A left-button drag starts with the Selector tool, or with any tool when a
            // CubicBezierPolygon is clicked. It also needs the clicked element to be a direct
            // child of m_Canvas.
            if (toolBar.SelectTools == SelectTools.Selector || src is CubicBezierPolygon)
            {
                if (m_Canvas.Children.Contains(src))
                {
                    m_Canvas.SelectedElement = src;
                    // The start position is stored divided by ScaleX and ScaleY, the same units
                    // PanAndZoomCanvas_MouseMove uses, so their difference is a canvas delta. For
                    // example, a mouse at (300,200) with scale 2 is stored as (150,100).
                    Point pos = Mouse.GetPosition(this);
                    pos.X /= m_ViewModel.ScaleX;
                    pos.Y /= m_ViewModel.ScaleY;
                    m_Canvas.PrePos = pos;
                    m_Canvas.Dragging = true;
                }
            }
        }
    }

    /// <summary>
    /// Event on left mouse up canvas
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PanAndZoomCanvas_LeftMouseUp(object sender, MouseButtonEventArgs e)
    {
        // Every left-button release ends the drag. The upload and the selection refresh happen
        // only when a move actually took place and a mask is selected, so a click without movement
        // sends nothing.
        m_Canvas.SelectedElement?.ReleaseMouseCapture();
        m_Canvas.Dragging = false;
        m_Canvas.SelectedElement = null;
        if (m_Canvas.Moving)
        {
            if (m_currentSeletedUIelement is not null)
            {
                UpdateMask(CommonEnum.MaskingUploadType.Bitmap);
                UpdateSeletecdMask(string.Empty);
            }
            m_Canvas.Moving = false;
            m_isSendMarker = true;
        }
    }

    /// <summary>
    /// Event mouse move canvas
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PanAndZoomCanvas_MouseMove(object sender, MouseEventArgs e)
    {
        // PrePos is updated on every move event while dragging, even when nothing is moved, so the
        // next delta starts from the latest pointer position.
        if (m_Canvas.Dragging && e.LeftButton == MouseButtonState.Pressed)
        {
            var x = Mouse.GetPosition(this).X / m_ViewModel.ScaleX;
            var y = Mouse.GetPosition(this).Y / m_ViewModel.ScaleY;

            // Events raised by a Thumb do not move the selected element.
            if (m_Canvas.SelectedElement is not null && !(sender is Thumb))
            {

                var left = Canvas.GetLeft(m_Canvas.SelectedElement);
                var top = Canvas.GetTop(m_Canvas.SelectedElement);

                double newX = 0;
                double newY = 0;

                // Maps the pointer delta into the element's axes using FlipAngle. For example, at
                // 90 degrees a pointer move of +10 in x and 0 in y gives newX = left and newY =
                // top - 10. At 180 degrees both deltas are negated.
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        newX = left + x - m_Canvas.PrePos.X;
                        newY = top + y - m_Canvas.PrePos.Y;
                        break;
                    case 90:
                        newX = left + y - m_Canvas.PrePos.Y;
                        newY = top - (x - m_Canvas.PrePos.X);
                        break;
                    case 180:
                        newX = left - (x - m_Canvas.PrePos.X);
                        newY = top - (y - m_Canvas.PrePos.Y);
                        break;
                    case 270:
                        newX = left - (y - m_Canvas.PrePos.Y);
                        newY = top + x - m_Canvas.PrePos.X;
                        break;
                    default:
                        newX = left + x - m_Canvas.PrePos.X;
                        newY = top + y - m_Canvas.PrePos.Y;
                        break;
                }

                // CheckIsOutSide may adjust newX and newY through ref, and every position set
                // below uses the adjusted values.
                CheckIsOutSide((FrameworkElement)m_Canvas.SelectedElement, ref newX, ref newY);

                m_Canvas.Moving = true;

                // A reverse lookup by value that scans the whole dictionary. If the dragged
                // element is not a registered mask, nothing moves, but Moving is already true.
                var elementChange = m_uiDictionary.Where(_q => _q.Value == m_Canvas.SelectedElement).ToList();
                if (elementChange.Count > 0)
                {
                    var keys = elementChange.FirstOrDefault().Key;
                    foreach (AnchorPoint point in m_anchorPoints.Where(c => c.Tag == keys).ToList())
                    {
                        // Anchors shift by the same offset as the element. For example, left 100,
                        // newX 110 and an anchor at X 100 give an anchor X of 110.
                        point.X = newX + point.X - left;
                        point.Y = newY + point.Y - top;
                        point.Move();
                    }


                    // The blend border is positioned from the old blend point coordinates before
                    // those coordinates are updated, so both end up at the same shifted place.
                    if (m_BlendPoint.IsVisibility)
                    {
                        Canvas.SetLeft(m_BlendBorder, newX + m_BlendPoint.X - left);
                        Canvas.SetTop(m_BlendBorder, newY + m_BlendPoint.Y - top);
                        m_BlendPoint.X = newX + m_BlendPoint.X - left;
                        m_BlendPoint.Y = newY + m_BlendPoint.Y - top;
                        m_BlendPoint.Move();
                    }

                    if (m_Canvas.SelectedElement is Image)
                    {
                        // The Image border is offset up and left by m_borderThickness divided by
                        // Scale. For example, a thickness of 2 at scale 0.5 gives an offset of 4.
                        Canvas.SetLeft(m_currentBorder, newX - m_borderThickness / m_ViewModel.Scale);
                        Canvas.SetTop(m_currentBorder, newY - m_borderThickness / m_ViewModel.Scale);
                    }
                    else if (m_Canvas.SelectedElement is CubicBezierPolygon)
                    {
                        Canvas.SetLeft(m_currentBezierBorder, newX);
                        Canvas.SetTop(m_currentBezierBorder, newY);
                    }
                    else
                    {
                        Canvas.SetLeft(m_currentBorder, newX);
                        Canvas.SetTop(m_currentBorder, newY);
                    }

                    // Anchors, the blend point and the borders were all computed from left and
                    // top, which were captured before this line.
                    Canvas.SetLeft(m_Canvas.SelectedElement, newX);
                    Canvas.SetTop(m_Canvas.SelectedElement, newY);

                    // The selection is refreshed on every move event, but the upload waits for
                    // mouse up.
                    UpdateSeletecdMask("");
                }

            }
            m_Canvas.PrePos = new Point(x, y);
        }
    }

    /// <summary>
    /// Move element on canvas
    /// </summary>
    /// <param name="element"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    private void MoveElement(UIElement element, double x, double y)
    {
        // x and y are offsets added to the current position, not target coordinates. Unlike a
        // mouse drag, they are not rotated by FlipAngle. This method sets m_isSendMarker but sends
        // no upload, and an element not found in m_uiDictionary is ignored.
        if (element is null) { return; }
        var elementChange = m_uiDictionary.Where(_q => _q.Value == element).ToList();
        if (elementChange.Count > 0)
        {
            var keys = elementChange.FirstOrDefault().Key;
            var listAnchor = m_anchorPoints.Where(c => c.Tag == keys).ToList();
            var left = Canvas.GetLeft(element);
            var top = Canvas.GetTop(element);

            var newX = x + left;
            var newY = y + top;

            // Both the element and its helpers use the position after CheckIsOutSide has adjusted
            // it.
            CheckIsOutSide((FrameworkElement)element, ref newX, ref newY);

            foreach (AnchorPoint point in listAnchor)
            {
                point.X = newX + point.X - left;
                point.Y = newY + point.Y - top;
                point.Move();
            }


            if (m_BlendPoint.IsVisibility)
            {
                Canvas.SetLeft(m_BlendBorder, newX + m_BlendPoint.X - left);
                Canvas.SetTop(m_BlendBorder, newY + m_BlendPoint.Y - top);
                m_BlendPoint.X = newX + m_BlendPoint.X - left;
                m_BlendPoint.Y = newY + m_BlendPoint.Y - top;
                m_BlendPoint.Move();
            }

            if (element is Image)
            {
                Canvas.SetLeft(m_currentBorder, newX - m_borderThickness / m_ViewModel.Scale);
                Canvas.SetTop(m_currentBorder, newY - m_borderThickness / m_ViewModel.Scale);
            }
            else if (element is CubicBezierPolygon)
            {
                Canvas.SetLeft(m_currentBezierBorder, newX);
                Canvas.SetTop(m_currentBezierBorder, newY);
            }
            else
            {
                Canvas.SetLeft(m_currentBorder, newX);
                Canvas.SetTop(m_currentBorder, newY);
            }
            Canvas.SetLeft(element, newX);
            Canvas.SetTop(element, newY);
            m_isSendMarker = true;
        }
    }

    /// <summary>
    /// Event mouse wheel canvas
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void PanAndZoomCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Each wheel event zooms by ZoomFactor. Zooming in is refused once Scale times ZoomFactor
        // exceeds 2, and zooming out once Scale divided by ZoomFactor drops below 0.5. For
        // example, Scale 1.9 and factor 1.1 give 2.09, so a zoom in is ignored.
        var zoom = m_Canvas.ZoomFactor;
        if (m_Canvas.Scale * m_Canvas.ZoomFactor > 2 && e.Delta > 0)
        {
            return;
        }

        if (m_Canvas.Scale / m_Canvas.ZoomFactor < 0.5 && e.Delta < 0)
        {
            return;
        }
        if (e.Delta < 0)
        {
            // Zooming out uses the reciprocal, so a factor of 1.25 becomes 0.8.
            zoom = 1 / zoom;
        }


        var point = e.GetPosition(this);

        System.Windows.Media.Matrix transformMatrix = m_Canvas.MTransform.Matrix;

        // Scales the matrix around the cursor position in panel coordinates, which keeps the point
        // under the cursor fixed in the transform.
        transformMatrix.ScaleAt(zoom, zoom, point.X, point.Y);

        m_Canvas.MTransform.Matrix = transformMatrix;

        // Each child's Canvas left and top are also multiplied by zoom. For example, a left of 50
        // at zoom 1.25 becomes 62.5. Every child gets the same MatrixTransform instance. An unset
        // left or top is NaN and stays NaN.
        foreach (UIElement child in m_Canvas.Children)
        {
            var oldLeft = Canvas.GetLeft(child);
            var oldRop = Canvas.GetTop(child);

            var newLeft = oldLeft * zoom;
            var newRop = oldRop * zoom;
            Canvas.SetLeft(child, newLeft);
            Canvas.SetTop(child, newRop);
            child.RenderTransform = m_Canvas.MTransform;
        }
    }

    #endregion

    #region Add Element
    /// <summary>
    /// Add point indicate image
    /// </summary>
    /// <param name="image"></param>
    private void AddImageThumb(Image image, string guid)
    {
        // The four corners come from the image's Canvas left and top plus its Width and Height. If
        // Width or Height is unset, it is NaN, and so are the corners built from it.
        var imgLeft = Canvas.GetLeft(image);
        var imgTop = Canvas.GetTop(image);
        var list = new List<AnchorPoint>();
        // Image thumbs always use the ZINDEX_THUMB constant, while ellipse thumbs take their
        // z-index from the caller.
        AnchorPoint NW = new(imgLeft, imgTop, AnchorPointType.NW, guid, ZINDEX_THUMB);
        AnchorPoint NE = new(imgLeft + image.Width, imgTop, AnchorPointType.NE, guid, ZINDEX_THUMB);
        AnchorPoint SW = new(imgLeft, imgTop + image.Height, AnchorPointType.SW, guid, ZINDEX_THUMB);
        AnchorPoint SE = new(imgLeft + image.Width, imgTop + image.Height, AnchorPointType.SE, guid, ZINDEX_THUMB);
        list.Add(NW);
        list.Add(NE);
        list.Add(SW);
        list.Add(SE);
        foreach (AnchorPoint point in list)
        {
            // Each anchor is drawn, hidden until a selection shows it, added to the canvas and
            // wired to the image-specific drag and press handlers.
            point.Draw();
            point.IsVisibility = false;
            m_Canvas.Children.Add(point.Thumb);
            point.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_Image_DragDelta);
            point.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_Image_DragCompleted);
            point.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
            point.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_Image_MouseLeftButtonDown);
            ResetThumb(point.Thumb);
        }
        // Each anchor is registered under the guid so that RemoveUIElement and the move code can
        // find it by Tag.
        m_anchorPoints.AddRange(list);
    }

    /// <summary>
    /// Add point indicate ellipse
    /// </summary>
    /// <param name="ellipse"></param>
    private void AddEllipseThumb(Ellipse ellipse, string guid, int zindex)
    {
        // Uses the same corner layout from the ellipse's bounding box. The ellipse has its own
        // DragDelta and mouse-down handlers but shares Thumb_Image_DragCompleted with images.
        var imgLeft = Canvas.GetLeft(ellipse);
        var imgTop = Canvas.GetTop(ellipse);
        var list = new List<AnchorPoint>();
        AnchorPoint NW = new(imgLeft, imgTop, AnchorPointType.NW, guid, zindex);
        AnchorPoint NE = new(imgLeft + ellipse.Width, imgTop, AnchorPointType.NE, guid, zindex);
        AnchorPoint SW = new(imgLeft, imgTop + ellipse.Height, AnchorPointType.SW, guid, zindex);
        AnchorPoint SE = new(imgLeft + ellipse.Width, imgTop + ellipse.Height, AnchorPointType.SE, guid, zindex);
        list.Add(NW);
        list.Add(NE);
        list.Add(SW);
        list.Add(SE);
        foreach (AnchorPoint point in list)
        {
            point.Draw();
            point.IsVisibility = false;
            m_Canvas.Children.Add(point.Thumb);
            point.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_Ellipse_DragDelta);
            point.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
            point.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_Image_DragCompleted);
            point.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_Ellipse_MouseLeftButtonDown);
            ResetThumb(point.Thumb);
        }
        m_anchorPoints.AddRange(list);
    }
    #endregion
}
