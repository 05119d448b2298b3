/*
 * Builds the mask layers shown on the mask canvas: cubic-Bezier polygons, ellipses and images.
 * Each is created either with default, centred geometry from a user action or from saved
 * parameters when a mask set is loaded, and its fill can be changed later when its invert or
 * gradation settings change. Every mask element carries its guid in Tag and is registered in
 * m_uiDictionary under that guid. Polygons also push one AnchorPoint per vertex into the shared
 * m_anchorPoints list, each drawn as a hidden Thumb wired to the drag handlers; ellipses and
 * images get their thumbs from AddEllipseThumb and AddImageThumb. Clicking a mask records it in
 * m_currentSeletedUIelement and broadcasts its guid through WeakReferenceMessenger, and
 * UpdateSeletecdMask later works out the guid of whatever is selected and broadcasts a marker
 * update.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System;
using System.Buffers.Text;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection.Metadata;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Wpf.Ui.Controls;
using Cursor = System.Windows.Input.Cursor;
using Cursors = System.Windows.Input.Cursors;
using Ellipse = System.Windows.Shapes.Ellipse;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using UserControl = System.Windows.Controls.UserControl;
using Point = System.Windows.Point;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// MaskingAdjustPanel.xaml 的交互逻辑
    /// </summary>
    public partial class FmpMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Finds the anchor whose Key equals the thumb's DataContext text and shows that anchor's
        /// cursor while the pointer moves. Single throws unless exactly one anchor matches. The
        /// mask is then rebuilt and the owning mask's marker is refreshed.
        /// </summary>
        private void LineMaskThumb_MouseMove(object sender, MouseEventArgs e)
        {
            var thumb = (Thumb)sender;
            var m_selectedThumb = m_anchorPoints.Where(o => o.Key == ((FrameworkElement)sender).DataContext.ToString()).Single();
            if (m_selectedThumb != null)
            {
                Mouse.SetCursor(m_selectedThumb.Cursor);
            }

            this.UpdateMask();
            UpdateSeletecdMask();
        }

        /// <summary>
        /// Creates an axis-aligned rectangle polygon centred in the output resolution, so the
        /// location arguments are always overwritten. For a 1920-wide, 1080-high resolution the
        /// default 576x324 box lands at left (1920-576)/2 = 672 and top (1080-324)/2 = 378. When
        /// the width is 3840, the box is first doubled to 1152x648.
        /// </summary>
        public void AddPolygon(string guid, int zindex,
          double width = 576, double height = 324, double locationLeft = 760, double locationTop = 340)
        {
            if (_resolutionInfo.Width == 3840)
            {
                width *= 2;
                height *= 2;
            }
            locationLeft = (_resolutionInfo.Width - width) / 2;
            locationTop = (_resolutionInfo.Height - height) / 2;
            // Vertices are in the polygon's local coordinates. The eight control points hold two
            // per vertex: vertex i is paired with indices 2i-1 and 2i, and vertex 0 with indices 0
            // and 7. Because every control point equals its vertex, all four edges start out
            // straight; LoadAddPolygon relies on this same layout.
            m_currentpolygon = new CubicBezierPolygon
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
                ContrlPointCollection = new ObservableCollection<Point>()
                {
                    new Point(0, 0),
                    new Point(width, 0),
                    new Point(width, 0),
                    new Point(width, height),
                    new Point(width, height),
                    new Point(0, height),
                    new Point(0, height),
                    new Point(0, 0),
                },
                Tag = guid,
            };
            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            // The polygon is added to the canvas first and then positioned; the Left and Top read
            // back just below are the centred values set here.
            m_Canvas.Children.Add(m_currentpolygon);

            Canvas.SetZIndex(m_currentpolygon, zindex);
            Canvas.SetLeft(m_currentpolygon, locationLeft);
            Canvas.SetTop(m_currentpolygon, locationTop);

            double left = Canvas.GetLeft(m_currentpolygon); ;
            double top = Canvas.GetTop(m_currentpolygon);

            // Each anchor is placed in canvas coordinates as the polygon's offset plus the local
            // vertex. For the 1920x1080 example, vertex (576, 324) becomes (1248, 702).
            foreach (var point in m_currentpolygon.PointCollection)
            {
                var anchor = new AnchorPoint(
                   left + point.X,
                   top + point.Y,
                   AnchorPointType.None,
                   guid,
                   zindex);

                m_anchorPoints.Add(anchor);
            }

            // Selects the anchors of this polygon by guid, in insertion order, so thumb i belongs
            // to vertex i.
            var points = m_anchorPoints.Where(c => c.Tag == guid).ToList();
            for (var i = 0; i < points.Count; i++)
            {
                var thumb = points[i].Draw();
                // Thumbs start hidden. Each gets right-click, left-click preview and the
                // polygon-specific move and drag handlers, plus a context menu.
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

            // Registration under the guid is how SetMaskInvert and the selection code find this
            // polygon later.
            m_uiDictionary.Add(guid, m_currentpolygon);
            UpdateMask();
        }

        /// <summary>
        /// 加载Polygon
        /// </summary>
        public void LoadAddPolygon(bool isEnable,string guid, int zindex, bool isInvert, bool isGradation, double gradation
            , ObservableCollection<System.Drawing.Point> pointCollection,ObservableCollection<System.Drawing.Point> contrlPointCollection
            , double outputleft,double outputtop)
        {
            // Rebuilds a saved polygon from integer System.Drawing points at the stored canvas
            // position, with no centring and no resolution scaling. Fill priority is invert first,
            // then gradation, then the plain fill brush.
            m_currentpolygon = new CubicBezierPolygon
            {
                Fill = m_FillColorBrush,
            };
            // The saved integer coordinates are copied into WPF Points. Both collections keep
            // their saved order, which the control-point index checks further down depend on.
            ObservableCollection<System.Windows.Point> pc = new ObservableCollection<System.Windows.Point>();
            foreach(var point in pointCollection)
            {
                pc.Add(new Point(point.X,point.Y));
            }
            ObservableCollection<System.Windows.Point> cpc = new ObservableCollection<System.Windows.Point>();
            foreach (var point in contrlPointCollection)
            {
                cpc.Add(new Point(point.X, point.Y));
            }
            m_currentpolygon.PointCollection = pc;
            m_currentpolygon.ContrlPointCollection = cpc;

            // A gradation fill is built only when 0 < gradation <= 1; any other value keeps
            // m_FillColorBrush.
            if (isInvert)
            {
                m_currentpolygon.Fill = m_InvertColorBrush;
            }
            else if (isGradation && gradation <= 1 && gradation > 0)
            {
                // The polygon is refreshed before its bound values are read. Item1 and Item2 give
                // the bitmap size, truncated to int, and Item4 is passed on to the blend routine.
                m_currentpolygon.Refresh(true);
                var rect = this.m_currentpolygon.GetboundRectWidthHeight();
                int width = (int)rect.Item1;
                int height = (int)rect.Item2;
                Bitmap bitmap = null;
                try
                {
                    bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                    BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                    int stride = bitmapData.Stride;
                    // The blend routine writes ARGB pixels straight into the locked buffer, using
                    // the row stride reported by LockBits. The bitmap is unlocked before it is
                    // converted into the ImageBrush source.
                    new OpencvUtilController().PolygonMaskBlend(bitmapData.Scan0, width, height, stride, rect.Item4, gradation);

                    bitmap.UnlockBits(bitmapData);
                    m_currentpolygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bitmap));
                }
                catch
                {
                    
                }
                finally
                {
                    // The bitmap is disposed whether or not the blend succeeded. If any step
                    // throws, the empty catch leaves the fill set earlier in place.
                    if (bitmap != null)
                    {
                        bitmap.Dispose();
                        bitmap = null;
                    }
                }
            }

            m_currentpolygon.Tag = guid;

            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentpolygon);

            Canvas.SetZIndex(m_currentpolygon, zindex);
            // The saved output offsets are used as they are, and the same values become the base
            // for the anchor coordinates.
            Canvas.SetLeft(m_currentpolygon, outputleft);
            Canvas.SetTop(m_currentpolygon, outputtop);
            var left = outputleft;
            var top = outputtop;

            for (var i = 0; i < m_currentpolygon.PointCollection.Count; i++)
            {
                var anchor = new AnchorPoint(
                   left + m_currentpolygon.PointCollection[i].X,
                   top + m_currentpolygon.PointCollection[i].Y,
                   AnchorPointType.None,
                   guid,
                   zindex);
                m_anchorPoints.Add(anchor);
            }

            var points = m_anchorPoints.Where(c => c.Tag == guid).ToList();
            for (var i = 0; i < points.Count; i++)
            {
                var thumb = points[i].Draw();
                thumb.Visibility = Visibility.Hidden;
                thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                AddContentMenu(thumb);

                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;

                // A vertex is flagged as a Bezier point when either of its two control points
                // differs from it. Vertex 0 compares against control index 0 and the last index,
                // points.Count*2-1, which is 7 for four vertices. Vertex 2 compares against
                // indices 4 and 3. These indices assume the control collection holds exactly two
                // entries per vertex.
                if (i == 0)
                {
                    if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[0] ||
                        m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[points.Count * 2 - 1])
                    {
                        points[i].IsEnableBezier = true;
                    }
                }
                else
                {
                    if (m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[2 * i] ||
                    m_currentpolygon.PointCollection[i] != m_currentpolygon.ContrlPointCollection[2 * i - 1])
                    {
                        points[i].IsEnableBezier = true;
                    }
                }

                m_Canvas.Children.Add(thumb);
            }

            // A disabled mask is collapsed, but it is still on the canvas with its thumbs and
            // stays registered, so it can be shown again later.
            if(!isEnable)
            {
                m_currentpolygon.Visibility = Visibility.Collapsed;
            }

            m_uiDictionary.Add(guid, m_currentpolygon);

            // The loaded polygon is scaled to the view model's current zoom; UpdateMask is not
            // called here.
            ResetScale(m_ViewModel.Scale);
        }

        /// <summary>
        /// Creates an ellipse centred in the output resolution. For 1920x1080 the default 800x400
        /// ellipse sits at left (1920-800)/2 = 560 and top (1080-400)/2 = 340. At width 3840 it is
        /// doubled to 1600x800 before centring.
        /// </summary>
        public void AddEllipse(string guid, int zindex, double width = 800, double height = 400,
                               double locationLeft = 140, double locationTop = 85)
        {
            if (_resolutionInfo.Width == 3840)
            {
                width *= 2;
                height *= 2;
            }

            locationLeft = (_resolutionInfo.Width - width) / 2;
            locationTop = (_resolutionInfo.Height - height) / 2;

            m_currentellipse = new Ellipse
            {
                Fill = m_FillColorBrush,
                Width = width,
                Height = height,
                Tag = guid,
            };
            m_currentellipse.MouseLeftButtonDown +=
                this.Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentellipse);

            Canvas.SetZIndex(m_currentellipse, zindex);
            Canvas.SetLeft(m_currentellipse, locationLeft);
            Canvas.SetTop(m_currentellipse, locationTop);
            
            // Thumbs are added once the ellipse has its final position.
            AddEllipseThumb(m_currentellipse, guid, zindex);

            m_uiDictionary.Add(guid, m_currentellipse);
            ResetScale(m_ViewModel.Scale);
            UpdateMask();
            // After the ellipse is added, the toolbar returns to the selector tool.
            toolBar.SelectTools = SelectTools.Selector;
        }

        /// <summary>
        /// Rebuilds a saved ellipse at its stored size and position. Unlike the polygon loader, the
        /// gradation fill here needs 0 &lt; gradation &lt; 1, so a gradation of exactly 1 keeps the
        /// solid fill.
        /// </summary>
        public void LoadAddEllipse(bool isEnable,string guid, int zindex, bool isInvert, bool isGradation, double gradation, double width = 800, double height = 400,
                               double locationLeft = 140, double locationTop = 85)
        {
            m_currentellipse = new Ellipse
            {
                Fill = m_FillColorBrush,
                Width = width,
                Height = height,
            };
            if(isInvert)
            {
                m_currentellipse.Fill = m_InvertColorBrush;
            }
            else if (isGradation  && gradation < 1 && gradation > 0)
            {
                // The gradation bitmap matches the ellipse's size, truncated to whole pixels;
                // EllipseMaskBlend fills it through the locked buffer.
                int bitmapWidth = (int)width;
                int bitmapHeight = (int)height;
                Bitmap bitmap = null;
                try
                {
                    bitmap = new Bitmap(bitmapWidth, bitmapHeight, PixelFormat.Format32bppArgb);
                    BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                    int stride = bitmapData.Stride;
                    new OpencvUtilController().EllipseMaskBlend(bitmapData.Scan0, bitmapWidth, bitmapHeight, stride, gradation);

                    bitmap.UnlockBits(bitmapData);
                    m_currentellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bitmap));

                }
                catch
                {
                   
                }
                finally
                {
                    // The bitmap is disposed on every path; a failure in the blend leaves the fill
                    // chosen above.
                    if (bitmap != null)
                    {
                        bitmap.Dispose();
                        bitmap = null;
                    }
                }

            }
            m_currentellipse.Tag = guid;
            m_currentellipse.MouseLeftButtonDown +=
                this.Shape_MouseLeftButtonDown;
            m_Canvas.Children.Add(m_currentellipse);

            Canvas.SetZIndex(m_currentellipse, zindex);
            Canvas.SetLeft(m_currentellipse, locationLeft);
            Canvas.SetTop(m_currentellipse, locationTop);

            AddEllipseThumb(m_currentellipse, guid, zindex);

            // As with polygons, a disabled ellipse is collapsed but still registered under its
            // guid.
            if (!isEnable)
            {
                m_currentellipse.Visibility = Visibility.Collapsed;
            }

            m_uiDictionary.Add(guid, m_currentellipse);
        }

        /// <summary>
        /// Places the base image on _canvas, sized to that canvas, with no position, thumbs or
        /// scale reset. It is also kept in m_DefaultImage for later use.
        /// </summary>
        public void AddDefaultImage(System.Windows.Media.Imaging.BitmapImage bitmapimage, string guid, int zindex,bool isEnable = true)
        {
            var image = new System.Windows.Controls.Image();
            image.Stretch = Stretch.Uniform;
            image.Source = bitmapimage;
            image.Height = _canvas.Height;
            image.Width = _canvas.Width;
            image.MouseLeftButtonDown +=
                this.Shape_MouseLeftButtonDown;
            image.Tag = guid;
            this.m_DefaultImage = image;

            _canvas.Children.Add(image);
            Canvas.SetZIndex(image, zindex);

            if (!isEnable)
            {
                image.Visibility = Visibility.Collapsed;
            }


            m_uiDictionary.Add(guid, image);
        }

        /// <summary>
        /// Adds an image mask centred in the output resolution. An image under 8 pixels on either
        /// side is forced to 8x8. One larger than the resolution is fitted inside it with its
        /// aspect ratio kept. Any other image keeps its pixel size.
        /// </summary>
        public void AddImage(System.Windows.Media.Imaging.BitmapImage bitmapimage, string guid, int zindex)
        {
            var image = new System.Windows.Controls.Image();
            image.Stretch = Stretch.Uniform;
            image.Source = bitmapimage;

            if (bitmapimage.PixelHeight < 8 || bitmapimage.PixelWidth < 8)
            {
                image.Height = 8;
                image.Width = 8;
            }
            else if (bitmapimage.PixelHeight > _resolutionInfo.Height || bitmapimage.PixelWidth > _resolutionInfo.Width)
            {
                // The smaller factor decides which side fills the resolution. For a 3000x1000
                // image on 1920x1080, widthFactor is 0.64 and heightFactor is 1.08, so the image
                // becomes 1920 wide and 640 high.
                double widthFactor = (double)_resolutionInfo.Width / bitmapimage.PixelWidth;
                double heightFactor = (double)_resolutionInfo.Height / bitmapimage.PixelHeight;
                if (widthFactor < heightFactor)
                {
                    image.Width = _resolutionInfo.Width;
                    image.Height = widthFactor * bitmapimage.PixelHeight;
                }
                else
                {
                    image.Height = _resolutionInfo.Height;
                    image.Width = heightFactor * bitmapimage.PixelWidth;
                }
            }
            else
            {
                image.Height = bitmapimage.PixelHeight;
                image.Width = bitmapimage.PixelWidth;
            }


            image.MouseLeftButtonDown +=
                this.Shape_MouseLeftButtonDown;
            image.Tag = guid;
            m_Canvas.Children.Add(image);
            Canvas.SetZIndex(image, zindex);
            // Centring uses the final display size. In the example above, left is 0 and top is
            // (1080-640)/2 = 220.
            Canvas.SetLeft(image, (_resolutionInfo.Width - image.Width) / 2);
            Canvas.SetTop(image, (_resolutionInfo.Height - image.Height) / 2);

            AddImageThumb(image, guid);
            m_uiDictionary.Add(guid, image);
            ResetScale(m_ViewModel.Scale);
            UpdateMask();
            toolBar.SelectTools = SelectTools.Selector;
        }

        /// <summary>
        /// Rebuilds a saved image mask from a file at its stored size and position. If the file
        /// does not exist, no image data is loaded into the BitmapImage.
        /// </summary>
        public void LoadAddImage(bool isEnable,string filename, string guid, int zindex,bool isInvert, double width = 800, double height = 400,
                               double locationLeft = 140, double locationTop = 85)
        {
            var image = new System.Windows.Controls.Image();
            image.Stretch = Stretch.Uniform;
            BitmapImage bitmapImage = new BitmapImage();
            
            if (File.Exists(filename))
            {
                // OnLoad caching decodes all data during EndInit, so the memory stream can be
                // disposed at the end of the using block. Because the file is read fully into
                // memory, no handle to it stays open.
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                using (var stream = new MemoryStream(File.ReadAllBytes(filename)))
                {
                    bitmapImage.StreamSource = stream;
                    bitmapImage.EndInit();
                    // Freezing makes the loaded image read-only.
                    bitmapImage.Freeze();
                }


            }
            image.Source = bitmapImage;
            // A saved inverted image is restored by running InvertIMG over the loaded source.
            if(isInvert)
            {
                image.Source = InvertIMG((BitmapSource)image.Source );
            }

            image.Width = width;
            image.Height = height;
            image.MouseLeftButtonDown +=
                this.Shape_MouseLeftButtonDown;
            image.Tag = guid;
            m_Canvas.Children.Add(image);

            Canvas.SetZIndex(image, zindex);
            Canvas.SetLeft(image, locationLeft);
            Canvas.SetTop(image, locationTop);
            // The mask with guid "Default" gets no resize thumbs; every other image mask does.
            if(!guid.Equals("Default"))
            {

                AddImageThumb(image, guid);
            }

            if (!isEnable)
            {
                image.Visibility = Visibility.Collapsed;
            }

            m_uiDictionary.Add(guid, image);

            ResetScale(m_ViewModel.Scale);
        }

        /// <summary>
        /// Makes the clicked mask element the current selection and captures the mouse, so later
        /// move and release events keep reaching it while the pointer is outside it. The mask's
        /// guid is then sent with the MaskSelectedChange token.
        /// </summary>
        private void Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_currentSeletedUIelement = sender as FrameworkElement;
            if (m_currentSeletedUIelement != null)
            {
                m_currentSeletedUIelement.CaptureMouse();

                var guid = m_currentSeletedUIelement.Tag.ToString();
                if (guid != null)
                {
                    WeakReferenceMessenger.Default.Send(guid, MessageToken.MaskSelectedChange);
                }
            }
        }

        /// <summary>
        /// Works out the guid of the mask that owns the current selection and sends it with the
        /// MaskUpdateMarker token. When nothing is selected, the guid argument is sent unchanged,
        /// which is an empty string by default.
        /// </summary>
        private void UpdateSeletecdMask(string guid = "")
        {
            // For either Bezier handle, the owning anchor is looked up through m_BezierPoint1's
            // Tag, and that anchor's Tag gives the mask guid.
            if(m_currentSeletedUIelement == m_BezierPoint1.Thumb || m_currentSeletedUIelement == m_BezierPoint2.Thumb)
            {
                var anchorPoint = m_anchorPoints.Where(o => o.Key == m_BezierPoint1.Tag).FirstOrDefault();
                if(anchorPoint != null)
                {
                    guid = anchorPoint.Tag;
                }
            }
            else if(m_currentSeletedUIelement is Thumb)
            {
                // An anchor thumb is matched by comparing the anchor Key with the thumb's
                // DataContext, and the guid is taken from the matching anchor.
                var anchorPoint= m_anchorPoints.Where(o => o.Key == m_currentSeletedUIelement.DataContext).FirstOrDefault();
                if (anchorPoint != null)
                {
                    guid = anchorPoint.Tag;
                }
            }
            else if (m_currentSeletedUIelement != null)
            {
                // Any other selected element is a mask itself, so its own Tag is the guid.
                guid = m_currentSeletedUIelement.Tag.ToString();
            }

            if (guid != null)
            {
                WeakReferenceMessenger.Default.Send(guid, MessageToken.MaskUpdateMarker);
            }
        }

        /// <summary>
        /// Re-applies the fill of an existing mask after its settings change. For shapes, invert
        /// takes priority over gradation, and neither leads back to the plain fill brush. Gradation
        /// is delegated to PolygonBlend or EllipseBlend without the range checks the loaders use.
        /// Unknown guids are ignored, but UpdateMask still runs.
        /// </summary>
        public void SetMaskInvert(string guid, bool isInvert, bool isGradation, double gradation)
        {
            if(m_uiDictionary.ContainsKey(guid))
            {
                var maskItem = m_uiDictionary[guid];
                if((maskItem) is System.Windows.Shapes.Shape)
                {
                    var shape = (maskItem) as System.Windows.Shapes.Shape;
                    try
                    {
                        if (shape == null)
                        {
                            DebugInfo.GetLocation("C:\\Work\\SVN\\VSS\\v2.2\\prototype-app_release\\Source\\App\\IntegratedImageAdjust\\Views\\Pages\\MaskingAdjustPanel.xaml.cs", "SetMaskInvert", 1726);
                            throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // When the cast fails, the error is logged and the method returns before
                        // UpdateMask.
                        LogUtils.Error(ex, null);
                        return;
                    }
                    if (isInvert)
                    {
                        shape.Fill = m_InvertColorBrush;
                    }
                    else if (isGradation)
                    { 
                        // Only polygons and ellipses get a gradation fill; any other Shape keeps
                        // its current fill on this path.
                        if ((maskItem) is CubicBezierPolygon)
                        {
                            PolygonBlend((CubicBezierPolygon)(maskItem), gradation,true);
                        }
                        else if ((maskItem) is Ellipse)
                        {
                            EllipseBlend((Ellipse)(maskItem),gradation, true);
                        }
                    }
                    else
                    {
                        shape.Fill = m_FillColorBrush;
                    }
                }
                else
                {
                    var image = (maskItem) as System.Windows.Controls.Image;
                    try
                    {
                        if (image == null)
                        {
                            DebugInfo.GetLocation("C:\\Work\\SVN\\VSS\\v2.2\\prototype-app_release\\Source\\App\\IntegratedImageAdjust\\Views\\Pages\\MaskingAdjustPanel.xaml.cs", "SetMaskInvert", 1768);
                            throw new InvalidOperationException(DebugInfo.FormatMessage("image is null"));
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                        return;
                    }
                    // For images, isInvert and the gradation arguments are not read. InvertIMG is
                    // applied to the current source on every call.
                    image.Source = InvertIMG((BitmapSource)(image.Source));

                }


            }

            UpdateMask();
        }
    }
}
