/*
 * Turns pointer input on the warp grid canvas into point edits. A drag either moves the selected
 * grid points or draws a rubber band that selects points on release, and button-up also records
 * undo entries. Ctrl+wheel zooms, tilt-wheel scrolls sideways through a window message hook, and
 * load and unload reset the selection and save view state. The handlers share mouseDown,
 * mouseDownPoint, _keyEvent (consulted for Ctrl), _geoAdjMode and the index-aligned
 * selectedRectangles and selectedPoints lists. Moves and the button-up read the press position
 * held in mouseDownPoint.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.Controls;
using LorviZa.ViewModels.Messager;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using LorviZa.ViewModels.Projector;
using IIA = LorviZa.Controls;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace LorviZa.Views.Pages.Projector
{
    public partial class ProjectorGeoAdjustGridPanel : BasePage
    {
        #region "Move Mouse"
        /// <summary>
        /// Clamps the pointer for the current mode, then drags the selected points or resizes the
        /// selection band. endPoint is a struct parameter, so the clamping here changes only this
        /// call's copy and feeds the draw calls below.
        /// </summary>
        private void Grid_MouseMove(System.Windows.Point endPoint)
        {
            // Nothing moves while warping is disabled in the current warp data.
            if (this.GetGeoWarpAdjData().IsGeoEnable != 1)
                return;
            // Mode 0 with the keystone flag set locks the canvas; button-up applies the same guard
            // and only releases capture.
            if (_geoAdjMode == 0 && _isKeyStone)
                return;
            if (_geoAdjMode == 1 && selectedRectangles.Count > 0)
            {
                // In Bezier mode a drag must grab an operation point; an index of zero or less
                // means none is held, so the move is dropped.
                if (_isBezierMode && _bezierOpePointIdx <= 0)
                    return;
                // A dragged Bezier handle is only kept inside the canvas, giving X in [0, Width]
                // and Y in [0, Height].
                if (_bezierOpePointIdx > 0)
                {
                    if (endPoint.X < 0)
                        endPoint.X = 0;
                    if (endPoint.X > this.gridCanvas.Width)
                        endPoint.X = this.gridCanvas.Width;

                    if (endPoint.Y < 0)
                        endPoint.Y = 0;
                    if (endPoint.Y > this.gridCanvas.Height)
                        endPoint.Y = this.gridCanvas.Height;
                }
                else
                {
                    // Each bound is the room, in one direction, that every selected point still
                    // has. Each starts at twice the limit and shrinks per point. A point's current
                    // offset from its origin is selectPoint minus OriLeft or OriTop, and its room
                    // toward the limit is the distance from that offset to -limit or +limit.
                    double minLeft = 2 * detailAdjMoveLimit;
                    double minRight = 2 * detailAdjMoveLimit;
                    double minTop = 2 * detailAdjMoveLimit;
                    double minBottom = 2 * detailAdjMoveLimit;

                    // selectedPoints[i] is read for selectedRectangles[i], so the two lists must
                    // stay aligned by index and be the same length.
                    for (int i = 0; i < this.selectedRectangles.Count; i++)
                    {
                        Point selectPoint = this.selectedPoints[i];
                        // Example: limit 10, X 105 and OriLeft 100 give an offset of 5, so the
                        // left room is |-10 - 5| = 15 and the right room is 10 - 5 = 5. The Min
                        // lines then cap each room by the distance to the canvas edge, so X 3
                        // limits the left room to 3.
                        if (Math.Abs(-1 * detailAdjMoveLimit - (selectPoint.X - this.selectedRectangles[i].OriLeft)) < minLeft)
                            minLeft = Math.Abs(-1 * detailAdjMoveLimit - (selectPoint.X - this.selectedRectangles[i].OriLeft));
                        minLeft = Math.Min(minLeft, selectPoint.X);

                        if (Math.Abs(detailAdjMoveLimit - (selectPoint.X - this.selectedRectangles[i].OriLeft)) < minRight)
                            minRight = (detailAdjMoveLimit - (selectPoint.X - this.selectedRectangles[i].OriLeft));
                        minRight = Math.Min(minRight, this.gridCanvas.Width - selectPoint.X);

                        if (Math.Abs(-1 * detailAdjMoveLimit - (selectPoint.Y - this.selectedRectangles[i].OriTop)) < minTop)
                            minTop = Math.Abs(-1 * detailAdjMoveLimit - (selectPoint.Y - this.selectedRectangles[i].OriTop));
                        minTop = Math.Min(minTop, (selectPoint.Y));

                        if (Math.Abs(detailAdjMoveLimit - (selectPoint.Y - this.selectedRectangles[i].OriTop)) < minBottom)
                            minBottom = (detailAdjMoveLimit - (selectPoint.Y - this.selectedRectangles[i].OriTop));
                        minBottom = Math.Min(minBottom, (this.gridCanvas.Height - selectPoint.Y));

                    }
                    // Every selected point moves by the same delta from the press point, so the
                    // tightest bound applies to all of them. Example: minRight 5, a press at X 200
                    // and the pointer at 230 give an endPoint.X of 205.
                    if (endPoint.X - mouseDownPoint.X < -1 * minLeft)
                        endPoint.X = mouseDownPoint.X + (-1 * minLeft);

                    if (endPoint.X - mouseDownPoint.X > minRight)
                        endPoint.X = mouseDownPoint.X + (minRight);

                    if (endPoint.Y - mouseDownPoint.Y < -1 * minTop)
                        endPoint.Y = mouseDownPoint.Y + (-1 * minTop);
                    if (endPoint.Y - mouseDownPoint.Y > minBottom)
                        endPoint.Y = mouseDownPoint.Y + (minBottom);
                }

            }
            //keystone
            if (_geoAdjMode == 0 && this.selectedRectangles.Count == 1)
            {
                // Keystone mode moves a single corner. HorIdx and VerIdx of 0 or 1 pick the left
                // or right and the top or bottom corner. Each corner may stray at most
                // pjScreenHeight/2 - 1 from its rest position, which is inset from the canvas edge
                // by the matching padding. Any other selection is left unclamped here.
                var selectItem = this.selectedRectangles.ElementAt(0);

                if (selectItem.HorIdx == 0 && selectItem.VerIdx == 0)
                {
                    // Top-left corner, resting at (paddingLeft, paddingTop). Example:
                    // pjScreenHeight 1080 and paddingLeft 50 allow X from 50 - 539 = -489 to 50 +
                    // 539 = 589. Half the height is used for both axes.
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
                else if (selectItem.HorIdx == 1 && selectItem.VerIdx == 0)
                {
                    // Top-right corner. X is measured from Width - paddingRight, so the same
                    // half-height window sits around the right inset.
                    if (endPoint.X - this.gridCanvas.Width + paddingRight > pjScreenHeight / 2 - 1)
                    {
                        endPoint.X = pjScreenHeight / 2 - 1 + this.gridCanvas.Width - paddingRight;
                    }
                    else if (endPoint.X - this.gridCanvas.Width + paddingRight < -1 * (pjScreenHeight / 2 - 1))
                    {
                        endPoint.X = -1 * (pjScreenHeight / 2 - 1) + this.gridCanvas.Width - paddingRight;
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
                else if (selectItem.HorIdx == 0 && selectItem.VerIdx == 1)
                {
                    // Bottom-left corner. Y is measured from Height - paddingBottom.
                    if (endPoint.X - paddingLeft > pjScreenHeight / 2 - 1)
                    {
                        endPoint.X = pjScreenHeight / 2 - 1 + paddingLeft;
                    }
                    else if (endPoint.X - paddingLeft < -1 * (pjScreenHeight / 2 - 1))
                    {
                        endPoint.X = -1 * (pjScreenHeight / 2 - 1) + paddingLeft;
                    }
                    if (endPoint.Y - this.gridCanvas.Height + paddingBottom > pjScreenHeight / 2 - 1)
                    {
                        endPoint.Y = pjScreenHeight / 2 - 1 + this.gridCanvas.Height - paddingBottom;
                    }
                    else if (endPoint.Y - this.gridCanvas.Height + paddingBottom < -1 * (pjScreenHeight / 2 - 1))
                    {
                        endPoint.Y = -1 * (pjScreenHeight / 2 - 1) + this.gridCanvas.Height - paddingBottom;
                    }
                }
                else if (selectItem.HorIdx == 1 && selectItem.VerIdx == 1)
                {
                    // Bottom-right corner, measured from both the right and the bottom insets.
                    if (endPoint.X - this.gridCanvas.Width + paddingRight > pjScreenHeight / 2 - 1)
                    {
                        endPoint.X = pjScreenHeight / 2 - 1 + this.gridCanvas.Width - paddingRight;
                    }
                    else if (endPoint.X - this.gridCanvas.Width + paddingRight < -1 * (pjScreenHeight / 2 - 1))
                    {
                        endPoint.X = -1 * (pjScreenHeight / 2 - 1) + this.gridCanvas.Width - paddingRight;
                    }

                    if (endPoint.Y - this.gridCanvas.Height + paddingBottom > pjScreenHeight / 2 - 1)
                    {
                        endPoint.Y = pjScreenHeight / 2 - 1 + this.gridCanvas.Height - paddingBottom;
                    }
                    else if (endPoint.Y - this.gridCanvas.Height + paddingBottom < -1 * (pjScreenHeight / 2 - 1))
                    {
                        endPoint.Y = -1 * (pjScreenHeight / 2 - 1) + this.gridCanvas.Height - paddingBottom;
                    }
                }

            }
            // In mode 1, when the last key event was a Ctrl key itself, a drag draws a rubber band
            // even when points are selected. The return skips the point-drag branches below, so no
            // points move.
            if (_geoAdjMode == 1 && _keyEvent != null)
            {
                if (_keyEvent.KeyboardDevice.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Control))
                {
                    if (_keyEvent.Key == System.Windows.Input.Key.LeftCtrl || _keyEvent.Key == System.Windows.Input.Key.RightCtrl)
                    {
                        if (mouseDown)
                        {
                            // The band corner is pulled 2 units toward the press point on each
                            // axis. Example: a press at (100,100) and the pointer at (150,80) give
                            // (148,82). That is an offset of (48,-18), so Left is 100, Top is 82,
                            // Width is 48 and Height is 18.
                            var diffPoint = endPoint;
                            if (diffPoint.X > this.mouseDownPoint.X)
                                diffPoint.X -= 2;
                            else if (diffPoint.X < this.mouseDownPoint.X)
                                diffPoint.X += 2;

                            if (diffPoint.Y > this.mouseDownPoint.Y)
                                diffPoint.Y -= 2;
                            else if (diffPoint.Y < this.mouseDownPoint.Y)
                                diffPoint.Y += 2;

                            var offsetx = (int)(diffPoint.X - this.mouseDownPoint.X);
                            var offsety = (int)(diffPoint.Y - this.mouseDownPoint.Y);

                            // A canvas element needs a top-left corner and a non-negative size.
                            // The corner therefore takes, per axis, whichever of the press point
                            // and the adjusted point is smaller, and the size takes the absolute
                            // offset.
                            if (offsetx > 0)
                            {
                                this.selectArea.SetValue(Canvas.LeftProperty, this.mouseDownPoint.X);
                            }
                            else
                            {
                                this.selectArea.SetValue(Canvas.LeftProperty, diffPoint.X);
                            }
                            if (offsety > 0)
                            {
                                this.selectArea.SetValue(Canvas.TopProperty, this.mouseDownPoint.Y);
                            }
                            else
                            {
                                this.selectArea.SetValue(Canvas.TopProperty, diffPoint.Y);
                            }
                            this.selectArea.Width = Math.Abs(offsetx);
                            this.selectArea.Height = Math.Abs(offsety);
                        }
                        
                        return;
                    }
                }
                
            }
            // With several points selected, the whole selection is redrawn at the new position and
            // DrawMovingGrids' result is kept in _lastMove. _lastDrawTime is refreshed at most
            // once per second; nothing else in this method reads it.
            if (mouseDown && this.selectedRectangles.Count > 1)
            {
                this._isUpdateCursor = true;
                _lastMove = DrawMovingGrids(endPoint);
                var diffTime = DateTime.Now - _lastDrawTime;
                if (diffTime.TotalMilliseconds > 1000)
                {
                    _lastDrawTime = DateTime.Now;
                }
            }
            else if (mouseDown && this.selectedRectangles.Count == 1)
            {
                this._isUpdateCursor = true;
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
                var diffPoint = endPoint;
                if (diffPoint.X > this.mouseDownPoint.X)
                    diffPoint.X -= 2;
                else if (diffPoint.X < this.mouseDownPoint.X)
                    diffPoint.X += 2;

                if (diffPoint.Y > this.mouseDownPoint.Y)
                    diffPoint.Y -= 2;
                else if (diffPoint.Y < this.mouseDownPoint.Y)
                    diffPoint.Y += 2;

                var offsetx = (int)(diffPoint.X - this.mouseDownPoint.X);
                var offsety = (int)(diffPoint.Y - this.mouseDownPoint.Y);

                if (offsetx > 0)
                {
                    this.selectArea.SetValue(Canvas.LeftProperty, this.mouseDownPoint.X);
                }
                else
                {
                    this.selectArea.SetValue(Canvas.LeftProperty, diffPoint.X);
                }
                if (offsety > 0)
                {
                    this.selectArea.SetValue(Canvas.TopProperty, this.mouseDownPoint.Y);
                }
                else
                {
                    this.selectArea.SetValue(Canvas.TopProperty, diffPoint.Y);
                }
                this.selectArea.Width = Math.Abs(offsetx);
                this.selectArea.Height = Math.Abs(offsety);
            }
        }



        /// <summary>
        /// Ends a gesture. It finishes selection or sends the moved data, then files the undo
        /// entries for the drag and releases mouse capture on every path.
        /// </summary>
        private void gridCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_geoAdjMode == 0 && _isKeyStone)
            {
                ((IInputElement)sender).ReleaseMouseCapture();
                return;
            }
            var endPoint = e.GetPosition((IInputElement)sender);
            Grid_MouseLeftButtonUp(endPoint);
            // The move entry gets its final point state and is marked as finished, and the undo
            // lock is lifted. The entry is filed only when its old or new selection list holds
            // something. moveGridUndo is not cleared here.
            if (moveGridUndo != null)
            {
                CollectUndoPointsInfo(this.moveGridUndo, false);
                moveGridUndo.IsMouseUp = true;
                UndoUtils.UnLock();
                if (moveGridUndo.OldSelectedRectangles.Count != 0 || moveGridUndo.NewSelectedRectangles.Count != 0)
                {
                    UndoUtils.Add(moveGridUndo);
                }
            }
            // The Bezier entry is filed once and then cleared, so a later button-up cannot file it
            // again.
            if (bezierPointsUndo != null)
            {
                UndoUtils.Add(bezierPointsUndo);
                bezierPointsUndo = null;
            }
            ((IInputElement)sender).ReleaseMouseCapture();
        }
        /// <summary>
        /// Decides from the gesture state what a release means. A band drag with no selection, or
        /// any drag with Ctrl held, picks points; a drag of existing points sends the warp data. It
        /// then resets the shared gesture state.
        /// </summary>
        private void Grid_MouseLeftButtonUp(Point upPoint)
        {
            bool isRectSelected = false;
            
            // A gesture flagged by _isMoveKey skips selection.
            if (mouseDown && _isMoveKey == false)
            {
                if (this.selectedRectangles.Count <= 0 || (_keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Control)))
                {

                    // Building the Rect from two corners normalizes the drag, so a band dragged up
                    // or left gives the same area as one dragged down or right.
                    System.Windows.Rect selectionRect = new System.Windows.Rect(mouseDownPoint, upPoint);


                    // Each grid rectangle's bounds are hit-tested against the band. Entries with
                    // no Rectangle are skipped.
                    int rectCount = this.geoGridRectangles.Count;
                    for (int i = 0; i < rectCount; i++)
                    {
                        Rectangle rect = this.geoGridRectangles[i].Rectangle;
                        if (rect == null)
                            continue;
                        System.Windows.Rect boundRect = GetRect(rect);
                        Point centerPoint = GetCenterPoint(rect);

                        if (selectionRect.IntersectsWith(boundRect))
                        {
                            // In mode 1 with Ctrl, a band over an already selected point toggles
                            // it off, removing it and its center from both lists. Without Ctrl it
                            // is appended to both lists.
                            if (geoGridRectangles[i].Selected)
                            {
                                if (_geoAdjMode == 1 && _keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Control))
                                {
                                    geoGridRectangles[i].Selected = false;
                                    this.selectedRectangles.Remove(geoGridRectangles[i]);
                                    this.selectedPoints.Remove(centerPoint);
                                }
                                else
                                {
                                    this.selectedRectangles.Add(geoGridRectangles[i]);
                                    this.selectedPoints.Add(centerPoint);
                                }
                            }
                            else
                            {
                                geoGridRectangles[i].Selected = true;
                                this.selectedRectangles.Add(geoGridRectangles[i]);
                                this.selectedPoints.Add(centerPoint);
                            }
                            isRectSelected = true;
                        }
                        else
                        {
                            // Points outside the band lose their Selected flag unless Ctrl adds to
                            // the selection in a non-keystone mode.
                            if (!(_geoAdjMode != 0 && _keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Control)))
                            {
                                geoGridRectangles[i].Selected = false;
                            }
                        }
                        this.SetCenterPoint(rect, centerPoint);

                    }

                    // When the band hits no point, the drag is treated as a line. Points are
                    // stored row by row at index row*dispPointHorCount + column, so with 5 points
                    // per row, row 2 column 3 is index 13. Crossing the segment between two
                    // neighbours in a row selects that whole row.
                    if (isRectSelected == false)
                    {
                        for (int i = 0; i < this.dispPointVerCount; i++)
                        {
                            for (int j = 0; j < this.dispPointHorCount - 1; j++)
                            {
                                Rectangle tmpRect = this.geoGridRectangles[i * this.dispPointHorCount + j].Rectangle;
                                Rectangle rightRect = this.geoGridRectangles[i * this.dispPointHorCount + j + 1].Rectangle;
                                Point center = GetCenterPoint(tmpRect);
                                Point rightCenter = GetCenterPoint(rightRect);

                                if (IsLineSegmentIntersects(center, rightCenter, mouseDownPoint, upPoint))
                                {
                                    for (int m = i * this.dispPointHorCount; m < (i + 1) * this.dispPointHorCount; m++)
                                    {
                                        this.geoGridRectangles[m].Selected = true;
                                        Point centerPoint = GetCenterPoint(this.geoGridRectangles[m].Rectangle);
                                        this.selectedRectangles.Add(this.geoGridRectangles[m]);
                                        this.selectedPoints.Add(centerPoint);
                                    }
                                    // break leaves only the inner loop, so every row is still
                                    // tested and one line can select several rows.
                                    break;
                                }
                            }
                        }
                        // Vertical neighbours are tested the same way. Crossing one of their
                        // segments selects the whole column, and a line can select rows and
                        // columns together.
                        for (int i = 0; i < this.dispPointHorCount; i++)
                        {
                            for (int j = 0; j < this.dispPointVerCount - 1; j++)
                            {
                                Rectangle tmpRect = this.geoGridRectangles[j * this.dispPointHorCount + i].Rectangle;
                                Rectangle downRect = this.geoGridRectangles[(j + 1) * this.dispPointHorCount + i].Rectangle;
                                Point center = GetCenterPoint(tmpRect);
                                Point downCenter = GetCenterPoint(downRect);

                                if (IsLineSegmentIntersects(center, downCenter, mouseDownPoint, upPoint))
                                {
                                    for (int m = 0; m < this.dispPointVerCount; m++)
                                    {
                                        this.geoGridRectangles[m * this.dispPointHorCount + i].Selected = true;
                                        Point centerPoint = GetCenterPoint(this.geoGridRectangles[m * this.dispPointHorCount + i].Rectangle);
                                        this.selectedRectangles.Add(this.geoGridRectangles[m * this.dispPointHorCount + i]);
                                        this.selectedPoints.Add(centerPoint);
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    if (_geoAdjMode == 1 && _isBezierMode)
                    {
                        SelectedRect2Bezier();
                    }

                    // Keystone mode edits one corner at a time. The first selected point is kept,
                    // the others lose their flag, and both lists are trimmed to one entry so they
                    // stay aligned.
                    if (_geoAdjMode == 0 && this.selectedRectangles.Count > 1)
                    {
                        for (int i = 1; i < this.selectedRectangles.Count; i++)
                        {
                            this.selectedRectangles.ElementAt(i).Selected = false;
                        }

                        this.selectedRectangles.RemoveRange(1, this.selectedRectangles.Count - 1);
                        this.selectedPoints.RemoveRange(1, this.selectedPoints.Count - 1);
                    }
                    // Bezier handles are rebuilt for the new selection and are shown only when
                    // exactly one point is selected.
                    this.DeleteBezierOpePoint();
                    if (this.selectedRectangles.Count == 1)
                        this.ShowBezierOpePoint();
                    CalcCurSelectedRect();
                }
                else if (this.selectedRectangles.Count > 0)
                {
                    if (this.viewModel.GeoEnable)
                        this.viewModel.SendGeoWarpData(0, true);
                }
            }
            else if (mouseDown && this.selectedRectangles.Count > 0)
            {
                if (this.viewModel.GeoEnable)
                    this.viewModel.SendGeoWarpData(0, true);
            }
            // Coordinates are shown after a gesture unless it came from coordinate entry.
            if (mouseDown && !_isFromCoordinate)
                ShowCoordinate();
            // Resets the gesture: the band collapses and a cursor update is requested. The four
            // limits are set to the same large value.
            mouseDown = false;
            selectArea.Width = 0;
            selectArea.Height = 0;
            this._isUpdateCursor = true;
            this._limitXMin = 4294967295;
            this._limitXMax = 4294967295;
            this._limitYMin = 4294967295;
            this._limitYMax = 4294967295;

            // Giving the canvas selection and keyboard focus lets the following key events,
            // including the Ctrl checks above, reach it.
            Selector.SetIsSelected(gridCanvas, true);
            gridCanvas.Focus();
        }

        /// <summary>
        /// Ctrl+wheel zooms, and other wheel input is left to pass on. The step shrinks as the view
        /// zooms out, and the result is kept within [0.1, 10].
        /// </summary>
        private void gridCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if(_keyEvent != null)
            {
                if (_keyEvent.KeyboardDevice.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Control))
                {
                    // Zoom out uses <= and zoom in uses <, so a step always retraces the previous
                    // one. Example: from 0.5, zoom out uses 0.02 and gives 0.48. From 0.48, zoom
                    // in uses 0.02 and returns to 0.5. From 0.5, zoom in uses 0.05 and gives 0.55.
                    if (e.Delta < 0)
                    {
                        var factor = 0.1;
                        if (viewModel.Scale <= 0.3)
                        {
                            factor = 0.01;
                        }
                        else if (viewModel.Scale <= 0.5)
                        {
                            factor = 0.02;
                        }
                        else if (viewModel.Scale <= 1.0)
                        {
                            factor = 0.05;
                        }
                        else
                        {
                            factor = 0.1;
                        }
                        viewModel.Scale = Math.Max(0.1, Math.Min(10, viewModel.Scale - factor));
                    }
                    else
                    {
                        var factor = 0.1;
                        if (viewModel.Scale < 0.3)
                        {
                            factor = 0.01;
                        }
                        else if (viewModel.Scale < 0.5)
                        {
                            factor = 0.02;
                        }
                        else if (viewModel.Scale < 1.0)
                        {
                            factor = 0.05;
                        }
                        else
                        {
                            factor = 0.1;
                        }
                        viewModel.Scale = Math.Max(0.1, Math.Min(10, viewModel.Scale + factor));
                    }
                    // Marking the event handled stops it from also scrolling the surrounding view.
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region "Event"
        /// <summary>
        /// Prepares the page each time it is shown. It hooks the window's message loop for
        /// tilt-wheel input, subscribes to store-confirm messages and clears every selection. It
        /// reloads the Bezier state in mode 1, starts the cursor task, refreshes the undo and redo
        /// buttons and asks for the grid to be shown.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _isPageLoaded = true;
            // The hook needs the window's HwndSource. If the page has no window or source yet,
            // tilt-wheel scrolling is simply not hooked.
            var w = Window.GetWindow(this);
            if (w != null)
            {
                _hwndSource = PresentationSource.FromVisual(w) as HwndSource;
                if (_hwndSource != null)
                {
                    _hwndSource.AddHook(HwndHook);
                }
            }
            // The registration uses this page as the recipient and the same token that unload
            // unregisters, so repeated loads do not stack handlers.
            WeakReferenceMessenger.Default.Register<ProjectorGeoAdjustGridPanel, string, string>(this, MessageToken.ProjectorModuleStoreConfirm, (o, m) =>
            {
                this.storeConfirm(m);
            });
            RefreshImageDirection();
            // Flags and both lists are cleared together, so the Selected flags and the lists start
            // out consistent.
            foreach (var item in this.geoGridRectangles)
            {
                item.Selected = false;
                item.IsBezierOpePointSelected = false;
            }
            this.selectedRectangles.Clear();
            this.selectedPoints.Clear();
            DeleteBezierOpePoint();
            if (_geoAdjMode == 1)
            {
                ReLoadBezierPointInfo();
            }
            // ProcessShowCursor runs on a thread-pool thread. _isPageLoaded was set true first and
            // is cleared on unload.
            Task.Run(() =>
            {
                ProcessShowCursor();
            });
            this.refreshRedoUndoBtn();
            WeakReferenceMessenger.Default.Send("", MessageToken.ShowProjectorGeoOptGrid);
        }

        /// <summary>
        /// Undoes the load-time hook and subscription and saves the scroll position. It then stores
        /// the last warp data, and the Bezier point info in mode 1.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _isPageLoaded = false;
            if (_hwndSource != null)
            {
                _hwndSource.RemoveHook(HwndHook);
            }
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ProjectorModuleStoreConfirm);


            var output = IIAController.Controller.MasterDataManager.Default.GetObject(_projectId);



            if (output is FmpOutput)
            {
                var model = output as FmpOutput;
                if (model != null)
                {
                    if (mainsv.ScrollableWidth > 0)
                    {
                        // The scroll position is saved as a fraction of the scrollable range.
                        // Example: offset 300 of 1200 is saved as 0.25. When the content fits and
                        // there is no range, the centre value 0.5 is stored instead of dividing by
                        // zero.
                        model.FmpInfo.GeoHorizontalOffset = this.mainsv.HorizontalOffset / this.mainsv.ScrollableWidth;
                    }
                    else
                    {
                        model.FmpInfo.GeoHorizontalOffset = 0.5;
                    }
                    if (mainsv.ScrollableHeight > 0)
                    {
                        model.FmpInfo.GeoVerticalOffset = this.mainsv.VerticalOffset / this.mainsv.ScrollableHeight;
                    }
                    else
                    {
                        model.FmpInfo.GeoVerticalOffset = 0.5;
                    }

                }
            }
            else if (output is ProjectorObject)
            {
                // The other output type stores the same fractions on its own info object.
                var model = output as ProjectorObject;
                if (model != null)
                {
                    if (mainsv.ScrollableWidth > 0)
                    {
                        model.ProjectorInfo.GeoHorizontalOffset = this.mainsv.HorizontalOffset / this.mainsv.ScrollableWidth;
                    }
                    else
                    {
                        model.ProjectorInfo.GeoHorizontalOffset = 0.5;
                    }
                    if (mainsv.ScrollableHeight > 0)
                    {
                        model.ProjectorInfo.GeoVerticalOffset = this.mainsv.VerticalOffset / this.mainsv.ScrollableHeight;
                    }
                    else
                    {
                        model.ProjectorInfo.GeoVerticalOffset = 0.5;
                    }

                }
            }

            this.StoreLastWarpData();
            if (this._geoAdjMode == 1)
                this.StoreLastBezierPointInfo();
        }
        #endregion
        #region "Message"
        /// <summary>
        /// Window procedure hook. Only horizontal wheel messages are consumed; every other message
        /// passes through with IntPtr.Zero and handled left unchanged.
        /// </summary>
        private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEHWHEEL)
            {
                // The signed tilt delta sits in the high word of wParam. Casting it to short keeps
                // the sign, so a high word of 0xFF88 becomes -120 for a leftward tilt.
                int tilt = unchecked((short)(((long)wParam >> 16) & 0xffff));

                HandleHorizontalScroll(tilt);

                handled = true;
                return new IntPtr(1);
            }
            return IntPtr.Zero;

        }

        /// <summary>
        /// Posts the scroll to the UI dispatcher so it runs after the hook has returned. Any
        /// exception from the scroll is swallowed.
        /// </summary>
        void HandleHorizontalScroll(int delta)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The tilt delta is divided by 3 to slow the scroll. For example, a delta of
                    // 120 moves the view 40 units right. ScrollToHorizontalOffset clamps values
                    // past either end, so no range check is done here.
                    var tmp = mainsv.HorizontalOffset + (delta / 3d);
                    mainsv.ScrollToHorizontalOffset(tmp);
                }
                catch (Exception)
                {

                }
            }));
        }
        #endregion

        /// <summary>
        /// Centre of a rectangle from its Canvas.Left and Canvas.Top and its size. Example: Left
        /// 10, Top 20 and size 8x6 give (14,23). An unset Left or Top reads as NaN in WPF, which
        /// makes the centre NaN.
        /// </summary>
        private System.Windows.Point GetCenterPoint(Rectangle Rectangle)
        {
            System.Windows.Point location = new System.Windows.Point((double)Rectangle.GetValue(Canvas.LeftProperty), (double)Rectangle.GetValue(Canvas.TopProperty));
            System.Windows.Rect showBounds = new System.Windows.Rect(location, new System.Windows.Size(Rectangle.Width, Rectangle.Height));

            return new System.Windows.Point() { X = location.X + showBounds.Size.Width / 2, Y = location.Y + showBounds.Size.Height / 2 };
        }
        /// <summary>
        /// Canvas-space bounds used for the band hit test. They match the box that GetCenterPoint
        /// centres on.
        /// </summary>
        private System.Windows.Rect GetRect(Rectangle Rectangle)
        {
            System.Windows.Point location = new System.Windows.Point((double)Rectangle.GetValue(Canvas.LeftProperty), (double)Rectangle.GetValue(Canvas.TopProperty));
            return new System.Windows.Rect(location, new System.Windows.Size(Rectangle.Width, Rectangle.Height));
        }
        /// <summary>
        /// Inverse of GetCenterPoint: it places the rectangle so its middle lands on center.
        /// Example: centre (14,23) and size 8x6 set Left to 10 and Top to 20.
        /// </summary>
        private void SetCenterPoint(Rectangle Rectangle, Point center)
        {
            var centx = center.X - Rectangle.Width / 2;
            var centy = center.Y - Rectangle.Height / 2;
            Rectangle.SetValue(Canvas.LeftProperty, centx);
            Rectangle.SetValue(Canvas.TopProperty, centy);
        }
    }
}
