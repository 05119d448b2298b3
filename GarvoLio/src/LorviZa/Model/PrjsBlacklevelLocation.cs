/*
 * Black-level location settings: enable and interlock integers, a COLOR string that starts null, a
 * border width, a point count and seventeen separate POINT values, all integers defaulting to
 * zero.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsBlacklevelLocation
    {
        public int ENABLE { get; set; } = 0;
        public int INTERLOCKED { get; set; } = 0;
        public string COLOR { get; set; }
        public int BLACKBORDERWIDTH { get; set; } = 0;
        public int ADJUSTMENTPOINTS { get; set; } = 0;
        /// <summary>
        /// These values are not tied to ADJUSTMENTPOINTS; all seventeen are stored and serialized
        /// whatever count it holds.
        /// </summary>
        public int POINT1 { get; set; } = 0;
        public int POINT2 { get; set; } = 0;
        public int POINT3 { get; set; } = 0;
        public int POINT4 { get; set; } = 0;
        public int POINT5 { get; set; } = 0;
        public int POINT6 { get; set; } = 0;
        public int POINT7 { get; set; } = 0;
        public int POINT8 { get; set; } = 0;
        public int POINT9 { get; set; } = 0;
        public int POINT10 { get; set; } = 0;
        public int POINT11 { get; set; } = 0;
        public int POINT12 { get; set; } = 0;
        public int POINT13 { get; set; } = 0;
        public int POINT14 { get; set; } = 0;
        public int POINT15 { get; set; } = 0;
        public int POINT16 { get; set; } = 0;
        public int POINT17 { get; set; } = 0;
    }
}
