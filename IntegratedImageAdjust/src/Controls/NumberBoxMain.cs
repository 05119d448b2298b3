/*
 * Adds two features on top of NumberBox: an optional .NET numeric format string that controls how
 * Value is shown, and a read-only numeric mode. The static constructor registers FormatString,
 * IsReadOnlyNumeric and the bubbling FormatChanged event, and changing FormatString rewrites Text
 * and raises that event. Each value change passes through OnValueChanged, which restores a null
 * value outside read-only mode, defers to the base, then reformats Text when a format string is
 * set. In read-only mode, key-ups other than Tab, typed text and the step buttons are blocked, and
 * losing focus restores Text from Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;

namespace LorviZa.Controls
{
    /// <summary>
    /// NumberBox 기능 확장 
    /// <para/> 1. 숫자형식 문자열 Formating 및 포맷변경 이벤트지원  ( FormatString, FormatChanged Routedevent )
    /// <para/> 2. 읽기전용 숫자박스 지원 ( ReadOnlyNumeric )
    /// </summary>
    public class NumberBoxMain : NumberBox
    {
        #region Constructor

        static NumberBoxMain()
        {
            // Default is empty, which makes FormatValue fall back to NumberFormatter or plain
            // ToString.
            FormatStringProperty = DependencyProperty.Register(
                nameof(FormatString), typeof(string), typeof(NumberBoxMain),
                new PropertyMetadata(string.Empty, OnFormatStringChanged));

            // Defaults to false, so the box stays editable unless this is set.
            IsReadOnlyNumericProperty = DependencyProperty.Register(
                nameof(IsReadOnlyNumeric),
                typeof(bool),
                typeof(NumberBoxMain),
                new PropertyMetadata(false));

            FormatChangedEvent = EventManager.RegisterRoutedEvent(
                "FormatChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(NumberBoxMain));
        }

        public NumberBoxMain()
        {
            IsUndoEnabled = false;
        }

        #endregion Constructor

        #region Property

        /// <summary>
        /// Gets/Sets Formatter for ToString result output
        /// </summary>
        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        public static readonly DependencyProperty FormatStringProperty;

        /// <summary>
        /// Gets/Sets Read only 설정
        /// </summary>
        public bool IsReadOnlyNumeric
        {
            get { return (bool)GetValue(IsReadOnlyNumericProperty); }
            set { SetValue(IsReadOnlyNumericProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyNumericProperty;

        public event RoutedEventHandler FormatChanged
        {
            add => AddHandler(FormatChangedEvent, value);
            remove => RemoveHandler(FormatChangedEvent, value);
        }

        public static readonly RoutedEvent FormatChangedEvent;
        #endregion

        #region Overrides

        /// <summary>
        /// Order matters: the null restore runs before the base handler sees Value, and with a
        /// FormatString set, the text written last comes from FormatValue rather than from the
        /// base.
        /// </summary>
        protected override void OnValueChanged(DependencyObject d, double? oldValue)
        {
            if (!IsReadOnlyNumeric)
            {
                OnValueChangedExtended(oldValue);
            }
            base.OnValueChanged(d, oldValue);
            if (!string.IsNullOrEmpty(FormatString))
                UpdateTextToValue();
        }

        /// <summary>
        /// Replaces a null Value with the previous one, so clearing the box keeps the old number;
        /// derived classes can override this step.
        /// </summary>
        protected virtual void OnValueChangedExtended(double? oldValue)
        {
            if (Value == null)
                Value = oldValue;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // In read-only mode only Tab reaches the base handling. Every other key-up, Enter
            // included, is marked handled, so typed text is never taken as the value.
            if (IsReadOnlyNumeric && e.Key != Key.Tab)
            {
                e.Handled = true;
                return;
            }

            base.OnKeyUp(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // In read-only mode typed text is blocked.
            if (IsReadOnlyNumeric)
            {
                e.Handled = true;
                return;
            }

            base.OnPreviewTextInput(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // In read-only mode the text shows the value again before the base takes it, so an
            // edited text does not change the value.
            if (IsReadOnlyNumeric)
                UpdateTextToValue();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Read-only mode blocks only the increment and decrement buttons; clear and any other
        /// parameter still reach the base.
        /// </summary>
        protected override void OnTemplateButtonClick(string parameter)
        {
            if (IsReadOnlyNumeric)
            {
                // Restricts up / down
                if (parameter == "increment" || parameter == "decrement")
                {
                    return;
                }
            }

            base.OnTemplateButtonClick(parameter);
        }
        #endregion

        #region Method

        /// <summary>
        /// Picks the first representation that works: empty for null, then FormatString through
        /// double.ToString, then NumberFormatter with rounding to MaxDecimalPlaces, then plain
        /// ToString. Example: FormatString F2 and 3.14159 give 3.14 under the current culture.
        /// </summary>
        protected virtual string FormatValue(double? value)
        {
            if (value == null)
                return string.Empty;

            if (!string.IsNullOrEmpty(FormatString))
            {
                try
                {
                    // An invalid format string throws here; the exception is swallowed and the
                    // next fallback is used.
                    return value.Value.ToString(FormatString);
                }
                catch
                {

                }
            }

            if (NumberFormatter != null)
                return NumberFormatter.FormatDouble(Math.Round(value.Value, MaxDecimalPlaces));

            return value.Value.ToString();

        }
        /// <summary>
        /// Writes the formatted Value into Text, or empty text for null; called after value and
        /// format changes and on read-only focus loss.
        /// </summary>
        private void UpdateTextToValue()
        {
            if (Value != null)
            {
                Text = FormatValue(Value);
            }
            else
            {
                Text = string.Empty;
            }
        }

        /// <summary>
        /// Null, and any value in read-only mode, count as valid; otherwise the value must lie
        /// within Minimum and Maximum, both ends included.
        /// </summary>
        protected virtual bool ValidateValue(double? value)
        {
            if (value == null)
                return true;

            if (IsReadOnlyNumeric)
                return true;

            if (value >= Minimum && value <= Maximum)
                return true;

            return false;
        }


        /// <summary>
        /// Callback action when FormatString property has changed
        /// </summary>
        private static void OnFormatStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Refreshes Text with the new format before raising FormatChanged, so listeners up the
            // tree see the updated display; objects of other types are ignored.
            var numberBox = d as NumberBoxMain;
            if (numberBox is not null)
            {
                numberBox.UpdateTextToValue();
                numberBox.RaiseEvent(new RoutedEventArgs(FormatChangedEvent));
            }
        }

        #endregion
    }
}
