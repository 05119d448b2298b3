/*
 * Holds the edge blending switches, control mode, line width and the retouch marker's colour and
 * position for one output.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// エッジブレンディング設定 (on/off, control mode, markers)
    /// </summary>
    [Serializable]
    public class EdgeBlendingSetting
    {
        public bool Enable { get; set; }
        public int ControlMode { get; set; }
        public int LineWidth { get; set; }
        public bool Marker { get; set; }
        public int BlackLevelArea { get; set; }
        public bool BlackLevelMarker { get; set; }
        public bool RetouchMarker { get; set; }
        public int RetouchMarkerColor { get; set; }
        public double RetouchMarkerX { get; set; }
        public double RetouchMarkerY { get; set; }

        public EdgeBlendingSetting DeepClone()
        {
            // Every property is a value type, so the shallow copy is already independent of the
            // original.
            return (EdgeBlendingSetting)this.MemberwiseClone();
        }
    }
}
