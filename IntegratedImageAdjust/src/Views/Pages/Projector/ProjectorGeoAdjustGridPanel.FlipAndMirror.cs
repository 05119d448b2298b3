/*
 * Flips and mirrors a projector geometry-warp adjustment, and turns selected grid points into
 * Bezier points, keeping the view model, the slider controls and a native grid calculator in step.
 * Each flip or mirror first reads the current adjustment with GetGeoWarpAdjData. It then writes
 * swapped and sign-changed four-corner values into the view model and sends swapped pincushion,
 * negated linearity and negated rotation values through WeakReferenceMessenger tokens. FlipVer in
 * every case, and the mirror methods in the non-zero adjustment mode, then flip the native grid
 * through _gridCalcHandle; the mirror methods also move each selected point, refresh all points
 * and push the result with SendGeoWarpData. The Bezier conversion fills the shared
 * bezierPointsUndo record, which the mouse handler hands to UndoUtils and then clears.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;

namespace LorviZa.Views.Pages.Projector;

/// <summary>
/// GridPanel class view
/// </summary>
public partial class ProjectorGeoAdjustGridPanel
{
    /// <summary>
    /// FlipVer
    /// </summary>
    public void FlipVer()
    {
        // Snapshot of the adjustment before any change; every swap below reads its old values from
        // this snapshot rather than from the view model being written, so writing one corner never
        // feeds into the value written for its partner.
        var oldData = GetGeoWarpAdjData();
        // Holds one old value while its partner corner is written, as the temporary in a
        // two-variable swap.
        double value = 0;

        // Outside keystone mode the four corners swap top with bottom; in keystone mode only the
        // three keystone values are negated. Both paths still reach the native vertical flip at
        // the end of the method.
        if (!_isKeyStone)
        {
            // 1.2 Update value to Matrix Warp
            // Angle Y_top-left => Angle Y_bottom-left
            value = oldData.FourCornerUL_H;
            // Top and bottom swap with horizontal components kept as they are; only the vertical
            // components change sign.
            viewModel.FourCornerLTH = oldData.FourCornerBL_H;
            // Every corner write in this file is followed by adding 0.0000001, so the property is
            // set twice and ends just above the swapped value; for example, an old bottom-left H
            // of 5 leaves FourCornerLTH at 5.0000001.
            viewModel.FourCornerLTH += 0.0000001;

            viewModel.FourCornerLBH = value;
            viewModel.FourCornerLBH += 0.0000001;

            // Angle X_top-left => Angle X_bottom-left
            value = oldData.FourCornerUL_V;
            // Worked example: with UL_V = 3 and BL_V = -2, FourCornerLTV becomes 2.0000001 and
            // FourCornerLBV becomes -2.9999999.
            viewModel.FourCornerLTV = -1 * oldData.FourCornerBL_V;
            viewModel.FourCornerLTV += 0.0000001;

            viewModel.FourCornerLBV = -1 * value;
            viewModel.FourCornerLBV += 0.0000001;

            // Angle Y_top-right => Angle Y_bottom-right
            value = oldData.FourCornerUR_H;
            // The right-hand pair repeats the left-hand swap: H values exchanged unchanged, V
            // values exchanged and negated.
            viewModel.FourCornerRTH = oldData.FourCornerBR_H;
            viewModel.FourCornerRTH += 0.0000001;

            viewModel.FourCornerRBH = value;
            viewModel.FourCornerRBH += 0.0000001;

            // Angle X_top-right => Angle X_bottom-right
            value = oldData.FourCornerUR_V;
            viewModel.FourCornerRTV = -1 * oldData.FourCornerBR_V;
            viewModel.FourCornerRTV += 0.0000001;

            viewModel.FourCornerRBV = -1 * value;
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
        }
        else
        {
            // In keystone mode, RotationX, ShiftY and Rotation are each sent negated to their own
            // token, and no view-model corner is written.
            var X = new TransferValueMessage<double>((-1) * oldData.KeyStoneRotationX);
            WeakReferenceMessenger.Default.Send(X, MessageToken.RefreshFmpGeoKeyStoneVK);
            var Y = new TransferValueMessage<double>((-1) * oldData.KeyStoneShiftY);
            WeakReferenceMessenger.Default.Send(Y, MessageToken.RefreshFmpGeoKeyStoneVB);
            var rotation = new TransferValueMessage<double>((-1) * oldData.KeyStoneRotation);
            WeakReferenceMessenger.Default.Send(rotation, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel);
        }

        // 0: 3d、1:2d
        var isProjection2D = _geoAdjMode != 0;
        // The native grid is flipped only after the view model and sliders have been updated, and
        // before SendGeoWarpData reads the state to send.
        _gridCalcNative.GridManager_FlipV(_gridCalcHandle, isProjection2D);
        // Pushes the updated warp data once all the changes above are in place.
        viewModel.SendGeoWarpData(0, true);
    }

    /// <summary>
    /// MirrorHor
    /// </summary>
    public void MirrorHor(List<RmiaPosition2D> listPosition, List<RmiaPosition2D> listMove)
    {
        // listPosition and listMove are read only in two places: the single-position mode-0 path
        // uses the first entry of listPosition, and the non-zero-mode path indexes both lists in
        // step with selectedRectangles.
        var oldData = GetGeoWarpAdjData();
        double value = 0;
        // In mode 0, only a call with exactly one position changes anything; with any other count,
        // the method passes through both branches and returns with nothing written or sent.
        if (_geoAdjMode == 0)
        {
            // X of the position selects left (0) or right (1), and Y selects top (0) or bottom
            // (1). The corner at that position keeps its values and the other three are rewritten;
            // coordinates outside 0 and 1 write no corner but still send the messages below.
            if (listPosition.Count is 1)
            {
                var position = listPosition[0];
                // Position (0,0) leaves top-left alone. A horizontal mirror negates H and keeps V,
                // so UL_H = 4 gives FourCornerRTH = -3.9999999.
                if (position.X == 0 && position.Y == 0)
                {
                    // Angle Y_top-left => Angle Y_top-right
                    value = oldData.FourCornerUL_H;
                    viewModel.FourCornerRTH = (-1) * value;
                    viewModel.FourCornerRTH += 0.0000001;

                    value = oldData.FourCornerUL_V;
                    viewModel.FourCornerRTV = value;
                    viewModel.FourCornerRTV += 0.0000001;

                    value = oldData.FourCornerBL_H;
                    // Bottom-left and bottom-right exchange H values, each negated, through value,
                    // which still holds BL_H.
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
                // Returns before the native grid is touched, so this path changes only view-model
                // corners and sliders and does not call SendGeoWarpData.
                return;
            }
        }
        else
        {
            // Angle Y_top-left => Angle Y_top-right
            value = oldData.FourCornerUL_H;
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
            // The native horizontal flip runs before the points are moved, so the offsets in
            // listMove are applied to the already-mirrored grid.
            _gridCalcNative.GridManager_FlipH(_gridCalcHandle, isProjection2D);
            var isControlPointUsed = false;
            var isLineInterpolationUsed = false;
            // Move the grid's position.
            for (var i = 0; i < selectedRectangles.Count; i++)
            {
                // The grid point is addressed row first (Y) and column second (X), while the
                // offset is passed X then Y; for position (X 3, Y 2) and move (5, -1), the call
                // gets 2, 3, 5, -1.
                _gridCalcNative.GridManager_MovePoint(_gridCalcHandle, (uint)listPosition[i].Y, (uint)listPosition[i].X, listMove[i].X, listMove[i].Y, ref isControlPointUsed, ref isLineInterpolationUsed);
                // Move the nearby grid's position.
                var rect = selectedRectangles[i];
                // geoGridRectangles is laid out row by row with dispGridHorCount + 1 points per
                // row. With dispGridHorCount = 4 and a point at VerIdx 2, HorIdx 3, the left
                // neighbour is element 12, the upper one 8, the right one 14 and the lower one 18.
                if (rect.HorIdx > 0 && !geoGridRectangles.ElementAt((int)(rect.VerIdx * (dispGridHorCount + 1) + rect.HorIdx - 1)).IsBezierEnable)
                {
                    // A segment is named by its lower-index end point plus 0 for a horizontal line
                    // or 1 for a vertical one; the line to the left neighbour therefore starts at
                    // HorIdx - 1. Smoothing is turned off only when that neighbour is not a Bezier
                    // point.
                    _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx - 1, rect.VerIdx, 0, false);
                }
                if (rect.VerIdx > 0 && !geoGridRectangles.ElementAt((int)((rect.VerIdx - 1) * (dispGridHorCount + 1) + rect.HorIdx)).IsBezierEnable)
                {
                    _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx - 1, 1, false);
                }
                // HorIdx < dispGridHorCount and VerIdx < dispGridVerCount keep the right and lower
                // neighbours inside the grid, whose last index on each axis is the display count
                // itself.
                if (rect.HorIdx < dispGridHorCount && !geoGridRectangles.ElementAt((int)(rect.VerIdx * (dispGridHorCount + 1) + rect.HorIdx + 1)).IsBezierEnable)
                {
                    _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 0, false);
                }
                if (rect.VerIdx < dispGridVerCount && !geoGridRectangles.ElementAt((int)((rect.VerIdx + 1) * (dispGridHorCount + 1) + rect.HorIdx)).IsBezierEnable)
                {
                    _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 1, false);
                }
                // Redraws the moved point's Bezier curves with a zero extra offset, after the
                // native point and its neighbouring line settings are updated.
                DrawMovingGridsBezierByOpePoint(selectedRectangles[i], 0, 0);
            }
            // A single refresh after all moves lets the native grid recompute every point once,
            // before the data is sent.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

            viewModel.SendGeoWarpData(0, true);
        }
    }

    /// <summary>
    /// MirrorVer
    /// </summary>
    public void MirrorVer(List<RmiaPosition2D> listPosition, List<RmiaPosition2D> listMove)
    {
        // Same structure as MirrorHor, but top and bottom are exchanged: H values keep their sign
        // and V values are negated.
        var oldData = GetGeoWarpAdjData();
        double value = 0;
        if (_geoAdjMode == 0)
        {
            // As in MirrorHor, mode 0 only acts on exactly one position, and the corner at that
            // position (X left/right, Y top/bottom) keeps its values.
            if (listPosition.Count is 1)
            {
                var position = listPosition[0];
                // Position (0,0) leaves top-left alone; bottom-left takes the top-left values with
                // V negated, and the right pair swaps fully. For example, UL_V = 3 gives
                // FourCornerLBV = -2.9999999.
                if (position.X == 0 && position.Y == 0)
                {
                    // Angle Y_top-left => Angle Y_bottom-left
                    value = oldData.FourCornerUL_H;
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
                // Returns without touching the native grid or calling SendGeoWarpData, as in the
                // single-point horizontal mirror.
                return;
            }
        }
        else
        {
            // In the non-zero mode, all four corners swap top with bottom exactly as FlipVer does
            // outside keystone mode.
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
            // Vertical flip of the native grid; isProjection2D is always true in this branch.
            _gridCalcNative.GridManager_FlipV(_gridCalcHandle, isProjection2D);
            var isControlPointUsed = false;
            var isLineInterpolationUsed = false;
            // Move the grid's position.
            for (var i = 0; i < selectedRectangles.Count; i++)
            {
                // listPosition, listMove and selectedRectangles must line up index by index, with
                // Y passed as the row and X as the column.
                _gridCalcNative.GridManager_MovePoint(_gridCalcHandle, (uint)listPosition[i].Y, (uint)listPosition[i].X, listMove[i].X, listMove[i].Y, ref isControlPointUsed, ref isLineInterpolationUsed);
                // Move the nearby grid's position.
                var rect = selectedRectangles[i];
                // Same row-major neighbour lookup and segment naming as in MirrorHor: 0 for
                // horizontal lines and 1 for vertical ones, each keyed by its lower-index end.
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
            // One refresh after every point has moved, then the warp data is pushed.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

            viewModel.SendGeoWarpData(0, true);
        }
    }

    /// <summary>
    /// Converts every selected grid point that is not yet a Bezier point and records the selection
    /// before and after, in bezierPointsUndo, for undo.
    /// </summary>
    private void SelectedRect2Bezier()
    {
        // The undo record is created only when none is pending, so a record left over from an
        // earlier call is reused instead of replaced.
        if (bezierPointsUndo is null)
        {
            bezierPointsUndo = new()
            {
                OwnerUIParts = this
            };
        }
        // The before-state is captured here, ahead of the loop that changes IsBezierEnable, and
        // the after-state once every change is done.
        bezierPointsUndo.EnableBezierAction = true;
        bezierPointsUndo.OldSelectedRectangles = CloneRectList(selectedRectangles);

        foreach (var rect in selectedRectangles)
        {
            // Points that are already Bezier are skipped, so repeated calls do not redraw them or
            // recompute their operation points.
            if (!rect.IsBezierEnable)
            {
                // The point's square marker on the canvas is replaced by its ellipse marker before
                // the Bezier flag and operation points are set.
                gridCanvas.RemoveChild(rect.Rectangle);
                gridCanvas.AddChild(rect.Ellipse);
                rect.IsBezierEnable = true;
                CalcBezierOpePoint(rect);
                DrawMovingGridsBezierByOpePoint(rect, 0, 0);
            }
        }
        // Native points are refreshed once after all conversions, then existing operation-point
        // handles are removed.
        _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
        DeleteBezierOpePoint();
        // Operation-point handles are shown only when exactly one point is selected; with several
        // points selected, none are shown.
        if (selectedRectangles.Count == 1)
        {
            ShowBezierOpePoint();
        }

        bezierPointsUndo.NewSelectedRectangles = CloneRectList(selectedRectangles);
        // Pushes the warp data after the native refresh, so it includes the new Bezier points.
        viewModel.SendGeoWarpData(0, true);
    }

    private void enableBezier_MouseDown(object sender, RoutedEventArgs e)
    {
        // Performs the conversion, which leaves bezierPointsUndo filled in.
        SelectedRect2Bezier();

        if (bezierPointsUndo is not null)
        {
            // The finished record is handed to UndoUtils and the field is cleared, so the next
            // conversion starts a fresh record instead of changing one already on the undo list.
            UndoUtils.Add(bezierPointsUndo);
            bezierPointsUndo = null;
        }
    }
}
