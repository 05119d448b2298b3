// Stand-in for the project's customised Battlehub handle base (BaseHandle, BaseHandleInput,
// ScaleHandle): the drag cycle, the drag-plane maths and the handle input. This customisation types
// BaseHandle.Tool as the scripts' own EntityHandleTool and its events as the scripts'
// BaseHandleUnityEvent / OnMouseHandleUnityEvent, so this one file is compiled with the scripts
// (LorviZa.View3D.csproj) rather than into the Battlehub stand-in assembly. The scripts name these
// types without importing a Battlehub namespace, so they are in the global namespace.
using System.Collections.Generic;
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using LorviZa.View3D;
using UnityEngine;

    /// <summary>
    /// A transform handle: <see cref="BeginDrag"/> hit-tests the pointer and starts a drag on the
    /// selected axis, the input calls <see cref="Drag"/> handling each frame, <see cref="EndDrag"/> drops.
    /// </summary>
    public abstract class BaseHandle : BaseHandleBase
    {
        private static readonly List<BaseHandle> s_All = new List<BaseHandle>();
        /// <summary>Every handle that has woken up and is not destroyed.</summary>
        public static BaseHandle[] AllHandles => s_All.ToArray();
        public BaseHandleUnityEvent BeforeDrag = new BaseHandleUnityEvent();
        public BaseHandleUnityEvent Drag = new BaseHandleUnityEvent();
        public BaseHandleUnityEvent Drop = new BaseHandleUnityEvent();
        /// <summary>Raised with true when the pointer comes over an axis, false when it leaves.</summary>
        public OnMouseHandleUnityEvent OnMouseHandle = new OnMouseHandleUnityEvent();

        /// <summary>The kind of handle, in the project's terms.</summary>
        public EntityHandleTool Tool;
        public bool lockHandle;
        public Vector3 prevlocalPos;
        public RuntimeHandlesComponent Appearance;
        public RuntimeWindow Window;
        public float GridSize = 1f;
        public bool SnapToGrid;

        private Transform[] m_Targets = new Transform[0];
        private bool m_IsDragging;
        private RuntimeHandleAxis m_SelectedAxis;
        private Plane m_DragPlane;

        public IRTE Editor => IOC.Resolve<IRTE>();
        public virtual Transform[] Targets { get => m_Targets; set { m_Targets = value ?? new Transform[0]; if (m_Targets.Length > 0) Position = m_Targets[0].position; } }
        public Transform Target => m_Targets.Length > 0 ? m_Targets[0] : null;
        public virtual Vector3 Position { get => transform.position; set => transform.position = value; }
        public virtual Quaternion Rotation { get => Target != null ? Target.rotation : transform.rotation; }
        public bool IsDragging => m_IsDragging;
        public virtual float SizeOfGrid { get => GridSize; set => GridSize = value; }
        protected virtual float CurrentGridUnitSize => SizeOfGrid;
        protected float EffectiveGridUnitSize => SnapToGrid ? CurrentGridUnitSize : 0f;
        protected LockObject SharedLockObject { get; set; } = new LockObject();
        public bool IsWindowActive => Window != null && Window.IsActive;
        public RuntimeHandleAxis SelectedAxis { get => m_SelectedAxis; set => m_SelectedAxis = value; }
        protected Plane DragPlane { get => m_DragPlane; set => m_DragPlane = value; }

        protected virtual void Awake()
        {
            s_All.Add(this);
            RuntimeHandlesComponent.InitializeIfRequired(ref Appearance);
            if (Window == null && Editor != null) Window = Editor.GetWindow(RuntimeWindowType.Scene);
        }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { EndDrag(); }
        protected virtual void OnDestroy() { s_All.Remove(this); }
        protected virtual void Update() { UpdateOverride(); }
        protected virtual void UpdateOverride()
        {
            if (!m_IsDragging && Window != null) SelectedAxis = HitTest(out float _);
        }

        public virtual void Refresh() { }

        public virtual RuntimeHandleAxis HitTest(out float distance) { distance = float.PositiveInfinity; return RuntimeHandleAxis.None; }
        protected RuntimeHandleAxis HitTest(Pointer pointer, out float distance) => HitTest(out distance);

        public virtual void BeginDrag()
        {
            if (m_IsDragging || lockHandle) return;
            if (Window != null) SelectedAxis = HitTest(out float _);
            if (SelectedAxis == RuntimeHandleAxis.None) return;
            BeforeDrag.Invoke(this);
            m_IsDragging = OnBeginDrag();
            if (!m_IsDragging) SelectedAxis = RuntimeHandleAxis.None;
        }
        public void Dragging()
        {
            if (!m_IsDragging) return;
            OnDrag();
            Drag.Invoke(this);
        }
        public virtual void EndDrag()
        {
            if (!m_IsDragging) return;
            m_IsDragging = false;
            OnDrop();
            Drop.Invoke(this);
        }
        protected virtual bool OnBeginDrag() => true;
        protected virtual void OnDrag() { }
        protected virtual void OnDrop() { }

        /// <summary>The plane through the handle, facing the camera as far as it can while containing the axis.</summary>
        protected Plane GetDragPlane(Vector3 axis)
        {
            Camera cam = Window.Camera;
            Vector3 toCam = cam.transform.position - Position;
            Vector3 n = Vector3.Cross(axis, Vector3.Cross(toCam, axis));
            if (n.sqrMagnitude < 1e-8f) n = toCam;
            return new Plane(n.normalized, Position);
        }
        protected Plane GetDragPlane(Matrix4x4 matrix, Vector3 axis) => new Plane(matrix.MultiplyVector(axis).normalized, matrix.MultiplyPoint(Vector3.zero));
        protected bool GetPointOnDragPlane(Pointer pointer, out Vector3 point) => GetPointOnDragPlane(DragPlane, pointer, out point);
        protected bool GetPointOnDragPlane(Ray ray, out Vector3 point)
        {
            if (DragPlane.Raycast(ray, out float d)) { point = ray.GetPoint(d); return true; }
            point = Vector3.zero; return false;
        }
        protected bool GetPointOnDragPlane(Plane plane, Pointer pointer, out Vector3 point)
        {
            Ray r = pointer.Ray;
            if (plane.Raycast(r, out float d)) { point = r.GetPoint(d); return true; }
            point = Vector3.zero; return false;
        }
        /// <summary>The offset that moves <paramref name="position"/> onto the nearest grid node.</summary>
        protected Vector3 GetGridOffset(float gridSize, Vector3 position)
        {
            Vector3 snapped = new Vector3(Mathf.Round(position.x / gridSize) * gridSize, Mathf.Round(position.y / gridSize) * gridSize, Mathf.Round(position.z / gridSize) * gridSize);
            return snapped - position;
        }
        public void SetEnableState(bool enable) { enabled = enable; }
    }

    /// <summary>Turns pointer input into the handle's drag cycle.</summary>
    public class BaseHandleInput : MonoBehaviour
    {
        protected BaseHandle m_handle;
        protected IRTE m_editor;
        public BaseHandle Handle { get => m_handle; set => m_handle = value; }

        protected virtual void Start()
        {
            if (m_handle == null) m_handle = GetComponent<BaseHandle>();
            m_editor = m_handle != null ? m_handle.Editor : IOC.Resolve<IRTE>();
        }
        private bool m_Switch = true;
        /// <summary>Turns the input on or off; while off the handle is not dragged.</summary>
        public void setSwitch(bool on) { m_Switch = on; }

        protected virtual void Update()
        {
            if (m_handle == null || m_editor == null || !m_Switch) return;
            if (BeginDragAction()) m_handle.BeginDrag();
            else if (EndDragAction()) m_handle.EndDrag();
            else if (m_handle.IsDragging) m_handle.Dragging();
        }
        protected virtual bool BeginDragAction() => m_editor.Input.GetPointerDown(0);
        protected virtual bool EndDragAction() => m_editor.Input.GetPointerUp(0);
    }

    public class ScaleHandle : BaseHandle { }
