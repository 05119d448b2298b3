/*
 * Implements the grid-settings side of a geometry-adjustment page, acting as a bridge between the
 * UI and a native grid manager reached through _gridCalcNative and _gridCalcHandle. Setters for
 * mode, keystone, four corners, pincushion, linearity and rotation pass values to that manager.
 * When isSendToFmp is true, they also set a "manual_Geo.obj" path in the output's FMP space and
 * call SendGeoObjData. SetGridNum rebuilds the operation and dispenser grids and allocates the
 * warpData arrays, which the two callbacks later fill from unmanaged memory and pass to
 * gridCanvas. Grid and Bezier-handle state is saved into and restored from the shared
 * WarpAdjustData.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Runtime.InteropServices;

using CommunityToolkit.Mvvm.Messaging;

using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Controller;
using LorviZa.Service;
using LorviZa.ViewModels.Messager;
using System.Windows.Media.Effects;
using static System.Collections.Specialized.BitVector32;
using static System.Reflection.Metadata.BlobBuilder;
using System.Windows.Input.Manipulations;
using System.Xml.Linq;
using Microsoft.Win32;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// GeoAdjustGridPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class GeoAdjustGridPanel : BasePage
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
            // Size in bytes of one marshalled point. Each point sits at base + (row * stride +
            // column) * size; for example, row 1, column 2 and stride 10 give an offset of 12 *
            // size.
            int size = Marshal.SizeOf(typeof(LorviZa.Service.RmiaPosition2D));
            // The row count comes from the array's first dimension, which SetGridNum sets to
            // opeGridNum.VerSize + 1: two rows in brick mode and ver + 1 rows in Bezier mode. The
            // array shape must therefore match the count last passed to GridManager_SetOpeGridNum.
            int opeRows = warpDataOpeH.GetLength(0);
            for (int i = 0; i < opeRows; i++)
            {
                // horGridSize must not exceed the array's second dimension, HorSize *
                // (guideLineGridHorCount / HorSize + 3), or the assignment throws
                // IndexOutOfRangeException.
                for (int j = 0; j < horGridSize; j++)
                {
                    // Multiplying the int i by the uint horGridSize promotes both to long, so the
                    // byte offset is computed in 64 bits before it is added to the base address.
                    warpDataOpeH[i, j] = Marshal.PtrToStructure<LorviZa.Service.RmiaPosition2D>(new IntPtr(pWarpDataH.ToInt64() + (i * horGridSize + j) * size));
                }
            }
            // The vertical buffer holds opeCols lines, taken from warpDataOpeV's first dimension
            // (HorSize + 1). Each line is verGridSize points long and laid out with that stride.
            int opeCols = warpDataOpeV.GetLength(0);
            for (int k = 0; k < opeCols; k++)
            {
                for (int l = 0; l < verGridSize; l++)
                {
                    warpDataOpeV[k, l] = Marshal.PtrToStructure<LorviZa.Service.RmiaPosition2D>(new IntPtr(pWarpDataV.ToInt64() + (k * verGridSize + l) * size));
                }
            }
            // For each array, the sizes are given as points per line and then the line count. The
            // horizontal array is horGridSize by opeRows and the vertical one is opeCols by
            // verGridSize. The current scales, padding and zoom are passed along with them.
            gridCanvas.SetOpeWarpData(warpDataOpeH, (int)horGridSize, opeRows, warpDataOpeV, opeCols, (int)verGridSize, realScaleX, realScaleY, paddingLeft, paddingTop, _zoom);
        }

        /// <summary>
        /// Dispensor呼び出し関数
        /// </summary>
        /// <param name="pWarpDataH">横方向のGrid情報アドレス</param>
        /// <param name="pWarpDataV">縦方向のGrid情報アドレス</param>
        /// <param name="horGridSize">横情報のデータ数</param>
        /// <param name="verGridSize">縦情報のデータ数</param>
        public void DispGridCallback(IntPtr pWarpDataH, IntPtr pWarpDataV, uint horGridSize, uint verGridSize)
        {
            // Only brick mode has a dispenser grid. The Bezier branch of SetGridNum does not
            // reallocate warpDataDispH or warpDataDispV, so writing into them here in that mode
            // would use arrays sized for an earlier brick setup.
            if (_geoAdjMode != (int)GeoAdjustMode.BRICK_MODE)
            {
                return;
            }

            // A grid of ver bricks vertically is bounded by ver + 1 horizontal lines; for example,
            // ver = 3 reads 4 lines. This matches the first dimension SetGridNum gives
            // warpDataDispH.
            for (int i = 0; i < dispOpeVerGridCount + 1; i++)
            {
                // Start address of line i, which is i whole lines of horGridSize points past the
                // base.
                IntPtr pResultHNext = new IntPtr(pWarpDataH.ToInt64() + i * horGridSize * Marshal.SizeOf(typeof(RmiaPosition2D)));

                for (int j = 0; j < horGridSize; j++)
                {
                    object result = Marshal.PtrToStructure(new IntPtr(pResultHNext.ToInt64() + j * Marshal.SizeOf(typeof(RmiaPosition2D))), typeof(RmiaPosition2D));
                    // The non-generic overload returns a boxed object, which is unboxed into the
                    // array only when it is non-null.
                    if (result != null)
                    {
                        warpDataDispH[i, j] = (RmiaPosition2D)result;
                    }
                }
            }

            // Likewise, hor bricks horizontally are bounded by hor + 1 vertical lines, matching
            // warpDataDispV's first dimension.
            for (int i = 0; i < dispOpeHorGridCount + 1; i++)
            {
                IntPtr pResultVNext = new IntPtr(pWarpDataV.ToInt64() + i * verGridSize * Marshal.SizeOf(typeof(RmiaPosition2D)));

                for (int j = 0; j < verGridSize; j++)
                {
                    object result = Marshal.PtrToStructure(new IntPtr(pResultVNext.ToInt64() + j * Marshal.SizeOf(typeof(RmiaPosition2D))), typeof(RmiaPosition2D));
                    if (result != null)
                    {
                        warpDataDispV[i, j] = (RmiaPosition2D)result;
                    }
                }
            }
            // The counts are passed in the same points-then-lines order as in OpeGridCallback,
            // using the same dispOpe counts that sized the loops above.
            gridCanvas.SetDispWarpData(warpDataDispH, (int)horGridSize, (dispOpeVerGridCount + 1), warpDataDispV, dispOpeHorGridCount + 1, (int)verGridSize, realScaleX, realScaleY,paddingLeft,paddingTop,_zoom);
        }

        /// <summary>
        /// Geometry調整モードを設定する
        /// </summary>
        /// <param name="mode">調整モード 0:BRICK 1:Bezier</param>
        public void SetGeoAdjustMode(int mode, bool isSendToFmp)
        {
            // for pattern project
            bool isFullProjct = mode == (int)GeoAdjustMode.BRICK_MODE;
            // The native side receives the full-projection flag on every call, including when the
            // mode does not change.
            _gridCalcNative.GridManager_SetGeoAdjMode(_gridCalcHandle, isFullProjct);

            // The remaining steps run only on an actual change, so repeating the current mode
            // neither clears the selection nor rebuilds the grid.
            if (_geoAdjMode != mode)
            {
                _geoAdjMode = mode;

                // 選択ポイント情報クリア
                selectedRectangles.Clear();
                selectedPoints.Clear();

                // _geoAdjMode already holds the new mode at this point, so the SetGridNum calls
                // below take the branch for that mode.
                if (mode == (int)GeoAdjustMode.BRICK_MODE)
                {
                    // The Bezier handles are stored before SetGridNum, because SetGridNum calls
                    // DeleteBezierOpePoint and redraws the operation grid, which would otherwise
                    // lose them.
                    if (isSendToFmp && _geoEnable)
                    {
                        StoreLastBezierPointInfo();
                    }
                    // Rebuilds the grid with the current counts; in brick mode these become the
                    // dispenser counts and the operation grid drops to a single brick.
                    SetGridNum(dispOpeHorGridCount, dispOpeVerGridCount,isSendToFmp);
                    this.viewModel.ToolBarVisibility = Visibility.Hidden;
                }
                else if ((int)GeoAdjustMode.BEZIER_MODE == mode)
                {
                    // The grid is rebuilt first so that ReLoadBezierPointInfo works on the
                    // rectangles that now exist. That method restores nothing if their count
                    // differs from the stored lists.
                    SetGridNum(dispOpeHorGridCount, dispOpeVerGridCount,isSendToFmp);
                    this.viewModel.ToolBarVisibility = System.Windows.Visibility.Visible;
                    if (isSendToFmp && _geoEnable)
                    {
                        ReLoadBezierPointInfo();
                    }
                }
            }
        }

        /// <summary>
        /// Geometry調整モードを取得する
        /// </summary>
        public int GetGeoAdjustMode()
        {
            return _geoAdjMode;
        }

        /// <summary>
        /// FMPへの機能のオン/オフをセットする
        /// </summary>
        /// <param name="enable">オン/オフ true:オン false:オフ</param>
        public void SetFmpGeoEnable(bool enable)
        {
            // The flag is kept locally as well as sent to native, because the Bezier branches of
            // SetGeoAdjustMode check _geoEnable.
            _geoEnable = enable;
            _gridCalcNative.GridManager_SetGeoAdjEnable(_gridCalcHandle, enable);

            RefreshOpeRects();
            // 選択ポイント情報クリア
            foreach (var rectIngs in selectedRectangles)
            {
                // Each selected rectangle is unmarked, given the current flip angle and redrawn
                // before the list is cleared; otherwise it would keep its selected look.
                rectIngs.Selected = false;
                rectIngs.IsBezierOpePointSelected = false;
                rectIngs.FlipAngle = this.viewModel.FlipAngle;
                rectIngs.refreshRectangle();
            }
            selectedRectangles.Clear();
            selectedPoints.Clear();

            // The store, refresh and reload steps run only after the page has loaded.
            if (_isPageLoaded)
            {
                // FMPへの機能オフの場合のみ、Bezier情報をストアする
                if (!enable && _geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE)
                {
                    StoreLastBezierPointInfo();
                }

                _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

                if (enable && _geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE)
                {
                    ReLoadBezierPointInfo();
                }
                ShowCoordinate();
            }

        }

        /// <summary>
        /// キーストンモードを設定する
        /// </summary>
        /// <param name="isKeyStone">True:キーストン調整中 False:4隅調整中</param>
        public void SetKeyStoneMode(bool isKeyStone, bool isSendToFmp)
        {
            _isKeyStone = isKeyStone;
            _gridCalcNative.GridManager_SetKeyStoneMode(_gridCalcHandle, isKeyStone);
            // ブリック数を4隅調整かどうか応じて修正
            // 選択ポイント情報クリア
            SetGridNum(dispOpeHorGridCount, dispOpeVerGridCount,isSendToFmp);

            selectedRectangles.Clear();
            selectedPoints.Clear();

            // In brick mode with keystone, the operation lines stay hidden. In every other case
            // they are hidden and shown again, which redraws them from the current state.
            if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE && _isKeyStone)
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
        /// 4隅位置情報をセットする
        /// </summary>
        /// <param name="ptLTX">左上X座標</param>
        /// <param name="ptLTY">左上Y座標</param>
        /// <param name="ptRTX">右上X座標</param>
        /// <param name="ptRTY">右上Y座標</param>
        /// <param name="ptLBX">左下X座標</param>
        /// <param name="ptLBY">左下Y座標</param>
        /// <param name="ptRBX">右下X座標</param>
        /// <param name="ptRBY">右下Y座標</param>
        public void Set4CornerPoint(double ptLTX, double ptLTY, double ptRTX, double ptRTY, double ptLBX, double ptLBY,
            double ptRBX, double ptRBY, int pincushionU, int pincushionD, int pincushionL, int pincushionR, bool isAutoReduce, bool isSendToFmp)
        {
            // The view model keeps the raw pixel offsets; only the native call below receives
            // normalized corners.
            viewModel.FourCornerLTH = ptLTX;
            viewModel.FourCornerLTV = ptLTY;
            viewModel.FourCornerRTH = ptRTX;
            viewModel.FourCornerRTV = ptRTY;
            viewModel.FourCornerLBH = ptLBX;
            viewModel.FourCornerLBV = ptLBY;
            viewModel.FourCornerRBH = ptRBX;
            viewModel.FourCornerRBV = ptRBY;
            RmiaPosition2D ptLT = new RmiaPosition2D();
            // Corners are normalized to the projector screen. Left and top use offset / size,
            // while right and bottom add the offset to 1. For example, with width 1920, ptLTX 192
            // gives 0.1 and ptRTX -96 gives 0.95.
            ptLT.X = ptLTX / pjScreenWidth;
            ptLT.Y = ptLTY / pjScreenHeight;

            RmiaPosition2D ptRT = new RmiaPosition2D();
            ptRT.X = 1 + ptRTX / pjScreenWidth;
            ptRT.Y = ptRTY / pjScreenHeight;

            RmiaPosition2D ptLB = new RmiaPosition2D();
            ptLB.X = ptLBX / pjScreenWidth;
            ptLB.Y = 1 + ptLBY / pjScreenHeight;

            RmiaPosition2D ptRB = new RmiaPosition2D();
            ptRB.X = 1 + ptRBX / pjScreenWidth;
            ptRB.Y = 1 + ptRBY / pjScreenHeight;

            // Pincushion values arrive as percentages, so 25 becomes 0.25.
            double pincushionGeoU = (double)pincushionU / 100;
            double pincushionGeoD = (double)pincushionD / 100;
            double pincushionGeoL = (double)pincushionL / 100;
            double pincushionGeoR = (double)pincushionR / 100;

            // The argument order is clockwise (LT, RT, RB, LB) for the corners and L, U, R, D for
            // the pincushion, which differs from this method's parameter order.
            _gridCalcNative.GridManager_SetPinCushion(_gridCalcHandle, ref ptLT, ref ptRT, ref ptRB, ref ptLB, pincushionGeoL,
                pincushionGeoU, pincushionGeoR, pincushionGeoD, isAutoReduce);

            // Output is skipped while mouseDown is set. GetFmpSpace's result is joined directly to
            // the file name, so it must end with a directory separator for the path to fall inside
            // that folder.
            if (isSendToFmp && !mouseDown)
            {
                // FMPに出力する
                _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(this.viewModel.CurrentFmpOutput) + "manual_Geo.obj");
                SendGeoObjData(_outputIndex, _gridCalcHandle, this.viewModel.IiaFmpDevice.IFmpOutputList[this.viewModel.FmpOutputIndex].IFmpOutput);
            }
        }

        /// <summary>
        /// 自動縮小モードを設定する
        /// </summary>
        /// <param name="isAuto">True:自動 False:手動</param>
        public void SetAutoReduction(bool isAuto)
        {
            _gridCalcNative.GridManager_AutoReduction(_gridCalcHandle, isAuto);
        }

        /// <summary>
        /// ブリック数を設定する
        /// </summary>
        /// <param name="hor">横方向のブリック数</param>
        /// <param name="ver">縦方向のブリック数</param>
        /// <param name="isSendToFmp">Fmpへ通知するかどうか</param>
        public void SetGridNum(int hor, int ver, bool isSendToFmp)
        {
            // The whole real grid is snapshotted for undo before anything changes. It holds (ver +
            // 1) * (hor + 1) guide-line points; for example, 16 by 9 guide cells give 170 points.
            RmiaPosition2D[] pGridData = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
            _gridCalcNative.GridManager_GetGeometryGridData(_gridCalcHandle, pGridData);
            this.setGridSizeUndo = new UndoGeoSetGridSize();
            // The old operation rectangles are cloned rather than referenced, because the redraws
            // below replace their contents.
            this.setGridSizeUndo.OldOptGridRectangles = this.CloneRectList(geoGridRectangles);
            this.setGridSizeUndo.OldRealGridData = pGridData;

            // ブリック数を変更した場合は、MicBが解除される
            DeleteBezierOpePoint();
            // In brick mode, hor and ver become the dispenser grid counts, while the operation
            // grid is fixed at one brick with two points per side.
            if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE)
            {
                // 調整モードをブリックに設定した場合
                dispOpeHorGridCount = hor;
                dispOpeVerGridCount = ver;
                dispGridHorCount = 1;
                dispGridVerCount = 1;
                dispPointHorCount = dispGridHorCount + 1;
                dispPointVerCount = dispGridVerCount + 1;

                // 操作線の作成
                DeleteOpeGridLine();
                DrawOpeGridLine();

                // ガイドライン
                RmiaUnitSize opeGridNum = new RmiaUnitSize();
                opeGridNum.HorSize = 1;
                opeGridNum.VerSize = 1;

                // Second dimension = HorSize * (guideLineGridHorCount / HorSize + 3) with integer
                // division. With 16 guide cells, HorSize 1 gives 19; in the Bezier branch, hor 4
                // gives 4 * 7 = 28 and hor 5 gives 5 * 6 = 30.
                warpDataOpeH = new RmiaPosition2D[(opeGridNum.VerSize + 1), (opeGridNum.HorSize * (guideLineGridHorCount / opeGridNum.HorSize + 3))];
                warpDataOpeV = new RmiaPosition2D[(opeGridNum.HorSize + 1), (opeGridNum.VerSize * (guideLineGridVerCount / opeGridNum.VerSize + 3))];

                // OpeGridCallback takes its row and column counts from these arrays, so they are
                // allocated with the same opeGridNum that native receives here.
                _gridCalcNative.GridManager_SetOpeGridNum(_gridCalcHandle, ref opeGridNum);

                // Under keystone the operation lines are hidden, and in brick mode the guide-line
                // grid is always hidden.
                if (_isKeyStone)
                {
                    HideOpeGridLine();
                }
                HideRealGridLine();

                // Bezier表示しない
                DeleteBezierOpePoint();

                // ディスペンサグリッド情報の作成
                DeleteDispGridLine();

                RmiaUnitSize displayGridNum = new RmiaUnitSize();
                displayGridNum.HorSize = hor;
                displayGridNum.VerSize = ver;

                // These arrays use hor and ver, and DispGridCallback loops over
                // dispOpeVerGridCount + 1 and dispOpeHorGridCount + 1. Both were set from the same
                // values above, so the loops stay inside the arrays.
                warpDataDispH = new RmiaPosition2D[(displayGridNum.VerSize + 1), (displayGridNum.HorSize * (guideLineGridHorCount / displayGridNum.HorSize + 3))];
                warpDataDispV = new RmiaPosition2D[(displayGridNum.HorSize + 1), (displayGridNum.VerSize * (guideLineGridVerCount / displayGridNum.VerSize + 3))];

                _gridCalcNative.GridManager_SetDispGridNum(_gridCalcHandle, ref displayGridNum);
            }
            else if ((int)GeoAdjustMode.BEZIER_MODE == _geoAdjMode)
            {
                // 調整モードをベジェに設定した場合

                // 情報の修正
                dispGridHorCount = hor;
                dispGridVerCount = ver;
                dispPointHorCount = dispGridHorCount + 1;
                dispPointVerCount = dispGridVerCount + 1;

                dispOpeHorGridCount = hor;
                dispOpeVerGridCount = ver;

                // 矩形選択情報クリア
                selectedRectangles.Clear();
                selectedPoints.Clear();

                ShowCoordinate();

                // 操作線の作成
                DeleteOpeGridLine();
                DrawOpeGridLine();

                // ガイドラインの表示
                ShowRealGridLine();

                // ディスペンサグリッド情報の作成
                DeleteDispGridLine();

                // ブリック数リストの表示を更新
                RefreshMiddleButton();

                // ガイドライン
                RmiaUnitSize opeGridNum = new RmiaUnitSize();
                opeGridNum.HorSize = hor;
                opeGridNum.VerSize = ver;

                warpDataOpeH = new RmiaPosition2D[(opeGridNum.VerSize + 1), (opeGridNum.HorSize * (guideLineGridHorCount / opeGridNum.HorSize + 3))];
                warpDataOpeV = new RmiaPosition2D[(opeGridNum.HorSize + 1), (opeGridNum.VerSize * (guideLineGridVerCount / opeGridNum.VerSize + 3))];

                _gridCalcNative.GridManager_SetOpeGridNum(_gridCalcHandle, ref opeGridNum);
            }

            // The output uses the same path and device as the other setters.
            if (isSendToFmp)
            {
                // FMPに出力する
                _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(this.viewModel.CurrentFmpOutput) + "manual_Geo.obj");
                SendGeoObjData(_outputIndex, _gridCalcHandle, this.viewModel.IiaFmpDevice.IFmpOutputList[this.viewModel.FmpOutputIndex].IFmpOutput);
            }

            // The new counts are broadcast in both modes and whether or not FMP output happened,
            // so listeners always see the last requested hor and ver.
            var msg = new TransferValueMessage<int>(hor);
            WeakReferenceMessenger.Default.Send(msg, MessageToken.RefreshFmpGeoOptGridNumH);
            var msg2 = new TransferValueMessage<int>(ver);
            WeakReferenceMessenger.Default.Send(msg2, MessageToken.RefreshFmpGeoOptGridNumV);
            // Reapplies the current zoom so the newly drawn rectangles get the same point sizes as
            // before.
            SetOpePointScale(_zoom);
        }

        /// <summary>
        /// 座標表示モードをセットする
        /// </summary>
        /// <param name="coordMode">座標表示モード 0:ブリック間補正 1:スクリーン境界補正</param>
        public void SetCoordinateMode(int coordMode)
        {
            _coordinateMode = coordMode;
            // The mode is stored and also pushed to every existing rectangle.
            foreach (var rect in geoGridRectangles)
            {
                rect.CoordinateDispMode = _coordinateMode;
            }
        }

        /// <summary>
        /// ブリック座標を指定して、GeoAdjを可能する
        /// </summary>
        /// <param name="h">横方向の移動量</param>
        /// <param name="v">縦方向の移動量</param>
        public void SetCoordinate(double h, double v)
        {
            // Nothing happens without a selection; only the first selected rectangle is moved.
            if (selectedRectangles.Count <= 0)
            {
                return;
            }

            // Typed coordinates are refused during a drag and outside Bezier mode.
            if (mouseDown || this._geoAdjMode != (int)GeoAdjustMode.BEZIER_MODE)
            {
                return;
            }

            // One undo event records the points before (true) and after (false) the simulated
            // drag, so the whole move undoes as a single step.
            var umEvent = new UndoMouseEvent();
            umEvent.OwnerUIParts = this;
            this.CollectUndoPointsInfo(umEvent,true);

            // The edit reuses the mouse handlers: press at the rectangle's centre, move, then
            // release. Padding is added because h and v are measured from the content origin; for
            // example, paddingLeft 50 and h 300 give X 350.
            Point ptCenter = GetCenterPoint(selectedRectangles[0].Rectangle);
            Grid_MouseLeftButtonDown(ptCenter);

            ptCenter.X = h + paddingLeft;
            ptCenter.Y = v + paddingTop;

            // マウス移動状態にする
            Grid_MouseMove(ptCenter);
            // 位置座標指定を有効にする
            _isFromCoordinate = true;
            // マウス移動可能
            Grid_MouseLeftButtonUp(ptCenter);
            _isFromCoordinate = false;

            this.CollectUndoPointsInfo(umEvent,false);
            // The event is marked as a completed mouse-up before it is added to the undo list.
            umEvent.IsMouseUp = true;

            UndoUtils.Add(umEvent);
        }

        /// <summary>
        /// ブリック位置座標比率を指定して、GeoAdjustを可能する
        /// </summary>
        /// <param name="h">横方向の比率</param>
        /// <param name="v">縦方向の比率</param>
        public void SetCoordinateByRelative(double h, double v)
        {
            if (selectedRectangles.Count <= 0)
            {
                return;
            }

            if (mouseDown || this._geoAdjMode != (int)GeoAdjustMode.BEZIER_MODE)
            {
                return;
            }

            var umEvent = new UndoMouseEvent();
            umEvent.OwnerUIParts = this;
            this.CollectUndoPointsInfo(umEvent, true);

            Point ptCenter = GetCenterPoint(selectedRectangles[0].Rectangle);

            // h and v are turned from offsets into positions by adding the rectangle's original
            // left and top and subtracting overViewSize. For example, OriLeft 200, overViewSize 20
            // and h 10 give 190, before padding is added.
            h = h + selectedRectangles[0].OriLeft - overViewSize;
            v = v + selectedRectangles[0].OriTop - overViewSize;
            Grid_MouseLeftButtonDown(ptCenter);

            ptCenter.X = h + paddingLeft;
            ptCenter.Y = v + paddingTop;

            // マウス移動状態にする
            Grid_MouseMove(ptCenter);
            // 位置座標指定を有効にする
            _isFromCoordinate = true;
            // マウス移動可能
            Grid_MouseLeftButtonUp(ptCenter);
            _isFromCoordinate = false;

            this.CollectUndoPointsInfo(umEvent, false);
            umEvent.IsMouseUp = true;

            UndoUtils.Add(umEvent);
        }

        /// <summary>
        /// 4点補正機能以外でキーストン補正を行う
        /// </summary>
        /// <param name="angleX">X軸に対する回転角度</param>
        /// <param name="angleY">Y軸に対する回転角度</param>
        /// <param name="angleZ">Z軸に対する回転角度</param>
        /// <param name="distance">プロジェクションとスクリーンの距離</param>
        /// <param name="shiftX">横方向の補正量</param>
        /// <param name="shiftY">縦方向の補正量</param>
        /// <param name="isAutoReduce">True : 自動縮小 False : 手動縮小</param>
        /// <param name="isSendToFmp">True:FMPに通知 False:FMPに通知しない</param>
        public void SetKeyStone(double angleX, double angleY, double angleZ, double distance, double shiftX, double shiftY, double shiftZ, bool isAutoReduce, bool isSendToFmp)
        {
            // All angles, the distance, the shifts (including shiftZ) and the reduction flag go to
            // native unchanged.
            _gridCalcNative.GridManager_SetKeyStone(_gridCalcHandle, angleX, angleY, angleZ, distance, shiftX, shiftY, shiftZ, isAutoReduce);

            if (isSendToFmp)
            {
                // FMPに出力する
                _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(this.viewModel.CurrentFmpOutput) + "manual_Geo.obj");
                SendGeoObjData(_outputIndex, _gridCalcHandle, this.viewModel.IiaFmpDevice.IFmpOutputList[this.viewModel.FmpOutputIndex].IFmpOutput);
            }
        }

        /// <summary>
        /// Linearty補正（6:9比のプロジェクターだけ有効）
        /// </summary>
        /// <param name="angleX">X方向のLinearityの角度</param>
        /// <param name="angleY">Y方向のLinearityの角度</param>
        public void SetLinearity(double angleX, double angleY, bool isSendToFmp)
        {
            // Input values are rescaled so that 127 maps to 90 degrees; for example, 64 becomes
            // about 45.35. Because angleX is a double, the division is not truncated.
            angleX = angleX / 127 * 90;
            angleY = angleY / 127 * 90;
            
            _gridCalcNative.GridManager_SetLinearity(_gridCalcHandle, angleX, angleY);

            if (isSendToFmp)
            {
                // FMPに出力する
                _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(this.viewModel.CurrentFmpOutput) + "manual_Geo.obj");
                SendGeoObjData(_outputIndex, _gridCalcHandle, this.viewModel.IiaFmpDevice.IFmpOutputList[this.viewModel.FmpOutputIndex].IFmpOutput);
            }
        }

        /// <summary>
        /// 回転角度とサイズを固定してスクリーンの4隅を動かす機能
        /// </summary>
        /// <param name="angleZ">Z軸に対する回転角度</param>
        /// <param name="isAutoReduce">True : 自動縮小 False : 手動縮小</param>
        /// <param name="isSendToFmp">True:FMPに通知 False:FMPに通知しない</param>
        public void Set4CornerRotation(double angleZ, bool isAutoReduce, bool isSendToFmp)
        {
            _gridCalcNative.GridManager_Set4CornerRotation(_gridCalcHandle, angleZ, isAutoReduce);

            if (isSendToFmp)
            {
                // FMPに出力する
                _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(this.viewModel.CurrentFmpOutput) + "manual_Geo.obj");
                SendGeoObjData(_outputIndex, _gridCalcHandle, this.viewModel.IiaFmpDevice.IFmpOutputList[this.viewModel.FmpOutputIndex].IFmpOutput);
            }
        }

        /// <summary>
        /// ガイドラインの表示、非表示を設定する
        /// </summary>
        public void SetGudiLineDispOrNot(bool isDisp)
        {
            // The flag is kept so later code can know whether the guide lines should be visible.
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
        /// 操作ポイントの常時表示を設定する
        /// </summary>
        public void SetOpePointShowAlways(bool isDisp)
        {
            _isOpePointShowAllways = isDisp;
            // The setting is stored and also applied to every current rectangle.
            foreach (var rect in geoGridRectangles)
            {
                rect.OpePointShowAllways = isDisp;
            }
        }

        /// <summary>
        /// 操作ブリック数を取得する
        /// </summary>
        public void GetOpeGridNum(ref int hor, ref int ver)
        {
            // Returns the operation brick counts, which in brick mode are the hor and ver last
            // passed to SetGridNum.
            hor = dispOpeHorGridCount;
            ver = dispOpeVerGridCount;
        }

        /// <summary>
        /// 解像度を取得する
        /// </summary>
        public void GetResolution(ref int width, ref int height)
        {
            // The screen size is truncated to whole pixels.
            width = (int)pjScreenWidth;
            height = (int)pjScreenHeight;
        }
        
        /// <summary>
        /// 最後に操作したブリック番号を取得する
        /// </summary>
        public int GetCursorPosition(ref int x, ref int y)
        {
            int ret = 0;
            int px = 0, py = 0;

            // Dispatcher.Invoke runs synchronously on the UI thread, so the selection is read
            // safely from there. Results go through the locals px and py because ref parameters
            // cannot be captured in a lambda.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // No native touch-cursor query exists; as in the sibling grid panels, the position is the
                // centre of the first selected point, scaled from the padded canvas, or -1 with none.
                if (selectedRectangles.Count > 0)
                {
                    Point pt = GetCenterPoint(selectedRectangles[0].Rectangle);
                    // Canvas position minus padding, times the real scale; for example, X 350,
                    // paddingLeft 50 and realScaleX 2 give 600.
                    px = (int)((pt.X - paddingLeft) * realScaleX);
                    py = (int)((pt.Y - paddingTop) * realScaleY);
                }
                else
                {
                    // With no selection, the method returns -1 and both outputs stay 0.
                    ret = -1;
                }
            });
            x = px;
            y = py;
            return ret;
        }

        /// <summary>
        /// FMP上のコメントを取得する
        /// </summary>
        public void GetFmpGeoObjComment(ref FmpGeoObjComment objComment)
        {
            // The native manager fills the caller's structure in place.
            _gridCalcNative.GridManager_GetGeoObjComment(_gridCalcHandle, ref objComment);
        }

        /// <summary>
        /// 最後のGeo設定情報を復元する
        /// </summary>
        public void InitWarpData()
        {
            // The shared adjust data is both read and updated here, so later store and restore
            // calls see what is loaded.
            WarpAdjustData warpAdjData = GetGeoWarpAdjData();

            RmiaPosition2D[] pGridData = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
            string filePath = string.Empty;
            filePath = ProjectManager.GetInstance().GetFmpSpace(this.viewModel.CurrentFmpOutput) + "manual_Geo.obj";

            // 保存されているGeo情報が存在し、更新されていない場合
            if ((filePath != string.Empty && File.Exists(filePath)) || warpAdjData.BaseGridData.Count == 0)
            {
                // FMPから取得したデータがある場合はそれを表示
                if (filePath != string.Empty && File.Exists(filePath))
                {
                    _gridCalcNative.GridManager_GetGeoObjDataFromFile(_gridCalcHandle, this.viewModel.IiaFmpDevice.IFmpOutputList[this.viewModel.FmpOutputIndex].IFmpOutput, filePath);
                }
                else
                {
                    _gridCalcNative.GridManager_GetGeoObjData(_gridCalcHandle, this.viewModel.IiaFmpDevice.IFmpOutputList[this.viewModel.FmpOutputIndex].IFmpOutput);
                }

                // The loaded grid is read back and copied point by point as floats into
                // BaseGridData, replacing its previous contents.
                _gridCalcNative.GridManager_GetGeometryGridData(_gridCalcHandle, pGridData);
                warpAdjData.BaseGridData.Clear();
                for (int i = 0; i < (guideLineGridVerCount + 1) * (guideLineGridHorCount + 1); i++)
                {
                    System.Drawing.PointF gridData = new System.Drawing.PointF();
                    gridData.X = (float)pGridData[i].X;
                    gridData.Y = (float)pGridData[i].Y;
                    warpAdjData.BaseGridData.Add(gridData);
                }

                FmpGeoObjComment objComment = new FmpGeoObjComment();
                this.GetFmpGeoObjComment(ref objComment);

                // The keystone state is true when the screen type is 2 or the keystone flag is 1.
                warpAdjData.IsKyeStone = objComment.GeoObj_ScreenType == 2 ? true : (objComment.GeoObj_IsKeyStone == 1 ? true : false);
                // These comment fields are in tenths, so a stored 125 becomes 12.5.
                warpAdjData.FourCornerBL_H = ((double)objComment.GeoObj_LeftLowX)/10;
                warpAdjData.FourCornerBL_V = ((double)objComment.GeoObj_LeftLowY) / 10;
                warpAdjData.FourCornerBR_H = ((double)objComment.GeoObj_RightLowX) / 10;
                warpAdjData.FourCornerBR_V = ((double)objComment.GeoObj_RightLowY) / 10;
                warpAdjData.FourCornerUL_H = ((double)objComment.GeoObj_LeftUpX) / 10;
                warpAdjData.FourCornerUL_V = ((double)objComment.GeoObj_LeftUpY) / 10;
                warpAdjData.FourCornerUR_H = ((double)objComment.GeoObj_RightUpX) / 10;
                warpAdjData.FourCornerUR_V = ((double)objComment.GeoObj_RightUpY) / 10;
                warpAdjData.LinearityH = objComment.GeoObj_LinearityX;
                warpAdjData.LinearityV = objComment.GeoObj_LinearityY;
                warpAdjData.LinearityAuto = objComment.GeoObj_IsLinearityAuto == 1 ? true : false;
                warpAdjData.PincushionU = objComment.GeoObj_PincushionUpper;
                warpAdjData.PincushionL = objComment.GeoObj_PincushionLeft;
                warpAdjData.PincushionR = objComment.GeoObj_PincushionRight;
                warpAdjData.PincushionD = objComment.GeoObj_PincushionLower;
                // Rotations are stored in hundredths, so 150 becomes 1.5.
                warpAdjData.FourCornerRotation = (double)objComment.GeoObj_4CornerRolling / 100;
                warpAdjData.FourCornerRotationAuto = objComment.GeoObj_Is4CornerFitSize == 1 ? true : false;
                warpAdjData.KeyStoneRotationX = (double)objComment.GeoObj_Pitching / 10;
                warpAdjData.KeyStoneRotationY = (double)objComment.GeoObj_Angle / 10;
                warpAdjData.KeyStoneShiftX = objComment.GeoObj_H_shift;
                warpAdjData.KeyStoneShiftY = objComment.GeoObj_V_shift;
                warpAdjData.KeyStoneDistance = (double)objComment.GeoObj_Th / 10;
                warpAdjData.KeyStoneRotation = (double)objComment.GeoObj_KeyStoneRolling / 100;
                warpAdjData.KeyStoneRotationAuto = objComment.GeoObj_IsKeyStoneFitSize == 1 ? true : false;
                // Screen type 0 selects tab 1 and any other type selects tab 0. The middle panel
                // follows the tab.
                warpAdjData.FmpGeoAdjTabIdx = objComment.GeoObj_ScreenType == 0 ? 1 : 0;
                warpAdjData.FmpGeoAdjMidPanelIdx = warpAdjData.FmpGeoAdjTabIdx;
                warpAdjData.GridNumH = objComment.GeoObj_GridCountH;
                warpAdjData.GridNumV = objComment.GeoObj_GridCountV;
            }
            else
            {
                // Stored points are written into the buffer in order, and index becomes the count
                // passed to native. BaseGridData must not hold more points than the buffer, or the
                // write throws IndexOutOfRangeException.
                int index = 0;
                foreach (var gridPoint in warpAdjData.BaseGridData)
                {
                    pGridData[index].X = gridPoint.X;
                    pGridData[index].Y = gridPoint.Y;
                    index++;
                }
                _gridCalcNative.GridManager_SetGeometryGridData(_gridCalcHandle, this.viewModel.IiaFmpDevice.IFmpOutputList[this.viewModel.FmpOutputIndex].IFmpOutput, pGridData, (uint)index);
            }

        }

        /// <summary>
        /// 最後のGeo設定情報をストアする
        /// </summary>
        public void StoreLastWarpData()
        {
            // Copies the current native grid into BaseGridData in the same way InitWarpData does
            // after loading.
            WarpAdjustData warpAdjData = GetGeoWarpAdjData();
            RmiaPosition2D[] pGridData = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
            _gridCalcNative.GridManager_GetGeometryGridData(_gridCalcHandle, pGridData);
            warpAdjData.BaseGridData.Clear();
            for (int i = 0; i < (guideLineGridVerCount + 1) * (guideLineGridHorCount + 1); i++)
            {
                System.Drawing.PointF gridData = new System.Drawing.PointF();
                gridData.X = (float)pGridData[i].X;
                gridData.Y = (float)pGridData[i].Y;
                warpAdjData.BaseGridData.Add(gridData);
            }
            // The Bezier view flag is saved along with the grid.
            warpAdjData.MidPanelBezierMode = _isBezierMode;
        }

        /// <summary>
        /// 最後のGeoベジエ補正ポイント情報をストアする
        /// </summary>
        public void StoreLastBezierPointInfo()
        {
            WarpAdjustData warpAdjData = GetGeoWarpAdjData();

            // Every store replaces all five lists, so only the latest layout is kept, and the
            // lists always have equal length.
            warpAdjData.BezierTopPoints = new List<Point>();
            warpAdjData.BezierBottomPoints = new List<Point>();
            warpAdjData.BezierLeftPoints = new List<Point>();
            warpAdjData.BezierRightPoints = new List<Point>();
            warpAdjData.BezierPointEnable = new List<bool>();
            foreach (var rect in geoGridRectangles)
            {
                // Handles are stored as offsets from the rectangle's centre, so they can be
                // reapplied after the grid moves. For example, centre (100,80) and top handle
                // (100,60) store (0,-20).
                Point centerPt = GetCenterPoint(rect.Rectangle);
                warpAdjData.BezierTopPoints.Add(new Point(rect.BezierOpePointTop.X - centerPt.X, rect.BezierOpePointTop.Y - centerPt.Y));
                warpAdjData.BezierBottomPoints.Add(new Point(rect.BezierOpePointBottom.X - centerPt.X, rect.BezierOpePointBottom.Y - centerPt.Y));
                warpAdjData.BezierLeftPoints.Add(new Point(rect.BezierOpePointLeft.X - centerPt.X, rect.BezierOpePointLeft.Y - centerPt.Y));
                warpAdjData.BezierRightPoints.Add(new Point(rect.BezierOpePointRight.X - centerPt.X, rect.BezierOpePointRight.Y - centerPt.Y));
                warpAdjData.BezierPointEnable.Add(rect.IsBezierEnable);
            }
        }

        /// <summary>
        /// 最後のGeoベジエ補正ポイント情報を復元する
        /// </summary>
        public void ReLoadBezierPointInfo()
        {
            WarpAdjustData warpAdjData = GetGeoWarpAdjData();
            // If the rectangle count differs from the stored count, for example after a
            // brick-count change, nothing is restored.
            if(warpAdjData.BezierPointEnable.Count != geoGridRectangles.Count)
            {
                return;
            }
            
            for (int i = 0; i < geoGridRectangles.Count; i++)
            {
                Point centerPt = GetCenterPoint(geoGridRectangles[i].Rectangle);
                geoGridRectangles[i].IsBezierEnable = warpAdjData.BezierPointEnable[i];
                // Each offset is added to the current centre of the rectangle at the same index.
                geoGridRectangles[i].BezierOpePointTop = new Point(warpAdjData.BezierTopPoints[i].X + centerPt.X, warpAdjData.BezierTopPoints[i].Y + centerPt.Y);
                geoGridRectangles[i].BezierOpePointBottom = new Point(warpAdjData.BezierBottomPoints[i].X + centerPt.X, warpAdjData.BezierBottomPoints[i].Y + centerPt.Y);
                geoGridRectangles[i].BezierOpePointLeft = new Point(warpAdjData.BezierLeftPoints[i].X + centerPt.X, warpAdjData.BezierLeftPoints[i].Y + centerPt.Y);
                geoGridRectangles[i].BezierOpePointRight = new Point(warpAdjData.BezierRightPoints[i].X + centerPt.X, warpAdjData.BezierRightPoints[i].Y + centerPt.Y);
                // For enabled rectangles, the Rectangle and Ellipse are removed and then only the
                // Ellipse is added back, so it is never added twice.
                if (geoGridRectangles[i].IsBezierEnable)
                {
                    gridCanvas.RemoveChild(geoGridRectangles[i].Rectangle);
                    gridCanvas.RemoveChild(geoGridRectangles[i].Ellipse);
                    gridCanvas.AddChild(geoGridRectangles[i].Ellipse);
                }
            }

            // Drawing runs in a separate pass, after every rectangle's handles and enable flags
            // have been restored.
            for (int i = 0; i < geoGridRectangles.Count; i++)
            {
                DrawMovingGridsBezierByOpePoint(geoGridRectangles[i], 0, 0);
            }

            // The native points are refreshed once, after all rectangles have been redrawn.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
        }

        /// <summary>
        /// ベジエ操作ポイントの表示倍率を設定
        /// </summary>
        /// <param name="scale">ベジエ操作ポイントの表示倍率</param>
        public void SetOpePointScale(double scale)
        {
            // The old and new zoom are both passed so the scroll position can be adjusted for the
            // change.
            var oldZoom = this._zoom;
            this._zoom = scale;
            var newZoom = this._zoom;
            this.AdjustViewScrollPosition(oldZoom, newZoom);

            foreach (var rect in geoGridRectangles)
            {
                rect.SetOpePointScale(scale);
            }

            // Handle size is 10 / scale and stroke is 1 / scale, so scale 2 gives width 5 and
            // stroke 0.5, shrinking in canvas units as zoom grows.
            _bezierPointWhith = 10 / scale;
            _bezierOpePointLeft.Width = _bezierPointWhith;
            _bezierOpePointLeft.Height = _bezierPointWhith;
            _bezierOpePointLeft.StrokeThickness = 1 / scale;

            _bezierOpePointRight.Width = _bezierPointWhith;
            _bezierOpePointRight.Height = _bezierPointWhith;
            _bezierOpePointRight.StrokeThickness = 1 / scale;

            _bezierOpePointTop.Width = _bezierPointWhith;
            _bezierOpePointTop.Height = _bezierPointWhith;
            _bezierOpePointTop.StrokeThickness = 1 / scale;

            _bezierOpePointBottom.Width = _bezierPointWhith;
            _bezierOpePointBottom.Height = _bezierPointWhith;
            _bezierOpePointBottom.StrokeThickness = 1 / scale;

            _bezierOpeLineLeft.StrokeThickness = 1 / scale;
            _bezierOpeLineRight.StrokeThickness = 1 / scale;
            _bezierOpeLineTop.StrokeThickness = 1 / scale;
            _bezierOpeLineBottom.StrokeThickness = 1 / scale;

            // The border thickness follows the same inverse rule.
            this.gridBorder.BorderThickness = new Thickness(2 / scale);

            // The flip centre is half the viewbox size times the view model's scale.
            this.viewModel.FlipCenterX = this.gridViewbox.Width * this.viewModel.Scale / 2;
            this.viewModel.FlipCenterY = this.gridViewbox.Height * this.viewModel.Scale / 2;

            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

            ShowBezierOpePoint();
        }
        /// <summary>
        /// Turns off the Bezier view, refreshes the middle buttons, and records an undo entry that
        /// holds this page and the clicked control.
        /// </summary>
        private void OnEditModeBtnClick(object sender, RoutedEventArgs e)
        {
            this._isBezierMode = false;
            RefreshMiddleButton();
            UndoUtils.Add(new UndoSwitchBezierView()
            {
                OwnerUIParts = this,
                TriggerUIParts = sender
            });
        }
    }
}
