// Stand-in for the project's customised Battlehub RuntimeHandlesComponent (Battlehub.RTCommon): the
// handle colours and the mesh builders the LorviZa.View3D scripts call. The builders compute their meshes:
// the projector/camera view grid (cast through the scene), the stage grid inside and outside the
// room, the outdoor stage walls, a square marker and a cylinder line.
using System.Collections.Generic;
using UnityEngine;

namespace Battlehub.RTCommon
{
    public class RTHColors
    {
        public Color XColor = new Color(0.734f, 0.224f, 0.104f, 1f);
        public Color YColor = new Color(0.545f, 0.804f, 0.196f, 1f);
        public Color ZColor = new Color(0.227f, 0.478f, 0.972f, 1f);
        public Color SelectionColor = new Color(1f, 0.92f, 0.016f, 1f);
        public Color GridColor = new Color(1f, 1f, 1f, 0.1f);
    }

    public class RuntimeHandlesComponent : MonoBehaviour
    {
        public RTHColors Colors = new RTHColors();
        public bool InvertZAxis;

        /// <summary>Finds the component in the scene, or creates one, when the reference is empty.</summary>
        public static void InitializeIfRequired(ref RuntimeHandlesComponent appearance)
        {
            if (appearance != null) return;
            appearance = Object.FindFirstObjectByType<RuntimeHandlesComponent>();
            if (appearance == null) appearance = new GameObject("RuntimeHandlesComponent").AddComponent<RuntimeHandlesComponent>();
        }

        /// <summary>
        /// The view grid of a projector or camera: a (columns+1) x (rows+1) grid of rays from
        /// <paramref name="origin"/> through a width x height window at <paramref name="distance"/>
        /// (shifted by translationX/Y times the size), each cast into the scene from minDistance on.
        /// Returns the mesh vertices in origin space (the apex first, then where each ray hits or ends),
        /// the line indices (apex to the four corners and the grid lines), the grid triangles, the
        /// hit of each ray (no collider where it hit nothing) and the rays.
        /// </summary>
        public (List<Vector3>, List<int>, List<int>, List<RaycastHit>, List<Ray>) GetViewMeshInfo(Transform origin, float width, float height, float distance,
            float translationX, float translationY, int meshRowCount, int meshColumnCount, float minDistance)
        {
            int rows = Mathf.Max(1, meshRowCount), cols = Mathf.Max(1, meshColumnCount);
            List<Vector3> vertices = new List<Vector3> { Vector3.zero };
            List<int> indices = new List<int>();
            List<int> triangles = new List<int>();
            List<RaycastHit> hits = new List<RaycastHit>();
            List<Ray> rays = new List<Ray>();
            float left = -width / 2f - translationX * width, top = height / 2f - translationY * height;
            for (int r = 0; r <= rows; r++)
            {
                for (int c = 0; c <= cols; c++)
                {
                    Vector3 local = new Vector3(left + width * c / cols, top - height * r / rows, distance);
                    Vector3 dir = origin.TransformDirection(local).normalized;
                    Ray ray = new Ray(origin.position + dir * minDistance, dir);
                    float length = local.magnitude;
                    rays.Add(ray);
                    if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Max(0f, length * 1000f)))
                    {
                        hits.Add(hit);
                        vertices.Add(origin.InverseTransformPoint(hit.point));
                    }
                    else
                    {
                        hits.Add(new RaycastHit { point = ray.GetPoint(length - minDistance), distance = length - minDistance });
                        vertices.Add(local);
                    }
                }
            }
            int V(int r, int c) => 1 + r * (cols + 1) + c;
            foreach (int corner in new[] { V(0, 0), V(0, cols), V(rows, cols), V(rows, 0) }) { indices.Add(0); indices.Add(corner); }
            for (int r = 0; r <= rows; r++) for (int c = 0; c < cols; c++) { indices.Add(V(r, c)); indices.Add(V(r, c + 1)); }
            for (int c = 0; c <= cols; c++) for (int r = 0; r < rows; r++) { indices.Add(V(r, c)); indices.Add(V(r + 1, c)); }
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    triangles.Add(V(r, c)); triangles.Add(V(r, c + 1)); triangles.Add(V(r + 1, c + 1));
                    triangles.Add(V(r, c)); triangles.Add(V(r + 1, c + 1)); triangles.Add(V(r + 1, c));
                }
            return (vertices, indices, triangles, hits, rays);
        }

        /// <summary>Grid lines every <paramref name="cellSize"/> on the floor, ceiling and four walls of a room
        /// centred on X/Z with its floor at Y 0, drawn <paramref name="offset"/> inside the surfaces.</summary>
        public Mesh CreateStageGridMeshOfInSide(float cellSize, float x, float y, float z, float offset)
        {
            List<Vector3> v = new List<Vector3>();
            float hx = x / 2f - offset, hz = z / 2f - offset, y0 = offset, y1 = y - offset;
            AddGrid(v, cellSize, new Vector3(-hx, y0, -hz), Vector3.right, 2 * hx, Vector3.forward, 2 * hz);   // floor
            AddGrid(v, cellSize, new Vector3(-hx, y1, -hz), Vector3.right, 2 * hx, Vector3.forward, 2 * hz);   // ceiling
            AddGrid(v, cellSize, new Vector3(-hx, y0, hz), Vector3.right, 2 * hx, Vector3.up, y1 - y0);         // back wall
            AddGrid(v, cellSize, new Vector3(-hx, y0, -hz), Vector3.right, 2 * hx, Vector3.up, y1 - y0);        // front wall
            AddGrid(v, cellSize, new Vector3(-hx, y0, -hz), Vector3.forward, 2 * hz, Vector3.up, y1 - y0);      // left wall
            AddGrid(v, cellSize, new Vector3(hx, y0, -hz), Vector3.forward, 2 * hz, Vector3.up, y1 - y0);       // right wall
            return LineMesh(v, "StageGridInSide");
        }

        /// <summary>Grid lines every <paramref name="cellSize"/> on an outdoor floor, <paramref name="offset"/> above it.</summary>
        public Mesh CreateStageGridMeshOfOutSide(float cellSize, float x, float y, float z, float offset)
        {
            List<Vector3> v = new List<Vector3>();
            AddGrid(v, cellSize, new Vector3(-x / 2f, offset, -z / 2f), Vector3.right, x, Vector3.forward, z);
            return LineMesh(v, "StageGridOutSide");
        }

        /// <summary>The four side walls of an outdoor stage, facing outward.</summary>
        public Mesh CreateStageWallMeshOfOutSide(float x, float y, float z)
        {
            float hx = x / 2f, hz = z / 2f;
            Vector3[] c = { new Vector3(-hx, 0, -hz), new Vector3(hx, 0, -hz), new Vector3(hx, 0, hz), new Vector3(-hx, 0, hz) };
            List<Vector3> v = new List<Vector3>();
            List<int> t = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                Vector3 a = c[i], b = c[(i + 1) % 4];
                int s = v.Count;
                v.Add(a); v.Add(b); v.Add(b + Vector3.up * y); v.Add(a + Vector3.up * y);
                t.AddRange(new[] { s, s + 2, s + 1, s, s + 3, s + 2 });
            }
            Mesh m = new Mesh { name = "StageWallOutSide" };
            m.SetVertices(v);
            m.SetTriangles(t, 0);
            m.RecalculateNormals();
            return m;
        }

        /// <summary>A square of side <paramref name="size"/> centred on the origin in the XY plane, in one colour.</summary>
        public Mesh CreateSquareMesh(Color color, float size)
        {
            float h = size / 2f;
            Mesh m = new Mesh { name = "Square" };
            m.vertices = new[] { new Vector3(-h, -h, 0), new Vector3(-h, h, 0), new Vector3(h, h, 0), new Vector3(h, -h, 0) };
            m.triangles = new[] { 0, 1, 2, 0, 2, 3 };
            m.colors = new[] { color, color, color, color };
            m.RecalculateNormals();
            return m;
        }

        /// <summary>A cylinder of <paramref name="radius"/> along Z from -length/2 to length/2 (eight sides, capped).</summary>
        public Mesh CreateCylinderLine(float length, float radius)
        {
            const int sides = 8;
            List<Vector3> v = new List<Vector3>();
            List<int> t = new List<int>();
            float hz = length / 2f;
            for (int i = 0; i < sides; i++)
            {
                float a = 2f * Mathf.PI * i / sides;
                Vector3 p = new Vector3(Mathf.Cos(a) * radius, Mathf.Sin(a) * radius, 0f);
                v.Add(p + Vector3.back * hz); v.Add(p + Vector3.forward * hz);
            }
            for (int i = 0; i < sides; i++)
            {
                int a0 = 2 * i, a1 = 2 * i + 1, b0 = 2 * ((i + 1) % sides), b1 = b0 + 1;
                t.AddRange(new[] { a0, b1, b0, a0, a1, b1 });
            }
            int back = v.Count; v.Add(Vector3.back * hz);
            int front = v.Count; v.Add(Vector3.forward * hz);
            for (int i = 0; i < sides; i++)
            {
                int n = (i + 1) % sides;
                t.AddRange(new[] { back, 2 * i, 2 * n, front, 2 * n + 1, 2 * i + 1 });
            }
            Mesh m = new Mesh { name = "CylinderLine" };
            m.SetVertices(v);
            m.SetTriangles(t, 0);
            m.RecalculateNormals();
            return m;
        }

        private static void AddGrid(List<Vector3> v, float cell, Vector3 corner, Vector3 u, float lu, Vector3 w, float lw)
        {
            if (cell <= 0f) return;
            for (float s = 0f; s <= lu + 1e-4f; s += cell) { v.Add(corner + u * s); v.Add(corner + u * s + w * lw); }
            for (float s = 0f; s <= lw + 1e-4f; s += cell) { v.Add(corner + w * s); v.Add(corner + w * s + u * lu); }
        }

        private static Mesh LineMesh(List<Vector3> v, string name)
        {
            Mesh m = new Mesh { name = name };
            if (v.Count > 65535) m.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            m.SetVertices(v);
            int[] idx = new int[v.Count];
            for (int i = 0; i < idx.Length; i++) idx[i] = i;
            m.SetIndices(idx, MeshTopology.Lines, 0);
            return m;
        }
    }
}
