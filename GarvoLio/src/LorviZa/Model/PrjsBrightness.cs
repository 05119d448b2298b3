/*
 * Eight integer brightness and light-output settings, each defaulting to zero; nothing checks
 * ranges, so any int is stored as given.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsBrightness
    {
        public int BrightnessControlGain { get; set; } = 0;
        public int BrightnessControlMode { get; set; } = 0;
        public int BrightnessControlLink { get; set; } = 0;
        public int CalibrationMessage { get; set; } = 0;
        public int CalibrationTime { get; set; } = 0;
        public int OperatingMode { get; set; } = 0;
        public int MaxLightOutputLevel { get; set; } = 0;
        public int LightOutput { get; set; } = 0;
    }
}
