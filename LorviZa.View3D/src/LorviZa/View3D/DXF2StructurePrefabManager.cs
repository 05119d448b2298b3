/*
 * Reads a DXF file through ACadSharp and builds Unity GameObjects for its entities under a
 * caller-given parent. DXFConverter loads the document and passes each entity to ConvertEntity,
 * which dispatches on the entity type. Lines, polylines and splines only append segments to
 * per-layer point and index lists, while circles, arcs, ellipses, text, solids and polyface meshes
 * each become their own GameObject at once. Inserts are expanded by ProcessInsert, which
 * transforms clones of block entities and feeds them back to ConvertEntity. MergeLineMeshesByLayer
 * then turns each layer's gathered segments into one line mesh, so it must run after every entity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;
using ACadSharp.Entities;
using ACadSharp.IO;
using ACadSharp.Tables;

namespace LorviZa.View3D
{
    public class DXF2StructurePrefabManager
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards, so every call to
        /// DXFConverter shares the same layer dictionaries, parent field and cached material.
        /// </summary>
        private static DXF2StructurePrefabManager instance;
        public static DXF2StructurePrefabManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DXF2StructurePrefabManager();
                }
                
                return instance;
            }
        }

        /// <summary>
        /// Multiplies every DXF coordinate in DxfToUnity and also scales line widths and text size;
        /// nothing in this class assigns it, so it stays 1.
        /// </summary>
        private float scale = 1f;
        /// <summary>
        /// When true, DXF (x, y, z) becomes Unity (x, z, y), laying the drawing on Unity's
        /// horizontal XZ plane; for example DXF (3, 4, 5) maps to (3, 5, 4). AddCircle, AddArc and
        /// AddEllipse build their loops in XZ from the converted center either way.
        /// </summary>
        private bool remapAxis = true;

        private Transform parent;
        /// <summary>
        /// Created lazily by EnsureMaterial and assigned only to polyface mesh renderers.
        /// </summary>
        private Material lineMaterial; // Draw DXF.

        /// <summary>
        /// Both dictionaries are keyed by layer name and grow in step: every segment appends its
        /// two endpoints here and, in layerLineIndices, the two indices those endpoints landed at.
        /// Each adder creates both entries for a new layer together, so MergeLineMeshesByLayer can
        /// look up the index list for any key found here.
        /// </summary>
        private Dictionary<string, List<Vector3>> layerLinePoints = new Dictionary<string, List<Vector3>>();
        private Dictionary<string, List<int>> layerLineIndices = new Dictionary<string, List<int>>();

        /// <summary>
        /// Stores parent for every later adder, then empties the layer buffers so segments left
        /// from an earlier run are not merged again. The whole file is read into memory before
        /// parsing.
        /// </summary>
        public void DXFConverter(string path, Transform parent)
        {
            this.parent = parent;

            layerLinePoints.Clear();
            layerLineIndices.Clear();

            // This read sits outside the try block, so a missing or unreadable file throws to the
            // caller, while a parse failure below is only logged and returns before any entity is
            // built.
            byte[] fileBytes = File.ReadAllBytes(path);
            Debug.Log("DxfDocument.Load0:" + path);
            ACadSharp.CadDocument doc = null;
            try
            {
                using (MemoryStream stream = new MemoryStream(fileBytes))
                {
                    doc = DxfReader.Read(stream);
                    Debug.Log("DxfDocument.Loadend:" + path);
                }
            }
            catch (Exception e)
            {
                Debug.Log("DXFConverterException:" + e.Message);
                return;
            }

            if (doc != null)
            {
                Debug.Log("DxfDocument.Load1:" + doc.Entities.Count().ToString());

                foreach (var entity in doc.Entities)
                {
                    ConvertEntity(entity);
                }

                // Must follow the loop: segments from every entity, including those expanded from
                // inserts, are gathered first and turned into one mesh per layer here.
                MergeLineMeshesByLayer();
            }
        }

        /// <summary>
        /// Called both for top-level entities and for transformed clones coming out of
        /// ProcessInsert. Each listed type goes to its adder; any other entity type only logs a
        /// warning and draws nothing.
        /// </summary>
        private void ConvertEntity(ACadSharp.Entities.Entity entity)
        {
           
            switch (entity)
            {
                case ACadSharp.Entities.Arc arc:
                    AddArc(arc);
                    break;

                case ACadSharp.Entities.Line line:
                    AddLine(line);
                    break;

                case ACadSharp.Entities.Circle circle:
                    AddCircle(circle);
                    break;

                case ACadSharp.Entities.Polyline2D polyline2d:
                    AddPolyline2D(polyline2d);
                    break;

                case ACadSharp.Entities.Polyline3D polyline3d:
                    AddPolyline3D(polyline3d);
                    break;

                case ACadSharp.Entities.MText mtext:
                    AddText(mtext);
                    break;

                case ACadSharp.Entities.Ellipse ellipse:
                    AddEllipse(ellipse);
                    break;

                case ACadSharp.Entities.Spline spline:
                    AddSpline(spline);
                    break;

                case ACadSharp.Entities.Solid solid:
                    AddSolid(solid);
                    break;

                case ACadSharp.Entities.PolyfaceMesh polyfaceMesh:
                    AddPolyfaceMesh(polyfaceMesh);
                    break;

                case ACadSharp.Entities.Insert insert:
                    AddInsert(insert);
                    break;

                default:
                    Debug.LogWarning(string.Format("Unkonw: {0}",entity));
                    break;
            }

        }

        #region Coordinate transformation
        /// <summary>
        /// Vertex2D overload: only the X and Y of the location are used, and Z is set to 0 before
        /// the optional axis swap.
        /// </summary>
        private Vector3 DxfToUnity(Vertex2D point)
        {
            double x = point.Location.X * scale;
            double y = point.Location.Y * scale;
            double z = 0;

            return remapAxis ? new Vector3((float)x, (float)z, (float)y) : new Vector3((float)x, (float)y, (float)z);
        }

        private Vector3 DxfToUnity(Vertex3D point)
        {
            double x = point.Location.X * scale;
            double y = point.Location.Y * scale;
            double z = point.Location.Z * scale;

            return remapAxis ? new Vector3((float)x, (float)z, (float)y) : new Vector3((float)x, (float)y, (float)z);
        }

        /// <summary>
        /// Same mapping for raw XYZ values such as line endpoints, centers and corners; for example
        /// with scale 2 and remapAxis on, (1, 2, 3) becomes (2, 6, 4).
        /// </summary>
        private Vector3 DxfToUnity(CSMath.XYZ point)
        {
            double x = point.X * scale;
            double y = point.Y * scale;
            double z = point.Z * scale;
            return remapAxis ? new Vector3((float)x, (float)z, (float)y) : new Vector3((float)x, (float)y, (float)z);
        }

        /// <summary>
        /// ByLayer and ByBlock colors are not looked up through the layer or block; they fall back
        /// to white. Other colors divide each 0 to 255 channel by 255, so R 255 becomes 1.
        /// </summary>
        private Color DxfColorToUnity(ACadSharp.Color color)
        {
            if (color.IsByLayer || color.IsByBlock)
            {
                return Color.white;
            }
            return new Color(color.R / 255f, color.G / 255f, color.B / 255f);
        }

        #endregion

        #region 繪圖元素

        private void AddPolyline2D(ACadSharp.Entities.Polyline2D polyline)
        {
            // Only vertex locations are read, so every span between vertices is drawn straight;
            // the IsClosed flag decides whether a last-to-first segment is added.
            List<Vector3> points = new List<Vector3>();
            foreach (var vertex in polyline.Vertices)
            {
                points.Add(DxfToUnity(vertex));
            }

            CreatePolylineObject(points, polyline.IsClosed, polyline.Color, polyline.Layer.Name);
        }

        /// <summary>
        /// Judge Polyline3D IsClosed.
        /// A Polyline3D counts as closed when its first Vertex coordinates equal the last Vertex coordinates.
        /// </summary>
        private bool IsPolyline3DClosed(ACadSharp.Entities.Polyline3D polyline)
        {
            // Both ends are compared after DxfToUnity, so the 1e-5 tolerance applies per axis in
            // scaled Unity units.
            var vertices = polyline.Vertices;
            if (vertices.Count < 2)
            {
                return false;
            }
            Vector3 first = DxfToUnity(vertices[0]);
            Vector3 last = DxfToUnity(vertices[vertices.Count - 1]);
            return Math.Abs(first.x - last.x) < 1e-5 && Math.Abs(first.y - last.y) < 1e-5 && Math.Abs(first.z - last.z) < 1e-5;
        }

        private void AddPolyline3D(ACadSharp.Entities.Polyline3D polyline)
        {
            List<Vector3> points = new List<Vector3>();
            foreach (var vertex in polyline.Vertices)
            {
                points.Add(DxfToUnity(vertex));
            }

            // Closure here comes from the vertex comparison above rather than from a flag on the
            // entity.
            CreatePolylineObject(points, IsPolyline3DClosed(polyline), polyline.Color, polyline.Layer.Name);
        }

        /// <summary>
        /// A line adds one segment to its layer's buffer without creating a GameObject; if the
        /// layer already holds 6 points, the endpoints go to slots 6 and 7 and the indices 6 and 7
        /// are appended.
        /// </summary>
        private void AddLine(ACadSharp.Entities.Line line)
        {
            Vector3 startPoint = DxfToUnity(line.StartPoint);
            Vector3 endPoint = DxfToUnity(line.EndPoint);

            string layerName = line.Layer.Name;

            if (!layerLinePoints.ContainsKey(layerName))
            {
                layerLinePoints[layerName] = new List<Vector3>();
                layerLineIndices[layerName] = new List<int>();
            }

            int start = layerLinePoints[layerName].Count;
            layerLinePoints[layerName].Add(startPoint);
            layerLinePoints[layerName].Add(endPoint);

            layerLineIndices[layerName].Add(start);
            layerLineIndices[layerName].Add(start + 1);
        }

        private void AddCircle(ACadSharp.Entities.Circle circle)
        {
            // Each circle is its own GameObject, named from the raw DXF center rather than the
            // converted one.
            GameObject circleObj = new GameObject(string.Format("Circle_{0}_{1}", circle.Center.X, circle.Center.Y));
            circleObj.transform.SetParent(parent);
            circleObj.transform.localPosition = Vector3.zero;

            LineRenderer lr = circleObj.AddComponent<LineRenderer>();
            lr.startWidth = 0.05f * scale;
            lr.endWidth = 0.05f * scale;
            lr.startColor = DxfColorToUnity(circle.Color);
            lr.endColor = DxfColorToUnity(circle.Color);

            int segments = 64;
            // 65 positions for 64 segments: the last sample at angle 2π lands on the first, which
            // closes the loop.
            lr.positionCount = segments + 1;

            Vector3 center = DxfToUnity(circle.Center);
            float radius = (float)circle.Radius * scale;
            
            for (int i = 0; i <= segments; i++)
            {
                float angle = (float)(2 * Mathf.PI * i / segments);
                float x = center.x + radius * Mathf.Cos(angle);
                float z = center.z + radius * Mathf.Sin(angle);
                // The circle is drawn in the XZ plane at the converted center's height, with the
                // scaled radius.
                lr.SetPosition(i, new Vector3(x, center.y, z));
            }
        }

        private void AddArc(ACadSharp.Entities.Arc arc)
        {
            // The angles are used as radians directly by Mathf.Cos and Mathf.Sin below.
            float startAngle = (float)arc.StartAngle;
            float endAngle = (float)arc.EndAngle;

            // A span that is zero or negative wraps by a full turn, so an arc crossing angle 0
            // works: start 5.5 and end 0.5 give -5.0 + 6.283 = 1.283 radians. A result still below
            // 1e-6 is treated as a full circle.
            float totalAngle = endAngle - startAngle;
            if (totalAngle <= 0) totalAngle += 2 * Mathf.PI;
            if (totalAngle < 0.000001f) totalAngle = 2 * Mathf.PI;

            float radius = (float)arc.Radius * scale;
            // About one segment per 0.1 drawing units of arc length, since scale cancels out,
            // clamped to 8 through 128. Example: radius 2 over π radians gives 2 × 3.1416 / 0.1 =
            // 62.8, rounded up to 63 segments.
            int segments = Mathf.Clamp(Mathf.CeilToInt((radius * totalAngle) / (0.1f * scale)), 8, 128);

            GameObject arcObj = new GameObject($"Arc_{arc.Handle}");
            arcObj.transform.SetParent(parent);
            arcObj.transform.localPosition = Vector3.zero;

            LineRenderer lr = arcObj.AddComponent<LineRenderer>();
            lr.startWidth = lr.endWidth = 0.05f * scale;
            lr.startColor = lr.endColor = DxfColorToUnity(arc.Color);
            lr.positionCount = segments + 1;
            // Positions are local to arcObj, which sits at the parent's local origin, so the arc
            // follows the parent transform.
            lr.useWorldSpace = false;

            Vector3 center = DxfToUnity(arc.Center);
            for (int i = 0; i <= segments; i++)
            {
                float t = (float)i / segments;
                float angle = startAngle + totalAngle * t;

                float x = center.x + radius * Mathf.Cos(angle);
                float z = center.z + radius * Mathf.Sin(angle); 

                lr.SetPosition(i, new Vector3(x, center.y, z));
            }
        }


        // 幾何
        private void CreatePolylineObject(List<Vector3> points, bool closed, ACadSharp.Color color, string layerName)
        {
            // Fewer than two points gives no segment. Each consecutive pair is appended as its own
            // two points, so shared vertices are stored twice: n points give n − 1 segments and
            // 2(n − 1) stored points.
            if (points.Count < 2) return;

            for (int i = 0; i < points.Count - 1; i++)
            {
                if (!layerLinePoints.ContainsKey(layerName))
                {
                    layerLinePoints[layerName] = new List<Vector3>();
                    layerLineIndices[layerName] = new List<int>();
                }

                int start = layerLinePoints[layerName].Count;
                layerLinePoints[layerName].Add(points[i]);
                layerLinePoints[layerName].Add(points[i + 1]);

                layerLineIndices[layerName].Add(start);
                layerLineIndices[layerName].Add(start + 1);
            }

            // The closing segment needs more than two points, so a closed two-point polyline is
            // not drawn back over its single segment.
            if (closed && points.Count > 2)
            {
                int start = layerLinePoints[layerName].Count;
                layerLinePoints[layerName].Add(points[points.Count - 1]);
                layerLinePoints[layerName].Add(points[0]);
                layerLineIndices[layerName].Add(start);
                layerLineIndices[layerName].Add(start + 1);
            }
        }

        private void AddText(ACadSharp.Entities.MText text)
        {
            // Whitespace-only text is skipped, and so is text that is empty once the formatting
            // codes are removed.
            string content = text.Value;
            if (string.IsNullOrWhiteSpace(content))
            {
                return;
            }
 
            string cleanedText = StripMTextFormatting(content);
            if (string.IsNullOrEmpty(cleanedText))
            {
                return;
            }
            Vector3 pos = DxfToUnity(text.InsertPoint);
            // The library gives the angle in radians; Quaternion.Euler takes degrees.
            float rotation = (float)text.Rotation * Mathf.Rad2Deg;
 
            GameObject textObj = new GameObject($"MText_{text.Handle}");
            textObj.transform.SetParent(parent);
            textObj.transform.localPosition = pos;
            // With remapAxis the DXF plane lies in Unity XZ, and a positive Unity Y rotation turns
            // +X toward −Z, so the angle is negated to keep DXF's counterclockwise sense toward
            // +Z; without the remap it turns about Z as in the drawing.
            textObj.transform.localRotation = remapAxis ? Quaternion.Euler(0, -rotation, 0) : Quaternion.Euler(0, 0, rotation);
 
            TextMesh tm = textObj.AddComponent<TextMesh>();
            tm.text = cleanedText;
            // Font size follows text height times 10 times scale but never drops below 12: height
            // 2.5 gives 25, while height 0.5 gives 5 and is raised to 12.
            tm.fontSize = Mathf.Max(12, Mathf.RoundToInt((float)text.Height * 10 * scale));
            tm.characterSize = 0.1f * scale;
            tm.anchor = TextAnchor.UpperLeft;
            tm.alignment = TextAlignment.Left;
            tm.color = DxfColorToUnity(text.Color);
 
            MeshRenderer mr = textObj.GetComponent<MeshRenderer>();
        }

        private void AddEllipse(ACadSharp.Entities.Ellipse ellipse)
        {
            // Only the center and the two axis values are read; the loop always runs a full 0 to
            // 2π with the major value along X and the minor value along Z.
            GameObject ellipseObj = new GameObject("Ellipse");
            ellipseObj.transform.SetParent(parent);

            LineRenderer lr = ellipseObj.AddComponent<LineRenderer>();
            lr.startWidth = 0.05f * scale;
            lr.endWidth = 0.05f * scale;
            lr.startColor = DxfColorToUnity(ellipse.Color);
            lr.endColor = DxfColorToUnity(ellipse.Color);

            Vector3 center = DxfToUnity(ellipse.Center);

            float majorRadius = (float)ellipse.MajorAxis * scale;
            float minorRadius = (float)ellipse.MinorAxis * scale;

            int segments = 64;
            lr.positionCount = segments + 1;

            for (int i = 0; i <= segments; i++)
            {
                float angle = (float)(2 * Mathf.PI * i / segments);
                float x = center.x + majorRadius * Mathf.Cos(angle);
                float z = center.z + minorRadius * Mathf.Sin(angle); 
                lr.SetPosition(i, new Vector3(x, center.y, z));
            }
        }

        // Spline
        private void AddSpline(ACadSharp.Entities.Spline spline)
        {
            List<Vector3> points = new List<Vector3>();
 
            // Fit points, when at least two exist, are used as they are and joined by straight
            // segments.
            if (spline.FitPoints != null && spline.FitPoints.Count >= 2)
            {
                foreach (var point in spline.FitPoints)
                    points.Add(DxfToUnity(new CSMath.XYZ(point.X, point.Y, point.Z)));
            }
            else if (spline.ControlPoints != null && spline.ControlPoints.Count >= 2)
            {
                // Control points are sampled instead: 8 steps per control point, at least 64. With
                // 10 control points that is 80 steps and 81 points, each produced by
                // EvaluateSplinePoint.
                int segments = Math.Max(64, spline.ControlPoints.Count * 8);
                for (int i = 0; i <= segments; i++)
                {
                    double t = (double)i / segments;
                    var point = EvaluateSplinePoint(spline, t);
                    points.Add(DxfToUnity(point));
                }
            }
            else
            {
                Debug.LogWarning($"[DXF] Spline (Handle:{spline.Handle}) has no valid points, skipped.");
                return;
            }
 
            if (points.Count < 2) return;
 
            // 依圖層把線段做成 Line Mesh
            string layerName = spline.Layer?.Name ?? "Default";
 
            // An entity without a layer is gathered under the layer name Default.
            if (!layerLinePoints.ContainsKey(layerName))
            {
                layerLinePoints[layerName] = new List<Vector3>();
                layerLineIndices[layerName] = new List<int>();
            }
 
            // Same segment layout as CreatePolylineObject: two new points and two indices per
            // pair, and below that a closing segment only when the spline is closed and has more
            // than two points.
            for (int i = 0; i < points.Count - 1; i++)
            {
                int start = layerLinePoints[layerName].Count;
                layerLinePoints[layerName].Add(points[i]);
                layerLinePoints[layerName].Add(points[i + 1]);
                layerLineIndices[layerName].Add(start);
                layerLineIndices[layerName].Add(start + 1);
            }
 
            // 如果 Spline 是封閉的,首尾相連
            if (spline.IsClosed && points.Count > 2)
            {
                int start = layerLinePoints[layerName].Count;
                layerLinePoints[layerName].Add(points[points.Count - 1]);
                layerLinePoints[layerName].Add(points[0]);
                layerLineIndices[layerName].Add(start);
                layerLineIndices[layerName].Add(start + 1);
            }
        }

        // solid fill
        private void AddSolid(ACadSharp.Entities.Solid solid)
        {
            // 簡易 Mesh
            string layerName = solid.Layer?.Name ?? "Default";

            // Each corner is converted separately, and the mesh is built directly in the parent's
            // local space.
            Vector3 p1 = DxfToUnity(solid.FirstCorner);
            Vector3 p2 = DxfToUnity(solid.SecondCorner);
            Vector3 p3 = DxfToUnity(solid.ThirdCorner);
            Vector3 p4 = DxfToUnity(solid.FourthCorner);
            // The fourth corner counts as separate only when it lies more than 1e-6 from the third
            // after conversion; otherwise the solid is a single triangle.
            bool isQuad = Vector3.Distance(p3, p4) > 1e-6f;

            var vertices = new List<Vector3> { p1, p2, p3 };
            var triangles = new List<int> { 0, 1, 2 };

            if (isQuad)
            {
                vertices.Add(p4);
                // The quad is split along the diagonal from corner one to corner three, as
                // triangles 0-1-2 and 0-2-3.
                triangles.AddRange(new[] { 0, 2, 3 });
            }

            var mesh = new Mesh
            {
                name = $"Solid_{solid.Handle}",
                vertices = vertices.ToArray(),
                triangles = triangles.ToArray()
            };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            GameObject fillObj = new GameObject($"Solid_{layerName}_{solid.Handle}");
            fillObj.transform.SetParent(parent);
            fillObj.transform.localPosition = Vector3.zero;
            fillObj.AddComponent<MeshFilter>().mesh = mesh;
            fillObj.AddComponent<MeshRenderer>();
        }
        #endregion

        private void AddPolyfaceMesh(ACadSharp.Entities.PolyfaceMesh mesh)
        {
            // Fewer than three vertices cannot form a face, so nothing is built.
            if (mesh.Vertices == null || mesh.Vertices.Count < 3)
            {
                return;
            }

            Vector3[] vertices = new Vector3[mesh.Vertices.Count];
            for (int i = 0; i < mesh.Vertices.Count; i++)
            {
                vertices[i] = DxfToUnity(mesh.Vertices[i].Location);
            }

            List<int> triangles = new List<int>();
            foreach (var face in mesh.Faces)
            {
                // Face indices are 1-based and may be negative, so Math.Abs strips the sign and 1
                // is subtracted. Example: indices 1, −2, 3 and 0 give 0, 1, 2 and −1.
                int idx1 = Math.Abs(face.Index1) - 1;
                int idx2 = Math.Abs(face.Index2) - 1;
                int idx3 = Math.Abs(face.Index3) - 1;
                int idx4 = Math.Abs(face.Index4) - 1;

                if (idx1 < vertices.Length && idx2 < vertices.Length && idx3 < vertices.Length)
                {
                    triangles.Add(idx1);
                    triangles.Add(idx2);
                    triangles.Add(idx3);

                    // A fourth index adds a second triangle 1-3-4 only when it is in range and
                    // differs from the third; an index of 0 becomes −1 and is skipped, as is a
                    // face that repeats its third vertex.
                    if (idx4 != idx3 && idx4 >= 0 && idx4 < vertices.Length)
                    {
                        triangles.Add(idx1);
                        triangles.Add(idx3);
                        triangles.Add(idx4);
                    }
                }
            }

            if (triangles.Count == 0)
            {
                Debug.LogWarning($"[DXF] PolyfaceMesh (Handle:{mesh.Handle}) has no valid faces.");
                return;
            }

            Mesh meshObj = new Mesh
            {
                name = $"PolyfaceMesh_{mesh.Handle}",
                vertices = vertices,
                triangles = triangles.ToArray()
            };
            meshObj.RecalculateNormals();
            meshObj.RecalculateBounds();

            // The material is created on first need and reused by later polyface meshes.
            EnsureMaterial();

            GameObject meshContainer = new GameObject($"PolyfaceMesh_{mesh.Layer?.Name ?? "Default"}_{mesh.Handle}");
            meshContainer.transform.SetParent(parent);
            meshContainer.transform.localPosition = Vector3.zero;

            MeshFilter mf = meshContainer.AddComponent<MeshFilter>();
            mf.mesh = meshObj;

            MeshRenderer mr = meshContainer.AddComponent<MeshRenderer>();
            mr.material = lineMaterial;
        }

        #region  
        /// <summary>
        /// A top-level insert starts with no inherited offset, rotation or scale.
        /// </summary>
        private void AddInsert(ACadSharp.Entities.Insert insert)
        {
            ProcessInsert(insert);
        }

        private void MergeLineMeshesByLayer()
        {
            foreach (var layerData in layerLinePoints)
            {
                string layer = layerData.Key;
                List<Vector3> points = layerData.Value;
                List<int> indices = layerLineIndices[layer];

                if (points.Count == 0) continue;

                // 產生一個 Mesh for 這一層線段
                Mesh lineMesh = new Mesh();
                // 32-bit indices lift the 65,535-vertex limit of the default 16-bit format, since
                // one layer can hold many segments.
                lineMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                lineMesh.vertices = points.ToArray();
                // Lines topology reads the indices in pairs, each pair forming one segment.
                lineMesh.SetIndices(indices.ToArray(), MeshTopology.Lines, 0);
                lineMesh.RecalculateBounds();

                GameObject lineObj = new GameObject("Layer_" + layer);
                lineObj.transform.SetParent(parent);
                lineObj.transform.localPosition = Vector3.zero;

                MeshFilter mf = lineObj.AddComponent<MeshFilter>();
                mf.mesh = lineMesh;

                MeshRenderer mr = lineObj.AddComponent<MeshRenderer>();
            }

            // Clear
            layerLinePoints.Clear();
            // Emptying both buffers keeps a later merge from building these layers a second time.
            layerLineIndices.Clear();
        }

        private void ProcessInsert(ACadSharp.Entities.Insert insert, Vector3? parentOffset = null, 
            float? parentRotation = null, Vector3? parentScale = null)
        {
            // Point, angle and scale are read raw in DXF units; DxfToUnity is applied only later,
            // inside ConvertEntity.
            Vector3 insertPoint = new Vector3((float)insert.InsertPoint.X, (float)insert.InsertPoint.Y, (float)insert.InsertPoint.Z);
            float rotation = (float)insert.Rotation;
            Vector3 scaleVec = new Vector3((float)insert.XScale, (float)insert.YScale, (float)insert.ZScale);

            // Inherited values combine simply: offsets add, angles add and scales multiply per
            // axis. Example: a parent at (10, 0, 0) scaled (2, 2, 1) and a child at (1, 0, 0)
            // scaled (3, 1, 1) give (11, 0, 0) and (6, 2, 1).
            if (parentOffset != null) insertPoint += parentOffset.Value;
            if (parentRotation != null) rotation += parentRotation.Value;
            if (parentScale != null) scaleVec = Vector3.Scale(scaleVec, (Vector3)parentScale);

            // 取得塊記錄
            var block = insert.Block;
            // Without a block record there is nothing to place.
            if (block == null) return;

            // Rotation is held in radians, as the library gives it, so nested inserts add their
            // angles together. Example: a parent at 0.524 rad (30 degrees) and a child at 0.262
            // rad (15 degrees) give about 0.785 rad (45 degrees).
            double rad = rotation;
            CSMath.Matrix4 world = CSMath.Matrix4.Identity;
    
            // The order is scale, then rotate about the DXF Z axis, then translate. The matrix
            // works in DXF coordinates: insertPoint is the DXF insert point, and ConvertEntity
            // maps the transformed entity to Unity (axis remap and scale) afterwards.
            CSMath.Matrix4 ms = CSMath.Matrix4.CreateScalingMatrix((double)scaleVec.x, (double)scaleVec.y, (double)scaleVec.z);
            world = ms;
    
            CSMath.Matrix4 mrRot = CSMath.Matrix4.CreateFromAxisAngle(CSMath.XYZ.AxisZ, rad);
            world *= mrRot;
    
            CSMath.Matrix4 mt = CSMath.Matrix4.CreateTranslation((double)insertPoint.x, (double)insertPoint.y, (double)insertPoint.z);
            world *= mt;

            // 將實體轉換附加於區塊上
            foreach (var entity in block.Entities)
            {
                // Nested inserts are not cloned; they recurse with the accumulated offset, angle
                // and scale, so each level builds its own matrix.
                if (entity is ACadSharp.Entities.Insert nestedInsert)
                {
                    ProcessInsert(nestedInsert, insertPoint, rotation, scaleVec);
                }
                else
                {
                    // ApplyTransform works on a copy, so the block's own entity keeps its
                    // coordinates for every other insert that places the same block.
                    var transformedEntity = (ACadSharp.Entities.Entity)entity.Clone();
                    transformedEntity.ApplyTransform(new CSMath.Transform(world));
                    // The clone reaches the normal adders, so a line from a block joins the
                    // segment buffer of the clone's layer.
                    ConvertEntity(transformedEntity);
                }
            }
        }

        /// <summary>
        /// 計算任意 t 在 Spline 上的點
        /// </summary>
        private CSMath.XYZ EvaluateSplinePoint(ACadSharp.Entities.Spline spline, double t)
        {
            var controlPoints = spline.ControlPoints;
            if (controlPoints == null || controlPoints.Count == 0) return CSMath.XYZ.Zero;
            // A single control point is returned for every t.
            if (controlPoints.Count == 1) return controlPoints[0];
 
            // 依控制點數等分 t,對對應區間做線性插值
            double scaled = t * (controlPoints.Count - 1);
            // This walks the straight control polygon: t is spread evenly over the n − 1 spans.
            // Example: with 5 control points, t = 0.6 gives scaled 2.4, so span 2 at 40 percent
            // toward point 3. At t = 1, scaled is 4 and i is capped at 3 with local 1, which
            // returns the last point.
            int i = Math.Min((int)scaled, controlPoints.Count - 2);
            double local = scaled - i;
 
            var p0 = controlPoints[i];
            var p1 = controlPoints[i + 1];
            return new CSMath.XYZ(
                p0.X + (p1.X - p0.X) * local,
                p0.Y + (p1.Y - p0.Y) * local,
                p0.Z + (p1.Z - p0.Z) * local
            );
        }
        
        private string StripMTextFormatting(string input)
        {
            // Null or empty input is returned as it is.
            if (string.IsNullOrEmpty(input)) return input;
 
            // This removes inline codes of the form backslash, letter, text, semicolon, such as
            // font or height changes. The paragraph code \P has no semicolon, so its letter is left
            // out here and it is turned into a newline on the next line.
            var output = System.Text.RegularExpressions.Regex.Replace(input, @"\\[A-OQ-Za-z][^;]*;", "");
            // Example: {\H2.5;}Title\PBody loses the height code to become {}Title\PBody, then
            // becomes Title, a newline and Body.
            output = output.Replace(@"\P", "\n").Replace("{}", "");
            
            return output.Trim();
        }

        private void EnsureMaterial()
        {
            // The material is built once and cached in lineMaterial.
            if (lineMaterial != null) return;

            // Shaders are tried in order, URP Lit, HDRP Lit, Standard and then Sprites/Default,
            // taking the first one that Shader.Find returns.
            Shader shader = Shader.Find("Universal Render Pipeline/Lit") ??
                            Shader.Find("HDRP/Lit") ??
                            Shader.Find("Standard") ??
                            Shader.Find("Sprites/Default");

            if (shader == null)
            {
                // Without a shader lineMaterial stays null, and the next call tries the lookup
                // again.
                Debug.LogError("[DXF] No shader found! Lines will be invisible.");
                return;
            }

            lineMaterial = new Material(shader);
            lineMaterial.name = "DXF_Line_Material";
        }
        #endregion
    }
}
