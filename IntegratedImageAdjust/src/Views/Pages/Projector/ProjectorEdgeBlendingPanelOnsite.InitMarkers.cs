/*
 * Builds the on-site edge-blending marker set on the zoom canvas. For each side (W, N, E, S) it
 * creates three groups, Start, End and BorderBlack, and each group has two end markers, one
 * midpoint marker and one curve line joining the two end markers. Every marker is drawn, put on
 * the canvas, wired to the page's four shared mouse and drag handlers, and appended to
 * _anchorPointList, so 36 markers enter the list in creation order. Start positions come from the
 * canvas's Width and Height at call time. The twelve lines are page fields that are filled and
 * added here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorviZa.ViewModels.Projector;
using LorviZa.Controls;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorEdgeBlendingPanelOnsite.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// EBマーカーを初期化
        /// </summary>
        private void InitEbMarker()
        {
            // Marker colour is chosen per group through the last constructor argument. Start
            // groups pass this white brush, End groups repeat the side colour there, and
            // BorderBlack groups pass yellow. This is how the three groups on one side are told
            // apart on screen.
            var anchorPointColor = System.Windows.Media.Brushes.White;

            // Side colour for the W groups. It goes to every W marker as the sixth argument and
            // becomes the stroke of the three W lines. The variable is then reassigned for each
            // following side.
            var angleThumbColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(180, 255, 0));

            // 基準点関連
            AnchorPoint leftStart = new(0, 0, AnchorPointType.W, "LeftStart1", 15, angleThumbColor, anchorPointColor);
            // Draw runs on each marker before its Thumb is used, so anything it sets up on the
            // Thumb is in place before the menu, the canvas and the handlers are attached.
            leftStart.Draw();
            // Only the two end markers of a group (names ending in 1 and 2) go through
            // AddContentMenu. The midpoint markers (ending in 3) skip it on every side.
            AddContentMenu(leftStart.Thumb);
            // Adding the Thumb to the canvas's Children is what shows the marker. The AnchorPoint
            // object itself is not a canvas child and is kept through _anchorPointList.
            _zoomCanvas.Children.Add(leftStart.Thumb);
            // All 36 markers subscribe the same four handlers, so the handlers must tell markers
            // apart from the sender Thumb, not from the subscription. The press uses the
            // tunnelling Preview event, which reaches the handler before the Thumb's own bubbling
            // MouseLeftButtonDown handling that starts a drag.
            leftStart.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftStart.Thumb.DragDelta += Thumb_DragDelta;
            leftStart.Thumb.MouseMove += Thumb_MouseMove;
            leftStart.Thumb.DragCompleted += Thumb_DragCompleted;
            // _anchorPointList receives markers in exactly this creation order: W Start 1, 2, 3, W
            // End 1, 2, 3, W BorderBlack 1, 2, 3, and then N, E and S in the same pattern.
            _anchorPointList.Add(leftStart);

            // The second end marker starts at the bottom of the left edge. For a canvas with
            // Height 1080 it sits at (0, 1080), while marker 1 sits at (0, 0).
            AnchorPoint leftStart2 = new(0, _zoomCanvas.Height, AnchorPointType.W, "LeftStart2", 15, angleThumbColor, anchorPointColor);
            leftStart2.Draw();
            AddContentMenu(leftStart2.Thumb);
            _zoomCanvas.Children.Add(leftStart2.Thumb);
            leftStart2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftStart2.Thumb.DragDelta += Thumb_DragDelta;
            leftStart2.Thumb.MouseMove += Thumb_MouseMove;
            leftStart2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftStart2);


            // The midpoint marker: Height / 2 puts it halfway down the edge, for example (0, 540)
            // with Height 1080. If Height was never set, WPF reports NaN, and every position built
            // from it here becomes NaN.
            AnchorPoint leftStart3 = new(0, _zoomCanvas.Height / 2, AnchorPointType.W, "LeftStart3", 15, angleThumbColor, anchorPointColor);
            leftStart3.Draw();
            _zoomCanvas.Children.Add(leftStart3.Thumb);
            leftStart3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftStart3.Thumb.DragDelta += Thumb_DragDelta;
            leftStart3.Thumb.MouseMove += Thumb_MouseMove;
            leftStart3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftStart3);

            // The W Start line joins markers 1 and 2 of its group. All its properties are set
            // before Refresh runs and before it joins the canvas.
            _bezierLineLeftStart.StrokeThickness = 2;
            _bezierLineLeftStart.Stroke = angleThumbColor;
            // A one-entry dash array { 2 } repeats as dash 2 and gap 2, both measured in
            // stroke-thickness units. Only the four Start lines get one, so Start curves appear
            // dashed while End and BorderBlack curves appear solid.
            _bezierLineLeftStart.StrokeDashArray = new DoubleCollection() { 2 };
            // Point1 and Point2 take the current X and Y of the end markers as Point values. They
            // are copies, so later marker moves change the line only if code writes these
            // properties again.
            _bezierLineLeftStart.Point1 = new System.Windows.Point(leftStart.X, leftStart.Y);
            _bezierLineLeftStart.Point2 = new System.Windows.Point(leftStart2.X, leftStart2.Y);
            // Both Bezier control points start equal to the endpoints, so the first curve has no
            // bend. With Height 1080 it runs straight from (0, 0) to (0, 1080) down the left edge.
            _bezierLineLeftStart.BezierPoint1 = new System.Windows.Point(leftStart.X, leftStart.Y);
            _bezierLineLeftStart.BezierPoint2 = new System.Windows.Point(leftStart2.X, leftStart2.Y);
            // The twelve lines get z-indexes 3 to 14 in creation order, so where curves cross,
            // later groups draw above earlier ones. This W Start line, at 3, is the lowest.
            Panel.SetZIndex(_bezierLineLeftStart, 3);
            // Refresh is called only after Point1, Point2 and both Bezier points hold their final
            // values, so it works from the complete set of points.
            _bezierLineLeftStart.Refresh();
            // The line is added after its three markers. It is a page field, not a local, so other
            // methods of the page can reach the same object after this call.
            _zoomCanvas.Children.Add(_bezierLineLeftStart);

            // End markers pass the side colour in both colour arguments, matching their line's
            // stroke. All three W End markers share the number 16, and each group uses its own
            // number, from 15 for W Start to 26 for S BorderBlack.
            AnchorPoint leftEnd = new(0, 0, AnchorPointType.W, "LeftEnd1", 16, angleThumbColor, angleThumbColor);
            leftEnd.Draw();
            AddContentMenu(leftEnd.Thumb);
            _zoomCanvas.Children.Add(leftEnd.Thumb);
            leftEnd.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftEnd.Thumb.DragDelta += Thumb_DragDelta;
            leftEnd.Thumb.MouseMove += Thumb_MouseMove;
            leftEnd.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftEnd);

            // Bottom end of the W End group, starting at (0, Height). This is the same spot as
            // LeftStart2.
            AnchorPoint leftEnd2 = new(0, _zoomCanvas.Height, AnchorPointType.W, "LeftEnd2", 16, angleThumbColor, angleThumbColor);
            leftEnd2.Draw();
            AddContentMenu(leftEnd2.Thumb);
            _zoomCanvas.Children.Add(leftEnd2.Thumb);
            leftEnd2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftEnd2.Thumb.DragDelta += Thumb_DragDelta;
            leftEnd2.Thumb.MouseMove += Thumb_MouseMove;
            leftEnd2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftEnd2);

            // Midpoint of the W End group, with no content menu, like every marker ending in 3.
            AnchorPoint leftEnd3 = new(0, _zoomCanvas.Height / 2, AnchorPointType.W, "LeftEnd3", 16, angleThumbColor, angleThumbColor);
            leftEnd3.Draw();
            _zoomCanvas.Children.Add(leftEnd3.Thumb);
            leftEnd3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftEnd3.Thumb.DragDelta += Thumb_DragDelta;
            leftEnd3.Thumb.MouseMove += Thumb_MouseMove;
            leftEnd3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftEnd3);

            // The W End line is set up the same way as the W Start line but has no dash array, so
            // it draws solid.
            _bezierLineLeftEnd.StrokeThickness = 2;
            _bezierLineLeftEnd.Stroke = angleThumbColor;
            // The endpoints again come from markers 1 and 2 only. The midpoint marker takes no
            // part in how the line is set up here.
            _bezierLineLeftEnd.Point1 = new System.Windows.Point(leftEnd.X, leftEnd.Y);
            _bezierLineLeftEnd.Point2 = new System.Windows.Point(leftEnd2.X, leftEnd2.Y);
            _bezierLineLeftEnd.BezierPoint1 = new System.Windows.Point(leftEnd.X, leftEnd.Y);
            _bezierLineLeftEnd.BezierPoint2 = new System.Windows.Point(leftEnd2.X, leftEnd2.Y);
            // Z-index 4 puts this line above the W Start line, which shares the same start
            // position.
            Panel.SetZIndex(_bezierLineLeftEnd, 4);
            _bezierLineLeftEnd.Refresh();
            _zoomCanvas.Children.Add(_bezierLineLeftEnd);

            // BorderBlack markers pass yellow as the last colour argument. All three W BorderBlack
            // markers share the number 17.
            AnchorPoint leftBorderBlack = new(0, 0, AnchorPointType.W, "LeftBorderBlack1", 17, angleThumbColor, System.Windows.Media.Brushes.Yellow);
            leftBorderBlack.Draw();
            AddContentMenu(leftBorderBlack.Thumb);
            _zoomCanvas.Children.Add(leftBorderBlack.Thumb);
            leftBorderBlack.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftBorderBlack.Thumb.DragDelta += Thumb_DragDelta;
            leftBorderBlack.Thumb.MouseMove += Thumb_MouseMove;
            leftBorderBlack.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftBorderBlack);

            // Bottom end of the W BorderBlack group. At start it overlaps LeftStart2 and LeftEnd2
            // at (0, Height).
            AnchorPoint leftBorderBlack2 = new(0, _zoomCanvas.Height, AnchorPointType.W, "LeftBorderBlack2", 17, angleThumbColor, System.Windows.Media.Brushes.Yellow);
            leftBorderBlack2.Draw();
            AddContentMenu(leftBorderBlack2.Thumb);
            _zoomCanvas.Children.Add(leftBorderBlack2.Thumb);
            leftBorderBlack2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftBorderBlack2.Thumb.DragDelta += Thumb_DragDelta;
            leftBorderBlack2.Thumb.MouseMove += Thumb_MouseMove;
            leftBorderBlack2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftBorderBlack2);

            // Midpoint of the W BorderBlack group. It is on the canvas and wired to the handlers
            // but has no content menu.
            AnchorPoint leftBorderBlack3 = new(0, _zoomCanvas.Height / 2, AnchorPointType.W, "LeftBorderBlack3", 17, angleThumbColor, System.Windows.Media.Brushes.Yellow);
            leftBorderBlack3.Draw();
            _zoomCanvas.Children.Add(leftBorderBlack3.Thumb);
            leftBorderBlack3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            leftBorderBlack3.Thumb.DragDelta += Thumb_DragDelta;
            leftBorderBlack3.Thumb.MouseMove += Thumb_MouseMove;
            leftBorderBlack3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(leftBorderBlack3);

            // The third W line is solid and uses the W colour. All three W curves start on the
            // same straight segment along x = 0.
            _bezierLineLeftBorderBlack.StrokeThickness = 2;
            _bezierLineLeftBorderBlack.Stroke = angleThumbColor;
            _bezierLineLeftBorderBlack.Point1 = new System.Windows.Point(leftBorderBlack.X, leftBorderBlack.Y);
            _bezierLineLeftBorderBlack.Point2 = new System.Windows.Point(leftBorderBlack2.X, leftBorderBlack2.Y);
            _bezierLineLeftBorderBlack.BezierPoint1 = new System.Windows.Point(leftBorderBlack.X, leftBorderBlack.Y);
            _bezierLineLeftBorderBlack.BezierPoint2 = new System.Windows.Point(leftBorderBlack2.X, leftBorderBlack2.Y);
            // Z-index 5 is the top of the W lines, so this curve draws above the W Start and W End
            // curves.
            Panel.SetZIndex(_bezierLineLeftBorderBlack, 5);
            _bezierLineLeftBorderBlack.Refresh();
            _zoomCanvas.Children.Add(_bezierLineLeftBorderBlack);

            // The N side gets a new brush object. The W markers and lines still hold the earlier
            // brush, so reassigning the variable leaves their colour unchanged.
            angleThumbColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 255, 255));


            // N markers lie along the top edge: marker 1 at (0, 0), marker 2 at (Width, 0), marker
            // 3 at (Width / 2, 0). For Width 1920 that gives x = 0, 1920 and 960.
            AnchorPoint upperStart = new(0, 0, AnchorPointType.N, "UpperStart1", 18, angleThumbColor, anchorPointColor);
            upperStart.Draw();
            AddContentMenu(upperStart.Thumb);
            _zoomCanvas.Children.Add(upperStart.Thumb);
            upperStart.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperStart.Thumb.DragDelta += Thumb_DragDelta;
            upperStart.Thumb.MouseMove += Thumb_MouseMove;
            upperStart.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperStart);

            // Right end of the N Start group. It reads Width, so Width must already hold a number,
            // just as the W markers needed Height.
            AnchorPoint upperStart2 = new(_zoomCanvas.Width, 0, AnchorPointType.N, "UpperStart2", 18, angleThumbColor, anchorPointColor);
            upperStart2.Draw();
            AddContentMenu(upperStart2.Thumb);
            _zoomCanvas.Children.Add(upperStart2.Thumb);
            upperStart2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperStart2.Thumb.DragDelta += Thumb_DragDelta;
            upperStart2.Thumb.MouseMove += Thumb_MouseMove;
            upperStart2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperStart2);

            // Top-edge midpoint of the N Start group. It has no content menu.
            AnchorPoint upperStart3 = new(_zoomCanvas.Width / 2, 0, AnchorPointType.N, "UpperStart3", 18, angleThumbColor, anchorPointColor);
            upperStart3.Draw();
            _zoomCanvas.Children.Add(upperStart3.Thumb);
            upperStart3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperStart3.Thumb.DragDelta += Thumb_DragDelta;
            upperStart3.Thumb.MouseMove += Thumb_MouseMove;
            upperStart3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperStart3);

            // The N Start line runs horizontally along the top edge, from (0, 0) to (Width, 0). It
            // is dashed like the other Start lines.
            _bezierLineUpperStart.StrokeThickness = 2;
            _bezierLineUpperStart.Stroke = angleThumbColor;
            // This is the second of the four dashed lines, and the dash pattern is the same as on
            // the W Start line.
            _bezierLineUpperStart.StrokeDashArray = new DoubleCollection() { 2 };
            _bezierLineUpperStart.Point1 = new System.Windows.Point(upperStart.X, upperStart.Y);
            _bezierLineUpperStart.Point2 = new System.Windows.Point(upperStart2.X, upperStart2.Y);
            _bezierLineUpperStart.BezierPoint1 = new System.Windows.Point(upperStart.X, upperStart.Y);
            _bezierLineUpperStart.BezierPoint2 = new System.Windows.Point(upperStart2.X, upperStart2.Y);
            // Z-index 6 places the N lines above all three W lines.
            Panel.SetZIndex(_bezierLineUpperStart, 6);
            _bezierLineUpperStart.Refresh();
            _zoomCanvas.Children.Add(_bezierLineUpperStart);


            // UpperEnd1 starts at (0, 0), the same point as UpperStart1, LeftStart1, LeftEnd1 and
            // the other first markers of the W and N groups. Markers placed on one point overlap
            // until dragged apart.
            AnchorPoint upperEnd = new(0, 0, AnchorPointType.N, "UpperEnd1", 19, angleThumbColor, angleThumbColor);
            upperEnd.Draw();
            AddContentMenu(upperEnd.Thumb);
            _zoomCanvas.Children.Add(upperEnd.Thumb);
            upperEnd.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperEnd.Thumb.DragDelta += Thumb_DragDelta;
            upperEnd.Thumb.MouseMove += Thumb_MouseMove;
            upperEnd.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperEnd);

            AnchorPoint upperEnd2 = new(_zoomCanvas.Width, 0, AnchorPointType.N, "UpperEnd2", 19, angleThumbColor, angleThumbColor);
            upperEnd2.Draw();
            AddContentMenu(upperEnd2.Thumb);
            _zoomCanvas.Children.Add(upperEnd2.Thumb);
            upperEnd2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperEnd2.Thumb.DragDelta += Thumb_DragDelta;
            upperEnd2.Thumb.MouseMove += Thumb_MouseMove;
            upperEnd2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperEnd2);

            // Midpoint of the N End group at (Width / 2, 0), for example (960, 0) with Width 1920.
            AnchorPoint upperEnd3 = new(_zoomCanvas.Width / 2, 0, AnchorPointType.N, "UpperEnd3", 19, angleThumbColor, angleThumbColor);
            upperEnd3.Draw();
            _zoomCanvas.Children.Add(upperEnd3.Thumb);
            upperEnd3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperEnd3.Thumb.DragDelta += Thumb_DragDelta;
            upperEnd3.Thumb.MouseMove += Thumb_MouseMove;
            upperEnd3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperEnd3);

            // The N End line is solid, uses the N colour and starts on the same top-edge segment
            // as the N Start line.
            _bezierLineUpperEnd.StrokeThickness = 2;
            _bezierLineUpperEnd.Stroke = angleThumbColor;
            _bezierLineUpperEnd.Point1 = new System.Windows.Point(upperEnd.X, upperEnd.Y);
            _bezierLineUpperEnd.Point2 = new System.Windows.Point(upperEnd2.X, upperEnd2.Y);
            _bezierLineUpperEnd.BezierPoint1 = new System.Windows.Point(upperEnd.X, upperEnd.Y);
            _bezierLineUpperEnd.BezierPoint2 = new System.Windows.Point(upperEnd2.X, upperEnd2.Y);
            Panel.SetZIndex(_bezierLineUpperEnd, 7);
            _bezierLineUpperEnd.Refresh();
            _zoomCanvas.Children.Add(_bezierLineUpperEnd);

            // N BorderBlack markers use yellow as the last colour and share the number 20.
            AnchorPoint upperBorderBlack = new(0, 0, AnchorPointType.N, "UpperBorderBlack1", 20, angleThumbColor, System.Windows.Media.Brushes.Yellow);
            upperBorderBlack.Draw();
            AddContentMenu(upperBorderBlack.Thumb);
            _zoomCanvas.Children.Add(upperBorderBlack.Thumb);
            upperBorderBlack.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperBorderBlack.Thumb.DragDelta += Thumb_DragDelta;
            upperBorderBlack.Thumb.MouseMove += Thumb_MouseMove;
            upperBorderBlack.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperBorderBlack);

            AnchorPoint upperBorderBlack2 = new(_zoomCanvas.Width, 0, AnchorPointType.N, "UpperBorderBlack2", 20, angleThumbColor, System.Windows.Media.Brushes.Yellow);
            upperBorderBlack2.Draw();
            AddContentMenu(upperBorderBlack2.Thumb);
            _zoomCanvas.Children.Add(upperBorderBlack2.Thumb);
            upperBorderBlack2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperBorderBlack2.Thumb.DragDelta += Thumb_DragDelta;
            upperBorderBlack2.Thumb.MouseMove += Thumb_MouseMove;
            upperBorderBlack2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperBorderBlack2);

            // Midpoint of the N BorderBlack group. It has no content menu.
            AnchorPoint upperBorderBlack3 = new(_zoomCanvas.Width / 2, 0, AnchorPointType.N, "UpperBorderBlack3", 20, angleThumbColor, System.Windows.Media.Brushes.Yellow);
            upperBorderBlack3.Draw();
            _zoomCanvas.Children.Add(upperBorderBlack3.Thumb);
            upperBorderBlack3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            upperBorderBlack3.Thumb.DragDelta += Thumb_DragDelta;
            upperBorderBlack3.Thumb.MouseMove += Thumb_MouseMove;
            upperBorderBlack3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(upperBorderBlack3);

            // The last N line. Its z-index of 8 is the highest among the N lines.
            _bezierLineUpperBorderBlack.StrokeThickness = 2;
            _bezierLineUpperBorderBlack.Stroke = angleThumbColor;
            _bezierLineUpperBorderBlack.Point1 = new System.Windows.Point(upperBorderBlack.X, upperBorderBlack.Y);
            _bezierLineUpperBorderBlack.Point2 = new System.Windows.Point(upperBorderBlack2.X, upperBorderBlack2.Y);
            _bezierLineUpperBorderBlack.BezierPoint1 = new System.Windows.Point(upperBorderBlack.X, upperBorderBlack.Y);
            _bezierLineUpperBorderBlack.BezierPoint2 = new System.Windows.Point(upperBorderBlack2.X, upperBorderBlack2.Y);
            Panel.SetZIndex(_bezierLineUpperBorderBlack, 8);
            _bezierLineUpperBorderBlack.Refresh();
            _zoomCanvas.Children.Add(_bezierLineUpperBorderBlack);

            // New brush for the E side. Earlier sides keep their own brush objects.
            angleThumbColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 128, 128));


            // E markers lie along the right edge at x = Width: marker 1 at the top, marker 2 at
            // the bottom, marker 3 halfway. With a 1920 by 1080 canvas that is (1920, 0), (1920,
            // 1080) and (1920, 540).
            AnchorPoint rightStart = new(_zoomCanvas.Width, 0, AnchorPointType.E, "RightStart1", 21, angleThumbColor, anchorPointColor);
            rightStart.Draw();
            AddContentMenu(rightStart.Thumb);
            _zoomCanvas.Children.Add(rightStart.Thumb);
            rightStart.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightStart.Thumb.DragDelta += Thumb_DragDelta;
            rightStart.Thumb.MouseMove += Thumb_MouseMove;
            rightStart.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightStart);

            // Bottom-right corner marker. It shares its start point with the S markers ending in
            // 2, which are also at (Width, Height).
            AnchorPoint rightStart2 = new(_zoomCanvas.Width, _zoomCanvas.Height, AnchorPointType.E, "RightStart2", 21, angleThumbColor, anchorPointColor);
            rightStart2.Draw();
            AddContentMenu(rightStart2.Thumb);
            _zoomCanvas.Children.Add(rightStart2.Thumb);
            rightStart2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightStart2.Thumb.DragDelta += Thumb_DragDelta;
            rightStart2.Thumb.MouseMove += Thumb_MouseMove;
            rightStart2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightStart2);

            // Right-edge midpoint of the E Start group. It has no content menu.
            AnchorPoint rightStart3 = new(_zoomCanvas.Width, _zoomCanvas.Height / 2, AnchorPointType.E, "RightStart3", 21, angleThumbColor, anchorPointColor);
            rightStart3.Draw();
            _zoomCanvas.Children.Add(rightStart3.Thumb);
            rightStart3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightStart3.Thumb.DragDelta += Thumb_DragDelta;
            rightStart3.Thumb.MouseMove += Thumb_MouseMove;
            rightStart3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightStart3);

            // The E Start line runs vertically down the right edge and is dashed like the other
            // Start lines.
            _bezierLineRightStart.StrokeThickness = 2;
            _bezierLineRightStart.Stroke = angleThumbColor;
            _bezierLineRightStart.StrokeDashArray = new DoubleCollection() { 2 };
            _bezierLineRightStart.Point1 = new System.Windows.Point(rightStart.X, rightStart.Y);
            _bezierLineRightStart.Point2 = new System.Windows.Point(rightStart2.X, rightStart2.Y);
            _bezierLineRightStart.BezierPoint1 = new System.Windows.Point(rightStart.X, rightStart.Y);
            _bezierLineRightStart.BezierPoint2 = new System.Windows.Point(rightStart2.X, rightStart2.Y);
            Panel.SetZIndex(_bezierLineRightStart, 9);
            _bezierLineRightStart.Refresh();
            _zoomCanvas.Children.Add(_bezierLineRightStart);

            // E End markers start on the same points as the E Start markers, using the E colour in
            // both colour arguments and sharing the number 22.
            AnchorPoint rightEnd = new(_zoomCanvas.Width, 0, AnchorPointType.E, "RightEnd1", 22, angleThumbColor, angleThumbColor);
            rightEnd.Draw();
            AddContentMenu(rightEnd.Thumb);
            _zoomCanvas.Children.Add(rightEnd.Thumb);
            rightEnd.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightEnd.Thumb.DragDelta += Thumb_DragDelta;
            rightEnd.Thumb.MouseMove += Thumb_MouseMove;
            rightEnd.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightEnd);

            AnchorPoint rightEnd2 = new(_zoomCanvas.Width, _zoomCanvas.Height, AnchorPointType.E, "RightEnd2", 22, angleThumbColor, angleThumbColor);
            rightEnd2.Draw();
            AddContentMenu(rightEnd2.Thumb);
            _zoomCanvas.Children.Add(rightEnd2.Thumb);
            rightEnd2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightEnd2.Thumb.DragDelta += Thumb_DragDelta;
            rightEnd2.Thumb.MouseMove += Thumb_MouseMove;
            rightEnd2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightEnd2);

            // Midpoint of the E End group at (Width, Height / 2).
            AnchorPoint rightEnd3 = new(_zoomCanvas.Width, _zoomCanvas.Height / 2, AnchorPointType.E, "RightEnd3", 22, angleThumbColor, angleThumbColor);
            rightEnd3.Draw();
            _zoomCanvas.Children.Add(rightEnd3.Thumb);
            rightEnd3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightEnd3.Thumb.DragDelta += Thumb_DragDelta;
            rightEnd3.Thumb.MouseMove += Thumb_MouseMove;
            rightEnd3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightEnd3);

            _bezierLineRightEnd.StrokeThickness = 2;
            _bezierLineRightEnd.Stroke = angleThumbColor;
            _bezierLineRightEnd.Point1 = new System.Windows.Point(rightEnd.X, rightEnd.Y);
            _bezierLineRightEnd.Point2 = new System.Windows.Point(rightEnd2.X, rightEnd2.Y);
            _bezierLineRightEnd.BezierPoint1 = new System.Windows.Point(rightEnd.X, rightEnd.Y);
            _bezierLineRightEnd.BezierPoint2 = new System.Windows.Point(rightEnd2.X, rightEnd2.Y);
            Panel.SetZIndex(_bezierLineRightEnd, 10);
            _bezierLineRightEnd.Refresh();
            _zoomCanvas.Children.Add(_bezierLineRightEnd);

            // E BorderBlack markers use yellow as the last colour and share the number 23.
            AnchorPoint rightBorderBlack = new(_zoomCanvas.Width, 0, AnchorPointType.E, "RightBorderBlack1", 23, angleThumbColor, System.Windows.Media.Brushes.Yellow);
            rightBorderBlack.Draw();
            AddContentMenu(rightBorderBlack.Thumb);
            _zoomCanvas.Children.Add(rightBorderBlack.Thumb);
            rightBorderBlack.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightBorderBlack.Thumb.DragDelta += Thumb_DragDelta;
            rightBorderBlack.Thumb.MouseMove += Thumb_MouseMove;
            rightBorderBlack.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightBorderBlack);

            AnchorPoint rightBorderBlack2 = new(_zoomCanvas.Width, _zoomCanvas.Height, AnchorPointType.E, "RightBorderBlack2", 23, angleThumbColor, System.Windows.Media.Brushes.Yellow);
            rightBorderBlack2.Draw();
            AddContentMenu(rightBorderBlack2.Thumb);
            _zoomCanvas.Children.Add(rightBorderBlack2.Thumb);
            rightBorderBlack2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightBorderBlack2.Thumb.DragDelta += Thumb_DragDelta;
            rightBorderBlack2.Thumb.MouseMove += Thumb_MouseMove;
            rightBorderBlack2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightBorderBlack2);

            // Height * 0.5 gives the same midpoint as the Height / 2 used for every other
            // midpoint, for example 540 for Height 1080.
            AnchorPoint rightBorderBlack3 = new(_zoomCanvas.Width, _zoomCanvas.Height * 0.5, AnchorPointType.E, "RightBorderBlack3", 23, angleThumbColor, System.Windows.Media.Brushes.Yellow);
            rightBorderBlack3.Draw();
            _zoomCanvas.Children.Add(rightBorderBlack3.Thumb);
            rightBorderBlack3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            rightBorderBlack3.Thumb.DragDelta += Thumb_DragDelta;
            rightBorderBlack3.Thumb.MouseMove += Thumb_MouseMove;
            rightBorderBlack3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(rightBorderBlack3);

            // The last E line is solid, with endpoints taken from RightBorderBlack1 and
            // RightBorderBlack2.
            _bezierLineRightBorderBlack.StrokeThickness = 2;
            _bezierLineRightBorderBlack.Stroke = angleThumbColor;
            _bezierLineRightBorderBlack.Point1 = new System.Windows.Point(rightBorderBlack.X, rightBorderBlack.Y);
            _bezierLineRightBorderBlack.Point2 = new System.Windows.Point(rightBorderBlack2.X, rightBorderBlack2.Y);
            _bezierLineRightBorderBlack.BezierPoint1 = new System.Windows.Point(rightBorderBlack.X, rightBorderBlack.Y);
            _bezierLineRightBorderBlack.BezierPoint2 = new System.Windows.Point(rightBorderBlack2.X, rightBorderBlack2.Y);
            Panel.SetZIndex(_bezierLineRightBorderBlack, 11);
            _bezierLineRightBorderBlack.Refresh();
            _zoomCanvas.Children.Add(_bezierLineRightBorderBlack);

            // New brush for the S side, the last of the four side colours.
            angleThumbColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 180, 0));


            // S markers lie along the bottom edge at y = Height: marker 1 at (0, Height), marker 2
            // at (Width, Height), marker 3 at (Width / 2, Height).
            AnchorPoint lowerStart = new(0, _zoomCanvas.Height, AnchorPointType.S, "LowerStart1", 24, angleThumbColor, anchorPointColor);
            lowerStart.Draw();
            AddContentMenu(lowerStart.Thumb);
            _zoomCanvas.Children.Add(lowerStart.Thumb);
            lowerStart.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerStart.Thumb.DragDelta += Thumb_DragDelta;
            lowerStart.Thumb.MouseMove += Thumb_MouseMove;
            lowerStart.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerStart);

            // Bottom-right end of the S Start group. It overlaps RightStart2 at (Width, Height)
            // when it starts.
            AnchorPoint lowerStart2 = new(_zoomCanvas.Width, _zoomCanvas.Height, AnchorPointType.S, "LowerStart2", 24, angleThumbColor, anchorPointColor);
            lowerStart2.Draw();
            AddContentMenu(lowerStart2.Thumb);
            _zoomCanvas.Children.Add(lowerStart2.Thumb);
            lowerStart2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerStart2.Thumb.DragDelta += Thumb_DragDelta;
            lowerStart2.Thumb.MouseMove += Thumb_MouseMove;
            lowerStart2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerStart2);

            // Bottom-edge midpoint of the S Start group. It has no content menu.
            AnchorPoint lowerStart3 = new(_zoomCanvas.Width / 2, _zoomCanvas.Height, AnchorPointType.S, "LowerStart3", 24, angleThumbColor, anchorPointColor);
            lowerStart3.Draw();
            _zoomCanvas.Children.Add(lowerStart3.Thumb);
            lowerStart3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerStart3.Thumb.DragDelta += Thumb_DragDelta;
            lowerStart3.Thumb.MouseMove += Thumb_MouseMove;
            lowerStart3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerStart3);

            // The S Start line runs horizontally along the bottom edge. It is the fourth and last
            // dashed line.
            _bezierLineLowerStart.StrokeThickness = 2;
            _bezierLineLowerStart.Stroke = angleThumbColor;
            _bezierLineLowerStart.StrokeDashArray = new DoubleCollection() { 2 };
            _bezierLineLowerStart.Point1 = new System.Windows.Point(lowerStart.X, lowerStart.Y);
            _bezierLineLowerStart.Point2 = new System.Windows.Point(lowerStart2.X, lowerStart2.Y);
            _bezierLineLowerStart.BezierPoint1 = new System.Windows.Point(lowerStart.X, lowerStart.Y);
            _bezierLineLowerStart.BezierPoint2 = new System.Windows.Point(lowerStart2.X, lowerStart2.Y);
            Panel.SetZIndex(_bezierLineLowerStart, 12);
            _bezierLineLowerStart.Refresh();
            _zoomCanvas.Children.Add(_bezierLineLowerStart);


            // S End markers share the number 25 and use the S colour in both colour arguments.
            AnchorPoint lowerEnd = new(0, _zoomCanvas.Height, AnchorPointType.S, "LowerEnd1", 25, angleThumbColor, angleThumbColor);
            lowerEnd.Draw();
            AddContentMenu(lowerEnd.Thumb);
            _zoomCanvas.Children.Add(lowerEnd.Thumb);
            lowerEnd.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerEnd.Thumb.DragDelta += Thumb_DragDelta;
            lowerEnd.Thumb.MouseMove += Thumb_MouseMove;
            lowerEnd.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerEnd);

            AnchorPoint lowerEnd2 = new(_zoomCanvas.Width, _zoomCanvas.Height, AnchorPointType.S, "LowerEnd2", 25, angleThumbColor, angleThumbColor);
            lowerEnd2.Draw();
            AddContentMenu(lowerEnd2.Thumb);
            _zoomCanvas.Children.Add(lowerEnd2.Thumb);
            lowerEnd2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerEnd2.Thumb.DragDelta += Thumb_DragDelta;
            lowerEnd2.Thumb.MouseMove += Thumb_MouseMove;
            lowerEnd2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerEnd2);

            // Midpoint of the S End group, for example (960, 1080) on a 1920 by 1080 canvas.
            AnchorPoint lowerEnd3 = new(_zoomCanvas.Width / 2, _zoomCanvas.Height, AnchorPointType.S, "LowerEnd3", 25, angleThumbColor, angleThumbColor);
            lowerEnd3.Draw();
            _zoomCanvas.Children.Add(lowerEnd3.Thumb);
            lowerEnd3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerEnd3.Thumb.DragDelta += Thumb_DragDelta;
            lowerEnd3.Thumb.MouseMove += Thumb_MouseMove;
            lowerEnd3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerEnd3);

            // The S End line is solid and sits at z-index 13, just below the final line.
            _bezierLineLowerEnd.StrokeThickness = 2;
            _bezierLineLowerEnd.Stroke = angleThumbColor;
            _bezierLineLowerEnd.Point1 = new System.Windows.Point(lowerEnd.X, lowerEnd.Y);
            _bezierLineLowerEnd.Point2 = new System.Windows.Point(lowerEnd2.X, lowerEnd2.Y);
            _bezierLineLowerEnd.BezierPoint1 = new System.Windows.Point(lowerEnd.X, lowerEnd.Y);
            _bezierLineLowerEnd.BezierPoint2 = new System.Windows.Point(lowerEnd2.X, lowerEnd2.Y);
            Panel.SetZIndex(_bezierLineLowerEnd, 13);
            _bezierLineLowerEnd.Refresh();
            _zoomCanvas.Children.Add(_bezierLineLowerEnd);


            // These markers are created with AnchorPointType.S, like the LowerStart and LowerEnd
            // markers. Code that branches on the type will treat them like the other lower
            // markers.
            AnchorPoint lowerBorderBlack = new(0, _zoomCanvas.Height, AnchorPointType.S, "LowerBorderBlack1", 26, angleThumbColor, System.Windows.Media.Brushes.Yellow);
            // The first marker of the last group. The S BorderBlack markers share the number 26,
            // which is the highest group number used.
            lowerBorderBlack.Draw();
            AddContentMenu(lowerBorderBlack.Thumb);
            _zoomCanvas.Children.Add(lowerBorderBlack.Thumb);
            lowerBorderBlack.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerBorderBlack.Thumb.DragDelta += Thumb_DragDelta;
            lowerBorderBlack.Thumb.MouseMove += Thumb_MouseMove;
            lowerBorderBlack.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerBorderBlack);

            AnchorPoint lowerBorderBlack2 = new(_zoomCanvas.Width, _zoomCanvas.Height, AnchorPointType.S, "LowerBorderBlack2", 26, angleThumbColor, System.Windows.Media.Brushes.Yellow);
            lowerBorderBlack2.Draw();
            AddContentMenu(lowerBorderBlack2.Thumb);
            _zoomCanvas.Children.Add(lowerBorderBlack2.Thumb);
            lowerBorderBlack2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerBorderBlack2.Thumb.DragDelta += Thumb_DragDelta;
            lowerBorderBlack2.Thumb.MouseMove += Thumb_MouseMove;
            lowerBorderBlack2.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerBorderBlack2);

            // The final midpoint marker. After this add, _anchorPointList holds 36 markers: 4
            // sides, 3 groups per side and 3 markers per group.
            AnchorPoint lowerBorderBlack3 = new(_zoomCanvas.Width / 2, _zoomCanvas.Height, AnchorPointType.S, "LowerBorderBlack3", 26, angleThumbColor, System.Windows.Media.Brushes.Yellow);
            lowerBorderBlack3.Draw();
            _zoomCanvas.Children.Add(lowerBorderBlack3.Thumb);
            lowerBorderBlack3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            lowerBorderBlack3.Thumb.DragDelta += Thumb_DragDelta;
            lowerBorderBlack3.Thumb.MouseMove += Thumb_MouseMove;
            lowerBorderBlack3.Thumb.DragCompleted += Thumb_DragCompleted;
            _anchorPointList.Add(lowerBorderBlack3);

            // The last line is solid, yellow-marked by its group's markers, and follows the S
            // bottom edge from (0, Height) to (Width, Height).
            _bezierLineLowerBorderBlack.StrokeThickness = 2;
            _bezierLineLowerBorderBlack.Stroke = angleThumbColor;
            _bezierLineLowerBorderBlack.Point1 = new System.Windows.Point(lowerBorderBlack.X, lowerBorderBlack.Y);
            _bezierLineLowerBorderBlack.Point2 = new System.Windows.Point(lowerBorderBlack2.X, lowerBorderBlack2.Y);
            _bezierLineLowerBorderBlack.BezierPoint1 = new System.Windows.Point(lowerBorderBlack.X, lowerBorderBlack.Y);
            _bezierLineLowerBorderBlack.BezierPoint2 = new System.Windows.Point(lowerBorderBlack2.X, lowerBorderBlack2.Y);
            Panel.SetZIndex(_bezierLineLowerBorderBlack, 14);
            _bezierLineLowerBorderBlack.Refresh();
            // This add completes the set: twelve curves on the canvas, with this one at z-index 14
            // drawn above every other line.
            _zoomCanvas.Children.Add(_bezierLineLowerBorderBlack);
        }

    }
}
