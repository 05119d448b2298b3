/*
 * Mirrors the projector geometry grid horizontally and saves and restores grid state for undo and
 * redo. CollectUndoPointsInfo fills either the Old or the New side of a history object with the
 * native grid data, cloned copies of geoGridRectangles and selectedRectangles, and
 * _bezierOpePointIdx. OnUndoCallback handles only history messages owned by this page and
 * dispatches on their type. In basic mode (_geoAdjMode 0) a point move is undone by restoring the
 * selection and replaying a mouse drag. In detail mode the saved clones are copied back into the
 * live grid objects and the grid data is sent back to the view model. Selection must be rebuilt
 * before the drag replay or the handle highlight, because both read selectedRectangles.
 */
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Projector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using static LorviZa.Service.IIAGridCalcNative;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// メッシュバリューパネルの表示クラスです。
    /// </summary>
    public partial class ProjectorGeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// 左右反転イベント
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void mirrorHorizontal_MouseDown(object sender, RoutedEventArgs e)
        {
            // hisMarkPoint holds grid indices (X = HorIdx, Y = VerIdx) of selected points.
            // hisMovePoint holds one displacement per mark, in the same order, and is filled only
            // in detail mode. Both lists are handed to MirrorHor at the end.
            List<RmiaPosition2D> hisMarkPoint = new List<RmiaPosition2D>();
            List<RmiaPosition2D> hisMovePoint = new List<RmiaPosition2D>();

            // Basic mode records only the indices of the selected points and changes no Bezier
            // data here, so hisMovePoint stays empty.
            if (_geoAdjMode == 0) // 基本補正モード
            {
                // 左右反転
                for (int i = 0; i < selectedRectangles.Count; i++)
                {
                    RmiaPosition2D hisMark = new RmiaPosition2D();
                    hisMark.X = selectedRectangles[i].HorIdx;
                    hisMark.Y = selectedRectangles[i].VerIdx;
                    hisMarkPoint.Add(hisMark);
                }
            }
            else // 詳細補正モード
            {
                // 左右反転（ベジェ情報も左右反転）
                for (int hIdx = 0; hIdx <= (dispOpeHorGridCount + 1) / 2; hIdx++)
                {
                    // The outer loop walks columns from the left edge to the middle. Each column
                    // hIdx is paired with its mirror column in the same row.
                    for (int vIdx = 0; vIdx <= dispOpeVerGridCount; vIdx++)
                    {
                        // Grid points are stored row by row, with H + 1 points per row, where H is
                        // dispOpeHorGridCount. For example, with H = 4 and vIdx = 1, hIdx 1 gives
                        // srcIndex 6 and dstIndex 8.
                        int srcIndex = vIdx * (dispOpeHorGridCount + 1) + hIdx;
                        int dstIndex = vIdx * (dispOpeHorGridCount + 1) + dispOpeHorGridCount - hIdx;
                        // The outer loop can go one column past the middle. With H = 3 (four
                        // columns) it reaches hIdx 2, giving src 2 and dst 1. That pair was
                        // already swapped as 1↔2, so the column is skipped. The test does not
                        // depend on vIdx, so breaking here skips the whole column.
                        if (srcIndex > dstIndex)
                        {
                            break;
                        }
                        else if (srcIndex == dstIndex) // 真中にある格子点を左右反転
                        {
                            // With an even H the middle column mirrors onto itself. For H = 4,
                            // hIdx 2 gives src == dst.
                            RectIntersection srcRect = geoGridRectangles[srcIndex];
                            if (selectedRectangles.Contains(srcRect))
                            {
                                RmiaPosition2D hisMark = new RmiaPosition2D();
                                hisMark.X = srcRect.HorIdx;
                                hisMark.Y = srcRect.VerIdx;
                                hisMarkPoint.Add(hisMark);

                                hisMark = new RmiaPosition2D();
                                // A point on the centre line moves only horizontally when
                                // mirrored, so its displacement is twice its offset X with no
                                // vertical part.
                                hisMark.X = 2 * (double)srcRect.GetOffSetPosition().X;
                                hisMark.Y = 0;
                                hisMovePoint.Add(hisMark);
                            }
                            else
                            {
                                // The old handles are copied first because Left and Right swap
                                // below, and the second assignment would otherwise read an
                                // already-mirrored value.
                                RectIntersection originRect = new RectIntersection();
                                originRect.BezierOpePointBottom = srcRect.BezierOpePointBottom;
                                originRect.BezierOpePointTop = srcRect.BezierOpePointTop;
                                originRect.BezierOpePointRight = srcRect.BezierOpePointRight;
                                originRect.BezierOpePointLeft = srcRect.BezierOpePointLeft;

                                // Each handle is reflected as x' = W − x, where W = pjScreenWidth
                                // + 2 × overViewSize, and Y is kept. For example, with W = 2000 a
                                // handle at x 700 moves to 1300.
                                srcRect.BezierOpePointBottom = new Point(pjScreenWidth + overViewSize * 2 - originRect.BezierOpePointBottom.X, originRect.BezierOpePointBottom.Y);
                                srcRect.BezierOpePointTop = new Point(pjScreenWidth + overViewSize * 2 - originRect.BezierOpePointTop.X, originRect.BezierOpePointTop.Y);
                                // Mirroring turns the left handle into the right one, so Right is
                                // taken from the old Left and Left from the old Right.
                                srcRect.BezierOpePointRight = new Point(pjScreenWidth + overViewSize * 2 - originRect.BezierOpePointLeft.X, originRect.BezierOpePointLeft.Y);
                                srcRect.BezierOpePointLeft = new Point(pjScreenWidth + overViewSize * 2 - originRect.BezierOpePointRight.X, originRect.BezierOpePointRight.Y);
                            }
                        }
                        else
                        {
                            RectIntersection srcRect = geoGridRectangles[srcIndex];
                            RectIntersection dstRect = geoGridRectangles[dstIndex];

                            // srcRect is overwritten below before dstRect reads it, so src's
                            // selection, Bezier flag and handles are saved here for the dst side.
                            RectIntersection srcOldRect = new RectIntersection();
                            srcOldRect.Selected = srcRect.Selected;
                            srcOldRect.IsBezierEnable = srcRect.IsBezierEnable;
                            srcOldRect.BezierOpePointBottom = srcRect.BezierOpePointBottom;
                            srcOldRect.BezierOpePointTop = srcRect.BezierOpePointTop;
                            srcOldRect.BezierOpePointRight = srcRect.BezierOpePointRight;
                            srcOldRect.BezierOpePointLeft = srcRect.BezierOpePointLeft;

                            // An unselected source point takes the mirrored Bezier state of its
                            // partner. A selected point is instead recorded for MirrorHor to move.
                            if (!selectedRectangles.Contains(srcRect))
                            {
                                // A point without Bezier handles is drawn as its Rectangle and one
                                // with handles as its Ellipse, so the canvas child is swapped
                                // whenever the flag changes.
                                if (!srcRect.IsBezierEnable && dstRect.IsBezierEnable) // ⽮形格⼦点 -> ベジェ制御点あり格子点に・・
                                {
                                    gridCanvas.RemoveChild(srcRect.Rectangle);
                                    gridCanvas.AddChild(srcRect.Ellipse);
                                }
                                else if (srcRect.IsBezierEnable && !dstRect.IsBezierEnable) // ベジェ制御点あり格子点 ⇒ ⽮形格⼦点に・・
                                {
                                    gridCanvas.RemoveChild(srcRect.Ellipse);
                                    gridCanvas.AddChild(srcRect.Rectangle);
                                }
                                srcRect.IsBezierEnable = dstRect.IsBezierEnable;
                                // Same reflection as for the middle column, applied to the
                                // partner's handles, with Left and Right swapped.
                                srcRect.BezierOpePointBottom = new Point(pjScreenWidth + overViewSize * 2 - dstRect.BezierOpePointBottom.X, dstRect.BezierOpePointBottom.Y);
                                srcRect.BezierOpePointTop = new Point(pjScreenWidth + overViewSize * 2 - dstRect.BezierOpePointTop.X, dstRect.BezierOpePointTop.Y);
                                srcRect.BezierOpePointRight = new Point(pjScreenWidth + overViewSize * 2 - dstRect.BezierOpePointLeft.X, dstRect.BezierOpePointLeft.Y);
                                srcRect.BezierOpePointLeft = new Point(pjScreenWidth + overViewSize * 2 - dstRect.BezierOpePointRight.X, dstRect.BezierOpePointRight.Y);
                            }
                            else
                            {
                                RmiaPosition2D hisMark = new RmiaPosition2D();
                                hisMark.X = srcRect.HorIdx;
                                hisMark.Y = srcRect.VerIdx;
                                hisMarkPoint.Add(hisMark);

                                hisMark = new RmiaPosition2D();
                                // The displacement is the current centre minus the partner's
                                // mirrored centre. For example, with W = 2000, a src centre X of
                                // 300 and a dst centre X of 1650, the target X is 350 and the move
                                // is −50. Y is the plain difference of the two centres.
                                hisMark.X = (GetCenterPoint(srcRect.Rectangle).X - (pjScreenWidth + overViewSize * 2 - GetCenterPoint(dstRect.Rectangle).X));
                                hisMark.Y = (GetCenterPoint(srcRect.Rectangle).Y - GetCenterPoint(dstRect.Rectangle).Y);
                                hisMovePoint.Add(hisMark);
                            }

                            if (!selectedRectangles.Contains(dstRect))
                            {
                                // The dst side reads srcOldRect, not srcRect, because srcRect may
                                // already hold the mirrored values written above.
                                if (!dstRect.IsBezierEnable && srcOldRect.IsBezierEnable) // ⽮形格⼦点 -> ベジェ制御点あり格子点に・・
                                {
                                    gridCanvas.RemoveChild(dstRect.Rectangle);
                                    gridCanvas.AddChild(dstRect.Ellipse);
                                }
                                else if (dstRect.IsBezierEnable && !srcOldRect.IsBezierEnable) // ベジェ制御点あり格子点 ⇒ ⽮形格⼦点に・・
                                {
                                    gridCanvas.RemoveChild(dstRect.Ellipse);
                                    gridCanvas.AddChild(dstRect.Rectangle);
                                }

                                dstRect.IsBezierEnable = srcOldRect.IsBezierEnable;
                                dstRect.BezierOpePointBottom = new Point(pjScreenWidth + overViewSize * 2 - srcOldRect.BezierOpePointBottom.X, srcOldRect.BezierOpePointBottom.Y);
                                dstRect.BezierOpePointTop = new Point(pjScreenWidth + overViewSize * 2 - srcOldRect.BezierOpePointTop.X, srcOldRect.BezierOpePointTop.Y);
                                dstRect.BezierOpePointRight = new Point(pjScreenWidth + overViewSize * 2 - srcOldRect.BezierOpePointLeft.X, srcOldRect.BezierOpePointLeft.Y);
                                dstRect.BezierOpePointLeft = new Point(pjScreenWidth + overViewSize * 2 - srcOldRect.BezierOpePointRight.X, srcOldRect.BezierOpePointRight.Y);
                            }
                            else
                            {
                                RmiaPosition2D hisMark = new RmiaPosition2D();
                                hisMark.X = dstRect.HorIdx;
                                hisMark.Y = dstRect.VerIdx;
                                hisMarkPoint.Add(hisMark);

                                hisMark = new RmiaPosition2D();
                                // srcRect.Rectangle is still valid here, because the src branch
                                // above changed only Bezier fields and shapes, not the rectangle's
                                // position.
                                hisMark.X = (GetCenterPoint(dstRect.Rectangle).X - (pjScreenWidth + overViewSize * 2 - GetCenterPoint(srcRect.Rectangle).X));
                                hisMark.Y = (GetCenterPoint(dstRect.Rectangle).Y - GetCenterPoint(srcRect.Rectangle).Y);
                                hisMovePoint.Add(hisMark);
                            }
                        }
                    }
                }
            }

            // Both modes end here, with the collected marks and displacements, which are empty
            // when nothing is selected.
            MirrorHor(hisMarkPoint, hisMovePoint);
        }

        /// <summary>
        /// 格子リストをコピー
        /// </summary>
        /// <param name="rects">格子リスト</param>
        List<RectIntersection> CloneRectList(List<RectIntersection> rects)
        {
            // Each entry is copied into a new RectIntersection, so later edits to the live grid do
            // not change a saved snapshot. An empty list gives an empty list.
            List<RectIntersection> destRects = new List<RectIntersection>();
            foreach (var rect in rects)
            {
                RectIntersection clone = new RectIntersection();
                CloneRect(rect, clone);
                destRects.Add(clone);
            }
            return destRects;
        }

        /// <summary>
        /// 格子をコピー
        /// </summary>
        /// <param name="srcRect">コピー元格子</param>
        /// <param name="destRect">コピー先格子</param>
        private RectIntersection CloneRect(RectIntersection srcRect, RectIntersection destRect)
        {
            // Copies selection, grid indices, origin, the canvas position and size of the
            // Rectangle, the Bezier flags and the four handles into an existing destRect, and
            // returns destRect. It serves both to take snapshots and to write them back into the
            // live objects.
            destRect.Selected = srcRect.Selected;
            destRect.HorIdx = srcRect.HorIdx;
            destRect.VerIdx = srcRect.VerIdx;
            destRect.OriLeft = srcRect.OriLeft;
            destRect.OriTop = srcRect.OriTop;

            // The position is copied through the Canvas attached properties, not through Width and
            // Height.
            destRect.Rectangle.SetValue(Canvas.LeftProperty, (double)srcRect.Rectangle.GetValue(Canvas.LeftProperty));
            destRect.Rectangle.SetValue(Canvas.TopProperty, (double)srcRect.Rectangle.GetValue(Canvas.TopProperty));
            destRect.Rectangle.Width = srcRect.Rectangle.Width;
            destRect.Rectangle.Height = srcRect.Rectangle.Height;

            destRect.IsBezierEnable = srcRect.IsBezierEnable;
            destRect.IsBezierOpePointSelected = srcRect.IsBezierOpePointSelected;

            // Point is a value type, so the new Point values share nothing with the source.
            destRect.BezierOpePointLeft = new Point(srcRect.BezierOpePointLeft.X, srcRect.BezierOpePointLeft.Y);
            destRect.BezierOpePointTop = new Point(srcRect.BezierOpePointTop.X, srcRect.BezierOpePointTop.Y);
            destRect.BezierOpePointRight = new Point(srcRect.BezierOpePointRight.X, srcRect.BezierOpePointRight.Y);
            destRect.BezierOpePointBottom = new Point(srcRect.BezierOpePointBottom.X, srcRect.BezierOpePointBottom.Y);

            return destRect;
        }


        /// <summary>
        /// 画面⾓位置調整、格⼦点リストをUndo用のヒストリに記録
        /// </summary>
        /// <param name="undoHistory"></param>
        /// <param name="isOld">Undo 情報のコピー</param>
        private void CollectUndoPointsInfo(UndoGeoWarpDataBase? undoHistory, bool isOld)
        {
            // A null history makes the call a no-op.
            if (undoHistory == null)
            {
                return;
            }

            // The array has one entry per guide-line grid point. For example, 3 vertical and 4
            // horizontal guide-line cells give 4 × 5 = 20 entries.
            RmiaPosition2D[] gridData = new RmiaPosition2D[(guideLineGridVerCount + 1) * (guideLineGridHorCount + 1)];
            // The native grid manager, identified by _gridCalcHandle, fills the array in place.
            _gridCalcNative.GridManager_GetGeometryGridData(_gridCalcHandle, gridData);
            // isOld selects the before-edit side of the history and false selects the after-edit
            // side. Each call replaces that side's data entirely.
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

        /// <summary>
        ///  Undo/Redo で　選択状態を復元
        /// </summary>
        /// <param name="historySelectedRect"></param>
        private void RestoreSelectedRect(List<RectIntersection> historySelectedRect)
        {
            // Both lists are rebuilt from scratch and kept parallel: selectedPoints[i] is the
            // centre of selectedRectangles[i].
            selectedRectangles.Clear();
            selectedPoints.Clear();
            // 選択状態を復元

            foreach (var rect in geoGridRectangles)
            {
                bool found = false;
                // History entries are clones, not the live objects, so a match is made on HorIdx
                // and VerIdx rather than by reference. Duplicate entries in the history select a
                // point only once.
                foreach (var select in historySelectedRect)
                {
                    if (rect.HorIdx == select.HorIdx && rect.VerIdx == select.VerIdx)
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    rect.Selected = true;
                    selectedRectangles.Add(rect);
                    // The centre comes from the live rectangle's current position, not from the
                    // saved clone.
                    selectedPoints.Add(GetCenterPoint(rect.Rectangle));
                }
                else
                {
                    rect.Selected = false;
                }
            }
            // The coordinate display is refreshed after the new selection is in place.
            ShowCoordinate();
        }

        /// <summary>
        ///  Undo/Redo で　ベジェ制御点選択状態を復元
        /// </summary>
        private void RestoreBezierOpePoint()
        {
            // A handle highlight is restored only when exactly one point is selected.
            if (selectedRectangles.Count != 1)
            {
                return;
            }

            // The colour used to highlight the selected Bezier handle.
            SolidColorBrush mySolidColorBrush = new SolidColorBrush(Color.FromRgb(0x75, 0xDE, 0xFF));
            var rect = selectedRectangles[0];
            if (rect.IsBezierEnable && rect.Selected)
            {
                if (_bezierOpePointIdx > 0)
                {
                    // The index maps to a handle: 1 is Left, 2 is Top, 3 is Right and 4 is Bottom.
                    // Any other positive value highlights no handle.
                    switch (_bezierOpePointIdx)
                    {
                        case 1:
                            _bezierOpePointLeft.Fill = mySolidColorBrush;
                            break;

                        case 2:
                            _bezierOpePointTop.Fill = mySolidColorBrush;
                            break;

                        case 3:
                            _bezierOpePointRight.Fill = mySolidColorBrush;
                            break;

                        case 4:
                            _bezierOpePointBottom.Fill = mySolidColorBrush;
                            break;

                        default:
                            // No bezier operation point selected.
                            break;
                    }
                    // For any positive index, including values above 4, the point's own rectangle
                    // is filled white.
                    rect.Rectangle.Fill = Brushes.White;
                }
            }
        }

        /// <summary>
        /// Undo/Redo で　基本補正情報（選択状態、格子点の移動）を復元
        /// (格子の再作成を除外して、格子の状態を戻す)
        /// </summary>
        /// <param name="history"></param>
        private void RestoreBasicAdjustData(UndoGeoWarpDataBase history)
        {
            List<RectIntersection>? selectedRect = null;

            Point srcPoint = new Point(0.0, 0.0);
            Point dstPoint = new Point(0.0, 0.0);

            // Undo moves from the New snapshot back to the Old one, and Redo moves from Old to
            // New.
            if (history.DataType == HistoryType.Undo)
            {
                selectedRect = history.OldSelectedRectangles;

                // A drag is replayed only when both snapshots hold the same non-empty selection
                // count and start with the same grid point. Otherwise srcPoint and dstPoint stay
                // at (0, 0) and only the selection is restored.
                if (history.OldSelectedRectangles.Count > 0 &&
                    history.OldSelectedRectangles.Count == history.NewSelectedRectangles.Count &&
                    history.OldSelectedRectangles[0].HorIdx == history.NewSelectedRectangles[0].HorIdx &&
                    history.OldSelectedRectangles[0].VerIdx == history.NewSelectedRectangles[0].VerIdx)
                {
                    // For example, if the first selected point was at (90, 50) before the edit and
                    // at (100, 50) after it, Undo drags from (100, 50) to (90, 50).
                    srcPoint = GetCenterPoint(history.NewSelectedRectangles[0].Rectangle);
                    dstPoint = GetCenterPoint(history.OldSelectedRectangles[0].Rectangle);
                }
            }
            else
            {
                selectedRect = history.NewSelectedRectangles;

                if (history.OldSelectedRectangles.Count > 0 &&
                    history.OldSelectedRectangles.Count == history.NewSelectedRectangles.Count &&
                    history.OldSelectedRectangles[0].HorIdx == history.NewSelectedRectangles[0].HorIdx &&
                    history.OldSelectedRectangles[0].VerIdx == history.NewSelectedRectangles[0].VerIdx)
                {
                    srcPoint = GetCenterPoint(history.OldSelectedRectangles[0].Rectangle);
                    dstPoint = GetCenterPoint(history.NewSelectedRectangles[0].Rectangle);
                }
            }

            // 選択状態を最初に復元する
            RestoreSelectedRect(selectedRect);

            // The selection is restored first so that the simulated drag moves exactly the
            // recorded points. The down–move–up sequence goes through the normal mouse handlers,
            // and an unchanged position skips the replay.
            if ((Math.Abs(srcPoint.X - dstPoint.X) != 0) || (Math.Abs(srcPoint.Y - dstPoint.Y) != 0))
            {
                Grid_MouseLeftButtonDown(srcPoint);
                Grid_MouseMove(dstPoint);
                Grid_MouseLeftButtonUp(dstPoint);
            }
        }

        /// <summary>
        /// Undo/Redo で　詳細補正情報（グリッド座標、ベジェ格子情報、選択状態、ベジェ制御点選択状態）を復元
        /// (格子の再作成+復元)
        /// </summary>
        /// <param name="history"></param>
        public void RestoreDetailAdjustData(UndoGeoWarpDataBase history)
        {
            // Existing handle visuals are removed first, because ShowBezierOpePoint draws them
            // again after the grid is restored.
            DeleteBezierOpePoint();

            // 前回の記録をクリアする
            selectedRectangles.Clear();
            selectedPoints.Clear();
            _isUpdateCursor = true;

            // In basic mode no grid state is restored here, and only the warp data is sent.
            if (_geoAdjMode != 0)
            {
                // 詳細補正
                List<RectIntersection>? clonedGrids;
                RmiaPosition2D[]? readGrimData;

                // Undo reads the Old side and Redo reads the New side. The handle index is set
                // before RestoreBezierOpePoint reads it below.
                if (history.DataType == HistoryType.Undo)
                {
                    clonedGrids = history.OldOptGridRectangles;
                    readGrimData = history.OldRealGridData;
                    _bezierOpePointIdx = history.OldBezierOpePointIdx;
                }
                else
                {
                    clonedGrids = history.NewOptGridRectangles;
                    readGrimData = history.NewRealGridData;
                    _bezierOpePointIdx = history.NewBezierOpePointIdx;
                }

                // A missing or empty snapshot returns early, which also skips sending the warp
                // data at the end.
                if (clonedGrids == null || readGrimData == null || clonedGrids.Count() == 0 || readGrimData.Count() == 0)
                {
                    return;
                }

                // Snapshot entries are paired with live entries by position, so the snapshot must
                // come from a grid with at least as many points as the current one.
                for (int i = 0; i < geoGridRectangles.Count; i++)
                {
                    CloneRect(clonedGrids[i], geoGridRectangles[i]);

                    // 再度描画を更新する。
                    RectIntersection ri = geoGridRectangles[i];
                    if (ri.IsBezierEnable)
                    {
                        // Both shapes are removed before one is added again, so the canvas ends up
                        // with exactly one child per point, matching the restored Bezier flag.
                        gridCanvas.RemoveChild(ri.Rectangle);
                        gridCanvas.RemoveChild(ri.Ellipse);
                        gridCanvas.AddChild(ri.Ellipse);
                    }
                    else
                    {
                        gridCanvas.RemoveChild(ri.Ellipse);
                        gridCanvas.RemoveChild(ri.Rectangle);
                        gridCanvas.AddChild(ri.Rectangle);
                    }

                    // The Selected flag copied from the snapshot rebuilds the selection lists,
                    // which were cleared above.
                    if (ri.Selected)
                    {

                        Point point = GetCenterPoint(ri.Rectangle);

                        selectedRectangles.Add(ri);
                        selectedPoints.Add(point);
                    }
                }

                // Handles are drawn first, then the saved handle highlight is applied, then
                // coordinates are shown. All three depend on the selection rebuilt in the loop.
                ShowBezierOpePoint();
                RestoreBezierOpePoint();
                ShowCoordinate();

                if (readGrimData != null)
                {
                    // The restored grid data is passed to the view model together with its element
                    // count.
                    viewModel.SetGeometryGridData(readGrimData, (uint)readGrimData.Length);
                }
            }

            // 幾何補正データを送信します。
            viewModel.SendGeoWarpData(0, true);
        }

        /// <summary>
        /// [個別補正]>[補正画角指定]画⾯で、[OK]ボタンを押したとき
        /// [個別補正]>[形状・縦横⽐]画⾯で、[OK]ボタンを押したとき
        /// に格⼦を再描画するのに使われたグリッド設定のパラメータを取得する。
        /// </summary>
        /// <returns></returns>
        public UndoGeoSetGridSize GetOldGridData()
        {
            // Returns the stored grid-size settings object as it is.
            return this.setGridSizeUndo;
        }

        /// <summary>
        /// アンドゥイベント
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {

            // UndoHistory の出所を識別する
            if (!object.ReferenceEquals(message.OwnerUIParts, this))
            {
                // Messages owned by another UI part are ignored. Every path of this method returns
                // 0.
                return 0;
            }

            if (message is UndoSwitchBezierView)
            {
                var evt = new RoutedEventArgs(ButtonBase.ClickEvent);
                var history = message as UndoSwitchBezierView;
                if (history != null)
                {
                    // The history object is mutated on each call, so successive calls alternate.
                    // For example, if enBezier was recorded, Undo clicks disBezier and stores it,
                    // and a later Redo clicks enBezier.
                    if (history.TriggerUIParts == enBezier)
                    {
                        history.TriggerUIParts = disBezier;
                        disBezier.RaiseEvent(evt);
                    }
                    else
                    {
                        history.TriggerUIParts = enBezier;
                        enBezier.RaiseEvent(evt);
                    }
                }
                else
                {
                    // The error is logged through an InvalidOperationException that is thrown and
                    // caught at once, so no exception leaves the callback.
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
                var history = message as UndoMouseEvent;
                   
                //Undo-Redo の後、同じキーを３回押しても Rtdpiregproc[exe] が落ちることがある
                //Undo-Redo の後は、WM_KEYDOWN の前に WM_KEYUP が発行される可能性がある
                //_keyEventも操作が完了後はnullにする必要がある
                _keyEvent = null;

                // Point moves are restored by drag replay in basic mode and by snapshot copy in
                // detail mode.
                if (history != null)
                {
                    if (_geoAdjMode == 0) // 基本補正モード
                    {
                        RestoreBasicAdjustData(history);
                    }
                    else
                    {
                        RestoreDetailAdjustData(history);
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
            else if (message is UndoGeoResetGridPoint)
            {
                var history = message as UndoGeoResetGridPoint;

                //Undo-Redo の後、同じキーを３回押しても Rtdpiregproc[exe] が落ちることがある
                //Undo-Redo の後は、WM_KEYDOWN の前に WM_KEYUP が発行される可能性がある
                //_keyEvent も操作が完了後は null にする必要がある
                _keyEvent = null;

                // A grid-point reset is undone the same way as a mouse edit, using the same
                // snapshot fields.
                if (history != null)
                {
                    if (_geoAdjMode == 0) // 基本補正モード
                    {
                        RestoreBasicAdjustData(history);
                    }
                    else
                    {
                        RestoreDetailAdjustData(history);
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
            else if (message is UndoGeoPointBezier)
            {
                var history = message as UndoGeoPointBezier;
                if (history != null)
                {
                    // Undo restores the earlier selection and then runs the opposite action. For
                    // example, a recorded enable is undone by disabling Bezier on those points.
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
                        // Redo restores the later selection and repeats the recorded action.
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
                // The same flip handler runs for Undo and Redo alike, so undoing a flip is a
                // second flip.
                flipHorizontal_MouseDown(null, null);
            }
            else if (message is UndoGeoGridFlipV)
            {
                // The vertical flip is treated the same way as the horizontal one.
                flipVertical_MouseDown(null, null);
            }

            return 0;
        }

        /// <summary>
        /// 元に戻すボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUndoBtnClick(object sender, RoutedEventArgs e)
        {
            // Steps back through the shared UndoUtils history.
            UndoUtils.Undo();
        }

        /// <summary>
        /// やり直しボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRedoBtnClick(object sender, RoutedEventArgs e)
        {
            // Steps forward through the shared UndoUtils history.
            UndoUtils.Redo();
        }
    }
}
