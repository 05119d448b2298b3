/*
 * Keeps the geometry-adjust page, the native grid manager reached through _gridCalcHandle, and the
 * saved per-project adjust data in step. Native callbacks deliver point buffers that are copied
 * into the warpData arrays and drawn on gridCanvas. Setters pass keystone, four-corner,
 * pincushion, linearity and rotation values to the manager, and they send the warp data only when
 * isSendToFmp is set. SetGridNum reallocates the operation and display arrays for mode 0
 * (four-corner) or mode 1 (grid), so the callbacks need it to have run with matching counts before
 * they index into those arrays. The selection, geoGridRectangles, _geoAdjMode and the scale and
 * padding fields are shared by every method here.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static LorviZa.Controller.ProjectManager;
using PointF = System.Drawing.PointF;

namespace LorviZa.Views.Pages.Object.Device;

/// <summary>
/// Interaction logic for Projector3DSimGeoAdjustGridPanel
/// </summary>
public partial class Projector3DSimGeoAdjustGridPanel : BasePage
{
    /// <summary>
    /// 选中点后坐标显示
    /// </summary>
    public void ShowCoordinate()
    {
        double h = 0;
        double v = 0;
        // Only the first selected rectangle sets the fields. The relative value is measured from
        // that rectangle's original top-left (OriLeft/OriTop), and the absolute value is measured
        // from the overViewSize canvas margin. Both are multiplied by realScaleX/realScaleY.
        if (selectedRectangles.Count > 0)
        {
            viewModel.SetCoordinateEnable(true);
            var r1 = selectedRectangles.ElementAt(0);
            Point pt = GetCenterPoint(r1.Rectangle);
            // Example: center X 150, OriLeft 100 and realScaleX 2 give a relative h of 100.
            h = (pt.X - r1.OriLeft) * realScaleX;
            v = (pt.Y - r1.OriTop) * realScaleY;
            // The relative range is symmetric at three margins each way. With overViewSize 50 it
            // runs from -150 to 150.
            viewModel.CoordinateVMax_Rel = overViewSize * 3;
            viewModel.CoordinateVMin_Rel = -1 * overViewSize * 3;
            viewModel.CoordinateV_Rel = v;
            // The property is written twice and ends 1e-7 above v. Every coordinate value below
            // follows the same pattern.
            viewModel.CoordinateV_Rel += 0.0000001;
            viewModel.CoordinateHMax_Rel = overViewSize * 3;
            viewModel.CoordinateHMin_Rel = -1 * overViewSize * 3;
            viewModel.CoordinateH_Rel = h;
            viewModel.CoordinateH_Rel += 0.0000001;
            // Example: center X 150, overViewSize 50 and realScaleX 2 give an absolute h of 200.
            h = (pt.X - overViewSize) * realScaleX;
            v = (pt.Y - overViewSize) * realScaleY;
            // The absolute range is asymmetric, from four margins below the original edge to two
            // above it. With OriTop 100 and overViewSize 50 it runs from -100 to 200.
            viewModel.CoordinateVMax_Abs = r1.OriTop + 2 * overViewSize;
            viewModel.CoordinateVMin_Abs = r1.OriTop - 4 * overViewSize;
            viewModel.CoordinateV_Abs = v;
            viewModel.CoordinateV_Abs += 0.0000001;
            viewModel.CoordinateHMax_Abs = r1.OriLeft + 2 * overViewSize;
            viewModel.CoordinateHMin_Abs = r1.OriLeft - 4 * overViewSize;
            viewModel.CoordinateH_Abs = h;
            viewModel.CoordinateH_Abs += 0.0000001;
        }
        else
        {
            // With an empty selection, every range and value is zeroed before the inputs are
            // disabled.
            viewModel.CoordinateVMax_Abs = 0;
            viewModel.CoordinateVMin_Abs = 0;
            viewModel.CoordinateHMax_Abs = 0;
            viewModel.CoordinateHMin_Abs = 0;
            viewModel.CoordinateVMax_Rel = 0;
            viewModel.CoordinateVMin_Rel = 0;
            viewModel.CoordinateHMax_Rel = 0;
            viewModel.CoordinateHMin_Rel = 0;
            viewModel.CoordinateV_Abs = 0;
            viewModel.CoordinateH_Abs = 0;
            viewModel.CoordinateV_Rel = 0;
            viewModel.CoordinateH_Rel = 0;
            viewModel.SetCoordinateEnable(false);
        }
    }

    /// <summary>
    /// 按照是否在工程界面中显示操作格子而设置格子边框显示与否
    /// </summary>
    private void RefreshOpeRects()
    {
        // When geometry adjustment is off, all operation rectangles are hidden and the Bezier
        // handles are removed. The return skips the show path below.
        if (!viewModel.GeoEnable)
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
    /// 格子操作界面中的中间按钮是否按下
    /// </summary>
    private void RefreshMiddleButton()
    {
        // Bezier mode is forced off for grids of 33 or more columns or 19 or more rows. For
        // example, 32×18 keeps the current mode, while 33×4 clears it. The flag stays cleared
        // after the grid shrinks again.
        if (this.dispOpeHorGridCount >= 33 || this.dispOpeVerGridCount >= 19)
            this._isBezierMode = false;
        // Exactly one of the two buttons gets the Primary appearance, which marks the active mode.
        if (this._isBezierMode)
        {
            this.disBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
            this.enBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
        }
        else
        {
            this.disBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
            this.enBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
        }
    }

    /// <summary>
    /// 获取以 FHD 为统一尺寸的实投影格点数据回调
    /// </summary>
    /// <param name="pWarpData">数据指针</param>
    /// <param name="horGridSize">宽度格子个数</param>
    /// <param name="verGridSize">高度格子个数</param>
    public void RealGridCallback(nint pWarpData, uint horGridSize, uint verGridSize)
    {
        // Brief drawing is used only in grid mode (1) with guide lines shown.
        bool isBriefMode = true;
        if (_geoAdjMode != 1 || !_isShowGuideLine)
        {
            isBriefMode = false;
        }
        // The buffer is row-major, with (verGridSize+1) rows of (horGridSize+1) points. For
        // example, a 16×9 grid gives 10 rows of 17 points, 170 structs in all.
        for (int i = 0; i < verGridSize + 1; i++)
        {
            // The row start is i × (horGridSize+1) × the struct size in bytes.
            nint pNewRow = new nint(pWarpData.ToInt64() + (i * (horGridSize + 1) * Marshal.SizeOf(typeof(RmiaPosition2D))));
            for (int j = 0; j < horGridSize + 1; j++)
            {
                object? objTmp = Marshal.PtrToStructure(
                    new nint(pNewRow.ToInt64() + (j * Marshal.SizeOf(typeof(RmiaPosition2D)))),
                    typeof(RmiaPosition2D));
                if (null != objTmp)
                {
                    // warpDataReal is not resized here, so it must already hold at least
                    // (verGridSize+1) × (horGridSize+1) entries.
                    warpDataReal[i, j] = (RmiaPosition2D)objTmp;
                }
            }
        }
        // Point counts, not cell counts, are passed. The drawable area is the canvas minus an
        // overViewSize margin on each side.
        gridCanvas.SetRealWarpData(warpDataReal, (int)horGridSize + 1, (int)verGridSize + 1,
            realScaleX, realScaleY, paddingLeft, paddingTop, gridCanvas.Width - 2 * overViewSize, gridCanvas.Height - 2 * overViewSize, isBriefMode, _zoom);
    }

    /// <summary>
    /// 操作グリッド（制御点）呼び出し関数: copies the horizontal and vertical lines of the operation
    /// grid out of unmanaged memory into warpDataOpeH / warpDataOpeV, laid out as in DispGridCallback
    /// (row i of the horizontal buffer starts i * horGridSize entries in, column k of the vertical one
    /// k * verGridSize entries in), and hands them to the canvas. As many rows and columns are read as
    /// the arrays were allocated with for the operation grid. The point buffer pWarpDataP is not read.
    /// </summary>
    public void OpeGridCallback(nint pWarpDataP, nint pWarpDataH, nint pWarpDataV, uint horGridSize, uint verGridSize)
    {
        // The byte size of one point, used as the stride for both buffers.
        int size = Marshal.SizeOf(typeof(LorviZa.Service.RmiaPosition2D));
        // The row count comes from the array, not the arguments. In mode 0 SetGridNum allocates 2
        // rows, and in mode 1 it allocates ver+1 rows, for example 5 rows for an 8×4 grid.
        int opeRows = warpDataOpeH.GetLength(0);
        for (int i = 0; i < opeRows; i++)
        {
            // horGridSize entries are read per row, so horGridSize must not exceed the second
            // dimension SetGridNum gave the array.
            for (int j = 0; j < horGridSize; j++)
            {
                // Example: with horGridSize 20, i 1 and j 2 read entry 22 of the buffer.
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
        // Each direction is passed as points per line plus a line count, matching how the arrays
        // were filled.
        gridCanvas.SetOpeWarpData(warpDataOpeH, (int)horGridSize, opeRows, warpDataOpeV, opeCols, (int)verGridSize, realScaleX, realScaleY, paddingLeft, paddingTop, _zoom);
    }

    /// <summary>
    /// 获取以 FHD 为统一尺寸的显示格点数据回调
    /// </summary>
    /// <param name="pWarpDataH">格子水平格点数据指针</param>
    /// <param name="pWarpDataV">格子垂直格点数据指针</param>
    /// <param name="horGridSize">宽度方向显示格点个数</param>
    /// <param name="verGridSize">高度方向显示格点个数</param>
    public void DispGridCallback(nint pWarpDataH, nint pWarpDataV,
        uint horGridSize, uint verGridSize)
    {
        // Display data is used only in four-corner mode (0). In other modes the callback leaves
        // the arrays and the canvas untouched.
        if (_geoAdjMode != 0)
        {
            return;
        }
        // The horizontal buffer holds dispOpeVerGridCount+1 lines of horGridSize points. For
        // example, a 4-row display grid gives 5 horizontal lines.
        for (int i = 0; i < dispOpeVerGridCount + 1; i++)
        {
            nint pNewRow = new nint(pWarpDataH.ToInt64() + (i * horGridSize * Marshal.SizeOf(typeof(RmiaPosition2D))));
            for (int j = 0; j < horGridSize; j++)
            {
                object? objTmp = Marshal.PtrToStructure(
                    new nint(pNewRow.ToInt64() + (j * Marshal.SizeOf(typeof(RmiaPosition2D)))),
                    typeof(RmiaPosition2D));
                if (null != objTmp)
                {
                    warpDataDispH[i, j] = (RmiaPosition2D)objTmp;
                }
            }
        }
        // The vertical buffer holds dispOpeHorGridCount+1 lines of verGridSize points. These
        // counts are the hor/ver that SetGridNum used to size warpDataDispH/V in mode 0.
        for (int i = 0; i < dispOpeHorGridCount + 1; i++)
        {
            nint pNewRow = new nint(pWarpDataV.ToInt64() + (i * verGridSize * Marshal.SizeOf(typeof(RmiaPosition2D))));
            for (int j = 0; j < verGridSize; j++)
            {
                object? objTmp = Marshal.PtrToStructure(
                    new nint(pNewRow.ToInt64() + (j * Marshal.SizeOf(typeof(RmiaPosition2D)))),
                    typeof(RmiaPosition2D));
                if (null != objTmp)
                {
                    warpDataDispV[i, j] = (RmiaPosition2D)objTmp;
                }
            }
        }
        // The line counts passed here are the same loop bounds used to fill the arrays.
        gridCanvas.SetDispWarpData(warpDataDispH,
            (int)horGridSize, dispOpeVerGridCount + 1,
            warpDataDispV,
            dispOpeHorGridCount + 1, (int)verGridSize,
            realScaleX, realScaleY, paddingLeft, paddingTop, _zoom);
    }

    /// <summary>
    /// 设置 FMP操作调整的模式
    /// </summary>
    /// <param name="mode">轮廓矫正调整模式</param>
    public void SetGeoAdjustMode(int mode, bool isSendToFmp)
    {
        // 工具条显隐
        bool is4CornerBase = mode == 0;
        // The manager is told the mode before the early return, so it is updated even when the
        // mode is unchanged.
        _gridCalcNative.GridManager_SetGeoAdjMode(_gridCalcHandle, is4CornerBase);
        // Repeating the current mode leaves the selection, the grid and the toolbar as they are.
        if (_geoAdjMode == mode)
        {
            return;
        }
        _geoAdjMode = mode;
        // The selection is cleared because SetGridNum rebuilds the rectangles it refers to.
        selectedRectangles.Clear();
        selectedPoints.Clear();
        if (_geoAdjMode == 0)
        {
            if (isSendToFmp)
            {
                // The Bezier handles are saved before SetGridNum deletes them, but only when the
                // change is being sent.
                StoreLastBezierPointInfo();
            }
            // The current counts are reused, so only the mode-specific layout changes. A mode
            // other than 0 or 1 is stored and clears the selection but rebuilds nothing.
            SetGridNum(dispOpeHorGridCount, dispOpeVerGridCount, isSendToFmp);
            viewModel.ToolBarVisibility = Visibility.Hidden;
        }
        else if (1 == _geoAdjMode)
        {
            SetGridNum(dispOpeHorGridCount, dispOpeVerGridCount, isSendToFmp);
            viewModel.ToolBarVisibility = Visibility.Visible;
            if (isSendToFmp)
            {
                // The restore runs after SetGridNum has rebuilt the rectangles.
                // ReLoadBezierPointInfo does nothing unless the saved list length matches the new
                // rectangle count.
                ReLoadBezierPointInfo();
            }
        }
        
    }

    /// <summary>
    /// 获取 FMP操作调整的模式
    /// </summary>
    /// <returns>轮廓矫正调整模式</returns>
    public int GetGeoAdjustMode()
    {
        return _geoAdjMode;
    }

    /// <summary>
    /// 设置当前为何种操作
    /// </summary>
    /// <param name="enable">是否启用</param>
    public void SetFmpGeoEnable(bool enable)
    {
        // The flag goes to the view model, the projector controller (geometry mode 2 when on, 1
        // when off, skipped if the lookup is not a ProjectorController), the native manager and
        // the rectangles, in that order.
        viewModel.GeoEnable = enable;
        (ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, _projectId) as ProjectorController)?.SetGeometryMode(enable ? 2 : 1);
        
        _gridCalcNative.GridManager_SetGeoAdjEnable(_gridCalcHandle, enable);
        
        RefreshOpeRects();

        // Before the page has loaded, points are not recomputed and nothing is sent.
        if (_isPageLoaded)
        {
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
            // 发送给固件
            viewModel.SendGeoWarpData();
        }
    }

    /// <summary>
    /// 设置保存或读取的序列号
    /// </summary>
    public void SetProjectorGeoSaveIn(int index)
    {
        viewModel.SaveInIndex = index;
        // The current grid is stored into the adjust data before the native slot is switched and
        // InitWarpData reloads.
        StoreLastWarpData();
        //保存原文件
        var obj = MasterDataManager.Default.GetObject(_projectId) as ProjectorObject;
        if (obj != null)
        {
            var cstTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.Local);
            // The timestamp, in local time, goes on the history entry of the previous slot because
            // GeoSaveInIndex is updated only on the next line.
            obj.AdjustInfo.WarpHistoryList[obj.AdjustInfo.GeoSaveInIndex].SavedTime = $"{cstTime:yyyy/MM/dd HH:mm:ss}";
            obj.AdjustInfo.GeoSaveInIndex = index;
        }
        // The native slot is switched before InitWarpData, which looks for
        // manual_Geo_{SaveInIndex}.obj for the new index.
        _gridCalcNative.GridManager_SetGeoAdjProjectorSaveIn(_gridCalcHandle, (uint)index);
        InitWarpData();
        if (_isPageLoaded)
        {
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
        }
        // With the selection emptied, ShowCoordinate zeroes and disables the coordinate fields.
        selectedRectangles.Clear();
        selectedPoints.Clear();
        ShowCoordinate();
    }

    /// <summary>
    /// 设置梯形画面变形操作起始格点
    /// </summary>
    /// <param name="isKeyStone">梯形变形是否执行</param>
    /// <param name="isSendToFmp">是否发送物体投影机</param>
    public void SetKeyStoneMode(bool isKeyStone, bool isSendToFmp)
    {
        _isKeyStone = isKeyStone;
        _gridCalcNative.GridManager_SetKeyStoneMode(_gridCalcHandle, isKeyStone);
        // The grid is rebuilt with its current counts so the manager recomputes under the new
        // keystone setting.
        this.SetGridNum(dispOpeHorGridCount, dispOpeVerGridCount, isSendToFmp);
        selectedRectangles.Clear();
        selectedPoints.Clear();
        // Both branches hide the lines first. They are shown again except in four-corner mode with
        // keystone on.
        if (_geoAdjMode == 0 && _isKeyStone)
        {
            HideOpeGridLine();
        }
        else
        {
            HideOpeGridLine();
            ShowOpeGridLine();
        }
    }

    /// <summary>
    /// 设置 4CornerRotation变形点
    /// </summary>
    public void Set4CornerPoint(double ptLTX, double ptLTY, double ptRTX, double ptRTY, double ptLBX, double ptLBY,
    double ptRBX, double ptRBY, int pincushionU, int pincushionD, int pincushionL, int pincushionR,
    bool isAutoReduce, bool isSendToFmp)
    {
        // The raw offsets go to the view model unchanged, and only the native call gets normalized
        // values.
        viewModel.FourCornerLTH = ptLTX;
        viewModel.FourCornerLTV = ptLTY;
        viewModel.FourCornerRTH = ptRTX;
        viewModel.FourCornerRTV = ptRTY;
        viewModel.FourCornerLBH = ptLBX;
        viewModel.FourCornerLBV = ptLBY;
        viewModel.FourCornerRBH = ptRBX;
        viewModel.FourCornerRBV = ptRBY;
        RmiaPosition2D ptLeftUp = new RmiaPosition2D();
        // Offsets are divided by the aspect values and added to a unit square whose corners sit at
        // 0 or 1. For example, ptRTX 20 with an aspect of 100 gives a right-top X of 1.2.
        ptLeftUp.X = ptLTX / pjScreenWidthAspect;
        ptLeftUp.Y = ptLTY / pjScreenHeightAspect;
        RmiaPosition2D ptRightUp = new RmiaPosition2D();
        ptRightUp.X = 1 + ptRTX / pjScreenWidthAspect;
        ptRightUp.Y = ptRTY / pjScreenHeightAspect;
        RmiaPosition2D ptLeftDown = new RmiaPosition2D();
        ptLeftDown.X = ptLBX / pjScreenWidthAspect;
        ptLeftDown.Y = 1 + ptLBY / pjScreenHeightAspect;
        RmiaPosition2D ptRightDown = new RmiaPosition2D();
        ptRightDown.X = 1 + ptRBX / pjScreenWidthAspect;
        ptRightDown.Y = 1 + ptRBY / pjScreenHeightAspect;
        // Pincushion inputs are percentages, so 25 becomes 0.25.
        double fPinU = pincushionU / 100.0;
        double fPinD = pincushionD / 100.0;
        double fPinL = pincushionL / 100.0;
        double fPinR = pincushionR / 100.0;
        // The corners are passed clockwise from the top-left, and the pincushion values follow in
        // the order left, up, right, down.
        _gridCalcNative.GridManager_SetPinCushion(_gridCalcHandle, ref ptLeftUp, ref ptRightUp, ref ptRightDown,
            ref ptLeftDown, fPinL, fPinU, fPinR, fPinD, isAutoReduce);
        // Nothing is sent while the mouse is held down, so a drag does not send every intermediate
        // step.
        if (isSendToFmp && !mouseDown)
        {
            // 发送给固件
            viewModel.SendGeoWarpData();
        }
    }

    /// <summary>
    /// 设置是否自动放大缩小
    /// </summary>
    /// <param name="isAuto">是否自动</param>
    public void SetAutoReduction(bool isAuto)
    {
        _gridCalcNative.GridManager_AutoReduction(_gridCalcHandle, isAuto);
    }

    /// <summary>
    /// 设置网格个数
    /// </summary>
    /// <param name="hor">网格个数_横</param>
    /// <param name="ver">网格个数_纵</param>
    public void SetGridNum(int hor, int ver, bool isSendToFmp)
    {
        // 设置模调整
        RmiaPosition2D[] geoRealGridData = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
        // A snapshot of the real grid ((guide rows+1) × (guide columns+1) points) and a clone of
        // the rectangles are taken before anything changes and kept in setGridSizeUndo.
        _gridCalcNative.GridManager_GetGeometryGridData(_gridCalcHandle, geoRealGridData);
        setGridSizeUndo = new UndoGeoSetGridSize();
        setGridSizeUndo.OldOptGridRectangles = CloneRectList(geoGridRectangles);
        setGridSizeUndo.OldRealGridData = geoRealGridData;
        // The Bezier handles are deleted up front because the rectangles they belong to are
        // redrawn.
        DeleteBezierOpePoint();
        if (_geoAdjMode == 0)
        {
            // 4Conner调整模式
            // 界面相关
            dispOpeHorGridCount = hor;
            dispOpeVerGridCount = ver;
            // In four-corner mode the display grid is 1×1 with 2×2 corner points, and hor/ver
            // apply only to the display grid.
            dispGridHorCount = 1;
            dispGridVerCount = 1;
            
            dispPointHorCount = dispPointVerCount = 2; // 四个角点
            DeleteOpeGridLine();
            DrawOpeGridLine();
            // 设置实体调整
            // 固定自己内部的操作格子大小一样就行，因为不会再有调整的需求
            RmiaUnitSize size = new RmiaUnitSize();
            size.HorSize = 1;
            size.VerSize = 1;

            // With a unit size of 1, the operation arrays have 2 lines of guideLineGridHorCount+3
            // entries. For example, 16 guide columns give 19 entries per line.
            warpDataOpeH = new RmiaPosition2D[size.VerSize + 1, size.HorSize * (guideLineGridHorCount / size.HorSize + 3)];
            warpDataOpeV = new RmiaPosition2D[size.HorSize + 1, size.VerSize * (guideLineGridVerCount / size.VerSize + 3)];

            _gridCalcNative.GridManager_SetOpeGridNum(_gridCalcHandle, ref size);
            if (_isKeyStone)
            {
                HideOpeGridLine();
            }
            HideRealGridLine();
            DeleteBezierOpePoint();

            // 设置显示调整
            DeleteDispGridLine();
            RmiaUnitSize sizeDisp = new RmiaUnitSize();
            sizeDisp.HorSize = hor;
            sizeDisp.VerSize = ver;
            // Columns are hor × (guide/hor + 3) with integer division. For example, 16 guide
            // columns with hor 5 give 5 × 6 = 30 entries.
            warpDataDispH = new RmiaPosition2D[sizeDisp.VerSize + 1, sizeDisp.HorSize * (guideLineGridHorCount / sizeDisp.HorSize + 3)];
            warpDataDispV = new RmiaPosition2D[sizeDisp.HorSize + 1, sizeDisp.VerSize * (guideLineGridVerCount / sizeDisp.VerSize + 3)];
            // The arrays are replaced before the native call, so later callbacks write into arrays
            // matching the new counts.
            _gridCalcNative.GridManager_SetDispGridNum(_gridCalcHandle, ref sizeDisp);

        }
        else if (_geoAdjMode == 1)
        {
            // 格子调整模式
            // 界面相关
            dispGridHorCount = hor;
            dispGridVerCount = ver;
            
            dispPointHorCount = hor + 1;
            dispPointVerCount = ver + 1;
            dispOpeHorGridCount = hor;
            dispOpeVerGridCount = ver;
            // The old selection points at deleted rectangles, so it is cleared and the coordinate
            // fields are zeroed.
            selectedRectangles.Clear();
            selectedPoints.Clear();
            ShowCoordinate();
            DeleteOpeGridLine();
            DrawOpeGridLine();
            ShowRealGridLine();
            // 设置显示调整
            DeleteDispGridLine();
            // RefreshMiddleButton may switch Bezier mode off for grids of 33 or more columns or 19
            // or more rows.
            RefreshMiddleButton();
            // 设置实体调整
            RmiaUnitSize sizeOpe = new RmiaUnitSize();
            sizeOpe.HorSize = hor;
            sizeOpe.VerSize = ver;
            // Same sizing formula as the display arrays. For example, hor 8 with 32 guide columns
            // gives 8 × 7 = 56 entries per line.
            warpDataOpeH = new RmiaPosition2D[sizeOpe.VerSize + 1, sizeOpe.HorSize * (guideLineGridHorCount / sizeOpe.HorSize + 3)];
            warpDataOpeV = new RmiaPosition2D[sizeOpe.HorSize + 1, sizeOpe.VerSize * (guideLineGridVerCount / sizeOpe.VerSize + 3)];
            _gridCalcNative.GridManager_SetOpeGridNum(_gridCalcHandle, ref sizeOpe);
        }
        // For a mode other than 0 or 1, only the undo snapshot, the handle deletion, this send and
        // the messages below take effect.
        if (isSendToFmp)
        {
            // 发送给固件  
            viewModel.SendGeoWarpData();
        }

        //发消息给FMP界面
        var hMessageToken = new TransferValueMessage<int>(hor);
        // Both counts are broadcast whatever the mode, so listeners see the requested hor/ver even
        // in four-corner mode.
        WeakReferenceMessenger.Default.Send(hMessageToken,
            MessageToken.RefreshFmpGeoOptGridNumH);

        var vMessageToken = new TransferValueMessage<int>(ver);
        WeakReferenceMessenger.Default.Send(vMessageToken,
            MessageToken.RefreshFmpGeoOptGridNumV);
        // The point scale is reapplied because the rectangles were just recreated.
        SetOpePointScale(_zoom);
    }

    /// <summary>
    /// 设置当前的坐标模式
    /// </summary>
    /// <param name="coordMode">坐标系</param>
    public void SetCoordinateMode(int coordMode)
    {
        _coordinateMode = coordMode;
        // The mode is stored and pushed to each existing rectangle. Rectangles created later are
        // not updated by this loop.
        foreach (var rect in geoGridRectangles)
        {
            rect.CoordinateDispMode = this._coordinateMode;
        }
    }

    /// <summary>
    /// 设置被选择格点的实际坐标值
    /// </summary>
    /// <param name="h">横坐标</param>
    /// <param name="v">纵坐标</param>
    public void SetCoordinate(double h, double v)
    {
        // Only grid mode with a selection and no drag in progress accepts typed coordinates.
        if (selectedRectangles.Count <= 0 || mouseDown || _geoAdjMode != 1)
        {
            return;
        }
        UndoMouseEvent undo = new UndoMouseEvent();
        undo.OwnerUIParts = this;
        // The undo entry records point positions before and after the simulated drag.
        CollectUndoPointsInfo(undo, true);
        // 选择范围内最左上的格点坐标
        Point pt = GetCenterPoint(selectedRectangles[0].Rectangle);
        // A drag is simulated from the current center to (h + padding, v + padding). h and v are
        // therefore canvas offsets from the padding and are not scaled.
        Grid_MouseLeftButtonDown(pt);
        pt.X = h + paddingLeft;
        pt.Y = v + paddingTop;
        Grid_MouseMove(pt);
        // The flag is raised only around the release, so the button-up handler can tell this drag
        // apart from a real one.
        _isFromCoordinate = true;
        Grid_MouseLeftButtonUp(pt);
        _isFromCoordinate = false;

        CollectUndoPointsInfo(undo, false);
        undo.IsMouseUp = true;
        UndoUtils.Add(undo);
    }

    /// <summary>
    /// 梯形操作设置
    /// </summary>
    /// <param name="angleX">X旋转角度</param>
    /// <param name="angleY">Y旋转角度</param>
    /// <param name="angleZ">Z旋转角度</param>
    /// <param name="shiftX">X平移</param>
    /// <param name="shiftY">Y平移</param>
    /// <param name="shiftZ">Z平移</param>
    /// <param name="isAutoReduce">是否自动缩小</param>
    /// <param name="isSendToFmp">是否发送物体投影机</param>
    public void SetKeyStone(double angleX, double angleY, double angleZ, double distance,
        double shiftX, double shiftY, double shiftZ, bool isAutoReduce, bool isSendToFmp)
    {
        _gridCalcNative.GridManager_SetKeyStone(_gridCalcHandle,
            angleX, angleY, angleZ, distance, shiftX, shiftY, shiftZ, isAutoReduce);
        if (isSendToFmp)
        {
            // 发送给固件
            viewModel.SendGeoWarpData();
        }
    }

    /// <summary>
    /// 直线度操作设置
    /// </summary>
    /// <param name="angleX">X旋转角度</param>
    /// <param name="angleY">Y旋转角度</param>
    public void SetLinearity(double angleX, double angleY, bool isSendToFmp)
    {
        // Inputs are scaled so that 127 maps to 90 degrees. For example, 64 becomes about 45.35.
        angleX = angleX / 127.0 * 90;
        angleY = angleY / 127.0 * 90;
        _gridCalcNative.GridManager_SetLinearity(_gridCalcHandle, angleX, angleY);
        if (isSendToFmp)
        {
            // 发送给固件
            viewModel.SendGeoWarpData();
        }
    }

    /// <summary>
    /// 四角校正的角度调节
    /// </summary>
    /// <param name="angleZ">Z角度</param>
    /// <param name="isAutoReduce">是否自动缩小</param>
    /// <param name="isSendToFmp">是否发送物体投影机</param>
    public void Set4CornerRotation(double angleZ, bool isAutoReduce, bool isSendToFmp)
    {
        _gridCalcNative.GridManager_Set4CornerRotation(_gridCalcHandle, angleZ, isAutoReduce);
        if (isSendToFmp)
        {
            // 发送给固件
            viewModel.SendGeoWarpData();
        }
    }

    /// <summary>
    /// 显示参考线
    /// </summary>
    /// <param name="isDisp">是否显示参考线</param>
    public void SetGudiLineDispOrNot(bool isDisp)
    {
        // The flag also decides brief drawing in RealGridCallback.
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

    /// <summary>
    /// 总是显示格点
    /// </summary>
    /// <param name="isDisp">是否显示格点</param>
    public void SetOpePointShowAlways(bool isDisp)
    {
        // The flag is stored and pushed to each existing rectangle.
        _isOpePointShowAllways = isDisp;
        foreach (var rect in geoGridRectangles)
        {
            rect.OpePointShowAllways = isDisp;
        }
    }

    /// <summary>
    /// 获取水平垂直格子数
    /// </summary>
    /// <param name="hor">水平格子数</param>
    /// <param name="ver">垂直格子数</param>
    public void GetOpeGridNum(ref int hor, ref int ver)
    {
        // In both modes these are the last hor/ver passed to SetGridNum.
        hor = dispOpeHorGridCount;
        ver = dispOpeVerGridCount;
    }

    /// <summary>
    /// 获取分辨率
    /// </summary>
    public void GetResolution(ref int width, ref int height)
    {
        // Fractional resolutions are truncated by the cast.
        width = (int)pjScreenWidth;
        height = (int)pjScreenHeight;
    }

    /// <summary>
    /// 获取最后选中的格点坐标
    /// </summary>
    /// <param name="x">横坐标</param>
    /// <param name="y">纵坐标</param>
    /// <returns>0成功 -1没有选中的点</returns>
    public int GetCursorPosition(ref int x, ref int y)
    {
        int ret = 0;
        int px = 0;
        int py = 0;
        // The read runs on the UI dispatcher and blocks until it finishes. The return inside only
        // leaves the lambda, which leaves x and y at 0 and the result at -1.
        Application.Current.Dispatcher.Invoke(() =>
        {
            if (selectedRectangles.Count > 0)
            {
                var r1 = selectedRectangles.ElementAt(0);
                Point pt = GetCenterPoint(r1.Rectangle);
                // Example: center X 250, paddingLeft 50 and realScaleX 1.5 give x = 300, truncated
                // to an int.
                px = (int)((pt.X - paddingLeft) * realScaleX);
                py = (int)((pt.Y - paddingTop) * realScaleY);
            }
            else
            {
                ret = -1;
                return;
            }
        });
        x = px;
        y = py;
        return ret;
    }

    /// <summary>
    /// 获取投影机端图像信息
    /// </summary>
    public void GetFmpGeoObjComment(ref FmpGeoObjComment objComment)
    {
        _gridCalcNative.GridManager_GetGeoObjComment(_gridCalcHandle, ref objComment);
    }

    /// <summary>
    /// 初始化格点参数
    /// </summary>
    public void InitWarpData()
    {
        var ajustData = GetGeoWarpAdjData();

        //取格点数据
        RmiaPosition2D[] recGridData = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
        string strHv = $"manual_Geo_{viewModel.SaveInIndex}.obj";
        string dicStrHv = ProjectManager.GetInstance().GetObjectSpace(viewModel._baseObject) + strHv;
        // The && binds tighter than ||. Data is loaded into the manager when this slot's .obj file
        // exists or when no base grid has been stored yet. Otherwise the stored grid is pushed
        // back.
        if (dicStrHv != string.Empty && File.Exists(dicStrHv) || ajustData.BaseGridData.Count == 0)
        {
            if (dicStrHv != string.Empty && File.Exists(dicStrHv))
            {
                // The file takes precedence. GetGeoObjData is used only when there is no file and
                // no stored grid.
                viewModel.GetGeoObjDataFromFile(dicStrHv);
            }
            else
            {
                viewModel.GetGeoObjData();
            }
            // After either load, the manager's grid is read back so BaseGridData matches what was
            // loaded.
            _gridCalcNative.GridManager_GetGeometryGridData(_gridCalcHandle, recGridData);
            ajustData.BaseGridData.Clear();

            for(int i = 0;i < ((guideLineGridVerCount + 1) * (guideLineGridHorCount + 1));i++)
            {
                PointF ptf = new PointF();
                ptf.X = (float)recGridData[i].X;
                ptf.Y = (float)recGridData[i].Y;
                ajustData.BaseGridData.Add(ptf);
            }
            // The header values are copied into the adjust data only after a file load.
            if (dicStrHv != string.Empty && File.Exists(dicStrHv))
            {
                FmpGeoObjComment geoObjComment = new FmpGeoObjComment();
                GetFmpGeoObjComment(ref geoObjComment);

                // ScreenType 2 forces keystone on. Otherwise the file's IsKeyStone flag decides.
                ajustData.IsKyeStone = geoObjComment.GeoObj_ScreenType == 2;
                if (!ajustData.IsKyeStone)
                {
                    ajustData.IsKyeStone = geoObjComment.GeoObj_IsKeyStone == 1;
                }

                // Corner values are stored in tenths, so 125 becomes 12.5.
                ajustData.FourCornerBL_H = geoObjComment.GeoObj_LeftLowX / 10.0;
                ajustData.FourCornerBL_V = geoObjComment.GeoObj_LeftLowY / 10.0;
                ajustData.FourCornerBR_H = geoObjComment.GeoObj_RightLowX / 10.0;
                ajustData.FourCornerBR_V = geoObjComment.GeoObj_RightLowY / 10.0;
                ajustData.FourCornerUL_H = geoObjComment.GeoObj_LeftUpX / 10.0;
                ajustData.FourCornerUL_V = geoObjComment.GeoObj_LeftUpY / 10.0;
                ajustData.FourCornerUR_H = geoObjComment.GeoObj_RightUpX / 10.0;
                ajustData.FourCornerUR_V = geoObjComment.GeoObj_RightUpY / 10.0;
                // 投影机里发送的直线度数值是从曲线方程左右上下取值的，也就是最大值为127而不是90
                ajustData.LinearityH = geoObjComment.GeoObj_LinearityX;
                ajustData.LinearityV = geoObjComment.GeoObj_LinearityY;
                ajustData.LinearityAuto = geoObjComment.GeoObj_IsLinearityAuto == 1;
                ajustData.PincushionU = geoObjComment.GeoObj_PincushionUpper;
                ajustData.PincushionL = geoObjComment.GeoObj_PincushionLeft;
                ajustData.PincushionR = geoObjComment.GeoObj_PincushionRight;
                ajustData.PincushionD = geoObjComment.GeoObj_PincushionLower;
                // Rotation values are in hundredths, so 150 becomes 1.5.
                ajustData.FourCornerRotation = geoObjComment.GeoObj_4CornerRolling / 100.0;
                ajustData.FourCornerRotationAuto = geoObjComment.GeoObj_Is4CornerFitSize == 1;
                ajustData.KeyStoneRotationX = geoObjComment.GeoObj_Pitching / 10.0;
                ajustData.KeyStoneRotationY = geoObjComment.GeoObj_Angle / 10.0;
                ajustData.KeyStoneShiftX = geoObjComment.GeoObj_H_shift;
                ajustData.KeyStoneShiftY = geoObjComment.GeoObj_V_shift;
                ajustData.KeyStoneDistance = geoObjComment.GeoObj_Th / 10.0;
                ajustData.KeyStoneRotation = geoObjComment.GeoObj_KeyStoneRolling / 100.0;
                ajustData.KeyStoneRotationAuto = geoObjComment.GeoObj_IsKeyStoneFitSize == 1;
                // The tab index is 1 for ScreenType 0 and 0 for any other type. The middle panel
                // copies it.
                ajustData.FmpGeoAdjTabIdx = (geoObjComment.GeoObj_ScreenType == 0 ? 1 : 0);
                ajustData.FmpGeoAdjMidPanelIdx = ajustData.FmpGeoAdjTabIdx;
                ajustData.GridNumH = geoObjComment.GeoObj_GridCountH;
                ajustData.GridNumV = geoObjComment.GeoObj_GridCountV;
            }
        }
        else
        {
            // nIndex counts the stored points copied and is passed as the length, so fewer points
            // than the array holds are sent as a shorter set.
            int nIndex = 0;
            foreach(var ptf in ajustData.BaseGridData)
            {
                recGridData[nIndex].X = ptf.X;
                recGridData[nIndex].Y = ptf.Y;
                nIndex++;
            }
            viewModel.SetGeometryGridData(recGridData, (uint)nIndex);
        }
    }

    /// <summary>
    /// 保存格点数据
    /// </summary>
    public void StoreLastWarpData()
    {
        var ajustData = GetGeoWarpAdjData();

        //保存IIA相关数据
        RmiaPosition2D[] recGridData = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
        // The same read-back as InitWarpData. Doubles are narrowed to float for storage.
        _gridCalcNative.GridManager_GetGeometryGridData(_gridCalcHandle, recGridData);
        ajustData.BaseGridData.Clear();

        for(int i = 0; i < ((guideLineGridVerCount + 1) * (guideLineGridHorCount + 1));i++)
        {
            PointF ptf = new PointF();
            ptf.X = (float)recGridData[i].X;
            ptf.Y = (float)recGridData[i].Y;
            ajustData.BaseGridData.Add(ptf);
        }
        // The Bezier mode is saved alongside the grid for the same slot.
        ajustData.MidPanelBezierMode = _isBezierMode;
    }

    /// <summary>
    /// 保存所有贝塞尔操作格点的位置
    /// </summary>
    public void StoreLastBezierPointInfo()
    {
        var ajustData = GetGeoWarpAdjData();
        // The lists are replaced, not appended. Each list gets one entry per rectangle in
        // geoGridRectangles order, which is the order ReLoadBezierPointInfo relies on.
        ajustData.BezierTopPoints = new List<Point>();
        ajustData.BezierBottomPoints = new List<Point>();
        ajustData.BezierLeftPoints = new List<Point>();
        ajustData.BezierRightPoints = new List<Point>();
        ajustData.BezierPointEnable = new List<bool>();

        //保存IIA相关数据
        foreach (var geoRectangle in geoGridRectangles)
        {
            ajustData.BezierTopPoints.Add(geoRectangle.BezierOpePointTop);
            ajustData.BezierBottomPoints.Add(geoRectangle.BezierOpePointBottom);
            ajustData.BezierLeftPoints.Add(geoRectangle.BezierOpePointLeft);
            ajustData.BezierRightPoints.Add(geoRectangle.BezierOpePointRight);
            ajustData.BezierPointEnable.Add(geoRectangle.IsBezierEnable);
        }
    }

    /// <summary>
    /// 还原所有贝塞尔操作格点的位置
    /// </summary>
    public void ReLoadBezierPointInfo()
    {
        var ajustData = GetGeoWarpAdjData();
        // A count mismatch, for example after a grid size change, restores nothing and skips the
        // native refresh.
        if (ajustData.BezierPointEnable.Count != geoGridRectangles.Count)
        {
            return;
        }
        //还原IIA相关数据
        for (int i = 0; i < geoGridRectangles.Count; i++)
        {
            geoGridRectangles[i].IsBezierEnable = ajustData.BezierPointEnable[i];
            geoGridRectangles[i].BezierOpePointTop = ajustData.BezierTopPoints[i];
            geoGridRectangles[i].BezierOpePointBottom = ajustData.BezierBottomPoints[i];
            geoGridRectangles[i].BezierOpePointLeft = ajustData.BezierLeftPoints[i];
            geoGridRectangles[i].BezierOpePointRight = ajustData.BezierRightPoints[i];
            // Enabled rectangles are swapped on the canvas for their ellipse.
            if (geoGridRectangles[i].IsBezierEnable)
            {
                gridCanvas.RemoveChild(geoGridRectangles[i].Rectangle);
                gridCanvas.AddChild(geoGridRectangles[i].Ellipse);
            }
        }
        // Drawing runs in a second pass, after every rectangle's flags and handles are restored,
        // with a zero offset.
        for (int i = 0; i < geoGridRectangles.Count; i++)
        {
            DrawMovingGridsBezierByOpePoint(geoGridRectangles[i], 0, 0);
        }
        _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
    }
}
