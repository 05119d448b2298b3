/*
 * Names which task a camera setting serves, from autofocus to black level.
 */
namespace LorviZa.Model
{
    public enum CamSettingUseTypes
    {
        AutoFocus = 0,
        DetectGrid = 1,
        ColorMatching = 2,
        WhiteBalance = 3,
        BlackLevel = 4
    }
}
