/*
 * Provides a WPF control holding one transform value (rotation, position and scale on three axes)
 * and the shared Minimum, Maximum and SmallChange slider settings as dependency properties. Three
 * click handlers set a group of three XAML sliders (position, scale or rotation) back to zero, and
 * only the slider Value is written here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace LorviZa.Controls
{
    /// <summary>
    /// TransformSliderUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class TransformSliderUserControl : UserControl
    {
        public TransformSliderUserControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The field is named MaProperty but is registered as "TransformValue", and bindings and
        /// XAML use the registered name. The default is one transformStruct created once at
        /// registration, so every control that never sets TransformValue reads that same object.
        /// </summary>
        public static readonly DependencyProperty MaProperty =
            DependencyProperty.Register(
                "TransformValue",
                typeof(transformStruct),
                typeof(TransformSliderUserControl),
                new PropertyMetadata(new transformStruct()));

        public transformStruct TransformValue
        {
            get { return (transformStruct)GetValue(MaProperty); }
            set { SetValue(MaProperty, value); }
        }

        /// <summary>
        /// Defaults to 0.01 when no value is set on the control.
        /// </summary>
        public static readonly DependencyProperty SmallChangeProperty =
            DependencyProperty.Register(
                "SmallChange",
                typeof(double),
                typeof(TransformSliderUserControl),
                new PropertyMetadata(0.01));
        public double SmallChange
        {
            get { return (double)GetValue(SmallChangeProperty); }
            set { SetValue(SmallChangeProperty, value); }
        }

        /// <summary>
        /// With the default Maximum below, the range is -10.0 to 10.0.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                "Minimum",
                typeof(double),
                typeof(TransformSliderUserControl),
                new PropertyMetadata(-10.0));
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                "Maximum",
                typeof(double),
                typeof(TransformSliderUserControl),
                new PropertyMetadata(10.0));
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private void posRest_btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            pos_Xslider.Value = 0;
            pos_Yslider.Value = 0;
            pos_Zslider.Value = 0;
        }

        /// <summary>
        /// Scale sliders reset to 0, not 1, which matches the zero that transformStruct's
        /// constructor gives ScaleX, ScaleY and ScaleZ.
        /// </summary>
        private void scaleReset_btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            scale_Xslider.Value = 0;
            scale_Yslider.Value = 0;
            scale_Zslider.Value = 0;
        }

        private void rotationReset_btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            rot_Xslider.Value = 0;
            rot_Yslider.Value = 0;
            rot_Zslider.Value = 0;
        }
    }

    /// <summary>
    /// This is a class, not a struct, so assigning it copies a reference and every holder sees
    /// changes made through any one of them.
    /// </summary>
    public class transformStruct
    {
        private double rot_x;           //x角度変更
        private double rot_y;           //y角度変更
        private double rot_z;           //z角度変更
        private double pos_x;           //x位置変更
        private double pos_y;           //y位置変更
        private double pos_z;           //z位置変更
        private double scale_x;         //xスケール変更値
        private double scale_y;         //yスケール変更値
        private double scale_z;         //zスケール変更値

        /// <summary>
        /// Sets all nine values to zero, which is also the default for a double field.
        /// </summary>
        public transformStruct()
        {
            RotX = 0;
            RotY = 0;
            RotZ = 0;
            PosX = 0;
            PosY = 0;
            PosZ = 0;
            ScaleX = 0;
            ScaleY = 0;
            ScaleZ = 0;
        }

        /// <summary>
        /// The setters only store the value and raise no change notification, so editing a property
        /// here does not count as a new TransformValue.
        /// </summary>
        public double RotX { get => rot_x; set { rot_x = value; } }
        public double RotY { get => rot_y; set { rot_y = value; } }
        public double RotZ { get => rot_z; set { rot_z = value; } }
        public double PosX { get => pos_x; set { pos_x = value; } }
        public double PosY { get => pos_y; set { pos_y = value; } }
        public double PosZ { get => pos_z; set { pos_z = value; } }
        public double ScaleX { get => scale_x; set { scale_x = value; } }
        public double ScaleY { get => scale_y; set { scale_y = value; } }
        public double ScaleZ { get => scale_z; set { scale_z = value; } }
    }
}
