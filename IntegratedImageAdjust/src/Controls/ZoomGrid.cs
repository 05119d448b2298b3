/*
 * A WPF Grid that pans and zooms an image on one inner canvas and overlays editable shapes on it.
 * The shapes are cubic Bezier polygons with draggable corner thumbs and control-point handles, a
 * baked dot layer drawn from PointsControl, and, in cross-measure mode, a vertical and a
 * horizontal reference line with end handles. Dependency-property callbacks turn bound collections
 * and settings into canvas children. m_anchorPoints and m_uiDictionary, both keyed by each
 * polygon's Tag string, tie thumbs to their polygon, and each polygon keeps two control points per
 * corner. SliderValue and Ctrl+wheel both zoom through canvasMatrixTransform, while MarginSetting
 * mirrors the first four polygon corners in both directions.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using System;
using System.Collections.Concurrent;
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
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace LorviZa.Controls
{
    /// <summary>
    /// The grid holds a single child, _canvas. The image, the polygons, the thumbs, the Bezier
    /// handles and the reference lines all live inside that canvas, so one canvas transform pans
    /// and zooms them together.
    /// </summary>
    public class ZoomGrid : Grid
    {
        #region private Fields

        //keep track of zoom scale.
        private double sliderValue = 100.0;
        /// <summary>
        /// This is the matrix-scale change for one slider tick. InitializeZoom recomputes it on
        /// every canvas resize, so the 0.1 here only holds until the first resize.
        /// </summary>
        private double ZoomIncrement = 0.1;

        //the offset that the mouse at the beginning of Dragging operation.
        private Point image_DragStartPoint;
        /// <summary>
        /// Both start points are reset to the current mouse position after every move, so each
        /// MouseMove applies only the delta since the previous event rather than since the press.
        /// </summary>
        private Point cubicBezierPolygon_DragStartPoint;
        //dragging flag
        private bool image_IsDragging;
        /// <summary>
        /// These are set on left-button down and cleared on button up, so MouseMove only pans or
        /// drags while the button is held.
        /// </summary>
        private bool cubicBezierPolygon_IsDragging;

        // Use to change the size of the drawing point.
        private double initImageScale = 0.0;
        private double initPointsScale = 0;
        private double lastInitImageScale = 0.0;

        //Scaling range
        private const double MIN_SCALE = 0;
        /// <summary>
        /// These bound the SliderValue units that Ctrl+wheel may reach (by default 0 to 500), not
        /// the matrix scale factor itself.
        /// </summary>
        private const double MAX_SCALE = 500;

        //record elements in the Grid that need to be transformed.
        private TransformGroup canvasTransformGroup;
        /// <summary>
        /// This is the pan/zoom matrix of the whole canvas. Wheel zoom, slider zoom and image
        /// dragging all edit it, and its M11/M22 are used to turn screen deltas into canvas units.
        /// </summary>
        private MatrixTransform canvasMatrixTransform;

        private TransformGroup imageTransformGroup;
        /// <summary>
        /// This matrix only fits the image into the canvas and centres it; InitializeZoom
        /// recomputes it. Its M11/M22 equal initImageScale and are read when mapping image
        /// coordinates onto the canvas.
        /// </summary>
        private MatrixTransform imageMatrixTransform;

        // Record all Shape elements added by the Points property
        private List<System.Windows.Shapes.Ellipse> canvasChildItem;

        /// <summary>
        /// These are the overlay images SetPoint produced. They are kept so that the next SetPoint
        /// call can take the old layer off the canvas before adding a new one.
        /// </summary>
        private List<System.Windows.Controls.Image> canvasChildItem_Image;
        #endregion Private Fields

        #region Public Methods
        /// <summary>
        /// This is a collection of dot positions in image units. Assigning a new collection
        /// triggers SetPoint through the property callback; the collection's own item changes do
        /// not.
        /// </summary>
        public ObservableCollection<Point> PointsControl
        {
            get { return (ObservableCollection<Point>)GetValue(PointsControlProperty); }
            set { SetValue(PointsControlProperty, value); }
        }
        /// <summary>
        /// The constructor builds the element tree: canvas in grid, image in canvas, each with its
        /// own TransformGroup holding one MatrixTransform that later code edits in place.
        /// </summary>
        public ZoomGrid()
        {
            // Clipping keeps a zoomed or panned canvas from drawing over neighbouring controls
            // outside the grid's bounds.
            this.ClipToBounds = true;

            // The canvas transform is created here and kept in fields, so every later pan or zoom
            // edits this same MatrixTransform rather than replacing RenderTransform.
            _canvas = new Canvas();
            canvasTransformGroup = new TransformGroup();
            _canvas.RenderTransform = canvasTransformGroup;
            canvasMatrixTransform = new MatrixTransform();
            canvasTransformGroup.Children.Add(canvasMatrixTransform);
            _canvas.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            // Each canvas resize refits the image and, on the first call, wires up the Bezier
            // handle thumbs.
            _canvas.SizeChanged += canvas_SizeChanged;

            this.Children.Add(_canvas);

            // The image gets its own matrix for the fit-to-canvas scale. As a canvas child it also
            // inherits the canvas pan/zoom on top of that.
            _image = new Image();
            imageTransformGroup = new TransformGroup();
            _image.RenderTransform = imageTransformGroup;
            imageMatrixTransform = new MatrixTransform();
            imageTransformGroup.Children.Add(imageMatrixTransform);
            //image_load and create the initial point on the picture
            _image.Loaded += new RoutedEventHandler(image_loaded);
            // Init ZoomImage binding
            Binding bindcity = new Binding()
            {
                Source = this,
                Path = new PropertyPath("ZoomImage"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            // The one-way binding to this control's ZoomImage property is the only path by which
            // the displayed image changes, because ZoomImageProperty has no change callback.
            _image.SetBinding(Image.SourceProperty, bindcity);
            // The image is the first child of the canvas. Polygons, thumbs and lines added later
            // are drawn above it unless a ZIndex says otherwise.
            _canvas.Children.Add(_image);

            // These are the two dashed guide lines from the selected corner to its two Bezier
            // handles. Field initializers run before the constructor body, so m_borderThickness
            // and m_BorderColorBrush already hold 2 and yellow here. The lines are added to the
            // canvas on the first canvas_SizeChanged.
            m_BezierLine1 = new Line()
            {
                StrokeThickness = m_borderThickness,
                Stroke = m_BorderColorBrush,
                StrokeDashArray = new DoubleCollection() { 2 }
            };
            m_BezierLine2 = new Line()
            {
                StrokeThickness = m_borderThickness,
                Stroke = m_BorderColorBrush,
                StrokeDashArray = new DoubleCollection() { 2 }
            };
        }
        public ImageSource ZoomImage
        {
            get { return (ImageSource)GetValue(ZoomImageProperty); }
            set { SetValue(ZoomImageProperty, value); }
        }

        /// <summary>
        /// The canvas and the image are public fields, so other code can reach them directly.
        /// Everything this class adds is placed in _canvas's Children.
        /// </summary>
        public System.Windows.Controls.Canvas _canvas;

        public System.Windows.Controls.Image _image;
        /// <summary>
        /// The default value is null. The callback fires only when a different collection instance
        /// is assigned, per dependency-property semantics.
        /// </summary>
        public static readonly DependencyProperty PointsControlProperty = DependencyProperty.Register("PointsControl", typeof(ObservableCollection<Point>) , typeof(ZoomGrid), new PropertyMetadata(null, pointsPropertyChangedCallback));

        static void pointsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            // SetPoint is queued at Loaded priority instead of running inside the callback.
            // Pending higher-priority work such as layout and rendering therefore runs first, and
            // the canvas sizes and image matrix it reads are settled by then.
            d.Dispatcher.BeginInvoke(new Action(() =>
            {
                (d as ZoomGrid)?.SetPoint();
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }
        /// <summary>
        /// This holds the source of the displayed image. InitializeZoom and SetPoint return early
        /// while it is null, and SetPoint additionally needs it to be a BitmapSource.
        /// </summary>
        public static readonly DependencyProperty ZoomImageProperty =
            DependencyProperty.Register("ZoomImage", typeof(ImageSource), typeof(ZoomGrid));


        //zoom value of the picture after scalings
        public double SliderValue
        {
            get { return (double)GetValue(SliderValueProperty); }
            set { SetValue(SliderValueProperty, value); }
        }

        /// <summary>
        /// This binds two-way by default, so a slider bound to it both drives the zoom and receives
        /// the values the Ctrl+wheel handler writes back.
        /// </summary>
        public static readonly DependencyProperty SliderValueProperty =
                DependencyProperty.Register("SliderValue", typeof(double), typeof(ZoomGrid),
                new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(sliderValuePropertyChangedCallback))
                { BindsTwoWayByDefault = true });

        /// <summary>
        /// This callback converts a slider change into a zoom step about the canvas centre. It then
        /// records the new value so the same change is not applied again.
        /// </summary>
        static void sliderValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var zg = d as ZoomGrid;
            // When the wheel handler has already set sliderValue to the new value before calling
            // SetValue, the two are equal, so the wheel's own zoom is not doubled here.
            if (zg != null && zg.SliderValue != zg.sliderValue)
            {
                // The change in ticks times ZoomIncrement is added to the current scale. Example:
                // old 100, new 110, tick frequency 1, ZoomIncrement 0.01 and M11 1 give a scale of
                // 10 / 1 * 0.01 + 1 = 1.1. SliderTickFrequency must be nonzero, because it is the
                // divisor.
                var scale = ((double)e.NewValue - zg.sliderValue) / zg.SliderTickFrequency * zg.ZoomIncrement + zg.canvasMatrixTransform.Value.M11;
                var s = scale / zg.canvasMatrixTransform.Value.M11;
                // s is the ratio of the new scale to the current one (1.1 / 1 = 1.1 in the
                // example). It is applied about the middle of the canvas, so the centre of the
                // view stays in place.
                zg.DoAdaptiveCenterMatrix(new Point(zg._canvas.ActualWidth / 2, zg._canvas.ActualHeight / 2), s);
                zg.sliderValue = zg.SliderValue;
            }
        }

        public double MinScale
        {
            get { return (double)GetValue(MinScaleProperty); }
            set { SetValue(MinScaleProperty, value); }
        }

        /// <summary>
        /// This is compared with the prospective slider value in the wheel handler; the default is
        /// MIN_SCALE. Slider changes that arrive through the callback are not checked against it.
        /// </summary>
        public static readonly DependencyProperty MinScaleProperty =
            DependencyProperty.Register("MinScale", typeof(double), typeof(ZoomGrid), new PropertyMetadata(MIN_SCALE));


        public double MaxScale
        {
            get { return (double)GetValue(MaxScaleProperty); }
            set { SetValue(MaxScaleProperty, value); }
        }

        public static readonly DependencyProperty MaxScaleProperty =
             DependencyProperty.Register("MaxScale", typeof(double), typeof(ZoomGrid), new PropertyMetadata(MAX_SCALE));

        /// <summary>
        /// This is how many slider units one zoom step covers. It defaults to 1, and the zoom maths
        /// divides by it and multiplies by it, so it has to stay nonzero.
        /// </summary>
        public int SliderTickFrequency
        {
            get { return (int)GetValue(SliderTickFrequencyProperty); }
            set { SetValue(SliderTickFrequencyProperty, value); }
        }

        public static readonly DependencyProperty SliderTickFrequencyProperty =
            DependencyProperty.Register("SliderTickFrequency", typeof(int), typeof(ZoomGrid), new PropertyMetadata(1));


        #endregion Public Methods
        /// <summary>
        /// These are the editable polygons. Adding or removing items adds or tears down the
        /// polygon, its corner thumbs and the dictionary entries through
        /// BezierPolygons_CollectionChanged.
        /// </summary>
        public ObservableCollection<CubicBezierPolygon> BezierPolygons
        {
            get { return (ObservableCollection<CubicBezierPolygon>)GetValue(BezierPolygonsProperty); }
            set { SetValue(BezierPolygonsProperty, value); }
        }
        public static readonly DependencyProperty BezierPolygonsProperty = DependencyProperty.Register("BezierPolygons", typeof(ObservableCollection<CubicBezierPolygon>), typeof(ZoomGrid), new PropertyMetadata(null, polygonPointsZoomGridPropertyChangedCallback));

        /// <summary>
        /// This moves the CollectionChanged subscription from the old collection to the new one. It
        /// replays the old contents as a Remove and the new contents as an Add, so the canvas
        /// reflects whichever collection is current.
        /// </summary>
        static void polygonPointsZoomGridPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var zg = d as ZoomGrid;
            if (zg != null)
            {
                if (e.OldValue is ObservableCollection<CubicBezierPolygon> oldPolygons)
                {
                    oldPolygons.CollectionChanged -= zg.BezierPolygons_CollectionChanged;
                    // A synthetic Remove carrying every old polygon makes the same teardown path
                    // used for live removals clear the old polygons' thumbs and entries.
                    if (oldPolygons.Count > 0)
                        zg.BezierPolygons_CollectionChanged(oldPolygons, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldPolygons.ToList()));
                }
                if (zg.BezierPolygons != null)
                {
                    zg.BezierPolygons.CollectionChanged += zg.BezierPolygons_CollectionChanged;
                    // Polygons already in the new collection raise no Add event of their own, so a
                    // synthetic Add builds their thumbs now.
                    if (zg.BezierPolygons.Count > 0)
                        zg.BezierPolygons_CollectionChanged(zg.BezierPolygons, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, zg.BezierPolygons.ToList()));
                }
            }
        }
        /// <summary>
        /// When true, image_loaded fits and scales the image and creates the two reference lines.
        /// The image pan is also limited to stay near the canvas edges.
        /// </summary>
        public bool IsCrossMeasure
        {
            get { return (bool)GetValue(IsCrossMeasureProperty); }
            set { SetValue(IsCrossMeasureProperty, value); }
        }
        public static readonly DependencyProperty IsCrossMeasureProperty = DependencyProperty.Register("IsCrossMeasure", typeof(bool), typeof(ZoomGrid), new PropertyMetadata(false));

        /// <summary>
        /// This is read when the image loads and when polygons are added, to decide whether to
        /// attach pan, zoom and drag handlers; changing it afterwards does not rewire existing
        /// elements. When it is false, Thumb_Polygon_DragDelta also keeps corners inside the grid.
        /// </summary>
        public bool IsMove
        {
            get { return (bool)GetValue(IsMoveProperty); }
            set { SetValue(IsMoveProperty, value); }
        }
        public static readonly DependencyProperty IsMoveProperty = DependencyProperty.Register("IsMove", typeof(bool), typeof(ZoomGrid), new PropertyMetadata(true));

        /// <summary>
        /// This is checked only when a polygon's thumbs are created. It decides whether those
        /// thumbs get the drag and hand-cursor handlers.
        /// </summary>
        public bool IsDragDrop
        {
            get { return (bool)GetValue(IsDragDropProperty); }
            set { SetValue(IsDragDropProperty, value); }
        }
        public static readonly DependencyProperty IsDragDropProperty = DependencyProperty.Register("IsDragDrop", typeof(bool), typeof(ZoomGrid), new PropertyMetadata(true));

        /// <summary>
        /// This is checked when thumbs are created. When true, each corner thumb gets the
        /// ADD/Remove/Enable Bezier/Disable Bezier context menu.
        /// </summary>
        public bool IsShowMenu
        {
            get { return (bool)GetValue(IsShowMenuProperty); }
            set { SetValue(IsShowMenuProperty, value); }
        }
        public static readonly DependencyProperty IsShowMenuProperty = DependencyProperty.Register("IsShowMenu", typeof(bool), typeof(ZoomGrid), new PropertyMetadata(true));

        /// <summary>
        /// When true, each polygon is selected through SetMaskSelected as soon as it is added. That
        /// shows its corner thumbs and hides everyone else's, so after a batch add the last polygon
        /// added is the one left selected.
        /// </summary>
        public bool IsShowBorder
        {
            get { return (bool)GetValue(IsShowBorderProperty); }
            set { SetValue(IsShowBorderProperty, value); }
        }
        public static readonly DependencyProperty IsShowBorderProperty = DependencyProperty.Register("IsShowBorder", typeof(bool), typeof(ZoomGrid), new PropertyMetadata(false));

        /// <summary>
        /// Values 0, 1 and 2 select Stretch.None, Fill and Uniform in image_loaded; any other value
        /// falls back to None.
        /// </summary>
        public int ImageStretch
        {
            get { return (int)GetValue(ImageStretchProperty); }
            set { SetValue(ImageStretchProperty, value); }
        }
        public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register("ImageStretch", typeof(int), typeof(ZoomGrid), new PropertyMetadata(0));

        /// <summary>
        /// These are margins in pixels for the four corners of the polygon whose Tag matches
        /// PolygonId. Edits to them move that polygon's corners, and dragging a corner writes them
        /// back.
        /// </summary>
        public MarginSettingZoom_PX MarginSetting
        {
            get { return (MarginSettingZoom_PX)GetValue(MarginSettingZoomProperty); }
            set { SetValue(MarginSettingZoomProperty, value); }
        }
        public static readonly DependencyProperty MarginSettingZoomProperty = DependencyProperty.Register("MarginSetting", typeof(MarginSettingZoom_PX), typeof(ZoomGrid), new PropertyMetadata(null, OnMarginSettingPropertyChanged));

        /// <summary>
        /// This subscribes to the new settings object's PropertyChanged so each margin edit moves
        /// the matching corner.
        /// </summary>
        static void OnMarginSettingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var zg = d as ZoomGrid;
            if (zg != null && zg.MarginSetting != null)
            {
                zg.MarginSetting.PropertyChanged += zg.MarginSetting_PropertyChanged;
            }
        }

        //Move the polygon corner that belongs to the changed margin value
        private void MarginSetting_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A sender that is not a MarginSettingZoom_PX is only logged and then ignored.
            var marginSettingZoom = sender as MarginSettingZoom_PX;
            try
            {
                if (marginSettingZoom == null)
                {
                    throw new InvalidOperationException(GetType().Name + ".cs MarginSetting_PropertyChanged marginSettingZoom is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
            if (marginSettingZoom != null)
            {
                double pointX = 0;
                double pointY = 0;
                // This finds the polygon whose Tag string equals PolygonId. When none matches, the
                // corner thumb is still moved below, but the polygon update is skipped and an
                // error is logged.
                var bezierPolygon = BezierPolygons.FirstOrDefault(p => p.Tag.ToString() == marginSettingZoom.PolygonId);
                // This is the polygon's corner thumbs in creation order. Index 0 to 3 are
                // top-left, top-right, bottom-right and bottom-left, so the polygon must have at
                // least four corners.
                var anchorPoints = m_anchorPoints.Where(c => c.Tag == marginSettingZoom.PolygonId).ToList();
                int pointIndex = 0;
                // The X and Y properties of one corner map to the same index, and both current
                // values are re-read each time. Right and bottom margins are measured in from the
                // grid's edge, so they are subtracted from ActualWidth or ActualHeight.
                switch (e.PropertyName)
                {
                    case "HorizontalLeftTopX_Px":
                    case "VerticalLeftTopY_Px":
                        pointIndex = 0;
                        pointX = marginSettingZoom.HorizontalLeftTopX_Px;
                        pointY = marginSettingZoom.VerticalLeftTopY_Px;
                        break;
                    case "HorizontalRightTopX_Px":
                    case "VerticalRightTopY_Px":
                        pointIndex = 1;
                        // Example: ActualWidth 800 and HorizontalRightTopX_Px 50 put the top-right
                        // corner at X = 750.
                        pointX = (double)GetValue(ActualWidthProperty) - marginSettingZoom.HorizontalRightTopX_Px;
                        pointY = marginSettingZoom.VerticalRightTopY_Px;
                        break;
                    case "HorizontalRightBottomX_Px":
                    case "VerticalRightBottomY_Px":
                        pointIndex = 2;
                        pointX = (double)GetValue(ActualWidthProperty) - marginSettingZoom.HorizontalRightBottomX_Px;
                        pointY = (double)GetValue(ActualHeightProperty) - marginSettingZoom.VerticalRightBottomY_Px;
                        break;
                    case "VerticalLeftBottomY_Px":
                    case "HorizontalLeftBottomX_Px":
                        pointIndex = 3;
                        pointX = marginSettingZoom.HorizontalLeftBottomX_Px;
                        pointY = (double)GetValue(ActualHeightProperty) - marginSettingZoom.VerticalLeftBottomY_Px;
                        break;
                    default:
                        break;
                }
                // The thumb is moved first. The polygon point is then set to the thumb's resulting
                // position, so thumb and outline agree.
                anchorPoints[pointIndex].X = pointX;
                anchorPoints[pointIndex].Y = pointY;
                anchorPoints[pointIndex].Move();
                try
                {
                    if (bezierPolygon != null)
                    {
                        // Corner i owns control points 2i and 2i-1. Corner 0 has no index -1, so
                        // its second handle is kept in the last slot. Example: corner 2 sets
                        // entries 4 and 3.
                        bezierPolygon.PointCollection[pointIndex] = new Point(anchorPoints[pointIndex].X, anchorPoints[pointIndex].Y);
                        if (pointIndex == 0)
                        {
                            // Setting both handles of the corner onto the corner itself makes the
                            // curve meet this corner with no Bezier bend.
                            bezierPolygon.ContrlPointCollection[0] = new Point(pointX, pointY);
                            bezierPolygon.ContrlPointCollection[bezierPolygon.ContrlPointCollection.Count - 1] = new Point(pointX, pointY);
                        }
                        else
                        {
                            bezierPolygon.ContrlPointCollection[2 * pointIndex - 1] = new Point(pointX, pointY);
                            bezierPolygon.ContrlPointCollection[2 * pointIndex] = new Point(pointX, pointY);
                        }
                        // The polygon's Refresh(true) is called after both collections have
                        // changed, so the polygon is redrawn with the new corner and handles
                        // together.
                        bezierPolygon.Refresh(true);
                    }
                    else
                    {
                        throw new InvalidOperationException(GetType().Name + ".cs MarginSetting_PropertyChanged bezierPolygon is null\n");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// This is the single place where polygons enter and leave the canvas. Add builds the
        /// transform, the thumbs and the dictionary entries; Remove undoes them; Reset is turned
        /// into a Remove of every polygon this control still tracks.
        /// </summary>
        private void BezierPolygons_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {

                        try
                        {
                            if (e.NewItems == null)
                            {
                                throw new InvalidOperationException(GetType().Name + ".cs BezierPolygons_CollectionChanged e.NewItems is null");
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                        if (e.NewItems != null)
                        {
                            foreach (CubicBezierPolygon c in e.NewItems)
                            {
                                // The Tag string is the key that links a polygon to its anchor
                                // points, its thumbs' shared transform group and its
                                // m_uiDictionary entry. Two polygons with the same Tag would
                                // collide in the dictionaries below.
                                var guid = c.Tag.ToString();
                                if (guid != null)
                                {
                                    // Each polygon gets its own TransformGroup whose first
                                    // MatrixTransform cubicBezierPolygon_MouseMove offsets during
                                    // a drag. This leaves the polygon's Canvas position untouched.
                                    TransformGroup polygonTransformGroup = new TransformGroup();
                                    c.RenderTransform = polygonTransformGroup;
                                    polygonTransformGroup.Children.Add(new MatrixTransform());

                                    // Polygons get the wheel-zoom handler too, so Ctrl+wheel over
                                    // a polygon zooms the same way as over the image.
                                    if (IsMove)
                                    {
                                        c.PreviewMouseLeftButtonDown += cubicBezierPolygon_PreviewMouseLeftButtonDown;
                                        c.MouseWheel += image_MouseWheel;
                                        c.MouseLeftButtonDown += cubicBezierPolygon_MouseLeftButtonDown;
                                        c.MouseLeftButtonUp += cubicBezierPolygon_MouseLeftButtonUp;
                                        c.MouseMove += cubicBezierPolygon_MouseMove;
                                    }

                                    _canvas.Children.Add(c);
                                    // Left and top are fixed at 0, so canvas coordinates of the
                                    // anchor points equal the polygon's own point coordinates.
                                    // Later code still adds Canvas.GetLeft/GetTop, so that would
                                    // stay correct if these changed.
                                    Canvas.SetLeft(c, 0);
                                    Canvas.SetTop(c, 0);
                                    double left = Canvas.GetLeft(c);
                                    double top = Canvas.GetTop(c);

                                    // One AnchorPoint is created per polygon point, in point
                                    // order, and tagged with the polygon key. m_anchorPoints
                                    // filtered by tag therefore lines up index for index with
                                    // PointCollection.
                                    foreach (var p in c.PointCollection)
                                    {
                                        double x = left + p.X;
                                        double y = top + p.Y;
                                        var data = new AnchorPoint(x, y, AnchorPointType.None);
                                        {
                                            data.Tag = guid;
                                        };

                                        m_anchorPoints.Add(data);
                                    }

                                    // All thumbs of one polygon share this single TransformGroup.
                                    // Editing its MatrixTransform once moves every corner of that
                                    // polygon together.
                                    TransformGroup transformGroup = new TransformGroup();

                                    //The purpose of this is to make the display position after the Resize button is pressed the same as the position when it was not pressed.
                                    MatrixTransform initMatrixTransform = new MatrixTransform();
                                    transformGroup.Children.Add(initMatrixTransform);

                                    // Dictionary.Add throws if this key is already present, so
                                    // each polygon needs a distinct Tag.
                                    m_thumbUiDictionary.Add(guid, transformGroup);
                                    foreach (var anchorPoint in m_anchorPoints.Where(c => c.Tag == guid).ToList())
                                    {
                                        // Thumbs start hidden and only appear when SetMaskSelected
                                        // selects their polygon. The right and left button
                                        // handlers set the current anchor used by the menu and the
                                        // Bezier handles.
                                        Thumb m_thumb = anchorPoint.Draw();
                                        m_thumb.RenderTransform = transformGroup;
                                        m_thumb.Visibility = Visibility.Hidden;
                                        m_thumb.Tag = guid;
                                        m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;
                                        m_thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;

                                        if (IsShowMenu)
                                        {
                                            AddContentMenu(m_thumb);
                                        }

                                        if (IsDragDrop)
                                        {
                                            m_thumb.MouseMove += Thumb_Polygon_OnMouseMoveSetCursor;
                                            m_thumb.DragDelta += Thumb_Polygon_DragDelta;
                                        }

                                        // DragStarted and DragCompleted are always attached. They
                                        // pause the MarginSetting feedback for the duration of a
                                        // drag even when IsDragDrop is false.
                                        m_thumb.DragStarted += Thumb_DragStarted;
                                        m_thumb.DragCompleted += Thumb_DragCompleted;
                                        _canvas.Children.Add(m_thumb);
                                    }

                                    // The polygon is registered after its thumbs are built.
                                    // SetMaskSelected looks the key up in m_uiDictionary and does
                                    // nothing when it is missing, so this has to come before the
                                    // IsShowBorder call.
                                    m_uiDictionary.Add(guid, c);
                                    if (IsShowBorder)
                                    {
                                        SetMaskSelected(guid, true);
                                    }
                                }
                            }
                        }
                    }
                    break;
                // Teardown of each removed polygon: its handlers, its thumbs, its anchor points
                // and its dictionary entries. The polygon element itself is taken off the canvas
                // last.
                case NotifyCollectionChangedAction.Remove:
                    {
                        try
                        {
                            if (e.OldItems == null)
                            {
                                throw new InvalidOperationException(GetType().Name + ".cs BezierPolygons_CollectionChanged e.OldItems is null");
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                        if (e.OldItems != null)
                        {
                            foreach (CubicBezierPolygon c in e.OldItems)
                            {
                                var guid = c.Tag.ToString();
                                if (guid != null)
                                {
                                    // Set pointer to not display
                                    SetBezierLineVisibility(false);

                                    c.MouseWheel -= image_MouseWheel;
                                    c.MouseLeftButtonDown -= cubicBezierPolygon_MouseLeftButtonDown;
                                    c.MouseLeftButtonUp -= cubicBezierPolygon_MouseLeftButtonUp;
                                    c.MouseMove -= cubicBezierPolygon_MouseMove;

                                    // ToList takes a snapshot, because the loop removes from
                                    // m_anchorPoints and changing a List while enumerating it
                                    // would throw.
                                    foreach (var anchorPoint in m_anchorPoints.Where(c => c.Tag == guid).ToList())
                                    {
                                        anchorPoint.Thumb.Visibility = Visibility.Hidden;
                                        anchorPoint.Thumb.MouseRightButtonDown -= Thumb_MouseRightButtonDown;
                                        anchorPoint.Thumb.PreviewMouseLeftButtonDown -= Thumb_MouseLeftButtonDown;
                                        anchorPoint.Thumb.MouseMove -= Thumb_Polygon_OnMouseMoveSetCursor;
                                        anchorPoint.Thumb.DragDelta -= Thumb_Polygon_DragDelta;
                                        anchorPoint.Thumb.DragStarted -= Thumb_DragStarted;
                                        anchorPoint.Thumb.DragCompleted -= Thumb_DragCompleted;
                                        // This runs once per thumb with the same key. Only the
                                        // first call removes the entry; the rest find nothing and
                                        // return false.
                                        m_thumbUiDictionary.Remove(anchorPoint.Tag.ToString());
                                        _canvas.Children.Remove(anchorPoint.Thumb);
                                        m_anchorPoints.Remove(anchorPoint);
                                    }

                                    m_uiDictionary.Remove(guid);

                                    _canvas.Children.Remove(c);
                                }
                            }
                        }
                    }
                    break;
                // A Reset event carries no old items, so the polygons to remove are taken from
                // m_uiDictionary instead.
                case NotifyCollectionChangedAction.Reset:
                    BezierPolygons_CollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, m_uiDictionary.Values.OfType<CubicBezierPolygon>().ToList()));
                    break;
                default:
                    break;
            }
        }

        #region Private Methods

        //image_loaded: create initial points
        private void image_loaded(object sender, RoutedEventArgs e)
        {
            // development event：Roll the mouse wheel ，mouse move，mouse drag
            if (IsMove)
            {
                // Loaded can fire again when the control re-enters the visual tree. Removing the
                // handlers before adding them keeps exactly one copy attached, so a second load
                // does not double pan or zoom steps.
                _image.MouseWheel -= new MouseWheelEventHandler(image_MouseWheel);
                _image.MouseLeftButtonDown -= new MouseButtonEventHandler(image_MouseLeftButtonDown);
                _image.MouseMove -= new MouseEventHandler(image_MouseMove);
                _image.MouseLeftButtonUp -= new MouseButtonEventHandler(image_MouseLeftButtonUp);
                _image.MouseWheel += new MouseWheelEventHandler(image_MouseWheel);
                _image.MouseLeftButtonDown += new MouseButtonEventHandler(image_MouseLeftButtonDown);
                _image.MouseMove += new MouseEventHandler(image_MouseMove);
                _image.MouseLeftButtonUp += new MouseButtonEventHandler(image_MouseLeftButtonUp);
            }
            // Fit the image to the grid when polygons or cross measurement are shown
            if (BezierPolygons != null && BezierPolygons.Count > 0 || IsCrossMeasure)
            {
                // With polygons present or in cross-measure mode, the image is sized to the grid's
                // current size. Corner and margin maths measured against ActualWidth/ActualHeight
                // therefore line up with the image area.
                _image.Width = (double)GetValue(ActualWidthProperty);
                _image.Height = (double)GetValue(ActualHeightProperty);

                // ImageStretch maps 0 to None, 1 to Fill and 2 to Uniform; unknown values fall
                // back to None.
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

            // Cross-measure mode records the bitmap's pixel size and displayed size, then rebuilds
            // the reference lines around the grid centre.
            if (IsCrossMeasure)
            {
                RenderOptions.SetBitmapScalingMode(_image, BitmapScalingMode.HighQuality);

                // The cast requires the image source to be a BitmapSource; any other ImageSource
                // type throws here.
                Wi = ((BitmapSource)_image.Source).PixelWidth;
                Hi = ((BitmapSource)_image.Source).PixelHeight;

                imgActualWidth = _image.ActualWidth;
                imgActualHeight = _image.ActualHeight;

                // InitControlPoints reads ActualWidth/ActualHeight to centre the lines, so it
                // needs the layout that exists once the image has loaded.
                InitControlPoints();
            }
        }
        /// <summary>
        /// Each resize refits the image before anything else runs.
        /// </summary>
        private void canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // InitializeZoom must run first, because RefreshPoints reads the initImageScale and
            // image matrix it has just updated.
            InitializeZoom();
            RefreshPoints();

            //Bezier line init
            if (!_canvas.Children.Contains(m_BezierLine1))
            {
                // The line check makes this block run only on the first resize. The Bezier handle
                // thumbs are drawn, wired once and added to the canvas once, then hidden until a
                // Bezier corner is clicked.
                m_BezierPoint1.Draw();
                m_BezierPoint2.Draw();
                m_BezierPoint1.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
                m_BezierPoint1.Thumb.MouseMove += BezierThumb_MouseMove;
                m_BezierPoint1.Thumb.DragDelta += BezierThumb_DragDelta;
                m_BezierPoint1.Thumb.DragCompleted += BezierThumb_DragCompleted;
                m_BezierPoint2.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
                m_BezierPoint2.Thumb.MouseMove += BezierThumb_MouseMove;
                m_BezierPoint2.Thumb.DragDelta += BezierThumb_DragDelta;
                m_BezierPoint2.Thumb.DragCompleted += BezierThumb_DragCompleted;
                if (!_canvas.Children.Contains(m_BezierLine1))
                    _canvas.Children.Add(m_BezierLine1);
                if (!_canvas.Children.Contains(m_BezierLine2))
                    _canvas.Children.Add(m_BezierLine2);
                if (!_canvas.Children.Contains(m_BezierPoint1.Thumb))
                    _canvas.Children.Add(m_BezierPoint1.Thumb);
                if (!_canvas.Children.Contains(m_BezierPoint2.Thumb))
                    _canvas.Children.Add(m_BezierPoint2.Thumb);

                // The handles stay hidden until Thumb_MouseLeftButtonDown or the Enable Bezier
                // menu places them beside a corner.
                m_BezierPoint1.IsVisibility = false;
                m_BezierPoint2.IsVisibility = false;
            }
        }

        /// <summary>
        /// Ends an image pan and releases the mouse capture taken on button down, so other elements
        /// get mouse input again.
        /// </summary>
        private void image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(this);
            image_IsDragging = false;
            _image.ReleaseMouseCapture();
            // 处理过事件就可以了
            e.Handled = true;
        }
        private void image_loaded(object sender, MouseButtonEventArgs e)
        {
            image_IsDragging = false;
            _image.ReleaseMouseCapture();
            // 这个事件处理完就可以了
            e.Handled = true;
        }
        /// <summary>
        /// While the left button is held on the image, this pans the canvas by the mouse movement
        /// since the previous event, measured in grid coordinates so the canvas's own transform
        /// does not affect the delta.
        /// </summary>
        private void image_MouseMove(object sender, MouseEventArgs e)
        {
            if (image_IsDragging)  // Is Drag and Drop
            {
                var update = e.GetPosition(this); // get current position of mouse according zoomGrid
                var updateImg = e.GetPosition(_image); // get current position of mouse according pictureBox

                #region Limit the visible range of the drag
                // Each test compares the grid mouse position with a canvas edge, widened by 0.1%
                // of the image position scaled by sliderValue / 100. A failing axis is reset to
                // the drag start, so it contributes no movement. Example: sliderValue 100 and
                // image X 200 stop leftward movement once the grid X drops below 200 * 0.001 =
                // 0.2.
                if (IsCrossMeasure)
                {
                    if ((update.X - updateImg.X * sliderValue / 100) < -((updateImg.X * sliderValue / 100) * 0.999))
                    {
                        update = new Point(image_DragStartPoint.X, update.Y);
                    }
                    if ((update.X + updateImg.X * sliderValue / 100) > _canvas.ActualWidth + updateImg.X * sliderValue / 100 * 0.999)
                    {
                        update = new Point(image_DragStartPoint.X, update.Y);
                    }
                    if ((update.Y - updateImg.Y * sliderValue / 100) < -(updateImg.Y * sliderValue / 100) * 0.999)
                    {
                        update = new Point(update.X, image_DragStartPoint.Y);
                    }
                    if ((update.Y + updateImg.Y * sliderValue / 100) > _canvas.ActualWidth + updateImg.Y * sliderValue / 100 * 0.999)
                    {
                        update = new Point(update.X, image_DragStartPoint.Y);
                    }
                }


                #endregion
                // Increment of logical grids in x and y directions
                Vector v = update - image_DragStartPoint;
                // Only the translation part of the canvas matrix changes, so the zoom stays the
                // same while the view moves by v.
                Matrix matrix = canvasMatrixTransform.Value;
                matrix.OffsetX += v.X;
                matrix.OffsetY += v.Y;
                canvasMatrixTransform.Matrix = matrix;
                // Moving the start point forward makes the next event apply only its own delta.
                image_DragStartPoint = update;

                // Processed events do not need to be distributed
                e.Handled = true;
            }
        }

        //start Drag, capture the mouse 
        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps MouseMove and MouseLeftButtonUp arriving at the image even
            // when the pointer leaves it during a pan.
            image_IsDragging = true;
            image_DragStartPoint = e.GetPosition(this);
            _image.CaptureMouse();
            e.Handled = true;
        }

        //On the image scaling ,The vertex position is adjusted with the scaling
        private void image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel only zooms while either Ctrl key is held; plain wheel input is left for
            // other controls.
            if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                return;
            }
            Point relativePoint = e.GetPosition(this);

            // One notch is one ZoomIncrement of scale and SliderTickFrequency slider units.
            // Example: ZoomIncrement 0.01, tick frequency 1, slider 100 gives result 0.01 * 1 /
            // 0.01 + 100 = 101.
            double zoom = e.Delta > 0 ? ZoomIncrement : -ZoomIncrement;
            double result = zoom * SliderTickFrequency / ZoomIncrement + sliderValue;
            //Stop zooming outside the scale range
            if (result < MinScale || result > MaxScale)
            {
                return;
            }
            //General scale adjustment
            double scale = (zoom + canvasMatrixTransform.Value.M11) / canvasMatrixTransform.Value.M11;
            //Constraints on Relative Scaling and Global Scaling
            if (scale < 0.0)
            {
                return;
            }
            // sliderValue is advanced before SliderValue is set. The property callback then sees
            // the two equal and does not zoom a second time.
            sliderValue += zoom * SliderTickFrequency / ZoomIncrement;
            SetValue(SliderValueProperty, this.sliderValue);
            // Zooming about the mouse position keeps the point under the cursor fixed. Example:
            // M11 1 and zoom 0.01 give a scale of 1.01 about that point.
            DoAdaptiveCenterMatrix(relativePoint, scale);
        }

        //Selecting a polygon lets the Bezier handles follow its transform
        private void cubicBezierPolygon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In the preview phase, the Bezier handles and dashed lines take the clicked polygon's
            // TransformGroup instance. They then follow the polygon's drag offset, and
            // SetMaskSelected shows this polygon's corners.
            var polygon = sender as CubicBezierPolygon;
            if (polygon == null)
            {
                return;
            }
            // The same Transform object is assigned, not a copy, so later edits to the polygon's
            // matrix move the handles too.
            m_BezierPoint1.Thumb.RenderTransform = polygon.RenderTransform;
            m_BezierPoint2.Thumb.RenderTransform = polygon.RenderTransform;
            m_BezierLine1.RenderTransform = polygon.RenderTransform;
            m_BezierLine2.RenderTransform = polygon.RenderTransform;
            var guid = polygon.Tag.ToString();
            if (guid != null)
            {
                SetMaskSelected(guid, true);
            }
        }

        /// <summary>
        /// This ends a polygon drag and gives hit testing back to the image, which was turned off
        /// during the drag.
        /// </summary>
        private void cubicBezierPolygon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _image.IsHitTestVisible = true;
            cubicBezierPolygon_IsDragging = false;
            (sender as CubicBezierPolygon)?.ReleaseMouseCapture();
        }
        /// <summary>
        /// This drags a polygon by adding the mouse delta to its matrix offset and mirroring the
        /// offset onto its corner thumbs. Mouse moves are marked handled even when no drag is in
        /// progress.
        /// </summary>
        private void cubicBezierPolygon_MouseMove(object sender, MouseEventArgs e)
        {
            Matrix m;
            // The polygon's first MatrixTransform is the one created when it was added. The
            // initial new MatrixTransform only stands in until it is found, which keeps
            // matrixTransform non-null.
            var control = sender as CubicBezierPolygon; if (control == null) return;// Implementation is similar to panning
            if (cubicBezierPolygon_IsDragging) // Is Drag and Drop
            {
                Point update = e.GetPosition(this); // get current position of mouse
                Vector v = update - cubicBezierPolygon_DragStartPoint;
                MatrixTransform matrixTransform = new MatrixTransform();
                MatrixTransform canvasTransform = new MatrixTransform();

                if (control.RenderTransform is TransformGroup transformGroup)
                {
                    foreach (var tranform in transformGroup.Children)
                    {
                        if (tranform is MatrixTransform originalMatrixTransform)
                        {
                            matrixTransform = originalMatrixTransform;
                            break;// find it and break
                        }
                    }
                    if (matrixTransform == null) return;
                    // Because the thumb point is also a child element, its transformation should be edited
                    m = matrixTransform.Value;
                    // The delta is divided by the canvas scale because the polygon sits inside the
                    // zoomed canvas. Example: with canvas M11 2, a 10-pixel mouse move adds 5
                    // canvas units to OffsetX, which renders as 10 pixels again.
                    m.OffsetX += v.X / canvasMatrixTransform.Value.M11;
                    m.OffsetY += v.Y / canvasMatrixTransform.Value.M22;
                    matrixTransform.Matrix = m;
                    cubicBezierPolygon_DragStartPoint = update;

                    //Modify the corresponding key points and edit the key points correctly
                    var searchResultList = m_anchorPoints.Where(x => x.Tag == control.Tag.ToString());
                    // Any anchor point of this polygon will do, because all of its thumbs share
                    // one TransformGroup keyed by the same tag.
                    var searchResult = m_anchorPoints.FirstOrDefault(x => x.Tag == control.Tag.ToString());
                    string guid = string.Empty;
                    try
                    {
                        if (searchResult == null)
                        {
                            throw new InvalidOperationException(GetType().Name + ".cs cubicBezierPolygon_MouseMove data is null");
                        }
                        else
                        {
                            guid = searchResult.Thumb.Tag.ToString();
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                    if (!String.IsNullOrEmpty(guid))
                    {
                        // m starts from the thumbs' shared matrix and gets the same canvas-unit
                        // delta as the polygon. When no anchor was found, m keeps the polygon's
                        // new matrix instead.
                        m = m_thumbUiDictionary[searchResult.Thumb.Tag.ToString()].Value;
                        m.OffsetX += v.X / canvasMatrixTransform.Value.M11;
                        m.OffsetY += v.Y / canvasMatrixTransform.Value.M22;
                    }
                    //The key point is that the mouse movement changes are synchronized with the drag curve
                    var searchThumbList = searchResultList.ToList();
                    // The thumbs share one TransformGroup, so the first matrix assignment already
                    // moves them all; later iterations set the same value again.
                    foreach (var dataItem in searchThumbList)
                    {
                        foreach (Transform h in (dataItem.Thumb.RenderTransform as TransformGroup)?.Children ?? Enumerable.Empty<Transform>())
                        {
                            if (h is MatrixTransform transform)
                            {
                                transform.Matrix = m;
                                break;
                            }
                        }
                    }
                }
            }
            e.Handled = true;
        }
        /// <summary>
        /// Turning off image hit testing stops the image from starting a pan under the polygon.
        /// Capturing the mouse keeps the drag alive if the pointer leaves the polygon's outline.
        /// </summary>
        private void cubicBezierPolygon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _image.IsHitTestVisible = false;
            cubicBezierPolygon_IsDragging = true;
            cubicBezierPolygon_DragStartPoint = e.GetPosition(this);
            (sender as CubicBezierPolygon)?.CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// This is the corner the last click or right-click targeted. The context menu handlers,
        /// ContextMenu_Opened and the Bezier drag all act on it, so it must be set before a menu
        /// opens.
        /// </summary>
        private AnchorPoint m_currentAnchorPoint;
        /// <summary>
        /// These are the corner anchor points of every polygon, kept in polygon order. Filtering by
        /// Tag gives a per-polygon list whose index matches PointCollection, and Thumb_Add_Click
        /// inserts new corners at the position that keeps this ordering.
        /// </summary>
        private List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();
        /// <summary>
        /// The same two handle points are reused for whichever corner is selected. Each carries the
        /// selected corner's Key in Tag, so a drag can find the corner it belongs to.
        /// </summary>
        private AnchorPoint m_BezierPoint1 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        private AnchorPoint m_BezierPoint2 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        private Line m_BezierLine1;
        private Line m_BezierLine2;
        /// <summary>
        /// This maps a polygon's Tag string to its polygon element. It is filled and emptied by
        /// BezierPolygons_CollectionChanged.
        /// </summary>
        public Dictionary<string, System.Windows.UIElement> m_uiDictionary = new Dictionary<string, System.Windows.UIElement>();
        /// <summary>
        /// This maps a polygon's Tag string to the TransformGroup shared by all of that polygon's
        /// corner thumbs. getPointPostion reads its offset to report corner positions.
        /// </summary>
        public Dictionary<string, TransformGroup> m_thumbUiDictionary = new Dictionary<string, TransformGroup>();
        /// <summary>
        /// These limit the corner count: ADD does nothing at 20 corners or more, and Remove does
        /// nothing at 3 corners or fewer.
        /// </summary>
        private int m_polygonMaxCount = 20;
        private int m_polygonMinCount = 3;
        /// <summary>
        /// This single selection rectangle is resized, restyled and repositioned by SetMaskSelected
        /// for image and ellipse entries.
        /// </summary>
        private Rectangle m_currentBorder = new Rectangle();
        private double m_borderThickness = 2;
        private SolidColorBrush m_BorderColorBrush = Brushes.Yellow;

        /// <summary>
        /// This is the polygon of the corner being edited. It is set by clicks, drags and most menu
        /// handlers from m_uiDictionary.
        /// </summary>
        private CubicBezierPolygon m_currentpolygon;

        //When a thumbPoint in the ContextMenu is right-clicked, the operation takes effect on the line
        private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This resolves the right-clicked thumb to its anchor point and polygon before the
            // context menu opens, so the menu handlers act on that corner.
            var thumb = (Thumb)sender;
            // Single throws when no anchor point, or more than one, has a Key equal to the thumb's
            // DataContext text, so each Key must be unique.
            var data = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            m_currentAnchorPoint = data;
            m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            e.Handled = true;
        }

        //When a thumbPoint is left-clicked Bessel point will show
        private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This selects the clicked corner alone. When Bezier is enabled on it, the two handles
            // are placed at its control points and joined to the corner by the dashed lines.
            var thumb = (Thumb)sender;
            m_currentAnchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            foreach (var p in m_anchorPoints)
            {
                if (p != m_currentAnchorPoint)
                {
                    p.IsSelected = false;
                }
            }
            m_currentAnchorPoint.IsSelected = true;
            SetBezierLineVisibility(false);
            // The handles are always hidden first, so clicking a corner without Bezier leaves no
            // handles from a previous corner on screen.
            if (m_currentAnchorPoint.IsEnableBezier)
            {
                var polylist = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
                //The purpose of this is to use the angle to get the points of Bezier
                int pointIndex = polylist.IndexOf(m_currentAnchorPoint);
                // This looks up the corner's polygon by its tag. A missing or non-polygon entry is
                // logged, and the handles then stay hidden.
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
                try
                {
                    if (m_currentpolygon == null)
                    {
                        throw new InvalidOperationException(GetType().Name + ".cs Thumb_MouseLeftButtonDown m_currentpolygon is null");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                if (m_currentpolygon != null)
                {
                    // The polygon's canvas offset turns control points, which are in polygon
                    // coordinates, into canvas coordinates for the handles.
                    var logicLeft = Canvas.GetLeft(m_currentpolygon);
                    var logicTop = Canvas.GetTop(m_currentpolygon);

                    // The lines and handles are placed one layer above the corner so they stay
                    // clickable over its thumb.
                    Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
                    Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);

                    // Handle 1 shows control point 2i and handle 2 shows control point 2i-1, or
                    // the last entry for corner 0. BezierThumb_DragDelta writes back to the same
                    // slots. Example: corner 0 of a 4-corner polygon uses entries 0 and 7.
                    m_BezierPoint1.X = m_currentpolygon.ContrlPointCollection[2 * pointIndex].X + logicLeft;
                    m_BezierPoint1.Y = m_currentpolygon.ContrlPointCollection[2 * pointIndex].Y + logicTop;
                    m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint1.Tag = m_currentAnchorPoint.Key;

                    m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint2.Tag = m_currentAnchorPoint.Key;

                    if (pointIndex == 0)
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + logicLeft;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + logicTop;
                    }
                    else
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[2 * pointIndex - 1].X + logicLeft;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[2 * pointIndex - 1].Y + logicTop;
                    }
                    // Each dashed line runs from its handle to the corner point.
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
            }
        }

        // thumb
        private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The handle pressed becomes the selected one and the other is cleared, so only one
            // handle shows as active.
            var thumb = (Thumb)sender;
            if (m_BezierPoint1.Thumb == thumb)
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
        // Update the edges of the polygon
        private void BezierThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // This moves the dragged handle and the control point it stands for by the drag delta,
            // then refreshes the polygon so the curve bends live.
            var thumb = (Thumb)sender;
            // Both handles carry the selected corner's Key in Tag, so m_BezierPoint1.Tag
            // identifies the corner for either handle. When the corner is gone, the drag is logged
            // and ignored.
            m_currentAnchorPoint = m_anchorPoints.Where(p => p.Key == m_BezierPoint1.Tag).FirstOrDefault();
            try
            {
                if (m_currentAnchorPoint == null)
                {
                    throw new InvalidOperationException(GetType().Name + ".cs BezierThumb_DragDelta m_currentAnchorPoint is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
            if (m_currentAnchorPoint == null)
            {
                return;
            }
            // The direct cast throws if the entry for this tag is not a CubicBezierPolygon.
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            var polylist = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            int pointIndex = polylist.IndexOf(m_currentAnchorPoint);
            // Handle 1 edits entry 2i. Handle 2 edits entry 2i-1, or the last entry when the
            // corner index is 0, matching the slots Thumb_MouseLeftButtonDown read the handles
            // from.
            if (m_BezierPoint1.Thumb == thumb)
            {

                m_BezierPoint1.X += e.HorizontalChange;
                m_BezierPoint1.Y += e.VerticalChange;
                m_BezierPoint1.Move();
                m_BezierLine1.X1 = m_BezierPoint1.X;
                m_BezierLine1.Y1 = m_BezierPoint1.Y;
                m_currentpolygon.ContrlPointCollection[2 * pointIndex] = new Point(m_currentpolygon.ContrlPointCollection[2 * pointIndex].X + e.HorizontalChange, m_currentpolygon.ContrlPointCollection[2 * pointIndex].Y + e.VerticalChange);
                m_currentpolygon.Refresh(true);
            }
            else
            {
                m_BezierPoint2.X += e.HorizontalChange;
                m_BezierPoint2.Y += e.VerticalChange;
                m_BezierPoint2.Move();
                m_BezierLine2.X1 = m_BezierPoint2.X;
                m_BezierLine2.Y1 = m_BezierPoint2.Y;
                if (pointIndex == 0)
                {
                    m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + e.HorizontalChange, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + e.VerticalChange);
                }
                else
                {
                    m_currentpolygon.ContrlPointCollection[2 * pointIndex - 1] = new Point(m_currentpolygon.ContrlPointCollection[2 * pointIndex - 1].X + e.HorizontalChange, m_currentpolygon.ContrlPointCollection[2 * pointIndex - 1].Y + e.VerticalChange);
                }
                m_currentpolygon.Refresh(true);
            }
        }

        private void BezierThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // After a handle drag both handles call UpdateLocation, so the next drag starts from
            // where they now are.
            m_BezierPoint1.UpdateLocation();
            m_BezierPoint2.UpdateLocation();
        }

        //Adjust image adaptive to the center method
        private void DoAdaptiveCenterMatrix(Point p, double scale)
        {
            // ScaleAt keeps point p fixed on screen while the rest scales around it. Example: an
            // identity matrix scaled by 2 at (100,100) gets OffsetX -100, so 100 still maps to 2 *
            // 100 - 100 = 100.
            var matrix = this.canvasMatrixTransform.Value;
            matrix.ScaleAt(scale, scale, p.X, p.Y);
            this.canvasMatrixTransform.Matrix = matrix;
        }

        //initialize
        private void InitializeZoom()
        {
            // This fits the image inside the canvas with its aspect ratio kept, centres it, and
            // re-derives the zoom step from the current canvas scale. It does nothing until
            // ZoomImage is set.
            if (ZoomImage == null)
            {
                return;
            }
            // ZoomImage.Width and Height are in device-independent units, so these ratios compare
            // like with like against the canvas's ActualWidth/ActualHeight.
            double width = _canvas.ActualWidth / ZoomImage.Width;
            double height = _canvas.ActualHeight / ZoomImage.Height;

            lastInitImageScale = initImageScale;
            // The smaller ratio is kept so the whole image fits. Example: canvas 800x600 and image
            // 1600x900 give ratios 0.5 and 0.667, and 0.5 is used.
            initImageScale = (width > height ? height : width);
            if (initPointsScale == 0)
            {
                initPointsScale = 1 / initImageScale;
            }
            // The matrix centres the scaled image. Example: 1600 * 0.5 = 800 fills the width,
            // giving offset 0, and 900 * 0.5 = 450 leaves (600 - 450) / 2 = 75 above and below.
            imageMatrixTransform.Matrix = new Matrix(initImageScale, 0, 0, initImageScale, (_canvas.ActualWidth - (ZoomImage.Width * initImageScale)) / 2, (_canvas.ActualHeight - (ZoomImage.Height * initImageScale)) / 2);
            // The zoom step is proportional to the current canvas scale. Example: M11 1, tick
            // frequency 1 and MaxScale 500 give 1 * 5 * 1 / 500 = 0.01 per tick, and at M11 2 the
            // step becomes 0.02.
            ZoomIncrement = (canvasMatrixTransform.Value.M11 * 5) * SliderTickFrequency / MaxScale;
        }

        private void SetPoint()
        {
            // This bakes every PointsControl dot into one bitmap with the image's pixel size, then
            // adds that bitmap as an image on the canvas. Dots are redrawn only by calling this
            // again, so the previous layer is removed first.
            if (canvasChildItem_Image != null && canvasChildItem_Image.Count > 0)
            {
                foreach (var child in canvasChildItem_Image)
                {
                    _canvas.Children.Remove(child);
                }
            }
            // A new list holds only this call's layer, ready for the next call to remove.
            canvasChildItem_Image = new List<Image>();
            DrawingVisual drawingVisual = new DrawingVisual();
            // Get the pixel dimensions of the image
            BitmapSource bitmapSource = ZoomImage as BitmapSource;
            try
            {
                if (bitmapSource == null)
                {
                    throw new InvalidOperationException(GetType().Name + ".cs SetPoint bitmapSource is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
            if (bitmapSource == null)
            {
                return;
            }
            // The layer bitmap takes the source's pixel size and DPI, so its device-independent
            // size matches the source image.
            int pixelWidth = bitmapSource.PixelWidth;
            int pixelHeight = bitmapSource.PixelHeight;
            //Get image DPI
            double dpiX = bitmapSource.DpiX;
            double dpiY = bitmapSource.DpiY;

            // Open a DrawingContext for rendering
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                #region draw on DrawingContext
                // PointsControl is checked on every pass, so a null collection draws nothing and
                // still produces an empty layer.
                for (int i = 0; PointsControl != null && i < PointsControl.Count; i++)
                {
                    Matrix matrix = new Matrix();
                    // The point is divided by 10, scaled by the image fit factor, moved by the
                    // centring offset, and shifted by 1. Example: point (1000, 500), scale 0.5,
                    // canvas 800x600, image 1600x900 give X 100 * 0.5 - 1 + 0 = 49 and Y 50 * 0.5
                    // - 1 + 75 = 99.
                    matrix.OffsetX = PointsControl[i].X / 10 * imageMatrixTransform.Value.M11 - 1 + (_canvas.ActualWidth - ZoomImage.Width * initImageScale) / 2;
                    matrix.OffsetY = PointsControl[i].Y / 10 * imageMatrixTransform.Value.M22 - 1 + (_canvas.ActualHeight - ZoomImage.Height * initImageScale) / 2;
                    Point center = new Point(matrix.OffsetX, matrix.OffsetY);
                    drawingContext.DrawEllipse(Brushes.DarkGreen, null, center, 1, 1);
                }
                #endregion
            }
            // Creates a RenderTargetBitmap object with the same dimensions as the image and adds a drawingvisual to the cache
            RenderTargetBitmap resizedImage = new RenderTargetBitmap(
                pixelWidth, pixelHeight,
                dpiX, dpiY,
                PixelFormats.Pbgra32
            );
            // The visual is rendered once into the bitmap. The dots then cost nothing per frame,
            // but they do not follow later changes to the points.
            resizedImage.Render(drawingVisual);
            // The bitmap is frozen, which makes it read-only and usable from any thread.
            resizedImage.Freeze();
            // The image element is sized to the bitmap's pixel dimensions. Because it is a canvas
            // child, it pans and zooms with everything else.
            System.Windows.Controls.Image item = new Image() { Source = resizedImage, Width = pixelWidth, Height = pixelHeight };
            canvasChildItem_Image.Add(item);
            _canvas.Children.Add(item);
        }
        public void RefreshPoints()
        {
            if (canvasChildItem?.Count > 0)
            {
                foreach (var child in canvasChildItem)
                {
                    Matrix matrix = child.RenderTransform.Value;
                    double initImageScalem10 = this.initImageScale - this.lastInitImageScale;
                    if (initImageScalem10 != 0)
                    {
                        matrix.M11 = initImageScalem10 * this.initPointsScale + matrix.M11;
                        matrix.M22 = initImageScalem10 * this.initPointsScale + matrix.M22;
                    }
                    matrix.OffsetX = ((Point)child.Tag).X * imageMatrixTransform.Value.M11 - child.Width / 2 + (_canvas.ActualWidth - ZoomImage.Width * initImageScale) / 2;
                    matrix.OffsetY = ((Point)child.Tag).Y * imageMatrixTransform.Value.M22 - child.Height / 2 + (_canvas.ActualHeight - ZoomImage.Height * initImageScale) / 2;
                    (child.RenderTransform as MatrixTransform).Matrix = matrix;
                }
            }
        }

        /// <summary>
        /// Control the display of BezierLine
        /// </summary>
        /// <param name="isVisible"></param>
        private void SetBezierLineVisibility(bool isVisible)
        {
            if (isVisible)
            {
                m_BezierPoint1.IsVisibility = true;
                m_BezierPoint2.IsVisibility = true;
                m_BezierLine1.Visibility = Visibility.Visible;
                m_BezierLine2.Visibility = Visibility.Visible;
            }
            else
            {
                m_BezierPoint1.IsVisibility = false;
                m_BezierPoint2.IsVisibility = false;
                m_BezierLine1.Visibility = Visibility.Hidden;
                m_BezierLine2.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Menu items are matched by header text, so these strings must stay identical to those set
        /// in AddContentMenu. Only one of Enable Bezier and Disable Bezier is enabled, depending on
        /// the current corner.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            //If the currently selected anchor point is Bezier then the Enabled Bezier option is disabled
            ContextMenu cm = (ContextMenu)sender;
            // m_currentAnchorPoint has to be set already; the right-button handler on the thumb
            // runs before the menu opens and sets it.
            if (m_currentAnchorPoint.IsEnableBezier)
            {
                foreach (var t in cm.Items)
                {
                    if (t is MenuItem cmItem)
                    {
                        object header = cmItem.Header;
                        string cmHeader = header?.ToString() ?? "";

                        if (cmHeader.ToString().Equals("Enable Bezier"))
                        {
                            cmItem.IsEnabled = false;
                        }
                        else if (cmHeader.ToString().Equals("Disable Bezier"))
                        {
                            cmItem.IsEnabled = true;
                        }
                    }

                }
            }
            else
            {
                foreach (object t in cm.Items)
                {
                    if (t is MenuItem cmItem)
                    {
                        object header = cmItem.Header;
                        string cmHeader = header?.ToString() ?? "";

                        if (cmHeader.ToString().Equals("Enable Bezier"))
                        {
                            cmItem.IsEnabled = true;
                        }
                        else if (cmHeader.ToString().Equals("Disable Bezier"))
                        {
                            cmItem.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This inserts a new corner halfway between the current corner and the next one, wrapping
        /// from the last corner to the first. It adds the corner to the anchor list, the polygon
        /// points and the control points together.
        /// </summary>
        private void Thumb_Add_Click(object sender, RoutedEventArgs e)
        {
            // The index in the global list puts the new anchor point directly after the current
            // one, which keeps the polygon's anchors in corner order.
            var selectedIndex = m_anchorPoints.IndexOf(m_currentAnchorPoint);
            var polylist = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            int pointIndex = polylist.IndexOf(m_currentAnchorPoint);
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            // Every anchor point calls UpdateLocation before the midpoint is taken from their X
            // and Y.
            foreach (var anchorPoint in m_anchorPoints)
            {
                anchorPoint.UpdateLocation();
            }
            // Nothing is added at 20 corners or more.
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
                return;
            var guid = m_currentpolygon.Tag.ToString();
            if (guid == null)
                return;
            // This branch handles corners that have a successor. The midpoint is placed between
            // the corner and the next one, and the new corner goes in right after the current one.
            if (pointIndex >= 0 & pointIndex < polylist.Count - 1)
            {

                var currentThumb = polylist[pointIndex];
                var nextThumb = polylist[pointIndex + 1];
                // The new anchor point takes the current corner's layer and the polygon's tag, so
                // tag filtering and the shared transform see it as part of the same polygon.
                var data = new AnchorPoint((currentThumb.X + nextThumb.X) / 2, (currentThumb.Y + nextThumb.Y) / 2, AnchorPointType.None, guid, m_currentAnchorPoint.Zindex);
                Thumb m_thumb = data.Draw();
                {
                    AddContentMenu(m_thumb);

                    m_thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    m_thumb.MouseMove += Thumb_Polygon_OnMouseMoveSetCursor;
                    m_thumb.DragDelta += Thumb_Polygon_DragDelta;
                    m_thumb.DragStarted += Thumb_DragStarted;
                    m_thumb.DragCompleted += Thumb_DragCompleted;
                    _canvas.Children.Add(m_thumb);
                    // thumbTransformGroup holds the group AddContentMenu most recently read from
                    // m_thumbUiDictionary, and the new thumb renders with that transform.
                    m_thumb.RenderTransform = thumbTransformGroup;
                    m_anchorPoints.Insert(selectedIndex + 1, data);
                    // The polygon point is the midpoint of the two polygon points. Those are in
                    // polygon coordinates, not the thumb's canvas coordinates.
                    Point newPoint = new Point((m_currentpolygon.PointCollection[pointIndex].X + m_currentpolygon.PointCollection[pointIndex + 1].X) / 2,
                        (m_currentpolygon.PointCollection[pointIndex].Y + m_currentpolygon.PointCollection[pointIndex + 1].Y) / 2);
                    m_currentpolygon.PointCollection.Insert(pointIndex + 1, newPoint);

                    // Two control points are inserted for the new corner, both on the corner
                    // itself, so it starts with no bend. Example: current corner 1 of 4 inserts at
                    // 3 and 4, count 8 becomes 10, and the old last entry stays last.
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (pointIndex + 1) - 1, newPoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (pointIndex + 1), newPoint);

                }
            }
            else if (pointIndex == polylist.Count - 1)
            {
                // For the last corner, the midpoint is taken between it and corner 0, closing the
                // loop.
                var currentThumb = polylist[pointIndex];
                var nextThumb = polylist[0];
                var data = new AnchorPoint((currentThumb.X + nextThumb.X) / 2, (currentThumb.Y + nextThumb.Y) / 2, AnchorPointType.None, guid, m_currentAnchorPoint.Zindex);
                Thumb m_thumb = data.Draw();
                {
                    AddContentMenu(m_thumb);

                    m_thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    m_thumb.MouseMove += Thumb_Polygon_OnMouseMoveSetCursor;
                    m_thumb.DragDelta += Thumb_Polygon_DragDelta;
                    m_thumb.DragStarted += Thumb_DragStarted;
                    m_thumb.DragCompleted += Thumb_DragCompleted;
                    _canvas.Children.Add(m_thumb);
                    m_thumb.RenderTransform = thumbTransformGroup;
                    m_anchorPoints.Insert(selectedIndex + 1, data);
                    var logicLeft = Canvas.GetLeft(m_currentpolygon);
                    var logicTop = Canvas.GetTop(m_currentpolygon);
                    // Here the polygon point is derived from the anchor point by removing the
                    // polygon's canvas offset, and it is appended at the end.
                    Point newPoint = new Point(data.X - logicLeft, data.Y - logicTop);
                    m_currentpolygon.PointCollection.Add(newPoint);

                    // Example: corner 3 of 4 inserts at 7 and 8. The old entry 7, the second
                    // handle of corner 0, moves to 9 and is still the last entry.
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (pointIndex + 1) - 1, newPoint);
                    m_currentpolygon.ContrlPointCollection.Insert(2 * (pointIndex + 1), newPoint);

                }
            }
            // The polygon is refreshed once, after all three collections have grown, whichever
            // branch ran.
            m_currentpolygon.Refresh(true);
        }

        private void Thumb_Polygon_OnMouseMoveSetCursor(object sender, MouseEventArgs e)
        {
            Mouse.SetCursor(Cursors.Hand);
            e.Handled = true;
        }
        /// <summary>
        /// This moves a corner by the drag delta, along with its polygon point, its two control
        /// points and any Bezier handles shown for it. Then it writes the first four corners back
        /// to MarginSetting.
        /// </summary>
        private void Thumb_Polygon_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;
            // The dragged thumb's DataContext text must match exactly one anchor point's Key, or
            // Single throws.
            var data = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            var polylist = m_anchorPoints.Where(p => p.Tag == data.Tag).ToList();
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[data.Tag];
            int pointIndex = polylist.IndexOf(data);

            double dh = e.VerticalChange;
            double dw = e.HorizontalChange;

            //Update Thumb Location
            data.X += dw;
            data.Y += dh;
            // Without IsMove the corner is held inside the grid. When an axis is clamped, its
            // delta becomes 0, so the polygon point and control points do not move on that axis
            // for this event.
            if (!IsMove)
            {
                if (data.X<0)
                {
                    data.X = 0;
                    dw = 0;
                }
                else if (data.X > (double)GetValue(ActualWidthProperty))
                {
                    data.X = (double)GetValue(ActualWidthProperty);
                    dw = 0;
                }

                if (data.Y<0)
                {
                    data.Y = 0;
                    dh = 0;
                }
                else if (data.Y >(double)GetValue(ActualHeightProperty))
                {
                    data.Y = (double)GetValue(ActualHeightProperty);
                    dh = 0;
                }
            }
            // Move is called on the corner only after clamping, so the thumb never goes outside
            // the grid in this mode.
            data.Move();

            //update the polygon
            m_currentpolygon.PointCollection[pointIndex] = new Point(m_currentpolygon.PointCollection[pointIndex].X + dw, m_currentpolygon.PointCollection[pointIndex].Y + dh);
            // Both control points shift by the same delta as the corner, so the curve's shape
            // around the corner is kept. Corner 0 uses entries 0 and the last one.
            if (pointIndex == 0)
            {
                m_currentpolygon.ContrlPointCollection[0] = new Point(m_currentpolygon.ContrlPointCollection[pointIndex].X + dw, m_currentpolygon.ContrlPointCollection[pointIndex].Y + dh);
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + dw, m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + dh);
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * pointIndex - 1] = new Point(m_currentpolygon.ContrlPointCollection[2 * pointIndex - 1].X + dw, m_currentpolygon.ContrlPointCollection[2 * pointIndex - 1].Y + dh);
                m_currentpolygon.ContrlPointCollection[2 * pointIndex] = new Point(m_currentpolygon.ContrlPointCollection[2 * pointIndex].X + dw, m_currentpolygon.ContrlPointCollection[2 * pointIndex].Y + dh);
            }
            // Moving the handles and their lines by the same delta keeps them attached to the
            // corner while it is dragged.
            if (data.IsEnableBezier)
            {
                //update the Bezier
                m_BezierPoint1.X += dw;
                m_BezierPoint1.Y += dh;
                m_BezierPoint2.X += dw;
                m_BezierPoint2.Y += dh;

                m_BezierLine1.X1 = m_BezierPoint1.X;
                m_BezierLine1.Y1 = m_BezierPoint1.Y;
                m_BezierLine1.X2 = data.X;
                m_BezierLine1.Y2 = data.Y;

                m_BezierLine2.X1 = m_BezierPoint2.X;
                m_BezierLine2.Y1 = m_BezierPoint2.Y;
                m_BezierLine2.X2 = data.X;
                m_BezierLine2.Y2 = data.Y;

                m_BezierPoint1.Move();
                m_BezierPoint2.Move();
            }
            // Update renderings：Regenerate curves
            m_currentpolygon.Refresh(true);
            // The margins are measured in from the edges: right and bottom use
            // ActualWidth/ActualHeight minus the coordinate. Example: top-right at X 750 in an
            // 800-wide grid writes 50. The polygon needs at least four corners. Because
            // DragStarted unsubscribed, these writes do not feed back into
            // MarginSetting_PropertyChanged.
            if (MarginSetting != null)
            {
                var point = m_currentpolygon.PointCollection[0];
                MarginSetting.HorizontalLeftTopX_Px = point.X;
                MarginSetting.VerticalLeftTopY_Px = point.Y;
                var point1 = m_currentpolygon.PointCollection[1];
                MarginSetting.HorizontalRightTopX_Px = (double)GetValue(ActualWidthProperty) - point1.X;
                MarginSetting.VerticalRightTopY_Px = point1.Y;
                var point2 = m_currentpolygon.PointCollection[2];
                MarginSetting.HorizontalRightBottomX_Px = (double)GetValue(ActualWidthProperty) - point2.X;
                MarginSetting.VerticalRightBottomY_Px = (double)GetValue(ActualHeightProperty) - point2.Y;
                var point3 = m_currentpolygon.PointCollection[3];
                MarginSetting.HorizontalLeftBottomX_Px = point3.X;
                MarginSetting.VerticalLeftBottomY_Px = (double)GetValue(ActualHeightProperty) - point3.Y;
            }
            e.Handled = true;
        }
        //Start dragging，The key points need to be updated with the current coordinates of the drag
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Unsubscribing for the drag stops margin updates from Thumb_Polygon_DragDelta from
            // running MarginSetting_PropertyChanged and moving the corner a second time.
            if (MarginSetting != null)
            {
                MarginSetting.PropertyChanged -= MarginSetting_PropertyChanged;
            }
            var thumb = (Thumb)sender;
            // The dragged corner calls UpdateLocation before any deltas are applied.
            m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single().UpdateLocation();
            e.Handled = true;
        }
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The subscription comes back after the drag, so edits made outside the drag move
            // corners again.
            if (MarginSetting != null)
            {
                MarginSetting.PropertyChanged += MarginSetting_PropertyChanged;
            }
            e.Handled = true;
        }

        /// <summary>
        /// This removes the current corner, its thumb, its polygon point and its two control
        /// points. It does nothing when the polygon has 3 or fewer corners.
        /// </summary>
        private void Thumb_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (m_currentAnchorPoint != null)
            {
                var polylist = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
                //The purpose of this is to use the angle to get the points of Bezier
                int pointIndex = polylist.IndexOf(m_currentAnchorPoint);
                //The number is currently forced and cannot be less than 3 points
                if (m_currentpolygon.PointCollection.Count <= m_polygonMinCount)
                    return;
                else
                {
                    // The thumb is taken off the canvas before its anchor point leaves the list.
                    // The list index found above is still the position in PointCollection.
                    _canvas.Children.Remove(m_currentAnchorPoint.Thumb);
                    m_anchorPoints.Remove(m_currentAnchorPoint);
                    m_currentpolygon.PointCollection.RemoveAt(pointIndex);

                    // Entry 2i is removed first, and 2i-1 is before it, so that index is
                    // unchanged. For corner 0, removing entry 0 shifts everything down, and the
                    // last entry is still the original last one. Example: 5 corners with 10
                    // entries and corner 2 removes entries 4 then 3.
                    m_currentpolygon.ContrlPointCollection.RemoveAt(2 * pointIndex);
                    if (pointIndex == 0)
                        m_currentpolygon.ContrlPointCollection.RemoveAt(m_currentpolygon.ContrlPointCollection.Count - 1);
                    else
                        m_currentpolygon.ContrlPointCollection.RemoveAt(2 * pointIndex - 1);
                    SetBezierLineVisibility(false);

                    m_currentpolygon.Refresh(true);
                }
            }
        }

        /// <summary>
        /// This puts both control points of the current corner onto the corner itself, which
        /// removes its bend, then hides the handles.
        /// </summary>
        private void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
        {
            m_currentAnchorPoint.IsEnableBezier = false;

            var polylist = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            //The purpose of this is to use the angle to get the points of Bezier
            int pointIndex = polylist.IndexOf(m_currentAnchorPoint);
            // The corner's polygon point is used, so the control points land in polygon
            // coordinates like the others.
            var point = m_currentpolygon.PointCollection[pointIndex];
            m_currentpolygon.ContrlPointCollection[2 * pointIndex] = point;
            if (pointIndex == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = point;
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * pointIndex - 1] = point;
            }

            m_currentpolygon.Refresh(true);

            SetBezierLineVisibility(false);
        }

        /// <summary>
        /// This turns on Bezier for the current corner: it takes two nearby curve points from the
        /// polygon as control points, then shows handles and dashed lines at them.
        /// </summary>
        private void Thumb_EnbaleBezier_Click(object sender, RoutedEventArgs e)
        {
            m_currentAnchorPoint.IsEnableBezier = true;
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];
            var polylist = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();
            //The purpose of this is to use the angle to get the points of Bezier
            int pointIndex = polylist.IndexOf(m_currentAnchorPoint);
            var logicLeft = Canvas.GetLeft(m_currentpolygon);
            var logicTop = Canvas.GetTop(m_currentpolygon);

            Panel.SetZIndex(m_BezierLine1, pointIndex + 1);
            Panel.SetZIndex(m_BezierLine2, pointIndex + 1);

            // GetNearestBezierPoints gives the points for this corner. The first goes into entry
            // 2i and the last into entry 2i-1, or the last slot for corner 0. The handles add the
            // canvas offset to them.
            List<Point> points = m_currentpolygon.GetNearestBezierPoints(m_currentpolygon.PointCollection[pointIndex]);

            m_BezierPoint1.X = points.FirstOrDefault().X + logicLeft;
            m_BezierPoint1.Y = points.FirstOrDefault().Y + logicTop;
            m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
            m_BezierPoint1.Tag = m_currentAnchorPoint.Key;

            m_BezierPoint2.X = points.LastOrDefault().X + logicLeft;
            m_BezierPoint2.Y = points.LastOrDefault().Y + logicTop;
            m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
            m_BezierPoint2.Tag = m_currentAnchorPoint.Key;

            // The control point slots match the handle slots used by Thumb_MouseLeftButtonDown and
            // BezierThumb_DragDelta, so later drags edit the same entries.
            m_currentpolygon.ContrlPointCollection[2 * pointIndex] = points.FirstOrDefault();
            if (pointIndex == 0)
            {
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = points.LastOrDefault();
            }
            else
            {
                m_currentpolygon.ContrlPointCollection[2 * pointIndex - 1] = points.LastOrDefault();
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
        /// This holds the four reference-line handles under the keys VerPointStart, VerPointEnd,
        /// HorPointStart and HorPointEnd. The drag handlers look them up by those keys, and
        /// InitControlPoints replaces them on every rebuild.
        /// </summary>
        public Dictionary<string, AnchorPoint> _anchorPointList = new Dictionary<string, AnchorPoint>();

        /// <summary>
        /// xi is the horizontal line's length and yi is the vertical line's length. Handle drags
        /// update them, and line drags read them to keep a line's length when it is clamped at an
        /// edge.
        /// </summary>
        public double xi = 0; //Average Point X Interval：
        public double yi = 0;//CrossPoint Y Distance：
        /// <summary>
        /// This shows the thumbs of the polygon with the given key and hides every other anchor. It
        /// then styles the selection according to the element type and hides the Bezier handles.
        /// Unknown keys do nothing.
        /// </summary>
        public void SetMaskSelected(string guid, bool isEnable)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                var ui = m_uiDictionary[guid];
                //When you switch to a selected state
                foreach (var anchor in m_anchorPoints)
                {
                    // Anchors of other polygons are always hidden, so at most one polygon's
                    // corners are visible.
                    if (anchor.Tag == guid)
                    {
                        if (isEnable)
                        {
                            anchor.IsVisibility = true;
                        }
                        else
                        {
                            anchor.IsVisibility = false;
                        }
                    }
                    else
                    {
                        anchor.IsVisibility = false;
                    }
                }
                //By default, the border wraps around the outside of the graph
                double left = Canvas.GetLeft(ui);
                double top = Canvas.GetTop(ui);
                //If it's a picture,
                if (ui is System.Windows.Controls.Image)
                {
                    var image = ui as Image;
                    try
                    {
                        if (image == null)
                        {
                            throw new InvalidOperationException(GetType().Name + ".cs SetMaskSelected image is null");
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                    if (image != null)
                    {
                        // For images, the rectangle grows by the border thickness on every side,
                        // so its stroke sits outside the picture.
                        left -= m_borderThickness;
                        top -= m_borderThickness;
                        //Color the inner border and surround the outer border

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
                //If it's a round...
                else if (ui is Ellipse)
                {
                    var ellipse = (Ellipse)ui;

                    m_currentBorder.Width = ellipse.Width;
                    m_currentBorder.Height = ellipse.Height;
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
                //If it's a line...
                else if (ui is CubicBezierPolygon)
                {
                    var polygon = (CubicBezierPolygon)ui;
                    // When the polygon is activated
                    polygon.StrokeThickness = 2;
                    // A selected polygon gets a 2-wide outline and no rectangle stroke.
                    // SetPolygonUnselected then sets every other polygon's outline to 0.
                    m_currentBorder.StrokeThickness = 0;
                    SetPolygonUnselected(polygon);
                }

                // Switching selection always hides the Bezier handles, because they belong to a
                // single corner of the previous selection.
                SetBezierLineVisibility(false);

                Canvas.SetLeft(m_currentBorder, left);
                Canvas.SetTop(m_currentBorder, top);
            }
        }

        //Hide the outline of every other polygon and deselect all anchor points
        private void SetPolygonUnselected(CubicBezierPolygon polygon)
        {
            // This sets StrokeThickness to 0 on every polygon on the canvas except the one given
            // (or all of them when null), and clears IsSelected on every anchor point.
            foreach (var child in _canvas.Children)
            {
                if (child is CubicBezierPolygon otherPolygon && otherPolygon != polygon)
                {
                    otherPolygon.StrokeThickness = 0;
                }
            }
            foreach (var anchor in m_anchorPoints)
            {
                anchor.IsSelected = false;
            }
        }

        /// <summary>
        /// This moves one end handle of the horizontal reference line by variation, then redraws
        /// the line between the two handles. It returns the resulting line length for xi.
        /// </summary>
        private double MidpointMovedForHorPoint(double variation, bool isStartPoint)
        {
            AnchorPoint anchorPointOperation;
            AnchorPoint anchorPointRelated;

            if (isStartPoint)
            {
                anchorPointOperation = _anchorPointList["HorPointStart"];
                anchorPointRelated = _anchorPointList["HorPointEnd"];
            }
            else
            {
                anchorPointOperation = _anchorPointList["HorPointEnd"];
                anchorPointRelated = _anchorPointList["HorPointStart"];
            }

            double Xi = 0;
            double variationX = anchorPointOperation.X;
            anchorPointOperation.X += variation;
            // The start handle stays between 0 and 5 short of the end handle; the end handle stays
            // between 5 past the start and ActualWidth - 2. Example: start 330, end 470 and a drag
            // of -400 clamp the start to 0 and return 470.
            if (isStartPoint)
            {
                if (anchorPointOperation.X <= 0)
                {
                    anchorPointOperation.X = 0;
                }
                else if (anchorPointOperation.X >= anchorPointRelated.X - 5)
                {
                    anchorPointOperation.X = anchorPointRelated.X - 5;
                }
            }
            else
            {
                if (anchorPointOperation.X >= this.ActualWidth - 2)
                {
                    anchorPointOperation.X = this.ActualWidth - 2;
                }
                else if (anchorPointOperation.X <= anchorPointRelated.X + 5)
                {
                    anchorPointOperation.X = anchorPointRelated.X + 5;
                }
            }
            // Move_Rect(40, true) repositions the horizontal line's handle; the vertical line's
            // handles use Move_Rect(40).
            anchorPointOperation.Move_Rect(40, true);
            // Point1 is always the left handle and Point2 the right one, whichever handle was
            // dragged.
            if (isStartPoint)
            {
                Xi = anchorPointRelated.X - anchorPointOperation.X;
                _bezierLineHor.Point1 = new Point(anchorPointOperation.X, anchorPointOperation.Y);
                _bezierLineHor.Point2 = new Point(anchorPointRelated.X, anchorPointRelated.Y);
            }
            else
            {
                Xi = anchorPointOperation.X - anchorPointRelated.X;
                _bezierLineHor.Point1 = new Point(anchorPointRelated.X, anchorPointRelated.Y);
                _bezierLineHor.Point2 = new Point(anchorPointOperation.X, anchorPointOperation.Y);
            }
            // Setting the Bezier points equal to the end points makes the reference line a
            // straight segment.
            _bezierLineHor.BezierPoint1 = _bezierLineHor.Point1;
            _bezierLineHor.BezierPoint2 = _bezierLineHor.Point2;
            _bezierLineHor.Refresh();
            return Xi;
        }
        /// <summary>
        /// This mirrors the horizontal version for the vertical line. The start handle stays
        /// between 0 and 5 above the end; the end stays between 5 below the start and ActualHeight
        /// - 2. It returns the length for yi.
        /// </summary>
        private double MidpointMovedForVerPoint(double variation, bool isStartPoint)
        {
            AnchorPoint anchorPointOperation;
            AnchorPoint anchorPointRelated;

            if (isStartPoint)
            {
                anchorPointOperation = _anchorPointList["VerPointStart"];
                anchorPointRelated = _anchorPointList["VerPointEnd"];
            }
            else
            {
                anchorPointOperation = _anchorPointList["VerPointEnd"];
                anchorPointRelated = _anchorPointList["VerPointStart"];
            }

            double Yi = 0;
            double variationY = anchorPointOperation.Y;
            anchorPointOperation.Y += variation;
            if (isStartPoint)
            {
                if (anchorPointOperation.Y <= 0)
                {
                    anchorPointOperation.Y = 0;
                }
                else if (anchorPointOperation.Y >= anchorPointRelated.Y - 5)
                {
                    anchorPointOperation.Y = anchorPointRelated.Y - 5;
                }
            }
            else
            {
                if (anchorPointOperation.Y >= this.ActualHeight - 2)
                {
                    anchorPointOperation.Y = this.ActualHeight - 2;
                }
                else if (anchorPointOperation.Y <= anchorPointRelated.Y + 5)
                {
                    anchorPointOperation.Y = anchorPointRelated.Y + 5;
                }

            }
            anchorPointOperation.Move_Rect(40);
            if (isStartPoint)
            {
                Yi = anchorPointRelated.Y - anchorPointOperation.Y;
                _bezierLineVer.Point1 = new Point(anchorPointOperation.X, anchorPointOperation.Y);
                _bezierLineVer.Point2 = new Point(anchorPointRelated.X, anchorPointRelated.Y);
            }
            else
            {
                Yi = anchorPointOperation.Y - anchorPointRelated.Y;
                _bezierLineVer.Point1 = new Point(anchorPointRelated.X, anchorPointRelated.Y);
                _bezierLineVer.Point2 = new Point(anchorPointOperation.X, anchorPointOperation.Y);
            }
            _bezierLineVer.BezierPoint1 = _bezierLineVer.Point1;
            _bezierLineVer.BezierPoint2 = _bezierLineVer.Point2;
            _bezierLineVer.Refresh();
            return Yi;
        }

        //创建参考线会产生的其他事件；
        private void Diagram_Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
        }
        /// <summary>
        /// This shows the cursor of the handle under the pointer. Single throws if the thumb's
        /// DataContext text matches no reference handle, or more than one.
        /// </summary>
        private void Diagram_Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            var thumb = sender as Thumb;
            AnchorPoint operationPoint = _anchorPointList.Values.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            if (operationPoint != null)
            {
                Mouse.SetCursor(operationPoint.Cursor);
            }
        }
        /// <summary>
        /// The handle's Tag picks which end of which line moves. Horizontal handles use only the
        /// horizontal drag change and vertical handles only the vertical one, and the returned
        /// length is stored in xi or yi.
        /// </summary>
        private void Diagram_Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;
            var operationString = _anchorPointList.Values.Where(o => o.Key == thumb.DataContext.ToString()).Single().Tag;
            switch (operationString)
            {
                case "HorPointStart":
                    xi = MidpointMovedForHorPoint(e.HorizontalChange, true);
                    break;
                case "HorPointEnd":
                    xi = MidpointMovedForHorPoint(e.HorizontalChange, false);
                    break;
                case "VerPointStart":
                    yi = MidpointMovedForVerPoint(e.VerticalChange, true);
                    break;
                case "VerPointEnd":
                    yi = MidpointMovedForVerPoint(e.VerticalChange, false);
                    break;
                default:
                    break;
            }
        }
        private void Diagram_Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var thumb = sender as Thumb;
            AnchorPoint operationPoint = _anchorPointList.Values.Where(o => o.Key == thumb.DataContext.ToString()).Single();
        }

        private Point _startPoint;
        /// <summary>
        /// These are the source bitmap's pixel width and height, filled in cross-measure mode.
        /// </summary>
        public double Wi;
        public double Hi;
        // if DragDelta is not allow cross control
        private bool _isDragging;
        /// <summary>
        /// This is the image's rendered size, captured when the reference lines are created.
        /// </summary>
        public double imgActualWidth = 0.0;      //_image.ActualWidth;
        public double imgActualHeight = 0.0;     //_image.ActualHeight;
        /// <summary>
        /// This starts dragging a whole reference line. It records the press point on the canvas
        /// and its offset from the line's first point, captures the mouse, and takes the view model
        /// used for the rotation checks.
        /// </summary>
        private void _bezierLine_PreviewMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            var bezierLine = sender as BezierLine;
            if (bezierLine != null)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    _isDragging = true;
                    _startPoint = e.GetPosition(_canvas);

                    // This offset from Point1 to the press point is the grab offset MouseMove
                    // tries to keep. Example: a press at (210,300) on a line starting at (200,250)
                    // stores (10,50).
                    lineOrginPoint.X = _startPoint.X - bezierLine.Point1.X;
                    lineOrginPoint.Y = _startPoint.Y - bezierLine.Point1.Y;
                    (sender as BezierLine).CaptureMouse();

                    // The DataContext has to be an AddContentDiagramPageViewModel; the cast throws
                    // otherwise, and MouseMove reads its ImageAngle.
                    vm = (AddContentDiagramPageViewModel)DataContext;
                }
            }
        }

        /// <summary>
        /// This is the grab offset between the press point and the dragged line's Point1, set on
        /// button down.
        /// </summary>
        private Point lineOrginPoint = new Point();
        private AddContentDiagramPageViewModel vm;
        /// <summary>
        /// This moves both ends of a reference line by the mouse delta and clamps them to the image
        /// area. Then it writes the result to the line and its two handles.
        /// </summary>
        private void _bezierLine_MouseMove(object sender, MouseEventArgs e)
        {
            var bezierLine = sender as BezierLine;
            if (bezierLine != null)
            {
                if (_isDragging)
                {
                    var _endPoint = e.GetPosition(_canvas);

                    // calculate the change in mouse position
                    var dragSpan = _endPoint - _startPoint;

                    // Both ends move by the same delta, so the line keeps its length and direction
                    // before clamping.
                    double startPointX = bezierLine.Point1.X + dragSpan.X;
                    double startPointY = bezierLine.Point1.Y + dragSpan.Y;
                    double endPointX = bezierLine.Point2.X + dragSpan.X;
                    double endPointY = bezierLine.Point2.Y + dragSpan.Y;

                    // When the grab offset has drifted more than 3 units on either axis, the extra
                    // is added back, pulling the line under the pointer again. Smaller drift is
                    // ignored.
                    if ((_endPoint.X - bezierLine.Point1.X) != lineOrginPoint.X || (_endPoint.Y - bezierLine.Point1.Y) != lineOrginPoint.Y)
                    {
                        var offsetX = (_endPoint.X - bezierLine.Point1.X) - lineOrginPoint.X;
                        var offsetY = (_endPoint.Y - bezierLine.Point1.Y) - lineOrginPoint.Y;

                        if (Math.Abs(offsetX) > 3 || Math.Abs(offsetY) > 3)
                        {
                            startPointX += offsetX;
                            endPointX += offsetX;
                            startPointY += offsetY;
                            endPointY += offsetY;
                        }
                    }

                    // The limits depend on whether the image is taller than wide, on which line is
                    // dragged, and on whether ImageAngle is 90 or 270. In that case, the image's
                    // width and height swap roles in the limits.
                    if (_image.ActualHeight > _image.ActualWidth)
                    {
                        // For the vertical line, X is held 20 units inside the left and right
                        // limits, with both ends given the same X. Y is held to the image's
                        // vertical extent, and the far end is set from yi so the length holds near
                        // yi when a limit is hit.
                        if (bezierLine.Tag.Equals(LINE_TAGE_VER))
                        {
                            if (vm.ImageAngle == 90 || vm.ImageAngle == 270)
                            {
                                if (startPointX < 20)
                                {
                                    startPointX = 20;
                                    endPointX = 20;
                                }
                                if (endPointX > _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - 20)
                                {
                                    startPointX = _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - 20;
                                    endPointX = _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - 20;
                                }
                                // Example: Height 600 and ActualWidth 400 put the top limit at
                                // 100. The line then runs from 100 to 100 + yi - 2.
                                if (startPointY < (_image.Height - _image.ActualWidth) / 2)
                                {
                                    startPointY = (_image.Height - _image.ActualWidth) / 2;
                                    endPointY = (_image.Height - _image.ActualWidth) / 2 + yi - 2;
                                }
                                if (endPointY > _image.ActualWidth + (_image.Height - _image.ActualWidth) / 2)
                                {
                                    startPointY = _image.ActualWidth + (_image.Height - _image.ActualWidth) / 2 - yi;
                                    endPointY = _image.ActualWidth + (_image.Height - _image.ActualWidth) / 2 - 2;
                                }
                            }
                            else
                            {
                                if (startPointX <= (_image.Width - _image.ActualWidth) / 2 + 20)
                                {
                                    startPointX = (_image.Width - _image.ActualWidth) / 2 + 20;
                                    endPointX = (_image.Width - _image.ActualWidth) / 2 + 20;
                                }
                                if (endPointX >= _image.ActualWidth + (_image.Width - _image.ActualWidth) / 2 - 20)
                                {
                                    startPointX = _image.ActualWidth + (_image.Width - _image.ActualWidth) / 2 - 20;
                                    endPointX = _image.ActualWidth + (_image.Width - _image.ActualWidth) / 2 - 20;
                                }
                                if (startPointY < (_image.Height - _image.ActualHeight) / 2)
                                {
                                    startPointY = (_image.Height - _image.ActualHeight) / 2;
                                    endPointY = (_image.Height - _image.ActualHeight) / 2 + yi - 2;
                                }
                                if (endPointY > _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2)
                                {
                                    startPointY = _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - yi;
                                    endPointY = _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - 2;
                                }
                            }
                        }
                        else
                        {
                            // For the horizontal line, X is clamped to the image edges with the
                            // length held near xi, and Y is held 20 units inside the top and
                            // bottom limits.
                            if (vm.ImageAngle == 90 || vm.ImageAngle == 270)
                            {
                                if (startPointX <= 0)
                                {
                                    startPointX = 0;
                                    endPointX = xi;
                                }
                                if (endPointX >= _image.ActualHeight - 2)
                                {
                                    startPointX = _image.ActualHeight - xi;
                                    endPointX = _image.ActualHeight - 2;
                                }
                                if (startPointY < (_image.Height - _image.ActualWidth) / 2 + 20)
                                {
                                    startPointY = (_image.Height - _image.ActualWidth) / 2 + 20;
                                    endPointY = (_image.Height - _image.ActualWidth) / 2 + 20;
                                }
                                if (endPointY > _image.ActualWidth + (_image.Height - _image.ActualWidth) / 2 - 20)
                                {
                                    startPointY = _image.ActualWidth + (_image.Height - _image.ActualWidth) / 2 - 20;
                                    endPointY = _image.ActualWidth + (_image.Height - _image.ActualWidth) / 2 - 20;
                                }
                            }
                            else
                            {
                                if (startPointX <= (_image.Width - _image.ActualWidth) / 2)
                                {
                                    startPointX = (_image.Width - _image.ActualWidth) / 2;
                                    endPointX = (_image.Width - _image.ActualWidth) / 2 + xi - 2;
                                }
                                if (endPointX >= _image.ActualWidth + (_image.Width - _image.ActualWidth) / 2)
                                {
                                    startPointX = _image.ActualWidth + (_image.Width - _image.ActualWidth) / 2 - xi;
                                    endPointX = _image.ActualWidth + (_image.Width - _image.ActualWidth) / 2 - 2;
                                }
                                if (startPointY < (_image.Height - _image.ActualHeight) / 2 + 20)
                                {
                                    startPointY = (_image.Height - _image.ActualHeight) / 2 + 20;
                                    endPointY = (_image.Height - _image.ActualHeight) / 2 + 20;
                                }
                                if (endPointY > _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - 20)
                                {
                                    startPointY = _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - 20;
                                    endPointY = _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - 20;
                                }
                            }
                        }
                    }
                    else
                    {
                        // For an image at least as wide as tall, the same four cases repeat with
                        // that orientation's limits.
                        if (bezierLine.Tag.Equals(LINE_TAGE_VER))
                        {
                            if (vm.ImageAngle == 90 || vm.ImageAngle == 270)
                            {
                                if (startPointX <= ((_image.Width - _image.ActualHeight) / 2 + 20))
                                {
                                    startPointX = (_image.Width - _image.ActualHeight) / 2 + 20;
                                    endPointX = (_image.Width - _image.ActualHeight) / 2 + 20;
                                }
                                if (endPointX >= _image.ActualHeight + (_image.Width - _image.ActualHeight) / 2 - 20)
                                {
                                    startPointX = _image.ActualHeight + (_image.Width - _image.ActualHeight) / 2 - 20;
                                    endPointX = _image.ActualHeight + (_image.Width - _image.ActualHeight) / 2 - 20;
                                }
                                if (startPointY < ((_image.Height - _image.ActualWidth) / 2))
                                {
                                    startPointY = (_image.Height - _image.ActualWidth) / 2;
                                    endPointY = (_image.Height - _image.ActualWidth) / 2 + yi - 2;
                                }
                                if (endPointY > _image.ActualWidth + (_image.Height - _image.ActualWidth) / 2)
                                {
                                    startPointY = _image.ActualWidth + (_image.Height - _image.ActualWidth) / 2 - yi;
                                    endPointY = _image.ActualWidth + (_image.Height - _image.ActualWidth) / 2 - 2;
                                }
                            }
                            else
                            {
                                if (startPointX < 20)
                                {
                                    startPointX = 20;
                                    endPointX = 20;
                                }
                                if (startPointX > _image.ActualWidth - 20)
                                {
                                    startPointX = _image.ActualWidth - 20;
                                    endPointX = _image.ActualWidth - 20;
                                }
                                if (startPointY < ((_image.Height - _image.ActualHeight) / 2))
                                {
                                    startPointY = (_image.Height - _image.ActualHeight) / 2;
                                    endPointY = (_image.Height - _image.ActualHeight) / 2 + yi - 2;
                                }
                                if (endPointY > _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2)
                                {
                                    startPointY = _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - yi;
                                    endPointY = _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - 2;
                                }
                            }
                        }
                        else
                        {
                            if (vm.ImageAngle == 90 || vm.ImageAngle == 270)
                            {
                                if (startPointX <= (_image.Width - _image.ActualHeight) / 2)
                                {
                                    startPointX = (_image.Width - _image.ActualHeight) / 2;
                                    endPointX = (_image.Width - _image.ActualHeight) / 2 + xi - 2;
                                }
                                if (endPointX >= _image.ActualHeight + (_image.Width - _image.ActualHeight) / 2)
                                {
                                    startPointX = _image.ActualHeight + (_image.Width - _image.ActualHeight) / 2 - xi;
                                    endPointX = _image.ActualHeight + (_image.Width - _image.ActualHeight) / 2 - 2;
                                }
                                if (startPointY < (_image.Height - _image.ActualWidth) / 2 + 20)
                                {
                                    startPointY = (_image.Height - _image.ActualWidth) / 2 + 20;
                                    endPointY = (_image.Height - _image.ActualWidth) / 2 + 20;
                                }
                                if (endPointY > _image.ActualWidth + (_image.Height - _image.ActualWidth) / 2 - 20)
                                {
                                    startPointY = _image.ActualWidth + (_image.Height - _image.ActualWidth) / 2 - 20;
                                    endPointY = _image.ActualWidth + (_image.Height - _image.ActualWidth) / 2 - 20;
                                }
                            }
                            else
                            {
                                if (startPointX <= 0)
                                {
                                    startPointX = 0;
                                    endPointX = xi;
                                }
                                if (endPointX >= _image.ActualWidth - 2)
                                {
                                    startPointX = _image.ActualWidth - xi;
                                    endPointX = _image.ActualWidth - 2;
                                }
                                if (startPointY < (_image.Height - _image.ActualHeight) / 2 + 20)
                                {
                                    startPointY = (_image.Height - _image.ActualHeight) / 2 + 20;
                                    endPointY = (_image.Height - _image.ActualHeight) / 2 + 20;
                                }
                                if (endPointY > _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - 20)
                                {
                                    startPointY = _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - 20;
                                    endPointY = _image.ActualHeight + (_image.Height - _image.ActualHeight) / 2 - 20;
                                }
                            }
                        }
                    }

                    // The line is written only after all clamps, as a straight segment whose
                    // Bezier points equal its ends.
                    bezierLine.Point1 = new Point(startPointX, startPointY);
                    bezierLine.Point2 = new Point(endPointX, endPointY);
                    bezierLine.BezierPoint1 = bezierLine.Point1;
                    bezierLine.BezierPoint2 = bezierLine.Point2;
                    AnchorPoint operationPoint = new AnchorPoint();
                    AnchorPoint secondPoint = new AnchorPoint();
                    // The line's Tag picks its handle pair. The handles take the clamped ends, so
                    // handles and line stay in step.
                    if (bezierLine.Tag.Equals(LINE_TAGE_VER))
                    {
                        operationPoint = _anchorPointList["VerPointStart"];
                        secondPoint = _anchorPointList["VerPointEnd"];
                    }
                    else
                    {
                        operationPoint = _anchorPointList["HorPointStart"];
                        secondPoint = _anchorPointList["HorPointEnd"];
                    }
                    operationPoint.X = startPointX;
                    operationPoint.Y = startPointY;
                    secondPoint.X = endPointX;
                    secondPoint.Y = endPointY;

                    if (bezierLine.Tag.Equals(LINE_TAGE_VER))
                    {
                        operationPoint.Move_Rect(40);
                        secondPoint.Move_Rect(40);
                    }
                    else
                    {
                        operationPoint.Move_Rect(40, true);
                        secondPoint.Move_Rect(40, true);
                    }

                    bezierLine.Refresh();
                    // The clamped result is not fed back into _startPoint, so the next move is
                    // measured from the raw mouse position.
                    _startPoint = _endPoint;
                }
            }
        }

        /// <summary>
        /// This ends a line drag on button up and releases the capture taken on button down. Both
        /// reference lines use it.
        /// </summary>
        private void _bezierLineHor_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var bezierLine = sender as BezierLine;
            if (bezierLine != null)
            {
                _isDragging = false;
                bezierLine.ReleaseMouseCapture();
            }
        }

        private void _bezierLineVer_MouseLeave(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// Both lines show the four-way move cursor on hover, as they can be dragged in any
        /// direction.
        /// </summary>
        private void _bezierLineVer_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is BezierLine line)
            {
                line.Cursor = Cursors.SizeAll;
            }
        }

        /// <summary>
        /// This is the shared thumb transform group AddContentMenu last looked up. Thumb_Add_Click
        /// assigns it to the thumbs it creates.
        /// </summary>
        private TransformGroup thumbTransformGroup;

        /// <summary>
        /// This builds a new four-item context menu for a corner thumb: ADD, Remove, Enable Bezier,
        /// and Disable Bezier, which starts disabled. ContextMenu_Opened switches the last two by
        /// header text.
        /// </summary>
        private void AddContentMenu(Thumb m_thumb)
        {
            m_thumb.ContextMenu = new ContextMenu();
            m_thumb.ContextMenu.Opened += new RoutedEventHandler(this.ContextMenu_Opened);
            m_thumb.MouseRightButtonDown += Thumb_MouseRightButtonDown;

            // The thumb's Tag must be a key in m_thumbUiDictionary, or the lookup throws. Thumbs
            // made for a polygon get its key before this runs.
            var group = m_thumb.Tag.ToString();
            if (group != null)
            {
                thumbTransformGroup = m_thumbUiDictionary[group];
            }
            //ADD button
            var item_add = new MenuItem();
            item_add.Header = "ADD";
            item_add.Click += Thumb_Add_Click;
            m_thumb.ContextMenu.Items.Add(item_add);
            //Remove button
            var item_delete = new MenuItem();
            item_delete.Header = "Remove";
            item_delete.Click += Thumb_Remove_Click;
            m_thumb.ContextMenu.Items.Add(item_delete);
            //Enable Bezier button
            var item_enableBezier = new MenuItem();
            item_enableBezier.Header = "Enable Bezier";
            item_enableBezier.Click += Thumb_EnbaleBezier_Click;
            m_thumb.ContextMenu.Items.Add(item_enableBezier);
            //Disable Bezier button
            var item_disableBezier = new MenuItem();
            item_disableBezier.Header = "Disable Bezier";
            item_disableBezier.Click += Thumb_DisableBezier_Click;
            item_disableBezier.IsEnabled = false;
            m_thumb.ContextMenu.Items.Add(item_disableBezier);
        }

        /// <summary>
        /// This returns the corners of the polygon with the given key in source-image coordinates.
        /// Each is the thumb centre plus the shared drag offset, minus the centring offset, divided
        /// by the fit scale.
        /// </summary>
        public List<Point> getPointPostion(string guid)
        {

            List<System.Windows.Point> polyPoints = new List<System.Windows.Point>();
            var collection = m_anchorPoints.Where(x => x.Tag == guid);
            var newPoints = m_thumbUiDictionary[guid].Value;
            foreach (var data in collection)
            {
                // Example: X 95, Width 10, offset 0, centring 0 and scale 0.5 give (5 + 0 + 95 -
                // 0) / 0.5 = 200. Y 120, Height 10 and centring 75 give (5 + 120 - 75) / 0.5 =
                // 100. The canvas's own pan and zoom do not enter the result.
                polyPoints.Add(new Point(((data.Width / 2) + newPoints.OffsetX + data.X - (_canvas.ActualWidth - ZoomImage.Width * initImageScale) / 2) / (initImageScale),
                    ((data.Height / 2) + newPoints.OffsetY + data.Y - (_canvas.ActualHeight - ZoomImage.Height * initImageScale) / 2) / (initImageScale)));


            }
            return polyPoints;
        }

        //The orientation of the drawing surface(which reference line)
        #region ReferenceLine
        private const string LINE_TAGE_VER = "Ver";
        /// <summary>
        /// These tags on the two reference lines choose the clamping branch and the handle pair in
        /// the line drag handler.
        /// </summary>
        private const string LINE_TAGE_HOR = "Hor";

        //Reference line beziers
        public BezierLine _bezierLineHor = new BezierLine();
        /// <summary>
        /// There are two reference lines, horizontal and vertical; InitControlPoints configures
        /// them and adds them to the canvas each time it runs.
        /// </summary>
        public BezierLine _bezierLineVer = new BezierLine();

        /// <summary>
        /// These are the current end handles of the reference lines. InitControlPoints uses them to
        /// find and remove the previous thumbs before creating new ones.
        /// </summary>
        private AnchorPoint verPointStart;
        private AnchorPoint verPointEnd;
        private AnchorPoint horPointStart;
        private AnchorPoint horPointEnd;

        private const int RULE_MIN_SIZE = 5;

        //Initialize the content
        //Rectangles, lines
        private void InitControlPoints()
        {
            // This rebuilds the cross-measure reference lines around the grid centre. The blue
            // vertical line runs from 70 above to 70 below the centre, and the red horizontal line
            // from 70 left to 70 right. It replaces any earlier handles, both on the canvas and in
            // _anchorPointList.
            Wi = ((BitmapSource)_image.Source).PixelWidth;
            Hi = ((BitmapSource)_image.Source).PixelHeight;

            imgActualWidth = _image.ActualWidth;
            imgActualHeight = _image.ActualHeight;

            //Init areas
            // Create a brush color
            SolidColorBrush strokeBrush = new SolidColorBrush(Color.FromRgb(0, 112, 192));

            #region The initial point of vertical line
            // An earlier start handle is found by DataContext and removed, so repeated
            // initialisation leaves one handle per end.
            var item1 = _canvas.Children.OfType<FrameworkElement>()
                .FirstOrDefault(e => verPointStart != null && e.DataContext == verPointStart.Thumb.DataContext);
            if (item1 != null)
                //Thumb move events and initial points are generated once,With this code removing the original
                _canvas.Children.Remove(item1);
            //Create a dot
            verPointStart = new AnchorPoint((this.ActualWidth / 2), (this.ActualHeight / 2) - 70, AnchorPointType.N, "VerPointStart", 15);

            // The handle is drawn as a 40 by 2 bar for the vertical line; the horizontal line's
            // handles use 2 by 40 with the extra flag.
            verPointStart.Draw_Rect(40, 2, strokeBrush);
            _canvas.Children.Add(verPointStart.Thumb);

            // The handle drag events change the line length, while dragging the line itself moves
            // it whole.
            verPointStart.Thumb.PreviewMouseLeftButtonDown += Diagram_Thumb_MouseLeftButtonDown;
            verPointStart.Thumb.DragDelta += Diagram_Thumb_DragDelta;
            verPointStart.Thumb.MouseMove += Diagram_Thumb_MouseMove;
            verPointStart.Thumb.DragCompleted += Diagram_Thumb_DragCompleted;
            // Removing the key before adding it is needed because Dictionary.Add throws on an
            // existing key.
            if (_anchorPointList.ContainsKey("VerPointStart"))
            {
                _anchorPointList.Remove("VerPointStart");
                _anchorPointList.Add("VerPointStart", verPointStart);
            }
            else
            {
                _anchorPointList.Add("VerPointStart", verPointStart);
            }

            // The earlier end handle is found the same way and removed before its replacement is
            // created.
            var item2 = _canvas.Children.OfType<FrameworkElement>()
      .FirstOrDefault(e => verPointEnd != null && e.DataContext == verPointEnd.Thumb.DataContext);
            if (item2 != null)
                //Thumb move events and initial points are generated once,With this code removing the original
                _canvas.Children.Remove(verPointEnd.Thumb);

            //Create a dot
            verPointEnd = new AnchorPoint((this.ActualWidth / 2), (this.ActualHeight / 2) + 70, AnchorPointType.S, "VerPointEnd", 15);
            verPointEnd.Draw_Rect(40, 2, strokeBrush);
            _canvas.Children.Add(verPointEnd.Thumb);

            verPointEnd.Thumb.PreviewMouseLeftButtonDown += Diagram_Thumb_MouseLeftButtonDown;
            verPointEnd.Thumb.DragDelta += Diagram_Thumb_DragDelta;
            verPointEnd.Thumb.MouseMove += Diagram_Thumb_MouseMove;
            verPointEnd.Thumb.DragCompleted += Diagram_Thumb_DragCompleted;
            if (_anchorPointList.ContainsKey("VerPointEnd"))
            {
                _anchorPointList.Remove("VerPointEnd");
                _anchorPointList.Add("VerPointEnd", verPointEnd);
            }
            else
            {
                _anchorPointList.Add("VerPointEnd", verPointEnd);
            }

            //Set the properties of the vertical reference line and refresh it
            _bezierLineVer.StrokeThickness = 4;
            // The line's ends and its Bezier points are all set to the handle positions, so it
            // starts as a straight segment.
            _bezierLineVer.Stroke = strokeBrush;
            _bezierLineVer.Point1 = new Point(verPointStart.X, verPointStart.Y);
            _bezierLineVer.Point2 = new Point(verPointEnd.X, verPointEnd.Y);
            _bezierLineVer.BezierPoint1 = new Point(verPointStart.X, verPointStart.Y);
            _bezierLineVer.BezierPoint2 = new Point(verPointEnd.X, verPointEnd.Y);
            // The vertical line uses left-button preview down, MouseMove and left-button preview
            // up; the horizontal line below uses any-button preview events.
            _bezierLineVer.PreviewMouseLeftButtonDown += _bezierLine_PreviewMouseButtonDown;
            _bezierLineVer.MouseMove += _bezierLine_MouseMove;
            _bezierLineVer.MouseEnter += _bezierLineVer_MouseEnter;
            _bezierLineVer.MouseLeave += _bezierLineVer_MouseLeave;
            _bezierLineVer.PreviewMouseLeftButtonUp += _bezierLineHor_PreviewMouseUp;
            // The tag picks the vertical branches in the line drag handler.
            _bezierLineVer.Tag = LINE_TAGE_VER;
            // ZIndex 14 puts the line just under its handles, which were created with ZIndex 15,
            // so the handles stay on top and can be grabbed.
            Panel.SetZIndex(_bezierLineVer, 14);
            this._bezierLineVer.Refresh();

            //Draw the selected reference line on the drawing surface
            _canvas.Children.Remove(_bezierLineVer);
            // Removing before adding keeps exactly one copy of the line on the canvas however
            // often this runs.
            _canvas.Children.Add(_bezierLineVer);
            // yi starts as the gap between the two vertical handles, which were created 70 above
            // and 70 below the centre.
            yi = _bezierLineVer.BezierPoint2.Y - _bezierLineVer.BezierPoint1.Y;
            #endregion

            #region The initial point of horizontal line
            // Create a brush color
            strokeBrush = new SolidColorBrush(Color.FromRgb(255, 0, 0));

            // The horizontal handles go through the same find-and-remove, create and register
            // steps as the vertical ones.
            var item3 = _canvas.Children.OfType<FrameworkElement>()
                .FirstOrDefault(e => horPointStart != null && e.DataContext == horPointStart.Thumb.DataContext);
            if (item3 != null)
                //Thumb move events and initial points are generated once,With this code removing the original
                _canvas.Children.Remove(horPointStart.Thumb);

            //Create a dot
            horPointStart = new AnchorPoint((this.ActualWidth / 2) - 70, (this.ActualHeight / 2), AnchorPointType.W, "HorPointStart", 15);
            // The 2 by 40 size with the true flag draws the horizontal line's handles.
            horPointStart.Draw_Rect(2, 40, strokeBrush, true);
            _canvas.Children.Add(horPointStart.Thumb);

            horPointStart.Thumb.PreviewMouseLeftButtonDown += Diagram_Thumb_MouseLeftButtonDown;
            horPointStart.Thumb.DragDelta += Diagram_Thumb_DragDelta;
            horPointStart.Thumb.MouseMove += Diagram_Thumb_MouseMove;
            horPointStart.Thumb.DragCompleted += Diagram_Thumb_DragCompleted;
            if (_anchorPointList.ContainsKey("HorPointStart"))
            {
                _anchorPointList.Remove("HorPointStart");
                _anchorPointList.Add("HorPointStart", horPointStart);
            }
            else
            {
                _anchorPointList.Add("HorPointStart", horPointStart);
            }

            var item4 = _canvas.Children.OfType<FrameworkElement>()
                .FirstOrDefault(e => horPointEnd != null && e.DataContext == horPointEnd.Thumb.DataContext);
            if (item4 != null)
                //Thumb move events and initial points are generated once,With this code removing the original
                _canvas.Children.Remove(horPointEnd.Thumb);

            //Create a dot
            horPointEnd = new AnchorPoint(this.ActualWidth / 2 + 70, this.ActualHeight / 2, AnchorPointType.E, "HorPointEnd", 15);
            horPointEnd.Draw_Rect(2, 40, strokeBrush, true);
            _canvas.Children.Add(horPointEnd.Thumb);

            horPointEnd.Thumb.PreviewMouseLeftButtonDown += Diagram_Thumb_MouseLeftButtonDown;
            horPointEnd.Thumb.DragDelta += Diagram_Thumb_DragDelta;
            horPointEnd.Thumb.MouseMove += Diagram_Thumb_MouseMove;
            horPointEnd.Thumb.DragCompleted += Diagram_Thumb_DragCompleted;
            if (_anchorPointList.ContainsKey("HorPointEnd"))
            {
                _anchorPointList.Remove("HorPointEnd");
                _anchorPointList.Add("HorPointEnd", horPointEnd);
            }
            else
            {
                _anchorPointList.Add("HorPointEnd", horPointEnd);
            }

            //Set the properties of the horizontal reference line and refresh it
            _bezierLineHor.StrokeThickness = 4;
            _bezierLineHor.Stroke = strokeBrush;
            _bezierLineHor.Point1 = new Point(horPointStart.X, horPointStart.Y);
            _bezierLineHor.Point2 = new Point(horPointEnd.X, horPointEnd.Y);
            _bezierLineHor.BezierPoint1 = new Point(horPointStart.X, horPointStart.Y);
            _bezierLineHor.BezierPoint2 = new Point(horPointEnd.X, horPointEnd.Y);
            // These preview events carry any mouse button. The down handler itself only starts a
            // drag when the left button is pressed.
            _bezierLineHor.PreviewMouseDown += _bezierLine_PreviewMouseButtonDown;
            _bezierLineHor.PreviewMouseMove += _bezierLine_MouseMove;
            _bezierLineHor.MouseEnter += _bezierLineVer_MouseEnter;
            _bezierLineHor.MouseLeave += _bezierLineVer_MouseLeave;
            _bezierLineHor.PreviewMouseUp += _bezierLineHor_PreviewMouseUp;
            _bezierLineHor.Tag = LINE_TAGE_HOR;
            Panel.SetZIndex(_bezierLineHor, 14);
            this._bezierLineHor.Refresh();

            //Draw the selected reference line on the drawing surface
            _canvas.Children.Remove(_bezierLineHor);
            _canvas.Children.Add(_bezierLineHor);
            // xi starts as the gap between the two horizontal handles, set from their positions 70
            // left and 70 right of the centre.
            xi = _bezierLineHor.BezierPoint2.X - _bezierLineHor.BezierPoint1.X;
            #endregion
        }
        #endregion
        #endregion
    }
}
