/*
 * Asks the remote peer through ShareMemoryManager to delete one object or several by id, under
 * this class name and the current method name, and passes the boolean reply to the callback.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using IIAController.Controller;
using GarvoLio.Data;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using LorviZa.ShareMemoryLib;

namespace LorviZa.CommunicationMsg
{
    public class DeleteObjectMsg
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteObjectsWpf(string[] objIds, System.Action<bool> callBack = null)
        {
            var paragram = objIds;
            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                // The reply is unboxed as bool with no null check before the callback runs.
                var result = (bool)objs;
                callBack?.Invoke(result);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteObjectWpf(string objId, System.Action<bool> callBack = null)
        {
            // A single id is sent as a bare string rather than a one-element array, so the remote
            // side sees a different payload type than DeleteObjectsWpf sends.
            var paragram = objId;
            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                var result = (bool)objs;
                callBack?.Invoke(result);
            });

        }
    }
}
