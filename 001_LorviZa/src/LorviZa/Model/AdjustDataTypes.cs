using System;

namespace LorviZa.Model
{
    /// <summary>
    /// These numbers are explicit, so each kind keeps its value. WarpDataFS was added last as 10
    /// rather than next to WarpData.
    /// </summary>
    [Serializable]
    public enum AdjustDataTypes
    {
        WarpData = 0,                   //! Warpのデータ
        MaskAdjustData = 1,             //! Maskのデータ
        BmpMaskData = 2,                //! BMPのMaskデータ
        LineMaskData = 3,               //! Lineのマスクデータ
        EdgeBlendingData = 4,           //! エッジブレンディングのデータ
        WhiteBalanceData = 5,           //! ホワイトバランスのデータ
        ColorMatchingData = 6,          //! カラーマッチングのデータ
        BlackLevelData = 7,             //! ブラックレベルのデータ
        UniformityData = 8,             //! UNIFORMITYのデータ
        PjEdgeBlendingData = 9,         //! PJエッジブレンディングのデータ
        WarpDataFS = 10                 //! WarpDataに付帯するAnyPosition用のデータ
    }
}
