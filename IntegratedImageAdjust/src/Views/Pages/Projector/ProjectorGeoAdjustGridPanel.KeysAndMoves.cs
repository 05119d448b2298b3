/*
 * Handles keyboard and pointer input for a projector geometry-adjust grid, turning key presses and
 * drags into point, line, area and Bezier-handle moves on a native grid calculator. Arrow keys are
 * not applied directly: GridArea_KeyDown scales a step and then replays a press, move and release
 * through the page's mouse handlers, so keys and drags both go through DrawMovingGrids. An undo
 * record is opened on the first KeyDown of a hold, then completed and stored on KeyUp.
 * DrawMovingGrids works in increments from mouseMovePoint, clamps the pointer to limits reported
 * back by the native side, and in mode 1 moves the Bezier handles along with the points;
 * DrawMovingGridsBezier moves a single handle. Both DrawMovingGrids and DrawMovingGridsBezier
 * finish a move with GridManager_RefreshAllPoint on the shared handle.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace LorviZa.Views.Pages.Projector
{
    using System.Runtime.InteropServices;
    using LorviZa.Controls;
    using LorviZa.Models;
    using LorviZa.Service;
    using LorviZa.Utilities;
    using LorviZa.ViewModels.Projector;
    using System.Windows.Resources;

    /// <summary>
    /// ProjectorGeoAdjustGridPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorGeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// Handles one key press, including auto-repeats. Modifiers choose the step size, arrows
        /// nudge the selection through a replayed mouse drag, Shift+arrows change the selection or
        /// scroll, plus and minus zoom, and Tab cycles the selection. e.Handled is set only for
        /// keys the method consumed.
        /// </summary>
        private void GridArea_KeyDown(object sender, KeyEventArgs e)
        {
            // While a real mouse drag is in progress, keys are ignored entirely so the synthetic
            // drag below cannot interleave with it; the stored key event is dropped as well.
            if(mouseDown)
            {
                _keyEvent = null;
                return;
            }
            // Auto-repeat raises KeyDown again and again while a key is held. Because keyDownUndo
            // survives between those calls, the before-state is captured only on the first press,
            // and the whole hold becomes one undo step that GridArea_KeyUp completes.
            if (keyDownUndo == null)
            {
                // Add CollectUndoPoints key down here to collect selected rect before moving.
                keyDownUndo = new UndoMouseEvent();
                keyDownUndo.OwnerUIParts = this;
                CollectUndoPointsInfo(keyDownUndo, true);
            }
            // The lock spans the replayed mouse calls below and is released before the method
            // returns on every path after this point.
            UndoUtils.Lock();

            _keyEvent = e;

            // The step is in grid units: 1 by default, 4 with Alt, 0.1 with Ctrl. Alt wins when
            // several modifiers are held. Shift sets the step to 0 because Shift+arrow navigates
            // instead of moving.
            double moveValue = 1;
            bool isEventHandled = false;
            _isMoveKey = true;

            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))
            {
                moveValue = 4.0;
            }
            else if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
            {
                moveValue = 0.1;
            }
            else if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                moveValue = 0;
                // Shift+arrow in mode 1 with exactly one selected rectangle walks the selection to
                // the neighbouring grid point and wraps at the edges. Indices run from 0 to
                // dispGridHorCount or dispGridVerCount inclusive, so one step left from column 0
                // lands on the last column.
                if (_geoAdjMode == 1 &&
                    this.selectedRectangles.Count == 1)
                {
                    var selectedRectFirst = this.selectedRectangles.ElementAt(0);
                    int curRectHorIdx = (int)selectedRectFirst.HorIdx;
                    int curRectVerIdx = (int)selectedRectFirst.VerIdx;

                    if (e.Key == Key.Left)
                    {
                        curRectHorIdx--;
                        if (curRectHorIdx < 0)
                        {
                            curRectHorIdx = this.dispGridHorCount;
                        }

                        isEventHandled = true;
                    }
                    else if (e.Key == Key.Right)
                    {
                        curRectHorIdx++;
                        if (curRectHorIdx > this.dispGridHorCount)
                        {
                            curRectHorIdx = 0;
                        }

                        isEventHandled = true;
                    }
                    else if (e.Key == Key.Up)
                    {
                        curRectVerIdx--;
                        if (curRectVerIdx < 0)
                        {
                            curRectVerIdx = this.dispGridVerCount;
                        }

                        isEventHandled = true;
                    }
                    else if (e.Key == Key.Down)
                    {
                        curRectVerIdx++;
                        if (curRectVerIdx > this.dispGridVerCount)
                        {
                            curRectVerIdx = 0;
                        }

                        isEventHandled = true;
                    }

                    // 移動先のTag取得
                    selectedRectFirst.Selected = false;
                    // The old selection and its stored point are cleared before the new rectangle
                    // is chosen. For a key other than an arrow the indices are unchanged, so the
                    // same rectangle is selected again.
                    this.selectedRectangles.Clear();
                    this.selectedPoints.Clear();

                    // geoGridRectangles is laid out row by row with dispGridHorCount + 1 entries
                    // per row. Example: with dispGridHorCount 4, row 2 and column 3 give 2 * 5 + 3
                    // = 13.
                    int nextRectIdx = curRectVerIdx * (this.dispGridHorCount + 1) + curRectHorIdx;

                    this.geoGridRectangles.ElementAt(nextRectIdx).Selected = true;
                    this.selectedRectangles.Add(this.geoGridRectangles.ElementAt(nextRectIdx));

                    var selectedRectTag = this.selectedRectangles.ElementAt(0).Rectangle;

                    // 移動先のCenter取得
                    var centerPoint = GetCenterPoint(selectedRectTag);

                    // 移動先のCenterをselectedPointsに積む
                    var selectedPoint = new Point(centerPoint.X, centerPoint.Y);

                    // selectedPoints is rebuilt to hold only the centre of the new selection, so
                    // it pairs one to one with selectedRectangles.
                    this.selectedPoints.Add(selectedPoint);

                    // UI更新
                    this._isUpdateCursor = true;
                }
                else if (e.Key == Key.Left)
                {
                    // Without a single-rectangle selection in mode 1, Shift+arrow scrolls mainsv
                    // by one line in that direction. InvalidateRequerySuggested makes WPF
                    // re-evaluate command CanExecute states.
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineLeft();
                    isEventHandled = true;
                }
                else if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineRight();
                    isEventHandled = true;
                }
                else if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineUp();
                    isEventHandled = true;
                }
                else if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineDown();
                    isEventHandled = true;
                }
                // Every Shift path clears _isMoveKey, so no nudge is replayed even though the
                // arrow branches below still compute a zero offset.
                _isMoveKey = false;
            }

            // The offset is in screen units. The step is divided by realScaleX or realScaleY here
            // and multiplied back in DrawMovingGrids, so the grid moves by exactly moveValue.
            // Example: Alt with realScaleX 2 gives -2 on screen for Left, and -2 * 2 = -4 in grid
            // units.
            Point mouseMovePoint = new Point(0, 0);

            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
            {
                mouseMovePoint.X -= moveValue / realScaleX;
                isEventHandled = true;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                mouseMovePoint.Y -= moveValue / realScaleY;
                isEventHandled = true;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                mouseMovePoint.X += moveValue / realScaleX;
                isEventHandled = true;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                mouseMovePoint.Y += moveValue / realScaleY;
                isEventHandled = true;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus)
                || e.KeyStates == Keyboard.GetKeyStates(Key.Add))
            {
                // The zoom keys reuse the zoom button handlers with placeholder arguments. They
                // are not moves, so no drag is replayed.
                gridZoomIn_Click(new object(), new RoutedEventArgs());
                isEventHandled = true;
                _isMoveKey = false;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus)
                || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                gridZoomOut_Click(new object(), new RoutedEventArgs());
                isEventHandled = true;
                _isMoveKey = false;
            }
            else if (e.Key == Key.Tab)
            {
                // Tab cycles the single selected rectangle through geoGridRectangles in list
                // order, and Shift+Tab goes backwards, wrapping at both ends. With zero or several
                // rectangles selected the key is still consumed but nothing changes.
                if (this.selectedRectangles.Count == 1)
                {
                    // The current position is found by matching grid indices. If no entry matches,
                    // currentIndex stays 0 and the step starts from the first rectangle.
                    int currentIndex = 0;

                    // 次のRectを選択
                    for (int i = 0; i < this.geoGridRectangles.Count; i++)
                    {
                        if (this.selectedRectangles.ElementAt(0).HorIdx == this.geoGridRectangles.ElementAt(i).HorIdx
                            && this.selectedRectangles.ElementAt(0).VerIdx == this.geoGridRectangles.ElementAt(i).VerIdx)
                        {
                            currentIndex = i;
                            break;
                        }
                    }

                    if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
                    {
                        currentIndex--;
                        if (currentIndex < 0)
                        {
                            // Example with 20 rectangles: Shift+Tab from index 0 goes to 19, and
                            // Tab from 19 goes back to 0.
                            currentIndex = this.geoGridRectangles.Count - 1;
                        }
                    }
                    else
                    {
                        currentIndex++;
                        if (currentIndex >= this.geoGridRectangles.Count)
                        {
                            currentIndex = 0;
                        }
                    }

                    this.selectedRectangles.ElementAt(0).Selected = false;
                    this.selectedRectangles.Clear();
                    this.selectedPoints.Clear();

                    this.geoGridRectangles.ElementAt(currentIndex).Selected = true;
                    this.selectedRectangles.Add(this.geoGridRectangles.ElementAt(currentIndex));

                    var selectedRectTag = this.selectedRectangles.ElementAt(0).Rectangle;

                    // 移動先のCenter取得
                    var centerPoint = GetCenterPoint(selectedRectTag);

                    // 移動先のCenterをselectedPointsに積む
                    var selectedPoint = new Point(centerPoint.X, centerPoint.Y);

                    this.selectedPoints.Add(selectedPoint);

                    // Unlike the Shift+arrow path, which sets _isUpdateCursor, this path calls
                    // ShowCoordinate directly.
                    this.ShowCoordinate();
                }

                _isMoveKey = false;
                isEventHandled = true;
            }
            else
            {
                // Any other key is not a move and is left unhandled, so the routed event keeps
                // travelling to other elements.
                _isMoveKey = false;
            }

            // Replays a one-step drag: a press at the start point, a move by the offset, and a
            // release there. The keyboard nudge therefore goes through the same mouse handlers,
            // limits and native calls as a real drag.
            if (!mouseDown && _isMoveKey && this.selectedRectangles.Count > 0)
            {
                Point keyDownPoint = GetCenterPoint(this.selectedRectangles[0].Rectangle);

                // The drag starts from the selected rectangle's centre or, when _bezierOpePointIdx
                // is 1 to 4, from its left, top, right or bottom Bezier handle. Any other value
                // keeps the centre.
                switch (_bezierOpePointIdx)
                {
                    case 1:
                        keyDownPoint = this.selectedRectangles[0].BezierOpePointLeft;
                        break;
                    case 2:
                        keyDownPoint = this.selectedRectangles[0].BezierOpePointTop;
                        break;
                    case 3:
                        keyDownPoint = this.selectedRectangles[0].BezierOpePointRight;
                        break;
                    case 4:
                        keyDownPoint = this.selectedRectangles[0].BezierOpePointBottom;
                        break;
                }

                Grid_MouseLeftButtonDown(keyDownPoint);

                keyDownPoint.X += mouseMovePoint.X;
                keyDownPoint.Y += mouseMovePoint.Y;

                Grid_MouseMove(keyDownPoint);
                Grid_MouseLeftButtonUp(keyDownPoint);
            }

            UndoUtils.UnLock();

            // The undo record is kept for GridArea_KeyUp only after a handled move key. For any
            // other key it is discarded here, so KeyUp stores nothing.
            if (!isEventHandled || !_isMoveKey)
            {
                keyDownUndo = null;
            }
            _isMoveKey = false;
            e.Handled = isEventHandled;
        }

        /// <summary>
        /// Completes the undo record opened in KeyDown with the after-state and pushes it as a
        /// single step. Nothing is stored if the selection is empty, and the record is dropped
        /// afterwards in every case.
        /// </summary>
        private void GridArea_KeyUp(object sender, KeyEventArgs e)
        {
            if (keyDownUndo != null && this.selectedRectangles.Count > 0)
            {
                CollectUndoPointsInfo(keyDownUndo, false);
                keyDownUndo.IsMouseUp = true;
                UndoUtils.Add(keyDownUndo);
            }
            keyDownUndo = null;
        }

        private void UiPage_MouseLeave(object sender, MouseEventArgs e)
        {
            //キャバスの範囲外に出ると、座標を調整する
            var currentPoint = e.GetPosition((UIElement)sender);
            // TranslatePoint gives the grid container's top-left corner in page coordinates, so
            // subtracting it rebases the pointer position onto the container.
            Point controlCrdNow = gridContainer.TranslatePoint(new Point(0, 0), this);
#pragma warning disable IDE0059 // 不要な代入を削除する
            var dragPoint = new Point(currentPoint.X - controlCrdNow.X, currentPoint.Y - controlCrdNow.Y);
#pragma warning restore IDE0059 // 不要な代入を削除する
        }

        /// <summary>
        /// Computes the index bounding box of the selected rectangles into the four _selectedPoint
        /// fields. The Row fields receive horizontal indices and the Col fields receive vertical
        /// ones. The start fields begin at 999 and the end fields at 0, so with nothing selected
        /// they stay 999 and 0.
        /// </summary>
        private void CalcCurSelectedRect()
        {
            this._selectedPointStartRow = 999;
            this._selectedPointStartCol = 999;
            this._selectedPointEndRow = 0;
            this._selectedPointEndCol = 0;

            for (int i = 0; i < this.selectedRectangles.Count; i++)
            {
                // Indices come from the shape name. After prefixRectangle is removed and the rest
                // is split on underscores, element 1 is the horizontal index and element 2 the
                // vertical one. int.Parse throws if the name does not have that form.
                string[] rectIdxs = this.selectedRectangles[i].Rectangle.Name.Replace(prefixRectangle, "").Split("_");

                int rectHorIdx = int.Parse(rectIdxs[1]);
                int rectVerIdx = int.Parse(rectIdxs[2]);

                // Example: selections at (hor 2, ver 1) and (hor 4, ver 3) give StartRow 2, EndRow
                // 4, StartCol 1 and EndCol 3.
                if (rectHorIdx <= this._selectedPointStartRow)
                {
                    this._selectedPointStartRow = rectHorIdx;
                }

                if (rectHorIdx >= this._selectedPointEndRow)
                {
                    this._selectedPointEndRow = rectHorIdx;
                }

                if (rectVerIdx <= this._selectedPointStartCol)
                {
                    this._selectedPointStartCol = rectVerIdx;
                }

                if (rectVerIdx >= this._selectedPointEndCol)
                {
                    this._selectedPointEndCol = rectVerIdx;
                }
            }
        }

        /// <summary>
        /// グリッド移動処理
        /// </summary>
        /// <param name="endPoint"></param>
        /// <returns>移動量</returns>
        private Point DrawMovingGrids(Point endPoint)
        {
            // This is the total displacement since mouseDownPoint, taken before clamping and
            // returned to the caller. The native calls below use only the increment since the
            // previous call.
            var mouseLeftRight = endPoint.X - mouseDownPoint.X;
            var mouseTopBottom = endPoint.Y - mouseDownPoint.Y;

            //マウスの移動を編集可能範囲内に抑える。
            if ((_limitXMin != uint.MaxValue && endPoint.X < _limitXMin)
                || (_limitXMax != uint.MaxValue && endPoint.X > _limitXMax))
            {
                endPoint.X = mouseMovePoint.X;
            }
            if ((_limitYMin != uint.MaxValue && endPoint.Y < _limitYMin)
                || (_limitYMax != uint.MaxValue && endPoint.Y > _limitYMax))
            {
                endPoint.Y = mouseMovePoint.Y;
            }

            // This is the increment since the last accepted position. mouseMovePoint is advanced
            // so consecutive calls add up without double counting. Example: accepted positions
            // 100, then 103, then 101 give +3 and then -2.
            var _X = endPoint.X - mouseMovePoint.X;
            var _Y = endPoint.Y - mouseMovePoint.Y;

            mouseMovePoint = endPoint;

            bool isChgXLimit = false;
            bool isChgYLimit = false;

            if (this._geoAdjMode == 1)
            {
                System.Windows.Point moveSelectedRectStartIdx;
                moveSelectedRectStartIdx = new Point();

                System.Windows.Point moveSelectedRectEndIdx;
                moveSelectedRectEndIdx = new Point();

                // GetMoveType returns the move kind and fills the start and end grid indices, with
                // X horizontal and Y vertical; the native calls take the vertical index first.
                // Kind 1 moves one point, 2 a horizontal run on one row, 3 a vertical run on one
                // column, 4 a rectangular area, and 5 each selected point on its own. Any other
                // value moves nothing but still runs the Bezier and refresh steps.
                var moveType = GetMoveType(ref moveSelectedRectStartIdx, ref moveSelectedRectEndIdx);
                switch (moveType)
                {
                    case 1:
                        // Single Point移動
                        this._gridCalcNative.GridManager_MovePoint(_gridCalcHandle,
                            (uint)moveSelectedRectStartIdx.Y,
                            (uint)moveSelectedRectStartIdx.X,
                            _X * realScaleX,
                            _Y * realScaleY, ref isChgXLimit, ref isChgYLimit);

                        break;
                    case 2:
                        this._gridCalcNative.GridManager_MoveLineHorMulti(_gridCalcHandle,
                            (uint)moveSelectedRectStartIdx.Y,
                            (uint)moveSelectedRectStartIdx.X,
                            (uint)moveSelectedRectEndIdx.X,
                            _X * realScaleX,
                            _Y * realScaleY, ref isChgXLimit, ref isChgYLimit);

                        break;
                    case 3:
                        this._gridCalcNative.GridManager_MoveLineVerMulti(_gridCalcHandle,
                            (uint)moveSelectedRectStartIdx.Y,
                            (uint)moveSelectedRectEndIdx.Y,
                            (uint)moveSelectedRectStartIdx.X,
                            _X * realScaleX,
                            _Y * realScaleY, ref isChgXLimit, ref isChgYLimit);

                        break;
                    case 4:
                        this._gridCalcNative.GridManager_MoveAreaMulti(
                            _gridCalcHandle,
                            (uint)moveSelectedRectStartIdx.Y,
                            (uint)moveSelectedRectEndIdx.Y,
                            (uint)moveSelectedRectStartIdx.X,
                            (uint)moveSelectedRectEndIdx.X,
                            _X * realScaleX,
                            _Y * realScaleY, ref isChgXLimit, ref isChgYLimit);

                        break;
                    case 5:
                        // Multi Point Move
                        // 選択してるPointの数だけ移動する。
                        foreach (var selRect in this.selectedRectangles)
                        {
                            this._gridCalcNative.GridManager_MovePoint(
                            _gridCalcHandle,
                            selRect.VerIdx,
                            selRect.HorIdx,
                            _X * realScaleX,
                            _Y * realScaleY, ref isChgXLimit, ref isChgYLimit);

                            // When the native side reports that a point hit its X or Y limit, the
                            // limit on the side being moved toward is set to the previous pointer
                            // position, endPoint minus the increment. Example: moving right by 3
                            // to 120 sets _limitXMax to 117, so the next event beyond 117 is
                            // pinned by the check above.
                            if (isChgXLimit)
                            {
                                if (_X > 0)
                                {
                                    _limitXMax = endPoint.X - _X;
                                }
                                else
                                {
                                    _limitXMin = endPoint.X - _X;
                                }
                            }

                            if (isChgYLimit)
                            {
                                if (_Y > 0)
                                {
                                    _limitYMax = endPoint.Y - _Y;
                                }
                                else
                                {
                                    _limitYMin = endPoint.Y - _Y;
                                }
                            }
                        }

                        break;
                    default:
                        break;
                }

                // Applies the same limit update for the single, line and area moves, using the
                // flags the native call set.
                if (isChgXLimit)
                {
                    if (_X > 0)
                    {
                        _limitXMax = endPoint.X - _X;
                    }
                    else
                    {
                        _limitXMin = endPoint.X - _X;
                    }
                }

                if (isChgYLimit)
                {
                    if (_Y > 0)
                    {
                        _limitYMax = endPoint.Y - _Y;
                    }
                    else
                    {
                        _limitYMin = endPoint.Y - _Y;
                    }
                }

            }
            else
            {
                // mode 2

                var rect = this.selectedRectangles.ElementAt(0);
                // Outside mode 1, the first selected rectangle's indices, each 0 or 1, pick one of
                // the four corner property pairs. The increment is added to that pair in screen
                // units, without the realScale factor.
                if (rect.HorIdx == 0 && rect.VerIdx == 0)
                {
                    viewModel.FourCornerLTH += _X;
                    viewModel.FourCornerLTV += _Y;
                }
                else if (rect.HorIdx == 1 && rect.VerIdx == 0)
                {
                    viewModel.FourCornerRTH += _X;
                    viewModel.FourCornerRTV += _Y;
                }
                else if (rect.HorIdx == 0 && rect.VerIdx == 1)
                {
                    viewModel.FourCornerLBH += _X;
                    viewModel.FourCornerLBV += _Y;
                }
                else if (rect.HorIdx == 1 && rect.VerIdx == 1)
                {
                    viewModel.FourCornerRBH += _X;
                    viewModel.FourCornerRBV += _Y;
                }


            }

            // ベジエ
            for (int i = 0; i < this.selectedRectangles.Count; i++)
            {
                // In mode 1, every unlocked selected point moves its Bezier handles by the same
                // increment, so the handles keep their offset from the point. Locked points leave
                // their handles untouched.
                if (!this.selectedRectangles[i].Locked)
                {
                    if (_geoAdjMode == 1)
                    {
                        this.DrawMovingGridsBezierByOpePoint(this.selectedRectangles[i], _X, _Y);
                    }
                }
            }

            // The refresh is issued once after all moves, on both the mode 1 path and the corner
            // path.
            this._gridCalcNative.GridManager_RefreshAllPoint(this._gridCalcHandle);

            return new Point(mouseLeftRight, mouseTopBottom);
        }

        /// <summary>
        /// Drags one Bezier handle of the single selected rectangle, chosen by _bezierOpePointIdx
        /// (1 left, 2 top, 3 right, 4 bottom). With any other selection count only mouseMovePoint
        /// advances. Each case moves the stored handle, the end of its guide line and its marker,
        /// then sends the segment shared with the neighbour in that direction to the native grid.
        /// </summary>
        private void DrawMovingGridsBezier(Point endPoint)
        {
            // The increment is taken the same way as in DrawMovingGrids, but with no limit clamp.
            var moveX = endPoint.X - mouseMovePoint.X;
            var moveY = endPoint.Y - mouseMovePoint.Y;

            mouseMovePoint = endPoint;

            if (this.selectedRectangles.Count == 1)
            {
                var currentOperatePointIdx = this._bezierOpePointIdx;
                var currentRect = this.selectedRectangles.ElementAt(0);

                var operateRectStartCenter = GetCenterPoint(currentRect.Rectangle);

                switch (currentOperatePointIdx)
                {
                    case 1:
                        currentRect.BezierOpePointLeft = new Point(currentRect.BezierOpePointLeft.X + moveX, currentRect.BezierOpePointLeft.Y + moveY);

                        this._bezierOpeLineLeft.X2 = currentRect.BezierOpePointLeft.X;
                        this._bezierOpeLineLeft.Y2 = currentRect.BezierOpePointLeft.Y;

                        // The marker is centred on the handle by offsetting it by half of
                        // _bezierPointWhith on each axis.
                        Canvas.SetLeft(this._bezierOpePointLeft, currentRect.BezierOpePointLeft.X - (this._bezierPointWhith / 2));
                        Canvas.SetTop(this._bezierOpePointLeft, currentRect.BezierOpePointLeft.Y - (this._bezierPointWhith / 2));

                        // The left neighbour is one entry earlier in the row-major list. Example:
                        // with dispGridHorCount 4, rectangle (hor 3, ver 2) is entry 13 and its
                        // left neighbour is entry 12.
                        var leftRect = this.geoGridRectangles.ElementAt(((int)currentRect.VerIdx) * (this.dispGridHorCount + 1) + ((int)currentRect.HorIdx) - 1);
                        var leftRectCenter = GetCenterPoint(leftRect.Rectangle);

                        // A segment is addressed by its left or top end point plus a direction, 0
                        // for horizontal and 1 for vertical. The two offsets are each handle's
                        // position relative to its own rectangle centre, left or top end first,
                        // scaled to grid units.
                        this._gridCalcNative.GridManager_SetSmoothLine(
                            _gridCalcHandle,
                            currentRect.HorIdx - 1,
                            currentRect.VerIdx,
                            0,

                            (leftRect.BezierOpePointRight.X - leftRectCenter.X) * realScaleX,
                            (leftRect.BezierOpePointRight.Y - leftRectCenter.Y) * realScaleY,

                            (currentRect.BezierOpePointLeft.X - operateRectStartCenter.X) * realScaleX,
                            (currentRect.BezierOpePointLeft.Y - operateRectStartCenter.Y) * realScaleY
                            );

                        break;
                    case 2:
                        currentRect.BezierOpePointTop = new Point(currentRect.BezierOpePointTop.X + moveX, currentRect.BezierOpePointTop.Y + moveY);

                        this._bezierOpeLineTop.X2 = currentRect.BezierOpePointTop.X;
                        this._bezierOpeLineTop.Y2 = currentRect.BezierOpePointTop.Y;

                        Canvas.SetLeft(this._bezierOpePointTop, currentRect.BezierOpePointTop.X - (this._bezierPointWhith / 2));
                        Canvas.SetTop(this._bezierOpePointTop, currentRect.BezierOpePointTop.Y - (this._bezierPointWhith / 2));

                        // The upper neighbour is dispGridHorCount + 1 entries earlier, one full
                        // row back.
                        var topRect = this.geoGridRectangles.ElementAt(
                            (((int)currentRect.VerIdx) - 1) * (this.dispGridHorCount + 1) + ((int)currentRect.HorIdx));

                        var topRectCenter = GetCenterPoint(topRect.Rectangle);

                        this._gridCalcNative.GridManager_SetSmoothLine(
                            _gridCalcHandle,
                            currentRect.HorIdx,
                            currentRect.VerIdx - 1,
                            1,

                            (topRect.BezierOpePointBottom.X - topRectCenter.X) * realScaleX,
                            (topRect.BezierOpePointBottom.Y - topRectCenter.Y) * realScaleY,

                            (currentRect.BezierOpePointTop.X - operateRectStartCenter.X) * realScaleX,
                            (currentRect.BezierOpePointTop.Y - operateRectStartCenter.Y) * realScaleY
                            );


                        break;
                    case 3:
                        currentRect.BezierOpePointRight = new Point(currentRect.BezierOpePointRight.X + moveX, currentRect.BezierOpePointRight.Y + moveY);

                        this._bezierOpeLineRight.X2 = currentRect.BezierOpePointRight.X;
                        this._bezierOpeLineRight.Y2 = currentRect.BezierOpePointRight.Y;

                        Canvas.SetLeft(this._bezierOpePointRight, currentRect.BezierOpePointRight.X - (this._bezierPointWhith / 2));
                        Canvas.SetTop(this._bezierOpePointRight, currentRect.BezierOpePointRight.Y - (this._bezierPointWhith / 2));


                        var rightRect = this.geoGridRectangles.ElementAt(((int)currentRect.VerIdx) * (this.dispGridHorCount + 1) + ((int)currentRect.HorIdx) + 1);
                        var rightRectCenter = GetCenterPoint(rightRect.Rectangle);

                        // For the right handle, the current rectangle is the left end of the
                        // segment, so its own offset comes first and the neighbour's left handle
                        // second.
                        this._gridCalcNative.GridManager_SetSmoothLine(
                            _gridCalcHandle,
                            currentRect.HorIdx,
                            currentRect.VerIdx,
                            0,

                            (currentRect.BezierOpePointRight.X - operateRectStartCenter.X) * realScaleX,
                            (currentRect.BezierOpePointRight.Y - operateRectStartCenter.Y) * realScaleY,

                            (rightRect.BezierOpePointLeft.X - rightRectCenter.X) * realScaleX,
                            (rightRect.BezierOpePointLeft.Y - rightRectCenter.Y) * realScaleY
                            );

                        break;
                    case 4:
                        currentRect.BezierOpePointBottom = new Point(currentRect.BezierOpePointBottom.X + moveX, currentRect.BezierOpePointBottom.Y + moveY);

                        this._bezierOpeLineBottom.X2 = currentRect.BezierOpePointBottom.X;
                        this._bezierOpeLineBottom.Y2 = currentRect.BezierOpePointBottom.Y;

                        Canvas.SetLeft(this._bezierOpePointBottom, currentRect.BezierOpePointBottom.X - (this._bezierPointWhith / 2));
                        Canvas.SetTop(this._bezierOpePointBottom, currentRect.BezierOpePointBottom.Y - (this._bezierPointWhith / 2));

                        // The lower neighbour is dispGridHorCount + 1 entries later, one full row
                        // ahead.
                        var bottomRect = this.geoGridRectangles.ElementAt(((int)(currentRect.VerIdx + 1)) * (this.dispGridHorCount + 1) + ((int)currentRect.HorIdx));
                        var bottomRectCenter = GetCenterPoint(bottomRect.Rectangle);

                        this._gridCalcNative.GridManager_SetSmoothLine(
                            _gridCalcHandle,
                            currentRect.HorIdx,
                            currentRect.VerIdx,
                            1,
                            (currentRect.BezierOpePointBottom.X - operateRectStartCenter.X) * realScaleX,
                            (currentRect.BezierOpePointBottom.Y - operateRectStartCenter.Y) * realScaleY,

                            (bottomRect.BezierOpePointTop.X - bottomRectCenter.X) * realScaleX,
                            (bottomRect.BezierOpePointTop.Y - bottomRectCenter.Y) * realScaleY
                            );
                        break;
                }

                

                // The refresh runs only when a single rectangle was selected.
                this._gridCalcNative.GridManager_RefreshAllPoint(this._gridCalcHandle);
            }
        }

        /// <summary>
        /// Shifts every existing Bezier handle of one rectangle by the given increment;
        /// DrawMovingGrids calls it for each unlocked selected point. It does nothing outside mode
        /// 1. Handles on grid edges without a neighbour are skipped: left when HorIdx is 0, top
        /// when VerIdx is 0, and right and bottom at dispGridHorCount and dispGridVerCount.
        /// </summary>
        private void DrawMovingGridsBezierByOpePoint(RectIntersection rect, double moveX, double moveY)
        {
            if (_geoAdjMode != 1)
            {
                return;
            }

            RectIntersection adjRect;

            var operateRectStartCenter = GetCenterPoint(rect.Rectangle);
            Point adjRectCenter;

            if (rect.HorIdx > 0) // left
            {
                rect.BezierOpePointLeft = new Point(rect.BezierOpePointLeft.X + moveX, rect.BezierOpePointLeft.Y + moveY);

                // The four handle markers and guide lines are single shared shapes, so with
                // several rectangles they end up drawn at the handles of the last one processed.
                this._bezierOpeLineLeft.X2 = rect.BezierOpePointLeft.X;
                this._bezierOpeLineLeft.Y2 = rect.BezierOpePointLeft.Y;

                Canvas.SetLeft(this._bezierOpePointLeft, rect.BezierOpePointLeft.X - (this._bezierPointWhith / 2));
                Canvas.SetTop(this._bezierOpePointLeft, rect.BezierOpePointLeft.Y - (this._bezierPointWhith / 2));

                adjRect = this.geoGridRectangles.ElementAt(((int)rect.VerIdx) * (this.dispGridHorCount + 1) + ((int)rect.HorIdx) - 1);
                adjRectCenter = GetCenterPoint(adjRect.Rectangle);

                // The native segment is updated only when Bezier is enabled on at least one end;
                // otherwise only the stored handle and its marker move.
                if (rect.IsBezierEnable || adjRect.IsBezierEnable)
                {
                    this._gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle,
                        rect.HorIdx - 1,
                        rect.VerIdx,
                        0,
                        (adjRect.BezierOpePointRight.X - adjRectCenter.X) * realScaleX,
                        (adjRect.BezierOpePointRight.Y - adjRectCenter.Y) * realScaleY,
                        (rect.BezierOpePointLeft.X - operateRectStartCenter.X) * realScaleX,
                        (rect.BezierOpePointLeft.Y - operateRectStartCenter.Y) * realScaleY
                    );
                }
            }

            if (rect.VerIdx > 0) // top
            {
                rect.BezierOpePointTop = new Point(rect.BezierOpePointTop.X + moveX, rect.BezierOpePointTop.Y + moveY);

                this._bezierOpeLineTop.X2 = rect.BezierOpePointTop.X;
                this._bezierOpeLineTop.Y2 = rect.BezierOpePointTop.Y;

                Canvas.SetLeft(this._bezierOpePointTop, rect.BezierOpePointTop.X - (this._bezierPointWhith / 2));
                Canvas.SetTop(this._bezierOpePointTop, rect.BezierOpePointTop.Y - (this._bezierPointWhith / 2));

                // The upper neighbour is one full row back, and this rectangle is the bottom end
                // of the vertical segment, so the neighbour's bottom handle offset is sent first.
                adjRect = this.geoGridRectangles.ElementAt(
                    (((int)rect.VerIdx) - 1) * (this.dispGridHorCount + 1) + ((int)rect.HorIdx));

                adjRectCenter = GetCenterPoint(adjRect.Rectangle);

                if (rect.IsBezierEnable || adjRect.IsBezierEnable)
                {
                    this._gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle,
                        rect.HorIdx,
                        rect.VerIdx - 1,
                        1,
                        (adjRect.BezierOpePointBottom.X - adjRectCenter.X) * realScaleX,
                        (adjRect.BezierOpePointBottom.Y - adjRectCenter.Y) * realScaleY,
                        (rect.BezierOpePointTop.X - operateRectStartCenter.X) * realScaleX,
                        (rect.BezierOpePointTop.Y - operateRectStartCenter.Y) * realScaleY
                    );
                }
            }

            if (rect.HorIdx < this.dispGridHorCount) // right
            {
                rect.BezierOpePointRight = new Point(rect.BezierOpePointRight.X + moveX, rect.BezierOpePointRight.Y + moveY);

                this._bezierOpeLineRight.X2 = rect.BezierOpePointRight.X;
                this._bezierOpeLineRight.Y2 = rect.BezierOpePointRight.Y;

                Canvas.SetLeft(this._bezierOpePointRight, rect.BezierOpePointRight.X - (this._bezierPointWhith / 2));
                Canvas.SetTop(this._bezierOpePointRight, rect.BezierOpePointRight.Y - (this._bezierPointWhith / 2));

                // For the right side this rectangle is the left end of the horizontal segment, so
                // its own offset comes first.
                adjRect = this.geoGridRectangles.ElementAt(((int)rect.VerIdx) * (this.dispGridHorCount + 1) + ((int)rect.HorIdx) + 1);
                adjRectCenter = GetCenterPoint(adjRect.Rectangle);

                if (rect.IsBezierEnable || adjRect.IsBezierEnable)
                {
                    this._gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle,
                        rect.HorIdx,
                        rect.VerIdx,
                        0,
                        (rect.BezierOpePointRight.X - operateRectStartCenter.X) * realScaleX,
                        (rect.BezierOpePointRight.Y - operateRectStartCenter.Y) * realScaleY,
                        (adjRect.BezierOpePointLeft.X - adjRectCenter.X) * realScaleX,
                        (adjRect.BezierOpePointLeft.Y - adjRectCenter.Y) * realScaleY
                    );
                }
            }

            if (rect.VerIdx < this.dispGridVerCount) // bottom
            {
                rect.BezierOpePointBottom = new Point(rect.BezierOpePointBottom.X + moveX, rect.BezierOpePointBottom.Y + moveY);

                this._bezierOpeLineBottom.X2 = rect.BezierOpePointBottom.X;
                this._bezierOpeLineBottom.Y2 = rect.BezierOpePointBottom.Y;

                Canvas.SetLeft(this._bezierOpePointBottom, rect.BezierOpePointBottom.X - (this._bezierPointWhith / 2));
                Canvas.SetTop(this._bezierOpePointBottom, rect.BezierOpePointBottom.Y - (this._bezierPointWhith / 2));

                // The lower neighbour is one full row ahead, and the segment is addressed by this
                // rectangle's indices with direction 1.
                adjRect = this.geoGridRectangles.ElementAt(
                    (((int)rect.VerIdx) + 1) * (this.dispGridHorCount + 1) + ((int)rect.HorIdx));

                adjRectCenter = GetCenterPoint(adjRect.Rectangle);

                if (rect.IsBezierEnable || adjRect.IsBezierEnable)
                {
                    this._gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle,
                        rect.HorIdx,
                        rect.VerIdx,
                        1,
                        (rect.BezierOpePointBottom.X - operateRectStartCenter.X) * realScaleX,
                        (rect.BezierOpePointBottom.Y - operateRectStartCenter.Y) * realScaleY,
                        (adjRect.BezierOpePointTop.X - adjRectCenter.X) * realScaleX,
                        (adjRect.BezierOpePointTop.Y - adjRectCenter.Y) * realScaleY
                    );
                }
            }
        }
    }
}
