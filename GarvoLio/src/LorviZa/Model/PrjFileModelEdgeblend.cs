using System;
using System.Collections.Generic;

namespace LorviZa.Model
{
    /// <summary> edge blend [screen number][screen type]</summary>
    [Serializable]
    public class PrjsEdgeblendSetting
    {
        /// <summary> edge blend blend unit.0x00 : position, 0x01 : brightness </summary>
        public int BlendUnit { get; set; }
        /// <summary>
        /// Blend settings are stored per screen. Screen names the one this block belongs to.
        /// </summary>
        public int Mode { get; set; }
        public int Brightness { get; set; }
        public int LassoMode { get; set; }
        public int Sequence { get; set; }
        public int Screen { get; set; }

    }

    /// <summary> edge blend location [screen number][screen type][side] </summary>
    [Serializable]
    public class PrjsEdgeblendLocation
    {
        /// <summary> GUI grid number X-axis (Side=0.1.2.3 : left.upper.right.lower)  </summary>
        public int AdjustmentPoints { get; set; }
        /// <summary> overlap state X-Axis (Side=0.1.2.3 : left.upper.right.lower)  </summary>
        public int Interlock { get; set; }
        /// <summary> edge blend position [guigridNumber]</summary>
        public List<int> Point { get; set; }
    }

    /// <summary> white level [screen number][screen type][0x00=Inside,0x01=Outside ]</summary>
    [Serializable]
    public class PrjsEdgeblendBright
    {
        /// <summary> color component red (0 to 4095) </summary>
        public int Red { get; set; }
        /// <summary> color component green (0 to 4095) </summary>
        public int Green { get; set; }
        /// <summary> color component blue (0 to 4095) </summary>
        public int Blue { get; set; }
        /// <summary>
        /// The Point lists and PolygonFix stay null when the file omits them.
        /// </summary>
        public int Polygon1 { get; set; }
        public List<int> Point1 { get; set; }
        public int Polygon2 { get; set; }
        public List<int> Point2 { get; set; }
        public List<int> PolygonFix { get; set; }
    }

    /// <summary> user curve  [screen number][screen type]</summary>
    [Serializable]
    public class PrjsEdgeblendGamma
    {
        /// <summary>
        /// This is the on/off flag. The next property holds the test-pattern state, despite its
        /// comment.
        /// </summary>
        public int UserCurveActive { get; set; }
        /// <summary> User curve operation mode(0=OFF / 1=Standard) </summary>
        public int TestPatternDisplay { get; set; }
        public int Screen { get; set; }
    }

    /// <summary> user curve [screen number][screen type][0x00=Left,0x01=Upper,0x02=Right-side,0x03=Lowe-rside] </summary>
    [Serializable]
    public class PrjsEdgeblendGammaData
    {
        /// <summary> adjustment points </summary>
        public int AdjustmentPoints { get; set; }
        /// <summary> gamma point </summary>
        public List<double> Point { get; set; }
    }
}
