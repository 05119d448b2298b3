/*
 * Relays tool switching and drag notifications between this process and a peer reached through the
 * shared-memory manager. Each Wpf method boxes its argument, sends it through CallRemoteMethod
 * under this class's name and its own method name, and unboxes the boolean reply into an optional
 * callback. HandleBeginDragUnity and HandleEndDragUnity check a two-element object array of ids
 * and a tool value, then publish a SimHandleMessage marked Down or Up through the default
 * WeakReferenceMessenger. ChangeControlHandleUnity unboxes an int and always answers true.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.ShareMemoryLib;
using LorviZa.ViewModels.Messager;
using System.Reflection;
using System;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.CommunicationMsg
{
    /// <summary>
    /// 拖动控件消息
    /// </summary>
    public class HandleToolMsg
    {
        public HandleToolMsg()
        {
            // Every instance hands itself to the shared-memory manager singleton as a call proxy
            // object as soon as it is constructed.
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(this);
        }

        /// <summary>
        /// 切换控件
        /// </summary>
        /// <param name="toolType">0:Off,1:旋转工具,2:拖动工具,3:编辑工具，4:操作工具,5:相机舱操作工具，6标注的切换</param>
        /// <param name="callBack"></param>
        public void ChangeControlHandleWpf(int toolType, Action<bool> callBack=null)
        {
            // CallRemoteMethod takes a single object argument, so the int is boxed before it is
            // sent.
            object parms = toolType;
            // The type name and this method's own name, read by reflection, are the identifiers
            // sent with the call, so renaming the class or this method changes what is sent.
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                // The reply is unboxed as bool and passed to the callback; with no callback the
                // reply is dropped.
                bool change= (bool)objs;
                callBack?.Invoke(change);
            });
        }
        /// <summary>
        /// 切换控件
        /// </summary>
        /// <param name="toolTypeHash"></param>
        public object ChangeControlHandleUnity(object toolTypeHash)
        {
            // The argument is only unboxed and discarded: a boxed int passes, but null or any
            // other type throws before true is returned.
            _ = (int)toolTypeHash;
            return true;
        }
        /// <summary>
        /// 开始拖动
        /// </summary>
        public void HandleBeginDragUnity(object parms)
        {
            // A null argument ends the call without publishing anything.
            if (parms == null && !(parms is object[]))
            {
                return;
            }
            var objects = (object[])parms;
            // The array must hold exactly two items: the id array first and the tool value second;
            // any other length is ignored.
            if (objects.Length != 2)
            {
                return;
            }
            // A first element that is not a string array ends the call.
            if (!(objects[0] is string[])|| objects==null)
            {
                return;
            }
            var objId = (string[])objects[0];
            // A null or empty id list means there is nothing to report, so no message is sent.
            if(objId==null || objId.Length == 0)
            {
                return;
            }
            var beginDrag = new SimHandleMessage();
            // The second element must be a boxed EntityHandleTool or a boxed value of its
            // underlying type, or the unbox throws.
            beginDrag.handleTool = (CommonEnum.EntityHandleTool)objects[1];
            // A single id fills objId and several fill objIds, and the other field is left unset:
            // {"a"} sets objId to "a", while {"a","b"} sets objIds to both.
            if (objId.Length == 1)
            {
                beginDrag.objId = objId[0];
            }
            else
            {
                beginDrag.objIds = objId;
            }
            beginDrag.eventType = CommonEnum.EntityHandleEnevt.Down;
            // The message is sent without a token, so it reaches recipients registered for
            // SimHandleMessage on the default messenger.
            WeakReferenceMessenger.Default.Send(beginDrag);
        }
        /// <summary>
        /// 拖动结束
        /// </summary>
        public void HandleEndDragUnity(object parms)
        {
            // The checks and message shape match HandleBeginDragUnity; only the event type set
            // below differs.
            if (parms == null && !(parms is object[]))
            {
                return;
            }
            var objects = (object[])parms;
            if (objects.Length != 2)
            {
                return;
            }
            if (!(objects[0] is string[]) || objects == null)
            {
                return;
            }
            var objId = (string[])objects[0];
            if (objId == null || objId.Length == 0)
            {
                return;
            }
            var beginDrag = new SimHandleMessage();
            beginDrag.handleTool = (CommonEnum.EntityHandleTool)objects[1];
            if (objId.Length == 1)
            {
                beginDrag.objId = objId[0];
            }
            else
            {
                beginDrag.objIds = objId;
            }
            // Up marks the end of the drag, paired with the Down that HandleBeginDragUnity sends.
            beginDrag.eventType = CommonEnum.EntityHandleEnevt.Up;
            WeakReferenceMessenger.Default.Send(beginDrag);
        }
        /// <summary>
        /// 原点开始拖动
        /// </summary>
        public void OriginBeginDragUnity(object parms)
        {
        }
        /// <summary>
        /// 原点结束拖动
        /// </summary>
        public void OriginEndDragUnity(object parms)
        {
        }
        /// <summary>
        /// 计测器1开始拖动
        /// </summary>
        public void DisPoint1BeginDragUnity(object parms)
        {
        }
        /// <summary>
        /// 计测器1结束拖动
        /// </summary>
        public void DisPoint1EndDragUnity(object parms)
        {
        }
        /// <summary>
        /// 计测器2开始拖动
        /// </summary>
        public void DisPoint2BeginDragUnity(object parms)
        {
        }
        /// <summary>
        /// 计测器2结束拖动
        /// </summary>
        public void DisPoint2EndDragUnity(object parms)
        {
        }

        /// <summary>
        /// 开启寸法测定
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="callBack"></param>
        public void EnableDimensionWpf(bool enable, Action<bool> callBack = null)
        {
            object parms = enable;
            // As in ChangeControlHandleWpf, the reply is unboxed as bool and handed to the
            // optional callback.
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                bool isTrue = (bool)objs;
                callBack?.Invoke(isTrue);
            });
        }
    }
}
