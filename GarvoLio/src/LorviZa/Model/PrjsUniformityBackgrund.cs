/*
 * CorrectionData always starts as a 7 by 100 by 100 array, whatever PointsX and PointsY hold.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsUniformityBackgrund
    {
        public int PointsX { get; set; } = 0;
        public int PointsY { get; set; } = 0;
        public IIAVector3[,,] CorrectionData { get; set; } = new IIAVector3[7, 100, 100];
    }
}
