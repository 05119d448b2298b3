/*
 * Implements a point-moving gizmo. Three thin lines cross at the handle's position along
 * world-aligned X, Y and Z. They are drawn through a command buffer on an RTECamera added to the
 * window camera, and child MeshColliders with matching rotation and scale let a physics raycast
 * pick an axis. HitTest rebuilds the handle matrix and its inverse, and OnBeginDrag and OnDrag use
 * them to build the drag plane and to turn pointer motion into an axis-constrained move. OnDrag
 * pins each local coordinate to ±500, honors position locks, steps by the grid unit when one is
 * set, and rolls back moves past 95% of the camera's far clip distance.
 */
using System;
using System.Linq;
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using UnityEngine;
using UnityEngine.Rendering;

namespace LorviZa.View3D
{
    /// <summary>
    /// Execution order 1 runs this after default-order scripts and after DisPointHandleInput at
    /// -65, so its Update follows the input component's.
    /// </summary>
    [DefaultExecutionOrder(1)]
    public class DisPointHandle : BaseHandle
    {
        /// <summary>
        /// Added to the window camera in Start; its refresh event calls CommandBuffer, and
        /// OnDestroy unsubscribes and removes it.
        /// </summary>
        private IRTECamera rteCamera;

        public float GridSize = 1.0f;
        /// <summary>
        /// Written to each line material's _Dot property only in RebuildMesh, so a change takes
        /// effect at the next enable.
        /// </summary>
        public float Dot = 1.0f;

        public override float SizeOfGrid
        {
            get { return GridSize; }
            set { GridSize = value; }
        }

        /// <summary>
        /// Reported to the base class as the current grid unit; it mirrors GridSize.
        /// </summary>
        protected override float CurrentGridUnitSize
        {
            get { return SizeOfGrid; }
        }

        /// <summary>
        /// Unsnapped position that accumulates raw drag motion while grid stepping is on;
        /// m_currentPosition is the stepped position actually applied. Both restart at Position in
        /// OnBeginDrag.
        /// </summary>
        private Vector3 m_cursorPosition;
        private Vector3 m_currentPosition;
        /// <summary>
        /// Last drag-plane hit point; OnDrag measures motion from it and advances it only when a
        /// move is kept.
        /// </summary>
        private Vector3 m_prevPoint;
        /// <summary>
        /// Handle matrix (position, rotation, optional Z flip) and its inverse, refreshed in
        /// HitTest and read by the drag code.
        /// </summary>
        private Matrix4x4 m_matrix;
        private Matrix4x4 m_inverse;
        private Vector2 m_prevMousePosition;
        /// <summary>
        /// Selection seen on the previous update, so OnMouseHandle fires only when it changes.
        /// </summary>
        private RuntimeHandleAxis oldAxis = RuntimeHandleAxis.None; 
        private Mesh m_xline;
        private Mesh m_yline;
        private Mesh m_zline;
        private Material m_lineMaterialX;
        private Material m_lineMaterialY;
        private Material m_lineMaterialZ;
        /// <summary>
        /// Picking colliders for the three lines; created once in RebuildMesh, kept across disable,
        /// destroyed in OnDestroy.
        /// </summary>
        private MeshCollider m_colliderX;
        private MeshCollider m_colliderY;
        private MeshCollider m_colliderZ;
        public override Vector3 Position
        {
            get { return transform.position; }
            set
            {
                transform.position = value;
            }
        }

        protected override void Start()
        {
            base.Start();
            // Start runs after OnEnable, so materials, meshes and colliders already exist when the
            // first command buffer is built.
            rteCamera = Window.Camera.gameObject.AddComponent<RTECamera>();
            rteCamera.Event = CameraEvent.AfterForwardAlpha;
            rteCamera.CommandBufferRefresh += CommandBuffer;
            rteCamera.RefreshCommandBuffer();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            RebuildMesh();

            // Reuses an input component already bound to this handle; otherwise adds a
            // DisPointHandleInput and binds it.
            BaseHandleInput input = GetComponent<BaseHandleInput>();
            if (input == null || input.Handle != this)
            {
                input = gameObject.AddComponent<DisPointHandleInput>();
                input.Handle = this;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Cleanup();
        }

        protected override void UpdateOverride()
        {
            base.UpdateOverride();
            // Raises OnMouseHandle with true while any axis is selected and false when the
            // selection returns to None.
            if (oldAxis != SelectedAxis)
            {
                OnMouseHandle?.Invoke(this, SelectedAxis == RuntimeHandleAxis.None ? false : true);
                oldAxis = SelectedAxis;
            }
            if (rteCamera != null)
            {
                // Rebuilt every update so line scale, colors and highlight follow the camera and
                // the handle.
                rteCamera.RefreshCommandBuffer();
            }
            // While the view tool is active no axis stays selected.
            if (Editor.Tools.IsViewing)
            {
                SelectedAxis = RuntimeHandleAxis.None;
                return;
            }
        
            if (IsWindowActive)
            {
                bool isPointerOver = Window.IsPointerOver;
            }
        }

        protected override void OnDrop()
        {
            base.OnDrop();
        }

        public override void BeginDrag()
        {
            base.BeginDrag();
        }

        public override void EndDrag()
        {
            base.EndDrag();
        }

        /// <summary>
        /// Returns false to refuse the drag. Plane selections take a plane from the current handle
        /// matrix, and single axes pass their direction to GetDragPlane. Either way the pointer ray
        /// must hit the plane, and the hit seeds m_prevPoint.
        /// </summary>
        protected override bool OnBeginDrag()
        {
            if (!base.OnBeginDrag())
            {
                return false;
            }
            // Stepped and unstepped positions restart here so grid stepping counts from the
            // current position.
            m_currentPosition = Position;
            m_cursorPosition = Position;
            if (SelectedAxis == RuntimeHandleAxis.XZ)
            {
                DragPlane = GetDragPlane(m_matrix, Vector3.up);
                return GetPointOnDragPlane(Window.Pointer, out m_prevPoint);
            }
            else if (SelectedAxis == RuntimeHandleAxis.YZ)
            {
                DragPlane = GetDragPlane(m_matrix, Vector3.right);
                return GetPointOnDragPlane(Window.Pointer, out m_prevPoint);
            }
            else if (SelectedAxis == RuntimeHandleAxis.XY)
            {
                DragPlane = GetDragPlane(m_matrix, Vector3.forward);
                return GetPointOnDragPlane(Window.Pointer, out m_prevPoint);
            }
            else if (SelectedAxis != RuntimeHandleAxis.None)
            {
                Vector3 planeNormal = Vector3.zero;
                switch (SelectedAxis)
                {
                    case RuntimeHandleAxis.X:
                        planeNormal = Vector3.right;
                        break;
                    case RuntimeHandleAxis.Y:
                        planeNormal = Vector3.up;
                        break;
                    case RuntimeHandleAxis.Z:
                        planeNormal = Vector3.forward;
                        break;
                }

                DragPlane = GetDragPlane(planeNormal);
                bool result = GetPointOnDragPlane(Window.Pointer, out m_prevPoint);
                // A single-axis drag whose plane the pointer misses drops the selection; plane
                // drags keep it.
                if (!result)
                {
                    SelectedAxis = RuntimeHandleAxis.None;
                }

                return result;
            }

            return false;
        }

        protected override void OnDrag()
        {
            if (GetPointOnDragPlane(Window.Pointer, out var point))
            {
                // Pointer motion since the last call, in handle space. distance keeps the full
                // length before masking, so an axis move is as long as the whole motion: local
                // motion (3, 4, 0) on X gives distance 5, masked delta (3, 0, 0), and a 5-unit
                // step along the handle's X.
                Vector3 delta = m_inverse.MultiplyVector(point - m_prevPoint);
                float distance = delta.magnitude;

                switch (SelectedAxis)
                {
                    case RuntimeHandleAxis.X:
                        delta.y = 0.0f;
                        delta.z = 0.0f;
                        break;
                    case RuntimeHandleAxis.Y:
                        delta.x = 0.0f;
                        delta.z = 0.0f;
                        break;
                    case RuntimeHandleAxis.Z:
                        delta.x = 0.0f;
                        delta.y = 0.0f;
                        break;
                }

                Vector3 delta2 = m_matrix.MultiplyVector(delta).normalized * distance;
                Vector3 originalLcoal = transform.localPosition;
                // Predicted local position after this step, used only to test the ±500 bounds.
                Vector3 ori = delta2 + transform.localPosition;

                // A coordinate that would pass ±500 is pinned to the bound on the side the masked
                // delta points, and its delta is zeroed so the move below leaves it there; x at
                // 499.5 with a +1 step predicts 500.5, so x becomes 500. originalLcoal carries
                // earlier pins into later checks.
                if (Mathf.Abs(ori.x) > 500f)
                {
                    if(delta.x > 0)
                    {
                        originalLcoal.x = 500;
                    }
                    else
                    {
                        originalLcoal.x = -500;
                    }
                    delta.x = 0;
                    transform.localPosition = originalLcoal;
                }

                if (Mathf.Abs(ori.y) > 500f)
                {
                    if (delta.y > 0)
                    {
                        originalLcoal.y = 500;
                    }
                    else
                    {
                        originalLcoal.y = -500;
                    }
                    delta.y = 0;
                    transform.localPosition = originalLcoal;
                }

                if (Mathf.Abs(ori.z) > 500f)
                {
                    if (delta.z > 0)
                    {
                        originalLcoal.z = 500;
                    }
                    else
                    {
                        originalLcoal.z = -500;
                    }
                    delta.z = 0;
                    transform.localPosition = originalLcoal;
                }

                // Components locked by the shared lock object are removed from the motion.
                if (SharedLockObject != null)
                {
                    if (SharedLockObject.PositionX)
                        delta.x = 0;
                    if (SharedLockObject.PositionY)
                        delta.y = 0;
                    if (SharedLockObject.PositionZ)
                        delta.z = 0;
                }

                // Snapshot taken after any pinning, restored if the far-clip test rejects the
                // move.
                Vector3 originalPosition = Position;
                Vector3 originalCurrentPosition = m_currentPosition;
                // With no grid unit the point follows the pointer directly and both tracked
                // positions follow it.
                if (EffectiveGridUnitSize == 0)
                {
                    // Renormalizing to distance spreads the full motion over the components that
                    // survived pinning and locks; if none survived, normalized yields zero and
                    // nothing moves.
                    delta = m_matrix.MultiplyVector(delta).normalized * distance;
                    transform.position += delta;
                    m_currentPosition = Position;
                    m_cursorPosition = Position;
                }
                else
                {
                    delta = m_matrix.MultiplyVector(delta).normalized * distance;
                    m_cursorPosition += delta;

                    Vector3 actualDelta = m_cursorPosition - m_currentPosition;
                    Vector3 newDelta = Vector3.zero;
                    // The applied position moves one grid unit per axis once the cursor leads it
                    // by two thirds of a unit (the 1.5 factor). With a unit of 1, a lead of 0.7
                    // gives 1.05 and steps by 1, while 0.6 gives 0.9 and waits; at most one unit
                    // per axis is taken per call.
                    if (Mathf.Abs(actualDelta.x * 1.5f) >= EffectiveGridUnitSize)
                    {
                        newDelta.x = EffectiveGridUnitSize * Mathf.Sign(actualDelta.x);
                    }

                    if (Mathf.Abs(actualDelta.y * 1.5f) >= EffectiveGridUnitSize)
                    {
                        newDelta.y = EffectiveGridUnitSize * Mathf.Sign(actualDelta.y);
                    }

                    if (Mathf.Abs(actualDelta.z * 1.5f) >= EffectiveGridUnitSize)
                    {
                        newDelta.z = EffectiveGridUnitSize * Mathf.Sign(actualDelta.z);
                    }

                    m_currentPosition += newDelta;
                    Position = m_currentPosition;




                    // SnapToGrid also applies GetGridOffset for SizeOfGrid to the stepped
                    // position, skipped when that size is about zero.
                    if (SnapToGrid)
                    {
                        float gridUnitSize = SizeOfGrid;
                        if (!Mathf.Approximately(gridUnitSize, 0))
                        {
                            newDelta = GetGridOffset(gridUnitSize, Position);

                            m_currentPosition += newDelta;
                            Position = m_currentPosition;
                        }
                    }
                }

                // A move that would place the point beyond 95% of the far clip distance is undone;
                // m_prevPoint stays put, so the same motion is measured again next call.
                float m_maxClipOfCameraFar = Window.Camera.farClipPlane * 0.95f;
                Vector3 displacementToCamera = Position - Window.Camera.transform.position;
                if (displacementToCamera.magnitude > m_maxClipOfCameraFar)
                {
                    Position = originalPosition;
                    m_currentPosition = originalCurrentPosition;
                    return;
                }



                m_prevPoint = point;
            }
        }

        /// <summary>
        /// Fills the camera's command buffer with the three lines and matches the colliders to
        /// them. l1, l2 and l3 are the camera's distances from the world X, Y and Z axes; the
        /// smallest (at least 1) sets thickness, and ten times the largest sets length and fade
        /// distance. For a camera at (0, 10, -10): l1 ≈ 14.1 and l2 = l3 = 10, so thickness is 10
        /// and length 141.
        /// </summary>
        protected void CommandBuffer(IRTECamera camera)
        {
            CommandBuffer buf = camera.CommandBuffer;

            // Orthographic cameras use (1, 1, 1), giving each distance √2, so thickness is about
            // 1.41 and length about 14.1.
            Vector3 pos = camera.Camera.orthographic ? Vector3.one : camera.Camera.transform.position;

            float l1 = Mathf.Sqrt(Mathf.Pow(Mathf.Abs(pos.y), 2.0f) + Mathf.Pow(Mathf.Abs(pos.z), 2.0f));

            float l2 = Mathf.Sqrt(Mathf.Pow(Mathf.Abs(pos.x), 2.0f) + Mathf.Pow(Mathf.Abs(pos.z), 2.0f));

            float l3 = Mathf.Sqrt(Mathf.Pow(Mathf.Abs(pos.x), 2.0f) + Mathf.Pow(Mathf.Abs(pos.y), 2.0f));

            float size = Mathf.Max(Mathf.Min(l1, l2, l3), 1);

            float distScale = Mathf.Max(l1, l2, l3);

            // Colors are reset first because SetGridAlpha reads _GridColor and overwrites only its
            // alpha.
            SetColor();
            SetGridAlpha(camera.Camera, m_lineMaterialX, 1.0f, distScale * 10);
            SetGridAlpha(camera.Camera, m_lineMaterialY, 1.0f, distScale * 10);
            SetGridAlpha(camera.Camera, m_lineMaterialZ, 1.0f, distScale * 10);
            // Identity keeps the line mesh on its local Z, a 90° yaw turns it onto X and a 90°
            // pitch onto Y.
            buf.DrawMesh(m_xline, Matrix4x4.TRS(Position, Quaternion.Euler(0, 90, 0), new Vector3(size, size, distScale* 10)), m_lineMaterialX);
            buf.DrawMesh(m_zline, Matrix4x4.TRS(Position, Quaternion.identity, new Vector3(size, size, distScale * 10)), m_lineMaterialZ);
            buf.DrawMesh(m_yline, Matrix4x4.TRS(Position, Quaternion.Euler(90, 0, 0), new Vector3(size, size, distScale * 10)), m_lineMaterialY);

            // Colliders get the same rotation and scale as the drawn lines so HitTest raycasts
            // match what is drawn; they sit at the handle's origin as children.
            m_colliderX.transform.rotation = Quaternion.Euler(0, 90, 0);
            m_colliderZ.transform.rotation = Quaternion.identity;
            m_colliderY.transform.rotation = Quaternion.Euler(90, 0, 0);
            m_colliderX.transform.localScale = new Vector3(size, size, distScale * 10);
            m_colliderZ.transform.localScale = new Vector3(size, size, distScale * 10);
            m_colliderY.transform.localScale = new Vector3(size, size, distScale * 10);

        }

        /// <summary>
        /// Refreshes m_matrix and m_inverse from the current pose, flipping Z when
        /// Appearance.InvertZAxis is set, before picking; the drag code reuses them.
        /// </summary>
        public override RuntimeHandleAxis HitTest(out float distance)
        {
            m_matrix = Matrix4x4.TRS(Position, Rotation, Appearance.InvertZAxis ? new Vector3(1, 1, -1) : Vector3.one);
            m_inverse = m_matrix.inverse;
            return HitTest(Window.Pointer, out distance);
        }

        /// <summary>
        /// Only the nearest physics hit counts, and only if it is one of the three colliders, so
        /// anything nearer along the ray blocks the pick. Without a match the result is None at
        /// infinite distance.
        /// </summary>
        public RuntimeHandleAxis HitTest(Ray ray, out float distance)
        {
            Collider hittedCollider = null;
            float hitDistance = float.MaxValue;
            Collider[] colliders = new Collider[] { m_colliderX, m_colliderY, m_colliderZ };
            if (Physics.Raycast(ray, out var hit) && colliders.Contains(hit.collider))
            {
                hittedCollider = hit.collider;
                hitDistance = hit.distance;
            }

            distance = hitDistance;

            if (hittedCollider == m_colliderX)
            {
                return RuntimeHandleAxis.X;
            }

            if (hittedCollider == m_colliderY)
            {
                return RuntimeHandleAxis.Y;
            }

            if (hittedCollider == m_colliderZ)
            {
                return RuntimeHandleAxis.Z;
            }

            distance = float.PositiveInfinity;
            return RuntimeHandleAxis.None;
        }

        /// <summary>
        /// Cleanup runs first so previous materials and meshes are destroyed before new ones are
        /// made. Colliders are created once as children on layer RuntimeGraphicsLayer plus the
        /// window index; later rebuilds only give them the new meshes.
        /// </summary>
        private void RebuildMesh()
        {
            Cleanup();

            m_lineMaterialX = new Material(Shader.Find("Battlehub/RTHandles/Grid"));
            m_lineMaterialY = new Material(Shader.Find("Battlehub/RTHandles/Grid"));
            m_lineMaterialZ = new Material(Shader.Find("Battlehub/RTHandles/Grid"));

            m_xline = Appearance.CreateCylinderLine(1, 0.005f);
            m_zline = Appearance.CreateCylinderLine(1, 0.005f);
            m_yline = Appearance.CreateCylinderLine(1, 0.005f);

            m_lineMaterialX.SetFloat("_Dot", Dot);
            m_lineMaterialY.SetFloat("_Dot", Dot);
            m_lineMaterialZ.SetFloat("_Dot", Dot);

            if (m_colliderX == null)
            {
                GameObject xlnGO = new GameObject("ColliderX");
                m_colliderX = xlnGO.AddComponent<MeshCollider>();
                m_colliderX.sharedMesh = m_xline;
                xlnGO.transform.SetParent(transform, false);
                xlnGO.layer = Editor.CameraLayerSettings.RuntimeGraphicsLayer + Window.Index;
            }
            else
            {
                m_colliderX.sharedMesh = m_xline;
            }

            if (m_colliderY == null)
            {
                GameObject ylnGO = new GameObject("ColliderY");
                m_colliderY = ylnGO.AddComponent<MeshCollider>();
                m_colliderY.sharedMesh = m_yline;
                ylnGO.transform.SetParent(transform, false);
                ylnGO.layer = Editor.CameraLayerSettings.RuntimeGraphicsLayer + Window.Index;
            }
            else
            {
                m_colliderY.sharedMesh = m_yline;
            }

            if (m_colliderZ == null)
            {
                GameObject zlnGO = new GameObject("ColliderZ");
                m_colliderZ = zlnGO.AddComponent<MeshCollider>();
                m_colliderZ.sharedMesh = m_zline;
                zlnGO.transform.SetParent(transform, false);
                zlnGO.layer = Editor.CameraLayerSettings.RuntimeGraphicsLayer + Window.Index;
            }
            else
            {
                m_colliderZ.sharedMesh = m_zline;
            }
        }

        /// <summary>
        /// Changes only the alpha of _GridColor, keeping its RGB, and sets the fade distance;
        /// orthographic cameras also pass their size.
        /// </summary>
        private void SetGridAlpha(Camera camera, Material gridMaterial, float alpha, float fadeDistance)
        {
            Color c = gridMaterial.GetColor("_GridColor");
            c.a = alpha;
            gridMaterial.SetColor("_GridColor", c);
            gridMaterial.SetFloat("_FadeDistance", fadeDistance);
            if (camera.orthographic)
            {
                gridMaterial.SetFloat("_CameraSize", camera.orthographicSize);
            }
        }

        /// <summary>
        /// Resets each line to its axis color, then, unless the handle is locked, paints the
        /// selected single axis in the selection color; plane selections such as XY highlight
        /// nothing.
        /// </summary>
        private void SetColor()
        {
            if (m_lineMaterialX != null)
            {
                m_lineMaterialX.SetColor("_GridColor", Appearance.Colors.XColor);
            }

            if (m_lineMaterialY != null)
            {
                m_lineMaterialY.SetColor("_GridColor", Appearance.Colors.YColor);
            }

            if (m_lineMaterialZ != null)
            {
                m_lineMaterialZ.SetColor("_GridColor", Appearance.Colors.ZColor);
            }

            if (lockHandle)
            {
                return;
            }


            switch (SelectedAxis)
            {
                case RuntimeHandleAxis.X:
                    if (m_lineMaterialX != null)
                    {
                        m_lineMaterialX.SetColor("_GridColor", Appearance.Colors.SelectionColor);
                    }

                    break;
                case RuntimeHandleAxis.Y:
                    if (m_lineMaterialY != null)
                    {
                        m_lineMaterialY.SetColor("_GridColor", Appearance.Colors.SelectionColor);
                    }

                    break;
                case RuntimeHandleAxis.Z:
                    if (m_lineMaterialZ != null)
                    {
                        m_lineMaterialZ.SetColor("_GridColor", Appearance.Colors.SelectionColor);
                    }
                    break;
            }
        }

        /// <summary>
        /// Destroys materials and meshes only; colliders are kept and get new meshes in
        /// RebuildMesh.
        /// </summary>
        private void Cleanup()
        {
            if (m_lineMaterialX != null)
            {
                Destroy(m_lineMaterialX);
            }

            if (m_lineMaterialY != null)
            {
                Destroy(m_lineMaterialY);
            }

            if (m_lineMaterialZ != null)
            {
                Destroy(m_lineMaterialZ);
            }

            if (m_xline != null)
            {
                Destroy(m_xline);
            }

            if (m_yline != null)
            {
                Destroy(m_yline);
            }

            if (m_zline != null)
            {
                Destroy(m_zline);
            }
        }

        /// <summary>
        /// Unsubscribes before removing the camera component, then destroys each collider with its
        /// game object, then materials and meshes.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (rteCamera != null)
            {
                rteCamera.CommandBufferRefresh -= CommandBuffer;
                Destroy((RTECamera)rteCamera);
            }
            if (m_colliderX != null)
            {
                Destroy(m_colliderX);
                Destroy(m_colliderX.gameObject);
            }

            if (m_colliderY != null)
            {
                Destroy(m_colliderY);
                Destroy(m_colliderY.gameObject);
            }

            if (m_colliderZ != null)
            {
                Destroy(m_colliderZ);
                Destroy(m_colliderZ.gameObject);
            }

            Cleanup();
        }

        /// <summary>
        /// Re-raises OnMouseHandle with the current selection state even when it has not changed.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            OnMouseHandle?.Invoke(this, SelectedAxis == RuntimeHandleAxis.None ? false : true);
        }
    }
}
