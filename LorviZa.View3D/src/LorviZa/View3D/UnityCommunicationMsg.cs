/*
 * Handles host calls about the native communication library and camera frames. SetLibraryIntPtr
 * loads the start scene, then passes the pointer to UnityCommunicationNativeManager and replies
 * with that call's result. GetCameraVideoFrameWpf returns true for any ReceiverData array.
 */
using LorviZa.Model;
using System;
using System.Linq;
using UnityEngine;

namespace LorviZa.View3D
{
    public class UnityCommunicationMsg
    {

        public object SetLibraryIntPtr(object value)
        {
            if (null != value && value is IntPtr)
            {
                IntPtr ptr = (IntPtr)value;
                // The start scene is loaded before the pointer is handed over, whatever that call
                // then returns.
                Boot.Instance.LoadStartScene();
                bool result = UnityCommunicationNativeManager.Instance.SetUnityCommunicationLib(ptr);

                return result;
            }

            return false;
        }

        /// <summary>
        /// 投影物の理想像をUnity上で再現するため
        /// 毎フレームカメラの映像を送信
        /// </summary>
        public object GetCameraVideoFrameWpf(object value)
        {
            if (null != value && value is ReceiverData[])
            {
                ReceiverData[] data = (ReceiverData[])value;
                data.ToList().ForEach(frame =>
                {
                });
                return true;
            }

            return false;
        }
    }
}
