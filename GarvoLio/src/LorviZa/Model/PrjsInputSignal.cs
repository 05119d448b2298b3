/*
 * Input-signal settings: a signal name string that starts null, plus ten integers for selector,
 * aspect, clock phase, shift and zoom, each zero by default and unchecked.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsInputSignal
    {
        public string InputSignal { get; set; }
        public int SystemSelector { get; set; } = 0;
        public int Aspect { get; set; } = 0;
        public int ClockPhase { get; set; } = 0;
        public int ShiftV { get; set; } = 0;
        public int ShiftH { get; set; } = 0;
        public int ZoomMode { get; set; } = 0;
        public int ZoomInterlocked { get; set; } = 0;
        public int ZoomV { get; set; } = 0;
        public int ZoomH { get; set; } = 0;
        public int ZoomHV { get; set; } = 0;
    }
}
