using System;
namespace LorviZa.Model
{
    /// <summary>
    /// GiGE is 0, so it is the default camera type.
    /// </summary>
    [Serializable]
    public enum CameraTypes
    {
        /// <summary> GiGE カメラ． </summary>
        GiGE = 0,

        /// <summary> Nikon カメラ． </summary>
        Nikon = 1,
        // Names that callers in other parts use, where no member above means the same
        AJA = 2,
        ARAVIS_USB3 = 3,
        AVM = 4,
        AW = 5,
        AWS60 = 6,
        BlockType = 7,
        CX3500P = 8,
        D500 = 9,
        E500 = 10,
        FISHEYE = 11,
        GUNLike = 12,
        HieCam = 13,
        KServer = 14,
        Lorvolin = 15,
        Normal = 16,
        Overview = 17,
        PANA = 18,
        SC8A = 19,
        SLAVE_CAMERA = 20,
        SRG300SE = 21,
        Sapphire = 22,
        Standard = 23,
        VHR = 25,
        Worker = 26,
    }
}
