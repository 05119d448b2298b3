using System;

namespace LorviZa.Model
{
    /// <summary>
    /// LEDディスプレイ表示モード
    /// </summary>
    [Serializable]
    public enum LedDisplayViewType
    {
        /// <summary>
        /// None is 0, so it is the default.
        /// </summary>
        None,
        Weight,
        // Names that callers in the other projects use, where no member above means the same
        SixViews,
        Wiew2D,
    }
}
