/*
 * Drives a resize drag on a flat structure. OnBeginDrag refuses the Z axis, records the target's
 * size and a start point on the drag plane. Each OnDrag turns the pointer's offset from that point
 * into Scale through SizeHandleMath.ScaleFor, with Z kept at 1. OnDrop resets Scale to one.
 */
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using UnityEngine;

namespace LorviZa.View3D
{
    /// <summary>
    /// Size handle of a flat structure (plane, screen): as <see cref="StructureSizeHandle"/> but on
    /// X and Y only; Free scales X and Y together.
    /// </summary>
    public class StructureSizeXYHandle : BaseHandle
    {
        public Vector3 Scale = Vector3.one;

        private Vector3 m_startPoint;
        private Vector3 m_refSize = Vector3.one;

        protected override void Awake()
        {
            base.Awake();
            Tool = EntityHandleTool.StructureSizeXY;
        }

        protected override bool OnBeginDrag()
        {
            if (!base.OnBeginDrag() || Target == null || SelectedAxis == RuntimeHandleAxis.Z)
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
            // Passing false for withZ makes Free measure against the X–Y diagonal. For example, a
            // 2×1 plane dragged so that local x+y is 0.5 gives 1 + 0.5/√5 ≈ 1.22 on X and Y.
            Scale = SizeHandleMath.ScaleFor(Target, SelectedAxis, point - m_startPoint, m_refSize, false);
        }

        protected override void OnDrop()
        {
            base.OnDrop();
            Scale = Vector3.one;
        }
    }
}
