/*
 * Manages the gradation (blend) overlay and solid fills of mask shapes, keyboard nudging and
 * scrolling on the adjustment canvas, zoom steps, and keeping drawn shapes and handles inside the
 * visible grid. GradationBlend looks a shape up by its tag in m_uiDictionary and either gives it a
 * solid fill or hands it to PolygonBlend or EllipseBlend. Those helpers center m_BlendBorder and
 * m_BlendPoint inside the shape's bounds, scaled by the gradation, and can rebuild the shape's
 * fill through OpencvUtilController into a 32-bit bitmap that is converted to a WPF image. Arrow
 * keys pass through FlipAngle and FlipX/FlipY before moving the selected element.
 * m_IskeyboradMove, set by KeyDown, tells KeyUp to start a mask update. ResetScale divides stroke
 * and handle sizes by Scale so they look the same at any zoom.
 */
using IIAController.Controller;
using GarvoLio;
using IIAService;
using log4net;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Newtonsoft.Json;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using SharpCompress.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Wpf.Ui.Controls;
using Key = System.Windows.Input.Key;
using Point = System.Windows.Point;
using Projector3DSimMaskingAdjustPanelViewModel = LorviZa.ViewModels.Pages.Object.Device.Projector3DSimMaskingAdjustPanelViewModel;
using System.Drawing.Imaging;
using System.Drawing;
using Image = System.Windows.Controls.Image;
using Brushes = System.Windows.Media.Brushes;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Returns an inverted grayscale copy of the image. Each pixel value v becomes 255 - v, so
        /// 0 becomes 255 and 200 becomes 55. The result is rebuilt at 96 DPI.
        /// </summary>
        private BitmapSource InvertIMG(BitmapSource bitmapImage)
        {
            // A 1 bit per pixel source is kept as it is. Any other format is converted to 8-bit
            // gray, so each pixel in the buffer below is one byte.
            bitmapImage = bitmapImage.Format.BitsPerPixel == 1 ? bitmapImage : new FormatConvertedBitmap(bitmapImage, PixelFormats.Gray8, null, 0);
            // The row width in bits is rounded up to a multiple of 32, and that number is used as
            // the byte stride. For example, 10 pixels at 8 bpp give (80 + 31) / 32 * 32 = 96. The
            // buffer holds PixelHeight rows of that stride.
            int stride = (bitmapImage.PixelWidth * bitmapImage.Format.BitsPerPixel + 31) / 32 * 32;
            byte[] data = new byte[bitmapImage.PixelHeight * stride];
            bitmapImage.CopyPixels(data, stride, 0);

            for (var i = 0;i< bitmapImage.PixelHeight; i++)
            {
                for(var j = 0; j < bitmapImage.PixelWidth; j++)
                {
                    // Byte offset of column j in row i. Only the first PixelWidth bytes of each
                    // row are visited, so padding bytes stay as copied.
                    var idx = i * stride + j;
                    data[idx] = (byte)(255 - data[idx]);
                }
            }

            // The output pixel format follows the bit depth chosen above, either BlackWhite or
            // Gray8, and uses the same stride as the buffer.
            if (bitmapImage.Format.BitsPerPixel == 1)
            {
                return BitmapSource.Create(bitmapImage.PixelWidth, bitmapImage.PixelHeight, 96, 96, PixelFormats.BlackWhite, null, data, stride);
            }
            return BitmapSource.Create(bitmapImage.PixelWidth, bitmapImage.PixelHeight, 96, 96, PixelFormats.Gray8, null, data, stride);
        }

        /// <summary>
        /// フレーム補間機能
        /// 補間イメージを作る
        /// </summary>
        /// <param name="guid">イメージTag</param>
        /// <param name="isGradation">イメージのフレーム補間チェック</param>
        /// <param name="gradation">イメージのフレーム補間数値</param>
        /// <param name="isInvert"></param>
        /// <param name="isUpdateImage"></param>
        public void GradationBlend(string guid, bool isGradation, double gradation, bool isInvert,bool isUpdateImage = false )
        {
            // With gradation off, the blend border and point are hidden and the shape gets a solid
            // fill: white when inverted, black otherwise. A guid missing from m_uiDictionary, or
            // an element that is not a Shape, changes only the overlay visibility.
            if (!isGradation)
            {
                //フレーム補間チェックが外す、
                //補間点を非表示する
                m_BlendBorder.Visibility = Visibility.Hidden;
                //補間イメージを透明状態に変更する
                m_BlendPoint.IsVisibility = false;
                if (m_uiDictionary.ContainsKey(guid))
                {
                    UIElement element = m_uiDictionary[guid];
                    if (element is Shape shape)
                    {
                        Shape element1 = element as Shape;
                        if (element1 != null)
                        {
                            if (isInvert)
                            {
                                element1.Fill = Brushes.White;
                            }
                            else
                            {
                                element1.Fill = Brushes.Black;
                            }
                        }
                        else
                        {
                            // The exception is thrown only to be caught and logged with the
                            // location from DebugInfo. Control then leaves the method normally.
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
                // With gradation on, an inverted shape gets solid white and the blend helpers are
                // not called. A non-inverted polygon or ellipse goes to its blend helper. Other
                // Shape types are left unchanged, and the overlay visibility is not touched in
                // this branch.
                if (m_uiDictionary.ContainsKey(guid))
                {
                    UIElement element = m_uiDictionary[guid];
                    if (element is Shape shape)
                    {
                        if (isInvert)
                        {
                            Shape element1 = element as Shape;
                            if (element1 != null)
                            {
                                element1.Fill = Brushes.White;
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
                                    // After logging, the method stops so no blend helper runs.
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // The CubicBezierPolygon check comes first and uses that type's own
                            // bounds. Ellipses use their Width and Height directly.
                            if (element is CubicBezierPolygon polygon)
                            {
                                //枠画像サイズ・配置を調整する
                                PolygonBlend(polygon, gradation,isUpdateImage);
                            }
                            else if (element is Ellipse ellipse)
                            {
                                //枠画像サイズ・配置を調整する
                                EllipseBlend(ellipse, gradation, isUpdateImage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stamps the history entry at the current MaskSaveInIndex with the save time, then points
        /// MaskSaveInIndex at index - 1. The index argument is therefore 1-based: passing 3 selects
        /// entry 2. The reset below runs whether or not the object was found.
        /// </summary>
        public void SetProjectorGeoSaveIn(int index)
        {
            if (MasterDataManager.Default.GetObject(_objectId) is ProjectorObject projectorObject)
            {
                // Despite the variable name, this converts to the machine's local time zone, which
                // gives the same value as DateTime.Now.
                var chinaStandardTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.Local);
                // The timestamp goes on the entry selected before the index changes. In a custom
                // format, "/" is the current culture's date separator, so the text depends on
                // culture settings.
                projectorObject.AdjustInfo.MaskBmpHistoryList[projectorObject.AdjustInfo.MaskSaveInIndex].SavedTime = string.Format("{0:yyyy/MM/dd HH:mm:ss}", chinaStandardTime);
                projectorObject.AdjustInfo.MaskSaveInIndex = index - 1;
            }

            // ResetItem_Click is invoked directly with a placeholder sender and new event args.
            ResetItem_Click(new object(), new RoutedEventArgs());
        }

        /// <summary>
        /// 枠画像を調整する
        /// </summary>
        /// <param name="polygon"></param>
        private void PolygonBlend(CubicBezierPolygon polygon,double gradation, bool isUpdateImage = false)
        {
            (double maxWidth, double maxHeight, Point p, List<Point> figurePoints) tuple = polygon.GetboundRectWidthHeight();
            // GetboundRectWidthHeight gives the bounding width and height, the top-left point p of
            // the bounds relative to the polygon's canvas position, and the figure points. The max
            // sizes are stored in fields so the ratio can later be recovered as border width /
            // m_BlendMaxWidth.
            m_BlendMaxHeight = tuple.maxHeight;
            m_BlendMaxWidth = tuple.maxWidth;
            //枠画像の座標情報を取得
            var top = Canvas.GetTop(polygon);
            var left = Canvas.GetLeft(polygon);
            // The z-index is read so the overlay can be placed one layer above the shape.
            var zindex = Panel.GetZIndex(polygon);
            // Tagging the border with the shape's tag links the overlay to the shape it belongs
            // to.
            m_BlendBorder.Tag = polygon.Tag;
            //補間イメージのサイズを設定する
            m_BlendBorder.Width = m_BlendMaxWidth * gradation;
            // The overlay is the bounds scaled by gradation. For example, bounds of 200 x 100 at
            // gradation 0.5 give a 100 x 50 border.
            m_BlendBorder.Height = m_BlendMaxHeight * gradation;
            //補間点を表示する
            this.m_BlendPoint.IsVisibility = true;
            //補間イメージを表示状態に変更する
            this.m_BlendBorder.Visibility = Visibility.Visible;
            //補間イメージの情報を設定する
            //Tag、座標、z-indexの値
            m_BlendPoint.Key = polygon.Tag.ToString();
            //          X座標　＝　枠画像のX座標　+　(枠画像の幅　-　補間イメージのサイズ)　÷　2
            //          Y座標　＝　枠画像のY座標　+　(枠画像の高　-　補間イメージのサイズ)　÷　2
            m_BlendPoint.X = left + tuple.p.X + (m_BlendMaxWidth - m_BlendBorder.Width) / 2;
            // Centers the overlay in the bounds, counting the bounds' offset p. With left 10, p.X
            // 5, width 200 and border 100, X = 10 + 5 + (200 - 100) / 2 = 65.
            m_BlendPoint.Y = top + tuple.p.Y + (m_BlendMaxHeight - m_BlendBorder.Height) / 2;
            m_BlendPoint.Zindex = zindex + 1;
            // Move runs only after X, Y and Zindex are all assigned.
            m_BlendPoint.Move();
            // The border's canvas position and layer are set to match the blend point.
            Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
            Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            Panel.SetZIndex(m_BlendBorder, zindex + 1);

            // フレーム補間
            int width = (int)tuple.maxWidth;
            // Pixel sizes are truncated, so 200.7 becomes 200. A size of 0 makes the Bitmap
            // constructor throw, which the catch below turns into a silent return.
            int height = (int)tuple.maxHeight;
            //枠のサイズが0以上場合
            if (gradation > 0 && gradation <= 1)
            {
                // The polygon branch accepts gradation up to and including 1, while the ellipse
                // branch excludes 1. Without isUpdateImage, only the overlay is moved and the fill
                // keeps its previous brush.
                if(isUpdateImage)
                {
                    // フレーム補間
                    Bitmap bitmap = null;
                    try
                    {
                        // 32-bit ARGB gives 4 bytes per pixel, including an alpha channel, for the
                        // native code to write into.
                        bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                        // LockBits exposes the pixel memory through Scan0 for the unmanaged call.
                        // The stride the lock reports is used rather than a computed one.
                        BitmapData bmpData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                        int stride = bmpData.Stride;
                        OpencvUtilController opencvUtilController = new OpencvUtilController();
                        // The ratio passed equals the gradation applied above: a 100-wide border
                        // over 200 gives 0.5. The figure points are given in the same bounding-box
                        // space as width and height.
                        opencvUtilController.PolygonMaskBlend(bmpData.Scan0, width, height, stride, tuple.figurePoints, this.m_BlendBorder.Width / this.m_BlendMaxWidth);
                        // Unlocking must happen before the conversion, because that step saves the
                        // bitmap.
                        bitmap.UnlockBits(bmpData);
                        // Converting through an encoded stream produces an image that no longer
                        // depends on the GDI+ bitmap, so that bitmap can be disposed in the
                        // finally block.
                        polygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bitmap));
                    }
                    catch
                    {
                        // Any failure leaves the shape's previous fill in place. The finally block
                        // still runs.
                        return;
                    }
                    finally
                    {
                        // The GDI+ bitmap holds unmanaged memory, so it is disposed on every path
                        // once created.
                        if (bitmap is not null)
                        {
                            bitmap.Dispose();
                            bitmap = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 円画像を調整する
        /// </summary>
        /// <param name="ellipse"></param>
        private void EllipseBlend(Ellipse ellipse,double gradation, bool isUpdateImage = false)
        {
            // Ellipse bounds start at its canvas position, so unlike the polygon case there is no
            // offset point to add.
            m_BlendMaxHeight = ellipse.Height;
            m_BlendMaxWidth = ellipse.Width;
            //枠画像の座標情報を取得
            var top = Canvas.GetTop(ellipse);
            var left = Canvas.GetLeft(ellipse);
            var zindex = Panel.GetZIndex(ellipse);
            m_BlendBorder.Tag = ellipse.Tag;
            //補間イメージのサイズを設定する
            m_BlendBorder.Width = m_BlendMaxWidth * gradation;
            m_BlendBorder.Height = m_BlendMaxHeight * gradation;
            // Tag must be non-null here, because ToString is called on it.
            m_BlendPoint.Key = ellipse.Tag.ToString();
            //          X座標　＝　枠画像のX座標　+　(枠画像の幅　-　補間イメージのサイズ)　÷　2
            //          Y座標　＝　枠画像のY座標　+　(枠画像の高　-　補間イメージのサイズ)　÷　2
            m_BlendPoint.X = left + (m_BlendMaxWidth - m_BlendBorder.Width) / 2;
            // Same centering as for polygons. With top 40, height 100 and border height 60, Y = 40
            // + (100 - 60) / 2 = 60.
            m_BlendPoint.Y = top + (m_BlendMaxHeight - m_BlendBorder.Height) / 2;
            m_BlendPoint.Zindex = zindex + 1;
            m_BlendPoint.Move();
            //補間点を表示する
            this.m_BlendPoint.IsVisibility = true;
            //補間イメージを表示状態に変更する
            this.m_BlendBorder.Visibility = Visibility.Visible;
            //補間イメージのサイズを設定する
            Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
            Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            Panel.SetZIndex(m_BlendBorder, zindex + 1);

            // イメージサイズを取得
            int width = (int)ellipse.Width;
            int height = (int)ellipse.Height;

            // Only a gradation strictly between 0 and 1 can rebuild the image. A gradation of 0, 1
            // or beyond gives a solid black fill, whether or not isUpdateImage is set.
            if (gradation > 0 && gradation < 1)
            {
                if(isUpdateImage)
                {
                    // フレーム補間
                    Bitmap bitmap = null;
                    try
                    {
                        bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);

                        BitmapData bmpData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                        int stride = bmpData.Stride;
                        
                        // C++ ライブラリを呼び出し
                        OpencvUtilController opencvUtilController = new OpencvUtilController();
                        // The native call gets only the buffer, size, stride and ratio, with no
                        // outline points, unlike the polygon call.
                        opencvUtilController.EllipseMaskBlend(bmpData.Scan0, width, height, stride, this.m_BlendBorder.Width / this.m_BlendMaxWidth);
                        bitmap.UnlockBits(bmpData);
                        ellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bitmap));
                    }
                    catch
                    {
                        return;
                    }
                    finally
                    {
                        if(bitmap is not null)
                        {
                            bitmap.Dispose();
                            bitmap = null;
                        }
                    }
                }
                
            }
            else
            {
                // This also overwrites any generated gradient fill left from an earlier call.
                ellipse.Fill = Brushes.Black;
            }
        }

        /// <summary>
        /// Bitmapからbitmapsourceに変更する
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        private BitmapSource ConvertBitmapToBitmapSource(Bitmap bitmap)
        {
            // The stream is not disposed here. It is handed to the decoder below.
            MemoryStream msmat = new MemoryStream();
            // PNG encoding keeps the alpha channel unscaled here. The stream is rewound so the
            // decoder reads from the start.
            bitmap.Save(msmat, System.Drawing.Imaging.ImageFormat.Png);
            msmat.Position = 0;
            var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = msmat;
            // OnLoad makes EndInit read and decode the whole stream at once, so the returned image
            // holds its own pixels afterward.
            bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// 补间点是否超出显示区
        /// </summary>
        /// <param name="anchorPoint"></param>
        /// <returns></returns>
        private int CheckIsOutSide(AnchorPoint anchorPoint)
        {
            // The grid container is centered in the canvas, so each axis is visible from (canvas -
            // grid) / 2 to (canvas + grid) / 2. With canvas width 1000 and grid 600, X is clamped
            // to 200..800. The result counts how many sides needed correcting, and 0 means the
            // point was already inside.
            int result = 0;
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
            // canvas - (canvas - grid) / 2 equals (grid + canvas) / 2, so the comparison and the
            // assigned limit are the same edge.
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
            return result;
        }

        /// <summary>
        /// 判断是否图形超出了显示区域，如果超出则复位为最邻近位置
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="dstleft"></param>
        /// <param name="dsttop"></param>
        private void CheckIsOutSide(FrameworkElement frameworkElement, ref double dstleft, ref double dsttop)
        {
            // Ellipses and images are clamped by their top-left corner and size. With canvas 1000,
            // grid 600, width 100 and dstleft 750, the right edge 850 exceeds 800, so dstleft
            // becomes 700. Elements of any other type are not changed.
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
                CubicBezierPolygon cubicBezierPolygon = frameworkElement as CubicBezierPolygon;
                if (cubicBezierPolygon != null)
                {
                    (double width, double height, Point, List<Point>) tuple = cubicBezierPolygon.GetboundRectWidthHeight();
                    // Polygons are clamped by their bounding box, which sits at dst plus the
                    // offset p. Each corrected box position is turned back into a dst value by
                    // subtracting p.
                    double curx = dstleft + tuple.Item3.X;
                    double cury = dsttop + tuple.Item3.Y;
                    if (curx < (_canvas.Width - gridContainer.Width) / 2)
                    {
                        curx = (_canvas.Width - gridContainer.Width) / 2;
                        dstleft = curx - tuple.Item3.X;
                    }
                    if (cury < (_canvas.Height - gridContainer.Height) / 2)
                    {
                        cury = (_canvas.Height - gridContainer.Height) / 2;
                        dsttop = cury - tuple.Item3.Y;
                    }
                    // Bottom and right limits keep a 1-unit margin. With canvas height 1000, grid
                    // 600 and box height 100, cury is capped at 800 - 100 - 1 = 699.
                    if (cury + tuple.height > _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 - 1)
                    {
                        cury = (gridContainer.Height + _canvas.Height) / 2 - tuple.height - 1;
                        dsttop = cury - tuple.Item3.Y;
                    }
                    if (curx + tuple.width > _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 - 1)
                    {
                        curx = (gridContainer.Width + _canvas.Width) / 2 - tuple.width - 1;
                        dstleft = curx - tuple.Item3.X;
                    }
                    return;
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
        #region キーボードイベント
        /// <summary>
        /// 键盘按下事件
        /// 用于上下左右改变视口
        /// 用于微调图形空间位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Canvas_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Shift with an arrow key scrolls the ScrollViewer by one line instead of nudging a
            // shape.
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                if (e.Key == Key.Left)
                {
                    //アイテム上でキーを押すと不要コマンドが起動するので動かしていないときはコマンドの発行をやめる
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineLeft();
                    // Cleared so that KeyUp does not start a mask update after a scroll.
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Right)
                {
                    //アイテム上でキーを押すと不要コマンドが起動するので動かしていないときはコマンドの発行をやめる
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineRight();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Up)//キーが上なら
                {
                    //アイテム上でキーを押すと不要コマンドが起動するので動かしていないときはコマンドの発行をやめる
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineUp();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Down)//キーが下なら
                {
                    //アイテム上でキーを押すと不要コマンドが起動するので動かしていないときはコマンドの発行をやめる
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineDown();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
            }
            // Keys are matched by comparing the event's KeyStates with the current state of each
            // candidate key. Plus calls gridZoomOut_Click, which raises Scale by 0.01. Minus calls
            // gridZoomIn_Click, which lowers it.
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

            // With nothing selected, plain arrow keys are left unhandled.
            if (m_currentSeletedUIelement == null)
            {
                return;
            }
            // offset is the step multiplier, and offsetx and offsety give the sign per axis.
            double offset = 1;
            double offsetx = 0;
            double offsety = 0;
            // direction codes, as applied by the switch below, are 0 = -x, 1 = -y, 2 = +x and 3 =
            // +y in canvas space. The FlipAngle tables rotate the key into that space. At 90, for
            // example, Left maps to 3, which is +y. Any other angle, or a key not listed, leaves
            // -1, and the default case returns without handling the key.
            int direction = -1;
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        direction = 0;
                        break;
                    case 90:
                        direction = 3;
                        break;
                    case 180:
                        direction = 2;
                        break;
                    case 270:
                        direction = 1;
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        direction = 1;
                        break;
                    case 90:
                        direction = 0;
                        break;
                    case 180:
                        direction = 3;
                        break;
                    case 270:
                        direction = 2;
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        direction = 2;
                        break;
                    case 90:
                        direction = 1;
                        break;
                    case 180:
                        direction = 0;
                        break;
                    case 270:
                        direction = 3;
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        direction = 3;
                        break;
                    case 90:
                        direction = 2;
                        break;
                    case 180:
                        direction = 1;
                        break;
                    case 270:
                        direction = 0;
                        break;
                }
            }
            //図形の移動
            switch (direction)
            {
                case 0:
                    offsetx = -1;
                    break;
                case 1:
                    offsety = -1;
                    break;
                case 2:
                    offsetx = 1;
                    break;
                case 3:
                    offsety = 1;
                    break;
                default:
                    return;
            }
            // A mirrored axis reverses the sign, so the shape moves the way it looks on the
            // flipped view.
            if (m_ViewModel.FlipX == -1)
            {
                offsetx = -offsetx;
            }
            if (m_ViewModel.FlipY == -1)
            {
                offsety = -offsety;
            }
            // Set before the move so that the matching KeyUp triggers the mask update.
            m_IskeyboradMove = true;
            if (m_currentSeletedUIelement is Thumb thumb)
            {
                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    //altキーで４倍量移動する
                    offset = 4;
                }
                if (m_currentSeletedUIelement == m_BezierPoint1.Thumb || m_currentSeletedUIelement == m_BezierPoint2.Thumb)
                {
                    offset = 1;//ベジエの端点は一ドットずつ移動する
                }
                Thumb thumb1 = m_currentSeletedUIelement as Thumb;
                if (thumb1 != null)
                {
                    // The nudge is raised as a synthetic DragDelta, so the thumb's drag handlers
                    // run as for a mouse drag. With Alt+Right at angle 0 and no flip, the change
                    // is (4, 0).
                    DragDeltaEventArgs dragarg = new DragDeltaEventArgs(offsetx * offset, offsety * offset);
                    thumb1.RaiseEvent(dragarg);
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
                // Non-thumb elements move through MoveElement. offset is still 1 here, so Alt does
                // not scale them.
                MoveElement(m_currentSeletedUIelement, offsetx * offset, offsety * offset);
            }
            e.Handled = true;
        }

        /// <summary>
        /// 画像を更新する
        /// 非同期で処理しないとたまに更新されない
        /// </summary>
        private void m_Canvas_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only an arrow release after a keyboard nudge updates masks. Scrolling and zoom clear
            // the flag first.
            if (m_IskeyboradMove)
            {
                if (e.KeyStates == Keyboard.GetKeyStates(Key.Left) || e.KeyStates == Keyboard.GetKeyStates(Key.Right) || e.KeyStates == Keyboard.GetKeyStates(Key.Up) || e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                {
                    // UpdateMask runs on a thread-pool task that is not awaited.
                    // UpdateSeletecdMask then runs at once on the calling thread, with an empty
                    // string.
                    Task task = new Task(UpdateMask);
                    task.Start();
                    UpdateSeletecdMask(string.Empty);
                }
            }
        }

        #endregion
        #region ToolBar画面表示方向操作
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Each step changes Scale by 0.01, clamped to 0.1..1. At 0.1, minus keeps 0.1. At
            // 0.995, plus gives 1.
            m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale - 0.01));
        }
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale + 0.01));
        }
        #endregion

        /// <summary>
        /// Keeps handles, lines and borders the same size on screen after Scale changes: each
        /// thumb is reset, and each stroke is the base thickness divided by Scale.
        /// </summary>
        public void ResetScale()
        {
            // Only direct children of m_Canvas are visited, and types other than Thumb and Line
            // are skipped.
            foreach (var item in m_Canvas.Children)
            {
                if (item is Thumb thumb)
                {
                    ResetThumb(thumb);
                }
                else if (item is Line line)
                {
                    line.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                }
            }
            // The Bezier border uses a base thickness of 5 and the grid border a base of 2. At
            // Scale 0.5 these become 10 and 4.
            m_currentBezierBorder.StrokeThickness = 5 / m_ViewModel.Scale;
            m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            m_BlendBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            gridContainerBorder.BorderThickness = new Thickness(2 / m_ViewModel.Scale);
            if (m_currentBorder.StrokeDashArray != null)
                m_currentBorder.StrokeDashArray = new DoubleCollection { 2 / m_ViewModel.Scale };
        }

        /// <summary>
        /// Thumbs are sized 10 / Scale so they look 10 units wide after the canvas is scaled, and
        /// the translation shifts them by half the size change so they stay centered. At Scale 0.5
        /// the size is 20 and the shift is (10 - 20) / 2 = -5.
        /// </summary>
        private void ResetThumb(Thumb thumb)
        {
            TranslateTransform translateTransform = new TranslateTransform();
            // The Style is compared by reference with the resource lookup. A diamond thumb shifts
            // only on X, by the square's diagonal factor √2: -5 × 1.414 ≈ -7.07 at Scale 0.5.
            if (thumb.Style == thumb.FindResource("ThumbDiamondStyle") as Style)
            {
                translateTransform.X = ((Math.Sqrt(2) * (10 - 10 / m_ViewModel.Scale)) / 2);
            }
            else
            {
                translateTransform.X = ((10 - 10 / m_ViewModel.Scale) / 2);
                translateTransform.Y = ((10 - 10 / m_ViewModel.Scale) / 2);
            }
            ScaleTransform scaleTransform = new ScaleTransform();
            // The border thickness is also divided by Scale, so the outline stays 1 unit on
            // screen.
            thumb.BorderThickness = new Thickness(1 / m_ViewModel.Scale);
            thumb.RenderTransform = translateTransform;
            thumb.Height = 10 / m_ViewModel.Scale;
            thumb.Width = 10 / m_ViewModel.Scale;
        }
    }
}
