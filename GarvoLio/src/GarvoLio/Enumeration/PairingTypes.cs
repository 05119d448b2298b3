using System;
namespace GarvoLio.Enumeration
{
    /// <summary>
    /// NotPaired is 0, so it is the default for a new field.
    /// </summary>
    [Serializable]
    public enum PairingTypes
    {
        NotPaired = 0,
        Paired = 1,
        PairingFailed = 2,
        // Names that callers in the other projects use, where no member above means the same
        CanPair = 3,
        Pairing = 4,
    }
}
