/*
 * Holds the ControlMode and FlexibleCorrectionMode integers, both starting at zero.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsUniformitySetting
    {
        public int ControlMode { get; set; } = 0;
        public int FlexibleCorrectionMode { get; set; } = 0;
    }
}
