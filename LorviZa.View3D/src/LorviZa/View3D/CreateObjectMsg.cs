/*
 * Handles object-creation messages between this Unity view and a host over shared memory. The
 * methods ending in Wpf take an untyped argument, check its type, create entities through
 * EntityManager and return a per-type answer: an IntPtr handle, the structure's FBX result, or a
 * bool for success. The methods ending in Unity send objects out through
 * ShareMemoryManager.CallRemoteMethod, and some of them create entities from what the callback
 * receives. Scene objects are never made into entities here; they are stored on SceneOption
 * instead.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.ShareMemoryLib;
using UnityEngine;

namespace LorviZa.View3D
{
    public class CreateObjectMsg
    {
        /// <summary>
        /// Only a boxed float is accepted. A boxed int or double, for example 2 or 2.0, fails the
        /// type test and gives null, not a position.
        /// </summary>
        public object GetCreateObjectPosition(object value)
        {
            if (value != null && value is float)
            {
                float distance = (float)value;
                return Tools.Instance.GetCreateEntityPos(distance);
            }
            return null;
        }
        /// <summary>
        /// Result i matches input i. Projectors give their sender handle, cameras their receiver
        /// handle, structures the FBX result and other types a bool; a failed create gives
        /// IntPtr.Zero or false. CreateObjectWpf answers the same, LED displays with their sender.
        /// </summary>
        public object CreateObjectsWpf(object baseObjects)
        {
            // Input that is not a BaseObject array gives false instead of an array, so callers
            // must check the type of the result. Unlike CreateObjectWpf, this method has no Scene
            // case, so Scene objects in the array go through EntityManager.Create.
            if (baseObjects != null && baseObjects is BaseObject[])
            {
                var objs = (BaseObject[])baseObjects;
                var datas = new object[objs.Length];
                for (var i = 0; i < objs.Length; i++)
                {
                    // A failed create does not stop the loop; that slot simply gets the failure
                    // value for its type.
                    var entity = EntityManager.Instance.Create(objs[i]);
                    switch (objs[i].ObjType)
                    {
                        case ObjectTypes.Projector:
                            // The cast relies on the factory registered for this ObjType having
                            // built that entity class.
                            datas[i] = entity != null ? ((ProjectorEntity)entity).Sender : IntPtr.Zero;
                            break;
                        case ObjectTypes.Camera:
                            datas[i] = entity != null ? ((CameraEntity)entity).Receiver : IntPtr.Zero;
                            break;
                        case ObjectTypes.Structure:
                            datas[i] = entity != null ? ((StructureEntity)entity).FBXResult : false;
                            break;
                        default:
                            datas[i] = entity != null;
                            break;
                    }
                }
                return datas;
            }
            return false;
        }

        public object CreateObjectWpf(object baseObject)
        {
            if (baseObject != null && baseObject is BaseObject)
            {
                var data = (BaseObject)baseObject;
                // The scene object becomes the shared scene settings rather than an entity, and
                // the call always reports true for it.
                if (data.ObjType == ObjectTypes.Scene)
                {
                    SceneOption.Instance.SceneObject = (SceneObject)baseObject; ;
                    return true;
                }
                var entity = EntityManager.Instance.Create(data);
                object result = null;
                switch (data.ObjType)
                {
                    case ObjectTypes.Projector:
                        result = entity != null ? ((ProjectorEntity)entity).Sender : IntPtr.Zero;
                        break;
                    case ObjectTypes.Camera:
                        result = entity != null ? ((CameraEntity)entity).Receiver : IntPtr.Zero;
                        break;
                    case ObjectTypes.LedDisplay:
                        result = entity != null ? ((LedDisplayEntity)entity).Sender : IntPtr.Zero;
                        break;
                    case ObjectTypes.Structure:
                        result = entity != null ? ((StructureEntity)entity).FBXResult : false;
                        break;
                    default:
                        result = entity != null;
                        break;
                }

                return result;
            }
            return false;
        }
        /// <summary>
        /// Returns the created entity itself, or null when the input is not a BaseObject. A Scene
        /// still returns true, so the result can be a bool or an entity.
        /// </summary>
        public object CreateObjectWpfTest(object baseObject)
        {
            if (baseObject != null && baseObject is BaseObject)
            {
                var data = (BaseObject)baseObject;
                if (data.ObjType == ObjectTypes.Scene)
                {
                    SceneOption.Instance.SceneObject = (SceneObject)baseObject; ;
                    return true;
                }
                return EntityManager.Instance.Create(data);
            }
            return null;
        }

        public object CreateObjectResultConfigWpf(object baseObject)
        {
            // The array holds three values: [0] says whether the input was a BaseObject, [1] holds
            // the handle or bool as in CreateObjectWpf, and [2] holds the created entity's
            // ConfigInfo. For a bad input the result is false, null, null.
            var result = new object[3];
            result[0] = false;
            if (baseObject != null && baseObject is BaseObject)
            {
                var data = (BaseObject)baseObject;
                var entity = EntityManager.Instance.Create(data);
                // This assumes the entity's data is a GeneralObject. For a failed create, slot 2
                // is null.
                result[2] = entity != null ? ((GeneralObject)entity.data).ConfigInfo : null;
                // Structure and LedDisplay have no case here, so they fall through to the default
                // bool and give no FBX result or sender.
                switch (data.ObjType)
                {
                    case ObjectTypes.Projector:
                        result[1] = entity != null ? ((ProjectorEntity)entity).Sender : IntPtr.Zero;
                        break;
                    case ObjectTypes.Camera:
                        result[1] = entity != null ? ((CameraEntity)entity).Receiver : IntPtr.Zero;
                        break;
                    default:
                        result[1] = entity != null;
                        break;
                }
                // This is set even when the create failed, so slot 1 or slot 2 is where a failure
                // shows.
                result[0] = true;
                return result;
            }
            return result;
        }
        /// <summary>
        /// NoInlining keeps this and the other Unity senders as distinct frames in the call stack.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateObjectsUnity(BaseObject[] baseObjects)
        {
            // The array is passed as an object, so the callback receives an object and has to
            // check its type again before creating one entity per element.
            object baseObjectsObj = baseObjects;
            ShareMemoryManager.Instance.CallRemoteMethod(baseObjectsObj, (objs) =>
            {
                if (objs != null && objs is BaseObject[])
                {
                    ((BaseObject[])objs).ToList().ForEach(data =>
                    {
                        EntityManager.Instance.Create(data);
                    });
                }
            });
        }

        /// <summary>
        /// Tells the host of objects picked here that it is to create (dimensions measured in the
        /// scene); the host gives them ids and sends them back through CreateObjectWpf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WillCreateObjectsUnity(BaseObject[] baseObjects)
        {
            // The callback is empty, so nothing is created here. The objects come back through
            // CreateObjectWpf instead.
            ShareMemoryManager.Instance.CallRemoteMethod(baseObjects, (result) =>
            {
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateObjectUnity(BaseObject baseObject)
        {
            // This is the single-object form of CreateObjectsUnity. The callback creates the
            // entity only when it receives a BaseObject.
            object baseObjectObj = baseObject;
            ShareMemoryManager.Instance.CallRemoteMethod(baseObjectObj, (obj) =>
            {
                if (obj != null && obj is BaseObject)
                {
                    var data = (BaseObject)obj;
                    EntityManager.Instance.Create(data);
                }
            });
        }
    }
}
