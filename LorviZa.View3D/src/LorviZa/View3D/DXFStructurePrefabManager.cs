/*
 * Reads a DXF drawing with netDxf and rebuilds it as Unity objects under a given parent transform.
 * DXFConverter loads the file, sends every top-level entity through ConvertEntity, then calls
 * MergeLineMeshesByLayer. Lines, polylines and splines are queued as segments in two per-layer
 * dictionaries and become one line mesh per layer in that last step. Circles, arcs, ellipses,
 * text, solids and polyface meshes get their own GameObjects at once, while inserts are expanded
 * by ProcessInsert, which feeds transformed copies of block members back into ConvertEntity.
 */
using UnityEngine;
using netDxf;
using System.Collections.Generic;
using System.Linq;
using netDxf.Entities;

using System;
using System.IO;
using Color = UnityEngine.Color;
using Material = UnityEngine.Material;
using Object = System.Object;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;
using Mesh = UnityEngine.Mesh;
using Text = netDxf.Entities.Text;
using Matrix3 = netDxf.Matrix3;

namespace LorviZa.View3D
{
    public class DXFStructurePrefabManager
    {
        private static DXFStructurePrefabManager instance;

        /// <summary>
        /// Created on first access and reused afterwards, so the parent and the pending line queues
        /// are shared by every caller.
        /// </summary>
        public static DXFStructurePrefabManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DXFStructurePrefabManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Set by each DXFConverter call; every object built during that conversion is parented
        /// here.
        /// </summary>
        private Transform parent;
        /// <summary>
        /// Multiplies every converted coordinate, radius and line width; at 1 the DXF units carry
        /// over unchanged.
        /// </summary>
        private float scale = 1f;
        /// <summary>
        /// When true, DXF Y and Z are swapped so a Z-up drawing lies in Unity's XZ plane.
        /// </summary>
        private bool remapAxis = true;
        //Line merge
        private Dictionary<string, List<Vector3>> layerLinePoints = new Dictionary<string, List<Vector3>>();
        /// <summary>
        /// Kept in step with layerLinePoints: a layer key is added to both at once, and each
        /// segment appends two points plus the two indices pointing at them, so a layer's index
        /// list runs 0, 1, 2 … in order. MergeLineMeshesByLayer looks indices up by the point keys
        /// and throws if a key is missing here.
        /// </summary>
        private Dictionary<string, List<int>> layerLineIndices = new Dictionary<string, List<int>>();

        /// <summary>
        /// Clearing first drops segments left from an earlier call. The file read sits outside the
        /// try, so a missing or unreadable file throws to the caller; only a netDxf load failure is
        /// logged and ends the call with nothing built.
        /// </summary>
        public void DXFConverter(string path, Transform parent)
        {
            this.parent = parent;

            layerLinePoints.Clear();
            layerLineIndices.Clear();
            var bytes = File.ReadAllBytes(path);

            Debug.Log("DxfDocument.Load0:"+path);
            DxfDocument doc = null;
            try
            {
                using (MemoryStream stream = new MemoryStream(bytes))
                {
                    doc = DxfDocument.Load(stream);
                    Debug.Log("DxfDocument.Loadend:" + path);
                }
            }
            catch (Exception e)
            {
                Debug.Log("DXFConverterException:"+e.Message);
                return;
            }
            if (doc != null)
            {
                Debug.Log("DxfDocument.Load1:" + Enumerable.Count(doc.Entities.All).ToString());

                foreach (var entity in doc.Entities.All)
                {
                    ConvertEntity(entity);
                }

                // Must run after all entities are converted, since every line on a layer,
                // including those from inserts, ends up in that layer's single mesh.
                MergeLineMeshesByLayer();
            }
        }

        /// <summary>
        /// Types without a case are logged and skipped. Line-like types feed the per-layer queues,
        /// the others build GameObjects, and Insert recurses back here for each block member.
        /// </summary>
        private void ConvertEntity(EntityObject entity)
        {
            switch (entity.Type)
            {
                case EntityType.Line:
                    AddLine((Line)entity);
                    break;
                case EntityType.Circle:
                    AddCircle((Circle)entity);
                    break;
                case EntityType.Arc:
                    AddArc((Arc)entity);
                    break;
                case EntityType.Polyline2D:
                    AddPolyline2D((Polyline2D)entity);
                    break;
                case EntityType.Polyline3D:
                    AddPolyline3D((Polyline3D)entity);
                    break;
                case EntityType.Text:
                    AddText((netDxf.Entities.Text)entity);
                    break;
                case EntityType.Ellipse:
                    AddEllipse((Ellipse)entity);
                    break;
                case EntityType.Spline:
                    AddSpline((Spline)entity);
                    break;
                case EntityType.Solid:
                    AddSolid((Solid)entity);
                    break;
                case EntityType.PolyfaceMesh:
                    AddPolyfaceMesh((PolyfaceMesh)entity);
                    break;
                case EntityType.Insert:
                    AddInsert((Insert)entity);
                    break;
                default:
                    Debug.LogWarning($"Unkonw: {entity.Type}");
                    break;
            }
        }

        /// <summary>
        /// Scales in double precision, then narrows to float. With remapAxis on and scale 1, DXF
        /// (1, 2, 3) becomes Unity (1, 3, 2).
        /// </summary>
        private Vector3 DxfToUnity(netDxf.Vector3 point)
        {
            var point2 = point * scale;
            if (remapAxis)
            {
                return new Vector3((float)point2.X, (float)point2.Z, (float)point2.Y);
            }
            else
            {
                return new Vector3((float)point2.X, (float)point2.Y, (float)point2.Z);
            }
        }

        /// <summary>
        /// ByLayer and ByBlock colours are not resolved through the layer or block and show as
        /// white; other colours use their RGB bytes, so R 255, G 128, B 0 gives about (1, 0.502,
        /// 0).
        /// </summary>
        private Color DxfColorToUnity(AciColor color)
        {
            if (color.IsByLayer || color.IsByBlock)
                return Color.white; // 或默认色
            return new Color(color.R / 255f, color.G / 255f, color.B / 255f);
        }
        // Polyline2D
        private void AddPolyline2D(Polyline2D polyline)
        {
            // Only each vertex's X and Y are read, with Z forced to 0, so every span is a straight
            // segment on the ground plane; closure comes from the IsClosed flag alone.
            var pts = new List<Vector3>();
            foreach (var v in polyline.Vertexes)
            {
                pts.Add(DxfToUnity(new netDxf.Vector3(v.Position.X, v.Position.Y, 0)));
            }

            CreatePolylineObject(pts, polyline.IsClosed, polyline.Color, polyline.Layer.Name);
        }
        /// <summary>
        /// Closure follows the closed flag, or else the first and last points coinciding within
        /// 1e-5 on each axis, after scaling. Fewer than two vertices counts as open.
        /// </summary>
        private bool IsPolyline3DClosed(Polyline3D polyline)
        {
            var verts = polyline.Vertexes;
            if (verts.Count < 2) return false;
            if (polyline.IsClosed) return true;

            var first = DxfToUnity(new netDxf.Vector3(verts[0].X, verts[0].Y, verts[0].Z));
            var last = DxfToUnity(new netDxf.Vector3(verts[verts.Count - 1].X, verts[verts.Count - 1].Y, verts[verts.Count - 1].Z));

            // 判断首尾点是否足够接近
            return Math.Abs(first.x - last.x) < 1e-5 &&
                   Math.Abs(first.y - last.y) < 1e-5 &&
                   Math.Abs(first.z - last.z) < 1e-5;
        }
        // Polyline3D
        private void AddPolyline3D(Polyline3D polyline)
        {
            var pts = new List<Vector3>();
            foreach (var v in polyline.Vertexes)
            {
                pts.Add(DxfToUnity(new netDxf.Vector3(v.X, v.Y, v.Z)));
            }

            CreatePolylineObject(pts, IsPolyline3DClosed(polyline), polyline.Color, polyline.Layer.Name);
        }


        // LINE 实体
        private void AddLine(Line line)
        {
            // Each line appends its own two points and two indices to its layer's queue. If the
            // layer already holds 4 points, this line becomes points 4 and 5 with indices 4 and 5.
            Vector3 start = DxfToUnity(new netDxf.Vector3(line.StartPoint.X, line.StartPoint.Y, line.StartPoint.Z));
            Vector3 end = DxfToUnity(new netDxf.Vector3(line.EndPoint.X, line.EndPoint.Y, line.EndPoint.Z));
            string layerName = line.Layer.Name;
            if (!layerLinePoints.ContainsKey(layerName))
            {
                layerLinePoints[layerName] = new List<Vector3>();
                layerLineIndices[layerName] = new List<int>();
            }
            int offset = layerLinePoints[layerName].Count;
            layerLinePoints[layerName].Add(start);
            layerLinePoints[layerName].Add(end);
            layerLineIndices[layerName].Add(offset);
            layerLineIndices[layerName].Add(offset + 1);
        }


        // CIRCLE 实体
        private void AddCircle(Circle circle)
        {
            // 直接创建圆LineRenderer，不再合并Mesh
            GameObject circleObj = new GameObject($"Circle_{circle.Center.X}_{circle.Center.Y}");
            // The circle gets its own LineRenderer instead of joining the layer mesh. It is traced
            // in the Unity XZ plane at the centre's height, so the entity's normal is not read,
            // and 64 segments take 65 positions because the last repeats the first to close the
            // ring.
            circleObj.transform.SetParent(parent);
            circleObj.transform.localPosition = Vector3.zero;
            LineRenderer lr = circleObj.AddComponent<LineRenderer>();
            lr.startWidth = 0.05f * scale;
            lr.endWidth = 0.05f * scale;
            lr.startColor = DxfColorToUnity(circle.Color);
            lr.endColor = DxfColorToUnity(circle.Color);
            int segments = 64;
            lr.positionCount = segments + 1;
            Vector3 center = DxfToUnity(new netDxf.Vector3(circle.Center.X, circle.Center.Y, circle.Center.Z));
            float radius = (float)circle.Radius * scale;
            for (int i = 0; i <= segments; i++)
            {
                float angle = i * 2f * Mathf.PI / segments;
                float x = center.x + radius * Mathf.Cos(angle);
                float z = center.z + radius * Mathf.Sin(angle);
                lr.SetPosition(i, new Vector3(x, center.y, z));
            }
        }


        // ARC 实体
        private void AddArc(Arc arc)
        {
            // Angles are degrees, counter-clockwise from X; x takes the cosine and z the sine,
            // matching DxfToUnity moving DXF Y into Unity Z.
            GameObject arcObj = new GameObject($"Arc_{arc.StartAngle}_{arc.EndAngle}");
            arcObj.transform.SetParent(parent);
            LineRenderer lr = arcObj.AddComponent<LineRenderer>();
            lr.startWidth = 0.05f * scale;
            lr.endWidth = 0.05f * scale;
            lr.startColor = DxfColorToUnity(arc.Color);
            lr.endColor = DxfColorToUnity(arc.Color);
            Vector3 center = DxfToUnity(new netDxf.Vector3(arc.Center.X, arc.Center.Y, arc.Center.Z));
            float radius = (float)arc.Radius * scale;
            float startAngle = (float)arc.StartAngle;
            float endAngle = (float)arc.EndAngle;
            float angleRange = endAngle - startAngle;
            // An end angle below the start wraps through 0: start 350 and end 10 give a range of
            // 20.
            if (angleRange < 0) angleRange += 360f;
            // About 32 segments per full turn, at least 8: a 180-degree arc gets 16 segments and
            // 17 points, while 20 degrees gives ceil(1.78) = 2, raised to 8.
            int segments = Mathf.Max(8, Mathf.CeilToInt(32 * angleRange / 360f));
            lr.positionCount = segments + 1;
            for (int i = 0; i <= segments; i++)
            {
                float t = (float)i / segments;
                float angle = (startAngle + t * angleRange) * Mathf.Deg2Rad;
                float x = center.x + radius * Mathf.Cos(angle);
                float z = center.z + radius * Mathf.Sin(angle);
                lr.SetPosition(i, new Vector3(x, center.y, z));
            }
        }


        /// <summary>
        /// Queues a point list into the layer's batch as separate segments, so each inner point is
        /// stored twice. Fewer than two points add nothing. The closing segment needs three or more
        /// points, since with two it would repeat the only segment; four closed points give four
        /// segments and eight queued points.
        /// </summary>
        private void CreatePolylineObject(List<Vector3> points, bool closed, netDxf.AciColor color, string layerName)
        {
            if (points.Count < 2) return;
            for (int i = 0; i < points.Count - 1; i++)
            {
                if (!layerLinePoints.ContainsKey(layerName))
                {
                    layerLinePoints[layerName] = new List<Vector3>();
                    layerLineIndices[layerName] = new List<int>();
                }
                int offset = layerLinePoints[layerName].Count;
                layerLinePoints[layerName].Add(points[i]);
                layerLinePoints[layerName].Add(points[i + 1]);
                layerLineIndices[layerName].Add(offset);
                layerLineIndices[layerName].Add(offset + 1);
            }
            if (closed && points.Count > 2)
            {
                int offset = layerLinePoints[layerName].Count;
                layerLinePoints[layerName].Add(points[points.Count - 1]);
                layerLinePoints[layerName].Add(points[0]);
                layerLineIndices[layerName].Add(offset);
                layerLineIndices[layerName].Add(offset + 1);
            }
        }


        // TEXT 实体
        private void AddText(Text text)
        {
            // The object is named after the text and placed by world position, not local. Font
            // size is ten times the DXF height, rounded: height 2.5 gives 25 at character size
            // 0.1.
            GameObject textObj = new GameObject("Text_" + text.Value);
            textObj.transform.SetParent(parent);

            TextMesh textMesh = textObj.AddComponent<TextMesh>();
            textMesh.text = text.Value;
            textMesh.color = DxfColorToUnity(text.Color);
            textMesh.fontSize = Mathf.RoundToInt((float)text.Height * 10);
            textMesh.characterSize = 0.1f;
            textMesh.anchor = TextAnchor.MiddleLeft;

            Vector3 pos = DxfToUnity(new netDxf.Vector3(text.Position.X, text.Position.Y, text.Position.Z));
            textObj.transform.position = pos;

            // 如果需要设置文本旋转
            if (text.Rotation != 0)
            {
                // Negated because a positive Unity Y rotation turns clockwise seen from above,
                // while DXF angles run counter-clockwise.
                textObj.transform.rotation = Quaternion.Euler(0, (float)-text.Rotation, 0);
            }
        }

        // ELLIPSE 实体
        private void AddEllipse(Ellipse ellipse)
        {
            // Only the centre and axis lengths are read: both axes are halved into semi-axes, the
            // major lies along Unity X and the minor along Z, and the curve is always a full
            // 64-segment loop.
            GameObject ellipseObj = new GameObject("Ellipse");
            ellipseObj.transform.SetParent(parent);
            LineRenderer lr = ellipseObj.AddComponent<LineRenderer>();
            lr.startWidth = 0.05f * scale;
            lr.endWidth = 0.05f * scale;
            lr.startColor = DxfColorToUnity(ellipse.Color);
            lr.endColor = DxfColorToUnity(ellipse.Color);

            Vector3 center = DxfToUnity(new netDxf.Vector3(ellipse.Center.X, ellipse.Center.Y, ellipse.Center.Z));
            float majorAxis = (float)ellipse.MajorAxis * 0.5f * scale;
            float minorAxis = (float)ellipse.MinorAxis * 0.5f * scale;

            int segments = 64;
            lr.positionCount = segments + 1;

            for (int i = 0; i <= segments; i++)
            {
                float angle = i * 2f * Mathf.PI / segments;
                float x = center.x + majorAxis * Mathf.Cos(angle);
                float z = center.z + minorAxis * Mathf.Sin(angle);
                lr.SetPosition(i, new Vector3(x, center.y, z));
            }
        }

        // SPLINE 实体
        private void AddSpline(Spline spline)
        {
            // netDxf samples the curve into 60 vertices, which are queued like
            // CreatePolylineObject does, with a closing segment only when the spline is closed and
            // has more than two points.
            var polygonalVertexes = spline.PolygonalVertexes(60);
            var points = new List<Vector3>();
            foreach (var v in polygonalVertexes)
            {
                points.Add(DxfToUnity(new netDxf.Vector3(v.X, v.Y, v.Z)));
            }
            if (points.Count < 2) return;
            string layerName = spline.Layer.Name;
            if (!layerLinePoints.ContainsKey(layerName))
            {
                layerLinePoints[layerName] = new List<Vector3>();
                layerLineIndices[layerName] = new List<int>();
            }
            for (int i = 0; i < points.Count - 1; i++)
            {
                int offset = layerLinePoints[layerName].Count;
                layerLinePoints[layerName].Add(points[i]);
                layerLinePoints[layerName].Add(points[i + 1]);
                layerLineIndices[layerName].Add(offset);
                layerLineIndices[layerName].Add(offset + 1);
            }
            if (spline.IsClosed && points.Count > 2)
            {
                int offset = layerLinePoints[layerName].Count;
                layerLinePoints[layerName].Add(points[points.Count - 1]);
                layerLinePoints[layerName].Add(points[0]);
                layerLineIndices[layerName].Add(offset);
                layerLineIndices[layerName].Add(offset + 1);
            }
        }

        // SOLID 实体
        private void AddSolid(Solid solid)
        {
            // Every corner gets Z 0, so the solid lies flat on the ground plane.
            var p1 = DxfToUnity(new netDxf.Vector3(solid.FirstVertex.X, solid.FirstVertex.Y, 0));
            var p2 = DxfToUnity(new netDxf.Vector3(solid.SecondVertex.X, solid.SecondVertex.Y, 0));
            var p3 = DxfToUnity(new netDxf.Vector3(solid.ThirdVertex.X, solid.ThirdVertex.Y, 0));
            var p4 = DxfToUnity(new netDxf.Vector3(solid.FourthVertex.X, solid.FourthVertex.Y, 0));

            Mesh mesh = new Mesh();
            List<Vector3> vertices = new List<Vector3> { p1, p2, p3 };
            List<int> indices = new List<int> { 0, 1, 2 };

            // A triangular SOLID repeats its third vertex as the fourth, so a single triangle is
            // enough. Otherwise the corners are in zigzag order and the quad is split along the
            // 1–2 diagonal.
            if (p4 != p3)
            {
                // Reached only when p4 differs from p3 under Unity's approximate Vector3
                // comparison, so a fourth corner within about 1e-5 of the third still yields one
                // triangle.
                vertices.Add(p4);
                indices.AddRange(new int[] { 1, 3, 2 });
            }

            mesh.vertices = vertices.ToArray();
            mesh.triangles = indices.ToArray();
            mesh.RecalculateNormals();

            GameObject solidObj = new GameObject("Solid");
            solidObj.transform.SetParent(parent);
            solidObj.AddComponent<MeshFilter>().mesh = mesh;
            solidObj.AddComponent<MeshRenderer>();
        }

        // POLYFACE MESH 实体
        private void AddPolyfaceMesh(PolyfaceMesh mesh)
        {
            string layerName = mesh.Layer.Name;
            var vertices = new List<Vector3>();
            foreach (var v in mesh.Vertexes)
            {
                var unityVertex = DxfToUnity(v);
                vertices.Add(unityVertex);
            }
            if (vertices.Count == 0) return;
            var triangles = new List<int>();
            var colors = new List<Color>();

            foreach (var face in mesh.Faces)
            {
                var idx = face.VertexIndexes;
                if (idx.Length < 3) continue;

                // DXF face indices are 1-based and a negative sign marks a hidden edge, so the
                // sign is dropped and one subtracted: entry -3 refers to vertex 2.
                int i0 = System.Math.Abs(idx[0]) - 1;
                int i1 = System.Math.Abs(idx[1]) - 1;
                int i2 = System.Math.Abs(idx[2]) - 1;

                // 检查索引有效性
                if (i0 < 0 || i0 >= vertices.Count || i1 < 0 || i1 >= vertices.Count || i2 < 0 || i2 >= vertices.Count)
                    continue;

                // Triangles pass straight through; a quad is split along its 0–2 diagonal into
                // (0,1,2) and (0,2,3) and dropped whole if its fourth index is out of range. Faces
                // with more than four indices add nothing.
                if (idx.Length == 3)
                {
                    triangles.Add(i0); triangles.Add(i1); triangles.Add(i2);
                }
                else if (idx.Length == 4)
                {
                    int i3 = System.Math.Abs(idx[3]) - 1;
                    if (i3 >= 0 && i3 < vertices.Count)
                    {
                        triangles.Add(i0); triangles.Add(i1); triangles.Add(i2);
                        triangles.Add(i0); triangles.Add(i2); triangles.Add(i3);
                    }
                }
            }

            if (triangles.Count == 0) return;

            Mesh unityMesh = new Mesh();
            unityMesh.name = "PolyfaceMesh_" + layerName;
            unityMesh.vertices = vertices.ToArray();
            unityMesh.triangles = triangles.ToArray();
            unityMesh.RecalculateNormals();
            unityMesh.RecalculateBounds();

            GameObject meshObj = new GameObject("PolyfaceMesh_" + layerName);
            meshObj.transform.SetParent(parent);
            meshObj.transform.localPosition = Vector3.zero;
            meshObj.AddComponent<MeshFilter>().mesh = unityMesh;
            meshObj.AddComponent<MeshRenderer>();
        }

        // INSERT 实体（块引用）
        private void AddInsert(Insert insert)
        {
            ProcessInsert(insert);
        }
        /// <summary>
        /// 按图层批量渲染所有收集到的线段
        /// </summary>
        private void MergeLineMeshesByLayer()
        {
            // Each non-empty layer becomes one GameObject named Layer_ plus the layer name; both
            // queues are emptied afterwards.
            foreach (var layerPair in layerLinePoints)
            {
                string layerName = layerPair.Key;
                var points = layerPair.Value;
                var indices = layerLineIndices[layerName];
                if (points.Count == 0) continue;

                Mesh mesh = new Mesh();
                // Set before assigning vertices, because two points per segment pass the 16-bit
                // limit of 65,535 vertices at 32,768 segments and such vertex counts are rejected
                // under the default format.
                mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                mesh.vertices = points.ToArray();

                // 设置为 Line 类型
                mesh.SetIndices(indices.ToArray(), MeshTopology.Lines, 0);
                mesh.RecalculateBounds();

                GameObject obj = new GameObject("Layer_" + layerName);
                obj.transform.SetParent(parent);
                obj.transform.localPosition = Vector3.zero;
                MeshFilter mf = obj.AddComponent<MeshFilter>();
                mf.mesh = mesh;
                MeshRenderer mr = obj.AddComponent<MeshRenderer>();
            }
            layerLinePoints.Clear();
            layerLineIndices.Clear();
        }

        /// <summary>
        /// 处理Insert实体（块引用），支持嵌套
        /// </summary>
        /// <param name="insert">插入实体</param>
        /// <param name="parentOffset">父级累积偏移</param>
        /// <param name="parentRotation">父级累积旋转</param>
        /// <param name="parentScale">父级累积缩放</param>
        private void ProcessInsert(Insert insert,
            Vector3? parentOffset = null,
            float? parentRotation = null,
            Vector3? parentScale = null)
        {
            // 1. 计算当前Insert的相对变换
            Vector3 insertPosition = new Vector3((float)insert.Position.X, (float)insert.Position.Y, (float)insert.Position.Z);
            // Kept in raw DXF coordinates, not through DxfToUnity, because block members are
            // transformed in DXF space and only converted when they reach ConvertEntity. Rotation
            // is degrees about DXF Z.
            float insertRotation = (float)insert.Rotation;
            Vector3 insertScale = new Vector3((float)insert.Scale.X, (float)insert.Scale.Y, (float)insert.Scale.Z);

            // 2. 与父级变换累积
            if (parentOffset.HasValue)
                insertPosition += parentOffset.Value;
            // Nested values accumulate per component: offsets add, rotations add, scales multiply
            // per axis, so parent scale (2,2,1) and own scale (3,1,1) give (6,2,1).
            if (parentRotation.HasValue)
                insertRotation += parentRotation.Value;
            if (parentScale.HasValue)
                insertScale = Vector3.Scale(insertScale, parentScale.Value);

            var block = insert.Block; // 获取块定义
            // With no block definition the insert draws nothing.
            if (block == null) return;


            // 3. 创建累积后的变换矩阵
            var rotationMatrix = netDxf.Matrix3.RotationZ(insertRotation * Math.PI / 180);
            var scaleMatrix = netDxf.Matrix3.Scale(insertScale.x, insertScale.y, insertScale.z);
            // Rotation times scale, so a point is scaled first and then turned about the origin;
            // the insert position is applied afterwards as a separate translation.
            var combinedMatrix = rotationMatrix * scaleMatrix;

            // 4. 处理块内所有实体（递归+变换）
            foreach (var entity in block.Entities)
            {
                if (entity.Type == EntityType.Insert)
                {
                    // 递归处理嵌套Insert，传递当前累积变换
                    ProcessInsert((Insert)entity, insertPosition, insertRotation, insertScale);
                }
                else
                {
                    // The member is cloned because TransformBy changes the entity it is called on;
                    // transforming the block's own entity would move it again for every later
                    // insert of the same block. The clone's lines join the queue of the member's
                    // own layer.
                    var transformedEntity = (EntityObject)entity.Clone();
                    // 应用变换矩阵
                    transformedEntity.TransformBy(combinedMatrix, netDxf.Vector3.Zero);
                    // 应用位置偏移
                    transformedEntity.TransformBy(netDxf.Matrix3.Identity, new netDxf.Vector3(insertPosition.x, insertPosition.y, insertPosition.z));
                    // 转换为Unity对象
                    ConvertEntity(transformedEntity);
                }
            }

        }
    }
}
