/*
 * A UnityEvent that passes a BaseHandle and a bool to its listeners.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LorviZa.View3D
{
    public class OnMouseHandleUnityEvent : UnityEvent<BaseHandle, bool>
    {

    }
}
