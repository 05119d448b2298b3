/*
 * Creates and restores mask shapes on the projector masking canvas: cubic Bezier polygons,
 * ellipses and images. Each shape is tagged with its guid, wired to Shape_MouseLeftButtonDown and
 * registered in m_uiDictionary under that guid. The Add methods build a new shape centred on the
 * output resolution and push a bitmap mask update. The LoadAdd methods rebuild a saved shape at
 * its stored position, and may apply an invert brush or a gradient fill rendered into a locked
 * bitmap by OpencvUtilController. Polygon vertices become AnchorPoint entries in the shared
 * m_anchorPoints list, keyed back to the polygon by guid, and the selection handlers report guids
 * through WeakReferenceMessenger.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using Wpf.Ui.Controls;
using CommonEnum = LorviZa.Common.CommonEnum;
using Bitmap = System.Drawing.Bitmap;
using Brushes = System.Windows.Media.Brushes;
using DateTime = System.DateTime;
using Ellipse = System.Windows.Shapes.Ellipse;
using Image = System.Windows.Controls.Image;
using Orientation = System.Windows.Controls.Orientation;
using Panel = System.Windows.Controls.Panel;
using Path = System.Windows.Shapes.Path;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Color = System.Windows.Media.Color;
using Rectangle = System.Windows.Shapes.Rectangle;


namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjustPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectorMaskingAdjustPanel : UiPage
    {
        #region Marker event
        private void LineMaskThumb_MouseMove(object sender, MouseEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            // Single needs exactly one anchor point whose Key equals the thumb's DataContext text;
            // zero or several matches throw before the check below runs.
            var anchorPoint = m_anchorPoints.Where(o=> o.Key == thumb.DataContext.ToString()).Single();

            if (anchorPoint != null)
            {
                Mouse.SetCursor(anchorPoint.Cursor);
            }

            // The guid sent comes from m_currentSeletedUIelement, not from the thumb under the
            // mouse.
            UpdateSeletecdMask();
        }
        #endregion
        #region Polygon create/ load
        /// <summary>
        /// The locationLeft and locationTop arguments are always overwritten with values that
        /// centre the shape. At 1920x1080 the defaults give left (1920-576)/2=672 and top
        /// (1080-324)/2=378. At a width of 3840 the size doubles to 1152x648, so with a height of
        /// 2160 it sits at left 1344, top 756.
        /// </summary>
        public void AddPolygon(string guid, int zindex, double width = 576, double height = 324, double locationLeft = 760, double locationTop = 340)
        {
            if (_resolutionInfo.Width == 3840)
            {
                width = width * 2;
                height = height * 2;
            }

            locationLeft = (_resolutionInfo.Width - width) / 2;
            locationTop = (_resolutionInfo.Height - height) / 2;
            // The four vertices are in the polygon's local coordinates. ContrlPointCollection
            // holds two control points per vertex: vertex 0 uses indices 0 and 7, and vertex i
            // uses indices 2i-1 and 2i. Each control point is placed on its own vertex, so every
            // edge starts out straight.
            m_currentpolygon = new CubicBezierPolygon()
            {
                Stroke = m_BorderColorBrush,
                Fill = m_FillColorBrush,
                StrokeThickness = 0,
                PointCollection = new ObservableCollection<Point>
                {
                    new Point(0, 0),
                    new Point(width, 0),
                    new Point(width, height),
                    new Point(0, height)
                },
                ContrlPointCollection = new ObservableCollection<Point>
                {
                    new Point(0, 0),//M0
                    new Point(width, 0),//V1
                    new Point(width, 0),//C1
                    new Point(width, height),//C2
                    new Point(width, height),//V2
                    new Point(0, height),//C
                    new Point(0, height),//C
                    new Point(0, 0)//V
                },
            };
            // The guid in Tag is what links the shape to its anchor points, its dictionary entry
            // and the selection messages.
            m_currentpolygon.Tag = guid;
            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentpolygon);
            Panel.SetZIndex(m_currentpolygon, zindex);

            Canvas.SetLeft(m_currentpolygon, locationLeft);
            Canvas.SetTop(m_currentpolygon, locationTop);
            // Left and top are read back so the anchor points can be placed in canvas coordinates,
            // as the offset plus each local vertex.
            double left = Canvas.GetLeft(m_currentpolygon);
            double top = Canvas.GetTop(m_currentpolygon);

            foreach (Point p in m_currentpolygon.PointCollection)
            {
                // One anchor per vertex, in vertex order, so anchor index i matches
                // PointCollection index i.
                AnchorPoint Thumb = new AnchorPoint(left + p.X, top + p.Y, AnchorPointType.None, guid, ZINDEX_THUMB);
                m_anchorPoints.Add(Thumb);
            }


            // Filtering by guid picks only this polygon's anchors from the list, which is shared
            // by all masks; ToList takes a snapshot before the loop.
            foreach (AnchorPoint item in m_anchorPoints.Where(c => c.Tag == guid).ToList())
            {
                var thumb = item.Draw();
                // Thumbs start hidden and only get their handlers and context menu here.
                thumb.Visibility = Visibility.Hidden;
                thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                AddContentMenu(thumb);
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;

                m_Canvas.Children.Add(thumb);

                // ResetThumb runs for each new thumb; LoadAddPolygon instead calls ResetScale once
                // at the end.
                ResetThumb(thumb);
            }

            // Registration comes after the thumbs are wired.
            m_uiDictionary.Add(guid, m_currentpolygon);
            // A new polygon triggers a bitmap mask update; the load path does not.
            UpdateMask(CommonEnum.MaskingUploadType.Bitmap);
        }
        /// <summary>
        /// Saved integer System.Drawing points are converted to WPF points. An inverted mask takes
        /// the invert brush and skips any gradient. A gradient is applied only for gradation in (0,
        /// 1]; the ellipse path excludes 1.
        /// </summary>
        public void LoadAddPolygon(bool isEnable, string guid, int zindex, bool isInvert, bool isGradation, double gradation, ObservableCollection<System.Drawing.Point> pointCollection, ObservableCollection<System.Drawing.Point> contrlPointCollection, double outputleft, double outputtop)
        {
            m_currentpolygon = new CubicBezierPolygon()
            {
                Fill = m_FillColorBrush
            };
            ObservableCollection<Point> observablePoints = new ObservableCollection<Point>();
            foreach (var pointCollectionItem in pointCollection)
            {
                observablePoints.Add(new Point(pointCollectionItem.X, pointCollectionItem.Y));
            }
            ObservableCollection<Point> observableContrlPoints = new ObservableCollection<Point>();


            foreach (var contrlPointCollectionItem in contrlPointCollection)
            {
                observableContrlPoints.Add(new Point(contrlPointCollectionItem.X, contrlPointCollectionItem.Y));
            }
            m_currentpolygon.PointCollection = observablePoints;
            m_currentpolygon.ContrlPointCollection = observableContrlPoints;

            if (isInvert)
            {
                m_currentpolygon.Fill = m_InvertColorBrush;
            }
            else
            {
                if (isGradation && gradation <= 1 && gradation > 0)
                {
                    // Refresh(true) runs before the bounding rectangle is read, so the bounds come
                    // from the points just assigned.
                    m_currentpolygon.Refresh(true);
                    var borderRect = m_currentpolygon.GetboundRectWidthHeight();
                    // Truncation to int sets the bitmap size, e.g. a 300.7-wide bound gives a
                    // 300-pixel bitmap.
                    var width = (int)borderRect.width;
                    var height = (int)borderRect.height;

                    #region 蒙版渐变过渡
                    Bitmap bitmap1 = null;
                    // Any exception in this block is swallowed, leaving the solid m_FillColorBrush
                    // fill in place.
                    try
                    {
                        bitmap1 = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                        // The whole bitmap is locked read/write so the native blend can write
                        // straight into its pixel buffer at Scan0.
                        var bitmapData = bitmap1.LockBits(new System.Drawing.Rectangle(0, 0, bitmap1.Width, bitmap1.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, bitmap1.PixelFormat);

                        // Stride is the byte length of one row, which may include padding; for
                        // 32bpp ARGB it is at least width times 4, e.g. 1200 for a 300-pixel row.
                        int stride = bitmapData.Stride;
                        OpencvUtilController opencvUtilController = new OpencvUtilController();
                        // The polygon outline from the bounding rectangle and the gradation value
                        // drive the blended alpha written into the buffer.
                        opencvUtilController.PolygonMaskBlend(bitmapData.Scan0, width, height, stride, borderRect.drawingPointCollection, gradation);

                        // The bits must be unlocked before the bitmap is converted to a
                        // BitmapSource.
                        bitmap1.UnlockBits(bitmapData);

                        // The gradient image brush replaces the solid fill.
                        ImageBrush maskImageBrush1 = new ImageBrush(ConvertBitmapToBitmapSource(bitmap1));
                        // 拼装
                        m_currentpolygon.Fill = maskImageBrush1;

                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The GDI bitmap is disposed on both success and failure.
                        if (bitmap1 != null)
                        { 
                            bitmap1.Dispose();
                            bitmap1 = null; 
                        }

                    }

                    #endregion
                }
            }
            m_currentpolygon.Tag = guid;
            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentpolygon);
            Panel.SetZIndex(m_currentpolygon, zindex);

            // Loaded polygons keep their stored position instead of being centred.
            Canvas.SetLeft(m_currentpolygon, outputleft);
            Canvas.SetTop(m_currentpolygon, outputtop);
            double left = Canvas.GetLeft(m_currentpolygon);
            double top = Canvas.GetTop(m_currentpolygon);
            for (int pc = 0; pc < m_currentpolygon.PointCollection.Count; pc++)
            {
                // Anchors are built in canvas coordinates from the stored offset, in vertex order.
                AnchorPoint Thumb = new AnchorPoint(left + m_currentpolygon.PointCollection[pc].X, top + m_currentpolygon.PointCollection[pc].Y, AnchorPointType.None, guid, ZINDEX_THUMB);
                m_anchorPoints.Add(Thumb);
            }

            // 设置点对象
            var thumbs = m_anchorPoints.Where(c => c.Tag == guid).ToList();

            // The index loop lets each thumb be matched to its vertex and control points.
            for (int thumbsItem = 0; thumbsItem < thumbs.Count; thumbsItem++)
            {
                var thumb = thumbs[thumbsItem].Draw();
                thumb.Visibility = Visibility.Hidden;
                thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                AddContentMenu(thumb);
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;

                #region 动态填充
                // A vertex is flagged as curved when either of its two control points differs from
                // it. Vertex 0 compares indices 0 and 2n-1, and vertex i compares 2i-1 and 2i,
                // where n is the anchor count for this guid. For n=4, vertex 2 checks indices 3
                // and 4. This relies on ContrlPointCollection holding 2n points.
                if (thumbsItem == 0)
                {
                    if (((m_currentpolygon.PointCollection[thumbsItem] != m_currentpolygon.ContrlPointCollection[0])) ||
                        ((m_currentpolygon.PointCollection[thumbsItem] != m_currentpolygon.ContrlPointCollection[thumbs.Count * 2 - 1])))
                    {
                        thumbs[thumbsItem].IsEnableBezier = true;
                    }
                }
                else
                {
                    if (((m_currentpolygon.PointCollection[thumbsItem] != m_currentpolygon.ContrlPointCollection[2 * thumbsItem]) ||
                        ((m_currentpolygon.PointCollection[thumbsItem] != m_currentpolygon.ContrlPointCollection[2 * thumbsItem - 1]))))
                    {
                        thumbs[thumbsItem].IsEnableBezier = true;
                    }
                }

                #endregion

                // Loaded thumbs are added without ResetThumb; ResetScale below handles sizing.
                m_Canvas.Children.Add(thumb);
            }
            // A disabled mask is collapsed but still gets its thumbs and its dictionary entry.
            if (!isEnable)
            {
                m_currentpolygon.Visibility = Visibility.Collapsed;
            }
            m_uiDictionary.Add(guid, m_currentpolygon);
            // Loading rescales but sends no mask update.
            ResetScale();
        }
        #endregion
        #region Ellipse create/load
        /// <summary>
        /// Add the ellipse to the canvas
        /// </summary>
        public void AddEllipse(string guid, int zindex, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {
            if (_resolutionInfo.Width == 3840)
            {
                width = width * 2;
                height = height * 2;
            }

            locationLeft = (_resolutionInfo.Width - width) / 2;
            locationTop = (_resolutionInfo.Height - height) / 2;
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
            double left = Canvas.GetLeft(m_currentellipse);
            double top = Canvas.GetTop(m_currentellipse);

            // Ellipses get their thumbs from AddEllipseThumb rather than per-vertex anchors.
            AddEllipseThumb(m_currentellipse, guid, ZINDEX_THUMB);
            m_uiDictionary.Add(guid, m_currentellipse);
            ResetScale();
            UpdateMask(CommonEnum.MaskingUploadType.Bitmap);
            // After adding, the toolbar switches back to the selector tool.
            toolBar.SelectTools = SelectTools.Selector;
        }
        /// <summary>
        /// Load to the canvas
        /// </summary>
        public void LoadAddEllipse(bool isEnable, string guid, int zindex, bool isInvert, bool isGradation, double gradation, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {

            m_currentellipse = new Ellipse()
            {
                Fill = m_FillColorBrush,
                Width = width,
                Height = height
            };

            if (isInvert)
            {
                m_currentellipse.Fill = m_InvertColorBrush;
            }
            else
            {
                // Here gradation must lie strictly between 0 and 1.
                if (isGradation && gradation < 1 && gradation > 0)
                {
                    #region 蒙版渐变过渡
                    // The ellipse size is truncated to whole pixels for the gradient bitmap.
                    int width1 = (int)width;
                    int height1 = (int)height;
                    Bitmap bitmap1 = null;
                    try
                    {
                        bitmap1 = new Bitmap(width1, height1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                        var bitmapData = bitmap1.LockBits(
                            new System.Drawing.Rectangle(0, 0, bitmap1.Width, bitmap1.Height),
                            System.Drawing.Imaging.ImageLockMode.ReadWrite,
                            bitmap1.PixelFormat);

                        int stride = bitmapData.Stride;
                        OpencvUtilController opencvUtilController = new OpencvUtilController();
                        // Only the bitmap size and gradation are passed, so the blend covers the
                        // ellipse inscribed in the full bitmap, with no point list.
                        opencvUtilController.EllipseMaskBlend(bitmapData.Scan0, width1, height1, stride, gradation);

                        bitmap1.UnlockBits(bitmapData);

                        ImageBrush maskImageBrush1 = new ImageBrush(ConvertBitmapToBitmapSource(bitmap1));
                        // 拼装
                        m_currentellipse.Fill = maskImageBrush1;

                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The GDI bitmap is released even when the blend throws.
                        if (bitmap1 != null)
                        {
                            bitmap1.Dispose();
                            bitmap1 = null;
                        }

                    }

                    #endregion
                }
            }

            m_currentellipse.Tag = guid;
            m_currentellipse.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentellipse);
            Panel.SetZIndex(m_currentellipse, zindex);
            Canvas.SetLeft(m_currentellipse, locationLeft);
            Canvas.SetTop(m_currentellipse, locationTop);
            double left = Canvas.GetLeft(m_currentellipse);
            double top = Canvas.GetTop(m_currentellipse);

            // Thumbs are added before the visibility check, so disabled ellipses still own thumbs.
            AddEllipseThumb(m_currentellipse, guid, ZINDEX_THUMB);
            if (!isEnable)
            {
                m_currentellipse.Visibility = Visibility.Collapsed;
            }
            m_uiDictionary.Add(guid, m_currentellipse);

        }
        #endregion
        #region Image create/load
        /// <summary>
        /// The default image fills the whole _canvas, is added to _canvas with no position and gets
        /// no thumbs; it is kept in m_DefaultImage.
        /// </summary>
        public void AddDefaultImage(ImageSource imageSource, string guid, int zindex, bool isEnable = true)
        {
            Image source = new Image();
            source.Stretch = Stretch.Fill;
            source.Source = imageSource;
            source.Height = _canvas.Height;
            source.Width = _canvas.Width;
            source.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            source.Tag = guid;
            m_DefaultImage = source;
            _canvas.Children.Add(source);
            // The default image does not have a Thumb, so its layer is set here.
            Panel.SetZIndex(source, zindex); // Default image does not have Thumb, adjust the hierarchy here
            if (!isEnable)
            {
                source.Visibility = Visibility.Collapsed;
            }
            m_uiDictionary.Add(guid, source);

        }
        /// <summary>
        /// The display size is chosen in three cases, and the result is then centred on the
        /// resolution.
        /// </summary>
        public void AddImage(BitmapImage bitmapimage, string guid, int zindex)
        {
            Image source = new Image();
            source.Stretch = Stretch.Fill;
            source.Source = bitmapimage;
            // If either pixel dimension is below 8, the image is forced to 8x8, ignoring aspect
            // ratio.
            if (bitmapimage.PixelHeight < 8 || bitmapimage.PixelWidth < 8)
            {
                source.Height = 8;
                source.Width = 8;
            }
            else if (bitmapimage.PixelHeight > _resolutionInfo.Height || bitmapimage.PixelWidth > _resolutionInfo.Width)
            {
                double widthRatio = (double)_resolutionInfo.Width / bitmapimage.PixelWidth;
                double heightRatio = (double)_resolutionInfo.Height / bitmapimage.PixelHeight;
                if (widthRatio < heightRatio)
                {
                    source.Width = _resolutionInfo.Width;
                    source.Height = widthRatio * bitmapimage.PixelHeight;
                }
                else
                {
                    source.Height = _resolutionInfo.Height;
                    source.Width = heightRatio * bitmapimage.PixelWidth;
                }
            }
            else
            {
                // Otherwise the image is shown at its native pixel size.
                source.Height = bitmapimage.PixelHeight;
                source.Width = bitmapimage.PixelWidth;
            }

            source.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            source.Tag = guid;
            m_Canvas.Children.Add(source);
            Panel.SetZIndex(source, zindex);

            // Centring: the 1920x480 example sits at left 0, top (1080-480)/2=300.
            Canvas.SetLeft(source, ((_resolutionInfo.Width - source.Width) / 2));
            Canvas.SetTop(source, ((_resolutionInfo.Height - source.Height) / 2));

            // Image masks get resize thumbs through AddImageThumb.
            AddImageThumb(source, guid);
            m_uiDictionary.Add(guid, source);

            ResetScale();
            UpdateMask(CommonEnum.MaskingUploadType.Bitmap);
            toolBar.SelectTools = SelectTools.Selector;
        }
        /// <summary>
        /// Restores an image mask from its file with its saved size and position.
        /// </summary>
        public void LoadAddImage(bool isEnable, string filename, string guid, int zindex, bool isInvert, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {
            /* Image */
            Image source = new Image();
            source.Stretch = Stretch.Fill;

            BitmapImage bitmapimage = new BitmapImage();
            // If the file is missing, the BitmapImage is never initialised but is still assigned
            // below.
            if (File.Exists(filename))
            {
                // 解决掉第二次读取文件进程被占用个的问题
                bitmapimage.BeginInit();
                // OnLoad decodes the whole image during EndInit. The in-memory copy of the bytes
                // means the file is not held open, so it can be read again later.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                using (Stream stream = new MemoryStream(File.ReadAllBytes(filename)))
                {
                    bitmapimage.StreamSource = stream;
                    bitmapimage.EndInit();
                    // Freezing makes the decoded image immutable after the stream is disposed.
                    bitmapimage.Freeze();
                }

            }
            source.Source = bitmapimage;
            if (isInvert)
            {
                // An inverted mask shows the image returned by InvertIMG instead of the original.
                source.Source = InvertIMG((BitmapSource)source.Source);
            }
            source.Width = width;
            source.Height = height;
            source.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            source.Tag = guid;
            m_Canvas.Children.Add(source);
            Panel.SetZIndex(source, zindex);

            Canvas.SetLeft(source, locationLeft);
            Canvas.SetTop(source, locationTop);
            // The entry with guid "Default" gets no thumbs, matching AddDefaultImage.
            if (!guid.Equals("Default"))
            {
                AddImageThumb(source, guid);
            }
            if (!isEnable)
            {
                source.Visibility = Visibility.Collapsed;
            }
            m_uiDictionary.Add(guid, source);
            ResetScale();
            
        }

        #endregion
        #region Element select
        /// <summary>
        /// Mask selection: the clicked element becomes the current selection and captures the
        /// mouse, and its guid is broadcast.
        /// </summary>
        private void Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            m_currentSeletedUIelement = sender as FrameworkElement;

            if (m_currentSeletedUIelement != null)
            {
                m_currentSeletedUIelement.CaptureMouse();

                // Tag.ToString() throws if the element has no Tag, so the null check below only
                // covers a null string result.
                string tag = m_currentSeletedUIelement.Tag.ToString();
                if (tag != null)
                { 
                    // Listeners registered for MaskSelectedChange receive the selected mask's
                    // guid.
                    WeakReferenceMessenger.Default.Send(tag, MessageToken.MaskSelectedChange);
                }
            }
        }

        /// <summary>
        /// The guid for the current selection is found in one of three ways, and MaskUpdateMarker
        /// is sent with it. If no branch sets it, the argument value is sent unchanged.
        /// </summary>
        private void UpdateSeletecdMask(string guid = "")
        {

            // For the two Bezier control thumbs, the owning anchor is found through
            // m_BezierPoint1.Tag, and that anchor's Tag is the mask guid.
            if (m_currentSeletedUIelement == m_BezierPoint1.Thumb || m_currentSeletedUIelement == m_BezierPoint2.Thumb)
            {
                var tempAnchorPoint = m_anchorPoints.Where(o=> o.Key == m_BezierPoint1.Tag).FirstOrDefault();
                if (tempAnchorPoint != null)
                {
                    guid = tempAnchorPoint.Tag;
                }
            }
            else if (m_currentSeletedUIelement is Thumb)
            {
                // For a vertex thumb, the anchor whose Key matches the thumb's DataContext
                // supplies the mask guid.
                var tempAnchorPoint = m_anchorPoints.Where(o => o.Key == m_currentSeletedUIelement.DataContext)
                    .FirstOrDefault();
                if (tempAnchorPoint != null)
                {
                    guid = tempAnchorPoint.Tag;
                }

            }
            else if (m_currentSeletedUIelement != null)
            {
                // For a shape or image, its own Tag is the guid.
                guid = m_currentSeletedUIelement.Tag.ToString();
            }

            if(guid!= null)
                WeakReferenceMessenger.Default.Send(guid, MessageToken.MaskUpdateMarker);
        }


        #endregion
        #region Polygon Calc
        /// <summary>
        /// Treats each Line as an infinite line, not a segment, so the returned point may lie
        /// outside both segments.
        /// </summary>
        private Point? GetIntersection(Line line1, Line line2)
        {
            // Each line is rewritten as a·x + b·y = c, with a = Y2-Y1, b = X1-X2 and c = a·X1 +
            // b·Y1.
            var p1 = line1.Y2 - line1.Y1;
            var p2 = line1.X1 - line1.X2;
            var p3 = p1 * line1.X1 + p2 * line1.Y1;
            var p4 = line2.Y2 - line2.Y1;
            var p5 = line2.X1 - line2.X2;
            var p6 = p4 * line2.X1 + p5 * line2.Y1;
            // d is the determinant of the two-equation system; zero means the lines are parallel
            // or the same.
            var d = p1 * p5 - p4 * p2;
            // double.Epsilon is the smallest positive double, so only an exactly zero determinant
            // returns null.
            if (Math.Abs(d) < double.Epsilon) return null;
            // Solved by Cramer's rule. Lines (0,0)-(2,2) and (0,2)-(2,0) give a,b,c = 2,-2,0 and
            // -2,-2,-4, so d=-8, x=(0-8)/-8=1 and y=(-8-0)/-8=1, the point (1,1).
            double x = (p5 * p3 - p2 * p6) / d;
            double y = (p1 * p6 - p4 * p3) / d;
            Point pointIntersect = new Point(x, y);
            return pointIntersect;
        }
        #endregion
    }
}
