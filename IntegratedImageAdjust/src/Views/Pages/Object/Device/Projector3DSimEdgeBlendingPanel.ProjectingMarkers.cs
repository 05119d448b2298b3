/*
 * Turns the edge-blending anchors and Bezier handles shown in this panel into one marker object
 * for projection. UpdateProjectingMarkersIndividual reads the shared _anchorPointList and eight
 * _bezierLine fields, two per edge. It packs them edge by edge in the order Left, Upper, Right,
 * Lower. It then calls SavePointsAndLines and passes the result to the view model only when edge
 * blending is enabled in _ebAdjustData and _showMarkersFlg is set. UpdateProjectingMarkers does
 * none of this work and only raises _updateMarkerFlag.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Pages.Object.Device;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimEdgeBlendingPanel : UiPage
    {
        /// <summary>
        /// Builds the marker data at once from the current positions on screen. Each edge gets four
        /// markers: two from its Start Bezier line and two from its End Bezier line. Every
        /// coordinate is copied into a new RmiaPosition2D, so later drags on the canvas do not
        /// change a marker object that was already built.
        /// </summary>
        public void UpdateProjectingMarkersIndividual()
        {
            // The container collects one IIAFmpEdgePointInfo per edge, so after the four Add calls
            // it holds exactly four entries in the order Left, Upper, Right, Lower.
            var iiaFmpIndividualMarker = new IIAFmpIndividualMarker();
            var iiaFmpEdgePointInfo = new IIAFmpEdgePointInfo();
            MarkerPointInfo markerPointInfo = new();

            // Each edge block starts with a fresh IIAFmpEdgePointInfo, so no values carry over
            // from the edge before it.
            iiaFmpEdgePointInfo = new IIAFmpEdgePointInfo();
            iiaFmpEdgePointInfo.EdgeType = EdgeTypes.Left;
            // Single throws InvalidOperationException when no anchor, or more than one anchor,
            // carries this tag. Each of the sixteen tags used below must therefore match exactly
            // one entry in _anchorPointList.
            AnchorPoint anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            // The edge's Enable flag comes only from its first start anchor. For example, if
            // LeftStart1 is hidden, the Left entry goes out with Enable false, but all four of its
            // markers are still filled with their current coordinates.
            iiaFmpEdgePointInfo.Enable = anchorPoint.IsVisibility;
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            // For the first anchor of a curve, CtrlPoint_1 is the line's BezierPoint1 and
            // CtrlPoint_2 is its Point1.
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLeftStart.BezierPoint1.X, Y = _bezierLineLeftStart.BezierPoint1.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLeftStart.Point1.X, Y = _bezierLineLeftStart.Point1.Y };
            iiaFmpEdgePointInfo.MarkerDotStr = markerPointInfo;

            // The second start anchor reuses the same _bezierLineLeftStart line but reads its
            // other end.
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            // At the second anchor the pairing is reversed: CtrlPoint_1 is Point2 and CtrlPoint_2
            // is BezierPoint2. Swapping these pairs would attach each handle to the wrong end of
            // the curve.
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLeftStart.Point2.X, Y = _bezierLineLeftStart.Point2.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLeftStart.BezierPoint2.X, Y = _bezierLineLeftStart.BezierPoint2.Y };
            iiaFmpEdgePointInfo.MarkerDotEnd = markerPointInfo;

            // The solid markers come from the End anchors and the separate _bezierLineLeftEnd
            // line. The dotted markers above came from the Start anchors and _bezierLineLeftStart.
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            // Follows the same handle order as the dotted start marker, with BezierPoint1 first
            // and then Point1.
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLeftEnd.BezierPoint1.X, Y = _bezierLineLeftEnd.BezierPoint1.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLeftEnd.Point1.X, Y = _bezierLineLeftEnd.Point1.Y };
            iiaFmpEdgePointInfo.MarkerSolidStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            // Mirrors the dotted end marker: Point2 first, then BezierPoint2 of the End line.
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLeftEnd.Point2.X, Y = _bezierLineLeftEnd.Point2.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLeftEnd.BezierPoint2.X, Y = _bezierLineLeftEnd.BezierPoint2.Y };
            iiaFmpEdgePointInfo.MarkerSolidEnd = markerPointInfo;

            // The entry is added only after all four markers are set, so the list never holds a
            // partly filled edge.
            iiaFmpIndividualMarker.EdgePointInfoList.Add(iiaFmpEdgePointInfo);

            // The Upper edge repeats the Left pattern with the Upper tags and the
            // _bezierLineUpperStart and _bezierLineUpperEnd lines.
            iiaFmpEdgePointInfo = new IIAFmpEdgePointInfo();
            iiaFmpEdgePointInfo.EdgeType = EdgeTypes.Upper;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            iiaFmpEdgePointInfo.Enable = anchorPoint.IsVisibility;

            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineUpperStart.BezierPoint1.X, Y = _bezierLineUpperStart.BezierPoint1.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineUpperStart.Point1.X, Y = _bezierLineUpperStart.Point1.Y };
            iiaFmpEdgePointInfo.MarkerDotStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineUpperStart.Point2.X, Y = _bezierLineUpperStart.Point2.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineUpperStart.BezierPoint2.X, Y = _bezierLineUpperStart.BezierPoint2.Y };
            iiaFmpEdgePointInfo.MarkerDotEnd = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineUpperEnd.BezierPoint1.X, Y = _bezierLineUpperEnd.BezierPoint1.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineUpperEnd.Point1.X, Y = _bezierLineUpperEnd.Point1.Y };
            iiaFmpEdgePointInfo.MarkerSolidStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineUpperEnd.Point2.X, Y = _bezierLineUpperEnd.Point2.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineUpperEnd.BezierPoint2.X, Y = _bezierLineUpperEnd.BezierPoint2.Y };
            iiaFmpEdgePointInfo.MarkerSolidEnd = markerPointInfo;

            iiaFmpIndividualMarker.EdgePointInfoList.Add(iiaFmpEdgePointInfo);


            // The Right edge follows the same tag and control-point layout, using
            // _bezierLineRightStart and _bezierLineRightEnd.
            iiaFmpEdgePointInfo = new IIAFmpEdgePointInfo();
            iiaFmpEdgePointInfo.EdgeType = EdgeTypes.Right;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            iiaFmpEdgePointInfo.Enable = anchorPoint.IsVisibility;
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineRightStart.BezierPoint1.X, Y = _bezierLineRightStart.BezierPoint1.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineRightStart.Point1.X, Y = _bezierLineRightStart.Point1.Y };
            iiaFmpEdgePointInfo.MarkerDotStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineRightStart.Point2.X, Y = _bezierLineRightStart.Point2.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineRightStart.BezierPoint2.X, Y = _bezierLineRightStart.BezierPoint2.Y };
            iiaFmpEdgePointInfo.MarkerDotEnd = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineRightEnd.BezierPoint1.X, Y = _bezierLineRightEnd.BezierPoint1.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineRightEnd.Point1.X, Y = _bezierLineRightEnd.Point1.Y };
            iiaFmpEdgePointInfo.MarkerSolidStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineRightEnd.Point2.X, Y = _bezierLineRightEnd.Point2.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineRightEnd.BezierPoint2.X, Y = _bezierLineRightEnd.BezierPoint2.Y };
            iiaFmpEdgePointInfo.MarkerSolidEnd = markerPointInfo;

            iiaFmpIndividualMarker.EdgePointInfoList.Add(iiaFmpEdgePointInfo);


            // The Lower edge is the last of the four, so it ends up at the last index of
            // EdgePointInfoList.
            iiaFmpEdgePointInfo = new IIAFmpEdgePointInfo();
            iiaFmpEdgePointInfo.EdgeType = EdgeTypes.Lower;
            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            iiaFmpEdgePointInfo.Enable = anchorPoint.IsVisibility;
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLowerStart.BezierPoint1.X, Y = _bezierLineLowerStart.BezierPoint1.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLowerStart.Point1.X, Y = _bezierLineLowerStart.Point1.Y };
            iiaFmpEdgePointInfo.MarkerDotStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLowerStart.Point2.X, Y = _bezierLineLowerStart.Point2.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLowerStart.BezierPoint2.X, Y = _bezierLineLowerStart.BezierPoint2.Y };
            iiaFmpEdgePointInfo.MarkerDotEnd = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLowerEnd.BezierPoint1.X, Y = _bezierLineLowerEnd.BezierPoint1.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLowerEnd.Point1.X, Y = _bezierLineLowerEnd.Point1.Y };
            iiaFmpEdgePointInfo.MarkerSolidStr = markerPointInfo;

            anchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            markerPointInfo = new();
            markerPointInfo.Anchor = new RmiaPosition2D { X = anchorPoint.X, Y = anchorPoint.Y };
            markerPointInfo.CtrlPoint_1 = new RmiaPosition2D { X = _bezierLineLowerEnd.Point2.X, Y = _bezierLineLowerEnd.Point2.Y };
            markerPointInfo.CtrlPoint_2 = new RmiaPosition2D { X = _bezierLineLowerEnd.BezierPoint2.X, Y = _bezierLineLowerEnd.BezierPoint2.Y };
            iiaFmpEdgePointInfo.MarkerSolidEnd = markerPointInfo;

            // At this point the list holds all four edges, whether or not each edge is enabled.
            iiaFmpIndividualMarker.EdgePointInfoList.Add(iiaFmpEdgePointInfo);

            // SavePointsAndLines runs before the check below, so it runs even when the markers are
            // not sent to the view model.
            SavePointsAndLines();

            // Both conditions must hold. If edge blending is disabled in _ebAdjustData.EbSetting
            // or _showMarkersFlg is false, the built marker is dropped after saving and nothing is
            // passed on.
            if (_ebAdjustData.EbSetting.Enable && _showMarkersFlg)
            {
                // The view model receives the whole four-edge object in one call.
                _viewModel.SetEBIndividualMarker(iiaFmpIndividualMarker);
            }
        }

        /// <summary>
        /// Unlike UpdateProjectingMarkersIndividual, this method reads no positions and sends
        /// nothing during the call. It only sets _updateMarkerFlag to true, and calling it several
        /// times leaves the flag in the same state.
        /// </summary>
        public void UpdateProjectingMarkers() => _updateMarkerFlag = true;
    }
}
