using System;

namespace LorviZa.Model
{
    /// <summary>
    /// カメラ設定情報 (CameraObject.SettingInfo and its per-adjustment lists)
    /// </summary>
    [Serializable]
    public class CamSettingInformation
    {
    }
}
