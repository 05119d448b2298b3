using System;

namespace GarvoLio.Enumeration
{
    /// <summary>
    /// Standing is 0, so it is the default for a new field.
    /// </summary>
    [Serializable]
    public enum ShapeType
    {
        Standing = 0,
        Sitting = 1,
        // Names that callers in the other projects use, where no member above means the same
        Cuboid = 2,
        Cylinder = 3,
    }
}
