using System;

namespace LorviZa.Model
{
    [Serializable]
    public enum MouseButtonTypes
    {
        /// <summary>
        /// None is 0, so it is the default.
        /// </summary>
        None = 0,
        MouseLeft = 1,
        MouseRight = 2,
        MouseMiddle = 3,
        MouseWheel = 4,
        // Names that callers in the other projects use, where no member above means the same
        MouseButton4 = 5,
    }
}
