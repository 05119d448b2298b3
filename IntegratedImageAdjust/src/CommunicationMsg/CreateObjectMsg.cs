/*
 * Sends object-creation requests to the remote peer through ShareMemoryManager and handles
 * incoming WillCreateObjectsUnity payloads. Each outgoing method passes its argument unchanged as
 * the payload, under this class name and the current method name, and forwards the reply to the
 * callback. The constructor registers the instance as a call-proxy object. WillCreateObjectsUnity
 * hands dimension objects on through WeakReferenceMessenger after a delay.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.ShareMemoryLib;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using LorviZa.Extensions;

namespace LorviZa.CommunicationMsg
{
    public class CreateObjectMsg
    {
        public CreateObjectMsg()
        {
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(this);
        }

        /// <summary>
        /// value is sent as a boxed float. The callback runs only for non-null replies, which must
        /// be a boxed IIAVector3 or the cast throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetCreateObjectPosition(float value, System.Action<IIAVector3> callBack = null)
        {
            var paragram = value;
            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    var result = (IIAVector3)objs;
                    callBack?.Invoke(result);
                }
            });
        }

        /// <summary>
        /// The callback receives every reply untyped, null included.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateObjectsWpf(BaseObject[] baseObjects, Action<object> callBack = null)
        {
            var paragram = baseObjects;
            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                callBack?.Invoke(objs);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateObjectWpf(object baseObject, Action<object> callBack = null)
        {
            CommunicationMsgManager.Default.GetMessage<HandleToolMsg>();
            var paragram = baseObject;
            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                callBack?.Invoke(objs);
            });
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateObjectResultConfigWpf(object baseObject, Action<object> callBack = null)
        {
            var paragram = baseObject;
            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                callBack?.Invoke(objs);
            });
        }

        /// <summary>
        /// Same as CreateObjectsWpf except for the remote method name, which comes from this
        /// method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateObjectsByResultListWpf(BaseObject[] baseObjects, Action<object> callBack = null)
        {
            var paragram = baseObjects;
            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                callBack?.Invoke(objs);
            });
        }

        /// <summary>
        /// Acts only when the payload is a non-empty BaseObject[] whose first element is a
        /// Dimension; the other elements are not checked. It returns true at once, one second
        /// before the message is sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WillCreateObjectsUnity(object parms)
        {
            if (parms != null && parms is BaseObject[])
            {
                BaseObject[] baseObjects = (BaseObject[])parms;
                if (baseObjects != null && baseObjects.Length > 0 && baseObjects[0].ObjType == ObjectTypes.Dimension)
                {
                    DispatcherTimer dtimer;
                    dtimer = new DispatcherTimer();
                    // A DispatcherTimer raises Tick on the dispatcher of the thread that created
                    // it, so the send happens on that thread about one second later. Stopping
                    // inside Tick makes it fire once, and the captured baseObjects is the array
                    // that gets sent.
                    dtimer.Interval = TimeSpan.FromSeconds(1);
                    dtimer.Tick += delegate (object sender, EventArgs e)
                    {
                        dtimer.Stop();
                        WeakReferenceMessenger.Default.Send<object, string>(baseObjects, ViewModels.Messager.MessageToken.CreateDimensionObject);
                    };
                    dtimer.Start();
                    return true;
                }
            }
            return false;
        }


    }
}
