/*
 * Carries two integer values, isBlackLevel and GeometryDataValue, with no logic between them.
 */
using System;

namespace GarvoLio.Data
{
    [Serializable]
    public class BlackLevelInfo
    {
        public int isBlackLevel { get; set; }
        public int GeometryDataValue { get; set; }
    }
}
