/*
 * Copies the part of a hit mesh that lies inside this object's box (local -1 to 1 on every axis)
 * into a new mesh on this object. Refresh casts a ray through the box along local forward to find
 * a target on the IIAScene layer. Recalculate then moves the target's triangles into local space,
 * drops those fully outside the box or facing along +z, and clips the rest against the six box
 * faces with Triangle.Slice. RefreshMesh uploads the result. The list fields are shared scratch
 * storage that Recalculate fills and RefreshMesh empties.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is a plain class, not a component, so gameObject must be set before Refresh is called.
/// material is used only when a renderer gets added.
/// </summary>
public class ContentsAreaRender
{
    public GameObject gameObject;
    public Material material;

    private Mesh targetMesh;
    private Transform targetTransform;
    private Transform prevTargetTransform;
    private Ray ray;
    private RaycastHit hitInfo;

    private MeshFilter _meshFilter;
    public MeshFilter meshFilter
    {
        get
        {
            // An existing MeshFilter is reused, and one is added only when the object has none.
            if (!_meshFilter)
            {
                _meshFilter = gameObject.GetComponent<MeshFilter>();
            }

            if (!_meshFilter)
            {
                _meshFilter = gameObject.AddComponent<MeshFilter>();
            }

            return _meshFilter;
        }
    }

    private Mesh mesh;
    private MeshRenderer _meshRenderer;
    public MeshRenderer meshRenderer
    {
        get
        {
            if (!_meshRenderer)
            {
                _meshRenderer = gameObject.GetComponent<MeshRenderer>();
            }

            if (!_meshRenderer)
            {
                _meshRenderer = gameObject.AddComponent<MeshRenderer>();
                // The material is assigned only to a renderer created here, and an existing
                // renderer keeps its own.
                meshRenderer.sharedMaterial = material;
            }

            return _meshRenderer;
        }
    }


    private void Recalculate()
    {
        // Until Refresh has found a target with a mesh there is nothing to project, and the
        // previously built mesh stays as it is.
        if (!targetMesh || !targetTransform)
        {
            return;
        }

        targetMesh.GetVertices(vertices);
        targetMesh.GetNormals(normals);
        targetMesh.GetUVs(0, originalUVs);

        // With several submeshes, their indices are concatenated, so all submeshes are clipped
        // together as one list.
        if (targetMesh.subMeshCount == 1)
        {
            targetMesh.GetTriangles(triangles, 0);
        }
        else
        {
            triangles.Clear();
            for (int i = 0; i < targetMesh.subMeshCount; ++i)
            {
                targetMesh.GetTriangles(tempTriangles, i);
                triangles.AddRange(tempTriangles);
            }
        }


        var clipSet = new List<Triangle>();
        var inClipTris = new Queue<Triangle>();
        var clipedTris = new Queue<Triangle>();

        // Each normal defines the plane dot(p, n) = 1, which is one face of the box. For example,
        // Vector3.left bounds x at -1.
        Vector3[] clipNormals =
        {
            Vector3.left,
            Vector3.up,
            Vector3.right,
            Vector3.down,
            Vector3.back,
            Vector3.forward,
        };

        for (int i = 0; i < triangles.Count; i += 3)
        {
            Vector3 A0 = vertices[triangles[i]];
            Vector3 B0 = vertices[triangles[i + 1]];
            Vector3 C0 = vertices[triangles[i + 2]];

            // Points go from target-local space to world space to this object's local space, so
            // the box test can use fixed ±1 bounds.
            Vector3 A = gameObject.transform.InverseTransformPoint(
                targetTransform.TransformPoint(A0));
            Vector3 B = gameObject.transform.InverseTransformPoint(
                targetTransform.TransformPoint(B0));
            Vector3 C = gameObject.transform.InverseTransformPoint(
                targetTransform.TransformPoint(C0));

            bool isOut = false;
            // A triangle whose three vertices all lie beyond the same face cannot touch the box
            // and is skipped. A triangle that crosses two faces still goes on to clipping.
            for (int j = 0; j < clipNormals.Length; ++j)
            {
                Vector3 clipNormal = clipNormals[j];

                float tempA = Vector3.Dot(A, clipNormal);
                float tempB = Vector3.Dot(B, clipNormal);
                float tempC = Vector3.Dot(C, clipNormal);

                if (tempA > 1f && tempB > 1f && tempC > 1f)
                {
                    isOut = true;
                    break;
                }
            }

            if (isOut)
            {
                continue;
            }


            Vector3 normalA0 = normals[triangles[i]];
            Vector3 normalB0 = normals[triangles[i + 1]];
            Vector3 normalC0 = normals[triangles[i + 2]];
            Vector3 normalA = gameObject.transform.InverseTransformDirection(
                targetTransform.TransformDirection(normalA0));
            Vector3 normalB = gameObject.transform.InverseTransformDirection(
                targetTransform.TransformDirection(normalB0));
            Vector3 normalC = gameObject.transform.InverseTransformDirection(
                targetTransform.TransformDirection(normalC0));
            // The summed vertex normals stand in for the face normal. A positive z means the face
            // points along the ray, away from its origin at local z = -1.
            Vector3 totalNormal = normalA + normalB + normalC;

            // Backface연산
            if (totalNormal.z > 0)
            {
                continue;
            }


            Vertex vA = new Vertex(A, normalA, originalUVs[triangles[i]]);
            Vertex vB = new Vertex(B, normalB, originalUVs[triangles[i + 1]]);
            Vertex vC = new Vertex(C, normalC, originalUVs[triangles[i + 2]]);

            // Triangles that are fully inside are kept whole, and only the rest are clipped.
            if (IsInsideUnitCube(vA.position)
                && IsInsideUnitCube(vB.position)
                && IsInsideUnitCube(vC.position))
            {
                clipSet.Add(new Triangle(vA, vB, vC));
            }
            else
            {
                inClipTris.Clear();
                clipedTris.Clear();

                inClipTris.Enqueue(new Triangle(vA, vB, vC));

                // Clipping runs one plane at a time. Each piece from the previous plane is sliced,
                // the surviving and new pieces collect in clipedTris, and the queues swap so the
                // next plane reads them.
                for (int j = 0; j < clipNormals.Length; ++j)
                {
                    Vector3 clipNormal = clipNormals[j];

                    while (inClipTris.Count > 0)
                    {
                        var triangle = inClipTris.Dequeue();
                        if (!triangle.Slice(clipNormal, ref clipedTris))
                        {
                            clipedTris.Enqueue(triangle);
                        }
                    }

                    // Because there is no swap after the last plane, the final pieces remain in
                    // clipedTris.
                    if (j != clipNormals.Length - 1)
                    {
                        var temp = inClipTris;
                        inClipTris = clipedTris;
                        clipedTris = temp;
                    }
                }

                while (clipedTris.Count > 0)
                {
                    clipSet.Add(clipedTris.Dequeue());
                }
            }
        }

        vertices.Clear();
        normals.Clear();
        originalUVs.Clear();
        triangles.Clear();

        // Each triangle gets its own three vertices with sequential indices, so no vertex is
        // shared.
        int index = 0;
        foreach (var _temp in clipSet)
        {
            var temp = _temp;

            vertices.Add(temp.A.position);
            vertices.Add(temp.B.position);
            vertices.Add(temp.C.position);

            normals.Add(temp.A.normal);
            normals.Add(temp.B.normal);
            normals.Add(temp.C.normal);

            originalUVs.Add(temp.A.uv);
            originalUVs.Add(temp.B.uv);
            originalUVs.Add(temp.C.uv);

            triangles.Add(index++);
            triangles.Add(index++);
            triangles.Add(index++);
        }

        uvs.Clear();
        for (int i = 0; i < vertices.Count; ++i)
        {
            // Local x and y are mapped from -1..1 to 0..1 for UV channel 0. For example, x = -1
            // gives 0 and x = 0.5 gives 0.75. The target's own UVs go to channel 1.
            uvs.Add(new Vector2(
                (vertices[i].x) * 0.5f + 0.5f,
                (vertices[i].y) * 0.5f + 0.5f));

            // Each vertex is pushed along its normal by offset, in local units, so the new surface
            // sits just off the target surface.
            vertices[i] += normals[i] * offset;
        }

        RefreshMesh();
    }

    private float offset = 0.00005f;

    private List<Vector3> vertices = new();
    private List<Vector3> normals = new();
    private List<Vector2> uvs = new();
    private List<Vector2> originalUVs = new();
    private List<int> triangles = new();
    private readonly List<int> tempTriangles = new();

    private Vector3 hitPoint = new Vector3(0, 0, -1);

    internal struct Vertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector2 uv;

        public Vertex(Vector3 position, Vector3 normal, Vector2 uv)
        {
            this.position = position;
            this.normal = normal;
            this.uv = uv;
        }

        /// <summary>
        /// Position, normal and UV are blended with the same factor, which creates the new vertices
        /// on clipped edges.
        /// </summary>
        public static Vertex Lerp(Vertex A, Vertex B, float d) =>
            new Vertex
            {
                position = Vector3.Lerp(A.position, B.position, d),
                normal = Vector3.Lerp(A.normal, B.normal, d),
                uv = Vector2.Lerp(A.uv, B.uv, d),
            };
    }

    internal struct Triangle
    {
        public Vertex A;
        public Vertex B;
        public Vertex C;

        public Triangle(Vertex A, Vertex B, Vertex C)
        {
            this.A = A;
            this.B = B;
            this.C = C;
        }

        /// <summary>
        /// A must be the only vertex inside the plane. The method finds where f reaches 1 along A→B
        /// and A→C and keeps the triangle A, AB, AC. For example, fA = 0 and fB = 2 give tAB = 0.5.
        /// </summary>
        private void NewTriangle(Vertex A, Vertex B, Vertex C,
            float fA, float fB, float fC, ref Queue<Triangle> triangleList)
        {
            float tAB = (1 - fA) / (fB - fA);
            float tAC = (1 - fA) / (fC - fA);

            Vertex insertPointAB = Vertex.Lerp(A, B, tAB);
            Vertex insertPointAC = Vertex.Lerp(A, C, tAC);

            triangleList.Enqueue(new Triangle
            {
                A = A,
                B = insertPointAB,
                C = insertPointAC
            });
        }

        /// <summary>
        /// A must be the only vertex outside the plane. The remaining quad B, C, AC, AB is split
        /// into two triangles that keep the original winding.
        /// </summary>
        private void NewQuad(Vertex A, Vertex B, Vertex C,
            float fA, float fB, float fC, ref Queue<Triangle> triangleList)
        {
            float tAB = (1 - fA) / (fB - fA);
            float tAC = (1 - fA) / (fC - fA);

            Vertex insertPointAB = Vertex.Lerp(A, B, tAB);
            Vertex insertPointAC = Vertex.Lerp(A, C, tAC);

            triangleList.Enqueue(new Triangle
            {
                A = B,
                B = C,
                C = insertPointAC
            });
            triangleList.Enqueue(new Triangle
            {
                A = B,
                B = insertPointAC,
                C = insertPointAB
            });
        }


        /// <summary>
        /// 삼각형을 법선 벡터 normal 평면에 대해 잘라냅니다.
        /// </summary>
        /// <returns>삼각형이 잘라지면 True, 안 잘라지면 False 를 반환합니다.</returns>
        public bool Slice(Vector3 normal, ref Queue<Triangle> triangleList)
        {
            // f is each vertex's coordinate along normal, and the cutting plane is f = 1.
            float fA = Vector3.Dot(A.position, normal);
            float fB = Vector3.Dot(B.position, normal);
            float fC = Vector3.Dot(C.position, normal);

            // 셋 모두 1보다 크면 평면 바깥에 있으니 리턴
            if (fA > 1 && fB > 1 && fC > 1)
            {
                // Returning true with nothing enqueued drops the whole triangle.
                return true;
            }

            // B, C 만 1보다 크면 A만 평면 안쪽에 남은 상태임
            if (fA < 1 && fB > 1 && fC > 1)
            {
                NewTriangle(A, B, C, fA, fB, fC, ref triangleList);
                return true;
            }

            if (fA > 1 && fB < 1 && fC > 1)
            {
                // The arguments are rotated so the inside vertex comes first while the cyclic
                // order, and with it the winding, is kept.
                NewTriangle(B, C, A, fB, fC, fA, ref triangleList);
                return true;
            }

            if (fA > 1 && fB > 1 && fC < 1)
            {
                NewTriangle(C, A, B, fC, fA, fB, ref triangleList);
                return true;
            }

            if (fA > 1 && fB < 1 && fC < 1)
            {
                NewQuad(A, B, C, fA, fB, fC, ref triangleList);
                return true;
            }

            if (fA < 1 && fB > 1 && fC < 1)
            {
                NewQuad(B, C, A, fB, fC, fA, ref triangleList);
                return true;
            }

            if (fA < 1 && fB < 1 && fC > 1)
            {
                NewQuad(C, A, B, fC, fA, fB, ref triangleList);
                return true;
            }

            // When no case matches, such as all three values at or below 1, the caller passes the
            // triangle on unchanged.
            return false;
        }
    }


    private void RefreshMesh()
    {
        if (!gameObject || !meshRenderer)
        {
            return;
        }

        if (vertices.Count < 1 || triangles.Count < 1)
        {
            meshRenderer.enabled = false;
            return;
        }
        else
        {
            meshRenderer.enabled = true;
        }

        // The first call creates this object's own mesh, and any mesh already on the filter is
        // cleared and replaced.
        if (!mesh)
        {
            if (meshFilter.sharedMesh)
            {
                meshFilter.sharedMesh.Clear();
            }

            mesh = new Mesh();
            meshFilter.sharedMesh = mesh;
        }

        // Clearing first stops old triangle indices from pointing past a shorter new vertex list.
        mesh.Clear();

        mesh.SetVertices(vertices);
        mesh.SetNormals(normals);
        mesh.SetTriangles(triangles, 0);
        mesh.SetUVs(0, uvs);
        mesh.SetUVs(1, originalUVs);
        mesh.Optimize();

        // The lists are emptied after the upload, and Recalculate refills them from the target
        // mesh on each call.
        vertices.Clear();
        normals.Clear();
        originalUVs.Clear();
        triangles.Clear();
    }


    private bool IsInsideUnitCube(Vector3 p) =>
        Mathf.Abs(p.x) <= 1f && Mathf.Abs(p.y) <= 1f && Mathf.Abs(p.z) <= 1f;


    public void Refresh()
    {
        // hitPoint is local (0, 0, -1), the center of the box's back face.
        ray.origin = gameObject.transform.TransformPoint(hitPoint);
        ray.direction = gameObject.transform.TransformDirection(Vector3.forward);

        int layerMask = 1 << LayerMask.NameToLayer("IIAScene");

        // The ray starts at local z = -1 and runs two local z units measured in world space, which
        // spans the box from its back face to its front face.
        if (Physics.Raycast(ray, out hitInfo,
                gameObject.transform.TransformVector(Vector3.forward).magnitude * 2, layerMask))
        {
            meshRenderer.enabled = true;

            // The mesh is looked up again only when the hit object changes, so staying on the same
            // target reuses the cached mesh.
            if (prevTargetTransform != hitInfo.transform)
            {
                prevTargetTransform = hitInfo.transform;
                targetMesh = GetMesh(prevTargetTransform.gameObject);
                targetTransform = prevTargetTransform;
            }
        }
        else
        {
            // On a miss the target is cleared and the renderer hidden, and Recalculate then
            // returns early.
            prevTargetTransform = null;
            targetMesh = null;
            targetTransform = null;
            meshRenderer.enabled = false;
        }

        Recalculate();
    }

    private Mesh GetMesh(GameObject gameObject)
    {
        if (!gameObject)
        {
            return null;
        }

        // Static meshes come from the MeshFilter and skinned ones from the SkinnedMeshRenderer's
        // shared mesh. Otherwise the method returns null and Recalculate does nothing.
        MeshFilter filter = gameObject.GetComponent<MeshFilter>();
        if (filter)
        {
            return filter.sharedMesh;
        }

        SkinnedMeshRenderer renderer = gameObject.GetComponent<SkinnedMeshRenderer>();
        if (renderer)
        {
            return renderer.sharedMesh;
        }

        return null;
    }
}
