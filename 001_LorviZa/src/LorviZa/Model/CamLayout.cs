using System;

namespace LorviZa.Model
{
    /// <summary>
    /// コンテンツ領域の中の1台のカメラの配置と調整履歴
    /// </summary>
    [Serializable]
    public class CamLayout
    {
        public string CameraID { get; set; } = string.Empty;
    }
}
