using System;

namespace LorviZa.Model
{
    /// <summary> .prj format </summary>
    [Serializable]
    public class PrjsGeometryKeystone
    {
        /// <summary> 台形補正 垂直補正 </summary>
        public int VerticalTrapezoidal { get; set; }
        /// <summary> 台形補正  水平補正 </summary>
        public int HorizontalTrapezoidal { get; set; }
    }
}
