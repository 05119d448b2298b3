/*
 * Provides a lazily created singleton that can build a triangular prism mesh on a new game object.
 */
using UnityEngine;

public class ContentAreaPermutManager : MonoBehaviour
{
    private static ContentAreaPermutManager instance;

    public static ContentAreaPermutManager Instance

    {
        get
        {
            // The field is assigned only here, so the first access creates an object named
            // ContentAreaPermutManager that carries this component, and later accesses return that
            // same component.
            if (instance == null)
            {
                instance = new GameObject("ContentAreaPermutManager").AddComponent<ContentAreaPermutManager>();
            }

            return instance;
        }
    }


    public GameObject CreateCylinder()
    {
        GameObject _gameobject = new GameObject();

        Vector3[] _vertices = new Vector3[6]; //정점
        Vector2[] _uvs = new Vector2[6];
        int[] _triangles = new int[18];
        Vector3[] _normals = new Vector3[6]; //정점의 수직벡터


        // The top triangle sits at y = 0.5 and an identical bottom triangle at y = -0.5, both
        // within a unit square in x and z.
        _vertices[0] = new Vector3(-0.5f, 0.5f, -0.5f);
        _vertices[1] = new Vector3(0.5f, 0.5f, -0.5f);
        _vertices[2] = new Vector3(0.0f, 0.5f, 0.5f);

        _vertices[3] = new Vector3(-0.5f, -0.5f, -0.5f);
        _vertices[4] = new Vector3(0.5f, -0.5f, -0.5f);
        _vertices[5] = new Vector3(0.0f, -0.5f, 0.5f);


        // These 24 indices replace the 18-entry array: two triangles for each of the three side
        // faces, then one top cap and one bottom cap.
        _triangles = new int[]
        {
            0, 1, 3,
            1, 4, 3,

            1, 2, 5,
            1, 5, 4,

            2, 0, 5,
            0, 3, 5,

            0, 2, 1,
            4, 5, 3,
        };

        MeshFilter _mesh_filter = _gameobject.AddComponent<MeshFilter>();
        _mesh_filter.mesh = new Mesh();
        _mesh_filter.mesh.SetVertices(_vertices);
        _mesh_filter.mesh.SetTriangles(_triangles, 0);

        // Side faces and caps share the six vertices, so the computed normals are averaged across
        // edges.
        _mesh_filter.mesh.RecalculateNormals();

        MeshRenderer _mesh_renderer = _gameobject.AddComponent<MeshRenderer>();


        // Returns the built prism so callers get a reference to it.
        return _gameobject;
    }

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
