using System;

namespace LorviZa.Model
{
    [Serializable]
    /// <summary>
    /// 計測の対象
    /// </summary>
    public enum DimensionTypes
    {
        /// <summary>
        /// None is 0, so it is the default.
        /// </summary>
        None = 0,
        Aligned,
        Linear,
        // Names that callers in the other projects use, where no member above means the same
        PICTURE = 1,
    }
}
