namespace LorviZa.ViewModels.Common
{
    /// <summary>
    /// Pattern mode of the grid detection with a camera (ExecuteDetectGridOnsiteWithCamera): 0 the
    /// colour pattern, 1 the gray code, as the camera auto-adjust pages pass them.
    /// </summary>
    public enum DetectGridMode
    {
        COLOR_PARITY = 0,
        GRAY_CODE = 1,
    }
}
