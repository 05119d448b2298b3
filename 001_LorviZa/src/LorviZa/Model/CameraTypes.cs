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
        Nikon = 1
    }
}
