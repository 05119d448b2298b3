/*
 * A serializable UnityEvent that passes one BaseHandle, so Unity can store its listeners.
 */
using UnityEngine;
using UnityEngine.Events;

namespace LorviZa.View3D
{
    [System.Serializable]
    public class BaseHandleUnityEvent : UnityEvent<BaseHandle> { }
}
