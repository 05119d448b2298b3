/*
 * Holds the height plus top and under margins for each OTHER_SCREEN_10, _20 and _30 section.
 */
using System;

namespace LorviZa.Model
{
    /// <summary> .prj format </summary>
    [Serializable]
    public class PrjsGeometryOtherScreen
    {
        public int Height { get; set; }
        public int TopMargin { get; set; }
        public int UnderMargin { get; set; }
    }
}
