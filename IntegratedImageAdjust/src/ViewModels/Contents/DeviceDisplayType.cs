namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// Values of ProjectorInformation.DisplayDevice the colour matching checks: 2 marks the
    /// projector kind that turns detailed matching off (as the content-area colour matching
    /// compares it).
    /// </summary>
    public enum DeviceDisplayType
    {
        CameraOutput = 2,
    }
}
