/*
 * Builds, shows, hides and deletes the canvas markers for the grid points of a projector geometry
 * warp, and manages the four Bezier handles that bend the grid lines around one selected point.
 * DrawOpeGridLine or its aspect variant creates one RectIntersection per point, row by row, into
 * geoGridRectangles and puts a rectangle or an ellipse on gridCanvas depending on IsBezierEnable;
 * the hide, show and delete methods follow the same rule so they touch the shape actually on the
 * canvas. CreateBezierOpePoint makes the handle shapes once, ShowBezierOpePoint places them for
 * the single selected Bezier point, GetSelectBezierOpePoint hit-tests them and
 * DeleteBezierOpePoint hides them. disableBezier_MouseDown turns Bezier off for the selection,
 * updates the native grid calculator through _gridCalcNative and records an undo step, while
 * GetMoveType classifies the selection shape and Show4CornerOffset copies corner offsets into the
 * view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LorviZa.Models;
using LorviZa.Utilities;
namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorGeoAdjustGridPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorGeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// Turns Bezier off for every selected point: each gets its square marker back, the native
        /// calculator stops smoothing segments that no longer touch a Bezier point, the handles are
        /// hidden, and the change goes to the undo list and out through SendGeoWarpData.
        /// </summary>
        private void disableBezier_MouseDown(object sender, RoutedEventArgs e)
        {
            // The undo record is created lazily and may already exist; it is filled with the
            // selection state before and after the change and released at the end.
            if (bezierPointsUndo == null)
            {
                bezierPointsUndo = new UndoGeoPointBezier();
                bezierPointsUndo.OwnerUIParts = this;
            }
            bezierPointsUndo.EnableBezierAction = false;
            // The snapshot must be taken before any IsBezierEnable flag changes, otherwise undo
            // would restore the already disabled state.
            bezierPointsUndo.OldSelectedRectangles = CloneRectList(selectedRectangles);
            foreach (Controls.RectIntersection curRect in selectedRectangles)
            {
                // The ellipse is swapped for the rectangle only while the flag is still true,
                // because the hide, show and delete methods choose the shape to remove from this
                // flag; points that were not Bezier only go through CalcBezierOpePoint.
                if (curRect.IsBezierEnable)
                {
                    gridCanvas.RemoveChild(curRect.Ellipse);
                    gridCanvas.AddChild(curRect.Rectangle);
                    curRect.IsBezierEnable = false;
                    curRect.IsBezierOpePointSelected = false;
                }
                CalcBezierOpePoint(curRect);
            }

            double scaleHorizontal = (gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
            double scaleVertical = (gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;
            // This second pass runs after every selected flag is cleared, so a selected neighbour
            // counts as non-Bezier and the segment between two selected points is switched off
            // too.
            foreach (Controls.RectIntersection curRect in selectedRectangles)
            {
                Point nowPoint = GetCenterPoint(curRect.Rectangle);
                // Indexes geoGridRectangles row-major with dispGridHorCount + 1 points per row.
                // Example: dispGridHorCount 4 gives rows of 5; for HorIdx 2, VerIdx 1 the point is
                // 7, left 6, upper 2, right 8, lower 12. A segment is named by its left or upper
                // end point plus direction 0 for horizontal or 1 for vertical, and smoothing goes
                // off only when the point at its other end is not Bezier either.
                if((0 < curRect.HorIdx) && (false == geoGridRectangles.ElementAt((int)((curRect.VerIdx * (dispGridHorCount + 1)) + curRect.HorIdx - 1)).IsBezierEnable))
                {
                    _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, curRect.HorIdx - 1, curRect.VerIdx, 0, false);
                }
                if((0 < curRect.VerIdx) && (false == geoGridRectangles.ElementAt((int)(((curRect.VerIdx - 1) * (dispGridHorCount + 1)) + curRect.HorIdx)).IsBezierEnable))
                {
                    _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, curRect.HorIdx, curRect.VerIdx - 1, 1, false);
                }
                // The right and lower checks stop at dispGridHorCount and dispGridVerCount, the
                // last index in each row and column, so no neighbour past the edge is read.
                if ((curRect.HorIdx < dispGridHorCount) && (false == geoGridRectangles.ElementAt((int)((curRect.VerIdx * (dispGridHorCount + 1)) + curRect.HorIdx + 1)).IsBezierEnable))
                {
                    _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, curRect.HorIdx, curRect.VerIdx, 0, false);
                }
                if((curRect.VerIdx < dispGridVerCount) && (false == geoGridRectangles.ElementAt((int)(((curRect.VerIdx + 1) * (dispGridHorCount + 1)) + curRect.HorIdx)).IsBezierEnable))
                {
                    _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, curRect.HorIdx, curRect.VerIdx, 1, false);
                }
                //calc point
                DrawMovingGridsBezierByOpePoint(curRect, 0, 0);
            }
            // All segment flags are set first and the native point positions are refreshed once
            // afterwards.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
            DeleteBezierOpePoint();
            bezierPointsUndo.NewSelectedRectangles = CloneRectList(selectedRectangles);
            UndoUtils.Add(bezierPointsUndo);
            // Cleared so the next Bezier action creates a fresh undo record instead of adding to
            // this one.
            bezierPointsUndo = null;
            viewModel.SendGeoWarpData(0, true);
        }

        /// <summary>
        /// Creates a marker for each grid point, evenly spaced inside the paddings, and appends
        /// them to geoGridRectangles row by row; it only adds, so an earlier set has to be removed
        /// with DeleteOpeGridLine or it stays on the canvas and in the list.
        /// </summary>
        private void DrawOpeGridLine()
        {
            // In any adjustment mode other than 0 with a non-zero aspect option, the grid is laid
            // out in the projector aspect area instead.
            if (_geoAdjMode != 0 && _optionAspectType != 0)
            {
                DrawOpeGridLineWithAspect(pjScreenWidthAspect, pjScreenHeightAspect);
                return;
            }
            Brush brushGuideLine = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
            // Spacing is the usable width divided by the cell count. Example: canvas width 1000,
            // paddings 20 each and dispGridHorCount 4 give 240, so hCnt 2 sits at x = 20 + 480 =
            // 500.
            double rectWidth = (gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
            double rectHeight = (gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;
            for (int vCnt = 0; vCnt < dispPointVerCount; vCnt++)
            {
                for (int hCnt = 0; hCnt < dispPointHorCount; hCnt++)
                {
                    double x = paddingLeft + rectWidth * hCnt;
                    double y = paddingTop + rectHeight * vCnt;
                    Controls.RectIntersection curRect = new Controls.RectIntersection(
                        x,
                        y,
                        overViewSize,
                        overViewSize,
                        realScaleX,
                        realScaleY,
                        viewModel.FlipAngle);
                    curRect.SetName($"{prefixRectangle}_{vCnt}_{hCnt}");
                    curRect.CoordinateDispMode = _coordinateMode;
                    curRect.OpePointShowAllways = _isOpePointShowAllways;
                    curRect.HorIdx = (uint)hCnt;
                    curRect.VerIdx = (uint)vCnt;
                    // Each handle starts a third of a cell away along its grid line, and only on
                    // sides that have a neighbouring point; in the example above the point at x =
                    // 500 gets left and right handles at 420 and 580.
                    if (0 < curRect.HorIdx)
                    {
                        curRect.BezierOpePointLeft = new Point(x - (rectWidth / 3), y);
                    }
                    if (curRect.HorIdx < dispGridHorCount)
                    {
                        curRect.BezierOpePointRight = new Point(x + (rectWidth / 3), y);
                    }
                    if (0 < curRect.VerIdx)
                    {
                        curRect.BezierOpePointTop = new Point(x, y - (rectHeight / 3));
                    }
                    if (curRect.VerIdx < dispGridVerCount)
                    {
                        curRect.BezierOpePointBottom = new Point(x, y + (rectHeight / 3));
                    }
                    // The shape added here is the one the hide, show and delete methods later
                    // remove, chosen by the same flag.
                    if(curRect.IsBezierEnable)
                    {
                        gridCanvas.AddChild(curRect.Ellipse);
                    }
                    else
                    {
                        gridCanvas.AddChild(curRect.Rectangle);
                    }
                    gridCanvas.AddChild(curRect.Text);
                    geoGridRectangles.Add(curRect);
                }
            }
            RefreshOpeRects();
        }
        /// <summary>
        /// Same layout as DrawOpeGridLine, but the width by height area is centred inside
        /// pjScreenWidth by pjScreenHeight. Example: pjScreenWidth 1600 and width 1200 shift every
        /// x by (1600 − 1200) / 2 = 200 beyond paddingLeft, and with dispGridHorCount 4 the points
        /// are 300 apart.
        /// </summary>
        private void DrawOpeGridLineWithAspect(double width, double height)
        {
            Brush brushGuideLine = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
            double rectWidth = width / dispGridHorCount;
            double rectHeight = height / dispGridVerCount;
            for (int vCnt = 0; vCnt < dispPointVerCount; vCnt++)
            {
                for (int hCnt = 0; hCnt < dispPointHorCount; hCnt++)
                {
                    double x = paddingLeft + (pjScreenWidth - width) / 2 + (rectWidth * hCnt);
                    double y = paddingTop + (pjScreenHeight - height) / 2 + (rectHeight * vCnt);
                    Controls.RectIntersection curRect = new Controls.RectIntersection(
                        x,
                        y,
                        overViewSize,
                        overViewSize,
                        realScaleX,
                        realScaleY,
                        viewModel.FlipAngle);
                    curRect.SetName($"{prefixRectangle}_{vCnt}_{hCnt}");
                    curRect.CoordinateDispMode = _coordinateMode;
                    curRect.OpePointShowAllways = _isOpePointShowAllways;
                    curRect.HorIdx = (uint)hCnt;
                    curRect.VerIdx = (uint)vCnt;
                    if (0 < curRect.HorIdx)
                    {
                        curRect.BezierOpePointLeft = new Point(x - (rectWidth / 3), y);
                    }
                    if (curRect.HorIdx < dispGridHorCount)
                    {
                        curRect.BezierOpePointRight = new Point(x + (rectWidth / 3), y);
                    }
                    if (0 < curRect.VerIdx)
                    {
                        curRect.BezierOpePointTop = new Point(x, y - (rectHeight / 3));
                    }
                    if (curRect.VerIdx < dispGridVerCount)
                    {
                        curRect.BezierOpePointBottom = new Point(x, y + (rectHeight / 3));
                    }
                    if (curRect.IsBezierEnable)
                    {
                        gridCanvas.AddChild(curRect.Ellipse);
                    }
                    else
                    {
                        gridCanvas.AddChild(curRect.Rectangle);
                    }
                    gridCanvas.AddChild(curRect.Text);
                    geoGridRectangles.Add(curRect);
                }
            }
            RefreshOpeRects();
        }
        /// <summary>
        /// Takes the markers off the canvas but keeps them in geoGridRectangles, so ShowOpeGridLine
        /// can put the same objects back.
        /// </summary>
        private void HideOpeGridLine()
        {
            foreach (Controls.RectIntersection curRect in geoGridRectangles)
            {
                if(curRect.IsBezierEnable)
                {
                    gridCanvas.RemoveChild(curRect.Ellipse);
                }
                else
                {
                    gridCanvas.RemoveChild(curRect.Rectangle);
                }
                gridCanvas.RemoveChild(curRect.Text);
            }
        }

        /// <summary>
        /// Re-adds the stored markers without rebuilding them; the ellipse or rectangle is picked
        /// from the current IsBezierEnable, which matches what was removed as long as the flag was
        /// not changed in between.
        /// </summary>
        private void ShowOpeGridLine()
        {
            foreach (Controls.RectIntersection curRect in geoGridRectangles)
            {
                if (curRect.IsBezierEnable)
                {
                    gridCanvas.AddChild(curRect.Ellipse);
                }
                else
                {
                    gridCanvas.AddChild(curRect.Rectangle);
                }
                gridCanvas.AddChild(curRect.Text);
            }
        }

        /// <summary>
        /// Removes the markers and empties geoGridRectangles, so the next DrawOpeGridLine builds a
        /// fresh set.
        /// </summary>
        private void DeleteOpeGridLine()
        {
            foreach (Controls.RectIntersection curRect in geoGridRectangles)
            {
                if (curRect.IsBezierEnable)
                {
                    gridCanvas.RemoveChild(curRect.Ellipse);
                }
                else
                {
                    gridCanvas.RemoveChild(curRect.Rectangle);
                }
                gridCanvas.RemoveChild(curRect.Text);
            }
            geoGridRectangles.Clear();
        }
        /// <summary>
        /// Hands the real warp data to the canvas; the guide counts are cell counts, so one is
        /// added to get point counts, e.g. 8 cells give 9 points.
        /// </summary>
        private void ShowRealGridLine()
        {
            bool bShowGuide = true;
            // The guide lines are requested only in adjustment mode 1 with _isShowGuideLine on.
            if((_geoAdjMode != 1) || (_isShowGuideLine != true))
            {
                bShowGuide = false;
            }
            gridCanvas.SetRealWarpData(warpDataReal, guideLineGridHorCount + 1, guideLineGridVerCount + 1,
                realScaleX, realScaleY, paddingLeft, paddingTop,
                gridCanvas.Width - overViewSize * 2, gridCanvas.Height - overViewSize * 2, bShowGuide, _zoom);
        }
        /// <summary>
        /// Same call as ShowRealGridLine, but with zero point counts and the guide off in place of
        /// the grid size.
        /// </summary>
        private void HideRealGridLine()
        {
            gridCanvas.SetRealWarpData(warpDataReal, 0, 0,
                realScaleX, realScaleY, paddingLeft, paddingTop,
                gridCanvas.Width - overViewSize * 2, gridCanvas.Height - overViewSize * 2, false, _zoom);
        }
        /// <summary>
        /// Passes zero counts for both the horizontal and the vertical displayed warp data, in the
        /// same way HideRealGridLine treats the real grid.
        /// </summary>
        private void DeleteDispGridLine()
        {
            gridCanvas.SetDispWarpData(
                warpDataDispH, 0, 0,
                warpDataDispV, 0, 0,
                realScaleX, realScaleY,
                paddingLeft, paddingTop, _zoom);
        }

        /// <summary>
        /// Builds the four connector lines and four diamond handles once, sharing one brush, and
        /// adds them to the canvas; their positions are set later by ShowBezierOpePoint.
        /// </summary>
        private void CreateBezierOpePoint()
        {
            Brush brushGuideLine = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 183, 214));
            _bezierOpeLineLeft = new Line();
            _bezierOpeLineLeft.Stroke = brushGuideLine;
            _bezierOpeLineLeft.StrokeThickness = 1;
            gridCanvas.AddChild(_bezierOpeLineLeft);
            _bezierOpeLineRight = new Line();
            _bezierOpeLineRight.Stroke = brushGuideLine;
            _bezierOpeLineRight.StrokeThickness = 1;
            gridCanvas.AddChild(_bezierOpeLineRight);
            _bezierOpeLineTop = new Line();
            _bezierOpeLineTop.Stroke = brushGuideLine;
            _bezierOpeLineTop.StrokeThickness = 1;
            gridCanvas.AddChild(_bezierOpeLineTop);
            _bezierOpeLineBottom = new Line();
            _bezierOpeLineBottom.Stroke = brushGuideLine;
            _bezierOpeLineBottom.StrokeThickness = 1;
            gridCanvas.AddChild(_bezierOpeLineBottom);
            // The shape size is _bezierPointWhith, the size placement and hit testing use; the
            // 45-degree turn about its centre makes it a diamond.
            double bezierPointSize = _bezierPointWhith;

            _bezierOpePointLeft = new Rectangle();
            _bezierOpePointLeft.Width = bezierPointSize;
            _bezierOpePointLeft.Height = bezierPointSize;
            _bezierOpePointLeft.Fill = Brushes.White;
            _bezierOpePointLeft.StrokeThickness = 1;
            _bezierOpePointLeft.Stroke = brushGuideLine;
            _bezierOpePointLeft.RenderTransform = new RotateTransform(45, bezierPointSize / 2, bezierPointSize / 2);
            gridCanvas.AddChild(_bezierOpePointLeft);
            _bezierOpePointRight = new Rectangle();
            _bezierOpePointRight.Width = bezierPointSize;
            _bezierOpePointRight.Height = bezierPointSize;
            _bezierOpePointRight.Fill = Brushes.White;
            _bezierOpePointRight.StrokeThickness = 1;
            _bezierOpePointRight.Stroke = brushGuideLine;
            _bezierOpePointRight.RenderTransform = new RotateTransform(45, bezierPointSize / 2, bezierPointSize / 2);
            gridCanvas.AddChild(_bezierOpePointRight);
            _bezierOpePointTop = new Rectangle();
            _bezierOpePointTop.Width = bezierPointSize;
            _bezierOpePointTop.Height = bezierPointSize;
            _bezierOpePointTop.Fill = Brushes.White;
            _bezierOpePointTop.StrokeThickness = 1;
            _bezierOpePointTop.Stroke = brushGuideLine;
            _bezierOpePointTop.RenderTransform = new RotateTransform(45, bezierPointSize / 2, bezierPointSize / 2);
            gridCanvas.AddChild(_bezierOpePointTop);
            _bezierOpePointBottom = new Rectangle();
            _bezierOpePointBottom.Width = bezierPointSize;
            _bezierOpePointBottom.Height = bezierPointSize;
            _bezierOpePointBottom.Fill = Brushes.White;
            _bezierOpePointBottom.StrokeThickness = 1;
            _bezierOpePointBottom.Stroke = brushGuideLine;
            _bezierOpePointBottom.RenderTransform = new RotateTransform(45, bezierPointSize / 2, bezierPointSize / 2);
            gridCanvas.AddChild(_bezierOpePointBottom);
        }

        /// <summary>
        /// Places the handles only in mode 1 when exactly one point is selected and that point is
        /// Bezier; in any other state it returns and leaves the handles as they are.
        /// </summary>
        private void ShowBezierOpePoint()
        {
            if((_geoAdjMode != 1) || (selectedRectangles.Count != 1) || (false == selectedRectangles.ElementAt(0).IsBezierEnable))
            {
                return;
            }
            Controls.RectIntersection curRect = selectedRectangles.ElementAt(0);
            // Each connector runs from the centre of the point's rectangle to its handle, and each
            // diamond is moved back by half its size so its centre lands on the handle point;
            // sides without a neighbour, such as left on column 0, are not touched and stay as
            // DeleteBezierOpePoint left them.
            Point nowPoint = GetCenterPoint(curRect.Rectangle);
            if (0 < curRect.HorIdx)
            {
                _bezierOpeLineLeft.X1 = nowPoint.X;
                _bezierOpeLineLeft.Y1 = nowPoint.Y;
                _bezierOpeLineLeft.X2 = curRect.BezierOpePointLeft.X;
                _bezierOpeLineLeft.Y2 = curRect.BezierOpePointLeft.Y;
                _bezierOpePointLeft.SetValue(Canvas.LeftProperty, curRect.BezierOpePointLeft.X - (_bezierPointWhith / 2));
                _bezierOpePointLeft.SetValue(Canvas.TopProperty, curRect.BezierOpePointLeft.Y - (_bezierPointWhith / 2));
                _bezierOpePointLeft.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);
                _bezierOpeLineLeft.Visibility = Visibility.Visible;
                _bezierOpePointLeft.Visibility = Visibility.Visible;
            }
            if (curRect.HorIdx < dispGridHorCount)
            {
                _bezierOpeLineRight.X1 = nowPoint.X;
                _bezierOpeLineRight.Y1 = nowPoint.Y;
                _bezierOpeLineRight.X2 = curRect.BezierOpePointRight.X;
                _bezierOpeLineRight.Y2 = curRect.BezierOpePointRight.Y;
                _bezierOpePointRight.SetValue(Canvas.LeftProperty, curRect.BezierOpePointRight.X - (_bezierPointWhith / 2));
                _bezierOpePointRight.SetValue(Canvas.TopProperty, curRect.BezierOpePointRight.Y - (_bezierPointWhith / 2));
                _bezierOpePointRight.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);
                _bezierOpeLineRight.Visibility = Visibility.Visible;
                _bezierOpePointRight.Visibility = Visibility.Visible;
            }
            if (0 < curRect.VerIdx)
            {
                _bezierOpeLineTop.X1 = nowPoint.X;
                _bezierOpeLineTop.Y1 = nowPoint.Y;
                _bezierOpeLineTop.X2 = curRect.BezierOpePointTop.X;
                _bezierOpeLineTop.Y2 = curRect.BezierOpePointTop.Y;
                _bezierOpePointTop.SetValue(Canvas.LeftProperty, curRect.BezierOpePointTop.X - (_bezierPointWhith / 2));
                _bezierOpePointTop.SetValue(Canvas.TopProperty, curRect.BezierOpePointTop.Y - (_bezierPointWhith / 2));
                _bezierOpePointTop.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);
                _bezierOpeLineTop.Visibility = Visibility.Visible;
                _bezierOpePointTop.Visibility = Visibility.Visible;
            }
            if (curRect.VerIdx < dispGridVerCount)
            {
                _bezierOpeLineBottom.X1 = nowPoint.X;
                _bezierOpeLineBottom.Y1 = nowPoint.Y;
                _bezierOpeLineBottom.X2 = curRect.BezierOpePointBottom.X;
                _bezierOpeLineBottom.Y2 = curRect.BezierOpePointBottom.Y;
                _bezierOpePointBottom.SetValue(Canvas.LeftProperty, curRect.BezierOpePointBottom.X - (_bezierPointWhith / 2));
                _bezierOpePointBottom.SetValue(Canvas.TopProperty, curRect.BezierOpePointBottom.Y - (_bezierPointWhith / 2));
                _bezierOpePointBottom.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);
                _bezierOpeLineBottom.Visibility = Visibility.Visible;
                _bezierOpePointBottom.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Hides all handles and lines, clears any highlight and resets _bezierOpePointIdx to 0;
        /// the null checks let it run before CreateBezierOpePoint has made the shapes.
        /// </summary>
        private void DeleteBezierOpePoint()
        {
            _bezierOpePointIdx = 0;
            if (_bezierOpePointLeft != null)
            {
                _bezierOpePointLeft.Fill = Brushes.White;
                _bezierOpeLineLeft.Visibility = Visibility.Hidden;
                _bezierOpePointLeft.Visibility = Visibility.Hidden;
            }
            if (_bezierOpePointRight != null)
            {
                _bezierOpePointRight.Fill = Brushes.White;
                _bezierOpeLineRight.Visibility = Visibility.Hidden;
                _bezierOpePointRight.Visibility = Visibility.Hidden;
            }
            if (_bezierOpePointTop != null)
            {
                _bezierOpePointTop.Fill = Brushes.White;
                _bezierOpeLineTop.Visibility = Visibility.Hidden;
                _bezierOpePointTop.Visibility = Visibility.Hidden;
            }
            if (_bezierOpePointBottom != null)
            {
                _bezierOpePointBottom.Fill = Brushes.White;
                _bezierOpeLineBottom.Visibility = Visibility.Hidden;
                _bezierOpePointBottom.Visibility = Visibility.Hidden;
            }
        }
        // Return Value : 0 = not selected.
        //              : 1 = point of left is selected.
        //              : 2 = point of top is selected.
        //              : 3 = point of right is selected.
        //              : 4 = point of bottom is selected
        private int GetSelectBezierOpePoint(Point selPoint)
        {
            // Hit-tests selPoint against the handles of the single selected Bezier point and
            // highlights the one hit; CreateBezierOpePoint must have run, since the fills below
            // are set without null checks.
            int result = 0;
            if(selectedRectangles.Count != 1)
            {
                return result;
            }
            Controls.RectIntersection curRect = selectedRectangles.ElementAt(0);
            if (false == curRect.IsBezierEnable)
            {
                return result;
            }
            double scaleHorizontal = (gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
            double scaleVertical = (gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;
            double chkX = 0;
            double chkY = 0;
            // All fills go back to white first, so a highlight from an earlier test does not
            // linger.
            _bezierOpePointLeft.Fill = Brushes.White;
            _bezierOpePointRight.Fill = Brushes.White;
            _bezierOpePointTop.Fill = Brushes.White;
            _bezierOpePointBottom.Fill = Brushes.White;
            if (0 < curRect.HorIdx)
            {
                // The hit area is an axis-aligned square of side _bezierPointWhith centred on the
                // handle, edges included. Example: a handle at (420, 300) with size 10 accepts x
                // from 415 to 425 and y from 295 to 305.
                chkX = curRect.BezierOpePointLeft.X - (_bezierPointWhith / 2);
                chkY = curRect.BezierOpePointLeft.Y - (_bezierPointWhith / 2);
                if ((chkX <= selPoint.X) && (selPoint.X <= chkX + _bezierPointWhith) &&
                    (chkY <= selPoint.Y) && (selPoint.Y <= chkY + _bezierPointWhith))
                {
                    result = 1;
                    _bezierOpePointLeft.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(117, 222, 255));
                }
            }
            if (curRect.HorIdx < dispGridHorCount)
            {
                chkX = curRect.BezierOpePointRight.X - (_bezierPointWhith / 2);
                chkY = curRect.BezierOpePointRight.Y - (_bezierPointWhith / 2);
                if ((chkX <= selPoint.X) && (selPoint.X <= chkX + _bezierPointWhith) &&
                    (chkY <= selPoint.Y) && (selPoint.Y <= chkY + _bezierPointWhith))
                {
                    result = 3;
                    _bezierOpePointRight.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(117, 222, 255));
                }
            }
            // Tests run left, right, top, bottom and each hit overwrites result, so where handles
            // overlap the later one wins: bottom over top, top over right, right over left.
            if (0 < curRect.VerIdx)
            {
                chkX = curRect.BezierOpePointTop.X - (_bezierPointWhith / 2);
                chkY = curRect.BezierOpePointTop.Y - (_bezierPointWhith / 2);
                if ((chkX <= selPoint.X) && (selPoint.X <= chkX + _bezierPointWhith) &&
                    (chkY <= selPoint.Y) && (selPoint.Y <= chkY + _bezierPointWhith))
                {
                    result = 2;
                    _bezierOpePointTop.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(117, 222, 255));
                }
            }
            if (curRect.VerIdx < dispGridVerCount)
            {
                chkX = curRect.BezierOpePointBottom.X - (_bezierPointWhith / 2);
                chkY = curRect.BezierOpePointBottom.Y - (_bezierPointWhith / 2);
                if ((chkX <= selPoint.X) && (selPoint.X <= chkX + _bezierPointWhith) &&
                    (chkY <= selPoint.Y) && (selPoint.Y <= chkY + _bezierPointWhith))
                {
                    result = 4;
                    _bezierOpePointBottom.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(117, 222, 255));
                }
            }
            // Stores on the point whether a handle is grabbed, so a miss clears the flag again.
            if (curRect.IsBezierEnable)
            {
                if(0 < result)
                {
                    curRect.IsBezierOpePointSelected = true;
                }
                else
                {
                    curRect.IsBezierOpePointSelected = false;
                }
            }
            return result;
        }

        // Return Value : 0 = not grid selected
        //              : 1 = One grid selected
        //              : 2 = multi grid selected at same width
        //              : 3 = multi grid selected at same height
        //              : 4 = All grid selected
        //              : 5 = neither 0 nor 1 nor 2 nor 3 nor 4
        private int GetMoveType(ref Point leftTop, ref Point rightBottom)
        {
            // Classifies the selection by grid indices and returns its bounding box through
            // leftTop and rightBottom, in index units rather than pixels; selectedRectangles must
            // not be empty, since ElementAt(0) throws on an empty list.
            int result = 0;
            bool sameWidth = true;
            bool sameHeight = true;
            Controls.RectIntersection curRect;
            curRect = selectedRectangles.ElementAt(0);
            leftTop.X = curRect.HorIdx;
            leftTop.Y = curRect.VerIdx;
            rightBottom.X = curRect.HorIdx;
            rightBottom.Y = curRect.VerIdx;
            // A single point gives 1 with both corners on that point.
            if (selectedRectangles.Count == 1)
            {
                result = 1;
            }
            else if (1 < selectedRectangles.Count)
            {
                // Every later point is compared only with the first, which is enough to know
                // whether all share one row or one column, and the bounding box is widened as it
                // goes.
                for (int scnt = 1; scnt < selectedRectangles.Count; scnt++)
                {
                    Controls.RectIntersection nxtRect = selectedRectangles.ElementAt(scnt);
                    if(curRect.HorIdx != nxtRect.HorIdx)
                    {
                        sameWidth = false;
                    }
                    if (curRect.VerIdx != nxtRect.VerIdx)
                    {
                        sameHeight = false;
                    }
                    if(leftTop.X > nxtRect.HorIdx)
                    {
                        leftTop.X = nxtRect.HorIdx;
                    }
                    if (leftTop.Y > nxtRect.VerIdx)
                    {
                        leftTop.Y = nxtRect.VerIdx;
                    }
                    if (rightBottom.X < nxtRect.HorIdx)
                    {
                        rightBottom.X = nxtRect.HorIdx;
                    }
                    if (rightBottom.Y < nxtRect.VerIdx)
                    {
                        rightBottom.Y = nxtRect.VerIdx;
                    }
                }
                // sameHeight means all points share VerIdx, so they lie in one row, and they form
                // an unbroken run only if the span equals the count. Example: HorIdx 1, 2, 3 give
                // 3 − 1 + 1 = 3 and result 2; HorIdx 1 and 3 give span 3 against count 2 and
                // result 5. A duplicated entry also raises the count past the span.
                if (sameHeight == true)
                {
                    result = 2;
                    if((rightBottom.X - leftTop.X + 1) != selectedRectangles.Count)
                    {
                        result = 5;
                    }
                }
                else if (sameWidth == true)
                {
                    // All points share HorIdx, so they lie in one column, checked the same way
                    // with the vertical span.
                    result = 3;
                    if ((rightBottom.Y - leftTop.Y + 1) != selectedRectangles.Count)
                    {
                        result = 5;
                    }
                }
                else if (((rightBottom.X - leftTop.X + 1) * (rightBottom.Y - leftTop.Y + 1)) == selectedRectangles.Count)
                {
                    // Points in several rows and columns give 4 only when they fill their bounding
                    // box, e.g. a box 2 wide and 3 high needs exactly 6 points; any gap gives 5.
                    result = 4;
                }
                else
                {
                    result = 5;
                }
            }
            return result;
        }
        /// <summary>
        /// Reads the first four markers as left-top, right-top, left-bottom and right-bottom; with
        /// the row-major order of DrawOpeGridLine this matches a grid two points wide and two high.
        /// </summary>
        private void Show4CornerOffset()
        {
            // ユーザ操作での変更ではないのでスキップ
            _is4CornerNotify = true;
            Point pLT = geoGridRectangles.ElementAt(0).GetOffSetPosition();
            Point pRT = geoGridRectangles.ElementAt(1).GetOffSetPosition();
            Point pLB = geoGridRectangles.ElementAt(2).GetOffSetPosition();
            Point pRB = geoGridRectangles.ElementAt(3).GetOffSetPosition();
            // Offsets are converted from canvas units with realScaleX and realScaleY, and the
            // small constant 0.0000001 is added to each before it reaches the view model.
            viewModel.FourCornerLTH = pLT.X * realScaleX + 0.0000001;
            viewModel.FourCornerLTV = pLT.Y * realScaleY + 0.0000001;
            viewModel.FourCornerRTH = pRT.X * realScaleX + 0.0000001;
            viewModel.FourCornerRTV = pRT.Y * realScaleY + 0.0000001;
            viewModel.FourCornerLBH = pLB.X * realScaleX + 0.0000001;
            viewModel.FourCornerLBV = pLB.Y * realScaleY + 0.0000001;
            viewModel.FourCornerRBH = pRB.X * realScaleX + 0.0000001;
            viewModel.FourCornerRBV = pRB.Y * realScaleY + 0.0000001;
            // Cleared right after the eight assignments, so only these view model changes are
            // skipped.
            _is4CornerNotify = false;
        }
    }
}
