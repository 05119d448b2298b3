/*
 * Draws a measurement object as a line mesh with distance labels, either in the 3D view or in one
 * of the top, forward or left orthographic views, and keeps a pool of box colliders along the
 * drawn segments. CreateObj must build the scene objects in order: a model node, then the line
 * renderer under it, then the colliders under the line object. RefreshObject compares the
 * viewport, direction type and dimension type with the last applied snapshot. If any differs, it
 * rebuilds points, labels and mesh; if not, it only recolours and resizes the existing labels.
 * Aligned dimensions join consecutive points directly. Other types project each point onto a line
 * at the dimension's end coordinate, draw extension lines to it, and place labels on a parallel
 * offset line. Tick, throttled to roughly 30 runs a second, moves the screen-space labels to
 * follow the cameras, reformats them when the global length unit changes, and redraws the
 * non-aligned mesh.
 */
using System.Collections.Generic;
using LorviZa.Model;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using Battlehub.RTCommon;
using GarvoLio.Enumeration;

namespace LorviZa.View3D
{
    public class DimensionEntity : BaseEntity
    {
        /// <summary>
        /// The base selection highlight is turned off for this entity; OnSelection and UnSelection
        /// recolour the line material instead.
        /// </summary>
        public override bool SelectionHightLight => false;

        /// <summary>
        /// Minimum seconds between SurfaceTick updates; 0.033 s gives roughly 30 label updates a
        /// second.
        /// </summary>
        private float surfaceInterval = 0.033f;
        /// <summary>
        /// Accumulates frame time until it passes surfaceInterval, then SurfaceTick resets it to
        /// zero.
        /// </summary>
        private float surfaceTickTime;

        /// <summary>
        /// Editor services resolved in the constructor; they supply the viewport cameras, the
        /// window enabled states and the mask rects that hold the labels.
        /// </summary>
        private Battlehub.RTCommon.RTEBase m_editor;
        /// <summary>
        /// Read only when the line renderer is created, as the renderer's initial enabled state.
        /// </summary>
        private bool isVisible = true;

        /// <summary>
        /// One entry per data point, built by InitPpoints; holds each point's position, its label
        /// objects, the label's world anchor and the measured distance.
        /// </summary>
        private List<PPoint> pPoints = new List<PPoint>();

        /// <summary>
        /// Colour used for the line while selected; channels are already in Unity's 0 to 1 range.
        /// </summary>
        private Color selectColor = new Color(0, 0.718097f, 0.8f);

        private MeshRenderer lineRender = null;
        private Mesh lineMesh = null;
        private Material lineMaterial = null;

        /// <summary>
        /// Layer indices looked up by name in CreateObj and assigned to the line and label objects
        /// so each viewport camera renders only its own dimension.
        /// </summary>
        private int lindex3DCam;
        private int lindexTopCam;
        private int lindexFwdCam;
        private int lindexLeftCam;

        /// <summary>
        /// Snapshot of the last applied viewport. It starts as None, so the first refresh rebuilds
        /// unless the data's viewport is also None; GetCamera() without arguments reads this value.
        /// </summary>
        private ViewPortType viewPortType = ViewPortType.None;

        /// <summary>
        /// Last applied direction and dimension type, compared with the data by IsUpdateDim and
        /// updated by UpdateDimData.
        /// </summary>
        private Model.DimensionDirType dimensionDirType;
        private Model.DimensionTypes  dimensionTypes;

        /// <summary>
        /// Scratch lists for the 2D build. lPoint holds segment endpoint pairs, mPoint holds each
        /// point's foot on the dimension line and m1Point its foot on the offset label line; all
        /// three are cleared on each rebuild.
        /// </summary>
        private List<Vector3> lPoint = new List<Vector3>();
        private List<Vector3> mPoint = new List<Vector3>();
        private List<Vector3> m1Point = new List<Vector3>();

        /// <summary>
        /// Length unit last used to format the labels; SurfaceTick reformats them when
        /// LengthUnit.LengthTypes no longer matches it.
        /// </summary>
        private ApplicationSettingTypes.LengthTypes mLengthTypes;

        //　コライダー用のボックスオブジェクトのプール
        private List<BoxCollider> boxPool = new List<BoxCollider>();

        /// <summary>
        /// The editor is resolved only for DimensionObject data; with any other data the error is
        /// logged and m_editor stays null, which later camera and canvas lookups depend on.
        /// </summary>
        public DimensionEntity(Model.BaseObject data) : base(data)
        {
            if (data is DimensionObject)
            {
                m_editor = (Battlehub.RTCommon.RTEBase)IOC.Resolve<Battlehub.RTCommon.IRTE>();
                return;
            }

            Debug.LogError("data type is not type of StageEntity");

        }

        /// <summary>
        /// Typed view of the base data; the cast throws if the data is not a DimensionObject.
        /// </summary>
        private DimensionObject m_data => (DimensionObject)data;

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Order matters here. _model must exist before CreateLineRender parents the line under it,
        /// the layer indices must be looked up before SetLayer uses them, and the line object must
        /// exist before CreateColliders parents the pool under it. The callback runs only if the
        /// base created _gameObject.
        /// </summary>
        public override void CreateObj(Action<object> callback)
        {
            base.CreateObj(callback);

            if (_gameObject != null)
            {
                if (Parent != null)
                {
                    _gameObject.transform.SetParent(Parent.gameObject.transform);
                }

                _model = new GameObject();

                _model.transform.localScale = Vector3.one;
                _model.transform.localPosition = Vector3.zero;
                _model.transform.localRotation = Quaternion.identity;
                _model.transform.SetParent(_gameObject.transform);
                _model.name = "Dimension";

                // NameToLayer returns -1 for a layer name that is not defined in the project.
                lindex3DCam = LayerMask.NameToLayer("3DCam");
                lindexTopCam = LayerMask.NameToLayer("TopCam");
                lindexFwdCam = LayerMask.NameToLayer("FwdCam");
                lindexLeftCam = LayerMask.NameToLayer("LeftCam");

                CreateLineRender();

                SetLayer(m_data.ViewPortType);

                CreateColliders();

                if (callback != null)
                {
                    callback(_gameObject);
                }
            }
        }

        public override void OnSelection()
        {
            base.OnSelection();

            // lineMaterial serves as a flag that CreateObj has run; the colour is set on
            // lineMaterial, which belongs to this entity alone.
            if (lineMaterial == null)
            {
                return;
            }

            // Only the line colour changes on selection; label colours keep their appearance
            // settings.
            lineMaterial.SetColor("_Color", selectColor);
        }

        public override void UnSelection()
        {
            base.UnSelection();

            if (lineMaterial == null)
            {
                return;
            }

            //更新顏色
            var color = new Color(
                m_data.Appearance.DimensionColor.r / 255f,
                m_data.Appearance.DimensionColor.g / 255f,
                m_data.Appearance.DimensionColor.b / 255f,
                m_data.Appearance.DimensionColor.a / 255f
            );

            lineMaterial.SetColor("_Color", color);
        }

        public override void HideFuntion(bool hideState)
        {
            base.HideFuntion(hideState);

            // Stops one short of the end because in the 3D layout only the first Count - 1 points
            // carry a segment label; the text check skips points whose labels were never created.
            for (int i = 0; i < pPoints.Count - 1; i++)
            {
                if (pPoints[i].text != null)
                {
                    pPoints[i].root.SetActive(!hideState);
                }
            }
        }

        public override void Tick()
        {
            base.Tick();

            // Runs every frame, but SurfaceTick itself skips work until the interval has passed.
            SurfaceTick(surfaceInterval);
        }

        protected override void RefreshObject(BaseObject data = null)
        {
            base.RefreshObject(data);

            // Refreshes the appearance after the base has applied the new data, so the comparisons
            // in IsUpdateDim see the updated values.
            RefreshAppearance();
        }

        private void RefreshAppearance()
        {
            // Full rebuild path: old labels are released and the point list is rebuilt from the
            // data before the mesh is regenerated. It needs lineMesh, so CreateObj must have run
            // first.
            if (IsUpdateDim() == true)
            {
                SetLayer(m_data.ViewPortType);
                ClearPPoints();
                lineMesh.Clear();
                InitPpoints();

                // Aligned dimensions draw straight segments between consecutive points. Every
                // other type first creates hidden labels for all points, then builds the projected
                // 2D layout.
                if (m_data.Appearance.Type == Model.DimensionTypes.Aligned)
                {
                    UpdateLineMesh3d(lineMesh, pPoints);
                }
                else
                {
                    InitUpdateLineMesh2d(lineMesh, pPoints);
                    UpdateLineMesh2d();
                }
            }
            else
            {
                //更新顏色
                var color = new Color(
                    m_data.Appearance.DimensionColor.r / 255f,
                    m_data.Appearance.DimensionColor.g / 255f,
                    m_data.Appearance.DimensionColor.b / 255f,
                    m_data.Appearance.DimensionColor.a / 255f
                );

                if (lineMaterial)
                {
                    lineMaterial.SetColor("_Color", color);
                }

                //更新字体
                Color textColor = new Color(
                  m_data.Appearance.TextColor.r / 255f,
                  m_data.Appearance.TextColor.g / 255f,
                  m_data.Appearance.TextColor.b / 255f,
                  m_data.Appearance.TextColor.a / 255f
              );

                // Cheap path when layout-defining values are unchanged: only colours and font size
                // are pushed to the existing labels, and no geometry is rebuilt.
                for (int i = 0; i < pPoints.Count; i++)
                {
                    if (pPoints[i].text)
                    {
                        pPoints[i].text.color = textColor;

                        // update model text size
                        pPoints[i].text.fontSize = m_data.Appearance.Size;

                        // update font display record
                        pPoints[i].UpdateSize();
                    }
                }
            }

            // Records the values just applied, so the next refresh rebuilds only when one of them
            // changes.
            UpdateDimData();
        }

        /// <summary>
        /// Builds the aligned layout. For n points it draws n - 1 segments, each with a midpoint
        /// label, its length and a collider. Example: 3 points give 2 segments, 4 vertices and
        /// indices 0 to 3. Fewer than 2 points clear the mesh and turn off every collider.
        /// </summary>
        private void UpdateLineMesh3d(Mesh mesh, List<PPoint> pPoints)
        {
            if (pPoints == null || pPoints.Count < 2)
            {
                mesh.Clear();
                DisableBoxColliders(0);
                return;
            }

            int ndrawcnt = pPoints.Count - 1;

            Vector3[] vert = new Vector3[ndrawcnt * 2];
            int[] index;

            for (int i = 0; i < ndrawcnt; ++i)
            {
                if (pPoints[i].text == null)
                {
                    // A label is created once per point and kept across later updates. Its root is
                    // the parent object made by CreateTextMesh, which SetActive and HideFuntion
                    // toggle.
                    var (textMeshProUGUI, rawImageBack, rawImageBorder) = CreateTextMesh(pPoints[i].viewPortType);

                    pPoints[i].text = textMeshProUGUI;
                    pPoints[i].border = rawImageBorder;
                    pPoints[i].background = rawImageBack;
                    pPoints[i].root = pPoints[i].text.transform.parent.gameObject;
                }

                pPoints[i].root.SetActive(true);

                // Each segment stores its own two vertices, so shared points are duplicated; this
                // keeps the index list a simple 0, 1, 2, ... sequence of pairs.
                vert[i * 2] = pPoints[i].Position;
                vert[i * 2 + 1] = pPoints[i + 1].Position;

                // Label anchor is the segment midpoint, e.g. points (0,0,0) and (4,0,0) put it at
                // (2,0,0) with a distance of 4.
                pPoints[i].TextPosition = pPoints[i].Position + (pPoints[i + 1].Position - pPoints[i].Position) * 0.5f;

                pPoints[i].distance = (pPoints[i].Position - pPoints[i + 1].Position).magnitude;
                pPoints[i].text.text = GetPPointText(pPoints[i].distance);

                pPoints[i].UpdateSize();

                // Collider i follows segment i; GetBoxCollider grows the pool when there are more
                // segments than pooled colliders.
                var collider = GetBoxCollider(i);

                UpdateCollider(collider, pPoints[i].Position, pPoints[i + 1].Position);
            }

            // Colliders left over from an earlier, longer layout are turned off so they stop
            // catching hits.
            DisableBoxColliders(ndrawcnt);

            index = new int[ndrawcnt * 2];

            // With MeshTopology.Lines each consecutive index pair forms one line, so the indices
            // just count up through the duplicated vertices.
            for (int i = 0; i < index.Length; i++)
            {
                index[i] = i;
            }

            mesh.Clear();

            mesh.subMeshCount = 1;
            mesh.name = "PPLines";
            mesh.vertices = vert;
            mesh.SetIndices(index, MeshTopology.Lines, 0);
            mesh.RecalculateBounds();
        }

        /// <summary>
        /// Builds the projected layout for the top, forward and left views. It reads pPoints and
        /// lineMesh directly, and SurfaceTick calls it again on each update so the label offset
        /// follows camera zoom.
        /// </summary>
        private void UpdateLineMesh2d()
        {
            // The projection needs an orthographic view, so nothing is drawn from here for the 3D
            // viewport and every collider is turned off.
            if (pPoints.Count <= 0 || m_data.ViewPortType == ViewPortType.View3D)
            {
                DisableBoxColliders(0);
                return;
            }

            lPoint.Clear();
            mPoint.Clear();
            m1Point.Clear();

            Vector3 l1Point, l2Point;
            Vector3 l3Point, l4Point, l5Point, l6Point;


            // orthographicSize is half the camera's vertical view in world units, so the label
            // offset below scales with zoom.
            float screenHeight = GetCamera(m_data.ViewPortType).orthographicSize;

            // With all four viewport windows enabled, each view is smaller on screen, so a larger
            // fraction of the view height is used for the offset than in the single-window case.
            if (m_editor.MainWindow.enabled && m_editor.TopWindow.enabled && m_editor.FwdWindow.enabled &&
                m_editor.LeftWindow.enabled)
            {
                screenHeight /= 5;
            }
            else
            {
                screenHeight /= 10;
            }

            // Offset from the dimension line to the label line, pointing the same way as
            // DimensionEndPoint's sign. Example: orthographicSize 10 with all windows open gives
            // 2; Size 38 gives 2 * 10 * 0.07 = 1.4, so an end point of 3 puts the label line at
            // 4.4.
            float addend = (m_data.DimensionEndPoint > 0 ? 1 : -1) * screenHeight * (m_data.Appearance.Size / 3.8f) *
                           0.07f;

            // l1Point sits on the dimension line at DimensionEndPoint along one axis, and l2Point
            // sits on the label line, shifted by addend. The axis depends on viewport and
            // direction type: Perpendicular uses x in top and forward views and z in the left
            // view; other types use z in the top view and y elsewhere.
            if (m_data.DimensionDirType == DimensionDirType.Perpendicular)
            {
                if (m_data.ViewPortType == ViewPortType.TOP)
                {
                    l1Point = new Vector3(m_data.DimensionEndPoint, 0, 0);
                    l2Point = new Vector3(m_data.DimensionEndPoint + addend, 0, 0);
                    
                }
                else if (m_data.ViewPortType == ViewPortType.FORWARD)
                {
                    l1Point = new Vector3(m_data.DimensionEndPoint, 0, 0);
                    l2Point = new Vector3(m_data.DimensionEndPoint + addend, 0, 0);
                    
                }
                else
                {
                    l1Point = new Vector3(0, 0, m_data.DimensionEndPoint);
                   l2Point = new Vector3(0, 0,m_data.DimensionEndPoint + addend);
                    
                }
            }
            else
            {
                if (m_data.ViewPortType == ViewPortType.TOP)
                {
                    l1Point = new Vector3(0, 0, m_data.DimensionEndPoint);
                    l2Point = new Vector3(0, 0,m_data.DimensionEndPoint + addend);
                }
                else if (m_data.ViewPortType == ViewPortType.FORWARD)
                {
                    l1Point = new Vector3(0, m_data.DimensionEndPoint, 0);
                   l2Point = new Vector3(0, m_data.DimensionEndPoint + addend, 0);
                }
                else
                {
                   l1Point = new Vector3(0, m_data.DimensionEndPoint, 0);
                   l2Point = new Vector3(0, m_data.DimensionEndPoint + addend, 0);
                   
                }
            }

            // Builds two 10-unit lines through l1Point and l2Point, running along the other
            // in-plane axis. They serve only as directions for GetFootOfPerpendicular, so their
            // length does not limit where a foot can land.
            if (m_data.ViewPortType == ViewPortType.TOP)
            {
                if (m_data.DimensionDirType == DimensionDirType.Perpendicular)
                {
                    l3Point = new Vector3(l1Point.x, 0, l1Point.z + 5);
                    l4Point = new Vector3(l1Point.x, 0, l1Point.z + -5);

                    l5Point = new Vector3(l2Point.x, 0, l2Point.z + 5);
                    l6Point = new Vector3(l2Point.x, 0, l2Point.z + -5);
                }
                else
                {
                    l3Point = new Vector3(l1Point.x + 5, 0, l1Point.z);
                    l4Point = new Vector3(l1Point.x + -5, 0, l1Point.z);

                    l5Point = new Vector3(l2Point.x + 5, 0, l2Point.z);
                    l6Point = new Vector3(l2Point.x + -5, 0, l2Point.z);
                }
            }
              else if (m_data.ViewPortType == ViewPortType.FORWARD)
                {
                    if (m_data.DimensionDirType == DimensionDirType.Perpendicular)
                    {
                        l3Point = new Vector3(l1Point.x, l1Point.y + 5, 0);
                        l4Point = new Vector3(l1Point.x, l1Point.y + -5, 0);

                        l5Point = new Vector3(l2Point.x, l2Point.y + 5, 0);
                        l6Point = new Vector3(l2Point.x, l2Point.y + -5, 0);
                    }
                    else
                    {
                        l3Point = new Vector3(l1Point.x + 5, l1Point.y, 0);
                        l4Point = new Vector3(l1Point.x + -5, l1Point.y, 0);

                        l5Point = new Vector3(l2Point.x + 5, l2Point.y, 0);
                        l6Point = new Vector3(l2Point.x + -5, l2Point.y, 0);
                    }
                }
                else
                {
                    if (m_data.DimensionDirType == DimensionDirType.Perpendicular)
                    {
                        l3Point = new Vector3(0, l1Point.y + 5, l1Point.z);
                        l4Point = new Vector3(0, l1Point.y + -5, l1Point.z);

                        l5Point = new Vector3(0, l2Point.y + 5, l2Point.z);
                        l6Point = new Vector3(0, l2Point.y + -5, l2Point.z);
                    }
                    else
                    {
                        l3Point = new Vector3(0, l1Point.y, l1Point.z + 5);
                        l4Point = new Vector3(0, l1Point.y, l1Point.z + -5);

                        l5Point = new Vector3(0, l2Point.y, l2Point.z + 5);
                        l6Point = new Vector3(0, l2Point.y, l2Point.z + -5);
                    }
                }

            // Each point is flattened onto its view plane before projecting: the top view drops y,
            // forward drops z, left drops x. Points all share the dimension's viewport from
            // InitPpoints, so mPoint indices line up with pPoints.
            for (int i = 0; i < pPoints.Count; i++)
            {
                if (pPoints[i].viewPortType != ViewPortType.View3D)
                {
                    Vector3 curPos;

                    if (pPoints[i].viewPortType == ViewPortType.TOP)
                    {
                        curPos = new Vector3(pPoints[i].Position.x, 0, pPoints[i].Position.z);
                    }
                    else if (pPoints[i].viewPortType == ViewPortType.FORWARD)
                    {
                        curPos = new Vector3(pPoints[i].Position.x, pPoints[i].Position.y, 0);
                    }
                    else
                    {
                        curPos = new Vector3(0, pPoints[i].Position.y, pPoints[i].Position.z);
                    }

                    // Example for a top view with Perpendicular direction and end point 2: the
                    // dimension line runs along z at x = 2, so point (7,0,3) projects to (2,0,3).
                    l1Point = GetFootOfPerpendicular(l3Point, l4Point, curPos);
                    l2Point = GetFootOfPerpendicular(l5Point, l6Point, curPos);

                    // The extension line runs from the point's unflattened position to its foot on
                    // the dimension line.
                    lPoint.Add(pPoints[i].Position);
                    lPoint.Add(l1Point);
                    
                    mPoint.Add(l1Point);
                    m1Point.Add(l2Point);
                }
            }

            // Consecutive feet are joined into dimension segments. Example: 3 points give 3
            // extension lines plus 2 segments, so 5 lines and 10 vertices.
            for (int i = 0; i < mPoint.Count - 1; i++)
            {
                lPoint.Add(mPoint[i]);
                lPoint.Add(mPoint[i + 1]);

                // Labels are shown or hidden from the data's Hide flag on each update. The label
                // for the last point is never activated here, since it starts a segment that does
                // not exist.
                pPoints[i].root.SetActive(!data.Hide);
                // The text sits midway along the offset line, while the distance is measured
                // between feet on the dimension line; both lines are parallel, so the offset does
                // not change the length.
                pPoints[i].TextPosition = m1Point[i] + (m1Point[i + 1] - m1Point[i]) * 0.5f;
                pPoints[i].distance = (mPoint[i] - mPoint[i + 1]).magnitude;
                pPoints[i].text.text = GetPPointText(pPoints[i].distance);
                pPoints[i].UpdateSize();
            }

            // lPoint always holds endpoint pairs, so halving it gives the number of lines to draw
            // and colliders to place.
            int count = lPoint.Count / 2;
            Vector3[] vert = new Vector3[count * 2];

            for (int i = 0; i < count; i++)
            {
                vert[i * 2] = lPoint[i * 2];
                vert[i * 2 + 1] = lPoint[i * 2 + 1];

                var collider = GetBoxCollider(i);

                UpdateCollider(collider, lPoint[i * 2], lPoint[i * 2 + 1]);
            }

            DisableBoxColliders(count);

            int[] index = new int[count * 2];
            for (int i = 0; i < index.Length; i++)
            {
                index[i] = i;
            }

            lineMesh.Clear();

            lineMesh.subMeshCount = 1;
            lineMesh.name = "PPLines";
            lineMesh.vertices = vert;
            lineMesh.SetIndices(index, MeshTopology.Lines, 0);
            lineMesh.RecalculateBounds();
        }

        /// <summary>
        /// Creates a label for every point, the last one included, with border and background
        /// turned off and the root hidden. UpdateLineMesh2d later fills in and shows the labels
        /// that start a segment. Fewer than 2 points only clear the mesh.
        /// </summary>
        private void InitUpdateLineMesh2d(Mesh mesh, List<PPoint> pPoints)
        {
            if (pPoints == null || pPoints.Count < 2)
            {
                mesh.Clear();
                return;
            }

            for (int i = 0; i < pPoints.Count; i++)
            {
                if (pPoints[i].text == null)
                {
                    var (textMeshProUGUI, rawImageBack, rawImageBorder) = CreateTextMesh(pPoints[i].viewPortType);

                    pPoints[i].text = textMeshProUGUI;
                    pPoints[i].border = rawImageBorder;
                    pPoints[i].background = rawImageBack;
                    pPoints[i].border.enabled = false;
                    pPoints[i].background.enabled = false;
                    pPoints[i].root = pPoints[i].text.transform.parent.gameObject;
                    pPoints[i].root.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Asks each point to release its resources before the list is emptied; used before a
        /// rebuild and on Destroy.
        /// </summary>
        private void ClearPPoints()
        {
            foreach (var point in pPoints)
            {
                point.ReleaseResource();
            }

            pPoints.Clear();
        }

        private void SurfaceTick(float interval)
        {
            // Throttle example: at 60 fps deltaTime is about 0.0167 s, so after two frames the sum
            // is 0.0334, above 0.033, and the update runs about every second frame. Any excess
            // time is dropped when the accumulator resets.
            surfaceTickTime += Time.deltaTime;

            if (surfaceTickTime <= interval)
            {
                return;
            }

            surfaceTickTime = 0;

            foreach (var ppoint in pPoints)
            {
                if (ppoint.text)
                {
                    Camera camera = GetCamera(ppoint.viewPortType);

                    // Labels live on UI canvases, so each update converts the world anchor to a
                    // screen pixel position with that viewport's camera.
                    if (ppoint.viewPortType == ViewPortType.View3D)
                    {
                        ppoint.root.transform.position = RectTransformUtility.WorldToScreenPoint(camera, ppoint.TextPosition);

                        ppoint.UpdateSize();

                    } else {
                        Quaternion quaternion = Quaternion.identity;

                        if (m_data.DimensionDirType != DimensionDirType.Horizontal)
                        {
                            if (ppoint.viewPortType == ViewPortType.TOP)
                            {
                                if (camera.transform.position.y > 0)
                                {
                                    if (m_data.DimensionDirType == DimensionDirType.Perpendicular)
                                    {
                                        quaternion = Quaternion.Euler(90, 0, 90);
                                    }
                                    else
                                    {
                                        quaternion = Quaternion.Euler(90, 0, 0);
                                    }
                                }
                                else
                                {
                                    if (m_data.DimensionDirType == DimensionDirType.Perpendicular)
                                    {
                                        quaternion = Quaternion.Euler(-90, 0, 90);
                                    }
                                    else
                                    {
                                        quaternion = Quaternion.Euler(-90, 0, 0);
                                    }
                                }
                            }
                            else
                            if (ppoint.viewPortType == ViewPortType.FORWARD)
                            {
                                if (camera.transform.position.z > 0)
                                {
                                   if (m_data.DimensionDirType == DimensionDirType.Perpendicular)
                                    {
                                        quaternion = Quaternion.Euler(0, 180, 90);
                                    }
                                    else
                                    {
                                        quaternion = Quaternion.Euler(0, 180, 0);
                                    }
                                }
                                else
                                {
                                   if (m_data.DimensionDirType == DimensionDirType.Perpendicular)
                                    {
                                        quaternion = Quaternion.Euler(0, 0, 90);
                                    }
                                    else
                                    {
                                        quaternion = Quaternion.Euler(0, 0, 0);
                                    }
                                }
                            }
                            else if (ppoint.viewPortType == ViewPortType.LEFT)
                            {
                                if (camera.transform.position.x > 0)
                                {
                                   if (m_data.DimensionDirType == DimensionDirType.Perpendicular)
                                    {
                                        quaternion = Quaternion.Euler(0, -90, 90);
                                    }
                                    else
                                    {
                                        quaternion = Quaternion.Euler(0, -90, 0);
                                    }
                                }
                                else
                                {
                                   if (m_data.DimensionDirType == DimensionDirType.Perpendicular)
                                    {
                                        quaternion = Quaternion.Euler(0, 90, 90);
                                    }
                                    else
                                    {
                                        quaternion = Quaternion.Euler(0, 90, 0);
                                    }
                                }
                            }                     
                        }
                        else
                        {
                            if (ppoint.viewPortType == ViewPortType.TOP)
                            {
                                if (camera.transform.position.y > 0)
                                {
                                    quaternion = Quaternion.Euler(90, 0, 0);
                                }
                                else
                                {
                                    quaternion = Quaternion.Euler(-90, 0, 0);
                                }
                            }
                            else if (ppoint.viewPortType == ViewPortType.FORWARD)
                            {
                                if (camera.transform.position.z > 0)
                                {
                                    quaternion = Quaternion.Euler(0, 180, 0);
                                }
                                else
                                {
                                    quaternion = Quaternion.Euler(0, 0, 0);
                                }
                            }
                            else if (ppoint.viewPortType == ViewPortType.LEFT)
                            {
                                if (camera.transform.position.x > 0)
                                {
                                    quaternion = Quaternion.Euler(0, -90, 0);
                                }
                                else
                                {
                                    quaternion = Quaternion.Euler(0, 90, 0);
                                }
                            }
                        }

                        // Perpendicular labels are turned 90 degrees about z so they read along a
                        // vertical dimension line; Horizontal and any other direction stay
                        // unrotated.
                        if (m_data.DimensionDirType == DimensionDirType.Horizontal)
                        {
                            quaternion = Quaternion.identity;
                        }
                        else if (m_data.DimensionDirType == DimensionDirType.Perpendicular)
                        {
                            quaternion = Quaternion.Euler(0, 0, 90);
                        }
                        else
                        {
                            quaternion = Quaternion.identity;
                        }

                        // Aligned labels stay upright in every viewport.
                        if (m_data.Appearance.Type == Model.DimensionTypes.Aligned)
                        {
                            ppoint.root.transform.rotation = Quaternion.identity;

                        }
                        else
                        {
                            ppoint.root.transform.rotation = quaternion;
                        }

                        ppoint.root.transform.position = RectTransformUtility.WorldToScreenPoint(camera, ppoint.TextPosition);

                        ppoint.UpdateSize();
                    }
                }
            }

            // A global unit change is caught by polling; labels on the first Count - 1 points are
            // reformatted from the stored distances without rebuilding the geometry.
            if (mLengthTypes != LengthUnit.LengthTypes)
            {
                mLengthTypes = LengthUnit.LengthTypes;

                for (int i = 0; i < pPoints.Count - 1; i++)
                {
                    pPoints[i].text.text = GetPPointText(pPoints[i].distance);
                    pPoints[i].UpdateSize();
                }
            }

            // Non-aligned layouts are rebuilt on each throttled update because the label offset
            // depends on camera zoom and window layout.
            if (m_data.Appearance.Type != Model.DimensionTypes.Aligned)
            {
                UpdateLineMesh2d();
            }

        }

        public override void EditModeChange(EditModeType editMode)
        {
            base.EditModeChange(editMode);

            switch (editModeType)
            {
                case EditModeType.NormalMode:
                    break;
            }
        }

        public override void Destroy()
        {
            base.Destroy();

            // Label objects are released through the points; destroying the line object also
            // removes the collider objects parented under it.
            ClearPPoints();

            if (lineRender != null)
            {
                GameObject.Destroy(lineRender.gameObject);
            }

            if (lineMaterial != null)
            {
                // The material was created with new Material, so it is destroyed here along with
                // the renderer.
                GameObject.Destroy(lineMaterial);
            }
        }

        /// <summary>
        /// 生成線條
        /// </summary>
        private void CreateLineRender()
        {
            // Created once per entity; later calls keep the existing renderer, mesh and material.
            if (lineRender == null)
            {
                // The line material is created per entity, so setting its colour on selection
                // affects only this dimension.
                lineMaterial = new Material(Shader.Find("Battlehub/RTCommon/LineBillboard"));
                lineMaterial.SetFloat("_Scale", 0.5f);

                //更新顏色
                var color = new Color(
                    m_data.Appearance.DimensionColor.r / 255f,
                    m_data.Appearance.DimensionColor.g / 255f,
                    m_data.Appearance.DimensionColor.b / 255f,
                    m_data.Appearance.DimensionColor.a / 255f
                );
                lineMaterial.SetColor("_Color", color);

                // Depth comparison is set to Always, so the lines are drawn even where scene
                // geometry lies in front of them.
                lineMaterial.SetInt("_HandleZTest", (int)UnityEngine.Rendering.CompareFunction.Always);

                var obj = new GameObject("Lines")
                {
                    transform =
                    {
                        position = Vector3.zero
                    }
                };

                MeshFilter meshFilter = obj.AddComponent<MeshFilter>();
                // The mesh is kept in lineMesh and refilled in place by the update methods instead
                // of being replaced.
                meshFilter.sharedMesh = new Mesh();

                MeshRenderer meshRenderer = obj.AddComponent<MeshRenderer>();

                meshRenderer.material = lineMaterial;
                meshRenderer.enabled = isVisible;
                lineRender = meshRenderer;

                lineMesh = meshFilter.sharedMesh;

                meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                meshRenderer.receiveShadows = false;

                // Parenting under _model places the line beneath the entity's game object, so
                // _model must exist first.
                obj.transform.SetParent(_model.transform);
            }
        }

        /// <summary>
        /// Builds one label: a root object on the viewport's mask canvas with three children, added
        /// so that the background is first, the border second and the text last. UI draws later
        /// siblings on top, so the text shows over the border, which shows over the background.
        /// </summary>
        private (TextMeshProUGUI, RawImage, RawImage) CreateTextMesh(ViewPortType viewPortType)
        {
            GameObject bg = new GameObject("line");
            bg.transform.SetParent(GetCanvas(viewPortType).transform);

            SetLayer(bg, viewPortType);

            GameObject textObj = new GameObject("linetext");
            TextMeshProUGUI textMesh = textObj.AddComponent<TextMeshProUGUI>();
            // Anchors stretch to the parent and the ContentSizeFitter sizes the text to its
            // preferred width and height.
            textMesh.font = TMP_Settings.defaultFontAsset;

            var textRect = textMesh.rectTransform;
            textRect.sizeDelta = Vector3.zero;
            textRect.anchoredPosition = Vector3.zero;
            textRect.anchorMin = new Vector2(0f, 0f);
            textRect.anchorMax = new Vector2(1f, 1f);
            textRect.pivot = new Vector2(0.5f, 0.5f);

            ContentSizeFitter contentSizeFitter = textObj.AddComponent<ContentSizeFitter>();
            contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            textMesh.fontSize = m_data.Appearance.Size;
            textMesh.horizontalAlignment = HorizontalAlignmentOptions.Center;
            textMesh.verticalAlignment = VerticalAlignmentOptions.Middle;

            Color textColor = new Color(
                m_data.Appearance.TextColor.r / 255f,
                m_data.Appearance.TextColor.g / 255f,
                m_data.Appearance.TextColor.b / 255f,
                m_data.Appearance.TextColor.a / 255f
            );

            textMesh.color = textColor;

            textMesh.raycastTarget = false;
            // Placeholder text, replaced with a formatted length or the object name when the mesh
            // is first built.
            textMesh.text = "00000";

            GameObject borderObj = new GameObject("backgroundQuad");
            borderObj.transform.parent = bg.transform;
            borderObj.transform.SetSiblingIndex(1);
            RawImage rawImageBorder = borderObj.AddComponent<RawImage>();
            rawImageBorder.raycastTarget = false;
            rawImageBorder.color = Color.gray;

            var borderRect = rawImageBorder.rectTransform;
            borderRect.anchorMin = new Vector2(0f, 0f);
            borderRect.anchorMax = new Vector2(1f, 1f);
            borderRect.pivot = new Vector2(0.5f, 0.5f);

            // The black background is 52 by 22 against the border's 50 by 20, so a thin dark edge
            // shows around the grey border.
            rawImageBorder.rectTransform.sizeDelta = new Vector2(50, 20);

            GameObject backgroundObj = new GameObject("backgroundQuad");
            backgroundObj.transform.parent = bg.transform;
            backgroundObj.transform.SetAsFirstSibling();
            RawImage rawImageBack = backgroundObj.AddComponent<RawImage>();

            rawImageBack.color = Color.black;
            rawImageBack.raycastTarget = false;

            var backRect = rawImageBack.rectTransform;
            backRect.anchorMin = new Vector2(0f, 0f);
            backRect.anchorMax = new Vector2(1f, 1f);
            backRect.pivot = new Vector2(0.5f, 0.5f);

            rawImageBack.rectTransform.sizeDelta = new Vector2(52, 22);

            textObj.transform.SetParent(bg.transform);

            return (textMesh, rawImageBorder, rawImageBack);
        }

        /// <summary>
        /// Puts a label root on the layer of the camera for its viewport; None and any other value
        /// leave the layer unchanged.
        /// </summary>
        private void SetLayer(GameObject obj, ViewPortType viewPortType)
        {
            switch (viewPortType)
            {
                case ViewPortType.View3D:
                    {
                        obj.layer = lindex3DCam;
                    }
                    break;
                case ViewPortType.TOP:
                    {
                        obj.layer = lindexTopCam;
                    }
                    break;
                case ViewPortType.FORWARD:
                    {
                        obj.layer = lindexFwdCam;
                    }
                    break;
                case ViewPortType.LEFT:
                    {
                        obj.layer = lindexLeftCam;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same mapping for the line object. Before CreateLineRender has run there is nothing to
        /// move, so the call returns.
        /// </summary>
        private void SetLayer(ViewPortType viewPortType)
        {
            if (lineRender == null)
            {
                return;
            }

            switch (viewPortType)
            {
                case ViewPortType.View3D:
                    {
                        lineRender.gameObject.layer = lindex3DCam;
                    }
                    break;
                case ViewPortType.TOP:
                    {
                        lineRender.gameObject.layer = lindexTopCam;
                    }
                    break;
                case ViewPortType.FORWARD:
                    {
                        lineRender.gameObject.layer = lindexFwdCam;
                    }
                    break;
                case ViewPortType.LEFT:
                    {
                        lineRender.gameObject.layer = lindexLeftCam;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 尺寸線初始，展示是3D or 2D
        /// </summary>
        private void InitPpoints()
        {
            // Rebuilds the point list from the data, giving every point the dimension's current
            // viewport. Null data points leave the list empty.
            DimensionObject dimension = m_data;

            pPoints.Clear();

            if (dimension.PPoints == null)
            {
                return;
            }

            for (int i = 0; i < dimension.PPoints.Length; i++)
            {
                PPoint ppoint = new PPoint();
                ppoint.viewPortType = dimension.ViewPortType;
                ppoint.Position = new Vector3(dimension.PPoints[i].X, dimension.PPoints[i].Y, dimension.PPoints[i].Z);
                pPoints.Add(ppoint);
            }
        }

        /// <summary>
        /// Projects a point onto the infinite line through two points: the dot product with the
        /// unit direction gives the signed distance along the line from linePoint1. Example: line
        /// (2,0,5) to (2,0,-5) and point (7,0,3) give a projection of 2 and a foot of (2,0,3).
        /// </summary>
        private Vector3 GetFootOfPerpendicular(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
        {
            Vector3 lineDirection = (linePoint2 - linePoint1).normalized;

            float scalarProjection = Vector3.Dot(point - linePoint1, lineDirection);

            Vector3 footOfPerpendicular = linePoint1 + scalarProjection * lineDirection;

            return footOfPerpendicular;
        }

        /// <summary>
        /// Maps a viewport to the editor's camera; None or any other value returns null.
        /// </summary>
        public Camera GetCamera(ViewPortType viewPortType)
        {
            Camera camera = null;

            if (viewPortType == ViewPortType.View3D)
            {
                camera = m_editor.MainCamera;
            }
            else if (viewPortType == ViewPortType.TOP)
            {
                camera = m_editor.TopCamera;
            }
            else if (viewPortType == ViewPortType.FORWARD)
            {
                camera = m_editor.FwdCamera;
            }
            else if (viewPortType == ViewPortType.LEFT)
            {
                camera = m_editor.LeftCamera;
            }

            return camera;
        }

        /// <summary>
        /// Uses the last applied viewport snapshot rather than the data's current value.
        /// </summary>
        public Camera GetCamera()
        {
            Camera camera = null;

            if (viewPortType == ViewPortType.View3D)
            {
                camera = m_editor.MainCamera;
            }
            else if (viewPortType == ViewPortType.TOP)
            {
                camera = m_editor.TopCamera;
            }
            else if (viewPortType == ViewPortType.FORWARD)
            {
                camera = m_editor.FwdCamera;
            }
            else if (viewPortType == ViewPortType.LEFT)
            {
                camera = m_editor.LeftCamera;
            }

            return camera;
        }

        /// <summary>
        /// Label canvases are the editor's viewport mask rects, so labels are placed within that
        /// viewport's on-screen area.
        /// </summary>
        private RectTransform GetCanvas(ViewPortType viewPortType)
        {
            RectTransform canvas = null;

            if (viewPortType == ViewPortType.View3D)
            {
                canvas = m_editor.MainMask.rectTransform;
            }
            else if (viewPortType == ViewPortType.TOP)
            {
                canvas = m_editor.TopMask.rectTransform;
            }
            else if (viewPortType == ViewPortType.FORWARD)
            {
                canvas = m_editor.FwdMask.rectTransform;
            }
            else if (viewPortType == ViewPortType.LEFT)
            {
                canvas = m_editor.LeftMask.rectTransform;
            }

            return canvas;
        }

        /// <summary>
        /// True when the viewport, direction type or dimension type differs from the last applied
        /// snapshot; these are the values that decide the layout.
        /// </summary>
        private bool IsUpdateDim()
        {
            if (viewPortType != m_data.ViewPortType || dimensionDirType != m_data.DimensionDirType ||
                dimensionTypes != m_data.Appearance.Type)
            {
                return true;
            }

            return false;
        }

        private void UpdateDimData()
        {
            viewPortType = m_data.ViewPortType;
            dimensionDirType = m_data.DimensionDirType;
            dimensionTypes = m_data.Appearance.Type;
        }

        /// <summary>
        /// Pre-creates 8 disabled colliders under the line object; needs lineRender, so it runs
        /// after CreateLineRender.
        /// </summary>
        private void CreateColliders()
        {
            for (int i = 0; i < 8; i++)
            {
                GameObject boxObj = new GameObject(string.Format("BoxCollider_{0}", i));
                boxObj.transform.SetParent(lineRender.gameObject.transform);
                BoxCollider collider = boxObj.AddComponent<BoxCollider>();
                collider.enabled = false;           // 対象外にする
                boxPool.Add(collider);
            }
        }

        /// <summary>
        /// Colliders are enabled on request but never disabled here; DisableBoxColliders turns off
        /// the ones beyond the current segment count.
        /// </summary>
        private BoxCollider GetBoxCollider(int index)
        {
            // すでに生成したオブジェクトは返却する
            if (index < boxPool.Count)
            {
                // 対象にする
                boxPool[index].enabled = true;
                return boxPool[index];
            }

            // 最大数を超えるときは新規作成する
            GameObject boxObj = new GameObject(string.Format("BoxCollider_{0}", index));
            boxObj.transform.SetParent(lineRender.gameObject.transform);
            BoxCollider collider = boxObj.AddComponent<BoxCollider>();
            collider.enabled = true;        // 対象にする
            // Callers ask for indices in ascending order from zero, so the new collider lands at
            // position index in the pool.
            boxPool.Add(collider);

            return collider;
        }

        private void DisableBoxColliders(int from)
        {
            for (int i = from; i < boxPool.Count; i++)
            {
                boxPool[i].enabled = false;
            }
        }

        /// <summary>
        /// Centres a box on the segment and turns its local z axis along it, e.g. a = (0,0,0), b =
        /// (0,0,4) gives centre (0,0,2) and size (0.2, 0.2, 4). A zero-length segment keeps the
        /// previous rotation and gets zero depth.
        /// </summary>
        private void UpdateCollider(BoxCollider collider, Vector3 a, Vector3 b)
        {
            // コライダー設定
            collider.gameObject.transform.position = (a + b) / 2;

            var sub = b - a;

            if (sub != Vector3.zero)
            {
                collider.gameObject.transform.rotation = Quaternion.LookRotation(sub);
            }

            var length = sub.magnitude;
            collider.size = new Vector3(0.2f, 0.2f, length);
            collider.center = Vector3.zero;
        }

        /// <summary>
        /// With UseObjectName set, every label shows the object's name instead of a length.
        /// </summary>
        private string GetPPointText(float distance)
        {
            if (m_data.Appearance.UseObjectName)
            {
                return data.ObjName;
            }

            return LengthUnit.LengthFormmat(distance);
        }

        /// <summary>
        /// Returns the average of the point positions, e.g. (0,0,0) and (2,0,4) give (1,0,2); with
        /// no points it returns Vector3.zero.
        /// </summary>
        public Vector3 GetCenter()
        {
            Vector3 center = Vector3.zero;

            if (pPoints != null)
            {
                foreach (PPoint pPoint in pPoints)
                {
                    center += pPoint.Position;
                }
            }

            if (pPoints.Count > 0)
            {
                center /= pPoints.Count;
            }
            
            return center;
        }
    }
}
