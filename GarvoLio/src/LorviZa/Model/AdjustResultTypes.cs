using System;

namespace LorviZa.Model
{
    /// <summary>
    /// AutoAdjustOK is 0, so an unset result reads as OK.
    /// </summary>
    [Serializable]
    public enum AdjustResultTypes
    {
        AutoAdjustOK = 0,                   // 正常
        AutoAdjustNG = 1,                   // 異常
        AutoAdjustNotComplete = 2,          // 実行未完了時の完了ログ
        AutoAdjustCursorOutOfArea = 3,      // 調整エリア外にカーソルが配置されている
        // Names that callers in the other projects use, where no member above means the same
        Error3006 = 4,
        Original = 5,
        Warning = 6,
    }
}
