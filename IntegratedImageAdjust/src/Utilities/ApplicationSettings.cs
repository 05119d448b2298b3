namespace LorviZa.Utilities
{
    /// <summary>
    /// Display settings shared by the adjust editors.
    /// </summary>
    public sealed class ApplicationSettings
    {
        public static ApplicationSettings Instance { get; } = new ApplicationSettings();

        private ApplicationSettings()
        {
        }

        /// <summary>Thickness of a shape's outline on the 4:3 editor canvas, as in the other editors.</summary>
        public double BorderThickness4x3 { get; set; } = 2;
    }
}
