/*
 * Sends projector changes from the WPF side to a remote handler through
 * ShareMemoryManager.CallRemoteMethod, naming each call by this class's runtime type name and the
 * sending method's own name. WpfCallUnityCommonSend picks a typed sender by message type and adds
 * a callback that sets _isIdle back to true. Each sender reports false at once for an empty id;
 * otherwise it sends an object array led by an id array and followed by values read from the
 * projector object. A non-null reply is unboxed to bool and passed to the callback.
 */
using LorviZa.Model;
using LorviZa.ShareMemoryLib;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System;
using System.Linq;

namespace LorviZa.CommunicationMsg
{
    /// <summary>
    /// UpdateProjectorMsg class
    /// </summary>
    public class UpdateProjectorMsg
    {
        /// <summary>
        /// 空闲状态
        /// </summary>
        public bool _isIdle = true;

        /// <summary>
        /// Field initializers cannot refer to this, so the reset reaches an instance through
        /// CommunicationMsgManager.Default.GetMessage; the bool result is ignored, and _isIdle
        /// becomes true on success and failure alike.
        /// </summary>
        private Action<bool> _callback = c =>
        {
            CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>()._isIdle = true;
        };

        /// <summary>
        /// Does no setup: _isIdle starts true and _callback is fixed by its initializer.
        /// </summary>
        public UpdateProjectorMsg()
        {
        }
        /// <summary>
        /// Routes one projector change to its typed sender. pjObj is cast to the type that sender
        /// expects, so a mismatched object throws InvalidCastException. Every branch passes the
        /// idle-reset _callback combined with callBack. Unknown types do nothing and start no call.
        /// </summary>
        public void WpfCallUnityCommonSend(UpdateProjectorMsgType type, string objId, object pjObj, Action<bool> callBack = null)
        {
            // Delegate combination runs the idle reset first and the caller's callback second,
            // both with the same bool; when callBack is null the sum is just the reset. The local
            // shares the field's name, so this._callback is needed to read the field.
            Action<bool> _callback = this._callback + callBack;
            // Names do not all match one-to-one: Appearance goes to
            // UpdateProjector_AppearanceInfoWpf, GeoSaveIndex to
            // UpdateProjector_GeoSaveInIndexWpf, and ProjectorType to
            // UpdateProjectorInformationWpf; only the single-id ImageDirection overload is
            // reachable from here.
            switch (type)
            {
                case UpdateProjectorMsgType.UpdateProjectorMsgType_ProjectorType:
                    UpdateProjectorInformationWpf(objId, (ProjectorObject)pjObj, _callback);
                    break;
                case UpdateProjectorMsgType.UpdateProjectorMsgType_LensType:
                    // LensType is the only case cast to ProjectorLensTypeObject; every other case
                    // expects a ProjectorObject.
                    UpdateProjector_LensTypeWpf(objId, (ProjectorLensTypeObject)pjObj, _callback);
                    break;
                case UpdateProjectorMsgType.UpdateProjectorMsgType_Appearance:
                    UpdateProjector_AppearanceInfoWpf(objId, (ProjectorObject)pjObj, _callback);
                    break;
                case UpdateProjectorMsgType.UpdateProjectorMsgType_Illuminance:
                    UpdateProjector_IlluminanceWpf(objId, (ProjectorObject)pjObj, _callback);
                    break;
                case UpdateProjectorMsgType.UpdateProjectorMsgType_LensRotate:
                    UpdateProjector_LensRotateWpf(objId, (ProjectorObject)pjObj, _callback);
                    break;
                case UpdateProjectorMsgType.UpdateProjectorMsgType_DistanceMin:
                    UpdateProjector_DistanceMinWpf(objId, (ProjectorObject)pjObj, _callback);
                    break;
                case UpdateProjectorMsgType.UpdateProjectorMsgType_ImageDirection:
                    UpdateProjector_ImageDirectionWpf(objId, (ProjectorObject)pjObj, _callback);
                    break;
                case UpdateProjectorMsgType.UpdateProjectorMsgType_ProjectionMethod:
                    UpdateProjector_ProjectionMethodWpf(objId, (ProjectorObject)pjObj, _callback);
                    break;
                case UpdateProjectorMsgType.UpdateProjectorMsgType_LensShiftV:
                    UpdateProjector_LensShiftVWpf(objId, (ProjectorObject)pjObj, _callback);
                    break;
                case UpdateProjectorMsgType.UpdateProjectorMsgType_LensShiftH:
                    UpdateProjector_LensShiftHWpf(objId, (ProjectorObject)pjObj, _callback);
                    break;
                case UpdateProjectorMsgType.UpdateProjectorMsgType_LensZoom:
                    UpdateProjector_LensZoomWpf(objId, (ProjectorObject)pjObj, _callback);
                    break;
                case UpdateProjectorMsgType.UpdateProjectorMsgType_ShowName:
                    UpdateProjector_ShowNameWpf(objId, (ProjectorObject)pjObj, _callback);
                    break;
                case UpdateProjectorMsgType.UpdateProjectorMsgType_GeoSaveIndex:
                    UpdateProjector_GeoSaveInIndexWpf(objId, (ProjectorObject)pjObj, _callback);
                    break;
                // An unknown type invokes no callback, so _isIdle keeps whatever value it had.
                default:
                    break;
            }
        }

        //Input：selected projector id + selected projector information (location + modelName + lensType + range)
        //Output：result
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjectorInformationWpf(string objId, ProjectorObject pjObj, Action<bool> callBack = null)
        {
            // A null or empty id reports false synchronously and makes no remote call; pjObj is
            // not checked, so a null pjObj throws NullReferenceException on the property reads
            // below.
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            // The single id is wrapped in a one-element string array, the shape the multi-id
            // ImageDirection overload sends; for id "A", args becomes [["A"], ProjectorInfo,
            // ProjectorAndLensTypeObject, AdjustInfo].
            object args = new object[] { new string[] { objId }
                , pjObj.ProjectorInfo
                , pjObj.ProjectorAndLensTypeObject
                , pjObj.AdjustInfo };
            // GetType() returns the runtime type, so a subclass would send its own class name
            // instead of UpdateProjectorMsg.
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                // A null reply skips callBack entirely, so a callback combined in
                // WpfCallUnityCommonSend does not reset _isIdle in that case.
                if (objs != null)
                {
                    // A non-null reply that is not a boxed bool throws InvalidCastException inside
                    // the reply handler.
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }

        /// <summary>
        /// NoInlining keeps MethodInfo.GetCurrentMethod reporting this method rather than a caller
        /// it could be inlined into; that name identifies the call remotely, so renaming a method
        /// changes the request sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_LensTypeWpf(string objId, ProjectorLensTypeObject pjObj, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            // pjObj is passed whole, so a null pjObj is sent rather than throwing, unlike the
            // senders that read its properties.
            object args = new object[] { new string[] { objId }
                , pjObj };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_IlluminanceWpf(string objId, ProjectorObject pjObj, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            // Only the illuminance value is sent, read through AppearanceObject; a null
            // AppearanceObject throws before any call is made.
            object args = new object[] { new string[] { objId }
                , pjObj.AppearanceObject.illuminance };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_LensRotateWpf(string objId, ProjectorObject pjObj, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            // The single-value senders from here through LensZoom follow one pattern: the id array
            // plus one member read from AdjustInfo or ProjectorInfo.
            object args = new object[] { new string[] { objId }
                , pjObj.AdjustInfo.LensRotate };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_DistanceMinWpf(string objId, ProjectorObject pjObj, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            object args = new object[] { new string[] { objId }
                , pjObj.AdjustInfo.DistanceMin };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_ImageDirectionWpf(string objId, ProjectorObject pjObj, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            // Reads ImageDirection from ProjectorInfo, not from AdjustInfo as the lens senders do.
            object args = new object[] { new string[] { objId }
                , pjObj.ProjectorInfo.ImageDirection };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }

        /// <summary>
        /// This overload shares its method name with the single-id version, so both send the same
        /// name; they differ only in args, which here holds the caller's whole id array and the
        /// enum value itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_ImageDirectionWpf(string[] objIds, GarvoLio.Enumeration.ImageDirectionTypes ImageDirection, Action<bool> callBack = null)
        {
            // A null or empty array reports false without a call, and Any comes from System.Linq.
            // Elements are not checked, so an array holding empty strings is still sent.
            if (objIds == null || !objIds.Any())
            {
                callBack?.Invoke(false);
                return;
            }
            object args = new object[] { objIds
                , ImageDirection };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_ProjectionMethodWpf(string objId, ProjectorObject pjObj, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            object args = new object[] { new string[] { objId }
                , pjObj.AdjustInfo.ProjectionMethod };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_LensShiftVWpf(string objId, ProjectorObject pjObj, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            object args = new object[] { new string[] { objId }
                , pjObj.AdjustInfo.LensShiftV };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_LensShiftHWpf(string objId, ProjectorObject pjObj, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            object args = new object[] { new string[] { objId }
                , pjObj.AdjustInfo.LensShiftH };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_LensZoomWpf(string objId, ProjectorObject pjObj, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            object args = new object[] { new string[] { objId }
                , pjObj.AdjustInfo.LensZoom };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_AppearanceInfoWpf(string objId, ProjectorObject pjObj, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            // The whole AppearanceObject is sent, which also holds the illuminance value the
            // Illuminance sender sends alone.
            object args = new object[] { new string[] { objId }
                , pjObj.AppearanceObject };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_ShowNameWpf(string objId, ProjectorObject pjObj, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            // Sends ObjName; only the id is checked, so an empty or null name is still sent.
            object args = new object[] { new string[] { objId }
                ,pjObj.ObjName };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateProjector_GeoSaveInIndexWpf(string objId, ProjectorObject pjObj, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }
            // The only sender with three elements: the id array, GeoSaveInIndex, then
            // GeoSaveInIndexEnable, in that order.
            object args = new object[] { new string[] { objId }
                ,pjObj.AdjustInfo.GeoSaveInIndex,pjObj.AdjustInfo.GeoSaveInIndexEnable };
            ShareMemoryManager.Instance.CallRemoteMethod(this.GetType().Name, MethodInfo.GetCurrentMethod().Name, args, objs =>
            {
                if (objs != null)
                {
                    var reval = (bool)objs;
                    callBack?.Invoke(reval);
                }
            });
        }
    }
}
