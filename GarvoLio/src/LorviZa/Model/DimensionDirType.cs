using System;

namespace LorviZa.Model
{
    [Serializable]
    /// <summary>
    /// Dimensionsの持つ計測方向
    /// </summary>
    public enum DimensionDirType
    {
        /// <summary>
        /// None is 0, and later members count up from it.
        /// </summary>
        None = 0,
        Horizontal,
        Vertical,
        // Names that callers in the other projects use, where no member above means the same
        BOTH = 1,
        Perpendicular = 2,
    }
}
