/*
 * Moves the points of a projector geometry-adjust grid by keyboard and mouse drag, and keeps the
 * Bezier tangent handles in step with those points. Arrow keys move the selected point by
 * replaying a press, move and release through the mouse handlers. Shift+arrow and Tab instead
 * change which grid point is selected, or scroll the view. DrawMovingGrids turns each drag step
 * into an incremental delta from mouseMovePoint. In grid mode 1 it sends that delta to the native
 * grid manager, scaled by realScaleX/realScaleY; in other modes it adds the delta to the view
 * model's four-corner values. It then shifts the Bezier handles and refreshes the native points. A
 * key press opens an undo record holding the points' state before the move, and the matching key
 * release completes the record and stores it.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Pages.Object.Device;
using Wpf.Ui.Controls;
using static System.Net.WebRequestMethods;

namespace LorviZa.Views.Pages.Object.Device;

/// <summary>
/// Interaction logic for Projector3DSimGeoAdjustGridPanel.xaml
/// </summary>
public partial class Projector3DSimGeoAdjustGridPanel : BasePage
{
    /// <summary>
    /// Handles the KeyDown event of the GridArea control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
    private void GridArea_KeyDown(object sender, KeyEventArgs e)
    {
        // Keys are ignored during a mouse drag, so keyboard moves cannot interleave with the
        // drag's own press, move and release state; the stored key event is cleared as well.
        if (mouseDown)
        {
            _keyEvent = null;
            return;
        }

        // The undo record is created only on the first press. While an arrow key auto-repeats, the
        // record survives (see the reset near the end), so one before-snapshot, taken with true,
        // covers the whole hold. GridArea_KeyUp then adds the after-snapshot.
        if (keyDownUndo == null)
        {
            keyDownUndo = new();
            keyDownUndo.OwnerUIParts = this;
            CollectUndoPointsInfo(keyDownUndo, true);
        }

        // 暫停Undo錄制功能
        UndoUtils.Lock();

        _keyEvent = e;
        // Step size in grid units per press: 1 by default, 4 with Alt, 0.1 with Ctrl and 0 with
        // Shift. Alt is tested first, so Alt+Ctrl still gives 4.
        double keyDownValue = 1;
        bool handled = false;
        _isMoveKey = true;

        if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))
        {
            keyDownValue = 4;
        }
        else if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
        {
            keyDownValue = 0.1;
        }
        else if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
        {
            // Shift+arrow does not move points. In grid mode 1 with exactly one selected point it
            // moves the selection; otherwise it scrolls the view.
            keyDownValue = 0;

            if (_geoAdjMode == 1 && selectedRectangles.Count == 1)
            {
                RectIntersection currSelectRect = selectedRectangles.ElementAt(0);
                // Indices wrap at both ends. The grid has dispGridHorCount+1 columns and
                // dispGridVerCount+1 rows, so valid indices run from 0 to dispGridHorCount and
                // from 0 to dispGridVerCount.
                int horIdx = (int)currSelectRect.HorIdx, verIdx = (int)currSelectRect.VerIdx;

                if (e.Key == Key.Left)
                {
                    horIdx--;
                    if (horIdx < 0) horIdx = dispGridHorCount;
                    handled = true;
                }
                else if (e.Key == Key.Right)
                {
                    horIdx++;
                    if (horIdx > dispGridHorCount) horIdx = 0;
                    handled = true;
                }
                else if (e.Key == Key.Up)
                {
                    verIdx--;
                    if (verIdx < 0) verIdx = dispGridVerCount;
                    handled = true;
                }
                else if (e.Key == Key.Down)
                {
                    verIdx++;
                    if (verIdx > dispGridVerCount) verIdx = 0;
                    handled = true;
                }
                currSelectRect.Selected = false;   //切換選中的rectangle
                selectedRectangles.Clear();
                selectedPoints.Clear();

                // geoGridRectangles is in row-major order. Example: dispGridHorCount 4 gives 5
                // columns; from column 0, row 2, Shift+Left wraps to column 4, giving index 2*5+4
                // = 14.
                int rectangleIdx = verIdx * (dispGridHorCount + 1) + horIdx;
                geoGridRectangles.ElementAt(rectangleIdx).Selected = true;
                selectedRectangles.Add(geoGridRectangles.ElementAt(rectangleIdx));

                // selectedPoints is kept in step with selectedRectangles by storing the center of
                // the newly selected rectangle.
                Rectangle rect = selectedRectangles.ElementAt(0).Rectangle;
                Point centerPoint = GetCenterPoint(rect);
                Point centerPoint1 = new(centerPoint.X, centerPoint.Y);

                selectedPoints.Add(centerPoint1);
            }
            else if (e.Key == Key.Left)
            {
                // Makes WPF re-evaluate command CanExecute states before the view scrolls.
                CommandManager.InvalidateRequerySuggested();
                mainsv.LineLeft();
                handled = true;
            }
            else if (e.Key == Key.Right)
            {
                CommandManager.InvalidateRequerySuggested();
                mainsv.LineRight();
                handled = true;
            }
            else if (e.Key == Key.Up)
            {
                CommandManager.InvalidateRequerySuggested();
                mainsv.LineUp();
                handled = true;
            }
            else if (e.Key == Key.Down)
            {
                CommandManager.InvalidateRequerySuggested();
                mainsv.LineDown();
                handled = true;
            }
        }

        // Offsets are in display units. The step is divided by realScaleX/realScaleY here and
        // multiplied back in DrawMovingGrids, so the native grid moves by exactly the step.
        // Example: Alt with realScaleX 0.5 gives an 8-unit display move and a 4-unit grid move.
        Point movePoints = new(0, 0);
        if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
        {
            movePoints.X -= keyDownValue / realScaleX;
            handled = true;
        }
        else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
        {
            movePoints.Y -= keyDownValue / realScaleY;
            handled = true;
        }
        else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
        {
            movePoints.X += keyDownValue / realScaleX;
            handled = true;
        }
        else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
        {
            movePoints.Y += keyDownValue / realScaleY;
            handled = true;
        }
        else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus) || e.KeyStates == Keyboard.GetKeyStates(Key.Add))
        {
            // Zoom keys reuse the button handlers with dummy arguments and do not count as moves,
            // so no drag is replayed and the undo record is dropped.
            gridZoomIn_Click(new(), new());
            handled = true;
            _isMoveKey = false;
        }
        else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
        {
            gridZoomOut_Click(new(), new());
            handled = true;
            _isMoveKey = false;
        }
        else if (e.Key == Key.Tab)
        {
            // Tab cycles through geoGridRectangles in list order and wraps at both ends; Shift+Tab
            // goes backwards. If the selected point's indices are not found, the search leaves
            // index 0 and stepping starts from there.
            if (selectedRectangles.Count == 1)
            {
                int rectangleIdx = 0;

                for (int i = 0; i < geoGridRectangles.Count; i++)
                {
                    if (selectedRectangles.ElementAt(0).HorIdx == geoGridRectangles.ElementAt(i).HorIdx && selectedRectangles.ElementAt(0).VerIdx == geoGridRectangles.ElementAt(i).VerIdx)
                    {
                        rectangleIdx = i;
                        break;
                    }
                }

                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
                {
                    rectangleIdx--;
                    if (rectangleIdx < 0)
                    {
                        rectangleIdx = geoGridRectangles.Count - 1;
                    }
                }
                else
                {
                    rectangleIdx++;
                    if (rectangleIdx >= geoGridRectangles.Count)
                    {
                        rectangleIdx = 0;
                    }
                }

                selectedRectangles.ElementAt(0).Selected = false;   //切換選中的rectangle
                selectedRectangles.Clear();
                selectedPoints.Clear();
                geoGridRectangles.ElementAt(rectangleIdx).Selected = true;
                selectedRectangles.Add(geoGridRectangles.ElementAt(rectangleIdx));

                Rectangle rect = selectedRectangles.ElementAt(0).Rectangle;
                Point centerPoint = GetCenterPoint(rect);
                Point centerPoint1 = new(centerPoint.X, centerPoint.Y);

                selectedPoints.Add(centerPoint1);

                ShowCoordinate();
            }

            // Tab is marked handled even without a single selection, which keeps WPF from moving
            // keyboard focus away from the grid.
            _isMoveKey = false;
            handled = true;
        }
        else
        {
            // Any other key is left unhandled and does not count as a move.
            _isMoveKey = false;
        }

        // 使用键盘控制鼠标方向按键移动网格点，实现同鼠标的拖动效果
        if (!mouseDown && _isMoveKey)
        {
            // The replayed drag starts at the center of the first selected point, or at one of its
            // Bezier handles when _bezierOpePointIdx is 1 to 4 (left, top, right, bottom).
            if (selectedRectangles.Count > 0)
            {
                Point currPoint = GetCenterPoint(selectedRectangles[0].Rectangle);
                if (_bezierOpePointIdx == 1)
                {
                    currPoint = selectedRectangles[0].BezierOpePointLeft;
                }
                else if (_bezierOpePointIdx == 2)
                {
                    currPoint = selectedRectangles[0].BezierOpePointTop;
                }
                else if (_bezierOpePointIdx == 3)
                {
                    currPoint = selectedRectangles[0].BezierOpePointRight;
                }
                else if (_bezierOpePointIdx == 4)
                {
                    currPoint = selectedRectangles[0].BezierOpePointBottom;
                }
                // Replays a full press, move and release through the mouse handlers, so keyboard
                // moves go through the same code path as a mouse drag, all inside the undo lock
                // taken above.
                Grid_MouseLeftButtonDown(currPoint);
                currPoint.X += movePoints.X;
                currPoint.Y += movePoints.Y;
                Grid_MouseMove(currPoint);
                Grid_MouseLeftButtonUp(currPoint);
            }
        }

        UndoUtils.UnLock();

        // The record is kept only for handled move keys, so an auto-repeating arrow reuses it.
        // Every other key discards it, so GridArea_KeyUp stores nothing.
        if (!handled || !_isMoveKey)
        {
            keyDownUndo = null;
        }
        _isMoveKey = false;

        // Marking the event handled stops it from reaching further handlers along the WPF routing
        // path.
        e.Handled = handled;
    }

    private void GridArea_KeyUp(object sender, KeyEventArgs e)
    {
        // Completes the record opened in GridArea_KeyDown with the after-state (false) and pushes
        // it as one undo step. Without a selection nothing moved, so nothing is stored.
        if (keyDownUndo != null &&              
            selectedRectangles.Count > 0)       //要選取了才能做上下左右鍵
        {
            CollectUndoPointsInfo(keyDownUndo, false);
            keyDownUndo.IsMouseUp = true;
            UndoUtils.Add(keyDownUndo);          //to add undo point
        }

        // Always cleared, so the next press starts a fresh record.
        keyDownUndo = null;
    }

    /// <summary>
    /// Handles the MouseLeave event of the UiPage control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
    private void UiPage_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        // Converts the mouse position to coordinates relative to gridContainer by subtracting the
        // container's offset within the page.
        Point mousePoint = e.GetPosition((UIElement)sender);
        Point margin = gridContainer.TranslatePoint(new Point(0, 0), this);

        mousePoint.X -= margin.X;
        mousePoint.Y -= margin.Y;
     }

    /// <summary>
    /// Computes the row and column range spanned by the selected points by parsing each rectangle
    /// name. After prefixRectangle is removed and the rest is split on underscores, part 1 is the
    /// row and part 2 the column. Example: selections at rows 2 and 4 and columns 1 and 3 give
    /// start row 2, end row 4, start column 1, end column 3. With no selection the starts stay at
    /// 999 and the ends at 0. int.Parse throws if a name does not have this form.
    /// </summary>
    private void CalcCurSelectedRect()
    {
        _selectedPointStartRow = 999;
        _selectedPointStartCol = 999;
        _selectedPointEndRow = 0;
        _selectedPointEndCol = 0;
        for (int i = 0; i < selectedRectangles.Count; i++)
        {
            string[] idxStr = selectedRectangles[i].Rectangle.Name.Replace(prefixRectangle, "").Split("_");
            int rowIdx = int.Parse(idxStr[1]);
            int colIdx = int.Parse(idxStr[2]);
            if (rowIdx <= _selectedPointStartRow)   _selectedPointStartRow = rowIdx;
            if (rowIdx >= _selectedPointEndRow) _selectedPointEndRow = rowIdx;
            if (colIdx <= _selectedPointStartCol) _selectedPointStartCol = colIdx;
            if (colIdx >= _selectedPointEndCol) _selectedPointEndCol = colIdx;
        }
    }

    /// <summary>
    /// 移动网格顶点并重新绘制网格
    /// </summary>
    /// <param name="endPoint">鼠标所在的坐标</param>
    private Point DrawMovingGrids(Point endPoint)
    {
        // The total offset from the press point is taken from the unclamped end point, and it is
        // what the method returns.
        double totalX = endPoint.X - mouseDownPoint.X;
        double totalY = endPoint.Y - mouseDownPoint.Y;

        // uint.MaxValue marks an axis as unbounded. A point beyond a recorded limit keeps that
        // axis at its previous position, so that axis's delta becomes zero while the other axis
        // can still move.
        if ((_limitXMin != uint.MaxValue && endPoint.X < _limitXMin) || (_limitXMax != uint.MaxValue && endPoint.X > _limitXMax))
        {
            endPoint.X = mouseMovePoint.X;
        }
        if ((_limitYMin != uint.MaxValue && endPoint.Y < _limitYMin) || (_limitYMax != uint.MaxValue && endPoint.Y > _limitYMax))
        {
            endPoint.Y = mouseMovePoint.Y;
        }

        // Deltas are incremental, measured from the previous move. mouseMovePoint is advanced here
        // so the next call measures from this point.
        double deltaX = endPoint.X - mouseMovePoint.X;
        double deltaY = endPoint.Y - mouseMovePoint.Y;
        mouseMovePoint = endPoint;
        bool limitXMaxOverCorrect = false;
        bool limitYMaxOverCorrect = false;
        if (_geoAdjMode == 1)
        {
            Point start = default;
            Point end = default;
            // GetMoveType sorts the selection into a move kind and fills start and end, with X as
            // the column and Y as the row. The native calls take the row before the column.
            int type = GetMoveType(ref start, ref end);
            switch (type)
            {
                // Move kinds: 1 is one point; 2 is a horizontal run of columns start.X..end.X on
                // row start.Y; 3 is a vertical run of rows start.Y..end.Y in column start.X; 4 is
                // a block; 5 moves each selected point on its own. Deltas are scaled from display
                // units to grid units.
                case 1:
                    _gridCalcNative.GridManager_MovePoint(_gridCalcHandle, (uint)start.Y, (uint)start.X, deltaX * realScaleX, deltaY * realScaleY, ref limitXMaxOverCorrect, ref limitYMaxOverCorrect);
                    break;
                case 2:
                    _gridCalcNative.GridManager_MoveLineHorMulti(_gridCalcHandle, (uint)start.Y, (uint)start.X, (uint)end.X, deltaX * realScaleX, deltaY * realScaleY, ref limitXMaxOverCorrect, ref limitYMaxOverCorrect);
                    break;
                case 3:
                    _gridCalcNative.GridManager_MoveLineVerMulti(_gridCalcHandle, (uint)start.Y, (uint)end.Y, (uint)start.X, deltaX * realScaleX, deltaY * realScaleY, ref limitXMaxOverCorrect, ref limitYMaxOverCorrect);
                    break;
                case 4:
                    _gridCalcNative.GridManager_MoveAreaMulti(_gridCalcHandle, (uint)start.Y, (uint)end.Y, (uint)start.X, (uint)end.X, deltaX * realScaleX, deltaY * realScaleY, ref limitXMaxOverCorrect, ref limitYMaxOverCorrect);
                    break;
                case 5:
                    foreach (var curRect in selectedRectangles)
                    {
                        _gridCalcNative.GridManager_MovePoint(_gridCalcHandle, curRect.VerIdx, curRect.HorIdx, deltaX * realScaleX, deltaY * realScaleY, ref limitXMaxOverCorrect, ref limitYMaxOverCorrect);
                        
                        // When the native call reports a correction, the limit is set to the
                        // position before this step, so further movement in that direction is
                        // clamped by the check above.
                        if (limitXMaxOverCorrect)
                        {
                            if (deltaX > 0)
                            {
                                _limitXMax = endPoint.X - deltaX;
                            }
                            else
                            {
                                _limitXMin = endPoint.X - deltaX;
                            }

                        }
                        if (limitYMaxOverCorrect)
                        {
                            if (deltaY > 0)
                            {
                                _limitYMax = endPoint.Y - deltaY;
                            }
                            else
                            {
                                _limitYMin = endPoint.Y - deltaY;
                            }
                        }
                    }
                    break;
            }

            // Example: moving right with deltaX 3 to endPoint.X 103, with a correction reported,
            // sets _limitXMax to 100. A later point at 105 exceeds that limit and leaves X
            // unchanged.
            if (limitXMaxOverCorrect)
            {
                if (deltaX > 0)
                {
                    _limitXMax = endPoint.X - deltaX;
                }
                else
                {
                    _limitXMin = endPoint.X - deltaX;
                }
            }
            if (limitYMaxOverCorrect)
            {
                if (deltaY > 0)
                {
                    _limitYMax = endPoint.Y - deltaY;
                }
                else
                {
                    _limitYMin = endPoint.Y - deltaY;
                }
            }
        }
        else
        {
            // Outside grid mode 1 the grid is a 2x2 set of corners. The selected point's
            // HorIdx/VerIdx pick which four-corner values receive the unscaled deltas. At least
            // one point must be selected.
            RectIntersection curRect = selectedRectangles.ElementAt(0);
            if (curRect.HorIdx == 0 && curRect.VerIdx == 0)
            {
                viewModel.FourCornerLTH += deltaX;
                viewModel.FourCornerLTV += deltaY;
            }
            else if (curRect.HorIdx == 1 && curRect.VerIdx == 0)
            {
                viewModel.FourCornerRTH += deltaX;
                viewModel.FourCornerRTV += deltaY;
            }
            else if (curRect.HorIdx == 0 && curRect.VerIdx == 1)
            {
                viewModel.FourCornerLBH += deltaX;
                viewModel.FourCornerLBV += deltaY;
            }
            else if (curRect.HorIdx == 1 && curRect.VerIdx == 1)
            {
                viewModel.FourCornerRBH += deltaX;
                viewModel.FourCornerRBV += deltaY;
            }
        }

        // Unlocked points have their Bezier handles shifted with them; locked points keep theirs.
        // The call returns at once outside mode 1.
        for (int i = 0; i < selectedRectangles.Count; i++)
        {
            if (!selectedRectangles[i].Locked)
            {
                DrawMovingGridsBezierByOpePoint(selectedRectangles[i], deltaX, deltaY);
            }
        }

        // Native points are refreshed once, after all moves and handle updates.
        _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

        return new Point(totalX, totalY);
    }

    /// <summary>
    /// 绘制Bezier控制点连线
    /// </summary>
    /// <param name="endPoint">当前坐标点</param>
    private void DrawMovingGridsBezier(Point endPoint)
    {
        // Uses the same incremental delta and mouseMovePoint update as DrawMovingGrids, but
        // applies the delta only to the dragged handle.
        double deltaX = endPoint.X - mouseMovePoint.X;
        double deltaY = endPoint.Y - mouseMovePoint.Y;
        mouseMovePoint = endPoint;

        // Handles are edited only when exactly one point is selected.
        if (selectedRectangles.Count == 1)
        {
            RectIntersection curRect = selectedRectangles.ElementAt(0);
            Point centerPoint = GetCenterPoint(curRect.Rectangle);
            switch (_bezierOpePointIdx)
            {
                case 1:
                    curRect.BezierOpePointLeft = new Point(curRect.BezierOpePointLeft.X + deltaX, curRect.BezierOpePointLeft.Y + deltaY);
                    _bezierOpeLineLeft.X2 = curRect.BezierOpePointLeft.X;
                    _bezierOpeLineLeft.Y2 = curRect.BezierOpePointLeft.Y;
                    // The marker is positioned by its top-left corner, so half of
                    // _bezierPointWhith is subtracted to center it on the handle.
                    _bezierOpePointLeft.SetValue(Canvas.LeftProperty, curRect.BezierOpePointLeft.X - _bezierPointWhith / 2);
                    _bezierOpePointLeft.SetValue(Canvas.TopProperty, curRect.BezierOpePointLeft.Y - _bezierPointWhith / 2);
                    // The left neighbor is at the row-major index minus one. Example: column 2,
                    // row 1 with dispGridHorCount 4 gives 1*5+2-1 = 6, which is column 1, row 1.
                    RectIntersection rect1 = geoGridRectangles.ElementAt((int)curRect.VerIdx * (dispGridHorCount + 1) + (int)curRect.HorIdx - 1);
                    Point center1 = GetCenterPoint(rect1.Rectangle);
                    // A segment is set at its left or top end, with direction 0 for horizontal and
                    // 1 for vertical. The first offset pair is the start end's outgoing handle and
                    // the second is the far end's incoming handle. Each is taken relative to its
                    // own point's center and scaled to grid units.
                    _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, curRect.HorIdx - 1, curRect.VerIdx, 0, (rect1.BezierOpePointRight.X - center1.X) * realScaleX, (rect1.BezierOpePointRight.Y - center1.Y) * realScaleY, (curRect.BezierOpePointLeft.X - centerPoint.X) * realScaleX, (curRect.BezierOpePointLeft.Y - centerPoint.Y) * realScaleY);
                    break;
                case 2:
                    curRect.BezierOpePointTop = new Point(curRect.BezierOpePointTop.X + deltaX, curRect.BezierOpePointTop.Y + deltaY);
                    _bezierOpeLineTop.X2 = curRect.BezierOpePointTop.X;
                    _bezierOpeLineTop.Y2 = curRect.BezierOpePointTop.Y;
                    _bezierOpePointTop.SetValue(Canvas.LeftProperty, curRect.BezierOpePointTop.X - _bezierPointWhith / 2);
                    _bezierOpePointTop.SetValue(Canvas.TopProperty, curRect.BezierOpePointTop.Y - _bezierPointWhith / 2);
                    // The upper neighbor is one full row of dispGridHorCount+1 entries back, and
                    // the segment is registered at that upper point with direction 1.
                    RectIntersection rect2 = geoGridRectangles.ElementAt(((int)curRect.VerIdx - 1) * (dispGridHorCount + 1) + (int)curRect.HorIdx);
                    Point center2 = GetCenterPoint(rect2.Rectangle);
                    _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, curRect.HorIdx, curRect.VerIdx - 1, 1, (rect2.BezierOpePointBottom.X - center2.X) * realScaleX, (rect2.BezierOpePointBottom.Y - center2.Y) * realScaleY, (curRect.BezierOpePointTop.X - centerPoint.X) * realScaleX, (curRect.BezierOpePointTop.Y - centerPoint.Y) * realScaleY);
                    break;
                case 3:
                    curRect.BezierOpePointRight = new Point(curRect.BezierOpePointRight.X + deltaX, curRect.BezierOpePointRight.Y + deltaY);
                    _bezierOpeLineRight.X2 = curRect.BezierOpePointRight.X;
                    _bezierOpeLineRight.Y2 = curRect.BezierOpePointRight.Y;
                    _bezierOpePointRight.SetValue(Canvas.LeftProperty, curRect.BezierOpePointRight.X - _bezierPointWhith / 2);
                    _bezierOpePointRight.SetValue(Canvas.TopProperty, curRect.BezierOpePointRight.Y - _bezierPointWhith / 2);
                    // This is the same kind of segment as case 1, seen from its left end: this
                    // point owns it, and the right neighbor supplies the incoming handle.
                    RectIntersection rect3 = geoGridRectangles.ElementAt((int)curRect.VerIdx * (dispGridHorCount + 1) + (int)curRect.HorIdx + 1);
                    Point center3 = GetCenterPoint(rect3.Rectangle);
                    _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, curRect.HorIdx, curRect.VerIdx, 0, (curRect.BezierOpePointRight.X - centerPoint.X) * realScaleX, (curRect.BezierOpePointRight.Y - centerPoint.Y) * realScaleY, (rect3.BezierOpePointLeft.X - center3.X) * realScaleX, (rect3.BezierOpePointLeft.Y - center3.Y) * realScaleY);
                    break;
                case 4:
                    curRect.BezierOpePointBottom = new Point(curRect.BezierOpePointBottom.X + deltaX, curRect.BezierOpePointBottom.Y + deltaY);
                    _bezierOpeLineBottom.X2 = curRect.BezierOpePointBottom.X;
                    _bezierOpeLineBottom.Y2 = curRect.BezierOpePointBottom.Y;
                    _bezierOpePointBottom.SetValue(Canvas.LeftProperty, curRect.BezierOpePointBottom.X - _bezierPointWhith / 2);
                    _bezierOpePointBottom.SetValue(Canvas.TopProperty, curRect.BezierOpePointBottom.Y - _bezierPointWhith / 2);
                    // The lower neighbor is one row forward, and this point owns the vertical
                    // segment.
                    RectIntersection rect4 = geoGridRectangles.ElementAt(((int)curRect.VerIdx + 1) * (dispGridHorCount + 1) + (int)curRect.HorIdx);
                    Point center4 = GetCenterPoint(rect4.Rectangle);
                    _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, curRect.HorIdx, curRect.VerIdx, 1, (curRect.BezierOpePointBottom.X - centerPoint.X) * realScaleX, (curRect.BezierOpePointBottom.Y - centerPoint.Y) * realScaleY, (rect4.BezierOpePointTop.X - center4.X) * realScaleX, (rect4.BezierOpePointTop.Y - center4.Y) * realScaleY);
                    break;
            }

            // Recomputes the native points so the new curve shape takes effect.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
        }
    }

    /// <summary>
    /// 绘制Bezier控制点连线
    /// </summary>
    /// <param name="rect">选中的顶点</param>
    /// <param name="deltaX">顶点横向偏移量</param>
    /// <param name="deltaY">顶点纵向偏移量</param>
    private void DrawMovingGridsBezierByOpePoint(RectIntersection rect, double deltaX, double deltaY)
    {
        // Shifts every existing handle of a moved point by the same delta, so its tangents keep
        // their shape relative to the point. Only grid mode 1 has handles.
        if (_geoAdjMode != 1) return;

        RectIntersection tmpRect;
        Point centerPoint = GetCenterPoint(rect.Rectangle);
        Point rectCenter;

        // A handle exists only toward a neighbor: left when HorIdx > 0, top when VerIdx > 0, and
        // right and bottom when the index is below the last one. The shared marker shapes are
        // moved each time, so with several selected points they show the handles of the last point
        // processed.
        if (rect.HorIdx > 0)
        {
            rect.BezierOpePointLeft = new Point(rect.BezierOpePointLeft.X + deltaX, rect.BezierOpePointLeft.Y + deltaY);
            _bezierOpeLineLeft.X2 = rect.BezierOpePointLeft.X;
            _bezierOpeLineLeft.Y2 = rect.BezierOpePointLeft.Y;
            _bezierOpePointLeft.SetValue(Canvas.LeftProperty, rect.BezierOpePointLeft.X - _bezierPointWhith / 2);
            _bezierOpePointLeft.SetValue(Canvas.TopProperty, rect.BezierOpePointLeft.Y - _bezierPointWhith / 2);
            tmpRect = geoGridRectangles.ElementAt(((int)rect.VerIdx) * (dispGridHorCount + 1) + (int)rect.HorIdx - 1);
            rectCenter = GetCenterPoint(tmpRect.Rectangle);
            // The native segment is updated only when either end has Bezier enabled; otherwise
            // only the stored handle moves.
            if (rect.IsBezierEnable || tmpRect.IsBezierEnable)
            {
                _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, rect.HorIdx - 1, rect.VerIdx, 0, (tmpRect.BezierOpePointRight.X - rectCenter.X) * realScaleX, (tmpRect.BezierOpePointRight.Y - rectCenter.Y) * realScaleY, (rect.BezierOpePointLeft.X - centerPoint.X) * realScaleX, (rect.BezierOpePointLeft.Y - centerPoint.Y) * realScaleY);
            }
        }
        if (rect.VerIdx > 0)
        {
            rect.BezierOpePointTop = new Point(rect.BezierOpePointTop.X + deltaX, rect.BezierOpePointTop.Y + deltaY);
            _bezierOpeLineTop.X2 = rect.BezierOpePointTop.X;
            _bezierOpeLineTop.Y2 = rect.BezierOpePointTop.Y;
            _bezierOpePointTop.SetValue(Canvas.LeftProperty, rect.BezierOpePointTop.X - _bezierPointWhith / 2);
            _bezierOpePointTop.SetValue(Canvas.TopProperty, rect.BezierOpePointTop.Y - _bezierPointWhith / 2);
            // The upper neighbor owns the vertical segment shared with this point.
            tmpRect = geoGridRectangles.ElementAt(((int)rect.VerIdx - 1) * (dispGridHorCount + 1) + (int)rect.HorIdx);
            rectCenter = GetCenterPoint(tmpRect.Rectangle);
            if (rect.IsBezierEnable || tmpRect.IsBezierEnable)
            {
                _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, rect.HorIdx, rect.VerIdx - 1, 1, (tmpRect.BezierOpePointBottom.X - rectCenter.X) * realScaleX, (tmpRect.BezierOpePointBottom.Y - rectCenter.Y) * realScaleY, (rect.BezierOpePointTop.X - centerPoint.X) * realScaleX, (rect.BezierOpePointTop.Y - centerPoint.Y) * realScaleY);
            }
        }
        if (rect.HorIdx < dispGridHorCount)
        {
            rect.BezierOpePointRight = new Point(rect.BezierOpePointRight.X + deltaX, rect.BezierOpePointRight.Y + deltaY);
            _bezierOpeLineRight.X2 = rect.BezierOpePointRight.X;
            _bezierOpeLineRight.Y2 = rect.BezierOpePointRight.Y;
            _bezierOpePointRight.SetValue(Canvas.LeftProperty, rect.BezierOpePointRight.X - _bezierPointWhith / 2);
            _bezierOpePointRight.SetValue(Canvas.TopProperty, rect.BezierOpePointRight.Y - _bezierPointWhith / 2);
            // The right neighbor supplies the far end's handle, and this point owns the segment.
            tmpRect = geoGridRectangles.ElementAt(((int)rect.VerIdx) * (dispGridHorCount + 1) + (int)rect.HorIdx + 1);
            rectCenter = GetCenterPoint(tmpRect.Rectangle);
            if (rect.IsBezierEnable || tmpRect.IsBezierEnable)
            {
                _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 0, (rect.BezierOpePointRight.X - centerPoint.X) * realScaleX, (rect.BezierOpePointRight.Y - centerPoint.Y) * realScaleY, (tmpRect.BezierOpePointLeft.X - rectCenter.X) * realScaleX, (tmpRect.BezierOpePointLeft.Y - rectCenter.Y) * realScaleY);
            }
        }
        if (rect.VerIdx < dispGridVerCount)
        {
            rect.BezierOpePointBottom = new Point(rect.BezierOpePointBottom.X + deltaX, rect.BezierOpePointBottom.Y + deltaY);
            _bezierOpeLineBottom.X2 = rect.BezierOpePointBottom.X;
            _bezierOpeLineBottom.Y2 = rect.BezierOpePointBottom.Y;
            _bezierOpePointBottom.SetValue(Canvas.LeftProperty, rect.BezierOpePointBottom.X - _bezierPointWhith / 2);
            _bezierOpePointBottom.SetValue(Canvas.TopProperty, rect.BezierOpePointBottom.Y - _bezierPointWhith / 2);
            // The lower neighbor is one row forward, and this point owns the vertical segment.
            tmpRect = geoGridRectangles.ElementAt(((int)rect.VerIdx + 1) * (dispGridHorCount + 1) + (int)rect.HorIdx);
            rectCenter = GetCenterPoint(tmpRect.Rectangle);
            if (rect.IsBezierEnable || tmpRect.IsBezierEnable)
            {
                _gridCalcNative.GridManager_SetSmoothLine(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 1, (rect.BezierOpePointBottom.X - centerPoint.X) * realScaleX, (rect.BezierOpePointBottom.Y - centerPoint.Y) * realScaleY, (tmpRect.BezierOpePointTop.X - rectCenter.X) * realScaleX, (tmpRect.BezierOpePointTop.Y - rectCenter.Y) * realScaleY);
            }
        }
    }
}
