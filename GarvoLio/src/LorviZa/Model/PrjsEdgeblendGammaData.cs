/*
 * Holds one GAMMA integer, which is zero unless it is set.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsEdgeblendGammaData
    {
        public int GAMMA { get; set; }
    }
}
