/*
 * Holds the ControlMode and Marker integers, both zero by default.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsEdgeblendSetting
    {
        public int ControlMode { get; set; }
        public int Marker { get; set; }
    }
}
