/*
 * Builds a flat square grid mesh of 11 by 11 vertices on the XZ plane when Create receives a
 * StructureDiagram, and hands it out through GetUnityMesh. The grid is 10 units wide, centered on
 * the origin at y = 0, with every normal pointing up and UVs running from 0 to 1 across it. Only
 * the move and rotate tools are offered, and the drag callbacks do nothing.
 */
using Battlehub.RTCommon;
using GarvoLio.Data;
using LorviZa.Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LorviZa.View3D
{
    public class UnityStructureDiagram : UnityStructurePrefabBase
    {
        private StructureTypes _structureTypes = StructureTypes.Diagram;
        public StructureDiagram StructureDiagra;
        public StructureTypes StructureType
        {
            get
            {
                return _structureTypes;
            }
        }

        private Vector3[] vertices;
        private Vector2[] uvs;
        private int[] triangles;
        private Vector3[] normals;

        public Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
        {
            get
            {
                Dictionary<RuntimeTool, EntityHandleTool> list = new Dictionary<RuntimeTool, EntityHandleTool>();
                list.Add(RuntimeTool.None, EntityHandleTool.None);
                list.Add(RuntimeTool.Move, EntityHandleTool.GeneralMove);
                list.Add(RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
                return list;
            }
        }

        /// <summary>
        /// Returns false for any other prefab type, leaving any earlier mesh arrays in place.
        /// </summary>
        public bool Create(StructurePrefabBase structurePrefab)
        {
            if (structurePrefab is StructureDiagram)
            {
                this.StructureDiagra = (StructureDiagram)structurePrefab;

                CreateData();

                return true;
            }

            return false;
        }


        /// <summary>
        /// Vertex (i, j) sits at index i * 11 + j, with row i along Z and column j along X. Eleven
        /// points per side give 121 vertices, 100 quads and 600 triangle indices.
        /// </summary>
        private void CreateData()
        {
            int gridSize = 11;
            int vertexCount = gridSize * gridSize;

            vertices = new Vector3[vertexCount];
            uvs = new Vector2[vertexCount];
            triangles = new int[(gridSize - 1) * (gridSize - 1) * 6];
            normals = new Vector3[vertexCount];

            // Half of the 10 unit spans, which is 5, so positions run from -5 to +5 on both axes.
            float halfWidth = (gridSize - 1) * 0.5f;
            float halfHeight = (gridSize - 1) * 0.5f;

            for (int i = 0; i < gridSize; i++)
            {
                for (int j = 0; j < gridSize; j++)
                {
                    int index = i * gridSize + j;
                    vertices[index] = new Vector3(j - halfWidth, 0, i - halfHeight);
                    // The divisor 10 equals gridSize - 1, so the UVs span 0 to 1 only while
                    // gridSize is 11.
                    uvs[index] = new Vector2(j / 10f, i / 10f);
                    normals[index] = Vector3.up;
                }
            }

            int t = 0;
            for (int i = 0; i < gridSize - 1; i++)
            {
                for (int j = 0; j < gridSize - 1; j++)
                {
                    // Create two triangles for each quad in the grid
                    triangles[t++] = i * gridSize + j;
                    // Example for i = 0, j = 0: the triangles are 0, 11, 1 and 11, 12, 1, covering
                    // the quad between rows 0 and 1.
                    triangles[t++] = (i + 1) * gridSize + j;
                    triangles[t++] = i * gridSize + j + 1;

                    triangles[t++] = (i + 1) * gridSize + j;
                    triangles[t++] = (i + 1) * gridSize + j + 1;
                    triangles[t++] = i * gridSize + j + 1;
                }
            }
        }

        /// <summary>
        /// The triangle, vertex and normal arrays are handed over by reference, while uvs is
        /// copied. CreateData allocates new arrays, so a mesh returned earlier keeps its old data.
        /// </summary>
        public UnityMesh GetUnityMesh()
        {
            var unityMesh = new UnityMesh
            {
                inds = this.triangles,
                uvs = this.uvs.ToArray(),
                verts = this.vertices,
                nors = this.normals,
            };

            return unityMesh;
        }

        public void OnHandleBeforeDrag(RuntimeTool tool, BaseHandle handle)
        {
            
        }

        public void OnHandleEndDrag(RuntimeTool tool, BaseHandle handle)
        {
            
        }

        public void OnHandleDrag(RuntimeTool tool, BaseHandle handle)
        {
            
        }
    }
}
