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
    }
}
