/*
 * Lets the user lay a vertical and a horizontal ruler over an image in a zoomable grid, each with
 * two draggable end handles, and turns the ruler lengths into a per-axis scale factor when the
 * dialog is confirmed. Dragging a handle or a whole ruler updates the AnchorPoint, redraws the
 * BezierLine and stores the ruler's span in zoomGrid.xi or zoomGrid.yi. Changing the rotation in
 * the combo box rotates and rescales the image and swaps the ruler colours. On confirm,
 * SetTransformPageScale divides the view model's SizeX/SizeY times the image size by those spans,
 * clamps each result and stores it in Scaling before the window closes with Tag set to true.
 */
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Interaction logic for AddContentDiagramPage.xaml
    /// </summary>
    public partial class AddContentDiagramPage : Page
    {
        /// <summary>
        /// View model shared with the XAML bindings; it supplies ImgPath, ImageAngle, SizeX, SizeY
        /// and SliderValue.
        /// </summary>
        public AddContentDiagramPageViewModel _vm;
        /// <summary>
        /// Ruler handles keyed by "VerPointStart", "VerPointEnd", "HorPointStart" and
        /// "HorPointEnd"; the drag handlers look entries up by these exact keys.
        /// </summary>
        private Dictionary<string, AnchorPoint> _anchorPointList = new Dictionary<string, AnchorPoint>();
        /// <summary>
        /// Result read after the window closes: X and Z hold the horizontal and vertical scale
        /// factors, and Y is always 1.
        /// </summary>
        public IIAVector3 Scaling = new IIAVector3(1.0f, 1.0f, 1.0f);
        private BezierLine _bezierLineHor = new BezierLine();
        private BezierLine _bezierLineVer = new BezierLine();
        /// <summary>
        /// Set only by ComboBox_SelectionChanged for a rotated (90 or 270) non-square image, and
        /// used by SetTransformPageScale in that same case.
        /// </summary>
        private double uniformScale;
        /// <summary>
        /// Tag values on the two BezierLines, which let the shared line-drag handler tell which
        /// axis it is moving.
        /// </summary>
        private const string LINE_TAGE_VER = "Ver";
        private const string LINE_TAGE_HOR = "Hor";
        /// <summary>
        /// Smallest gap in pixels allowed between the two handles of one ruler.
        /// </summary>
        private const int RULE_MIN_SIZE = 50;

        public AddContentDiagramPage(string imgPath)
        {
            // ImgPath is set before InitializeComponent and DataContext after it, so the bindings
            // see a view model that already holds the path.
            _vm = new AddContentDiagramPageViewModel();
            _vm.ImgPath = imgPath;
            InitializeComponent();
            DataContext = _vm;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Confirm: computes Scaling from the current ruler spans, then closes with Tag true so the
        /// caller knows Scaling is valid.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // Must run before CloseWindow, while the grid and image still have their ActualWidth
            // and ActualHeight.
            SetTransformPageScale();

            Tag = true;
            Utilities.Utilities.CloseWindow(this);
        }

        private void Button_Click_Cancel(object sender, RoutedEventArgs e)
        {
            // Tag false tells the caller to ignore Scaling, which keeps its previous value.
            Tag = false;
            Utilities.Utilities.CloseWindow(this);
        }
        /// <summary>
        /// Whole-ruler drag state: set on mouse down over a line, cleared on mouse up, and
        /// _startPoint is moved forward on each move.
        /// </summary>
        private bool _isDragging;
        private Point _startPoint;
        private void canvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the tunnelling mouse-down as handled also marks the paired bubbling
            // MouseDown, so ordinary handlers further along do not react to presses on the canvas.
            e.Handled = true;
        }

        /// <summary>
        /// Scale factor per axis = real size × image pixels ÷ ruler span. Example: SizeX 100, image
        /// ActualWidth 800 and ruler span xi 400 give 100 × 800 ÷ 400 = 200.
        /// </summary>
        private void SetTransformPageScale()
        {
            var xScaling = 0f;
            var yScaling = 0f;
            // Both branches multiply yi by the grid's height-to-width ratio, and a square image
            // leaves yi unchanged. zoomGrid.yi itself is overwritten, and the window closes right
            // after, so this runs once per confirm.
            if (zoomGrid._image.ActualWidth > zoomGrid._image.ActualHeight)
            {

                zoomGrid.yi = zoomGrid.yi * (zoomGrid.ActualHeight / zoomGrid.ActualWidth);
            }
            else if (zoomGrid._image.ActualWidth < zoomGrid._image.ActualHeight)
            {

                zoomGrid.yi = zoomGrid.yi / (zoomGrid.ActualWidth / zoomGrid.ActualHeight);
            }

            // At 90 or 270 degrees on a non-square image the rulers lie across the swapped axes,
            // so the horizontal size is divided by the vertical span and the reverse, each span
            // first divided by uniformScale.
            if (_vm.ImageAngle == 90 || _vm.ImageAngle == 270)
            {
                if (zoomGrid.Wi != zoomGrid.Hi)
                {
                    // Example: SizeX 50, ActualWidth 600, yi 150 and uniformScale 1.5 give 50 ×
                    // 600 ÷ (150 ÷ 1.5) = 300.
                    xScaling = Convert.ToSingle(_vm.SizeX * zoomGrid._image.ActualWidth / (zoomGrid.yi / uniformScale));
                    yScaling = Convert.ToSingle(_vm.SizeY * zoomGrid._image.ActualHeight / (zoomGrid.xi / uniformScale));
                }
                else
                {
                    xScaling = Convert.ToSingle(_vm.SizeX * zoomGrid._image.ActualWidth / zoomGrid.xi);
                    yScaling = Convert.ToSingle(_vm.SizeY * zoomGrid._image.ActualHeight / zoomGrid.yi);
                }
            }
            else
            {
                xScaling = Convert.ToSingle(_vm.SizeX * zoomGrid._image.ActualWidth / zoomGrid.xi);
                yScaling = Convert.ToSingle(_vm.SizeY * zoomGrid._image.ActualHeight / zoomGrid.yi);
            }
            // Each factor is clamped before storing; the vertical factor goes into Z, not Y.
            Scaling = new IIAVector3(ResetScalingValue(xScaling), 1f, ResetScalingValue(yScaling));
        }


        /// <summary>
        /// Passes the value with 3 to Utilities.GetNumberFloat2, then clamps the result to 0.001
        /// through 500. Example: 0.0004 becomes 0.001 and 812.3 becomes 500.
        /// </summary>
        float ResetScalingValue(float value)
        {
            float newValue = 0.0f;
            newValue = Utilities.Utilities.GetNumberFloat2(value, 3);
            if (newValue < 0.001f)
            {
                newValue = 0.001f;
            }
            if (newValue > 500f)
            {
                newValue = 500.0f;
            }
            return newValue;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Width and Height are NaN until the image is given an explicit size, and the scale
            // below needs both, so nothing is done before then.
            if (double.IsNaN(zoomGrid._image.Width) || double.IsNaN(zoomGrid._image.Height))
                return;

            double scaleX = 0;
            double scaleY = 0;
            // The group applies the rotation first and the scale second, so the scale acts on the
            // axes as they appear on screen after rotating.
            TransformGroup transformGroup = new TransformGroup();
            ScaleTransform scaleTransform = new ScaleTransform();
            //==========放入画图，会自动旋转90提高图，重设定顺时针旋转90
            zoomGrid._image.RenderTransformOrigin = new Point(0.5, 0.5);
            transformGroup.Children.Add(new RotateTransform(_vm.ImageAngle));
            // At 90 or 270 degrees the on-screen vertical ruler measures the image's original
            // horizontal axis, so the two rulers swap colours: red goes with the original
            // horizontal and blue with the original vertical.
            if (_vm.ImageAngle == 90 || _vm.ImageAngle == 270)
            {
                zoomGrid._anchorPointList["VerPointStart"].Thumb.BorderBrush = horBrush;
                zoomGrid._anchorPointList["VerPointEnd"].Thumb.BorderBrush = horBrush;
                zoomGrid._bezierLineVer.Stroke = horBrush;

                zoomGrid._anchorPointList["HorPointStart"].Thumb.BorderBrush = verBrush;
                zoomGrid._anchorPointList["HorPointEnd"].Thumb.BorderBrush = verBrush;
                zoomGrid._bezierLineHor.Stroke = verBrush;
            }
            else
            {
                zoomGrid._anchorPointList["VerPointStart"].Thumb.BorderBrush = verBrush;
                zoomGrid._anchorPointList["VerPointEnd"].Thumb.BorderBrush = verBrush;
                zoomGrid._bezierLineVer.Stroke = verBrush;

                zoomGrid._anchorPointList["HorPointStart"].Thumb.BorderBrush = horBrush;
                zoomGrid._anchorPointList["HorPointEnd"].Thumb.BorderBrush = horBrush;
                zoomGrid._bezierLineHor.Stroke = horBrush;
            }

            // When the grid's Wi equals Hi, the image is stretched to the canvas on each axis
            // separately without swapping dimensions.
            if (zoomGrid.Wi == zoomGrid.Hi)
            {
                //==========旧图旋转，重设图像宽高转切换
                scaleX = zoomGrid._canvas.ActualWidth / zoomGrid._image.Width;
                scaleY = zoomGrid._canvas.ActualHeight / zoomGrid._image.Height;
            }
            else
            {
                if (_vm.ImageAngle == 90 || _vm.ImageAngle == 270)
                {
                    // Assuming canvas dimensions: canvasWidth, canvasHeight
                    // Assuming image dimensions: imageWidth, imageHeight
                    scaleX = zoomGrid._canvas.ActualWidth / zoomGrid._image.Height;
                    scaleY = zoomGrid._canvas.ActualHeight / zoomGrid._image.Width;
                    uniformScale = Math.Min(scaleX, scaleY);
                }
                else
                {
                    scaleX = zoomGrid._canvas.ActualWidth / zoomGrid._image.Width;
                    scaleY = zoomGrid._canvas.ActualHeight / zoomGrid._image.Height;
                }
            }
            // scaleX and scaleY are applied as they are, so the image can be stretched unevenly;
            // uniformScale only feeds SetTransformPageScale.
            scaleTransform = new ScaleTransform(scaleX, scaleY);
            transformGroup.Children.Add(scaleTransform);
            zoomGrid._image.RenderTransform = transformGroup;
        }

        private void zoomInButtion_Click(object sender, RoutedEventArgs e)
        {
            // The slider is moved one tick at a time and is not raised while it is at or above
            // 500; a single tick can still carry it past 500.
            if (_vm.SliderValue < 500)
            {
                _vm.SliderValue = _vm.SliderValue + zoomGrid.SliderTickFrequency;
            }
        }

        private void zoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            // Lower bound of the zoom slider; it is not lowered while it is at or below 50.
            if (_vm.SliderValue > 50)
                _vm.SliderValue = _vm.SliderValue - zoomGrid.SliderTickFrequency;
        }


        /// <summary>
        /// Overlay canvas that holds the ruler handles and lines; it is added to zoomGrid so it
        /// shares the grid's layout with the image.
        /// </summary>
        Canvas _ruleCanvas;
        TransformGroup canvasTransformGroup;
        MatrixTransform canvasMatrixTransform;
        /// <summary>
        /// Red is used for the horizontal ruler and blue for the vertical one, unless
        /// ComboBox_SelectionChanged has swapped them.
        /// </summary>
        SolidColorBrush horBrush = new SolidColorBrush(Color.FromRgb(255, 0, 0));
        SolidColorBrush verBrush = new SolidColorBrush(Color.FromRgb(0, 112, 192));
        /// <summary>
        /// Builds both rulers in the middle of the grid, so the grid must already have been laid
        /// out. Each ruler starts with a span of 20% of the grid size; example: a 1000×500 grid
        /// gives yi 100 and xi 200.
        /// </summary>
        private void InitControlPoints()
        {
            _ruleCanvas = new Canvas();
            canvasTransformGroup = new TransformGroup();
            _ruleCanvas.RenderTransform = canvasTransformGroup;
            canvasMatrixTransform = new MatrixTransform();
            canvasTransformGroup.Children.Add(canvasMatrixTransform);
            _ruleCanvas.HorizontalAlignment = HorizontalAlignment.Stretch;

            zoomGrid.Children.Add(_ruleCanvas);

            #region 调校尺寸

            // Vertical ruler ends sit at 40% and 60% of the grid height on the centre column; each
            // handle gets the same four event handlers.
            AnchorPoint point1 = new AnchorPoint(zoomGrid.ActualWidth * 0.5, zoomGrid.ActualHeight * 0.4, AnchorPointType.N, "VerPointStart", 15, "");
            point1.Draw_Rect(40, 2, verBrush, false, point1);
            _ruleCanvas.Children.Add(point1.Thumb);
            point1.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Diagram_Thumb_MouseLeftButtonDown);
            point1.Thumb.DragDelta += new DragDeltaEventHandler(Diagram_Thumb_DragDelta);
            point1.Thumb.MouseMove += new MouseEventHandler(Diagram_Thumb_MouseMove);
            point1.Thumb.DragCompleted += new DragCompletedEventHandler(Diagram_Thumb_DragCompleted);
            _anchorPointList.Add("VerPointStart", point1);

            AnchorPoint point2 = new AnchorPoint(zoomGrid.ActualWidth * 0.5, zoomGrid.ActualHeight * 0.6, AnchorPointType.S, "VerPointEnd", 15, "");
            point2.Draw_Rect(40, 2, verBrush, false, point2);
            _ruleCanvas.Children.Add(point2.Thumb);
            point2.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Diagram_Thumb_MouseLeftButtonDown);
            point2.Thumb.DragDelta += new DragDeltaEventHandler(Diagram_Thumb_DragDelta);
            point2.Thumb.MouseMove += new MouseEventHandler(Diagram_Thumb_MouseMove);
            point2.Thumb.DragCompleted += new DragCompletedEventHandler(Diagram_Thumb_DragCompleted);
            _anchorPointList.Add("VerPointEnd", point2);

            _bezierLineVer.StrokeThickness = 4;
            _bezierLineVer.Stroke = verBrush;
            _bezierLineVer.Point1 = new Point(point1.X, point1.Y);
            _bezierLineVer.Point2 = new Point(point2.X, point2.Y);
            _bezierLineVer.BezierPoint1 = new Point(point1.X, point1.Y);
            _bezierLineVer.BezierPoint2 = new Point(point2.X, point2.Y);
            _bezierLineVer.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(_bezierLine_PreviewMouseButtonDown);
            _bezierLineVer.MouseMove += new MouseEventHandler(_bezierLine_MouseMove);
            _bezierLineVer.MouseEnter += new MouseEventHandler(_bezierLineVer_MouseEnter);
            _bezierLineVer.MouseLeave += new MouseEventHandler(_bezierLineVer_MouseLeave);
            //  这是为了fix控件限定在图像范围内问题。
            _bezierLineVer.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(_bezierLineHor_PreviewMouseUp);
            _bezierLineVer.Tag = LINE_TAGE_VER;
            // Z-index 14 puts the line above lower siblings so it receives mouse input.
            Panel.SetZIndex(_bezierLineVer, 14);

            _bezierLineVer.Refresh();
            _ruleCanvas.Children.Add(_bezierLineVer);
            // Initial vertical span; the DragDelta and line handlers keep reading and writing it
            // afterwards.
            zoomGrid.yi = _bezierLineVer.BezierPoint2.Y - _bezierLineVer.BezierPoint1.Y;
            //----Ver

            //------------BAR 2---------------
            AnchorPoint point3 = new AnchorPoint(zoomGrid.ActualWidth * 0.4, zoomGrid.ActualHeight * 0.5, AnchorPointType.W, "HorPointStart", 15, "");
            // Horizontal ruler handles are drawn 2 wide by 40 tall, the vertical ruler's 40 by 2
            // turned a quarter turn.
            point3.Draw_Rect(2, 40, horBrush, true, point3);
            _ruleCanvas.Children.Add(point3.Thumb);
            point3.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Diagram_Thumb_MouseLeftButtonDown);
            point3.Thumb.DragDelta += new DragDeltaEventHandler(Diagram_Thumb_DragDelta);
            point3.Thumb.MouseMove += new MouseEventHandler(Diagram_Thumb_MouseMove);
            point3.Thumb.DragCompleted += new DragCompletedEventHandler(Diagram_Thumb_DragCompleted);
            _anchorPointList.Add("HorPointStart", point3);

            AnchorPoint point4 = new AnchorPoint(zoomGrid.ActualWidth * 0.6, zoomGrid.ActualHeight * 0.5, AnchorPointType.E, "HorPointEnd", 15, "");
            point4.Draw_Rect(2, 40, horBrush, true, point4);
            _ruleCanvas.Children.Add(point4.Thumb);
            point4.Thumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Diagram_Thumb_MouseLeftButtonDown);
            point4.Thumb.DragDelta += new DragDeltaEventHandler(Diagram_Thumb_DragDelta);
            point4.Thumb.MouseMove += new MouseEventHandler(Diagram_Thumb_MouseMove);
            point4.Thumb.DragCompleted += new DragCompletedEventHandler(Diagram_Thumb_DragCompleted);
            _anchorPointList.Add("HorPointEnd", point4);

            _bezierLineHor.StrokeThickness = 4;
            _bezierLineHor.Stroke = horBrush;
            _bezierLineHor.Point1 = new Point(point3.X, point3.Y);
            _bezierLineHor.Point2 = new Point(point4.X, point4.Y);
            _bezierLineHor.BezierPoint1 = new Point(point3.X, point3.Y);
            _bezierLineHor.BezierPoint2 = new Point(point4.X, point4.Y);
            // This line listens to PreviewMouseDown and PreviewMouseMove, where the vertical line
            // uses the left-button and bubbling forms; both still reach the same handlers.
            _bezierLineHor.PreviewMouseDown += new MouseButtonEventHandler(_bezierLine_PreviewMouseButtonDown);
            _bezierLineHor.PreviewMouseMove += new MouseEventHandler(_bezierLine_MouseMove);
            _bezierLineHor.MouseEnter += new MouseEventHandler(_bezierLineVer_MouseEnter);
            _bezierLineHor.MouseLeave += new MouseEventHandler(_bezierLineVer_MouseLeave);
            //  这是为了fix控件限定在图像范围内问题。
            _bezierLineHor.PreviewMouseUp += new MouseButtonEventHandler(_bezierLineHor_PreviewMouseUp);
            _bezierLineHor.Tag = LINE_TAGE_HOR;
            Panel.SetZIndex(_bezierLineHor, 14);

            _bezierLineHor.Refresh();
            _ruleCanvas.Children.Add(_bezierLineHor);
            // Initial horizontal span, overwritten by later drags.
            zoomGrid.xi = _bezierLineHor.BezierPoint2.X - _bezierLineHor.BezierPoint1.X;
            #endregion
        }

        /// <summary>
        /// Moves one horizontal handle by the drag change, keeps it within the grid and at least
        /// RULE_MIN_SIZE from the other handle, rebuilds the line, and returns the new span, which
        /// DragDelta stores in zoomGrid.xi.
        /// </summary>
        private double MidpointMovedForHorPoint(double variation, bool isStartPoint)
        {
            #region MidpointMovedForHorPoint
            //变化量=下（调整后的下-调整后的上）-下（调整前的下-调整前的上）
            //之后=之前+调整变化量  
            AnchorPoint Start, End;
            // Start is the handle being dragged and End the fixed one, so the same clamping code
            // serves both ends.
            if (isStartPoint)
            {
                Start = _anchorPointList["HorPointStart"];
                End = _anchorPointList["HorPointEnd"];
            }
            else
            {
                Start = _anchorPointList["HorPointEnd"];
                End = _anchorPointList["HorPointStart"];
            }
            //==============计算X变化
            var variationX = 0d;
            var oldX = Start.X;
            var newX = oldX + variation;
            Start.X = newX;
            if (isStartPoint)
            {
                // Left handle: at least 0 and at most End.X − 50. Example: End at 600 and a drag
                // to 580 is pulled back to 550, giving a span of 50.
                if (Start.X <= 0)
                {
                    Start.X = 0;
                }
                else if (Start.X >= End.X - RULE_MIN_SIZE)
                {
                    Start.X = End.X - RULE_MIN_SIZE;
                }
            }
            else
            {
                // Right handle: at most grid width − 2 and at least End.X + 50.
                if (Start.X >= zoomGrid.ActualWidth - 2)
                {
                    Start.X = zoomGrid.ActualWidth - 2;
                }
                else if (Start.X <= End.X + RULE_MIN_SIZE)
                {
                    Start.X = End.X + RULE_MIN_SIZE;
                }
            }
            // Move_Rect receives the clamped position, not the raw drag result.
            Start.Move_Rect(40, true, Start);

            if (isStartPoint)
            {
                // The span is always the right handle minus the left, so it is positive whichever
                // end moved.
                variationX = End.X - Start.X;
                _bezierLineHor.Point1 = new System.Windows.Point(Start.X, Start.Y);
                _bezierLineHor.Point2 = new System.Windows.Point(End.X, End.Y);
            }
            else
            {
                variationX = Start.X - End.X;
                _bezierLineHor.Point1 = new System.Windows.Point(End.X, End.Y);
                _bezierLineHor.Point2 = new System.Windows.Point(Start.X, Start.Y);
            }

            // The Bezier control points are set equal to the end points, so the line stays
            // straight.
            _bezierLineHor.BezierPoint1 = _bezierLineHor.Point1;
            _bezierLineHor.BezierPoint2 = _bezierLineHor.Point2;
            _bezierLineHor.Refresh();
            return variationX;
            #endregion
        }

        /// <summary>
        /// Same as MidpointMovedForHorPoint, but on the Y axis for the vertical ruler; the result
        /// goes into zoomGrid.yi.
        /// </summary>
        private double MidpointMovedForVerPoint(double variation, bool isStartPoint)
        {
            #region MidpointMovedForVerPoint
            //变化量=下（调整后的下-调整后的上）-下（调整前的下-调整前的上）
            //之后=之前+调整变化量  
            AnchorPoint Start, End;
            if (isStartPoint)
            {
                Start = _anchorPointList["VerPointStart"];
                End = _anchorPointList["VerPointEnd"];
            }
            else
            {
                Start = _anchorPointList["VerPointEnd"];
                End = _anchorPointList["VerPointStart"];
            }
            var variationY = 0d;
            var oldY = Start.Y;
            var newY = oldY + variation;
            Start.Y = newY;
            //==============计算Y变化
            if (isStartPoint)
            {
                // Top handle: at least 0 and at most End.Y − 50; bottom handle: at most grid
                // height − 2 and at least End.Y + 50.
                if (Start.Y <= 0)
                {
                    Start.Y = 0;
                }
                else if (Start.Y >= End.Y - RULE_MIN_SIZE)
                {
                    Start.Y = End.Y - RULE_MIN_SIZE;
                }
            }
            else
            {
                if (Start.Y >= zoomGrid.ActualHeight - 2)
                {
                    Start.Y = zoomGrid.ActualHeight - 2;
                }
                else if (Start.Y <= End.Y + RULE_MIN_SIZE)
                {
                    Start.Y = End.Y + RULE_MIN_SIZE;
                }
            }
            Start.Move_Rect(40, false, Start);

            if (isStartPoint)
            {
                // Bottom minus top, so the returned span is positive.
                variationY = End.Y - Start.Y;
                _bezierLineVer.Point1 = new System.Windows.Point(Start.X, Start.Y);
                _bezierLineVer.Point2 = new System.Windows.Point(End.X, End.Y);
            }
            else
            {
                variationY = Start.Y - End.Y;
                _bezierLineVer.Point1 = new System.Windows.Point(End.X, End.Y);
                _bezierLineVer.Point2 = new System.Windows.Point(Start.X, Start.Y);
            }
            _bezierLineVer.BezierPoint1 = _bezierLineVer.Point1;
            _bezierLineVer.BezierPoint2 = _bezierLineVer.Point2;
            _bezierLineVer.Refresh();
            return variationY;
            #endregion
        }

        private void Diagram_Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Shows the hovered handle's own cursor; the handle is found by matching its Key to the
        /// thumb's DataContext text.
        /// </summary>
        private void Diagram_Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            var thumb = sender as Thumb;
            // Single throws unless exactly one stored anchor has that key.
            var anchorPoint = _anchorPointList.Values.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            if (anchorPoint != null)
            {
                Mouse.SetCursor(anchorPoint.Cursor);
            }
        }

        /// <summary>
        /// Routes a thumb drag to the right ruler by the anchor's Tag; horizontal handles use only
        /// HorizontalChange and vertical ones only VerticalChange, so each handle moves along its
        /// own axis.
        /// </summary>
        private void Diagram_Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;
            var anchorPoint = _anchorPointList.Values.Where(o => o.Key == thumb.DataContext.ToString()).Single().Tag;

            switch (anchorPoint)
            {
                case "HorPointStart":
                    // The returned span is stored straight away, so zoomGrid.xi and zoomGrid.yi
                    // always match the latest handle drag.
                    zoomGrid.xi = MidpointMovedForHorPoint(e.HorizontalChange, true);
                    break;
                case "HorPointEnd":
                    zoomGrid.xi = MidpointMovedForHorPoint(e.HorizontalChange, false);
                    break;
                case "VerPointStart":
                    zoomGrid.yi = MidpointMovedForVerPoint(e.VerticalChange, true);
                    break;
                case "VerPointEnd":
                    zoomGrid.yi = MidpointMovedForVerPoint(e.VerticalChange, false);
                    break;
                default:
                    break;
            }
        }

        private void Diagram_Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var thumb = sender as Thumb;
            _anchorPointList.Values.Where(o => o.Key == thumb.DataContext.ToString()).Single();
        }

        /// <summary>
        /// Starts a whole-ruler drag. The press point is taken relative to the page, and the mouse
        /// is captured so move events keep arriving after the pointer leaves the thin line.
        /// </summary>
        private void _bezierLine_PreviewMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is BezierLine && e.LeftButton == MouseButtonState.Pressed)
            {
                _isDragging = true;
                _startPoint = e.GetPosition(this);
                (sender as BezierLine).CaptureMouse();
            }
        }
        /// <summary>
        /// Shifts both ends by the pointer movement since the last event, keeps the ruler inside
        /// the grid, then moves the two handles to the new ends.
        /// </summary>
        private void _bezierLine_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is BezierLine line && _isDragging)
            {
                Point currentPoint = e.GetPosition(this);
                Vector delta = currentPoint - _startPoint;

                // 计算两个点的新位置
                double newPoint1X = line.Point1.X + delta.X;
                double newPoint1Y = line.Point1.Y + delta.Y;
                double newPoint2X = line.Point2.X + delta.X;
                double newPoint2Y = line.Point2.Y + delta.Y;

                // Vertical ruler: the top is kept at 0 or more and the bottom at height − 2 or
                // less, and X stays within 18 to width − 20. Example: a top at −30 is set to 0 and
                // the bottom to yi, which is 100 when yi is 100.
                if (line.Tag.Equals(LINE_TAGE_VER))
                {
                    if (newPoint1Y < 0)
                    {
                        newPoint1Y = 0;
                        newPoint2Y = zoomGrid.yi;
                    }
                    if (newPoint2Y >= zoomGrid.ActualHeight - 2)
                    {
                        newPoint1Y = zoomGrid.ActualHeight - zoomGrid.yi;
                        newPoint2Y = zoomGrid.ActualHeight - 2;
                    }

                    if (newPoint1X < 18)
                    {
                        newPoint1X = 18;
                        newPoint2X = 18;
                    }
                    if (newPoint1X > zoomGrid.ActualWidth - 20)
                    {
                        newPoint1X = zoomGrid.ActualWidth - 20;
                        newPoint2X = zoomGrid.ActualWidth - 20;
                    }
                }
                else
                {
                    // Horizontal ruler: the same rules with the axes swapped, using xi as the span
                    // and Y limited to 18 through height − 20.
                    if (newPoint1X < 0)
                    {
                        newPoint1X = 0;
                        newPoint2X = zoomGrid.xi;
                    }
                    if (newPoint2X >= zoomGrid.ActualWidth - 2)
                    {
                        newPoint1X = zoomGrid.ActualWidth - zoomGrid.xi;
                        newPoint2X = zoomGrid.ActualWidth - 2;
                    }

                    if (newPoint1Y < 18)
                    {
                        newPoint1Y = 18;
                        newPoint2Y = 18;
                    }
                    if (newPoint1Y > zoomGrid.ActualHeight - 20)
                    {
                        newPoint1Y = zoomGrid.ActualHeight - 20;
                        newPoint2Y = zoomGrid.ActualHeight - 20;
                    }
                }

                // 更新线的两个点的位置
                line.Point1 = new Point(newPoint1X, newPoint1Y);
                line.Point2 = new Point(newPoint2X, newPoint2Y);
                line.BezierPoint1 = line.Point1;
                line.BezierPoint2 = line.Point2;

                AnchorPoint anchor1 = new AnchorPoint();
                AnchorPoint anchor2 = new AnchorPoint();
                if (line.Tag.Equals(LINE_TAGE_VER))
                {
                    // The handles are looked up by the line's tag and moved to the line's new
                    // ends, so handles and line stay together.
                    anchor1 = _anchorPointList["VerPointStart"];
                    anchor2 = _anchorPointList["VerPointEnd"];
                }
                else
                {
                    anchor1 = _anchorPointList["HorPointStart"];
                    anchor2 = _anchorPointList["HorPointEnd"];
                }
                anchor1.X = newPoint1X;
                anchor1.Y = newPoint1Y;
                anchor2.X = newPoint2X;
                anchor2.Y = newPoint2Y;
                if (line.Tag.Equals(LINE_TAGE_VER))
                {
                    anchor1.Move_Rect(40, false, anchor1);
                    anchor2.Move_Rect(40, false, anchor2);
                }
                else
                {
                    anchor1.Move_Rect(40, true, anchor1);
                    anchor2.Move_Rect(40, true, anchor2);
                }

                line.Refresh();
                // 更新起点
                _startPoint = currentPoint;
            }
        }
        /// <summary>
        /// Shared by both lines: ends the whole-ruler drag and releases the capture taken on mouse
        /// down.
        /// </summary>
        private void _bezierLineHor_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is BezierLine bezierLine)
            {
                _isDragging = false;
                bezierLine.ReleaseMouseCapture();
            }
        }

        private void _bezierLineVer_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Shows the move cursor while the pointer is over either ruler line.
        /// </summary>
        private void _bezierLineVer_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is BezierLine)
            {
                ((BezierLine)sender).Cursor = Cursors.SizeAll;
            }
        }
    }
}
