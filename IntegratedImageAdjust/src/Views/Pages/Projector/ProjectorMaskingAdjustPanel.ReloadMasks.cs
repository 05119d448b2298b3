/*
 * Rebuilds the projector mask overlay on m_Canvas from the saved adjustment data in
 * _maskAdjustData. ReloadLineMask builds the four-sided line mask: twelve draggable anchors (two
 * ends and a midpoint per side), a shaded polygon between each line and the canvas edge, the four
 * border lines, and a transparent centre polygon whose corners are where neighbouring lines cross.
 * It then wires the drag handlers, adds everything to the canvas, and applies the saved enabled
 * and inverted state. ReloadOtherMasks walks the saved mask list and recreates each entry by kind:
 * default image, polygon, ellipse or image file. Both methods log and return when the data is
 * null, and both only append to m_anchorPoints and the canvas without removing earlier entries.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.VisualBasic;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Projector;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Wpf.Ui.Controls;
using System;
using Canvas = System.Windows.Controls.Canvas;
using Point = System.Windows.Point;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Creates the line-mask anchors, shapes and handlers from _maskAdjustData and places them
        /// on m_Canvas; m_Canvas.Width and Height must already be set, because every pinned
        /// coordinate is derived from them.
        /// </summary>
        private void ReloadLineMask()
        {
            // With no data nothing is drawn; the guard logs and returns instead of letting a null
            // reference surface later.
            if (_maskAdjustData == null)
            {
                try
                {
                    // The exception is thrown and caught at once so that LogUtils.Error receives a
                    // thrown exception, with its stack trace and formatted location; the caller
                    // never sees it.
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_maskAdjustData is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return;
            }
            // Left side: both ends are pinned to the top row (y 0) and bottom row (y Height-1),
            // and only the X of the saved points is used. Example: X values 40 and 60 with Height
            // 1080 give anchors (40,0), (60,1079) and midpoint (50,540).
            AnchorPoint anchorPoint1 = new AnchorPoint(_maskAdjustData.LineLeftPoint1.X, 0, AnchorPointType.W, "LeftLine1", ZINDEX_THUMB);
            AnchorPoint anchorPoint2 = new AnchorPoint(_maskAdjustData.LineLeftPoint2.X, m_Canvas.Height - 1, AnchorPointType.W, "LeftLine2", ZINDEX_THUMB);
            AnchorPoint anchorPoint3 = new AnchorPoint((_maskAdjustData.LineLeftPoint1.X + _maskAdjustData.LineLeftPoint2.X) / 2, m_Canvas.Height / 2, AnchorPointType.W, "LeftLineMid", ZINDEX_THUMB);

            // Upper side mirrors the left one on the other axis: ends pinned to x 0 and Width-1,
            // only the saved Y values are read, and the midpoint sits at Width/2 with the average
            // Y.
            AnchorPoint anchorPoint4 = new AnchorPoint(0, _maskAdjustData.LineUpperPoint1.Y, AnchorPointType.N, "UpLine1", ZINDEX_THUMB);
            AnchorPoint anchorPoint5 = new AnchorPoint(m_Canvas.Width - 1, _maskAdjustData.LineUpperPoint2.Y, AnchorPointType.N, "UpLine2", ZINDEX_THUMB);
            AnchorPoint anchorPoint6 = new AnchorPoint(m_Canvas.Width / 2, (_maskAdjustData.LineUpperPoint1.Y + _maskAdjustData.LineUpperPoint2.Y) / 2, AnchorPointType.N, "UpLineMid", ZINDEX_THUMB);

            // Right side, built the same way as the left: saved X values, ends on the top and
            // bottom rows, midpoint at the average X and Height/2.
            AnchorPoint anchorPoint7 = new AnchorPoint(_maskAdjustData.LineRightPoint1.X, 0, AnchorPointType.E, "RightLine1", ZINDEX_THUMB);
            AnchorPoint anchorPoint8 = new AnchorPoint(_maskAdjustData.LineRightPoint2.X, m_Canvas.Height - 1, AnchorPointType.E, "RightLine2", ZINDEX_THUMB);
            AnchorPoint anchorPoint9 = new AnchorPoint((_maskAdjustData.LineRightPoint1.X + _maskAdjustData.LineRightPoint2.X) / 2, m_Canvas.Height / 2, AnchorPointType.E, "RightLineMid", ZINDEX_THUMB);

            // Lower side, built the same way as the upper: saved Y values, ends on the first and
            // last columns, midpoint at Width/2.
            AnchorPoint anchorPoint10 = new AnchorPoint(0, _maskAdjustData.LineLowerPoint1.Y, AnchorPointType.S, "DownLine1", ZINDEX_THUMB);
            AnchorPoint anchorPoint12 = new AnchorPoint(m_Canvas.Width - 1, _maskAdjustData.LineLowerPoint2.Y, AnchorPointType.S, "DownLine2", ZINDEX_THUMB);
            AnchorPoint anchorPoint13 = new AnchorPoint(m_Canvas.Width / 2, (_maskAdjustData.LineLowerPoint1.Y + _maskAdjustData.LineLowerPoint2.Y) / 2, AnchorPointType.S, "DownLineMid", ZINDEX_THUMB);

            // The list receives the points in the order left, upper, right, lower, each side as
            // first end, second end, midpoint.
            m_anchorPoints.Add(anchorPoint1);
            m_anchorPoints.Add(anchorPoint2);
            m_anchorPoints.Add(anchorPoint3);
            m_anchorPoints.Add(anchorPoint4);
            m_anchorPoints.Add(anchorPoint5);
            m_anchorPoints.Add(anchorPoint6);
            m_anchorPoints.Add(anchorPoint7);
            m_anchorPoints.Add(anchorPoint8);
            m_anchorPoints.Add(anchorPoint9);
            m_anchorPoints.Add(anchorPoint10);
            m_anchorPoints.Add(anchorPoint12);
            m_anchorPoints.Add(anchorPoint13);

            anchorPoint1.Draw();
            anchorPoint2.Draw();
            anchorPoint3.Draw();
            anchorPoint4.Draw();
            anchorPoint5.Draw();
            anchorPoint6.Draw();
            anchorPoint7.Draw();
            anchorPoint8.Draw();
            anchorPoint9.Draw();
            anchorPoint10.Draw();
            anchorPoint12.Draw();
            anchorPoint13.Draw();

            // StrokeThickness 0 means only the fill of each edge polygon shows; the visible
            // borders come from the separate Line elements created below.
            m_LineLeftPolygon = new Polygon { Stroke = m_BorderColorBrush, Fill = m_FillColorBrush, StrokeThickness = 0 };
            m_LineUpPolygon = new Polygon { Stroke = m_BorderColorBrush, Fill = m_FillColorBrush, StrokeThickness = 0 };
            m_LineRightPolygon = new Polygon { Stroke = m_BorderColorBrush, Fill = m_FillColorBrush, StrokeThickness = 0 };
            m_LineDownPolygon = new Polygon { Stroke = m_BorderColorBrush, Fill = m_FillColorBrush, StrokeThickness = 0 };
            // Each edge polygon spans from the two canvas corners on its side to that side's two
            // end anchors. Example: left anchors (40,0) and (60,1079) on a 1080-high canvas give
            // (0,0), (40,0), (60,1079), (0,1080), so the corners use Height and Width while the
            // anchors use Height-1 and Width-1.
            m_LineLeftPolygon.Points = new PointCollection() { new Point(0, 0), new Point(anchorPoint1.X, anchorPoint1.Y), new Point(anchorPoint2.X, anchorPoint2.Y), new Point(0, m_Canvas.Height) };
            m_LineRightPolygon.Points = new PointCollection() { new Point(m_Canvas.Width, 0), new Point(anchorPoint7.X, anchorPoint7.Y), new Point(anchorPoint8.X, anchorPoint8.Y), new Point(m_Canvas.Width, m_Canvas.Height) };
            m_LineUpPolygon.Points = new PointCollection() { new Point(0, 0), new Point(anchorPoint4.X, anchorPoint4.Y), new Point(anchorPoint5.X, anchorPoint5.Y), new Point(m_Canvas.Width, 0) };
            m_LineDownPolygon.Points = new PointCollection() { new Point(0, m_Canvas.Height), new Point(anchorPoint10.X, anchorPoint10.Y), new Point(anchorPoint12.X, anchorPoint12.Y), new Point(m_Canvas.Width, m_Canvas.Height) };

            //Anchor Point event Add:

            anchorPoint1.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            // All twelve thumbs share the same four handlers, so any behaviour that differs
            // between anchors has to be decided inside those handlers from the event sender.
            anchorPoint1.Thumb.DragDelta += LineMaskThumb_DragDelta;
            anchorPoint1.Thumb.MouseMove += LineMaskThumb_MouseMove;
            anchorPoint1.Thumb.DragCompleted += Thumb_DragCompleted;

            anchorPoint2.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            anchorPoint2.Thumb.DragDelta += LineMaskThumb_DragDelta;
            anchorPoint2.Thumb.MouseMove += LineMaskThumb_MouseMove;
            anchorPoint2.Thumb.DragCompleted += Thumb_DragCompleted;

            anchorPoint3.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            anchorPoint3.Thumb.DragDelta += LineMaskThumb_DragDelta;
            anchorPoint3.Thumb.MouseMove += LineMaskThumb_MouseMove;
            anchorPoint3.Thumb.DragCompleted += Thumb_DragCompleted;

            anchorPoint4.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            anchorPoint4.Thumb.DragDelta += LineMaskThumb_DragDelta;
            anchorPoint4.Thumb.MouseMove += LineMaskThumb_MouseMove;
            anchorPoint4.Thumb.DragCompleted += Thumb_DragCompleted;

            anchorPoint5.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            anchorPoint5.Thumb.DragDelta += LineMaskThumb_DragDelta;
            anchorPoint5.Thumb.MouseMove += LineMaskThumb_MouseMove;
            anchorPoint5.Thumb.DragCompleted += Thumb_DragCompleted;

            anchorPoint6.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            anchorPoint6.Thumb.DragDelta += LineMaskThumb_DragDelta;
            anchorPoint6.Thumb.MouseMove += LineMaskThumb_MouseMove;
            anchorPoint6.Thumb.DragCompleted += Thumb_DragCompleted;

            anchorPoint7.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            anchorPoint7.Thumb.DragDelta += LineMaskThumb_DragDelta;
            anchorPoint7.Thumb.MouseMove += LineMaskThumb_MouseMove;
            anchorPoint7.Thumb.DragCompleted += Thumb_DragCompleted;

            anchorPoint8.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            anchorPoint8.Thumb.DragDelta += LineMaskThumb_DragDelta;
            anchorPoint8.Thumb.MouseMove += LineMaskThumb_MouseMove;
            anchorPoint8.Thumb.DragCompleted += Thumb_DragCompleted;

            anchorPoint9.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            anchorPoint9.Thumb.DragDelta += LineMaskThumb_DragDelta;
            anchorPoint9.Thumb.MouseMove += LineMaskThumb_MouseMove;
            anchorPoint9.Thumb.DragCompleted += Thumb_DragCompleted;

            anchorPoint10.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            anchorPoint10.Thumb.DragDelta += LineMaskThumb_DragDelta;
            anchorPoint10.Thumb.MouseMove += LineMaskThumb_MouseMove;
            anchorPoint10.Thumb.DragCompleted += Thumb_DragCompleted;

            anchorPoint12.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            anchorPoint12.Thumb.DragDelta += LineMaskThumb_DragDelta;
            anchorPoint12.Thumb.MouseMove += LineMaskThumb_MouseMove;
            anchorPoint12.Thumb.DragCompleted += Thumb_DragCompleted;

            anchorPoint13.Thumb.PreviewMouseLeftButtonDown += LineMaskThumb_MouseLeftButtonDown;
            anchorPoint13.Thumb.DragDelta += LineMaskThumb_DragDelta;
            anchorPoint13.Thumb.MouseMove += LineMaskThumb_MouseMove;
            anchorPoint13.Thumb.DragCompleted += Thumb_DragCompleted;

            // Initialize the Line components
            m_LineLeft = new Line { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            // Each border thickness is m_borderThickness divided by the view model's Scale, e.g. 2
            // at Scale 0.5 gives 4 canvas units, so the stroke keeps its set thickness after the
            // canvas is scaled by that factor.
            m_LineUp = new Line { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineDown = new Line { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };
            m_LineRight = new Line { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush };

            // Set the coordinates of the Line components
            m_LineLeft.X1 = anchorPoint1.X;
            // Each border line joins the two end anchors of its side; the midpoint anchors play no
            // part in the line geometry.
            m_LineLeft.Y1 = anchorPoint1.Y;
            m_LineLeft.X2 = anchorPoint2.X;
            m_LineLeft.Y2 = anchorPoint2.Y;

            m_LineUp.X1 = anchorPoint4.X;
            m_LineUp.Y1 = anchorPoint4.Y;
            m_LineUp.X2 = anchorPoint5.X;
            m_LineUp.Y2 = anchorPoint5.Y;

            m_LineDown.X1 = anchorPoint10.X;
            m_LineDown.Y1 = anchorPoint10.Y;
            m_LineDown.X2 = anchorPoint12.X;
            m_LineDown.Y2 = anchorPoint12.Y;

            m_LineRight.X1 = anchorPoint7.X;
            m_LineRight.Y1 = anchorPoint7.Y;
            m_LineRight.X2 = anchorPoint8.X;
            m_LineRight.Y2 = anchorPoint8.Y;

            m_centerPolygon = new Polygon { Stroke = m_BorderColorBrush, Fill = Brushes.Transparent, StrokeThickness = 0 };
            // Corners run top-left, top-right, bottom-right, bottom-left as left∩upper,
            // upper∩right, right∩lower, lower∩left. When GetIntersection yields no point,
            // GetValueOrDefault turns it into (0,0), so that corner falls on the canvas origin.
            m_centerPolygonPoint1 = GetIntersection(m_LineLeft, m_LineUp).GetValueOrDefault();

            m_centerPolygonPoint2 = GetIntersection(m_LineUp, m_LineRight).GetValueOrDefault();

            m_centerPolygonPoint3 = GetIntersection(m_LineRight, m_LineDown).GetValueOrDefault();

            m_centerPolygonPoint4 = GetIntersection(m_LineDown, m_LineLeft).GetValueOrDefault();

            m_centerPolygon.Points = new PointCollection() { m_centerPolygonPoint1, m_centerPolygonPoint2, m_centerPolygonPoint3, m_centerPolygonPoint4 };

            // The shaded and centre polygons share ZINDEX_LINE_POLYGON and the border lines sit at
            // 998; the thumbs carry ZINDEX_THUMB from their constructor.
            Panel.SetZIndex(m_centerPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineLeftPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineRightPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineUpPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineDownPolygon, ZINDEX_LINE_POLYGON);
            Panel.SetZIndex(m_LineLeft, 998);
            Panel.SetZIndex(m_LineRight, 998);
            Panel.SetZIndex(m_LineUp, 998);
            Panel.SetZIndex(m_LineDown, 998);

            //m_centerPolygon So that you can draw from the middle line instead of being covered
            m_centerPolygon.IsHitTestVisible = false;
            // The edge polygons and border lines are also excluded from hit testing, so mouse
            // presses pass through them to the thumbs or to whatever lies beneath on the canvas.
            m_LineLeftPolygon.IsHitTestVisible = false;
            m_LineRightPolygon.IsHitTestVisible = false;
            m_LineUpPolygon.IsHitTestVisible = false;
            m_LineDownPolygon.IsHitTestVisible = false;
            m_LineLeft.IsHitTestVisible = false;
            m_LineRight.IsHitTestVisible = false;
            m_LineUp.IsHitTestVisible = false;
            m_LineDown.IsHitTestVisible = false;

            //Shadow Add:
            m_Canvas.Children.Add(m_centerPolygon);
            // With equal ZIndex values WPF draws children in the order they were added, so among
            // the polygons the edge shading is drawn over the centre polygon, and the lines in
            // turn over one another in this order.
            m_Canvas.Children.Add(m_LineLeftPolygon);
            m_Canvas.Children.Add(m_LineUpPolygon);
            m_Canvas.Children.Add(m_LineDownPolygon);
            m_Canvas.Children.Add(m_LineRightPolygon);
            m_Canvas.Children.Add(m_LineLeft);
            m_Canvas.Children.Add(m_LineRight);
            m_Canvas.Children.Add(m_LineUp);
            m_Canvas.Children.Add(m_LineDown);
            // The thumbs are added last, after their Draw calls and event wiring, so each anchor
            // is ready to respond as soon as it appears on the canvas.
            m_Canvas.Children.Add(anchorPoint1.Thumb);
            m_Canvas.Children.Add(anchorPoint2.Thumb);
            m_Canvas.Children.Add(anchorPoint3.Thumb);
            m_Canvas.Children.Add(anchorPoint4.Thumb);
            m_Canvas.Children.Add(anchorPoint5.Thumb);
            m_Canvas.Children.Add(anchorPoint6.Thumb);
            m_Canvas.Children.Add(anchorPoint7.Thumb);
            m_Canvas.Children.Add(anchorPoint8.Thumb);
            m_Canvas.Children.Add(anchorPoint9.Thumb);
            m_Canvas.Children.Add(anchorPoint10.Thumb);
            m_Canvas.Children.Add(anchorPoint12.Thumb);
            m_Canvas.Children.Add(anchorPoint13.Thumb);

            // The saved state is applied only after every line-mask element exists on the canvas;
            // an enabled, non-inverted mask needs no call and keeps the state just built.
            if (_maskAdjustData.IsLineEnable == false)
            {
                SetMaskEnable("Line", false, false);
            }
            if (_maskAdjustData.IsLineInvert == true)
            {
                SetMaskInvert("Line", true, false, 0d);
            }
        }

        /// <summary>
        /// Recreates the saved non-line masks in list order. File paths are built by plain string
        /// concatenation, so folderPath must end with a separator: "dir/" plus "a.png" gives
        /// "dir/a.png", but "dir" would give "dira.png".
        /// </summary>
        private void ReloadOtherMasks(string folderPath)
        {
            if (_maskAdjustData == null)
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_maskAdjustData is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                return;
            }
            // Each mask passes its own saved zIndex on, so list order only decides which loader
            // runs first, not the final stacking.
            foreach (var _mask in _maskAdjustData.MaskList)
            {
                // The "Default" guid is checked before type, so that entry is always loaded as an
                // image, whatever its type value.
                if ("Default".Equals(_mask.guid))
                {
                    var bitmap = new BitmapImage();
                    // A missing default image file is skipped without logging, and no default
                    // image is added.
                    if (File.Exists(folderPath + _mask.filepath))
                    {
                        bitmap.BeginInit();
                        // OnLoad makes the bitmap decode fully during EndInit, so the memory
                        // stream can be disposed when the using block ends; Freeze then makes the
                        // bitmap read-only, which also lets it be used from other threads.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        // Reading all bytes first means the bitmap keeps no handle open on the
                        // file once loading ends.
                        using (Stream stream = new MemoryStream(File.ReadAllBytes(folderPath + _mask.filepath)))
                        {
                            bitmap.StreamSource = stream;
                            bitmap.EndInit();
                            bitmap.Freeze();
                        }
                        AddDefaultImage(bitmap, _mask.guid, _mask.zIndex, _mask.isEnable);
                    }
                }
                else if (_mask.type == 1) // Polygon
                {
                    // Polygon masks restore both their point list and their control-point list,
                    // plus their offset (left, top) and gradation settings; entries whose type is
                    // not 1, 2 or 3 and whose guid is not "Default" are skipped.
                    LoadAddPolygon(_mask.isEnable, _mask.guid, _mask.zIndex, _mask.isInvert, _mask.isGradation, _mask.gradationValue, _mask.PointCollection, _mask.ContrlPointCollection, _mask.left, _mask.top);
                }
                else if (_mask.type == 2) // Ellipse
                {
                    // Ellipse masks are restored from size and offset alone, with the same enable,
                    // invert and gradation settings as polygons.
                    LoadAddEllipse(_mask.isEnable, _mask.guid, _mask.zIndex, _mask.isInvert, _mask.isGradation, _mask.gradationValue, _mask.width, _mask.height, _mask.left, _mask.top);
                }
                else if (_mask.type == 3) // Image
                {
                    // Unlike the default entry, the file is not read or checked here; LoadAddImage
                    // receives the combined path together with the saved size and offset.
                    string filePath = folderPath + _mask.filepath;
                    LoadAddImage(_mask.isEnable, filePath, _mask.guid, _mask.zIndex, _mask.isInvert, _mask.width, _mask.height, _mask.left, _mask.top);
                }
            }
        }
    }
}
