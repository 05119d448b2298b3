namespace LorviZa.Model
{
    /// <summary>
    /// ツリータイプ
    /// </summary>
    public enum TreeTypes
    {
        /// <summary> 指定しない </summary>
        ALL,

        /// <summary> レイアウトのみ </summary>
        Layout,

        /// <summary> システムのみ </summary>
        System,

        /// <summary> レイアウトとシステム </summary>
        LayoutAndSystem,

        /// <summary> 図面 </summary>
        Drawing
    }
}
