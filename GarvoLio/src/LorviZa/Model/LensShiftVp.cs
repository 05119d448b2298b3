/*
 * Holds one lens-shift point as a float x and y; lenses keep arrays of these.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public struct LensShiftVp
    {
        public float x;
        public float y;
    }
}
