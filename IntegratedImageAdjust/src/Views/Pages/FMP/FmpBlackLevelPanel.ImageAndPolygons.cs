/*
 * Manages the canvas of the black-level page: it places bitmaps and cubic Bezier polygons on
 * m_Canvas, records each one in m_uiDictionary under its guid, and builds a draggable anchor thumb
 * with a four-entry context menu for every polygon vertex. Anchor thumbs live in m_anchorPoints
 * and are matched to their polygon by the guid in their Tag. Fills and opacities are changed later
 * by guid through the SetRGB/SetBrightness methods. Edge-blend polygons are derived by feeding
 * every projector layout that overlaps the current one to OpencvUtilController. The resulting
 * point groups are then handed out one at a time through _pointCollectionFromContentArea and a
 * messenger send.
 */
using IIAController.Controller;
using log4net;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// Interaction logic for FmpBlackLevelPanel.xaml
    /// </summary>
    public partial class FmpBlackLevelPanel : BasePage
    {
        /// <summary>
        /// Relabels the menu with localized text each time it opens. The casts assume at least four
        /// MenuItem entries in the order add, delete, enable Bezier, disable Bezier, which is the
        /// order AddContentMenu builds.
        /// </summary>
        private void Polygon_ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            if (menu == null) return;
            ((MenuItem)menu.Items[0]).Header = LanguageUtils.GetLanguageText("O_FMP_AddPoint");
            ((MenuItem)menu.Items[1]).Header = LanguageUtils.GetLanguageText("O_FMP_DeletePoint");
            ((MenuItem)menu.Items[2]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Enable");
            ((MenuItem)menu.Items[3]).Header = LanguageUtils.GetLanguageText("O_FMP_CM_BC_Disable");
        }

        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            AddPointFromBorder("");
        }

        /// <summary>
        /// Gives the thumb a new context menu, replacing any it had. The item order fixed here is
        /// the index order Polygon_ContextMenu_Opened relies on.
        /// </summary>
        private void AddContentMenu(Thumb m_thumb)
        {
            m_thumb.ContextMenu = new ContextMenu();
            m_thumb.ContextMenu.Opened += ContextMenu_Opened;
            m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;

            MenuItem menuAdd = new MenuItem();
            menuAdd.Header = m_ViewModel.MenuItem_AddPoint;
            menuAdd.Click += Thumb_Add_Click;
            m_thumb.ContextMenu.Items.Add(menuAdd);

            MenuItem menuRemove = new MenuItem();
            menuRemove.Header = m_ViewModel.MenuItem_DeletePoint;
            menuRemove.Click += Thumb_Remove_Click;
            m_thumb.ContextMenu.Items.Add(menuRemove);

            MenuItem menuEnableBezier = new MenuItem();
            menuEnableBezier.Header = m_ViewModel.MenuItem_Enable;
            menuEnableBezier.Click += Thumb_EnbaleBezier_Click;
            m_thumb.ContextMenu.Items.Add(menuEnableBezier);

            MenuItem menuDisableBezier = new MenuItem();
            menuDisableBezier.Header = m_ViewModel.MenuItem_Disable;
            menuDisableBezier.Click += Thumb_DisableBezier_Click;
            // On a newly built menu only the enable-Bezier entry can be clicked; the disable entry
            // starts greyed out.
            menuDisableBezier.IsEnabled = false;
            m_thumb.ContextMenu.Items.Add(menuDisableBezier);
        }

        /// <summary>
        /// Shows or hides both Bezier control handles and their two guide lines together. When
        /// hiding, the handles are deselected first, so neither handle stays selected while it
        /// cannot be seen.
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
                m_BezierPoint1.IsSelected = false;
                m_BezierPoint2.IsSelected = false;
                m_BezierPoint1.IsVisibility = false;
                m_BezierPoint2.IsVisibility = false;
                m_BezierLine1.Visibility = Visibility.Hidden;
                m_BezierLine2.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Gives a Shape registered under the guid a solid fill built from the view model's
        /// PolygonSolidRed/Green/Blue. An unknown guid or a non-Shape element, such as the Image
        /// from AddImage, is left unchanged. The byte casts are unchecked, so a value of 256 would
        /// wrap to 0.
        /// </summary>
        public void SetRGB(string guid)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement s = m_uiDictionary[guid];
                if (s is Shape)
                {
                    Shape sp = s as Shape;
                    if (sp == null)
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                    else sp.Fill = new SolidColorBrush(Color.FromRgb((byte)m_ViewModel.PolygonSolidRed, (byte)m_ViewModel.PolygonSolidGreen, (byte)m_ViewModel.PolygonSolidBlue));
                }
            }
        }

        /// <summary>
        /// Sets the shape's opacity to zero and leaves its Fill as it is;
        /// SetBrightnessRGBOpacityOver sets opacity back to 1.
        /// </summary>
        public void SetBrightnessRGBOpacity(string guid)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement s = m_uiDictionary[guid];
                if (s is Shape)
                {
                    Shape sp = s as Shape;
                    if (sp == null)
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                    else sp.Opacity = 0;
                }
            }
        }

        /// <summary>
        /// Handles both kinds of registered element. A Shape gets full opacity and an ImageBrush of
        /// the bitmap, which by WPF default stretches to fill the shape's bounds. An Image gets the
        /// bitmap as its Source. Both kinds use the frozen BMP conversion below.
        /// </summary>
        public void SetBrightnessRGBOpacityOver(string guid, System.Drawing.Bitmap img)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement s = m_uiDictionary[guid];
                if (s is Shape)
                {
                    Shape sp = s as Shape;
                    if (sp == null)
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("shape is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                    else
                    {
                        sp.Opacity = 1;

                        System.Windows.Media.ImageBrush imageBrush = new System.Windows.Media.ImageBrush();
                        imageBrush.ImageSource = ConvertBitmapToBitmapSource(img);
                        sp.Fill = imageBrush;
                    }
                }
                if (s is System.Windows.Controls.Image)
                {
                    System.Windows.Controls.Image imageControl = s as System.Windows.Controls.Image;
                    if (imageControl != null)
                    {
                        imageControl.Source = ConvertBitmapToBitmapSource(img);
                    }
                }
            }
        }

        /// <summary>
        /// Only Image elements are handled; a Shape registered under the guid is ignored. The
        /// bitmap goes through PNG, which keeps an alpha channel. The result is not frozen, unlike
        /// ConvertBitmapToBitmapSource, so it belongs to the calling thread.
        /// </summary>
        public void SetBrightnessRGBOpacityOverDefault(string guid, System.Drawing.Bitmap img)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement s = m_uiDictionary[guid];
                if (s is System.Windows.Controls.Image)
                {
                    System.Windows.Controls.Image imageControl = (System.Windows.Controls.Image)s;

                    using (MemoryStream memory = new MemoryStream())
                    {
                        img.Save(memory, ImageFormat.Png);
                        memory.Position = 0;
                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.StreamSource = memory;
                        // OnLoad makes EndInit read the whole stream, which is why the using block
                        // can dispose the MemoryStream once the source is assigned.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.EndInit();

                        imageControl.Source = bitmapImage;
                    }
                }
            }
        }

        /// <summary>
        /// Returns whatever bitmap AddImage stored most recently, whichever guid it was added
        /// under.
        /// </summary>
        public BitmapImage GetBaseBitMap()
        {
            return _baseImage;
        }

        /// <summary>
        /// Encodes the bitmap to BMP in memory and decodes it back as a WPF image. OnLoad decodes
        /// the stream during EndInit. Freeze makes the result read-only so other threads can use
        /// it.
        /// </summary>
        private BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            // 將System.Drawing.Bitmap轉換為BitmapImage
            MemoryStream stream = new MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            stream.Position = 0;

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = stream;
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            bitmapImage.Freeze();

            return bitmapImage;
        }

        /// <summary>
        /// Places a bitmap centred on the canvas at a display size chosen from three cases, and
        /// registers it under the guid with the given z-order. An existing element with the same
        /// guid is replaced. The bitmap also becomes the base image that GetBaseBitMap returns.
        /// </summary>
        public void AddImage(BitmapImage bitmapimage, string guid, int zindex, bool isChecked)
        {
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            //Set the stretch mode of the image control to uniform
            image.Stretch = Stretch.Uniform;
            // Set the source and position of the image on the canvas
            image.Source = bitmapimage;

            _baseImage = bitmapimage;

            // An image under 8 pixels on either side is shown at 8x8, so a 2x100 bitmap loses its
            // aspect ratio.
            if (bitmapimage.PixelHeight < 8 || bitmapimage.PixelWidth < 8)
            {
                image.Height = 8;
                image.Width = 8;
            }
            else if (bitmapimage.PixelHeight > _resolutionInfo.Height || bitmapimage.PixelWidth > _resolutionInfo.Width)
            {
                // Oversized images shrink by the smaller ratio so both sides fit. With a 1920x1080
                // resolution and a 3840x1600 bitmap, ratioWidth is 0.5 and ratioHeight is 0.675.
                // Width wins, giving 1920x800, and the centring below puts it at left 0 and top
                // 140.
                double ratioWidth = _resolutionInfo.Width / ((double)bitmapimage.PixelWidth);
                double ratioHeight = _resolutionInfo.Height / ((double)bitmapimage.PixelHeight);
                if (ratioWidth < ratioHeight)
                {//use ratioWidth
                    image.Width = _resolutionInfo.Width;
                    image.Height = ratioWidth * bitmapimage.PixelHeight;
                }
                else
                {//use ratioHeight
                    image.Height = _resolutionInfo.Height;
                    image.Width = ratioHeight * bitmapimage.PixelWidth;
                }
            }
            else
            {
                // An image that fits is shown at its native pixel size with no scaling.
                image.Height = bitmapimage.PixelHeight;
                image.Width = bitmapimage.PixelWidth;
            }
            image.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            // The Tag holds the same guid that keys m_uiDictionary.
            image.Tag = guid;

            double centerX = (_resolutionInfo.Width - image.Width) / 2;
            double centerY = (_resolutionInfo.Height - image.Height) / 2;

            // Removing the old entry first keeps the later Dictionary.Add from throwing on a guid
            // that is being loaded again.
            if (m_uiDictionary.ContainsKey(guid))
            {
                m_Canvas.Children.Remove(m_uiDictionary[guid]);
                m_uiDictionary.Remove(guid);
            }

            this.m_Canvas.Children.Add(image);
            if (!isChecked)
            {
                // An unchecked image is still added and registered but hidden, so showing it later
                // is a visibility change only.
                image.Visibility = Visibility.Hidden;
            }
            System.Windows.Controls.Panel.SetZIndex(image, zindex);
            Canvas.SetLeft(image, centerX);
            Canvas.SetTop(image, centerY);
            m_uiDictionary.Add(guid, image);
        }

        /// <summary>
        /// 自動匯入edge blending的Polygon範圍(Link updated後才使用)
        /// </summary>
        public void AddEdgeBlendingPolygon(string guid, int zindex, double width, double height, double locationLeft, double locationTop)
        {
            var refa = new { guid = guid };

            // Builds a width x height rectangle in local coordinates with four anchors. Anchor i
            // owns control points 2i-1 and 2i; anchor 0 owns entries 0 and 7. Every control point
            // sits on its own anchor, so all four edges start straight, with no Bezier curve.
            m_currentpolygon = new CubicBezierPolygon()
            {
                Stroke = m_BorderColorBrush,
                Fill = m_FillColorBrush,
                StrokeThickness = m_borderThickness / m_ViewModel.Scale,
                PointCollection = new ObservableCollection<Point> {
                    new Point(0,0),new Point(width, 0),new Point(width, height), new Point(0, height) },
                ContrlPointCollection = new ObservableCollection<Point>
                {
                    new Point(0,0), new Point(width, 0), new Point(width, 0),new Point(width, height),
                    new Point(width, height), new Point(0, height), new Point(0, height), new Point(0, 0)}
            };

            m_currentpolygon.Tag = refa.guid;
            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_currentpolygon.MouseLeftButtonUp += Shape_MouseLeftButtonUp;
            this.m_Canvas.Children.Add(m_currentpolygon);
            System.Windows.Controls.Panel.SetZIndex(m_currentpolygon, zindex);
            Canvas.SetLeft(m_currentpolygon, locationLeft);
            Canvas.SetTop(m_currentpolygon, locationTop);

            // These read back locationLeft and locationTop. Adding them to each local vertex gives
            // canvas coordinates: with left 100, top 50 and width 300, vertex (300,0) gets an
            // anchor at (400,50).
            double tranformcvsleft = Canvas.GetLeft(m_currentpolygon);
            double tranformcvstop = Canvas.GetTop(m_currentpolygon);

            m_currentpolygon.Refresh(true);

            foreach (Point point in this.m_currentpolygon.PointCollection)
            {
                AnchorPoint anchorpoint = new AnchorPoint(tranformcvsleft + point.X, tranformcvstop + point.Y, AnchorPointType.None, refa.guid, zindex);
                this.m_anchorPoints.Add(anchorpoint);
            }

            // Draws every anchor that carries this guid. This method removes no earlier anchors or
            // dictionary entry, and the Dictionary.Add at the end throws ArgumentException if the
            // guid is already registered, so it expects a guid that is new to the canvas.
            foreach (var item in this.m_anchorPoints.Where(p => p.Tag.Equals(refa.guid)).ToList())
            {
                Thumb addp = item.Draw();
                // Anchor thumbs are created hidden.
                addp.Visibility = Visibility.Hidden;
                addp.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                addp.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                AddContentMenu(addp);
                addp.MouseMove += Thumb_Polygon_OnMouseMove;
                addp.DragDelta += Thumb_Polygon_DragDelta;
                addp.DragStarted += Thumb_DragStarted;
                addp.DragCompleted += Thumb_DragCompleted;
                this.m_Canvas.Children.Add(addp);
                ResetThumb(addp);
            }

            m_uiDictionary.Add(refa.guid, m_currentpolygon);

            UpdateBlackLevel();
        }

        /// <summary>
        /// 讀檔案時匯入
        /// </summary>
        public void LoadAddPolygon(
                    string guid
                    , int zindex
                    , ObservableCollection<Point> pointCollection
                    , ObservableCollection<Point> pointCollectionOri
                    , ObservableCollection<Point> contrlPointCollection
                    , ObservableCollection<Point> contrlPointCollectionOri
                    , double outputleft
                    , double outputtop
                    , bool isChecked
                    , List<string> pointKeys = null
            )
        {
            var refa = new { guid = guid };

            // Only the old canvas element is removed here. The map entry is pointed at the new
            // polygon below.
            if (m_uiDictionary.ContainsKey(refa.guid))
            {
                foreach (KeyValuePair<string, UIElement> kp in m_uiDictionary)
                {
                    if (kp.Key == refa.guid)
                    {
                        this.m_Canvas.Children.Remove(kp.Value);
                    }
                }
            }

            // Rebuilds a saved polygon from its current and original vertex and control-point
            // lists at the saved canvas offset. Its anchors are recreated, and Bezier mode is
            // restored for each anchor whose control points have moved off it.
            m_currentpolygon = new CubicBezierPolygon()
            {
                Stroke = m_BorderColorBrush,
                Fill = m_FillColorBrush,
                StrokeThickness = m_borderThickness / m_ViewModel.Scale,
                PointCollection = pointCollection,
                PointCollectionOri = pointCollectionOri,
                ContrlPointCollection = contrlPointCollection,
                ContrlPointCollectionOri = contrlPointCollectionOri
            };
            m_currentpolygon.Tag = refa.guid;
            m_currentpolygon.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            m_currentpolygon.MouseLeftButtonUp += Shape_MouseLeftButtonUp;
            this.m_Canvas.Children.Add(m_currentpolygon);
            if (!isChecked)
            {
                m_currentpolygon.Visibility = Visibility.Hidden;
            }
            System.Windows.Controls.Panel.SetZIndex(m_currentpolygon, zindex);
            Canvas.SetLeft(m_currentpolygon, outputleft);
            Canvas.SetTop(m_currentpolygon, outputtop);

            double tranformcvsleft = Canvas.GetLeft(m_currentpolygon);
            double tranformcvstop = Canvas.GetTop(m_currentpolygon);

            m_currentpolygon.Refresh();

            // Stale thumbs for this guid are taken off the canvas and out of m_anchorPoints before
            // new ones are made, so reloading the same guid does not stack duplicate anchors.
            foreach (AnchorPoint item in m_anchorPoints.Where(p => p.Tag.Equals(refa.guid)).ToList())
            {
                this.m_Canvas.Children.Remove(item.Thumb);
                this.m_anchorPoints.Remove(item);
            }

            // Keys are matched to vertices by position. A null or empty list leaves every key as
            // an empty string. A non-empty list needs at least as many keys as vertices, or the
            // indexer throws.
            int indexOfPointKeys = 0;
            foreach (Point point in this.m_currentpolygon.PointCollection)
            {
                string pointKey = "";
                if (pointKeys != null && pointKeys.Count > 0)
                {
                    pointKey = pointKeys[indexOfPointKeys++];
                }
                AnchorPoint anchorpoint = new AnchorPoint(tranformcvsleft + point.X, tranformcvstop + point.Y, AnchorPointType.None, refa.guid, zindex, pointKey);
                this.m_anchorPoints.Add(anchorpoint);
            }

            // Because old anchors for this guid were removed first, this list follows
            // PointCollection order, so anchorPointFull[i] pairs with vertex i.
            List<AnchorPoint> anchorPointFull = this.m_anchorPoints.Where(p => p.Tag.Equals(refa.guid)).ToList();
            for (int i = 0; i < anchorPointFull.Count; i++)
            {
                var item = anchorPointFull[i];
                Thumb addp = item.Draw();
                addp.Visibility = Visibility.Hidden;
                addp.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                addp.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                AddContentMenu(addp);
                addp.MouseMove += Thumb_Polygon_OnMouseMove;
                addp.DragDelta += Thumb_Polygon_DragDelta;
                addp.DragStarted += Thumb_DragStarted;
                addp.DragCompleted += Thumb_DragCompleted;

                //load後的預設點下color
                if (i == 0)
                {
                    // An anchor is flagged as Bezier when either of its two control points differs
                    // from it. Anchor 0 is checked against entry 0 and the last entry, 2n-1, which
                    // is 7 for four anchors. Anchor i is checked against entries 2i-1 and 2i, so
                    // anchor 2 uses entries 3 and 4. The control list must hold 2n points.
                    if (this.m_currentpolygon.PointCollection[i] != this.m_currentpolygon.ContrlPointCollection[0] || this.m_currentpolygon.PointCollection[i] != this.m_currentpolygon.ContrlPointCollection[anchorPointFull.Count * 2 - 1]) anchorPointFull[i].IsEnableBezier = true;
                }
                else if (this.m_currentpolygon.PointCollection[i] != this.m_currentpolygon.ContrlPointCollection[2 * i] || this.m_currentpolygon.PointCollection[i] != this.m_currentpolygon.ContrlPointCollection[2 * i - 1]) anchorPointFull[i].IsEnableBezier = true;

                this.m_Canvas.Children.Add(addp);
                ResetThumb(addp);
            }

            // The indexer adds the guid or overwrites the entry whose canvas element was removed
            // above.
            m_uiDictionary[refa.guid] = m_currentpolygon;

            ResetScale();
        }

        /// <summary>
        /// 讀取已經存在在Content Area資料中的Polygon
        /// </summary>
        public void LoadEdPointsAndLinesByContentArea()
        {
            // Finds the first projector layout in this output's content area whose DevicseID list
            // contains _objectId. With no area or no matching layout, nothing is drawn.
            var area = MasterDataManager.Default.GetContentAreasByFmpOutputId(_objectId);
            if (area != null)
            {
                PjLayout? currentLayout = null;
                foreach (var layout in area.PjLayoutInfo.PjLayoutList)
                {
                    foreach (string id in layout.DevicseID)
                    {
                        if (id == _objectId)
                        {
                            currentLayout = layout;
                            break;
                        }
                    }

                    if (currentLayout != null)
                    {
                        // The inner break only leaves the device loop; this check also stops the
                        // search across layouts once a match is found.
                        break;
                    }
                }

                if (currentLayout == null)
                {
                    return;
                }

                // 將 currentLayout 中的所有連動的pj的資訊傳入CalcPolygonAndPoints, 來判斷目前的Polygon位置
                CalcPolygonAndPoints(currentLayout);
            }
        }

        /// <summary>
        /// Tests whether two layouts overlap with a non-zero area. Each layout's rotated corners
        /// become a closed GDI+ region, and the two regions are intersected. Width and height are
        /// cast to int, so 1919.7 becomes 1919.
        /// </summary>
        private bool IsPjLayoutIntersect(PjLayout layout1, PjLayout layout2)
        {
            Region? region1 = null, region2 = null;

            List<PointF> points1 = new List<PointF>();
            points1 = CreateCornerPoint(new PointF((float)layout1.StartX, (float)layout1.StartY), (int)layout1.LayoutWidth, (int)layout1.LayoutHeight, layout1.Rotation);

            System.Drawing.Drawing2D.GraphicsPath polygonPath1 = new System.Drawing.Drawing2D.GraphicsPath();
            polygonPath1.AddLines(points1.ToArray());
            // Adds the closing edge from the last corner back to the first, so the path is a
            // closed outline.
            polygonPath1.AddLine(points1[points1.Count - 1], points1[0]);
            region1 = new Region(polygonPath1);


            List<PointF> points2 = new List<PointF>();
        
            points2 = CreateCornerPoint(new PointF((float)layout2.StartX, (float)layout2.StartY), (int)layout2.LayoutWidth, (int)layout2.LayoutHeight, layout2.Rotation);

            System.Drawing.Drawing2D.GraphicsPath polygonPath2 = new System.Drawing.Drawing2D.GraphicsPath();
            polygonPath2.AddLines(points2.ToArray());
            polygonPath2.AddLine(points2[points2.Count - 1], points2[0]);
            region2 = new Region(polygonPath2);

            if (region1 != null && region2 != null)
            {
                // The intersection runs on a clone so region1 is not modified.
                using (Region tmpRegion = region1.Clone())
                {
                    tmpRegion.Intersect(region2);
                    // GetRegionScans with an identity matrix returns the rectangles that make up
                    // the intersection; any rectangle at all means the layouts share area.
                    if (tmpRegion.GetRegionScans(new System.Drawing.Drawing2D.Matrix()).Length > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 計算目前的Polygon位置
        /// </summary>
        private void CalcPolygonAndPoints(PjLayout currentLayout)
        {
            // Resets the native edge-blend state, registers every other layout in the area that
            // overlaps the current one, then asks for the blend polygons of the current layout.
            // Each polygon it returns is sent as its own message.
            var area = MasterDataManager.Default.GetContentAreasByFmpOutputId(_objectId);
            if (area != null)
            {
                OpencvUtilController opencvUtilController = new OpencvUtilController();
                opencvUtilController.ClearEdgeBlendInstance();

                // 先將有融合區域的pj增加至edited/contentarea/工程名稱.cbp7的資訊內
                foreach (var layout in area.PjLayoutInfo.PjLayoutList)
                {
                    // 跳過相同的Pj
                    if (layout.ObjId == currentLayout.ObjId)
                    {
                        continue;
                    }

                    // 判斷是否有相交的情況
                    if (IsPjLayoutIntersect(currentLayout, layout))
                    {
                        var sec = layout.Rotation;

                        // 取得Pj的4個轉角座標
                        System.Windows.Point[] corners = ContourUtil.CalculatePoints(layout.StartX, layout.StartY, layout.LayoutWidth, layout.LayoutHeight, sec);

                        // The other layout's first device id supplies the resolution. The as-cast
                        // gives null when that object is not an FmpOutput, and that layout is then
                        // skipped.
                        FmpOutput fmpOutput = MasterDataManager.Default.GetObject(layout.DevicseID[0]) as FmpOutput;

                        if (fmpOutput != null)
                        {
                            // Pj的安裝角度
                            opencvUtilController.AddContentEdgeBlendInfo(layout.ObjId, fmpOutput.FmpInfo.ResolutionInfo.Width, fmpOutput.FmpInfo.ResolutionInfo.Height, corners[1], corners[2], corners[4], corners[3]);
                        }
                    }
                }

                // The first query gets room for 20 groups of 20 points, a 400-entry buffer.
                int maxGoup = 20;
                uint _polyPointCount = (uint)maxGoup;
                uint doubleXPointsCount = (uint)maxGoup * _polyPointCount;
                UInt32 polyFillCount = 0;
                UInt32 pointCount = 0;
                RmiaPosition2D[] positions = new RmiaPosition2D[doubleXPointsCount];
                int[] groupCount = new int[maxGoup];

                // 取得融合區域的資訊
                opencvUtilController.GetPolygonAndPoints(currentLayout.ObjId, doubleXPointsCount, positions, groupCount, ref polyFillCount, ref pointCount);

                // 如果白色區塊超出20個(暫時最大支援20)，依照實際的個數重新分配空間
                if (pointCount > doubleXPointsCount)
                { 
                    // A retry sizes the buffer from the count reported by the first query. For
                    // pointCount 950: doubleGroup is 950/20+1 = 48, giving 960 positions and 48
                    // group counts.
                    uint doubleGroup = (pointCount / _polyPointCount) + 1;
                    doubleXPointsCount = doubleGroup * _polyPointCount;
                    positions = new RmiaPosition2D[doubleXPointsCount];
                    groupCount = new int[doubleGroup];

                    opencvUtilController.GetPolygonAndPoints(currentLayout.ObjId, doubleXPointsCount, positions, groupCount, ref polyFillCount, ref pointCount);
                }

                // The positions come back packed one group after another. With groupCount {4, 6},
                // group 0 reads entries 0–3 and group 1 reads entries 4–9, so index carries on
                // from one group to the next.
                int index = 0;
                for (int i = 0; i < (int)polyFillCount; i++)
                {
                    for (int j = 0; j < groupCount[i]; j++)
                    {
                        System.Windows.Point p = new System.Windows.Point(positions[index].X, positions[index].Y);
                        _pointCollectionFromContentArea.Add(p);
                        index++;
                    }

                    // 轉換為Polygon繪圖
                    WeakReferenceMessenger.Default.Send("EdgeBlending", MessageToken.BlackLevelAddPolygon);

                    _pointCollectionFromContentArea.Clear();
                }
            }
        }
    }
}
