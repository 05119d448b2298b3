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
        ManualAdjust = 5,
        // Names that callers in the other projects use, where no member above means the same
        C_Physical = 6,
        C_Virtual = 7,
        ContentArea = 8,
        ContentAreaOnlyProjector = 9,
        Contents = 10,
        ContentsOutline = 11,
        Controller = 12,
        ExtremeAp = 13,
        FMC = 14,
        Flat_Ver_90 = 15,
        IIAgsp = 16,
        IIApj3Display = 17,
        IndividualScreen = 18,
        Monitor = 19,
        Network = 20,
        Normal = 21,
        OutlineType = 22,
        PJWall = 23,
        ProjectionArea = 24,
        Rectangle = 25,
        Sim = 26,
        SimContents = 27,
        SimpleESM = 28,
        Simulation = 29,
        Union = 30,
    }
}
