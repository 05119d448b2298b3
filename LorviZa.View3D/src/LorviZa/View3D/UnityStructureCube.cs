/*
 * Builds the vertex, normal, UV and triangle lists of a box from the sizes of a StructureCube, and
 * rebuilds them while a size handle is dragged. Create and OnHandleDrag both run CreateVertices,
 * CreateUVs and CreateTriangles in that order. CreateVertices sets topVerticesIndex and
 * bottomVerticesIndex, which CreateTriangles then reads. All three methods append their groups in
 * the same order, so the nth four UVs match the nth four vertices. OnHandleBeforeDrag records the
 * sizes a drag starts from, OnHandleDrag scales and clamps them, and GetUnityMesh copies the
 * current lists into a UnityMesh.
 */
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using LorviZa.Model;
using System.Collections.Generic;
using UnityEngine;

namespace LorviZa.View3D
{
    public class UnityStructureCube : UnityStructurePrefabBase
    {
        /// <summary>
        /// Fixed at Cube; StructureType only reads it and nothing here changes it.
        /// </summary>
        private StructureTypes _structureTypes = StructureTypes.Cube;
        /// <summary>
        /// Set by Create. Mesh building reads its Size_X, Size_Y, Size_Z, IsTopFace and
        /// IsBottomFace, and OnHandleDrag writes the sizes, so it must be set before any Create*
        /// method or drag handler runs.
        /// </summary>
        public StructureCube StructureCube;
        public StructureTypes StructureType
        {
            get
            {
                return _structureTypes;
            }
        }

       
        /// <summary>
        /// Mesh lists rebuilt on every Create or size drag. Each Create* method clears its own
        /// lists first, so repeated rebuilds do not accumulate entries.
        /// </summary>
        private List<Vector3> vertices = new List<Vector3>();
        private List<Vector2> uvs = new List<Vector2>();
        private List<int> triangles = new List<int>();
        private List<Vector3> normals = new List<Vector3>();

        /// <summary>
        /// Start indices of the optional top and bottom cap groups, written by CreateVertices and
        /// read by CreateTriangles. With both flags set, the top cap starts at 32 and the bottom
        /// cap at 40; with only the bottom flag set, the bottom cap starts at 32.
        /// </summary>
        private int topVerticesIndex = 0;
        private int bottomVerticesIndex = 0;
        /// <summary>
        /// Running count of vertices added so far, used to place the optional caps after the 32
        /// fixed vertices.
        /// </summary>
        private int verticesIndex = 0;

        /// <summary>
        /// Maps each editor tool to the handle used for this cube, building a new dictionary on
        /// every access. Scale maps to StructureSize, the handle whose drag OnHandleDrag turns into
        /// new sizes.
        /// </summary>
        public System.Collections.Generic.Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
        {
            get
            {
                Dictionary<RuntimeTool, EntityHandleTool> list = new Dictionary<RuntimeTool, EntityHandleTool>();
                list.Add(RuntimeTool.None, EntityHandleTool.None);
                list.Add(RuntimeTool.Move, EntityHandleTool.GeneralMove);
                list.Add(RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
                list.Add(RuntimeTool.Scale, EntityHandleTool.StructureSize);
                return list;
            }
        }

        /// <summary>
        /// Accepts only a StructureCube; any other prefab returns false and leaves the stored
        /// structure and the mesh lists as they were. The three calls must stay in this order
        /// because CreateTriangles reads the cap offsets that CreateVertices sets.
        /// </summary>
        public bool Create(StructurePrefabBase structurePrefab)
        {
            if (structurePrefab is StructureCube)
            {
                this.StructureCube = (StructureCube)structurePrefab;
                CreateVertices();
                CreateUVs();
                CreateTriangles();
                return true;
            }

            return false;

        }

        /// <summary>
        /// Indices are hard-coded against the vertex order of CreateVertices: fixed group k
        /// occupies indices 4k to 4k+3 (back 0–3, front 4–7, top 8–11, and so on). Reordering the
        /// AddRange calls there would break these triangles. Each group yields two triangles
        /// covering its quad.
        /// </summary>
        private void CreateTriangles()
        {
            this.triangles.Clear();
            // Back (0–3) and front (4–7) hold the same positions on the -Z face but are wound in
            // opposite directions, so that face shows from both sides. Top/bottom, right/left and
            // rightInside/leftInside pair up the same way on the +Z, +X and -X faces.
            var backTriangles = new int[]
            {
                1,0,3,
                3,2,1,
            };

            var frontTriangles = new int[]
            {
                4,5,6,
                6,7,4,
            };

            var topTriangles = new int[]
            {
                 8 ,11 ,10 ,
                 10 ,9 ,8
            };

            var bottomTriangles = new int[]
            {
                15 ,12 ,13 ,
                13 ,14 ,15
            };

            var rightTriangles = new int[]
            {
                17 ,16 ,18 ,
                16 ,19 ,18
            };

            var leftTriangles = new int[]
            {
                20 ,21 ,22 ,
                20 ,22 ,23
            };

            var rightInsideTriangles = new int[]
            {
                27 ,26 ,25 ,
                24 ,27 ,25
            };

            var leftInsideTriangles = new int[]
            {
                29 ,30 ,28 ,
                30 ,31 ,28
            };

            this.triangles.AddRange(backTriangles);
            this.triangles.AddRange(frontTriangles);
            this.triangles.AddRange(topTriangles);
            this.triangles.AddRange(bottomTriangles);
            this.triangles.AddRange(rightTriangles);
            this.triangles.AddRange(leftTriangles);
            this.triangles.AddRange(rightInsideTriangles);
            this.triangles.AddRange(leftInsideTriangles);

            // The +Y cap is added only when IsTopFace is set, and its indices come from
            // topVerticesIndex because the cap's position in the vertex list depends on the flags.
            // Its outer four and inside four vertices share positions and are wound oppositely,
            // giving a two-sided face. Example: with the flag set, topVerticesIndex is 32, so the
            // first triangle is 32, 34, 33.
            if (StructureCube.IsTopFace)
            {
                var indexTopVertexTriangles = new int[]
                {
                    topVerticesIndex , topVerticesIndex + 2 , topVerticesIndex + 1,
                    topVerticesIndex , topVerticesIndex + 3 , topVerticesIndex + 2,
                    topVerticesIndex + 4 , topVerticesIndex + 5 , topVerticesIndex + 6,
                    topVerticesIndex + 4 , topVerticesIndex + 6 , topVerticesIndex + 7,
                };
                this.triangles.AddRange(indexTopVertexTriangles);
            }

            // The -Y cap follows the same scheme from bottomVerticesIndex, which is 40 when a top
            // cap exists and 32 otherwise.
            if (StructureCube.IsBottomFace)
            {
                var indexBottomVertexTriangles = new int[]
                {
                    bottomVerticesIndex + 3 , bottomVerticesIndex , bottomVerticesIndex + 1 ,
                    bottomVerticesIndex + 3 , bottomVerticesIndex + 1 , bottomVerticesIndex + 2 ,
                    bottomVerticesIndex + 7 , bottomVerticesIndex + 5 , bottomVerticesIndex + 4 ,
                    bottomVerticesIndex + 7 , bottomVerticesIndex + 6 , bottomVerticesIndex + 5 ,
                };

                this.triangles.AddRange(indexBottomVertexTriangles);
            }
        }

        /// <summary>
        /// Produces one UV per vertex in the same group order as CreateVertices: four per fixed
        /// group plus eight per enabled cap, so the UV list stays as long as the vertex list. Each
        /// quad maps its corners to the 0 and 1 corners of the texture, so every face shows the
        /// whole texture once. The corner order inside each array differs per face to follow that
        /// face's vertex order.
        /// </summary>
        private void CreateUVs()
        {
            uvs.Clear();
            var backUVs = new Vector2[]
            {
                new Vector2(1f,1f),
                new Vector2(0f,1f),
                new Vector2(0f,0f),
                new Vector2(1f,0f),
            };

            var frontUVs = new Vector2[]
            {
                new Vector2(0f,1f),
                new Vector2(1f,1f),
                new Vector2(1f,0f),
                new Vector2(0f,0f)
            };

            var topUVs = new Vector2[]
            {
                new Vector2(0f,1f),
                new Vector2(0f,0f),
                new Vector2(1f,0f),
                new Vector2(1f,1f)
            };

            var bottomUVs = new Vector2[]
            {
                new Vector2(1f,1f),
                new Vector2(1f,0f),
                new Vector2(0f,0f),
                new Vector2(0f,1f)
            };

            var rightUVs = new Vector2[]
            {
                new Vector2(1f,1f),
                new Vector2(0f,1f),
                new Vector2(0f,0f),
                new Vector2(1f,0f),

            };

            var leftUVs = new Vector2[]
            {
                new Vector2(0f,1f),
                new Vector2(1f,1f),
                new Vector2(1f,0f),
                new Vector2(0f,0f),

            };

            var rightInsideUVs = new Vector2[]
            {
                new Vector2(0f,1f),
                new Vector2(0f,0f),
                new Vector2(1f,0f),
                new Vector2(1f,1f),
            };

            var leftInsideUVs = new Vector2[]
            {
                new Vector2(1f,1f),
                new Vector2(1f,0f),
                new Vector2(0f,0f),
                new Vector2(0f,1f),

            };

            uvs.AddRange(backUVs);
            uvs.AddRange(frontUVs);
            uvs.AddRange(topUVs);
            uvs.AddRange(bottomUVs);
            uvs.AddRange(rightUVs);
            uvs.AddRange(leftUVs);
            uvs.AddRange(rightInsideUVs);
            uvs.AddRange(leftInsideUVs);

            // Must test the same flags as CreateVertices, or the UV count would no longer equal
            // the vertex count.
            if (StructureCube.IsTopFace)
            {
                Vector2[] indexTopVertexUVs = new Vector2[]
                {
                    new Vector2(1f,1f),
                    new Vector2(0f,1f),
                    new Vector2(0f,0f),
                    new Vector2(1f,0f),
                    new Vector2(0f,1f),
                    new Vector2(1f,1f),
                    new Vector2(1f,0f),
                    new Vector2(0f,0f),
                };

                uvs.AddRange(indexTopVertexUVs);
            }

            if (StructureCube.IsBottomFace)
            {
                Vector2[] indexBottomVertexUVs = new Vector2[]
                {
                    new Vector2(1f,0f),
                    new Vector2(0f,0f),
                    new Vector2(0f,1f),
                    new Vector2(1f,1f),
                    new Vector2(0f,0f),
                    new Vector2(1f,0f),
                    new Vector2(1f,1f),
                    new Vector2(0f,1f),
                };

                uvs.AddRange(indexBottomVertexUVs);
            }
        }

        /// <summary>
        /// Fills vertices and normals with 32 fixed vertices in eight groups of four, then eight
        /// more for each enabled cap, all centered on the origin so every coordinate is plus or
        /// minus half a size. Example: Size_X 2, Size_Y 4 and Size_Z 6 put the corners at x ±1, y
        /// ±2, z ±3. The counters are reset first so a rebuild after a drag starts again from zero.
        /// </summary>
        private void CreateVertices()
        {
            vertices.Clear();
            normals.Clear();

            verticesIndex = 0;
            topVerticesIndex = 0;
            bottomVerticesIndex = 0;

            float sizeX = StructureCube.Size_X;
            float sizeY = StructureCube.Size_Y;
            float sizeZ = StructureCube.Size_Z;

            // Read from the same Size_ fields as the outer sizes, so every inside vertex lies at
            // the same position as its outer counterpart.
            float sizeInside_X = StructureCube.Size_X;
            float sizeInside_Y = StructureCube.Size_Y;
            float sizeInside_Z = StructureCube.Size_Z;

            // Grouped by position: back and front lie on the -Z face, top and bottom on the +Z
            // face, right and left on the +X face, and rightInside and leftInSide on the -X face;
            // the group names do not follow the axes.
            var backVertices = new Vector3[]
            {
                new Vector3(+sizeX / 2, +sizeY / 2, -sizeZ / 2),
                new Vector3(-sizeX / 2, +sizeY / 2, -sizeZ / 2),
                new Vector3(-sizeX / 2, -sizeY / 2, -sizeZ / 2),
                new Vector3(+sizeX / 2, -sizeY / 2, -sizeZ / 2),
            };

            var frontVertices = new Vector3[]
            {
                new Vector3(+sizeInside_X / 2, +sizeInside_Y / 2, -sizeInside_Z / 2),
                new Vector3(-sizeInside_X / 2, +sizeInside_Y / 2, -sizeInside_Z / 2),
                new Vector3(-sizeInside_X / 2, -sizeInside_Y / 2, -sizeInside_Z / 2),
                new Vector3(+sizeInside_X / 2, -sizeInside_Y / 2, -sizeInside_Z / 2),
            };

            var topVertices = new Vector3[]
            {
                new Vector3(+sizeX / 2, +sizeY / 2, +sizeZ / 2),
                new Vector3(+sizeX / 2, -sizeY / 2, +sizeZ / 2),
                new Vector3(-sizeX / 2, -sizeY / 2, +sizeZ / 2),
                new Vector3(-sizeX / 2, +sizeY / 2, +sizeZ / 2),
            };

            var bottomVertices = new Vector3[]
            {
                new Vector3(+sizeInside_X / 2, +sizeInside_Y / 2, +sizeInside_Z / 2),
                new Vector3(+sizeInside_X / 2, -sizeInside_Y / 2, +sizeInside_Z / 2),
                new Vector3(-sizeInside_X / 2, -sizeInside_Y / 2, +sizeInside_Z / 2),
                new Vector3(-sizeInside_X / 2, +sizeInside_Y / 2, +sizeInside_Z / 2),
            };

            var rightVertices = new Vector3[]
            {
                new Vector3(+sizeX / 2, +sizeY / 2, +sizeZ / 2),
                new Vector3(+sizeX / 2, +sizeY / 2, -sizeZ / 2),
                new Vector3(+sizeX / 2, -sizeY / 2, -sizeZ / 2),
                new Vector3(+sizeX / 2, -sizeY / 2, +sizeZ / 2),
            };

            var leftVertices = new Vector3[]
            {
                new Vector3(+sizeInside_X / 2, +sizeInside_Y / 2, +sizeInside_Z / 2),
                new Vector3(+sizeInside_X / 2, +sizeInside_Y / 2, -sizeInside_Z / 2),
                new Vector3(+sizeInside_X / 2, -sizeInside_Y / 2, -sizeInside_Z / 2),
                new Vector3(+sizeInside_X / 2, -sizeInside_Y / 2, +sizeInside_Z / 2),
            };

            var rightInsideVertices = new Vector3[]
            {
                new Vector3(-sizeX / 2, +sizeY / 2, +sizeZ / 2),
                new Vector3(-sizeX / 2, -sizeY / 2, +sizeZ / 2),
                new Vector3(-sizeX / 2, -sizeY / 2, -sizeZ / 2),
                new Vector3(-sizeX / 2, +sizeY / 2, -sizeZ / 2),
            };

            var leftInSideVertices = new Vector3[]
            {
                new Vector3(-sizeInside_X / 2, +sizeInside_Y / 2, +sizeInside_Z / 2),
                new Vector3(-sizeInside_X / 2, -sizeInside_Y / 2, +sizeInside_Z / 2),
                new Vector3(-sizeInside_X / 2, -sizeInside_Y / 2, -sizeInside_Z / 2),
                new Vector3(-sizeInside_X / 2, +sizeInside_Y / 2, -sizeInside_Z / 2),
            };

            // Each normal is its vertex's own position vector, the direction from the center to
            // that corner, and is not normalized. The second set of each pair (front, bottom,
            // left, leftInside) is negated so that it points toward the center.
            var backNormals = new Vector3[]
           {
                new Vector3(+sizeX / 2, +sizeY / 2, -sizeZ / 2),
                new Vector3(-sizeX / 2, +sizeY / 2, -sizeZ / 2),
                new Vector3(-sizeX / 2, -sizeY / 2, -sizeZ / 2),
                new Vector3(+sizeX / 2, -sizeY / 2, -sizeZ / 2),
           };

            var frontNormals = new Vector3[]
            {
                new Vector3((sizeInside_X / 2) * -1, (sizeInside_Y / 2) * -1, (-sizeInside_Z / 2) * -1),
                new Vector3((-sizeInside_X / 2) * -1, (sizeInside_Y / 2) * -1, (-sizeInside_Z / 2) * -1),
                new Vector3((-sizeInside_X / 2) * -1, (-sizeInside_Y / 2) * -1, (-sizeInside_Z / 2) * -1),
                new Vector3((sizeInside_X / 2) * -1, (-sizeInside_Y / 2) * -1, (-sizeInside_Z / 2) * -1),
            };

            var topNormals = new Vector3[]
            {
                new Vector3(+sizeX / 2, +sizeY / 2, +sizeZ / 2),
                new Vector3(+sizeX / 2, -sizeY / 2, +sizeZ / 2),
                new Vector3(-sizeX / 2, -sizeY / 2, +sizeZ / 2),
                new Vector3(-sizeX / 2, +sizeY / 2, +sizeZ / 2),
            };

            var bottomNormals = new Vector3[]
            {
                new Vector3((sizeInside_X / 2) * -1, (sizeInside_Y / 2) * -1, (+sizeInside_Z / 2) * -1),
                new Vector3((sizeInside_X / 2) * -1, (-sizeInside_Y / 2) * -1, (+sizeInside_Z / 2) * -1),
                new Vector3((-sizeInside_X / 2) * -1, (-sizeInside_Y / 2) * -1, (+sizeInside_Z / 2) * -1),
                new Vector3((-sizeInside_X / 2) * -1, (sizeInside_Y / 2) * -1, (+sizeInside_Z / 2) * -1),
            };

            var rightNormals = new Vector3[]
            {
                new Vector3(+sizeX / 2, +sizeY / 2, +sizeZ / 2),
                new Vector3(+sizeX / 2, +sizeY / 2, -sizeZ / 2),
                new Vector3(+sizeX / 2, -sizeY / 2, -sizeZ / 2),
                new Vector3(+sizeX / 2, -sizeY / 2, +sizeZ / 2),
            };

            var leftNormals = new Vector3[]
            {
                new Vector3((sizeInside_X / 2) * -1, (sizeInside_Y / 2) * -1, (sizeInside_Z / 2) * -1),
                new Vector3((sizeInside_X / 2) * -1, (sizeInside_Y / 2) * -1, (-sizeInside_Z / 2) * -1),
                new Vector3((sizeInside_X / 2) * -1, (-sizeInside_Y / 2) * -1, (-sizeInside_Z / 2) * -1),
                new Vector3((sizeInside_X / 2) * -1, (-sizeInside_Y / 2) * -1, (sizeInside_Z / 2) * -1),
            };

            var rightInsideNormals = new Vector3[]
            {
                new Vector3(-sizeX / 2, +sizeY / 2, +sizeZ / 2),
                new Vector3(-sizeX / 2, -sizeY / 2, +sizeZ / 2),
                new Vector3(-sizeX / 2, -sizeY / 2, -sizeZ / 2),
                new Vector3(-sizeX / 2, +sizeY / 2, -sizeZ / 2),
            };

            var leftInsideNormals = new Vector3[]
            {
                new Vector3((-sizeInside_X / 2) * -1, (sizeInside_Y / 2) * -1, (sizeInside_Z / 2) * -1),
                new Vector3((-sizeInside_X / 2) * -1, (-sizeInside_Y / 2) * -1, (sizeInside_Z / 2) * -1),
                new Vector3((-sizeInside_X / 2) * -1, (-sizeInside_Y / 2) * -1, (-sizeInside_Z / 2) * -1),
                new Vector3((-sizeInside_X / 2) * -1, (sizeInside_Y / 2) * -1, (-sizeInside_Z / 2) * -1),
            };

            // Advanced past the 32 fixed vertices before they are added, so it already points
            // beyond them when a cap takes its start index.
            verticesIndex += 32;
            vertices.AddRange(backVertices);
            vertices.AddRange(frontVertices);
            vertices.AddRange(topVertices);
            vertices.AddRange(bottomVertices);
            vertices.AddRange(rightVertices);
            vertices.AddRange(leftVertices);
            vertices.AddRange(rightInsideVertices);
            vertices.AddRange(leftInSideVertices);

            normals.AddRange(backNormals);
            normals.AddRange(frontNormals);
            normals.AddRange(topNormals);
            normals.AddRange(bottomNormals);
            normals.AddRange(rightNormals);
            normals.AddRange(leftNormals);
            normals.AddRange(rightInsideNormals);
            normals.AddRange(leftInsideNormals);

            // Top vertex
            if (StructureCube.IsTopFace)
            {

                var indexTopVertexs = new Vector3[]
                {
                    new Vector3(+sizeX / 2,+sizeY / 2,+sizeZ / 2),
                    new Vector3(-sizeX / 2,+sizeY / 2,+sizeZ / 2),
                    new Vector3(-sizeX / 2,+sizeY / 2,-sizeZ / 2),
                    new Vector3(+sizeX / 2,+sizeY / 2,-sizeZ / 2),

                    new Vector3(+sizeInside_X / 2,+sizeInside_Y / 2,+sizeInside_Z / 2),
                    new Vector3(-sizeInside_X / 2,+sizeInside_Y / 2,+sizeInside_Z / 2),
                    new Vector3(-sizeInside_X / 2,+sizeInside_Y / 2,-sizeInside_Z / 2),
                    new Vector3(+sizeInside_X / 2,+sizeInside_Y / 2,-sizeInside_Z / 2),
                };

                // Cap normals follow the same rule: the outer four equal their positions, and the
                // inside four are negated.
                var indexTopNormals = new Vector3[]
               {
                    new Vector3(+sizeX / 2,+sizeY / 2,+sizeZ / 2),
                    new Vector3(-sizeX / 2,+sizeY / 2,+sizeZ / 2),
                    new Vector3(-sizeX / 2,+sizeY / 2,-sizeZ / 2),
                    new Vector3(+sizeX / 2,+sizeY / 2,-sizeZ / 2),

                   new Vector3((sizeInside_X / 2) * -1, (sizeInside_Y / 2) * -1, (+sizeInside_Z / 2) * -1),
                   new Vector3((-sizeInside_X / 2) * -1, (sizeInside_Y / 2) * -1, (+sizeInside_Z / 2) * -1),
                   new Vector3((-sizeInside_X / 2) * -1, (sizeInside_Y / 2) * -1, (-sizeInside_Z / 2) * -1),
                   new Vector3((sizeInside_X / 2) * -1, (sizeInside_Y / 2) * -1, (-sizeInside_Z / 2) * -1),
               };

                // Records where this cap begins before counting its eight vertices;
                // CreateTriangles builds the cap's indices from this value.
                topVerticesIndex = verticesIndex;
                verticesIndex += 8;
                vertices.AddRange(indexTopVertexs);
                normals.AddRange(indexTopNormals);
            }

            // Bottom vertex
            if (StructureCube.IsBottomFace)
            {
                var indexBottomVertexs = new Vector3[]
                {
                    new Vector3(+sizeX / 2,-sizeY / 2,+sizeZ / 2),
                    new Vector3(-sizeX / 2,-sizeY / 2,+sizeZ / 2),
                    new Vector3(-sizeX / 2,-sizeY / 2,-sizeZ / 2),
                    new Vector3(+sizeX / 2,-sizeY / 2,-sizeZ / 2),

                    new Vector3(+sizeInside_X / 2,-sizeInside_Y / 2,+sizeInside_Z / 2),
                    new Vector3(-sizeInside_X / 2,-sizeInside_Y / 2,+sizeInside_Z / 2),
                    new Vector3(-sizeInside_X / 2,-sizeInside_Y / 2,-sizeInside_Z / 2),
                    new Vector3(+sizeInside_X / 2,-sizeInside_Y / 2,-sizeInside_Z / 2),
                };

                var indexBottomNormals = new Vector3[]
               {
                    new Vector3(+sizeX / 2,-sizeY / 2,+sizeZ / 2),
                    new Vector3(-sizeX / 2,-sizeY / 2,+sizeZ / 2),
                    new Vector3(-sizeX / 2,-sizeY / 2,-sizeZ / 2),
                    new Vector3(+sizeX / 2,-sizeY / 2,-sizeZ / 2),

                   new Vector3((sizeInside_X / 2) * -1, (-sizeInside_Y / 2) * -1, (+sizeInside_Z / 2) * -1),
                   new Vector3((-sizeInside_X / 2) * -1, (-sizeInside_Y / 2) * -1, (+sizeInside_Z / 2) * -1),
                   new Vector3((-sizeInside_X / 2) * -1, (-sizeInside_Y / 2) * -1, (-sizeInside_Z / 2) * -1),
                   new Vector3((sizeInside_X / 2) * -1, (-sizeInside_Y / 2) * -1, (-sizeInside_Z / 2) * -1),
               };

                // Taken after the top cap has advanced verticesIndex, so it is 40 with a top cap
                // and 32 without one.
                bottomVerticesIndex = verticesIndex;
                verticesIndex += 8;
                vertices.AddRange(indexBottomVertexs);
                normals.AddRange(indexBottomNormals);
            }
        }

        /// <summary>
        /// Copies the triangle, UV and vertex lists into new arrays, so a returned mesh does not
        /// change when a later drag rebuilds the lists.
        /// </summary>
        public UnityMesh GetUnityMesh()
        {
            var unityMesh = new UnityMesh
            {
                inds = this.triangles.ToArray(),
                uvs = this.uvs.ToArray(),
                verts = this.vertices.ToArray()
            };

            return unityMesh;
        }

        /// <summary>
        /// Sizes at the start of a size drag. OnHandleDrag multiplies these, not the current sizes,
        /// by the handle's scale. They stay at 1 until a drag has been begun on a
        /// StructureSizeHandle.
        /// </summary>
        private float m_refSizeX = 1;
        private float m_refSizeY = 1;
        private float m_refSizeZ = 1;

        /// <summary>
        /// Only a Scale drag on a StructureSizeHandle records the starting sizes; any other tool or
        /// handle leaves them as they were.
        /// </summary>
        public void OnHandleBeforeDrag(RuntimeTool tool, BaseHandle handle)
        {
            if (tool == RuntimeTool.Scale && handle != null)
            {
                if ((handle is StructureSizeHandle))
                {
                    m_refSizeX = StructureCube.Size_X;
                    m_refSizeY = StructureCube.Size_Y;
                    m_refSizeZ = StructureCube.Size_Z;
                }
            }
        }

        public void OnHandleEndDrag(RuntimeTool tool, BaseHandle handle)
        {
            if (tool == RuntimeTool.Scale && handle != null)
            {

            }
        }

        /// <summary>
        /// Resizes the cube from the starting sizes and the handle's per-axis scale, then rebuilds
        /// every mesh list. Example: a starting Size_X of 2 with scale.x 1.5 gives 3; a scale of 0
        /// or below gives a size of 0 or less, which the clamp raises to 0.001.
        /// </summary>
        public void OnHandleDrag(RuntimeTool tool, BaseHandle handle)
        {
            if (tool == RuntimeTool.Scale && handle != null)
            {
                if (handle is StructureSizeHandle)
                {
                    Vector3 scale = (handle as StructureSizeHandle).Scale;
                    StructureCube.Size_X = m_refSizeX * scale.x;
                    StructureCube.Size_Y = m_refSizeY * scale.y;
                    StructureCube.Size_Z = m_refSizeZ * scale.z;

                    // Keeps each size between 0.001 and the stage extent on that axis, so the box
                    // never collapses to zero and never grows past the stage.
                    StructureCube.Size_X = Mathf.Clamp(StructureCube.Size_X, 0.001f, StageEntity.StageSize.X);
                    StructureCube.Size_Y = Mathf.Clamp(StructureCube.Size_Y, 0.001f, StageEntity.StageSize.Y);
                    StructureCube.Size_Z = Mathf.Clamp(StructureCube.Size_Z, 0.001f, StageEntity.StageSize.Z);

                    // 再設定&更新
                    CreateVertices();
                    CreateUVs();
                    CreateTriangles();
                }
            }
        }
    }
}
