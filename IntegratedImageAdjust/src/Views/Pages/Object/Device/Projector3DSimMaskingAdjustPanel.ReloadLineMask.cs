/*
 * Builds the editable line mask on m_Canvas from one MaskAdjustData. Each side (left, up, right,
 * down) gets three draggable anchor points: its two ends and their midpoint. Each side also gets a
 * filled polygon between its line and the matching canvas edge, and a border Line between its two
 * ends. A transparent center polygon is cornered on the intersections of neighbouring lines. The
 * new anchors are appended to the shared m_anchorPoints list, and every thumb is wired to the same
 * handlers, which tell the thumbs apart by sender. Visibility follows IsLineEnable, and the enable
 * and invert states are then passed to SetMaskEnable and SetMaskInvert.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.ViewModels.Pages.Object.Device;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Creates new shapes and adds them to m_Canvas and m_anchorPoints each time it is called,
        /// without removing anything already there. The fields m_Line*Polygon, m_Line*,
        /// m_centerPolygon and m_centerPolygonPoint1–4 are overwritten with the new objects, so
        /// other members reach the current mask through them.
        /// </summary>
        private void ReloadLineMask(MaskAdjustData adjustData)
        {
            // Computed once for the polygons and lines; the anchor points take the plain bool
            // through IsVisibility instead.
            Visibility isEnablevisible = adjustData.IsLineEnable ? Visibility.Visible : Visibility.Collapsed;

            #region Draw Anchor Points
            // Left anchors use type W, up N, right E and down S. Each point gets its own name
            // string, passed twice.
            AnchorPoint leftLine1 = new AnchorPoint(adjustData.LineLeftPoint1.X, adjustData.LineLeftPoint1.Y, AnchorPointType.W, "LeftLine1", ZINDEX_THUMB, "LeftLine1");
            AnchorPoint leftLine2 = new AnchorPoint(adjustData.LineLeftPoint2.X, adjustData.LineLeftPoint2.Y, AnchorPointType.W, "LeftLine2", ZINDEX_THUMB, "LeftLine2");
            // The midpoint is the average of the two ends, divided by 2d so fractions survive. For
            // ends (101, 0) and (120, 600) it lands at (110.5, 300).
            AnchorPoint leftLineMid = new AnchorPoint((adjustData.LineLeftPoint1.X + adjustData.LineLeftPoint2.X) / 2d, (adjustData.LineLeftPoint1.Y + adjustData.LineLeftPoint2.Y) / 2d, AnchorPointType.W, "LeftLineMid", ZINDEX_THUMB, "LeftLineMid");
            AnchorPoint upLine1 = new AnchorPoint(adjustData.LineUpperPoint1.X, adjustData.LineUpperPoint1.Y, AnchorPointType.N, "UpLine1", ZINDEX_THUMB, "UpLine1");
            AnchorPoint upLine2 = new AnchorPoint(adjustData.LineUpperPoint2.X, adjustData.LineUpperPoint2.Y, AnchorPointType.N, "UpLine2", ZINDEX_THUMB, "UpLine2");
            AnchorPoint upLineMid = new AnchorPoint((adjustData.LineUpperPoint1.X + adjustData.LineUpperPoint2.X) / 2d, (adjustData.LineUpperPoint1.Y + adjustData.LineUpperPoint2.Y) / 2d, AnchorPointType.N, "UpLineMid", ZINDEX_THUMB, "UpLineMid");
            AnchorPoint rightLine1 = new AnchorPoint(adjustData.LineRightPoint1.X, adjustData.LineRightPoint1.Y, AnchorPointType.E, "RightLine1", ZINDEX_THUMB, "RightLine1");
            AnchorPoint rightLine2 = new AnchorPoint(adjustData.LineRightPoint2.X, adjustData.LineRightPoint2.Y, AnchorPointType.E, "RightLine2", ZINDEX_THUMB, "RightLine2");
            AnchorPoint rightLineMid = new AnchorPoint((adjustData.LineRightPoint1.X + adjustData.LineRightPoint2.X) / 2d, (adjustData.LineRightPoint1.Y + adjustData.LineRightPoint2.Y) / 2d, AnchorPointType.E, "RightLineMid", ZINDEX_THUMB, "RightLineMid");
            AnchorPoint downLine1 = new AnchorPoint(adjustData.LineLowerPoint1.X, adjustData.LineLowerPoint1.Y, AnchorPointType.S, "DownLine1", ZINDEX_THUMB, "DownLine1");
            AnchorPoint downLine2 = new AnchorPoint(adjustData.LineLowerPoint2.X, adjustData.LineLowerPoint2.Y, AnchorPointType.S, "DownLine2", ZINDEX_THUMB, "DownLine2");
            AnchorPoint downLineMid = new AnchorPoint((adjustData.LineLowerPoint1.X + adjustData.LineLowerPoint2.X) / 2d, (adjustData.LineLowerPoint1.Y + adjustData.LineLowerPoint2.Y) / 2d, AnchorPointType.S, "DownLineMid", ZINDEX_THUMB, "DownLineMid");

            // Appended in left, up, right, down order, each side as end 1, end 2, midpoint. The
            // list is shared with the rest of the class and is not cleared here.
            m_anchorPoints.Add(leftLine1); m_anchorPoints.Add(leftLine2); m_anchorPoints.Add(leftLineMid);
            m_anchorPoints.Add(upLine1); m_anchorPoints.Add(upLine2); m_anchorPoints.Add(upLineMid);
            m_anchorPoints.Add(rightLine1); m_anchorPoints.Add(rightLine2); m_anchorPoints.Add(rightLineMid);
            m_anchorPoints.Add(downLine1); m_anchorPoints.Add(downLine2); m_anchorPoints.Add(downLineMid);

            // Each point is drawn before its Thumb is placed on the canvas further down.
            leftLine1.Draw();
            leftLine2.Draw();
            leftLineMid.Draw();
            upLine1.Draw();
            upLine2.Draw();
            upLineMid.Draw();
            rightLine1.Draw();
            rightLine2.Draw();
            rightLineMid.Draw();
            downLine1.Draw();
            downLine2.Draw();
            downLineMid.Draw();
            #endregion Draw Anchor Points

            #region Draw Polygon
            // Quad from the top-left corner (0,0) through the two left-line ends to the
            // bottom-left corner (0, Height). It covers the strip between the canvas's left edge
            // and the line. On a 1920×1080 canvas with ends (100,0) and (120,1080) the strip is
            // 100 to 120 wide. The corners depend on m_Canvas.Width and Height being explicit;
            // unset WPF sizes are NaN.
            m_LineLeftPolygon = new Polygon();
            m_LineLeftPolygon.Points = new System.Windows.Media.PointCollection()
            {
                new Point(0,0),
                new Point(leftLine1.X, leftLine1.Y),
                new Point(leftLine2.X, leftLine2.Y),
                new Point(0,m_Canvas.Height)
            };
            m_LineLeftPolygon.Stroke = m_BorderColorBrush;
            m_LineLeftPolygon.Fill = m_FillColorBrush;
            // Zero stroke, so only the fill shows; the visible edge comes from the separate Line
            // objects made below.
            m_LineLeftPolygon.StrokeThickness = 0.0f;

            // Quad from the top-left corner through the two upper-line ends to the top-right
            // corner (Width,0). If end 1 lies to the right of end 2, the outline crosses itself.
            m_LineUpPolygon = new Polygon();
            m_LineUpPolygon.Points = new System.Windows.Media.PointCollection()
            {
                new Point(0,0),
                new Point(upLine1.X, upLine1.Y),
                new Point(upLine2.X, upLine2.Y),
                new Point(m_Canvas.Width,0)
            };
            m_LineUpPolygon.Stroke = m_BorderColorBrush;
            m_LineUpPolygon.Fill = m_FillColorBrush;
            m_LineUpPolygon.StrokeThickness = 0.0f;

            // Quad from the top-right corner through the two right-line ends to the bottom-right
            // corner, covering the strip at the right edge.
            m_LineRightPolygon = new Polygon();
            m_LineRightPolygon.Points = new System.Windows.Media.PointCollection()
            {
                new Point(m_Canvas.Width,0),
                new Point(rightLine1.X, rightLine1.Y),
                new Point(rightLine2.X, rightLine2.Y),
                new Point(m_Canvas.Width,m_Canvas.Height)
            };
            m_LineRightPolygon.Stroke = m_BorderColorBrush;
            m_LineRightPolygon.Fill = m_FillColorBrush;
            m_LineRightPolygon.StrokeThickness = 0.0f;

            // Quad from the bottom-left corner through the two lower-line ends to the bottom-right
            // corner, covering the strip at the bottom edge.
            m_LineDownPolygon = new Polygon();
            m_LineDownPolygon.Points = new System.Windows.Media.PointCollection()
            {
                new Point(0,m_Canvas.Height),
                new Point(downLine1.X, downLine1.Y),
                new Point(downLine2.X, downLine2.Y),
                new Point(m_Canvas.Width, m_Canvas.Height)
            };
            m_LineDownPolygon.Stroke = m_BorderColorBrush;
            m_LineDownPolygon.Fill = m_FillColorBrush;
            m_LineDownPolygon.StrokeThickness = 0.0f;
            #endregion Draw Polygon

            #region Thumb Events
            // All twelve thumbs share the same four handlers, so those handlers must work out the
            // side and the point from the sender. Mouse-down runs through
            // LineMaskThumb_MouseLeftButtonDown, while drag completion goes straight to the shared
            // Thumb_DragCompleted.
            leftLine1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            leftLine1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            leftLine1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            leftLine1.Thumb.DragCompleted += Thumb_DragCompleted;
            leftLine2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            leftLine2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            leftLine2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            leftLine2.Thumb.DragCompleted += Thumb_DragCompleted;
            leftLineMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            leftLineMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
            leftLineMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
            leftLineMid.Thumb.DragCompleted += Thumb_DragCompleted;
            upLine1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            upLine1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            upLine1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            upLine1.Thumb.DragCompleted += Thumb_DragCompleted;
            upLine2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            upLine2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            upLine2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            upLine2.Thumb.DragCompleted += Thumb_DragCompleted;
            upLineMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            upLineMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
            upLineMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
            upLineMid.Thumb.DragCompleted += Thumb_DragCompleted;
            rightLine1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            rightLine1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            rightLine1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            rightLine1.Thumb.DragCompleted += Thumb_DragCompleted;
            rightLine2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            rightLine2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            rightLine2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            rightLine2.Thumb.DragCompleted += Thumb_DragCompleted;
            rightLineMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            rightLineMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
            rightLineMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
            rightLineMid.Thumb.DragCompleted += Thumb_DragCompleted;
            downLine1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            downLine1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            downLine1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            downLine1.Thumb.DragCompleted += Thumb_DragCompleted;
            downLine2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            downLine2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            downLine2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            downLine2.Thumb.DragCompleted += Thumb_DragCompleted;
            downLineMid.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            downLineMid.Thumb.DragDelta += LineMaskThumb_DragDelta;
            downLineMid.Thumb.MouseMove += LineMaskThumb_MouseMove;
            downLineMid.Thumb.DragCompleted += Thumb_DragCompleted;
            #endregion Thumb Events

            #region Draw Line
            // Stroke width is m_borderThickness divided by the view model's Scale, so it thins as
            // Scale grows. For example, 2 at Scale 4 gives 0.5 canvas units.
            m_LineLeft = new Line { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineUp = new Line { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineDown = new Line { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineRight = new Line { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };

            // Each border line joins the two end anchors; the midpoint anchor only lies on it and
            // is not an endpoint.
            m_LineLeft.X1 = leftLine1.X;
            m_LineLeft.Y1 = leftLine1.Y;

            m_LineLeft.X2 = leftLine2.X;
            m_LineLeft.Y2 = leftLine2.Y;
            
            m_LineUp.X1 = upLine1.X;
            m_LineUp.Y1 = upLine1.Y;

            m_LineUp.X2 = upLine2.X;
            m_LineUp.Y2 = upLine2.Y;

            m_LineDown.X1 = downLine1.X;
            m_LineDown.Y1 = downLine1.Y;

            m_LineDown.X2 = downLine2.X;
            m_LineDown.Y2 = downLine2.Y;

            m_LineRight.X1 = rightLine1.X;
            m_LineRight.Y1 = rightLine1.Y;

            m_LineRight.X2 = rightLine2.X;
            m_LineRight.Y2 = rightLine2.Y;

            // Transparent fill and zero stroke, so it draws nothing itself; its corner points are
            // kept in fields for other code to read.
            m_centerPolygon = new Polygon();
            m_centerPolygon.Stroke = m_BorderColorBrush;
            m_centerPolygon.Fill = Brushes.Transparent;
            m_centerPolygon.StrokeThickness = 0.0f;
            // Corners go left∩up, up∩right, right∩down, down∩left, running clockwise round the
            // inner area. When GetIntersection returns null, GetValueOrDefault puts that corner at
            // (0,0).
            m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp).GetValueOrDefault();
            m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight).GetValueOrDefault();
            m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown).GetValueOrDefault();
            m_centerPolygonPoint4 = GetIntersection(m_LineDown, m_LineLeft).GetValueOrDefault();
            m_centerPolygon.Points = new PointCollection()
            {
                m_centerPolygonPoint1,
                m_centerPolygonPoint2,
                m_centerPolygonPoint3,
                m_centerPolygonPoint4
            };

            #endregion Draw Line

            #region ZIndex of points
            // Polygons share ZINDEX_LINE_POLYGON. Lines sit at ZINDEX_THUMB − 1, one below the
            // thumbs, so a thumb is drawn over the line passing through it.
            Panel.SetZIndex(m_centerPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineLeftPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineRightPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineUpPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineDownPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineLeft, ZINDEX_THUMB - 1);
            Panel.SetZIndex(m_LineRight, ZINDEX_THUMB - 1);
            Panel.SetZIndex(m_LineUp, ZINDEX_THUMB - 1);
            Panel.SetZIndex(m_LineDown, ZINDEX_THUMB - 1);
            #endregion ZIndex of points

            #region Event Setup
            // Hit testing is turned off on all filled and stroked shapes, so clicks pass through
            // them to the thumbs and to whatever lies beneath.
            m_centerPolygon.IsHitTestVisible = false;
            m_LineLeftPolygon.IsHitTestVisible = false;
            m_LineRightPolygon.IsHitTestVisible = false;
            m_LineUpPolygon.IsHitTestVisible = false;
            m_LineDownPolygon.IsHitTestVisible = false;
            m_LineLeft.IsHitTestVisible = false;
            m_LineRight.IsHitTestVisible = false;
            m_LineUp.IsHitTestVisible = false;
            m_LineDown.IsHitTestVisible = false;//End Setup
            #endregion Event Setup

            #region Add and set enable visiable
            // Order matters only among equal ZIndex values, where a later child draws on top. Here
            // the center polygon goes first, then the four edge polygons, lines and thumbs.
            m_Canvas.Children.Add(m_centerPolygon);
            m_Canvas.Children.Add(m_LineLeftPolygon);
            m_Canvas.Children.Add(m_LineUpPolygon);
            m_Canvas.Children.Add(m_LineDownPolygon);
            m_Canvas.Children.Add(m_LineRightPolygon);
            m_Canvas.Children.Add(m_LineLeft);
            m_Canvas.Children.Add(m_LineRight);
            m_Canvas.Children.Add(m_LineUp);
            m_Canvas.Children.Add(m_LineDown);
            m_Canvas.Children.Add(leftLine1.Thumb);
            m_Canvas.Children.Add(leftLine2.Thumb);
            m_Canvas.Children.Add(leftLineMid.Thumb);
            m_Canvas.Children.Add(upLine1.Thumb);
            m_Canvas.Children.Add(upLine2.Thumb);
            m_Canvas.Children.Add(upLineMid.Thumb);
            m_Canvas.Children.Add(rightLine1.Thumb);
            m_Canvas.Children.Add(rightLine2.Thumb);
            m_Canvas.Children.Add(rightLineMid.Thumb);
            m_Canvas.Children.Add(downLine1.Thumb);
            m_Canvas.Children.Add(downLine2.Thumb);
            m_Canvas.Children.Add(downLineMid.Thumb);

            // The center polygon is not included here; it stays Visible but draws nothing.
            m_LineLeftPolygon.Visibility = isEnablevisible;
            m_LineUpPolygon.Visibility = isEnablevisible;
            m_LineDownPolygon.Visibility = isEnablevisible;
            m_LineRightPolygon.Visibility = isEnablevisible;
            m_LineLeft.Visibility = isEnablevisible;
            m_LineRight.Visibility = isEnablevisible;
            m_LineUp.Visibility = isEnablevisible;
            m_LineDown.Visibility = isEnablevisible;
            // Anchor points are shown or hidden through their own IsVisibility property rather
            // than through Visibility on the thumb.
            leftLine1.IsVisibility = adjustData.IsLineEnable;
            leftLine2.IsVisibility = adjustData.IsLineEnable;
            leftLineMid.IsVisibility = adjustData.IsLineEnable;
            upLine1.IsVisibility = adjustData.IsLineEnable;
            upLine2.IsVisibility = adjustData.IsLineEnable;
            upLineMid.IsVisibility = adjustData.IsLineEnable;
            rightLine1.IsVisibility = adjustData.IsLineEnable;
            rightLine2.IsVisibility = adjustData.IsLineEnable;
            rightLineMid.IsVisibility = adjustData.IsLineEnable;
            downLine1.IsVisibility = adjustData.IsLineEnable;
            downLine2.IsVisibility = adjustData.IsLineEnable;
            downLineMid.IsVisibility = adjustData.IsLineEnable;
            // Runs last, once the fields and children are in place. The disable call is made only
            // when the line mask is off, and invert is applied only when IsLineInvert is set, with
            // the other state left untouched.
            if (!adjustData.IsLineEnable) SetMaskEnable("Line", false, false);
            if (adjustData.IsLineInvert) SetMaskInvert("Line", true, false, 0d);
            #endregion Add and set enable visiable
        }

        /// <summary>
        /// Hooked to PreviewMouseLeftButtonDown, so it runs during tunnelling, before the thumb
        /// handles the press. It switches the toolbar to the selector tool first, then hands over
        /// to the shared thumb handler.
        /// </summary>
        private void LineMaskThumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            toolBar.SelectTools = SelectTools.Selector;
            Thumb_MouseLeftButtonDown(sender, e);
        }
    }
}
