/*
 * On every enable, resets the handle's drag and restarts it when an editor exists and the
 * begin-drag check passes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LorviZa.View3D
{
    [DefaultExecutionOrder(-65)]
    public class RectHandleInput : BaseHandleInput
    {
        private void OnEnable()
        {
            if (m_handle == null)
            {
                m_handle = GetComponent<BaseHandle>();
            }

            m_editor = m_handle.Editor;
            // Closes any drag still open before a new one may begin.
            m_handle.EndDrag();
            if (m_editor != null && BeginDragAction())
            {
                m_handle.BeginDrag();
            }
        }
    }
}
