/*
 * Relays content-area work between this WPF side and a remote peer reached through
 * ShareMemoryManager: layouts, cursors, projector and camera placement, mesh visibility,
 * orientation and color. Methods ending in Wpf check an id, pack their arguments into an object
 * array and call CallRemoteMethod under this class name and the current method name, then pass the
 * reply to an optional callback. Methods ending in Unity take one untyped payload, check its shape
 * and apply it locally, either to MasterDataManager objects or as a device-tree message. The
 * constructor registers each instance with ShareMemoryManager as a call-proxy object.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.ShareMemoryLib;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace LorviZa.CommunicationMsg
{
    public class ContentAreaMsg
    {
        /// <summary>
        /// Every instance registers itself, so constructing more than one registers each of them
        /// with ShareMemoryManager.
        /// </summary>
        public ContentAreaMsg()
        {
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(this);
        }

        /// <summary>
        /// Expects an object[] of exactly two items: a bool, then a ContentsOutlineSimObject when
        /// the bool is true or an object id string when it is false. A null payload or any other
        /// length does nothing. Every call that does not throw returns true, and a payload that is
        /// not an object[] throws InvalidCastException at the cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object CreateContentAreaUnity(object obj)
        {
            var paras = (object[])obj;

            if (paras != null)
            {
                if (paras.Length == 2)
                {

                    var isCreated = (bool)paras[0];
                    // Created: the outline object is published to receivers of the
                    // DeviceTreeUpadate token with an empty ParentId. WeakReferenceMessenger.Send
                    // delivers to those receivers synchronously on this thread.
                    if (isCreated)
                    {
                        ContentsOutlineSimObject contentsOutline = (ContentsOutlineSimObject)paras[1];
                        DeviceTreeUpdateMessage message = new DeviceTreeUpdateMessage();
                        message.DeviceType = ObjectTypes.ContentsOutlineSim;
                        message.Device = contentsOutline;
                        message.ParentId = string.Empty;
                        WeakReferenceMessenger.Default.Send(message, MessageToken.DeviceTreeUpadate);
                    }
                    else
                    {
                        // Not created: paras[1] is then the id of the object to remove from
                        // MasterDataManager.
                        string objId = (string)paras[1];
                        MasterDataManager.Default.DeleteObject(objId);
                    }


                }
            }
            return true;
        }

        /// <summary>
        /// NoInlining keeps MethodBase.GetCurrentMethod() returning this method rather than a
        /// caller it could be inlined into, so the remote name sent is this method's own name. The
        /// same holds for every Wpf method below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateLayoutWpf(string objId, PjLayoutInformation pjLayoutInfo, CamLayoutInformation camLayoutInfo, Action<bool> callBack = null)
        {
            // A null or empty id returns false without a remote call, and in that case the
            // callback runs before this method returns.
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            var _pjLayoutInfo = new PjLayoutInformation[] { pjLayoutInfo };
            var _camLayoutInfo = new CamLayoutInformation[] { camLayoutInfo };

            // Each argument is wrapped in its own one-element array. For example, objId "c1"
            // becomes { string[]{"c1"}, PjLayoutInformation[]{pj}, CamLayoutInformation[]{cam} }.
            var paragram = new object[] { new[] { objId }, _pjLayoutInfo, _camLayoutInfo };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                // A null reply skips the callback entirely, so the caller gets no answer. A
                // non-null reply must be a boxed bool, or the cast throws.
                if (objs != null)
                {
                    var result = (bool)objs;
                    callBack?.Invoke(result);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCursorLayoutWpf(string objId, int numH, int numV, ContentsOutlinePoint[] points, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            // points is wrapped like the scalars, so it arrives as a ContentsOutlinePoint[][] with
            // one entry.
            var paragram = new object[] { new[] { objId }, new[] { numH }, new[] { numV }, new[] { points } };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    var result = (bool)objs;
                    callBack?.Invoke(result);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateCursorCenterWpf(string objId, int cursorIndex, IIAVector3 center, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            // Index and center are nested two levels deep here. For example, cursorIndex 3 becomes
            // int[][]{ int[]{3} }, and center becomes an IIAVector3[][] whose single row holds one
            // vector.
            var paragram = new object[] { new[] { objId }, new[] { new[] { cursorIndex } }, new[] { new[] { center } } };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    var result = (bool)objs;
                    callBack?.Invoke(result);
                }
            });
        }

        /// <summary>
        /// Expects object[] { string[] ids, IIAVector3[] values } with equal, non-zero lengths, but
        /// only the first pair is applied. For example, ids {"a","b"} with {c1,c2} sets only "a" to
        /// c1. It returns false on any shape mismatch or unknown id, and an object found that is
        /// not a ContentsOutlineSimObject throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateConfigInfo_CenterUnity(object parms)
        {
            if (parms != null)
            {
                if (parms is Object[])
                {
                    Object[] items = (Object[])parms;
                    if (items.Length == 2)
                    {
                        if (items[0] is string[] && items[1] is IIAVector3[])
                        {
                            string[] IDs = (string[])items[0];
                            IIAVector3[] Centers = (IIAVector3[])items[1];
                            if (IDs.Length >= 1 && IDs.Length == Centers.Length)
                            {
                                var obj = MasterDataManager.Default.GetObject(IDs[0]);
                                if (obj != null)
                                {
                                    ((ContentsOutlineSimObject)obj).ConfigInfo.Center = Centers[0];
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same checks and first-pair-only rule as UpdateConfigInfo_CenterUnity, but writing
        /// ConfigInfo.Rotation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateConfigInfo_RotationUnity(object parms)
        {
            if (parms != null)
            {
                if (parms is Object[])
                {
                    Object[] items = (Object[])parms;
                    if (items.Length == 2)
                    {
                        if (items[0] is string[] && items[1] is IIAVector3[])
                        {
                            string[] IDs = (string[])items[0];
                            IIAVector3[] Rotations = (IIAVector3[])items[1];
                            if (IDs.Length >= 1 && IDs.Length == Rotations.Length)
                            {
                                var obj = MasterDataManager.Default.GetObject(IDs[0]);
                                if (obj != null)
                                {
                                    ((ContentsOutlineSimObject)obj).ConfigInfo.Rotation = Rotations[0];
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same checks and first-pair-only rule as UpdateConfigInfo_CenterUnity, but writing
        /// ConfigInfo.Scaling.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateConfigInfo_ScaleUnity(object parms)
        {
            if (parms != null)
            {
                if (parms is Object[])
                {
                    Object[] items = (Object[])parms;
                    if (items.Length == 2)
                    {
                        if (items[0] is string[] && items[1] is IIAVector3[])
                        {
                            string[] IDs = (string[])items[0];
                            IIAVector3[] Scales = (IIAVector3[])items[1];
                            if (IDs.Length >= 1 && IDs.Length == Scales.Length)
                            {
                                var obj = MasterDataManager.Default.GetObject(IDs[0]);
                                if (obj != null)
                                {
                                    ((ContentsOutlineSimObject)obj).ConfigInfo.Scaling = Scales[0];
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateContentsArea_StateUnity(object parms)
        {
            bool isSuccess = false;
            if (parms != null)
            {
                if (parms is Object[])
                {
                    Object[] items = (Object[])parms;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Only the list is checked: null or empty passes null to the callback without a remote
        /// call, while contentObjid is sent as given, even if empty. The payload is { contentObjid,
        /// ProjectorObject[] }, with the arguments not wrapped in one-element arrays as the Update
        /// methods do.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LayoutProjectorsWpf(List<ProjectorObject> projectors, string contentObjid, Action<object> callBack = null)
        {
            if (projectors == null || projectors.Count <= 0)
            {
                callBack?.Invoke(null);
                return;
            }
            var paragram = new object[] { contentObjid, projectors.ToArray() };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                // Non-null replies are passed on untyped, so the caller has to cast them to
                // whatever the remote side returns.
                if (objs != null)
                {
                    callBack?.Invoke(objs);
                }
            });
        }

        /// <summary>
        /// Only contentObjid is checked, so a null pjLayoutInfo is sent as a null slot. The payload
        /// keeps the parameter order, with isLayout boxed as the third item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LayoutProjectorByPjLayoutInfoWpf(string contentObjid, PjLayoutInformation pjLayoutInfo, bool isLayout, Action<object> callBack = null)
        {

            if (string.IsNullOrEmpty(contentObjid))
            {
                callBack?.Invoke(null);
                return;
            }

            var paragram = new object[] { contentObjid, pjLayoutInfo, isLayout };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    callBack?.Invoke(objs);
                }
            });
        }

        /// <summary>
        /// Same shape as LayoutProjectorByPjLayoutInfoWpf, but the second slot holds the whole
        /// ContentsOutlineSimObject instead of a layout record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LayoutProjectorByFMPInfoWpf(string contentObjid, ContentsOutlineSimObject contents, bool isLayout, Action<object> callBack = null)
        {

            if (string.IsNullOrEmpty(contentObjid))
            {
                callBack?.Invoke(null);
                return;
            }

            var paragram = new object[] { contentObjid, contents, isLayout };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    callBack?.Invoke(objs);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LayoutSubProjectorByPjLayoutInfoWpf(string contentObjid, PjLayoutInformation pjLayoutInfo, List<string> fmpObjectIdList, bool isLayout, Action<object> callBack = null)
        {

            if (string.IsNullOrEmpty(contentObjid))
            {
                callBack?.Invoke(null);
                return;
            }

            // fmpObjectIdList is sent as the List<string> itself, not an array, between the layout
            // record and the flag.
            var paragram = new object[] { contentObjid, pjLayoutInfo, fmpObjectIdList, isLayout };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    callBack?.Invoke(objs);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LayoutProjectorByIndexWpf(string projectorId, string contentObjid, int layoutIndex, Action<object> callBack = null)
        {
            // The guard is on projectorId only: contentObjid may be empty, and layoutIndex is not
            // range-checked here.
            if (string.IsNullOrEmpty(projectorId))
            {
                callBack?.Invoke(null);
                return;
            }

            var paragram = new object[] { projectorId, contentObjid, layoutIndex };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    callBack?.Invoke(objs);
                }
            });
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LayoutProjectorUnLinkAllByContentIdWpf(string contentObjid, Action<object> callBack = null)
        {
            if (string.IsNullOrEmpty(contentObjid))
            {
                callBack?.Invoke(null);
                return;
            }

            // The second and third slots are sent as null, giving a three-item payload.
            var paragram = new object[] { contentObjid, null, null};


            // This overload is given only the payload and callback, without the class and method
            // name that the other calls pass.
            ShareMemoryManager.Instance.CallRemoteMethod(paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    callBack?.Invoke(objs);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LayoutCameraByIndexWpf(string cameraId, string cameraParentId, string contentObjid, CamLayoutInformation camLayoutInformation, Action<object> callBack = null)
        {
            if (string.IsNullOrEmpty(cameraId))
            {
                callBack?.Invoke(null);
                return;
            }

            // The payload order differs from the parameter order, because cameraParentId goes
            // last: { cameraId, contentObjid, camLayoutInformation, cameraParentId }.
            var paragram = new object[] { cameraId, contentObjid, camLayoutInformation, cameraParentId };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    callBack?.Invoke(objs);
                }
            });
        }

        /// <summary>
        /// No argument is checked here. baseObject must be a CameraObject or null, or the cast
        /// throws InvalidCastException before any remote call; it is sent inside a one-element
        /// CameraObject[].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateCameraByContentArea(object baseObject, string contentObjid, Action<object> callBack = null)
        {

            var data = new CameraObject[] { (CameraObject)baseObject };
            var paragram = new object[] { contentObjid, data };

            // Unlike the layout methods, the callback runs for every reply, null included.
            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, (objs) =>
            {
                callBack?.Invoke(objs);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteCameraByContentArea(string[] cameraIds, string contentObjid, CamLayoutInformation camLayoutInformation, Action<object> callBack = null)
        {

            // cameraIds, contentObjid and the layout record are sent unchecked, and as in
            // CreateCameraByContentArea the callback also receives null replies.
            var paragram = new object[] { cameraIds, contentObjid, camLayoutInformation };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, (objs) =>
            {
                callBack?.Invoke(objs);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ContentAreaMeshSwitchWpf(string objId, bool isVisible, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            // Both arguments are sent unwrapped. A null reply skips the callback, and a reply that
            // is not a bool throws at the cast.
            var paragram = new object[] { objId, isVisible };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    var result = (bool)objs;
                    callBack?.Invoke(result);
                }
            });
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateOrientationModeWpf(string objId, ContentsOutlineSimObject contentsOutlineSimObject, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            var objIds = new[] { objId };
            // contentsOutlineSimObject is dereferenced here, so it must be non-null once objId
            // passes the check. Its Sim_orientationModeSelectIndex is cast to int and sent in a
            // one-element int[] beside a one-element id array.
            var indexs = new[] { (int)contentsOutlineSimObject.Sim_orientationModeSelectIndex };
            var paragram = new object[] { objIds, indexs };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    var result = (bool)objs;
                    callBack?.Invoke(result);
                }
            });
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateColorWpf(string objId, ContentsOutlineSimObject contentsOutlineSimObject, Action<bool> callBack = null)
        {
            if (string.IsNullOrEmpty(objId))
            {
                callBack?.Invoke(false);
                return;
            }

            var objIds = new[] { objId };
            // The whole object is sent in a one-element array, paired with the one-element id
            // array.
            var paragrams = new[] { contentsOutlineSimObject };
            var paragram = new object[] { objIds, paragrams };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    var result = (bool)objs;
                    callBack?.Invoke(result);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LayoutCameraByCamLayoutInfoWpf(string contentObjid, CamLayoutInformation camLayoutInfo, bool isLayout, Action<object> callBack = null)
        {

            if (string.IsNullOrEmpty(contentObjid))
            {
                callBack?.Invoke(null);
                return;
            }

            // Payload is { contentObjid, camLayoutInfo, isLayout }, and a null camLayoutInfo is
            // sent as a null slot.
            var paragram = new object[] { contentObjid, camLayoutInfo, isLayout };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    callBack?.Invoke(objs);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LayoutSubCameraByCamLayoutInfoWpf(string contentObjid, CamLayoutInformation camLayoutInfo, bool isLayout, Action<object> callBack = null)
        {

            if (string.IsNullOrEmpty(contentObjid))
            {
                callBack?.Invoke(null);
                return;
            }

            // The payload is identical to LayoutCameraByCamLayoutInfoWpf's, so only the method
            // name sent to the remote side tells the two apart.
            var paragram = new object[] { contentObjid, camLayoutInfo, isLayout };

            ShareMemoryManager.Instance.CallRemoteMethod(GetType().Name, MethodBase.GetCurrentMethod().Name, paragram, callback: (objs) =>
            {
                if (objs != null)
                {
                    callBack?.Invoke(objs);
                }
            });
        }
    }
}
