namespace LorviZa.Model
{ /// <summary>
  /// スクリーンタイプ．
  /// </summary>
    public enum ScreenTypes
    {
        /// <summary>
        /// 平面
        /// </summary>
        Flat = 0,
        /// <summary>
        /// 右に厚み曲面
        /// </summary>
        HCurve = 1,
        /// <summary>
        /// 下に厚み曲面
        /// </summary>
        VCurve = 2,
        /// <summary>
        /// 右下の厚み曲面
        /// </summary>
        HVCurve = 3,
        /// <summary>
        /// 大型ドーム
        /// </summary>
        Screen360 = 4,
    }
}
