/*
 * Fixed-mask settings: global INVERSE, VFLIP and HFLIP values, plus four areas suffixed _0 to _3,
 * each with SHOW, ENABLE and two end points given as X/Y integers. All twenty-seven values start
 * at zero.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsMaskingFixed
    {
        public int INVERSE { get; set; } = 0;
        public int VFLIP { get; set; } = 0;
        public int HFLIP { get; set; } = 0;
        public int SHOW_0 { get; set; } = 0;
        public int ENABLE_0 { get; set; } = 0;
        /// <summary>
        /// END1 and END2 are the two end points of area 0; nothing here orders them, so END1 may
        /// lie beyond END2 in X or in Y.
        /// </summary>
        public int END1_X_0 { get; set; } = 0;
        public int END1_Y_0 { get; set; } = 0;
        public int END2_X_0 { get; set; } = 0;
        public int END2_Y_0 { get; set; } = 0;
        public int SHOW_1 { get; set; } = 0;
        public int ENABLE_1 { get; set; } = 0;
        public int END1_X_1 { get; set; } = 0;
        public int END1_Y_1 { get; set; } = 0;
        public int END2_X_1 { get; set; } = 0;
        public int END2_Y_1 { get; set; } = 0;
        public int SHOW_2 { get; set; } = 0;
        public int ENABLE_2 { get; set; } = 0;
        public int END1_X_2 { get; set; } = 0;
        public int END1_Y_2 { get; set; } = 0;
        public int END2_X_2 { get; set; } = 0;
        public int END2_Y_2 { get; set; } = 0;
        public int SHOW_3 { get; set; } = 0;
        public int ENABLE_3 { get; set; } = 0;
        public int END1_X_3 { get; set; } = 0;
        public int END1_Y_3 { get; set; } = 0;
        public int END2_X_3 { get; set; } = 0;
        public int END2_Y_3 { get; set; } = 0;
    }
}
