/*
 * Shows, hides and syncs the edge-blending areas on the four sides (left, upper, right and lower)
 * of the projector preview. Each side is found in _anchorPointList through six anchor points
 * tagged <Side>Start1..3 and <Side>End1..3, and it has a start and an end bezier line. The anchor
 * points tagged with 3 are the ones shown when a side is on, and their positions are what
 * SetEdgeBlendingPos turns into the view model values and into _ebAdjustData.
 * MidpointMovedForLeftStart drags the left start curve: it shifts its end points and control
 * points together and then puts LeftStart3 back on the curve.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.ViewModels.Pages.Object.Device;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimEdgeBlendingPanel : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Turns one side's blend area on or off. location 0 is left, 1 upper, 2 right and 3 lower;
        /// any other value matches no case and changes nothing. Each case has the same shape and
        /// differs only in the tag prefix and the two bezier line fields it touches.
        /// </summary>
        public void SetEdgeBlendingAreaEnable(int location, bool enableFlg)
        {
            switch (location)
            {
                case 0:
                    // Single throws unless exactly one anchor point carries the tag, so all six
                    // tags for a side must be in _anchorPointList once each before this runs.
                    AnchorPoint leftStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
                    AnchorPoint leftStart2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
                    AnchorPoint leftStart3 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    AnchorPoint leftEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
                    AnchorPoint leftEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
                    AnchorPoint leftEnd3 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();

                    // When enabled, only the Start3 and End3 points become visible, and the points
                    // tagged 1 and 2 stay hidden. The two bezier lines for the side are shown.
                    if (enableFlg)
                    {
                        leftStart1.IsVisibility = false;
                        leftStart2.IsVisibility = false;
                        leftStart3.IsVisibility = true;
                        leftEnd1.IsVisibility = false;
                        leftEnd2.IsVisibility = false;
                        leftEnd3.IsVisibility = true;

                        _bezierLineLeftStart.Visibility = Visibility.Visible;
                        _bezierLineLeftEnd.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // When disabled, all six points and both lines are hidden.
                        leftStart1.IsVisibility = false;
                        leftStart2.IsVisibility = false;
                        leftStart3.IsVisibility = false;
                        leftEnd1.IsVisibility = false;
                        leftEnd2.IsVisibility = false;
                        leftEnd3.IsVisibility = false;

                        _bezierLineLeftStart.Visibility = Visibility.Collapsed;
                        _bezierLineLeftEnd.Visibility = Visibility.Collapsed;

                        // If the selected anchor point belongs to this side (its tag contains
                        // "Left"), SetBezierLineVisibility(false) is also called. The Tag null
                        // check comes first because Contains would throw on a null tag.
                        if (_selectedAnchorPoint.Tag != null && _selectedAnchorPoint.Tag.Contains("Left"))
                        {
                            SetBezierLineVisibility(false);
                        }
                    }

                    break;
                // Upper side, done the same way as case 0 with the "Upper" tags and lines.
                case 1:
                    AnchorPoint upperStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
                    AnchorPoint upperStart2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
                    AnchorPoint upperStart3 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    AnchorPoint upperEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
                    AnchorPoint upperEnd2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
                    AnchorPoint upperEnd3 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();

                    if (enableFlg)
                    {
                        upperStart1.IsVisibility = false;
                        upperStart2.IsVisibility = false;
                        upperStart3.IsVisibility = true;
                        upperEnd1.IsVisibility = false;
                        upperEnd2.IsVisibility = false;
                        upperEnd3.IsVisibility = true;

                        _bezierLineUpperStart.Visibility = Visibility.Visible;
                        _bezierLineUpperEnd.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        upperStart1.IsVisibility = false;
                        upperStart2.IsVisibility = false;
                        upperStart3.IsVisibility = false;
                        upperEnd1.IsVisibility = false;
                        upperEnd2.IsVisibility = false;
                        upperEnd3.IsVisibility = false;

                        _bezierLineUpperStart.Visibility = Visibility.Collapsed;
                        _bezierLineUpperEnd.Visibility = Visibility.Collapsed;

                        if (_selectedAnchorPoint.Tag != null && _selectedAnchorPoint.Tag.Contains("Upper"))
                        {
                            SetBezierLineVisibility(false);
                        }
                    }

                    break;
                // Right side, done the same way as case 0 with the "Right" tags and lines.
                case 2:
                    AnchorPoint rightStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
                    AnchorPoint rightStart2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
                    AnchorPoint rightStart3 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    AnchorPoint rightEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                    AnchorPoint rightEnd2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                    AnchorPoint rightEnd3 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();

                    if (enableFlg)
                    {
                        rightStart1.IsVisibility = false;
                        rightStart2.IsVisibility = false;
                        rightStart3.IsVisibility = true;
                        rightEnd1.IsVisibility = false;
                        rightEnd2.IsVisibility = false;
                        rightEnd3.IsVisibility = true;

                        _bezierLineRightStart.Visibility = Visibility.Visible;
                        _bezierLineRightEnd.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        rightStart1.IsVisibility = false;
                        rightStart2.IsVisibility = false;
                        rightStart3.IsVisibility = false;
                        rightEnd1.IsVisibility = false;
                        rightEnd2.IsVisibility = false;
                        rightEnd3.IsVisibility = false;

                        _bezierLineRightStart.Visibility = Visibility.Collapsed;
                        _bezierLineRightEnd.Visibility = Visibility.Collapsed;

                        if (_selectedAnchorPoint.Tag != null && _selectedAnchorPoint.Tag.Contains("Right"))
                        {
                            SetBezierLineVisibility(false);
                        }
                    }

                    break;
                // Lower side, done the same way as case 0 with the "Lower" tags and lines.
                case 3:
                    AnchorPoint lowerStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
                    AnchorPoint lowerStart2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
                    AnchorPoint lowerStart3 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    AnchorPoint lowerEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
                    AnchorPoint lowerEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
                    AnchorPoint lowerEnd3 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

                    if (enableFlg)
                    {
                        lowerStart1.IsVisibility = false;
                        lowerStart2.IsVisibility = false;
                        lowerStart3.IsVisibility = true;
                        lowerEnd1.IsVisibility = false;
                        lowerEnd2.IsVisibility = false;
                        lowerEnd3.IsVisibility = true;

                        _bezierLineLowerStart.Visibility = Visibility.Visible;
                        _bezierLineLowerEnd.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lowerStart1.IsVisibility = false;
                        lowerStart2.IsVisibility = false;
                        lowerStart3.IsVisibility = false;
                        lowerEnd1.IsVisibility = false;
                        lowerEnd2.IsVisibility = false;
                        lowerEnd3.IsVisibility = false;

                        _bezierLineLowerStart.Visibility = Visibility.Collapsed;
                        _bezierLineLowerEnd.Visibility = Visibility.Collapsed;

                        if (_selectedAnchorPoint.Tag != null && _selectedAnchorPoint.Tag.Contains("Lower"))
                        {
                            SetBezierLineVisibility(false);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Reads the eight blend positions from the Start3 and End3 anchor points into the view
        /// model, then copies them into _ebAdjustData. Left and upper use the point's X or Y as it
        /// is. The (int) cast drops the fraction, so 12.9 becomes 12.
        /// </summary>
        private void SetEdgeBlendingPos()
        {
            _viewModel.LeftStartPos = (int)_anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single().X;
            _viewModel.LeftEndPos = (int)_anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single().X;
            _viewModel.UpperStartPos = (int)_anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single().Y;
            _viewModel.UpperEndPos = (int)_anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single().Y;

            // Right and lower positions are measured inward from the far edge of _zoomCanvas. For
            // example, with a width of 1920 and RightStart3.X of 1800.6, 1920 - 1800.6 is 119.4,
            // which is stored as 119.
            _viewModel.RightStartPos = (int)(_zoomCanvas.Width - _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single().X);
            _viewModel.RightEndPos = (int)(_zoomCanvas.Width - _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single().X);
            _viewModel.LowerStartPos = (int)(_zoomCanvas.Height - _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single().Y);
            _viewModel.LowerEndPos = (int)(_zoomCanvas.Height - _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single().Y);

            // _ebAdjustData is filled from the view model values just set, so both always hold the
            // same whole numbers. L, T, R and B match left, upper, right and lower.
            _ebAdjustData.EbLocationL.Start = _viewModel.LeftStartPos;
            _ebAdjustData.EbLocationL.End = _viewModel.LeftEndPos;
            _ebAdjustData.EbLocationT.Start = _viewModel.UpperStartPos;
            _ebAdjustData.EbLocationT.End = _viewModel.UpperEndPos;
            _ebAdjustData.EbLocationR.Start = _viewModel.RightStartPos;
            _ebAdjustData.EbLocationR.End = _viewModel.RightEndPos;
            _ebAdjustData.EbLocationB.Start = _viewModel.LowerStartPos;
            _ebAdjustData.EbLocationB.End = _viewModel.LowerEndPos;
        }

        /// <summary>
        /// Shifts LeftStart1 and LeftStart2 along X by variation, moves the left start bezier line
        /// with them, and places LeftStart3 on the new curve. It returns the shift actually applied
        /// to LeftStart1, which after clamping can be smaller than variation.
        /// </summary>
        private double MidpointMovedForLeftStart(double variation)
        {
            AnchorPoint lp1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            AnchorPoint lp2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            AnchorPoint lp3 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
            AnchorPoint lp4 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            AnchorPoint lp5 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            // These hold the real shift of each point after clamping. The control points are moved
            // by these amounts, not by the requested variation.
            double variationLp1 = 0;
            double variationLp2 = 0;
            double x1 = lp1.X;
            double x2 = lp2.X;
            // LeftStart1 is kept between 0 and LeftEnd1.X, so the start can't pass the left edge
            // or its matching end point. For example, X = 10 and variation = -25 gives -15, which
            // is clamped to 0, so variationLp1 is -10.
            lp1.X += variation;
            if (lp1.X <= 0)
            {
                lp1.X = 0;
            }
            else if (lp1.X >= lp4.X)
            {
                lp1.X = lp4.X;
            }

            lp1.Move();
            // The shift is computed after clamping and after Move, so it reflects the position
            // really applied.
            variationLp1 = lp1.X - x1;
            // LeftStart2 gets the same treatment, bounded by 0 and LeftEnd2.X.
            lp2.X += variation;
            if (lp2.X <= 0)
            {
                lp2.X = 0;
            }
            else if (lp2.X >= lp5.X)
            {
                lp2.X = lp5.X;
            }

            lp2.Move();
            variationLp2 = lp2.X - x2;
            // The line's end points follow the two anchors directly. Its control points are
            // handled below so the curve keeps its shape while staying within range.
            _bezierLineLeftStart.Point1 = new Point(lp1.X, lp1.Y);
            _bezierLineLeftStart.Point2 = new Point(lp2.X, lp2.Y);
            // Control point 1 is moved by LeftStart1's real shift and kept within -_overViewSize
            // and _canvas.Width + _overViewSize. This lets a control point lie beyond the canvas
            // by up to _overViewSize on either side.
            if (_bezierLineLeftStart.BezierPoint1.X + variationLp1 < -1 * _overViewSize)
            {
                _bezierLineLeftStart.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
            }
            else if (_bezierLineLeftStart.BezierPoint1.X + variationLp1 > _canvas.Width + _overViewSize)
            {
                _bezierLineLeftStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint1.Y);
            }
            else
            {
                _bezierLineLeftStart.BezierPoint1 = new Point(_bezierLineLeftStart.BezierPoint1.X + variationLp1, _bezierLineLeftStart.BezierPoint1.Y);
            }

            // Control point 2 is handled the same way, using LeftStart2's real shift.
            if (_bezierLineLeftStart.BezierPoint2.X + variationLp2 < -1 * _overViewSize)
            {
                _bezierLineLeftStart.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
            }
            else if (_bezierLineLeftStart.BezierPoint2.X + variationLp2 > _canvas.Width + _overViewSize)
            {
                _bezierLineLeftStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftStart.BezierPoint2.Y);
            }
            else
            {
                _bezierLineLeftStart.BezierPoint2 = new Point(_bezierLineLeftStart.BezierPoint2.X + variationLp2, _bezierLineLeftStart.BezierPoint2.Y);
            }

            // Refresh runs before GetPoint so that the point is taken from the updated curve.
            _bezierLineLeftStart.Refresh();
            // LeftStart3 is placed at the point GetPoint(false, _canvas.Height / 2) returns. Its X
            // is what SetEdgeBlendingPos later reads as LeftStartPos.
            lp3.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
            lp3.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
            lp3.Move();

            // If the selected anchor point shows a bezier handle, the handle follows the moved
            // control point. Only LeftStart1 and LeftStart2 update the handle's X here. Any other
            // selected point keeps its handle position, but its connecting line is still redrawn.
            if (_selectedAnchorPoint.IsEnableBezier)
            {
                if (_selectedAnchorPoint.Tag.Equals("LeftStart1"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint1.X;
                }
                else if (_selectedAnchorPoint.Tag.Equals("LeftStart2"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint2.X;
                }

                // The handle line runs from the handle point to the selected anchor point, so both
                // ends are reset after the move.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }

            // The caller gets LeftStart1's clamped shift and can use it to move other items by the
            // same amount.
            return variationLp1;
        }
    }
}
