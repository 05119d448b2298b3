/*
 * Builds the mask elements of the FMP masking panel on the shared canvas and keeps the rest of the
 * panel in step with them. Polygons, ellipses and images are each created either fresh and
 * centred, or rebuilt from saved values. Each element is tagged with its guid, registered in
 * m_uiDictionary and wired to Shape_MouseLeftButtonDown. Polygons also add one AnchorPoint per
 * vertex to m_anchorPoints, with drag thumbs, while ellipses and images get their own thumbs.
 * Selection and edits are announced through WeakReferenceMessenger by guid, and most paths end by
 * calling UpdateMask and ResetScale so the rendered mask follows the new geometry.
 */
#nullable disable
#pragma warning disable CS8073
#pragma warning disable CS0168
#pragma warning disable CS0414
#pragma warning disable CS0219
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using IIAController.Controller;
using log4net;
using Microsoft.Win32;
using Newtonsoft.Json;
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Threading;
using Wpf.Ui.Controls;
using Bitmap = System.Drawing.Bitmap;
using Brushes = System.Windows.Media.Brushes;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
namespace LorviZa.Views.Pages.Object.Device.FMP
{
    public partial class Fmp3DSimMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// While a line-mask thumb moves, finds the anchor whose Key matches the thumb's
        /// DataContext, shows that anchor's cursor, then rebuilds the mask and tells listeners
        /// which mask changed.
        /// </summary>
        private void LineMaskThumb_MouseMove(object sender, MouseEventArgs e)
        {
            Thumb t = (Thumb)sender;
            var point = m_anchorPoints.Where(o => o.Key == t.DataContext.ToString()).Single();
            if (point != null)
            {
                Mouse.SetCursor(point.Cursor);
            }
            UpdateMask();
            UpdateSeletecdMask();
        }

        /// <summary>
        /// The location arguments are recomputed below, so a new polygon is always centred on the
        /// output resolution. On a 3840-wide output the default 576x324 doubles to 1152x648, giving
        /// a left of (3840-1152)/2 = 1344 and, for a 2160 height, a top of (2160-648)/2 = 756.
        /// </summary>
        public void AddPolygon(string guid, int zindex, double width = 576, double height = 324, double locationLeft = 760, double locationTop = 340)
        {
            if (_resolutionInfo.Width == 3840)
            {
                width = 2 * width;
                height = 2 * height;
            }
            locationLeft = (_resolutionInfo.Width - width) / 2;
            locationTop = (_resolutionInfo.Height - height) / 2;
            // Vertices are local to the shape, clockwise from the top-left. There are two control
            // points per vertex: vertex i owns indices 2i-1 and 2i, and vertex 0 owns 0 and the
            // last index, 7. Every control point here sits on its vertex, so each edge starts out
            // straight.
            m_currentpolygon = new CubicBezierPolygon
            {
                Stroke = m_BorderColorBrush,
                Fill = m_FillColorBrush,
                StrokeThickness = 0,
                PointCollection = new ObservableCollection<System.Windows.Point>
                {
                    new System.Windows.Point(0,0),new System.Windows.Point(width,0),new System.Windows.Point(width,height),new System.Windows.Point(0,height)

                },
                ContrlPointCollection= new ObservableCollection<System.Windows.Point>
                {
                    new System.Windows.Point(0,0),new System.Windows.Point(width,0),new System.Windows.Point(width,0),new System.Windows.Point(width,height)
                    ,new System.Windows.Point(width,height),new System.Windows.Point(0,height),new System.Windows.Point(0,height)
                    ,new System.Windows.Point(0,0)
                }
            };
            m_currentpolygon.Tag = guid;
            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentpolygon);
            Panel.SetZIndex(m_currentpolygon, zindex);
            Canvas.SetLeft(m_currentpolygon, locationLeft);
            Canvas.SetTop(m_currentpolygon, locationTop);
            // Reading the position back gives the canvas offset that turns local vertices into
            // canvas coordinates for the anchors.
            var left = Canvas.GetLeft(m_currentpolygon);
            var top = Canvas.GetTop(m_currentpolygon);
            foreach (var point in m_currentpolygon.PointCollection)
            {

                AnchorPoint p = new AnchorPoint(left + point.X, top + point.Y, AnchorPointType.None, guid, zindex, "");
                m_anchorPoints.Add(p);
            }
            // Selects this mask's anchors by guid, so only anchors tagged with this polygon get
            // thumbs here.
            foreach (var p in m_anchorPoints.Where(o => o.Tag == guid).ToList())
            {
                var thumb = p.Draw();
                // Thumbs are created hidden and stay so until something else changes their
                // visibility.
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
            // The mask is registered only after its anchors and thumbs exist, so lookups by guid
            // find a complete mask.
            m_uiDictionary.Add(guid, m_currentpolygon);
            UpdateMask();
        }


        /// <summary>
        /// Rebuilds a saved polygon. Its vertices and control points come in as integer
        /// System.Drawing points and are placed at the saved output position, with no centring or
        /// resolution scaling.
        /// </summary>
        public void LoadAddPolygon(bool isEnable, string guid, int zindex, bool isInvert, bool isGradation, double gradation,
            ObservableCollection<System.Drawing.Point> pointCollection, ObservableCollection<System.Drawing.Point> contrlPointCollection,
            double outputleft, double outputtop)
        {

            m_currentpolygon = new CubicBezierPolygon
            {
                Fill = m_FillColorBrush
            };

            ObservableCollection<System.Windows.Point> points = new ObservableCollection<System.Windows.Point>();
            foreach (var point in pointCollection)
            {
                points.Add(new System.Windows.Point(point.X, point.Y));
            }
            ObservableCollection<System.Windows.Point> contrlpoints = new ObservableCollection<System.Windows.Point>();
            foreach (var point in contrlPointCollection)
            {
                contrlpoints.Add(new System.Windows.Point(point.X, point.Y));
            }
            m_currentpolygon.PointCollection = points;
            m_currentpolygon.ContrlPointCollection = contrlpoints;
            // Inversion wins over gradation. The gradient fill is built only when gradation is
            // above 0 and at most 1; otherwise the plain fill brush stays.
            if (isInvert)
            {
                m_currentpolygon.Fill = m_InvertColorBrush;
            }
            else if (isGradation && gradation <= 1 && gradation > 0)
            {
                // Refreshes the shape first so the bounding rectangle is measured on the current
                // points. That rectangle, truncated to whole pixels, sets the bitmap size and the
                // point set the blend draws.
                m_currentpolygon.Refresh(true);
                var rectObj = m_currentpolygon.GetboundRectWidthHeight();
                var width = (int)rectObj.width;
                var height = (int)rectObj.height;
                Bitmap b = null;
                try
                {

                    // The bitmap is locked so the native blend can write straight into its pixel
                    // memory. Stride is the byte length of one row, e.g. 400 for a 100-pixel-wide
                    // 32-bit row.
                    b = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    System.Drawing.Imaging.BitmapData bData = b.LockBits(new System.Drawing.Rectangle(0, 0, b.Width, b.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, b.PixelFormat);
                    // Bitmap image data size
                    int bitmapData = bData.Stride;
                    OpencvUtilController op = new OpencvUtilController();
                    op.PolygonMaskBlend(bData.Scan0, width, height, bitmapData, rectObj.drawingPointCollection, gradation);
                    // Pixels must be unlocked before the bitmap is converted into the WPF brush.
                    b.UnlockBits(bData);
                    m_currentpolygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(b));
                }
                catch { }
                finally
                {
                    // Any exception leaves the earlier fill in place. The bitmap is disposed
                    // whether or not the brush was built.
                    if (b != null)
                    {
                        b.Dispose();
                        b = null;
                    }
                }
            }
            m_currentpolygon.Tag = guid;
            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentpolygon);
            Panel.SetZIndex(m_currentpolygon, zindex);
            Canvas.SetLeft(m_currentpolygon, outputleft);
            Canvas.SetTop(m_currentpolygon, outputtop);
            var left = Canvas.GetLeft(m_currentpolygon);
            var top = Canvas.GetTop(m_currentpolygon);
            // One anchor per saved vertex, offset by the element's canvas position as in
            // AddPolygon.
            for (int i = 0; i < m_currentpolygon.PointCollection.Count; i++)
            {

                AnchorPoint AnchorPoint = new AnchorPoint(left + m_currentpolygon.PointCollection[i].X, top + m_currentpolygon.PointCollection[i].Y, AnchorPointType.None, guid, zindex, "");
                m_anchorPoints.Add(AnchorPoint);
            }
            var selectanchorpoints = m_anchorPoints.Where(c => c.Tag == guid).ToList();
            for (int i = 0; i < selectanchorpoints.Count(); i++)
            {
                var thumb = selectanchorpoints[i].Draw();
                thumb.Visibility = Visibility.Hidden;
                thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                AddContentMenu(thumb);
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                // A vertex turns Bezier editing on when either of its two control points differs
                // from it. Vertex 0 compares against index 0 and the last index, 2n-1. Any other
                // vertex i compares against 2i and 2i-1: with four vertices, vertex 2 checks
                // indices 4 and 3.
                if (i == 0)
                {
                    if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[0] || m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[selectanchorpoints.Count() * 2 - 1])
                        selectanchorpoints[i].IsEnableBezier = true;
                }
                else
                {
                    if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[i * 2] || m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[i * 2 - 1])
                        selectanchorpoints[i].IsEnableBezier = true;
                }

                m_Canvas.Children.Add(thumb);
            }
            // A disabled mask is still built, registered and given anchors; only its shape is
            // collapsed.
            if (!isEnable)
            {
                m_currentpolygon.Visibility = Visibility.Collapsed;
            }
            m_uiDictionary.Add(guid, m_currentpolygon);
            // This path ends with ResetScale alone, without ResetThumb or UpdateMask as in
            // AddPolygon.
            ResetScale();
        }

        /// <summary>
        /// Like AddPolygon, the passed location is replaced by a centred one. The 800x400 default
        /// doubles to 1600x800 on a 3840-wide output.
        /// </summary>
        public void AddEllipse(string guid, int zindex, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {
            if (_resolutionInfo.Width == 3840)
            {
                width = 2 * width;
                height = 2 * height;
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
            var left = Canvas.GetLeft(m_currentellipse);
            var top = Canvas.GetTop(m_currentellipse);
            // Thumbs are added after the ellipse is placed, since they are laid out from its
            // position.
            AddEllipseThumb(m_currentellipse, guid, zindex);
            m_uiDictionary.Add(guid, m_currentellipse);
            ResetScale();
            UpdateMask();
            // Switches the toolbar back to the selector once the new ellipse exists.
            toolBar.SelectTools = SelectTools.Selector;
        }
        /// <summary>
        /// Rebuilds a saved ellipse at its stored size and position, with no centring or resolution
        /// scaling.
        /// </summary>
        public void LoadAddEllipse(bool isEnable, string guid, int zindex, bool isInvert, bool isGradation,
            double gradation, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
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
            else if (isGradation && gradation < 1 && gradation > 0)
            {

                // The gradient bitmap matches the ellipse size, cut to whole pixels. The native
                // blend then draws the faded ellipse into that buffer.
                var bitmapWidth = (int)width;
                var bitmapHeight = (int)height;
                Bitmap b = null;
                try
                {
                    b = new Bitmap(bitmapWidth, bitmapHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    System.Drawing.Imaging.BitmapData bData = b.LockBits(new System.Drawing.Rectangle(0, 0, b.Width, b.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, b.PixelFormat);
                    // Bitmap image data size
                    int bitmapData = bData.Stride;
                    OpencvUtilController op = new OpencvUtilController();
                    op.EllipseMaskBlend(bData.Scan0, bitmapWidth, bitmapHeight, bitmapData, gradation);
                    b.UnlockBits(bData);
                    m_currentellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(b));
                }
                catch { }
                finally
                {
                    if (b != null)
                    {
                        b.Dispose();
                        b = null;
                    }
                }
            }
            m_currentellipse.Tag = guid;
            m_currentellipse.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentellipse);
            Panel.SetZIndex(m_currentellipse, zindex);
            Canvas.SetLeft(m_currentellipse, locationLeft);
            Canvas.SetTop(m_currentellipse, locationTop);
            var left = Canvas.GetLeft(m_currentellipse);
            var top = Canvas.GetTop(m_currentellipse);
            AddEllipseThumb(m_currentellipse, guid, zindex);
            if (!isEnable)
            {
                m_currentellipse.Visibility = Visibility.Collapsed;
            }
            m_uiDictionary.Add(guid, m_currentellipse);
        }
        /// <summary>
        /// Builds the default full-canvas image. It is stretched to _canvas's size and kept in
        /// m_DefaultImage, with no thumbs and no explicit position.
        /// </summary>
        public void AddDefaultImage(BitmapImage bitmapimage, string guid, int zindex, bool isEnable = true)
        {
            var img = new Image();
            img.Stretch = Stretch.Fill;
            img.Source = bitmapimage;
            img.Height = _canvas.Height;
            img.Width = _canvas.Width;
            img.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            img.Tag = guid;
            m_DefaultImage = img;
            _canvas.Children.Add(img);
            Panel.SetZIndex(img, zindex);
            if (!isEnable)
            {
                // A disabled default image stays registered but collapsed.
                img.Visibility = Visibility.Collapsed;
            }
            m_uiDictionary.Add(guid, img);
        }

        /// <summary>
        /// Sizes a new image by three cases: smaller than 8 pixels in either dimension becomes 8x8.
        /// Larger than the output resolution is shrunk to fit, keeping its aspect ratio. Anything
        /// else keeps its pixel size.
        /// </summary>
        public void AddImage(BitmapImage bitmapimage, string guid, int zindex)
        {

            var image = new Image();
            image.Stretch = Stretch.Fill;
            image.Source = bitmapimage;
            if (bitmapimage.PixelHeight < 8 || bitmapimage.PixelWidth < 8)
            {
                image.Height = 8;
                image.Width = 8;
            }
            else if (bitmapimage.PixelHeight > _resolutionInfo.Height || bitmapimage.PixelWidth > _resolutionInfo.Width)
            {
                // The smaller ratio limits the fit. A 7680x2160 image on a 3840x2160 output gives
                // 0.5 horizontally and 1 vertically, so it becomes 3840x1080.
                var horizontal = _resolutionInfo.Width / (double)bitmapimage.PixelWidth;
                var vertical = _resolutionInfo.Height / (double)bitmapimage.PixelHeight;
                if (horizontal < vertical)
                {
                    image.Width = _resolutionInfo.Width;
                    image.Height = horizontal * bitmapimage.PixelHeight;
                }
                else
                {
                    image.Height = _resolutionInfo.Height;
                    image.Width = vertical * bitmapimage.PixelWidth;
                }
            }
            else
            {
                image.Height = bitmapimage.PixelHeight;
                image.Width = bitmapimage.PixelWidth;
            }
            image.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            image.Tag = guid;
            m_Canvas.Children.Add(image);
            Panel.SetZIndex(image, zindex);
            // Centres the image on the output resolution using the size chosen above.
            Canvas.SetLeft(image, (_resolutionInfo.Width - image.Width) / 2);
            Canvas.SetTop(image, (_resolutionInfo.Height - image.Height) / 2);
            AddImageThumb(image, guid);
            m_uiDictionary.Add(guid, image);
            ResetScale();
            UpdateMask();
            toolBar.SelectTools = SelectTools.Selector;
        }
        /// <summary>
        /// Rebuilds a saved image from a file at its stored size and position. If the file is
        /// missing, the BitmapImage is left without a source.
        /// </summary>
        public void LoadAddImage(bool isEnable, string filename, string guid, int zindex, bool isInvert, double width = 800, double height = 400, double locationLeft = 140, double locationTop = 85)
        {

            var image = new Image();
            image.Stretch = Stretch.Fill;
            var bitmapimage = new BitmapImage();
            if (File.Exists(filename))
            {
                bitmapimage.BeginInit();
                // OnLoad decodes everything during EndInit, so the in-memory stream can be closed
                // right away. Reading the bytes first means the file itself is not held open.
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                using (Stream stream = new MemoryStream(File.ReadAllBytes(filename)))
                {
                    bitmapimage.StreamSource = stream;
                    bitmapimage.EndInit();
                    // Freezing makes the loaded bitmap read-only.
                    bitmapimage.Freeze();
                }
            }
            image.Source = bitmapimage;
            if (isInvert)
            {
                // InvertIMG is given the loaded bitmap, and its result replaces the image source.
                image.Source = InvertIMG((BitmapSource)image.Source);
            }
            image.Width = width;
            image.Height = height;
            image.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            image.Tag = guid;
            m_Canvas.Children.Add(image);
            Panel.SetZIndex(image, zindex);
            Canvas.SetLeft(image, locationLeft);
            Canvas.SetTop(image, locationTop);
            // The image tagged "Default" gets no thumbs.
            if (!guid.Equals("Default"))
            {
                AddImageThumb(image, guid);
            }
            if (!isEnable)
            {
                image.Visibility = Visibility.Collapsed;
            }
            m_uiDictionary.Add(guid, image);
            ResetScale();
        }

        /// <summary>
        /// Stores the clicked element as the current selection and captures the mouse so later move
        /// events reach it. It then broadcasts the element's guid with MaskSelectedChange.
        /// </summary>
        private void Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_currentSeletedUIelement = sender as FrameworkElement;
            if (m_currentSeletedUIelement != null)
            {
                m_currentSeletedUIelement.CaptureMouse();
                string guid = m_currentSeletedUIelement.Tag.ToString();
                if (guid != null)
                {
                    WeakReferenceMessenger.Default.Send(guid, MessageToken.MaskSelectedChange);
                }

            }
        }
        /// <summary>
        /// Works out which mask owns the current selection and broadcasts its guid with
        /// MaskUpdateMarker. If nothing matches, the guid passed in, or its empty default, is sent.
        /// </summary>
        private void UpdateSeletecdMask(string guid="")
        {
            // For the two Bezier handle thumbs, the owner is the anchor whose Key equals
            // m_BezierPoint1's Tag; that anchor's Tag is the mask guid.
            if (m_currentSeletedUIelement == m_BezierPoint1.Thumb || m_currentSeletedUIelement == m_BezierPoint2.Thumb)
            {
                var thumb = m_anchorPoints.Where(o => o.Key == m_BezierPoint1.Tag).FirstOrDefault();
                if (thumb != null)
                {
                    guid = thumb.Tag;
                }
            }
            else if (m_currentSeletedUIelement is Thumb)
            {
                var thumb = m_anchorPoints.Where(o => o.Key == m_currentSeletedUIelement.DataContext).FirstOrDefault();
                if (thumb != null)
                {
                    guid = thumb.Tag;
                }
            }
            else if(m_currentSeletedUIelement!=null)
            {
                guid = m_currentSeletedUIelement.Tag.ToString();
            }
            if (guid != null)
            {
                WeakReferenceMessenger.Default.Send<string, string>(guid, MessageToken.MaskUpdateMarker);
            }
        }



        //Setting mask for select ways,table or polygon
        public void SetMaskInvert(string guid, bool isInvert, bool isGradation, double gradation)
        {
            // An unknown guid changes nothing, but the mask is still rebuilt at the end.
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement element = m_uiDictionary[guid];
                if (element is Shape)
                {

                    var shape = element as Shape;
                    if (shape != null)
                    {
                        // For shapes, inversion wins, then gradation, then the plain fill. With
                        // gradation on, only polygons and ellipses are changed; any other shape
                        // keeps its current fill.
                        if (isInvert)
                        {
                            shape.Fill = m_InvertColorBrush;
                        }
                        else if (isGradation)
                        {
                            if (element is CubicBezierPolygon)
                            {
                                // The blend helpers receive the gradation value and true, and
                                // rebuild the gradient fill of the given shape.
                                PolygonBlend((CubicBezierPolygon)element, gradation, true);

                            }
                            else if (element is Ellipse)
                            {
                                EllipseBlend((Ellipse)element, gradation, true);
                            }
                        }
                        else
                        {
                            shape.Fill = m_FillColorBrush;
                        }
                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation("C:\\Work\\SVN\\VSS\\v2.2\\prototype-app_release\\Source\\App\\IntegratedImageAdjust\\Views\\Pages\\Object\\Device\\FMP\\Fmp3DSimMaskingAdjustPanel.xaml.cs", "SetMaskInvert", 1819);
                            throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
                else
                {
                    // For images, the source is passed through InvertIMG on every call, whatever
                    // the flags say.
                    var image = element as Image;
                    if (image != null)
                    {
                        image.Source = InvertIMG(image.Source as BitmapSource);
                    }
                    else
                    {
                        // An element that is neither a shape nor an image is logged as an error
                        // instead of throwing to the caller.
                        try
                        {
                            DebugInfo.GetLocation("C:\\Work\\SVN\\VSS\\v2.2\\prototype-app_release\\Source\\App\\IntegratedImageAdjust\\Views\\Pages\\Object\\Device\\FMP\\Fmp3DSimMaskingAdjustPanel.xaml.cs", "SetMaskInvert", 1841);
                            throw new InvalidOperationException(DebugInfo.FormatMessage("image is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
            }
            // Rebuilds the combined mask so the new fill or image takes effect.
            UpdateMask();
        }
    }
}
