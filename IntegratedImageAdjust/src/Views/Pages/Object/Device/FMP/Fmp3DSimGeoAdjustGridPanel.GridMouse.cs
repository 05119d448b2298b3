/*
 * Handles mouse work on the geometry-adjust grid canvas: clamping a dragged point, drawing the
 * rubber-band selection box, turning a release into a selection or the end of a move, Ctrl+wheel
 * zoom, and saving and restoring page state on load and unload. On a move, Grid_MouseMove clamps
 * endPoint by mode and then either resizes selectArea or moves the selected grid points. Where
 * _geoAdjMode is tested, 0 is single-point and keystone work and 1 is move and bezier work. On
 * release, the wrapper first runs Grid_MouseLeftButtonUp, which selects or ends the move and
 * resets the drag state, and only then records undo entries and releases capture.
 * selectedRectangles and selectedPoints are meant to be read by the same index, and mouseDown and
 * mouseDownPoint describe the drag in progress.
 */
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using MessagingMessageHandler = CommunityToolkit.Mvvm.Messaging.MessageHandler<object, string>;
using LorviZa.ViewModels.Common;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using System.Windows.Input;
using System.Windows.Controls;
using IIAController.Controller;
using System.Threading.Tasks;
using LorviZa.ViewModels;
using CommunityToolkit.Mvvm.Input;
using System.Windows.Forms;

namespace LorviZa.Views.Pages.Object.Device.FMP;

/// <summary>
///     Fmp3DSimGeoAdjustGridPanel.xaml 的交互逻辑
/// </summary>
public partial class Fmp3DSimGeoAdjustGridPanel : BasePage
{
    /// <summary>
    /// Grid MouseMove
    /// </summary>
    /// <param name="endPoint"></param>
    private void Grid_MouseMove(System.Windows.Point endPoint)
    {
        // When the warp data says geometry adjustment is not enabled, the move is ignored
        // entirely: no clamping, no band and no grid movement.
        var geo = GetGeoWarpAdjData();
        if (geo.IsGeoEnable != 1)
        {
            return;
        }

        //キーストーン中
        if (_geoAdjMode == 0 && _isKeyStone)
        {
            // While keystone is active in mode 0, mouse moves are ignored here.
            return;
        }

        // Clamping by move limits applies only in mode 1 and only when something is selected.
        if (_geoAdjMode == 1 && selectedRectangles.Count > 0)
        {
            //ベジェ曲線モード中で選択ポイントはかさ上げ画像以外の場合
            if (_isBezierMode && _bezierOpePointIdx <= 0)
            {
                // In bezier mode, a drag continues only when a bezier operation point (index above
                // 0) is being dragged.
                return;
            }

            //ベジェ曲線モード場合
            if (_bezierOpePointIdx > 0)
            {
                // A dragged bezier operation point is kept inside the canvas on each axis. For
                // example, with a canvas 800 wide, X = -5 becomes 0 and X = 820 becomes 800.
                if (endPoint.X < 0)
                {
                    endPoint.X = 0;
                }

                if (endPoint.X > gridCanvas.Width)
                {
                    endPoint.X = gridCanvas.Width;
                }

                if (endPoint.Y < 0)
                {
                    endPoint.Y = 0;
                }

                if (endPoint.Y > gridCanvas.Height)
                {
                    endPoint.Y = gridCanvas.Height;
                }
            }
            //非ベジェ曲線モード場合
            else
            {
                //かさ上げ画面範囲内に座標を限定
                double minX = 2 * detailAdjMoveLimit;
                // Each bound starts at twice detailAdjMoveLimit and is then cut down to the
                // smallest margin found over all selected points, so the group moves together and
                // stops as soon as the tightest point reaches its limit. Each point's offset is
                // its current position minus its OriLeft or OriTop.
                double maxX = 2 * detailAdjMoveLimit;
                double minY = 2 * detailAdjMoveLimit;
                double maxY = 2 * detailAdjMoveLimit;
                for (int i = 0; i < selectedRectangles.Count; i++)
                {
                    var item = selectedPoints[i];
                    // Worked example with limit 10 and offsets 4 and -3. The left margins are
                    // |-10-4| = 14 and |-10+3| = 7, so minX = 7. The right margins are 10-4 = 6
                    // and 10+3 = 13, so maxX = 6.
                    if (Math.Abs(-1 * (detailAdjMoveLimit) - (item.X - selectedRectangles[i].OriLeft)) < minX)
                    {
                        minX = Math.Abs(-1 * (detailAdjMoveLimit) - (item.X - selectedRectangles[i].OriLeft));
                    }
                    if (Math.Abs((detailAdjMoveLimit) - (item.X - selectedRectangles[i].OriLeft)) < maxX)
                    {
                        maxX = (detailAdjMoveLimit) - (item.X - selectedRectangles[i].OriLeft);
                    }
                    if (Math.Abs(-1 * (detailAdjMoveLimit) - (item.Y - selectedRectangles[i].OriTop)) < minY)
                    {
                        minY = Math.Abs(-1 * (detailAdjMoveLimit) - (item.Y - selectedRectangles[i].OriTop));
                    }
                    if (Math.Abs((detailAdjMoveLimit) - (item.Y - selectedRectangles[i].OriTop)) < maxY)
                    {
                        maxY = (detailAdjMoveLimit) - (item.Y - selectedRectangles[i].OriTop);
                    }
                }

                // The displacement from mouseDownPoint is clamped to [-minX, maxX] and [-minY,
                // maxY]. For example, with mouseDownPoint.X = 100, minX = 7 and endPoint.X = 90,
                // dx = -10 falls below -7, so endPoint.X becomes 93.
                if (endPoint.X - mouseDownPoint.X < -1 * minX)
                {
                    endPoint.X = mouseDownPoint.X + -1 * minX;
                }

                if (endPoint.X - mouseDownPoint.X > maxX)
                {
                    endPoint.X = mouseDownPoint.X + maxX;
                }

                if (endPoint.Y - mouseDownPoint.Y < -1 * minY)
                {
                    endPoint.Y = mouseDownPoint.Y + -1 * minY;
                }

                if (endPoint.Y - mouseDownPoint.Y > maxY)
                {
                    endPoint.Y = mouseDownPoint.Y + maxY;
                }
            }
        }

        // In mode 0 with one point selected, HorIdx and VerIdx (each 0 or 1) pick one of four
        // corners. That corner may move at most pjScreenHeight / 2 - 1 from its reference point,
        // which is the canvas corner inset by the padding. Both axes use pjScreenHeight.
        if (_geoAdjMode == 0 && selectedRectangles.Count == 1)
        {
            RectIntersection rect = selectedRectangles.ElementAt(0);
            if (rect.HorIdx == 0 && rect.VerIdx == 0)
            {
                // Top-left corner, reference (paddingLeft, paddingTop). For example, with
                // pjScreenHeight 1080 and paddingLeft 20, the limit is 539, so X stays within
                // [-519, 559].
                if (endPoint.X - paddingLeft > pjScreenHeight / 2 - 1)
                {
                    endPoint.X = pjScreenHeight / 2 - 1 + paddingLeft;
                }
                else if (endPoint.X - paddingLeft < -1 * (pjScreenHeight / 2 - 1))
                {
                    endPoint.X = -1 * (pjScreenHeight / 2 - 1) + paddingLeft;
                }
                if (endPoint.Y - paddingTop > pjScreenHeight / 2 - 1)
                {
                    endPoint.Y = pjScreenHeight / 2 - 1 + paddingTop;
                }
                else if (endPoint.Y - paddingTop < -1 * (pjScreenHeight / 2 - 1))
                {
                    endPoint.Y = -1 * (pjScreenHeight / 2 - 1) + paddingTop;
                }
            }
            else if (rect.HorIdx == 1 && rect.VerIdx == 0)
            {
                // Top-right corner: the X reference is gridCanvas.Width - paddingRight, and the Y
                // reference is still paddingTop.
                if (endPoint.X - gridCanvas.Width + paddingRight > pjScreenHeight / 2 - 1)
                {
                    endPoint.X = pjScreenHeight / 2 - 1 + gridCanvas.Width - paddingRight;
                }
                else if (endPoint.X - gridCanvas.Width + paddingRight < -1 * (pjScreenHeight / 2 - 1))
                {
                    endPoint.X = -1 * (pjScreenHeight / 2 - 1) + gridCanvas.Width - paddingRight;
                }
                if (endPoint.Y - paddingTop > pjScreenHeight / 2 - 1)
                {
                    endPoint.Y = pjScreenHeight / 2 - 1 + paddingTop;
                }
                else if (endPoint.Y - paddingTop < -1 * (pjScreenHeight / 2 - 1))
                {
                    endPoint.Y = -1 * (pjScreenHeight / 2 - 1) + paddingTop;
                }
            }
            else if (rect.HorIdx == 0 && rect.VerIdx == 1)
            {
                // Bottom-left corner: the X reference is paddingLeft, and the Y reference is
                // gridCanvas.Height - paddingBottom.
                if (endPoint.X - paddingLeft > pjScreenHeight / 2 - 1)
                {
                    endPoint.X = pjScreenHeight / 2 - 1 + paddingLeft;
                }
                else if (endPoint.X - paddingLeft < -1 * (pjScreenHeight / 2 - 1))
                {
                    endPoint.X = -1 * (pjScreenHeight / 2 - 1) + paddingLeft;
                }
                if (endPoint.Y - gridCanvas.Height + paddingBottom > pjScreenHeight / 2 - 1)
                {
                    endPoint.Y = pjScreenHeight / 2 - 1 + gridCanvas.Height - paddingBottom;
                }
                else if (endPoint.Y - gridCanvas.Height + paddingBottom < -1 * (pjScreenHeight / 2 - 1))
                {
                    endPoint.Y = -1 * (pjScreenHeight / 2 - 1) + gridCanvas.Height - paddingBottom;
                }
            }
            else if (rect.HorIdx == 1 && rect.VerIdx == 1)
            {
                // Bottom-right corner: both references are measured from the far canvas edges,
                // inset by paddingRight and paddingBottom.
                if (endPoint.X - gridCanvas.Width + paddingRight > pjScreenHeight / 2 - 1)
                {
                    endPoint.X = pjScreenHeight / 2 - 1 + gridCanvas.Width - paddingRight;
                }
                else if (endPoint.X - gridCanvas.Width + paddingRight < -1 * (pjScreenHeight / 2 - 1))
                {
                    endPoint.X = -1 * (pjScreenHeight / 2 - 1) + gridCanvas.Width - paddingRight;
                }
                if (endPoint.Y - gridCanvas.Height + paddingBottom > pjScreenHeight / 2 - 1)
                {
                    endPoint.Y = pjScreenHeight / 2 - 1 + gridCanvas.Height - paddingBottom;
                }
                else if (endPoint.Y - gridCanvas.Height + paddingBottom < -1 * (pjScreenHeight / 2 - 1))
                {
                    endPoint.Y = -1 * (pjScreenHeight / 2 - 1) + gridCanvas.Height - paddingBottom;
                }
            }
        }

        //移動モード場合
        if (_geoAdjMode == 1 && _keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
        {
            //Ctrlキー押下中は範囲選択
            if (_keyEvent.Key == Key.LeftCtrl || _keyEvent.Key == Key.RightCtrl)
            {
                // In mode 1, when the last key event is Ctrl held, a move only redraws the
                // selection band. The method then returns even when the mouse is not down, so no
                // grid point moves.
                if (mouseDown)
                {
                    System.Windows.Point curPoint = endPoint;

                    // The band corner is pulled 2 pixels back toward the down point on each axis.
                    // Example: down (100,100), cursor (150,80) gives a corner of (148,82), width
                    // 48 and height -18, so the band is placed at Left 100, Top 82 with size 48 x
                    // 18.
                    if (curPoint.X > mouseDownPoint.X)
                    {
                        curPoint.X = curPoint.X - 2;
                    }
                    else if (curPoint.X < mouseDownPoint.X)
                    {
                        curPoint.X = curPoint.X + 2;
                    }
                    if (curPoint.Y > mouseDownPoint.Y)
                    {
                        curPoint.Y = curPoint.Y - 2;
                    }
                    else if (curPoint.Y < mouseDownPoint.Y)
                    {
                        curPoint.Y = curPoint.Y + 2;
                    }
                    // The cast to int truncates toward zero, so the band size is in whole pixels.
                    int iswidth = (int)(curPoint.X - mouseDownPoint.X);
                    int isheight = (int)(curPoint.Y - mouseDownPoint.Y);

                    // A negative width or height means a drag left or up, so the band's left or
                    // top edge comes from the current corner rather than the down point.
                    if (iswidth > 0)
                        selectArea.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
                    else
                        selectArea.SetValue(Canvas.LeftProperty, curPoint.X);
                    if (isheight > 0)
                        selectArea.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
                    else
                        selectArea.SetValue(Canvas.TopProperty, curPoint.Y);
                    selectArea.Width = Math.Abs(iswidth);
                    selectArea.Height = Math.Abs(isheight);
                }

                return;
            }
        }

        //複数選択されている場合
        if (mouseDown && selectedRectangles.Count > 1)
        {
            // With several points selected, DrawMovingGrids moves them all and its result is kept
            // in _lastMove. _lastDrawTime is only refreshed here, at most once a second.
            _lastMove = DrawMovingGrids(endPoint);
            if ((DateTime.Now - _lastDrawTime).TotalMilliseconds > 1000)
            {
                _lastDrawTime = DateTime.Now;
            }
            return;
        }

        // 1個選択している場合
        if (mouseDown && selectedRectangles.Count == 1)
        {
            //  曲線モード場合
            if (_bezierOpePointIdx > 0)
            {
                // When a bezier operation point is being dragged, the bezier drawing runs instead.
                // Its path leaves _lastMove unchanged.
                DrawMovingGridsBezier(endPoint);
            }
            else
            {
                _lastMove = DrawMovingGrids(endPoint);
            }

            if ((DateTime.Now - _lastDrawTime).TotalMilliseconds > 1000)
            {
                _lastDrawTime = DateTime.Now;
            }
            return;
        }

        //一つも選択していない場合
        if (mouseDown)
        {
            // With nothing selected, a drag draws the rubber band by the same 2-pixel inset rule
            // as the Ctrl case above.
            System.Windows.Point curPoint = endPoint;

            if (curPoint.X > mouseDownPoint.X)
            {
                curPoint.X = curPoint.X - 2;
            }
            else if (curPoint.X < mouseDownPoint.X)
            {
                curPoint.X = curPoint.X + 2;
            }
            if (curPoint.Y > mouseDownPoint.Y)
            {
                curPoint.Y = curPoint.Y - 2;
            }
            else if (curPoint.Y < mouseDownPoint.Y)
            {
                curPoint.Y = curPoint.Y + 2;
            }
            int iswidth = (int)(curPoint.X - mouseDownPoint.X);
            int isheight = (int)(curPoint.Y - mouseDownPoint.Y);

            if (iswidth > 0)
                selectArea.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
            else
                selectArea.SetValue(Canvas.LeftProperty, curPoint.X);
            if (isheight > 0)
                selectArea.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
            else
                selectArea.SetValue(Canvas.TopProperty, curPoint.Y);
            selectArea.Width = Math.Abs(iswidth);
            selectArea.Height = Math.Abs(isheight);
        }
    }


    /// <summary>
    /// MouseLeftButtonUp
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void gridCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        //非ベジェ曲線場合キーストーン補正中
        if (_geoAdjMode == 0 && _isKeyStone)
        {
            // During keystone correction in mode 0, the release only frees the mouse capture.
            // Selection, move handling and undo recording are all skipped.
            if (sender is UIElement keyStoneElement)
            {
                keyStoneElement.ReleaseMouseCapture();
            }
            return;
        }

        var pt = e.GetPosition(sender as IInputElement);
        // The release is processed first, so the undo entry collected below reflects positions and
        // selection after the release.
        Grid_MouseLeftButtonUp(pt);

        // The move undo entry is marked as finished by a mouse-up and added after the undo store
        // is unlocked. moveGridUndo itself is not cleared here.
        if (moveGridUndo != null)
        {
            CollectUndoPointsInfo(moveGridUndo, false);
            moveGridUndo.IsMouseUp = true;
            UndoUtils.UnLock();
            // 例外が発生するのが怖いので、空の場合は登録しない
            if (moveGridUndo.OldSelectedRectangles.Count > 0 || moveGridUndo.NewSelectedRectangles.Count > 0)
            {
                UndoUtils.Add(moveGridUndo);
            }
        }

        if (bezierPointsUndo != null)
        {
            // The bezier undo entry is added once and then set to null, so a later release cannot
            // add it again.
            UndoUtils.Add(bezierPointsUndo);
            bezierPointsUndo = null;
        }

        if (sender is UIElement element)
        {
            element.ReleaseMouseCapture();
        }
    }

    /// <summary>
    /// MouseLeftButtonUp
    /// </summary>
    private void Grid_MouseLeftButtonUp(System.Windows.Point upPoint)
    {
        bool hasRectSelected = false;
        // The selection path runs for a drag not made with the move key, when nothing is selected
        // yet or Ctrl is held. Otherwise, a release with a selection ends a move (the else-if
        // branch below).
        if (mouseDown && !_isMoveKey &&
            (selectedRectangles.Count <= 0 ||
             (_keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))))
        {
            // Building the Rect from two corners normalizes it, so the band works in any drag
            // direction.
            Rect rect = new Rect(mouseDownPoint, upPoint);

            int len = geoGridRectangles.Count;
            for (int i = 0; i < len; i++)
            {
                Rectangle Rectangle = geoGridRectangles[i].Rectangle;
                if (Rectangle == null)
                {
                    continue;
                }

                Rect rectangleRect = GetRect(Rectangle);
                var center = GetCenterPoint(Rectangle);

                // 矩形が交わる場合
                if (rect.IntersectsWith(rectangleRect))
                {
                    // An intersecting point that is already selected is deselected and removed in
                    // mode 1 with Ctrl. In any other case it is appended to both selection lists.
                    if (geoGridRectangles[i].Selected)
                    {
                        if (_geoAdjMode == 1 && _keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
                        {
                            geoGridRectangles[i].Selected = false;
                            selectedRectangles.Remove(geoGridRectangles[i]);
                            // Point equality is by value, so this removes the first stored point
                            // equal to this center.
                            selectedPoints.Remove(center);
                        }
                        else
                        {
                            selectedRectangles.Add(geoGridRectangles[i]);
                            selectedPoints.Add(center);
                        }
                    }
                    else
                    {
                        geoGridRectangles[i].Selected = true;
                        selectedRectangles.Add(geoGridRectangles[i]);
                        selectedPoints.Add(center);
                    }
                    hasRectSelected = true;
                }
                else
                {
                    // 同時押さないがドラッグ場合は初期化
                    if (_geoAdjMode == 0 || _keyEvent == null || !_keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
                    {
                        // Without Ctrl, or in mode 0, points outside the band lose their Selected
                        // flag. With Ctrl in mode 1 they keep it.
                        geoGridRectangles[i].Selected = false;
                    }
                }

                // This writes the measured center back. Position is recomputed from the center and
                // the current size, the inverse of GetCenterPoint.
                SetCenterPoint(Rectangle, center);
            }

            // When the band touched no point, the drag is treated as a line. geoGridRectangles is
            // laid out row by row with index row * dispPointHorCount + column. Crossing any
            // segment between neighbors in row i selects that whole row. The break ends the search
            // within that row only, so other rows are still tested. Example: with 5 points per
            // row, crossing row 2 selects indices 10 to 14.
            if (hasRectSelected == false)
            {
                for (int i = 0; i < dispPointVerCount; i++)
                {
                    for (int j = 0; j < dispPointHorCount - 1; j++)
                    {
                        Rectangle currentRectangle = geoGridRectangles[i * dispPointHorCount + j].Rectangle;
                        Rectangle nextRectangle = geoGridRectangles[i * dispPointHorCount + j + 1].Rectangle;
                        var start = GetCenterPoint(currentRectangle);
                        var end = GetCenterPoint(nextRectangle);
                        if (IsLineSegmentIntersects(start, end, mouseDownPoint, upPoint))
                        {
                            for (int k = i * dispPointHorCount; k < (i + 1) * dispPointHorCount; k++)
                            {
                                geoGridRectangles[k].Selected = true;
                                var center = GetCenterPoint(geoGridRectangles[k].Rectangle);
                                selectedRectangles.Add(geoGridRectangles[k]);
                                selectedPoints.Add(center);
                            }
                            break;
                        }
                    }
                }

                // Columns are then tested the same way using vertical segments. Column i holds
                // indices j * dispPointHorCount + i, for example 3, 8, 13 with 5 per row. A point
                // that lies in both a crossed row and a crossed column is added once in each pass.
                for (int i = 0; i < dispPointHorCount; i++)
                {
                    for (int j = 0; j < dispPointVerCount - 1; j++)
                    {
                        Rectangle currentRectangle = geoGridRectangles[j * dispPointHorCount + i].Rectangle;
                        Rectangle nextRectangle = geoGridRectangles[(j + 1) * dispPointHorCount + i].Rectangle;
                        var start = GetCenterPoint(currentRectangle);
                        var end = GetCenterPoint(nextRectangle);
                        if (IsLineSegmentIntersects(start, end, mouseDownPoint, upPoint))
                        {
                            for (int k = 0; k < dispPointVerCount; k++)
                            {
                                geoGridRectangles[k * dispPointHorCount + i].Selected = true;
                                var center = GetCenterPoint(geoGridRectangles[k * dispPointHorCount + i].Rectangle);
                                selectedRectangles.Add(geoGridRectangles[k * dispPointHorCount + i]);
                                selectedPoints.Add(center);
                            }
                            break;
                        }
                    }
                }
            }

            // ベジェ曲線モード場合
            if (_geoAdjMode == 1 && _isBezierMode == true)
            {
                // In bezier mode, the new selection is handed to SelectedRect2Bezier.
                SelectedRect2Bezier();
            }

            //単点移動モード場合
            if (_geoAdjMode == 0 && selectedRectangles.Count > 1)
            {
                // 最初の選択のみ
                for (int i = 1; i < selectedRectangles.Count; i++)
                {
                    selectedRectangles.ElementAt(i).Selected = false;
                }
                selectedRectangles.RemoveRange(1, selectedRectangles.Count - 1);
                selectedPoints.RemoveRange(1, selectedPoints.Count - 1);
            }

            // Operation points are always cleared, then shown again only for exactly one selected
            // point.
            DeleteBezierOpePoint();
            // 1個選択している場合
            if (selectedRectangles.Count == 1)
            {
                ShowBezierOpePoint();
            }

            //現在の選択グリッド
            CalcCurSelectedRect();
        }
        else if (mouseDown && selectedRectangles.Count > 0)
        {
            // 移動状態を保存する
            if (_geoAdjMode == 1)
            {
                // This branch is the end of a drag-move. In mode 1 the bezier state is stored
                // before the warp data is sent.
                StoreLastBezierPointInfo();
            }

            // GeoEnable is read from the view model by name. The warp data is sent only when that
            // value is non-null and true.
            var geoEnable = LorviZa.Utilities.Utilities.GetFieldValueByName(viewModel, "GeoEnable");
            if (geoEnable != null && (bool)geoEnable)
            {
                LorviZa.Utilities.Utilities.InvokeMethod(viewModel, "SendGeoWarpData", null);
            }
        }

        if (mouseDown)
        {
            // マウスドラッグの場合は遅延打ち込みので、ドラッグ後にコオディネートも更新する
            if (!_isFromCoordinate) ShowCoordinate();
        }
        mouseDown = false;
        selectArea.Width = 0;
        selectArea.Height = 0;
        _isUpdateCursor = true;
        // All four move limits are reset to UInt32.MaxValue at the end of every release, whatever
        // path ran.
        _limitXMin = UInt32.MaxValue;
        _limitXMax = UInt32.MaxValue;
        _limitYMin = UInt32.MaxValue;
        _limitYMax = UInt32.MaxValue;

        // The canvas is marked selected and given focus again, so later key events reach it.
        System.Windows.Controls.Primitives.Selector.SetIsSelected(gridCanvas, true);
        gridCanvas.Focus();
    }


    private void gridCanvas_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
        // Zoom is applied only when the last key event has Ctrl held. Scale is read and written on
        // the view model by name.
        if (_keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
        {
            double scale = (double)LorviZa.Utilities.Utilities.GetFieldValueByName(viewModel, "Scale");
            // Scrolling down subtracts 0.1 while scale is at least 0.2, and otherwise drops to
            // 0.03125. Scrolling up from below 0.1 jumps to 0.1, and otherwise adds 0.1. Example:
            // 0.25 goes down to 0.15, then 0.03125; scrolling up then gives 0.1, then 0.2.
            if (e.Delta < 0)
            {
                if (scale >= 0.2)
                {
                    scale = scale - 0.1;
                }
                else
                {
                    scale = 0.03125;
                }
                LorviZa.Utilities.Utilities.SetFieldValueByName(viewModel, "Scale", scale);
            }
            else
            {
                if (scale < 0.1)
                {
                    scale = 0.1;
                }
                else
                {
                    scale = scale + 0.1;
                }
                LorviZa.Utilities.Utilities.SetFieldValueByName(viewModel, "Scale", scale);
            }
        }
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // Loading resets all selection flags, list contents and operation points, so a page that
        // was shown before starts with nothing selected.
        _isPageLoaded = true;

        RefreshImageDirection();

        // 選択状態を一次クリア
        foreach (var item in geoGridRectangles)
        {
            item.Selected = false;
            item.IsBezierOpePointSelected = false;
        }
        selectedRectangles.Clear();
        selectedPoints.Clear();
        DeleteBezierOpePoint();

        // 曲線情報を読み込む
        if (_geoAdjMode == 1)
        {
            // Saved bezier information is reloaded only in mode 1.
            ReLoadBezierPointInfo();
        }

        // ProcessShowCursor runs on a thread-pool thread and is not awaited, so loading continues
        // at once.
        Task.Run(() =>
        {
            this.ProcessShowCursor();
        });
        // Undo and redo buttons are enabled from the current counts in UndoUtils.
        LorviZa.Utilities.Utilities.SetFieldValueByName(viewModel, "UndoEnable", (UndoUtils.UndoCount() > 0));
        LorviZa.Utilities.Utilities.SetFieldValueByName(viewModel, "RedoEnable", (UndoUtils.RedoCount() > 0));
        // WeakReferenceMessenger throws if the same recipient registers twice for one message type
        // and token. The Unregister call in UserControl_Unloaded must stay paired with this
        // Register.
        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, new MessagingMessageHandler((o, m) =>
        {
            this.UpadataDivicesLock();
        }));
        // A direct call brings the lock state up to date now, without waiting for the first
        // message.
        UpadataDivicesLock();

        // 一部情報を入力画面に送る
        WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.ShowFmpGeoOptGrid);
    }

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        // Unloading saves each scroll position as a fraction of its scrollable range, and 0.5 when
        // there is nothing to scroll. Example: HorizontalOffset 300 with ScrollableWidth 1200
        // stores 0.25.
        _isPageLoaded = false;

        // Power Libraryのデータを取得する
        var note = IIAController.Controller.MasterDataManager.Default.GetObject(_projectId);
        if (note != null)
        {
            if (note is FmpOutput)
            {
                var fmpOutput = note as FmpOutput;
                if (fmpOutput != null)
                {
                    if (mainsv.ScrollableWidth > 0)
                    {
                        fmpOutput.FmpInfo.GeoHorizontalOffset = mainsv.HorizontalOffset / mainsv.ScrollableWidth;
                    }
                    else
                    {
                        fmpOutput.FmpInfo.GeoHorizontalOffset = 0.5;
                    }
                    if (mainsv.ScrollableHeight > 0)
                    {
                        fmpOutput.FmpInfo.GeoVerticalOffset = mainsv.VerticalOffset / mainsv.ScrollableHeight;
                    }
                    else
                    {
                        fmpOutput.FmpInfo.GeoVerticalOffset = 0.5;
                    }
                }
            }
            else if (note is ProjectorObject)
            {
                // Projector objects store the same fractions in ProjectorInfo, by the same rules
                // as the FMP output above.
                var pjObj = note as ProjectorObject;
                if (pjObj != null)
                {
                    if (mainsv.ScrollableWidth > 0)
                    {
                        pjObj.ProjectorInfo.GeoHorizontalOffset = mainsv.HorizontalOffset / mainsv.ScrollableWidth;
                    }
                    else
                    {
                        pjObj.ProjectorInfo.GeoHorizontalOffset = 0.5;
                    }
                    if (mainsv.ScrollableHeight > 0)
                    {
                        pjObj.ProjectorInfo.GeoVerticalOffset = mainsv.VerticalOffset / mainsv.ScrollableHeight;
                    }
                    else
                    {
                        pjObj.ProjectorInfo.GeoVerticalOffset = 0.5;
                    }
                }
            }
        }
        // 終了する前に、ワープ情報を保存する
        StoreLastWarpData();

        // 曲線情報を保存する
        if (_geoAdjMode == 1)
        {
            StoreLastBezierPointInfo();
        }
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
    }

    /// <summary>
    /// 指定した点を中心とした矩形の中心点座標を返す
    /// </summary>
    /// <param name="Rectangle"></param>
    /// <returns></returns>
    private System.Windows.Point GetCenterPoint(System.Windows.Shapes.Rectangle Rectangle)
    {
        // Canvas.Left and Canvas.Top default to NaN in WPF, so a rectangle whose position was
        // never set yields a NaN center. Example: left 100, top 50 and size 10 x 10 give a center
        // of (105, 55).
        var point = new System.Windows.Point((double)Rectangle.GetValue(Canvas.LeftProperty),
            (double)Rectangle.GetValue(Canvas.TopProperty));
        var size = new Rect(point, new System.Windows.Size(Rectangle.Width, Rectangle.Height));
        return new System.Windows.Point()
        {
            X = point.X + size.Size.Width / 2,
            Y = point.Y + size.Size.Height / 2
        };
    }

    /// <summary>
    /// 矩形の領域を返す
    /// </summary>
    /// <param name="Rectangle"></param>
    /// <returns></returns>
    private Rect GetRect(System.Windows.Shapes.Rectangle Rectangle)
    {
        var point = new System.Windows.Point((double)Rectangle.GetValue(Canvas.LeftProperty),
            (double)Rectangle.GetValue(Canvas.TopProperty));

        // This gives the rectangle's bounds from its canvas position and size, as used for the
        // band hit test.
        return new Rect(point, new System.Windows.Size(Rectangle.Width, Rectangle.Height));
    }

    /// <summary>
    /// 指定した点を中心とした矩形を作る
    /// </summary>
    /// <param name="Rectangle"></param>
    /// <param name="center"></param>
    private void SetCenterPoint(System.Windows.Shapes.Rectangle Rectangle, System.Windows.Point center)
    {
        // This inverts GetCenterPoint: a center of (105, 55) with size 10 x 10 sets left 100 and
        // top 50.
        var left = center.X - Rectangle.Width / 2;
        var top = center.Y - Rectangle.Height / 2;
        Rectangle.SetValue(Canvas.LeftProperty, left);
        Rectangle.SetValue(Canvas.TopProperty, top);
    }
}
