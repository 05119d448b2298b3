using Battlehub.RTCommon;
using LorviZa.ShareMemoryLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LorviZa.View3D
{
    public class HandleToolMsg
    {
        /// <summary>
        /// Host-to-Unity: switches the active transform handle. The int is cast straight to
        /// RuntimeTool, with no range check.
        /// </summary>
        public object ChangeControlHandleWpf(object toolTypeHash)
        {
            if (null != toolTypeHash && toolTypeHash is int)
            {
                RuntimeTool toolType = (RuntimeTool)(int)toolTypeHash;

                return HandleEditor.Instance.ChangeControlHandle(toolType);
            }

            return false;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeControlHandleUnity(int toolType)
        {
            System.Object toolHash = toolType;
            // Unity-to-host: sends the requested tool. The host's reply is cast to RuntimeTool
            // and applied locally.
            ShareMemoryManager.Instance.CallRemoteMethod(toolHash, (toolTypeHash) =>
            {
                if (null != toolTypeHash && toolTypeHash is int)
                {
                    int result = (int)toolTypeHash;
                    HandleEditor.Instance.ChangeControlHandle((RuntimeTool)result);
                }
            });
        }

        /// <summary>
        /// Host-to-Unity: dimension mode on or off. On, the measuring view picks the dimension's
        /// points and announces it (TapelineView); off, the select view is back.
        /// </summary>
        public object EnableDimensionWpf(object enable)
        {
            if (null != enable && enable is bool)
            {
                if ((bool)enable)
                {
                    PPointManager.Instance.OpenPpointEdit();
                }
                else
                {
                    PPointManager.Instance.ClosePpointEdit();
                }
                ViewManager.Instance.EnterView((bool)enable ? ViewType.TapelineView : ViewType.SelectView);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reports the start of a handle drag. The entities' objIds are sent, with the tool as an
        /// int. A null or empty list sends nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleBeginDragUnity(List<TransformEntity> entities, EntityHandleTool toolType)
        {
            if (null == entities) return;

            if (entities.Count == 0) return;

            // The payload order is [objIds, tool]; the host reads it by position.
            System.Object[] daties = { entities.Select(entity => entity.objId).ToArray(), (int)toolType };

            ShareMemoryManager.Instance.CallRemoteMethod(daties, (toolTypeHash) =>
            {
            });
        }

        /// <summary>
        /// Reports the end of a handle drag with the same payload as HandleBeginDragUnity. A null
        /// or empty list sends nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HandleEndDragUnity(List<TransformEntity> entities, EntityHandleTool toolType)
        {
            if (null == entities) return;

            if (entities.Count == 0) return;

            System.Object[] daties = { entities.Select(entity => entity.objId).ToArray(), (int)toolType };

            ShareMemoryManager.Instance.CallRemoteMethod(daties, (toolTypeHash) =>
            {
            });
        }

        /// <summary>
        /// 原点移動ドラッグ開始イベント
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OriginBeginDragUnity()
        {
            // These drag notifications carry no data. The call itself is the event, and the reply
            // is ignored.
            System.Object[] daties = null;

            ShareMemoryManager.Instance.CallRemoteMethod(daties, (toolTypeHash) =>
            {
            });
        }

        /// <summary>
        /// 原点移動ドラッグ終了イベント
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OriginEndDragUnity()
        {
            System.Object[] daties = null;

            ShareMemoryManager.Instance.CallRemoteMethod(daties, (toolTypeHash) =>
            {
            });
        }

        /// <summary>
        /// 寸法線移動ドラッグ開始イベント
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisPoint1BeginDragUnity()
        {
            System.Object[] daties = null;

            ShareMemoryManager.Instance.CallRemoteMethod(daties, (toolTypeHash) =>
            {
            });
        }

        /// <summary>
        /// 寸法線移動ドラッグ終了イベント
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisPoint1EndDragUnity()
        {
            System.Object[] daties = null;

            ShareMemoryManager.Instance.CallRemoteMethod(daties, (toolTypeHash) =>
            {
            });
        }

        /// <summary>
        /// 寸法線移動ドラッグ開始イベント
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisPoint2BeginDragUnity()
        {
            System.Object[] daties = null;

            ShareMemoryManager.Instance.CallRemoteMethod(daties, (toolTypeHash) =>
            {
            });
        }

        /// <summary>
        /// 寸法線移動ドラッグ終了イベント
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisPoint2EndDragUnity()
        {
            System.Object[] daties = null;

            ShareMemoryManager.Instance.CallRemoteMethod(daties, (toolTypeHash) =>
            {
            });
        }
    }
}
