/*
 * Sizes the grid's editing handles to the current zoom, switches between edit and smooth views
 * with undo entries, finds or creates the warp adjustment record on the projector model, fits an
 * aspect-ratio rectangle into the projector screen, and mirrors the operation grid vertically or
 * horizontally. These members share the panel's grid state: geoGridRectangles (every operation
 * point, row by row), selectedRectangles, the native grid manager reached through _gridCalcNative
 * and _gridCalcHandle, and the viewModel. After the model geometry changes, the native manager is
 * refreshed, then the warp data is sent through the view model. The mirror handlers rewrite
 * unselected points directly and collect index and distance lists for selected points, which they
 * pass to MirrorVer or MirrorHor. Two polling loops turn flags set elsewhere into view-model calls
 * while the page stays loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml.Linq;
using LorviZa.Service;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.Model;
using IIAController;
using LorviZa.Controller;
using LorviZa.ViewModels.Pages.Object.Device;
using System.CodeDom.Compiler;
using LorviZa.Models;

namespace LorviZa.Views.Pages.Object.Device
{
    public partial class Projector3DSimGeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// Keeps handles and lines at a constant on-screen size under zoom by dividing their sizes
        /// by the scale. _zoom is stored so ResetByAspectRatio can reapply the same zoom after it
        /// rebuilds the handles.
        /// </summary>
        public void SetOpePointScale(double scale)
        {
            _zoom = scale;
            foreach (RectIntersection gridRect in geoGridRectangles)
            {
                gridRect.SetOpePointScale(scale);
            }

            // Handles are 10 units at zoom 1. At scale 2 they become 5 units, which the zoomed
            // view draws 10 pixels wide again; strokes follow the same 1/scale rule.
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
            gridBorder.BorderThickness = new Thickness(2 / scale);
            // The flip centre comes from the viewbox size times viewModel.Scale, not from the
            // scale argument, so it tracks whatever the view model holds.
            viewModel.FlipCenterX = gridViewbox.Width * viewModel.Scale / 2;
            viewModel.FlipCenterY = gridViewbox.Height * viewModel.Scale / 2;
            // The native grid manager recomputes its points after the handle sizes have been
            // applied.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
        }

        /// <summary>
        /// Leaves bezier mode and records an UndoSwitchBezierView naming this panel and the clicked
        /// button, so the view switch becomes an undoable step.
        /// </summary>
        private void OnEditModeBtnClick(object sender, RoutedEventArgs e)
        {
            _isBezierMode = false;
            RefreshMiddleButton();
            UndoUtils.Add(new UndoSwitchBezierView()
            {
                OwnerUIParts = this,
                TriggerUIParts = sender,
            });
        }

        /// <summary>
        /// Mirror of OnEditModeBtnClick: it enters bezier mode, updates the middle button and
        /// records the same kind of undo entry.
        /// </summary>
        private void OnSmoothModeBtnClick(object sender, RoutedEventArgs e)
        {
            _isBezierMode = true;
            RefreshMiddleButton();
            UndoUtils.Add(new UndoSwitchBezierView()
            {
                OwnerUIParts = this,
                TriggerUIParts = sender,
            });
        }

        /// <summary>
        /// Returns the WarpData entry stored on the model object for _projectId, creating any
        /// missing containers and the entry itself, so callers edit the stored instance in place.
        /// For an FmpOutput it uses the first adjust info and history slot 0. For a ProjectorObject
        /// it uses the history slot at GeoSaveInIndex. If the object is missing or of another type,
        /// the returned instance is new and not attached to anything.
        /// </summary>
        private WarpAdjustData GetGeoWarpAdjData()
        {
            WarpAdjustData warpAdjustData = new WarpAdjustData();
            var projectorObject = IIAController.Controller.MasterDataManager.Default.GetObject(this._projectId);
            if (projectorObject != null)
            {
                if (projectorObject is Model.FmpOutput fmpObject)
                {
                    //FmpOutputから微調整データを取得
                    if (fmpObject.FmpAdjustInfoList.Count == 0)
                    {
                        // An output without adjust info gets one here, so ElementAt(0) below
                        // always finds an element.
                        FmpAdjustInformation fmpAdjustInfo = new FmpAdjustInformation();
                        fmpObject.FmpAdjustInfoList.Add(fmpAdjustInfo);
                    }

                    // Only a null entry in slot 0 is replaced; the history list must already have
                    // that slot.
                    if (fmpObject.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                    {
                        fmpObject.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                    }

                    bool isWarpAdjustDataOn = false;
                    // The first entry typed WarpData wins; any later WarpData entries in the same
                    // list are ignored.
                    foreach (AdjustData adjustData in fmpObject.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        if (adjustData.AdjustDataType == AdjustDataTypes.WarpData) 
                        {
                            warpAdjustData = (WarpAdjustData)adjustData;
                            isWarpAdjustDataOn = true;
                            break;
                        }
                    }

                    // No WarpData entry was found, so the fresh instance is tagged and added. A
                    // second call then finds and returns this same object.
                    if (!isWarpAdjustDataOn)
                    {
                        warpAdjustData.AdjustDataType = AdjustDataTypes.WarpData;
                        fmpObject.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(warpAdjustData);
                    }
                }
                else if (projectorObject is Model.ProjectorObject projectorModelObject)
                {
                    //ProjectorObjectから微調整データを取得
                    if (projectorModelObject.AdjustInfo.WarpHistoryList[projectorModelObject.AdjustInfo.GeoSaveInIndex] == null)
                    {
                        projectorModelObject.AdjustInfo.WarpHistoryList[projectorModelObject.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                    }
                    bool isWarpAdjustDataOn = false;
                    foreach (AdjustData adjustData in projectorModelObject.AdjustInfo.WarpHistoryList[projectorModelObject.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                    {
                        if (adjustData.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            warpAdjustData = (WarpAdjustData)adjustData;
                            isWarpAdjustDataOn = true;
                            break;
                        }
                    }

                    if (!isWarpAdjustDataOn)
                    {
                        warpAdjustData.AdjustDataType = AdjustDataTypes.WarpData;
                        projectorModelObject.AdjustInfo.WarpHistoryList[projectorModelObject.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(warpAdjustData);
                    }
                }
            }
            return warpAdjustData;
        }

        /// <summary>
        /// プロジェクター縦横比に従った設定を行う 
        /// </summary>
        /// <param name="aspectType">0:Default 1:21:9 2:17:9 3:16:9 4:16:10 5:4:3</param>
        public void ResetByAspectRatio(int aspectType)
        {
            // Fits the largest rectangle of the chosen aspect into the projector screen, centres
            // it, and reinitialises the grid on it. Case 0 and unknown values keep the screen's
            // own proportions, so the rectangle fills the screen.
            double horAspect = pjScreenWidth;
            double verAspect = pjScreenHeight;
            _optionAspectType = aspectType;
            switch (aspectType)
            {
                case 0: break;
                case 1:
                    {
                        horAspect = 21;
                        verAspect = 9;
                        break;
                    }
                case 2:
                    {
                        horAspect = 17;
                        verAspect = 9;
                        break;
                    }
                case 3:
                    {
                        horAspect = 16;
                        verAspect = 9;
                        break;
                    }
                case 4:
                    {
                        horAspect = 16;
                        verAspect = 10;
                        break;
                    }
                case 5:
                    {
                        horAspect = 4;
                        verAspect = 3;
                        break;
                    }
                default: break;
            }
            // The fit starts at full width and falls back to full height when the height would
            // overflow. For a 1920x1200 screen, 16:9 gives 1920/16*9 = 1080 high, which fits, so
            // the rectangle is 1920x1080. 4:3 gives 1440 high, which overflows, so height becomes
            // 1200 and width 1200/3*4 = 1600.
            pjScreenWidthAspect = pjScreenWidth;
            pjScreenHeightAspect = pjScreenWidth / horAspect * verAspect;
            if (pjScreenHeightAspect > pjScreenHeight)
            {
                pjScreenHeightAspect = pjScreenHeight;
                pjScreenWidthAspect = pjScreenHeight / verAspect * horAspect;
            }
            // Selection and bezier handles belong to the old grid layout, so they are dropped
            // before the grid lines are redrawn. SetOpePointScale then sizes the new handles to
            // the current zoom.
            selectedRectangles.Clear();
            selectedPoints.Clear();
            DeleteBezierOpePoint();
            DeleteOpeGridLine();
            DrawOpeGridLine();
            SetOpePointScale(_zoom);
             
            // Output and input frames are both the full screen, truncated to whole units; only the
            // offsets below carry the aspect rectangle.
            RmiaUnitSize frmOutSize, frmInSize;
            frmOutSize.HorSize = (int)pjScreenWidth;
            frmOutSize.VerSize = (int)pjScreenHeight;
            frmInSize = frmOutSize;
            RmiaUnitSize guidLnGridSize, opeGridSize, dispGridSize;
            guidLnGridSize.HorSize = guideLineGridHorCount;
            guidLnGridSize.VerSize = guideLineGridVerCount;
            dispGridSize.HorSize = dispGridHorCount;
            dispGridSize.VerSize = dispGridVerCount;
            opeGridSize.HorSize = dispOpeHorGridCount;
            opeGridSize.VerSize = dispOpeVerGridCount;
            // The offsets centre the aspect rectangle in the screen. With 1920x1200 at 4:3, X
            // offset = (1920-1600)/2 = 160 and Y offset = 0; at 16:9, X = 0 and Y = (1200-1080)/2
            // = 60.
            _gridCalcNative.GridManager_SetParamWithOffset(_gridCalcHandle,
                                           ref frmOutSize,
                                           ref frmInSize,
                                           ref guidLnGridSize,
                                           ref opeGridSize,
                                           ref dispGridSize,
                                           overViewSize,
                                           overViewSize,
                                           (pjScreenWidth - pjScreenWidthAspect) / 2.0,
                                           (pjScreenHeight - pjScreenHeightAspect) / 2.0);
            // Points are recomputed from the new parameters before the warp data is sent and the
            // coordinates are shown, so both use the reset grid.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
            viewModel.SendGeoWarpData();
            ShowCoordinate();
        }


        /// <summary>
        /// 出力機器IDから、接続しているFmpコントローラを取得する。
        /// </summary>
        /// <param name="outputObjectId"></param>
        /// <returns></returns>
        public FmpController GetFmpControllerByOutput(string outputObjectId)
        {
            // If the output or its parent can't be found, the new FmpController made here is
            // returned. Otherwise the manager's lookup result is returned via an as cast, which is
            // null when the result is not an FmpController.
            FmpController fmpController = new FmpController();
            var outputObject = IIAController.Controller.MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;
            if (outputObject != null)
            {
                var fmpObject = IIAController.Controller.MasterDataManager.Default.GetObject(outputObject.ParentId) as FmpObject;
                if (fmpObject != null)
                {
                    fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmpObject.ObjId) as FmpController;
                }
            }
            return fmpController;
        }

        /// <summary>
        /// fmpOutputの親における、何番目の出力であるのかを取得する。
        /// </summary>
        /// <param name="outputObjectId">fmp出力機器のオブジェクトID</param>
        /// <returns>0スタートの何番目の出力であるのか。取得できなかった場合、-1　を返却</returns>
        public int GetFmpOutputIndex(string outputObjectId)
        {
            // Compares the id against the parent's FmpOutputs for the first OutputNum entries. For
            // outputs [A, B, C], asking for B gives 1; an unknown output, a missing parent or no
            // match gives -1.
            int outputIndex = -1;
            var outputObject = IIAController.Controller.MasterDataManager.Default.GetObject(outputObjectId) as FmpOutput;
            if (outputObject != null)
            {
                var fmpObject = IIAController.Controller.MasterDataManager.Default.GetObject(outputObject.ParentId) as FmpObject;
                if (fmpObject != null)
                {
                    for (int i = 0; i < fmpObject.OutputNum; i++)
                    {
                        if (fmpObject.FmpOutputs[i] == outputObjectId)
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
        /// Public pass-through to the view model; it does nothing while viewModel is null.
        /// </summary>
        public void SendGeoWarpData()
        {
            if (this.viewModel != null)
            {
                this.viewModel.SendGeoWarpData();
            }
        }

        /// <summary>
        /// With either Shift key held, the wheel scrolls sideways and the vertical position is
        /// reapplied unchanged. The event is not marked handled.
        /// </summary>
        private void Sketchpad_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) ||
                Keyboard.IsKeyDown(Key.RightShift))
            {
                // Delta is an int, so the division truncates: a notch of 120 gives 24, negated to
                // -24, so wheel-up scrolls left.
                double amount = e.Delta / 5;
                amount = (-1.0) * (amount);

                double X = mainsv.HorizontalOffset + amount;
                mainsv.ScrollToHorizontalOffset(X);
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
            }
        }

        /// <summary>
        /// Polls every 100 ms until the page unloads or the application exits, blocking whichever
        /// thread runs it. Each time _isUpdateCursor is set, it clears the flag and changes
        /// CursorSelect by a tiny amount so the property receives a new value.
        /// </summary>
        private void ProcessShowCursor()
        {
            while (this._isPageLoaded && !Utilities.Utilities.IsExit)
            {
                if (this._isUpdateCursor)
                {
                    // The flag is cleared before acting, so several requests within one poll
                    // collapse into one update.
                    this._isUpdateCursor = false;
                    this.viewModel.CursorSelect += 0.0000001;
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Polls every 10 ms until the page unloads or the application exits, and turns each raised
        /// _isSendToUnity flag into one SendToUnity call.
        /// </summary>
        private void UploadDataProcess()
        {
            while (this._isPageLoaded && !Utilities.Utilities.IsExit)
            {
                if (this._isSendToUnity)
                {
                    // The flag is cleared before the 500 ms wait. Requests during the wait set it
                    // again and cause one more send on the next pass, and requests before the flag
                    // is seen merge into one send.
                    this._isSendToUnity = false;
                    Thread.Sleep(500);
                    this.viewModel.SendToUnity();
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// 判断两条线段是否相交
        /// </summary>
        /// <param name="point1">线段1起点</param>
        /// <param name="point2">线段1终点</param>
        /// <param name="point3">线段2起点</param>
        /// <param name="point4">线段2终点</param>
        /// <returns>true:相交 false:不相交</returns>
        private bool IsLineSegmentIntersects(Point point1, Point point2, Point point3, Point point4)
        {
            // Point is a struct, so these edits change only local copies. A zero-length second
            // segment is widened into a 10-unit diagonal around the point so that it can be hit.
            if (point3 == point4)
            {
                point3.X -= 5;
                point3.Y -= 5;
                point4.X += 5;
                point4.Y += 5;
            }

            // Standard straddle test: each segment's ends must lie on opposite sides of the
            // other's line. A product of zero passes, so touching an end counts as intersecting.
            double d1 = CrossProduct(point1, point2, point3);
            double d2 = CrossProduct(point1, point2, point4);
            double d3 = CrossProduct(point3, point4, point1);
            double d4 = CrossProduct(point3, point4, point2);

            if (d1 * d2 <= 0 && d3 * d4 <= 0)
            {
                return true;
            }

            // For a point input, the first test used the diagonal (x-5,y-5) to (x+5,y+5), and this
            // shift gives the other diagonal (x+5,y-5) to (x-5,y+5), an X-shaped hit area. The
            // shift also runs for ordinary segments, testing a second segment whose ends are moved
            // 10 units in opposite X directions.
            point3.X += 10;
            point4.X -= 10;
            double d10 = CrossProduct(point1, point2, point3);
            double d20 = CrossProduct(point1, point2, point4);
            double d30 = CrossProduct(point3, point4, point1);
            double d40 = CrossProduct(point3, point4, point2);

            if (d10 * d20 <= 0 && d30 * d40 <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 计算叉积
        /// </summary>
        /// <param name="p1">点1</param>
        /// <param name="p2">点2</param>
        /// <param name="p3">点3</param>
        /// <returns>叉积</returns>
        private double CrossProduct(Point p1, Point p2, Point p3)
        {
            // Z part of (p2-p1) x (p3-p1); its sign tells which side of the line p1-p2 p3 lies on,
            // and zero means collinear. For p1 (0,0), p2 (1,0), p3 (0,1): 1*1 - 0*0 = 1.
            return  (p2.X - p1.X) * (p3.Y - p1.Y) - (p3.X - p1.X) * (p2.Y - p1.Y);
        }

        /// <summary>
        /// Mirrors the grid top to bottom. When _geoAdjMode is 0, only the selected points' indices
        /// go to MirrorVer, with no distances. Otherwise each row is paired with its mirror row in
        /// the same column. Unselected points copy the partner's handles reflected, and selected
        /// points get an index and distance entry instead.
        /// </summary>
        private void mirrorVertical_MouseDown(object sender, RoutedEventArgs e)
        {
            List<RmiaPosition2D> moveIndex = new List<RmiaPosition2D>();
            List<RmiaPosition2D> moveDistence = new List<RmiaPosition2D>();

            if (_geoAdjMode == 0)
            {
                for (int j = 0; j < selectedRectangles.Count; j++)
                {
                    RmiaPosition2D idx;
                    idx.X = selectedRectangles[j].HorIdx;
                    idx.Y = selectedRectangles[j].VerIdx;
                    moveIndex.Add(idx);
                }
            }
            else
            {
                // Points are stored row by row with dispOpeHorGridCount+1 per row. The outer bound
                // reaches the middle row: with 4 cells (5 rows) rows 0..2 run and row 2 pairs with
                // itself. With 3 cells (4 rows) row 2 would pair with row 1, which the break below
                // stops.
                for (int verIdx = 0; verIdx <= ((dispOpeVerGridCount + 1) / 2); verIdx++)
                {
                    for (int horIdx = 0; horIdx <= dispOpeHorGridCount; horIdx++)
                    {
                        int fromIdx = verIdx * (dispOpeHorGridCount + 1) + horIdx;
                        int toIdx = (dispOpeVerGridCount - verIdx) * (dispOpeHorGridCount + 1) + horIdx;
                        // The pair has already been handled from the other side. The row is the
                        // same for every column, so the inner loop ends at once.
                        if (fromIdx > toIdx)
                        {
                            break;
                        }
                        else if (fromIdx == toIdx)
                        {
                            var fromRect = geoGridRectangles[fromIdx];
                            if (selectedRectangles.Contains(fromRect))
                            {
                                RmiaPosition2D idx;
                                idx.X = fromRect.HorIdx;
                                idx.Y = fromRect.VerIdx;
                                moveIndex.Add(idx);
                                RmiaPosition2D distance;
                                distance.X = 0;
                                // A selected point on the middle row reflects onto itself, so its
                                // move is twice its offset Y, with no horizontal move.
                                distance.Y = 2 * fromRect.GetOffSetPosition().Y;
                                moveDistence.Add(distance);
                            }
                            else
                            {
                                RectIntersection tmpValues = new RectIntersection();
                                tmpValues.BezierOpePointBottom = fromRect.BezierOpePointBottom;
                                tmpValues.BezierOpePointTop = fromRect.BezierOpePointTop;
                                tmpValues.BezierOpePointRight = fromRect.BezierOpePointRight;
                                tmpValues.BezierOpePointLeft = fromRect.BezierOpePointLeft;
                                // Y is reflected across the canvas middle, whose height is the
                                // screen plus overViewSize on both sides. With height 1080 and
                                // overViewSize 100, y 200 becomes 1280-200 = 1080. Top and bottom
                                // handles swap, because reflection turns one into the other.
                                fromRect.BezierOpePointBottom = new Point(tmpValues.BezierOpePointTop.X, pjScreenHeight + 2 * overViewSize - tmpValues.BezierOpePointTop.Y);
                                fromRect.BezierOpePointTop = new Point(tmpValues.BezierOpePointBottom.X, pjScreenHeight + 2 * overViewSize - tmpValues.BezierOpePointBottom.Y);
                                fromRect.BezierOpePointRight = new Point(tmpValues.BezierOpePointRight.X, pjScreenHeight + 2 * overViewSize - tmpValues.BezierOpePointRight.Y);
                                fromRect.BezierOpePointLeft = new Point(tmpValues.BezierOpePointLeft.X, pjScreenHeight + 2 * overViewSize - tmpValues.BezierOpePointLeft.Y);
                            }
                        }
                        else
                        {
                            var fromRect = geoGridRectangles[fromIdx];
                            var toRect = geoGridRectangles[toIdx];
                            // Snapshot of fromRect's state before it is overwritten, so toRect
                            // below receives from's original values, not the ones just copied from
                            // toRect.
                            RectIntersection tmpValues = new RectIntersection();
                            tmpValues.Selected = fromRect.Selected;
                            tmpValues.IsBezierEnable = fromRect.IsBezierEnable;
                            tmpValues.BezierOpePointBottom = fromRect.BezierOpePointBottom;
                            tmpValues.BezierOpePointTop = fromRect.BezierOpePointTop;
                            tmpValues.BezierOpePointRight = fromRect.BezierOpePointRight;
                            tmpValues.BezierOpePointLeft = fromRect.BezierOpePointLeft;

                            if (!selectedRectangles.Contains(fromRect))
                            {
                                // The canvas shows an Ellipse for bezier-enabled points and a
                                // Rectangle otherwise, so the shape is swapped when the copied
                                // flag differs from the current one.
                                if (!fromRect.IsBezierEnable && toRect.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(fromRect.Rectangle);
                                    gridCanvas.AddChild(fromRect.Ellipse);
                                }
                                else if (fromRect.IsBezierEnable && !toRect.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(fromRect.Ellipse);
                                    gridCanvas.AddChild(fromRect.Rectangle);
                                }
                                fromRect.IsBezierEnable = toRect.IsBezierEnable;
                                fromRect.BezierOpePointBottom = new Point(toRect.BezierOpePointTop.X, pjScreenHeight + 2 * overViewSize - toRect.BezierOpePointTop.Y);
                                fromRect.BezierOpePointTop = new Point(toRect.BezierOpePointBottom.X, pjScreenHeight + 2 * overViewSize - toRect.BezierOpePointBottom.Y);
                                fromRect.BezierOpePointRight = new Point(toRect.BezierOpePointRight.X, pjScreenHeight + 2 * overViewSize - toRect.BezierOpePointRight.Y);
                                fromRect.BezierOpePointLeft = new Point(toRect.BezierOpePointLeft.X, pjScreenHeight + 2 * overViewSize - toRect.BezierOpePointLeft.Y);
                            }
                            else
                            {
                                RmiaPosition2D idx;
                                idx.X = fromRect.HorIdx;
                                idx.Y = fromRect.VerIdx;
                                moveIndex.Add(idx);
                                RmiaPosition2D distance;
                                // Distance from this point's centre to the reflected centre of its
                                // partner, for MirrorVer to apply. Selected points keep their own
                                // handles here.
                                distance.X = GetCenterPoint(fromRect.Rectangle).X - GetCenterPoint(toRect.Rectangle).X;
                                distance.Y = GetCenterPoint(fromRect.Rectangle).Y - (pjScreenHeight + 2 * overViewSize - GetCenterPoint(toRect.Rectangle).Y);
                                moveDistence.Add(distance);
                            }

                            // Same update in the other direction, using the snapshot of fromRect
                            // taken before it changed.
                            if (!selectedRectangles.Contains(toRect))
                            {
                                if (!toRect.IsBezierEnable && tmpValues.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(toRect.Rectangle);
                                    gridCanvas.AddChild(toRect.Ellipse);
                                }
                                else if (toRect.IsBezierEnable && !tmpValues.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(toRect.Ellipse);
                                    gridCanvas.AddChild(toRect.Rectangle);
                                }

                                toRect.IsBezierEnable = tmpValues.IsBezierEnable;
                                toRect.BezierOpePointBottom = new Point(tmpValues.BezierOpePointTop.X, pjScreenHeight + 2 * overViewSize - tmpValues.BezierOpePointTop.Y);
                                toRect.BezierOpePointTop = new Point(tmpValues.BezierOpePointBottom.X, pjScreenHeight + 2 * overViewSize - tmpValues.BezierOpePointBottom.Y);
                                toRect.BezierOpePointRight = new Point(tmpValues.BezierOpePointRight.X, pjScreenHeight + 2 * overViewSize - tmpValues.BezierOpePointRight.Y);
                                toRect.BezierOpePointLeft = new Point(tmpValues.BezierOpePointLeft.X, pjScreenHeight + 2 * overViewSize - tmpValues.BezierOpePointLeft.Y);
                            }
                            else
                            {
                                RmiaPosition2D idx;
                                idx.X = toRect.HorIdx;
                                idx.Y = toRect.VerIdx;
                                moveIndex.Add(idx);
                                RmiaPosition2D distance;
                                distance.X = GetCenterPoint(toRect.Rectangle).X - GetCenterPoint(fromRect.Rectangle).X;
                                distance.Y = GetCenterPoint(toRect.Rectangle).Y - (pjScreenHeight + 2 * overViewSize - GetCenterPoint(fromRect.Rectangle).Y);
                                moveDistence.Add(distance);
                            }
                        }
                    }
                }

            }

            MirrorVer(moveIndex, moveDistence);
        }

        /// <summary>
        /// Horizontal counterpart of mirrorVertical_MouseDown. It pairs columns within each row and
        /// reflects X across pjScreenWidth + 2 * overViewSize, then hands the selected points'
        /// indices and distances to MirrorHor.
        /// </summary>
        private void mirrorHorizontal_MouseDown(object sender, RoutedEventArgs e)
        {
            List<RmiaPosition2D> moveIndex = new List<RmiaPosition2D>();
            List<RmiaPosition2D> moveDistence = new List<RmiaPosition2D>();

            if (_geoAdjMode == 0)
            {
                for (int j = 0; j < selectedRectangles.Count; j++)
                {
                    RmiaPosition2D idx;
                    idx.X = selectedRectangles[j].HorIdx;
                    idx.Y = selectedRectangles[j].VerIdx;
                    moveIndex.Add(idx);
                }
            }
            else
            {
                // Column horIdx pairs with column dispOpeHorGridCount - horIdx in the same row.
                // With 3 cells, columns 0-3 and 1-2 pair; at column 2, fromIdx exceeds toIdx on
                // the first row and the break ends the pass.
                for (int horIdx = 0; horIdx <= ((dispOpeHorGridCount + 1) / 2); horIdx++)
                {
                    for (int verIdx = 0; verIdx <= dispOpeVerGridCount; verIdx++)
                    {
                        int fromIdx = verIdx * (dispOpeHorGridCount + 1) + horIdx;
                        int toIdx = verIdx * (dispOpeHorGridCount + 1) + dispOpeHorGridCount - horIdx;
                        if (fromIdx > toIdx)
                        {
                            break;
                        }
                        else if (fromIdx == toIdx)
                        {
                            var fromRect = geoGridRectangles[fromIdx];
                            if (selectedRectangles.Contains(fromRect))
                            {
                                RmiaPosition2D idx;
                                idx.X = fromRect.HorIdx;
                                idx.Y = fromRect.VerIdx;
                                moveIndex.Add(idx);
                                RmiaPosition2D distance;
                                // A middle-column point reflects onto itself, so its move is twice
                                // its offset X, with no vertical move.
                                distance.X = 2 * fromRect.GetOffSetPosition().X;
                                distance.Y = 0;
                                moveDistence.Add(distance);
                            }
                            else
                            {
                                var tmpValues = new RectIntersection();
                                tmpValues.BezierOpePointBottom = fromRect.BezierOpePointBottom;
                                tmpValues.BezierOpePointTop = fromRect.BezierOpePointTop;
                                tmpValues.BezierOpePointRight = fromRect.BezierOpePointRight;
                                tmpValues.BezierOpePointLeft = fromRect.BezierOpePointLeft;
                                // Horizontal reflection keeps top and bottom in their roles but
                                // swaps left and right, the reverse of the vertical mirror.
                                fromRect.BezierOpePointBottom = new Point(pjScreenWidth + 2 * overViewSize - tmpValues.BezierOpePointBottom.X, tmpValues.BezierOpePointBottom.Y);
                                fromRect.BezierOpePointTop = new Point(pjScreenWidth + 2 * overViewSize - tmpValues.BezierOpePointTop.X, tmpValues.BezierOpePointTop.Y);
                                fromRect.BezierOpePointRight = new Point(pjScreenWidth + 2 * overViewSize - tmpValues.BezierOpePointLeft.X, tmpValues.BezierOpePointLeft.Y);
                                fromRect.BezierOpePointLeft = new Point(pjScreenWidth + 2 * overViewSize - tmpValues.BezierOpePointRight.X, tmpValues.BezierOpePointRight.Y);
                            }
                        }
                        else
                        {
                            // Snapshot taken before fromRect changes, as in the vertical mirror,
                            // so toRect gets fromRect's original values.
                            RectIntersection tmpValues = new RectIntersection();
                            var fromRect = geoGridRectangles[fromIdx];
                            var toRect = geoGridRectangles[toIdx];
                            tmpValues.Selected = fromRect.Selected;
                            tmpValues.IsBezierEnable = fromRect.IsBezierEnable;
                            tmpValues.BezierOpePointBottom = fromRect.BezierOpePointBottom;
                            tmpValues.BezierOpePointTop = fromRect.BezierOpePointTop;
                            tmpValues.BezierOpePointRight = fromRect.BezierOpePointRight;
                            tmpValues.BezierOpePointLeft = fromRect.BezierOpePointLeft;

                            if (!selectedRectangles.Contains(fromRect))
                            {
                                if (!fromRect.IsBezierEnable && toRect.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(fromRect.Rectangle);
                                    gridCanvas.AddChild(fromRect.Ellipse);
                                }
                                else if (fromRect.IsBezierEnable && !toRect.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(fromRect.Ellipse);
                                    gridCanvas.AddChild(fromRect.Rectangle);
                                }
                                fromRect.IsBezierEnable = toRect.IsBezierEnable;
                                fromRect.BezierOpePointBottom = new Point(pjScreenWidth + 2 * overViewSize - toRect.BezierOpePointBottom.X, toRect.BezierOpePointBottom.Y);
                                fromRect.BezierOpePointTop = new Point(pjScreenWidth + 2 * overViewSize - toRect.BezierOpePointTop.X, toRect.BezierOpePointTop.Y);
                                fromRect.BezierOpePointRight = new Point(pjScreenWidth + 2 * overViewSize - toRect.BezierOpePointLeft.X, toRect.BezierOpePointLeft.Y);
                                fromRect.BezierOpePointLeft = new Point(pjScreenWidth + 2 * overViewSize - toRect.BezierOpePointRight.X, toRect.BezierOpePointRight.Y);
                            }
                            else
                            {
                                RmiaPosition2D idx;
                                idx.X = fromRect.HorIdx;
                                idx.Y = fromRect.VerIdx;
                                moveIndex.Add(idx);
                                RmiaPosition2D distance;
                                // Only X is reflected here; Y is the plain difference between the
                                // two centres in the same row.
                                distance.X = GetCenterPoint(fromRect.Rectangle).X - (pjScreenWidth + 2 * overViewSize - GetCenterPoint(toRect.Rectangle).X);
                                distance.Y = GetCenterPoint(fromRect.Rectangle).Y - GetCenterPoint(toRect.Rectangle).Y;
                                moveDistence.Add(distance);
                            }

                            // Unselected toRect takes fromRect's snapshot reflected; a selected
                            // toRect gets an index and distance entry instead.
                            if (!selectedRectangles.Contains(toRect))
                            {
                                if (!toRect.IsBezierEnable && tmpValues.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(toRect.Rectangle);
                                    gridCanvas.AddChild(toRect.Ellipse);
                                }
                                else if (toRect.IsBezierEnable && !tmpValues.IsBezierEnable)
                                {
                                    gridCanvas.RemoveChild(toRect.Ellipse);
                                    gridCanvas.AddChild(toRect.Rectangle);
                                }
                                toRect.IsBezierEnable = tmpValues.IsBezierEnable;
                                toRect.BezierOpePointBottom = new Point(pjScreenWidth + 2 * overViewSize - tmpValues.BezierOpePointBottom.X, tmpValues.BezierOpePointBottom.Y);
                                toRect.BezierOpePointTop = new Point(pjScreenWidth + 2 * overViewSize - tmpValues.BezierOpePointTop.X, tmpValues.BezierOpePointTop.Y);
                                toRect.BezierOpePointRight = new Point(pjScreenWidth + 2 * overViewSize - tmpValues.BezierOpePointLeft.X, tmpValues.BezierOpePointLeft.Y);
                                toRect.BezierOpePointLeft = new Point(pjScreenWidth + 2 * overViewSize - tmpValues.BezierOpePointRight.X, tmpValues.BezierOpePointRight.Y);
                            }
                            else
                            {
                                RmiaPosition2D idx;
                                idx.X = toRect.HorIdx;
                                idx.Y = toRect.VerIdx;
                                moveIndex.Add(idx);
                                RmiaPosition2D distance;
                                distance.X = GetCenterPoint(toRect.Rectangle).X - (pjScreenWidth + 2 * overViewSize - GetCenterPoint(fromRect.Rectangle).X);
                                distance.Y = GetCenterPoint(toRect.Rectangle).Y - GetCenterPoint(fromRect.Rectangle).Y;
                                moveDistence.Add(distance);
                            }
                        }
                    }
                }
            }

            MirrorHor(moveIndex, moveDistence);
        }

        /// <summary>
        /// The message argument isn't read. Bezier point info is stored in addition to the warp
        /// data only when _geoAdjMode is 1.
        /// </summary>
        private void storeLastWarpData(String msg)
        {
            StoreLastWarpData();
            if (_geoAdjMode == 1) {
                StoreLastBezierPointInfo();
            }
        }

        /// <summary>
        /// Undo and redo are delegated to UndoUtils, which replays its recorded entries, such as
        /// the UndoSwitchBezierView entries added by the mode buttons.
        /// </summary>
        private void OnUndoBtnClick(object sender, RoutedEventArgs e)
        {
            UndoUtils.Undo();
        }

        private void OnRedoBtnClick(object sender, RoutedEventArgs e)
        {
            UndoUtils.Redo();
        }

        /// <summary>
        /// Undoの履歴を取得する
        /// </summary>
        /// <param name="isOld">時点をオフセット調整前にするならTrue</param>
        private void CollectUndoPointsInfo(UndoGeoWarpDataBase undoHistory, bool isOld)
        {
            // A null history is ignored, so callers may pass an optional entry.
            if (undoHistory == null)
            {
                return;
            }

            // One slot per guide-line grid point: with 8x6 guide cells this is 9*7 = 63 positions,
            // filled by the native manager. A new array is made on each call, so the Old and New
            // snapshots never share a buffer.
            RmiaPosition2D[] testTempRealGridData = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];

            _gridCalcNative.GridManager_GetGeometryGridData(_gridCalcHandle, testTempRealGridData);
            
            // The same capture fills either the Old or the New fields, so one undo entry is meant
            // to be filled by two calls: one with isOld true and one with isOld false.
            if (isOld)
            {
                undoHistory.OldRealGridData = testTempRealGridData;
                undoHistory.OldOptGridRectangles = CloneRectList(geoGridRectangles);
                undoHistory.OldSelectedRectangles = CloneRectList(selectedRectangles);
                undoHistory.OldBezierOpePointIdx = _bezierOpePointIdx;
            }
            else
            {
                undoHistory.NewRealGridData = testTempRealGridData;
                undoHistory.NewOptGridRectangles = CloneRectList(geoGridRectangles);
                undoHistory.NewSelectedRectangles = CloneRectList(selectedRectangles);
                undoHistory.NewBezierOpePointIdx = _bezierOpePointIdx;
            }
        }
    }
}
