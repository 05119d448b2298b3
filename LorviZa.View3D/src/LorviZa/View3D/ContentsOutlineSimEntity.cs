/*
 * Builds and keeps the 3D content area of the stage from a ContentsOutlineSimObject, which every
 * member reads and writes through the m_data cast. CreateObj must run first: it makes the model
 * child that carries the mesh, and before that RebuildShape does nothing while the layout calls
 * would use a missing game object. RebuildShape turns the data into a strip mesh and, for circles,
 * thin boxes per layout cell. Those cells, or the rects from LayoutRects, go to
 * ContentAreaLayoutManager to place projectors and cameras. The GetViewFrustum methods map area
 * points into the image of each laid-out projector, and the confirmed circle fields let a rejected
 * drag be rolled back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Battlehub.RTCommon;
using GarvoLio.Data;
using LorviZa.Model;

namespace LorviZa.View3D
{
    /// <summary>
    /// ContentArea 物件: a content area on the stage, flat (a unit quad scaled by the transform) or
    /// circular (an arc of Sim_Transform_CircleAngle degrees, radius and height from the data,
    /// seen from inside or outside), with the projectors and cameras laid out on it through
    /// ContentAreaLayoutManager. Written from its callers (Boot, ContentAreaMsg, UpdateObjectMsg).
    /// </summary>
    public class ContentsOutlineSimEntity : TransformEntity
    {
        /// <summary>
        /// Number of quad columns the arc is split into; a flat area uses one. With 32 the mesh has
        /// 33 vertex pairs, 66 vertices and 64 triangles.
        /// </summary>
        private const int CircleSegments = 32;

        /// <summary>One unit box per layout cell, placed on the arc, for the circle layouts.</summary>
        private readonly List<GameObject> cellModels = new List<GameObject>();
        /// <summary>
        /// Set only in CreateObj, so before that SetMeshSwitch and UpdateContentAreaColor store
        /// nothing on a renderer.
        /// </summary>
        private MeshRenderer areaRenderer;
        // Circle values last confirmed by the host; a rejected drag goes back to them.
        private float confirmedHeight, confirmedRadius, confirmedAngle;

        /// <summary>
        /// Data of another type is only logged, not rejected, so the entity is still built.
        /// </summary>
        public ContentsOutlineSimEntity(BaseObject data) : base(data)
        {
            if (data is not ContentsOutlineSimObject)
            {
                Debug.LogError("data type is not type of ContentsOutlineSimEntity");
            }
        }

        private ContentsOutlineSimObject m_data
        {
            get
            {
                return (ContentsOutlineSimObject)data;
            }
        }

        /// <summary>
        /// A new dictionary is built on each read. Scale maps to the content outline rectangle
        /// handle instead of a general scale handle.
        /// </summary>
        protected override Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
        {
            get
            {
                Dictionary<RuntimeTool, EntityHandleTool> toolDic = new Dictionary<RuntimeTool, EntityHandleTool>();
                toolDic.Add(RuntimeTool.None, EntityHandleTool.None);
                toolDic.Add(RuntimeTool.Move, EntityHandleTool.GeneralMove);
                toolDic.Add(RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
                toolDic.Add(RuntimeTool.Scale, EntityHandleTool.ContentsOutLineRect);
                return toolDic;
            }
        }

        public float Sim_Transform_CircleHeight => m_data.Sim_Transform_CircleHeight;
        public float Sim_Transform_CircleRadius => m_data.Sim_Transform_CircleRadius;
        public float Sim_Transform_CircleAngle => m_data.Sim_Transform_CircleAngle;

        /// <summary>True while the area is a circle (Sim_Transform_IsFlatOrCircle).</summary>
        private bool IsCircle => m_data.Sim_Transform_IsFlatOrCircle;

        /// <summary>
        /// Order matters: the renderer must exist before the colour is applied, and ConfirmCircle
        /// runs before RebuildShape so the creation values become the first point a rejected drag
        /// returns to.
        /// </summary>
        public override void CreateObj(Action<object> callback)
        {
            base.CreateObj(callback);
            if (_gameObject != null)
            {
                _model = new GameObject("model");
                _model.transform.SetParent(_gameObject.transform);
                _model.transform.localPosition = Vector3.zero;
                _model.transform.localRotation = Quaternion.identity;
                _model.AddComponent<MeshFilter>();
                areaRenderer = _model.AddComponent<MeshRenderer>();
                // Each area gets its own unlit material, so changing one area's colour leaves the
                // others alone and lighting does not change it.
                areaRenderer.material = new Material(Shader.Find("Unlit/Color"));
                UpdateContentAreaColor(m_data);
                ConfirmCircle();
                RebuildShape();

                if (Parent != null)
                {
                    _gameObject.transform.SetParent(Parent.gameObject.transform);
                }

                callback?.Invoke(_gameObject);
            }
        }

        /// <summary>
        /// Only the facing changes; RebuildShape then reverses the triangle winding and rebuilds
        /// the cell boxes.
        /// </summary>
        public bool SwitchInnerOuter(bool isInner)
        {
            m_data.Sim_Transform_IsInnerOrOuter = isInner;
            return RebuildShape();
        }

        /// <summary>
        /// A null info changes nothing and returns false. Otherwise the four values become the new
        /// rollback point at once, unlike a drag.
        /// </summary>
        public bool SwitchFlatCircle(ContentsOutlineSimObject info)
        {
            if (info == null)
            {
                return false;
            }
            m_data.Sim_Transform_IsFlatOrCircle = info.Sim_Transform_IsFlatOrCircle;
            m_data.Sim_Transform_CircleHeight = info.Sim_Transform_CircleHeight;
            m_data.Sim_Transform_CircleRadius = info.Sim_Transform_CircleRadius;
            m_data.Sim_Transform_CircleAngle = info.Sim_Transform_CircleAngle;
            ConfirmCircle();
            return RebuildShape();
        }

        /// <summary>
        /// Any zero or negative value rejects the whole call. The angle is capped at 360, so 400
        /// becomes 360. The values are not confirmed here; that waits for the host's answer.
        /// </summary>
        public bool RefreshContentAreaCircle(float height, float radius, float angle)
        {
            if (height <= 0 || radius <= 0 || angle <= 0)
            {
                return false;
            }
            m_data.Sim_Transform_CircleHeight = height;
            m_data.Sim_Transform_CircleRadius = radius;
            m_data.Sim_Transform_CircleAngle = Mathf.Min(angle, 360f);
            return RebuildShape();
        }

        /// <summary>The host's answer to circle values sent after a drag: keep them, or go back.</summary>
        public bool RefreshContentAreaCircle(bool isAccepted)
        {
            if (isAccepted)
            {
                ConfirmCircle();
                return true;
            }
            // The confirmed values pass through the checking overload, so if they are not all
            // positive, as for an area that was never a circle, it returns false and the dragged
            // shape stays.
            return RefreshContentAreaCircle(confirmedHeight, confirmedRadius, confirmedAngle);
        }

        /// <summary>
        /// A new projector layout can change the cell count, so the circle cell boxes are rebuilt
        /// with it.
        /// </summary>
        public bool RefreshLayoutInfo(PjLayoutInformation pjLayoutInfo, CamLayoutInformation camLayoutInfo)
        {
            m_data.PjLayoutInfo = pjLayoutInfo;
            m_data.CamLayoutInfo = camLayoutInfo;
            return RebuildShape();
        }

        /// <summary>
        /// The list is replaced with a new list of the given points. The mesh does not use these
        /// points, so nothing is rebuilt.
        /// </summary>
        public bool RefreshContentOutlinePoint(int lineIndex, int createIndex, ContentsOutlinePoint[] points)
        {
            if (points == null)
            {
                return false;
            }
            m_data.ContetnsOutlinePointList = points.ToList();
            return true;
        }

        /// <summary>
        /// Indexes are checked one at a time while writing, so an out-of-range index returns false
        /// after the earlier centres have already been set.
        /// </summary>
        public bool RefreshContentOutLinePointIndexCenter(int[] pointIndexes, IIAVector3[] centers)
        {
            var list = m_data.ContetnsOutlinePointList;
            if (list == null || pointIndexes == null || centers == null || pointIndexes.Length != centers.Length)
            {
                return false;
            }
            for (int i = 0; i < pointIndexes.Length; i++)
            {
                if (pointIndexes[i] < 0 || pointIndexes[i] >= list.Count)
                {
                    return false;
                }
                list[pointIndexes[i]].ConfigInfo.Center = centers[i];
            }
            return true;
        }

        /// <summary>
        /// Only the area mesh is hidden; the circle cell boxes have no renderer of their own.
        /// </summary>
        public void SetMeshSwitch(bool isOn)
        {
            if (areaRenderer != null)
            {
                areaRenderer.enabled = isOn;
            }
        }

        public void UpdateContentAreaColor(ContentsOutlineSimObject info)
        {
            if (info == null)
            {
                return;
            }
            m_data.Color = info.Color;
            if (areaRenderer != null)
            {
                // Stored channels run 0 to 255 and Unity colours 0 to 1: (255, 128, 0, 255)
                // becomes (1, 0.502, 0, 1).
                areaRenderer.material.color = new Color(info.Color.r / 255f, info.Color.g / 255f, info.Color.b / 255f, info.Color.a / 255f);
            }
        }

        /// <summary>
        /// Only stored; nothing is redrawn here.
        /// </summary>
        public void UpdateOrientationMode(ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode mode)
        {
            m_data.Sim_orientationModeSelectIndex = mode;
        }

        public void LayoutProjectors(List<BaseEntity> projectors)
        {
            // The stack count is at least 1, so a missing layout or a PjLayoutNumS of 0 both give
            // 1.
            int stackNum = m_data.PjLayoutInfo != null ? Mathf.Max(1, m_data.PjLayoutInfo.PjLayoutNumS) : 1;
            ContentAreaLayoutManager.Instance.LayoutProjectors(LayoutRects(), _gameObject.transform, projectors, stackNum);
        }

        public void LayoutProjectorByLayoutIndex(BaseEntity projector, int layoutIndex)
        {
            ContentAreaLayoutManager.Instance.LayoutProjectorByLayoutIndex(LayoutRects(), _gameObject.transform, projector, layoutIndex);
        }

        public void LayoutCamerasByLayoutIndex(BaseEntity camera, CamLayoutInformation layoutInfo)
        {
            // Stored before the call so that this entity, which is passed in, already carries the
            // new camera layout.
            m_data.CamLayoutInfo = layoutInfo;
            ContentAreaLayoutManager.Instance.LayoutCamerasByLayoutIndex(LayoutRects(), this, camera, _gameObject.transform);
        }

        public void LayoutCameras(List<BaseEntity> cameras)
        {
            // The cell rects are rebuilt for each camera; they depend only on the projector
            // layout.
            foreach (var camera in cameras)
            {
                ContentAreaLayoutManager.Instance.LayoutCamerasByLayoutIndex(LayoutRects(), this, camera, _gameObject.transform);
            }
        }

        public List<ProjectorEntity> LayoutProjectorByPjLayoutInfo(PjLayoutInformation info, bool isSetChildBaseLocal)
        {
            m_data.PjLayoutInfo = info;
            // The rebuild comes before the layout so that, for a circle, cellModels already match
            // the new cell count.
            RebuildShape();
            var layoutByProjectorIDs = new Dictionary<int, List<string>>();
            for (int i = 0; i < (info?.PjLayoutList?.Count ?? 0); i++)
            {
                // A cell with a null id list still gets an empty entry, so every cell index is
                // present.
                layoutByProjectorIDs[i] = info.PjLayoutList[i].DevicseID ?? new List<string>();
            }
            // A circle places onto the cell boxes on the arc and needs the inner or outer facing;
            // a flat area places into the centre-origin rects.
            return IsCircle
                ? ContentAreaLayoutManager.Instance.LayoutProjectorByPjLayoutInfoCircle(cellModels, _gameObject.transform, layoutByProjectorIDs, m_data.Sim_Transform_IsInnerOrOuter)
                : ContentAreaLayoutManager.Instance.LayoutProjectorByPjLayoutInfoFlat(LayoutRects(), _gameObject.transform, layoutByProjectorIDs);
        }

        public List<TransformEntity> LayoutSubProjectorByPjLayoutInfo(PjLayoutInformation info, List<string> mainIds, bool isSetChildBaseLocal)
        {
            m_data.PjLayoutInfo = info;
            var subIds = new List<string>();
            foreach (var layout in info?.PjLayoutList ?? new List<PjLayout>())
            {
                // Sub ids already in mainIds are left out; a null mainIds keeps them all. Sub
                // projectors are always placed flat, even on a circle.
                subIds.AddRange((layout.DevicseSubID ?? new List<string>()).Where(id => mainIds == null || !mainIds.Contains(id)));
            }
            return ContentAreaLayoutManager.Instance.LayoutSubProjectorByPjLayoutInfoFlat(LayoutRects(), _gameObject.transform, subIds);
        }

        public List<TransformEntity> LayoutCameraByCamLayoutInfo(CamLayoutInformation camLayoutInfo, bool isSetChildBaseLocal)
        {
            m_data.CamLayoutInfo = camLayoutInfo;
            // False selects each camera's PjObjIdList, the main projectors.
            var layoutByCameraRects = CameraRectIndexes(camLayoutInfo, false);
            return IsCircle
                ? ContentAreaLayoutManager.Instance.LayoutCameraByCamLayoutInfoCircle(cellModels, _gameObject.transform, layoutByCameraRects, m_data.Sim_Transform_IsInnerOrOuter)
                : ContentAreaLayoutManager.Instance.LayoutCameraByCamLayoutInfoFlat(LayoutRects(), _gameObject.transform, layoutByCameraRects);
        }

        public List<TransformEntity> LayoutSubCameraByCamLayoutInfo(CamLayoutInformation camLayoutInfo, bool isSetChildBaseLocal)
        {
            m_data.CamLayoutInfo = camLayoutInfo;
            // True selects UiPjObjIdList, and the placement is flat whatever the area shape.
            return ContentAreaLayoutManager.Instance.LayoutSubCameraByCamLayoutInfoFlat(LayoutRects(), _gameObject.transform, CameraRectIndexes(camLayoutInfo, true));
        }

        /// <summary>
        /// The four corners of the area (top left, top right, bottom left, bottom right) in the
        /// view of each laid-out projector: ids, and per projector x0,y0 .. x3,y3 from 0 to 1.
        /// </summary>
        public (string[], float[][]) GetViewFrustum()
        {
            var ids = new List<string>();
            var points = new List<float[]>();
            // (0, 1) is top left because AreaPoint counts v upward from the bottom.
            Vector3[] corners = { AreaPoint(0f, 1f), AreaPoint(1f, 1f), AreaPoint(0f, 0f), AreaPoint(1f, 0f) };
            // An id listed in two cells appears twice, since LaidOutProjectors keeps duplicates.
            foreach (var projector in LaidOutProjectors())
            {
                var values = new float[corners.Length * 2];
                for (int i = 0; i < corners.Length; i++)
                {
                    // A corner behind the projector comes back as (-1, -1).
                    Vector2 v = ProjectorViewPoint(projector, corners[i]);
                    values[i * 2] = v.x;
                    values[i * 2 + 1] = v.y;
                }
                ids.Add(projector.objId);
                points.Add(values);
            }
            return (ids.ToArray(), points.ToArray());
        }

        /// <summary>
        /// An xCount by yCount grid of points on the area, each in the view of the first projector
        /// that covers it: the projector id and the point's view position (0 to 1), row by row.
        /// </summary>
        public (string[], IIAVector2[]) GetViewFrustumNxN(int xCount, int yCount)
        {
            // Fewer than two points on an axis would divide by zero in the step below.
            if (xCount < 2 || yCount < 2)
            {
                return (null, null);
            }
            var projectors = LaidOutProjectors();
            var ids = new List<string>();
            var points = new List<IIAVector2>();
            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    // With xCount 3 and yCount 2, u runs 0, 0.5, 1 and the first row is v = 1, the
                    // top; the result index is y * xCount + x.
                    Vector3 p = AreaPoint((float)x / (xCount - 1), 1f - (float)y / (yCount - 1));
                    // Projectors are tried in LaidOutProjectors order. A point none covers gets a
                    // null id and (-1, -1).
                    var covering = projectors.Select(pj => (pj, v: ProjectorViewPoint(pj, p)))
                        .FirstOrDefault(t => t.v.x >= 0f && t.v.x <= 1f && t.v.y >= 0f && t.v.y <= 1f);
                    ids.Add(covering.pj?.objId);
                    points.Add(covering.pj != null ? new IIAVector2(covering.v.x, covering.v.y) : new IIAVector2(-1, -1));
                }
            }
            return (ids.ToArray(), points.ToArray());
        }

        /// <summary>
        /// The four corners of the area, each in the view of the projector placed at that corner
        /// of the location grid (top left, top right, bottom left, bottom right).
        /// </summary>
        public (int[], float[][]) GetViewFrustumFMP(List<PjLocationInformation> locations)
        {
            if (locations == null || locations.Count == 0)
            {
                return (null, null);
            }
            // The corners come from the bounding rows and columns: rows 0 to 2 and columns 0 to 3
            // give (0, 0), (0, 3), (2, 0) and (2, 3).
            int minRow = locations.Min(l => l.RowIndex), maxRow = locations.Max(l => l.RowIndex);
            int minCol = locations.Min(l => l.ColIndex), maxCol = locations.Max(l => l.ColIndex);
            var ids = new int[4];
            var points = new float[4][];
            for (int v = 0; v < 2; v++)
            {
                for (int h = 0; h < 2; h++)
                {
                    // The smallest row is taken as the top, matching AreaPoint's v of 1 for v = 0.
                    int row = v == 0 ? minRow : maxRow, col = h == 0 ? minCol : maxCol;
                    // A grid corner with no location falls back to the first location.
                    var location = locations.FirstOrDefault(l => l.RowIndex == row && l.ColIndex == col) ?? locations[0];
                    // Pj serves as an index into PjLayoutList, and the first resolvable projector
                    // of that cell is used.
                    var projector = ProjectorOfLayout(location.Pj);
                    Vector2 vp = projector != null ? ProjectorViewPoint(projector, AreaPoint(h, 1f - v)) : new Vector2(-1, -1);
                    ids[v * 2 + h] = location.Pj;
                    // v * 2 + h gives 0 top left, 1 top right, 2 bottom left and 3 bottom right.
                    points[v * 2 + h] = new[] { vp.x, vp.y };
                }
            }
            return (ids, points);
        }

        private void ConfirmCircle()
        {
            // The rollback point for a rejected drag, taken at creation, on SwitchFlatCircle and
            // on an accepted answer.
            confirmedHeight = m_data.Sim_Transform_CircleHeight;
            confirmedRadius = m_data.Sim_Transform_CircleRadius;
            confirmedAngle = m_data.Sim_Transform_CircleAngle;
        }

        /// <summary>The layout cells of the projector layout as fractions of the area, centre origin.</summary>
        private List<Rect> LayoutRects()
        {
            // A missing layout or a zero count gives one cell on that axis.
            int numH = Mathf.Max(1, m_data.PjLayoutInfo?.PjLayoutNumH ?? 1);
            int numV = Mathf.Max(1, m_data.PjLayoutInfo?.PjLayoutNumV ?? 1);
            var rects = new List<Rect>();
            for (int v = 0; v < numV; v++)
            {
                for (int h = 0; h < numH; h++)
                {
                    // Cells go row by row from the top, left to right, so the index is v * numH +
                    // h. With 2 by 2, cell 0 has x -0.5, y 0, width 0.5 and height 0.5: the top
                    // left quarter.
                    rects.Add(new Rect(-0.5f + (float)h / numH, 0.5f - (float)(v + 1) / numV, 1f / numH, 1f / numV));
                }
            }
            return rects;
        }

        /// <summary>Camera id to the layout cells its projectors cover (sub projectors when <paramref name="sub"/>).</summary>
        private Dictionary<string, List<int>> CameraRectIndexes(CamLayoutInformation info, bool sub)
        {
            var result = new Dictionary<string, List<int>>();
            var pjLayouts = m_data.PjLayoutInfo?.PjLayoutList ?? new List<PjLayout>();
            foreach (var camLayout in info?.CamLayoutList ?? new List<CamLayout>())
            {
                var pjIds = sub ? camLayout.UiPjObjIdList : camLayout.PjObjIdList;
                // A camera gets every cell whose device ids share an id with its projector list. A
                // repeated CameraID keeps only the later list.
                result[camLayout.CameraID] = Enumerable.Range(0, pjLayouts.Count)
                    .Where(i => (pjLayouts[i].DevicseID ?? new List<string>()).Any(id => pjIds.Contains(id))).ToList();
            }
            return result;
        }

        /// <summary>Leaves every layout cell without projectors, as the host unlinks them all from the area.</summary>
        public void UnLinkAllProjectors()
        {
            foreach (var layout in m_data.PjLayoutInfo?.PjLayoutList ?? new List<PjLayout>())
            {
                // The lists are emptied in place and the cells stay, so the cell count and rects
                // do not change.
                layout.DevicseID?.Clear();
                layout.DevicseSubID?.Clear();
            }
        }

        private List<ProjectorEntity> LaidOutProjectors()
        {
            // Ids come in cell order, then list order within each cell.
            var ids = (m_data.PjLayoutInfo?.PjLayoutList ?? new List<PjLayout>()).SelectMany(l => l.DevicseID ?? new List<string>());
            // Ids with no entity, a non-projector entity or no projector component are dropped.
            return ids.Select(id => EntityManager.Instance.Get(id) as ProjectorEntity).Where(p => p != null && p.projector != null).ToList();
        }

        private ProjectorEntity ProjectorOfLayout(int layoutIndex)
        {
            var layouts = m_data.PjLayoutInfo?.PjLayoutList;
            // Null when the index is outside the list or the cell has no id list.
            if (layouts == null || layoutIndex < 0 || layoutIndex >= layouts.Count || layouts[layoutIndex].DevicseID == null)
            {
                return null;
            }
            return layouts[layoutIndex].DevicseID.Select(id => EntityManager.Instance.Get(id) as ProjectorEntity).FirstOrDefault(p => p != null && p.projector != null);
        }

        /// <summary>
        /// Where a world point falls in the projector's square image: 0 to 1 across and up. The
        /// spot angle spans the image diagonal, so the half side at distance 1 is tan(angle/2)/sqrt 2.
        /// </summary>
        private static Vector2 ProjectorViewPoint(ProjectorEntity projector, Vector3 worldPoint)
        {
            // Points at or behind the projector's plane (local z of 0 or less) cannot be
            // projected.
            Vector3 local = projector.projector.transform.InverseTransformPoint(worldPoint);
            if (local.z <= 0f)
            {
                return new Vector2(-1, -1);
            }
            // With a spot angle of 90, halfSide is tan 45 / sqrt 2, about 0.7071, so local
            // (0.7071, 0, 1) maps to x = 0.5 + 0.7071 / 1.4142 = 1, the right edge.
            float halfSide = Mathf.Tan(projector.projector.spotAngle * 0.5f * Mathf.Deg2Rad) / Mathf.Sqrt(2f);
            return new Vector2(0.5f + local.x / local.z / (2f * halfSide), 0.5f + local.y / local.z / (2f * halfSide));
        }

        /// <summary>World point of the area at (u, v), 0 to 1 from left to right and bottom to top.</summary>
        private Vector3 AreaPoint(float u, float v)
        {
            // Through the model's transform, so the entity's position, rotation and scale are
            // applied.
            return _model.transform.TransformPoint(LocalAreaPoint(u, v));
        }

        private Vector3 LocalAreaPoint(float u, float v)
        {
            if (!IsCircle)
            {
                // A flat area is a unit square centred on the model origin in the x-y plane.
                return new Vector3(u - 0.5f, v - 0.5f, 0f);
            }
            // u = 0.5 sits at angle 0, the origin, and the arc bends toward -z around a centre at
            // (0, y, -r). With 90 degrees and r = 2, u = 0 gives x -1.414 and z -0.586. Height
            // runs from 0 to the circle height rather than being centred.
            float angle = (u - 0.5f) * m_data.Sim_Transform_CircleAngle * Mathf.Deg2Rad;
            float r = m_data.Sim_Transform_CircleRadius;
            return new Vector3(Mathf.Sin(angle) * r, v * m_data.Sim_Transform_CircleHeight, Mathf.Cos(angle) * r - r);
        }

        /// <summary>Rebuilds the area mesh and, for a circle, one cell model per layout cell on the arc.</summary>
        private bool RebuildShape()
        {
            if (_model == null)
            {
                // Before CreateObj there is no model; the call counts as success so the setters
                // above still return true.
                return true;
            }
            int columns = IsCircle ? CircleSegments : 1;
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            // Each column edge adds a bottom vertex, then a top one.
            for (int c = 0; c <= columns; c++)
            {
                float u = (float)c / columns;
                vertices.Add(LocalAreaPoint(u, 0f));
                vertices.Add(LocalAreaPoint(u, 1f));
                if (c > 0)
                {
                    // i and i + 1 are the previous bottom and top, i + 2 and i + 3 the current
                    // ones.
                    int i = vertices.Count - 4;
                    // Inner areas face the centre of the circle, outer ones face away from it.
                    if (!IsCircle || m_data.Sim_Transform_IsInnerOrOuter)
                    {
                        triangles.AddRange(new[] { i, i + 1, i + 3, i, i + 3, i + 2 });
                    }
                    else
                    {
                        triangles.AddRange(new[] { i, i + 3, i + 1, i, i + 2, i + 3 });
                    }
                }
            }
            var mesh = new Mesh { name = "ContentArea" };
            mesh.SetVertices(vertices);
            mesh.SetTriangles(triangles, 0);
            mesh.RecalculateNormals();
            // A new mesh is built on every rebuild and replaces the previous one.
            _model.GetComponent<MeshFilter>().sharedMesh = mesh;

            foreach (var cell in cellModels)
            {
                // Destroy only takes effect later in the frame, but the list is cleared at once,
                // so the old boxes are never placed onto.
                GameObject.Destroy(cell);
            }
            cellModels.Clear();
            if (IsCircle)
            {
                foreach (var rect in LayoutRects())
                {
                    // Adding 0.5 turns the centre-origin rect into the 0 to 1 u, v of
                    // LocalAreaPoint.
                    float u0 = rect.xMin + 0.5f, u1 = rect.xMax + 0.5f, v0 = rect.yMin + 0.5f, v1 = rect.yMax + 0.5f;
                    Vector3 a = LocalAreaPoint(u0, v0), b = LocalAreaPoint(u1, v1);
                    var cell = new GameObject("LayoutCell");
                    cell.transform.SetParent(_model.transform, false);
                    cell.transform.localPosition = (a + b) / 2f;
                    Vector3 chord = new Vector3(b.x - a.x, 0f, b.z - a.z);
                    // The cell faces along the horizontal normal of its chord, so each box stands
                    // flat against its stretch of arc.
                    cell.transform.localRotation = Quaternion.LookRotation(Vector3.Cross(chord, Vector3.up).normalized, Vector3.up);
                    // With two cells on a 90 degree arc of radius 2, the left cell spans -45 to 0
                    // degrees, and its chord (1.414, 0, 0.586) gives a width of about 1.53.
                    cell.transform.localScale = new Vector3(chord.magnitude, Mathf.Abs(b.y - a.y), 0.01f);
                    cellModels.Add(cell);
                }
            }
            return true;
        }
    }
}
