namespace LorviZa.ViewModels.Pages.Object.LedDisplay
{
    /// <summary>
    /// Modes of the LED display's device-name overlay (LedDisplayController.ShowName): any
    /// nonzero mode shows the name, 1 as the controller itself passes when the name is on.
    /// </summary>
    public static class DeviceName
    {
        public const int Enable = 1;
    }
}
