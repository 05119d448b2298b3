namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// 自動レンズシフト自動調整機能結果情報
    /// </summary>
    public class AZSAutoLensAdjustResult
    {
        /// <summary>
        /// デバイスの指標
        /// </summary>
        public string Device { get; set; }
        /// <summary>
        /// ズーム目標値(%）
        /// </summary>
        public string Zoom { get; set; }
        /// <summary>
        /// 水平方向シフト目標値(%）
        /// </summary>
        public string ShiftH { get; set; }
        /// <summary>
        /// 垂直方向シフト目標値(%）
        /// </summary>
        public string ShiftV { get; set; }
        /// <summary>
        /// 結果（ 0:成功、1:失敗、2:警告、）
        /// </summary>
        public int Result { get; set; } = 2;

    }
}
