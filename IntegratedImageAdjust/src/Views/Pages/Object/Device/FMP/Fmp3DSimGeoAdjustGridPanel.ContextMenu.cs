/*
 * Moves and recomputes Bezier handles for grid points, and runs the grid panel's context-menu
 * actions: zoom, menu-item flags, lock/unlock, reset and vertical flip. Grid points are stored
 * row-major in geoGridRectangles, and neighbours are found by index arithmetic on the row width.
 * Each handle edit updates two things: the canvas shapes that display it, and the native grid
 * calculator reached through _gridCalcHandle, which receives canvas offsets multiplied by
 * realScaleX/realScaleY. View-model values are read, written and invoked by name through the
 * reflection helpers in Utilities. Reset and flip each add an undo entry, and reset also snapshots
 * point state before and after its changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.ViewModels;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    public partial class Fmp3DSimGeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// Bezierオペレーションポイントを移動して、線を書く
        /// </summary>
        private void DrawMovingGridsBezierByOpePoint(RectIntersection rect, double moveX, double moveY)
        {
            // Handles exist only when _geoAdjMode is 1; in any other mode nothing moves and the
            // native grid is left untouched.
            if (_geoAdjMode != 1)
            {
                return;
            }

            RectIntersection rectLeft;
            RectIntersection rectRight;
            RectIntersection rectTop;
            RectIntersection rectBottom;
            // This rectangle's centre is the origin for this point's handle offsets; each
            // neighbour's offset is taken from that neighbour's own centre.
            Point centerPoint = GetCenterPoint(rect.Rectangle);
            Point tempPoint;

            // A left handle exists only when there is a column to the left, so points in column 0
            // get no left handle and no left edge.
            if (rect.HorIdx > 0)
            {
                // The whole Point is replaced because Point is a value type; its X and Y cannot be
                // changed in place through the property.
                rect.BezierOpePointLeft = new Point(rect.BezierOpePointLeft.X + moveX,
                    rect.BezierOpePointLeft.Y + moveY);
                // Only the X2/Y2 end of the shared left guide line is moved to follow the handle.
                _bezierOpeLineLeft.X2 = rect.BezierOpePointLeft.X;
                _bezierOpeLineLeft.Y2 = rect.BezierOpePointLeft.Y;
                // The marker is placed by its top-left corner, so half of _bezierPointWhith is
                // subtracted to centre it on the handle; e.g. a handle at (200,150) with width 10
                // gives Left 195 and Top 145.
                _bezierOpePointLeft.SetValue(Canvas.LeftProperty,
                    rect.BezierOpePointLeft.X - (_bezierPointWhith / 2));
                _bezierOpePointLeft.SetValue(Canvas.TopProperty,
                    rect.BezierOpePointLeft.Y - (_bezierPointWhith / 2));

                // Row-major lookup: with dispGridHorCount 4, each row holds 5 points, so HorIdx 2,
                // VerIdx 1 is index 1*5+2 = 7 and its left neighbour is 6.
                rectLeft = geoGridRectangles.ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + (int)rect.HorIdx - 1);
                tempPoint = GetCenterPoint(rectLeft.Rectangle);
                // The edge is sent as a curve if either end has Bezier enabled, so one curved
                // point also bends the edges it shares with plain neighbours.
                if (rect.IsBezierEnable || rectLeft.IsBezierEnable)
                {
                    // A horizontal edge is keyed by its left endpoint (HorIdx-1) and direction 0;
                    // the first offset pair is the left point's right handle and the second is
                    // this point's left handle, each measured from its own centre.
                    _gridCalcNative?.GridManager_SetSmoothLine(_gridCalcHandle,
                        rect.HorIdx - 1,
                        rect.VerIdx,
                        0,
                        (rectLeft.BezierOpePointRight.X - tempPoint.X) * realScaleX,
                        (rectLeft.BezierOpePointRight.Y - tempPoint.Y) * realScaleY,
                        (rect.BezierOpePointLeft.X - centerPoint.X) * realScaleX,
                        (rect.BezierOpePointLeft.Y - centerPoint.Y) * realScaleY
                        );
                }
            }
            // The top handle and the vertical edge to the row above follow the same steps as the
            // left case.
            if (rect.VerIdx > 0)
            {
                rect.BezierOpePointTop = new Point(rect.BezierOpePointTop.X + moveX,
rect.BezierOpePointTop.Y + moveY);
                _bezierOpeLineTop.X2 = rect.BezierOpePointTop.X;
                _bezierOpeLineTop.Y2 = rect.BezierOpePointTop.Y;
                _bezierOpePointTop.SetValue(Canvas.LeftProperty,
                    rect.BezierOpePointTop.X - (_bezierPointWhith / 2));
                _bezierOpePointTop.SetValue(Canvas.TopProperty,
                    rect.BezierOpePointTop.Y - (_bezierPointWhith / 2));

                // The point directly above is one full row earlier, dispGridHorCount+1 indices
                // back.
                rectTop = geoGridRectangles.ElementAt((int)(rect.VerIdx - 1) * (dispGridHorCount + 1) + (int)rect.HorIdx);
                tempPoint = GetCenterPoint(rectTop.Rectangle);
                if (rect.IsBezierEnable || rectTop.IsBezierEnable)
                {
                    // Vertical edges use direction 1 and are keyed by the upper endpoint, so the
                    // upper point's bottom handle comes first.
                    _gridCalcNative?.GridManager_SetSmoothLine(_gridCalcHandle,
                        rect.HorIdx,
                        rect.VerIdx - 1,
                        1,
                        (rectTop.BezierOpePointBottom.X - tempPoint.X) * realScaleX,
                        (rectTop.BezierOpePointBottom.Y - tempPoint.Y) * realScaleY,
                        (rect.BezierOpePointTop.X - centerPoint.X) * realScaleX,
                        (rect.BezierOpePointTop.Y - centerPoint.Y) * realScaleY
                        );
                }
            }
            // The last column (HorIdx equal to dispGridHorCount) has no right neighbour and so no
            // right handle.
            if (rect.HorIdx < dispGridHorCount)
            {
                rect.BezierOpePointRight = new Point(rect.BezierOpePointRight.X + moveX,
rect.BezierOpePointRight.Y + moveY);
                _bezierOpeLineRight.X2 = rect.BezierOpePointRight.X;
                _bezierOpeLineRight.Y2 = rect.BezierOpePointRight.Y;
                _bezierOpePointRight.SetValue(Canvas.LeftProperty,
                    rect.BezierOpePointRight.X - (_bezierPointWhith / 2));
                _bezierOpePointRight.SetValue(Canvas.TopProperty,
                    rect.BezierOpePointRight.Y - (_bezierPointWhith / 2));

                rectRight = geoGridRectangles.ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + (int)rect.HorIdx + 1);
                tempPoint = GetCenterPoint(rectRight.Rectangle);
                if (rect.IsBezierEnable || rectRight.IsBezierEnable)
                {
                    // Here this point is the left endpoint, so its own right handle is the first
                    // offset pair and the neighbour's left handle is the second.
                    _gridCalcNative?.GridManager_SetSmoothLine(_gridCalcHandle,
                        rect.HorIdx,
                        rect.VerIdx,
                        0,
                        (rect.BezierOpePointRight.X - centerPoint.X) * realScaleX,
                        (rect.BezierOpePointRight.Y - centerPoint.Y) * realScaleY,
                        (rectRight.BezierOpePointLeft.X - tempPoint.X) * realScaleX,
                        (rectRight.BezierOpePointLeft.Y - tempPoint.Y) * realScaleY
                        );
                }
            }
            // The bottom row (VerIdx equal to dispGridVerCount) has no lower neighbour.
            if (rect.VerIdx < dispGridVerCount)
            {
                rect.BezierOpePointBottom = new Point(rect.BezierOpePointBottom.X + moveX,
rect.BezierOpePointBottom.Y + moveY);
                _bezierOpeLineBottom.X2 = rect.BezierOpePointBottom.X;
                _bezierOpeLineBottom.Y2 = rect.BezierOpePointBottom.Y;
                _bezierOpePointBottom.SetValue(Canvas.LeftProperty,
                    rect.BezierOpePointBottom.X - (_bezierPointWhith / 2));
                _bezierOpePointBottom.SetValue(Canvas.TopProperty,
                    rect.BezierOpePointBottom.Y - (_bezierPointWhith / 2));

                rectBottom = geoGridRectangles.ElementAt(
                    (int)(rect.VerIdx + 1) * (dispGridHorCount + 1) + (int)rect.HorIdx);
                tempPoint = GetCenterPoint(rectBottom.Rectangle);
                if (rect.IsBezierEnable || rectBottom.IsBezierEnable)
                {
                    // This point is the upper endpoint here, so the edge is keyed by its own
                    // indices with direction 1.
                    _gridCalcNative?.GridManager_SetSmoothLine(_gridCalcHandle,
                        rect.HorIdx,
                        rect.VerIdx,
                        1,
                        (rect.BezierOpePointBottom.X - centerPoint.X) * realScaleX,
                        (rect.BezierOpePointBottom.Y - centerPoint.Y) * realScaleY,
                        (rectBottom.BezierOpePointTop.X - tempPoint.X) * realScaleX,
                        (rectBottom.BezierOpePointTop.Y - tempPoint.Y) * realScaleY
                        );
                }
            }
        }

        /// <summary>
        /// Bezierオペレーションポイントを計算する
        /// </summary>
        private void CalcBezierOpePoint(RectIntersection rect)
        {
            // Uses the same Bezier-mode guard as the drawing method, so the handles are left as
            // they are in other modes.
            if (_geoAdjMode != 1)
            {
                return;
            }

            RectIntersection rectLeft;
            RectIntersection rectRight;
            RectIntersection rectTop;
            RectIntersection rectBottom;
            // Cell size is the inner canvas size divided by the cell count; e.g. width 1000,
            // padding 50 on each side and dispGridHorCount 9 give 900/9 = 100, so handles sit 25
            // from a centre. A count of 0 gives Infinity.
            double gridWidth = (gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
            double gridHeight = (gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;

            // Every existing handle of this point is laid straight out from its centre along the
            // grid axis, a quarter cell away, so any curve it had is discarded.
            Point center = GetCenterPoint(rect.Rectangle);
            Point tempPoint;

            if (rect.HorIdx > 0)
            {
                rectLeft = geoGridRectangles.ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + (int)rect.HorIdx - 1);
                tempPoint = GetCenterPoint(rectLeft.Rectangle);
                rect.BezierOpePointLeft = new Point(center.X - gridWidth / 4, center.Y);
                // The neighbour's facing handle is reset only if that neighbour is not
                // Bezier-enabled, so a curved neighbour keeps its shape while a plain one gets a
                // straight default on the shared edge.
                if (!rectLeft.IsBezierEnable)
                {
                    rectLeft.BezierOpePointRight = new Point(tempPoint.X + gridWidth / 4, tempPoint.Y);
                }
            }
            if (rect.VerIdx > 0)
            {
                rectTop = geoGridRectangles.ElementAt((int)(rect.VerIdx - 1) * (dispGridHorCount + 1) + (int)rect.HorIdx);
                tempPoint = GetCenterPoint(rectTop.Rectangle);
                // Vertical handles use gridHeight; canvas Y grows downward, so the top handle has
                // the smaller Y.
                rect.BezierOpePointTop = new Point(center.X, center.Y - gridHeight / 4);
                if (!rectTop.IsBezierEnable)
                {
                    rectTop.BezierOpePointBottom = new Point(tempPoint.X, tempPoint.Y + gridHeight / 4);
                }
            }
            if (rect.HorIdx < dispGridHorCount)
            {
                rectRight = geoGridRectangles.ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + (int)rect.HorIdx + 1);
                tempPoint = GetCenterPoint(rectRight.Rectangle);
                rect.BezierOpePointRight = new Point(center.X + gridWidth / 4, center.Y);
                if (!rectRight.IsBezierEnable)
                {
                    rectRight.BezierOpePointLeft = new Point(tempPoint.X - gridWidth / 4, tempPoint.Y);
                }
            }
            // Points in the last row (VerIdx equal to dispGridVerCount) have no bottom handle.
            if (rect.VerIdx < dispGridVerCount)
            {
                rectBottom = geoGridRectangles.ElementAt((int)(rect.VerIdx + 1) * (dispGridHorCount + 1) + (int)rect.HorIdx);
                tempPoint = GetCenterPoint(rectBottom.Rectangle);
                rect.BezierOpePointBottom = new Point(center.X, center.Y + gridHeight / 4);
                if (!rectBottom.IsBezierEnable)
                {
                    rectBottom.BezierOpePointTop = new Point(tempPoint.X, tempPoint.Y - gridHeight / 4);
                }
            }
        }

        /// <summary>
        /// Reads Scale by name, adds 0.01 and clamps the result to 0.1–10; at 10 a click leaves it
        /// at 10.
        /// </summary>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // The cast unboxes the value, so Scale must hold a double.
            double zoomScale = (double)Utilities.Utilities.GetFieldValueByName(viewModel, "Scale"), scale;

            scale = Math.Max(0.1, Math.Min(10, zoomScale + 0.01));

            Utilities.Utilities.SetFieldValueByName(viewModel, "Scale", scale);
        }

        /// <summary>
        /// Mirrors zoom-in by subtracting 0.01; at 0.1 the value stays at 0.1.
        /// </summary>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            double zoomScale = (double)Utilities.Utilities.GetFieldValueByName(viewModel, "Scale"), scale;

            scale = Math.Max(0.1, Math.Min(10, zoomScale - 0.01));

            Utilities.Utilities.SetFieldValueByName(viewModel, "Scale", scale);
        }

        /// <summary>
        /// Sets the view-model flags that enable the context-menu items, computed from the current
        /// selection just before the menu opens.
        /// </summary>
        private void preContextMenuShow(object sender, RoutedEventArgs e)
        {
            // When GeoEnable is false, every item flag is cleared whatever is selected.
            if (!(bool)Utilities.Utilities.GetFieldValueByName(viewModel, "GeoEnable"))
            {
                Utilities.Utilities.SetFieldValueByName(viewModel, "HasSelected", false);
                Utilities.Utilities.SetFieldValueByName(viewModel, "BezierEnable", false);
                Utilities.Utilities.SetFieldValueByName(viewModel, "BezierDisable", false);
                Utilities.Utilities.SetFieldValueByName(viewModel, "IsHorizontalEnable", false);
                Utilities.Utilities.SetFieldValueByName(viewModel, "IsVerticalEnable", false);
            }
            else
            {
                if (selectedRectangles.Count > 0)
                {
                    Utilities.Utilities.SetFieldValueByName(viewModel, "HasSelected", true);
                    Utilities.Utilities.SetFieldValueByName(viewModel, "BezierEnable", false);
                    Utilities.Utilities.SetFieldValueByName(viewModel, "BezierDisable", false);
                    // The Bezier toggle items are offered only in mode 1, and only while
                    // dispOpeHorGridCount is below 33 and dispOpeVerGridCount is below 19.
                    if (_geoAdjMode == 1)
                    {
                        if (dispOpeHorGridCount < 33 && dispOpeVerGridCount < 19)
                        {
                            // The loop only ever turns flags on, so a mixed selection enables both
                            // the enable and disable items, while a uniform selection enables just
                            // one.
                            foreach (RectIntersection rect in selectedRectangles)
                            {
                                if (!rect.IsBezierEnable)
                                {
                                    Utilities.Utilities.SetFieldValueByName(viewModel, "BezierEnable", true);
                                }
                                else
                                {
                                    Utilities.Utilities.SetFieldValueByName(viewModel, "BezierDisable", true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Utilities.Utilities.SetFieldValueByName(viewModel, "HasSelected", false);
                    Utilities.Utilities.SetFieldValueByName(viewModel, "BezierEnable", false);
                    Utilities.Utilities.SetFieldValueByName(viewModel, "BezierDisable", false);
                }
                // The horizontal and vertical items are enabled whenever GeoEnable is true, with
                // or without a selection.
                Utilities.Utilities.SetFieldValueByName(viewModel, "IsHorizontalEnable", true);
                Utilities.Utilities.SetFieldValueByName(viewModel, "IsVerticalEnable", true);
            }
        }

        /// <summary>
        /// Marks each selected point as Locked; the selection itself is kept, and an empty
        /// selection changes nothing.
        /// </summary>
        private void lock_MouseDown(object sender, RoutedEventArgs e)
        {
            foreach (RectIntersection rect in selectedRectangles)
            {
                rect.Locked = true;
            }
        }

        /// <summary>
        /// Clears Locked on each selected point and keeps the selection.
        /// </summary>
        private void unlock_MouseDown(object sender, RoutedEventArgs e)
        {
            foreach (RectIntersection rect in selectedRectangles)
            {
                rect.Locked = false;
            }
        }

        /// <summary>
        /// Returns the selected points to their default state and records the whole change as one
        /// undo entry.
        /// </summary>
        private void reset_MouseDown(object sender, RoutedEventArgs e)
        {
            UndoGeoResetGridPoint undo = new UndoGeoResetGridPoint();
            undo.OwnerUIParts = this;
            // Captures point state into the undo entry before anything changes; the matching call
            // with false after all changes completes the entry.
            CollectUndoPointsInfo(undo, true);

            // Every change below is made between UndoUtils.Lock and UnLock, and the entry is added
            // only after UnLock.
            UndoUtils.Lock();

            // Handle markers are removed first because the selection they belong to is cleared
            // below.
            DeleteBezierOpePoint();
            _isUpdateCursor = true;
            if (_geoAdjMode == 0)
            {
                // In mode 0 all eight corner values are reloaded from GetGeoWarpAdjData, then the
                // corner chosen below is overwritten.
                WarpAdjustData geoData = GetGeoWarpAdjData();
                Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLTH", geoData.FourCornerUL_H);
                Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLTV", geoData.FourCornerUL_V);
                Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRTH", geoData.FourCornerUR_H);
                Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRTV", geoData.FourCornerUR_V);
                Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLBH", geoData.FourCornerBL_H);
                Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLBV", geoData.FourCornerBL_V);
                Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRBH", geoData.FourCornerBR_H);
                Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRBV", geoData.FourCornerBR_V);
                // Only the first selected rectangle decides which corner is written, by its
                // HorIdx/VerIdx pair. ElementAt(0) throws on an empty selection, so reset expects
                // at least one selected point.
                RectIntersection rect = selectedRectangles.ElementAt(0);
                if (rect.HorIdx == 0 && rect.VerIdx == 0)
                {
                    // The same fixed value is written to both components of the chosen corner.
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLTH", 0.0000001);
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLTV", 0.0000001);
                }
                else if (rect.HorIdx == 1 && rect.VerIdx == 0)
                {
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRTH", 0.0000001);
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRTV", 0.0000001);
                }
                else if (rect.HorIdx == 0 && rect.VerIdx == 1)
                {
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLBH", 0.0000001);
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLBV", 0.0000001);
                }
                else if (rect.HorIdx == 1 && rect.VerIdx == 1)
                {
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRBH", 0.0000001);
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRBV", 0.0000001);
                }
                for (int i = 0; i < selectedRectangles.Count; i++)
                {
                    selectedRectangles[i].Selected = false;
                    selectedRectangles[i].IsBezierOpePointSelected = false;
                }
            }
            else
            {
                // Other modes reset each selected point's position and push it to the native grid.
                for (int i = 0; i < selectedRectangles.Count; i++)
                {
                    selectedRectangles[i].Selected = false;
                    selectedRectangles[i].IsBezierOpePointSelected = false;
                    selectedRectangles[i].ResetPosition();

                    var rect = selectedRectangles[i].Rectangle;
                    var centerPoint = GetCenterPoint(rect);
                    // Native positions are measured from the inner canvas origin: padding is
                    // removed, then the result is scaled; e.g. centre X 150, paddingLeft 50 and
                    // realScaleX 2 give 200.
                    _gridCalcNative?.GridManager_SetGridPointPosition(_gridCalcHandle, 
                        selectedRectangles[i].HorIdx, 
                        selectedRectangles[i].VerIdx, 
                        (centerPoint.X - paddingLeft) * realScaleX, 
                        (centerPoint.Y - paddingTop) * realScaleY
                    );
                }

                // The refresh runs once, after all positions are set and before the handles are
                // rebuilt.
                _gridCalcNative?.GridManager_RefreshAllPoint(_gridCalcHandle);

                // Handles are rebuilt from the reset positions; a zero move makes the draw method
                // redraw the guides and resend the edges without shifting any handle.
                for (int i = 0; i < selectedRectangles.Count; i++)
                {
                    CalcBezierOpePoint(selectedRectangles[i]);
                    DrawMovingGridsBezierByOpePoint(selectedRectangles[i], 0, 0);
                }

                // A second refresh takes in the smooth lines just sent.
                _gridCalcNative?.GridManager_RefreshAllPoint(_gridCalcHandle);
            }
            // Both branches have already cleared each Selected flag, so emptying the lists keeps
            // them in step with the flags.
            selectedRectangles.Clear();
            selectedPoints.Clear();
            // The view model's SendGeoWarpData is invoked by name, and then the coordinate display
            // is refreshed.
            Utilities.Utilities.InvokeMethod(viewModel, "SendGeoWarpData", null);
            ShowCoordinate();

            // Captures the after-state, so one undo entry spans the whole reset.
            CollectUndoPointsInfo(undo, false);

            UndoUtils.UnLock();

            UndoUtils.Add(undo);
        }

        /// <summary>
        /// Flips selection and Bezier data top to bottom, rebuilds the selection lists from the
        /// flipped flags, then calls FlipVer and adds an undo entry that has no before/after
        /// snapshots.
        /// </summary>
        private void flipVertical_MouseDown(object sender, RoutedEventArgs e)
        {
            // Both lists are emptied so they can be rebuilt from the Selected flags after the
            // swap.
            selectedRectangles.Clear();
            selectedPoints.Clear();
            if (_geoAdjMode == 0)
            {
                var selectedState = false;
                // In mode 0, selection is swapped between indices 0 and 2 and between 1 and 3,
                // which are the two rows when each row holds two entries.
                selectedState = geoGridRectangles[0].Selected;
                geoGridRectangles[0].Selected = geoGridRectangles[2].Selected;
                geoGridRectangles[2].Selected = selectedState;
                selectedState = geoGridRectangles[1].Selected;
                geoGridRectangles[1].Selected = geoGridRectangles[3].Selected;
                geoGridRectangles[3].Selected = selectedState;

                // The selection lists are rebuilt in index order from the swapped flags.
                for (int i = 0; i < 4; i++)
                {
                    if (geoGridRectangles[i].Selected)
                    {
                        Point centerPoint = GetCenterPoint(geoGridRectangles[i].Rectangle);
                        selectedRectangles.Add(geoGridRectangles[i]);
                        selectedPoints.Add(centerPoint);
                    }
                }
            }
            else
            {
                // 拖动中线以上的上方格点（含中线），对应的中线以下的下方格点，交换各自数据
                for (int j = 0; j <= (dispOpeVerGridCount + 1) / 2; j++)
                {
                    for (int i = 0; i <= dispOpeHorGridCount; i++)
                    {
                        // key1 is row j and key2 is its mirror row dispOpeVerGridCount-j, in the
                        // same column; with a count of 4, rows 0↔4 and 1↔3 swap and row 2 maps to
                        // itself.
                        int key1 = j * (dispOpeHorGridCount + 1) + i;
                        int key2 = (dispOpeVerGridCount - j) * (dispOpeHorGridCount + 1) + i;
                        // With an odd count such as 3, j reaches 2, whose mirror row 1 was already
                        // swapped; key1 then exceeds key2 at once and the break leaves that last
                        // pass, so no pair is swapped twice.
                        if (key1 > key2)
                        {
                            break;
                        }
                        // A middle-row point mirrors onto itself, so only its handles change and
                        // its selection and Bezier flag stay.
                        if (key1 == key2)//处理中线上的rect
                        {
                            var rect1 = geoGridRectangles[key1];

                            // This RectIntersection only holds a copy of the handles before they
                            // are overwritten and is never added to the grid.
                            var rect = new RectIntersection();
                            rect.BezierOpePointBottom = rect1.BezierOpePointBottom;
                            rect.BezierOpePointTop = rect1.BezierOpePointTop;
                            rect.BezierOpePointRight = rect1.BezierOpePointRight;
                            rect.BezierOpePointLeft = rect1.BezierOpePointLeft;

                            // The mirror is Y' = pjScreenHeight + 2*overViewSize - Y with X kept,
                            // and top and bottom swap because the old top handle ends up below;
                            // e.g. 1080, 20 and Y 100 give 1020.
                            rect1.BezierOpePointBottom = new Point(rect.BezierOpePointTop.X, pjScreenHeight + 2 * overViewSize - rect.BezierOpePointTop.Y);
                            rect1.BezierOpePointTop = new Point(rect.BezierOpePointBottom.X, pjScreenHeight + 2 * overViewSize - rect.BezierOpePointBottom.Y);
                            rect1.BezierOpePointRight = new Point(rect.BezierOpePointRight.X, pjScreenHeight + 2 * overViewSize - rect.BezierOpePointRight.Y);
                            rect1.BezierOpePointLeft = new Point(rect.BezierOpePointLeft.X, pjScreenHeight + 2 * overViewSize - rect.BezierOpePointLeft.Y);
                            if (rect1.Selected)
                            {
                                var cPoint = GetCenterPoint(rect1.Rectangle);
                                selectedRectangles.Add(rect1);
                                selectedPoints.Add(cPoint);
                            }
                        }
                        else//交换rect[key1]和rect[key2]的属性
                        {
                            var rect1 = geoGridRectangles[key1];
                            var rect2 = geoGridRectangles[key2];

                            // Takes a copy of rect1's state before rect1 is overwritten with
                            // rect2's data.
                            var rect = new RectIntersection();
                            rect.Selected = rect1.Selected;
                            rect.IsBezierEnable = rect1.IsBezierEnable;
                            rect.BezierOpePointBottom = rect1.BezierOpePointBottom;
                            rect.BezierOpePointTop = rect1.BezierOpePointTop;
                            rect.BezierOpePointRight = rect1.BezierOpePointRight;
                            rect.BezierOpePointLeft = rect1.BezierOpePointLeft;

                            rect1.Selected = rect2.Selected;
                            if (rect1.Selected)
                            {
                                var cPoint = GetCenterPoint(rect1.Rectangle);
                                selectedRectangles.Add(rect1);
                                selectedPoints.Add(cPoint);
                            }
                            // The canvas shape follows the Bezier flag, with Ellipse for enabled
                            // and Rectangle for plain; shapes are swapped only when the flag
                            // actually changes, and each point keeps its own shape objects.
                            if (rect1.IsBezierEnable != rect2.IsBezierEnable)
                            {
                                if (rect2.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(rect1.Rectangle);
                                    gridCanvas.AddChild(rect1.Ellipse);
                                }
                                else
                                {
                                    gridCanvas.RemoveChild(rect1.Ellipse);
                                    gridCanvas.AddChild(rect1.Rectangle);
                                }
                            }
                            // rect1 takes rect2's flag and rect2's handles mirrored across the
                            // same axis.
                            rect1.IsBezierEnable = rect2.IsBezierEnable;
                            rect1.BezierOpePointBottom = new Point(rect2.BezierOpePointTop.X, pjScreenHeight + 2 * overViewSize - rect2.BezierOpePointTop.Y);
                            rect1.BezierOpePointTop = new Point(rect2.BezierOpePointBottom.X, pjScreenHeight + 2 * overViewSize - rect2.BezierOpePointBottom.Y);
                            rect1.BezierOpePointRight = new Point(rect2.BezierOpePointRight.X, pjScreenHeight + 2 * overViewSize - rect2.BezierOpePointRight.Y);
                            rect1.BezierOpePointLeft = new Point(rect2.BezierOpePointLeft.X, pjScreenHeight + 2 * overViewSize - rect2.BezierOpePointLeft.Y);

                            rect2.Selected = rect.Selected;
                            if (rect2.Selected)
                            {
                                var cPoint = GetCenterPoint(rect2.Rectangle);
                                selectedRectangles.Add(rect2);
                                selectedPoints.Add(cPoint);
                            }
                            // The comparison uses the saved flag, because rect1 has already been
                            // overwritten and rect2 still holds its old value.
                            if (rect.IsBezierEnable != rect2.IsBezierEnable)
                            {
                                if (rect.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(rect2.Rectangle);
                                    gridCanvas.AddChild(rect2.Ellipse);
                                }
                                else
                                {
                                    gridCanvas.RemoveChild(rect2.Ellipse);
                                    gridCanvas.AddChild(rect2.Rectangle);
                                }
                            }
                            rect2.IsBezierEnable = rect.IsBezierEnable;
                            rect2.BezierOpePointBottom = new Point(rect.BezierOpePointTop.X, pjScreenHeight + 2 * overViewSize - rect.BezierOpePointTop.Y);
                            rect2.BezierOpePointTop = new Point(rect.BezierOpePointBottom.X, pjScreenHeight + 2 * overViewSize - rect.BezierOpePointBottom.Y);
                            rect2.BezierOpePointRight = new Point(rect.BezierOpePointRight.X, pjScreenHeight + 2 * overViewSize - rect.BezierOpePointRight.Y);
                            rect2.BezierOpePointLeft = new Point(rect.BezierOpePointLeft.X, pjScreenHeight + 2 * overViewSize - rect.BezierOpePointLeft.Y);
                        }
                    }
                }

                // Handle markers are cleared and shown again only when exactly one point is
                // selected.
                DeleteBezierOpePoint();
                if (selectedRectangles.Count == 1)
                {
                    ShowBezierOpePoint();
                }
            }
            // FlipVer runs in both modes, after the selection and handle data have been swapped.
            FlipVer();
            ShowCoordinate();
            UndoUtils.Add(new UndoGeoGridFlipV() { OwnerUIParts = this });
        }
    }
}
