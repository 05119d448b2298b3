/*
 * Part of the edge-blending page that edits blend lines drawn as bezier curves on `_canvas`, zooms
 * the view and loads the background image. `DisableBezier` collapses one control handle of the
 * selected anchor point onto its line end. It then moves that side's middle anchor onto the
 * curve's midpoint and recomputes blending only when that anchor moved. The zoom buttons and
 * Ctrl+wheel keep `_viewModel.Scale` between 0.1 and 1, and `ResetScale` resizes thumbs, cursors,
 * stroke widths and the flip centre to match the current Scale. Background images are read from
 * the project object space. Shift+wheel and the window-message hook for horizontal wheel tilt both
 * scroll `mainsv` sideways.
 */
using LorviZa.Controls;
using LorviZa.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Wpf.Ui.Controls;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using LorviZa.Services;
using LorviZa.Utilities;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Interop;
using LorviZa.Controller;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Shapes;
using Line = System.Windows.Shapes.Line;
using System.Windows.Controls.Primitives;
using System;
using Point = System.Windows.Point;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridTextColumn = System.Windows.Controls.DataGridTextColumn;
using Brushes = System.Windows.Media.Brushes;
using Page = System.Windows.Controls.Page;
using Size = System.Windows.Size;
using System.Linq;
using System.Windows.Automation;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorEdgeBlendingPanelOnsite.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : UiPage
    {
        #region "AnchorPoint"
        /// <summary>
        /// Disable Bezier
        /// </summary>
        private void DisableBezier()
        {
            // Becomes true only when the side's middle anchor point ends up at a new position. It
            // gates the costly marker and blending update at the end.
            bool haveDataAdjust = false;
            var oldModifyPoint = new Point();

            // `_selectedAnchorPoint` must be set before this is called; reading it when null
            // throws before anything else changes.
            _selectedAnchorPoint.IsEnableBezier = false;
            // Sides are tested in the order Left, Upper, Right, Lower with `Contains`, so a tag is
            // routed by the first side name it holds. A tag matching no side or handle changes no
            // curve, but the visibility and position calls below still run.
            if (_selectedAnchorPoint.Tag.Contains("Left"))
            {
                // Within a side, the handle is chosen by `Start1`, `Start2`, `End1` or `End2`. `1`
                // and `2` pick which control point of the Start or End curve is reset.
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    // Setting the control point equal to its end point collapses that handle, so
                    // the curve no longer bends at that end. `Refresh` must run before `GetPoint`
                    // so the midpoint is read from the updated curve.
                    _bezierLineLeftStart.BezierPoint1 = _bezierLineLeftStart.Point1;
                    _bezierLineLeftStart.Refresh();
                    // The middle anchor is found by exact tag (side + Start/End + `3`). `Single`
                    // throws if that tag is missing or appears more than once in
                    // `_anchorPointList`.
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    // The old position is copied into a new `Point` so the comparison below sees
                    // the values from before the move.
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    // Left and right lines are sampled at half the canvas height with `false`. For
                    // example, a canvas 1080 high gives 540. `Move` then places the anchor's
                    // visual at the new X and Y.
                    _modifyPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    _modifyPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                    _modifyPoint.Move();
                    // Exact double comparison: any change in X or Y, however small, counts as an
                    // adjustment.
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _bezierLineLeftStart.BezierPoint2 = _bezierLineLeftStart.Point2;
                    _bezierLineLeftStart.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
                    _modifyPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _bezierLineLeftEnd.BezierPoint1 = _bezierLineLeftEnd.Point1;
                    _bezierLineLeftEnd.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    _modifyPoint.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _bezierLineLeftEnd.BezierPoint2 = _bezierLineLeftEnd.Point2;
                    _bezierLineLeftEnd.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
                    _modifyPoint.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Upper"))
            {
                // Upper and lower lines follow the same steps as the left side. They pass `true`
                // and half the canvas width; a width of 1920 samples at 960.
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    _bezierLineUpperStart.BezierPoint1 = _bezierLineUpperStart.Point1;
                    _bezierLineUpperStart.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    _modifyPoint.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _bezierLineUpperStart.BezierPoint2 = _bezierLineUpperStart.Point2;
                    _bezierLineUpperStart.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
                    _modifyPoint.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _bezierLineUpperEnd.BezierPoint1 = _bezierLineUpperEnd.Point1;
                    _bezierLineUpperEnd.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    _modifyPoint.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _bezierLineUpperEnd.BezierPoint2 = _bezierLineUpperEnd.Point2;
                    _bezierLineUpperEnd.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
                    _modifyPoint.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Right"))
            {
                // Right-side curves use the same height-based midpoint as the left side.
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    _bezierLineRightStart.BezierPoint1 = _bezierLineRightStart.Point1;
                    _bezierLineRightStart.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    _modifyPoint.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _bezierLineRightStart.BezierPoint2 = _bezierLineRightStart.Point2;
                    _bezierLineRightStart.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
                    _modifyPoint.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _bezierLineRightEnd.BezierPoint1 = _bezierLineRightEnd.Point1;
                    _bezierLineRightEnd.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    _modifyPoint.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _bezierLineRightEnd.BezierPoint2 = _bezierLineRightEnd.Point2;
                    _bezierLineRightEnd.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
                    _modifyPoint.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
            }
            else if (_selectedAnchorPoint.Tag.Contains("Lower"))
            {
                // Lower-side curves use the same width-based midpoint as the upper side.
                if (_selectedAnchorPoint.Tag.Contains("Start1"))
                {
                    _bezierLineLowerStart.BezierPoint1 = _bezierLineLowerStart.Point1;
                    _bezierLineLowerStart.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    _modifyPoint.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
                else if (_selectedAnchorPoint.Tag.Contains("Start2"))
                {
                    _bezierLineLowerStart.BezierPoint2 = _bezierLineLowerStart.Point2;
                    _bezierLineLowerStart.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
                    _modifyPoint.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End1"))
                {
                    _bezierLineLowerEnd.BezierPoint1 = _bezierLineLowerEnd.Point1;
                    _bezierLineLowerEnd.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    _modifyPoint.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
                else if (_selectedAnchorPoint.Tag.Contains("End2"))
                {
                    _bezierLineLowerEnd.BezierPoint2 = _bezierLineLowerEnd.Point2;
                    _bezierLineLowerEnd.Refresh();
                    var _modifyPoint = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();
                    oldModifyPoint = new Point(_modifyPoint.X, _modifyPoint.Y);
                    _modifyPoint.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
                    _modifyPoint.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
                    _modifyPoint.Move();
                    haveDataAdjust = oldModifyPoint.X != _modifyPoint.X || oldModifyPoint.Y != _modifyPoint.Y;
                }
            }

            // These two calls run whether or not the midpoint moved, so the lines are hidden and
            // blending positions re-synced after every call.
            SetBezierLineVisibility(false);
            SetEdgeBlendingPos();
            // Markers and individual blending are recomputed only when the middle anchor moved.
            // Collapsing a handle that leaves the midpoint unchanged skips this work.
            if (haveDataAdjust)
            {
                UpdateProjectingMarkers();
                CalcIndividualBlending();
            }
        }
        #endregion
        #region "GridScale"
        /// <summary>
        /// Each click adds 0.01 to Scale, capped at 1. At Scale 1.00 a click leaves it at 1.
        /// </summary>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Scale = Math.Max(0.1, Math.Min(1, _viewModel.Scale + 0.01));
        }
        /// <summary>
        /// Each click subtracts 0.01, floored at 0.1. At Scale 0.10 the result 0.09 is clamped back
        /// to 0.1.
        /// </summary>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Scale = Math.Max(0.1, Math.Min(1, _viewModel.Scale - 0.01));
        }

        /// <summary>
        /// Re-applies every size that depends on Scale. The handlers in this file keep Scale in 0.1
        /// to 1, so the divisions below stay finite. Cursors are also re-chosen from `FlipAngle`.
        /// </summary>
        public void ResetScale()
        {
            //===============
            // ThumbPoint
            //===============
            foreach (var thumb in _canvas.Children)
            {
                // Only `Thumb` children of the canvas are resized; other shapes on the canvas are
                // left as they are.
                if (thumb is Thumb)
                {
                    var _thumbPoint = thumb as Thumb;
                    if (_thumbPoint != null)
                    {
                        TranslateTransform _translateTransform = new TranslateTransform();
                        // `FindResource` looks the style up from the thumb's resource scope and
                        // throws if the key is not found. The `==` test is by reference, so only
                        // thumbs using that exact style instance take the diamond branch.
                        var diamondStyle = _thumbPoint.FindResource("ThumbDiamondStyle") as Style;
                        if (_thumbPoint.Style == diamondStyle)
                        {
                            // Diamond thumbs shift only in X, by the square-thumb offset times √2.
                            // At Scale 0.5 the offset is (10 − 20) / 2 = −5, so the diamond moves
                            // by about −7.07.
                            _translateTransform.X = Math.Sqrt(2) * ((10 - 10 / _viewModel.Scale) / 2);
                        }
                        else
                        {
                            // A 10/Scale square grows from the 10-unit base, and shifting it back
                            // by half the growth keeps its centre fixed. At Scale 0.5 the thumb is
                            // 20 wide and moves by −5 in both X and Y.
                            _translateTransform.X = ((10 - 10 / _viewModel.Scale) / 2);
                            _translateTransform.Y = ((10 - 10 / _viewModel.Scale) / 2);
                        }
                        ScaleTransform _scaleTransform = new ScaleTransform();

                        // The border also scales by 1/Scale; at Scale 0.5 it is 2 thick.
                        _thumbPoint.BorderThickness = new Thickness(1 / _viewModel.Scale);
                        // A new `TranslateTransform` replaces any earlier one, so offsets do not
                        // accumulate across calls.
                        _thumbPoint.RenderTransform = _translateTransform;


                        _thumbPoint.Height = 10 / _viewModel.Scale;
                        _thumbPoint.Width = 10 / _viewModel.Scale;
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("thumbpoint is null"));

                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }

                    }

                }

            }
            //============
            //AnchorPoint
            //============
            foreach (var anchorPoint in _anchorPointList)
            {
                // At 0 or 180 degrees, W/E anchors resize horizontally and N/S anchors vertically.
                // At 90 or 270 the two are swapped. Other angles and other anchor types keep their
                // current cursor.
                if (_viewModel.FlipAngle == 0 || _viewModel.FlipAngle == 180)
                {

                    if (anchorPoint.AnchorPointType == AnchorPointType.W || anchorPoint.AnchorPointType == AnchorPointType.E)
                    {
                        anchorPoint.Cursor = System.Windows.Input.Cursors.SizeWE;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.N || anchorPoint.AnchorPointType == AnchorPointType.S)
                    {
                        anchorPoint.Cursor = System.Windows.Input.Cursors.SizeNS;
                    }

                }
                else if (_viewModel.FlipAngle == 90 || _viewModel.FlipAngle == 270)
                {

                    if (anchorPoint.AnchorPointType == AnchorPointType.W || anchorPoint.AnchorPointType == AnchorPointType.E)
                    {
                        anchorPoint.Cursor = System.Windows.Input.Cursors.SizeNS;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.N || anchorPoint.AnchorPointType == AnchorPointType.S)
                    {
                        anchorPoint.Cursor = System.Windows.Input.Cursors.SizeWE;
                    }
                }
            }

            // Bezier line
            _bezierLineLeftStart.StrokeThickness = 2 / _viewModel.Scale;
            // All blend curves, border lines and the selected line get stroke 2/Scale. At Scale
            // 0.5 that is 4.
            _bezierLineLeftEnd.StrokeThickness = 2 / _viewModel.Scale;
            _bezierLineLeftBorderBlack.StrokeThickness = 2 / _viewModel.Scale;
            _bezierLineRightStart.StrokeThickness = 2 / _viewModel.Scale;
            _bezierLineRightEnd.StrokeThickness = 2 / _viewModel.Scale;
            _bezierLineRightBorderBlack.StrokeThickness = 2 / _viewModel.Scale;
            _bezierLineUpperStart.StrokeThickness = 2 / _viewModel.Scale;
            _bezierLineUpperEnd.StrokeThickness = 2 / _viewModel.Scale;
            _bezierLineUpperBorderBlack.StrokeThickness = 2 / _viewModel.Scale;
            _bezierLineLowerStart.StrokeThickness = 2 / _viewModel.Scale;
            _bezierLineLowerEnd.StrokeThickness = 2 / _viewModel.Scale;
            _bezierLineLowerBorderBlack.StrokeThickness = 2 / _viewModel.Scale;
            _selectedBezierLine.StrokeThickness = 2 / _viewModel.Scale;

            //======================
            // flip center
            //======================
            _viewModel.FlipCenterX = gridViewbox.Width * _viewModel.Scale / 2;
            // The flip centre is the middle of the viewbox after scaling. A width of 1920 at Scale
            // 0.5 gives X = 480.
            _viewModel.FlipCenterY = gridViewbox.Height * _viewModel.Scale / 2;

        }

        #endregion
        #region "Function"
        /// <summary>
        /// Reads the whole file into memory first. With `OnLoad` the pixels are decoded during
        /// `EndInit`, so the stream can be disposed at the end of the `using` block. `Freeze` makes
        /// the bitmap read-only and usable from other threads.
        /// </summary>
        private BitmapImage GetImage(string imagePath)
        {

            // If the file is missing, null is returned, and the background shows nothing.
            BitmapImage image = new BitmapImage();
            if (System.IO.File.Exists(imagePath))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                using (var stream = new MemoryStream(System.IO.File.ReadAllBytes(imagePath)))
                {
                    image.StreamSource = stream;
                    image.EndInit();
                    image.Freeze();
                }
                return image;
            }
            return null;
        }

        public void SetBackgroundImage(bool enableFlg)
        {
            // The image is sized to the resolution even when it is being disabled, so layout keeps
            // the same extent with no source.
            _backgroundImage.Height = _resolutionInfo.Height;
            _backgroundImage.Width = _resolutionInfo.Width;

            if (enableFlg)
            {
                // The path is plain string concatenation, so any directory separator must already
                // be part of one of the two pieces.
                var imagePath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + _ebAdjustData.ImagePath; ;
                // `ControlMode` is stored as an int and compared against the enum values. In
                // EdgeLine mode markers are refreshed only when `_lineFlg` is non-zero. Both
                // content modes recompute content blending, and any other mode only loads the
                // image.
                if (_ebAdjustData.EbSetting.ControlMode == (int)ProjectorEdgeBlendingControlMode.EdgeLine)
                {
                    if (_lineFlg != 0)
                    {
                        UpdateProjectingMarkers();
                    }
                }
                else if (_ebAdjustData.EbSetting.ControlMode == (int)ProjectorEdgeBlendingControlMode.EdgeContents ||
                    _ebAdjustData.EbSetting.ControlMode == (int)ProjectorEdgeBlendingControlMode.EdgeIndividual)
                {
                    CalcContentBlending();
                }
                // The image is loaded after the mode-specific update. A missing file leaves the
                // `Source` null.
                _backgroundImage.Source = GetImage(imagePath);
            }
            else
            {
                // Disabling clears the image source.
                BitmapImage im = null;
                _backgroundImage.Source = im;
            }
        }

        /// <summary>
        /// Uses the same path as `SetBackgroundImage`. If the file exists locally it is uploaded
        /// through the view model.
        /// </summary>
        public void UploadData()
        {
            var imagePath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + _ebAdjustData.ImagePath;
            if (System.IO.File.Exists(imagePath))
            {
                _viewModel.UploadData(imagePath);
            }
            else
            {
                // Without a local file, the download is requested by the relative image path and
                // the background is reloaded right after `DownloadData` returns.
                _viewModel.DownloadData(_ebAdjustData.ImagePath);
                SetBackgroundImage(true);
            }
        }
        #endregion
        #region "Scroll Horizontal"
        private void UiPage_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Ctrl+wheel zooms and Shift+wheel scrolls sideways; Ctrl is checked first when both
            // are held. Setting `Handled` on this preview event stops the ScrollViewer from also
            // scrolling vertically. Without either key, the event is left for normal scrolling.
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                double increment = 0.1;
                // The step shrinks at lower zoom: 0.01 up to 0.3, 0.02 up to 0.5, 0.05 up to 1.
                // From 0.4 one notch down gives 0.38. From 0.3 one notch up gives 0.31, and the
                // next notch then uses 0.02.
                if (_viewModel.Scale <= 0.3)
                {
                    increment = 0.01;
                }
                else if (_viewModel.Scale <= 0.5)
                {
                    increment = 0.02;
                }
                else if (_viewModel.Scale <= 1)
                {
                    increment = 0.05;
                }
                else
                {
                    increment = 0.1;
                }

                // A negative `Delta` is the wheel turning toward the user, which zooms out.
                if (e.Delta < 0) //Scroll Down
                {
                    increment *= -1;
                }

                // Same bounds as the zoom buttons, 0.1 to 1.
                _viewModel.Scale = Math.Max(0.1, Math.Min(1, _viewModel.Scale + increment));
                e.Handled = true;
            }
            else if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
            {
                // One notch of 120 gives 24 units. It is subtracted, so wheel-up moves the view
                // left and wheel-down moves it right.
                double offSet = e.Delta / 5d;
                offSet = mainsv.HorizontalOffset - offSet;
                mainsv.ScrollToHorizontalOffset(offSet);
                // Reapplies the current vertical offset so the Shift path changes only the
                // horizontal position.
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Matches the `HwndSourceHook` signature for a window message hook. Only `WM_MOUSEHWHEEL`
        /// is consumed by returning 1 with `handled` set; every other message returns zero and
        /// keeps `handled` as it was.
        /// </summary>
        private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEHWHEEL)
            {
                // 水平スクロール処理
                int delta = (short)((wParam.ToInt64() >> 16) & 0xffff);
                // The tilt delta is the high word of `wParam`. Casting to `short` keeps its sign,
                // so a tilt to either side gives a positive or a negative value.
                HandleHorizontalScroll(delta);
                handled = true;
                return new IntPtr(1); // イベントを消費
            }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Receives the signed tilt delta from `HwndHook`. Unlike the Shift+wheel path, it adds the
        /// scaled delta rather than subtracting it, and divides by 3 instead of 5.
        /// </summary>
        private void HandleHorizontalScroll(int delta)
        {
            // WPF のスクロール位置を直接操作
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Each tilt notch of 120 moves the offset by 40 units, and positive delta
                    // raises the offset. The work is queued on the dispatcher so it runs on the UI
                    // thread after the hook returns. Any exception thrown inside is dropped.
                    double newOffset = mainsv.HorizontalOffset + (delta / 3d);
                    mainsv.ScrollToHorizontalOffset(newOffset);
                }
                catch (Exception)
                {
                }
            }));
        }
        #endregion
    }
}
