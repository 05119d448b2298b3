using CommunityToolkit.Mvvm.Messaging.Messages;

namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// デバイス情報の更新を要求するメッセージ（応答 "False" は更新できなかったことを示す）
    /// </summary>
    public class UpdateDeviceRequestMessage : RequestMessage<string>
    {
        /// <summary>
        /// 対象オブジェクトの ID
        /// </summary>
        public string ObjId { get; set; }

        /// <summary>
        /// カメラの更新を省くか
        /// </summary>
        public bool IsSkipCam { get; set; }

        public UpdateDeviceRequestMessage(string objId, bool isSkipCam = false)
        {
            ObjId = objId;
            IsSkipCam = isSkipCam;
        }
    }
}
