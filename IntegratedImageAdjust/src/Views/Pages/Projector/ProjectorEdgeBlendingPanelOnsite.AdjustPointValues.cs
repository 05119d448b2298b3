/*
 * Moves the edge-blending adjustment points on the four frame sides (left, upper, right, lower)
 * and copies their positions into the adjustment data. Each point is found by tag string in
 * _anchorPointList. CalcPointListByLineCount maps order positions to point numbers, and stored
 * value arrays are indexed by position, not by number. GetAdjustmentPointsValueForMovePoint pushes
 * stored offsets onto the canvas points, and MoveAdjustmentPoints reads point positions back,
 * measured against a standard anchor. Free-shape dragging fits lines through the selected point's
 * visible neighbours and shifts the hidden points between them, keeping the previous lines in
 * _adjustmentPointsSlope1/2 between calls.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Color = System.Windows.Media.Color;
using Keyboard = System.Windows.Input.Keyboard;
using LorviZa.Controls;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.Common.CommonEnum;

#nullable enable

#endregion

namespace LorviZa.Views.Pages.Projector;

public partial class ProjectorEdgeBlendingPanelOnsite
{
    /// <summary>
    /// Finds the lower point numbered pointIdx, the upper point with the same number, both lower
    /// border anchors, and the neighbours and Bezier lines around the point's position in the order
    /// list, then hands them all to the overload that does the move; its result is returned
    /// unchanged.
    /// </summary>
    private double MidpointMovedForLowerAdjustmentPoint(double variation, int pointIdx)
    {
        // Returning 0 means "nothing moved", which the AllPoints wrappers below read as no change.
        if (_adjustmentPointsLowerLines.Count == 0)
        {
            return 0;
        }

        var leftBlack1 = new AnchorPoint();
        var leftBlack2 = new AnchorPoint();
        var adj = new AnchorPoint();
        var targetaAj = new AnchorPoint();
        // Single throws when a tag is missing or appears more than once, so each of these tags
        // must exist exactly once in _anchorPointList.
        targetaAj = _anchorPointList.Where(o => o.Tag.Equals(($"LowerAdjustment_Points{pointIdx}"))).Single();
        adj = _anchorPointList.Where(o => o.Tag.Equals(($"UpperAdjustment_Points{pointIdx}"))).Single();
        leftBlack1 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();
        leftBlack2 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();

        // pointList is ordered by position; idx is where pointIdx sits in it, and IndexOf gives -1
        // for a number that is not listed, which ends the call with 0.
        var pointList = CalcPointListByLineCount(_adjustmentPointsLowerLines.Count);
        var idx = pointList.IndexOf(pointIdx);
        if (idx < 0)
        {
            return 0;
        }

        var plusAnchorPoint = new AnchorPoint();
        var targetBezierLine = new BezierLine();
        AnchorPoint? minusAnchorPoint = null;
        BezierLine? plusBezierLine = null;
        // Bezier line tags are numbered by position: line _n joins positions n-1 and n. For
        // example, with idx 2 in the middle, plus is pointList[1], target is line _2, minus is
        // pointList[3] and plusBezierLine is line _3. At the first position "plus" is the next
        // point instead, and this branch needs at least two entries in pointList.
        if (idx == 0)
        {
            plusAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"LowerAdjustment_Points{pointList[idx + 1]}")).Single();
            // FirstOrDefault can yield null here, which then replaces the placeholder BezierLine
            // created above.
            targetBezierLine = _adjustmentPointsLowerLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineLowerAdjustmentPoint_{idx + 1}"));
        }
        else if (idx == pointList.Count - 1)
        {
            plusAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"LowerAdjustment_Points{pointList[idx - 1]}")).Single();
            targetBezierLine = _adjustmentPointsLowerLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineLowerAdjustmentPoint_{idx}"));
        }
        else if (idx > 0)
        {
            plusAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"LowerAdjustment_Points{pointList[idx - 1]}")).Single();
            targetBezierLine = _adjustmentPointsLowerLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineLowerAdjustmentPoint_{idx}"));
            minusAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"LowerAdjustment_Points{pointList[idx + 1]}")).Single();
            plusBezierLine = _adjustmentPointsLowerLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineLowerAdjustmentPoint_{idx + 1}"));
        }

        return MidpointMovedForLowerAdjustmentPoint(variation, leftBlack1, leftBlack2, adj, targetaAj, targetBezierLine, plusAnchorPoint, plusBezierLine, minusAnchorPoint);
    }
    /// <summary>
    /// Calls the mover for point numbers 1 through _freeSheepMaxPointNum and returns true if any
    /// call reported a nonzero move. The call sits to the left of ||, so it runs on every pass even
    /// after rel has become true.
    /// </summary>
    private bool MidpointMovedForLeftAdjustmentAllPoints(double variation)
    {
        bool rel = false;
        for (int idx = 0; idx < _freeSheepMaxPointNum; idx++)
        {
            rel = (MidpointMovedForLeftAdjustmentPoint(variation, idx + 1) != 0) || rel;
        }

        return rel;
    }
    /// <summary>
    /// Same loop as the left side, for the upper points.
    /// </summary>
    private bool MidpointMovedForUpperAdjustmentAllPoints(double variation)
    {
        bool rel = false;
        for (int idx = 0; idx < _freeSheepMaxPointNum; idx++)
        {
            rel = (MidpointMovedForUpperAdjustmentPoint(variation, idx + 1) != 0) || rel;
        }
        return rel;
    }
    /// <summary>
    /// Same loop for the right points; the sign of variation is handled by the per-point mover.
    /// </summary>
    private bool MidpointMovedForRightAdjustmentAllPoints(double variation)
    {
        bool rel = false;
        for (int idx = 0; idx < _freeSheepMaxPointNum; idx++)
        {
            rel = (MidpointMovedForRightAdjustmentPoint(variation, idx + 1) != 0) || rel;
        }

        return rel;
    }
    /// <summary>
    /// Same loop for the lower points.
    /// </summary>
    private bool MidpointMovedForLowerAdjustmentAllPoints(double variation)
    {
        bool rel = false;
        for (int idx = 0; idx < _freeSheepMaxPointNum; idx++)
        {
            rel = (MidpointMovedForLowerAdjustmentPoint(variation, idx + 1) != 0) || rel;
        }
        return rel;
    }
    /// <summary>
    /// Applies the offsets stored in _ebAdjustData to the canvas points, side by side, skipping any
    /// side whose Points array is null.
    /// </summary>
    public void GetAdjustmentPointsValueForMovePoint()
    {
        // The list is built from _freeSheepMaxPointNum - 1 lines, the same call
        // MoveAdjustmentPoints uses, so point number n reads from Points[pointList.IndexOf(n)].
        List<int> pointList = CalcPointListByLineCount(_freeSheepMaxPointNum - 1);
        if (_ebAdjustData.BlLocationL.Points != null)
        {
            for (int idx = 0; idx < _freeSheepMaxPointNum; idx++)
            {
                MidpointMovedForLeftAdjustmentPoint(_ebAdjustData.BlLocationL.Points[pointList.IndexOf(idx + 1)], idx + 1);
            }
        }

        if (_ebAdjustData.BlLocationT.Points != null)
        {
            for (int idx = 0; idx < _freeSheepMaxPointNum; idx++)
            {
                MidpointMovedForUpperAdjustmentPoint(_ebAdjustData.BlLocationT.Points[pointList.IndexOf(idx + 1)], idx + 1);
            }
        }

        if (_ebAdjustData.BlLocationR.Points != null)
        {
            for (int idx = 0; idx < _freeSheepMaxPointNum; idx++)
            {
                // Right values are stored as standard minus point (see MoveAdjustmentPoints), so
                // they are negated to become a shift in canvas direction.
                MidpointMovedForRightAdjustmentPoint(-_ebAdjustData.BlLocationR.Points[pointList.IndexOf(idx + 1)], idx + 1);
            }
        }

        if (_ebAdjustData.BlLocationB.Points != null)
        {
            for (int idx = 0; idx < _freeSheepMaxPointNum; idx++)
            {
                // Lower values are negated for the same reason as the right side.
                MidpointMovedForLowerAdjustmentPoint(-_ebAdjustData.BlLocationB.Points[pointList.IndexOf(idx + 1)], idx + 1);
            }
        }
    }
    /// <summary>
    /// Pushes every point on each side by a full zoom-canvas dimension: negative for left and
    /// upper, positive for right and lower. How far the points actually travel is decided by the
    /// per-point movers.
    /// </summary>
    public void ResetMidPoints()
    {
        MidpointMovedForLeftAdjustmentAllPoints(-_zoomCanvas.Width);
        MidpointMovedForUpperAdjustmentAllPoints(-_zoomCanvas.Height);
        MidpointMovedForRightAdjustmentAllPoints(_zoomCanvas.Width);
        MidpointMovedForLowerAdjustmentAllPoints(_zoomCanvas.Height);
    }
    /// <summary>
    /// Writes the current point positions into both _ebAdjustData and the history record.
    /// </summary>
    public void SetAdjustmentPointsValueForEbAdjustData()
    {
        // With no projector object, an exception is created and thrown only so that it can be
        // caught and logged, and the method then returns without writing anything.
        if (_projectorObject is null)
        {
            try
            {
                DebugInfo.GetLocation();
                throw new InvalidOperationException(DebugInfo.FormatMessage("_projectorObject is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
            return;
        }

        // This must come before the MoveAdjustmentPoints calls, because they write into
        // edgeBlendBLDataHistory. The first entry of PjadjustDataList is taken and cast to
        // PjEdgeBlendingAdjustData.
        edgeBlendBLDataHistory = (PjEdgeBlendingAdjustData)_projectorObject.AdjustInfo.PjEbHistory.PjadjustDataList[0];

        MoveAdjustmentPoints(EdgeBlendingFrameType.LeftFrame, "Left");
        MoveAdjustmentPoints(EdgeBlendingFrameType.UpperFrame, "Upper");
        MoveAdjustmentPoints(EdgeBlendingFrameType.RightFrame, "Right");
        MoveAdjustmentPoints(EdgeBlendingFrameType.LowerFrame, "Lower");
    }
    /// <summary>
    /// orientation must be the tag prefix that matches frameType ("Left" for LeftFrame, and so on).
    /// The standard anchor is looked up before the switch, so an unknown frameType still needs that
    /// tag to exist.
    /// </summary>
    public void MoveAdjustmentPoints(EdgeBlendingFrameType frameType, string orientation)
    {
        List<int> pointList = CalcPointListByLineCount(_freeSheepMaxPointNum - 1);
        var adj = _anchorPointList.Where(o => o.Tag.Equals(($"{orientation}Adjustment_Standard"))).Single();
        switch (frameType)
        {
            default:
                return;

            // Left and upper store point minus standard; right and lower store standard minus
            // point. For example, a left point at X=120 with the standard at X=100 stores 20, and
            // a right point at X=880 with the standard at X=900 also stores 20.
            case EdgeBlendingFrameType.LeftFrame:
                for (int i = 0; i < _freeSheepMaxPointNum; i++)
                {
                    var encodedPoint = _anchorPointList.Where(o => o.Tag.Equals(($"{orientation}Adjustment_Points{i + 1}"))).Single();
                    if (encodedPoint != null)
                    {
                        _ebAdjustData.BlLocationL.Points[pointList.IndexOf(i + 1)] = encodedPoint.X - (adj.X);
                        // When geometry is shown, only the array picked by GeometryChecked (linked
                        // Points or PointsUnLink) is updated in the history; otherwise both arrays
                        // get the same value.
                        if (IsShowGeometry)
                        {
                            if (GeometryChecked)
                            {
                                edgeBlendBLDataHistory.BlLocationL.Points[pointList.IndexOf(i + 1)] = encodedPoint.X - (adj.X);
                            }
                            else
                            {
                                edgeBlendBLDataHistory.BlLocationL.PointsUnLink[pointList.IndexOf(i + 1)] = encodedPoint.X - (adj.X);
                            }
                        }
                        else
                        {
                            edgeBlendBLDataHistory.BlLocationL.Points[pointList.IndexOf(i + 1)] = encodedPoint.X - (adj.X);
                            edgeBlendBLDataHistory.BlLocationL.PointsUnLink[pointList.IndexOf(i + 1)] = encodedPoint.X - (adj.X);
                        }
                    }
                }

                break;

            case EdgeBlendingFrameType.UpperFrame:
                for (int i = 0; i < _freeSheepMaxPointNum; i++)
                {
                    var encodedPoint = _anchorPointList.Where(o => o.Tag.Equals(($"{orientation}Adjustment_Points{i + 1}"))).Single();
                    if (encodedPoint != null)
                    {
                        // Upper uses Y offsets from the standard anchor, with the same history
                        // rules as the left side.
                        _ebAdjustData.BlLocationT.Points[pointList.IndexOf(i + 1)] = encodedPoint.Y - (adj.Y);
                        if (IsShowGeometry)
                        {
                            if (GeometryChecked)
                            {
                                edgeBlendBLDataHistory.BlLocationT.Points[pointList.IndexOf(i + 1)] = encodedPoint.Y - (adj.Y);
                            }
                            else
                            {
                                edgeBlendBLDataHistory.BlLocationT.PointsUnLink[pointList.IndexOf(i + 1)] = encodedPoint.Y - (adj.Y);
                            }
                        }
                        else
                        {
                            edgeBlendBLDataHistory.BlLocationT.Points[pointList.IndexOf(i + 1)] = encodedPoint.Y - (adj.Y);
                            edgeBlendBLDataHistory.BlLocationT.PointsUnLink[pointList.IndexOf(i + 1)] = encodedPoint.Y - (adj.Y);
                        }
                    }
                }

                break;

            case EdgeBlendingFrameType.RightFrame:
                for (int i = 0; i < _freeSheepMaxPointNum; i++)
                {
                    var encodedPoint = _anchorPointList.Where(o => o.Tag.Equals(($"{orientation}Adjustment_Points{i + 1}"))).Single();
                    if (encodedPoint != null)
                    {
                        // Reversed subtraction, so the stored value grows as the point moves left,
                        // away from the standard X.
                        _ebAdjustData.BlLocationR.Points[pointList.IndexOf(i + 1)] = adj.X - encodedPoint.X;
                        if (IsShowGeometry)
                        {
                            if (GeometryChecked)
                            {
                                edgeBlendBLDataHistory.BlLocationR.Points[pointList.IndexOf(i + 1)] = adj.X - encodedPoint.X;
                            }
                            else
                            {
                                edgeBlendBLDataHistory.BlLocationR.PointsUnLink[pointList.IndexOf(i + 1)] = adj.X - encodedPoint.X;
                            }
                        }
                        else
                        {
                            edgeBlendBLDataHistory.BlLocationR.Points[pointList.IndexOf(i + 1)] = adj.X - encodedPoint.X;
                            edgeBlendBLDataHistory.BlLocationR.PointsUnLink[pointList.IndexOf(i + 1)] = adj.X - encodedPoint.X;
                        }
                    }
                }

                break;

            case EdgeBlendingFrameType.LowerFrame:
                for (int i = 0; i < _freeSheepMaxPointNum; i++)
                {
                    var encodedPoint = _anchorPointList.Where(o => o.Tag.Equals(($"{orientation}Adjustment_Points{i + 1}"))).Single();
                    if (encodedPoint != null)
                    {
                        // Reversed subtraction on Y, so the stored value grows as the point moves
                        // up from the standard Y.
                        _ebAdjustData.BlLocationB.Points[pointList.IndexOf(i + 1)] = adj.Y - encodedPoint.Y;
                        if (IsShowGeometry)
                        {
                            if (GeometryChecked)
                            {
                                edgeBlendBLDataHistory.BlLocationB.Points[pointList.IndexOf(i + 1)] = adj.Y - encodedPoint.Y;
                            }
                            else
                            {
                                edgeBlendBLDataHistory.BlLocationB.PointsUnLink[pointList.IndexOf(i + 1)] = adj.Y - encodedPoint.Y;
                            }
                        }
                        else
                        {
                            edgeBlendBLDataHistory.BlLocationB.Points[pointList.IndexOf(i + 1)] = adj.Y - encodedPoint.Y;
                            edgeBlendBLDataHistory.BlLocationB.PointsUnLink[pointList.IndexOf(i + 1)] = adj.Y - encodedPoint.Y;
                        }
                    }
                }

                break;
        }
    }
    /// <summary>
    /// Unlike ResetMidPoints, these single-side resets use _canvas rather than _zoomCanvas for the
    /// shift size.
    /// </summary>
    public void ResetAdjustmentLeftPoints()
    {
        MidpointMovedForLeftAdjustmentAllPoints(-_canvas.Width);
    }
    public void ResetAdjustmentUpperPoints()
    {
        MidpointMovedForUpperAdjustmentAllPoints(-_canvas.Height);
    }
    public void ResetAdjustmentRightPoints()
    {
        MidpointMovedForRightAdjustmentAllPoints(_canvas.Width);
    }
    public void ResetAdjustmentLowerPoints()
    {
        MidpointMovedForLowerAdjustmentAllPoints(_canvas.Height);
    }
    /// <summary>
    /// The tag prefix comes from the enum name minus "Frame" (LeftFrame gives "Left"). The returned
    /// array is in position order, so ret[k] holds point number pointList[k].
    /// </summary>
    private AnchorPoint[] GetAdjustmentPoint(EdgeBlendingFrameType frameType)
    {
        var direction = frameType.ToString().Replace("Frame", "");
        var ret = new AnchorPoint[_freeSheepMaxPointNum];
        List<int> pointList = CalcPointListByLineCount(_freeSheepMaxPointNum - 1);
        for (int i = 0; i < _freeSheepMaxPointNum; i++)
        {
            var point = _anchorPointList.Where(o => o.Tag.Equals(($"{direction}Adjustment_Points{i + 1}"))).Single();
            if (point != null)
            {
                ret[pointList.IndexOf(i + 1)] = point;
            }
        }
        return ret;
    }
    /// <summary>
    /// Gives slope k and intercept b of y = kx + b through the two points; for example, (0,10) and
    /// (10,30) give k=2, b=10. Vertical and horizontal segments both return (0,0), which the
    /// callers treat as "no line" and replace with a neighbour's coordinate.
    /// </summary>
    private (double k, double b) GetLineSlope(System.Windows.Point p1, System.Windows.Point p2)
    {
        double dx = p2.X - p1.X;
        double dy = p2.Y - p1.Y;
        if (dx == 0 || dy == 0)
            return (0, 0);
        double k = dy / dx;
        double b = p1.Y - k * p1.X;
        return (k, b);
    }
    /// <summary>
    /// Gathers the visible points in order. minAdjIdx is the selected point's index in the full
    /// array (the last one wins if several are selected), and adjCountIdx is its index among the
    /// visible points. It stays 0 when the selected point is not visible.
    /// </summary>
    private (int minAdjIdx, (double k, double b) slope1, (double k, double b) slope2) GetSlope(AnchorPoint[] adjustmentPoints)
    {
        var adjList = new List<AnchorPoint>();
        var minAdjIdx = 0;
        var adjCountIdx = 0;
        for (int i = 0; i < adjustmentPoints.Length; i++)
        {
            if (adjustmentPoints[i].IsVisibility)
            {
                adjList.Add(adjustmentPoints[i]);
            }
            if (adjustmentPoints[i].IsSelected)
            {
                minAdjIdx = i;
            }
        }
        if (adjList.Count > 0)
        {
            for (int i = 0; i < adjList.Count; i++)
            {
                if (adjList[i].IsSelected)
                {
                    adjCountIdx = i;
                }
            }
        }
        // Slope1 is the line from the previous visible point to the selected one, and slope2 the
        // line to the next visible point. For example, with visibility [T,F,T,F,T] and index 2
        // selected, slope1 joins indexes 0 and 2 and slope2 joins indexes 2 and 4.
        var adjustmentPointsSlope1 = ((double)0, (double)0);
        var adjustmentPointsSlope2 = ((double)0, (double)0);
        if (adjCountIdx - 1 >= 0)
        {
            // _slopePoint1/_slopePoint2 are only overwritten when the neighbour exists, so
            // otherwise they keep earlier values that the fallbacks in
            // MoveAdjustmentPointsForFreeShapType may read.
            _slopePoint1 = adjList[adjCountIdx - 1];
            adjustmentPointsSlope1 = GetLineSlope(new System.Windows.Point(adjList[adjCountIdx - 1].X, adjList[adjCountIdx - 1].Y), new System.Windows.Point(adjList[adjCountIdx].X, adjList[adjCountIdx].Y));
        }
        if (adjCountIdx + 1 < adjList.Count)
        {
            _slopePoint2 = adjList[adjCountIdx + 1];
            adjustmentPointsSlope2 = GetLineSlope(new System.Windows.Point(adjList[adjCountIdx].X, adjList[adjCountIdx].Y), new System.Windows.Point(adjList[adjCountIdx + 1].X, adjList[adjCountIdx + 1].Y));
        }
        return (minAdjIdx, adjustmentPointsSlope1, adjustmentPointsSlope2);
    }
    /// <summary>
    /// Walks out from the selected index in both directions across hidden points, stopping at the
    /// first visible one. Each hidden point is moved by how far the segment line through it shifted
    /// between the previous call's line and the current one.
    /// </summary>
    private void MoveAdjustmentPointsForFreeShapType(EdgeBlendingFrameType frameType)
    {
        AnchorPoint[] adjustmentPointList = GetAdjustmentPoint(frameType);
        double leftSide = 0;
        double rightSide = 0;
        double variation = 0;
        (int minAdjIdx, (double k, double b) slope1, (double k, double b) slope2) = GetSlope(adjustmentPointList);
        // The backward walk stops at i > 0, so index 0 is never shifted here. The selected index
        // itself is skipped by the check below.
        for (int i = minAdjIdx; i > 0; i--)
        {
            if (minAdjIdx != i)
            {
                if (adjustmentPointList[i].IsVisibility)
                {
                    break;
                }
                // Left and right sides measure the shift in X by solving x = (y - b) / k at the
                // point's Y. For example, with the old k=2, b=0, the new k=1, b=0 and Y=40:
                // leftSide=20, rightSide=40, variation=20.
                if (frameType == EdgeBlendingFrameType.LeftFrame || frameType == EdgeBlendingFrameType.RightFrame)
                {
                    // A (0,0) slope means GetLineSlope found a vertical or horizontal segment, so
                    // the neighbour's X is used instead of solving the line.
                    if (_adjustmentPointsSlope1.Item1 == 0 && _adjustmentPointsSlope1.Item2 == 0)
                    {
                        leftSide = _slopePoint1.X;
                    }
                    else
                    {
                        leftSide = (adjustmentPointList[i].Y - _adjustmentPointsSlope1.Item2) / _adjustmentPointsSlope1.Item1;
                    }
                    if (slope1.Item1 == 0 && slope1.Item2 == 0)
                    {
                        rightSide = _slopePoint1.X;
                    }
                    else
                    {
                        rightSide = (adjustmentPointList[i].Y - slope1.b) / slope1.k;
                    }
                    variation = rightSide - leftSide;
                }
                else
                {
                    if (_adjustmentPointsSlope1.Item1 == 0 && _adjustmentPointsSlope1.Item2 == 0)
                    {
                        leftSide = _slopePoint1.Y;
                    }
                    else
                    {
                        leftSide = (adjustmentPointList[i].X * _adjustmentPointsSlope1.Item1) + _adjustmentPointsSlope1.Item2;
                    }
                    if (slope1.Item1 == 0 && slope1.Item2 == 0)
                    {
                        rightSide = _slopePoint1.Y;
                    }
                    else
                    {
                        rightSide = (adjustmentPointList[i].X * slope1.k) + slope1.b;
                    }
                    variation = rightSide - leftSide;
                }
                MoveAdjustmentPointForIndex(i, variation, frameType);
            }
        }
        // The forward walk uses slope2 and _slopePoint2 against the line stored from the previous
        // call, in the same way as the backward walk.
        for (int i = minAdjIdx; i < adjustmentPointList.Length; i++)
        {
            if (minAdjIdx != i)
            {
                if (adjustmentPointList[i].IsVisibility)
                {
                    break;
                }
                if (frameType == EdgeBlendingFrameType.LeftFrame || frameType == EdgeBlendingFrameType.RightFrame)
                {
                    if (_adjustmentPointsSlope2.Item1 == 0 && _adjustmentPointsSlope2.Item2 == 0)
                    {
                        leftSide = _slopePoint2.X;
                    }
                    else
                    {
                        leftSide = (adjustmentPointList[i].Y - _adjustmentPointsSlope2.Item2) / _adjustmentPointsSlope2.Item1;
                    }
                    if (slope2.Item1 == 0 && slope2.Item2 == 0)
                    {
                        rightSide = _slopePoint2.X;
                    }
                    else
                    {
                        rightSide = (adjustmentPointList[i].Y - slope2.b) / slope2.k;
                    }
                    variation = rightSide - leftSide;
                }
                else
                {
                    if (_adjustmentPointsSlope2.Item1 == 0 && _adjustmentPointsSlope2.Item2 == 0)
                    {
                        leftSide = _slopePoint2.Y;
                    }
                    else
                    {
                        leftSide = (adjustmentPointList[i].X * _adjustmentPointsSlope2.Item1) + _adjustmentPointsSlope2.Item2;
                    }
                    if (slope2.Item1 == 0 && slope2.Item2 == 0)
                    {
                        rightSide = _slopePoint2.Y;
                    }
                    else
                    {
                        rightSide = (adjustmentPointList[i].X * slope2.k) + slope2.b;
                    }
                    variation = rightSide - leftSide;
                }
                MoveAdjustmentPointForIndex(i, variation, frameType);
            }
        }
        // The new lines are saved only after both walks, because the walks need the previous
        // call's lines as their starting reference.
        _adjustmentPointsSlope2 = slope2;
        _adjustmentPointsSlope1 = slope1;
    }
    /// <summary>
    /// Free-shape code works in positions, while the movers take point numbers, so position i is
    /// turned into pointList[i] before dispatching by side.
    /// </summary>
    private void MoveAdjustmentPointForIndex(int i, double variation, EdgeBlendingFrameType frameType)
    {
        List<int> pointList = CalcPointListByLineCount(_freeSheepMaxPointNum - 1);
        switch (frameType)
        {
            default:
                return;

            case EdgeBlendingFrameType.LeftFrame:
                MidpointMovedForLeftAdjustmentPoint(variation, pointList[i]);
                break;

            case EdgeBlendingFrameType.UpperFrame:
                MidpointMovedForUpperAdjustmentPoint(variation, pointList[i]);
                break;

            case EdgeBlendingFrameType.RightFrame:
                MidpointMovedForRightAdjustmentPoint(variation, pointList[i]);
                break;

            case EdgeBlendingFrameType.LowerFrame:
                MidpointMovedForLowerAdjustmentPoint(variation, pointList[i]);
                break;
        }
    }
}
