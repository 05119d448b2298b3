using System;

namespace LorviZa.Model
{
    /// <summary>
    /// エリア計算時、指定エリアタイプ 
    /// </summary>
    [Serializable]
    public enum CalculationAreaType
    {
        // 指定エリアタイプ : 全体
        //すべてのエリアを算出
        All,       

        // 指定エリアタイプ : カスタム
        //custom変数で計算指定されているエリアのみ算出。
        //指定エリア以外の値は全て0で出力
        Custom,     

        // 指定エリアタイプ : Geo
        //GeometryAdjustDataに登録されている、グラフエリアのみ算出。
        //グラフエリア以外の値は全て0で出力
        Geo,
        // Names that callers in the other projects use, where no member above means the same
        Mask,
        Measured,
        Unknown,

    }
}
