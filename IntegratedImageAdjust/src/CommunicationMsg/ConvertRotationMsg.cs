/*
 * Sends an XYZ-order Euler vector to the remote peer under this class name and method name, and
 * hands a non-null IIAVector3 reply to the callback.
 */
using LorviZa.Model;
using LorviZa.ShareMemoryLib;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace LorviZa.CommunicationMsg
{
    public class ConvertRotationMsg
    {
        public List<string> userInfo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void XYZEuler2ZXYEuler(IIAVector3 xyz, List<string> userInfo, System.Action<IIAVector3> callBack = null)
        {
            var paragram = xyz;
            // userInfo is stored on the instance rather than sent in the payload, and each call
            // overwrites the previous list.
            this.userInfo = userInfo;
            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    var result = (IIAVector3)objs;
                    callBack?.Invoke(result);
                }
            });
        }
    }
}
