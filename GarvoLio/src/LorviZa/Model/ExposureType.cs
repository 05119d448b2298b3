namespace LorviZa.Model
{
    /// <summary>
    /// None is 0, so it is the default.
    /// </summary>
    public enum ExposureType
    {
        None = 0,

        DetectGrid = 1,

        ColorAdjust = 2,

        BlackLevel = 3,
        // Names that callers in the other projects use, where no member above means the same
        AutoAdjust = 4,
        AutoExposurePlus = 5,
        Exposure = 6,
        ExposureWithoutSmoothing = 7,
        IntegratedImageAdjust = 8,
        Manual = 9,
        NORMAL = 10,
        Preset = 11,
        Smoothly = 12,
        ConstantExposure = 13,
        Camera = 14,
    }
}
