namespace GarvoLio
{
    /// <summary>
    /// Unknow is -1, set apart from the valid range of 0 to 5.
    /// </summary>
    public enum ColorTemperatureMode : int
    {
        Default = 0,
        USER1 = 1,
        USER2 = 2,
        Custom = 3,
        High = 4,
        Low = 5,
        Unknow = -1,
        // Names that callers in the other projects use, where no member above means the same
        DETAIL_SET = 6,
        NONE = 7,
        NOT_COLOR_TEMPERATURE_COMMAND = 8,
        Original = 9,
    }
}
