/*
 * Edits the mask shapes drawn on this window's canvas and applies their gradation blend. A
 * context-menu handler inserts an anchor point into a cubic Bézier polygon, and another helper
 * builds the menu that every anchor thumb carries. The blend code sizes and centres a blend
 * rectangle inside a polygon or ellipse, and can repaint the shape with a mask image that
 * OpencvUtilController writes into a locked System.Drawing bitmap. Shapes are found by tag in
 * m_uiDictionary, anchors live in the shared m_anchorPoints list, and the m_Blend* fields are
 * rewritten on every blend call. Clamping helpers keep anchors and shapes inside the grid
 * container area, which is treated as centred in the canvas.
 */
using LorviZa.Controls;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// SimContentsMaskingAdjustFloatingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SimContentsMaskingAdjustFloatingWindow : System.Windows.Window
    {
        #region Ｅ　ｖ　ｅ　ｎ　ｔ

        /// <summary>
        /// 右クリックのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        // ポイント追加
        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            // Collects only the anchors of the shape under the current Bézier border. Tags are
            // compared as objects, so this is reference equality, and the list keeps the order
            // those anchors have in m_anchorPoints.
            List<AnchorPoint> addPoint = m_anchorPoints.Where(p => (object)p.Tag == m_currentBezierBorder.Tag).ToList();
            (int index, Point point) = m_currentBezierBorder.GetPointAndIndex(m_CurrentPolygonPoint);
            // -1 means no segment was hit, so nothing is inserted.
            if (index == -1) return;
            // The new anchor goes after this one. index2 is that anchor's position in the global
            // list, which can differ from index when other shapes' anchors come first.
            m_currentAnchorPoint = addPoint[index];
            int index2 = m_anchorPoints.IndexOf(m_currentAnchorPoint);
            // The polygon is looked up through the anchor's tag, so the tag must be a key of
            // m_uiDictionary or the indexer throws.
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            // The canvas offset turns polygon-local points into canvas coordinates for the new
            // thumb.
            double left = Canvas.GetLeft(m_currentpolygon);
            double top = Canvas.GetTop(m_currentpolygon);
            // All anchors are re-synced with their shapes before any early return below, so this
            // refresh happens even when no point is added.
            foreach (AnchorPoint item in m_anchorPoints)
            {
                item.UpdateLocation();
            }
            // Stops once the polygon holds m_polygonMaxCount points.
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount) return;
            string? key = m_currentpolygon.Tag.ToString();
            if (key == null) return;

            // An interior segment (index smaller than the last anchor index) inserts the point
            // between index and index + 1.
            if (index >= 0 && index < addPoint.Count - 1)
            {
                Point p = point;
                // The anchor is placed at the local point plus the polygon's canvas offset. For
                // example, a point (30, 40) on a polygon at left 100 and top 50 gives an anchor at
                // (130, 90).
                AnchorPoint drawPoint = new(p.X + left, p.Y + top, AnchorPointType.None, key, m_currentAnchorPoint.Zindex, "");
                // Each new thumb gets the same context menu and drag handlers as the existing
                // polygon anchors, so it can be dragged, added from and deleted like them.
                Thumb thumb = drawPoint.Draw();
                AddContentMenu(thumb);
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                _ = m_Canvas.Children.Add(thumb);
                // The thumb is added to the canvas first and then handed to ResetThumb.
                ResetThumb(thumb);
                // The global anchor list and the polygon's point list take the new point at
                // matching positions, so anchor order stays the same as point order.
                m_anchorPoints.Insert(index2 + 1, drawPoint);
                m_currentpolygon.PointCollection.Insert(index + 1, p);

                // Two control points, both equal to p, are inserted at 2k−1 and 2k, where k =
                // index + 1 is the new point's index. For example, index 2 gives k = 3, so they go
                // in at positions 5 and 6.
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, p);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), p);
            }
            else if (index == addPoint.Count - 1)
            {
                Point p = point;
                AnchorPoint drawPoint = new(p.X + left, p.Y + top, AnchorPointType.None, key, m_currentAnchorPoint.Zindex, "");
                Thumb thumb = drawPoint.Draw();
                AddContentMenu(thumb);
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += Thumb_Polygon_DragDelta;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                _ = m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);
                m_anchorPoints.Insert(index2 + 1, drawPoint);
                m_currentpolygon.PointCollection.Add(p);
                // The control points use the same 2k−1 and 2k positions as the interior case. With
                // 4 anchors and index 3, k = 4, so they go in at positions 7 and 8.
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, p);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), p);
            }

            // The border is given the polygon's own collection objects, so both draw from the same
            // points. Both are then refreshed.
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);
            m_currentpolygon.Refresh(true);
        }
        #endregion

        /// <summary>
        /// コンテントメニュー追加
        /// </summary>
        private void AddContentMenu(Thumb m_thumb)
        {
            // Each call replaces any earlier menu on the thumb with a fresh one.
            m_thumb.ContextMenu = new ContextMenu();
            // ContextMenu_Opened and the right-button handler are attached here alongside the menu
            // itself.
            m_thumb.ContextMenu.Opened += ContextMenu_Opened;
            m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
            // Menu captions come from the view model, so the labels follow its text.
            var addItem = new MenuItem() { Header = m_ViewModel.MenuItem_AddPoint };
            addItem.Click += Thumb_Add_Click;
            m_thumb.ContextMenu.Items.Add(addItem);
            var deleteItem = new MenuItem() { Header = m_ViewModel.MenuItem_DeletePoint };
            deleteItem.Click += Thumb_Remove_Click;
            m_thumb.ContextMenu.Items.Add(deleteItem);
            var enableItem = new MenuItem() { Header = m_ViewModel.MenuItem_Enable };
            enableItem.Click += Thumb_EnbaleBezier_Click;
            m_thumb.ContextMenu.Items.Add(enableItem);
            var disableItem = new MenuItem() { Header = m_ViewModel.MenuItem_Disable };
            disableItem.Click += Thumb_DisableBezier_Click;
            // The disable item starts greyed out. Only the enable item can be used when the menu
            // is first built.
            disableItem.IsEnabled = false;
            m_thumb.ContextMenu.Items.Add(disableItem);
        }
        /// <summary>
        /// ベジェ線の表示/非表示を設定する
        /// </summary>
        /// <param name="isVisible">true: 表示, false: 非表示</param>
        private void SetBezierLineVisibility(bool isVisible)
        {
            // The two handle points are used without a null check, so they must already exist. The
            // two lines are checked and skipped when null.
            if (isVisible)
            {
                m_BezierPoint1.IsVisibility = true;
                m_BezierPoint2.IsVisibility = true;

                if (m_BezierLine1 != null)
                {
                    m_BezierLine1.Visibility = Visibility.Visible;
                }
                if (m_BezierLine2 != null)
                {
                    m_BezierLine2.Visibility = Visibility.Visible;
                }
            }
            else
            {
                m_BezierPoint1.IsVisibility = false;
                m_BezierPoint2.IsVisibility = false;

                if (m_BezierLine1 != null)
                {
                    // Collapsed hides the lines and also frees their layout space.
                    m_BezierLine1.Visibility = Visibility.Collapsed;
                }
                if (m_BezierLine2 != null)
                {
                    m_BezierLine2.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        ///  グレースケールの最大値と最小値を反転する
        /// </summary>
        /// <param name="bitmapImage">bitmapImage</param>
        /// <returns>反転された画像</returns>
        private BitmapSource InvertIMG(BitmapSource bitmapImage)
        {
            // Images that are not 1 bit per pixel are converted to 8-bit grayscale first, so the
            // loop below sees one byte per pixel in that case.
            BitmapSource grayscaleImage = bitmapImage.Format.BitsPerPixel == 1 ? bitmapImage : new FormatConvertedBitmap(bitmapImage, PixelFormats.Gray8, null, 0);

            // Rounds width × bits per pixel up to a multiple of 32 and uses it as the row stride
            // for both the copy and the new image. For example, width 10 at 8 bits gives 80, then
            // (80 + 31) / 32 = 3, then 3 × 32 = 96.
            int stride = ((grayscaleImage.PixelWidth * grayscaleImage.Format.BitsPerPixel + 31) / 32) * 32;
            byte[] pixels = new byte[grayscaleImage.PixelHeight * stride];
            grayscaleImage.CopyPixels(pixels, stride, 0);

            for (int y = 0; y < grayscaleImage.PixelHeight; y++)
            {
                for (int x = 0; x < grayscaleImage.PixelWidth; x++)
                {
                    int index = (y * stride) + x;
                    byte grayValue = pixels[index];
                    // Each value v becomes 255 − v, so 0 and 255 swap and 40 becomes 215.
                    pixels[index] = (byte)(255 - grayValue);
                }
            }

            // The result keeps the source's depth: 1-bit input is rebuilt as BlackWhite and
            // anything else as Gray8, both at 96 DPI.
            if (grayscaleImage.Format.BitsPerPixel == 1)
            {
                return BitmapSource.Create(grayscaleImage.PixelWidth, grayscaleImage.PixelHeight, 96, 96, PixelFormats.BlackWhite, null, pixels, stride);
            }
            else
                return BitmapSource.Create(grayscaleImage.PixelWidth, grayscaleImage.PixelHeight, 96, 96, PixelFormats.Gray8, null, pixels, stride);
        }


        #region BLender
        /// <summary>
        /// グラデーションブレンド処理
        /// </summary>
        /// <param name="guid">オブジェクトのガイド</param>
        /// <param name="isGradation">グラデーションオプションの有効無効</param>
        /// <param name="gradation">グラデーション幅の割合(0~1)</param>
        /// <param name="isInvert">壁の反転有効無効</param>
        /// <param name="isUpdateImage">画像有効無効</param>
        public void GradationBlend(string guid, bool isGradation, double gradation, bool isInvert, bool isUpdateImage = false)
        {
            // With gradation off, the blend rectangle and its anchor are hidden and the shape gets
            // a flat fill: white when inverted, black otherwise.
            if (!isGradation)
            {
                m_BlendBorder.Visibility = Visibility.Collapsed;//ブレンド矩形境界線_非表示
                m_BlendPoint.IsVisibility = false;//ブレンド矩形アンカー_非表示
                // An unknown guid does nothing in either branch.
                if (m_uiDictionary.ContainsKey(guid))
                {
                    var frameworkElement = m_uiDictionary[guid];
                    if (frameworkElement is System.Windows.Shapes.Shape)
                    {
                        var shape = frameworkElement as System.Windows.Shapes.Shape;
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
                            // The error is reported by throwing an InvalidOperationException and
                            // catching it on the spot, so it reaches LogUtils.Error and is not
                            // passed to the caller.
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage($"shape is null"));
                            }
                            catch (InvalidOperationException err)
                            {
                                LogUtils.Error(err);
                            }
                        }
                    }
                }
            }
            else
            {
                // With gradation on, an inverted shape is filled white and no blend rectangle is
                // shown. Otherwise the shape's type picks the blend routine.
                if (m_uiDictionary.ContainsKey(guid))
                {
                    var frameworkElement = m_uiDictionary[guid];
                    if (frameworkElement is System.Windows.Shapes.Shape)
                    {
                        if (isInvert)
                        {
                            var shape = frameworkElement as System.Windows.Shapes.Shape;
                            if (shape != null)
                            {
                                shape.Fill = Brushes.White;
                            }
                            else
                            {
                                try
                                {
                                    DebugInfo.GetLocation();
                                    throw new InvalidOperationException(DebugInfo.FormatMessage($"shape is null"));
                                }
                                catch (InvalidOperationException err)
                                {
                                    LogUtils.Error(err);
                                }
                            }
                        }
                        else
                        {
                            // These type checks are only reached for elements that passed the
                            // Shape test above. Shapes other than polygons and ellipses are left
                            // unchanged.
                            if (frameworkElement is CubicBezierPolygon)
                            {
                                PolygonBlend((CubicBezierPolygon)frameworkElement, gradation, isUpdateImage);
                            }
                            else if (frameworkElement is System.Windows.Shapes.Ellipse)
                            {
                                EllipseBlend((System.Windows.Shapes.Ellipse)frameworkElement, gradation, isUpdateImage);
                            }
                        }
                    }
                }
            }
        }

       
        /// <summary>
        /// グラデーション選択 .
        /// </summary>
        /// <param name="isGradation">グラデーションオプションの有効無効</param>
        public void SetAnchorPointSelect(bool isGradation)
        {
            // Selecting the blend anchor first deselects the current shape anchor, so only one of
            // them is selected at a time.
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
        ///ポリゴングラデーションブレンド処理
        /// </summary>
        /// <param name="polygon">ポリゴン</param>
        /// <param name="gradation">グラデーション</param>
        /// <param name="isUpdateImage">画像更新処理</param>
        private void PolygonBlend(CubicBezierPolygon polygon, double gradation, bool isUpdateImage = false)
        {
            //内包矩形境界線枠
            //サイズ
            (double Width, double height, Point point, List<Point> pList) boundRectWidthHeight = polygon.GetboundRectWidthHeight();

            // The bounds drive everything below: width and height, the offset of the bounding box
            // inside the polygon, and the point list passed to the mask routine.
            m_BlendMaxHeight = boundRectWidthHeight.height;
            m_BlendMaxWidth = boundRectWidthHeight.Width;
            double top = Canvas.GetTop(polygon);
            double left = Canvas.GetLeft(polygon);
            int zindex = Panel.GetZIndex(polygon);
            m_BlendBorder.Tag = polygon.Tag;
            // The blend rectangle is the bounding box scaled by gradation, with the same fraction
            // on both axes.
            m_BlendBorder.Width = m_BlendMaxWidth * gradation;
            m_BlendBorder.Height = m_BlendMaxHeight * gradation;
            m_BlendPoint.IsVisibility = true;//ブレンド矩形アンカー_表示
            m_BlendBorder.Visibility = Visibility.Visible;//ブレンド矩形境界線_表示
            m_BlendPoint.Key = polygon.Tag.ToString();
            //境界線内包矩形が複数ポインと存在する場場　既存の矩形境界線の位置
            m_BlendPoint.X = left + boundRectWidthHeight.point.X +
                   (m_BlendMaxWidth - m_BlendBorder.Width) / 2;
            m_BlendPoint.Y = top + boundRectWidthHeight.point.Y + (m_BlendMaxHeight - m_BlendBorder.Height) / 2;
            // The anchor and the border are placed one layer above the polygon so they draw on top
            // of it.
            m_BlendPoint.Zindex = zindex + 1;
            // Move is called after X, Y and Zindex are set. The border is then placed at the same
            // X and Y.
            m_BlendPoint.Move();
            Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
            Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            Canvas.SetZIndex(m_BlendBorder, zindex + 1);
            // Bitmap size is the bounding box truncated to whole pixels. For example, 120.9
            // becomes 120.
            int width = (int)boundRectWidthHeight.Width;
            int height = (int)boundRectWidthHeight.height;
            //グラデーションブランドがオンの時、画像を書き換える
            if (gradation > 0 && gradation <= 1)
            {
                if (isUpdateImage)
                {
                    System.Drawing.Bitmap bmp = null;
                    try
                    {
                        // A 32-bit ARGB bitmap is locked read/write, so its raw buffer (Scan0),
                        // size and stride can be handed to the native mask routine.
                        bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        System.Drawing.Imaging.BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        int stride = data.Stride;

                        IIAController.Controller.OpencvUtilController opencvUtilController = new IIAController.Controller.OpencvUtilController();
                        // The last argument is border width divided by bounding width, which
                        // equals gradation when the width is not zero.
                        opencvUtilController.PolygonMaskBlend(data.Scan0, width, height, stride, boundRectWidthHeight.pList, m_BlendBorder.Width / m_BlendMaxWidth);
                        // The bits are unlocked before conversion, because Save in
                        // ConvertBitmapToBitmapSource needs an unlocked bitmap.
                        bmp.UnlockBits(data);
                        polygon.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bmp));

                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The System.Drawing bitmap is always disposed here. The converted
                        // BitmapSource does not depend on it.
                        if (bmp != null)
                        {
                            bmp.Dispose();
                            bmp = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// エリプス画像の再繪
        /// </summary>
        /// <param name="ellipse">エリプス</param>
        /// <param name="gradation">グラデーション</param>
        /// <param name="isUpdateImage">更新画像</param>
        private void EllipseBlend(System.Windows.Shapes.Ellipse ellipse, double gradation, bool isUpdateImage = false)
        {
            // For an ellipse the bounds are its own Width and Height, so unlike the polygon there
            // is no inner offset to add.
            m_BlendMaxHeight = ellipse.Height;
            m_BlendMaxWidth = ellipse.Width;

            double top = Canvas.GetTop(ellipse);
            double left = Canvas.GetLeft(ellipse);
            int zindex = Panel.GetZIndex(ellipse);
            m_BlendBorder.Tag = ellipse.Tag;
            m_BlendBorder.Width = m_BlendMaxWidth * gradation;
            m_BlendBorder.Height = m_BlendMaxHeight * gradation;
            m_BlendPoint.Key = ellipse.Tag.ToString();
            // Centres the blend rectangle in the ellipse. For example, left 50, width 80 and
            // gradation 0.25 give a border width of 20 and X = 50 + (80 − 20) / 2 = 80.
            m_BlendPoint.X = left + (m_BlendMaxWidth - m_BlendBorder.Width) / 2;
            m_BlendPoint.Y = top + (m_BlendMaxHeight - m_BlendBorder.Height) / 2;
            m_BlendPoint.Zindex = zindex + 1;
            m_BlendPoint.Move();
            m_BlendPoint.IsVisibility = true;//ブレンド矩形アンカー_表示
            m_BlendBorder.Visibility = Visibility.Visible;//ブレンド矩形境界線_表示
            Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
            Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);
            Canvas.SetZIndex(m_BlendBorder, zindex + 1);
            int width = (int)ellipse.Width;
            int height = (int)ellipse.Height;
            //グラデーションブランドがオンの時、画像を書き換える
            if (gradation > 0 && gradation < 1)
            {
                if (isUpdateImage)
                {
                    System.Drawing.Bitmap bmp = null;
                    try
                    {
                        bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        System.Drawing.Imaging.BitmapData data = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        int stride = data.Stride;

                        IIAController.Controller.OpencvUtilController opencvUtilController = new IIAController.Controller.OpencvUtilController();
                        // Unlike the polygon call, no point list is passed. The mask is built from
                        // the bitmap size and the ratio alone.
                        opencvUtilController.EllipseMaskBlend(data.Scan0, width, height, stride, m_BlendBorder.Width / m_BlendMaxWidth);
                        bmp.UnlockBits(data);
                        ellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(bmp));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (bmp != null)
                        {
                            bmp.Dispose();
                            bmp = null;
                        }
                    }
                }
            }
            else
            {
                ellipse.Fill = Brushes.Black;
            }
        }
        private BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            // Encoding to PNG in memory with OnLoad makes the BitmapImage decode everything during
            // EndInit, so the source bitmap can be disposed right after.
            var memoryStream = new MemoryStream();
            bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
            // The stream is rewound after Save so the decoder reads the PNG from its first byte.
            memoryStream.Position = 0;
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = memoryStream;
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            return bitmapImage;
        }




        /// <summary>
        /// アンカーポイントが外に出たら、座標を調整する
        /// </summary>
        /// <param name="anchorPoint"></param>
        /// <returns></returns>
        private int CheckIsOutSide(AnchorPoint anchorPoint)
        {
            // Counts how many edges were clamped. 0 means the anchor was already inside, and any
            // clamp moves the anchor itself.
            int isOutSide = 0;
            // The margin (canvas − grid) / 2 is the gap on each side of a grid centred in the
            // canvas. For example, canvas width 1000 and grid width 800 give a margin of 100, so X
            // 50 is moved to 100.
            if (anchorPoint.X < (_canvas.Width - gridContainer.Width) / 2)
            {
                anchorPoint.X = (_canvas.Width - gridContainer.Width) / 2;
                isOutSide++;
            }
            if (anchorPoint.Y < (_canvas.Height - gridContainer.Height) / 2)
            {
                anchorPoint.Y = (_canvas.Height - gridContainer.Height) / 2;
                isOutSide++;
            }
            // (grid + canvas) / 2 equals canvas − margin, the far edge of the grid area. In the
            // example above, X 950 is clamped to 900.
            if (anchorPoint.Y > _canvas.Height - (_canvas.Height - gridContainer.Height) / 2)
            {
                anchorPoint.Y = (gridContainer.Height + _canvas.Height) / 2;
                isOutSide++;
            }
            if (anchorPoint.X > _canvas.Width - (_canvas.Width - gridContainer.Width) / 2)
            {
                anchorPoint.X = (gridContainer.Width + _canvas.Width) / 2;
                isOutSide++;
            }
            return isOutSide;
        }
        /// <summary>
        ///　内包矩形枠が外に出たら、座標を調整する
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="dstleft"></param>
        /// <param name="dsttop"></param>
        private void CheckIsOutSide(FrameworkElement frameworkElement, ref double dstleft, ref double dsttop)
        {
            // For ellipses and images, the position is the top-left corner. It is adjusted so the
            // whole element, using its Width and Height, stays inside the grid area.
            if (frameworkElement is System.Windows.Shapes.Ellipse || frameworkElement is Image)
            {
                if (dstleft < (_canvas.Width - gridContainer.Width) / 2)
                {
                    dstleft = (_canvas.Width - gridContainer.Width) / 2;
                }
                if (dsttop < (_canvas.Height - gridContainer.Height) / 2)
                {
                    dsttop = (_canvas.Height - gridContainer.Height) / 2;
                }
                // The far-edge checks run after the near-edge ones, so for an element bigger than
                // the area, the bottom and right clamps win.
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
                    (double, double, Point, List<Point>) boundRectWidthHeight = cubicBezierPolygon.GetboundRectWidthHeight();
                    // For a polygon, the clamp acts on its bounding box, which starts at the box
                    // offset (Item3) from the polygon's position. Item1 and Item2 are the box
                    // width and height.
                    double realL = dstleft + boundRectWidthHeight.Item3.X;
                    double realT = dsttop + boundRectWidthHeight.Item3.Y;
                    if (realL < (_canvas.Width - gridContainer.Width) / 2)
                    {
                        realL = (_canvas.Width - gridContainer.Width) / 2;
                        // The clamped box edge is turned back into the polygon position by
                        // subtracting the offset. For example, dstleft 90 with offset 5 gives
                        // realL 95; with a margin of 100 this becomes realL 100 and dstleft 95.
                        dstleft = realL - boundRectWidthHeight.Item3.X;
                    }
                    if (realT < (_canvas.Height - gridContainer.Height) / 2)
                    {
                        realT = (_canvas.Height - gridContainer.Height) / 2;
                        dsttop = realT - boundRectWidthHeight.Item3.Y;
                    }
                    if (realT + boundRectWidthHeight.Item2 > _canvas.Height - (_canvas.Height - gridContainer.Height) / 2)
                    {
                        // The bottom limit keeps the box's full height inside: realT becomes the
                        // grid's bottom edge minus Item2.
                        realT = (gridContainer.Height + _canvas.Height) / 2 - boundRectWidthHeight.Item2;
                        dsttop = realT - boundRectWidthHeight.Item3.Y;
                    }
                    if (realL + boundRectWidthHeight.Item1 > _canvas.Width - (_canvas.Width - gridContainer.Width) / 2)
                    {
                        realL = (gridContainer.Width + _canvas.Width) / 2 - boundRectWidthHeight.Item1;
                        dstleft = realL - boundRectWidthHeight.Item3.X;
                    }

                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage($"cubicBezierPolygon is null"));
                    }
                    catch (InvalidOperationException err)
                    {
                        LogUtils.Error(err);
                    }
                }
            }
        }
        #endregion
    }
}
