/*
 * Copies the point positions edited on this panel into _ebAdjustData, overwriting the stored
 * values for the left, top, right and bottom edges (EbLocationL, T, R, B). Twenty-four anchor
 * points are looked up in _anchorPointList by their Tag string. On each edge, the "Start" tags
 * fill the MarkerDot fields and the "End" tags fill the MarkerSolid fields, three points per
 * group. Each group also has one Bezier line control, whose two handle points are split between
 * the group's first and second points. The method writes only; it returns nothing and does not
 * compare against earlier values.
 */
using log4net;
using LorviZa.Models;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using LorviZa.Controls;
using Window = System.Windows.Window;
using System.Text.Json;
using System.Runtime.CompilerServices;
using LorviZa.ViewModels.Pages.Object.Device;
using System.Xml.Linq;
using System.Windows.Threading;
using LorviZa.Views.Pages.Object.Device;

namespace LorviZa.Views.Pages.Object.Device
{
    public partial class Projector3DSimEdgeBlendingPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Each of the 24 blocks follows one of three patterns, chosen by the tag's last digit.
        /// Digit 1 (Str) copies the anchor and IsEnableBezier, takes CtrlPoint1 from the group's
        /// Bezier line and sets CtrlPoint2 to the anchor. Digit 2 (End) sets CtrlPoint1 to the
        /// anchor and takes CtrlPoint2 from the Bezier line. Digit 3 (Mid) sets the anchor and both
        /// control points to the point itself. Blocks run in order, so a lookup that throws midway
        /// leaves the earlier blocks already written.
        /// </summary>
        private void SavePointsAndLines()
        {
            // Single throws InvalidOperationException when no element, or more than one element,
            // carries the tag. Each of the 24 tags must therefore appear exactly once in
            // _anchorPointList. Tag is dereferenced on every element the filter scans, so a
            // scanned element with a null Tag throws as well.
            var lPs = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            _ebAdjustData.EbLocationL.MarkerDotStr.Anchor.X = lPs.X;
            _ebAdjustData.EbLocationL.MarkerDotStr.Anchor.Y = lPs.Y;
            // IsEnableBezier is copied only for the first and second points of each group; the Mid
            // markers keep whatever flag they already had.
            _ebAdjustData.EbLocationL.MarkerDotStr.IsEnableBezier = lPs.IsEnableBezier;
            // Example: LeftStart1 at (120, 40) with _bezierLineLeftStart.BezierPoint1 at (100, 60)
            // gives MarkerDotStr Anchor (120, 40), CtrlPoint1 (100, 60) and CtrlPoint2 (120, 40),
            // so CtrlPoint1 is the only value that differs from the anchor.
            _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint1.X = _bezierLineLeftStart.BezierPoint1.X;
            _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint1.Y = _bezierLineLeftStart.BezierPoint1.Y;
            // CtrlPoint2 is pinned to the anchor itself, so on a first point the only handle
            // offset comes from the Bezier line's first point.
            _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint2.X = lPs.X;
            _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint2.Y = lPs.Y;

            // The second point uses the mirror pattern. The Bezier line's second point goes to
            // CtrlPoint2 and CtrlPoint1 collapses onto the anchor. Together with the block above,
            // the single _bezierLineLeftStart control supplies both handles for the LeftStart1 and
            // LeftStart2 pair.
            var leftStart = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            _ebAdjustData.EbLocationL.MarkerDotEnd.Anchor.X = leftStart.X;
            _ebAdjustData.EbLocationL.MarkerDotEnd.Anchor.Y = leftStart.Y;
            _ebAdjustData.EbLocationL.MarkerDotEnd.IsEnableBezier = leftStart.IsEnableBezier;
            _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint1.X = leftStart.X;
            _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint1.Y = leftStart.Y;
            // Continuing the example, if _bezierLineLeftStart.BezierPoint2 is at (140, 180) and
            // LeftStart2 at (120, 220), MarkerDotEnd gets Anchor (120, 220), CtrlPoint1 (120, 220)
            // and CtrlPoint2 (140, 180).
            _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint2.X = _bezierLineLeftStart.BezierPoint2.X;
            _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint2.Y = _bezierLineLeftStart.BezierPoint2.Y;

            // The third point gets no handle from any Bezier line. Its anchor and both control
            // points are set to the same coordinates, so LeftStart3 at (80, 200) yields three
            // copies of (80, 200).
            var leftStartTri = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
            _ebAdjustData.EbLocationL.MarkerDotMid.Anchor.X = leftStartTri.X;
            _ebAdjustData.EbLocationL.MarkerDotMid.Anchor.Y = leftStartTri.Y;
            _ebAdjustData.EbLocationL.MarkerDotMid.CtrlPoint1.X = leftStartTri.X;
            _ebAdjustData.EbLocationL.MarkerDotMid.CtrlPoint1.Y = leftStartTri.Y;
            _ebAdjustData.EbLocationL.MarkerDotMid.CtrlPoint2.X = leftStartTri.X;
            _ebAdjustData.EbLocationL.MarkerDotMid.CtrlPoint2.Y = leftStartTri.Y;

            // The top edge repeats the three patterns: the UpperStart tags are written into
            // EbLocationT, and _bezierLineUpperStart supplies the handles for the first and second
            // points.
            var upStart = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            _ebAdjustData.EbLocationT.MarkerDotStr.Anchor.X = upStart.X;
            _ebAdjustData.EbLocationT.MarkerDotStr.Anchor.Y = upStart.Y;
            _ebAdjustData.EbLocationT.MarkerDotStr.IsEnableBezier = upStart.IsEnableBezier;
            _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint1.X = _bezierLineUpperStart.BezierPoint1.X;
            _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint1.Y = _bezierLineUpperStart.BezierPoint1.Y;
            _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint2.X = upStart.X;
            _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint2.Y = upStart.Y;

            // UpperStart2 receives _bezierLineUpperStart.BezierPoint2 as CtrlPoint2, the
            // counterpart of the BezierPoint1 that UpperStart1 received just above.
            var upStart2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            _ebAdjustData.EbLocationT.MarkerDotEnd.Anchor.X = upStart2.X;
            _ebAdjustData.EbLocationT.MarkerDotEnd.Anchor.Y = upStart2.Y;
            _ebAdjustData.EbLocationT.MarkerDotEnd.IsEnableBezier = upStart2.IsEnableBezier;
            _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint1.X = upStart2.X;
            _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint1.Y = upStart2.Y;
            _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint2.X = _bezierLineUpperStart.BezierPoint2.X;
            _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint2.Y = _bezierLineUpperStart.BezierPoint2.Y;

            // As on the left edge, UpperStart3 collapses its anchor and both control points onto
            // one position and leaves IsEnableBezier unchanged.
            var upStartTri = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
            _ebAdjustData.EbLocationT.MarkerDotMid.Anchor.X = upStartTri.X;
            _ebAdjustData.EbLocationT.MarkerDotMid.Anchor.Y = upStartTri.Y;
            _ebAdjustData.EbLocationT.MarkerDotMid.CtrlPoint1.X = upStartTri.X;
            _ebAdjustData.EbLocationT.MarkerDotMid.CtrlPoint1.Y = upStartTri.Y;
            _ebAdjustData.EbLocationT.MarkerDotMid.CtrlPoint2.X = upStartTri.X;
            _ebAdjustData.EbLocationT.MarkerDotMid.CtrlPoint2.Y = upStartTri.Y;

            // The right edge follows: the RightStart tags are written into EbLocationR, with
            // handles taken from _bezierLineRightStart.
            var rtStart = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            _ebAdjustData.EbLocationR.MarkerDotStr.Anchor.X = rtStart.X;
            _ebAdjustData.EbLocationR.MarkerDotStr.Anchor.Y = rtStart.Y;
            _ebAdjustData.EbLocationR.MarkerDotStr.IsEnableBezier = rtStart.IsEnableBezier;
            _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint1.X = _bezierLineRightStart.BezierPoint1.X;
            _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint1.Y = _bezierLineRightStart.BezierPoint1.Y;
            _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint2.X = rtStart.X;
            _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint2.Y = rtStart.Y;

            // The second right point takes its CtrlPoint2 from the same _bezierLineRightStart
            // control whose first point went to RightStart1.
            var rtStart2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            _ebAdjustData.EbLocationR.MarkerDotEnd.Anchor.X = rtStart2.X;
            _ebAdjustData.EbLocationR.MarkerDotEnd.Anchor.Y = rtStart2.Y;
            _ebAdjustData.EbLocationR.MarkerDotEnd.IsEnableBezier = rtStart2.IsEnableBezier;
            _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint1.X = rtStart2.X;
            _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint1.Y = rtStart2.Y;
            _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint2.X = _bezierLineRightStart.BezierPoint2.X;
            _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint2.Y = _bezierLineRightStart.BezierPoint2.Y;

            // RightStart3 is the Mid marker for the right edge's MarkerDot group; all three of its
            // coordinates pairs equal the point.
            var rtStartTri = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
            _ebAdjustData.EbLocationR.MarkerDotMid.Anchor.X = rtStartTri.X;
            _ebAdjustData.EbLocationR.MarkerDotMid.Anchor.Y = rtStartTri.Y;
            _ebAdjustData.EbLocationR.MarkerDotMid.CtrlPoint1.X = rtStartTri.X;
            _ebAdjustData.EbLocationR.MarkerDotMid.CtrlPoint1.Y = rtStartTri.Y;
            _ebAdjustData.EbLocationR.MarkerDotMid.CtrlPoint2.X = rtStartTri.X;
            _ebAdjustData.EbLocationR.MarkerDotMid.CtrlPoint2.Y = rtStartTri.Y;

            // The bottom edge is the last of the Start groups: the LowerStart tags are written
            // into EbLocationB, with handles from _bezierLineLowerStart.
            var lwStart = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            _ebAdjustData.EbLocationB.MarkerDotStr.Anchor.X = lwStart.X;
            _ebAdjustData.EbLocationB.MarkerDotStr.Anchor.Y = lwStart.Y;
            _ebAdjustData.EbLocationB.MarkerDotStr.IsEnableBezier = lwStart.IsEnableBezier;
            _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint1.X = _bezierLineLowerStart.BezierPoint1.X;
            _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint1.Y = _bezierLineLowerStart.BezierPoint1.Y;
            _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint2.X = lwStart.X;
            _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint2.Y = lwStart.Y;

            // LowerStart2 keeps the End pattern: CtrlPoint1 equals the anchor and CtrlPoint2 comes
            // from _bezierLineLowerStart.BezierPoint2.
            var lwStart2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            _ebAdjustData.EbLocationB.MarkerDotEnd.Anchor.X = lwStart2.X;
            _ebAdjustData.EbLocationB.MarkerDotEnd.Anchor.Y = lwStart2.Y;
            _ebAdjustData.EbLocationB.MarkerDotEnd.IsEnableBezier = lwStart2.IsEnableBezier;
            _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint1.X = lwStart2.X;
            _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint1.Y = lwStart2.Y;
            _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint2.X = _bezierLineLowerStart.BezierPoint2.X;
            _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint2.Y = _bezierLineLowerStart.BezierPoint2.Y;

            // LowerStart3 completes the bottom MarkerDot group with anchor and handles set to the
            // same position.
            var lwStartTri = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
            _ebAdjustData.EbLocationB.MarkerDotMid.Anchor.X = lwStartTri.X;
            _ebAdjustData.EbLocationB.MarkerDotMid.Anchor.Y = lwStartTri.Y;
            _ebAdjustData.EbLocationB.MarkerDotMid.CtrlPoint1.X = lwStartTri.X;
            _ebAdjustData.EbLocationB.MarkerDotMid.CtrlPoint1.Y = lwStartTri.Y;
            _ebAdjustData.EbLocationB.MarkerDotMid.CtrlPoint2.X = lwStartTri.X;
            _ebAdjustData.EbLocationB.MarkerDotMid.CtrlPoint2.Y = lwStartTri.Y;

            // From here the End tags are saved in the same edge order, left, top, right, bottom,
            // but into the MarkerSolid fields. Their handles come from the _bezierLine...End
            // controls instead of the ...Start ones, so each edge uses two separate Bezier
            // controls, one per group.
            var leftEnd = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.X = leftEnd.X;
            _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.Y = leftEnd.Y;
            _ebAdjustData.EbLocationL.MarkerSolidStr.IsEnableBezier = leftEnd.IsEnableBezier;
            _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.X = _bezierLineLeftEnd.BezierPoint1.X;
            _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.Y = _bezierLineLeftEnd.BezierPoint1.Y;
            _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.X = leftEnd.X;
            _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.Y = leftEnd.Y;

            // LeftEnd2 takes BezierPoint2 from _bezierLineLeftEnd, the same control that supplied
            // CtrlPoint1 to LeftEnd1 above.
            var leftEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.X = leftEnd2.X;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.Y = leftEnd2.Y;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.IsEnableBezier = leftEnd2.IsEnableBezier;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.X = leftEnd2.X;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.Y = leftEnd2.Y;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.X = _bezierLineLeftEnd.BezierPoint2.X;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.Y = _bezierLineLeftEnd.BezierPoint2.Y;

            // LeftEnd3 is written like every third point: it gets no Bezier handle and no
            // IsEnableBezier copy.
            var leftTri = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
            _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.X = leftTri.X;
            _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.Y = leftTri.Y;
            _ebAdjustData.EbLocationL.MarkerSolidMid.CtrlPoint1.X = leftTri.X;
            _ebAdjustData.EbLocationL.MarkerSolidMid.CtrlPoint1.Y = leftTri.Y;
            _ebAdjustData.EbLocationL.MarkerSolidMid.CtrlPoint2.X = leftTri.X;
            _ebAdjustData.EbLocationL.MarkerSolidMid.CtrlPoint2.Y = leftTri.Y;

            // The top edge's MarkerSolid group reads the UpperEnd tags and the _bezierLineUpperEnd
            // control.
            var upEnd = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.X = upEnd.X;
            _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.Y = upEnd.Y;
            _ebAdjustData.EbLocationT.MarkerSolidStr.IsEnableBezier = upEnd.IsEnableBezier;
            _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.X = _bezierLineUpperEnd.BezierPoint1.X;
            _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.Y = _bezierLineUpperEnd.BezierPoint1.Y;
            _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.X = upEnd.X;
            _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.Y = upEnd.Y;

            // UpperEnd2 pairs with UpperEnd1 through _bezierLineUpperEnd, taking that control's
            // second point as CtrlPoint2.
            var upEnd2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.X = upEnd2.X;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.Y = upEnd2.Y;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.IsEnableBezier = upEnd2.IsEnableBezier;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.X = upEnd2.X;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.Y = upEnd2.Y;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.X = _bezierLineUpperEnd.BezierPoint2.X;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.Y = _bezierLineUpperEnd.BezierPoint2.Y;

            // UpperEnd3 collapses its anchor and both control points onto its own position.
            var upTri = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
            _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.X = upTri.X;
            _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.Y = upTri.Y;
            _ebAdjustData.EbLocationT.MarkerSolidMid.CtrlPoint1.X = upTri.X;
            _ebAdjustData.EbLocationT.MarkerSolidMid.CtrlPoint1.Y = upTri.Y;
            _ebAdjustData.EbLocationT.MarkerSolidMid.CtrlPoint2.X = upTri.X;
            _ebAdjustData.EbLocationT.MarkerSolidMid.CtrlPoint2.Y = upTri.Y;

            // The right edge's MarkerSolid group reads the RightEnd tags and the
            // _bezierLineRightEnd control.
            var rtEnd = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.X = rtEnd.X;
            _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.Y = rtEnd.Y;
            _ebAdjustData.EbLocationR.MarkerSolidStr.IsEnableBezier = rtEnd.IsEnableBezier;
            _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.X = _bezierLineRightEnd.BezierPoint1.X;
            _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.Y = _bezierLineRightEnd.BezierPoint1.Y;
            _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.X = rtEnd.X;
            _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.Y = rtEnd.Y;

            // RightEnd2 takes CtrlPoint2 from _bezierLineRightEnd.BezierPoint2 and sets CtrlPoint1
            // to its own anchor.
            var rtEnd2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.X = rtEnd2.X;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.Y = rtEnd2.Y;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.IsEnableBezier = rtEnd2.IsEnableBezier;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.X = rtEnd2.X;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.Y = rtEnd2.Y;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.X = _bezierLineRightEnd.BezierPoint2.X;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.Y = _bezierLineRightEnd.BezierPoint2.Y;

            // RightEnd3 is the right edge's Mid marker, with all three positions equal to the
            // point.
            var rtTri = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
            _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.X = rtTri.X;
            _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.Y = rtTri.Y;
            _ebAdjustData.EbLocationR.MarkerSolidMid.CtrlPoint1.X = rtTri.X;
            _ebAdjustData.EbLocationR.MarkerSolidMid.CtrlPoint1.Y = rtTri.Y;
            _ebAdjustData.EbLocationR.MarkerSolidMid.CtrlPoint2.X = rtTri.X;
            _ebAdjustData.EbLocationR.MarkerSolidMid.CtrlPoint2.Y = rtTri.Y;

            // The bottom edge's MarkerSolid group is the last one written, using the LowerEnd tags
            // and the _bezierLineLowerEnd control.
            var lwEnd = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.X = lwEnd.X;
            _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.Y = lwEnd.Y;
            _ebAdjustData.EbLocationB.MarkerSolidStr.IsEnableBezier = lwEnd.IsEnableBezier;
            _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.X = _bezierLineLowerEnd.BezierPoint1.X;
            _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.Y = _bezierLineLowerEnd.BezierPoint1.Y;
            _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.X = lwEnd.X;
            _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.Y = lwEnd.Y;

            // LowerEnd2 pairs with LowerEnd1 through _bezierLineLowerEnd, so moving either handle
            // of that control changes both MarkerSolidStr and MarkerSolidEnd on the bottom edge.
            var lwEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.X = lwEnd2.X;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.Y = lwEnd2.Y;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.IsEnableBezier = lwEnd2.IsEnableBezier;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.X = lwEnd2.X;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.Y = lwEnd2.Y;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.X = _bezierLineLowerEnd.BezierPoint2.X;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.Y = _bezierLineLowerEnd.BezierPoint2.Y;

            // LowerEnd3 is the final lookup. Once it succeeds, all 24 markers in _ebAdjustData
            // hold the panel's current positions.
            var lwTri = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
            _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.X = lwTri.X;
            _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.Y = lwTri.Y;
            _ebAdjustData.EbLocationB.MarkerSolidMid.CtrlPoint1.X = lwTri.X;
            _ebAdjustData.EbLocationB.MarkerSolidMid.CtrlPoint1.Y = lwTri.Y;
            _ebAdjustData.EbLocationB.MarkerSolidMid.CtrlPoint2.X = lwTri.X;
            _ebAdjustData.EbLocationB.MarkerSolidMid.CtrlPoint2.Y = lwTri.Y;
        }
    }
}
