/*
 * A plain container of index, UV and vertex lists, each created empty and ready for adding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LorviZa.View3D
{
    public class UnityMesh
    {
        public List<int> indices = new List<int>();
        public List<Vector2> uvs = new List<Vector2>();
        public List<Vector3> vertices = new List<Vector3>();
    }
}
