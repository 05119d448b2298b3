namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// プレイリストの作成・名前変更を伝えるメッセージ
    /// </summary>
    public class PlaylistDataMessage
    {
        /// <summary>
        /// プレイリストの ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// プレイリスト名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 変更後の名前
        /// </summary>
        public string NewName { get; set; }

        /// <summary>
        /// 解像度の比率
        /// </summary>
        public string ResolutionScale { get; set; }
    }
}
