namespace LorviZa.Utilities
{
    /// <summary>
    /// Values of VisualShape.ScaleTransformType, the mirroring of a contour's preview image:
    /// 0 none, 1 horizontal flip, 2 vertical flip, 3 both.
    /// </summary>
    public static class ScaleTransformTypeEnum
    {
        public const int None = 0;
        public const int FlipHorizontal = 1;
        public const int FlipVertical = 2;
        public const int FlipBothVertically = 3;
    }
}
