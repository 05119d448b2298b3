/*
 * A WPF text box that edits a nullable length Value and shows it either as a plain number scaled
 * by a unit factor or, when the factor is not positive and the format is empty, as feet-and-inches
 * text such as 5'6.25". SetLengthTypeValue, GetSmallChange and GetMaxDecimalPlaces derive the unit
 * factor, step size, SmallChange, display format and rounded bounds together. They run at
 * construction, on Loaded, when Maximum or Minimum changes, and when a LengthValueUpdate message
 * arrives. Text reaches Value only through ValidateInput, and Value returns to Text through
 * OnValueChanged and UpdateTextToValue; two flags stop these paths from re-entering each other.
 * Arrow keys, page keys, the template buttons and an optional long-press timer all change Value
 * through StepValue.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Wpf.Ui.Controls;
using static System.Net.Mime.MediaTypeNames;

namespace LorviZa.Controls
{
    public class NumberForLength : Wpf.Ui.Controls.TextBox
    {
        /// <summary>
        /// Set while OnValueChanged runs, so the Value assignments it makes itself (restoring or
        /// clamping) do not re-enter it through OnValuePropertyChanged.
        /// </summary>
        private bool _valueUpdating;
        /// <summary>
        /// Set while UpdateTextToValue rewrites Text; ValidateInput returns at once while it is
        /// set, so a rewrite is never parsed back into Value.
        /// </summary>
        private bool _textUpdating;
        /// <summary>
        /// Factor from Value to the displayed number: FixUnitLength when positive, otherwise
        /// LengthUtils.GetLengthTypeValue(). A positive factor means numeric text (Value × factor);
        /// any other value, null included, sends parsing down the feet-and-inches path.
        /// </summary>
        private double? _lengthValue;
        /// <summary>
        /// Multiplier for SmallChange, normally from LengthUtils.GetStepSizeForUnit(); arrow keys
        /// and template buttons set it to 10 or 100 while a bound shortcut is held, and it stays so
        /// until SetLengthTypeValue runs again.
        /// </summary>
        private double _stepSize;
        /// <summary>
        /// Composite format for numeric text, chosen in GetMaxDecimalPlaces; an empty string
        /// selects feet-and-inches display and null leaves the text empty.
        /// </summary>
        private string? _doubleFormmat;
        /// <summary>
        /// Maximum after GetMaxDecimalPlaces passes it through GetNumberFloat2; every clamp and
        /// range check in this class reads this copy, as _minimum serves for Minimum.
        /// </summary>
        private double _maximum;
        private double _minimum;
        /// <summary>
        /// Ticks counted by the current long-press timer; reset on every press, so the first ten
        /// ticks of a press never step.
        /// </summary>
        private long longPressTimerCount = 0;

        private static readonly Regex _feetInchesRegex1 = new(@"^(?=[^']*'?[^']*$)(?=[^""]*""?[^""]*$)(?=[^.]*\.?[^.]*$)(?=(?:[^-]*-){0,2}[^-]*$)(?!.*'[^']*\.[0-9]{4,})[0-9'""\.-]+$", RegexOptions.Compiled);
        private static readonly Regex _feetInchesRegex2 = new(@"^(?=[^']*'?[^']*$)(?=[^""]*""?[^""]*$)(?=[^.]*\.?[^.]*$)(?=(?:[^-]*-){0,2}[^-]*$)(?!.*\.\d{4,})(?!(?:.*""[^""]*\.\d{4,}|[^""]*\.\d{4,}.*""))[0-9'""\.-]+$", RegexOptions.Compiled);        
        /// <summary>
        /// Used to filter typing in feet-and-inches mode: only digits, ', ", . and - are allowed,
        /// with at most one ', one " and one dot, at most two minus signs, and never four digits
        /// after a dot, so 5'3.25" passes and 5'3.2500 fails.
        /// </summary>
        private static readonly Regex _feetInchesRegex = new(@"^(?=[^']*'?[^']*$)(?=[^""]*""?[^""]*$)(?=[^.]*\.?[^.]*$)(?=(?:[^-]*-){0,2}[^-]*$)(?!.*\.\d{4,})[0-9'""\.-]*$", RegexOptions.Compiled);


        /// <summary>
        /// Every change goes through OnValuePropertyChanged into OnValueChanged, which handles
        /// null, clamping, the ValueChanged event and the text rewrite.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(NumberForLength), new PropertyMetadata(null, OnValuePropertyChanged));

        public static readonly DependencyProperty MaxDecimalPlacesProperty = DependencyProperty.Register("MaxDecimalPlaces", typeof(int), typeof(NumberForLength), new PropertyMetadata(6));

        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof(double), typeof(NumberForLength), new PropertyMetadata(1d));

        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof(double), typeof(NumberForLength), new PropertyMetadata(10d));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(NumberForLength), new PropertyMetadata(double.MaxValue, OnMaxMinimumPropertyChanged));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(NumberForLength), new PropertyMetadata(double.MinValue, OnMaxMinimumPropertyChanged));

        public static readonly DependencyProperty AcceptsExpressionProperty = DependencyProperty.Register("AcceptsExpression", typeof(bool), typeof(NumberForLength), new PropertyMetadata(true));

        public static readonly DependencyProperty SpinButtonPlacementModeProperty = DependencyProperty.Register("SpinButtonPlacementMode", typeof(NumberBoxSpinButtonPlacementMode), typeof(NumberForLength), new PropertyMetadata(NumberBoxSpinButtonPlacementMode.Inline));

        public static readonly DependencyProperty ValidationModeProperty = DependencyProperty.Register("ValidationMode", typeof(NumberBoxValidationMode), typeof(NumberForLength), new PropertyMetadata(NumberBoxValidationMode.InvalidInputOverwritten));

        public static readonly DependencyProperty NumberFormatterProperty = DependencyProperty.Register("NumberFormatter", typeof(INumberFormatter), typeof(NumberForLength), new PropertyMetadata(null, OnNumberFormatterPropertyChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NumberForLength));

        public static readonly DependencyProperty CanBeNullProperty = DependencyProperty.Register("CanBeNull", typeof(bool), typeof(NumberForLength), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDecimalLimitEnabledProperty = DependencyProperty.Register("IsDecimalLimitEnabled", typeof(bool), typeof(NumberForLength), new PropertyMetadata(true));

        public static readonly DependencyProperty IsLongPressEnabledProperty = DependencyProperty.Register("IsLongPressEnabled", typeof(bool), typeof(NumberForLength), new PropertyMetadata(false));

        public static readonly DependencyProperty FixStepValueProperty = DependencyProperty.Register("FixStepValue", typeof(double), typeof(NumberForLength), new PropertyMetadata(0d));

        public static readonly DependencyProperty FixUnitLengthProperty = DependencyProperty.Register("FixUnitLength", typeof(double), typeof(NumberForLength), new PropertyMetadata(0d));

        /// <summary>
        /// The rounding digits for _maximum and _minimum depend on SmallChange, so SmallChange is
        /// recomputed first; GetMaxDecimalPlaces then refreshes the format and both cached bounds.
        /// </summary>
        private static void OnMaxMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not NumberForLength numberBox)
            {
                return;
            }

            numberBox.GetSmallChange();
            numberBox.GetMaxDecimalPlaces();
        }


        /// <summary>
        /// When false, OnValueChanged puts the previous Value back whenever Value becomes null, for
        /// example after the text is cleared and committed.
        /// </summary>
        public bool CanBeNull
        {
            get => (bool)GetValue(CanBeNullProperty);
            set => SetValue(CanBeNullProperty, value);
        }

        /// <summary>
        /// Held in the base unit: the text shows Value × _lengthValue, or in feet-and-inches mode
        /// the feet and inches converted from Value taken as meters.
        /// </summary>
        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Caps the decimals accepted while typing in numeric mode; for a unit factor of 1 it also
        /// picks a 0, 1 or 2 place display format, and any other value keeps three places.
        /// </summary>
        public int MaxDecimalPlaces
        {
            get => (int)GetValue(MaxDecimalPlacesProperty);
            set => SetValue(MaxDecimalPlacesProperty, value);
        }

        /// <summary>
        /// GetSmallChange overwrites this from the unit factor and _stepSize on every unit refresh,
        /// so a value set from outside lasts only until the next refresh.
        /// </summary>
        public double SmallChange
        {
            get => (double)GetValue(SmallChangeProperty);
            set => SetValue(SmallChangeProperty, value);
        }

        /// <summary>
        /// Step for PageUp and PageDown; unlike SmallChange it is never recalculated in this class.
        /// </summary>
        public double LargeChange
        {
            get => (double)GetValue(LargeChangeProperty);
            set => SetValue(LargeChangeProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public bool AcceptsExpression
        {
            get => (bool)GetValue(AcceptsExpressionProperty);
            set => SetValue(AcceptsExpressionProperty, value);
        }

        public INumberFormatter NumberFormatter
        {
            get => (INumberFormatter)GetValue(NumberFormatterProperty);
            set => SetValue(NumberFormatterProperty, value);
        }

        public NumberBoxSpinButtonPlacementMode SpinButtonPlacementMode
        {
            get => (NumberBoxSpinButtonPlacementMode)GetValue(SpinButtonPlacementModeProperty);
            set => SetValue(SpinButtonPlacementModeProperty, value);
        }

        public NumberBoxValidationMode ValidationMode
        {
            get => (NumberBoxValidationMode)GetValue(ValidationModeProperty);
            set => SetValue(ValidationModeProperty, value);
        }

        /// <summary>
        /// Raised by OnValueChanged when the requested Value, taken before clamping, differs from
        /// the old one.
        /// </summary>
        public event RoutedEventHandler ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        /// <summary>
        /// Turns on the per-keystroke filtering in NumberForLength_PreviewTextInput.
        /// </summary>
        public bool IsDecimalLimitEnabled
        {
            get => (bool)GetValue(IsDecimalLimitEnabledProperty);
            set => SetValue(IsDecimalLimitEnabledProperty, value);
        }

        /// <summary>
        /// Read only in NumberForLength_Loaded, so it must be set before the control loads for the
        /// inline buttons to get the long-press handler.
        /// </summary>
        public bool IsLongPressEnabled
        {
            get => (bool)GetValue(IsLongPressEnabledProperty);
            set => SetValue(IsLongPressEnabledProperty, value);
        }

        /// <summary>
        /// When positive, StepValue uses this magnitude for every step and keeps only the sign of
        /// the requested change.
        /// </summary>
        public double FixStepValue
        {
            get => (double)GetValue(FixStepValueProperty);
            set => SetValue(FixStepValueProperty, value);
        }

        /// <summary>
        /// When positive, it replaces the configured unit factor in both the constructor and
        /// SetLengthTypeValue.
        /// </summary>
        public double FixUnitLength
        {
            get => (double)GetValue(FixUnitLengthProperty);
            set => SetValue(FixUnitLengthProperty, value);
        }

        public NumberForLength()
        {
            IsUndoEnabled = false;

            // Assigning the default formatter runs OnNumberFormatterPropertyChanged, which accepts
            // it only if it implements INumberParser.
            NumberFormatter ??= GetRegionalSettingsAwareDecimalFormatter();

            DataObject.AddPastingHandler(this, OnClipboardPaste);
            PreviewTextInput += NumberForLength_PreviewTextInput;
            PreviewKeyDown += NumberForLength_PreviewKeyDown;
            Loaded += NumberForLength_Loaded;
            Unloaded += NumberForLength_UnLoaded;

            // XAML attribute values are applied after the constructor, so this first choice of
            // unit factor is made again by SetLengthTypeValue on Loaded.
            if(FixUnitLength > 0)
            {
                _lengthValue = FixUnitLength; 
            } else
            {
                _lengthValue = LengthUtils.GetLengthTypeValue();
            }

            // SmallChange must be computed before GetMaxDecimalPlaces, which derives the rounding
            // digits for the bounds from it.
            _stepSize = LengthUtils.GetStepSizeForUnit();
            GetSmallChange();
            GetMaxDecimalPlaces();            
        }


        /// <summary>
        /// Steps happen on key release, so a held key gives one step per release rather than one
        /// per auto-repeat.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            bool FineTune = false;
            bool SuperFineTune = false;

            // Shortcut combinations bound to the two elevation actions act as step multipliers
            // while held; either may be unbound and come back null.
            var addOffsetValueInput = KeyShortcutUtils.GetInputCombinationByInputActionTypes(InputActionTypes.VehicleElevationIncrement);
            var reduceOffsetValueInput = KeyShortcutUtils.GetInputCombinationByInputActionTypes(InputActionTypes.VehicleElevationDecrement);

            switch (e.Key)
            {
                // Page keys step by LargeChange and leave _stepSize as it is.
                case Key.PageUp:
                    StepValue(LargeChange);
                    return;
                case Key.PageDown:
                    StepValue(-LargeChange);
                    return;
                case Key.Up:
                    {
                        if (addOffsetValueInput != null)
                        {
                            FineTune = KeyShortcutUtils.IsInputMatchedByKeys(addOffsetValueInput);
                        }

                        if (reduceOffsetValueInput != null)
                        {
                            SuperFineTune = KeyShortcutUtils.IsInputMatchedByKeys(reduceOffsetValueInput);
                        }

                        // If the VehicleElevationIncrement combination is held, SmallChange
                        // becomes 10 × the base step; if the Decrement one is held, 100 ×; the
                        // increment check wins when both match. With neither held,
                        // SetLengthTypeValue restores the configured step. For example, factor
                        // 1000 with _stepSize 10 gives SmallChange 0.01.
                        if (FineTune)
                        {
                            _stepSize = 10;
                            GetSmallChange();
                        }
                        else if (SuperFineTune)
                        {
                            _stepSize = 100;
                            GetSmallChange();
                        }
                        else
                        {
                            SetLengthTypeValue();
                        }
                        
                        StepValue(SmallChange);
                        return;
                    }
                case Key.Down:
                    {
                        if (addOffsetValueInput != null)
                        {
                            FineTune = KeyShortcutUtils.IsInputMatchedByKeys(addOffsetValueInput);
                        }

                        if (reduceOffsetValueInput != null)
                        {
                            SuperFineTune = KeyShortcutUtils.IsInputMatchedByKeys(reduceOffsetValueInput);
                        }

                        // Uses the same multiplier rule as Up, then steps downward.
                        if (FineTune)
                        {
                            _stepSize = 10;
                            GetSmallChange();
                        }
                        else if (SuperFineTune)
                        {
                            _stepSize = 100;
                            GetSmallChange();
                        }
                        else
                        {
                            SetLengthTypeValue();
                        }

                        StepValue(-SmallChange);
                        return;
                    }
                case Key.Enter:
                    // Enter commits the typed text and puts the caret after the reformatted text;
                    // nothing happens when TextWrapping is Wrap.
                    if (TextWrapping != TextWrapping.Wrap)
                    {
                        ValidateInput();
                        this.MoveCaretToTextEnd();
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the same held-shortcut multiplier rule as the arrow keys, then acts on the
        /// button named by parameter; any other parameter changes no Value. Focus goes back to the
        /// text box afterwards.
        /// </summary>
        protected override void OnTemplateButtonClick(string parameter)
        {
            var FineTune = false;
            var SuperFineTune = false;

            var input = KeyShortcutUtils.GetInputCombinationByInputActionTypes(InputActionTypes.VehicleElevationIncrement);
            if (input != null)
            {
                FineTune = KeyShortcutUtils.IsInputMatchedByKeys(input);
            }

            input = KeyShortcutUtils.GetInputCombinationByInputActionTypes(InputActionTypes.VehicleElevationDecrement);
            if (input != null)
            {
                SuperFineTune = KeyShortcutUtils.IsInputMatchedByKeys(input);
            }

            if (FineTune)
            {
                _stepSize = 10;
                GetSmallChange();
            }
            else if (SuperFineTune)
            {
                _stepSize = 100;
                GetSmallChange();
            }
            else
            {
                SetLengthTypeValue();
            }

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
        /// Leaving the box commits whatever was typed, the same as Enter.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            ValidateInput();
        }

        /// <summary>
        /// When a template is applied and Value is not set, existing text is parsed into Value. In
        /// every other case the text is rebuilt from Value.
        /// </summary>
        protected override void OnTemplateChanged(ControlTemplate? oldTemplate, ControlTemplate? newTemplate)
        {
            base.OnTemplateChanged(oldTemplate, newTemplate);
            if (!string.IsNullOrEmpty(Text))
            {
                if (!Value.HasValue)
                {
                    UpdateValueToText();
                    return;
                }
            }

            UpdateTextToValue();
        }

        /// <summary>
        /// Adds change to Value, with null counting as 0, and rounds to 6 decimals. It assigns the
        /// result only if it lies within _minimum.._maximum rounded the same way, so an
        /// out-of-range step is dropped rather than clamped. For example, Value 1.0 with change
        /// 0.001 gives 1.001.
        /// </summary>
        private void StepValue(double? change)
        {
            if(FixStepValue > 0)
            {
                // The sign comes from change, so a zero or null change steps down by FixStepValue.
                change = FixStepValue * (change > 0 ? 1 : -1); //add/reduce elevetion from slider's user a fix value - not use config value
            }

            var tempValue = this.Value ?? 0;
            if (change != null)
            {
                tempValue += (double)change;
            }

            // Rounding removes binary drift from repeated additions, such as 0.1 + 0.2 giving
            // 0.30000000000000004.
            tempValue = Math.Round((double)tempValue, 6);

            if (tempValue <= Math.Round(_maximum, 6) && tempValue >= Math.Round(_minimum, 6))
            {
                Value = tempValue;
            }

            this.MoveCaretToTextEnd();
        }

        protected virtual void OnValueChanged(DependencyObject d, double? oldValue)
        {
            // Nested notifications caused by the assignments below end here.
            if (_valueUpdating)
            {
                return;
            }

            _valueUpdating = true;

            // A null Value stays null only when CanBeNull; otherwise oldValue is restored, and the
            // guard swallows the resulting notification.
            if (!Value.HasValue)
            {
                if (CanBeNull)
                {
                    Value = null;
                }
                else
                {
                    Value = oldValue;
                }
            }

            // newValue is captured before clamping, so the event test below compares the requested
            // value, not the clamped one, with oldValue.
            var newValue = Value;

            if (newValue > _maximum)
            {
                Value = _maximum; //max
            }

            if (newValue < _minimum)
            {
                Value = _minimum; //min
            }


            if (newValue != oldValue)
            {
                var EventArgs = new RoutedEventArgs(ValueChangedEvent);
                base.RaiseEvent(EventArgs);
            }

            // Text is rebuilt even when nothing changed, so a clamped or restored Value is always
            // what is displayed.
            UpdateTextToValue();

            _valueUpdating = false;
        }

        /// <summary>
        /// Called whenever text is pasted into the text box.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected virtual void OnClipboardPaste(object sender, DataObjectPastingEventArgs e)
        {
            // The pasting handler runs before the pasted text is inserted; it commits Text as it
            // stands and does not cancel the paste.
            if (sender is not NumberForLength)
            {
                return;
            }

            ValidateInput();

            return;
        }
        /// <summary>
        /// Rebuilds Text from Value. A positive _lengthValue gives numeric text, while a
        /// non-positive one with an empty format gives feet and inches. Any other combination, or a
        /// null Value, leaves Text empty.
        /// </summary>
        private void UpdateTextToValue()
        {
            _textUpdating = true;

            var stringValue = string.Empty;
            if (Value.HasValue)
            {
                if(_lengthValue > 0)
                {
                    var lengthValue = Value * _lengthValue;
                    // Truncates to 4 decimals, then rounds to 3: Value 0.12349 with factor 1
                    // becomes 0.1234, then 0.123, which the format shows as 0.123.
                    lengthValue = Math.Truncate((double)lengthValue * 10000) / 10000;
                    lengthValue = Math.Round((double)lengthValue, 3);
                    if (_doubleFormmat != null)
                    {
                        stringValue = string.Format(_doubleFormmat, lengthValue);
                    }
                }
                else if(_doubleFormmat == "")
                {
                    // The sign is split off so the conversion works on the magnitude and the minus
                    // is added once; -1.0 becomes -3'3.37".
                    var doubleValue = (double)Value;
                    var sign = Math.Sign(doubleValue);
                    doubleValue = Math.Abs(doubleValue);
                    var (feet, inches) = ConvertMetersToFeetInches(doubleValue);
                    stringValue = Format(feet, inches);                    
                    if (sign < 0)
                    {
                        stringValue = "-" + stringValue;
                    }
                    
                }
            }

            Text = stringValue;

            _textUpdating = false;
        }

        /// <summary>
        /// Converting text to Value is the same operation as a commit.
        /// </summary>
        private void UpdateValueToText()
        {
            ValidateInput();
        }
        /// <summary>
        /// Parses Text into a candidate value, falling back to the current Value when parsing
        /// fails. It clamps the candidate and assigns it only if it moved; otherwise it just
        /// reformats the text.
        /// </summary>
        private void ValidateInput()
        {
            if (_textUpdating)
            {
                return;
            }

            string text = Text.Trim();
            // Empty text sets Value to null; OnValueChanged then keeps null only if CanBeNull.
            if (string.IsNullOrEmpty(text))
            {
                Value = null;
                return;
            }

            double? value = 0d;
            if (_lengthValue > 0)
            {
                // The formatter is cast to INumberParser, the interface its property callback
                // demands. A null parse result falls back to the current Value; otherwise the
                // number is divided back to the base unit, so "150" with factor 100 gives 1.5.
                var parsed = ((INumberParser)NumberFormatter).ParseDouble(text);
                value = parsed / _lengthValue ?? Value;
            }
            else
            {
                // Text that is not valid feet and inches keeps the current Value, so the reformat
                // below restores the previous text.
                if (!TryParseFeetInches(text, out var feet, out var inches, out var sign))
                {
                    value = Value;
                }
                else
                {
                    // Abs covers a second leading minus: "--5'" leaves sign -1 and int.TryParse
                    // reads "-5", giving feet -5.
                    value = ConvertFeetInchesToMeters(Math.Abs(feet), Math.Abs(inches));
                    value *= sign;
                }
            }

            // The parsed value is clamped to the cached bounds before it is compared or assigned.
            if(value > _maximum)
            {
                value = _maximum; //max
            }

            if(value < _minimum)
            {
                value = _minimum; //min
            }
           

            bool shouldSetCoercedValue = false;
            if (!Value.HasValue)
            {
                shouldSetCoercedValue = true;
            }
            else
            {
                // A change of up to 0.0000254 counts as no change. For example, Value 1.0 with a
                // parsed 1.00001 keeps 1.0 and only rewrites the text.
                shouldSetCoercedValue = Math.Abs((double)Value - (double)value) > 0.0000254;
            }

            if (shouldSetCoercedValue)
            {
                // Assigning Value runs OnValueChanged, which rewrites the text itself.
                Value = value;
            } else
            {
                UpdateTextToValue();
                return;
            }

        }

        private void MoveCaretToTextEnd()
        {
            CaretIndex = Text.Length;
        }
        /// <summary>
        /// Default formatter installed by the constructor; ValidateInput casts it to INumberParser.
        /// </summary>
        private INumberFormatter GetRegionalSettingsAwareDecimalFormatter()
        {
            return new ValidateNumberFormatter(); //NumberBox
        }

        /// <summary>
        /// Throws ArgumentException for any value that does not implement INumberParser, null
        /// included.
        /// </summary>
        private static void OnNumberFormatterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var formatter = e.NewValue as INumberParser;

            if (formatter == null)
            {
                throw new ArgumentException(($"{nameof(NumberFormatter)} must implement {typeof(INumberParser)}"), nameof(NumberFormatter));
            }
        }

        /// <summary>
        /// Passes Value changes, together with the previous value, to the instance's
        /// OnValueChanged.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not NumberForLength numberBox)
            {
                return;
            }

            numberBox.OnValueChanged(d, (double?)e.OldValue);
        }


        /// <summary>
        /// Loaded can run more than once, so each registration here is guarded against being made
        /// twice.
        /// </summary>
        private void NumberForLength_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsLongPressEnabled)
            {
                //Registered events for long-press event
                var increasedButton = (Wpf.Ui.Controls.Button)Template.FindName("InlineIncrementButton", this);
                var decreasedButton = (Wpf.Ui.Controls.Button)Template.FindName("InlineDecrementButton", this);

                if (increasedButton != null && decreasedButton != null)
                {
                    // Removing before adding keeps a repeated Loaded from attaching the handler
                    // twice; nothing is attached unless both named template buttons are found.
                    increasedButton.PreviewMouseLeftButtonDown -= NumberBoxInlineButton_MouseDown;
                    decreasedButton.PreviewMouseLeftButtonDown -= NumberBoxInlineButton_MouseDown;
                    increasedButton.PreviewMouseLeftButtonDown += NumberBoxInlineButton_MouseDown;
                    decreasedButton.PreviewMouseLeftButtonDown += NumberBoxInlineButton_MouseDown;
                }
            }

            // A LengthValueUpdate message triggers a full unit refresh and redraw.
            if (!WeakReferenceMessenger.Default.IsRegistered<string, string>(this, MessageToken.LengthValueUpdate))
            {
                WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.LengthValueUpdate, (o, m) => {
                    SetLengthTypeValue();
                });
            }

            // Refreshes unit, step, format and text now that XAML-set properties such as
            // FixUnitLength are in place.
            SetLengthTypeValue();
        }

        private void NumberForLength_UnLoaded(object sender, RoutedEventArgs e)
        {
            // Drops the message registration; Loaded registers again if the control comes back.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.LengthValueUpdate);
        }

        private void NumberForLength_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //allow deleting text with the Back and Delete keys
            if (IsDecimalLimitEnabled)
            {
                // Back and Delete produce no text input, so PreviewTextInput never filters them;
                // they are left unhandled here.
                if(e.Key == Key.Back || e.Key == Key.Delete)
                {
                    e.Handled = false;
                    
                }
            }
        }

        private void NumberForLength_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (IsDecimalLimitEnabled)
            {

                // A positive unit factor means numeric input; otherwise the feet-and-inches
                // pattern is checked against Text with the new characters appended at the end,
                // wherever the caret is.
                if (_lengthValue > 0)
                {
                    //meter or mm
                    string strValue = "";
                    if (this.SelectionLength == 0)
                    {
                        // Builds the text that would result by inserting at the caret, or by
                        // replacing the selection.
                        strValue = this.Text.Substring(0, this.CaretIndex) + e.Text + this.Text.Substring(this.CaretIndex);
                    }
                    else
                    {
                        strValue =
                            this.Text.Substring(0, this.SelectionStart) +
                            e.Text +
                            this.Text.Substring(this.SelectionStart + this.SelectionLength);
                    }
                    // Allows an optional minus, digits and at most MaxDecimalPlaces decimals. With
                    // 3, "-12.345", "-" and "1." pass, while "12.3456" and "1,5" are rejected.
                    Regex regex = new Regex(@"^-?\d*(\.\d{0," + MaxDecimalPlaces + @"})?$");
                    e.Handled = !regex.IsMatch(strValue);
                }
                else
                {
                    //feet and inchs

                    e.Handled = !_feetInchesRegex.IsMatch(Text + e.Text);
                }
            }
        }


        /// <summary>
        /// Starts a new 10 ms DispatcherTimer for each press. Each tick while the left button is
        /// held adds to the counter, and from the 11th tick on each tick steps by SmallChange in
        /// the direction named by the button. The timer stops on its first tick after release.
        /// </summary>
        private void NumberBoxInlineButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Wpf.Ui.Controls.Button;

            longPressTimerCount = 0;

            var LongPressTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(0.01)
            };

            LongPressTimer.Tick += (s, args) =>
            {
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    longPressTimerCount++;

                    // The first ten ticks are a hold delay, nominally 100 ms, before repeating
                    // starts.
                    if (longPressTimerCount > 10 && button != null)
                    {

                        if (button.Name == "InlineIncrementButton")
                        {
                            StepValue(SmallChange);
                        }
                        else if (button.Name == "InlineDecrementButton")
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

            LongPressTimer.Start();
        }


        /// <summary>
        /// Re-reads the unit factor and configured step size, then recomputes SmallChange, the
        /// format and the bounds in that order and redraws Text. This discards any 10× or 100×
        /// multiplier set by a held shortcut.
        /// </summary>
        private void SetLengthTypeValue()
        {
            if(FixUnitLength > 0)
            {
                _lengthValue = FixUnitLength;
            } else
            {
                _lengthValue = LengthUtils.GetLengthTypeValue();
            }

            _stepSize = LengthUtils.GetStepSizeForUnit();
            GetSmallChange();
            GetMaxDecimalPlaces();

            UpdateTextToValue();
        }

        /// <summary>
        /// Factors 1, 100 and 1000 give 0.001 × _stepSize; every other factor, null included, gives
        /// 0.000254 × _stepSize. For example, factor 100 with step 1 gives 0.001, shown as a change
        /// of 0.1.
        /// </summary>
        private void GetSmallChange()
        {
            switch (_lengthValue)
            {
                case 1:
                    SmallChange = 0.001 * _stepSize;
                    break;
                case 100:
                    SmallChange = 0.001 * _stepSize;
                    break;
                case 1000:
                    SmallChange = 0.001 * _stepSize;
                    break;
                case 39.369998931884766:
                    SmallChange = 0.000254 * _stepSize;
                    break;
                case -1:
                    SmallChange = 0.000254 * _stepSize;
                    break;
                default:
                    SmallChange = 0.000254 * _stepSize;
                    break;
            }
        }

        /// <summary>
        /// Factor 1 follows MaxDecimalPlaces 0, 1 or 2 and otherwise shows three places; 100 and
        /// the 39.369998931884766 case show two, and 1000 shows none. -1 gets the empty format that
        /// selects feet-and-inches display, and any other factor shows three. Each format has
        /// positive, negative and zero sections, so zero prints as 0.
        /// </summary>
        private void GetMaxDecimalPlaces()
        {
            switch (_lengthValue)
            {
                case 1:
                    _doubleFormmat = @"{0:0.###;-0.###;0}";
                    if (MaxDecimalPlaces == 1)
                    {
                        _doubleFormmat = @"{0:0.#;-0.#;0}";
                    } else if (MaxDecimalPlaces == 2)
                    {
                        _doubleFormmat = @"{0:0.##;-0.##;0}";
                    } else if (MaxDecimalPlaces == 0)
                    {
                        _doubleFormmat = @"{0:0;-0;0}";
                    }
                    
                    break;
                case 100:
                    _doubleFormmat = @"{0:0.##;-0.##;0}";
                    break;
                case 1000:
                    _doubleFormmat = @"{0:0;-0;0}";
                    break;
                case 39.369998931884766:
                    _doubleFormmat = @"{0:0.##;-0.##;0}";
                    break;
                case -1:
                    _doubleFormmat = @"";
                    break;
                default:
                    _doubleFormmat = @"{0:0.###;-0.###;0}";
                    break;
            }

            // The bounds are cached with a digit count taken from SmallChange: 0.001 gives
            // (int)(1/0.001) = 1000 and log10 3, while 0.000254 gives 3937 and log10 3.59,
            // truncated to 3.
            _maximum = Utilities.Utilities.GetNumberFloat2(Maximum, (int)Math.Log10((int)(1 / SmallChange)));
            _minimum = Utilities.Utilities.GetNumberFloat2(Minimum, (int)Math.Log10((int)(1 / SmallChange)));

        }


        /// <summary>
        /// Takes whole feet by truncation; the remaining inches are truncated to 3 decimals, then
        /// rounded to 2. 1.0 m is 3.28084 ft: 3 feet, and 0.28084 × 12 = 3.37008 gives 3.37 inches.
        /// Inches can round up to 12, as 11.999 does, and Format carries that into feet.
        /// </summary>
        private (int Feet, double Inches) ConvertMetersToFeetInches(double meters)
        {
            double inFeet = meters * 3.28084; // Convert meters to feet
            int feet = (int)inFeet; // Get the feet part
            double inches = Math.Round((double)Math.Truncate(((inFeet - feet) * 12) * 1000) / 1000, 2); // Get the remaining inches and round to 2 decimal places
            return (feet, inches);
        }

        /// <summary>
        /// Inches are cut to 3 decimals and rounded to 2 before converting; 5 feet 6.25 inches
        /// gives 1.524 + 0.15875 = 1.68275 m.
        /// </summary>
        private double ConvertFeetInchesToMeters(double feet, double inches)
        {
            inches = Math.Truncate((double)inches * 1000) / 1000;
            inches = Math.Round((double)inches, 2);
            double feetInMeters = feet * 0.3048; // Convert feet to meters
            double inchesInMeters = inches * 0.0254; // Convert inches to meters
            double totalMeters = feetInMeters + inchesInMeters; // Sum the converted values
            return totalMeters;
        }
        /// <summary>
        /// Carries whole 12-inch groups into feet, then writes feet with ' and inches with " in
        /// general format: 3 and 12.0 become 4'0", and 3 and 3.37 become 3'3.37".
        /// </summary>
        private string Format(int feet, double inches)
        {
            feet += (int)(inches / 12);
            inches %= 12;

            string feetStr = $"{feet}'"; //Feet
            string inchesStr = $"{inches:G}\"";

            if (string.IsNullOrEmpty(feetStr) && string.IsNullOrEmpty(inchesStr))
            {
                return "0\"";
            }

            return feetStr + inchesStr;
        }

        /// <summary>
        /// TryParses input converting it into necessary feet, inches and sign.
        /// </summary>
        /// <param name="Input">Input string. Cannot be null or empty. Can have doubles values for feet and inches by '.'</param>
        /// <param name="feet">Feet to be assigned</param>
        /// <param name="inches">Inches to be assigned</param>
        /// <param name="sign">Sign ( -(negative) or +(neutral))</param>
        /// <returns>
        /// True if input parsed or other wise
        /// </returns>
        private bool TryParseFeetInches(string input, out int feet, out double inches, out int sign)
        {
            // On failure the caller sees these starting values: feet 0, inches 0, sign 1.
            feet = 0;
            inches = 0;
            sign = 1;

            if (string.IsNullOrWhiteSpace(input))
            {
                return false;
            }

            input = input.Trim();

            // Only digits, ', ", . and - may appear; whitespace inside the text fails here.
            foreach (char c in input)
            {
                if (!(char.IsDigit(c) || c == '\'' || c == '"' || c == '.' || c == '-'))
                {
                    return false;
                }
            }

            // Only a leading minus sets the sign; any other minus stays in the text and is left to
            // the number parsers.
            if (input.StartsWith('-'))
            {
                sign = -1;
                input = input.Remove(0, 1);
            }

            // The first occurrence of each mark decides the form: feet only, inches only, or feet
            // before inches. Any other arrangement returns false, including a bare number with
            // neither mark.
            int feetIndex = input.IndexOf('\'');
            int inchesIndex = input.IndexOf('"');

            // Only feet is provided
            if (feetIndex != -1 && inchesIndex == -1)
            {
                // Feet must be a whole number before the '; anything after the mark is ignored, so
                // 5'3 reads as 5 feet.
                if (feetIndex == 0)
                {
                    return false;
                }
                var feetStr = input.Substring(0, feetIndex);
                if (feetStr.Contains('.'))
                {
                    return false;
                }
                return int.TryParse(feetStr, out feet);
            }

            // Only inches is provided
            if (inchesIndex != -1 && feetIndex == -1)
            {
                // Inches may have one dot and at most three decimals, so 7.125" passes and 7.1255"
                // fails; text after the mark is ignored and parsing uses the invariant culture.
                if (inchesIndex == 0)
                {
                    return false;
                }
                var inchesStr = input.Substring(0, inchesIndex);
                var inchesCount = inchesStr.Split('.').Length - 1;
                if (inchesCount > 1)
                {
                    return false;
                }
                if (inchesCount == 1 && inchesStr.Split('.')[1].Length > 3)
                {
                    return false;
                }

                return double.TryParse(inchesStr, NumberStyles.Float, CultureInfo.InvariantCulture, out inches);
            }

            // Both feet and inches are provided
            if (feetIndex != -1 && inchesIndex != -1 && feetIndex < inchesIndex)
            {
                // Needs whole feet before ', at least one character between ' and ", and inches
                // within the same dot and decimal limits. 5'6.25" gives 5 and 6.25, while 5'"
                // fails.
                if (feetIndex == 0)
                {
                    return false;
                }
                var feetStr = input.Substring(0, feetIndex);
                if (feetStr.Contains('.') || !int.TryParse(feetStr, out feet))
                {
                    return false;
                }

                if (inchesIndex - feetIndex <= 1)
                {
                    return false;
                }

                string inchesStr = input.Substring(feetIndex + 1, inchesIndex - feetIndex - 1);
                var inchesCount = inchesStr.Split('.').Length - 1;
                if (inchesCount > 1)
                {
                    return false;
                }
                if (inchesCount == 1)
                {

                    if (inchesStr.Split('.')[1].Length > 3)
                    {
                        return false;
                    }

                }

                return double.TryParse(inchesStr, NumberStyles.Float, CultureInfo.InvariantCulture, out inches);
            }
            return false;
        }        
    }
}
