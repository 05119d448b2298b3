/*
 * Sends the UNITYINIT string to the host through ShareMemoryManager as the view's start notice,
 * and ignores the reply.
 */
using LorviZa.ShareMemoryLib;

namespace LorviZa.View3D
{
    public class UnityInitializeMsg
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UnityInit()
        {
            string obj = "UNITYINIT";
            ShareMemoryManager.Instance.CallRemoteMethod(obj, (obj) =>
            {
            });
        }
    }
}
