/*
 * Single-axis version of the lens wheel. Dragging imgCenter along horCanvas, or pressing the image
 * handled by Image_PreviewMouseDown, moves imgCenter, stretches blueRect from the hub and toggles
 * one marker ellipse. Direction and gear are kept in fields that a System.Threading.Timer sends
 * through MovesInfo every 100 ms, on a thread-pool thread, from the press until imgCenter is
 * released. Offsets carry a built-in 20-unit shift: GetHorizontalMoveData clamps to [DMinX + 20,
 * DMaxX + 20], and the callers subtract 20 before using the value as the translation and bar
 * width.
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
    public partial class LensWheelHView : UserControl
    {
        /// <summary>
        /// Bounds for imgCenter's translation; GetHorizontalMoveData works with them shifted by 20.
        /// DMaxX also sets the gear scale.
        /// </summary>
        public static readonly DependencyProperty DMaxXProperty =
        DependencyProperty.Register(nameof(DMaxX), typeof(double), typeof(LensWheelAll), new PropertyMetadata(double.MaxValue));

        public static readonly DependencyProperty DMinXProperty =
            DependencyProperty.Register(nameof(DMinX), typeof(double), typeof(LensWheelAll), new PropertyMetadata(double.MinValue));


        public double DMaxX
        {
            get => (double)GetValue(DMaxXProperty);
            set => SetValue(DMaxXProperty, value);
        }

        public double DMinX
        {
            get => (double)GetValue(DMinXProperty);
            set => SetValue(DMinXProperty, value);
        }

        /// <summary>
        /// Shift built into the horizontal offset. The direction split, the clamp bounds and the
        /// gear base all include it, and the callers remove it afterwards.
        /// </summary>
        private const int OFFSET_VALUE = 20;

        private bool isMouseDown;
        private Point mouseDownPosition;
        private Point mouseDownControlPosition;
        private MoveDirections moveDirection;

        /// <summary>
        /// Used only in Image_PreviewMouseDown, to detect a press within 12 units of imgCenter's
        /// top-left on both axes.
        /// </summary>
        double delta = 12;
        int gears;

        System.Threading.Timer timer;
        int timeIntval = 100;

        public event EventHandler<MoveInformation> MovesInfo;
        public LensWheelHView()
        {
            InitializeComponent();

            // The timer stays idle until a press. Change(0, 100) later sends a first report at
            // once and then one every 100 ms.
            timer = new System.Threading.Timer(timeCallback);
            timer.Change(Timeout.Infinite, Timeout.Infinite);

            if (imgCenter is FrameworkElement container)
            {
                mouseDownPosition = new Point(Canvas.GetLeft(container), Canvas.GetTop(container));
            }
        }

        void timeCallback(object state)
        {
            // This runs on a thread-pool thread, so MovesInfo handlers that touch WPF elements
            // have to go through the dispatcher.
            MovesInfo?.Invoke(this, new MoveInformation { Direction = moveDirection, Gear = gears });
        }


        private void imgCenter_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var container = sender as Image;

            isMouseDown = true;

            timer.Change(0, timeIntval);

            mouseDownPosition = e.GetPosition(horCanvas);

            var control = container?.RenderTransform as TranslateTransform;

            if (control == null)
            {
                control = new TranslateTransform();
                container.RenderTransform = control;
            }

            mouseDownControlPosition = new Point(control.X, control.Y);
            // Capture keeps the drag and release events coming to imgCenter after the pointer
            // leaves it.
            container.CaptureMouse();
        }


        private void imgCenter_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseDown)
            {
                var container = sender as FrameworkElement;
                if (container == null) return;

                var control = container.RenderTransform as TranslateTransform;
                if (control == null) return;

                // The offset is measured from imgCenter's canvas top-left with no 20-unit shift,
                // so dp.X = 20 is the neutral point.
                Point colMaxPosition = new()
                {
                    X = Canvas.GetLeft(container),
                    Y = Canvas.GetTop(container)
                };

                var dp = e.GetPosition(horCanvas) - colMaxPosition;

                double newX = mouseDownControlPosition.X + dp.X;
                double newY = mouseDownControlPosition.Y + dp.Y;

                (moveDirection, newX, newY) = GetHorizontalMoveData(container, dp, newX);


                // Left flips blueRect horizontally at top 19; Right and None use a vertical flip
                // at top 31.
                if (moveDirection == MoveDirections.Left)
                {
                    blueRect.RenderTransform = new ScaleTransform(-1, 1);

                    Canvas.SetTop(blueRect, 19);

                }
                else
                {
                    blueRect.RenderTransform = new ScaleTransform(1, -1);
                    Canvas.SetTop(blueRect, 31);
                }
                // Removes the 20-unit shift so the translation lies in [DMinX, DMaxX]. Example:
                // from a rest translation of 0, dp.X = 50 gives Right and stays 50 after the clamp
                // when DMaxX is 100. It ends as a translation and bar width of 30.
                newX -= 20;
                blueRect.Width = Math.Abs(newX);


                control.X = newX;
                control.Y = newY;
            }
        }

        private void imgCenter_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            InitEllipseVisibility();
            // Resting width of the bar in this view is 13.
            blueRect.Width = 13;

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



        (MoveDirections, double, double) GetHorizontalMoveData(FrameworkElement element, Vector dp, double newX)
        {
            (MoveDirections moveDirection, double x, double y) tuple = new();

            // The direction splits at dp.X = 20 rather than at delta: below 20 is Left, above 20
            // is Right, and exactly 20 is None.
            MoveDirections mod;
            if (dp.X < (OFFSET_VALUE + 0))
            {
                mod = MoveDirections.Left;
            }
            else if (dp.X > (OFFSET_VALUE + 0))
            {
                mod = MoveDirections.Right;
            }
            else
            {
                mod = MoveDirections.None;
            }

            // Clamped in the shifted range, so the translation stays within [DMinX, DMaxX] once
            // the caller subtracts 20.
            newX = Math.Max((DMinX + OFFSET_VALUE), newX);
            newX = Math.Min((DMaxX + OFFSET_VALUE), newX);
            int newY = 0;

            tuple.moveDirection = mod;
            tuple.x = newX;
            tuple.y = newY;

            SetEllipseVisibility(mod, newX);

            double _value = 0;
            double _mode = 0;

            // The gear uses the size of the offset after the 20 is removed, plus 1. With DMaxX =
            // 100, a deflection of 30 either way gives 31, and 70 gives 71, which is above 49 and
            // becomes gear 100. The result is 1 to 49 or exactly 100. With the default DMaxX of
            // double.MaxValue the scale is 0, so the gear stays at 1.
            _mode = Math.Round((100) / DMaxX, 1);
            _value = Math.Floor(Math.Abs(newX - OFFSET_VALUE) * _mode) + 1;


            // Only values up to 49 keep their magnitude; anything larger becomes 100.
            if (Math.Abs(_value) <= 49)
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
        /// This view has a single marker.
        /// </summary>
        void InitEllipseVisibility()
        {
            ellipse1.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Puts the marker on the left or right arm, shows it past 63 and hides it below 43. From
        /// 43 to 63 its visibility is left unchanged. The thresholds apply to the shifted value
        /// passed in, not to the final translation.
        /// </summary>
        void SetEllipseVisibility(MoveDirections moveDirections, double newX)
        {
            switch (moveDirections)
            {
                case MoveDirections.None:
                    InitEllipseVisibility();
                    break;
                case MoveDirections.Left:
                    setEllipsePos(ellipse1, 54, 23);
                    break;
                case MoveDirections.Right:
                    setEllipsePos(ellipse1, 162, 23);
                    break;
                default:
                    break;
            }

            if (Math.Abs(newX) > 63)
            {
                ellipse1.Visibility = Visibility.Visible;
            }
            if (Math.Abs(newX) < 43)
            {
                ellipse1.Visibility = Visibility.Hidden;
            }
        }
        void setEllipsePos(Ellipse ellipse, double left, double top)
        {
            Canvas.SetLeft(ellipse, left);
            Canvas.SetTop(ellipse, top);
        }

        private void Image_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var mouseDownPosition = e.GetPosition(null);

            // Reporting starts before the offset is computed.
            timer?.Change(0, timeIntval);

            var container = imgCenter;
            if (container == null) return;

            var control = imgCenter.RenderTransform as TranslateTransform;
            if (control == null)
            {
                control = new TranslateTransform();
                imgCenter.RenderTransform = control;
            }
            mouseDownControlPosition = new Point(control.X, control.Y);

            Point colMaxPosition = new()
            {
                X = Canvas.GetLeft(container),
                Y = Canvas.GetTop(container)
            };

            var dp = e.GetPosition(horCanvas) - colMaxPosition;
            double newX = mouseDownControlPosition.X + dp.X;
            double newY = mouseDownControlPosition.Y + dp.Y;
            // A press within 12 units of imgCenter's top-left on both axes zeroes the offset and
            // collapses blueRect. newX = 0 still goes through the clamp below, the direction is
            // taken from dp.X, and the bar's transform and top are set again further down.
            if (Math.Abs(dp.X) < delta && Math.Abs(dp.Y) < delta)
            {
                newX = 0;
                newY = 0;
                var direction = MoveDirections.None;
                moveDirection = direction;
                blueRect.RenderTransform = new ScaleTransform(0, 0);
                Canvas.SetTop(blueRect, 0);
            }



            (moveDirection, newX, newY) = GetHorizontalMoveData(container, dp, newX);


            if (moveDirection == MoveDirections.Left)
            {
                blueRect.RenderTransform = new ScaleTransform(-1, 1);

                Canvas.SetTop(blueRect, 19);

            }
            else
            {
                blueRect.RenderTransform = new ScaleTransform(1, -1);
                Canvas.SetTop(blueRect, 31);
            }
            // Same 20-unit removal as in imgCenter_PreviewMouseMove.
            newX -= 20;
            blueRect.Width = Math.Abs(newX);


            control.X = newX;
            control.Y = newY;

            // Capture moves to imgCenter and isMouseDown is set, so the following moves continue
            // as a drag.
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
}
