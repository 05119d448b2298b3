/*
 * Gathers the edge-blending marker geometry shown on this page into one marker message and passes
 * it to the view model. UpdateProjectingMarkersIndividual reads the tagged anchor points from
 * _anchorPointList and the control points of eight Bezier line fields (a Start and an End line per
 * edge). It builds one edge entry per edge in the order left, upper, right, lower. It sends the
 * result only while edge blending is enabled and markers are shown. UpdateProjectingMarkers sends
 * nothing and only sets a flag.
 */
using CommunityToolkit.Mvvm.Input;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Projector;
using System;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using System.Runtime.CompilerServices;
using LorviZa.Controls;
using System.Windows.Threading;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorEdgeBlendingPanelOnsite.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : UiPage
    {
        /// <summary>
        /// Builds a snapshot of all sixteen marker points, four per edge, with two Bezier control
        /// points each, and hands it to the view model in a single call. Every tag looked up must
        /// match exactly one anchor in _anchorPointList, because Single() throws
        /// InvalidOperationException on zero or several matches. A missing or duplicated tag
        /// therefore aborts the method before anything is sent.
        /// </summary>
        public void UpdateProjectingMarkersIndividual()
        {
            // This one message object collects all four edges. Its EdgePointInfoList receives
            // entries in the fixed order Left, Upper, Right, Lower, so any consumer that indexes
            // the list depends on that order.
            IIAFmpIndividualMarker iia_individual_marker = new IIAFmpIndividualMarker();

            // 左端マーカー
            IIAFmpEdgePointInfo iia_edge_point = new IIAFmpEdgePointInfo();
            MarkerPointInfo markerpoint = new MarkerPointInfo();
            RmiaPosition2D anchor = new RmiaPosition2D();
            iia_edge_point = new IIAFmpEdgePointInfo();
            // Each edge entry carries four markers. MarkerDotStr and MarkerDotEnd come from the
            // Start pair of anchors, and MarkerSolidStr and MarkerSolidEnd come from the End pair.
            iia_edge_point.EdgeType = EdgeTypes.Left;

            // 左始点1(白色)
            AnchorPoint shape_bezier_point_11 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            // The edge's Enable follows only the visibility of its first start anchor. The
            // visibility of the other three anchors on this edge is never read.
            iia_edge_point.Enable = shape_bezier_point_11.IsVisibility;
            markerpoint = new MarkerPointInfo();
            // The coordinates are copied into a new RmiaPosition2D, so the message holds the
            // values as of this call rather than following later changes to the anchor.
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_11.X, Y = shape_bezier_point_11.Y };
            // For the "1" anchor of a pair, CtrlPoint_1 is the line's BezierPoint1 and CtrlPoint_2
            // is its Point1. One Bezier line field thus supplies the control points for both
            // anchors of a pair, with BezierPoint1/Point1 going to the first anchor and
            // Point2/BezierPoint2 to the second.
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLeftStart.BezierPoint1.X, Y = _bezierLineLeftStart.BezierPoint1.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLeftStart.Point1.X, Y = _bezierLineLeftStart.Point1.Y };
            iia_edge_point.MarkerDotStr = markerpoint;

            // 左始点2(黄色)
            AnchorPoint shape_bezier_point_12 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_12.X, Y = shape_bezier_point_12.Y };
            // For the "2" anchor the pattern is reversed: the plain Point2 comes first and
            // BezierPoint2 second. Swapping these two would exchange the control points of the
            // second anchor.
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLeftStart.Point2.X, Y = _bezierLineLeftStart.Point2.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLeftStart.BezierPoint2.X, Y = _bezierLineLeftStart.BezierPoint2.Y };
            iia_edge_point.MarkerDotEnd = markerpoint;

            // 左終端1(白色)
            AnchorPoint shape_bezier_point_21 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_21.X, Y = shape_bezier_point_21.Y };
            // The End pair repeats the Start pattern exactly, but reads _bezierLineLeftEnd instead
            // of _bezierLineLeftStart.
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLeftEnd.BezierPoint1.X, Y = _bezierLineLeftEnd.BezierPoint1.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLeftEnd.Point1.X, Y = _bezierLineLeftEnd.Point1.Y };
            iia_edge_point.MarkerSolidStr = markerpoint;

            // 左終端2(黄色)
            AnchorPoint shape_bezier_point_22 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_22.X, Y = shape_bezier_point_22.Y };
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLeftEnd.Point2.X, Y = _bezierLineLeftEnd.Point2.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLeftEnd.BezierPoint2.X, Y = _bezierLineLeftEnd.BezierPoint2.Y };
            iia_edge_point.MarkerSolidEnd = markerpoint;
            // EdgePointInfoの格納
            iia_individual_marker.EdgePointInfoList.Add(iia_edge_point);

            // 上端マーカー
            iia_edge_point = new IIAFmpEdgePointInfo();
            // Starts the second entry of the list. The same four-anchor layout and control-point
            // pattern apply, using the Upper tags and the Upper Bezier lines.
            iia_edge_point.EdgeType = EdgeTypes.Upper;

            // 上始点1(白色)
            AnchorPoint shape_bezier_point_31 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            // As on the left edge, only UpperStart1 decides whether the upper edge is enabled.
            iia_edge_point.Enable = shape_bezier_point_31.IsVisibility;
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_31.X, Y = shape_bezier_point_31.Y };
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineUpperStart.BezierPoint1.X, Y = _bezierLineUpperStart.BezierPoint1.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineUpperStart.Point1.X, Y = _bezierLineUpperStart.Point1.Y };
            iia_edge_point.MarkerDotStr = markerpoint;

            // 上始点2(黄色)
            AnchorPoint shape_bezier_point_32 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_32.X, Y = shape_bezier_point_32.Y };
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineUpperStart.Point2.X, Y = _bezierLineUpperStart.Point2.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineUpperStart.BezierPoint2.X, Y = _bezierLineUpperStart.BezierPoint2.Y };
            iia_edge_point.MarkerDotEnd = markerpoint;

            // 上終端1(白色)
            AnchorPoint shape_bezier_point_41 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_41.X, Y = shape_bezier_point_41.Y };
            // Same End-pair pattern as the left edge: BezierPoint1 and Point1 of
            // _bezierLineUpperEnd go to the first anchor.
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineUpperEnd.BezierPoint1.X, Y = _bezierLineUpperEnd.BezierPoint1.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineUpperEnd.Point1.X, Y = _bezierLineUpperEnd.Point1.Y };
            iia_edge_point.MarkerSolidStr = markerpoint;

            // 上終端2(黄色)
            AnchorPoint shape_bezier_point_42 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_42.X, Y = shape_bezier_point_42.Y };
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineUpperEnd.Point2.X, Y = _bezierLineUpperEnd.Point2.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineUpperEnd.BezierPoint2.X, Y = _bezierLineUpperEnd.BezierPoint2.Y };
            iia_edge_point.MarkerSolidEnd = markerpoint;

            // EdgePointInfoの格納
            iia_individual_marker.EdgePointInfoList.Add(iia_edge_point);

            // 右端マーカー
            iia_edge_point = new IIAFmpEdgePointInfo();
            // Third entry of the list. It reads the Right tags and
            // _bezierLineRightStart/_bezierLineRightEnd.
            iia_edge_point.EdgeType = EdgeTypes.Right;

            // 右始点1(白色)
            AnchorPoint shape_bezier_point_51 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            // Only RightStart1 decides whether the right edge is enabled.
            iia_edge_point.Enable = shape_bezier_point_51.IsVisibility;
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_51.X, Y = shape_bezier_point_51.Y };
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineRightStart.BezierPoint1.X, Y = _bezierLineRightStart.BezierPoint1.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineRightStart.Point1.X, Y = _bezierLineRightStart.Point1.Y };
            iia_edge_point.MarkerDotStr = markerpoint;

            // 右始点2(黄色)
            AnchorPoint shape_bezier_point_52 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_52.X, Y = shape_bezier_point_52.Y };
            // As with the other "2" anchors, Point2 precedes BezierPoint2 here.
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineRightStart.Point2.X, Y = _bezierLineRightStart.Point2.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineRightStart.BezierPoint2.X, Y = _bezierLineRightStart.BezierPoint2.Y };
            iia_edge_point.MarkerDotEnd = markerpoint;

            // 右終端1(白色)
            AnchorPoint shape_bezier_point_61 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_61.X, Y = shape_bezier_point_61.Y };
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineRightEnd.BezierPoint1.X, Y = _bezierLineRightEnd.BezierPoint1.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineRightEnd.Point1.X, Y = _bezierLineRightEnd.Point1.Y };
            iia_edge_point.MarkerSolidStr = markerpoint;

            // 右終端2(黄色)
            AnchorPoint shape_bezier_point_62 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_62.X, Y = shape_bezier_point_62.Y };
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineRightEnd.Point2.X, Y = _bezierLineRightEnd.Point2.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineRightEnd.BezierPoint2.X, Y = _bezierLineRightEnd.BezierPoint2.Y };
            iia_edge_point.MarkerSolidEnd = markerpoint;

            // EdgePointInfoの格納
            iia_individual_marker.EdgePointInfoList.Add(iia_edge_point);

            // 下端マーカー
            iia_edge_point = new IIAFmpEdgePointInfo();
            // Fourth and last entry of the list. It reads the Lower tags and
            // _bezierLineLowerStart/_bezierLineLowerEnd.
            iia_edge_point.EdgeType = EdgeTypes.Lower;

            // 下始点1(白色)
            AnchorPoint shape_bezier_point_71 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            // Only LowerStart1 decides whether the lower edge is enabled.
            iia_edge_point.Enable = shape_bezier_point_71.IsVisibility;
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_71.X, Y = shape_bezier_point_71.Y };
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLowerStart.BezierPoint1.X, Y = _bezierLineLowerStart.BezierPoint1.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLowerStart.Point1.X, Y = _bezierLineLowerStart.Point1.Y };
            iia_edge_point.MarkerDotStr = markerpoint;

            // 下始点2(黄色)
            AnchorPoint shape_bezier_point_72 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_72.X, Y = shape_bezier_point_72.Y };
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLowerStart.Point2.X, Y = _bezierLineLowerStart.Point2.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLowerStart.BezierPoint2.X, Y = _bezierLineLowerStart.BezierPoint2.Y };
            iia_edge_point.MarkerDotEnd = markerpoint;

            // 下終端1(白色)
            AnchorPoint shape_bezier_point_81 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_81.X, Y = shape_bezier_point_81.Y };
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLowerEnd.BezierPoint1.X, Y = _bezierLineLowerEnd.BezierPoint1.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLowerEnd.Point1.X, Y = _bezierLineLowerEnd.Point1.Y };
            iia_edge_point.MarkerSolidStr = markerpoint;

            // 下終端2(黄色)
            AnchorPoint shape_bezier_point_82 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            markerpoint = new MarkerPointInfo();
            markerpoint.Anchor = new RmiaPosition2D { X = shape_bezier_point_82.X, Y = shape_bezier_point_82.Y };
            markerpoint.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLowerEnd.Point2.X, Y = _bezierLineLowerEnd.Point2.Y };
            markerpoint.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLowerEnd.BezierPoint2.X, Y = _bezierLineLowerEnd.BezierPoint2.Y };
            // After this assignment all four marker slots of the lower edge are filled, so every
            // entry in the list has all four slots set.
            iia_edge_point.MarkerSolidEnd = markerpoint;

            // EdgePointInfoの格納
            iia_individual_marker.EdgePointInfoList.Add(iia_edge_point);

            // Sending requires both conditions. If edge blending is disabled in
            // _ebAdjustData.EbSetting, or _showMarkersFlg is false, the built object is discarded
            // and the view model receives nothing. The tag lookups above still run in that case
            // and can still throw.
            if( _ebAdjustData.EbSetting.Enable && _showMarkersFlg )
            {
                // This is the only point where the assembled marker data leaves this page. The
                // whole four-edge message is passed at once, never edge by edge.
                _viewModel.SetEBIndividualMarker(iia_individual_marker);
            }
        }

        /// <summary>
        /// Does no marker work itself: it only sets _updateMarkerFlag to true, leaving the actual
        /// update to whatever code reads that flag. Calling it several times simply sets the same
        /// flag again.
        /// </summary>
        public void UpdateProjectingMarkers()
        {
            // No marker data is built or sent here, so the marker geometry is not read by this
            // method and no lookup in it can throw.
            _updateMarkerFlag = true;
        }
    }
}
