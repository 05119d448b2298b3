/*
 * Shows a vector shape, built from PathFigures and painted with Foreground, or a plain ImageSource
 * when IsImage is true, inside the _image element. It raises a bubbling Click routed event on left
 * button release or press, as CurClickMode chooses. The property callbacks share one PathGeometry
 * and one GeometryDrawing and rebuild _image.Source from them. IsImage has no change callback and
 * is only read inside the Source and PathFigures callbacks. Set it before those properties,
 * because changing it later redraws nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace LorviZa.Controls
{
    /// <summary>
    /// PathButton.xaml 的交互逻辑
    /// </summary>
    public partial class PathButton : UserControl
    {
        /// <summary>
        /// Bubbling routing lets parent elements handle Click from any PathButton inside them.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
        EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PathButton));
        //图像
        public static readonly DependencyProperty IsImageProperty =
        DependencyProperty.Register("IsImage", typeof(bool), typeof(PathButton), new PropertyMetadata(false));
        //源图片
        public static readonly DependencyProperty SourceProperty =
        DependencyProperty.Register("Source", typeof(ImageSource), typeof(PathButton), new PropertyMetadata(null, SourcePropertyChangedCallback));
        //鼠标按下还是鼠标抬起
        public static readonly DependencyProperty ClickModeProperty =
        DependencyProperty.Register("CurClickMode", typeof(ClickMode), typeof(PathButton), new PropertyMetadata(ClickMode.Up));
        //路径的点集
        public static readonly DependencyProperty PathFiguresProperty =
        DependencyProperty.Register("PathFigures", typeof(PathFigureCollection), typeof(PathButton), new PropertyMetadata(null, PathFiguresPropertyChangedCallback));
        //内容
        public static readonly DependencyProperty ContentProperty =
        DependencyProperty.Register("Content", typeof(string), typeof(PathButton), new PropertyMetadata(string.Empty, ContentPropertyChangedCallback));
        //路径的颜色
        public static readonly DependencyProperty ForegroundProperty =
        DependencyProperty.Register("Foreground", typeof(Brush), typeof(PathButton), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0x66, 0x6d, 0x73)), ForegroundPropertyChangedCallback));
        //背景色
        public static readonly DependencyProperty BackgroundProperty =
        DependencyProperty.Register("Background", typeof(Brush), typeof(PathButton), new PropertyMetadata(null, BackgroundPropertyChangedCallback));


        /// <summary>
        /// Chooses which mouse transition raises Click; the default is Up.
        /// </summary>
        public enum ClickMode
        {
            // 鼠标抬起事件
            Up,
            // 鼠标按下事件
            Down
        };

        //几何图形
        PathGeometry pathGeometry = new PathGeometry();
        ////绘图对象
        GeometryDrawing geometryDrawing = new GeometryDrawing();

        public PathButton()
        {
            // Creates _image and _contaier from the XAML; the property callbacks write to them.
            InitializeComponent();
        }

        /// <summary>
        /// Wraps the routed event so handlers can be attached with ordinary += syntax.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// The base handler runs first; Click fires here only in Up mode.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.LeftButton == MouseButtonState.Released && CurClickMode == ClickMode.Up)
            {
                RoutedEventArgs arg = new RoutedEventArgs(ClickEvent);
                this.RaiseEvent(arg);
            }
        }

        /// <summary>
        /// Down mode fires Click on the press, so no Click comes on release.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.LeftButton == MouseButtonState.Pressed && CurClickMode == ClickMode.Down)
            {
                RoutedEventArgs arg = new RoutedEventArgs(ClickEvent);
                this.RaiseEvent(arg);
            }
        }

        public bool IsImage
        {
            get => (bool)GetValue(IsImageProperty);
            set => SetValue(IsImageProperty, value);
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Without IsImage, a Source change shows the geometry drawing again instead of the new
        /// source.
        /// </summary>
        private static void SourcePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PathButton pathButton))
            {
                return;
            }

            if (!pathButton.IsImage)
            {
                //绘制图像(几何图形)
                pathButton._image.Source = new DrawingImage(pathButton.geometryDrawing);
            }
            else
            {
                // A null new source leaves the previous picture in place.
                if (!(e.NewValue is ImageSource imageSource))
                {
                    return;
                }

                pathButton._image.Source = imageSource;
            }
        }


        /// <summary>
        /// The dependency property behind this is registered under the name "CurClickMode", so
        /// bindings use that name.
        /// </summary>
        public ClickMode CurClickMode
        {
            get => (ClickMode)GetValue(ClickModeProperty);
            set => SetValue(ClickModeProperty, value);
        }

        public PathFigureCollection PathFigures
        {
            get => (PathFigureCollection)GetValue(PathFiguresProperty);
            set => SetValue(PathFiguresProperty, value);
        }


        /// <summary>
        /// The brush is copied from Foreground when the figures are set, and _image then shows a
        /// new DrawingImage over the shared drawing.
        /// </summary>
        private static void PathFiguresPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PathButton pathButton))
            {
                return;
            }
            if (!pathButton.IsImage)
            {
                //绘制几何图形
                if (!(e.NewValue is PathFigureCollection pathFigureCollection))
                {
                    return;
                }
                //用点集创建路径
                pathButton.pathGeometry.Figures = pathFigureCollection;
                pathButton.geometryDrawing.Geometry = pathButton.pathGeometry;
                pathButton.geometryDrawing.Brush = pathButton.Foreground;
                pathButton._image.Source = new DrawingImage(pathButton.geometryDrawing);
            }
            else
            {
                // In image mode the figures are ignored and the current Source is shown.
                pathButton._image.Source = pathButton.Source;
            }
        }
        //内容

        public string Content
        {
            get => (string)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        private static void ContentPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PathButton pathButton))
            {
                return;
            }

            if (!(e.NewValue is string content))
            {
                return;
            }
        }

        public Brush Foreground
        {
            get => (Brush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }
        public Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        /// <summary>
        /// Changes the brush on the shared GeometryDrawing directly, without rebuilding the
        /// DrawingImage; a null brush is ignored and the old one stays.
        /// </summary>
        private static void ForegroundPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PathButton pathButton))
            {
                return;
            }

            if (!(e.NewValue is Brush brush))
            {
                return;
            }

            pathButton.geometryDrawing.Brush = brush;
        }
        /// <summary>
        /// The brush goes to the _contaier element; a null brush is ignored, so this property
        /// cannot clear the background.
        /// </summary>
        private static void BackgroundPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PathButton pathButton))
            {
                return;
            }

            if (!(e.NewValue is Brush brush))
            {
                return;
            }

            pathButton._contaier.Background = brush;
        }
    }
}
