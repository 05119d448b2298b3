/*
 * Input component that DisPointHandle adds to itself. On enable it binds to the handle on the same
 * object, ends any drag, and restarts one if BeginDragAction reports true. Each Update stops when
 * the handle is missing, disabled, locked or in view mode, or the pointer is outside the active
 * window, then runs vertex-snapping hooks that return false in this class.
 */
using Battlehub.RTCommon;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace LorviZa.View3D
{
    [DefaultExecutionOrder(-65)]
    public class DisPointHandleInput : BaseHandleInput
    {
        /// <summary>
        /// Throws InvalidCastException if the bound handle is not a DisPointHandle.
        /// </summary>
        protected DisPointHandle DisPointHandle
        {
            get { return (DisPointHandle)m_handle; }
        }

        public KeyCode VertexSnappingKey = KeyCode.V;
        public KeyCode VertexSnappingToggleKey = KeyCode.LeftShift;
        public KeyCode SnapToGroundKey;

        private void OnEnable()
        {
            // When added from DisPointHandle.OnEnable, this runs inside AddComponent before Handle
            // is assigned, so the handle is looked up on the same object.
            if (m_handle == null)
            {
                m_handle = GetComponent<BaseHandle>();
            }
            m_editor = m_handle.Editor;

            m_handle.EndDrag();
            if (m_editor != null && BeginDragAction())
            {
                m_handle.BeginDrag();
            }
        }

        protected override void Update()
        {
            base.Update();
            if (m_handle == null)
            {
                return;
            }

            if (!m_handle.enabled)
            {
                return;
            }

            if (m_handle.lockHandle)
            {
                return;
            }

            if (m_editor.Tools.IsViewing)
            {
                return;
            }

            if(!m_handle.IsWindowActive || !m_handle.Window.IsPointerOver){
                return;
            }

            // Holding the snapping action while the toggle action fires flips the editor's
            // snapping state; otherwise snapping is ended.
            if (BeginVertexSnappingAction())
            {
                if (VertexSnappingToggleAction())
                {
                    m_editor.Tools.IsSnapping = !m_editor.Tools.IsSnapping;
                }
            }
            else
            {
                EndVertexSnappingAction();
            }
        }

        protected virtual bool BeginVertexSnappingAction()
        {
            return false;
        }

        protected virtual bool EndVertexSnappingAction()
        {
            return false;
        }

        protected virtual bool VertexSnappingToggleAction()
        {
            return false;
        }

        protected virtual bool SnapToGroundAction()
        {
            return false;
        }
    }
}
