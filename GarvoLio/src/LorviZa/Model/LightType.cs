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
        Point = 1,
        // Names that callers in the other projects use, where no member above means the same
        Area = 2,
        Project = 3,
        Directional = 4,
    }
}
