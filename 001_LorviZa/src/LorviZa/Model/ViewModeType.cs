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
        Orthographic
    }
}
