namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// 同期再生グループのプレイリスト再生状態を伝えるメッセージ
    /// </summary>
    public class PlaySyncDataMessage
    {
        /// <summary>
        /// グループの ID
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// グループ名
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// プレイリストの ID
        /// </summary>
        public string PlaylistId { get; set; }

        /// <summary>
        /// プレイリスト名
        /// </summary>
        public string PlaylistName { get; set; }

        /// <summary>
        /// FMP で再生するか
        /// </summary>
        public bool IsPlayOnFmp { get; set; }

        /// <summary>
        /// 再生中か
        /// </summary>
        public bool IsPlaying { get; set; }

        /// <summary>
        /// 既存のプレイリストを置き換えるか
        /// </summary>
        public bool IsReplace { get; set; }
    }
}
