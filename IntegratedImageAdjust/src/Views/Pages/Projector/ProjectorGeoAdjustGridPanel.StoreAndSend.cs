/*
 * Saves and restores the warp grid and Bezier handle state of this projector page, rescales the
 * editing handles for zoom, resets the grid for an aspect ratio, forwards send requests to the
 * view model, runs two polling loops and mirrors the grid vertically. GetGeoWarpAdjData is the
 * shared entry point: it finds, or creates and attaches, the WarpData entry in the master data, so
 * StoreLastWarpData, StoreLastBezierPointInfo and ReLoadBezierPointInfo all read and write that
 * same stored object. The Bezier lists are parallel to geoGridRectangles, where index i in each
 * list belongs to rectangle i, so a store and a later reload must see the same rectangle count.
 * After each change to the on-screen grid, the native grid manager behind _gridCalcNative and
 * _gridCalcHandle is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using log4net;
using IIAController.Controller;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Projector;
using LorviZa.Views.Windows;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorGeoAdjustGridPanel.xaml の説明
    /// </summary>
    public partial class ProjectorGeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// Copies the current intersection points from the native grid manager into the stored
        /// BaseGridData and records the Bezier mode beside them. When BaseGridData is empty the
        /// method stores nothing, so it only overwrites a baseline that already exists.
        /// </summary>
        public void StoreLastWarpData()
        {
            // データ保存時点の保存します。[GAGG]
            WarpAdjustData warpAdjustData = GetGeoWarpAdjData();
            if (warpAdjustData.BaseGridData.Count == 0)
            {
                return;
            }

            // There is one point per intersection, so the count is (rows + 1) × (columns + 1). For
            // example, with 4 vertical and 6 horizontal guide cells the buffer holds 5 × 7 = 35
            // points, and the native call fills it in place.
            RmiaPosition2D[] gridData = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
            _gridCalcNative.GridManager_GetGeometryGridData(_gridCalcHandle, gridData);

            // The list is cleared before refilling so that its length always equals the point
            // count. The coordinates are narrowed to float because the stored type is
            // System.Drawing.PointF.
            warpAdjustData.BaseGridData.Clear();
            for (int i = 0; i < (guideLineGridVerCount + 1) * (guideLineGridHorCount + 1); i++)
            {
                System.Drawing.PointF point = new System.Drawing.PointF();
                point.X = (float)gridData[i].X;
                point.Y = (float)gridData[i].Y;
                warpAdjustData.BaseGridData.Add(point);
            }

            // Stored with the grid so that a later restore can tell which middle-panel mode was
            // active when the snapshot was taken.
            warpAdjustData.MidPanelBezierMode = _isBezierMode;
        }

        /// <summary>
        /// Store Last Bezier Point Info
        /// </summary>
        public void StoreLastBezierPointInfo()
        {
            // データ保存時点の保存します。[GAGG]
            WarpAdjustData warpAdjustData = GetGeoWarpAdjData();
            if (warpAdjustData.BaseGridData.Count == 0)
            {
                return;
            }

            // New lists replace any earlier ones, so repeated stores never pile up entries. All
            // five lists are filled in the same loop, which keeps them the same length as
            // geoGridRectangles and in the same order.
            warpAdjustData.BezierTopPoints = new List<Point>();
            warpAdjustData.BezierBottomPoints = new List<Point>();
            warpAdjustData.BezierLeftPoints = new List<Point>();
            warpAdjustData.BezierRightPoints = new List<Point>();
            warpAdjustData.BezierPointEnable = new List<bool>();

            foreach (var geoGridRectangle in geoGridRectangles)
            {
                warpAdjustData.BezierTopPoints.Add(geoGridRectangle.BezierOpePointTop);
                warpAdjustData.BezierBottomPoints.Add(geoGridRectangle.BezierOpePointBottom);
                warpAdjustData.BezierLeftPoints.Add(geoGridRectangle.BezierOpePointLeft);
                warpAdjustData.BezierRightPoints.Add(geoGridRectangle.BezierOpePointRight);
                warpAdjustData.BezierPointEnable.Add(geoGridRectangle.IsBezierEnable);
            }
        }

        /// <summary>
        /// ReLoad Bezier Point Inforation
        /// </summary>
        public void ReLoadBezierPointInfo()
        {
            WarpAdjustData warpAdjustData = GetGeoWarpAdjData();
            // Only the enable list is checked against the rectangle count. The other four lists
            // are written together with it by StoreLastBezierPointInfo, so they are expected to
            // match. A mismatch, for example after the grid size has changed, leaves the current
            // handles untouched.
            if (warpAdjustData.BezierPointEnable.Count != geoGridRectangles.Count)
            {
                return;
            }

            for (int i = 0; i < geoGridRectangles.Count; i++)
            {
                geoGridRectangles[i].IsBezierEnable = warpAdjustData.BezierPointEnable[i];

                geoGridRectangles[i].BezierOpePointTop = warpAdjustData.BezierTopPoints[i];
                geoGridRectangles[i].BezierOpePointBottom = warpAdjustData.BezierBottomPoints[i];
                geoGridRectangles[i].BezierOpePointLeft = warpAdjustData.BezierLeftPoints[i];
                geoGridRectangles[i].BezierOpePointRight = warpAdjustData.BezierRightPoints[i];

                // An enabled point is shown as an ellipse instead of a rectangle. A disabled point
                // keeps whichever marker it currently has on the canvas.
                if (geoGridRectangles[i].IsBezierEnable)
                {
                    gridCanvas.RemoveChild(geoGridRectangles[i].Rectangle);
                    gridCanvas.AddChild(geoGridRectangles[i].Ellipse);
                }
            }

            // This runs as a separate pass so that every rectangle already holds its restored
            // handles before any curve is drawn. Each rectangle is then redrawn with zero offsets.
            for (int i = 0; i < geoGridRectangles.Count; i++)
            {
                DrawMovingGridsBezierByOpePoint(geoGridRectangles[i], 0, 0);
            }

            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
        }

        /// <summary>
        /// Set point scale.
        /// </summary>
        /// <param name="scale"></param>
        public void SetOpePointScale(double scale)
        {
            // The old and new zoom values are both captured so that the scroll offset can be
            // corrected and the on-screen view does not jump.
            double oldScale = _zoom;
            _zoom = scale;
            double newScale = _zoom;

            // UI表示が動かないように、ScrollViewerのOffsetを調整処理を追加する.
            AdjustViewScrollPosition(oldScale, newScale);

            foreach (RectIntersection geoGridRectangle in geoGridRectangles)
            {
                geoGridRectangle.SetOpePointScale(scale);
            }

            // Handle sizes and strokes are divided by the zoom so they keep the same apparent size
            // on screen. At zoom 2 a handle is 10 / 2 = 5 units wide, and at zoom 0.5 it is 20
            // units wide.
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

            gridBorder.BorderThickness = new Thickness(2 / scale);

            // The flip pivot is half the viewbox size multiplied by viewModel.Scale, not by _zoom.
            // For example, a 1000-wide viewbox at Scale 1.5 gives FlipCenterX = 750.
            viewModel.FlipCenterX = (gridViewbox.Width * viewModel.Scale / 2);
            viewModel.FlipCenterY = (gridViewbox.Height * viewModel.Scale / 2);

            // The native point positions are refreshed after the handles have been resized.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
        }

        /// <summary>
        /// Edit Mode Toggle Button Click Handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEditModeBtnClick(object sender, RoutedEventArgs e)
        {
            // The mode switch is pushed to the undo stack after the buttons are refreshed, so it
            // can be undone like any edit. OnSmoothModeBtnClick below does the same with the flag
            // set to true.
            _isBezierMode = false;
            RefreshMiddleButton();
            UndoUtils.Add(new UndoSwitchBezierView { OwnerUIParts = this, TriggerUIParts = sender });
        }

        /// <summary>
        /// Smooth Mode Toggle Button Click Handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSmoothModeBtnClick(object sender, RoutedEventArgs e)
        {
            _isBezierMode = true;
            RefreshMiddleButton();
            UndoUtils.Add(new UndoSwitchBezierView { OwnerUIParts = this, TriggerUIParts = sender });
        }

        /// <summary>
        /// Returns the stored WarpData entry for this page's object, creating it on first use. When
        /// the payload is null or is neither an FmpOutput nor a ProjectorObject, the returned
        /// WarpAdjustData is a new object attached to nothing, so changes made to it are not kept.
        /// </summary>
        private WarpAdjustData GetGeoWarpAdjData()
        {
            // 該当Model のgeo warp dataを取得する.
            WarpAdjustData warpAdjData = new WarpAdjustData();
            var payload = MasterDataManager.Default.GetObject(_projectId);
            if (payload != null)
            {
                // FMPの場合
                if (payload is FmpOutput)
                {
                    FmpOutput fmpOutput = (FmpOutput)payload;

                    // An FMP output with no adjust info gets one, so that element 0 can be read
                    // below.
                    if (fmpOutput.FmpAdjustInfoList.Count == 0)
                    {
                        FmpAdjustInformation fmpAdjustInformation = new FmpAdjustInformation();
                        fmpOutput.FmpAdjustInfoList.Add(fmpAdjustInformation);
                    }

                    // FMP outputs always use the first adjust info and history slot 0. A null slot
                    // is filled with an empty history before it is searched.
                    if (fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                    {
                        fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                    }

                    bool dataIsExisted = false;
                    // The first entry of type WarpData wins, and the returned object is that
                    // stored instance itself, so callers mutate the master data directly.
                    foreach (AdjustData fmpAdjustData in fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        if (fmpAdjustData.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            warpAdjData = (WarpAdjustData)fmpAdjustData;
                            dataIsExisted = true;
                            break;
                        }
                    }

                    // When no entry is found, the new object is appended to the history. A later
                    // call then finds this same instance instead of creating another one.
                    if (!dataIsExisted)
                    {
                        warpAdjData.AdjustDataType = AdjustDataTypes.WarpData;
                        fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(warpAdjData);
                    }
                }
                else if (payload is ProjectorObject) // プロジェクタの場合
                {
                    ProjectorObject pjObj = (ProjectorObject)payload;
                    // Projectors store into the history slot selected by GeoSaveInIndex instead of
                    // slot 0. That slot is likewise created when it is null.
                    if (pjObj.AdjustInfo.WarpHistoryList[pjObj.AdjustInfo.GeoSaveInIndex] == null)
                    {
                        pjObj.AdjustInfo.WarpHistoryList[pjObj.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                    }

                    bool dataIsExisted = false;
                    foreach (AdjustData pjAdjustData in pjObj.AdjustInfo.WarpHistoryList[pjObj.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                    {
                        if (pjAdjustData.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            warpAdjData = (WarpAdjustData)pjAdjustData;
                            dataIsExisted = true;
                            break;
                        }
                    }

                    if (!dataIsExisted)
                    {
                        warpAdjData.AdjustDataType = AdjustDataTypes.WarpData;
                        pjObj.AdjustInfo.WarpHistoryList[pjObj.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(warpAdjData);
                    }
                }
            }

            return warpAdjData;
        }

        /// <summary>
        /// Reset By Aspect Ratio.
        /// </summary>
        public void ResetByAspectRatio(int aspectType)
        {
            // These defaults are the screen's own ratio, so any aspectType outside 1 to 5 fills
            // the whole screen and gives zero offsets.
            double aspectRatioWidth = pjScreenWidth;
            double aspectRatioHeight = pjScreenHeight;

            _optionAspectType = aspectType;
            switch (aspectType)
            {
                case 1:
                    aspectRatioWidth = 21;
                    aspectRatioHeight = 9;
                    break;
                case 2:
                    aspectRatioWidth = 17;
                    aspectRatioHeight = 9;
                    break;
                case 3:
                    aspectRatioWidth = 16;
                    aspectRatioHeight = 9;
                    break;
                case 4:
                    aspectRatioWidth = 16;
                    aspectRatioHeight = 10;
                    break;
                case 5:
                    aspectRatioWidth = 4;
                    aspectRatioHeight = 3;
                    break;
            }

            // The aspect area is fitted inside the screen: full width first, then full height if
            // that is too tall. On 1920×1200 at 16:9 the height is 1920 / 16 × 9 = 1080, which
            // fits. At 4:3 the height would be 1440 > 1200, so the area becomes 1600×1200.
            pjScreenWidthAspect = pjScreenWidth;
            pjScreenHeightAspect = pjScreenWidth / aspectRatioWidth * aspectRatioHeight;

            if (pjScreenHeightAspect > pjScreenHeight)
            {
                pjScreenHeightAspect = pjScreenHeight;
                pjScreenWidthAspect = pjScreenHeight / aspectRatioHeight * aspectRatioWidth;
            }

            // The selection and Bezier handles are cleared before the guide lines are redrawn for
            // the new area.
            selectedRectangles.Clear();
            selectedPoints.Clear();
            DeleteBezierOpePoint();

            DeleteOpeGridLine();
            DrawOpeGridLine();
            // The zoom is reapplied so that the newly drawn lines and handles get their
            // scale-dependent sizes.
            SetOpePointScale(_zoom);


            RmiaUnitSize screenSize = new RmiaUnitSize { HorSize = (int)pjScreenWidth, VerSize = (int)pjScreenHeight };
            RmiaUnitSize innerSize = new RmiaUnitSize { HorSize = guideLineGridHorCount, VerSize = guideLineGridVerCount };
            RmiaUnitSize dispSize = new RmiaUnitSize { HorSize = dispGridHorCount, VerSize = dispGridVerCount };
            RmiaUnitSize dispSizeOpe = new RmiaUnitSize { HorSize = dispOpeHorGridCount, VerSize = dispOpeVerGridCount };
            // The warp size stays at zero when no projector controller or device is available.
            RmiaUnitSize warpSize = new RmiaUnitSize();
            var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectId) as ProjectorController;
            if (controller != null && controller.iiaPjDevice != null)
            {
                warpSize.HorSize = controller.iiaPjDevice.RmiaPjSetting.WarpInnerSize.HorSize;
                warpSize.VerSize = controller.iiaPjDevice.RmiaPjSetting.WarpInnerSize.VerSize;
            }

            // The last two arguments centre the aspect area on the screen. For 1920×1200 at 16:9
            // they are (1920 − 1920) / 2 = 0 and (1200 − 1080) / 2 = 60.
            _gridCalcNative.GridManager_SetParamWithOffset(_gridCalcHandle, ref screenSize, ref warpSize, ref innerSize, ref dispSize, ref dispSizeOpe, overViewSize, overViewSize, (pjScreenWidth - pjScreenWidthAspect) / 2, (pjScreenHeight - pjScreenHeightAspect) / 2);
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

            // The reset grid is sent with storage type 0 and a panel refresh, and the coordinates
            // are then redisplayed.
            viewModel.SendGeoWarpData(0, true);
            ShowCoordinate();
        }

        /// <summary>
        /// FmpOutputDataからFmpControllerを取得する.
        /// </summary>
        /// <param name="outputObjectId"></param>
        /// <returns></returns>
        public FmpController GetFmpControllerByOutput(string outputObjectId)
        {
            // If the output or its parent FMP object is not found, a newly constructed
            // FmpController is returned instead of the registered one.
            FmpController controller = new FmpController();
            var fmpOutput = MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;
            if (fmpOutput != null)
            {
                var fmp = MasterDataManager.Default.GetObject(fmpOutput.ParentId) as FmpObject;
                if (fmp != null)
                {
                    controller = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmp.ObjId);
                }
            }
            return controller;
        }

        /// <summary>
        ///　FmpOutputIdから、Indexを取得する.
        /// </summary>
        /// <param name="outputObjectId"></param>
        /// <returns></returns>
        public int GetFmpOutputIndex(string outputObjectId)
        {
            // Returns −1 when the output or its parent is missing, or when the id is not among the
            // first OutputNum entries of FmpOutputs. Otherwise it returns the position of the
            // first match.
            int outputIndex = -1;

            var payload = MasterDataManager.Default.GetObject(outputObjectId);
            var fmpOutput = payload as FmpOutput;
            if (fmpOutput != null)
            {
                var fmp = MasterDataManager.Default.GetObject(fmpOutput.ParentId) as FmpObject;
                if (fmp != null)
                {
                    for (int i = 0; i < fmp.OutputNum; i++)
                    {
                        if (fmp.FmpOutputs[i] == outputObjectId)
                        {
                            outputIndex = i;
                            break;
                        }
                    }
                }
            }
            return outputIndex;
        }

        /// <summary>
        /// Control geo Warp Data by local.
        /// </summary>
        /// <param name="storageType">0:Latest. 1:History Post Only.</param>
        /// <param name="refreshPanel">Refresh Panel.</param>
        public void SendGeoWarpData(int storageType = 0, bool refreshPanel = true)
        {
            // Does nothing when no view model is attached.
            if (viewModel != null)
            {
                viewModel.SendGeoWarpData(storageType, refreshPanel);
            }
        }

        /// <summary>
        /// The synchronous counterpart of SendGeoWarpData, which likewise does nothing without a
        /// view model.
        /// </summary>
        public void SendGeoWarpDataSync()
        {
            if (viewModel != null)
            {
                viewModel.SendGeoWarpDataSync();
            }
        }

        /// <summary>
        /// Shift plus the mouse wheel scrolls horizontally. Delta is an int, so the division
        /// truncates: one 120-step notch moves 24 units. Rolling forward (positive Delta) moves the
        /// view left.
        /// </summary>
        private void Sketchpad_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                double wheelChange = e.Delta / 5;
                double newHorizontalValue = mainsv.HorizontalOffset - wheelChange;
                mainsv.ScrollToHorizontalOffset(newHorizontalValue);
                // The vertical offset is re-set to its current value so that only the horizontal
                // position changes.
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
            }
        }

        /// <summary>
        /// Polls every 100 ms until the page is unloaded or the application exits. The flag is
        /// cleared before the update, so several requests made within one interval collapse into a
        /// single update.
        /// </summary>
        private void ProcessShowCursor()
        {
            while (_isPageLoaded && !Utilities.Utilities.IsExit)
            {
                if (_isUpdateCursor)
                {
                    _isUpdateCursor = false;
                    // Adding a tiny amount makes CursorSelect a different value from before, so
                    // the assignment is seen as a change.
                    viewModel.CursorSelect = viewModel.CursorSelect + 0.0000001;
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Sends to Unity when requested, until the page is unloaded or the application exits. The
        /// flag is cleared before the 500 ms wait, so a request raised during the wait causes one
        /// more send on the next pass instead of being lost.
        /// </summary>
        private void UploadDataProcess()
        {
            while (_isPageLoaded && !Utilities.Utilities.IsExit)
            {
                if (_isSendToUnity)
                {
                    _isSendToUnity = false;
                    Thread.Sleep(500);
                    viewModel.SendToUnity();
                }
            }
        }

        /// <summary>
        /// Two segments intersect when each one's endpoints lie on opposite sides of, or on, the
        /// other's line. The &lt;= 0 tests therefore also count touching and collinear endpoints.
        /// Point is a struct, so the adjustments below change only local copies.
        /// </summary>
        private bool IsLineSegmentIntersects(Point point1, Point point2, Point point3, Point point4)
        {

            // A zero-length second segment is widened into one diagonal of a 10×10 box. For the
            // point (100,100) it becomes (95,95)–(105,105).
            if (point3 == point4)
            {
                point3.X -= 5;
                point3.Y -= 5;

                point4.X += 5;
                point4.Y += 5;
            }

            double a = CrossProduct(point1, point2, point3);

            double b = CrossProduct(point1, point2, point4);

            double c = CrossProduct(point3, point4, point1);

            double d = CrossProduct(point3, point4, point2);

            if (a * b <= 0 && c * d <= 0)
            {
                return true;
            }
            // The retry shifts the endpoints horizontally. In the zero-length case this gives the
            // other diagonal of the box, (105,95)–(95,105), so a hit on either diagonal counts.
            // For a normal segment, its endpoints are moved 10 units inward or outward.
            point3.X += 10;
            point4.X -= 10;

            a = CrossProduct(point1, point2, point3);

            b = CrossProduct(point1, point2, point4);

            c = CrossProduct(point3, point4, point1);

            d = CrossProduct(point3, point4, point2);

            if (a * b <= 0 && c * d <= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This is the z component of (p2 − p1) × (p3 − p1). Its sign tells which side of the line
        /// p1→p2 the point p3 lies on, and zero means collinear. For example, p1(0,0), p2(10,0),
        /// p3(0,5) gives 10 × 5 − 0 × 0 = 50.
        /// </summary>
        private double CrossProduct(Point p1, Point p2, Point p3)
        {
            return ((p2.X - p1.X) * (p3.Y - p1.Y) - (p3.X - p1.X) * (p2.Y - p1.Y));
        }


        /// <summary>
        /// Mirror vertical procedure.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mirrorVertical_MouseDown(object sender, RoutedEventArgs e)
        {
            // Collects grid indices and matching offsets for MirrorVer. In mode 0 only the
            // selected points are listed, and no offsets are added.
            List<RmiaPosition2D> gridPos = new List<RmiaPosition2D>();
            List<RmiaPosition2D> offSet = new List<RmiaPosition2D>();
            if (_geoAdjMode == 0)
            {
                for (int i = 0; i < selectedRectangles.Count; i++)
                {
                    RmiaPosition2D pos = new RmiaPosition2D { X = selectedRectangles[i].HorIdx, Y = selectedRectangles[i].VerIdx };
                    gridPos.Add(pos);
                }
            }
            else
            {
                // Only the top half of the rows is visited, and each one is paired with its mirror
                // row. The break below stops the inner loop once the top index would pass
                // the bottom one, so no pair is swapped twice.
                for (int ver = 0; ver <= (dispOpeVerGridCount + 1) / 2; ver++) // 処理の半分にする（垂直反転するので、中間で終わる）当然の範囲で、6面グリッドの番号、
                {
                    for (int hor = 0; hor <= dispOpeHorGridCount; hor++)
                    {
                        // Indices are row-major, with dispOpeHorGridCount + 1 points per row. With
                        // 4 cells each way, row 1 and column 2 give top index 1 × 5 + 2 = 7 and
                        // mirror index (4 − 1) × 5 + 2 = 17. Row 2 maps to itself (12).
                        int leftTopIndex = ver * (dispOpeHorGridCount + 1) + hor;
                        int leftBottomIndex = (dispOpeVerGridCount - ver) * (dispOpeHorGridCount + 1) + hor;
                        if (leftTopIndex > leftBottomIndex)
                        {
                            break;
                        }
                        else if (leftTopIndex == leftBottomIndex) // 垂直反転前にもう真ん中に乗ってるパターン
                        {
                            RectIntersection girdGrid = geoGridRectangles[leftTopIndex];
                            if (selectedRectangles.Contains(girdGrid)) // みどりの場合
                            {
                                RmiaPosition2D pos = new RmiaPosition2D { X = girdGrid.HorIdx, Y = girdGrid.VerIdx };
                                gridPos.Add(pos);

                                pos = new RmiaPosition2D { X = 0, Y = 2 * girdGrid.GetOffSetPosition().Y };
                                offSet.Add(pos);
                            }
                            else
                            {
                                RectIntersection temp = new RectIntersection();
                                temp.BezierOpePointBottom = girdGrid.BezierOpePointBottom;
                                temp.BezierOpePointTop = girdGrid.BezierOpePointTop;
                                temp.BezierOpePointRight = girdGrid.BezierOpePointRight;
                                temp.BezierOpePointLeft = girdGrid.BezierOpePointLeft;

                                // The reflection is y' = pjScreenHeight + 2·overViewSize − y, and
                                // the top and bottom handles swap roles. With a height of 1080 and
                                // an overview of 100, y = 300 becomes 980.
                                girdGrid.BezierOpePointBottom = new Point(temp.BezierOpePointTop.X, pjScreenHeight + 2 * overViewSize - temp.BezierOpePointTop.Y);
                                girdGrid.BezierOpePointTop = new Point(temp.BezierOpePointBottom.X, pjScreenHeight + 2 * overViewSize - temp.BezierOpePointBottom.Y);
                                girdGrid.BezierOpePointRight = new Point(temp.BezierOpePointRight.X, pjScreenHeight + 2 * overViewSize - temp.BezierOpePointRight.Y);
                                girdGrid.BezierOpePointLeft = new Point(temp.BezierOpePointLeft.X, pjScreenHeight + 2 * overViewSize - temp.BezierOpePointLeft.Y);
                            }
                        }
                        else
                        {
                            RectIntersection girdGridTop = geoGridRectangles[leftTopIndex];
                            RectIntersection girdGridBottom = geoGridRectangles[leftBottomIndex];
                            // The top point's state is snapshotted first, because the top is
                            // overwritten from the bottom before the bottom is rebuilt from the
                            // top's old values.
                            RectIntersection temp = new RectIntersection();
                            temp.Selected = girdGridTop.Selected;
                            temp.IsBezierEnable = girdGridTop.IsBezierEnable;
                            temp.BezierOpePointBottom = girdGridTop.BezierOpePointBottom;
                            temp.BezierOpePointTop = girdGridTop.BezierOpePointTop;
                            temp.BezierOpePointRight = girdGridTop.BezierOpePointRight;
                            temp.BezierOpePointLeft = girdGridTop.BezierOpePointLeft;

                            // 先にtopのを更新して、変え終わってtopのをもとにbottomを修正する必要があるから、処理順は必ず
                            if (!selectedRectangles.Contains(girdGridTop))
                            {
                                // The canvas marker is switched to match the enable state that the
                                // top point is about to take from the bottom.
                                if (!girdGridTop.IsBezierEnable && girdGridBottom.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(girdGridTop.Rectangle);
                                    gridCanvas.AddChild(girdGridTop.Ellipse);
                                }
                                else if (girdGridTop.IsBezierEnable && !girdGridBottom.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(girdGridTop.Ellipse);
                                    gridCanvas.AddChild(girdGridTop.Rectangle);
                                }
                                girdGridTop.IsBezierEnable = girdGridBottom.IsBezierEnable;
                                girdGridTop.BezierOpePointBottom = new Point(girdGridBottom.BezierOpePointTop.X, pjScreenHeight + 2 * overViewSize - girdGridBottom.BezierOpePointTop.Y);
                                girdGridTop.BezierOpePointTop = new Point(girdGridBottom.BezierOpePointBottom.X, pjScreenHeight + 2 * overViewSize - girdGridBottom.BezierOpePointBottom.Y);
                                girdGridTop.BezierOpePointRight = new Point(girdGridBottom.BezierOpePointRight.X, pjScreenHeight + 2 * overViewSize - girdGridBottom.BezierOpePointRight.Y);
                                girdGridTop.BezierOpePointLeft = new Point(girdGridBottom.BezierOpePointLeft.X, pjScreenHeight + 2 * overViewSize - girdGridBottom.BezierOpePointLeft.Y);
                            }
                            else // ミドリ
                            {
                                RmiaPosition2D pos = new RmiaPosition2D { X = girdGridTop.HorIdx, Y = girdGridTop.VerIdx };
                                gridPos.Add(pos);

                                // The offset is the selected top centre minus the reflected bottom
                                // centre. For example, a top centre at (200,300) and a bottom
                                // centre at (210,980), with 1280 total height, give (−10, 0).
                                pos = new RmiaPosition2D
                                {
                                    X = GetCenterPoint(girdGridTop.Rectangle).X - GetCenterPoint(girdGridBottom.Rectangle).X,
                                    Y = GetCenterPoint(girdGridTop.Rectangle).Y - (pjScreenHeight + 2 * overViewSize - GetCenterPoint(girdGridBottom.Rectangle).Y)
                                };
                                offSet.Add(pos);
                            }

                            // The same swap is applied to the bottom point, using the snapshot in
                            // temp because the top point has already changed.
                            if (!selectedRectangles.Contains(girdGridBottom))
                            {
                                if (!girdGridBottom.IsBezierEnable && temp.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(girdGridBottom.Rectangle);
                                    gridCanvas.AddChild(girdGridBottom.Ellipse);
                                }
                                else if (girdGridBottom.IsBezierEnable && !temp.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(girdGridBottom.Ellipse);
                                    gridCanvas.AddChild(girdGridBottom.Rectangle);
                                }
                                girdGridBottom.IsBezierEnable = temp.IsBezierEnable;
                                girdGridBottom.BezierOpePointBottom = new Point(temp.BezierOpePointTop.X, pjScreenHeight + 2 * overViewSize - temp.BezierOpePointTop.Y);
                                girdGridBottom.BezierOpePointTop = new Point(temp.BezierOpePointBottom.X, pjScreenHeight + 2 * overViewSize - temp.BezierOpePointBottom.Y);
                                girdGridBottom.BezierOpePointRight = new Point(temp.BezierOpePointRight.X, pjScreenHeight + 2 * overViewSize - temp.BezierOpePointRight.Y);
                                girdGridBottom.BezierOpePointLeft = new Point(temp.BezierOpePointLeft.X, pjScreenHeight + 2 * overViewSize - temp.BezierOpePointLeft.Y);
                            }
                            else
                            {
                                RmiaPosition2D pos = new RmiaPosition2D { X = girdGridBottom.HorIdx, Y = girdGridBottom.VerIdx };
                                gridPos.Add(pos);

                                pos = new RmiaPosition2D
                                {
                                    X = GetCenterPoint(girdGridBottom.Rectangle).X - GetCenterPoint(girdGridTop.Rectangle).X,
                                    Y = GetCenterPoint(girdGridBottom.Rectangle).Y - (pjScreenHeight + 2 * overViewSize - GetCenterPoint(girdGridTop.Rectangle).Y)
                                };
                                offSet.Add(pos);
                            }
                        }
                    }
                }
            }
            // Unselected pairs have already been swapped in place above. Only the selected points
            // and their offsets are handed to MirrorVer.
            MirrorVer(gridPos, offSet);
        }
    }
}
