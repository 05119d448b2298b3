/*
 * Drags the end-side boundary curves of the edge-blending overlay, optionally together with their
 * start-side partners, on the upper, right and lower edges. MidpointMoved is the entry point: it
 * picks an edge from the location code, fixes the sign of the drag and decides which side moves
 * first. Each per-edge helper shifts the two end anchors, clamps them, shifts the curve's control
 * points by the same actual distance, and re-seats the curve's middle anchor on the curve. The
 * helpers share the page's anchor list, the three end-side Bezier lines and the current selection
 * state. SetEdgeBlendingPos runs after every drag.
 */
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.ViewModels.Pages.Object.Device;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using Line = System.Windows.Shapes.Line;
using Size = System.Windows.Size;
using System;
using System.Linq;
using System.Windows.Controls.Primitives;
using LorviZa.Common;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using Brushes = System.Windows.Media.Brushes;
using ZoomCanvas = LorviZa.Controls.ZoomCanvas;
using LorviZa.Services;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimEdgeBlendingPanel : UiPage
    {

        /// <summary>
        /// Moves the upper edge's two end anchors vertically by variation and returns how far
        /// UpperEnd1 actually moved after clamping. The follower side in MidpointMoved is moved by
        /// this value.
        /// </summary>
        private double MidpointMovedForUpperEnd(double variation)
        {
            // Single() throws unless exactly one anchor carries each tag, so the anchor list must
            // hold one of each upper-edge tag before this runs.
            var anchorLeftStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            var anchorLeftStart2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            var anchorLeftEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            var anchorLeftEnd2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            var midPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();

            double gap = 0;
            double gap2 = 0;
            // The old positions are kept so that gap and gap2 hold the clamped distance actually
            // moved, not the requested variation.
            double oldY = anchorLeftEnd1.Y;
            double oldY2 = anchorLeftEnd2.Y;
            anchorLeftEnd1.Y += variation;
            // An upper end anchor may not rise above its start anchor or go below the canvas.
            // Example: Start1.Y = 20, End1.Y = 495, height 500, variation 10 gives 505, which is
            // clamped to 500, so gap = 5.
            if (anchorLeftEnd1.Y <= anchorLeftStart1.Y)
            {
                anchorLeftEnd1.Y = anchorLeftStart1.Y;
            }
            else if (anchorLeftEnd1.Y >= _canvas.Height)
            {
                anchorLeftEnd1.Y = _canvas.Height;
            }

            // Move() is called after clamping so the visual is drawn at the final position.
            anchorLeftEnd1.Move();
            anchorLeftEnd2.Y += variation;
            gap = anchorLeftEnd1.Y - oldY;
            // End2 is clamped the same way against Start2, independently of End1, so gap and gap2
            // can differ when only one of them hits a limit.
            if (anchorLeftEnd2.Y <= anchorLeftStart2.Y)
            {
                anchorLeftEnd2.Y = anchorLeftStart2.Y;
            }
            else if (anchorLeftEnd2.Y >= _canvas.Height)
            {
                anchorLeftEnd2.Y = _canvas.Height;
            }

            anchorLeftEnd2.Move();
            gap2 = anchorLeftEnd2.Y - oldY2;

            // The curve's endpoints follow the anchors exactly. Its control points are shifted
            // below instead of being recomputed, which keeps the curve's shape.
            _bezierLineUpperEnd.Point1 = new Point(anchorLeftEnd1.X, anchorLeftEnd1.Y);
            _bezierLineUpperEnd.Point2 = new Point(anchorLeftEnd2.X, anchorLeftEnd2.Y);

            // ベジエ曲線が画面外に行っていた場合はみ出さないように調整
            if (_bezierLineUpperEnd.BezierPoint1.Y + gap < -1 * _overViewSize)
            {
                _bezierLineUpperEnd.BezierPoint1 = new System.Windows.Point(_bezierLineUpperEnd.BezierPoint1.X, -1 * _overViewSize);
            }
            else if (_bezierLineUpperEnd.BezierPoint1.Y + gap > _canvas.Height + _overViewSize)
            {
                _bezierLineUpperEnd.BezierPoint1 = new System.Windows.Point(_bezierLineUpperEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineUpperEnd.BezierPoint1 = new System.Windows.Point(_bezierLineUpperEnd.BezierPoint1.X, _bezierLineUpperEnd.BezierPoint1.Y + gap);
            }

            // ベジエ曲線が画面外に行っていた場合はみ出さないように調整
            if (_bezierLineUpperEnd.BezierPoint2.Y + gap2 < -1 * _overViewSize)
            {
                _bezierLineUpperEnd.BezierPoint2 = new System.Windows.Point(_bezierLineUpperEnd.BezierPoint2.X, -1 * _overViewSize);
            }
            else if (_bezierLineUpperEnd.BezierPoint2.Y + gap2 > _canvas.Height + _overViewSize)
            {
                _bezierLineUpperEnd.BezierPoint2 = new System.Windows.Point(_bezierLineUpperEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineUpperEnd.BezierPoint2 = new System.Windows.Point(_bezierLineUpperEnd.BezierPoint2.X, _bezierLineUpperEnd.BezierPoint2.Y + gap2);
            }

            // Refresh is needed before GetPoint so the middle anchor is sampled from the updated
            // curve.
            _bezierLineUpperEnd.Refresh();

            // The middle anchor is placed on the curve at half the canvas width, with true
            // selecting lookup by X. GetPoint is evaluated twice, once per coordinate.
            midPoint.X = _bezierLineUpperEnd.GetPoint(true, (_canvas.Width / 2)).X;
            midPoint.Y = _bezierLineUpperEnd.GetPoint(true, (_canvas.Width / 2)).Y;
            midPoint.Move();

            // アンカーポイントが移動したとき
            // ベジエ曲線の制御点がアンカーポイントの移動に合わせて移動する
            if (_selectedAnchorPoint.IsEnableBezier == true)
            {
                if (_selectedAnchorPoint.Tag.Equals("UpperEnd1"))
                {
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint1.Y;
                }
                else if (_selectedAnchorPoint.Tag.Equals("UpperEnd2"))
                {
                    _selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint2.Y;
                }
                // The guide line is redrawn even when the selected anchor is not one of this
                // edge's end anchors, using the handle's current position.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }

            // Only End1's gap is returned; gap2 affects only this edge's second control point.
            return gap;


        }

        /// <summary>
        /// Horizontal counterpart for the right edge. End anchors move in X and are clamped between
        /// 0 and their start anchor's X, so a right end never passes to the right of its start.
        /// </summary>
        private double MidpointMovedForRightEnd(double variation)
        {
            var anchorRightStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            var anchorRightStart2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            var anchorRightEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            var anchorRightEnd2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            var midPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();

            double gap = 0;
            double gap2 = 0;
            // Old X values give the actual clamped shift. Example: End1.X = 5 and variation -10
            // gives -5, which is clamped to 0, so gap = -5.
            double oldX = anchorRightEnd1.X;
            double oldX2 = anchorRightEnd2.X;
            anchorRightEnd1.X += variation;
            if (anchorRightEnd1.X <= 0)
            {
                anchorRightEnd1.X = 0;
            }
            else if (anchorRightEnd1.X >= anchorRightStart1.X)
            {
                anchorRightEnd1.X = anchorRightStart1.X;
            }

            anchorRightEnd1.Move();
            gap = anchorRightEnd1.X - oldX;
            anchorRightEnd2.X += variation;
            if (anchorRightEnd2.X <= 0)
            {
                anchorRightEnd2.X = 0;
            }
            else if (anchorRightEnd2.X >= anchorRightStart2.X)
            {
                anchorRightEnd2.X = anchorRightStart2.X;
            }

            anchorRightEnd2.Move();
            gap2 = anchorRightEnd2.X - oldX2;

            _bezierLineRightEnd.Point1 = new Point(anchorRightEnd1.X, anchorRightEnd1.Y);
            _bezierLineRightEnd.Point2 = new Point(anchorRightEnd2.X, anchorRightEnd2.Y);

            // ベジエ曲線が画面外に行っていた場合はみ出さないように調整
            if (_bezierLineRightEnd.BezierPoint1.X + gap < -1 * _overViewSize)
            {
                _bezierLineRightEnd.BezierPoint1 = new System.Windows.Point(-1 * _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
            }
            else if (_bezierLineRightEnd.BezierPoint1.X + gap > _canvas.Width + _overViewSize)
            {
                _bezierLineRightEnd.BezierPoint1 = new System.Windows.Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint1.Y);
            }
            else
            {
                _bezierLineRightEnd.BezierPoint1 = new System.Windows.Point(_bezierLineRightEnd.BezierPoint1.X + gap, _bezierLineRightEnd.BezierPoint1.Y);
            }

            // ベジエ曲線が画面外に行っていた場合はみ出さないように調整
            if (_bezierLineRightEnd.BezierPoint2.X + gap2 < -1 * _overViewSize)
            {
                _bezierLineRightEnd.BezierPoint2 = new System.Windows.Point(-1 * _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
            }
            else if (_bezierLineRightEnd.BezierPoint2.X + gap2 > _canvas.Width + _overViewSize)
            {
                _bezierLineRightEnd.BezierPoint2 = new System.Windows.Point(_canvas.Width + _overViewSize, _bezierLineRightEnd.BezierPoint2.Y);
            }
            else
            {
                _bezierLineRightEnd.BezierPoint2 = new System.Windows.Point(_bezierLineRightEnd.BezierPoint2.X + gap2, _bezierLineRightEnd.BezierPoint2.Y);
            }

            // Refresh comes before sampling so the middle anchor sits on the new curve.
            _bezierLineRightEnd.Refresh();

            // false selects lookup along Y, sampled at half the canvas height, matching this
            // edge's vertical run.
            midPoint.X = _bezierLineRightEnd.GetPoint(false, (_canvas.Height / 2)).X;
            midPoint.Y = _bezierLineRightEnd.GetPoint(false, (_canvas.Height / 2)).Y;
            midPoint.Move();

            // アンカーポイントが移動したとき
            // ベジエ曲線の制御点がアンカーポイントの移動に合わせて移動する
            if (_selectedAnchorPoint.IsEnableBezier == true)
            {
                if (_selectedAnchorPoint.Tag.Equals("RightEnd1"))
                {
                    _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint1.X;
                }
                else if (_selectedAnchorPoint.Tag.Equals("RightEnd2"))
                {
                    _selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint2.X;
                }
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }


            // Returns RightEnd1's clamped shift for the follower call in MidpointMoved.
            return gap;

        }



        /// <summary>
        /// Lower edge counterpart. End anchors move in Y between 0 and their start anchor's Y, so a
        /// lower end never drops below its start.
        /// </summary>
        private double MidpointMovedForLowerEnd(double variation)
        {
            var anchorLeftStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            var anchorLeftStart2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            var anchorLeftEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            var anchorLeftEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            var midPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

            double gap = 0;
            double gap2 = 0;
            // As on the other edges, the actual movement is measured after clamping. Example:
            // End1.Y = 300, Start1.Y = 310 and variation 25 gives 325, which is clamped to 310, so
            // gap = 10.
            double oldY = anchorLeftEnd1.Y;
            double oldY2 = anchorLeftEnd2.Y;
            anchorLeftEnd1.Y += variation;
            if (anchorLeftEnd1.Y <= 0)
            {
                anchorLeftEnd1.Y = 0;
            }
            else if (anchorLeftEnd1.Y >= anchorLeftStart1.Y)
            {
                anchorLeftEnd1.Y = anchorLeftStart1.Y;
            }

            anchorLeftEnd1.Move();
            gap = anchorLeftEnd1.Y - oldY;
            anchorLeftEnd2.Y += variation;
            if (anchorLeftEnd2.Y <= 0)
            {
                anchorLeftEnd2.Y = 0;
            }
            else if (anchorLeftEnd2.Y >= anchorLeftStart2.Y)
            {
                anchorLeftEnd2.Y = anchorLeftStart2.Y;
            }

            anchorLeftEnd2.Move();
            gap2 = anchorLeftEnd2.Y - oldY2;

            _bezierLineLowerEnd.Point1 = new Point(anchorLeftEnd1.X, anchorLeftEnd1.Y);
            _bezierLineLowerEnd.Point2 = new Point(anchorLeftEnd2.X, anchorLeftEnd2.Y);

            // ベジエ曲線が画面外に行っていた場合はみ出さないように調整
            if (_bezierLineLowerEnd.BezierPoint1.Y + gap < -1 * _overViewSize)
            {
                _bezierLineLowerEnd.BezierPoint1 = new System.Windows.Point(_bezierLineLowerEnd.BezierPoint1.X, -1 * _overViewSize);
            }
            else if (_bezierLineLowerEnd.BezierPoint1.Y + gap > _canvas.Height + _overViewSize)
            {
                _bezierLineLowerEnd.BezierPoint1 = new System.Windows.Point(_bezierLineLowerEnd.BezierPoint1.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerEnd.BezierPoint1 = new System.Windows.Point(_bezierLineLowerEnd.BezierPoint1.X, _bezierLineLowerEnd.BezierPoint1.Y + gap);
            }

            // ベジエ曲線が画面外に行っていた場合はみ出さないように調整
            if (_bezierLineLowerEnd.BezierPoint2.Y + gap2 < -1 * _overViewSize)
            {
                _bezierLineLowerEnd.BezierPoint2 = new System.Windows.Point(_bezierLineLowerEnd.BezierPoint2.X, -1 * _overViewSize);
            }
            else if (_bezierLineLowerEnd.BezierPoint2.Y + gap2 > _canvas.Height + _overViewSize)
            {
                _bezierLineLowerEnd.BezierPoint2 = new System.Windows.Point(_bezierLineLowerEnd.BezierPoint2.X, _canvas.Height + _overViewSize);
            }
            else
            {
                _bezierLineLowerEnd.BezierPoint2 = new System.Windows.Point(_bezierLineLowerEnd.BezierPoint2.X, _bezierLineLowerEnd.BezierPoint2.Y + gap2);
            }

            // The curve must be refreshed before the middle anchor is sampled at half the canvas
            // width.
            _bezierLineLowerEnd.Refresh();

            midPoint.X = _bezierLineLowerEnd.GetPoint(true, (_canvas.Width / 2)).X;
            midPoint.Y = _bezierLineLowerEnd.GetPoint(true, (_canvas.Width / 2)).Y;
            midPoint.Move();

            // アンカーポイントが移動したとき
            // ベジエ曲線の制御点がアンカーポイントの移動に合わせて移動する
            if (_selectedAnchorPoint.IsEnableBezier == true)
            {
                if (_selectedAnchorPoint.Tag.Equals("LowerEnd1"))
                {
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint1.Y;
                }
                else if (_selectedAnchorPoint.Tag.Equals("LowerEnd2"))
                {
                    _selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint2.Y;
                }
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }

            // Returns LowerEnd1's clamped movement to MidpointMoved.
            return gap;
        }

        /// <summary>
        /// Location codes: 0/1 left, 2/3 upper, 4/5 right, 6/7 lower. Even codes move the start and
        /// end pair together; odd codes move only the end side. Any other value moves nothing but
        /// still calls SetEdgeBlendingPos.
        /// </summary>
        public void MidpointMoved(int location, int variation)
        {
            double longestGap = 0;
            switch (location)
            {
                // The left and upper edges use variation as given. The side lying in the drag
                // direction moves first. Its clamped gap, not the raw variation, then drives the
                // other side, so both sides move by the same distance and the leader is not
                // blocked by the follower's old position.
                case 0:
                    longestGap = variation;

                    if (longestGap > 0)
                    {
                        var gap1 = MidpointMovedForLeftEnd(longestGap);
                        // Example on the upper edge: variation 10 with End1 5 px from the bottom
                        // moves End1 by 5, and Start then moves by 5 rather than 10.
                        var gap2 = MidpointMovedForLeftStart(gap1);
                    }
                    else
                    {
                        var gap1 = MidpointMovedForLeftStart(longestGap);
                        var gap2 = MidpointMovedForLeftEnd(gap1);
                    }

                    break;
                case 1:
                    // Odd codes move only the end anchors, so their clamp against the start
                    // anchors limits the drag.
                    longestGap = variation;
                    MidpointMovedForLeftEnd(longestGap);
                    break;
                case 2:
                    longestGap = variation;

                    if (longestGap > 0)
                    {
                        var gap1 = MidpointMovedForUpperEnd(longestGap);
                        var gap2 = MidpointMovedForUpperStart(gap1);
                    }
                    else
                    {
                        var gap1 = MidpointMovedForUpperStart(longestGap);
                        var gap2 = MidpointMovedForUpperEnd(gap1);
                    }
                    break;
                case 3:
                    longestGap = variation;
                    MidpointMovedForUpperEnd(longestGap);
                    break;
                // The right and lower edges negate variation, matching their reversed orientation
                // where the end side has smaller coordinates than the start side.
                case 4:
                    longestGap = -1 * variation;

                    // After negation a negative value moves toward the end side, so End leads and
                    // Start follows by End's actual gap. Otherwise Start leads.
                    if (longestGap < 0)
                    {
                        var gap1 = MidpointMovedForRightEnd(longestGap);
                        var gap2 = MidpointMovedForRightStart(gap1);
                    }
                    else
                    {
                        var gap1 = MidpointMovedForRightStart(longestGap);
                        var gap2 = MidpointMovedForRightEnd(gap1);
                    }
                    break;
                case 5:
                    longestGap = -1 * variation;
                    MidpointMovedForRightEnd(longestGap);
                    break;
                case 6:
                    longestGap = -1 * variation;

                    if (longestGap < 0)
                    {
                        var gap1 = MidpointMovedForLowerEnd(longestGap);
                        var gap2 = MidpointMovedForLowerStart(gap1);
                    }
                    else
                    {
                        var gap1 = MidpointMovedForLowerStart(longestGap);
                        var gap2 = MidpointMovedForLowerEnd(gap1);
                    }
                    break;
                case 7:
                    longestGap = -1 * variation;
                    MidpointMovedForLowerEnd(longestGap);
                    break;
            }
            // Runs after every case, including unknown locations, so the blending positions
            // reflect the anchors' final clamped state.
            SetEdgeBlendingPos();
        }

    }
}
