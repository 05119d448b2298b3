using System;
namespace GarvoLio.Enumeration
{
    /// <summary>
    /// This enum is Serializable, so stored values depend on these numbers.
    /// </summary>
    [Serializable]
    public enum HumanType
    {
        Man = 0,
        Woman = 1,
        Boy = 2,
        Girl = 3,
        // Names that callers in the other projects use, where no member above means the same
        Human = 4,
    }
}
