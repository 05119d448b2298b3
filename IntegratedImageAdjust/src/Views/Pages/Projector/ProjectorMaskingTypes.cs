namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// Panel resolutions of 2K and 4K projectors that a mask bitmap is checked against.
    /// </summary>
    public static class MaskConstant
    {
        public const int RESOLUTION_1920_2K = 1920;
        public const int RESOLUTION_1200_2K = 1200;
        public const int RESOLUTION_1400_2K = 1400;
        public const int RESOLUTION_1050_2K = 1050;
        public const int RESOLUTION_4096_4K = 4096;
        public const int RESOLUTION_3840_4K = 3840;
        public const int RESOLUTION_2400_4K = 2400;
        public const int RESOLUTION_2160_4K = 2160;
    }

    /// <summary>
    /// Positions in the mask bitmap history list of the three filter image bars.
    /// </summary>
    public enum FilterHistoryType
    {
        MaskFilterImageReset_Bar1 = 0,
        MaskFilterImageReset_Bar2 = 1,
        MaskFilterImageReset_Bar3 = 2,
    }
}
