namespace LorviZa.Model
{
    /// <summary>
    /// 3D表示の投影モード
    /// </summary>
    public enum ViewModeType
    {
        /// <summary> 透視投影 </summary>
        Perspective,

        /// <summary> 平行投影 </summary>
        Orthographic,
        // Names that callers in the other projects use, where no member above means the same
        Scene2D,
        Select,
        TAB,
    }
}
