/*
 * Extends the Wpf.Ui number box so that typed text, keys, template buttons and a held mouse button
 * all lead to one value. That value is clamped to Minimum and Maximum and rounded to
 * MaxDecimalPlaces. Keystrokes are screened before they land by matching the would-be text against
 * a pattern. Committed text is parsed by ValidateInput, which clamps it, sets Value and reformats
 * Text. Steps from arrows, Page keys, inline buttons or a long press go through StepValue, which
 * first commits pending text and moves the value only when the result stays in range;
 * OnValueChanged guards itself with a flag because it assigns Value while handling a Value change.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Wpf.Ui.Controls;

namespace LorviZa.Controls
{
    public class NumberBase : Wpf.Ui.Controls.NumberBox
    {
        /// <summary>
        /// 수치부 제한 활성화 True / Disable False
        /// </summary>
        public bool IsDecimalLimitEnabled
        {
            get { return (bool)GetValue(IsDecimalLimitEnabledProperty); }
            set { SetValue(IsDecimalLimitEnabledProperty, value); }
        }
        /// <summary>
        /// Defaults to true; when on, PreviewTextInput rejects any keystroke whose resulting text
        /// would not match the signed-decimal pattern.
        /// </summary>
        public static readonly DependencyProperty IsDecimalLimitEnabledProperty =
            DependencyProperty.Register("IsDecimalLimitEnabled", typeof(bool), typeof(NumberBase), new PropertyMetadata(true));


        /// <summary>
        /// 상하버튼 길게 누르기 True / Disable False
        /// </summary>
        public bool IsLongPressEnabled
        {
            get { return (bool)GetValue(IsLongPressEnabledProperty); }
            set { SetValue(IsLongPressEnabledProperty, value); }
        }
        /// <summary>
        /// Defaults to false, so the held-button timer is wired up in NumberBase_Loaded only for
        /// instances that turn it on before loading.
        /// </summary>
        public static readonly DependencyProperty IsLongPressEnabledProperty =
            DependencyProperty.Register("IsLongPressEnabled", typeof(bool), typeof(NumberBase), new PropertyMetadata(false));

        /// <summary>
        /// 숫자부 Up Down 누르기 기능 활성화 True / Disable False
        /// </summary>
        public bool IsUpDownEnabled
        {
            get { return (bool)GetValue(IsUpDownEnabledProperty); }
            set { SetValue(IsUpDownEnabledProperty, value); }
        }
        /// <summary>
        /// Defaults to true; when false, only the Up and Down arrow keys stop stepping, while
        /// PageUp, PageDown and the inline buttons still step.
        /// </summary>
        public static readonly DependencyProperty IsUpDownEnabledProperty =
            DependencyProperty.Register("IsUpDownEnabled", typeof(bool), typeof(NumberBase), new PropertyMetadata(true));






        /// <summary>
        /// Undo is off; the input screening handlers and the Loaded hook that wires long press are
        /// attached per instance.
        /// </summary>
        public NumberBase()
        {
            IsUndoEnabled = false;
            PreviewTextInput += NumberBase_PreviewTextInput;
            PreviewKeyDown += NumberBase_PreviewKeyDown;
            Loaded += NumberBase_Loaded;
        }

        /// <summary>
        /// Handles keys on release. Page keys step by LargeChange whatever IsUpDownEnabled says,
        /// while arrow keys step by SmallChange only when it is true. Enter commits typed text and
        /// puts the caret at the end, except when TextWrapping is Wrap. Other keys return
        /// untouched.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            double? current = (NumberFormatter as INumberParser).ParseDouble(Text.Trim());

            switch (e.Key)
            {
                case Key.PageUp:
                    StepValue(LargeChange);
                    break;

                case Key.PageDown:
                    StepValue(-LargeChange);
                    break;

                case Key.Up:
                    if (IsUpDownEnabled)
                        StepValue(SmallChange);
                    break;

                case Key.Down:
                    if (IsUpDownEnabled)
                        StepValue(-SmallChange);
                    break;

                case Key.Enter:
                    if (TextWrapping != TextWrapping.Wrap)
                    {
                        ValidateInput();
                        MoveCaretToTextEnd();
                    }
                    break;

                default:
                    return;
            }
        }

        private void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not NumberBox numberBox)
            {
                return;
            }

            OnValueChanged(d, (double?)e.OldValue);
        }

        /// <summary>
        /// Inline template buttons arrive here by their command parameter. An unknown parameter
        /// does nothing but still refocuses the box, so keyboard steps keep working after a click.
        /// </summary>
        protected override void OnTemplateButtonClick(string parameter)
        {
            switch (parameter)
            {
                case "clear":
                    OnClearButtonClick();
                    break;

                case "increment":
                    StepValue(SmallChange);
                    break;

                case "decrement":
                    StepValue(-SmallChange);
                    break;
            }

            Focus();
        }

        /// <summary>
        /// Leaving the box commits whatever was typed, so an unfinished entry is parsed, clamped
        /// and reformatted.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            ValidateInput();
        }

        /// <summary>
        /// When a template is applied, Text is rebuilt from the current Value; the branch for an
        /// empty Text with a non-null Value goes through UpdateValueToText instead.
        /// </summary>
        protected override void OnTemplateChanged(ControlTemplate oldTemplate, ControlTemplate newTemplate)
        {
            if (string.IsNullOrEmpty(Text))
            {
                if (Value is not null)
                {
                    UpdateValueToText();
                    return;
                }
            }

            UpdateTextToValue();
        }

        /// <summary>
        /// Runs when Value changes and also when it assigns Value itself, so _valueUpdating makes
        /// the nested calls return at once. A null is replaced by the old value, then the value is
        /// clamped. Example: Maximum 10, old 5, new 15: Value becomes 10, ValueChanged is raised
        /// because 15 differs from 5, and Text shows 10.
        /// </summary>
        protected override void OnValueChanged(DependencyObject d, double? oldValue)
        {
            if (_valueUpdating)
            {
                return;
            }

            _valueUpdating = true;

            if (Value == null)
            {
                Value = oldValue;
            }

            double? newValue = Value;

            if (newValue > Maximum)
            {
                Value = Maximum;
            }

            if (newValue < Minimum)
            {
                Value = Minimum;
            }

            // Compares the unclamped newValue, so a clamped assignment still raises the event even
            // when the stored value ends up equal to the old one, e.g. old 10, new 15, Maximum 10.
            if (newValue != oldValue)
            {
                RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
            }

            // Text is rewritten from the final Value on every pass that gets past the guard.
            UpdateTextToValue();
            _valueUpdating = false;
        }

        /// <summary>
        /// A paste re-runs ValidateInput on the box's current Text.
        /// </summary>
        protected override void OnClipboardPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (sender is not NumberBox numberBox)
            {
                return;
            }

            ValidateInput();
        }

        /// <summary>
        /// Commits typed text first so the step starts from what is shown, then adds change to
        /// Value (null counts as 0) and rounds to MaxDecimalPlaces. A result outside the bounds,
        /// compared after rounding them to 6 places, is dropped rather than clamped. Example: Value
        /// 9.5, change 1, Maximum 10: 10.5 is out of range, so Value stays 9.5.
        /// </summary>
        private void StepValue(double? change)
        {
            ValidateInput();

            double result = Value ?? 0;
            if (change != null) result += change.Value;

            result = Math.Round(result, MaxDecimalPlaces);

            if (result <= Math.Round(Maximum, 6) && result >= Math.Round(Minimum, 6))
            {
                Value = result;
            }
            MoveCaretToTextEnd();
        }

        /// <summary>
        /// Formats Value rounded to MaxDecimalPlaces through NumberFormatter; a null Value leaves
        /// an empty Text.
        /// </summary>
        private void UpdateTextToValue()
        {
            _textUpdating = true;
            var result = string.Empty;

            if (Value != null)
            {
                result = NumberFormatter?.FormatDouble(Math.Round(Value.Value, MaxDecimalPlaces));
            }

            // Rounding a small negative value can give negative zero, which formats as -0; it is
            // shown as 0 instead.
            if(result.Equals("-0"))
                result = "0";

            Text = result;
            _textUpdating = false;
        }

        private void UpdateValueToText()
        {
            ValidateInput();
        }

        /// <summary>
        /// Commits Text to Value. Empty text sets Value to null. Parsed text equal to Value only
        /// reformats Text; otherwise it is clamped to Minimum and Maximum before being assigned.
        /// Example: Minimum 0, Text -3: Value becomes 0 and Text shows 0.
        /// </summary>
        private void ValidateInput()
        {
            var text = Text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                Value = null;
                return;
            }

            double? result = (NumberFormatter as INumberParser)?.ParseDouble(text);
            if (result == Value)
            {
                UpdateTextToValue();
                return;
            }

            if (result > Maximum)
            {
                result = Maximum;
            }

            if (result < Minimum)
            {
                result = Minimum;
            }

            Value = result;
            UpdateTextToValue();
        }

        private void MoveCaretToTextEnd()
        {
            CaretIndex = Text.Length;
        }

        private INumberFormatter GetRegionalSettingsAwareDecimalFormatter()
        {
            return new ValidateNumberFormatter();
        }

        private static void OnNumberFormatterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is not INumberParser)
            {
                throw new ArgumentException($"{nameof(NumberFormatter)} must implement {typeof(INumberParser)}", nameof(NumberFormatter));
            }
        }

        /// <summary>
        /// Long press is wired only if it is enabled when the control loads, and only when both
        /// named template buttons exist. Removing the handler before adding it keeps a repeated
        /// Loaded from attaching it twice.
        /// </summary>
        private void NumberBase_Loaded(object sender, RoutedEventArgs e)
        {
            // template part에 마우스 이벤트 추가
            if (IsLongPressEnabled)
            {
                var incrementButton = (Wpf.Ui.Controls.Button)Template.FindName("InlineIncrementButton", this);
                var decrementButton = (Wpf.Ui.Controls.Button)Template.FindName("InlineDecrementButton", this);
                if(incrementButton == null || decrementButton == null)
                    return;

                incrementButton.PreviewMouseLeftButtonDown -= NumberBoxInlineButton_MouseDown;
                decrementButton.PreviewMouseLeftButtonDown -= NumberBoxInlineButton_MouseDown;
                incrementButton.PreviewMouseLeftButtonDown += NumberBoxInlineButton_MouseDown;
                decrementButton.PreviewMouseLeftButtonDown += NumberBoxInlineButton_MouseDown;

            }
        }

        /// <summary>
        /// With the decimal limit on, Backspace and Delete are explicitly left unhandled so they
        /// still reach the text box.
        /// </summary>
        private void NumberBase_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (IsDecimalLimitEnabled)
            {
                if (e.Key == Key.Back || e.Key == Key.Delete)
                {
                    e.Handled = false;
                }
            }
        }

        /// <summary>
        /// With the decimal limit on, builds the text as it would look after this input, inserted
        /// at the caret or replacing the selection. The input is cancelled unless that text is an
        /// optional minus, digits and at most MaxDecimalPlaces digits after a dot. Example with
        /// MaxDecimalPlaces 2: 1.23 is allowed, 1.234 is refused.
        /// </summary>
        private void NumberBase_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (IsDecimalLimitEnabled)
            {
                string currentText = "";
                if (SelectionLength == 0)
                {
                    currentText = Text.Substring(0, CaretIndex) + e.Text + Text.Substring(CaretIndex);
                }
                else
                {
                    currentText = Text.Substring(0, SelectionStart) + e.Text + Text.Substring(SelectionStart + SelectionLength);
                }

                // Doubled braces escape the interpolation, so the quantifier reads {0,n} with n
                // taken from MaxDecimalPlaces; only a dot is accepted as the separator.
                Regex regex = new Regex($@"^-?\d*(\.\d{{0,{MaxDecimalPlaces}}})?$");
                if (!regex.IsMatch(currentText))
                {
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
        }


        /// <summary>
        /// Starts a new timer on each press of an inline button. It ticks nominally every 10 ms
        /// while the left button is held, lets the first ten ticks pass as a delay, then steps by
        /// SmallChange on every later tick, direction chosen by the button's name. Once the button
        /// is released, the next tick stops the timer.
        /// </summary>
        private void NumberBoxInlineButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var btn = sender as Wpf.Ui.Controls.Button;
            longPressTimerCount = 0;

            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(0.01);

            timer.Tick += (s, args) =>
            {
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    longPressTimerCount++;

                    if (longPressTimerCount > 10 && btn != null)
                    {
                        if (btn.Name == "InlineIncrementButton")
                        {
                            StepValue(SmallChange);
                        }
                        else if (btn.Name == "InlineDecrementButton")
                        {
                            StepValue(-SmallChange);
                        }
                    }
                }
                else
                {
                    (s as DispatcherTimer)?.Stop();
                }

            };

            timer.Start();
        }

        /// <summary>
        /// Re-entry guard for OnValueChanged, set while it adjusts Value and rewrites Text.
        /// </summary>
        private bool _valueUpdating;
        private bool _textUpdating;
        /// <summary>
        /// Tick count of the current long press, reset on each press; only ticks above 10 trigger
        /// steps.
        /// </summary>
        private long longPressTimerCount;
    }
}
