using LorviZa.Common;
using LorviZa.Controls;
using Wpf.Ui.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Text.Json;
using System.Windows.Shapes;
using System.Windows.Media.Media3D;
using static LorviZa.Views.Pages.Projector.ProjectorEdgeBlendingPanelOnsite;
using System.Linq.Expressions;
using System.Windows.Media.Animation;
using System.Media;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorEdgeBlendingPanelOnsite.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : UiPage
    {
        /// <summary>
        /// Move operation when right_adjustment point is selected from menu
        /// </summary>
        /// <param name="variation">How much will it move?</param>
        /// <param name="borderBlack1">Object of right_border_black1</param>
        /// <param name="borderBlack2">Object of right_border_black2</param>
        /// <param name="judgPoint">A point used to determine the direction of movement.(ex.left_adjustment_collection)</param>
        /// <param name="movePoint">Point to move.(ex.right_adjustment_collection)</param>
        /// <param name="line1">Curve Lines.(ex.BezierLineRightAdjustmentPoint)</param>
        /// <param name="pointEnd1">End Point of curve Lines.(ex.right_adjustment_collection)</param>
        /// <param name="line2">Curve Lines.(ex.BezierLineRightAdjustmentPoint)</param>
        /// <param name="pointEnd2">End Point of curve Lines.(ex.right_adjustment_collection)</param>
        /// <returns>Number of pixels actually moved</returns>
        private double MidpointMovedForRightAdjustmentPoint(double variation, 
            AnchorPoint borderBlack1, 
            AnchorPoint borderBlack2, 
            AnchorPoint judgPoint, 
            AnchorPoint movePoint, 
            BezierLine line1,
            AnchorPoint pointEnd1,
            BezierLine? line2 = default,
            AnchorPoint? pointEnd2 = default)
        {
            double beforeValue = movePoint.X;
            movePoint.X += variation;

            // Decide minimum position by calculation
            double minimumValue = 0;
            // The larger X of the two black border points is the limit; the right point may not
            // pass it.
            if(borderBlack1.X >= borderBlack2.X)
            {
                minimumValue = borderBlack1.X;
            }
            else
            {
                minimumValue = borderBlack2.X;
            }

            // Judgment of moving position
            if (movePoint.X >= minimumValue)
            {
                movePoint.X = minimumValue;
            }
            else if (movePoint.X <= judgPoint.X)
            {
                movePoint.X = judgPoint.X;
            }

            // Pan point update
            movePoint.Move();            

            // Actual move value calculation
            double _val = movePoint.X - beforeValue;

            // Line refresh
            line1.Point1 = new Point(movePoint.X, movePoint.Y);
            line1.Point2 = new Point(pointEnd1.X, pointEnd1.Y);
            // Setting the control points equal to the end points draws each curve as a straight
            // segment.
            line1.BezierPoint1 = line1.Point1;
            line1.BezierPoint2 = line1.Point2;

            line1.Refresh();
                        
            // Line refresh
            if (line2 != null && pointEnd2 != null)
            {
                line2.Point1 = new Point(movePoint.X, movePoint.Y);
                line2.Point2 = new Point(pointEnd2.X, pointEnd2.Y);
                line2.BezierPoint1 = line2.Point1;
                line2.BezierPoint2 = line2.Point2;

                line2.Refresh();
            }

            return _val;

        }

        /// <summary>
        /// Move operation when upper_adjustment point is selected from menu
        /// </summary>
        /// <param name="variation">How much will it move?</param>
        /// <param name="borderBlack1">Object of upper_border_black1</param>
        /// <param name="borderBlack2">Object of upper_border_black2</param>
        /// <param name="judgPoint">A point used to determine the direction of movement.(ex.lower_adjustment_collection)</param>
        /// <param name="movePoint">Point to move.(ex.upper_adjustment_collection)</param>
        /// <param name="line1">Curve Lines.(ex.BezierLineUpperAdjustmentPoint)</param>
        /// <param name="pointEnd1">End Point of curve Lines.(ex.upper_adjustment_collection)</param>
        /// <param name="line2">Curve Lines.(ex.BezierLineUpperAdjustmentPoint)</param>
        /// <param name="pointEnd2">End Point of curve Lines.(ex.upper_adjustment_collection)</param>
        /// <returns>Number of pixels actually moved</returns>
        private double MidpointMovedForUpperAdjustmentPoint(double variation, 
            AnchorPoint borderBlack1, 
            AnchorPoint borderBlack2, 
            AnchorPoint judgPoint, 
            AnchorPoint movePoint, 
            BezierLine line1, 
            AnchorPoint pointEnd1, 
            BezierLine? line2 = null, 
            AnchorPoint? pointEnd2 = null)
        {
            double beforeValue = movePoint.Y;
            movePoint.Y += variation;

            // Decide minimum position by calculation 
            double minimumValue = 0;
            // The larger Y of the two black border points is the limit. For the upper point it is
            // the smallest allowed Y.
            if (borderBlack1.Y >= borderBlack2.Y)
            {
                minimumValue = borderBlack1.Y;
            }
            else
            {
                minimumValue = borderBlack2.Y;
            }

            // Judgment of moving position
            if (movePoint.Y <= minimumValue)
            {
                movePoint.Y = minimumValue;
            }
            else if (movePoint.Y >= judgPoint.Y)
            {
                movePoint.Y = judgPoint.Y;
            }

            // Pan point update
            movePoint.Move();

            // Actual move value calculation
            double _val = movePoint.Y - beforeValue;

            // Line refresh
            line1.Point1 = new Point(movePoint.X, movePoint.Y);
            line1.Point2 = new Point(pointEnd1.X, pointEnd1.Y);
            line1.BezierPoint1 = line1.Point1;
            line1.BezierPoint2 = line1.Point2;

            line1.Refresh();

            // Line refresh
            if (line2 != null && pointEnd2 != null)
            {
                line2.Point1 = new Point(movePoint.X, movePoint.Y);
                line2.Point2 = new Point(pointEnd2.X, pointEnd2.Y);
                line2.BezierPoint1 = line2.Point1;
                line2.BezierPoint2 = line2.Point2;

                line2.Refresh();
            }

            return _val;
        }

        /// <summary>
        /// Move operation when lower_adjustment point is selected from menu
        /// </summary>
        /// <param name="variation">How much will it move?</param>
        /// <param name="borderBlack1">Object of lower_border_black1</param>
        /// <param name="borderBlack2">Object of lower_border_black2</param>
        /// <param name="judgPoint">A point used to determine the direction of movement.(ex.upper_adjustment_collection)</param>
        /// <param name="movePoint">Point to move.(ex.lower_adjustment_collection)</param>
        /// <param name="line1">Curve Lines.(ex.BezierLineLowerAdjustmentPoint)</param>
        /// <param name="pointEnd1">End Point of curve Lines.(ex.lower_adjustment_collection)</param>
        /// <param name="line2">Curve Lines.(ex.BezierLineLowerAdjustmentPoint)</param>
        /// <param name="pointEnd2">End Point of curve Lines.(ex.lower_adjustment_collection)</param>
        /// <returns>Number of pixels actually moved</returns>
        private double MidpointMovedForLowerAdjustmentPoint(double variation, AnchorPoint borderBlack1, AnchorPoint borderBlack2, AnchorPoint judgPoint, AnchorPoint movePoint, BezierLine line1, AnchorPoint pointEnd1, BezierLine? line2 = null, AnchorPoint? pointEnd2 = null)
        {
            double beforeValue = movePoint.Y;
            movePoint.Y += variation;

            // Decide minimum position by calculation
            double minimumValue = 0;
            // The larger Y of the two black border points is the largest Y this point may reach.
            if (borderBlack1.Y >= borderBlack2.Y)
            {
                minimumValue = borderBlack1.Y;
            }
            else
            {
                minimumValue = borderBlack2.Y;
            }

            // Judgment of moving position
            if (movePoint.Y >= minimumValue)
            {
                movePoint.Y = minimumValue;
            }
            else if (movePoint.Y <= judgPoint.Y)
            {
                movePoint.Y = judgPoint.Y;
            }

            // Pan point update
            movePoint.Move();

            // Actual move value calculation
            double _val = movePoint.Y - beforeValue;

            // Line refresh
            line1.Point1 = new Point(movePoint.X, movePoint.Y);
            line1.Point2 = new Point(pointEnd1.X, pointEnd1.Y);
            line1.BezierPoint1 = line1.Point1;
            line1.BezierPoint2 = line1.Point2;

            line1.Refresh();

            // Line refresh
            if (line2 != null && pointEnd2 != null)
            {
                line2.Point1 = new Point(movePoint.X, movePoint.Y);
                line2.Point2 = new Point(pointEnd2.X, pointEnd2.Y);
                line2.BezierPoint1 = line2.Point1;
                line2.BezierPoint2 = line2.Point2;

                line2.Refresh();
            }

            return _val;
        }
        /// <summary>
        /// Calculate which point it is based on the number of lines
        /// ex) 4 lines (5 points) : 1-4-3-5-2
        /// </summary>
        /// <param name="lineCount">number of lines</param>
        /// <returns>List of points arranged according to display priority calculated based on the number of lines</returns>
        private List<int> CalcPointListByLineCount(int lineCount)
        {
            //Calculation of the number of points
            int pointCount = lineCount + 1;

            //Return Initial value
            List<int> _pointList = new List<int>();

            //Branch processing by number of points
            if (pointCount <= 1)
            {
                // Zero or negative line counts give an empty list, and callers treat that as "not
                // found".
                return _pointList;
            }
            else if (pointCount == 2)
            {
                //point 2 case
                return new List<int>() { 1, 2 };
            }
            else
            {
                //Point 3 or more cases
                _pointList = new List<int>() { 1, 2 };

                int currentCount = 2;
                //Repeat until the number of points reached 
                while (currentCount < pointCount)
                {
                    List<int> _tempList = new List<int>();

                    int _nextVal = currentCount + 1;
                    // No more insertions are made than there are gaps in the current list, and
                    // none beyond the total point count.
                    int _time = Math.Min(currentCount, pointCount - currentCount);

                    for (int i = 0; i < _pointList.Count; i++)
                    {
                        //current point
                        _tempList.Add(_pointList[i]);

                        //Display point in the middle
                        if ( i < _pointList.Count - 1 && _nextVal <= pointCount && _time > 0)
                        {
                            _tempList.Add(_nextVal);

                            _nextVal++;
                            _time--;
                        }
                    }

                    //update data
                    _pointList = _tempList;
                    // For 4 lines: [1,2] becomes [1,3,2], then [1,4,3,5,2], at which point the
                    // count is 5 and the loop stops.
                    currentCount = _pointList.Count;
                }
            }

            return _pointList;
        }


        /// <summary>
        /// I will calculate the number of pixels by moving the point one pixel in the left based on the number of moving pixels for the left_adjustment_point
        /// </summary>
        /// <param name="variation">Number of moving pixels</param>
        /// <param name="pointIdx">Point number of moving point</param>
        private double MidpointMovedForLeftAdjustmentPoint(double variation, int pointIdx)
        {
            // With no lines there are no adjustment points to move, so the move reports 0.
            if(_adjustmentPointsLeftLines.Count == 0) { return 0; }

            // Point moved this time
            AnchorPoint _movePoint = new();
            // Move the point of the reference (looking at the movement direction)
            AnchorPoint _judgPoint = new();
            // Upper left black point
            AnchorPoint _borderBlack1 = new();
            // Lower left black point
            AnchorPoint _borderBlack2 = new();

            // Getting object
            {
                {
                    // Each Single() requires exactly one anchor with that tag and throws
                    // otherwise.
                    _movePoint = _anchorPointList.Where(o => o.Tag.Equals($"LeftAdjustment_Points{pointIdx}")).Single();
                }

                {
                    // The right point with the same number bounds the left point's movement.
                    _judgPoint = _anchorPointList.Where(o => o.Tag.Equals($"RightAdjustment_Points{pointIdx}")).Single();
                }

                {
                    _borderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack1")).Single();
                }

                {
                    _borderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack2")).Single();
                }
            }

            BezierLine _line1 = new();
            BezierLine? _line2 = null;

            AnchorPoint? _AnchorPoint = null;
            AnchorPoint? _AnchorPoint2 = null;

            List<int> pointList = CalcPointListByLineCount(_adjustmentPointsLeftLines.Count);
            // The position in display order, not the point number, selects the neighbours and the
            // line tags.
            int _index = pointList.IndexOf(pointIdx);

            // A point number outside the current layout is ignored and reports no movement.
            if(_index < 0) { return 0;}

            // First calc
            if (_index == 0)
            {
                _AnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"LeftAdjustment_Points{pointList[_index + 1]}")).Single();

                // The tag must exist in the left line list, because this result is passed on as
                // line1.
                _line1 = _adjustmentPointsLeftLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineLeftAdjustmentPoint_{_index + 1}"));
            }
            // End calc
            else if (_index ==  pointList.Count - 1)
            {
                _AnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"LeftAdjustment_Points{pointList[_index - 1]}")).Single();

                _line1 = _adjustmentPointsLeftLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineLeftAdjustmentPoint_{_index }"));
            }
            else if(_index > 0)
            {
                _AnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"LeftAdjustment_Points{pointList[_index - 1]}")).Single();

                _line1 = _adjustmentPointsLeftLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineLeftAdjustmentPoint_{_index}"));

                _AnchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals($"LeftAdjustment_Points{pointList[_index + 1]}")).Single();

                _line2 = _adjustmentPointsLeftLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineLeftAdjustmentPoint_{_index + 1}"));
            }

            // This goes to the nine-argument overload for the left edge with the collected points
            // and lines.
            return MidpointMovedForLeftAdjustmentPoint(variation, 
                _borderBlack1,
                _borderBlack2,
                _judgPoint,
                _movePoint,
                _line1,
                _AnchorPoint,
                _line2,
                _AnchorPoint2
                );
        }

        /// <summary>
        /// I will calculate the number of pixels by moving the point one pixel in the left based on the number of moving pixels for the upper_adjustment_point
        /// </summary>
        /// <param name="variation">Number of moving pixels</param>
        /// <param name="pointIdx">Point number of moving point</param>
        private double MidpointMovedForUpperAdjustmentPoint(double variation, int pointIdx)
        {
            // With no lines there are no upper points to move, so the move reports 0.
            if(_adjustmentPointsUpperLines.Count == 0) { return 0; }
            // Point moved this time
            AnchorPoint _movePoint = new();
            // Move the point of the reference (looking at the movement direction)
            AnchorPoint _judgPoint = new();
            // Upper left black point
            AnchorPoint _borderBlack1 = new();
            // Lower left black point
            AnchorPoint _borderBlack2 = new();

            // Getting object
            {
                {
                    _movePoint = _anchorPointList.Where(o => o.Tag.Equals($"UpperAdjustment_Points{pointIdx}")).Single();
                }

                {
                    // The lower point with the same number bounds the upper point's movement.
                    _judgPoint = _anchorPointList.Where(o => o.Tag.Equals($"LowerAdjustment_Points{pointIdx}")).Single();
                }

                {
                    _borderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack1")).Single();
                }

                {
                    _borderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack2")).Single();
                }
            }

            List<int> pointList = CalcPointListByLineCount(_adjustmentPointsUpperLines.Count);
            // The position in display order selects the neighbours and the line tags.
            int _index = pointList.IndexOf(pointIdx);

            // A point number outside the current layout is ignored and reports no movement.
            if (_index < 0) { return 0; }

            BezierLine _line1 = new();
            BezierLine? _line2 = null;
            AnchorPoint? _AnchorPoint = null;
            AnchorPoint? _AnchorPoint2 = null;

            // First calc
            if (_index == 0)
            {
                // The first position connects to the next point through line _1.
                _AnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"UpperAdjustment_Points{pointList[_index + 1]}")).Single();

                _line1 = _adjustmentPointsUpperLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineUpperAdjustmentPoint_{_index + 1}"));
            }
            // End calc
            else if (_index == pointList.Count - 1)
            {
                // The last position connects to the previous point through the line tagged with
                // its own position.
                _AnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"UpperAdjustment_Points{pointList[_index - 1]}")).Single();

                _line1 = _adjustmentPointsUpperLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineUpperAdjustmentPoint_{_index}"));
            }
            else if (_index > 0)
            {
                // Middle positions connect to both neighbours through lines _index and _index+1.
                _AnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"UpperAdjustment_Points{pointList[_index - 1]}")).Single();

                _line1 = _adjustmentPointsUpperLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineUpperAdjustmentPoint_{_index }"));

                _AnchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals($"UpperAdjustment_Points{pointList[_index + 1]}")).Single();

                _line2 = _adjustmentPointsUpperLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineUpperAdjustmentPoint_{_index + 1}"));
            }

            return MidpointMovedForUpperAdjustmentPoint(variation,
                _borderBlack1,
                _borderBlack2,
                _judgPoint,
                _movePoint,
                _line1,
                _AnchorPoint,
                _line2,
                _AnchorPoint2
                );
        }

        /// <summary>
        /// I will calculate the number of pixels by moving the point one pixel in the left based on the number of moving pixels for the right_adjustment_point
        /// </summary>
        /// <param name="variation">Number of moving pixels</param>
        /// <param name="pointIdx">Point number of moving point</param>
        private double MidpointMovedForRightAdjustmentPoint(double variation, int pointIdx)
        {
            // With no lines there are no right points to move, so the move reports 0.
            if(_adjustmentPointsRightLines.Count == 0) { return 0; }
            // Point moved this time
            AnchorPoint _movePoint = new();
            // Move the point of the reference (looking at the movement direction)
            AnchorPoint _judgPoint = new();
            // Upper right black point
            AnchorPoint _borderBlack1 = new();
            // Lower right black point
            AnchorPoint _borderBlack2 = new();

            // Getting object
            {
                {
                    _movePoint = _anchorPointList.Where(o => o.Tag.Equals($"RightAdjustment_Points{pointIdx}")).Single();
                }

                {
                    // The left point with the same number bounds the right point's movement.
                    _judgPoint = _anchorPointList.Where(o => o.Tag.Equals($"LeftAdjustment_Points{pointIdx}")).Single();
                }

                {
                    _borderBlack1 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack1")).Single();
                }

                {
                    _borderBlack2 = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack2")).Single();
                }
            }

            List<int> pointList = CalcPointListByLineCount(_adjustmentPointsRightLines.Count);
            // The position in display order selects the neighbours and the line tags.
            int _index = pointList.IndexOf(pointIdx);

            // A point number outside the current layout is ignored and reports no movement.
            if (_index < 0) { return 0; }

            BezierLine _line1 = new();
            BezierLine? _line2 = null;

            AnchorPoint? _AnchorPoint = null;
            AnchorPoint? _AnchorPoint2 = null;

            // First calc
            if (_index == 0)
            {
                // The first position connects to the next point through line _1.
                _AnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"RightAdjustment_Points{pointList[_index + 1]}")).Single();

                _line1 = _adjustmentPointsRightLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineRightAdjustmentPoint_{_index + 1}"));
            }
            // End calc
            else if (_index == pointList.Count - 1)
            {
                // The last position connects to the previous point through the line tagged with
                // its own position.
                _AnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"RightAdjustment_Points{pointList[_index - 1]}")).Single();

                _line1 = _adjustmentPointsRightLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineRightAdjustmentPoint_{_index}"));
            }
            else if (_index > 0)
            {
                // Middle positions connect to both neighbours through lines _index and _index+1.
                _AnchorPoint = _anchorPointList.Where(o => o.Tag.Equals($"RightAdjustment_Points{pointList[_index - 1]}")).Single();

                _line1 = _adjustmentPointsRightLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineRightAdjustmentPoint_{_index}"));

                _AnchorPoint2 = _anchorPointList.Where(o => o.Tag.Equals($"RightAdjustment_Points{pointList[_index + 1]}")).Single();

                _line2 = _adjustmentPointsRightLines.FirstOrDefault(x => x.Tag.Equals($"BezierLineRightAdjustmentPoint_{_index + 1}"));
            }

            return MidpointMovedForRightAdjustmentPoint(
                variation,
                _borderBlack1,
                _borderBlack2, 
                _judgPoint, 
                _movePoint, 
                _line1, 
                _AnchorPoint, 
                _line2,
                _AnchorPoint2
                );
        }
    }
}
