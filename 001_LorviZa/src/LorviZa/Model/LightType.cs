namespace LorviZa.Model
{
    /// <summary>
    /// ライトタイプ
    /// </summary>
    public enum LightType
    {
        /// <summary>スポットライト．</summary>
        Spot = 0,

        /// <summary>ポイントライト．</summary>
        Point = 1
    }
}
