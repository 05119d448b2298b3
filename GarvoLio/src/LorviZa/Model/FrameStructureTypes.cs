namespace LorviZa.Model
{
    /// <summary>
    /// フレームストラクチャータイプ．
    /// </summary>
    public enum FrameStructureTypes
    {
        /// <summary>
        /// プログレッシブ.
        /// </summary>
        Progressive = 0,

        /// <summary>
        /// タップフィールドファースト.
        /// </summary>
        TopFieldFirst = 1,

        /// <summary>
        /// ボトムフィールドファースト.
        /// </summary>
        BottomFieldFirst = 2,

    }
}
