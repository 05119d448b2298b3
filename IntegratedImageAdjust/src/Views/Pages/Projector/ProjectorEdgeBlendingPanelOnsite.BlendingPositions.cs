/*
 * Turns the positions of tagged anchor points on the zoom canvas into edge-blending correction
 * values for the left, upper, right and lower frames, and manages the adjustment points drawn
 * along each side. Anchor points are found by their Tag string in _anchorPointList. For the right
 * and lower frames, coordinates are turned into distances from the canvas edge by subtracting them
 * from _zoomCanvas.Width or Height. The results go to UpdateEdgeBlendingValue,
 * UpdateEdgeBlendingBLValue or UpdateEdgeBlendingBLAdjustmentPointValue. Adjustment points tagged
 * "{orientation}Adjustment_Points{n}" are shown or hidden by count, joined by BezierLine objects
 * added to the canvas, and read back as sorted point lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Controls;
using LorviZa.Model;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectoEdgeBlendingPanelOnsite.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite
    {
        #region 合流推奨位置

        /// <summary>
        /// 　startPos 開始座標
        /// 　location 場所反映
        /// </summary>
        public void SetStartPos(double startPos, int location)
        {
            // Only the left frame is handled here, so any other location value leaves every curve
            // where it is.
            switch (location)
            {
                case (int)CommonEnum.EdgeBlendingFrameType.LeftFrame:
                    {
                        // Each lookup uses Single, so each of these tags must occur exactly once
                        // in _anchorPointList, or LINQ throws InvalidOperationException before
                        // anything moves.
                        AnchorPoint rightEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
                        AnchorPoint rightEnd2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
                        AnchorPoint leftStart3 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                        // The difference passed on is never negative, and the branch decides which
                        // curve receives it first. For example, with leftStart3.X at 100, a
                        // startPos of 130 sends 30 to the border-black curve, while a startPos of
                        // 80 sends 20 to the start curve. An equal startPos takes the else branch
                        // with 0.
                        if (startPos > leftStart3.X)
                        {
                            // The other two curves move by the amount this first call returns, not
                            // by the raw difference, so all three move by the same value.
                            double pos = MidpointMovedForLeftBorderBlack(startPos - leftStart3.X, false, true);
                            MidpointMovedForLeftEnd(pos, false, true);
                            MidpointMovedForLeftStart(pos, false, true);
                        }
                        else
                        {
                            // This mirrors the branch above, but the start curve goes first and
                            // its returned amount then drives the end and border-black curves.
                            double pos = MidpointMovedForLeftStart(leftStart3.X - startPos, false, true);
                            MidpointMovedForLeftEnd(pos, false, true);
                            MidpointMovedForLeftBorderBlack(pos, false, true);
                        }
                        break;
                    }
            }
        }

        #endregion

        #region 合流推奨範囲

        /// <summary>
        /// 　widthPos 幅
        /// 　location 場所反映
        /// </summary>
        public void SetWidthPos(double widthPos, int location)
        {
            switch (location)
            {
                case (int)CommonEnum.EdgeBlendingFrameType.LeftFrame:
                    {
                        break;
                    }
                case (int)CommonEnum.EdgeBlendingFrameType.UpperFrame:
                    {
                        break;
                    }
                case (int)CommonEnum.EdgeBlendingFrameType.RightFrame:
                    {
                        break;
                    }
                case (int)CommonEnum.EdgeBlendingFrameType.LowerFrame:
                    {
                        break;
                    }
            }
        }

        #endregion

        #region 幕縁補正値設定
        /// <summary>
        /// 幕縁補正値設定
        /// </summary>
        private void SetBlendingPagePos()
        {
            // These stay null unless the loop below finds their tag. A missing tag leads to a
            // NullReferenceException when the correction values are built further down.
            AnchorPoint leftStart3 = null!;
            AnchorPoint upperStart3 = null!;
            AnchorPoint rightStart3 = null!;
            AnchorPoint lowerStart3 = null!;
            AnchorPoint leftEnd3 = null!;
            AnchorPoint upperEnd3 = null!;
            AnchorPoint rightEnd3 = null!;
            AnchorPoint lowerEnd3 = null!;
            AnchorPoint leftBorderBlack3 = null!;
            AnchorPoint upperBorderBlack3 = null!;
            AnchorPoint rightBorderBlack3 = null!;
            AnchorPoint lowerBorderBlack3 = null!;
            // A single pass over the list collects all twelve points. If a tag occurs twice, the
            // later entry wins rather than causing an exception as Single would.
            foreach (AnchorPoint obj in _anchorPointList)
            {
                switch (obj.Tag)
                {
                    case "LeftStart3":
                        leftStart3 = obj;
                        break;

                    case "UpperStart3":
                        upperStart3 = obj;
                        break;

                    case "RightStart3":
                        rightStart3 = obj;
                        break;

                    case "LowerStart3":
                        lowerStart3 = obj;
                        break;

                    case "LeftEnd3":
                        leftEnd3 = obj;
                        break;

                    case "UpperEnd3":
                        upperEnd3 = obj;
                        break;

                    case "RightEnd3":
                        rightEnd3 = obj;
                        break;

                    case "LowerEnd3":
                        lowerEnd3 = obj;
                        break;

                    case "LeftBorderBlack3":
                        leftBorderBlack3 = obj;
                        break;

                    case "UpperBorderBlack3":
                        upperBorderBlack3 = obj;
                        break;

                    case "RightBorderBlack3":
                        rightBorderBlack3 = obj;
                        break;

                    case "LowerBorderBlack3":
                        lowerBorderBlack3 = obj;
                        break;

                    case "LeftAdjustment_PointsBorderBlack1":
                        break;

                    case "UpperAdjustment_PointsBorderBlack1":
                        break;

                    case "RightAdjustment_PointsBorderBlack1":
                        break;

                    case "LowerAdjustment_PointsBorderBlack1":
                        break;
                }
            }

            // 各辺の補正値を更新
            UpdateEdgeBlendingValue(CommonEnum.EdgeBlendingFrameType.LeftFrame, true, new IIAPoint
            {
                X = leftStart3.X,
                Y = leftStart3.Y
            });

            // Start values are sent with the flag true. Right and lower are measured from the far
            // canvas edge: with a width of 1920 and rightStart3.X at 1800, the right start X is
            // 120.
            UpdateEdgeBlendingValue(CommonEnum.EdgeBlendingFrameType.UpperFrame, true, new IIAPoint
            {
                X = upperStart3.X,
                Y = upperStart3.Y
            });

            UpdateEdgeBlendingValue(CommonEnum.EdgeBlendingFrameType.RightFrame, true, new IIAPoint
            {
                X = _zoomCanvas.Width - rightStart3.X,
                Y = rightStart3.Y
            });

            UpdateEdgeBlendingValue(CommonEnum.EdgeBlendingFrameType.LowerFrame, true, new IIAPoint
            {
                X = lowerStart3.X,
                Y = _zoomCanvas.Height - lowerStart3.Y
            });

            // End values are sent with the flag false, as a width measured from the start curve.
            // With leftStart3.X at 100 and leftEnd3.X at 160, the left value is 60.
            UpdateEdgeBlendingValue(CommonEnum.EdgeBlendingFrameType.LeftFrame, false, new IIAPoint
            {
                X = leftEnd3.X - leftStart3.X,
                Y = leftEnd3.Y
            });

            UpdateEdgeBlendingValue(CommonEnum.EdgeBlendingFrameType.UpperFrame, false, new IIAPoint
            {
                X = upperEnd3.X,
                Y = upperEnd3.Y - upperStart3.Y
            });

            // This simplifies to rightStart3.X minus rightEnd3.X. With a width of 1920, a start at
            // 1800 and an end at 1740, the result is 180 minus 120, which is 60.
            UpdateEdgeBlendingValue(CommonEnum.EdgeBlendingFrameType.RightFrame, false, new IIAPoint
            {
                X = _zoomCanvas.Width - rightEnd3.X - (_zoomCanvas.Width - rightStart3.X),
                Y = rightEnd3.Y
            });

            // Like the right frame, this is the lower width measured inward from the start curve,
            // here lowerStart3.Y minus lowerEnd3.Y.
            UpdateEdgeBlendingValue(CommonEnum.EdgeBlendingFrameType.LowerFrame, false, new IIAPoint
            {
                X = lowerEnd3.X,
                Y = _zoomCanvas.Height - lowerEnd3.Y - (_zoomCanvas.Height - lowerStart3.Y)
            });

            // Both branches compute the same border-black offsets; IsShowGeometry only decides
            // which update method receives them.
            if (IsShowGeometry)
            {
                // An offset is positive when the border-black point lies further from its canvas
                // edge than the end point. Upper and lower put their Y distance into the X field,
                // and Y is always 0.
                UpdateEdgeBlendingBLAdjustmentPointValue(CommonEnum.EdgeBlendingFrameType.LeftFrame, new IIAPoint
                {
                    X = leftBorderBlack3.X - leftEnd3.X,
                    Y = 0
                });

                UpdateEdgeBlendingBLAdjustmentPointValue(CommonEnum.EdgeBlendingFrameType.UpperFrame, new IIAPoint
                {
                    X = upperBorderBlack3.Y - upperEnd3.Y,
                    Y = 0
                });

                UpdateEdgeBlendingBLAdjustmentPointValue(CommonEnum.EdgeBlendingFrameType.RightFrame, new IIAPoint
                {
                    X = rightEnd3.X - rightBorderBlack3.X,
                    Y = 0
                });

                UpdateEdgeBlendingBLAdjustmentPointValue(CommonEnum.EdgeBlendingFrameType.LowerFrame, new IIAPoint
                {
                    X = lowerEnd3.Y - lowerBorderBlack3.Y,
                    Y = 0
                });
            }
            else
            {
                UpdateEdgeBlendingBLValue(CommonEnum.EdgeBlendingFrameType.LeftFrame, new IIAPoint
                {
                    X = leftBorderBlack3.X - leftEnd3.X,
                    Y = 0
                });

                UpdateEdgeBlendingBLValue(CommonEnum.EdgeBlendingFrameType.UpperFrame, new IIAPoint
                {
                    X = upperBorderBlack3.Y - upperEnd3.Y,
                    Y = 0
                });

                UpdateEdgeBlendingBLValue(CommonEnum.EdgeBlendingFrameType.RightFrame, new IIAPoint
                {
                    X = rightEnd3.X - rightBorderBlack3.X,
                    Y = 0
                });

                UpdateEdgeBlendingBLValue(CommonEnum.EdgeBlendingFrameType.LowerFrame, new IIAPoint
                {
                    X = lowerEnd3.Y - lowerBorderBlack3.Y,
                    Y = 0
                });
            }
        }
        #endregion

        #region 上下左右ボーダーブラックとなっているポイント取得
        /// <summary>
        /// 上下左右ボーダーブラックとなっているポイント取得
        /// </summary>
        private void SetBlendingBLLeftValue()
        {
            // These three tags must each exist exactly once, because Single throws otherwise.
            AnchorPoint leftBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();
            AnchorPoint leftBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();
            AnchorPoint leftEnd3 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
            double xValue = 0;
            // The larger X of the two border-black points, the one further into the image, is
            // used. It is measured from leftEnd3 when GeometryChecked is set and from the canvas
            // left edge otherwise. With points at 150 and 140 and leftEnd3.X at 120, the result is
            // 30 or 150.
            if (GeometryChecked)
            {
                if (leftBorderBlack1.X >= leftBorderBlack2.X)
                {
                    xValue = leftBorderBlack1.X - leftEnd3.X;
                }
                else
                {
                    xValue = leftBorderBlack2.X - leftEnd3.X;
                }
            }
            else
            {
                if (leftBorderBlack1.X >= leftBorderBlack2.X)
                {
                    xValue = leftBorderBlack1.X - 0.0;
                }
                else
                {
                    xValue = leftBorderBlack2.X - 0.0;
                }
            }
            // Y carries the signed gap between the two border-black points, 10 in the example
            // above, so the update can tell which point is further in.
            UpdateEdgeBlendingBLValue(CommonEnum.EdgeBlendingFrameType.LeftFrame, new IIAPoint
            {
                X = xValue,
                Y = leftBorderBlack1.X - leftBorderBlack2.X
            });
        }
        /// <summary>
        /// Works like the left version along the Y axis, taking the lower-placed point. The
        /// distance still travels in the X field of the point.
        /// </summary>
        private void SetBlendingBLUpperValue()
        {
            AnchorPoint upperBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();
            AnchorPoint upperBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();
            AnchorPoint upperEnd3 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
            double xValue = 0;
            if (GeometryChecked)
            {
                if (upperBorderBlack1.Y >= upperBorderBlack2.Y)
                {
                    xValue = upperBorderBlack1.Y - upperEnd3.Y;
                }
                else
                {
                    xValue = upperBorderBlack2.Y - upperEnd3.Y;
                }
            }
            else
            {
                if (upperBorderBlack1.Y >= upperBorderBlack2.Y)
                {
                    xValue = upperBorderBlack1.Y - 0.0;
                }
                else
                {
                    xValue = upperBorderBlack2.Y - 0.0;
                }
            }
            // Y is upperBorderBlack1.Y minus upperBorderBlack2.Y, positive when the first point is
            // further from the top edge.
            UpdateEdgeBlendingBLValue(CommonEnum.EdgeBlendingFrameType.UpperFrame, new IIAPoint
            {
                X = xValue,
                Y = upperBorderBlack1.Y - upperBorderBlack2.Y
            });
        }
        /// <summary>
        /// On the right, further in means a smaller X, so the smaller of the two values is chosen.
        /// </summary>
        private void SetBlendingBLRightValue()
        {
            AnchorPoint rightBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();
            AnchorPoint rightBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();
            AnchorPoint rightEnd3 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
            double xValue = 0;
            // With a width of 1920, border-black points at 1770 and 1780 and rightEnd3.X at 1800,
            // the result is 30 with GeometryChecked set and 150 without.
            if (GeometryChecked)
            {
                if (rightBorderBlack1.X <= rightBorderBlack2.X)
                {
                    xValue = rightEnd3.X - rightBorderBlack1.X;
                }
                else
                {
                    xValue = rightEnd3.X - rightBorderBlack2.X;
                }
            }
            else
            {
                if (rightBorderBlack1.X <= rightBorderBlack2.X)
                {
                    xValue = _zoomCanvas.Width - rightBorderBlack1.X;
                }
                else
                {
                    xValue = _zoomCanvas.Width - rightBorderBlack2.X;
                }
            }
            // The subtraction order is reversed compared with the left frame, so Y is again
            // positive when point 1 is further from its canvas edge; the example gives 10.
            UpdateEdgeBlendingBLValue(CommonEnum.EdgeBlendingFrameType.RightFrame, new IIAPoint
            {
                X = xValue,
                Y = rightBorderBlack2.X - rightBorderBlack1.X
            });
        }

        /// <summary>
        /// Mirrors the right frame on the Y axis, measuring from the canvas bottom.
        /// </summary>
        private void SetBlendingBLLowerValue()
        {
            AnchorPoint lowerBorderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack1")).Single();
            AnchorPoint lowerBorderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack2")).Single();
            AnchorPoint lowerEnd3 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
            double xValue = 0;
            if (GeometryChecked)
            {
                // The expression simplifies to lowerEnd3.Y minus the chosen Y. With a height of
                // 1080, points at 930 and 940 and lowerEnd3.Y at 960, the result is 30, or 150
                // without GeometryChecked.
                if (lowerBorderBlack1.Y <= lowerBorderBlack2.Y)
                {
                    xValue = _zoomCanvas.Height - lowerBorderBlack1.Y - (_zoomCanvas.Height - lowerEnd3.Y);
                }
                else
                {
                    xValue = _zoomCanvas.Height - lowerBorderBlack2.Y - (_zoomCanvas.Height - lowerEnd3.Y);
                }
            }
            else
            {
                if (lowerBorderBlack1.Y <= lowerBorderBlack2.Y)
                {
                    xValue = _zoomCanvas.Height - lowerBorderBlack1.Y - 0.0;
                }
                else
                {
                    xValue = _zoomCanvas.Height - lowerBorderBlack2.Y - 0.0;
                }
            }
            UpdateEdgeBlendingBLValue(CommonEnum.EdgeBlendingFrameType.LowerFrame, new IIAPoint
            {
                X = xValue,
                Y = lowerBorderBlack2.Y - lowerBorderBlack1.Y
            });
        }
        #endregion

        #region ベジェ曲線点を描く
        /// <summary>
        /// ベジェ曲線点を描く
        /// </summary>
        public void GetBezierLinePoints()
        {
            // 各BezierLine（左）
            _bezierLineLeftStartPoints = _bezierLineLeftStart.GetPoints();
            // Each side keeps three curves (start, end and border black), and the result of
            // GetPoints for each is stored in its own field for later use by other members of the
            // class.
            _bezierLineLeftEndPoints = _bezierLineLeftEnd.GetPoints();
            _bezierLineLeftBorderBlackPoints = _bezierLineLeftBorderBlack.GetPoints();
            // 各BezierLine（上）
            _bezierLineUpperStartPoints = _bezierLineUpperStart.GetPoints();
            _bezierLineUpperEndPoints = _bezierLineUpperEnd.GetPoints();
            _bezierLineUpperBorderBlackPoints = _bezierLineUpperBorderBlack.GetPoints();
            // 各BezierLine（右）
            _bezierLineRightStartPoints = _bezierLineRightStart.GetPoints();
            _bezierLineRightEndPoints = _bezierLineRightEnd.GetPoints();
            _bezierLineRightBorderBlackPoints = _bezierLineRightBorderBlack.GetPoints();
            // 各BezierLine（下）
            _bezierLineLowerStartPoints = _bezierLineLowerStart.GetPoints();
            _bezierLineLowerEndPoints = _bezierLineLowerEnd.GetPoints();
            _bezierLineLowerBorderBlackPoints = _bezierLineLowerBorderBlack.GetPoints();
        }
        #endregion

        #region 調整点の可視化
        /// <summary>
        /// 調整点の可視化
        /// </summary>
        public void SetAdjustmentPointVisibility(EdgeBlendingBLAdjustmentPointsType adjustmentType, string orientation)
        {
            SolidColorBrush lightBlue = new SolidColorBrush(Color.FromRgb(80, 230, 255));
            // 調整点の数を取得
            int numPoints = 0;
            // Enum values not listed here leave numPoints at 0, and the method then changes no
            // visibility at all.
            switch (adjustmentType)
            {
                case EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2:
                    numPoints = 2;
                    break;

                case EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_3:
                    numPoints = 3;
                    break;

                case EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_5:
                    numPoints = 5;
                    break;

                case EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_9:
                    numPoints = 9;
                    break;

                case EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_17:
                    numPoints = 17;
                    break;

                case EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_33:
                    numPoints = 33;
                    break;
            }

            // 不要な調整点を非表示にする処理
            if (numPoints > 0)
            {
                // Tags are numbered from 1, so index i maps to Points{i+1}. If
                // _freeSheepMaxPointNum were 33 and numPoints 5, Points1 to Points5 are shown and
                // Points6 to Points33 are hidden.
                for (int i = 0; i < _freeSheepMaxPointNum; i++)
                {
                    // Every tag number up to _freeSheepMaxPointNum must exist exactly once for
                    // this orientation, or Single throws.
                    AnchorPoint o_AnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"{orientation}Adjustment_Points{i + 1}")).Single();
                    if (o_AnchorPoint != null)
                    {
                        if (i < numPoints)
                        {
                            o_AnchorPoint.IsVisibility = true;
                        }
                        else
                        {
                            o_AnchorPoint.IsVisibility = false;
                        }
                    }
                }
            }
        }
        #endregion

        #region 調整点と調整点を繋いだライン追加
        /// <summary>
        /// 調整点と調整点を繋いだライン追加
        /// </summary>
        /// <param name="frameType">frameType</param>
        public void AddLinesForOrientation(EdgeBlendingFrameType frameType)
        {
            switch (frameType)
            {
                case EdgeBlendingFrameType.LeftFrame:
                    // Lines are built only while the list is empty, so repeated calls do not stack
                    // duplicate lines on the canvas. Each side gets its own z-index, from 7 to 10.
                    if (_adjustmentPointsLeftLines.Count == 0)
                    {
                        // 左端のラインを追加
                        AddLinesToCanvas("Left", _adjustmentPointsLeftLines, 7);
                    }
                    break;

                case EdgeBlendingFrameType.UpperFrame:
                    if (_adjustmentPointsUpperLines.Count == 0)
                    {
                        AddLinesToCanvas("Upper", _adjustmentPointsUpperLines, 8);
                    }
                    break;

                case EdgeBlendingFrameType.RightFrame:
                    if (_adjustmentPointsRightLines.Count == 0)
                    {
                        AddLinesToCanvas("Right", _adjustmentPointsRightLines, 9);
                    }
                    break;

                case EdgeBlendingFrameType.LowerFrame:
                    if (_adjustmentPointsLowerLines.Count == 0)
                    {
                        AddLinesToCanvas("Lower", _adjustmentPointsLowerLines, 10);
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the connecting lines for one side and records each one in linesList, which is how
        /// AddLinesForOrientation knows the side is already drawn.
        /// </summary>
        private void AddLinesToCanvas(string orientation, List<BezierLine> linesList, int zIndex)
        {
            SolidColorBrush lightBlue = new SolidColorBrush(Color.FromRgb(80, 230, 255));
            // CalcPointListByLineCount supplies the order of point numbers to connect. The loop
            // reads indices 0 to _freeSheepMaxPointNum minus 1 from it, so the list must have at
            // least _freeSheepMaxPointNum entries.
            List<int> pointList = CalcPointListByLineCount(_freeSheepMaxPointNum - 1);
            for (int i = 1; i < _freeSheepMaxPointNum; i++)
            {
                BezierLine line = new BezierLine();
                // Segment i joins the points numbered pointList[i-1] and pointList[i], which gives
                // _freeSheepMaxPointNum minus 1 segments tagged from _1 upward.
                AnchorPoint point1 = _anchorPointList.Where(o => o.Tag.Equals($"{orientation}Adjustment_Points{pointList[i - 1]}")).Single();
                AnchorPoint point2 = _anchorPointList.Where(o => o.Tag.Equals($"{orientation}Adjustment_Points{pointList[i]}")).Single();
                // Both Bezier control points are placed on the segment's own end points. The line
                // is built from the current anchor coordinates, so it reflects positions at
                // creation time.
                line = new BezierLine
                {
                    StrokeThickness = 2,
                    Stroke = lightBlue,
                    Point1 = new Point(point1.X, point1.Y),
                    Point2 = new Point(point2.X, point2.Y),
                    BezierPoint1 = new Point(point1.X, point1.Y),
                    BezierPoint2 = new Point(point2.X, point2.Y),
                    Tag = $"BezierLine{orientation}AdjustmentPoint_{i}",
                    SnapsToDevicePixels = true,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                };
                // The z-index is set before the line goes onto the canvas, so this side stacks in
                // a fixed order relative to the other sides.
                Panel.SetZIndex(line, zIndex);
                line.Refresh();
                linesList.Add(line);
                _zoomCanvas.Children.Add(line);
            }
            // After adding, every adjustment line on all four sides is rescaled to 2 divided by
            // _viewModel.Scale. This overrides the thickness of 2 set above and keeps a steady
            // on-screen width; at a scale of 2 the thickness becomes 1.
            foreach (var line in _adjustmentPointsLeftLines)
            {
                line.StrokeThickness = 2 / _viewModel.Scale;
            }
            foreach (var line in _adjustmentPointsUpperLines)
            {
                line.StrokeThickness = 2 / _viewModel.Scale;
            }
            foreach (var line in _adjustmentPointsRightLines)
            {
                line.StrokeThickness = 2 / _viewModel.Scale;
            }
            foreach (var line in _adjustmentPointsLowerLines)
            {
                line.StrokeThickness = 2 / _viewModel.Scale;
            }
        }
        #endregion

        #region 各辺のX値かつAnchorPointの中の場所のX値を取得
        /// <summary>
        /// 各辺のX値かつAnchorPointの中の場所のX値を取得
        /// </summary>
        public List<Point> GetLeftAdjustmentPoints()
        {
            // Any tag containing the text matches, hidden points included, and so does a tag such
            // as LeftAdjustment_PointsBorderBlack1. Visibility does not filter the result.
            List<Point> points = new List<Point>();
            // すべての AnchorPoint を取得
            foreach (var anchorPoint in _anchorPointList)
            {
                // Tag に "LeftAdjustment_Points" を含むポイントを取得
                if (anchorPoint.Tag.Contains("LeftAdjustment_Points"))
                {
                    points.Add(new Point(anchorPoint.X, anchorPoint.Y));
                }
            }
            // Y 軸の下方向にソートして返す
            return points.OrderBy(x => x.Y).ToList();
        }

        /// <summary>
        /// Same collection as the left side, but sorted by X because the points run along the top
        /// edge.
        /// </summary>
        public List<Point> GetUpperAdjustmentPoints()
        {
            List<Point> points = new List<Point>();
            // すべての AnchorPoint を取得
            foreach (var anchorPoint in _anchorPointList)
            {
                // Tag に "UpperAdjustment_Points" を含むポイントを取得
                if (anchorPoint.Tag.Contains("UpperAdjustment_Points"))
                {
                    points.Add(new Point(anchorPoint.X, anchorPoint.Y));
                }
            }
            // X 軸の左方向にソートして返す
            return points.OrderBy(x => x.X).ToList();
        }

        /// <summary>
        /// The right side runs vertically, so the points are sorted by Y, from the top of the
        /// canvas downward.
        /// </summary>
        public List<Point> GetRightAdjustmentPoints()
        {
            List<Point> points = new List<Point>();
            // すべての AnchorPoint を取得
            foreach (var anchorPoint in _anchorPointList)
            {
                // Tag に "RightAdjustment_Points" を含むポイントを取得
                if (anchorPoint.Tag.Contains("RightAdjustment_Points"))
                {
                    points.Add(new Point(anchorPoint.X, anchorPoint.Y));
                }
            }
            // Y 軸の下方向にソートして返す
            return points.OrderBy(x => x.Y).ToList();
        }

        /// <summary>
        /// The lower side runs horizontally, so the points are sorted by X from left to right.
        /// OrderBy is stable, so equal values keep their list order.
        /// </summary>
        public List<Point> GetLowerAdjustmentPoints()
        {
            List<Point> points = new List<Point>();
            // Tag に "LowerAdjustment_Points" を含むポイントを取得
            foreach (var anchorPoint in _anchorPointList)
            {
                if (anchorPoint.Tag.Contains("LowerAdjustment_Points"))
                {
                    points.Add(new Point(anchorPoint.X, anchorPoint.Y));
                }
            }
            // X 軸の左方向にソートして返す
            return points.OrderBy(x => x.X).ToList();
        }

        #endregion
    }
}
