namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// 選択されたプレイリストを伝えるメッセージ
    /// </summary>
    public class SelectPlaylistMessage
    {
        /// <summary>
        /// プレイリストの ID
        /// </summary>
        public string PlaylistId { get; set; }
    }
}
