/*
 * Holds plain configuration values, reached through GlobalSettingMode.AppConfigDatas: a save root
 * path, user strings, dialog positions and drag flags, a sleep value, and several show-again and
 * mode flags. Property initializers supply the defaults, so a new instance starts with these
 * values.
 */
using System;

namespace LorviZa.Data
{
    [Serializable]
    public class AppConfig
    {
        /// <summary>
        /// 初始の保存先
        /// </summary>
        public string LatestSaveRootPath { get; set; }

        /// <summary>
        /// Starts as an empty string, while LatestSaveRootPath and UserInfoJson start as null, so
        /// null checks differ between these strings.
        /// </summary>
        public string RegistFmpUserId { get; set; } = "";
        public bool IsMessageBoxDropMove { get; set; }
        public bool IsProgressDialogDropMove { get; set; }

        /// <summary>
        /// Each coordinate starts at -1, so a reader comparing against -1 can tell the initial
        /// value from a stored 0.
        /// </summary>
        public double MessageBoxDialogPositionX { get; set; } = -1;
        public double MessageBoxDialogPositionY { get; set; } = -1;

        public double ProgressDialogPositionX { get; set; } = -1;
        public double ProgressDialogPositionY { get; set; } = -1;

        public int SimGraycodeSleep { get; set; } = 500;

        /// <summary>
        /// Serializers that go by property names store this value under this exact spelling, so
        /// renaming it would keep data saved under the current name from loading into it.
        /// </summary>
        public bool IsNotShowAgaginBlackLevelPjSetting { get; set; }
        /// <summary>
        /// Defaults to true, unlike the other flags here, which start false.
        /// </summary>
        public bool IsNotShowAutoZoomShift { get; set; } = true;

        public string UserInfoJson { get; set; }

        public bool IsContentImageShownOnFMPCameraCoordinate { get; set; }
        public bool IsNewGeoCorrectExecuteMode { get; set; }
        public int GrayCodeExecuteMode { get; set; }
        public bool IsNoConnectCameraMode { get; set; }
        public bool IsNotShowAgainNikonVRLensNotification { get; set; }
    }
}
