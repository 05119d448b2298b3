/*
 * Builds the edge-blending marker overlay on the zoom canvas. For each of the four edges, it
 * creates two groups of three draggable anchor points, plus one Bezier line per group that joins
 * the group's two end anchors. Start groups sit on the canvas border and draw dashed lines. End
 * groups sit 10% of the canvas size inward and draw solid lines. Every anchor is added to
 * _zoomCanvas, wired to the same four shared thumb handlers and appended to _anchorPointList, so
 * one run adds 24 anchors and 8 lines. Positions are taken from _zoomCanvas.Width and Height at
 * the moment of the call.
 */
using Newtonsoft.Json;
using LorviZa.Controls;
using System.Net.Http;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.FMP;

/// <summary>
/// FmpEdgeBlendingPanel.xaml の相互作用ロジック
/// </summary>
public partial class FmpEdgeBlendingPanel : UiPage
{
    /// <summary>
    /// EBマーカー用アンカーポイント初期化
    /// </summary>
    private void InitEbMarker()
    {
        // ブラシ
        SolidColorBrush lineColor = Brushes.White;
        // Colour for the left-edge (W) groups. It replaces the white brush set just above before
        // any anchor uses it, so left-edge markers never get the initial white brush. Each later
        // edge reassigns lineColor the same way before building its own anchors.
        lineColor = new SolidColorBrush(Color.FromRgb(180, 255, 0));

        // 左上基準（基準開始エッジ線）
        var sp = new AnchorPoint(0, 0, AnchorPointType.W, "LeftStart1", 11, lineColor, Brushes.White);
        // Draw is called before sp.Thumb is used. Every anchor below follows the same order: Draw,
        // then menu, then canvas, then handlers, then list.
        sp.Draw();
        AddContentMenu(sp.Thumb);
        // Positions come from _zoomCanvas.Width and Height, not ActualWidth or ActualHeight. In
        // WPF those default to NaN, so they must be set explicitly before this method runs.
        // Otherwise every anchor and line gets NaN coordinates.
        this._zoomCanvas.Children.Add(sp.Thumb);
        // Every thumb shares these same four handlers. The handlers therefore have to work out
        // from the event sender which anchor is being pressed, dragged or released.
        sp.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        sp.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        sp.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        sp.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        // The list order is the creation order. For each edge in the order W, N, E, S, it holds
        // Start1, Start2, Start3, then End1, End2, End3, giving 24 entries.
        this._anchorPointList.Add(sp);
        // The second end of the left Start line is the bottom-left corner (0, Height).
        var ep = new AnchorPoint(0, this._zoomCanvas.Height, AnchorPointType.W, "LeftStart2", 14, lineColor, Brushes.White);
        ep.Draw();
        AddContentMenu(ep.Thumb);
        this._zoomCanvas.Children.Add(ep.Thumb);
        ep.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        ep.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        ep.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        ep.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(ep);
        // The middle anchor sits halfway down the left border; for a 1080-high canvas that is y =
        // 540. Unlike the two end anchors, it does not get AddContentMenu. It is also not passed
        // to the Bezier line here, which is built only from sp and ep.
        var spc = new AnchorPoint(0, this._zoomCanvas.Height / 2, AnchorPointType.W, "LeftStart3", 11, lineColor, Brushes.White);
        spc.Draw();
        this._zoomCanvas.Children.Add(spc.Thumb);
        spc.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        spc.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        spc.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        spc.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(spc);
        // The left Start line joins sp and ep. It is a shared field, so calling this method a
        // second time would add the same element to _zoomCanvas.Children again, which WPF rejects
        // with an exception. The method must therefore run only once per panel.
        this._bezierLineLeftStart.StrokeThickness = 2;
        this._bezierLineLeftStart.Stroke = lineColor;
        // A WPF dash array is measured in multiples of StrokeThickness. With a thickness of 2, {2}
        // gives 4-unit dashes separated by 4-unit gaps. Only the four Start lines get this; the
        // End lines stay solid.
        this._bezierLineLeftStart.StrokeDashArray = new DoubleCollection { 2 };
        // Copies the anchor coordinates as they are at this moment. Later anchor moves do not
        // reach the line unless other code updates these points.
        this._bezierLineLeftStart.Point1 = new Point(sp.X, sp.Y);
        this._bezierLineLeftStart.Point2 = new Point(ep.X, ep.Y);
        // Both control points start equal to their endpoints, so the curve first renders as a
        // straight segment from sp to ep.
        this._bezierLineLeftStart.BezierPoint1 = new Point(sp.X, sp.Y);
        this._bezierLineLeftStart.BezierPoint2 = new Point(ep.X, ep.Y);
        // The eight lines take z-indexes 3 to 10 in creation order. Where lines cross, the later
        // edge's line draws on top, so the bottom line (10) covers all the others.
        Canvas.SetZIndex(this._bezierLineLeftStart, 3);
        // Refresh is called after all four points are assigned, so the geometry is rebuilt from
        // the final values before the line is shown.
        this._bezierLineLeftStart.Refresh();
        this._zoomCanvas.Children.Add(this._bezierLineLeftStart);

        // Left End anchors sit at 10% of the canvas width. On a 1920-wide canvas this is x = 192,
        // running from the top (y = 0) to the bottom (y = Height).
        var sp2 = new AnchorPoint(this._zoomCanvas.Width * 0.10, 0, AnchorPointType.W, "LeftEnd1", 15, lineColor, lineColor);
        sp2.Draw();
        AddContentMenu(sp2.Thumb);
        this._zoomCanvas.Children.Add(sp2.Thumb);
        sp2.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        sp2.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        sp2.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        sp2.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(sp2);
        var ep2 = new AnchorPoint(this._zoomCanvas.Width * 0.10, this._zoomCanvas.Height, AnchorPointType.W, "LeftEnd2", 18, lineColor, lineColor);
        ep2.Draw();
        AddContentMenu(ep2.Thumb);
        this._zoomCanvas.Children.Add(ep2.Thumb);
        ep2.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        ep2.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        ep2.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        ep2.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(ep2);
        // The middle End anchor is at (Width*0.10, Height/2), for example (192, 540) on a
        // 1920×1080 canvas. Like the Start middle anchor, it gets no context menu.
        var sp2c = new AnchorPoint(this._zoomCanvas.Width * 0.10, this._zoomCanvas.Height / 2, AnchorPointType.W, "LeftEnd3", 15, lineColor, lineColor);
        sp2c.Draw();
        this._zoomCanvas.Children.Add(sp2c.Thumb);
        sp2c.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        sp2c.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        sp2c.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        sp2c.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(sp2c);
        // The left End line joins sp2 and ep2. It has no StrokeDashArray, so it draws solid.
        this._bezierLineLeftEnd.StrokeThickness = 2;
        this._bezierLineLeftEnd.Stroke = lineColor;
        this._bezierLineLeftEnd.Point1 = new Point(sp2.X, sp2.Y);
        this._bezierLineLeftEnd.Point2 = new Point(ep2.X, ep2.Y);
        this._bezierLineLeftEnd.BezierPoint1 = new Point(sp2.X, sp2.Y);
        this._bezierLineLeftEnd.BezierPoint2 = new Point(ep2.X, ep2.Y);
        Canvas.SetZIndex(this._bezierLineLeftEnd, 4);
        this._bezierLineLeftEnd.Refresh();
        this._zoomCanvas.Children.Add(this._bezierLineLeftEnd);
        // Switches to the colour for the upper-edge (N) groups. From here to the next
        // reassignment, every anchor and line uses this brush.
        lineColor = new SolidColorBrush(Color.FromRgb(0, 255, 255));
        // 左上基準（基準開始エッジ線）
        var spu = new AnchorPoint(0, 0, AnchorPointType.N, "UpperStart1", 12, lineColor, Brushes.White);
        spu.Draw();
        AddContentMenu(spu.Thumb);
        this._zoomCanvas.Children.Add(spu.Thumb);
        spu.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        spu.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        spu.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        spu.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(spu);
        var epu = new AnchorPoint(this._zoomCanvas.Width, 0, AnchorPointType.N, "UpperStart2", 12, lineColor, Brushes.White);
        epu.Draw();
        AddContentMenu(epu.Thumb);
        this._zoomCanvas.Children.Add(epu.Thumb);
        epu.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        epu.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        epu.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        epu.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(epu);
        // The upper Start middle anchor sits at x = Width/2, for example 960 on a 1920-wide
        // canvas, with y = 0.
        var spuc = new AnchorPoint(this._zoomCanvas.Width / 2, 0, AnchorPointType.N, "UpperStart3", 12, lineColor, Brushes.White);
        spuc.Draw();
        this._zoomCanvas.Children.Add(spuc.Thumb);
        spuc.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        spuc.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        spuc.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        spuc.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(spuc);
        this._bezierLineUpperStart.StrokeThickness = 2;
        this._bezierLineUpperStart.Stroke = lineColor;
        // Same dashed pattern as the left Start line: 4-unit dashes with 4-unit gaps at thickness
        // 2.
        this._bezierLineUpperStart.StrokeDashArray = new DoubleCollection { 2 };
        this._bezierLineUpperStart.Point1 = new Point(spu.X, spu.Y);
        this._bezierLineUpperStart.Point2 = new Point(epu.X, epu.Y);
        this._bezierLineUpperStart.BezierPoint1 = new Point(spu.X, spu.Y);
        this._bezierLineUpperStart.BezierPoint2 = new Point(epu.X, epu.Y);
        // Z-index 5 puts the upper Start line above both left lines (3 and 4).
        Canvas.SetZIndex(this._bezierLineUpperStart, 5);
        this._bezierLineUpperStart.Refresh();
        this._zoomCanvas.Children.Add(this._bezierLineUpperStart);

        // Upper End anchors sit 10% of the height below the top. On a 1080-high canvas this is y =
        // 108, spanning x from 0 to Width.
        var spu2 = new AnchorPoint(0, this._zoomCanvas.Height * 0.10, AnchorPointType.N, "UpperEnd1", 16, lineColor, lineColor);
        spu2.Draw();
        AddContentMenu(spu2.Thumb);
        this._zoomCanvas.Children.Add(spu2.Thumb);
        spu2.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        spu2.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        spu2.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        spu2.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(spu2);
        var epu2 = new AnchorPoint(this._zoomCanvas.Width, this._zoomCanvas.Height * 0.10, AnchorPointType.N, "UpperEnd2", 16, lineColor, lineColor);
        epu2.Draw();
        AddContentMenu(epu2.Thumb);
        this._zoomCanvas.Children.Add(epu2.Thumb);
        epu2.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        epu2.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        epu2.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        epu2.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(epu2);
        // The upper End middle anchor is at (Width/2, Height*0.10), for example (960, 108).
        var spu2c = new AnchorPoint(this._zoomCanvas.Width / 2, this._zoomCanvas.Height * 0.10, AnchorPointType.N, "UpperEnd3", 16, lineColor, lineColor);
        spu2c.Draw();
        this._zoomCanvas.Children.Add(spu2c.Thumb);
        spu2c.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        spu2c.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        spu2c.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        spu2c.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(spu2c);
        // The upper End line is solid and joins spu2 and epu2 across the full width.
        this._bezierLineUpperEnd.StrokeThickness = 2;
        this._bezierLineUpperEnd.Stroke = lineColor;
        this._bezierLineUpperEnd.Point1 = new Point(spu2.X, spu2.Y);
        this._bezierLineUpperEnd.Point2 = new Point(epu2.X, epu2.Y);
        this._bezierLineUpperEnd.BezierPoint1 = new Point(spu2.X, spu2.Y);
        this._bezierLineUpperEnd.BezierPoint2 = new Point(epu2.X, epu2.Y);
        Canvas.SetZIndex(this._bezierLineUpperEnd, 6);
        this._bezierLineUpperEnd.Refresh();
        this._zoomCanvas.Children.Add(this._bezierLineUpperEnd);
        // Switches to the colour for the right-edge (E) groups.
        lineColor = new SolidColorBrush(Color.FromRgb(255, 128, 128));
        // Right Start anchors run down the right border from (Width,0) to (Width,Height). The
        // first one coincides with UpperStart2, and the second with LowerStart2, which is created
        // later.
        var spr = new AnchorPoint(this._zoomCanvas.Width, 0, AnchorPointType.E, "RightStart1", 13, lineColor, Brushes.White);
        spr.Draw();
        AddContentMenu(spr.Thumb);
        this._zoomCanvas.Children.Add(spr.Thumb);
        spr.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        spr.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        spr.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        spr.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(spr);
        var epr = new AnchorPoint(this._zoomCanvas.Width, this._zoomCanvas.Height, AnchorPointType.E, "RightStart2", 13, lineColor, Brushes.White);
        epr.Draw();
        AddContentMenu(epr.Thumb);
        this._zoomCanvas.Children.Add(epr.Thumb);
        epr.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        epr.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        epr.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        epr.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(epr);
        // The right Start middle anchor is at (Width, Height/2), for example (1920, 540).
        var sprc = new AnchorPoint(this._zoomCanvas.Width, this._zoomCanvas.Height / 2, AnchorPointType.E, "RightStart3", 13, lineColor, Brushes.White);
        sprc.Draw();
        this._zoomCanvas.Children.Add(sprc.Thumb);
        sprc.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        sprc.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        sprc.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        sprc.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(sprc);
        this._bezierLineRightStart.StrokeThickness = 2;
        this._bezierLineRightStart.Stroke = lineColor;
        // Dashed like the other Start lines, so only the End lines on each edge draw solid.
        this._bezierLineRightStart.StrokeDashArray = new DoubleCollection { 2 };
        this._bezierLineRightStart.Point1 = new Point(spr.X, spr.Y);
        this._bezierLineRightStart.Point2 = new Point(epr.X, epr.Y);
        this._bezierLineRightStart.BezierPoint1 = new Point(spr.X, spr.Y);
        this._bezierLineRightStart.BezierPoint2 = new Point(epr.X, epr.Y);
        Canvas.SetZIndex(this._bezierLineRightStart, 7);
        this._bezierLineRightStart.Refresh();
        this._zoomCanvas.Children.Add(this._bezierLineRightStart);

        // Right End anchors sit at 90% of the width, mirroring the left End's 10%. On a 1920-wide
        // canvas this is x = 1728, which is 192 from the right border.
        var spr2 = new AnchorPoint(this._zoomCanvas.Width * 0.90, 0, AnchorPointType.E, "RightEnd1", 17, lineColor, lineColor);
        spr2.Draw();
        AddContentMenu(spr2.Thumb);
        this._zoomCanvas.Children.Add(spr2.Thumb);
        spr2.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        spr2.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        spr2.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        spr2.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(spr2);
        var epr2 = new AnchorPoint(this._zoomCanvas.Width * 0.90, this._zoomCanvas.Height, AnchorPointType.E, "RightEnd2", 17, lineColor, lineColor);
        epr2.Draw();
        AddContentMenu(epr2.Thumb);
        this._zoomCanvas.Children.Add(epr2.Thumb);
        epr2.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        epr2.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        epr2.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        epr2.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(epr2);
        // The right End middle anchor is at (Width*0.90, Height/2), for example (1728, 540), and
        // gets no context menu.
        var spr2c = new AnchorPoint(this._zoomCanvas.Width * 0.90, this._zoomCanvas.Height / 2, AnchorPointType.E, "RightEnd3", 17, lineColor, lineColor);
        spr2c.Draw();
        this._zoomCanvas.Children.Add(spr2c.Thumb);
        spr2c.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        spr2c.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        spr2c.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        spr2c.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(spr2c);
        this._bezierLineRightEnd.StrokeThickness = 2;
        this._bezierLineRightEnd.Stroke = lineColor;
        this._bezierLineRightEnd.Point1 = new Point(spr2.X, spr2.Y);
        this._bezierLineRightEnd.Point2 = new Point(epr2.X, epr2.Y);
        this._bezierLineRightEnd.BezierPoint1 = new Point(spr2.X, spr2.Y);
        this._bezierLineRightEnd.BezierPoint2 = new Point(epr2.X, epr2.Y);
        // Z-index 8 places the right End line above the right Start line (7) and all lines created
        // before it.
        Canvas.SetZIndex(this._bezierLineRightEnd, 8);
        this._bezierLineRightEnd.Refresh();
        this._zoomCanvas.Children.Add(this._bezierLineRightEnd);
        // Switches to the colour for the lower-edge (S) groups, the last of the four edges.
        lineColor = new SolidColorBrush(Color.FromRgb(255, 180, 0));
        // Lower Start anchors run along the bottom border from (0,Height) to (Width,Height). The
        // first one coincides with LeftStart2, and the second with RightStart2.
        var spl = new AnchorPoint(0, this._zoomCanvas.Height, AnchorPointType.S, "LowerStart1", 11, lineColor, Brushes.White);
        spl.Draw();
        AddContentMenu(spl.Thumb);
        this._zoomCanvas.Children.Add(spl.Thumb);
        spl.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        spl.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        spl.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        spl.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(spl);
        var epl = new AnchorPoint(this._zoomCanvas.Width, this._zoomCanvas.Height, AnchorPointType.S, "LowerStart2", 14, lineColor, Brushes.White);
        epl.Draw();
        AddContentMenu(epl.Thumb);
        this._zoomCanvas.Children.Add(epl.Thumb);
        epl.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        epl.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        epl.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        epl.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(epl);
        // The lower Start middle anchor is at (Width/2, Height), for example (960, 1080).
        var splc = new AnchorPoint(this._zoomCanvas.Width / 2, this._zoomCanvas.Height, AnchorPointType.S, "LowerStart3", 14, lineColor, Brushes.White);
        splc.Draw();
        this._zoomCanvas.Children.Add(splc.Thumb);
        splc.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        splc.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        splc.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        splc.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(splc);
        this._bezierLineLowerStart.StrokeThickness = 2;
        this._bezierLineLowerStart.Stroke = lineColor;
        // The last dashed line. At this point all four Start lines trace the canvas border.
        this._bezierLineLowerStart.StrokeDashArray = new DoubleCollection { 2 };
        this._bezierLineLowerStart.Point1 = new Point(spl.X, spl.Y);
        this._bezierLineLowerStart.Point2 = new Point(epl.X, epl.Y);
        this._bezierLineLowerStart.BezierPoint1 = new Point(spl.X, spl.Y);
        this._bezierLineLowerStart.BezierPoint2 = new Point(epl.X, epl.Y);
        Canvas.SetZIndex(this._bezierLineLowerStart, 9);
        this._bezierLineLowerStart.Refresh();
        this._zoomCanvas.Children.Add(this._bezierLineLowerStart);

        //// 左下基準（基準終了エッジ線）
        var spl2 = new AnchorPoint(0, this._zoomCanvas.Height * 0.90, AnchorPointType.S, "LowerEnd1", 15, lineColor, lineColor);
        spl2.Draw();
        AddContentMenu(spl2.Thumb);
        this._zoomCanvas.Children.Add(spl2.Thumb);
        spl2.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        spl2.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        spl2.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        spl2.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(spl2);
        var epl2 = new AnchorPoint(this._zoomCanvas.Width, this._zoomCanvas.Height * 0.90, AnchorPointType.S, "LowerEnd2", 18, lineColor, lineColor);
        epl2.Draw();
        AddContentMenu(epl2.Thumb);
        this._zoomCanvas.Children.Add(epl2.Thumb);
        epl2.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        epl2.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        epl2.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        epl2.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(epl2);
        // The lower End middle anchor is at (Width/2, Height*0.90), for example (960, 972). It is
        // the 24th and final anchor added to _anchorPointList.
        var spl2c = new AnchorPoint(this._zoomCanvas.Width / 2, this._zoomCanvas.Height * 0.90, AnchorPointType.S, "LowerEnd3", 18, lineColor, lineColor);
        spl2c.Draw();
        this._zoomCanvas.Children.Add(spl2c.Thumb);
        spl2c.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Thumb_MouseLeftButtonDown);
        spl2c.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
        spl2c.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        spl2c.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
        this._anchorPointList.Add(spl2c);
        // The lower End line is solid and joins spl2 and epl2 across the full width.
        this._bezierLineLowerEnd.StrokeThickness = 2;
        this._bezierLineLowerEnd.Stroke = lineColor;
        this._bezierLineLowerEnd.Point1 = new Point(spl2.X, spl2.Y);
        this._bezierLineLowerEnd.Point2 = new Point(epl2.X, epl2.Y);
        this._bezierLineLowerEnd.BezierPoint1 = new Point(spl2.X, spl2.Y);
        this._bezierLineLowerEnd.BezierPoint2 = new Point(epl2.X, epl2.Y);
        // Z-index 10 is the highest among the eight lines, so this line draws over any other line
        // it crosses.
        Canvas.SetZIndex(this._bezierLineLowerEnd, 10);
        this._bezierLineLowerEnd.Refresh();
        // After this, _zoomCanvas holds 24 anchor thumbs and 8 Bezier lines, and _anchorPointList
        // holds the 24 anchors in the order described above.
        this._zoomCanvas.Children.Add(this._bezierLineLowerEnd);
    }
}
