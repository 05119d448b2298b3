/*
 * Builds the starting edge mask on the canvas: twelve anchor points (three per edge), four fill
 * polygons and four outline lines, all placed from the canvas size. The anchors go into the shared
 * m_anchorPoints list and are drawn. Their thumbs get the shared drag and mouse handlers and join
 * the canvas after the shapes. Polygons and lines share m_BorderColorBrush, and the polygons also
 * use m_FillColorBrush. The canvas size, m_ViewModel.Scale, both brushes and m_borderThickness
 * must be set before this runs.
 */
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorviZa.Views.Pages;

public partial class FmpMaskingAdjustPanel
{
    /// <summary>
    /// Every coordinate comes from m_Canvas.Width and Height, which are NaN in WPF unless set, so
    /// the canvas must be sized first. The -1 keeps edge points on the last row and column inside
    /// the canvas. For an 800 by 600 canvas the corners sit at (799, 599), and the midpoints sit at
    /// (400, 599) on the bottom edge and (799, 300) on the right edge.
    /// </summary>
    private void InitLineMask()
    {
        // Each corner gets two separate anchors at the same position, one per edge, so each edge
        // keeps its own pair of ends. For example, leftPointTop and upPointLeft both start at (0,
        // 0).
        AnchorPoint leftPointTop = new AnchorPoint(0, 0, AnchorPointType.W, "LeftLine1", 1);
        AnchorPoint leftPointBottom = new AnchorPoint(0, m_Canvas.Height - 1, AnchorPointType.W, "LeftLine2", 4);
        AnchorPoint leftPointMid = new AnchorPoint(0, m_Canvas.Height / 2, AnchorPointType.W, "LeftLineMid", 1);
        AnchorPoint upPointLeft = new AnchorPoint(0, 0, AnchorPointType.N, "UpLine1", 2);
        AnchorPoint upPointRight = new AnchorPoint(m_Canvas.Width - 1, 0, AnchorPointType.N, "UpLine2", 2);
        AnchorPoint upPointMid = new AnchorPoint(m_Canvas.Width / 2, 0, AnchorPointType.N, "UpLineMid", 2);
        AnchorPoint rightPointTop = new AnchorPoint(m_Canvas.Width - 1, 0, AnchorPointType.E, "RightLine1", 3);
        AnchorPoint rightPointBottom = new AnchorPoint(m_Canvas.Width - 1, m_Canvas.Height - 1, AnchorPointType.E, "RightLine2", 3);
        AnchorPoint rightPointMid = new AnchorPoint(m_Canvas.Width - 1, m_Canvas.Height / 2, AnchorPointType.E, "RightLineMid", 3);
        AnchorPoint downPointLeft = new AnchorPoint(0, m_Canvas.Height - 1, AnchorPointType.S, "DownLine1", 1);
        AnchorPoint downPointRight = new AnchorPoint(m_Canvas.Width - 1, m_Canvas.Height - 1, AnchorPointType.S, "DownLine2", 4);
        AnchorPoint downPointMid = new AnchorPoint(m_Canvas.Width / 2, m_Canvas.Height - 1, AnchorPointType.S, "DownLineMid", 4);
        // All twelve anchors go into the shared list that the panel's other members read. Each
        // call to this method adds another twelve.
        m_anchorPoints.Add(leftPointTop);
        m_anchorPoints.Add(leftPointBottom);
        m_anchorPoints.Add(leftPointMid);
        m_anchorPoints.Add(upPointLeft);
        m_anchorPoints.Add(upPointRight);
        m_anchorPoints.Add(upPointMid);
        m_anchorPoints.Add(rightPointTop);
        m_anchorPoints.Add(rightPointBottom);
        m_anchorPoints.Add(rightPointMid);
        m_anchorPoints.Add(downPointLeft);
        m_anchorPoints.Add(downPointRight);
        m_anchorPoints.Add(downPointMid);
        // Draw is called on each anchor before its thumb is added to the canvas further down.
        leftPointTop.Draw();
        leftPointBottom.Draw();
        leftPointMid.Draw();
        upPointLeft.Draw();
        upPointRight.Draw();
        upPointMid.Draw();
        rightPointTop.Draw();
        rightPointBottom.Draw();
        rightPointMid.Draw();
        downPointLeft.Draw();
        downPointRight.Draw();
        downPointMid.Draw();
        // The left polygon starts with zero area because points one and two match and points three
        // and four match. Its fill covers nothing until its points change.
        m_LineLeftPolygon = new Polygon();
        m_LineLeftPolygon.Points = new PointCollection()
        {
            new Point(0, 0),
            new Point(0, 0),
            new Point(0, m_Canvas.Height - 1),
            new Point(0, m_Canvas.Height - 1),
        };
        m_LineLeftPolygon.Stroke = m_BorderColorBrush;
        m_LineLeftPolygon.Fill = m_FillColorBrush;
        // The polygons use a zero stroke, so the visible edge outline comes only from the separate
        // Line objects made below.
        m_LineLeftPolygon.StrokeThickness = 0;

        // The top polygon follows the same pattern along y = 0, from x = 0 to Width - 1, with zero
        // area at first.
        m_LineUpPolygon = new Polygon();
        m_LineUpPolygon.Points = new PointCollection()
        {
            new Point(0, 0),
            new Point(0, 0),
            new Point(m_Canvas.Width - 1, 0),
            new Point(m_Canvas.Width - 1, 0),
        };
        m_LineUpPolygon.Stroke = m_BorderColorBrush;
        m_LineUpPolygon.Fill = m_FillColorBrush;
        m_LineUpPolygon.StrokeThickness = 0;

        // The right polygon starts as a zero-area shape along x = Width - 1.
        m_LineRightPolygon = new Polygon();
        m_LineRightPolygon.Points = new PointCollection()
        {
            new Point(m_Canvas.Width - 1, 0),
            new Point(m_Canvas.Width - 1, 0),
            new Point(m_Canvas.Width - 1, m_Canvas.Height - 1),
            new Point(m_Canvas.Width - 1, m_Canvas.Height - 1),
        };
        m_LineRightPolygon.Stroke = m_BorderColorBrush;
        m_LineRightPolygon.Fill = m_FillColorBrush;
        m_LineRightPolygon.StrokeThickness = 0;

        // The bottom polygon starts as a zero-area shape along y = Height - 1.
        m_LineDownPolygon = new Polygon();
        m_LineDownPolygon.Points = new PointCollection()
        {
            new Point(0, m_Canvas.Height - 1),
            new Point(0, m_Canvas.Height - 1),
            new Point(m_Canvas.Width - 1, m_Canvas.Height - 1),
            new Point(m_Canvas.Width - 1, m_Canvas.Height - 1),
        };
        m_LineDownPolygon.Stroke = m_BorderColorBrush;
        m_LineDownPolygon.Fill = m_FillColorBrush;
        m_LineDownPolygon.StrokeThickness = 0;

        // All twelve thumbs share the same four handlers, so those handlers must work out which
        // anchor moved from the event sender. PreviewMouseLeftButtonDown is a tunnelling event, so
        // it fires before the thumb's own left-button handling starts the drag.
        leftPointTop.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
        leftPointTop.Thumb.DragDelta += LineMaskThumb_DragDelta;
        leftPointTop.Thumb.MouseMove += LineMaskThumb_MouseMove;
        leftPointTop.Thumb.DragCompleted += Thumb_DragCompleted;
        leftPointBottom.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
        leftPointBottom.Thumb.DragDelta += LineMaskThumb_DragDelta;
        leftPointBottom.Thumb.MouseMove += LineMaskThumb_MouseMove;
        leftPointBottom.Thumb.DragCompleted += Thumb_DragCompleted;
        leftPointMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
        leftPointMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
        leftPointMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
        leftPointMid.Thumb.DragCompleted += Thumb_DragCompleted;
        upPointLeft.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
        upPointLeft.Thumb.DragDelta += LineMaskThumb_DragDelta;
        upPointLeft.Thumb.MouseMove += LineMaskThumb_MouseMove;
        upPointLeft.Thumb.DragCompleted += Thumb_DragCompleted;
        upPointRight.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
        upPointRight.Thumb.DragDelta += LineMaskThumb_DragDelta;
        upPointRight.Thumb.MouseMove += LineMaskThumb_MouseMove;
        upPointRight.Thumb.DragCompleted += Thumb_DragCompleted;
        upPointMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
        upPointMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
        upPointMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
        upPointMid.Thumb.DragCompleted += Thumb_DragCompleted;
        rightPointTop.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
        rightPointTop.Thumb.DragDelta += LineMaskThumb_DragDelta;
        rightPointTop.Thumb.MouseMove += LineMaskThumb_MouseMove;
        rightPointTop.Thumb.DragCompleted += Thumb_DragCompleted;
        rightPointBottom.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
        rightPointBottom.Thumb.DragDelta += LineMaskThumb_DragDelta;
        rightPointBottom.Thumb.MouseMove += LineMaskThumb_MouseMove;
        rightPointBottom.Thumb.DragCompleted += Thumb_DragCompleted;
        rightPointMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
        rightPointMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
        rightPointMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
        rightPointMid.Thumb.DragCompleted += Thumb_DragCompleted;
        downPointLeft.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
        downPointLeft.Thumb.DragDelta += LineMaskThumb_DragDelta;
        downPointLeft.Thumb.MouseMove += LineMaskThumb_MouseMove;
        downPointLeft.Thumb.DragCompleted += Thumb_DragCompleted;
        downPointRight.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
        downPointRight.Thumb.DragDelta += LineMaskThumb_DragDelta;
        downPointRight.Thumb.MouseMove += LineMaskThumb_MouseMove;
        downPointRight.Thumb.DragCompleted += Thumb_DragCompleted;
        downPointMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
        downPointMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
        downPointMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
        downPointMid.Thumb.DragCompleted += Thumb_DragCompleted;

        // Dividing by Scale turns a screen thickness into canvas units. With m_borderThickness 2
        // and Scale 4, the stroke is 0.5 units. A Scale of 0 would make the thickness infinite.
        m_LineLeft = new Line()
        {
            StrokeThickness = m_borderThickness / m_ViewModel.Scale,
            Stroke = m_BorderColorBrush,
        };
        m_LineUp = new Line()
        {
            StrokeThickness = m_borderThickness / m_ViewModel.Scale,
            Stroke = m_BorderColorBrush,
        };
        m_LineDown = new Line()
        {
            StrokeThickness = m_borderThickness / m_ViewModel.Scale,
            Stroke = m_BorderColorBrush,
        };
        m_LineRight = new Line()
        {
            StrokeThickness = m_borderThickness / m_ViewModel.Scale,
            Stroke = m_BorderColorBrush,
        };
        // Each outline runs between its edge's two end anchors only, so the midpoint anchor is not
        // one of its endpoints. On an 800 by 600 canvas the left line runs from (0, 0) to (0,
        // 599).
        m_LineLeft.X1 = leftPointTop.X;
        m_LineLeft.Y1 = leftPointTop.Y;
        m_LineLeft.X2 = leftPointBottom.X;
        m_LineLeft.Y2 = leftPointBottom.Y;
        // The top line runs from (0, 0) to (Width - 1, 0).
        m_LineUp.X1 = upPointLeft.X;
        m_LineUp.Y1 = upPointLeft.Y;
        m_LineUp.X2 = upPointRight.X;
        m_LineUp.Y2 = upPointRight.Y;
        // The bottom line runs along y = Height - 1, from x = 0 to Width - 1.
        m_LineDown.X1 = downPointLeft.X;
        m_LineDown.Y1 = downPointLeft.Y;
        m_LineDown.X2 = downPointRight.X;
        m_LineDown.Y2 = downPointRight.Y;
        // The right line runs along x = Width - 1, from y = 0 to Height - 1.
        m_LineRight.X1 = rightPointTop.X;
        m_LineRight.Y1 = rightPointTop.Y;
        m_LineRight.X2 = rightPointBottom.X;
        m_LineRight.Y2 = rightPointBottom.Y;
        // All eight shapes share ZIndex 1. In WPF, children with equal ZIndex draw in the order
        // they were added, so the adding order below decides which shape covers which.
        m_LineLeftPolygon.SetValue(Panel.ZIndexProperty, 1);
        m_LineRightPolygon.SetValue(Panel.ZIndexProperty, 1);
        m_LineUpPolygon.SetValue(Panel.ZIndexProperty, 1);
        m_LineDownPolygon.SetValue(Panel.ZIndexProperty, 1);
        m_LineLeft.SetValue(Panel.ZIndexProperty, 1);
        m_LineRight.SetValue(Panel.ZIndexProperty, 1);
        m_LineUp.SetValue(Panel.ZIndexProperty, 1);
        m_LineDown.SetValue(Panel.ZIndexProperty, 1);
        // The polygons are added before the lines, so each outline draws over the fills at the
        // same ZIndex.
        m_Canvas.Children.Add(m_LineLeftPolygon);
        m_Canvas.Children.Add(m_LineUpPolygon);
        m_Canvas.Children.Add(m_LineDownPolygon);
        m_Canvas.Children.Add(m_LineRightPolygon);
        m_Canvas.Children.Add(m_LineLeft);
        m_Canvas.Children.Add(m_LineRight);
        m_Canvas.Children.Add(m_LineUp);
        m_Canvas.Children.Add(m_LineDown);

        // The thumbs are added after every shape. Their ZIndex is not set in this method, so what
        // draws on top also depends on what Draw assigns.
        m_Canvas.Children.Add(leftPointTop.Thumb);
        m_Canvas.Children.Add(leftPointBottom.Thumb);
        m_Canvas.Children.Add(leftPointMid.Thumb);
        m_Canvas.Children.Add(upPointLeft.Thumb);
        m_Canvas.Children.Add(upPointRight.Thumb);
        m_Canvas.Children.Add(upPointMid.Thumb);
        m_Canvas.Children.Add(rightPointTop.Thumb);
        m_Canvas.Children.Add(rightPointBottom.Thumb);
        m_Canvas.Children.Add(rightPointMid.Thumb);
        m_Canvas.Children.Add(downPointLeft.Thumb);
        m_Canvas.Children.Add(downPointRight.Thumb);
        m_Canvas.Children.Add(downPointMid.Thumb);
    }
}
