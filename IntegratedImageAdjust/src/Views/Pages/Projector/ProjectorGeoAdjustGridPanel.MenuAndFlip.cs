/*
 * Backs the context menu, zoom buttons and mirroring of a projector geometry-adjust grid, whose
 * points sit in geoGridRectangles in row-major order, one row per vertical index. _geoAdjMode
 * picks the path: with 0 only four points and the four-corner values of the view model are used,
 * while mode 1 works point by point through the native grid manager (_gridCalcNative with
 * _gridCalcHandle) and also keeps Bezier operation points between neighbours. The handlers share
 * the selectedRectangles and selectedPoints lists, which are rebuilt or cleared whenever selection
 * changes here. Reset and both flips finish by pushing the new data through
 * viewModel.SendGeoWarpData and ShowCoordinate and then registering an entry with UndoUtils.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;

namespace LorviZa.Views.Pages.Projector;

public partial class ProjectorGeoAdjustGridPanel : BasePage
{
    /// <summary>
    /// Only in mode 1, sets this point's operation point on each side that has a neighbour to one
    /// third of the way from its centre toward that neighbour's centre. The neighbour gets the
    /// mirrored point, one third back toward this point, unless its own Bezier is enabled, so its
    /// hand-set handle is kept. Example: centre (100,50), right neighbour centre (160,50), offset
    /// (60,0): BezierOpePointRight = (120,50), and the neighbour's BezierOpePointLeft = (140,50).
    /// </summary>
    private void CalcBezierOpePoint(RectIntersection rect)
    {
        if (_geoAdjMode != 1)
        {
            return;
        }
        if (rect.HorIdx > 0)
        {
            // Row-major index with dispGridHorCount + 1 points per row. Example: dispGridHorCount
            // 4 gives 5 per row, so for HorIdx 2, VerIdx 1 the left neighbour is 1 * 5 + 2 - 1 =
            // 6.
            RectIntersection neighbor = geoGridRectangles.ElementAt((int)(rect.VerIdx * ((ulong)dispGridHorCount + 1uL) + rect.HorIdx - 1));
            Point centerPoint = GetCenterPoint(rect.Rectangle);
            Point neighborCenter = GetCenterPoint(neighbor.Rectangle);
            Vector offset = neighborCenter - centerPoint;
            rect.BezierOpePointLeft = centerPoint + offset / 3.0;
            if (!neighbor.IsBezierEnable)
            {
                neighbor.BezierOpePointRight = neighborCenter - offset / 3.0;
            }
        }
        if (rect.VerIdx > 0)
        {
            // One row up means stepping back a whole row of dispGridHorCount + 1 points in the
            // same column.
            RectIntersection neighbor = geoGridRectangles.ElementAt((int)((rect.VerIdx - 1) * ((ulong)dispGridHorCount + 1uL) + rect.HorIdx));
            Point centerPoint = GetCenterPoint(rect.Rectangle);
            Point neighborCenter = GetCenterPoint(neighbor.Rectangle);
            Vector offset = neighborCenter - centerPoint;
            rect.BezierOpePointTop = centerPoint + offset / 3.0;
            if (!neighbor.IsBezierEnable)
            {
                neighbor.BezierOpePointBottom = neighborCenter - offset / 3.0;
            }
        }
        // Horizontal indices run from 0 to dispGridHorCount inclusive, so a right neighbour exists
        // only below that bound.
        if (rect.HorIdx < (ulong)dispGridHorCount)
        {
            RectIntersection neighbor = geoGridRectangles.ElementAt((int)(rect.VerIdx * ((ulong)dispGridHorCount + 1uL) + rect.HorIdx + 1));
            Point centerPoint = GetCenterPoint(rect.Rectangle);
            Point neighborCenter = GetCenterPoint(neighbor.Rectangle);
            Vector offset = neighborCenter - centerPoint;
            rect.BezierOpePointRight = centerPoint + offset / 3.0;
            if (!neighbor.IsBezierEnable)
            {
                neighbor.BezierOpePointLeft = neighborCenter - offset / 3.0;
            }
        }
        // Vertical indices run from 0 to dispGridVerCount inclusive; the bottom row has no
        // neighbour below.
        if (rect.VerIdx < (ulong)dispGridVerCount)
        {
            RectIntersection neighbor = geoGridRectangles.ElementAt((int)((rect.VerIdx + 1) * ((ulong)dispGridHorCount + 1uL) + rect.HorIdx));
            Point centerPoint = GetCenterPoint(rect.Rectangle);
            Point neighborCenter = GetCenterPoint(neighbor.Rectangle);
            Vector offset = neighborCenter - centerPoint;
            rect.BezierOpePointBottom = centerPoint + offset / 3.0;
            if (!neighbor.IsBezierEnable)
            {
                neighbor.BezierOpePointTop = neighborCenter - offset / 3.0;
            }
        }
    }

    private void gridZoomIn_Click(object sender, RoutedEventArgs e)
    {
        // Steps the scale by 0.01 and clamps it to [0.1, 10.0]; at 10.0 a click leaves it at 10.0.
        viewModel.Scale = Math.Max(0.1, Math.Min(10.0, viewModel.Scale + 0.01));
    }

    private void gridZoomOut_Click(object sender, RoutedEventArgs e)
    {
        // Same clamp as zoom-in, so at 0.1 a further click changes nothing.
        viewModel.Scale = Math.Max(0.1, Math.Min(10.0, viewModel.Scale - 0.01));
    }

    /// <summary>
    /// Keeps the same relative scroll position across a scale change. The new extent is estimated
    /// as the current extent times afterScale / beforeScale, and the old offset is scaled by the
    /// ratio of new to old scrollable range. Example: extent 2000, viewport 1000, offset 500, scale
    /// 1.0 to 1.5: old range 1000, new range 3000 - 1000 = 2000, new offset 500 * 2000 / 1000 =
    /// 1000.
    /// </summary>
    private void AdjustViewScrollPosition(double beforeScale, double afterScale)
    {
        if (beforeScale == afterScale)
        {
            return;
        }
        double horizontalOffset = 0.0;
        double verticalOffset = 0.0;
        double oldScrollableWidth = mainsv.ExtentWidth - mainsv.ViewportWidth;
        double newScrollableWidth = mainsv.ExtentWidth * afterScale / beforeScale - mainsv.ViewportWidth;
        // Both ranges must be positive so the ratio has no division by zero or negative sign. If
        // the content could not scroll before but can now, the view is centred. If it cannot
        // scroll after the change, the offset stays 0.
        if (oldScrollableWidth > 0.0 && newScrollableWidth > 0.0)
        {
            horizontalOffset = mainsv.HorizontalOffset * newScrollableWidth / oldScrollableWidth;
        }
        else if (newScrollableWidth > 0.0)
        {
            horizontalOffset = newScrollableWidth * 0.5;
        }
        // Vertical axis uses the same rule as the horizontal one above.
        double oldScrollableHeight = mainsv.ExtentHeight - mainsv.ViewportHeight;
        double newScrollableHeight = mainsv.ExtentHeight * afterScale / beforeScale - mainsv.ViewportHeight;
        if (oldScrollableHeight > 0.0 && newScrollableHeight > 0.0)
        {
            verticalOffset = mainsv.VerticalOffset * newScrollableHeight / oldScrollableHeight;
        }
        else if (newScrollableHeight > 0.0)
        {
            verticalOffset = newScrollableHeight * 0.5;
        }
        mainsv.ScrollToHorizontalOffset(horizontalOffset);
        mainsv.ScrollToVerticalOffset(verticalOffset);
    }

    /// <summary>
    /// Sets the view-model flags that enable context-menu items before the menu opens. With
    /// geometry disabled every item is off.
    /// </summary>
    private void preContextMenuShow(object sender, RoutedEventArgs e)
    {
        if (!viewModel.GeoEnable)
        {
            viewModel.HasSelected = false;
            viewModel.BezierEnable = false;
            viewModel.BezierDisable = false;
            viewModel.IsHorizontalEnable = false;
            viewModel.IsVerticalEnable = false;
            return;
        }
        if (selectedRectangles.Count > 0)
        {
            viewModel.HasSelected = true;
            viewModel.BezierEnable = false;
            viewModel.BezierDisable = false;
            // Bezier items are offered only in mode 1 and only while the operative grid is at most
            // 32 by 18 cells. In a mixed selection both BezierEnable and BezierDisable end up
            // true.
            if (_geoAdjMode == 1 && dispOpeHorGridCount <= 32 && dispOpeVerGridCount <= 18)
            {
                foreach (RectIntersection selectedRectangle in selectedRectangles)
                {
                    if (!selectedRectangle.IsBezierEnable)
                    {
                        viewModel.BezierEnable = true;
                    }
                    else
                    {
                        viewModel.BezierDisable = true;
                    }
                }
            }
        }
        else
        {
            viewModel.HasSelected = false;
            viewModel.BezierEnable = false;
            viewModel.BezierDisable = false;
        }
        // Flip items depend only on GeoEnable, not on whether anything is selected.
        viewModel.IsHorizontalEnable = true;
        viewModel.IsVerticalEnable = true;
    }

    /// <summary>
    /// Marks every selected point as locked; the selection itself is kept.
    /// </summary>
    private void lock_MouseDown(object sender, RoutedEventArgs e)
    {
        foreach (RectIntersection selectedRectangle in selectedRectangles)
        {
            selectedRectangle.Locked = true;
        }
    }

    /// <summary>
    /// Clears the lock on every selected point and leaves the selection as it is.
    /// </summary>
    private void unlock_MouseDown(object sender, RoutedEventArgs e)
    {
        foreach (RectIntersection selectedRectangle in selectedRectangles)
        {
            selectedRectangle.Locked = false;
        }
    }

    /// <summary>
    /// Resets the selected points and records one undo entry. State is collected before (true) and
    /// after (false) the change, the change runs between UndoUtils.Lock and UnLock, and the entry
    /// is added only after UnLock.
    /// </summary>
    private void reset_MouseDown(object sender, RoutedEventArgs e)
    {
        UndoGeoResetGridPoint undoGeoResetGridPoint = new UndoGeoResetGridPoint();
        undoGeoResetGridPoint.OwnerUIParts = this;
        CollectUndoPointsInfo(undoGeoResetGridPoint, true);
        UndoUtils.Lock();
        DeleteBezierOpePoint();
        _isUpdateCursor = true;
        // Four-point path: reloads all eight corner values from the current warp data, then
        // overwrites only the corner of the first selected point. Further selected points are only
        // deselected below.
        if (_geoAdjMode == 0)
        {
            var geoWarpAdjData = GetGeoWarpAdjData();
            viewModel.FourCornerLTH = geoWarpAdjData.FourCornerUL_H;
            viewModel.FourCornerLTV = geoWarpAdjData.FourCornerUL_V;
            viewModel.FourCornerRTH = geoWarpAdjData.FourCornerUR_H;
            viewModel.FourCornerRTV = geoWarpAdjData.FourCornerUR_V;
            viewModel.FourCornerLBH = geoWarpAdjData.FourCornerBL_H;
            viewModel.FourCornerLBV = geoWarpAdjData.FourCornerBL_V;
            viewModel.FourCornerRBH = geoWarpAdjData.FourCornerBR_H;
            viewModel.FourCornerRBV = geoWarpAdjData.FourCornerBR_V;
            RectIntersection rectIntersection = selectedRectangles.ElementAt(0);
            // HorIdx and VerIdx are 0 or 1 in this path, so the four branches map left-top,
            // right-top, left-bottom and right-bottom.
            if (rectIntersection.HorIdx == 0 && rectIntersection.VerIdx == 0)
            {
                viewModel.FourCornerLTH = 1E-07;
                viewModel.FourCornerLTV = 1E-07;
            }
            else if (rectIntersection.HorIdx == 1 && rectIntersection.VerIdx == 0)
            {
                viewModel.FourCornerRTH = 1E-07;
                viewModel.FourCornerRTV = 1E-07;
            }
            else if (rectIntersection.HorIdx == 0 && rectIntersection.VerIdx == 1)
            {
                viewModel.FourCornerLBH = 1E-07;
                viewModel.FourCornerLBV = 1E-07;
            }
            else if (rectIntersection.HorIdx == 1 && rectIntersection.VerIdx == 1)
            {
                viewModel.FourCornerRBH = 1E-07;
                viewModel.FourCornerRBV = 1E-07;
            }
            for (int i = 0; i < selectedRectangles.Count; i++)
            {
                selectedRectangles[i].Selected = false;
                selectedRectangles[i].IsBezierOpePointSelected = false;
            }
        }
        else
        {
            // Grid path: each point's position is reset and its canvas centre is sent to the
            // native grid in projector units, (centre - padding) * realScale. Example: centre X
            // 260, paddingLeft 20, realScaleX 2 gives 480.
            for (int j = 0; j < selectedRectangles.Count; j++)
            {
                selectedRectangles[j].Selected = false;
                selectedRectangles[j].IsBezierOpePointSelected = false;
                selectedRectangles[j].ResetPosition();
                System.Windows.Shapes.Rectangle rectangle = selectedRectangles[j].Rectangle;
                Point centerPoint = GetCenterPoint(rectangle);
                _gridCalcNative.GridManager_SetGridPointPosition(_gridCalcHandle, selectedRectangles[j].HorIdx, selectedRectangles[j].VerIdx, (centerPoint.X - paddingLeft) * realScaleX, (centerPoint.Y - paddingTop) * realScaleY);
            }
            // All positions are refreshed before any operation point is recomputed, because
            // CalcBezierOpePoint reads neighbour centres and those must already be final.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
            for (int k = 0; k < selectedRectangles.Count; k++)
            {
                CalcBezierOpePoint(selectedRectangles[k]);
                DrawMovingGridsBezierByOpePoint(selectedRectangles[k], 0.0, 0.0);
            }
            // Refreshed a second time so the native grid also reflects the redrawn Bezier shapes.
            _gridCalcNative.GridManager_RefreshAllPoint(_gridCalcHandle);
        }
        // Both lists are emptied together; the points were already deselected in either branch
        // above.
        selectedRectangles.Clear();
        selectedPoints.Clear();
        viewModel.SendGeoWarpData(0, true);
        ShowCoordinate();
        CollectUndoPointsInfo(undoGeoResetGridPoint, false);
        UndoUtils.UnLock();
        UndoUtils.Add(undoGeoResetGridPoint);
    }

    /// <summary>
    /// Mirrors the grid top to bottom. Selection flags, Bezier state and operation points are
    /// swapped here; the corner and point data are then handled by FlipVer, and an undo entry is
    /// added.
    /// </summary>
    private void flipVertical_MouseDown(object sender, RoutedEventArgs e)
    {
        selectedRectangles.Clear();
        selectedPoints.Clear();
        // Four-point path: indices 0,1 are the top row and 2,3 the bottom, so vertical mirroring
        // swaps 0 with 2 and 1 with 3.
        if (_geoAdjMode == 0)
        {
            bool selected = false;
            selected = geoGridRectangles[0].Selected;
            geoGridRectangles[0].Selected = geoGridRectangles[2].Selected;
            geoGridRectangles[2].Selected = selected;
            selected = geoGridRectangles[1].Selected;
            geoGridRectangles[1].Selected = geoGridRectangles[3].Selected;
            geoGridRectangles[3].Selected = selected;
            for (int i = 0; i < 4; i++)
            {
                if (geoGridRectangles[i].Selected)
                {
                    Point centerPoint = GetCenterPoint(geoGridRectangles[i].Rectangle);
                    selectedRectangles.Add(geoGridRectangles[i]);
                    selectedPoints.Add(centerPoint);
                }
            }
        }
        else
        {
            // Pairs row j with row dispOpeVerGridCount - j, walking from the top to the middle.
            // Example: dispOpeVerGridCount 3 (rows 0..3) lets j reach 2, but row 2's mirror is row
            // 1, so index > mirrorIndex and the break skips a pair already swapped.
            for (int j = 0; j <= (dispOpeVerGridCount + 1) / 2; j++)
            {
                for (int k = 0; k <= dispOpeHorGridCount; k++)
                {
                    int index = j * (dispOpeHorGridCount + 1) + k;
                    int mirrorIndex = (dispOpeVerGridCount - j) * (dispOpeHorGridCount + 1) + k;
                    if (index > mirrorIndex)
                    {
                        break;
                    }
                    // A middle row mirrors onto itself, so only its own handles are reflected and
                    // its selection and Bezier state stay as they are.
                    if (index == mirrorIndex)
                    {
                        RectIntersection rectIntersection = geoGridRectangles[index];
                        RectIntersection backup = new RectIntersection();
                        backup.BezierOpePointBottom = rectIntersection.BezierOpePointBottom;
                        backup.BezierOpePointTop = rectIntersection.BezierOpePointTop;
                        backup.BezierOpePointRight = rectIntersection.BezierOpePointRight;
                        backup.BezierOpePointLeft = rectIntersection.BezierOpePointLeft;
                        // Reflects Y about pjScreenHeight + 2 * overViewSize and exchanges Top
                        // with Bottom, since a vertical mirror turns the upper handle into the
                        // lower one. Example: 1080 + 2 * 100 = 1280, so Y 300 becomes 980.
                        rectIntersection.BezierOpePointBottom = new Point(backup.BezierOpePointTop.X, (pjScreenHeight + (2.0 * overViewSize)) - backup.BezierOpePointTop.Y);
                        rectIntersection.BezierOpePointTop = new Point(backup.BezierOpePointBottom.X, (pjScreenHeight + (2.0 * overViewSize)) - backup.BezierOpePointBottom.Y);
                        rectIntersection.BezierOpePointRight = new Point(backup.BezierOpePointRight.X, (pjScreenHeight + (2.0 * overViewSize)) - backup.BezierOpePointRight.Y);
                        rectIntersection.BezierOpePointLeft = new Point(backup.BezierOpePointLeft.X, (pjScreenHeight + (2.0 * overViewSize)) - backup.BezierOpePointLeft.Y);
                        if (rectIntersection.Selected)
                        {
                            Point centerPoint = GetCenterPoint(rectIntersection.Rectangle);
                            selectedRectangles.Add(rectIntersection);
                            selectedPoints.Add(centerPoint);
                        }
                    }
                    else
                    {
                        RectIntersection rectIntersection = geoGridRectangles[index];
                        RectIntersection mirror = geoGridRectangles[mirrorIndex];
                        // The backup holds this point's original state, because its fields are
                        // overwritten from the mirror before the mirror takes the original values.
                        RectIntersection backup = new RectIntersection();
                        backup.Selected = rectIntersection.Selected;
                        backup.IsBezierEnable = rectIntersection.IsBezierEnable;
                        backup.BezierOpePointBottom = rectIntersection.BezierOpePointBottom;
                        backup.BezierOpePointTop = rectIntersection.BezierOpePointTop;
                        backup.BezierOpePointRight = rectIntersection.BezierOpePointRight;
                        backup.BezierOpePointLeft = rectIntersection.BezierOpePointLeft;
                        rectIntersection.Selected = mirror.Selected;
                        if (rectIntersection.Selected)
                        {
                            Point centerPoint = GetCenterPoint(rectIntersection.Rectangle);
                            selectedRectangles.Add(rectIntersection);
                            selectedPoints.Add(centerPoint);
                        }
                        // A Bezier-enabled point is drawn as its Ellipse and any other point as
                        // its Rectangle, so the canvas child is swapped whenever the enable state
                        // changes.
                        if (rectIntersection.IsBezierEnable != mirror.IsBezierEnable)
                        {
                            if (mirror.IsBezierEnable)
                            {
                                gridCanvas.RemoveChild(rectIntersection.Rectangle);
                                gridCanvas.AddChild(rectIntersection.Ellipse);
                            }
                            else
                            {
                                gridCanvas.RemoveChild(rectIntersection.Ellipse);
                                gridCanvas.AddChild(rectIntersection.Rectangle);
                            }
                        }
                        rectIntersection.IsBezierEnable = mirror.IsBezierEnable;
                        rectIntersection.BezierOpePointBottom = new Point(mirror.BezierOpePointTop.X, (pjScreenHeight + (2.0 * overViewSize)) - mirror.BezierOpePointTop.Y);
                        rectIntersection.BezierOpePointTop = new Point(mirror.BezierOpePointBottom.X, (pjScreenHeight + (2.0 * overViewSize)) - mirror.BezierOpePointBottom.Y);
                        rectIntersection.BezierOpePointRight = new Point(mirror.BezierOpePointRight.X, (pjScreenHeight + (2.0 * overViewSize)) - mirror.BezierOpePointRight.Y);
                        rectIntersection.BezierOpePointLeft = new Point(mirror.BezierOpePointLeft.X, (pjScreenHeight + (2.0 * overViewSize)) - mirror.BezierOpePointLeft.Y);
                        // The mirror receives the backed-up original values, completing the swap.
                        mirror.Selected = backup.Selected;
                        if (mirror.Selected)
                        {
                            Point mirrorCenterPoint = GetCenterPoint(mirror.Rectangle);
                            selectedRectangles.Add(mirror);
                            selectedPoints.Add(mirrorCenterPoint);
                        }
                        if (backup.IsBezierEnable != mirror.IsBezierEnable)
                        {
                            if (backup.IsBezierEnable)
                            {
                                gridCanvas.RemoveChild(mirror.Rectangle);
                                gridCanvas.AddChild(mirror.Ellipse);
                            }
                            else
                            {
                                gridCanvas.RemoveChild(mirror.Ellipse);
                                gridCanvas.AddChild(mirror.Rectangle);
                            }
                        }
                        mirror.IsBezierEnable = backup.IsBezierEnable;
                        mirror.BezierOpePointBottom = new Point(backup.BezierOpePointTop.X, (pjScreenHeight + (2.0 * overViewSize)) - backup.BezierOpePointTop.Y);
                        mirror.BezierOpePointTop = new Point(backup.BezierOpePointBottom.X, (pjScreenHeight + (2.0 * overViewSize)) - backup.BezierOpePointBottom.Y);
                        mirror.BezierOpePointRight = new Point(backup.BezierOpePointRight.X, (pjScreenHeight + (2.0 * overViewSize)) - backup.BezierOpePointRight.Y);
                        mirror.BezierOpePointLeft = new Point(backup.BezierOpePointLeft.X, (pjScreenHeight + (2.0 * overViewSize)) - backup.BezierOpePointLeft.Y);
                    }
                }
            }
            // Handle display is rebuilt and shown again only when exactly one point remains
            // selected.
            DeleteBezierOpePoint();
            if (selectedRectangles.Count == 1)
            {
                ShowBezierOpePoint();
            }
        }
        FlipVer();
        ShowCoordinate();
        UndoUtils.Add(new UndoGeoGridFlipV
        {
            OwnerUIParts = this
        });
    }

    /// <summary>
    /// Mirrors the grid left to right in the same way as the vertical flip, then calls FlipHor and
    /// adds an undo entry.
    /// </summary>
    private void flipHorizontal_MouseDown(object sender, RoutedEventArgs e)
    {
        selectedRectangles.Clear();
        selectedPoints.Clear();
        // Four-point path: 0,1 are the top row and 2,3 the bottom, so horizontal mirroring swaps 0
        // with 1 and 2 with 3.
        if (_geoAdjMode == 0)
        {
            bool selected = false;
            selected = geoGridRectangles[0].Selected;
            geoGridRectangles[0].Selected = geoGridRectangles[1].Selected;
            geoGridRectangles[1].Selected = selected;
            selected = geoGridRectangles[2].Selected;
            geoGridRectangles[2].Selected = geoGridRectangles[3].Selected;
            geoGridRectangles[3].Selected = selected;
            for (int i = 0; i < 4; i++)
            {
                if (geoGridRectangles[i].Selected)
                {
                    Point centerPoint = GetCenterPoint(geoGridRectangles[i].Rectangle);
                    selectedRectangles.Add(geoGridRectangles[i]);
                    selectedPoints.Add(centerPoint);
                }
            }
        }
        else
        {
            // Pairs column j with column dispOpeHorGridCount - j for each row k. Once j passes the
            // middle, index exceeds mirrorIndex on the first row and the inner loop stops.
            for (int j = 0; j <= (dispOpeHorGridCount + 1) / 2; j++)
            {
                for (int k = 0; k <= dispOpeVerGridCount; k++)
                {
                    int index = k * (dispOpeHorGridCount + 1) + j;
                    int mirrorIndex = k * (dispOpeHorGridCount + 1) + (dispOpeHorGridCount - j);
                    if (index > mirrorIndex)
                    {
                        break;
                    }
                    if (index == mirrorIndex)
                    {
                        RectIntersection rectIntersection = geoGridRectangles[index];
                        RectIntersection backup = new RectIntersection();
                        backup.BezierOpePointBottom = rectIntersection.BezierOpePointBottom;
                        backup.BezierOpePointTop = rectIntersection.BezierOpePointTop;
                        backup.BezierOpePointRight = rectIntersection.BezierOpePointRight;
                        backup.BezierOpePointLeft = rectIntersection.BezierOpePointLeft;
                        // Reflects X about pjScreenWidth + 2 * overViewSize and exchanges Left
                        // with Right; Top and Bottom keep their sides. Example: 1920 + 2 * 100 =
                        // 2120, so X 500 becomes 1620.
                        rectIntersection.BezierOpePointBottom = new Point((pjScreenWidth + (2.0 * overViewSize)) - backup.BezierOpePointBottom.X, backup.BezierOpePointBottom.Y);
                        rectIntersection.BezierOpePointTop = new Point((pjScreenWidth + (2.0 * overViewSize)) - backup.BezierOpePointTop.X, backup.BezierOpePointTop.Y);
                        rectIntersection.BezierOpePointRight = new Point((pjScreenWidth + (2.0 * overViewSize)) - backup.BezierOpePointLeft.X, backup.BezierOpePointLeft.Y);
                        rectIntersection.BezierOpePointLeft = new Point((pjScreenWidth + (2.0 * overViewSize)) - backup.BezierOpePointRight.X, backup.BezierOpePointRight.Y);
                        if (rectIntersection.Selected)
                        {
                            Point centerPoint = GetCenterPoint(rectIntersection.Rectangle);
                            selectedRectangles.Add(rectIntersection);
                            selectedPoints.Add(centerPoint);
                        }
                    }
                    else
                    {
                        RectIntersection rectIntersection = geoGridRectangles[index];
                        RectIntersection mirror = geoGridRectangles[mirrorIndex];
                        RectIntersection backup = new RectIntersection();
                        backup.Selected = rectIntersection.Selected;
                        backup.IsBezierEnable = rectIntersection.IsBezierEnable;
                        backup.BezierOpePointBottom = rectIntersection.BezierOpePointBottom;
                        backup.BezierOpePointTop = rectIntersection.BezierOpePointTop;
                        backup.BezierOpePointRight = rectIntersection.BezierOpePointRight;
                        backup.BezierOpePointLeft = rectIntersection.BezierOpePointLeft;
                        rectIntersection.Selected = mirror.Selected;
                        if (rectIntersection.Selected)
                        {
                            Point centerPoint = GetCenterPoint(rectIntersection.Rectangle);
                            selectedRectangles.Add(rectIntersection);
                            selectedPoints.Add(centerPoint);
                        }
                        // Same rule as the vertical flip: the canvas shows Ellipse for
                        // Bezier-enabled points and Rectangle for the rest.
                        if (rectIntersection.IsBezierEnable != mirror.IsBezierEnable)
                        {
                            if (mirror.IsBezierEnable)
                            {
                                gridCanvas.RemoveChild(rectIntersection.Rectangle);
                                gridCanvas.AddChild(rectIntersection.Ellipse);
                            }
                            else
                            {
                                gridCanvas.RemoveChild(rectIntersection.Ellipse);
                                gridCanvas.AddChild(rectIntersection.Rectangle);
                            }
                        }
                        rectIntersection.IsBezierEnable = mirror.IsBezierEnable;
                        rectIntersection.BezierOpePointBottom = new Point((pjScreenWidth + (2.0 * overViewSize)) - mirror.BezierOpePointBottom.X, mirror.BezierOpePointBottom.Y);
                        rectIntersection.BezierOpePointTop = new Point((pjScreenWidth + (2.0 * overViewSize)) - mirror.BezierOpePointTop.X, mirror.BezierOpePointTop.Y);
                        rectIntersection.BezierOpePointRight = new Point((pjScreenWidth + (2.0 * overViewSize)) - mirror.BezierOpePointLeft.X, mirror.BezierOpePointLeft.Y);
                        rectIntersection.BezierOpePointLeft = new Point((pjScreenWidth + (2.0 * overViewSize)) - mirror.BezierOpePointRight.X, mirror.BezierOpePointRight.Y);
                        mirror.Selected = backup.Selected;
                        if (mirror.Selected)
                        {
                            Point mirrorCenterPoint = GetCenterPoint(mirror.Rectangle);
                            selectedRectangles.Add(mirror);
                            selectedPoints.Add(mirrorCenterPoint);
                        }
                        if (backup.IsBezierEnable != mirror.IsBezierEnable)
                        {
                            if (backup.IsBezierEnable)
                            {
                                gridCanvas.RemoveChild(mirror.Rectangle);
                                gridCanvas.AddChild(mirror.Ellipse);
                            }
                            else
                            {
                                gridCanvas.RemoveChild(mirror.Ellipse);
                                gridCanvas.AddChild(mirror.Rectangle);
                            }
                        }
                        mirror.IsBezierEnable = backup.IsBezierEnable;
                        mirror.BezierOpePointBottom = new Point((pjScreenWidth + (2.0 * overViewSize)) - backup.BezierOpePointBottom.X, backup.BezierOpePointBottom.Y);
                        mirror.BezierOpePointTop = new Point((pjScreenWidth + (2.0 * overViewSize)) - backup.BezierOpePointTop.X, backup.BezierOpePointTop.Y);
                        mirror.BezierOpePointRight = new Point((pjScreenWidth + (2.0 * overViewSize)) - backup.BezierOpePointLeft.X, backup.BezierOpePointLeft.Y);
                        mirror.BezierOpePointLeft = new Point((pjScreenWidth + (2.0 * overViewSize)) - backup.BezierOpePointRight.X, backup.BezierOpePointRight.Y);
                    }
                }
            }
            // Handles are rebuilt and shown again only for a single remaining selection.
            DeleteBezierOpePoint();
            if (selectedRectangles.Count == 1)
            {
                ShowBezierOpePoint();
            }
        }
        FlipHor();
        ShowCoordinate();
        UndoUtils.Add(new UndoGeoGridFlipH
        {
            OwnerUIParts = this
        });
    }

    /// <summary>
    /// Mirrors the warp settings horizontally and then flips the native grid. Without keystone,
    /// left and right corners swap, horizontal components change sign and vertical ones are kept.
    /// Example: UL_H 5 and UR_H -3 give LTH 3 and RTH -5, each plus 1E-07.
    /// </summary>
    public void FlipHor()
    {
        double temp = 0.0;
        var geoWarpAdjData = GetGeoWarpAdjData();
        // With keystone on, only the keystone Y rotation, X shift and rotation are negated and
        // sent; the corner values are left unchanged.
        if (!_isKeyStone)
        {
            temp = geoWarpAdjData.FourCornerUL_H;
            viewModel.FourCornerLTH = -1.0 * geoWarpAdjData.FourCornerUR_H;
            viewModel.FourCornerLTH += 1E-07;
            viewModel.FourCornerRTH = -1.0 * temp;
            viewModel.FourCornerRTH += 1E-07;
            temp = geoWarpAdjData.FourCornerUL_V;
            viewModel.FourCornerLTV = geoWarpAdjData.FourCornerUR_V;
            viewModel.FourCornerLTV += 1E-07;
            viewModel.FourCornerRTV = temp;
            viewModel.FourCornerRTV += 1E-07;
            temp = geoWarpAdjData.FourCornerBL_H;
            viewModel.FourCornerLBH = -1.0 * geoWarpAdjData.FourCornerBR_H;
            viewModel.FourCornerLBH += 1E-07;
            viewModel.FourCornerRBH = -1.0 * temp;
            viewModel.FourCornerRBH += 1E-07;
            temp = geoWarpAdjData.FourCornerBL_V;
            viewModel.FourCornerLBV = geoWarpAdjData.FourCornerBR_V;
            viewModel.FourCornerLBV += 1E-07;
            viewModel.FourCornerRBV = temp;
            viewModel.FourCornerRBV += 1E-07;
            // Horizontal linearity is negated and cast to int, which truncates toward zero (2.7
            // becomes -2). Pincushion left and right are exchanged and rotation is negated.
            TransferValueMessage<int> linearityMessage = new TransferValueMessage<int>(-1 * (int)geoWarpAdjData.LinearityH);
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(linearityMessage, MessageToken.RefreshFmpGeo4CornerLinearityH);
            temp = geoWarpAdjData.PincushionL;
            TransferValueMessage<int> pincushionLMessage = new TransferValueMessage<int>((int)geoWarpAdjData.PincushionR);
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(pincushionLMessage, MessageToken.RefreshFmpGeo4CornerPincushionL);
            TransferValueMessage<int> pincushionRMessage = new TransferValueMessage<int>((int)temp);
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(pincushionRMessage, MessageToken.RefreshFmpGeo4CornerPincushionR);
            TransferValueMessage<double> rotationMessage = new TransferValueMessage<double>(-1.0 * geoWarpAdjData.FourCornerRotation);
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(rotationMessage, MessageToken.RefreshFmpGeo4CornerRotationFromPanel);
        }
        else
        {
            TransferValueMessage<double> keyStoneHMessage = new TransferValueMessage<double>(-1.0 * geoWarpAdjData.KeyStoneRotationY);
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(keyStoneHMessage, MessageToken.RefreshFmpGeoKeyStoneHK);
            TransferValueMessage<double> keyStoneShiftMessage = new TransferValueMessage<double>(-1.0 * geoWarpAdjData.KeyStoneShiftX);
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(keyStoneShiftMessage, MessageToken.RefreshFmpGeoKeyStoneHB);
            TransferValueMessage<double> keyStoneRotationMessage = new TransferValueMessage<double>(-1.0 * geoWarpAdjData.KeyStoneRotation);
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(keyStoneRotationMessage, MessageToken.RefreshFmpGeoKeyStoneRotationFromPanel);
        }
        // Any mode other than 0 flips the native grid in its multi-point form.
        bool isMulti = _geoAdjMode != 0;
        _gridCalcNative.GridManager_FlipH(_gridCalcHandle, isMulti);
        // Sends the updated warp data after the native flip, in both the keystone and corner
        // cases.
        viewModel.SendGeoWarpData(0, true);
    }
}
