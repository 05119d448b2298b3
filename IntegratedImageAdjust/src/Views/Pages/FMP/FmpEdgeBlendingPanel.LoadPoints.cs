/*
 * Copies the loaded edge blending adjustment data in _ebAdjustData onto the editor's on-screen
 * geometry. The sides are handled in the order left, upper, right, lower. For each side it places
 * six anchor points, three from the dot markers and three from the solid markers, and rebuilds the
 * two Bezier lines for those marker groups from their stored control points. It then records the
 * side's enable state as one bit of _lineFlg and switches the side's blending area on or off. The
 * anchor list, the Bezier lines, _lineFlg and _selectedAnchorPoint are fields shared with the rest
 * of the partial page class, so they must all exist before LoadPointsAndLines runs. At the end any
 * selected anchor is deselected.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using log4net;
using LorviZa.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using Wpf.Ui.Appearance;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpEdgeBlendingPanel : Wpf.Ui.Controls.UiPage
    {
        #region Function

        /// <summary>
        /// set anchor points and lines when load.
        /// </summary>
        private void LoadPointsAndLines()
        {
            #region Left

            // Anchor points are found by comparing each Tag with the AreaPosition member name as a
            // string, so every Tag in _anchorPointList must be non-null and hold that exact name.
            // Single throws InvalidOperationException if no anchor or more than one anchor carries
            // the name, which stops loading of every side that follows.
            var ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.LeftStart1.ToString())).Single();
            // The dot marker start point of the left side drives LeftStart1. X and Y are both
            // written before Move so that Move is called with the complete loaded position, not a
            // half-updated one.
            ap.X = _ebAdjustData.EbLocationL.MarkerDotStr.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationL.MarkerDotStr.Anchor.Y;
            // The start and end anchors take their Bezier flag from the stored marker data.
            ap.IsEnableBezier = _ebAdjustData.EbLocationL.MarkerDotStr.IsEnableBezier;
            // Move is called once per anchor after its properties are assigned; the same
            // assign-then-move order is kept for all twenty-four anchors below.
            ap.Move();

            // LeftStart2 takes the dot marker end point; the numbering of the AreaPosition names
            // is start, end, middle, not left to right.
            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.LeftStart2.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationL.MarkerDotEnd.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationL.MarkerDotEnd.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationL.MarkerDotEnd.IsEnableBezier;
            ap.Move();

            // The middle anchor gets only a position: IsEnableBezier is not assigned here, so it
            // keeps whatever value it already had.
            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.LeftStart3.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationL.MarkerDotMid.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationL.MarkerDotMid.Anchor.Y;
            ap.Move();

            // The left start line is built from four stored control points, two from the start
            // marker and two from the end marker. The mapping is crossed against the property
            // names: BezierPoint1 comes from CtrlPoint1 of the start marker, Point1 from its
            // CtrlPoint2, Point2 from CtrlPoint1 of the end marker and BezierPoint2 from its
            // CtrlPoint2.
            _bezierLineLeftStart.BezierPoint1 = new Point(_ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint1.X, _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint1.Y);
            // Each control point is copied into a new System.Windows.Point built from its X and Y
            // values.
            _bezierLineLeftStart.Point1 = new Point(_ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint2.X, _ebAdjustData.EbLocationL.MarkerDotStr.CtrlPoint2.Y);
            _bezierLineLeftStart.Point2 = new Point(_ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint1.X, _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint1.Y);
            _bezierLineLeftStart.BezierPoint2 = new Point(_ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint2.X, _ebAdjustData.EbLocationL.MarkerDotEnd.CtrlPoint2.Y);
            // Refresh is called only after all four points are assigned, so the line is redrawn
            // once from a complete set of points.
            _bezierLineLeftStart.Refresh();

            // The solid marker group fills the LeftEnd anchors in the same start, end, middle
            // order as the dot group above.
            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.LeftEnd1.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationL.MarkerSolidStr.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationL.MarkerSolidStr.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.LeftEnd2.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationL.MarkerSolidEnd.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationL.MarkerSolidEnd.IsEnableBezier;
            ap.Move();

            // As with LeftStart3, the middle solid anchor receives only its position.
            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.LeftEnd3.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationL.MarkerSolidMid.Anchor.Y;
            ap.Move();

            // The left end line uses the same crossed control point mapping as the left start
            // line, taken from the solid start and end markers instead.
            _bezierLineLeftEnd.BezierPoint1 = new Point(_ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.X, _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint1.Y);
            _bezierLineLeftEnd.Point1 = new Point(_ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.X, _ebAdjustData.EbLocationL.MarkerSolidStr.CtrlPoint2.Y);
            _bezierLineLeftEnd.Point2 = new Point(_ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.X, _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint1.Y);
            _bezierLineLeftEnd.BezierPoint2 = new Point(_ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.X, _ebAdjustData.EbLocationL.MarkerSolidEnd.CtrlPoint2.Y);
            _bezierLineLeftEnd.Refresh();

            // Bit 0 of _lineFlg mirrors the left side's own Enable flag. It is written whatever
            // the control mode or global enable is, so the mask can say enabled while the area
            // below is drawn disabled.
            if (_ebAdjustData.EbLocationL.Enable)
            {
                // OR sets only bit 0; the bits of the other three sides are left as they are.
                _lineFlg |= 0b1;
            }
            else
            {
                // AND with the complement clears only bit 0: with _lineFlg at 0b1011, the result
                // is 0b1010.
                _lineFlg &= ~0b1;
            }

            // The left blending area, index 0, is enabled only when ControlMode is 0, the global
            // EbSetting.Enable is true and EbLocationL.Enable is true; any other combination
            // disables it.
            if(_ebAdjustData.EbSetting.ControlMode == 0)
            {
                // With control mode 0, the global switch decides whether the side's own flag
                // matters at all.
                if(_ebAdjustData.EbSetting.Enable)
                {
                    SetEdgeBlendingAreaEnable(0, _ebAdjustData.EbLocationL.Enable);
                }
                else
                {
                    // When edge blending is globally off, the area is disabled even if the left
                    // side itself is enabled.
                    SetEdgeBlendingAreaEnable(0, false);
                }
            }
            else
            {
                // Any ControlMode other than 0 disables the area regardless of both enable flags.
                SetEdgeBlendingAreaEnable(0, false);
            }
            #endregion

            #region Upper

            // The upper side repeats the left side's steps with EbLocationT and the UpperStart and
            // UpperEnd anchors.
            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.UpperStart1.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationT.MarkerDotStr.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationT.MarkerDotStr.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationT.MarkerDotStr.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.UpperStart2.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationT.MarkerDotEnd.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationT.MarkerDotEnd.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationT.MarkerDotEnd.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.UpperStart3.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationT.MarkerDotMid.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationT.MarkerDotMid.Anchor.Y;
            ap.Move();

            // The upper start line uses the same crossed mapping of the dot marker control points
            // as the left start line.
            _bezierLineUpperStart.BezierPoint1 = new Point(_ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint1.X, _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint1.Y);
            _bezierLineUpperStart.Point1 = new Point(_ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint2.X, _ebAdjustData.EbLocationT.MarkerDotStr.CtrlPoint2.Y);
            _bezierLineUpperStart.Point2 = new Point(_ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint1.X, _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint1.Y);
            _bezierLineUpperStart.BezierPoint2 = new Point(_ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint2.X, _ebAdjustData.EbLocationT.MarkerDotEnd.CtrlPoint2.Y);
            _bezierLineUpperStart.Refresh();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.UpperEnd1.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationT.MarkerSolidStr.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationT.MarkerSolidStr.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.UpperEnd2.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationT.MarkerSolidEnd.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationT.MarkerSolidEnd.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.UpperEnd3.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationT.MarkerSolidMid.Anchor.Y;
            ap.Move();

            // The upper end line is rebuilt from the upper solid marker control points and redrawn
            // once after all four are set.
            _bezierLineUpperEnd.BezierPoint1 = new Point(_ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.X, _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint1.Y);
            _bezierLineUpperEnd.Point1 = new Point(_ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.X, _ebAdjustData.EbLocationT.MarkerSolidStr.CtrlPoint2.Y);
            _bezierLineUpperEnd.Point2 = new Point(_ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.X, _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint1.Y);
            _bezierLineUpperEnd.BezierPoint2 = new Point(_ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.X, _ebAdjustData.EbLocationT.MarkerSolidEnd.CtrlPoint2.Y);
            _bezierLineUpperEnd.Refresh();

            // Bit 1 of _lineFlg mirrors the upper side's Enable flag.
            if (_ebAdjustData.EbLocationT.Enable)
            {
                // 0b10 sets only bit 1: with the left side enabled and this side enabled, the low
                // two bits become 0b11.
                _lineFlg |= 0b10;
            }
            else
            {
                _lineFlg &= ~0b10;
            }

            // The upper area uses index 1 with the same three-way rule of ControlMode 0, global
            // enable and side enable.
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
            #endregion

            #region Right

            // The right side repeats the same steps with EbLocationR and the RightStart and
            // RightEnd anchors.
            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.RightStart1.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationR.MarkerDotStr.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationR.MarkerDotStr.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationR.MarkerDotStr.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.RightStart2.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationR.MarkerDotEnd.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationR.MarkerDotEnd.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationR.MarkerDotEnd.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.RightStart3.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationR.MarkerDotMid.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationR.MarkerDotMid.Anchor.Y;
            ap.Move();

            // The right start line is rebuilt from the right dot marker control points with the
            // same crossed mapping.
            _bezierLineRightStart.BezierPoint1 = new Point(_ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint1.X, _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint1.Y);
            _bezierLineRightStart.Point1 = new Point(_ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint2.X, _ebAdjustData.EbLocationR.MarkerDotStr.CtrlPoint2.Y);
            _bezierLineRightStart.Point2 = new Point(_ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint1.X, _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint1.Y);
            _bezierLineRightStart.BezierPoint2 = new Point(_ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint2.X, _ebAdjustData.EbLocationR.MarkerDotEnd.CtrlPoint2.Y);
            _bezierLineRightStart.Refresh();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.RightEnd1.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationR.MarkerSolidStr.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationR.MarkerSolidStr.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.RightEnd2.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationR.MarkerSolidEnd.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationR.MarkerSolidEnd.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.RightEnd3.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationR.MarkerSolidMid.Anchor.Y;
            ap.Move();

            // The right end line is rebuilt from the right solid marker control points.
            _bezierLineRightEnd.BezierPoint1 = new Point(_ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.X, _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint1.Y);
            _bezierLineRightEnd.Point1 = new Point(_ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.X, _ebAdjustData.EbLocationR.MarkerSolidStr.CtrlPoint2.Y);
            _bezierLineRightEnd.Point2 = new Point(_ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.X, _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint1.Y);
            _bezierLineRightEnd.BezierPoint2 = new Point(_ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.X, _ebAdjustData.EbLocationR.MarkerSolidEnd.CtrlPoint2.Y);
            _bezierLineRightEnd.Refresh();

            // Bit 2 of _lineFlg mirrors the right side's Enable flag.
            if (_ebAdjustData.EbLocationR.Enable)
            {
                // 0b100 is bit 2: with only the left and right sides enabled, the mask reads
                // 0b0101, which is 5.
                _lineFlg |= 0b100;
            }
            else
            {
                _lineFlg &= ~0b100;
            }

            // The right area uses index 2 with the same enable rule.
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
            #endregion

            #region Lower

            // The lower side repeats the same steps with EbLocationB and the LowerStart and
            // LowerEnd anchors.
            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.LowerStart1.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationB.MarkerDotStr.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationB.MarkerDotStr.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationB.MarkerDotStr.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.LowerStart2.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationB.MarkerDotEnd.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationB.MarkerDotEnd.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationB.MarkerDotEnd.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.LowerStart3.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationB.MarkerDotMid.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationB.MarkerDotMid.Anchor.Y;
            ap.Move();

            // The lower start line is rebuilt from the lower dot marker control points with the
            // same crossed mapping.
            _bezierLineLowerStart.BezierPoint1 = new Point(_ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint1.X, _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint1.Y);
            _bezierLineLowerStart.Point1 = new Point(_ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint2.X, _ebAdjustData.EbLocationB.MarkerDotStr.CtrlPoint2.Y);
            _bezierLineLowerStart.Point2 = new Point(_ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint1.X, _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint1.Y);
            _bezierLineLowerStart.BezierPoint2 = new Point(_ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint2.X, _ebAdjustData.EbLocationB.MarkerDotEnd.CtrlPoint2.Y);
            _bezierLineLowerStart.Refresh();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.LowerEnd1.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationB.MarkerSolidStr.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationB.MarkerSolidStr.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.LowerEnd2.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationB.MarkerSolidEnd.Anchor.Y;
            ap.IsEnableBezier = _ebAdjustData.EbLocationB.MarkerSolidEnd.IsEnableBezier;
            ap.Move();

            ap = _anchorPointList.Where(o => o.Tag.Equals(AreaPosition.LowerEnd3.ToString())).Single();
            ap.X = _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.X;
            ap.Y = _ebAdjustData.EbLocationB.MarkerSolidMid.Anchor.Y;
            ap.Move();


            // The lower end line is rebuilt from the lower solid marker control points and redrawn
            // after all four are assigned.
            _bezierLineLowerEnd.BezierPoint1 = new Point(_ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.X, _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint1.Y);
            _bezierLineLowerEnd.Point1 = new Point(_ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.X, _ebAdjustData.EbLocationB.MarkerSolidStr.CtrlPoint2.Y);
            _bezierLineLowerEnd.Point2 = new Point(_ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.X, _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint1.Y);
            _bezierLineLowerEnd.BezierPoint2 = new Point(_ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.X, _ebAdjustData.EbLocationB.MarkerSolidEnd.CtrlPoint2.Y);
            _bezierLineLowerEnd.Refresh();

            // Bit 3 of _lineFlg mirrors the lower side's Enable flag, which completes the four-bit
            // mask of side states.
            if (_ebAdjustData.EbLocationB.Enable)
            {
                // With all four sides enabled the mask is 0b1111, which is 15.
                _lineFlg |= 0b1000;
            }
            else
            {
                // Clearing bit 3 leaves bits 0 to 2 as they were set earlier in this method.
                _lineFlg &= ~0b1000;
            }

            // The lower area uses index 3 with the same rule of ControlMode 0, global enable and
            // side enable.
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

            #endregion

            // _selectedAnchorPoint is read without a null check, so it must already refer to an
            // anchor when loading runs.
            if (_selectedAnchorPoint.IsSelected)
            {
                // The selection is cleared because every anchor has just been moved to its loaded
                // position.
                _selectedAnchorPoint.IsSelected = false;
                // The Bezier lines are hidden together with the deselection; when no anchor was
                // selected, neither the selection nor the line visibility is changed.
                SetBezierLineVisibility(false);
            }
        }
        #endregion
    }
}
