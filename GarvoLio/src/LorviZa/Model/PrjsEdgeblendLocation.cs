/*
 * Edge-blend location settings as six integers and a COLOR string; the integers default to zero
 * and COLOR to null.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsEdgeblendLocation
    {
        public int ENABLE { get; set; }
        public int START { get; set; }
        public int WIDTH { get; set; }
        public int OUTSIDEAREA { get; set; }
        public int INTERLOCKED { get; set; }
        public string COLOR { get; set; }
        public int KEYSTONEAREA { get; set; }
    }
}
