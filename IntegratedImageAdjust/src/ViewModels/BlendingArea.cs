using System.Collections.Generic;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// ブレンディングエリア情報
    /// </summary>
    public class BlendingArea
    {
        /// <summary>
        /// ブレンディングエリアID
        /// </summary>
        public int blending_area_id { get; set; }

        /// <summary>
        /// ブレンディングエリアポイント個数
        /// </summary>
        public int polygon_point_num { get; set; }

        /// <summary>
        /// ブレンディングエリアポイント座標
        /// </summary>
        public List<List<double>> polygon_point { get; set; }

        /// <summary>
        /// ブレンディングエリア番号
        /// </summary>
        public List<int> FMP_output_number { get; set; }

        /// <summary>
        /// γ値
        /// </summary>
        public List<GammaValue> gamma_value { get; set; }
    }

    /// <summary>
    /// γ情報
    /// </summary>
    public class GammaValue
    {
        /// <summary>
        /// 出力番号
        /// </summary>
        public int output_id { get; set; }

        /// <summary>
        /// γ値
        /// </summary>
        public double value { get; set; }
    }
}
