/*
 * Mirrors the geometric-warp adjustment horizontally or vertically and manages the grid-point
 * markers on gridCanvas. A horizontal-flip click first swaps the selection and Bezier state
 * between mirrored markers and rebuilds selectedRectangles/selectedPoints. It then calls FlipHor,
 * which writes mirrored corner values into the view model by name, or sends negated keystone
 * values through WeakReferenceMessenger, asks the native grid manager to flip, and triggers
 * SendGeoWarpData. The Bezier enable and disable handlers share the bezierPointsUndo field to
 * build one undo entry. Draw, hide, show and delete choose the Ellipse or the Rectangle by
 * IsBezierEnable, so that flag must always match the shape on the canvas.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
/// <summary>
    /// Fmp3DSimGeoAdjustGridPanel.xaml 的交互逻辑
    /// </summary>
    public partial class Fmp3DSimGeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// Mirrors the current adjustment values left to right and pushes them to the view model,
        /// the other panels and the native grid. It does not touch the canvas markers, so
        /// flipHorizontal_MouseDown has to swap their state before calling it.
        /// </summary>
        public void FlipHor()
        {
            double temp = 0;
            // All mirrored values come from this one snapshot, so the writes below read the values
            // as they were before the flip.
            var adjData = GetGeoWarpAdjData();
            if (!_isKeyStone) //Corner
            {
                // The upper-left and upper-right horizontal offsets swap and change sign. For
                // example, UL_H = 5 and UR_H = -3 give LTH = 3 and RTH = -5, each plus 1e-7.
                temp = adjData.FourCornerUL_H;
                // Each field is written twice, and the second write adds 1e-7, so the value left
                // stored is the mirrored value plus 1e-7.
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLTH", -adjData.FourCornerUR_H); ;
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLTH", -adjData.FourCornerUR_H + 0.0000001);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRTH", -temp);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRTH", -temp + 0.0000001);
                // Vertical offsets only swap sides and keep their sign, because a horizontal
                // mirror does not move points up or down.
                temp = adjData.FourCornerUL_V;
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLTV", adjData.FourCornerUR_V);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLTV", adjData.FourCornerUR_V + 0.0000001);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRTV", temp);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRTV", temp + 0.0000001);
                // The bottom corners follow the same rule as the top: H swaps with a sign change,
                // V swaps unchanged.
                temp = adjData.FourCornerBL_H;
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLBH", -adjData.FourCornerBR_H);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLBH", -adjData.FourCornerBR_H + 0.0000001);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRBH", -temp);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRBH", -temp + 0.0000001);                
                temp = adjData.FourCornerBL_V;
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLBV", adjData.FourCornerBR_V);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLBV", adjData.FourCornerBR_V + 0.0000001);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRBV", temp);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRBV", temp + 0.0000001);
                // Horizontal linearity is negated and then cast to int, so a fractional part is
                // truncated toward zero (2.7 is sent as -2).
                var message = new TransferValueMessage<int>(-(int)adjData.LinearityH);
                WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshFmpGeo4CornerLinearityH);
                // temp keeps PincushionL so the left and right pincushion values can be exchanged:
                // the L token receives PincushionR and the R token receives the old PincushionL.
                temp = adjData.PincushionL;
                var messageRight = new TransferValueMessage<int>((int)adjData.PincushionR);
                WeakReferenceMessenger.Default.Send(messageRight, MessageToken.RefreshFmpGeo4CornerPincushionL);
                var messageLeft = new TransferValueMessage<int>((int)temp);
                WeakReferenceMessenger.Default.Send(messageLeft, MessageToken.RefreshFmpGeo4CornerPincushionR);
                // Mirroring reverses the direction of rotation, so the four-corner rotation is
                // sent negated.
                var messageAngle = new TransferValueMessage<double>(-1 * adjData.FourCornerRotation);
                WeakReferenceMessenger.Default.Send(messageAngle, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
            }
            else //KeyStone
            {
                // In keystone mode only the horizontal keystone angle (RotationY), the horizontal
                // shift (ShiftX) and the rotation change, each by a sign flip. The vertical
                // keystone values are left unchanged.
                var messageAngleH = new TransferValueMessage<double>(-1 * adjData.KeyStoneRotationY);
                WeakReferenceMessenger.Default.Send(messageAngleH, MessageToken.RefreshFmpGeoKeyStoneHK);
                var messageBalanceH = new TransferValueMessage<double>(-1 * adjData.KeyStoneShiftX);
                WeakReferenceMessenger.Default.Send(messageBalanceH, MessageToken.RefreshFmpGeoKeyStoneHB);
                var messageAngleRotation = new TransferValueMessage<double>(-1 * adjData.KeyStoneRotation);
                WeakReferenceMessenger.Default.Send(messageAngleRotation, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel);
            }

            // Mode 0 is the four-corner layout. Any other mode makes the native flip run in its
            // free-grid form.
            var isFree = _geoAdjMode != 0;
            // When _gridCalcNative is null the native flip is skipped, but the view model is still
            // asked to send data.
            _gridCalcNative?.GridManager_FlipH(_gridCalcHandle, isFree);

            // SendGeoWarpData is invoked last so it sends the values written above.
            Utilities.Utilities.InvokeMethod(this.viewModel, "SendGeoWarpData", null);
        }
        /// <summary>
        /// Horizontal-flip button handler: mirrors the markers' selection and Bezier state, then
        /// the adjustment data, then records one UndoGeoGridFlipH entry.
        /// </summary>
        private void flipHorizontal_MouseDown(object sender, RoutedEventArgs e)
        {
            // Both selection lists are rebuilt from scratch below, so they are cleared first to
            // avoid stale or duplicate entries.
            selectedRectangles.Clear();
            selectedPoints.Clear();

            // In four-corner mode only the first four markers exist. Selection is exchanged
            // between markers 0 and 1 and between 2 and 3, and no Bezier state is involved.
            if (this._geoAdjMode == 0)
            {
                bool tempSelect = false;
                tempSelect = geoGridRectangles[0].Selected;
                this.geoGridRectangles[0].Selected = this.geoGridRectangles[1].Selected;
                this.geoGridRectangles[1].Selected = tempSelect;

                tempSelect = geoGridRectangles[2].Selected;
                this.geoGridRectangles[2].Selected = this.geoGridRectangles[3].Selected;
                this.geoGridRectangles[3].Selected = tempSelect;

                // selectedPoints is filled in step with selectedRectangles, so index k in each
                // list refers to the same marker.
                for (int i = 0; i < 4; i++)
                {
                    if (this.geoGridRectangles[i].Selected)
                    {
                        Point p = GetCenterPoint(this.geoGridRectangles[i].Rectangle);

                        this.selectedRectangles.Add(this.geoGridRectangles[i]);
                        this.selectedPoints.Add(p);
                    }
                }
            }
            else
            {
                // Walks the left half of each row plus the middle column. With dispOpeHorGridCount
                // = 4 (five points per row) the pairs are (0,4), (1,3) and (2,2). With 3 (four
                // points) they are (0,3) and (1,2), so every pair is swapped exactly once.
                for (int horIdx = 0; horIdx < (dispOpeHorGridCount + 2) / 2; horIdx++)
                {
                    for (int verIdx = 0; verIdx < dispOpeVerGridCount + 1; verIdx++)
                    {
                        // Markers are stored row by row with dispOpeHorGridCount + 1 per row.
                        // rightIdx is leftIdx's mirror in the same row. Example: row 1, horIdx 0,
                        // count 4 gives leftIdx 5 and rightIdx 9.
                        int leftIdx = verIdx * (dispOpeHorGridCount + 1) + horIdx;
                        int rightIdx = verIdx * (dispOpeHorGridCount + 1) + dispOpeHorGridCount - horIdx;

                        // When the two indices cross, the rest of this column's rows are skipped.
                        if(leftIdx > rightIdx)
                        {
                            break;
                        }
                        else if (leftIdx == rightIdx)
                        {
                            // The centre-column marker mirrors onto itself, so only its Bezier
                            // handles are reflected. Its selection and shape stay the same.
                            var rect = this.geoGridRectangles[leftIdx];

                            var tempRec = new RectIntersection();
                            tempRec.BezierOpePointBottom = rect.BezierOpePointBottom;
                            tempRec.BezierOpePointTop = rect.BezierOpePointTop;
                            tempRec.BezierOpePointRight = rect.BezierOpePointRight;
                            tempRec.BezierOpePointLeft = rect.BezierOpePointLeft;

                            // An x coordinate is reflected as (pjScreenWidth + 2 * overViewSize) -
                            // x, and y is kept. For example, with a width of 1920 and overViewSize
                            // 40, x = 100 becomes 1900.
                            rect.BezierOpePointBottom = new Point(pjScreenWidth + overViewSize * 2 - tempRec.BezierOpePointBottom.X, tempRec.BezierOpePointBottom.Y);
                            rect.BezierOpePointTop = new Point(pjScreenWidth + overViewSize * 2 - tempRec.BezierOpePointTop.X, tempRec.BezierOpePointTop.Y);
                            // Mirroring swaps sides, so the new right handle comes from the old
                            // left handle and the new left handle from the old right handle. The
                            // values are read from tempRec because rect's own handles are already
                            // being overwritten.
                            rect.BezierOpePointRight = new Point(pjScreenWidth + overViewSize * 2 - tempRec.BezierOpePointLeft.X, tempRec.BezierOpePointLeft.Y);
                            rect.BezierOpePointLeft = new Point(pjScreenWidth + overViewSize * 2 - tempRec.BezierOpePointRight.X, tempRec.BezierOpePointRight.Y);

                            if (rect.Selected)
                            {
                                Point p = GetCenterPoint(rect.Rectangle);

                                this.selectedRectangles.Add(rect);
                                this.selectedPoints.Add(p);
                            }
                        }
                        else
                        {
                             var leftRect = this.geoGridRectangles[leftIdx];
                             var rightRect = this.geoGridRectangles[rightIdx];

                            // tempRec keeps the left marker's original state, because leftRect is
                            // overwritten from rightRect before rightRect takes the left values.
                            var tempRec = new RectIntersection();
                            tempRec.Selected = leftRect.Selected;
                            tempRec.IsBezierEnable = leftRect.IsBezierEnable;
                            tempRec.BezierOpePointBottom = leftRect.BezierOpePointBottom;
                            tempRec.BezierOpePointTop = leftRect.BezierOpePointTop;
                            tempRec.BezierOpePointRight = leftRect.BezierOpePointRight;
                            tempRec.BezierOpePointLeft = leftRect.BezierOpePointLeft;

                            // Selection moves with the mirror, but the centre point added is taken
                            // from leftRect's own Rectangle, which stays at the left position.
                            leftRect.Selected = rightRect.Selected;
                            if(leftRect.Selected)
                            {
                                Point p = GetCenterPoint(leftRect.Rectangle);

                                this.selectedRectangles.Add(leftRect);
                                this.selectedPoints.Add(p);
                            }

                            // The canvas shows an Ellipse for Bezier markers and a Rectangle
                            // otherwise. When the flag changes, the shapes are swapped before the
                            // flag is updated, so that Hide, Show and Delete later remove the
                            // shape that is actually present.
                            if(leftRect.IsBezierEnable != rightRect.IsBezierEnable)
                            {
                                if(rightRect.IsBezierEnable)
                                {
                                    this.gridCanvas.RemoveChild(leftRect.Rectangle);
                                    this.gridCanvas.AddChild(leftRect.Ellipse);
                                }
                                else
                                {
                                    this.gridCanvas.RemoveChild(leftRect.Ellipse);
                                    this.gridCanvas.AddChild(leftRect.Rectangle);
                                }
                            }
                            leftRect.IsBezierEnable = rightRect.IsBezierEnable;

                            // leftRect takes rightRect's handles reflected across the canvas, with
                            // the left and right handles exchanged as in the centre-column case.
                            leftRect.BezierOpePointBottom = new Point(pjScreenWidth + overViewSize * 2 - rightRect.BezierOpePointBottom.X, rightRect.BezierOpePointBottom.Y);
                            leftRect.BezierOpePointTop = new Point(pjScreenWidth + overViewSize * 2 - rightRect.BezierOpePointTop.X, rightRect.BezierOpePointTop.Y);
                            leftRect.BezierOpePointRight = new Point(pjScreenWidth + overViewSize * 2 - rightRect.BezierOpePointLeft.X, rightRect.BezierOpePointLeft.Y);
                            leftRect.BezierOpePointLeft = new Point(pjScreenWidth + overViewSize * 2 - rightRect.BezierOpePointRight.X, rightRect.BezierOpePointRight.Y);

                            // rightRect receives the left marker's original selection from
                            // tempRec.
                            rightRect.Selected = tempRec.Selected;
                            if (rightRect.Selected)
                            {
                                Point p = GetCenterPoint(rightRect.Rectangle);

                                this.selectedRectangles.Add(rightRect);
                                this.selectedPoints.Add(p);
                            }

                            // rightRect.IsBezierEnable has not been updated yet here, so this
                            // compares the old left flag with the old right flag.
                            if (tempRec.IsBezierEnable != rightRect.IsBezierEnable)
                            {
                                if (tempRec.IsBezierEnable)
                                {
                                    this.gridCanvas.RemoveChild(rightRect.Rectangle);
                                    this.gridCanvas.AddChild(rightRect.Ellipse);
                                }
                                else
                                {
                                    this.gridCanvas.RemoveChild(rightRect.Ellipse);
                                    this.gridCanvas.AddChild(rightRect.Rectangle);
                                }
                            }
                            rightRect.IsBezierEnable = tempRec.IsBezierEnable;

                            rightRect.BezierOpePointBottom = new Point(pjScreenWidth + overViewSize * 2 - tempRec.BezierOpePointBottom.X, tempRec.BezierOpePointBottom.Y);
                            rightRect.BezierOpePointTop = new Point(pjScreenWidth + overViewSize * 2 - tempRec.BezierOpePointTop.X, tempRec.BezierOpePointTop.Y);
                            rightRect.BezierOpePointRight = new Point(pjScreenWidth + overViewSize * 2 - tempRec.BezierOpePointLeft.X, tempRec.BezierOpePointLeft.Y);
                            rightRect.BezierOpePointLeft = new Point(pjScreenWidth + overViewSize * 2 - tempRec.BezierOpePointRight.X, tempRec.BezierOpePointRight.Y);
                        }
                    }
                }

                // Any visible Bezier handles are removed. They are shown again only when exactly
                // one marker is selected, because the handles belong to a single marker.
                DeleteBezierOpePoint();

                if (selectedRectangles.Count == 1)
                {
                    ShowBezierOpePoint();
                }
            }

            // The numeric and native flip runs after the marker state has been mirrored.
            FlipHor();

            ShowCoordinate();
            // One UndoGeoGridFlipH entry represents the whole flip. Undoing it depends on
            // OwnerUIParts pointing back to this panel.
            Utilities.UndoUtils.Add(new UndoGeoGridFlipH() { OwnerUIParts = this});
        }

        /// <summary>
        /// Vertical counterpart of FlipHor: it swaps top with bottom, negates vertical offsets,
        /// linearity V and rotation, and swaps the up and down pincushion values.
        /// </summary>
        public void FlipVer()
        {
            double temp = 0;
            var adjData = GetGeoWarpAdjData();
            if (!_isKeyStone) //Corner
            {
                // Horizontal offsets move between top and bottom without a sign change. For
                // example, UL_H = 4 and BL_H = 1 give LTH = 1 and LBH = 4, each plus 1e-7.
                temp = adjData.FourCornerUL_H;
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLTH", adjData.FourCornerBL_H);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLTH", adjData.FourCornerBL_H + 0.0000001);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLBH", temp);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLBH", temp + 0.0000001);
                temp = adjData.FourCornerUL_V;
                // Vertical offsets swap top with bottom and change sign. For example, UL_V = 2 and
                // BL_V = -6 give LTV = 6 and LBV = -2.
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLTV", -adjData.FourCornerBL_V);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLTV", -adjData.FourCornerBL_V + 0.0000001);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLBV", -temp);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerLBV", -temp + 0.0000001);
                temp = adjData.FourCornerUR_H;
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRTH", adjData.FourCornerBR_H);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRTH", adjData.FourCornerBR_H + 0.0000001);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRBH", temp);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRBH", temp + 0.0000001);
                temp = adjData.FourCornerUR_V;
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRTV", -adjData.FourCornerBR_V);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRTV", -adjData.FourCornerBR_V + 0.0000001);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRBV", -temp);
                Utilities.Utilities.SetFieldValueByName(this.viewModel, "FourCornerRBV", -temp + 0.0000001);
                // Vertical linearity is negated after truncation to int, in the same way as the
                // horizontal linearity in FlipHor.
                var message = new TransferValueMessage<int>(-(int)adjData.LinearityV);
                WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshFmpGeo4CornerLinearityV);
                // temp keeps PincushionU so that U receives PincushionD and D receives the old
                // PincushionU.
                temp = adjData.PincushionU;
                var messageUp = new TransferValueMessage<int>((int)adjData.PincushionD);
                WeakReferenceMessenger.Default.Send(messageUp, MessageToken.RefreshFmpGeo4CornerPincushionU);
                var messageDown = new TransferValueMessage<int>((int)temp);
                WeakReferenceMessenger.Default.Send(messageDown, MessageToken.RefreshFmpGeo4CornerPincushionD);
                var messageAngle = new TransferValueMessage<double>(-1 * adjData.FourCornerRotation);
                WeakReferenceMessenger.Default.Send(messageAngle, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
            }
            else //KeyStone
            {
                // Keystone mode negates the vertical angle (RotationX), the vertical shift
                // (ShiftY) and the rotation. The horizontal keystone values are left unchanged.
                var messageAngleV = new TransferValueMessage<double>(-1 * adjData.KeyStoneRotationX);
                WeakReferenceMessenger.Default.Send(messageAngleV, MessageToken.RefreshFmpGeoKeyStoneVK);
                var messageBalanceV = new TransferValueMessage<double>(-1 * adjData.KeyStoneShiftY);
                WeakReferenceMessenger.Default.Send(messageBalanceV, MessageToken.RefreshFmpGeoKeyStoneVB);
                var messageAngleRotation = new TransferValueMessage<double>(-1 * adjData.KeyStoneRotation);
                WeakReferenceMessenger.Default.Send(messageAngleRotation, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel);
            }

            // As in FlipHor, any mode other than 0 asks the native grid to flip in its free-grid
            // form.
            var isFree = _geoAdjMode != 0;
            _gridCalcNative?.GridManager_FlipV(_gridCalcHandle, isFree);

            Utilities.Utilities.InvokeMethod(this.viewModel, "SendGeoWarpData", null);
        }

        /// <summary>
        /// Turns the selected markers into Bezier points. An undo entry is recorded only if
        /// bezierPointsUndo is set once SelectedRect2Bezier returns.
        /// </summary>
        private void enableBezier_MouseDown(object sender, RoutedEventArgs e)
        {
            SelectedRect2Bezier();

            // The field is reset to null after it is pushed, so the next Bezier action starts a
            // new undo entry instead of extending this one.
            if(bezierPointsUndo != null)
            {
                Utilities.UndoUtils.Add(bezierPointsUndo);
                bezierPointsUndo = null;
            }
        }

        /// <summary>
        /// Turns Bezier smoothing off for every selected marker and records the change as one undo
        /// entry.
        /// </summary>
        private void disableBezier_MouseDown(object sender, RoutedEventArgs e)
        {
            // An existing pending entry is reused. Otherwise a new one is created and bound to
            // this panel.
            if(bezierPointsUndo == null)
            {
                bezierPointsUndo = new UndoGeoPointBezier();
                bezierPointsUndo.OwnerUIParts = this;
            }
            bezierPointsUndo.EnableBezierAction = false;

            // The selection is cloned before any change, so the undo entry keeps the old state
            // rather than references to objects that are modified below.
            bezierPointsUndo.OldSelectedRectangles = CloneRectList(this.selectedRectangles);

            // Bezier markers go back from Ellipse to Rectangle and lose their handle selection.
            // CalcBezierOpePoint then runs on every selected marker, including ones that were
            // already non-Bezier.
            foreach (RectIntersection rectIntersection in this.selectedRectangles)
            {
                if(rectIntersection.IsBezierEnable)
                {
                    this.gridCanvas.RemoveChild(rectIntersection.Ellipse);
                    this.gridCanvas.AddChild(rectIntersection.Rectangle);
                    rectIntersection.IsBezierEnable = false;
                    rectIntersection.IsBezierOpePointSelected = false;
                }

                CalcBezierOpePoint(rectIntersection);
            }

            double realGridWidth = (this.gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
            double realGridHeight = (this.gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;
            // This second pass runs after all selected flags are cleared, so when two neighbouring
            // markers are both selected, the segment between them is treated as no longer smooth.
            foreach (RectIntersection rectIntersection in this.selectedRectangles)
            {
                var center = GetCenterPoint(rectIntersection.Rectangle);

                // Neighbours are found by row-major index VerIdx * (dispGridHorCount + 1) +
                // HorIdx. For HorIdx 2, VerIdx 1 and dispGridHorCount 4, the left, top, right and
                // bottom neighbours are 6, 2, 8 and 12.
                if (rectIntersection.HorIdx > 0 )
                {
                    if(geoGridRectangles.ElementAt((int)rectIntersection.VerIdx * (dispGridHorCount + 1) + (int)rectIntersection.HorIdx - 1).IsBezierEnable == false)
                    {
                        // A segment is addressed by its left or upper endpoint plus a direction, 0
                        // for horizontal and 1 for vertical. Smoothing is switched off only when
                        // the neighbour is not Bezier either, so a segment stays smooth while one
                        // end still uses Bezier.
                        _gridCalcNative?.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rectIntersection.HorIdx - 1, rectIntersection.VerIdx, 0, false);
                    }
                }

                // The segment above the marker belongs to the neighbour in row VerIdx - 1, with
                // direction 1.
                if (rectIntersection.VerIdx > 0 )
                {
                    if (geoGridRectangles.ElementAt(((int)rectIntersection.VerIdx - 1) * (dispGridHorCount + 1) + (int)rectIntersection.HorIdx).IsBezierEnable == false)
                    {
                        _gridCalcNative?.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rectIntersection.HorIdx, rectIntersection.VerIdx - 1, 1, false);
                    }
                }

                // The segment to the right starts at this marker, so its own indices are passed
                // with direction 0. The last column has no right neighbour.
                if (rectIntersection.HorIdx < dispGridHorCount )
                {
                    if (geoGridRectangles.ElementAt((int)rectIntersection.VerIdx * (dispGridHorCount + 1) + (int)rectIntersection.HorIdx + 1).IsBezierEnable == false)
                    {
                        _gridCalcNative?.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rectIntersection.HorIdx, rectIntersection.VerIdx, 0, false);
                    }
                }

                // The segment below starts at this marker with direction 1. The bottom row is
                // excluded by the VerIdx < dispGridVerCount check.
                if (rectIntersection.VerIdx < dispGridVerCount )
                {
                    if (geoGridRectangles.ElementAt(((int)rectIntersection.VerIdx + 1) * (dispGridHorCount + 1) + (int)rectIntersection.HorIdx).IsBezierEnable == false)
                    {
                        _gridCalcNative?.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rectIntersection.HorIdx, rectIntersection.VerIdx, 1, false);
                    }
                }

                // The lines around the marker are redrawn with a zero drag offset so that the
                // canvas matches the new state.
                DrawMovingGridsBezierByOpePoint(rectIntersection, 0, 0);
            }

            // All native points are recalculated once, after every segment change has been made.
            _gridCalcNative?.GridManager_RefreshAllPoint(_gridCalcHandle);

            DeleteBezierOpePoint();

            // The after-state snapshot completes the undo entry, which is then pushed and
            // released.
            bezierPointsUndo.NewSelectedRectangles = CloneRectList(this.selectedRectangles);
            Utilities.UndoUtils.Add(bezierPointsUndo);
            bezierPointsUndo = null;

            // The updated warp is sent through the view model after the canvas and the native grid
            // have been updated.
            Utilities.Utilities.InvokeMethod(this.viewModel, "SendGeoWarpData", null);
        }

        /// <summary>
        /// 绘制4角始终格子
        /// </summary>
        private void DrawOpeGridLine()
        {
            var brush = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            // Cell size is the padded canvas area divided by the cell count. For example, width
            // 1000 with 50 padding on each side and 9 cells gives 100, so the point in column 3
            // sits at x = 350.
            double realGridWidth = (this.gridCanvas.Width - paddingLeft - paddingRight) / dispGridHorCount;
            double realGridHeight = (this.gridCanvas.Height - paddingTop - paddingBottom) / dispGridVerCount;

            // Markers are appended row by row, so a marker's list index is i * dispPointHorCount +
            // j. The flip and neighbour lookups rely on this order.
            for (int i = 0; i < dispPointVerCount; i++)
            {
                for (int j = 0; j < dispPointHorCount; j++)
                {
                    double x = paddingLeft + (j * realGridWidth);
                    double y = paddingTop + (i * realGridHeight);

                    // FlipAngle is read from the view model by name for each marker and passed to
                    // the RectIntersection constructor as an int.
                    var flipAngle = Utilities.Utilities.GetFieldValueByName(this.viewModel, "FlipAngle");

                    var rectIntersectionCreate = new RectIntersection(x, y, overViewSize,
                         overViewSize, realScaleX, realScaleY, (int)flipAngle);
                    rectIntersectionCreate.SetName($"{prefixRectangle}_{i}_{j}");
                    rectIntersectionCreate.CoordinateDispMode = _coordinateMode;
                    rectIntersectionCreate.OpePointShowAllways = _isOpePointShowAllways;
                    rectIntersectionCreate.HorIdx = (uint)j;
                    rectIntersectionCreate.VerIdx = (uint)i;

                    // Handles are placed a quarter cell from the point and only toward an existing
                    // neighbour. A point in column 0 gets no left handle, and a point whose HorIdx
                    // equals dispGridHorCount gets no right handle.
                    if(rectIntersectionCreate.HorIdx > 0)
                    {
                        rectIntersectionCreate.BezierOpePointLeft = new Point(x - realGridWidth/4, y);
                    }
                    if (rectIntersectionCreate.HorIdx < dispGridHorCount)
                    {
                        rectIntersectionCreate.BezierOpePointRight = new Point(x + realGridWidth / 4, y);
                    }
                    if (rectIntersectionCreate.VerIdx > 0)
                    {
                        rectIntersectionCreate.BezierOpePointTop = new Point(x, y - realGridHeight / 4);
                    }
                    if (rectIntersectionCreate.VerIdx < dispGridVerCount)
                    {
                        rectIntersectionCreate.BezierOpePointBottom = new Point(x, y + realGridHeight / 4);
                    }

                    // Only one of the two shapes is put on the canvas, chosen by IsBezierEnable.
                    // The Text label is always added.
                    if (rectIntersectionCreate.IsBezierEnable)
                    {
                        this.gridCanvas.AddChild(rectIntersectionCreate.Ellipse);
                    }
                    else
                    {
                        this.gridCanvas.AddChild(rectIntersectionCreate.Rectangle);
                    }
                    this.gridCanvas.AddChild(rectIntersectionCreate.Text);
                    // The list is appended to and not cleared here, so DeleteOpeGridLine must run
                    // before the grid is drawn again.
                    geoGridRectangles.Add(rectIntersectionCreate);
                }
            }

            // The new markers are refreshed once, after all of them exist.
            this.RefreshOpeRects();
        }

        /// <summary>
        /// 隐藏4角始终格子
        /// </summary>
        private void HideOpeGridLine()
        {
            // Removes the markers' shapes and labels from the canvas but keeps geoGridRectangles,
            // so ShowOpeGridLine can put them back later.
            for (int i = 0; i < geoGridRectangles.Count; i++)
            {
                if (geoGridRectangles[i].IsBezierEnable)
                {
                    this.gridCanvas.RemoveChild(geoGridRectangles[i].Ellipse);
                }
                else
                {
                    this.gridCanvas.RemoveChild(geoGridRectangles[i].Rectangle);
                }
                this.gridCanvas.RemoveChild(geoGridRectangles[i].Text);
            }
        }

        private void ShowOpeGridLine()
        {
            // Re-adds the same shapes that HideOpeGridLine removed, again choosing Ellipse or
            // Rectangle by IsBezierEnable.
            for (int i = 0; i < geoGridRectangles.Count; i++)
            {
                if (geoGridRectangles[i].IsBezierEnable)
                {
                    this.gridCanvas.AddChild(geoGridRectangles[i].Ellipse);
                }
                else
                {
                    this.gridCanvas.AddChild(geoGridRectangles[i].Rectangle);
                }
                
                this.gridCanvas.AddChild(geoGridRectangles[i].Text);
            }
        }

        /// <summary>
        /// 删除免费格子
        /// </summary>
        private void DeleteOpeGridLine()
        {
            // Each marker's visible shape is removed before the list is emptied, so no shape is
            // left on the canvas without its object in the list.
            foreach (var rect in geoGridRectangles)
            {
                if (rect.IsBezierEnable)
                {
                    this.gridCanvas.RemoveChild(rect.Ellipse);
                }
                else
                {
                    this.gridCanvas.RemoveChild(rect.Rectangle);
                }
                this.gridCanvas.RemoveChild(rect.Text);
            }

            geoGridRectangles.Clear();
        }

        private void ShowRealGridLine()
        {
            bool isShowGuidLine = true;
            // Guide lines are drawn only when _geoAdjMode is 1 and _isShowGuideLine is set. Every
            // other combination passes false.
            if (this._geoAdjMode != 1 || !_isShowGuideLine)
            {
                isShowGuidLine = false;
            }
            // Point counts are the guide-line cell counts plus one. The drawing area is the canvas
            // size minus overViewSize on each side.
            this.gridCanvas.SetRealWarpData(this.warpDataReal, guideLineGridHorCount + 1, guideLineGridVerCount + 1, realScaleX, realScaleY, paddingLeft, paddingTop,
                gridCanvas.Width - 2 * overViewSize, gridCanvas.Height - 2 * overViewSize, isShowGuidLine, this._zoom);
        }

        private void HideRealGridLine()
        {
            // Hides the real grid by passing zero point counts and no guide line, while keeping
            // the same warp data, scale, padding and zoom.
            this.gridCanvas.SetRealWarpData(this.warpDataReal, 0, 0, realScaleX, realScaleY, paddingLeft, paddingTop,
                gridCanvas.Width - 2 * overViewSize, gridCanvas.Height - 2 * overViewSize, false, this._zoom);
        }

        private void DeleteDispGridLine()
        {
            // Clears both display grids by passing zero horizontal and vertical counts, while the
            // existing warp arrays, scale, padding and zoom are passed through unchanged.
            this.gridCanvas.SetDispWarpData(this.warpDataDispH, 0, 0, this.warpDataDispV, 0, 0, realScaleX, realScaleY, this.paddingLeft, this.paddingTop, this._zoom);
        }
    }
}
