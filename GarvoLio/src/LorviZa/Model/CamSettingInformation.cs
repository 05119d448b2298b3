/*
 * Holds one camera's capture resolution, rotation, flip and the exposure, gain and body settings
 * for either a GigE camera driven through Aravis or a Nikon camera, and derives the displayed
 * image size from the rotation. Clone gives an independent copy because every property is an int,
 * bool or string.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// カメラ設定情報 (CameraObject.SettingInfo and its per-adjustment lists)
    /// </summary>
    [Serializable]
    public class CamSettingInformation
    {
        /// <summary> カメラの解像度 </summary>
        public int ResolutionWidth { get; set; }
        public int ResolutionHeight { get; set; }

        /// <summary> 画像の回転角度 (0, 90, 180, 270) </summary>
        public int RotationAngle { get; set; }
        /// <summary> 画像の反転 </summary>
        public bool IsFlip { get; set; }

        /// <summary> 回転後の画像サイズ: 90/270 度では幅と高さが入れ替わる </summary>
        public int ImageWidth => (RotationAngle == 90 || RotationAngle == 270) ? ResolutionHeight : ResolutionWidth;
        /// <summary>
        /// Only exactly 90 or 270 swap the axes: a 1920x1080 camera at 90 gives ImageWidth 1080 and
        /// ImageHeight 1920, while 0, 180 or any other value keeps 1920x1080.
        /// </summary>
        public int ImageHeight => (RotationAngle == 90 || RotationAngle == 270) ? ResolutionWidth : ResolutionHeight;

        // GigE (Aravis) カメラ
        public int AravisShutterSpeed { get; set; }
        public int AravisFrameRate { get; set; }
        /// <summary>
        /// Each gain has a Min and Max stored beside it, and nothing in this class keeps the gain
        /// inside that range.
        /// </summary>
        public int AravisRedGain { get; set; }
        public int AravisRedGainMin { get; set; }
        public int AravisRedGainMax { get; set; }
        public int AravisGreenGain { get; set; }
        public int AravisGreenGainMin { get; set; }
        public int AravisGreenGainMax { get; set; }
        public int AravisBlueGain { get; set; }
        public int AravisBlueGainMin { get; set; }
        public int AravisBlueGainMax { get; set; }
        public int AravisAnalogGain { get; set; }
        public int AravisAnalogGainMin { get; set; }
        public int AravisAnalogGainMax { get; set; }
        public int AravisDigitalGain { get; set; }
        public int AravisDigitalGainMin { get; set; }
        public int AravisDigitalGainMax { get; set; }

        // Nikon カメラ
        public string NikonShutterSpeed { get; set; }
        public string NikonSensitivity { get; set; }
        public int NikonAperture { get; set; }
        public int NikonIsoControl { get; set; }
        public int NikonWBMode { get; set; }
        public int NikonWBFluorescentType { get; set; }
        public int NikonMeteringMode { get; set; }
        public int NikonFocusAreaMode { get; set; }
        public int NikonCompressionLevel { get; set; }
        public int NikonImageSize { get; set; }
        public int NikonAutoDistortion { get; set; }
        public int NikonAFMode { get; set; }
        public int NikonExposureComp { get; set; }
        public int NikonPictureControl { get; set; }
        public int NikonShootingMode { get; set; }
        public int NikonAFModeAtLiveView { get; set; }
        public int NikonLiveViewStatus { get; set; }
        public int NikonLiveViewImageSize { get; set; }
        public int NikonLiveViewAF { get; set; }
        public int NikonFocusMode { get; set; }
        public int NikonEnableBracketing { get; set; }
        public int NikonBatteryLevel { get; set; }

        /// <summary>
        /// MemberwiseClone is enough here: no property refers to a mutable object, so changing the
        /// copy never changes the original.
        /// </summary>
        public CamSettingInformation Clone()
        {
            return (CamSettingInformation)this.MemberwiseClone();
        }
    }
}
