using System;

namespace LorviZa.Model
{
    /// <summary>
    /// InDoor is 0, so it is the default stage type.
    /// </summary>
    [Serializable]
    public enum StageTypes
    {
        /// <summary> 屋内 </summary>
        InDoor = 0,

        /// <summary> 屋外 </summary>
        OutDoor = 1
    };
}
