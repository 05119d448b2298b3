/*
 * Shifts the paired boundary handles of one edge-blending frame along a single axis: the upper,
 * right and lower start lines and the left end line. Each method finds its anchors by tag in
 * _anchorPointList and records where the two handles were. It applies the shift, clamps it, and
 * moves the frame's two Bézier control points by each handle's actual shift, within a margin of
 * _overViewSize around _canvas. It then refreshes the curve, places the midpoint anchor on it, and
 * updates the selected control handle and its guide line. The methods share _anchorPointList, the
 * _bezierLine curves, _canvas, _zoomCanvas, _overViewSize and the _selectedAnchorPoint,
 * _selectedBezierPoint and _selectedBezierLine objects.
 */
using System.Linq;
using System.Windows;
using LorviZa.Common;
using LorviZa.Controls;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Projector {
    public partial class ProjectorEdgeBlendingPanelOnsite : Wpf.Ui.Controls.UiPage {
        /// <summary>
        /// Moves both upper start handles by the same amount, clamps them between the top edge and
        /// the upper end handles, then makes the curve control points, the midpoint and the
        /// selected control handle follow. Each Single call throws if a tag is missing or used
        /// twice in _anchorPointList.
        /// </summary>
        private double MidpointMovedForUpperStart(double variation, bool isJudg = false, bool isInit = true) {
            // The two UpperStart handles are the ones moved. UpperStart3 is never shifted directly
            // and is placed on the curve afterwards. The two UpperEnd handles serve only as the
            // lower-side bound in the clamps.
            AnchorPoint ancPntUpperST1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
            AnchorPoint ancPntUpperST2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
            AnchorPoint ancPntMid = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
            AnchorPoint ancPntUpperED1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
            AnchorPoint ancPntUpperED2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
            double dMovedPntX, dMovedPntY, preUpperST1Y, preUpperST2Y;
            dMovedPntX = 0;
            dMovedPntY = 0;
            // These positions are captured before the shift. Every clamp and every delta below is
            // measured against them.
            preUpperST1Y = ancPntUpperST1.Y;
            preUpperST2Y = ancPntUpperST2.Y;

            // isInit is used only as an argument to UnLinkMidpointMovedChanged, so it has no
            // effect when isJudg is false.
            if (isJudg) {
                // In linked mode the requested shift is first rewritten by
                // UnLinkMidpointMovedChanged for this frame, and the bounds below are the
                // all-or-nothing ones.
                variation = UnLinkMidpointMovedChanged(CommonEnum.EdgeBlendingFrameType.UpperFrame, variation, isInit);
            }
            // Both handles take the full shift before any bound is checked. The clamps below then
            // pull them back using the positions saved above.
            ancPntUpperST1.Y += variation;
            ancPntUpperST2.Y += variation;
            if (!isJudg) {
                // In unlinked mode a handle may sit anywhere in the range from 0 to its own
                // UpperEnd handle. Because the partner is always recomputed from the clamped
                // handle's delta, the two handles keep their vertical offset from each other.
                if (ancPntUpperST1.Y <= 0) {
                    ancPntUpperST1.Y = 0;
                    // When the first handle hits a bound, the second handle gets the same actual
                    // shift rather than the requested one, so both handles move by equal amounts.
                    // Example: ST1 at 10, ST2 at 30, variation -15 puts ST1 at -5, which is
                    // clamped to 0, and ST2 becomes 30 + (0 - 10) = 20.
                    ancPntUpperST2.Y = preUpperST2Y + (ancPntUpperST1.Y - preUpperST1Y);
                } else if (ancPntUpperST1.Y >= ancPntUpperED1.Y) {
                    ancPntUpperST1.Y = ancPntUpperED1.Y;
                    ancPntUpperST2.Y = preUpperST2Y + (ancPntUpperST1.Y - preUpperST1Y);
                }

                if (ancPntUpperST2.Y <= 0) {
                    ancPntUpperST2.Y = 0;
                    // This second check runs after the first, so it can pull ST1 back again when
                    // ST2 has hit its own bound. The shift applied to both is then the smaller of
                    // the two allowed shifts. If the two checks each clamp in opposite directions,
                    // the last one wins.
                    ancPntUpperST1.Y = preUpperST1Y + (ancPntUpperST2.Y - preUpperST2Y);
                } else if (ancPntUpperST2.Y >= ancPntUpperED2.Y) {
                    ancPntUpperST2.Y = ancPntUpperED2.Y;
                    ancPntUpperST1.Y = preUpperST1Y + (ancPntUpperST2.Y - preUpperST2Y);
                }
            } else {
                // In linked mode any handle that crosses a bound snaps both handles onto the
                // bound, and they lose their previous offset from each other. Here the bounds are
                // 0 and the matching UpperEnd handle.
                if (ancPntUpperST1.Y <= 0 || ancPntUpperST2.Y <= 0) {
                    ancPntUpperST1.Y = 0;
                    ancPntUpperST2.Y = 0;
                } else if (ancPntUpperST1.Y >= ancPntUpperED1.Y || ancPntUpperST2.Y >= ancPntUpperED2.Y) {
                    ancPntUpperST1.Y = ancPntUpperED1.Y;
                    ancPntUpperST2.Y = ancPntUpperED2.Y;
                }
            }

            // スタート位置の座標移動
            ancPntUpperST1.Move();
            ancPntUpperST2.Move();

            // スタート位置の移動量
            dMovedPntY = ancPntUpperST1.Y - preUpperST1Y;
            dMovedPntX = ancPntUpperST2.Y - preUpperST2Y;

            // スタート位置
            _bezierLineUpperStart.Point1 = new Point(ancPntUpperST1.X, ancPntUpperST1.Y);
            _bezierLineUpperStart.Point2 = new Point(ancPntUpperST2.X, ancPntUpperST2.Y);

            // 上側のベジェ曲線
            if (_bezierLineUpperStart.BezierPoint1.Y + dMovedPntY < _overViewSize * -1) {
                _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _overViewSize * -1);
            } else if (_bezierLineUpperStart.BezierPoint1.Y + dMovedPntY > _canvas.Height + _overViewSize) {
                _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _canvas.Height + _overViewSize);
            } else {
                _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _bezierLineUpperStart.BezierPoint1.Y + dMovedPntY);
            }

            // Control point 2 follows handle 2's shift under the same limits, so each control
            // point is clamped on its own.
            if (_bezierLineUpperStart.BezierPoint2.Y + dMovedPntX < _overViewSize * -1) {
                _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _overViewSize * -1);
            } else if (_bezierLineUpperStart.BezierPoint2.Y + dMovedPntX > _canvas.Height + _overViewSize) {
                _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _canvas.Height + _overViewSize);
            } else {
                _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _bezierLineUpperStart.BezierPoint2.Y + dMovedPntX);
            }

            // The curve must be refreshed before GetPoint so that the midpoint is read from the
            // new handles and control points.
            _bezierLineUpperStart.Refresh();

            // 中間点の位置座標
            ancPntMid.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
            ancPntMid.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
            ancPntMid.Move();

            // ベジェ曲線の制御点移動
            if (_selectedAnchorPoint.IsEnableBezier) {
                // Only a selected handle belonging to this frame has its control handle pulled
                // along. Only Y is copied, because this frame moves vertically.
                if (_selectedAnchorPoint.Tag.Equals(ancPntUpperST1.Tag)) {
                    _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint1.Y;
                } else if (_selectedAnchorPoint.Tag.Equals(ancPntUpperST2.Tag)) {
                    _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint2.Y;
                }
                // The guide line between the control handle and the selected anchor is redrawn
                // whenever the selected anchor has Bézier editing enabled, even if it belongs to
                // another frame.
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }

            // The method returns the actual shift of handle 1 after clamping, not the requested
            // variation.
            return dMovedPntY;
        }

        /// <summary>
        /// This is the right frame counterpart of the upper start method, working on X. It clamps
        /// between the RightEnd handles and the canvas width.
        /// </summary>
        private double MidpointMovedForRightStart(double variation, bool isJudg = false, bool isInit = true) {
            // The two RightStart handles are moved, RightStart3 is the midpoint anchor, and the
            // RightEnd handles are the lower bound on X.
            AnchorPoint ancPntRightST1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
            AnchorPoint ancPntRightST2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
            AnchorPoint ancPntMid = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
            AnchorPoint ancPntRightED1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
            AnchorPoint ancPntRightED2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
            double dMovedPntX, dMovedPntY, preRightST1X, preRightST2X;
            dMovedPntX = 0;
            dMovedPntY = 0;
            // X is the only axis that changes in this method, so only the old X positions are
            // kept.
            preRightST1X = ancPntRightST1.X;
            preRightST2X = ancPntRightST2.X;

            // In linked mode the shift is first passed through UnLinkMidpointMovedChanged for the
            // right frame, along with isInit.
            if (isJudg) {
                variation = UnLinkMidpointMovedChanged(CommonEnum.EdgeBlendingFrameType.RightFrame, variation, isInit);
            }
            ancPntRightST1.X += variation;
            ancPntRightST2.X += variation;
            if (!isJudg) {
                // In unlinked mode each handle stays in the range from its RightEnd handle to
                // _canvas.Width. Example: the RightEnd handles are at 500 and 530, ST1 is at 520,
                // ST2 is at 540, and the variation is -30. ST1 drops to 490, is clamped to 500,
                // and ST2 becomes 540 - 20 = 520. The second check then finds 520 ≤ 530, so it
                // clamps ST2 to 530 and sets ST1 to 520 - 10 = 510.
                if (ancPntRightST1.X <= ancPntRightED1.X) {
                    ancPntRightST1.X = ancPntRightED1.X;
                    ancPntRightST2.X = preRightST2X + (ancPntRightST1.X - preRightST1X);
                } else if (ancPntRightST1.X >= _canvas.Width) {
                    ancPntRightST1.X = _canvas.Width;
                    ancPntRightST2.X = preRightST2X + (ancPntRightST1.X - preRightST1X);
                }

                if (ancPntRightST2.X <= ancPntRightED2.X) {
                    ancPntRightST2.X = ancPntRightED2.X;
                    ancPntRightST1.X = preRightST1X + (ancPntRightST2.X - preRightST2X);
                } else if (ancPntRightST2.X >= _canvas.Width) {
                    ancPntRightST2.X = _canvas.Width;
                    ancPntRightST1.X = preRightST1X + (ancPntRightST2.X - preRightST2X);
                }
            } else {
                // In linked mode the outer bound is _zoomCanvas.Width, while the unlinked branch
                // uses _canvas.Width. Both handles snap to whichever bound is crossed first in
                // this order.
                if (ancPntRightST1.X >= _zoomCanvas.Width || ancPntRightST2.X >= _zoomCanvas.Width) {
                    ancPntRightST1.X = _zoomCanvas.Width;
                    ancPntRightST2.X = _zoomCanvas.Width;
                } else if (ancPntRightST1.X <= ancPntRightED1.X || ancPntRightST2.X <= ancPntRightED2.X) {
                    ancPntRightST1.X = ancPntRightED1.X;
                    ancPntRightST2.X = ancPntRightED2.X;
                }
            }

            // スタート位置の座標移動
            ancPntRightST1.Move();
            ancPntRightST2.Move();

            // スタート位置の移動量
            dMovedPntY = ancPntRightST1.X - preRightST1X;
            dMovedPntX = ancPntRightST2.X - preRightST2X;

            // スタート位置
            _bezierLineRightStart.Point1 = new Point(ancPntRightST1.X, ancPntRightST1.Y);
            _bezierLineRightStart.Point2 = new Point(ancPntRightST2.X, ancPntRightST2.Y);

            // On this frame the control points shift along X and stay in the range from
            // -_overViewSize to _canvas.Width + _overViewSize. Any part of a shift past a limit is
            // lost.
            if (_bezierLineRightStart.BezierPoint1.X + dMovedPntY < _overViewSize * -1) {
                _bezierLineRightStart.BezierPoint1 = new Point(_overViewSize * -1, _bezierLineRightStart.BezierPoint1.Y);
            } else if (_bezierLineRightStart.BezierPoint1.X + dMovedPntY > _canvas.Width + _overViewSize) {
                _bezierLineRightStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
            } else {
                _bezierLineRightStart.BezierPoint1 = new Point(_bezierLineRightStart.BezierPoint1.X + dMovedPntY, _bezierLineRightStart.BezierPoint1.Y);
            }

            if (_bezierLineRightStart.BezierPoint2.X + dMovedPntX < _overViewSize * -1) {
                _bezierLineRightStart.BezierPoint2 = new Point(_overViewSize * -1, _bezierLineRightStart.BezierPoint2.Y);
            } else if (_bezierLineRightStart.BezierPoint2.X + dMovedPntX > _canvas.Width + _overViewSize) {
                _bezierLineRightStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
            } else {
                _bezierLineRightStart.BezierPoint2 = new Point(_bezierLineRightStart.BezierPoint2.X + dMovedPntX, _bezierLineRightStart.BezierPoint2.Y);
            }

            // The refresh must come before GetPoint, or the midpoint would be read from the curve
            // as it was before the move.
            _bezierLineRightStart.Refresh();

            // 中間点の位置座標
            ancPntMid.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
            ancPntMid.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
            ancPntMid.Move();

            // ベジェ曲線の制御点移動
            if (_selectedAnchorPoint.IsEnableBezier) {
                // A selected RightStart handle pulls its control handle along X only. The control
                // handle's Y is left unchanged.
                if (_selectedAnchorPoint.Tag.Equals(ancPntRightST1.Tag)) {
                    _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint1.X;
                } else if (_selectedAnchorPoint.Tag.Equals(ancPntRightST2.Tag)) {
                    _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint2.X;
                }
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }

            // The value returned is handle 1's actual X shift after clamping and linking, which
            // can be smaller than the requested variation or have the opposite sign.
            return dMovedPntY;
        }

        /// <summary>
        /// This is the lower frame counterpart, working on Y. It clamps between the LowerEnd
        /// handles and the canvas height.
        /// </summary>
        private double MidpointMovedForLowerStart(double variation, bool isJudg = false, bool isInit = true) {
            // The two LowerStart handles are moved, LowerStart3 is the midpoint anchor, and the
            // LowerEnd handles form the upper-side bound on Y.
            AnchorPoint ancPntLowerST1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
            AnchorPoint ancPntLowerST2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
            AnchorPoint ancPntMid = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
            AnchorPoint ancPntLowerED1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
            AnchorPoint ancPntLowerED2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
            double dMovedPntX, dMovedPntY, preLowerST1Y, preLowerST2Y;
            dMovedPntX = 0;
            dMovedPntY = 0;
            preLowerST1Y = ancPntLowerST1.Y;
            preLowerST2Y = ancPntLowerST2.Y;

            // In linked mode the shift is rewritten for the lower frame before it is applied.
            if (isJudg) {
                variation = UnLinkMidpointMovedChanged(CommonEnum.EdgeBlendingFrameType.LowerFrame, variation, isInit);
            }
            ancPntLowerST1.Y += variation;
            ancPntLowerST2.Y += variation;
            if (!isJudg) {
                // In unlinked mode each handle stays in the range from its LowerEnd handle to
                // _canvas.Height. A clamp on either handle passes the same actual delta to the
                // other, as in the upper frame.
                if (ancPntLowerST1.Y <= ancPntLowerED1.Y) {
                    ancPntLowerST1.Y = ancPntLowerED1.Y;
                    ancPntLowerST2.Y = preLowerST2Y + (ancPntLowerST1.Y - preLowerST1Y);
                } else if (ancPntLowerST1.Y >= _canvas.Height) {
                    ancPntLowerST1.Y = _canvas.Height;
                    ancPntLowerST2.Y = preLowerST2Y + (ancPntLowerST1.Y - preLowerST1Y);
                }

                if (ancPntLowerST2.Y <= ancPntLowerED2.Y) {
                    ancPntLowerST2.Y = ancPntLowerED2.Y;
                    ancPntLowerST1.Y = preLowerST1Y + (ancPntLowerST2.Y - preLowerST2Y);
                } else if (ancPntLowerST2.Y >= _canvas.Height) {
                    ancPntLowerST2.Y = _canvas.Height;
                    ancPntLowerST1.Y = preLowerST1Y + (ancPntLowerST2.Y - preLowerST2Y);
                }
            } else {
                // In linked mode the outer bound is _zoomCanvas.Height, and any crossing snaps
                // both handles to the same bound.
                if (ancPntLowerST1.Y >= _zoomCanvas.Height || ancPntLowerST2.Y >= _zoomCanvas.Height) {
                    ancPntLowerST1.Y = _zoomCanvas.Height;
                    ancPntLowerST2.Y = _zoomCanvas.Height;
                } else if (ancPntLowerST1.Y <= ancPntLowerED1.Y || ancPntLowerST2.Y <= ancPntLowerED2.Y) {
                    ancPntLowerST1.Y = ancPntLowerED1.Y;
                    ancPntLowerST2.Y = ancPntLowerED2.Y;
                }
            }

            // スタート位置の座標移動
            ancPntLowerST1.Move();
            ancPntLowerST2.Move();

            // スタート位置の移動量
            dMovedPntY = ancPntLowerST1.Y - preLowerST1Y;
            dMovedPntX = ancPntLowerST2.Y - preLowerST2Y;

            // スタート位置
            _bezierLineLowerStart.Point1 = new Point(ancPntLowerST1.X, ancPntLowerST1.Y);
            _bezierLineLowerStart.Point2 = new Point(ancPntLowerST2.X, ancPntLowerST2.Y);

            // The control points use the same vertical margin as the upper frame, from
            // -_overViewSize to _canvas.Height + _overViewSize.
            if (_bezierLineLowerStart.BezierPoint1.Y + dMovedPntY < _overViewSize * -1) {
                _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _overViewSize * -1);
            } else if (_bezierLineLowerStart.BezierPoint1.Y + dMovedPntY > _canvas.Height + _overViewSize) {
                _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _canvas.Height + _overViewSize);
            } else {
                _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _bezierLineLowerStart.BezierPoint1.Y + dMovedPntY);
            }

            if (_bezierLineLowerStart.BezierPoint2.Y + dMovedPntX < _overViewSize * -1) {
                _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _overViewSize * -1);
            } else if (_bezierLineLowerStart.BezierPoint2.Y + dMovedPntX > _canvas.Height + _overViewSize) {
                _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _canvas.Height + _overViewSize);
            } else {
                _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _bezierLineLowerStart.BezierPoint2.Y + dMovedPntX);
            }

            // The curve is refreshed first so that the midpoint lookup sees the new endpoints and
            // control points.
            _bezierLineLowerStart.Refresh();

            // 中間点の位置座標
            ancPntMid.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
            ancPntMid.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
            ancPntMid.Move();

            // ベジェ曲線の制御点移動
            if (_selectedAnchorPoint.IsEnableBezier) {
                // A selected LowerStart handle drags its control handle's Y to the control point's
                // new, clamped Y.
                if (_selectedAnchorPoint.Tag.Equals(ancPntLowerST1.Tag)) {
                    _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint1.Y;
                } else if (_selectedAnchorPoint.Tag.Equals(ancPntLowerST2.Tag)) {
                    _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint2.Y;
                }
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }

            // The value returned is handle 1's actual Y shift, after any clamp or snap.
            return dMovedPntY;
        }

        /// <summary>
        /// The variable names are inverted here: the ST variables hold the LeftEnd handles that are
        /// moved, and the ED variables hold the LeftStart handles that act as the lower bound.
        /// </summary>
        private double MidpointMovedForLeftEnd(double variation, bool isJudg = false, bool isInit = true) {
            // The midpoint anchor for this frame is LeftEnd3, and the four bound anchors are
            // looked up here.
            AnchorPoint ancPntLeftED1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
            AnchorPoint ancPntLeftED2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
            AnchorPoint ancPntLeftST1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
            AnchorPoint ancPntLeftST2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
            AnchorPoint ancPntMid = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
            // The LeftBorderBlack handles are the upper bound in unlinked mode. The RightEnd3
            // midpoint X is the upper bound in linked mode.
            AnchorPoint ancPntEdgeBlackST1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();
            AnchorPoint ancPntEdgeBlackST2 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();
            AnchorPoint ancPntMidED = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
            double dMovedPntX, dMovedPntY, preLeftST1X, preLeftST2X;
            dMovedPntX = 0;
            dMovedPntY = 0;
            // The saved X values are those of the LeftEnd handles, because the ST variables refer
            // to them.
            preLeftST1X = ancPntLeftST1.X;
            preLeftST2X = ancPntLeftST2.X;

            // In linked mode the left frame's shift is rewritten by UnLinkMidpointMovedChanged
            // before it is applied.
            if (isJudg) {
                variation = UnLinkMidpointMovedChanged(CommonEnum.EdgeBlendingFrameType.LeftFrame, variation, isInit);
            }
            ancPntLeftST1.X += variation;
            ancPntLeftST2.X += variation;
            if (!isJudg) {
                // In unlinked mode each LeftEnd handle stays in the range from its LeftStart
                // handle to its LeftBorderBlack handle. The partner is recomputed from the clamped
                // delta, so the pair keeps its horizontal offset.
                if (ancPntLeftST1.X <= ancPntLeftED1.X) {
                    ancPntLeftST1.X = ancPntLeftED1.X;
                    ancPntLeftST2.X = preLeftST2X + (ancPntLeftST1.X - preLeftST1X);
                } else if (ancPntLeftST1.X >= ancPntEdgeBlackST1.X) {
                    ancPntLeftST1.X = ancPntEdgeBlackST1.X;
                    ancPntLeftST2.X = preLeftST2X + (ancPntLeftST1.X - preLeftST1X);
                }

                if (ancPntLeftST2.X <= ancPntLeftED2.X) {
                    ancPntLeftST2.X = ancPntLeftED2.X;
                    ancPntLeftST1.X = preLeftST1X + (ancPntLeftST2.X - preLeftST2X);
                } else if (ancPntLeftST2.X >= ancPntEdgeBlackST2.X) {
                    ancPntLeftST2.X = ancPntEdgeBlackST2.X;
                    ancPntLeftST1.X = preLeftST1X + (ancPntLeftST2.X - preLeftST2X);
                }
            } else {
                // Linked mode checks the lower bound first, so when both bounds are crossed the
                // handles end up on the LeftStart handles.
                if (ancPntLeftST1.X <= ancPntLeftED1.X || ancPntLeftST2.X <= ancPntLeftED2.X) {
                    ancPntLeftST1.X = ancPntLeftED1.X;
                    ancPntLeftST2.X = ancPntLeftED2.X;
                } else if (ancPntLeftST1.X >= ancPntMidED.X || ancPntLeftST2.X >= ancPntMidED.X) {
                    ancPntLeftST1.X = ancPntMidED.X;
                    ancPntLeftST2.X = ancPntMidED.X;
                }
            }

            // エンド位置の座標移動
            ancPntLeftST1.Move();
            ancPntLeftST2.Move();

            // エンド位置の移動量
            dMovedPntX = ancPntLeftST1.X - preLeftST1X;
            dMovedPntY = ancPntLeftST2.X - preLeftST2X;

            // エンド位置
            _bezierLineLeftEnd.Point1 = new Point(ancPntLeftST1.X, ancPntLeftST1.Y);
            _bezierLineLeftEnd.Point2 = new Point(ancPntLeftST2.X, ancPntLeftST2.Y);

            // The control points of the left end curve follow along X, limited to the range from
            // -_overViewSize to _canvas.Width + _overViewSize.
            if (_bezierLineLeftEnd.BezierPoint1.X + dMovedPntX < _overViewSize * -1) {
                _bezierLineLeftEnd.BezierPoint1 = new Point(_overViewSize * -1, _bezierLineLeftEnd.BezierPoint1.Y);
            } else if (_bezierLineLeftEnd.BezierPoint1.X + dMovedPntX > _canvas.Width + _overViewSize) {
                _bezierLineLeftEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
            } else {
                _bezierLineLeftEnd.BezierPoint1 = new Point(_bezierLineLeftEnd.BezierPoint1.X + dMovedPntX, _bezierLineLeftEnd.BezierPoint1.Y);
            }

            if (_bezierLineLeftEnd.BezierPoint2.X + dMovedPntY < _overViewSize * -1) {
                _bezierLineLeftEnd.BezierPoint2 = new Point(_overViewSize * -1, _bezierLineLeftEnd.BezierPoint2.Y);
            } else if (_bezierLineLeftEnd.BezierPoint2.X + dMovedPntY > _canvas.Width + _overViewSize) {
                _bezierLineLeftEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
            } else {
                _bezierLineLeftEnd.BezierPoint2 = new Point(_bezierLineLeftEnd.BezierPoint2.X + dMovedPntY, _bezierLineLeftEnd.BezierPoint2.Y);
            }

            // Refresh comes before GetPoint so that LeftEnd3 is placed on the updated curve.
            _bezierLineLeftEnd.Refresh();

            // 中間点の位置座標
            ancPntMid.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
            ancPntMid.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
            ancPntMid.Move();

            // ベジェ曲線の制御点移動
            if (_selectedAnchorPoint.IsEnableBezier) {
                // A selected LeftEnd handle pulls its control handle's X along. The guide line is
                // then redrawn from the control handle to the anchor.
                if (_selectedAnchorPoint.Tag.Equals(ancPntLeftST1.Tag)) {
                    _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint1.X;
                } else if (_selectedAnchorPoint.Tag.Equals(ancPntLeftST2.Tag)) {
                    _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint2.X;
                }
                _selectedBezierLine.X1 = _selectedBezierPoint.X;
                _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
                _selectedBezierLine.X2 = _selectedAnchorPoint.X;
                _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
                _selectedBezierPoint.Move();
            }

            // This returns handle 1's actual shift, as the other methods do.
            return dMovedPntX;
        }
    }
}
