/*
 * Describes one side of the edge blend: whether it is on, its start and end, its colour, link and
 * area values, and six marker points, a solid set and a dotted set, each with a start, middle and
 * end. DeepClone is how callers get a copy that shares no markers.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// エッジブレンディング 一辺 (left/top/right/bottom) の範囲とマーカー
    /// </summary>
    [Serializable]
    public class EdgeBlendingLocation
    {
        public bool Enable { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
        /// <summary> RGB as a decimal long in a string, as PjEdgeBlendingBlackLevelLocation.Color </summary>
        public string Color { get; set; } = "0";
        public int InterLocked { get; set; }
        public int KeystoneArea { get; set; }
        public int KeystoneAreaUnLink { get; set; }
        public int OutsideArea { get; set; }
        public int OutsideAreaUnLink { get; set; }
        public FmpMarkerPointInfo MarkerSolidStr { get; set; } = new FmpMarkerPointInfo();
        public FmpMarkerPointInfo MarkerSolidMid { get; set; } = new FmpMarkerPointInfo();
        public FmpMarkerPointInfo MarkerSolidEnd { get; set; } = new FmpMarkerPointInfo();
        public FmpMarkerPointInfo MarkerDotStr { get; set; } = new FmpMarkerPointInfo();
        public FmpMarkerPointInfo MarkerDotMid { get; set; } = new FmpMarkerPointInfo();
        public FmpMarkerPointInfo MarkerDotEnd { get; set; } = new FmpMarkerPointInfo();

        public EdgeBlendingLocation DeepClone()
        {
            // The memberwise copy still points at this object's markers, so the lines below
            // replace each one with its own copy, and a null marker stays null. Color needs no
            // copy because strings are immutable.
            EdgeBlendingLocation copy = (EdgeBlendingLocation)this.MemberwiseClone();
            copy.MarkerSolidStr = this.MarkerSolidStr?.DeepClone();
            copy.MarkerSolidMid = this.MarkerSolidMid?.DeepClone();
            copy.MarkerSolidEnd = this.MarkerSolidEnd?.DeepClone();
            copy.MarkerDotStr = this.MarkerDotStr?.DeepClone();
            copy.MarkerDotMid = this.MarkerDotMid?.DeepClone();
            copy.MarkerDotEnd = this.MarkerDotEnd?.DeepClone();
            return copy;
        }
    }
}
