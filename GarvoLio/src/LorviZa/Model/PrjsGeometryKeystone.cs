/*
 * Keystone and geometry settings as twenty-eight integers, all starting at zero: a control mode,
 * angle-type values, four corner X/Y pairs, linearity, arc and shift values, and four pincushion
 * edges. Nothing here checks ranges or ties any value to ControlMode.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsGeometryKeystone
    {
        public int ControlMode { get; set; } = 0;
        public int Angle { get; set; } = 0;
        public int Azimuth { get; set; } = 0;
        public int Flattening { get; set; } = 0;
        /// <summary>
        /// Serializers keyed by property name write these exact spellings, such as H_shift and
        /// hHArc, so renaming one changes its saved key and stored data no longer maps to it.
        /// </summary>
        public int H_shift { get; set; } = 0;
        public int hHArc { get; set; } = 0;
        public int LeftLowX { get; set; } = 0;
        public int LeftLowY { get; set; } = 0;
        public int LeftUpX { get; set; } = 0;
        public int LeftUpY { get; set; } = 0;
        public int Pitching { get; set; } = 0;
        public int RightLowX { get; set; } = 0;
        public int RightLowY { get; set; } = 0;
        public int RightUpX { get; set; } = 0;
        public int RightUpY { get; set; } = 0;
        public int LinearityX { get; set; } = 0;
        public int LinearityY { get; set; } = 0;
        public int Rolling { get; set; } = 0;
        public int Screen { get; set; } = 0;
        public int SShape { get; set; } = 0;
        public int Th { get; set; } = 0;
        public int V_shift { get; set; } = 0;
        public int VArc { get; set; } = 0;
        public int W { get; set; } = 0;
        public int PincushionUpper { get; set; } = 0;
        public int PincushionLower { get; set; } = 0;
        public int PincushionLeft { get; set; } = 0;
        public int PincushionRight { get; set; } = 0;
    }
}
