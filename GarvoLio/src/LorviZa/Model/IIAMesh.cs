/*
 * Holds a mesh for native interop. Positions, normals and texture coordinates are stored as
 * separate per-axis float arrays, and an index array sits beside them. Each array is marshalled
 * inline at a fixed 4096 elements, after nine leading int counts.
 */
using System.Runtime.InteropServices;

namespace LorviZa.Model
{
    /// <summary>
    /// Struct fields marshal in declaration order, so moving a field changes the native layout. The
    /// total is 36 bytes of counts plus 9 × 4096 × 4 bytes of arrays, which is 147,492 bytes.
    /// </summary>
    public struct IIAMesh
    {
        /// <summary>
        /// メッシュの配列３次元座標リスト
        /// </summary>
        private int vertexxCount;
        private int vertexyCount;
        private int vertexzCount;
        private int normalxCount;
        private int normalyCount;
        private int normalzCount;
        private int uvxCount;
        private int uvyCount;
        private int indicesCount;
        /// <summary>
        /// SizeConst fixes this inline block at 4096 floats (16,384 bytes).
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public float[] vertexx;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public float[] vertexy;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public float[] vertexz;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public float[] normalx;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public float[] normaly;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public float[] normalz;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public float[] uvx;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public float[] uvy;
        /// <summary>
        /// メッシュの配列メッシュインデックス情報
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public int[] indices;
    }
}
