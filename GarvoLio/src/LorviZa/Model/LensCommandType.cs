/*
 * Lists lens commands, from None to Calibration, as fixed values 0–5.
 */
namespace LorviZa.Model
{
    public enum LensCommandType
    {
        None = 0,

        Shift = 1,

        Zoom = 2,

        Focus = 3,

        PeripheryFocus = 4,

        Calibration = 5

    }
}
