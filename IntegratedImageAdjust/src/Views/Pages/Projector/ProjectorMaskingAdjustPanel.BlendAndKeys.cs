/*
 * Part of the projector masking page that handles blend previews, point and shape clamping,
 * keyboard nudging and zoom. GradationBlend looks up a shape by key and either gives it a plain
 * black or white fill or hands it to PolygonBlend or EllipseBlend. Those two share the
 * m_BlendBorder frame and the m_BlendPoint handle, size them from the gradation, and can build a
 * feathered fill through OpencvUtilController and ConvertBitmapToBitmapSource. The CheckIsOutSide
 * overloads keep anchors and shapes inside the gridContainer area, which is centred on the canvas.
 * m_Canvas_KeyDown turns arrow keys into screen moves using the rotation and flips, and sets
 * m_IskeyboradMove so that m_Canvas_KeyUp sends the mask update once the key is released.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using IIAController.Controller;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.ViewModels.Messager;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Drawing.Color;
using Line = System.Windows.Shapes.Line;
using LorviZa.ViewModels.Projector;
using Wpf.Ui.Controls;
using Canvas = System.Windows.Controls.Canvas;
using Image = System.Windows.Controls.Image;
using MouseButtons = System.Windows.Forms.MouseButtons;
using LorviZa.Utilities;
using System.Windows.Media.Imaging;
using LorviZa.Model;
using Rect = System.Windows.Rect;
using FontFamily = System.Windows.Media.FontFamily;
using Size = System.Windows.Size;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels;
using System.Windows.Threading;
using System.IO;
using Point = System.Windows.Point;
using Microsoft.Extensions.DependencyInjection;
using MenuItem = System.Windows.Controls.MenuItem;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Projector
{
    public partial class ProjectorMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Gives a point thumb its own context menu with four items: add point, delete point,
        /// enable bezier and disable bezier. The headers come from the view model. The menu-opened
        /// and right-button handlers are attached here, so they are wired up only for thumbs that
        /// pass through this method.
        /// </summary>
        private void AddContentMenu(Thumb m_thumb)
        {
            m_thumb.ContextMenu = new()
            {
            };

            //For Show operation and update unremove this
            m_thumb.ContextMenu.Opened += ContextMenu_Opened;

            // The right-button handler is attached to the thumb itself, not to the menu, so it
            // runs on the press, before the context menu opens.
            m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;

            MenuItem menuItem0 = new()
            {
                Header = m_ViewModel.MenuItem_AddPoint
            };
            menuItem0.Click += Thumb_Add_Click;

            _ = m_thumb.ContextMenu.Items.Add(menuItem0);

            MenuItem menuItem = new()
            {
                Header = m_ViewModel.MenuItem_DeletePoint,
            };
            menuItem.Click += Thumb_Remove_Click;

            _ = m_thumb.ContextMenu.Items.Add(menuItem);

            MenuItem m_EnableBezierMenuItem = new()
            {
                Header = m_ViewModel.MenuItem_Enable,
            };

            m_EnableBezierMenuItem.Click += Thumb_EnbaleBezier_Click;
            _ = m_thumb.ContextMenu.Items.Add(m_EnableBezierMenuItem);

            // The disable item starts greyed out, so a thumb that has just been created offers
            // only the enable choice until something changes IsEnabled.
            MenuItem m_DisableBezierMenuItem = new()
            {
                Header = m_ViewModel.MenuItem_Disable,
                IsEnabled = false,
            };

            m_DisableBezierMenuItem.Click += Thumb_DisableBezier_Click;
            _ = m_thumb.ContextMenu.Items.Add(m_DisableBezierMenuItem);
        }

        /// <summary>
        /// Shows or hides the two bezier control handles and their two guide lines together, so the
        /// handles and lines always match. Hidden keeps the lines in the visual tree rather than
        /// collapsing them.
        /// </summary>
        private void SetBezierLineVisibility(bool isVisible)
        {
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
                m_BezierLine1.Visibility = Visibility.Hidden;
                m_BezierLine2.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Invert image
        /// </summary>
        /// <param name="bitmapImage"></param>
        /// <returns></returns>
        private BitmapSource InvertIMG(BitmapSource bitmapImage)
        {
            // Any image that is not 1 bit per pixel is turned into 8-bit grey first, so the result
            // is always black and white or greyscale, and colour input loses its colour.
            BitmapSource bitmap1 = bitmapImage.Format.BitsPerPixel == 1 ? bitmapImage : new FormatConvertedBitmap(bitmapImage, PixelFormats.Gray8, null, 0);

            // Calculate stride of source
            int m_Stride = (bitmap1.PixelWidth * bitmap1.Format.BitsPerPixel + 31) / 32 * 32;

            // Create data array to hold source pixel data
            var m_PixelData = new byte[bitmap1.PixelHeight * m_Stride];

            // Copy source image pixels to the data array
            bitmap1.CopyPixels(m_PixelData, m_Stride, 0);

            // Iterate over the array
            // Refer: https://learn.microsoft.com/en-us/dotnet/api/system.windows.media.pixelformats
            for (int row = 0; row < bitmap1.PixelHeight; row++)
            {
                // The stride above is the row's bit count rounded up to a multiple of 32, and that
                // value is used as the byte stride for both CopyPixels and Create. For example, a
                // Gray8 row 100 pixels wide gives (800 + 31) / 32 * 32 = 800.
                for (int column = 0; column < bitmap1.PixelWidth; column++)
                {
                    // Each column is read as one byte at the column offset within its row. For
                    // Gray8 that byte is exactly one pixel's grey level.
                    int index = (row * m_Stride) + column;

                    // Subtracting from 255 mirrors the grey level: 0 becomes 255, 200 becomes 55
                    // and 255 becomes 0.
                    m_PixelData[index] = (byte)(255 - m_PixelData[index]);
                }
            }

            // Check that if image is black and white
            if (bitmap1.Format.BitsPerPixel == 1)
            {
                // Copy the data array to a target bitmap
                return BitmapSource.Create(bitmap1.PixelWidth, bitmap1.PixelHeight, 96, 96, PixelFormats.BlackWhite, null, m_PixelData, m_Stride);
            }
            else
            {
                // Copy the data array to a target bitmap
                return BitmapSource.Create(bitmap1.PixelWidth, bitmap1.PixelHeight, 96, 96, PixelFormats.Gray8, null, m_PixelData, m_Stride);
            }
        }

        /// <summary>
        ///<br>modified gradation for blend image</br>
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="isGradation"></param>
        /// <param name="gradation"></param>
        /// <param name="isInvert"></param>
        /// <param name="isUpdateImage"></param>
        public void GradationBlend(string guid, bool isGradation, double gradation, bool isInvert, bool isUpdateImage = false)
        {
            // With gradation off, the shared blend frame and handle are hidden and the shape gets
            // a solid fill: white when inverted, black otherwise. An unknown key, or an element
            // that is not a Shape, leaves the shape untouched, but the frame and handle are still
            // hidden.
            if (isGradation == false)
            {
                this.m_BlendBorder.Visibility = Visibility.Hidden;
                this.m_BlendPoint.IsVisibility = false;

                if (this.m_uiDictionary.ContainsKey(guid))
                {
                    UIElement uieElement = this.m_uiDictionary[guid];
                    if (uieElement is Shape)
                    {
                        if (isInvert)
                        {
                            if (uieElement is Shape triangle)
                            {
                                triangle.Fill = Brushes.White;
                            }
                            else
                            {
                                try
                                {
                                    LorviZa.Utilities.DebugInfo.GetLocation();
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                                }
                                catch (InvalidOperationException er)
                                {
                                    LogUtils.Error(er);
                                }

                            }
                        }
                        else
                        {
                            if (uieElement is Shape triangle)
                            {
                                triangle.Fill = Brushes.Black;
                            }
                            else
                            {
                                try
                                {
                                    LorviZa.Utilities.DebugInfo.GetLocation();
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                                }
                                catch (InvalidOperationException er)
                                {
                                    LogUtils.Error(er);
                                }
                            }
                        }


                    }
                }
            }
            else
            {
                // With gradation on, an inverted shape only gets a white fill, and the blend frame
                // and handle keep their current visibility. A non-inverted shape goes to the blend
                // routine for its type.
                if (this.m_uiDictionary.ContainsKey(guid))
                {
                    //get uielement from guid
                    UIElement uieElement = this.m_uiDictionary[guid];

                    if (uieElement is Shape)
                    {
                        //invert image
                        if (isInvert)
                        {
                            if (uieElement is Shape triangle)
                            {
                                triangle.Fill = Brushes.White;
                            }
                            else
                            {
                                try
                                {
                                    LorviZa.Utilities.DebugInfo.GetLocation();
                                    throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                                }
                                catch (InvalidOperationException er)
                                {
                                    LogUtils.Error(er);
                                }
                            }
                        }
                        else
                        {
                            // Only bezier polygons and ellipses get a blend. Any other Shape
                            // subtype falls through with its fill unchanged.
                            if (uieElement is CubicBezierPolygon _)
                            {
                                this.PolygonBlend((uieElement as CubicBezierPolygon)!, gradation, isUpdateImage);
                            }
                            else if (uieElement is Ellipse _)
                            {
                                this.EllipseBlend((uieElement as Ellipse)!, gradation, isUpdateImage);
                            }

                        }
                    }

                }
            }
        }


        /// <summary>
        /// Stamps the current local time on the saved mask history entry chosen by
        /// AdjustInfo.MaskSaveInIndex, then reloads the page from that entry. The index argument is
        /// used only as a guard: -1, or an object id that does not resolve to a ProjectorObject,
        /// makes the whole call do nothing.
        /// </summary>
        public void SetProjectorGeoSaveIn(int index)
        {
            ProjectorObject prjectorObject = MasterDataManager.Default.GetObject(_objectId) as ProjectorObject;
            if (prjectorObject != null && index != -1)
            {
                //get local time
                DateTime m_TimeJP = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.Local);

                // The time is written as text in year/month/day hour:minute:second form, using the
                // machine's local time zone.
                prjectorObject.AdjustInfo.MaskBmpHistoryList[prjectorObject.AdjustInfo.MaskSaveInIndex].SavedTime = $"{m_TimeJP:yyyy/MM/dd HH:mm:ss}";

                // The first adjust data item of the entry is taken as the mask settings. The
                // direct cast throws if that item is not a MaskAdjustData.
                this._maskAdjustData = (MaskAdjustData)prjectorObject.AdjustInfo.MaskBmpHistoryList[prjectorObject.AdjustInfo.MaskSaveInIndex].AdjustDataList[0];
                // The saved flip values are put into the view model before the reset and reload
                // calls that follow.
                m_ViewModel.FlipX = _maskAdjustData.MaskSetting.FlipX;
                m_ViewModel.FlipY = _maskAdjustData.MaskSetting.FlipY;
                //reset and reload
                ResetMask();
                ReloadLineMask();
                //reload mask
                string m_objectSpace = ProjectManager.GetInstance().GetObjectSpace(prjectorObject);
                // The object's project space is passed to ReloadOtherMasks.
                ReloadOtherMasks(m_objectSpace);

                //UpdateMarker
                WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.MaskUpdateMarker);

                // After the marker message, the scale is reset and m_isSendMarker is raised.
                // m_Canvas_KeyUp raises the same flag after a keyboard move.
                ResetScale();
                m_isSendMarker = true;
            }
        }

        /// <summary>
        /// Sizes and places the shared blend frame inside a polygon's bounding box. When
        /// isUpdateImage is set, it also builds a feathered fill image for the polygon. The guard
        /// checks m_currentpolygon, not the polygon passed in, so a null current polygon stops the
        /// call even when a valid polygon is given.
        /// </summary>
        private void PolygonBlend(CubicBezierPolygon polygon, double gradation, bool isUpdateImage = false)
        {

            if (m_currentpolygon == null)
            {
                try
                {
                    LorviZa.Utilities.DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
                catch (InvalidOperationException er)
                {
                    LogUtils.Error(er);
                }
                return; // if m_currentpolygon is invalid
            }

            (double, double, Point, List<Point>) boundRectWidthHeight = polygon.GetboundRectWidthHeight();
            // From its use here, the bounds tuple holds the width, the height, the top-left offset
            // of the bounding box from the polygon's canvas position, and the point list that is
            // passed to the native blend.
            this.m_BlendMaxHeight = boundRectWidthHeight.Item2;
            this.m_BlendMaxWidth = boundRectWidthHeight.Item1;

            var currentTop = Canvas.GetTop(polygon);
            var currentLeft = Canvas.GetLeft(polygon);
            int currentZindex = Panel.GetZIndex(polygon);

            this.m_BlendBorder.Tag = polygon.Tag;
            // The frame is the bounding box scaled by the gradation. A 200 by 100 box at gradation
            // 0.5 gives a 100 by 50 frame.
            this.m_BlendBorder.Width = this.m_BlendMaxWidth * gradation;
            this.m_BlendBorder.Height = this.m_BlendMaxHeight * gradation;

            this.m_BlendPoint.IsVisibility = true;

            this.m_BlendBorder.Visibility = Visibility.Visible;
            this.m_BlendPoint.Key = polygon.Tag.ToString();
            // This centres the frame inside the bounding box. With the polygon at (50, 40), an
            // offset of (10, 20) and the 200 by 100 box above, the frame goes to X = 50 + 10 + 50
            // = 110 and Y = 40 + 20 + 25 = 85.
            this.m_BlendPoint.X = currentLeft + boundRectWidthHeight.Item3.X + ((this.m_BlendMaxWidth - (double)this.m_BlendBorder.Width) / 2);
            this.m_BlendPoint.Y = currentTop + boundRectWidthHeight.Item3.Y + ((this.m_BlendMaxHeight - (double)this.m_BlendBorder.Height) / 2);
            // The handle and the frame use the polygon's Z index plus one, so they draw above the
            // polygon they belong to.
            this.m_BlendPoint.Zindex = currentZindex + 1;
            this.m_BlendPoint.Move();

            Canvas.SetLeft(this.m_BlendBorder, this.m_BlendPoint.X);
            Canvas.SetTop(this.m_BlendBorder, this.m_BlendPoint.Y);
            Panel.SetZIndex(this.m_BlendBorder, currentZindex + 1);
            Bitmap? bitmap = null;
            // The bitmap size is the bounding box truncated to whole pixels. A box smaller than
            // one pixel gives a zero size, so the Bitmap constructor throws and the catch below
            // leaves the fill unchanged.
            int width = (int)boundRectWidthHeight.Item1;
            int height = (int)boundRectWidthHeight.Item2;
            // The image is rebuilt only for a gradation in (0, 1] and only when the caller asks
            // for it. Otherwise only the frame and handle move, and the polygon keeps its current
            // fill.
            if (gradation > 0 && gradation <= 1)
            {
                if (isUpdateImage)
                {
                    try
                    {
                        bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        // The pixels are locked as 32-bit ARGB, so the native blend can write
                        // straight into the bitmap's memory through Scan0, using the stride that
                        // GDI+ reports.
                        var bitmapdata = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        int stride = bitmapdata.Stride;
                        OpencvUtilController opencvUtilController = new();
                        // The ratio passed in is the frame width divided by the box width, which
                        // is the gradation as applied to the frame.
                        opencvUtilController.PolygonMaskBlend(bitmapdata.Scan0, width, height, stride, boundRectWidthHeight.Item4, this.m_BlendBorder.Width / this.m_BlendMaxWidth);
                        // The bits are unlocked before conversion, so the PNG encoder reads the
                        // pixels that the native call wrote.
                        bitmap.UnlockBits(bitmapdata);
                        polygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bitmap));
                    }
                    catch
                    {
                        //if mask is out of range.
                    }
                    finally
                    {
                        // The GDI bitmap is disposed in every case. This is possible because
                        // ConvertBitmapToBitmapSource has already copied its pixels.
                        if (bitmap != null)
                        {
                            bitmap.Dispose();
                            bitmap = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like PolygonBlend but uses the ellipse's own Width and Height as the box with no
        /// offset, because an ellipse's canvas position is the corner of its box. The ellipse has
        /// no current-shape guard.
        /// </summary>
        private void EllipseBlend(Ellipse ellipse, double gradation, bool isUpdateImage = false)
        {
            this.m_BlendMaxHeight = ellipse.Height;
            this.m_BlendMaxWidth = ellipse.Width;
            double currentTop = Canvas.GetTop(ellipse);
            double currentLeft = Canvas.GetLeft(ellipse);
            int currentZindex = Panel.GetZIndex(ellipse);

            this.m_BlendBorder.Tag = ellipse.Tag;
            this.m_BlendBorder.Width = this.m_BlendMaxWidth * gradation;
            this.m_BlendBorder.Height = this.m_BlendMaxHeight * gradation;

            this.m_BlendPoint.Key = ellipse.Tag.ToString();
            // This centres the frame in the ellipse. An ellipse 80 wide at left 20, with gradation
            // 0.25, gives a frame 20 wide at X = 20 + 30 = 50.
            this.m_BlendPoint.X = currentLeft + ((this.m_BlendMaxWidth - (double)this.m_BlendBorder.Width) / 2);
            this.m_BlendPoint.Y = currentTop + ((this.m_BlendMaxHeight - (double)this.m_BlendBorder.Height) / 2);
            this.m_BlendPoint.Zindex = currentZindex + 1;
            this.m_BlendPoint.Move();
            this.m_BlendPoint.IsVisibility = true;
            this.m_BlendBorder.Visibility = Visibility.Visible;

            Canvas.SetLeft(this.m_BlendBorder, this.m_BlendPoint.X);
            Canvas.SetTop(this.m_BlendBorder, this.m_BlendPoint.Y);
            Panel.SetZIndex(this.m_BlendBorder, currentZindex + 1);

            // Unlike the polygon, the size comes from the element's Width and Height. An ellipse
            // without explicit sizes would give NaN here.
            int width = (int)ellipse.Width;
            int height = (int)ellipse.Height;

            // Here the range is open at 1, unlike the polygon's (0, 1]. A gradation of exactly 1,
            // or any value at or below 0, gives the ellipse a solid black fill instead of a
            // blended image.
            if (gradation > 0 && gradation < 1)
            {
                if (isUpdateImage)
                {
                    Bitmap? bitmap = null;
                    try
                    {
                        bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        var bitmapdata = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        int stride = bitmapdata.Stride;
                        OpencvUtilController opencvUtilController = new();
                        opencvUtilController.EllipseMaskBlend(bitmapdata.Scan0, width, height, stride, this.m_BlendBorder.Width / this.m_BlendMaxWidth);
                        bitmap.UnlockBits(bitmapdata);
                        ellipse.Fill = new ImageBrush(this.ConvertBitmapToBitmapSource(bitmap));
                    }
                    catch
                    {
                        //if mask is out of range.
                    }
                    finally
                    {
                        if (bitmap != null)
                        {
                            bitmap.Dispose();
                            bitmap = null;
                        }
                    }
                }
            }
            else
            {
                // This solid fill is applied whether or not isUpdateImage is set.
                ellipse.Fill = Brushes.Black;
            }
        }

        /// <summary>
        /// The image is written to a PNG stream and loaded with OnLoad, so the BitmapImage holds
        /// its own pixels and the GDI bitmap can be disposed straight after.
        /// </summary>
        private BitmapSource ConvertBitmapToBitmapSource(Bitmap bitmap)
        {
            // PNG is used because it keeps the alpha channel of the 32-bit ARGB bitmap.
            var stream = new MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            // Save leaves the stream positioned at its end, so it is rewound for the decoder to
            // read from the start.
            stream.Position = 0;

            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = stream;
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            return bitmapImage;
        }

        /// <summary>
        /// Clamps an anchor point in place to the gridContainer area, which is centred on the
        /// canvas, and returns how many bounds it hit (0 when the point was already inside). With a
        /// canvas 1000 wide and a grid 800 wide, the margin is 100 and X is kept in [100, 900]. An
        /// X of 950 becomes 900 and adds one to the count.
        /// </summary>
        private int CheckIsOutSide(AnchorPoint anchorPoint)
        {
            int checkCode = 0;
            if (anchorPoint.X < (this._canvas.Width - this.gridContainer.Width) / 2)
            {
                anchorPoint.X = (this._canvas.Width - this.gridContainer.Width) / 2;
                checkCode++;
            }
            if (anchorPoint.Y < (this._canvas.Height - this.gridContainer.Height) / 2)
            {
                anchorPoint.Y = (this._canvas.Height - this.gridContainer.Height) / 2;
                checkCode++;
            }
            // The upper bound, canvas minus margin, equals (grid + canvas) / 2, which is the value
            // assigned on a hit. Because the lower bound never exceeds it for a non-negative grid
            // size, at most one hit per axis is counted.
            if (anchorPoint.Y > this._canvas.Height - ((this._canvas.Height - this.gridContainer.Height) / 2))
            {
                anchorPoint.Y = (this.gridContainer.Height + this._canvas.Height) / 2;
                checkCode++;
            }
            if (anchorPoint.X > this._canvas.Width - ((this._canvas.Width - this.gridContainer.Width) / 2))
            {
                anchorPoint.X = (this.gridContainer.Width + this._canvas.Width) / 2;
                checkCode++;
            }
            return checkCode;
        }

        /// <summary>
        /// Adjusts a proposed left and top so that a whole element stays inside the centred grid
        /// area. Element types other than ellipse, image and bezier polygon are left unchanged.
        /// </summary>
        private void CheckIsOutSide(FrameworkElement frameworkElement, ref double dstleft, ref double dsttop)
        {
            // Ellipses and images are tested with their full Width and Height. The left and top
            // clamps run first, so an element larger than the grid ends up aligned to the right or
            // bottom edge.
            if (frameworkElement is Ellipse || frameworkElement is Image)
            {
                //Get UiElement Line in canvas width height position
                if (dstleft < (this._canvas.Width - this.gridContainer.Width) / 2)
                {
                    dstleft = (this._canvas.Width - this.gridContainer.Width) / 2;
                }

                if (dsttop < (this._canvas.Height - this.gridContainer.Height) / 2)
                {
                    dsttop = (this._canvas.Height - this.gridContainer.Height) / 2;
                }

                // For example, with a canvas 1000 high, a grid 800 high and an element 50 high, a
                // top of 880 becomes 900 - 50 = 850.
                if (dsttop + frameworkElement.Height > this._canvas.Height - ((this._canvas.Height - this.gridContainer.Height) / 2))
                {
                    dsttop = ((this.gridContainer.Height + this._canvas.Height) / 2) - frameworkElement.Height;
                }

                if (dstleft + frameworkElement.Width > this._canvas.Width - ((this._canvas.Width - this.gridContainer.Width) / 2))
                {
                    dstleft = ((this.gridContainer.Width + this._canvas.Width) / 2) - frameworkElement.Width;
                }
            }
            else if (frameworkElement is CubicBezierPolygon)
            {
                var cubicBezierPolygon = frameworkElement as CubicBezierPolygon;
                if (cubicBezierPolygon != null)
                {
                    (double, double, Point, List<Point>) boundRect = cubicBezierPolygon.GetboundRectWidthHeight();

                    // A polygon is clamped through its bounding box. The proposed position is
                    // moved by the box offset, clamped, and the offset is then taken off again, so
                    // only the box, not the canvas position, has to fit.
                    double left = dstleft + boundRect.Item3.X;
                    double top = dsttop + boundRect.Item3.Y;
                    if (left < (this._canvas.Width - this.gridContainer.Width) / 2)
                    {
                        left = (this._canvas.Width - this.gridContainer.Width) / 2;
                        dstleft = left - boundRect.Item3.X;
                    }

                    if (top < (this._canvas.Height - this.gridContainer.Height) / 2)
                    {
                        top = (this._canvas.Height - this.gridContainer.Height) / 2;
                        dsttop = top - boundRect.Item3.Y;
                    }

                    // On the bottom and right edges the box is held one unit further inside than
                    // the grid edge.
                    if (top + boundRect.Item2 > this._canvas.Height - ((this._canvas.Height - this.gridContainer.Height) / 2) - 1)
                    {
                        top = ((this.gridContainer.Height + this._canvas.Height) / 2) - boundRect.Item2 - 1;
                        dsttop = top - boundRect.Item3.Y;
                    }
                    if (left + boundRect.Item1 > this._canvas.Width - ((this._canvas.Width - this.gridContainer.Width) / 2) - 1)
                    {
                        left = ((this.gridContainer.Width + this._canvas.Width) / 2) - boundRect.Item1 - 1;
                        dstleft = left - boundRect.Item3.X;
                    }
                }
                else
                {
                    try
                    {
                        LorviZa.Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null"));
                    }
                    catch (InvalidOperationException er)
                    {
                        LogUtils.Error(er);
                    }
                }
            }
        }

        /// <summary>
        /// Shift with an arrow scrolls the view. Plus and minus change the zoom. A plain arrow
        /// moves the selected element or thumb by one unit, rotated and flipped to match how the
        /// view is shown.
        /// </summary>
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) == true)
            {
                if (e.Key == Key.Left)
                {
                    // Command states are re-queried before scrolling. Clearing m_IskeyboradMove
                    // keeps m_Canvas_KeyUp from sending a mask update for a scroll.
                    CommandManager.InvalidateRequerySuggested();
                    this.mainsv.LineLeft();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this.mainsv.LineRight();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this.mainsv.LineUp();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this.mainsv.LineDown();
                    m_IskeyboradMove = false;
                    e.Handled = true;
                    return;
                }
            }
            // + key
            if (e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus) || e.KeyStates == Keyboard.GetKeyStates(Key.Add))
            {
                // Plus calls gridZoomOut_Click, which raises Scale by 0.01. Minus calls
                // gridZoomIn_Click, which lowers it. Neither needs a selection.
                this.gridZoomOut_Click(new(), new());
                m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            // - key
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Subtract) || e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus))
            {
                this.gridZoomIn_Click(new(), new());
                m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            // Without a selected element, arrow keys do nothing and the event is left unhandled.
            if (m_currentSeletedUIelement == null)
            {
                return;
            }
            double valueFactor = 1;
            double valueX = 0;
            double valueY = 0;
            int keyDirection = -1;

            //0 Key to left 1 Key to up 2 Key to right 3 key to down
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
            {
                // Each arrow's direction code is shifted back by one for every 90 degrees of
                // FlipAngle, modulo 4. For example, Up at 180 gives (1 - 2) mod 4 = 3, so it moves
                // down. An angle other than 0, 90, 180 or 270 leaves the code at -1.
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        keyDirection = 0;
                        break;
                    case 90:
                        keyDirection = 3;
                        break;
                    case 180:
                        keyDirection = 2;
                        break;
                    case 270:
                        keyDirection = 1;
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        keyDirection = 1;
                        break;
                    case 90:
                        keyDirection = 0;
                        break;
                    case 180:
                        keyDirection = 3;
                        break;
                    case 270:
                        keyDirection = 2;
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        keyDirection = 2;
                        break;
                    case 90:
                        keyDirection = 1;
                        break;
                    case 180:
                        keyDirection = 0;
                        break;
                    case 270:
                        keyDirection = 3;
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        keyDirection = 3;
                        break;
                    case 90:
                        keyDirection = 2;
                        break;
                    case 180:
                        keyDirection = 1;
                        break;
                    case 270:
                        keyDirection = 0;
                        break;
                }
            }
            else
            {
                // event in other key input.
            }
            switch (keyDirection)
            {
                case 0:
                    valueX = -1;
                    break;
                case 1:
                    valueY = -1;
                    break;
                case 2:
                    valueX = +1;
                    break;
                case 3:
                    valueY = +1;
                    break;
                // Any key that is not an arrow, or any angle that was not matched, leaves
                // keyDirection at -1 and returns here without marking the event handled.
                default:
                    return;
            }

            // Mirroring is applied after the rotation mapping, so a flipped axis reverses the step
            // that was already rotated.
            if (m_ViewModel.FlipX == -1)
            {
                valueX = -valueX;
            }
            if (m_ViewModel.FlipY == -1)
            {
                valueY = -valueY;
            }

            // The flag is set before the move, so the matching key-up knows an arrow move happened
            // and sends the mask update.
            m_IskeyboradMove = true;

            // Holding Alt moves a point thumb 4 units per press. Elements that are not thumbs
            // always move 1 unit, because the factor is changed only in this branch.
            if (m_currentSeletedUIelement is Thumb t)
            {
                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt) == true)
                {
                    valueFactor = 4;
                }
                // The two bezier control handles ignore Alt and always move one unit at a time.
                if (m_currentSeletedUIelement == m_BezierPoint1.Thumb || m_currentSeletedUIelement == m_BezierPoint2.Thumb)
                {
                    valueFactor = 1;
                }

                // A DragDeltaEventArgs is already tied to the thumb's DragDelta event, so raising
                // it runs the same handlers as a mouse drag with this offset.
                DragDeltaEventArgs d = new(valueX * valueFactor, valueY * valueFactor);

                t.RaiseEvent(d);
            }
            else
            {
                // Elements that are not thumbs are moved through MoveElement with the unit step.
                MoveElement(m_currentSeletedUIelement, valueX * valueFactor, valueY * valueFactor);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Only after a keyboard move does releasing an arrow send the mask, as a line mask when
        /// the left line is visible and otherwise as a bitmap. It then updates the selected mask
        /// with an empty key. m_IskeyboradMove is not cleared here, so it stays set until a scroll
        /// or zoom key clears it.
        /// </summary>
        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (m_IskeyboradMove)
            {
                if (e.KeyStates == Keyboard.GetKeyStates(Key.Up) ||
                    e.KeyStates == Keyboard.GetKeyStates(Key.Left) ||
                    e.KeyStates == Keyboard.GetKeyStates(Key.Right) ||
                    e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                {
                    UpdateMask((this.m_LineLeft.Visibility == Visibility.Visible ? CommonEnum.MaskingUploadType.Line : CommonEnum.MaskingUploadType.Bitmap));
                    UpdateSeletecdMask(string.Empty);
                }
                // The marker flag is raised on any key release while the move flag is set, even
                // when the released key is not an arrow.
                m_isSendMarker = true;
            }
        }

        #region zoom control

        /// <summary>
        /// Lowers the scale by 0.01 within [0.1, 1]. At 0.1, the next step gives 0.09, which is
        /// clamped back to 0.1.
        /// </summary>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale - 0.01));
        }

        /// <summary>
        /// Raises the scale by 0.01 within the same range. At 1, the next step is clamped back to
        /// 1.
        /// </summary>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale + 0.01));
        }
        #endregion

    }
}
