/*
 * Carries the selection between the host and this view in both directions. The ...Wpf methods take
 * ids from the host, apply them to ViewManager's SelectionView and return them as the reply. The
 * ...Unity methods send a selection or a right click to the host through ShareMemoryManager, and
 * the selection methods apply the host's reply when it arrives. A null id stands for no selection
 * on both sides, and LockAllUnityObjectWpf only sets ViewManager.LockMouse.
 */
using LorviZa.Model;
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

namespace LorviZa.View3D
{
    public class SelectionObjectMsg
    {
        public object SelectionObjectsWpf(object objIds)
        {
            if (null != objIds && objIds is string[])
            {
                string[] ids = (string[])objIds;
                ViewManager.Instance.SelectionView.OnSelection(ids);
                // The same array goes back as the reply; a payload that is not a string array
                // returns null and leaves the selection as it was.
                return ids;
            }
            return null;
        }


        public object SelectionObjectWpf(object objId)
        {
            if (null != objId && objId is string)
            {
                string id = (string)objId;
                ViewManager.Instance.SelectionView.OnSelection(id);
                return id;
            }
            else if (null == objId)
            {
                // The null is typed as BaseEntity so the call binds to the entity overload of
                // OnSelection instead of being ambiguous between the string and string array
                // overloads.
                BaseEntity entity = null;
                ViewManager.Instance.SelectionView.OnSelection(entity);
                return null;
            }
            return null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionObjectsUnity(string[] objIds)
        {
            object ids = objIds;
            ShareMemoryLib.ShareMemoryManager.Instance.CallRemoteMethod(ids, (idObject) =>
            {
                if (null != idObject && idObject is string[])
                {
                    string[] selectedIds = (string[])idObject;
                    ViewManager.Instance.SelectionView.OnSelection(selectedIds);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectionObjectUnity(string objId, Action<string> callBack = null)
        {
            // An empty id is sent as null, so the host gets the same no-selection value a null id
            // gives.
            object ids = objId == string.Empty ? null : objId;
            ShareMemoryLib.ShareMemoryManager.Instance.CallRemoteMethod(ids, (idObject) =>
            {
                // The callback receives the id that was applied, or string.Empty when the host
                // replies null, so callers never see a null id.
                if (null != idObject && idObject is string)
                {
                    string id = (string)idObject;
                    ViewManager.Instance.SelectionView.OnSelection(id);
                    callBack?.Invoke(id);
                }

                if (null == idObject)
                {
                    BaseEntity entity = null;
                    ViewManager.Instance.SelectionView.OnSelection(entity);
                    callBack?.Invoke(string.Empty);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RightClickObjectUnity(string[] objId, IIAVector2 screenPos)
        {
            // 解像度情報を通常解像度に修正
            screenPos.X /= Screen.dpi / 96f;
            // As with X above, Y is divided by Screen.dpi / 96 to give 96 dpi units; at 144 dpi a
            // point at 300 is sent as 200.
            screenPos.Y /= Screen.dpi / 96f;

            // The payload order is [objIds, screenPos], read by position on the host; the reply is
            // ignored.
            object[] daties = { objId, screenPos };
            ShareMemoryLib.ShareMemoryManager.Instance.CallRemoteMethod(daties, (idObject) =>
            {
            });
        }

        /// <summary>
        /// Returns true only for a boolean payload, after storing it in ViewManager.LockMouse.
        /// </summary>
        public bool LockAllUnityObjectWpf(object daties)
        {
            if (null != daties && daties is bool)
            {
                bool isLock = (bool)daties;
                ViewManager.Instance.LockMouse = isLock;
                return true;
            }
            return false;
        }

    }
}
