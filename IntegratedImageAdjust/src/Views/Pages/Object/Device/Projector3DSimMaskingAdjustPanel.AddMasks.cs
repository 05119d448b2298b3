/*
 * Creates and restores the mask layers of the projector masking canvas (polygons with Bezier
 * control points, ellipses and images) and turns their mouse input into selection and update
 * messages. Each Add method builds a new mask centered on the output resolution. Each LoadAdd
 * method rebuilds a saved mask at its stored size and position, optionally with an inverted fill
 * or with a gradient fill rendered into a bitmap by the OpencvUtilController blend calls. Every
 * element is tagged with its guid, placed at the given z-index and registered in m_uiDictionary,
 * which SetMaskInvert later uses to find it. Polygon vertices get draggable thumbs tracked in
 * m_anchorPoints under the same guid, and clicks and drags set m_currentSeletedUIelement and send
 * the owning guid through WeakReferenceMessenger.
 */
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.Views.Pages;
using System;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using SizeF = System.Drawing.SizeF;
using System.Windows.Media.Converters;

namespace LorviZa.Views.Pages.Object.Device
{
    public partial class Projector3DSimMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Runs while the pointer moves over a thumb. The anchor whose Key equals the thumb's
        /// DataContext text supplies the cursor, and the mask and selection marker are refreshed on
        /// every move.
        /// </summary>
        private void LineMaskThumb_MouseMove(object sender, MouseEventArgs e)
        {
            Thumb thumb = (Thumb)sender;

            // Single throws if no anchor, or more than one anchor, has this key, so each thumb's
            // DataContext must match exactly one entry in m_anchorPoints.
            var anchor_ = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            if (anchor_ != null)
            {
                Mouse.SetCursor(anchor_.Cursor);
            }
            UpdateMask();
            UpdateSeletecdMask();
        }

        /// <summary>
        /// Creates a new rectangular polygon mask centered in the output. The default size is
        /// doubled when the output width is 3840, and the location arguments are always overwritten
        /// by centering. Example: at width 1920 the 576-wide rectangle gets Left (1920 - 576) / 2 =
        /// 672, and at 3840 it becomes 1152 wide with Left (3840 - 1152) / 2 = 1344.
        /// </summary>
        public void AddPolygon(string guid, int zindex, double width = 576, double height = 324, double locationLeft = 760, double locationTop = 340)
        {
            if (_resolutionInfo.Width == 3840)
            {
                width *= 2;
                height *= 2;
            }
            locationLeft = (_resolutionInfo.Width - width) / 2.0;
            locationTop = (_resolutionInfo.Height - height) / 2.0;
            // Vertices are relative to the polygon's own Left/Top. The control list holds two
            // entries per vertex: vertex i uses indices 2i-1 and 2i, and vertex 0 uses index 0 and
            // the last index. Setting every control point equal to its vertex gives straight
            // edges, which LoadAddPolygon reads as Bezier disabled.
            m_currentpolygon = new CubicBezierPolygon()
            {
                Stroke = m_BorderColorBrush,
                Fill = m_FillColorBrush,
                StrokeThickness = 0,
                PointCollection = new ObservableCollection<Point>()
                {
                    new Point(0, 0),
                    new Point(width, 0),
                    new Point(width, height),
                    new Point(0, height)

                },
                ContrlPointCollection = new ObservableCollection<Point>
                {
                    new Point(0, 0),
                    new Point(width, 0),
                    new Point(width, 0),
                    new Point(width, height),
                    new Point(width, height),
                    new Point(0, height),
                    new Point(0, height),
                    new Point(0, 0)
                }
            };
            m_currentpolygon.Tag = guid;
            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentpolygon);
            Panel.SetZIndex(m_currentpolygon, zindex);

            Canvas.SetLeft(m_currentpolygon, locationLeft);
            Canvas.SetTop(m_currentpolygon, locationTop);
            double newLeft = Canvas.GetLeft(m_currentpolygon);
            double newTop = Canvas.GetTop(m_currentpolygon);
            // Anchors are stored in canvas coordinates, so each vertex is offset by the polygon's
            // Left/Top. For example, vertex (576, 0) at Left 672 and Top 378 becomes anchor (1248,
            // 378).
            foreach (var point in m_currentpolygon.PointCollection)
            {
                AnchorPoint anchorPoint = new AnchorPoint(point.X + newLeft, point.Y + newTop, AnchorPointType.None, guid, ZINDEX_THUMB);
                m_anchorPoints.Add(anchorPoint);
            }
            // Filtering by guid picks the anchors just added. Each thumb starts hidden and is
            // wired for the context menu, selection and polygon dragging.
            foreach (AnchorPoint item in m_anchorPoints.Where(o => o.Tag == guid).ToList())
            {
                Thumb thumb = item.Draw();
                thumb.Visibility = Visibility.Hidden;
                thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                AddContentMenu(thumb);
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);
            }

            // Registering under the guid is what lets SetMaskInvert find this shape again.
            m_uiDictionary.Add(guid, m_currentpolygon);
            UpdateMask();
        }

        /// <summary>
        /// Rebuilds a saved polygon at outputleft/outputtop from integer vertex and control points.
        /// An inverted fill takes precedence over gradation; with neither, the default fill brush
        /// stays.
        /// </summary>
        public void LoadAddPolygon(bool isEnable, string guid, int zindex, bool isInvert, bool isGradation, double gradation, ObservableCollection<System.Drawing.Point> pointCollection, ObservableCollection<System.Drawing.Point> contrlPointCollection, double outputleft, double outputtop)
        {
            m_currentpolygon = new CubicBezierPolygon()
            {
                Fill = m_FillColorBrush,
            };
            ObservableCollection<Point> PointCollection = new ObservableCollection<Point>();
            // System.Drawing points are integer pairs, and each one is copied into a WPF Point.
            foreach (var point in pointCollection)
            {
                PointCollection.Add(new Point(point.X, point.Y));
            }
            ObservableCollection<Point> ContrlPointCollection = new ObservableCollection<Point>();
            foreach (var point in contrlPointCollection)
            {
                ContrlPointCollection.Add(new Point(point.X, point.Y));
            }
            m_currentpolygon.PointCollection = PointCollection;
            m_currentpolygon.ContrlPointCollection = ContrlPointCollection;
            if (isInvert)
            {
                m_currentpolygon.Fill = m_InvertColorBrush;
            }
            else if (isGradation && gradation <= 1 && gradation > 0)
            {
                // Gradation is used only when 0 < gradation <= 1; a value of 0 or above 1 leaves
                // the plain fill. Refresh is called before the bounding size and drawing points
                // are read.
                m_currentpolygon.Refresh(refreshAI: true);
                
                var rect = m_currentpolygon.GetboundRectWidthHeight();
                // The bounding size is truncated to whole pixels for the bitmap, so 575.8 x 323.4
                // gives a 575 x 323 image.
                int width = (int)rect.width;
                int height = (int)rect.height;
                System.Drawing.Bitmap bitmap = null;
                // Any failure is swallowed and the polygon keeps the default fill; this includes a
                // zero width or height, which the Bitmap constructor rejects with an
                // ArgumentException. The finally block disposes the bitmap in every case.
                try
                {
                    // The bitmap is locked as 32-bit ARGB so PolygonMaskBlend can write pixels
                    // directly at Scan0, stepping rows by Stride. The bits are unlocked before the
                    // bitmap is converted into the brush source.
                    bitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    int stride = data.Stride;
                    new OpencvUtilController().PolygonMaskBlend(data.Scan0, width, height, stride, rect.drawingPointCollection,gradation);
                    bitmap.UnlockBits(data);
                    m_currentpolygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bitmap));
                }
                catch
                {
                }
                finally
                {
                    if(bitmap != null)
                    {
                        bitmap.Dispose();
                        bitmap = null;
                    }
                }
            }
            m_currentpolygon.Tag = guid;

            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentpolygon);
            Panel.SetZIndex(m_currentpolygon, zindex);

            Canvas.SetLeft(m_currentpolygon, outputleft);
            Canvas.SetTop(m_currentpolygon, outputtop);
            double newLeft = Canvas.GetLeft(m_currentpolygon);
            double newTop = Canvas.GetTop(m_currentpolygon);

            // Anchor positions in canvas space are the vertex plus the restored Left/Top.
            for (int i = 0; i < m_currentpolygon.PointCollection.Count; i++)
            {
                AnchorPoint anchorPoint = new AnchorPoint(newLeft + m_currentpolygon.PointCollection[i].X, newTop + m_currentpolygon.PointCollection[i].Y, AnchorPointType.None, guid, ZINDEX_THUMB);
                m_anchorPoints.Add(anchorPoint);
            }

            // thumbs[i] is paired with PointCollection[i]. This holds as long as the anchors for
            // this guid are exactly the ones just added, in vertex order.
            var thumbs = m_anchorPoints.Where(c => c.Tag == guid).ToList();
            for (int i = 0; i < thumbs.Count; i++)
            {
                Thumb thumb = thumbs[i].Draw();
                thumb.Visibility = Visibility.Hidden;
                thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                AddContentMenu(thumb);
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                // Bezier editing is turned on for a vertex when either of its two control points
                // differs from it. For a 4-vertex polygon, vertex 0 checks indices 0 and 7, and
                // vertex 2 checks indices 4 and 3.
                if (i == 0)//首
                {
                    if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[0] || m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[thumbs.Count * 2 - 1])
                    {
                        thumbs[i].IsEnableBezier = true;
                    }
                }
                else
                {
                    if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[i * 2] || m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[i * 2 - 1])
                    {
                        thumbs[i].IsEnableBezier = true;
                    }
                }
                m_Canvas.Children.Add(thumb);
            }
            // A disabled mask stays registered and keeps its thumbs, but it is collapsed out of
            // the layout.
            if (!isEnable)
            {
                m_currentpolygon.Visibility = Visibility.Collapsed;
            }
            m_uiDictionary.Add(guid, m_currentpolygon);
            // Unlike AddPolygon, this calls ResetScale instead of UpdateMask and does not pass
            // each thumb through ResetThumb.
            ResetScale();
        }

        /// <summary>
        /// Creates a new ellipse mask centered on the output, doubling the default 800 x 400 size
        /// when the output width is 3840. The location arguments are replaced by centered values;
        /// at width 1920, Left becomes (1920 - 800) / 2 = 560. After registering the ellipse, it
        /// switches the toolbar back to the selector tool.
        /// </summary>
        public void AddEllipse(string guid, int zindex, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {
            if (_resolutionInfo.Width == 3840)
            {
                width *= 2;
                height *= 2;
            }
            locationLeft = (_resolutionInfo.Width - width) / 2.0;
            locationTop = (_resolutionInfo.Height - height) / 2.0;
            m_currentellipse = new Ellipse()
            {
                Fill = m_FillColorBrush,
                Width = width,
                Height = height
            };
            m_currentellipse.Tag = guid;
            m_currentellipse.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentellipse);
            Panel.SetZIndex(m_currentellipse, zindex);
            Canvas.SetLeft(m_currentellipse, locationLeft);
            Canvas.SetTop(m_currentellipse, locationTop);
            double newLeft = Canvas.GetLeft(m_currentellipse);
            double newTop = Canvas.GetTop(m_currentellipse);

            AddEllipseThumb(m_currentellipse, guid, ZINDEX_THUMB);
            m_uiDictionary.Add(guid, m_currentellipse);
            ResetScale();
            UpdateMask();
            toolBar.SelectTools = LorviZa.Controls.SelectTools.Selector;
        }

        /// <summary>
        /// Restores a saved ellipse at its stored size and position. Gradation here requires 0 &lt;
        /// gradation &lt; 1, so a value of 1 keeps the plain fill, whereas the polygon path accepts
        /// 1. The method ends without calling ResetScale or UpdateMask.
        /// </summary>
        public void LoadAddEllipse(bool isEnable, string guid, int zindex, bool isInvert, bool isGradation, double gradation, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {
            m_currentellipse = new Ellipse()
            {
                Fill = m_FillColorBrush, Width = width, Height = height                
            };
            if (isInvert)
            {
                m_currentellipse.Fill = m_InvertColorBrush;
            }
            else if (isGradation && gradation < 1 && gradation > 0)
            {
                // The ellipse size is truncated to whole pixels, so 800.6 x 400.2 becomes 800 x
                // 400. EllipseMaskBlend then fills that ARGB bitmap through Scan0 and Stride.
                // Failures are swallowed and leave the default fill, and the bitmap is disposed
                // either way.
                int width2 = (int)width;
                int height2 = (int)height;
                System.Drawing.Bitmap bitmap = null;
                try
                {
                    bitmap = new System.Drawing.Bitmap(width2, height2, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    int stride = data.Stride;
                    new OpencvUtilController().EllipseMaskBlend(data.Scan0, width2, height2, stride,  gradation);
                    bitmap.UnlockBits(data);
                    m_currentellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bitmap));
                }
                catch
                {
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
            m_currentellipse.Tag = guid;
            m_currentellipse.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentellipse);
            Panel.SetZIndex(m_currentellipse, zindex);
            Canvas.SetLeft(m_currentellipse, locationLeft);
            Canvas.SetTop(m_currentellipse, locationTop);
            double newLeft = Canvas.GetLeft(m_currentellipse);
            double newTop = Canvas.GetTop(m_currentellipse);
            
            AddEllipseThumb(m_currentellipse, guid, ZINDEX_THUMB);
            if (!isEnable)
            {
                m_currentellipse.Visibility = Visibility.Collapsed;
            }
            m_uiDictionary.Add(guid, m_currentellipse);
        }

        /// <summary>
        /// Adds a full-size background image to _canvas rather than m_Canvas, stretched to the
        /// Width and Height of _canvas, and stores it in m_DefaultImage. No thumbs and no Left/Top
        /// are set for it.
        /// </summary>
        public void AddDefaultImage(BitmapImage bitmapimage, string guid, int zindex, bool isEnable = true)
        {
            Image Image = new Image();
            Image.Stretch = Stretch.Fill;
            Image.Source = bitmapimage;
            Image.Height = _canvas.Height;
            Image.Width = _canvas.Width;
            Image.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            Image.Tag = guid;
            m_DefaultImage = Image;
            _canvas.Children.Add(Image);
            Panel.SetZIndex(Image, zindex);
            if (!isEnable)
            {
                Image.Visibility = Visibility.Collapsed;
            }
            m_uiDictionary.Add(guid, Image);
        }

        /// <summary>
        /// Adds an image mask centered on the output. An image under 8 pixels on either side is
        /// shown as 8 x 8. An image larger than the output is scaled by the smaller of the two fit
        /// ratios, keeping its aspect. Any other image uses its pixel size.
        /// </summary>
        public void AddImage(BitmapImage bitmapimage, string guid, int zindex)
        {
            Image Image = new Image();
            Image.Stretch = Stretch.Fill;
            Image.Source = bitmapimage;
            if (bitmapimage.PixelHeight < 8 || bitmapimage.PixelWidth < 8)
            {
                Image.Height = 8;
                Image.Width = 8;
            }
            else if (bitmapimage.PixelHeight > _resolutionInfo.Height || bitmapimage.PixelWidth > _resolutionInfo.Width )
            {
                // Example on a 1920 x 1080 output with a 4000 x 1000 image: height = 1920 / 4000 =
                // 0.48 and width = 1080 / 1000 = 1.08. Because 0.48 is smaller, Width = 1920 and
                // Height = 0.48 * 1000 = 480.
                double height = 1.0 * _resolutionInfo.Width / bitmapimage.PixelWidth;
                double width = 1.0 * _resolutionInfo.Height / bitmapimage.PixelHeight;
                if(height<width)
                {
                    Image.Width = _resolutionInfo.Width;
                    Image.Height = height * bitmapimage.PixelHeight;
                }
                else
                {
                    Image.Height = _resolutionInfo.Height;
                    Image.Width = width * bitmapimage.PixelWidth;
                }
            }
            else
            {
                Image.Height = bitmapimage.PixelHeight;
                Image.Width = bitmapimage.PixelWidth;
            }
            Image.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            Image.Tag = guid;
            m_Canvas.Children.Add(Image);
            Panel.SetZIndex(Image, zindex);
            // Centering uses the final displayed size, so the 1920 x 480 example gets Left 0 and
            // Top (1080 - 480) / 2 = 300.
            Canvas.SetLeft(Image, (_resolutionInfo.Width - Image.Width) / 2.0);
            Canvas.SetTop(Image, (_resolutionInfo.Height - Image.Height) / 2.0);
            AddImageThumb(Image, guid);
            m_uiDictionary.Add(guid, Image);
            ResetScale();
            UpdateMask();
            toolBar.SelectTools = LorviZa.Controls.SelectTools.Selector;
        }

        /// <summary>
        /// Restores an image mask from a file at its stored size and position. The file bytes are
        /// decoded from a memory stream with OnLoad caching, so decoding completes in EndInit and
        /// the stream can be disposed at once; Freeze then makes the image immutable. If the file
        /// does not exist, the BitmapImage is left uninitialized and is still assigned as the
        /// source.
        /// </summary>
        public void LoadAddImage(bool isEnable, string filename, string guid, int zindex, bool isInvert, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {
            Image Image = new Image();
            Image.Stretch = Stretch.Fill;
            var Tempbitmapimage = new BitmapImage();
            if (System.IO.File.Exists(filename))
            {
                Tempbitmapimage.BeginInit();
                Tempbitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                using (System.IO.Stream stream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(filename)))
                {
                    Tempbitmapimage.StreamSource = stream;
                    Tempbitmapimage.EndInit();
                    Tempbitmapimage.Freeze();
                }
            }
            Image.Source = Tempbitmapimage;
            // Images have no Fill, so inversion is applied to the pixels through InvertIMG.
            if (isInvert)
            {
                Image.Source = InvertIMG((BitmapSource)Image.Source);
            }
            Image.Width = width;
            Image.Height = height;
            Image.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            Image.Tag = guid;
            m_Canvas.Children.Add(Image);
            Panel.SetZIndex(Image, zindex);
            Canvas.SetLeft(Image, locationLeft);
            Canvas.SetTop(Image, locationTop);
            // The mask keyed "Default" gets no frame thumbs; every other loaded image does.
            if (!guid.Equals("Default"))
            {
                AddImageThumb(Image, guid);
            }
            if (!isEnable)
            {
                Image.Visibility = Visibility.Collapsed;
            }

            m_uiDictionary.Add(guid, Image);
            ResetScale();
        }

        /// <summary>
        /// Makes the clicked mask element the current selection and captures the mouse, so later
        /// move and release events reach it even after the pointer leaves it. Its guid Tag is then
        /// broadcast with the MaskSelectedChange token. Tag must be set, as every Add and Load
        /// method here does, or ToString throws.
        /// </summary>
        private void Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_currentSeletedUIelement = sender as FrameworkElement;
            if (m_currentSeletedUIelement != null)
            {
                m_currentSeletedUIelement.CaptureMouse();
                string id_ = m_currentSeletedUIelement.Tag.ToString();
                if (id_ != null)
                {
                    WeakReferenceMessenger.Default.Send(id_, MessageToken.MaskSelectedChange);
                }
            }
        }

        /// <summary>
        /// Finds the mask that owns the current selection and broadcasts its guid with the
        /// MaskUpdateMarker token. A selected Bezier handle maps through the anchor whose Key
        /// equals m_BezierPoint1.Tag. A vertex thumb maps through the anchor whose Key equals its
        /// DataContext, and a shape uses its own Tag. If no anchor matches, the guid argument is
        /// sent unchanged.
        /// </summary>
        private void UpdateSeletecdMask(string guid = "")
        {
            if (m_currentSeletedUIelement == m_BezierPoint1.Thumb ||m_currentSeletedUIelement == m_BezierPoint2.Thumb)
            {
                var anchor_ = m_anchorPoints.Where(o => o.Key == m_BezierPoint1.Tag).FirstOrDefault();
                if (anchor_ != null)
                {
                    guid = anchor_.Tag;
                }
            }
            else if(m_currentSeletedUIelement is System.Windows.Controls.Primitives.Thumb)
            {
                var anchor_ = m_anchorPoints.Where(o => o.Key == m_currentSeletedUIelement.DataContext).FirstOrDefault();
                if(anchor_ != null)
                {
                    guid = anchor_.Tag;
                }
            }
            else if (m_currentSeletedUIelement != null)
            {
                guid = m_currentSeletedUIelement.Tag.ToString();
            }

            if (guid != null)
            {
                WeakReferenceMessenger.Default.Send(guid, MessageToken.MaskUpdateMarker);
            }
        }

        /// <summary>
        /// Intersects the infinite lines through each Line's endpoints, not the segments. Each line
        /// is written as A x + B y = C and the pair is solved with Cramer's rule. Example:
        /// (0,0)-(2,2) gives A1=2, B1=-2, C1=0, and (0,2)-(2,0) gives A2=-2, B2=-2, C2=-4. Then det
        /// = -8, so x = -8 / -8 = 1 and y = -8 / -8 = 1.
        /// </summary>
        private Point? GetIntersection(Line line1, Line line2)
        {
            double A1 = line1.Y2 - line1.Y1;
            double B1 = line1.X1 - line1.X2;
            double C1 = A1 * line1.X1 + B1 * line1.Y1;

            double A2 = line2.Y2 - line2.Y1;
            double B2 = line2.X1 - line2.X2;
            double C2 = A2 * line2.X1 + B2 * line2.Y1;

            double det = A1 * B2 - A2 * B1;

            // double.Epsilon is the smallest positive double, so only an exactly zero determinant
            // (parallel or coincident lines) returns null. Nearly parallel lines yield a very
            // distant point.
            if (Math.Abs(det) < double.Epsilon)
            {
                return null;
            }

            double x = (B2 * C1 - B1 * C2) / det;
            double y = (A1 * C2 - A2 * C1) / det;

            return new Point(x, y);
        }

        /// <summary>
        /// Reapplies the fill of a registered mask. Invert wins over gradation, and with neither
        /// the default fill brush is restored. A shape other than a polygon or ellipse that
        /// requests gradation keeps its current fill. Images ignore all three flags and have their
        /// current source passed through InvertIMG on every call.
        /// </summary>
        public void SetMaskInvert(string guid, bool isInvert, bool isGradation, double gradation)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement element = m_uiDictionary[guid];
                if (element is Shape)
                {
                    var shape = element as Shape;
                    Utilities.DebugInfo.GetLocation(@"C:\Work\SVN\VSS\v2.2\prototype-app_release\Source\App\IntegratedImageAdjust\Views\Pages\Object\Device\Projector\Projector3DSimMaskingAdjustPanel.xaml.cs", "SetMaskInvert", 1932);
                    if (shape == null)
                    {
                        Utilities.LogUtils.Error(new InvalidOperationException(Utilities.DebugInfo.FormatMessage("shape is null", Array.Empty<object>())), null);
                        return;
                    }
                    if (isInvert)
                    {
                        
                        shape.Fill = m_InvertColorBrush;
                    }
                    else if(isGradation)
                    {
                        if (element is CubicBezierPolygon)
                        {
                            PolygonBlend(element as CubicBezierPolygon, gradation, true);
                        }
                        else if (element is Ellipse)
                        {
                            EllipseBlend(element as Ellipse, gradation, true);
                        }
                    }
                    else
                    {
                        shape.Fill = m_FillColorBrush;
                    }
                }
                else
                {
                    var image = element as Image;
                    Utilities.DebugInfo.GetLocation(@"C:\Work\SVN\VSS\v2.2\prototype-app_release\Source\App\IntegratedImageAdjust\Views\Pages\Object\Device\Projector\Projector3DSimMaskingAdjustPanel.xaml.cs", "SetMaskInvert", 1974);
                    if (image == null)
                    {
                        Utilities.LogUtils.Error(new InvalidOperationException(Utilities.DebugInfo.FormatMessage("image is null", Array.Empty<object>())), null);
                        return;
                    }
                    image.Source = InvertIMG((BitmapSource)image.Source);
                }
            }
            else if (guid.Equals("Line"))
            {
                // The guid "Line" is not looked up in m_uiDictionary; it drives the four border
                // polygons and the center polygon together. Inverting clears the four outer
                // polygons and fills the center, while the normal state fills the outer four and
                // clears the center.
                if (isInvert)
                {
                    m_LineLeftPolygon.Fill = Brushes.Transparent;
                    m_LineUpPolygon.Fill = Brushes.Transparent;
                    m_LineRightPolygon.Fill = Brushes.Transparent;
                    m_LineDownPolygon.Fill = Brushes.Transparent;
                    m_centerPolygon.Fill = m_FillColorBrush;
                }
                else
                {
                    m_LineLeftPolygon.Fill = m_FillColorBrush;
                    m_LineUpPolygon.Fill = m_FillColorBrush;
                    m_LineRightPolygon.Fill = m_FillColorBrush;
                    m_LineDownPolygon.Fill = m_FillColorBrush;
                    m_centerPolygon.Fill = Brushes.Transparent; ;
                }
            }
            // UpdateMask runs for every guid, including one that matches neither a registered mask
            // nor "Line".
            UpdateMask();
        }
    }
}
