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

        BlackLevel = 3
    }
}
