/*
 * Handles the gradation blend of mask shapes, keyboard nudging and zoom, handle sizing for the
 * current zoom, keeping elements inside the drawing area, and drawing a dimmed mask around a
 * polygon. GradationBlend finds a shape by guid in m_uiDictionary and passes it to PolygonBlend or
 * EllipseBlend. Those methods size and centre m_BlendBorder and m_BlendPoint inside the shape and,
 * on request, fill the shape with a bitmap written by OpencvUtilController. KeyDown either
 * scrolls, zooms, or nudges the selected element and sets m_IskeyboradMove; the matching KeyUp
 * then starts UpdateMask on a Task. Zoom changes m_ViewModel.Scale, and ResetScale then divides
 * handle sizes and stroke widths by that scale.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing;
using LorviZa.Utilities;
using System.Windows.Controls.Primitives;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.ViewModels.Messager;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using System.Drawing.Drawing2D;
using Image = System.Windows.Controls.Image;
using System.Windows.Media.Effects;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Border = System.Windows.Controls.Border;
using System.Windows.Media.Media3D;
using System.Windows.Interop;
using LorviZa.Controls;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using System.Windows.Threading;
using System;
using System.Threading.Tasks;
using Wpf.Ui.Controls;
using Line = System.Windows.Shapes.Line;
using Brushes = System.Windows.Media.Brushes;
using Pen = System.Windows.Media.Pen;



namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// Interaction logic for ContentsMaskingAdjustPanel.xaml
    /// </summary>
    public partial class ContentsMaskingAdjustPanel : UiPage
    {
        #region Public Methods

        /// <summary>
        /// The call method that initiates the blending
        /// </summary>
        /// <param name="guid">Mask number</param>
        /// <param name="isGradation">Whether Blend is turned on or off</param>
        /// <param name="gradation">Blend ratio</param>
        /// <param name="isInvert">Whether TSource is inverted or not</param>
        /// <param name="isUpdateImage">Whether to update the blended image</param>
        public void GradationBlend(string guid, bool isGradation, double gradation, bool isInvert, bool isUpdateImage = false)
        {
            // Blend off
            if (!isGradation)
            {
                // With blending off, the blend border and blend point are hidden even when the
                // guid is not in m_uiDictionary.
                this.m_BlendBorder.Visibility = Visibility.Hidden;
                this.m_BlendPoint.IsVisibility = false;
                if (this.m_uiDictionary.ContainsKey(guid))
                {
                    UIElement uiElement = this.m_uiDictionary[guid];
                    if (uiElement is Shape)
                    {
                        Shape? shape = uiElement as Shape;
                        if (shape != null)
                        {
                            // Without a blend the fill is flat: white when inverted, black
                            // otherwise. Setting Fill replaces any ImageBrush left over from an
                            // earlier blend.
                            if (isInvert)
                            {
                                shape.Fill = Brushes.White;
                            }
                            else
                            {
                                shape.Fill = Brushes.Black;
                            }
                        }
                        else
                        {
                            // The exception is caught straight away, so it only reaches
                            // LogUtils.Error and the caller sees no error.
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex, null);
                            }
                        }
                    }
                }
            }
            // Blend && Update Image
            else if (this.m_uiDictionary.ContainsKey(guid))
            {
                // A guid that is not in the dictionary, or an element that is not a Shape, leaves
                // everything unchanged.
                UIElement uiElement = this.m_uiDictionary[guid];
                if (uiElement is Shape)
                {
                    // An inverted shape gets a flat white fill and no blend, even with blending
                    // on. The blend border and point keep whatever visibility they already had.
                    if (isInvert)
                    {
                        Shape? shape = uiElement as Shape;
                        if (shape != null)
                        {
                            shape.Fill = Brushes.White;
                            return;
                        }
                        else
                        {
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex, null);
                                return;
                            }
                        }
                    }

                    // The polygon type is tested before Ellipse. A Shape that is neither type is
                    // left untouched.
                    if (uiElement is CubicBezierPolygon)
                    {
                        this.PolygonBlend((CubicBezierPolygon)uiElement, gradation, isUpdateImage);
                        return;
                    }
                    if (uiElement is Ellipse)
                    {
                        this.EllipseBlend((Ellipse)uiElement, gradation, isUpdateImage);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// When the anchor point moves when the filter becomes gradation, 
        /// sets according to the current selection state.
        /// </summary>
        /// <param name="isGradation">Whether Blend is turned on or off</param>
        public void SetAnchorPointSelect(bool isGradation)
        {
            // Selecting the blend point first clears the selection of the current anchor point, so
            // only the blend handle is selected. Turning blending off deselects the blend point
            // and does not reselect the anchor point.
            if (isGradation)
            {
                if (this.m_currentAnchorPoint != null)
                {
                    this.m_currentAnchorPoint.IsSelected = false;
                }
                this.m_BlendPoint.IsSelected = true;
                return;
            }

            this.m_BlendPoint.IsSelected = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gradation Blend the minimum boundary rectangle of the polygon
        /// </summary>
        /// <param name="polygon"></param>
        /// <param name="gradation"></param>
        private void PolygonBlend(CubicBezierPolygon polygon, double gradation, bool isUpdateImage = false)
        {
            // Centre, then blur
            var boundRect = polygon.GetboundRectWidthHeight();
            // The tuple holds width (Item1), height (Item2), and the bounding box's top-left
            // offset inside the polygon (Item3). Item4 is passed unchanged to PolygonMaskBlend.
            // The width and height become the full blend extent.
            this.m_BlendMaxHeight = boundRect.Item2;
            this.m_BlendMaxWidth = boundRect.Item1;

            double standardTopMargin = Canvas.GetTop(polygon);
            double standardLeftMargin = Canvas.GetLeft(polygon);
            int standardZIndex = Panel.GetZIndex(polygon);

            // The border and the point carry the polygon's Tag, so they refer to the same mask.
            // Tag must be non-null, because ToString is called on it.
            this.m_BlendBorder.Tag = polygon.Tag;
            // The border is the bounding box scaled by gradation. For example, a 200×100 box at
            // 0.5 gives a 100×50 border.
            this.m_BlendBorder.Width = this.m_BlendMaxWidth * gradation;
            this.m_BlendBorder.Height = this.m_BlendMaxHeight * gradation;
            this.m_BlendPoint.IsVisibility = true;
            this.m_BlendBorder.Visibility = Visibility.Visible;
            this.m_BlendPoint.Key = polygon.Tag.ToString();
            // This centres the border inside the bounding box: canvas left, plus the box offset,
            // plus half the unused width. For example, left 50, offset 10, width 200 and border
            // 100 give 50 + 10 + 50 = 110.
            this.m_BlendPoint.X = (standardLeftMargin + boundRect.Item3.X) + (this.m_BlendMaxWidth - this.m_BlendBorder.Width) / 2;
            this.m_BlendPoint.Y = (standardTopMargin + boundRect.Item3.Y) + (this.m_BlendMaxHeight - this.m_BlendBorder.Height) / 2;
            // One Z level above the polygon, so the point and border draw over it.
            this.m_BlendPoint.Zindex = standardZIndex + 1;
            this.m_BlendPoint.Move();

            // The border's top-left corner sits on the blend point's X and Y.
            Canvas.SetLeft(this.m_BlendBorder, this.m_BlendPoint.X);
            Canvas.SetTop(this.m_BlendBorder, this.m_BlendPoint.Y);
            Panel.SetZIndex(this.m_BlendBorder, standardZIndex + 1);
            // The bitmap size is truncated to whole pixels; for example, 200.7 becomes 200.
            int Width = (int)boundRect.Item1;
            int Height = (int)boundRect.Item2;
            // The polygon accepts a gradation of exactly 1.0. Outside (0, 1] no image is made and
            // the fill is left as it was.
            if (gradation > 0 && gradation <= 1.0)
            {
                if (isUpdateImage)
                {
                    Bitmap bitmap3 = null;
                    try
                    {
                        // A 32-bit ARGB buffer the size of the bounding box. LockBits exposes its
                        // raw pixel pointer and stride, which is the number of bytes per row
                        // including any padding, for the native blend to write into.
                        bitmap3 = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
                        BitmapData bitmapData3 = bitmap3.LockBits(new System.Drawing.Rectangle(0, 0, bitmap3.Width, bitmap3.Height), ImageLockMode.ReadWrite, bitmap3.PixelFormat);
                        IntPtr scan = bitmapData3.Scan0;
                        int stride = bitmapData3.Stride;
                        var opencv = new OpencvUtilController();

                        // The ratio is border width over full width, which equals gradation for a
                        // non-zero width; for example, 100 / 200 = 0.5.
                        opencv.PolygonMaskBlend(scan, Width, Height, stride, boundRect.Item4, this.m_BlendBorder.Width / this.m_BlendMaxWidth);
                        // The bits are unlocked before conversion, so the written pixels belong to
                        // the bitmap when it is saved.
                        bitmap3.UnlockBits(bitmapData3);
                        // The bitmap goes through ConvertBitmapToBitmapSource, which gives the
                        // brush its own decoded copy. The GDI+ bitmap can therefore be disposed in
                        // finally.
                        polygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bitmap3));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // If creation or the blend fails, the catch leaves polygon.Fill as it was,
                        // and this block still releases the bitmap.
                        if (bitmap3 != null)
                        {
                            bitmap3.Dispose();
                            bitmap3 = null;
                        }
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Gradation Blend an ellipse shape
        /// </summary>
        /// <param name="ellipse"></param>
        /// <param name="gradation"></param>
        private void EllipseBlend(Ellipse ellipse, double gradation, bool isUpdateImage = false)
        {
            // Centre, then blur
            this.m_BlendMaxHeight = ellipse.Height;
            // An ellipse uses its own Width and Height as the full extent and its Canvas left and
            // top with no offset. This relies on Width and Height being set explicitly, not left
            // to layout.
            this.m_BlendMaxWidth = ellipse.Width;

            double standardTopMargin = Canvas.GetTop(ellipse);
            double standardLeftMargin = Canvas.GetLeft(ellipse);
            int standardZIndex = Panel.GetZIndex(ellipse);

            this.m_BlendBorder.Tag = ellipse.Tag;
            this.m_BlendBorder.Width = this.m_BlendMaxWidth * gradation;
            this.m_BlendBorder.Height = this.m_BlendMaxHeight * gradation;

            // Tag must be non-null here as well.
            this.m_BlendPoint.Key = ellipse.Tag.ToString();

            // The same centring as the polygon. For example, left 30, width 120 and gradation 0.25
            // give a border of 30 and X = 30 + 45 = 75.
            this.m_BlendPoint.X = (standardLeftMargin) + (this.m_BlendMaxWidth - this.m_BlendBorder.Width) / 2;
            this.m_BlendPoint.Y = (standardTopMargin) + (this.m_BlendMaxHeight - this.m_BlendBorder.Height) / 2;
            this.m_BlendPoint.Zindex = standardZIndex + 1;
            this.m_BlendPoint.Move();
            this.m_BlendPoint.IsVisibility = true;
            this.m_BlendBorder.Visibility = Visibility.Visible;

            Canvas.SetLeft(this.m_BlendBorder, this.m_BlendPoint.X);
            Canvas.SetTop(this.m_BlendBorder, this.m_BlendPoint.Y);
            Panel.SetZIndex(this.m_BlendBorder, standardZIndex + 1);

            // Truncated to whole pixels for the bitmap, as in the polygon case.
            int Width = (int)ellipse.Width;
            int Height = (int)ellipse.Height;
            // This is an open interval, unlike the polygon. Gradation 0, 1.0 or beyond, or NaN,
            // skips the image and ends at the flat black fill below.
            if (gradation > 0 && gradation < 1.0)
            {
                // UpdateImageの判定
                if (isUpdateImage)
                {
                    Bitmap bitmap4 = null;
                    try
                    {
                        bitmap4 = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
                        BitmapData bitmapData4 = bitmap4.LockBits(new System.Drawing.Rectangle(0, 0, bitmap4.Width, bitmap4.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap4.PixelFormat);
                        IntPtr scan2 = bitmapData4.Scan0;
                        int stride2 = bitmapData4.Stride;
                        var opencv = new OpencvUtilController();
                        // Only the size, the stride and the ratio are passed; no shape geometry is
                        // supplied for an ellipse.
                        opencv.EllipseMaskBlend(scan2, Width, Height, stride2, this.m_BlendBorder.Width / this.m_BlendMaxWidth);
                        bitmap4.UnlockBits(bitmapData4);
                        ellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bitmap4));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (bitmap4 != null)
                        {
                            bitmap4.Dispose();
                            bitmap4 = null;
                        }
                    }
                }
                // Inside the interval the method returns here, so a fill set by the blend is not
                // overwritten. If the image step fails, the earlier fill stays.
                return;
            }
            // Reached only when gradation is outside (0, 1). Any earlier blend image is replaced
            // with solid black.
            ellipse.Fill = Brushes.Black;
        }

        /// <summary>
        /// Convert bitmap into BitmapSource Type
        /// </summary>
        /// <param name="bitmap">bitmap</param>
        /// <returns> BitmapSource</returns>
        private BitmapSource ConvertBitmapToBitmapSource(Bitmap bitmap)
        {
            // The bitmap is encoded as PNG into memory and decoded back as a WPF image.
            var memoryStream = new MemoryStream();
            bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            // Save leaves the stream at its end. Rewinding is needed, otherwise the decoder would
            // find no data.
            memoryStream.Position = 0;
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = memoryStream;
            // OnLoad makes EndInit decode the whole stream at once. The returned image then holds
            // its own pixels and no longer needs the stream or the source bitmap.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// Determines whether the anchor point is outside the
        /// </summary>
        /// <param name="anchorPoint">anchorPoint</param>
        /// <returns>
        /// 0: anchor Point is in area.
        /// 1: anchor Point is outside top-left area but other area.
        /// 2: anchor Point is outside top-right area but other area.
        /// 3: anchor Point is outside bottome-left area but other area.
        /// 4: anchor Point is outside bottom-right area but other area.
        /// </returns>
        private int CheckIsOutSide(AnchorPoint anchorPoint)
        {
            // The drawing area is gridContainer centred in _canvas. For example, a canvas 1000
            // wide with a grid 600 wide gives a margin of 200, so X must lie in 200..800. The
            // anchor point is moved onto the nearest edge, and the count of clamped axes comes
            // back: 0 to 2 when the grid size is non-negative.
            int crossedEdges = 0;
            if (anchorPoint.X < (this._canvas.Width - gridContainer.Width) / 2.0)
            {
                anchorPoint.X = (this._canvas.Width - gridContainer.Width) / 2.0;
                crossedEdges++;
            }
            if (anchorPoint.Y < (this._canvas.Height - gridContainer.Height) / 2.0)
            {
                anchorPoint.Y = (this._canvas.Height - gridContainer.Height) / 2.0;
                crossedEdges++;
            }
            // The bottom limit canvas − margin and the clamp value (grid + canvas) / 2 are the
            // same number; for example, 1000 − 200 = 800 = (600 + 1000) / 2.
            if (anchorPoint.Y > this._canvas.Height - ((this._canvas.Height - gridContainer.Height) / 2.0))
            {
                anchorPoint.Y = (gridContainer.Height + this._canvas.Height) / 2.0;
                crossedEdges++;
            }
            if (anchorPoint.X > this._canvas.Width - ((this._canvas.Width - gridContainer.Width) / 2.0))
            {
                anchorPoint.X = (gridContainer.Width + this._canvas.Width) / 2.0;
                crossedEdges++;
            }
            return crossedEdges;
        }

        /// <summary>
        /// Determines whether the editable graphics is outside the drawing area.
        /// </summary>
        /// <param name="frameworkElement">frameworkElement</param>
        /// <param name="dstleft">dstleft</param>
        /// <param name="dsttop">dsttop</param>
        private void CheckIsOutSide(FrameworkElement frameworkElement, ref double dstleft, ref double dsttop)
        {
            // Ellipses and images are clamped so their whole box stays inside. For example, with
            // an area of 200..800 and a width of 100, a dstleft of 750 becomes 700. Other element
            // types keep their values.
            if (frameworkElement is Ellipse || frameworkElement is Image)
            {
                if (dstleft < (this._canvas.Width - gridContainer.Width) / 2.0)
                {
                    dstleft = (this._canvas.Width - gridContainer.Width) / 2.0;
                }
                if (dsttop < (this._canvas.Height - gridContainer.Height) / 2.0)
                {
                    dsttop = (this._canvas.Height - gridContainer.Height) / 2.0;
                }
                if (dsttop + frameworkElement.Height > this._canvas.Height - ((this._canvas.Height - gridContainer.Height) / 2.0))
                {
                    dsttop = ((gridContainer.Height + this._canvas.Height) / 2.0) - frameworkElement.Height;
                }
                // The right edge is tested last. An element wider than the area therefore ends
                // with its right edge aligned and its left edge outside.
                if (dstleft + frameworkElement.Width > this._canvas.Width - ((this._canvas.Width - gridContainer.Width) / 2.0))
                {
                    dstleft = ((gridContainer.Width + this._canvas.Width) / 2.0) - frameworkElement.Width;
                    return;
                }
            }
            else if (frameworkElement is CubicBezierPolygon)
            {
                CubicBezierPolygon? cubicBezierPolygon = frameworkElement as CubicBezierPolygon;
                if (cubicBezierPolygon != null)
                {
                    // dstleft and dsttop position the polygon on the canvas, while its bounding
                    // box starts Item3 further in. The box is clamped, then turned back into a
                    // polygon position; for example, offset 20, dstleft 150 and area left 200 give
                    // boundLeft 170, which becomes 200, so dstleft becomes 180.
                    var boundRect = cubicBezierPolygon.GetboundRectWidthHeight();
                    double boundLeft = dstleft + boundRect.Item3.X;
                    double boundTop = dsttop + boundRect.Item3.Y;
                    if (boundLeft < (this._canvas.Width - gridContainer.Width) / 2.0)
                    {
                        boundLeft = (this._canvas.Width - gridContainer.Width) / 2.0;
                        dstleft = boundLeft - boundRect.Item3.X;
                    }
                    if (boundTop < (this._canvas.Height - gridContainer.Height) / 2.0)
                    {
                        boundTop = (this._canvas.Height - gridContainer.Height) / 2.0;
                        dsttop = boundTop - boundRect.Item3.Y;
                    }
                    // The bottom check uses the box height in Item2. If the box overhangs, its top
                    // is pulled up to the bottom limit minus that height.
                    if (boundTop + boundRect.Item2 > this._canvas.Height - ((this._canvas.Height - gridContainer.Height) / 2.0))
                    {
                        boundTop = ((gridContainer.Height + this._canvas.Height) / 2.0) - boundRect.Item2;
                        dsttop = boundTop - boundRect.Item3.Y;
                    }
                    // As with ellipses, the right edge wins when the box is wider than the area.
                    if (boundLeft + boundRect.Item1 > this._canvas.Width - ((this._canvas.Width - gridContainer.Width) / 2.0))
                    {
                        boundLeft = ((gridContainer.Width + this._canvas.Width) / 2.0) - boundRect.Item1;
                        dstleft = boundLeft - boundRect.Item3.X;
                        return;
                    }
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }
        }

        /// <summary>
        /// Monitoring of Key Down event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">KeyEventArgs</param>
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            // Shift with an arrow key scrolls the view by one line instead of moving the
            // selection. m_IskeyboradMove is cleared, so the key-up handler will not start a mask
            // update.
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                if (e.Key == Key.Left)
                {
                    // This tells WPF to re-check whether commands can execute.
                    CommandManager.InvalidateRequerySuggested();
                    this.mainsv.LineLeft();
                    this.m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this.mainsv.LineRight();
                    this.m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this.mainsv.LineUp();
                    this.m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this.mainsv.LineDown();
                    this.m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
            }
            // Matching compares the event's key state flags with the current state of the named
            // keys, not e.Key. Plus raises the zoom and minus lowers it, both before any selection
            // check.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Add) || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
            {
                // Plus calls gridZoomOut_Click, which raises Scale by 0.01 up to 1.0. The handlers
                // are called directly with placeholder arguments.
                this.gridZoomOut_Click(new object(), new RoutedEventArgs());
                this.m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                // Minus calls gridZoomIn_Click, which lowers Scale by 0.01 down to 0.1.
                this.gridZoomIn_Click(new object(), new RoutedEventArgs());
                this.m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            // With nothing selected, arrows are not marked handled, so the event keeps routing to
            // other handlers.
            if (this.m_currentSeletedUIelement == null)
            {
                return;
            }
            // Each press moves the selection one unit. Alt raises this to 4 for thumbs, except the
            // two Bezier control thumbs.
            double step = 1.0;
            double directionX = 0.0;
            double directionY = 0.0;
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
            {
                directionX = -1.0;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                directionY = -1.0;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                directionX = 1.0;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                directionY = 1.0;
            }
            // Keys other than the four arrows leave e.Handled false.
            if (directionX == 0.0 && directionY == 0.0)
            {
                return;
            }
            // A FlipX or FlipY of −1 reverses that axis, so the nudge follows the arrow as seen in
            // the flipped view.
            if (this.m_ViewModel.FlipX == -1.0)
            {
                directionX = -directionX;
            }
            if (this.m_ViewModel.FlipY == -1.0)
            {
                directionY = -directionY;
            }
            // Set so that the key-up handler knows this press moved something and starts a mask
            // update.
            this.m_IskeyboradMove = true;
            if (this.m_currentSeletedUIelement is Thumb)
            {
                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    step = 4.0;
                }
                // This check runs after the Alt check, so Bezier control thumbs move 1 unit even
                // with Alt held.
                if (this.m_currentSeletedUIelement == this.m_BezierPoint1.Thumb || this.m_currentSeletedUIelement == this.m_BezierPoint2.Thumb)
                {
                    step = 1.0;
                }
                Thumb? thumb = this.m_currentSeletedUIelement as Thumb;
                if (thumb != null)
                {
                    // Raising a DragDelta event on the thumb runs its existing drag handler, as if
                    // the thumb had been dragged by the step.
                    DragDeltaEventArgs dragDeltaEventArgs = new DragDeltaEventArgs(directionX * step, directionY * step);
                    thumb.RaiseEvent(dragDeltaEventArgs);
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("thumb is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }
            else
            {
                // Elements that are not thumbs are moved by MoveElement with the same offset.
                this.MoveElement(this.m_currentSeletedUIelement, directionX * step, directionY * step);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Monitoring of Key Up event
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">KeyEventArgs</param>
        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            // An arrow key-up after a keyboard move starts UpdateMask on a thread-pool task. The
            // handler does not wait for it.
            if (this.m_IskeyboradMove && (e.KeyStates == Keyboard.GetKeyStates(Key.Left) || e.KeyStates == Keyboard.GetKeyStates(Key.Right) || e.KeyStates == Keyboard.GetKeyStates(Key.Up) || e.KeyStates == Keyboard.GetKeyStates(Key.Down)))
            {
                Task task = new Task(UpdateMask);
                task.Start();
            }
        }

        /// <summary>
        /// Zoom out to increase or decrease the scaling ratio
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Routed event parameters</param>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Scale steps down by 0.01 and is floored at 0.1; for example, 0.11 becomes 0.10 and
            // 0.105 becomes 0.1.
            if (this.m_ViewModel.Scale >= 0.11)
            {
                this.m_ViewModel.Scale -= 0.01;
            }
            else
            {
                this.m_ViewModel.Scale = 0.1;
            }
            this.ResetScale();
        }

        /// <summary>
        /// Zoom out to reduce the scaling ratio
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Routed event parameters</param>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Scale steps up by 0.01; any value at or above 0.99 snaps to 1.0.
            if (this.m_ViewModel.Scale >= 0.99)
            {
                this.m_ViewModel.Scale = 1.0;
            }
            else
            {
                this.m_ViewModel.Scale += 0.01;
            }
            this.ResetScale();
        }

        /// <summary>
        /// Otherwise, change the display position of the scroll bar
        /// </summary>
        /// <param name="beforeScale">Scale rate before change</param>
        /// <param name="afterScale">Scale rate after change</param>
        private void AdjustViewScrollPosition(double beforeScale, double afterScale)
        {
            // An unchanged scale leaves the scroll position as it is.
            if (beforeScale == afterScale)
            {
                return;
            }
            double newoffsetx = 0;
            double newoffsety = 0;
            // The new extent is estimated by scaling the current extent by afterScale /
            // beforeScale. The offset then keeps the same fraction of the scroll range. For
            // example, extent 2000, viewport 1000 and offset 500 going from 0.5 to 1.0 give a new
            // maximum of 3000 and an offset of 1500, still halfway.
            double oldMaxOffsetX = this.mainsv.ExtentWidth - this.mainsv.ViewportWidth;
            double newMaxOffsetX = (this.mainsv.ExtentWidth * afterScale / beforeScale) - this.mainsv.ViewportWidth;
            if (oldMaxOffsetX > 0 && newMaxOffsetX > 0)
            {
                newoffsetx = this.mainsv.HorizontalOffset * newMaxOffsetX / oldMaxOffsetX;
            }
            else if (newMaxOffsetX > 0)
            {
                // Content that fitted before but overflows now is centred. If it still fits, the
                // offset stays 0.
                newoffsetx = newMaxOffsetX * 0.5;
            }
            double oldMaxOffsetY = this.mainsv.ExtentHeight - this.mainsv.ViewportHeight;
            double newMaxOffsetY = (this.mainsv.ExtentHeight * afterScale / beforeScale) - this.mainsv.ViewportHeight;
            if (oldMaxOffsetY > 0 && newMaxOffsetY > 0)
            {
                newoffsety = this.mainsv.VerticalOffset * newMaxOffsetY / oldMaxOffsetY;
            }
            else if (newMaxOffsetY > 0)
            {
                newoffsety = newMaxOffsetY * 0.5;
            }
            this.mainsv.ScrollToHorizontalOffset(newoffsetx);
            this.mainsv.ScrollToVerticalOffset(newoffsety);
        }

        /// <summary>
        /// Monitoring the ValueChanged event of Slider
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Update event parameter</param>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The scroll position is adjusted with the old and new slider values before the
            // handles are rescaled.
            double beforeScale = e.OldValue;
            double afterScale = e.NewValue;
            this.AdjustViewScrollPosition(beforeScale, afterScale);
            this.ResetScale();
        }

        /// <summary>
        /// Reset Thumb Ratio
        /// </summary>
        /// <param name="thumb">Operated Thumb</param>
        private void ResetThumb(System.Windows.Controls.Primitives.Thumb thumb)
        {
            // Handles are sized 10 / Scale so they appear 10 units across after the canvas zoom.
            // At Scale 0.5 a thumb is 20 wide with a border of 2 and is shifted by (10 − 20) / 2 =
            // −5, which keeps its centre in place.
            TranslateTransform translateTransform = new TranslateTransform();
            // The style is compared by reference with the resource. Diamond-styled thumbs get only
            // an X shift, multiplied by √2.
            if (thumb.Style == thumb.FindResource("ThumbDiamondStyle") as Style)
            {
                translateTransform.X = Math.Sqrt(2.0) * (10.0 - 10.0 / this.m_ViewModel.Scale) / 2.0;
            }
            else
            {
                translateTransform.X = (10.0 - 10.0 / this.m_ViewModel.Scale) / 2.0;
                translateTransform.Y = (10.0 - 10.0 / this.m_ViewModel.Scale) / 2.0;
            }
            thumb.BorderThickness = new Thickness(1.0 / this.m_ViewModel.Scale);
            thumb.RenderTransform = translateTransform;
            thumb.Height = 10.0 / this.m_ViewModel.Scale;
            thumb.Width = 10.0 / this.m_ViewModel.Scale;
        }

        /// <summary>
        /// Reflect zoom factor
        /// </summary>
        public void ResetScale()
        {
            // Only direct children of _canvas are visited, and only thumbs and lines among them
            // are changed.
            foreach (var element in this._canvas.Children)
            {
                if (element is System.Windows.Controls.Primitives.Thumb)
                {
                    System.Windows.Controls.Primitives.Thumb? thumb = element as System.Windows.Controls.Primitives.Thumb;
                    if (thumb != null)
                    {
                        this.ResetThumb(thumb);
                    }
                }
                else if (element is Line)
                {
                    Line? line = element as Line;
                    if (line != null)
                    {
                        // Lines keep the same on-screen width at any zoom; for example, a border
                        // thickness of 1 at Scale 0.5 gives 2.
                        line.StrokeThickness = this.m_borderThickness / this.m_ViewModel.Scale;
                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("line is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
            }

            // The Bezier border uses a fixed 5, while the other borders use m_borderThickness, all
            // divided by Scale.
            this.m_currentBezierBorder.StrokeThickness = 5.0 / this.m_ViewModel.Scale;
            this.m_currentBorder.StrokeThickness = this.m_borderThickness / this.m_ViewModel.Scale;
            this.m_BlendBorder.StrokeThickness = this.m_borderThickness / this.m_ViewModel.Scale;

            this.gridContainerBorder.BorderThickness = new Thickness(2 / this.m_ViewModel.Scale);

            // A dashed border gets a single dash value of 2 / Scale. One value means dash and gap
            // are the same length.
            if (this.m_currentBorder.StrokeDashArray != null)
            {
                this.m_currentBorder.StrokeDashArray = new DoubleCollection
                {
                    2.0 / this.m_ViewModel.Scale
                };
            }

            // If an image is selected, its Tag text is sent through WeakReferenceMessenger with
            // the ContentsMaskSelectedChange token. A null Tag sends nothing.
            if (this.m_currentSeletedUIelement is Image)
            {
                // カメラ画像のマスク
                string? cameraAddress;
                if (this.m_currentSeletedUIelement.Tag != null)
                {
                    cameraAddress = this.m_currentSeletedUIelement.Tag.ToString();
                }
                else
                {
                    cameraAddress = default;
                }

                if (cameraAddress != null)
                {
                    WeakReferenceMessenger.Default.Send(cameraAddress, MessageToken.ContentsMaskSelectedChange);
                }
            }

        }

        /// <summary>
        /// Capture the MouseWheel event to change the display position of the scroll bar
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">MouseWheel event parameters</param>
        private void gridContainer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Shift with the wheel scrolls horizontally. Delta / 5 is integer division, so a 120
            // notch moves 24 units, and rolling forward scrolls left. The event is not marked
            // handled.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                double offset = e.Delta / 5;
                offset = this.mainsv.HorizontalOffset - offset;
                this.mainsv.ScrollToHorizontalOffset(offset);
                this.mainsv.ScrollToVerticalOffset(this.mainsv.VerticalOffset);
            }
        }

        /// <summary>
        /// Mask sensitive areas in multi-versus-graphics
        /// </summary>
        /// <param name="polygon">polygon</param>
        public void UIElementMask(CubicBezierPolygon polygon)
        {
            // Open replaces the drawing group's content with whatever is drawn until Close.
            DrawingContext drawingContext = this.drawingGroup.Open();
            // DefineMaskGeometry runs before GetGeometry is read below.
            polygon.DefineMaskGeometry();
            Rect rect = new Rect(0.0, 0.0, this.cameraImage.ActualWidth, this.cameraImage.ActualHeight);
            RectangleGeometry rectangleGeometry = new RectangleGeometry(rect);
            // Everything is clipped to the camera image's laid-out size.
            drawingContext.PushClip(rectangleGeometry);
            // The whole image is covered with black at MaskAlphaChannel opacity. The polygon is
            // then drawn on top in opaque black, and both get a faint black outline 10 wide.
            Pen outerLinePen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromArgb(15, 0, 0, 0)), 10.0);
            SolidColorBrush solidColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(this.MaskAlphaChannel, 0, 0, 0));
            drawingContext.DrawRectangle(solidColorBrush, outerLinePen, rect);
            SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(byte.MaxValue, 0, 0, 0));
            drawingContext.DrawGeometry(brush, outerLinePen, polygon.GetGeometry);
            // Close commits the drawing to drawingGroup.
            drawingContext.Close();
        }

        #endregion Private Methods
    }


}
