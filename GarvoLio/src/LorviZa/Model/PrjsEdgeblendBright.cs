/*
 * Holds an INTERLOCKED integer and a COLOR string that starts null.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsEdgeblendBright
    {
        public int INTERLOCKED { get; set; }
        public string COLOR { get; set; }
    }
}
