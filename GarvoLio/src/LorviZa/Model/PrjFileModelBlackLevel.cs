/*
 * Defines the black level sections of the JSON project file that PrjsListItem references: one
 * setting block, one area setting block, and a location block used for each of four sides.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Model
{
    /// <summary> [screen number][screen type]</summary>
    [Serializable]
    public class PrjsBlacklevelSetting
    {
        public int CalculateArea { get; set; }
        public int CalculateArea2 { get; set; }
        public int EnhanceMode { get; set; }
        public int WhiteLevelLocation { get; set; }
    }

    /// <summary> [screen number][screen type]</summary>
    [Serializable]
    public class PrjsBlacklevelAreaSetting
    {
        public int AreaOrder { get; set; }
        /// <summary>
        /// The fill color is held as separate red, green and blue ints, followed by a gain for each
        /// side and the interlock values.
        /// </summary>
        public int FillAreaRed { get; set; }
        public int FillAreaGreen { get; set; }
        public int FillAreaBlue { get; set; }
        public int InterlockGain { get; set; }
        public int GainB { get; set; }
        public int GainL { get; set; }
        public int GainR { get; set; }
        public int GainT { get; set; }
        public int Interlock { get; set; }
        public int MeasureAreaX { get; set; }
        public int MeasureAreaY { get; set; }
        public int OutputCompareHorizontal { get; set; }
        public int OutputCompareMask { get; set; }
        public int OutputCompareVertical { get; set; }
        public int OutputCompareShape { get; set; }

        /// <summary>
        /// CalculationArea here is separate from CalculateArea and CalculateArea2 in
        /// PrjsBlacklevelSetting; the names are close, so check which class a value belongs to.
        /// </summary>
        public int CalculationArea { get; set; }
    }

    /// <summary> [screen number][screen type][0x00=left,0x01=right,0x02=upper,0x03=lower] </summary>
    [Serializable]
    public class PrjsBlacklevelLocation
    {
        public int AdjustmentPoints { get; set; }
        public int Alias { get; set; }
        public int CalculationMode { get; set; }

        /// <summary>
        /// CalculationMode is an int, but its X and Y companions are doubles; Point has no
        /// initializer and stays null unless set.
        /// </summary>
        public double CalculationModeX { get; set; }
        public double CalculationModeY { get; set; }
        public List<double> Point { get; set; }
    }
}
