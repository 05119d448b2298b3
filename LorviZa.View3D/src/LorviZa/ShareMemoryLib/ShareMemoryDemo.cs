/*
 * Example endpoint: Init registers this object so the peer can call its public methods by class
 * and method name, and CallRemoteMethod sends a request and ignores the reply.
 */
using UnityEngine;

namespace LorviZa.ShareMemoryLib
{
    public class ShareMemoryDemo
    {
        public void Init()
        {
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(this);
        }


        //今后这部分方法都重写在被调方类中
        public object FormRemoteMethodCall(object value)
        {
            //此方法参数目前不做处理可用于分支调用，默认方法换name。
            value = new string("");
            return value;

        }

        //今后这部分方法都重写在调用方类中
        public void CallRemoteMethod(object value)
        {
            //此方法参数目前不做处理可用于分支调用，默认方法换name。
            object k = value;
            // The request is addressed as ShareMemoryDemo.CallRemoteMethod, which is read from
            // this frame.
            ShareMemoryManager.Instance.CallRemoteMethod(k, obja =>
            {
                
                return;
            });
        }
    }
   
}
