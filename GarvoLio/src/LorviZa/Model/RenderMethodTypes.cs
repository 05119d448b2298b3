using System;

namespace LorviZa.Model
{
    /// <summary>
    /// レンダーメソッドタイプ．
    /// </summary>
    [Serializable]
    public enum RenderMethodTypes
    {
        /// <summary>
        /// トライアングルストリップ.
        /// </summary>
        TriangleStrip = 0,

        /// <summary>
        /// トライアングルス.
        /// </summary>
        Triangles = 1,

        /// <summary>
        /// トライアングルファン.
        /// </summary>
        TriangleFan = 2,

        /// <summary>
        /// トライアングルその他.
        /// </summary>
        TriangleOther = 3,
    }
}
