/*
 * Registers with the shared-memory manager and sends two setup calls to the peer: a library
 * pointer object and an array of camera receiver data. Each call is identified by this class's
 * name and the calling method's name, read by reflection, and its reply is unboxed as bool and
 * passed to an optional callback.
 */
using LorviZa.Model;
using LorviZa.ViewModels.Messager;
using System.Reflection;
using System;

namespace LorviZa.CommunicationMsg
{
    /// <summary>
    /// Unity初始化通讯类
    /// </summary>
    public class UnityCommunicationMsg
    {
        public UnityCommunicationMsg()
        {
            LorviZa.ShareMemoryLib.ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(this);
        }
        /// <summary>
        /// 传入共享内存指针
        /// </summary>
        /// <param name="baseObject"></param>
        public void SetLibraryIntPtr(object baseObject, Action<bool> callBack = null)
        {
            object parms = baseObject;

            // The pointer object goes unchanged as the only argument, under this method's
            // reflected name.
            LorviZa.ShareMemoryLib.ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                bool read = (bool)objs;
                callBack?.Invoke(read);
            });
        }


        /// <summary>
        /// 使用缓冲摄像头
        /// </summary>
        /// <param name="receiverDatas"></param>
        public void GetCameraVideoFrameWpf(ReceiverData[] receiverDatas, Action<bool> callBack = null)
        {
            object parms = receiverDatas;

            LorviZa.ShareMemoryLib.ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, parms, (objs) =>
            {
                // The ! only silences the compiler's nullable warning; a null reply still fails to
                // unbox at runtime.
                bool read = (bool)objs!;
                callBack?.Invoke(read);
            });
        }

    }
}
