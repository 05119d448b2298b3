/*
 * Turns mouse input on the geometry-adjustment grid canvas into point drags, rubber-band and line
 * selections, and Alt+wheel zoom, and handles the page's load and unload housekeeping. A drag
 * starts with state set elsewhere (mouseDown, mouseDownPoint and the selection lists).
 * Grid_MouseMove clamps each pointer position according to _geoAdjMode, then either moves the
 * selected points or resizes the selectArea band. On release, gridCanvas_MouseLeftButtonUp calls
 * Grid_MouseLeftButtonUp to finish the selection or send the moved data, and then records undo
 * entries. selectedRectangles and selectedPoints are parallel lists that every path here adds to,
 * removes from and trims together, so index i in one always matches index i in the other. Loaded
 * registers messenger handlers and clears the selection, and Unloaded unregisters them and saves
 * the scroll position and warp data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using log4net;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device;
using LorviZa.Utilities;
using Application = System.Windows.Application;
using Image = System.Windows.Controls.Image;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace LorviZa.Views.Pages.Object.Device {
    public partial class Projector3DSimGeoAdjustGridPanel : BasePage {
        #region Events
        #region Mouse
        /// <summary>
        /// Handles one pointer step while the canvas is being dragged. endPoint is a Point struct
        /// passed by value, so every clamp below changes only this call's copy before it is handed
        /// to the drawing methods. Nothing happens unless the adjustment data reports IsGeoEnable
        /// exactly 1.
        /// </summary>
        private void Grid_MouseMove(Point endPoint)
        {
            if (GetGeoWarpAdjData().IsGeoEnable != 1)
            {
                return;
            }

            //（Alt＋）Ｒｅｄｏ， (Alt＋) Ｕｎｄｏ，Ｒｅｓｅｔ, Geo AdjModeを使用できない。
            if(_geoAdjMode == 0 && _isKeyStone )
            {
                // In mode 0 with keystone active, the whole move is ignored, including rubber-band
                // drawing.
                return;
            }

            //投影可能範囲内
            if (_geoAdjMode == 1 && selectedRectangles.Count > 0)
            {
                // In Bezier mode only a grabbed Bezier operation point (index above 0) can be
                // dragged; a plain drag with no handle grabbed does nothing.
                if (_isBezierMode && _bezierOpePointIdx <= 0)
                {
                    return;
                }

                // A Bezier handle is clamped only to the canvas itself, the box [0, Width] x [0,
                // Height], with no per-point movement limit.
                if (_bezierOpePointIdx > 0)
                {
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
                else
                {
                    // Each limit is the distance the selection may still travel in one direction
                    // (left, right, up, down). The limits start at twice detailAdjMoveLimit and
                    // shrink to the tightest value over all selected points, so the selection
                    // moves as a block and stops as soon as any single point reaches its limit.
                    double limitXPre = 2 * detailAdjMoveLimit;
                    double limitXPost = 2 * detailAdjMoveLimit;
                    double limitYPre = 2 * detailAdjMoveLimit;
                    double limitYPost = 2 * detailAdjMoveLimit;

                    for (int i = 0; i < selectedRectangles.Count; i++)
                    {
                        // selectedPoints[i] must belong to selectedRectangles[i], which is why the
                        // two lists are always changed together.
                        Point selectPoint = selectedPoints[i];
                        // A point may move at most detailAdjMoveLimit from its original
                        // OriLeft/OriTop. For example, with a limit of 10 and a point at X=105
                        // whose OriLeft is 100, the leftward room is |-10 - 5| = 15 and the
                        // rightward room is 10 - 5 = 5.
                        if (Math.Abs(-1 * detailAdjMoveLimit - (selectPoint.X - selectedRectangles[i].OriLeft)) < limitXPre)
                        {
                            limitXPre = Math.Abs(-1 * detailAdjMoveLimit - (selectPoint.X - selectedRectangles[i].OriLeft));
                        }
                        // The leftward room is also capped by the distance to the canvas's left
                        // edge, so no point is dragged to a negative X.
                        limitXPre = Math.Min(limitXPre, selectPoint.X);

                        if (Math.Abs(detailAdjMoveLimit - (selectPoint.X - selectedRectangles[i].OriLeft)) < limitXPost)
                        {
                            limitXPost = detailAdjMoveLimit - (selectPoint.X - selectedRectangles[i].OriLeft);
                        }
                        // The rightward room is capped by the distance to the canvas's right edge;
                        // the two Y limits below follow the same pattern using OriTop and Height.
                        limitXPost = Math.Min(limitXPost, gridCanvas.Width - selectPoint.X);

                        if (Math.Abs(-1 * detailAdjMoveLimit - (selectPoint.Y - selectedRectangles[i].OriTop)) < limitYPre)
                        {
                            limitYPre = Math.Abs(-1 * detailAdjMoveLimit - (selectPoint.Y - selectedRectangles[i].OriTop));
                        }
                        limitYPre = Math.Min(limitYPre, selectPoint.Y);

                        if (Math.Abs(detailAdjMoveLimit - (selectPoint.Y - selectedRectangles[i].OriTop)) < limitYPost)
                        {
                            limitYPost = detailAdjMoveLimit - (selectPoint.Y - selectedRectangles[i].OriTop);
                        }
                        limitYPost = Math.Min(limitYPost, gridCanvas.Height - selectPoint.Y);
                    }
                    // The limits bound the drag offset measured from mouseDownPoint, not the
                    // absolute position. Here the offset is forced into [-limitXPre, limitXPost],
                    // and likewise for Y.
                    if (endPoint.X - mouseDownPoint.X < -1 * limitXPre)
                    {
                        endPoint.X = mouseDownPoint.X + -1 * limitXPre;
                    }
                    if (endPoint.X - mouseDownPoint.X > limitXPost)
                    {
                        endPoint.X = mouseDownPoint.X + limitXPost;
                    }
                    if (endPoint.Y - mouseDownPoint.Y < -1 * limitYPre)
                    {
                        endPoint.Y = mouseDownPoint.Y + -1 * limitYPre;
                    }
                    if (endPoint.Y - mouseDownPoint.Y > limitYPost)
                    {
                        endPoint.Y = mouseDownPoint.Y + limitYPost;
                    }
                }

            }

            // In mode 0 only one of four corner points is dragged. HorIdx and VerIdx pick the
            // canvas side that serves as the reference: index 0 uses the padding edge, and index 1
            // uses the canvas size minus padding. The corner may move at most pjScreenHeight/2 - 1
            // away from that reference on each axis. For example, with pjScreenHeight 1080 and
            // paddingLeft 50, X is held within [50 - 539, 50 + 539] = [-489, 589].
            if (_geoAdjMode == 0 && selectedRectangles.Count == 1)
            {
                RectIntersection rectPoint = selectedRectangles.ElementAt(0);
                // Top-left reference: (paddingLeft, paddingTop).
                if (rectPoint.HorIdx == 0 && rectPoint.VerIdx == 0)
                {
                    if (endPoint.X - paddingLeft > pjScreenHeight / 2 - 1)
                    {
                        endPoint.X = pjScreenHeight / 2 - 1 + paddingLeft;
                    }
                    else
                    {
                        if (endPoint.X - paddingLeft < -1 * (pjScreenHeight / 2 - 1))
                        {
                            endPoint.X = -1 * (pjScreenHeight / 2 - 1) + paddingLeft;
                        }
                    }

                    if (endPoint.Y - paddingTop > pjScreenHeight / 2 - 1)
                    {
                        endPoint.Y = pjScreenHeight / 2 - 1 + paddingTop;
                    }
                    else
                    {
                        if (endPoint.Y - paddingTop < -1 * (pjScreenHeight / 2 - 1))
                        {
                            endPoint.Y = -1 * (pjScreenHeight / 2 - 1) + paddingTop;
                        }
                    }
                }
                else if (rectPoint.HorIdx == 1 && rectPoint.VerIdx == 0)
                {
                    if (endPoint.X - gridCanvas.Width + paddingRight > pjScreenHeight / 2 - 1)
                    {
                        endPoint.X = pjScreenHeight / 2 - 1 + gridCanvas.Width - paddingRight;
                    }
                    else
                    {
                        if (endPoint.X - gridCanvas.Width + paddingRight < -1 * (pjScreenHeight / 2 - 1))
                        {
                            endPoint.X = -1 * (pjScreenHeight / 2 - 1) + gridCanvas.Width - paddingRight;
                        }
                    }

                    if (endPoint.Y - paddingTop > pjScreenHeight / 2 - 1)
                    {
                        endPoint.Y = pjScreenHeight / 2 - 1 + paddingTop;
                    }
                    else
                    {
                        if (endPoint.Y - paddingTop < -1 * (pjScreenHeight / 2 - 1))
                        {
                            endPoint.Y = -1 * (pjScreenHeight / 2 - 1) + paddingTop;
                        }
                    }
                }
                else if (rectPoint.HorIdx == 0 && rectPoint.VerIdx == 1)
                {
                    if (endPoint.X - paddingLeft > pjScreenHeight / 2 - 1)
                    {
                        endPoint.X = pjScreenHeight / 2 - 1 + paddingLeft;
                    }
                    else
                    {
                        if (endPoint.X - paddingLeft < -1 * (pjScreenHeight / 2 - 1))
                        {
                            endPoint.X = -1 * (pjScreenHeight / 2 - 1) + paddingLeft;
                        }
                    }

                    if (endPoint.Y - gridCanvas.Height + paddingBottom > pjScreenHeight / 2 - 1)
                    {
                        endPoint.Y = pjScreenHeight / 2 - 1 + gridCanvas.Height - paddingBottom;
                    }
                    else
                    {
                        if (endPoint.Y - gridCanvas.Height + paddingBottom < -1 * (pjScreenHeight / 2 - 1))
                        {
                            endPoint.Y = -1 * (pjScreenHeight / 2 - 1) + gridCanvas.Height - paddingBottom;
                        }
                    }
                }
                else if (rectPoint.HorIdx == 1 && rectPoint.VerIdx == 1)
                {

                    // Bottom-right reference: both axes are measured from the far canvas edges
                    // minus their padding.
                    if (endPoint.X - gridCanvas.Width + paddingRight > pjScreenHeight / 2 - 1)
                    {
                        endPoint.X = pjScreenHeight / 2 - 1 + gridCanvas.Width - paddingRight;
                    }
                    else
                    {
                        if (endPoint.X - gridCanvas.Width + paddingRight < -1 * (pjScreenHeight / 2 - 1))
                        {
                            endPoint.X = -1 * (pjScreenHeight / 2 - 1) + gridCanvas.Width - paddingRight;
                        }
                    }

                    if (endPoint.Y - gridCanvas.Height + paddingBottom > pjScreenHeight / 2 - 1)
                    {
                        endPoint.Y = pjScreenHeight / 2 - 1 + gridCanvas.Height - paddingBottom;
                    }
                    else
                    {
                        if (endPoint.Y - gridCanvas.Height + paddingBottom < -1 * (pjScreenHeight / 2 - 1))
                        {
                            endPoint.Y = -1 * (pjScreenHeight / 2 - 1) + gridCanvas.Height - paddingBottom;
                        }
                    }
                }
            }

            //Key event（Alt+Ctrl）
            if (_geoAdjMode == 1 && _keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt) == true)
            {
                // When Alt is held and the last key event was a Ctrl key, mode 1 only draws the
                // selection band, even if points are already selected. The return below means no
                // points move during such a drag, and the release later toggles the points under
                // the band.
                if (_keyEvent.Key == Key.LeftCtrl || _keyEvent.Key == Key.RightCtrl)
                {
                    if (mouseDown == true)
                    {
                        // Each axis of the band corner is pulled 2 px back toward mouseDownPoint.
                        // For example, a press at (10,10) with the pointer at (50,30) gives a
                        // corner of (48,28) and a 38x18 band at (10,10).
                        Point tmpPt = endPoint;
                        if (tmpPt.X > mouseDownPoint.X)
                        {
                            tmpPt.X = tmpPt.X - 2;
                        }
                        else if (tmpPt.X < mouseDownPoint.X)
                        {
                            tmpPt.X = tmpPt.X + 2;
                        }

                        if (tmpPt.Y > mouseDownPoint.Y)
                        {
                            tmpPt.Y = tmpPt.Y - 2;
                        }
                        else if (tmpPt.Y < mouseDownPoint.Y)
                        {
                            tmpPt.Y = tmpPt.Y + 2;
                        }
                        int width = (int)(tmpPt.X - mouseDownPoint.X);
                        int height = (int)(tmpPt.Y - mouseDownPoint.Y);
                        // When dragging left or up, the current corner becomes the band's Left/Top
                        // and the size is taken as an absolute value, so the band always has a
                        // positive width and height.
                        if (width > 0)
                        {
                            selectArea.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
                        }
                        else
                        {
                            selectArea.SetValue(Canvas.LeftProperty, tmpPt.X);
                        }

                        if (height > 0)
                        {
                            selectArea.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
                        }
                        else
                        {
                            selectArea.SetValue(Canvas.TopProperty, tmpPt.Y);
                        }
                        selectArea.Width = Math.Abs(width);
                        selectArea.Height = Math.Abs(height);
                    }
                    // This return applies whether or not the button is down, so a bare Alt+Ctrl
                    // move also falls through to nothing else.
                    return;
                }
            }

            // With several points selected, the already clamped position goes to DrawMovingGrids
            // and its result is kept in _lastMove. _lastDrawTime is only refreshed once more than
            // a second has passed since the last refresh.
            if (mouseDown && selectedRectangles.Count > 1)
            {
                _lastMove = DrawMovingGrids(endPoint);
                var diffTime = DateTime.Now - _lastDrawTime;
                if (diffTime.TotalMilliseconds > 1000)
                {
                    _lastDrawTime = DateTime.Now;
                }
            }
            else if (mouseDown && selectedRectangles.Count == 1)
            {
                // With exactly one point selected, a grabbed Bezier handle is drawn through
                // DrawMovingGridsBezier, and any other drag moves the grid point itself.
                if (_bezierOpePointIdx > 0)
                {
                    DrawMovingGridsBezier(endPoint);
                }
                else
                {
                    _lastMove = DrawMovingGrids(endPoint);
                }
                var diffTime = DateTime.Now - _lastDrawTime;
                if (diffTime.TotalMilliseconds > 1000)
                {
                    _lastDrawTime = DateTime.Now;
                }
            }
            else if (mouseDown)
            {
                // With the button down and nothing selected, the move only resizes the rubber
                // band, using the same 2 px inset as the Alt+Ctrl path.
                Point tmpPt = endPoint;
                if (tmpPt.X > mouseDownPoint.X)
                {
                    tmpPt.X = tmpPt.X - 2;
                }
                else if (tmpPt.X < mouseDownPoint.X)
                {
                    tmpPt.X = tmpPt.X + 2;
                }

                if (tmpPt.Y > mouseDownPoint.Y)
                {
                    tmpPt.Y = tmpPt.Y - 2;
                }
                else if (tmpPt.Y < mouseDownPoint.Y)
                {
                    tmpPt.Y = tmpPt.Y + 2;
                }
                int width = (int)(tmpPt.X - mouseDownPoint.X);
                int height = (int)(tmpPt.Y - mouseDownPoint.Y);
                if (width > 0)
                {
                    selectArea.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
                }
                else
                {
                    selectArea.SetValue(Canvas.LeftProperty, tmpPt.X);
                }

                if (height > 0)
                {
                    selectArea.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
                }
                else
                {
                    selectArea.SetValue(Canvas.TopProperty, tmpPt.Y);
                }
                selectArea.Width = Math.Abs(width);
                selectArea.Height = Math.Abs(height);
            }
        }

        /// <summary>
        /// Entry point for the left-button release on the canvas. It finishes the gesture, records
        /// undo entries and always releases mouse capture, including on the early keystone exit
        /// where no selection or undo work is done.
        /// </summary>
        private void gridCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //（Alt＋）Ｒｅｄｏ， (Alt＋) Ｕｎｄｏ，Ｒｅｓｅｔ, Geo AdjModeを使用できない。
            if (_geoAdjMode == 0 && _isKeyStone)
            {
                ((UIElement)sender).ReleaseMouseCapture();
                return;
            }

            // The release position is taken relative to the sender, in the same coordinate space
            // as mouseDownPoint and the handle rectangles.
            var endPoint = e.GetPosition((UIElement)sender);
            Grid_MouseLeftButtonUp(endPoint);
            if (moveGridUndo != null)
            {
                // Before the move's undo entry is stored, the final point positions are gathered
                // into it and it is marked as complete. The undo lock is released first. The entry
                // is only added when its old or new selection list holds anything, so a click that
                // moved nothing leaves no undo step.
                CollectUndoPointsInfo(moveGridUndo, false);
                moveGridUndo.IsMouseUp = true;
                UndoUtils.UnLock();
                if (!(moveGridUndo.OldSelectedRectangles.Count == 0 && moveGridUndo.NewSelectedRectangles.Count == 0))
                {
                    UndoUtils.Add(moveGridUndo);
                }
            }
            if (bezierPointsUndo != null)
            {
                // The Bezier undo entry is added once and then cleared, so the next handle drag
                // has to build a new one.
                UndoUtils.Add(bezierPointsUndo);
                bezierPointsUndo = null;
            }
            ((UIElement)sender).ReleaseMouseCapture();
        }

        /// <summary>
        /// Decides what the finished gesture meant. With nothing selected, or with Alt held, it is
        /// a selection, either by band or by line stroke. Otherwise a completed drag of the
        /// selected points, or a key-driven move, sends the warp data to the device through
        /// viewModel when GeoEnable is set. Afterwards the drag state is reset and the canvas is
        /// given focus.
        /// </summary>
        private void Grid_MouseLeftButtonUp(Point upPoint)
        {
            bool bGotSelected = false;
            if (mouseDown && !_isMoveKey)
            {
                if (selectedRectangles.Count <= 0 || (_keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt) == true))
                {
                    // Rect built from two corner points normalises itself, so the band works in
                    // any drag direction.
                    Rect r = new Rect(mouseDownPoint, upPoint);
                    int rectanglesCount = geoGridRectangles.Count;
                    //Mouse previous position select area
                    for (int i = 0; i < rectanglesCount; i++)
                    {
                        System.Windows.Shapes.Rectangle Rectangle = geoGridRectangles[i].Rectangle;
                        if (Rectangle != null)
                        {
                            // A handle is hit when its bounding box intersects the band, not only
                            // when its centre lies inside the band.
                            Rect re = GetRect(Rectangle);
                            Point centerPoint = GetCenterPoint(Rectangle);
                            if (r.IntersectsWith(re))
                            {
                                // A handle that is already selected and is hit again is removed
                                // from both lists when Alt is held in mode 1, which toggles it
                                // off. In any other case it is appended to both lists again. Point
                                // removal is by value, so the first equal centre is removed.
                                if (geoGridRectangles[i].Selected)
                                {
                                    if (_geoAdjMode == 1 && _keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt) == true)
                                    {
                                        geoGridRectangles[i].Selected = false;
                                        selectedRectangles.Remove(geoGridRectangles[i]);
                                        selectedPoints.Remove(centerPoint);
                                    }
                                    else
                                    {
                                        selectedRectangles.Add(geoGridRectangles[i]);
                                        selectedPoints.Add(centerPoint);
                                    }
                                }
                                else
                                {
                                    geoGridRectangles[i].Selected = true;
                                    selectedRectangles.Add(geoGridRectangles[i]);
                                    selectedPoints.Add(centerPoint);
                                }
                                bGotSelected = true;
                            }
                            else
                            {
                                // Handles outside the band lose their Selected flag unless Alt is
                                // held in a non-zero mode, which lets Alt-selections add to what
                                // is already selected. Only the flag changes here; the lists are
                                // not touched.
                                if (!(_geoAdjMode != 0 && _keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt) == true))
                                {
                                    geoGridRectangles[i].Selected = false;
                                }
                            }
                            // The centre just read is written back, which re-applies
                            // Canvas.Left/Top from the handle's current size.
                            SetCenterPoint(Rectangle, centerPoint);
                        }
                    }

                    // When the band touched no handle, the drag is treated as a stroke. Every grid
                    // edge the segment from mouseDownPoint to upPoint crosses selects its whole
                    // row or column. Both passes run, so a single stroke can select both rows and
                    // columns.
                    if (!bGotSelected)
                    {
                        //Mouse previous position Area Line select (Verical)
                        for (int i = 0; i < dispPointVerCount; i++)
                        {
                            for (int j = 0; j < dispPointHorCount - 1; j++)
                            {
                                // The handles are stored row-major: index = row *
                                // dispPointHorCount + column. With 5 columns, row 2 column 3 is
                                // index 13. Each segment joins horizontal neighbours in row i, and
                                // crossing one selects all points of that row. The break stops
                                // only the scan of this row, so the next row is still tested.
                                var Rectangle1 = geoGridRectangles[i * dispPointHorCount + j].Rectangle;
                                var Rectangle2 = geoGridRectangles[i * dispPointHorCount + j + 1].Rectangle;
                                Point centerPoint1 = GetCenterPoint(Rectangle1);
                                Point centerPoint2 = GetCenterPoint(Rectangle2);

                                if (IsLineSegmentIntersects(centerPoint1, centerPoint2, mouseDownPoint, upPoint))
                                {
                                    for (int k = i * dispPointHorCount; k < (i + 1) * dispPointHorCount; k++)
                                    {
                                        geoGridRectangles[k].Selected = true;
                                        Point centerPoint = GetCenterPoint(geoGridRectangles[k].Rectangle);
                                        selectedRectangles.Add(geoGridRectangles[k]);
                                        selectedPoints.Add(centerPoint);
                                    }
                                    break;
                                }
                            }
                        }

                        //Mouse previous position Area Line select (Horizontal)
                        for (int i = 0; i < dispPointHorCount; i++)
                        {
                            for (int j = 0; j < dispPointVerCount - 1; j++)
                            {
                                // Each segment here joins vertical neighbours in column i, and
                                // crossing one selects every point of that column, walking the
                                // stride dispPointHorCount.
                                var Rectangle1 = geoGridRectangles[j * dispPointHorCount + i].Rectangle;
                                var Rectangle2 = geoGridRectangles[(j + 1) * dispPointHorCount + i].Rectangle;
                                Point centerPoint1 = GetCenterPoint(Rectangle1);
                                Point centerPoint2 = GetCenterPoint(Rectangle2);

                                if (IsLineSegmentIntersects(centerPoint1, centerPoint2, mouseDownPoint, upPoint))
                                {
                                    for (int k = 0; k < dispPointVerCount; k++)
                                    {
                                        geoGridRectangles[k * dispPointHorCount + i].Selected = true;
                                        Point centerPoint = GetCenterPoint(geoGridRectangles[k * dispPointHorCount + i].Rectangle);
                                        selectedRectangles.Add(geoGridRectangles[k * dispPointHorCount + i]);
                                        selectedPoints.Add(centerPoint);
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    //Bezier
                    if (_geoAdjMode == 1 && _isBezierMode)
                    {
                        // In Bezier mode the selection that was just built is passed to
                        // SelectedRect2Bezier.
                        SelectedRect2Bezier();
                    }

                    // Mode 0 allows only a single selected point. Every entry after the first
                    // loses its Selected flag, and both lists are trimmed to their first element
                    // together so they stay aligned.
                    if (_geoAdjMode == 0 && selectedRectangles.Count > 1)
                    {
                        for (int i = 1; i < selectedRectangles.Count; i++)
                        {
                            selectedRectangles.ElementAt(i).Selected = false;
                        }

                        selectedRectangles.RemoveRange(1, selectedRectangles.Count - 1);
                        selectedPoints.RemoveRange(1, selectedPoints.Count - 1);
                    }

                    //Bezier
                    DeleteBezierOpePoint();
                    // The Bezier operation handles are always removed, then shown again only when
                    // exactly one point remains selected.
                    if (selectedRectangles.Count == 1)
                    {
                        ShowBezierOpePoint();
                    }

                    // The current selected rectangle is recalculated only after the selection has
                    // been finalised by the trimming above.
                    CalcCurSelectedRect();
                }
                else
                {
                    // mouseDown is already true on this path, so the data is sent whenever
                    // something is selected and geo adjustment is enabled.
                    if (mouseDown && selectedRectangles.Count > 0 && viewModel.GeoEnable)
                    {
                        //Shape moving or keyboard move key
                        viewModel.SendGeoWarpData();
                    }
                }
            }
            else
            {
                // This path is also taken when a move key was used during the press, so a
                // key-driven move sends its data on release too.
                if (mouseDown && selectedRectangles.Count > 0 && viewModel.GeoEnable)
                {
                    //Shape moving or keyboard move key
                    viewModel.SendGeoWarpData();
                }
            }
            if (mouseDown && _isFromCoordinate == false)
            {
                // The coordinate display is refreshed after every press, unless the gesture was
                // started from the coordinate input.
                ShowCoordinate();
            }
            // The drag ends here: the press flag is cleared and the band is collapsed to zero size
            // so it is no longer visible.
            mouseDown = false;
            selectArea.Width = 0;
            selectArea.Height = 0;

            _isUpdateCursor = true;
            _limitXMin = 0xFFFFFFFF;
            _limitXMax = 0xFFFFFFFF;
            _limitYMin = 0xFFFFFFFF;
            _limitYMax = 0xFFFFFFFF;

            // The canvas is marked selected and given keyboard focus, so keyboard input after a
            // click goes to the canvas.
            gridCanvas.SetValue(System.Windows.Controls.Primitives.Selector.IsSelectedProperty, true);
            gridCanvas.Focus();
        }

        /// <summary>
        /// With Alt held in the last key event, the wheel zooms through viewModel.Scale in steps of
        /// 0.1. Scrolling down from 0.25 gives 0.15, then jumps straight to 0.03125 because 0.15 is
        /// below 0.2. Scrolling up from any scale below 0.1 jumps to 0.1, and after that adds 0.1
        /// per notch.
        /// </summary>
        private void gridCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt) == true)
            {
                if (e.Delta < 0)
                {
                    if (viewModel.Scale >= 0.2)
                    {
                        viewModel.Scale -= 0.1;
                    }
                    else
                    {
                        viewModel.Scale = 0.03125;
                    }
                }
                else
                {
                    if (viewModel.Scale < 0.1)
                    {
                        viewModel.Scale = 0.1;
                    }
                    else
                    {
                        viewModel.Scale += 0.1;
                    }
                }
            }
        }
        #endregion Mouse

        /// <summary>
        /// Called each time the page is shown. It registers handlers for the two message tokens
        /// that Unloaded removes, starts every grid point unselected with its Bezier flags cleared,
        /// and reloads the Bezier points when in mode 1. It then starts ProcessShowCursor,
        /// refreshes the undo/redo buttons and device lock, and asks for the option grid to be
        /// shown.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This flag is set true here and set false again in UserControl_Unloaded.
            _isPageLoaded = true;

            // The registrations are weak references keyed by this page and the token. They are
            // paired one-to-one with the Unregister calls in Unloaded, because registering the
            // same recipient for the same token twice throws.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.StoreLastWarpData, (o, m) => { storeLastWarpData(m); });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ProjectorModuleStoreConfirm, (o, m) => { storeConfirm(m); });
            RefreshImageDirection();

            //更新geoGridRectangles
            foreach (RectIntersection rect in geoGridRectangles)
            {
                rect.Selected = false;
                rect.IsBezierOpePointSelected = false;
            }
            selectedRectangles.Clear();
            selectedPoints.Clear();

            //Bezier
            DeleteBezierOpePoint();
            if (_geoAdjMode == 1)
            {
                ReLoadBezierPointInfo();
            }

            // ProcessShowCursor runs on a thread-pool thread, not on the UI dispatcher thread.
            Task.Run(() => this.ProcessShowCursor());

            refreshRedoUndoBtn();

            viewModel.UpadataDivicesLock();

            // The empty string is the message payload; the token alone identifies the request.
            WeakReferenceMessenger.Default.Send<string,string>("", MessageToken.ShowFmpGeoOptGrid);
        }

        /// <summary>
        /// Reverses the Loaded registrations and saves the view state of the current object before
        /// the page goes away. The scroll position is stored as a fraction of the scrollable range,
        /// so it can be restored at any size. The last warp data is then stored, and the Bezier
        /// points as well in mode 1.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _isPageLoaded = false;

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.StoreLastWarpData);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ProjectorModuleStoreConfirm);

            // The object for _projectId is looked up. FmpOutput and ProjectorObject each keep
            // their own info holder, so the same scroll computation is written twice.
            var pd = MasterDataManager.Default.GetObject(_projectId);
            if (pd != null)
            {
                if (pd is FmpOutput)
                {
                    Model.FmpOutput selectProjector = pd as Model.FmpOutput;
                    if (selectProjector != null)
                    {
                        if (this.mainsv.ScrollableWidth > 0)
                        {
                            // Offset divided by scrollable range gives a value between 0 and 1;
                            // for example, 300 / 1200 = 0.25. When there is no scroll range, 0.5
                            // (centred) is stored instead of dividing by zero.
                            selectProjector.FmpInfo.GeoHorizontalOffset = this.mainsv.HorizontalOffset / this.mainsv.ScrollableWidth;
                        }
                        else
                        {
                            selectProjector.FmpInfo.GeoHorizontalOffset = 0.5;
                        }
                        if (this.mainsv.ScrollableHeight > 0)
                        {
                            selectProjector.FmpInfo.GeoVerticalOffset = this.mainsv.VerticalOffset / this.mainsv.ScrollableHeight;
                        }
                        else
                        {
                            selectProjector.FmpInfo.GeoVerticalOffset = 0.5;
                        }
                    }
                }
                else if (pd is ProjectorObject)
                {
                    Model.ProjectorObject selectProjector = pd as Model.ProjectorObject;
                    if (selectProjector != null)
                    {
                        if (this.mainsv.ScrollableWidth > 0)
                        {
                            selectProjector.ProjectorInfo.GeoHorizontalOffset = this.mainsv.HorizontalOffset / this.mainsv.ScrollableWidth;
                        }
                        else
                        {
                            selectProjector.ProjectorInfo.GeoHorizontalOffset = 0.5;
                        }
                        if (this.mainsv.ScrollableHeight > 0)
                        {
                            selectProjector.ProjectorInfo.GeoVerticalOffset = this.mainsv.VerticalOffset / this.mainsv.ScrollableHeight;
                        }
                        else
                        {
                            selectProjector.ProjectorInfo.GeoVerticalOffset = 0.5;
                        }
                    }
                }
            }

            StoreLastWarpData();

            //Bezier
            if (_geoAdjMode == 1)
            {
                StoreLastBezierPointInfo();
            }
        }

        #endregion Events

        #region Support functions
        /// <summary>
        /// Computes a handle's centre as its Canvas.Left/Top plus half its Width/Height. For
        /// example, left 100, top 40 and a 10x10 size give (105,45). Canvas.Left/Top default to
        /// NaN, so a handle that was never positioned yields a NaN centre.
        /// </summary>
        private Point GetCenterPoint(System.Windows.Shapes.Rectangle Rectangle)
        {
            Point hitPoint = new Point((double)Rectangle.GetValue(Canvas.LeftProperty), (double)Rectangle.GetValue(Canvas.TopProperty));
            Rect Rect = new Rect(hitPoint, new Size(Rectangle.Width, Rectangle.Height));

            return new Point { X = hitPoint.X + Rect.Size.Width / 2, Y = hitPoint.Y + Rect.Size.Height / 2 };
        }

        /// <summary>
        /// Returns the handle's bounding box in canvas coordinates, which band selection uses for
        /// its intersection test.
        /// </summary>
        private Rect GetRect(System.Windows.Shapes.Rectangle Rectangle)
        {
            Point hitPoint = new Point((double)Rectangle.GetValue(Canvas.LeftProperty), (double)Rectangle.GetValue(Canvas.TopProperty));
            Rect Rect = new Rect(hitPoint, new Size(Rectangle.Width, Rectangle.Height));
            return Rect;
        }

        /// <summary>
        /// Does the reverse of GetCenterPoint: it positions the handle so its centre lands on
        /// center, using the handle's current Width/Height.
        /// </summary>
        private void SetCenterPoint(System.Windows.Shapes.Rectangle Rectangle, Point center)
        {
            double left = center.X - Rectangle.Width / 2;
            double top = center.Y - Rectangle.Height / 2;

            Rectangle.SetValue(Canvas.LeftProperty, left);
            Rectangle.SetValue(Canvas.TopProperty, top);
        }     
        #endregion
    }
}
