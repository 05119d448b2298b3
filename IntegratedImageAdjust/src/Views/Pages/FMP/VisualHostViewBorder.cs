/*
 * Draws a thin outline around a rectangular region on a Canvas and hosts it beside any elements
 * added later. The constructor registers one DrawingVisual as a visual and logical child and as
 * the first entry in visuals, and SetRealWarpData redraws its content on each call. The
 * visual-child overrides read only from visuals, so elements must go through AddChild and
 * RemoveChild to keep that list in step with Children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorviZa.Views.Pages.FMP
{
    public class VisualHostViewBorder : Canvas
    {
        //List of Child visual objects
        private List<Visual> visuals = new List<Visual>();

        /// <summary>
        /// Holds the outline and stays at index 0 of visuals; each SetRealWarpData call replaces
        /// its drawing.
        /// </summary>
        private DrawingVisual _realDrawingVisual = new DrawingVisual();

        public VisualHostViewBorder()
        {
            // 创建绘图容器   
            AddVisualChild(_realDrawingVisual);
            AddLogicalChild(_realDrawingVisual);
            visuals.Add(_realDrawingVisual);
        }

        /// <summary>
        /// 设置真实变形外框
        /// </summary>
        public void SetRealWarpData(double offsetX,double offsetY, double width, double height, double zoom)
        {
            // 创建几何体
            var geometry = new StreamGeometry();
            // 打开容器等待绘制
            StreamGeometryContext context = geometry.Open();
            // 移动起始点
            //左上角
            Point startPoint1 = new Point(offsetX - 2 / zoom, offsetY - 2/zoom);
            // Each corner sits 2/zoom outside the region, so with zoom 2, offset (10,10) and width
            // 100, the top edge runs from (9,9) to (111,9).
            Point endPoint1 = new Point(offsetX + width + 2/zoom, offsetY - 2 / zoom);

            Point startPoint2 = new Point(offsetX - 2 / zoom, offsetY - 2 / zoom);
            Point endPoint2 = new Point(offsetX - 2 / zoom, offsetY + height + 2/zoom);

            Point startPoint3 = new Point(offsetX + width + 2 / zoom, offsetY - 2 / zoom);
            Point endPoint3 = new Point(offsetX + width + 2 / zoom, offsetY + height + 2/zoom );

            Point startPoint4 = new Point(offsetX - 2 / zoom, offsetY + height + 2 / zoom);
            Point endPoint4 = new Point(offsetX + width + 2 / zoom, offsetY + height + 2/zoom );
            // 绘制图形0
            context.BeginFigure(startPoint1, false, false);
            context.LineTo(endPoint1, isStroked: true, isSmoothJoin: false);

            context.BeginFigure(startPoint2, false, false);
            context.LineTo(endPoint2, isStroked: true, isSmoothJoin: false);

            context.BeginFigure(startPoint3, false, false);
            context.LineTo(endPoint3, isStroked: true, isSmoothJoin: false);

            context.BeginFigure(startPoint4, false, false);
            context.LineTo(endPoint4, isStroked: true, isSmoothJoin: false);
            // 关闭容器
            context.Close();
            //（应该）可以提高一点性能
            geometry.Freeze();

            DrawingContext dc = _realDrawingVisual.RenderOpen();

            // Thickness equals the margin, so the stroke, centred on each edge, spans 1/zoom to
            // 3/zoom outside the region and does not overlap it.
            Pen pen = new Pen
            {
                Brush = new SolidColorBrush(Color.FromRgb(3,165,217)),
                Thickness = 2 / zoom
            };

            dc.DrawGeometry(null, pen, geometry);

            dc.Close();

        }

        protected override int VisualChildrenCount
        {
            get { return visuals.Count; }
        }

        protected override Visual GetVisualChild(Int32 index)
        {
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
        /// The element goes into both Children and visuals, since the visual-child overrides count
        /// and index only visuals.
        /// </summary>
        public void AddChild(UIElement element)
        {
            Children.Add(element);
            visuals.Add(element);
        }

        public void RemoveChild(UIElement element)
        {
            Children.Remove(element);
            visuals.Remove(element);
        }
    }
}
