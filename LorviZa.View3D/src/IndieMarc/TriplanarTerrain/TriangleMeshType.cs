using UnityEngine;
namespace IndieMarc.TriplanarTerrain
{
    public enum TriangleMeshType
    {
        M4 = 0,   //2x2 triangles
        M10 = 1,   //3x3 triangles
    }

}
