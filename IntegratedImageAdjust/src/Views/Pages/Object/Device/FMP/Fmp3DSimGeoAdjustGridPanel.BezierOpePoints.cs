/*
 * Draws and hit-tests the Bezier control handles of one selected grid cell on gridCanvas, and
 * pushes grid state into the view model. CreateBezierOpePoint builds four connector lines and four
 * diamond handles once. ShowBezierOpePoint places and reveals them from the selected cell's
 * control points, DeleteBezierOpePoint collapses them, and GetSelectBezierOpePoint maps a click to
 * a handle code and highlights that handle. GetMoveType classifies the shape of a multi-cell
 * selection, while Show4CornerOffset and ShowCoordinate write scaled values into view-model fields
 * by name through the Utilities reflection helpers. RealGridCallback copies a native array of warp
 * positions into warpDataReal for the canvas to draw, and the handle fields must exist before
 * ShowBezierOpePoint or GetSelectBezierOpePoint runs.
 */
using LorviZa.ViewModels.Common;
using LorviZa.Controls;
using LorviZa.Utilities;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using LorviZa.Service;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Interaction logic for Fmp3DSimGeoAdjustGridPanel.xaml
    /// </summary>
    public partial class Fmp3DSimGeoAdjustGridPanel : BasePage
    {
        /// <summary>
        /// Builds the four connector lines and four handles once and adds them to gridCanvas. The
        /// other methods only move, recolor, show or hide these same objects. Each line is created
        /// before its handle, so DeleteBezierOpePoint can test only the handle for null.
        /// </summary>
        private void CreateBezierOpePoint()
        {
            Brush color = new SolidColorBrush(Color.FromRgb(0, 183, 214));
            _bezierOpeLineLeft = new Line();
            _bezierOpeLineLeft.Stroke = color;
            _bezierOpeLineLeft.StrokeThickness = 1;
            gridCanvas.AddChild(_bezierOpeLineLeft);
            _bezierOpeLineRight = new Line();
            _bezierOpeLineRight.Stroke = color;
            _bezierOpeLineRight.StrokeThickness = 1;
            gridCanvas.AddChild(_bezierOpeLineRight);
            _bezierOpeLineTop = new Line();
            _bezierOpeLineTop.Stroke = color;
            _bezierOpeLineTop.StrokeThickness = 1;
            gridCanvas.AddChild(_bezierOpeLineTop);
            _bezierOpeLineBottom = new Line();
            _bezierOpeLineBottom.Stroke = color;
            _bezierOpeLineBottom.StrokeThickness = 1;
            gridCanvas.AddChild(_bezierOpeLineBottom);

            // Drawing size of the handles. Hit-testing and placement use the same
            // _bezierPointWhith.
            double pointWhith = _bezierPointWhith;
            _bezierOpePointLeft = new Rectangle();
            _bezierOpePointLeft.Width = pointWhith;
            _bezierOpePointLeft.Height = pointWhith;
            _bezierOpePointLeft.Fill = Brushes.White;
            _bezierOpePointLeft.StrokeThickness = 1;
            _bezierOpePointLeft.Stroke = color;
            // Each handle is a square rotated 45 degrees about its own centre (half its width on
            // both axes), so it draws as a diamond centred at its Canvas.Left/Top plus half the
            // width.
            _bezierOpePointLeft.RenderTransform = new RotateTransform(45, pointWhith / 2, pointWhith / 2);
            gridCanvas.AddChild(_bezierOpePointLeft);
            _bezierOpePointRight = new Rectangle();
            _bezierOpePointRight.Width = pointWhith;
            _bezierOpePointRight.Height = pointWhith;
            _bezierOpePointRight.Fill = Brushes.White;
            _bezierOpePointRight.StrokeThickness = 1;
            _bezierOpePointRight.Stroke = color;
            _bezierOpePointRight.RenderTransform = new RotateTransform(45, pointWhith / 2, pointWhith / 2);
            gridCanvas.AddChild(_bezierOpePointRight);
            _bezierOpePointTop = new Rectangle();
            _bezierOpePointTop.Width = pointWhith;
            _bezierOpePointTop.Height = pointWhith;
            _bezierOpePointTop.Fill = Brushes.White;
            _bezierOpePointTop.StrokeThickness = 1;
            _bezierOpePointTop.Stroke = color;
            _bezierOpePointTop.RenderTransform = new RotateTransform(45, pointWhith / 2, pointWhith / 2);
            gridCanvas.AddChild(_bezierOpePointTop);
            _bezierOpePointBottom = new Rectangle();
            _bezierOpePointBottom.Width = pointWhith;
            _bezierOpePointBottom.Height = pointWhith;
            _bezierOpePointBottom.Fill = Brushes.White;
            _bezierOpePointBottom.StrokeThickness = 1;
            _bezierOpePointBottom.Stroke = color;
            _bezierOpePointBottom.RenderTransform = new RotateTransform(45, pointWhith / 2, pointWhith / 2);
            gridCanvas.AddChild(_bezierOpePointBottom);
        }

        /// <summary>
        /// Positions and reveals the handles of the one selected cell, but only in geometry-adjust
        /// mode 1 and when that cell has Bezier editing enabled; otherwise nothing changes. A side
        /// is drawn only when its index check passes: left needs HorIdx above 0, right needs HorIdx
        /// below dispGridHorCount, and top and bottom apply the same checks to VerIdx. Sides that
        /// fail their check are not hidden here; DeleteBezierOpePoint is what collapses them.
        /// </summary>
        private void ShowBezierOpePoint()
        {
            if ((_geoAdjMode != 1) || (selectedRectangles.Count != 1) || !(selectedRectangles.ElementAt(0).IsBezierEnable))
            {
                return;
            }
            var rect = selectedRectangles.ElementAt(0);
            // Every connector line starts at the cell's centre and ends at that side's control
            // point.
            var centerPoint = GetCenterPoint(rect.Rectangle);
            if (rect.HorIdx > 0)
            {
                _bezierOpeLineLeft.X1 = centerPoint.X;
                _bezierOpeLineLeft.Y1 = centerPoint.Y;
                _bezierOpeLineLeft.X2 = rect.BezierOpePointLeft.X;
                _bezierOpeLineLeft.Y2 = rect.BezierOpePointLeft.Y;
                // Canvas.Left/Top set the handle's corner, so half the width is subtracted to
                // centre it on the control point. With width 10 and a control point at (100, 50),
                // the corner lands at (95, 45).
                _bezierOpePointLeft.SetValue(Canvas.LeftProperty, rect.BezierOpePointLeft.X - _bezierPointWhith / 2);
                _bezierOpePointLeft.SetValue(Canvas.TopProperty, rect.BezierOpePointLeft.Y - _bezierPointWhith / 2);
                _bezierOpePointLeft.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);
                _bezierOpeLineLeft.Visibility = Visibility.Visible;
                _bezierOpePointLeft.Visibility = Visibility.Visible;
            }
            if (rect.HorIdx < dispGridHorCount)
            {
                _bezierOpeLineRight.X1 = centerPoint.X;
                _bezierOpeLineRight.Y1 = centerPoint.Y;
                _bezierOpeLineRight.X2 = rect.BezierOpePointRight.X;
                _bezierOpeLineRight.Y2 = rect.BezierOpePointRight.Y;
                _bezierOpePointRight.SetValue(Canvas.LeftProperty, rect.BezierOpePointRight.X - _bezierPointWhith / 2);
                _bezierOpePointRight.SetValue(Canvas.TopProperty, rect.BezierOpePointRight.Y - _bezierPointWhith / 2);
                _bezierOpePointRight.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);
                _bezierOpeLineRight.Visibility = Visibility.Visible;
                _bezierOpePointRight.Visibility = Visibility.Visible;
            }
            if (rect.VerIdx > 0)
            {
                _bezierOpeLineTop.X1 = centerPoint.X;
                _bezierOpeLineTop.Y1 = centerPoint.Y;
                _bezierOpeLineTop.X2 = rect.BezierOpePointTop.X;
                _bezierOpeLineTop.Y2 = rect.BezierOpePointTop.Y;
                _bezierOpePointTop.SetValue(Canvas.LeftProperty, rect.BezierOpePointTop.X - _bezierPointWhith / 2);
                _bezierOpePointTop.SetValue(Canvas.TopProperty, rect.BezierOpePointTop.Y - _bezierPointWhith / 2);
                _bezierOpePointTop.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);
                _bezierOpeLineTop.Visibility = Visibility.Visible;
                _bezierOpePointTop.Visibility = Visibility.Visible;
            }
            if (rect.VerIdx < dispGridVerCount)
            {
                _bezierOpeLineBottom.X1 = centerPoint.X;
                _bezierOpeLineBottom.Y1 = centerPoint.Y;
                _bezierOpeLineBottom.X2 = rect.BezierOpePointBottom.X;
                _bezierOpeLineBottom.Y2 = rect.BezierOpePointBottom.Y;
                _bezierOpePointBottom.SetValue(Canvas.LeftProperty, rect.BezierOpePointBottom.X - _bezierPointWhith / 2);
                _bezierOpePointBottom.SetValue(Canvas.TopProperty, rect.BezierOpePointBottom.Y - _bezierPointWhith / 2);
                _bezierOpePointBottom.RenderTransform = new RotateTransform(45, _bezierPointWhith / 2, _bezierPointWhith / 2);
                _bezierOpeLineBottom.Visibility = Visibility.Visible;
                _bezierOpePointBottom.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hides all lines and handles, restores the white fill a highlight may have left, and
        /// resets _bezierOpePointIdx to 0. The null checks let it run before CreateBezierOpePoint
        /// has built anything.
        /// </summary>
        private void DeleteBezierOpePoint()
        {
            _bezierOpePointIdx = 0;
            if (_bezierOpePointLeft != null)
            {
                _bezierOpePointLeft.Fill = Brushes.White;
                _bezierOpeLineLeft.Visibility = Visibility.Collapsed;
                _bezierOpePointLeft.Visibility = Visibility.Collapsed;
            }
            if (_bezierOpePointRight != null)
            {
                _bezierOpePointRight.Fill = Brushes.White;
                _bezierOpeLineRight.Visibility = Visibility.Collapsed;
                _bezierOpePointRight.Visibility = Visibility.Collapsed;
            }
            if (_bezierOpePointTop != null)
            {
                _bezierOpePointTop.Fill = Brushes.White;
                _bezierOpeLineTop.Visibility = Visibility.Collapsed;
                _bezierOpePointTop.Visibility = Visibility.Collapsed;
            }
            if (_bezierOpePointBottom != null)
            {
                _bezierOpePointBottom.Fill = Brushes.White;
                _bezierOpeLineBottom.Visibility = Visibility.Collapsed;
                _bezierOpePointBottom.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hit-tests selPoint against the handles of the single selected Bezier-enabled cell. It
        /// returns 1 for left, 2 for top, 3 for right, 4 for bottom, or 0 for no hit, and also 0
        /// when the selection is not exactly one cell. All fills are reset to white first, and each
        /// hit handle is filled light blue.
        /// </summary>
        private int GetSelectBezierOpePoint(Point selPoint)
        {
            int ret = 0;
            if (selectedRectangles.Count != 1)
            {
                return 0;
            }
            var rect = selectedRectangles.ElementAt(0);
            if (!rect.IsBezierEnable)
            {
                return 0;
            }
            double left = 0;
            double top = 0;
            _bezierOpePointLeft.Fill = Brushes.White;
            _bezierOpePointRight.Fill = Brushes.White;
            _bezierOpePointTop.Fill = Brushes.White;
            _bezierOpePointBottom.Fill = Brushes.White;
            if (rect.HorIdx > 0)
            {
                left = rect.BezierOpePointLeft.X - _bezierPointWhith / 2;
                top = rect.BezierOpePointLeft.Y - _bezierPointWhith / 2;
                // The hit box is the unrotated square of side _bezierPointWhith around the control
                // point, bounds included, so it also covers the corners outside the drawn diamond.
                // With width 10 and a point at (100, 50), any X from 95 to 105 with Y from 45 to
                // 55 counts.
                if ((left <= selPoint.X) && (selPoint.X <= (left + _bezierPointWhith)) && (top <= selPoint.Y) && (selPoint.Y <= (top + _bezierPointWhith)))
                {
                    ret = 1;
                    _bezierOpePointLeft.Fill = new SolidColorBrush(Color.FromRgb(117, 222, 255));
                }
            }
            // Sides are tested left, right, top, bottom, and a later hit overwrites ret. Where
            // boxes overlap, the returned code is the last match in that order, while every hit
            // handle stays highlighted.
            if (rect.HorIdx < dispGridHorCount)
            {
                left = rect.BezierOpePointRight.X - _bezierPointWhith / 2;
                top = rect.BezierOpePointRight.Y - _bezierPointWhith / 2;
                if ((left <= selPoint.X) && (selPoint.X <= (left + _bezierPointWhith)) && (top <= selPoint.Y) && (selPoint.Y <= (top + _bezierPointWhith)))
                {
                    ret = 3;
                    _bezierOpePointRight.Fill = new SolidColorBrush(Color.FromRgb(117, 222, 255));
                }
            }
            if (rect.VerIdx > 0)
            {
                left = rect.BezierOpePointTop.X - _bezierPointWhith / 2;
                top = rect.BezierOpePointTop.Y - _bezierPointWhith / 2;
                if ((left <= selPoint.X) && (selPoint.X <= (left + _bezierPointWhith)) && (top <= selPoint.Y) && (selPoint.Y <= (top + _bezierPointWhith)))
                {
                    ret = 2;
                    _bezierOpePointTop.Fill = new SolidColorBrush(Color.FromRgb(117, 222, 255));
                }
            }
            if (rect.VerIdx < dispGridVerCount)
            {
                left = rect.BezierOpePointBottom.X - _bezierPointWhith / 2;
                top = rect.BezierOpePointBottom.Y - _bezierPointWhith / 2;
                if ((left <= selPoint.X) && (selPoint.X <= (left + _bezierPointWhith)) && (top <= selPoint.Y) && (selPoint.Y <= (top + _bezierPointWhith)))
                {
                    ret = 4;
                    _bezierOpePointBottom.Fill = new SolidColorBrush(Color.FromRgb(117, 222, 255));
                }
            }
            // The cell's IsBezierOpePointSelected records whether any handle was hit.
            if (rect.IsBezierEnable)
            {
                if (ret > 0)
                {
                    rect.IsBezierOpePointSelected = true;
                }
                else
                {
                    rect.IsBezierOpePointSelected = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Classifies the selection by grid index and returns its bounding box through leftTop and
        /// rightBottom, with X as HorIdx and Y as VerIdx. Returns 1 for a single cell, 2 for an
        /// unbroken run within one row, 3 for an unbroken run within one column, 4 for a full block
        /// spanning several rows and columns, and 5 for anything else. At least one selected cell
        /// is expected, because the first element is read before the count is checked.
        /// </summary>
        private int GetMoveType(ref Point leftTop, ref Point rightBottom)
        {
            int ret = 0;
            bool horSame = true;
            bool verSame = true;
            var fisrtRect = selectedRectangles.ElementAt(0);
            leftTop.X = fisrtRect.HorIdx;
            leftTop.Y = fisrtRect.VerIdx;
            rightBottom.X = fisrtRect.HorIdx;
            rightBottom.Y = fisrtRect.VerIdx;
            if (selectedRectangles.Count == 1)
            {
                ret = 1;
            }
            else if (selectedRectangles.Count > 1)
            {
                for (int i = 1; i < selectedRectangles.Count; i++)
                {
                    var rect = selectedRectangles.ElementAt(i);
                    if (fisrtRect.HorIdx != rect.HorIdx)
                    {
                        horSame = false;
                    }
                    if (fisrtRect.VerIdx != rect.VerIdx)
                    {
                        verSame = false;
                    }
                    if (leftTop.X > rect.HorIdx)
                    {
                        leftTop.X = rect.HorIdx;
                    }
                    if (leftTop.Y > rect.VerIdx)
                    {
                        leftTop.Y = rect.VerIdx;
                    }
                    if (rightBottom.X < rect.HorIdx)
                    {
                        rightBottom.X = rect.HorIdx;
                    }
                    if (rightBottom.Y < rect.VerIdx)
                    {
                        rightBottom.Y = rect.VerIdx;
                    }
                }
                // Contiguity is judged by comparing the span with the count. Cells at HorIdx 0, 2
                // and 3 in one row span 4 but number 3, so the result becomes 5.
                if (verSame)
                {
                    ret = 2;
                    if (((rightBottom.X - leftTop.X + 1) != selectedRectangles.Count))
                    {
                        ret = 5;
                    }
                }
                else
                {
                    if (horSame)
                    {
                        ret = 3;
                        if (((rightBottom.Y - leftTop.Y + 1) != selectedRectangles.Count))
                        {
                            ret = 5;
                        }
                    }
                    else
                    {
                       // A block is full when its width times its height equals the count. Cells
                       // (0,0), (1,0), (0,1), (1,1) give 2 × 2 = 4 and return 4, while dropping
                       // (1,1) gives 4 against 3 and returns 5.
                       if ((rightBottom.X - leftTop.X + 1) * (rightBottom.Y - leftTop.Y + 1) == selectedRectangles.Count)
                        {
                            ret = 4;
                        }
                        else
                        {
                            ret = 5;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes the scaled offsets of the first four entries of geoGridRectangles into the view
        /// model's four-corner fields, taking them in order as top-left, top-right, bottom-left and
        /// bottom-right. _is4CornerNotify is set for the span of these writes and cleared
        /// afterwards.
        /// </summary>
        private void Show4CornerOffset()
        {
            _is4CornerNotify = true;
            var topLeft = geoGridRectangles.ElementAt(0).GetOffSetPosition();
            var topRight = geoGridRectangles.ElementAt(1).GetOffSetPosition();
            var bottomLeft = geoGridRectangles.ElementAt(2).GetOffSetPosition();
            var bottomRight = geoGridRectangles.ElementAt(3).GetOffSetPosition();
            // Each field is written twice, the second time 0.0000001 higher, so the stored value
            // always changes between the two writes even if it already held the first. An X offset
            // of 12 at realScaleX 2 gives 24, then 24.0000001.
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLTH", topLeft.X * realScaleX);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLTH", topLeft.X * realScaleX + 0.0000001);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLTV", topLeft.Y * realScaleY);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLTV", topLeft.Y * realScaleY + 0.0000001);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRTH", topRight.X * realScaleX);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRTH", topRight.X * realScaleX + 0.0000001);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRTV", topRight.Y * realScaleY);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRTV", topRight.Y * realScaleY + 0.0000001);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLBH", bottomLeft.X * realScaleX);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLBH", bottomLeft.X * realScaleX + 0.0000001);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLBV", bottomLeft.Y * realScaleY);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerLBV", bottomLeft.Y * realScaleY + 0.0000001);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRBH", bottomRight.X * realScaleX);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRBH", bottomRight.X * realScaleX + 0.0000001);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRBV", bottomRight.Y * realScaleY);
            Utilities.Utilities.SetFieldValueByName(viewModel, "FourCornerRBV", bottomRight.Y * realScaleY + 0.0000001);
            _is4CornerNotify = false;
        }

        /// <summary>
        /// Publishes the first selected cell's centre as relative and absolute coordinates, with
        /// their limits, when something is selected and GeoEnable is true. Otherwise, including
        /// when GeoEnable reads as null, all twelve fields are zeroed and coordinate input is
        /// disabled.
        /// </summary>
        public void ShowCoordinate()
        {
            double horNum = 0;
            double verNum = 0;
            var geoEn = Utilities.Utilities.GetFieldValueByName(viewModel, "GeoEnable");
            if ((selectedRectangles.Count > 0) && (geoEn != null) && (bool)geoEn)
            {
                Utilities.Utilities.InvokeMethod(viewModel, "SetCoordinateEnable", new object[] { true });
                var rect = selectedRectangles.ElementAt(0);
                var centerPt = GetCenterPoint(rect.Rectangle);
                //////// 相対座標 ////////
                horNum = (centerPt.X - rect.OriLeft) * realScaleX;
                verNum = (centerPt.Y - rect.OriTop) * realScaleY;
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateVMax_Rel", overViewSize * 3);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateVMin_Rel", -1 * overViewSize * 3);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateV_Rel", verNum);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateV_Rel", verNum + 0.0000001);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateHMax_Rel", overViewSize * 3);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateHMin_Rel", -1 * overViewSize * 3);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateH_Rel", horNum);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateH_Rel", horNum + 0.0000001);
                //////// 絶対座標 ////////
                horNum = (centerPt.X - overViewSize) * realScaleX;
                verNum = (centerPt.Y - overViewSize) * realScaleY;
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateVMax_Abs", rect.OriTop + 2 * overViewSize);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateVMin_Abs", rect.OriTop - 4 * overViewSize);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateV_Abs", verNum);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateV_Abs", verNum + 0.0000001);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateHMax_Abs", rect.OriLeft + 2 * overViewSize);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateHMin_Abs", rect.OriLeft - 4 * overViewSize);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateH_Abs", horNum);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateH_Abs", horNum + 0.0000001);
            }
            else
            {
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateVMax_Rel", 0);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateVMin_Rel", 0);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateHMax_Rel", 0);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateHMin_Rel", 0);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateV_Rel", 0);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateH_Rel", 0);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateVMax_Abs", 0);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateVMin_Abs", 0);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateHMax_Abs", 0);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateHMin_Abs", 0);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateV_Abs", 0);
                Utilities.Utilities.SetFieldValueByName(viewModel, "CoordinateH_Abs", 0);
                Utilities.Utilities.InvokeMethod(viewModel, "SetCoordinateEnable", new object[] { false });
            }
        }

        /// <summary>
        /// Matches grid-cell visibility to GeoEnable. When it is false, every cell is hidden and
        /// the handles are collapsed. When it is true, every cell is shown, and ShowBezierOpePoint
        /// applies its own mode and selection checks before drawing handles.
        /// </summary>
        private void RefreshOpeRects()
        {
            if ((bool)Utilities.Utilities.GetFieldValueByName(viewModel, "GeoEnable") == false)
            {
                foreach (var rect in geoGridRectangles)
                {
                    rect.Visable = false;
                }
                DeleteBezierOpePoint();
                return;
            }
            foreach (var rect in geoGridRectangles)
            {
                rect.Visable = true;
            }
            ShowBezierOpePoint();
        }

        /// <summary>
        /// Forces _isBezierMode off once the operation grid reaches 33 columns or 19 rows. It then
        /// sets whichever of the two Bezier buttons matches the mode to Primary and the other to
        /// Secondary. The limit only clears the flag and never turns Bezier mode back on.
        /// </summary>
        private void RefreshMiddleButton()
        {
            if ((dispOpeHorGridCount >= 33) || (dispOpeVerGridCount >= 19))
            {
                _isBezierMode = false;
            }
            if (_isBezierMode == true)
            {
                disBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                enBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
            }
            else
            {
                disBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                enBezier.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
            }
        }
        /// <summary>
        /// Copies a native row-major array of (verGridSize + 1) × (horGridSize + 1) RmiaPosition2D
        /// values into warpDataReal[ver, hor] and passes it to gridCanvas. The sizes count cells,
        /// so each axis has one more point than its size, and warpDataReal must be at least that
        /// large.
        /// </summary>
        public void RealGridCallback(IntPtr pWarpData, uint horGridSize, uint verGridSize)
        {
            // Guide lines are drawn only in geometry-adjust mode 1 with _isShowGuideLine set.
            bool isShowGuide = true;
            if ((1 != _geoAdjMode) || (true != _isShowGuideLine))
            {
                isShowGuide = false;
            }
            for (int verIndex = 0; verIndex <= verGridSize; verIndex++)
            {
                //ポジション情報読み取り開始アドレス
                IntPtr pWarpDataBase = new IntPtr(pWarpData.ToInt64() + (verIndex * (horGridSize + 1)) * Marshal.SizeOf(typeof(RmiaPosition2D)));
                // Each row holds horGridSize + 1 structs, so point (ver, hor) sits (ver ×
                // (horGridSize + 1) + hor) struct sizes from the start. With horGridSize 2, point
                // (1, 2) is 5 struct sizes in.
                for (int horIndex = 0; horIndex <= horGridSize; horIndex++)
                {
                    var data = Marshal.PtrToStructure(new IntPtr(pWarpDataBase.ToInt64() + horIndex * Marshal.SizeOf(typeof(RmiaPosition2D))), typeof(RmiaPosition2D));
                    if (data != null)
                    {
                        warpDataReal[verIndex, horIndex] = (RmiaPosition2D)data;
                    }
                }
            }
            // Point counts are passed as the sizes plus one, and the drawable area is the canvas
            // less an overViewSize margin on each side.
            gridCanvas.SetRealWarpData(warpDataReal, (int)horGridSize + 1, (int)verGridSize + 1, realScaleX, realScaleY, paddingLeft, paddingTop,
                 gridCanvas.Width - overViewSize * 2, gridCanvas.Height - overViewSize * 2, isShowGuide, _zoom);
        }
    }
}
