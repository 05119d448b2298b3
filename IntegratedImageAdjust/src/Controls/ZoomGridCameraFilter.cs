/*
 * Shows an image on a canvas that zooms with Ctrl plus the wheel or SliderValue and pans by mouse
 * drag, and lets the user edit polygon masks with cubic Bezier edges over it. The canvas matrix
 * holds zoom and pan, while the image matrix holds only the fit of the image into the canvas. Each
 * polygon from BezierPolygons gets corner anchors in m_anchorPoints tagged with its id, one shared
 * thumb transform and two control points per corner. Drags edit these lists and call Refresh. A
 * resize rebuilds positions from image-unit NoZoomPoint values, and corner moves and MarginSetting
 * edits are mirrored both ways.
 */
using LorviZa.Models;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using LorviZa.Extensions;

namespace LorviZa.Controls
{
    /// <summary>
    /// Derives from Grid only to host and clip one Canvas. The image, polygons, corner thumbs,
    /// dots, handles and dashed lines are all children of that canvas, layered by ZIndex: the image
    /// at 0, masks and thumbs at 1, and the selected mask and its thumbs at 2.
    /// </summary>
    public class ZoomGridCameraFilter : Grid
    {
        #region member variable 
        /// <summary>
        /// 現在の値を保持(左右キーでの値の保持に使用)
        /// </summary>
        private double sliderValue = 100;
        /// <summary>
        /// ズーム時の際の比率を計算する
        /// </summary>
        private double ZoomIncrement = 0.1;
        /// <summary>
        /// 座標点リスト
        /// </summary>
        private List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();
        /// <summary>
        /// 曲線座標点1
        /// </summary>
        private AnchorPoint m_BezierPoint1 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        /// <summary>
        /// 曲線座標点2
        /// </summary>
        private AnchorPoint m_BezierPoint2 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        /// <summary>
        /// view
        /// </summary>
        public Dictionary<string, UIElement> m_uiDictionary = new Dictionary<string, UIElement>();
        /// <summary>
        /// Thumb-view
        /// </summary>
        public Dictionary<string, TransformGroup> m_thumbUiDictionary = new Dictionary<string, TransformGroup>();
        /// <summary>
        /// 多角形の最大数
        /// </summary>
        private int m_polygonMaxCount = 20;
        /// <summary>
        /// 多角形の最小数
        /// </summary>
        private int m_polygonMinCount = 3;
        /// <summary>
        /// 現在のビュー
        /// </summary>
        private Rectangle m_currentBorder = new Rectangle();
        /// <summary>
        /// 枠線サイズ(2px)
        /// </summary>
        private double m_borderThickness = 2;
        /// <summary>
        /// Mask color(Yellow)
        /// </summary>
        private SolidColorBrush m_BorderColorBrush = Brushes.Yellow;
        #endregion
        #region event
        /// <summary>
        /// Raised with the polygon id each time a polygon is pressed, after the polygon has been
        /// selected through SetMaskSelected.
        /// </summary>
        public event EventHandler<string> selectDataGrid;

        protected virtual void OnSelectDataGrid(string polygonId)
        {
            selectDataGrid?.Invoke(this, polygonId);
        }
        #endregion

        #region consrtructor
        /// <summary>
        /// Builds the visual tree in order: the canvas with its zoom matrix, the image bound to
        /// ZoomImage with its fit matrix, then the shared handles and dashed lines. Polygons are
        /// not added here; they arrive later through BezierPolygons.
        /// </summary>
        public ZoomGridCameraFilter()
        {
            // When zoomed, the canvas is scaled beyond this grid. Clipping keeps the enlarged
            // content inside the grid's bounds.
            ClipToBounds = true;

            // Every zoom and pan step rewrites canvasMatrixTransform.Matrix. Because the image,
            // polygons, thumbs and handles are canvas children, they all follow that single
            // matrix.
            _canvas = new Canvas();
            this.canvasTransformGroup = new TransformGroup();
            _canvas.RenderTransform = this.canvasTransformGroup;
            this.canvasMatrixTransform = new MatrixTransform();
            this.canvasTransformGroup.Children.Add(this.canvasMatrixTransform);
            _canvas.HorizontalAlignment = HorizontalAlignment.Stretch;

            // Removing a handler before adding it leaves exactly one subscription even if this
            // wiring runs again. The same pattern is used for most handlers below.
            _canvas.SizeChanged -= canvas_SizeChanged;
            _canvas.SizeChanged += canvas_SizeChanged;
            Children.Add(this._canvas);

            // The image gets its own matrix, which InitializeZoom sets to fit and centre it. The
            // base fit and the user's zoom therefore stay in two separate matrices that multiply.
            _image = new Image();
            this.imageTransformGroup = new TransformGroup();
            _image.RenderTransform = this.imageTransformGroup;
            this.imageMatrixTransform = new MatrixTransform();
            this.imageTransformGroup.Children.Add(this.imageMatrixTransform);

            _image.Loaded -= image_loaded;
            _image.Loaded += image_loaded;

            // The one-way binding makes the Image follow ZoomImage, while nothing written to the
            // Image goes back to the property.
            Binding binding = new Binding()
            {
                Source = this,
                Path = new PropertyPath("ZoomImage"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            _image.SetBinding(Image.SourceProperty, binding);

            _canvas.Children.Add(_image);
            // The image sits at ZIndex 0, so polygons, thumbs and handles draw above it and are
            // hit first where they overlap it.
            Panel.SetZIndex(_image, 0);

            // With the canvas matrix at identity (M11 = 1) this reduces to SliderTickFrequency /
            // 10. With the defaults 500 and 1 that gives 0.1.
            this.ZoomIncrement = ((this.canvasMatrixTransform.Value.M11 * MaxScale / 10) * SliderTickFrequency / MaxScale);

            //Initialize - BEZIER curve Object
            // 曲線
            this.m_BezierLine1 = new Line() { StrokeThickness = m_borderThickness, Stroke = m_BorderColorBrush, StrokeDashArray = new DoubleCollection() { 2 } };
            this.m_BezierLine2 = new Line() { StrokeThickness = m_borderThickness, Stroke = m_BorderColorBrush, StrokeDashArray = new DoubleCollection() { 2 } };
            // The handles are drawn once here and reused for every polygon. Only their position,
            // Tag and Zindex change later.
            m_BezierPoint1.Draw();
            m_BezierPoint2.Draw();
            // Each handle reports which one was pressed, sets the hand cursor, applies drag deltas
            // to its control point and commits its location when the drag ends.
            m_BezierPoint1.Thumb.PreviewMouseLeftButtonDown -= BezierThumb_PreviewMouseLeftButtonDown;
            m_BezierPoint1.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            m_BezierPoint1.Thumb.MouseMove -= BezierThumb_MouseMove;
            m_BezierPoint1.Thumb.MouseMove += BezierThumb_MouseMove;
            m_BezierPoint1.Thumb.DragDelta -= BezierThumb_DragDelta;
            m_BezierPoint1.Thumb.DragDelta += BezierThumb_DragDelta;
            m_BezierPoint1.Thumb.DragCompleted -= BezierThumb_DragCompleted;
            m_BezierPoint1.Thumb.DragCompleted += BezierThumb_DragCompleted;

            m_BezierPoint2.Thumb.PreviewMouseLeftButtonDown -= BezierThumb_PreviewMouseLeftButtonDown;
            m_BezierPoint2.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            m_BezierPoint2.Thumb.MouseMove -= BezierThumb_MouseMove;
            m_BezierPoint2.Thumb.MouseMove += BezierThumb_MouseMove;
            m_BezierPoint2.Thumb.DragDelta -= BezierThumb_DragDelta;
            m_BezierPoint2.Thumb.DragDelta += BezierThumb_DragDelta;
            m_BezierPoint2.Thumb.DragCompleted -= BezierThumb_DragCompleted;
            m_BezierPoint2.Thumb.DragCompleted += BezierThumb_DragCompleted;

            // The Contains checks add each element to the canvas only once. The dashed lines go in
            // before the handle thumbs.
            if (!_canvas.Children.Contains(m_BezierLine1))
            {
                _canvas.Children.Add(m_BezierLine1);
            }
            if (!_canvas.Children.Contains(m_BezierLine2))
            {
                _canvas.Children.Add(m_BezierLine2);
            }
            if (!_canvas.Children.Contains(m_BezierPoint1.Thumb))
            {
                _canvas.Children.Add(m_BezierPoint1.Thumb);
            }
            if (!_canvas.Children.Contains(m_BezierPoint2.Thumb))
            {
                _canvas.Children.Add(m_BezierPoint2.Thumb);
            }
            // Handles start hidden. They are shown only by Thumb_MouseLeftButtonDown or
            // Thumb_EnbaleBezier_Click for a corner with a curve.
            m_BezierPoint1.IsVisibility = m_BezierPoint2.IsVisibility = false;
        }
        #endregion

        #region fucntion
        private void image_loaded(object sender, RoutedEventArgs e)
        {
            // Pan and zoom handlers are attached only if IsMove is true when the image loads.
            // Changing it later has no effect here.
            if (IsMove)
            {
                _image.MouseWheel -= image_MouseWheel;
                _image.MouseWheel += image_MouseWheel;
                _image.MouseLeftButtonDown -= image_MouseLeftButtonDown;
                _image.MouseLeftButtonDown += image_MouseLeftButtonDown;
                _image.MouseMove -= image_MouseMove;
                _image.MouseMove += image_MouseMove;
                _image.MouseLeftButtonUp -= image_MouseLeftButtonUp;
                _image.MouseLeftButtonUp += image_MouseLeftButtonUp;
            }

            // Stretch is applied only when polygons are present. 0, 1 and 2 map to None, Fill and
            // Uniform, and any other value maps to None.
            if (BezierPolygons?.Count > 0)
            {
                switch (ImageStretch)
                {
                    case 0:
                        _image.Stretch = Stretch.None;
                        break;
                    case 1:
                        _image.Stretch = Stretch.Fill;
                        break;
                    case 2:
                        _image.Stretch = Stretch.Uniform;
                        break;
                    default:
                        _image.Stretch = Stretch.None;
                        break;
                }
            }
        }

        /// <summary>
        /// A size change refits the image first, because RefreshPoints reads the new
        /// initImageScale, lastInitImageScale and image matrix to reposition the dots, polygons and
        /// thumbs.
        /// </summary>
        private void canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            InitializeZoom();
            isFirst = true;
            RefreshPoints();
        }

        /// <summary>
        /// Ends the pan started in image_MouseLeftButtonDown and releases the capture taken there.
        /// The event is marked handled so it goes no further.
        /// </summary>
        private void image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            image_IsDragging = false;
            _image.ReleaseMouseCapture();
            e.Handled = true;
        }

        /// <summary>
        /// Pans the canvas by the mouse movement since the previous event. Each axis is checked on
        /// its own against the limits, so a drag along one edge can still move along the other
        /// axis.
        /// </summary>
        private void image_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            if (image_IsDragging == true)
            {
                var matrix = this.canvasMatrixTransform.Value;

                var scaleX = matrix.M11;
                var scaleY = matrix.M22;

                // Example: control and canvas both 800 wide at zoom 2 give rightEnd 800 − 1600 =
                // −800. OffsetX may then range from −800 to 0, and the scaled canvas keeps
                // covering the control.
                var leftEnd = 0;
                var topEnd = 0;
                // Pan limits: the offset must stay between 0 and (control size − scaled canvas
                // size), so the canvas edge never comes inside the control. A move that would
                // leave these limits is undone for that axis only.
                var rightEnd = this.ActualWidth - this._canvas.ActualWidth * scaleX;
                var bottomEnd = this.ActualHeight - this._canvas.ActualHeight * scaleY;

                canvasMatrixTransform.Matrix = matrix;

                // At identity (no zoom) there is nothing to pan.
                if (canvasMatrixTransform.Value.Equals(Matrix.Identity) == true)
                {
                    e.Handled = true;
                    return;
                }

                var currentMatrixTransform = this.canvasMatrixTransform.Value;

                // Positions are taken relative to this control, not to the transformed canvas.
                // That way the delta does not depend on the zoom.
                var p = e.GetPosition(this);
                // v is the movement since the last event, not since the press, because
                // image_DragStartPoint is reset to p after each step.
                var v = p - this.image_DragStartPoint;

                var nowMatrixTransform = this.canvasMatrixTransform.Value;
                nowMatrixTransform.OffsetX += v.X;

                if (rightEnd > nowMatrixTransform.OffsetX || nowMatrixTransform.OffsetX > leftEnd)
                    nowMatrixTransform.OffsetX -= v.X;

                nowMatrixTransform.OffsetY += v.Y;

                if (bottomEnd > nowMatrixTransform.OffsetY || nowMatrixTransform.OffsetY > topEnd)
                    nowMatrixTransform.OffsetY -= v.Y;

                this.canvasMatrixTransform.Matrix = nowMatrixTransform;
                this.image_DragStartPoint = p;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Capturing the mouse keeps MouseMove and MouseLeftButtonUp coming to the image while the
        /// pointer is outside it, so a release outside the image still ends the pan.
        /// </summary>
        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            image_IsDragging = true;
            image_DragStartPoint = e.GetPosition(this);
            _image.CaptureMouse();
            e.Handled = true;
        }

        private void image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel zoom only happens while Ctrl is held, so a plain wheel is left to other
            // handlers.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) == false && Keyboard.IsKeyDown(Key.RightCtrl) == false)
            {
                return;
            }
            Point mousePos = new Point();

            // One wheel notch moves the slider by SliderTickFrequency, in either direction, and
            // the zoom by ZoomIncrement. The step is dropped if the slider would leave the range
            // MinScale to MaxScale.
            var factor = e.Delta > 0 ? ZoomIncrement : -ZoomIncrement;
            // Example: tick 1, ZoomIncrement 0.1 and sliderValue 100. A notch up gives factor 0.1
            // and v = 0.1 × 1 / 0.1 + 100 = 101, and a notch down gives 99. Both lie in the
            // default range 0 to 500.
            var v = (factor * SliderTickFrequency / ZoomIncrement) + sliderValue;
            if (v < MinScale || v > MaxScale)
                return;
            // This is the relative scale for ScaleAt. Example: M11 1.0 and factor 0.1 give 1.1. A
            // step that would bring the scale below zero is dropped.
            var scale = (factor + this.canvasMatrixTransform.Value.M11) / this.canvasMatrixTransform.Value.M11;

            // The zoom is centred on the mouse position relative to this control. ScaleAt keeps
            // that point fixed, so the content under the cursor keeps its place.
            mousePos = e.GetPosition(this);
            if (scale < 0)
                return;
            // sliderValue moves by the same step that was checked as v above, so it stays within
            // the MinScale to MaxScale range.
            sliderValue += factor * SliderTickFrequency / ZoomIncrement;
            // The backing field is updated before SliderValue is set. The change callback then
            // sees equal values and does not zoom again.
            SetValue(SliderValueProperty, sliderValue);
            DoAdaptiveCenterMatrix(mousePos, scale);
        }

        /// <summary>
        /// The preview event runs before cubicBezierPolygon_MouseLeftButtonDown. The polygon is
        /// therefore selected, the handles take its transform and selectDataGrid is raised before
        /// any drag begins.
        /// </summary>
        private void cubicBezierPolygon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is not CubicBezierPolygon polygon)
            {
                return;
            }

            // The handles share the polygon's transform, so they line up with its curve.
            m_BezierPoint1.Thumb.RenderTransform = polygon.RenderTransform;
            m_BezierPoint2.Thumb.RenderTransform = polygon.RenderTransform;
            m_BezierLine1.RenderTransform = polygon.RenderTransform;
            m_BezierLine2.RenderTransform = polygon.RenderTransform;

            // The polygon's Tag is read as its id, so every polygon passed in must carry a Tag.
            var polygonId = polygon.Tag.ToString();
            if (polygonId != null)
            {
                SetMaskSelected(polygonId, true);
                OnSelectDataGrid(polygonId);
            }
        }

        /// <summary>
        /// Ends a whole-polygon drag. The image becomes hit-testable again, and the capture taken
        /// in cubicBezierPolygon_MouseLeftButtonDown is released.
        /// </summary>
        private void cubicBezierPolygon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _image.IsHitTestVisible = true;
            cubicBezierPolygon_IsDragging = false;
            (sender as CubicBezierPolygon)?.ReleaseMouseCapture();
        }

        /// <summary>
        /// Moves the whole polygon by the mouse delta. Its own matrix, its shared thumb matrix and
        /// each corner's NoZoomPoint are shifted together, so the polygon, its thumbs and later
        /// resize rebuilds agree.
        /// </summary>
        private void cubicBezierPolygon_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is not CubicBezierPolygon control)
            {
                return;
            }


            if (cubicBezierPolygon_IsDragging == true)
            {
                Point currentPoint = e.GetPosition(this);
                Vector v = currentPoint - cubicBezierPolygon_DragStartPoint;
                // Example for the shift below: zoom M11 2 and a 10 px mouse move shift the polygon
                // matrix by 5 canvas units, which appear as 10 px on screen.
                MatrixTransform matrixTransform = new MatrixTransform();
                Matrix matrix = new Matrix();

                TransformGroup transform = control.RenderTransform as TransformGroup;
                if (transform != null)
                {
                    foreach (Transform t in transform.Children)
                    {
                        if (t is MatrixTransform mt)
                        {
                            matrixTransform = mt;
                            if (matrixTransform == null)
                            {
                                break;
                            }

                            matrix = matrixTransform.Value;
                            // The screen delta is divided by the canvas zoom to get canvas units.
                            matrix.OffsetX += v.X / this.canvasMatrixTransform.Value.M11; ;
                            matrix.OffsetY += v.Y / this.canvasMatrixTransform.Value.M22;
                            matrixTransform.Matrix = matrix;
                            cubicBezierPolygon_DragStartPoint = currentPoint;
                            break;
                        }
                    }

                    // These are this polygon's corners. The query is lazy and runs when the
                    // foreach below enumerates it.
                    var list = m_anchorPoints.Where((x => x.Tag == control.Tag.ToString()));
                    string polygonId = control.Tag.ToString();
                    if(!string.IsNullOrEmpty(polygonId  ))
                    {
                        // The shared thumb transform of this polygon is read and shifted. Only the
                        // copy is written back into each anchor's MatrixTransform below.
                        matrix = m_thumbUiDictionary[polygonId].Value;
                        matrix.OffsetX += v.X / this.canvasMatrixTransform.Value.M11; ;
                        matrix.OffsetY += v.Y/ this.canvasMatrixTransform.Value.M22;
                    }

                    // Example: a 10 px move with initImageScale 0.5 and zoom 2 adds 10 / 0.5 / 2 =
                    // 10 image pixels to NoZoomPoint.
                    foreach (AnchorPoint anchorPoint in list)
                    {
                        // NoZoomPoint is in image units, so both the base image scale and the
                        // canvas zoom are divided out.
                        anchorPoint.NoZoomPoint = new Point(anchorPoint.NoZoomPoint.X + v.X / initImageScale / this.canvasMatrixTransform.Value.M11, anchorPoint.NoZoomPoint.Y + v.Y / initImageScale / this.canvasMatrixTransform.Value.M22);
                        // All thumbs of the polygon share one TransformGroup, so each pass writes
                        // the same matrix into the same MatrixTransform.
                        if ((anchorPoint.Thumb.RenderTransform as TransformGroup)?.Children is { } transforms)
                        {
                            foreach (var transformGroup in transforms ?? Enumerable.Empty<Transform>())
                            {
                                if (transformGroup is Transform t)
                                {
                                    if (t is MatrixTransform mt)
                                    {
                                        mt.Matrix = matrix;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            e.Handled = true;
        }

        private void cubicBezierPolygon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The image stops hit testing while a polygon is dragged, so its pan handlers do not
            // react to the same mouse.
            _image.IsHitTestVisible = false;
            cubicBezierPolygon_IsDragging = true;
            cubicBezierPolygon_DragStartPoint = e.GetPosition(this);
            (sender as CubicBezierPolygon)?.CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// A right press records the corner and its polygon before the context menu opens, and Add,
        /// Remove and the Bezier items then act on m_currentAnchorPoint and m_currentpolygon.
        /// Single requires exactly one anchor whose Key equals the thumb's DataContext text.
        /// </summary>
        private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var anchorThumb = (Thumb)sender;
            var anchorPoint = m_anchorPoints.Where((AnchorPoint o) => o.Key == anchorThumb.DataContext.ToString()).Single<AnchorPoint>();
            m_currentAnchorPoint = anchorPoint;
            m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag!] as CubicBezierPolygon;
            e.Handled = true;
        }

        /// <summary>
        /// Marks only this corner as selected and hides the handles, then shows them again on this
        /// corner if its curve is enabled. It runs on the preview press, before the thumb's own
        /// drag starts.
        /// </summary>
        private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var anchorThumb = (Thumb)sender;

            m_currentAnchorPoint = m_anchorPoints.Where((AnchorPoint o) => o.Key == anchorThumb.DataContext.ToString()).Single<AnchorPoint>();
            foreach (AnchorPoint anchorPoint in m_anchorPoints)
            {
                if (anchorPoint != m_currentAnchorPoint)
                {
                    anchorPoint.IsSelected = false;
                }
            }
            m_currentAnchorPoint.IsSelected = true;

            SetBezierLineVisibility(false);

            if (m_currentAnchorPoint.IsEnableBezier)
            {
                // index is the corner's position within its own polygon. It addresses
                // PointCollection directly and, doubled, ContrlPointCollection.
                var lst = m_anchorPoints.Where((p => p.Tag == m_currentAnchorPoint.Tag)).ToList();
                var index = lst.IndexOf(m_currentAnchorPoint);
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag!] as CubicBezierPolygon;

                try
                {
                    if (m_currentpolygon == null)
                    {
                        throw new InvalidOperationException("ZoomGridCameraFilter.cs Thumb_MouseLeftButtonDown m_currentpolygon is null");
                    }
                }
                catch (InvalidOperationException exception)
                {
                    LogUtils.Error(exception);
                }

                if (m_currentpolygon != null)
                {
                    // Control points are stored relative to the polygon, so the polygon's Canvas
                    // position is added back. Polygons added by this class are placed at 0,0,
                    // which gives 0 here.
                    var left = Canvas.GetLeft(m_currentpolygon);
                    var top = Canvas.GetTop(m_currentpolygon);

                    //リセット Zindex
                    Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
                    Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);

                    // Entry 2*index is the outgoing control point of the selected corner. It is
                    // stored relative to the polygon, so the polygon's Canvas offset is added
                    // back.
                    m_BezierPoint1.X = m_currentpolygon.ContrlPointCollection[2 * index].X + left;
                    m_BezierPoint1.Y = m_currentpolygon.ContrlPointCollection[2 * index].Y + top;
                    m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint1.Tag = m_currentAnchorPoint.Key;

                    m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint2.Tag = m_currentAnchorPoint.Key;
                    // Corner 0 has no entry at 2*index-1, so its incoming control point is the
                    // last entry of the collection.
                    if (index == 0)
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + left;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + top;
                    }
                    else
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[2 * index - 1].X + left;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + top;
                    }

                    // Each dashed line joins one handle to the corner it belongs to.
                    m_BezierLine1.X1 = m_BezierPoint1.X;
                    m_BezierLine1.Y1 = m_BezierPoint1.Y;
                    m_BezierLine1.X2 = m_currentAnchorPoint.X;
                    m_BezierLine1.Y2 = m_currentAnchorPoint.Y;
                    m_BezierLine2.X1 = m_BezierPoint2.X;
                    m_BezierLine2.Y1 = m_BezierPoint2.Y;
                    m_BezierLine2.X2 = m_currentAnchorPoint.X;
                    m_BezierLine2.Y2 = m_currentAnchorPoint.Y;

                    // Both handles start unselected. BezierThumb_PreviewMouseLeftButtonDown
                    // selects one when it is pressed.
                    m_BezierPoint1.IsSelected = false;
                    m_BezierPoint2.IsSelected = false;
                    m_BezierPoint1.Move();
                    m_BezierPoint2.Move();
                    SetBezierLineVisibility(true);
                }
            }
        }

        /// <summary>
        /// Marks the pressed handle selected and the other one unselected. BezierThumb_DragDelta
        /// does not read this flag; it compares the sender with each handle's Thumb.
        /// </summary>
        private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var anchorThumb = (Thumb)sender;
            if (m_BezierPoint1.Thumb == anchorThumb)
            {
                m_BezierPoint1.IsSelected = true;
                m_BezierPoint2.IsSelected = false;
            }
            else
            {
                m_BezierPoint2.IsSelected = true;
                m_BezierPoint1.IsSelected = false;
            }
        }

        private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
        }

        /// <summary>
        /// Moves a handle by the drag delta and adds the same delta to its control point. Example
        /// with a square: for corner 2, handle 2 changes entry 3; for corner 0, handle 2 changes
        /// the last entry, 7.
        /// </summary>
        private void BezierThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var anchorThumb = (Thumb)sender;

            // Both handles carry the selected corner's Key in Tag, so m_BezierPoint1.Tag serves
            // for either handle. When no corner matches, the error is logged and the drag is
            // ignored.
            m_currentAnchorPoint = m_anchorPoints.Where((p => p.Key == m_BezierPoint1.Tag)).FirstOrDefault();
            try
            {
                if (m_currentAnchorPoint == null)
                {
                    throw new InvalidOperationException("ZoomGridCameraFilter.cs BezierThumb_DragDelta m_currentAnchorPoint is null");
                }
            }
            catch (InvalidOperationException exception)
            {
                LogUtils.Error(exception);
            }

            if (m_currentAnchorPoint == null)
            {
                return;
            }

            // The id lookup must succeed and the value must be a CubicBezierPolygon, or the
            // indexer or the cast throws.
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

            var lst = m_anchorPoints.Where((p => p.Tag == m_currentAnchorPoint.Tag)).ToList();
            var index = lst.IndexOf(m_currentAnchorPoint);
            if (m_BezierPoint1.Thumb == anchorThumb)
            {
                m_BezierPoint1.X += e.HorizontalChange;
                m_BezierPoint1.Y += e.VerticalChange;
                m_BezierPoint1.Move();
                m_BezierLine1.X1 = m_BezierPoint1.X;
                m_BezierLine1.Y1 = m_BezierPoint1.Y;
                // Handle 1 always edits the outgoing control point 2*index. Handle 2 below edits
                // the incoming one, with the same wrap to the last entry for corner 0.
                m_currentpolygon.ContrlPointCollection[2 * index] = new Point(m_currentpolygon.ContrlPointCollection[2 * index].X + e.HorizontalChange, m_currentpolygon.ContrlPointCollection[2 * index].Y + e.VerticalChange);
                // Refresh(true) redraws the polygon from the changed control point. The early
                // return keeps handle 2's code from running.
                m_currentpolygon.Refresh(true);
                return;
            }
            m_BezierPoint2.X += e.HorizontalChange;
            m_BezierPoint2.Y += e.VerticalChange;
            m_BezierPoint2.Move();
            m_BezierLine2.X1 = m_BezierPoint2.X;
            m_BezierLine2.Y1 = m_BezierPoint2.Y;
            if (index == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + e.HorizontalChange, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + e.VerticalChange);
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point(m_currentpolygon.ContrlPointCollection[2 * index - 1].X + e.HorizontalChange, m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + e.VerticalChange);
            }
            m_currentpolygon.Refresh(true);
        }

        /// <summary>
        /// When either handle's drag ends, both handles commit their current location through
        /// UpdateLocation.
        /// </summary>
        private void BezierThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            m_BezierPoint1.UpdateLocation();
            m_BezierPoint2.UpdateLocation();
        }

        /// <summary>
        /// Scales the canvas matrix about p. Example: identity matrix and scale 1.1 at p (400, 300)
        /// give M11 1.1, OffsetX 400 − 440 = −40 and OffsetY −30, so p stays where it was.
        /// </summary>
        private void DoAdaptiveCenterMatrix(Point p, double scale)
        {
            var temp = this.canvasMatrixTransform.Value;
            // A slider value of 100 means no zoom. The matrix is reset to identity, not scaled, so
            // rounding drift cannot pile up.
            if (SliderValue.ToInt() == 100)
            {
                this.canvasMatrixTransform.Matrix = Matrix.Identity;
            }
            else
            {
                temp.ScaleAt(scale, scale, p.X, p.Y);
                this.canvasMatrixTransform.Matrix = temp;
            }
        }

        /// <summary>
        /// Computes the base fit, which is the largest scale that shows the whole image, and the
        /// offset that centres it. The result goes into the image matrix and into initImageScale,
        /// which the other placement code reads.
        /// </summary>
        private void InitializeZoom()
        {
            if (ZoomImage == null)
            {
                return;
            }

            // The base scale fits the whole image into the canvas, keeping aspect ratio (the
            // smaller ratio wins). The image is then centred. Example: 800×400 canvas and 400×400
            // image give scale 1 and offset X 200.
            var _imageScaleWidth = (_canvas.ActualWidth) / ZoomImage.Width;
            var _imageScaleHeigth = (_canvas.ActualHeight) / ZoomImage.Height;
            // The previous base scale is kept so RefreshPoints can apply the difference to already
            // placed points and polygons.
            lastInitImageScale = initImageScale;
            initImageScale = _imageScaleWidth > _imageScaleHeigth ? _imageScaleHeigth : _imageScaleWidth;

            // initScale is captured only once, at the first fit. Polygons added later are scaled
            // by initImageScale / initScale against it.
            if (initScale == 0)
            {
                initScale = initImageScale;
            }

            // The matrix scales both axes by initImageScale and translates by half the unused
            // space on each axis. Because the smaller ratio wins, one of the two offsets is 0.
            imageMatrixTransform.Matrix = new Matrix(initImageScale, 0, 0, initImageScale, (_canvas.ActualWidth - ZoomImage.Width * initImageScale) / 2, (_canvas.ActualHeight - ZoomImage.Height * initImageScale) / 2);
        }

        /// <summary>
        /// Draws one small dot per PointsControl entry at its image position. It runs through the
        /// dispatcher after PointsControl changes and reads initImageScale and ZoomImage, so it
        /// depends on the fit from InitializeZoom.
        /// </summary>
        private void SetPoint()
        {
            if (canvasChildItem?.Count > 0)
            {
                foreach (var item in canvasChildItem)
                {
                    // Dots from the previous call are removed first, so setting PointsControl
                    // again replaces the dots rather than adding more.
                    _canvas.Children.Remove(item);
                }
            }

            // initPointsScale is captured once from the first base scale and is reused by
            // RefreshPoints.
            if (initPointsScale == 0)
            {
                // Example: a first base scale of 0.5 gives initPointsScale 2. RefreshPoints
                // multiplies this by each change of base scale.
                initPointsScale = 1 / initImageScale;
            }

            canvasChildItem = new List<Ellipse>();
            foreach (Point point in PointsControl)
            {
                Ellipse ellipse = new Ellipse();
                ellipse.Height = ellipse.Width = 2;
                ellipse.Fill = Brushes.DarkGreen;
                ellipse.IsHitTestVisible = false;
                Matrix matrix;
                matrix = new Matrix();
                // Points are in image pixels. Each is scaled like the image, centred on its 2 px
                // dot, and shifted by the image's letterbox offset.
                matrix.OffsetX = point.X * imageMatrixTransform.Value.M11 - ellipse.Width / 2 + (_canvas.ActualWidth - ZoomImage.Width * initImageScale) / 2;
                matrix.OffsetY = point.Y * imageMatrixTransform.Value.M22 - ellipse.Height / 2 + (_canvas.ActualHeight - ZoomImage.Height * initImageScale) / 2;
                // The image-pixel point is kept in Tag so RefreshPoints can recompute the dot's
                // offset after a resize.
                ellipse.Tag = new Point(point.X, point.Y);
                ellipse.RenderTransform = new MatrixTransform(matrix);
                _canvas.Children.Add(ellipse);

                canvasChildItem.Add(ellipse);
            }
        }

        /// <summary>
        /// Repositions everything from image units after InitializeZoom has refitted the image: the
        /// dots first, then for each polygon its matrix, stroke and offset, and the offsets of its
        /// thumbs.
        /// </summary>
        public void RefreshPoints()
        {
            // This is the change of base scale since the last fit. It is 0 when the size did not
            // change the scale, so the matrices are then only moved and not rescaled.
            var scale = initImageScale - lastInitImageScale;
            // A resize caps the slider at 100. Through the change callback that value can reset
            // the zoom to identity.
            if (SliderValue.ToInt() >= 100)
            {
                SliderValue = 100;
            }

            if (canvasChildItem?.Count > 0)
            {
                foreach (var item in canvasChildItem)
                {
                    // Example: dot M11 1, initPointsScale 2 and base scale 0.5 → 0.6 (scale 0.1)
                    // give M11 1 + 0.2 = 1.2, the same ratio as 0.6 / 0.5.
                    var matrix = item.RenderTransform.Value;

                    if (scale != 0)
                    {
                        matrix.M11 = scale * initPointsScale + matrix.M11;
                        matrix.M22 = scale * initPointsScale + matrix.M22;
                    }

                    matrix.OffsetX = ((Point)item.Tag).X * this.imageMatrixTransform.Value.M11 - item.Width / 2 + (_canvas.ActualWidth - ZoomImage.Width * initImageScale) / 2;
                    matrix.OffsetY = ((Point)item.Tag).Y * this.imageMatrixTransform.Value.M22 - item.Height / 2 + (_canvas.ActualHeight - ZoomImage.Height * initImageScale) / 2;
                    ((MatrixTransform)item.RenderTransform).Matrix = matrix;
                }
            }

            if (m_uiDictionary?.Count > 0)
            {
                foreach (var item in m_uiDictionary)
                {
                    var cubicBezierPolygon = item.Value as CubicBezierPolygon;
                    var matrix = item.Value.RenderTransform.Value;

                    if (scale != 0 && cubicBezierPolygon != null)
                    {
                        // InitPolygonScale is 1 / initScale, as set when the polygon was added.
                        // Example: initScale 0.5 and base 0.5 → 0.6 give M11 1 + 0.1 × 2 = 1.2.
                        matrix.M11 = scale * cubicBezierPolygon.InitPolygonScale + matrix.M11;
                        matrix.M22 = scale * cubicBezierPolygon.InitPolygonScale + matrix.M22;

                        if (cubicBezierPolygon.StrokeThickness > 0)
                        {
                            // The stroke is divided by the scale so the outline stays
                            // m_borderThickness on screen. Hidden outlines (thickness 0) stay
                            // hidden.
                            cubicBezierPolygon.StrokeThickness = m_borderThickness / matrix.M11;
                        }
                    }

                    // The polygon's offset comes from its first anchor in m_anchorPoints, corner
                    // 0, mapped from image units to canvas units with the new fit.
                    var anchorPoints = m_anchorPoints.FirstOrDefault(x => x.Tag.ToString().Equals(item.Key));
                    if (anchorPoints != null)
                    {
                        matrix.OffsetX = anchorPoints.NoZoomPoint.X * this.imageMatrixTransform.Value.M11 + (_canvas.ActualWidth - ZoomImage.Width * initImageScale) / 2;
                        matrix.OffsetY = anchorPoints.NoZoomPoint.Y * this.imageMatrixTransform.Value.M22 + (_canvas.ActualHeight - ZoomImage.Height * initImageScale) / 2;
                    }

                    try
                    {
                        if (cubicBezierPolygon == null)
                        {
                            throw new InvalidOperationException("ZoomGridCameraFilter.cs RefreshPoints cubicBezierPolygon is null");
                        }
                    }
                    catch (InvalidOperationException exception)
                    {
                        LogUtils.Error(exception);
                    }

                    if (cubicBezierPolygon != null)
                    {
                        var transforms = (cubicBezierPolygon.RenderTransform as System.Windows.Media.TransformGroup)?.Children;
                        foreach (var transform in transforms ?? Enumerable.Empty<Transform>())
                        {
                            if (transform != null && transform is MatrixTransform)
                            {
                                ((MatrixTransform)transform).Matrix = matrix;
                                var m = ((MatrixTransform)transform).Value;
                                // The polygon's first point is subtracted because the offset above
                                // places the polygon at its anchor 0. Without it, point 0 would be
                                // drawn twice as far.
                                m.OffsetX -= cubicBezierPolygon.PointCollection[0].X * matrix.M11;
                                m.OffsetY -= cubicBezierPolygon.PointCollection[0].Y * matrix.M22;
                                ((MatrixTransform)transform).Matrix = m;
                            }
                        }
                    }

                    // The thumbs of this polygon are the anchors with its id. Each one's thumb
                    // matrix gets the polygon's offset, and its Canvas position is set below.
                    var thumbs = m_anchorPoints.Where((AnchorPoint x) => (x.Tag.ToString().Equals(item.Key)));
                    if (thumbs.Any())
                    {
                        foreach (var thumb in thumbs)
                        {
                            // Only the offset is copied. The thumb matrix keeps its own scale
                            // terms, so thumbs keep their size while the polygon scales.
                            var matrix1 = thumb.Thumb.RenderTransform.Value;
                            matrix1.OffsetX = matrix.OffsetX;
                            matrix1.OffsetY = matrix.OffsetY;

                            var transforms = (thumb.Thumb.RenderTransform as TransformGroup)?.Children;
                            foreach (var transform in transforms ?? Enumerable.Empty<Transform>())
                            {
                                if (transform != null)
                                {
                                    if (transform is MatrixTransform mt)
                                    {
                                        mt.Matrix = matrix1;
                                    }
                                }
                            }
                            // Thumbs are placed by Canvas Left and Top minus the shared thumb
                            // offset, which is added back by their transform, and are centred on
                            // their own size.
                            Canvas.SetLeft(thumb.Thumb, thumb.NoZoomPoint.X * this.imageMatrixTransform.Value.M11 - matrix.OffsetX - thumb.Thumb.Width / 2 + (_canvas.ActualWidth - ZoomImage.Width * initImageScale) / 2);
                            Canvas.SetTop(thumb.Thumb, thumb.NoZoomPoint.Y * this.imageMatrixTransform.Value.M22 - matrix.OffsetY - thumb.Thumb.Height / 2 + (_canvas.ActualHeight - ZoomImage.Height * initImageScale) / 2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides both handles and both dashed lines together. Hidden lines keep their
        /// layout slot but are neither drawn nor hit-testable.
        /// </summary>
        private void SetBezierLineVisibility(bool isVisible)
        {
            if (isVisible)
            {
                m_BezierPoint1.IsVisibility = m_BezierPoint2.IsVisibility = true;
                m_BezierLine1.Visibility = m_BezierLine2.Visibility = Visibility.Visible;
            }
            else
            {
                m_BezierPoint1.IsVisibility = m_BezierPoint2.IsVisibility = false;
                m_BezierLine1.Visibility = m_BezierLine2.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Enables exactly one of the two Bezier items to match the current corner. It reads
        /// m_currentAnchorPoint, which Thumb_MouseRightButtonDown sets on the right press that
        /// opens the menu.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = (ContextMenu)sender;
            if (m_currentAnchorPoint.IsEnableBezier)
            {
                foreach (var item in contextMenu.Items)
                {
                    if (item is MenuItem menuItem)
                    {
                        var header = menuItem.Header?.ToString() ?? "";
                        // The menu items are found by their header text. These strings must match
                        // the headers set in AddContentMenu.
                        if (header.ToString().Equals("Enable Bezier"))
                        {
                            menuItem.IsEnabled = false;
                        }
                        else if (header.ToString().Equals("Disable Bezier"))
                        {
                            menuItem.IsEnabled = true;
                        }
                    }
                }
            }
            else
            {
                foreach (var item in contextMenu.Items)
                {
                    if (item is MenuItem menuItem)
                    {
                        var header = menuItem.Header?.ToString() ?? "";
                        if (header.ToString().Equals("Enable Bezier"))
                        {
                            menuItem.IsEnabled = true;
                        }
                        else if (header.ToString().Equals("Disable Bezier"))
                        {
                            menuItem.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a corner at the midpoint of the edge leaving the current corner, with its own
        /// thumb, menu and handlers. It keeps three lists in step: m_anchorPoints, PointCollection
        /// and ContrlPointCollection.
        /// </summary>
        private void Thumb_Add_Click(object sender, RoutedEventArgs e)
        {
            // Every anchor position is committed before reading X and Y for the midpoint.
            var indexOfBezierPoint = m_anchorPoints.IndexOf(m_currentAnchorPoint);
            var anchorPoints = m_anchorPoints.Where((AnchorPoint p) => p.Tag == m_currentAnchorPoint.Tag).ToList();
            int indexOfCurrent = anchorPoints.IndexOf(m_currentAnchorPoint);

            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            foreach (var point in m_anchorPoints)
            {
                point.UpdateLocation();
            }

            // Adding stops once the polygon has m_polygonMaxCount (20) corners.
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
            {
                return;
            }

            // The polygon id becomes the new anchor's Tag, so later filters by Tag include the new
            // corner.
            var imageGuid = m_currentpolygon.Tag.ToString();
            if (imageGuid == null)
            {
                return;
            }
            // Any corner but the last gets a new corner at the midpoint towards the next corner.
            // It is inserted right after the current corner, along with two control points at that
            // same point, so the new edge starts straight.
            if (indexOfCurrent >= 0 && indexOfCurrent < anchorPoints.Count - 1)
            {
                AnchorPoint anchorPoint = anchorPoints[indexOfCurrent];
                AnchorPoint anchorPoint2 = anchorPoints[indexOfCurrent + 1];
                AnchorPoint anchorPoint3 = new AnchorPoint((anchorPoint.X + anchorPoint2.X) / 2.0, (anchorPoint.Y + anchorPoint2.Y) / 2.0, AnchorPointType.None, imageGuid, m_currentAnchorPoint.Zindex);
                anchorPoint3.NoZoomPoint = new Point((anchorPoint.NoZoomPoint.X + anchorPoint2.NoZoomPoint.X) / 2.0, (anchorPoint.NoZoomPoint.Y + anchorPoint2.NoZoomPoint.Y) / 2.0);
                Thumb thumb2 = anchorPoint3.Draw();
                AddContentMenu(thumb2);
                thumb2.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb2.MouseMove += Thumb_Polygon_OnMouseMoveSetCursor;
                thumb2.DragDelta += Thumb_Polygon_DragDelta;
                thumb2.DragStarted += Thumb_DragStarted;
                thumb2.DragCompleted += Thumb_DragCompleted;
                _canvas.Children.Add(thumb2);
                // The new thumb joins the polygon's shared group, so later polygon drags and
                // resizes move it with the other thumbs.
                thumb2.RenderTransform = this.thumbTransformGroup;

                // indexOfBezierPoint is the position in the shared m_anchorPoints list. The new
                // anchor is placed there so that filtering by Tag keeps it in the same order as
                // PointCollection.
                m_anchorPoints.Insert(indexOfBezierPoint + 1, anchorPoint3);

                // Example: square (0,0), (100,0), (100,100), (0,100) and corner 1 give a new
                // corner (100,50) at index 2, with control entries inserted at 3 and 4.
                Point item2 = new Point((m_currentpolygon.PointCollection[indexOfCurrent].X + m_currentpolygon.PointCollection[indexOfCurrent + 1].X) / 2.0, (m_currentpolygon.PointCollection[indexOfCurrent].Y + m_currentpolygon.PointCollection[indexOfCurrent + 1].Y) / 2.0);
                m_currentpolygon.PointCollection.Insert(indexOfCurrent + 1, item2);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (indexOfCurrent + 1) - 1, item2);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (indexOfCurrent + 1), item2);
            }
            else if (indexOfCurrent == anchorPoints.Count - 1)
            {
                // The last corner's edge closes back to corner 0. Example: in the square, corner 3
                // gives (0,50), appended as corner 4. Control entries go in at 7 and 8, which
                // pushes corner 0's incoming entry to 9, so it is still the last entry.
                AnchorPoint anchorPoint4 = anchorPoints[indexOfCurrent];
                AnchorPoint anchorPoint5 = anchorPoints[0];
                AnchorPoint anchorPoint6 = new AnchorPoint((anchorPoint4.X + anchorPoint5.X) / 2.0, (anchorPoint4.Y + anchorPoint5.Y) / 2.0, AnchorPointType.None, imageGuid, m_currentAnchorPoint.Zindex);
                anchorPoint6.NoZoomPoint = new Point((anchorPoint4.NoZoomPoint.X + anchorPoint5.NoZoomPoint.X) / 2.0, (anchorPoint4.NoZoomPoint.Y + anchorPoint5.NoZoomPoint.Y) / 2.0);
                Thumb thumb3 = anchorPoint6.Draw();
                AddContentMenu(thumb3);
                thumb3.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb3.MouseMove += Thumb_Polygon_OnMouseMoveSetCursor;
                thumb3.DragDelta += Thumb_Polygon_DragDelta;
                thumb3.DragStarted += Thumb_DragStarted;
                thumb3.DragCompleted += Thumb_DragCompleted;
                _canvas.Children.Add(thumb3);
                thumb3.RenderTransform = this.thumbTransformGroup;

                // Inserted right after the current corner, which is the polygon's last, the new
                // anchor becomes this polygon's last anchor when filtered by Tag. This matches the
                // appended point.
                m_anchorPoints.Insert(indexOfBezierPoint + 1, anchorPoint6);

                Point item3 = new Point((m_currentpolygon.PointCollection[indexOfCurrent].X + m_currentpolygon.PointCollection[0].X) / 2.0, (m_currentpolygon.PointCollection[indexOfCurrent].Y + m_currentpolygon.PointCollection[0].Y) / 2.0);
                m_currentpolygon.PointCollection.Add(item3);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (indexOfCurrent + 1) - 1, item3);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (indexOfCurrent + 1), item3);
            }
            // Refresh redraws the polygon with the new corner and its two control points, which
            // both sit on that corner.
            m_currentpolygon.Refresh(_isCheckPoint: true);
        }

        private void Thumb_Polygon_OnMouseMoveSetCursor(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
            e.Handled = true;
        }

        /// <summary>
        /// Moves one corner by a thumb drag. It updates the anchor, its NoZoomPoint, the polygon
        /// point, both control points and, for a curved corner, the handles, then writes the
        /// four-corner margins into MarginSetting.
        /// </summary>
        private void Thumb_Polygon_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            // FirstOrDefault gives null for a thumb whose DataContext matches no Key. The drag
            // step is then logged and skipped.
            AnchorPoint anchorPoint = m_anchorPoints.Where((o) => o.Key == thumb.DataContext.ToString()).FirstOrDefault(); try
            {
                if (anchorPoint == null)
                {
                    throw new InvalidOperationException("ZoomGridCameraFilter.cs Thumb_Polygon_DragDelta anchorPoint is null");
                }
            }
            catch (InvalidOperationException exception)
            {
                LogUtils.Error(exception);
            }

            if (anchorPoint == null)
            {
                return;
            }

            var lst = m_anchorPoints.Where((p => p.Tag == anchorPoint.Tag)).ToList();
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[anchorPoint.Tag];
            var matrix = m_uiDictionary[anchorPoint.Tag].RenderTransform.Value;
            var index = lst.IndexOf(anchorPoint);
            matrix.Transform(new Point(e.HorizontalChange, e.VerticalChange));

            // The thumb delta is turned into a change of the anchor's X and Y. It is divided by
            // the polygon scale when that scale is above 1 and multiplied by it otherwise.
            // Example: M11 = 2 and a 10 px drag gives 5. M11 = 0.5 gives the same 5.
            var offsetX = matrix.M11 > 1 ? e.HorizontalChange / matrix.M11 : e.HorizontalChange * matrix.M11;
            var offsetY = matrix.M22 > 1 ? e.VerticalChange / matrix.M22 : e.VerticalChange * matrix.M22;
            
            anchorPoint.X +=  offsetX;
            anchorPoint.Y +=  offsetY;
            
            // The anchor is kept inside the control's ActualWidth × ActualHeight only while
            // panning is disabled. When clamped on an axis, that axis's offset is set to 0, so the
            // polygon corner stops together with the anchor.
            if (!IsMove)
            {
                if (anchorPoint.X < 0)
                {
                    anchorPoint.X = 0;
                    offsetX = 0;
                }
                else if (anchorPoint.X > (double)this.GetValue(ActualWidthProperty))
                {
                    anchorPoint.X = (double)this.GetValue(ActualWidthProperty);
                    offsetX = 0;
                }

                if (anchorPoint.Y < 0)
                {
                    anchorPoint.Y = 0;
                    offsetY = 0;
                }
                else if (anchorPoint.Y > (double)this.GetValue(ActualHeightProperty))
                {
                    anchorPoint.Y = (double)this.GetValue(ActualHeightProperty);
                    offsetY = 0;
                }
            }

            anchorPoint.Move();

            // NoZoomPoint stays in image pixel units, the base scale divided out, so RefreshPoints
            // can rebuild positions after a resize.
            anchorPoint.NoZoomPoint = new Point(offsetX / initImageScale + anchorPoint.NoZoomPoint.X, offsetY / initImageScale + anchorPoint.NoZoomPoint.Y);

            // PointCollection is in the polygon's local, unscaled space, so the offset is divided
            // by the polygon scale a second time.
            offsetX = offsetX / matrix.M11;
            // Example: M11 2 and a 10 px drag give offsetX 5 above, then 2.5 here. With
            // initImageScale 0.5, NoZoomPoint moved by 5 / 0.5 = 10.
            offsetY = offsetY / matrix.M22;

            // Point is a struct, so the indexer returns a copy. The changed copy is written back
            // so the collection sees it.
            var p = m_currentpolygon.PointCollection[index];
            p.X += offsetX;
            p.Y += offsetY;
            m_currentpolygon.PointCollection[index] = p;

            // Moving a corner moves both of its control points as well, so any curve keeps its
            // shape relative to the corner. Corner 0's incoming point is the last entry.
            if (index == 0)
            {
                m_currentpolygon.ContrlPointCollection[0] = new Point(m_currentpolygon.ContrlPointCollection[index].X + offsetX, m_currentpolygon.ContrlPointCollection[index].Y + offsetY);
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + offsetX, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + offsetY);
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point(m_currentpolygon.ContrlPointCollection[2 * index - 1].X + offsetX, m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + offsetY);
                m_currentpolygon.ContrlPointCollection[2 * index] = new Point(m_currentpolygon.ContrlPointCollection[2 * index].X + offsetX, m_currentpolygon.ContrlPointCollection[2 * index].Y + offsetY);
            }

            // The handles and dashed lines follow the corner only when this corner has a curve.
            if (anchorPoint.IsEnableBezier)
            {
                m_BezierPoint1.X += offsetX;
                m_BezierPoint1.Y += offsetY;
                m_BezierPoint2.X += offsetX;
                m_BezierPoint2.Y += offsetY;
                m_BezierLine1.X1 = m_BezierPoint1.X;
                m_BezierLine1.Y1 = m_BezierPoint1.Y;
                m_BezierLine1.X2 = anchorPoint.X;
                m_BezierLine1.Y2 = anchorPoint.Y;
                m_BezierLine2.X1 = m_BezierPoint2.X;
                m_BezierLine2.Y1 = m_BezierPoint2.Y;
                m_BezierLine2.X2 = anchorPoint.X;
                m_BezierLine2.Y2 = anchorPoint.Y;
                m_BezierPoint1.Move();
                m_BezierPoint2.Move();
            }
            // Refresh redraws the polygon after the corner and both of its control points have
            // moved.
            m_currentpolygon.Refresh(_isCheckPoint: true);

            // This assumes a four-corner polygon in order: top-left, top-right, bottom-right,
            // bottom-left. Right and bottom margins are measured from the control's actual width
            // and height. Example: width 640 and corner 1 at X 600 gives HorizontalRightTopX_Px
            // 40. A polygon with fewer than 4 corners throws here.
            if (MarginSetting != null)
            {
                Point p1 = m_currentpolygon.PointCollection[0];
                MarginSetting.HorizontalLeftTopX_Px = p1.X;
                MarginSetting.VerticalLeftTopY_Px = p1.Y;

                Point p2 = m_currentpolygon.PointCollection[1];
                MarginSetting.HorizontalRightTopX_Px = (double)this.GetValue(ActualWidthProperty) - p2.X;
                MarginSetting.VerticalRightTopY_Px = p2.Y;

                Point p3 = m_currentpolygon.PointCollection[2];
                MarginSetting.HorizontalRightBottomX_Px = (double)this.GetValue(ActualWidthProperty) - p3.X;
                MarginSetting.VerticalRightBottomY_Px = (double)this.GetValue(ActualHeightProperty) - p3.Y;

                Point p4 = m_currentpolygon.PointCollection[3];
                MarginSetting.HorizontalLeftBottomX_Px = p4.X;
                MarginSetting.VerticalLeftBottomY_Px = (double)this.GetValue(ActualHeightProperty) - p4.Y;
            }
            e.Handled = true;
        }

        /// <summary>
        /// The margin model is unsubscribed for the whole drag. Otherwise the margins written in
        /// Thumb_Polygon_DragDelta would fire MarginSetting_PropertyChanged and move the corner a
        /// second time. Thumb_DragCompleted subscribes it again.
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (MarginSetting != null)
            {
                MarginSetting.PropertyChanged -= MarginSetting_PropertyChanged;
            }
            var anchorPoint = (Thumb)sender;
            // The pressed corner commits its location through UpdateLocation before the first
            // DragDelta. Single requires exactly one anchor with the thumb's key.
            m_anchorPoints.Where((o) => o.Key == anchorPoint.DataContext.ToString()).Single<AnchorPoint>().UpdateLocation();

            e.Handled = true;
        }

        /// <summary>
        /// This is the counterpart of Thumb_DragStarted and restores the margin model subscription.
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (MarginSetting != null)
            {
                MarginSetting.PropertyChanged += MarginSetting_PropertyChanged;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Removes the corner last chosen by a right press. It uses m_currentpolygon as that
        /// corner's polygon, as set by Thumb_MouseRightButtonDown.
        /// </summary>
        private void Thumb_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (m_currentAnchorPoint != null)
            {
                // index is the corner's position within its own polygon, not within
                // m_anchorPoints. That is also its position in PointCollection.
                var lst = m_anchorPoints.Where((p => p.Tag == m_currentAnchorPoint.Tag)).ToList();
                int index = lst.IndexOf(m_currentAnchorPoint);
                // A polygon never drops below m_polygonMinCount (3) corners. At the limit, Remove
                // does nothing.
                if (m_currentpolygon.PointCollection.Count > m_polygonMinCount)
                {
                    // The thumb leaves the canvas and the anchor leaves the list before the point
                    // and control points are removed. index was taken before the anchor was
                    // removed.
                    _canvas.Children.Remove(m_currentAnchorPoint.Thumb);
                    m_anchorPoints.Remove(m_currentAnchorPoint);
                    m_currentpolygon.PointCollection.RemoveAt(index);
                    // Remove the outgoing control point 2*index first. The incoming one
                    // (2*index-1) sits before it, so its index is unchanged after the first
                    // removal. For corner 0 the incoming point is the last entry instead. Example
                    // with 4 corners, index 2: remove entry 4, then entry 3, which leaves 6
                    // entries.
                    m_currentpolygon.ContrlPointCollection.RemoveAt(2 * index);
                    if (index == 0)
                    {
                        m_currentpolygon.ContrlPointCollection.RemoveAt(m_currentpolygon.ContrlPointCollection.Count - 1);
                    }
                    else
                    {
                        m_currentpolygon.ContrlPointCollection.RemoveAt(2 * index - 1);
                    }
                    // The handles may still show this corner's curve, so they are hidden.
                    SetBezierLineVisibility(false);
                    m_currentpolygon.Refresh(_isCheckPoint: true);
                }
            }
        }

        /// <summary>
        /// Straightens the right-pressed corner. Example with a square: corner 0 sets entries 0 and
        /// 7 to its point, and corner 2 sets entries 4 and 3.
        /// </summary>
        private void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
        {
            m_currentAnchorPoint.IsEnableBezier = false;
            var lst = m_anchorPoints.Where((p => p.Tag == m_currentAnchorPoint.Tag)).ToList();
            int index = lst.IndexOf(m_currentAnchorPoint);

            var point = m_currentpolygon.PointCollection[index];
            // Disabling a curve collapses both neighbouring control points onto the corner, which
            // makes both edges at this corner straight again.
            m_currentpolygon.ContrlPointCollection[2 * index] = point;
            if (index == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = point;
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * index - 1] = point;
            }
            m_currentpolygon.Refresh(_isCheckPoint: true);
            SetBezierLineVisibility(false);
        }

        /// <summary>
        /// Turns on the curve for the right-pressed corner. Its two control points move to the
        /// points GetNearestBezierPoints gives, and the handles and dashed lines are shown there.
        /// </summary>
        private void Thumb_EnbaleBezier_Click(object sender, RoutedEventArgs e)
        {
            m_currentAnchorPoint.IsEnableBezier = true;
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            var lst = m_anchorPoints.Where((p => p.Tag == m_currentAnchorPoint.Tag)).ToList();
            int index = lst.IndexOf(m_currentAnchorPoint);

            // Control points are relative to the polygon's Canvas position while the handles are
            // in canvas coordinates, so left and top are added to the handles.
            double left = Canvas.GetLeft(m_currentpolygon);
            double top = Canvas.GetTop(m_currentpolygon);

            //リセット Zindex
            Panel.SetZIndex(m_BezierLine1, index + 1);
            Panel.SetZIndex(m_BezierLine2, index + 1);
            // Enabling a curve starts the handles at the points that GetNearestBezierPoints
            // returns for this corner. The first point becomes the outgoing control point and the
            // last becomes the incoming one.
            var points = m_currentpolygon.GetNearestBezierPoints(m_currentpolygon.PointCollection[index]);
            m_BezierPoint1.X = points.FirstOrDefault().X + left;
            m_BezierPoint1.Y = points.FirstOrDefault().Y + top;
            m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
            m_BezierPoint1.Tag = m_currentAnchorPoint.Key;

            m_BezierPoint2.X = points.LastOrDefault().X + left;
            m_BezierPoint2.Y = points.LastOrDefault().Y + top;
            m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
            m_BezierPoint2.Tag = m_currentAnchorPoint.Key;

            // The control entries take the points without left and top, because the collection is
            // stored relative to the polygon.
            m_currentpolygon.ContrlPointCollection[2 * index] = points.FirstOrDefault();
            if (index == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = points.LastOrDefault();
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * index - 1] = points.LastOrDefault();
            }

            m_BezierLine1.X1 = m_BezierPoint1.X;
            m_BezierLine1.Y1 = m_BezierPoint1.Y;
            m_BezierLine1.X2 = m_currentAnchorPoint.X;
            m_BezierLine1.Y2 = m_currentAnchorPoint.Y;
            m_BezierLine2.X1 = m_BezierPoint2.X;
            m_BezierLine2.Y1 = m_BezierPoint2.Y;
            m_BezierLine2.X2 = m_currentAnchorPoint.X;
            m_BezierLine2.Y2 = m_currentAnchorPoint.Y;

            m_BezierPoint1.IsSelected = false;
            m_BezierPoint2.IsSelected = false;
            m_BezierPoint1.Move();
            m_BezierPoint2.Move();
            SetBezierLineVisibility(true);
        }

        /// <summary>
        /// Selects or deselects a mask by id; an unknown id changes nothing. Only the given mask's
        /// thumbs stay visible, and they are raised with the mask when isEnable is true. The
        /// element type decides how the outline is drawn.
        /// </summary>
        public void SetMaskSelected(string guid, bool isEnable)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                foreach (var poly in m_uiDictionary)
                {
                    // All masks and thumbs go back to ZIndex 1. Only the selected polygon and its
                    // thumbs are raised to 2.
                    Panel.SetZIndex(poly.Value, 1);
                }
                var item = m_uiDictionary[guid];
                foreach (var point in m_anchorPoints)
                {
                    Panel.SetZIndex(point.Thumb, 1);
                    if (point.Tag == guid)
                    {
                        if (isEnable)
                        {
                            point.IsVisibility = true;
                            Panel.SetZIndex(point.Thumb, 2);
                            Panel.SetZIndex(item, 2);
                        }
                        else
                        {
                            point.IsVisibility = false;
                        }
                    }
                    else
                    {
                        point.IsVisibility = false;
                    }
                }

                // left and top are the element's Canvas position. The frame is placed there at the
                // end of the method.
                var left = Canvas.GetLeft(item);
                var top = Canvas.GetTop(item);
                if (item is Image)
                {
                    var image = item as Image;

                    try
                    {
                        if (image == null)
                        {
                            throw new InvalidOperationException("ZoomGridCameraFilter.cs SetMaskSelected image is null");
                        }
                    }
                    catch (InvalidOperationException exception)
                    {
                        LogUtils.Error(exception);
                    }

                    if (image != null)
                    {
                        // The frame sits outside the image by the stroke width. Example: a 100 ×
                        // 50 image gives a 104 × 54 frame moved 2 up and 2 left.
                        left -= m_borderThickness;
                        top -= m_borderThickness;
                        m_currentBorder.Width = image.Width + 2 * m_borderThickness;
                        m_currentBorder.Height = image.Height + 2 * m_borderThickness;
                        m_currentBorder.Fill = Brushes.Transparent;
                        m_currentBorder.StrokeThickness = m_borderThickness;
                        m_currentBorder.Stroke = m_BorderColorBrush;
                        m_currentBorder.Tag = guid;
                        if (isEnable)
                        {
                            m_currentBorder.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            m_currentBorder.Visibility = Visibility.Hidden;
                        }
                        m_currentBorder.StrokeDashArray = null;
                        m_currentBorder.IsHitTestVisible = false;
                        SetPolygonUnselected(null);
                    }
                }
                else if (item is Ellipse)
                {
                    // For an ellipse the frame matches its size with no outset and is dashed,
                    // while the image frame is solid.
                    var elip = (Ellipse)item;
                    m_currentBorder.Width = elip.Width;
                    m_currentBorder.Height = elip.Height;
                    m_currentBorder.Fill = Brushes.Transparent;
                    m_currentBorder.StrokeThickness = m_borderThickness;
                    m_currentBorder.Stroke = m_BorderColorBrush;
                    m_currentBorder.Tag = guid;
                    if (isEnable)
                    {
                        m_currentBorder.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        m_currentBorder.Visibility = Visibility.Hidden;
                    }
                    m_currentBorder.StrokeDashArray = new DoubleCollection() { 2 };
                    m_currentBorder.IsHitTestVisible = false;
                    SetPolygonUnselected(null);
                }
                else if (item is CubicBezierPolygon)
                {
                    var polygon = (CubicBezierPolygon)item;
                    // The selected polygon's outline is kept at 2 px on screen. All other polygons
                    // get thickness 0.
                    polygon.StrokeThickness = 2 / polygon.RenderTransform.Value.M11;
                    // The separate frame is not used for polygons. SetPolygonUnselected then
                    // clears the outline of every other polygon.
                    m_currentBorder.StrokeThickness = 0;
                    SetPolygonUnselected(polygon);
                }
                SetBezierLineVisibility(false);
                Canvas.SetLeft(m_currentBorder, left);
                Canvas.SetTop(m_currentBorder, top);
            }
        }

        /// <summary>
        /// Passing null clears the outline of every polygon on the canvas. Every anchor is also
        /// deselected.
        /// </summary>
        private void SetPolygonUnselected(CubicBezierPolygon polygon)
        {
            foreach (var child in _canvas.Children)
            {
                if (child is CubicBezierPolygon && child != polygon)
                {
                    ((CubicBezierPolygon)child).StrokeThickness = 0;
                }
            }

            foreach (var anchorPoint in m_anchorPoints)
            {
                anchorPoint.IsSelected = false;
            }
        }

        /// <summary>
        /// Adds the four-item corner menu: ADD, Remove, Enable Bezier and Disable Bezier. Disable
        /// starts disabled, and ContextMenu_Opened sets both Bezier items each time the menu opens.
        /// </summary>
        private void AddContentMenu(Thumb m_thumb)
        {
            m_thumb.ContextMenu = new ContextMenu();
            m_thumb.ContextMenu.Opened += new RoutedEventHandler(this.ContextMenu_Opened);
            m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;

            var guid = m_thumb.Tag.ToString();
            if (guid != null)
            {
                // Side effect: thumbTransformGroup is pointed at the thumb's polygon group.
                // Thumb_Add_Click then uses it for the new thumb.
                this.thumbTransformGroup = this.m_thumbUiDictionary[guid];
            }

            MenuItem header = new MenuItem();
            header.Header = "ADD";
            header.Click += Thumb_Add_Click;
            m_thumb.ContextMenu.Items.Add(header);

            MenuItem header2 = new MenuItem();
            header2.Header = "Remove";
            header2.Click += Thumb_Remove_Click;
            m_thumb.ContextMenu.Items.Add(header2);

            MenuItem header4 = new MenuItem();
            header4.Header = "Enable Bezier";
            header4.Click += Thumb_EnbaleBezier_Click;
            m_thumb.ContextMenu.Items.Add(header4);

            MenuItem header3 = new MenuItem();
            header3.Header = "Disable Bezier";
            header3.Click += Thumb_DisableBezier_Click;
            header3.IsEnabled = false;
            m_thumb.ContextMenu.Items.Add(header3);
        }

        /// <summary>
        /// Returns one polygon's corners in image pixels. The dictionary indexer throws
        /// KeyNotFoundException for an id that was never added.
        /// </summary>
        public List<Point> GetPointImagePostion(string guid)
        {
            var lstPoint = new List<Point>();
            var lstAnchorPonnt = m_anchorPoints.Where(x => x.Tag == guid);
            var item = m_uiDictionary[guid];
            var CubData = item as CubicBezierPolygon;
            try
            {
                if (CubData == null)
                {
                    throw new InvalidOperationException("ZoomGridCameraFilter.cs GetPointImagePostion CubData is null");
                }
            }
            catch (InvalidOperationException exception)
            {
                LogUtils.Error(exception);
            }

            if (CubData != null)
            {
                var matrix = CubData.RenderTransform.Value;
            }
            // Returns the corners in image units, in m_anchorPoints order for this id.
            foreach (var point in lstAnchorPonnt)
            {
                lstPoint.Add(new Point(point.NoZoomPoint.X, point.NoZoomPoint.Y));
            }
            return lstPoint;
        }

        /// <summary>
        /// Example: canvas 800 wide, image 1000 wide and base 0.5 give an offset of (800 − 500) / 2
        /// = 150, so image X 200 maps to 250.
        /// </summary>
        public Point ImageToCanvasPointPostion(Point point)
        {
            // Image pixels are mapped to canvas coordinates with the base scale and the centring
            // offset. The last two terms cancel while m_borderThickness is 2.
            point.X = point.X * initImageScale + ((this._canvas.ActualWidth - ZoomImage.Width * initImageScale) / 2) + m_borderThickness - 2;
            point.Y = point.Y * initImageScale + ((this._canvas.ActualHeight - ZoomImage.Height * initImageScale) / 2) + m_borderThickness - 2;
            return point;
        }
        #endregion

        #region member variable
        /// <summary>
        /// True from a left press on the image until its release. image_MouseMove pans only while
        /// it is set.
        /// </summary>
        private bool image_IsDragging = false;
        /// <summary>
        /// Same flag for a whole-polygon drag, set by cubicBezierPolygon_MouseLeftButtonDown and
        /// cleared on release.
        /// </summary>
        private bool cubicBezierPolygon_IsDragging = false;
        /// <summary>
        /// Both start points are relative to this control and move to the latest position after
        /// each step, so each move applies only the change since the previous event.
        /// </summary>
        private Point image_DragStartPoint;
        private Point cubicBezierPolygon_DragStartPoint;

        /// <summary>
        /// Current base fit scale in canvas units per image pixel, set by InitializeZoom. It stays
        /// 0 until the first fit with an image.
        /// </summary>
        private double initImageScale;
        /// <summary>
        /// One over the first base scale, set once by SetPoint. RefreshPoints uses it to grow the
        /// dots with the base scale.
        /// </summary>
        private double initPointsScale;
        /// <summary>
        /// First nonzero base scale, set once. Polygons are drawn at initImageScale / initScale,
        /// and their points are read against it.
        /// </summary>
        private double initScale;
        /// <summary>
        /// Base scale before the latest fit. RefreshPoints rescales by the difference between it
        /// and initImageScale.
        /// </summary>
        private double lastInitImageScale;

        /// <summary>
        /// Defaults of MinScale and MaxScale, in slider units.
        /// </summary>
        private const double MIN_SCALE = 0.0;
        private const double MAX_SCALE = 500.0;

        private TransformGroup canvasTransformGroup;
        private MatrixTransform canvasMatrixTransform;

        private TransformGroup imageTransformGroup;
        private MatrixTransform imageMatrixTransform;

        private Canvas _canvas;
        private Image _image;
        private bool isFirst = false;

        /// <summary>
        /// Dots drawn by SetPoint, kept so the next SetPoint can remove them and RefreshPoints can
        /// reposition them.
        /// </summary>
        private List<Ellipse> canvasChildItem;

        //Polygon Object - START
        private AnchorPoint? m_currentAnchorPoint = null;
        // 曲線
        private Line m_BezierLine1;
        private Line m_BezierLine2;
        /// <summary>
        /// Polygon of the corner last pressed or right-pressed. The menu and handle handlers read
        /// it.
        /// </summary>
        private CubicBezierPolygon m_currentpolygon = null;
        /// <summary>
        /// Group given to the next thumb added by Thumb_Add_Click. AddContentMenu sets it.
        /// </summary>
        private TransformGroup? thumbTransformGroup = null;

        /// <summary>
        /// Only assigning a new collection schedules SetPoint. The callback does not subscribe to
        /// CollectionChanged, so items added to the same collection are not drawn until the
        /// property is set again.
        /// </summary>
        public static readonly DependencyProperty PointsControlProperty = DependencyProperty.Register(
        "PointsControl", typeof(ObservableCollection<Point>), typeof(ZoomGridCameraFilter), new PropertyMetadata(null, pointsPropertyChangedCallback));
        public ObservableCollection<Point> PointsControl
        {
            get => (ObservableCollection<Point>)GetValue(PointsControlProperty);
            set => SetValue(PointsControlProperty, value);
        }

        private static void pointsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // SetPoint is deferred to Render priority so the canvas has its size and the image
            // scale is set when the points are placed.
            d.Dispatcher.BeginInvoke(new Action(() => { (d as ZoomGridCameraFilter)?.SetPoint(); }), DispatcherPriority.Render);
        }

        /// <summary>
        /// ZoomImage has no change callback. The image picks it up through the constructor's
        /// binding, and the base fit is recomputed only in canvas_SizeChanged.
        /// </summary>
        public static readonly DependencyProperty ZoomImageProperty = DependencyProperty.Register(
        "ZoomImage", typeof(System.Windows.Media.ImageSource), typeof(ZoomGridCameraFilter), new PropertyMetadata(null));
        public ImageSource ZoomImage
        {
            get => (ImageSource)GetValue(ZoomImageProperty);
            set => SetValue(ZoomImageProperty, value);
        }

        /// <summary>
        /// Two-way by default, so a bound slider drives the zoom through
        /// sliderValuePropertyChangedCallback and also receives the values written by the wheel
        /// handler and RefreshPoints.
        /// </summary>
        public static readonly DependencyProperty SliderValueProperty = DependencyProperty.Register(
        "SliderValue", typeof(double), typeof(ZoomGridCameraFilter), new FrameworkPropertyMetadata(0.0, sliderValuePropertyChangedCallback) { BindsTwoWayByDefault = true });
        public double SliderValue
        {
            get => (double)GetValue(SliderValueProperty);
            set => SetValue(SliderValueProperty, value);
        }

        /// <summary>
        /// Sliderの値変更時
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void sliderValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ZoomGridCameraFilter control)
            {
                return;
            }

            // Values the control set itself, where SliderValue equals sliderValue, are skipped to
            // avoid applying the zoom twice. Values below 100 are ignored.
            if (control.SliderValue != control.sliderValue && control.SliderValue.ToInt() >= 100)
            {
                // The change in slider value is converted back into a relative scale step.
                // Example: ZoomIncrement 0.1, tick 1, M11 1.0, slider 100 → 101 gives (1*0.1 +
                // 1.0)/1.0 = 1.1.
                var scale = (((double)e.NewValue - control.sliderValue) / control.SliderTickFrequency * control.ZoomIncrement + control.canvasMatrixTransform.Value.M11) / control.canvasMatrixTransform.Value.M11;
                // The backing field is synced before the zoom, so the next wheel step starts from
                // this slider value.
                control.sliderValue = control.SliderValue;

                // Slider zoom centres on the middle of the canvas. Wheel zoom centres on the
                // mouse.
                control.DoAdaptiveCenterMatrix(new Point(control._canvas.ActualWidth / 2, control._canvas.ActualHeight / 2), scale);
            }
        }

        /// <summary>
        /// MinScale and MaxScale bound the slider value in image_MouseWheel, not the matrix scale.
        /// 100 is the unzoomed value.
        /// </summary>
        public static readonly DependencyProperty MinScaleProperty = DependencyProperty.Register(
        "MinScale", typeof(double), typeof(ZoomGridCameraFilter), new PropertyMetadata(MIN_SCALE));
        public double MinScale
        {
            get => (double)GetValue(MinScaleProperty);
            set => SetValue(MinScaleProperty, value);
        }

        public static readonly DependencyProperty MaxScaleProperty = DependencyProperty.Register(
        "MaxScale", typeof(double), typeof(ZoomGridCameraFilter), new PropertyMetadata(MAX_SCALE));
        public double MaxScale
        {
            get => (double)GetValue(MaxScaleProperty);
            set => SetValue(MaxScaleProperty, value);
        }

        /// <summary>
        /// The slider step for one wheel notch. ZoomIncrement is derived from it only once, in the
        /// constructor, so a later change alters the slider step but not ZoomIncrement.
        /// </summary>
        public static readonly DependencyProperty SliderTickFrequencyProperty = DependencyProperty.Register(
        "SliderTickFrequency", typeof(int), typeof(ZoomGridCameraFilter), new PropertyMetadata(1));
        public int SliderTickFrequency
        {
            get => (int)GetValue(SliderTickFrequencyProperty);
            set => SetValue(SliderTickFrequencyProperty, value);
        }

        /// <summary>
        /// Assigning a collection adds its polygons through the change callback. Later Add, Remove
        /// and Reset on that collection reach BezierPolygons_CollectionChanged.
        /// </summary>
        public static readonly DependencyProperty BezierPolygonsProperty = DependencyProperty.Register(
        "BezierPolygons", typeof(ObservableCollection<CubicBezierPolygon>), typeof(ZoomGridCameraFilter), new PropertyMetadata(null, polygonPointsZoomGridPropertyChangedCallback));
        public ObservableCollection<CubicBezierPolygon> BezierPolygons
        {
            get => (ObservableCollection<CubicBezierPolygon>)GetValue(BezierPolygonsProperty);
            set => SetValue(BezierPolygonsProperty, value);
        }

        /// <summary>
        /// The old collection is unsubscribed, and its polygons are taken off the canvas through a
        /// synthetic Remove event.
        /// </summary>
        private static void polygonPointsZoomGridPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ZoomGridCameraFilter oldControl && e.OldValue is ObservableCollection<CubicBezierPolygon> oldPolygons)
            {
                oldPolygons.CollectionChanged -= oldControl.BezierPolygons_CollectionChanged;
                oldControl.BezierPolygons_CollectionChanged(oldPolygons, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldPolygons.ToList()));
            }
            if (d is ZoomGridCameraFilter control && control.BezierPolygons != null)
            {
                // The new collection is subscribed and the polygons it already holds are added.
                control.BezierPolygons.CollectionChanged += control.BezierPolygons_CollectionChanged;
                control.BezierPolygons_CollectionChanged(control.BezierPolygons, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, control.BezierPolygons.ToList()));
            }
        }

        /// <summary>
        /// Handles Add, Remove and Reset. Replace and Move match no case and change nothing.
        /// </summary>
        private void BezierPolygons_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    try
                    {
                        if (e.NewItems == null)
                        {
                            throw new InvalidOperationException("ZoomGridCameraFilter.cs BezierPolygons_CollectionChanged e.NewItems is null");
                        }
                    }
                    catch (InvalidOperationException exception)
                    {
                        LogUtils.Error(exception);
                    }

                    if (e.NewItems != null)
                    {
                        foreach (CubicBezierPolygon newPolygon in e.NewItems)
                        {
                            Panel.SetZIndex(newPolygon, 1);
                            // The polygon's Tag is its id. It keys m_uiDictionary,
                            // m_thumbUiDictionary and each anchor's Tag. Adding an id that is
                            // already present makes the Dictionary.Add calls below throw.
                            var guid = newPolygon.Tag.ToString();
                            if (guid != null)
                            {
                                // With IsMove true, the polygon can be selected, dragged whole and
                                // wheel-zoomed over. With IsMove false none of these handlers are
                                // attached.
                                if (IsMove)
                                {
                                    newPolygon.PreviewMouseLeftButtonDown -= cubicBezierPolygon_PreviewMouseLeftButtonDown;
                                    newPolygon.PreviewMouseLeftButtonDown += cubicBezierPolygon_PreviewMouseLeftButtonDown;
                                    newPolygon.MouseWheel -= image_MouseWheel;
                                    newPolygon.MouseWheel += image_MouseWheel;
                                    newPolygon.MouseLeftButtonDown -= cubicBezierPolygon_MouseLeftButtonDown;
                                    newPolygon.MouseLeftButtonDown += cubicBezierPolygon_MouseLeftButtonDown;
                                    newPolygon.MouseLeftButtonUp -= cubicBezierPolygon_MouseLeftButtonUp;
                                    newPolygon.MouseLeftButtonUp += cubicBezierPolygon_MouseLeftButtonUp;
                                    newPolygon.MouseMove -= cubicBezierPolygon_MouseMove;
                                    newPolygon.MouseMove += cubicBezierPolygon_MouseMove;
                                }

                                // The polygon joins the canvas at Canvas position 0,0, so left and
                                // top below are 0 and its points are read as canvas positions.
                                this._canvas.Children.Add(newPolygon);
                                Canvas.SetLeft(newPolygon, 0);
                                Canvas.SetTop(newPolygon, 0);

                                double left = Canvas.GetLeft(newPolygon);
                                double top = Canvas.GetTop(newPolygon);

                                var thumbTransformGroup = new TransformGroup { };
                                var thumbMatrixTransform = new MatrixTransform { };
                                thumbTransformGroup.Children.Add(thumbMatrixTransform);
                                this.m_thumbUiDictionary.Add(guid, thumbTransformGroup);

                                foreach (Point point in newPolygon.PointCollection)
                                {
                                    // Anchors are placed in canvas units at the current base scale
                                    // relative to the first. NoZoomPoint then removes the centring
                                    // offset and the base scale to get image units.
                                    var anchor = new AnchorPoint((left + point.X) * initImageScale/initScale, (top + point.Y)* initImageScale / initScale, AnchorPointType.None);
                                    anchor.Tag = guid;

                                    if (this.ZoomImage != null)
                                    {
                                        anchor.NoZoomPoint = new Point((anchor.X - (this._canvas.ActualWidth - ZoomImage.Width * initImageScale) / 2) / initImageScale, (anchor.Y - (this._canvas.ActualHeight - ZoomImage.Height * initImageScale) / 2) /initImageScale);
                                    }
                                    m_anchorPoints.Add(anchor);
                                }

                                for (int i = 0; i < newPolygon.PointCollection.Count; i++)
                                {
                                    newPolygon.PointCollection[i] = new Point(newPolygon.PointCollection[i].X , newPolygon.PointCollection[i].Y );
                                }

                                // Each polygon gets its own TransformGroup with one
                                // MatrixTransform. Code elsewhere finds that MatrixTransform by
                                // scanning the group's children.
                                var transformGroup = new TransformGroup { };
                                var matrixTransform = new MatrixTransform { };
                                Matrix matrix = transformGroup.Value;
                                // The polygon is drawn at its points scaled by initImageScale /
                                // initScale. InitPolygonScale keeps this ratio per unit of base
                                // scale for later resizes.
                                matrix.M11 = initImageScale / initScale;
                                matrix.M22 = initImageScale / initScale;
                                matrixTransform.Matrix = matrix;
                                newPolygon.RenderTransform = transformGroup;
                                transformGroup.Children.Add(matrixTransform);
                                newPolygon.InitPolygonScale = matrix.M11 / initImageScale;
                                        
                                // Control points start on the corners: corner 0 at entry 0 and the
                                // last entry, corner i at 2i − 1 and 2i. Example: a triangle P0,
                                // P1, P2 gives P0, P1, P1, P2, P2, P0, six entries, so every edge
                                // starts straight.
                                newPolygon.ContrlPointCollection = new ObservableCollection<Point>();
                                newPolygon.ContrlPointCollection.Add(newPolygon.PointCollection[0]);
                                for (int i = 1; i < newPolygon.PointCollection.Count; i++)
                                {
                                    for (int j = 0; j < 2; j++)
                                    {
                                        newPolygon.ContrlPointCollection.Add(newPolygon.PointCollection[i]);
                                    }
                                }
                                newPolygon.ContrlPointCollection.Add(newPolygon.PointCollection[0]);

                                foreach (AnchorPoint anchorPoint in m_anchorPoints.Where(c => c.Tag == guid).ToList())
                                {
                                    // Each corner gets a thumb from Draw. Thumbs start hidden, and
                                    // SetMaskSelected shows them when their polygon is selected.
                                    var thumb = anchorPoint.Draw();
                                    // All thumbs of one polygon share one TransformGroup. Moving
                                    // the polygon therefore moves all of its thumbs at once.
                                    thumb.RenderTransform = thumbTransformGroup;
                                    thumb.Visibility = Visibility.Hidden;
                                    thumb.Tag = guid;
                                    Panel.SetZIndex(thumb, 1);
                                    thumb.MouseRightButtonDown -= Thumb_MouseRightButtonDown;
                                    thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                                    thumb.PreviewMouseLeftButtonDown -= Thumb_MouseLeftButtonDown;
                                    thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                                    // IsShowMenu and IsDragDrop are read here once per polygon, so
                                    // changing them later does not affect thumbs already added.
                                    if (IsShowMenu)
                                    {
                                        AddContentMenu(thumb);
                                    }

                                    if (IsDragDrop)
                                    {
                                        thumb.MouseMove -= Thumb_Polygon_OnMouseMoveSetCursor;
                                        thumb.MouseMove += Thumb_Polygon_OnMouseMoveSetCursor;
                                        thumb.DragDelta -= Thumb_Polygon_DragDelta;
                                        thumb.DragDelta += Thumb_Polygon_DragDelta;
                                    }

                                    thumb.DragStarted -= Thumb_DragStarted;
                                    thumb.DragStarted += Thumb_DragStarted;
                                    thumb.DragCompleted -= Thumb_DragCompleted;
                                    thumb.DragCompleted += Thumb_DragCompleted;
                                    _canvas.Children.Add(thumb);
                                }
                                // The polygon is registered after its thumbs exist and before
                                // SetMaskSelected runs, because SetMaskSelected ignores ids not
                                // yet in m_uiDictionary.
                                m_uiDictionary.Add(guid, newPolygon);
                                if (IsShowBorder)
                                {
                                    SetMaskSelected(guid, true);
                                }
                            }
                        }
                    }

                    break;

                // Each removed polygon is unhooked, its anchors and thumbs are removed and its
                // dictionary entries deleted. The shared handles are hidden as well.
                case NotifyCollectionChangedAction.Remove:
                    try
                    {
                        if (e.OldItems == null)
                        {
                            throw new InvalidOperationException("ZoomGridCameraFilter.cs BezierPolygons_CollectionChanged e.OldItems is null");
                        }
                    }
                    catch (InvalidOperationException exception)
                    {
                        LogUtils.Error(exception);
                    }

                    if (e.OldItems != null)
                    {
                        foreach (CubicBezierPolygon removedPolygon in e.OldItems)
                        {
                            var guid = removedPolygon.Tag.ToString();
                            if (guid != null)
                            {
                                SetBezierLineVisibility(false);
                                removedPolygon.MouseWheel -= image_MouseWheel;
                                removedPolygon.MouseLeftButtonDown -= cubicBezierPolygon_MouseLeftButtonDown;
                                removedPolygon.MouseLeftButtonUp -= cubicBezierPolygon_MouseLeftButtonUp;
                                removedPolygon.MouseMove -= cubicBezierPolygon_MouseMove;
                                foreach (AnchorPoint anchorPoint in m_anchorPoints.Where(c => (c.Tag == removedPolygon.Tag.ToString())).ToList())
                                {
                                    anchorPoint.Thumb.Visibility = Visibility.Hidden;
                                    anchorPoint.Thumb.MouseRightButtonDown -= Thumb_MouseRightButtonDown;
                                    anchorPoint.Thumb.PreviewMouseLeftButtonDown -= Thumb_MouseLeftButtonDown;
                                    anchorPoint.Thumb.MouseMove -= Thumb_Polygon_OnMouseMoveSetCursor;
                                    anchorPoint.Thumb.DragDelta -= Thumb_Polygon_DragDelta;
                                    anchorPoint.Thumb.DragStarted -= Thumb_DragStarted;
                                    anchorPoint.Thumb.DragCompleted -= Thumb_DragCompleted;
                                    // The key is the same for every anchor of this polygon, so
                                    // only the first call removes anything.
                                    m_thumbUiDictionary.Remove(anchorPoint.Tag.ToString());
                                    _canvas.Children.Remove(anchorPoint.Thumb);
                                    m_anchorPoints.Remove(anchorPoint);
                                }
                                m_uiDictionary.Remove(guid);
                                _canvas.Children.Remove(removedPolygon);
                            }
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Reset:
                    // A Reset carries no OldItems, so the control removes every polygon it still
                    // has registered, using its own dictionary.
                    BezierPolygons_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, m_uiDictionary.Values.OfType<CubicBezierPolygon>().ToList()));
                    break;
            }
        }

        /// <summary>
        /// IsMove is read when the image loads, when polygons are added and in
        /// Thumb_Polygon_DragDelta. It has no change callback.
        /// </summary>
        public static readonly DependencyProperty IsMoveProperty = DependencyProperty.Register(
        "IsMove", typeof(bool), typeof(ZoomGridCameraFilter), new PropertyMetadata(true));
        public bool IsMove
        {
            get => (bool)GetValue(IsMoveProperty);
            set => SetValue(IsMoveProperty, value);
        }

        /// <summary>
        /// IsDragDrop is read only when a polygon is added, to decide whether its corner thumbs get
        /// drag handlers.
        /// </summary>
        public static readonly DependencyProperty IsDragDropProperty = DependencyProperty.Register(
        "IsDragDrop", typeof(bool), typeof(ZoomGridCameraFilter), new PropertyMetadata(true));
        public bool IsDragDrop
        {
            get => (bool)GetValue(IsDragDropProperty);
            set => SetValue(IsDragDropProperty, value);
        }

        /// <summary>
        /// IsShowMenu is read only when a polygon is added, to decide whether its corner thumbs get
        /// the context menu.
        /// </summary>
        public static readonly DependencyProperty IsShowMenuProperty = DependencyProperty.Register(
        "IsShowMenu", typeof(bool), typeof(ZoomGridCameraFilter), new PropertyMetadata(true));
        public bool IsShowMenu
        {
            get => (bool)GetValue(IsShowMenuProperty);
            set => SetValue(IsShowMenuProperty, value);
        }

        /// <summary>
        /// IsShowBorder is read only when a polygon is added. When true, the new polygon is
        /// selected at once.
        /// </summary>
        public static readonly DependencyProperty IsShowBorderProperty = DependencyProperty.Register(
        "IsShowBorder", typeof(bool), typeof(ZoomGridCameraFilter), new PropertyMetadata(false));
        public bool IsShowBorder
        {
            get => (bool)GetValue(IsShowBorderProperty);
            set => SetValue(IsShowBorderProperty, value);
        }

        /// <summary>
        /// ImageStretch is read only in image_loaded, and only when polygons are present.
        /// </summary>
        public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register(
        "ImageStretch", typeof(int), typeof(ZoomGridCameraFilter), new PropertyMetadata(0));
        public int ImageStretch
        {
            get => (int)GetValue(ImageStretchProperty);
            set => SetValue(ImageStretchProperty, value);
        }

        public static readonly DependencyProperty MarginSettingZoomProperty = DependencyProperty.Register(
        "MarginSetting", typeof(MarginSettingZoom_PX), typeof(ZoomGridCameraFilter), new PropertyMetadata(null, OnMarginSettingPropertyChanged));
        public MarginSettingZoom_PX MarginSetting
        {
            get => (MarginSettingZoom_PX)GetValue(MarginSettingZoomProperty);
            set => SetValue(MarginSettingZoomProperty, value);
        }

        /// <summary>
        /// Subscribes the newly set model, so edits to its margins move the matching corner.
        /// </summary>
        private static void OnMarginSettingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ZoomGridCameraFilter control && control.MarginSetting != null)
            {
                control.MarginSetting.PropertyChanged += control.MarginSetting_PropertyChanged;
            }
        }

        /// <summary>
        /// This turns an edited margin back into a corner position, the reverse of the mapping in
        /// Thumb_Polygon_DragDelta. Index 0 to 3 is top-left, top-right, bottom-right, bottom-left.
        /// A property name that matches none of them falls to index 0.
        /// </summary>
        private void MarginSetting_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only the corner named by the changed property moves. The other corners keep their
            // positions.
            var marginSetting = sender as MarginSettingZoom_PX;
            try
            {
                if (marginSetting == null)
                {
                    throw new InvalidOperationException("ZoomGridCameraFilter.cs MarginSetting_PropertyChanged marginSettingZoom is null");
                }
            }
            catch (InvalidOperationException exception)
            {
                LogUtils.Error(exception);
            }

            if (marginSetting != null)
            {
                double x = 0, y = 0;
                // The lambda parameter x shadows the local double x only inside the lambda.
                var bezierPolygon = BezierPolygons.FirstOrDefault(x => x.Tag.ToString() == marginSetting.PolygonId);
                // The polygon's anchors in list order. index picks the corner named by the
                // property.
                var anchorPoint = m_anchorPoints.Where(c => c.Tag == marginSetting.PolygonId).ToList();

                var index = 0;
                switch (e.PropertyName)
                {
                    case nameof(marginSetting.HorizontalLeftTopX_Px):
                    case nameof(marginSetting.VerticalLeftTopY_Px):
                        index = 0;
                        x = marginSetting.HorizontalLeftTopX_Px;
                        y = marginSetting.VerticalLeftTopY_Px;
                        break;
                    case nameof(marginSetting.HorizontalRightTopX_Px):
                    case nameof(marginSetting.VerticalRightTopY_Px):
                        index = 1;
                        // Example: ActualWidth 640 and HorizontalRightTopX_Px 40 give x 600, the
                        // inverse of the drag mapping.
                        x = (double)this.GetValue(ActualWidthProperty) - marginSetting.HorizontalRightTopX_Px;
                        y = marginSetting.VerticalRightTopY_Px;
                        break;
                    case nameof(marginSetting.HorizontalRightBottomX_Px):
                    case nameof(marginSetting.VerticalRightBottomY_Px):
                        index = 2;
                        x = (double)this.GetValue(ActualWidthProperty) - marginSetting.HorizontalRightBottomX_Px;
                        y = (double)this.GetValue(ActualHeightProperty) - marginSetting.VerticalRightBottomY_Px;
                        break;
                    case nameof(marginSetting.VerticalLeftBottomY_Px):
                    case nameof(marginSetting.HorizontalLeftBottomX_Px):
                        index = 3;
                        x = marginSetting.HorizontalLeftBottomX_Px;
                        y = (double)this.GetValue(ActualHeightProperty) - marginSetting.VerticalLeftBottomY_Px;
                        break;
                    default:
                        break;
                }
                // This needs at least index + 1 anchors tagged with PolygonId. Otherwise the list
                // index throws.
                anchorPoint[index].X = x;
                anchorPoint[index].Y = y;
                anchorPoint[index].Move();

                try
                {
                    if (bezierPolygon != null)
                    {
                        // The corner point is written from the anchor's X and Y, and Refresh then
                        // redraws the polygon.
                        bezierPolygon.PointCollection[index] = new Point(anchorPoint[index].X, anchorPoint[index].Y);
                        // Both control points of the corner are reset to the corner itself, so a
                        // margin edit straightens that corner's curve.
                        if (index == 0)
                        {
                            bezierPolygon.ContrlPointCollection[0] = new Point(x, y);
                            bezierPolygon.ContrlPointCollection[bezierPolygon.ContrlPointCollection.Count - 1] = new Point(x, y);
                        }
                        else
                        {
                            bezierPolygon.ContrlPointCollection[2 * index - 1] = new Point(x, y);
                            bezierPolygon.ContrlPointCollection[2 * index] = new Point(x, y);
                        }

                        bezierPolygon.Refresh(_isCheckPoint: true);
                    }
                    else
                    {
                        throw new InvalidOperationException("ZoomGridCameraFilter.cs MarginSetting_PropertyChanged bezierPolygon is null\n");
                    }
                }
                catch (InvalidOperationException exception)
                {
                    LogUtils.Error(exception);
                }
            }
        }
        #endregion
    }
}
