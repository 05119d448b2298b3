/*
 * Shows a nullable number followed by a "pixel" suffix and parses typed text back into that
 * number. Keys, the template buttons, paste and losing focus all lead into ValidateInput.
 * ValidateInput parses the text, limits it to Minimum and Maximum, stores it and rewrites Text
 * through UpdateTextToValue. OnValueChanged clamps values set elsewhere, raises ValueChangedEvent
 * on a real change and reformats the text, with _valueUpdating guarding against nested runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;

namespace LorviZa.Controls
{
    public class NumberForPixel : NumberBox
    {
        /// <summary>
        /// The class removes single letters, not the word, so "1e3pixel" matches only "1" and
        /// parses as 1.
        /// </summary>
        private const string match = "[^pixel?]+";

        /// <summary>
        /// While true, OnValueChanged returns at once, so nested calls caused by its own clamping
        /// do nothing.
        /// </summary>
        private bool _valueUpdating;

        private bool _textUpdating;

        static NumberForPixel()
        {
        }

        /// <summary>
        /// PageUp and PageDown step by LargeChange and the arrow keys by SmallChange; Enter commits
        /// text only when wrapping is off.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.PageUp:
                    StepValue(LargeChange);
                    break;
                case Key.PageDown:
                    StepValue(0.0 - LargeChange);
                    break;
                case Key.Up:
                    StepValue(SmallChange);
                    break;
                case Key.Down:
                    StepValue(0.0 - SmallChange);
                    break;
                case Key.Return:
                    if (base.TextWrapping != TextWrapping.Wrap)
                    {
                        ValidateInput();
                        MoveCaretToTextEnd();
                    }
                    break;
            }
        }

        /// <summary>
        /// Commits the typed text, then raises LostFocus to handlers.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            ValidateInput();
            RaiseEvent(e);
        }

        /// <summary>
        /// Validation runs only when the paste comes from a NumberBox.
        /// </summary>
        protected override void OnClipboardPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (!(sender is NumberBox))
            {
                return;
            }

            ValidateInput();
        }

        /// <summary>
        /// Focus returns to the box after any button, known or not.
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
                    StepValue(0.0 - SmallChange);
                    break;
            }

            base.Focus();
        }

        protected override void OnValueChanged(DependencyObject d, double? oldValue)
        {
            if (!_valueUpdating)
            {
                _valueUpdating = true;
                double? value = base.Value;
                double valueOrDefault = value.GetValueOrDefault();
                double maximum = base.Maximum;
                if (valueOrDefault > maximum && value.HasValue)
                {
                    base.Value = base.Maximum;
                }

                valueOrDefault = value.GetValueOrDefault();
                maximum = base.Minimum;
                if (valueOrDefault < maximum && value.HasValue)
                {
                    base.Value = base.Minimum;
                }

                // Both null, or the same number, counts as no change; null against 0 is a change.
                if (!(value.GetValueOrDefault() == oldValue.GetValueOrDefault() && value.HasValue == oldValue.HasValue))
                {
                    RaiseEvent(new RoutedEventArgs(NumberBox.ValueChangedEvent));
                }

                // Runs after clamping, so Text shows the limited value; a null value yields just
                // "pixel".
                UpdateTextToValue();
                _valueUpdating = false;
            }
        }

        /// <summary>
        /// Empty Text with a Value goes through ValidateInput, which then sets Value to null;
        /// otherwise Text is rebuilt from Value.
        /// </summary>
        protected override void OnTemplateChanged(ControlTemplate oldTemplate, ControlTemplate newTemplate)
        {
            if (string.IsNullOrEmpty(base.Text) && base.Value.HasValue)
            {
                UpdateValueToText();
            }
            else
            {
                UpdateTextToValue();
            }
        }

        /// <summary>
        /// Pending text is committed first; a null Value counts as 0, so stepping up by SmallChange
        /// 1 from empty gives 1. No range check is made here.
        /// </summary>
        private void StepValue(double? change)
        {
            ValidateInput();
            double result = base.Value.GetValueOrDefault();
            if (change.HasValue)
            {
                result += change.GetValueOrDefault();
            }

            // SetCurrentValue keeps any binding on ValueProperty in place.
            SetCurrentValue(NumberBox.ValueProperty, result);
            MoveCaretToTextEnd();
        }

        private void UpdateValueToText()
        {
            ValidateInput();
        }

        private void MoveCaretToTextEnd()
        {
            base.CaretIndex = base.Text.Length;
        }

        /// <summary>
        /// Public and virtual, so callers and subclasses can force the text to be rebuilt from
        /// Value. Rounds midpoints away from zero: 2.5 with 0 places shows "3pixel".
        /// </summary>
        public virtual void UpdateTextToValue()
        {
            _textUpdating = true;
            string text = string.Empty;
            double? value = base.Value;
            if (value.HasValue)
            {
                text = base.NumberFormatter.FormatDouble(System.Math.Round(base.Value.Value, base.MaxDecimalPlaces, MidpointRounding.AwayFromZero));
            }

            base.Text = text + "pixel";

            _textUpdating = false;
        }

        private void ValidateInput()
        {
            string text = base.Text.Trim();
            // Empty or whitespace-only text clears the value.
            if (string.IsNullOrEmpty(text))
            {
                SetCurrentValue(NumberBox.ValueProperty, null);
                return;
            }

            // The pattern excludes the letters p, i, x, e, l and "?", so the first run of other
            // characters is parsed: "40pixel" gives 40. Unparsable text keeps the current value.
            if (!double.TryParse(System.Text.RegularExpressions.Regex.Match(text, match).Value, out var result))
            {
                // Text that is only the suffix matches nothing, so it fails here and keeps the old
                // value, shown again.
                UpdateTextToValue();
                return;
            }
            // A parsed 0, or a value equal to the current one, is stored without the range checks
            // below.
            if (result == 0.0 || object.Equals(base.Value, result))
            {
                SetCurrentValue(NumberBox.ValueProperty, result);
                UpdateTextToValue();
                return;
            }

            // Example: with Maximum 100, "150pixel" stores 100 and shows "100pixel".
            if (result > base.Maximum)
            {
                result = base.Maximum;
            }

            if (result < base.Minimum)
            {
                result = base.Minimum;
            }

            SetCurrentValue(NumberBox.ValueProperty, result);
            UpdateTextToValue();
        }
    }
}
