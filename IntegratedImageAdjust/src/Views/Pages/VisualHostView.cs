/*
 * A Canvas that draws three warp-grid overlays into three DrawingVisual layers: a gray "real" grid
 * framed by a rectangle, and white "ope" and "disp" grids. Each Set method builds a new frozen
 * StreamGeometry and redraws one layer through RenderOpen, so repeated calls replace that layer's
 * content rather than add to it. The visuals list feeds VisualChildrenCount and GetVisualChild. It
 * holds the three layers first, in a fixed order, followed by any elements added through AddChild.
 * Pen widths are divided by zoom; for example, zoom 2 turns the gray 0.5 stroke into 0.25.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows;
using System.Security.Cryptography;
using LorviZa.Service;
using System.Windows.Interop;
using log4net.Core;
using Microsoft.Extensions.DependencyInjection;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// VisualHost用Class
    /// </summary>
    public class VisualHostView : Canvas
    {
        /// <summary>
        /// List order is drawing order: index 0 is drawn first, so the real grid lies beneath ope,
        /// then disp, then any added elements.
        /// </summary>
        private List<Visual> visuals = new List<Visual>();

        private DrawingVisual _realDrawingVisual = new DrawingVisual();
        private DrawingVisual _opeDrawingVisual = new DrawingVisual();
        private DrawingVisual _dispDrawingVisual = new DrawingVisual();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VisualHostView()
        {
            // Each layer is linked into both the visual and logical trees and appended to visuals,
            // so WPF renders it through GetVisualChild.
            AddVisualChild(_realDrawingVisual);
            AddLogicalChild(_realDrawingVisual);
            visuals.Add(_realDrawingVisual);

            AddVisualChild(_opeDrawingVisual);
            AddLogicalChild(_opeDrawingVisual);
            visuals.Add(_opeDrawingVisual);

            AddVisualChild(_dispDrawingVisual);
            AddLogicalChild(_dispDrawingVisual);
            visuals.Add(_dispDrawingVisual);
        }

        /// <summary>
        /// Real Warp Dataをセットして描画する。
        /// </summary>
        public void SetRealWarpData(RmiaPosition2D[,] warpData, int horCount, int verCount, double scaleX, double scaleY, double offsetX, double offsetY, double width, double height, bool isShowRealGrid, double zoom)
        {
            StreamGeometry geometry = new StreamGeometry();
            StreamGeometryContext ctx = geometry.Open();
            double offset = 0;

            // The frame's origin offset is 6000 if either width ≥ 3840 or height ≥ 2160, otherwise
            // 3000.
            if (width >= 3840 || height >= 2160)
            {
                offset = 6000;
            }
            else
            {
                offset = 3000;
            }
            

            // The frame corners use offset directly and ignore scaleX, scaleY, offsetX and
            // offsetY. For example, 1920×1080 gives corners (3000,3000) to (4920,4080).
            Point pt1 = new Point(offset, offset);
            Point pt2 = new Point(offset + width, offset);
            Point pt3 = new Point(offset, offset + height);
            Point pt4 = new Point(offset + width, offset + height);

            // Each edge is its own open, unfilled figure holding one stroked line: top, left,
            // right, then bottom.
            ctx.BeginFigure(pt1, false, false);
            ctx.LineTo(pt2, true, false);
            ctx.BeginFigure(pt1, false, false);
            ctx.LineTo(pt3, true, false);
            ctx.BeginFigure(pt2, false, false);
            ctx.LineTo(pt4, true, false);
            ctx.BeginFigure(pt3, false, false);
            ctx.LineTo(pt4, true, false);

            // When this is false, only the frame is drawn.
            if (isShowRealGrid)
            {
                for (int v = 0; v < verCount; v++)
                {
                    for (int h = 0; h < horCount; h++)
                    {
                        // Each node connects to its right neighbour and to the node below, so the
                        // last column and last row add no further segments. That gives
                        // (horCount-1)×verCount + horCount×(verCount-1) segments; a 3-wide, 2-tall
                        // grid yields 4 + 3 = 7. warpData must be at least [verCount, horCount],
                        // or indexing throws.
                        if (h < horCount - 1)
                        {
                            // A data point maps to canvas space as X/scaleX + offsetX; for
                            // example, X=800, scaleX=2, offsetX=10 gives 410.
                            Point ph = new Point(warpData[v, h].X / scaleX + offsetX, warpData[v, h].Y / scaleY + offsetY);
                            Point ph1 = new Point(warpData[v, h + 1].X / scaleX + offsetX, warpData[v, h + 1].Y / scaleY + offsetY);
                            ctx.BeginFigure(ph, false, false);
                            ctx.LineTo(ph1, true, false);
                        }

                        if (v < verCount - 1)
                        {
                            Point pv = new Point(warpData[v, h].X / scaleX + offsetX, warpData[v, h].Y / scaleY + offsetY);
                            Point pv1 = new Point(warpData[v + 1, h].X / scaleX + offsetX, warpData[v + 1, h].Y / scaleY + offsetY);
                            ctx.BeginFigure(pv, false, false);
                            ctx.LineTo(pv1, true, false);
                        }
                    }
                }
            }

            ctx.Close();
            // Freezing makes the finished geometry read-only before it is drawn.
            geometry.Freeze();
            // RenderOpen discards the layer's previous drawing; the new geometry takes effect when
            // dc.Close is called.
            DrawingContext dc = _realDrawingVisual.RenderOpen();
            Pen pen = new Pen(System.Windows.Media.Brushes.Gray, 0.5 / zoom);
            dc.DrawGeometry(null, pen, geometry);
            dc.Close();
        }


        /// <summary>
        /// Ope Warp Dataをセットして描画する。
        /// </summary>
        public void SetOpeWarpData(RmiaPosition2D[,] warpDataH, int horCountH, int verCountH, RmiaPosition2D[,] warpDataV, int horCountV, int verCountV, double scaleX, double scaleY, double offsetX, double offsetY, double zoom)
        {
            StreamGeometry geometry = new StreamGeometry();

            StreamGeometryContext ctx = geometry.Open();

            // In the horizontal array, the first index is the row, and segments join neighbours
            // along each row.
            for (int v = 0; v < verCountH; v++)
            {
                for (int h = 0; h < horCountH; h++)
                {
                    if (h < horCountH - 1)
                    {
                        Point ph = new Point(warpDataH[v, h].X / scaleX + offsetX, warpDataH[v, h].Y / scaleY + offsetY);
                        Point ph1 = new Point(warpDataH[v, h + 1].X / scaleX + offsetX, warpDataH[v, h + 1].Y / scaleY + offsetY);
                        ctx.BeginFigure(ph, false, false);
                        ctx.LineTo(ph1, true, false);
                    }

                }
            }
            // The vertical array is indexed [h, v]: the first index is the column, and segments
            // run along the second. For example, horCountV=3 and verCountV=4 draw 3×3 = 9
            // segments.
            for (int h = 0; h < horCountV; h++)
            {
                for (int v = 0; v < verCountV; v++)
                {

                    if (v < verCountV - 1)
                    {
                        Point pv = new Point(warpDataV[h, v].X / scaleX + offsetX, warpDataV[h, v].Y / scaleY + offsetY);
                        Point pv1 = new Point(warpDataV[h, v + 1].X / scaleX + offsetX, warpDataV[h, v + 1].Y / scaleY + offsetY);
                        ctx.BeginFigure(pv, false, false);
                        ctx.LineTo(pv1, true, false);
                    }
                }
            }
            ctx.Close();
            geometry.Freeze();
            DrawingContext dc = _opeDrawingVisual.RenderOpen();
            // A white stroke of 1/zoom; this layer is drawn above the gray real grid.
            Pen pen = new Pen(Brushes.White, 1 / zoom);
            dc.DrawGeometry(null, pen, geometry);
            dc.Close();
        }

        /// <summary>
        /// Dis Warp Dataをセットして描画する。
        /// </summary>
        public void SetDispWarpData(RmiaPosition2D[,] warpDataH, int horCountH, int verCountH, RmiaPosition2D[,] warpDataV, int horCountV, int verCountV, double scaleX, double scaleY, double offsetX, double offsetY, double zoom)
        {
            StreamGeometry geometry = new StreamGeometry();

            StreamGeometryContext ctx = geometry.Open();
            // Same construction as SetOpeWarpData, but rendered into the topmost of the three
            // layers.
            for (int v = 0; v < verCountH; v++)
            {
                for (int h = 0; h < horCountH; h++)
                {
                    if (h < horCountH - 1)
                    {
                        Point ph = new Point(warpDataH[v, h].X / scaleX + offsetX, warpDataH[v, h].Y / scaleY + offsetY);
                        Point ph1 = new Point(warpDataH[v, h + 1].X / scaleX + offsetX, warpDataH[v, h + 1].Y / scaleY + offsetY);
                        ctx.BeginFigure(ph, false, false);
                        ctx.LineTo(ph1, true, false);
                    }
                }
            }

            for (int h = 0; h < horCountV; h++)
            {
                for (int v = 0; v < verCountV; v++)
                {

                    if (v < verCountV - 1)
                    {
                        Point pv = new Point(warpDataV[h, v].X / scaleX + offsetX, warpDataV[h, v].Y / scaleY + offsetY);
                        Point pv1 = new Point(warpDataV[h, v + 1].X / scaleX + offsetX, warpDataV[h, v + 1].Y / scaleY + offsetY);
                        ctx.BeginFigure(pv, false, false);
                        ctx.LineTo(pv1, true, false);
                    }
                }
            }
            ctx.Close();
            geometry.Freeze();
            DrawingContext dc = _dispDrawingVisual.RenderOpen();
            Pen pen = new Pen(Brushes.White, 1 / zoom);
            dc.DrawGeometry(null, pen, geometry);
            dc.Close();
        }

        /// <summary>
        /// Override method
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                // Counts the three layers plus every element added through AddChild.
                return visuals.Count;
            }
        }

        /// <summary>
        /// Override method
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            // A negative index passes this check, and the List indexer then throws
            // ArgumentOutOfRangeException.
            if (index < visuals.Count)
            {
                return visuals[index];
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// 描画用の線を追加する。
        /// </summary>
        public void AddChild(UIElement element)
        {
            // The element goes into Children and is also appended to visuals, so GetVisualChild
            // returns it after the three layers.
            this.Children.Add(element);
            visuals.Add(element);
        }

        /// <summary>
        /// 描画用の線を削除する。
        /// </summary>
        public void RemoveChild(UIElement element)
        {
            // Undoes both additions; List.Remove removes the first match and does nothing if the
            // element is absent.
            this.Children.Remove(element);
            visuals.Remove(element);
        }
    }
}
