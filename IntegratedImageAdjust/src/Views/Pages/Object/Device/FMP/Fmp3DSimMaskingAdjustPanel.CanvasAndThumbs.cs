/*
 * Drives the mask-editing canvas: it flips and resets the mask, selects and drags shapes with the
 * mouse, zooms with the wheel, and puts corner anchor thumbs on images and ellipses. Flip, scale
 * and rotation values are read from and written to m_ViewModel by field name through Utilities, so
 * each handler uses the current values. Mouse down stores the selected element and a scale-divided
 * start point in m_Canvas. Mouse move shifts that element, its anchor points, the blend point and
 * its border by the delta, mapped through FlipAngle. Mouse up ends the drag and pushes the mask.
 * Changes are announced through WeakReferenceMessenger tokens.
 */
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Wpf.Ui.Controls;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;
using Timer = System.Timers.Timer;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimMaskingAdjust.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Flips the mask vertically as it appears on screen. At 90 and 270 degrees the screen's
        /// vertical axis lies along the element's X axis, so FlipX is negated instead of FlipY, and
        /// any other angle is handled like 0.
        /// </summary>
        private void FlipVerItem_Click(object sender, RoutedEventArgs e)
        {
            // The casts unbox the results, so the view-model fields must hold a double for FlipX
            // and FlipY and an int for FlipAngle.
            double FlipX = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipX");
            double FlipY = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipY");
            int flipAngle = (int)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipAngle");

            switch (flipAngle)
            {
                case 0:
                    Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipY", -1 * FlipY);
                    break;
                case 90:
                    Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipX", -1 * FlipX);
                    break;
                case 180:
                    Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipY", -1 * FlipY);
                    break;
                case 270:
                    Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipX", -1 * FlipX);
                    break;
                default:
                    Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipY", -1 * FlipY);
                    break;
            }

            // The new values are read back from the view model, because the switch above wrote one
            // of them by name and did not change these locals.
            FlipX = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipX");
            FlipY = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipY");

            // A mirrored axis moves gridOutSideBorder so that it hangs 22 units past the far edge
            // of the container instead of the near one. For example, with a container width of 800
            // and an outer width of 844, the mirrored left is 800 - 844 + 22 = -22, the same as
            // the unflipped value.
            if (FlipX == -1)
            {
                Canvas.SetLeft(gridOutSideBorder, gridContainerBorder.Width - gridOutSideBorder.Width + 22);
            }
            else
            {
                Canvas.SetLeft(gridOutSideBorder, -22);
            }
            if (FlipY == -1)
            {
                Canvas.SetTop(gridOutSideBorder, gridContainerBorder.Height - gridOutSideBorder.Height + 22);
            }
            else
            {
                Canvas.SetTop(gridOutSideBorder, -22);
            }
            // The mask is uploaded before the marker update is broadcast, so that receivers of
            // MaskUpdateMarker see the flipped mask.
            UpdateMask();
            WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.MaskUpdateMarker);
        }

        /// <summary>
        /// The reset steps run in order: reset the mask data, rebuild the line mask, announce
        /// MaskReset, upload, refresh the markers, and restore the zoom last.
        /// </summary>
        private void ResetItem_Click(object sender, RoutedEventArgs e)
        {
            ResetMask();

            InitLineMask();

            WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.MaskReset);

            UpdateMask();

            WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.MaskUpdateMarker);

            ResetScale();
        }


        /// <summary>
        /// Only broadcasts MaskUpload with an empty string; the receivers of that token do the
        /// upload work.
        /// </summary>
        private void UpdateMask()
        {
            WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.MaskUpload);
        }

        /// <summary>
        /// キャンパスで左クリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanAndZoomCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The scales are read on every press, so a zoom change takes effect on the next drag
            // without any cached state.
            double ScaleX = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "ScaleX");
            double ScaleY = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "ScaleY");

            if (e.ChangedButton == MouseButton.Right)
            {
                // A right press stores the pointer position mapped back through the inverse of the
                // canvas transform, which gives unzoomed canvas coordinates.
                m_Canvas.InitialMousePosition = m_Canvas.MTransform.Inverse.Transform(e.GetPosition(this));
            }

            var originalSource = (UIElement)e.Source;

            if (e.ChangedButton == MouseButton.Left)
            {
                // A drag starts with the Selector tool, or with any tool when the press lands on a
                // CubicBezierPolygon. In both cases it starts only when the source is a direct
                // child of m_Canvas, so anchor thumbs and nested parts are not picked up here.
                if (toolBar.SelectTools == SelectTools.Selector || originalSource is CubicBezierPolygon)
                {
                    if (m_Canvas.Children.Contains(originalSource))
                    {
                        m_Canvas.SelectedElement = originalSource;
                        var pos = Mouse.GetPosition(this);

                        // The position is divided by the view-model scale so that PrePos uses the
                        // same units as the positions in PanAndZoomCanvas_MouseMove, which divides
                        // the same way. At ScaleX 1.5, a screen X of 300 is stored as 200.
                        pos.X = pos.X / ScaleX;
                        pos.Y = pos.Y / ScaleY;

                        m_Canvas.PrePos = pos;

                        m_Canvas.Dragging = true;
                    }
                }
            }
        }


        /// <summary>
        /// キャンパスで左クリック解放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanAndZoomCanvas_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The drag state is cleared on every release, whether or not anything moved.
            m_Canvas.SelectedElement?.ReleaseMouseCapture();

            m_Canvas.Dragging = false;

            m_Canvas.SelectedElement = null;

            // Moving is set only by PanAndZoomCanvas_MouseMove after it actually shifts an
            // element. A click without a drag therefore skips the upload.
            if (m_Canvas.Moving)
            {
                if (m_currentSeletedUIelement is not null)
                {
                    UpdateMask();
                    UpdateSeletecdMask(string.Empty);
                }
                m_Canvas.Moving = false;
            }
        }

        /// <summary>
        /// マウス移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanAndZoomCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            double ScaleX = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "ScaleX");
            double ScaleY = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "ScaleY");
            double Scale = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "Scale");
            int flipAngle = (int)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipAngle");

            // A move counts only while a drag started on mouse down and the left button is still
            // held.
            if (m_Canvas.Dragging && e.LeftButton == MouseButtonState.Pressed)
            {
                var pos = Mouse.GetPosition(this);

                var posX = pos.X;
                var posY = pos.Y;

                posX = posX / ScaleX;
                posY = posY / ScaleY;

                // Events whose sender is a Thumb do not move the selected element, but PrePos is
                // still updated below.
                if (m_Canvas.SelectedElement is not null && sender is not Thumb)
                {
                    var left = Canvas.GetLeft(m_Canvas.SelectedElement);
                    var top = Canvas.GetTop(m_Canvas.SelectedElement);

                    double x = 0;
                    double y = 0;

                    // The screen delta is rotated into the element's frame. At 90 degrees, a
                    // 10-unit move to the right (dx 10, dy 0) gives x = left and y = top - 10. At
                    // 180 degrees both deltas are negated.
                    switch (flipAngle)
                    {
                        case 0:
                            x = left + posX - m_Canvas.PrePos.X;
                            y = top + posY - m_Canvas.PrePos.Y;
                            break;
                        case 90:
                            x = left + posY - m_Canvas.PrePos.Y;
                            y = top - (posX - m_Canvas.PrePos.X);
                            break;
                        case 180:
                            x = left - (posX - m_Canvas.PrePos.X);
                            y = top - (posY - m_Canvas.PrePos.Y);
                            break;
                        case 270:
                            x = left - (posY - m_Canvas.PrePos.Y);
                            y = top + posX - m_Canvas.PrePos.X;
                            break;
                        default:
                            x = left + posX - m_Canvas.PrePos.X;
                            y = top + posY - m_Canvas.PrePos.Y;
                            break;
                    }

                    // CheckIsOutSide receives x and y by ref and may rewrite them before any
                    // element or anchor is moved.
                    CheckIsOutSide((FrameworkElement)m_Canvas.SelectedElement, ref x, ref y);

                    m_Canvas.Moving = true;

                    // The element's key is found by looking up its value in m_uiDictionary. If no
                    // key matches, nothing moves, but PrePos is still advanced.
                    var keyList = m_uiDictionary.Where(q => q.Value == m_Canvas.SelectedElement).ToList();
                    if (keyList.Count > 0)
                    {
                        var keys = keyList.FirstOrDefault().Key;
                        // Each anchor tagged with that key is shifted by the final offset (x -
                        // left, y - top), so the corners stay attached to the shape after
                        // CheckIsOutSide has made its adjustment.
                        foreach (var item in m_anchorPoints.Where(c => c.Tag == keys).ToList())
                        {
                            item.X = x + item.X - left;
                            item.Y = y + item.Y - top;
                            item.Move();
                        }
                        // The blend point and its border follow the element only while the blend
                        // point is visible.
                        if (m_BlendPoint.IsVisibility)
                        {
                            Canvas.SetLeft(m_BlendBorder, x + m_BlendPoint.X - left);
                            Canvas.SetTop(m_BlendBorder, y + m_BlendPoint.Y - top);
                            m_BlendPoint.X = x + m_BlendPoint.X - left;
                            m_BlendPoint.Y = y + m_BlendPoint.Y - top;
                            m_BlendPoint.Move();
                        }

                        // An image's border is offset by m_borderThickness / Scale so that it
                        // surrounds the image at any zoom. A thickness of 2 at Scale 2 shifts it
                        // by 1 unit.
                        if (m_Canvas.SelectedElement is Image)
                        {
                            Canvas.SetLeft(m_currentBorder, x - m_borderThickness / Scale);
                            Canvas.SetTop(m_currentBorder, y - m_borderThickness / Scale);
                        }
                        else if (m_Canvas.SelectedElement is CubicBezierPolygon)
                        {
                            Canvas.SetLeft(m_currentBezierBorder, x);
                            Canvas.SetTop(m_currentBezierBorder, y);
                        }
                        else
                        {
                            Canvas.SetLeft(m_currentBorder, x);
                            Canvas.SetTop(m_currentBorder, y);
                        }

                        Canvas.SetLeft(m_Canvas.SelectedElement, x);
                        Canvas.SetTop(m_Canvas.SelectedElement, y);

                        UpdateMask();

                        // Both the whole mask and the selected mask are pushed on every move step,
                        // not only when the drag ends.
                        UpdateSeletecdMask(string.Empty);
                    }

                }
                // PrePos is replaced after every qualifying move, so each event applies only the
                // delta since the previous event.
                m_Canvas.PrePos = new System.Windows.Point(posX, posY);
            }
        }

        /// <summary>
        /// Moves an element by the offset (x, y) from its current position, with the same anchor,
        /// blend-point and border follow-up as a mouse drag. It does not apply the FlipAngle
        /// mapping and does not upload the mask.
        /// </summary>
        private void MoveElement(UIElement element, double x, double y)
        {
            double Scale = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "Scale");

            if (element is null)
            {
                return;
            }

            var keyList = m_uiDictionary.Where(q => q.Value == element).ToList();
            if (keyList.Count > 0)
            {
                var keys = keyList.FirstOrDefault().Key;
                var anchorPoints = m_anchorPoints.Where(c => c.Tag == keys).ToList();

                var left = Canvas.GetLeft(element);
                var top = Canvas.GetTop(element);

                // The offset is turned into an absolute position: with left 100 and x 5, the
                // target X is 105.
                x = x + left;
                y = y + top;

                CheckIsOutSide((FrameworkElement)element, ref x, ref y);

                foreach (var item in anchorPoints)
                {
                    item.X = x + item.X - left;
                    item.Y = y + item.Y - top;
                    item.Move();
                }
                if (m_BlendPoint.IsVisibility)
                {
                    Canvas.SetLeft(m_BlendBorder, x + m_BlendPoint.X - left);
                    Canvas.SetTop(m_BlendBorder, y + m_BlendPoint.Y - top);
                    m_BlendPoint.X = x + m_BlendPoint.X - left;
                    m_BlendPoint.Y = y + m_BlendPoint.Y - top;
                    m_BlendPoint.Move();
                }

                if (element is Image)
                {
                    Canvas.SetLeft(m_currentBorder, x - m_borderThickness / Scale);
                    Canvas.SetTop(m_currentBorder, y - m_borderThickness / Scale);
                }
                else if (element is CubicBezierPolygon)
                {
                    Canvas.SetLeft(m_currentBezierBorder, x);
                    Canvas.SetTop(m_currentBezierBorder, y);
                }
                else
                {
                    Canvas.SetLeft(m_currentBorder, x);
                    Canvas.SetTop(m_currentBorder, y);
                }

                Canvas.SetLeft(element, x);
                Canvas.SetTop(element, y);
            }
        }

        /// <summary>
        /// マウスホイール
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanAndZoomCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            float Factor = m_Canvas.ZoomFactor;
            // Zooming stops once another step would pass 2 when zooming in, or go below 0.5 when
            // zooming out. With a ZoomFactor of 1.1 and Scale 1.9, the product 2.09 blocks zooming
            // in. These limits are checked against m_Canvas.Scale, which this handler does not
            // change.
            if (m_Canvas.Scale * m_Canvas.ZoomFactor > 2 && e.Delta > 0)
            {
                return;
            }
            else if (m_Canvas.Scale / m_Canvas.ZoomFactor < 0.5 && e.Delta < 0)
            {
                return;
            }
            if (e.Delta < 0)
            {
                // A negative wheel delta zooms out by using the reciprocal. A factor of 1.1
                // becomes about 0.909.
                Factor = 1 / Factor;
            }
            var _imagePosition = e.GetPosition(this);
            var matrix = m_Canvas.MTransform.Matrix;
            // ScaleAt uses the pointer position as the centre, so the spot under the cursor stays
            // in place on screen.
            matrix.ScaleAt(Factor, Factor, _imagePosition.X, _imagePosition.Y);
            m_Canvas.MTransform.Matrix = matrix;

            // Every child's Canvas offsets are multiplied by the same factor, so a left of 50
            // becomes 55 at 1.1. Every child is then given the same shared MatrixTransform
            // instance.
            foreach (UIElement item in m_Canvas.Children)
            {
                var left = Canvas.GetLeft(item);
                var top = Canvas.GetTop(item);

                var left1 = left * Factor;

                var top1 = top * Factor;

                Canvas.SetLeft(item, left1);
                Canvas.SetTop(item, top1);

                item.RenderTransform = m_Canvas.MTransform;

            }
        }

        /// <summary>
        /// Creates four corner anchors at the image's bounds, using the image's own ZIndex and
        /// tagging each with guid. Drag code finds the anchors by that tag. They start hidden,
        /// their thumbs join the canvas with image-specific handlers, and they are appended to
        /// m_anchorPoints in the order NW, NE, SW, SE.
        /// </summary>
        private void AddImageThumb(Image image, string guid)
        {

            var x = Canvas.GetLeft(image);
            var y = Canvas.GetTop(image);
            var z = Canvas.GetZIndex(image);
            List<AnchorPoint> anchorPoints = new List<AnchorPoint>();

            AnchorPoint northWest = new AnchorPoint(x, y, AnchorPointType.NW, guid, z);
            // An image at (10, 20) that is 100 wide and 50 high gets NE at (110, 20), SW at (10,
            // 70) and SE at (110, 70).
            AnchorPoint northEast = new AnchorPoint(x + image.Width, y, AnchorPointType.NE, guid, z);
            AnchorPoint southWest = new AnchorPoint(x, y + image.Height, AnchorPointType.SW, guid, z);
            AnchorPoint southEast = new AnchorPoint(x + image.Width, y + image.Height, AnchorPointType.SE, guid, z);

            anchorPoints.Add(northWest);
            anchorPoints.Add(northEast);
            anchorPoints.Add(southWest);
            anchorPoints.Add(southEast);
            foreach (var anchorPoint in anchorPoints)
            {
                anchorPoint.Draw();
                anchorPoint.IsVisibility = false;

                m_Canvas.Children.Add(anchorPoint.Thumb);
                // Register to handle the DragDelta event.
                anchorPoint.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_Image_DragDelta);
                anchorPoint.Thumb.DragCompleted += Thumb_DragCompleted;
                anchorPoint.Thumb.MouseMove += Thumb_MouseMove;
                anchorPoint.Thumb.PreviewMouseLeftButtonDown += Thumb_Image_MouseLeftButtonDown;

                // ResetThumb runs after each thumb is on the canvas and its handlers are attached.
                ResetThumb(anchorPoint.Thumb);
            }
            m_anchorPoints.AddRange(anchorPoints);
        }

        /// <summary>
        /// Works like AddImageThumb for ellipses, except that the anchors' z-order comes from the
        /// zindex argument and not from the element, and the drag and press handlers are the
        /// ellipse variants.
        /// </summary>
        private void AddEllipseThumb(Ellipse ellipse, string guid, int zindex)
        {

            var x = Canvas.GetLeft(ellipse);
            var y = Canvas.GetTop(ellipse);

            List<AnchorPoint> anchorPoints = new List<AnchorPoint>();

            AnchorPoint northWest = new AnchorPoint(x, y, AnchorPointType.NW, guid, zindex);
            AnchorPoint northEast = new AnchorPoint(x + ellipse.Width, y, AnchorPointType.NE, guid, zindex);
            AnchorPoint southWest = new AnchorPoint(x, y + ellipse.Height, AnchorPointType.SW, guid, zindex);
            AnchorPoint southEast = new AnchorPoint(x + ellipse.Width, y + ellipse.Height, AnchorPointType.SE, guid, zindex);

            anchorPoints.Add(northWest);
            anchorPoints.Add(northEast);
            anchorPoints.Add(southWest);
            anchorPoints.Add(southEast);
            foreach (var anchorPoint in anchorPoints)
            {
                anchorPoint.Draw();
                anchorPoint.IsVisibility = false;

                m_Canvas.Children.Add(anchorPoint.Thumb);
                // Register to handle the DragDelta event.
                anchorPoint.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_Ellipse_DragDelta);
                anchorPoint.Thumb.MouseMove += Thumb_MouseMove;
                anchorPoint.Thumb.DragCompleted += Thumb_DragCompleted;
                anchorPoint.Thumb.PreviewMouseLeftButtonDown += Thumb_Ellipse_MouseLeftButtonDown;

                ResetThumb(anchorPoint.Thumb);
            }

            m_anchorPoints.AddRange(anchorPoints);
        }

        /// <summary>
        /// Selects the pressed thumb. All anchors and the blend point are deselected and the Bezier
        /// handles are hidden first, so at most one point shows as selected.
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

            // The blend point has no anchor entry and no tool actions, so handling ends once it is
            // selected.
            if(thumb == m_BlendPoint.Thumb)
            {
                m_BlendPoint.IsSelected = true;
                return;
            }
            // Single throws unless exactly one anchor has a Key equal to the thumb's DataContext
            // text, so anchor keys must be unique.
            m_currentAnchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            m_currentAnchorPoint.IsSelected = true;
            if (m_currentAnchorPoint.IsEnableBezier)
            {
                // Position of this corner among the polygon's corners; its control points sit at
                // 2*corner and 2*corner-1, with corner 0 wrapping to the last control point. For
                // corner 2 that means indices 4 and 3.
                var corner = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
                // If the tagged element is not a CubicBezierPolygon, the as-cast gives null, and
                // the else branch below logs it.
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;

                if (m_currentpolygon is not null)
                {
                    var left = Canvas.GetLeft(m_currentpolygon);
                    var top = Canvas.GetTop(m_currentpolygon);
                    Canvas.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
                    Canvas.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);
                    var CheckOutSide = 0;

                    // Control points are stored relative to the polygon's Canvas position. Adding
                    // left and top puts the handle in canvas coordinates, and the point is written
                    // back after CheckIsOutSide, which may have moved it.
                    m_BezierPoint1.X = m_currentpolygon.ContrlPointCollection[2 * corner].X + left;
                    m_BezierPoint1.Y = m_currentpolygon.ContrlPointCollection[2 * corner].Y + top;

                    m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
                    // CheckIsOutSide returns a count for each handle, and the counts are summed so
                    // that any adjusted handle triggers an upload later.
                    CheckOutSide += CheckIsOutSide(m_BezierPoint1);

                    m_currentpolygon.ContrlPointCollection[2 * corner] = new System.Windows.Point(m_BezierPoint1.X - left, m_BezierPoint1.Y - top);


                    m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint2.Tag = m_currentAnchorPoint.Key;

                    // The incoming handle of corner 0 is the last control point, which closes the
                    // polygon's curve.
                    if (corner == 0)
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + left;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + top;
                        CheckOutSide += CheckIsOutSide(m_BezierPoint2);

                        m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new System.Windows.Point(m_BezierPoint2.X - left, m_BezierPoint2.Y - top);
                    }
                    else
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[2 * corner - 1].X + left;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[2 * corner - 1].Y + top;
                        CheckOutSide += CheckIsOutSide(m_BezierPoint2);

                        m_currentpolygon.ContrlPointCollection[2 * corner - 1] = new System.Windows.Point(m_BezierPoint2.X - left, m_BezierPoint2.Y - top);
                    }

                    // Each guide line runs from its control handle to the selected corner.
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

                    // The Bezier border is given the polygon's own point collections, so both
                    // refresh from the same data.
                    m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;

                    m_currentBezierBorder.Refresh(true);

                    m_currentpolygon.Refresh(true);
                    m_BezierPoint1.Move();
                    m_BezierPoint2.Move();

                    SetBezierLineVisibility(true);

                    // The mask is uploaded only if pressing the corner moved a handle back inside
                    // the bounds.
                    if (CheckOutSide > 0)
                    {
                        UpdateMask();
                        UpdateSeletecdMask(m_currentpolygon.Tag.ToString());
                    }
                }
                else
                {
                    // A missing polygon is logged with its location instead of being thrown, so
                    // the tool actions below still run.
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

            // After the selection is made, the active tool acts on the corner of a Bezier polygon.
            // The Bezier tool enables curves on a corner that has none, Add calls Thumb_Add_Click,
            // and Subtract calls Thumb_Remove_Click with null arguments.
            if(toolBar.SelectTools== SelectTools.Bezier)
            {
                if (!m_currentAnchorPoint.IsEnableBezier)
                {
                    if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag))
                    {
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
        /// Sets the cursor to the one for the hovered anchor. The mask and the selected mask are
        /// then pushed on every mouse move over a thumb, whether or not a button is held.
        /// </summary>
        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            var thumb = (Thumb)sender;
            // Single throws if the thumb's DataContext matches no anchor key or more than one.
            var anchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            if (anchorPoint is not null)
            {
                Mouse.SetCursor(anchorPoint.Cursor);
            }

            UpdateMask();
            UpdateSeletecdMask(string.Empty);
        }
    }
}
