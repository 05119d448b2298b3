/*
 * Holds one set of colour matching values as integer properties that each start at zero, so a new
 * instance is all zeros until filled. The Color3 and Color7 groups carry a PrjsPropName attribute
 * with a name of the form count, "Color", row, column, while the measured and target groups carry
 * none and go only by their property names. The class has no methods and no checks, so any int is
 * accepted, and the attribute strings and property names are kept in step by hand. It is marked
 * Serializable, as is each other model here.
 */
using System;
using GarvoLio.Data;

namespace LorviZa.Model
{
    /// <summary>
    /// Colour matching values; the PrjsPropName attributes carry names starting with a digit, which
    /// a C# property name cannot do.
    /// </summary>
    [Serializable]
    public class PrjsColorMatching
    {
        /// <summary>
        /// The two modes are plain ints with no attribute, and their values are not checked here,
        /// so any int can be stored.
        /// </summary>
        public int ColorMatchingMode { get; set; } = 0;
        public int ColorMatchingResetMode { get; set; } = 0;
        /// <summary>
        /// Each attribute name must stay in step with its property suffix, for example "3Color_1_1"
        /// for Color3_1_1.
        /// </summary>
        [PrjsPropName(propertyName: "3Color_1_1")]
        public int Color3_1_1 { get; set; } = 0;
        /// <summary>
        /// The suffix reads row then column, so 3Color_1_2 is row 1, column 2; each full row holds
        /// columns 1 to 3.
        /// </summary>
        [PrjsPropName(propertyName: "3Color_1_2")]
        public int Color3_1_2 { get; set; } = 0;
        [PrjsPropName(propertyName: "3Color_1_3")]
        public int Color3_1_3 { get; set; } = 0;
        [PrjsPropName(propertyName: "3Color_2_1")]
        public int Color3_2_1 { get; set; } = 0;
        [PrjsPropName(propertyName: "3Color_2_2")]
        public int Color3_2_2 { get; set; } = 0;
        [PrjsPropName(propertyName: "3Color_2_3")]
        public int Color3_2_3 { get; set; } = 0;
        [PrjsPropName(propertyName: "3Color_3_1")]
        public int Color3_3_1 { get; set; } = 0;
        [PrjsPropName(propertyName: "3Color_3_2")]
        public int Color3_3_2 { get; set; } = 0;
        [PrjsPropName(propertyName: "3Color_3_3")]
        public int Color3_3_3 { get; set; } = 0;
        /// <summary>
        /// Row 4 has only this one entry, so the 3Color group holds ten values in all: three rows
        /// of three plus one.
        /// </summary>
        [PrjsPropName(propertyName: "3Color_4_1")]
        public int Color3_4_1 { get; set; } = 0;
        /// <summary>
        /// The 7Color group runs from row 1 to row 7 with three values each, while the 3Color group
        /// ends with a single value at row 4.
        /// </summary>
        [PrjsPropName(propertyName: "7Color_1_1")]
        public int Color7_1_1 { get; set; } = 0;
        /// <summary>
        /// Renaming a property leaves its attribute string as it was, so a rename must change both
        /// by hand to keep them matching.
        /// </summary>
        [PrjsPropName(propertyName: "7Color_1_2")]
        public int Color7_1_2 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_1_3")]
        public int Color7_1_3 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_2_1")]
        public int Color7_2_1 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_2_2")]
        public int Color7_2_2 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_2_3")]
        public int Color7_2_3 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_3_1")]
        public int Color7_3_1 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_3_2")]
        public int Color7_3_2 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_3_3")]
        public int Color7_3_3 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_4_1")]
        public int Color7_4_1 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_4_2")]
        public int Color7_4_2 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_4_3")]
        public int Color7_4_3 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_5_1")]
        public int Color7_5_1 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_5_2")]
        public int Color7_5_2 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_5_3")]
        public int Color7_5_3 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_6_1")]
        public int Color7_6_1 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_6_2")]
        public int Color7_6_2 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_6_3")]
        public int Color7_6_3 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_7_1")]
        public int Color7_7_1 { get; set; } = 0;
        [PrjsPropName(propertyName: "7Color_7_2")]
        public int Color7_7_2 { get; set; } = 0;
        /// <summary>
        /// With seven rows of three, the 7Color group ends here at 21 values, against ten in the
        /// 3Color group.
        /// </summary>
        [PrjsPropName(propertyName: "7Color_7_3")]
        public int Color7_7_3 { get; set; } = 0;
        /// <summary>
        /// Measured values stop at row 5, while the target values run to row 7.
        /// </summary>
        public int MesuredColor_1_1 { get; set; } = 0;
        public int MesuredColor_1_2 { get; set; } = 0;
        public int MesuredColor_1_3 { get; set; } = 0;
        public int MesuredColor_2_1 { get; set; } = 0;
        public int MesuredColor_2_2 { get; set; } = 0;
        public int MesuredColor_2_3 { get; set; } = 0;
        public int MesuredColor_3_1 { get; set; } = 0;
        public int MesuredColor_3_2 { get; set; } = 0;
        public int MesuredColor_3_3 { get; set; } = 0;
        public int MesuredColor_4_1 { get; set; } = 0;
        public int MesuredColor_4_2 { get; set; } = 0;
        public int MesuredColor_4_3 { get; set; } = 0;
        public int MesuredColor_5_1 { get; set; } = 0;
        public int MesuredColor_5_2 { get; set; } = 0;
        /// <summary>
        /// The measured group holds 15 values, five rows of three, so target rows 6 and 7 have no
        /// measured counterpart in this class.
        /// </summary>
        public int MesuredColor_5_3 { get; set; } = 0;
        /// <summary>
        /// Target values share the 7-by-3 shape of the Color7 group but carry no PrjsPropName
        /// attribute, and nothing in this class links the two groups.
        /// </summary>
        public int TargetColor_1_1 { get; set; } = 0;
        public int TargetColor_1_2 { get; set; } = 0;
        public int TargetColor_1_3 { get; set; } = 0;
        public int TargetColor_2_1 { get; set; } = 0;
        public int TargetColor_2_2 { get; set; } = 0;
        public int TargetColor_2_3 { get; set; } = 0;
        public int TargetColor_3_1 { get; set; } = 0;
        public int TargetColor_3_2 { get; set; } = 0;
        public int TargetColor_3_3 { get; set; } = 0;
        public int TargetColor_4_1 { get; set; } = 0;
        public int TargetColor_4_2 { get; set; } = 0;
        public int TargetColor_4_3 { get; set; } = 0;
        public int TargetColor_5_1 { get; set; } = 0;
        public int TargetColor_5_2 { get; set; } = 0;
        public int TargetColor_5_3 { get; set; } = 0;
        public int TargetColor_6_1 { get; set; } = 0;
        public int TargetColor_6_2 { get; set; } = 0;
        public int TargetColor_6_3 { get; set; } = 0;
        public int TargetColor_7_1 { get; set; } = 0;
        public int TargetColor_7_2 { get; set; } = 0;
        /// <summary>
        /// This is the last of the 21 target values and the last property in the class.
        /// </summary>
        public int TargetColor_7_3 { get; set; } = 0;
    }
}
