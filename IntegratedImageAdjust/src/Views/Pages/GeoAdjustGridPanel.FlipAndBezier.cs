/*
 * Mirrors the geometry-adjustment grid vertically or horizontally and switches selected grid
 * points between plain and Bezier form. A flip handler first mirrors the per-point state in
 * geoGridRectangles: selection, Bezier flag, the shape shown on gridCanvas and the four control
 * points. It rebuilds selectedRectangles and selectedPoints along the way. It then calls FlipVer
 * or FlipHor, which mirror the four-corner or keystone values, flip the native grid, write
 * manual_Geo.obj and send it to the current output. Last, the handler pushes an undo record. The
 * Bezier handlers fill the shared bezierPointsUndo field with before and after selection snapshots
 * and push it to UndoUtils.
 */
using System.Windows;
using System.Windows.Controls;
using LorviZa.Controls;
using LorviZa.ViewModels.FMP;
using LorviZa.Utilities;
using LorviZa.Models;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using System.Linq;
using Point = System.Windows.Point;
using LorviZa.Service;
using LorviZa.Controller;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// GeoAdjustGrid.xaml の相互作用ロジック
    /// </summary>
    public partial class GeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// Handles a vertical flip. The selection is rebuilt from the Selected flags after they
        /// have been mirrored, so the highlighted points follow their mirrored positions. In both
        /// modes the UI-side mirroring runs first, then FlipVer, then ShowCoordinate and the undo
        /// record.
        /// </summary>
        private void flipVertical_MouseDown(object sender, RoutedEventArgs e)
        {
            // Both lists are refilled from scratch below; without clearing them here, points that
            // stay selected would be listed twice.
            selectedRectangles.Clear();
            selectedPoints.Clear();

            // In brick mode there are only four points, and only their Selected flags are swapped:
            // 0 with 2 and 1 with 3. The horizontal handler instead pairs 0 with 1 and 2 with 3.
            // Control points and canvas shapes are not touched in this branch, and
            // DeleteBezierOpePoint is not called.
            if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE)
            {
                bool selected = false;
                selected = geoGridRectangles[0].Selected;
                geoGridRectangles[0].Selected = geoGridRectangles[2].Selected;
                geoGridRectangles[2].Selected = selected;
                selected = geoGridRectangles[1].Selected;
                geoGridRectangles[1].Selected = geoGridRectangles[3].Selected;
                geoGridRectangles[3].Selected = selected;

                //copy the selected rect's new state to selectedRectangles and selectedPoints
                for (int idx = 0; idx < 4; ++idx)
                {
                    // selectedPoints gets the center of each point's Rectangle, so the two lists
                    // stay index-aligned with one entry per selected point.
                    if (geoGridRectangles[idx].Selected)
                    {
                        Point center = GetCenterPoint(geoGridRectangles[idx].Rectangle);
                        selectedRectangles.Add(geoGridRectangles[idx]);
                        selectedPoints.Add(center);
                    }
                }
            }
            else
            {
                int v;

                // Walks the upper half of the rows and pairs row v with row dispOpeVerGridCount -
                // v; points are stored row by row, with dispOpeHorGridCount + 1 per row. Example
                // with dispOpeVerGridCount 3 and dispOpeHorGridCount 2: the bound is 2. v = 0
                // swaps indices 0..2 with 9..11, v = 1 swaps 3..5 with 6..8, and v = 2 gives idx0
                // 6 and idx1 3, so it breaks. With an even count such as 2, v = 1 meets itself and
                // only its control points are mirrored.
                for (v = 0; v <= (dispOpeVerGridCount + 1) / 2; ++v)
                {
                    for (int h = 0; h <= dispOpeHorGridCount; ++h)
                    {
                        int idx0 = v * (dispOpeHorGridCount + 1) + h;
                        int idx1 = (dispOpeVerGridCount - v) * (dispOpeHorGridCount + 1) + h;
                        // Once v passes the middle, idx0 - idx1 equals (2v - dispOpeVerGridCount)
                        // * (dispOpeHorGridCount + 1), which is positive for every h, so the break
                        // fires at h = 0. It leaves only the inner loop, and every later v breaks
                        // the same way, so no pair is swapped back.
                        if (idx0 > idx1)
                        {
                            //stop, entire grid has beeen exchanged
                            break;
                        }

                        // Equal indices occur only on the middle row of a grid with an even
                        // vertical count. That point stays in place and keeps its Selected and
                        // Bezier flags; only its control points are mirrored.
                        if (idx0 == idx1)
                        {
                            //do not need exchange, only flip bezier op points
                            RectIntersection rect = geoGridRectangles[idx0];
                            // The four control points are copied first because Top and Bottom are
                            // written from each other; assigning in place would make the second
                            // assignment read an already-mirrored value.
                            RectIntersection orgRect = new RectIntersection();
                            orgRect.BezierOpePointBottom = rect.BezierOpePointBottom;
                            orgRect.BezierOpePointTop = rect.BezierOpePointTop;
                            orgRect.BezierOpePointRight = rect.BezierOpePointRight;
                            orgRect.BezierOpePointLeft = rect.BezierOpePointLeft;

                            // calc flipped bezier op points, Y axis was flipped
                            rect.BezierOpePointBottom = new Point(orgRect.BezierOpePointTop.X, pjScreenHeight + 2.0f * overViewSize - orgRect.BezierOpePointTop.Y);
                            // A y value is reflected as pjScreenHeight + 2 * overViewSize - y;
                            // with 1080 and 100, a handle at y 300 lands at 980. Top and Bottom
                            // trade places because the upper handle ends up below. Left and Right
                            // keep their roles, and X is unchanged.
                            rect.BezierOpePointTop = new Point(orgRect.BezierOpePointBottom.X, pjScreenHeight + 2.0f * overViewSize - orgRect.BezierOpePointBottom.Y);
                            rect.BezierOpePointRight = new Point(orgRect.BezierOpePointRight.X, pjScreenHeight + 2.0f * overViewSize - orgRect.BezierOpePointRight.Y);
                            rect.BezierOpePointLeft = new Point(orgRect.BezierOpePointLeft.X, pjScreenHeight + 2.0f * overViewSize - orgRect.BezierOpePointLeft.Y);

                            // Middle-row points keep their selection, so they are re-added to the
                            // lists that were cleared at the start.
                            if (rect.Selected)
                            {
                                //this point should be kept
                                Point center = GetCenterPoint(rect.Rectangle);
                                selectedRectangles.Add(rect);
                                selectedPoints.Add(center);
                            }
                        }
                        else
                        {
                            //need exchange and flip
                            RectIntersection point0 = geoGridRectangles[idx0];
                            RectIntersection point1 = geoGridRectangles[idx1];

                            // Snapshot of point0. It is needed because point0 is overwritten
                            // first, and point1 must then receive point0's old selection, Bezier
                            // flag and control points.
                            RectIntersection point0_Org = new RectIntersection();
                            point0_Org.Selected = point0.Selected;
                            point0_Org.IsBezierEnable = point0.IsBezierEnable;
                            point0_Org.BezierOpePointBottom = point0.BezierOpePointBottom;
                            point0_Org.BezierOpePointTop = point0.BezierOpePointTop;
                            point0_Org.BezierOpePointRight = point0.BezierOpePointRight;
                            point0_Org.BezierOpePointLeft = point0.BezierOpePointLeft;

                            // Points are added to the selection lists in traversal order, not in
                            // the order they had before the flip.
                            point0.Selected = point1.Selected;
                            if (point0.Selected)
                            {
                                //this point should be kept
                                Point center = GetCenterPoint(point0.Rectangle);
                                selectedRectangles.Add(point0);
                                selectedPoints.Add(center);
                            }

                            // A point is drawn on gridCanvas as its Rectangle when plain and as
                            // its Ellipse when Bezier. The flags are compared before
                            // IsBezierEnable is copied below; after the copy they would match, and
                            // the canvas child would no longer agree with the flag.
                            if (point0.IsBezierEnable != point1.IsBezierEnable)
                            {
                                if (point1.IsBezierEnable)
                                {
                                    //0 is on rectangle, 1 is on ellipse
                                    gridCanvas.RemoveChild(point0.Rectangle);
                                    gridCanvas.AddChild(point0.Ellipse);
                                }
                                else
                                {
                                    //0 is on ellipse, 1 is on rectangle
                                    gridCanvas.RemoveChild(point0.Ellipse);
                                    gridCanvas.AddChild(point0.Rectangle);
                                }
                            }
                            // copy the 1st to the 0th
                            point0.IsBezierEnable = point1.IsBezierEnable;
                            // point0 takes point1's control points, mirrored by the same formula
                            // as the middle row, with Top and Bottom exchanged.
                            point0.BezierOpePointBottom = new Point(point1.BezierOpePointTop.X, pjScreenHeight + 2.0f * overViewSize - point1.BezierOpePointTop.Y);
                            point0.BezierOpePointTop = new Point(point1.BezierOpePointBottom.X, pjScreenHeight + 2.0f * overViewSize - point1.BezierOpePointBottom.Y);
                            point0.BezierOpePointRight = new Point(point1.BezierOpePointRight.X, pjScreenHeight + 2.0f * overViewSize - point1.BezierOpePointRight.Y);
                            point0.BezierOpePointLeft = new Point(point1.BezierOpePointLeft.X, pjScreenHeight + 2.0f * overViewSize - point1.BezierOpePointLeft.Y);

                            // save the old 0th to the 1st
                            point1.Selected = point0_Org.Selected;
                            if (point1.Selected)
                            {
                                //this point should be kept
                                Point center = GetCenterPoint(point1.Rectangle);
                                selectedRectangles.Add(point1);
                                selectedPoints.Add(center);
                            }

                            // point1 still holds its own IsBezierEnable here, because it is
                            // reassigned only after this check. The test therefore asks whether
                            // point1's shape must change to match point0's old flag.
                            if (point0_Org.IsBezierEnable != point1.IsBezierEnable)
                            {
                                if (point0_Org.IsBezierEnable)
                                {
                                    //0 is on rectangle, 1 is on ellipse
                                    gridCanvas.RemoveChild(point1.Rectangle);
                                    gridCanvas.AddChild(point1.Ellipse);
                                }
                                else
                                {
                                    //0 is on ellipse, 1 is on rectangle
                                    gridCanvas.RemoveChild(point1.Ellipse);
                                    gridCanvas.AddChild(point1.Rectangle);
                                }
                            }
                            // copy the 0th to the 1st
                            point1.IsBezierEnable = point0_Org.IsBezierEnable;
                            // point1 is built only from the snapshot, since point0 already holds
                            // point1's mirrored values.
                            point1.BezierOpePointBottom = new Point(point0_Org.BezierOpePointTop.X, pjScreenHeight + 2.0f * overViewSize - point0_Org.BezierOpePointTop.Y);
                            point1.BezierOpePointTop = new Point(point0_Org.BezierOpePointBottom.X, pjScreenHeight + 2.0f * overViewSize - point0_Org.BezierOpePointBottom.Y);
                            point1.BezierOpePointRight = new Point(point0_Org.BezierOpePointRight.X, pjScreenHeight + 2.0f * overViewSize - point0_Org.BezierOpePointRight.Y);
                            point1.BezierOpePointLeft = new Point(point0_Org.BezierOpePointLeft.X, pjScreenHeight + 2.0f * overViewSize - point0_Org.BezierOpePointLeft.Y);
                        }
                    }
                }

                // Handle display is removed and shown again only when exactly one point is
                // selected after the flip; with zero or several selected, no handles are shown.
                DeleteBezierOpePoint();

                if (selectedRectangles.Count == 1)
                {
                    ShowBezierOpePoint();
                }
            }

            // FlipVer mirrors the warp values and the native grid and sends the result;
            // ShowCoordinate then displays the updated positions.
            FlipVer();

            // display new updated positions
            ShowCoordinate();

            // The undo record is pushed only after the flip has been applied, and it carries just
            // this panel as its owner.
            UndoGeoGridFlipV action = new UndoGeoGridFlipV();
            action.OwnerUIParts = this;
            UndoUtils.Add(action);
        }
        /// <summary>
        /// Handles a horizontal flip the same way as the vertical one, working on columns instead
        /// of rows and calling FlipHor instead of FlipVer.
        /// </summary>
        private void flipHorizontal_MouseDown(object sender, RoutedEventArgs e)
        {
            selectedRectangles.Clear();
            selectedPoints.Clear();

            // Brick-mode pairs here are 0 with 1 and 2 with 3; only the Selected flags move.
            if (_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE)
            {
                bool selected = false;
                selected = geoGridRectangles[0].Selected;
                geoGridRectangles[0].Selected = geoGridRectangles[1].Selected;
                geoGridRectangles[1].Selected = selected;
                selected = geoGridRectangles[2].Selected;
                geoGridRectangles[2].Selected = geoGridRectangles[3].Selected;
                geoGridRectangles[3].Selected = selected;

                //copy the selected rect's new state to selectedRectangles and selectedPoints
                for (int idx = 0; idx < 4; ++idx)
                {
                    if (geoGridRectangles[idx].Selected)
                    {
                        Point center = GetCenterPoint(geoGridRectangles[idx].Rectangle);
                        selectedRectangles.Add(geoGridRectangles[idx]);
                        selectedPoints.Add(center);
                    }
                }
            }
            else
            {
                int h;

                // Walks the left half of the columns and pairs column h with column
                // dispOpeHorGridCount - h in the same row. Example with dispOpeHorGridCount 4
                // (five points per row): the bound is 2. h = 0 pairs columns 0 and 4, h = 1 pairs
                // 1 and 3, and h = 2 is the middle column, with equal indices. With a count of 3,
                // h = 2 gives idx0 = 4v + 2 and idx1 = 4v + 1, so it breaks.
                for (h = 0; h <= (dispOpeHorGridCount + 1) / 2; ++h)
                {
                    for (int v = 0; v <= dispOpeVerGridCount; ++v)
                    {
                        int idx0 = v * (dispOpeHorGridCount + 1) + h;
                        int idx1 = v * (dispOpeHorGridCount + 1) + dispOpeHorGridCount - h;
                        // idx0 - idx1 is 2h - dispOpeHorGridCount whatever v is, so past the
                        // middle column the break happens at v = 0 and no pair is swapped twice.
                        if (idx0 > idx1)
                        {
                            //stop, entire grid has beeen exchanged
                            break;
                        }

                        // Only the middle column of a grid with an even horizontal count reaches
                        // this branch; its flags stay and its control points are mirrored.
                        if (idx0 == idx1)
                        {
                            //do not need exchange, only flip op grid points
                            RectIntersection rect = geoGridRectangles[idx0];
                            RectIntersection orgRect = new RectIntersection();
                            orgRect.BezierOpePointBottom = rect.BezierOpePointBottom;
                            orgRect.BezierOpePointTop = rect.BezierOpePointTop;
                            orgRect.BezierOpePointRight = rect.BezierOpePointRight;
                            orgRect.BezierOpePointLeft = rect.BezierOpePointLeft;

                            // calc flipped bezier op points, X axis was flipped
                            rect.BezierOpePointBottom = new Point(pjScreenWidth + 2.0f * overViewSize - orgRect.BezierOpePointBottom.X, orgRect.BezierOpePointBottom.Y);
                            // An x value is reflected as pjScreenWidth + 2 * overViewSize - x;
                            // with 1920 and 100, an x of 500 becomes 1620. Left and Right trade
                            // places, while Top and Bottom keep their roles and Y is unchanged.
                            rect.BezierOpePointTop = new Point(pjScreenWidth + 2.0f * overViewSize - orgRect.BezierOpePointTop.X, (orgRect.BezierOpePointTop.Y));
                            rect.BezierOpePointRight = new Point(pjScreenWidth + 2.0f * overViewSize - orgRect.BezierOpePointLeft.X, orgRect.BezierOpePointLeft.Y);
                            rect.BezierOpePointLeft = new Point(pjScreenWidth + 2.0f * overViewSize - orgRect.BezierOpePointRight.X, orgRect.BezierOpePointRight.Y);

                            if (rect.Selected)
                            {
                                //this point should be kept
                                Point center = GetCenterPoint(rect.Rectangle);
                                selectedRectangles.Add(rect);
                                selectedPoints.Add(center);
                            }
                        }
                        else
                        {
                            //need exchange and flip
                            RectIntersection point0 = geoGridRectangles[idx0];
                            RectIntersection point1 = geoGridRectangles[idx1];

                            // Same snapshot as in the vertical case, taken before point0 is
                            // overwritten.
                            RectIntersection point0_Org = new RectIntersection();
                            point0_Org.Selected = point0.Selected;
                            point0_Org.IsBezierEnable = point0.IsBezierEnable;
                            point0_Org.BezierOpePointBottom = point0.BezierOpePointBottom;
                            point0_Org.BezierOpePointTop = point0.BezierOpePointTop;
                            point0_Org.BezierOpePointRight = point0.BezierOpePointRight;
                            point0_Org.BezierOpePointLeft = point0.BezierOpePointLeft;

                            point0.Selected = point1.Selected;
                            if (point0.Selected)
                            {
                                //this point should be kept
                                Point center = GetCenterPoint(point0.Rectangle);
                                selectedRectangles.Add(point0);
                                selectedPoints.Add(center);
                            }

                            // Compared before point0.IsBezierEnable is reassigned, so the canvas
                            // shape is switched only when the flag really changes.
                            if (point0.IsBezierEnable != point1.IsBezierEnable)
                            {
                                if (point1.IsBezierEnable)
                                {
                                    //0 is on rectangle, 1 is on ellipse
                                    gridCanvas.RemoveChild(point0.Rectangle);
                                    gridCanvas.AddChild(point0.Ellipse);
                                }
                                else
                                {
                                    //0 is on ellipse, 1 is on rectangle
                                    gridCanvas.RemoveChild(point0.Ellipse);
                                    gridCanvas.AddChild(point0.Rectangle);
                                }
                            }
                            // copy the 1st to the 0th
                            point0.IsBezierEnable = point1.IsBezierEnable;
                            // Mirrored in X, with Left and Right exchanged.
                            point0.BezierOpePointBottom = new Point(pjScreenWidth + 2.0f * overViewSize - point1.BezierOpePointBottom.X, point1.BezierOpePointBottom.Y);
                            point0.BezierOpePointTop = new Point(pjScreenWidth + 2.0f * overViewSize - point1.BezierOpePointTop.X, point1.BezierOpePointTop.Y);
                            point0.BezierOpePointRight = new Point(pjScreenWidth + 2.0f * overViewSize - point1.BezierOpePointLeft.X, point1.BezierOpePointLeft.Y);
                            point0.BezierOpePointLeft = new Point(pjScreenWidth + 2.0f * overViewSize - point1.BezierOpePointRight.X, point1.BezierOpePointRight.Y);

                            // save the old 0th to the 1st
                            point1.Selected = point0_Org.Selected;
                            if (point1.Selected)
                            {
                                //this point should be kept
                                Point center = GetCenterPoint(point1.Rectangle);
                                selectedRectangles.Add(point1);
                                selectedPoints.Add(center);
                            }

                            // point1's flag is still its own until the assignment below.
                            if (point0_Org.IsBezierEnable != point1.IsBezierEnable)
                            {
                                if (point0_Org.IsBezierEnable)
                                {
                                    //0 is on rectangle, 1 is on ellipse
                                    gridCanvas.RemoveChild(point1.Rectangle);
                                    gridCanvas.AddChild(point1.Ellipse);
                                }
                                else
                                {
                                    //0 is on ellipse, 1 is on rectangle
                                    gridCanvas.RemoveChild(point1.Ellipse);
                                    gridCanvas.AddChild(point1.Rectangle);
                                }
                            }
                            // copy the 0th to the 1st
                            point1.IsBezierEnable = point0_Org.IsBezierEnable;
                            // Built from the snapshot only, for the same reason as in the vertical
                            // flip.
                            point1.BezierOpePointBottom = new Point(pjScreenWidth + 2.0f * overViewSize - point0_Org.BezierOpePointBottom.X, point0_Org.BezierOpePointBottom.Y);
                            point1.BezierOpePointTop = new Point(pjScreenWidth + 2.0f * overViewSize - point0_Org.BezierOpePointTop.X, point0_Org.BezierOpePointTop.Y);
                            point1.BezierOpePointRight = new Point(pjScreenWidth + 2.0f * overViewSize - point0_Org.BezierOpePointLeft.X, point0_Org.BezierOpePointLeft.Y);
                            point1.BezierOpePointLeft = new Point(pjScreenWidth + 2.0f * overViewSize - point0_Org.BezierOpePointRight.X, point0_Org.BezierOpePointRight.Y);
                        }
                    }
                }

                // Handles are rebuilt only when a single point is selected.
                DeleteBezierOpePoint();

                if (selectedRectangles.Count == 1)
                {
                    ShowBezierOpePoint();
                }
            }

            // FlipHor runs after the per-point UI state has been mirrored, in both modes.
            FlipHor();

            // display new updated positions
            ShowCoordinate();

            UndoGeoGridFlipH action = new UndoGeoGridFlipH();
            action.OwnerUIParts = this;
            UndoUtils.Add(action);
        }

        /// <summary>
        /// Mirrors the warp settings for a horizontal flip. Outside keystone mode, the left and
        /// right corners are exchanged: horizontal offsets are negated, vertical offsets are kept,
        /// and each result is stored plus 0.0000001. Linearity H and rotation are negated, and the
        /// left and right pincushion values are exchanged, all through messenger messages. In
        /// keystone mode the Y rotation, X shift and rotation are negated and sent instead. In both
        /// modes the native grid is then flipped, saved and sent.
        /// </summary>
        public void FlipHor()
        {
            // These locals hold values read from wadata before any view-model write, so the second
            // side of each swap uses the value from before the first side was assigned.
            double fourCornerBL_V = 0.0, fourCornerBL_H = 0.0, fourCornerUL_V = 0.0, fourCornerUL_H = 0.0;

            Model.WarpAdjustData wadata = GetGeoWarpAdjData();

            if (!_isKeyStone)
            {
                fourCornerUL_H = wadata.FourCornerUL_H;
                // Example: UR_H 12 and UL_H -5 give LTH -11.9999999 and RTH 5.0000001; a corner
                // value of 0 becomes 0.0000001.
                viewModel.FourCornerLTH = -(wadata.FourCornerUR_H);
                viewModel.FourCornerLTH += 0.0000001;
                viewModel.FourCornerRTH = -(fourCornerUL_H);
                viewModel.FourCornerRTH += 0.0000001;

                fourCornerUL_V = wadata.FourCornerUL_V;
                viewModel.FourCornerLTV = wadata.FourCornerUR_V;
                viewModel.FourCornerLTV += 0.0000001;
                viewModel.FourCornerRTV = (fourCornerUL_V);
                viewModel.FourCornerRTV += 0.0000001;

                fourCornerBL_H = wadata.FourCornerBL_H;
                viewModel.FourCornerLBH = -(wadata.FourCornerBR_H);
                viewModel.FourCornerLBH += 0.0000001;
                viewModel.FourCornerRBH = -(fourCornerBL_H);
                viewModel.FourCornerRBH += 0.0000001;

                fourCornerBL_V = wadata.FourCornerBL_V;
                viewModel.FourCornerLBV = wadata.FourCornerBR_V;
                viewModel.FourCornerLBV += 0.0000001;
                viewModel.FourCornerRBV = (fourCornerBL_V);
                viewModel.FourCornerRBV += 0.0000001;

                var messageTransValueLinearityH = new TransferValueMessage<int>(-1 * (int)(wadata.LinearityH));
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValueLinearityH, MessageToken.RefreshFmpGeo4CornerLinearityH);

                // PincushionL is kept in a local so the L message can carry the old R value and
                // the R message the old L value.
                var PincushionL = wadata.PincushionL;
                var messageTransValuePincushionl = new TransferValueMessage<int>((int)wadata.PincushionR);
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValuePincushionl, MessageToken.RefreshFmpGeo4CornerPincushionL);
                var messageTransValuePincushionr = new TransferValueMessage<int>((int)(PincushionL));
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValuePincushionr, MessageToken.RefreshFmpGeo4CornerPincushionR);

                var messageTransValueRotation = new TransferValueMessage<double>(-1 * wadata.FourCornerRotation);
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValueRotation, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
            }
            else
            {
                // In keystone mode the values are negated and sent only as messages; no view-model
                // property is written in this branch.
                var messageTransValueKeyStoneY = new TransferValueMessage<double>(-1 * wadata.KeyStoneRotationY);
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValueKeyStoneY, MessageToken.RefreshFmpGeoKeyStoneHK);

                var messageTransValueBY = new TransferValueMessage<double>(-1 * wadata.KeyStoneShiftX);
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValueBY, MessageToken.RefreshFmpGeoKeyStoneHB);

                var messageTransValueRotationKeystone = new TransferValueMessage<double>(-1 * wadata.KeyStoneRotation);
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValueRotationKeystone, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel);
            }
            // calculate new stretching rate
            bool enalbeLine = !(_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE);
            // enalbeLine is false in brick mode and true otherwise, and it is passed to the native
            // flip along with the handle.
            _gridCalcNative.GridManager_FlipH(_gridCalcHandle, enalbeLine);

            // The file name is appended with no separator, so the path returned by GetFmpSpace
            // must already end with one for manual_Geo.obj to land inside that folder.
            _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(viewModel.CurrentFmpOutput) + "manual_Geo.obj");
            // ElementAt throws ArgumentOutOfRangeException when FmpOutputIndex is outside
            // IFmpOutputList.
            SendGeoObjData(_outputIndex, _gridCalcHandle, viewModel.IiaFmpDevice.IFmpOutputList.ElementAt(viewModel.FmpOutputIndex).IFmpOutput);
        }

        /// <summary>
        /// Mirrors the warp settings for a vertical flip. Top and bottom corners are exchanged:
        /// vertical offsets are negated, horizontal offsets are kept, and each result is stored
        /// plus 0.0000001. Linearity V and rotation are negated, and the up and down pincushion
        /// values are exchanged. In keystone mode the X rotation, Y shift and rotation are negated.
        /// The native grid is then flipped, saved and sent as in FlipHor.
        /// </summary>
        public void FlipVer()
        {
            // UL and UR values are captured here before their view-model counterparts are
            // overwritten, keeping each swap on pre-flip values.
            double fourCornerUR_V = 0.0, fourCornerUR_H = 0.0, fourCornerUL_V = 0.0, fourCornerUL_H = 0.0;
            Model.WarpAdjustData wadata = GetGeoWarpAdjData();

            if (!_isKeyStone)
            {
                fourCornerUL_H = wadata.FourCornerUL_H;
                viewModel.FourCornerLTH = (wadata.FourCornerBL_H);
                viewModel.FourCornerLTH += 0.0000001;
                viewModel.FourCornerLBH = (fourCornerUL_H);
                viewModel.FourCornerLBH += 0.0000001;

                fourCornerUL_V = wadata.FourCornerUL_V;
                // Example: BL_V 8 and UL_V -3 give LTV -7.9999999 and LBV 3.0000001.
                viewModel.FourCornerLTV = -(wadata.FourCornerBL_V);
                viewModel.FourCornerLTV += 0.0000001;
                viewModel.FourCornerLBV = -(fourCornerUL_V);
                viewModel.FourCornerLBV += 0.0000001;

                fourCornerUR_H = wadata.FourCornerUR_H;
                viewModel.FourCornerRTH = (wadata.FourCornerBR_H);
                viewModel.FourCornerRTH += 0.0000001;
                viewModel.FourCornerRBH = (fourCornerUR_H);
                viewModel.FourCornerRBH += 0.0000001;

                fourCornerUR_V = wadata.FourCornerUR_V;
                viewModel.FourCornerRTV = -(wadata.FourCornerBR_V);
                viewModel.FourCornerRTV += 0.0000001;
                viewModel.FourCornerRBV = -(fourCornerUR_V);
                viewModel.FourCornerRBV += 0.0000001;

                var messageTransValueLinearityV = new TransferValueMessage<int>(-1 * (int)(wadata.LinearityV));
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValueLinearityV, MessageToken.RefreshFmpGeo4CornerLinearityV);

                // The up and down pincushion values trade places through the local PincushionU.
                var PincushionU = wadata.PincushionU;
                var messageTransValuePincushionu = new TransferValueMessage<int>((int)wadata.PincushionD);
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValuePincushionu, MessageToken.RefreshFmpGeo4CornerPincushionU);
                var messageTransValuePincushiond = new TransferValueMessage<int>((int)(PincushionU));
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValuePincushiond, MessageToken.RefreshFmpGeo4CornerPincushionD);

                var messageTransValueRotation = new TransferValueMessage<double>(-1 * wadata.FourCornerRotation);
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValueRotation, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
            }
            else
            {
                // The vertical flip negates KeyStoneRotationX and KeyStoneShiftY, where the
                // horizontal one uses KeyStoneRotationY and KeyStoneShiftX.
                var messageTransValueKeyStoneX = new TransferValueMessage<double>(-1 * wadata.KeyStoneRotationX);
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValueKeyStoneX, MessageToken.RefreshFmpGeoKeyStoneVK);

                var messageTransValueBX = new TransferValueMessage<double>(-1 * wadata.KeyStoneShiftY);
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValueBX, MessageToken.RefreshFmpGeoKeyStoneVB);

                var messageTransValueRotationKeystone = new TransferValueMessage<double>(-1 * wadata.KeyStoneRotation);
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(messageTransValueRotationKeystone, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel);
            }
            // calculate new stretching rate
            bool enalbeLine = !(_geoAdjMode == (int)GeoAdjustMode.BRICK_MODE);
            // Brick mode again passes false to the native flip.
            _gridCalcNative.GridManager_FlipV(_gridCalcHandle, enalbeLine);

            _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(viewModel.CurrentFmpOutput) + "manual_Geo.obj");
            SendGeoObjData(_outputIndex, _gridCalcHandle, viewModel.IiaFmpDevice.IFmpOutputList.ElementAt(viewModel.FmpOutputIndex).IFmpOutput);
        }

        /// <summary>
        /// Converts every selected plain point into a Bezier point; points already in Bezier form
        /// are left as they are. bezierPointsUndo is reused if it exists and created otherwise. It
        /// receives the selection before and after the change, but it is not pushed here, so the
        /// caller must push it and clear the field.
        /// </summary>
        private void SelectedRect2Bezier()
        {
            if (bezierPointsUndo == null)
            {
                bezierPointsUndo = new UndoGeoPointBezier();
                bezierPointsUndo.OwnerUIParts = this;
            }

            bezierPointsUndo.EnableBezierAction = true;
            // The before snapshot is taken before any point is changed.
            bezierPointsUndo.OldSelectedRectangles = CloneRectList(selectedRectangles);

            foreach (RectIntersection rect in selectedRectangles)
            {
                if (!rect.IsBezierEnable)
                {
                    // The Ellipse replaces the Rectangle on the canvas, and the flag is set before
                    // CalcBezierOpePoint and the redraw, which follow in that order.
                    gridCanvas.RemoveChild(rect.Rectangle);
                    gridCanvas.AddChild(rect.Ellipse);
                    rect.IsBezierEnable = true;
                    CalcBezierOpePoint(rect);
                    DrawMovingGridsBezierByOpePoint(rect, 0, 0);
                }
            }

            // A single native refresh after the loop covers all converted points.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

            DeleteBezierOpePoint();

            // Handles appear only when one point is selected.
            if (selectedRectangles.Count == 1)
            {
                ShowBezierOpePoint();
            }

            bezierPointsUndo.NewSelectedRectangles = CloneRectList(selectedRectangles);
            _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(viewModel.CurrentFmpOutput) + "manual_Geo.obj");
            SendGeoObjData(_outputIndex, _gridCalcHandle, viewModel.IiaFmpDevice.IFmpOutputList.ElementAt(viewModel.FmpOutputIndex).IFmpOutput);
        }

        private void enableBezier_MouseDown(object sender, RoutedEventArgs e)
        {
            // SelectedRect2Bezier always leaves bezierPointsUndo non-null, so the record is pushed
            // on every click, even with nothing selected. The field is then cleared so the next
            // action starts a new record.
            SelectedRect2Bezier();

            if (bezierPointsUndo != null)
            {
                UndoUtils.Add(bezierPointsUndo);
                bezierPointsUndo = null;
            }
        }

        /// <summary>
        /// Turns selected Bezier points back into plain points and switches off line smoothing
        /// toward neighbours that are also plain. Unlike the enable path, this handler pushes the
        /// undo record itself and clears the field.
        /// </summary>
        private void disableBezier_MouseDown(object sender, RoutedEventArgs e)
        {
            if (bezierPointsUndo == null)
            {
                bezierPointsUndo = new UndoGeoPointBezier();
                bezierPointsUndo.OwnerUIParts = this;
            }

            bezierPointsUndo.EnableBezierAction = false;
            bezierPointsUndo.OldSelectedRectangles = CloneRectList(selectedRectangles);

            foreach (RectIntersection rect in selectedRectangles)
            {
                if (rect.IsBezierEnable)
                {
                    gridCanvas.RemoveChild(rect.Ellipse);
                    gridCanvas.AddChild(rect.Rectangle);
                    rect.IsBezierEnable = false;
                    // The control-point selection flag is dropped along with the Bezier flag.
                    rect.IsBezierOpePointSelected = false;
                }

                // CalcBezierOpePoint runs for every selected point, including points that were
                // already plain.
                CalcBezierOpePoint(rect);
            }

            // This second pass runs after all flags are updated, so a neighbour that is also being
            // disabled already reads as plain and its link loses smoothing too.
            foreach (var rect in selectedRectangles)
            {
                Point center = GetCenterPoint(rect.Rectangle);

                // The left and right links both use direction 0, keyed by (h - 1, v) and (h, v);
                // the top and bottom links use direction 1, keyed by (h, v - 1) and (h, v). Each
                // link is therefore named by its left or upper point. Links whose neighbour is
                // still Bezier keep their smoothing.
                if (rect.HorIdx > 0)
                {
                    // The index uses dispGridHorCount + 1 points per row. Example with
                    // dispGridHorCount 4 and a point at h 2, v 1: left is 6, top 2, right 8 and
                    // bottom 12. The bounds checks keep edge points from reaching outside the
                    // grid.
                    RectIntersection pointLeft = geoGridRectangles.ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + (int)rect.HorIdx - 1);
                    if (!pointLeft.IsBezierEnable)
                    {
                        _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx - 1, rect.VerIdx, 0, false);
                    }
                }
                if (rect.VerIdx > 0)
                {
                    RectIntersection pointTop = geoGridRectangles.ElementAt((int)(rect.VerIdx - 1) * (dispGridHorCount + 1) + (int)rect.HorIdx);
                    if (!pointTop.IsBezierEnable)
                    {
                        _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx - 1, 1, false);
                    }
                }
                // HorIdx < dispGridHorCount excludes the rightmost column, which has no right
                // neighbour.
                if (rect.HorIdx < dispGridHorCount)
                {
                    RectIntersection pointRight = geoGridRectangles.ElementAt((int)rect.VerIdx * (dispGridHorCount + 1) + (int)rect.HorIdx + 1);
                    if (!pointRight.IsBezierEnable)
                    {
                        _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 0, false);
                    }
                }
                if (rect.VerIdx < dispGridVerCount)
                {
                    RectIntersection pointBottom = geoGridRectangles.ElementAt((int)(rect.VerIdx + 1) * (dispGridHorCount + 1) + (int)rect.HorIdx);
                    if (!pointBottom.IsBezierEnable)
                    {
                        _gridCalcNative.GridManager_SetLineSmoothOnOff(_gridCalcHandle, rect.HorIdx, rect.VerIdx, 1, false);
                    }
                }
                // Each point is redrawn after its links have been set.
                DrawMovingGridsBezierByOpePoint(rect, 0, 0);
            }

            // One native refresh covers all changed points and links.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);

            // Handles are removed here and are not shown again.
            DeleteBezierOpePoint();
            // The after snapshot is taken once all points and links have changed; the record is
            // then pushed, and the field is cleared so the next action starts a new record.
            bezierPointsUndo.NewSelectedRectangles = CloneRectList(selectedRectangles);
            UndoUtils.Add(bezierPointsUndo);
            bezierPointsUndo = null;

            // Saved and sent the same way as after a flip.
            _gridCalcNative.GridManager_SetGeoFilePath(_gridCalcHandle, ProjectManager.GetInstance().GetFmpSpace(viewModel.CurrentFmpOutput) + "manual_Geo.obj");
            SendGeoObjData(_outputIndex, _gridCalcHandle, viewModel.IiaFmpDevice.IFmpOutputList.ElementAt(viewModel.FmpOutputIndex).IFmpOutput);
        }

    }
}
