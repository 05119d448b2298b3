/*
 * Gathers the on-screen blend-edge markers into one payload for the projector side. For each of
 * the four edges, in the order left, upper, right, lower, it looks up four tagged anchor points in
 * _anchorPointList and pairs each with two control points read from that edge's Start or End
 * Bezier line. The four resulting point sets, plus an enable flag, become one IIAFmpEdgePointInfo
 * added to an IIAFmpIndividualMarker. The positions are then saved through SavePointsAndLines, and
 * the payload goes to the view model only while edge blending is enabled and markers are shown.
 * UpdateProjectingMarkers does none of this and only raises a flag.
 */
#region Using Directives

using LorviZa.Controls;
using LorviZa.Service;
using System.Linq;
#endregion

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FMPのエッジブレンディングパネル
    /// </summary>
    public partial class FmpEdgeBlendingPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// 投影台形6面マーカー更新
        /// </summary>
        public void UpdateProjectingMarkersIndividual()
        {
            // edgeInfo is the single result object that collects one entry per edge. It is sent
            // only at the end of the method, so an exception from any lookup below means nothing
            // is sent.
            var edgeInfo = new IIAFmpIndividualMarker();
            var markerData = new IIAFmpEdgePointInfo();
            MarkerPointInfo markerPointInfo = new MarkerPointInfo();

            // エッジ左はここの実装
            markerData = new IIAFmpEdgePointInfo();
            // Each edge block sets EdgeType first, so every entry in EdgePointInfoList carries its
            // own edge identity as well as its position in the list.
            markerData.EdgeType = EdgeTypes.Left;

            // Single() throws InvalidOperationException when no anchor or more than one anchor
            // carries this tag. Each of the sixteen tags used in this method must therefore appear
            // exactly once in _anchorPointList before the method is called.
            var anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            // The edge's Enable flag comes from the visibility of the Start1 anchor alone; the
            // visibility of the other three anchors of the edge is not read.
            markerData.Enable = anchorPoint.IsVisibility;
            // Each MarkerPointInfo is built from coordinates read at this moment, giving an anchor
            // plus two neighbouring control points, so the payload reflects the marker layout as
            // it is when the method runs.
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            // For the first anchor of a line, CtrlPoint_1 takes the line's BezierPoint1 and
            // CtrlPoint_2 takes its Point1. For example, BezierPoint1 (10,20) and Point1 (15,40)
            // on _bezierLineLeftStart give MarkerDotStr controls (10,20) then (15,40).
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineLeftStart.BezierPoint1.X,
                Y = _bezierLineLeftStart.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineLeftStart.Point1.X,
                Y = _bezierLineLeftStart.Point1.Y
            };
            // The Start1 anchor with the Start line's first-half control points fills
            // MarkerDotStr. The Start2 anchor below fills MarkerDotEnd from the same line.
            markerData.MarkerDotStr = markerPointInfo;

            // The second anchor of a line uses the opposite pairing: CtrlPoint_1 is Point2 and
            // CtrlPoint_2 is BezierPoint2. With Point2 (15,60) and BezierPoint2 (10,80),
            // MarkerDotEnd gets controls (15,60) then (10,80), so the order mirrors the first
            // anchor.
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineLeftStart.Point2.X,
                Y = _bezierLineLeftStart.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineLeftStart.BezierPoint2.X,
                Y = _bezierLineLeftStart.BezierPoint2.Y
            };
            markerData.MarkerDotEnd = markerPointInfo;

            // End1 and End2 repeat the Start1 and Start2 pattern, but they read from
            // _bezierLineLeftEnd and fill the MarkerSolid pair rather than the MarkerDot pair.
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineLeftEnd.BezierPoint1.X,
                Y = _bezierLineLeftEnd.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineLeftEnd.Point1.X,
                Y = _bezierLineLeftEnd.Point1.Y
            };
            markerData.MarkerSolidStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineLeftEnd.Point2.X,
                Y = _bezierLineLeftEnd.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineLeftEnd.BezierPoint2.X,
                Y = _bezierLineLeftEnd.BezierPoint2.Y
            };
            // At this point all four point sets of the left edge are filled, and the entry is
            // appended as the first element of EdgePointInfoList.
            markerData.MarkerSolidEnd = markerPointInfo;

            // markerData update
            edgeInfo.EdgePointInfoList.Add(markerData);

            // エッジ上はここの実装
            markerData = new IIAFmpEdgePointInfo();
            // The upper edge follows the same tag suffixes, line fields and control-point pairing
            // as the left edge, and it becomes the second list entry.
            markerData.EdgeType = EdgeTypes.Upper;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            // As with the left edge, only UpperStart1's visibility decides whether the upper edge
            // is enabled.
            markerData.Enable = anchorPoint.IsVisibility;
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineUpperStart.BezierPoint1.X,
                Y = _bezierLineUpperStart.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineUpperStart.Point1.X,
                Y = _bezierLineUpperStart.Point1.Y
            };
            markerData.MarkerDotStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineUpperStart.Point2.X,
                Y = _bezierLineUpperStart.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineUpperStart.BezierPoint2.X,
                Y = _bezierLineUpperStart.BezierPoint2.Y
            };
            markerData.MarkerDotEnd = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineUpperEnd.BezierPoint1.X,
                Y = _bezierLineUpperEnd.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineUpperEnd.Point1.X,
                Y = _bezierLineUpperEnd.Point1.Y
            };
            markerData.MarkerSolidStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineUpperEnd.Point2.X,
                Y = _bezierLineUpperEnd.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineUpperEnd.BezierPoint2.X,
                Y = _bezierLineUpperEnd.BezierPoint2.Y
            };
            markerData.MarkerSolidEnd = markerPointInfo;

            // markerData update
            edgeInfo.EdgePointInfoList.Add(markerData);

            // エッジ右はここの実装
            markerData = new IIAFmpEdgePointInfo();
            // The right edge is the third list entry, built from the RightStart and RightEnd tags
            // and the _bezierLineRightStart and _bezierLineRightEnd lines.
            markerData.EdgeType = EdgeTypes.Right;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            // The right edge's enable state likewise depends only on RightStart1.
            markerData.Enable = anchorPoint.IsVisibility;
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineRightStart.BezierPoint1.X,
                Y = _bezierLineRightStart.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineRightStart.Point1.X,
                Y = _bezierLineRightStart.Point1.Y
            };
            markerData.MarkerDotStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineRightStart.Point2.X,
                Y = _bezierLineRightStart.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineRightStart.BezierPoint2.X,
                Y = _bezierLineRightStart.BezierPoint2.Y
            };
            markerData.MarkerDotEnd = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineRightEnd.BezierPoint1.X,
                Y = _bezierLineRightEnd.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineRightEnd.Point1.X,
                Y = _bezierLineRightEnd.Point1.Y
            };
            markerData.MarkerSolidStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineRightEnd.Point2.X,
                Y = _bezierLineRightEnd.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineRightEnd.BezierPoint2.X,
                Y = _bezierLineRightEnd.BezierPoint2.Y
            };
            markerData.MarkerSolidEnd = markerPointInfo;

            // markerData update
            edgeInfo.EdgePointInfoList.Add(markerData);

            // エッジ下はここの実装
            markerData = new IIAFmpEdgePointInfo();
            // The lower edge is the fourth and last entry, so the finished list always holds four
            // entries in the order Left, Upper, Right, Lower.
            markerData.EdgeType = EdgeTypes.Lower;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            // The lower edge's enable state comes from LowerStart1 only.
            markerData.Enable = anchorPoint.IsVisibility;
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineLowerStart.BezierPoint1.X,
                Y = _bezierLineLowerStart.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineLowerStart.Point1.X,
                Y = _bezierLineLowerStart.Point1.Y
            };
            markerData.MarkerDotStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineLowerStart.Point2.X,
                Y = _bezierLineLowerStart.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineLowerStart.BezierPoint2.X,
                Y = _bezierLineLowerStart.BezierPoint2.Y
            };
            markerData.MarkerDotEnd = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineLowerEnd.BezierPoint1.X,
                Y = _bezierLineLowerEnd.BezierPoint1.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineLowerEnd.Point1.X,
                Y = _bezierLineLowerEnd.Point1.Y
            };
            markerData.MarkerSolidStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            markerPointInfo = new MarkerPointInfo();
            markerPointInfo.Anchor = new RmiaPosition2D()
            {
                X = anchorPoint.X,
                Y = anchorPoint.Y
            };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D()
            {
                X = _bezierLineLowerEnd.Point2.X,
                Y = _bezierLineLowerEnd.Point2.Y
            };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D()
            {
                X = _bezierLineLowerEnd.BezierPoint2.X,
                Y = _bezierLineLowerEnd.BezierPoint2.Y
            };
            // The lower edge's MarkerSolidEnd pairs LowerEnd2 with _bezierLineLowerEnd's Point2
            // and BezierPoint2, completing the sixteenth anchor lookup.
            markerData.MarkerSolidEnd = markerPointInfo;

            // markerData update
            edgeInfo.EdgePointInfoList.Add(markerData);

            // マーカー位置を調整用マーカー位置情報に保存
            SavePointsAndLines();

            // 個別マーカー用の情報更新
            if (_ebAdjustData.EbSetting.Enable && _showMarkersFlg)
            {
                // This runs only when the blend setting is enabled and markers are shown;
                // otherwise the built edgeInfo is dropped. SavePointsAndLines runs before this
                // check in every case, so the positions are saved even when nothing is sent.
                _viewModel.SetEBIndividualMarker(edgeInfo);
            }
        }

        /// <summary>
        /// This method only records that the markers need updating. Unlike
        /// UpdateProjectingMarkersIndividual, it reads no anchors, builds no payload and calls
        /// nothing on the view model.
        /// </summary>
        public void UpdateProjectingMarkers()
        {
            // Setting the flag to true repeatedly has the same effect as setting it once.
            _updateMarkerFlag = true;
        }
    }
}
