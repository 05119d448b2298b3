/*
 * Copies the current positions of the tagged anchor points and of eight Bezier line objects into
 * the edge-blending adjustment data held in _ebAdjustData. Each of the four sides (L, T, R, B) has
 * a Dot group, filled from anchors tagged …Start1/2/3, and a Solid group, filled from anchors
 * tagged …End1/2/3. Each group takes its curve handles from one Bezier line field. The first
 * anchor of a group stores the line's BezierPoint1 as CtrlPoint1, and the second anchor stores
 * BezierPoint2 as CtrlPoint2; every other control point, and all of the middle anchor's, collapse
 * onto the anchor itself. Nothing is returned, and the only effect is the in-place update of
 * _ebAdjustData.
 */
using LorviZa.Controls;
using LorviZa.Data;
using LorviZa.Model;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    public partial class Fmp3DSimEdgeBlendingPanel : UiPage
    {
        /// <summary>
        /// 保存処理
        /// </summary>
        private void SavePointsAndLines()
        {
            ///左側始点1
            AnchorPoint anchor = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            // The lookup above uses Single, so the tag must occur exactly once in
            // _anchorPointList. A missing or repeated tag throws InvalidOperationException. Fields
            // written before the throw stay changed, and the later ones keep their old values.
            // Single scans the whole list, so an anchor with a null Tag anywhere in it throws
            // NullReferenceException from the Equals call.
            _ebAdjustData.EbLocationL.MarkerDotStr.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerDotStr.Anchor.Y = anchor.Y;
            // The Bezier flag is copied only for the first and second anchor of each group. The
            // middle markers never receive it, so their IsEnableBezier keeps whatever
            // _ebAdjustData already held.
            _ebAdjustData.EbLocationL.MarkerDotStr.IsEnableBezier = anchor.IsEnableBezier;
            // _bezierLineLeftStart is shared by LeftStart1 and LeftStart2, and its first handle
            // becomes this marker's CtrlPoint1. For example, with the anchor at (100, 40) and
            // BezierPoint1 at (130, 60), the stored values are Anchor (100, 40), CtrlPoint1 (130,
            // 60) and CtrlPoint2 (100, 40).
            _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint1.X = _bezierLineLeftStart.BezierPoint1.X;
            _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint1.Y = _bezierLineLeftStart.BezierPoint1.Y;
            // CtrlPoint2 is set to the anchor's own position, so only one control point of this
            // marker differs from the anchor.
            _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint2.Y = anchor.Y;

            ///左側始点2
            anchor = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            // The second anchor mirrors the first: its position fills Anchor and CtrlPoint1, and
            // the line's second handle fills CtrlPoint2.
            _ebAdjustData.EbLocationL.MarkerDotEnd.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerDotEnd.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationL.MarkerDotEnd.IsEnableBezier = anchor.IsEnableBezier;
            _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint1.Y = anchor.Y;
            // BezierPoint2 comes from the same line object that supplied BezierPoint1 above, so
            // the Str and End markers of the group hold the two handles of one curve.
            _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint2.X = _bezierLineLeftStart.BezierPoint2.X;
            _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint2.Y = _bezierLineLeftStart.BezierPoint2.Y;

            ///左側始点中間
            anchor = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
            // The middle marker writes its position three times, as Anchor and both control
            // points, so no handle offset is kept for it.
            _ebAdjustData.EbLocationL.MarkerDotMid.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerDotMid.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationL.MarkerDotMid.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerDotMid.CtrlPoint1.Y = anchor.Y;
            _ebAdjustData.EbLocationL.MarkerDotMid.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerDotMid.CtrlPoint2.Y = anchor.Y;

            ///上側始点1
            anchor = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            // The top side repeats the left-side pattern against EbLocationT and
            // _bezierLineUpperStart, with tags that use the prefix Upper.
            _ebAdjustData.EbLocationT.MarkerDotStr.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerDotStr.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationT.MarkerDotStr.IsEnableBezier = anchor.IsEnableBezier;
            // With UpperStart1 at (0, 0) and the line's BezierPoint1 at (20, -10), MarkerDotStr
            // becomes Anchor (0, 0), CtrlPoint1 (20, -10), CtrlPoint2 (0, 0).
            _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint1.X = _bezierLineUpperStart.BezierPoint1.X;
            _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint1.Y = _bezierLineUpperStart.BezierPoint1.Y;
            _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint2.Y = anchor.Y;

            ///上側始点2
            anchor = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            // Coordinates are assigned one X and one Y at a time, so the existing Anchor and
            // CtrlPoint objects inside _ebAdjustData are updated in place rather than replaced.
            _ebAdjustData.EbLocationT.MarkerDotEnd.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerDotEnd.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationT.MarkerDotEnd.IsEnableBezier = anchor.IsEnableBezier;
            _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint1.Y = anchor.Y;
            // The second handle of the top Dot line ends up only in MarkerDotEnd.CtrlPoint2.
            _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint2.X = _bezierLineUpperStart.BezierPoint2.X;
            _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint2.Y = _bezierLineUpperStart.BezierPoint2.Y;

            ///上側始点中間
            anchor = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
            // This is the top middle anchor; as with every middle marker, IsEnableBezier is left
            // untouched here.
            _ebAdjustData.EbLocationT.MarkerDotMid.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerDotMid.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationT.MarkerDotMid.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerDotMid.CtrlPoint1.Y = anchor.Y;
            _ebAdjustData.EbLocationT.MarkerDotMid.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerDotMid.CtrlPoint2.Y = anchor.Y;

            ///右側始点1
            anchor = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            // The right side uses EbLocationR and _bezierLineRightStart. Each block reads only its
            // own anchor and line, so the side order matters only for how much is written before a
            // failed lookup.
            _ebAdjustData.EbLocationR.MarkerDotStr.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerDotStr.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationR.MarkerDotStr.IsEnableBezier = anchor.IsEnableBezier;
            _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint1.X = _bezierLineRightStart.BezierPoint1.X;
            _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint1.Y = _bezierLineRightStart.BezierPoint1.Y;
            _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint2.Y = anchor.Y;

            ///右側始点2
            anchor = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            // The tag digit selects the marker: 1 maps to Str, 2 to End and 3 to Mid. So
            // RightStart2 fills MarkerDotEnd, not the middle marker.
            _ebAdjustData.EbLocationR.MarkerDotEnd.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerDotEnd.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationR.MarkerDotEnd.IsEnableBezier = anchor.IsEnableBezier;
            _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint1.Y = anchor.Y;
            // For example, RightStart2 at (640, 200) with BezierPoint2 at (610, 240) stores Anchor
            // (640, 200), CtrlPoint1 (640, 200) and CtrlPoint2 (610, 240).
            _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint2.X = _bezierLineRightStart.BezierPoint2.X;
            _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint2.Y = _bezierLineRightStart.BezierPoint2.Y;

            ///右側始点中間
            anchor = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
            // RightStart3 fills MarkerDotMid, with the three point fields all equal to the anchor.
            _ebAdjustData.EbLocationR.MarkerDotMid.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerDotMid.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationR.MarkerDotMid.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerDotMid.CtrlPoint1.Y = anchor.Y;
            _ebAdjustData.EbLocationR.MarkerDotMid.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerDotMid.CtrlPoint2.Y = anchor.Y;

            ///下側始点1
            anchor = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            // The bottom side uses EbLocationB and tags prefixed Lower. This block and the two
            // after it complete the Dot groups, all of which are built from …Start anchors.
            _ebAdjustData.EbLocationB.MarkerDotStr.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerDotStr.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationB.MarkerDotStr.IsEnableBezier = anchor.IsEnableBezier;
            // _bezierLineLowerStart supplies BezierPoint1 here and BezierPoint2 for LowerStart2
            // below.
            _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint1.X = _bezierLineLowerStart.BezierPoint1.X;
            _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint1.Y = _bezierLineLowerStart.BezierPoint1.Y;
            _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint2.Y = anchor.Y;

            ///下側始点2
            anchor = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            _ebAdjustData.EbLocationB.MarkerDotEnd.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerDotEnd.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationB.MarkerDotEnd.IsEnableBezier = anchor.IsEnableBezier;
            // As for every second anchor, CtrlPoint1 collapses onto the anchor position.
            _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint1.Y = anchor.Y;
            _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint2.X = _bezierLineLowerStart.BezierPoint2.X;
            _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint2.Y = _bezierLineLowerStart.BezierPoint2.Y;

            ///下側始点中間
            anchor = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
            // This is the last Dot marker; after it, every MarkerDot field of all four sides has
            // been rewritten.
            _ebAdjustData.EbLocationB.MarkerDotMid.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerDotMid.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationB.MarkerDotMid.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerDotMid.CtrlPoint1.Y = anchor.Y;
            _ebAdjustData.EbLocationB.MarkerDotMid.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerDotMid.CtrlPoint2.Y = anchor.Y;

            ///左側終端1
            anchor = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            // From here the same three-marker pattern runs over the …End anchors. These fill
            // MarkerSolidStr, MarkerSolidEnd and MarkerSolidMid of each side.
            _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationL.MarkerSolidStr.IsEnableBezier = anchor.IsEnableBezier;
            // The Solid group reads _bezierLineLeftEnd, not _bezierLineLeftStart, so each side
            // draws its handles from two separate lines.
            _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.X = _bezierLineLeftEnd.BezierPoint1.X;
            _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.Y = _bezierLineLeftEnd.BezierPoint1.Y;
            _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.Y = anchor.Y;

            ///左側終端2
            anchor = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            // LeftEnd2 fills MarkerSolidEnd, taking its CtrlPoint2 from
            // _bezierLineLeftEnd.BezierPoint2 below.
            _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.IsEnableBezier = anchor.IsEnableBezier;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.Y = anchor.Y;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.X = _bezierLineLeftEnd.BezierPoint2.X;
            _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.Y = _bezierLineLeftEnd.BezierPoint2.Y;

            ///左側終端中間
            anchor = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
            // The left Solid middle marker collapses all three points onto LeftEnd3 and does not
            // copy its Bezier flag.
            _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationL.MarkerSolidMid.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerSolidMid.CtrlPoint1.Y = anchor.Y;
            _ebAdjustData.EbLocationL.MarkerSolidMid.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationL.MarkerSolidMid.CtrlPoint2.Y = anchor.Y;

            ///上側終端1
            anchor = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            // The top Solid group pairs UpperEnd anchors with _bezierLineUpperEnd under
            // EbLocationT.
            _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationT.MarkerSolidStr.IsEnableBezier = anchor.IsEnableBezier;
            // With UpperEnd1 at (300, 20) and BezierPoint1 at (320, 35), the stored values are
            // CtrlPoint1 (320, 35) and CtrlPoint2 (300, 20).
            _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.X = _bezierLineUpperEnd.BezierPoint1.X;
            _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.Y = _bezierLineUpperEnd.BezierPoint1.Y;
            _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.Y = anchor.Y;

            ///上側終端2
            anchor = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            // UpperEnd2 uses the mirrored layout: it fills Anchor and CtrlPoint1 itself and takes
            // CtrlPoint2 from the line.
            _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.IsEnableBezier = anchor.IsEnableBezier;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.Y = anchor.Y;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.X = _bezierLineUpperEnd.BezierPoint2.X;
            _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.Y = _bezierLineUpperEnd.BezierPoint2.Y;

            ///上側終端中間
            anchor = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
            // This is the top Solid middle marker: it is written entirely from the UpperEnd3
            // anchor.
            _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationT.MarkerSolidMid.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerSolidMid.CtrlPoint1.Y = anchor.Y;
            _ebAdjustData.EbLocationT.MarkerSolidMid.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationT.MarkerSolidMid.CtrlPoint2.Y = anchor.Y;

            ///右側終端1
            anchor = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            // The right Solid group pairs RightEnd anchors with _bezierLineRightEnd under
            // EbLocationR.
            _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationR.MarkerSolidStr.IsEnableBezier = anchor.IsEnableBezier;
            _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.X = _bezierLineRightEnd.BezierPoint1.X;
            _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.Y = _bezierLineRightEnd.BezierPoint1.Y;
            _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.Y = anchor.Y;

            ///右側終端2
            anchor = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            // RightEnd2 copies its Bezier flag, as every second anchor does.
            _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.IsEnableBezier = anchor.IsEnableBezier;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.Y = anchor.Y;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.X = _bezierLineRightEnd.BezierPoint2.X;
            _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.Y = _bezierLineRightEnd.BezierPoint2.Y;

            ///右側終端中間
            anchor = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
            // RightEnd3 gives MarkerSolidMid three identical points.
            _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationR.MarkerSolidMid.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerSolidMid.CtrlPoint1.Y = anchor.Y;
            _ebAdjustData.EbLocationR.MarkerSolidMid.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationR.MarkerSolidMid.CtrlPoint2.Y = anchor.Y;

            ///下側終端1
            anchor = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            // The bottom Solid group pairs LowerEnd anchors with _bezierLineLowerEnd under
            // EbLocationB, and it is the last group written.
            _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationB.MarkerSolidStr.IsEnableBezier = anchor.IsEnableBezier;
            // The line's first handle is the only value in this block that does not come from the
            // LowerEnd1 anchor.
            _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.X = _bezierLineLowerEnd.BezierPoint1.X;
            _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.Y = _bezierLineLowerEnd.BezierPoint1.Y;
            _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.Y = anchor.Y;

            ///下側終端2
            anchor = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            // A failed lookup for LowerEnd2 or LowerEnd3 would leave only these last markers
            // unchanged.
            _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.IsEnableBezier = anchor.IsEnableBezier;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.Y = anchor.Y;
            // The line's second handle is the last Bezier value saved by the method.
            _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.X = _bezierLineLowerEnd.BezierPoint2.X;
            _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.Y = _bezierLineLowerEnd.BezierPoint2.Y;

            ///下側終端中間
            anchor = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
            // This is the final middle marker. Once it is written, all 24 tagged anchors have been
            // copied, and each of the eight lines has given both of its handles to _ebAdjustData.
            _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.Y = anchor.Y;
            _ebAdjustData.EbLocationB.MarkerSolidMid.CtrlPoint1.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerSolidMid.CtrlPoint1.Y = anchor.Y;
            _ebAdjustData.EbLocationB.MarkerSolidMid.CtrlPoint2.X = anchor.X;
            _ebAdjustData.EbLocationB.MarkerSolidMid.CtrlPoint2.Y = anchor.Y;
        }
    }
}
