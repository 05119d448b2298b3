namespace LorviZa.Model
{
    /// <summary>
    /// PJレイアウト配置可能判定の種別
    /// </summary>
    public enum PjLayoutTypes
    {
        // PJレイアウト配置可能判定の種別 : 通常
        Free,

        // PJレイアウト配置可能判定の種別 : 倍数関係
        Aligned,
        // Names that callers in the other projects use, where no member above means the same
        CONTENT_MODE,
        Horizontal,
        Joint,
        Manual,
        NoConvergeSinngleLine,
        Normal,
        STACK_LAYOUT,
        Special,
        NONE,
    }
}
