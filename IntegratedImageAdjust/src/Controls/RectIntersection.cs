/*
 * Models one movable marker point on a WPF Canvas as a square and a circle of equal size centred
 * on a point, plus a text label that shows the point's coordinates. The centre is never stored
 * directly: each shape's Canvas.Left/Top holds its top-left corner, and the centre is recovered by
 * adding half of Rectangle.Width/Height. OriLeft/OriTop keep the starting point, which the offset,
 * reset and "change" display mode measure against. refreshRectangle derives brushes, label text
 * and visibility from the flags, and OnPropertyChanged reruns it when Selected, Locked, Visable,
 * CoordinateDispMode or OpePointShowAllways change.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace LorviZa.Controls
{
    public partial class RectIntersection : ObservableRecipient
    {
        [ObservableProperty]
        double _oriLeft;

        [ObservableProperty]
        double _oriTop;

        [ObservableProperty]
        bool _selected;

        [ObservableProperty]
        bool _locked;

        [ObservableProperty]
        bool _visable;

        [ObservableProperty]
        Rectangle _rectangle = new System.Windows.Shapes.Rectangle();

        [ObservableProperty]
        Ellipse _ellipse = new System.Windows.Shapes.Ellipse();

        [ObservableProperty]
        bool _isBezierEnable;

        [ObservableProperty]
        uint _horIdx;

        [ObservableProperty]
        uint _verIdx;

        [ObservableProperty]
        Point _bezierOpePointLeft;

        [ObservableProperty]
        Point _bezierOpePointRight;

        [ObservableProperty]
        Point _bezierOpePointTop;
        
        [ObservableProperty]
        Point _bezierOpePointBottom;

        [ObservableProperty]
        int _coordinateDispMode;

        [ObservableProperty]
        bool _opePointShowAllways;

        /// <summary>
        /// Base side length of both shapes; every size assignment divides it by a scale, so the
        /// constructors' divisor of 0.25 gives 10 / 0.25 = 40 units.
        /// </summary>
        int _size = 10;

        /// <summary>
        /// Base label font size, divided by the same scale as the shapes: 14 / 0.25 = 56 in the
        /// full constructor.
        /// </summary>
        double _fontSize = 14;

        [ObservableProperty]
        TextBlock _text = new TextBlock();

        /// <summary>
        /// Brushes that refreshRectangle picks between according to the Selected and Locked states.
        /// </summary>
        Brush _whiteColor = new SolidColorBrush(Color.FromRgb(255,255,255));
        Brush _blackColor = new SolidColorBrush(Color.FromRgb(0,0,0));
        Brush _rectBorderColor = new SolidColorBrush(Color.FromRgb(0,183,214));
        Brush _rectSelectColor = new SolidColorBrush(Color.FromRgb(117, 222, 255));

        /// <summary>
        /// ScaleX/ScaleY and AreaStartX/AreaStartY turn canvas positions into the numbers shown in
        /// the label: (canvas - areaStart) * scale.
        /// </summary>
        [ObservableProperty]
        double _scaleX;
        [ObservableProperty]
        double _scaleY;
        [ObservableProperty]
        double _areaStartX;
        [ObservableProperty]
        double _areaStartY;
        [ObservableProperty]
        bool _isBezierOpePointSelected;
        /// <summary>
        /// Picks the corner next to the point where the label sits, and the label is rotated by
        /// minus this many degrees.
        /// </summary>
        [ObservableProperty]
        int _flipAngle;

        /// <summary>
        /// No Canvas position is set here, so Canvas.Left/Top read NaN until SetPosition is called,
        /// and the label keeps its default font size.
        /// </summary>
        public RectIntersection()
        {
            Rectangle.StrokeThickness = 1;
            Rectangle.Width = _size / 0.25;
            Rectangle.Height = _size / 0.25;

            Ellipse.StrokeThickness = 1;
            Ellipse.Width = _size / 0.25;
            Ellipse.Height = _size / 0.25;

            refreshRectangle();
        }

        /// <summary>
        /// The generated property setters below raise OnPropertyChanged, but none of these
        /// properties is in its switch, so the single refresh happens at the end.
        /// </summary>
        public RectIntersection(double left, double top, double areaStartX, double areaStartY ,double scaleX, double scaleY, int flipAngle)
        {
            Rectangle.StrokeThickness = 1;
            Rectangle.Width = _size / 0.25;
            Rectangle.Height = _size / 0.25;

            Ellipse.StrokeThickness = 1;
            Ellipse.Width = _size / 0.25;
            Ellipse.Height = _size / 0.25;

            this.OriLeft = left;
            this.OriTop = top;
            this.AreaStartX = areaStartX;
            this.AreaStartY = areaStartY;
            this.ScaleX = scaleX;
            this.ScaleY = scaleY;
            this.FlipAngle = flipAngle;
            
            // Subtracting half the size puts the centre of the shape, not its corner, at (left,
            // top).
            Rectangle.SetValue(Canvas.LeftProperty, left - Rectangle.Width / 2);
            Rectangle.SetValue(Canvas.TopProperty, top - Rectangle.Height / 2);

            // Uses the rectangle's size because both shapes always get the same width and height.
            Ellipse.SetValue(Canvas.LeftProperty, left - Rectangle.Width / 2);
            Ellipse.SetValue(Canvas.TopProperty, top - Rectangle.Height / 2);

            // 0 puts the label below-right of the shape, 90 above-right, 180 above-left and 270
            // below-left; any other angle uses the 0 placement but still rotates by -flipAngle.
            // With left=100, top=50 and width 40, angle 0 places the label at (120, 70).
            switch (flipAngle)
            {
                case 0:
                    Text.SetValue(Canvas.LeftProperty, left + Rectangle.Width / 2);
                    Text.SetValue(Canvas.TopProperty, top + Rectangle.Height / 2);
                    var trans = new RotateTransform();
                    trans.Angle = -1 * flipAngle;
                    Text.RenderTransform = trans;
                    break;
                case 90:
                    Text.SetValue(Canvas.LeftProperty, left + Rectangle.Width / 2);
                    Text.SetValue(Canvas.TopProperty, top - Rectangle.Height / 2);
                    var trans2 = new RotateTransform();
                    trans2.Angle = -1 * flipAngle;
                    Text.RenderTransform = trans2;
                    break;
                case 180:
                    Text.SetValue(Canvas.LeftProperty, left - Rectangle.Width / 2);
                    Text.SetValue(Canvas.TopProperty, top - Rectangle.Height / 2);
                    var trans3 = new RotateTransform();
                    trans3.Angle = -1 * flipAngle;
                    Text.RenderTransform = trans3;
                    break;
                case 270:
                    Text.SetValue(Canvas.LeftProperty, left - Rectangle.Width / 2);
                    Text.SetValue(Canvas.TopProperty, top + Rectangle.Height / 2);
                    var trans4 = new RotateTransform();
                    trans4.Angle = -1 * flipAngle;
                    Text.RenderTransform = trans4;
                    break;
                default:
                    Text.SetValue(Canvas.LeftProperty, left + Rectangle.Width / 2);
                    Text.SetValue(Canvas.TopProperty, top + Rectangle.Height / 2);
                    var trans5 = new RotateTransform();
                    trans5.Angle = -1 * flipAngle;
                    Text.RenderTransform = trans5;
                    break;
            }
            // For example left=150, AreaStartX=50, ScaleX=2 gives 200.0; "F1" formats to one
            // decimal with the current culture's separator.
            var realLeft = (left - AreaStartX) * ScaleX;
            var realTop = (top - AreaStartY) * ScaleY;
            Text.Text = $"({realLeft.ToString("F1")},{realTop.ToString("F1")})";
            Text.FontSize = _fontSize / 0.25;

            refreshRectangle();
        }
        /// <summary>
        /// Moves the centre to (left, top) and leaves OriLeft/OriTop unchanged, so "change" mode
        /// then shows the distance from the original point; the label is placed again for FlipAngle
        /// and its text recomputed by refreshRectangle.
        /// </summary>
        public void SetPosition(double left, double top)
        {
            Rectangle.SetValue(Canvas.LeftProperty, left - Rectangle.Width / 2);
            Rectangle.SetValue(Canvas.TopProperty, top - Rectangle.Height / 2);

            Ellipse.SetValue(Canvas.LeftProperty, left - Rectangle.Width / 2);
            Ellipse.SetValue(Canvas.TopProperty, top - Rectangle.Height / 2);

            switch (FlipAngle)
            {
                case 0:
                    Text.SetValue(Canvas.LeftProperty, left + Rectangle.Width / 2);
                    Text.SetValue(Canvas.TopProperty, top + Rectangle.Height / 2);
                    var trans = new RotateTransform();
                    trans.Angle = -1 * FlipAngle;
                    Text.RenderTransform = trans;
                    break;
                case 90:
                    Text.SetValue(Canvas.LeftProperty, left + Rectangle.Width / 2);
                    Text.SetValue(Canvas.TopProperty, top - Rectangle.Height / 2);
                    var trans2 = new RotateTransform();
                    trans2.Angle = -1 * FlipAngle;
                    Text.RenderTransform = trans2;
                    break;
                case 180:
                    Text.SetValue(Canvas.LeftProperty, left - Rectangle.Width / 2);
                    Text.SetValue(Canvas.TopProperty, top - Rectangle.Height / 2);
                    var trans3 = new RotateTransform();
                    trans3.Angle = -1 * FlipAngle;
                    Text.RenderTransform = trans3;
                    break;
                case 270:
                    Text.SetValue(Canvas.LeftProperty, left - Rectangle.Width / 2);
                    Text.SetValue(Canvas.TopProperty, top + Rectangle.Height / 2);
                    var trans4 = new RotateTransform();
                    trans4.Angle = -1 * FlipAngle;
                    Text.RenderTransform = trans4;
                    break;
                default:
                    Text.SetValue(Canvas.LeftProperty, left + Rectangle.Width / 2);
                    Text.SetValue(Canvas.TopProperty, top + Rectangle.Height / 2);
                    var trans5 = new RotateTransform();
                    trans5.Angle = -1 * FlipAngle;
                    Text.RenderTransform = trans5;
                    break;
            }
            refreshRectangle();
        }

        public void SetConvertParam(double scaleX , double scaleY)
        {
        }

        public void SetName(string name)
        {
            Rectangle.Name = name;
        }

        /// <summary>
        /// Moves only the two shapes back so their centre is on the original point; the label's
        /// position and text stay as they were until the next SetPosition or refreshRectangle.
        /// </summary>
        public void ResetPosition()
        {
            Rectangle.SetValue(Canvas.LeftProperty, OriLeft - Rectangle.Width / 2);
            Rectangle.SetValue(Canvas.TopProperty, OriTop - Rectangle.Height / 2);

            Ellipse.SetValue(Canvas.LeftProperty, OriLeft - Rectangle.Width / 2);
            Ellipse.SetValue(Canvas.TopProperty, OriTop - Rectangle.Height / 2);
        }

        /// <summary>
        /// Takes an offset from the original point, not an absolute position; like ResetPosition it
        /// neither moves the label nor refreshes its text.
        /// </summary>
        public void SetOffsetPosition(double left, double top)
        {
            Rectangle.SetValue(Canvas.LeftProperty, OriLeft + left - Rectangle.Width / 2);
            Rectangle.SetValue(Canvas.TopProperty, OriTop + top - Rectangle.Height / 2);

            Ellipse.SetValue(Canvas.LeftProperty, OriLeft + left - Rectangle.Width / 2);
            Ellipse.SetValue(Canvas.TopProperty, OriTop + top - Rectangle.Height / 2);
        }

        /// <summary>
        /// Reverses SetOffsetPosition: SetOffsetPosition(5, -3) followed by this call returns (5,
        /// -3) as long as the rectangle's size did not change in between.
        /// </summary>
        public Point GetOffSetPosition()
        {
            return new Point((double)Rectangle.GetValue(Canvas.LeftProperty) + Rectangle.Width / 2 - OriLeft, (double)Rectangle.GetValue(Canvas.TopProperty) + Rectangle.Height / 2 - OriTop);
        }

        /// <summary>
        /// Sizes, stroke and font scale inversely with the argument: scale 2 gives 5-unit shapes,
        /// 0.5 stroke and 7-point text. Canvas.Left/Top are not touched, so the top-left corner
        /// stays put and the computed centre moves by half the size change.
        /// </summary>
        public void SetOpePointScale(double scale)
        {
            Rectangle.Width = _size / scale;
            Rectangle.Height = _size / scale;
            Rectangle.StrokeThickness = 1 / scale;

            Ellipse.Width = _size / scale;
            Ellipse.Height = _size / scale;
            Ellipse.StrokeThickness = 1 / scale;

            Text.FontSize = _fontSize / scale;
        }

        /// <summary>
        /// The base call runs first, so PropertyChanged subscribers are notified before the visuals
        /// refresh. IsBezierOpePointSelected, FlipAngle and the scale and area values are not
        /// listed here, so changing them needs an explicit refreshRectangle call.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.PropertyName)
            {
                case nameof(Selected):
                    refreshRectangle();
                    break;
                case nameof(Locked):
                    refreshRectangle();
                    break;
                case nameof(Visable):
                    refreshRectangle();
                    break;
                case nameof(CoordinateDispMode):
                    refreshRectangle();
                    break;
                 case nameof(OpePointShowAllways):
                    refreshRectangle();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Public so callers can force a redraw after changes that OnPropertyChanged does not
        /// catch. It does not move anything; it only restyles and relabels from the current Canvas
        /// position.
        /// </summary>
        public void refreshRectangle()
        {
            // Locked points always get a black fill, with a border-coloured outline when selected
            // and a white one when not. Selected unlocked points get the light selection fill, and
            // unselected unlocked points get a white fill.
            if (Selected && Locked)
            {
                Rectangle.Stroke = _rectBorderColor;
                Rectangle.Fill = _blackColor;
                Ellipse.Stroke = _rectBorderColor;
                Ellipse.Fill = _blackColor;
            }
            else if (Selected && !Locked)
            {
                Rectangle.Stroke = _rectBorderColor;
                Rectangle.Fill = _rectSelectColor;
                Ellipse.Stroke = _rectBorderColor;
                Ellipse.Fill = _rectSelectColor;

                // A selected bezier handle switches the selected, unlocked point back to a white
                // fill.
                if (IsBezierOpePointSelected)
                {
                    Rectangle.Fill = _whiteColor;
                    Ellipse.Fill = _whiteColor;
                }

            }
            else if(!Selected && Locked)
            {
                Rectangle.Stroke = _whiteColor;
                Rectangle.Fill = _blackColor;
                Ellipse.Stroke = _whiteColor;
                Ellipse.Fill = _blackColor;
            }
            else
            {
                Rectangle.Stroke = _rectBorderColor;
                Rectangle.Fill = _whiteColor;
                Ellipse.Stroke = _rectBorderColor;
                Ellipse.Fill = _whiteColor;
            }

            // Modes other than 0, 1 and 2 leave the label's text and visibility as they already
            // were. The label's visibility depends only on this mode, not on Visable.
            switch (CoordinateDispMode)
            {
                case 0: // hide
                    Text.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case 1: // 绝对值
                    Text.Visibility = System.Windows.Visibility.Visible;
                    // Reads the centre back from the rectangle's corner, so in modes 1 and 2 the
                    // text follows whatever position the shapes currently have.
                    var left = (double)Rectangle.GetValue(Canvas.LeftProperty) + Rectangle.Width / 2;
                    var top = (double)Rectangle.GetValue(Canvas.TopProperty) + Rectangle.Height / 2;
                    var realLeft = (left - AreaStartX) * ScaleX;
                    var realTop = (top - AreaStartY) * ScaleY;
                    Text.Text = $"({realLeft.ToString("F1")},{realTop.ToString("F1")})";
                    break;
                case 2: // 变化量
                    Text.Visibility = System.Windows.Visibility.Visible;
                    left = (double)Rectangle.GetValue(Canvas.LeftProperty) + Rectangle.Width / 2;
                    top = (double)Rectangle.GetValue(Canvas.TopProperty) + Rectangle.Height / 2;
                    // Shows the scaled change from the original point: with centre x 120, OriLeft
                    // 100 and ScaleX 0.5, the label shows 10.0.
                    realLeft = (left - OriLeft) * ScaleX;
                    realTop = (top - OriTop) * ScaleY;
                    Text.Text = $"({realLeft.ToString("F1")},{realTop.ToString("F1")})";
                    break;
                default:
                    break;
            }

            
            // The shapes are shown only when Visable is set and the point is either selected or
            // set to always show. Both fields default to false, so a new instance starts with its
            // shapes collapsed.
            if (Visable)
            {
                if (OpePointShowAllways || Selected)
                {
                    Rectangle.Visibility = System.Windows.Visibility.Visible;
                    Ellipse.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    Rectangle.Visibility = System.Windows.Visibility.Collapsed;
                    Ellipse.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {
                Rectangle.Visibility = System.Windows.Visibility.Collapsed;
                Ellipse.Visibility = System.Windows.Visibility.Collapsed;
            }
            
        }
    }
}
