/*
 * Builds the line-mask overlay on the panel's canvas from a MaskAdjustData. The mask has four
 * edges (left, up, right, down), and each edge gets two endpoint anchors, a computed midpoint
 * anchor, a filled polygon reaching to the canvas border, and a stroked line between its
 * endpoints. ReloadLineMask appends the twelve anchors to m_anchorPoints, stores the shapes in the
 * class's m_Line* fields, connects every anchor thumb to shared mouse and drag handlers, adds
 * everything to m_Canvas, and then shows or collapses it all from IsLineEnable.
 * LineMaskThumb_MouseLeftButtonDown switches the toolbar to the selector tool before passing the
 * press to the general thumb handler.
 */
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    public partial class Fmp3DSimMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Reload line mask.
        /// </summary>
        /// <param name="adjustData">The data.</param>
        private void ReloadLineMask(MaskAdjustData adjustData)
        {
            // Reads the view model's "Scale" field by name. The unboxing cast only succeeds when
            // that field holds a double, and anything else throws. Three of the edge lines divide
            // the border thickness by this value, so a scale of 0 makes their thickness infinite.
            var scale = (double)Utilities.Utilities.GetFieldValueByName(m_ViewModel, "Scale");
            // Starts as Collapsed and becomes Visible only when IsLineEnable is set. At the end it
            // is applied to the four polygons and four lines, while the anchors take the boolean
            // directly.
            var rindex = Visibility.Collapsed;
            if (adjustData.IsLineEnable)
            {
                rindex = Visibility.Visible;
            }

            // Each side's two endpoints come straight from the data, and the anchor type marks the
            // side: W for left, N for up, E for right, S for down.
            AnchorPoint leftTopPoint = new AnchorPoint(adjustData.LineLeftPoint1.X, adjustData.LineLeftPoint1.Y, AnchorPointType.W, "LeftLine1", 1, "");
            AnchorPoint leftBottomPoint = new AnchorPoint(adjustData.LineLeftPoint2.X, adjustData.LineLeftPoint2.Y, AnchorPointType.W, "LeftLine2", 4, "");
            // The midpoint is not stored in the data but averaged from the two endpoints, so
            // endpoints (100, 50) and (120, 250) give a midpoint anchor at (110, 150).
            AnchorPoint leftMiddlePoint = new AnchorPoint((adjustData.LineLeftPoint1.X + adjustData.LineLeftPoint2.X) / 2d, (adjustData.LineLeftPoint1.Y + adjustData.LineLeftPoint2.Y) / 2d, AnchorPointType.W, "LeftLineMid", 1, "");

            AnchorPoint upLeftPoint = new AnchorPoint(adjustData.LineUpperPoint1.X, adjustData.LineUpperPoint1.Y, AnchorPointType.N, "UpLine1", 2, "");
            AnchorPoint upRightPoint = new AnchorPoint(adjustData.LineUpperPoint2.X, adjustData.LineUpperPoint2.Y, AnchorPointType.N, "UpLine2", 2, "");
            AnchorPoint upMiddlePoint = new AnchorPoint((adjustData.LineUpperPoint1.X + adjustData.LineUpperPoint2.X) / 2d, (adjustData.LineUpperPoint1.Y + adjustData.LineUpperPoint2.Y) / 2d, AnchorPointType.N, "UpLineMid", 2, "");

            AnchorPoint rightTopPoint = new AnchorPoint(adjustData.LineRightPoint1.X, adjustData.LineRightPoint1.Y, AnchorPointType.E, "RightLine1", 3, "");
            AnchorPoint rightBottomPoint = new AnchorPoint(adjustData.LineRightPoint2.X, adjustData.LineRightPoint2.Y, AnchorPointType.E, "RightLine2", 3, "");
            AnchorPoint rightMiddlePoint = new AnchorPoint((adjustData.LineRightPoint1.X + adjustData.LineRightPoint2.X) / 2d, (adjustData.LineRightPoint1.Y + adjustData.LineRightPoint2.Y) / 2d, AnchorPointType.E, "RightLineMid", 3, "");

            AnchorPoint downLeftPoint = new AnchorPoint(adjustData.LineLowerPoint1.X, adjustData.LineLowerPoint1.Y, AnchorPointType.S, "DownLine1", 1, "");
            AnchorPoint downRightPoint = new AnchorPoint(adjustData.LineLowerPoint2.X, adjustData.LineLowerPoint2.Y, AnchorPointType.S, "DownLine2", 4, "");
            AnchorPoint downMiddlePoint = new AnchorPoint((adjustData.LineLowerPoint1.X + adjustData.LineLowerPoint2.X) / 2d, (adjustData.LineLowerPoint1.Y + adjustData.LineLowerPoint2.Y) / 2d, AnchorPointType.S, "DownLineMid", 4, "");

            // Anchors are appended in the order left, up, right, down, and within each side
            // endpoint 1, endpoint 2, then midpoint. Nothing here clears the list, so every call
            // adds twelve more entries.
            m_anchorPoints.Add(leftTopPoint);
            m_anchorPoints.Add(leftBottomPoint);
            m_anchorPoints.Add(leftMiddlePoint);

            m_anchorPoints.Add(upLeftPoint);
            m_anchorPoints.Add(upRightPoint);
            m_anchorPoints.Add(upMiddlePoint);

            m_anchorPoints.Add(rightTopPoint);
            m_anchorPoints.Add(rightBottomPoint);
            m_anchorPoints.Add(rightMiddlePoint);

            m_anchorPoints.Add(downLeftPoint);
            m_anchorPoints.Add(downRightPoint);
            m_anchorPoints.Add(downMiddlePoint);

            leftTopPoint.Draw();
            leftBottomPoint.Draw();
            leftMiddlePoint.Draw();
            upLeftPoint.Draw();
            upRightPoint.Draw();
            upMiddlePoint.Draw();
            rightTopPoint.Draw();
            rightBottomPoint.Draw();
            rightMiddlePoint.Draw();
            downLeftPoint.Draw();
            downRightPoint.Draw();
            downMiddlePoint.Draw();

            // The left mask is a quadrilateral from the canvas top-left corner, through both left
            // anchors, to the bottom-left corner, so it fills the strip between the canvas's left
            // border and the left edge. For example, a 400×300 canvas with anchors (50, 20) and
            // (60, 280) gives (0,0), (50,20), (60,280), (0,300).
            m_LineLeftPolygon = new Polygon();
            // This uses the canvas's explicit Height rather than ActualHeight, and an unset Height
            // is NaN in WPF.
            PointCollection line1Points = new PointCollection
        {
            new Point(0, 0),
            new Point(leftTopPoint.X, leftTopPoint.Y),
            new Point(leftBottomPoint.X, leftBottomPoint.Y),
            new Point(0, m_Canvas.Height)
        };
            m_LineLeftPolygon.Points = line1Points;
            m_LineLeftPolygon.Stroke = m_BorderColorBrush;
            m_LineLeftPolygon.Fill = m_FillColorBrush;
            // Stroke thickness 0 leaves only the fill visible, because the edge itself is drawn by
            // a separate Line below.
            m_LineLeftPolygon.StrokeThickness = 0;

            // The upper mask runs from the top-left corner, through both upper anchors, to the
            // top-right corner (Width, 0), covering the band above the upper edge.
            m_LineUpPolygon = new Polygon();
            PointCollection line2Points = new PointCollection
        {
            new Point(0, 0),
            new Point(upLeftPoint.X, upLeftPoint.Y),
            new Point(upRightPoint.X, upRightPoint.Y),
            new Point(m_Canvas.Width,0)
        };
            m_LineUpPolygon.Points = line2Points;
            m_LineUpPolygon.Stroke = m_BorderColorBrush;
            m_LineUpPolygon.Fill = m_FillColorBrush;
            m_LineUpPolygon.StrokeThickness = 0;

            // The right mask runs from the top-right corner, through both right anchors, to the
            // bottom-right corner, covering the strip right of the right edge.
            m_LineRightPolygon = new Polygon();
            PointCollection line3Points = new PointCollection
        {
            new Point(m_Canvas.Width, 0),
            new Point(rightTopPoint.X, rightTopPoint.Y),
            new Point(rightBottomPoint.X, rightBottomPoint.Y),
            new Point(m_Canvas.Width, m_Canvas.Height)
        };
            m_LineRightPolygon.Points = line3Points;
            m_LineRightPolygon.Stroke = m_BorderColorBrush;
            m_LineRightPolygon.Fill = m_FillColorBrush;
            m_LineRightPolygon.StrokeThickness = 0;

            // The lower mask runs from the bottom-left corner, through both lower anchors, to the
            // bottom-right corner, covering the band below the lower edge.
            m_LineDownPolygon = new Polygon();
            PointCollection line4Points = new PointCollection
        {
            new Point(0, m_Canvas.Height),
            new Point(downLeftPoint.X, downLeftPoint.Y),
            new Point(downRightPoint.X, downRightPoint.Y),
            new Point(m_Canvas.Width,m_Canvas.Height)
        };
            m_LineDownPolygon.Points = line4Points;
            m_LineDownPolygon.Stroke = m_BorderColorBrush;
            m_LineDownPolygon.Fill = m_FillColorBrush;
            m_LineDownPolygon.StrokeThickness = 0;

            // All twelve thumbs share the same four handlers, so any behaviour that differs per
            // anchor has to be worked out from the sender. A press first goes through
            // LineMaskThumb_MouseLeftButtonDown, which changes the active tool.
            leftTopPoint.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            leftTopPoint.Thumb.DragDelta += LineMaskThumb_DragDelta;
            leftTopPoint.Thumb.MouseMove += LineMaskThumb_MouseMove;
            leftTopPoint.Thumb.DragCompleted += Thumb_DragCompleted;

            leftBottomPoint.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            leftBottomPoint.Thumb.DragDelta += LineMaskThumb_DragDelta;
            leftBottomPoint.Thumb.MouseMove += LineMaskThumb_MouseMove;
            leftBottomPoint.Thumb.DragCompleted += Thumb_DragCompleted;

            leftMiddlePoint.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            leftMiddlePoint.Thumb.DragDelta += LineMaskThumb_DragDelta;
            leftMiddlePoint.Thumb.MouseMove += LineMaskThumb_MouseMove;
            leftMiddlePoint.Thumb.DragCompleted += Thumb_DragCompleted;

            upLeftPoint.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            upLeftPoint.Thumb.DragDelta += LineMaskThumb_DragDelta;
            upLeftPoint.Thumb.MouseMove += LineMaskThumb_MouseMove;
            upLeftPoint.Thumb.DragCompleted += Thumb_DragCompleted;

            upRightPoint.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            upRightPoint.Thumb.DragDelta += LineMaskThumb_DragDelta;
            upRightPoint.Thumb.MouseMove += LineMaskThumb_MouseMove;
            upRightPoint.Thumb.DragCompleted += Thumb_DragCompleted;

            upMiddlePoint.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            upMiddlePoint.Thumb.DragDelta += LineMaskThumb_DragDelta;
            upMiddlePoint.Thumb.MouseMove += LineMaskThumb_MouseMove;
            upMiddlePoint.Thumb.DragCompleted += Thumb_DragCompleted;

            rightTopPoint.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            rightTopPoint.Thumb.DragDelta += LineMaskThumb_DragDelta;
            rightTopPoint.Thumb.MouseMove += LineMaskThumb_MouseMove;
            rightTopPoint.Thumb.DragCompleted += Thumb_DragCompleted;

            rightBottomPoint.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            rightBottomPoint.Thumb.DragDelta += LineMaskThumb_DragDelta;
            rightBottomPoint.Thumb.MouseMove += LineMaskThumb_MouseMove;
            rightBottomPoint.Thumb.DragCompleted += Thumb_DragCompleted;

            rightMiddlePoint.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            rightMiddlePoint.Thumb.DragDelta += LineMaskThumb_DragDelta;
            rightMiddlePoint.Thumb.MouseMove += LineMaskThumb_MouseMove;
            rightMiddlePoint.Thumb.DragCompleted += Thumb_DragCompleted;

            downLeftPoint.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            downLeftPoint.Thumb.DragDelta += LineMaskThumb_DragDelta;
            downLeftPoint.Thumb.MouseMove += LineMaskThumb_MouseMove;
            downLeftPoint.Thumb.DragCompleted += Thumb_DragCompleted;

            downRightPoint.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            downRightPoint.Thumb.DragDelta += LineMaskThumb_DragDelta;
            downRightPoint.Thumb.MouseMove += LineMaskThumb_MouseMove;
            downRightPoint.Thumb.DragCompleted += Thumb_DragCompleted;

            downMiddlePoint.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            downMiddlePoint.Thumb.DragDelta += LineMaskThumb_DragDelta;
            downMiddlePoint.Thumb.MouseMove += LineMaskThumb_MouseMove;
            downMiddlePoint.Thumb.DragCompleted += Thumb_DragCompleted;

            // This edge's thickness is the border thickness divided by the view model's scale, so
            // a border of 2 at scale 4 gives a stroke of 0.5.
            m_LineLeft = new Line()
            {
                StrokeThickness = m_borderThickness / scale,
                Stroke = m_BorderColorBrush
            };
            m_LineUp = new Line()
            {
                StrokeThickness = m_borderThickness / scale,
                Stroke = m_BorderColorBrush
            };
            m_LineDown = new Line()
            {
                StrokeThickness = m_borderThickness / scale,
                Stroke = m_BorderColorBrush
            };
            m_LineRight = new Line()
            {
                StrokeThickness = m_borderThickness,
                Stroke = m_BorderColorBrush
            };

            // Each line spans only the two endpoint anchors of its side, and the midpoint anchors
            // are used for neither the lines nor the polygons. These coordinates are copied values
            // taken once, when this method runs.
            m_LineLeft.X1 = leftTopPoint.X;
            m_LineLeft.Y1 = leftTopPoint.Y;
            m_LineLeft.X2 = leftBottomPoint.X;
            m_LineLeft.Y2 = leftBottomPoint.Y;

            m_LineUp.X1 = upLeftPoint.X;
            m_LineUp.Y1 = upLeftPoint.Y;
            m_LineUp.X2 = upRightPoint.X;
            m_LineUp.Y2 = upRightPoint.Y;

            m_LineDown.X1 = downLeftPoint.X;
            m_LineDown.Y1 = downLeftPoint.Y;
            m_LineDown.X2 = downRightPoint.X;
            m_LineDown.Y2 = downRightPoint.Y;

            m_LineRight.X1 = rightTopPoint.X;
            m_LineRight.Y1 = rightTopPoint.Y;
            m_LineRight.X2 = rightBottomPoint.X;
            m_LineRight.Y2 = rightBottomPoint.Y;

            // Every shape gets ZIndex 1, and the thumbs get no ZIndex here. Children of a panel
            // with equal ZIndex render in the order they were added, so adding the thumbs last
            // lets them draw over shapes that share their index.
            Panel.SetZIndex(m_LineLeftPolygon, 1);
            Panel.SetZIndex(m_LineRightPolygon, 1);
            Panel.SetZIndex(m_LineUpPolygon, 1);
            Panel.SetZIndex(m_LineDownPolygon, 1);
            Panel.SetZIndex(m_LineLeft, 1);
            Panel.SetZIndex(m_LineRight, 1);
            Panel.SetZIndex(m_LineUp, 1);
            Panel.SetZIndex(m_LineDown, 1);

            // The order of adding is polygons, then edge lines, then thumbs, so each edge line
            // draws on top of its fill.
            m_Canvas.Children.Add(m_LineLeftPolygon);
            m_Canvas.Children.Add(m_LineUpPolygon);
            m_Canvas.Children.Add(m_LineDownPolygon);
            m_Canvas.Children.Add(m_LineRightPolygon);
            m_Canvas.Children.Add(m_LineLeft);
            m_Canvas.Children.Add(m_LineRight);
            m_Canvas.Children.Add(m_LineUp);
            m_Canvas.Children.Add(m_LineDown);
            m_Canvas.Children.Add(leftTopPoint.Thumb);
            m_Canvas.Children.Add(leftBottomPoint.Thumb);
            m_Canvas.Children.Add(leftMiddlePoint.Thumb);
            m_Canvas.Children.Add(upLeftPoint.Thumb);
            m_Canvas.Children.Add(upRightPoint.Thumb);
            m_Canvas.Children.Add(upMiddlePoint.Thumb);
            m_Canvas.Children.Add(rightTopPoint.Thumb);
            m_Canvas.Children.Add(rightBottomPoint.Thumb);
            m_Canvas.Children.Add(rightMiddlePoint.Thumb);
            m_Canvas.Children.Add(downLeftPoint.Thumb);
            m_Canvas.Children.Add(downRightPoint.Thumb);
            m_Canvas.Children.Add(downMiddlePoint.Thumb);

            // Visibility is set after the elements are in the canvas. Collapsed shapes take no
            // space in layout and receive no mouse input.
            m_LineLeftPolygon.Visibility = rindex;
            m_LineUpPolygon.Visibility = rindex;
            m_LineDownPolygon.Visibility = rindex;
            m_LineRightPolygon.Visibility = rindex;
            m_LineLeft.Visibility = rindex;
            m_LineRight.Visibility = rindex;
            m_LineUp.Visibility = rindex;
            m_LineDown.Visibility = rindex;
            // Anchors are switched through their own IsVisibility flag from the same IsLineEnable
            // value, which keeps them in step with the shapes.
            leftTopPoint.IsVisibility = adjustData.IsLineEnable;
            leftBottomPoint.IsVisibility = adjustData.IsLineEnable;
            leftMiddlePoint.IsVisibility = adjustData.IsLineEnable;
            upLeftPoint.IsVisibility = adjustData.IsLineEnable;
            upRightPoint.IsVisibility = adjustData.IsLineEnable;
            upMiddlePoint.IsVisibility = adjustData.IsLineEnable;
            rightTopPoint.IsVisibility = adjustData.IsLineEnable;
            rightBottomPoint.IsVisibility = adjustData.IsLineEnable;
            rightMiddlePoint.IsVisibility = adjustData.IsLineEnable;
            downLeftPoint.IsVisibility = adjustData.IsLineEnable;
            downRightPoint.IsVisibility = adjustData.IsLineEnable;
            downMiddlePoint.IsVisibility = adjustData.IsLineEnable;
        }


        /// <summary>
        /// Handles mouse left button down on the point.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void LineMaskThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing any line-mask anchor makes Selector the active tool before the shared thumb
            // press logic runs, so a drag starts in selection mode whatever tool was active
            // before.
            toolBar.SelectTools = SelectTools.Selector;
            Thumb_MouseLeftButtonDown(sender, e);
        }
    }
}
