/*
 * Manages the geometry-adjustment settings of the grid panel for one projector output. Setter
 * methods pass corner, pincushion, keystone, linearity and rotation values to the native grid
 * calculator through _gridCalcNative and _gridCalcHandle, then optionally push the result out by
 * invoking the view model's SendGeoWarpData by name. The native side returns grid lines through
 * OpeGridCallback and DispGridCallback, which copy them into the warp arrays that SetGridNum
 * sizes; SetGridNum must therefore run before those callbacks fill the arrays. _geoAdjMode (0 or
 * 1) selects which grid is edited and what SetGridNum builds. Grid points and bezier handles are
 * saved into the WarpAdjustData from GetGeoWarpAdjData and restored from there or from an object
 * file.
 */
using log4net;
using Newtonsoft.Json.Linq;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Wpf.Ui.Controls;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using Path = System.IO.Path;
using Point = System.Windows.Point;
namespace LorviZa.Views.Pages.Object.Device.FMP;

public partial class Fmp3DSimGeoAdjustGridPanel : global::LorviZa.Views.Pages.BasePage
{
    /// <summary>
    /// 操作グリッド（制御点）呼び出し関数: copies the horizontal and vertical lines of the operation
    /// grid out of unmanaged memory into warpDataOpeH / warpDataOpeV, laid out as in DispGridCallback
    /// (row i of the horizontal buffer starts i * horGridSize entries in, column k of the vertical one
    /// k * verGridSize entries in), and hands them to the canvas. As many rows and columns are read as
    /// the arrays were allocated with for the operation grid. The point buffer pWarpDataP is not read.
    /// </summary>
    public void OpeGridCallback(IntPtr pWarpDataP, IntPtr pWarpDataH, IntPtr pWarpDataV, uint horGridSize, uint verGridSize)
    {
        // Each entry in the unmanaged buffers takes this many bytes; offsets are computed in long
        // arithmetic because int times uint widens to long. For example, with horGridSize 10, row
        // 1 column 2 is entry 12, at byte offset 12 * size.
        int size = Marshal.SizeOf(typeof(LorviZa.Service.RmiaPosition2D));
        // The row count is the first dimension that SetGridNum allocated, which is VerSize + 1:
        // two rows in mode 0, where the operation grid is 1x1, and ver + 1 in mode 1.
        int opeRows = warpDataOpeH.GetLength(0);
        for (int i = 0; i < opeRows; i++)
        {
            // horGridSize entries are stored per row, so horGridSize must not exceed the second
            // dimension allocated in SetGridNum, or the store throws IndexOutOfRangeException.
            for (int j = 0; j < horGridSize; j++)
            {
                warpDataOpeH[i, j] = Marshal.PtrToStructure<LorviZa.Service.RmiaPosition2D>(new IntPtr(pWarpDataH.ToInt64() + (i * horGridSize + j) * size));
            }
        }
        int opeCols = warpDataOpeV.GetLength(0);
        for (int k = 0; k < opeCols; k++)
        {
            for (int l = 0; l < verGridSize; l++)
            {
                warpDataOpeV[k, l] = Marshal.PtrToStructure<LorviZa.Service.RmiaPosition2D>(new IntPtr(pWarpDataV.ToInt64() + (k * verGridSize + l) * size));
            }
        }
        // The horizontal set is passed as horGridSize wide by opeRows tall, and the vertical set
        // as opeCols lines of verGridSize points, matching the two copy loops above.
        gridCanvas.SetOpeWarpData(warpDataOpeH, (int)horGridSize, opeRows, warpDataOpeV, opeCols, (int)verGridSize, realScaleX, realScaleY, paddingLeft, paddingTop, _zoom);
    }

    public void DispGridCallback(IntPtr pWarpDataH, IntPtr pWarpDataV, uint horGridSize, uint verGridSize)
    {
        //不是基准网格模式时不走此流程
        if (_geoAdjMode != 0)
        {
            // Display-grid lines are only kept in mode 0, so in mode 1 the arrays and the canvas
            // are left untouched.
            return;
        }
        LorviZa.Service.RmiaPosition2D rmiaPosition2D;
        // One horizontal line is read per display-grid row boundary: dispOpeVerGridCount rows give
        // dispOpeVerGridCount + 1 lines. This matches the first dimension SetGridNum gave
        // warpDataDispH in mode 0.
        for (int i = 0; i < dispOpeVerGridCount + 1; i++)
        {
            // The start of line i lies i * horGridSize entries into the buffer; the inner loop
            // then steps one entry at a time along that line.
            IntPtr intPtr = new IntPtr(pWarpDataH.ToInt64() + i * horGridSize * Marshal.SizeOf(typeof(LorviZa.Service.RmiaPosition2D)));
            for (int j = 0; j < horGridSize; j++)
            {
                object obj = Marshal.PtrToStructure(new IntPtr(intPtr.ToInt64() + j * Marshal.SizeOf(typeof(LorviZa.Service.RmiaPosition2D))), typeof(LorviZa.Service.RmiaPosition2D));
                // A slot is only overwritten when the marshalled object is non-null; otherwise it
                // keeps the value from the previous callback.
                if (obj != null)
                {
                    rmiaPosition2D = (LorviZa.Service.RmiaPosition2D)obj;
                    warpDataDispH[i, j] = rmiaPosition2D;
                }
            }
        }
        // Vertical lines mirror the horizontal pass: dispOpeHorGridCount + 1 columns, each
        // verGridSize entries long, starting k * verGridSize entries into the buffer.
        for (int k = 0; k < dispOpeHorGridCount + 1; k++)
        {
            IntPtr intPtr = new IntPtr(pWarpDataV.ToInt64() + k * verGridSize * Marshal.SizeOf(typeof(LorviZa.Service.RmiaPosition2D)));
            for (int l = 0; l < verGridSize; l++)
            {
                object obj = Marshal.PtrToStructure(new IntPtr(intPtr.ToInt64() + l * Marshal.SizeOf(typeof(LorviZa.Service.RmiaPosition2D))), typeof(LorviZa.Service.RmiaPosition2D));
                if (obj != null)
                {
                    rmiaPosition2D = (LorviZa.Service.RmiaPosition2D)obj;
                    warpDataDispV[k, l] = rmiaPosition2D;
                }
            }
        }
        // The display canvas gets the same scale, padding and zoom as the operation grid, so both
        // overlays line up.
        gridCanvas.SetDispWarpData(warpDataDispH, (int)horGridSize, dispOpeVerGridCount + 1, warpDataDispV, dispOpeHorGridCount + 1, (int)verGridSize, realScaleX, realScaleY, paddingLeft, paddingTop, _zoom);
    }

    public void SetGeoAdjustMode(int mode, bool isSendToFmp)
    {
        // The native side is told whether mode 0 is active on every call, even when the mode does
        // not change.
        bool enable = mode == 0;
        _gridCalcNative?.GridManager_SetGeoAdjMode(_gridCalcHandle, enable);
        if (_geoAdjMode != mode)
        {
            // The field is updated before SetGridNum runs, because SetGridNum branches on
            // _geoAdjMode to decide which grid to rebuild.
            _geoAdjMode = mode;
            selectedRectangles.Clear();
            selectedPoints.Clear();
            if (mode == 0)
            {
                if (isSendToFmp)
                {
                    // Bezier handles are captured before SetGridNum deletes the bezier points and
                    // redraws the operation grid lines.
                    StoreLastBezierPointInfo();
                }
                SetGridNum(dispOpeHorGridCount, dispOpeVerGridCount, isSendToFmp);
                Utilities.Utilities.SetFieldValueByName(viewModel, "ToolBarVisibility", System.Windows.Visibility.Hidden);
            }
            else
            {
                if (1 == mode)
                {
                    SetGridNum(dispOpeHorGridCount, dispOpeVerGridCount, isSendToFmp);
                    Utilities.Utilities.SetFieldValueByName(viewModel, "ToolBarVisibility", System.Windows.Visibility.Visible);
                    if (isSendToFmp)
                    {
                        // Handles are restored after SetGridNum has redrawn the grid.
                        // ReLoadBezierPointInfo does nothing if the stored count no longer matches
                        // the rectangle count.
                        ReLoadBezierPointInfo();
                    }
                }
            }
        }
    }

    public int GetGeoAdjustMode()
    {
        return _geoAdjMode;
    }

    public void SetFmpGeoEnable(bool enable)
    {
        Utilities.Utilities.SetFieldValueByName(viewModel, "GeoEnable", enable);
        FmpController fmpControllerByOutput = GetFmpControllerByOutput(_projectId);
        int fmpOutputIndex = GetFmpOutputIndex(_projectId);
        if (fmpControllerByOutput != null)
        {
            // The controller receives value index 2 when geometry is enabled and 1 when it is
            // disabled.
            int valueIdx = (enable ? 2 : 1);
            LorviZa.Service.IIAPjCmdValueSet value = default(LorviZa.Service.IIAPjCmdValueSet);
            value.valueIdx = valueIdx;
            fmpControllerByOutput.SetGeometoryMode(fmpOutputIndex, value);
        }
        _gridCalcNative?.GridManager_SetGeoAdjEnable(_gridCalcHandle, enable);
        RefreshOpeRects();
        object fieldValueByName = Utilities.Utilities.GetFieldValueByName(viewModel, "FlipAngle");
        // Each selected rectangle is deselected, given the view model's FlipAngle when one is set,
        // and redrawn before the selection lists are cleared.
        foreach (LorviZa.Controls.RectIntersection selectedRectangle in selectedRectangles)
        {
            selectedRectangle.Selected = false;
            selectedRectangle.IsBezierOpePointSelected = false;
            if (fieldValueByName != null)
            {
                selectedRectangle.FlipAngle = (int)fieldValueByName;
            }
            selectedRectangle.refreshRectangle();
        }
        selectedRectangles.Clear();
        selectedPoints.Clear();
        // The native grid is refreshed and warp data sent only after the page has loaded; before
        // that, only local state changes.
        if (_isPageLoaded)
        {
            _gridCalcNative?.GridManager_RefreshAllPoint(_gridCalcHandle);
            Utilities.Utilities.InvokeMethod(viewModel, "SendGeoWarpData", null);
        }
        ShowCoordinate();
    }

    public void SetProjectorGeoSaveIn(int index)
    {
        Utilities.Utilities.SetFieldValueByName(viewModel, "SaveInIndex", index);
        // The current grid is saved before the native side switches slot and InitWarpData reloads
        // it.
        StoreLastWarpData();
        if (IIAController.Controller.MasterDataManager.Default.GetObject(_projectId) is ProjectorObject projectorObject)
        {
            DateTime value = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.Local);
            // GeoSaveInIndex still holds the previous slot here, so the timestamp goes to the slot
            // being left; the index is moved to the new slot on the following line. The time is
            // local and formatted as yyyy/MM/dd HH:mm:ss.
            projectorObject.AdjustInfo.WarpHistoryList[projectorObject.AdjustInfo.GeoSaveInIndex].SavedTime = $"{value:yyyy/MM/dd HH:mm:ss}";
            projectorObject.AdjustInfo.GeoSaveInIndex = index;
        }
        _gridCalcNative?.GridManager_SetGeoAdjProjectorSaveIn(_gridCalcHandle, (uint)index);
        InitWarpData();
        if (_isPageLoaded)
        {
            _gridCalcNative?.GridManager_RefreshAllPoint(_gridCalcHandle);
            Utilities.Utilities.InvokeMethod(viewModel, "SendGeoWarpData", null);
        }
    }

    public void SetKeyStoneMode(bool isKeyStone, bool isSendToFmp)
    {
        _isKeyStone = isKeyStone;
        _gridCalcNative?.GridManager_SetKeyStoneMode(_gridCalcHandle, isKeyStone);
        // The grid is rebuilt with the current counts so the native keystone flag takes effect on
        // the freshly drawn lines.
        SetGridNum(dispOpeHorGridCount, dispOpeVerGridCount, isSendToFmp);
        selectedRectangles.Clear();
        selectedPoints.Clear();
        if (_geoAdjMode == 0 && _isKeyStone)
        {
            // In mode 0 with keystone, the operation lines stay hidden. In every other case they
            // are hidden and shown again so they are redrawn.
            HideOpeGridLine();
        }
        else
        {
            HideOpeGridLine();
            ShowOpeGridLine();
        }
    }

    public void Set4CornerPoint(double ptLTX, double ptLTY, double ptRTX, double ptRTY,
        double ptLBX, double ptLBY, double ptRBX, double ptRBY,
        int pincushionU, int pincushionD, int pincushionL, int pincushionR,
        bool isAutoReduce, bool isSendToFmp)
    {
        Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLTH", ptLTX);
        Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLTV", ptLTY);
        Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRTH", ptRTX);
        Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRTV", ptRTY);
        Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLBH", ptLBX);
        Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLBV", ptLBY);
        Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRBH", ptRBX);
        Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRBV", ptRBY);
        LorviZa.Service.RmiaPosition2D bttomLeftWarpPos = default(LorviZa.Service.RmiaPosition2D);
        // Each corner is divided by the screen aspect value and placed on a unit square. Left-top
        // sits at (0,0), right-top at (1,0), left-bottom at (0,1) and right-bottom at (1,1), each
        // plus its offset. For example, ptRTX 20 with pjScreenWidthAspect 200 gives X = 1.1. The
        // local names do not follow this layout.
        bttomLeftWarpPos.X = ptLTX / pjScreenWidthAspect;
        bttomLeftWarpPos.Y = ptLTY / pjScreenHeightAspect;
        LorviZa.Service.RmiaPosition2D bottomRightWarpPos = default(LorviZa.Service.RmiaPosition2D);
        bottomRightWarpPos.X = 1.0 + ptRTX / pjScreenWidthAspect;
        bottomRightWarpPos.Y = ptRTY / pjScreenHeightAspect;
        LorviZa.Service.RmiaPosition2D topLeftWarpPos = default(LorviZa.Service.RmiaPosition2D);
        topLeftWarpPos.X = ptLBX / pjScreenWidthAspect;
        topLeftWarpPos.Y = 1.0 + ptLBY / pjScreenHeightAspect;
        LorviZa.Service.RmiaPosition2D topRightWarpPos = default(LorviZa.Service.RmiaPosition2D);
        topRightWarpPos.X = 1.0 + ptRBX / pjScreenWidthAspect;
        topRightWarpPos.Y = 1.0 + ptRBY / pjScreenHeightAspect;
        // Pincushion amounts arrive as whole percentages: 15 becomes 0.15.
        double vUpper = pincushionU / 100.0;
        double vLower = pincushionD / 100.0;
        double hLeft = pincushionL / 100.0;
        double hRight = pincushionR / 100.0;
        // Corner positions are passed in the order left-top, right-top, right-bottom, left-bottom,
        // derived as above. The amounts follow in the order left, upper, right, lower.
        _gridCalcNative?.GridManager_SetPinCushion(_gridCalcHandle, ref bttomLeftWarpPos, ref bottomRightWarpPos, ref topRightWarpPos, ref topLeftWarpPos, hLeft, vUpper, hRight, vLower, isAutoReduce);
        // Nothing is sent while the mouse button is held, so a drag does not push data on every
        // step.
        if (isSendToFmp && !mouseDown)
        {
            Utilities.Utilities.InvokeMethod(viewModel, "SendGeoWarpData", null);
        }
    }

    public void SetAutoReduction(bool isAuto)
    {
        _gridCalcNative?.GridManager_AutoReduction(_gridCalcHandle, isAuto);
    }

    public void SetGridNum(int hor, int ver, bool isSendToFmp)
    {
        // A full snapshot of the geometry grid, (guideLineGridVerCount + 1) *
        // (guideLineGridHorCount + 1) points, is taken together with a clone of the rectangles. It
        // is kept in setGridSizeUndo, not added to UndoUtils here.
        LorviZa.Service.RmiaPosition2D[] array =  new LorviZa.Service.RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
        _gridCalcNative?.GridManager_GetGeometryGridData(_gridCalcHandle, array);
        setGridSizeUndo = new UndoGeoSetGridSize
        {
            OldOptGridRectangles = CloneRectList(geoGridRectangles),
            OldRealGridData = array
        };
        DeleteBezierOpePoint();
        TransferValueMessage<int> value;
        TransferValueMessage<int> value2;
        if (_geoAdjMode == 0)
        {
            dispOpeHorGridCount = hor;
            dispOpeVerGridCount = ver;
            // In mode 0 the editable operation grid is fixed at 1x1, giving 2x2 points, while hor
            // and ver set the display grid.
            dispGridHorCount = 1;
            dispGridVerCount = 1;
            dispPointHorCount = dispGridHorCount + 1;
            dispPointVerCount = dispGridVerCount + 1;
            DeleteOpeGridLine();
            DrawOpeGridLine();
            LorviZa.Service.RmiaUnitSize gridSize = default(LorviZa.Service.RmiaUnitSize);
            gridSize.HorSize = 1;
            gridSize.VerSize = 1;
            // Each array's second dimension is HorSize * (guideLineGridHorCount / HorSize + 3),
            // using integer division. For example, with 32 guide cells: HorSize 1 gives 35,
            // HorSize 4 gives 44, and HorSize 5 gives 45. hor and ver must be nonzero, or this
            // throws DivideByZeroException.
            warpDataOpeH = new LorviZa.Service.RmiaPosition2D[gridSize.VerSize + 1, gridSize.HorSize * (guideLineGridHorCount / gridSize.HorSize + 3)];
            warpDataOpeV = new LorviZa.Service.RmiaPosition2D[gridSize.HorSize + 1, gridSize.VerSize * (guideLineGridVerCount / gridSize.VerSize + 3)];
            _gridCalcNative?.GridManager_SetOpeGridNum(_gridCalcHandle, ref gridSize);
            if (_isKeyStone)
            {
                HideOpeGridLine();
            }
            HideRealGridLine();
            DeleteBezierOpePoint();
            DeleteDispGridLine();
            LorviZa.Service.RmiaUnitSize dispGridSize = default(LorviZa.Service.RmiaUnitSize);
            dispGridSize.HorSize = hor;
            dispGridSize.VerSize = ver;
            // The display arrays take ver + 1 horizontal and hor + 1 vertical lines, the row
            // counts that DispGridCallback reads.
            warpDataDispH = new LorviZa.Service.RmiaPosition2D[dispGridSize.VerSize + 1, dispGridSize.HorSize * (guideLineGridHorCount / dispGridSize.HorSize + 3)];
            warpDataDispV = new LorviZa.Service.RmiaPosition2D[dispGridSize.HorSize + 1, dispGridSize.VerSize * (guideLineGridVerCount / dispGridSize.VerSize + 3)];
            _gridCalcNative?.GridManager_SetDispGridNum(_gridCalcHandle, ref dispGridSize);
        }
        else if (_geoAdjMode == 1)
        {
            // In mode 1 hor and ver size both the operation grid and the point counts. The
            // display-grid arrays are not reallocated.
            dispGridHorCount = hor;
            dispGridVerCount = ver;
            dispPointHorCount = dispGridHorCount + 1;
            dispPointVerCount = dispGridVerCount + 1;
            dispOpeHorGridCount = hor;
            dispOpeVerGridCount = ver;
            selectedRectangles.Clear();
            selectedPoints.Clear();
            ShowCoordinate();
            DeleteOpeGridLine();
            DrawOpeGridLine();
            ShowRealGridLine();
            DeleteDispGridLine();
            RefreshMiddleButton();
            LorviZa.Service.RmiaUnitSize gridSize2 = default(LorviZa.Service.RmiaUnitSize);
            gridSize2.HorSize = hor;
            gridSize2.VerSize = ver;
            warpDataOpeH = new LorviZa.Service.RmiaPosition2D[gridSize2.VerSize + 1, gridSize2.HorSize * (guideLineGridHorCount / gridSize2.HorSize + 3)];
            warpDataOpeV = new LorviZa.Service.RmiaPosition2D[gridSize2.HorSize + 1, gridSize2.VerSize * (guideLineGridVerCount / gridSize2.VerSize + 3)];
            _gridCalcNative?.GridManager_SetOpeGridNum(_gridCalcHandle, ref gridSize2);
        }
        if (isSendToFmp)
        {
            Utilities.Utilities.InvokeMethod(viewModel, "SendGeoWarpData", null);
        }
        // The new counts are broadcast whatever the mode, including when neither branch ran.
        value = new TransferValueMessage<int>(hor);
        WeakReferenceMessenger.Default.Send(value, MessageToken.RefreshFmpGeoOptGridNumH);
        value2 = new TransferValueMessage<int>(ver);
        WeakReferenceMessenger.Default.Send(value2, MessageToken.RefreshFmpGeoOptGridNumV);
        // Newly drawn operation points are given the current zoom.
        SetOpePointScale(_zoom);
    }
    public void SetCoordinateMode(int coordMode)
    {
        _coordinateMode = coordMode;
        foreach (LorviZa.Controls.RectIntersection geoGridRectangle in geoGridRectangles)
        {
            geoGridRectangle.CoordinateDispMode = _coordinateMode;
        }
    }

    public void SetCoordinate(double h, double v)
    {
        // This works only in mode 1, with at least one selection and no drag in progress; only the
        // first selected rectangle is moved.
        if (selectedRectangles.Count <= 0 || mouseDown || _geoAdjMode != 1)
        {
            return;
        }
        UndoMouseEvent undoMouseEvent = new UndoMouseEvent();
        undoMouseEvent.OwnerUIParts = this;
        CollectUndoPointsInfo(undoMouseEvent, isOld: true);
        Point centerPoint = GetCenterPoint(selectedRectangles[0].Rectangle);
        // The move is replayed as a synthetic press, move and release, so the normal mouse
        // handlers do the update. The target is h and v shifted by the canvas padding: h 100 with
        // paddingLeft 20 gives X 120.
        Grid_MouseLeftButtonDown(centerPoint);
        centerPoint.X = h + paddingLeft;
        centerPoint.Y = v + paddingTop;
        Grid_MouseMove(centerPoint);
        // _isFromCoordinate is true only around the release, so the release handler can tell this
        // replay from a real mouse action.
        _isFromCoordinate = true;
        Grid_MouseLeftButtonUp(centerPoint);
        _isFromCoordinate = false;
        // Point info is collected before and after the move into one undo entry, marked as a
        // completed mouse-up.
        CollectUndoPointsInfo(undoMouseEvent, isOld: false);
        undoMouseEvent.IsMouseUp = true;
        UndoUtils.Add(undoMouseEvent);
    }

    public void SetCoordinateByRelative(double h, double v)
    {
        if (selectedRectangles.Count <= 0 || mouseDown || _geoAdjMode != 1)
        {
            return;
        }
        UndoMouseEvent undoMouseEvent = new UndoMouseEvent();
        undoMouseEvent.OwnerUIParts = this;
        CollectUndoPointsInfo(undoMouseEvent, isOld: true);
        Point centerPoint = GetCenterPoint(selectedRectangles[0].Rectangle);
        // Here h and v are offsets from the rectangle's original position less overViewSize. For
        // example, OriLeft 150, overViewSize 10 and h 5 give 145, before the padding is added.
        h += (double)selectedRectangles[0].OriLeft - overViewSize;
        v += (double)selectedRectangles[0].OriTop - overViewSize;
        Grid_MouseLeftButtonDown(centerPoint);
        centerPoint.X = h + paddingLeft;
        centerPoint.Y = v + paddingTop;
        Grid_MouseMove(centerPoint);
        _isFromCoordinate = true;
        Grid_MouseLeftButtonUp(centerPoint);
        _isFromCoordinate = false;
        CollectUndoPointsInfo(undoMouseEvent, isOld: false);
        undoMouseEvent.IsMouseUp = true;
        UndoUtils.Add(undoMouseEvent);
    }

    public void SetKeyStone(double angleX, double angleY, double angleZ, double distance, double shiftX, double shiftY, double shiftZ, bool isAutoReduce, bool isSendToFmp)
    {
        _gridCalcNative?.GridManager_SetKeyStone(_gridCalcHandle, angleX, angleY, angleZ, distance, shiftX, shiftY, shiftZ, isAutoReduce);
        if (isSendToFmp)
        {
            Utilities.Utilities.InvokeMethod(viewModel, "SendGeoWarpData", null);
        }
    }

    public void SetLinearity(double angleX, double angleY, bool isSendToFmp)
    {
        // Inputs are scaled linearly so that 127 maps to 90 and 0 stays 0; for example, 63.5 gives
        // 45.
        angleX = angleX / 127.0 * 90.0;
        angleY = angleY / 127.0 * 90.0;
        _gridCalcNative?.GridManager_SetLinearity(_gridCalcHandle, angleX, angleY);
        if (isSendToFmp)
        {
            Utilities.Utilities.InvokeMethod(viewModel, "SendGeoWarpData", null);
        }
    }

    public void Set4CornerRotation(double angleZ, bool isAutoReduce, bool isSendToFmp)
    {
        _gridCalcNative?.GridManager_Set4CornerRotation(_gridCalcHandle, angleZ, isAutoReduce);
        if (isSendToFmp)
        {
            Utilities.Utilities.InvokeMethod(viewModel, "SendGeoWarpData", null);
        }
    }

    public void SetGudiLineDispOrNot(bool isDisp)
    {
        // The flag is recorded before the lines are shown or hidden.
        _isShowGuideLine = isDisp;
        if (isDisp)
        {
            ShowRealGridLine();
        }
        else
        {
            HideRealGridLine();
        }
    }

    public void SetOpePointShowAlways(bool isDisp)
    {
        _isOpePointShowAllways = isDisp;
        foreach (LorviZa.Controls.RectIntersection geoGridRectangle in geoGridRectangles)
        {
            geoGridRectangle.OpePointShowAllways = isDisp;
        }
    }

    public void GetOpeGridNum(ref int hor, ref int ver)
    {
        // In both modes these counts equal the last hor and ver given to SetGridNum.
        hor = this.dispOpeHorGridCount;
        ver = this.dispOpeVerGridCount;
    }
    public void GetResolution(ref int width, ref int height)
    {
        // Fractional resolutions are truncated toward zero.
        width = (int)pjScreenWidth;
        height = (int)pjScreenHeight;
    }
    public int GetCursorPosition(ref int x, ref int y)
    {
        int ret = 0;
        int px = 0;
        int py = 0;
        // Dispatcher.Invoke runs the body synchronously on the UI thread, since it reads selection
        // and rectangle layout. The results are carried out through px and py.
        Application.Current.Dispatcher.Invoke(delegate
        {
            if (selectedRectangles.Count > 0)
            {
                LorviZa.Controls.RectIntersection rectIntersection = selectedRectangles.ElementAt(0);
                var centerPoint = GetCenterPoint(rectIntersection.Rectangle);
                // The first selected rectangle's centre is converted to projector pixels as
                // (centre - padding) * realScale. For example, centre X 120, paddingLeft 20 and
                // realScaleX 1.5 give 150.
                px = (int)((centerPoint.X - paddingLeft) * realScaleX);
                py = (int)((centerPoint.Y - paddingTop) * realScaleY);
            }
            else
            {
                // With nothing selected, -1 is returned and x and y are set to 0.
                ret = (-1);
            }
        });
        x = px;
        y = py;
        return ret;
    }

    public void GetFmpGeoObjComment(ref LorviZa.Service.FmpGeoObjComment objComment)
    {
        _gridCalcNative?.GridManager_GetGeoObjComment(_gridCalcHandle, ref objComment);
    }

    public void InitWarpData()
    {
        WarpAdjustData geoWarpAdjData = GetGeoWarpAdjData();
        LorviZa.Service.RmiaPosition2D[] gridPoints =  new LorviZa.Service.RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
        object saveInIndex = Utilities.Utilities.GetFieldValueByName(viewModel, "SaveInIndex");
        object baseObject = Utilities.Utilities.GetFieldValueByName(viewModel, "_baseObject");
        string objFileName = "manual_Geo.obj";
        // The object file is looked up in the object space of the view model's _baseObject.
        string objFilePath = LorviZa.Controller.ProjectManager.GetInstance().GetObjectSpace((LorviZa.Model.BaseObject)baseObject) + objFileName;
        // The grid is rebuilt from outside sources when the object file exists or no grid is
        // stored; otherwise the stored grid is pushed back to the native side.
        if ((objFilePath != string.Empty && File.Exists(objFilePath)) || geoWarpAdjData.BaseGridData.Count == 0)
        {
            if (objFilePath != string.Empty && File.Exists(objFilePath))
            {
                Utilities.Utilities.InvokeMethod(viewModel, "GetGeoObjDataFromFile", new object[1] { objFilePath });
            }
            else
            {
                Utilities.Utilities.InvokeMethod(viewModel, "GetGeoObjData", null);
            }
            // The loaded grid is read back from the native side and replaces the stored points,
            // narrowed to float.
            _gridCalcNative?.GridManager_GetGeometryGridData(_gridCalcHandle, gridPoints);
            geoWarpAdjData.BaseGridData.Clear();
            int pointIndex;
            for (pointIndex = 0; pointIndex < (guideLineGridVerCount + 1) * (guideLineGridHorCount + 1); pointIndex++)
            {
                geoWarpAdjData.BaseGridData.Add(new System.Drawing.PointF((float)gridPoints[pointIndex].X, (float)gridPoints[pointIndex].Y));
            }
            if (objFilePath != string.Empty && File.Exists(objFilePath))
            {
                LorviZa.Service.FmpGeoObjComment objComment = default(LorviZa.Service.FmpGeoObjComment);
                GetFmpGeoObjComment(ref objComment);
                // Keystone is set when the screen type is 2, or otherwise when the keystone flag
                // is 1.
                geoWarpAdjData.IsKyeStone = objComment.GeoObj_ScreenType == 2;
                if (!geoWarpAdjData.IsKyeStone)
                {
                    geoWarpAdjData.IsKyeStone = (objComment.GeoObj_IsKeyStone == 1);
                }
                // Corner, pitching, angle and distance values are stored in tenths: 25 becomes
                // 2.5. The two rolling values below are stored in hundredths: 150 becomes 1.5.
                geoWarpAdjData.FourCornerBL_H = objComment.GeoObj_LeftLowX / 10.0;
                geoWarpAdjData.FourCornerBL_V = objComment.GeoObj_LeftLowY / 10.0;
                geoWarpAdjData.FourCornerBR_H = objComment.GeoObj_RightLowX / 10.0;
                geoWarpAdjData.FourCornerBR_V = objComment.GeoObj_RightLowY / 10.0;
                geoWarpAdjData.FourCornerUL_H = objComment.GeoObj_LeftUpX / 10.0;
                geoWarpAdjData.FourCornerUL_V = objComment.GeoObj_LeftUpY / 10.0;
                geoWarpAdjData.FourCornerUR_H = objComment.GeoObj_RightUpX / 10.0;
                geoWarpAdjData.FourCornerUR_V = objComment.GeoObj_RightUpY / 10.0;
                geoWarpAdjData.LinearityH = objComment.GeoObj_LinearityX;
                geoWarpAdjData.LinearityV = objComment.GeoObj_LinearityY;
                geoWarpAdjData.LinearityAuto = objComment.GeoObj_IsLinearityAuto == 1;
                geoWarpAdjData.PincushionU = objComment.GeoObj_PincushionUpper;
                geoWarpAdjData.PincushionL = objComment.GeoObj_PincushionLeft;
                geoWarpAdjData.PincushionR = objComment.GeoObj_PincushionRight;
                geoWarpAdjData.PincushionD = objComment.GeoObj_PincushionLower;
                geoWarpAdjData.FourCornerRotation = objComment.GeoObj_4CornerRolling / 100.0;
                geoWarpAdjData.FourCornerRotationAuto = (objComment.GeoObj_Is4CornerFitSize == 1);
                geoWarpAdjData.KeyStoneRotationX = objComment.GeoObj_Pitching / 10.0;
                geoWarpAdjData.KeyStoneRotationY = objComment.GeoObj_Angle / 10.0;
                geoWarpAdjData.KeyStoneShiftX = objComment.GeoObj_H_shift;
                geoWarpAdjData.KeyStoneShiftY = objComment.GeoObj_V_shift;
                geoWarpAdjData.KeyStoneDistance = objComment.GeoObj_Th / 10.0;
                geoWarpAdjData.KeyStoneRotation = objComment.GeoObj_KeyStoneRolling / 100.0;
                geoWarpAdjData.KeyStoneRotationAuto = objComment.GeoObj_IsKeyStoneFitSize == 1;
                // Screen type 0 selects tab 1 and any other type selects tab 0; the middle panel
                // follows the tab.
                geoWarpAdjData.FmpGeoAdjTabIdx = ((objComment.GeoObj_ScreenType == 0) ? 1 : 0);
                geoWarpAdjData.FmpGeoAdjMidPanelIdx = geoWarpAdjData.FmpGeoAdjTabIdx;
                geoWarpAdjData.GridNumH = objComment.GeoObj_GridCountH;
                geoWarpAdjData.GridNumV = objComment.GeoObj_GridCountV;
            }
            else
            {
                // Without an object file, freshly loaded data always opens on tab 1.
                geoWarpAdjData.FmpGeoAdjTabIdx = 1;
                geoWarpAdjData.FmpGeoAdjMidPanelIdx = 1;
            }
        }
        else
        {
            // copiedCount counts the points actually copied, so a stored list with fewer points
            // than the array sends only that many to SetGeometryGridData.
            int copiedCount = 0;
            // The stored list must not hold more points than the array, or the copy throws
            // IndexOutOfRangeException.
            foreach (System.Drawing.PointF datum in geoWarpAdjData.BaseGridData)
            {
                gridPoints[copiedCount].X = datum.X;
                gridPoints[copiedCount].Y = datum.Y;
                copiedCount++;
            }
            Utilities.Utilities.InvokeMethod(viewModel, "SetGeometryGridData", new object[2]
            {
                gridPoints,
                (uint)copiedCount
            });
        }
    }

    public void StoreLastWarpData()
    {
        WarpAdjustData geoWarpAdjData = GetGeoWarpAdjData();
        LorviZa.Service.RmiaPosition2D[] array =  new LorviZa.Service.RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
        // The native grid replaces the stored points entry by entry, narrowed to float, and the
        // current bezier mode is recorded with it.
        _gridCalcNative?.GridManager_GetGeometryGridData(_gridCalcHandle, array);
        geoWarpAdjData.BaseGridData.Clear();
        for (int i = 0; i < (guideLineGridVerCount + 1) * (guideLineGridHorCount + 1); i++)
        {
            geoWarpAdjData.BaseGridData.Add(new System.Drawing.PointF((float)array[i].X, (float)array[i].Y));
        }
        geoWarpAdjData.MidPanelBezierMode = _isBezierMode;
    }

    public void StoreLastBezierPointInfo()
    {
        WarpAdjustData geoWarpAdjData = GetGeoWarpAdjData();
        // New lists are created on each call, so an earlier snapshot held elsewhere is not
        // modified. Index i in every list belongs to geoGridRectangles[i].
        geoWarpAdjData.BezierTopPoints = new List<Point>();
        geoWarpAdjData.BezierBottomPoints = new List<Point>();
        geoWarpAdjData.BezierLeftPoints = new List<Point>();
        geoWarpAdjData.BezierRightPoints = new List<Point>();
        geoWarpAdjData.BezierPointEnable = new List<bool>();
        foreach (LorviZa.Controls.RectIntersection geoGridRectangle in geoGridRectangles)
        {
            geoWarpAdjData.BezierTopPoints.Add(geoGridRectangle.BezierOpePointTop);
            geoWarpAdjData.BezierBottomPoints.Add(geoGridRectangle.BezierOpePointBottom);
            geoWarpAdjData.BezierLeftPoints.Add(geoGridRectangle.BezierOpePointLeft);
            geoWarpAdjData.BezierRightPoints.Add(geoGridRectangle.BezierOpePointRight);
            geoWarpAdjData.BezierPointEnable.Add(geoGridRectangle.IsBezierEnable);
        }
    }

    public void ReLoadBezierPointInfo()
    {
        WarpAdjustData geoWarpAdjData = GetGeoWarpAdjData();
        // The restore works only if the rectangle count still matches the saved one. The other
        // four lists are indexed on the assumption that they have the same length, as
        // StoreLastBezierPointInfo produces them.
        if (geoWarpAdjData.BezierPointEnable.Count != geoGridRectangles.Count)
        {
            return;
        }
        for (int i = 0; i < geoGridRectangles.Count; i++)
        {
            geoGridRectangles[i].IsBezierEnable = geoWarpAdjData.BezierPointEnable[i];
            geoGridRectangles[i].BezierOpePointTop = geoWarpAdjData.BezierTopPoints[i];
            geoGridRectangles[i].BezierOpePointBottom = geoWarpAdjData.BezierBottomPoints[i];
            geoGridRectangles[i].BezierOpePointLeft = geoWarpAdjData.BezierLeftPoints[i];
            geoGridRectangles[i].BezierOpePointRight = geoWarpAdjData.BezierRightPoints[i];
            if (geoGridRectangles[i].IsBezierEnable)
            {
                // A rectangle with bezier enabled is shown as its ellipse instead of its
                // rectangle.
                gridCanvas.RemoveChild(geoGridRectangles[i].Rectangle);
                gridCanvas.AddChild(geoGridRectangles[i].Ellipse);
            }
        }
        // Curves are redrawn with a zero offset in a separate pass, after every rectangle has its
        // handles restored.
        for (int j = 0; j < geoGridRectangles.Count; j++)
        {
            DrawMovingGridsBezierByOpePoint(geoGridRectangles[j], 0.0, 0.0);
        }
        _gridCalcNative?.GridManager_RefreshAllPoint(_gridCalcHandle);
    }
    public void SetOpePointScale(double scale)
    {
        _zoom = scale;
        foreach (LorviZa.Controls.RectIntersection geoGridRectangle in geoGridRectangles)
        {
            geoGridRectangle.SetOpePointScale(scale);
        }
        // Sizes are divided by the zoom so handles keep a constant on-screen size: at scale 2,
        // width 5 and stroke 0.5.
        _bezierPointWhith = 10.0 / scale;
        _bezierOpePointLeft.Width = _bezierPointWhith;
        _bezierOpePointLeft.Height = _bezierPointWhith;
        _bezierOpePointLeft.StrokeThickness = 1.0 / scale;
        _bezierOpePointRight.Width = _bezierPointWhith;
        _bezierOpePointRight.Height = _bezierPointWhith;
        _bezierOpePointRight.StrokeThickness = 1.0 / scale;
        _bezierOpePointTop.Width = _bezierPointWhith;
        _bezierOpePointTop.Height = _bezierPointWhith;
        _bezierOpePointTop.StrokeThickness = 1.0 / scale;
        _bezierOpePointBottom.Width = _bezierPointWhith;
        _bezierOpePointBottom.Height = _bezierPointWhith;
        _bezierOpePointBottom.StrokeThickness = 1.0 / scale;
        _bezierOpeLineLeft.StrokeThickness = 1.0 / scale;
        _bezierOpeLineRight.StrokeThickness = 1.0 / scale;
        _bezierOpeLineTop.StrokeThickness = 1.0 / scale;
        _bezierOpeLineBottom.StrokeThickness = 1.0 / scale;
        gridBorder.BorderThickness = new System.Windows.Thickness(2.0 / scale);
        object fieldValueByName = Utilities.Utilities.GetFieldValueByName(viewModel, "Scale");
        // The flip-center values are computed from the viewbox width and height respectively.
        Utilities.Utilities.SetFieldValueByName(viewModel, "FlipCenterX", gridViewbox.Width * (double)fieldValueByName / 2.0);
        Utilities.Utilities.SetFieldValueByName(viewModel, "FlipCenterY", gridViewbox.Height * (double)fieldValueByName / 2.0);
        _gridCalcNative?.GridManager_RefreshAllPoint(_gridCalcHandle);
    }
    private void OnEditModeBtnClick(object sender, RoutedEventArgs e)
    {
        // Leaving bezier mode records an undo entry carrying the button that triggered it.
        _isBezierMode = false;
        RefreshMiddleButton();
        UndoUtils.Add(new UndoSwitchBezierView
        {
            OwnerUIParts = this,
            TriggerUIParts = sender
        });
    }
}
