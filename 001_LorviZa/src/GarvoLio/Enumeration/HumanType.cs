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
    }
}
