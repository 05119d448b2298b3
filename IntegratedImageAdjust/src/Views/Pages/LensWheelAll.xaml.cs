/*
 * Turns drags and clicks on a four-way wheel into repeating direction-and-gear reports. Pressing
 * imgCenter, or pressing inside one of the wheel's two arms, starts a timer that raises MoveInfo
 * every 100 ms with the current moveDirection and gears. Mouse moves go through MoveFunction,
 * which picks the dominant axis, clamps the offset to the Min/Max properties, moves imgCenter with
 * a TranslateTransform, and redraws blueRect and the three ellipses. Releasing imgCenter snaps it
 * back, zeroes the gear and stops the timer. The timer callback runs on a thread-pool thread and
 * reads fields that the UI handlers write.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;


namespace LorviZa.Views.Pages
{
    public partial class LensWheelAll : UserControl
    {
        /// <summary>
        /// Limits for the horizontal translation of imgCenter, applied in GetHorizontalMoveData.
        /// MaxX also sets the gear scale, so with the default MaxX the scale rounds to 0 and the
        /// gear stays at 1.
        /// </summary>
        public static readonly DependencyProperty MaxXProperty =
            DependencyProperty.Register(nameof(MaxX), typeof(double), typeof(LensWheelAll), new PropertyMetadata(double.MaxValue));

        public static readonly DependencyProperty MinXProperty =
            DependencyProperty.Register(nameof(MinX), typeof(double), typeof(LensWheelAll), new PropertyMetadata(double.MinValue));

        /// <summary>
        /// Vertical counterparts of the X limits; MaxY likewise sets the gear scale in
        /// GetVerticalMoveData.
        /// </summary>
        public static readonly DependencyProperty MaxYProperty =
            DependencyProperty.Register(nameof(MaxY), typeof(double), typeof(LensWheelAll), new PropertyMetadata(double.MaxValue));

        public static readonly DependencyProperty MinYProperty =
            DependencyProperty.Register(nameof(MinY), typeof(double), typeof(LensWheelAll), new PropertyMetadata(double.MinValue));



        public double MaxX
        {
            get => (double)GetValue(MaxXProperty);
            set => SetValue(MaxXProperty, value);
        }

        public double MinX
        {
            get => (double)GetValue(MinXProperty);
            set => SetValue(MinXProperty, value);
        }

        public double MaxY
        {
            get => (double)GetValue(MaxYProperty);
            set => SetValue(MaxYProperty, value);
        }

        public double MinY
        {
            get => (double)GetValue(MinYProperty);
            set => SetValue(MinYProperty, value);
        }

        /// <summary>
        /// Added to imgCenter's canvas position in MoveFunction to give the reference point that
        /// the pointer offset is measured from.
        /// </summary>
        private const int OFFSET_VALUE = 20;

        private bool isMouseDown;
        private Point mouseDownPosition;
        /// <summary>
        /// imgCenter's translation at press time; MoveFunction adds the pointer offset to it.
        /// </summary>
        private Point mouseDownControlPosition;
        /// <summary>
        /// Written by the UI handlers and read by timeCallback on the timer thread, together with
        /// gears.
        /// </summary>
        private MoveDirections moveDirection;
        /// <summary>
        /// Minimum offset along the dominant axis before a direction other than None is reported.
        /// </summary>
        double delta = 12;
        int gears;

        /// <summary>
        /// Stays idle until a press and is stopped again when imgCenter is released.
        /// </summary>
        System.Threading.Timer timer;
        int timeIntval = 100;

        public event EventHandler<MoveInformation> MoveInfo;
        public LensWheelAll()
        {
            InitializeComponent();
            // The timer is created without a schedule and then explicitly disabled, so no report
            // is sent before the first press.
            timer = new System.Threading.Timer(timeCallback);
            timer.Change(Timeout.Infinite, Timeout.Infinite);

            if (imgCenter is FrameworkElement container)
            {
                mouseDownPosition = new Point(Canvas.GetLeft(container), Canvas.GetTop(container));
            }
        }

        void timeCallback(object state)
        {
            // This runs on a thread-pool thread, so MoveInfo handlers that touch WPF elements have
            // to go through the dispatcher.
            MoveInfo?.Invoke(this, new MoveInformation { Direction = moveDirection, Gear = gears });
        }


        private void imgCenter_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var container = sender as Image;

            isMouseDown = true;

            // A due time of 0 sends the first report at once, then one every timeIntval
            // milliseconds while the button is held.
            timer?.Change(0, timeIntval);


            mouseDownPosition = e.GetPosition(canvas);

            var control = container?.RenderTransform as TranslateTransform;

            // imgCenter may not have a TranslateTransform yet. One is installed so that later
            // moves and the release reset have something to change.
            if (control == null)
            {
                control = new TranslateTransform();
                container.RenderTransform = control;
            }

            mouseDownControlPosition = new Point(control.X, control.Y);
            // Capture keeps move and up events going to imgCenter after the pointer leaves it, so
            // the drag and the release still reach these handlers.
            container.CaptureMouse();
        }


        private void imgCenter_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves count only after a press on imgCenter or inside an arm of the wheel.
            if (isMouseDown)
            {

                var container = sender as FrameworkElement;
                if (container == null) return;

                var control = container.RenderTransform as TranslateTransform;
                if (control == null) return;

                MoveFunction(container, control, e);
            }
        }

        private void imgCenter_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Hides the markers and shrinks blueRect back to its 11 by 11 resting size before the
            // transform is reset.
            InitEllipseVisibility();
            blueRect.Width = blueRect.Height = 11;

            var container = sender as Image;

            isMouseDown = false;

            var control = container?.RenderTransform as TranslateTransform;


            if (control == null)
            {
                return;
            }
            // Snaps imgCenter back to the centre and zeroes the gear before the timer is stopped.
            control.X = control.Y = 0;
            gears = 0;
            container.ReleaseMouseCapture();

            timer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// The pointer offset dp is measured from a point 20 units right of and below imgCenter's
        /// canvas position. The larger of |dp.X| and |dp.Y| chooses the axis, and the move-data
        /// helper zeroes the other axis. Example: dp = (30, 5) from a rest translation of (0, 0)
        /// takes the horizontal path and gives Right because 30 exceeds delta. imgCenter then moves
        /// to (30, 0) if MaxX allows it.
        /// </summary>
        void MoveFunction(FrameworkElement element, TranslateTransform transform, MouseEventArgs e)
        {
            Point colMaxPosition = new()
            {
                X = Canvas.GetLeft(element) + OFFSET_VALUE,
                Y = Canvas.GetTop(element) + OFFSET_VALUE
            };

            var dp = e.GetPosition(canvas) - colMaxPosition;


            double newX = mouseDownControlPosition.X + dp.X;
            double newY = mouseDownControlPosition.Y + dp.Y;

            if (Math.Abs(dp.X) > Math.Abs(dp.Y))
            {
                (moveDirection, newX, newY) = GetHorizontalMoveData(element, dp, newX);

                // blueRect is reshaped only for an actual direction. Below delta it keeps its
                // previous shape while imgCenter still moves.
                if (moveDirection == MoveDirections.Left || moveDirection == MoveDirections.Right)
                {

                    blueRect.Height = 11;
                    if (moveDirection == MoveDirections.Left)
                    {
                        // Each direction pairs a flip with a fixed canvas anchor so the bar
                        // extends from the hub toward the pointer. Its length is the clamped
                        // offset.
                        blueRect.RenderTransform = new ScaleTransform(-1, 1);
                        Canvas.SetLeft(blueRect, 114);
                        Canvas.SetTop(blueRect, 105);
                    }
                    else if (moveDirection == MoveDirections.Right)
                    {
                        blueRect.RenderTransform = new ScaleTransform(1, -1);
                        Canvas.SetLeft(blueRect, 104);
                        Canvas.SetTop(blueRect, 116);
                    }
                    blueRect.Width = Math.Abs(newX);
                }


            }
            else if (Math.Abs(dp.X) < Math.Abs(dp.Y))
            {
                (moveDirection, newX, newY) = GetVerticalMoveData(element, dp, newY);
                if (moveDirection == MoveDirections.Up || moveDirection == MoveDirections.Down)
                {

                    blueRect.Width = 11;
                    if (moveDirection == MoveDirections.Up)
                    {
                        blueRect.RenderTransform = new ScaleTransform(1, -1);
                        Canvas.SetLeft(blueRect, 104);
                        Canvas.SetTop(blueRect, 115);
                    }
                    else if (moveDirection == MoveDirections.Down)
                    {
                        blueRect.RenderTransform = new ScaleTransform(-1, 1);
                        Canvas.SetLeft(blueRect, 115);
                        Canvas.SetTop(blueRect, 105);
                    }
                    blueRect.Height = Math.Abs(newY);
                }

            }
            else
            {
                // Equal components, including a zero offset, report None, and newX and newY keep
                // their unclamped sums.
                moveDirection = MoveDirections.None;
            }

            // The translation is applied last, after the axis choice has set the other coordinate
            // to 0.
            transform.X = newX;
            transform.Y = newY;
        }

        (MoveDirections, double, double) GetHorizontalMoveData(FrameworkElement element, Vector dp, double newX)
        {
            (MoveDirections moveDirection, double x, double y) tuple = new();
            // Classifies dp.X against delta, clamps newX to [MinX, MaxX] and forces Y to 0. As
            // side effects it updates the markers and sets the gears field.
            MoveDirections mod;
            if (dp.X < 0 && Math.Abs(dp.X) > delta)
            {
                mod = MoveDirections.Left;
            }
            else if (dp.X > 0 && Math.Abs(dp.X) > delta)
            {
                mod = MoveDirections.Right;
            }
            else
            {
                mod = MoveDirections.None;
            }

            newX = Math.Max(MinX, newX);
            newX = Math.Min(MaxX, newX);
            int newY = 0;

            tuple.moveDirection = mod;
            tuple.x = newX;
            tuple.y = newY;

            SetEllipseVisibility(mod, newX);

            double _value = 0;
            double _mode = 0;

            // The gear scale is 100 / MaxX rounded to one decimal. With MaxX = 100 the scale is 1.
            // Then newX = 30 gives 31; newX = -30 gives Floor(-30) + 1 = -29, so gear 29; and newX
            // = 90 gives 91, which is above 80, so gear 100.
            _mode = Math.Round((100) / MaxX, 1);
            _value = Math.Floor(newX * _mode) + 1;

            // Both lower branches store the magnitude unchanged; only values above 80 become 100,
            // so gears run from 0 to 80 or are exactly 100.
            if (Math.Abs(_value) <= 49)
            {
                gears = Convert.ToInt32(Math.Abs(_value));
            }
            else if (Math.Abs(_value) > 49 && Math.Abs(_value) <= 80)
            {
                gears = Convert.ToInt32(Math.Abs(_value));
            }
            else
            {
                gears = 100;
            }

            return tuple;

        }
        (MoveDirections, double, double) GetVerticalMoveData(FrameworkElement element, Vector dp, double newY)
        {
            (MoveDirections moveDirection, double x, double y) tuple = new();

            // Same rules as the horizontal case on the Y axis: Up when dp.Y is below -delta, Down
            // when it is above delta. X is forced to 0, Y is clamped to [MinY, MaxY], and the gear
            // is scaled by MaxY.
            MoveDirections mod;
            if (dp.Y < 0 && Math.Abs(dp.Y) > delta)
            {
                mod = MoveDirections.Up;
            }
            else if (dp.Y > 0 && Math.Abs(dp.Y) > delta)
            {
                mod = MoveDirections.Down;
            }
            else
            {
                mod = MoveDirections.None;
            }

            newY = Math.Max(MinY, newY);
            newY = Math.Min(MaxY, newY);
            int newX = 0;

            tuple.moveDirection = mod;
            tuple.x = newX;
            tuple.y = newY;

            SetEllipseVisibility(mod, newY);

            double _value = 0;
            double _mode = 0;

            _mode = Math.Round((100) / MaxY, 1);
            _value = Math.Floor(newY * _mode) + 1;

            if (Math.Abs(_value) <= 49)
            {
                gears = Convert.ToInt32(Math.Abs(_value));
            }
            else if (Math.Abs(_value) > 49 && Math.Abs(_value) <= 80)
            {
                gears = Convert.ToInt32(Math.Abs(_value));
            }
            else
            {
                gears = 100;
            }

            return tuple;

        }
        /// <summary>
        /// Hides all three distance markers; used on release and for a None direction.
        /// </summary>
        void InitEllipseVisibility()
        {
            ellipse1.Visibility = ellipse2.Visibility = ellipse3.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Places the three markers along the arm for the direction, each 30 units further out than
        /// the last. It then picks how many show from |position|: up to 45 only the first, beyond
        /// that the first two. The third is never shown here. Because the visibility block runs
        /// after the switch, the first marker ends up visible even after the None case has hidden
        /// it.
        /// </summary>
        void SetEllipseVisibility(MoveDirections moveDirections, double position)
        {
            switch (moveDirections)
            {
                case MoveDirections.None:
                    InitEllipseVisibility();
                    break;
                case MoveDirections.Up:
                    setEllipsePos(ellipse1, 108, 94);
                    setEllipsePos(ellipse2, 108, 64);
                    setEllipsePos(ellipse3, 108, 34);
                    break;
                case MoveDirections.Down:
                    setEllipsePos(ellipse1, 108, 123);
                    setEllipsePos(ellipse2, 108, 153);
                    setEllipsePos(ellipse3, 108, 183);
                    break;
                case MoveDirections.Left:
                    setEllipsePos(ellipse1, 94, 109);
                    setEllipsePos(ellipse2, 64, 109);
                    setEllipsePos(ellipse3, 34, 109);
                    break;
                case MoveDirections.Right:
                    setEllipsePos(ellipse1, 122, 109);
                    setEllipsePos(ellipse2, 153, 109);
                    setEllipsePos(ellipse3, 183, 109);
                    break;
                default:
                    break;
            }

            if (Math.Abs(position) <= 45)
            {
                ellipse1.Visibility = Visibility.Visible;
                ellipse2.Visibility = Visibility.Hidden;
                ellipse3.Visibility = Visibility.Hidden;
            }
            else
            {
                ellipse1.Visibility = Visibility.Visible;
                ellipse2.Visibility = Visibility.Visible;
                ellipse3.Visibility = Visibility.Hidden;
            }

        }
        void setEllipsePos(Ellipse ellipse, double left, double top)
        {
            Canvas.SetLeft(ellipse, left);
            Canvas.SetTop(ellipse, top);
        }

        /// <summary>
        /// ラフ調整のボタンをクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reporting starts as soon as the press arrives, before the arm check below.
            timer?.Change(0, timeIntval);

            if (!(sender is FrameworkElement)) return;

            var container = imgCenter;
            if (container == null) return;

            var control = imgCenter?.RenderTransform as TranslateTransform;
            if (control == null)
            {
                control = new TranslateTransform();
                imgCenter.RenderTransform = control;
            }
            mouseDownControlPosition = new Point(control.X, control.Y);

            Point mouseDownPosition2 = e.GetPosition(canvas);

            // Accepts presses inside the horizontal arm (X 17 to 201, Y between 105 and 116) or
            // the vertical arm (X 103 to 116, Y 17 to 201). imgCenter then jumps toward the
            // pressed point as if it had been dragged there.
            if (mouseDownPosition2.X >= 17 && mouseDownPosition2.Y > 105 && mouseDownPosition2.X < 201 && mouseDownPosition2.Y < 116)
            {
                MoveFunction(container, control, e); //微調整ボタン

            }
            else if (mouseDownPosition2.X >= 103 && mouseDownPosition2.Y >= 17 && mouseDownPosition2.X < 116 && mouseDownPosition2.Y < 201)
            {
                MoveFunction(container, control, e); //微調整ボタン

            }
            else
            {
                return;
            }
            // Capture moves to imgCenter and isMouseDown is set, so later moves go through
            // imgCenter_PreviewMouseMove and continue the drag.
            imgCenter?.CaptureMouse();
            isMouseDown = true;
        }

        private void Image_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only clears the drag flag. Resetting imgCenter and stopping the timer are done in
            // imgCenter_PreviewMouseUp.
            isMouseDown = false;
        }

    }

    /// <summary>
    /// One timer report. Gear is 0 to 100. IsButton and IsJoystick are never set by the views that
    /// create these reports.
    /// </summary>
    /// <summary>
    /// Direction of a lens move; None when nothing moves.
    /// </summary>
    public enum MoveDirections
    {
        None,
        Left,
        Right,
        Up,
        Down
    }

    public class MoveInformation
    {
        public MoveDirections Direction { get; set; }
        public int Gear { get; set; }

        public bool IsButton { get; set; } = false;

        public bool IsJoystick { get; set; } = false;
    }
}
