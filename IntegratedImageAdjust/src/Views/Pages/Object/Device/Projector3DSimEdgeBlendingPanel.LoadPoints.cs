/*
 * Copies the stored edge-blending marker data in _ebAdjustData onto the on-screen correction lines
 * for the four edges, in the order left, upper, right, lower. For each edge it places six tagged
 * anchor points and two Bezier lines, then sets that edge's bit in _lineFlg and switches its
 * blending area on or off. The same data decides both the bit and the area, so the cursor flags
 * and the area display stay in step. At the end any selected anchor point is deselected, so no
 * handle stays selected from the layout that was on screen before.
 */
#nullable disable
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Concurrent;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Security.Policy;
using System.Windows.Media.Effects;
using Newtonsoft.Json.Linq;
using LorviZa.Controls;
using System.Printing;
using Image = System.Windows.Controls.Image;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// エッジブレンディング設定画面
    /// </summary>
    public partial class Projector3DSimEdgeBlendingPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// 補正線の表示
        /// </summary>
        private void LoadPointsAndLines()
        {
            //カーソル左開始線
            AnchorPoint startL1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            // Single throws when no point or more than one point carries the tag, so
            // _anchorPointList must hold exactly one point for each of the 24 tags used here (six
            // per edge). The X and Y fields are assigned one by one, not as a Point.
            startL1.X = _ebAdjustData.EbLocationL.MarkerDotStr.Anchor.X;
            startL1.Y = _ebAdjustData.EbLocationL.MarkerDotStr.Anchor.Y;
            // Only the outer anchors (tags ending in 1 and 2) take IsEnableBezier from the data.
            // The middle anchor (tag ending in 3) never has it assigned here, so it keeps whatever
            // value it already had.
            startL1.IsEnableBezier = _ebAdjustData.EbLocationL.MarkerDotStr.IsEnableBezier;
            // Move is called only after X, Y and IsEnableBezier are all assigned, so it works with
            // the loaded values rather than a half-updated point.
            startL1.Move();
            // The second anchor of the dotted start line comes from MarkerDotEnd, the far end of
            // the same line whose first anchor came from MarkerDotStr.
            AnchorPoint startL2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            startL2.X = _ebAdjustData.EbLocationL.MarkerDotEnd.Anchor.X;
            startL2.Y = _ebAdjustData.EbLocationL.MarkerDotEnd.Anchor.Y;
            startL2.IsEnableBezier = _ebAdjustData.EbLocationL.MarkerDotEnd.IsEnableBezier;
            startL2.Move();
            AnchorPoint startL3 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
            // MarkerDotMid supplies only an anchor position; no control point of the curve below
            // is read from it.
            startL3.X = _ebAdjustData.EbLocationL.MarkerDotMid.Anchor.X;
            startL3.Y = _ebAdjustData.EbLocationL.MarkerDotMid.Anchor.Y;
            startL3.Move();
            // The four curve points come from the two outer markers in a fixed order:
            // MarkerDotStr.CtrlPoint1 → BezierPoint1, MarkerDotStr.CtrlPoint2 → Point1,
            // MarkerDotEnd.CtrlPoint1 → Point2, MarkerDotEnd.CtrlPoint2 → BezierPoint2. The
            // swapped-looking property names match this mapping, which recurs unchanged for all
            // eight lines in this method.
            _bezierLineLeftStart.BezierPoint1 = new Point(_ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint1.X, _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint1.Y);
            _bezierLineLeftStart.Point1 = new Point(_ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint2.X, _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint2.Y);
            _bezierLineLeftStart.Point2 = new Point(_ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint1.X, _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint1.Y);
            _bezierLineLeftStart.BezierPoint2 = new Point(_ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint2.X, _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint2.Y);
            // Refresh comes after all four points are set, so the line is redrawn once from a
            // complete set of points.
            _bezierLineLeftStart.Refresh();
            //カーソル左終端線
            AnchorPoint endL1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            // The end line of the left edge uses the MarkerSolid* entries the same way the start
            // line used MarkerDot*: Str gives tag 1, End gives tag 2 and Mid gives tag 3.
            endL1.X = _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.X;
            endL1.Y = _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.Y;
            endL1.IsEnableBezier = _ebAdjustData.EbLocationL.MarkerSolidStr.IsEnableBezier;
            endL1.Move();
            AnchorPoint endL2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            endL2.X = _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.X;
            endL2.Y = _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.Y;
            endL2.IsEnableBezier = _ebAdjustData.EbLocationL.MarkerSolidEnd.IsEnableBezier;
            endL2.Move();
            AnchorPoint endL3 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
            endL3.X = _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.X;
            endL3.Y = _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.Y;
            endL3.Move();
            // Same control-point mapping as the start line, taken from MarkerSolidStr and
            // MarkerSolidEnd.
            _bezierLineLeftEnd.BezierPoint1 = new Point(_ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.X, _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.Y);
            _bezierLineLeftEnd.Point1 = new Point(_ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.X, _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.Y);
            _bezierLineLeftEnd.Point2 = new Point(_ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.X, _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.Y);
            _bezierLineLeftEnd.BezierPoint2 = new Point(_ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.X, _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.Y);
            _bezierLineLeftEnd.Refresh();
            // The left cursor bit is on only when the left edge is enabled and AutoFlg is false.
            // For example, Enable true with AutoFlg true clears the bit.
            if (_ebAdjustData.EbLocationL.Enable && !_ebAdjustData.AutoFlg)
            {
                // OR-ing sets the LEFT bit and leaves any UPPER, RIGHT or LOWER bits as they are.
                _lineFlg |= (IsCursorActive.LEFT);
            }
            else
            {
                // AND with the complement clears only LEFT. If _lineFlg held LEFT and UPPER, UPPER
                // is still set afterwards.
                _lineFlg &= ~IsCursorActive.LEFT;
            }

            // The blending area can be shown only in AdvanceSetting mode. Every other mode goes to
            // the else branch and disables it.
            if (_ebAdjustData.EbSetting.ControlMode == EbCtrlMode.AdvanceSetting)
            {
                if (_ebAdjustData.EbSetting.Enable)
                {
                    // Inside AdvanceSetting with blending on, the area follows the same test as
                    // the cursor bit. For example, EbLocationL.Enable true and AutoFlg false gives
                    // true; either condition failing gives false.
                    this.SetEdgeBlendingAreaEnable((int)EbPosition.Left, _ebAdjustData.EbLocationL.Enable && ! _ebAdjustData.AutoFlg);
                }
                else
                {
                    // With the global EbSetting.Enable off, the left area is disabled even if
                    // EbLocationL.Enable is true.
                    this.SetEdgeBlendingAreaEnable((int)EbPosition.Left, false);
                }
            }
            else
            {
                // Outside AdvanceSetting the area is disabled, but _lineFlg was already updated
                // above without checking the mode. The cursor bit can therefore be on while the
                // area is off.
                this.SetEdgeBlendingAreaEnable((int)EbPosition.Left, false);
            }

            //カーソル上開始線
            AnchorPoint startT1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            // The upper edge repeats the left-edge steps using EbLocationT and the tags
            // UpperStart1–3 and UpperEnd1–3.
            startT1.X = _ebAdjustData.EbLocationT.MarkerDotStr.Anchor.X;
            startT1.Y = _ebAdjustData.EbLocationT.MarkerDotStr.Anchor.Y;
            startT1.IsEnableBezier = _ebAdjustData.EbLocationT.MarkerDotStr.IsEnableBezier;
            startT1.Move();
            AnchorPoint startT2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            startT2.X = _ebAdjustData.EbLocationT.MarkerDotEnd.Anchor.X;
            startT2.Y = _ebAdjustData.EbLocationT.MarkerDotEnd.Anchor.Y;
            startT2.IsEnableBezier = _ebAdjustData.EbLocationT.MarkerDotEnd.IsEnableBezier;
            startT2.Move();
            AnchorPoint startT3 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
            startT3.X = _ebAdjustData.EbLocationT.MarkerDotMid.Anchor.X;
            startT3.Y = _ebAdjustData.EbLocationT.MarkerDotMid.Anchor.Y;
            startT3.Move();
            // Same Str/End control-point mapping, applied to the top dotted line.
            _bezierLineUpperStart.BezierPoint1 = new Point(_ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint1.X, _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint1.Y);
            _bezierLineUpperStart.Point1 = new Point(_ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint2.X, _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint2.Y);
            _bezierLineUpperStart.Point2 = new Point(_ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint1.X, _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint1.Y);
            _bezierLineUpperStart.BezierPoint2 = new Point(_ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint2.X, _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint2.Y);
            _bezierLineUpperStart.Refresh();
            //カーソル上終端線
            AnchorPoint endT1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            endT1.X = _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.X;
            endT1.Y = _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.Y;
            endT1.IsEnableBezier = _ebAdjustData.EbLocationT.MarkerSolidStr.IsEnableBezier;
            endT1.Move();
            AnchorPoint endT2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            endT2.X = _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.X;
            endT2.Y = _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.Y;
            endT2.IsEnableBezier = _ebAdjustData.EbLocationT.MarkerSolidEnd.IsEnableBezier;
            endT2.Move();
            AnchorPoint endT3 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
            endT3.X = _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.X;
            endT3.Y = _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.Y;
            endT3.Move();
            // Same mapping from MarkerSolidStr and MarkerSolidEnd of the top edge.
            _bezierLineUpperEnd.BezierPoint1 = new Point(_ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.X, _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.Y);
            _bezierLineUpperEnd.Point1 = new Point(_ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.X, _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.Y);
            _bezierLineUpperEnd.Point2 = new Point(_ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.X, _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.Y);
            _bezierLineUpperEnd.BezierPoint2 = new Point(_ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.X, _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.Y);
            _bezierLineUpperEnd.Refresh();
            // Same rule for the UPPER bit: the top edge must be enabled and AutoFlg must be false.
            if (_ebAdjustData.EbLocationT.Enable && !_ebAdjustData.AutoFlg)
            {
                _lineFlg |= (IsCursorActive.UPPER);
            }
            else
            {
                _lineFlg &= ~IsCursorActive.UPPER;
            }

            // Same three-level decision as the left edge: the mode must be AdvanceSetting, the
            // global setting must be enabled, and then the edge test applies.
            if (_ebAdjustData.EbSetting.ControlMode == EbCtrlMode.AdvanceSetting)
            {
                if (_ebAdjustData.EbSetting.Enable)
                {
                    // For example, EbSetting.Enable true, EbLocationT.Enable false and AutoFlg
                    // false gives false here.
                    this.SetEdgeBlendingAreaEnable((int)EbPosition.Upper, _ebAdjustData.EbLocationT.Enable && !_ebAdjustData.AutoFlg);
                }
                else
                {
                    this.SetEdgeBlendingAreaEnable((int)EbPosition.Upper, false);
                }
            }
            else
            {
                this.SetEdgeBlendingAreaEnable((int)EbPosition.Upper, false);
            }

            //カーソル右開始線
            AnchorPoint startR1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            // The right edge repeats the pattern with EbLocationR and the tags RightStart1–3 and
            // RightEnd1–3.
            startR1.X = _ebAdjustData.EbLocationR.MarkerDotStr.Anchor.X;
            startR1.Y = _ebAdjustData.EbLocationR.MarkerDotStr.Anchor.Y;
            startR1.IsEnableBezier = _ebAdjustData.EbLocationR.MarkerDotStr.IsEnableBezier;
            startR1.Move();
            AnchorPoint startR2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            startR2.X = _ebAdjustData.EbLocationR.MarkerDotEnd.Anchor.X;
            startR2.Y = _ebAdjustData.EbLocationR.MarkerDotEnd.Anchor.Y;
            startR2.IsEnableBezier = _ebAdjustData.EbLocationR.MarkerDotEnd.IsEnableBezier;
            startR2.Move();
            AnchorPoint startR3 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
            startR3.X = _ebAdjustData.EbLocationR.MarkerDotMid.Anchor.X;
            startR3.Y = _ebAdjustData.EbLocationR.MarkerDotMid.Anchor.Y;
            startR3.Move();
            // Same control-point mapping for the right dotted line.
            _bezierLineRightStart.BezierPoint1 = new Point(_ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint1.X, _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint1.Y);
            _bezierLineRightStart.Point1 = new Point(_ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint2.X, _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint2.Y);
            _bezierLineRightStart.Point2 = new Point(_ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint1.X, _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint1.Y);
            _bezierLineRightStart.BezierPoint2 = new Point(_ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint2.X, _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint2.Y);
            _bezierLineRightStart.Refresh();
            //カーソル右終端線
            AnchorPoint endR1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            endR1.X = _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.X;
            endR1.Y = _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.Y;
            endR1.IsEnableBezier = _ebAdjustData.EbLocationR.MarkerSolidStr.IsEnableBezier;
            endR1.Move();
            AnchorPoint endR2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            endR2.X = _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.X;
            endR2.Y = _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.Y;
            endR2.IsEnableBezier = _ebAdjustData.EbLocationR.MarkerSolidEnd.IsEnableBezier;
            endR2.Move();
            AnchorPoint endR3 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
            endR3.X = _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.X;
            endR3.Y = _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.Y;
            endR3.Move();
            // Same mapping for the right solid line.
            _bezierLineRightEnd.BezierPoint1 = new Point(_ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.X, _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.Y);
            _bezierLineRightEnd.Point1 = new Point(_ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.X, _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.Y);
            _bezierLineRightEnd.Point2 = new Point(_ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.X, _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.Y);
            _bezierLineRightEnd.BezierPoint2 = new Point(_ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.X, _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.Y);
            _bezierLineRightEnd.Refresh();
            // RIGHT bit rule: EbLocationR.Enable must be true and AutoFlg false. Other bits are
            // untouched.
            if (_ebAdjustData.EbLocationR.Enable && !_ebAdjustData.AutoFlg)
            {
                _lineFlg |= (IsCursorActive.RIGHT);
            }
            else
            {
                _lineFlg &= ~IsCursorActive.RIGHT;
            }

            // Same AdvanceSetting gate, this time for EbPosition.Right.
            if (_ebAdjustData.EbSetting.ControlMode == EbCtrlMode.AdvanceSetting)
            {
                if (_ebAdjustData.EbSetting.Enable)
                {
                    this.SetEdgeBlendingAreaEnable((int)EbPosition.Right, _ebAdjustData.EbLocationR.Enable && !_ebAdjustData.AutoFlg);
                }
                else
                {
                    this.SetEdgeBlendingAreaEnable((int)EbPosition.Right, false);
                }
            }
            else
            {
                this.SetEdgeBlendingAreaEnable((int)EbPosition.Right, false);
            }

            //カーソル下開始線
            AnchorPoint startD1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            // The lower edge reads EbLocationB while its tags use the word Lower. All six anchors
            // follow the same Str/End/Mid assignment as the other edges.
            startD1.X = _ebAdjustData.EbLocationB.MarkerDotStr.Anchor.X;
            startD1.Y = _ebAdjustData.EbLocationB.MarkerDotStr.Anchor.Y;
            startD1.IsEnableBezier = _ebAdjustData.EbLocationB.MarkerDotStr.IsEnableBezier;
            startD1.Move();
            AnchorPoint startD2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            startD2.X = _ebAdjustData.EbLocationB.MarkerDotEnd.Anchor.X;
            startD2.Y = _ebAdjustData.EbLocationB.MarkerDotEnd.Anchor.Y;
            startD2.IsEnableBezier = _ebAdjustData.EbLocationB.MarkerDotEnd.IsEnableBezier;
            startD2.Move();
            AnchorPoint startD3 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
            startD3.X = _ebAdjustData.EbLocationB.MarkerDotMid.Anchor.X;
            startD3.Y = _ebAdjustData.EbLocationB.MarkerDotMid.Anchor.Y;
            startD3.Move();
            // Same mapping for the bottom dotted line.
            _bezierLineLowerStart.BezierPoint1 = new Point(_ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint1.X, _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint1.Y);
            _bezierLineLowerStart.Point1 = new Point(_ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint2.X, _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint2.Y);
            _bezierLineLowerStart.Point2 = new Point(_ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint1.X, _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint1.Y);
            _bezierLineLowerStart.BezierPoint2 = new Point(_ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint2.X, _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint2.Y);
            _bezierLineLowerStart.Refresh();
            //カーソル下終端線
            AnchorPoint endD1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            endD1.X = _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.X;
            endD1.Y = _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.Y;
            endD1.IsEnableBezier = _ebAdjustData.EbLocationB.MarkerSolidStr.IsEnableBezier;
            endD1.Move();
            AnchorPoint endD2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            endD2.X = _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.X;
            endD2.Y = _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.Y;
            endD2.IsEnableBezier = _ebAdjustData.EbLocationB.MarkerSolidEnd.IsEnableBezier;
            endD2.Move();
            AnchorPoint endD3 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
            endD3.X = _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.X;
            endD3.Y = _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.Y;
            endD3.Move();
            // Same mapping for the bottom solid line.
            _bezierLineLowerEnd.BezierPoint1 = new Point(_ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.X, _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.Y);
            _bezierLineLowerEnd.Point1 = new Point(_ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.X, _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.Y);
            _bezierLineLowerEnd.Point2 = new Point(_ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.X, _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.Y);
            _bezierLineLowerEnd.BezierPoint2 = new Point(_ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.X, _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.Y);
            _bezierLineLowerEnd.Refresh();
            // LOWER bit follows EbLocationB.Enable and AutoFlg. After this point all four edge
            // bits reflect the loaded data.
            if (_ebAdjustData.EbLocationB.Enable && !_ebAdjustData.AutoFlg)
            {
                _lineFlg |= (IsCursorActive.LOWER);
            }
            else
            {
                _lineFlg &= ~IsCursorActive.LOWER;
            }

            // Last area decision. Each of the four EbPosition values has now received exactly one
            // SetEdgeBlendingAreaEnable call in this method.
            if (_ebAdjustData.EbSetting.ControlMode == EbCtrlMode.AdvanceSetting)
            {
                if (_ebAdjustData.EbSetting.Enable)
                {
                    this.SetEdgeBlendingAreaEnable((int)EbPosition.Lower, _ebAdjustData.EbLocationB.Enable && !_ebAdjustData.AutoFlg);
                }
                else
                {
                    this.SetEdgeBlendingAreaEnable((int)EbPosition.Lower, false);
                }
            }
            else
            {
                // Disabled outside AdvanceSetting, as for the other three edges.
                this.SetEdgeBlendingAreaEnable((int)EbPosition.Lower, false);

            }

            // Runs after all lines are rebuilt. A point that stayed selected would refer to
            // handles from the earlier layout.
            if (_selectedAnchorPoint.IsSelected)
            {
                _selectedAnchorPoint.IsSelected = false;
                // Clearing the selection also hides the Bezier lines, so the control-line display
                // stays tied to having a selected point.
                SetBezierLineVisibility(false);
            }
        }
    }
}
