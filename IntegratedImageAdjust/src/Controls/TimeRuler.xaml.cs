/*
 * Draws a horizontal time ruler: ticks at a zoom-dependent spacing, labels in mm:ss form, an
 * origin label at LeftOffset and an optional red line at the Chip position. OnRender finds the
 * nearest ScrollViewer ancestor, subscribes to its scrolling, sets Width from Length and Zoom, and
 * builds marks only for a band around the viewport. ScrollChangedEventHandler redraws the ruler
 * once the view leaves that band. GenerateMarks divides the tick spacing by SubUnitRatio until it
 * fits MaxBlank, and it labels only ticks at least NumberVisualWidth apart. The public helpers
 * convert between x coordinates, Chip values and seconds using LeftOffset and Zoom.
 */
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Wpf.Ui.Appearance;

namespace LorviZa.Controls
{
    public class TimeRuler : FrameworkElement
    {
        /// <summary>
        /// Base tick length, set once in the constructor from the default Height of 20, so it stays
        /// 10 when Height changes later.
        /// </summary>
        private double SegmentHeight;

        public static readonly DependencyProperty LengthProperty;
        public static readonly DependencyProperty AutoSizeProperty;
        public static readonly DependencyProperty ZoomProperty;
        public static readonly DependencyProperty ChipProperty;
        public static readonly DependencyProperty ChipVisibleProperty;
        public static readonly DependencyProperty CountShiftProperty;
        public static readonly DependencyProperty MarksProperty;
        public static readonly DependencyProperty PixelsPerUnitProperty;
        public static readonly DependencyProperty UnitProperty;

        /// <summary>
        /// Raised only by the Chip CLR setter; values set through SetValue or a binding do not
        /// raise it.
        /// </summary>
        public event Action<object, EventArgs> ChipChanged;

        public double Length
        {
            get
            {
                // With AutoSize the length comes from the rendered width: 756 DIP at Zoom 2 in Cm
                // gives 20 cm / 2 = 10.
                if (AutoSize)
                {
                    return (Unit == Unit.Cm ? DipHelper.DipToCm(ActualWidth) : DipHelper.DipToInch(ActualWidth)) / Zoom;
                }
                else
                {
                    return (double)GetValue(LengthProperty);
                }
            }
            set { SetValue(LengthProperty, value); }
        }
        public bool AutoSize
        {
            get { return (bool)GetValue(AutoSizeProperty); }
            set
            {
                SetValue(AutoSizeProperty, value);
                InvalidateVisual();
            }
        }
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set
            {
                SetValue(ZoomProperty, value);
                InvalidateVisual();
            }
        }
        public double Chip
        {
            get { return (double)GetValue(ChipProperty); }
            set
            {
                SetValue(ChipProperty, value);
                if (ChipChanged != null) ChipChanged(this, new EventArgs());
            }
        }
        /// <summary>
        /// Registered with plain PropertyMetadata, so changing it does not by itself schedule a
        /// redraw.
        /// </summary>
        public bool ChipVisible
        {
            get { return (bool)GetValue(ChipVisibleProperty); }
            set { SetValue(ChipVisibleProperty, value); }
        }
        /// <summary>
        /// Wraps LeftOffset, a plain field, so assigning it does not invalidate layout or
        /// rendering.
        /// </summary>
        public double FirstMarkLeft
        {
            get { return LeftOffset; }
            set { LeftOffset = value; }
        }
        public int CountShift
        {
            get { return (int)GetValue(CountShiftProperty); }
            set { SetValue(CountShiftProperty, value); }
        }
        public MarksLocation Marks
        {
            get { return (MarksLocation)GetValue(MarksProperty); }
            set { SetValue(MarksProperty, value); }
        }
        public double PixelsPerUnit
        {
            get { return (double)GetValue(PixelsPerUnitProperty); }
            set { SetValue(PixelsPerUnitProperty, value); }
        }
        public Unit Unit
        {
            get { return (Unit)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }

        static TimeRuler()
        {
            LengthProperty = DependencyProperty.Register("Length", typeof(double), typeof(TimeRuler), new FrameworkPropertyMetadata(20.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            AutoSizeProperty = DependencyProperty.Register("AutoSize", typeof(bool), typeof(TimeRuler), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));
            ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(TimeRuler), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure, (s, e) =>
            {
                if (s is TimeRuler)
                {
                    //倍率を変更する際の処理
                    var ruler = s as TimeRuler;
                    try
                    {
                        if (ruler == null)
                        {
                            throw new InvalidOperationException("TimeRuler.cs ZoomProperty r is null");
                        }
                        // At Zoom 2, PixelsPerUnit becomes 37.8 × 2 / 60 ≈ 1.26 DIP.
                        ruler.PixelsPerUnit = DipHelper.CmToDip(1) * (double)e.NewValue / 60; // 60で割るのは1cm=1sにしたいため
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }

                }
            }));
            ChipProperty = DependencyProperty.Register("Chip", typeof(double), typeof(TimeRuler), new FrameworkPropertyMetadata(-1000.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            ChipVisibleProperty = DependencyProperty.Register("ChipVisible", typeof(bool), typeof(TimeRuler), new PropertyMetadata(false));
            CountShiftProperty = DependencyProperty.Register("CountShift", typeof(int), typeof(TimeRuler), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            MarksProperty = DependencyProperty.Register("Marks", typeof(MarksLocation), typeof(TimeRuler), new FrameworkPropertyMetadata(MarksLocation.Up, FrameworkPropertyMetadataOptions.AffectsMeasure));
            PixelsPerUnitProperty = DependencyProperty.Register("PixelsPerUnit", typeof(double), typeof(TimeRuler), new PropertyMetadata(0.0));
            UnitProperty = DependencyProperty.Register("Unit", typeof(Unit), typeof(TimeRuler), new FrameworkPropertyMetadata(Unit.Cm, FrameworkPropertyMetadataOptions.AffectsMeasure));
            // Default height of 20 DIP; the constructor reads it to size the ticks.
            HeightProperty.OverrideMetadata(typeof(TimeRuler), new FrameworkPropertyMetadata(20.0));
        }

        /// <summary>
        /// Pen for labeled ticks and the origin tick; ThinPen draws the unlabeled ones.
        /// </summary>
        private readonly Pen p = new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cccccc")), 0.5);
        private readonly Pen ThinPen = new Pen(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#666666")), 0.5);
        private readonly Pen BorderPen = new Pen(Brushes.Gray, 1);
        private readonly Pen RedPen = new Pen(Brushes.Red, 2);

        private readonly Brush NumberBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#cccccc"));
        private readonly double NumberFontSize = 18;
        private readonly string NumberFontFamiry = "NotoSansHans-Light";
        /// <summary>
        /// X offset of the origin tick; every position conversion subtracts or adds it.
        /// </summary>
        private double LeftOffset = 10;

        public TimeRuler()
        {
            SegmentHeight = Height / 2;
            // Before any Zoom change this gives 37.8 × 1 / 600 ≈ 0.063; the Zoom callback later
            // replaces it using a divisor of 60.
            PixelsPerUnit = DipHelper.CmToDip(Unit == Unit.Cm ? 1 : 1) * Zoom / 600; // 600で割るのは目盛が等幅になる様に＋上の値を1cm=1sとするため
        }

        /// <summary>
        /// Builds ticks from start to end at the given spacing; index is the tick's absolute
        /// position on the full scale, so the choice of labeled ticks stays the same however far
        /// the view is scrolled.
        /// </summary>
        private List<Mark> GenerateMarks(double start, double end, double unit, double maxBlank, double subUnitRatio, double numberVisualWidth
                                    , double startNum, double step, int index)
        {
            var list = new List<Mark>();

            // 目盛の間隔を調整して止まるようにする
            while (unit > maxBlank)
            {
                // When called from the MarkParameter overload the spacing already fits, so this
                // loop does nothing.
                unit /= subUnitRatio;
                step /= subUnitRatio;
            }

            Mark mark;
            double labelValue;
            double w;
            // 領域内目盛を描画
            if (index == 0)
            {
                // The first tick on the full scale is always labeled.
                w = numberVisualWidth;
            }
            else if ((numberVisualWidth / unit) > (int)(numberVisualWidth / unit))
            {
                // The label period is NumberVisualWidth / unit rounded up, or the exact quotient
                // when it divides evenly, and w starts as the distance covered since the last
                // labeled tick; at unit 4.41 and width 75.6 the period is 18, so index 5 starts
                // with w = 22.0 and the next label falls at index 18.
                if (index % (int)(numberVisualWidth / unit + 1) == 0)
                {
                    w = numberVisualWidth;
                }
                else
                {
                    w = (index % (int)(numberVisualWidth / unit + 1)) * unit;
                }
            }
            else
            {
                if (index % (int)(numberVisualWidth / unit) == 0)
                {
                    w = numberVisualWidth;
                }
                else
                {
                    w = index % (int)(numberVisualWidth / unit) * unit;
                }
            }
            labelValue = startNum;
            // Counts ticks up to end inclusive: start 85.6, end 300 and unit 37.8 give 5 + 1 = 6
            // ticks; if end lies more than a unit before start, the count is zero or less and the
            // list is empty.
            var count = (int)((end - start) / unit) + 1;
            for (var i = 0; i < count; i++)
            {
                list.Add(mark = new Mark());
                mark.Pos = i * unit + start;
                // A label is placed once at least NumberVisualWidth has built up since the
                // previous one, after which w restarts at one unit.
                if (w >= numberVisualWidth)
                {
                    mark.Num = labelValue;
                    w = unit;
                }
                else
                {
                    // NaN marks an unlabeled tick; OnRender tests for it to choose the short, thin
                    // line.
                    mark.Num = double.NaN;
                    w += unit;
                }
                labelValue += step;
            }

            return list;
        }

        private List<Mark> GenerateMarks(MarkParameter mp)
        {
            // 目盛の間隔を調整して止まるようにする
            var u = mp.Unit;
            var s = mp.NumberStep;
            // Each division by SubUnitRatio also scales the label step: at Zoom 7 the 264.6 DIP
            // spacing exceeds MaxBlank (170) and becomes 4.41 DIP with a step of 1 second.
            while (u > mp.MaxBlank)
            {
                u /= mp.SubUnitRatio;
                s /= mp.SubUnitRatio;
            }

            // 1個目の目盛の位置を調整する
            var idx = (int)((mp.VisualScale.Start - mp.FullScale.Start) / u);
            var start = idx * u + mp.FullScale.Start;
            var end = mp.VisualScale.End;
            return GenerateMarks(start, end, u, mp.MaxBlank, mp.SubUnitRatio, mp.NumberVisualWidth, mp.NumberStart + idx * s, s, idx);
        }

        private FormattedText GetText(string n)
        {
            // Calling ToString on a string returns it unchanged; the 18 pt size is 24 DIP, and
            // center alignment with no MaxTextWidth centers the label on the x given to DrawText.
            var text = new FormattedText(n.ToString(LanguageUtils.CurrentCulture), LanguageUtils.CurrentCulture, FlowDirection.LeftToRight,
                                        new Typeface(NumberFontFamiry), DipHelper.PtToDip(NumberFontSize), NumberBrush);
            text.SetFontWeight(FontWeights.Regular);
            text.TextAlignment = TextAlignment.Center;
            return text;
        }

        private string SecendsFormat(double time)
        {
            // Formats seconds as mm:ss plus a tenths digit when it is nonzero: 90 gives 01:30 and
            // 125.5 gives 02:05.5; smaller fractions are dropped.
            var m = (int)time / 60;
            var s = (int)(time % 60);
            var mSec = (int)(time * 10 % 10);
            return string.Format("{0}:{1}{2}", m.ToString("00"), s.ToString("00"), mSec != 0 ? "." + mSec.ToString() : "");
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
        }
        /// <summary>
        /// ScrollViewer whose ScrollChanged is subscribed; MarkStart and MarkEnd hold the x range
        /// covered by the last render.
        /// </summary>
        ScrollViewer ParentScrollViewer = null;
        double MarkStart = 0;
        double MarkEnd = 0;
        public void ScrollChangedEventHandler(object sender, ScrollChangedEventArgs e)
        {
            // MarkStart - LeftOffset is the old offset minus half a viewport, so a redraw comes
            // after scrolling left by more than half a viewport, or right far enough that the
            // viewport's right edge passes MarkEnd; when MarkStart was clamped to LeftOffset,
            // scrolling left never triggers one.
            if (MarkStart - LeftOffset > ParentScrollViewer.HorizontalOffset || MarkEnd < ParentScrollViewer.HorizontalOffset + ParentScrollViewer.ActualWidth)
            {
                InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // 親ScrollViewerの監視
            var scr = GetAncestor<ScrollViewer>(this);
            // If the ancestor has changed, only the old subscription is dropped here; the new
            // ScrollViewer is picked up on the next render, when ParentScrollViewer is null.
            if (scr != ParentScrollViewer && ParentScrollViewer != null)
            {
                ParentScrollViewer.ScrollChanged -= ScrollChangedEventHandler;
                ParentScrollViewer = null;
            }
            else if (ParentScrollViewer == null)
            {
                ParentScrollViewer = scr;
                if (ParentScrollViewer != null)
                    ParentScrollViewer.ScrollChanged += ScrollChangedEventHandler;
            }

            // Width をセットする
            if (ParentScrollViewer != null)
                Width = DipHelper.CmToDip(Length) * Zoom;

            // The marked band starts half a viewport left of the scroll offset and spans two
            // viewport widths, then is clamped to LeftOffset and ActualWidth; without a
            // ScrollViewer it covers the whole ruler.
            double visStart = LeftOffset;
            if (ParentScrollViewer != null)
                visStart += ParentScrollViewer.HorizontalOffset - ParentScrollViewer.ActualWidth * 0.5;
            double visEnd = visStart + (ParentScrollViewer == null ? base.ActualWidth : ParentScrollViewer.ActualWidth * 2);
            // はみ出した表示部分は切り捨てる
            if (visStart < LeftOffset)
                visStart = LeftOffset;
            if (visEnd > ActualWidth)
                visEnd = ActualWidth;

            // 目盛の内容を生成する
            var mp = new MarkParameter();
            mp.FullScale = new Scale(LeftOffset, ActualWidth);      //親Borderからはみ出ない範囲
            mp.VisualScale = new Scale(visStart, visEnd);           //ウィンドウ内に見えている範囲
            MarkStart = visStart;
            MarkEnd = visEnd;
            // At Zoom 1 the ticks are 37.8 DIP (1 cm) apart and each advances the label by
            // NumberStep = 60, so a centimetre is one minute; above Zoom 4.5 the spacing exceeds
            // MaxBlank and is divided by 60 into one-second ticks.
            mp.Unit = DipHelper.CmToDip(1) * Zoom;            //目盛の単位
            mp.MaxBlank = DipHelper.CmToDip(1) * 4.5;
            mp.SubUnitRatio = 60;                              //単位より細かい目盛の間隔はいくつ分か
            mp.NumberStep = 60;
            mp.NumberVisualWidth = DipHelper.CmToDip(2);        //最小限この間隔では数値は表示しない
            var marks = GenerateMarks(mp);

            // 目盛の線分を描画する
            if (marks.Count > 0)
            {
                //ループで画面分描き、Leftに近い0は別でかく
                for (int i = 1; i < marks.Count; i++)
                {
                    // The loop starts at index 1, so the first generated tick is not drawn here;
                    // the origin tick and its 0 are drawn after the loop.
                    FormattedText text = null;
                    //数値が書いてある所は長くし文字をかく
                    if (!double.IsNaN(marks[i].Num))
                    {
                        text = GetText(SecendsFormat(marks[i].Num));
                        // Up draws the tick from the top with the label at the bottom; otherwise
                        // the tick rises from the bottom and the label sits above it.
                        if (Marks == MarksLocation.Up)
                        {
                            drawingContext.DrawText(text, new Point(marks[i].Pos, Height - text.Height));
                            drawingContext.DrawLine(p, new Point(marks[i].Pos, 0), new Point(marks[i].Pos, SegmentHeight));
                        }
                        else
                        {
                            drawingContext.DrawText(text, new Point(marks[i].Pos, Height - SegmentHeight - text.Height));
                            drawingContext.DrawLine(p, new Point(marks[i].Pos, Height), new Point(marks[i].Pos, Height - SegmentHeight));
                        }
                    }
                    //それ以外の時は短く、細くする
                    else
                    {
                        if (Marks == MarksLocation.Up)
                        {
                            // Unlabeled ticks are two thirds of SegmentHeight, about 6.7 DIP at
                            // the default height.
                            drawingContext.DrawLine(ThinPen, new Point(marks[i].Pos, 0), new Point(marks[i].Pos, SegmentHeight * 2.0 / 3.0));
                        }
                        else
                        {
                            drawingContext.DrawLine(ThinPen, new Point(marks[i].Pos, Height), new Point(marks[i].Pos, Height - SegmentHeight * 2.0 / 3.0));
                        }
                    }
                }
            }

            // The origin is always drawn in the bottom-up style, whatever Marks is set to.
            var t = GetText("0");
            drawingContext.DrawText(t, new Point(LeftOffset, Height - SegmentHeight - t.Height));
            drawingContext.DrawLine(p, new Point(LeftOffset, Height), new Point(LeftOffset, Height - SegmentHeight));

            // Chipの描画
            if (ChipVisible)
            {
                // Chip is converted as centimetres and scaled by Zoom: Chip 1 at Zoom 2 lands at
                // 75.6 + LeftOffset.
                var x = DipHelper.CmToDip(Chip) * Zoom + LeftOffset;
                drawingContext.DrawLine(RedPen, new Point(x, 0), new Point(x, Height));
            }

            base.OnRender(drawingContext);
        }

        private T GetAncestor<T>(Visual v) where T : DependencyObject
        {
            // Starts at the parent, so v itself is never returned; the result is null when no
            // ancestor of type T exists.
            for (DependencyObject parent = VisualTreeHelper.GetParent(v); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is T) return (T)parent;
            }
            return null;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size s;
            // In Cm the width scales with Zoom; in inch mode Zoom is not applied.
            if (Unit == Unit.Cm)
                s = new Size(DipHelper.CmToDip(Length) * Zoom, Height);
            else
                s = new Size(DipHelper.InchToDip(Length), Height);
            return s;
        }

        public void SetChipByPosition(double left)
        {
            // Inverse of the Chip drawing formula: with LeftOffset 10 and Zoom 2, left 85.6 gives
            // 37.8 DIP, so Chip = 1; assigning through the CLR setter raises ChipChanged.
            Chip = DipHelper.DipToCm(((left - LeftOffset) / Zoom));
        }

        /// <summary>
        /// 光源部の位置を求め、時間(s)想定
        /// </summary>
        /// <param name="left"></param>
        /// <returns></returns>
        public double GetChipByPosition(double left)
        {
            return DipHelper.DipToCm((left - LeftOffset) / Zoom);
        }

        public double GetChipPosition()
        {
            // Uses Unit, so in Cm mode this returns the x where the chip line is drawn.
            return InnerLengthToDip(Chip) + LeftOffset;
        }
        public double GetChipPosition(double chip)
        {
            return InnerLengthToDip(chip) + LeftOffset;
        }
        /// <summary>
        ///マウス位置を時間へ変換
        /// </summary>
        /// <param name="dip"></param>
        /// <returns></returns>
        public double DipToLength(double dip)
        {
            // Returns 60 × GetChipByPosition(dip): a point 1 cm right of LeftOffset at Zoom 1
            // gives 60.
            return DipHelper.DipToCm(dip - LeftOffset) / Zoom * 60;
        }
        public double LengthToDip(double LengthUnit)
        {
            // Dividing by 60 undoes DipToLength when Unit is Cm: 60 gives 37.8 DIP plus LeftOffset
            // at Zoom 1.
            return (InnerLengthToDip(LengthUnit / 60) + LeftOffset);
        }

        private double InnerLengthToDip(double LengthUnit)
        {
            var t = (Unit == Unit.Cm ? DipHelper.CmToDip(LengthUnit) : DipHelper.InchToDip(LengthUnit)) * Zoom;
            return t;
        }

        private class Mark
        {
            public double Pos { get; set; }
            /// <summary>
            /// Tick x in DIP and its label value in seconds, or NaN when the tick has no label.
            /// </summary>
            public double Num { get; set; }
        }

        /// <summary>
        /// 開始から終わりのDIP
        /// </summary>
        private struct Scale
        {
            private double _Start;
            private double _End;

            public double Start
            {
                get { return _Start; }
                set { _Start = value; }
            }
            public double End
            {
                get { return _End; }
                set { _End = value; }
            }
            public Scale(double start, double end)
            {
                _Start = start;
                _End = end;
            }
        }

        /// <summary>
        /// Inputs to GenerateMarks: FullScale is the ruler's whole extent and VisualScale the band
        /// to fill; NumberStart is never set in OnRender, so labels count from 0.
        /// </summary>
        private class MarkParameter
        {
            public Scale FullScale { get; set; }
            public Scale VisualScale { get; set; }
            public double Unit { get; set; }
            public double MaxBlank { get; set; }
            public double SubUnitRatio { get; set; }
            public double NumberVisualWidth { get; set; }
            public double NumberStart { get; set; }
            public double NumberStep { get; set; }
        }
    }
}
