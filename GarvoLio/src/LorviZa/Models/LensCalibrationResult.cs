/*
 * Holds lens calibration output: double horizontal and vertical shifts and int zoom, focus and
 * periphery focus values.
 */
namespace LorviZa.Models
{
    public class LensCalibrationResult
    {
        public double ShiftHor { get; set; }

        public double ShiftVer { get; set; }
        public int Zoom { get; set; }

        public int Focus { get; set; }

        public int PeripheryFocus{ get; set; }
    }
}
