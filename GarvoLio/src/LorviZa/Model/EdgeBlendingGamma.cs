/*
 * Holds the edge blending gamma of each side and of F, each defaulting to 1.0; DeepClone is a full
 * copy because every property is a double.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// エッジブレンディング ガンマ (left/top/right/bottom/F); 1.0 is no correction
    /// </summary>
    [Serializable]
    public class EdgeBlendingGamma
    {
        public double GammaL { get; set; } = 1.0;
        public double GammaT { get; set; } = 1.0;
        public double GammaR { get; set; } = 1.0;
        public double GammaB { get; set; } = 1.0;
        public double GammaF { get; set; } = 1.0;

        public EdgeBlendingGamma DeepClone()
        {
            return (EdgeBlendingGamma)this.MemberwiseClone();
        }
    }
}
