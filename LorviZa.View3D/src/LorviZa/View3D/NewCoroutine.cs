/*
 * Wraps an enumerator so that, when run as a Unity coroutine, it marks when the inner routine has
 * finished and then reports the wrapper, together with a caller-chosen target, to a completion
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorviZa.View3D
{
    public class NewCoroutine
    {
        public Coroutine coroutine;
        public bool isFinish;
        private System.Action<object, NewCoroutine> _finishCallBack;
        private object _target;

        public NewCoroutine(object target, System.Action<object, NewCoroutine> finishCallBack)
        {
            _target = target;
            _finishCallBack = finishCallBack;
        }

        /// <summary>
        /// Yielding the inner enumerator makes Unity run it to the end before isFinish is set and
        /// the callback fires; the callback is optional.
        /// </summary>
        public IEnumerator Run(IEnumerator coroutine)
        {
            isFinish = false;
            yield return coroutine;
            isFinish = true;
            if (_finishCallBack != null)
            {
                _finishCallBack(_target, this);
            }
        }
    }

    public class coroutineClass
    {
        public object coroutine;//启动的协程
        public System.Action callBack;

    }
}
