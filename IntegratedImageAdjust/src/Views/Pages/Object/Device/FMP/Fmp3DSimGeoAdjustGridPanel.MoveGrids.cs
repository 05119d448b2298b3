/*
 * Turns keyboard input and pointer drags on the geometry adjustment grid into moves of grid
 * points, grid lines, areas and Bezier control points. Arrow keys are replayed as a synthetic
 * mouse down, move and up through the Grid_Mouse handlers, so key moves and drags share one path.
 * A single undo record is opened on the first KeyDown of a key hold and committed on KeyUp.
 * DrawMovingGrids keeps mouseDownPoint, mouseMovePoint and the _limit fields between calls. In
 * mode 1 it sends scaled deltas to the native grid calculator; otherwise it adds the deltas to
 * four-corner values on the view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using TextBlock = System.Windows.Controls.TextBlock;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// ジオメトリ調整グリッドパネル
    /// </summary>
    public partial class Fmp3DSimGeoAdjustGridPanel : BasePage
    {
        #region キーイベント, マウスイベント
        /// <summary>
        /// Handles one key press, including auto-repeat. It picks a step size from the modifiers,
        /// optionally changes the selection or scrolls, and then replays an arrow move as a mouse
        /// sequence. It sets e.Handled only when the screen needs a refresh.
        /// </summary>
        private void GridArea_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys are ignored while a mouse drag is in progress, and the stored key event is
            // cleared so a stale one is not left behind.
            if (mouseDown)
            {
                _keyEvent = null;
                return;
            }
            // キーボード操作のUndo
            if (keyDownUndo == null)
            {
                // The undo record is created only when none is pending, so auto-repeated KeyDown
                // events during one hold share it and the whole hold undoes as one step. The
                // before state is collected here with true; KeyUp collects with false.
                keyDownUndo = new UndoMouseEvent();
                keyDownUndo.OwnerUIParts = this;
                CollectUndoPointsInfo(keyDownUndo, true);
            }
            // Paired with UndoUtils.UnLock further down, and no return lies between them, so the
            // lock is always released.
            UndoUtils.Lock();
            _keyEvent = e;    // グリッド計算Native用
            // Step size in screen pixels: 1 by default, 4 with Shift, 0.1 with Alt and 0 with
            // Ctrl. Shift is tested first, so Shift+Alt gives 4.
            double distance = 1;
            _isMoveKey = true;
            bool _isRefreshScreen = false;

            // Shiftキー：4pixel
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                distance = 4;
            }

            // Altキー：0.1pixel
            else if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))
            {
                distance = 0.1;
            }

            // Ctrlキー
            else if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
            {
                // With Ctrl the step is 0, so a Ctrl+arrow press still reaches the arrow branches
                // below but replays a zero-length move.
                distance = 0;
                // Block move applies in mode 1 with exactly one selected intersection. Indices run
                // from 0 to dispGridHorCount or dispGridVerCount inclusive and wrap at both ends.
                // For example, with dispGridHorCount 4, Left from horIdx 0 gives -1, which wraps
                // to 4.
                if (_geoAdjMode == 1 && selectedRectangles.Count == 1)
                {
                    // ブロック移動
                    RectIntersection rectItr = selectedRectangles.ElementAt(0);
                    int horIdx = (int)rectItr.HorIdx;
                    int verIdx = (int)rectItr.VerIdx;
                    if (e.Key == Key.Left)
                    {
                        horIdx--;
                        if (horIdx < 0)
                        {
                            horIdx = dispGridHorCount;
                        }
                        _isRefreshScreen = true;
                    }
                    else if (e.Key == Key.Right)
                    {
                        horIdx++;
                        if (horIdx > dispGridHorCount)
                        {
                            horIdx = 0;
                        }
                        _isRefreshScreen = true;
                    }
                    else if (e.Key == Key.Up)
                    {
                        verIdx--;
                        if (verIdx < 0)
                        {
                            verIdx = dispGridVerCount;
                        }
                        _isRefreshScreen = true;
                    }
                    else if (e.Key == Key.Down)
                    {
                        verIdx++;
                        if (verIdx > dispGridVerCount)
                        {
                            verIdx = 0;
                        }
                        _isRefreshScreen = true;
                    }
                    // The old selection is cleared first so that selectedRectangles and
                    // selectedPoints each hold exactly the one new entry. A non-arrow key with
                    // Ctrl reselects the same intersection.
                    rectItr.Selected = false;
                    this.selectedRectangles.Clear();
                    this.selectedPoints.Clear();
                    // Row-major index with dispGridHorCount + 1 columns per row. With
                    // dispGridHorCount 4, verIdx 2 and horIdx 3, the index is 2 * 5 + 3 = 13.
                    int index = verIdx * (dispGridHorCount + 1) + horIdx;
                    geoGridRectangles.ElementAt(index).Selected = true;
                    this.selectedRectangles.Add(geoGridRectangles.ElementAt(index));
                    //表示座標位置を変更
                    System.Windows.Shapes.Rectangle cursorTarget = selectedRectangles.ElementAt(0).Rectangle;
                    // The selected point is the centre of the newly selected rectangle's shape, in
                    // canvas coordinates.
                    Point cursorTargetPoit = GetCenterPoint(cursorTarget);
                    Point selectedPoint = new(cursorTargetPoit.X, cursorTargetPoit.Y);
                    this.selectedPoints.Add(selectedPoint);
                    _isUpdateCursor = true;
                }
                else if (e.Key == Key.Left)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineLeft();
                    _isRefreshScreen = true;
                }
                else if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineRight();
                    _isRefreshScreen = true;
                }
                else if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineUp();
                    _isRefreshScreen = true;
                }
                else if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineDown();
                    _isRefreshScreen = true;
                }
            }
            Point moveDistance = new Point(0, 0);
            
            // 左キー
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
            {
                _isMoveKey = true;
                // Dividing by the scale converts screen pixels to canvas units. DrawMovingGrids
                // multiplies by the same scale again for the native call. For example, with
                // realScaleX 2 and Shift, the canvas step is 4 / 2 = 2 and the native step is 2 *
                // 2 = 4.
                moveDistance.X -= distance / realScaleX;
                _isRefreshScreen = true;
            }
            // 上キー
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                _isMoveKey = true;
                moveDistance.Y -= distance / realScaleY;
                _isRefreshScreen = true;
            }
            // 右キー
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                _isMoveKey = true;
                moveDistance.X += distance / realScaleX;
                _isRefreshScreen = true;
            }
            // 下キー
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                _isMoveKey = true;
                moveDistance.Y += distance / realScaleY;
                _isRefreshScreen = true;
            }
            // +キー
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Add) || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
            {
                // Zoom keys call the zoom button handlers with placeholder arguments. _isMoveKey
                // is cleared so no drag is replayed.
                gridZoomIn_Click(new object(), new RoutedEventArgs());
                _isRefreshScreen = true;
                _isMoveKey = false;
            }
            // -キー
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Subtract) || e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus))
            {
                gridZoomOut_Click(new object(), new RoutedEventArgs());
                _isRefreshScreen = true;
                _isMoveKey = false;
            }
            // Tabキー
            else if (e.Key == Key.Tab)
            {
                // idx検索
                if (this.selectedRectangles.Count == 1)
                {
                    int selIdx = 0;
                    for (int i = 0; i < geoGridRectangles.Count; i++)
                    {
                        if (this.selectedRectangles.ElementAt(0).HorIdx == geoGridRectangles.ElementAt(i).HorIdx && this.selectedRectangles.ElementAt(0).VerIdx == geoGridRectangles.ElementAt(i).VerIdx)
                        {
                            selIdx = i;
                            break;
                        }
                    }
                    if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
                    {
                        selIdx--;
                        if (selIdx < 0)
                        {
                            // For example, with 25 intersections, stepping back from index 0 gives
                            // -1, which wraps to 24. Stepping forward from 24 wraps to 0.
                            selIdx = geoGridRectangles.Count - 1;
                        }
                    }
                    else
                    {
                        selIdx++;
                        if (selIdx >= geoGridRectangles.Count)
                        {
                            selIdx = 0;
                        }
                    }
                    // Rectangle選択解除
                    this.selectedRectangles.ElementAt(0).Selected = false;
                    this.selectedRectangles.Clear();
                    this.selectedPoints.Clear();
                    geoGridRectangles.ElementAt(selIdx).Selected = true;
                    selectedRectangles.Add(geoGridRectangles.ElementAt(selIdx));
                    //表示座標位置を変更
                    System.Windows.Shapes.Rectangle cursorTarget = selectedRectangles.ElementAt(0).Rectangle;
                    Point cursorTargetPoit = GetCenterPoint(cursorTarget);
                    Point selectedPoint = new(cursorTargetPoit.X, cursorTargetPoit.Y);
                    this.selectedPoints.Add(selectedPoint);
                    ShowCoordinate();
                    _isUpdateCursor = true;
                }
                _isMoveKey = false;
                _isRefreshScreen = true;
            }

            else
            {
                // Any other key moves nothing. _isRefreshScreen keeps whatever the Ctrl block set,
                // which decides e.Handled.
                _isMoveKey = false;
            }

            // The key move is replayed as down, move and up at a start point offset by
            // moveDistance, so it goes through the same code as a pointer drag. The start point is
            // the first selection's centre, or its left, top, right or bottom Bezier handle when
            // _bezierOpePointIdx is 1 to 4. Any other index keeps the centre.
            if ((mouseDown == false) && _isMoveKey && (selectedRectangles.Count > 0))
            {
                Point point = GetCenterPoint(selectedRectangles[0].Rectangle);
                switch (_bezierOpePointIdx)
                {
                    case 1:
                        point = selectedRectangles[0].BezierOpePointLeft;
                        break;
                    case 2:
                        point = selectedRectangles[0].BezierOpePointTop;
                        break;
                    case 3:
                        point = selectedRectangles[0].BezierOpePointRight;
                        break;
                    case 4:
                        point = selectedRectangles[0].BezierOpePointBottom;
                        break;
                }
                Grid_MouseLeftButtonDown(point);
                point.X += moveDistance.X;
                point.Y += moveDistance.Y;
                Grid_MouseMove(point);
                Grid_MouseLeftButtonUp(point);
            }
            UndoUtils.UnLock();
            // The pending undo record is kept only when this press both moved something and needs
            // a refresh. Otherwise it is dropped, so KeyUp adds no empty undo step.
            if (!(_isRefreshScreen && _isMoveKey))
            {
                keyDownUndo = null;
            }
            _isMoveKey = false;
            // Unhandled keys keep routing to other handlers.
            e.Handled = _isRefreshScreen;
        }

        /// <summary>
        /// Completes the undo record started in KeyDown by collecting the after state, then pushes
        /// it as one step. Nothing is added if no record is pending or nothing is selected. The
        /// record is always cleared so the next press starts fresh.
        /// </summary>
        private void GridArea_KeyUp(object sender, KeyEventArgs e)
        {
            if (keyDownUndo != null && selectedRectangles.Count > 0)
            {
                CollectUndoPointsInfo(keyDownUndo, false);
                keyDownUndo.IsMouseUp = true;
                UndoUtils.Add(keyDownUndo);
            }
            keyDownUndo = null;
        }

        private void UiPage_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Converts the pointer position into gridContainer's coordinate space by subtracting
            // the container's offset within this page.
            Point ptMGrid = e.GetPosition(sender as IInputElement);

            // グリッドの座標系に合わせる
            Point ptGridOffset = gridContainer.TranslatePoint(new Point(0, 0), this);
            ptMGrid.X -= ptGridOffset.X;
            ptMGrid.Y -= ptGridOffset.Y;
        }
        #endregion

        #region 線掴み移動
        /// <summary>
        /// 選択されたグリッドのグリッド番号を算出
        /// </summary>
        private void CalcCurSelectedRect()
        {
            // 999 and 0 are starting sentinels for the minimum and maximum scans. With no
            // selection, the start fields stay 999 and the end fields stay 0.
            _selectedPointStartRow = 999;
            _selectedPointStartCol = 999;
            _selectedPointEndRow = 0;
            _selectedPointEndCol = 0;

            for (int i = 0; i < selectedRectangles.Count; i++)
            {
                // The part of the name after prefixRectangle is split on underscores. Element 1 is
                // read as the row and element 2 as the column, and element 0 is ignored. For
                // example, a remainder "_2_3" gives row 2 and column 3. int.Parse throws if either
                // part is not numeric.
                var tag = selectedRectangles[i].Rectangle.Name.Replace(prefixRectangle, "").Split("_");
                int _row = int.Parse(tag[1]);
                int _column = int.Parse(tag[2]);
                if (_row <= _selectedPointStartRow)
                {
                    _selectedPointStartRow = _row;
                }
                if (_row >= _selectedPointEndRow)
                {
                    _selectedPointEndRow = _row;
                }
                if (_column <= _selectedPointStartCol)
                {
                    _selectedPointStartCol = _column;
                }
                if (_column >= _selectedPointEndCol)
                {
                    _selectedPointEndCol = _column;
                }
            }
        }

        /// <summary>
        /// グリッドの線を動かす
        /// 基本的に計算モジュール移動させる
        /// </summary>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        private Point DrawMovingGrids(Point endPoint)
        {
            // 開始点からの距離
            double distanceX = endPoint.X - mouseDownPoint.X;
            double distanceY = endPoint.Y - mouseDownPoint.Y;
            // 移動可能範囲チェックx
            if ((_limitXMin != uint.MaxValue && endPoint.X < _limitXMin) ||
               (_limitXMax != uint.MaxValue && endPoint.X > _limitXMax))
            {
                // x移動を相殺
                endPoint.X = mouseMovePoint.X;
            }
            // 移動可能範囲チェックy
            if ((_limitYMin != uint.MaxValue && endPoint.Y < _limitYMin) ||
               (_limitYMax != uint.MaxValue && endPoint.Y > _limitYMax))
            {
                // y移動を相殺
                endPoint.Y = mouseMovePoint.Y;
            }
            // 前回と比べた距離
            double distanceX2 = endPoint.X - mouseMovePoint.X;
            double distanceY2 = endPoint.Y - mouseMovePoint.Y;
            // Updated after clamping, so the next step is measured from the clamped position.
            mouseMovePoint = endPoint;

            bool outX = false;
            bool outY = false;

            if (_geoAdjMode == 1)
            {
                Point _selPoint1 = new Point();
                Point _selPoint2 = new Point();
                // GetMoveType returns a move kind and fills two grid-index points. Y is passed
                // where case 5 passes VerIdx and X where it passes HorIdx, so the range is
                // (Y1..Y2, X1..X2) in rows and columns.
                int moveType = GetMoveType(ref _selPoint1, ref _selPoint2);

                switch (moveType)
                {
                    // 交点移動
                    case 1:
                        // Steps are scaled back to native units. outX and outY come back set when
                        // the native calculator reports the move went out of range on that axis.
                        _gridCalcNative?.GridManager_MovePoint(_gridCalcHandle, (uint)_selPoint1.Y, (uint)_selPoint1.X, distanceX2 * realScaleX, distanceY2 * realScaleY, ref outX, ref outY);
                        break;
                    // 横線移動
                    case 2:
                        _gridCalcNative?.GridManager_MoveLineHorMulti(_gridCalcHandle, (uint)_selPoint1.Y, (uint)_selPoint1.X, (uint)_selPoint2.X, distanceX2 * realScaleX, distanceY2 * realScaleY, ref outX, ref outY);
                        break;
                    // 縦線移動
                    case 3:
                        {
                            _gridCalcNative?.GridManager_MoveLineVerMulti(_gridCalcHandle, (uint)_selPoint1.Y, (uint)_selPoint2.Y, (uint)_selPoint1.X, distanceX2 * realScaleX, distanceY2 * realScaleY, ref outX, ref outY);
                        }
                        break;
                    // 面移動
                    case 4:
                        _gridCalcNative?.GridManager_MoveAreaMulti(_gridCalcHandle, (uint)_selPoint1.Y, (uint)_selPoint2.Y, (uint)_selPoint1.X, (uint)_selPoint2.X, distanceX2 * realScaleX, distanceY2 * realScaleY, ref outX, ref outY);
                        break;
                    // 複数点移動
                    case 5:
                        // Multiple points each move by the same step, one call per point. A limit
                        // is recorded as soon as any single point reports out of range.
                        foreach (RectIntersection rectIntersection in this.selectedRectangles)
                        {
                            _gridCalcNative?.GridManager_MovePoint(_gridCalcHandle, rectIntersection.VerIdx, rectIntersection.HorIdx, distanceX2 * realScaleX, distanceY2 * realScaleY, ref outX, ref outY);
                            if (outX)
                            {
                                // プラスマイナスで判定
                                if (distanceX2 > 0)
                                {
                                    _limitXMax = endPoint.X - distanceX2;
                                }
                                else
                                {
                                    _limitXMin = endPoint.X - distanceX2;
                                }
                            }
                            if (outY)
                            {
                                // プラスマイナスで判定
                                if (distanceY2 > 0)
                                {
                                    _limitYMax = endPoint.Y - distanceY2;
                                }
                                else
                                {
                                    _limitYMin = endPoint.Y - distanceY2;
                                }
                            }
                        }
                        break;
                }
                // The limit is set to endPoint minus the step, which is the position before this
                // step. For example, if the previous X was 100 and now is 103 and outX is set,
                // _limitXMax becomes 100, so later moves beyond 100 are pinned by the check above.
                if (outX)
                {
                    // プラスマイナスで判定
                    if (distanceX2 > 0)
                    {
                        _limitXMax = endPoint.X - distanceX2;
                    }
                    else
                    {
                        _limitXMin = endPoint.X - distanceX2;
                    }
                }
                if (outY)
                {
                    // プラスマイナスで判定
                    if (distanceY2 > 0)
                    {
                        _limitYMax = endPoint.Y - distanceY2;
                    }
                    else
                    {
                        _limitYMin = endPoint.Y - distanceY2;
                    }
                }

            }
            else
            {
                // Outside mode 1 the grid is a 2×2 set of corners: (0,0) is left-top, (1,0)
                // right-top, (0,1) left-bottom and (1,1) right-bottom. The matching view model
                // fields are read and written by name. Unlike the native path, the canvas step is
                // added without scaling.
                RectIntersection selRectIntersection = selectedRectangles.ElementAt(0);
                // 四隅
                if (selRectIntersection.HorIdx == 0 && selRectIntersection.VerIdx == 0)
                {
                    double lth = (double)Utilities.Utilities.GetFieldValueByName(viewModel, "FourCornerLTH");
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLTH", lth + distanceX2);
                    double ltv = (double)Utilities.Utilities.GetFieldValueByName(viewModel, "FourCornerLTV");
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLTV", ltv + distanceY2);
                }
                else if (selRectIntersection.HorIdx == 1 && selRectIntersection.VerIdx == 0)
                {
                    double rth = (double)Utilities.Utilities.GetFieldValueByName(viewModel, "FourCornerRTH");
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRTH", rth + distanceX2);
                    double rtv = (double)Utilities.Utilities.GetFieldValueByName(viewModel, "FourCornerRTV");
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRTV", rtv + distanceY2);
                }
                else if (selRectIntersection.HorIdx == 0 && selRectIntersection.VerIdx == 1)
                {
                    double lbh = (double)Utilities.Utilities.GetFieldValueByName(viewModel, "FourCornerLBH");
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLBH", lbh + distanceX2);
                    double lbv = (double)Utilities.Utilities.GetFieldValueByName(viewModel, "FourCornerLBV");
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLBV", lbv + distanceY2);
                }
                else if (selRectIntersection.HorIdx == 1 && selRectIntersection.VerIdx == 1)
                {
                    double rbh = (double)Utilities.Utilities.GetFieldValueByName(viewModel, "FourCornerRBH");
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRBH", rbh + distanceX2);
                    double rbv = (double)Utilities.Utilities.GetFieldValueByName(viewModel, "FourCornerRBV");
                    Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRBV", rbv + distanceY2);
                }

            }
            // 描き替え
            for (int i = 0; i < this.selectedRectangles.Count; i++)
            {
                if (!this.selectedRectangles[i].Locked)
                {
                    DrawMovingGridsBezierByOpePoint(selectedRectangles[i], distanceX2, distanceY2);
                }
            }
            // グリッド計算Native用
            _gridCalcNative?.GridManager_RefreshAllPoint(_gridCalcHandle);

            // Returns the offset from the drag start computed before clamping, not the clamped
            // step.
            return new Point(distanceX, distanceY);
        }

        /// <summary>
        /// グリッドの線の制御点を動かす
        /// 基本的に計算モジュール移動させる
        /// </summary>
        /// <param name="endPoint"></param>
        private void DrawMovingGridsBezier(Point endPoint)
        {
            // Moves one Bezier control handle by the step since the last move. This only applies
            // when exactly one intersection is selected. Handles are stored in canvas coordinates
            // and are sent to the native calculator as offsets from their anchor intersection's
            // centre, scaled by realScale.
            double distanceX = endPoint.X - mouseMovePoint.X;
            double distanceY = endPoint.Y - mouseMovePoint.Y;
            mouseMovePoint = endPoint;
            if (this.selectedRectangles.Count == 1)
            {
                RectIntersection t = this.selectedRectangles.ElementAt(0);
                Point sp = GetCenterPoint(t.Rectangle);
                switch (_bezierOpePointIdx)
                {
                    case 1:
                        // 制御点座標を変更
                        t.BezierOpePointLeft = new Point(t.BezierOpePointLeft.X + distanceX, t.BezierOpePointLeft.Y + distanceY);
                        //制御点座標を表示オブジェクトに反映
                        _bezierOpeLineLeft.X2 = t.BezierOpePointLeft.X;
                        _bezierOpeLineLeft.Y2 = t.BezierOpePointLeft.Y;
                        // The handle marker is positioned by its top-left corner, so half its
                        // width is subtracted to centre it on the control point.
                        _bezierOpePointLeft.SetValue(Canvas.LeftProperty, t.BezierOpePointLeft.X - _bezierPointWhith / 2);
                        _bezierOpePointLeft.SetValue(Canvas.TopProperty, t.BezierOpePointLeft.Y - _bezierPointWhith / 2);
                        // 指定点を移動
                        RectIntersection t2 = geoGridRectangles.ElementAt((int)t.VerIdx * (dispGridHorCount + 1) + (int)t.HorIdx - 1);
                        Point sp2 = GetCenterPoint(t2.Rectangle);
                        _gridCalcNative?.GridManager_SetSmoothLine(_gridCalcHandle, t.HorIdx - 1, t.VerIdx, 0, (t2.BezierOpePointRight.X - sp2.X) * realScaleX, (t2.BezierOpePointRight.Y - sp2.Y) * realScaleY, (t.BezierOpePointLeft.X - sp.X) * realScaleX, (t.BezierOpePointLeft.Y - sp.Y) * realScaleY);
                        break;
                    case 2:
                        // 制御点座標を変更
                        t.BezierOpePointTop = new Point(t.BezierOpePointTop.X + distanceX, t.BezierOpePointTop.Y + distanceY);
                        //制御点座標を表示オブジェクトに反映
                        _bezierOpeLineTop.X2 = t.BezierOpePointTop.X;
                        _bezierOpeLineTop.Y2 = t.BezierOpePointTop.Y;
                        _bezierOpePointTop.SetValue(Canvas.LeftProperty, t.BezierOpePointTop.X - _bezierPointWhith / 2);
                        _bezierOpePointTop.SetValue(Canvas.TopProperty, t.BezierOpePointTop.Y - _bezierPointWhith / 2);
                        // 指定点を移動
                        RectIntersection t3 = geoGridRectangles.ElementAt(((int)t.VerIdx - 1) * (dispGridHorCount + 1) + (int)t.HorIdx);
                        Point sp3 = GetCenterPoint(t3.Rectangle);
                        _gridCalcNative?.GridManager_SetSmoothLine(_gridCalcHandle, t.HorIdx, t.VerIdx - 1, 1, (t3.BezierOpePointBottom.X - sp3.X) * realScaleX, (t3.BezierOpePointBottom.Y - sp3.Y) * realScaleY, (t.BezierOpePointTop.X - sp.X) * realScaleX, (t.BezierOpePointTop.Y - sp.Y) * realScaleY);
                        break;
                    case 3:
                        // 制御点座標を変更
                        t.BezierOpePointRight = new Point(t.BezierOpePointRight.X + distanceX, t.BezierOpePointRight.Y + distanceY);
                        //制御点座標を表示オブジェクトに反映
                        _bezierOpeLineRight.X2 = t.BezierOpePointRight.X;
                        _bezierOpeLineRight.Y2 = t.BezierOpePointRight.Y;
                        _bezierOpePointRight.SetValue(Canvas.LeftProperty, t.BezierOpePointRight.X - _bezierPointWhith / 2);
                        _bezierOpePointRight.SetValue(Canvas.TopProperty, t.BezierOpePointRight.Y - _bezierPointWhith / 2);
                        // 指定点を移動
                        RectIntersection t4 = geoGridRectangles.ElementAt((int)t.VerIdx * (dispGridHorCount + 1) + (int)t.HorIdx + 1);
                        Point sp4 = GetCenterPoint(t4.Rectangle);
                        _gridCalcNative?.GridManager_SetSmoothLine(_gridCalcHandle, t.HorIdx, t.VerIdx, 0, (t.BezierOpePointRight.X - sp.X) * realScaleX, (t.BezierOpePointRight.Y - sp.Y) * realScaleY, (t4.BezierOpePointLeft.X - sp4.X) * realScaleX, (t4.BezierOpePointLeft.Y - sp4.Y) * realScaleY);
                        break;
                    case 4:
                        // 制御点座標を変更
                        t.BezierOpePointBottom = new Point(t.BezierOpePointBottom.X + distanceX, t.BezierOpePointBottom.Y + distanceY);
                        //制御点座標を表示オブジェクトに反映
                        _bezierOpeLineBottom.X2 = t.BezierOpePointBottom.X;
                        _bezierOpeLineBottom.Y2 = t.BezierOpePointBottom.Y;
                        _bezierOpePointBottom.SetValue(Canvas.LeftProperty, t.BezierOpePointBottom.X - _bezierPointWhith / 2);
                        _bezierOpePointBottom.SetValue(Canvas.TopProperty, t.BezierOpePointBottom.Y - _bezierPointWhith / 2);
                        // 指定点を移動
                        RectIntersection t5 = geoGridRectangles.ElementAt(((int)t.VerIdx + 1) * (dispGridHorCount + 1) + (int)t.HorIdx);
                        Point sp5 = GetCenterPoint(t5.Rectangle);
                        _gridCalcNative?.GridManager_SetSmoothLine(_gridCalcHandle, t.HorIdx, t.VerIdx, 1, (t.BezierOpePointBottom.X - sp.X) * realScaleX, (t.BezierOpePointBottom.Y - sp.Y) * realScaleY, (t5.BezierOpePointTop.X - sp5.X) * realScaleX, (t5.BezierOpePointTop.Y - sp5.Y) * realScaleY);
                        break;
                }
                // The refresh runs only after a handle was set, inside the single-selection
                // branch.
                _gridCalcNative?.GridManager_RefreshAllPoint(_gridCalcHandle);
            }
        }
        #endregion
    }
}
