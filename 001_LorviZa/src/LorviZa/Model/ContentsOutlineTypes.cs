namespace LorviZa.Model
{
    /// <summary>
    /// コンテンツ概要タブ            
    /// </summary>
    public enum ContentsOutlineTypes
    {
        /// <summary> プロジェクター． </summary>
        Projector = 0,

        /// <summary> FMP． </summary>
        FMP = 1,

        /// <summary> プロパティ． </summary>
        Properties = 2,

        /// <summary> レイアウト． </summary>
        Layout = 3,

        /// <summary> 自動調整． </summary>
        AutoAdjust = 4,

        /// <summary> 手動調整． </summary>
        ManualAdjust = 5
    }
}
