using System;
namespace LorviZa.Model
{
    /// <summary>
    /// テクスチャーフォーマットタイプ．
    /// </summary>
    [Serializable]
    public enum TextureFormatTypes
    {
        /// <summary>
        /// アルファ8.
        /// </summary>
        Alpha8 = 1,

        /// <summary>
        /// RGB24.
        /// </summary>
        RGB24 = 3,

        /// <summary>
        /// RGBA32.
        /// </summary>
        RGBA32 = 4,

        /// <summary>
        /// ARGB32.
        /// </summary>
        ARGB32 = 5
    }
}
