/*
 * Records and replays undo/redo history for an interactive geometry-warp grid editor, and holds
 * the helpers that history needs. Before an edit, CollectUndoPointsInfo snapshots the native grid
 * data, cloned grid rectangles, the selection and the Bezier handle index into an undo entry;
 * after the edit it fills the matching New fields. OnUndoCallback receives entries owned by this
 * page and picks the Old or New snapshot by the entry's DataType. In brick mode a move is replayed
 * as a synthetic drag. Otherwise the snapshot is copied onto the live rectangles and canvas,
 * pushed back to the native grid library and sent on as geometry object data.
 */
using LorviZa.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels.FMP;
using LorviZa.Service;
using LorviZa.Models;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// GeoAdjustGridPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class GeoAdjustGridPanel : BasePage
    {

        private static string prefixRectangle = "iia_gride_Rectangle";

        #region 変形モードボタンライン

        // ベジエ編集モードに切り替え
        private void OnSmoothModeBtnClick(object sender, RoutedEventArgs e)
        {
            // The mode flag is set before RefreshMiddleButton so the refresh reflects Bezier mode,
            // and the undo entry records this page as owner so OnUndoCallback accepts it;
            // TriggerUIParts keeps the clicked button, which the callback uses to choose the
            // button to click on undo.
            _isBezierMode = true;
            RefreshMiddleButton();

            Utilities.UndoUtils.Add(new Models.UndoSwitchBezierView()
            {
                OwnerUIParts = this,
                TriggerUIParts = sender,
            });
        }

        #endregion

        // Geoオブジェクトの取得と、無ければ作成
        private WarpAdjustData GetGeoWarpAdjData()
        {
            // Returned as is when no FmpOutput exists for _projectId, so callers then get a
            // detached object that is not stored anywhere.
            WarpAdjustData data = new WarpAdjustData();
            FmpOutput fmpOutput = IIAController.Controller.MasterDataManager.Default.GetObject(_projectId) as FmpOutput;
            if (fmpOutput != null)
            {
                // Creates the first adjust information entry on demand; only element 0 of the list
                // and history slot 0 are read or written below.
                if (fmpOutput.FmpAdjustInfoList.Count == 0)
                {
                    FmpAdjustInformation info = new FmpAdjustInformation();
                    fmpOutput.FmpAdjustInfoList.Add(info);
                }
                var adjInfo = fmpOutput.FmpAdjustInfoList.ElementAt(0);
                if (adjInfo.WarpHistoryList[0] == null)
                {
                    adjInfo.WarpHistoryList[0] = new AdjustHistory();
                }

                bool hasWarpData = false;
                // Takes the first WarpData entry in slot 0's AdjustDataList; further WarpData
                // entries are ignored.
                foreach (var aa in adjInfo.WarpHistoryList[0].AdjustDataList)
                {
                    if (aa.AdjustDataType == AdjustDataTypes.WarpData)
                    {
                        data = (WarpAdjustData)aa;
                        hasWarpData = true;
                        break;
                    }
                }
                // When none was found, the fresh object is tagged as WarpData and appended, so the
                // next call finds and returns this same instance.
                if (hasWarpData == false)
                {
                    data.AdjustDataType = AdjustDataTypes.WarpData;
                    fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(data);
                }
            }
            return data;
        }

        // 出力省略したマッピングメソッドの場合、systemもしくはprojectのコントローラーを取得しFmpControllerを返す。
        public FmpController GetFmpControllerByOutput(string outputObjectId)
        {
            // 指定したIDのFmpを返却する FmpController
            FmpController ctrlRet = new FmpController();

            FmpOutput fmpOutputRet = IIAController.Controller.MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;

            if (fmpOutputRet != null)
            {
                FmpObject fmpObj = IIAController.Controller.MasterDataManager.Default.GetObject(fmpOutputRet.ParentId) as FmpObject;

                if (fmpObj != null)
                {
                    // The controller is looked up by the parent FmpObject's id, not by the output
                    // id that was passed in.
                    ctrlRet = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmpObj.ObjId) as FmpController;
                }
            }

            return ctrlRet;
        }

        // 出力省略したマッピングメソッドの場合、ProjectControllerから対象のFmpObjectを取得し、その取得したFmpObjectのFmpOutputsよりindexを返す。
        public int GetFmpOutputIndex(string outputObjectId)
        {
            // Stays -1 when the output, its parent or a matching entry is missing, so callers must
            // check for a negative result.
            int index = -1;
            FmpOutput fmpOutputRet = IIAController.Controller.MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;
            if (fmpOutputRet != null)
            {
                FmpObject fmpObj = IIAController.Controller.MasterDataManager.Default.GetObject(fmpOutputRet.ParentId) as FmpObject;
                if (fmpObj != null)
                {
                    // Linear search over the first OutputNum ids; for outputs [A, B, C] and an id
                    // equal to B the result is 1.
                    for (int i = 0; i < fmpObj.OutputNum; i++)
                    {
                        if (fmpObj.FmpOutputs[i] == outputObjectId)
                        {
                            index = i;
                            break;
                        }
                    }
                }
            }

            return index;
        }

        //ジオメトリ調整用のオブジェクトデータを送信
        private void SendGeoObjData(int OutputIdx, IntPtr phGridCalcLib, IntPtr phIFmpOutput)
        {
            // Three guards in turn: geometry must be enabled, the index must be non-negative and
            // the output's ConnectStatus must be 0; otherwise nothing is sent.
            if (!_geoEnable) return;

            if (OutputIdx < 0) return;
            if (_controller.OutputStatusList[OutputIdx].ConnectStatus != 0) return;

            // The mapping argument is passed as 0 and, as the inline note says, ignored.
            _gridCalcNative.GridManager_SendGeoObjData(phGridCalcLib, phIFmpOutput, 0 /*マッピング指定数字無視*/);
        }

        private void Sketchpad_MouseWheel(object sender, MouseWheelEventArgs e)
        {

            // Only Shift plus wheel is handled here, as horizontal scrolling; without Shift the
            // event passes through unchanged.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Delta is an int, so this is integer division: a notch of 120 gives 24, and
                // wheeling up moves the view 24 units to the left.
                double position = e.Delta / 5;

                position = mainsv.HorizontalOffset - position;
                mainsv.ScrollToHorizontalOffset(position);

                // The vertical offset is set back to its current value, so only the horizontal
                // position changes.
                position = mainsv.VerticalOffset;
                mainsv.ScrollToVerticalOffset(position);
            }
        }

        private void ProcessShowCursor()
        {
            // Polling loop that runs until the page is unloaded or the application exits, checking
            // every 100 ms and blocking its thread while it sleeps.
            while (_isPageLoaded && !Utilities.Utilities.IsExit)
            {
                if (_isUpdateCursor)
                {
                    // The flag is cleared first so that several requests set within one 100 ms
                    // window cause only one update.
                    _isUpdateCursor = false;
                    // Adds a tiny amount so the CursorSelect value differs from before;
                    // RestoreDetailAdjustData sets the flag that triggers this.
                    viewModel.CursorSelect += 0.0000001;
                }
                Thread.Sleep(100);
            }
        }

        #region 通用メソッド

        bool IsLineSegmentIntersects(System.Windows.Point point1, System.Windows.Point point2,
                                             System.Windows.Point point3, System.Windows.Point point4)
        {
            // A zero-length segment is widened into a diagonal of ±5 around the point; for
            // (100,100) it becomes (95,95)-(105,105).
            if (point3 == point4)
            {
                point3.X -= 5;
                point3.Y -= 5;
                point4.X += 5;
                point4.Y += 5;
            }

            // 计算叉积以判断线段是否相交
            double crossProduct1 = CrossProduct(point1, point2, point3);
            double crossProduct2 = CrossProduct(point1, point2, point4);
            double crossProduct3 = CrossProduct(point3, point4, point1);
            double crossProduct4 = CrossProduct(point3, point4, point2);

            // Opposite or zero cross-product signs on both segments mean each straddles or touches
            // the other's line; <= 0 also accepts touching endpoints and collinear cases.
            if (crossProduct1 * crossProduct2 <= 0 && crossProduct3 * crossProduct4 <= 0)
            {
                return true;
            }

            // Shifts point3 right and point4 left by 10; for the widened point (95,95)-(105,105)
            // this gives the other diagonal (105,95)-(95,105), so the point is tested as a small
            // X. Segments of non-zero length are shifted the same way.
            point3.X += 10;
            point4.X -= 10;

            // 计算叉积以判断线段是否相交
            crossProduct1 = CrossProduct(point1, point2, point3);
            crossProduct2 = CrossProduct(point1, point2, point4);
            crossProduct3 = CrossProduct(point3, point4, point1);
            crossProduct4 = CrossProduct(point3, point4, point2);

            if (crossProduct1 * crossProduct2 <= 0 && crossProduct3 * crossProduct4 <= 0)
            {
                return true;
            }

            return false;
        }

        // 计算两个向量的叉积
        double CrossProduct(System.Windows.Point p1, System.Windows.Point p2, System.Windows.Point p3)
        {
            // Z component of (p2-p1)×(p3-p1); its sign tells which side of line p1→p2 p3 lies on,
            // e.g. p1=(0,0), p2=(10,0), p3=(0,5) gives 50 and zero means collinear.
            return (p2.X - p1.X) * (p3.Y - p1.Y) - (p3.X - p1.X) * (p2.Y - p1.Y);
        }

        private List<RectIntersection> CloneRectList(List<RectIntersection> rects)
        {
            // Each clone is a new RectIntersection filled by CloneRect, so history snapshots do
            // not share objects with the live grid list.
            List<RectIntersection> results = new List<RectIntersection>();
            foreach (RectIntersection rect in rects)
            {
                RectIntersection destRect = new RectIntersection();
                CloneRect(rect, destRect);
                results.Add(destRect);
            }
            return results;
        }

        /// <summary>
        /// Copies values into destRect, including the Canvas position and size of the Rectangle
        /// that destRect already holds, so destRect.Rectangle must be non-null; the Ellipse is not
        /// copied.
        /// </summary>
        private RectIntersection CloneRect(RectIntersection srcRect, RectIntersection destRect)
        {
            destRect.Selected = srcRect.Selected;
            destRect.HorIdx = srcRect.HorIdx;
            destRect.VerIdx = srcRect.VerIdx;
            destRect.OriLeft = srcRect.OriLeft;
            destRect.OriTop = srcRect.OriTop;

            // Canvas.Left and Top are attached properties, so they are read and written through
            // GetValue and SetValue.
            destRect.Rectangle.SetValue(Canvas.LeftProperty, (double)srcRect.Rectangle.GetValue(Canvas.LeftProperty));
            destRect.Rectangle.SetValue(Canvas.TopProperty, (double)srcRect.Rectangle.GetValue(Canvas.TopProperty));
            destRect.Rectangle.Width = srcRect.Rectangle.Width;
            destRect.Rectangle.Height = srcRect.Rectangle.Height;

            destRect.IsBezierEnable = srcRect.IsBezierEnable;
            destRect.IsBezierOpePointSelected = srcRect.IsBezierOpePointSelected;
            destRect.BezierOpePointLeft = new System.Windows.Point(srcRect.BezierOpePointLeft.X, srcRect.BezierOpePointLeft.Y);
            destRect.BezierOpePointTop = new System.Windows.Point(srcRect.BezierOpePointTop.X, srcRect.BezierOpePointTop.Y);
            destRect.BezierOpePointRight = new System.Windows.Point(srcRect.BezierOpePointRight.X, srcRect.BezierOpePointRight.Y);
            destRect.BezierOpePointBottom = new System.Windows.Point(srcRect.BezierOpePointBottom.X, srcRect.BezierOpePointBottom.Y);
            return destRect;
        }

        #endregion

        #region Undoメソッド

        private void CollectUndoPointsInfo(UndoGeoWarpDataBase undoHistory, bool isOld)
        {
            // A null entry is ignored, so calls made without an active undo entry do nothing.
            if (undoHistory == null)
            {
                return;
            }

            // One position per grid intersection: a grid 4 cells wide and 3 high gives (3+1)*(4+1)
            // = 20 points, filled by the native library.
            RmiaPosition2D[] gridData = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
            _gridCalcNative.GridManager_GetGeometryGridData(_gridCalcHandle, gridData);

            // isOld true records the state before an edit and false records it after; undo later
            // reads the Old fields and redo the New ones.
            if (isOld)
            {
                undoHistory.OldRealGridData = gridData;
                undoHistory.OldOptGridRectangles = CloneRectList(geoGridRectangles);
                undoHistory.OldSelectedRectangles = CloneRectList(selectedRectangles);
                undoHistory.OldBezierOpePointIdx = _bezierOpePointIdx;
            }
            else
            {
                undoHistory.NewRealGridData = gridData;
                undoHistory.NewOptGridRectangles = CloneRectList(geoGridRectangles);
                undoHistory.NewSelectedRectangles = CloneRectList(selectedRectangles);
                undoHistory.NewBezierOpePointIdx = _bezierOpePointIdx;
            }
        }

        private void RestoreSelectedRect(List<RectIntersection> historySelectedRect)
        {
            // History holds clones, so the selection is matched against the live rectangles by
            // HorIdx/VerIdx, and the selected points are rebuilt from the live rectangle centers.
            selectedRectangles.Clear();
            selectedPoints.Clear();
            foreach (var rect in geoGridRectangles)
            {
                var isHistorySelected = false;
                foreach (var item in historySelectedRect)
                {
                    if (rect.HorIdx == item.HorIdx && rect.VerIdx == item.VerIdx)
                    {
                        isHistorySelected = true;
                        break;
                    }
                }
                // Every live rectangle is given an explicit Selected value so that selections not
                // in the history are cleared.
                if (isHistorySelected)
                {
                    rect.Selected = true;
                    selectedRectangles.Add(rect);
                    selectedPoints.Add(GetCenterPoint(rect.Rectangle));
                }
                else
                {
                    rect.Selected = false;
                }
            }

            ShowCoordinate();
        }

        private void RestoreBezierOpePoint()
        {
            // The handle highlight only applies when exactly one rectangle is selected.
            if (selectedRectangles.Count != 1)
            {
                return;
            }

            SolidColorBrush operationBrush = new SolidColorBrush(Color.FromRgb(117, 222, 255));
            RectIntersection rect = selectedRectangles[0];
            // Only a Bezier-enabled, selected rectangle with an index above 0 gets a highlight;
            // the matching handle is filled light blue and the rectangle white.
            if (rect.IsBezierEnable && rect.Selected && _bezierOpePointIdx > 0)
            {
                switch (_bezierOpePointIdx)
                {
                    case (int)BezierOpePointIdx.Left:
                        _bezierOpePointLeft.Fill = operationBrush;
                        break;
                    case (int)BezierOpePointIdx.Top:
                        _bezierOpePointTop.Fill = operationBrush;
                        break;
                    case (int)BezierOpePointIdx.Right:
                        _bezierOpePointRight.Fill = operationBrush;
                        break;
                    case (int)BezierOpePointIdx.Bottom:
                        _bezierOpePointBottom.Fill = operationBrush;
                        break;
                }
                rect.Rectangle.Fill = Brushes.White;
            }
        }

        private void RestoreBasicAdjustData(UndoGeoWarpDataBase history)
        {
            List<RectIntersection> rects = null;
            System.Windows.Point orgPoint = new System.Windows.Point(0, 0);
            System.Windows.Point dstPoint = new System.Windows.Point(0, 0);

            // Undo targets the Old selection and redo the New one; the drag endpoints are set only
            // when both snapshots have the same non-zero count and the same first rectangle.
            if (history.DataType == HistoryType.Undo)
            {
                rects = history.OldSelectedRectangles;
                if (history.OldSelectedRectangles.Count > 0 && history.OldSelectedRectangles.Count == history.NewSelectedRectangles.Count
                   && history.OldSelectedRectangles[0].HorIdx == history.NewSelectedRectangles[0].HorIdx
                   && history.OldSelectedRectangles[0].VerIdx == history.NewSelectedRectangles[0].VerIdx)
                {
                    // For undo the drag runs from the newer center back to the older one, e.g. new
                    // (120,80) to old (100,80).
                    orgPoint = GetCenterPoint(history.NewSelectedRectangles[0].Rectangle);
                    dstPoint = GetCenterPoint(history.OldSelectedRectangles[0].Rectangle);
                }
            }
            else
            {
                rects = history.NewSelectedRectangles;
                if (history.OldSelectedRectangles.Count > 0 && history.OldSelectedRectangles.Count == history.NewSelectedRectangles.Count
                   && history.OldSelectedRectangles[0].HorIdx == history.NewSelectedRectangles[0].HorIdx
                   && history.OldSelectedRectangles[0].VerIdx == history.NewSelectedRectangles[0].VerIdx)
                {
                    orgPoint = GetCenterPoint(history.OldSelectedRectangles[0].Rectangle);
                    dstPoint = GetCenterPoint(history.NewSelectedRectangles[0].Rectangle);
                }
            }

            // Selection is restored first so that the replayed drag below acts on the selected
            // rectangles.
            RestoreSelectedRect(rects);

            // With zero displacement no drag is replayed; otherwise the move goes through the
            // normal mouse-down, move and up handlers, which reapply it.
            if (Math.Abs(orgPoint.X - dstPoint.X) != 0 || Math.Abs(orgPoint.Y - dstPoint.Y) != 0)
            {
                Grid_MouseLeftButtonDown(orgPoint);
                Grid_MouseMove(dstPoint);
                Grid_MouseLeftButtonUp(dstPoint);
            }
        }

        public void RestoreDetailAdjustData(UndoGeoWarpDataBase history)
        {
            // Clears the Bezier handles and the current selection before the snapshot rebuilds
            // them.
            DeleteBezierOpePoint();
            selectedRectangles.Clear();
            selectedPoints.Clear();

            // Asks the ProcessShowCursor loop to refresh the cursor value on its next poll.
            _isUpdateCursor = true;

            // In brick mode only the steps after this block run, setting the file path and sending
            // object data.
            if (_geoAdjMode != (int)GeoAdjustMode.BRICK_MODE)
            {
                var rects = new List<RectIntersection>();
                RmiaPosition2D[] gridData = null;
                if (history.DataType == HistoryType.Undo)
                {
                    rects = history.OldOptGridRectangles;
                    gridData = history.OldRealGridData;
                    _bezierOpePointIdx = history.OldBezierOpePointIdx;
                }
                else
                {
                    rects = history.NewOptGridRectangles;
                    gridData = history.NewRealGridData;
                    _bezierOpePointIdx = history.NewBezierOpePointIdx;
                }

                // An empty or missing snapshot returns early and skips the native update and send
                // at the end of the method.
                if (rects == null || gridData == null || rects.Count() == 0 || gridData.Count() == 0)
                {
                    return;
                }

                // The snapshot is read by the live list's index, so it needs at least as many
                // entries as geoGridRectangles, in the same grid order.
                for (int i = 0; i < geoGridRectangles.Count; i++)
                {
                    CloneRect(rects[i], geoGridRectangles[i]);

                    var rect = geoGridRectangles[i];
                    if (rect.IsBezierEnable)
                    {
                        // Both shapes are removed before adding one back, so a shape is never
                        // added twice; Bezier-enabled points show the ellipse and the others the
                        // rectangle.
                        gridCanvas.RemoveChild(rect.Rectangle);
                        gridCanvas.RemoveChild(rect.Ellipse);
                        gridCanvas.AddChild(rect.Ellipse);
                    }
                    else
                    {
                        gridCanvas.RemoveChild(rect.Ellipse);
                        gridCanvas.RemoveChild(rect.Rectangle);
                        gridCanvas.AddChild(rect.Rectangle);
                    }
                    if (rect.Selected)
                    {
                        var point = GetCenterPoint(rect.Rectangle);
                        selectedRectangles.Add(rect);
                        selectedPoints.Add(point);
                    }
                }

                // Handles are created before RestoreBezierOpePoint colors one of them.
                ShowBezierOpePoint();

                RestoreBezierOpePoint();
                ShowCoordinate();

                if (gridData != null)
                {
                    // Writes the restored positions into the native grid for the output at
                    // viewModel.FmpOutputIndex, using the array length as the point count.
                    _gridCalcNative.GridManager_SetGeometryGridData(_gridCalcHandle,
                        viewModel.IiaFmpDevice.IFmpOutputList.ElementAt(viewModel.FmpOutputIndex).IFmpOutput, gridData, (uint)gridData.Length);
                }
            }
            // The path is the output's Fmp space followed by "manual_Geo.obj", and it is set
            // before SendGeoObjData sends the geometry.
            _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(viewModel.CurrentFmpOutput) + "manual_Geo.obj");
            SendGeoObjData(_outputIndex, _gridCalcHandle, viewModel.IiaFmpDevice.IFmpOutputList.ElementAt(viewModel.FmpOutputIndex).IFmpOutput);
        }

        #endregion

        #region その他
        public byte[] GetCursorPositionMulti()
        {
            // One byte per display grid intersection, set to 1 for each selected point and 0
            // elsewhere, indexed row by row.
            byte[] cursorPoints = new byte[(dispOpeVerGridCount + 1) * (dispOpeHorGridCount + 1)];

            int px = 0;
            int py = 0;

            foreach (RectIntersection rect in selectedRectangles)
            {
                // Brick indices count whole blocks and are scaled to intersections: with
                // dispOpeHorGridCount 4, HorIdx 1 gives px 4.
                if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE)
                {
                    px = (int)rect.HorIdx * dispOpeHorGridCount;
                    py = (int)rect.VerIdx * dispOpeVerGridCount;
                }
                else
                {
                    px = (int)rect.HorIdx;
                    py = (int)rect.VerIdx;
                }
                // Row-major index: with 4 horizontal cells each row has 5 entries, so HorIdx 2,
                // VerIdx 1 in detail mode sets index 1*5+2 = 7.
                cursorPoints[py * (dispOpeHorGridCount + 1) + px] = 1;
            }

            return cursorPoints;
        }

        public Models.UndoGeoSetGridSize GetOldGridData()
        {
            return setGridSizeUndo;
        }

        #endregion


        #region Undo/Redo

        public override int OnUndoCallback(object recipient, Models.UndoHistory? message)
        {
            // Entries created by other pages are ignored, so each page only replays its own
            // history.
            if (message.OwnerUIParts != this)
            {
                return 0;
            }

            if (message is Models.UndoSwitchBezierView)
            {
                RoutedEventArgs buttonClickEvent = new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent);

                var history = (message as Models.UndoSwitchBezierView);
                if (history != null)
                {
                    // リドウ、アンドゥ動作では逆の
                    if (history.TriggerUIParts == enBezier)
                    {
                        history.TriggerUIParts = disBezier;
                        disBezier.RaiseEvent(buttonClickEvent);
                    }
                    else
                    {
                        history.TriggerUIParts = enBezier;
                        enBezier.RaiseEvent(buttonClickEvent);
                    }
                }
                else
                {
                    try
                    {
                        // The exception is thrown only to be caught and logged at once, and
                        // control returns normally.
                        throw new InvalidOperationException("history is null");
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }
            else if (message is Models.UndoMouseEvent)
            {
                Models.UndoMouseEvent history = (message as Models.UndoMouseEvent);
                // The pending key event is cleared before the restore.
                _keyEvent = null;
                if (history != null)
                {
                    // Brick mode replays a drag through RestoreBasicAdjustData; other modes
                    // restore the full snapshot through RestoreDetailAdjustData.
                    if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE)
                    {
                        RestoreBasicAdjustData(history);
                    }
                    else
                    {
                        RestoreDetailAdjustData(history);
                    }
                }
            }
            else if (message is Models.UndoGeoResetGridPoint)
            {
                Models.UndoGeoResetGridPoint history = (message as Models.UndoGeoResetGridPoint);
                _keyEvent = null;
                if (history != null)
                {
                    if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE)
                    {
                        RestoreBasicAdjustData(history);
                    }
                    else
                    {
                        RestoreDetailAdjustData(history);
                    }
                }
            }
            else if (message is Models.UndoGeoPointBezier)
            {
                Models.UndoGeoPointBezier history = (message as Models.UndoGeoPointBezier);
                if (history != null)
                {
                    // Undo restores the old selection and runs the opposite of the recorded
                    // action; redo restores the new selection and runs the action again.
                    if (history.DataType == HistoryType.Undo)
                    {
                        RestoreSelectedRect(history.OldSelectedRectangles);
                        if (history.EnableBezierAction)
                        {
                            disableBezier_MouseDown(null, null);
                        }
                        else
                        {
                            enableBezier_MouseDown(null, null);
                        }
                    }
                    else
                    {
                        RestoreSelectedRect(history.NewSelectedRectangles);
                        if (history.EnableBezierAction)
                        {
                            enableBezier_MouseDown(null, null);
                        }
                        else
                        {
                            disableBezier_MouseDown(null, null);
                        }
                    }
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException("history is null");
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }
            else if (message is Models.UndoGeoGridFlipH)
            {
                // Flipping twice returns to the original, so undo and redo both call the same
                // handler.
                flipHorizontal_MouseDown(null, null);
            }
            else if (message is Models.UndoGeoGridFlipV)
            {
                flipVertical_MouseDown(null, null);
            }

            // Always returns 0, whether the entry was handled or ignored.
            return 0;

        }

        /// <Summary>
        ///     Undoボタン押下クリック
        /// </Summary>
        private void OnUndoBtnClick(object sender, RoutedEventArgs e)
        {
            // UndoUtils passes the entry to the registered OnUndoCallback handlers; this page acts
            // only on entries it owns.
            Utilities.UndoUtils.Undo();
        }

        /// <Summary>
        ///     Redoボタン押下クリック
        /// </Summary>
        private void OnRedoBtnClick(object sender, RoutedEventArgs e)
        {
            Utilities.UndoUtils.Redo();
        }

        #endregion


    }
}
