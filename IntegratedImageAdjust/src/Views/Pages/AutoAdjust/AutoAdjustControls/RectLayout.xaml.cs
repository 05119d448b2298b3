/*
 * Draws a resizable layout rectangle that sits on a Canvas, with four Thumb handles on its edges.
 * Dependency-property callbacks drive its look: LayoutType sets opacity and dash style,
 * Orientation sets the default size, WrongPosition turns the stroke red and dashed, and OnFocus
 * sets the fill. OnFocus and ArrangementMode together decide which pair of thumbs is shown and
 * wired to drag handlers. Each drag step clamps the size to ItemWidth/ItemHight, keeps the top and
 * left edges at or above zero, and broadcasts a ThumbDragDelta message. Pressing a thumb captures
 * the mouse, and releasing it calls FormatCamLayoutPosition.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace LorviZa.Views.Pages.AutoAdjust.AutoAdjustControls
{
    /// <summary>
    /// Interaction logic for RectLayout.xaml
    /// </summary>
    public partial class RectLayout : UserControl
    {
        /// <summary>
        /// Integer form of LayoutConst.LayoutType, defaulting to NONE. Each change reruns
        /// OnLayoutTypeChanged.
        /// </summary>
        public static readonly DependencyProperty LayoutTypeProperty =
            DependencyProperty.Register(nameof(LayoutType), typeof(int), typeof(RectLayout),
                new PropertyMetadata((int)LayoutConst.LayoutType.NONE, new PropertyChangedCallback(OnLayoutTypeChanged))
                );

        public int LayoutType
        {
            get => (int)GetValue(LayoutTypeProperty);
            set => SetValue(LayoutTypeProperty, value);
        }

        /// <summary>
        /// Like the other callbacks here, a sender that is not a RectLayout is turned into an
        /// InvalidOperationException, which is caught and logged, so nothing is applied. Tracking
        /// types only make the outline solid and set opacity to 0.7. WIDE and PICK_UP also hide all
        /// four thumbs. Any other value, NONE included, changes nothing.
        /// </summary>
        private static void OnLayoutTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayout control = d as RectLayout;

            try
            {
                if (control == null)
                {
                    throw new InvalidOperationException("RectLayout.xaml.cs OnLayoutTypeChanged rectLayout is null");
                }

                int layoutType = Convert.ToInt32(e.NewValue);

                if (layoutType == (int)LayoutConst.LayoutType.TRACKING || layoutType == (int)LayoutConst.LayoutType.PERSON_CENTERED_TRACKING)
                {
                    // Thumb visibility is left alone here, so the thumbs keep whatever OnFocus and
                    // ArrangementMode last set.
                    control.Opacity = 0.7;
                    control.layoutRect.StrokeDashArray = new DoubleCollection();
                }
                else if (layoutType == (int)LayoutConst.LayoutType.WIDE)
                {
                    control.Opacity = 0.5f;
                    control.layoutRect.StrokeDashArray = new DoubleCollection();

                    // Hiding the thumbs does not detach their handlers. A later OnFocus or
                    // ArrangementMode change can show them again.
                    control.topThumb.Visibility = Visibility.Hidden;
                    control.bottomThumb.Visibility = Visibility.Hidden;
                    control.leftThumb.Visibility = Visibility.Hidden;
                    control.rightThumb.Visibility = Visibility.Hidden;
                }
                else if (layoutType == (int)LayoutConst.LayoutType.PICK_UP)
                {
                    control.Opacity = 0.5f;
                    // A single-entry dash array gives equal dashes and gaps, so PICK_UP shows a
                    // dashed outline. A later WrongPosition change overwrites this dash array.
                    control.layoutRect.StrokeDashArray = new DoubleCollection() { 3 };
                    control.topThumb.Visibility = Visibility.Hidden;
                    control.bottomThumb.Visibility = Visibility.Hidden;
                    control.leftThumb.Visibility = Visibility.Hidden;
                    control.rightThumb.Visibility = Visibility.Hidden;
                }
            }
            catch(InvalidOperationException ex) 
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// Orientation is a string compared against LayoutConst.LANDSCAPE and LayoutConst.PORTRAIT.
        /// Any other value leaves the size unchanged.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(nameof(Orientation), typeof(string)
            , typeof(RectLayout), new PropertyMetadata(LayoutConst.LANDSCAPE, new PropertyChangedCallback(OnSetOrientationChanged))
            );

        public string Orientation
        {
            get => (string)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        private static void OnSetOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayout control = d as RectLayout;

            try
            {
                if (control == null)
                {
                    throw new InvalidOperationException("RectLayout.xaml.cs OnSetOrientationChanged rectLayout is null");
                }

                // The cast-and-Equals will throw NullReferenceException if the property is set to
                // null, and only InvalidOperationException is caught.
                if (((string)e.NewValue).Equals(LayoutConst.LANDSCAPE))
                {
                    // In landscape, DEFAULTWIDTH becomes ItemWidth, the minimum width the left and
                    // right thumbs allow, and DEFAULTHEIGH becomes the control's Height.
                    control.ItemWidth = LayoutConst.DEFAULTWIDTH;
                    control.Height = LayoutConst.DEFAULTHEIGH;
                }
                else if (((string)e.NewValue).Equals(LayoutConst.PORTRAIT))
                {
                    // Portrait swaps the two constants.
                    control.ItemWidth = LayoutConst.DEFAULTHEIGH;
                    control.Height = LayoutConst.DEFAULTWIDTH;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// These brushes are static, so every RectLayout instance shares the same objects.
        /// </summary>
        private static SolidColorBrush defaultBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF2f2f2f"));
        private static SolidColorBrush defaultStrokeBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFe0e0e0"));
        private static SolidColorBrush onFocusBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF355a65"));

        /// <summary>
        /// Integer form of LayoutConst.ArrangementMode, defaulting to HEIGHT. It decides which pair
        /// of thumbs can resize the rectangle.
        /// </summary>
        public static readonly DependencyProperty ArrangementModeProperty = DependencyProperty.Register(
            nameof(ArrangementMode), typeof(int), typeof(RectLayout),
            new PropertyMetadata(((int)LayoutConst.ArrangementMode.HEIGHT), new PropertyChangedCallback(OnArrangementModeChanged))
            );

        public int ArrangementMode
        {
            get => (int)GetValue(ArrangementModeProperty);
            set => SetValue(ArrangementModeProperty, value);
        }

        /// <summary>
        /// First strips all drag and mouse handlers from every thumb and hides them all. Then it
        /// re-wires only the pair the new mode needs. Removing a handler that was never attached
        /// has no effect, and removing first stops repeated mode changes from stacking handlers.
        /// Nothing is re-wired unless the control has focus and is not PERSON_CENTERED_TRACKING.
        /// </summary>
        private static void OnArrangementModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayout control = d as RectLayout;

            try
            {
                if (control == null)
                {
                    throw new InvalidOperationException("RectLayout.xaml.cs OnArrangementModeChanged rectLayout is null");
                }

                control.topThumb.DragDelta -= control.TopThumb_DragDelta;
                control.topThumb.PreviewMouseDown -= control.ThumbOnMouseDown;
                control.topThumb.PreviewMouseUp -= control.ThumbOnMouseUp;

                control.topThumb.Visibility = Visibility.Hidden;
                control.bottomThumb.Cursor = Cursors.Arrow;
                control.bottomThumb.DragDelta -= control.BottomThumb_DragDelta;
                control.bottomThumb.PreviewMouseDown -= control.ThumbOnMouseDown;
                control.bottomThumb.PreviewMouseUp -= control.ThumbOnMouseUp;
                control.bottomThumb.Visibility = Visibility.Hidden;

                control.leftThumb.Cursor = Cursors.Arrow;
                control.leftThumb.DragDelta -= control.LeftThumb_DragDelta;
                control.leftThumb.PreviewMouseDown -= control.ThumbOnMouseDown;
                control.leftThumb.PreviewMouseUp -= control.ThumbOnMouseUp;
                control.leftThumb.Visibility = Visibility.Hidden;

                control.rightThumb.Cursor = Cursors.Arrow;
                control.rightThumb.DragDelta -= control.RightThumb_DragDelta;
                control.rightThumb.PreviewMouseDown -= control.ThumbOnMouseDown;
                control.rightThumb.PreviewMouseUp -= control.ThumbOnMouseUp;
                control.rightThumb.Visibility = Visibility.Hidden;

                if (control.OnFocus && control.LayoutType != (int)LayoutConst.LayoutType.PERSON_CENTERED_TRACKING)
                {
                    // NONE_BOTH leaves all four thumbs hidden and inert.
                    if ((int)e.NewValue == (int)LayoutConst.ArrangementMode.NONE_BOTH)
                    {
                        return;
                    }
                    else if ((int)e.NewValue == (int)LayoutConst.ArrangementMode.WIDTH)
                    {
                        control.leftThumb.Cursor = Cursors.SizeWE;
                        control.leftThumb.DragDelta += control.LeftThumb_DragDelta;
                        control.leftThumb.PreviewMouseDown += control.ThumbOnMouseDown;
                        control.leftThumb.PreviewMouseUp += control.ThumbOnMouseUp;
                        control.leftThumb.Visibility = Visibility.Visible;

                        control.rightThumb.Cursor = Cursors.SizeWE;
                        control.rightThumb.DragDelta += control.RightThumb_DragDelta;
                        control.rightThumb.PreviewMouseDown += control.ThumbOnMouseDown;
                        control.rightThumb.PreviewMouseUp += control.ThumbOnMouseUp;
                        control.rightThumb.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        control.topThumb.Cursor = Cursors.SizeNS;
                        control.topThumb.DragDelta += control.TopThumb_DragDelta;
                        control.topThumb.PreviewMouseDown += control.ThumbOnMouseDown;
                        control.topThumb.PreviewMouseUp += control.ThumbOnMouseUp;
                        control.topThumb.Visibility = Visibility.Visible;

                        control.bottomThumb.Cursor = Cursors.SizeNS;
                        control.bottomThumb.DragDelta += control.BottomThumb_DragDelta;
                        control.bottomThumb.PreviewMouseDown += control.ThumbOnMouseDown;
                        control.bottomThumb.PreviewMouseUp += control.ThumbOnMouseUp;
                        control.bottomThumb.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// Focus state that drives both the fill colour and whether the thumbs are active.
        /// ArrangementMode reads it too.
        /// </summary>
        public static readonly DependencyProperty OnFocusProperty = DependencyProperty.Register(nameof(OnFocus), typeof(bool)
            , typeof(RectLayout), new PropertyMetadata(false, new PropertyChangedCallback(OnFocusChanged))
            );

        public bool OnFocus
        {
            get => (bool)GetValue(OnFocusProperty);
            set => SetValue(OnFocusProperty, value);
        }

        /// <summary>
        /// Gaining focus sets the highlight fill and then wires the thumbs for the current
        /// ArrangementMode. This matches what OnArrangementModeChanged does. Losing focus restores
        /// the default fill and fully detaches and hides all four thumbs.
        /// </summary>
        private static void OnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayout control = d as RectLayout;

            try
            {
                if (control == null)
                {
                    throw new InvalidOperationException("RectLayout.xaml.cs OnFocusChanged rectLayout is null");
                }

                if ((bool)e.NewValue)
                {
                    control.layoutRect.Fill = onFocusBrush;
                    // PERSON_CENTERED_TRACKING and NONE_BOTH keep the highlight fill but leave the
                    // thumbs as they are.
                    if (control.LayoutType == (int)LayoutConst.LayoutType.PERSON_CENTERED_TRACKING || control.ArrangementMode == (int)LayoutConst.ArrangementMode.NONE_BOTH)
                    {
                        return;
                    }

                    if (control.ArrangementMode == (int)LayoutConst.ArrangementMode.WIDTH)
                    {
                        control.leftThumb.Cursor = Cursors.SizeWE;
                        control.leftThumb.DragDelta += control.LeftThumb_DragDelta;
                        control.leftThumb.PreviewMouseDown += control.ThumbOnMouseDown;
                        control.leftThumb.PreviewMouseUp += control.ThumbOnMouseUp;
                        control.leftThumb.Visibility = Visibility.Visible;

                        control.rightThumb.Cursor = Cursors.SizeWE;
                        control.rightThumb.DragDelta += control.RightThumb_DragDelta;
                        control.rightThumb.PreviewMouseDown += control.ThumbOnMouseDown;
                        control.rightThumb.PreviewMouseUp += control.ThumbOnMouseUp;
                        control.rightThumb.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        control.topThumb.Cursor = Cursors.SizeNS;
                        control.topThumb.DragDelta += control.TopThumb_DragDelta;
                        control.topThumb.PreviewMouseDown += control.ThumbOnMouseDown;
                        control.topThumb.PreviewMouseUp += control.ThumbOnMouseUp;
                        control.topThumb.Visibility = Visibility.Visible;

                        control.bottomThumb.Cursor = Cursors.SizeNS;
                        control.bottomThumb.DragDelta += control.BottomThumb_DragDelta;
                        control.bottomThumb.PreviewMouseDown += control.ThumbOnMouseDown;
                        control.bottomThumb.PreviewMouseUp += control.ThumbOnMouseUp;
                        control.bottomThumb.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Unlike the focused branch, this always clears every thumb, whatever the
                    // layout type or arrangement mode.
                    control.layoutRect.Fill = defaultBrush;
                    control.topThumb.Cursor = Cursors.Arrow;
                    control.topThumb.DragDelta -= control.TopThumb_DragDelta;
                    control.topThumb.PreviewMouseDown -= control.ThumbOnMouseDown;
                    control.topThumb.PreviewMouseUp -= control.ThumbOnMouseUp;
                    control.topThumb.Visibility = Visibility.Hidden;

                    control.bottomThumb.Cursor = Cursors.Arrow;
                    control.bottomThumb.DragDelta -= control.BottomThumb_DragDelta;
                    control.bottomThumb.PreviewMouseDown -= control.ThumbOnMouseDown;
                    control.bottomThumb.PreviewMouseUp -= control.ThumbOnMouseUp;
                    control.bottomThumb.Visibility = Visibility.Hidden;

                    control.leftThumb.Cursor = Cursors.Arrow;
                    control.leftThumb.DragDelta -= control.LeftThumb_DragDelta;
                    control.leftThumb.PreviewMouseDown -= control.ThumbOnMouseDown;
                    control.leftThumb.PreviewMouseUp -= control.ThumbOnMouseUp;
                    control.leftThumb.Visibility = Visibility.Hidden;

                    control.rightThumb.Cursor = Cursors.Arrow;
                    control.rightThumb.DragDelta -= control.RightThumb_DragDelta;
                    control.rightThumb.PreviewMouseDown -= control.ThumbOnMouseDown;
                    control.rightThumb.PreviewMouseUp -= control.ThumbOnMouseUp;
                    control.rightThumb.Visibility = Visibility.Hidden;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// No default value is given, so the name starts as null and the text block keeps its XAML
        /// content until the property is first set.
        /// </summary>
        public static readonly DependencyProperty LayoutNameProperty = DependencyProperty.Register(nameof(LayoutName), typeof(string)
            , typeof(RectLayout), new PropertyMetadata(new PropertyChangedCallback(OnLayoutNameChanged))
            );

        public string LayoutName
        {
            get => (string)GetValue(LayoutNameProperty);
            set => SetValue(LayoutNameProperty, value);
        }

        private static void OnLayoutNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayout control = d as RectLayout;
            // This assumes the control is a RectLayout; a null name shows as empty.
            control.txtLayoutName.Text = e.NewValue?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// These public fields are plain CLR fields, not dependency properties, so they cannot be
        /// bound or styled.
        /// </summary>
        public double origTop = 0;
        public double origLeft = 0;
        public double origWidth = 0;
        public double origHeight = 0;
        /// <summary>
        /// True from a thumb's PreviewMouseDown until its PreviewMouseUp, which lets code outside
        /// this class tell that a resize is in progress.
        /// </summary>
        public bool thumbMouseDown = false;

        /// <summary>
        /// Flags a rectangle whose placement should be marked as wrong. It affects only the
        /// outline, not the fill or the thumbs.
        /// </summary>
        public static readonly DependencyProperty WrongPositionProperty = DependencyProperty.Register(nameof(WrongPosition), typeof(bool)
            , typeof(RectLayout), new PropertyMetadata(false, new PropertyChangedCallback(OnWrongPositionChanged))
            );

        public bool WrongPosition
        {
            get => (bool)GetValue(WrongPositionProperty);
            set => SetValue(WrongPositionProperty, value);
        }

        private static SolidColorBrush wrongBrush = new SolidColorBrush(Colors.Red);

        /// <summary>
        /// True gives a red outline with dashes and gaps of 5. False gives the solid default
        /// stroke. Either way this replaces any dash pattern that LayoutType set.
        /// </summary>
        private static void OnWrongPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayout control = d as RectLayout;

            try
            {
                if (control == null)
                {
                    throw new InvalidOperationException("RectLayout.xaml.cs OnWrongPositionChanged rectLayout is null");
                }

                if ((bool)e.NewValue)
                {
                    control.layoutRect.StrokeDashArray = new DoubleCollection() { 5 };
                    control.layoutRect.Stroke = wrongBrush;
                }
                else
                {
                    control.layoutRect.StrokeDashArray = new DoubleCollection();
                    control.layoutRect.Stroke = defaultStrokeBrush;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        public string cameraId = string.Empty;
        public string pjLayoutId = string.Empty;
        /// <summary>
        /// Records which edge the last drag step moved. ThumbOnMouseDown resets it to None, so it
        /// stays None if a press is released without dragging.
        /// </summary>
        public int thumbMoveSide = (int)LayoutConst.ThumbMoveSide.None;
        /// <summary>
        /// Invoked with no null check on every thumb release, so it must be assigned before a user
        /// can resize the rectangle.
        /// </summary>
        public Action FormatCamLayoutPosition;
        /// <summary>
        /// Minimum width and height enforced by the drag handlers. OnSetOrientationChanged
        /// overwrites ItemWidth.
        /// </summary>
        public double ItemWidth = 1920;
        public double ItemHight = 1080;

        public RectLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Moving the top edge changes Height and Canvas.Top together, so the bottom edge stays
        /// put. Example: with Height 1200, ItemHight 1080 and Top 50, a change of 30 gives Height
        /// 1170 and Top 80.
        /// </summary>
        private void TopThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus)
            {
                thumbMoveSide = (int)LayoutConst.ThumbMoveSide.TopThumb;

                double tempHeight = this.Height - e.VerticalChange;
                if (tempHeight >= this.ItemHight && Canvas.GetTop(this) + e.VerticalChange >= 0)
                {
                    this.Height -= e.VerticalChange;
                    Canvas.SetTop(this, Canvas.GetTop(this) + e.VerticalChange);
                }
                else if (tempHeight < ItemHight)
                {
                    Canvas.SetTop(this, Canvas.GetTop(this) + this.Height - ItemHight);
                    this.Height = ItemHight;
                }
                else if (Canvas.GetTop(this) + e.VerticalChange < 0)
                {
                    this.Height = Canvas.GetTop(this) + this.Height;
                    Canvas.SetTop(this, 0);
                }

                // The message is sent after every step, even when the step was clamped, so
                // listeners can track the size while the drag is still going.
                WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.ThumbDragDelta);
            }
        }

        /// <summary>
        /// Moving the bottom edge changes only Height, since Top stays fixed. Shrinking below
        /// ItemHight snaps to ItemHight.
        /// </summary>
        private void BottomThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            thumbMoveSide = (int)LayoutConst.ThumbMoveSide.BottomThumb;
            if (OnFocus)
            {
                double tempHeight = this.Height + e.VerticalChange;
                if (tempHeight >= ItemHight)
                {
                    this.Height += e.VerticalChange;
                }
                else if (tempHeight < ItemHight)
                {
                    this.Height = ItemHight;
                }

                WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.ThumbDragDelta);
            }
        }

        /// <summary>
        /// Horizontal mirror of the top-thumb logic. Width and Canvas.Left change together so the
        /// right edge stays fixed. Example: with Width 2000, Left 100 and ItemWidth 1920, a change
        /// of 200 would leave 1800, so Left becomes 100+2000-1920=180 and Width becomes 1920.
        /// </summary>
        private void LeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus)
            {
                thumbMoveSide = (int)LayoutConst.ThumbMoveSide.LeftThumb;

                double tempWidth = this.Width - e.HorizontalChange;

                if (tempWidth >= this.ItemWidth && Canvas.GetLeft(this) + e.HorizontalChange >= 0)
                {
                    this.Width -= e.HorizontalChange;
                    Canvas.SetLeft(this, Canvas.GetLeft(this) + e.HorizontalChange);
                }
                else if (tempWidth < ItemWidth)
                {
                    Canvas.SetLeft(this, Canvas.GetLeft(this) + this.Width - this.ItemWidth);
                    this.Width = ItemWidth;
                }
                else if (Canvas.GetLeft(this) + e.HorizontalChange < 0)
                {
                    this.Width = Canvas.GetLeft(this) + this.Width;
                    Canvas.SetLeft(this, 0);
                }

                WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.ThumbDragDelta);
            }
        }

        /// <summary>
        /// The left edge stays fixed, so only Width changes. A width below ItemWidth snaps to
        /// ItemWidth.
        /// </summary>
        private void RightThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus)
            {
                thumbMoveSide = (int)LayoutConst.ThumbMoveSide.RightThumb;

                double tempWidth = this.Width + e.HorizontalChange;
                if (tempWidth >= this.ItemWidth)
                {
                    this.Width += e.HorizontalChange;
                }
                else if (tempWidth < ItemWidth)
                {
                    this.Width = ItemWidth;
                }

                WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.ThumbDragDelta);
            }
        }

        /// <summary>
        /// Clears thumbMouseDown even when the sender is not a Thumb. In that case it returns
        /// before FormatCamLayoutPosition runs.
        /// </summary>
        private void ThumbOnMouseUp(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var thumb = sender as Thumb;
            thumbMouseDown = false;
            if (thumb == null)
            {
                return;
            }
            // Ends the capture taken in ThumbOnMouseDown, so the mouse is no longer held by this
            // thumb.
            thumb.ReleaseMouseCapture();

            FormatCamLayoutPosition();
        }

        /// <summary>
        /// Capturing the mouse keeps DragDelta and the matching PreviewMouseUp coming to this thumb
        /// even when the pointer leaves it mid-drag.
        /// </summary>
        private void ThumbOnMouseDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            thumbMoveSide = (int)LayoutConst.ThumbMoveSide.None;
            var thumb = sender as Thumb;
            thumbMouseDown = true;
            if (thumb == null)
            {
                return;
            }
            thumb.CaptureMouse();
        }
    }
}
