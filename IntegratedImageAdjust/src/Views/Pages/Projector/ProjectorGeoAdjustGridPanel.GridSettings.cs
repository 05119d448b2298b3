/*
 * Connects the projector geometry adjustment page to a native grid calculator (_gridCalcNative
 * with _gridCalcHandle) and to gridCanvas, which draws the result. SetGridNum sizes the warp
 * arrays and tells the calculator the grid counts for the current mode (0 or 1). The three
 * callbacks then copy point data from unmanaged memory into those arrays and pass them to the
 * canvas, so SetGridNum has to run before any callback arrives. Keystone, pincushion, linearity
 * and rotation setters forward values to the calculator and can push warp data through viewModel.
 * Coordinate entry moves the first selected rectangle by replaying a mouse down, move and up,
 * recorded as one undo step, and InitWarpData fills the shared warpData from a per-save-in file or
 * from the device.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorviZa.Controls;
using LorviZa.Controller;
using LorviZa.ViewModels.Messager;
using LorviZa.Service;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Projector;
using IIAController.Controller;
using LorviZa.Model;
using IIAController;
using LorviZa.ViewModels;
using LorviZa.Utilities;
using LorviZa.Models;
using LorviZa.ViewModels.Pages;
using static LorviZa.Controller.ProjectManager;

namespace LorviZa.Views.Pages.Projector
{
    public partial class ProjectorGeoAdjustGridPanel :BasePage
    {
        #region Method

        /// <summary>
        /// Calculate the coordinate
        /// </summary>
        public void ShowCoordinate()
        {
            // 座標のリフレッシュ
            double coordH = 0;
            // Both values stay 0 unless there is a selection; only the first selected rectangle is
            // read.
            double coordV = 0;

            // The relative value is the offset of the rectangle's center from its original
            // top-left, scaled to projector units. For example, center.X 120, OriLeft 100 and
            // realScaleX 2 give coordH 40. Its allowed range is ±3 × overViewSize.
            if (selectedRectangles.Count > 0)
            {
                //画面位置の相対座標を関係により計算
                viewModel.SetCoordinateEnable(true);
                RectIntersection selectedRect = selectedRectangles.ElementAt(0);
                Point center = GetCenterPoint(selectedRect.Rectangle);// 操作グッドの中点
                // 実グリッドモードと同じに、中點座標を出力に変更
                coordH = (center.X - selectedRect.OriLeft - 0) * realScaleX;
                coordV = (center.Y - selectedRect.OriTop - 0) * realScaleY;

                viewModel.CoordinateVMax_Rel = overViewSize * 3;
                viewModel.CoordinateVMin_Rel = -1 * overViewSize * 3;
                viewModel.CoordinateV_Rel = coordV;
                // A 1e-7 nudge is added after each value is assigned; every coordinate in this
                // branch gets the same nudge.
                viewModel.CoordinateV_Rel += 0.0000001;
                viewModel.CoordinateHMax_Rel = overViewSize * 3;
                viewModel.CoordinateHMin_Rel = -1 * overViewSize * 3;
                viewModel.CoordinateH_Rel = coordH;
                viewModel.CoordinateH_Rel += 0.0000001;

                // The absolute value is measured from the overViewSize margin instead. For
                // example, center.X 150, overViewSize 50 and realScaleX 2 give 200.
                coordH = (center.X - overViewSize) * realScaleX;
                coordV = (center.Y - overViewSize) * realScaleY;

                //画面位置の絶対座標を関係により計算
                viewModel.CoordinateVMax_Abs = selectedRect.OriTop + overViewSize * 2;
                // The absolute range runs from 4 × overViewSize before the original edge to 2 ×
                // overViewSize past it. For example, OriTop 100 and overViewSize 50 give −100 to
                // 200.
                viewModel.CoordinateVMin_Abs = selectedRect.OriTop - overViewSize * 4;
                viewModel.CoordinateV_Abs = coordV;
                viewModel.CoordinateV_Abs += 0.0000001;
                viewModel.CoordinateHMax_Abs = selectedRect.OriLeft + overViewSize * 2;
                viewModel.CoordinateHMin_Abs = selectedRect.OriLeft - overViewSize * 4;
                viewModel.CoordinateH_Abs = coordH;
                viewModel.CoordinateH_Abs += 0.0000001;
            }
            else
            {

                // With nothing selected, all ranges and values are zeroed and coordinate input is
                // disabled, so no stale position stays editable.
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
        /// Show back net point according geoAdjMode
        /// </summary>
        private void RefreshOpeRects()
        {
            // Grid rectangles and Bezier operation points are shown or removed together, following
            // only GeoEnable.
            if (!viewModel.GeoEnable)
            {
                // hide Grids
                foreach (RectIntersection item in geoGridRectangles)
                {
                    item.Visable = false;
                }
                DeleteBezierOpePoint();
            }
            else
            {
                // Show Grids
                foreach (RectIntersection item in geoGridRectangles)
                {
                    item.Visable = true;
                }
                ShowBezierOpePoint();
            }
        }

        private void RefreshMiddleButton()
        {
            // Bezier mode is forced off once either count reaches its limit. For example, 32×18
            // keeps the current state, while 33×10 or 10×19 turns it off. The button styles below
            // always reflect the final flag.
            if (dispOpeHorGridCount >= 33 || dispOpeVerGridCount >= 19)
            {
                _isBezierMode = false;
            }

            if (_isBezierMode)
            {
                // Primary marks the active choice and Secondary the inactive one.
                disBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                enBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
            }
            else
            {
                disBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                enBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
            }

        }
        #endregion

        #region Common Interface for C++
        /// <summary>
        /// Show Gird with mirror by receive Realy grid data
        /// </summary>
        /// <param name="pWarpData"></param>
        /// <param name="horGridSize"></param>
        /// <param name="verGridSize"></param>
        public void RealGridCallback(IntPtr pWarpData, uint horGridSize, uint verGridSize)
        {
            bool isShowGuideLine = true;
            // Guide lines are drawn only in mode 1 and only when SetGudiLineDispOrNot last enabled
            // them.
            if (GetGeoAdjustMode() != 1 || !_isShowGuideLine)
            {
                isShowGuideLine = false;
            }

            // The buffer is row-major: verGridSize+1 rows of horGridSize+1 points, each point the
            // marshalled size s of RmiaPosition2D. With horGridSize 2, row 1 starts at 3s and
            // point (1,2) is at 5s. warpDataReal must be at least (ver+1)×(hor+1).
            for (int i = 0; i < verGridSize + 1; i++)
            {
                IntPtr pMemLine = new IntPtr(pWarpData.ToInt64() + i * (horGridSize + 1) * Marshal.SizeOf(typeof(RmiaPosition2D)));

                for (int j = 0; j < horGridSize + 1; j++)
                {
                    object mgs = Marshal.PtrToStructure(new IntPtr(pMemLine.ToInt64() + j * Marshal.SizeOf(typeof(RmiaPosition2D))), typeof(RmiaPosition2D));
                    if (mgs != null)
                    {
                        warpDataReal[i, j] = (RmiaPosition2D)mgs;
                    }
                }
            }

            // The drawable width and height exclude the overViewSize margin on both sides.
            gridCanvas.SetRealWarpData(warpDataReal, 
                (int)(horGridSize + 1), 
                (int)(verGridSize + 1), 
                realScaleX, 
                realScaleY,
                paddingLeft, 
                paddingTop,
                gridCanvas.Width  - overViewSize * 2,
                gridCanvas.Height - overViewSize * 2,
                isShowGuideLine,
                _zoom);
        }

        /// <summary>
        /// Operation grid (control points) callback: copies the horizontal and vertical lines of the
        /// operation grid out of unmanaged memory into warpDataOpeH / warpDataOpeV, laid out as in
        /// DispGridCallback, and hands them to the canvas, as GeoAdjustGridPanel does. As many rows
        /// and columns are read as the arrays were allocated with. pWarpDataP is not read.
        /// </summary>
        public void OpeGridCallback(IntPtr pWarpDataP, IntPtr pWarpDataH, IntPtr pWarpDataV, uint horGridSize, uint verGridSize)
        {
            // In pWarpDataH, line i starts at i × horGridSize points. With horGridSize 4, point
            // (1,2) is at 6 × size bytes.
            int size = Marshal.SizeOf(typeof(RmiaPosition2D));
            // The row count comes from the array that SetGridNum allocated: 2 rows in mode 0, or
            // ver+1 in mode 1.
            int opeRows = warpDataOpeH.GetLength(0);
            for (int i = 0; i < opeRows; i++)
            {
                for (int j = 0; j < horGridSize; j++)
                {
                    // horGridSize must not exceed the array's second dimension, or the store
                    // throws IndexOutOfRangeException.
                    warpDataOpeH[i, j] = Marshal.PtrToStructure<RmiaPosition2D>(new IntPtr(pWarpDataH.ToInt64() + (i * horGridSize + j) * size));
                }
            }
            // Column lines are read the same way from pWarpDataV, using verGridSize points per
            // line.
            int opeCols = warpDataOpeV.GetLength(0);
            for (int k = 0; k < opeCols; k++)
            {
                for (int l = 0; l < verGridSize; l++)
                {
                    warpDataOpeV[k, l] = Marshal.PtrToStructure<RmiaPosition2D>(new IntPtr(pWarpDataV.ToInt64() + (k * verGridSize + l) * size));
                }
            }
            gridCanvas.SetOpeWarpData(warpDataOpeH, (int)horGridSize, opeRows, warpDataOpeV, opeCols, (int)verGridSize, realScaleX, realScaleY, paddingLeft, paddingTop, _zoom);
        }

        /// <summary>
        /// Show Gird with mirror by receive opt grid warpdata
        /// </summary>
        /// <param name="pWarpDataH"></param>
        /// <param name="pWarpDataV"></param>
        /// <param name="horGridSize"></param>
        /// <param name="verGridSize"></param>
        public void DispGridCallback(IntPtr pWarpDataH, IntPtr pWarpDataV, uint horGridSize, uint verGridSize)
        {
            // Display grid data is only used in mode 0; in other modes the call is ignored and the
            // canvas keeps its previous data.
            int mode = GetGeoAdjustMode();
            if (mode != 0)
            {
                return;
            }

            // dispOpeVerGridCount+1 horizontal lines are read, each holding horGridSize points.
            // SetGridNum allocated warpDataDispH in mode 0 with exactly ver+1 rows to match.
            for (int i = 0; i < dispOpeVerGridCount + 1; i++)
            {
                IntPtr pMemLine = new IntPtr(pWarpDataH.ToInt64() + i * horGridSize * Marshal.SizeOf(typeof(RmiaPosition2D)));
                for (int j = 0; j < horGridSize; j++)
                {
                    object mgs = Marshal.PtrToStructure(new IntPtr(pMemLine.ToInt64() + j * Marshal.SizeOf(typeof(RmiaPosition2D))), typeof(RmiaPosition2D));
                    if (mgs != null)
                    {
                        warpDataDispH[i, j] = (RmiaPosition2D)mgs;
                    }
                }
            }

            // Vertical lines are read in the same way: dispOpeHorGridCount+1 lines, each holding
            // verGridSize points.
            for (int i = 0; i < dispOpeHorGridCount + 1; i++)
            {
                IntPtr pMemLine = new IntPtr(pWarpDataV.ToInt64() + i * verGridSize * Marshal.SizeOf(typeof(RmiaPosition2D)));
                for (int j = 0; j < verGridSize; j++)
                {
                    object mgs = Marshal.PtrToStructure(new IntPtr(pMemLine.ToInt64() + j * Marshal.SizeOf(typeof(RmiaPosition2D))), typeof(RmiaPosition2D));
                    if (mgs != null)
                    {
                        warpDataDispV[i, j] = (RmiaPosition2D)mgs;
                    }
                }
            }
             

            
            // The line counts passed here are the loop bounds above, so the canvas only sees rows
            // that were filled.
            gridCanvas.SetDispWarpData(warpDataDispH, (int)(horGridSize), dispOpeVerGridCount + 1, warpDataDispV, dispOpeHorGridCount + 1, (int)(verGridSize), realScaleX, realScaleY,
                paddingLeft, paddingTop, _zoom);
        }

        #endregion

        #region Interface response to Page
        /// <summary>
        /// Set Gometory Adjust Mode
        /// </summary>
        /// <param name="mode"></param>
        public void SetGeoAdjustMode(int mode, bool isSendToFmp)
        {
            // Set is local operation or Fmp operation
            bool variable = mode == 0;
            // The calculator is told on every call whether the mode is 0, even when the mode does
            // not change.
            _gridCalcNative.GridManager_SetGeoAdjMode(_gridCalcHandle, variable);
            // The rest runs only on an actual change. _geoAdjMode is updated before SetGridNum
            // because SetGridNum branches on it. Selections are cleared so that indices from the
            // old grid are not reused. Any mode other than 0 or 1 only updates the field and
            // clears the selection.
            if (_geoAdjMode != mode)
            {
                // Fot the bezier Mode
                _geoAdjMode = mode;
                selectedRectangles.Clear();
                selectedPoints.Clear();
                if (mode == 0)
                {
                    if (isSendToFmp)
                    {
                        // Bezier point info is stored before switching to mode 0; the mode 1
                        // branch reloads it after its grid is rebuilt.
                        StoreLastBezierPointInfo();
                    }

                    SetGridNum(dispOpeHorGridCount, dispOpeVerGridCount, isSendToFmp);
                    viewModel.ToolBarVisibility = System.Windows.Visibility.Collapsed;
                }
                else if (1 == mode)
                {
                    SetGridNum(dispOpeHorGridCount, dispOpeVerGridCount, isSendToFmp);
                    viewModel.ToolBarVisibility = System.Windows.Visibility.Visible;
                    if (isSendToFmp)
                    {
                        ReLoadBezierPointInfo();
                    }
                }
            }
        }

        /// <summary>
        /// Get Gometory Adjust Mode
        /// </summary>
        /// <returns></returns>
        public int GetGeoAdjustMode()
        {
            return _geoAdjMode;
        }

        /// <summary>
        /// Set Projector Geometory Enable
        /// </summary>
        /// <param name="saveIndex"></param>
        public void SetProjectorGeoEnable(int saveIndex)
        {
            // Any save-in index above 0 enables geometry correction; 0 disables it.
            viewModel.GeoEnable = saveIndex > 0 ? true : false;

            //  SaveIn index is not 0 (is 1,2,3,4), set geometory correct need be true                      
            ProjectorController pjController = ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, _projectId) as ProjectorController;
            if (pjController != null)
            {
                IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                // Device values are shifted by 2 for save-in indices: 1 to 4 become 3 to 6, and 0
                // stays 0. For example, saveIndex 2 sends 4.
                valueSet.valueIdx = (saveIndex > 0 ) ? saveIndex + 2 :0 ;
                pjController.SetGeometoryMode(valueSet);
            }

            // Set grid calc logic enable
            _gridCalcNative.GridManager_SetGeoAdjEnable(_gridCalcHandle, viewModel.GeoEnable);
            // Visibility is refreshed first; points are only recomputed after the page has loaded
            // and the native side is ready.
            RefreshOpeRects();
            if(_isPageLoaded)
            {
                _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
            }
        }

        /// <summary>
        /// Set Projector Geometory Save In
        /// </summary>
        /// <param name="index"></param>
        public void SetProjectorGeoSaveIn(int index)
        {
            // The view model index must be set first, because InitWarpData builds its file name
            // from viewModel.SaveInIndex. The current data is stored before the calculator
            // switches to the new save-in.
            viewModel.SaveInIndex = index;
            // Store the lastest warp data
            StoreLastWarpData();
            // Update in memory process
            ProjectorObject po = (MasterDataManager.Default.GetObject(_projectId) as ProjectorObject);
            if (po != null)
            {
                po.AdjustInfo.GeoSaveInIndex = index;
            }

            // The calculator must be switched before InitWarpData reads its grid back.
            _gridCalcNative.GridManager_SetGeoAdjProjectorSaveIn(_gridCalcHandle, (uint)index);
            // Initial the warp data
            InitWarpData(false);

            //computer real grid points
            if(_isPageLoaded)
            {
                _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
            }
            // Clearing the selection before ShowCoordinate zeroes and disables the coordinate
            // fields.
            selectedRectangles.Clear();
            selectedPoints.Clear();

            ShowCoordinate();
        }

        /// <summary>
        /// Set keystone mode
        /// </summary>
        /// <param name="isKeyStone"></param>
        /// <param name="isSendToFmp"></param>
        public void SetKeyStoneMode(bool isKeyStone, bool isSendToFmp)
        {
            _isKeyStone = isKeyStone;
            // SetGridNum runs after the calculator's keystone flag is set, and it hides the
            // operation lines in mode 0 when keystone is on.
            _gridCalcNative.GridManager_SetKeyStoneMode(_gridCalcHandle, isKeyStone);
            SetGridNum(dispOpeHorGridCount, dispOpeVerGridCount, isSendToFmp);
            if (isSendToFmp)
            {
                viewModel.SendGeoWarpDataSync();
            }

            selectedRectangles.Clear();
            selectedPoints.Clear();
            // In mode 0 with keystone on, the operation lines stay hidden. Otherwise they are
            // hidden and then shown again to redraw them.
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
        /// Set 4 corner point for pin cushion
        /// </summary>
        /// <param name="ptLTX"></param>
        /// <param name="ptLTY"></param>
        /// <param name="ptRTX"></param>
        /// <param name="ptRTY"></param>
        /// <param name="ptLBX"></param>
        /// <param name="ptLBY"></param>
        /// <param name="ptRBX"></param>
        /// <param name="ptRBY"></param>
        /// <param name="pincushionU"></param>
        /// <param name="pincushionD"></param>
        /// <param name="pincushionL"></param>
        /// <param name="pincushionR"></param>
        /// <param name="isAutoReduce"></param>
        public void Set4CornerPoint(double ptLTX, double ptLTY, double ptRTX, double ptRTY, double ptLBX, double ptLBY, double ptRBX, double ptRBY, int pincushionU, int pincushionD, int pincushionL, int pincushionR, bool isAutoReduce, bool isSendToFmp)
        {
            // The view model keeps the raw values; the calculator gets them normalized by the
            // screen aspect.
            viewModel.FourCornerLTH = ptLTX;
            viewModel.FourCornerLTV = ptLTY;
            viewModel.FourCornerRTH = ptRTX;
            viewModel.FourCornerRTV = ptRTY;
            viewModel.FourCornerLBH = ptLBX;
            viewModel.FourCornerLBV = ptLBY;
            viewModel.FourCornerRBH = ptRBX;
            viewModel.FourCornerRBV = ptRBY;

            RmiaPosition2D pt0 = new RmiaPosition2D();
            // The right and bottom corners are offset by 1, so with zero input the corners are
            // (0,0), (1,0), (0,1) and (1,1).
            pt0.X = (float)ptLTX / (float)pjScreenWidthAspect;
            pt0.Y = (float)ptLTY / (float)pjScreenHeightAspect;
            RmiaPosition2D pt1 = new RmiaPosition2D();
            pt1.X = (float)(ptRTX / pjScreenWidthAspect + 1);
            pt1.Y = (float)ptRTY / (float)pjScreenHeightAspect;
            RmiaPosition2D pt2 = new RmiaPosition2D();
            pt2.X = (float)ptLBX / (float)pjScreenWidthAspect;
            pt2.Y = (float)(ptLBY / pjScreenHeightAspect + 1);
            RmiaPosition2D pt3 = new RmiaPosition2D();
            pt3.X = (float)(ptRBX / pjScreenWidthAspect + 1);
            pt3.Y = (float)(ptRBY / pjScreenHeightAspect + 1);

            // Pincushion values are percentages; for example, 25 becomes 0.25.
            double tmpLeft = pincushionL / 100.0;
            double tmpTop = pincushionU / 100.0;
            double tmpRight = pincushionR / 100.0;
            double tmpBottom = pincushionD / 100.0;

            // The corners are passed as LT, RT, RB, LB, in clockwise order, not in the order they
            // were built.
            _gridCalcNative.GridManager_SetPinCushion(_gridCalcHandle, ref pt0, ref pt1, ref pt3, ref pt2, tmpLeft, tmpTop, tmpRight, tmpBottom, isAutoReduce);
            // ピンクッション値をセットするコマンド
            if (isSendToFmp && !mouseDown)
            {
                // No data is sent while a mouse drag is in progress.
                viewModel.SendGeoWarpData(0, true);
            }
        }

        /// <summary>
        /// Keep the pin cushion rect length of long axes is as same as the shorter axes
        /// </summary>
        /// <param name="isAuto"></param>
        public void SetAutoReduction(bool isAuto)
        {
            // Admin mode has not limit to limit the pinCushion, rotation and keyStone
            _gridCalcNative.GridManager_AutoReduction(_gridCalcHandle, isAuto);
        }

        /// <summary>
        ///  Set hor grid number and ver grid number
        /// </summary>
        /// <param name="hor"></param>
        /// <param name="ver"></param>
        public void SetGridNum(int hor, int ver, bool isSendToFmp)
        {
            // The current real grid and rectangles are captured for undo before anything changes.
            // The buffer holds (guideLineGridVerCount+1) × (guideLineGridHorCount+1) points.
            RmiaPosition2D[] arrPoints = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];

            _gridCalcNative.GridManager_GetGeometryGridData(_gridCalcHandle, arrPoints);

            setGridSizeUndo = new UndoGeoSetGridSize();
            setGridSizeUndo.OldOptGridRectangles = CloneRectList(geoGridRectangles);
            setGridSizeUndo.OldRealGridData = arrPoints;

            DeleteBezierOpePoint();

            // In mode 0 the requested counts become the display grid. The operation grid is fixed
            // at 1×1 (2×2 points), so only the four corners can be dragged.
            if (_geoAdjMode == 0)
            {
                dispOpeHorGridCount = hor;
                dispOpeVerGridCount = ver;

                dispGridHorCount = 1;
                dispGridVerCount = 1;

                dispPointHorCount = dispGridHorCount + 1;
                dispPointVerCount = dispGridVerCount + 1;

                DeleteOpeGridLine();
                DrawOpeGridLine();

                {
                    RmiaUnitSize realSize = new RmiaUnitSize();
                    realSize.HorSize = 1;
                    realSize.VerSize = 1;

                    // The second dimension is HorSize × (guideLineGridHorCount / HorSize + 3),
                    // using integer division. With 64 guide columns and HorSize 1 it is 67, and
                    // with HorSize 4 it is 76. A count of 0 throws DivideByZeroException.
                    warpDataOpeH = new RmiaPosition2D[realSize.VerSize + 1, (realSize.HorSize) * (guideLineGridHorCount / realSize.HorSize + 3)];
                    warpDataOpeV = new RmiaPosition2D[realSize.HorSize + 1, (realSize.VerSize) * (guideLineGridVerCount / realSize.VerSize + 3)];

                    // The calculator's grid counts are set after the arrays are allocated, so
                    // callbacks that size their reads from these arrays find them ready.
                    _gridCalcNative.GridManager_SetOpeGridNum(_gridCalcHandle, ref realSize);
                }

                if (_isKeyStone)
                {
                    HideOpeGridLine();
                }

                HideRealGridLine();
                DeleteBezierOpePoint();

                DeleteDispGridLine();

                RmiaUnitSize realDispSize = new RmiaUnitSize();
                realDispSize.HorSize = hor;
                realDispSize.VerSize = ver;

                // The display arrays use the requested counts, so DispGridCallback reads ver+1
                // horizontal lines and hor+1 vertical lines.
                warpDataDispH = new RmiaPosition2D[realDispSize.VerSize + 1, realDispSize.HorSize * (guideLineGridHorCount / realDispSize.HorSize + 3)];
                warpDataDispV = new RmiaPosition2D[realDispSize.HorSize + 1, realDispSize.VerSize * (guideLineGridVerCount / realDispSize.VerSize + 3)];

                _gridCalcNative.GridManager_SetDispGridNum(_gridCalcHandle, ref realDispSize);

            }
            else if (_geoAdjMode == 1)
            {
                // In mode 1 the operation grid and the display grid share the requested counts.
                dispGridHorCount = hor;
                dispGridVerCount = ver;
                dispPointHorCount = dispGridHorCount + 1;
                dispPointVerCount = dispGridVerCount + 1;
                dispOpeHorGridCount = hor;
                dispOpeVerGridCount = ver;
                // The selection is cleared before ShowCoordinate so the coordinate fields are
                // reset.
                selectedRectangles.Clear();
                selectedPoints.Clear();

                ShowCoordinate();

                DeleteOpeGridLine();
                DrawOpeGridLine();
                ShowRealGridLine();
                DeleteDispGridLine();
                // This may turn off Bezier mode if the new counts reach its limits.
                RefreshMiddleButton();

                RmiaUnitSize realSize = new RmiaUnitSize();
                realSize.HorSize = hor;
                realSize.VerSize = ver;

                warpDataOpeH = new RmiaPosition2D[realSize.VerSize + 1, realSize.HorSize * (guideLineGridHorCount / realSize.HorSize + 3)];
                warpDataOpeV = new RmiaPosition2D[realSize.HorSize + 1, realSize.VerSize * (guideLineGridVerCount / realSize.VerSize + 3)];


                _gridCalcNative.GridManager_SetOpeGridNum(_gridCalcHandle, ref realSize);
            }

            {
                // The counts are broadcast and the operation point scale is reapplied in every
                // mode, including modes that change nothing above.
                TransferValueMessage<int> axis = new TransferValueMessage<int>(hor);
                WeakReferenceMessenger.Default.Send(axis, MessageToken.RefreshProjectorGeoOptGridNumH);

                TransferValueMessage<int> axisV = new TransferValueMessage<int>(ver);
                WeakReferenceMessenger.Default.Send(axisV, MessageToken.RefreshProjectorGeoOptGridNumV);

                SetOpePointScale(_zoom);
            }
        }

        /// <summary>
        /// プロジェクタ、実画像補正のグリッド数を送る
        /// </summary>
        /// <param name="gridNumH"></param>
        /// <param name="gridNumV"></param>
        public void SendGridNumCmd(int gridNumH, int gridNumV)
        {
            ProjectorController pjController = ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, _projectId) as ProjectorController;
            // Nothing is sent when there is no controller or the save-in index is 0.
            if (pjController != null)
            {
                ProjectorGeoEnableViewModel projectorGeoAdjustViewModel = IntegratedImageAdjust.App.GetService<ProjectorGeoEnableViewModel>();
                
                if(projectorGeoAdjustViewModel != null && projectorGeoAdjustViewModel.SaveInIndex > 0)
                {
                    // The PC number is the save-in index itself, and both values are sent as point
                    // counts (grid count + 1). For example, a 4×3 grid sends 5 and 4.
                    string strValueString = string.Format("GRID NUMBER PC{0}",projectorGeoAdjustViewModel.SaveInIndex);
                    List<IIAPjCmdValueSetOther> inPara = new List<IIAPjCmdValueSetOther>();
                    IIAPjCmdValueSetOther valueSetOther = new IIAPjCmdValueSetOther();
                    valueSetOther.Type = 1;
                    valueSetOther.Value = gridNumH + 1;
                    inPara.Add(valueSetOther);
                    valueSetOther.Type = 1;
                    valueSetOther.Value = gridNumV + 1;
                    inPara.Add(valueSetOther);
                    pjController.SetCustomCommandOther("GEOMETRY", strValueString ,inPara.ToArray());
                }
            }
        }

        /// <summary>
        /// Set coodinate mode
        /// </summary>
        /// <param name="coordMode"></param>
        public void SetCoordinateMode(int coordMode)
        {
            // 絶対値、相対値の座標モードを変更
            _coordinateMode = coordMode;

            // 座標モードに変更、座標のリフレッシュはコール
            foreach (RectIntersection item in geoGridRectangles)
            {
                // Only the display mode of each rectangle changes; the coordinate values are left
                // as they are.
                item.CoordinateDispMode = _coordinateMode;
            }
        }

        /// <summary>
        /// Set selected Rectangle Coordinate
        /// </summary>
        /// <param name="h"></param>
        /// <param name="v"></param>
        public void SetCoordinate(double h, double v)
        {
            // This needs a selection, no drag in progress and mode 1; otherwise the call does
            // nothing.
            if (selectedRectangles.Count <= 0)
            {
                return;
            }

            if (mouseDown || _geoAdjMode != 1)
            {
                return;
            }

            // Point positions are collected before and after the replayed drag, so one undo entry
            // covers the whole move.
            UndoMouseEvent undoMouse = new UndoMouseEvent();
            undoMouse.OwnerUIParts = this;
            CollectUndoPointsInfo(undoMouse, true);
            Point pointCenter = GetCenterPoint(selectedRectangles[0].Rectangle);
            // The move replays a drag of the first selected rectangle from its center to (h, v),
            // shifted by the canvas padding.
            Grid_MouseLeftButtonDown(pointCenter);

            pointCenter.X = h + paddingLeft;
            pointCenter.Y = v + paddingTop;

            Grid_MouseMove(pointCenter);

            // _isFromCoordinate is set only for the mouse-up and reset right after, so later real
            // mouse-ups are not affected.
            _isFromCoordinate = true;
            Grid_MouseLeftButtonUp(pointCenter);
            _isFromCoordinate = false;

            CollectUndoPointsInfo(undoMouse, false);
            undoMouse.IsMouseUp = true;
            UndoUtils.Add(undoMouse);
        }

        /// <summary>
        /// Set selected Rectangle relative coordinate
        /// </summary>
        /// <param name="h"></param>
        /// <param name="v"></param>
        public void SetCoordinateByRelative(double h, double v)
        {
            if (selectedRectangles.Count <= 0)
            {
                return;
            }

            if (mouseDown)
            {
                return;
            }

            if (_geoAdjMode != 1)
            {
                return;
            }

            UndoMouseEvent undoMouse = new UndoMouseEvent();
            undoMouse.OwnerUIParts = this;
            CollectUndoPointsInfo(undoMouse, true);
            Point pointCenter = GetCenterPoint(selectedRectangles[0].Rectangle);
            // The relative input is turned into the same padding-relative position that
            // SetCoordinate uses. For example, OriLeft 150, overViewSize 50 and h 10 give 110. The
            // drag start is taken before this shift.
            h += selectedRectangles[0].OriLeft - overViewSize;
            v += selectedRectangles[0].OriTop - overViewSize;

            Grid_MouseLeftButtonDown(pointCenter);

            pointCenter.X = h + paddingLeft;
            pointCenter.Y = v + paddingTop;

            Grid_MouseMove(pointCenter);

            _isFromCoordinate = true;
            Grid_MouseLeftButtonUp(pointCenter);
            _isFromCoordinate = false;

            CollectUndoPointsInfo(undoMouse, false);
            undoMouse.IsMouseUp = true;
            UndoUtils.Add(undoMouse);
        }

        /// <summary>
        /// Set keystone tag value
        /// </summary>
        /// <param name="angleX"></param>
        /// <param name="angleY"></param>
        /// <param name="angleZ"></param>
        /// <param name="distance"></param>
        /// <param name="shiftX"></param>
        /// <param name="shiftY"></param>
        /// <param name="shiftZ"></param>
        /// <param name="isAutoReduce"></param>
        public void SetKeyStone(double angleX, double angleY, double angleZ, double distance, double shiftX, double shiftY, double shiftZ, bool isAutoReduce, bool isSendToFmp)
        {
            // Admin mode has not limit to limit the pinCushion, rotation and keyStone
            _gridCalcNative.GridManager_SetKeyStone(_gridCalcHandle, angleX, angleY, angleZ, distance, shiftX, shiftY, shiftZ, isAutoReduce);


            if (isSendToFmp)
            {
                // Warp data is only pushed when isSendToFmp is set; the calculator is updated
                // either way.
                viewModel.SendGeoWarpData(0, true); 
            }
        }

        /// <summary>
        /// Set linearity angle or linearity parameter
        /// </summary>
        /// <param name="angleX"></param>
        /// <param name="angleY"></param>
        /// <param name="isSendToFmp"></param>
        public void SetLinearity(double angleX, double angleY, bool isSendToFmp)
        {
            // 上下限を元に戻す angleX 90 度プラス
            angleX = (angleX / 127) * 90;
            // Both inputs are scaled from ±127 to ±90 degrees: 127 becomes 90, and 63.5 becomes
            // 45.
            angleY = (angleY / 127) * 90;

            _gridCalcNative.GridManager_SetLinearity(_gridCalcHandle, angleX, angleY);

            if (isSendToFmp)
            {
                viewModel.SendGeoWarpData(0, true);
            }
        }

        /// <summary>
        /// Rotates the four-corner shape by angleZ in the calculator, with optional auto size
        /// reduction, and pushes the warp data when isSendToFmp is set.
        /// </summary>
        public void Set4CornerRotation(double angleZ, bool isAutoReduce, bool isSendToFmp)
        {
            // Admin mode has not limit to limit the pinCushion, rotation and keyStone
            _gridCalcNative.GridManager_Set4CornerRotation(_gridCalcHandle, angleZ, isAutoReduce);

            // ピンクッション値をセットするコマンド
            if (isSendToFmp)
            {
                viewModel.SendGeoWarpData(0, true);
            }
        }

        /// <summary>
        /// Set guide line displayed or hided
        /// </summary>
        /// <param name="isDisp"></param>
        public void SetGudiLineDispOrNot(bool isDisp)
        {
            // RealGridCallback also reads this flag on every call, so the setting persists across
            // redraws.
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
        /// Set the opration point display always
        /// </summary>
        /// <param name="isDisp"></param>
        public void SetOpePointShowAlways(bool isDisp)
        {
            // The flag is stored and applied to every current rectangle.
            _isOpePointShowAllways = isDisp;
            foreach (RectIntersection item in geoGridRectangles)
            {
                item.OpePointShowAllways = isDisp;
            }
        }
        /// <summary>
        /// Get the grid num by eh hor and ver
        /// </summary>
        /// <param name="hor"></param>
        /// <param name="ver"></param>
        public void GetOpeGridNum(ref int hor, ref int ver)
        {
            hor = dispOpeHorGridCount;
            ver = dispOpeVerGridCount;
        }

        /// <summary>
        /// Get the resolution
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void GetResolution(ref int width, ref int height)
        {
            // The screen size is truncated to int.
            width = (int)pjScreenWidth;
            height = (int)pjScreenHeight;
        }

        /// <summary>
        /// Get cursor Position
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int GetCursorPosition(ref int x, ref int y)
        {
            int ret = 0;
            int px = 0;
            int py = 0;

            // Dispatcher.Invoke runs the block synchronously on the UI thread. Results go through
            // locals because ref parameters cannot be used inside a lambda.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // 選択位置、選択がない場合はMouse位置
                if (selectedRectangles.Count > 0)
                {
                    RectIntersection rect = selectedRectangles.ElementAt(0);
                    Point point = GetCenterPoint(rect.Rectangle);

                    // The position is the selected center minus the padding, scaled. For example,
                    // center.X 300, paddingLeft 50 and realScaleX 2 give 500.
                    px = (int)((point.X - paddingLeft) * realScaleX);
                    py = (int)((point.Y - paddingTop) * realScaleY);
                }
                else
                {
                    // With no selection, -1 is returned and (0,0) is reported; 0 means success.
                    ret = -1;

                    px = 0;
                    py = 0;
                }
            });

            x = px;
            y = py;

            return ret;
        }

        /// <summary>
        /// Get operation gird selected or not with hor*ver bytes array 
        /// </summary>
        /// <returns></returns>
        public byte[] GetCursorPositionMulti()
        {
            // The result is row-major with (ver+1) × (hor+1) bytes, 1 meaning selected; selecting
            // the same point twice just sets the same byte.
            byte[] pSel = new byte[(dispOpeVerGridCount + 1) * (dispOpeHorGridCount + 1)];
            int i = 0;
            int j = 0;
            foreach (var item in selectedRectangles)
            {
                if (_geoAdjMode == 0)
                {
                    // In mode 0 the operation grid is 1×1, so index 0 or 1 maps to the first or
                    // last point. For example, with a 4×3 grid, HorIdx 1 and VerIdx 1 give i 4, j
                    // 3 and byte 3×5+4 = 19, the last one.
                    i = (int)item.HorIdx * dispOpeHorGridCount;
                    j = (int)item.VerIdx * dispOpeVerGridCount;
                }
                else
                {
                    i = (int)item.HorIdx;
                    j = (int)item.VerIdx;
                }
                pSel[j * (dispOpeHorGridCount + 1) + i] = 1;
            }
            return pSel;
        }

        /// <summary>
        /// Send comment to FmpGeoAdjust
        /// </summary>
        /// <param name="objComment"></param>
        public void GetFmpGeoObjComment(ref FmpGeoObjComment objComment)
        {
            // The native side fills the caller's structure in place.
            _gridCalcNative.GridManager_GetGeoObjComment(_gridCalcHandle, ref objComment);
        }

        /// <summary>
        /// 读出或者从文件读出，曲面校正数据
        /// </summary>
        public void InitWarpData(bool isReload= false)
        {
            // The file name depends on the save-in index; index 2 gives manual_Geo_2.obj in the
            // object space.
            var warpData = GetGeoWarpAdjData();
            RmiaPosition2D[] arrPoints = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
            string strFileName = "manual_Geo_" + viewModel.SaveInIndex + ".obj";
            var strFileFullPath = ProjectManager.GetInstance().GetObjectSpace(viewModel._baseObject);
            strFileFullPath += strFileName;
            var po = MasterDataManager.Default.GetObject(_projectId);
            // Data is reloaded when the file exists, when there is no base grid yet, when the last
            // read failed, or when isReload is set. Otherwise the cached grid is pushed to the
            // calculator.
            if ((strFileFullPath != string.Empty && File.Exists(strFileFullPath)) ||  warpData.BaseGridData.Count == 0 || warpData.IsReadWarpDataError || isReload)
            {
                // isReload always reads from the device. Otherwise an existing file wins over the
                // device. Every device read updates the error flag from its result (negative means
                // failure).
                if (isReload)
                {
                    int ret = viewModel.GetGeoObjData();

                    if (ret < 0)
                    {
                        warpData.IsReadWarpDataError = true;
                    }
                    else
                    {
                        warpData.IsReadWarpDataError = false;
                    }
                }
                else if (strFileFullPath != string.Empty && File.Exists(strFileFullPath))
                {
                    viewModel.GetGeoObjDataFromFile(strFileFullPath);
                }
                else
                {
                    int ret = viewModel.GetGeoObjData();

                    if (ret < 0)
                    {
                        warpData.IsReadWarpDataError = true;
                    }
                    else
                    {
                        warpData.IsReadWarpDataError = false;
                    }
                }

                // The base grid is rebuilt from the calculator after loading and replaces all
                // earlier points.
                _gridCalcNative.GridManager_GetGeometryGridData(_gridCalcHandle, arrPoints);

                warpData.BaseGridData.Clear();
                for (int i = 0; i < (guideLineGridVerCount + 1) * (guideLineGridHorCount + 1); i++)
                {
                    var framePoint = new System.Drawing.PointF();

                    framePoint.X = (float)arrPoints[i].X;
                    framePoint.Y = (float)arrPoints[i].Y;
                    warpData.BaseGridData.Add(framePoint);
                }

                FmpGeoObjComment cmt = new FmpGeoObjComment();
                GetFmpGeoObjComment(ref cmt);
                // Keystone is set if the screen type is Keystone, or failing that if the explicit
                // keystone flag is 1.
                warpData.IsKyeStone = cmt.GeoObj_ScreenType == (int)FmpType.Keystone;
                if (warpData.IsKyeStone == false)
                {
                    warpData.IsKyeStone = (cmt.GeoObj_IsKeyStone == 1);
                }

                warpData.FourCornerBL_H = cmt.GeoObj_LeftLowX;
                warpData.FourCornerBL_V = cmt.GeoObj_LeftLowY;
                warpData.FourCornerBR_H = cmt.GeoObj_RightLowX;
                warpData.FourCornerBR_V = cmt.GeoObj_RightLowY;
                warpData.FourCornerUL_H = cmt.GeoObj_LeftUpX;
                warpData.FourCornerUL_V = cmt.GeoObj_LeftUpY;
                warpData.FourCornerUR_H = cmt.GeoObj_RightUpX;
                warpData.FourCornerUR_V = cmt.GeoObj_RightUpY;
                warpData.LinearityH = cmt.GeoObj_LinearityX;
                warpData.LinearityV = cmt.GeoObj_LinearityY;
                warpData.LinearityAuto = (cmt.GeoObj_IsLinearityAuto == 1);
                warpData.PincushionU = cmt.GeoObj_PincushionUpper;
                warpData.PincushionL = cmt.GeoObj_PincushionLeft;
                warpData.PincushionR = cmt.GeoObj_PincushionRight;
                warpData.PincushionD = cmt.GeoObj_PincushionLower;

                // Stored integers are fixed-point. Rolling values are in hundredths (250 becomes
                // 2.5); pitching, angle and distance are in tenths (35 becomes 3.5).
                warpData.FourCornerRotation = (double)cmt.GeoObj_4CornerRolling / 100;
                warpData.FourCornerRotationAuto = (cmt.GeoObj_Is4CornerFitSize == 1);
                warpData.KeyStoneRotationX = (double)cmt.GeoObj_Pitching / 10;
                warpData.KeyStoneRotationY = (double)cmt.GeoObj_Angle / 10;
                warpData.KeyStoneShiftX = cmt.GeoObj_H_shift;
                warpData.KeyStoneShiftY = cmt.GeoObj_V_shift;
                warpData.KeyStoneDistance = (double)cmt.GeoObj_Th / 10;
                warpData.KeyStoneRotation = (double)cmt.GeoObj_KeyStoneRolling / 100;
                warpData.KeyStoneRotationAuto = (cmt.GeoObj_IsKeyStoneFitSize == 1);
                // The tab is PinCushion only for the PinCushin screen type and KeyStone otherwise;
                // the middle panel follows the tab.
                warpData.FmpGeoAdjTabIdx = cmt.GeoObj_ScreenType == (int)FmpType.PinCushin ? (int)GeoAdjMode.PinCushion : (int)GeoAdjMode.KeyStone;
                warpData.FmpGeoAdjMidPanelIdx = warpData.FmpGeoAdjTabIdx;

                // Whenever the file exists, the grid counts come from its comment and the method
                // returns before any device query. This holds even when isReload read the device.
                if (strFileFullPath != string.Empty && File.Exists(strFileFullPath))
                {
                    {

                        warpData.GridNumH = cmt.GeoObj_GridCountH;
                        warpData.GridNumV = cmt.GeoObj_GridCountV;
                    }
                    return;
                }

                ProjectorController pjController = ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, _projectId) as ProjectorController;

                if (pjController != null)
                {
                    // The device reports point counts, so 1 is subtracted. Both values are needed,
                    // otherwise the counts stay unchanged.
                    string strValueString = string.Format("GRID NUMBER PC{0}", (viewModel.SaveInIndex + 1));
                    List<IIAPjCmdValueSetOther> inPara = pjController.GetCustomCommandOther("GEOMETRY", strValueString);
                    if (inPara.Count > 1)
                    {
                        warpData.GridNumH = inPara[0].Value - 1;
                        warpData.GridNumV = inPara[1].Value - 1;
                    }
                }
            }
            else
            {
                // BaseGridData must not hold more points than arrPoints, or
                // IndexOutOfRangeException is thrown. The actual count is passed along with the
                // points.
                int i = 0;
                foreach (var item in warpData.BaseGridData)
                {
                    arrPoints[i].X = item.X;
                    arrPoints[i].Y = item.Y;
                    i++;
                }
                viewModel.SetGeometryGridData(arrPoints, (uint)i);
            }
        }
        #endregion
    }


    

   
}
