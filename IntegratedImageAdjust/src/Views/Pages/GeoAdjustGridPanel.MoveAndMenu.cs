/*
 * Handles dragging and the context menu of the geometric adjustment grid page. During a mouse
 * move, DrawMovingGrids turns screen movement into moves of grid vertices: in Bezier mode it goes
 * through the native grid calculator, otherwise it shifts the view model's four corner values.
 * DrawMovingGridsBezier drags a single Bezier control handle. Both keep mouseMovePoint as the last
 * processed position, so each event applies only the increment since the previous one, scaled by
 * realScaleX and realScaleY before it reaches the native handle. Control handles are stored per
 * RectIntersection, and neighbors are found in geoGridRectangles in row-major order with
 * dispGridHorCount + 1 entries per row. The menu handlers zoom, set item enablement, lock or
 * unlock selected vertices, and reset them with an undo entry that records the state before and
 * after.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Controls;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.FMP;
using LorviZa.Models;
using Point = System.Windows.Point;

namespace LorviZa.Views.Pages
{

    /// <summary>
    /// GeoAdjustGridPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class GeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// 選択中のポイント算出
        /// </summary>
        private void CalcCurSelectedRect()
        {
            // Computes the row and column range of the selection from the rectangle names. The
            // minimum starts at 999 and the maximum at 0 so that the first parsed index replaces
            // both. With no selection the start stays 999 and the end stays 0.
            _selectedPointStartRow = 999;
            _selectedPointStartCol = 999;
            _selectedPointEndRow = 0;
            _selectedPointEndCol = 0;
            for (var i = 0; i < selectedRectangles.Count; i++)
            {
                // After prefixRectangle is removed, the name is split on underscores: field 1 is
                // the row and field 2 the column, so int.Parse throws on a name without that
                // shape. Example: selections at row/col (2,3) and (4,1) give start (2,1) and end
                // (4,3).
                var arr = selectedRectangles[i].Rectangle.Name.Replace(prefixRectangle, "").Split("_");
                var row = int.Parse(arr[1]);
                var col = int.Parse(arr[2]);
                if (row <= _selectedPointStartRow)
                {
                    _selectedPointStartRow = row;
                }
                if (row >= _selectedPointEndRow)
                {
                    _selectedPointEndRow = row;
                }
                if (col <= _selectedPointStartCol)
                {
                    _selectedPointStartCol = col;
                }
                if (col >= _selectedPointEndCol)
                {
                    _selectedPointEndCol = col;
                }

            }
        }


        // 座標移動処理
        private Point DrawMovingGrids(Point endPoint)
        {
            // Total movement since the mouse went down, computed before any clamping and returned
            // to the caller; the grid itself is moved only by the per-event increment below.
            var moveX = endPoint.X - mouseDownPoint.X;
            var moveY = endPoint.Y - mouseDownPoint.Y;

            // A limit equal to UInt32.MaxValue means no limit on that side. When the pointer
            // passes a recorded limit, that coordinate is pinned to the previous move point, which
            // makes this event's increment on that axis zero.
            if ((_limitXMin != UInt32.MaxValue && endPoint.X < _limitXMin) ||
                (_limitXMax != UInt32.MaxValue && endPoint.X > _limitXMax))
            {
                endPoint.X = mouseMovePoint.X;
            }

            if ((_limitYMin != UInt32.MaxValue && endPoint.Y < _limitYMin) ||
                ((_limitYMax != UInt32.MaxValue && endPoint.Y > _limitYMax)))
            {
                endPoint.Y = mouseMovePoint.Y;
            }

            // Increment since the previous move event; because mouseMovePoint is updated right
            // after, the next event measures from this position.
            var moveAreaX = endPoint.X - mouseMovePoint.X;
            var moveAreaY = endPoint.Y - mouseMovePoint.Y;
            mouseMovePoint = endPoint;

            var isLimitHor = false;
            var isLimitVer = false;
            // In Bezier mode the native grid manager moves the points; in the other mode the four
            // corner values in the view model are changed directly.
            if (_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE)
            {
                Point startPoint = new Point();
                Point endAreaPoint = new Point();
                // GetMoveType classifies the selection and fills startPoint and endAreaPoint; in
                // the calls below X is used as the column index and Y as the row index.
                var type = GetMoveType(ref startPoint, ref endAreaPoint );
                switch (type)
                {
                    case (int)GridMoveType.OnlyOneGrid://単一点移動
                        // The native move calls take the row before the column, with deltas
                        // converted from screen units by realScaleX and realScaleY. isLimitHor and
                        // isLimitVer come back true when the native side reports a limit on that
                        // axis.
                        _gridCalcNative.GridManager_MovePoint(_gridCalcHandle, (uint)startPoint.Y, (uint)startPoint.X, moveAreaX * realScaleX, moveAreaY * realScaleY,ref isLimitHor, ref isLimitVer);
                        break;
                    case (int)GridMoveType.SameHorGrid://横線移動
                        _gridCalcNative.GridManager_MoveLineHorMulti(_gridCalcHandle, (uint)startPoint.Y,
                                (uint)startPoint.X, (uint)endAreaPoint.X,
                                moveAreaX * realScaleX, moveAreaY * realScaleY, ref isLimitHor, ref isLimitVer);
                        break;
                    case (int)GridMoveType.SameVerGrid://縦線移動
                        _gridCalcNative.GridManager_MoveLineVerMulti(_gridCalcHandle, (uint)startPoint.Y,
                                (uint)endAreaPoint.Y, (uint)startPoint.X,
                                moveAreaX * realScaleX, moveAreaY * realScaleY, ref isLimitHor, ref isLimitVer);
                        break;
                    case (int)GridMoveType.RectArea://選択エリア移動
                        _gridCalcNative.GridManager_MoveAreaMulti(_gridCalcHandle, (uint)startPoint.Y,
                                (uint)endAreaPoint.Y, (uint)startPoint.X, (uint)endAreaPoint.X,
                                moveAreaX * realScaleX, moveAreaY * realScaleY,ref isLimitHor, ref isLimitVer);
                        break;
                    // Each selected vertex is moved on its own, passing VerIdx before HorIdx as in
                    // the other native move calls.
                    case (int)GridMoveType.DefectGrid:
                        foreach (var rect in selectedRectangles)
                        {
                            _gridCalcNative.GridManager_MovePoint(_gridCalcHandle, rect.VerIdx, rect.HorIdx,
                                 moveAreaX * realScaleX, moveAreaY * realScaleY, ref isLimitHor, ref isLimitVer);
                            // Records the previous pointer position as the limit on the side the
                            // pointer was moving toward, so further motion that way is clamped at
                            // the start of the next call.
                            if (isLimitHor)
                            {
                                if (moveAreaX > 0)
                                {
                                    _limitXMax = endPoint.X - moveAreaX;
                                }
                                else
                                {
                                    _limitXMin = endPoint.X - moveAreaX;
                                }
                            }

                            if (isLimitVer)
                            {
                                if (moveAreaY > 0)
                                {
                                    _limitYMax = endPoint.Y - moveAreaY;
                                }
                                else
                                {
                                    _limitYMin = endPoint.Y - moveAreaY;
                                }
                            }
                        }
                        break;

                }

                // Example: with the pointer moving from 100 to 105 and a horizontal limit
                // reported, moveAreaX is 5 and _limitXMax becomes 100. On the next event any X
                // above 100 is reset to the last move point, so no further horizontal motion is
                // applied.
                if (isLimitHor)
                {
                    if (moveAreaX > 0)
                    {
                        _limitXMax = endPoint.X - moveAreaX;
                    }
                    else
                    {
                        _limitXMin = endPoint.X - moveAreaX;
                    }
                }

                if (isLimitVer)
                {
                    if (moveAreaY > 0)
                    {
                        _limitYMax = endPoint.Y - moveAreaY;
                    }
                    else
                    {
                        _limitYMin = endPoint.Y - moveAreaY;
                    }
                }

            }
            else
            {
                //１つの頂点を選択して移動する処理
                var rect = selectedRectangles.ElementAt(0);
                // Only the first selected rectangle is used, so at least one must be selected.
                // HorIdx and VerIdx of 0 or 1 pick the left/right and top/bottom corner, whose H
                // and V values grow by the unscaled screen increment; other indices change
                // nothing.
                if (rect.HorIdx == 0 && rect.VerIdx == 0)
                {
                    viewModel.FourCornerLTH += moveAreaX;
                    viewModel.FourCornerLTV += moveAreaY;
                }
                else if (rect.HorIdx == 1 && rect.VerIdx == 0)
                {
                    viewModel.FourCornerRTH += moveAreaX;
                    viewModel.FourCornerRTV += moveAreaY;
                }
                else if (rect.HorIdx == 0 && rect.VerIdx == 1)
                {
                    viewModel.FourCornerLBH += moveAreaX;
                    viewModel.FourCornerLBV += moveAreaY;
                }
                else if (rect.HorIdx == 1 && rect.VerIdx == 1)
                {
                    viewModel.FourCornerRBH += moveAreaX;
                    viewModel.FourCornerRBV += moveAreaY;
                }
            }

            // Shifts the control handles of each unlocked selected vertex by the same increment;
            // outside Bezier mode the called method returns at once.
            for (var i = 0; i < selectedRectangles.Count; i++)
            {
                if (!selectedRectangles[i].Locked)
                {
                    DrawMovingGridsBezierByOpePoint(selectedRectangles[i], moveAreaX, moveAreaY);
                }
            }

            // Recomputes the native grid once, after all moves of this event.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
            // Returns the total drag from mouseDownPoint, not the clamped increment.
            return new Point(moveX, moveY);
        }

        /// <summary>
        /// Drags one Bezier control handle of the single selected vertex, chosen by
        /// _bezierOpePointIdx. mouseMovePoint advances on every call, even when the selection count
        /// is not one and nothing else happens.
        /// </summary>
        private void DrawMovingGridsBezier(Point endPoint)
        {
            var moveX = endPoint.X - mouseMovePoint.X;
            var moveY = endPoint.Y - mouseMovePoint.Y;
            mouseMovePoint = endPoint;
            if (selectedRectangles.Count == 1)
            {
                var rect = selectedRectangles.ElementAt(0);

                // Handle offsets sent to the native side are measured from this vertex center and
                // from the neighbor's center, then scaled to real units.
                var pos = GetCenterPoint(rect.Rectangle);

                switch (_bezierOpePointIdx)
                {
                    case (int)BezierOpePointIdx.Left:
                        {
                            // Moves the stored handle, the end of its guide line and its marker;
                            // the marker's top-left is offset by half of _bezierPointWhith so it
                            // sits centered on the handle.
                            rect.BezierOpePointLeft = new Point(rect.BezierOpePointLeft.X + moveX,
                                rect.BezierOpePointLeft.Y + moveY);
                            _bezierOpeLineLeft.X2 = rect.BezierOpePointLeft.X;
                            _bezierOpeLineLeft.Y2 = rect.BezierOpePointLeft.Y;

                            _bezierOpePointLeft.SetValue(Canvas.LeftProperty, rect.BezierOpePointLeft.X - _bezierPointWhith / 2d);
                            _bezierOpePointLeft.SetValue(Canvas.TopProperty, rect.BezierOpePointLeft.Y - _bezierPointWhith / 2d);
                            // geoGridRectangles is row-major with dispGridHorCount + 1 entries per
                            // row. Example: with dispGridHorCount 4, the left neighbor of the
                            // vertex at VerIdx 2, HorIdx 3 is at 2 * 5 + 2 = 12.
                            var tmpRect = geoGridRectangles
                                .ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) +
                                                 ((int)rect.HorIdx - 1));
                            var preRect = GetCenterPoint(tmpRect.Rectangle);

                            // A segment is named by its left or top vertex, here the neighbor at
                            // HorIdx - 1, with 0 for horizontal and 1 for vertical. The first
                            // offset pair is that vertex's right handle and the second is this
                            // vertex's left handle.
                            _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, rect.HorIdx - 1, rect.VerIdx, 0,
                                 (tmpRect.BezierOpePointRight.X - preRect.X) * realScaleX, 
                                 (tmpRect.BezierOpePointRight.Y - preRect.Y) * realScaleY, 
                                 (rect.BezierOpePointLeft.X - pos.X) * realScaleX, 
                                 (rect.BezierOpePointLeft.Y - pos.Y) * realScaleY);
                        }
                        break;
                    case (int)BezierOpePointIdx.Top:
                        {
                            rect.BezierOpePointTop = new Point(rect.BezierOpePointTop.X + moveX,
                                rect.BezierOpePointTop.Y + moveY);
                            _bezierOpeLineTop.X2 = rect.BezierOpePointTop.X;
                            _bezierOpeLineTop.Y2 = rect.BezierOpePointTop.Y;

                            _bezierOpePointTop.SetValue(Canvas.LeftProperty, rect.BezierOpePointTop.X - _bezierPointWhith / 2d);
                            _bezierOpePointTop.SetValue(Canvas.TopProperty, rect.BezierOpePointTop.Y - _bezierPointWhith / 2d);

                            // The top neighbor is one row back; the vertical segment is named by
                            // that upper vertex, and its bottom handle is given first.
                            var tmpRect = geoGridRectangles[((int)rect.VerIdx - 1) * (dispGridHorCount + 1) + (int)rect.HorIdx];
                            var preRect = GetCenterPoint(tmpRect.Rectangle);
                            _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, rect.HorIdx, rect.VerIdx - 1, 1,
                                 (tmpRect.BezierOpePointBottom.X - preRect.X) * realScaleX, 
                                 (tmpRect.BezierOpePointBottom.Y - preRect.Y) * realScaleY, 
                                 (rect.BezierOpePointTop.X - pos.X) * realScaleX, 
                                 (rect.BezierOpePointTop.Y - pos.Y) * realScaleY);
                        }
                        break;
                    case (int)BezierOpePointIdx.Right:
                        {
                            rect.BezierOpePointRight = new Point(rect.BezierOpePointRight.X + moveX,
                                rect.BezierOpePointRight.Y + moveY);
                            _bezierOpeLineRight.X2 = rect.BezierOpePointRight.X;
                            _bezierOpeLineRight.Y2 = rect.BezierOpePointRight.Y;

                            _bezierOpePointRight.SetValue(Canvas.LeftProperty, rect.BezierOpePointRight.X - _bezierPointWhith / 2d);
                            _bezierOpePointRight.SetValue(Canvas.TopProperty, rect.BezierOpePointRight.Y - _bezierPointWhith / 2d);

                            // For the right handle this vertex names the horizontal segment, so
                            // its own handle comes first and the right neighbor's left handle
                            // second.
                            var tmpRect = geoGridRectangles
                                .ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + ((int)rect.HorIdx + 1));
                            var preRect = GetCenterPoint(tmpRect.Rectangle);
                            _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 0,
                                 (rect.BezierOpePointRight.X - pos.X) * realScaleX, 
                                 (rect.BezierOpePointRight.Y - pos.Y) * realScaleY, 
                                 (tmpRect.BezierOpePointLeft.X - preRect.X) * realScaleX, 
                                 (tmpRect.BezierOpePointLeft.Y - preRect.Y) * realScaleY);
                        }
                        break;
                    case (int)BezierOpePointIdx.Bottom:
                        {
                            rect.BezierOpePointBottom = new Point(rect.BezierOpePointBottom.X + moveX,
                                rect.BezierOpePointBottom.Y + moveY);
                            _bezierOpeLineBottom.X2 = rect.BezierOpePointBottom.X;
                            _bezierOpeLineBottom.Y2 = rect.BezierOpePointBottom.Y;

                            _bezierOpePointBottom.SetValue(Canvas.LeftProperty, rect.BezierOpePointBottom.X - _bezierPointWhith / 2d);
                            _bezierOpePointBottom.SetValue(Canvas.TopProperty, rect.BezierOpePointBottom.Y - _bezierPointWhith / 2d);

                            // For the bottom handle this vertex names the vertical segment, paired
                            // with the lower neighbor's top handle.
                            var tmpRect =
                                geoGridRectangles[
                                    ((int)rect.VerIdx + 1) * (dispGridHorCount + 1) + (int)rect.HorIdx];
                            var preRect = GetCenterPoint(tmpRect.Rectangle);
                            _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 1,
                                 (rect.BezierOpePointBottom.X - pos.X) * realScaleX, 
                                 (rect.BezierOpePointBottom.Y - pos.Y) * realScaleY,
                                 (tmpRect.BezierOpePointTop.X - preRect.X) * realScaleX, 
                                 (tmpRect.BezierOpePointTop.Y - preRect.Y) * realScaleY);
                        }
                        break;
                }
                // The refresh runs only inside the single-selection branch.
                _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
            }
        }

        /// <summary>
        /// Translates the existing handles of a vertex by the given increment so they keep their
        /// offsets when the vertex moves. A handle exists on a side only where a neighbor exists,
        /// since columns run from 0 to dispGridHorCount and rows from 0 to dispGridVerCount.
        /// </summary>
        private void DrawMovingGridsBezierByOpePoint(RectIntersection rect, double moveX, double moveY)
        {
            // Returns without change outside Bezier mode, so callers can call it in any mode.
            if (_geoAdjMode != (int)GeoAdjustMode.BEZIER_MODE)
            {
                return;
            }
            RectIntersection tmpRect;

            var pos = GetCenterPoint(rect.Rectangle);

            Point preRect;
            // Left and top handles exist only from the second column or row on.
            if (rect.HorIdx > 0)
            {
                rect.BezierOpePointLeft = new Point(rect.BezierOpePointLeft.X + moveX,
                    rect.BezierOpePointLeft.Y + moveY);
                _bezierOpeLineLeft.X2 = rect.BezierOpePointLeft.X;
                _bezierOpeLineLeft.Y2 = rect.BezierOpePointLeft.Y;

                _bezierOpePointLeft.SetValue(Canvas.LeftProperty, rect.BezierOpePointLeft.X - _bezierPointWhith / 2d);
                _bezierOpePointLeft.SetValue(Canvas.TopProperty, rect.BezierOpePointLeft.Y - _bezierPointWhith / 2d);

                tmpRect = geoGridRectangles.ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + ((int)rect.HorIdx - 1));
                preRect = GetCenterPoint(tmpRect.Rectangle);

                // The segment is sent to the native side only when at least one of its two end
                // vertices has Bezier enabled; otherwise only the stored handle and its marker
                // move.
                if (rect.IsBezierEnable || tmpRect.IsBezierEnable)
                {
                    _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, rect.HorIdx - 1, rect.VerIdx, 0,
                        (tmpRect.BezierOpePointRight.X - preRect.X) * realScaleX, 
                        (tmpRect.BezierOpePointRight.Y - preRect.Y) * realScaleY, 
                        (rect.BezierOpePointLeft.X - pos.X) * realScaleX, 
                        (rect.BezierOpePointLeft.Y - pos.Y) * realScaleY);
                }
            }

            if (rect.VerIdx > 0)
            {
                rect.BezierOpePointTop = new Point(rect.BezierOpePointTop.X + moveX,
                                rect.BezierOpePointTop.Y + moveY);
                _bezierOpeLineTop.X2 = rect.BezierOpePointTop.X;
                _bezierOpeLineTop.Y2 = rect.BezierOpePointTop.Y;

                _bezierOpePointTop.SetValue(Canvas.LeftProperty, rect.BezierOpePointTop.X - _bezierPointWhith / 2d);
                _bezierOpePointTop.SetValue(Canvas.TopProperty, rect.BezierOpePointTop.Y - _bezierPointWhith / 2d);

                tmpRect = geoGridRectangles[((int)rect.VerIdx - 1) * (dispGridHorCount + 1) + (int)rect.HorIdx];
                preRect = GetCenterPoint(tmpRect.Rectangle);
                if (rect.IsBezierEnable || tmpRect.IsBezierEnable)
                {
                    _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, rect.HorIdx, rect.VerIdx - 1, 1,
                        (tmpRect.BezierOpePointBottom.X - preRect.X) * realScaleX,
                        (tmpRect.BezierOpePointBottom.Y - preRect.Y) * realScaleY,
                        (rect.BezierOpePointTop.X - pos.X) * realScaleX,
                        (rect.BezierOpePointTop.Y - pos.Y) * realScaleY);
                }
            }
                
            // Right and bottom handles exist only below the last column or row index.
            if (rect.HorIdx < dispGridHorCount)
            {
                rect.BezierOpePointRight = new Point(rect.BezierOpePointRight.X + moveX,
                    rect.BezierOpePointRight.Y + moveY);
                _bezierOpeLineRight.X2 = rect.BezierOpePointRight.X;
                _bezierOpeLineRight.Y2 = rect.BezierOpePointRight.Y;

                _bezierOpePointRight.SetValue(Canvas.LeftProperty, rect.BezierOpePointRight.X - _bezierPointWhith / 2d);
                _bezierOpePointRight.SetValue(Canvas.TopProperty, rect.BezierOpePointRight.Y - _bezierPointWhith / 2d);

                tmpRect = geoGridRectangles.ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + ((int)rect.HorIdx + 1));
                preRect = GetCenterPoint(tmpRect.Rectangle);
                if (rect.IsBezierEnable || tmpRect.IsBezierEnable)
                {
                    _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 0,
                        (rect.BezierOpePointRight.X - pos.X) * realScaleX,
                        (rect.BezierOpePointRight.Y - pos.Y) * realScaleY,
                        (tmpRect.BezierOpePointLeft.X - preRect.X) * realScaleX,
                        (tmpRect.BezierOpePointLeft.Y - preRect.Y) * realScaleY);
                }
            }
                
            if (rect.VerIdx < dispGridVerCount)
            {
                rect.BezierOpePointBottom = new Point(rect.BezierOpePointBottom.X + moveX,
                                rect.BezierOpePointBottom.Y + moveY);
                _bezierOpeLineBottom.X2 = rect.BezierOpePointBottom.X;
                _bezierOpeLineBottom.Y2 = rect.BezierOpePointBottom.Y;


                _bezierOpePointBottom.SetValue(Canvas.LeftProperty, rect.BezierOpePointBottom.X - _bezierPointWhith / 2d);
                _bezierOpePointBottom.SetValue(Canvas.TopProperty, rect.BezierOpePointBottom.Y - _bezierPointWhith / 2d);

                tmpRect = geoGridRectangles[((int)rect.VerIdx + 1) * (dispGridHorCount + 1) + (int)rect.HorIdx];
                preRect = GetCenterPoint(tmpRect.Rectangle);
                if (rect.IsBezierEnable || tmpRect.IsBezierEnable)
                {
                    _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 1,
                        (rect.BezierOpePointBottom.X - pos.X) * realScaleX,
                        (rect.BezierOpePointBottom.Y - pos.Y) * realScaleY,
                        (tmpRect.BezierOpePointTop.X - preRect.X) * realScaleX,
                        (tmpRect.BezierOpePointTop.Y - preRect.Y) * realScaleY);
                }
            }
        }

        /// <summary>
        /// Places each existing handle of a vertex one third of the way toward the neighbor's
        /// center. Example: a vertex center at (0,0) and a right neighbor center at (30,0) give a
        /// right handle at (10,0).
        /// </summary>
        private void CalcBezierOpePoint(RectIntersection rect)
        {
            if (_geoAdjMode != (int)GeoAdjustMode.BEZIER_MODE)
            {
                return;
            }

            RectIntersection tmpRect;
            var pos = GetCenterPoint(rect.Rectangle);

            if (rect.HorIdx > 0)
            {
                tmpRect = geoGridRectangles.ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + ((int)rect.HorIdx - 1));
                var preRect = GetCenterPoint(tmpRect.Rectangle);
                var vector = preRect - pos;
                rect.BezierOpePointLeft = pos + (vector / 3);

                // A neighbor without Bezier enabled gets its facing handle one third of the way
                // back toward this vertex, (20,0) in the example, so both handles lie evenly on
                // the straight line between the two centers. A neighbor with Bezier enabled keeps
                // its own handle.
                if (!tmpRect.IsBezierEnable)
                {
                    tmpRect.BezierOpePointRight = preRect - (vector / 3);
                }
            }

            if (rect.VerIdx > 0)
            {
                tmpRect = geoGridRectangles[((int)rect.VerIdx - 1) * (dispGridHorCount + 1) + (int)rect.HorIdx];
                var preRect = GetCenterPoint(tmpRect.Rectangle);
                var vector = preRect - pos;
                rect.BezierOpePointTop = pos + (vector / 3);
                if (!tmpRect.IsBezierEnable)
                {
                    tmpRect.BezierOpePointBottom = preRect - (vector / 3);
                }
            }
                
            if (rect.HorIdx < dispGridHorCount)
            {
                tmpRect = geoGridRectangles.ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + ((int)rect.HorIdx + 1));
                var preRect = GetCenterPoint(tmpRect.Rectangle);
                var vector = preRect - pos;
                rect.BezierOpePointRight = pos + (vector / 3);
                if (!tmpRect.IsBezierEnable)
                {
                    tmpRect.BezierOpePointLeft = preRect - (vector / 3);
                }
            }
                
            if (rect.VerIdx < dispGridVerCount)
            {
                tmpRect = geoGridRectangles[((int)rect.VerIdx + 1) * (dispGridHorCount + 1) + (int)rect.HorIdx];
                var preRect = GetCenterPoint(tmpRect.Rectangle);
                var vector = preRect - pos;
                rect.BezierOpePointBottom = pos + (vector / 3);
                if (!tmpRect.IsBezierEnable)
                {
                    tmpRect.BezierOpePointTop = preRect - (vector / 3);
                }
            }
        }

        #region コンテキストメニューイベント

        /// <summary>
        /// 拡大ボタンクリックイベント
        /// </summary>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Each click changes the scale by 0.01 and clamps it to the range 0.1 to 10. Example:
            // 9.995 becomes 10, not 10.005.
            viewModel.Scale = Math.Max(0.1, Math.Min(10, viewModel.Scale + 0.01));
        }

        /// <summary>
        /// 縮小ボタンクリックイベント
        /// </summary>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same step and range as zoom in. Example: 0.105 becomes 0.1.
            viewModel.Scale = Math.Max(0.1, Math.Min(10, viewModel.Scale - 0.01));
        }

        /// <summary>
        ///  scale値が変化された時、スクロールバー位置を補正する
        /// </summary>
        private void AdjustViewScrollPosition(double beforeScale, double afterScale)
        {
            // Keeps the same relative scroll position across a scale change, treating the content
            // extent as growing in proportion to the scale. An unchanged scale leaves the scroll
            // position alone.
            if (beforeScale == afterScale)
            {
                return;
            }
            double horizontalOffset = 0;
            double verticalOffset = 0;
            var horizontalRange = mainsv.ExtentWidth - mainsv.ViewportWidth; // 現スケール状態の見えてない領域範囲
            var futureHorizontalRange = mainsv.ExtentWidth * afterScale / beforeScale - mainsv.ViewportWidth; // 拡大後の見えてない領域範囲
            if (horizontalRange > 0 && futureHorizontalRange > 0)
            {
                // Example: extent 2000, viewport 1000 and offset 500 going from scale 1 to scale 2
                // give a future range of 3000 and an offset of 500 * 3000 / 1000 = 1500, still
                // half of the hidden range.
                horizontalOffset = mainsv.HorizontalOffset * futureHorizontalRange / horizontalRange;
            }
            else if (futureHorizontalRange > 0)
            {
                // When nothing was hidden before, the new view is centered; when nothing will be
                // hidden, the offset stays 0.
                horizontalOffset = futureHorizontalRange * 0.5;
            }
            var verticalRange = mainsv.ExtentHeight - mainsv.ViewportHeight; // 現スケール状態の見えてない領域範囲
            var futureVerticalRange = mainsv.ExtentHeight * afterScale / beforeScale - mainsv.ViewportHeight; // 縮小後の見えてない領域範囲
            // The vertical offset follows the same rule as the horizontal one.
            if (verticalRange > 0 && futureVerticalRange > 0)
            {
                verticalOffset = mainsv.VerticalOffset * futureVerticalRange / verticalRange;
            }
            else if (futureVerticalRange > 0)
            {
                verticalOffset = futureVerticalRange * 0.5;
            }
            mainsv.ScrollToHorizontalOffset(horizontalOffset);
            mainsv.ScrollToVerticalOffset(verticalOffset);
        }



        /// <summary>
        /// コンソールコンテキストメニューが表示される時のイベントハンドラー
        /// </summary>
        private void preContextMenuShow(object sender, RoutedEventArgs e)
        {
            // With geometric adjustment off, all selection-dependent items and the horizontal and
            // vertical items are disabled.
            if (!_geoEnable)
            {
                viewModel.HasSelected = false;

                viewModel.BezierEnable = false;
                viewModel.BezierDisable = false;

                viewModel.IsHorizontalEnable = false;
                viewModel.IsVerticalEnable = false;
                return;
            }

            if (selectedRectangles.Count > 0)
            {
                viewModel.HasSelected = true;
                viewModel.BezierEnable = false;
                viewModel.BezierDisable = false;
                // Bezier on and off items are offered only in Bezier mode while
                // dispOpeHorGridCount is below 33 and dispOpeVerGridCount below 19. With a mixed
                // selection both become true, since each rectangle sets one or the other.
                if(_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE && dispOpeHorGridCount < 33 && dispOpeVerGridCount < 19)
                {
                    foreach (var rect in selectedRectangles)
                    {
                        if (!rect.IsBezierEnable)
                        {
                            viewModel.BezierEnable = true;
                        }
                        else
                        {
                            viewModel.BezierDisable = true;
                        }
                    }
                }

            }
            else
            {
                viewModel.HasSelected = false;
                viewModel.BezierEnable = false;
                viewModel.BezierDisable = false;
            }

            // Horizontal and vertical items are enabled whenever geometric adjustment is on, with
            // or without a selection.
            viewModel.IsHorizontalEnable = true;
            viewModel.IsVerticalEnable = true;
        }

        /// <summary>
        /// ロック
        /// </summary>
        private void lock_MouseDown(object sender, RoutedEventArgs e)
        {
            // DrawMovingGrids checks Locked before it shifts a vertex's control handles.
            foreach (var rect in selectedRectangles)
            {
                rect.Locked = true;
            }
        }

        /// <summary>
        /// アンロック
        /// </summary>
        private void unlock_MouseDown(object sender, RoutedEventArgs e)
        {
            // Clears the flag set by the lock item, only for the currently selected rectangles.
            foreach (var rect in selectedRectangles)
            {
                rect.Locked = false;
            }
        }

        /// <summary>
        /// グリッド頂点を初期化イベント
        /// </summary>
        private void reset_MouseDown(object sender, RoutedEventArgs e)
        {
            // This undo object gets the state before the reset (true) here and the state after
            // (false) at the end, and it is added only after UndoUtils.UnLock.
            var undo = new Models.UndoGeoResetGridPoint();
            undo.OwnerUIParts = this;
            CollectUndoPointsInfo(undo, true);
            // UndoUtils stays locked for the whole reset and is unlocked just before the entry is
            // added.
            UndoUtils.Lock();

            DeleteBezierOpePoint();

            _isUpdateCursor = true;
            // In brick mode the four corner values are reloaded from the warp adjustment data,
            // then the first selected corner is set to 1e-07 in both directions, so at least one
            // rectangle must be selected. Other modes reset each selected vertex instead.
            if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE)
            {
                var geoWarpAdjData = GetGeoWarpAdjData();
                viewModel.FourCornerLTH = geoWarpAdjData.FourCornerUL_H;
                viewModel.FourCornerLTV = geoWarpAdjData.FourCornerUL_V;
                viewModel.FourCornerRTH = geoWarpAdjData.FourCornerUR_H;
                viewModel.FourCornerRTV = geoWarpAdjData.FourCornerUR_V;
                viewModel.FourCornerLBH = geoWarpAdjData.FourCornerBL_H;
                viewModel.FourCornerLBV = geoWarpAdjData.FourCornerBL_V;
                viewModel.FourCornerRBH = geoWarpAdjData.FourCornerBR_H;
                viewModel.FourCornerRBV = geoWarpAdjData.FourCornerBR_V;
                var rect = selectedRectangles.ElementAt(0);
                if (rect.HorIdx == 0 && rect.VerIdx == 0)
                {
                    viewModel.FourCornerLTH = 1e-07;
                    viewModel.FourCornerLTV = 1e-07;
                }
                else if (rect.HorIdx == 1 && rect.VerIdx == 0)
                {
                    viewModel.FourCornerRTH = 1e-07;
                    viewModel.FourCornerRTV = 1e-07;
                }
                else if (rect.HorIdx == 0 && rect.VerIdx == 1)
                {
                    viewModel.FourCornerLBH = 1e-07;
                    viewModel.FourCornerLBV = 1e-07;
                }
                else if (rect.HorIdx == 1 && rect.VerIdx == 1)
                {
                    viewModel.FourCornerRBH = 1e-07;
                    viewModel.FourCornerRBV = 1e-07;
                }

                // Only selection flags are cleared here; the selection lists themselves are
                // emptied after both branches.
                for (var i = 0; i < selectedRectangles.Count; i++)
                {
                    selectedRectangles[i].Selected = false;
                    selectedRectangles[i].IsBezierOpePointSelected = false;
                }
            }
            else
            {
                for (var i = 0; i < selectedRectangles.Count; i++)
                {
                    selectedRectangles[i].Selected = false;
                    selectedRectangles[i].IsBezierOpePointSelected = false;

                    // Each vertex's rectangle is put back by ResetPosition, and its center minus
                    // the padding, scaled to real units, is sent as the vertex position. This call
                    // takes HorIdx before VerIdx, unlike the native move calls.
                    selectedRectangles[i].ResetPosition();

                    var ractTmp = selectedRectangles[i].Rectangle;
                    var centerPoint = GetCenterPoint(ractTmp);

                    _gridCalcNative.GridManager_SetGridPointPosition(_gridCalcHandle,
                        selectedRectangles[i].HorIdx, selectedRectangles[i].VerIdx,
                         (centerPoint.X - paddingLeft) * realScaleX,
                          (centerPoint.Y - paddingTop) * realScaleY);
                }

                // Handles are rebuilt only after every selected vertex has been reset, so
                // CalcBezierOpePoint sees the reset centers of selected neighbors as well.
                _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

                for (var i = 0; i < selectedRectangles.Count; i++)
                {
                    CalcBezierOpePoint(selectedRectangles[i]);
                    // A zero increment leaves the new handles where they are but sends the
                    // segments that have Bezier enabled to the native side.
                    DrawMovingGridsBezierByOpePoint(selectedRectangles[i], 0, 0);
                }
                _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
            }

            // Clearing both lists after the loops leaves nothing selected for the next operation.
            selectedRectangles.Clear();
            selectedPoints.Clear();

            // The native grid is pointed at manual_Geo.obj in the current FMP output's space
            // before the data is sent to the output chosen by FmpOutputIndex and ShowCoordinate is
            // called.
            _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(viewModel.CurrentFmpOutput) + $"manual_Geo.obj");
            SendGeoObjData(_outputIndex, _gridCalcHandle, viewModel.IiaFmpDevice.IFmpOutputList.ElementAt(viewModel.FmpOutputIndex).IFmpOutput);
            ShowCoordinate();

            //Redo用
            CollectUndoPointsInfo(undo, false);
            UndoUtils.UnLock();
            UndoUtils.Add(undo);
        }


        #endregion

    }
}
