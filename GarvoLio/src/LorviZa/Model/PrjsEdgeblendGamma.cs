/*
 * Holds the GAMMA and GAMMA_DETAIL integers, both starting at zero.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsEdgeblendGamma
    {
        public int GAMMA { get; set; } = 0;
        public int GAMMA_DETAIL { get; set; } = 0;
    }
}
