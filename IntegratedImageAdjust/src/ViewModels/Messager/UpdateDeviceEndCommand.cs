using LorviZa.Model;
using LorviZa.Service;

namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// デバイス情報の更新完了を伝えるメッセージ
    /// </summary>
    public class UpdateDeviceEndCommand
    {
        /// <summary>
        /// 更新したオブジェクト
        /// </summary>
        public BaseObject objectInfo { get; set; }

        /// <summary>
        /// プロジェクタの拡張ステータス（電源・シャッター）
        /// </summary>
        public IIAPjStatus PjExtStatus { get; set; }
    }
}
