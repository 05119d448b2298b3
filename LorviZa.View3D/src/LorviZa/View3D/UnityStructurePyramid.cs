/*
 * Builds a double-sided, optionally capped and sheared frustum mesh from a pyramid prefab and
 * rescales it from a size handle. Create accepts only a Model.StructurePyramid. CreateVertices,
 * CreateUVs and CreateTriangles then each clear and refill their own list from the prefab,
 * producing four-vertex quads with matching UVs and six indices per quad. Those three must run
 * together after any size or cap change so the list counts stay matched. OnHandleBeforeDrag
 * snapshots the prefab sizes, and OnHandleDrag scales those snapshots, clamps them and rebuilds
 * the lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LorviZa.View3D
{
    public class UnityStructurePyramid : UnityStructurePrefabBase
    {
        public Model.StructurePyramid StructurePyramid;
        Model.StructureTypes _structureTypes = Model.StructureTypes.Pyramid;

        public Model.StructureTypes StructureType => _structureTypes;
        public Dictionary<Battlehub.RTCommon.RuntimeTool, EntityHandleTool> usefulToolList
        {
            get
            {
                // Builds a new dictionary on every read.
                var list = new Dictionary<Battlehub.RTCommon.RuntimeTool, EntityHandleTool>();
                list.Add(Battlehub.RTCommon.RuntimeTool.None, EntityHandleTool.None);
                list.Add(Battlehub.RTCommon.RuntimeTool.Move, EntityHandleTool.GeneralMove);
                list.Add(Battlehub.RTCommon.RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
                list.Add(Battlehub.RTCommon.RuntimeTool.Scale, EntityHandleTool.StructureSize);
                return list;
            }
        }
        
        public bool Create(Model.StructurePrefabBase structurePrefab)
        {
            if (structurePrefab is Model.StructurePyramid  prefab)
            {
                StructurePyramid = prefab;
                CreateVertices();
                CreateUVs();
                CreateTriangles();
                return true;
            }
            return false;
        }

        void CreateTriangles()
        {
            triangles.Clear();
            int faces = 6;
            // The starting value 6 is always replaced. The count is 8 side quads, plus 2 for one
            // cap or 4 for both, giving 8, 10 or 12 to match vertex count / 4 from CreateVertices.
            if (!StructurePyramid.IsTopFace && !StructurePyramid.IsBottomFace)
            {
                faces = 8;
            }
            else if (!StructurePyramid.IsTopFace || !StructurePyramid.IsBottomFace)
            {
                faces = 10;
            }
            else {
                faces = 12;
            }
            // Each quad gives two triangles fanned from its first vertex: (x, x + 1, x + 2) and
            // (x, x + 2, x + 3).
            for (int i = 0; i < faces; i++)
            {
                int x = i * 4;
                triangles.Add(x);
                triangles.Add(x + 1);
                triangles.Add(x + 2);
                triangles.Add(x);
                triangles.Add(x + 2);
                triangles.Add(x + 3);
            }
        }
        void CreateUVs()
        {
            uvs.Clear();
            List<Vector2> side = new List<Vector2>();
            // When the bottom is not wider than the top, each side quad uses the full unit square,
            // so the UV count still matches the vertex count.
            if (StructurePyramid.BottomFacex > StructurePyramid.TopFacex)
            {
                // With a wider bottom, the top edge is narrowed around u = 0.5 by TopFacez / (2 *
                // BottomFacex). TopFacez = 1 and BottomFacex = 4 give u = 0.375 and 0.625. The
                // entries follow each side quad's point order: two top points, then two bottom
                // points.
                side.Add(new Vector2(0.5f - StructurePyramid.TopFacez/(2*StructurePyramid.BottomFacex),1));
                side.Add(new Vector2(0.5f + StructurePyramid.TopFacez/(2*StructurePyramid.BottomFacex),1));
                side.Add(new Vector2(1, 0));
                side.Add(new Vector2(0, 0));
            }
            else
            {
                side.Add(new Vector2(0, 1));
                side.Add(new Vector2(1, 1));
                side.Add(new Vector2(1, 0));
                side.Add(new Vector2(0, 0));
            }

            // Eight copies cover the 32 side vertices, which are four sides each emitted twice.
            for (int i = 0; i < 8; i++)
            {
                uvs.AddRange(side);
            }

            // Adds 8 cap entries for one cap and 16 for both, matching the cap vertices from
            // CreateVertices. With no cap, nothing is added.
            if (StructurePyramid.IsTopFace || StructurePyramid.IsBottomFace)
            {
                if (!StructurePyramid.IsBottomFace)
                {
                    for (int i = 0; i < 2; i++) {
                        uvs.Add(new Vector2(0, 0));
                        uvs.Add(new Vector2(0, 1));
                        uvs.Add(new Vector2(1, 1));
                        uvs.Add(new Vector2(1, 0));
                    }
                }
                else if (!StructurePyramid.IsTopFace)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        uvs.Add(new Vector2(0, 0));
                        uvs.Add(new Vector2(0, 1));
                        uvs.Add(new Vector2(1, 1));
                        uvs.Add(new Vector2(1, 0));
                    }
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        uvs.Add(new Vector2(0, 0));
                        uvs.Add(new Vector2(0, 1));
                        uvs.Add(new Vector2(1, 1));
                        uvs.Add(new Vector2(1, 0));
                    }
                }
            }
        }

        void CreateNormals()
        {
            normals.Clear();

            List<Vector3> list = new List<Vector3>() { Vector3.forward, Vector3.back, Vector3.left, Vector3.right, Vector3.up, Vector3.down };
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    normals.Add(list[i]);
                }
            }
        }

        void CreateVertices() { 
            vertices.Clear();
            // Corners 0-3 form the top rectangle (tx by tz) at y = by / 2, and corners 4-7 form
            // the bottom rectangle (bx by bz) at y = -by / 2, so BottomFacey sets the full height.
            float tx = StructurePyramid.TopFacex;
            float tz = StructurePyramid.TopFacez;
            float bx = StructurePyramid.BottomFacex;
            float by = StructurePyramid.BottomFacey;
            float bz = StructurePyramid.BottomFacez;

            float shearAngleX = StructurePyramid.ShearAnglex;
            float shearAngleY = StructurePyramid.ShearAngley;
            float shearAngleZ = StructurePyramid.ShearAnglez;

            // Turns the shear angles from degrees into slopes; 45 degrees gives 1.
            float ax = Mathf.Tan(Mathf.PI / 180 * shearAngleX);
            float ay = Mathf.Tan(Mathf.PI / 180 * shearAngleY);
            float az = Mathf.Tan(Mathf.PI / 180 * shearAngleZ);

            List<Vector3> list = new List<Vector3>();
            list.Add(new Vector3(-tx / 2, by / 2, -tz / 2));
            list.Add(new Vector3(tx / 2, by / 2, -tz / 2));
            list.Add(new Vector3(tx / 2, by / 2, tz / 2));
            list.Add(new Vector3(-tx / 2, by / 2, tz / 2)); 
            list.Add(new Vector3(-bx / 2, -by / 2, -bz / 2));
            list.Add(new Vector3(bx / 2, -by / 2, -bz / 2));
            list.Add(new Vector3(bx / 2, -by / 2, bz / 2));
            list.Add(new Vector3(-bx / 2, -by / 2, bz / 2));


            for (int i = 0; i < list.Count; i++)
            {
                Vector3 v = list[i];
                // Offsets each coordinate by the other two, all read from the unsheared v. With ay
                // = 1 and the other slopes 0, top corner (-tx/2, by/2, -tz/2) moves by by/2 in
                // both x and z, while the bottom corners move by -by/2.
                list[i] = new Vector3(v.x + ay * v.y + az * v.z, v.y + ax * v.x + az * v.z, v.z + ax * v.x + ay * v.y);
            }

            // Each side is added twice with opposite winding so it shows from inside and outside.
            // Quads 1-4 are the -z, +z, +x and -x faces, and quads 5-8 repeat them reversed; for
            // example 0,1,5,4 is followed later by 1,0,4,5.
            vertices.Add(list[0]);
            vertices.Add(list[1]);
            vertices.Add(list[5]);
            vertices.Add(list[4]);

            vertices.Add(list[2]);
            vertices.Add(list[3]);
            vertices.Add(list[7]);
            vertices.Add(list[6]);

            vertices.Add(list[1]);
            vertices.Add(list[2]);
            vertices.Add(list[6]);
            vertices.Add(list[5]);

            vertices.Add(list[3]);
            vertices.Add(list[0]);
            vertices.Add(list[4]);
            vertices.Add(list[7]);

            vertices.Add(list[1]);
            vertices.Add(list[0]);
            vertices.Add(list[4]);
            vertices.Add(list[5]);

            vertices.Add(list[3]);
            vertices.Add(list[2]);
            vertices.Add(list[6]);
            vertices.Add(list[7]);

            vertices.Add(list[2]);
            vertices.Add(list[1]);
            vertices.Add(list[5]);
            vertices.Add(list[6]);

            vertices.Add(list[0]);
            vertices.Add(list[3]);
            vertices.Add(list[7]);
            vertices.Add(list[4]);

            // Caps also come as two oppositely wound quads: a top-only or bottom-only cap adds 8
            // vertices and both caps add 16, matching the quad count in CreateTriangles.
            if (StructurePyramid.IsTopFace || StructurePyramid.IsBottomFace)
            {
                if (!StructurePyramid.IsBottomFace)
                {
                    vertices.Add(list[0]);
                    vertices.Add(list[3]);
                    vertices.Add(list[2]);
                    vertices.Add(list[1]);

                    vertices.Add(list[1]);
                    vertices.Add(list[2]);
                    vertices.Add(list[3]);
                    vertices.Add(list[0]);
                }
                else if (!StructurePyramid.IsTopFace)
                {
                    vertices.Add(list[4]);
                    vertices.Add(list[7]);
                    vertices.Add(list[6]);
                    vertices.Add(list[5]);

                    vertices.Add(list[5]);
                    vertices.Add(list[6]);
                    vertices.Add(list[7]);
                    vertices.Add(list[4]);
                }
                else
                {
                    vertices.Add(list[0]);
                    vertices.Add(list[3]);
                    vertices.Add(list[2]);
                    vertices.Add(list[1]);

                    vertices.Add(list[1]);
                    vertices.Add(list[2]);
                    vertices.Add(list[3]);
                    vertices.Add(list[0]);

                    vertices.Add(list[4]);
                    vertices.Add(list[5]);
                    vertices.Add(list[6]);
                    vertices.Add(list[7]);

                    vertices.Add(list[6]);
                    vertices.Add(list[5]);
                    vertices.Add(list[4]);
                    vertices.Add(list[7]);
                }
            }
        }
        /// <summary>
        /// The Create* methods clear these lists and refill them. GetUnityMesh copies them with
        /// ToArray, so a mesh it returned is not changed by later rebuilds.
        /// </summary>
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> triangles = new List<int>();
        List<Vector3> normals = new List<Vector3>();

        public UnityMesh GetUnityMesh()
        {
            return new UnityMesh
            {
                inds = triangles.ToArray(),
                uvs = uvs.ToArray(),
                verts = vertices.ToArray(),
                nors = normals.ToArray(),
            };
        }

      
        /// <summary>
        /// Sizes captured at the start of a scale drag. Each OnHandleDrag call scales these rather
        /// than the current sizes, so the handle's scale is relative to where the drag began.
        /// </summary>
        private float m_refTopSurfaceX;
        private float m_refTopSurfaceZ;

        private float m_refBottomSurfaceX;
        private float m_refBottomSurfaceY;
        private float m_refBottomSurfaceZ;
        public void OnHandleBeforeDrag(Battlehub.RTCommon.RuntimeTool tool, BaseHandle handle)
        {
            if (tool == Battlehub.RTCommon.RuntimeTool.Scale && handle != null && handle is StructureSizeHandle)
            {
                m_refTopSurfaceX = StructurePyramid.TopFacex;
                m_refTopSurfaceZ = StructurePyramid.TopFacez;
                
                m_refBottomSurfaceX = StructurePyramid.BottomFacex;
                m_refBottomSurfaceY = StructurePyramid.BottomFacey;
                m_refBottomSurfaceZ = StructurePyramid.BottomFacez;
            }
        }
        public void OnHandleEndDrag(Battlehub.RTCommon.RuntimeTool tool, BaseHandle handle)
        {
        }
        public void OnHandleDrag(Battlehub.RTCommon.RuntimeTool tool, BaseHandle handle)
        {
            if (tool == Battlehub.RTCommon.RuntimeTool.Scale && handle != null && handle is StructureSizeHandle)
            {
                // Scale.x drives both the top and bottom widths and Scale.z both depths, so the
                // top-to-bottom ratio is kept, while Scale.y drives only the height. For example,
                // BottomFacex 2 with scale.x 1.5 becomes 3.
                Vector3 scale = (handle as StructureSizeHandle).Scale;
                StructurePyramid.TopFacex = m_refTopSurfaceX * scale.x;
                StructurePyramid.TopFacez = m_refTopSurfaceZ * scale.z;

                StructurePyramid.BottomFacex = m_refBottomSurfaceX * scale.x;
                StructurePyramid.BottomFacey = m_refBottomSurfaceY * scale.y;
                StructurePyramid.BottomFacez = m_refBottomSurfaceZ * scale.z;

                // The upper limit is the largest of the stage's X, Y and Z sizes.
                float max = Mathf.Max(new float[]{ StageEntity.StageSize.X,StageEntity.StageSize.Y,StageEntity.StageSize.Z });

                // Top sizes may reach 0, collapsing the top to an edge or a point, while bottom
                // sizes stay at least 0.001 so the base never vanishes.
                StructurePyramid.TopFacex = Mathf.Clamp(StructurePyramid.TopFacex, 0, max);
                StructurePyramid.TopFacez = Mathf.Clamp(StructurePyramid.TopFacez, 0, max);
                StructurePyramid.BottomFacex = Mathf.Clamp(StructurePyramid.BottomFacex, 0.001f, max);
                StructurePyramid.BottomFacez = Mathf.Clamp(StructurePyramid.BottomFacez, 0.001f, max);
                StructurePyramid.BottomFacey = Mathf.Clamp(StructurePyramid.BottomFacey, 0.001f, max);
                // Rebuilds all three lists so the vertex, UV and index counts stay matched for the
                // new sizes.
                CreateVertices();
                CreateUVs();
                CreateTriangles();
            }
        }
    }
}
