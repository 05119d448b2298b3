namespace LorviZa.ViewModels
{
    /// <summary>
    /// Values of a device tree node's DeviceStatus: 0 connected and well, 1 a warning (the value
    /// Utilities sets on a node whose device reports an error).
    /// </summary>
    public static class DeviceStatus
    {
        public const int OK = 0;
        public const int Warring = 1;
    }
}
