namespace LorviZa.Model
{
    /// <summary>
    /// スクリーン透過モード
    /// </summary>
    public enum ScreenSeeThroughMode
    {
        /// <summary>
        /// 正面と背面半周表示両方
        /// </summary>
        Both = 0,

        /// <summary>
        /// 内側のみ
        /// </summary>
        InsideOnly = 1,
    }
}
