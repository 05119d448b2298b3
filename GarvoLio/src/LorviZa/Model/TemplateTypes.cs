namespace LorviZa.Model
{
    /// <summary>
    /// テンプレート種別
    /// </summary>
    public enum TemplateTypes
    {
        /// <summary>
        /// フラットブレンディングスクリーン
        /// </summary>
        FlatBlendingScreen = 0,
        /// <summary>
        /// カーブブレンディングスクリーン
        /// </summary>
        CurveBlandingScreen = 1,
        /// <summary>
        /// ドームスクリーン
        /// </summary>
        DomeScreen = 2,
        /// <summary>
        /// スフィアスクリーン
        /// </summary>
        SphereScreen = 3,
    }
}
