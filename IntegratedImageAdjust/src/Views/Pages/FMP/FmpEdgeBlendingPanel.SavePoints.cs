/*
 * Copies the curve geometry currently shown on the page into _ebAdjustData: anchor positions come
 * from _anchorPointList, looked up by tag, and bezier handle positions come from the eight
 * _bezierLine* fields. Each of the four edge locations (EbLocationL, EbLocationT, EbLocationR,
 * EbLocationB) gets two three-point curves. Anchors tagged "…StartN" fill the MarkerDot* entries,
 * and anchors tagged "…EndN" fill the MarkerSolid* entries. In each curve, anchor 1 becomes the
 * Str marker and takes the line's BezierPoint1, anchor 2 becomes the End marker and takes
 * BezierPoint2, and anchor 3 becomes the Mid marker with its control points folded onto the
 * anchor. The method only reads page state and writes to _ebAdjustData.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using LorviZa.Controls;
using LorviZa.Model;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels;
using Wpf.Ui.Controls;
using LorviZa.Views.Windows;
using SharpCompress.Common;
using System.Timers;
using LorviZa;

namespace LorviZa.Views.Pages.FMP
{
    public partial class FmpEdgeBlendingPanel : UiPage
    {
        /// <summary>
        /// Needs _anchorPointList to hold exactly one anchor for each of the 24 tags read here;
        /// Single() throws InvalidOperationException when a tag is missing or repeated. Any element
        /// whose Tag is null makes the lambda throw NullReferenceException, because Single scans
        /// the whole list. Lookups and writes are interleaved, so an exception midway leaves the
        /// edges already copied updated and the later ones holding their old values.
        /// </summary>
        private void SavePointsAndLines( )
        {
            //left
            var anchor_Left1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            // Left edge, dotted curve, anchor 1 into MarkerDotStr. Example: if LeftStart1 sits at
            // (100, 50) and _bezierLineLeftStart.BezierPoint1 at (120, 80), the result is Anchor =
            // (100, 50), CtrlPoint1 = (120, 80) and CtrlPoint2 = (100, 50).
            _ebAdjustData.EbLocationL.MarkerDotStr.Anchor.X = anchor_Left1.X;
            _ebAdjustData.EbLocationL.MarkerDotStr.Anchor.Y = anchor_Left1.Y;
            // The bezier flag is copied per anchor for the Str and End markers only; the Mid
            // blocks below never set it, so Mid keeps whatever value _ebAdjustData already held.
            _ebAdjustData.EbLocationL.MarkerDotStr.IsEnableBezier = anchor_Left1.IsEnableBezier;
            // The Str marker's only free handle is CtrlPoint1, taken from the line's first bezier
            // point rather than from the anchor object, so dragging that handle on screen is what
            // changes it.
            _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint1.X = _bezierLineLeftStart.BezierPoint1.X;
            _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint1.Y = _bezierLineLeftStart.BezierPoint1.Y;
            // CtrlPoint2 is folded onto the anchor's own coordinates, so the stored marker has a
            // zero-length second handle.
            _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint2.X = anchor_Left1.X;
            _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint2.Y = anchor_Left1.Y;

            // Anchor 2 mirrors anchor 1: CtrlPoint1 is folded onto the anchor and the free handle
            // is CtrlPoint2. Both markers read the same _bezierLineLeftStart, so one line object
            // supplies the handles at both ends of this curve.
            var anchor_Left2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            _ebAdjustData.EbLocationL.MarkerDotEnd.Anchor.X = anchor_Left2.X;
            _ebAdjustData.EbLocationL.MarkerDotEnd.Anchor.Y = anchor_Left2.Y;
            _ebAdjustData.EbLocationL.MarkerDotEnd.IsEnableBezier = anchor_Left2.IsEnableBezier;
            // Folded onto the anchor, as CtrlPoint2 is for the Str marker.
            _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint1.X = anchor_Left2.X;
            _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint1.Y = anchor_Left2.Y;
            // The second bezier point of the shared line becomes this marker's handle, which pairs
            // with BezierPoint1 stored on MarkerDotStr above.
            _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint2.X = _bezierLineLeftStart.BezierPoint2.X;
            _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint2.Y = _bezierLineLeftStart.BezierPoint2.Y;

            // Anchor 3 uses no bezier line. All three stored points equal the anchor, e.g.
            // LeftStart3 at (100, 200) gives Anchor, CtrlPoint1 and CtrlPoint2 all equal to (100,
            // 200).
            var anchor_Left3 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
            _ebAdjustData.EbLocationL.MarkerDotMid.Anchor.X = anchor_Left3.X;
            _ebAdjustData.EbLocationL.MarkerDotMid.Anchor.Y = anchor_Left3.Y;
            // Both control points are written even though they just repeat the anchor, so no stale
            // handle from earlier data survives in MarkerDotMid.
            _ebAdjustData.EbLocationL.MarkerDotMid.CtrlPoint1.X = anchor_Left3.X;
            _ebAdjustData.EbLocationL.MarkerDotMid.CtrlPoint1.Y = anchor_Left3.Y;
            _ebAdjustData.EbLocationL.MarkerDotMid.CtrlPoint2.X = anchor_Left3.X;
            _ebAdjustData.EbLocationL.MarkerDotMid.CtrlPoint2.Y = anchor_Left3.Y;

            //upper
            var anchor_Upper1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            // Upper edge, dotted curve, into EbLocationT. The pattern matches the left block, with
            // _bezierLineUpperStart supplying the handles.
            _ebAdjustData.EbLocationT.MarkerDotStr.Anchor.X = anchor_Upper1.X;
            _ebAdjustData.EbLocationT.MarkerDotStr.Anchor.Y = anchor_Upper1.Y;
            _ebAdjustData.EbLocationT.MarkerDotStr.IsEnableBezier = anchor_Upper1.IsEnableBezier;
            // Handle for the Str marker comes from the upper start line's first bezier point.
            _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint1.X = _bezierLineUpperStart.BezierPoint1.X;
            _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint1.Y = _bezierLineUpperStart.BezierPoint1.Y;
            _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint2.X = anchor_Upper1.X;
            _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint2.Y = anchor_Upper1.Y;
            // Upper anchor 2 into MarkerDotEnd; its handle is the upper start line's BezierPoint2.
            var anchor_Upper2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            _ebAdjustData.EbLocationT.MarkerDotEnd.Anchor.X = anchor_Upper2.X;
            _ebAdjustData.EbLocationT.MarkerDotEnd.Anchor.Y = anchor_Upper2.Y;
            _ebAdjustData.EbLocationT.MarkerDotEnd.IsEnableBezier = anchor_Upper2.IsEnableBezier;
            _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint1.X = anchor_Upper2.X;
            _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint1.Y = anchor_Upper2.Y;
            _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint2.X = _bezierLineUpperStart.BezierPoint2.X;
            _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint2.Y = _bezierLineUpperStart.BezierPoint2.Y;

            // Upper anchor 3 into MarkerDotMid, with every point on the anchor and the bezier flag
            // left untouched.
            var anchor_Upper3 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
            _ebAdjustData.EbLocationT.MarkerDotMid.Anchor.X = anchor_Upper3.X;
            _ebAdjustData.EbLocationT.MarkerDotMid.Anchor.Y = anchor_Upper3.Y;
            _ebAdjustData.EbLocationT.MarkerDotMid.CtrlPoint1.X = anchor_Upper3.X;
            _ebAdjustData.EbLocationT.MarkerDotMid.CtrlPoint1.Y = anchor_Upper3.Y;
            _ebAdjustData.EbLocationT.MarkerDotMid.CtrlPoint2.X = anchor_Upper3.X;
            _ebAdjustData.EbLocationT.MarkerDotMid.CtrlPoint2.Y = anchor_Upper3.Y;

            //right
            var anchor_Right1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            // Right edge, dotted curve, into EbLocationR, with handles from _bezierLineRightStart.
            _ebAdjustData.EbLocationR.MarkerDotStr.Anchor.X = anchor_Right1.X;
            _ebAdjustData.EbLocationR.MarkerDotStr.Anchor.Y = anchor_Right1.Y;
            _ebAdjustData.EbLocationR.MarkerDotStr.IsEnableBezier = anchor_Right1.IsEnableBezier;
            _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint1.X = _bezierLineRightStart.BezierPoint1.X;
            _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint1.Y = _bezierLineRightStart.BezierPoint1.Y;
            _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint2.X = anchor_Right1.X;
            _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint2.Y = anchor_Right1.Y;

            // Right anchor 2 into MarkerDotEnd: CtrlPoint1 is folded onto the anchor and
            // CtrlPoint2 comes from the shared right start line.
            var anchor_Right2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            _ebAdjustData.EbLocationR.MarkerDotEnd.Anchor.X = anchor_Right2.X;
            _ebAdjustData.EbLocationR.MarkerDotEnd.Anchor.Y = anchor_Right2.Y;
            _ebAdjustData.EbLocationR.MarkerDotEnd.IsEnableBezier = anchor_Right2.IsEnableBezier;
            _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint1.X = anchor_Right2.X;
            _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint1.Y = anchor_Right2.Y;
            _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint2.X = _bezierLineRightStart.BezierPoint2.X;
            _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint2.Y = _bezierLineRightStart.BezierPoint2.Y;

            // Right anchor 3 into MarkerDotMid, with all three points equal to the anchor.
            var anchor_Right3 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
            _ebAdjustData.EbLocationR.MarkerDotMid.Anchor.X = anchor_Right3.X;
            _ebAdjustData.EbLocationR.MarkerDotMid.Anchor.Y = anchor_Right3.Y;
            _ebAdjustData.EbLocationR.MarkerDotMid.CtrlPoint1.X = anchor_Right3.X;
            _ebAdjustData.EbLocationR.MarkerDotMid.CtrlPoint1.Y = anchor_Right3.Y;
            _ebAdjustData.EbLocationR.MarkerDotMid.CtrlPoint2.X = anchor_Right3.X;
            _ebAdjustData.EbLocationR.MarkerDotMid.CtrlPoint2.Y = anchor_Right3.Y;

            //lower
            var anchor_Lower1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            // Lower edge, dotted curve, into EbLocationB, with handles from _bezierLineLowerStart.
            // This is the last of the four MarkerDot* sets.
            _ebAdjustData.EbLocationB.MarkerDotStr.Anchor.X = anchor_Lower1.X;
            _ebAdjustData.EbLocationB.MarkerDotStr.Anchor.Y = anchor_Lower1.Y;
            _ebAdjustData.EbLocationB.MarkerDotStr.IsEnableBezier = anchor_Lower1.IsEnableBezier;
            _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint1.X = _bezierLineLowerStart.BezierPoint1.X;
            _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint1.Y = _bezierLineLowerStart.BezierPoint1.Y;
            _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint2.X = anchor_Lower1.X;
            _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint2.Y = anchor_Lower1.Y;

            // Lower anchor 2 into MarkerDotEnd, taking the lower start line's second bezier point.
            var anchor_Lower2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            _ebAdjustData.EbLocationB.MarkerDotEnd.Anchor.X = anchor_Lower2.X;
            _ebAdjustData.EbLocationB.MarkerDotEnd.Anchor.Y = anchor_Lower2.Y;
            _ebAdjustData.EbLocationB.MarkerDotEnd.IsEnableBezier = anchor_Lower2.IsEnableBezier;
            _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint1.X = anchor_Lower2.X;
            _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint1.Y = anchor_Lower2.Y;
            _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint2.X = _bezierLineLowerStart.BezierPoint2.X;
            _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint2.Y = _bezierLineLowerStart.BezierPoint2.Y;

            // Lower anchor 3 into MarkerDotMid, with no handles of its own.
            var anchor_Lower3 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
            _ebAdjustData.EbLocationB.MarkerDotMid.Anchor.X = anchor_Lower3.X;
            _ebAdjustData.EbLocationB.MarkerDotMid.Anchor.Y = anchor_Lower3.Y;
            _ebAdjustData.EbLocationB.MarkerDotMid.CtrlPoint1.X = anchor_Lower3.X;
            _ebAdjustData.EbLocationB.MarkerDotMid.CtrlPoint1.Y = anchor_Lower3.Y;
            _ebAdjustData.EbLocationB.MarkerDotMid.CtrlPoint2.X = anchor_Lower3.X;
            _ebAdjustData.EbLocationB.MarkerDotMid.CtrlPoint2.Y = anchor_Lower3.Y;

            //left---------
            var anchor_Left4 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            // The second curve per edge begins here. "…End" tags fill the MarkerSolid* entries,
            // and each edge switches to its own _bezierLine*End object. Example: if LeftEnd1 is at
            // (300, 50) and _bezierLineLeftEnd.BezierPoint1 at (280, 90), MarkerSolidStr gets
            // Anchor (300, 50), CtrlPoint1 (280, 90) and CtrlPoint2 (300, 50).
            _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.X = anchor_Left4.X;
            _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.Y = anchor_Left4.Y;
            _ebAdjustData.EbLocationL.MarkerSolidStr.IsEnableBezier = anchor_Left4.IsEnableBezier;
            // The handle comes from the left end line, not the left start line. Mixing the two
            // would tie the solid curve's shape to the dotted one.
            _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.X = _bezierLineLeftEnd.BezierPoint1.X;
            _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.Y = _bezierLineLeftEnd.BezierPoint1.Y;
            _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.X = anchor_Left4.X;
            _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.Y = anchor_Left4.Y;

            // Left anchor 5 into MarkerSolidEnd; its free handle is CtrlPoint2, taken from
            // _bezierLineLeftEnd.BezierPoint2.
            var anchor_Left5 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.X = anchor_Left5.X;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.Y = anchor_Left5.Y;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.IsEnableBezier = anchor_Left5.IsEnableBezier;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.X = anchor_Left5.X;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.Y = anchor_Left5.Y;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.X = _bezierLineLeftEnd.BezierPoint2.X;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.Y = _bezierLineLeftEnd.BezierPoint2.Y;

            // Left anchor 6 into MarkerSolidMid, with all points on the anchor and the bezier flag
            // not copied.
            var anchor_Left6 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
            _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.X = anchor_Left6.X;
            _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.Y = anchor_Left6.Y;
            _ebAdjustData.EbLocationL.MarkerSolidMid.CtrlPoint1.X = anchor_Left6.X;
            _ebAdjustData.EbLocationL.MarkerSolidMid.CtrlPoint1.Y = anchor_Left6.Y;
            _ebAdjustData.EbLocationL.MarkerSolidMid.CtrlPoint2.X = anchor_Left6.X;
            _ebAdjustData.EbLocationL.MarkerSolidMid.CtrlPoint2.Y = anchor_Left6.Y;

            //upper
            var anchor_Upper4 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            // Upper edge, solid curve, into EbLocationT, with handles from _bezierLineUpperEnd.
            _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.X = anchor_Upper4.X;
            _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.Y = anchor_Upper4.Y;
            _ebAdjustData.EbLocationT.MarkerSolidStr.IsEnableBezier = anchor_Upper4.IsEnableBezier;
            _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.X = _bezierLineUpperEnd.BezierPoint1.X;
            _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.Y = _bezierLineUpperEnd.BezierPoint1.Y;
            _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.X = anchor_Upper4.X;
            _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.Y = anchor_Upper4.Y;

            // Upper anchor 5 into MarkerSolidEnd, mirroring the Str block with the handle on
            // CtrlPoint2.
            var anchor_Upper5 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.X = anchor_Upper5.X;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.Y = anchor_Upper5.Y;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.IsEnableBezier = anchor_Upper5.IsEnableBezier;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.X = anchor_Upper5.X;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.Y = anchor_Upper5.Y;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.X = _bezierLineUpperEnd.BezierPoint2.X;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.Y = _bezierLineUpperEnd.BezierPoint2.Y;

            // Upper anchor 6 into MarkerSolidMid, folded onto the anchor.
            var anchor_Upper6 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
            _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.X = anchor_Upper6.X;
            _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.Y = anchor_Upper6.Y;
            _ebAdjustData.EbLocationT.MarkerSolidMid.CtrlPoint1.X = anchor_Upper6.X;
            _ebAdjustData.EbLocationT.MarkerSolidMid.CtrlPoint1.Y = anchor_Upper6.Y;
            _ebAdjustData.EbLocationT.MarkerSolidMid.CtrlPoint2.X = anchor_Upper6.X;
            _ebAdjustData.EbLocationT.MarkerSolidMid.CtrlPoint2.Y = anchor_Upper6.Y;

            //right
            var anchor_Right4 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            // Right edge, solid curve, into EbLocationR, with handles from _bezierLineRightEnd.
            _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.X = anchor_Right4.X;
            _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.Y = anchor_Right4.Y;
            _ebAdjustData.EbLocationR.MarkerSolidStr.IsEnableBezier = anchor_Right4.IsEnableBezier;
            _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.X = _bezierLineRightEnd.BezierPoint1.X;
            _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.Y = _bezierLineRightEnd.BezierPoint1.Y;
            _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.X = anchor_Right4.X;
            _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.Y = anchor_Right4.Y;

            // Right anchor 5 into MarkerSolidEnd, taking the right end line's second bezier point.
            var anchor_Right5 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.X = anchor_Right5.X;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.Y = anchor_Right5.Y;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.IsEnableBezier = anchor_Right5.IsEnableBezier;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.X = anchor_Right5.X;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.Y = anchor_Right5.Y;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.X = _bezierLineRightEnd.BezierPoint2.X;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.Y = _bezierLineRightEnd.BezierPoint2.Y;
            // Right anchor 6 into MarkerSolidMid, with all three points equal to the anchor.
            var anchor_Right6 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
            _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.X = anchor_Right6.X;
            _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.Y = anchor_Right6.Y;
            _ebAdjustData.EbLocationR.MarkerSolidMid.CtrlPoint1.X = anchor_Right6.X;
            _ebAdjustData.EbLocationR.MarkerSolidMid.CtrlPoint1.Y = anchor_Right6.Y;
            _ebAdjustData.EbLocationR.MarkerSolidMid.CtrlPoint2.X = anchor_Right6.X;
            _ebAdjustData.EbLocationR.MarkerSolidMid.CtrlPoint2.Y = anchor_Right6.Y;

            //lower
            var anchor_Lower4 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            // Lower edge, solid curve, into EbLocationB, with handles from _bezierLineLowerEnd.
            // This is the last edge handled.
            _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.X = anchor_Lower4.X;
            _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.Y = anchor_Lower4.Y;
            _ebAdjustData.EbLocationB.MarkerSolidStr.IsEnableBezier = anchor_Lower4.IsEnableBezier;
            _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.X = _bezierLineLowerEnd.BezierPoint1.X;
            _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.Y = _bezierLineLowerEnd.BezierPoint1.Y;
            _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.X = anchor_Lower4.X;
            _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.Y = anchor_Lower4.Y;

            // Lower anchor 5 into MarkerSolidEnd: CtrlPoint1 is folded onto the anchor and
            // CtrlPoint2 comes from the lower end line.
            var anchor_Lower5 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.X = anchor_Lower5.X;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.Y = anchor_Lower5.Y;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.IsEnableBezier = anchor_Lower5.IsEnableBezier;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.X = anchor_Lower5.X;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.Y = anchor_Lower5.Y;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.X = _bezierLineLowerEnd.BezierPoint2.X;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.Y = _bezierLineLowerEnd.BezierPoint2.Y;
            // Last write of the method. Lower anchor 6 fills MarkerSolidMid, and once it completes
            // all 24 markers across the four edges hold the current on-screen positions.
            var anchor_Lower6 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
            _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.X = anchor_Lower6.X;
            _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.Y = anchor_Lower6.Y;
            _ebAdjustData.EbLocationB.MarkerSolidMid.CtrlPoint1.X = anchor_Lower6.X;
            _ebAdjustData.EbLocationB.MarkerSolidMid.CtrlPoint1.Y = anchor_Lower6.Y;
            _ebAdjustData.EbLocationB.MarkerSolidMid.CtrlPoint2.X = anchor_Lower6.X;
            _ebAdjustData.EbLocationB.MarkerSolidMid.CtrlPoint2.Y = anchor_Lower6.Y;
        }
    }
}
