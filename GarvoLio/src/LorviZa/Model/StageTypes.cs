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
        OutDoor = 1,
        // Names that callers in the other projects use, where no member above means the same
        ArrangementType = 2,
        Circle = 3,
        Sphere = 4,
        SquareStage = 5,
        VideoSeeThrough = 6,
    };
}
