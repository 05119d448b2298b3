/*
 * Builds and manages the interactive warp-adjustment grid drawn on gridCanvas, along with the four
 * Bezier handles of a selected grid point. DrawOpeGridLine creates one RectIntersection per point,
 * keeps it in geoGridRectangles and adds its marker and label to the canvas; Hide, Show and Delete
 * detach or reattach those same elements, and Delete also empties the list. The contents of
 * selectedRectangles drive handle display, handle hit testing, move-type classification and the
 * coordinate values pushed into viewModel. Warp point data read from native memory is stored in
 * warpDataReal and passed to gridCanvas. CreateBezierOpePoint has to run before ShowBezierOpePoint
 * or GetSelectBezierOpePoint, because both use the handle shapes without null checks.
 */
using LorviZa.Controls;
using LorviZa.Service;
namespace LorviZa.Views.Pages
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// GeoAdjustGridPanel.xaml 的交互逻辑
    /// </summary>
    public partial class GeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// Places points in row-major order, so the list index is j * dispPointHorCount + i. The
        /// spacing is the padded canvas size divided by the number of grid segments. For example,
        /// width 1000, paddings 50 and 50, and dispGridHorCount 4 give intervalHor 225, and the
        /// points fall at x = 50, 275, 500, 725, 950 when five points are drawn per row.
        /// </summary>
        private void DrawOpeGridLine()
        {
            Brush myBrush = new SolidColorBrush(Color.FromRgb(255, 255, 255));

            // The counts are used as divisors in double arithmetic, so a count of zero gives an
            // infinite interval rather than an exception.
            double intervalHor = (gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
            double intervalVer = (gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;
            for (int j = 0; j < dispPointVerCount; j++)
            {
                for (int i = 0; i < dispPointHorCount; i++)
                {
                    // The point position is the padding plus the index times the interval, e.g. i
                    // = 2 with intervalHor 225 and paddingLeft 50 gives x = 500.
                    double x = paddingLeft + i * intervalHor;
                    double y = paddingTop + j * intervalVer;

                    // Each point view receives its canvas position together with the padding, the
                    // real scale factors and the view model's flip angle.
                    var rectView = new RectIntersection(x, y, paddingLeft, paddingTop, realScaleX, realScaleY, viewModel.FlipAngle);

                    // The name encodes row then column, so row 2, column 3 becomes prefixRectangle
                    // followed by "_2_3".
                    rectView.SetName($"{prefixRectangle}_{j}_{i}");
                    rectView.CoordinateDispMode = _coordinateMode;
                    rectView.OpePointShowAllways = _isOpePointShowAllways;
                    rectView.HorIdx = (uint)i;
                    rectView.VerIdx = (uint)j;
                    // Each handle starts one third of an interval from its point, toward the
                    // neighbouring point, e.g. 75 px when intervalHor is 225. A handle is set only
                    // on sides where a neighbour exists: index 0 gets no left or top handle, and
                    // an index equal to the segment count gets no right or bottom handle.
                    if (rectView.HorIdx > 0)
                    {
                        rectView.BezierOpePointLeft = new Point(x - intervalHor / 3, y);
                    }
                    if (rectView.HorIdx < dispGridHorCount)
                    {
                        rectView.BezierOpePointRight = new Point(x + intervalHor / 3, y);
                    }
                    if (rectView.VerIdx > 0)
                    {
                        rectView.BezierOpePointTop = new Point(x, y - intervalVer / 3);
                    }
                    if (rectView.VerIdx < dispGridVerCount)
                    {
                        rectView.BezierOpePointBottom = new Point(x, y + intervalVer / 3);
                    }

                    // Hide, Show and Delete repeat this IsBezierEnable test to decide whether the
                    // Ellipse or the Rectangle is the shape to detach or reattach.
                    if (rectView.IsBezierEnable)
                    {
                        gridCanvas.AddChild(rectView.Ellipse);
                    }
                    else
                    {
                        gridCanvas.AddChild(rectView.Rectangle);
                    }
                    gridCanvas.AddChild(rectView.Text);
                    // Show4CornerOffset and the selection code both depend on this insertion
                    // order.
                    geoGridRectangles.Add(rectView);
                }
            }

            // Applies the current _geoEnable state to the new points and shows the handles if
            // exactly one Bezier point is selected.
            RefreshOpeRects();
        }

        /// <summary>
        /// Only detaches the shapes from the canvas. The RectIntersection objects stay in
        /// geoGridRectangles, so ShowOpeGridLine can later reattach them with their positions and
        /// handles unchanged.
        /// </summary>
        private void HideOpeGridLine()
        {
            foreach (var rect in geoGridRectangles)
            {
                if (rect.IsBezierEnable)
                {
                    gridCanvas.RemoveChild(rect.Ellipse);
                }
                else
                {
                    gridCanvas.RemoveChild(rect.Rectangle);
                }
                gridCanvas.RemoveChild(rect.Text);
            }
        }

        /// <summary>
        /// Reattaches the shapes of the existing point views; it adds nothing to geoGridRectangles,
        /// so it is meant to follow HideOpeGridLine.
        /// </summary>
        private void ShowOpeGridLine()
        {
            foreach (var rect in geoGridRectangles)
            {
                if (rect.IsBezierEnable)
                {
                    gridCanvas.AddChild(rect.Ellipse);
                }
                else
                {
                    gridCanvas.AddChild(rect.Rectangle);
                }
                gridCanvas.AddChild(rect.Text);
            }
        }

        /// <summary>
        /// Same removal as HideOpeGridLine, but the list is then emptied, so ShowOpeGridLine has
        /// nothing to restore until DrawOpeGridLine runs again.
        /// </summary>
        private void DeleteOpeGridLine()
        {
            foreach (var rect in geoGridRectangles)
            {
                if (rect.IsBezierEnable)
                {
                    gridCanvas.RemoveChild(rect.Ellipse);
                }
                else
                {
                    gridCanvas.RemoveChild(rect.Rectangle);
                }
                gridCanvas.RemoveChild(rect.Text);
            }
            geoGridRectangles.Clear();
        }

        /// <summary>
        /// Lines are drawn only in Bezier mode with the guide line enabled; in every other case the
        /// warp data is still passed to gridCanvas with drawing turned off.
        /// </summary>
        private void ShowRealGridLine()
        {
            bool isShowLines = true;

            // 調整モードが1以外、または調整用ガイドラインが非表示の場合
            if (_geoAdjMode != (int)GeoAdjustMode.BEZIER_MODE || !_isShowGuideLine)
            {
                isShowLines = false;
            }
            // Point counts are the segment counts plus one, e.g. 16 segments give 17 points per
            // row. The drawable area passed in is the canvas size minus overViewSize on each side.
            gridCanvas.SetRealWarpData(
                                       warpDataReal,
                                       guideLineGridHorCount + 1,
                                       guideLineGridVerCount + 1,
                                       realScaleX,
                                       realScaleY,
                                       paddingLeft,
                                       paddingTop,
                                       gridCanvas.Width - 2 * overViewSize,
                                       gridCanvas.Height - 2 * overViewSize,
                                       isShowLines,
                                       _zoom);
        }

        /// <summary>
        /// Keeps the same warpDataReal and geometry as ShowRealGridLine but passes zero point
        /// counts and disables drawing.
        /// </summary>
        private void HideRealGridLine()
        {
            gridCanvas.SetRealWarpData(
                                       warpDataReal,
                                       0,
                                       0,
                                       realScaleX,
                                       realScaleY,
                                       paddingLeft,
                                       paddingTop,
                                       gridCanvas.Width - 2 * overViewSize,
                                       gridCanvas.Height - 2 * overViewSize,
                                       false,
                                       _zoom);
        }

        /// <summary>
        /// Passes zero counts for both the horizontal and the vertical display warp data, leaving
        /// nothing for gridCanvas to draw from them.
        /// </summary>
        private void DeleteDispGridLine()
        {
            gridCanvas.SetDispWarpData(warpDataDispH,
                                       0,
                                       0,
                                       warpDataDispV,
                                       0,
                                       0,
                                       realScaleX,
                                       realScaleY,
                                       paddingLeft,
                                       paddingTop,
                                       _zoom);
        }

        
        /// <summary>
        /// ベジェ操作点初期配置
        /// </summary>
        private void CreateBezierOpePoint()
        {
            // Creates the four connector lines and the four handle shapes once and adds them to
            // the canvas. ShowBezierOpePoint later moves them into place, and DeleteBezierOpePoint
            // collapses them.
            Brush myBrush = new SolidColorBrush(Color.FromRgb(0, 183, 214));

            _bezierOpeLineLeft = new Line();
            _bezierOpeLineLeft.Stroke = myBrush;
            _bezierOpeLineLeft.StrokeThickness = 1;
            gridCanvas.AddChild(_bezierOpeLineLeft);

            _bezierOpeLineRight = new Line();
            _bezierOpeLineRight.Stroke = myBrush;
            _bezierOpeLineRight.StrokeThickness = 1;
            gridCanvas.AddChild(_bezierOpeLineRight);

            _bezierOpeLineTop = new Line();
            _bezierOpeLineTop.Stroke = myBrush;
            _bezierOpeLineTop.StrokeThickness = 1;
            gridCanvas.AddChild(_bezierOpeLineTop);

            _bezierOpeLineBottom = new Line();
            _bezierOpeLineBottom.Stroke = myBrush;
            _bezierOpeLineBottom.StrokeThickness = 1;
            gridCanvas.AddChild(_bezierOpeLineBottom);

            // The handle side is _bezierPointWhith, the same width the positioning and hit testing
            // elsewhere use.
            double tr = _bezierPointWhith;

            _bezierOpePointLeft = new Rectangle();
            _bezierOpePointLeft.Width = tr;
            _bezierOpePointLeft.Height = tr;
            _bezierOpePointLeft.Fill = Brushes.White;
            _bezierOpePointLeft.StrokeThickness = 1;
            _bezierOpePointLeft.Stroke = myBrush;
            // Rotating 45 degrees about the square's own centre turns it into a diamond, e.g. a
            // side of 10 rotates about (5, 5).
            _bezierOpePointLeft.RenderTransform = new RotateTransform(45, tr / 2, tr / 2);
            gridCanvas.AddChild(_bezierOpePointLeft);

            _bezierOpePointRight = new Rectangle();
            _bezierOpePointRight.Width = tr;
            _bezierOpePointRight.Height = tr;
            _bezierOpePointRight.Fill = Brushes.White;
            _bezierOpePointRight.StrokeThickness = 1;
            _bezierOpePointRight.Stroke = myBrush;
            _bezierOpePointRight.RenderTransform = new RotateTransform(45, tr / 2, tr / 2);
            gridCanvas.AddChild(_bezierOpePointRight);

            _bezierOpePointTop = new Rectangle();
            _bezierOpePointTop.Width = tr;
            _bezierOpePointTop.Height = tr;
            _bezierOpePointTop.Fill = Brushes.White;
            _bezierOpePointTop.StrokeThickness = 1;
            _bezierOpePointTop.Stroke = myBrush;
            _bezierOpePointTop.RenderTransform = new RotateTransform(45, tr / 2, tr / 2);
            gridCanvas.AddChild(_bezierOpePointTop);

            _bezierOpePointBottom = new Rectangle();
            _bezierOpePointBottom.Width = tr;
            _bezierOpePointBottom.Height = tr;
            _bezierOpePointBottom.Fill = Brushes.White;
            _bezierOpePointBottom.StrokeThickness = 1;
            _bezierOpePointBottom.Stroke = myBrush;
            _bezierOpePointBottom.RenderTransform = new RotateTransform(45, tr / 2, tr / 2);
            gridCanvas.AddChild(_bezierOpePointBottom);
        }

        /// <summary>
        /// ベジェ操作点の表示
        /// </summary>
        private void ShowBezierOpePoint()
        {
            // Returns early without hiding anything unless the view is in Bezier mode, exactly one
            // point is selected and that point is Bezier-enabled. In that case any handles already
            // on screen keep their last state.
            if (_geoAdjMode != (int)GeoAdjustMode.BEZIER_MODE || selectedRectangles.Count != 1 || !(selectedRectangles.ElementAt(0).IsBezierEnable))
            {
                return;
            }
            RectIntersection rect = selectedRectangles.ElementAt(0);
            // Every connector line starts at the centre of the selected point's Rectangle and ends
            // at the matching stored handle coordinate.
            Point center = GetCenterPoint(rect.Rectangle);
            if (rect.HorIdx > 0)
            {
                _bezierOpeLineLeft.X1 = center.X;
                _bezierOpeLineLeft.Y1 = center.Y;
                _bezierOpeLineLeft.X2 = rect.BezierOpePointLeft.X;
                _bezierOpeLineLeft.Y2 = rect.BezierOpePointLeft.Y;
                // Offsetting by half the width centres the diamond on the handle coordinate, e.g.
                // a handle at (200, 100) with width 10 gets Left 195 and Top 95.
                // GetSelectBezierOpePoint uses the same box for hit testing.
                _bezierOpePointLeft.SetValue(Canvas.LeftProperty, rect.BezierOpePointLeft.X - _bezierPointWhith / 2);
                _bezierOpePointLeft.SetValue(Canvas.TopProperty, rect.BezierOpePointLeft.Y - _bezierPointWhith / 2);
                _bezierOpePointLeft.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);

                _bezierOpeLineLeft.Visibility = Visibility.Visible;
                _bezierOpePointLeft.Visibility = Visibility.Visible;
            }
            // Sides that have no neighbour are skipped, so those handles keep whatever visibility
            // they had before this call.
            if (rect.HorIdx < dispGridHorCount)
            {
                _bezierOpeLineRight.X1 = center.X;
                _bezierOpeLineRight.Y1 = center.Y;
                _bezierOpeLineRight.X2 = rect.BezierOpePointRight.X;
                _bezierOpeLineRight.Y2 = rect.BezierOpePointRight.Y;
                _bezierOpePointRight.SetValue(Canvas.LeftProperty, rect.BezierOpePointRight.X - _bezierPointWhith / 2);
                _bezierOpePointRight.SetValue(Canvas.TopProperty, rect.BezierOpePointRight.Y - _bezierPointWhith / 2);
                _bezierOpePointRight.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);

                _bezierOpeLineRight.Visibility = Visibility.Visible;
                _bezierOpePointRight.Visibility = Visibility.Visible;
            }
            if (rect.VerIdx > 0)
            {
                _bezierOpeLineTop.X1 = center.X;
                _bezierOpeLineTop.Y1 = center.Y;
                _bezierOpeLineTop.X2 = rect.BezierOpePointTop.X;
                _bezierOpeLineTop.Y2 = rect.BezierOpePointTop.Y;
                _bezierOpePointTop.SetValue(Canvas.LeftProperty, rect.BezierOpePointTop.X - _bezierPointWhith / 2);
                _bezierOpePointTop.SetValue(Canvas.TopProperty, rect.BezierOpePointTop.Y - _bezierPointWhith / 2);
                _bezierOpePointTop.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);

                _bezierOpeLineTop.Visibility = Visibility.Visible;
                _bezierOpePointTop.Visibility = Visibility.Visible;
            }
            if (rect.VerIdx < dispGridVerCount)
            {
                _bezierOpeLineBottom.X1 = center.X;
                _bezierOpeLineBottom.Y1 = center.Y;
                _bezierOpeLineBottom.X2 = rect.BezierOpePointBottom.X;
                _bezierOpeLineBottom.Y2 = rect.BezierOpePointBottom.Y;
                _bezierOpePointBottom.SetValue(Canvas.LeftProperty, rect.BezierOpePointBottom.X - _bezierPointWhith / 2);
                _bezierOpePointBottom.SetValue(Canvas.TopProperty, rect.BezierOpePointBottom.Y - _bezierPointWhith / 2);
                _bezierOpePointBottom.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);

                _bezierOpeLineBottom.Visibility = Visibility.Visible;
                _bezierOpePointBottom.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// ベジェ操作点非表示
        /// </summary>
        private void DeleteBezierOpePoint()
        {
            // Resets the chosen handle index to 0 and returns every handle to a white fill before
            // collapsing it. Each null check tests only the handle shape, which is enough because
            // CreateBezierOpePoint creates each line together with its handle.
            _bezierOpePointIdx = 0;
            if (_bezierOpePointLeft != null)
            {
                _bezierOpePointLeft.Fill = Brushes.White;

                _bezierOpeLineLeft.Visibility = Visibility.Collapsed;
                _bezierOpePointLeft.Visibility = Visibility.Collapsed;
            }
            if (_bezierOpePointRight != null)
            {
                _bezierOpePointRight.Fill = Brushes.White;

                _bezierOpeLineRight.Visibility = Visibility.Collapsed;
                _bezierOpePointRight.Visibility = Visibility.Collapsed;
            }
            if (_bezierOpePointTop != null)
            {
                _bezierOpePointTop.Fill = Brushes.White;

                _bezierOpeLineTop.Visibility = Visibility.Collapsed;
                _bezierOpePointTop.Visibility = Visibility.Collapsed;
            }
            if (_bezierOpePointBottom != null)
            {
                _bezierOpePointBottom.Fill = Brushes.White;

                _bezierOpeLineBottom.Visibility = Visibility.Collapsed;
                _bezierOpePointBottom.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// ベジェ操作点選択
        /// </summary>
        /// <param name="selPoint">押された座標</param>
        /// <returns>ベジェ操作点</returns>
        private int GetSelectBezierOpePoint(Point selPoint)
        {
            // Returns 0 when no handle is hit or the selection is not a single Bezier-enabled
            // point; otherwise it returns the BezierOpePointIdx value of the handle that was hit.
            int result = 0;

            if (selectedRectangles.Count != 1)
            {
                return result;
            }
            RectIntersection rect = selectedRectangles.ElementAt(0);
            if (!rect.IsBezierEnable)
            {
                return result;
            }

            double intervalHor = (gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
            double intervalVer = (gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;

            double x = 0;
            double y = 0;
            // All fills are reset before testing, so only the handle that is hit ends up
            // highlighted.
            _bezierOpePointLeft.Fill = Brushes.White;
            _bezierOpePointRight.Fill = Brushes.White;
            _bezierOpePointTop.Fill = Brushes.White;
            _bezierOpePointBottom.Fill = Brushes.White;

            // The hit area is the axis-aligned square around the handle, edges included, not the
            // rotated diamond. For a handle at (200, 100) with width 10, a press counts when 195 ≤
            // X ≤ 205 and 95 ≤ Y ≤ 105. The tests run left, right, top, bottom, so if boxes
            // overlap the last hit wins and earlier highlights stay lit.
            if (rect.HorIdx > 0)
            {
                x = rect.BezierOpePointLeft.X - _bezierPointWhith / 2;
                y = rect.BezierOpePointLeft.Y - _bezierPointWhith / 2;
                if (x <= selPoint.X && selPoint.X <= x + _bezierPointWhith && y <= selPoint.Y && selPoint.Y <= y + _bezierPointWhith)
                {
                    result = (int)BezierOpePointIdx.Left;
                    _bezierOpePointLeft.Fill = new SolidColorBrush(Color.FromRgb(117, 222, 255));
                }
            }
            if (rect.HorIdx < dispGridHorCount)
            {
                x = rect.BezierOpePointRight.X - _bezierPointWhith / 2;
                y = rect.BezierOpePointRight.Y - _bezierPointWhith / 2;
                if (x <= selPoint.X && selPoint.X <= x + _bezierPointWhith && y <= selPoint.Y && selPoint.Y <= y + _bezierPointWhith)
                {
                    result = (int)BezierOpePointIdx.Right;
                    _bezierOpePointRight.Fill = new SolidColorBrush(Color.FromRgb(117, 222, 255));
                }
            }
            if (rect.VerIdx > 0)
            {
                x = rect.BezierOpePointTop.X - _bezierPointWhith / 2;
                y = rect.BezierOpePointTop.Y - _bezierPointWhith / 2;
                if (x <= selPoint.X && selPoint.X <= x + _bezierPointWhith && y <= selPoint.Y && selPoint.Y <= y + _bezierPointWhith)
                {
                    result = (int)BezierOpePointIdx.Top;
                    _bezierOpePointTop.Fill = new SolidColorBrush(Color.FromRgb(117, 222, 255));
                }
            }
            if (rect.VerIdx < dispGridVerCount)
            {
                x = rect.BezierOpePointBottom.X - _bezierPointWhith / 2;
                y = rect.BezierOpePointBottom.Y - _bezierPointWhith / 2;
                if (x <= selPoint.X && selPoint.X <= x + _bezierPointWhith && y <= selPoint.Y && selPoint.Y <= y + _bezierPointWhith)
                {
                    result = (int)BezierOpePointIdx.Bottom;
                    _bezierOpePointBottom.Fill = new SolidColorBrush(Color.FromRgb(117, 222, 255));
                }
            }

            // ベジェ操作点が押されたことを記録する
            if (rect.IsBezierEnable)
            {
                // The selected point's IsBezierOpePointSelected flag follows whether this press
                // landed on any handle.
                if (result > 0)
                {
                    rect.IsBezierOpePointSelected = true;
                }
                else
                {
                    rect.IsBezierOpePointSelected = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 座標設定のモード
        /// </summary>
        /// <param name="leftTop">左上</param>
        /// <param name="rightBottom">右下</param>
        /// <returns>座標設定のモード</returns>
        private int GetMoveType(ref Point leftTop, ref Point rightBottom)
        {
            // Fills leftTop and rightBottom with the bounding box of the selection in grid indices
            // (X = HorIdx, Y = VerIdx) and classifies its shape. At least one point must be
            // selected, because ElementAt(0) throws on an empty selection.
            int result = 0;
            bool isSameHor = true;
            bool isSameVer = true;

            RectIntersection rect0 = selectedRectangles.ElementAt(0);
            leftTop.X = rect0.HorIdx;
            leftTop.Y = rect0.VerIdx;
            rightBottom.X = rect0.HorIdx;
            rightBottom.Y = rect0.VerIdx;

            if (selectedRectangles.Count == 1)
            {
                // 選択した座標が１つ
                result = (int)GridMoveType.OnlyOneGrid;
            }
            else if (selectedRectangles.Count > 1)
            {
                // Compares every other point with the first one to see whether all share a row or
                // a column, and widens the bounding box as it goes.
                for (int i = 1; i < selectedRectangles.Count; i++)
                {
                    RectIntersection rect = selectedRectangles.ElementAt(i);
                    if (rect0.HorIdx != rect.HorIdx)
                    {
                        isSameHor = false;
                    }
                    if (rect0.VerIdx != rect.VerIdx)
                    {
                        isSameVer = false;
                    }
                    // 左上
                    if (leftTop.X > rect.HorIdx)
                    {
                        leftTop.X = rect.HorIdx;
                    }
                    if (leftTop.Y > rect.VerIdx)
                    {
                        leftTop.Y = rect.VerIdx;
                    }
                    // 右下
                    if (rightBottom.X < rect.HorIdx)
                    {
                        rightBottom.X = rect.HorIdx;
                    }
                    if (rightBottom.Y < rect.VerIdx)
                    {
                        rightBottom.Y = rect.VerIdx;
                    }
                }
                // A row or column counts as valid only if it has no gaps. For example, VerIdx 2
                // with HorIdx 1, 2, 3 spans 3 - 1 + 1 = 3, equal to the count, so it is
                // SameVerGrid; HorIdx 1 and 3 span 3 against a count of 2, so it is DefectGrid.
                if (isSameVer)
                {
                    // 選択した座標が同じ列の場合
                    result = (int)GridMoveType.SameVerGrid;
                    if (rightBottom.X - leftTop.X + 1 != selectedRectangles.Count)
                    {
                        // 欠陥あり
                        result = (int)GridMoveType.DefectGrid;
                    }
                }
                else if (isSameHor)
                {
                    // 選択した座標が同じ行の場合
                    result = (int)GridMoveType.SameHorGrid;
                    if (rightBottom.Y - leftTop.Y + 1 != selectedRectangles.Count)
                    {
                        // 欠陥あり
                        result = (int)GridMoveType.DefectGrid;
                    }
                }
                else if ((rightBottom.X - leftTop.X + 1) * (rightBottom.Y - leftTop.Y + 1) == selectedRectangles.Count)
                {
                    // 選択した座標が矩形領域の場合
                    result = (int)GridMoveType.RectArea;
                }
                else
                {
                    // 欠陥あり
                    result = (int)GridMoveType.DefectGrid;
                }
            }
            return result;
        }

        /// <summary>
        /// _is4CornerNotify is true only while the eight corner values are written.
        /// </summary>
        private void Show4CornerOffset()
        {
            _is4CornerNotify = true;
            // The first four list entries are read as corners. In DrawOpeGridLine's row-major
            // order, they are LT, RT, LB and RB only when the grid is two points wide and two
            // high.
            Point lt = geoGridRectangles.ElementAt(0).GetOffSetPosition();
            Point rt = geoGridRectangles.ElementAt(1).GetOffSetPosition();
            Point lb = geoGridRectangles.ElementAt(2).GetOffSetPosition();
            Point rb = geoGridRectangles.ElementAt(3).GetOffSetPosition();
            // Each offset is multiplied by the real scale and gets 0.0000001 added, e.g. an offset
            // of 2 at scale 1.5 becomes 3.0000001.
            viewModel.FourCornerLTH = lt.X * realScaleX + 0.0000001;
            viewModel.FourCornerLTV = lt.Y * realScaleY + 0.0000001;
            viewModel.FourCornerRTH = rt.X * realScaleX + 0.0000001;
            viewModel.FourCornerRTV = rt.Y * realScaleY + 0.0000001;
            viewModel.FourCornerLBH = lb.X * realScaleX + 0.0000001;
            viewModel.FourCornerLBV = lb.Y * realScaleY + 0.0000001;
            viewModel.FourCornerRBH = rb.X * realScaleX + 0.0000001;
            viewModel.FourCornerRBV = rb.Y * realScaleY + 0.0000001;
            _is4CornerNotify = false;
        }

        /// <summary>
        /// With a selection and _geoEnable set, publishes the first selected point's relative and
        /// absolute coordinates and their limits; otherwise it zeroes all four values and disables
        /// the coordinate inputs.
        /// </summary>
        public void ShowCoordinate()
        {
            double x = 0;
            double y = 0;
            if (selectedRectangles.Count > 0 && _geoEnable)
            {
                viewModel.SetCoordinateEnable(true);
                RectIntersection rectView = selectedRectangles.ElementAt(0);
                Point center = GetCenterPoint(rectView.Rectangle);

                // 基準点
                x = (center.X - rectView.OriLeft) * realScaleX;
                y = (center.Y - rectView.OriTop) * realScaleY;
                // The relative value is the centre's distance from the point's original position
                // times the scale, e.g. centre X 130, OriLeft 120 and scale 2 give 20.0000001. Its
                // limits are ±3 × overViewSize.
                viewModel.CoordinateVMax_Rel = overViewSize * 3;
                viewModel.CoordinateVMin_Rel = -overViewSize * 3;
                viewModel.CoordinateV_Rel = y;
                viewModel.CoordinateV_Rel += 0.0000001;
                viewModel.CoordinateHMax_Rel = overViewSize * 3;
                viewModel.CoordinateHMin_Rel = -overViewSize * 3;
                viewModel.CoordinateH_Rel = x;
                viewModel.CoordinateH_Rel += 0.0000001;

                // 絶対位置
                x = (center.X - overViewSize) * realScaleX;
                y = (center.Y - overViewSize) * realScaleY;
                // The absolute value is measured from the overViewSize margin and scaled. Its
                // limits run from the original position minus 4 × overViewSize to plus 2 ×
                // overViewSize.
                viewModel.CoordinateVMax_Abs = rectView.OriTop + 2 * overViewSize;
                viewModel.CoordinateVMin_Abs = rectView.OriTop - 4 * overViewSize;
                viewModel.CoordinateV_Abs = y;
                viewModel.CoordinateV_Abs += 0.0000001;
                viewModel.CoordinateHMax_Abs = rectView.OriLeft + 2 * overViewSize;
                viewModel.CoordinateHMin_Abs = rectView.OriLeft - 4 * overViewSize;
                viewModel.CoordinateH_Abs = x;
                viewModel.CoordinateH_Abs += 0.0000001;
            }
            else
            {
                viewModel.CoordinateV_Abs = 0;
                viewModel.CoordinateH_Abs = 0;
                viewModel.CoordinateV_Rel = 0;
                viewModel.CoordinateH_Rel = 0;
                viewModel.SetCoordinateEnable(false);
            }
        }
        /// <summary>
        /// When geometry adjustment is off, every point is hidden and the handles are collapsed and
        /// reset; when it is on, every point is shown and the handles are redrawn for the current
        /// selection.
        /// </summary>
        private void RefreshOpeRects()
        {
            if (!_geoEnable)
            {
                foreach (var rect in geoGridRectangles)
                {
                    rect.Visable = false;
                }
                DeleteBezierOpePoint();
                return;
            }
            foreach (var rect in geoGridRectangles)
            {
                rect.Visable = true;
            }
            ShowBezierOpePoint();
        }

        /// <summary>
        /// Bezier mode is forced off once the operation grid reaches 33 horizontal or 19 vertical,
        /// e.g. 32 × 18 keeps the mode but 33 × 10 clears it. The active choice's button is then
        /// shown as Primary and the other as Secondary.
        /// </summary>
        private void RefreshMiddleButton()
        {
            if (dispOpeHorGridCount >= 33 || dispOpeVerGridCount >= 19)
            {
                _isBezierMode = false;
            }
            if (_isBezierMode)
            {
                disBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                enBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
            }
            else
            {
                disBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                enBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
            }
        }

        /// <summary>
        /// 実グリッドデータ受信時のコールバック
        /// </summary>
        /// <param name="pWarpData">グリッドデータ</param>
        /// <param name="horGridSize">水平グリッド数</param>
        /// <param name="verGridSize">垂直グリッド数</param>
        public void RealGridCallback(IntPtr pWarpData, uint horGridSize, uint verGridSize)
        {
            bool isShowLines = true;

            if (_geoAdjMode != (int)GeoAdjustMode.BEZIER_MODE || !_isShowGuideLine)
            {
                isShowLines = false;
            }
            for (int j = 0; j < verGridSize + 1; j++)
            {
                IntPtr rowPtr = new IntPtr(pWarpData.ToInt64() + j * (horGridSize + 1) * Marshal.SizeOf(typeof(RmiaPosition2D)));
                for (int i = 0; i < horGridSize + 1; i++)
                {
                    object data = Marshal.PtrToStructure(new IntPtr(rowPtr.ToInt64() + i * Marshal.SizeOf(typeof(RmiaPosition2D))), typeof(RmiaPosition2D));
                    if (data != null)
                    {
                        warpDataReal[j, i] = (RmiaPosition2D)data;
                    }
                }
            }
            // Passes the same point counts that were just read, and draws lines under the same
            // mode and guide-line condition that ShowRealGridLine uses.
            gridCanvas.SetRealWarpData(
                                       warpDataReal,
                                       (int)horGridSize + 1,
                                       (int)verGridSize + 1,
                                       realScaleX,
                                       realScaleY,
                                       paddingLeft,
                                       paddingTop,
                                       gridCanvas.Width - 2 * overViewSize,
                                       gridCanvas.Height - 2 * overViewSize,
                                       isShowLines,
                                       _zoom);
        }
    }
}
