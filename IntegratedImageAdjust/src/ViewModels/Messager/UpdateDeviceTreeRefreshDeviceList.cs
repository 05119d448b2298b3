using LorviZa.Common.CommonEnum;

namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// デバイスの追加・削除によるデバイス一覧の更新を伝えるメッセージ
    /// </summary>
    public class UpdateDeviceTreeRefreshDeviceList
    {
        /// <summary>
        /// 対象デバイスのオブジェクト ID
        /// </summary>
        public string DeviceObjId { get; set; }

        /// <summary>
        /// 追加か削除か
        /// </summary>
        public DeviceOptionType DeviceOperation { get; set; }
    }
}
