/*
 * Handles the selection of an edge-blending anchor point and the single shared Bezier control
 * handle drawn for it. ShowSelectedPoint records the anchor's position and makes it the only
 * selected anchor. If that anchor has Bezier enabled, it copies the matching stored control point
 * into the shared handle and draws a guide line from the handle to the anchor. The control point
 * is BezierPoint1 or BezierPoint2 of the start or end curve of the Left, Upper, Right or Lower
 * edge. EnableBezier turns Bezier on for the selected anchor, seeds its control point from the
 * curve, moves the edge's "3" anchor onto the curve's midpoint, and recalculates the individual
 * blending only when that anchor actually moved.
 */
using System;
using System.Linq;
using System.Windows;
using Wpf.Ui.Controls;
using System.Windows.Controls;
using Line = System.Windows.Shapes.Line;
using LorviZa.Models;
using LorviZa.Controls;
using LorviZa.Services;
using LorviZa.ViewModels.Pages;
using log4net;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorEdgeBlendingPanelOnsite.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : UiPage
    {
        /// <summary>
        /// Refreshes the selection state for _selectedAnchorPoint. The anchor's Tag picks which of
        /// the eight curve objects and which of its two control points feed the shared handle, and
        /// the handle's Tag is set to the anchor's Key.
        /// </summary>
        private void ShowSelectedPoint()
        {
            // Keeps the anchor's coordinates as they were at selection time in _prePoint.
            _prePoint.X = _selectedAnchorPoint.X;
            _prePoint.Y = _selectedAnchorPoint.Y;

            // Clears IsSelected on every other anchor, so exactly one anchor in _anchorPointList
            // is marked selected afterwards, even when several were marked before.
            foreach (AnchorPoint item in _anchorPointList)
            {
                if (item != _selectedAnchorPoint) item.IsSelected = false;
            }
            _selectedAnchorPoint.IsSelected = true;

            // The guide line is hidden first, so an anchor without Bezier never shows the line
            // left over from the previously selected anchor. It is shown again only after its
            // endpoints are rewritten.
            SetBezierLineVisibility(false);

            if (_selectedAnchorPoint.IsEnableBezier)
            {
                // Draws the guide line one Z step above the anchor so it stays visible over it on
                // the same panel.
                Panel.SetZIndex(_selectedBezierLine, _selectedAnchorPoint.Zindex + 1);

                // The edge is chosen by substring, checked in the order Left, Upper, Right, Lower.
                // If the Tag matches none of the edges or none of Start1, Start2, End1 and End2,
                // the handle keeps the coordinates it had from the previous selection.
                if (_selectedAnchorPoint.Tag.Contains("Left"))
                {
                    // Start1 and End1 read BezierPoint1, and Start2 and End2 read BezierPoint2, of
                    // the edge's start or end curve respectively.
                    if (_selectedAnchorPoint.Tag.Contains("Start1"))
                    {
                        _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineLeftStart.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                    {
                        _selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineLeftStart.BezierPoint2.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End1"))
                    {
                        _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineLeftEnd.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End2"))
                    {
                        _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineLeftEnd.BezierPoint2.Y;
                    }
                }
                else if (_selectedAnchorPoint.Tag.Contains("Upper"))
                {
                    if (_selectedAnchorPoint.Tag.Contains("Start1"))
                    {
                        _selectedBezierPoint.X = _bezierLineUpperStart.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                    {
                        _selectedBezierPoint.X = _bezierLineUpperStart.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint2.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End1"))
                    {
                        _selectedBezierPoint.X = _bezierLineUpperEnd.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End2"))
                    {
                        _selectedBezierPoint.X = _bezierLineUpperEnd.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint2.Y;
                    }
                }
                else if (_selectedAnchorPoint.Tag.Contains("Right"))
                {
                    if (_selectedAnchorPoint.Tag.Contains("Start1"))
                    {
                        _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineRightStart.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                    {
                        _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineRightStart.BezierPoint2.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End1"))
                    {
                        _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineRightEnd.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End2"))
                    {
                        _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineRightEnd.BezierPoint2.Y;
                    }
                }
                else if (_selectedAnchorPoint.Tag.Contains("Lower"))
                {
                    if (_selectedAnchorPoint.Tag.Contains("Start1"))
                    {
                        _selectedBezierPoint.X = _bezierLineLowerStart.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                    {
                        _selectedBezierPoint.X = _bezierLineLowerStart.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint2.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End1"))
                    {
                        _selectedBezierPoint.X = _bezierLineLowerEnd.BezierPoint1.X;
                        _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint1.Y;
                    }
                    else if (_selectedAnchorPoint.Tag.Contains("End2"))
                    {
                        _selectedBezierPoint.X = _bezierLineLowerEnd.BezierPoint2.X;
                        _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint2.Y;
                    }
                }
                // The handle sits one Z step above its anchor, at the same level as the guide
                // line, and its Tag stores the anchor's Key to tie the handle to that anchor.
                _selectedBezierPoint.Zindex = _selectedAnchorPoint.Zindex + 1;
                _selectedBezierPoint.Tag = _selectedAnchorPoint.Key;
                // The guide line runs from the handle (X1, Y1) to the anchor (X2, Y2), so it must
                // be set after the handle coordinates above have been filled in.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                // The handle starts unselected so the anchor stays the selected element, and Move
                // is called only after X, Y, Zindex and Tag are all set.
                _selectedBezierPoint.IsSelected = false;
                _selectedBezierPoint.Move();

                SetBezierLineVisibility(true);
            }
            else
            {
                // Without Bezier the handle is only deselected, and both the handle and the guide
                // line stay hidden from the earlier call.
                _selectedBezierPoint.IsSelected = false;
            }
        }

        /// <summary>
        /// Turns on Bezier editing for _selectedAnchorPoint. It computes a starting control point
        /// on the matching curve, stores it into BezierPoint1 or BezierPoint2 and refreshes that
        /// curve. It then repositions the edge's Start3 or End3 anchor at half the canvas extent
        /// and updates the handle, the guide line and the edge-blending positions.
        /// </summary>
        private void EnableBezier()
        {
            // Becomes true only if the Start3 or End3 anchor on the same curve ends up at
            // different coordinates; it stays false when the Tag matches no edge or neither
            // "Start" nor "End".
            bool isChanged = false;

            // Setting the flag means later ShowSelectedPoint calls take the Bezier branch and read
            // back the control point stored here.
            _selectedAnchorPoint.IsEnableBezier = true;
            // Places the guide line above the anchor, as in ShowSelectedPoint.
            Panel.SetZIndex(_selectedBezierLine, _selectedAnchorPoint.Zindex + 1);

            // Left and Right are vertical edges: GetPoint gets false and a position measured along
            // the canvas Height, while Upper and Lower get true and the Width.
            if (_selectedAnchorPoint.Tag.Contains("Left"))
            {
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Start1 and End1 sample the curve at a quarter of the extent, Start2 and End2
                    // at three quarters. With a canvas Height of 800, Start1 uses 200 and Start2
                    // uses 600. X and Y come from two calls with identical arguments.
                    _selectedBezierPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.25).Y;
                    // The sampled point becomes the curve's first control point, and Refresh is
                    // called after the assignment so the curve reflects it.
                    _bezierLineLeftStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.75).Y;
                    _bezierLineLeftStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height * 0.25).Y;
                    _bezierLineLeftEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftEnd.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _selectedBezierPoint.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height * 0.75).Y;
                    _bezierLineLeftEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLeftEnd.Refresh();
                }

                // Start1 and Start2 both contain "Start", so either one moves the LeftStart3
                // anchor of the same curve. Single throws unless exactly one anchor in the list
                // has that Tag.
                if (_selectedAnchorPoint.Tag.Contains("Start"))
                {
                    var oppositeAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    var beforePoint = new Point(oppositeAnchorPoint.X, oppositeAnchorPoint.Y);
                    // The Start3 anchor is placed at half the canvas Height, so with a Height of
                    // 800 it is placed at the GetPoint result for 400, between the 200 and 600
                    // used for the control points.
                    oppositeAnchorPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    oppositeAnchorPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                    oppositeAnchorPoint.Move();
                    // Exact floating-point comparison, so any difference from the old position,
                    // however small, counts as a change.
                    isChanged = (beforePoint.X != oppositeAnchorPoint.X || beforePoint.Y != oppositeAnchorPoint.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End"))
                {
                    // The End branch does the same for the LeftEnd3 anchor on _bezierLineLeftEnd.
                    var oppositeAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    var beforePoint = new Point(oppositeAnchorPoint.X, oppositeAnchorPoint.Y);
                    oppositeAnchorPoint.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    oppositeAnchorPoint.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    oppositeAnchorPoint.Move();
                    isChanged = (beforePoint.X != oppositeAnchorPoint.X || beforePoint.Y != oppositeAnchorPoint.Y);
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Upper"))
            {
                // The Upper edge is horizontal, so positions are fractions of the canvas Width and
                // the flag is true.
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // With a canvas Width of 1200, Start1 and End1 sample at 300 and Start2 and
                    // End2 at 900.
                    _selectedBezierPoint.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width * 0.25).Y;
                    _bezierLineUpperStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _selectedBezierPoint.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width * 0.75).Y;
                    _bezierLineUpperStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _selectedBezierPoint.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width * 0.25).Y;
                    _bezierLineUpperEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperEnd.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _selectedBezierPoint.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width * 0.75).Y;
                    _bezierLineUpperEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineUpperEnd.Refresh();
                }

                // UpperStart3 or UpperEnd3 is moved to the curve point at half the Width, 600 for
                // a Width of 1200.
                if (_selectedAnchorPoint.Tag.Contains("Start"))
                {
                    var oppositeAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    var beforePoint = new Point(oppositeAnchorPoint.X, oppositeAnchorPoint.Y);
                    oppositeAnchorPoint.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    oppositeAnchorPoint.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    oppositeAnchorPoint.Move();
                    isChanged = (beforePoint.X != oppositeAnchorPoint.X || beforePoint.Y != oppositeAnchorPoint.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End"))
                {
                    var oppositeAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    var beforePoint = new Point(oppositeAnchorPoint.X, oppositeAnchorPoint.Y);
                    oppositeAnchorPoint.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    oppositeAnchorPoint.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    oppositeAnchorPoint.Move();
                    isChanged = (beforePoint.X != oppositeAnchorPoint.X || beforePoint.Y != oppositeAnchorPoint.Y);
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Right"))
            {
                // The Right edge mirrors the Left edge, using the Height and a false flag on the
                // Right curves.
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    _selectedBezierPoint.X = _bezierLineRightStart.GetPoint(false, _canvas.Height * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height * 0.25).Y;
                    _bezierLineRightStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _selectedBezierPoint.X = _bezierLineRightStart.GetPoint(false, _canvas.Height * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height * 0.75).Y;
                    _bezierLineRightStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _selectedBezierPoint.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height * 0.25).Y;
                    _bezierLineRightEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightEnd.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _selectedBezierPoint.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height * 0.75).Y;
                    _bezierLineRightEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineRightEnd.Refresh();
                }

                // RightStart3 or RightEnd3 moves to half the Height, with the same change check as
                // the Left edge.
                if (_selectedAnchorPoint.Tag.Contains("Start"))
                {
                    var oppositeAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    var beforePoint = new Point(oppositeAnchorPoint.X, oppositeAnchorPoint.Y);
                    oppositeAnchorPoint.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    oppositeAnchorPoint.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    oppositeAnchorPoint.Move();
                    isChanged = (beforePoint.X != oppositeAnchorPoint.X || beforePoint.Y != oppositeAnchorPoint.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End"))
                {
                    var oppositeAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    var beforePoint = new Point(oppositeAnchorPoint.X, oppositeAnchorPoint.Y);
                    oppositeAnchorPoint.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    oppositeAnchorPoint.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    oppositeAnchorPoint.Move();
                    isChanged = (beforePoint.X != oppositeAnchorPoint.X || beforePoint.Y != oppositeAnchorPoint.Y);
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Lower"))
            {
                // The Lower edge mirrors the Upper edge, using the Width and a true flag on the
                // Lower curves.
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    _selectedBezierPoint.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width * 0.25).Y;
                    _bezierLineLowerStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _selectedBezierPoint.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width * 0.75).Y;
                    _bezierLineLowerStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerStart.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _selectedBezierPoint.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width * 0.25).X;
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width * 0.25).Y;
                    _bezierLineLowerEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerEnd.Refresh();
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _selectedBezierPoint.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width * 0.75).X;
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width * 0.75).Y;
                    _bezierLineLowerEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
                    _bezierLineLowerEnd.Refresh();
                }

                // LowerStart3 or LowerEnd3 moves to half the Width, with the same change check.
                if (_selectedAnchorPoint.Tag.Contains("Start"))
                {
                    var oppositeAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    var beforePoint = new Point(oppositeAnchorPoint.X, oppositeAnchorPoint.Y);
                    oppositeAnchorPoint.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    oppositeAnchorPoint.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    oppositeAnchorPoint.Move();
                    isChanged = (beforePoint.X != oppositeAnchorPoint.X || beforePoint.Y != oppositeAnchorPoint.Y);
                }
                else if (_selectedAnchorPoint.Tag.Contains("End"))
                {
                    var oppositeAnchorPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    var beforePoint = new Point(oppositeAnchorPoint.X, oppositeAnchorPoint.Y);
                    oppositeAnchorPoint.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    oppositeAnchorPoint.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    oppositeAnchorPoint.Move();
                    isChanged = (beforePoint.X != oppositeAnchorPoint.X || beforePoint.Y != oppositeAnchorPoint.Y);
                }
            }

            // The handle and guide line are finished the same way as in ShowSelectedPoint, after
            // the control point has been computed. If the Tag matched no edge, the handle keeps
            // its previous coordinates.
            _selectedBezierPoint.Zindex = _selectedAnchorPoint.Zindex + 1;
            _selectedBezierPoint.Tag = _selectedAnchorPoint.Key;
            _selectedBezierLine.X1 = _selectedBezierPoint.X;
            _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
            _selectedBezierLine.X2 = _selectedAnchorPoint.X;
            _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
            _selectedBezierPoint.IsSelected = false;
            _selectedBezierPoint.Move();

            // Shown only after both ends of the guide line have been set above.
            SetBezierLineVisibility(true);

            // Called after the control point and the Start3 or End3 anchor have been updated,
            // whether or not that anchor moved.
            SetEdgeBlendingPos();

            // Individual blending is recalculated only when the Start3 or End3 anchor really
            // changed position, so enabling Bezier on a curve whose midpoint already matched skips
            // it.
            if (isChanged)
            {
                CalcIndividualBlending();
            }
        }
    }
}
