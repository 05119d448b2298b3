using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 計算モード種別
    /// </summary>
    [Serializable]
    public enum CalculationModeType
    {
        // 調整モード : Region
        /// Regionコントロールポイント同士からなる格子状領域の平均値を算出
        Region,

        // 調整モード : Pixel
        /// 補間後(配列サイズ)の格子状領域の平均値を算出
        Pixel,
        // Names that callers in the other projects use, where no member above means the same
        Max,
        Period,
    }
}
