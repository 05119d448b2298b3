namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// 映像表示エリアとプロジェクタの連携状態
    /// </summary>
    public class ProjectorLinkToContenArea
    {
        /// <summary>
        /// 映像表示エリアの ID
        /// </summary>
        public string ContentAreaId { get; set; }

        /// <summary>
        /// プロジェクタの ID
        /// </summary>
        public string ProjectorId { get; set; }

        /// <summary>
        /// 連携状態
        /// true:連携
        /// false:解除
        /// </summary>
        public bool LinkTo;
    }
}
