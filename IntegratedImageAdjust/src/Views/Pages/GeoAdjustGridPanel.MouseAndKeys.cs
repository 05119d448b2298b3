/*
 * Handles mouse, wheel, keyboard and page lifecycle input for the geometry-adjust grid, where each
 * grid point is a small Canvas rectangle held in geoGridRectangles. A left-button release either
 * builds a new selection from the rubber-band drag, or, after a drag of an existing selection,
 * sends the changed geometry to the native grid manager and the output device. Arrow keys replay a
 * press, move and release through the same Grid_ handlers, so keyboard nudges and mouse drags
 * share one path. The shared flags mouseDown, _isMoveKey and _keyEvent steer these handlers, and
 * selectedRectangles and selectedPoints are kept in step. Undo records get their after-state on
 * button or key release and are added to UndoUtils only then. Loading restores the flip angle and
 * scroll position, and unloading saves the scroll position and the warp and Bezier data.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shapes;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;


namespace LorviZa.Views.Pages
{
    /// <summary>
    /// GeoAdjustGridPanel.xaml
    /// </summary>
    public partial class GeoAdjustGridPanel: BasePage
    {
        private void gridCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // In brick mode with keystone active, the release only frees the mouse capture.
            // Selection handling, geometry sending and undo recording are all skipped.
            if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE && _isKeyStone == true)
            {
                UIElement element = (UIElement)sender;
                element.ReleaseMouseCapture();
                return;
            }
            // The position is taken relative to the canvas that raised the event, which is the
            // same space the grid rectangles' Canvas.Left and Canvas.Top use.
            Point mouseUpPoint = e.GetPosition((UIElement)sender);
            Grid_MouseLeftButtonUp(mouseUpPoint);
            // The move undo record gets its after-state here and is marked as ended by a mouse-up.
            // It is added to the history only if there was a selection before or after the drag.
            // UnLock always runs, so the undo lock is released even when nothing is recorded.
            if (moveGridUndo != null)
            {
                CollectUndoPointsInfo(moveGridUndo, false);
                moveGridUndo.IsMouseUp = true;
                UndoUtils.UnLock();
                if (moveGridUndo.OldSelectedRectangles.Count > 0 || moveGridUndo.NewSelectedRectangles.Count > 0)
                {
                    UndoUtils.Add(moveGridUndo);
                }
            }
            // A pending Bezier undo record is added once and then cleared, so a later release
            // cannot add it again.
            if (bezierPointsUndo != null)
            {
                UndoUtils.Add(bezierPointsUndo);
                bezierPointsUndo = null;
            }
            // The capture is released in both paths so that the canvas does not keep receiving
            // mouse events after the button goes up.
            UIElement element2 = (UIElement)sender;
            element2.ReleaseMouseCapture();
        }

        /// <summary>
        /// Ends a press started by a real mouse or by the keyboard nudge in GridArea_KeyDown. When
        /// _isMoveKey is false, it builds a selection. Otherwise, or when a selection was only
        /// being dragged, it finishes the drag by sending the geometry. In every case it then
        /// resets the drag state.
        /// </summary>
        private void Grid_MouseLeftButtonUp(Point upPoint)
        {
            bool bInSelectRectangles = false;
            bool bSelectionUpdated = false;


            // A selection is rebuilt only when nothing is selected or Ctrl is held. With a
            // selection and no Ctrl, the press was a drag of the selected points, so the block
            // below handles it.
            if (mouseDown && _isMoveKey == false)
            {
                if (selectedRectangles.Count <= 0 || (_keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control)))
                {
                    // The Rect constructor normalises the two corners, so a drag toward the upper
                    // left gives the same box as one toward the lower right.
                    Rect r = new Rect(mouseDownPoint, upPoint);
                    int size = geoGridRectangles.Count;
                    for (int i = 0; i < size; i++)
                    {
                        Rectangle ret = geoGridRectangles[i].Rectangle;
                        // Grid slots with no rectangle are skipped, so such slots can never be
                        // selected by the drag box.
                        if (ret == null) continue;
                        Rect r1 = GetRect(ret);
                        Point p1 = GetCenterPoint(ret);

                        if (r.IntersectsWith(r1))       // Đã chọn
                        {
                            // A rectangle that is already selected is deselected with Ctrl in
                            // Bezier mode, which gives a Ctrl-drag toggle. In any other case it is
                            // appended to both lists again.
                            if (geoGridRectangles[i].Selected == true)      // Mở check selected
                            {
                                if (_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE && _keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
                                {
                                    geoGridRectangles[i].Selected = false;
                                    selectedRectangles.Remove(geoGridRectangles[i]);
                                    selectedPoints.Remove(p1);
                                }
                                else
                                {
                                    selectedRectangles.Add(geoGridRectangles[i]);
                                    selectedPoints.Add(p1);
                                }
                            }
                            else                                            // Chưa check selected
                            {
                                geoGridRectangles[i].Selected = true;
                                selectedRectangles.Add(geoGridRectangles[i]);
                                selectedPoints.Add(p1);
                            }
                            bInSelectRectangles = true;
                        }
                        else
                        {
                            // Points outside the box lose their selection flag, except when Ctrl
                            // is held outside brick mode. That is how Ctrl extends the selection
                            // in the other modes. Brick mode always deselects them.
                            if ((_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE) || (_keyEvent == null) || (!(_keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))))
                            {
                                geoGridRectangles[i].Selected = false;
                            }
                        }
                        // The centre was read from Canvas.Left and Canvas.Top, so writing it back
                        // puts the rectangle at the same place.
                        SetCenterPoint(ret, p1);
                    }

                    // xác định đoạn thẳng tồn tại dọc hoặc ngang
                    if (bInSelectRectangles == false)
                    {
                        // When the drag box touched no point, the drag is read as a line that cuts
                        // the grid. Each row's links between neighbouring points are tested, and a
                        // hit selects the whole row. The grid is stored row-major with
                        // dispPointHorCount points per row, so with 5 points per row, row 2 covers
                        // indices 10 to 14. The break stops after the first hit in that row and
                        // moves on to the next row.
                        for (int h = 0; h < dispPointVerCount; h++)
                        {
                            for (int w = 0; w < dispPointHorCount - 1; w++)
                            {
                                {
                                    Rectangle ret = geoGridRectangles[h * dispPointHorCount + w].Rectangle;
                                    Rectangle ret1 = geoGridRectangles[h * dispPointHorCount + w + 1].Rectangle;
                                    Point center1 = GetCenterPoint(ret);
                                    Point center2 = GetCenterPoint(ret1);
                                    if (IsLineSegmentIntersects(center1, center2, mouseDownPoint, upPoint))
                                    {
                                        for (int j = h * dispPointHorCount; j < (h + 1) * dispPointHorCount; j++)
                                        {
                                            geoGridRectangles[j].Selected = true;
                                            Point center3 = GetCenterPoint(geoGridRectangles[j].Rectangle);
                                            selectedRectangles.Add(geoGridRectangles[j]);
                                            selectedPoints.Add(center3);
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                        // Vertical links are then tested column by column, and a crossed column
                        // has every point in it selected. One drag line can select both rows and
                        // columns.
                        for (int w = 0; w < dispPointHorCount; w++)
                        {
                            for (int h = 0; h < dispPointVerCount - 1; h++)
                            {
                                Rectangle ret = geoGridRectangles[h * dispPointHorCount + w].Rectangle;
                                Rectangle ret1 = geoGridRectangles[(h + 1) * dispPointHorCount + w].Rectangle;
                                Point center1 = GetCenterPoint(ret);
                                Point center2 = GetCenterPoint(ret1);
                                if (IsLineSegmentIntersects(center1, center2, mouseDownPoint, upPoint))
                                {
                                    for (int j = 0; j < dispPointVerCount; j++)
                                    {
                                        geoGridRectangles[j * dispPointHorCount + w].Selected = true;
                                        Point center3 = GetCenterPoint(geoGridRectangles[j * dispPointHorCount + w].Rectangle);
                                        selectedRectangles.Add(geoGridRectangles[j * dispPointHorCount + w]);
                                        selectedPoints.Add(center3);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    
                    // With Bezier editing on, the new rectangle selection is handed to
                    // SelectedRect2Bezier.
                    if (_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE && _isBezierMode == true)
                    {
                        SelectedRect2Bezier();
                    }


                    // Brick mode allows one selected point, so only the first entry is kept. The
                    // rest are deselected and removed from both lists at the same positions, which
                    // keeps the two lists in step.
                    if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE && selectedRectangles.Count > 1)
                    {
                        for (int i = 1; i < selectedRectangles.Count; i++)
                        {
                            selectedRectangles.ElementAt(i).Selected = false;
                        }
                        selectedRectangles.RemoveRange(1, selectedRectangles.Count - 1);
                        selectedPoints.RemoveRange(1, selectedPoints.Count - 1);

                    }

                    // The Bezier handle points are first removed, then shown again only for a
                    // single selected point, so they never belong to a stale selection.
                    DeleteBezierOpePoint();
                    if (selectedRectangles.Count == 1)
                    {
                        ShowBezierOpePoint();
                    }
                    CalcCurSelectedRect();
                    bSelectionUpdated = true;
                   
                }
            }

            // Boundary Event----------------------------
            if (!bSelectionUpdated && mouseDown && selectedRectangles.Count > 0)
            {
                if (_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE)
                {
                    StoreLastBezierPointInfo();
                }
                if (_geoEnable)
                {
                    _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(viewModel.CurrentFmpOutput) + "manual_Geo.obj");
                    SendGeoObjData(_outputIndex, _gridCalcHandle, viewModel.IiaFmpDevice.IFmpOutputList.ElementAt(viewModel.FmpOutputIndex).IFmpOutput);
                }
            }

        // The coordinate display is refreshed unless the press came from coordinate input.
        if (mouseDown && !_isFromCoordinate)
            {
                ShowCoordinate();
            }
            // These lines run on every release: they clear the press flag and hide the selection
            // box.
            mouseDown = false;
            selectArea.Width = 0;
            selectArea.Height = 0;
            _isUpdateCursor = true;


            // All four drag limits are reset to one shared value, so the next press starts with no
            // limit left over from this one.
            _limitXMin = 4.294967295E+09;
            _limitXMax = 4.294967295E+09;
            _limitYMin = 4.294967295E+09;
            _limitYMax = 4.294967295E+09;

            //Forcus on gridCanvas
            Selector.SetIsSelected(gridCanvas, true);
            // Focus goes back to the canvas so that later arrow, Tab and +/- keys reach
            // GridArea_KeyDown.
            gridCanvas.Focus();

        }

        /// <summary>
        /// Ctrl plus wheel zooms, with smaller steps at small scales. Zooming out tests the bands
        /// with &lt;= and zooming in tests them with &lt;. So at scale 0.5 a zoom-out step is 0.02
        /// (giving 0.48) and a zoom-in step is 0.05 (giving 0.55). Without Ctrl the event is left
        /// unhandled and keeps routing.
        /// </summary>
        private void gridCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The Ctrl state comes from the last key event kept by GridArea_KeyDown, not from the
            // wheel event itself.
            if (_keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
            {
                if (e.Delta < 0)
                {
                    double factor = 0.1;
                    if (viewModel.Scale <= 0.3)
                        factor = 0.01;
                    else if (viewModel.Scale <= 0.5)
                        factor = 0.02;
                    else if (viewModel.Scale <= 1.00)
                        factor = 0.05;
                    else
                        factor = 0.1;
                    // The result is clamped to the range 0.1 to 10 in both directions.
                    viewModel.Scale = Math.Max(0.1, Math.Min(10, viewModel.Scale - factor));
                }
                else
                {
                    double factor = 0.1;
                    if (viewModel.Scale < 0.3)
                        factor = 0.01;
                    else if (viewModel.Scale < 0.5)
                        factor = 0.02;
                    else if (viewModel.Scale < 1.00)
                        factor = 0.05;
                    else
                        factor = 0.1;

                    viewModel.Scale = Math.Max(0.1, Math.Min(10, viewModel.Scale + factor));
                }
                // Marking the event handled stops any parent scroll viewer from also scrolling on
                // a Ctrl+wheel zoom.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Prepares the page each time it is shown. It hooks the window's message loop for
        /// horizontal wheel input, restores the view from the output's stored info, clears all
        /// selection state, and starts the cursor worker.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _isPageLoaded = true;
            var window = Window.GetWindow(this);
            if (window != null)
            {
                // WPF does not route horizontal wheel messages as input events, so a raw window
                // hook is added. Unloaded removes it again.
                _hwndSource = PresentationSource.FromVisual(window) as HwndSource;
                _hwndSource?.AddHook(HwndHook);
            }
            var fmpOut = IIAController.Controller.MasterDataManager.Default.GetObject(_projectId) as LorviZa.Model.FmpOutput;
            if (fmpOut != null)
            {
                // Reset Flip state
                if (fmpOut.FmpInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.Landscape)
                {
                    viewModel.FlipAngle = 0;
                }
                else if (fmpOut.FmpInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.Landscape_Flipped)
                {
                    viewModel.FlipAngle = 180;
                }
                else if (fmpOut.FmpInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.Portrait_Clockwise)
                {
                    viewModel.FlipAngle = 90;
                }
                else if (fmpOut.FmpInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.Portrait_Counterclockwise)
                {
                    viewModel.FlipAngle = 270;
                }
                // Restore Scrollbar
                mainsv.ScrollToHorizontalOffset(mainsv.ScrollableWidth * fmpOut.FmpInfo.GeoHorizontalOffset);
                mainsv.ScrollToVerticalOffset(mainsv.ScrollableHeight * fmpOut.FmpInfo.GeoVerticalOffset);
            }
            // Every grid rectangle is deselected, loses its Bezier handle selection and takes on
            // the current flip angle before it is redrawn.
            foreach (var rectangleInfo in geoGridRectangles)
            {
                rectangleInfo.Selected = false;
                rectangleInfo.IsBezierOpePointSelected = false;
                rectangleInfo.FlipAngle = viewModel.FlipAngle;
                rectangleInfo.refreshRectangle();
            }
            selectedRectangles.Clear();
            selectedPoints.Clear();
            DeleteBezierOpePoint();
            if (_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE)
            {
                ReLoadBezierPointInfo();
            }

            // ProcessShowCursor runs on a thread-pool thread rather than the UI thread.
            Task.Run(() => { ProcessShowCursor(); });

            // Undo and Redo availability is taken from the shared UndoUtils history, so records
            // kept from an earlier visit stay usable.
            viewModel.UndoEnable = UndoUtils.UndoCount() > 0;
            viewModel.RedoEnable = UndoUtils.RedoCount() > 0;


            // Broadcasts the ShowFmpGeoOptGrid message on the default weak-reference messenger
            // once loading is done.
            WeakReferenceMessenger.Default.Send("", MessageToken.ShowFmpGeoOptGrid);
        }

        /// <summary>
        /// Saves view and grid state when the page leaves the tree. The hook is removed with a null
        /// check because Loaded may not have found a window.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _isPageLoaded = false;
            _hwndSource?.RemoveHook(HwndHook);
            var fmpOut = IIAController.Controller.MasterDataManager.Default.GetObject(_projectId) as LorviZa.Model.FmpOutput;
            if (fmpOut != null)
            {
                if (mainsv.ScrollableWidth > 0)
                {
                    // The scroll position is saved as a fraction of the scrollable range, for
                    // example 300 / 600 = 0.5. When the content does not scroll, 0.5 is stored,
                    // which avoids a division by zero.
                    fmpOut.FmpInfo.GeoHorizontalOffset = mainsv.HorizontalOffset / mainsv.ScrollableWidth;
                }
                else
                {
                    fmpOut.FmpInfo.GeoHorizontalOffset = 0.5;
                }

                if (mainsv.ScrollableHeight > 0)
                {
                    fmpOut.FmpInfo.GeoVerticalOffset = mainsv.VerticalOffset / mainsv.ScrollableHeight;
                }
                else
                {
                    fmpOut.FmpInfo.GeoVerticalOffset = 0.5;
                }
            }

            // Warp data is always saved, but Bezier point data is saved only when Bezier mode is
            // active and geometry output is enabled.
            StoreLastWarpData();
            if ((_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE) && (_geoEnable == true))
            {
                StoreLastBezierPointInfo();
            }
        }

        /// <summary>
        /// Handles only the horizontal wheel message. Its signed delta is in the high word of
        /// wParam, and the cast to short keeps its sign, so a high word of 0xFF88 gives -120. The
        /// message is marked handled with a non-zero result, and every other message returns zero
        /// and is left untouched.
        /// </summary>
        private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEHWHEEL)
            {
                int delta = (short)((wParam.ToInt64() >> 16) & 0xffff);
                HandleHorizontalScroll(delta);
                handled = true;
                return new IntPtr(1);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The hook runs outside WPF input routing, so the scroll is queued on the dispatcher.
        /// Example: a delta of 120 moves the offset 40 units toward the right.
        /// </summary>
        private void HandleHorizontalScroll(int delta)
        {
            // Thread for UI
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The new offset is not clamped here, because ScrollToHorizontalOffset limits
                    // it to the scrollable range.
                    double newHorizontalOffset = mainsv.HorizontalOffset + (delta / 3.0);
                    mainsv.ScrollToHorizontalOffset(newHorizontalOffset);
                }
                catch (Exception)
                {
                }
            }));
        }

        /// 四角の中心坐標を取る
        private Point GetCenterPoint(System.Windows.Shapes.Rectangle Rectangle)
        {
            // The centre is the rectangle's top-left Canvas position plus half its size. For
            // example, Left 10, Top 20, Width 8 and Height 6 give (14, 23). An unset Canvas.Left
            // or Canvas.Top reads as NaN, which then carries into the result.
            Point point = new Point((double)Rectangle.GetValue(Canvas.LeftProperty), (double)Rectangle.GetValue(Canvas.TopProperty));
            Rect r1 = new Rect(point, new Size(Rectangle.Width, Rectangle.Height));
            Point centerPoint = new Point
            {
                X = point.X + r1.Size.Width / 2,
                Y = point.Y + r1.Size.Height / 2
            };
            return centerPoint;

        }
        /// 四角の座標を取る
        private Rect GetRect(System.Windows.Shapes.Rectangle Rectangle)
        {
            // Gives the rectangle's bounds in canvas coordinates. The drag box is tested against
            // these bounds.
            Point point = new Point((double)Rectangle.GetValue(Canvas.LeftProperty), (double)Rectangle.GetValue(Canvas.TopProperty));
            Rect r1 = new Rect(point, new Size(Rectangle.Width, Rectangle.Height));

            return r1;
        }
        /// 四角の中心坐標を設定する
        private void SetCenterPoint(System.Windows.Shapes.Rectangle Rectangle, Point center)
        {
            // This is the inverse of GetCenterPoint: half the size is subtracted from the centre
            // to get Canvas.Left and Canvas.Top.
            double x = center.X - Rectangle.Width / 2;
            double y = center.Y - Rectangle.Height / 2;
            Rectangle.SetValue(Canvas.LeftProperty, x);
            Rectangle.SetValue(Canvas.TopProperty, y);
        }

        /// <summary>
        /// Keyboard handling for the grid. Arrows without Shift nudge the selected point,
        /// Shift+arrows pick a neighbouring Bezier point or scroll, +/- zoom and Tab steps through
        /// points. Direction keys are rotated by FlipAngle so that they act in screen space.
        /// </summary>
        private void GridArea_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys are ignored during a mouse drag. The stored key event is also cleared, so Ctrl
            // is treated as released until the next key press.
            if (mouseDown == true)
            {
                _keyEvent = null;
                return;
            }

            // The undo record is created only for the first key-down. Auto-repeat key-downs reuse
            // it, so one held key becomes one undo step that GridArea_KeyUp completes.
            if (keyDownUndo == null)
            {
                keyDownUndo = new UndoMouseEvent();
                keyDownUndo.OwnerUIParts = this;
                CollectUndoPointsInfo(keyDownUndo, true);
            }
            UndoUtils.Lock();

            // The event is kept so that the mouse handlers can check Ctrl later.
            _keyEvent = e;

            // The nudge step in screen units is 1 by default, 4 with Alt and 0.1 with Ctrl. Shift
            // sets it to 0 because Shift changes the selection instead of moving a point.
            double offset = 1.0;
            bool isHandle = false;
            _isMoveKey = true;
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))
            {
                offset = 4.0;
            }
            else if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
            { 
                offset = 0.1;
            }
            // Change control point
            else if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                offset = 0;
                // With exactly one point selected in Bezier mode, Shift+arrow moves the selection
                // to the neighbouring grid point in screen direction. Each index wraps from 0 to
                // dispGridHorCount or dispGridVerCount inclusive, because there is one more point
                // than grid cells per row and column.
                if ( (_geoAdjMode == (int)GeoAdjustMode.BEZIER_MODE) && (selectedRectangles.Count == 1) )
                {
                    RectIntersection currRectIntersection = selectedRectangles.ElementAt(0);
                    int horIdx = (int) currRectIntersection.HorIdx;
                    int verIdx = (int)currRectIntersection.VerIdx;
                    if (e.Key == Key.Left)
                    {
                        if (viewModel.FlipAngle == 0)
                        {
                            horIdx--;
                            if (horIdx < 0)
                            {
                                horIdx = dispGridHorCount;
                            }
                        }
                        else if (viewModel.FlipAngle == 180)
                        {
                            horIdx++;
                            if ( horIdx > dispGridHorCount)
                            {
                                horIdx = 0;
                            }
                        }
                        else if (viewModel.FlipAngle == 90)
                        {
                            verIdx++;
                            if (verIdx > dispGridVerCount)
                            {
                                verIdx = 0;
                            }
                        }
                        else if (viewModel.FlipAngle == 270)
                        {
                            verIdx--;
                            if (verIdx < 0)
                            {
                                verIdx = dispGridVerCount;
                            }
                        }
                        isHandle = true;
                    }
                    else if (e.Key == Key.Right)
                    {
                        if (viewModel.FlipAngle == 0)
                        {
                            horIdx++;
                            if (horIdx > dispGridHorCount)
                            {
                                horIdx = 0;
                            }
                        }
                        else if (viewModel.FlipAngle == 180)
                        {
                            horIdx--;
                            if (horIdx < 0)
                            {
                                horIdx = dispGridHorCount;
                            }
                        }
                        else if (viewModel.FlipAngle == 90)
                        {
                            verIdx--;
                            if (verIdx < 0)
                            {
                                verIdx = dispGridVerCount;
                            }
                        }
                        else if (viewModel.FlipAngle == 270)
                        {
                            verIdx++;
                            if (verIdx > dispGridVerCount)
                            {
                                verIdx = 0;
                            }
                        }

                        isHandle = true;
                    }
                    else if (e.Key == Key.Up)
                    {
                        if (viewModel.FlipAngle == 0)
                        {
                            verIdx--;
                            if (verIdx < 0)
                            {
                                verIdx = dispGridVerCount;
                            }
                        }
                        else if (viewModel.FlipAngle == 180)
                        {
                            verIdx++;
                            if (verIdx > dispGridVerCount)
                            {
                                verIdx = 0;
                            }
                        }
                        else if (viewModel.FlipAngle == 90)
                        {
                            horIdx--;
                            if (horIdx < 0)
                            {
                                horIdx = dispGridHorCount;
                            }
                        }
                        else if (viewModel.FlipAngle == 270)
                        {
                            horIdx++;
                            if (horIdx > dispGridHorCount)  
                            {
                                horIdx = 0;
                            }
                        }

                        isHandle = true;
                    }
                    else if (e.Key == Key.Down)
                    {
                        if (viewModel.FlipAngle == 0)
                        {
                            verIdx++;
                            if (verIdx > dispGridVerCount)
                            {
                                verIdx = 0;
                            }
                        }
                        else if (viewModel.FlipAngle == 180)
                        {
                            verIdx--;
                            if (verIdx < 0)
                            {
                                verIdx = dispGridVerCount;
                            }
                        }
                        else if (viewModel.FlipAngle == 90)
                        {
                            horIdx++;
                            if (horIdx > dispGridHorCount)
                            {
                                horIdx = 0;
                            }
                        }
                        else if (viewModel.FlipAngle == 270)
                        {
                            horIdx--;
                            if (horIdx < 0)
                            {
                                horIdx = dispGridHorCount;
                            }
                        }

                        isHandle = true;
                    }
                    
                    // The single selection is replaced with the point at the new index. Rows hold
                    // dispGridHorCount + 1 points, so with 4 cells per row, (hor 4, ver 1) plus
                    // Right at angle 0 wraps to hor 0 and gives index 5. Any other Shift key
                    // reaches this code with unchanged indices and reselects the same point.
                    currRectIntersection.Selected = false;
                    selectedRectangles.Clear();
                    selectedPoints.Clear();
                    int newPointIdx = verIdx * (dispGridHorCount + 1) + horIdx;
                    geoGridRectangles.ElementAt(newPointIdx).Selected = true;
                    selectedRectangles.Add(geoGridRectangles.ElementAt(newPointIdx));
                    Rectangle Rectangle = selectedRectangles.ElementAt(0).Rectangle;
                    Point p = GetCenterPoint(Rectangle);               
                    Point center = new Point(p.X, p.Y);
                    selectedPoints.Add(center);
                    _isUpdateCursor = true;
                }
                else if (e.Key == Key.Left) /// 左へ移動
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineLeft();
                    isHandle = true;
                }
                else if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineRight();
                    isHandle = true;
                }
                else if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineUp();
                    isHandle = true;
                }
                else if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineDown();
                    isHandle = true;
                }
                // Shift never moves a point, so the nudge below is disabled.
                _isMoveKey = false;
            }
            
            
            Point diff = new Point(0, 0);
            // This test matches when the Left key's current state equals the state of the key in
            // the event, as it does when Left is the key pressed.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left) )    /// 左へ移動 矢印키
            {
                if (viewModel.FlipAngle == 0)
                {
                    // The screen step is divided by the display scale to get grid units, so with
                    // offset 1 and realScaleX 2 the point moves 0.5. At 90 or 270 degrees a
                    // horizontal key moves along Y, still using realScaleX.
                    diff.X -= offset / realScaleX;
                }
                else if (viewModel.FlipAngle == 180)
                {
                    diff.X += offset / realScaleX;
                }
                else if (viewModel.FlipAngle == 90)
                {
                    diff.Y += offset / realScaleX;
                }
                else if (viewModel.FlipAngle == 270)
                {
                    diff.Y -= offset / realScaleX;
                }

                isHandle = true;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                if (viewModel.FlipAngle == 0)
                {
                    // Vertical keys use realScaleY, and at 90 or 270 degrees they move along X.
                    diff.Y -= offset / realScaleY;
                }
                else if (viewModel.FlipAngle == 180)
                {
                    diff.Y += offset / realScaleY;
                }
                else if (viewModel.FlipAngle == 90)
                {
                    diff.X -= offset / realScaleY;
                }
                else if (viewModel.FlipAngle == 270)
                {
                    diff.X += offset / realScaleY;
                }

                isHandle = true;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                if (viewModel.FlipAngle == 0)
                {
                    diff.X += offset / realScaleX;
                }
                else if (viewModel.FlipAngle == 180)
                {
                    diff.X -= offset / realScaleX;
                }
                else if (viewModel.FlipAngle == 90)
                {
                    diff.Y -= offset / realScaleX;
                }
                else if (viewModel.FlipAngle == 270)
                {
                    diff.Y += offset / realScaleX;
                }

                isHandle = true;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                if (viewModel.FlipAngle == 0)
                {
                    diff.Y += offset / realScaleY;
                }
                else if (viewModel.FlipAngle == 180)
                {
                    diff.Y -= offset / realScaleY;
                }
                else if (viewModel.FlipAngle == 90)
                {
                    diff.X += offset / realScaleY;
                }
                else if (viewModel.FlipAngle == 270)
                {
                    diff.X -= offset / realScaleY;
                }

                isHandle = true;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Add) || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))    //'+'key
            {
                // The +/- keys call the zoom button handlers with placeholder arguments and do not
                // move any point.
                this.gridZoomIn_Click(new object(), new RoutedEventArgs());
                isHandle = true;
                _isMoveKey = false;

            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract)) //'-' key
            {
                this.gridZoomOut_Click(new object(), new RoutedEventArgs());
                isHandle = true;
                _isMoveKey = false;
            }
            else if (e.Key == Key.Tab)
            {
                // Tab steps the single selected point to the next point in the rotated reading
                // order, going to the next row at the end of a row. After the last point it wraps
                // to the first. Shift+Tab steps backward and wraps using the dispOpe counts, while
                // plain Tab wraps using the dispGrid counts.
                if (selectedRectangles.Count == 1)
                {

                    int horIdx = (int) selectedRectangles.ElementAt(0).HorIdx;
                    int verIdx = (int) selectedRectangles.ElementAt(0).VerIdx;
                    int newPointIdx = 0;
                    if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
                    {
                        if (viewModel.FlipAngle == 0)
                        {
                            horIdx--;
                            if (horIdx < 0)
                            {
                                horIdx = dispOpeHorGridCount;
                                verIdx--;
                                if (verIdx < 0)
                                {
                                    verIdx = dispOpeVerGridCount;
                                }
                            }
                        }

                        if (viewModel.FlipAngle == 180)
                        {
                            horIdx++;
                            if (horIdx > dispOpeHorGridCount)
                            {
                                horIdx = 0;
                                verIdx++;
                                if (verIdx > dispOpeVerGridCount)
                                {
                                    verIdx = 0;
                                }
                            }
                        }
                        else if (viewModel.FlipAngle == 90)
                        {
                            verIdx++;
                            if (verIdx > dispOpeVerGridCount)
                            {
                                verIdx = 0;
                                horIdx--;
                                if (horIdx < 0)
                                {
                                    horIdx = dispOpeHorGridCount;
                                }
                            }
                        }
                        else if (viewModel.FlipAngle == 270)
                        {
                            verIdx--;
                            if (verIdx < 0)
                            {
                                verIdx = dispOpeVerGridCount;
                                horIdx++;
                                if (horIdx > dispOpeHorGridCount)
                                {
                                    horIdx = 0;
                                }
                            }
                        }


                    }
                    else
                    {
                        // Example at angle 0, with dispGridHorCount 3 and dispGridVerCount 2: from
                        // (3, 2) Tab sets hor to 0 and ver to 3, which wraps to 0, so the new
                        // index is 0.
                        if (viewModel.FlipAngle == 0)
                        {
                            horIdx++;
                            if (horIdx > dispGridHorCount)
                            {
                                horIdx = 0;
                                verIdx++;
                                if (verIdx > dispGridVerCount)
                                {
                                    verIdx = 0;
                                }
                            }
                        }

                        if (viewModel.FlipAngle == 180)
                        {
                            horIdx--;
                            if (horIdx < 0)
                            {
                                horIdx = dispGridHorCount;
                                verIdx--;
                                if (verIdx < 0)
                                {
                                    verIdx = dispGridVerCount;
                                }
                            }
                        }
                        else if (viewModel.FlipAngle == 90)
                        {
                            verIdx--;
                            if (verIdx < 0)
                            {
                                verIdx = dispGridVerCount;
                                horIdx++;
                                if (horIdx > dispGridHorCount)
                                {
                                    horIdx = 0;
                                }
                            }
                        }
                        else if (viewModel.FlipAngle == 270)
                        {
                            verIdx++;
                            if (verIdx > dispGridVerCount)
                            {
                                verIdx = 0;
                                horIdx--;
                                if (horIdx < 0)
                                {
                                    horIdx = dispGridHorCount;
                                }
                            }
                        }
                    }


                    // The new index uses dispGridHorCount + 1 points per row, the same layout as
                    // the Shift+arrow step.
                    newPointIdx = verIdx * (dispGridHorCount + 1) + horIdx;
                    selectedRectangles.ElementAt(0).Selected = false;
                    selectedRectangles.Clear();
                    selectedPoints.Clear();
                    geoGridRectangles.ElementAt(newPointIdx).Selected = true;
                    selectedRectangles.Add(geoGridRectangles.ElementAt(newPointIdx));
                    Rectangle Rectangle = selectedRectangles.ElementAt(0).Rectangle;
                    Point p = GetCenterPoint(Rectangle);
                    Point center = new Point(p.X, p.Y);
                    selectedPoints.Add(center);
                    ShowCoordinate();
                    _isUpdateCursor = true;
                }
                _isMoveKey = false;
                isHandle = true;
            }
            else
            {
                // Any other key does not count as a move, so the nudge below is skipped.
                _isMoveKey = false;
            }

            // An arrow nudge plays a full press, move and release through the Grid_ handlers at
            // the selected point's centre, or at the active Bezier handle chosen by
            // _bezierOpePointIdx. Because _isMoveKey is still true, the release finishes the drag
            // and does not rebuild the selection.
            if (mouseDown == false && _isMoveKey == true && selectedRectangles.Count > 0)
            {
                Point selectedPoint = GetCenterPoint(selectedRectangles[0].Rectangle);
                switch (_bezierOpePointIdx)
                {
                    case (int)BezierOpePointIdx.Left:
                        selectedPoint = selectedRectangles[0].BezierOpePointLeft;
                        break;
                    case (int)BezierOpePointIdx.Top:
                        selectedPoint = selectedRectangles[0].BezierOpePointTop;
                        break;
                    case (int)BezierOpePointIdx.Right:
                        selectedPoint = selectedRectangles[0].BezierOpePointRight;
                        break;
                    case (int)BezierOpePointIdx.Bottom:
                        selectedPoint = selectedRectangles[0].BezierOpePointBottom;
                        break;
                }
                Grid_MouseLeftButtonDown(selectedPoint);
                selectedPoint.X = selectedPoint.X + diff.X;
                selectedPoint.Y = selectedPoint.Y + diff.Y;
                Grid_MouseMove(selectedPoint);
                selectedPoint.X = selectedPoint.X + diff.X;
                selectedPoint.Y = selectedPoint.Y + diff.Y;
                Grid_MouseLeftButtonUp(selectedPoint);

                // After a nudge, the geometry is sent again to manual_Geo.obj and the device,
                // whatever _geoEnable is set to.
                _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(viewModel.CurrentFmpOutput) + "manual_Geo.obj");
                SendGeoObjData(_outputIndex, _gridCalcHandle, viewModel.IiaFmpDevice.IFmpOutputList.ElementAt(viewModel.FmpOutputIndex).IFmpOutput);
            }

            UndoUtils.UnLock();
            // The undo record is kept for KeyUp only when the key was handled as a real move. In
            // every other case it is dropped, so no empty step is recorded.
            if (isHandle == false || _isMoveKey == false)
            {
                keyDownUndo = null;
            }
            _isMoveKey = false;
            e.Handled = isHandle;
            
        }

        /// <summary>
        /// Completes the undo record kept by KeyDown with the after-state and adds it, but only
        /// while a point is still selected. The record is cleared on every key-up.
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

        /// <summary>
        /// Turns the mouse position at the moment of leaving into coordinates relative to
        /// gridContainer, by subtracting the container's top-left position within this page.
        /// </summary>
        private void UiPage_MouseLeave(object sender, MouseEventArgs e)
        {
            Point mousePt = e.GetPosition((UIElement)sender);
            Point rectPoint = gridContainer.TranslatePoint(new Point(0, 0), this);
            // Relative to rect
            mousePt.X = mousePt.X - rectPoint.X;
            mousePt.Y = mousePt.Y - rectPoint.Y;
        }
    }
}
