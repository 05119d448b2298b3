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
        WarpDataFS = 10,                //! WarpDataに付帯するAnyPosition用のデータ
        // Names that callers in the other projects use, where no member above means the same
        ALL = 11,
        AdjustDataTypeMask = 12,
        AutoAdjustResult = 13,
        BlackPolygon = 14,
        CornerCurvedSurface = 15,
        DATA_EB_BL_INFO = 16,
        EB_DATA_WITHOUT_BLK = 17,
        FMP = 18,
        Fourcorner = 19,
        GEO_INITALIZED_DATA = 20,
        GeoOriginal = 21,
        Normal = 22,
        OnsiteEbBlackLevelData = 23,
        PJ = 24,
        PjGeoCorrect = 25,
    }
}
