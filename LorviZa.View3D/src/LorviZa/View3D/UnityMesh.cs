/*
 * Holds mesh vertex positions, UVs, normals and triangle indices as plain managed arrays.
 */
using UnityEngine;

namespace LorviZa.View3D
{
    public class UnityMesh
    {
        public Vector3[] verts;
        public Vector2[] uvs;
        public Vector3[] nors;
        public int[] inds;

        /// <summary>
        /// Only drops the four array references, leaving them to garbage collection.
        /// </summary>
        public void Destroy()
        {
            verts = null;
            uvs = null;
            nors = null;
            inds = null;
        }
    }
}
