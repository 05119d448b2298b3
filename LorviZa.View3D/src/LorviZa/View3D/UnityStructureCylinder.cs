/*
 * Builds the vertex, UV and triangle lists of an elliptical cylinder, or of a sector of one
 * between two angles, from a StructureCylinder, and regenerates them while the size handle is
 * dragged. Each slice contributes blocks of four vertices to up to six strips: top cap, reversed
 * top cap, bottom cap, reversed bottom cap and two oppositely wound wall strips, so every surface
 * can be seen from both sides. CreateVertices, CreateUVs and CreateTriangles must be run together,
 * because triangle indices are counted over the same blocks, in the same order and with the same
 * IsTopFace/IsBottomFace choices. OnHandleBeforeDrag stores reference sizes that OnHandleDrag
 * scales, and GetUnityMesh copies the current lists out as arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using LorviZa.Model;
using Battlehub.RTCommon;
using Battlehub.RTHandles;

namespace LorviZa.View3D
{
    public class UnityStructureCylinder : UnityStructurePrefabBase
    {
        /// <summary>
        /// Working buffers refilled on each rebuild: vertices, uvs and triangles are cleared at the
        /// start of their Create method and are read out through GetUnityMesh.
        /// </summary>
        private List<Vector3> vertices = new List<Vector3>();
        private List<Vector2> uvs = new List<Vector2>();
        private List<int> triangles = new List<int>();
        private List<Vector3> normals = new List<Vector3>();

        public StructureCylinder StructureCylinder;
        /// <summary>
        /// Always Cylinder; the field is not reassigned anywhere in this class.
        /// </summary>
        private StructureTypes _structureTypes = StructureTypes.Cylinder;
        public StructureTypes StructureType { get { return _structureTypes; } }

        /// <summary>
        /// Sizes captured when a scale drag starts; OnHandleDrag multiplies them by the handle's
        /// scale factor, treating it as a factor since the drag began, so reading the live sizes
        /// instead would compound it on every drag update.
        /// </summary>
        private float m_refHeight;
        private float m_refRadiusX;
        private float m_refRadiusZ;
        /// <summary>
        /// Maps each editor tool to the handle used for this shape; Scale maps to the
        /// structure-size handle that OnHandleDrag reacts to. A new dictionary is built on every
        /// read.
        /// </summary>
        public Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
        {
            get
            {
                Dictionary<RuntimeTool, EntityHandleTool> _usefulToolList = new Dictionary<RuntimeTool, EntityHandleTool>();
                _usefulToolList.Add(RuntimeTool.None, EntityHandleTool.None);
                _usefulToolList.Add(RuntimeTool.Move, EntityHandleTool.GeneralMove);
                _usefulToolList.Add(RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
                _usefulToolList.Add(RuntimeTool.Scale, EntityHandleTool.StructureSize);
                return _usefulToolList;
            }
        }
        /// <summary>
        ///  create StructureCylinder
        /// </summary>
        /// <param name="structurePrefab"></param>
        /// <returns></returns>
        public bool Create(StructurePrefabBase structurePrefab)
        {
            // Any other prefab type returns false and leaves the lists unchanged; on success the
            // shape is kept and all three lists are rebuilt.
            if (structurePrefab is StructureCylinder)
            {
                StructureCylinder = (StructureCylinder)structurePrefab;
                CreateVertices();
                CreateUVs();
                CreateTriangles();
                return true;
            }
            return false;
        }
        private void CreateTriangles()
        {
            // Indices mirror the block order of CreateVertices: top, reversed top, bottom,
            // reversed bottom, then two wall strips, each made of Division blocks of four
            // vertices, with startInd stepping 4 per block. With Division 3 and both caps on, each
            // strip spans 12 vertices and the first wall strip starts at index 48.
            triangles.Clear();
            int startInd = 0;

            List<int> triangles1 = new List<int>();
            List<int> triangles2 = new List<int>();

            if (StructureCylinder.IsTopFace)
            {
                for (int i = 0; i < StructureCylinder.Division; i++)
                {
                    // Caps use only slots 0, 2 and 3 of a block, the center and two rim points;
                    // slot 1 is a duplicate center that keeps the stride at four.
                    triangles1.Add(startInd + 0);
                    triangles1.Add(startInd + 2);
                    triangles1.Add(startInd + 3);
                    startInd += 4;
                }
                triangles.AddRange(triangles1);

                for (int i = 0; i < StructureCylinder.Division; i++)
                {
                    // These are the same indices as the first top strip, but the second strip
                    // stores its rim points in the opposite order, so these triangles face the
                    // other way.
                    triangles2.Add(startInd + 0);
                    triangles2.Add(startInd + 2);
                    triangles2.Add(startInd + 3);
                    startInd += 4;
                }
                triangles.AddRange(triangles2);
            }

            List<int> triangles3 = new List<int>();
            List<int> triangles4 = new List<int>();
            if (StructureCylinder.IsBottomFace)
            {
                for (int i = 0; i < StructureCylinder.Division; i++)
                {
                    triangles3.Add(startInd + 0);
                    triangles3.Add(startInd + 2);
                    triangles3.Add(startInd + 3);
                    startInd += 4;
                }
                triangles.AddRange(triangles3);

                for (int i = 0; i < StructureCylinder.Division; i++)
                {
                    triangles4.Add(startInd + 0);
                    triangles4.Add(startInd + 2);
                    triangles4.Add(startInd + 3);
                    startInd += 4;
                }
                triangles.AddRange(triangles4);
            }

            List<int> triangles5 = new List<int>();
            for (int i = 0; i < StructureCylinder.Division; i++)
            {
                // Each wall quad gets two triangles. With the block laid out as top(i), top(i+1),
                // bottom(i+1), bottom(i), they are top(i)-bottom(i+1)-bottom(i) and
                // top(i)-top(i+1)-bottom(i+1).
                triangles5.Add(startInd + 0);
                triangles5.Add(startInd + 2);
                triangles5.Add(startInd + 3);
                triangles5.Add(startInd + 0);
                triangles5.Add(startInd + 1);
                triangles5.Add(startInd + 2);
                startInd += 4;
            }
            triangles.AddRange(triangles5);

            List<int> triangles6 = new List<int>();
            for (int i = 0; i < StructureCylinder.Division; i++)
            {
                // The second wall strip lists its corners as top(i), bottom(i), bottom(i+1),
                // top(i+1), so the same index pattern winds the wall the other way.
                triangles6.Add(startInd + 0);
                triangles6.Add(startInd + 2);
                triangles6.Add(startInd + 3);
                triangles6.Add(startInd + 0);
                triangles6.Add(startInd + 1);
                triangles6.Add(startInd + 2);
                startInd += 4;
            }
            triangles.AddRange(triangles6);

        }
        public UnityMesh GetUnityMesh()
        {
            // ToArray copies the lists, so the returned UnityMesh does not follow later rebuilds;
            // call again after a drag.
            UnityMesh unityMesh = new UnityMesh()
            {
                inds = triangles.ToArray(),
                uvs = uvs.ToArray(),
                verts = vertices.ToArray(),
                nors = normals.ToArray(),
            };

            return unityMesh;
        }

        private void CreateVertices()
        {
            vertices.Clear();

            // Angle step per slice in degrees, e.g. start 0, end 90 and Division 9 give 10°.
            float angleOffsetDeg = (StructureCylinder.CircleAngleEndPos - StructureCylinder.CircleAngleStartPos) / StructureCylinder.Division;

            List<Vector3> v1 = new List<Vector3>();
            Vector3 v1_center = new Vector3(0, StructureCylinder.Height / 2, 0);
            // The top cap block for slice i holds center, center, the rim at the slice's end angle
            // and the rim at its start angle, all at y = Height/2. Angles convert as 2π·deg/360,
            // so 90° lands at (0, Height/2, RadiusZ); x and z use their own radii, which makes an
            // ellipse.
            for (int i = 0; i < StructureCylinder.Division; i++)
            {
                v1.Add(v1_center);
                v1.Add(v1_center);

                float angleRad = 0;
                // The last slice takes CircleAngleEndPos directly instead of start +
                // step·Division, so rounding in the step cannot leave a gap or overlap at the
                // sector's end.
                if (i != StructureCylinder.Division - 1)
                {
                    angleRad = 2 * Mathf.PI * (StructureCylinder.CircleAngleStartPos + angleOffsetDeg * (i + 1)) / 360;
                    v1.Add(new Vector3(Mathf.Cos(angleRad) * StructureCylinder.RadiusX, StructureCylinder.Height / 2, Mathf.Sin(angleRad) * StructureCylinder.RadiusZ));
                }
                else
                {
                    //最後のポイントは図形のシェイプポイントになるようにする。
                    angleRad = 2 * Mathf.PI * StructureCylinder.CircleAngleEndPos / 360;
                    v1.Add(new Vector3(Mathf.Cos(angleRad) * StructureCylinder.RadiusX, StructureCylinder.Height / 2, Mathf.Sin(angleRad) * StructureCylinder.RadiusZ));
                }

                angleRad = 2 * Mathf.PI * (StructureCylinder.CircleAngleStartPos + angleOffsetDeg * i) / 360;
                v1.Add(new Vector3(Mathf.Cos(angleRad) * StructureCylinder.RadiusX, StructureCylinder.Height / 2, Mathf.Sin(angleRad) * StructureCylinder.RadiusZ));
            }

            List<Vector3> v2 = new List<Vector3>();
            Vector3 v2_center = new Vector3(0, StructureCylinder.Height / 2, 0);
            // Same rim points as v1 with the two rim slots swapped, giving the top cap's other
            // side.
            for (int i = 0; i < StructureCylinder.Division; i++)
            {
                v2.Add(v2_center);
                v2.Add(v2_center);

                float angleRad = 0;
                angleRad = 2 * Mathf.PI * (StructureCylinder.CircleAngleStartPos + angleOffsetDeg * i) / 360;
                v2.Add(new Vector3(Mathf.Cos(angleRad) * StructureCylinder.RadiusX, StructureCylinder.Height / 2, Mathf.Sin(angleRad) * StructureCylinder.RadiusZ));

                if (i != StructureCylinder.Division - 1)
                {
                    angleRad = 2 * Mathf.PI * (StructureCylinder.CircleAngleStartPos + angleOffsetDeg * (i + 1)) / 360;
                    v2.Add(new Vector3(Mathf.Cos(angleRad) * StructureCylinder.RadiusX, StructureCylinder.Height / 2, Mathf.Sin(angleRad) * StructureCylinder.RadiusZ));
                }
                else
                {
                    //最後のポイントは図形のシェイプポイントになるようにする。
                    angleRad = 2 * Mathf.PI * StructureCylinder.CircleAngleEndPos / 360;
                    v2.Add(new Vector3(Mathf.Cos(angleRad) * StructureCylinder.RadiusX, StructureCylinder.Height / 2, Mathf.Sin(angleRad) * StructureCylinder.RadiusZ));
                }
            }



            #region CylinderBottomVertices

            List<Vector3> v3 = new List<Vector3>();
            Vector3 v3_center = new Vector3(0, -1 * (StructureCylinder.Height / 2), 0);
            // Bottom blocks reuse v1's rim x and z at y = -Height/2, so v1 is built even when the
            // top cap is off. Slots take v1[i+3] then v1[i+2], the start rim then the end rim,
            // which reverses v1's order.
            for (int i = 0; i < v1.Count; i += 4)
            {
                v3.Add(v3_center);
                v3.Add(v3_center);
                v3.Add(new Vector3(v1[i + 3].x, -1 * (StructureCylinder.Height / 2), v1[i + 3].z));
                v3.Add(new Vector3(v1[i + 2].x, -1 * (StructureCylinder.Height / 2), v1[i + 2].z));
            }

            List<Vector3> v4 = new List<Vector3>();
            Vector3 v4_center = new Vector3(0, -1 * (StructureCylinder.Height / 2), 0);
            for (int i = 0; i < v1.Count; i += 4)
            {
                v4.Add(v4_center);
                v4.Add(v4_center);
                v4.Add(new Vector3(v1[i + 2].x, -1 * (StructureCylinder.Height / 2), v1[i + 2].z));
                v4.Add(new Vector3(v1[i + 3].x, -1 * (StructureCylinder.Height / 2), v1[i + 3].z));
            }

            #endregion



            #region CylinderTubeVertices

            List<Vector3> v5 = new List<Vector3>();
            for (int i = 0; i < v1.Count; i += 4)
            {
                // Wall quad corners are top start, top end, bottom end, bottom start, since
                // v3[i+3] is the bottom end rim and v3[i+2] the bottom start rim; this relies on
                // v3 having the same length as v1.
                v5.Add(v1[i + 3]);
                v5.Add(v1[i + 2]);
                v5.Add(v3[i + 3]);
                v5.Add(v3[i + 2]);

            }

            List<Vector3> v6 = new List<Vector3>();
            for (int i = 0; i < v1.Count; i += 4)
            {
                v6.Add(v1[i + 3]);
                v6.Add(v3[i + 2]);
                v6.Add(v3[i + 3]);
                v6.Add(v1[i + 2]);
            }

            #endregion

            // The wall strips are always included; each cap pair is added only when its flag is
            // set, and CreateTriangles and CreateUVs follow the same flags in the same order.
            if (StructureCylinder.IsTopFace)
            {
                vertices.AddRange(v1);
                vertices.AddRange(v2);
            }

            if (StructureCylinder.IsBottomFace)
            {
                vertices.AddRange(v3);
                vertices.AddRange(v4);
            }

            vertices.AddRange(v5);
            vertices.AddRange(v6);
        }

        void CreateUVs()
        {
            // The UV layout splits the texture into thirds: the top cap is a circle of radius 1/6
            // centered at (0.5, 5/6), the bottom cap one at (0.5, 1/6), and the wall fills the
            // band v = 1/3 to 2/3. Each list is built in the same slot order as the matching
            // vertex list.
            uvs.Clear();
            float angleOffsetDeg = (StructureCylinder.CircleAngleEndPos - StructureCylinder.CircleAngleStartPos) / StructureCylinder.Division;

            List<Vector2> v1 = new List<Vector2>();
            float r = 1f / 6;
            Vector2 v1_center = new Vector2(0.5f, 1 - r);

            for (int i = 0; i < StructureCylinder.Division; i++)
            {
                v1.Add(v1_center);
                v1.Add(v1_center);

                float angleRad = 0;
                if (i != StructureCylinder.Division - 1)
                {
                    angleRad = 2 * Mathf.PI * (StructureCylinder.CircleAngleStartPos + angleOffsetDeg * (i + 1)) / 360;
                    v1.Add(new Vector2(v1_center.x + Mathf.Cos(angleRad) * r, v1_center.y + Mathf.Sin(angleRad) * r));
                }
                else
                {
                    angleRad = 2 * Mathf.PI * (StructureCylinder.CircleAngleEndPos) / 360;
                    v1.Add(new Vector2(v1_center.x + Mathf.Cos(angleRad) * r, v1_center.y + Mathf.Sin(angleRad) * r));
                }

                angleRad = 2 * Mathf.PI * (StructureCylinder.CircleAngleStartPos + angleOffsetDeg * i) / 360;
                v1.Add(new Vector2(v1_center.x + Mathf.Cos(angleRad) * r, v1_center.y + Mathf.Sin(angleRad) * r));
            }

            // up 
            List<Vector2> v2 = new List<Vector2>();

            for (int i = 0; i < StructureCylinder.Division; i++)
            {
                v2.Add(v1_center);
                v2.Add(v1_center);

                float angleRad = 0;
                angleRad = 2 * Mathf.PI * (StructureCylinder.CircleAngleStartPos + angleOffsetDeg * i) / 360;
                v2.Add(new Vector2(v1_center.x + Mathf.Cos(angleRad) * r, v1_center.y + Mathf.Sin(angleRad) * r));

                if (i != StructureCylinder.Division - 1)
                {
                    angleRad = 2 * Mathf.PI * (StructureCylinder.CircleAngleStartPos + angleOffsetDeg * (i + 1)) / 360;
                    v2.Add(new Vector2(v1_center.x + Mathf.Cos(angleRad) * r, v1_center.y + Mathf.Sin(angleRad) * r));
                }
                else
                {
                    angleRad = 2 * Mathf.PI * (StructureCylinder.CircleAngleEndPos) / 360;
                    v2.Add(new Vector2(v1_center.x + Mathf.Cos(angleRad) * r, v1_center.y + Mathf.Sin(angleRad) * r));
                }

            }

            if (StructureCylinder.IsTopFace)
            {
                uvs.AddRange(v1);
                uvs.AddRange(v2);
            }

            // bottom 
            List<Vector2> v3 = new List<Vector2>();
            List<Vector2> v4 = new List<Vector2>();
            Vector2 v3_v4_center = new Vector2(0.5f, 0 + r);


            // Bottom UVs mirror the top ones vertically (v becomes 1 - v), so the top center at
            // 5/6 maps to 1/6, the bottom cap's center; they are built from v1 whatever IsTopFace
            // is.
            for (int i = 0; i < v1.Count; i += 4)
            {
                v3.Add(v3_v4_center);
                v3.Add(v3_v4_center);
                v3.Add(new Vector2(v1[i + 3].x, 1 - v1[i + 3].y));
                v3.Add(new Vector2(v1[i + 2].x, 1 - v1[i + 2].y));
            }

            for (int i = 0; i < v1.Count; i += 4)
            {
                v4.Add(v3_v4_center);
                v4.Add(v3_v4_center);
                v4.Add(new Vector2(v1[i + 2].x, 1 - v1[i + 2].y));
                v4.Add(new Vector2(v1[i + 3].x, 1 - v1[i + 3].y));
            }

            if (StructureCylinder.IsBottomFace)
            {
                uvs.AddRange(v3);
                uvs.AddRange(v4);
            }

            List<Vector2> v5 = new List<Vector2>();
            float height = 1f / 3f;
            // Wall u runs evenly from 0 to 1 across slices regardless of the angle range; for
            // example, with Division 4, slice 1 spans u 0.25 to 0.5. V is 2/3 along the top edge
            // and 1/3 along the bottom, in v5's corner order.
            for (int i = 0; i < StructureCylinder.Division; i++)
            {
                v5.Add(new Vector2((float)i / StructureCylinder.Division, 1f / 3 + height));
                v5.Add(new Vector2((float)(i + 1) / StructureCylinder.Division, 1f / 3 + height));
                v5.Add(new Vector2((float)(i + 1) / StructureCylinder.Division, 1f / 3));
                v5.Add(new Vector2((float)i / StructureCylinder.Division, 1f / 3));
            }
            uvs.AddRange(v5);

            float height1 = 1f / 3f;
            List<Vector2> v6 = new List<Vector2>();
            for (int i = 0; i < StructureCylinder.Division; i++)
            {
                // Corner order top(i), bottom(i), bottom(i+1), top(i+1) matches v6's vertices.
                v6.Add(new Vector2((float)i / StructureCylinder.Division, 1f / 3 + height1));
                v6.Add(new Vector2((float)i / StructureCylinder.Division, 1f / 3));
                v6.Add(new Vector2((float)(i + 1) / StructureCylinder.Division, 1f / 3));
                v6.Add(new Vector2((float)(i + 1) / StructureCylinder.Division, 1f / 3 + height1));
            }
            uvs.AddRange(v6);

        }
        public void OnHandleBeforeDrag(RuntimeTool tool, BaseHandle handle)
        {
            // Reference sizes are taken only for the scale tool with a StructureSizeHandle, the
            // same condition OnHandleDrag checks.
            if (tool == RuntimeTool.Scale && handle != null && handle is StructureSizeHandle)
            {
                m_refHeight = StructureCylinder.Height;
                m_refRadiusX = StructureCylinder.RadiusX;
                m_refRadiusZ = StructureCylinder.RadiusZ;
            }
        }
        public void OnHandleEndDrag(RuntimeTool tool, BaseHandle handle)
        {

        }
        public void OnHandleDrag(RuntimeTool tool, BaseHandle handle)
        {
            if (tool == RuntimeTool.Scale && handle != null && handle is StructureSizeHandle)
            {
                StructureSizeHandle _handle = handle as StructureSizeHandle;
                float scaleY = 1;
                float scaleX = 1;
                float scaleZ = 1;

                // X scales RadiusX, Y the Height and Z RadiusZ, while Free scales all three; XY
                // and any other axis leave every factor at 1, which resets the size to the
                // reference.
                switch (_handle.SelectedAxis)
                {
                    case RuntimeHandleAxis.X:
                        scaleX = _handle.Scale.x;
                        break;
                    case RuntimeHandleAxis.Y:
                        scaleY = _handle.Scale.y;
                        break;
                    case RuntimeHandleAxis.Z:
                        scaleZ = _handle.Scale.z;
                        break;
                    case RuntimeHandleAxis.Free:
                        scaleX = _handle.Scale.x;
                        scaleZ = _handle.Scale.z;
                        scaleY = _handle.Scale.y;
                        break;
                    case RuntimeHandleAxis.XY:

                        break;
                }

                // Otherwise the new size is reference × factor, e.g. height 2 × 1.5 = 3. A zero
                // reference, as when no reference was taken, uses the factor itself, minus 1 when
                // it is at least 1: 1.5 gives 0.5, while 0.8 stays 0.8.
                StructureCylinder.Height = m_refHeight != 0 ? m_refHeight * scaleY : scaleY >= 1 ? scaleY - 1 : scaleY; ;
                StructureCylinder.RadiusX = m_refRadiusX != 0 ? m_refRadiusX * scaleX : scaleX >= 1 ? scaleX - 1 : scaleX;
                StructureCylinder.RadiusZ = m_refRadiusZ != 0 ? m_refRadiusZ * scaleZ : scaleZ >= 1 ? scaleZ - 1 : scaleZ;

                // Sizes are bounded by the largest stage dimension: for a 10 × 4 × 6 stage, radii
                // stay within 0.001–5 and height within 0.001–10. The lower bound keeps every size
                // positive.
                float maxSizeXYZ = Mathf.Max(StageEntity.StageSize.X, StageEntity.StageSize.Y, StageEntity.StageSize.Z);
                StructureCylinder.RadiusX = Mathf.Clamp(StructureCylinder.RadiusX, 0.001f, maxSizeXYZ * 0.5f);
                StructureCylinder.RadiusZ = Mathf.Clamp(StructureCylinder.RadiusZ, 0.001f, maxSizeXYZ * 0.5f);
                StructureCylinder.Height = Mathf.Clamp(StructureCylinder.Height, 0.001f, maxSizeXYZ);

                // All three lists are rebuilt in the same order as Create, so the index counts
                // keep matching the vertices.
                CreateVertices();
                CreateUVs();
                CreateTriangles();
            }

        }
    }
}
