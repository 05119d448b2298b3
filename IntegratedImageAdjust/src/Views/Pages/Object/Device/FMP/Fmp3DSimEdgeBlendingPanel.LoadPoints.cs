/*
 * Copies saved edge-blending geometry from _ebAdjustData onto the page's editable overlay. It
 * works through the four edges in a fixed order: left (EbLocationL), top (EbLocationT), right
 * (EbLocationR) and bottom (EbLocationB). For each edge it positions six AnchorPoint objects,
 * found in the shared _anchorPointList by their Tag, loads the control points of two Bezier line
 * fields and redraws them. It then records the edge's Enable state as one bit in _lineFlg and
 * turns the matching blending area on or off through SetEdgeBlendingAreaEnable. After all four
 * edges are loaded, any anchor selection held in _selectedAnchorPoint is cleared.
 */
using System;
using System.Linq;
using System.Windows;
using LorviZa.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimEdgeBlendingPanel : UiPage
    {
        /// <summary>
        /// Rebuilds every marker and curve from _ebAdjustData in one pass, so it can be called
        /// whenever that data has been replaced. Each lookup uses Single(), so _anchorPointList
        /// must hold exactly one anchor for each of the twenty-four tags used here. A missing or
        /// duplicated tag throws InvalidOperationException partway through, leaving the earlier
        /// edges updated and the later ones untouched. An anchor whose Tag is null would throw
        /// NullReferenceException inside the predicate.
        /// </summary>
        private void LoadPointsAndLines()
        {
            // The dotted-line anchors of each edge use the tags ending in Start1, Start2 and
            // Start3 and are fed from MarkerDotStr, MarkerDotEnd and MarkerDotMid. The solid-line
            // anchors use the tags ending in End1, End2 and End3 instead.
            AnchorPoint markerDotLeftStr = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            markerDotLeftStr.X = _ebAdjustData.EbLocationL.MarkerDotStr.Anchor.X;
            markerDotLeftStr.Y = _ebAdjustData.EbLocationL.MarkerDotStr.Anchor.Y;
            markerDotLeftStr.IsEnableBezier = _ebAdjustData.EbLocationL.MarkerDotStr.IsEnableBezier;
            // Move is called only after X, Y and IsEnableBezier have all been assigned, so it acts
            // on the anchor's complete new state rather than on a partly updated one.
            markerDotLeftStr.Move();
            AnchorPoint markerDotLeftEnd = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            markerDotLeftEnd.X = _ebAdjustData.EbLocationL.MarkerDotEnd.Anchor.X;
            markerDotLeftEnd.Y = _ebAdjustData.EbLocationL.MarkerDotEnd.Anchor.Y;
            markerDotLeftEnd.IsEnableBezier = _ebAdjustData.EbLocationL.MarkerDotEnd.IsEnableBezier;
            markerDotLeftEnd.Move();
            // The third anchor of each group receives only X and Y. Its IsEnableBezier is not
            // assigned here, so it keeps whatever value it already had.
            AnchorPoint markerDotLeftMid = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
            markerDotLeftMid.X = _ebAdjustData.EbLocationL.MarkerDotMid.Anchor.X;
            markerDotLeftMid.Y = _ebAdjustData.EbLocationL.MarkerDotMid.Anchor.Y;
            markerDotLeftMid.Move();
            // The curve takes two control points from each end marker: BezierPoint1 and Point1
            // come from the start marker's CtrlPoint1 and CtrlPoint2, and Point2 and BezierPoint2
            // come from the end marker's CtrlPoint1 and CtrlPoint2. Each value is copied into a
            // new Point from its X and Y.
            _bezierLineLeftStart.BezierPoint1 = new Point(_ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint1.X, _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint1.Y);
            _bezierLineLeftStart.Point1 = new Point(_ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint2.X, _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint2.Y);
            _bezierLineLeftStart.Point2 = new Point(_ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint1.X, _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint1.Y);
            _bezierLineLeftStart.BezierPoint2 = new Point(_ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint2.X, _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint2.Y);
            // Refresh comes after all four points are set, so the line is redrawn once, from a
            // consistent set of control points.
            _bezierLineLeftStart.Refresh();
            // The solid-line group repeats the dotted-line pattern, using the MarkerSolid entries
            // and the second Bezier line of the edge.
            AnchorPoint markerSolidLeftStr = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            markerSolidLeftStr.X = _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.X;
            markerSolidLeftStr.Y = _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.Y;
            markerSolidLeftStr.IsEnableBezier = _ebAdjustData.EbLocationL.MarkerSolidStr.IsEnableBezier;
            markerSolidLeftStr.Move();
            AnchorPoint markerSolidLeftEnd = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            markerSolidLeftEnd.X = _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.X;
            markerSolidLeftEnd.Y = _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.Y;
            markerSolidLeftEnd.IsEnableBezier = _ebAdjustData.EbLocationL.MarkerSolidEnd.IsEnableBezier;
            markerSolidLeftEnd.Move();
            AnchorPoint markerSolidLeftMid = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
            markerSolidLeftMid.X = _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.X;
            markerSolidLeftMid.Y = _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.Y;
            markerSolidLeftMid.Move();
            // Uses the same point mapping as the dotted curve, with MarkerSolidStr supplying the
            // first two points and MarkerSolidEnd the last two.
            _bezierLineLeftEnd.BezierPoint1 = new Point(_ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.X, _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.Y);
            _bezierLineLeftEnd.Point1 = new Point(_ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.X, _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.Y);
            _bezierLineLeftEnd.Point2 = new Point(_ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.X, _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.Y);
            _bezierLineLeftEnd.BezierPoint2 = new Point(_ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.X, _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.Y);
            _bezierLineLeftEnd.Refresh();
            // Each edge owns one bit of _lineFlg: 0x01 for left, 0x02 for top, 0x04 for right and
            // 0x08 for bottom. Setting or clearing a bit leaves the other edges' bits untouched.
            // For example, 0x0F with top disabled becomes 0x0F & ~0x02 = 0x0D.
            if (_ebAdjustData.EbLocationL.Enable)
            {
                _lineFlg |= 0x01;
            }
            else
            {
                _lineFlg &= ~0x01;
            }
            // The blending area is enabled only when three conditions all hold: ControlMode is 0,
            // the global EbSetting.Enable is true, and this edge's Enable is true. Every other
            // combination passes false. The _lineFlg bit above ignores ControlMode and
            // EbSetting.Enable, so the two can disagree. For example, with ControlMode 1 and the
            // left edge enabled, bit 0x01 is set but area 0 is still disabled.
            if (_ebAdjustData.EbSetting.ControlMode == 0)
            {
                if (_ebAdjustData.EbSetting.Enable)
                {
                    // Area index 0 is the left edge. The top, right and bottom edges use indices
                    // 1, 2 and 3 further down.
                    SetEdgeBlendingAreaEnable(0, _ebAdjustData.EbLocationL.Enable);
                }
                else
                {
                    SetEdgeBlendingAreaEnable(0, false);
                }
            }
            else
            {
                SetEdgeBlendingAreaEnable(0, false);
            }
            // The top edge reads EbLocationT and uses the tags beginning with Upper, following the
            // same anchor, curve, flag and area steps as the left edge.
            AnchorPoint markerDotUpperStr = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            markerDotUpperStr.X = _ebAdjustData.EbLocationT.MarkerDotStr.Anchor.X;
            markerDotUpperStr.Y = _ebAdjustData.EbLocationT.MarkerDotStr.Anchor.Y;
            markerDotUpperStr.IsEnableBezier = _ebAdjustData.EbLocationT.MarkerDotStr.IsEnableBezier;
            markerDotUpperStr.Move();
            AnchorPoint markerDotUpperEnd = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            markerDotUpperEnd.X = _ebAdjustData.EbLocationT.MarkerDotEnd.Anchor.X;
            markerDotUpperEnd.Y = _ebAdjustData.EbLocationT.MarkerDotEnd.Anchor.Y;
            markerDotUpperEnd.IsEnableBezier = _ebAdjustData.EbLocationT.MarkerDotEnd.IsEnableBezier;
            markerDotUpperEnd.Move();
            AnchorPoint markerDotUpperMid = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
            markerDotUpperMid.X = _ebAdjustData.EbLocationT.MarkerDotMid.Anchor.X;
            markerDotUpperMid.Y = _ebAdjustData.EbLocationT.MarkerDotMid.Anchor.Y;
            markerDotUpperMid.Move();
            // Loads the top dotted curve using the same cross-mapping: the Str marker supplies
            // BezierPoint1 and Point1, and the End marker supplies Point2 and BezierPoint2.
            _bezierLineUpperStart.BezierPoint1 = new Point(_ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint1.X, _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint1.Y);
            _bezierLineUpperStart.Point1 = new Point(_ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint2.X, _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint2.Y);
            _bezierLineUpperStart.Point2 = new Point(_ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint1.X, _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint1.Y);
            _bezierLineUpperStart.BezierPoint2 = new Point(_ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint2.X, _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint2.Y);
            _bezierLineUpperStart.Refresh();
            AnchorPoint markerSolidUpperStr = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            markerSolidUpperStr.X = _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.X;
            markerSolidUpperStr.Y = _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.Y;
            markerSolidUpperStr.IsEnableBezier = _ebAdjustData.EbLocationT.MarkerSolidStr.IsEnableBezier;
            markerSolidUpperStr.Move();
            AnchorPoint markerSolidUpperEnd = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            markerSolidUpperEnd.X = _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.X;
            markerSolidUpperEnd.Y = _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.Y;
            markerSolidUpperEnd.IsEnableBezier = _ebAdjustData.EbLocationT.MarkerSolidEnd.IsEnableBezier;
            markerSolidUpperEnd.Move();
            AnchorPoint markerSolidUpperMid = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
            markerSolidUpperMid.X = _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.X;
            markerSolidUpperMid.Y = _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.Y;
            markerSolidUpperMid.Move();
            // The top solid curve takes its four control points from MarkerSolidStr and
            // MarkerSolidEnd of EbLocationT.
            _bezierLineUpperEnd.BezierPoint1 = new Point(_ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.X, _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.Y);
            _bezierLineUpperEnd.Point1 = new Point(_ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.X, _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.Y);
            _bezierLineUpperEnd.Point2 = new Point(_ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.X, _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.Y);
            _bezierLineUpperEnd.BezierPoint2 = new Point(_ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.X, _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.Y);
            _bezierLineUpperEnd.Refresh();
            // Bit 0x02 of _lineFlg tracks the top edge.
            if (_ebAdjustData.EbLocationT.Enable)
            {
                _lineFlg |= 0x02;
            }
            else
            {
                _lineFlg &= ~0x02;
            }
            // Area index 1 follows the same three-way condition as index 0, using
            // EbLocationT.Enable as the edge condition.
            if (_ebAdjustData.EbSetting.ControlMode == 0)
            {
                if (_ebAdjustData.EbSetting.Enable)
                {
                    SetEdgeBlendingAreaEnable(1, _ebAdjustData.EbLocationT.Enable);
                }
                else
                {
                    SetEdgeBlendingAreaEnable(1, false);
                }
            }
            else
            {
                SetEdgeBlendingAreaEnable(1, false);
            }
            // The right edge reads EbLocationR and the tags beginning with Right.
            AnchorPoint markerDotRightStr = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            markerDotRightStr.X = _ebAdjustData.EbLocationR.MarkerDotStr.Anchor.X;
            markerDotRightStr.Y = _ebAdjustData.EbLocationR.MarkerDotStr.Anchor.Y;
            markerDotRightStr.IsEnableBezier = _ebAdjustData.EbLocationR.MarkerDotStr.IsEnableBezier;
            markerDotRightStr.Move();
            AnchorPoint markerDotRightEnd = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            markerDotRightEnd.X = _ebAdjustData.EbLocationR.MarkerDotEnd.Anchor.X;
            markerDotRightEnd.Y = _ebAdjustData.EbLocationR.MarkerDotEnd.Anchor.Y;
            markerDotRightEnd.IsEnableBezier = _ebAdjustData.EbLocationR.MarkerDotEnd.IsEnableBezier;
            markerDotRightEnd.Move();
            AnchorPoint markerDotRightMid = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
            markerDotRightMid.X = _ebAdjustData.EbLocationR.MarkerDotMid.Anchor.X;
            markerDotRightMid.Y = _ebAdjustData.EbLocationR.MarkerDotMid.Anchor.Y;
            markerDotRightMid.Move();
            // Loads the right dotted curve from the control points of MarkerDotStr and
            // MarkerDotEnd.
            _bezierLineRightStart.BezierPoint1 = new Point(_ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint1.X, _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint1.Y);
            _bezierLineRightStart.Point1 = new Point(_ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint2.X, _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint2.Y);
            _bezierLineRightStart.Point2 = new Point(_ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint1.X, _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint1.Y);
            _bezierLineRightStart.BezierPoint2 = new Point(_ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint2.X, _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint2.Y);
            _bezierLineRightStart.Refresh();
            AnchorPoint markerSolidRightStr = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            markerSolidRightStr.X = _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.X;
            markerSolidRightStr.Y = _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.Y;
            markerSolidRightStr.IsEnableBezier = _ebAdjustData.EbLocationR.MarkerSolidStr.IsEnableBezier;
            markerSolidRightStr.Move();
            AnchorPoint markerSolidRightEnd = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            markerSolidRightEnd.X = _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.X;
            markerSolidRightEnd.Y = _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.Y;
            markerSolidRightEnd.IsEnableBezier = _ebAdjustData.EbLocationR.MarkerSolidEnd.IsEnableBezier;
            markerSolidRightEnd.Move();
            AnchorPoint markerSolidRightMid = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
            markerSolidRightMid.X = _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.X;
            markerSolidRightMid.Y = _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.Y;
            markerSolidRightMid.Move();
            // Loads the right solid curve from the control points of MarkerSolidStr and
            // MarkerSolidEnd.
            _bezierLineRightEnd.BezierPoint1 = new Point(_ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.X, _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.Y);
            _bezierLineRightEnd.Point1 = new Point(_ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.X, _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.Y);
            _bezierLineRightEnd.Point2 = new Point(_ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.X, _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.Y);
            _bezierLineRightEnd.BezierPoint2 = new Point(_ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.X, _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.Y);
            _bezierLineRightEnd.Refresh();
            // Bit 0x04 of _lineFlg tracks the right edge.
            if (_ebAdjustData.EbLocationR.Enable)
            {
                _lineFlg |= 0x04;
            }
            else
            {
                _lineFlg &= ~0x04;
            }
            // Area index 2 is enabled only if ControlMode is 0 and both EbSetting.Enable and
            // EbLocationR.Enable are true.
            if (_ebAdjustData.EbSetting.ControlMode == 0)
            {
                if (_ebAdjustData.EbSetting.Enable)
                {
                    SetEdgeBlendingAreaEnable(2, _ebAdjustData.EbLocationR.Enable);
                }
                else
                {
                    SetEdgeBlendingAreaEnable(2, false);
                }
            }
            else
            {
                SetEdgeBlendingAreaEnable(2, false);
            }
            // The bottom edge reads EbLocationB but uses the tags beginning with Lower, so the
            // data name and the tag prefix differ for this edge.
            AnchorPoint markerDotBottomStr = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            markerDotBottomStr.X = _ebAdjustData.EbLocationB.MarkerDotStr.Anchor.X;
            markerDotBottomStr.Y = _ebAdjustData.EbLocationB.MarkerDotStr.Anchor.Y;
            markerDotBottomStr.IsEnableBezier = _ebAdjustData.EbLocationB.MarkerDotStr.IsEnableBezier;
            markerDotBottomStr.Move();
            AnchorPoint markerDotBottomEnd = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            markerDotBottomEnd.X = _ebAdjustData.EbLocationB.MarkerDotEnd.Anchor.X;
            markerDotBottomEnd.Y = _ebAdjustData.EbLocationB.MarkerDotEnd.Anchor.Y;
            markerDotBottomEnd.IsEnableBezier = _ebAdjustData.EbLocationB.MarkerDotEnd.IsEnableBezier;
            markerDotBottomEnd.Move();
            AnchorPoint markerDotBottomMid = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
            markerDotBottomMid.X = _ebAdjustData.EbLocationB.MarkerDotMid.Anchor.X;
            markerDotBottomMid.Y = _ebAdjustData.EbLocationB.MarkerDotMid.Anchor.Y;
            markerDotBottomMid.Move();
            // Loads the bottom dotted curve from the control points of MarkerDotStr and
            // MarkerDotEnd of EbLocationB.
            _bezierLineLowerStart.BezierPoint1 = new Point(_ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint1.X, _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint1.Y);
            _bezierLineLowerStart.Point1 = new Point(_ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint2.X, _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint2.Y);
            _bezierLineLowerStart.Point2 = new Point(_ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint1.X, _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint1.Y);
            _bezierLineLowerStart.BezierPoint2 = new Point(_ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint2.X, _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint2.Y);
            _bezierLineLowerStart.Refresh();
            AnchorPoint markerSolidBottomStr = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            markerSolidBottomStr.X = _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.X;
            markerSolidBottomStr.Y = _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.Y;
            markerSolidBottomStr.IsEnableBezier = _ebAdjustData.EbLocationB.MarkerSolidStr.IsEnableBezier;
            markerSolidBottomStr.Move();
            AnchorPoint markerSolidBottomEnd = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            markerSolidBottomEnd.X = _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.X;
            markerSolidBottomEnd.Y = _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.Y;
            markerSolidBottomEnd.IsEnableBezier = _ebAdjustData.EbLocationB.MarkerSolidEnd.IsEnableBezier;
            markerSolidBottomEnd.Move();
            AnchorPoint markerSolidBottomMid = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
            markerSolidBottomMid.X = _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.X;
            markerSolidBottomMid.Y = _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.Y;
            markerSolidBottomMid.Move();
            // Loads the bottom solid curve from the control points of MarkerSolidStr and
            // MarkerSolidEnd of EbLocationB.
            _bezierLineLowerEnd.BezierPoint1 = new Point(_ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.X, _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.Y);
            _bezierLineLowerEnd.Point1 = new Point(_ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.X, _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.Y);
            _bezierLineLowerEnd.Point2 = new Point(_ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.X, _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.Y);
            _bezierLineLowerEnd.BezierPoint2 = new Point(_ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.X, _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.Y);
            _bezierLineLowerEnd.Refresh();
            // Bit 0x08 of _lineFlg tracks the bottom edge. Once this step runs, the low four bits
            // reflect all four edges.
            if (_ebAdjustData.EbLocationB.Enable)
            {
                _lineFlg |= 0x08;
            }
            else
            {
                _lineFlg &= ~0x08;
            }
            // Area index 3 follows the same rule as the other edges, using EbLocationB.Enable as
            // the edge condition.
            if (_ebAdjustData.EbSetting.ControlMode == 0)
            {
                if (_ebAdjustData.EbSetting.Enable)
                {
                    SetEdgeBlendingAreaEnable(3, _ebAdjustData.EbLocationB.Enable);
                }
                else
                {
                    SetEdgeBlendingAreaEnable(3, false);
                }
            }
            else
            {
                SetEdgeBlendingAreaEnable(3, false);
            }

            // Runs last, after every anchor has moved, so no selection survives across the reload.
            // _selectedAnchorPoint must be non-null here, since its IsSelected is read without a
            // check.
            if (_selectedAnchorPoint.IsSelected)
            {
                _selectedAnchorPoint.IsSelected = false;
                // The selection is cleared first and then SetBezierLineVisibility is called with
                // false. Both steps happen only when an anchor was selected.
                SetBezierLineVisibility(false);
            }
        }

    }

}
