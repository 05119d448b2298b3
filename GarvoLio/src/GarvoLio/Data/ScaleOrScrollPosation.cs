/*
 * Stores one scale value and a list of per-object scroll X and Y positions, each keyed by
 * ObjectId.
 */
using System;
using System.Collections.Generic;

namespace GarvoLio.Data
{
    [Serializable]
    public class ScaleOrScrollPosation
    {
        public double Scale { get; set; }

        public List<ScrollPosation> ScrollPosations { get; set; }
    }

    [Serializable]
    public class ScrollPosation
    {
        public string ObjectId { get; set; }

        public double ScrollXPosation { get; set; }

        public double ScrollYPosation { get; set; }
    }
}
