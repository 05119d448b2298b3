/*
 * Free-mask settings: a control mode, an INVERSE value and four edge values, all integers that
 * start at zero.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsMaskingFree
    {
        public int ControlMode { get; set; } = 0;
        public int INVERSE { get; set; } = 0;
        public int LEFT { get; set; } = 0;
        public int UPPER { get; set; } = 0;
        public int RIGHT { get; set; } = 0;
        public int LOWER { get; set; } = 0;
    }
}
