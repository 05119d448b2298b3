/*
 * Builds a flat, double-sided polygon mesh from a plane prefab and lets a scale handle resize it.
 * Create accepts only a GarvoLio.Data.StructurePlane, stores it and calls CreateData, which fills
 * the vertex, UV and triangle arrays that GetUnityMesh returns. During a scale drag,
 * OnHandleBeforeDrag must run first to snapshot Size_X and Size_Y. OnHandleDrag then multiplies
 * those snapshots by the handle's scale, writes the clamped sizes back to the prefab and rebuilds
 * the arrays.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorviZa.View3D
{
    public class UnityStructurePlane : UnityStructurePrefabBase
    {
        public GarvoLio.Data.StructurePlane StructurePlane;
        Model.StructureTypes _structureTypes = Model.StructureTypes.Plane;
        public Model.StructureTypes StructureType => _structureTypes;

        /// <summary>
        /// 掌握工具
        /// </summary>
        public Dictionary<Battlehub.RTCommon.RuntimeTool, EntityHandleTool> usefulToolList
        {
            get
            {
                var list = new Dictionary<Battlehub.RTCommon.RuntimeTool, EntityHandleTool>();
                list.Add(Battlehub.RTCommon.RuntimeTool.None, EntityHandleTool.None);
                list.Add(Battlehub.RTCommon.RuntimeTool.Move, EntityHandleTool.GeneralMove);
                list.Add(Battlehub.RTCommon.RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
                list.Add(Battlehub.RTCommon.RuntimeTool.Scale, EntityHandleTool.StructureSizeXY);
                return list;
            }
        }

        public bool Create(Model.StructurePrefabBase structurePrefab)
        {
            if (structurePrefab is GarvoLio.Data.StructurePlane prefab)
            {
                StructurePlane = prefab;
                CreateData();
                return true;
            }
            return false;
        }

        private Vector3[] vertices;
        private Vector2[] uvs;
        private int[] triangles;
        private Vector3[] normals;

        private void CreateData()
        {
            // Holds two copies of a ring of Vertex points plus its center. The front copy uses
            // indices 0..Vertex with the center at Vertex, and the back copy uses the same layout
            // shifted by totalSide / 2. For Vertex = 4, totalSide = 10: front ring 0-3 and center
            // 4, back ring 5-8 and center 9.
            var totalSide = (StructurePlane.Vertex + 1) * 2;
            vertices = new Vector3[totalSide];
            uvs = new Vector2[totalSide];

            float everyRotation = Mathf.PI * 2 / StructurePlane.Vertex;
            for (int i = 0; i < StructurePlane.Vertex; i++)
            {
                // The PI / 4 offset starts the ring at 45 degrees, so four points form an
                // axis-aligned square. The ellipse is stretched by Size_X along x and Size_Y along
                // y, with z fixed at 0.
                float angle = everyRotation * i + Mathf.PI / 4;
                float cosValue = Mathf.Cos(angle);
                float sinValue = Mathf.Sin(angle);
                float x = cosValue * radius * StructurePlane.Size_X;
                float z = sinValue * radius * StructurePlane.Size_Y;

                vertices[i] = new Vector3(x, z, 0) + center;
                vertices[i + totalSide / 2] = new Vector3(x, z, 0) + center;

                uvs[i] = new Vector2((cosValue + 1) * 0.5f, (sinValue + 1) * 0.5f);
                uvs[i + totalSide / 2] = new Vector2((cosValue + 1) * 0.5f, (sinValue + 1) * 0.5f);
            }
            // For a square, the circle mapping reaches only about 0.854 at each corner (cos 45° ≈
            // 0.707), so the corners are pinned to the exact texture corners. Vertex 0, at 45
            // degrees, gets (1, 1).
            if (StructurePlane.Vertex == 4)
            {
                uvs[0] = new Vector2(1, 1);
                uvs[0 + totalSide / 2] = new Vector2(1, 1);
                uvs[1] = new Vector2(0, 1);
                uvs[1 + totalSide / 2] = new Vector2(0, 1);
                uvs[2] = new Vector2(0, 0);
                uvs[2 + totalSide / 2] = new Vector2(0, 0);
                uvs[3] = new Vector2(1, 0);
                uvs[3 + totalSide / 2] = new Vector2(1, 0);
            }

            vertices[StructurePlane.Vertex] = center;
            vertices[totalSide - 1] = center;
            uvs[StructurePlane.Vertex] = Vector2.one * 0.5f;
            uvs[totalSide - 1] = uvs[StructurePlane.Vertex];

            triangles = new int[StructurePlane.Vertex * 3 * 2];
            for (int i = 0; i < StructurePlane.Vertex; i++)
            {
                // Front triangles fan from the center as (center, i + 1, i), and back triangles
                // list their points in the opposite order so the polygon shows from both sides.
                // For the last i, i + 1 is the center index, so that triangle is degenerate until
                // it is rewritten below.
                triangles[i * 3] = StructurePlane.Vertex;
                triangles[i * 3 + 1] = i + 1;
                triangles[i * 3 + 2] = i;

                triangles[(i + StructurePlane.Vertex) * 3] = StructurePlane.Vertex + totalSide / 2;
                triangles[(i + StructurePlane.Vertex) * 3 + 1] = i + totalSide / 2;
                triangles[(i + StructurePlane.Vertex) * 3 + 2] = i + 1 + totalSide / 2;
            }
            // Closes the front fan by joining the last ring point to point 0. For Vertex = 4,
            // entries 9-11 become (4, 0, 3).
            triangles[StructurePlane.Vertex * 3 - 1] = StructurePlane.Vertex - 1;
            triangles[StructurePlane.Vertex * 3 - 2] = 0;
            triangles[StructurePlane.Vertex * 3 - 3] = StructurePlane.Vertex;

            // Same closure for the back fan in its reversed winding. For Vertex = 4, entries 21-23
            // become (8, 5, 9).
            triangles[StructurePlane.Vertex * 3 * 2 - 1] = StructurePlane.Vertex + totalSide / 2;
            triangles[StructurePlane.Vertex * 3 * 2 - 2] = totalSide / 2;
            triangles[StructurePlane.Vertex * 3 * 2 - 3] = StructurePlane.Vertex - 1 + totalSide / 2;
        }

        /// <summary>
        /// Hands out the current arrays themselves. CreateData allocates new arrays on each
        /// rebuild, so a mesh taken earlier keeps its old data.
        /// </summary>
        public UnityMesh GetUnityMesh()
        {
            return new UnityMesh
            {
                inds = triangles,
                uvs = uvs,
                verts = vertices,
                nors = normals,
            };
        }

        float radius = 1;
        Vector3 center = Vector3.zero;
        public void OnHandleBeforeDrag(Battlehub.RTCommon.RuntimeTool tool, BaseHandle handle)
        {
            if (tool == Battlehub.RTCommon.RuntimeTool.Scale && handle != null && handle is StructureSizeXYHandle)
            {
                m_refX = StructurePlane.Size_X;
                m_refY = StructurePlane.Size_Y;
            }
        }
        private float m_refX;
        private float m_refY;
        public void OnHandleEndDrag(Battlehub.RTCommon.RuntimeTool tool, BaseHandle handle)
        {
           
        }
        public void OnHandleDrag(Battlehub.RTCommon.RuntimeTool tool, BaseHandle handle)
        {
            if (tool == Battlehub.RTCommon.RuntimeTool.Scale && handle != null && handle is StructureSizeXYHandle)
            {
                StructureSizeXYHandle t = handle as StructureSizeXYHandle;
                float x = 1f;
                float y = 1f;
                // Only the selected axis takes the handle's scale. The other factor stays 1, so
                // that size keeps its snapshot value. Axis value 16 applies both.
                switch (t.SelectedAxis)
                {
                    case Battlehub.RTHandles.RuntimeHandleAxis.X:
                        x = t.Scale.x;
                        break;
                    case Battlehub.RTHandles.RuntimeHandleAxis.Y:
                        y = t.Scale.y;
                        break;
                    case (Battlehub.RTHandles.RuntimeHandleAxis)(16):
                        x = t.Scale.x;
                        y = t.Scale.y;
                        break;
                    default:
                        break;
                }
                // A zero snapshot cannot be multiplied, so the raw factor is used instead, minus 1
                // when it is at least 1. With refX = 2 and scale 1.5 the size is 3; with refX = 0,
                // a scale of 1.3 gives 0.3 and a scale of 0.5 stays 0.5.
                StructurePlane.Size_X = m_refX != 0 ? m_refX * x : x >= 1 ? x - 1 : x;
                StructurePlane.Size_Y = m_refY != 0 ? m_refY * y : y >= 1 ? y - 1 : y;
                // Keeps both sizes within 0.001 to 250 before the arrays are rebuilt.
                StructurePlane.Size_X = Mathf.Clamp(StructurePlane.Size_X, 0.001f, 250);
                StructurePlane.Size_Y = Mathf.Clamp(StructurePlane.Size_Y, 0.001f, 250);
                CreateData();
            }
        }
       
    }
}
