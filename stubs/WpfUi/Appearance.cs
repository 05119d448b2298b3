// Stand-in for WPF-UI's Wpf.Ui.Appearance: the application theme and its change event. Applying a theme
// sets, in the application's resources, the light or dark values of the theme brushes that the
// program's views take by key (ApplicationBackgroundBrush, ControlElevationBorderBrush).
using System.Windows;
using System.Windows.Media;

namespace Wpf.Ui.Appearance
{
    public enum ThemeType
    {
        Unknown,
        Dark,
        Light,
    }

    public delegate void ThemeChangedEvent(ThemeType currentTheme, Color systemAccent);

    /// <summary>
    /// Holds the current application theme, sets its brushes and tells listeners when it changes.
    /// </summary>
    public static class Theme
    {
        // The application's resources (App.xaml) start with the light values.
        private static ThemeType _current = ThemeType.Light;

        public static event ThemeChangedEvent Changed;

        public static ThemeType GetAppTheme() => _current;

        public static void Apply(ThemeType themeType)
        {
            if (themeType == ThemeType.Unknown || themeType == _current)
            {
                return;
            }

            _current = themeType;
            bool dark = themeType == ThemeType.Dark;
            ResourceDictionary resources = Application.Current?.Resources;
            if (resources != null)
            {
                resources["ApplicationBackgroundBrush"] = new SolidColorBrush(dark ? Colors.DimGray : Colors.White);
                resources["ControlElevationBorderBrush"] = new SolidColorBrush(dark ? Colors.Black : Colors.Gray);
            }
            Changed?.Invoke(themeType, System.Windows.SystemColors.HighlightColor);
        }
    }
}
