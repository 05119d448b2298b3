namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// Cursor ids (CursorInfo.CursorID) of the four corner cursors of a 2 x 2 cursor grid, in
    /// row-major order as the auto adjustment numbers them.
    /// </summary>
    public static class PointType
    {
        public const int LEFT_TOP = 0;
        public const int RIGHT_TOP = 1;
        public const int LEFT_BOTTOM = 2;
        public const int RIGHT_BOTTOM = 3;
    }
}
