// Stand-in for WPF-UI's basic controls that IntegratedImageAdjust uses (UiWindow, UiPage, TitleBar, Button, SymbolIcon,
// ToggleSwitch, TextBox, PasswordBox, DataGrid, MenuItem), each a plain WPF control with the members
// that IntegratedImageAdjust's XAML and code set.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Wpf.Ui.Appearance;
using Wpf.Ui.Common;

namespace Wpf.Ui.Controls
{
    /// <summary>Application window.</summary>
    public class UiWindow : Window
    {
        /// <summary>Whether the window's content also covers the title bar area.</summary>
        public bool ExtendsContentIntoTitleBar { get; set; }
    }

    /// <summary>Page shown in a navigation frame.</summary>
    public class UiPage : Page
    {
    }

    /// <summary>
    /// Title bar placed at the top of a window: shows the window's title.
    /// </summary>
    public class TitleBar : UserControl
    {
        public TitleBar()
        {
            Loaded += OnLoaded;
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Content == null)
            {
                Content = new TextBlock { Text = Window.GetWindow(this)?.Title, Margin = new Thickness(8, 4, 8, 4) };
            }
        }

        /// <summary>
        /// Called when the application theme changes.
        /// </summary>
        protected virtual void OnThemeChanged(ThemeType currentTheme, Color systemAccent)
        {
        }
    }

    /// <summary>
    /// Button with a symbol icon and a colour role.
    /// </summary>
    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(SymbolRegular), typeof(Button),
                new PropertyMetadata(SymbolRegular.Empty, OnIconChanged));

        public static readonly DependencyProperty AppearanceProperty =
            DependencyProperty.Register(nameof(Appearance), typeof(ControlAppearance), typeof(Button),
                new PropertyMetadata(ControlAppearance.Primary));

        public SymbolRegular Icon
        {
            get => (SymbolRegular)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public ControlAppearance Appearance
        {
            get => (ControlAppearance)GetValue(AppearanceProperty);
            set => SetValue(AppearanceProperty, value);
        }

        /// <summary>
        /// A button without content shows its icon.
        /// </summary>
        private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (Button)d;
            if (button.Content == null || button.Content is SymbolIcon)
            {
                button.Content = new SymbolIcon { Symbol = (SymbolRegular)e.NewValue };
            }
        }
    }

    /// <summary>
    /// A symbol drawn as a glyph of the system's symbol font.
    /// </summary>
    public class SymbolIcon : TextBlock
    {
        public static readonly DependencyProperty SymbolProperty =
            DependencyProperty.Register(nameof(Symbol), typeof(SymbolRegular), typeof(SymbolIcon),
                new PropertyMetadata(SymbolRegular.Empty, OnSymbolChanged));

        /// <summary>Segoe MDL2 Assets glyphs for the symbol names, without their size suffix.</summary>
        private static readonly Dictionary<string, char> Glyphs = new Dictionary<string, char>
        {
            ["ArrowCounterclockwise"] = '\uE7A7', ["ArrowMaximize"] = '\uE740', ["ArrowMinimize"] = '\uE73F',
            ["ArrowRedo"] = '\uE7A6', ["ArrowReset"] = '\uE72C', ["ArrowUndo"] = '\uE7A7',
            ["CheckboxChecked"] = '\uE73A', ["Checkmark"] = '\uE73E', ["CheckmarkCircle"] = '\uE930',
            ["ChevronRight"] = '\uE76C', ["CircleHint"] = '\uEA3A', ["Delete"] = '\uE74D', ["Dismiss"] = '\uE711',
            ["Error"] = '\uE783', ["ErrorCircle"] = '\uEA39', ["Hand"] = '\uE7C9', ["ImageOff"] = '\uE91B',
            ["Info"] = '\uE946', ["Link"] = '\uE71B', ["Maximize"] = '\uE922', ["Pause"] = '\uE769',
            ["Play"] = '\uE768', ["Restore"] = '\uE923', ["Stop"] = '\uE71A', ["Subtract"] = '\uE738',
            ["Warning"] = '\uE7BA', ["ZoomIn"] = '\uE8A3', ["ZoomOut"] = '\uE71F',
        };

        public SymbolIcon()
        {
            FontFamily = new FontFamily("Segoe MDL2 Assets");
            VerticalAlignment = VerticalAlignment.Center;
        }

        public SymbolRegular Symbol
        {
            get => (SymbolRegular)GetValue(SymbolProperty);
            set => SetValue(SymbolProperty, value);
        }

        private static void OnSymbolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string name = e.NewValue.ToString().TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            ((SymbolIcon)d).Text = Glyphs.TryGetValue(name, out char glyph) ? glyph.ToString() : string.Empty;
        }
    }

    /// <summary>On/off switch.</summary>
    public class ToggleSwitch : ToggleButton
    {
    }

    /// <summary>Data grid.</summary>
    public class DataGrid : System.Windows.Controls.DataGrid
    {
    }

    /// <summary>Menu item.</summary>
    public class MenuItem : System.Windows.Controls.MenuItem
    {
    }

    /// <summary>
    /// Text box whose template buttons (clear, and in NumberBox increment/decrement) call
    /// OnTemplateButtonClick.
    /// </summary>
    public class TextBox : System.Windows.Controls.TextBox
    {
        /// <summary>
        /// Handles a click on a template button named by parameter ("clear").
        /// </summary>
        protected virtual void OnTemplateButtonClick(string parameter)
        {
            if (parameter == "clear")
            {
                OnClearButtonClick();
            }
        }

        /// <summary>Empties the box.</summary>
        protected virtual void OnClearButtonClick()
        {
            Text = string.Empty;
        }
    }

    /// <summary>
    /// Text box that keeps the typed password in Password and shows PasswordChar in its place unless
    /// IsPasswordRevealed.
    /// </summary>
    public class PasswordBox : TextBox
    {
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register(nameof(Password), typeof(string), typeof(PasswordBox),
                new PropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        public static readonly DependencyProperty PasswordCharProperty =
            DependencyProperty.Register(nameof(PasswordChar), typeof(char), typeof(PasswordBox), new PropertyMetadata('*'));

        public static readonly DependencyProperty IsPasswordRevealedProperty =
            DependencyProperty.Register(nameof(IsPasswordRevealed), typeof(bool), typeof(PasswordBox),
                new PropertyMetadata(false, OnPasswordPropertyChanged));

        public static readonly RoutedEvent PasswordChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(PasswordChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PasswordBox));

        private bool _updating;

        public string Password
        {
            get => (string)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        public char PasswordChar
        {
            get => (char)GetValue(PasswordCharProperty);
            set => SetValue(PasswordCharProperty, value);
        }

        public bool IsPasswordRevealed
        {
            get => (bool)GetValue(IsPasswordRevealedProperty);
            set => SetValue(IsPasswordRevealedProperty, value);
        }

        public event RoutedEventHandler PasswordChanged
        {
            add => AddHandler(PasswordChangedEvent, value);
            remove => RemoveHandler(PasswordChangedEvent, value);
        }

        /// <summary>
        /// Applies what the user typed or deleted to Password, masks the shown text again and raises
        /// PasswordChanged.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (!_updating)
            {
                string text = Text;
                string password = Password ?? string.Empty;
                if (IsPasswordRevealed)
                {
                    password = text;
                }
                else
                {
                    // Typed characters are the ones that are not the mask; they end at the caret.
                    int caret = CaretIndex;
                    string typed = string.Empty;
                    foreach (char c in text)
                    {
                        if (c != PasswordChar)
                        {
                            typed += c;
                        }
                    }

                    int start = System.Math.Max(0, System.Math.Min(caret - typed.Length, password.Length));
                    int removed = System.Math.Max(0, password.Length - (text.Length - typed.Length));
                    removed = System.Math.Min(removed, password.Length - start);
                    password = password.Remove(start, removed).Insert(start, typed);
                }

                _updating = true;
                Password = password;
                if (!IsPasswordRevealed)
                {
                    int caret = CaretIndex;
                    Text = new string(PasswordChar, password.Length);
                    CaretIndex = System.Math.Min(caret, Text.Length);
                }
                _updating = false;
                RaiseEvent(new RoutedEventArgs(PasswordChangedEvent, this));
            }

            base.OnTextChanged(e);
        }

        private static void OnPasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (PasswordBox)d;
            if (box._updating)
            {
                return;
            }

            box._updating = true;
            string password = box.Password ?? string.Empty;
            box.Text = box.IsPasswordRevealed ? password : new string(box.PasswordChar, password.Length);
            box._updating = false;
        }
    }
}
