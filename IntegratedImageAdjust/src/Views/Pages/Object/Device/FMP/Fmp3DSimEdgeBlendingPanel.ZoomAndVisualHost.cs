/*
 * Handles zoom, scroll, background image and view-model selection for the edge-blending page, and
 * defines a canvas that draws warp grids. The zoom buttons change the view model's Scale by name
 * in 0.01 steps. ResetScale then sizes thumbs, line strokes and cursors in inverse proportion to
 * that scale, so they keep a constant on-screen size. The background image is read from the
 * object's project space, and upload falls back to download when the file is missing.
 * VisualHostView holds three DrawingVisuals that are redrawn in full on each Set…WarpData call.
 * These sit beneath elements added through AddChild, and both kinds share one list that backs the
 * visual-child overrides.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Wpf.Ui.Controls;
using PointF = System.Drawing.PointF;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimEdgeBlendingPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// ズームイン
        /// </summary>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // The direct cast unboxes the value, so it works only when the view model's Scale
            // holds a boxed double; any other numeric type throws InvalidCastException here.
            double scale = (double)Utilities.Utilities.GetFieldValueByName(this._viewModel, "Scale");

            // Each click adds 0.01 and clamps the result to 0.1–10; for example 9.995 + 0.01 =
            // 10.005 becomes 10.0, so repeated clicks stay at the limit.
            scale = Math.Max(0.1, Math.Min(10.0, scale + 0.01));

            Utilities.Utilities.SetFieldValueByName(this._viewModel, "Scale", scale);
        }

        /// <summary>
        /// Mirrors gridZoomIn_Click with a minus step, reading and writing Scale by name in the
        /// same way.
        /// </summary>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            double scale = (double)Utilities.Utilities.GetFieldValueByName(this._viewModel, "Scale");

            // Same clamp from below: 0.105 − 0.01 = 0.095 is raised back to 0.1, so scale never
            // reaches zero and the 1/scale divisions in ResetScale stay finite.
            scale = Math.Max(0.1, Math.Min(10.0, scale - 0.01));

            Utilities.Utilities.SetFieldValueByName(this._viewModel, "Scale", scale);
        }

        /// <summary>
        /// ズームの初期化
        /// </summary>
        public void ResetScale()
        {
            double scale = Convert.ToDouble(Utilities.Utilities.GetFieldValueByName(this._viewModel, "Scale"));
            // FlipAngle is made a whole number before being stored as a double, so the exact
            // equality tests against 0, 90, 180 and 270 below compare whole values; any other
            // angle leaves all cursors unchanged.
            double flipAngle = Convert.ToInt32(Utilities.Utilities.GetFieldValueByName(this._viewModel, "FlipAngle"));
            ZoomCanvas m_Canvas = this._canvas;

            // Iterate elements in Canvas.
            // 遍历Canvas的元素。
            foreach (var element in m_Canvas.Children)
            {
                // Only Thumb control in m_Canvas can adjust grid.
                // 只有m_Canvas中的Thumb控价可以调节格子
                if (element is Thumb)
                {
                    Thumb thumbPoint = element as Thumb;
                    if (thumbPoint != null)
                    {
                        // Thumb move by this value
                        // 此值用于Thumb的移动
                        TranslateTransform translateTransform = new TranslateTransform();


                        // For TranslateTransform, depending on anchor point size and type(diamond or dot).
                        // 对于TransTransform, 根据锚点的大小和类型进行相应的变换(菱形或点)。
                        if (thumbPoint.Style == thumbPoint.FindResource("ThumbDiamondStyle") as Style)
                        {
                            // Thumbs are resized to 10/scale, so the translate keeps a shrunk
                            // thumb centred where a 10-unit one was: at scale 2 the size is 5 and
                            // the shift is (10−5)/2 = 2.5, giving a centre of 2.5 + 2.5 = 5.
                            // Diamond-style thumbs move only in X, by √2 times that amount (≈3.54
                            // at scale 2).
                            translateTransform.X = Math.Sqrt(2) * (10 - 10 / scale) / 2;
                        }
                        else
                        {
                            translateTransform.X = (10 - 10 / scale) / 2;
                            translateTransform.Y = (10 - 10 / scale) / 2;
                        }
                        // Border, width and height are all divided by scale, so after the view
                        // multiplies by scale they come back to 1 and 10 units again.
                        thumbPoint.BorderThickness = new Thickness(1.0 / scale);
                        thumbPoint.RenderTransform = translateTransform;
                        thumbPoint.Height = 10 / scale;
                        thumbPoint.Width = 10 / scale;
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(
                                DebugInfo.FormatMessage("thumbpoint is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
            }
            // Edge anchors get a resize cursor matching the screen direction they move in. At 0°
            // and 180°, W/E drag horizontally and N/S vertically; at 90° and 270° the pairs swap.
            // Anchor types other than W, E, N and S keep whatever cursor they had.
            foreach (var anchorPoint in this._anchorPointList)
            {
                if (flipAngle == 0 ||  flipAngle == 180)
                {
                    if (anchorPoint.AnchorPointType == AnchorPointType.W
                        || anchorPoint.AnchorPointType == AnchorPointType.E)
                    {
                        anchorPoint.Cursor = Cursors.SizeWE;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.N
                       || anchorPoint.AnchorPointType == AnchorPointType.S)
                    {
                        anchorPoint.Cursor = Cursors.SizeNS;
                    }
                } else if (flipAngle == 90 || flipAngle == 270)
                {
                    if (anchorPoint.AnchorPointType == AnchorPointType.W
                        || anchorPoint.AnchorPointType == AnchorPointType.E)
                    {
                        anchorPoint.Cursor = Cursors.SizeNS;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.N
                       || anchorPoint.AnchorPointType == AnchorPointType.S)
                    {
                        anchorPoint.Cursor = Cursors.SizeWE;
                    }
                }
            }
            // All nine bezier strokes use 2/scale so they show as 2 units wide at any zoom; at
            // scale 4 each is 0.5.
            this._bezierLineLeftStart.StrokeThickness = 2 / scale;
            this._bezierLineLeftEnd.StrokeThickness = 2 / scale;
            this._bezierLineRightStart.StrokeThickness = 2 / scale;
            this._bezierLineRightEnd.StrokeThickness = 2 / scale;
            this._bezierLineUpperStart.StrokeThickness = 2 / scale;
            this._bezierLineUpperEnd.StrokeThickness = 2 / scale;
            this._bezierLineLowerStart.StrokeThickness = 2 / scale;
            this._bezierLineLowerEnd.StrokeThickness = 2 / scale;
            this._selectedBezierLine.StrokeThickness = 2 / scale;

            // The flip centre is half the viewbox size multiplied by the current scale; a width of
            // 1920 at scale 0.5 gives FlipCenterX = 480.
            Utilities.Utilities.SetFieldValueByName(this._viewModel, "FlipCenterX", this.gridViewbox.Width * scale / 2);
            Utilities.Utilities.SetFieldValueByName(this._viewModel, "FlipCenterY", this.gridViewbox.Height * scale / 2);
        }

        /// <summary>
        /// 画像取得
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        private BitmapImage GetImage(string imagePath)
        {
            // When the file does not exist, null is returned. Callers get no image rather than an
            // exception.
            BitmapImage blackImage = new BitmapImage();
            if (File.Exists(imagePath))
            {
                // BeginInit/EndInit bracket the property assignments; StreamSource must be set in
                // between.
                blackImage.BeginInit();
                // OnLoad makes EndInit decode all pixels immediately, which is why the memory
                // stream can be disposed as soon as the using block ends without losing the image.
                blackImage.CacheOption = BitmapCacheOption.OnLoad;
                // The whole file is read into memory first, so the bitmap holds no handle on the
                // file and the file can be replaced or downloaded again while the image is shown.
                using (Stream ms = new MemoryStream(File.ReadAllBytes(imagePath)))
                {
                    blackImage.StreamSource = ms;
                    blackImage.EndInit();
                    // Freezing makes the bitmap immutable and lets it be used from threads other
                    // than the one that created it.
                    blackImage.Freeze();
                }
                return blackImage;
            }
            return null;
        }

        /// <summary>
        /// 背景イメージのセット
        /// </summary>
        public void SetBackgroundImage(bool enableFlg)
        {
            // Size comes from the resolution info on every call, so the image element keeps the
            // output resolution even when disabled and its source is null.
            this._backgroundImage.Height = _resolutionInfo.Height;
            this._backgroundImage.Width = _resolutionInfo.Width;
            if (enableFlg)
            {
                // The path is the object's space string joined directly to ImagePath with no
                // separator added, so one of the two must supply it.
                string fileName = ProjectManager.GetInstance().GetObjectSpace(this._baseObject) + this._ebAdjustData.ImagePath;

                // In ControlMode 0, projecting markers are refreshed only when _lineFlg is
                // non-zero; every other mode recomputes content blending. Either runs before the
                // new image is assigned.
                if (this._ebAdjustData.EbSetting.ControlMode == 0)
                {
                    if(this._lineFlg != 0)
                    {
                        UpdateProjectingMarkers();
                    }
                }
                else
                {
                    this.CalcContentBlending();
                }
                this._backgroundImage.Source = this.GetImage(fileName);
            }
            else
            {
                // Disabling clears the picture.
                this._backgroundImage.Source = null;
            }
        }

        /// <summary>
        /// アップロード
        /// </summary>
        public void UploadData()
        {
            // Uses the same path rule as SetBackgroundImage, so both look for the image in the
            // same place.
            String imageFilepath = ProjectManager.GetInstance().GetObjectSpace(this._baseObject) + this._ebAdjustData.ImagePath;

            if (File.Exists(imageFilepath))
            {
                // When the image exists locally, the view model's UploadData is called by name
                // with the full path.
                Utilities.Utilities.InvokeMethod(this._viewModel, "UploadData", new object[] { imageFilepath });
            }
            else
            {
                // With no local file, DownloadData gets the relative ImagePath and the background
                // is refreshed right away. If the file is still absent at that moment, GetImage
                // returns null and the background shows nothing.
                Utilities.Utilities.InvokeMethod(this._viewModel, "DownloadData", new object[] { this._ebAdjustData.ImagePath });
                SetBackgroundImage(true);
            }
        }

        /// <summary>
        /// shiftキー＋マウスボタンによるスクロール
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Sketchpad_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Only Shift+wheel scrolls horizontally. One typical wheel notch (Delta 120) moves
                // 24 units, and a positive delta (wheel away from the user) scrolls left because
                // the offset is subtracted.
                double offset = e.Delta / 5.0;
                offset = this.mainsv.HorizontalOffset - offset;
                this.mainsv.ScrollToHorizontalOffset(offset);
                // Reissues the current vertical offset so this gesture asks the ScrollViewer for a
                // horizontal change only.
                this.mainsv.ScrollToVerticalOffset(this.mainsv.VerticalOffset);
            }
        }

        /// <summary>
        /// ViewModelのインスタンスを取得
        /// </summary>
        private void CreateViewModel()
        {
            // The view model type follows the device shown in the right floating window: a 3D
            // ProjectorObject or 3D FmpOutput gets the matching 3D sim view model, and a non-3D
            // FmpOutput gets the plain edge-blending one. A missing panel, empty id, unknown
            // object or any other type leaves _viewModel as it was.
            var panel = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();

            string showDeviceId = string.Empty;

            if (panel != null)
            {
                showDeviceId = panel.ShowDeviceId;
                if (!string.IsNullOrEmpty(showDeviceId))
                {
                    var model = MasterDataManager.Default.GetObject(showDeviceId);
                    if (model != null)
                    {
                        if (model.Is3DObject)
                        {
                            if (model is ProjectorObject)
                            {
                                this._viewModel = new Projector3DSimEdgeBlendingPanelViewModel();
                            }
                            else if (model is FmpOutput)
                            {
                                this._viewModel = new Fmp3DSimEdgeBlendingPanelViewModel();
                            }
                        }
                        else
                        {
                            if (model is FmpOutput)
                            {
                                this._viewModel = new FmpEdgeBlendingPanelViewModel();
                            }
                        }

                    }
                }
            }
        }
    }
    /// <summary>
    /// 3D演出パネル
    /// </summary>
    public class VisualHostView : Canvas
    {
        /// <summary>
        /// Backs VisualChildrenCount and GetVisualChild, so list order is drawing order. The three
        /// DrawingVisuals added in the constructor take indices 0–2 and are drawn beneath anything
        /// added later through AddChild.
        /// </summary>
        List<Visual> visuals = new List<Visual>();

        /// <summary>
        /// 作成、変更、移動及び合成た実測グリッド
        /// </summary>
        private DrawingVisual _realDrawingVisual = new DrawingVisual();
        /// <summary>
        /// 調整グリッド
        /// </summary>
        private DrawingVisual _opeDrawingVisual = new DrawingVisual();
        /// <summary>
        /// 投影グリッド
        /// </summary>
        private DrawingVisual _dispDrawingVisual = new DrawingVisual();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VisualHostView()
        {
            // DrawingVisual
            AddVisualChild(this._realDrawingVisual);
            // Registering each visual as both a visual and a logical child, and listing it in
            // visuals, is what makes it render and take part in the tree.
            AddLogicalChild(this._realDrawingVisual);
            visuals.Add(this._realDrawingVisual);

            // DrawingVisual
            AddVisualChild(this._opeDrawingVisual);
            AddLogicalChild(this._opeDrawingVisual);
            visuals.Add(this._opeDrawingVisual);

            // DrawingVisual
            AddVisualChild(this._dispDrawingVisual);
            AddLogicalChild(this._dispDrawingVisual);
            visuals.Add(this._dispDrawingVisual);
        }

        /// <summary>
        /// 実測グリッドを描く
        /// </summary>
        /// <param name="warpData"></param>
        /// <param name="horCount"></param>
        /// <param name="verCount"></param>
        /// <param name="scaleX"></param>
        /// <param name="scaleY"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="isShowRealGrid"></param>
        /// <param name="zoom"></param>
        public void SetRealWarpData(RmiaPosition2D[,] warpData
            , int horCount
            , int verCount
            , double scaleX
            , double scaleY
            , double offsetX
            , double offsetY
            , double width
            , double height
            , bool isShowRealGrid
            , double zoom)
        {

            // All segments go into one StreamGeometry, drawn with a single pen. This replaces the
            // drawing-area border and, optionally, the measured grid in one call.
            StreamGeometry streamGeometry = new StreamGeometry();
            StreamGeometryContext streamGeometryContext = streamGeometry.Open();

            // 描画エリアのボーダー
            var pointL2R1 = new System.Windows.Point(offsetX, offsetY);
            var pointR2R1 = new System.Windows.Point(offsetX + width, offsetY);
            var pointL2R2 = new System.Windows.Point(offsetX, offsetY + height);
            var pointR2R2 = new System.Windows.Point(offsetX + width, offsetY + height);
            // The border is four separate unfilled, unclosed figures of one line each, rather than
            // a closed rectangle.
            streamGeometryContext.BeginFigure(pointL2R1, false, false);
            streamGeometryContext.LineTo(pointR2R1, true, false);

            streamGeometryContext.BeginFigure(pointL2R1, false, false);
            streamGeometryContext.LineTo(pointL2R2, true, false);

            streamGeometryContext.BeginFigure(pointR2R1, false, false);
            streamGeometryContext.LineTo(pointR2R2, true, false);

            streamGeometryContext.BeginFigure(pointL2R2, false, false);
            streamGeometryContext.LineTo(pointR2R2, true, false);

            // Each node links to its right and lower neighbours, skipping the last column and row.
            // For 3 columns by 2 rows this gives 2×2 horizontal and 3×1 vertical segments;
            // warpData is indexed [row, col] and must be at least verCount by horCount.
            if (isShowRealGrid)
            {
                for (int row = 0; row < verCount; row++)
                {
                    for (int col = 0; col < horCount; col++)
                    {
                        // 線1
                        if (col < horCount - 1)
                        {
                            // Grid coordinates are divided by the scale and shifted by the offset:
                            // X = 960 with scaleX 2 and offsetX 10 lands at 490.
                            var p1 = new System.Windows.Point(warpData[row, col].X / scaleX + offsetX, warpData[row, col].Y / scaleY + offsetY);
                            var p2 = new System.Windows.Point(warpData[row, col + 1].X / scaleX + offsetX, warpData[row, col + 1].Y / scaleY + offsetY);

                            streamGeometryContext.BeginFigure(p1, false, false);
                            streamGeometryContext.LineTo(p2, true, false);

                        }
                        // 線2
                        if (row < verCount - 1)
                        {
                            var p1 = new System.Windows.Point(warpData[row, col].X / scaleX + offsetX, warpData[row, col].Y / scaleY + offsetY);
                            var p2 = new System.Windows.Point(warpData[row + 1, col].X / scaleX + offsetX, warpData[row + 1, col].Y / scaleY + offsetY);

                            streamGeometryContext.BeginFigure(p1, false, false);
                            streamGeometryContext.LineTo(p2, true, false);
                        }
                    }
                }
            }
            // The context must be closed before the geometry is used. Freezing then makes it
            // read-only and cheaper to render.
            streamGeometryContext.Close();
            streamGeometry.Freeze();

            // RenderOpen discards the visual's previous content, so each call fully replaces the
            // grid instead of adding to it.
            var drawingContext = this._realDrawingVisual.RenderOpen();
            Pen pen1;
            // Stroke width is divided by zoom, keeping the grey lines at 0.5 units on screen at
            // any zoom level.
            pen1 = new Pen(Brushes.Gray, 0.5 / zoom);
            drawingContext.DrawGeometry(null, pen1, streamGeometry);
            drawingContext.Close();
        }

        /// <summary>
        /// 調整グリッドを描く
        /// </summary>
        /// <param name="warpDataH"></param>
        /// <param name="horCountH"></param>
        /// <param name="verCountH"></param>
        /// <param name="warpDataV"></param>
        /// <param name="horCountV"></param>
        /// <param name="verCountV"></param>
        /// <param name="scaleX"></param>
        /// <param name="scaleY"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        /// <param name="zoom"></param>
        public void SetOpeWarpData(
            RmiaPosition2D[,] warpDataH,
            int horCountH,
            int verCountH,
            RmiaPosition2D[,] warpDataV,
            int horCountV,
            int verCountV,
            double scaleX,
            double scaleY,
            double offsetX,
            double offsetY,
            double zoom)
        {
            StreamGeometry streamGeometry = new StreamGeometry();
            StreamGeometryContext streamGeometryContext = streamGeometry.Open();

            // Horizontal lines come only from warpDataH, indexed [row, col], joining each node to
            // the next one in its row.
            for (int row = 0; row < verCountH; row++)
            {
                for (int col = 0; col < horCountH; col++)
                {
                    // 線1
                    if (col < horCountH - 1)
                    {
                        var p1 = new System.Windows.Point(warpDataH[row, col].X / scaleX + offsetX, warpDataH[row, col].Y / scaleY + offsetY);
                        var p2 = new System.Windows.Point(warpDataH[row, col + 1].X / scaleX + offsetX, warpDataH[row, col + 1].Y / scaleY + offsetY);

                        streamGeometryContext.BeginFigure(p1, false, false);
                        streamGeometryContext.LineTo(p2, true, false);

                    }
                }
            }

            // Vertical lines come only from warpDataV, whose first index is the column ([col,
            // row]); each node joins the next one down the same column.
            for (int col = 0; col < horCountV; col++)
            {
                for (int row = 0; row < verCountV; row++)
                {
                    // 線2
                    if (row < verCountV - 1)
                    {
                        var p1 = new System.Windows.Point(warpDataV[col, row].X / scaleX + offsetX, warpDataV[col, row].Y / scaleY + offsetY);
                        var p2 = new System.Windows.Point(warpDataV[col, row + 1].X / scaleX + offsetX, warpDataV[col, row + 1].Y / scaleY + offsetY);

                        streamGeometryContext.BeginFigure(p1, false, false);
                        streamGeometryContext.LineTo(p2, true, false);
                    }
                }
            }
            streamGeometryContext.Close();
            streamGeometry.Freeze();

            var drawingContext = this._opeDrawingVisual.RenderOpen();
            Pen pen1;
            // The adjustment grid uses a white pen one unit wide on screen at any zoom.
            pen1 = new Pen(Brushes.White, 1 / zoom);
            drawingContext.DrawGeometry(null, pen1, streamGeometry);
            drawingContext.Close();
        }

        /// <summary>
        /// 投影グリッドを描く
        /// </summary>
        /// <param name="warpDataH"></param>
        /// <param name="horCountH"></param>
        /// <param name="verCountH"></param>
        /// <param name="warpDataV"></param>
        /// <param name="horCountV"></param>
        /// <param name="verCountV"></param>
        /// <param name="scaleX"></param>
        /// <param name="scaleY"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        /// <param name="zoom"></param>
        public void SetDispWarpData(
            RmiaPosition2D[,] warpDataH,
            int horCountH,
            int verCountH,
            RmiaPosition2D[,] warpDataV,
            int horCountV,
            int verCountV,
            double scaleX,
            double scaleY,
            double offsetX,
            double offsetY,
            double zoom)
        {
            // Builds the same two-array geometry as SetOpeWarpData, with the same pen, but draws
            // it into the projection visual, so the two grids can be shown and updated separately.
            StreamGeometry streamGeometry = new StreamGeometry();
            StreamGeometryContext streamGeometryContext = streamGeometry.Open();

            for (int row = 0; row < verCountH; row++)
            {
                for (int col = 0; col < horCountH; col++)
                {
                    // 線1
                    if (col < horCountH - 1)
                    {
                        var p1 = new System.Windows.Point(warpDataH[row, col].X / scaleX + offsetX, warpDataH[row, col].Y / scaleY + offsetY);
                        var p2 = new System.Windows.Point(warpDataH[row, col + 1].X / scaleX + offsetX, warpDataH[row, col + 1].Y / scaleY + offsetY);

                        streamGeometryContext.BeginFigure(p1, false, false);
                        streamGeometryContext.LineTo(p2, true, false);

                    }
                }
            }

            for (int col = 0; col < horCountV; col++)
            {
                for (int row = 0; row < verCountV; row++)
                {
                    // 線2
                    if (row < verCountV - 1)
                    {
                        var p1 = new System.Windows.Point(warpDataV[col, row].X / scaleX + offsetX, warpDataV[col, row].Y / scaleY + offsetY);
                        var p2 = new System.Windows.Point(warpDataV[col, row + 1].X / scaleX + offsetX, warpDataV[col, row + 1].Y / scaleY + offsetY);

                        streamGeometryContext.BeginFigure(p1, false, false);
                        streamGeometryContext.LineTo(p2, true, false);
                    }
                }
            }
            streamGeometryContext.Close();
            streamGeometry.Freeze();

            var drawingContext = this._dispDrawingVisual.RenderOpen();
            Pen pen1;
            pen1 = new Pen(Brushes.White, 1 / zoom);
            drawingContext.DrawGeometry(null, pen1, streamGeometry);
            drawingContext.Close();
        }


        // Provide a required override for the VisualChildrenCount property.
        protected override int VisualChildrenCount => visuals.Count;

        // Provide a required override for the GetVisualChild method.
        protected override Visual GetVisualChild(int index)
        {
            // Indices at or beyond the count raise IndexOutOfRangeException; a negative index
            // reaches the list and fails there.
            if (index < visuals.Count)
            {
                return visuals[index];
            }

            throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// Visual要素を追加する
        /// </summary>
        /// <param name="element"></param>
        public void AddChild(UIElement element)
        {
            // Elements must be added through this method to be drawn. Because the overrides read
            // only visuals, an element put into Children by other means is not returned as a
            // visual child.
            this.Children.Add(element);
            visuals.Add(element);
        }

        /// <summary>
        ///Visual要素を削除する
        /// </summary>
        /// <param name="element"></param>
        public void RemoveChild(UIElement element)
        {
            // Removes the element from both collections, keeping Children and visuals in step; the
            // three DrawingVisuals are never removed this way.
            this.Children.Remove(element);
            visuals.Remove(element);
        }
    }
}
