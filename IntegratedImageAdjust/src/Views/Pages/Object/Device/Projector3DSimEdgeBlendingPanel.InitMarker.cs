/*
 * Builds the interactive edge-blending markers on _zoomCanvas for four sides: left (W), upper (N),
 * right (E) and lower (S). Each side gets six AnchorPoint handles. Three sit on the canvas edge:
 * two ends and a midpoint. Three sit on a parallel line inset by ten percent of the canvas size.
 * Each group of three gets a bezier line drawn through its two end handles. Every handle's Thumb
 * goes onto the canvas, is wired to the same four drag handlers and is appended to
 * _anchorPointList, 24 entries in a fixed order that later index-based code may rely on.
 * _zoomCanvas.Width and Height must already hold real sizes, because every position is derived
 * from them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using LorviZa.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device
{
    public partial class Projector3DSimEdgeBlendingPanel : UiPage
    {
        /// <summary>
        /// Runs once per set of markers. Calling it again adds another 24 thumbs and re-adds the
        /// bezier line fields to the canvas.
        /// </summary>
        private void InitEbMarker()
        {
            Brush borderBrush = Brushes.White;

            // Each side gets its own freshly created brush, and that brush is shared by the side's
            // six handles and two lines. Green-yellow marks the left side.
            borderBrush = new SolidColorBrush(Color.FromRgb(180, 255, 0));
            // Outer left edge, top end at (0, 0). The second brush argument is White for the three
            // edge handles and the side colour for the three inset handles, so the two rows can be
            // told apart.
            AnchorPoint leftHandleStart = new AnchorPoint(0.0, 0.0, AnchorPointType.W, "LeftStart1", 11, borderBrush, Brushes.White);
            leftHandleStart.Draw();
            // Only the two end handles of each row get the context menu. The row's midpoint handle
            // is created without one.
            AddContentMenu(leftHandleStart.Thumb);
            _zoomCanvas.Children.Add(leftHandleStart.Thumb);
            // The Preview event is used because WPF's Thumb marks MouseLeftButtonDown as handled
            // when it starts a drag, so a plain MouseLeftButtonDown subscription would not be
            // raised.
            leftHandleStart.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftHandleStart.Thumb.DragDelta += Thumb_DragDelta;
            leftHandleStart.Thumb.MouseMove += Thumb_MouseMove;
            leftHandleStart.Thumb.DragCompleted += Thumb_DragCompleted;
            // List order is creation order: left edge row, left inset row, then upper, right and
            // lower. Index 0 is this handle.
            _anchorPointList.Add(leftHandleStart);

            // Bottom end of the left edge at (0, Height). It shares that corner with
            // lowerHandleStart, so two separate thumbs overlap there.
            AnchorPoint leftHandleEnd = new AnchorPoint(0.0, _zoomCanvas.Height, AnchorPointType.W, "LeftStart2", 14, borderBrush, Brushes.White);
            leftHandleEnd.Draw();
            AddContentMenu(leftHandleEnd.Thumb);
            _zoomCanvas.Children.Add(leftHandleEnd.Thumb);
            leftHandleEnd.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftHandleEnd.Thumb.DragDelta += Thumb_DragDelta;
            leftHandleEnd.Thumb.MouseMove += Thumb_MouseMove;
            leftHandleEnd.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftHandleEnd);

            // Midpoint of the left edge at (0, Height / 2). For a height of 601 it sits at y =
            // 300.5. It is not passed to the bezier line below.
            AnchorPoint leftHandleCenter = new AnchorPoint(0.0, _zoomCanvas.Height / 2, AnchorPointType.W, "LeftStart3", 11, borderBrush, Brushes.White);
            leftHandleCenter.Draw();
            _zoomCanvas.Children.Add(leftHandleCenter.Thumb);
            leftHandleCenter.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftHandleCenter.Thumb.DragDelta += Thumb_DragDelta;
            leftHandleCenter.Thumb.MouseMove += Thumb_MouseMove;
            leftHandleCenter.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftHandleCenter);

            // The left edge line connects only leftHandleStart and leftHandleEnd, with both
            // control points equal to the end points, so it starts out as a straight vertical line
            // along x = 0.
            _bezierLineLeftStart.StrokeThickness = 2;
            _bezierLineLeftStart.Stroke = borderBrush;
            // A dash array of {2} dashes the edge line. The inset lines get no dash array here,
            // which keeps the two rows visually distinct.
            _bezierLineLeftStart.StrokeDashArray = new DoubleCollection() { 2 };
            // X and Y are read back from the AnchorPoint, not recomputed, so the line starts
            // exactly where the handle was placed.
            _bezierLineLeftStart.Point1 = new Point(leftHandleStart.X, leftHandleStart.Y);
            _bezierLineLeftStart.Point2 = new Point(leftHandleEnd.X, leftHandleEnd.Y);
            _bezierLineLeftStart.BezierPoint1 = new Point(leftHandleStart.X, leftHandleStart.Y);
            _bezierLineLeftStart.BezierPoint2 = new Point(leftHandleEnd.X, leftHandleEnd.Y);
            // The eight bezier lines take z-indices 3 to 10 in creation order: for each side the
            // edge line first, then the inset line.
            Panel.SetZIndex(_bezierLineLeftStart, 3);
            // Refresh is called after all four points are set and before the line is added, so its
            // geometry already matches the handles when it first appears.
            _bezierLineLeftStart.Refresh();
            _zoomCanvas.Children.Add(_bezierLineLeftStart);

            // The left inset row is at x = (int)(Width * 0.1), which truncates. For a width of
            // 1001, 100.1 becomes 100.
            AnchorPoint leftHandleEndStart = new AnchorPoint((int)(_zoomCanvas.Width * 0.1), 0.0, AnchorPointType.W, "LeftEnd1", 15, borderBrush, borderBrush);
            leftHandleEndStart.Draw();
            AddContentMenu(leftHandleEndStart.Thumb);
            _zoomCanvas.Children.Add(leftHandleEndStart.Thumb);
            leftHandleEndStart.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftHandleEndStart.Thumb.DragDelta += Thumb_DragDelta;
            leftHandleEndStart.Thumb.MouseMove += Thumb_MouseMove;
            leftHandleEndStart.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftHandleEndStart);

            // Bottom end of the left inset row, at (inset x, Height).
            AnchorPoint leftHandleEndEnd = new AnchorPoint((int)(_zoomCanvas.Width * 0.1), _zoomCanvas.Height, AnchorPointType.W, "LeftEnd2", 18, borderBrush, borderBrush);
            leftHandleEndEnd.Draw();
            AddContentMenu(leftHandleEndEnd.Thumb);
            _zoomCanvas.Children.Add(leftHandleEndEnd.Thumb);
            leftHandleEndEnd.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftHandleEndEnd.Thumb.DragDelta += Thumb_DragDelta;
            leftHandleEndEnd.Thumb.MouseMove += Thumb_MouseMove;
            leftHandleEndEnd.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftHandleEndEnd);

            // Midpoint of the left inset row. Like every row midpoint it gets no context menu and
            // no role in the line's points.
            AnchorPoint leftHandleEndCenter = new AnchorPoint((int)(_zoomCanvas.Width * 0.1), _zoomCanvas.Height / 2, AnchorPointType.W, "LeftEnd3", 15, borderBrush, borderBrush);
            leftHandleEndCenter.Draw();
            _zoomCanvas.Children.Add(leftHandleEndCenter.Thumb);
            leftHandleEndCenter.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftHandleEndCenter.Thumb.DragDelta += Thumb_DragDelta;
            leftHandleEndCenter.Thumb.MouseMove += Thumb_MouseMove;
            leftHandleEndCenter.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftHandleEndCenter);

            // The left inset line runs from (inset x, 0) to (inset x, Height), straight at first
            // because its control points equal its end points.
            _bezierLineLeftEnd.StrokeThickness = 2;
            _bezierLineLeftEnd.Stroke = borderBrush;
            _bezierLineLeftEnd.Point1 = new Point(leftHandleEndStart.X, leftHandleEndStart.Y);
            _bezierLineLeftEnd.Point2 = new Point(leftHandleEndEnd.X, leftHandleEndEnd.Y);
            _bezierLineLeftEnd.BezierPoint1 = new Point(leftHandleEndStart.X, leftHandleEndStart.Y);
            _bezierLineLeftEnd.BezierPoint2 = new Point(leftHandleEndEnd.X, leftHandleEndEnd.Y);
            // Z-index 4 puts this line above the dashed left edge line at 3.
            Panel.SetZIndex(_bezierLineLeftEnd, 4);
            _bezierLineLeftEnd.Refresh();
            _zoomCanvas.Children.Add(_bezierLineLeftEnd);

            // 上端
            borderBrush = new SolidColorBrush(Color.FromRgb(0, 255, 255));
            // The upper edge row runs along y = 0, from (0, 0) to (Width, 0). Its start coincides
            // with leftHandleStart at the top-left corner.
            AnchorPoint upperHandleStart = new AnchorPoint(0.0, 0, AnchorPointType.N, "UpperStart1", 12, borderBrush, Brushes.White); ;
            upperHandleStart.Draw();
            AddContentMenu(upperHandleStart.Thumb);
            _zoomCanvas.Children.Add(upperHandleStart.Thumb);
            upperHandleStart.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperHandleStart.Thumb.DragDelta += Thumb_DragDelta;
            upperHandleStart.Thumb.MouseMove += Thumb_MouseMove;
            upperHandleStart.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperHandleStart);

            // Right end of the upper edge at (Width, 0). It shares the top-right corner with
            // rightHandleStart.
            AnchorPoint upperHandleEnd = new AnchorPoint(_zoomCanvas.Width, 0, AnchorPointType.N, "UpperStart2", 12, borderBrush, Brushes.White);
            upperHandleEnd.Draw();
            AddContentMenu(upperHandleEnd.Thumb);
            _zoomCanvas.Children.Add(upperHandleEnd.Thumb);
            upperHandleEnd.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperHandleEnd.Thumb.DragDelta += Thumb_DragDelta;
            upperHandleEnd.Thumb.MouseMove += Thumb_MouseMove;
            upperHandleEnd.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperHandleEnd);

            // Midpoint of the upper edge, at (Width / 2, 0), with no integer cast. For a width of
            // 1001 that is x = 500.5.
            AnchorPoint upperHandleCenter = new AnchorPoint(_zoomCanvas.Width / 2, 0, AnchorPointType.N, "UpperStart3", 12, borderBrush, Brushes.White);
            upperHandleCenter.Draw();
            _zoomCanvas.Children.Add(upperHandleCenter.Thumb);
            upperHandleCenter.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperHandleCenter.Thumb.DragDelta += Thumb_DragDelta;
            upperHandleCenter.Thumb.MouseMove += Thumb_MouseMove;
            upperHandleCenter.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperHandleCenter);

            // A dashed cyan line along the top edge, anchored only on the two end handles of the
            // upper edge row.
            _bezierLineUpperStart.StrokeThickness = 2;
            _bezierLineUpperStart.Stroke = borderBrush;
            _bezierLineUpperStart.StrokeDashArray = new DoubleCollection() { 2 };
            _bezierLineUpperStart.Point1 = new Point(upperHandleStart.X, upperHandleStart.Y);
            _bezierLineUpperStart.Point2 = new Point(upperHandleEnd.X, upperHandleEnd.Y);
            _bezierLineUpperStart.BezierPoint1 = new Point(upperHandleStart.X, upperHandleStart.Y);
            _bezierLineUpperStart.BezierPoint2 = new Point(upperHandleEnd.X, upperHandleEnd.Y);
            Panel.SetZIndex(_bezierLineUpperStart, 5);
            _bezierLineUpperStart.Refresh();
            _zoomCanvas.Children.Add(_bezierLineUpperStart);

            // The upper inset row is at y = (int)(Height * 0.1), truncated. For a height of 601,
            // 60.1 becomes 60.
            AnchorPoint upperHandleEndStart = new AnchorPoint(0.0, (int)(_zoomCanvas.Height * 0.1), AnchorPointType.N, "UpperEnd1", 16, borderBrush, borderBrush);
            upperHandleEndStart.Draw();
            AddContentMenu(upperHandleEndStart.Thumb);
            _zoomCanvas.Children.Add(upperHandleEndStart.Thumb);
            upperHandleEndStart.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperHandleEndStart.Thumb.DragDelta += Thumb_DragDelta;
            upperHandleEndStart.Thumb.MouseMove += Thumb_MouseMove;
            upperHandleEndStart.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperHandleEndStart);

            // Right end of the upper inset row, at (Width, inset y).
            AnchorPoint upperHandleEndEnd = new AnchorPoint(_zoomCanvas.Width, (int)(_zoomCanvas.Height * 0.1), AnchorPointType.N, "UpperEnd2", 16, borderBrush, borderBrush);
            upperHandleEndEnd.Draw();
            AddContentMenu(upperHandleEndEnd.Thumb);
            _zoomCanvas.Children.Add(upperHandleEndEnd.Thumb);
            upperHandleEndEnd.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperHandleEndEnd.Thumb.DragDelta += Thumb_DragDelta;
            upperHandleEndEnd.Thumb.MouseMove += Thumb_MouseMove;
            upperHandleEndEnd.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperHandleEndEnd);

            // Midpoint of the upper inset row, at (Width / 2, inset y).
            AnchorPoint upperHandleEndCenter = new AnchorPoint(_zoomCanvas.Width / 2, (int)(_zoomCanvas.Height * 0.1), AnchorPointType.N, "UpperEnd3", 16, borderBrush, borderBrush);
            upperHandleEndCenter.Draw();
            _zoomCanvas.Children.Add(upperHandleEndCenter.Thumb);
            upperHandleEndCenter.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperHandleEndCenter.Thumb.DragDelta += Thumb_DragDelta;
            upperHandleEndCenter.Thumb.MouseMove += Thumb_MouseMove;
            upperHandleEndCenter.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperHandleEndCenter);

            // The upper inset line spans the full width at the inset y. Z-index 6 keeps it above
            // the upper edge line at 5.
            _bezierLineUpperEnd.StrokeThickness = 2;
            _bezierLineUpperEnd.Stroke = borderBrush;
            _bezierLineUpperEnd.Point1 = new Point(upperHandleEndStart.X, upperHandleEndStart.Y);
            _bezierLineUpperEnd.Point2 = new Point(upperHandleEndEnd.X, upperHandleEndEnd.Y);
            _bezierLineUpperEnd.BezierPoint1 = new Point(upperHandleEndStart.X, upperHandleEndStart.Y);
            _bezierLineUpperEnd.BezierPoint2 = new Point(upperHandleEndEnd.X, upperHandleEndEnd.Y);
            Panel.SetZIndex(_bezierLineUpperEnd, 6);
            _bezierLineUpperEnd.Refresh();
            _zoomCanvas.Children.Add(_bezierLineUpperEnd);

            // 右端
            borderBrush = new SolidColorBrush(Color.FromRgb(255, 128, 128));
            // Salmon marks the right side. Its edge row runs down x = Width, from (Width, 0) to
            // (Width, Height).
            AnchorPoint rightHandleStart = new AnchorPoint(_zoomCanvas.Width, 0.0, AnchorPointType.E, "RightStart1", 13, borderBrush, Brushes.White);
            rightHandleStart.Draw();
            AddContentMenu(rightHandleStart.Thumb);
            _zoomCanvas.Children.Add(rightHandleStart.Thumb);
            rightHandleStart.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightHandleStart.Thumb.DragDelta += Thumb_DragDelta;
            rightHandleStart.Thumb.MouseMove += Thumb_MouseMove;
            rightHandleStart.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightHandleStart);

            AnchorPoint rightHandleEnd = new AnchorPoint(_zoomCanvas.Width, _zoomCanvas.Height, AnchorPointType.E, "RightStart2", 13, borderBrush, Brushes.White);
            rightHandleEnd.Draw();
            AddContentMenu(rightHandleEnd.Thumb);
            _zoomCanvas.Children.Add(rightHandleEnd.Thumb);
            rightHandleEnd.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightHandleEnd.Thumb.DragDelta += Thumb_DragDelta;
            rightHandleEnd.Thumb.MouseMove += Thumb_MouseMove;
            rightHandleEnd.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightHandleEnd);

            // Midpoint of the right edge, at (Width, Height / 2).
            AnchorPoint rightHandleCenter = new AnchorPoint(_zoomCanvas.Width, _zoomCanvas.Height / 2, AnchorPointType.E, "RightStart3", 13, borderBrush, Brushes.White);
            rightHandleCenter.Draw();
            _zoomCanvas.Children.Add(rightHandleCenter.Thumb);
            rightHandleCenter.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightHandleCenter.Thumb.DragDelta += Thumb_DragDelta;
            rightHandleCenter.Thumb.MouseMove += Thumb_MouseMove;
            rightHandleCenter.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightHandleCenter);

            // A dashed right edge line from (Width, 0) to (Width, Height), straight until its
            // control points are moved.
            _bezierLineRightStart.StrokeThickness = 2;
            _bezierLineRightStart.Stroke = borderBrush;
            _bezierLineRightStart.StrokeDashArray = new DoubleCollection() { 2 };
            _bezierLineRightStart.Point1 = new Point(rightHandleStart.X, rightHandleStart.Y);
            _bezierLineRightStart.Point2 = new Point(rightHandleEnd.X, rightHandleEnd.Y);
            _bezierLineRightStart.BezierPoint1 = new Point(rightHandleStart.X, rightHandleStart.Y);
            _bezierLineRightStart.BezierPoint2 = new Point(rightHandleEnd.X, rightHandleEnd.Y);
            Panel.SetZIndex(_bezierLineRightStart, 7);
            _bezierLineRightStart.Refresh();
            _zoomCanvas.Children.Add(_bezierLineRightStart);

            // The right inset row uses Math.Ceiling before the int cast. For a width of 1001,
            // 900.9 becomes 901, so the band from 901 to 1001 is 100 wide, matching the left band
            // from 0 to 100. This holds for whole-number widths.
            AnchorPoint rightHandleEndStart = new AnchorPoint((int)Math.Ceiling(_zoomCanvas.Width * 0.9), 0.0, AnchorPointType.E, "RightEnd1", 17, borderBrush, borderBrush);
            rightHandleEndStart.Draw();
            AddContentMenu(rightHandleEndStart.Thumb);
            _zoomCanvas.Children.Add(rightHandleEndStart.Thumb);
            rightHandleEndStart.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightHandleEndStart.Thumb.DragDelta += Thumb_DragDelta;
            rightHandleEndStart.Thumb.MouseMove += Thumb_MouseMove;
            rightHandleEndStart.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightHandleEndStart);

            // Bottom end of the right inset row, at (ceiling x, Height). It has the same x as the
            // row's other two handles.
            AnchorPoint rightHandleEndEnd = new AnchorPoint((int)Math.Ceiling(_zoomCanvas.Width * 0.9), _zoomCanvas.Height, AnchorPointType.E, "RightEnd2", 17, borderBrush, borderBrush);
            rightHandleEndEnd.Draw();
            AddContentMenu(rightHandleEndEnd.Thumb);
            _zoomCanvas.Children.Add(rightHandleEndEnd.Thumb);
            rightHandleEndEnd.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightHandleEndEnd.Thumb.DragDelta += Thumb_DragDelta;
            rightHandleEndEnd.Thumb.MouseMove += Thumb_MouseMove;
            rightHandleEndEnd.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightHandleEndEnd);

            // Midpoint of the right inset row, at (ceiling x, Height / 2).
            AnchorPoint rightHandleEndCenter = new AnchorPoint((int)Math.Ceiling(_zoomCanvas.Width * 0.9), _zoomCanvas.Height / 2, AnchorPointType.E, "RightEnd3", 17, borderBrush, borderBrush);
            rightHandleEndCenter.Draw();
            _zoomCanvas.Children.Add(rightHandleEndCenter.Thumb);
            rightHandleEndCenter.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightHandleEndCenter.Thumb.DragDelta += Thumb_DragDelta;
            rightHandleEndCenter.Thumb.MouseMove += Thumb_MouseMove;
            rightHandleEndCenter.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightHandleEndCenter);

            // The right inset line joins the ceiling-based x at top and bottom. Z-index 8 puts it
            // above the dashed right edge line at 7.
            _bezierLineRightEnd.StrokeThickness = 2;
            _bezierLineRightEnd.Stroke = borderBrush;
            _bezierLineRightEnd.Point1 = new Point(rightHandleEndStart.X, rightHandleEndStart.Y);
            _bezierLineRightEnd.Point2 = new Point(rightHandleEndEnd.X, rightHandleEndEnd.Y);
            _bezierLineRightEnd.BezierPoint1 = new Point(rightHandleEndStart.X, rightHandleEndStart.Y);
            _bezierLineRightEnd.BezierPoint2 = new Point(rightHandleEndEnd.X, rightHandleEndEnd.Y);
            Panel.SetZIndex(_bezierLineRightEnd, 8);
            _bezierLineRightEnd.Refresh();
            _zoomCanvas.Children.Add(_bezierLineRightEnd);

            // 下端
            borderBrush = new SolidColorBrush(Color.FromRgb(255, 180, 0));
            // Orange marks the lower side. Its edge row runs along y = Height, and this start
            // handle overlaps leftHandleEnd at the bottom-left corner.
            AnchorPoint lowerHandleStart = new AnchorPoint(0, _zoomCanvas.Height, AnchorPointType.S, "LowerStart1", 11, borderBrush, Brushes.White);
            lowerHandleStart.Draw();
            AddContentMenu(lowerHandleStart.Thumb);
            _zoomCanvas.Children.Add(lowerHandleStart.Thumb);
            lowerHandleStart.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerHandleStart.Thumb.DragDelta += Thumb_DragDelta;
            lowerHandleStart.Thumb.MouseMove += Thumb_MouseMove;
            lowerHandleStart.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerHandleStart);

            // Right end of the lower edge at (Width, Height). It overlaps rightHandleEnd at the
            // bottom-right corner.
            AnchorPoint lowerHandleEnd = new AnchorPoint(_zoomCanvas.Width, _zoomCanvas.Height, AnchorPointType.S, "LowerStart2", 14, borderBrush, Brushes.White);
            lowerHandleEnd.Draw();
            AddContentMenu(lowerHandleEnd.Thumb);
            _zoomCanvas.Children.Add(lowerHandleEnd.Thumb);
            lowerHandleEnd.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerHandleEnd.Thumb.DragDelta += Thumb_DragDelta;
            lowerHandleEnd.Thumb.MouseMove += Thumb_MouseMove;
            lowerHandleEnd.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerHandleEnd);

            // Midpoint of the lower edge, at (Width / 2, Height).
            AnchorPoint lowerHandleCenter = new AnchorPoint(_zoomCanvas.Width / 2, _zoomCanvas.Height, AnchorPointType.S, "LowerStart3", 14, borderBrush, Brushes.White);
            lowerHandleCenter.Draw();
            _zoomCanvas.Children.Add(lowerHandleCenter.Thumb);
            lowerHandleCenter.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerHandleCenter.Thumb.DragDelta += Thumb_DragDelta;
            lowerHandleCenter.Thumb.MouseMove += Thumb_MouseMove;
            lowerHandleCenter.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerHandleCenter);


            // A dashed line along the bottom edge, anchored on the lower edge row's two end
            // handles only.
            _bezierLineLowerStart.StrokeThickness = 2;
            _bezierLineLowerStart.Stroke = borderBrush;
            _bezierLineLowerStart.StrokeDashArray = new DoubleCollection() { 2 };
            _bezierLineLowerStart.Point1 = new Point(lowerHandleStart.X, lowerHandleStart.Y);
            _bezierLineLowerStart.Point2 = new Point(lowerHandleEnd.X, lowerHandleEnd.Y);
            _bezierLineLowerStart.BezierPoint1 = new Point(lowerHandleStart.X, lowerHandleStart.Y);
            _bezierLineLowerStart.BezierPoint2 = new Point(lowerHandleEnd.X, lowerHandleEnd.Y);
            Panel.SetZIndex(_bezierLineLowerStart, 9);
            _bezierLineLowerStart.Refresh();
            _zoomCanvas.Children.Add(_bezierLineLowerStart);

            // The lower inset row is at y = (int)Math.Ceiling(Height * 0.9). For a height of 601,
            // 540.9 becomes 541, giving a 60-pixel band to y = 601 that matches the upper band's
            // 60.
            AnchorPoint lowerHandleEndStart = new AnchorPoint(0.0, (int)Math.Ceiling(_zoomCanvas.Height * 0.9), AnchorPointType.S, "LowerEnd1", 15, borderBrush, borderBrush);
            lowerHandleEndStart.Draw();
            AddContentMenu(lowerHandleEndStart.Thumb);
            _zoomCanvas.Children.Add(lowerHandleEndStart.Thumb);
            lowerHandleEndStart.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerHandleEndStart.Thumb.DragDelta += Thumb_DragDelta;
            lowerHandleEndStart.Thumb.MouseMove += Thumb_MouseMove;
            lowerHandleEndStart.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerHandleEndStart);

            // Right end of the lower inset row, at (Width, ceiling y).
            AnchorPoint lowerHandleEndEnd = new AnchorPoint(_zoomCanvas.Width, (int)Math.Ceiling(_zoomCanvas.Height * 0.9), AnchorPointType.S, "LowerEnd2", 18, borderBrush, borderBrush);
            lowerHandleEndEnd.Draw();
            AddContentMenu(lowerHandleEndEnd.Thumb);
            _zoomCanvas.Children.Add(lowerHandleEndEnd.Thumb);
            lowerHandleEndEnd.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerHandleEndEnd.Thumb.DragDelta += Thumb_DragDelta;
            lowerHandleEndEnd.Thumb.MouseMove += Thumb_MouseMove;
            lowerHandleEndEnd.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerHandleEndEnd);

            // Midpoint of the lower inset row, at (Width / 2, ceiling y). Like the other seven row
            // midpoints, it is wired for dragging but has no context menu.
            AnchorPoint lowerHandleEndCenter = new AnchorPoint(_zoomCanvas.Width / 2, (int)Math.Ceiling(_zoomCanvas.Height * 0.9), AnchorPointType.S, "LowerEnd3", 18, borderBrush, borderBrush);
            lowerHandleEndCenter.Draw();
            _zoomCanvas.Children.Add(lowerHandleEndCenter.Thumb);
            lowerHandleEndCenter.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerHandleEndCenter.Thumb.DragDelta += Thumb_DragDelta;
            lowerHandleEndCenter.Thumb.MouseMove += Thumb_MouseMove;
            lowerHandleEndCenter.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerHandleEndCenter);

            // The last line joins the lower inset row's ends. Setting it up mirrors the other
            // three inset lines: no dash array, stroke thickness 2, and control points equal to
            // the end points.
            _bezierLineLowerEnd.StrokeThickness = 2;
            _bezierLineLowerEnd.Stroke = borderBrush;
            _bezierLineLowerEnd.Point1 = new Point(lowerHandleEndStart.X, lowerHandleEndStart.Y);
            _bezierLineLowerEnd.Point2 = new Point(lowerHandleEndEnd.X, lowerHandleEndEnd.Y);
            _bezierLineLowerEnd.BezierPoint1 = new Point(lowerHandleEndStart.X, lowerHandleEndStart.Y);
            _bezierLineLowerEnd.BezierPoint2 = new Point(lowerHandleEndEnd.X, lowerHandleEndEnd.Y);
            // Z-index 10 is the highest of the eight lines, so where lines cross, the lower inset
            // line draws on top.
            Panel.SetZIndex(_bezierLineLowerEnd, 10);
            _bezierLineLowerEnd.Refresh();
            _zoomCanvas.Children.Add(_bezierLineLowerEnd);
        }
    }
}
