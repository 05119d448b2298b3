/*
 * Draws a target marker whose foreground and cross lines turn red or yellow with IsSelected, which
 * shows one of four numbered labels chosen by Num, and which scales evenly with Scale. Each of the
 * three dependency properties has a static change callback. The callback finds named XAML elements
 * through FindName, edits them directly and skips any that are missing. Callbacks run only when a
 * value changes, so the defaults (false, 0 and 1) leave the look defined in XAML in place until a
 * different value is assigned.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorviZa.Controls
{
    /// <summary>
    /// AZSTargetPoint.xaml 的交互逻辑
    /// </summary>
    public partial class AZSTargetPoint : UserControl
    {
        public int H { get; set; }
        public int V { get; set; }
        public int HMax { get; set; }
        public int VMax { get; set; }
        public double CanvasWidth { get; set; }
        public double CanvasHeight { get; set; }

        public AZSTargetPoint()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Shared by every instance; the selection callback assigns these same brush objects to the
        /// Foreground and to both line rectangles.
        /// </summary>
        private static SolidColorBrush _selectedBrush = Brushes.Red;
        private static SolidColorBrush _unselectedBrush = Brushes.Yellow;

        public bool IsSelected
        {
            get => (bool)base.GetValue(IsSelectedProperty);
            set => base.SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Registered with default false. The callback runs only on a real change, so a new marker
        /// keeps its XAML colours until IsSelected is first set to true.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(AZSTargetPoint),
            new PropertyMetadata(default(bool),
            new PropertyChangedCallback(IsSelectedPropertyChangedCallback)));

        public int Num
        {
            get => (int)base.GetValue(NumProperty);
            set => base.SetValue(NumProperty, value);
        }

        /// <summary>
        /// Default 0 falls in the branch that hides every label, but no change happens at
        /// construction. The labels keep their XAML visibility until Num is first assigned a value
        /// other than 0.
        /// </summary>
        public static readonly DependencyProperty NumProperty = DependencyProperty.Register(
            nameof(Num), typeof(int), typeof(AZSTargetPoint),
            new PropertyMetadata(default(int),
            new PropertyChangedCallback(NumPropertyChangedCallback)));

        public double Scale
        {
            get => (double)base.GetValue(ScaleProperty);
            set => base.SetValue(ScaleProperty, value);
        }

        /// <summary>
        /// Default 1 means no scaling, and assigning 1 again raises no callback.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            nameof(Scale), typeof(double), typeof(AZSTargetPoint),
            new PropertyMetadata((double)1,
            new PropertyChangedCallback(ScalePropertyChangedCallback)));

        /// <summary>
        /// Paints the Foreground and the rectangles named horLine and verLine red when the new
        /// value is true and yellow otherwise; a rectangle that cannot be found is skipped without
        /// an error.
        /// </summary>
        private static void IsSelectedPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Any object that is not an AZSTargetPoint is left untouched.
            if (d as AZSTargetPoint is not AZSTargetPoint myControl)
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                myControl.Foreground = _selectedBrush;
                var hor = myControl.FindName("horLine") as System.Windows.Shapes.Rectangle;
                if (hor != null) { hor.Fill = _selectedBrush; }
                var ver = myControl.FindName("verLine") as System.Windows.Shapes.Rectangle;
                if (ver != null) { ver.Fill = _selectedBrush; }
            }
            else
            {
                myControl.Foreground = _unselectedBrush;
                var hor = myControl.FindName("horLine") as System.Windows.Shapes.Rectangle;
                if (hor != null) { hor.Fill = _unselectedBrush; }
                var ver = myControl.FindName("verLine") as System.Windows.Shapes.Rectangle;
                if (ver != null) { ver.Fill = _unselectedBrush; }
            }
        }

        private static void NumPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d as AZSTargetPoint is not AZSTargetPoint myControl)
            {
                return;
            }

            // Exactly one label is Visible for values 1 to 4. For example, Num = 3 shows label3
            // and hides label1, label2 and label4. Hidden keeps each label's layout space, so the
            // marker's size stays the same from one number to the next.
            int num = (int)e.NewValue;
            var label1 = myControl.FindName("label1") as TextBlock;
            var label2 = myControl.FindName("label2") as TextBlock;
            var label3 = myControl.FindName("label3") as TextBlock;
            var label4 = myControl.FindName("label4") as TextBlock;
            if (num == 1)
            {
                if (label1 != null) { label1.Visibility = Visibility.Visible; }
                if (label2 != null) { label2.Visibility = Visibility.Hidden; }
                if (label3 != null) { label3.Visibility = Visibility.Hidden; }
                if (label4 != null) { label4.Visibility = Visibility.Hidden; }
            }
            else if (num == 2)
            {
                if (label1 != null) { label1.Visibility = Visibility.Hidden; }
                if (label2 != null) { label2.Visibility = Visibility.Visible; }
                if (label3 != null) { label3.Visibility = Visibility.Hidden; }
                if (label4 != null) { label4.Visibility = Visibility.Hidden; }
            }
            else if (num == 3)
            {
                if (label1 != null) { label1.Visibility = Visibility.Hidden; }
                if (label2 != null) { label2.Visibility = Visibility.Hidden; }
                if (label3 != null) { label3.Visibility = Visibility.Visible; }
                if (label4 != null) { label4.Visibility = Visibility.Hidden; }
            }
            else if (num == 4)
            {
                if (label1 != null) { label1.Visibility = Visibility.Hidden; }
                if (label2 != null) { label2.Visibility = Visibility.Hidden; }
                if (label3 != null) { label3.Visibility = Visibility.Hidden; }
                if (label4 != null) { label4.Visibility = Visibility.Visible; }
            }
            else
            {
                // Any value outside 1 to 4, including 0 and negative numbers, hides all four
                // labels.
                if (label1 != null) { label1.Visibility = Visibility.Hidden; }
                if (label2 != null) { label2.Visibility = Visibility.Hidden; }
                if (label3 != null) { label3.Visibility = Visibility.Hidden; }
                if (label4 != null) { label4.Visibility = Visibility.Hidden; }

            }
        }

        private static void ScalePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d as AZSTargetPoint is not AZSTargetPoint myControl)
            {
                return;
            }
            // The same factor goes to both axes, so the marker keeps its proportions; Scale = 2
            // makes it twice as wide and twice as tall.
            double scale = (double)e.NewValue;
            // If no ScaleTransform named scaleTrans exists, the new value is stored but has no
            // visible effect.
            if (myControl.FindName("scaleTrans") is ScaleTransform trans)
            {
                trans.ScaleX = scale;
                trans.ScaleY = scale;
            }
        }
    }
}
