/*
 * Keyboard companion for OriginHandle, which adds it when no input component is bound to that
 * handle. With execution order -65, its Update runs before the handle's at order 1. It links to
 * the editor's snapping flag through overridable actions, and all of them return false here.
 */
using Battlehub.RTCommon;
using UnityEngine;

namespace LorviZa.View3D
{
    /// <summary>
    /// 原点表示のショートカット
    /// </summary>
    [DefaultExecutionOrder(-65)]
    public class OriginHandleInput : BaseHandleInput
    {
        protected OriginHandle OriginHandle
        {
            get { return (OriginHandle)m_handle; }
        }

        /// <summary>
        /// 頂点スナップに切り替えるキー
        /// </summary>
        public KeyCode VertexSnappingKey = KeyCode.V;

        /// <summary>
        /// 頂点スナップを切り替えるキー
        /// </summary>
        public KeyCode VertexSnappingToggleKey = KeyCode.LeftShift;

        /// <summary>
        /// 座標を近くの平面に置くキー
        /// </summary>
        public KeyCode SnapToGroundKey;

        //コンポーネントの処理
        private void OnEnable()
        {
            // On enable, any running drag is ended, and a new one begins only when an editor
            // exists and BeginDragAction returns true.
            if (m_handle == null)
            {
                m_handle = GetComponent<BaseHandle>();
            }
            m_editor = m_handle.Editor;

            m_handle.EndDrag();
            if (m_editor != null)
            {
                if (BeginDragAction())
                {
                    m_handle.BeginDrag();
                }
            }
        }

        protected override void Update()
        {
            base.Update();
            // Input is ignored when there is no handle, when the handle is disabled or locked, or
            // while the view tool is active.
            if (m_handle == null) return;
            if (!m_handle.enabled) return;
            if (m_handle.lockHandle) return;
            if (m_editor.Tools.IsViewing) return;

            // IsSnapping flips only when both BeginVertexSnappingAction and
            // VertexSnappingToggleAction return true, which needs a subclass override because both
            // return false here; otherwise EndVertexSnappingAction runs.
            if (m_handle.IsWindowActive && m_handle.Window.IsPointerOver)
            {
                //====移動時の頂点にスナップするモードを切り替える
                if (BeginVertexSnappingAction())
                {
                    //====変更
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
        }
        /// <summary>
        /// 頂点にスナップしやすくする処理
        /// </summary>
        /// <returns></returns>
        protected virtual bool BeginVertexSnappingAction()
        {
            return false;
        }

        /// <summary>
        /// 頂点スナップの終了処理
        /// </summary>
        /// <returns></returns>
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
