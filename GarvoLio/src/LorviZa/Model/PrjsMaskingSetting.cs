/*
 * Masking control values: a mode, a mask ID, and separate enable values for fixed and for free
 * masking.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsMaskingSetting
    {
        public int ControlMode { get; set; } = 0;
        public int MASKID { get; set; } = 0;
        public int ENABLE_FIXED { get; set; } = 0;
        public int ENABLE_FREE { get; set; } = 0;
    }
}
