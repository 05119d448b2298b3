/*
 * Carries model selection between this process and its shared-memory peer. The Wpf methods send
 * ids through CallRemoteMethod, and when the reply arrives they publish the selected id under
 * MessageToken.SetToolObjectState before running the optional callback. The Unity methods turn
 * incoming ids into a list sent under MessageToken.DeviceSelected, and forward right-click data
 * under MessageToken.MenuWinShow once its shape checks out. LockAllUnityObjectWpf sends a lock
 * flag and reports the boolean reply.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.ShareMemoryLib;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.CommunicationMsg
{
    /// <summary>
    /// 模型选择消息通讯类
    /// </summary>
    public class SelectionObjectMsg
    {
        public SelectionObjectMsg()
        {
            // Each instance registers itself with the shared-memory manager singleton at
            // construction.
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(this);
        }

        /// <summary>
        /// 选中指定的设备
        /// </summary>
        /// <param name="objIds"></param>
        /// <param name="callBack"></param>
        public void SelectionObjectsWpf(object objIds, Action<string[]> callBack = null)
        {
            object parms = objIds;

            // The call is identified by this type's name and this method's name, both read by
            // reflection.
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                string[] result = (string[])objs;
                // Only the first returned id is published under SetToolObjectState. An empty array
                // makes result[0] throw before the callback runs.
                WeakReferenceMessenger.Default.Send<string, string>(result[0], MessageToken.SetToolObjectState);
                callBack?.Invoke(result);
            });
        }

        /// <summary>
        /// 选中指定的设备
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="callBack"></param>
        public void SelectionObjectWpf(object objId, Action<string> callBack = null)
        {
            object parms = objId;

            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                var result = (string)objs;
                // A null reply skips both the SetToolObjectState message and the callback.
                if (result != null)
                {
                    WeakReferenceMessenger.Default.Send<string, string>(result, MessageToken.SetToolObjectState);
                    callBack?.Invoke(result);
                }
            });
        }

        /// <summary>
        /// 模型选择（选中）
        /// </summary>
        /// <param name="objIds"></param>
        public object SelectionObjectsUnity(object objIds)
        {

            List<string> objs = new List<string>();
            // A null argument still sends a message, carrying an empty list; a non-null argument
            // must be a string array or the cast throws.
            if (objIds != null)
            {
                objs = ((string[])objIds).ToList();
            }
            WeakReferenceMessenger.Default.Send(objs, MessageToken.DeviceSelected);
            // The argument is returned unchanged as this method's result.
            return objIds;
        }
        /// <summary>
        /// 选中指定的设备
        /// </summary>
        /// <param name="objId"></param>
        public object SelectionObjectUnity(object objId)
        {
            string id = (string)objId;
            var objs = new List<string>();
            // A null or empty id sends an empty list, and a real id sends a one-item list, so
            // listeners always receive a list.
            if (!string.IsNullOrEmpty(id))
            {
                objs.Add(id);
            }
            WeakReferenceMessenger.Default.Send(objs, MessageToken.DeviceSelected);
            return objId;
        }

        /// <summary>
        /// 点击右键事件消息;
        /// </summary>
        /// <param name="daties">item1:NodeId，item2:点击坐标 </param>
        public object RightClickObjectUnity(object daties)
        {
            object[] objects = (object[])daties;
            // Only an array of exactly an id array and an IIAVector2 is forwarded, and the whole
            // original object goes to MenuWinShow. The first cast throws if the argument is not an
            // object array.
            if (objects.Length == 2 && objects[0] is string[] && objects[1] is IIAVector2)
            {
                WeakReferenceMessenger.Default.Send(daties, MessageToken.MenuWinShow);
            }
            // The result is false whether or not the message was sent.
            return false;
        }

        /// <summary>
        /// 锁定或解锁全部对象
        /// </summary>
        /// <param name="blnLock"></param>
        /// <param name="callBack"></param>
        public void LockAllUnityObjectWpf(bool blnLock, Action<bool> callBack = null)
        {

            // The flag is boxed directly into the call; the reply is unboxed as bool for the
            // optional callback.
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, blnLock, (objs) =>
            {
               bool isTrue = (bool)objs;
               callBack?.Invoke(isTrue);
            });
        }
    }
}
