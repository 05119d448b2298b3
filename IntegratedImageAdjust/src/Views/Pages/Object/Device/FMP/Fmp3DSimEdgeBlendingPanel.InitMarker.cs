/*
 * Builds the edge-blending guide overlay on `_zoomCanvas`: for each of the four sides it creates
 * six draggable `AnchorPoint` markers (three "Start" and three "End") and two Bezier guide lines,
 * one through each group's first two anchors. Every anchor thumb is drawn, placed on the canvas,
 * wired to the same four shared thumb handlers, and appended to `_anchorPointList`, so the list
 * ends with 24 entries in left, upper, right, lower order, with Start before End in each side.
 * Positions come from the canvas's `Width` and `Height` at call time. The method adds fixed line
 * fields to the canvas, so it is meant to run once per canvas.
 */
using LorviZa.Common;
using LorviZa.Controls;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimEdgeBlendingPanel
    {
        /// <summary>
        /// 4角に目印をつける
        /// </summary>
        private void InitEbMarker()
        {
            // `blue` holds the brush of the side being built; it is reassigned at the top of each
            // of the four groups, so all anchors and both lines of one side share a single brush
            // object.
            SolidColorBrush blue = Brushes.White;

            // left
            blue = new SolidColorBrush(Color.FromRgb(0xb4, 0xff, 0x00));
            // Top-left corner, (0, 0), with type W. Start anchors take a white fill with the side
            // brush as border, while End anchors use the side brush for both, which is how the two
            // rows are told apart on screen.
            var leftStart1 = new AnchorPoint(0, 0, controlPosition: AnchorPointType.W, Tag: "LeftStart1"
                , 11, borderBrush: blue
                , brush: Brushes.White);
            // Each anchor is drawn before its `Thumb` gets a menu, joins the canvas or gets
            // handlers, and that order is kept for all 24 anchors.
            leftStart1.Draw();
            // Only the first two anchors of each triplet get a context menu; the third (midpoint)
            // anchors of every group skip `AddContentMenu`.
            AddContentMenu(leftStart1.Thumb);

            // The thumb becomes a child of `_zoomCanvas`, so the coordinates given to the
            // constructor are in that canvas's space.
            _zoomCanvas.Children.Add(leftStart1.Thumb);
            // The same four handler methods are attached to every anchor thumb, so any per-anchor
            // behaviour inside them has to come from the sender rather than from which handler
            // runs.
            leftStart1.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftStart1.Thumb.DragDelta += Thumb_DragDelta;
            leftStart1.Thumb.MouseMove += Thumb_MouseMove;
            leftStart1.Thumb.DragCompleted += Thumb_DragCompleted;
            // This is index 0 of `_anchorPointList`; anything that finds anchors by list position
            // depends on the exact order of the `Add` calls in this method.
            _anchorPointList.Add(leftStart1);

            // Bottom-left corner: on a 1000×500 canvas this is (0, 500). `Width` and `Height` are
            // read rather than `ActualWidth`/`ActualHeight`, so they must hold explicit values;
            // WPF's default for both is NaN, which would carry into every position here.
            var leftStart2 = new AnchorPoint(0, _zoomCanvas.Height, controlPosition: AnchorPointType.W, Tag: "LeftStart2"
                , 14, borderBrush: blue
                , brush: Brushes.White);
            leftStart2.Draw();
            AddContentMenu(leftStart2.Thumb);

            _zoomCanvas.Children.Add(leftStart2.Thumb);
            leftStart2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftStart2.Thumb.DragDelta += Thumb_DragDelta;
            leftStart2.Thumb.MouseMove += Thumb_MouseMove;
            leftStart2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftStart2);

            // Midpoint of the left edge, (0, 250) on a 1000×500 canvas. It is registered like the
            // others but gets no context menu.
            var leftStart3 = new AnchorPoint(0, _zoomCanvas.Height / 2, controlPosition: AnchorPointType.W, Tag: "LeftStart3"
                , 11, borderBrush: blue
                , brush: Brushes.White);
            leftStart3.Draw();
            _zoomCanvas.Children.Add(leftStart3.Thumb);
            leftStart3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftStart3.Thumb.DragDelta += Thumb_DragDelta;
            leftStart3.Thumb.MouseMove += Thumb_MouseMove;
            leftStart3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftStart3);

            // Start lines are dashed and End lines solid. A one-entry dash array gives equal dash
            // and gap, each 2 × `StrokeThickness`, so 4 units with a thickness of 2.
            _bezierLineLeftStart.StrokeThickness = 2;
            _bezierLineLeftStart.Stroke = blue;
            _bezierLineLeftStart.StrokeDashArray = new DoubleCollection { 2 };
            // The line runs between anchors 1 and 2 only; the midpoint anchor is not passed to it
            // here. Both control points equal the end points, so the curve starts out as a
            // straight segment.
            _bezierLineLeftStart.Point1 = new(leftStart1.X, leftStart1.Y);
            _bezierLineLeftStart.Point2 = new(leftStart2.X, leftStart2.Y);
            _bezierLineLeftStart.BezierPoint1 = new(leftStart1.X, leftStart1.Y);
            _bezierLineLeftStart.BezierPoint2 = new(leftStart2.X, leftStart2.Y);
            // Guide lines get Z indexes 3 through 10 in creation order, so later sides draw over
            // earlier ones where they cross.
            _bezierLineLeftStart.SetValue(Panel.ZIndexProperty, 3);
            // `Refresh` runs after every point and stroke property is set and before the line
            // joins the canvas.
            _bezierLineLeftStart.Refresh();
            _zoomCanvas.Children.Add(_bezierLineLeftStart);

            // End anchors sit at 10% of the width on the left side: a 1000-wide canvas puts this
            // one at (100, 0). Fill and border both use the side brush.
            var leftEnd1 = new AnchorPoint(_zoomCanvas.Width * 0.1, 0, controlPosition: AnchorPointType.W, Tag: "LeftEnd1"
                , 15, borderBrush: blue
                , brush: blue);
            leftEnd1.Draw();
            AddContentMenu(leftEnd1.Thumb);

            _zoomCanvas.Children.Add(leftEnd1.Thumb);
            leftEnd1.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftEnd1.Thumb.DragDelta += Thumb_DragDelta;
            leftEnd1.Thumb.MouseMove += Thumb_MouseMove;
            leftEnd1.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftEnd1);

            // Bottom of the left End row, (100, 500) on a 1000×500 canvas.
            var leftEnd2 = new AnchorPoint(_zoomCanvas.Width * 0.1, _zoomCanvas.Height, controlPosition: AnchorPointType.W, Tag: "LeftEnd2"
                , 18, borderBrush: blue
                , brush: blue);
            leftEnd2.Draw();
            AddContentMenu(leftEnd2.Thumb);

            _zoomCanvas.Children.Add(leftEnd2.Thumb);
            leftEnd2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftEnd2.Thumb.DragDelta += Thumb_DragDelta;
            leftEnd2.Thumb.MouseMove += Thumb_MouseMove;
            leftEnd2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftEnd2);

            // Midpoint of the left End row, (100, 250) on a 1000×500 canvas; like the other third
            // anchors it has no context menu.
            var leftEnd3 = new AnchorPoint(_zoomCanvas.Width * 0.1, _zoomCanvas.Height / 2, controlPosition: AnchorPointType.W, Tag: "LeftEnd3"
                , 15, borderBrush: blue
                , brush: blue);
            leftEnd3.Draw();

            _zoomCanvas.Children.Add(leftEnd3.Thumb);
            leftEnd3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftEnd3.Thumb.DragDelta += Thumb_DragDelta;
            leftEnd3.Thumb.MouseMove += Thumb_MouseMove;
            leftEnd3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftEnd3);

            // No dash array is set, so the End line is drawn solid.
            _bezierLineLeftEnd.StrokeThickness = 2;
            _bezierLineLeftEnd.Stroke = blue;
            _bezierLineLeftEnd.Point1 = new(leftEnd1.X, leftEnd1.Y);
            _bezierLineLeftEnd.Point2 = new(leftEnd2.X, leftEnd2.Y);
            _bezierLineLeftEnd.BezierPoint1 = new(leftEnd1.X, leftEnd1.Y);
            _bezierLineLeftEnd.BezierPoint2 = new(leftEnd2.X, leftEnd2.Y);
            // Z index 4 places this line just above the dashed left Start line.
            _bezierLineLeftEnd.SetValue(Panel.ZIndexProperty, 4);
            _bezierLineLeftEnd.Refresh();
            _zoomCanvas.Children.Add(_bezierLineLeftEnd);

            // upper
            blue = new SolidColorBrush(Color.FromRgb(0x00, 0xff, 0xff));

            // Same position, (0, 0), as `leftStart1`, but with type N; two separate thumbs now sit
            // on the top-left corner.
            var upperStart1 = new AnchorPoint(0, 0, controlPosition: AnchorPointType.N, Tag: "UpperStart1"
                , 12, borderBrush: blue
                , brush: Brushes.White);
            upperStart1.Draw();
            AddContentMenu(upperStart1.Thumb);

            _zoomCanvas.Children.Add(upperStart1.Thumb);
            upperStart1.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperStart1.Thumb.DragDelta += Thumb_DragDelta;
            upperStart1.Thumb.MouseMove += Thumb_MouseMove;
            upperStart1.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperStart1);

            // Top-right corner, (1000, 0) on a 1000×500 canvas.
            var upperStart2 = new AnchorPoint(_zoomCanvas.Width, 0, controlPosition: AnchorPointType.N, Tag: "UpperStart2"
                , 12, borderBrush: blue
                , brush: Brushes.White);
            upperStart2.Draw();
            AddContentMenu(upperStart2.Thumb);

            _zoomCanvas.Children.Add(upperStart2.Thumb);
            upperStart2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperStart2.Thumb.DragDelta += Thumb_DragDelta;
            upperStart2.Thumb.MouseMove += Thumb_MouseMove;
            upperStart2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperStart2);

            // Midpoint of the top edge, (500, 0) on a 1000×500 canvas.
            var upperStart3 = new AnchorPoint(_zoomCanvas.Width / 2, 0, controlPosition: AnchorPointType.N, Tag: "UpperStart3"
                , 12, borderBrush: blue
                , brush: Brushes.White);
            upperStart3.Draw();
            _zoomCanvas.Children.Add(upperStart3.Thumb);
            upperStart3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperStart3.Thumb.DragDelta += Thumb_DragDelta;
            upperStart3.Thumb.MouseMove += Thumb_MouseMove;
            upperStart3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperStart3);

            _bezierLineUpperStart.StrokeThickness = 2;
            _bezierLineUpperStart.Stroke = blue;
            // Dashed like the other Start lines: dash and gap of 4 units at thickness 2.
            _bezierLineUpperStart.StrokeDashArray = new DoubleCollection { 2 };
            _bezierLineUpperStart.Point1 = new(upperStart1.X, upperStart1.Y);
            _bezierLineUpperStart.Point2 = new(upperStart2.X, upperStart2.Y);
            _bezierLineUpperStart.BezierPoint1 = new(upperStart1.X, upperStart1.Y);
            _bezierLineUpperStart.BezierPoint2 = new(upperStart2.X, upperStart2.Y);
            _bezierLineUpperStart.SetValue(Panel.ZIndexProperty, 5);
            _bezierLineUpperStart.Refresh();
            _zoomCanvas.Children.Add(_bezierLineUpperStart);

            // Upper End anchors sit at 10% of the height: (0, 50) on a 1000×500 canvas.
            var upperEnd1 = new AnchorPoint(0, _zoomCanvas.Height * 0.1, controlPosition: AnchorPointType.N, Tag: "UpperEnd1"
                , 16, borderBrush: blue
                , brush: blue);
            upperEnd1.Draw();
            AddContentMenu(upperEnd1.Thumb);

            _zoomCanvas.Children.Add(upperEnd1.Thumb);
            upperEnd1.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperEnd1.Thumb.DragDelta += Thumb_DragDelta;
            upperEnd1.Thumb.MouseMove += Thumb_MouseMove;
            upperEnd1.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperEnd1);

            // Right end of the upper End row, (1000, 50) on a 1000×500 canvas.
            var upperEnd2 = new AnchorPoint(_zoomCanvas.Width, _zoomCanvas.Height * 0.1, controlPosition: AnchorPointType.N, Tag: "UpperEnd2"
                , 16, borderBrush: blue
                , brush: blue);
            upperEnd2.Draw();
            AddContentMenu(upperEnd2.Thumb);

            _zoomCanvas.Children.Add(upperEnd2.Thumb);
            upperEnd2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperEnd2.Thumb.DragDelta += Thumb_DragDelta;
            upperEnd2.Thumb.MouseMove += Thumb_MouseMove;
            upperEnd2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperEnd2);

            // Midpoint of the upper End row, (500, 50) on a 1000×500 canvas.
            var upperEnd3 = new AnchorPoint(_zoomCanvas.Width / 2, _zoomCanvas.Height * 0.1, controlPosition: AnchorPointType.N, Tag: "UpperEnd3"
                , 16, borderBrush: blue
                , brush: blue);
            upperEnd3.Draw();

            _zoomCanvas.Children.Add(upperEnd3.Thumb);
            upperEnd3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperEnd3.Thumb.DragDelta += Thumb_DragDelta;
            upperEnd3.Thumb.MouseMove += Thumb_MouseMove;
            upperEnd3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperEnd3);

            // Solid line between `upperEnd1` and `upperEnd2`, with Z index 6.
            _bezierLineUpperEnd.StrokeThickness = 2;
            _bezierLineUpperEnd.Stroke = blue;
            _bezierLineUpperEnd.Point1 = new(upperEnd1.X, upperEnd1.Y);
            _bezierLineUpperEnd.Point2 = new(upperEnd2.X, upperEnd2.Y);
            _bezierLineUpperEnd.BezierPoint1 = new(upperEnd1.X, upperEnd1.Y);
            _bezierLineUpperEnd.BezierPoint2 = new(upperEnd2.X, upperEnd2.Y);
            _bezierLineUpperEnd.SetValue(Panel.ZIndexProperty, 6);
            _bezierLineUpperEnd.Refresh();
            _zoomCanvas.Children.Add(_bezierLineUpperEnd);

            // right
            blue = new SolidColorBrush(Color.FromRgb(0xff, 0x80, 0x80));

            // Same position, (Width, 0), as `upperStart2`, with type E.
            var rightStart1 = new AnchorPoint(_zoomCanvas.Width, 0, controlPosition: AnchorPointType.E, Tag: "RightStart1"
                , 13, borderBrush: blue
                , brush: Brushes.White);
            rightStart1.Draw();
            AddContentMenu(rightStart1.Thumb);

            _zoomCanvas.Children.Add(rightStart1.Thumb);
            rightStart1.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightStart1.Thumb.DragDelta += Thumb_DragDelta;
            rightStart1.Thumb.MouseMove += Thumb_MouseMove;
            rightStart1.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightStart1);

            // Bottom-right corner, (1000, 500) on a 1000×500 canvas.
            var rightStart2 = new AnchorPoint(_zoomCanvas.Width, _zoomCanvas.Height, controlPosition: AnchorPointType.E, Tag: "RightStart2"
                , 13, borderBrush: blue
                , brush: Brushes.White);
            rightStart2.Draw();
            AddContentMenu(rightStart2.Thumb);

            _zoomCanvas.Children.Add(rightStart2.Thumb);
            rightStart2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightStart2.Thumb.DragDelta += Thumb_DragDelta;
            rightStart2.Thumb.MouseMove += Thumb_MouseMove;
            rightStart2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightStart2);

            // Midpoint of the right edge, (1000, 250) on a 1000×500 canvas.
            var rightStart3 = new AnchorPoint(_zoomCanvas.Width, _zoomCanvas.Height / 2, controlPosition: AnchorPointType.E, Tag: "RightStart3"
                , 13, borderBrush: blue
                , brush: Brushes.White);
            rightStart3.Draw();
            _zoomCanvas.Children.Add(rightStart3.Thumb);
            rightStart3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightStart3.Thumb.DragDelta += Thumb_DragDelta;
            rightStart3.Thumb.MouseMove += Thumb_MouseMove;
            rightStart3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightStart3);

            // Dashed Start line along the right edge, Z index 7.
            _bezierLineRightStart.StrokeThickness = 2;
            _bezierLineRightStart.Stroke = blue;
            _bezierLineRightStart.StrokeDashArray = new DoubleCollection { 2 };
            _bezierLineRightStart.Point1 = new(rightStart1.X, rightStart1.Y);
            _bezierLineRightStart.Point2 = new(rightStart2.X, rightStart2.Y);
            _bezierLineRightStart.BezierPoint1 = new(rightStart1.X, rightStart1.Y);
            _bezierLineRightStart.BezierPoint2 = new(rightStart2.X, rightStart2.Y);
            _bezierLineRightStart.SetValue(Panel.ZIndexProperty, 7);
            _bezierLineRightStart.Refresh();
            _zoomCanvas.Children.Add(_bezierLineRightStart);

            // Right End anchors sit at 90% of the width, mirroring the left side's 10%: x = 900 on
            // a 1000-wide canvas.
            var rightEnd1 = new AnchorPoint(_zoomCanvas.Width * 0.9, 0, controlPosition: AnchorPointType.E, Tag: "RightEnd1"
                , 17, borderBrush: blue
                , brush: blue);
            rightEnd1.Draw();
            AddContentMenu(rightEnd1.Thumb);

            _zoomCanvas.Children.Add(rightEnd1.Thumb);
            rightEnd1.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightEnd1.Thumb.DragDelta += Thumb_DragDelta;
            rightEnd1.Thumb.MouseMove += Thumb_MouseMove;
            rightEnd1.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightEnd1);

            // Bottom of the right End row, (900, 500) on a 1000×500 canvas.
            var rightEnd2 = new AnchorPoint(_zoomCanvas.Width * 0.9, _zoomCanvas.Height, controlPosition: AnchorPointType.E, Tag: "RightEnd2"
                , 17, borderBrush: blue
                , brush: blue);
            rightEnd2.Draw();
            AddContentMenu(rightEnd2.Thumb);

            _zoomCanvas.Children.Add(rightEnd2.Thumb);
            rightEnd2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightEnd2.Thumb.DragDelta += Thumb_DragDelta;
            rightEnd2.Thumb.MouseMove += Thumb_MouseMove;
            rightEnd2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightEnd2);

            // Midpoint of the right End row, (900, 250) on a 1000×500 canvas.
            var rightEnd3 = new AnchorPoint(_zoomCanvas.Width * 0.9, _zoomCanvas.Height / 2, controlPosition: AnchorPointType.E, Tag: "RightEnd3"
                , 17, borderBrush: blue
                , brush: blue);
            rightEnd3.Draw();

            _zoomCanvas.Children.Add(rightEnd3.Thumb);
            rightEnd3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightEnd3.Thumb.DragDelta += Thumb_DragDelta;
            rightEnd3.Thumb.MouseMove += Thumb_MouseMove;
            rightEnd3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightEnd3);

            // Solid End line for the right side, Z index 8.
            _bezierLineRightEnd.StrokeThickness = 2;
            _bezierLineRightEnd.Stroke = blue;
            _bezierLineRightEnd.Point1 = new(rightEnd1.X, rightEnd1.Y);
            _bezierLineRightEnd.Point2 = new(rightEnd2.X, rightEnd2.Y);
            _bezierLineRightEnd.BezierPoint1 = new(rightEnd1.X, rightEnd1.Y);
            _bezierLineRightEnd.BezierPoint2 = new(rightEnd2.X, rightEnd2.Y);
            _bezierLineRightEnd.SetValue(Panel.ZIndexProperty, 8);
            _bezierLineRightEnd.Refresh();
            _zoomCanvas.Children.Add(_bezierLineRightEnd);

            // lower
            blue = new SolidColorBrush(Color.FromRgb(0xff, 0xb4, 0x00));

            // Same position, (0, Height), as `leftStart2`, with type S.
            var lowerStart1 = new AnchorPoint(0, _zoomCanvas.Height, controlPosition: AnchorPointType.S, Tag: "LowerStart1"
                , 11, borderBrush: blue
                , brush: Brushes.White);
            lowerStart1.Draw();
            AddContentMenu(lowerStart1.Thumb);

            _zoomCanvas.Children.Add(lowerStart1.Thumb);
            lowerStart1.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerStart1.Thumb.DragDelta += Thumb_DragDelta;
            lowerStart1.Thumb.MouseMove += Thumb_MouseMove;
            lowerStart1.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerStart1);

            // Bottom-right corner again, shared with `rightStart2`.
            var lowerStart2 = new AnchorPoint(_zoomCanvas.Width, _zoomCanvas.Height, controlPosition: AnchorPointType.S, Tag: "LowerStart2"
                , 14, borderBrush: blue
                , brush: Brushes.White);
            lowerStart2.Draw();
            AddContentMenu(lowerStart2.Thumb);

            _zoomCanvas.Children.Add(lowerStart2.Thumb);
            lowerStart2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerStart2.Thumb.DragDelta += Thumb_DragDelta;
            lowerStart2.Thumb.MouseMove += Thumb_MouseMove;
            lowerStart2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerStart2);

            // Midpoint of the bottom edge, (500, 500) on a 1000×500 canvas.
            var lowerStart3 = new AnchorPoint(_zoomCanvas.Width / 2, _zoomCanvas.Height, controlPosition: AnchorPointType.S, Tag: "LowerStart3"
                , 14, borderBrush: blue
                , brush: Brushes.White);
            lowerStart3.Draw();
            _zoomCanvas.Children.Add(lowerStart3.Thumb);
            lowerStart3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerStart3.Thumb.DragDelta += Thumb_DragDelta;
            lowerStart3.Thumb.MouseMove += Thumb_MouseMove;
            lowerStart3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerStart3);

            // Dashed Start line along the bottom edge, Z index 9.
            _bezierLineLowerStart.StrokeThickness = 2;
            _bezierLineLowerStart.Stroke = blue;
            _bezierLineLowerStart.StrokeDashArray = new DoubleCollection { 2 };
            _bezierLineLowerStart.Point1 = new(lowerStart1.X, lowerStart1.Y);
            _bezierLineLowerStart.Point2 = new(lowerStart2.X, lowerStart2.Y);
            _bezierLineLowerStart.BezierPoint1 = new(lowerStart1.X, lowerStart1.Y);
            _bezierLineLowerStart.BezierPoint2 = new(lowerStart2.X, lowerStart2.Y);
            _bezierLineLowerStart.SetValue(Panel.ZIndexProperty, 9);
            _bezierLineLowerStart.Refresh();
            _zoomCanvas.Children.Add(_bezierLineLowerStart);

            // Lower End anchors sit at 90% of the height, mirroring the upper side's 10%: (0, 450)
            // on a 1000×500 canvas.
            var lowerEnd1 = new AnchorPoint(0, _zoomCanvas.Height * 0.9, controlPosition: AnchorPointType.S, Tag: "LowerEnd1"
                , 15, borderBrush: blue
                , brush: blue);
            lowerEnd1.Draw();
            AddContentMenu(lowerEnd1.Thumb);

            _zoomCanvas.Children.Add(lowerEnd1.Thumb);
            lowerEnd1.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerEnd1.Thumb.DragDelta += Thumb_DragDelta;
            lowerEnd1.Thumb.MouseMove += Thumb_MouseMove;
            lowerEnd1.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerEnd1);

            // Right end of the lower End row, (1000, 450) on a 1000×500 canvas.
            var lowerEnd2 = new AnchorPoint(_zoomCanvas.Width, _zoomCanvas.Height * 0.9, controlPosition: AnchorPointType.S, Tag: "LowerEnd2"
                , 18, borderBrush: blue
                , brush: blue);
            lowerEnd2.Draw();
            AddContentMenu(lowerEnd2.Thumb);

            _zoomCanvas.Children.Add(lowerEnd2.Thumb);
            lowerEnd2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerEnd2.Thumb.DragDelta += Thumb_DragDelta;
            lowerEnd2.Thumb.MouseMove += Thumb_MouseMove;
            lowerEnd2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerEnd2);

            // Midpoint of the lower End row, (500, 450) on a 1000×500 canvas; this is the last
            // entry added to `_anchorPointList`.
            var lowerEnd3 = new AnchorPoint(_zoomCanvas.Width / 2, _zoomCanvas.Height * 0.9, controlPosition: AnchorPointType.S, Tag: "LowerEnd3"
                , 18, borderBrush: blue
                , brush: blue);
            lowerEnd3.Draw();

            _zoomCanvas.Children.Add(lowerEnd3.Thumb);
            lowerEnd3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerEnd3.Thumb.DragDelta += Thumb_DragDelta;
            lowerEnd3.Thumb.MouseMove += Thumb_MouseMove;
            lowerEnd3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerEnd3);

            // The last guide line, solid, with the highest Z index of the set, 10.
            _bezierLineLowerEnd.StrokeThickness = 2;
            _bezierLineLowerEnd.Stroke = blue;
            _bezierLineLowerEnd.Point1 = new(lowerEnd1.X, lowerEnd1.Y);
            _bezierLineLowerEnd.Point2 = new(lowerEnd2.X, lowerEnd2.Y);
            _bezierLineLowerEnd.BezierPoint1 = new(lowerEnd1.X, lowerEnd1.Y);
            _bezierLineLowerEnd.BezierPoint2 = new(lowerEnd2.X, lowerEnd2.Y);
            _bezierLineLowerEnd.SetValue(Panel.ZIndexProperty, 10);
            _bezierLineLowerEnd.Refresh();
            // This line field is now a child of `_zoomCanvas`. A second call would try to add the
            // same line objects again, and WPF rejects adding an element that already has a
            // parent.
            _zoomCanvas.Children.Add(_bezierLineLowerEnd);
        }
    }
}
