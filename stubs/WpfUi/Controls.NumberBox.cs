// Stand-in for WPF-UI's NumberBox and its number formatting contracts: a text box that holds a
// nullable double Value between Minimum and Maximum, steps it with the arrow keys and shows it
// through NumberFormatter.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

namespace Wpf.Ui.Controls
{
    public interface INumberFormatter
    {
        string FormatDouble(double? value);
    }

    public interface INumberParser
    {
        double? ParseDouble(string value);
    }

    /// <summary>
    /// Formats and parses numbers in the current culture; text that is not a number parses to null.
    /// </summary>
    public class ValidateNumberFormatter : INumberFormatter, INumberParser
    {
        public string FormatDouble(double? value) => value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;

        public double? ParseDouble(string value)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out double result) ? result : null;
        }
    }

    /// <summary>
    /// This stub leaves out Compact, which WPF-UI's NumberBoxSpinButtonPlacementMode defines
    /// alongside Hidden and Inline.
    /// </summary>
    public enum NumberBoxSpinButtonPlacementMode
    {
        Hidden,
        Inline,
    }

    /// <summary>
    /// This stub defines only InvalidInputOverwritten, while WPF-UI's NumberBoxValidationMode also
    /// has Disabled.
    /// </summary>
    public enum NumberBoxValidationMode
    {
        InvalidInputOverwritten,
    }

    public class NumberBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double?), typeof(NumberBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValuePropertyChanged));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(NumberBox), new PropertyMetadata(double.MinValue));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(NumberBox), new PropertyMetadata(double.MaxValue));

        public static readonly DependencyProperty SmallChangeProperty =
            DependencyProperty.Register(nameof(SmallChange), typeof(double), typeof(NumberBox), new PropertyMetadata(1.0));

        public static readonly DependencyProperty LargeChangeProperty =
            DependencyProperty.Register(nameof(LargeChange), typeof(double), typeof(NumberBox), new PropertyMetadata(10.0));

        public static readonly DependencyProperty MaxDecimalPlacesProperty =
            DependencyProperty.Register(nameof(MaxDecimalPlaces), typeof(int), typeof(NumberBox), new PropertyMetadata(6));

        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.Register(nameof(DecimalPlaces), typeof(int), typeof(NumberBox),
                new PropertyMetadata(6, (d, e) => ((NumberBox)d).MaxDecimalPlaces = (int)e.NewValue));

        public static readonly DependencyProperty SpinButtonPlacementModeProperty =
            DependencyProperty.Register(nameof(SpinButtonPlacementMode), typeof(NumberBoxSpinButtonPlacementMode), typeof(NumberBox),
                new PropertyMetadata(NumberBoxSpinButtonPlacementMode.Inline));

        public static readonly DependencyProperty NumberFormatterProperty =
            DependencyProperty.Register(nameof(NumberFormatter), typeof(INumberFormatter), typeof(NumberBox), new PropertyMetadata(null));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NumberBox));

        public NumberBox()
        {
            NumberFormatter = new ValidateNumberFormatter();
            DataObject.AddPastingHandler(this, OnClipboardPaste);
        }

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double SmallChange
        {
            get => (double)GetValue(SmallChangeProperty);
            set => SetValue(SmallChangeProperty, value);
        }

        public double LargeChange
        {
            get => (double)GetValue(LargeChangeProperty);
            set => SetValue(LargeChangeProperty, value);
        }

        public int MaxDecimalPlaces
        {
            get => (int)GetValue(MaxDecimalPlacesProperty);
            set => SetValue(MaxDecimalPlacesProperty, value);
        }

        /// <summary>The number of decimal places shown: sets MaxDecimalPlaces.</summary>
        public int DecimalPlaces
        {
            get => (int)GetValue(DecimalPlacesProperty);
            set => SetValue(DecimalPlacesProperty, value);
        }

        public NumberBoxSpinButtonPlacementMode SpinButtonPlacementMode
        {
            get => (NumberBoxSpinButtonPlacementMode)GetValue(SpinButtonPlacementModeProperty);
            set => SetValue(SpinButtonPlacementModeProperty, value);
        }

        public INumberFormatter NumberFormatter
        {
            get => (INumberFormatter)GetValue(NumberFormatterProperty);
            set => SetValue(NumberFormatterProperty, value);
        }

        public event RoutedEventHandler ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        /// <summary>
        /// Called after Value changed: shows the new value and raises ValueChanged.
        /// </summary>
        protected virtual void OnValueChanged(DependencyObject d, double? oldValue)
        {
            Text = Value == null ? string.Empty : NumberFormatter?.FormatDouble(Math.Round(Value.Value, MaxDecimalPlaces));
            RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
        }

        /// <summary>
        /// Called when text is pasted into the box.
        /// </summary>
        protected virtual void OnClipboardPaste(object sender, DataObjectPastingEventArgs e)
        {
        }

        protected override void OnTemplateButtonClick(string parameter)
        {
            switch (parameter)
            {
                case "increment":
                    Step(SmallChange);
                    break;
                case "decrement":
                    Step(-SmallChange);
                    break;
                default:
                    base.OnTemplateButtonClick(parameter);
                    break;
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up:
                    Step(SmallChange);
                    break;
                case Key.Down:
                    Step(-SmallChange);
                    break;
                case Key.PageUp:
                    Step(LargeChange);
                    break;
                case Key.PageDown:
                    Step(-LargeChange);
                    break;
                case Key.Enter:
                    Commit();
                    break;
            }

            base.OnKeyUp(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            Commit();
        }

        private void Step(double change)
        {
            Commit();
            Value = Math.Min(Maximum, Math.Max(Minimum, Math.Round((Value ?? 0) + change, MaxDecimalPlaces)));
        }

        /// <summary>
        /// Takes the typed text as the value, clamped to Minimum..Maximum; empty text clears it.
        /// </summary>
        private void Commit()
        {
            double? parsed = (NumberFormatter as INumberParser)?.ParseDouble(Text.Trim());
            if (parsed != null)
            {
                parsed = Math.Min(Maximum, Math.Max(Minimum, parsed.Value));
            }

            if (parsed != Value)
            {
                Value = parsed;
            }
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumberBox)d).OnValueChanged(d, (double?)e.OldValue);
        }
    }
}
