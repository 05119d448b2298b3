using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.Models
{
    /// <summary>
    /// FMPの投影領域とIIAのクライアントPCやStitchingPC上のプロジェクターを紐づけする情報を持つモデルのクラス
    /// </summary>
    public partial class ContentsDeviceLinkItem : ObservableRecipient
    {
        /// <summary>
        /// FMPのプロジェクションレイアウトファイルのID
        /// </summary>
        [ObservableProperty]
        private string _pjLayoutID = string.Empty;

        /// <summary>
        /// プロジェクションレイアウトファイル上の投影領域のID
        /// </summary>
        [ObservableProperty]
        private string _projectionArea = string.Empty;

        /// <summary>
        /// プロジェクションレイアウトファイル上の投影領域を分割したHorizontalまたはVerticalの投影領域番号
        /// </summary>
        [ObservableProperty]
        private string _projectionAreaHV = string.Empty;

        /// <summary>
        /// 配列の添字
        /// </summary>
        [ObservableProperty]
        private int _index;

        /// <summary>
        ///  IIA上のプロジェクター用のクライアントまたはStitchingPCのデバイスのID
        /// </summary>
        [ObservableProperty]
        private string _linkedDeviceId = string.Empty;

        /// <summary>
        /// プロジェクションレイアウトファイル上の投影領域のIDをの配列番号
        /// </summary>
        [ObservableProperty]
        private string _linkedSubDeviceId = string.Empty;
    }
}
