/*
 * Builds and maintains the grid of intersection points on the geometric adjustment canvas,
 * switches selected points between straight and Bezier-curved lines, and draws the four diamond
 * handles of a single curved point. geoGridRectangles holds every point in row-major order, and
 * the neighbour lookups, the corner readout and the native smoothing calls all index into it by
 * that order. Toggling Bezier state swaps each point's square marker for a round one or back,
 * updates the native grid, records an undo entry and sends the warp data through the view model.
 * The handle shapes must be created once before they are shown or hit-tested.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using Microsoft.AspNetCore.Localization;
using Point = System.Windows.Point;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorviZa.Views.Pages.Object.Device
{
    public partial class Projector3DSimGeoAdjustGridPanel : BasePage
    {
        #region Class Event


        //-----------------------------------------------------------------------
        /// <summary>
        /// disableBezier MouseDown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        //-----------------------------------------------------------------------
        private void disableBezier_MouseDown(object sender, RoutedEventArgs e)
        {

            // Undo用情報保存
            if (bezierPointsUndo == null)
            {
                // A pending undo entry is reused if one exists; otherwise one is started here and
                // given this page as its owner.
                bezierPointsUndo = new UndoGeoPointBezier();
                bezierPointsUndo.OwnerUIParts = this;
            }

            // Marks the entry as a disable action and snapshots the selection before any point
            // changes, so the entry holds the state from before the change; the matching snapshot
            // after the change is taken near the end.
            bezierPointsUndo.EnableBezierAction = false;
            bezierPointsUndo.OldSelectedRectangles = CloneRectList(selectedRectangles);

            // 有効のBezier格子点を無効にする
            foreach (RectIntersection rect in selectedRectangles)
            {
                // Only curved points change marker: the ellipse comes off the canvas and the
                // square goes back on. This keeps the canvas in step with IsBezierEnable, which
                // HideOpeGridLine and ShowOpeGridLine read to decide which shape to remove or add.
                // Clearing IsBezierOpePointSelected drops any handle selection on the point.
                if (rect.IsBezierEnable)
                {
                    gridCanvas.RemoveChild(rect.Ellipse);
                    gridCanvas.AddChild(rect.Rectangle);
                    rect.IsBezierEnable = false;
                    rect.IsBezierOpePointSelected = false;
                }

                // オペポイント座標は計算して記憶しておく
                CalcBezierOpePoint(rect);
            }

            double cellHorSize = (gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
            double cellVerSize = (gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;

            // ライン表示
            foreach (RectIntersection rect in selectedRectangles)
            {
                Point centerPoint = GetCenterPoint(rect.Rectangle);
                // Row-major index of a neighbour: rows hold dispGridHorCount + 1 points, so with
                // dispGridHorCount = 4 the point at HorIdx 2, VerIdx 1 sits at 1*5+2 = 7, its left
                // neighbour at 6 and its upper neighbour at 2. A segment is only made straight
                // when the neighbour at its other end is not curved either; a segment to a
                // still-curved neighbour keeps its smoothing.
                if (rect.HorIdx > 0 && !geoGridRectangles.ElementAt(((int)rect.VerIdx * (dispGridHorCount + 1)) + (int)rect.HorIdx - 1).IsBezierEnable)
                {
                    // Segments are named by their left or upper end point plus a direction, 0 for
                    // horizontal and 1 for vertical, so the segment left of this point uses the
                    // left neighbour's indices.
                    _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx - 1, rect.VerIdx, 0, false);
                }
                // The segment above this point is named by the upper neighbour's indices with
                // direction 1.
                if (rect.VerIdx > 0 && !geoGridRectangles.ElementAt(((int)(rect.VerIdx - 1) * (dispGridHorCount + 1)) + (int)rect.HorIdx).IsBezierEnable)
                {
                    _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx - 1, 1, false);
                }
                // HorIdx runs up to dispGridHorCount inclusive, so a point on the right edge has
                // no right segment; otherwise the segment starting at this point, direction 0, is
                // straightened.
                if (rect.HorIdx < dispGridHorCount && !geoGridRectangles.ElementAt(((int)rect.VerIdx * (dispGridHorCount + 1)) + (int)rect.HorIdx + 1).IsBezierEnable)
                {
                    _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 0, false);
                }
                // Likewise for the segment below, which starts at this point with direction 1;
                // points on the bottom row, where VerIdx equals dispGridVerCount, are skipped.
                if (rect.VerIdx < dispGridVerCount && !geoGridRectangles.ElementAt(((int)(rect.VerIdx + 1) * (dispGridHorCount + 1)) + (int)rect.HorIdx).IsBezierEnable)
                {
                    _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 1, false);
                }
                // Redraws this point's lines with zero offsets, after its smoothing flags above
                // have been set.
                DrawMovingGridsBezierByOpePoint(rect, 0, 0);
            }

            // ネイティブ直線上データを更新
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

            // 制御点の描画削除
            DeleteBezierOpePoint();

            // Undo用情報保存
            bezierPointsUndo.NewSelectedRectangles = CloneRectList(selectedRectangles);
            // The entry goes on the undo list and the field is cleared, so the next toggle starts
            // a fresh entry instead of reusing this one.
            UndoUtils.Add(bezierPointsUndo);
            bezierPointsUndo = null;

            // The warp data is sent last, after the native grid has been refreshed and the handles
            // hidden.
            viewModel.SendGeoWarpData();

        }
        #endregion

        /// <summary>
        /// The counterpart of disableBezier_MouseDown: every selected point without curved handles
        /// gets the round marker, its handles and the lines around it redrawn. The selection
        /// before and after is kept in bezierPointsUndo, which the caller adds to the undo list.
        /// </summary>
        private void SelectedRect2Bezier()
        {
            if (bezierPointsUndo == null)
            {
                bezierPointsUndo = new UndoGeoPointBezier();
                bezierPointsUndo.OwnerUIParts = this;
            }
            // Marks an enable action and snapshots the selection before any change; unlike
            // disableBezier_MouseDown, this method leaves the entry in bezierPointsUndo for its
            // caller to add.
            bezierPointsUndo.EnableBezierAction = true;
            bezierPointsUndo.OldSelectedRectangles = CloneRectList(selectedRectangles);

            foreach (RectIntersection rect in selectedRectangles)
            {
                // Points that are already curved are left alone, so a mixed selection only
                // converts its straight points; each converted point has its handle positions
                // computed before its lines are redrawn.
                if (!rect.IsBezierEnable)
                {
                    gridCanvas.RemoveChild(rect.Rectangle);
                    gridCanvas.AddChild(rect.Ellipse);
                    rect.IsBezierEnable = true;
                    CalcBezierOpePoint(rect);
                    DrawMovingGridsBezierByOpePoint(rect, 0, 0);
                }
            }

            // The native grid is refreshed once after all points change, and old handles are
            // hidden before any are shown again.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
            DeleteBezierOpePoint();
            // Handles are shown only for a single selected point; ShowBezierOpePoint repeats this
            // check and also requires adjustment mode 1.
            if (selectedRectangles.Count == 1)
            {
                ShowBezierOpePoint();
            }

            bezierPointsUndo.NewSelectedRectangles = CloneRectList(selectedRectangles);
            viewModel.SendGeoWarpData();
        }

        /// <summary>
        /// enableBezier MouseDown: SelectedRect2Bezier, then its undo entry is added once.
        /// </summary>
        private void enableBezier_MouseDown(object sender, RoutedEventArgs e)
        {
            SelectedRect2Bezier();
            if (bezierPointsUndo != null)
            {
                UndoUtils.Add(bezierPointsUndo);
                bezierPointsUndo = null;
            }
        }

        #region 格子、制御点の描画削除
        /// <summary>
        /// Creates one RectIntersection per grid point, row by row, and adds its marker and text to
        /// the canvas; when _geoAdjMode and _optionAspectType are both nonzero the grid is laid out
        /// inside the aspect-adjusted screen size instead. Points are appended to geoGridRectangles
        /// without clearing it, so the list must be empty first, as DeleteOpeGridLine leaves it,
        /// for the row-major indexes used elsewhere to hold.
        /// </summary>
        private void DrawOpeGridLine()
        {
            if (_geoAdjMode != 0 && _optionAspectType != 0)
            {
                DrawOpeGridLineWithAspect(pjScreenWidthAspect, pjScreenHeightAspect);
            }
            else
            {
                SolidColorBrush mySolidColorBrush = new SolidColorBrush();
                mySolidColorBrush.Color = System.Windows.Media.Color.FromRgb(255, 255, 255);

                // Cell size is the canvas area inside the padding divided by the cell count: a
                // width of 840 with 20 padding on each side and dispGridHorCount 4 gives 200 per
                // cell.
                double cellHorSize = (gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
                double cellVerSize = (gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;

                //交点を追加
                for (int pVer = 0; pVer < dispPointVerCount; pVer++)
                {
                    for (int pHor = 0; pHor < dispPointHorCount; pHor++)
                    {
                        //Warpデータの断面情報の取得
                        double pX = paddingLeft + pHor * cellHorSize;
                        // Continuing the example, pHor 3 gives pX = 20 + 3*200 = 620.
                        double pY = paddingTop + pVer * cellVerSize;

                        //点の座標を追加
                        RectIntersection iRect = new RectIntersection(pX, pY, overViewSize, overViewSize, realScaleX, realScaleY, viewModel.FlipAngle);
                        // The name is the prefix followed by row and column, so row 1, column 3
                        // ends in _1_3.
                        iRect.SetName(string.Format("{0}_{1}_{2}", prefixRectangle, pVer, pHor));
                        iRect.CoordinateDispMode = _coordinateMode;
                        iRect.OpePointShowAllways = _isOpePointShowAllways;

                        iRect.HorIdx = (uint)pHor;
                        iRect.VerIdx = (uint)pVer;

                        // Each handle starts a quarter cell from its point, only on sides that
                        // have a neighbour: with a cell of 200 and pX 620 the left handle is at
                        // 570 and the right at 670. Edge points leave the missing side unset.
                        if (iRect.HorIdx > 0)
                        {
                            iRect.BezierOpePointLeft = new Point(pX - cellHorSize / 4, pY);
                        }
                        if (iRect.HorIdx < dispGridHorCount)
                        {
                            iRect.BezierOpePointRight = new Point(pX + cellHorSize / 4, pY);
                        }
                        if (iRect.VerIdx > 0)
                        {
                            iRect.BezierOpePointTop = new Point(pX, pY - cellVerSize / 4);

                        }
                        if (iRect.VerIdx < dispGridVerCount)
                        {
                            iRect.BezierOpePointBottom = new Point(pX, pY + cellVerSize / 4);
                        }

                        // The marker placed on the canvas follows IsBezierEnable, the same choice
                        // the hide, show and delete methods make when removing or adding it.
                        if (iRect.IsBezierEnable)
                        {
                            gridCanvas.AddChild(iRect.Ellipse);
                        }
                        else
                        {
                            gridCanvas.AddChild(iRect.Rectangle);
                        }
                        gridCanvas.AddChild(iRect.Text);
                        geoGridRectangles.Add(iRect);
                    }
                }

                RefreshOpeRects();
            }
        }

        /// <summary>
        /// Same layout as DrawOpeGridLine, but the grid spans the given width and height and is
        /// centred inside the pjScreenWidth by pjScreenHeight area.
        /// </summary>
        private void DrawOpeGridLineWithAspect(double width, double height)
        {
            SolidColorBrush mySolidColorBrush = new SolidColorBrush();
            mySolidColorBrush.Color = System.Windows.Media.Color.FromRgb(255, 255, 255);

            // Cells are sized from the given width and height, not from the canvas.
            double cellHorSize = width / dispGridHorCount;
            double cellVerSize = height / dispGridVerCount;

            //交点を追加
            for (int pVer = 0; pVer < dispPointVerCount; pVer++)
            {
                for (int pHor = 0; pHor < dispPointHorCount; pHor++)
                {
                    //Warpデータの断面情報の取得
                    double pX = paddingLeft + (pjScreenWidth - width) / 2.0 + pHor * cellHorSize;
                    double pY = paddingTop + (pjScreenHeight - height) / 2.0 + pVer * cellVerSize;

                    //点の座標を追加
                    RectIntersection iRect = new RectIntersection(pX, pY, overViewSize, overViewSize, realScaleX, realScaleY, viewModel.FlipAngle);
                    iRect.SetName(string.Format("{0}_{1}_{2}", prefixRectangle, pVer, pHor));
                    iRect.CoordinateDispMode = _coordinateMode;
                    iRect.OpePointShowAllways = _isOpePointShowAllways;

                    iRect.HorIdx = (uint)pHor;
                    iRect.VerIdx = (uint)pVer;

                    if (iRect.HorIdx > 0)
                    {
                        iRect.BezierOpePointLeft = new Point(pX - cellHorSize / 4, pY);
                    }
                    if (iRect.HorIdx < dispGridHorCount)
                    {
                        iRect.BezierOpePointRight = new Point(pX + cellHorSize / 4, pY);
                    }
                    if (iRect.VerIdx > 0)
                    {
                        iRect.BezierOpePointTop = new Point(pX, pY - cellVerSize / 4);

                    }
                    if (iRect.VerIdx < dispGridVerCount)
                    {
                        iRect.BezierOpePointBottom = new Point(pX, pY + cellVerSize / 4);
                    }

                    if (iRect.IsBezierEnable)
                    {
                        gridCanvas.AddChild(iRect.Ellipse);
                    }
                    else
                    {
                        gridCanvas.AddChild(iRect.Rectangle);
                    }
                    gridCanvas.AddChild(iRect.Text);
                    geoGridRectangles.Add(iRect);
                }
            }

            RefreshOpeRects();
        }

        /// <summary>
        /// Removes markers and texts from the canvas but keeps geoGridRectangles, so
        /// ShowOpeGridLine can put the same objects back.
        /// </summary>
        private void HideOpeGridLine()
        {
            foreach (RectIntersection rect in geoGridRectangles)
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
        /// Adds back the shapes HideOpeGridLine removed, choosing each marker by the point's
        /// current IsBezierEnable.
        /// </summary>
        private void ShowOpeGridLine()
        {
            foreach (RectIntersection rect in geoGridRectangles)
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
        /// Removes the shapes as HideOpeGridLine does, then empties geoGridRectangles, the state
        /// DrawOpeGridLine expects before it builds a new grid.
        /// </summary>
        private void DeleteOpeGridLine()
        {
            foreach (RectIntersection rect in geoGridRectangles)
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
        /// The guide grid is passed with point counts one more than its cell counts, so 8 guide
        /// cells give 9 points per row. It is drawn visible only in mode 1 with the guide line
        /// option on; otherwise it is passed with isShow false.
        /// </summary>
        private void ShowRealGridLine()
        {
            bool isShow = true;
            if (_geoAdjMode != 1 || !_isShowGuideLine) 
            {
                isShow = false;
            }
            // The drawing area is the canvas size less overViewSize on each side.
            gridCanvas.SetRealWarpData(warpDataReal,
                                        guideLineGridHorCount + 1, guideLineGridVerCount + 1,
                                        realScaleX, realScaleY,
                                        paddingLeft, paddingTop,
                                        gridCanvas.Width - 2 * overViewSize, gridCanvas.Height - 2 * overViewSize,
                                        isShow, _zoom);
        }
        /// <summary>
        /// Hides the guide grid by passing the same data with zero point counts and visibility
        /// false.
        /// </summary>
        private void HideRealGridLine()
        {
            gridCanvas.SetRealWarpData(warpDataReal,
                            0, 0,
                            realScaleX, realScaleY,
                            paddingLeft, paddingTop,
                            gridCanvas.Width - 2 * overViewSize, gridCanvas.Height - 2 * overViewSize, false, _zoom);
        }
        /// <summary>
        /// Passes zero point counts for both the horizontal and the vertical display warp data.
        /// </summary>
        private void DeleteDispGridLine()
        {
            gridCanvas.SetDispWarpData(warpDataDispH,
                                0, 0, warpDataDispV, 0, 0,
                                realScaleX, realScaleY,
                                paddingLeft, paddingTop, _zoom);
        }

        #endregion

        #region ベジェ制御点　描画

        //-----------------------------------------------------------------------
        /// <summary>
        /// 制御点の生成
        /// </summary>
        //-----------------------------------------------------------------------
        private void CreateBezierOpePoint()
        {
            // ベジェ制御点の枠線
            Brush BezierOpePointBorder = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 183, 214));

            // Four lines, one per side, join the selected point to its handles and share one
            // border brush. They are added to the canvas here, and DeleteBezierOpePoint and
            // ShowBezierOpePoint later change only their visibility and coordinates.
            _bezierOpeLineLeft = new Line();
            _bezierOpeLineLeft.Stroke = BezierOpePointBorder;
            _bezierOpeLineLeft.StrokeThickness = 1.0;
            gridCanvas.AddChild(_bezierOpeLineLeft);

            _bezierOpeLineRight = new Line();
            _bezierOpeLineRight.Stroke = BezierOpePointBorder;
            _bezierOpeLineRight.StrokeThickness = 1.0;
            gridCanvas.AddChild(_bezierOpeLineRight);

            _bezierOpeLineTop = new Line();
            _bezierOpeLineTop.Stroke = BezierOpePointBorder;
            _bezierOpeLineTop.StrokeThickness = 1.0;
            gridCanvas.AddChild(_bezierOpeLineTop);

            _bezierOpeLineBottom = new Line();
            _bezierOpeLineBottom.Stroke = BezierOpePointBorder;
            _bezierOpeLineBottom.StrokeThickness = 1.0;
            gridCanvas.AddChild(_bezierOpeLineBottom);

            // The square is _bezierPointWhith on each side, the same size as the hit test area.
            double _bezierOpePointWidth = _bezierPointWhith;
            // Each handle is a white square turned 45 degrees about its own centre, so it shows as
            // a diamond; the left, right, top and bottom handles differ only in the field that
            // holds them.
            _bezierOpePointLeft = new Rectangle();
            _bezierOpePointLeft.Width = _bezierOpePointWidth;
            _bezierOpePointLeft.Height = _bezierOpePointWidth;
            _bezierOpePointLeft.Fill = Brushes.White;
            _bezierOpePointLeft.StrokeThickness = 1.0;
            _bezierOpePointLeft.Stroke = BezierOpePointBorder;
            _bezierOpePointLeft.RenderTransform = new RotateTransform(45, _bezierOpePointWidth / 2, _bezierOpePointWidth / 2);
            gridCanvas.AddChild(_bezierOpePointLeft);

            _bezierOpePointRight = new Rectangle();
            _bezierOpePointRight.Width = _bezierOpePointWidth;
            _bezierOpePointRight.Height = _bezierOpePointWidth;
            _bezierOpePointRight.Fill = Brushes.White;
            _bezierOpePointRight.StrokeThickness = 1.0;
            _bezierOpePointRight.Stroke = BezierOpePointBorder;
            _bezierOpePointRight.RenderTransform = new RotateTransform(45, _bezierOpePointWidth / 2, _bezierOpePointWidth / 2);
            gridCanvas.AddChild(_bezierOpePointRight);

            _bezierOpePointTop = new Rectangle();
            _bezierOpePointTop.Width = _bezierOpePointWidth;
            _bezierOpePointTop.Height = _bezierOpePointWidth;
            _bezierOpePointTop.Fill = Brushes.White;
            _bezierOpePointTop.StrokeThickness = 1.0;
            _bezierOpePointTop.Stroke = BezierOpePointBorder;
            _bezierOpePointTop.RenderTransform = new RotateTransform(45, _bezierOpePointWidth / 2, _bezierOpePointWidth / 2);
            gridCanvas.AddChild(_bezierOpePointTop);

            _bezierOpePointBottom = new Rectangle();
            _bezierOpePointBottom.Width = _bezierOpePointWidth;
            _bezierOpePointBottom.Height = _bezierOpePointWidth;
            _bezierOpePointBottom.Fill = Brushes.White;
            _bezierOpePointBottom.StrokeThickness = 1.0;
            _bezierOpePointBottom.Stroke = BezierOpePointBorder;
            _bezierOpePointBottom.RenderTransform = new RotateTransform(45, _bezierOpePointWidth / 2, _bezierOpePointWidth / 2);
            gridCanvas.AddChild(_bezierOpePointBottom);

        }


        //-----------------------------------------------------------------------
        /// <summary>
        /// 制御点の描画
        /// </summary>
        //-----------------------------------------------------------------------
        private void ShowBezierOpePoint()
        {
            // Draws nothing unless the mode is 1, exactly one point is selected and that point is
            // curved. The shapes are used without null checks, so CreateBezierOpePoint must have
            // run first.
            if (_geoAdjMode != 1 || selectedRectangles.Count != 1 || !selectedRectangles.ElementAt(0).IsBezierEnable)
            {
                return;
            }

            RectIntersection selRect = selectedRectangles.ElementAt(0);
            // Lines start at the centre of the point's Rectangle, even though a curved point shows
            // its Ellipse on the canvas.
            Point rectCenter = GetCenterPoint(selRect.Rectangle);

            // Sides without a neighbour are not touched, so their handles stay as
            // DeleteBezierOpePoint left them; the caller in this file hides all handles just
            // before calling.
            if (selRect.HorIdx > 0)
            {
                _bezierOpeLineLeft.X1 = rectCenter.X;
                _bezierOpeLineLeft.Y1 = rectCenter.Y;
                _bezierOpeLineLeft.X2 = selRect.BezierOpePointLeft.X;
                _bezierOpeLineLeft.Y2 = selRect.BezierOpePointLeft.Y;

                // Canvas position sets the top-left corner, so half the handle size is subtracted
                // to centre the square on the handle point: with a size of 10 and a handle at
                // (570, 100), the square sits at (565, 95).
                _bezierOpePointLeft.SetValue(Canvas.LeftProperty, selRect.BezierOpePointLeft.X - _bezierPointWhith / 2);
                _bezierOpePointLeft.SetValue(Canvas.TopProperty, selRect.BezierOpePointLeft.Y - _bezierPointWhith / 2);
                // The rotation is set again about the centre for the current handle size.
                _bezierOpePointLeft.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);

                _bezierOpeLineLeft.Visibility = Visibility.Visible;
                _bezierOpePointLeft.Visibility = Visibility.Visible;

            }
            if (selRect.HorIdx < dispGridHorCount)
            {
                _bezierOpeLineRight.X1 = rectCenter.X;
                _bezierOpeLineRight.Y1 = rectCenter.Y;
                _bezierOpeLineRight.X2 = selRect.BezierOpePointRight.X;
                _bezierOpeLineRight.Y2 = selRect.BezierOpePointRight.Y;

                _bezierOpePointRight.SetValue(Canvas.LeftProperty, selRect.BezierOpePointRight.X - _bezierPointWhith / 2);
                _bezierOpePointRight.SetValue(Canvas.TopProperty, selRect.BezierOpePointRight.Y - _bezierPointWhith / 2);
                _bezierOpePointRight.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);

                _bezierOpeLineRight.Visibility = Visibility.Visible;
                _bezierOpePointRight.Visibility = Visibility.Visible;
            }

            if (selRect.VerIdx > 0)
            {
                _bezierOpeLineTop.X1 = rectCenter.X;
                _bezierOpeLineTop.Y1 = rectCenter.Y;
                _bezierOpeLineTop.X2 = selRect.BezierOpePointTop.X;
                _bezierOpeLineTop.Y2 = selRect.BezierOpePointTop.Y;

                _bezierOpePointTop.SetValue(Canvas.LeftProperty, selRect.BezierOpePointTop.X - _bezierPointWhith / 2);
                _bezierOpePointTop.SetValue(Canvas.TopProperty, selRect.BezierOpePointTop.Y - _bezierPointWhith / 2);
                _bezierOpePointTop.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);

                _bezierOpeLineTop.Visibility = Visibility.Visible;
                _bezierOpePointTop.Visibility = Visibility.Visible;
            }
            if (selRect.VerIdx < dispGridVerCount)
            {
                _bezierOpeLineBottom.X1 = rectCenter.X;
                _bezierOpeLineBottom.Y1 = rectCenter.Y;
                _bezierOpeLineBottom.X2 = selRect.BezierOpePointBottom.X;
                _bezierOpeLineBottom.Y2 = selRect.BezierOpePointBottom.Y;

                _bezierOpePointBottom.SetValue(Canvas.LeftProperty, selRect.BezierOpePointBottom.X - _bezierPointWhith / 2);
                _bezierOpePointBottom.SetValue(Canvas.TopProperty, selRect.BezierOpePointBottom.Y - _bezierPointWhith / 2);
                _bezierOpePointBottom.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);

                _bezierOpeLineBottom.Visibility = Visibility.Visible;
                _bezierOpePointBottom.Visibility = Visibility.Visible;
            }
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// ベジェ制御点の削除
        /// </summary>
        //-----------------------------------------------------------------------
        private void DeleteBezierOpePoint()
        {
            // 選択制御点は初期化
            _bezierOpePointIdx = 0;
            // Each highlight from GetSelectBezierOpePoint goes back to white, and line and handle
            // are hidden rather than removed. Before CreateBezierOpePoint has run, all four
            // squares are null and nothing is touched; a line is used whenever its square exists,
            // as CreateBezierOpePoint makes each pair together.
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


        //-----------------------------------------------------------------------
        /// <summary>
        /// マウスポインタのある制御点を取得
        /// </summary>
        /// <param name="selPoint"></param>
        //-----------------------------------------------------------------------
        private int GetSelectBezierOpePoint(Point selPoint)
        {
            // Returns the handle under selPoint: 0 none, 1 left, 2 top, 3 right, 4 bottom.
            int retValue = 0;

            // Returns 0 without touching any shape when the selection is not a single curved
            // point.
            if(selectedRectangles.Count != 1)
            {
                return 0;
            }

            RectIntersection selRect = selectedRectangles.ElementAt(0);

            if(!selRect.IsBezierEnable)
            {
                return 0;
            }

            double cellHorSize = (gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
            double cellVerSize = (gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;

            double startX = 0;
            double startY = 0;

            // All handles go back to white first, so only the handles hit by this call end up
            // highlighted.
            _bezierOpePointLeft.Fill = Brushes.White;
            _bezierOpePointRight.Fill = Brushes.White;
            _bezierOpePointTop.Fill = Brushes.White;
            _bezierOpePointBottom.Fill = Brushes.White;


            // The hit area is the axis-aligned square of side _bezierPointWhith centred on the
            // handle point, edges included, not the rotated diamond: with side 10 and a handle at
            // (570, 100), it spans 565 to 575 in X and 95 to 105 in Y.
            if (selRect.HorIdx > 0)
            {
                startX = selRect.BezierOpePointLeft.X - _bezierPointWhith / 2;
                startY = selRect.BezierOpePointLeft.Y - _bezierPointWhith / 2;
                if(startX <= selPoint.X && selPoint.X <= startX + _bezierPointWhith && startY <= selPoint.Y && selPoint.Y <= startY + _bezierPointWhith)
                {
                    retValue = 1;
                    _bezierOpePointLeft.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(117, 222, 255));
                }
            }

            if (selRect.HorIdx < dispGridHorCount)
            {
                startX = selRect.BezierOpePointRight.X - _bezierPointWhith / 2;
                startY = selRect.BezierOpePointRight.Y - _bezierPointWhith / 2;
                if (startX <= selPoint.X && selPoint.X <= startX + _bezierPointWhith && startY <= selPoint.Y && selPoint.Y <= startY + _bezierPointWhith)
                {
                    retValue = 3;
                    _bezierOpePointRight.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(117, 222, 255));
                }
            }

            // Tests run left, right, top, bottom, and each hit overwrites retValue, so if handles
            // overlap, the last one tested is returned while every handle that was hit is filled.
            if (selRect.VerIdx > 0)
            {
                startX = selRect.BezierOpePointTop.X - _bezierPointWhith / 2;
                startY = selRect.BezierOpePointTop.Y - _bezierPointWhith / 2;
                if (startX <= selPoint.X && selPoint.X <= startX + _bezierPointWhith && startY <= selPoint.Y && selPoint.Y <= startY + _bezierPointWhith)
                {
                    retValue = 2;
                    _bezierOpePointTop.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(117, 222, 255));
                }
            }
            if (selRect.VerIdx < dispGridVerCount)
            {
                startX = selRect.BezierOpePointBottom.X - _bezierPointWhith / 2;
                startY = selRect.BezierOpePointBottom.Y - _bezierPointWhith / 2;
                if (startX <= selPoint.X && selPoint.X <= startX + _bezierPointWhith && startY <= selPoint.Y && selPoint.Y <= startY + _bezierPointWhith)
                {
                    retValue = 4;
                    _bezierOpePointBottom.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(117, 222, 255));
                }
            }

            // The point's selection flag records whether any handle was hit.
            if (selRect.IsBezierEnable)
            {
                if (retValue > 0)
                {
                    selRect.IsBezierOpePointSelected = true;
                }
                else
                {
                    selRect.IsBezierOpePointSelected = false;
                }
            }

            return retValue;
        }

        #endregion

        #region 格子の探索

        // 戻り値 0：無し、1：単一格子、2:ヨコ格子、3:タテ格子、4:四角格子、5:図形格子
        private int GetMoveType(ref Point leftTop, ref Point rightBottom)
        {
            // Classifies the selection by its grid indexes, using the codes listed above, and
            // returns the bounding box of the selected indexes through leftTop and rightBottom,
            // with X for HorIdx and Y for VerIdx. selectedRectangles must hold at least one point,
            // since ElementAt(0) is read before the count is checked.
            int retval = 0;

            bool isEqualXAll = true;
            bool isEqualYAll = true;
            RectIntersection firstClickedRect = selectedRectangles.ElementAt(0);
            leftTop.X = firstClickedRect.HorIdx;
            leftTop.Y = firstClickedRect.VerIdx;
            rightBottom.X = firstClickedRect.HorIdx;
            rightBottom.Y = firstClickedRect.VerIdx;

            if (selectedRectangles.Count == 1)
            {
                retval = 1;
            }
            else if (selectedRectangles.Count > 1)
            {
                // The first point is compared with every other point, and the box is widened to
                // include each one.
                for (int i = 1; i < selectedRectangles.Count; i++)
                {
                    RectIntersection secondClickedRect = selectedRectangles.ElementAt(i);
                    if (firstClickedRect.HorIdx != secondClickedRect.HorIdx)
                        isEqualXAll = false;

                    if (firstClickedRect.VerIdx != secondClickedRect.VerIdx)
                        isEqualYAll = false;

                    if (leftTop.X > secondClickedRect.HorIdx)
                        leftTop.X = secondClickedRect.HorIdx;

                    if (leftTop.Y > secondClickedRect.VerIdx)
                        leftTop.Y = secondClickedRect.VerIdx;

                    if (rightBottom.X < secondClickedRect.HorIdx)
                        rightBottom.X = secondClickedRect.HorIdx;

                    if (rightBottom.Y < secondClickedRect.VerIdx)
                        rightBottom.Y = secondClickedRect.VerIdx;
                }

                // A single row is type 2 only if it has no gaps: points at HorIdx 1, 2 and 4 span
                // 4 - 1 + 1 = 4 columns but number only 3, so the result is 5.
                if (isEqualYAll)
                {
                    retval = 2;
                    if (rightBottom.X - leftTop.X + 1 != selectedRectangles.Count)
                        retval = 5;
                }
                else if (isEqualXAll)
                {
                    // The same test along a single column gives 3 or 5.
                    retval = 3;
                    if (rightBottom.Y - leftTop.Y + 1 != selectedRectangles.Count)
                        retval = 5;
                }
                else if ((rightBottom.X - leftTop.X + 1) * (rightBottom.Y - leftTop.Y + 1) == selectedRectangles.Count)
                {
                    // Reached when the selected count equals the box area; since every point lies
                    // in the box, distinct points then fill it, so columns 1 to 2 by rows 1 to 2
                    // need all four points.
                    retval = 4;
                }
                else
                {
                    retval = 5;
                }
            }
            return retval;
        }

        /// <summary>
        /// Copies the offsets of the first four points into the view model's four-corner values,
        /// scaled to real resolution by realScaleX and realScaleY. In the row-major order the grid
        /// is built in, elements 0 to 3 are left-top, right-top, left-bottom and right-bottom only
        /// when each row holds two points.
        /// </summary>
        private void Show4CornerOffset()
        {
            // _is4CornerNotify is true only while the eight view model values are being written,
            // and false again afterwards.
            _is4CornerNotify = true;

            Point leftTop = geoGridRectangles.ElementAt(0).GetOffSetPosition();
            Point rightTop = geoGridRectangles.ElementAt(1).GetOffSetPosition();
            Point leftBottom = geoGridRectangles.ElementAt(2).GetOffSetPosition();
            Point rightBottom = geoGridRectangles.ElementAt(3).GetOffSetPosition();

            //実解像度算出
            viewModel.FourCornerLTH = leftTop.X * realScaleX + 0.0000001;
            viewModel.FourCornerLTV = leftTop.Y * realScaleY + 0.0000001;
            viewModel.FourCornerRTH = rightTop.X * realScaleX + 0.0000001;
            viewModel.FourCornerRTV = rightTop.Y * realScaleY + 0.0000001;
            viewModel.FourCornerLBH = leftBottom.X * realScaleX + 0.0000001;
            viewModel.FourCornerLBV = leftBottom.Y * realScaleY + 0.0000001;
            viewModel.FourCornerRBH = rightBottom.X * realScaleX + 0.0000001;
            viewModel.FourCornerRBV = rightBottom.Y * realScaleY + 0.0000001;

            _is4CornerNotify = false;
        }

#endregion
    }
}
