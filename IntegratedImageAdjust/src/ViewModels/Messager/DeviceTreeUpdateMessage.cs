/*
 * Describes an update to one device: the device object, its object type, its parent camera's ID,
 * and flags for initial selection and auto configuration. The constructor sets defaults, so a
 * sender fills in only what differs.
 */
using LorviZa.Model;

namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// デバイスの情報更新を伝えるメッセージ
    /// </summary>
    public class DeviceTreeUpdateMessage
    {
        public DeviceTreeUpdateMessage()
        {
            // An empty string, not null, so a message without a parent still has a usable
            // ParentId.
            ParentId = "";

            // Starts selected; a sender clears it when the control should not begin selected.
            IsSelected = true;

            IsAutoConfigure = false;
        }

        /// <summary>
        /// デバイスの種類{カメラCamera,プロジェクタProjector,フォーカシングモードFocusingMode...}
        /// </summary>

        public ObjectTypes? DeviceType { get; set; }

        /// <summary>
        /// 自分の親デバイスのカメラのIdを調べるため
        /// </summary>
        public string? ParentId { get; set; }

        /// <summary>
        /// デバイス情報（使用者により｛物件詳細情報表示画面,情報表示とコンテンツエリアとの紐づけ及び初期設定連携画面,演出詳細設定画面,各デバイスの制御画面など｝の使い分けをお願いします。 e.g.物件詳細情報表示画面.DeviceManager内的物件詳細情報更新処理を参考お願いします.)
        /// </summary>
        public BaseObject Device { get; set; }

        /// <summary>
        /// 補足情報「このコントロールは初期が選択状態Only for FormCaptionBlock.Controlをtrue」
        /// </summary>
        public bool IsSelected { get; set; }

        public bool IsAutoConfigure { get; set; }
    }
}
