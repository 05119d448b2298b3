namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// 新しいページへの遷移を要求するメッセージ
    /// </summary>
    public class NavigateNewPageRequestMessage
    {
        /// <summary>
        /// 対象オブジェクトの ID
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// 遷移先ページの番号
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 遷移先ページ内のセグメント番号
        /// </summary>
        public int SegmentIndex { get; set; }
    }
}
