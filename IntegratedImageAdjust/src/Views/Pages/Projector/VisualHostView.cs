/*
 * Draws warp grids as line segments into three DrawingVisual layers that the canvas exposes as its
 * own visual children: a gray real grid with an outline rectangle, and two white grids for the ope
 * and disp data. Each Set method builds a StreamGeometry from a 2D point array, mapping each point
 * as X/scaleX+offsetX and Y/scaleY+offsetY, freezes it, and replaces its layer's drawing. The
 * visual child overrides list the layers first, in order, and then elements added through
 * AddChild.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using LorviZa.Service;
using System;
using System.Collections.Generic;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// グリッド描画クラス
    /// </summary>
    public class VisualHostView : Canvas
    {
        // ビジュアルツリーのみで保持する DrawingVisual リスト
        private List<Visual> visuals = new List<Visual>();

        /// <summary>
        /// Children are rendered in list order, so disp is drawn over ope, which is drawn over
        /// real.
        /// </summary>
        private DrawingVisual _realDrawingVisual = new DrawingVisual();
        private DrawingVisual _opeDrawingVisual = new DrawingVisual();
        private DrawingVisual _dispDrawingVisual = new DrawingVisual();

        /// <summary>
        /// DrawingVisual をレイヤー分追加し描画内容を Visual ツリーに接続するコンストラクタ
        /// </summary>
        public VisualHostView()
        {
            // Visual ツリーへ DrawingVisual を登録する
            AddVisualChild(_realDrawingVisual);
            AddLogicalChild(_realDrawingVisual);
            // Adding to visuals is what makes the layer reachable through GetVisualChild;
            // AddVisualChild only sets up the parent link.
            visuals.Add(_realDrawingVisual);

            AddVisualChild(_opeDrawingVisual);
            AddLogicalChild(_opeDrawingVisual);
            visuals.Add(_opeDrawingVisual);

            AddVisualChild(_dispDrawingVisual);
            AddLogicalChild(_dispDrawingVisual);
            visuals.Add(_dispDrawingVisual);
        }

        /// <summary>
        /// Draws an outline rectangle at the offset with the given width and height and, when
        /// isShowRealGrid is true, a segment from each grid point to its right and lower
        /// neighbours. For example, X=200, scaleX=2 and offsetX=10 map to 110.
        /// </summary>
        public void SetRealWarpData(RmiaPosition2D[,] warpData, int horCount, int verCount, double scaleX, double scaleY, double offsetX, double offsetY, double width, double height, bool isShowRealGrid, double zoom)
        {
            var geometry = new StreamGeometry();
            StreamGeometryContext ctx = geometry.Open();

            Point leftTop = new Point(offsetX, offsetY );
            Point rightTop = new Point(offsetX + width, offsetY);
            Point leftBottom = new Point(offsetX, offsetY + height);
            Point rightBottom = new Point(offsetX + width, offsetY + height);

            // Each edge is its own open, unfilled figure, so the outline is four separate strokes
            // rather than a closed shape.
            ctx.BeginFigure(leftTop, false, false);
            ctx.LineTo(rightTop, true, false);

            ctx.BeginFigure(leftTop, false, false);
            ctx.LineTo(leftBottom, true, false);

            ctx.BeginFigure(rightTop, false, false);
            ctx.LineTo(rightBottom, true, false);

            ctx.BeginFigure(leftBottom, false, false);
            ctx.LineTo(rightBottom, true, false);

            if (isShowRealGrid)
            {
                // warpData is indexed [row, column] and needs at least verCount by horCount
                // points; with 3 columns and 2 rows this adds 4 horizontal and 3 vertical
                // segments.
                for (int v = 0; v < verCount; v++)
                {
                    for (int h = 0; h < horCount; h++)
                    {
                        // 右方向
                        if (h < horCount - 1)
                        {
                            var start = new Point((warpData[v, h].X / scaleX) + offsetX, (warpData[v, h].Y / scaleY) + offsetY);
                            var end = new Point((warpData[v, h + 1].X / scaleX) + offsetX, (warpData[v, h + 1].Y / scaleY) + offsetY);
                            ctx.BeginFigure(start, false, false);
                            ctx.LineTo(end, true, false);
                        }
                        // 下方向
                        if (v < verCount - 1)
                        {
                            var start = new Point((warpData[v, h].X / scaleX) + offsetX, (warpData[v, h].Y / scaleY) + offsetY);
                            var end = new Point((warpData[v + 1, h].X / scaleX) + offsetX, (warpData[v + 1, h].Y / scaleY) + offsetY);
                            ctx.BeginFigure(start, false, false);
                            ctx.LineTo(end, true, false);
                        }
                    }
                }
            }
            ctx.Close();
            // Freezing after Close makes the geometry read-only, so the renderer can use it
            // without tracking changes.
            geometry.Freeze();
            // 描画を行うコードブロック
            DrawingContext dc = _realDrawingVisual.RenderOpen();
            // The stroke shrinks as zoom grows: zoom 2 gives a width of 0.25.
            var pen = new Pen(Brushes.Gray, 0.5/zoom);
            dc.DrawGeometry(null, pen, geometry);
            dc.Close();
        }

        /// <summary>
        /// Takes two arrays with their own counts: warpDataH gives horizontal lines indexed [row,
        /// column], warpDataV gives vertical lines indexed [column, row]. No outline is drawn here.
        /// </summary>
        public void SetOpeWarpData(RmiaPosition2D[,] warpDataH, int horCountH, int verCountH, RmiaPosition2D[,] warpDataV, int horCountV, int verCountV, double scaleX, double scaleY, double offsetX, double offsetY, double zoom)
        {
            var geometry = new StreamGeometry();
            StreamGeometryContext ctx = geometry.Open();

            for (int v = 0; v < verCountH; v++)
            {
                for (int h = 0; h < horCountH; h ++)
                {
                    // 右方向
                    if (h < horCountH - 1)
                    {
                        var start = new Point((warpDataH[v, h].X / scaleX) + offsetX , (warpDataH[v, h].Y / scaleY) + offsetY);
                        var end = new Point((warpDataH[v, h + 1].X / scaleX) + offsetX , (warpDataH[v, h + 1].Y / scaleY) + offsetY);
                        ctx.BeginFigure(start, false, false);
                        ctx.LineTo(end, true, false);
                    }
                }
            }

            // The outer loop runs over columns to match warpDataV's [h, v] indexing; a column with
            // verCountV 4 gives 3 segments.
            for (int h = 0; h < horCountV; h++)
            {
                for (int v = 0; v < verCountV; v++)
                {
                    // 下方向
                    if (v < verCountV - 1)
                    {
                        var start = new Point((warpDataV[h, v].X / scaleX) + offsetX, (warpDataV[h, v].Y / scaleY) + offsetY);
                        var end = new Point((warpDataV[h, v + 1].X / scaleX) + offsetX, (warpDataV[h, v + 1].Y / scaleY) + offsetY);
                        ctx.BeginFigure(start, false, false);
                        ctx.LineTo(end, true, false);
                    }
                }
            }

            ctx.Close();
            geometry.Freeze();
            // 描画を行うコードブロック
            DrawingContext dc = _opeDrawingVisual.RenderOpen();
            // At the same zoom this pen is twice as wide as the real grid's.
            var pen = new Pen(Brushes.White, 1/zoom);
            dc.DrawGeometry(null, pen, geometry);
            dc.Close();
        }

        /// <summary>
        /// Builds the same geometry as SetOpeWarpData from the same kind of input, but draws it
        /// into the disp layer, the topmost of the three.
        /// </summary>
        public void SetDispWarpData(RmiaPosition2D[,] warpDataH, int horCountH, int verCountH, RmiaPosition2D[,] warpDataV, int horCountV, int verCountV, double scaleX, double scaleY, double offsetX, double offsetY, double zoom)
        {
            var geometry = new StreamGeometry();
            StreamGeometryContext ctx = geometry.Open();

            for (int v = 0; v < verCountH; v++)
            {
                for (int h = 0; h < horCountH; h++)
                {
                    // 右方向
                    if (h < horCountH - 1)
                    {
                        var start = new Point((warpDataH[v, h].X / scaleX) + offsetX, (warpDataH[v, h].Y / scaleY) + offsetY);
                        var end = new Point((warpDataH[v, h + 1].X / scaleX) + offsetX, (warpDataH[v, h + 1].Y / scaleY) + offsetY);
                        ctx.BeginFigure(start, false, false);
                        ctx.LineTo(end, true, false);
                    }
                }
            }

            for (int h = 0; h < horCountV; h++)
            {
                for (int v = 0; v < verCountV; v++)
                {
                    // 下方向
                    if (v < verCountV - 1)
                    {
                        var start = new Point((warpDataV[h, v].X / scaleX) + offsetX, (warpDataV[h, v].Y / scaleY) + offsetY);
                        var end = new Point((warpDataV[h, v + 1].X / scaleX) + offsetX, (warpDataV[h, v + 1].Y / scaleY) + offsetY);
                        ctx.BeginFigure(start, false, false);
                        ctx.LineTo(end, true, false);
                    }
                }
            }

            ctx.Close();
            geometry.Freeze();
            // 描画を行うコードブロック
            DrawingContext dc = _dispDrawingVisual.RenderOpen();
            var pen = new Pen(Brushes.White, 1/zoom);
            dc.DrawGeometry(null, pen, geometry);
            dc.Close();
        }

        protected override int VisualChildrenCount
        {
            // The count covers the three layers plus any AddChild elements and has to agree with
            // GetVisualChild.
            get { return visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Indexes 0 to 2 are the real, ope and disp layers; higher indexes are AddChild
            // elements in the order they were added.
            if (index < visuals.Count)
                return visuals[index];
            throw new IndexOutOfRangeException();
        }

        public void AddChild(UIElement element)
        {
            // Children gives the element Canvas layout and positioning, while visuals lists it
            // after the layers.
            Children.Add(element);
            visuals.Add(element);
        }

        public void RemoveChild(UIElement element)
        {
            // Mirrors AddChild so that Children and visuals stay matched.
            Children.Remove(element);
            visuals.Remove(element);
        }
    }

}
