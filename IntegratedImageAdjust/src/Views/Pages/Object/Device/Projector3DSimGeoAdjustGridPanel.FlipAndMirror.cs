/*
 * Carries out the grid panel's menu actions on the geometry correction: zoom, lock and unlock,
 * reset of selected points, and horizontal or vertical flip and mirror. Corner offsets are written
 * to the FourCorner properties of viewModel, while linearity, pincushion, rotation and keystone
 * values go out as WeakReferenceMessenger messages and grid points go to the native calculator
 * behind _gridCalcHandle. _geoAdjMode picks the path: 0 handles only the four corners, and any
 * other value also moves grid points and their Bezier control points. The flip handlers first swap
 * selection, Bezier state and control points between mirrored grid entries, then call FlipHor or
 * FlipVer and ShowCoordinate, and add an undo step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using log4net;
using Wpf.Ui.Controls;
using LorviZa.Model;
using Path = System.Windows.Shapes.Path;
using MsgBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Size = System.Windows.Size;
using LorviZa.ViewModels.Messager;
using LorviZa.Service;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Pages.Object.Device;
using Window = System.Windows.Window;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimGeoAdjustGridPanel.xaml 的互動邏輯
    /// </summary>
    public partial class Projector3DSimGeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// Places the four Bezier control points of a grid point a quarter cell from its center,
        /// one toward each neighbor that exists. Each neighbor without Bezier of its own also gets
        /// its facing control point placed a quarter cell toward this point, so both ends of the
        /// shared segment get default handles. A neighbor with Bezier enabled keeps whatever
        /// control point it already has on that side. Points on the border skip the missing sides.
        /// </summary>
        private void CalcBezierOpePoint(RectIntersection rect)//計算控制點位置
        {
            // Runs only in mode 1; in mode 0 or any other mode the control points are left as they
            // are.
            if (_geoAdjMode != 1)
                return;

            // Cell size in canvas units is the inner area between the paddings divided by the cell
            // count. With a width of 1000, left and right padding of 50 and dispGridHorCount of 4,
            // gridWidth is 900 / 4 = 225, so each handle sits 56.25 from the center.
            double gridWidth = (gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
            double gridHeight = (gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;
            RectIntersection rectTemp;
            Point PointTemp;
            Point rectCenter = GetCenterPoint(rect.Rectangle);
            // A left neighbor exists only when HorIdx is above 0.
            if (rect.HorIdx > 0)
            {
                // geoGridRectangles is read row by row with dispGridHorCount + 1 points per row,
                // so a point sits at VerIdx * (dispGridHorCount + 1) + HorIdx. For
                // dispGridHorCount 4 and the point at HorIdx 2, VerIdx 1 that is 7; its left, top,
                // right and bottom neighbors are 6, 2, 8 and 12.
                rectTemp = geoGridRectangles.ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + (int)rect.HorIdx - 1);
                PointTemp = GetCenterPoint(rectTemp.Rectangle);
                // The left handle moves only in X; its Y stays on the center line.
                rect.BezierOpePointLeft = new Point(rectCenter.X - gridWidth / 4, rectCenter.Y);
                // Only a neighbor without Bezier gets its facing handle reset; a Bezier neighbor
                // keeps its own.
                if (!rectTemp.IsBezierEnable)
                {
                    rectTemp.BezierOpePointRight = new Point(PointTemp.X + gridWidth / 4, PointTemp.Y);
                }
            }
            // The top neighbor is one full row of dispGridHorCount + 1 entries back; row 0 has
            // none.
            if (rect.VerIdx > 0)
            {
                rectTemp = geoGridRectangles.ElementAt(((int)rect.VerIdx - 1) * (dispGridHorCount + 1) + (int)rect.HorIdx);
                PointTemp = GetCenterPoint(rectTemp.Rectangle);
                rect.BezierOpePointTop = new Point(rectCenter.X, rectCenter.Y - gridHeight / 4);
                if (!rectTemp.IsBezierEnable)
                {
                    rectTemp.BezierOpePointBottom = new Point(PointTemp.X, PointTemp.Y + gridHeight / 4);
                }
            }
            // A right neighbor exists while HorIdx is below dispGridHorCount, the last column
            // index.
            if (rect.HorIdx < dispGridHorCount)
            {
                rectTemp = geoGridRectangles.ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + (int)rect.HorIdx + 1);
                PointTemp = GetCenterPoint(rectTemp.Rectangle);
                rect.BezierOpePointRight = new Point(rectCenter.X + gridWidth / 4, rectCenter.Y);
                if (!rectTemp.IsBezierEnable)
                {
                    rectTemp.BezierOpePointLeft = new Point(PointTemp.X - gridWidth / 4, PointTemp.Y);
                }
            }
            // The bottom neighbor is one row ahead; the last row, where VerIdx equals
            // dispGridVerCount, has none.
            if (rect.VerIdx < dispGridVerCount)
            {
                rectTemp = geoGridRectangles.ElementAt(((int)rect.VerIdx + 1) * (dispGridHorCount + 1) + (int)rect.HorIdx);
                PointTemp = GetCenterPoint(rectTemp.Rectangle);
                rect.BezierOpePointBottom = new Point(rectCenter.X, rectCenter.Y + gridHeight / 4);
                if (!rectTemp.IsBezierEnable)
                {
                    rectTemp.BezierOpePointTop = new Point(PointTemp.X, PointTemp.Y - gridHeight / 4);
                }
            }
        }

        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Zoom steps by 0.01 and the result is clamped to the range 0.1 to 10: a Scale of
            // 9.995 gives 10.005, which is cut to 10.
            viewModel.Scale = Math.Max(0.1, Math.Min(10, viewModel.Scale + 0.01));
        }

        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Same clamp as zooming in; at 0.1 further clicks leave Scale at 0.1.
            viewModel.Scale = Math.Max(0.1, Math.Min(10, viewModel.Scale - 0.01));
        }

        /// <summary>
        /// Sets the availability flags of the context menu entries before it opens, from GeoEnable,
        /// the current selection and the grid mode.
        /// </summary>
        private void preContextMenuShow(object sender, RoutedEventArgs e)
        {
            // With geometry adjust off, every entry is disabled, the flips included, and the
            // method returns early.
            if (viewModel.GeoEnable == false)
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
                // A non-empty selection enables the selection entries; the Bezier flags start
                // false and are raised below only when the grid allows it.
                viewModel.HasSelected = true;
                viewModel.BezierEnable = false;
                viewModel.BezierDisable = false;
                // Bezier entries are offered only in mode 1 and only while the operable grid is
                // below 33 columns and 19 rows; otherwise both stay false even with a selection.
                if (_geoAdjMode == 1 && dispOpeHorGridCount < 33 && dispOpeVerGridCount < 19)
                {
                    // Both flags can end up true: a selection that mixes points with and without
                    // Bezier offers both enable and disable.
                    foreach (RectIntersection rect in selectedRectangles)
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
                // With nothing selected the selection entries are off, but the flips below stay
                // available.
                viewModel.HasSelected = false;
                viewModel.BezierEnable = false;
                viewModel.BezierDisable = false;
            }
            // Horizontal and vertical entries are enabled whenever GeoEnable is true, with or
            // without a selection.
            viewModel.IsHorizontalEnable = true;
            viewModel.IsVerticalEnable = true;
        }

        /// <summary>
        /// Marks every selected point as locked; with an empty selection nothing changes, and no
        /// undo step is recorded.
        /// </summary>
        private void lock_MouseDown(object sender, RoutedEventArgs e)
        {
            foreach (RectIntersection rect in selectedRectangles)
            {
                rect.Locked = true;
            }
        }

        /// <summary>
        /// Counterpart of lock_MouseDown, clearing Locked on the selected points.
        /// </summary>
        private void unlock_MouseDown(object sender, RoutedEventArgs e)
        {
            foreach (RectIntersection rect in selectedRectangles)
            {
                rect.Locked = false;
            }
        }

        /// <summary>
        /// Resets the selected points and records the whole change as one undo step: the state is
        /// collected before (true) and after (false) the reset, UndoUtils stays locked in between,
        /// and the record is added only after UnLock.
        /// </summary>
        private void reset_MouseDown(object sender, RoutedEventArgs e)
        {
            // The undo record is bound to this panel through OwnerUIParts.
            UndoGeoResetGridPoint undoGeoResetGridPoint = new UndoGeoResetGridPoint();
            undoGeoResetGridPoint.OwnerUIParts = this;
            CollectUndoPointsInfo(undoGeoResetGridPoint, true);
            UndoUtils.Lock();

            // Bezier handles on the canvas are removed first; in mode 1 they are rebuilt for the
            // reset points further down.
            DeleteBezierOpePoint();
            _isUpdateCursor = true;
            // Mode 0 has only the four corner offsets: all eight values are reloaded from the
            // current warp data, then the corner of the first selected entry is set to 1e-07 in
            // both directions.
            if (_geoAdjMode == 0)
            {
                WarpAdjustData adjData = GetGeoWarpAdjData();
                viewModel.FourCornerLTH = adjData.FourCornerUL_H;
                viewModel.FourCornerLTV = adjData.FourCornerUL_V;
                viewModel.FourCornerRTH = adjData.FourCornerUR_H;
                viewModel.FourCornerRTV = adjData.FourCornerUR_V;
                viewModel.FourCornerLBH = adjData.FourCornerBL_H;
                viewModel.FourCornerLBV = adjData.FourCornerBL_V;
                viewModel.FourCornerRBH = adjData.FourCornerBR_H;
                viewModel.FourCornerRBV = adjData.FourCornerBR_V;
                // Expects at least one selected entry and looks only at the first; ElementAt
                // throws on an empty selection.
                RectIntersection rect = selectedRectangles.ElementAt(0);
                // HorIdx and VerIdx, each 0 or 1, name the corner: (0,0) top-left, (1,0)
                // top-right, (0,1) bottom-left, (1,1) bottom-right. Any other pair resets no
                // corner.
                if (rect.HorIdx == 0 && rect.VerIdx == 0)
                {
                    // The corner goes to 1e-07 rather than exactly 0, the same small amount the
                    // flip code adds to every corner value it writes.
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
                // Every selected entry is deselected, including any past the first whose corner
                // was not reset.
                for (int idx = 0; idx < selectedRectangles.Count; idx++)
                {
                    selectedRectangles[idx].Selected = false;
                    selectedRectangles[idx].IsBezierOpePointSelected = false;
                }
            }
            else
            {
                // Grid modes: each selected point returns to its reset position and the native
                // grid is told where it now is.
                for (int idx = 0; idx < selectedRectangles.Count; idx++)
                {
                    selectedRectangles[idx].Selected = false;
                    selectedRectangles[idx].IsBezierOpePointSelected = false;
                    // ResetPosition runs before the center is read, so the center below is the
                    // reset position, not the old one.
                    selectedRectangles[idx].ResetPosition();
                    var rect = selectedRectangles[idx].Rectangle;

                    Point recetcenter = GetCenterPoint(rect);

                    // Canvas coordinates become grid coordinates by removing the padding and
                    // scaling: a center X of 150 with paddingLeft 50 and realScaleX 2 is sent as
                    // (150 - 50) * 2 = 200.
                    _gridCalcNative.GridManager_SetGridPointPosition(_gridCalcHandle,
                        selectedRectangles[idx].HorIdx,
                        selectedRectangles[idx].VerIdx,
                        (recetcenter.X - paddingLeft) * realScaleX,
                        (recetcenter.Y - paddingTop) * realScaleY);
                }
                // The native grid is refreshed once after all points are set, before the handles
                // are rebuilt and drawn.
                _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

                int idxCount = 0;
                for (; idxCount < selectedRectangles.Count; idxCount++)
                {
                    // Default handles are placed around each reset point (mode 1 only, see
                    // CalcBezierOpePoint) and the adjoining curves are redrawn with no extra
                    // offset.
                    CalcBezierOpePoint(selectedRectangles[idxCount]);
                    DrawMovingGridsBezierByOpePoint(selectedRectangles[idxCount], 0, 0);
                }
                // A second refresh follows the redraw of all points.
                _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
            }

            // The selection is emptied in both modes, so a reset leaves nothing selected.
            selectedRectangles.Clear();
            selectedPoints.Clear();
            // The new correction is sent and the coordinate display updated before the after-state
            // is collected for undo.
            viewModel.SendGeoWarpData();
            ShowCoordinate();

            CollectUndoPointsInfo(undoGeoResetGridPoint, false);
            UndoUtils.UnLock();
            UndoUtils.Add(undoGeoResetGridPoint);
        }
        /// <summary>
        /// Mirrors the whole correction left to right. Outside keystone, left and right corners
        /// swap with horizontal offsets negated and vertical ones kept, linearity H and rotation
        /// are negated and pincushion L and R swap. In keystone, KeyStoneRotationY, KeyStoneShiftX
        /// and KeyStoneRotation are sent negated instead. The native grid is flipped afterward and
        /// the result is sent.
        /// </summary>
        public void FlipHor()
        {
            // buf keeps the left-side value of each pair while its partner is written.
            double buf = 0;
            WarpAdjustData adjData = GetGeoWarpAdjData();
            if (!_isKeyStone)
            {
                buf = adjData.FourCornerUL_H;
                // Example: UL_H 3 and UR_H -5 give LTH = 5 and RTH = -3, each then raised by
                // 1e-07. Vertical offsets swap without a sign change.
                viewModel.FourCornerLTH = -1 * adjData.FourCornerUR_H;
                viewModel.FourCornerLTH += 1e-07;
                viewModel.FourCornerRTH = -1 * buf;
                viewModel.FourCornerRTH += 1e-07;
                buf = adjData.FourCornerUL_V;
                viewModel.FourCornerLTV = adjData.FourCornerUR_V;
                viewModel.FourCornerLTV += 1e-07;
                viewModel.FourCornerRTV = buf;
                viewModel.FourCornerRTV += 1e-07;
                buf = adjData.FourCornerBL_H;
                viewModel.FourCornerLBH = -1 * adjData.FourCornerBR_H;
                viewModel.FourCornerLBH += 1e-07;
                viewModel.FourCornerRBH = -1 * buf;
                viewModel.FourCornerRBH += 1e-07;
                buf = adjData.FourCornerBL_V;
                viewModel.FourCornerLBV = adjData.FourCornerBR_V;
                viewModel.FourCornerLBV += 1e-07;
                viewModel.FourCornerRBV = buf;
                viewModel.FourCornerRBV += 1e-07;

                TransferValueMessage<int> msgH;
                // Linearity is sent as an int and negated after the cast.
                msgH = new TransferValueMessage<int>(-1 * (int)adjData.LinearityH);
                WeakReferenceMessenger.Default.Send(msgH, MessageToken.RefreshFmpGeo4CornerLinearityH);

                // Left and right pincushion trade values: L receives the old R, and R the old L
                // held in buf.
                buf = adjData.PincushionL;
                var msgPL = new TransferValueMessage<int>((int)adjData.PincushionR);
                WeakReferenceMessenger.Default.Send(msgPL, MessageToken.RefreshFmpGeo4CornerPincushionL);
                var msgPR = new TransferValueMessage<int>((int)buf);
                WeakReferenceMessenger.Default.Send(msgPR, MessageToken.RefreshFmpGeo4CornerPincushionR);

                // Rotation changes sign in a left-right mirror.
                var msgR = new TransferValueMessage<double>((-1 * adjData.FourCornerRotation));
                WeakReferenceMessenger.Default.Send(msgR, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
            }
            else
            {
                // The keystone path only sends messages; the corner values in viewModel are not
                // touched.
                var msgH = new TransferValueMessage<double>(-1 * adjData.KeyStoneRotationY);
                WeakReferenceMessenger.Default.Send(msgH, MessageToken.RefreshFmpGeoKeyStoneHK);
                var msgB = new TransferValueMessage<double>(-1 * adjData.KeyStoneShiftX);
                WeakReferenceMessenger.Default.Send(msgB, MessageToken.RefreshFmpGeoKeyStoneHB);
                var msgR = new TransferValueMessage<double>((-1 * adjData.KeyStoneRotation));
                WeakReferenceMessenger.Default.Send(msgR, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel);
            }

            // Any mode other than 0 asks the native flip to treat the grid as Bezier.
            bool IsBezier = false;
            if (_geoAdjMode != 0)
            {
                IsBezier = true;
            }
            // The native grid flips after the corner values and messages above, and
            // SendGeoWarpData goes last.
            _gridCalcNative.GridManager_FlipH(_gridCalcHandle, IsBezier);
            viewModel.SendGeoWarpData();
        }

        /// <summary>
        /// Mirrors the correction top to bottom, the vertical counterpart of FlipHor: top and
        /// bottom corners swap with their vertical offsets negated and horizontal ones kept,
        /// linearity V and rotation are negated and pincushion U and D swap. In keystone, the
        /// vertical rotation, shift and rotation are negated.
        /// </summary>
        public void FlipVer()
        {
            double buf = 0;
            WarpAdjustData adjData = GetGeoWarpAdjData();
            if (!_isKeyStone)
            {
                buf = adjData.FourCornerUL_H;
                viewModel.FourCornerLTH = adjData.FourCornerBL_H;
                viewModel.FourCornerLTH += 1e-07;
                viewModel.FourCornerLBH = buf;
                viewModel.FourCornerLBH += 1e-07;
                buf = adjData.FourCornerUL_V;
                // Example: UL_V 4 and BL_V -2 give LTV = 2 and LBV = -4, each plus 1e-07, while
                // the horizontal offsets of the left column swap unchanged.
                viewModel.FourCornerLTV = -1 * adjData.FourCornerBL_V;
                viewModel.FourCornerLTV += 1e-07;
                viewModel.FourCornerLBV = -1 * buf;
                viewModel.FourCornerLBV += 1e-07;
                buf = adjData.FourCornerUR_H;
                viewModel.FourCornerRTH = adjData.FourCornerBR_H;
                viewModel.FourCornerRTH += 1e-07;
                viewModel.FourCornerRBH = buf;
                viewModel.FourCornerRBH += 1e-07;
                buf = adjData.FourCornerUR_V;
                viewModel.FourCornerRTV = -1 * adjData.FourCornerBR_V;
                viewModel.FourCornerRTV += 1e-07;
                viewModel.FourCornerRBV = -1 * buf;
                viewModel.FourCornerRBV += 1e-07;

                var msgV = new TransferValueMessage<int>(-1 * (int)adjData.LinearityV);
                WeakReferenceMessenger.Default.Send(msgV, MessageToken.RefreshFmpGeo4CornerLinearityV);

                // PincushionU and PincushionD trade values through buf.
                buf = adjData.PincushionU;
                var msgPU = new TransferValueMessage<int>((int)adjData.PincushionD);
                WeakReferenceMessenger.Default.Send(msgPU, MessageToken.RefreshFmpGeo4CornerPincushionU);
                var msgPD = new TransferValueMessage<int>((int)buf);
                WeakReferenceMessenger.Default.Send(msgPD, MessageToken.RefreshFmpGeo4CornerPincushionD);

                var msgR = new TransferValueMessage<double>((-1 * adjData.FourCornerRotation));
                WeakReferenceMessenger.Default.Send(msgR, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
            }
            else
            {
                // The keystone path only sends messages; the corner values stay as they are.
                var msgV = new TransferValueMessage<double>(-1 * adjData.KeyStoneRotationX);
                WeakReferenceMessenger.Default.Send(msgV, MessageToken.RefreshFmpGeoKeyStoneVK);
                var msgB = new TransferValueMessage<double>(-1 * adjData.KeyStoneShiftY);
                WeakReferenceMessenger.Default.Send(msgB, MessageToken.RefreshFmpGeoKeyStoneVB);
                var msgR = new TransferValueMessage<double>((-1 * adjData.KeyStoneRotation));
                WeakReferenceMessenger.Default.Send(msgR, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel);
            }

            // The Bezier flag follows the same rule as FlipHor: true for any mode but 0.
            bool IsBezier = false;
            if (_geoAdjMode != 0)
            {
                IsBezier = true;
            }
            _gridCalcNative.GridManager_FlipV(_gridCalcHandle, IsBezier);
            viewModel.SendGeoWarpData();
        }

        /// <summary>
        /// MirrorHor
        /// </summary>
        public void MirrorHor(List<RmiaPosition2D> listPosition, List<RmiaPosition2D> listMove)
        {
            // Mirrors left to right. In mode 0 with exactly one position, the corner at that
            // position keeps its values, its horizontal partner takes its mirror, and the other
            // row swaps completely. In any other mode all four corners swap as in FlipHor, the
            // native grid is flipped, and each selected point is passed to GridManager_MovePoint
            // with its entry from listMove.
            var oldData = GetGeoWarpAdjData();
            double value = 0;
            if (_geoAdjMode == 0)
            {
                // Only a single corner position is handled; in mode 0 a list of any other length
                // skips this block and the grid path below, so the call changes nothing.
                if (listPosition.Count is 1)
                {
                    var position = listPosition[0];
                    // position.X is the corner's column and position.Y its row, each 0 or 1, as
                    // the four cases below show.
                    if (position.X == 0 && position.Y == 0)
                    {
                        // Angle Y_top-left => Angle Y_top-right
                        value = oldData.FourCornerUL_H;
                        // Top-left is the source: top-right becomes its mirror (H negated, V kept)
                        // and top-left itself is not written. The bottom row swaps as in a full
                        // flip.
                        viewModel.FourCornerRTH = (-1) * value;
                        viewModel.FourCornerRTH += 0.0000001;

                        value = oldData.FourCornerUL_V;
                        viewModel.FourCornerRTV = value;
                        viewModel.FourCornerRTV += 0.0000001;

                        value = oldData.FourCornerBL_H;
                        viewModel.FourCornerLBH = (-1) * oldData.FourCornerBR_H;
                        viewModel.FourCornerLBH += 0.0000001;

                        viewModel.FourCornerRBH = (-1) * value;
                        viewModel.FourCornerRBH += 0.0000001;

                        // Angle X_bottom-left => Angle X_bottom-right
                        value = oldData.FourCornerBL_V;
                        viewModel.FourCornerLBV = oldData.FourCornerBR_V;
                        viewModel.FourCornerLBV += 0.0000001;

                        viewModel.FourCornerRBV = value;
                        viewModel.FourCornerRBV += 0.0000001;
                    }
                    else if (position.X == 0 && position.Y == 1)
                    {
                        // Angle Y_top-left => Angle Y_top-right, and changed as minus, and E10251
                        value = oldData.FourCornerUL_H;
                        // Bottom-left is the source: the top row swaps fully, bottom-right becomes
                        // the mirror of bottom-left, and bottom-left itself is not written.
                        viewModel.FourCornerLTH = (-1) * oldData.FourCornerUR_H;
                        viewModel.FourCornerLTH += 0.0000001;

                        viewModel.FourCornerRTH = (-1) * value;
                        viewModel.FourCornerRTH += 0.0000001;

                        // Angle X_top-left => Angle X_top-right
                        value = oldData.FourCornerUL_V;
                        viewModel.FourCornerLTV = oldData.FourCornerUR_V;
                        viewModel.FourCornerLTV += 0.0000001;

                        viewModel.FourCornerRTV = value;
                        viewModel.FourCornerRTV += 0.0000001;

                        // Angle Y_bottom-left => Angle Y_bottom-right, and changed as minus, and E10251
                        value = oldData.FourCornerBL_H;
                        viewModel.FourCornerRBH = (-1) * value;
                        viewModel.FourCornerRBH += 0.0000001;

                        // Angle X_bottom-left => Angle X_bottom-right
                        value = oldData.FourCornerBL_V;
                        viewModel.FourCornerRBV = value;
                        viewModel.FourCornerRBV += 0.0000001;
                    }
                    else if (position.X == 1 && position.Y == 0)
                    {
                        // Angle Y_top-left => Angle Y_top-right
                        value = oldData.FourCornerUL_H;
                        // Top-right is the source: top-left takes its mirror, top-right is not
                        // written, and the bottom row swaps fully.
                        viewModel.FourCornerLTH = (-1) * oldData.FourCornerUR_H;
                        viewModel.FourCornerLTH += 0.0000001;

                        // Angle X_top-left => Angle X_top-right
                        value = oldData.FourCornerUL_V;
                        viewModel.FourCornerLTV = oldData.FourCornerUR_V;
                        viewModel.FourCornerLTV += 0.0000001;

                        // Angle Y_bottom-left => Angle Y_bottom-right
                        value = oldData.FourCornerBL_H;
                        viewModel.FourCornerLBH = (-1) * oldData.FourCornerBR_H;
                        viewModel.FourCornerLBH += 0.0000001;

                        viewModel.FourCornerRBH = (-1) * value;
                        viewModel.FourCornerRBH += 0.0000001;

                        // Angle X_bottom-left => Angle X_bottom-right
                        value = oldData.FourCornerBL_V;
                        viewModel.FourCornerLBV = oldData.FourCornerBR_V;
                        viewModel.FourCornerLBV += 0.0000001;

                        viewModel.FourCornerRBV = value;
                        viewModel.FourCornerRBV += 0.0000001;
                    }
                    else if (position.X == 1 && position.Y == 1)
                    {
                        // Angle Y_top-left => Angle Y_top-right
                        value = oldData.FourCornerUL_H;
                        // Bottom-right is the source: the top row swaps fully, bottom-left takes
                        // its mirror, and bottom-right is not written.
                        viewModel.FourCornerLTH = (-1) * oldData.FourCornerUR_H;
                        viewModel.FourCornerLTH += 0.0000001;
                        viewModel.FourCornerRTH = (-1) * value;
                        viewModel.FourCornerRTH += 0.0000001;

                        // Angle X_top-left => Angle X_top-right
                        value = oldData.FourCornerUL_V;
                        viewModel.FourCornerLTV = oldData.FourCornerUR_V;
                        viewModel.FourCornerLTV += 0.0000001;
                        viewModel.FourCornerRTV = value;
                        viewModel.FourCornerRTV += 0.0000001;

                        // Angle Y_bottom-left => Angle Y_bottom-right
                        value = oldData.FourCornerBL_H;
                        viewModel.FourCornerLBH = (-1) * oldData.FourCornerBR_H;
                        viewModel.FourCornerLBH += 0.0000001;

                        // Angle X_bottom-left => Angle X_bottom-right
                        value = oldData.FourCornerBL_V;
                        viewModel.FourCornerLBV = oldData.FourCornerBR_V;
                        viewModel.FourCornerLBV += 0.0000001;
                    }

                    // 2.Update the Linearity X to Grid Panel in Geometry Adjust tab
                    var message = new TransferValueMessage<int>((-1) * (int)oldData.LinearityH);
                    // These messages go out for any single position, even one that matched no
                    // corner above.
                    WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshFmpGeo4CornerLinearityH);

                    ////// Update the Pincshion to Horizontal pincshion slider for Movement
                    value = oldData.PincushionL;
                    message = new TransferValueMessage<int>((int)oldData.PincushionR);
                    WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshFmpGeo4CornerPincushionL);
                    var messageRight = new TransferValueMessage<int>((int)value);
                    WeakReferenceMessenger.Default.Send(messageRight, MessageToken.RefreshFmpGeo4CornerPincushionR);

                    ////// Update the Rotation value to slider for Movement
                    var rotation = new TransferValueMessage<double>((-1) * oldData.FourCornerRotation);
                    WeakReferenceMessenger.Default.Send(rotation, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
                    // Mode 0 ends here without a native grid call or SendGeoWarpData.
                    return;
                }
            }
            else
            {
                // Angle Y_top-left => Angle Y_top-right
                value = oldData.FourCornerUL_H;
                // Grid modes: all four corners swap as in FlipHor, each value plus 1e-07.
                viewModel.FourCornerLTH = (-1) * oldData.FourCornerUR_H;
                viewModel.FourCornerLTH += 0.0000001;
                viewModel.FourCornerRTH = (-1) * value;
                viewModel.FourCornerRTH += 0.0000001;

                // Angle X_top-left => Angle X_top-right
                value = oldData.FourCornerUL_V;
                viewModel.FourCornerLTV = oldData.FourCornerUR_V;
                viewModel.FourCornerLTV += 0.0000001;
                viewModel.FourCornerRTV = value;
                viewModel.FourCornerRTV += 0.0000001;

                // Angle Y_bottom-left => Angle Y_bottom-right
                value = oldData.FourCornerBL_H;
                viewModel.FourCornerLBH = (-1) * oldData.FourCornerBR_H;
                viewModel.FourCornerLBH += 0.0000001;
                viewModel.FourCornerRBH = (-1) * value;
                viewModel.FourCornerRBH += 0.0000001;

                // Angle X_bottom-left => Angle X_bottom-right
                value = oldData.FourCornerBL_V;
                viewModel.FourCornerLBV = oldData.FourCornerBR_V;
                viewModel.FourCornerLBV += 0.0000001;
                viewModel.FourCornerRBV = value;
                viewModel.FourCornerRBV += 0.0000001;

                ////// Update the Linearity X to Grid Panel in Geometry Adjust tab
                var message = new TransferValueMessage<int>((-1) * (int)oldData.LinearityH);
                WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshFmpGeo4CornerLinearityH);
                ////// Update the Pincshion to Horizontal pincshion slider for Movement
                value = oldData.PincushionL;
                message = new TransferValueMessage<int>((int)oldData.PincushionR);
                WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshFmpGeo4CornerPincushionL);
                var messageRight = new TransferValueMessage<int>((int)value);
                WeakReferenceMessenger.Default.Send(messageRight, MessageToken.RefreshFmpGeo4CornerPincushionR);
                ////// Update the Rotation value to slider for Movement
                var rotation = new TransferValueMessage<double>((-1) * oldData.FourCornerRotation);
                WeakReferenceMessenger.Default.Send(rotation, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);

                // 0: 3d、1:2d
                var isProjection2D = _geoAdjMode != 0;
                // Inside this branch _geoAdjMode is never 0, so the flag is always true.
                _gridCalcNative.GridManager_FlipH(_gridCalcHandle, isProjection2D);
                // Both flags are passed by reference to each GridManager_MovePoint call, so one
                // call starts from what the previous one left in them.
                var isControlPointUsed = false;
                var isLineInterpolationUsed = false;
                // Move the grid's position.
                for (var i = 0; i < selectedRectangles.Count; i++)
                {
                    // The loop runs over selectedRectangles.Count, so listPosition and listMove
                    // need at least that many entries, matched to the selection by index. The
                    // position's Y is passed before its X.
                    _gridCalcNative.GridManager_MovePoint(_gridCalcHandle, (uint)listPosition[i].Y, (uint)listPosition[i].X, listMove[i].X, listMove[i].Y, ref isControlPointUsed, ref isLineInterpolationUsed);
                    // Move the nearby grid's position.
                    var rect = selectedRectangles[i];
                    // For each neighbor without Bezier, smoothing of the segment shared with it is
                    // switched off. A segment is addressed by its left or upper end point plus 0
                    // for horizontal or 1 for vertical: the left neighbor's segment is (HorIdx -
                    // 1, VerIdx, 0), the upper one (HorIdx, VerIdx - 1, 1).
                    if (rect.HorIdx > 0 && !geoGridRectangles.ElementAt((int)(rect.VerIdx * (dispGridHorCount + 1) + rect.HorIdx - 1)).IsBezierEnable)
                    {
                        _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx - 1, rect.VerIdx, 0, false);
                    }
                    if (rect.VerIdx > 0 && !geoGridRectangles.ElementAt((int)((rect.VerIdx - 1) * (dispGridHorCount + 1) + rect.HorIdx)).IsBezierEnable)
                    {
                        _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx - 1, 1, false);
                    }
                    // The right and lower segments start at this point itself, so HorIdx and
                    // VerIdx are passed unchanged.
                    if (rect.HorIdx < dispGridHorCount && !geoGridRectangles.ElementAt((int)(rect.VerIdx * (dispGridHorCount + 1) + rect.HorIdx + 1)).IsBezierEnable)
                    {
                        _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 0, false);
                    }
                    if (rect.VerIdx < dispGridVerCount && !geoGridRectangles.ElementAt((int)((rect.VerIdx + 1) * (dispGridHorCount + 1) + rect.HorIdx)).IsBezierEnable)
                    {
                        _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 1, false);
                    }
                    // The curves around the moved point are redrawn with zero offset; the native
                    // grid is refreshed once after the whole loop.
                    DrawMovingGridsBezierByOpePoint(selectedRectangles[i], 0, 0);
                }
                _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

                // Unlike the single-corner mode 0 path, this path sends the warp data.
                viewModel.SendGeoWarpData();
            }
        }

        /// <summary>
        /// MirrorVer
        /// </summary>
        public void MirrorVer(List<RmiaPosition2D> listPosition, List<RmiaPosition2D> listMove)
        {
            // Vertical counterpart of MirrorHor. In mode 0 with one position, the corner there
            // keeps its values, its vertical partner takes the mirror (H kept, V negated), and the
            // other column swaps fully; any other count in mode 0 does nothing. Grid modes swap
            // all corners as in FlipVer, flip the native grid vertically, and pass each selected
            // point to GridManager_MovePoint.
            var oldData = GetGeoWarpAdjData();
            double value = 0;
            if (_geoAdjMode == 0)
            {
                if (listPosition.Count is 1)
                {
                    var position = listPosition[0];
                    if (position.X == 0 && position.Y == 0)
                    {
                        // Angle Y_top-left => Angle Y_bottom-left
                        value = oldData.FourCornerUL_H;
                        // Top-left is the source: bottom-left becomes its mirror and the right
                        // column swaps with vertical offsets negated; top-left is not written.
                        viewModel.FourCornerLBH = value;
                        viewModel.FourCornerLBH += 0.0000001;

                        // Angle X_top-left => Angle X_bottom-left
                        value = oldData.FourCornerUL_V;
                        viewModel.FourCornerLBV = (-1) * value;
                        viewModel.FourCornerLBV += 0.0000001;

                        // Angle Y_top-right => Angle Y_bottom-right
                        value = oldData.FourCornerUR_H;
                        viewModel.FourCornerRTH = oldData.FourCornerBR_H;
                        viewModel.FourCornerRTH += 0.0000001;

                        viewModel.FourCornerRBH = value;
                        viewModel.FourCornerRBH += 0.0000001;

                        value = oldData.FourCornerUR_V;
                        viewModel.FourCornerRTV = (-1) * oldData.FourCornerBR_V;
                        viewModel.FourCornerRTV += 0.0000001;

                        viewModel.FourCornerRBV = (-1) * value;
                        viewModel.FourCornerRBV += 0.0000001;
                    }
                    else if (position.X == 1 && position.Y == 0)
                    {
                        // Top-right is the source: the left column swaps fully, bottom-right
                        // becomes its mirror, and top-right is not written.
                        value = oldData.FourCornerUL_H;
                        viewModel.FourCornerLTH = oldData.FourCornerBL_H;
                        viewModel.FourCornerLTH += 0.0000001;

                        viewModel.FourCornerLBH = value;
                        viewModel.FourCornerLBH += 0.0000001;

                        value = oldData.FourCornerUL_V;
                        viewModel.FourCornerLTV = (-1) * oldData.FourCornerBL_V;
                        viewModel.FourCornerLTV += 0.0000001;

                        viewModel.FourCornerLBV = (-1) * value;
                        viewModel.FourCornerLBV += 0.0000001;

                        value = oldData.FourCornerUR_H;
                        viewModel.FourCornerRBH = value;
                        viewModel.FourCornerRBH += 0.0000001;

                        value = oldData.FourCornerUR_V;
                        viewModel.FourCornerRBV = (-1) * value;
                        viewModel.FourCornerRBV += 0.0000001;
                    }
                    else if (position.X == 0 && position.Y == 1)
                    {
                        // Bottom-left is the source: top-left takes its mirror, the right column
                        // swaps fully, and bottom-left is not written.
                        value = oldData.FourCornerUL_H;
                        viewModel.FourCornerLTH = oldData.FourCornerBL_H;
                        viewModel.FourCornerLTH += 0.0000001;

                        value = oldData.FourCornerUL_V;
                        viewModel.FourCornerLTV = (-1) * oldData.FourCornerBL_V;
                        viewModel.FourCornerLTV += 0.0000001;

                        value = oldData.FourCornerUR_H;
                        viewModel.FourCornerRTH = oldData.FourCornerBR_H;
                        viewModel.FourCornerRTH += 0.0000001;
                        viewModel.FourCornerRBH = value;
                        viewModel.FourCornerRBH += 0.0000001;

                        value = oldData.FourCornerUR_V;
                        viewModel.FourCornerRTV = (-1) * oldData.FourCornerBR_V;
                        viewModel.FourCornerRTV += 0.0000001;
                        viewModel.FourCornerRBV = (-1) * value;
                        viewModel.FourCornerRBV += 0.0000001;
                    }
                    else if (position.X == 1 && position.Y == 1)
                    {
                        // Bottom-right is the source: the left column swaps fully, top-right takes
                        // its mirror, and bottom-right is not written.
                        value = oldData.FourCornerUL_H;
                        viewModel.FourCornerLTH = oldData.FourCornerBL_H;
                        viewModel.FourCornerLTH += 0.0000001;

                        viewModel.FourCornerLBH = value;
                        viewModel.FourCornerLBH += 0.0000001;

                        value = oldData.FourCornerUL_V;
                        viewModel.FourCornerLTV = (-1) * oldData.FourCornerBL_V;
                        viewModel.FourCornerLTV += 0.0000001;
                        viewModel.FourCornerLBV = (-1) * value;
                        viewModel.FourCornerLBV += 0.0000001;

                        value = oldData.FourCornerUR_H;
                        viewModel.FourCornerRTH = oldData.FourCornerBR_H;
                        viewModel.FourCornerRTH += 0.0000001;

                        value = oldData.FourCornerUR_V;
                        viewModel.FourCornerRTV = (-1) * oldData.FourCornerBR_V;
                        viewModel.FourCornerRTV += 0.0000001;
                    }

                    // 2.Update the Linearity Y to Grid Panel in Geometry Adjust tab
                    var message = new TransferValueMessage<int>((-1) * (int)oldData.LinearityV);
                    // Linearity V, pincushion U and D, and rotation follow the same rules as
                    // FlipVer, and are sent even when no corner matched.
                    WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshFmpGeo4CornerLinearityV);

                    ////// Update the Pincshion to Horizontal pincshion slider for Movement
                    value = oldData.PincushionU;
                    message = new TransferValueMessage<int>((int)oldData.PincushionD);
                    WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshFmpGeo4CornerPincushionU);
                    var messageDown = new TransferValueMessage<int>((int)value);
                    WeakReferenceMessenger.Default.Send(messageDown, MessageToken.RefreshFmpGeo4CornerPincushionD);

                    ////// Update the Rotation value to slider for Movement
                    var rotation = new TransferValueMessage<double>((-1) * oldData.FourCornerRotation);
                    WeakReferenceMessenger.Default.Send(rotation, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
                    // As in MirrorHor, the single-corner path returns without touching the native
                    // grid or sending warp data.
                    return;
                }
            }
            else
            {
                // Grid modes: every corner swaps top to bottom with vertical offsets negated, each
                // plus 1e-07.
                value = oldData.FourCornerUL_H;
                viewModel.FourCornerLTH = oldData.FourCornerBL_H;
                viewModel.FourCornerLTH += 0.0000001;

                viewModel.FourCornerLBH = value;
                viewModel.FourCornerLBH += 0.0000001;

                // Angle X_top-left => Angle X_bottom-left
                value = oldData.FourCornerUL_V;
                viewModel.FourCornerLTV = (-1) * oldData.FourCornerBL_V;
                viewModel.FourCornerLTV += 0.0000001;

                viewModel.FourCornerLBV = (-1) * value;
                viewModel.FourCornerLBV += 0.0000001;

                // Angle Y_top-right => Angle Y_bottom-right
                value = oldData.FourCornerUR_H;
                viewModel.FourCornerRTH = oldData.FourCornerBR_H;
                viewModel.FourCornerRTH += 0.0000001;

                viewModel.FourCornerRBH = value;
                viewModel.FourCornerRBH += 0.0000001;

                // Angle X_top-right => Angle X_bottom-right
                value = oldData.FourCornerUR_V;
                viewModel.FourCornerRTV = (-1) * oldData.FourCornerBR_V;
                viewModel.FourCornerRTV += 0.0000001;

                viewModel.FourCornerRBV = (-1) * value;
                viewModel.FourCornerRBV += 0.0000001;

                ////// Update the Linearity Y to Grid Panel in Geometry Adjust tab
                var message = new TransferValueMessage<int>((-1) * (int)oldData.LinearityV);
                WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshFmpGeo4CornerLinearityV);
                ////// Update the Pincshion to Horizontal pincshion slider for Movement
                value = oldData.PincushionU;
                message = new TransferValueMessage<int>((int)oldData.PincushionD);
                WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshFmpGeo4CornerPincushionU);
                var messageDown = new TransferValueMessage<int>((int)value);
                WeakReferenceMessenger.Default.Send(messageDown, MessageToken.RefreshFmpGeo4CornerPincushionD);
                ////// Update the Rotation value to slider for Movement
                var rotation = new TransferValueMessage<double>((-1) * oldData.FourCornerRotation);
                WeakReferenceMessenger.Default.Send(rotation, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);

                // 0: 3d、1:2d
                var isProjection2D = _geoAdjMode != 0;
                // The flag is always true here, for the same reason as in MirrorHor.
                _gridCalcNative.GridManager_FlipV(_gridCalcHandle, isProjection2D);
                var isControlPointUsed = false;
                var isLineInterpolationUsed = false;
                // Move the grid's position.
                for (var i = 0; i < selectedRectangles.Count; i++)
                {
                    // Same per-point move and neighbor smoothing as MirrorHor; listPosition and
                    // listMove are indexed in step with selectedRectangles.
                    _gridCalcNative.GridManager_MovePoint(_gridCalcHandle, (uint)listPosition[i].Y, (uint)listPosition[i].X, listMove[i].X, listMove[i].Y, ref isControlPointUsed, ref isLineInterpolationUsed);
                    // Move the nearby grid's position.
                    var rect = selectedRectangles[i];
                    if (rect.HorIdx > 0 && !geoGridRectangles.ElementAt((int)(rect.VerIdx * (dispGridHorCount + 1) + rect.HorIdx - 1)).IsBezierEnable)
                    {
                        _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx - 1, rect.VerIdx, 0, false);
                    }
                    if (rect.VerIdx > 0 && !geoGridRectangles.ElementAt((int)((rect.VerIdx - 1) * (dispGridHorCount + 1) + rect.HorIdx)).IsBezierEnable)
                    {
                        _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx - 1, 1, false);
                    }
                    if (rect.HorIdx < dispGridHorCount && !geoGridRectangles.ElementAt((int)(rect.VerIdx * (dispGridHorCount + 1) + rect.HorIdx + 1)).IsBezierEnable)
                    {
                        _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 0, false);
                    }
                    if (rect.VerIdx < dispGridVerCount && !geoGridRectangles.ElementAt((int)((rect.VerIdx + 1) * (dispGridHorCount + 1) + rect.HorIdx)).IsBezierEnable)
                    {
                        _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 1, false);
                    }
                    DrawMovingGridsBezierByOpePoint(selectedRectangles[i], 0, 0);
                }
                // One refresh after all points, then the warp data is sent.
                _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

                viewModel.SendGeoWarpData();
            }
        }

        /// <summary>
        /// Flips the panel's own view of the grid top to bottom before FlipVer flips the values:
        /// selection flags, Bezier state and control points move to the mirrored entries, the
        /// selection lists are rebuilt from the new flags, and an undo step is added at the end.
        /// </summary>
        private void flipVertical_MouseDown(object sender, RoutedEventArgs e)
        {
            // The selection lists are emptied first and refilled only from entries whose Selected
            // flag is true after the swap.
            selectedRectangles.Clear();
            selectedPoints.Clear();

            // Mode 0 has four entries, where 0 and 2 and also 1 and 3 are vertical partners; only
            // their Selected flags swap.
            if (_geoAdjMode == 0)//4角モード
            {
                bool value = false;
                value = geoGridRectangles[0].Selected;
                geoGridRectangles[0].Selected = geoGridRectangles[2].Selected;
                geoGridRectangles[2].Selected = value;
                value = geoGridRectangles[1].Selected;
                geoGridRectangles[1].Selected = geoGridRectangles[3].Selected;
                geoGridRectangles[3].Selected = value;

                // The lists are refilled in index order, 0 to 3.
                for (int idx = 0; idx < 4; idx++)
                {
                    if (geoGridRectangles[idx].Selected == true)
                    {
                        Point center = GetCenterPoint(geoGridRectangles[idx].Rectangle);
                        selectedRectangles.Add(geoGridRectangles[idx]);
                        selectedPoints.Add(center);
                    }
                }
            }
            else
            {
                // Rows are paired from the outside in, row idx1 with row dispOpeVerGridCount -
                // idx1, each pair once. With dispOpeVerGridCount 4 (five rows) idx1 runs 0 to 2
                // and row 2 meets itself; with 3 (four rows) idx1 also reaches 2, but its partner
                // row 1 lies above it, so the first column already breaks.
                for (int idx1 = 0; idx1 <= (dispOpeVerGridCount + 1) / 2; idx1++)
                {
                    for (int idx2 = 0; idx2 <= dispOpeHorGridCount; idx2++)
                    {
                        // Entries are stored row by row with dispOpeHorGridCount + 1 per row; idx3
                        // is in the upper row and idx4 in the same column of the mirrored row.
                        int idx3 = (idx1) * (dispOpeHorGridCount + 1) + idx2;
                        int idx4 = (dispOpeVerGridCount - idx1) * (dispOpeHorGridCount + 1) + idx2;
                        // idx3 past idx4 means the rows have crossed the middle, so the rest of
                        // this row is skipped.
                        if (idx3 > idx4)
                        {
                            break;
                        }
                        else if (idx3 == idx4)
                        {
                            // Middle row with an odd row count: the point has no partner, so only
                            // its own control points are mirrored.
                            RectIntersection rect1 = geoGridRectangles[idx3];
                            RectIntersection rectBufTemp = new RectIntersection();
                            rectBufTemp.BezierOpePointBottom = rect1.BezierOpePointBottom;
                            rectBufTemp.BezierOpePointTop = rect1.BezierOpePointTop;
                            rectBufTemp.BezierOpePointRight = rect1.BezierOpePointRight;
                            rectBufTemp.BezierOpePointLeft = rect1.BezierOpePointLeft;
                            // Mirrored Y is pjScreenHeight + overViewSize * 2 - Y: with a height
                            // of 1080 and overViewSize 100, Y 300 becomes 980. Top and bottom
                            // handles trade places, left and right keep their side. The old
                            // handles are copied to rectBufTemp first, because each new value
                            // reads one that may already be overwritten.
                            rect1.BezierOpePointBottom = new Point(rectBufTemp.BezierOpePointTop.X, pjScreenHeight + overViewSize * 2 - rectBufTemp.BezierOpePointTop.Y);
                            rect1.BezierOpePointTop = new Point(rectBufTemp.BezierOpePointBottom.X, pjScreenHeight + overViewSize * 2 - rectBufTemp.BezierOpePointBottom.Y);
                            rect1.BezierOpePointRight = new Point(rectBufTemp.BezierOpePointRight.X, pjScreenHeight + overViewSize * 2 - rectBufTemp.BezierOpePointRight.Y);
                            rect1.BezierOpePointLeft = new Point(rectBufTemp.BezierOpePointLeft.X, pjScreenHeight + overViewSize * 2 - rectBufTemp.BezierOpePointLeft.Y);
                            // The middle entry keeps its own Selected flag.
                            if (rect1.Selected)
                            {
                                Point center = GetCenterPoint(rect1.Rectangle);
                                selectedRectangles.Add(rect1);
                                selectedPoints.Add(center);
                            }
                        }
                        else
                        {
                            // Two distinct entries: rectBufTemp keeps rect1's old selection,
                            // Bezier flag and handles so that rect2 can receive them after rect1
                            // is overwritten.
                            RectIntersection rect1 = geoGridRectangles[idx3];
                            RectIntersection rect2 = geoGridRectangles[idx4];

                            RectIntersection rectBufTemp = new RectIntersection();
                            rectBufTemp.Selected = rect1.Selected;
                            rectBufTemp.IsBezierEnable = rect1.IsBezierEnable;
                            rectBufTemp.BezierOpePointBottom = rect1.BezierOpePointBottom;
                            rectBufTemp.BezierOpePointTop = rect1.BezierOpePointTop;
                            rectBufTemp.BezierOpePointRight = rect1.BezierOpePointRight;
                            rectBufTemp.BezierOpePointLeft = rect1.BezierOpePointLeft;
                            // rect1 takes rect2's selection and, if selected, enters the lists
                            // with rect1's own center.
                            rect1.Selected = rect2.Selected;
                            if (rect1.Selected)
                            {
                                Point center = GetCenterPoint(rect1.Rectangle);
                                selectedRectangles.Add(rect1);
                                selectedPoints.Add(center);
                            }
                            // A Bezier point is drawn as its Ellipse and any other point as its
                            // Rectangle, so when the flag changes the shape on gridCanvas is
                            // swapped to match.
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
                            // rect1 takes rect2's Bezier flag and its handles mirrored in Y, with
                            // top and bottom exchanged.
                            rect1.IsBezierEnable = rect2.IsBezierEnable;
                            rect1.BezierOpePointBottom = new Point(rect2.BezierOpePointTop.X, pjScreenHeight + overViewSize * 2 - rect2.BezierOpePointTop.Y);
                            rect1.BezierOpePointTop = new Point(rect2.BezierOpePointBottom.X, pjScreenHeight + overViewSize * 2 - rect2.BezierOpePointBottom.Y);
                            rect1.BezierOpePointRight = new Point(rect2.BezierOpePointRight.X, pjScreenHeight + overViewSize * 2 - rect2.BezierOpePointRight.Y);
                            rect1.BezierOpePointLeft = new Point(rect2.BezierOpePointLeft.X, pjScreenHeight + overViewSize * 2 - rect2.BezierOpePointLeft.Y);
                            // rect2 then receives rect1's old values from rectBufTemp by the same
                            // rules.
                            rect2.Selected = rectBufTemp.Selected;
                            if (rect2.Selected)
                            {
                                Point center = GetCenterPoint(rect2.Rectangle);
                                selectedRectangles.Add(rect2);
                                selectedPoints.Add(center);
                            }
                            if (rectBufTemp.IsBezierEnable != rect2.IsBezierEnable)
                            {
                                if (rectBufTemp.IsBezierEnable)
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
                            rect2.IsBezierEnable = rectBufTemp.IsBezierEnable;
                            rect2.BezierOpePointBottom = new Point(rectBufTemp.BezierOpePointTop.X, pjScreenHeight + overViewSize * 2 - rectBufTemp.BezierOpePointTop.Y);
                            rect2.BezierOpePointTop = new Point(rectBufTemp.BezierOpePointBottom.X, pjScreenHeight + overViewSize * 2 - rectBufTemp.BezierOpePointBottom.Y);
                            rect2.BezierOpePointRight = new Point(rectBufTemp.BezierOpePointRight.X, pjScreenHeight + overViewSize * 2 - rectBufTemp.BezierOpePointRight.Y);
                            rect2.BezierOpePointLeft = new Point(rectBufTemp.BezierOpePointLeft.X, pjScreenHeight + overViewSize * 2 - rectBufTemp.BezierOpePointLeft.Y);
                        }
                    }
                }
                // Handles on the canvas are cleared and shown again only when exactly one point is
                // selected.
                DeleteBezierOpePoint();
                if (selectedRectangles.Count == 1)
                {
                    ShowBezierOpePoint();
                }
            }
            // Values and the native grid are flipped after the panel state, then coordinates are
            // shown; unlike reset_MouseDown, no before and after state is collected for the undo
            // record.
            FlipVer();
            ShowCoordinate();
            UndoUtils.Add(new UndoGeoGridFlipV { OwnerUIParts = this });
        }

        /// <summary>
        /// Horizontal counterpart of flipVertical_MouseDown: entries swap between mirrored columns,
        /// handle X values are mirrored, then FlipHor runs and an UndoGeoGridFlipH step is added.
        /// </summary>
        private void flipHorizontal_MouseDown(object sender, RoutedEventArgs e)
        {
            selectedRectangles.Clear();
            selectedPoints.Clear();

            // In mode 0, entries 0 and 1 and entries 2 and 3 are the horizontal partners whose
            // Selected flags swap.
            if (_geoAdjMode == 0)//4角モード
            {
                bool value = false;
                value = geoGridRectangles[0].Selected;
                geoGridRectangles[0].Selected = geoGridRectangles[1].Selected;
                geoGridRectangles[1].Selected = value;
                value = geoGridRectangles[2].Selected;
                geoGridRectangles[2].Selected = geoGridRectangles[3].Selected;
                geoGridRectangles[3].Selected = value;

                for (int idx = 0; idx < 4; idx++)
                {
                    if (geoGridRectangles[idx].Selected == true)
                    {
                        Point center = GetCenterPoint(geoGridRectangles[idx].Rectangle);
                        selectedRectangles.Add(geoGridRectangles[idx]);
                        selectedPoints.Add(center);
                    }
                }
            }
            else
            {
                // Columns are paired from the outside in, column idx1 with dispOpeHorGridCount -
                // idx1, over every row. Once idx1 passes the middle column, idx3 exceeds idx4
                // already in the first row and the inner loop stops.
                for (int idx1 = 0; idx1 <= (dispOpeHorGridCount + 1) / 2; idx1++)
                {
                    for (int idx2 = 0; idx2 <= (dispOpeVerGridCount); idx2++)
                    {
                        // idx3 and idx4 lie in the same row idx2, in mirrored columns.
                        int idx3 = (idx2) * (dispOpeHorGridCount + 1) + idx1;
                        int idx4 = (idx2) * (dispOpeHorGridCount + 1) + dispOpeHorGridCount - idx1;
                        if (idx3 > idx4)
                        {
                            break;
                        }
                        else if (idx3 == idx4)
                        {
                            // Middle column with an odd column count: the point has no partner, so
                            // only its handles are mirrored.
                            RectIntersection rect1 = geoGridRectangles[idx3];
                            RectIntersection rectBufTemp = new RectIntersection();
                            rectBufTemp.BezierOpePointBottom = rect1.BezierOpePointBottom;
                            rectBufTemp.BezierOpePointTop = rect1.BezierOpePointTop;
                            rectBufTemp.BezierOpePointRight = rect1.BezierOpePointRight;
                            rectBufTemp.BezierOpePointLeft = rect1.BezierOpePointLeft;
                            // Mirrored X is pjScreenWidth + overViewSize * 2 - X: a width of 1920
                            // with overViewSize 100 maps X 500 to 1620. Top and bottom handles
                            // keep their side, while left and right trade places.
                            rect1.BezierOpePointBottom = new Point(pjScreenWidth + overViewSize * 2 - rectBufTemp.BezierOpePointBottom.X, rectBufTemp.BezierOpePointBottom.Y);
                            rect1.BezierOpePointTop = new Point(pjScreenWidth + overViewSize * 2 - rectBufTemp.BezierOpePointTop.X, rectBufTemp.BezierOpePointTop.Y);
                            rect1.BezierOpePointRight = new Point(pjScreenWidth + overViewSize * 2 - rectBufTemp.BezierOpePointLeft.X, rectBufTemp.BezierOpePointLeft.Y);
                            rect1.BezierOpePointLeft = new Point(pjScreenWidth + overViewSize * 2 - rectBufTemp.BezierOpePointRight.X, rectBufTemp.BezierOpePointRight.Y);
                            if (rect1.Selected)
                            {
                                Point center = GetCenterPoint(rect1.Rectangle);
                                selectedRectangles.Add(rect1);
                                selectedPoints.Add(center);
                            }
                        }
                        else
                        {
                            // Two distinct entries swap selection, Bezier flag and handles through
                            // rectBufTemp, with the shape on gridCanvas exchanged wherever the
                            // Bezier flag changes, as in the vertical flip.
                            RectIntersection rect1 = geoGridRectangles[idx3];
                            RectIntersection rect2 = geoGridRectangles[idx4];

                            RectIntersection rectBufTemp = new RectIntersection();
                            rectBufTemp.Selected = rect1.Selected;
                            rectBufTemp.IsBezierEnable = rect1.IsBezierEnable;
                            rectBufTemp.BezierOpePointBottom = rect1.BezierOpePointBottom;
                            rectBufTemp.BezierOpePointTop = rect1.BezierOpePointTop;
                            rectBufTemp.BezierOpePointRight = rect1.BezierOpePointRight;
                            rectBufTemp.BezierOpePointLeft = rect1.BezierOpePointLeft;
                            rect1.Selected = rect2.Selected;
                            if (rect1.Selected)
                            {
                                Point center = GetCenterPoint(rect1.Rectangle);
                                selectedRectangles.Add(rect1);
                                selectedPoints.Add(center);
                            }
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
                            rect1.IsBezierEnable = rect2.IsBezierEnable;
                            // Handles are mirrored in X; rect1's right handle is built from
                            // rect2's left and its left from rect2's right.
                            rect1.BezierOpePointBottom = new Point(pjScreenWidth + overViewSize * 2 - rect2.BezierOpePointBottom.X, rect2.BezierOpePointBottom.Y);
                            rect1.BezierOpePointTop = new Point(pjScreenWidth + overViewSize * 2 - rect2.BezierOpePointTop.X, rect2.BezierOpePointTop.Y);
                            rect1.BezierOpePointRight = new Point(pjScreenWidth + overViewSize * 2 - rect2.BezierOpePointLeft.X, rect2.BezierOpePointLeft.Y);
                            rect1.BezierOpePointLeft = new Point(pjScreenWidth + overViewSize * 2 - rect2.BezierOpePointRight.X, rect2.BezierOpePointRight.Y);
                            rect2.Selected = rectBufTemp.Selected;
                            if (rect2.Selected)
                            {
                                Point center = GetCenterPoint(rect2.Rectangle);
                                selectedRectangles.Add(rect2);
                                selectedPoints.Add(center);
                            }
                            if (rectBufTemp.IsBezierEnable != rect2.IsBezierEnable)
                            {
                                if (rectBufTemp.IsBezierEnable)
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
                            // rect2 receives rect1's old state from rectBufTemp the same way.
                            rect2.IsBezierEnable = rectBufTemp.IsBezierEnable;
                            rect2.BezierOpePointBottom = new Point(pjScreenWidth + overViewSize * 2 - rectBufTemp.BezierOpePointBottom.X, rectBufTemp.BezierOpePointBottom.Y);
                            rect2.BezierOpePointTop = new Point(pjScreenWidth + overViewSize * 2 - rectBufTemp.BezierOpePointTop.X, rectBufTemp.BezierOpePointTop.Y);
                            rect2.BezierOpePointRight = new Point(pjScreenWidth + overViewSize * 2 - rectBufTemp.BezierOpePointLeft.X, rectBufTemp.BezierOpePointLeft.Y);
                            rect2.BezierOpePointLeft = new Point(pjScreenWidth + overViewSize * 2 - rectBufTemp.BezierOpePointRight.X, rectBufTemp.BezierOpePointRight.Y);
                        }
                    }
                }
                // As in the vertical flip, handles reappear only for a single selected point.
                DeleteBezierOpePoint();
                if (selectedRectangles.Count == 1)
                {
                    ShowBezierOpePoint();
                }
            }
            // FlipHor then mirrors the corner values, messages and native grid.
            FlipHor();
            ShowCoordinate();
            UndoUtils.Add(new UndoGeoGridFlipH { OwnerUIParts = this });
        }
    }
}
