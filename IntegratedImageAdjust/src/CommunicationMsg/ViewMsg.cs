/*
 * Asks the remote side, through ShareMemoryManager.CallRemoteMethod, to switch the view to a
 * numbered type, and reports the boolean reply.
 */
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using LorviZa.ShareMemoryLib;
using System;

namespace LorviZa.CommunicationMsg
{
    /// <summary>
    /// ViewMsg class
    /// </summary>
    public class ViewMsg
    {
        /// <summary>
        /// 改变视角
        /// </summary>
        /// <param name="type"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeViewWpf(int type, Action<bool> callBack = null)
        {
            var args = type;

            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                // Unboxed with no null check, so the reply must be a boxed bool; callBack receives
                // it whether true or false, and the trace line is written only on true.
                var reval = (bool)objs;
                if (reval)
                {
                    Trace.WriteLine("ChangeViewWpf Succese");
                }
                callBack?.Invoke(reval);
            });
        }
    }
}
