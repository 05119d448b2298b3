/*
 * Builds a sphere or ellipsoid patch mesh, visible from both outside and inside, from a
 * StructureSphere's radii, angular ranges and division count, and resizes it from scale-handle
 * drags. Create stores the sphere data and runs CreateVertices and then CreateTriangles, which
 * refill lists that GetUnityMesh copies into arrays. A drag is expected to begin with
 * OnHandleBeforeDrag recording the three radii. Each OnHandleDrag then multiplies them by the
 * handle's scale, clamps them to the stage, writes them to the StructureSphere and rebuilds both
 * lists.
 */
using System.Collections.Generic;
using Battlehub.RTCommon;
using LorviZa.Model;
using LorviZa.View3D;
using UnityEngine;

public class UnityStructureSphere : UnityStructurePrefabBase
{
    private StructureTypes _structureTypes = StructureTypes.Sphere;
    public StructureTypes StructureType => _structureTypes;

    public StructureSphere StructureSphere;

    /// <summary>
    /// Each list holds an outer copy of the grid followed by an inner copy, and is rebuilt from
    /// scratch on every Create or drag update.
    /// </summary>
    private List<Vector3> vertices = new List<Vector3>();
    private List<Vector2> uvs = new List<Vector2>();
    private List<int> triangles = new List<int>();
    private List<Vector3> normals = new List<Vector3>();
    /// <summary>
    /// Radii recorded at drag start; a drag scales from the 0.5 default if OnHandleBeforeDrag has
    /// not run yet.
    /// </summary>
    private Vector3 m_refRadii = new Vector3(0.5f, 0.5f, 0.5f);
    private float radiusMaxX = 500f;
    private float radiusMaxY = 500f;
    private float radiusMaxZ = 500f;
    private float radiusMinX = 0.001f;
    private float radiusMinY = 0.001f;
    private float radiusMinZ = 0.001f;

    /// <summary>
    /// Built anew on each read; scaling maps to the three-axis size tool.
    /// </summary>
    public Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
    {
        get
        {
            var resultList = new Dictionary<RuntimeTool, EntityHandleTool>();
            resultList.Add(RuntimeTool.None, EntityHandleTool.None);
            resultList.Add(RuntimeTool.Move, EntityHandleTool.GeneralMove);
            resultList.Add(RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
            resultList.Add(RuntimeTool.Scale, EntityHandleTool.StructureSize);

            return resultList;
        }
    }

    /// <summary>
    /// 生成
    /// </summary>
    /// <param name="structurePrefab"></param>
    /// <returns></returns>
    public bool Create(StructurePrefabBase structurePrefab)
    {
        // Other prefab types return false and leave the current sphere and lists unchanged.
        if (structurePrefab is StructureSphere)
        {
            StructureSphere = (StructureSphere)structurePrefab;
            CreateVertices();
            CreateTriangles();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Indices depend only on Division, so they match the vertex layout only if CreateVertices ran
    /// with the same Division.
    /// </summary>
    private void CreateTriangles()
    {
        triangles.Clear();
        for (var y = 0; y < StructureSphere.Division; ++y)
        {
            for (var x = 0; x < StructureSphere.Division; ++x)
            {
                // p1 is a grid corner and p2 the same column one row further on; each cell gives
                // triangles (p1+1, p2, p1) and (p2+1, p2, p1+1).
                var p1 = y * (StructureSphere.Division + 1) + x;
                var p2 = p1 + StructureSphere.Division + 1;

                triangles.Add(p1 + 1);
                triangles.Add(p2 + 0);
                triangles.Add(p1 + 0);
                triangles.Add(p2 + 1);
                triangles.Add(p2 + 0);
                triangles.Add(p1 + 1);
            }
        }

        // Inner faces index the second vertex copy, which starts after (Division + 1)² entries,
        // and list their corners in reverse order so they face inward. Example: Division 2 gives 9
        // vertices per copy, 18 in all, and 2 × 2 × 6 × 2 = 48 indices.
        var offsetIndex = ((StructureSphere.Division + 1) * (StructureSphere.Division + 1));
        for (var y = 0; y < StructureSphere.Division; ++y)
        {
            for (var x = 0; x < StructureSphere.Division; ++x)
            {
                var p1 = offsetIndex + y * (StructureSphere.Division + 1) + x;
                var p2 = p1 + StructureSphere.Division + 1;

                triangles.Add(p1 + 0);
                triangles.Add(p2 + 0);
                triangles.Add(p1 + 1);

                triangles.Add(p1 + 1);
                triangles.Add(p2 + 0);
                triangles.Add(p2 + 1);
            }
        }
    }

    private void CreateUVs()
    {
    }

    private void CreateVertices()
    {
        vertices.Clear();
        uvs.Clear();
        normals.Clear();

        // Angles are converted to radians; the horizontal range is shifted by π, which turns the
        // whole patch half a turn about the Y axis.
        var horizontalStartPos = StructureSphere.HorizontalStartPos * Mathf.Deg2Rad + Mathf.PI;
        var horizontalEndPos = StructureSphere.HorizontalEndPos * Mathf.Deg2Rad + Mathf.PI;
        var verticalStartPos = StructureSphere.VerticalStartPos * Mathf.Deg2Rad;
        var verticalEndPos = StructureSphere.VerticalEndPos * Mathf.Deg2Rad;
        float radRange = horizontalEndPos - horizontalStartPos;
        float vertRadRange = verticalEndPos - verticalStartPos;
        // Angle step per division along each range; rows follow the vertical angle and columns
        // follow the horizontal one.
        float deg = radRange / StructureSphere.Division;
        float vertDeg = vertRadRange / StructureSphere.Division;
        for (var y = 0; y <= StructureSphere.Division; ++y)
        {
            // The vertical angle is measured from +Y: 0 puts the row at the top (Y = RadiusY) and
            // π at the bottom, and its sine sets how far the row reaches from the axis.
            var cosRad = Mathf.Cos(verticalStartPos + vertDeg * y);
            var sinRad = Mathf.Sin(verticalStartPos + vertDeg * y);
            for (var x = 0; x <= StructureSphere.Division; ++x)
            {
                // Each axis is scaled by its own radius, so unequal radii give an ellipsoid.
                // Example: vertical angle π/2 and shifted horizontal angle π give (−RadiusX, 0,
                // 0).
                float X = Mathf.Cos(horizontalStartPos + deg * x) * sinRad * StructureSphere.RadiusX;
                float Y = cosRad * StructureSphere.RadiusY;
                float Z = Mathf.Sin(horizontalStartPos + deg * x) * sinRad * StructureSphere.RadiusZ;                
                var position = new Vector3(X, Y, Z);

                vertices.Add(position);
                // v is 1 on the first row and 0 on the last, so the start of the vertical range
                // maps to the top of the texture.
                uvs.Add(new Vector2((float)x / StructureSphere.Division, 1 - (float)y / StructureSphere.Division));
                // The outer normal is the unnormalised position vector, pointing away from the
                // centre.
                normals.Add(position);
            }
        }

        // Second copy of the same grid for the inner surface, with identical positions and UVs but
        // negated normals, placed after the outer copy where CreateTriangles expects it.
        for (var y = 0; y <= StructureSphere.Division; ++y)
        {
            var cosRad = Mathf.Cos(verticalStartPos + vertDeg * y);
            var sinRad = Mathf.Sin(verticalStartPos + vertDeg * y);
            for (var x = 0; x <= StructureSphere.Division; ++x)
            {
                float X = Mathf.Cos(horizontalStartPos + deg * x) * sinRad * StructureSphere.RadiusX;
                float Y = cosRad * StructureSphere.RadiusY;
                float Z = Mathf.Sin(horizontalStartPos + deg * x) * sinRad * StructureSphere.RadiusZ;                
                var position = new Vector3(X, Y, Z);

                vertices.Add(position);
                uvs.Add(new Vector2((float)x / StructureSphere.Division, 1 - (float)y / StructureSphere.Division));
                normals.Add(-position);
            }
        }
    }

    private void CreateNormals()
    {
    }

    /// <summary>
    /// 構造物情報取得
    /// 箱と同じ
    /// </summary>
    /// <returns></returns>
    public UnityMesh GetUnityMesh()
    {
        // ToArray copies each list, so the returned mesh keeps its data when later drags rebuild
        // the lists.
        var unityMesh = new UnityMesh
        {
            inds = this.triangles.ToArray(),
            uvs = this.uvs.ToArray(),
            verts = this.vertices.ToArray(),
            nors = this.normals.ToArray()
        };

        return unityMesh;
    }

    /// <summary>
    /// ハンドル操作直前
    /// </summary>
    /// <param name="tool"></param>
    /// <param name="handle"></param>
    public void OnHandleBeforeDrag(RuntimeTool tool, BaseHandle handle)
    {
        // Only scale drags with the size handle record the reference radii.
        if (tool != RuntimeTool.Scale)
        {
            return;
        }

        if (handle == null)
        {
            return;
        }

        if (handle is StructureSizeHandle)
        {
            this.m_refRadii = new Vector3(StructureSphere.RadiusX, StructureSphere.RadiusY, StructureSphere.RadiusZ);
        }
    }

    public void OnHandleEndDrag(RuntimeTool tool, BaseHandle handle)
    {

    }

    /// <summary>
    /// ハンドル操作中
    /// </summary>
    /// <param name="tool"></param>
    /// <param name="handle"></param>
    public void OnHandleDrag(RuntimeTool tool, BaseHandle handle)
    {
        if (tool != RuntimeTool.Scale)
        {
            return;
        }

        if (handle == null)
        {
            return;
        }

        if (handle is StructureSizeHandle)
        {
            StructureSizeHandle structureSizeXYZ = handle as StructureSizeHandle;

            float scaleRatio1 = 1f;
            float scaleRatio2 = 1f;
            float scaleRatio3 = 1f;
            // unitを跨いだ場合は値も0になる
            var scale = structureSizeXYZ.Scale;

            // 軸毎に同じScale更新
            // 矢印部のControlShape等は対応しておらず
            switch (structureSizeXYZ.SelectedAxis)
            {
                // An axis drag scales only its own radius. Free uses the X scale for both the X
                // and Y radii and the Z scale for Z. XY and any other axis keep all ratios at 1,
                // which resets the radii to the recorded ones.
                case Battlehub.RTHandles.RuntimeHandleAxis.X:
                    scaleRatio1 = structureSizeXYZ.Scale.x;
                    break;
                case Battlehub.RTHandles.RuntimeHandleAxis.Y:
                    scaleRatio2 = structureSizeXYZ.Scale.y;
                    break;
                case Battlehub.RTHandles.RuntimeHandleAxis.Z:
                    scaleRatio3 = structureSizeXYZ.Scale.z;
                    break;
                case Battlehub.RTHandles.RuntimeHandleAxis.Free:
                    scaleRatio1 = structureSizeXYZ.Scale.x;
                    scaleRatio2 = structureSizeXYZ.Scale.x;
                    scaleRatio3 = structureSizeXYZ.Scale.z;
                    break;
                case Battlehub.RTHandles.RuntimeHandleAxis.XY:
                default:
                    break;
            }

            //数値更新
            StructureSphere.RadiusX = this.m_refRadii.x * scaleRatio1;
            StructureSphere.RadiusY = this.m_refRadii.y * scaleRatio2;
            StructureSphere.RadiusZ = this.m_refRadii.z * scaleRatio3;
            // Each radius is clamped between 0.001 and half the largest stage dimension; a stage
            // of 20 by 10 by 8 allows radii up to 10.
            float stageMaxLen = Mathf.Max(StageEntity.StageSize.X, StageEntity.StageSize.Y, StageEntity.StageSize.Z);
            StructureSphere.RadiusX = Mathf.Clamp(StructureSphere.RadiusX, 0.001f, stageMaxLen * 0.5f);
            StructureSphere.RadiusY = Mathf.Clamp(StructureSphere.RadiusY, 0.001f, stageMaxLen * 0.5f);
            StructureSphere.RadiusZ = Mathf.Clamp(StructureSphere.RadiusZ, 0.001f, stageMaxLen * 0.5f);

            //生成
            CreateVertices();
            CreateTriangles();
        }
    }
}
