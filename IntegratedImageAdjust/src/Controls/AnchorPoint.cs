using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace LorviZa.Controls
{
    /// <summary>
    /// A draggable handle on an editor canvas: a vertex of a mask / black-level polygon, a Bezier
    /// control point, a blend handle or an edge-blending point. The point (X, Y) is the centre of
    /// its Thumb; Draw creates the Thumb, Move places it, UpdateLocation reads its place back.
    /// Tag names the shape the point belongs to; Key names the point itself and is the Thumb's
    /// DataContext, by which the handlers find the point of a dragged Thumb.
    /// </summary>
    public class AnchorPoint
    {
        /// <summary>Edge-blending midpoints moved by MidpointMoved: location * 2 is the start, location * 2 + 1 the end (location 0 left, 1 upper, 2 right, 3 lower).</summary>
        public const int MOVE_POINT_LEFT_START = 0;
        public const int MOVE_POINT_LEFT_END = 1;
        public const int MOVE_POINT_UPPER_START = 2;
        public const int MOVE_POINT_UPPER_END = 3;
        public const int MOVE_POINT_RIGHT_START = 4;
        public const int MOVE_POINT_RIGHT_END = 5;
        public const int MOVE_POINT_LOWER_START = 6;
        public const int MOVE_POINT_LOWER_END = 7;

        private bool _isVisibility = true;
        private bool _isSelected;
        private Cursor _cursor;
        private Brush _borderBrush = Brushes.DodgerBlue;
        private Brush _fillBrush = Brushes.White;

        public AnchorPoint()
        {
            Key = Guid.NewGuid().ToString();
        }

        public AnchorPoint(double x, double y, AnchorPointType type) : this()
        {
            X = x;
            Y = y;
            AnchorPointType = type;
        }

        public AnchorPoint(double x, double y, AnchorPointType type, string tag, int zIndex, string key = "") : this(x, y, type)
        {
            Tag = tag;
            Zindex = zIndex;
            // An empty key gets a new unique one, so that a Thumb's DataContext finds one point only.
            if (!string.IsNullOrEmpty(key))
            {
                Key = key;
            }
        }

        public AnchorPoint(double x, double y, AnchorPointType controlPosition, string Tag, int zIndex, Brush borderBrush, Brush brush) : this(x, y, controlPosition, Tag, zIndex)
        {
            _borderBrush = borderBrush;
            _fillBrush = brush;
        }

        public double X { get; set; }

        public double Y { get; set; }

        /// <summary>Side of the Thumb.</summary>
        public double Width { get; set; } = 10;

        public double Height { get; set; } = 10;

        public AnchorPointType AnchorPointType { get; set; }

        /// <summary>Names the shape (polygon, line) the point belongs to.</summary>
        public string Tag { get; set; }

        /// <summary>Names the point; the Thumb's DataContext.</summary>
        public string Key { get; set; }

        public int Zindex { get; set; }

        /// <summary>The point is a Bezier control point rather than a vertex.</summary>
        public bool IsBezierPoint { get; set; }

        /// <summary>The vertex has Bezier control points on its two sides.</summary>
        public bool IsEnableBezier { get; set; }

        /// <summary>The point in image pixels, before the view's zoom.</summary>
        public Point NoZoomPoint { get; set; }

        public Thumb Thumb { get; private set; }

        /// <summary>The DataContext of the Thumb (the Key).</summary>
        public object DataContext => Thumb?.DataContext ?? Key;

        /// <summary>Cursor over the Thumb; by default the one of the direction the point moves in.</summary>
        public Cursor Cursor
        {
            get => _cursor ?? DefaultCursor(AnchorPointType);
            set
            {
                _cursor = value;
                if (Thumb != null)
                {
                    Thumb.Cursor = Cursor;
                }
            }
        }

        public bool IsVisibility
        {
            get => _isVisibility;
            set
            {
                _isVisibility = value;
                if (Thumb != null)
                {
                    Thumb.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        /// <summary>A selected point is filled with its border colour.</summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                if (Thumb != null)
                {
                    Thumb.Background = value ? _borderBrush : _fillBrush;
                }
            }
        }

        private static Cursor DefaultCursor(AnchorPointType type)
        {
            switch (type)
            {
                case AnchorPointType.N:
                case AnchorPointType.S:
                    return Cursors.SizeNS;
                case AnchorPointType.W:
                case AnchorPointType.E:
                    return Cursors.SizeWE;
                case AnchorPointType.NW:
                case AnchorPointType.SE:
                    return Cursors.SizeNWSE;
                case AnchorPointType.NE:
                case AnchorPointType.SW:
                    return Cursors.SizeNESW;
                default:
                    return Cursors.Hand;
            }
        }

        /// <summary>
        /// Creates the Thumb of the point (a diamond for a Bezier control point, where the
        /// application defines ThumbDiamondStyle), places it and returns it for the caller to add
        /// to its canvas.
        /// </summary>
        public Thumb Draw()
        {
            Thumb = CreateThumb(Width, Height, _fillBrush);
            if (IsBezierPoint && Application.Current?.TryFindResource("ThumbDiamondStyle") is Style diamond)
            {
                Thumb.Style = diamond;
            }
            Move();
            return Thumb;
        }

        /// <summary>
        /// Creates the Thumb as a bar of the given size and colour (a ruler handle). isHor tells
        /// that the bar belongs to the horizontal ruler.
        /// </summary>
        public Thumb Draw_Rect(double width, double height, Brush brush, bool isHor = false, AnchorPoint anchorPoint = null)
        {
            Width = width;
            Height = height;
            _borderBrush = brush;
            _fillBrush = brush;
            Thumb = CreateThumb(width, height, brush);
            Thumb.Tag = anchorPoint ?? this;
            Thumb.Cursor = _cursor ?? (isHor ? Cursors.SizeWE : Cursors.SizeNS);
            Move();
            return Thumb;
        }

        private Thumb CreateThumb(double width, double height, Brush fill)
        {
            var thumb = new Thumb
            {
                Width = width,
                Height = height,
                Background = _isSelected ? _borderBrush : fill,
                BorderBrush = _borderBrush,
                BorderThickness = new Thickness(1),
                DataContext = Key,
                Cursor = Cursor,
                Visibility = _isVisibility ? Visibility.Visible : Visibility.Hidden,
            };
            return thumb;
        }

        /// <summary>Places the Thumb with its centre on (X, Y), at the point's Z order.</summary>
        public void Move()
        {
            if (Thumb == null)
            {
                return;
            }
            Canvas.SetLeft(Thumb, X - Width / 2);
            Canvas.SetTop(Thumb, Y - Height / 2);
            Panel.SetZIndex(Thumb, Zindex);
        }

        /// <summary>
        /// Places a ruler bar: the bar of the given length is centred on (X, Y), lying along Y when
        /// isHor, along X otherwise.
        /// </summary>
        public void Move_Rect(double length, bool isHor = false, AnchorPoint anchorPoint = null)
        {
            if (Thumb == null)
            {
                return;
            }
            if (isHor)
            {
                Canvas.SetLeft(Thumb, X - Thumb.Width / 2);
                Canvas.SetTop(Thumb, Y - length / 2);
            }
            else
            {
                Canvas.SetLeft(Thumb, X - length / 2);
                Canvas.SetTop(Thumb, Y - Thumb.Height / 2);
            }
            Panel.SetZIndex(Thumb, Zindex);
        }

        /// <summary>Reads the point back from where the Thumb now stands on its canvas.</summary>
        public void UpdateLocation()
        {
            if (Thumb == null)
            {
                return;
            }
            double left = Canvas.GetLeft(Thumb);
            double top = Canvas.GetTop(Thumb);
            if (!double.IsNaN(left))
            {
                X = left + Width / 2;
            }
            if (!double.IsNaN(top))
            {
                Y = top + Height / 2;
            }
        }
    }
}
