/*
 * Positions and renders a gradation (blur) overlay for mask shapes, keeps elements inside the
 * image area, handles keyboard nudging, zooming and scrolling, and resizes thumbs for the current
 * zoom. GradationBlend looks up the shape by guid in m_uiDictionary and either sets a solid fill
 * or hands off to PolygonBlend or EllipseBlend. Those two size m_BlendBorder and place
 * m_BlendPoint inside the shape's bounds, and when asked they render a new fill through
 * OpencvUtilController and ConvertBitmapToBitmapSource. KeyDown sets m_IskeyboradMove after an
 * arrow nudge, and KeyUp reads it to start a mask update. Zoom steps change m_ViewModel.Scale,
 * which ResetThumb and AdjustViewScrollPosition use to keep thumbs and scroll offsets consistent.
 */
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using DrawingPoint = System.Drawing.Point;
using Cursors = System.Windows.Input.Cursors;
using Matrix = System.Windows.Media.Matrix;
using IIAController.Controller;
using DrawingRectangle = System.Drawing.Rectangle;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// FmpMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// ぼかし領域初期化
        /// </summary>
        public void GradationBlend(string guid, bool isGradation, double gradation, bool isInvert,bool isUpdateImage = false)
        {
            // With gradation off, the overlay border and point are hidden, and the shape is reset
            // to a solid fill: white when inverted, black otherwise. An unknown guid or a
            // non-Shape element only hides the overlay.
            if (!isGradation)
            {
                m_BlendBorder.Visibility = Visibility.Hidden;
                m_BlendPoint.IsVisibility = false;
                if (m_uiDictionary.ContainsKey(guid))
                {
                    var element = m_uiDictionary[guid];
                    if (element is Shape)
                    {
                        Shape? shape = element as Shape;
                        if (shape != null)
                        {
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
                            // The exception is thrown and caught at once, so the error is logged
                            // with DebugInfo's location and the method still returns normally.
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    }
                }
            }
            else
            {
                // With gradation on, an inverted shape gets a solid white fill and the overlay is
                // not touched. Otherwise the shape type picks the blend routine, and a Shape that
                // is neither a CubicBezierPolygon nor an Ellipse is left unchanged.
                if (m_uiDictionary.ContainsKey(guid))
                {
                    var element = m_uiDictionary[guid];
                    if (element is Shape)
                    {
                        if (isInvert)
                        {
                            Shape? shape = element as Shape;
                            if (shape != null)
                            {
                                shape.Fill = Brushes.White;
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
                                    LogUtils.Error(ex);
                                }
                            }
                        }
                        else
                        {
                            if (element is CubicBezierPolygon)
                            {
                                PolygonBlend((CubicBezierPolygon)element, gradation, isUpdateImage);
                            }
                            else if (element is Ellipse)
                            {
                                EllipseBlend((Ellipse)element, gradation, isUpdateImage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ぼかし領域選択制御
        /// </summary>
        public void SetAnchorPointSelect(bool isGradation)
        {
            // Selecting the blend point first deselects the current anchor point, so only one of
            // them shows as selected. m_currentAnchorPoint itself keeps its reference.
            if (isGradation)
            {
                if (m_currentAnchorPoint != null)
                {
                    m_currentAnchorPoint.IsSelected = false;
                }
                m_BlendPoint.IsSelected = true;
            }
            else
            {
                m_BlendPoint.IsSelected = false;
            }
        }
        /// <summary>
        /// ポリゴン類ぼかし
        /// </summary>
        private void PolygonBlend(CubicBezierPolygon polygon, double gradation, bool isUpdateImage = false)
        {
            // The bounding box is measured over the polygon's converted points. topLeftPoint is
            // the offset of that box from the polygon's Canvas position, which is why it is added
            // to cleft and ctop below.
            var (boundingRectWidth, boundingRectHeight, topLeftPoint, convertPoints) = polygon.GetboundRectWidthHeight();
            m_BlendMaxHeight = boundingRectHeight;
            m_BlendMaxWidth = boundingRectWidth;
            double ctop = Canvas.GetTop(polygon);
            double cleft = Canvas.GetLeft(polygon);
            int zindex = Canvas.GetZIndex(polygon);


            // The border is the bounding box scaled by gradation and centred in it. Example: a box
            // 200 wide with gradation 0.5 gives a border 100 wide, and X = cleft + topLeftPoint.X
            // + 50.
            m_BlendBorder.Tag = polygon.Tag;
            m_BlendBorder.Width = m_BlendMaxWidth * gradation;
            m_BlendBorder.Height = m_BlendMaxHeight * gradation;
            m_BlendPoint.IsVisibility = true;
            m_BlendBorder.Visibility = Visibility.Visible;
            m_BlendPoint.Key = polygon.Tag.ToString();
            m_BlendPoint.X = cleft + topLeftPoint.X + (m_BlendMaxWidth - m_BlendBorder.Width) / 2;
            m_BlendPoint.Y = ctop + topLeftPoint.Y + (m_BlendMaxHeight - m_BlendBorder.Height) / 2;
            // The point and border get one z-index above the polygon so the overlay draws on top
            // of the shape it edits.
            m_BlendPoint.Zindex = zindex + 1;
            // Move is called only after X, Y and Zindex are all set, so it works with the final
            // values.
            m_BlendPoint.Move();
            Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
            Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            Canvas.SetZIndex(m_BlendBorder, zindex + 1);

            // Casting truncates the bitmap size, so a box 120.7 wide yields a 120-pixel bitmap.
            int width = (int)boundingRectWidth;
            int height = (int)boundingRectHeight;

            // The fill is rebuilt only when 0 < gradation <= 1 and isUpdateImage is true. In every
            // other case only the overlay moves and the polygon keeps its current fill.
            if (gradation > 0 && gradation <= 1)
            {
                if (isUpdateImage)
                {
                    Bitmap srcBitmap = null;
                    try
                    {
                        srcBitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                        // Scan0 is valid only while the bits are locked, so the native blend must
                        // run between LockBits and UnlockBits.
                        BitmapData srcBitmapData = srcBitmap.LockBits(new DrawingRectangle(0, 0, srcBitmap.Width, srcBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                        int stride = srcBitmapData.Stride;
                        OpencvUtilController opencv = new OpencvUtilController();
                        // The ratio passed equals gradation, because the border width was set to
                        // m_BlendMaxWidth * gradation. The polygon points are given in
                        // bounding-box coordinates, matching the bitmap's origin.
                        opencv.PolygonMaskBlend(srcBitmapData.Scan0, width, height, stride, convertPoints, m_BlendBorder.Width / m_BlendMaxWidth);
                        srcBitmap.UnlockBits(srcBitmapData);

                        // The bitmap is copied through a PNG stream before the brush is built, so
                        // the brush does not depend on srcBitmap and disposing it in finally is
                        // fine.
                        polygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(srcBitmap));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // 画像処理関係は破棄できてないのを確実に破棄するために
                        srcBitmap?.Dispose();
                        srcBitmap = null;
                    }
                }
            }
          
        }

        /// <summary>
        /// The ellipse version works the same way as PolygonBlend, but it uses the ellipse's own
        /// Width and Height as the box. No top-left offset is added because an ellipse fills its
        /// own layout box.
        /// </summary>
        private void EllipseBlend(Ellipse ellipse, double gradation, bool isUpdateImage = false)
        {
            m_BlendMaxHeight = ellipse.Height;
            m_BlendMaxWidth = ellipse.Width;
            double ctop = Canvas.GetTop(ellipse);
            double cleft = Canvas.GetLeft(ellipse);
            int zindex = Canvas.GetZIndex(ellipse);


            m_BlendBorder.Tag = ellipse.Tag;
            m_BlendBorder.Width = m_BlendMaxWidth * gradation;
            m_BlendBorder.Height = m_BlendMaxHeight * gradation;
            m_BlendPoint.Key = ellipse.Tag.ToString();
            // The blend point is centred in the ellipse box. Example: width 100 and gradation 0.6
            // give a border 60 wide and X = cleft + 20.
            m_BlendPoint.X = cleft + (m_BlendMaxWidth - m_BlendBorder.Width) / 2;
            m_BlendPoint.Y = ctop + (m_BlendMaxHeight - m_BlendBorder.Height) / 2;
            m_BlendPoint.Zindex = zindex + 1;
            m_BlendPoint.Move();
            m_BlendPoint.IsVisibility = true;
            m_BlendBorder.Visibility = Visibility.Visible;
            Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
            Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            Canvas.SetZIndex(m_BlendBorder, zindex + 1);

            int width = (int)ellipse.Width;
            int height = (int)ellipse.Height;

            // The upper bound here is strict. Gradation 1, 0 or below sets a solid black fill
            // whatever isUpdateImage is, while a value strictly between 0 and 1 without
            // isUpdateImage leaves the fill as it was.
            if (gradation > 0 && gradation < 1)
            {
                if (isUpdateImage)
                {
                    Bitmap srcBitmap = null;
                    try
                    {
                        srcBitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                        BitmapData srcBitmapData = srcBitmap.LockBits(new DrawingRectangle(0, 0, srcBitmap.Width, srcBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                        int stride = srcBitmapData.Stride;
                        OpencvUtilController opencv = new OpencvUtilController();
                        // EllipseMaskBlend receives only the size and the ratio, so the ellipse
                        // shape is derived from the bitmap size itself.
                        opencv.EllipseMaskBlend(srcBitmapData.Scan0, width, height, stride, m_BlendBorder.Width / m_BlendMaxWidth);
                        srcBitmap.UnlockBits(srcBitmapData);
                       
                        ellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(srcBitmap));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // 画像処理関係は破棄できてないのを確実に破棄するために
                        srcBitmap?.Dispose();
                        srcBitmap = null;
                    }
                }
            }
            else
            {
                ellipse.Fill = Brushes.Black;
            }
        }

        /// <summary>
        /// Bitmapをビットマップソースに変換する。
        /// </summary>
        private BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            // A PNG round trip keeps the 32-bit alpha channel, so the transparent parts of the
            // blended mask survive into the WPF image.
            MemoryStream memoryStream = new MemoryStream();
            bitmap.Save(memoryStream, ImageFormat.Png);
            // The stream is rewound after Save; otherwise BitmapImage would start reading at the
            // end of the data.
            memoryStream.Position = 0;

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = memoryStream;
            // OnLoad decodes the whole image during EndInit, so the returned image never reads the
            // stream again.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();

            return image;
        }

        /// <summary>
        /// UI要素の外に出ていないかチェックして移動
        /// </summary>
        /// <param name="anchorPoint"></param>
        private int CheckIsOutSide(AnchorPoint anchorPoint)
        {
            // The image area (gridContainer) is centred on the canvas, so its edges are at (canvas
            // − grid)/2 and (canvas + grid)/2. Example: canvas 1000 wide with grid 600 gives X
            // bounds of 200 and 800. The return value counts the edges the point was clamped to.
            int isOutCount = 0;
            if (anchorPoint.X < (this._canvas.Width - gridContainer.Width) / 2)
            {
                anchorPoint.X = (this._canvas.Width - gridContainer.Width) / 2;
                isOutCount++;
            }

            if (anchorPoint.Y < (this._canvas.Height - gridContainer.Height) / 2)
            {
                anchorPoint.Y = (this._canvas.Height - gridContainer.Height) / 2;
                isOutCount++;
            }
            // The test value canvas − (canvas − grid)/2 equals (canvas + grid)/2, so a point past
            // the bottom edge is clamped exactly onto it.
            if (anchorPoint.Y > this._canvas.Height - (this._canvas.Height - gridContainer.Height) / 2)
            {
                anchorPoint.Y = (gridContainer.Height + this._canvas.Height) / 2;
                isOutCount++;
            }
            if (anchorPoint.X > this._canvas.Width - (this._canvas.Width - gridContainer.Width) / 2)
            {
                anchorPoint.X = (gridContainer.Width + this._canvas.Width) / 2;
                isOutCount++;
            }
            return isOutCount;
        }

        /// <summary>
        /// UIの初期位置をチェックして補正する
        /// </summary>
        /// <param name="frameworkElement"></param>
        private void CheckIsOutSide(FrameworkElement frameworkElement, ref double dstleft, ref double dsttop)
        {
            // For ellipses and images the whole layout box is kept inside the grid. The left and
            // top clamps run first and the right and bottom clamps last. If the element is larger
            // than the grid, the last clamp wins: a 700-wide element in a 200–800 area ends with
            // dstleft = 100.
            if (frameworkElement is Ellipse || frameworkElement is System.Windows.Controls.Image)
            {
                if (dstleft < (this._canvas.Width - gridContainer.Width) / 2)
                {
                    dstleft = (this._canvas.Width - gridContainer.Width) / 2;
                }
                if (dsttop < (this._canvas.Height - gridContainer.Height) / 2)
                {
                    dsttop = (this._canvas.Height - gridContainer.Height) / 2;
                }
                if (dsttop + frameworkElement.Height > this._canvas.Height - (this._canvas.Height - gridContainer.Height) / 2)
                {
                    dsttop = (gridContainer.Height + this._canvas.Height) / 2 - frameworkElement.Height;
                }
                if (dstleft + frameworkElement.Width > this._canvas.Width - (this._canvas.Width - gridContainer.Width) / 2)
                {
                    dstleft = (gridContainer.Width + this._canvas.Width) / 2 - frameworkElement.Width;
                }
            }
            else if (frameworkElement is CubicBezierPolygon)
            {
                // Polygons are clamped by their bounding box rather than their Canvas position.
                // The box's left and top are converted back to dstleft and dsttop by subtracting
                // topLeftPoint.
                CubicBezierPolygon? cubicBezierPolygon = frameworkElement as CubicBezierPolygon;
                if (cubicBezierPolygon != null)
                {
                    var (boundingRectWidth, boundingRectHeight, topLeftPoint, convertPoints) = cubicBezierPolygon.GetboundRectWidthHeight();

                    double left = dstleft + topLeftPoint.X;
                    double top = dsttop + topLeftPoint.Y;
                    if (left < (this._canvas.Width - gridContainer.Width) / 2)
                    {
                        left = (this._canvas.Width - gridContainer.Width) / 2;
                        dstleft = left - topLeftPoint.X;
                    }
                    if (top < (this._canvas.Height - gridContainer.Height) / 2)
                    {
                        top = (this._canvas.Height - gridContainer.Height) / 2;
                        dsttop = top - topLeftPoint.Y;
                    }
                    // The bottom and right limits for polygons are one unit inside the grid edge.
                    // Example: with a bottom edge at 800 and a box 100 high, top is moved to 699
                    // whenever top + 100 > 799.
                    if (top + boundingRectHeight > this._canvas.Height - (this._canvas.Height - gridContainer.Height) / 2 - 1)
                    {
                        top = (gridContainer.Height + this._canvas.Height) / 2 - boundingRectHeight - 1;
                        dsttop = top - topLeftPoint.Y;
                    }
                    if (left + boundingRectWidth > this._canvas.Width - (this._canvas.Width - gridContainer.Width) / 2 - 1)
                    {
                        left = (gridContainer.Width + this._canvas.Width) / 2 - boundingRectWidth - 1;
                        dstleft = left - topLeftPoint.X;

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
                        LogUtils.Error(ex);
                    }
                }
            }

        }
        #region キー操作イベント
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+arrow scrolls the scroll viewer by one line instead of moving the selection.
            // The keyboard-move flag is cleared so the following KeyUp does not start a mask
            // update.
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
            {
                if (e.Key == Key.Left)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineLeft();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineRight();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineUp();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineDown();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
            }
            // A key is matched by comparing the event's KeyStates with the current state of that
            // key. Plus keys raise Scale by 0.01 through gridZoomOut_Click, and minus keys lower
            // it through gridZoomIn_Click. This works even when nothing is selected.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Add) || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
            {
                gridZoomOut_Click(new object(), new RoutedEventArgs());
                m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                gridZoomIn_Click(new object(), new RoutedEventArgs());
                m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }

            // Arrow nudging needs a selected element. Without one, only the zoom and scroll keys
            // above have any effect.
            if (m_currentSeletedUIelement == null) { return; }
            double unit = 1;
            double left = 0;
            double top = 0;
            int directioon = -1;
            // Each arrow is turned into a direction code in element space (0 left, 1 up, 2 right,
            // 3 down) according to FlipAngle. Example: at 90 degrees, Up maps to 0, so the element
            // moves left on the canvas. Any angle other than 0, 90, 180 or 270 leaves the code at
            // −1.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        directioon = 0;
                        break;
                    case 90:
                        directioon = 3;
                        break;
                    case 180:
                        directioon = 2;
                        break;
                    case 270:
                        directioon = 1;
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        directioon = 1;
                        break;
                    case 90:
                        directioon = 0;
                        break;
                    case 180:
                        directioon = 3;
                        break;
                    case 270:
                        directioon = 2;
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        directioon = 2;
                        break;
                    case 90:
                        directioon = 1;
                        break;
                    case 180:
                        directioon = 0;
                        break;
                    case 270:
                        directioon = 3;
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        directioon = 3;
                        break;
                    case 90:
                        directioon = 2;
                        break;
                    case 180:
                        directioon = 1;
                        break;
                    case 270:
                        directioon = 0;
                        break;
                }
            }
            // Code −1 (an unmatched key or angle) returns before the flag is set, so the event
            // stays unhandled.
            switch (directioon)
            {
                case 0:
                    left = -1;
                    break;
                case 1:
                    top = -1;
                    break;
                case 2:
                    left = 1;
                    break;
                case 3:
                    top = 1;
                    break;
                default: return;
            }
            // Mirroring is applied after rotation by negating the affected axis. Example: Left at
            // angle 0 with FlipX −1 gives left = +1.
            if (m_ViewModel.FlipX == -1)
            {
                left = -left;
            }
            if (m_ViewModel.FlipY == -1)
            {
                top = -top;
            }

            // The flag is set before moving, so a keyboard nudge is recognised on KeyUp even if
            // the move changes nothing.
            m_IskeyboradMove = true;
            if (m_currentSeletedUIelement is Thumb thumb)
            {
                // Shift makes each thumb step 4, but the two Bezier control thumbs always step 1.
                // Non-thumb elements always move by 1, and Shift has no effect on them.
                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
                {
                    unit = 4;
                }
                if (m_currentSeletedUIelement == m_BezierPoint1.Thumb || m_currentSeletedUIelement == m_BezierPoint2.Thumb)
                {
                    unit = 1;
                }
                if (thumb != null)
                {
                    // A synthesized DragDelta is raised on the thumb, so a keyboard nudge runs
                    // through the same handlers as a mouse drag.
                    DragDeltaEventArgs dragEvent = new DragDeltaEventArgs((left * unit), (top * unit));
                    thumb.RaiseEvent(dragEvent);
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
                        LogUtils.Error(ex);
                    }
                }

            }
            else
            {
                MoveElement(m_currentSeletedUIelement, x: left * unit, y: top * unit);
            }
            e.Handled = true;
        }
        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (m_IskeyboradMove)
            {
                // The mask is refreshed only when an arrow key is released after a keyboard move.
                // UpdateMask runs on a thread-pool task that is not awaited, while
                // UpdateSeletecdMask("") runs right away on the UI thread, so the two can overlap.
                if (e.KeyStates == Keyboard.GetKeyStates(Key.Left) || e.KeyStates == Keyboard.GetKeyStates(Key.Right) || e.KeyStates == Keyboard.GetKeyStates(Key.Up) || e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                {
                    Task task = new Task(UpdateMask);
                    task.Start();
                    UpdateSeletecdMask("");
                }
            }
        }
        #endregion

        #region キャンバス拡大縮小

        /// <summary>
        /// キャンバス拡大
        /// </summary>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Scale moves in steps of 0.01 and is clamped to [0.1, 1]. At 0.1 a further decrease
            // stays at 0.1, and at 1 an increase stays at 1.
            m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale - 0.01));
        }
        /// <summary>
        /// キャンバス縮小
        /// </summary>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale + 0.01));
        }
        #endregion

        #region サムの再設定
        /// <summary>
        /// サムの再調整
        /// </summary>
        /// <param name="thumb"></param>
        private void ResetThumb(Thumb thumb)
        {
            // The thumb is sized 10/Scale so it keeps a constant on-screen size under the canvas
            // scale. The translation moves it back by half the growth so it stays centred.
            // Example: at Scale 0.5 the thumb is 20 wide and is shifted by (10 − 20)/2 = −5.
            TranslateTransform tran = new TranslateTransform();
            // Styles are compared by reference with the resource lookup. FindResource throws if
            // "ThumbDiamondStyle" cannot be found in the thumb's resource scope.
            if (thumb.Style == thumb.FindResource("ThumbDiamondStyle") as Style)
            {
                // For the diamond style only X is shifted, with the offset scaled by √2, the
                // diagonal of a unit square.
                tran.X = Math.Sqrt(2) * (10 - 10 / m_ViewModel.Scale) / 2;
            }
            else
            {
                tran.X = (10 - 10 / m_ViewModel.Scale) / 2;
                tran.Y = (10 - 10 / m_ViewModel.Scale) / 2;
            }
            ScaleTransform sc = new ScaleTransform();
            // The border thickness is also divided by Scale, so the outline stays about one screen
            // pixel wide.
            thumb.BorderThickness = new Thickness(1 / m_ViewModel.Scale);
            thumb.RenderTransform = tran;
            thumb.Height = 10 / m_ViewModel.Scale;
            thumb.Width = 10 / m_ViewModel.Scale;
        }
        #endregion

        /// <summary>
        /// キャンバス縮小拡大で見切れを防ぐためスクロールバーを動かす
        /// </summary>
        /// <param name="beforeScale"></param>
        /// <param name="afterScale"></param>
        private void AdjustViewScrollPosition(double beforeScale, double afterScale)
        {
            // If the scale has not changed, the scroll position is left as it is.
            if (beforeScale == afterScale)
            {
                return;
            }

            var newLeft = 0.0;
            var newTop = 0.0;

            // 移動前のスクロール可能な領域（見えない部分）
            var beforeScrollHorizontalSize = this.mainsv.ExtentWidth - this.mainsv.ViewportWidth;

            // 移動後のスクロール可能な領域（見えない部分）
            var afterScrollHorizontalSize = this.mainsv.ExtentWidth * afterScale / beforeScale - this.mainsv.ViewportWidth;

            // 縮小していて見えなくなる部分がある場合、相対的な割合で左上スクロール位置を再設定
            if (beforeScrollHorizontalSize > 0 && afterScrollHorizontalSize > 0)
            {
                // The offset keeps the same relative position within the scrollable range.
                // Example: extent 2000, viewport 1000, offset 500 and ratio 1.5 give a new range
                // of 2000, so newLeft = 500 × 2000 / 1000 = 1000.
                newLeft = this.mainsv.HorizontalOffset * afterScrollHorizontalSize / beforeScrollHorizontalSize;
            }
            else if (afterScrollHorizontalSize > 0)
            {
                // 拡大していて見えなくなる部分がある場合は単純に半分見えない位置にスクロールを設定
                newLeft = afterScrollHorizontalSize * 0.5;
            }

            // 移動前のスクロール可能な領域（見えない部分）
            var beforeScrollVerticalSize = this.mainsv.ExtentHeight - this.mainsv.ViewportHeight;

            // 移動後のスクロール可能な領域（見えない部分）
            var afterScrollVerticalSize = this.mainsv.ExtentHeight * afterScale / beforeScale - this.mainsv.ViewportHeight;

            // 縮小していて見えなくなる部分がある場合、相対的な割合で左上スクロール位置を再設定
            if (beforeScrollVerticalSize > 0 && afterScrollVerticalSize > 0)
            {
                // The vertical axis uses the same rule. If the content becomes no larger than the
                // viewport, both if-tests fail and the offset stays 0.
                newTop = this.mainsv.VerticalOffset * afterScrollVerticalSize / beforeScrollVerticalSize;
            }
            else if (afterScrollVerticalSize > 0)
            {
                // 拡大していて見えなくなる部分がある場合は単純に半分見えない位置にスクロールを設定
                newTop = afterScrollVerticalSize * 0.5;
            }

            // Both offsets are applied together at the end, after each axis has been computed from
            // the pre-scroll values.
            this.mainsv.ScrollToHorizontalOffset(newLeft);
            this.mainsv.ScrollToVerticalOffset(newTop);
        }
    }
}
