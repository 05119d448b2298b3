using Battlehub.RTCommon;
using Battlehub.RTHandles;
using UnityEngine;

namespace LorviZa.View3D
{
    /// <summary>
    /// Size handle of a structure: while dragging, Scale is the ratio of the dragged size to the
    /// size at the start of the drag, on the selected axis (X, Y or Z) or on all three (Free).
    /// The structures read Scale in their drag callbacks and rebuild their meshes from it.
    /// </summary>
    public class StructureSizeHandle : BaseHandle
    {
        public Vector3 Scale = Vector3.one;

        private Vector3 m_startPoint;
        private Vector3 m_refSize = Vector3.one;

        protected override void Awake()
        {
            base.Awake();
            Tool = EntityHandleTool.StructureSize;
        }

        protected override bool OnBeginDrag()
        {
            if (!base.OnBeginDrag() || Target == null)
            {
                return false;
            }
            Scale = Vector3.one;
            m_refSize = SizeHandleMath.TargetSize(Target);
            DragPlane = SizeHandleMath.DragPlaneFor(this, SelectedAxis);
            return GetPointOnDragPlane(Window.Pointer, out m_startPoint);
        }

        protected override void OnDrag()
        {
            if (!GetPointOnDragPlane(Window.Pointer, out Vector3 point))
            {
                return;
            }
            Scale = SizeHandleMath.ScaleFor(Target, SelectedAxis, point - m_startPoint, m_refSize, true);
        }

        protected override void OnDrop()
        {
            base.OnDrop();
            Scale = Vector3.one;
        }
    }

    /// <summary>Drag maths shared by the structure size handles.</summary>
    internal static class SizeHandleMath
    {
        /// <summary>The target's size in its own axes (its mesh bounds times its scale).</summary>
        public static Vector3 TargetSize(Transform target)
        {
            MeshFilter filter = target.GetComponentInChildren<MeshFilter>();
            Vector3 size = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds.size : Vector3.one;
            size = Vector3.Scale(size, target.lossyScale);
            return new Vector3(size.x > 0 ? size.x : 1f, size.y > 0 ? size.y : 1f, size.z > 0 ? size.z : 1f);
        }

        public static Plane DragPlaneFor(BaseHandle handle, RuntimeHandleAxis axis)
        {
            Transform t = handle.Target;
            switch (axis)
            {
                case RuntimeHandleAxis.X: return new Plane(Vector3.Cross(t.right, Vector3.Cross(handle.Window.Camera.transform.forward, t.right)).normalized, t.position);
                case RuntimeHandleAxis.Y: return new Plane(Vector3.Cross(t.up, Vector3.Cross(handle.Window.Camera.transform.forward, t.up)).normalized, t.position);
                case RuntimeHandleAxis.Z: return new Plane(Vector3.Cross(t.forward, Vector3.Cross(handle.Window.Camera.transform.forward, t.forward)).normalized, t.position);
                default: return new Plane(-handle.Window.Camera.transform.forward, t.position);
            }
        }

        /// <summary>
        /// The scale ratio for a drag by <paramref name="offset"/> (world): the offset along the
        /// dragged axis over the size on that axis, plus one; Free scales every axis (only X and Y
        /// without <paramref name="withZ"/>) by the offset along the camera's right and up.
        /// </summary>
        public static Vector3 ScaleFor(Transform target, RuntimeHandleAxis axis, Vector3 offset, Vector3 refSize, bool withZ)
        {
            Vector3 local = target.InverseTransformDirection(offset);
            Vector3 scale = Vector3.one;
            switch (axis)
            {
                case RuntimeHandleAxis.X: scale.x = Ratio(local.x, refSize.x); break;
                case RuntimeHandleAxis.Y: scale.y = Ratio(local.y, refSize.y); break;
                case RuntimeHandleAxis.Z: if (withZ) scale.z = Ratio(local.z, refSize.z); break;
                case RuntimeHandleAxis.Free:
                    float r = Ratio(local.x + local.y, withZ ? refSize.magnitude : new Vector2(refSize.x, refSize.y).magnitude);
                    scale = new Vector3(r, r, withZ ? r : 1f);
                    break;
            }
            return scale;
        }

        private static float Ratio(float delta, float size) => Mathf.Max(0.01f, 1f + delta / size);
    }
}
