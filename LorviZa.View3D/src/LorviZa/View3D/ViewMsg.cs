/*
 * Switches the 3D view: a boxed int payload becomes a ViewType passed to ViewManager.EnterView;
 * other payloads return false.
 */
using UnityEngine;

namespace LorviZa.View3D
{ 
    public class ViewMsg 
    {

        public object ChangeViewWpf(object typehash) // 改变视图
        {
            if (typehash != null && typehash is int)
            {
                ViewType ct = (ViewType)typehash;
                ViewManager.Instance.EnterView(ct, null);
                return true;
            }

            return false;
        }
    }
}
