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
        // Names that IntegratedImageAdjust tests and nothing assigns; no code shows which camera each means
        AWS60 = 6,
        CX3500P = 8,
        HieCam = 13,
        Lorvolin = 15,
        VHR = 25,
    }
}
