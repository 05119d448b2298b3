/*
 * Builds the draggable anchor points along the four edges of the edge blending frame on
 * _zoomCanvas and reacts when one of them is pressed. InitEbAdjustmentPoints creates
 * _freeSheepMaxPointNum points per edge, for the left, upper, right and lower edges in that order.
 * It wires every thumb to the same drag and mouse handlers and appends each point to
 * _anchorPointList. Thumb_MouseLeftButtonDown later finds the pressed point in that list, makes it
 * _selectedAnchorPoint and caches its edge's slopes. When the black level marker is shown, it also
 * sends the projector a command naming the side and point, numbered through GetPointList.
 */
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Wpf.Ui.Controls;
using SWC = System.Windows.Controls;

namespace LorviZa.Views.Pages.Projector
{
    //
    // 概要:
    //     ProjectorEdgeBlendingPanelOnsite.xaml の相互作用ロジック
    public partial class ProjectorEdgeBlendingPanelOnsite : UiPage, IComponentConnector
    {
        // WPFアンカーポイント描画用関数
        private void InitEbAdjustmentPoints()
        {
            SolidColorBrush solidColorBrush = new SolidColorBrush(Color.FromRgb(80, 230, byte.MaxValue));
            // One list, built for one line fewer than the point count, is shared by all four
            // edges; the index at which a point number appears in it decides that point's slot
            // along the edge.
            List<int> pointList = CalcPointListByLineCount(_freeSheepMaxPointNum - 1);
            for (int i = 0; i < _freeSheepMaxPointNum; i++)
            {
                // Worked example: with _freeSheepMaxPointNum of 5 the divisor is 4, so a point
                // whose number sits at index 2 gets y = Height * 2 / 4, the middle of the edge.
                double position = pointList.IndexOf(i + 1);
                // Left edge points are fixed at x 0 and spread over the canvas height; the name
                // suffix is 1-based, matching the i + 1 looked up in pointList.
                AnchorPoint anchorPoint = new AnchorPoint(0.0, _zoomCanvas.Height * position / (_freeSheepMaxPointNum - 1), AnchorPointType.W, $"LeftAdjustment_Points{i + 1}", 27, solidColorBrush, Brushes.Yellow);
                anchorPoint.Draw();
                AddContentMenu(anchorPoint.Thumb);
                _zoomCanvas.Children.Add(anchorPoint.Thumb);
                // All thumbs share these four handlers, and the press handler finds its point by
                // searching _anchorPointList, so each point must be added to that list as done
                // below.
                anchorPoint.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                anchorPoint.Thumb.DragDelta += Thumb_DragDelta;
                anchorPoint.Thumb.MouseMove += Thumb_MouseMove;
                anchorPoint.Thumb.DragCompleted += Thumb_DragCompleted;
                _anchorPointList.Add(anchorPoint);
            }

            // Upper edge points are fixed at y 0 and spread over the canvas width, using the N
            // anchor type instead of W.
            for (int j = 0; j < _freeSheepMaxPointNum; j++)
            {
                double position = pointList.IndexOf(j + 1);
                AnchorPoint anchorPoint2 = new AnchorPoint(_zoomCanvas.Width * position / (_freeSheepMaxPointNum - 1), 0.0, AnchorPointType.N, $"UpperAdjustment_Points{j + 1}", 27, solidColorBrush, Brushes.Yellow);
                anchorPoint2.Draw();
                AddContentMenu(anchorPoint2.Thumb);
                _zoomCanvas.Children.Add(anchorPoint2.Thumb);
                anchorPoint2.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                anchorPoint2.Thumb.DragDelta += Thumb_DragDelta;
                anchorPoint2.Thumb.MouseMove += Thumb_MouseMove;
                anchorPoint2.Thumb.DragCompleted += Thumb_DragCompleted;
                _anchorPointList.Add(anchorPoint2);
            }

            // Right edge points mirror the left edge at x equal to the canvas width.
            for (int k = 0; k < _freeSheepMaxPointNum; k++)
            {
                double position = pointList.IndexOf(k + 1);
                AnchorPoint anchorPoint3 = new AnchorPoint(_zoomCanvas.Width, _zoomCanvas.Height * position / (_freeSheepMaxPointNum - 1), AnchorPointType.W, $"RightAdjustment_Points{k + 1}", 27, solidColorBrush, Brushes.Yellow);
                anchorPoint3.Draw();
                AddContentMenu(anchorPoint3.Thumb);
                _zoomCanvas.Children.Add(anchorPoint3.Thumb);
                anchorPoint3.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                anchorPoint3.Thumb.DragDelta += Thumb_DragDelta;
                anchorPoint3.Thumb.MouseMove += Thumb_MouseMove;
                anchorPoint3.Thumb.DragCompleted += Thumb_DragCompleted;
                _anchorPointList.Add(anchorPoint3);
            }

            // Lower edge points mirror the upper edge at y equal to the canvas height; after this
            // loop the list holds four points per unit of _freeSheepMaxPointNum.
            for (int l = 0; l < _freeSheepMaxPointNum; l++)
            {
                double position = pointList.IndexOf(l + 1);
                AnchorPoint anchorPoint4 = new AnchorPoint(_zoomCanvas.Width * position / (_freeSheepMaxPointNum - 1), _zoomCanvas.Height, AnchorPointType.N, $"LowerAdjustment_Points{l + 1}", 27, solidColorBrush, Brushes.Yellow);
                anchorPoint4.Draw();
                AddContentMenu(anchorPoint4.Thumb);
                _zoomCanvas.Children.Add(anchorPoint4.Thumb);
                anchorPoint4.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                anchorPoint4.Thumb.DragDelta += Thumb_DragDelta;
                anchorPoint4.Thumb.MouseMove += Thumb_MouseMove;
                anchorPoint4.Thumb.DragCompleted += Thumb_DragCompleted;
                _anchorPointList.Add(anchorPoint4);
            }
        }

        private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This runs on press, before DragDelta can change _ebAdjustData, so the undo step
            // taken here sees the values as they were before this drag.
            sendCodesList.Clear();
            GetMidUndoOldData(_ebAdjustData, edgeBlendBLDataHistory);
            Thumb thumb = (Thumb)sender;
            // The previously selected thumb goes back to its stored z-order before the new
            // selection is raised.
            if (_selectedAnchorPoint.Thumb != null)
            {
                Panel.SetZIndex(_selectedAnchorPoint.Thumb, _selectedAnchorPoint.Zindex);
            }

            // Single throws when no entry, or more than one, has a Key equal to the thumb's
            // DataContext text, so every point needs a unique key.
            _selectedAnchorPoint = _anchorPointList.Where((AnchorPoint o) => o.Key == thumb.DataContext.ToString()).Single();
            // A z-index of 999 draws the pressed thumb above the other points while it is dragged.
            Panel.SetZIndex(_selectedAnchorPoint.Thumb, 999);
            // Bezier editing is switched on only in bezier mode, for a point not yet enabled and
            // whose tag has no "3" in it.
            if (_bezierModeFlg && !_selectedAnchorPoint.Tag.Contains("3") && !_selectedAnchorPoint.IsEnableBezier)
            {
                EnableBezier();
            }

            ShowSelectedPoint();
            if (_selectedAnchorPoint.Tag.Contains("Adjustment_Points"))
            {
                (int point0, (double point0, double point1), (double point0, double point1)) tuple = default((int, (double, double), (double, double)));
                string tag = _selectedAnchorPoint.Tag;
                if (tag != null)
                {
                    if (tag.Contains("LeftAdjustment_Points"))
                    {
                        // Each branch takes the slopes from its own frame's adjustment points; the
                        // branches differ only in frame, point type field, tag prefix and the side
                        // digit in the command (left 3, upper 1, right 4, lower 2).
                        tuple = GetSlope(GetAdjustmentPoint(EdgeBlendingFrameType.LeftFrame));
                        if (pjController != null && _isBlackLevelMarkerShow)
                        {
                            List<int> pointList = GetPointList(_leftAdjustmentPointType);
                            // The point number is the tag's suffix, so "LeftAdjustment_Points5"
                            // yields 5; a suffix that is not a number makes Convert.ToInt32 throw.
                            int pointNumber = Convert.ToInt32(tag.Replace("LeftAdjustment_Points", ""));
                            // The number sent is the point's index in this side's list plus one,
                            // padded to two digits: point 5 at index 2 is sent as "03".
                            string cmd = $"VXX:EBPS1=3:{pointList.IndexOf(pointNumber) + 1:D2}";
                            string resp = string.Empty;
                            pjController.CommandControlController.SendCommand(cmd, ref resp);
                        }
                    }
                    else if (tag.Contains("UpperAdjustment_Points"))
                    {
                        tuple = GetSlope(GetAdjustmentPoint(EdgeBlendingFrameType.UpperFrame));
                        if (pjController != null && _isBlackLevelMarkerShow)
                        {
                            List<int> pointList2 = GetPointList(_upperAdjustmentPointType);
                            int pointNumber = Convert.ToInt32(tag.Replace("UpperAdjustment_Points", ""));
                            string cmd2 = $"VXX:EBPS1=1:{pointList2.IndexOf(pointNumber) + 1:D2}";
                            string resp2 = string.Empty;
                            pjController.CommandControlController.SendCommand(cmd2, ref resp2);
                        }
                    }
                    else if (tag.Contains("RightAdjustment_Points"))
                    {
                        tuple = GetSlope(GetAdjustmentPoint(EdgeBlendingFrameType.RightFrame));
                        if (pjController != null && _isBlackLevelMarkerShow)
                        {
                            List<int> pointList3 = GetPointList(_rightAdjustmentPointType);
                            int pointNumber = Convert.ToInt32(tag.Replace("RightAdjustment_Points", ""));
                            string cmd3 = $"VXX:EBPS1=4:{pointList3.IndexOf(pointNumber) + 1:D2}";
                            string resp3 = string.Empty;
                            pjController.CommandControlController.SendCommand(cmd3, ref resp3);
                        }
                    }
                    else if (tag.Contains("LowerAdjustment_Points"))
                    {
                        tuple = GetSlope(GetAdjustmentPoint(EdgeBlendingFrameType.LowerFrame));
                        if (pjController != null && _isBlackLevelMarkerShow)
                        {
                            List<int> pointList4 = GetPointList(_lowerAdjustmentPointType);
                            int pointNumber = Convert.ToInt32(tag.Replace("LowerAdjustment_Points", ""));
                            string cmd4 = $"VXX:EBPS1=2:{pointList4.IndexOf(pointNumber) + 1:D2}";
                            string resp4 = string.Empty;
                            pjController.CommandControlController.SendCommand(cmd4, ref resp4);
                        }
                    }
                }

                // Only the two slope parts of the tuple are kept, in fields that other members of
                // the page can read.
                _adjustmentPointsSlope1 = tuple.Item2;
                _adjustmentPointsSlope2 = tuple.Item3;
            }
        }

        /// <summary>
        /// Maps a per-side point count setting to a numbering list built for one line fewer than
        /// that count, so AdjustmentPoints_9 uses CalcPointListByLineCount(8).
        /// </summary>
        private List<int> GetPointList(EdgeBlendingBLAdjustmentPointsType type)
        {
            List<int> result = new List<int>();
            switch (type)
            {
                case EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_2:
                    result = CalcPointListByLineCount(1);
                    break;
                case EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_3:
                    result = CalcPointListByLineCount(2);
                    break;
                case EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_5:
                    result = CalcPointListByLineCount(4);
                    break;
                case EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_9:
                    result = CalcPointListByLineCount(8);
                    break;
                case EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_17:
                    result = CalcPointListByLineCount(16);
                    break;
                case EdgeBlendingBLAdjustmentPointsType.AdjustmentPoints_33:
                    result = CalcPointListByLineCount(32);
                    break;
            }

            // Any other value gives an empty list, so IndexOf returns -1 and the press handler
            // would send "00" as the point number.
            return result;
        }
    }
}
