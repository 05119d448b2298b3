/*
 * Builds the thumb context menus, the gradation overlay for polygon and ellipse masks, grayscale
 * image inversion, canvas boundary clamping, and keyboard handling for scrolling, zooming and
 * nudging the selected element. GradationBlend finds a mask shape in m_uiDictionary by its key. It
 * then either fills the shape with a solid colour or hands it to PolygonBlend or EllipseBlend.
 * Those two methods size and place the shared m_BlendBorder and m_BlendPoint, and can render a
 * native gradient bitmap into the shape's fill. m_Canvas_KeyDown moves the selected element and
 * sets m_IskeyboradMove, which m_Canvas_KeyUp then uses to decide whether to start a mask update.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using IIAController.Controller;
using Wpf.Ui.Controls;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Line = System.Windows.Shapes.Line;
using IIAService;
using System.Windows;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Brushes = System.Windows.Media.Brushes;
using Panel = System.Windows.Controls.Panel;
using Image = System.Windows.Controls.Image;
using LorviZa.Service;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Interaction logic for Fmp3DSimMaskingAdjustPanel.xaml
    /// </summary>
    public partial class Fmp3DSimMaskingAdjustPanel : UiPage
    {
        private void AddContentMenu(Thumb m_thumb)
        {
            // Menu captions are read by field name from the view model, so a renamed view-model
            // field shows up here as a failed cast or a null caption rather than as a compile
            // error.
            string menuAdd = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_AddPoint");
            string menuDelete = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_DeletePoint");
            string menuEnable = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_Enable");
            string menuDisable = (string)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "MenuItem_Disable");
            // A new menu is built for every call, so calling this twice on the same thumb replaces
            // its menu but adds a second Opened and right-button subscription.
            m_thumb.ContextMenu = new System.Windows.Controls.ContextMenu();
            m_thumb.ContextMenu.Opened += ContextMenu_Opened;
            m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
            var addMenu = new System.Windows.Controls.MenuItem();
            addMenu.Header = menuAdd;
            addMenu.Click += new System.Windows.RoutedEventHandler(Thumb_Add_Click);
            m_thumb.ContextMenu.Items.Add(addMenu);
            var deleteMenu = new System.Windows.Controls.MenuItem();
            deleteMenu.Header = menuDelete;
            deleteMenu.Click += new System.Windows.RoutedEventHandler(Thumb_Remove_Click);
            m_thumb.ContextMenu.Items.Add(deleteMenu);
            var enableCubicBezierMenu = new System.Windows.Controls.MenuItem();
            enableCubicBezierMenu.Header = menuEnable;
            enableCubicBezierMenu.Click += new System.Windows.RoutedEventHandler(Thumb_EnbaleBezier_Click);
            m_thumb.ContextMenu.Items.Add(enableCubicBezierMenu);
            var disableCubicBezierMenu = new System.Windows.Controls.MenuItem();
            disableCubicBezierMenu.Header = menuDisable;
            disableCubicBezierMenu.Click += new System.Windows.RoutedEventHandler(Thumb_DisableBezier_Click);
            // Only the disable item starts greyed out, so a freshly created thumb offers "enable"
            // but not "disable" until something changes IsEnabled.
            disableCubicBezierMenu.IsEnabled = false;
            m_thumb.ContextMenu.Items.Add(disableCubicBezierMenu);
        }

        private void SetBezierLineVisibility(bool isVisible)
        {
            // Both control points and both tangent lines are always switched together, so the
            // curve handles never appear half shown.
            if (isVisible)
            {
                m_BezierPoint1.IsVisibility = true;
                m_BezierPoint2.IsVisibility = true;
                m_BezierLine1.Visibility = Visibility.Visible;
                m_BezierLine2.Visibility = Visibility.Visible;
            }
            else
            {
                m_BezierPoint1.IsVisibility = false;
                m_BezierPoint2.IsVisibility = false;
                m_BezierLine1.Visibility = Visibility.Collapsed;
                m_BezierLine2.Visibility = Visibility.Collapsed;
            }
        }

        private BitmapSource InvertIMG(BitmapSource bitmapImage)
        {
            // 1-bpp images are kept as they are; any other format is first converted to 8-bit
            // gray, so the loop below only ever sees one byte per pixel or packed 1-bit rows.
            BitmapSource source = bitmapImage.Format.BitsPerPixel == 1 ? bitmapImage : new FormatConvertedBitmap(bitmapImage, PixelFormats.Gray8, null, 0);
            // The row bit count is rounded up to a multiple of 32 and used as the byte stride. For
            // example, a Gray8 image 10 pixels wide gives (80 + 31) / 32 * 32 = 96 bytes per row,
            // which is at least the bytes the row needs.
            int stide = (source.PixelWidth * source.Format.BitsPerPixel + 31) / 32 * 32;
            byte[] pixels = new byte[source.PixelHeight * stide];

            // CopyPixels pads each row to the chosen stride, so idx below must be computed with
            // the same stride and not with PixelWidth.
            source.CopyPixels(pixels, stide, 0);

            // 画素データを 255 - になるように加工
            for (int y = 0; y < source.PixelHeight; y++)
            {
                for (int x = 0; x < source.PixelWidth; x++)
                {
                    int idx = y * stide + x;
                    // Subtracting from 255 flips every bit of the byte, so a gray value of 200
                    // becomes 55, and in a 1-bpp row each bit of the byte is inverted at once.
                    pixels[idx] = (byte)(255 - pixels[idx]);
                }
            }

            // BW1bpp(黒白画像)の場合、BlackWhiteで出力する必要がある。
            // Gray8だと8BPPのグレースケールビットマップとして生成される
            if (source.Format.BitsPerPixel == 1)
            {
                // Both outputs are created at 96 DPI regardless of the input's resolution, and
                // they reuse the padded stride from above.
                return BitmapSource.Create(source.PixelWidth, source.PixelHeight,
                    96, 96, PixelFormats.BlackWhite,
                    null, pixels, stide);
            }
            else
            {
                return BitmapSource.Create(source.PixelWidth, source.PixelHeight,
                    96, 96, PixelFormats.Gray8,
                    null, pixels, stide);
            }
        }

        public void GradationBlend(string guid, bool isGradation, double gradation, bool isInvert,bool isUpdateImage = false)
        {
            // Without gradation, the overlay border and its handle are hidden and the mask becomes
            // a flat fill.
            if (!isGradation)
            {
                m_BlendBorder.Visibility = Visibility.Collapsed;
                m_BlendPoint.IsVisibility = false;
                //chagne color
                if (m_uiDictionary.ContainsKey(guid))
                {
                    var pane = m_uiDictionary[guid];
                    if (pane is Shape shapePane)
                    {
                        // Inverted masks are filled white and normal ones black; a key that is
                        // missing or an element that is not a Shape is left untouched.
                        if (isInvert)
                        {
                            shapePane.Fill = Brushes.White;
                        }
                        else
                        {
                            shapePane.Fill = Brushes.Black;
                        }
                    }
                }
            }
            else
            {
                // With gradation on, only non-inverted masks get a gradient. An inverted mask is
                // filled plain white and the blend overlay is not hidden here.
                if (m_uiDictionary.ContainsKey(guid))
                {
                    var pane = m_uiDictionary[guid];
                    if (pane is Shape shape)
                    {
                        //handle blur
                        if (isInvert)
                        {
                            shape.Fill = Brushes.White;
                        }
                        else
                        {
                            // Only CubicBezierPolygon and Ellipse have a gradient path; any other
                            // Shape keeps its current fill.
                            if (pane is CubicBezierPolygon cubicBezierPolygon)
                            {
                                PolygonBlend(cubicBezierPolygon, gradation, isUpdateImage);
                            }
                            else if (pane is Ellipse ellipse)
                            {
                                EllipseBlend(ellipse, gradation, isUpdateImage);
                            }
                        }
                    }
                }

            }
        }

        public void SetAnchorPointSelect(bool isGradation)
        {
            // Selecting the blend handle clears the current anchor point first, so only one handle
            // shows as selected at a time.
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
        public void SetProjectorGeoSaveIn(int index)
        {
            // The projector object is looked up by _objectId; if it is not a ProjectorObject, the
            // history is left alone but the reset below still runs.
            var temp = MasterDataManager.Default.GetObject(_objectId) as ProjectorObject;
            if (temp != null)
            {
                // Converting UtcNow to the local zone gives the local wall-clock time of the save.
                var tempSavedTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.Local);
                // The timestamp goes on the slot at the current MaskSaveInIndex, before the index
                // moves, so it marks the slot being left. Inside a custom format, the "/"
                // separators are replaced by the current culture's date separator.
                temp.AdjustInfo.MaskBmpHistoryList[temp.AdjustInfo.MaskSaveInIndex].SavedTime = String.Format("{0:yyyy/MM/dd HH:mm:ss}", tempSavedTime);
                temp.AdjustInfo.MaskSaveInIndex = index;
            }
            // The reset handler is called directly with a dummy sender and empty event arguments,
            // so it runs after every call whether or not the projector was found.
            ResetItem_Click(new object(), new System.Windows.RoutedEventArgs());
        }

        private void PolygonBlend(CubicBezierPolygon polygon, double gradation, bool isUpdateImage = false)
        {
            //get max width and height
            var polygonPoints = polygon.GetboundRectWidthHeight();
            // The bounding box of the drawn curve is stored as the full blend size, which the
            // ratio passed to the native blend is later measured against.
            m_BlendMaxHeight = polygonPoints.height;
            m_BlendMaxWidth = polygonPoints.width;

            var top = Canvas.GetTop(polygon);
            var left = Canvas.GetLeft(polygon);
            var zindex = Panel.GetZIndex(polygon);

            //set Blend border
            m_BlendBorder.Tag = polygon.Tag;
            // The border is the bounding box scaled by gradation. For example, a 200 by 100 box at
            // 0.5 gives a 100 by 50 border.
            m_BlendBorder.Width = m_BlendMaxWidth * gradation;
            m_BlendBorder.Height = m_BlendMaxHeight * gradation;
            m_BlendPoint.IsVisibility = true;
            m_BlendBorder.Visibility = Visibility.Visible;
            //set anchorpoint
            m_BlendPoint.Key = polygon.Tag.ToString();
            // The handle is centred in the box, offset by the curve's own offset inside the
            // element. For the 200 by 100 box at 0.5, it lands 50 to the right of and 25 below the
            // box's top-left corner.
            m_BlendPoint.X = left + polygonPoints.offsetPoint.X + (m_BlendMaxWidth - m_BlendBorder.Width) / 2;
            m_BlendPoint.Y = top + polygonPoints.offsetPoint.Y + (m_BlendMaxHeight - m_BlendBorder.Height) / 2;
            // The handle and border sit one z-level above the polygon so they are drawn over it
            // and can receive the mouse.
            m_BlendPoint.Zindex = zindex + 1;
            m_BlendPoint.Move();
            Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
            Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            Panel.SetZIndex(m_BlendBorder, zindex + 1);

            // Bitmap size is the bounding box truncated to whole pixels, so fractional widths lose
            // up to one pixel.
            int dstWidth = (int)polygonPoints.width;
            int dstHeight = (int)polygonPoints.height;


            // Here gradation 1 still renders a bitmap. A value of 0 or less, or above 1, leaves
            // the existing fill as it is; the border and handle are still moved above.
            if (gradation > 0 && gradation <= 1)
            {
                if (isUpdateImage)
                {
                    System.Drawing.Bitmap? dstBmp = null;
                    try
                    {
                        // A 32-bit ARGB buffer is locked so the native blend can write straight
                        // into its pixel memory through Scan0.
                        dstBmp = new System.Drawing.Bitmap(dstWidth, dstHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        var dstBmpData = dstBmp.LockBits(new System.Drawing.Rectangle(0, 0, dstBmp.Width, dstBmp.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        var dstStride = dstBmpData.Stride;
                        // The ratio passed equals gradation when the box is not empty. The curve's
                        // points tell the native code which region to shade.
                        new OpencvUtilController().PolygonMaskBlend(dstBmpData.Scan0, dstWidth, dstHeight, dstStride, polygonPoints.drawingPointCollection, m_BlendBorder.Width / m_BlendMaxWidth);

                        // The bits must be unlocked before the bitmap is saved to PNG for the
                        // brush. An exception anywhere in this block is swallowed, leaving the
                        // previous fill in place.
                        dstBmp.UnlockBits(dstBmpData);
                        polygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(dstBmp));


                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The bitmap is always disposed here; the brush does not depend on it
                        // because the conversion decodes all pixels on load.
                        if (dstBmp != null)
                        {
                            dstBmp.Dispose();
                            dstBmp = null;
                        }
                    }
                }
            }
        }


        private void EllipseBlend(Ellipse ellipse, double gradation, bool isUpdateImage = false)
        {
            // An ellipse is its own bounding box, so its element size is used directly and no
            // curve offset applies.
            m_BlendMaxHeight = ellipse.Height;
            m_BlendMaxWidth = ellipse.Width;
            var top = Canvas.GetTop(ellipse);
            var left = Canvas.GetLeft(ellipse);
            var zindex = Panel.GetZIndex(ellipse);
            //set Blend border
            m_BlendBorder.Tag = ellipse.Tag;
            // Sizing and centring follow the same arithmetic as PolygonBlend. For example, a 300
            // by 300 ellipse at 0.2 gives a 60 by 60 border placed 120 in from its top and left.
            m_BlendBorder.Width = m_BlendMaxWidth * gradation;
            m_BlendBorder.Height = m_BlendMaxHeight * gradation;
            m_BlendPoint.Key = ellipse.Tag.ToString();
            m_BlendPoint.X = left + (m_BlendMaxWidth - m_BlendBorder.Width) / 2;
            m_BlendPoint.Y = top + (m_BlendMaxHeight - m_BlendBorder.Height) / 2;
            m_BlendPoint.Zindex = zindex + 1;
            m_BlendPoint.Move();
            m_BlendPoint.IsVisibility = true;
            m_BlendBorder.Visibility = Visibility.Visible;
            Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
            Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            Panel.SetZIndex(m_BlendBorder, zindex + 1);

            // Bitmap size is the ellipse size truncated to whole pixels.
            int dstWidth = (int)ellipse.Width;
            int dstHeight = (int)ellipse.Height;



            // Unlike the polygon case, gradation 1 is excluded here. Any value outside the open
            // range 0 to 1 falls to the solid black fill below, even when isUpdateImage is false.
            if (gradation > 0 && gradation < 1)
            {
                if (isUpdateImage)
                {
                    System.Drawing.Bitmap? dstBmp = null;

                    try
                    {
                        dstBmp = new System.Drawing.Bitmap(dstWidth, dstHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        var dstBmpData = dstBmp.LockBits(new System.Drawing.Rectangle(0, 0, dstBmp.Width, dstBmp.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        var dstStride = dstBmpData.Stride;
                        // The native blend shades the whole rectangle as an ellipse using the
                        // border-to-ellipse ratio, which equals gradation when the width is not
                        // zero.
                        new OpencvUtilController().EllipseMaskBlend(dstBmpData.Scan0, dstWidth, dstHeight, dstStride, m_BlendBorder.Width / m_BlendMaxWidth);
                        dstBmp.UnlockBits(dstBmpData);
                        ellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(dstBmp));

                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (dstBmp != null)
                        {
                            dstBmp.Dispose();
                            dstBmp = null;
                        }
                    }
                }
            }
            else
            {
                // Reached for gradation values of 0 or less, or 1 and above, turning the ellipse
                // back into a plain black mask.
                ellipse.Fill = Brushes.Black;
            }
        }

        /// <summary>
        /// Goes through a PNG-encoded memory stream. OnLoad decodes all pixels during EndInit, so
        /// the source bitmap can be disposed right after.
        /// </summary>
        private BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {

            var ms = new System.IO.MemoryStream();
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            // Save leaves the stream at its end, so it must be rewound or the decoder would find
            // no image data.
            ms.Position = 0;
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = ms;
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad; // Optional: Use this to load the entire image
            bitmapImage.EndInit();

            return bitmapImage;
        }

        /// <summary>
        /// The grid container is centred in the canvas, so its edges lie (canvas - grid) / 2 in
        /// from each side. The anchor is clamped into that area in place, and the return value
        /// counts how many edge checks moved it.
        /// </summary>
        private int CheckIsOutSide(AnchorPoint anchorPoint)
        {
            int result = 0;
            // For example, a 1000-wide canvas with an 800-wide grid gives a left edge of 100, so X
            // = 50 becomes 100 and adds 1 to the result.
            if (anchorPoint.X < (_canvas.Width - gridContainer.Width) / 2)
            {
                anchorPoint.X = (_canvas.Width - gridContainer.Width) / 2;
                result++;
            }

            if (anchorPoint.Y < (_canvas.Height - gridContainer.Height) / 2)
            {
                anchorPoint.Y = (_canvas.Height - gridContainer.Height) / 2;
                result++;
            }

            // (grid + canvas) / 2 is the same value as canvas - (canvas - grid) / 2, the far edge
            // of the grid. In the 1000 and 800 example, Y = 950 becomes 900.
            if (anchorPoint.Y > _canvas.Height - (_canvas.Height - gridContainer.Height) / 2)
            {
                anchorPoint.Y = (gridContainer.Height + _canvas.Height) / 2;
                result++;
            }

            if (anchorPoint.X > _canvas.Width - (_canvas.Width - gridContainer.Width) / 2)
            {
                anchorPoint.X = (gridContainer.Width + _canvas.Width) / 2;
                result++;
            }

            // A result of 0 means the anchor was already inside and was not changed.
            return result;
        }

        /// <summary>
        /// Adjusts a proposed top-left position through the ref arguments so the element stays
        /// inside the centred grid area; types other than Ellipse, Image and CubicBezierPolygon are
        /// left unchanged.
        /// </summary>
        private void CheckIsOutSide(FrameworkElement frameworkElement, ref double dstleft, ref double dsttop)
        {
            // Ellipses and images are checked by their element Width and Height, measured from the
            // proposed top-left.
            if (frameworkElement is Ellipse || frameworkElement is Image)
            {
                if (dstleft < (_canvas.Width - gridContainer.Width) / 2)
                {
                    dstleft = (_canvas.Width - gridContainer.Width) / 2;
                }
                if (dsttop < (_canvas.Height - gridContainer.Height) / 2)
                {
                    dsttop = (_canvas.Height - gridContainer.Height) / 2;
                }
                // The bottom and right checks run last, so when an element is larger than the
                // grid, its far edge is aligned and its near edge ends up outside.
                if (dsttop + frameworkElement.Height > _canvas.Height - (_canvas.Height - gridContainer.Height) / 2)
                {
                    dsttop = (gridContainer.Height + _canvas.Height) / 2 - frameworkElement.Height;
                }
                if (dstleft + frameworkElement.Width > _canvas.Width - (_canvas.Width - gridContainer.Width) / 2)
                {
                    dstleft = (gridContainer.Width + _canvas.Width) / 2 - frameworkElement.Width;
                }
            }
            else if (frameworkElement is CubicBezierPolygon)
            {
                var cubicBezierPolygon = frameworkElement as CubicBezierPolygon;
                if (cubicBezierPolygon != null)
                {
                    // A polygon's visible curve can sit offset inside its element, so the drawn
                    // bounds are clamped and the element position is derived back from them. For
                    // example, with an offset of 20, a left edge of 100 and dstleft 70, the drawn
                    // left 90 becomes 100 and dstleft becomes 80.
                    var polygonPoints = cubicBezierPolygon.GetboundRectWidthHeight();
                    double imageLeft = dstleft + polygonPoints.offsetPoint.X;
                    double imageTop = dsttop + polygonPoints.offsetPoint.Y;

                    if (imageLeft < (_canvas.Width - gridContainer.Width) / 2)
                    {
                        imageLeft = (_canvas.Width - gridContainer.Width) / 2;
                        dstleft = imageLeft - polygonPoints.offsetPoint.X;
                    }
                    if (imageTop < (_canvas.Height - gridContainer.Height) / 2)
                    {
                        imageTop = (_canvas.Height - gridContainer.Height) / 2;
                        dsttop = imageTop - polygonPoints.offsetPoint.Y;
                    }
                    // The far edges keep a 1-pixel inset, so a polygon's drawn bounds stop one
                    // pixel short of the grid's right and bottom edges.
                    if (imageTop + polygonPoints.height > (_canvas.Height - (_canvas.Height - gridContainer.Height) / 2) - 1)
                    {
                        imageTop = (gridContainer.Height + _canvas.Height) / 2 - polygonPoints.height - 1f;
                        dsttop = imageTop - polygonPoints.offsetPoint.Y;
                    }
                    if (imageLeft + polygonPoints.width > (_canvas.Width - (_canvas.Width - gridContainer.Width) / 2) - 1)
                    {
                        imageLeft = (gridContainer.Width + _canvas.Width) / 2 - polygonPoints.width - 1f;
                        dstleft = imageLeft - polygonPoints.offsetPoint.X;
                    }
                }
                else
                {
                    LogUtils.Error("cubicBezierPolygon is null");
                }

            }
        }
        //******************
        //KeyBoard Event
        //******************
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            // The view's flip and rotation state is read on every key press so arrow keys move
            // elements in the direction they appear on screen.
            double flipX = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipX");
            double flipY = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipY");
            int flipAngle = (int)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "FlipAngle");
            //MianGrid Move
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                // Shift with an arrow scrolls the main scroll viewer by one line instead of moving
                // an element, and it clears the keyboard-move flag so the following key-up does
                // not update the mask.
                if (e.Key == Key.Left)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineLeft();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineRight();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineUp();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineDown();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
            }
            //ZooomInOut
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Add) || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
            {
                // A key matches when the event's key state equals the state Keyboard currently
                // reports for that key. Plus calls gridZoomOut_Click, which raises Scale by 0.01,
                // and minus calls gridZoomIn_Click, which lowers it.
                gridZoomOut_Click(new object(), new RoutedEventArgs());
                m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                gridZoomIn_Click(new object(), new RoutedEventArgs());
                m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            // Scrolling and zooming work with nothing selected; moving needs a selected element.
            if (m_currentSeletedUIelement == null)
            {
                return;
            }
            //UIMove
            double direction = 1;
            // The variable named direction is the step size in pixels; left and top become -1, 0
            // or 1 below.
            double left = 0;
            double top = 0;
            int currentDirection = -1;
            // Each screen arrow (left 0, up 1, right 2, down 3) is mapped to a canvas direction
            // equal to (screen index - flipAngle / 90) mod 4. For example, Right at 90 degrees
            // gives 1, so the element moves up on the canvas.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
            {
                switch (flipAngle)
                {
                    case 0:
                        currentDirection = 0;
                        break;
                    case 90:
                        currentDirection = 3;
                        break;
                    case 180:
                        currentDirection = 2;
                        break;
                    case 270:
                        currentDirection = 1;
                        break;
                    default:
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                switch (flipAngle)
                {
                    case 0:
                        currentDirection = 1;
                        break;
                    case 90:
                        currentDirection = 0;
                        break;
                    case 180:
                        currentDirection = 3;
                        break;
                    case 270:
                        currentDirection = 2;
                        break;
                    default:
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                switch (flipAngle)
                {
                    case 0:
                        currentDirection = 2;
                        break;
                    case 90:
                        currentDirection = 1;
                        break;
                    case 180:
                        currentDirection = 0;
                        break;
                    case 270:
                        currentDirection = 3;
                        break;
                    default:
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                switch (flipAngle)
                {
                    case 0:
                        currentDirection = 3;
                        break;
                    case 90:
                        currentDirection = 2;
                        break;
                    case 180:
                        currentDirection = 1;
                        break;
                    case 270:
                        currentDirection = 0;
                        break;
                    default:
                        break;
                }
            }
            // A flip angle other than 0, 90, 180 or 270, or a key that is not an arrow, leaves -1
            // and returns without marking the event handled.
            switch (currentDirection)
            {
                case 0://left
                    left = -1;
                    break;
                case 1://top
                    top = -1;
                    break;
                case 2://right
                    left = 1;
                    break;
                case 3://down  
                    top = 1;
                    break;
                default:
                    //no key pressed
                    return;
            }

            // A mirrored axis reverses the step. Continuing the example, a FlipY of -1 turns the
            // upward step of -1 into +1.
            if (flipX == -1)
            {
                left = -left;
            }
            if (flipY == -1)
            {
                top = -top;
            }
            // Setting this flag is what lets m_Canvas_KeyUp start the mask update once the arrow
            // is released.
            m_IskeyboradMove = true;
            if (m_currentSeletedUIelement is Thumb)
            {
                // Alt makes a thumb step 4 pixels instead of 1. The check after it forces the two
                // Bezier control-point thumbs back to 1.
                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    direction = 4;
                }
                if (m_currentSeletedUIelement == m_BezierPoint1.Thumb || m_currentSeletedUIelement == m_BezierPoint2.Thumb)
                {
                    direction = 1;
                }
                var thumb = m_currentSeletedUIelement as Thumb;
                if (thumb != null)
                {
                    // A synthetic drag-delta event is raised on the thumb so its existing drag
                    // handler does the move, just as if it had been dragged with the mouse.
                    DragDeltaEventArgs e1 = new DragDeltaEventArgs(left * direction, top * direction);
                    thumb.RaiseEvent(e1);
                }
                else
                {
                    LogUtils.Error("thumb is null");
                }
            }
            else
            {
                // Non-thumb elements always move by 1 pixel, since the Alt multiplier applies only
                // to thumbs.
                MoveElement(m_currentSeletedUIelement, left * direction, top * direction);
            }
            e.Handled = true;
        }
        /// <summary>
        /// Updates the mask only after a keyboard move and only for arrow keys, so releasing a
        /// modifier or zoom key does nothing.
        /// </summary>
        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (m_IskeyboradMove)
            {
                if (e.KeyStates == Keyboard.GetKeyStates(Key.Left) || e.KeyStates == Keyboard.GetKeyStates(Key.Right) || e.KeyStates == Keyboard.GetKeyStates(Key.Up) || e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                {
                    // UpdateMask runs on a thread-pool task that is not awaited, while
                    // UpdateSeletecdMask runs right away on the UI thread, so the two may finish
                    // in either order.
                    var updateTask = new Task(UpdateMask);
                    updateTask.Start();
                    UpdateSeletecdMask("");
                }
            }
        }
        //******************
        //Zooom Event
        //******************
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            double currentScale = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "Scale");
            // Scale is lowered by 0.01 and kept within 0.1 to 1.0. For example, 0.105 becomes
            // 0.095 and is clamped back up to 0.1.
            Utilities.Utilities.SetFieldValueByName(m_ViewModel, "Scale", Math.Max(0.1, Math.Min(1.0, currentScale - 0.01)));
        }

        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            double currentScale = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "Scale");
            // Scale is raised by 0.01 with the same limits, so at 1.0 further presses leave it at
            // 1.0.
            Utilities.Utilities.SetFieldValueByName(m_ViewModel, "Scale", Math.Max(0.1, Math.Min(1.0, currentScale + 0.01)));
        }
    }
}
