/*
 * Runs the grid panel for geometric warp adjustment of a projector or FMP output.
 * ResetByAspectRatio fits the chosen aspect area into the screen, redraws the operation grid and
 * passes the new sizes to the native grid calculator through _gridCalcNative and _gridCalcHandle.
 * Edits are recorded into undo histories as snapshots of geoGridRectangles, selectedRectangles and
 * _bezierOpePointIdx, copied by CloneRect; OnUndoCallback replays them by history type and by
 * _geoAdjMode. Two polling loops react to the _isUpdateCursor and _isSendToUnity flags, which
 * other code sets, and call the view model by reflection. For undo, CollectUndoPointsInfo should
 * be called with isOld true before an edit and with false after it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using static Newtonsoft.Json.Linq.JToken;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimGeoAdjustGridPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimGeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// Fits the largest area of the chosen aspect inside pjScreenWidth by pjScreenHeight,
        /// centres it with padding, redraws the grid and resends the sizes to the native grid
        /// calculator. aspectType 1 is 16:9, 2 is 16:10 and 3 is 4:3.
        /// </summary>
        public void ResetByAspectRatio(int aspectType)
        {
            // Any other aspectType keeps the screen's own ratio, so the aspect area is the whole
            // screen and each padding is just overViewSize.
            var horMag = pjScreenWidth;
            var verMag = pjScreenHeight;
            switch (aspectType)
            {
                case 1:
                    horMag = 16;
                    verMag = 9;
                    break;
                case 2:
                    horMag = 16;
                    verMag = 10;
                    break;
                case 3:
                    horMag = 4;
                    verMag = 3;
                    break;
            }

            // The full width is tried first and the height is derived from it; for example, a
            // 1920x1200 screen at 16:9 gives 1920/16*9 = 1080, which fits, leaving 60 extra at the
            // top and at the bottom.
            pjScreenWidthAspect = pjScreenWidth;
            pjScreenHeightAspect = pjScreenWidthAspect / horMag * verMag;
            // If the derived height is too tall, the height is fitted instead; for example, 4:3 on
            // 1920x1080 first gives 1440, so the height becomes 1080 and the width 1080/3*4 =
            // 1440, with 240 extra on each side.
            if (pjScreenHeightAspect > pjScreenHeight)
            {
                pjScreenHeightAspect = pjScreenHeight;
                pjScreenWidthAspect = pjScreenHeightAspect / verMag * horMag;
            }

            // The leftover space is split equally between the two sides, on top of the fixed
            // overViewSize margin.
            paddingLeft = overViewSize + (pjScreenWidth - pjScreenWidthAspect) / 2;
            paddingTop = overViewSize + (pjScreenHeight - pjScreenHeightAspect) / 2;
            paddingRight = overViewSize + (pjScreenWidth - pjScreenWidthAspect) / 2;
            paddingBottom = overViewSize + (pjScreenHeight - pjScreenHeightAspect) / 2;

            // The grid lines are redrawn for the new padding before the point scale is reapplied
            // at the current _zoom.
            DeleteOpeGridLine();
            DrawOpeGridLine();
            SetOpePointScale(_zoom);

            // The aspect area, truncated to int, fills both size arguments, along with the guide,
            // display-region and real grid counts and overViewSize as offsets. When
            // _gridCalcNative is null, both native calls are skipped and only the UI is redrawn.
            RmiaUnitSize pjSize = new RmiaUnitSize();
            pjSize.HorSize = (int)pjScreenWidthAspect;
            pjSize.VerSize = (int)pjScreenHeightAspect;
            RmiaUnitSize guideGridCnt = new RmiaUnitSize();
            guideGridCnt.HorSize = guideLineGridHorCount;
            guideGridCnt.VerSize = guideLineGridVerCount;
            RmiaUnitSize realGridCnt = new RmiaUnitSize();
            realGridCnt.HorSize = dispGridHorCount;
            realGridCnt.VerSize = dispGridVerCount;
            RmiaUnitSize displayRegionGridCnt = new RmiaUnitSize();
            displayRegionGridCnt.HorSize = dispOpeHorGridCount;
            displayRegionGridCnt.VerSize = dispOpeVerGridCount;
            _gridCalcNative?.GridManager_SetParam(_gridCalcHandle, ref pjSize, ref pjSize, ref guideGridCnt, ref displayRegionGridCnt, ref realGridCnt, (int)overViewSize, (int)overViewSize, false);
            _gridCalcNative?.GridManager_RefreshAllPoint(_gridCalcHandle);
        }

        /// <summary>
        /// Resolves the output id to its FmpOutput, then to the parent FmpObject, then asks
        /// ProjectManager for that object's FmpController. If either lookup fails, it returns a
        /// newly constructed FmpController. If the registered controller is not an FmpController,
        /// the as cast yields null.
        /// </summary>
        public FmpController GetFmpControllerByOutput(string outputObjectId)
        {
            FmpController fmpController = new FmpController();
            FmpOutput output = MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;
            if (output != null)
            {
                FmpObject parentFmpObj = MasterDataManager.Default.GetObject(output.ParentId) as FmpObject;
                if (parentFmpObj != null)
                {
                    fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, parentFmpObj.ObjId) as FmpController;
                }
            }

            return fmpController;
        }

        /// <summary>
        /// Returns the position of the output id in its parent's FmpOutputs, scanning only the
        /// first OutputNum entries. For example, [a, b, c] with id b gives 1. Returns -1 when the
        /// id is not found or when either lookup fails.
        /// </summary>
        public int GetFmpOutputIndex(string outputObjectId)
        {
            int fmpOutIdx = -1;
            FmpOutput output = MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;
            if (output != null)
            {
                FmpObject parentFmpObj = MasterDataManager.Default.GetObject(output.ParentId) as FmpObject;
                if (parentFmpObj != null)
                {
                    for(int i=0; i < parentFmpObj.OutputNum; i++)
                    {
                        if(parentFmpObj.FmpOutputs[i] == outputObjectId)
                        {
                            fmpOutIdx = i;
                            break;
                        }
                    }
                }
            }
            return fmpOutIdx;
        }
        /// <summary>
        ///滑动鼠标滚轮执行左右滑动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Sketchpad_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Shift plus the wheel scrolls sideways. e.Delta is an int, so one 120 notch becomes
            // 24 pixels, and a positive delta moves the view left. The vertical offset is
            // reapplied at its current value so that only the horizontal position changes.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                double mouseWheelDirection = e.Delta / 5;
                mouseWheelDirection = mainsv.HorizontalOffset - mouseWheelDirection;
                mainsv.ScrollToHorizontalOffset(mouseWheelDirection);
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
            }
        }

        /// <summary>
        /// 更新鼠标显示处理
        /// </summary>
        private void ProcessShowCursor()
        {
            // Loops until the page is unloaded or the app exits, checking every 100 ms. The flag
            // is cleared before the write, so a request that arrives during the write is handled
            // on the next pass.
            while (_isPageLoaded && !Utilities.Utilities.IsExit)
            {
                if (_isUpdateCursor)
                {
                    _isUpdateCursor = false;
                    // CursorSelect is read and written by reflection and nudged by 1e-7 so that
                    // its value changes; the cast needs the field to hold a double.
                    dynamic? value = Utilities.Utilities.GetFieldValueByName(viewModel, "CursorSelect");
                    Utilities.Utilities.SetFieldValueByName(viewModel, "CursorSelect", (double)value + 0.0000001);
                }
                Thread.Sleep(100);
            }
        }

        private void UploadDataProcess()
        {
            // Runs until the page is unloaded or the app exits.
            while (_isPageLoaded && !Utilities.Utilities.IsExit)
            {
                if (_isSendToUnity)
                {
                    // The flag is cleared first and SendToUnity runs after a 500 ms wait; a
                    // request set during that wait triggers another pass.
                    _isSendToUnity = false;
                    Thread.Sleep(500);
                    Utilities.Utilities.InvokeMethod(viewModel, "SendToUnity", null);
                }
            }
        }

        /// <summary>
        /// 线段是否相交判断
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="point3"></param>
        /// <param name="point4"></param>
        /// <returns></returns>
        private bool IsLineSegmentIntersects(Point point1, Point point2, Point point3, Point point4)
        {
            // 相同点 处理扩大十个点的像素范围

            if (point3 == point4)
            {
                // When the second segment is a single point, it is widened into the diagonal
                // (x-5,y-5) to (x+5,y+5) so that it can be hit. Point is a struct, so these
                // changes stay local.
                point3.X -= 5;
                point3.Y -= 5;
                point4.X += 5;
                point4.Y += 5;
            }

            // Straddle test: cross1*cross2 <= 0 when point3 and point4 lie on opposite sides of
            // the line through point1 and point2, or on that line, and cross3*cross4 does the same
            // for the other segment. Touching counts as an intersection.
            double cross1 = CrossProduct(point1, point2, point3);
            double cross2 = CrossProduct(point1, point2, point4);
            double cross3 = CrossProduct(point3, point4, point1);
            double cross4 = CrossProduct(point3, point4, point2);

            if (cross1 * cross2 <= 0 && cross3 * cross4 <= 0)
            {
                return true;
            }

            // The test is repeated with point3 moved 10 right and point4 moved 10 left. For a
            // widened point, (x-5,y-5) to (x+5,y+5) becomes (x+5,y-5) to (x-5,y+5), the opposite
            // diagonal, so the point is tested as a 10x10 cross. Other segments are shifted the
            // same way.
            point3.X += 10;
            point4.X -= 10;
            
            cross1 = CrossProduct(point1, point2, point3);
            cross2 = CrossProduct(point1, point2, point4);
            cross3 = CrossProduct(point3, point4, point1);
            cross4 = CrossProduct(point3, point4, point2);

            if (cross1 * cross2 <= 0 && cross3 * cross4 <= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Z component of (p2-p1) x (p3-p1); only its sign is used by the caller. For example, p1
        /// (0,0), p2 (10,0), p3 (0,5) gives 10*5 - 0*0 = 50.
        /// </summary>
        private double CrossProduct(Point p1, Point p2, Point p3)
        {
            return (p2.X - p1.X) * (p3.Y - p1.Y) - (p3.X - p1.X) * (p2.Y - p1.Y);
        }

        private void CreateViewModel()
        {
            //描画対象のデバイスの種類に応じてViewModelを生成する
            RightFloatingWindowViewModel rightVM =IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            // Picks the view model from the type of the device shown in the right floating window:
            // a 3D ProjectorObject gets ProjectorGeoAdjustGridPanelViewModel, and an FmpOutput, 3D
            // or not, gets GeoAdjustGridPanelViewModel. Every other case, including a missing
            // window view model, an empty id or a non-3D projector, leaves viewModel unchanged.
            string showDeviceId = string.Empty;
            if (rightVM != null)
            {
                showDeviceId = rightVM.ShowDeviceId;

                if (!string.IsNullOrEmpty(showDeviceId))
                {
                    BaseObject? dataObj = MasterDataManager.Default.GetObject(showDeviceId);
                    if (dataObj != null)
                    {
                        if (dataObj.Is3DObject)
                        {
                            if (dataObj is ProjectorObject)
                            {
                                viewModel = new ViewModels.Projector.ProjectorGeoAdjustGridPanelViewModel();
                            }
                            else if (dataObj is FmpOutput)
                            {
                                viewModel = new GeoAdjustGridPanelViewModel();
                            }
                        }
                        else
                        {
                            if (dataObj is FmpOutput)
                            {
                                viewModel = new GeoAdjustGridPanelViewModel();
                            }
                        }
                    }
                }
            }
        }

        private void SelectedRect2Bezier()
        {
            // bezierPointsUndo is created on first use and reused afterwards; each call overwrites
            // its Old and New selection lists with copies taken before and after the conversion.
            if (bezierPointsUndo == null)
            {
                bezierPointsUndo = new UndoGeoPointBezier();
                bezierPointsUndo.OwnerUIParts = this;
            }
            bezierPointsUndo.EnableBezierAction = true;
            bezierPointsUndo.OldSelectedRectangles = CloneRectList(selectedRectangles);
            // Only points that are not yet bezier are converted: the rectangle marker is swapped
            // for the ellipse, the operation points are computed and the neighbouring grids are
            // redrawn with a zero offset.
            foreach (RectIntersection rectangle in selectedRectangles)
            {
                if (!rectangle.IsBezierEnable)
                {
                    gridCanvas.RemoveChild(rectangle.Rectangle);
                    gridCanvas.AddChild(rectangle.Ellipse);
                    rectangle.IsBezierEnable = true;
                    CalcBezierOpePoint(rectangle);
                    DrawMovingGridsBezierByOpePoint(rectangle, 0, 0);
                }
            }
            // The native points are refreshed once after all conversions. The old handles are then
            // removed, and handles are shown again only when exactly one point is selected.
            _gridCalcNative?.GridManager_RefreshAllPoint(_gridCalcHandle);
            DeleteBezierOpePoint();
            if (selectedRectangles.Count == 1)
            {
                // 選択点一つの場合、ベジエ操作点を表示
                ShowBezierOpePoint();
            }

            bezierPointsUndo.NewSelectedRectangles = CloneRectList(selectedRectangles);
            Utilities.Utilities.InvokeMethod(viewModel, "SendGeoWarpData", null);
        }

        private void OnSmoothModeBtnClick(object sender, RoutedEventArgs e)
        {
            // The sender is stored as the trigger so that undo can click the opposite bezier
            // button.
            _isBezierMode = true;
            RefreshMiddleButton();
            UndoUtils.Add(new UndoSwitchBezierView { OwnerUIParts = this, TriggerUIParts = sender });
        }

        /// <summary>
        /// Returns the WarpData entry stored in the target's adjustment history, creating and
        /// attaching one if it is missing, so callers edit the stored object. When _projectId
        /// resolves to neither type, a detached WarpAdjustData is returned without its type set.
        /// </summary>
        private WarpAdjustData GetGeoWarpAdjData()
        {
            WarpAdjustData geoWarpData = new WarpAdjustData();
            BaseObject? dataObj = MasterDataManager.Default.GetObject(_projectId);
            if (dataObj != null)
            {
                if (dataObj is FmpOutput)
                {
                    FmpOutput fmp = (FmpOutput)dataObj;
                    // An FmpOutput uses its first FmpAdjustInfoList entry and history slot 0,
                    // adding an FmpAdjustInformation if the list is empty. WarpHistoryList must
                    // already have a slot 0; only a null slot is replaced.
                    if (fmp.FmpAdjustInfoList.Count == 0)
                    {
                        FmpAdjustInformation adjInfo = new FmpAdjustInformation();
                        fmp.FmpAdjustInfoList.Add(adjInfo);
                    }
                    if (fmp.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                    {
                        fmp.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                    }
                    bool IsGeoWarpExist = false;
                    // The first WarpData entry found is returned; later ones are ignored.
                    foreach (AdjustData data in fmp.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        if (data.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            geoWarpData = ((WarpAdjustData)data);
                            IsGeoWarpExist = true;
                            break;
                        }
                    }
                    if (!IsGeoWarpExist)
                    {
                        geoWarpData.AdjustDataType = AdjustDataTypes.WarpData;
                        fmp.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(geoWarpData);
                    }
                }
                else if (dataObj is ProjectorObject)
                {
                    // A projector uses the history slot at GeoSaveInIndex, with the same
                    // fill-and-find steps as the FMP branch.
                    ProjectorObject projector = (ProjectorObject)dataObj;
                    if (projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex] == null)
                    {
                        projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                    }
                    bool IsGeoWarpExist = false;
                    foreach (AdjustData data in projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                    {
                        if (data.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            geoWarpData = ((WarpAdjustData)data);
                            IsGeoWarpExist = true;
                            break;
                        }
                    }
                    if (!IsGeoWarpExist)
                    {
                        geoWarpData.AdjustDataType = AdjustDataTypes.WarpData;
                        projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(geoWarpData);
                    }
                }
            }
            return geoWarpData;
        }

        private void OnUndoBtnClick(object sender, RoutedEventArgs e)
        {
            // Both buttons go through the shared UndoUtils history.
            UndoUtils.Undo();
        }

        private void OnRedoBtnClick(object sender, RoutedEventArgs e)
        {
            UndoUtils.Redo();
        }

        /// <summary>
        /// Stores the native grid positions ((ver+1)*(hor+1) entries, so a 4x3 guide grid gives 5*4
        /// = 20), deep copies of all grid rectangles and of the selection, and the bezier handle
        /// index. They go into the Old fields when isOld is set and into the New fields otherwise.
        /// A null history does nothing; without _gridCalcNative the array keeps default values.
        /// </summary>
        private void CollectUndoPointsInfo(UndoGeoWarpDataBase undoHistory, bool isOld)
        {
            if (undoHistory == null)
            {
                return;
            }
            RmiaPosition2D[] gridPoints = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
            _gridCalcNative?.GridManager_GetGeometryGridData(_gridCalcHandle, gridPoints);

            if (isOld)
            {
                undoHistory.OldRealGridData = gridPoints;
                undoHistory.OldOptGridRectangles = CloneRectList(geoGridRectangles);
                undoHistory.OldSelectedRectangles = CloneRectList(selectedRectangles);
                undoHistory.OldBezierOpePointIdx = _bezierOpePointIdx;
            }
            else
            {
                undoHistory.NewRealGridData = gridPoints;
                undoHistory.NewOptGridRectangles = CloneRectList(geoGridRectangles);
                undoHistory.NewSelectedRectangles = CloneRectList(selectedRectangles);
                undoHistory.NewBezierOpePointIdx = _bezierOpePointIdx;
            }
        }

        /// <summary>
        /// Builds new RectIntersection objects so that later edits to the live rectangles leave the
        /// snapshot unchanged; an empty input gives an empty list.
        /// </summary>
        private List<RectIntersection> CloneRectList(List<RectIntersection> rects)
        {
            List<RectIntersection> newRects = new List<RectIntersection>();
            foreach (var rect in rects)
            {
                RectIntersection newRect = new RectIntersection();
                newRect = CloneRect(rect, newRect);
                newRects.Add(newRect);
            }
            return newRects;
        }

        /// <summary>
        /// Copies into the existing destRect: selection, indices, original position, the
        /// Rectangle's canvas position and size, bezier flags and the four handle points. The
        /// Ellipse is not copied. RestoreDetailAdjustData also uses it to write a snapshot back
        /// into live rectangles, which keeps their UI elements.
        /// </summary>
        private RectIntersection CloneRect(RectIntersection srcRect, RectIntersection destRect)
        {
            destRect.Selected = srcRect.Selected;
            destRect.HorIdx = srcRect.HorIdx;
            destRect.VerIdx = srcRect.VerIdx;
            destRect.OriLeft = srcRect.OriLeft;
            destRect.OriTop = srcRect.OriTop;
            destRect.Rectangle.SetValue(Canvas.LeftProperty, (double)srcRect.Rectangle.GetValue(Canvas.LeftProperty));
            destRect.Rectangle.SetValue(Canvas.TopProperty, (double)srcRect.Rectangle.GetValue(Canvas.TopProperty));
            destRect.Rectangle.Width = srcRect.Rectangle.Width;
            destRect.Rectangle.Height = srcRect.Rectangle.Height;
            destRect.IsBezierEnable = srcRect.IsBezierEnable;
            destRect.IsBezierOpePointSelected = srcRect.IsBezierOpePointSelected;
            destRect.BezierOpePointLeft = new Point(srcRect.BezierOpePointLeft.X, srcRect.BezierOpePointLeft.Y);
            destRect.BezierOpePointTop = new Point(srcRect.BezierOpePointTop.X, srcRect.BezierOpePointTop.Y);
            destRect.BezierOpePointRight = new Point(srcRect.BezierOpePointRight.X, srcRect.BezierOpePointRight.Y);
            destRect.BezierOpePointBottom = new Point(srcRect.BezierOpePointBottom.X, srcRect.BezierOpePointBottom.Y);
            return destRect;
        }

        /// <summary>
        /// Ignores histories owned by another page and always returns 0. Otherwise it dispatches by
        /// history type: mouse and reset entries are restored through the basic path when
        /// _geoAdjMode is 0 and through the detail path otherwise.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            if (message.OwnerUIParts != this)
            {
                return 0;
            }

            if (message is UndoSwitchBezierView)
            {
                RoutedEventArgs _args = new RoutedEventArgs(Button.ClickEvent);
                UndoSwitchBezierView? history = message as UndoSwitchBezierView;
                if (history != null)
                {
                    // The trigger is swapped after each use. For example, an entry recorded with
                    // enBezier clicks disBezier on undo and stores it, so redo then clicks
                    // enBezier.
                    if (history.TriggerUIParts == enBezier)
                    {
                        history.TriggerUIParts = disBezier;
                        disBezier.RaiseEvent(_args);
                    }
                    else
                    {
                        history.TriggerUIParts = enBezier;
                        enBezier.RaiseEvent(_args);
                    }
                }
                else
                {
                    // A failed cast is logged through LogUtils instead of escaping the callback.
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            else if (message is UndoMouseEvent)
            {
                UndoMouseEvent? history = message as UndoMouseEvent;
                _keyEvent = null;
                if (history != null)
                {
                    if (_geoAdjMode == 0)
                    {
                        RestoreBasicAdjustData(history);
                    }
                    else
                    {
                        RestoreDetailAdjustData(history);
                    }
                }
            }
            else if (message is UndoGeoResetGridPoint)
            {
                UndoGeoResetGridPoint? history = message as UndoGeoResetGridPoint;
                _keyEvent = null;
                if (history != null)
                {
                    if (_geoAdjMode == 0)
                    {
                        RestoreBasicAdjustData(history);
                    }
                    else
                    {
                        RestoreDetailAdjustData(history);
                    }
                }
            }
            else if (message is UndoGeoPointBezier)
            {
                UndoGeoPointBezier? history = message as UndoGeoPointBezier;
                if (history != null)
                {
                    // Undoing an enable restores the old selection and then disables bezier; redo
                    // restores the new selection and enables it. For a disable action the calls
                    // are reversed. The enable or disable handler runs after the selection is
                    // restored.
                    if (history.DataType == HistoryType.Undo)
                    {
                        RestoreSelectedRect(history.OldSelectedRectangles);
                        if (history.EnableBezierAction)
                        {
                            disableBezier_MouseDown(null, null); //bezierモード解除で復元させる
                        }
                        else
                        {
                            enableBezier_MouseDown(null, null); //bezierモード有効で復元させる
                        }
                    }
                    else
                    {
                        RestoreSelectedRect(history.NewSelectedRectangles);
                        if (history.EnableBezierAction)
                        {
                            enableBezier_MouseDown(null, null); //bezierモード有効で復元させる
                        }
                        else
                        {
                            disableBezier_MouseDown(null, null); //bezierモード解除で復元させる
                        }
                    }
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
            else if (message is UndoGeoGridFlipH)
            {
                // The same flip handler serves both undo and redo, because flipping again returns
                // to the previous orientation.
                flipHorizontal_MouseDown(null, null); //戻る = 左右反転に戻す
            }
            else if (message is UndoGeoGridFlipV)
            {
                flipVertical_MouseDown(null, null); //戻る = 上下反転に戻す
            }

            return 0;
        }

        /// <summary>
        /// Rebuilds the selection by matching HorIdx and VerIdx against the history list, so
        /// snapshot copies map onto the live rectangles. Matching rectangles are selected and their
        /// centre points recorded; all others are deselected. An empty list deselects everything.
        /// </summary>
        private void RestoreSelectedRect(List<RectIntersection> historySelectedRect)
        {
            selectedRectangles.Clear();
            selectedPoints.Clear();

            foreach (var curRect in geoGridRectangles)
            {
                bool isSelected = false;
                foreach (RectIntersection selRect in historySelectedRect)
                {
                    //インデックスベースで判定すれば、選択後のデータ復活でも問題ない
                    if (curRect.HorIdx == selRect.HorIdx && curRect.VerIdx == selRect.VerIdx)
                    {
                        isSelected = true;
                        break;
                    }
                }
                if (isSelected)
                {
                    curRect.Selected = true;
                    this.selectedRectangles.Add(curRect);
                    this.selectedPoints.Add(GetCenterPoint(curRect.Rectangle));
                }
                else
                {
                    curRect.Selected = false;
                }
            }
            ShowCoordinate();
        }

        /// <summary>
        /// Restores the selection for the direction, then replays a drag when both lists have the
        /// same non-zero count and the same first point. Undo drags from the New centre to the Old
        /// one, and redo the other way. For example, a point moved from (100,100) to (120,90) is
        /// undone by a down at (120,90) and a move and up at (100,100). Only the first point's
        /// displacement drives the replay.
        /// </summary>
        private void RestoreBasicAdjustData(UndoGeoWarpDataBase history)
        {
            List<RectIntersection> selectedRect = null;
            Point posOld = new Point(0, 0);
            Point posNew = new Point(0, 0);

            if (history.DataType == HistoryType.Undo)
            {
                selectedRect = history.OldSelectedRectangles;
                if (history.OldSelectedRectangles.Count != 0 && history.OldSelectedRectangles.Count == history.NewSelectedRectangles.Count
                    && history.OldSelectedRectangles[0].HorIdx == history.NewSelectedRectangles[0].HorIdx && history.OldSelectedRectangles[0].VerIdx == history.NewSelectedRectangles[0].VerIdx)
                {
                    posOld = GetCenterPoint(history.NewSelectedRectangles[0].Rectangle);
                    posNew = GetCenterPoint(history.OldSelectedRectangles[0].Rectangle);
                }
            }
            else
            {
                selectedRect = history.NewSelectedRectangles;
                if (history.OldSelectedRectangles.Count != 0 && history.OldSelectedRectangles.Count == history.NewSelectedRectangles.Count
                    && history.OldSelectedRectangles[0].HorIdx == history.NewSelectedRectangles[0].HorIdx && history.OldSelectedRectangles[0].VerIdx == history.NewSelectedRectangles[0].VerIdx)
                {
                    posOld = GetCenterPoint(history.OldSelectedRectangles[0].Rectangle);
                    posNew = GetCenterPoint(history.NewSelectedRectangles[0].Rectangle);
                }
            }

            RestoreSelectedRect(selectedRect);
            // No drag is replayed when the two centres are equal, including when the two (0,0)
            // defaults were left unchanged.
            if (Math.Abs(posOld.X - posNew.X) != 0 || Math.Abs(posOld.Y - posNew.Y) != 0)
            {
                ///各点を移動させた場合
                Grid_MouseLeftButtonDown(posOld);
                Grid_MouseMove(posNew);
                Grid_MouseLeftButtonUp(posNew);
            }
        }

        public void RestoreDetailAdjustData(UndoGeoWarpDataBase history)
        {
            //ベジエ操作点を削除
            DeleteBezierOpePoint();
            selectedRectangles.Clear();
            selectedPoints.Clear();
            // This makes ProcessShowCursor nudge CursorSelect within about 100 ms.
            _isUpdateCursor = true;

            if (_geoAdjMode != 0)
            {
                List<RectIntersection> savedRects = null;
                RmiaPosition2D[] realGridData = null;
                if (history.DataType == HistoryType.Undo)
                {
                    savedRects = history.OldOptGridRectangles;
                    realGridData = history.OldRealGridData;
                    _bezierOpePointIdx = history.OldBezierOpePointIdx;
                }
                else
                {
                    savedRects = history.NewOptGridRectangles;
                    realGridData = history.NewRealGridData;
                    _bezierOpePointIdx = history.NewBezierOpePointIdx;
                }

                // A missing or empty snapshot returns here, leaving the selection cleared, the
                // handles removed and SendGeoWarpData not called.
                if (savedRects == null || realGridData == null || savedRects.Count() == 0 || realGridData.Count() == 0)
                {
                    return;
                }
                // Rectangles are written back by position m, so savedRects must be at least as
                // long as geoGridRectangles, which means the same grid size as when it was
                // recorded.
                for (int m = 0; m < geoGridRectangles.Count; m++)
                {
                    CloneRect(savedRects[m], geoGridRectangles[m]);

                    RectIntersection curRect= geoGridRectangles[m];
                    if (curRect.IsBezierEnable)
                    {
                        // Both shapes are removed before one is re-added, so each point ends with
                        // exactly one marker on the canvas, whatever its previous state.
                        gridCanvas.RemoveChild(curRect.Rectangle);
                        gridCanvas.RemoveChild(curRect.Ellipse);//念のため
                        gridCanvas.AddChild(curRect.Ellipse);//Addしないと上記サイズ変更がUIに反映されない
                    }
                    else
                    {
                        gridCanvas.RemoveChild(curRect.Ellipse);
                        gridCanvas.RemoveChild(curRect.Rectangle);
                        gridCanvas.AddChild(curRect.Rectangle);
                    }

                    if (curRect.Selected)
                    {
                        Point selePoint = GetCenterPoint(curRect.Rectangle);
                        this.selectedRectangles.Add(curRect);
                        this.selectedPoints.Add(selePoint);
                    }
                }
                // The handles are shown first so that RestoreBezierOpePoint can highlight the
                // restored one.
                ShowBezierOpePoint();
                RestoreBezierOpePoint();
                ShowCoordinate();
            }
            Utilities.Utilities.InvokeMethod(viewModel, "SendGeoWarpData", null);
        }

        /// <summary>
        /// ベジエ点を復元
        /// ・ベジエ操作点が削除されているため選択復元が必要
        /// </summary>
        private void RestoreBezierOpePoint()
        {
            // Acts only with exactly one selected bezier point and a handle index above 0. Index 1
            // to 4 highlights the left, top, right or bottom handle and turns the point white; any
            // other index changes no handle but still turns the point white.
            if (selectedRectangles.Count != 1)
            {
                return;
            }
            var bgColorSelected = new SolidColorBrush(Color.FromRgb(0x75, 0xde, 0xff));
            RectIntersection selRect = selectedRectangles[0];
            if (selRect.IsBezierEnable && selRect.Selected && _bezierOpePointIdx > 0)
            {
                switch (_bezierOpePointIdx)
                {
                    case 1://left
                        _bezierOpePointLeft.Fill = bgColorSelected;
                        break;
                    case 2://top
                        _bezierOpePointTop.Fill = bgColorSelected;
                        break;
                    case 3://right
                        _bezierOpePointRight.Fill = bgColorSelected;
                        break;
                    case 4://bottom
                        _bezierOpePointBottom.Fill = bgColorSelected;
                        break;
                    default:
                        break;
                }
                selRect.Rectangle.Fill = Brushes.White;
            }
        }

        public UndoGeoSetGridSize GetOldGridData()
        {
            // Returns the page's stored grid-size undo entry.
            return setGridSizeUndo;
        }

        private void GridContainer_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops further routing of this right-click.
            e.Handled = true; // 親コントロールのイベントをキャンセル

            ContextMenu contextMenu = (ContextMenu)FindResource("gridPanelMenu");
            if (contextMenu == null)
            {
                return;
            }

            // マウスの現在位置をローカル座標に変換
            Point mousePosition = e.GetPosition(grid);

            // ContextMenuのサイズを事前に計算
            contextMenu.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // Measuring with unlimited size gives the menu's natural size before it opens.
            double contextMenuWidth = contextMenu.DesiredSize.Width;
            double contextMenuHeight = contextMenu.DesiredSize.Height;

            // マウスの位置に基づいてContextMenuの表示位置を決定
            double x = mousePosition.X;
            double y = mousePosition.Y;

            // ContextMenuがページ外にはみ出さないようにする
            if (x + contextMenuWidth > grid.ActualWidth)
            {
                x = grid.ActualWidth - contextMenuWidth;
            }
            x = Math.Max(0, x);

            if (y + contextMenuHeight > grid.ActualHeight)
            {
                y = grid.ActualHeight - contextMenuHeight;
            }
            y = Math.Max(0, y);

            // ContextMenuの位置を設定
            contextMenu.PlacementTarget = grid;
            // With Relative placement, the offsets are measured from the grid's top-left corner.
            contextMenu.Placement = PlacementMode.Relative;
            contextMenu.HorizontalOffset = x;
            contextMenu.VerticalOffset = y;
            contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Shows the LockGrid overlay when the object for _projectId is locked and collapses it
        /// otherwise; if no object is found, the overlay is left unchanged.
        /// </summary>
        public void UpadataDivicesLock()
        {
            BaseObject? dataObj = MasterDataManager.Default.GetObject(_projectId);
            if (dataObj == null)
            {
                return;
            }
            LockGrid.Visibility = dataObj.Lock ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
