/*
 * Handles mouse input on the zoomable edge-blending canvas. The middle button records a pan
 * anchor, and the left button selects and drags direct canvas children. In retouching mode the
 * left button either places a marker or builds an outline from the points in _fixPoints, which are
 * drawn as a dashed path on gridContainer. While the button is up, the last point in _fixPoints
 * acts as a preview that follows the pointer; a click fixes it in place, and dragging appends
 * points. An outline closes on a double click with more than two points, or on mouse up when its
 * end is within 5 units of its start; closing calls CalcFixBlending and enables undo and revert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using log4net;
using LorviZa.Controls;
using LorviZa.ViewModels.FMP;
using LorviZa.Model;
using Wpf.Ui.Controls;
using Color = System.Windows.Media.Color;
using SharpCompress.Archives;
using UserControl = System.Windows.Controls.UserControl;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// Interaction logic for FmpEdgeBlendingPanel.xaml
    /// </summary>
    public partial class FmpEdgeBlendingPanel : UiPage
    {
        private void ZoomCanvas_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!_ebAdjustData.EbSetting.Enable)
                return;
            if (e.ChangedButton == MouseButton.Middle)
                _zoomCanvas.InitialMousePosition = _zoomCanvas.MTransform.Inverse.Transform(e.GetPosition(this));

            if (e.ChangedButton == MouseButton.Left)
            {
                // Only direct children of the zoom canvas can be selected, but a left press
                // anywhere still sets Dragging below.
                if (_zoomCanvas.Children.Contains(e.Source as UIElement))
                {
                    _zoomCanvas.SelectedElement = e.Source as UIElement;
                    var mousePosition = Mouse.GetPosition(this);
                    // Dividing the pointer by ScaleX and ScaleY puts it in the element's
                    // Canvas.Left/Top units; for example, a pointer X of 400 at ScaleX 2 becomes
                    // 200, and an element at Left 150 gives a DraggingDelta X of -50.
                    mousePosition.X /= _viewModel.ScaleX;
                    mousePosition.Y /= _viewModel.ScaleY;

                    var left = Canvas.GetLeft(_zoomCanvas.SelectedElement);
                    var top = Canvas.GetTop(_zoomCanvas.SelectedElement);
                    var elementPosition = new Point(left, top);
                    _zoomCanvas.DraggingDelta = elementPosition - mousePosition;

                    // Selecting a canvas element clears any anchor or Bezier point selection and
                    // hides the Bezier handle lines.
                    if (_selectedAnchorPoint.IsSelected)
                    {
                        _selectedAnchorPoint.IsSelected = false;
                        SetBezierLineVisibility(false);
                    }

                    if (_selectedBezierPoint.IsSelected)
                    {
                        _selectedBezierPoint.IsSelected = false;
                        SetBezierLineVisibility(false);
                    }
                }
                // MouseMove reads Dragging in retouching mode to choose between appending traced
                // points and moving the preview point.
                _zoomCanvas.Dragging = true;
            }
            if (_ebAdjustData.EbSetting.ControlMode == (int)ControlMode.Retouching && e.LeftButton == MouseButtonState.Pressed)
            {
                if (_editMode == EditMode.Marker)
                {
                    // The marker cursor is offset up and left by _markerCursorSize. The stored
                    // coordinates are applied on mouse up through UpdateProjectingMarkers, and the
                    // early return keeps marker clicks out of the outline.
                    _lastPoint = e.GetPosition(_canvas);
                    Canvas.SetLeft(MarkerCursor, _lastPoint.X - _markerCursorSize);
                    Canvas.SetTop(MarkerCursor, _lastPoint.Y - _markerCursorSize);
                    _ebAdjustData.EbSetting.RetouchMarkerX = _lastPoint.X;
                    _ebAdjustData.EbSetting.RetouchMarkerY = _lastPoint.Y;
                    return;
                }

                // A double click with more than two points closes the outline; with fewer points,
                // it discards the partial outline and its drawn path.
                if (e.ClickCount == 2)
                {
                    if (_fixPoints.Count() > 2)
                    {
                        _isCurrentPathClose = true;
                        Point closePoint = e.GetPosition(gridContainer);
                        // The redraw uses _fixPoints together with _isCurrentPathClose, so the
                        // figure is drawn closed back to the first point.
                        DrawSmoothCurveInRealTime(closePoint);
                        CalcFixBlending();
                        _viewModel.UndoEnable = true;
                        _viewModel.RevertEnable = true;
                        return;
                    }

                    _fixPoints.Clear();
                    if (_currentPath != null)
                        gridContainer.Children.Remove(_currentPath);
                    _isCurrentPathClose = false;
                    return;
                }

                // The last point is the preview added by MouseMove, so it is replaced by the
                // click; for example, [A, preview] becomes [A, click].
                if (_fixPoints.Count > 0)
                    _fixPoints.RemoveAt(_fixPoints.Count - 1);
                _lastPoint = e.GetPosition(gridContainer);
                _fixPoints.Add(_lastPoint);
            }
        }

        private void ZoomCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!_ebAdjustData.EbSetting.Enable)
                return;
            if (_ebAdjustData.EbSetting.ControlMode == (int)ControlMode.Retouching)
            {
                // While the left button is held, every move appends a point, so the outline
                // follows the pointer freehand.
                if (_zoomCanvas.Dragging && e.LeftButton == MouseButtonState.Pressed )
                {
                    if (_editMode != EditMode.Marker)
                    {
                        Point currentPoint = e.GetPosition(gridContainer);

                        _fixPoints.Add(currentPoint);
                        DrawSmoothCurveInRealTime(currentPoint);
                    }
                }
                else if (_fixPoints.Count > 0)
                {
                    // The first move after a mouse up appends instead of replacing, so the last
                    // point of the previous drag is kept; later moves replace that newly added
                    // preview point.
                    if (!_isFirstMouseMove)
                        _fixPoints.RemoveAt(_fixPoints.Count - 1);
                    else
                        _isFirstMouseMove = false;

                    Point currentPoint = e.GetPosition(gridContainer);

                    _fixPoints.Add(currentPoint);

                    DrawSmoothCurveInRealTime(currentPoint);
                }
            }
        }

        /// <summary>
        /// Repeats the click-to-add and double-click close/discard logic of ZoomCanvas_MouseDown
        /// for presses on gridContainer, without element selection or marker placement.
        /// </summary>
        private void GridContainer_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!_ebAdjustData.EbSetting.Enable)
                return;
            if (e.ChangedButton == MouseButton.Left)
                _zoomCanvas.Dragging = true;

            if (_ebAdjustData.EbSetting.ControlMode == (int)ControlMode.Retouching && e.LeftButton == MouseButtonState.Pressed && _editMode != EditMode.Marker)
            {
                if (e.ClickCount == 2 )
                {
                    if (_fixPoints.Count() > 2 )
                    {
                        _isCurrentPathClose = true;
                        Point currentPoint = e.GetPosition(gridContainer);
                        DrawSmoothCurveInRealTime(currentPoint);
                        CalcFixBlending();
                        _viewModel.UndoEnable = true;
                        _viewModel.RevertEnable = true;
                    }
                    else 
                    { 
                        _fixPoints.Clear();
                        if (_currentPath != null)
                        {
                            gridContainer.Children.Remove(_currentPath);
                        }
                        _isCurrentPathClose = false;
                    }
                    return;
                }
                else
                {
                    
                    // Replaces the trailing preview point with the clicked position, as in
                    // ZoomCanvas_MouseDown.
                    if (_fixPoints.Count > 0)
                    { 
                        _fixPoints.RemoveAt(_fixPoints.Count - 1);
                    }
                }
                _lastPoint = e.GetPosition(gridContainer);
                _fixPoints.Add(_lastPoint);
            }
        }

        private void DrawSmoothCurveInRealTime(Point currentPoint)
        {
            // With fewer than two points, any previously drawn path is left on screen unchanged.
            if (_fixPoints.Count < 2)
                return;

            // Remove previous path to redraw
            if (_currentPath != null)
                gridContainer.Children.Remove(_currentPath);

            // The stroke thickness is divided by Scale so the line keeps roughly the same
            // on-screen width at any zoom; at Scale 4 it becomes 0.5.
            _currentPath = new Path()
            {
                Stroke = new SolidColorBrush(Color.FromRgb(0, 191, 255)), 
                StrokeThickness = 2 / _viewModel.Scale,
            };

            _currentPath.StrokeDashArray = new DoubleCollection { 4, 2 };
            _currentPath.StrokeLineJoin = PenLineJoin.Round; // Smooths angles
            _currentPath.StrokeStartLineCap = PenLineCap.Round;
            _currentPath.StrokeEndLineCap = PenLineCap.Round;

            PathGeometry? geometry = CreateSmoothCurveGeometry();

            if (geometry != null)
            {
                _currentPath.Data = geometry;
                // Turning off hit testing stops the overlay path from taking mouse events meant
                // for gridContainer.
                _currentPath.IsHitTestVisible = false;

                // Add the new path to the container
                gridContainer.Children.Add(_currentPath);
            }
        }

        /// <summary>
        /// Returns one figure that starts at the first point and joins the rest with straight
        /// stroked segments; the rounded joins and caps set by the caller are the only smoothing.
        /// </summary>
        private PathGeometry? CreateSmoothCurveGeometry()
        {
            if (_fixPoints.Count < 2)
                return null;

            PathFigure figure = new PathFigure();
            figure.StartPoint = _fixPoints[0];
            // A closed figure adds an implicit segment from the last point back to the start.
            figure.IsClosed = _isCurrentPathClose;

            PolyLineSegment lineSegment = new PolyLineSegment(_fixPoints.Skip(1), true);
            figure.Segments.Add(lineSegment);

            PathGeometry geometry = new PathGeometry();
            geometry.Figures.Add(figure);

            return geometry;
        }

        /// <summary>
        /// Ending a drag resets _isFirstMouseMove, so the next hover move appends a new preview
        /// point instead of replacing the last fixed one.
        /// </summary>
        private void ZoomCanvas_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!_ebAdjustData.EbSetting.Enable)
                return;

            if (_zoomCanvas.Dragging)
            {
                _zoomCanvas.Dragging = false;
                _isFirstMouseMove = true;

                if (_ebAdjustData.EbSetting.ControlMode == (int)ControlMode.Retouching)
                {
                    if (_editMode == EditMode.Marker)
                    {
                        // Markers are only projected while the marker cursor is shown.
                        if (MarkerCursor.Visibility == Visibility.Visible)
                        {
                            UpdateProjectingMarkers();
                        }
                    }
                    else 
                    { 
                        if (_fixPoints.Count() > 2)
                        {

                            // The outline auto-closes when its end lies within 5 units of its
                            // start on both axes, a square tolerance: a start of (10,10) and end
                            // of (13,14) closes, while (10,10) and (16,10) does not.
                            if ( Math.Abs(_fixPoints[0].X - _fixPoints[_fixPoints.Count()-1].X) < 5.0)
                            {
                                if (Math.Abs(_fixPoints[0].Y - _fixPoints[_fixPoints.Count()-1].Y) < 5.0)
                                {
                                    _isCurrentPathClose = true;
                                    Point currentPoint = e.GetPosition(gridContainer);
                                    DrawSmoothCurveInRealTime(currentPoint);
                                    CalcFixBlending();
                                    _viewModel.UndoEnable = true;
                                    _viewModel.RevertEnable = true;
                                }
                            }


                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaving the canvas discards any unfinished outline and its path unless _uploadFixFlag is
        /// set; unlike the other handlers, it does not check the Enable setting.
        /// </summary>
        private void ZoomCanvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_uploadFixFlag)
                return;

            _fixPoints.Clear();
            // Remove previous path to redraw
            if (_currentPath != null)
                gridContainer.Children.Remove(_currentPath);
            _isCurrentPathClose = false;
        }
    }
}
