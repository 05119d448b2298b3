using System;

namespace LorviZa.Model
{
    /// <summary>
    /// The numbers have gaps at 15, 17 and 18. Keep the explicit values, because this enum is
    /// serialized by number.
    /// </summary>
    [Serializable]
    public enum ObjectTypes
    {
        Structure = 0,
        Projector = 1,
        Camera = 2,
        Fmp = 3,
        Marker = 4,
        LedMarker = 5,
        MarkerGroup = 6,
        LedHub = 7,
        Cursor = 8,
        CursorGroup = 9,
        ContentsOutline = 10,
        ContentsOutlinePoint = 11,
        ContentsOutlineProjector = 12,
        ContentsOutlineFMP = 13,
        Light = 14,
        FmpOutput = 16,
        Camera3D = 19,
        Stage = 20,
        Scene = 21,
        LedDisplay = 22,
        Dimension = 23,
        Dimension3DView = 24,
        DimensionTopView = 25,
        DimensionFrontView = 26,
        DimensionSideView = 27,
        Collection = 28,
    }
}
