/*
 * Packs the anchor points and Bezier handles of four screen edges into one individual-marker
 * message and passes it to the view model, or only raises a flag asking for a marker update.
 * UpdateProjectingMarkersIndividual reads the shared _anchorPointList and eight _bezierLine
 * fields. It fills one entry each for the Left, Upper, Right and Lower edges, in that order, and
 * then calls SavePointsAndLines. The message reaches SetEBIndividualMarker only while edge
 * blending is enabled in _ebAdjustData and _showMarkersFlg is set. UpdateProjectingMarkers sends
 * nothing and only sets _updateMarkerFlag.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    public partial class Fmp3DSimEdgeBlendingPanel
    {
        /// <summary>
        /// Builds a new message from the current positions on every call. Each edge uses four
        /// tagged anchors: Start1 and Start2 pair with that edge's Start Bezier line, and End1 and
        /// End2 pair with its End line.
        /// </summary>
        public void UpdateProjectingMarkersIndividual()
        {
            // msg ends up with exactly four edge entries. The code calls Add on EdgePointInfoList
            // without creating the list, so the message type has to supply a non-null list.
            IIAFmpIndividualMarker msg = new();
            IIAFmpEdgePointInfo data = new();
            MarkerPointInfo markerPointInfo = new();
            // Each edge block assigns a new data object, and each marker assigns a new
            // markerPointInfo, so no two entries share an object.
            data = new();
            data.EdgeType = EdgeTypes.Left;
            // Single throws InvalidOperationException if no anchor, or more than one anchor,
            // carries the tag. _anchorPointList must therefore hold each of the sixteen tags (four
            // edges times Start1, Start2, End1, End2) exactly once before this runs.
            AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.LeftStart1))).Single();
            // The edge's Enable flag comes only from the LeftStart1 anchor's visibility. The
            // visibility of the other three left anchors has no effect on it.
            data.Enable = anchorPoint.IsVisibility;
            markerPointInfo = new();
            // The message gets new RmiaPosition2D objects built from the current X and Y, not the
            // anchor object itself.
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            // The first Start anchor takes BezierPoint1 as CtrlPoint_1 and Point1 as CtrlPoint_2.
            // Example: BezierPoint1 at (10, 40) and Point1 at (30, 40) give CtrlPoint_1 (10, 40)
            // and CtrlPoint_2 (30, 40).
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineLeftStart.BezierPoint1.X,
                Y = _bezierLineLeftStart.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineLeftStart.Point1.X,
                Y = _bezierLineLeftStart.Point1.Y
            };
            // MarkerDotStr holds the LeftStart1 anchor with the first pair of points of
            // _bezierLineLeftStart.
            data.MarkerDotStr = markerPointInfo;
            // Same tag lookup as above. A missing or duplicated LeftStart2 tag throws here, after
            // the first marker has already been built.
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.LeftStart2))).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            // The second Start anchor takes the other pair of the same line in mirrored order,
            // Point2 then BezierPoint2. The BezierPoint handle therefore lands in CtrlPoint_1 for
            // the Start1 marker and in CtrlPoint_2 for the Start2 marker.
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineLeftStart.Point2.X,
                Y = _bezierLineLeftStart.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineLeftStart.BezierPoint2.X,
                Y = _bezierLineLeftStart.BezierPoint2.Y
            };
            // MarkerDotEnd completes the pair of dot markers that come from the Start line.
            data.MarkerDotEnd = markerPointInfo;
            // The End anchors repeat the Start pattern against _bezierLineLeftEnd and fill the
            // Solid markers instead of the Dot markers.
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.LeftEnd1))).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            // As for LeftStart1: BezierPoint1 goes first, then Point1, now taken from the End
            // line.
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineLeftEnd.BezierPoint1.X,
                Y = _bezierLineLeftEnd.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineLeftEnd.Point1.X,
                Y = _bezierLineLeftEnd.Point1.Y
            };
            // MarkerSolidStr holds the LeftEnd1 anchor with the first pair of points of the End
            // line.
            data.MarkerSolidStr = markerPointInfo;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.LeftEnd2))).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            // Mirrored order again: Point2 becomes CtrlPoint_1 and BezierPoint2 becomes
            // CtrlPoint_2.
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineLeftEnd.Point2.X,
                Y = _bezierLineLeftEnd.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineLeftEnd.BezierPoint2.X,
                Y = _bezierLineLeftEnd.BezierPoint2.Y
            };
            data.MarkerSolidEnd = markerPointInfo;
            // The Left entry is added first. The receiver gets the edges in the fixed order Left,
            // Upper, Right, Lower, each also labelled by its EdgeType.
            msg.EdgePointInfoList.Add(data);

            // The Upper block repeats the Left block exactly. It differs only in the tag prefix
            // and in reading _bezierLineUpperStart and _bezierLineUpperEnd.
            data = new();
            data.EdgeType = EdgeTypes.Upper;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.UpperStart1))).Single();
            // Enable again depends only on the Start1 anchor of this edge.
            data.Enable = anchorPoint.IsVisibility;
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineUpperStart.BezierPoint1.X,
                Y = _bezierLineUpperStart.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineUpperStart.Point1.X,
                Y = _bezierLineUpperStart.Point1.Y
            };
            data.MarkerDotStr = markerPointInfo;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.UpperStart2))).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineUpperStart.Point2.X,
                Y = _bezierLineUpperStart.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineUpperStart.BezierPoint2.X,
                Y = _bezierLineUpperStart.BezierPoint2.Y
            };
            data.MarkerDotEnd = markerPointInfo;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.UpperEnd1))).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineUpperEnd.BezierPoint1.X,
                Y = _bezierLineUpperEnd.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineUpperEnd.Point1.X,
                Y = _bezierLineUpperEnd.Point1.Y
            };
            data.MarkerSolidStr = markerPointInfo;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.UpperEnd2))).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineUpperEnd.Point2.X,
                Y = _bezierLineUpperEnd.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineUpperEnd.BezierPoint2.X,
                Y = _bezierLineUpperEnd.BezierPoint2.Y
            };
            data.MarkerSolidEnd = markerPointInfo;
            msg.EdgePointInfoList.Add(data);

            // Right edge: same four markers, read from the Right tags and the two Right Bezier
            // lines.
            data = new();
            data.EdgeType = EdgeTypes.Right;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.RightStart1))).Single();
            // Only the RightStart1 visibility decides whether this edge is enabled.
            data.Enable = anchorPoint.IsVisibility;
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineRightStart.BezierPoint1.X,
                Y = _bezierLineRightStart.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineRightStart.Point1.X,
                Y = _bezierLineRightStart.Point1.Y
            };
            data.MarkerDotStr = markerPointInfo;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.RightStart2))).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineRightStart.Point2.X,
                Y = _bezierLineRightStart.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineRightStart.BezierPoint2.X,
                Y = _bezierLineRightStart.BezierPoint2.Y
            };
            data.MarkerDotEnd = markerPointInfo;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.RightEnd1))).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineRightEnd.BezierPoint1.X,
                Y = _bezierLineRightEnd.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineRightEnd.Point1.X,
                Y = _bezierLineRightEnd.Point1.Y
            };
            data.MarkerSolidStr = markerPointInfo;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.RightEnd2))).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineRightEnd.Point2.X,
                Y = _bezierLineRightEnd.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineRightEnd.BezierPoint2.X,
                Y = _bezierLineRightEnd.BezierPoint2.Y
            };
            data.MarkerSolidEnd = markerPointInfo;
            msg.EdgePointInfoList.Add(data);

            // Lower edge, the last of the four. It is built the same way from the Lower tags and
            // lines.
            data = new();
            data.EdgeType = EdgeTypes.Lower;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.LowerStart1))).Single();
            // Only the LowerStart1 visibility decides whether this edge is enabled.
            data.Enable = anchorPoint.IsVisibility;
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineLowerStart.BezierPoint1.X,
                Y = _bezierLineLowerStart.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineLowerStart.Point1.X,
                Y = _bezierLineLowerStart.Point1.Y
            };
            data.MarkerDotStr = markerPointInfo;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.LowerStart2))).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineLowerStart.Point2.X,
                Y = _bezierLineLowerStart.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineLowerStart.BezierPoint2.X,
                Y = _bezierLineLowerStart.BezierPoint2.Y
            };
            data.MarkerDotEnd = markerPointInfo;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.LowerEnd1))).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineLowerEnd.BezierPoint1.X,
                Y = _bezierLineLowerEnd.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineLowerEnd.Point1.X,
                Y = _bezierLineLowerEnd.Point1.Y
            };
            data.MarkerSolidStr = markerPointInfo;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals(nameof(PointTag.LowerEnd2))).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D
            {
                X = _bezierLineLowerEnd.Point2.X,
                Y = _bezierLineLowerEnd.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D
            {
                X = _bezierLineLowerEnd.BezierPoint2.X,
                Y = _bezierLineLowerEnd.BezierPoint2.Y
            };
            data.MarkerSolidEnd = markerPointInfo;
            // After this Add, msg holds all four edges. Any exception from a tag lookup above
            // stops the method before SavePointsAndLines and the send.
            msg.EdgePointInfoList.Add(data);

            // SavePointsAndLines runs on every call that gets this far, after all positions have
            // been read and whether or not the message is sent below.
            SavePointsAndLines();

            // Both conditions must hold. If edge blending is disabled in _ebAdjustData.EbSetting,
            // or _showMarkersFlg is cleared, the built message is simply dropped.
            if (_ebAdjustData.EbSetting.Enable && _showMarkersFlg)
            {
                // The view-model method is named by a string rather than called directly, so the
                // compiler does not catch a rename of SetEBIndividualMarker. The message is passed
                // as the only argument.
                Utilities.Utilities.InvokeMethod(_viewModel, "SetEBIndividualMarker", new object[] { msg });
            }
        }
        /// <summary>
        /// Unlike UpdateProjectingMarkersIndividual, this method neither reads positions nor sends
        /// a message. It only records that the markers need an update.
        /// </summary>
        public void UpdateProjectingMarkers()
        {
            // Repeated calls only set the same boolean again, so they add up to at most one
            // pending request.
            _updateMarkerFlag = true;
        }
    }
}
