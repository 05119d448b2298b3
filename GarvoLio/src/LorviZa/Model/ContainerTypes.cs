namespace LorviZa.Model
{
    /// <summary>
    /// コンテナタイプ．
    /// </summary>
    public enum ContainerTypes
    {
        /// <summary>
        /// MP4.
        /// </summary>
        MP4,

        /// <summary>
        /// MOV.
        /// </summary>
        MOV,

        /// <summary>
        /// M2TS.
        /// </summary>
        M2TS,

        /// <summary>
        /// other.
        /// </summary>
        OTHER,
    }
}
