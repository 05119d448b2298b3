/*
 * Sets how exposure is adjusted: Auto is 0, Manual is 1.
 */
namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// 露出調整のしかた（自動か、それ以外は手動）
    /// </summary>
    public enum ExposureSetupMode
    {
        Auto,
        Manual,
    }
}
