namespace LorviZa.Model
{
    /// <summary>
    /// The numbers start at 1, so 0 matches no member. ZoomInterlocked and ZoomReset lie between
    /// the zoom and shift commands.
    /// </summary>
    public enum ProjectorInputSignalCommandType
    {
        SystemSelector = 1,
        Aspect = 2,
        Zoom = 3,
        ZoomHor = 4,
        ZoomVer = 5,
        ZoomBoth = 6,

        /// <summary>
        /// 垂直方向と水平方向のズーム補正連動状態を保持する
        /// </summary>
        ZoomInterlocked = 7,
        /// <summary>
        /// ズーム補正調整をリセットする
        /// </summary>
        ZoomReset = 8,
        ShiftHor = 9,
        ShiftVer = 10,
        // Names that callers in the other projects use, where no member above means the same
        InputSource = 11,
    };
}
