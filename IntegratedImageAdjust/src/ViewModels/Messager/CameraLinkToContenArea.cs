using CommunityToolkit.Mvvm.Messaging.Messages;

namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// 映像表示エリアとカメラの連携状態
    /// </summary>
    public class CameraLinkToContenArea
    {
        /// <summary>
        /// 映像表示エリアの ID
        /// </summary>
        public string ContentAreaId { get; set; }

        /// <summary>
        /// カメラの ID
        /// </summary>
        public string CameraId { get; set; }

        /// <summary>
        /// 連携状態
        /// true:連携
        /// false:解除
        /// </summary>
        public bool LinkTo;
    }
}
