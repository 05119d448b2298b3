/*
 * Numbers projector brightness commands from 0 to 8, ending with Apply. Every value is explicit,
 * so reordering keeps them.
 */
namespace LorviZa.Model
{
    public enum ProjectorBrightnessCommandType
    {
        MaxLightOuput = 0,
        OperatingMode = 1,
        LightOutput = 2,
        ConstantMode = 3,

        /// <summary>
        /// 明るさLink
        /// </summary>
        Link = 4,

        StartupCalibration = 5,

        ShowCalibrationMessage = 6,

        CalibrationTime = 7,

        Apply = 8
    }
}
