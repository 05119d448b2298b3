// Stand-in for WPF-UI's Wpf.Ui.Appearance: the application theme and its change event.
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
    /// Holds the current application theme and tells listeners when it changes.
    /// </summary>
    public static class Theme
    {
        private static ThemeType _current = ThemeType.Dark;

        public static event ThemeChangedEvent Changed;

        public static ThemeType GetAppTheme() => _current;

        public static void Apply(ThemeType themeType)
        {
            if (themeType == ThemeType.Unknown || themeType == _current)
            {
                return;
            }

            _current = themeType;
            Changed?.Invoke(themeType, System.Windows.SystemColors.HighlightColor);
        }
    }
}
