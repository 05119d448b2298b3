using System.Windows.Media;

namespace LorviZa.ViewModels.ColorMatching
{
    /// <summary>
    /// ユーザー調整データの 1 色分の値（一覧の 1 行）
    /// </summary>
    public class AdjustmentData
    {
        /// <summary>
        /// 色の表示名
        /// </summary>
        public string ColorName { get; set; }

        /// <summary>
        /// 色の見本
        /// </summary>
        public SolidColorBrush ItemColor { get; set; }

        /// <summary>
        /// 3 つの値（実測データでは 2 つ目と 3 つ目が x, y 色度）
        /// </summary>
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public double Value3 { get; set; }
    }
}
