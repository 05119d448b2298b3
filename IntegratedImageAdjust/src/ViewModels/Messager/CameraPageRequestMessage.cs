namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// カメラページの表示を要求するメッセージ
    /// </summary>
    public class CameraPageRequestMessage
    {
        /// <summary>
        /// 対象オブジェクトの ID
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// 表示するセグメント番号
        /// </summary>
        public int SegmentIndex { get; set; }
    }
}
