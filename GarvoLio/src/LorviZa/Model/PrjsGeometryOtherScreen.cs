/*
 * Holds a grid size and a 76 by 129 WarpData array of empty slots.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsGeometryOtherScreen
    {
        public int PointsX { get; set; }
        public int PointsY { get; set; }
        public IIAPoint[,] WarpData { get; set; } = new IIAPoint[76, 129];
    }
}
